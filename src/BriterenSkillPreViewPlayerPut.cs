/*
 * Spawns a preview player avatar as a child of this object and loads its assets. Its battle
 * controller is made invincible, put in standby and turned to face right. The job-based PutAvatar
 * takes the preset, body, skin and weapon from the job, or from customAvatarID when that is
 * positive. It waits for the controller to finish loading, optionally sends initMessage, and moves
 * the renderers from layer 19 to 31. The parameterless PutAvatar uses the preset and asset names
 * the fields hold and waits on the patch manager instead. GetBC returns the controller from the
 * latest successful call, or null before any.
 */
using System;
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenSkillPreViewPlayerPut")]
public class BriterenSkillPreViewPlayerPut : MonoBehaviour
{
	string avatarBodyAssetName = "P_10010000";
	string[] playerEquipAssetNames = new string[] {"P_10110000", "P_10130100"};
	string avatarName;
	BriterenAvatar ava;
	BriterenPlayerBattleController2 bc;
	
	string avatarPresetName = "PresetSwordMan";
	public string initMessage;
	public int customAvatarID = 0;
	
	
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.0f, 0.5f, 0.0f);
		Gizmos.DrawWireSphere(this.transform.position, 1.0f);
	}

	// Use this for initialization
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
	}

	//include itemid
	public IEnumerator PutAvatar( int job, int skilllv, bool npc, int itemid)
	{
		if (customAvatarID > 0) {
			job = customAvatarID;
		}
		
		avatarName = GoeAvatarManager.Instance.CreateAutoAvatarName();
		avatarPresetName = NorvaLixManager.Instance.bchara.GetPresetFromJob(job);
		// An unknown job yields no preset, and the coroutine ends before any avatar is created.
		if (string.IsNullOrEmpty(avatarPresetName)) {
			UnityEngine.Debug.Log("プレビュージョブがおかしい->" + job);
			yield break;
		}
		avatarPresetName += "_PreView";
				
		ava = GoeAvatarManager.Instance.CreatePresetAvatar(avatarName, avatarPresetName, this.transform.position, this.transform.rotation, true);
		if (ava == null)
		{
			Debug.LogWarning("アバターがおかしい");
			yield break;
		}


		bool isEvolved = GoeGenericFunction.Instance.IsEvolvedJob(job);
		avatarBodyAssetName = GoeAvatarManager.Instance.GetBodyAssetName(job, isEvolved);
		// Slot 0 holds the skin. Slot 1 is filled only when a weapon id survives the checks below.
		// Slot 2 is not set here.
		playerEquipAssetNames = new String[3];
		playerEquipAssetNames[0] = GoeAvatarManager.Instance.GetSkinEquipAssetname(job, npc,isEvolved);


		//NPCの種別から表示ウエポンIDを取得
		if( itemid == 0 ) {
			// With no item given, the weapon comes from the "levelups" table; job 5, for example,
			// looks up the label npc_weapon_5.
			string lblKey = "npc_weapon_"+job;
			if( GoeDataTableManager.Instance.ContainsKey("levelups",lblKey) ) {
				itemid = GoeDataTableManager.Instance.GetIntFromLabel("levelups", 0, lblKey);
			}
		}
		// This check runs after the table lookup, so it also clears a weapon id passed in by the
		// caller.
		if( GoeGenericFunction.Instance.CheckLoadingWeaponModel(job) == false ) {
			itemid = 0;
		}
		if( itemid > 0 ) {
			playerEquipAssetNames[1] = GoeAvatarManager.Instance.GetWeaponEquipAssetName(itemid);
		}
		bc = ava.GetBattleController() as BriterenPlayerBattleController2;
		bc.SetMuteki(true);
                NorvaLixManager.Instance.AddBattleObject(bc.myGameObject, NorvaLix.UnitType.Player);
		bc.SetNowMode(NorvaLix.CharaMode.Standby);
		bc.SetDirMode(NorvaLix.DirMode.Right, true);
		bc.SetSkillLevel(skilllv);
		ava.LoadAvatar(avatarBodyAssetName, playerEquipAssetNames);
		ava.SetRendererLayer(19);
		ava.myTransform.parent = this.transform;

		// The loop polls once per frame at end of frame until the controller reports its loading
		// complete.
		while (!bc.CheckLoading())
		{
			yield return new WaitForEndOfFrame();
		}

		if (!string.IsNullOrEmpty(initMessage))
		{
			// 一度待たないと、アニメーションチェックが間に合わない
			yield return null;
			bc.SendMessage(initMessage);
		}
		// Layer 31 is applied only after loading and the optional message.
		ava.SetRendererLayer(31);
		yield break;
	}

	public IEnumerator PutAvatar()
	{
		avatarName = GoeAvatarManager.Instance.CreateAutoAvatarName();
		ava = GoeAvatarManager.Instance.CreatePresetAvatar(avatarName, avatarPresetName, this.transform.position, this.transform.rotation, true);
		if (ava == null)
		{
			Debug.LogWarning("アバターがおかしい");
			yield break;
		}
		ava.LoadAvatar(avatarBodyAssetName, playerEquipAssetNames);

		bc = ava.GetBattleController() as BriterenPlayerBattleController2;
		bc.SetMuteki(true);
                NorvaLixManager.Instance.AddBattleObject(bc.myGameObject, NorvaLix.UnitType.Player);
		bc.SetNowMode(NorvaLix.CharaMode.Standby);
		bc.SetDirMode(NorvaLix.DirMode.Right, true);
		ava.myTransform.parent = this.transform;

		// Completion here is judged by the patch manager's asset bundle state for the avatar
		// object.
		while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(ava.myGameObject))
		{
			yield return new WaitForEndOfFrame();
		}

		yield break;
	}
	
	public BriterenPlayerBattleController2 GetBC()
	{
		return bc;
	}
}
