/*
 * Builds and serves one avatar model, a body plus its equipment. SetAvatarRequest stores the asset
 * names, and StartLoading asks the patch manager to load them under this GameObject. The caller
 * then polls CheckLoading until the loads are done; it builds the model once, with equipment under
 * the body and weapons moved onto named body nodes. The current colour and edge colour are kept in
 * fields so SetLatestShader and ChangeEquip can put them back. Costume colour steps are queued by
 * SetCostumeColor and played over time by Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アバター生成リクエスト: one body and its equipment, made by a BriterenAvatar. It loads the body
/// and equip assets from the asset bundles, builds the model under itself (the body holds its
/// nodes; equipment hangs on the body), and answers for the model: nodes, renderers, colours and
/// the skill names that the equipment carries.
/// </summary>
public class BriterenAvatarRequest : MonoBehaviour
{
	public enum CostumeAnimationTarget {
		Color,
		EdgeColor,
	}

	public enum CostumeAnimationType {
		Immediate,
		Linear,
	}

	[HideInInspector] public BriterenAvatar parentAvatar;
	public string bodyAssetName;
	[HideInInspector] public GameObject bodyObject;
	[HideInInspector] public GoeAvatarBody bodyScr;
	public string[] equipAssetNames;
	public Dictionary<string, GameObject> equip2obj = new Dictionary<string, GameObject>();
	public List<SkinnedMeshRenderer> equipSkinRenderers = new List<SkinnedMeshRenderer>();

	private bool loadStarted = false;
	private bool loaded = false;
	private Color nowColor = Color.white;
	private Color edgeColor = Color.black;

	private class CostumeStep {
		public int rendererIndex;
		public Color targetColor;
		public float startTime;
		public float animationTime;
		public CostumeAnimationTarget target;
		public CostumeAnimationType type;
	}
	private List<CostumeStep> costumeQueue = new List<CostumeStep>();
	private float costumeTime = 0f;

	public void SetAvatarRequest(string body, string[] equips)
	{
		bodyAssetName = body;
		equipAssetNames = equips;
	}

	public string GetBodyAssetName() { return bodyAssetName; }
	public string[] GetEquipAssetNames() { return equipAssetNames; }

	/// <summary>
	/// アセットのロード開始.
	/// </summary>
	public void StartLoading()
	{
		// The flag is set before the manager check, so without a patch manager nothing is
		// requested and nothing is retried; CheckLoading then builds with empty placeholder
		// objects.
		if (loadStarted) return;
		loadStarted = true;
		if (BriterenPatchManager.Instance == null) return;
		if (!string.IsNullOrEmpty(bodyAssetName)) {
			BriterenPatchManager.Instance.LoadAssetBundleObject(gameObject, bodyAssetName, false);
		}
		if (equipAssetNames != null) {
			foreach (string n in equipAssetNames) {
				if (!string.IsNullOrEmpty(n)) BriterenPatchManager.Instance.LoadAssetBundleObject(gameObject, n, false);
			}
		}
	}

	/// <summary>
	/// ロードが終わっていればモデルを組み立ててtrue.
	/// </summary>
	public bool CheckLoading()
	{
		if (loaded) return true;
		// If loading never started, this only reports whether a body object was given from
		// outside, and nothing is built.
		if (!loadStarted) return bodyObject != null;
		// With no patch manager this check is skipped, so the model is built at once; the loaded
		// flag makes build run only once.
		if (BriterenPatchManager.Instance && !BriterenPatchManager.Instance.IsDoneAssetBundleObject(gameObject)) {
			return false;
		}
		build();
		loaded = true;
		return true;
	}

	private GameObject instantiateAsset(string assetName, Transform parent)
	{
		GameObject prefab = null;
		if (BriterenPatchManager.Instance) {
			prefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, assetName) as GameObject;
		}
		// A missing prefab still yields an empty object with the asset's name, so every requested
		// name gets a GameObject.
		GameObject go = prefab ? Instantiate(prefab) : new GameObject(assetName);
		go.name = assetName;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	private void build()
	{
		// A body object assigned beforehand is kept rather than replaced.
		if (bodyObject == null && !string.IsNullOrEmpty(bodyAssetName)) {
			bodyObject = instantiateAsset(bodyAssetName, transform);
		}
		if (bodyObject == null) {
			// 体の無いアバター(装備だけ).
			bodyObject = new GameObject("Body");
			bodyObject.transform.parent = transform;
			bodyObject.transform.localPosition = Vector3.zero;
			bodyObject.transform.localRotation = Quaternion.identity;
		}
		if (bodyScr == null) {
			// The body script is found or added here so GetNode and the colour calls always have
			// one after build.
			bodyScr = bodyObject.GetComponent<GoeAvatarBody>();
			if (bodyScr == null) bodyScr = bodyObject.AddComponent<GoeAvatarBody>();
		}
		equip2obj.Clear();
		equipSkinRenderers.Clear();
		if (equipAssetNames != null) {
			foreach (string n in equipAssetNames) {
				// Duplicate names make one object: equips ["A","A"] give a single "A" entry.
				if (string.IsNullOrEmpty(n) || equip2obj.ContainsKey(n)) continue;
				GameObject eq = instantiateAsset(n, bodyObject.transform);
				equip2obj[n] = eq;
				// Only skin equips add skinned renderers, and their order here fixes the indices
				// used by SetActiveEquipSkinRenderers.
				if (eq.GetComponent<BriterenAvatarSkinEquip>()) {
					equipSkinRenderers.AddRange(eq.GetComponentsInChildren<SkinnedMeshRenderer>());
				}
			}
		}
		// 装備の付く節(ノード)へ.
		foreach (GameObject eq in equip2obj.Values) {
			// This runs after every equip exists; GetNode may add empty nodes to the body, which
			// changes bodyScr.name2trans, not equip2obj, so enumerating equip2obj here stays
			// valid.
			BriterenAvatarNormalEquip ne = eq.GetComponent<BriterenAvatarNormalEquip>();
			if (ne && !string.IsNullOrEmpty(ne.linkNodeName)) {
				eq.transform.parent = GetNode(ne.linkNodeName);
				eq.transform.localPosition = Vector3.zero;
				eq.transform.localRotation = Quaternion.identity;
			}
		}
	}

	/// <summary>
	/// 前のモデルと入れ替わる時. The old request still holds its model until it is destroyed.
	/// </summary>
	public void ChangeEquip(BriterenAvatarRequest oldEquip)
	{
		if (oldEquip) {
			// The new model takes over the old one's colours so the swap shows no colour jump.
			nowColor = oldEquip.nowColor;
			edgeColor = oldEquip.edgeColor;
		}
		SetColor(nowColor, true);
	}

	public GoeAvatarBody GetAvatarBody()
	{
		return bodyScr;
	}

	/// <summary>
	/// 節を探す. A model without that node gets an empty one, so everything that hangs on it has a place.
	/// </summary>
	public Transform GetNode(string nodename)
	{
		// Returns null before build, while bodyScr is still unset.
		if (string.IsNullOrEmpty(nodename) || bodyScr == null) return null;
		Transform t = bodyScr.GetNode(nodename);
		if (t == null) {
			t = new GameObject(nodename).transform;
			t.parent = bodyObject.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			// The made-up node is recorded in the body's name-to-transform map under the requested
			// name.
			bodyScr.name2trans[nodename] = t;
		}
		return t;
	}

	public List<Renderer> GetRendererList()
	{
		List<Renderer> list = new List<Renderer>();
		// GetComponentsInChildren without true skips inactive objects, so a renderer index counts
		// only the active renderers at the moment of the call.
		if (bodyObject) list.AddRange(bodyObject.GetComponentsInChildren<Renderer>());
		return list;
	}

	public void SetRendererLayer(int layer)
	{
		foreach (Renderer r in GetRendererList()) {
			r.gameObject.layer = layer;
		}
	}

	public void SetActiveEquipSkinRenderers(int index, bool active)
	{
		if (index >= 0 && index < equipSkinRenderers.Count && equipSkinRenderers[index]) {
			equipSkinRenderers[index].gameObject.SetActive(active);
		}
	}

	public void SetOffsetPosition(Vector3 offset)
	{
		if (bodyObject) bodyObject.transform.localPosition = offset;
	}

	public float GetModelSize()
	{
		return bodyScr ? bodyScr.GetModelSize() : 1f;
	}

	//------------------------------------------------------------------
	// 色.
	//------------------------------------------------------------------
	public void SetColor(Color col, bool changeEnabled)
	{
		nowColor = col;
		if (bodyScr) bodyScr.SetColor(col, changeEnabled);
	}

	public void SetEdgeColor(Color col)
	{
		edgeColor = col;
		foreach (Renderer r in GetRendererList()) {
			foreach (Material m in r.materials) {
				// Materials without an outline property are left alone.
				if (m && m.HasProperty("_OutlineColor")) m.SetColor("_OutlineColor", col);
			}
		}
	}

	public void SetEdgeSize(float edgeSize, Color elsaColor, bool force)
	{
		if (bodyScr) bodyScr.SetEdgeSize(edgeSize, elsaColor, force);
	}

	// 今の色と縁の色をつけ直す(シェーダー差し替え後).
	public void SetLatestShader()
	{
		SetColor(nowColor, true);
		SetEdgeColor(edgeColor);
	}

	public void ClearCostumeQueue()
	{
		costumeQueue.Clear();
		costumeTime = 0f;
	}

	public void SetCostumeColor(bool enable, int rendererIndex, int sortingOrder, Color targetColor, float animationTime, CostumeAnimationTarget target, CostumeAnimationType type, float startTime)
	{
		// When disabled, neither the sorting order nor the queue changes.
		if (!enable) return;
		List<Renderer> list = GetRendererList();
		// Sorting order is set at once; an out-of-range index still queues a step, which Update
		// later drops without colouring anything.
		if (rendererIndex >= 0 && rendererIndex < list.Count) {
			list[rendererIndex].sortingOrder = sortingOrder;
		}
		CostumeStep step = new CostumeStep();
		step.rendererIndex = rendererIndex;
		step.targetColor = targetColor;
		step.startTime = startTime;
		step.animationTime = animationTime;
		step.target = target;
		step.type = type;
		costumeQueue.Add(step);
	}

	void Update()
	{
		// The costume clock only runs while steps are queued and is reset only by
		// ClearCostumeQueue, so a later step's startTime counts from where the clock stopped.
		if (costumeQueue.Count == 0) return;
		costumeTime += Time.deltaTime;
		List<Renderer> list = GetRendererList();
		// Walking backwards lets RemoveAt drop finished steps without skipping the next one.
		for (int i = costumeQueue.Count - 1; i >= 0; i--) {
			CostumeStep step = costumeQueue[i];
			if (costumeTime < step.startTime) continue;
			// Linear with startTime 1 and animationTime 2 at costumeTime 2 gives t = 0.5;
			// Immediate, or a time of zero or less, gives 1. Each frame lerps from the material's
			// current colour, so the colour closes that fraction of the remaining gap.
			float t = (step.type == CostumeAnimationType.Linear && step.animationTime > 0f) ? Mathf.Clamp01((costumeTime - step.startTime) / step.animationTime) : 1f;
			if (step.rendererIndex >= 0 && step.rendererIndex < list.Count) {
				Material m = list[step.rendererIndex].material;
				if (step.target == CostumeAnimationTarget.Color) {
					m.color = Color.Lerp(m.color, step.targetColor, t);
				} else if (m.HasProperty("_OutlineColor")) {
					m.SetColor("_OutlineColor", Color.Lerp(m.GetColor("_OutlineColor"), step.targetColor, t));
				}
			}
			// A step is removed once t reaches 1, whether or not its renderer index was valid.
			if (t >= 1f) costumeQueue.RemoveAt(i);
		}
	}

	//------------------------------------------------------------------
	// 装備とスキル名.
	//------------------------------------------------------------------
	public GameObject GetNormalEquipObject()
	{
		BriterenAvatarNormalEquip ne = getNormalEquip();
		return ne ? ne.gameObject : null;
	}

	private BriterenAvatarNormalEquip getNormalEquip()
	{
		foreach (GameObject eq in equip2obj.Values) {
			if (eq == null) continue;
			// GetComponentInChildren also checks the equip object itself.
			BriterenAvatarNormalEquip ne = eq.GetComponentInChildren<BriterenAvatarNormalEquip>();
			if (ne) return ne;
		}
		return null;
	}

	public bool IsEquipAntiAirWeapon()
	{
		BriterenAvatarNormalEquip ne = getNormalEquip();
		return ne != null && ne.antiAirWeapon;
	}

	private static string pick(string[] names, int index)
	{
		// Null, out-of-range and empty entries all give null, which lets callers fall back to
		// another list.
		if (names == null || index < 0 || index >= names.Length) return null;
		return string.IsNullOrEmpty(names[index]) ? null : names[index];
	}

	public string GetTapSkillAssetName(int index)
	{
		BriterenAvatarNormalEquip ne = getNormalEquip();
		return ne ? pick(ne.tapSkillNames, index) : null;
	}

	/// <summary>
	/// 通常スキル: 衣装の追加データにあればそれ、無ければ武器のもの(左向きは左向き用があればそれ).
	/// </summary>
	public string GetNormalSkillAssetName(int index, bool rightDir)
	{
		foreach (GameObject eq in equip2obj.Values) {
			BriterenAvatarSkinEquipAdditionalData ad = eq ? eq.GetComponent<BriterenAvatarSkinEquipAdditionalData>() : null;
			if (ad != null) {
				// Additional costume data wins over the weapon for both facing directions.
				string s = pick(ad.AdditionalData.normalSkillNames, index);
				if (s != null) return s;
			}
		}
		BriterenAvatarNormalEquip ne = getNormalEquip();
		if (ne == null) return null;
		if (!rightDir) {
			// With leftNormalSkillNames ["", "L1"] and index 0, the empty entry yields null, so
			// the right-facing normalSkillNames[0] is used instead.
			string left = pick(ne.leftNormalSkillNames, index);
			if (left != null) return left;
		}
		return pick(ne.normalSkillNames, index);
	}

	public string GetTapCriticalSkillAssetName(int index)
	{
		// The cast gives null when the weapon is a plain normal equip, so the result is null too.
		BriterenAvaterNormalEquipAdCritical ne = getNormalEquip() as BriterenAvaterNormalEquipAdCritical;
		return ne ? ne.GetTapCriticalSkillName(index) : null;
	}

	public string GetCriticalNormalSkillAssetName(int index)
	{
		BriterenAvaterNormalEquipAdCritical ne = getNormalEquip() as BriterenAvaterNormalEquipAdCritical;
		return ne ? ne.GetNormalCriticalSkillName(index) : null;
	}

	public string GetCriticalNormalSkillAssetNameforPreView(int index)
	{
		BriterenAvaterNormalEquipAdCritical ne = getNormalEquip() as BriterenAvaterNormalEquipAdCritical;
		return ne ? ne.GetNormalCriticalSkillNameForPreView(index) : null;
	}

	public string GetExSkillName(int index, int exIndex)
	{
		BriterenAvatarNormalEquip ne = getNormalEquip();
		// Guards the outer index and a null entry before pick checks the inner one.
		if (ne == null || ne.exSkills == null || index < 0 || index >= ne.exSkills.Length || ne.exSkills[index] == null) return null;
		return pick(ne.exSkills[index].skillNames, exIndex);
	}
}
