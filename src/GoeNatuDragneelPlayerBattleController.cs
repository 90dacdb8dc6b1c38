using UnityEngine;

public class GoeNatuDragneelPlayerBattleController : GoeFairyTailPlayerBattleController
{
    // ナツスペシャルバフ（ナツ固有の効果！）
    public override GoeNpcBuff GetSpecialBuffAbility()
    {
        if (NorvaLixManager.Instance != null) {
            GoeWaveStage stage = NorvaLixManager.Instance.GetWaveStageScr();
            if (stage != null && stage.battleStageType == NorvaLix.BattleStageType.FairyTailAcnologia) {
                return new GoeNpcBuff(GoeNpcBuff.Types.FairyTailDragonSlayer, 0) {
                    JobID = 241,
                    charaNpcFlag = true,
                };
            }
        }

        return null;
    }
}
