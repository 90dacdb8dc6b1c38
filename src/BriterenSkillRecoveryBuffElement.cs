/*
 * Removes debuffs from the parent battle controller when run. With the RandomOne type it picks one
 * bad buff at random. When m_IsDemeritSatan is set and IsExistInParty(24) holds, it removes
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillRecoveryBuffElement")]
public class BriterenSkillRecoveryBuffElement : BriterenSkillBaseElement2
{
	public override void RunElement()
	{
		if(onceFlag == true || recoveryFlag == true)	return;

		// The list starts empty, so the None type, or a blocked RandomOne, passes an empty array
		// to DeleteSkillBuff.
		List<NorvaLix.BuffType>	buffList = new List<NorvaLix.BuffType>();

		switch(m_RecoveryType)
		{
		case RecoveryType.RandomOne:
			if(!IsDemeritSatan()) buffList = GetRecoveryBuffTypeRandomOne();
			break;
		}

		if(parentBattleController != null)
		{
			parentBattleController.DeleteSkillBuff(buffList.ToArray(), true);
		}
	}

	/// <summary>
	/// デバフからランダムで1つを解除する
	/// </summary>
	/// <returns></returns>
	private List<NorvaLix.BuffType> GetRecoveryBuffTypeRandomOne()
	{
		List<NorvaLix.BuffType>	recoveryBuffTypeList = new List<NorvaLix.BuffType>();

		if(parentBattleController != null && parentBattleController.buffStatus != null)
		{
			// GoeBuff2.IsBadBuff decides which active buffs count as removable debuffs.
			List<GoeBuff2>	badBuffs = parentBattleController.buffStatus.FindAll(buff => GoeBuff2.IsBadBuff(buff.buffType));

			if(badBuffs != null && badBuffs.Count > 1)
			{
				// Random.Range with int arguments excludes the maximum, so with 3 debuffs the
				// index is 0, 1 or 2.
				GoeBuff2	removeTargetBuff = badBuffs[UnityEngine.Random.Range(0, badBuffs.Count)];
				recoveryBuffTypeList.Add(removeTargetBuff.buffType);
			}
			else if(badBuffs != null && badBuffs.Count == 1)
			{
				// A single debuff is taken directly, with no random draw.
				recoveryBuffTypeList.Add(badBuffs[0].buffType);
			}
		}

		return recoveryBuffTypeList;
	}
	
	private bool IsDemeritSatan(){
		if(m_IsDemeritSatan && NorvaLixManager.Instance != null && NorvaLixManager.Instance.IsExistInParty(24)){
			return true;
		}
		return false;
	}

	private enum RecoveryType
	{
		None,			//!< なし
		RandomOne,		//!< デバフからランダムで1つを解除する
	}

	[SerializeField]
	private RecoveryType		m_RecoveryType;			//!< 回復タイプ
	[SerializeField]
	private bool				m_IsDemeritSatan;		//!< サタンのデメリットを有効にするか
}
