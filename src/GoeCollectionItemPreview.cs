/*
 * Shows a detail panel for one inventory item in the collection screen. SettingItemPreview reads
 * the item's row from the "itemdatas" table, fills the name, experience and icon, then branches on
 * the row's category to one Set* method that picks which labels are shown and, for weapons and
 * princess items, builds an avatar under modelAttachTransform. Each branch also picks a layout in
 * goeCollectionItemPreviewInfoParam, which SetPreviewInfoType passes to the info panel last. While
 * enabled, the component listens to the input manager: horizontal drags spin the avatar, and the
 * back button tweens the panel out and deactivates it 0.3 seconds later.
 * CollectionItemSrc.NowProgress records whether the panel is in item preview or skill demo mode; a
 * spawned skill demo calls EndSkillPreview when it finishes.
 */
using System;
using System.Text;
using UnityEngine;

public class GoeCollectionItemPreview : MonoBehaviour
{
	/// <summary>
	/// Name given to the avatar in both the player and princess avatar creation calls.
	/// </summary>
	public string avatarName = "ItemCollectionModel";

	public GoeCollectionItem CollectionItemSrc;

	public GoeBackButton CollectionItemSrcToCatergoryBackButton;

	public GoeCollectionItemListControl itemListControl;

	public GameObject guiTopObject;

	public GameObject guiBackButton;

	public GoeInventoryInfo inventoryInfo;

	public UILabel labelItemNameCategory;

	public UILabel labelItemName;

	public UILabel labelItemPower;

	public UILabel labelItemExp;

	public UISprite baseTitle;

	/// <summary>
	/// Base width used by SetTitleBaseLength, which adds 20 per counted byte of the title.
	/// </summary>
	public int defaultTitleSize = 100;

	/// <summary>
	/// Set only by SetWeapon and passed to the skill demo, so after a non-weapon item it still
	/// holds the last weapon shown.
	/// </summary>
	private int weaponItemID;

	public UISprite spritePower;

	public UILabel labelPrincessItem;

	public string powerSpriteName;

	public string heartSpriteName;

	public UILabel ExpTitle;

	public UILabel PointTitle;

	public UILabel RateTitle;

	private GameObject ItemIcon;

	public GameObject iconBase;

	public GameObject skillPreviewButton;

	public GameObject skillPreview;

	public Transform modelAttachTransform;

	public Vector3 modelPositionPC;

	public Vector3 modelPositionPrincess;

	public Vector3 modelScale;

	public float angleY;

	public float rotationSpeed = 200f;

	public TweenPosition tweenPreview;

	public TweenPosition tweenPreviewBackButton;

	/// <summary>
	/// Current Y angle of the avatar. SettingItemPreview and AvatarSetting reset it, and each drag
	/// advances it.
	/// </summary>
	private float rotAnglePlayer;

	private BriterenAvatar Ava
	{
		get;
		set;
	}

	private int Job
	{
		get;
		set;
	}

	public GameObject ObjectSkillPreview
	{
		get;
		set;
	}

	public GameObject BG;

	private bool WaitBackButton;

	public GoePrincessParam PrincessParamDress;

	public UIPanel PrincessParamPanel;

	public UILabel UpHyphon;

	public UILabel DownHyphon;

	public GoeCollectionItemPreviewInfo goeCollectionItemPreviewInfo;

	/// <summary>
	/// Reused layout request: every SettingItemPreview branch overwrites it with Default, Center or
	/// Recipe before SetPreviewInfoType sends it.
	/// </summary>
	public GoeCollectionItemPreviewInfo.Param goeCollectionItemPreviewInfoParam;

	private void Awake()
	{
		// One Param is built per component and reused for every item shown.
		this.goeCollectionItemPreviewInfoParam = new GoeCollectionItemPreviewInfo.Param();
	}

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable means only an enabled panel receives
		// drags and back presses. The removal works because delegates built from the same instance
		// method compare equal.
		BriterenInputManager.inputTouchMoveDeltaEvent += new Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputBackButtonEvent += new Action(this.TapBackButton);
	}

	private void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= new Action<Vector2>(this.inputTouchMoveDeltaEvent);
		BriterenInputManager.inputBackButtonEvent -= new Action(this.TapBackButton);
		// Disabling the panel, including through NonActive after the back tween, destroys the
		// avatar and returns the icon to the pool. The next SettingItemPreview therefore creates a
		// fresh icon.
		this.DeleteAvatar();
		if (this.ItemIcon != null)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(this.ItemIcon);
			this.ItemIcon = null;
		}
	}

	private void SettingItemPreview(GoeInventoryInfo inventoryInfo)
	{
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
		// An id missing from the table logs an error, and the panel keeps whatever it showed
		// before.
		if (!tableData.ContainsId(inventoryInfo.itemId))
		{
			GoeLogManager.Instance.LogError("ItemDataError");
			return;
		}
		// Job is looked up for every item, not only weapons. AvatarSetting, the weapon branch and
		// TapSkillPreview all read it later.
		this.Job = GoeUserStatusManager.Instance.GetJobFromWeaponID(inventoryInfo.itemId);
		this.updateCatergoryTextSync();
		int textId = tableData.GetIntFromId(inventoryInfo.itemId, "text");
		this.labelItemName.text = GoeDataTableManager.Instance.GetText(textId);
		// The column name is built from the level. For example, itemLevel 3 reads "expball_lv3";
		// with itemExp 120 and a column value of 300 the label shows "120/300".
		int maxExp = tableData.GetIntFromId(inventoryInfo.itemId, "expball_lv" + inventoryInfo.itemLevel);
		this.labelItemExp.text = inventoryInfo.itemExp.ToString() + "/" + maxExp.ToString();
		// Only an itemMaster value of 1 marks the icon as max.
		bool max = (inventoryInfo.itemMaster != 1) ? false : true;
		this.SettingItemIcon(inventoryInfo.itemId, inventoryInfo.itemLevel, max);
		int category = tableData.GetIntFromId(inventoryInfo.itemId, "category");
		int power = tableData.GetIntFromId(inventoryInfo.itemId, string.Format("power_lv{0}", inventoryInfo.itemLevel));
		// Resets the spin so a previous item's drag angle does not carry over; AvatarSetting may
		// replace it again.
		this.rotAnglePlayer = this.angleY;
		// BG starts on, and each branch without a model turns it off.
		this.BG.SetActive(true);
		GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		// Branch order matters because category 98 is tested before the generic checks. The
		// princess-accessory branch builds the player's current princess (princessItemId) wearing
		// this item as its first accessory, rather than a model of the item itself.
		if (category == 98)
		{
			this.SetPrincess(inventoryInfo.itemId, power, category, 0, 0, inventoryInfo.itemLevel);
			this.goeCollectionItemPreviewInfoParam.Default();
		}
		else if (GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category))
		{
			this.SetPrincessAccse(playerCharacterInfo.princessItemId, power, category, inventoryInfo.itemId, 0);
			this.goeCollectionItemPreviewInfoParam.Default();
		}
		else if (category == 97)
		{
			this.SetAccessary(inventoryInfo.itemId, power);
			this.goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.WeaponCategoryCheck(category))
		{
			// TapSkillPreview uses the same Job - 1 index, so both places read the same skill
			// level.
			int skillLevel = GoeUserStatusManager.Instance.GetSkillLevel(this.Job - 1);
			this.SetWeapon(inventoryInfo.itemId, this.Job, power, skillLevel);
			this.goeCollectionItemPreviewInfoParam.Default();
		}
		else if (GoeGenericFunction.Instance.MixedSucssesUpItemCategoryCheck(category))
		{
			this.BG.SetActive(false);
			this.SetMixedSucssesUpItem(tableData, inventoryInfo.itemId);
			this.goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.UltimateMaterialCategoryCheck(category))
		{
			this.BG.SetActive(false);
			this.SetUltimateMaterial();
			this.goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.UpgradeCategoryCheck(category))
		{
			this.SetUpgradeBall(tableData, inventoryInfo.itemId);
			this.BG.SetActive(false);
			this.goeCollectionItemPreviewInfoParam.Center();
		}
		else if (GoeGenericFunction.Instance.RecipeCategoryCheck(category))
		{
			this.BG.SetActive(false);
			this.SetOther();
			this.goeCollectionItemPreviewInfoParam.Recipe(inventoryInfo.itemId);
		}
		else
		{
			this.BG.SetActive(false);
			this.SetOther();
			this.goeCollectionItemPreviewInfoParam.Center();
		}
		// Runs after the branch so the info panel receives the layout chosen above.
		this.SetPreviewInfoType();
		// If a new item loads while the skill demo is active, the demo reopens straight away for
		// that item.
		if (this.CollectionItemSrc.NowProgress == GoeCollectionItem.COLLECTION_ITEM_PROGRESS.CIP_SKILL_PREVIEW)
		{
			this.TapSkillPreview();
		}
	}

	private void updateCatergoryTextSync()
	{
		// A break anywhere in this chain leaves the category title text and its base scale
		// unchanged.
		if (this.CollectionItemSrc == null || this.CollectionItemSrc.OtherMainScene == null || this.CollectionItemSrc.OtherMainScene.backButton == null)
		{
			return;
		}
		// The preview title copies the category back button's text and base scale so the two
		// titles match.
		this.CollectionItemSrcToCatergoryBackButton = this.CollectionItemSrc.OtherMainScene.backButton;
		if (this.CollectionItemSrcToCatergoryBackButton == null)
		{
			return;
		}
		if (this.CollectionItemSrcToCatergoryBackButton.TitleLabel != null)
		{
			this.labelItemNameCategory.text = this.CollectionItemSrcToCatergoryBackButton.TitleLabel.text;
		}
		if (this.CollectionItemSrcToCatergoryBackButton.TitleBase != null)
		{
			this.baseTitle.transform.localScale = this.CollectionItemSrcToCatergoryBackButton.TitleBase.transform.localScale;
		}
	}

	private void TapBackButton()
	{
		// The back button is ignored while a popup is drawn.
		if (GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}
		// Set once the panel starts closing, so a pending skill-demo tap is refused until
		// NonActive clears the flag.
		if (this.CollectionItemSrc.NowProgress != GoeCollectionItem.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW)
		{
			return;
		}
		this.WaitBackButton = true;
		// The avatar is removed at once, while the GameObject stays active until NonActive runs
		// 0.3 s later. The list control is told through SendMessage("EndPreview") straight away.
		this.DeleteAvatar();
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		this.tweenPreview.Play(false);
		this.tweenPreviewBackButton.Play(false);
		// Invoke finds the method by name, so NonActive must keep this exact name.
		base.Invoke("NonActive", 0.3f);
		this.itemListControl.SendMessage("EndPreview");
	}

	private void Active()
	{
		base.gameObject.SetActive(true);
	}

	private void NonActive()
	{
		base.gameObject.SetActive(false);
		this.WaitBackButton = false;
	}

	private void GuiTopObjectActive()
	{
		this.guiTopObject.SetActive(true);
		this.guiBackButton.SetActive(true);
	}

	private void GuiTopObjectNonActive()
	{
		this.guiTopObject.SetActive(false);
		this.guiBackButton.SetActive(false);
	}

	private void TapSkillPreview()
	{
		if (this.WaitBackButton)
		{
			return;
		}
		GameObject previewObject = UnityEngine.Object.Instantiate<GameObject>(this.skillPreview);
		// The demo is parented under the list control rather than this panel, then reset to the
		// local origin with unit scale.
		previewObject.transform.parent = this.itemListControl.transform;
		previewObject.transform.localPosition = Vector3.zero;
		previewObject.transform.localRotation = Quaternion.identity;
		previewObject.transform.localScale = Vector3.one;
		int skillLevel = GoeUserStatusManager.Instance.GetSkillLevel(this.Job - 1);
		GoeCollectionSkillPreview preview = previewObject.GetComponent<GoeCollectionSkillPreview>();
		// Init receives this GameObject and the name "EndSkillPreview", the method that restores
		// the GUI and progress, so renaming EndSkillPreview breaks the return path.
		preview.Init(this.Job, skillLevel, false, this.weaponItemID, base.gameObject, "EndSkillPreview");
		this.GuiTopObjectNonActive();
		this.ObjectSkillPreview = previewObject;
		// While in skill-preview mode, TapBackButton ignores the back button until EndSkillPreview
		// resets the progress.
		this.CollectionItemSrc.NowProgress = GoeCollectionItem.COLLECTION_ITEM_PROGRESS.CIP_SKILL_PREVIEW;
	}

	private void EndSkillPreview()
	{
		this.GuiTopObjectActive();
		this.ObjectSkillPreview = null;
		this.CollectionItemSrc.NowProgress = GoeCollectionItem.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW;
	}

	private void SettingItemIcon(int iconId, int lv, bool max)
	{
		// The first call takes an icon from the pool under iconBase. Later calls reuse the same
		// icon and reinitialise it in place with AllErase, Init and changeComit.
		if (this.ItemIcon == null)
		{
			this.ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(iconId, false, false, lv, -1, -1, false, this.iconBase.transform);
			this.ItemIcon.transform.localScale = Vector3.one;
			this.ItemIcon.transform.localPosition = Vector3.zero;
			GoeItemIcon itemIcon = this.ItemIcon.GetComponent<GoeItemIcon>();
			if (itemIcon != null)
			{
				itemIcon.DisableZIcon();
			}
		}
		else
		{
			GoeItemIcon itemIcon = this.ItemIcon.GetComponent<GoeItemIcon>();
			if (itemIcon != null)
			{
				itemIcon.AllErase();
				itemIcon.Init(iconId, false, false, lv, -1, -1, false);
				itemIcon.changeComit(false);
				itemIcon.DisableZIcon();
			}
		}
	}

	private void SetOther()
	{
		// Hides the power values, the princess text and all three value titles, and clears the
		// value text. Both hyphen labels stay visible as placeholders.
		this.labelItemPower.enabled = false;
		this.spritePower.enabled = false;
		this.labelPrincessItem.enabled = false;
		this.ExpTitle.enabled = false;
		this.PointTitle.enabled = false;
		this.RateTitle.enabled = false;
		this.labelItemExp.text = string.Empty;
		this.PrincessParamDress.gameObject.SetActive(false);
		this.PrincessParamPanel.enabled = false;
		this.UpHyphon.enabled = true;
		this.DownHyphon.enabled = true;
	}

	private void SetUpgradeBall(GoeTableData tdata, int targetId)
	{
		this.labelItemPower.enabled = false;
		this.spritePower.enabled = false;
		this.labelPrincessItem.enabled = false;
		this.ExpTitle.enabled = false;
		this.PointTitle.enabled = true;
		this.RateTitle.enabled = false;
		int refiningValue = tdata.GetIntFromId(targetId, "refining_value");
		// For example, if refining_value is 5 the label reads "+5" followed by text 2017016.
		this.labelItemExp.text = "+" + refiningValue.ToString() + GoeDataTableManager.Instance.GetText(2017016);
		this.PrincessParamDress.gameObject.SetActive(false);
		this.PrincessParamPanel.enabled = false;
		this.UpHyphon.enabled = true;
		this.DownHyphon.enabled = false;
	}

	private void SetMixedSucssesUpItem(GoeTableData tdata, int targetId)
	{
		this.labelItemPower.enabled = false;
		this.spritePower.enabled = false;
		this.labelPrincessItem.enabled = false;
		this.ExpTitle.enabled = false;
		this.PointTitle.enabled = false;
		this.RateTitle.enabled = true;
		string expText = GoeDataTableManager.Instance.GetText(2008538);
		int rate = 0;
		GoeGenericFunction.Instance.GetItemTableDataRateVaule(GoeGenericFunction.DataType.DaiseikouStone, null, tdata, targetId, 0, true, out rate);
		// Text 2008538 carries a "%d" placeholder; a rate of 30 puts "30" in its place.
		this.labelItemExp.text = expText.Replace("%d", rate.ToString());
		this.PrincessParamDress.gameObject.SetActive(false);
		this.PrincessParamPanel.enabled = false;
		this.UpHyphon.enabled = true;
		this.DownHyphon.enabled = false;
	}

	/// <summary>
	/// Leaves the same labels visible as SetOther.
	/// </summary>
	private void SetUltimateMaterial()
	{
		this.labelItemPower.enabled = false;
		this.spritePower.enabled = false;
		this.labelPrincessItem.enabled = false;
		this.ExpTitle.enabled = false;
		this.PointTitle.enabled = false;
		this.RateTitle.enabled = false;
		this.labelItemExp.text = string.Empty;
		this.PrincessParamDress.gameObject.SetActive(false);
		this.PrincessParamPanel.enabled = false;
		this.UpHyphon.enabled = true;
		this.DownHyphon.enabled = true;
	}

	private void SetWeapon(int itemId, int job, int power, int skillLv)
	{
		this.PrincessParamDress.gameObject.SetActive(false);
		this.PrincessParamPanel.enabled = false;
		this.ExpTitle.enabled = true;
		this.PointTitle.enabled = false;
		this.RateTitle.enabled = false;
		this.UpHyphon.enabled = false;
		this.DownHyphon.enabled = false;
		this.labelItemPower.enabled = true;
		this.labelItemPower.text = "+" + power.ToString();
		this.modelAttachTransform.gameObject.SetActive(true);
		// The previous avatar is destroyed before a new one is created, so only one model sits
		// under modelAttachTransform.
		this.DeleteAvatar();
		this.Ava = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar(this.avatarName, job, itemId, skillLv, true);
		this.AvatarSetting(this.Ava, this.modelPositionPC);
		this.skillPreviewButton.SetActive(true);
		this.spritePower.enabled = true;
		this.spritePower.spriteName = this.powerSpriteName;
		this.labelPrincessItem.enabled = false;
		// Stored for TapSkillPreview, which hands it to the demo.
		this.weaponItemID = itemId;
	}

	private void SetAccessary(int itemId, int power)
	{
		this.PrincessParamDress.gameObject.SetActive(false);
		this.PrincessParamPanel.enabled = false;
		this.ExpTitle.enabled = true;
		this.PointTitle.enabled = false;
		this.RateTitle.enabled = false;
		this.UpHyphon.enabled = false;
		this.DownHyphon.enabled = false;
		this.labelItemPower.enabled = true;
		this.labelItemPower.text = "+" + power.ToString();
		this.skillPreviewButton.SetActive(false);
		this.spritePower.enabled = true;
		this.spritePower.spriteName = this.heartSpriteName;
		this.labelPrincessItem.enabled = false;
		// Accessories get no model: the attach point is hidden and any previous avatar is
		// destroyed.
		this.modelAttachTransform.gameObject.SetActive(false);
		this.DeleteAvatar();
	}

	private void SetPrincess(int itemId, int power, int category, int acce1, int acce2, int lv)
	{
		this.PrincessParamDress.gameObject.SetActive(true);
		this.PrincessParamPanel.enabled = true;
		this.ExpTitle.enabled = true;
		this.PointTitle.enabled = false;
		this.RateTitle.enabled = false;
		this.UpHyphon.enabled = false;
		this.DownHyphon.enabled = false;
		this.labelItemPower.enabled = false;
		this.labelPrincessItem.enabled = false;
		// On missing princess data the method returns after the label changes. No avatar is built,
		// and the skill button and spritePower keep their previous state.
		if (!GoeDataTableManager.Instance.ContainsId("mst_princess_datas", itemId))
		{
			GoeLogManager.Instance.LogError("PrincessDataError");
			return;
		}
		GoeGenericFunction.Instance.SetDressParamater(itemId, lv, this.PrincessParamDress.MainIcon, this.PrincessParamDress.SubIcon, this.PrincessParamDress.MainLabel, this.PrincessParamDress.SubLabel);
		this.modelAttachTransform.gameObject.SetActive(true);
		this.Ava = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(this.avatarName, itemId, acce1, acce2, true);
		this.AvatarSetting(this.Ava, this.modelPositionPrincess);
		this.skillPreviewButton.SetActive(false);
		this.spritePower.enabled = false;
	}

	private void SetPrincessAccse(int itemId, int power, int category, int acce1, int acce2)
	{
		this.PrincessParamDress.gameObject.SetActive(false);
		this.PrincessParamPanel.enabled = false;
		this.ExpTitle.enabled = true;
		this.PointTitle.enabled = false;
		this.RateTitle.enabled = false;
		this.UpHyphon.enabled = false;
		this.DownHyphon.enabled = false;
		this.labelItemPower.enabled = false;
		// acce1 here is the previewed item's id, and it must exist in mst_princess_datas.
		if (!GoeDataTableManager.Instance.ContainsId("mst_princess_datas", acce1))
		{
			GoeLogManager.Instance.LogError("PrincessDataError");
			return;
		}
		if (category == 98)
		{
			this.labelPrincessItem.color = new Color(1f, 0.4f, 0f, 1f);
		}
		else
		{
			this.labelPrincessItem.color = new Color(0.97f, 0.49f, 0.6f, 1f);
		}
		// When power is above 0, the accessory's param_text gets "%d" replaced, so power 15 shows
		// 15 in that text. Otherwise the fixed text 4000052 is shown.
		if (power > 0)
		{
			string princessItemText = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas", acce1, "param_text"));
			princessItemText = princessItemText.Replace("%d", power.ToString());
			this.labelPrincessItem.text = princessItemText;
		}
		else
		{
			this.labelPrincessItem.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		this.labelPrincessItem.enabled = true;
		this.modelAttachTransform.gameObject.SetActive(true);
		this.Ava = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(this.avatarName, itemId, acce1, acce2, true);
		this.AvatarSetting(this.Ava, this.modelPositionPrincess);
		this.skillPreviewButton.SetActive(false);
		this.spritePower.enabled = false;
	}

	private void AvatarSetting(BriterenAvatar ava, Vector3 position)
	{
		float viewScale = 1f;
		Vector3 b = Vector3.zero;
		// Without status view data for Job, the scale stays 1 and there is no offset. For example,
		// modelScale.x 2 with strengthViewScale 0.5 gives SetScale(1).
		BriterenAvatarStatusViewParam avatarStatusViewData = GoeDynamicStatusManager.Instance.GetAvatarStatusViewData(this.Job);
		if (avatarStatusViewData != null)
		{
			viewScale = avatarStatusViewData.strengthViewScale;
			b = avatarStatusViewData.strengthViewOffsetPos;
		}
		ava.transform.parent = this.modelAttachTransform;
		ava.transform.localPosition = position + b;
		ava.SetScale(this.modelScale.x * viewScale);
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
		// A negative index means Job is not listed under npc_id, so angleY is used; otherwise the
		// row's rotation is used. rotAnglePlayer takes the same value so the first drag continues
		// from the angle shown.
		int npcIndex = tableData.ContainsIntData("npc_id", this.Job);
		if (npcIndex < 0)
		{
			ava.transform.rotation = Quaternion.AngleAxis(this.angleY, Vector3.up);
		}
		else
		{
			ava.transform.rotation = Quaternion.AngleAxis(tableData.GetIntFromIndex(npcIndex, "rotation"), Vector3.up);
		}
		if (npcIndex < 0)
		{
			this.rotAnglePlayer = this.angleY;
		}
		else
		{
			this.rotAnglePlayer = tableData.GetIntFromIndex(npcIndex, "rotation");
		}
		ava.SetRendererLayer(8);
	}

	private void DeleteAvatar()
	{
		if (this.Ava != null)
		{
			// If the manager instance is null the avatar is not destroyed through it, but the
			// reference is still cleared.
			if (GoeAvatarManager.Instance != null)
			{
				GoeAvatarManager.Instance.DestroyAvatar(this.Ava);
			}
			this.Ava = null;
		}
	}

	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		// For example, rotationSpeed 200, a drag of pos.x 5 and deltaTime 0.02 give a delta of 20
		// degrees, subtracted from the angle.
		float delta = this.rotationSpeed * pos.x * Time.deltaTime;
		float velocity = 0f;
		// Velocity starts at zero on every call, so SmoothDamp moves the angle only part of the
		// way toward the target each time.
		this.rotAnglePlayer = Mathf.SmoothDamp(this.rotAnglePlayer, this.rotAnglePlayer - delta, ref velocity, 0.1f);
		if (this.Ava != null)
		{
			this.Ava.transform.localEulerAngles = new Vector3(0f, this.rotAnglePlayer, 0f);
		}
	}

	private void SetTitleBaseLength(string text)
	{
		// Each UTF-16 char counts as its UTF-8 length capped at 2, so ASCII counts 1 and wider
		// characters count 2. With the default size, "AB" gives 100 + 2*20 = 140, and a three-byte
		// character adds 40.
		Encoding encoding = Encoding.GetEncoding("utf-8");
		int byteTotal = 0;
		for (int i = 0; i < text.Length; i++)
		{
			string @string = text.Substring(i, 1);
			int byteCount = encoding.GetByteCount(@string);
			if (byteCount > 2)
			{
				byteCount = 2;
			}
			byteTotal += byteCount;
		}
		Vector3 localScale = this.baseTitle.transform.localScale;
		localScale.x = this.defaultTitleSize + byteTotal * 20;
		this.baseTitle.transform.localScale = localScale;
	}

	private void SetPreviewInfoType()
	{
		// The info panel is optional; without it the chosen layout is dropped.
		if (this.goeCollectionItemPreviewInfo == null)
		{
			return;
		}
		this.goeCollectionItemPreviewInfo.SetType(this.goeCollectionItemPreviewInfoParam);
	}
}
