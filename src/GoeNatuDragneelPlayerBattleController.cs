/*
 * Gives a new special buff on each call only when the current wave stage's battleStageType equals
 * one particular value; with no manager, no stage or any other type it returns null.
 */
using UnityEngine;

public class GoeNatuDragneelPlayerBattleController : BriterenFairyTailPlayerBattleController
{
    // ナツスペシャルバフ（ナツ固有の効果！）
    public override BriterenNpcBuff GetSpecialBuffAbility()
    {
        if (NorvaLixManager.Instance != null) {
            BriterenWaveStage stage = NorvaLixManager.Instance.GetWaveStageScr();
            if (stage != null && stage.battleStageType == NorvaLix.BattleStageType.FairyTailAcnologia) {
                return new BriterenNpcBuff(BriterenNpcBuff.Types.FairyTailDragonSlayer, 0) {
                    JobID = 241,
                    charaNpcFlag = true,
                };
            }
        }

        return null;
    }
}
