/*
 * Makes a thief unit target enemies first and coins second. It also clears the Steal buffs it
 * placed on enemies when it dies, leaves the field or the wave is lost. searchTargetPoint ignores
 * its far and ttype arguments and reads the search box, the search types and the coin setting from
 * the unit and the manager instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NorvaLix;
using BriterenDefine;

// シーフのみ
[ExecuteInEditMode]
public class BriterenThiefPlayerBattleController2 : BriterenPlayerBattleController2
{
    // コインかエネミーを探します
    // エネミー→コイン→NG 探し方はコインかエネミーかの設定より
    protected override bool searchTargetPoint( bool far, UnitType ttype, out Vector3 outpos, out float outr, out float outdist, out int outtargetid )
    {
        // All outputs start at zero so a failed search still returns defined values.
        outpos = Vector3.zero;
        outr = 0.0f;
        outdist = 0.0f;
        outtargetid = 0;

        bool    success = false;
        bool    farEnemy = false;
        bool    search = false;
        if( NorvaLixManager.Instance != null )
        {
            search = NorvaLixManager.Instance.CheckCoinSearch();
        }

        // The current search mode serves as an index into enemySeartchBoxs; an out-of-range mode
        // or a null box skips the enemy search.
        int     searchBox = (int)nowEnemySearchMode;
        if( enemySeartchBoxs != null && searchBox < enemySeartchBoxs.Length && searchBox >= 0 )
        {
            BriterenEnemySearchBox   esb = enemySeartchBoxs[searchBox];
            if( esb != null )
            {
                farEnemy = enemySearchType == SearchType.Farthest;
                success |= esb.SearchNearTargetPoint( mySkillManager.GetSkillScale(), farEnemy, out outpos, out outr, out outdist, out outtargetid, BuffType.Steal, false );
            }
        }

        // Coins are searched only when no enemy was found and the manager allows coin search;
        // search is reused to hold the farthest flag.
        if( !success && search )
        {
            search = coinSearchType == SearchType.Farthest;
            success |= base.searchTargetPoint( search, UnitType.Coin, out outpos, out outr, out outdist, out outtargetid );
        }

        return success;
    }

    protected override void battleChangeMode( CharaMode oldmode )
    {
        base.battleChangeMode( oldmode );

        switch( nowMode )
        {
            case CharaMode.Dead:
            case CharaMode.Out:
            case CharaMode.DeadOut:
            case CharaMode.LoseAWave:
                // RemoveStealBuff also runs from GoDeadSkill; once this unit's ID is gone from a
                // buff, later calls skip that enemy.
                RemoveStealBuff();
                break;
        }
    }

    // 死のスキルを呼び出します。
    public override void GoDeadSkill()
    {
        RemoveStealBuff();

        base.GoDeadSkill();
    }

    private void RemoveStealBuff()
    {
        ArrayList   enemyList = NorvaLixManager.Instance.enemyUnits;
        if( enemyList != null )
        {
            foreach( NorvaLixController2 bc2 in enemyList )
            {
                GoeBuff2 sb = bc2.GetBuff( BuffType.Steal );
                if( sb == null ) continue;

                if( !sb.sourceCharaIDList.Contains( GetID() ) ) continue;

                // Each Steal buff lists the thieves feeding it. Removing the last ID drops the
                // buff; otherwise repeatCount follows the count left, so three thieves going down
                // to two gives 2.
                sb.sourceCharaIDList.Remove( GetID() );
                if( sb.sourceCharaIDList.Count == 0 )
                {
                    bc2.buffStatus.Remove( sb );
                }
                else
                {
                    sb.repeatCount = sb.sourceCharaIDList.Count;
                }
            }
        }
    }
}
