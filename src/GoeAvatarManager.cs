/*
 * Keeps a registry from avatar name to avatar, filled by every creation path through register,
 * which replaces any older avatar of the same name. Avatars come from a preset copy, from a prefab
 * in an asset bundle, or from a new bare GameObject. The "empty" paths then hand body and
 * equipment asset names to the avatar and, for player and NPC characters, set the job and skill
 * level on a player battle controller. Lookups purge entries whose objects Unity has destroyed.
 * Recycling parks an avatar inactive under this manager while keeping its registry entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アバター管理: every avatar on screen is kept here under its name. Avatars are made from the
/// presets (prefabs holding a BriterenAvatar, and for characters their battle controller and skill
/// manager), from an asset path, or empty; their body and equipment then load from the asset
/// bundles. Recycled avatars stay, inactive, until they are asked for again.
/// </summary>
public class GoeAvatarManager : MonoBehaviour
{
	/// <summary>
	/// GetBgShader appends the enum name to the shader name, so every value except None selects a
	/// variant such as "_Light".
	/// </summary>
	public enum BgShaderType {
		None,
		Ambient,
		Light,
		Transparent,
	}

	// プリセット(名前で引く).
	public GameObject[] presetAvatars;
	// 空のアバター用プリセット.
	public string playerEmptyPreset = "PresetPlayerEmpty";
	public string npcEmptyPreset = "PresetNpcEmpty";
	public string princessEmptyPreset = "PresetPrincessEmpty";
	public string petEmptyPreset = "PresetPetEmpty";

	/// <summary>
	/// An entry can outlive its GameObject if that object is destroyed elsewhere; GetAvatar removes
	/// such entries the next time the name is looked up.
	/// </summary>
	private Dictionary<string, BriterenAvatar> name2ava = new Dictionary<string, BriterenAvatar>();
	/// <summary>
	/// Counter only for CreateAutoAvatarName; it never goes down, even after avatars are destroyed.
	/// </summary>
	private int autoNameCount = 0;

	private static GoeAvatarManager instance = null;

	/// <summary>
	/// Lazily finds a scene instance when nothing has set one yet, so callers can use it before
	/// this component's Awake has run.
	/// </summary>
	public static GoeAvatarManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeAvatarManager)) as GoeAvatarManager;
			}
			return instance;
		}
	}

	void Awake()
	{
		// The first manager to wake keeps the slot; a later one does not replace it.
		if (instance == null) instance = this;
	}

	void OnDestroy()
	{
		// Only the registered instance clears the slot, so destroying a second manager leaves the
		// first reachable.
		if (instance == this) instance = null;
	}

	//------------------------------------------------------------------
	// 検索.
	//------------------------------------------------------------------
	public BriterenAvatar GetAvatar(string avatarName)
	{
		return GetAvatar(avatarName, false);
	}

	// activeならしまってあったアバターを表示に戻す.
	public BriterenAvatar GetAvatar(string avatarName, bool active)
	{
		BriterenAvatar ava;
		// A null or empty name and an unknown name both yield null, so callers only need one
		// check.
		if (string.IsNullOrEmpty(avatarName) || !name2ava.TryGetValue(avatarName, out ava)) {
			return null;
		}
		// Unity's == null is true for destroyed objects, so a destroyed avatar is dropped from the
		// registry here and reported as missing.
		if (ava == null) {
			name2ava.Remove(avatarName);
			return null;
		}
		// This can only switch an avatar on; a lookup never hides a shown avatar.
		if (active && !ava.gameObject.activeSelf) {
			ava.gameObject.SetActive(true);
		}
		return ava;
	}

	public bool CheckAvatar(string avatarName)
	{
		return GetAvatar(avatarName) != null;
	}

	public bool CheckPreset(string presetName)
	{
		return GetPreset(presetName) != null;
	}

	public GameObject GetPreset(string presetName)
	{
		// Returns the first preset whose GameObject name matches exactly; null slots in the array
		// are skipped.
		if (string.IsNullOrEmpty(presetName) || presetAvatars == null) return null;
		foreach (GameObject go in presetAvatars) {
			if (go && go.name == presetName) return go;
		}
		return null;
	}

	public string CreateAutoAvatarName()
	{
		// Numbering starts at 1: the first call returns "AutoAvatar1", the second "AutoAvatar2".
		// Names already in use are not skipped, and registering under one destroys the avatar that
		// held it.
		autoNameCount++;
		return "AutoAvatar" + autoNameCount;
	}

	//------------------------------------------------------------------
	// 生成.
	//------------------------------------------------------------------
	private BriterenAvatar register(string avatarName, GameObject go, Vector3 pos, Quaternion rot)
	{
		// Registering a second object under a taken name destroys the earlier avatar;
		// re-registering the same object keeps it.
		BriterenAvatar old = GetAvatar(avatarName);
		if (old && old.gameObject != go) {
			DestroyAvatar(old);
		}
		go.name = avatarName;
		go.transform.position = pos;
		go.transform.rotation = rot;
		// Objects without a BriterenAvatar, such as new or bundle-loaded ones, get one added here.
		BriterenAvatar ava = go.GetComponent<BriterenAvatar>();
		if (ava == null) ava = go.AddComponent<BriterenAvatar>();
		// A model made here has no editor setup: it holds its own transform and skill manager.
		if (ava.myTransform == null) ava.myTransform = go.transform;
		if (ava.mySkillManager == null) ava.mySkillManager = go.GetComponent<BriterenSkillManager2>();
		ava.avatarName = avatarName;
		// Indexing instead of Add lets a name be re-registered without throwing.
		name2ava[avatarName] = ava;
		return ava;
	}

	public BriterenAvatar CreateAvatar(string avatarName, bool active)
	{
		return CreateAvatar(avatarName, Vector3.zero, Quaternion.identity, active);
	}

	public BriterenAvatar CreateAvatar(string avatarName, Vector3 pos, Quaternion rot, bool active)
	{
		// The object stays inactive while components are added and register fills the avatar's
		// fields, because Unity defers Awake on an inactive object until it is activated.
		GameObject go = new GameObject(avatarName);
		go.SetActive(false);
		go.AddComponent<BriterenSkillManager2>();
		BriterenAvatar ava = register(avatarName, go, pos, rot);
		go.SetActive(active);
		return ava;
	}

	// activeでなければしまった状態で作る.
	public BriterenAvatar CreatePresetAvatar(string avatarName, string presetName, Vector3 pos, Quaternion rot, bool active = true)
	{
		GameObject preset = GetPreset(presetName);
		if (preset == null) {
			return null;
		}
		// The copy keeps the preset's active state until the SetActive below applies the requested
		// one.
		GameObject go = Instantiate(preset, pos, rot) as GameObject;
		BriterenAvatar ava = register(avatarName, go, pos, rot);
		go.SetActive(active);
		return ava;
	}

	/// <summary>
	/// アセットのモデルをそのままアバターにする.
	/// </summary>
	public IEnumerator CreateAssetBundleAvatar(GameObject owner, string avatarName, string assetPath, Vector3 pos, Quaternion rot, bool active)
	{
		// Returns no avatar; callers wait on this coroutine and then fetch the result by name with
		// GetAvatar.
		GameObject go = null;
		if (BriterenPatchManager.Instance) {
			yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(owner, assetPath, false));
			GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(owner, assetPath) as GameObject;
			if (prefab) go = Instantiate(prefab, pos, rot) as GameObject;
		}
		// Without a patch manager, or when the load yields no GameObject, a bare object is
		// registered so the name still resolves.
		if (go == null) go = new GameObject(avatarName);
		go.SetActive(false);
		// A bundled prefab may already carry a skill manager, so one is added only when missing.
		if (go.GetComponent<BriterenSkillManager2>() == null) go.AddComponent<BriterenSkillManager2>();
		register(avatarName, go, pos, rot);
		go.SetActive(active);
	}

	private BriterenAvatar createEmpty(string avatarName, string presetName, string body, string[] equips, bool active)
	{
		// When the preset is missing, a bare avatar is built instead, so the result is never null
		// and LoadAvatar can be called on it.
		BriterenAvatar ava = CreatePresetAvatar(avatarName, presetName, Vector3.zero, Quaternion.identity, active);
		if (ava == null) {
			ava = CreateAvatar(avatarName, active);
		}
		ava.LoadAvatar(body, equips);
		return ava;
	}

	public BriterenAvatar CreatePlayerEmptyAvatar(string avatarName, int job, int weaponId, int skillLv, bool active = true)
	{
		bool evolved = GoeGenericFunction.Instance.IsEvolvedJob(job);
		// Three equipment slots: skin, weapon, and an empty third. A weaponId of 0 or less leaves
		// the weapon slot null.
		string[] equips = new string[] { GetSkinEquipAssetname(job, false, evolved), weaponId > 0 ? GetWeaponEquipAssetName(weaponId) : null, null };
		BriterenAvatar ava = createEmpty(avatarName, playerEmptyPreset, GetBodyAssetName(job, evolved), equips, active);
		setSkill(ava, job, skillLv);
		return ava;
	}

	public BriterenAvatar CreateNpcEmptyAvatar(string avatarName, int job, int weaponId, int skillLv, bool active = true)
	{
		return CreateNpcEmptyAvatar(avatarName, npcEmptyPreset, job, weaponId, skillLv, active);
	}

	public BriterenAvatar CreateNpcEmptyAvatar(string avatarName, string presetName, int job, int weaponId, int skillLv, bool active)
	{
		bool evolved = GoeGenericFunction.Instance.IsEvolvedJob(job);
		string[] equips = new string[] { GetSkinEquipAssetname(job, true, evolved), weaponId > 0 ? GetWeaponEquipAssetName(weaponId) : null, null };
		BriterenAvatar ava = createEmpty(avatarName, presetName, GetBodyAssetName(job, evolved), equips, active);
		setSkill(ava, job, skillLv);
		return ava;
	}

	private void setSkill(BriterenAvatar ava, int job, int skillLv)
	{
		// Job and skill level are set only when the avatar's battle controller is a
		// BriterenPlayerBattleController2; otherwise nothing changes.
		BriterenPlayerBattleController2 bc = ava ? ava.GetBattleController() as BriterenPlayerBattleController2 : null;
		if (bc) {
			bc.SetJob(job, false);
			bc.SetSkillLevel(skillLv);
		}
	}

	public BriterenAvatar CreatePrincessEmptyAvatar(string avatarName, int itemId, int acce1, int acce2, bool active = true)
	{
		// The main slot uses the item id as it is, while accessory ids of 0 or less give null
		// slots. The body is always the job-0, non-evolved one, "P_Job0:Body".
		string[] equips = new string[] { GetWeaponEquipAssetName(itemId), acce1 > 0 ? GetWeaponEquipAssetName(acce1) : null, acce2 > 0 ? GetWeaponEquipAssetName(acce2) : null };
		return createEmpty(avatarName, princessEmptyPreset, GetBodyAssetName(0, false), equips, active);
	}

	public BriterenAvatar CreatePrincessCasinoAvatar(string avatarName, int itemId, int acce1, int acce2, bool active)
	{
		return CreatePrincessEmptyAvatar(avatarName, itemId, acce1, acce2, active);
	}

	// お姫様スキル演出用.
	public BriterenAvatar CreatePrincessSkillAvatar(string avatarName, int itemId, bool active, bool isPlayer)
	{
		BriterenAvatar ava = CreatePrincessEmptyAvatar(avatarName, itemId, 0, 0, active);
		if (ava && !isPlayer) {
			// A non-player princess is turned 180 degrees about Y.
			ava.myTransform.rotation = Quaternion.Euler(0f, 180f, 0f);
		}
		return ava;
	}

	public IEnumerator CreatePetEmptyAvatar(GameObject owner, string avatarName, int petId, Vector3 pos, Quaternion rot)
	{
		// The pet's body is the item asset name of petId, and it gets no equipment list.
		BriterenAvatar ava = createEmpty(avatarName, petEmptyPreset, GetWeaponEquipAssetName(petId), null, true);
		ava.myTransform.position = pos;
		ava.myTransform.rotation = rot;
		// Polls once a frame until CheckLoading returns true, so a caller that yields on this
		// coroutine resumes only after that.
		while (!ava.CheckLoading()) {
			yield return null;
		}
	}

	//------------------------------------------------------------------
	// 削除.
	//------------------------------------------------------------------
	public void DestroyAvatar(string avatarName)
	{
		DestroyAvatar(GetAvatar(avatarName));
	}

	public void DestroyAvatar(BriterenAvatar ava)
	{
		if (ava == null) return;
		// The entry is removed before Destroy, because Unity destroys objects at the end of the
		// frame and a lookup in between would still find a live-looking avatar.
		name2ava.Remove(ava.avatarName);
		Destroy(ava.gameObject);
	}

	// 非表示にして取っておく.
	public void RecycleAvatar(string avatarName)
	{
		RecycleAvatar(GetAvatar(avatarName));
	}

	public void RecycleAvatar(BriterenAvatar ava)
	{
		if (ava == null) return;
		// The registry entry is kept, so GetAvatar(name, true) can show this avatar again without
		// rebuilding it.
		ava.myTransform.parent = transform;
		ava.gameObject.SetActive(false);
	}

	public void DestroyAllAvatar()
	{
		// Loops over a copied list of the values and then clears the dictionary in one step,
		// dropping stale entries as well.
		foreach (BriterenAvatar ava in new List<BriterenAvatar>(name2ava.Values)) {
			if (ava) Destroy(ava.gameObject);
		}
		name2ava.Clear();
	}

	public void AdjustAllAvatarEdgeSize()
	{
		foreach (BriterenAvatar ava in name2ava.Values) {
			if (ava) ava.AdjustEdgeSize();
		}
	}

	//------------------------------------------------------------------
	// アセット名.
	//------------------------------------------------------------------
	public string GetBodyAssetName(int job, bool evolved)
	{
		// For example, job 3 evolved gives "P_Job3:BodyEx", the NPC skin for it gives
		// "P_Job3:SkinNpcEx", and item 120 gives "P_Item:120".
		return "P_Job" + job + ":Body" + (evolved ? "Ex" : "");
	}

	public string GetSkinEquipAssetname(int job, bool npc, bool evolved)
	{
		return "P_Job" + job + ":Skin" + (npc ? "Npc" : "") + (evolved ? "Ex" : "");
	}

	public string GetWeaponEquipAssetName(int itemId)
	{
		return "P_Item:" + itemId;
	}

	/// <summary>
	/// 武器カテゴリの初期向き. 表に無ければ与えられた向き.
	/// </summary>
	public float GetInitialRotationFromWeaponCategoryTable(NorvaLixController2 bc, float rotY)
	{
		if (bc == null) return rotY;
		// Looks up the controller's job id as a row id in "mst_weapon_categories" and returns that
		// row's "initial_rotation" as a float; a missing table or row keeps rotY.
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_weapon_categories");
		int job = bc.GetJob();
		if (table != null && table.ContainsId(job)) {
			return table.GetIntFromId(job, "initial_rotation");
		}
		return rotY;
	}

	//------------------------------------------------------------------
	// シェーダー.
	//------------------------------------------------------------------
	// 透明にする時は透明用のシェーダー.
	public Shader GetAvatarShader(string shaderName, float alpha)
	{
		const string suffix = "_Transparent";
		// Strips a "_Transparent" suffix first, so the result never ends up with a doubled suffix.
		// For example, "Toon_Transparent" with alpha 1 gives "Toon", while "Toon" with alpha 0.5
		// gives "Toon_Transparent".
		string baseName = shaderName.EndsWith(suffix) ? shaderName.Substring(0, shaderName.Length - suffix.Length) : shaderName;
		return Shader.Find(alpha < 0.99f ? baseName + suffix : baseName);
	}

	public Shader GetBgShader(string shaderName, BgShaderType type, float value, Shader current)
	{
		if (type == BgShaderType.None) {
			return Shader.Find(shaderName);
		}
		// For example, "Bg" with Light looks up "Bg_Light"; if that shader does not exist, the
		// current shader is kept.
		Shader s = Shader.Find(shaderName + "_" + type);
		return s != null ? s : current;
	}
}
