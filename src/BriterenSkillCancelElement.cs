/*
 * Ends the parent skill if a cancel condition holds when the element runs. Any one of three
 * enabled checks is enough: the battle is in a win, lose or next-wave state; the direct owner is
 * no longer running; or the top owner is no longer running. A missing controller never triggers a
 * cancel.
 */
using UnityEngine;

/// <summary>
/// カットイン中にスキル中止させる
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Other/BriterenSkillCancelElement")]
public class BriterenSkillCancelElement : BriterenSkillBaseElement2
{
    [Header("実行者が死亡・場外などで行動できない場合にキャンセルさせる")]
    public bool ownerBattleRetire = false;
    [Header("ルート実行者が死亡・場外などで行動できない場合にキャンセルさせる")]
    public bool topOwnerBattleRetire = false;
    [Header("勝利／敗北確定時にキャンセルさせる")]
    public bool battleWinLose = true;

    /// <summary>
    /// 呼出順.優先度を返す
    /// </summary>
    public override int GetPriority()
	{
		return	200;
	}
	
	/// <summary>
	/// スキル要素実行
	/// </summary>
	public override void RunElement ()
	{
		if (recoveryFlag) {
			return;	// 戻りタイミング？
		}
		if (onceFlag) {
			return;	// 発動済み
		}
		
		if (CheckCancel ()) {
			CancelSkill ();
		}
	}
	
	private bool CheckCancel ()
	{
        if (battleWinLose)
        {
            // WinWait counts here, while the select-wave states do not.
            switch (NorvaLixManager.Instance.battleState)
            {
                case NorvaLixManager.BattleState.WinWait:
                case NorvaLixManager.BattleState.Win:
                case NorvaLixManager.BattleState.WinGUI:
                case NorvaLixManager.BattleState.Lose:
                case NorvaLixManager.BattleState.NextWave:
                    return true;
            }
        }
		
		// Both owner checks are skipped when their controller is null, so an absent owner does not
		// cancel.
		if (ownerBattleRetire) {
			if (parentBattleController != null) {
				if (!parentBattleController.IsRunning ())		return true;
			}
		}
		
		if ( topOwnerBattleRetire ) {
			NorvaLixController2	targetBC	= GetTopOwnerBattleController();
			if ( targetBC != null ) {
				if ( !targetBC.IsRunning() )					return true;
			}
		}
		
		return false;
	}
	
	private void CancelSkill ()
	{
		// Cancelling ends the whole parent skill, not just this element.
		parentSkill.EndSkill ();
	}
}
