/*
 * Manages revival for a battle controller that owns it. It configures a GoeReviveController from
 * the owner's skill level, updates it each frame, and on revive runs a skill picked at random by
 * percentage from exReviveSkillInfo. Update and NotifyRevive do nothing until Init has set an
 * owner. The revival count is saved and restored under the owner's resume key.
 */
#pragma warning disable 168
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SuperRobotReviveSystem
{
	[Serializable]
	public class ExReviveSkillInfo
	{
		public	int		execRate	= 0;								// どれくらいの確率で実行するか?
		public	string	skillName = string.Empty;						// 実行するスキルの名前
	}

	private	NorvaLixController2	ownerBC								= null;

	[SerializeField]
	private	GoeReviveController	reviveController					= new GoeReviveController();

	[SerializeField]
	private int[]				reviveCountAsSkillLevel				= new int[5];

	public	ExReviveSkillInfo[]	exReviveSkillInfo					= new ExReviveSkillInfo[4];

	public	GoeReviveController	ReviveController
	{
		get{ return reviveController; }
	}

	public	List<string>	GetAssetBundleNames()
	{
		List<string>	abnames		= reviveController.GetAssetBundleNames();

		for(int i=0; i<exReviveSkillInfo.Length; i++)
		{
			if(exReviveSkillInfo[i] == null)
			{
				continue;
			}

			abnames.Add(exReviveSkillInfo[i].skillName);
		}

		return abnames;
	}

	public void Init( BriterenPlayerBattleController2 player )
	{
		if( player == null )
		{
			return;
		}

		ownerBC = player;

		int revivalCount	= reviveCountAsSkillLevel[(player.skillLevel - 1)];
		float mp			= 100;

		reviveController.SetParameters(revivalCount, (int)mp );
	}

	public void Init( GoeRankUpEnemyBattleController enemy )
	{
		if( enemy == null )
		{
			return;
		}

		ownerBC = enemy;

		int revivalCount = reviveCountAsSkillLevel[(enemy.skillLevel - 1)];
		float mp		 = 100;

		reviveController.SetParameters(revivalCount, (int)mp );
	}

	public void Update()
	{
		if(ownerBC == null)
		{
			return;
		}

		reviveController.UpdateProcess( ownerBC );

		// 退場時はリバイブ回数をリセットする
		if(ownerBC.nowMode == NorvaLix.CharaMode.Out)
		{
			// Once the owner is out, the revival count is zeroed.
			reviveController.CurrentRevivalCount = 0;
		}
	}

	public void NotifyRevive()
	{
		if(ownerBC == null)
		{
			return;
		}

		string skillName	= ChooseExReviveSkill();

		// 蘇生スキル実行
		// リバイブチェックを実行させない
		ownerBC.GoDirectSkill(skillName, false, false);
	}

	// リバイブスキルのランダムチョイス
	private	string ChooseExReviveSkill()
	{
		// Cumulative pick: each entry's execRate is subtracted until ran falls below one of them.
		// For example, rates 30 and 50 with ran 45 leave 15 after the first entry, which picks the
		// second. When no entry matches, entry 0's name is used.
		int ran = UnityEngine.Random.Range(0,100);
		string ret = string.Empty;

		for(int i=0; i<exReviveSkillInfo.Length; i++)
		{
			if(exReviveSkillInfo[i] == null)
			{
				continue;
			}

			if(ran < exReviveSkillInfo[i].execRate)
			{
				ret = exReviveSkillInfo[i].skillName;
				break;
			}
			else
			{
				ran -= exReviveSkillInfo[i].execRate;
			}
		}

		if(string.IsNullOrEmpty(ret))
		{
			ret = exReviveSkillInfo[0].skillName;
		}

		return ret;
	}

	public void Resume( string key )
	{
		// Stored under key + "revival_count", the same key that Recovery reads.
		NorvaLixResume.Instance.SetInt(key + "revival_count", reviveController.CurrentRevivalCount);
	}

	public void Recovery( string key )
	{
		reviveController.CurrentRevivalCount = NorvaLixResume.Instance.GetInt( key + "revival_count" );
	}

	public	string	TestChooseExReviveSkill()
	{
		return	ChooseExReviveSkill();
	}
}
