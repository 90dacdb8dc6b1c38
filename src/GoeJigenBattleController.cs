/*
 * Player controller that aims at the nearest weak point of the target the base search finds,
 * unless the player body data lists that enemy's pop ID. It also limits how often targets are
 * searched, depending on the mode.
 */
using UnityEngine;

[AddComponentMenu("CalveFen/Battle/Player/JigenBattleController")]
public class GoeJigenBattleController : GoeLT3BattleController {
    private Vector3 targetWeakPos;

    /// <summary>
    /// Runs the base search first and returns its result unchanged. Only when isTargetPos is true
    /// and the target has an avatar with a weak point are outpos and outdist replaced, with outdist
    /// measured from this unit to the weak point; outr and outtargetid stay as the base set them.
    /// </summary>
    protected override bool searchTargetPoint(bool far, NorvaLix.UnitType ttype, out Vector3 outpos,
                                              out float outr, out float outdist, out int outtargetid) {
        bool found = base.searchTargetPoint(far, ttype, out outpos, out outr, out outdist, out outtargetid);
        if (isTargetPos) {
            NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(outtargetid);
            if (bc && bc.myAvatar) {
                BriterenAvatarWeakPoint nearwp = bc.myAvatar.GetNearWeakPoint(myTransform.position);
                if (nearwp) {
                    bool aimAtWeakPoint = true;
                    if (getPlayerBodyData() != null) {
                        GoeEnemyBattleController2 ebc = bc as GoeEnemyBattleController2;
                        if (ebc != null) {
                            // An enemy whose pop ID is in the body data's list keeps the base aim
                            // point.
                            if (getPlayerBodyData().SearchIdList(ebc.popEnemyID)) {
                                aimAtWeakPoint = false;
                            }
                        }
                    }
                    if (aimAtWeakPoint) {
                        outpos = nearwp.GetPosition();
                        outdist = Vector3.Distance(myTransform.position, outpos);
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
                    azw = Time.time + UnityEngine.Random.Range(0.03f, 0.06f);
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
