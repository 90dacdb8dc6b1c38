/*
 * Takes normal and tap skill names from the relief arrays when CheckSpecualWeapon is true and from
 * the inherited arrays otherwise, starts the skill when the index is in range, then records the
 * attack type and index and starts the magica attack. Starting the attack switches
 * magicaAttackMode to Attack, which runs a timed coroutine: wait, show the weapon, wait, hide it,
 * wait, then return to None. While the mode is not None, tap input counts as in interval and
 * Is2ndAttackMode is true. Reset and discard stop the coroutine and set None.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class GoeUMadokaPlayerBattleController : GoeMagicaPlayerBattleController
{
	public enum MagicaAttackMode
	{
		None,
		Attack
	}

	[System.Serializable]
	public class UMadokaTimeInfo
	{
		public float weaponDispStartTime;
		public float weaponDispTime = 1f;
		public float endWaitTime = 1f;
	}

	private MagicaAttackMode magicaAttackMode;

	[Header("時間調整設定")]
	public UMadokaTimeInfo normalSkillTimeInfo;
	public UMadokaTimeInfo tapSkillTimeInfo;

	[Header("救済の弓設定")]
	public string[] reliefNormalSkillNames;
	public string[] reliefTapSkillNames;

	/// <summary>
	/// Relief skill names are added so they load with the other bundles.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		if (reliefNormalSkillNames != null && reliefNormalSkillNames.Length > 0)
		{
			abnames.AddRange(reliefNormalSkillNames);
		}
		if (reliefTapSkillNames != null && reliefTapSkillNames.Length > 0)
		{
			abnames.AddRange(reliefTapSkillNames);
		}
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		string[] skillNames;
		if (CheckSpecualWeapon())
		{
			skillNames = reliefNormalSkillNames;
		}
		else
		{
			skillNames = normalSkillNames;
		}
		// A null array or out-of-range index starts no skill, but the magica attack below still
		// starts.
		if (skillNames != null && index >= 0 && index < skillNames.Length)
		{
			goSkill(skillNames[index], isMain, false);
		}
		magicaAttackType = MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.NormalSkill, index);
	}

	public override void GoTapSkill(int index)
	{
		string[] skillNames;
		if (CheckSpecualWeapon())
		{
			skillNames = reliefTapSkillNames;
		}
		else
		{
			skillNames = tapSkillNames;
		}
		if (skillNames != null && index >= 0 && index < skillNames.Length)
		{
			goSkill(skillNames[index], true, false);
		}
		magicaAttackType = MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.TapSkill, index);
	}

	protected override void resetMagicaData()
	{
		base.resetMagicaData();
		stopAttackCoroutine();
		magicaAttackMode = MagicaAttackMode.None;
	}

	protected override void CancelMagicaAttack()
	{
		base.CancelMagicaAttack();
	}

	protected override void DiscardMagicaAttack()
	{
		base.DiscardMagicaAttack();
		magicaAttackMode = MagicaAttackMode.None;
		stopAttackCoroutine();
	}

	protected override void StartMagicaAttack(MagicaAttackType atkType, int index)
	{
		base.StartMagicaAttack(atkType, index);
		ChangeMagicaAttackMode(MagicaAttackMode.Attack);
	}

	/// <summary>
	/// Any running startMagicaAttack is stopped first so only one timer runs; None also hides the
	/// weapon.
	/// </summary>
	private void ChangeMagicaAttackMode(MagicaAttackMode newmode)
	{
		magicaAttackMode = newmode;
		stopAttackCoroutine();
		string coroutineName = null;
		switch (newmode)
		{
		case MagicaAttackMode.None:
			SetWeapon(false);
			break;
		case MagicaAttackMode.Attack:
			coroutineName = "startMagicaAttack";
			break;
		}
		if (coroutineName != null)
		{
			StartCoroutine(coroutineName);
		}
	}

	private void stopAttackCoroutine()
	{
		StopCoroutine("startMagicaAttack");
	}

	protected override bool IsTapSkillInterval()
	{
		return magicaAttackMode != MagicaAttackMode.None;
	}

	public override bool Is2ndAttackMode()
	{
		return magicaAttackMode != MagicaAttackMode.None;
	}

	private IEnumerator startMagicaAttack()
	{
		// Normal-skill timing when IsMagicaNormalSkill is true, tap timing otherwise. Example with
		// the defaults 0, 1 and 1: the weapon shows at once, hides after 1, and the mode returns
		// to None after 2.
		UMadokaTimeInfo timeInfo = (!IsMagicaNormalSkill()) ? tapSkillTimeInfo : normalSkillTimeInfo;
		yield return StartCoroutine(waitTime(timeInfo.weaponDispStartTime));
		SetWeapon(true);
		yield return StartCoroutine(waitTime(timeInfo.weaponDispTime));
		SetWeapon(false);
		yield return StartCoroutine(waitTime(timeInfo.endWaitTime));
		ChangeMagicaAttackMode(MagicaAttackMode.None);
	}
}
