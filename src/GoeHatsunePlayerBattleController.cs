/*
 * Swaps in special-weapon skills and enemy search boxes when `CheckSpecualWeapon()` reports that
 * the special weapon is equipped. Otherwise it behaves like the inherited magica controller. Tap
 * and normal skill calls look up a replacement skill name by the same index. If an entry is
 * missing or empty, the call falls through to the base skill. Every non-empty replacement name is
 * added to the asset bundle list so those skills are loaded. The search box swap runs on battle
 * initialization and again after a skill preview restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// --------------------------------------------------
// ハツネ
// --------------------------------------------------
public class GoeHatsunePlayerBattleController : GoeMagicaPlayerBattleController {
	// --------------------------------------------------
	// パラメータ

	[Header("GoeHatsunePlayerBattleController")]
	// スペシャル武器のスキル
	[SerializeField]
	private String[] m_SpecialWeaponTapSkillNames;
	/// <summary>
	/// Indexed like the `index` argument of `GoNormalSkill`. An empty entry keeps the base skill
	/// for that index.
	/// </summary>
	[SerializeField]
	private String[] m_SpecialWeaponAttackSkillNames;

	// スペシャル武器のSearchBox
	[SerializeField]
	private BriterenEnemySearchBox[] m_SpecialWeaponEnemySearchBoxs;

	// 死んだら攻撃を止める
	[SerializeField]
	private bool m_StopSkillOutMode;








	// --------------------------------------------------
	// 内部から呼ばれる処理

	// 必要なアセットバンドル名列挙
	override protected void getAssetBundleNames(ArrayList assetBundleNames)
	{
		// 継承元
		base.getAssetBundleNames(assetBundleNames);

		// スペシャル武器のアセットバンドル名を列挙していく
		if (assetBundleNames != null)
		{
			// Each list is checked separately, so either one may be left unset in the inspector.
			if (m_SpecialWeaponTapSkillNames != null)
			{
				for (var i = 0; i < m_SpecialWeaponTapSkillNames.Length; i++)
				{
					// Empty entries only mark indices that keep the base skill, so they are not
					// bundle names and are skipped.
					if (!String.IsNullOrEmpty(m_SpecialWeaponTapSkillNames[i]))
					{
						assetBundleNames.Add(m_SpecialWeaponTapSkillNames[i]);
					}
				}
			}

			if (m_SpecialWeaponAttackSkillNames != null)
			{
				// Same scan as the tap list. A name that appears in both lists is added twice.
				for (var i = 0; i < m_SpecialWeaponAttackSkillNames.Length; i++)
				{
					if (!String.IsNullOrEmpty(m_SpecialWeaponAttackSkillNames[i]))
					{
						assetBundleNames.Add(m_SpecialWeaponAttackSkillNames[i]);
					}
				}
			}
		}

		return;
	}








	// --------------------------------------------------
	// 公開処理

	// スペシャル武器装備時のタップスキル処理
	public override void GoTapSkill(int index)
	{
		// スペシャル武器装備
		if (CheckSpecualWeapon()
			// スペシャル武器のスキルが登録されてる
			&& m_SpecialWeaponTapSkillNames != null
			// 範囲内
			&& index >= 0
			&& index < m_SpecialWeaponTapSkillNames.Length
			// 置換の対象となるスキルが登録されてる
			&& !String.IsNullOrEmpty(m_SpecialWeaponTapSkillNames[index]))
		{
			// スペシャル武器のスキルを始動させる.
			// 名前を指定して始動させる
			goSkill(m_SpecialWeaponTapSkillNames[index], true, false);

			// タップスキル始動時のカメラ調整を行う
			adjustTapSkillCamera();
		}
		// それ以外の時は継承元と同じ処理
		else
		{
			// 継承元
			base.GoTapSkill(index);
		}

		return;
	}



	// スペシャル武器装備時の通常スキル処理
	public override void GoNormalSkill(int index, bool isMain)
	{
		// スペシャル武器装備
		if (CheckSpecualWeapon()
			// スペシャル武器のスキルが登録されてる
			&& m_SpecialWeaponAttackSkillNames != null
			// 範囲内
			&& index >= 0
			&& index < m_SpecialWeaponAttackSkillNames.Length
			// 置換の対象となるスキルが登録されてる
			&& !String.IsNullOrEmpty(m_SpecialWeaponAttackSkillNames[index]))
		{
			// スペシャル武器のスキルを始動させる.
			// 名前を指定して始動させる
			goSkill(m_SpecialWeaponAttackSkillNames[index], isMain, false);
		}
		// それ以外の時は継承元と同じ処理
		else
		{
			// 継承元
			base.GoNormalSkill(index, isMain);
		}

		return;
	}



	// Battle初期化ControllerまわりのNotify
	override public IEnumerator NotifyBattleInitialize() {

		// スペシャル武器装備の場合、SearchBoxを差し替える
		if (CheckSpecualWeapon())
		{
			ReplaceEnemySearchBoxForSpecualWeapon();
		}

		// The enumerator finishes on its first step. The search box swap is the only work done
		// here.
		yield break;
	}



	// スキルプレビュー時の復帰
	public override void RestartSkillPreView()
	{
		// 継承元
		base.RestartSkillPreView();

		// スペシャル武器装備の場合、SearchBoxを差し替える
		if (CheckSpecualWeapon())
		{
			// Runs after the base restart, so the special-weapon boxes are written last.
			ReplaceEnemySearchBoxForSpecualWeapon();
		}

		return;
	}



	// アウトモード設定
	override public void SetOutMode(bool deadHeart)
	{
		// 継承元
		base.SetOutMode(deadHeart);

		// 死んだら攻撃を停止する仕様がある場合
		if (m_StopSkillOutMode)
		{
			// スキルを停止する
			StopSkill();
		}
		return;
	}








	// --------------------------------------------------
	// 内部処理

	// スペシャル武器装備のためにSearchBoxを差し替える
	private void ReplaceEnemySearchBoxForSpecualWeapon()
	{
		// Both arrays are needed. If either is null, the inherited boxes are left as they are.
		if (enemySeartchBoxs != null && m_SpecialWeaponEnemySearchBoxs != null)
		{
			// The loop runs over the inherited array's length. Extra special boxes beyond it are
			// ignored.
			for (var i = 0; i < enemySeartchBoxs.Length; i++)
			{
				// A missing index or a null entry keeps the current box. For example, with 3
				// inherited boxes and special boxes [A, null], only index 0 becomes A.
				if ((i < m_SpecialWeaponEnemySearchBoxs.Length) && (m_SpecialWeaponEnemySearchBoxs[i] != null))
				{
					// Writes into the inherited array itself, so later code that reads
					// `enemySeartchBoxs` sees the special box.
					enemySeartchBoxs[i] = m_SpecialWeaponEnemySearchBoxs[i];
				}
			}
		}
	}
}
