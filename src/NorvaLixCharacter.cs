/*
 * Builds and refreshes the battle avatars for the player, party NPCs, friend, princess, princess
 * order units and pets, all through the shared avatar manager, which looks them up by name. Each
 * creator gathers a preset name from GetPresetFromJob, a body asset and a three-slot equipment
 * array, hands them to createAvatar, and then fills the avatar's battle controller with level,
 * stats, name, job, skill level, flags and poison resistance. Party NPC avatars are recorded in
 * npc2ava, so UpdateNpcStatus can refresh them and WaitPlayerPrincessNpcFriendCharacter can wait
 * on each. CreateTransformAvatar gives owner transform avatars a second linked avatar whose name
 * ends in "T". The Update methods only change the controllers of avatars that already exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class NorvaLixCharacter : MonoBehaviour
{
	//BattleManager
	public NorvaLixManager manager = null;

	//Preset JobAvatar GoeAvaterPreset
	[SerializeField]
	private string[] presetJobAvatarNames = null;

	//Preset ExJobAvatar
	[SerializeField]
	private string[] presetExJobAvatarNames = null;

	/// <summary>
	/// Pairs a job id with a preset name for the evolved and girls-member tables, which
	/// GetPresetFromJob scans linearly.
	/// </summary>
	[Serializable]
	public struct AvatarInfo
	{
		/// <summary>
		/// Entries whose JobID is 0 are skipped during lookup, so a table slot left at 0 never
		/// matches anything.
		/// </summary>
		public int JobID;
		public string avatarName;
	}

	//Preset EvolvedJobAvatar
	[SerializeField]
	private AvatarInfo[] presetEvolvedJobAvatarNames = null;

	//Preset GirlsMemberJobAvatar
	[SerializeField]
	private AvatarInfo[] presetGirlsMemberAvatarNames = null;

	//Pet Assetbundle
	public GameObject petAssetManageObject = null;

	//NPC name & Avatar
	public Dictionary<string, BriterenAvatar> npc2ava = new Dictionary<string, BriterenAvatar>();

	//PresetJodAvatarNameの取得
	public string[] GetPresetJobAvatarNames()
	{
		return presetJobAvatarNames;
	}

	public string[] GetPresetExJobAvatarNames()
	{
		return presetExJobAvatarNames;
	}

	//PresetJodAvatarNameの取得
	public AvatarInfo[] GetPresetEvolvedJobAvatarNames()
	{
		return presetEvolvedJobAvatarNames;
	}

	//PresetGirlsMemberAvatarNameの取得
	public AvatarInfo[] GetPresetGirlsMemberAvatarNames()
	{
		return presetGirlsMemberAvatarNames;
	}

	//PresetAvatarの名前を作る
	public string GetPresetFromJob(int job)
	{
		// The base, evolved and girls tables are required here; the ex table may be null, and in
		// that case only its own branch below is skipped.
		if (presetJobAvatarNames == null || presetEvolvedJobAvatarNames == null || presetGirlsMemberAvatarNames == null)
		{
			Debug.LogWarning("アバタープリセット名が設定されていません @ NorvaLixCharacter");
			return null;
		}

		if (job < 0)
		{
			Debug.LogWarning("GetPresetFromJob() ジョブがおかしい->" + job);
			return null;
		}

		//職初期ジョブはプリセットが決まっている
		if (job < presetJobAvatarNames.Length)
		{
			// The job id is used directly as the index. For example, job 3 with ten base names
			// returns element 3.
			return presetJobAvatarNames[job];
		}

		// Offsets the job into the ex table. For example, job 205 gives index 5, which is used
		// only if the ex table has more than five entries and job 205 was not already caught by
		// the base table.
		int exJobLen = job - 200;
		if (presetExJobAvatarNames != null && exJobLen >= 0 && exJobLen < presetExJobAvatarNames.Length)
		{
			return presetExJobAvatarNames[exJobLen];
		}

		//進化ジョブ・ガールズジョブはプリセットのテーブルから引く
		if (job > 600)
		{
			// The test is strictly greater than 600. Job 650 searches the evolved table, while
			// jobs 600 and below, such as 450, fall through to the girls table.
			foreach (NorvaLixCharacter.AvatarInfo ai in presetEvolvedJobAvatarNames)
			{
				if (ai.JobID == 0)
				{
					continue;
				}
				if (ai.JobID == job)
				{
					return ai.avatarName;
				}
			}
		}
		else
		{
			foreach (NorvaLixCharacter.AvatarInfo ai in presetGirlsMemberAvatarNames)
			{
				if (ai.JobID == 0)
				{
					continue;
				}
				if (ai.JobID == job)
				{
					return ai.avatarName;
				}
			}
		}
		// Returns null when no table has the job. Callers pass this on to the avatar manager as
		// the preset name.
		return null;
	}

	//主人公アバターの作成
	public BriterenAvatar CreatePlayerAvatar()
	{
		//プレイヤーの作成
		string playerAvatarName = "player";
		// The player's job, level, stats and weapon all come from the user status manager's
		// current character info.
		GoeCharacterInfo player = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		int playerJob = player.charaJob;
		bool playerIsEvolvedJob = GoeGenericFunction.Instance.IsEvolvedJob(playerJob);
		string playerPreset = GetPresetFromJob(playerJob);
		string playerBodyAsset = GoeAvatarManager.Instance.GetBodyAssetName(playerJob, playerIsEvolvedJob);
		// The equipment array is laid out as skin in slot 0, weapon in slot 1 and a third slot.
		// The player's skin is requested with the NPC flag false.
		string[] playerEquipAssets = new string[]{
			GoeAvatarManager.Instance.GetSkinEquipAssetname(playerJob, false, playerIsEvolvedJob),
			null,
			null};

		int playerWeaponItemId = player.weaponItemId;
		// A weapon id of 0 or below leaves slot 1 null, so no weapon model is loaded.
		if (playerWeaponItemId > 0)
		{
			playerEquipAssets[1] = GoeAvatarManager.Instance.GetWeaponEquipAssetName(playerWeaponItemId);
		}

		// createAvatar replaces any existing "player" avatar, so calling this again rebuilds the
		// player from the current character info.
		BriterenAvatar playerAvatar = createAvatar(playerAvatarName, playerPreset, playerBodyAsset, playerEquipAssets);
		if (playerAvatar)
		{
			BriterenPlayerBattleController2 ebc = playerAvatar.GetBattleController() as BriterenPlayerBattleController2;
			ebc.SetStatus(player.charaLevel, player.charaHp, player.charaAtk, player.charaDef);
			ebc.SetCharacterName(GoeUserStatusManager.Instance.getUserName());
			ebc.SetJob(playerJob, false);
			// The skill level is looked up with the index playerJob - 1, so job 1 reads entry 0.
			ebc.SetSkillLevel(GoeUserStatusManager.Instance.GetSkillLevel(playerJob - 1));
			ebc.SetNpcFlag(false);
			ebc.AddFeature(NorvaLix.UnitFeature.Player);
			//毒耐性
			SetPoisonResist(ebc, playerJob);
		}

		return playerAvatar;
	}

	public void UpdatePlayerSkillLevel()
	{
		string playerAvatarName = "player";
		GoeCharacterInfo player = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		int playerJob = player.charaJob;

		// Reuses the live "player" avatar without reloading assets and reapplies the same
		// controller settings that CreatePlayerAvatar uses. It does nothing if the avatar does not
		// exist.
		BriterenAvatar playerAvatar = GoeAvatarManager.Instance.GetAvatar(playerAvatarName);
		if (playerAvatar)
		{
			BriterenPlayerBattleController2 ebc = playerAvatar.GetBattleController() as BriterenPlayerBattleController2;
			ebc.SetStatus(player.charaLevel, player.charaHp, player.charaAtk, player.charaDef);
			ebc.SetCharacterName(GoeUserStatusManager.Instance.getUserName());
			ebc.SetJob(playerJob, false);
			ebc.SetSkillLevel(GoeUserStatusManager.Instance.GetSkillLevel(playerJob - 1));
			ebc.SetNpcFlag(false);
			ebc.AddFeature(NorvaLix.UnitFeature.Player);
			//毒耐性
			SetPoisonResist(ebc, playerJob);
		}
	}

	public void UpdatePlayerName()
	{
		string playerAvatarName = "player";
		BriterenAvatar playerAvatar = GoeAvatarManager.Instance.GetAvatar(playerAvatarName);
		if (playerAvatar)
		{
			BriterenPlayerBattleController2 ebc = playerAvatar.GetBattleController() as BriterenPlayerBattleController2;
			ebc.SetCharacterName(GoeUserStatusManager.Instance.getUserName());
		}
	}

	public void UpdatePlayerParam()
	{
		string playerAvatarName = "player";
		GoeCharacterInfo player = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		// The info object is passed to SetPlayerDeckCharacterStatus before its stats are read, so
		// anything that call writes into player reaches the controller below.
		GoeUserStatusManager.Instance.SetPlayerDeckCharacterStatus(player);

		BriterenAvatar playerAvatar = GoeAvatarManager.Instance.GetAvatar(playerAvatarName);
		if (playerAvatar)
		{
			BriterenPlayerBattleController2 ebc = playerAvatar.GetBattleController() as BriterenPlayerBattleController2;
			ebc.SetStatus(player.charaLevel, player.charaHp, player.charaAtk, player.charaDef);
		}
	}

	//主人公仲間Npcアバターの作成
	public void CreatePlayerNpcParty()
	{
		//プレイヤー
		GoeCharacterInfo info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();

		//生成していたアバターを記憶しておく
		string[] currAvatarNames = null;
		// Snapshots the current NPC names before npc2ava is cleared, so avatars that are not
		// rebuilt this time can still be found and destroyed afterwards.
		if (npc2ava.Count > 0)
		{
			currAvatarNames = new string[npc2ava.Count];
			int idx = 0;
			foreach (string avaname in npc2ava.Keys)
			{
				currAvatarNames[idx] = avaname;
				idx++;
			}
		}

		//NPC
		npc2ava.Clear();
		// A null partyNpcIds leaves npc2ava empty, and every previously created NPC avatar is then
		// destroyed by the loop below.
		if (info.partyNpcIds != null)
		{
			for (int i = 0; i < info.partyNpcIds.Length; i++)
			{
				int jobId = info.partyNpcIds[i];
				// The job id also serves as the inventory item id for level lookup, and owner is
				// true, so the avatar is named "npc_<job>" with no "T".
				BriterenAvatar ava = createNpcAvatar(jobId, jobId, true);
				CreateTransformAvatar(ava, jobId, NorvaLix.CharacterType.Npc, null);
			}
		}

		//今回は生成しなかったアバターを削除
		if (currAvatarNames != null)
		{
			// Names that were rebuilt are present again in npc2ava and survive. Only names no
			// longer produced, including stale "T" avatars, are destroyed.
			for (int i = 0; i < currAvatarNames.Length; i++)
			{
				string avaname = currAvatarNames[i];
				if (!npc2ava.ContainsKey(avaname))
				{
					GoeAvatarManager.Instance.DestroyAvatar(avaname);
				}
			}
		}
	}

	//TransformAvatarの生成
	private void CreateTransformAvatar(BriterenAvatar baseAva, int baseJobId, NorvaLix.CharacterType characterType, GoeCharacterInfo charainfo)
	{
		if (baseAva)
		{
			// Only an avatar that is a transform avatar of Owner type with a positive transform
			// job gets a linked partner. Anything else returns without changes.
			BriterenTransformAvatar baseTransformAvatar = baseAva as BriterenTransformAvatar;
			if (baseTransformAvatar && baseTransformAvatar.transformAvatarType == NorvaLix.TransformAvatarType.Owner)
			{
				int transJob = baseTransformAvatar.transformAvatarJob;
				if (transJob > 0)
				{
					BriterenAvatar linkAva = null;

					// The Player type and unknown types create no linked avatar, so nothing is
					// linked for them.
					switch (characterType)
					{
						//疑似アバターの生成
						default:
						case NorvaLix.CharacterType.Player:	//主人公
							break;
						case NorvaLix.CharacterType.Friend:	//フレンド
							// This calls back into CreateFriendAvatar with a positive transJob.
							// That call skips CreateTransformAvatar, so the recursion stops after
							// one level.
							linkAva = CreateFriendAvatar(charainfo, transJob);
							break;
						case NorvaLix.CharacterType.Npc:		//NPC
							// Passes the base job as the item id, so the transform NPC takes its
							// level and weapon from the owner's inventory item, and owner is
							// false, which adds the "T" suffix.
							linkAva = createNpcAvatar(transJob, baseJobId, false);
							break;
					}

					if (linkAva)
					{
						// The link is set in both directions. The partner is then marked as
						// Transform so it is not treated as an owner itself.
						baseTransformAvatar.SetLinkAvatar(linkAva);

						BriterenTransformAvatar linkTransformAvatar = linkAva as BriterenTransformAvatar;
						if (linkTransformAvatar)
						{
							linkTransformAvatar.SetLinkAvatar(baseAva);
							if (linkTransformAvatar.copyAtkHpFromOwner)
							{
								linkTransformAvatar.CopyAtkHp(baseAva);
							}
							linkTransformAvatar.transformAvatarType = NorvaLix.TransformAvatarType.Transform;
						}
					}
				}
			}
		}
	}


	//職業アバター
	private BriterenAvatar createNpcAvatar(int job, int jobitemid, bool owner)
	{
		// A job of 0 or less produces no avatar and returns null. CreateTransformAvatar accepts a
		// null base avatar.
		if (job <= 0)
		{
			return null;
		}

		bool isEvolvedJob = GoeGenericFunction.Instance.IsEvolvedJob(job);
		string npcAvatarName = "npc_" + job;
		if (!owner)
		{
			npcAvatarName += "T";
		}
		string npcPreset = GetPresetFromJob(job);
		string npcBodyAsset = GoeAvatarManager.Instance.GetBodyAssetName(job, isEvolvedJob);
		string[] npcEquipAssets = new string[]{
			GoeAvatarManager.Instance.GetSkinEquipAssetname(job, true, isEvolvedJob),
			null,
			null};

		// Without an inventory item for jobitemid, the weapon slot stays null.
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(jobitemid);
		if (itemInfo != null)
		{
			int weaponId = GoeGenericFunction.Instance.GetNPCWeapon(job, itemInfo.itemLevel);

			// The weapon is dropped when it belongs to a collaboration character only, or when the
			// job does not load weapon models. Either case sets it to -1 and fails the > 0 test.
			if(GoeGenericFunction.Instance.CheckCollaboCharaOnlyWeapon( weaponId ))
			{
				weaponId = -1;
			}

			if (!GoeGenericFunction.Instance.CheckLoadingWeaponModel(job))
			{
				weaponId = -1;
			}
			if (weaponId > 0)
			{
				npcEquipAssets[1] = GoeAvatarManager.Instance.GetWeaponEquipAssetName(weaponId);
			}
		}

		BriterenAvatar npcAvatar = createAvatar(npcAvatarName, npcPreset, npcBodyAsset, npcEquipAssets);
		if (npcAvatar)
		{
			//dictionaryに登録しておく
			npc2ava[npcAvatarName] = npcAvatar;
			int baseAtk = 0;
			int baseHp = 0;
			int baseMagic = 0;
			// If the job's item is missing, the level falls back to 1, as for the pet.
			int level = (itemInfo != null) ? itemInfo.itemLevel : 1;
			// The NPC weapon is computed again from level and is used only for the transmigration
			// check. It ignores the clearing above, so a weapon dropped from the model can still
			// switch the stat and skill tables.
			int weaponId = GoeGenericFunction.Instance.GetNPCWeapon(job, level);
			bool isTransmigration = GoeGenericFunction.Instance.CheckTransmigrationItem(weaponId);
			GoeUserStatusManager.Instance.GetCharacterBaseStatus(job, level, out baseAtk, out baseMagic, out baseHp, isTransmigration);

			BriterenPlayerBattleController2 ebc = npcAvatar.GetBattleController() as BriterenPlayerBattleController2;
			if (ebc == null)
			{
				// Debug.Break pauses the editor player when the controller is not a
				// BriterenPlayerBattleController2. Execution then continues to the next line.
				Debug.Break();
			}
			// The magic value is passed in the fourth position, the slot the player path fills
			// with defence.
			ebc.SetStatus(level, baseHp, baseAtk, baseMagic);
			// The display name is resolved in two steps: the job row's "text" label in itemdatas
			// gives a text id, and GetText turns that id into the string.
			int nameId = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", job, "text");
			ebc.SetCharacterName(GoeDataTableManager.Instance.GetText(nameId));
			ebc.SetJob(job, true);
			//skill
			int skillLv = 1;
			// Transmigrated weapons read the skill level from the "t_npc_skilllv" column of the
			// levelups row for this level. All other weapons read "npc_skilllv".
			if (isTransmigration)
			{
				skillLv = GoeDataTableManager.Instance.GetIntFromLabel("levelups", level, "t_npc_skilllv");
			}
			else
			{
				skillLv = GoeDataTableManager.Instance.GetIntFromLabel("levelups", level, "npc_skilllv");
			}
			ebc.SetSkillLevel(skillLv);

			ebc.SetNpcFlag(true);	//NPC
			ebc.AddFeature(NorvaLix.UnitFeature.Npc);	//NPC
			// Only the linked transform avatar starts in Transform mode. The owner keeps its
			// default mode.
			if (!owner)
			{
				ebc.SetNowMode(NorvaLix.CharaMode.Transform);	//Transform時
			}
			//毒耐性
			SetPoisonResist(ebc, job);

			return npcAvatar;
		}
		return null;
	}

	//生成済みの職業アバターのｽﾃｰﾀｽ更新
	public void UpdateNpcStatus()
	{
		//プレイヤー
		GoeCharacterInfo info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();

		//NPC
		if (info.partyNpcIds != null)
		{
			for (int i = 0; i < info.partyNpcIds.Length; i++)
			{
				int jobId = info.partyNpcIds[i];
				BriterenAvatar ava = updateNpcStatus(jobId, jobId, true);

				//TransformAvatarの更新
				if (ava)
				{
					BriterenTransformAvatar baseTransformAvatar = ava as BriterenTransformAvatar;
					if (baseTransformAvatar && baseTransformAvatar.transformAvatarType == NorvaLix.TransformAvatarType.Owner)
					{
						int transJob = baseTransformAvatar.transformAvatarJob;
						if (transJob > 0)
						{
							updateNpcStatus(transJob, jobId, false);

						}
					}
				}
			}
		}
	}

	//職業アバターのステータス更新
	private BriterenAvatar updateNpcStatus(int job, int jobitemid, bool owner)
	{
		if (job <= 0)
		{
			return null;
		}
		// Rebuilds the same name as createNpcAvatar so it finds the existing avatar. The
		// controller is updated in place with no asset reload, and the name and mode are left
		// unchanged.
		string npcAvatarName = "npc_" + job;
		if (!owner)
		{
			npcAvatarName += "T";
		}

		// As at creation, a missing item makes the level fall back to 1.
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(jobitemid);
		BriterenAvatar npcAvatar = GoeAvatarManager.Instance.GetAvatar(npcAvatarName);

		if (npcAvatar)
		{
			int baseAtk = 0;
			int baseHp = 0;
			int baseMagic = 0;
			int level = (itemInfo != null) ? itemInfo.itemLevel : 1;
			int weaponId = GoeGenericFunction.Instance.GetNPCWeapon(job, level);
			bool isTransmigration = GoeGenericFunction.Instance.CheckTransmigrationItem(weaponId);
			GoeUserStatusManager.Instance.GetCharacterBaseStatus(job, level, out baseAtk, out baseMagic, out baseHp, isTransmigration);

			BriterenPlayerBattleController2 ebc = npcAvatar.GetBattleController() as BriterenPlayerBattleController2;
			ebc.SetStatus(level, baseHp, baseAtk, baseMagic);
			ebc.SetJob(job, true);
			//skill
			int skillLv = 1;
			if (isTransmigration)
			{
				skillLv = GoeDataTableManager.Instance.GetIntFromLabel("levelups", level, "t_npc_skilllv");
			}
			else
			{
				skillLv = GoeDataTableManager.Instance.GetIntFromLabel("levelups", level, "npc_skilllv");
			}
			ebc.SetSkillLevel(skillLv);

			ebc.SetNpcFlag(true);	//NPC
			ebc.AddFeature(NorvaLix.UnitFeature.Npc);	//NPC
			//毒耐性
			SetPoisonResist(ebc, job);
			return npcAvatar;
		}
		return null;
	}

	//フレンドアバターの作成
	//バトル・サムネ・情報について
	public BriterenAvatar CreateFriendAvatar(GoeCharacterInfo charainfo, int transJob)
	{
		//フレンドの作成
		string friendAvatarName = "friend";
		// The "T" name keeps a friend's transform avatar separate from the base "friend" avatar,
		// so both can exist at once.
		if (transJob > 0)
		{
			friendAvatarName += "T";
		}
		// The old friend avatar is destroyed before the job check, so a friend with job 0 ends up
		// with no avatar at all.
		GoeAvatarManager.Instance.DestroyAvatar(friendAvatarName);

		if (charainfo.charaJob == 0)
		{
			return null;
		}

		// With a positive transJob the avatar is built as the transform job, and the friend's own
		// job is used otherwise.
		int jobId = (transJob > 0 ? transJob : charainfo.charaJob);
		string friendPreset = GetPresetFromJob(jobId);
		bool friendIsEvolvedJob = GoeGenericFunction.Instance.IsEvolvedJob(jobId);
		string friendBodyAsset = GoeAvatarManager.Instance.GetBodyAssetName(jobId, friendIsEvolvedJob);
		string[] friendEquipAssets = new string[]{
			null,
			null,
			null};
		bool isCollaborationCharacter = GoeDataTableManager.Instance.IsCollaborationCharacterByNpcEquipItemCategories(jobId);
		// The skin's NPC/weapon flag is true for collaboration characters and for jobs that pass
		// IsMusuMemberJobIDCheck, and false otherwise.
		bool isWeapon	= isCollaborationCharacter ? true : false;

		if( GoeDataTableManager.Instance.IsMusuMemberJobIDCheck( jobId ) )
		{
			isWeapon = true;
		}


		friendEquipAssets[0] = GoeAvatarManager.Instance.GetSkinEquipAssetname(jobId, isWeapon, friendIsEvolvedJob);

		int friendWeaponItemId = 0;
		// The friend's weapon is used only when the job loads weapon models. Otherwise the id
		// stays 0 and slot 1 stays null.
		if (GoeGenericFunction.Instance.CheckLoadingWeaponModel(jobId))
		{
			friendWeaponItemId = charainfo.weaponItemId;
		}
		
		if (friendWeaponItemId > 0)
		{
			friendEquipAssets[1] = GoeAvatarManager.Instance.GetWeaponEquipAssetName(friendWeaponItemId);
		}

		BriterenAvatar friendAvatar = createAvatar(friendAvatarName, friendPreset, friendBodyAsset, friendEquipAssets);
		if (!friendAvatar)
		{
			return null;
		}

		int friendHp = charainfo.charaHp;	//トランスフォーム時のステータスをセット
		int friendAtk = charainfo.charaAtk;	//トランスフォーム時のステータスをセット
		// Magic is always 0 for a friend. HP and attack are taken from the character info as
		// given.
		int friendMagic = 0;

		BriterenPlayerBattleController2 ebc = friendAvatar.GetBattleController() as BriterenPlayerBattleController2;
		ebc.SetStatus(charainfo.charaLevel, friendHp, friendAtk, friendMagic);
		ebc.SetCharacterName(charainfo.charaName);
		ebc.SetJob(jobId, false);
		// A skill level below 1 is raised to 1. For example, 0 becomes 1.
		ebc.SetSkillLevel(Mathf.Max(charainfo.skillLevel,1));
		ebc.SetNpcFlag(false);
		ebc.AddFeature(NorvaLix.UnitFeature.Friend);	//フレンド

		if (transJob > 0)
		{
			ebc.SetNowMode(NorvaLix.CharaMode.Transform);	//Transform時
		}

		SetPoisonResist(ebc, jobId);

		// Only the base friend avatar triggers the transform build, which keeps the call from
		// CreateTransformAvatar from repeating itself.
		if (transJob == 0)
		{
			//通常モードの場合はテンポラリのTransAbaを生成する
			CreateTransformAvatar(friendAvatar, jobId, NorvaLix.CharacterType.Friend, charainfo);
		}

		return friendAvatar;
	}

	//姫アバターの作成
	public BriterenAvatar CreatePrincessAvatar()
	{
		string princessAvatarName = "princess";
		GoeCharacterInfo princess = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		// The princess uses a fixed preset and body name, and only the dress and accessories come
		// from the character info.
		string princessPreset = "PresetPrincess";
		string princessBodyAsset = "P_20000000";

		string[] princessEquipAssets = new string[]{
			GoeUserStatusManager.Instance.GetPrincessDressModelID(princess.princessItemId),
			null,
			null};

		// Reads accessory indexes 0 and 1, so princessAcceItemId must hold at least two entries.
		// An id of 12, for example, becomes "P_PA12", and an id of 0 or below leaves the slot
		// null.
		int acce = princess.princessAcceItemId[0];
		if (acce > 0)
		{
			princessEquipAssets[1] = "P_PA" + acce;
		}
		else
		{
			princessEquipAssets[1] = null;
		}

		acce = princess.princessAcceItemId[1];
		if (acce > 0)
		{
			princessEquipAssets[2] = "P_PA" + acce;
		}
		else
		{
			princessEquipAssets[2] = null;
		}

		BriterenAvatar princessAvatar = createAvatar(princessAvatarName, princessPreset, princessBodyAsset, princessEquipAssets);

		return princessAvatar;
	}

	public IEnumerator CreatePrincessOrderUnitAvatar( GoePrincessDressSkillData.DressSkillType dressSkillType, 
	                                                  string avatarName, 
	                                                  GoePrincessDressSkillData princessDressSkillData )
	{
		// The public entry always builds NPC-type order units with the NPC skin flag set.
		yield return StartCoroutine( CreatePrincessOrderUnitAvatar( dressSkillType, avatarName, princessDressSkillData, true) );
	}

	private IEnumerator CreatePrincessOrderUnitAvatar( GoePrincessDressSkillData.DressSkillType dressSkillType,
	                                                   string avatarName, 
	                                                   GoePrincessDressSkillData princessDressSkillData,
	                                                   bool isNPC )
	{
		// A missing avatar name or missing skill data ends the coroutine without creating
		// anything.
		if ( string.IsNullOrEmpty(avatarName) ||
		     princessDressSkillData == null) 
		{
			yield break;
		}

		//種類
		if (dressSkillType == GoePrincessDressSkillData.DressSkillType.NPC)	//NPC
		{
			if ( GoeAvatarManager.Instance != null && 
			     GoeGenericFunction.Instance != null &&
			     princessDressSkillData.NpcJobId > 0 )
			{
				// The equipment here comes from the dress skill data's own NPC job and weapon, not
				// from the player's inventory.
				string[] equipAssetNames = GetEquipAssetNames( princessDressSkillData.NpcJobId, isNPC, princessDressSkillData.EquipWeaponItemId );
				string presetName = GetPresetFromJob( princessDressSkillData.NpcJobId );

				// When no preset is found for the NPC job, no avatar is created and no warning is
				// logged.
				if (!string.IsNullOrEmpty(presetName))
				{
					createAvatar( avatarName,
					              presetName,
					              GoeAvatarManager.Instance.GetBodyAssetName( princessDressSkillData.NpcJobId,
					                                                          GoeGenericFunction.Instance.IsEvolvedJob( princessDressSkillData.NpcJobId ) ),
					              equipAssetNames );	
				}
			}
		}
		else if (dressSkillType == GoePrincessDressSkillData.DressSkillType.Enemy)	//Enemy
		{
			// The enemy body and its ball are created in sequence, and each load is awaited before
			// the next one starts.
			if ( GoeAvatarManager.Instance != null )
			{
				//Enemy(玉もあわせて生成)
				yield return StartCoroutine( GoeAvatarManager.Instance.CreateAssetBundleAvatar(null,
				                                                                               avatarName,
				                                                                               princessDressSkillData.EnemyPrefabName,
				                                                                               Vector3.zero,
				                                                                               Quaternion.identity,
				                                                                               false) );

				// The player order unit name selects the player ball name. Every other avatar name
				// gets the friend ball name.
				string ballAvatarName = ( avatarName.Equals( GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName ) ? 
				                            GoePrincessBattleController2.PlayerPrincessOrderUnitBallAvatarName : 
				                            GoePrincessBattleController2.FriendPrincessOrderUnitBallAvatarName );
				//OrderUnit Ball
				yield return StartCoroutine( GoeAvatarManager.Instance.CreateAssetBundleAvatar(null,
				                                                                               ballAvatarName,
				                                                                               princessDressSkillData.EnemyBallPrefabName,
				                                                                               Vector3.zero,
				                                                                               Quaternion.identity,
				                                                                               false) );
			}
		}
	}

	//装備品AssetNameのリストを取得する
	private string[] GetEquipAssetNames( int jobId, bool isNPC, int weaponItemId )
	{
		string[] equipAssetNames = new string[]{ null,
		                                         null,
		                                         null};

		if ( GoeAvatarManager.Instance != null &&
		     GoeGenericFunction.Instance != null )
		{
			equipAssetNames[0] = GoeAvatarManager.Instance.GetSkinEquipAssetname( jobId, isNPC, GoeGenericFunction.Instance.IsEvolvedJob( jobId ) );

			if( weaponItemId > 0 )
			{
				equipAssetNames[1] = GoeAvatarManager.Instance.GetWeaponEquipAssetName( weaponItemId );
			}
			// Slot 2 becomes an empty string instead of null, but only when both managers exist.
			// Otherwise all three slots stay null.
			equipAssetNames[2] = string.Empty;
		}

		return equipAssetNames;
	}

	//主人公、仲間、NPCのロード待ちをする
	public IEnumerator WaitPlayerPrincessNpcFriendCharacter()
	{
		//主人公
		yield return StartCoroutine( waitCharacter( "player" ) );

		//仲間
		yield return StartCoroutine( waitCharacter( "friend" ) );

		//姫
		yield return StartCoroutine( waitCharacter( "princess" ) );

		//NPC
		foreach( string avaname in npc2ava.Keys )
		{
			yield return StartCoroutine( waitCharacter( avaname ) );
		}
	}

	//アバターがロード完了するのを待つ
	private IEnumerator waitCharacter( string avaname )
	{
		// Returns at once if the avatar or its controller is missing, so waiting on a name that
		// was never created does not block.
		if( GoeAvatarManager.Instance.CheckAvatar( avaname ) )
		{
			BriterenAvatar ava = GoeAvatarManager.Instance.GetAvatar( avaname );
			if( ava )
			{
				NorvaLixController2 bc = ava.GetBattleController();
				if( bc )
				{
					// Polls once per frame, at the end of the frame, until the controller reports
					// that loading is done.
					while( !bc.CheckLoading() )
					{
						yield return new WaitForEndOfFrame();
					}
				}
			}
		}
	}

	//アバターがロード完了するのを待つ(アバター名リスト)
	public IEnumerator waitCharacter(List<string> avatarNames)
	{
		// Null or empty names are skipped, and each remaining avatar is awaited in list order.
		if (avatarNames != null && avatarNames.Count > 0)
		{
			for (int i = 0; i < avatarNames.Count; i++)
			{
				if (!string.IsNullOrEmpty(avatarNames[i]) )
				{
					yield return StartCoroutine (waitCharacter (avatarNames[i]));
				}
			}
		}
	}


	//毒耐性をｾｯﾄする
	private void SetPoisonResist(NorvaLixController2 bc, int job)
	{
		// If the table is missing, poisonResistNo keeps whatever value the controller already had.
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
		if( table != null )
		{
			// The job id is the row id, and the "poison_resist" column gives the controller's
			// resist number.
			int poisonResistValue = table.GetIntFromId( job, "poison_resist" );
			bc.poisonResistNo = poisonResistValue;
		}
	}



	//ペットの生成
	public IEnumerator CreatePetAvatar()
	{
		// The pet level defaults to 1 when the supporter item is not in the inventory.
		int playerPetId = GoeUserStatusManager.Instance.GetSupporterItemId();
		int playerPetLevel = 1;
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(playerPetId);
		if (info != null)
		{
			playerPetLevel = info.itemLevel;
		}


		// Each pet is created only for a positive item id, and each creation is awaited before its
		// stats are applied.
		if (playerPetId > 0)
		{
			string petName = "player_pet";
			yield return StartCoroutine(GoeAvatarManager.Instance.CreatePetEmptyAvatar(petAssetManageObject, petName, playerPetId, Vector3.zero, Quaternion.identity));
			// The two calls differ only in the third flag, true for attack and false for HP.
			int atk = GoeGenericFunction.Instance.GetSupporterPlusParam(playerPetId, playerPetLevel, true, true);
			int hp = GoeGenericFunction.Instance.GetSupporterPlusParam(playerPetId, playerPetLevel, false, true);

			SettingPetAvatar(petName, playerPetId, playerPetLevel, atk, hp);
		}

		// The attack and HP read here are always overwritten by one of the two branches below.
		int friendPetId = GoeDynamicStatusManager.Instance.SelectFrinedSupporter;
		int friendPetLv = GoeDynamicStatusManager.Instance.SelectFrinedSupporterLV;
		int friendPetAtk = GoeDynamicStatusManager.Instance.SelectFrinedSupporterAtk;
		int friendPetHP = GoeDynamicStatusManager.Instance.SelectFrinedSupporterHP;

		if (friendPetId > 0)
		{
			string petName = "friend_pet";
			yield return StartCoroutine(GoeAvatarManager.Instance.CreatePetEmptyAvatar(petAssetManageObject, petName, friendPetId, Vector3.zero, Quaternion.identity));

			//ui_Npc_list参照
			if (GoeDynamicStatusManager.Instance.SelectFriendCode == -1)
			{
				// A friend code of -1 computes the supporter stats with the last flag true, the
				// same as the player's own pet. Any other code passes false.
				friendPetAtk = GoeGenericFunction.Instance.GetSupporterPlusParam(friendPetId, friendPetLv, true, true);
				friendPetHP = GoeGenericFunction.Instance.GetSupporterPlusParam(friendPetId, friendPetLv, false, true);
			}
			else
			{
				friendPetAtk = GoeGenericFunction.Instance.GetSupporterPlusParam(friendPetId, friendPetLv, true, false);
				friendPetHP = GoeGenericFunction.Instance.GetSupporterPlusParam(friendPetId, friendPetLv, false, false);
			}

			if (GoeDynamicStatusManager.Instance != null)
			{
				NorvaLixData2 data = GoeDynamicStatusManager.Instance.BattleData;
				if (data != null && data.BattlePlanningHash != null)
				{
					// Planning bonuses are added to the computed stats. For example, attack 100
					// with "s_atk" 20 gives 120. Each value is cast to int, so the stored object
					// must be a boxed int.
					int s_atk = 0;
					int s_hp = 0;
					//バトルプランニングからきたデータを足す
					if (data.BattlePlanningHash.ContainsKey("s_atk"))
					{
						s_atk = (int)data.BattlePlanningHash["s_atk"];
					}
					if (data.BattlePlanningHash.ContainsKey("s_hp"))
					{
						s_hp = (int)data.BattlePlanningHash["s_hp"];
					}
					friendPetAtk += s_atk;
					friendPetHP += s_hp;
				}
			}


			SettingPetAvatar(petName, friendPetId, friendPetLv, friendPetAtk, friendPetHP);
		}
	}

	private void SettingPetAvatar(string petName, int petID, int level, int atk, int hp)
	{
		// Returns silently when the name, the avatar or a pet controller is missing, leaving the
		// pet without stats.
		if (string.IsNullOrEmpty(petName))
		{
			return;
		}

		BriterenAvatar petAva = GoeAvatarManager.Instance.GetAvatar(petName);
		if (petAva == null)
		{
			return;
		}
		GoePetBattleController petBC = petAva.GetBattleController() as GoePetBattleController;
		if (petBC == null)
		{
			return;
		}
		petBC.SetPetParam(petID, level, atk, hp);
	}


	//ペットの削除
	public void DestroyPetAvatar()
	{
		// Both pet avatars are destroyed before their shared asset bundle object is released.
		GoeAvatarManager.Instance.DestroyAvatar("player_pet");
		GoeAvatarManager.Instance.DestroyAvatar("friend_pet");

		//アセットバンドルの解放
		BriterenPatchManager.Instance.ReleaseAssetBundleObject(petAssetManageObject);
	}


	//アバターの作成
	private BriterenAvatar createAvatar(string avatarName, string presetName, string bodyAssetName, string[] equipAssetNames)
	{
		// An existing avatar with the same name is always destroyed first, so every create call
		// builds a fresh avatar instead of reusing one.
		BriterenAvatar ava = GoeAvatarManager.Instance.GetAvatar(avatarName);

		if (ava)
		{
			GoeAvatarManager.Instance.DestroyAvatar(ava);
			ava = null;
		}

		if (ava == null)
		{
			// If preset creation fails, a warning naming the avatar is logged and null is returned
			// without loading anything.
			ava = GoeAvatarManager.Instance.CreatePresetAvatar(avatarName, presetName, Vector3.zero, Quaternion.identity);
			if (ava == null)
			{
				Debug.LogWarning("アバターの作成に失敗しました ->" + avatarName);
				return null;
			}
		}

		//読み込み(アクションを指定していないのでdefaultのアクションで動かします)
		ava.LoadAvatar(bodyAssetName, equipAssetNames);

		return ava;
	}
}
