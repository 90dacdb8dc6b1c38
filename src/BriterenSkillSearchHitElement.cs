/*
 * Finds player units that are in battle and carry at least one bad buff. When there are several,
 * only the one nearest this element is kept. The hit skill then runs through each kept unit's own
 * skill manager at that unit's avatar target point, passing the parent skill's attack values, with
 * fallbacks when parentSkill is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Hit/BriterenSkillSearchHitElement")]
public class BriterenSkillSearchHitElement : BriterenSkillBaseElement2
{
	public override void GetAssetBundles( ArrayList abnames )
	{
		// Empty hit skill names are not registered, unlike some sibling elements.
		if( abnames == null || string.IsNullOrEmpty( m_HitSkillName ) )
		{
			return;
		}

		abnames.Add( m_HitSkillName );
	}

	public override void RunElement()
	{
		if(onceFlag == true || recoveryFlag == true)	return;

		// Stays null for the None search type, so the hit skill never runs.
		List<NorvaLixController2>	targetBattleConts = null;
		switch(m_SearchType)
		{
		case SearchType.UnitPlayerNearestBadStatus:
			targetBattleConts = SearchUnitPlayerNearestBadStatus();
			break;
		}

		if(targetBattleConts != null && targetBattleConts.Count > 0 && !string.IsNullOrEmpty(m_HitSkillName))
		{
			for(int contCnt = 0; contCnt < targetBattleConts.Count; contCnt++)
			{
				if(targetBattleConts[contCnt] == null)	continue;

				BriterenSkillManager2	skillManager = targetBattleConts[contCnt].GetSkillManager();
				if(skillManager == null)	continue;
				
				// Runs on the target's skill manager rather than the parent's, so the skill
				// appears on the target. The owner ID and the parent manager's ID still tie it to
				// this skill.
				skillManager.ExecParallelAssetPoolSkill(
					GetTargetPoint(skillManager),
					myTransform != null ? myTransform.rotation : Quaternion.identity,
					GetTopOwnerID(),
					parentSkillManagerScr != null ? parentSkillManagerScr.GetID() : 0,
					m_HitSkillName,
					parentSkill != null ? parentSkill.GetSkillAtkPower() : 1.0f,
					parentSkill != null ? parentSkill.GetSkillAtkAttribute() : NorvaLix.AttributeType.None,
					NorvaLix.PartsType.Body,
					false,
					1.0f,
					parentSkill != null ? parentSkill.GetSkillCriticalPower() : 0,
					parentSkill != null ? parentSkill.GetSkillHitRitu() : 0,
					0, recoveryFlag
				);
			}
		}
	}
	
	private Vector3 GetTargetPoint(BriterenSkillManager2 sm)
	{
		// Falls back to the world origin when the manager has no avatar.
		Vector3	targetPoint = Vector3.zero;

		if(sm != null && sm.myAvatar != null)
		{
			targetPoint = sm.myAvatar.GetTargetPoint();
		}

		return targetPoint;
	}

	/// <summary>
	/// 検索タイプ
	/// </summary>
	private enum SearchType
	{
		None,							//!< なし
		UnitPlayerNearestBadStatus,		//!< 連合プレイヤーで最も自身に近いバッドステータスを発動している者
	}
	
	/// <summary>
	/// 連合プレイヤーで最も自身に近いバッドステータスを発動している者を検索する
	/// </summary>
	/// <returns></returns>
	private List<NorvaLixController2> SearchUnitPlayerNearestBadStatus()
	{
		List<NorvaLixController2>	battleContList = new List<NorvaLixController2>();
		if(NorvaLixManager.Instance != null && NorvaLixManager.Instance.playerUnits != null && NorvaLixManager.Instance.playerUnits.Count > 0)
		{
			for(int playerUnitCnt = 0; playerUnitCnt < NorvaLixManager.Instance.playerUnits.Count; playerUnitCnt++)
			{
				if(NorvaLixManager.Instance.playerUnits[playerUnitCnt] == null)	continue;

				NorvaLixController2 battleCon = NorvaLixManager.Instance.playerUnits[playerUnitCnt] as NorvaLixController2;
				if(battleCon == null)	continue;

				if(!battleCon.IsBattle())	continue;
				
				// buffStatus is dereferenced directly, so each unit in battle needs a non-null
				// buff list.
				GoeBuff2	badStatus = battleCon.buffStatus.Find(buff => GoeBuff2.IsBadBuff(buff.buffType));
				if(badStatus == null)	continue;

				battleContList.Add(battleCon);
			}
		}

		// With a single candidate, or with no myTransform, the list is returned unchanged, so a
		// null myTransform keeps every candidate.
		if(myTransform != null && battleContList.Count > 1)
		{
			NorvaLixController2	nearest = null;
			// Starting at float.MaxValue makes the first candidate the nearest so far. The strict
			// comparison keeps the earlier unit on a tie.
			float	dis = float.MaxValue;
			for(int cnt = 0; cnt < battleContList.Count; cnt++)
			{
				float	curDis = Vector3.Distance(myTransform.position, battleContList[cnt].myTransform.position);
				if(curDis < dis)
				{
					dis = curDis;
					nearest = battleContList[cnt];
				}
			}

			if(nearest != null)
			{
				battleContList.Clear();
				battleContList.Add(nearest);
			}
			else
			{
				battleContList.Clear();
			}
		}

		return battleContList;
	}
	
	[SerializeField]
	private SearchType	m_SearchType;	//!< 検索タイプ

	[SerializeField]
	private string		m_HitSkillName = string.Empty;	//!< 当てるスキル名
}
