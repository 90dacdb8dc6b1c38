/*
 * Each run rolls a one-hit check against the enemy controller that owns the parent skill manager.
 * It succeeds only for a weak-point skill on an enemy not on the invalid ID list, and only when a
 * random roll falls below odds built from the top owner's attack, the enemy's current HP and
 * tables indexed by skill level. Success applies percent damage of type HP1 and plays the success
 * skill; failure applies type Constant and plays the failure skill at this element's position. A
 * cached caster controller, if there is one, is told each result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenSkillRuleBreakerElement : BriterenSkillBaseElement2
{
	public NorvaLix.BuffType[]	blockBuffs;						//!< デバフ
	public string		successSkillName = string.Empty;			//!< 処刑成功時に発生させるスキル
	public string 		failedSkillName = string.Empty;				//!< 処刑失敗時に発生させるスキル
	/// <summary>
	/// Indexed by skill level minus one, clamped to 0..4, so five entries are read. Each entry caps
	/// the raw odds before the tenfold scaling.
	/// </summary>
	public int[]				execRates = new int[] { 50, 100, 150, 300, 500 };			//!< 一撃確定となるオッズの上限
	public List<int>				invalidEnemyIDlist = new List<int>();		//!< 使用できない敵ID
	/// <summary>
	/// Uses the same index. The default five zeros make every odds value 0, so the roll never
	/// succeeds until these are set.
	/// </summary>
	[SerializeField] int[]		checkRates = new int[5];		//!< 処刑できるかどうかの判定値(確率に関与)
	int			execRate;										//!< 一撃確定となるオッズの上限
	float		checkRate;										//!< 処刑できるかどうかの判定値(確率に関与)
	/// <summary>
	/// Stays null when the top owner is not this controller type, and then no result notification
	/// is sent.
	/// </summary>
	[System.NonSerialized] GoeFateCasterPlayerBattleController myCaster;		//!< キャスターのバトルコントローラー


	/// <summary>
	/// アセットバンドル集積
	/// </summary>
	/// <param name="abnames"></param>
	public override void GetAssetBundles( ArrayList abnames )
	{
		base.GetAssetBundles( abnames );
		abnames.Add( successSkillName );
		abnames.Add( failedSkillName );
	}

	/// <summary>
	/// スキル開始
	/// </summary>
	public override void SetupElement()
	{
		base.SetupElement();

		NorvaLixController2 topController = GetTopOwnerBattleController();
		
		// When there is no top controller, myCaster keeps any value from an earlier setup.
		if ( topController != null )
		{
			//	制服の場合はキャスタークラスを保持
			myCaster = topController as GoeFateCasterPlayerBattleController;
		}
	}

	/// <summary>
	/// 毎フレーム処理
	/// 一撃確定攻撃を行うかどうか判定する
	/// </summary>
	public override void RunElement()
	{
		base.RunElement();
		if ( parentSkillManagerScr )
		{
			AttackRuleBreaker();
		}
	}

	/// <summary>
	/// 一撃確定する
	/// </summary>
	void AttackRuleBreaker()
	{
		string spawnSkillName;
		NorvaLix.PercentDamageType percentType = NorvaLix.PercentDamageType.Constant;

		// The blocking buff list is turned into a bit flag and passed on to AddPercentDamage.
		int blockBuff = NorvaLixManager.Instance.GetBuffBitFlag( blockBuffs );

		// 処刑判定を行う
		bool isSuccessRuleBreaker = CheckExecRuleBreaker();
		
		//! 処刑成功失敗情報を入れておく
		NorvaLixController2 topController = GetTopOwnerBattleController();
		NorvaLixController2 controller = parentSkillManagerScr.GetBattleController();
		if ( isSuccessRuleBreaker == false )
		{
			spawnSkillName = failedSkillName;
		}
		else
		{
			percentType = NorvaLix.PercentDamageType.HP1;
			spawnSkillName = successSkillName;
		}
		
		//! cast用の成功失敗を返す
		if ( myCaster != null )
		{
			myCaster.NotifyRuleBreakerResult( isSuccessRuleBreaker );
		}

		// Percent damage with factor 1.0 is applied on both outcomes; only the percent type
		// differs between success and failure.
		controller.AddPercentDamage( topController, 1.0f, percentType, blockBuff,
		                            NorvaLix.AttributeType.None, NorvaLix.PartsType.Body,
		                            myTransform.position, false, 1.0f, null,
		                            1, false, NorvaLix.AttackFeature.None, false, false );

		// オートカスの場合はカットインを出さないのでスペシャルスキルを発生させる
		if ( isSuccessRuleBreaker == true )
		{
			// The success skill goes through the short overload. The failure skill is placed at
			// this element's position and rotation with scale 1.0.
			controller.GoDirectSkill( spawnSkillName, false, false );
		}
		// 失敗の場合はカットインを出さないのでスペシャルスキルを発生させる
		else
		{
			// オートカス失敗時、キャスター以外のカットインが入らない対応
			controller.GoDirectSkill( spawnSkillName, false, myTransform.position, myTransform.rotation, 1.0f );
		}
	}
	
	/// <summary>
	/// 一撃確定判定を行う
	/// </summary>
	/// <returns>確定判定が成功ならtrue</returns>
	bool CheckExecRuleBreaker()
	{
		//! ヤッている対象が攻撃がダメージに弱いならば一撃確定攻撃の発動資格があるかどうか確認
		if( parentSkill == null )	return false;
		
		if( parentSkill.GetSkillDamageWeak() == false )
		{
			// 一撃確定攻撃での攻撃が弱点属性攻撃でないので、処刑判定失敗する
			return false;
		}
		
		NorvaLixController2 controller = parentSkillManagerScr.GetBattleController();		// バトルコントローラー情報
		// Only enemy controllers qualify, so a manager owned by a player always fails the check.
		GoeEnemyBattleController2 enemyController = controller as GoeEnemyBattleController2;
		if ( enemyController == null )
		{
			return false;
		}
		

		// IDs in invalidEnemyIDlist are checked against the enemy's popEnemyID and fail before any
		// roll.
		if( invalidEnemyIDlist.Contains( enemyController.popEnemyID) == true)
		{
			return false;
		}
		
		//! 処刑判定試行
		NorvaLixController2 topController = GetTopOwnerBattleController();
		int skillLevel = GetParentSkillLevel();		// 処刑スキルレベル
		// A non-player top owner has level 0, which clamps to index 0. Level 7 clamps to index 4.
		int indexOfArray = Mathf.Clamp( skillLevel - 1, 0, 4 );
		float targetATK = topController.GetAtkPower();		// 処刑を実行する対象のATK
		float targetHP = enemyController.hpPower;			// 処刑される相手のHP
		float limitRate = execRates[indexOfArray];
		checkRate = checkRates[indexOfArray];
		float odds = CalcOdds( targetATK, targetHP, checkRate, limitRate );

		int r = Random.Range( 0, 100 );
		// Example: attack 2000, enemy HP 10000 and check rate 20 give 4, below a limit of 50.
		// Times 10 this is 40, so rolls 0 to 39 succeed, a 40% chance.
		bool isSuccess = (r < odds);

		return isSuccess;
	}

	int GetParentSkillLevel()
	{
		BriterenPlayerBattleController2	player = null;
		NorvaLixController2 topController = GetTopOwnerBattleController();
		
		if( topController != null )
		{
			player = topController as BriterenPlayerBattleController2;
		}
		
		if( player == null )	return 0;
		
		return player.skillLevel;
	}

	/// <summary>
	/// 処刑できるかどうかの判定値(確率に関与)
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public float GetCheckRate( int index )
	{
		if ( checkRates == null || checkRates.Length <= 0 )
		{
			return 0;
		}

		// Example: index 9 with five entries reads entry 4, and a null or empty table yields 0.
		index = Mathf.Clamp( index, 0, checkRates.Length - 1 );
		int rate = checkRates[index];
		return rate;
	}

	/// <summary>
	/// オッズを計算して返す
	/// </summary>
	/// <param name="attack"></param>
	/// <param name="targetHP"></param>
	/// <param name="rate"></param>
	/// <param name="limit"></param>
	/// <returns></returns>
	public float CalcOdds( float attack, float targetHP, float rate, float limit )
	{
		float odds = attack / targetHP * rate;
		// Capping happens before the scaling, so any limit of 10 or more allows odds of 100, which
		// every roll from 0 to 99 beats.
		odds = Mathf.Min( odds, limit );

		return odds * 10;						//10倍して返す
	}
}
