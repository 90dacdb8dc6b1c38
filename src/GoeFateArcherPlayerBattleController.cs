/*
 * Swaps the tap and normal skills for the skill names in two five-slot arrays whenever the special
 * weapon is equipped. It preloads both arrays' asset bundles alongside the base ones, so the swap
 * can happen at any point in battle. In tap or timed skill modes with the weapon equipped,
 * reflectable damage is disabled; every other mode enables it again.
 */
using UnityEngine;
using System.Collections;

public class GoeFateArcherPlayerBattleController : GoeFatePlayerBattleController
{
	[HeaderAttribute("カラドボルグ設定")]
	public string[] caladbolgSkillNames_Tap = new string[ 5];

	public string[] caladbolgSkillNames = new string[ 5];

	/// <summary>
	/// Null or empty slots are skipped, so unused entries in either array add nothing to the bundle
	/// list.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		// 配列数はスキル用のキャラ１つの登録できる最大数を指定します
		foreach (string skillname in caladbolgSkillNames_Tap) {
			if (string.IsNullOrEmpty(skillname)) {
				continue;
			}

			// カラドボルグの置き換えがあり得るため、事前にスキル用アセットをロードしておく
			abnames.Add(skillname); // マスターバトルプレハブ制御用スキル
		}

		// 配列数はスキル用のキャラ１つの登録できる最大数を指定します
		foreach (string skillname in caladbolgSkillNames) {
			if (string.IsNullOrEmpty(skillname)) {
				continue;
			}

			// カラドボルグの置き換えがあり得るため、事前にスキル用アセットをロードしておく
			abnames.Add(skillname); // マスターバトルプレハブ制御用スキル
		}
	}

	/// <summary>
	/// Without the special weapon, the two skill modes leave the reflect flag as it was; only the
	/// default branch clears it.
	/// </summary>
	public override void SetNowMode(NorvaLix.CharaMode mode) {
		base.SetNowMode(mode);
		switch (mode) {
		case NorvaLix.CharaMode.TapSkill:
		case NorvaLix.CharaMode.SecondSkill:
			// カラドボルグ装備中の秒スキルは、断続的に攻撃中に反射ダメージが取得されてしまうので反射可能ダメージを無効化する
			// カラドボルグ装備中はフィールドに放つスキルになっているため...
			if (IsEquippingSpecialWeapon()) {
				SetInvalidReflectDamage(true);
			}
			break;

		default :
			SetInvalidReflectDamage(false);
			break;
		}
	}

	public override void GoTapSkill(int index)
	{
		// カラドボルグ専用のスキルを呼ぶ
		if (IsEquippingSpecialWeapon()) {
			// The index is used without a range check, so it must be below the array length (five
			// by default).
			string skillName = caladbolgSkillNames_Tap[index];
			goSkill(skillName, true);
		}
		else {
			base.GoTapSkill(index);
		}
	}
	
	public override void GoNormalSkill(int index, bool isMain)
	{
		// カラドボルグ専用のスキルを呼ぶ
		if (IsEquippingSpecialWeapon()) {
			string skillName = caladbolgSkillNames[index];
			// The caller's isMain is passed through here, whereas the tap path always passes true.
			goSkill(skillName, isMain);
		}
		else {
			base.GoNormalSkill(index, isMain);
		}
	}
	
}
