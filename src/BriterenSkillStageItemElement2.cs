/*
 * When run, checks the owner: if itemType is SweetsItem and the parent manager's battle controller
 * is a player controller, it starts body scaling with the Donuts power-up. Other item types and
 * non-player controllers do nothing.
 */
using UnityEngine;
using NorvaLix;

/// <summary>
/// ステージ上アイテムを設定する
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillStageItemElement2")]
public class BriterenSkillStageItemElement2 : BriterenSkillBaseElement2
{
    /// <summary>
    /// Only SweetsItem has an effect; every other value falls to the empty default case.
    /// </summary>
    public NorvaLix.StageItem itemType;


    public override void RunElement() {
        if (onceFlag) {
            return;
        }

        if (recoveryFlag) {
            return;
        }

        if (parentSkillManagerScr) {
            NorvaLixController2 myBattleController = parentSkillManagerScr.GetBattleController();
            if (myBattleController) {
                // The cast is required because StartBodyScalingIn is called on
                // BriterenPlayerBattleController2; a failed cast skips the effect.
                switch (itemType) {
                    case NorvaLix.StageItem.SweetsItem:
                        BriterenPlayerBattleController2 playerController = myBattleController as BriterenPlayerBattleController2;
                        if (playerController) {
                            playerController.StartBodyScalingIn(NorvaLix.PowerUpType.Donuts, false);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

    }
}
