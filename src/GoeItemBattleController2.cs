/*
 * A stage pickup that can be collected once, by touching its trigger or through HitBullet and
 * HitManual. Each route ignores units whose top controller is a Supporter, sets isHit and calls
 * getItem. getItem resolves the top owner, using a pet's master in its place. If that owner is not
 * running in battle, it clears isHit so a later contact can try again. Otherwise it hides
 * renderers, disables the collider, plays the dead and hit skills, and reports the item unless it
 * is a DeadHeartItem.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode, AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeItemBattleController2")]
public class GoeItemBattleController2 : NorvaLixController2
{
    /// <summary>
    /// 報酬タイプ
    /// </summary>
    public NorvaLix.StageItem itemType;
    /// <summary>
    /// 現在取得時にnotifyして、報酬テーブルから取り出す上で、重要なデータ（特に宝箱などは、報酬ミッションからくるので、必要だからmissionDataとかにすべき？）
    /// </summary>
    public int itemIndex;

    /// <summary>
    /// Latch set before getItem; it is cleared again only when getItem finds no valid owner.
    /// </summary>
    private bool isHit = false;

    /// <summary>
    /// プレイヤーが接触（アイテム獲得時）に実行される攻撃
    /// </summary>
    public string playerHitSkillName;

    private string itemAssetPath = null;

    protected override void Awake()
    {
        base.Awake();

        isSpeedLimit = false;
    }

    private void OnTriggerEnter(Collider col)
    {
        CheckTrigger(col);
    }

    /// <summary>
    /// Checking on Stay as well gives a unit still inside the trigger another try after a failed
    /// collection cleared isHit.
    /// </summary>
    private void OnTriggerStay(Collider col)
    {
        CheckTrigger(col);
    }

    private void CheckTrigger(Collider col)
    {
        if (isHit)
        {
            return;
        }
        // Only colliders on a rigidbody whose GameObject has a skill manager registered in the
        // pool can collect.
        Rigidbody rb = col.attachedRigidbody;
        if (rb == null)
        {
            return;
        }

        BriterenSkillManager2 sm = GoeSkillPoolManager.Instance.GetSkillManager(rb.gameObject.GetInstanceID());
        if (sm == null)
        {
            return;
        }

        NorvaLixController2 bc = sm.GetBattleController();

        // ステージ所持者が味方なら
        if (bc && CheckSaporterTrigger(bc))
        {
            return;
        }

        if (bc != null && bc.IsRunning() && sm)
        {
            isHit = true;   // 一度だけ発動するフラグ
            getItem(sm);
        }
    }

    public override void HitBullet(NorvaLixController2 pbc)
    {
        if (isHit)
        {
            return;
        }

        // The running check uses the top controller, but the skill manager passed on is the
        // hitting object's own.
        NorvaLixController2 bc = pbc.GetTopBattleController();

        // ステージ所持者が味方なら
        if (bc && CheckSaporterTrigger(bc))
        {
            return;
        }

        if (bc != null && bc.IsRunning())
        {
            BriterenSkillManager2 sm = pbc.GetSkillManager();
            if (sm)
            {
                isHit = true;   // 一度だけ発動するフラグ
                getItem(sm);
            }
        }
    }

    public override void HitManual(NorvaLixController2 pbc)
    {
        HitBullet(pbc);
    }

    public bool IsHit()
    {
        return isHit;
    }

    /// <summary>
    /// An item without a Collider counts as collidable.
    /// </summary>
    public bool IsCollision()
    {
        if (myGameObject.GetComponent<Collider>())
        {
            return myGameObject.GetComponent<Collider>().enabled;
        }

        return true;
    }

    public bool IsDeadDropItem()
    {
        NorvaLix.StageItem type = itemType;
        if (type == NorvaLix.StageItem.DeadHeartItem)
        {
            return true;
        }

        return false;
    }

    public void SetItemAssetPath(string apath)
    {
        itemAssetPath = apath;
    }

    public string GetItemAssetPath()
    {
        return itemAssetPath;
    }

    public override void DestroyWithScaleAnimation(float animeTime = 0.5f)
    {
        // The collider is disabled first so the item cannot be collected while the scale animation
        // plays.
        if ( GetComponent<Collider>() )
        {
            GetComponent<Collider>().enabled = false;
        }

        base.DestroyWithScaleAnimation(animeTime);
    }

    protected override void editorSetup()
    {
        base.editorSetup();
    }

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
        abnames.Add(playerHitSkillName);
    }

    private void getItem(BriterenSkillManager2 sm)
    {
        // 子スキルマネージャの場合は、親のIDで攻撃していることになっているので親を取得する
        NorvaLixController2 bc = sm.GetBattleController();
        if (bc)
        {
            // A skill manager found through a child is resolved to its top owner, so the pickup is
            // credited to that owner.
            int ownerID = bc.GetTopOwnerID();
            NorvaLixController2 pbc = GoeSkillPoolManager.Instance.GetBattleController(ownerID);

            // 魔法陣味方の場合
            GoePetBattleController petBc = pbc as GoePetBattleController;
            if (petBc != null)
            {
                pbc = petBc.masterBattleController;
            }

            // Nothing is hidden or notified here; clearing isHit lets the next contact retry.
            if (pbc == null || !pbc.IsRunning() || !pbc.IsBattle())
            {
                isHit = false;
                return;
            }

            sm = pbc.GetSkillManager();
        }

        // アイテム獲得の処理
        if (myRenderers != null)
        {
            for (int i = 0; i < myRenderers.Length; i++)
            {
                myRenderers[i].enabled = false;
            }
        }

        if (GetComponent<Collider>())
        {
            GetComponent<Collider>().enabled = false;
        }

        GoDeadSkill();

        if (!string.IsNullOrEmpty(playerHitSkillName))
        {
            // The hit skill runs on the owner's skill manager, or on the manager passed in when it
            // had no battle controller.
            sm.ExecParallelAssetPoolSkill(playerHitSkillName);
        }

        if (!IsDeadDropItem())
        {
            // DeadHeartItem pickups are never reported to the manager.
            NorvaLixManager.Instance.NotifyStageItem(itemType, itemIndex, myTransform.position);
        }
    }

    /// <summary>
    /// ステージ味方の所持者なら通知処理を中止
    /// </summary>
    private bool CheckSaporterTrigger(NorvaLixController2 bc)
    {
        // Judges by the top controller, so a unit owned by a Supporter is also refused.
        NorvaLixController2 tbc = bc.GetTopBattleController();
        if (tbc && tbc.myUnitType == NorvaLix.UnitType.Supporter)
        {
            return true;
        }

        return false;
    }
}
