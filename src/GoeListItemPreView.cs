/*
 * Fills a preview panel for one inventory item picked from a collection list. SettingItemPreview
 * is the entry point: it looks the item up in the "itemdatas" table, fills the name, exp and icon,
 * then picks one layout method by category, which toggles labels and sprites and, for weapons and
 * princess items, builds an avatar model. Finally it hands a mode to the info panel.
 * CollectionItemSrc.NowProgress is the shared state: it switches between item preview and skill
 * preview and decides what the back button and screen taps do. Touch drags rotate the avatar, and
 * OnDisable unsubscribes input and releases the avatar and pooled icon.
 */
using System.Text;
using UnityEngine;

public class GoeListItemPreView : MonoBehaviour
{
    /// <summary>
    /// Owning collection list; its NowProgress is read and written here to switch between item
    /// preview and skill preview.
    /// </summary>
    public	GoeListItemCollection		CollectionItemSrc;
    /// <summary>
    /// Overwritten on every updateCatergoryTextSync call with the list scene's back button, whose
    /// title text and base scale are copied.
    /// </summary>
    public	GoeBackButton				CollectionItemSrcToCatergoryBackButton;

	public	GameObject	guiTopObject;
	public	GameObject	guiBackButton;

	public	GoeInventoryInfo			inventoryInfo;

	public	UILabel						labelItemNameCategory;
	public	UILabel						labelItemName;
	public	UILabel						labelItemPower;
	public	UILabel						labelItemExp;
	public	UISprite					baseTitle;
	/// <summary>
	/// Written only by SetWeapon and passed to the skill preview; after showing a non-weapon it
	/// still holds the last weapon's id.
	/// </summary>
	private	int							weaponItemID;

	public	UISprite					spritePower;
	public	UILabel						labelPrincessItem;

	public	string						powerSpriteName;
	public	string						heartSpriteName;

	public	UILabel						ExpTitle;
	public	UILabel						PointTitle;
	public	UILabel						RateTitle;

	/// <summary>
	/// Pooled icon, created on first use and re-initialised afterwards; OnDisable returns it to the
	/// pool and clears it.
	/// </summary>
	private	GameObject					ItemIcon;
	public	GameObject					iconBase;

	public	UISprite					BG1;
	public	UISprite					BG2;

    public	GameObject					skillPreviewButton;
	/// <summary>
	/// Skill preview prefabs indexed by GUIType, so entry 0 is the landscape layout and entry 1 the
	/// vertical one.
	/// </summary>
	public	GameObject[]				skillPreview;
    /// <summary>
    /// Non-null while a skill preview instance exists; ChangeScreenRotation and TapScreenMask test
    /// it.
    /// </summary>
    public	GameObject					ObjectSkillPreview { get; set; }

	public	Transform					modelAttachTransform;

	public	Vector3						modelPositionPC;
	public	Vector3						modelPositionPrincess;

	public	Vector3						modelScale;
	public	string						avatarName = "ItemCollectionModel";

	/// <summary>
	/// Fallback Y rotation for the model when the NPC rotation table has no row for Job.
	/// </summary>
	public	float						angleY;
	public	float						rotationSpeed = 200;
	public	TweenPosition				tweenPreview;
	public	TweenPosition				tweenPreviewBackButton;
	/// <summary>
	/// Current Y angle of the model; reset when an item is set up and changed by touch drags.
	/// </summary>
	private	float						rotAnglePlayer;
    /// <summary>
    /// Current avatar, or null when no model is shown; DeleteAvatar destroys it through the avatar
    /// manager.
    /// </summary>
    private	BriterenAvatar					Ava{ get; set; }
    /// <summary>
    /// Job derived from the item id; used for skill level lookups (as Job-1), status view data and
    /// the rotation table.
    /// </summary>
    private int							Job { get; set; }

	public	GameObject					BG;

    /// <summary>
    /// True from TapBackButton until NonActive runs 0.31 s later; blocks TapSkillPreview while the
    /// panel closes.
    /// </summary>
    private	bool			WaitBackButton;

	public	GoePrincessParam			PrincessParamDress;
	public	UIPanel						PrincessParamPanel;

	public	UILabel						UpHyphon;
	public	UILabel						DownHyphon;

	public	UILabel						SearchCategory;
	public	UILabel						SearchParam;
	public	UISprite					SearchBG1;
	public	UISprite					SearchBG2;

	public	UILabel						LabelSupporterEvolution;

	public	int							defaultTitleSize = 100;

    /// <summary>
    /// 0 for landscape, 1 for vertical; indexes skillPreview.
    /// </summary>
    int		GUIType;

	/// <summary>
	/// Component on the currently instantiated skill preview object.
	/// </summary>
	GoeCollectionSkillPreview			srcSkillPrevie;

	/// <summary>
	/// Category of the item being shown; updateCatergoryTextSync and TapSkillPreview read it.
	/// </summary>
	int			ItemCategory;


	public	GoeCollectionItemPreviewInfo			goeCollectionItemPreviewInfo;
	/// <summary>
	/// Mode sent to the info panel; each category branch calls one of Default, Center, Recipe,
	/// Search or PlusOne on it before SetPreviewInfoType sends it.
	/// </summary>
	public	GoeCollectionItemPreviewInfo.Param		goeCollectionItemPreviewInfoParam;

	/// <summary>
	/// Mask animation opened when an item is set up and closed on back.
	/// </summary>
	public	GoeMaskAnimation	ma = null;

	public GameObject MemberPlusOneRoot;
	public UILabel MemberPlusOneText;


    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
		// Created here so the category branches in SettingItemPreview always have an instance to
		// configure.
		goeCollectionItemPreviewInfoParam = new GoeCollectionItemPreviewInfo.Param();
    }

    /// <summary>
    /// On;
    /// </summary>
    void OnEnable()
    {
        // Paired with the removals in OnDisable so the static input events never call into a
        // disabled panel.
        BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;

        BriterenInputManager.inputBackButtonEvent += TapBackButton;
    }

    /// <summary>
    /// Off
    /// </summary>
    void OnDisable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
        BriterenInputManager.inputBackButtonEvent -= TapBackButton;

		// The avatar is destroyed whenever the panel is disabled, so every SettingItemPreview
		// builds a fresh model.
		DeleteAvatar();

		// Returns the icon to the pool and nulls the field so SettingItemIcon creates a new one
		// next time.
		if(ItemIcon	!= null)
		{
			if(GoeIconPoolManager.Instance != null)
			{
				GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
			}
			ItemIcon = null;
		}


		// Lets the info panel return its own icons to the pool as well.
		if(goeCollectionItemPreviewInfo != null)
		{
			goeCollectionItemPreviewInfo.RecyclingIcon();
		}
	}

//画面の向き変更
	public	void	ChangeScreenRotation()
	{
		// Recomputes GUIType for the new orientation, the same way SettingItemPreview does.
		GUIType = 0;

		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}

		// An open skill preview was built from the other orientation's prefab, so it is destroyed
		// and rebuilt from skillPreview[GUIType].
		if(CollectionItemSrc.NowProgress == BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_SKILL_PREVIEW
		&& ObjectSkillPreview != null)
		{
			srcSkillPrevie.DestroySkillPreview();
			// Cleared before TapSkillPreview so the field only ever points at the rebuilt
			// instance.
			ObjectSkillPreview = null;
			TapSkillPreview();
		}
	}


	public	void	InitItemPreView()
	{
		// Hides the mask object; ma must be assigned, as it is used without a null check here.
		ma.gameObject.SetActive(false);
	}


	/// <summary>
	/// Entry point for showing an item; can be called again for another item while the panel stays
	/// open.
	/// </summary>
	public	void	SettingItemPreview(GoeInventoryInfo inventoryInfo)
	{
		GUIType = 0;

		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}

		GoeTableData	tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");

		int	targetId = inventoryInfo.itemId;

		// An unknown id logs an error and returns before anything is changed, so the previous
		// item's content stays on screen.
		if(tdata.ContainsId(inventoryInfo.itemId) == false)
		{
			GoeLogManager.Instance.LogError("ItemDataError");
			return;
		}

		int	category = tdata.GetIntFromId(targetId, "category");
		// Column name depends on level, for example itemLevel 3 reads "power_lv3".
		int	power = tdata.GetIntFromId(targetId, "power_lv"+inventoryInfo.itemLevel);

		// Must be set before updateCatergoryTextSync, which branches on it.
		ItemCategory = category;

		Job = GoeUserStatusManager.Instance.GetJobFromWeaponID(inventoryInfo.itemId);

		updateCatergoryTextSync(targetId);

		int	nameTextId = tdata.GetIntFromId(targetId, "text");

		labelItemName.text = GoeDataTableManager.Instance.GetText(nameTextId);

		Transform t = labelItemName.transform;

		// Title scaling: titleSize is the printed width times 25, and titleMagnific is the scale
		// that would fit it into 270. Example: width 14 gives titleSize 350, magnific 270/350*25 ≈
		// 19.3, so scale (19.3, 19.3). Width 20 gives 500 and magnific 13.5, floored to 18 for y
		// only, so scale (13.5, 18). Width 8 gives 200 and magnific 33.75, so scale (25, 25).
		float titleSize = labelItemName.font.CalculatePrintedSize(labelItemName.text, false, UIFont.SymbolStyle.Uncolored).x;
		titleSize = 25 * titleSize;

		float defaultSprSize = 25.0f;
		float defaultSize = 270.0f;

		float titleMagnific = ((defaultSize / titleSize) * defaultSprSize);

		float titleSprMagnific = defaultSprSize;

		// Widths of 10 or less keep the default 25; a width of 0 makes titleMagnific infinite,
		// which also falls through to (25, 25).
		if(titleSize > 10.0f)
		{
			if(titleSize > defaultSize)
			{
				titleSprMagnific = Mathf.Max(titleMagnific, 18);
			}
			else
			{
				titleSprMagnific = 25;
			}
		}


		if(titleMagnific < defaultSprSize)
		{
			t.localScale = new Vector3(titleMagnific, titleSprMagnific, 1);
		}
		else
		{
			t.localScale = new Vector3(titleSprMagnific, titleSprMagnific, 1);
		}

		// Exp cap is also per level, for example "expball_lv3", and is shown as "current/max".
		int expMax = tdata.GetIntFromId(targetId, "expball_lv" + inventoryInfo.itemLevel);

		labelItemExp.text = inventoryInfo.itemExp.ToString() + "/" + expMax.ToString();

		bool maxFlag = inventoryInfo.itemMaster == 1 ? true : false;


		SettingItemIcon(inventoryInfo.itemId, inventoryInfo.itemLevel, maxFlag);	//プラス値が表示されないようにレベルだけ指定

		// Each new item starts at the default angle; AvatarSetting may replace it with a per-NPC
		// value.
		rotAnglePlayer = angleY;

		// On by default; the branches without a model turn it off again.
		BG.SetActive(true);

		// Only the princess accessory branch uses this, to dress the player's princess with the
		// item.
		GoeCharacterInfo	pInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();

		// Branches are tried in order and the first match wins, so the literal categories 98 and
		// 97 take precedence over the helper checks below, and 251 is grouped with upgrade balls.
		if(category == 98)
		{
			SetPrincess(inventoryInfo.itemId, power, category, 0, 0, inventoryInfo.itemLevel);
			goeCollectionItemPreviewInfoParam.Default();
		}
		else if(GoeGenericFunction.Instance.CheckPrinncessAccseCategory(category) == true)
		{
			// The model is the player's own princess, with this item passed as the first
			// accessory.
			SetPrincessAccse(pInfo.princessItemId, power, category, inventoryInfo.itemId, 0);
			goeCollectionItemPreviewInfoParam.Default();
		}
		else if(category == 97)
		{
			SetAccessary(inventoryInfo.itemId, power);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if(GoeGenericFunction.Instance.WeaponCategoryCheck(category) == true)
		{
			int swrodLevel = 1;

			// For categories of 800 and up, the skill level comes from the "levelups" table at the
			// level of the item that GetItemInfo(Job) returns, and 200 is added to the job before
			// SetWeapon. SetWeapon builds an NPC avatar only when the job it receives is 800 or
			// more.
			if(category >= 800)
			{
				GoeInventoryInfo temp = GoeUserStatusManager.Instance.GetItemInfo(Job);
				if(temp != null)
				{
					swrodLevel = GoeDataTableManager.Instance.GetIntFromLabel("levelups", temp.itemLevel, "t_npc_skilllv");
				}

				SetWeapon(inventoryInfo.itemId, Job+200, power, swrodLevel);
			}
			else
			{
				// Other weapons use the player's skill level stored at index Job-1.
				swrodLevel = GoeUserStatusManager.Instance.GetSkillLevel(Job-1);
				SetWeapon(inventoryInfo.itemId, Job, power, swrodLevel);
			}
	
			goeCollectionItemPreviewInfoParam.Default();
		}
		else if(GoeGenericFunction.Instance.MixedSucssesUpItemCategoryCheck(category) == true)
		{
			BG.SetActive(false);
			SetMixedSucssesUpItem(tdata, targetId);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if(GoeGenericFunction.Instance.UltimateMaterialCategoryCheck(category) == true)
		{
			BG.SetActive(false);
			SetUltimateMaterial();
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if(GoeGenericFunction.Instance.UpgradeCategoryCheck(category) == true || category == 251)
		{
			SetUpgradeBall(tdata, targetId);
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if(GoeGenericFunction.Instance.SupporterEvolutionMaterialCategoryCheck(category) == true)
		{
			SetSupporterEvolutionMaterial(targetId);
			BG.SetActive(false);
			goeCollectionItemPreviewInfoParam.Center();
		}
		else if(GoeGenericFunction.Instance.RecipeCategoryCheck(category) == true)
		{
			BG.SetActive(false);
			SetOther();
			goeCollectionItemPreviewInfoParam.Recipe(inventoryInfo.itemId);
		}
		else if(GoeGenericFunction.Instance.SearchMapCategoryCheck(category) == true)
		{
			BG.SetActive(false);
			SetSearchMap();
			goeCollectionItemPreviewInfoParam.Search();
		}
		else if(GoeGenericFunction.Instance.AuxiliaryItemCategoryCheck(category) == true)
		{
			BG.SetActive(false);
			SetAuxiliaryItem(inventoryInfo.itemId);
			goeCollectionItemPreviewInfoParam.Search();
		}
		else if(category == 257)
		{
			BG.SetActive(false);
			SetMemberPlusOne(targetId);
			goeCollectionItemPreviewInfoParam.PlusOne();
		}
		else
		{
			BG.SetActive(false);
			SetOther();
			goeCollectionItemPreviewInfoParam.Center();
		}

		// Runs after the dispatch so the info panel receives the mode the chosen branch set.
		SetPreviewInfoType();

		// If a skill preview was already open when another item was chosen, one is opened for the
		// new item too.
		if(CollectionItemSrc.NowProgress == BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_SKILL_PREVIEW)
		{
			TapSkillPreview();
		}

		if(ma != null)
		{
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
		}

	}

	/// <summary>
	/// For categories other than 251 and 255, copies the list back button's title text and base
	/// scale; for those two it builds the category text from the id and resizes the base to fit it.
	/// </summary>
	void	updateCatergoryTextSync(int id)
	{
		// Without a collection list there is nothing to copy, so the category title is left as it
		// was.
		if(CollectionItemSrc == null)
		{
			return;
		}

		CollectionItemSrcToCatergoryBackButton 
		= CollectionItemSrc.ListScene.OtherMainScene.backButton;

		if(CollectionItemSrcToCatergoryBackButton == null) return;

		if(ItemCategory != 251 && ItemCategory != 255)
		{
			if(CollectionItemSrcToCatergoryBackButton.TitleLabel != null)
			{
				 labelItemNameCategory.text = 
				CollectionItemSrcToCatergoryBackButton.TitleLabel.text;
			}

			if(CollectionItemSrcToCatergoryBackButton.TitleBase != null)
			{
				baseTitle.transform.localScale 
				= CollectionItemSrcToCatergoryBackButton.TitleBase.transform.localScale;
			}
		}
		else
		{
			string	s = 
			GoeGenericFunction.Instance.GetCategoryText
			(0,ItemCategory,id);

			GoeGenericFunction.Instance.UpdateLabelAndSpriteBase(s,labelItemNameCategory,baseTitle.transform);
		}
	}

    /// <summary>
    /// 背景がタップされた時の処理
    /// </summary>
	void TapScreenMask()
    {
        // During a skill preview a tap pauses it if one exists; in plain item preview a tap acts
        // like the back button.
        if (CollectionItemSrc.NowProgress != BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW)
        {
			if(ObjectSkillPreview != null)
			{
				srcSkillPrevie.TouchSkillPreviewPause();
			}
        }
        else
        {
            TapBackButton();
        }
    }


    /// <summary>
    /// 戻るボタンで終了
    /// </summary>
    void TapBackButton()
    {
		// An open popup takes priority, so back input is ignored while one is drawn.
		if(GoePopUpManager.Instance.CheckDrawPopUp() == true)
		{
			return;
		}

        // Back is handled here only in item preview; during a skill preview this method does
        // nothing.
        if (CollectionItemSrc.NowProgress != BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW)
        {
            return;
        }

		// Set before anything else so a skill preview can't start while the panel closes.
		WaitBackButton = true;

		// The model is removed at once, while the panel UI tweens out.
		DeleteAvatar();

        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006");

        tweenPreview.Play(false);

        tweenPreviewBackButton.Play(false);

        // Deactivation is delayed so the reverse tweens can play; NonActive also clears
        // WaitBackButton.
        Invoke("NonActive", 0.31f);

        // Tells the list to leave preview mode.
        CollectionItemSrc.EndPreview();

		if(ma != null)
		{
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		}
	}


	void	Active()
	{
		gameObject.SetActive(true);
	}

	void	NonActive()
	{
		gameObject.SetActive(false);
		// Reopens the guard once the panel is gone.
		WaitBackButton = false;
	}

	/// <summary>
	/// 右上GUIの初期化
	/// </summary>
	void GuiTopObjectActive()
	{
		guiTopObject.SetActive(true);

		guiBackButton.SetActive(true);
	}

	void GuiTopObjectNonActive()
	{
		guiTopObject.SetActive(false);

		guiBackButton.SetActive(false);
	}

	/// <summary>
	/// スキルプレビュー
	/// </summary>
	void TapSkillPreview()
	{
		// No skill preview while the panel is closing.
		if(WaitBackButton)
		{
			return;
		}

        // Uses the prefab for the current orientation, parents it under the collection list and
        // resets its local transform.
        GameObject go = Instantiate(skillPreview[GUIType]); 
		go.transform.parent = CollectionItemSrc.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;


		// Same Job-1 skill level index as the player weapon branch of SettingItemPreview.
		int	skillLevel  = GoeUserStatusManager.Instance.GetSkillLevel(Job-1);

		srcSkillPrevie = go.GetComponent<GoeCollectionSkillPreview>();

		bool	member = false;

		// Tells the preview whether the item's category passes the member transmigration check.
		if(GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(ItemCategory) == true)
		{
			member = true;
		}

		// The end callback is passed by name with this gameObject as receiver, so renaming
		// EndSkillPreview would break the return path.
		srcSkillPrevie.Init(Job, skillLevel, member, this.weaponItemID, this.gameObject, "EndSkillPreview");

		// The top-right GUI is hidden during the skill preview and restored by EndSkillPreview.
		GuiTopObjectNonActive();

		this.ObjectSkillPreview = go;

        // Switching the progress state makes TapBackButton ignore input and TapScreenMask pause
        // instead of close.
        CollectionItemSrc.NowProgress = BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_SKILL_PREVIEW;
	}


	/// <summary>
	/// スキルプレビュー終了コールバック
	/// </summary>
	void EndSkillPreview()
	{
		// Undoes what TapSkillPreview changed: GUI shown, instance reference cleared, progress
		// back to item preview.
		GuiTopObjectActive();

		this.ObjectSkillPreview = null;

		CollectionItemSrc.NowProgress = BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW;
	}


	/// <summary>
	/// 装備アイコンの設定
	/// </summary>
	/// <param name="iconId">アイコンID</param>
	void SettingItemIcon(int iconId, int lv, bool max)
	{
		// First use creates the icon from the pool under iconBase; later calls reuse it by erasing
		// and re-initialising the same object.
		if(ItemIcon == null)
		{
			ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(iconId,false,false,lv,-1,-1,false,iconBase.transform);

			ItemIcon.transform.localScale = Vector3.one;
			ItemIcon.transform.localPosition = Vector3.zero;

			GoeItemIcon item = ItemIcon.GetComponent<GoeItemIcon>();
			if(item != null)
			{
				item.DisableZIcon();
			}

		}
		else
		{
			GoeItemIcon item = ItemIcon.GetComponent<GoeItemIcon>();
			if(item != null)
			{
				item.AllErase();
				// Same arguments as the pool creation above, so a reused icon matches a new one.
				item.Init(iconId,false,false,lv,-1,-1,false);
				item.changeComit(false);
				item.DisableZIcon();
			}
		}

		return ;
	}


	/// <summary>
	/// その他、フラグメント
	/// </summary>
	void SetOther()
	{
		// Shared plain layout: no power, exp or princess widgets, both hyphens and the normal
		// backgrounds shown.
		labelItemPower.enabled = false;	//攻撃力+値
		spritePower.enabled = false;	//攻撃力スプライト

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;

		// Cleared because the exp label is reused by other layouts for their own value text.
		labelItemExp.text = string.Empty;

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = true;
		DownHyphon.enabled = true;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		MemberPlusOneRoot.SetActive(false);
	}

	/// <summary>
	/// ☆OO増えました
	/// </summary>
	void SetMemberPlusOne(int id)
	{
		// Layout for this category hides every standard widget and backgrounds and shows only the
		// member-plus-one block.
		labelItemPower.enabled = false;	//攻撃力+値
		spritePower.enabled = false;	//攻撃力スプライト

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;

		labelItemExp.text = string.Empty;

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = false;
		DownHyphon.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = false;
		BG2.enabled = false;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		MemberPlusOneRoot.SetActive(true);

		// Text id is the base id plus the item id, so the item with id 5 reads the text at base+5.
		MemberPlusOneText.text = GoeDataTableManager.Instance.GetText(GoeDynamicStatusManager.Instance.MemberPlusOneExplanatoryTextID + id);
	}

	/// <summary>
	/// 向上玉の設定
	/// </summary>
	/// <param name="tdata">データーテーブル</param>
	/// <param name="targetId">アイテムID</param>
	void SetUpgradeBall(GoeTableData tdata, int targetId)
	{
		// Upgrade ball layout: only PointTitle and the upper hyphen are shown next to the value.
		labelItemPower.enabled = false;	//攻撃力+値
		spritePower.enabled = false;	//攻撃力スプライト

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = true;
		RateTitle.enabled = false;

		int upValue = tdata.GetIntFromId(targetId, "refining_value");
		// Shows the refining value with a "+" prefix and a text suffix, for example refining_value
		// 3 gives "+3" plus the suffix text.
		labelItemExp.text = "+" + upValue.ToString()+GoeDataTableManager.Instance.GetText(2017016);

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = true;
		DownHyphon.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		MemberPlusOneRoot.SetActive(false);
	}

	void SetMixedSucssesUpItem(GoeTableData tdata, int targetId)
	{
		labelItemPower.enabled = false;	//武器レベル
		spritePower.enabled = false;	//武器レベルかっこ

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = true;

		string baseStr = GoeDataTableManager.Instance.GetText(2008538);
		int m = 0;
		// The rate for the item is returned through m.
		GoeGenericFunction.Instance.GetItemTableDataRateVaule(
			GoeGenericFunction.DataType.DaiseikouStone,
			null,
			tdata,targetId,
			0,
			true,out m);
				
		// The "%d" in the template is replaced by the rate, for example m = 10 puts "10" in its
		// place.
		labelItemExp.text = baseStr.Replace("%d",m.ToString());

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = true;
		DownHyphon.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		MemberPlusOneRoot.SetActive(false);
	}

	/// <summary>
	/// 究極素材の設定
	/// </summary>
	void SetUltimateMaterial()
	{
		// Same widget set as SetOther without touching anything else; used for ultimate materials.
		labelItemPower.enabled = false;	//攻撃力+値
		spritePower.enabled = false;	//攻撃力スプライト

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;

		labelItemExp.text = string.Empty;

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = true;
		DownHyphon.enabled = true;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		MemberPlusOneRoot.SetActive(false);
	}
	

	/// <summary>
	/// Search map layout: search backgrounds replace the normal ones and only the category label is
	/// shown.
	/// </summary>
	void	SetSearchMap()
	{
		labelItemPower.enabled = false;	//攻撃力+値
		spritePower.enabled = false;	//攻撃力スプライト

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;

		labelItemExp.text = string.Empty;

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = true;
		DownHyphon.enabled = false;

		SearchCategory.enabled = true;
		SearchParam.enabled = false;

		SearchCategory.text = GoeDataTableManager.Instance.GetText(4000247);	//捜索場所

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = false;
		BG2.enabled = false;

		SearchBG1.enabled = true;
		SearchBG2.enabled = true;

		MemberPlusOneRoot.SetActive(false);
	}


	/// <summary>
	/// Like SetSearchMap, but also shows a parameter line taken from "mst_search_items".
	/// </summary>
	void	SetAuxiliaryItem(int itemId)
	{
		labelItemPower.enabled = false;	//攻撃力+値
		spritePower.enabled = false;	//攻撃力スプライト

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;

		labelItemExp.text = string.Empty;

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = false;
		DownHyphon.enabled = false;

		SearchCategory.enabled = true;
		SearchParam.enabled = true;

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = false;
		BG2.enabled = false;

		SearchBG1.enabled = true;
		SearchBG2.enabled = true;

		MemberPlusOneRoot.SetActive(false);

		SearchCategory.text = GoeDataTableManager.Instance.GetText(4000247);	//捜索場所

		var tdata = GoeDataTableManager.Instance.GetTableData("mst_search_items");

		// If the item has no row, SearchParam is left with whatever text it had before.
		if(tdata.ContainsId(itemId))
		{
			SearchParam.text = GoeGenericFunction.Instance.CreateParamaterText(tdata, itemId); 
		}
	}

	/// <summary>
	/// Supporter evolution layout: uses the search backgrounds and a header label instead of the
	/// exp line.
	/// </summary>
	void	SetSupporterEvolutionMaterial(int itemId)
	{
		labelItemPower.enabled = false;	//攻撃力+値
		spritePower.enabled = false;	//攻撃力スプライト

		labelPrincessItem.enabled = false;

		ExpTitle.enabled = false;
		PointTitle.enabled = false;
		RateTitle.enabled = false;

		labelItemExp.text = string.Empty;

		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

		UpHyphon.enabled = true;
		DownHyphon.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = true;

		BG1.enabled = false;
		BG2.enabled = false;

		SearchBG1.enabled = true;
		SearchBG2.enabled = true;

		MemberPlusOneRoot.SetActive(false);

		int headerId = 0;

		// Special evolution materials get their own header text; all others share the default one.
		if(GoeGenericFunction.Instance.SupporterSpecialEvolutionMaterialIDCheck(itemId) == true)
		{
			headerId = 2020001;
		}
		else
		{
			headerId = 2020000;
		}

		LabelSupporterEvolution.text = GoeDataTableManager.Instance.GetText(headerId);
	}

	/// <summary>
	/// 武器の設定
	/// </summary>
	/// <param name="power">武器レベル</param>
	void SetWeapon(int itemId, int job, int power, int skillLv)
	{
		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

        ExpTitle.enabled = true;
        PointTitle.enabled = false;
        RateTitle.enabled = false;

		UpHyphon.enabled = false;
		DownHyphon.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		MemberPlusOneRoot.SetActive(false);


		labelItemPower.enabled = true;	//武器レベル
        labelItemPower.text = "+" + power.ToString();


        modelAttachTransform.gameObject.SetActive(true);

        // A job of 800 or more builds an NPC avatar, anything lower a player avatar.
        if (job >= 800)
        {
            Ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar(avatarName, job, itemId, skillLv, true);
        }
        else
        {
            Ava = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar(avatarName, job, itemId, skillLv, true);
        }

		// Weapons get the per-job scale and offset in AvatarSetting.
		AvatarSetting(Ava, modelPositionPC, true);

		skillPreviewButton.SetActive(true);


		spritePower.enabled = true;	//武器レベルかっこ
		spritePower.spriteName = powerSpriteName;

		labelPrincessItem.enabled = false;

		// Stored so TapSkillPreview can pass the weapon to the skill preview.
		this.weaponItemID = itemId;
	}

	/// <summary>
	/// アクセサリーの設定
	/// </summary>
	/// <param name="power">ハートの値</param>
	void SetAccessary(int itemId, int power)
	{
		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

        ExpTitle.enabled = true;
        PointTitle.enabled = false;
        RateTitle.enabled = false;

		UpHyphon.enabled = false;
		DownHyphon.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;
	
		LabelSupporterEvolution.enabled = false;

		MemberPlusOneRoot.SetActive(false);
	

		labelItemPower.enabled = true;	//ハート（＋）
        labelItemPower.text = "+" + power.ToString();

		skillPreviewButton.SetActive(true);


		spritePower.enabled = true;	//ハート
		spritePower.spriteName = heartSpriteName;

		labelPrincessItem.enabled = false;
		// Accessories have no model, so the attach point is hidden and any previous avatar
		// destroyed.
		modelAttachTransform.gameObject.SetActive(false);

		DeleteAvatar();
	}


	/// <summary>
	/// プリンセスアイテムの設定
	/// </summary>
	void SetPrincess(int itemId, int power, int category, int acce1, int acce2, int lv)
	{
		// Princess layout: shows the dress parameter panel and the princess model without
		// accessories.
		PrincessParamDress.gameObject.SetActive(true);
		PrincessParamPanel.enabled = true;


        ExpTitle.enabled = true;
        PointTitle.enabled = false;
        RateTitle.enabled = false;

		UpHyphon.enabled = false;
		DownHyphon.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;

		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		labelItemPower.enabled = false;	//ハート（＋）

		labelPrincessItem.enabled = false;	//アクセサリー

		MemberPlusOneRoot.SetActive(false);


		// A missing princess row logs and returns after the widgets were set but before the model,
		// sprite and skill button are updated.
		if(GoeDataTableManager.Instance.ContainsId("mst_princess_datas", itemId) == false)
		{
			GoeLogManager.Instance.LogError("PrincessDataError");
			return;
		}


		GoeGenericFunction.Instance.SetDressParamater(
			itemId,
			lv,
			PrincessParamDress.MainIcon,
			PrincessParamDress.SubIcon,
			PrincessParamDress.MainLabel,
			PrincessParamDress.SubLabel);

        modelAttachTransform.gameObject.SetActive(true);

        Ava = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(avatarName, itemId, acce1, acce2, true);

		// Princess models use their own position and skip the weapon scale and offset.
		AvatarSetting(Ava, modelPositionPrincess, false);

		skillPreviewButton.SetActive(false);


		spritePower.enabled = false;	//ハート
	}


	/// <summary>
	/// プリンセスアイテムの設定
	/// </summary>
	void SetPrincessAccse(int itemId, int power, int category, int acce1, int acce2)
	{
		// Princess accessory layout: shows a text for the accessory's effect and the princess
		// wearing it.
		PrincessParamDress.gameObject.SetActive(false);
		PrincessParamPanel.enabled = false;

        ExpTitle.enabled = true;
        PointTitle.enabled = false;
        RateTitle.enabled = false;

		UpHyphon.enabled = false;
		DownHyphon.enabled = false;

		BG1.enabled = true;
		BG2.enabled = true;
		
		SearchBG1.enabled = false;
		SearchBG2.enabled = false;

		SearchCategory.enabled = false;
		SearchParam.enabled = false;

		LabelSupporterEvolution.enabled = false;

		labelItemPower.enabled = false;	//ハート（＋）

		MemberPlusOneRoot.SetActive(false);


		// Validates acce1, the accessory item, against the princess data table before using its
		// text.
		if(GoeDataTableManager.Instance.ContainsId("mst_princess_datas", acce1) == false)
		{
			GoeLogManager.Instance.LogError("PrincessDataError");
			return;
		}

		// Colour depends on the category; SettingItemPreview handles category 98 before this
		// branch, so calls from there get the second colour.
		if(category == 98)
		{
			labelPrincessItem.color = new Color(1,0.4f,0,1);

		}
		else
		{
			labelPrincessItem.color = new Color(0.976f,0.490f,0.6f,1);
		}

		// A positive power fills "%d" in the accessory's parameter text, for example power 12
		// gives "12"; zero or less shows a fixed text instead.
		if(power > 0)
		{
			string text = GoeDataTableManager.Instance.GetText
			(GoeDataTableManager.Instance.GetIntFromLabel("mst_princess_datas",acce1,"param_text"));

			text = text.Replace("%d",power.ToString());

			labelPrincessItem.text = text;
		}
		else
		{
			labelPrincessItem.text =
			GoeDataTableManager.Instance.GetText
			(4000052);
		}
		labelPrincessItem.enabled = true;	//アクセサリー

        modelAttachTransform.gameObject.SetActive(true);

        Ava = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(avatarName, itemId, acce1, acce2,true);

		AvatarSetting(Ava, modelPositionPrincess, false);

		skillPreviewButton.SetActive(false);


		spritePower.enabled = false;	//ハート
	}

	/// <summary>
	/// 装備のセッティング
	/// </summary>
	/// <param name="ava">装備</param>
	/// <param name="position">位置</param>
	private void AvatarSetting(BriterenAvatar ava, Vector3 position, bool isWeapon)
	{
		// Weapons use the job's status view scale and offset; without data, or for non-weapons,
		// scale stays 1 and offset zero.
		float	scale = 1;
		Vector3	strengthViewOffsetPos = Vector3.zero;

		if(isWeapon == true)
		{
			BriterenAvatarStatusViewParam statusViewData = GoeDynamicStatusManager.Instance.GetAvatarStatusViewData(Job);
			if(statusViewData != null)
			{
				scale = statusViewData.strengthViewScale;
				strengthViewOffsetPos = statusViewData.strengthViewOffsetPos;
			}
		}

		ava.transform.parent = this.modelAttachTransform;
		ava.transform.localPosition = position + strengthViewOffsetPos;
		// Both scale axes use modelScale.x multiplied by the job scale, for example modelScale.x 2
		// and scale 1.5 give 3.
		ava.SetScale(this.modelScale.x * scale, this.modelScale.x * scale, 0.7f);


		var	rotData = GoeDataTableManager.Instance.GetTableData
				("mst_npc_equip_allow_item_categories");

		// Returns a row index, or a negative value when no row has npc_id equal to Job.
		int	rotDataId = GoeDataTableManager.Instance.ContainsIntData
			("mst_npc_equip_allow_item_categories","npc_id",Job)
			;

		// The table rotation, or angleY without a row, is applied to the model and copied to
		// rotAnglePlayer, so the first drag continues from the angle shown.
		if(rotDataId < 0)
		{
			ava.transform.rotation = Quaternion.AngleAxis(angleY, Vector3.up);
		}
		else
		{
			ava.transform.rotation = Quaternion.AngleAxis(rotData.GetIntFromIndex(rotDataId,"rotation"), Vector3.up);
		}

		if(rotDataId < 0)
		{
			rotAnglePlayer = angleY;	
		}
		else
		{
			rotAnglePlayer = rotData.GetIntFromIndex(rotDataId, "rotation");
		}

		// Puts every renderer of the model on layer 8.
		ava.SetRendererLayer(8);
	}

	/// <summary>
	/// アバターを削除する
	/// </summary>
	void DeleteAvatar()
	{
		// Safe to call repeatedly; the manager may already be gone during shutdown, and the field
		// is cleared either way.
		if (Ava != null)
		{
			if (GoeAvatarManager.Instance != null)
			{
				GoeAvatarManager.Instance.DestroyAvatar(Ava);
			}

			Ava = null;
		}
	}

	/// <summary>
	/// キャラクターの回転
	/// </summary>
	/// <param name="pos">位置</param>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		// Velocity starts at zero on every event, so each call moves only part of the way toward
		// the target. Example: speed 200, drag x 0.5, frame time 0.016 gives delta 1.6 degrees,
		// and the target is the current angle minus 1.6, so a rightward drag lowers the angle.
		var velocity = 0.0f;
		var delta = rotationSpeed * pos.x * Time.deltaTime;

		rotAnglePlayer = Mathf.SmoothDamp(rotAnglePlayer, rotAnglePlayer - delta, ref velocity, 0.1f);

		// Sets the local angle, while AvatarSetting set the world rotation; the two match only
		// while the attach point has no Y rotation of its own.
		if(Ava != null)
			Ava.transform.localEulerAngles = new Vector3(0, rotAnglePlayer, 0);
	}

	/// <summary>
	/// Widens the title base by text length: each character counts its UTF-8 bytes capped at 2.
	/// Example: "A" counts 1 and a Japanese character counts 2, so two Japanese characters give 4
	/// and scale.x = 100 + 4*20 = 180 with the default size.
	/// </summary>
	void SetTitleBaseLength(string text)
	{
		Encoding	utf8	= Encoding.GetEncoding("utf-8"); 

		int		len = 0;
		
		for(int i = 0; i < text.Length; ++i)
		{
			string	s = text.Substring(i,1);
			
			int	byteNum = utf8.GetByteCount(s);
			
			if(byteNum > 2)
			{
				byteNum = 2;
			}

			len += byteNum;
		}

		Vector3	scale = baseTitle.transform.localScale;
		
		scale.x = defaultTitleSize + (len*20);
		
		baseTitle.transform.localScale = scale;
	}

	/// <summary>
	/// アイテムプレビューの情報タイプを設定する
	/// </summary>
	void	SetPreviewInfoType()
	{
		// Without an info panel the mode set by the category branch is simply not sent.
		if(goeCollectionItemPreviewInfo == null)
		{
			return;
		}

		goeCollectionItemPreviewInfo.SetType(this.goeCollectionItemPreviewInfoParam);
	}
}
