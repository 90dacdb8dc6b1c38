/*
 * Temporary copy of a character. It plays a start skill, can stay hidden for its first few frames,
 * and is destroyed after maxLifeTime seconds. When getItem is on, it sweeps for coins and items
 * along the path a body node moves each frame and credits them to the original controller.
 * SetStartSkillAssetName must be called before Start, which plays the start skill. The sweep does
 * nothing until SetOriginalBattleController has been called.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenCopyAvatarBattleController2")]
[ExecuteInEditMode]
public class BriterenCopyAvatarBattleController2 : NorvaLixController2 {
    // 存在時間指定
    public float maxLifeTime = 10f;
    // 開始何フレーム表示の有無
    public int startInvisibleFrame;

    // アイテム、コインの収集フラグ
    public bool getItem;
    // 収集するポイント
    public string bodyCenterNodeName;
    // 収集するTransfromの参照
    Transform targetTransform;
    // 開始位置
    Vector3 oldPosition2;
    // 何フレーム目か
    public int getItemDelayFrame = 2;
    /// <summary>
    /// 0 means the target node has not been resolved yet. From 1 onward, the value counts frames
    /// since the node was resolved.
    /// </summary>
    int getItemRunning = 0; // 0:開始。1:処理中

    // 開始時に再生するスキルのアセット名
    string startSkillAssetName;

    public Collider[] myColliders;

    // 本体のバトルコントローラ
    NorvaLixController2 originalBattleController;

    protected override void Awake() {
        base.Awake();
        if (startInvisibleFrame > 0) {
            // The copy is hidden from Awake onward, so it is not drawn before Start begins the
            // frame counter.
            SetDisplay(false);
        }
        myUnitType = NorvaLix.UnitType.CopyAvatar;
        nowMode = NorvaLix.CharaMode.Standby;
    }

    protected override void Start() {
        base.Start();
        // startSkillAssetName is only read here, so it has to be set before Start runs.
        GoDirectSkill(startSkillAssetName, true);
        if (startInvisibleFrame > 0) {
            SetDisplay(false);
            StartCoroutine(startInvisible());
        }
        Destroy(gameObject, maxLifeTime);
    }

    protected override void Update() {
        base.Update();
        // コインアイテム取得処理
        if (getItem) {
            if (getItemRunning == 0) {
                // An empty node name falls back to the copy's own transform. If a named node is
                // missing, item collection is turned off for good.
                if (!string.IsNullOrEmpty(bodyCenterNodeName)) {
                    targetTransform = GetAvatar().GetNode(bodyCenterNodeName);
                } else {
                    targetTransform = myTransform;
                }
                if (targetTransform) {
                    getItemRunning = 1;
                } else {
                    getItem = false;
                }
            } else {
                if (targetTransform) {
                    // With getItemDelayFrame 2, the frame after resolving only counts. The next
                    // frame records the start point and sweeps zero length, and real sweeps begin
                    // one frame after that.
                    if (getItemRunning == getItemDelayFrame) {
                        oldPosition2 = targetTransform.position;
                        // X is zeroed on both ends of the sweep, so it lies in the Y-Z plane.
                        oldPosition2.x = 0f;
                    }
                    if (getItemRunning >= getItemDelayFrame) {
                        Vector3 keepPosition = targetTransform.position;
                        keepPosition.x = 0f;
                        Vector3 diffPos2 = keepPosition - oldPosition2;
                        float range = diffPos2.magnitude;
                        // A zero-length move gives a zero direction, so that sweep's end point
                        // equals its start.
                        diffPos2.Normalize();
                        hitCheckCoinAndItem(oldPosition2, diffPos2, range);
                        oldPosition2 = keepPosition;
                    }
                    getItemRunning++;
                }
            }
        }
    }

    public override void ResetData() {
        base.ResetData();
    }


    protected override void editorSetup() {
        base.editorSetup();
        myColliders = GetComponentsInChildren<Collider>();
    }

    protected override void getAssetBundleNames(
                                                ArrayList abnames) { 
        base.getAssetBundleNames(abnames);
    }

    public void SetStartSkillAssetName(string assetPath) {
        startSkillAssetName = assetPath;
    }

    public void SetOriginalBattleController(NorvaLixController2 bc) {
        originalBattleController = bc;
    }
    #region Support Function
    IEnumerator startInvisible() {
        int count = 0;
        // The loop counts end-of-frame yields, so the copy stays hidden for startInvisibleFrame
        // rendered frames.
        while (count < startInvisibleFrame) {
            yield return new WaitForEndOfFrame();
            count++;
        }
        SetDisplay(true);
    }

    void SetColliderEnabled(bool sw) {
        if (myColliders != null) {
            foreach(Collider collider in myColliders) {
                if (collider) {
                    collider.enabled = sw;
                }
            }
        }
    }

    private void hitCheckCoinAndItem(Vector3 origin, Vector3 direction, float distance) {
        if (originalBattleController == null) {
            return;
        }
        // Despite its name, this is the sweep's end point. For example, origin (0,1,0), direction
        // (0,0,1) and distance 2 give (0,1,2).
        Vector3 direction2 = 
            origin + direction * distance;
        // Hits are scaled by the original controller's skill scale and credited to that
        // controller, not to the copy.
        float scale = originalBattleController.GetSkillManager().GetSkillScale();
        NorvaLixManager.Instance.GeneralItemHit(origin, direction2,
                                                 scale, originalBattleController);
    }
    #endregion Support Function
}
// EOF
