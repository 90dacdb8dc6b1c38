/*
 * Makes a piloted player hover in set modes, drives a hovering skill effect, and finds homing
 * targets. Update and battleChangeMode share one list of hover modes: in those modes gravity is
 * off and drag is horizonLockDrag, and in any other mode gravity is on and drag is the base drag.
 * Shot mode is skipped in Update, so the rigidbody keeps whatever settings it had. For homing,
 * call SearchHomingTarget first: it fills and shuffles targetList and records searchPosition. Each
 * GetHomingTarget overload then cycles through that list using the shared targetIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BriterenPilotPlayerBattleController2 : BriterenPlayerBattleController2
{
    public float horizonLockDrag = 1;

    public string hoveringSkillName;

    private bool hoveringFlag = false;

    private GameObject nowHoveringSkillObject = null;
    public float searchDelayTime = 0.2f;

    // ホーミングターゲット検索関係
    private float searchRadius = 1;
    private Vector3 searchPosition = Vector3.zero;
    private float searchTime = 0;
    private Dictionary<int, bool> id2end = new Dictionary<int, bool>();
    private List<Transform> targetList = new List<Transform>();
    private int targetIndex = 0;

    /// <summary>
    /// Adds the hovering skill to the base asset bundle list so it is loaded with the character.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
        abnames.Add(hoveringSkillName);
    }

    // Unityイベント
    protected override void Update()
    {
        // Runs every frame and reapplies the hover or fall settings if anything changed them
        // between mode changes; it only writes a property when the value differs.
        base.Update();
        bool flag = false;
        switch( nowMode ) {
        case NorvaLix.CharaMode.HitSkill:
        case NorvaLix.CharaMode.TapSkill:
        case NorvaLix.CharaMode.Standby:
        case NorvaLix.CharaMode.SecondSkill:
        case NorvaLix.CharaMode.FrontBackStep:
        case NorvaLix.CharaMode.Win:
        case NorvaLix.CharaMode.Lose:
            flag = true;
            break;
        // ショット中は対象外
        case NorvaLix.CharaMode.Shot:
            return;
        }

        // 浮遊処理
        if( flag ) {
            if( myRigidbody.useGravity == true ) {
                myRigidbody.useGravity = false;
            }
            if( myRigidbody.drag != horizonLockDrag ) {
                myRigidbody.drag = horizonLockDrag;
            }
        }
        else {
            if( myRigidbody.useGravity == false ) {
                myRigidbody.useGravity = true;
            }
            if( myRigidbody.drag != addRigidbodyDrag ) {
                myRigidbody.drag = addRigidbodyDrag;
            }
        }
    }

    // 状態が変化した
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        // Sets drag and gravity once at the transition and starts or ends the hovering effect, so
        // the effect follows hover modes rather than each frame.
        base.battleChangeMode(oldmode);
        bool flag = false;
        switch( nowMode ) {
        case NorvaLix.CharaMode.HitSkill:
        case NorvaLix.CharaMode.TapSkill:
        case NorvaLix.CharaMode.Standby:
        case NorvaLix.CharaMode.SecondSkill:
        case NorvaLix.CharaMode.FrontBackStep:
        case NorvaLix.CharaMode.Win:
        case NorvaLix.CharaMode.Lose:
            flag = true;
            break;
        }

        if( flag ) {
            myRigidbody.drag = horizonLockDrag;
            myRigidbody.useGravity = false;
            // ホバリング開始
            SetHoveringSkill();
        }
        else {
            ResetRigidbodyDrag();
            myRigidbody.useGravity = true;
            // ホバリング終了
            ClearHoveringSkill();
        }
    }

    // ホーミングの検索を行う
    public void SearchHomingTarget(float radius, float emptyTargetForwardLength)
    {
        // Calls within searchDelayTime (0.2 s by default) of the last search return at once,
        // keeping the previous targetList, searchPosition and radius.
        if (Time.time <= searchTime + searchDelayTime) {
            return;
        }
        searchTime = Time.time;
        this.searchRadius = radius;
        float rate = 1;
        // The scale applies only to this query, since searchRadius keeps the unscaled value; for
        // example radius 4 becomes a 6-unit sphere.
        if (CheckPowerUpSweets()) {
            // スイーツで強化されていたら半径拡大
            rate = 1.5f;
        }
        this.searchPosition = myTransform.position;
        id2end.Clear();
        targetList.Clear();
        int layerMask = (1 << 30);
        Collider[] cols = Physics.OverlapSphere(searchPosition, searchRadius * rate, layerMask);
        if (cols != null && cols.Length > 0) {
            for (int i = 0; i < cols.Length;++i) {
                Collider col = cols[i];
                // Several colliders can share one rigidbody, so id2end keys on its GameObject's
                // instance ID and records each body once.
                int id = col.attachedRigidbody.gameObject.GetInstanceID();
                if (id2end.ContainsKey(id) == false) {
                    NorvaLixController2 controller = GoeSkillPoolManager.Instance.GetBattleController(id);
                    if (controller) {
                        targetList.Add(controller.GetTargetTransform());
                    }
                    id2end[id] = true;
                }
            }
        }

        if (targetList.Count > 1) {
            // ターゲットをシャッフル
            for (int i = 0; i < targetList.Count; ++i) {
                int swap = Random.Range(0, targetList.Count);
                if (i != swap) {
                    Transform temp = targetList[i];
                    targetList[i] = targetList[swap];
                    targetList[swap] = temp;
                }
            }
        }
        // Starts at -1 so the first GetHomingTarget call moves it to index 0.
        targetIndex = -1;
    }

    /// <summary>
    /// Returns the next target position in the list, wrapping around. If the list is empty or the
    /// transform was destroyed, it uses a point 20 units ahead of the player.
    /// </summary>
    public Vector3 GetHomingTarget(float targetRandomAngle)
    {
        Vector3 target = Vector3.zero;
        if (targetList.Count == 0) {
            target = myTransform.position + (myTransform.forward * 20);
        } else {
            targetIndex++;
            if (targetIndex >= targetList.Count) {
                targetIndex = 0;
            }
            Transform t = targetList[targetIndex];
            if (t) {
                target = t.position;
            } else {
                target = myTransform.position + (myTransform.forward * 20);
            }
        }
        if (targetRandomAngle > 0) {
            // targetに対して多少ランダムな方向にずらす
            Vector3 lookAt = target - searchPosition;
            lookAt.x = 0;
            Quaternion rotation = Quaternion.Euler(Random.Range(-targetRandomAngle,targetRandomAngle), 0, 0);
            target += rotation * lookAt;
        }
        // Zeroing x keeps every aim point on the Y-Z plane.
        target.x = 0;
        return target;
    }

    /// <summary>
    /// Advances the same targetIndex as the Vector3 overload, so mixing the two overloads skips
    /// entries. It can return a destroyed transform and returns null when the list is empty.
    /// </summary>
    public Transform GetHomingTarget()
    {
        // ターゲットリストあるなら優先的にリストから順番に処理する
        if (targetList.Count > 0) {
            targetIndex++;
            if (targetIndex >= targetList.Count) {
                targetIndex = 0;
            }
            return targetList[targetIndex];
        }
        return null;
    }

    public Vector3 GetHomingStartPosition()
    {
        return searchPosition;
    }

    // 待機アピールスキル
    public void SetHoveringSkill()
    {
        // Keeps at most one hovering effect, so moving between two hover modes does not start a
        // second one.
        if( nowHoveringSkillObject == null ) {
            if( string.IsNullOrEmpty( hoveringSkillName ) == false ) {
                nowHoveringSkillObject = mySkillManager.ExecParallelAssetPoolSkill(hoveringSkillName);
            }
        }
    }

    // 待機アピールスキル解除
    public void ClearHoveringSkill()
    {
        if( nowHoveringSkillObject ) {
            GoeSkill2 skill = nowHoveringSkillObject.GetComponent<GoeSkill2>();
            if( skill ) {
                skill.EndSkill();
            }
            // Cleared even when no BriterenSkill2 is found, so SetHoveringSkill can start a new
            // effect next time.
            nowHoveringSkillObject = null;
        }
    }
}
