/*
 * Enemy controller that finds its player target only through an assigned search box, taking the
 * nearest or farthest target as configured.
 */
using UnityEngine;


[AddComponentMenu("CalveFen/Battle/Enemy/EnemyWrathBattleController")]
public class GoeWrathEnemyBattleController : GoeAvoidableEnemyBattleController {
    public enum SearchType {
        Nearest = 0,
        Farthest
    }

    [Header("プレイヤー索敵設定")]
    public BriterenEnemySearchBox enemySeartchBox;
    public SearchType enemySearchType;

    /// <summary>
    /// The far argument plays no part, because enemySearchType chooses nearest or farthest. All
    /// outputs are zeroed first, so with no search box assigned it returns false with zero values.
    /// </summary>
    protected override bool searchTargetPoint(bool far, NorvaLix.UnitType ttype, out Vector3 outpos, out float outr, out float outdist, out int outtargetid) 
    {
        outpos = Vector3.zero;
        outr = 0;
        outdist = 0;
        outtargetid = 0;

        bool fargetFlg = false;
        bool searchTypeFar = (enemySearchType == SearchType.Farthest);

            BriterenEnemySearchBox esearch = enemySeartchBox;
            if (esearch) {
                fargetFlg = esearch.SearchNearTargetPoint(false, false, mySkillManager.GetSkillScale(),
                                                               searchTypeFar,
                                                               out outpos, out outr, out outdist, out outtargetid);
            }

        return fargetFlg;
    }
}
