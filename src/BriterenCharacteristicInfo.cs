/*
 * Builds a vertical column of characteristic icons for a job. A data ID is chosen from the job and
 * weapon, and up to six ability IDs are read from that row's abi_1 to abi_6 columns. Icons are
 * taken from the pool manager, set up from each ability ID and stacked downward.
 * RecycleCharacteristicIcon returns them to the pool, and FoecrDeleateCharacteristicInfoText
 * closes any open detail popup on each icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BriterenCharacteristicInfo : MonoBehaviour
{
	private int JobID;

	private int WeaponID;

	private int MaxAbilityNum = 6;

	/// <summary>
	/// Fallback data IDs are type * 10000000 + job ID; for example, job 1234 with type 2 gives
	/// 20001234.
	/// </summary>
	private int IDCoefficient = 10000000;

	private int yInterval = 48;

	private List<int> AbilityIDList = new List<int>();

	private List<GameObject> CharacteristicIconList = new List<GameObject>();

	private List<BriterenCharacteristicIcon> BriterenCharacteristicIconScriptList = new List<BriterenCharacteristicIcon>();

	public void CreateCharacteristicInfoDefault(int _jobID)
	{
		this.CreateCharacteristicInfo(_jobID, 0);
	}

	public void CreateCharacteristicInfo(int _jobID)
	{
		// The weapon is derived from the job item's current level.
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(_jobID);
		int itemLevel = itemInfo.itemLevel;
		int nPCWeapon = GoeGenericFunction.Instance.GetNPCWeapon(_jobID, itemLevel);
		this.CreateCharacteristicInfo(_jobID, nPCWeapon);
	}

	public void CreateCharacteristicInfo(int _jobID, int _weaponID)
	{
		this.JobID = _jobID;
		this.WeaponID = _weaponID;
		int did = this.CreateCharacteristicDataID();
		this.CreateCharacteristicIcon(did);
	}

	/// <summary>
	/// Order of choice: a special-skill weapon match gives the type 2 ID; otherwise a weapon that
	/// has its own row in characteristic_list_datas is used directly; otherwise the type 1 default
	/// ID.
	/// </summary>
	private int CreateCharacteristicDataID()
	{
		GoeSpecialSkillData specialSkillData = NorvaLixManager.Instance.GetSpecialSkillData(this.JobID);
		if (specialSkillData != null && specialSkillData.ItemWeaponId == this.WeaponID)
		{
			return this.CreateCharacteristicDataID(2);
		}
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("characteristic_list_datas");
		if (tableData.ContainsId(this.WeaponID))
		{
			return this.WeaponID;
		}
		return this.CreateCharacteristicDataID(1);
	}

	private int CreateCharacteristicDataID(int type)
	{
		int result = 0;
		result = this.IDCoefficient * type + this.JobID;
		return result;
	}

	private void CreateCharacteristicIcon(int did)
	{
		this.AbilityIDList.Clear();
		this.CharacteristicIconList.Clear();
		this.BriterenCharacteristicIconScriptList.Clear();
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("characteristic_list_datas");
		// Reading stops at the first column that is zero or negative, so abilities must be filled
		// from abi_1 onward with no gaps.
		for (int i = 1; i <= this.MaxAbilityNum; i++)
		{
			int abilityId = tableData.GetIntFromId(did, "abi_" + i.ToString());
			if (abilityId <= 0)
			{
				break;
			}
			this.AbilityIDList.Add(abilityId);
		}
		for (int j = 0; j < this.AbilityIDList.Count; j++)
		{
			GameObject icon = GoeCharacteristicIconPoolManager.Instance.CreateCharacteristicIcon();
			this.CharacteristicIconList.Add(icon);
			icon.transform.parent = base.transform;
			icon.transform.localScale = Vector3.one;
			// Rows are placed in the same order as AbilityIDList, which keeps the icon and script
			// lists index-aligned.
			icon.transform.localPosition = this.CreatePosition(j);
			BriterenCharacteristicIcon component = icon.GetComponent<BriterenCharacteristicIcon>();
			component.SetCharacteristicIcon(this.AbilityIDList[j]);
			this.BriterenCharacteristicIconScriptList.Add(component);
		}
	}

	/// <summary>
	/// Example: index 2 gives y = -2 * 48 = -96, so each row sits 48 units below the previous one.
	/// </summary>
	private Vector3 CreatePosition(int index)
	{
		Vector3 pos = Vector3.zero;
		pos.y -= index * this.yInterval;
		return pos;
	}

	public void RecycleCharacteristicIcon()
	{
		for (int i = 0; i < this.CharacteristicIconList.Count; i++)
		{
			// When no pool manager instance exists, the icon is destroyed instead of recycled.
			if (GoeCharacteristicIconPoolManager.Instance != null)
			{
				GoeCharacteristicIconPoolManager.Instance.RecycleCharacteristicIcon(this.CharacteristicIconList[i]);
			}
			else
			{
				UnityEngine.Object.DestroyObject(this.CharacteristicIconList[i]);
			}
		}
		this.CharacteristicIconList.Clear();
		this.BriterenCharacteristicIconScriptList.Clear();
	}

	public void FoecrDeleateCharacteristicInfoText()
	{
		for (int i = 0; i < this.BriterenCharacteristicIconScriptList.Count; i++)
		{
			if (this.BriterenCharacteristicIconScriptList[i] != null)
			{
				this.BriterenCharacteristicIconScriptList[i].FoecrDeleateCharacteristicInfoText();
			}
		}
	}

	private enum EQUIP_TYPE
	{
		DEFAULT = 1,
		SPECIAL_EQUIP
	}
}
