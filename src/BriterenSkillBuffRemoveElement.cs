/*
 * Removes buffs from a battle controller by chance and plays a success or failure skill on it.
 * RunElement targets the executor's own controller through RemoveBuff, which a subclass can call
 * with a different target. Depending on removeType, removal either deletes the configured buff
 * types or sweeps the controller's bad-status buffs. A result counts as success only when the rate
 * roll passes and at least one deletion reports true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキル実行者のバフを解除する
/// </summary>
[AddComponentMenu( "ZenviTia/Kerihime2/Skill/Buff/BriterenSkillBuffRemoveElement" )]
public class BriterenSkillBuffRemoveElement : BriterenSkillBaseElement2
{
    public enum RemoveType
    {
        ChooseTargetBuff = 0,   // 対象のバフを解除する
        AllBadStatus,           // すべての状態異常デバフを解除する
    }

    [SerializeField]
    protected RemoveType removeType = RemoveType.ChooseTargetBuff;

    /// <summary>
    /// Read only in ChooseTargetBuff mode; defaults to a single entry.
    /// </summary>
    public NorvaLix.BuffType[] targetBuffTypes = new NorvaLix.BuffType[1];

    /// <summary>
    /// バフ解除スキル名
    /// </summary>
    public string buffRemoveSKillName = null;

    /// <summary>
    /// 失敗時のバフ解除スキル名
    /// </summary>
    public string failedBuffRemoveSkillName = null;

    /// <summary>
    /// バフ解除確率(％)
    /// 100で常時解除される
    /// </summary>
    public int removeRate = 100;

    #region implementation

    public override void GetAssetBundles ( ArrayList abnames )
    {
        // 継承元の処理を呼ぶ
        base.GetAssetBundles( abnames );

        // AssetBundle追加
        abnames.Add( buffRemoveSKillName );
        abnames.Add( failedBuffRemoveSkillName );
    }


    /// <summary>
    /// スキル要素実行
    /// </summary>
    public override void RunElement()
    {
        if ( onceFlag )
        {
            // 発動済み
            return;
        }
        if ( recoveryFlag )
        {
            // 戻りタイミング？
            return;
        }

        RemoveBuff( parentBattleController );
    }

    /// <summary>
    /// A null target returns with no skill played. Because of the &amp;&amp; order, a failed rate
    /// roll skips the removal attempt and goes straight to the failure skill.
    /// </summary>
    protected virtual void RemoveBuff( NorvaLixController2 targetBC )
    {
        if ( targetBC == null )
        {
            return;
        }

        NorvaLixController2 topBC = GetTopOwnerBattleController();
        if ( topBC && NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC( topBC ) )
        {
            targetBC.GoDirectSkill( failedBuffRemoveSkillName );
        }
        else if ( CheckRemoveRate() && TryRemoveBuff( targetBC ) )
        {
            targetBC.GoDirectSkill( buffRemoveSKillName );
        }
        else
        {
            targetBC.GoDirectSkill( failedBuffRemoveSkillName );
        }
    }

    #endregion

    private bool CheckRemoveRate()
    {
        // The roll is 0 to 99, so removeRate 100 always passes and 0 never does; 25 passes on
        // rolls 0 through 24.
        int rand = Random.Range( 0, 100 );
        return rand < removeRate;
    }

    private bool TryRemoveBuff( NorvaLixController2 targetBC )
    {
        if ( targetBC == null )
        {
            return false;
        }

        bool isSuccess = false;

        switch ( removeType )
        {
            case RemoveType.ChooseTargetBuff:
                isSuccess = targetBC.DeleteSkillBuff( targetBuffTypes, true );
                break;

            // Walks buffStatus by index, skipping null entries and types that GoeBuff2.IsBadBuff
            // rejects; a single successful DeleteSkillBuff makes the whole call a success.
            case RemoveType.AllBadStatus:
                List<GoeBuff2> targetBuffs = targetBC.buffStatus;
                for ( int index = 0; index < targetBuffs.Count; ++index )
                {
                    if ( targetBuffs[index] == null )
                    {
                        continue;
                    }
                    if ( !GoeBuff2.IsBadBuff( targetBuffs[index].buffType ) )
                    {
                        continue;
                    }
                    if ( targetBC.DeleteSkillBuff( targetBuffs[index].buffType, true ) )
                    {
                        isSuccess = true;
                    }
                }
                break;
        }

        return isSuccess;
    }
}
