/*
 * Customizes a player controller: preview normal attacks use free rotation, and the cut-in skill
 * depends on whether the attack was a tap. The non-tap cut-in name is also added to the asset
 * bundle list.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// エヴァンゲリオン777タイプ キャラコントローラ
/// </summary>
public class GoeEva2nd777PlayerBattleController : BriterenEvaPlayerBattleController
{
	//===============================
	// 処理
	//===============================

	/// <summary>
	/// 通常攻撃
	/// </summary>
	/// <param name="index"></param>
	/// <param name="isMain"></param>
	public override void GoNormalSkill(int index, bool isMain)
	{
		//--プレビュー場合はスキルモード再生用に振り向き方向はフリー回転にする
		if (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview)
		{
			// Free rotation lets skill playback in preview face freely; in other battle modes the
			// direction mode is left unchanged.
			this.SetDirMode(NorvaLix.DirMode.Free);
		}

		base.GoNormalSkill(index, isMain);
	}

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		// Adds the normal-hit cut-in name so that bundle is requested.
		abnames.Add(this.cutInAtNormalSkillNames);
	}

	/// <summary>
	/// カットイン技の名前を取得
	/// </summary>
	/// <param name="isTap"></param>
	/// <returns></returns>
	protected override string GetCutInSkillName(bool isTap)
	{
		//タップか否かで異なる技
		if (isTap)
		{
			// Tap attacks use the inherited attackCutInSkillName; all other attacks use this
			// class's field.
			return this.attackCutInSkillName;
		}
		else
		{
			return this.cutInAtNormalSkillNames;
		}
	}

	//===============================
	// フィールド
	//===============================
	[SerializeField] private string cutInAtNormalSkillNames = string.Empty;   // 通常攻撃ヒット時のカットイン技
}
