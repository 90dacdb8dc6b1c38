using UnityEngine;
using System.Collections;

/// <summary>
/// Event stage icons: at Init it loads the event stage icon atlas (the sprite name of a stage's
/// icon is its stage id); ApplyIcon points a sprite at a stage's icon.
/// </summary>
public class GoeEventStageIconManager : MonoBehaviour
{
	private static GoeEventStageIconManager instance = null;

	public static GoeEventStageIconManager Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeEventStageIconManager)) as GoeEventStageIconManager;
			}
			return instance;
		}
	}

	public string AtlasAsset = "P_EventStageIconAtlas";

	private UIAtlas IconAtlas = null;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// イベントガチャアイコン用アトラスを読み込む
	/// </summary>
	public void Init()
	{
		StartCoroutine(LoadIconAtlas());
	}

	private IEnumerator LoadIconAtlas()
	{
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, AtlasAsset, false));

		GameObject atlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, AtlasAsset) as GameObject;
		if (atlasPrefab != null)
		{
			IconAtlas = atlasPrefab.GetComponent<UIAtlas>();
		}
	}

	public void ApplyIcon(UISprite sprite, int stageId)
	{
		if (sprite == null) return;

		if (IconAtlas != null) sprite.atlas = IconAtlas;
		sprite.spriteName = stageId.ToString();
	}
}
