/*
 * A Goe7Sin character that, on entering Standby with the special weapon equipped, swaps in ex
 * enemy search boxes. When it enters Standby without the weapon, it puts the originals back.
 * tmpEnemySearchBox holds the replaced boxes, and a non-null value means a swap is active, so the
 * swap is never applied twice. SetEquipSkinRenderers shows the extra weapon-hand mesh only while
 * the special weapon is worn. isNotifiedLoaded is forced true on Awake and after a continue.
 */
using System;
using UnityEngine;

public class GoeDianePlayerBattleController : Goe7SinPlayerBattleController
{
    /// <summary>
    /// Not serialized, so it is null at load; null means no swap is active.
    /// </summary>
    [NonSerialized]
    BriterenEnemySearchBox[] tmpEnemySearchBox;

    /// <summary>
    /// Matched slot by slot with enemySeartchBoxs; null slots leave the normal box in place.
    /// </summary>
    [SerializeField]
    BriterenEnemySearchBox[] exEnemySearchBox = new BriterenEnemySearchBox[5];

    private enum SkinnedMeshRendererIndex
    {
        Main = 0, // メイン
        GroundGladiusHand = 1, // 魔塵の巨剣持ち手
    };

    /// <summary>
    /// ステータス変化メッセージ
    /// </summary>
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        base.battleChangeMode(oldmode);
        if (nowMode == NorvaLix.CharaMode.Standby)
        {
            if(IsEquippingSpecialWeapon())
            {
                SetExEnemySearchBox();
            }
            else if(tmpEnemySearchBox != null)
            {
                RevertExEnemySearchBoc();
            }
        }
    }

    private void SetExEnemySearchBox()
    {
        // Returns while a swap is active, so the saved originals are never overwritten by ex
        // boxes.
        if (exEnemySearchBox == null || exEnemySearchBox.Length <= 0 || tmpEnemySearchBox != null)
            return;

        // Empty ex slots keep the normal box and leave a null in tmp. Reverting restores only the
        // swapped slots.
        tmpEnemySearchBox = new BriterenEnemySearchBox[exEnemySearchBox.Length];
        for (int i = 0; i < exEnemySearchBox.Length; ++i )
        {
            if (exEnemySearchBox[i] == null)  // 空だったらスキップ
                continue;

            tmpEnemySearchBox[i] = enemySeartchBoxs[i];
            enemySeartchBoxs[i] = exEnemySearchBox[i];
        }
    }

    private void RevertExEnemySearchBoc()
    {
        for (int i = 0; i < tmpEnemySearchBox.Length; ++i)
        {
            // Uses the ex array to tell which slots were swapped, since tmp slots for skipped
            // indices are null.
            if (exEnemySearchBox[i] != null)
                enemySeartchBoxs[i] = tmpEnemySearchBox[i];
        }
        tmpEnemySearchBox = null;
    }

    /// <summary>
    /// バトル初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        isNotifiedLoaded = true;
    }

    /// <summary>
    /// バトルコンティニュー処理
    /// </summary>
    /// <param name="powerUpFlag">パワーアップ使用フラグ</param>
    public override void NotifyBattleContinue(bool powerUpFlag)
    {
        base.NotifyBattleContinue(powerUpFlag);
        isNotifiedLoaded = true;
    }

    protected override void SetEquipSkinRenderers()
    {
        base.SetEquipSkinRenderers();
        if (myAvatar != null)
        {
            var avatarRequest = myAvatar.GetNowEquip();
            if (avatarRequest != null && avatarRequest.equipSkinRenderers != null && avatarRequest.equipSkinRenderers.Count > 0)
            {
                if (IsEquippingSpecialWeapon())
                {
                    // Each index is checked against the renderer count, so an avatar with only the
                    // main renderer is left unchanged.
                    if ((int)SkinnedMeshRendererIndex.GroundGladiusHand < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.GroundGladiusHand].gameObject.SetActive(true);
                    }
                }
                else
                {
                    if ((int)SkinnedMeshRendererIndex.GroundGladiusHand < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.GroundGladiusHand].gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
