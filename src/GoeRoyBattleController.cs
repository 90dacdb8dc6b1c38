/*
 * Player controller that aims at the nearest weak point of the target the base search finds,
 * unless the player body data lists that enemy's pop ID. It caches that body data on first use and
 * limits how often targets are searched, depending on the mode.
 */
using UnityEngine;

[AddComponentMenu("CalveFen/Battle/Player/RoyBattleController")]
public class GoeRoyBattleController : BriterenHagarenBattleController {
    private BriterenMagicaPlayerBodyData playrBodyData = null;
    private bool playerBodyDataFlag = false;

    /// <summary>
    /// The flag is set before the lookup, so a null result is cached and the avatar body is not
    /// searched again.
    /// </summary>
    protected BriterenMagicaPlayerBodyData getPlayerBodyData() {
        if (!playerBodyDataFlag) {
            playerBodyDataFlag = true;
            playrBodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
        }
        return playrBodyData;
    }

    /// <summary>
    /// Returns the base search result unchanged. When isTargetPos is true and the target's avatar
    /// has a nearest weak point, outpos becomes that point and outdist the distance from this unit
    /// to it; outr and outtargetid are kept.
    /// </summary>
    protected override bool searchTargetPoint(bool far , NorvaLix.UnitType ttype , out Vector3 outpos,
                                   out float outr , out float outdist , out int outtargetid ) {
        bool found = base.searchTargetPoint(far, ttype , out outpos , out outr , out outdist , out outtargetid );
        if (isTargetPos) {
            NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(outtargetid);
            if( bc && bc.myAvatar) {
                BriterenAvatarWeakPoint nearwp = bc.myAvatar.GetNearWeakPoint(myTransform.position);
                if( nearwp) {
                    bool aimAtWeakPoint = true;
                    if ( getPlayerBodyData()!=null) {
                        GoeEnemyBattleController2 ebc = bc as GoeEnemyBattleController2;
                        if( ebc!=null) {
                            // A listed pop ID means the base aim point is kept for that enemy.
                            if( getPlayerBodyData().SearchIdList( ebc.popEnemyID ) ) {
                                aimAtWeakPoint = false;
                            }
                        }
                    }
                    if( aimAtWeakPoint ) {
                        outpos = nearwp.GetPosition();
                        outdist = Vector3.Distance(myTransform.position , outpos );
                    }
                }
            }
        }
        return found;
    }

    ////処理が重いためオーバーライドして一部キャンセル
    protected override void updateEnemySearch() {
        switch (nowMode) {
        case NorvaLix.CharaMode.None:
        case NorvaLix.CharaMode.Set:
        case NorvaLix.CharaMode.Pull:
        case NorvaLix.CharaMode.ShotWait:
        case NorvaLix.CharaMode.RouletteWait:
            isTargetPos = false;
            break;
        case NorvaLix.CharaMode.HitSkill:
            break;
        case NorvaLix.CharaMode.Standby:
            if (Time.time >= azw) {
                SearchingTarget();
                azw = Time.time + UnityEngine.Random.Range(0.03f, 0.06f );
            }
            break;
        case NorvaLix.CharaMode.Shot:
        case NorvaLix.CharaMode.TapSkill:
        case NorvaLix.CharaMode.SecondSkill:
        case NorvaLix.CharaMode.FrontBackStep:
        case NorvaLix.CharaMode.PreViewShot:
            SearchingTarget();
            break;
        }
    }
}
