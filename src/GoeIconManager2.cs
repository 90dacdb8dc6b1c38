using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Item icons: at Init it loads the icon atlases (IconAtlasAssets, from the asset bundles) and
/// builds the table of which atlas holds which icon; ApplyIcon then points a sprite at the icon of
/// an image id (sprite name = the id). Card frames and backs come from FrameAtlas.
/// </summary>
public class GoeIconManager2 : MonoBehaviour
{
	private static GoeIconManager2 instance = null;

	public static GoeIconManager2 Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GoeIconManager2)) as GoeIconManager2;
			}
			return instance;
		}
	}

	/// <summary>
	/// Asset bundles that hold the item icon atlases.
	/// </summary>
	public string[] IconAtlasAssets = { "P_ItemIconAtlas" };

	/// <summary>
	/// Atlas of the card frames (one per rank) and the card back.
	/// </summary>
	public UIAtlas FrameAtlas;
	public string FrameSpriteFormat = "ic_frame{0:D2}";
	public string BackSpriteName = "ic_back01";

	// アイコン名 → アトラス
	private Dictionary<string, UIAtlas> atlasTable = new Dictionary<string, UIAtlas>();
	private bool isLoading = false;
	private bool isInit = false;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// アイコン用アトラステーブルを初期化
	/// </summary>
	public void Init()
	{
		if (isLoading) return;

		isInit = false;
		isLoading = true;
		atlasTable.Clear();
		StartCoroutine(LoadIconAtlas());
	}

	private IEnumerator LoadIconAtlas()
	{
		if (IconAtlasAssets != null)
		{
			foreach (string assetPath in IconAtlasAssets)
			{
				if (string.IsNullOrEmpty(assetPath)) continue;

				yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, assetPath, false));

				GameObject atlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, assetPath) as GameObject;
				if (atlasPrefab == null)
				{
					GoeLogManager.Instance.LogError("Icon atlas not found : " + assetPath);
					continue;
				}
				AddAtlas(atlasPrefab.GetComponent<UIAtlas>());
			}
		}

		isLoading = false;
		isInit = true;
	}

	/// <summary>
	/// Records every sprite of the atlas; a name already held keeps its first atlas.
	/// </summary>
	private void AddAtlas(UIAtlas atlas)
	{
		if (atlas == null) return;

		BetterList<string> names = atlas.GetListOfSprites();
		if (names == null) return;
		for (int i = 0; i < names.size; i++)
		{
			if (!atlasTable.ContainsKey(names[i]))
			{
				atlasTable.Add(names[i], atlas);
			}
		}
	}

	/// <summary>
	/// True once the atlases are loaded.
	/// </summary>
	public bool CheckIconLoading()
	{
		return isInit;
	}

	public IEnumerator WaitInit()
	{
		if (!isInit && !isLoading) Init();

		while (!isInit)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Points the sprite at the icon of the image id; an icon no atlas holds leaves the sprite empty.
	/// </summary>
	public void ApplyIcon(UISprite sprite, int imageId)
	{
		if (sprite == null) return;

		string name = imageId.ToString();
		UIAtlas atlas;
		if (atlasTable.TryGetValue(name, out atlas))
		{
			sprite.atlas = atlas;
			sprite.spriteName = name;
		}
		else
		{
			sprite.spriteName = string.Empty;
		}
	}

	/// <summary>
	/// カード枠(ランク別)
	/// </summary>
	public void ApplyFrameIcon(UISprite sprite, int rank)
	{
		if (sprite == null) return;

		if (FrameAtlas != null) sprite.atlas = FrameAtlas;
		sprite.spriteName = string.Format(FrameSpriteFormat, rank);
	}

	/// <summary>
	/// カード裏面
	/// </summary>
	public void ApplyBackIcon(UISprite sprite)
	{
		if (sprite == null) return;

		if (FrameAtlas != null) sprite.atlas = FrameAtlas;
		sprite.spriteName = BackSpriteName;
	}

	/// <summary>
	/// The atlas texture that holds the item's icon, and the icon's place in it as a texture
	/// offset and scale (0..1), for icons drawn on meshes.
	/// </summary>
	public void GetItemTextureAndUV(int itemId, out Texture2D tex, out Vector2 uv, out Vector2 scale)
	{
		tex = null;
		uv = Vector2.zero;
		scale = Vector2.one;

		int imageId = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "icon");
		if (imageId == 0) imageId = itemId;

		string name = imageId.ToString();
		UIAtlas atlas;
		if (!atlasTable.TryGetValue(name, out atlas)) return;

		tex = atlas.texture as Texture2D;
		UIAtlas.Sprite sprite = atlas.GetSprite(name);
		if (tex == null || sprite == null) return;

		Rect outer = sprite.outer;
		// Pixel rectangles are measured from the top; texture offsets from the bottom.
		uv = new Vector2(outer.xMin / tex.width, 1f - outer.yMax / tex.height);
		scale = new Vector2(outer.width / tex.width, outer.height / tex.height);
	}
}
