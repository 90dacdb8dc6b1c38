/*
 * Magical Mirai 2016 controller: supplies its own special buff, shows the weapon only outside gem
 * form, and stops its skill on any out mode.
 */
using UnityEngine;


// --------------------------------------------------
// 初音ミク マジカルミライ2016
// --------------------------------------------------
public class GoeMikuMagical2016PlayerBattleController : GoeMagicaPlayerBattleController {
	// --------------------------------------------------
	// public メソッド

	public override BriterenNpcBuff GetSpecialBuffAbility()
	{
		// Builds a new buff object on each call, typed for this character and carrying the current
		// job.
		return new BriterenNpcBuff(BriterenNpcBuff.Types.MagicalMirai2016HatsuneMiku, 0, this.GetJob(), true);
	}
















	// --------------------------------------------------
	// private メソッド

	// ジェム化と通常化の処理
	override protected void ChangeBodyToGem(bool isGem, bool bodyOnly)
	{
		// 継承
		base.ChangeBodyToGem(isGem, bodyOnly);

		// `isGem` true hides the weapon and false shows it again, after the base body change.
		SetWeapon(!isGem);
	}

	// アウト状態に設定（isDeadHeart:死アウトならTrue）
	override public void SetOutMode(bool deadHeart)
	{
		// 継承
		base.SetOutMode(deadHeart);

		// Called for both kinds of out mode, whatever `deadHeart` is.
		StopSkill();

		return;
	}

}
