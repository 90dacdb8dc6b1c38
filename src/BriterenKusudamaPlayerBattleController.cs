/*
 * Player battle controller that adds a static bonus-coin formula, turns gravity back on when the
 * skill preview restarts, and rejects any damage while the unit is not running.
 */
using UnityEngine;

public class BriterenKusudamaPlayerBattleController : GoeOdateButaPlayerBattleController2 {
	public static int ID_BASE_COIN_VALUE = 800001510;

	/// <summary>
	/// The base value is read from the startup table on each call. Example: charaCount 4 gives 3
	/// units, so the result is 3 × base; a count of 0 or 1 gives 0; any count above 11 is capped at
	/// 10 units.
	/// </summary>
	public static int GetExtraCoin(int charaCount) {
		int units = Mathf.Clamp(charaCount - 1, 0, 10);
		int intFromTextStartupData = GoeDataTableManager.Instance.GetIntFromTextStartupData(ID_BASE_COIN_VALUE);
		return intFromTextStartupData * units;
	}

    //スキル継続後にスキルプレビューを再開した時に呼ばれるコールバック
    public override void RestartSkillPreView()
    {
        base.RestartSkillPreView();

        // Runs after the base restart.
        this.myRigidbody.useGravity = true;
    }

    public override GoeDamageData AddDamage(NorvaLixController2 topAssailantBc, float atk, NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData, int atkHitRitu, bool reflectDamage, bool useBlock, bool invalidReflect, NorvaLix.AttackFeature attackFeature, bool nonStopRevival)
    {
        if (!this.IsRunning())
        {
            // A unit that is not running gets a zero-value AlreadyDied result, and the base damage
            // logic is skipped.
            return new GoeDamageData(false, 0, 0, NorvaLix.NotifyBlockType.AlreadyDied);
        }
        return base.AddDamage(topAssailantBc, atk, atkAttribute, damageTarget, hitpos, weak, weakRitu, criticalData, atkHitRitu, reflectDamage, useBlock, invalidReflect, attackFeature, nonStopRevival);
    }
}
