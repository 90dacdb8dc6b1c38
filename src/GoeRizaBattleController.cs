/*
 * Player controller that switches the InvalidReflectDamage feature on or off as its mode changes.
 */
using UnityEngine;


[AddComponentMenu("CalveFen/Battle/Player/RiZaBattleController")]
public class GoeRizaBattleController : BriterenHagarenBattleController
{
    //普通攻撃/TapSkillや2ndAttackの状態で「効かない！」演出を禁止する
    public override void SetNowMode(NorvaLix.CharaMode mode)
    {
        base.SetNowMode(mode);
        switch (mode)
        {
            case NorvaLix.CharaMode.TapSkill:
            case NorvaLix.CharaMode.SecondSkill:
                if (!CheckFeature(NorvaLix.UnitFeature.InvalidReflectDamage))
                {
                    AddFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
                }
                break;
            default:
                if (GoeDynamicStatusManager.Instance.BattleData == null || !GoeDynamicStatusManager.Instance.BattleData.ExistSpecialStageDressBuff(GoeSpecialStageDressBuff.Types.InvalidReflectDamage))
                {
                    if (CheckFeature(NorvaLix.UnitFeature.InvalidReflectDamage))
                    {
                        DeleteFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
                    }
                }
                break;
        }
    }
}
