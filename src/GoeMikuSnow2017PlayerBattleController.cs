/*
 * Snow Miku controller: hides the weapon in gem form and stops its skill whenever it goes out.
 */
using UnityEngine;


// --------------------------------------------------
// 初音ミク スノーミク
// --------------------------------------------------
public class GoeMikuSnow2017PlayerBattleController : GoeMagicaPlayerBattleController {
	// --------------------------------------------------
	// private メソッド

	// ジェム化と通常化の処理
	override protected void ChangeBodyToGem(bool isGem, bool bodyOnly)
	{
		// 継承
		base.ChangeBodyToGem(isGem, bodyOnly);

		// The weapon is visible only when not in gem form.
		SetWeapon(!isGem);
	}

	// アウト状態に設定（isDeadHeart:死アウトならTrue）
	override public void SetOutMode(bool deadHeart)
	{
		// 継承
		base.SetOutMode(deadHeart);

		// Unlike an optional flag, the skill stop here does not depend on `deadHeart`.
		StopSkill();

		return;
	}
}
