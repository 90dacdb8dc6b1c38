/*
 * Fills one item slot in an NGUI grid from an item id, using that item's row in the "itemdatas"
 * table and the player's inventory record for it. AllErase hides every child sprite, label and
 * tween and resets transforms. Each Init overload ends in the array form of InitBase, which caches
 * sort, category, rank and image ids and then turns on the MAX/end badge, attribute icon,
 * sub-parameter icon, optional point, exp and target markers, item counts and treasure-box badges.
 * The image and level label are drawn later by setImages, which runs from Start when StartInit is
 * set or from changeComit. Taps and presses go by SendMessage to target GameObjects registered
 * through SetIconClick and SetIconDown.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Because of ExecuteInEditMode, Awake and Start also run in the editor, so AllErase runs there
/// too, while drawIcon loads images only in play mode.
/// </summary>
[ExecuteInEditMode]
public class GoeItemIcon : MonoBehaviour {
    /// <summary>
    /// AllErase runs before the panel is cached and dereferences almost every serialized sprite,
    /// label and tween without a null check, so those references must be assigned on the prefab.
    /// </summary>
    private void Awake() {
        AllErase();
        IconPanel = GetComponent<UIPanel>();
    }

    /// <summary>
    /// Row key into "itemdatas"; 0 means an empty slot, and ids of 0 or below are never looked up
    /// by SetAttributeSprite or setImages.
    /// </summary>
    public int iconId;							// icon id
    public bool iconAnime = false;				// icon anime flag
    public bool dispNew = false;				// icon is new
    /// <summary>
    /// Shown as "+N" when positive; compared with GoeUpGradeScene.MaxUpgradeLevel to choose the end
    /// badge over the new badge.
    /// </summary>
    public int dispLevel=0;						// weapon level

    /// <summary>
    /// Rank, SortID, Category and ImageID are cached by InitBase; a zero ImageID makes setImages
    /// resolve the image again.
    /// </summary>
    private int Rank;							// 装備テーブルのrank
    private int SortID;							// インベントリソート用プライオリティ
    private int Category;
    private int ImageID;

    /// <summary>
    /// Controls the label only in the setImages branch that shows the clearance count; AllErase
    /// sets it back to true.
    /// </summary>
    public bool levelLabelTicketEnabled = true;
    /// <summary>
    /// Static defaults that AllErase and InitLevelLabelPosition copy back onto the icon and level
    /// label.
    /// </summary>
    public static Vector3 DEF_ICON_SCALE = new Vector3(96, 96, 1);
    public static Vector3 LEVEL_LABEL_POS_TIECKT = new Vector3(47f, -43f, -50f);
    public static Vector3 LEVEL_LABEL_DEF_SCALE = new Vector3(35, 35, 1);
    public Vector3 levelLabelPos = new Vector3(47f, 10f, -40f);
    public Vector3 levelLabelPosTicket = LEVEL_LABEL_POS_TIECKT;

    public bool StartInit = true;

    public BoxCollider bCollider;				// ボックズコライダー
    public UISprite iconSprite;					// icon sprite
    public UITweener iconTween;					// icon tween
    public UILabel levelLabel;
    public UITweener newTween;					// icon new
    public UISprite newSprite;
    public UISprite maxSprite;					// icon max
    public UISprite endSprite;                 // icon end
    public TweenScale maxTween;
    public TweenScale endTween;					// icon end
    public UISprite CheckIcon;					// icon Check
    private bool isEquip = false;				// 装備中か
    
    public UISprite PointIcon;					// icon Point
    public UITweener PointTween;				// icon Point tween
    public UISprite ExpIcon;					// icon Exp
    public UITweener ExpTween;					// icon Exp tween
    public UISprite ExpUpIcon;					// icon Exp Up
    
    // アイテム数表示用の各ラベル
    public UILabel itemNumDraw;
    /// <summary>
    /// Hold, ToUse and Splash make up the "have / use" layout, while itemNumDraw shows "×have"
    /// alone; SetItemNum enables one set or the other.
    /// </summary>
    public UILabel itemNumSplash;
    public UILabel itemNumHold;
    public UILabel itemNumToUse;

    /// <summary>
    /// Kept so SetHaveNum, SetUseNum and SetDisableUse can redraw the labels with the other value
    /// unchanged.
    /// </summary>
    private int HaveNum = 0;
    private int UseNum = 0;

    /// <summary>
    /// When true, SetItemNum shows only the "×have" label.
    /// </summary>
    private bool DisableUse = false;

    public UISprite SelectFrame;				// 選択中フレーム
    private bool isSelect = false;				// 選択されているかどうか

    public Transform myTransform;				// transform

    /// <summary>
    /// Registered through SetIconClick and SetIconDown and cleared by AllErase, so a registration
    /// must come after any AllErase call.
    /// </summary>
    private GameObject ClickTarget = null;		// ターゲット
    private GameObject DownTarget = null;		// ターゲット
    private string ClickFunctionName = string.Empty;		// 関数
    private string DownFunctionName = string.Empty;		// 関数
    public UISprite zIcon;						// zicon
    /// <summary>
    /// One badge per entry of the array passed to SetBoxType, matched by index; null elements are
    /// allowed and skipped.
    /// </summary>
    public UISprite[] boxIcons;                 // 宝箱のアイコン

    private UIPanel IconPanel;
    public UISprite SubIcon;
    public UISprite EnableUnionSprite;

    public GoeObjectRangeCheck RangeCheck;

    public UISprite TargetIcon;
    public UISprite TargetBg;
    public GoeTargetItemTweenEvent TargetIconTween;

    /// <summary>
    /// With StartInit false nothing is drawn at start, and the caller must call changeComit to show
    /// the image and level label.
    /// </summary>
    private void Start() {
        if (StartInit) {
            drawIcon();
        }
    }
    
    /// <summary>
    /// 初期化＆全空
    /// </summary>
    public void AllErase() {
        iconSprite.enabled = false;				// icons sprite
        iconTween.enabled = false;
        levelLabel.enabled = false;
        newTween.enabled = false;
        newSprite.enabled = false;
        maxSprite.enabled = false;				// icon max
        endSprite.enabled = false;				// icon end
        endTween.enabled = false;				// icon end
        maxTween.enabled = false;
        CheckIcon.enabled = false;
        // アイコンが入ってた枠上のアイコンを全無効
        PointIcon.enabled = false;
        PointTween.enabled = false;
        ExpIcon.enabled = false;
        ExpTween.enabled = false;
        ExpUpIcon.enabled = false;
        zIcon.enabled = false;
        // ちっちゃいアイコンを全て無効
        if (boxIcons.Length > 0) {
            for (int i = 0; i < boxIcons.Length; i++) {
                if (boxIcons[i] != null)
                    boxIcons[i].enabled = false;
            }
        }

        SelectFrame.enabled = false;
        SubIcon.enabled = false;

        // アイテム数表示用の各ラベルを無効
        itemNumDraw.enabled = false;
        itemNumSplash.enabled = false;
        itemNumHold.enabled = false;
        itemNumToUse.enabled = false;

        EnableUnionSprite.enabled = false;

        // The three target pieces are optional and are touched only when assigned.
        if (TargetIcon != null) {
            TargetIcon.enabled = false;
        }
        if (TargetBg != null) {
            TargetBg.enabled = false;
        }
        if (TargetIconTween != null) {
                    TargetIconTween.StopEvent();
                }   

        // Clearing targets and counts keeps a reused slot from forwarding taps or showing counts
        // left over from its previous item.
        ClickTarget = null;
        DownTarget = null;
        DisableUse = false;
        HaveNum = 0;
        UseNum = 0;
        ClickFunctionName = string.Empty;
        DownFunctionName = string.Empty;

        // Restores identity rotation, the 96x96 icon scale, the default label position and scale,
        // and the base tween scales; 1.2 for the new badge matches the static scale setImages
        // uses.
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        iconSprite.transform.localScale = DEF_ICON_SCALE;
        levelLabel.transform.localPosition = levelLabelPos;
        levelLabel.transform.localScale = LEVEL_LABEL_DEF_SCALE;
        levelLabelTicketEnabled = true;
        levelLabelPosTicket = LEVEL_LABEL_POS_TIECKT;
        iconTween.transform.localScale = Vector3.one;
        newTween.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        
    }

    /// <summary>
    /// 初期化 (no counts)
    /// </summary>
    public void Init(int id, bool anime, bool newicon, int level) {
        // Passing -1 for both counts with the count check on makes InitBase's "have > 0 && use >
        // -1" test fail, so no count labels appear, although HaveNum and UseNum are stored as -1.
        Init(id, anime, newicon, level, -1, -1, false);
    }
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int id, bool anime, bool newicon, int level, int have, int use,bool _point) {
        // Applies the count check and shows no exp or target marker; DropItemType.None makes
        // SetBoxType hide the first box badge.
        InitBase(id, anime, newicon, level, have, use, _point, true, false, false, NorvaLix.DropItemType.None);
    }
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int id, bool anime, bool newicon, int level, int have, int use,bool _point,bool have_use_num_check) {
        // The caller chooses whether the count labels are drawn without the have/use check.
        InitBase(id, anime, newicon, level, have, use, _point, have_use_num_check, false, false, NorvaLix.DropItemType.None);
    }
    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int id, bool anime, bool newicon, int level, int have, int use,bool _point,bool have_use_num_check, bool exp,bool targetItem) {
        InitBase(id, anime, newicon, level, have, use, _point, have_use_num_check, exp, targetItem, NorvaLix.DropItemType.None);
    }

    /// <summary>
    /// 初期化
    /// box_typeは装備してあるかどうかの仕様を流用
    /// </summary>
    public void Init(int id, bool anime, bool newicon, int level, int have, int use, bool _point, bool have_use_num_check, bool exp, bool targetItem,NorvaLix.DropItemType[] boxType) {
        // The array form lets one slot show several box badges, element i going to boxIcons[i].
        InitBase(id,anime,newicon,level,have,use,_point,have_use_num_check,exp,targetItem,boxType);
    }
    /// <summary>
    /// Wraps a single drop type in a one-element array, so box_type is never null on this path.
    /// </summary>
    public void InitBase(int id, bool anime, bool newicon, int level, int have, int use, bool _point,bool have_use_num_check,bool exp,bool targetItem,NorvaLix.DropItemType boxType) {
        NorvaLix.DropItemType[] tempArray = new NorvaLix.DropItemType[]{boxType};
        InitBase(id,anime,newicon,level,have,use,_point,have_use_num_check,exp,targetItem,tempArray);
    }
    /// <summary>
    /// InitBase does not call AllErase: point, exp, new, check and select markers, and count or
    /// target labels it does not reach, keep their state from earlier use unless the caller erases
    /// first.
    /// </summary>
    public void InitBase(int id, bool anime, bool newicon, int level, int have, int use, bool _point,bool have_use_num_check,bool exp,bool targetItem,NorvaLix.DropItemType[] box_type) {
        // いれる
        iconId = id;
        iconAnime = anime;
        dispNew = newicon;
        dispLevel = level;

        // tableからソート用id引っ張る
        if (id != 0) {
            // These lookups must run before SetMaxSprite and SetAttributeSprite below, which read
            // the cached Category rather than the table.
            GoeTableData tbl = GoeDataTableManager.Instance.GetTableData("itemdatas");
            SortID = tbl.GetIntFromId(iconId, "sort");
            Category = tbl.GetIntFromId(iconId, "category");
            Rank = tbl.GetIntFromId(iconId, "rank");
            ImageID = tbl.GetIntFromId(iconId,"icon");
        } else {
            SortID = 0;
            Category = 0;
            Rank = 0;
            ImageID = 0;
        }

        // MAX表示セット
        SetMaxSprite();
        // 属性ZIcon表示処理
        SetAttributeSprite();
        //付加パラメータ
        SetSubParam();

        // Point and exp markers are only ever switched on here; passing false leaves them as they
        // were.
        if (_point) {
            SetPointIcon();
        }
        if (exp) {
            SetExpIcon();
        }

        // Counts are stored even when no labels are drawn. With the check on, have 3 and use 0
        // draws labels, while have 0 or use -1 draws nothing.
        HaveNum = have;
        UseNum = use;
        if (have_use_num_check) {
            // 所持数がゼロを超えていて使用数が０以上のときのみ
            if (have > 0 && use > -1) {
                // 持ち数と使用数を初期化
                SetItemNum(have, use);
            }
        } else {
            SetItemNum(have,use);
        }

        // Shows or hides the target marker by comparing iconId with the ids kept in
        // GoeOptionSettings.
        if (targetItem) {
            setEnableTargetIcon();
        }

        if (box_type != null) {
            SetBoxType(box_type);
        }

        // アイコン表示
        iconSprite.enabled = true;
    }

    /// <summary>
    /// MAX表示セット
    /// </summary>
    public void SetMaxSprite() {
        // Both badges are hidden first, so a slot that is initialized again drops any badge left
        // from before.
        if (maxSprite != null) {
            maxSprite.enabled = false;
            endSprite.enabled = false;
            GoeInventoryInfo itemstatus = GoeUserStatusManager.Instance.GetItemInfo(iconId);
            // Requires an inventory record whose itemMaster field equals 1; items with no record
            // get no badge.
            if (itemstatus != null && itemstatus.itemMaster == 1) {
                int category = Category;
                // For categories that pass NonSaleCategoryCheck, a level at or above
                // MaxUpgradeLevel shows endSprite and any lower level shows maxSprite.
                if (GoeGenericFunction.Instance.NonSaleCategoryCheck(category)) {
                    int req_exp = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "expball_lv" + itemstatus.itemLevel.ToString());
                    //MAXレベルにに達しているならば条件を満たさなくても表示しちゃいます。
                    if (itemstatus.itemLevel >= GoeUpGradeScene.MaxUpgradeLevel)
                    {
                        endSprite.enabled = true;
                    } else {
                        maxSprite.enabled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 属性ZIcon表示処理
    /// </summary>
    private void SetAttributeSprite() {
        // When CheckOpenRank6 is false or zIcon is unassigned, the attribute icon keeps whatever
        // state it had.
        if (GoeGenericFunction.Instance.CheckOpenRank6() && zIcon != null) {
            zIcon.enabled = false;
            // Ids of 0 or below, and categories matching none of the branches, leave the icon
            // hidden.
            if (iconId > 0) {
                // カテゴリ取得
                int cataID = Category;
                // キャラクターが装備したとき表示するやつを表示OK
                if (GoeGenericFunction.Instance.WeaponCategoryCheck(cataID)) {
                    // NPCだったら
                    if (cataID <= GoeDynamicStatusManager.Instance.MaxOriginalNPCID) {
                        // For weapon categories the sprite name comes from GetCharaAttributeIcon,
                        // keyed by the category id.
                        zIcon.spriteName = GoeGenericFunction.Instance.GetCharaAttributeIcon(cataID);
                        zIcon.enabled = true;
                    } else {
                        zIcon.spriteName = GoeGenericFunction.Instance.GetCharaAttributeIcon(cataID);
                        zIcon.enabled = true;
                    }
                } else if (cataID == 0) {			//アクセサリーはキャラクターIDそのまま属性
                    // For category 0 the item id itself is the key passed to
                    // GetCharaAttributeIcon.
                    zIcon.spriteName = GoeGenericFunction.Instance.GetCharaAttributeIcon(iconId);
                    zIcon.enabled = true;
                } else if (GoeGenericFunction.Instance.SupporterCategoryCheck(cataID)) {			//サポーターの場合
                    GoeTableData supporter_data = GoeDataTableManager.Instance.GetTableData("supporter_data");
                    int supporterID = GoeDataTableManager.Instance.GetSupporterDataID(iconId);
                    // The supporter row and its "Attribute" column must both exist; otherwise the
                    // icon is hidden.
                    if (supporter_data.ContainsId(supporterID) && supporter_data.ContainsKey("Attribute")) {
                        // The supporter's Attribute value is used as an index into the zIcon name
                        // array of GoeDynamicStatusManager.
                        zIcon.spriteName = GoeDynamicStatusManager.Instance.zIcon[supporter_data.GetIntFromId(supporterID, "Attribute")];
                        zIcon.enabled = true;
                    } else {
                        zIcon.enabled = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 宝箱の種類をセットする
    /// </summary>
    /// <param name="box_type"></param>
    public void SetBoxType(NorvaLix.DropItemType[] box_type) {
        // Hides every badge, then walks box_type in order. For example, [WoodBox, None] shows
        // "ic_treasurebox01" on boxIcons[0] and hides boxIcons[1]. box_type must not be longer
        // than boxIcons, because num indexes boxIcons directly.
        if (boxIcons.Length > 0) {
            for (int i = 0; i < boxIcons.Length; i++) {
                if (boxIcons[i] != null)
                    boxIcons[i].enabled = false;
            }
            int num = 0;
            foreach (NorvaLix.DropItemType type in box_type) {
                
                // 設定する名前
                string searchName = GetItemTypeToName(type);
                // nullならば飛ばし
                if (boxIcons[num] != null) {
                    // A type with no entry in GetItemTypeToName is hidden, the same as None.
                    if (type == NorvaLix.DropItemType.None || searchName == string.Empty) {
                        boxIcons[num].enabled = false;
                    } else {				
                        boxIcons[num].enabled = true;
                        boxIcons[num].spriteName = searchName;
                    }
                }
                num++;
            }
        }
    }

    /// <summary>
    /// 宝箱にしたいのがあったらここに足す
    /// </summary>
    /// <param name="box_type"></param>
    /// <returns></returns>
    private string GetItemTypeToName(NorvaLix.DropItemType box_type) {
        // Maps a drop type to an atlas sprite name; None and any unlisted type return an empty
        // string.
        string ret = string.Empty;
        switch (box_type) {
            case NorvaLix.DropItemType.WoodBox:
                ret = "ic_treasurebox01";
                break;
            case NorvaLix.DropItemType.SilverBox:
                ret = "ic_treasurebox02";
                break;
            case NorvaLix.DropItemType.GoldBox:
                ret = "ic_treasurebox03";
                break;
            case NorvaLix.DropItemType.JewelBox:
                ret = "ic_treasurebox05";
                break;
            case NorvaLix.DropItemType.RagBag:
                ret = "ic_treasurebox06";
                break;
            case NorvaLix.DropItemType.PlatinumBox:
                ret = "ic_treasurebox07";
                break;
        }
        return ret;
    }
    
    /// <summary>
    /// 装備付加パラメータ表示処理
    /// </summary>
    private void SetSubParam() {
        // Lets the shared helper choose and show the sub-parameter sprite at a scale factor of 1.
        GoeGenericFunction.Instance.UpdateDressSubParamIcon(iconId, SubIcon, 1f);
    }
    /// <summary>
    /// 付加パラメータのアイコンサイズを変更する(サイズの乗算)
    /// 入れた値でそのままでたり、逆になったり
    /// </summary>
    /// <param name="_scale"></param>
    public void SetSubParamScale(float _scale) {
        // Multiplies the current scale, so calls compound: 0.5 twice gives one quarter. AllErase
        // does not reset this scale.
        SubIcon.transform.localScale *= _scale;
    }
    /// <summary>
    /// 付加パラメータのアイコン位置を相対位置から変更する
    /// </summary>
    /// <param name="_pos"></param>
    public void SetSubParamPosition(Vector3 _pos) {
        // Replaces the local position outright rather than offsetting it.
        SubIcon.transform.localPosition = _pos;
    }

    /// <summary>
    /// Point付加
    /// </summary>
    public void SetPointIcon() {
        // AllErase is the only method in this class that switches the point marker off again, and
        // the same holds for the exp and exp-up markers.
        PointIcon.enabled = true;			// icon Point
        PointTween.enabled = true;			// icon Point tween
    }
    /// <summary>
    /// Exp付加
    /// </summary>
    private void SetExpIcon() {
        ExpIcon.enabled = true;			// icon Exp
        ExpTween.enabled = true;			// icon Exp tween
    }
    /// <summary>
    /// ExpUp付加
    /// </summary>
    public void SetExpUpIcon() {
        ExpUpIcon.enabled = true;			// icon Exp Up
    }

    
    /// <summary>
    /// 持ち数に応じて表示設定を行なう
    /// </summary>
    /// <param name="have"></param>
    /// <param name="use"></param>
    private void SetItemNum(int have, int use) {
        // have/use両方表示
        if (!DisableUse) {
            // Shows the "have / use" layout and hides the single "×have" label.
            itemNumHold.enabled = true;
            itemNumToUse.enabled = true;
            itemNumSplash.enabled = true;

            itemNumDraw.enabled = false;
        } else {
            // 持ち数だけを表示
            itemNumHold.enabled = false;
            itemNumToUse.enabled = false;
            itemNumSplash.enabled = false;

            
            itemNumDraw.enabled = true;
        }
        // 持ち数を表示(×　表示基本化)
        itemNumDraw.text = "×" + have.ToString();
        // 持ち数を表示(have / use表記)
        itemNumHold.text = have.ToString();
        itemNumToUse.text = use.ToString();

    }

    // comit変更
    public void changeComit(bool isAnimation) {
        // Zeroing ImageID makes setImages resolve the image from the table again, so a changed
        // iconId is picked up.
        ImageID = 0;
        setImages(isAnimation);
    }

    /// <summary>
    /// new表示
    /// </summary>
    public void DrawNew() {
        // Shows the badge without animation. Because Init with newicon true already sets dispNew,
        // this call and ShowNew then do nothing, and the badge comes from setImages instead.
        if (dispNew) return;		// すでに表示中はしない
        dispNew = true;
        newTween.enabled = false;
        newSprite.enabled = true;
    }
    /// <summary>
    /// new消去
    /// </summary>
    public void EraseNew() {
        if (!dispNew) return;		// すでに消去中はしない
        dispNew = false;
        newSprite.enabled = false;
    }
    /// <summary>
    /// new表示＋Tween
    /// </summary>
    public void ShowNew() {
        if (dispNew) return;		// すでに表示中はしない
        dispNew = true;
        // Starts the new tween from an almost-zero scale so the badge animates in.
        newTween.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        newTween.enabled = true;
        newSprite.enabled = true;
    }

    /// <summary>
    /// MAXとnew同時表示＋Tween
    /// </summary>
    public void ShowMAX() {
        if (dispNew) return;		// すでに表示中はしない
        dispNew = true;
        newTween.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        newTween.enabled = true;
        // At or above MaxUpgradeLevel the end badge takes the place of the new badge.
        if (dispLevel >= GoeUpGradeScene.MaxUpgradeLevel) {
            newSprite.enabled = false;		// new非表示
            endSprite.enabled = true;		// max表示
        } else {
            newSprite.enabled = true;		// newのみ表示
            endSprite.enabled = false;		// max非表示
        }
    }
    /// <summary>
    /// アイコン描画
    /// </summary>
    private void drawIcon() {
        // In edit mode nothing is drawn, so the table and icon managers are not queried.
        if (Application.isPlaying) {
            setImages(true);
        }
    }

    /// <summary>
    /// アイコン表示
    /// </summary>
    /// <param name="isAnimation"></param>
    private void setImages(bool isAnimation) {
        // Resolves the image id: the cached ImageID, else the "icon" column, else iconId itself.
        // For example, an item whose icon column is 0 is drawn with its own id.
        if (ImageID == 0) {
            if (iconId > 0) {
                ImageID = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "icon");
            }
            if (ImageID == 0) {
                ImageID = iconId;
            }
        }

        // アイコン指定
        if (iconSprite) {
            iconSprite.enabled = true;
            GoeIconManager2.Instance.ApplyIcon(iconSprite, ImageID);
        }
        
        // アイコンがアニメの場合
        if (isAnimation && iconAnime){
            iconTween.enabled = true;
        }


        // Reads the category from the table, not from the cached Category, so this also works for
        // an iconId set without InitBase.
        int cataId = 0;
        if (iconId > 0) {
            cataId = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "category");
        }
        // The position is reset on every call so that the clearance branch's position does not
        // carry over to other categories.
        levelLabel.transform.localPosition = levelLabelPos;
        // For these category values the label shows "×" plus the "clearance" column at
        // levelLabelPosTicket, and its visibility follows levelLabelTicketEnabled.
        if (cataId == 94 || cataId == 95  || cataId == 91 || cataId == 249 ) {
            levelLabel.enabled = levelLabelTicketEnabled;
            levelLabel.text = "×" + GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", iconId, "clearance");
            levelLabel.transform.localPosition = levelLabelPosTicket;
        } else if (cataId == 96) {
            levelLabel.text = string.Empty;
            if (levelLabel.enabled) {
                levelLabel.enabled = false;
            }
        } else if (dispLevel > 0) {
            levelLabel.enabled = true;
            levelLabel.text = "+" + dispLevel;
        } else {
            levelLabel.text = string.Empty;
            if (levelLabel.enabled) {
                levelLabel.enabled = false;
            }
        }
        // Same rule as ShowMAX: the end badge at or above MaxUpgradeLevel, otherwise the new
        // badge.
        if (dispNew) {
            
            if (dispLevel >= GoeUpGradeScene.MaxUpgradeLevel) {
                
                if (endSprite != null) {
                    endSprite.enabled = true;		// max表示
                }
                
                if (newSprite != null) {
                    newSprite.enabled = false;		// new非表示
                }
            } else {
                if (endSprite != null) {
                    endSprite.enabled = false;		// max非表示
                }
                
                if (newSprite != null) {
                    newSprite.enabled = true;		// newのみ表示
                }
            }
            // When animated, the badge is shrunk and its tween starts 0.5 s later through
            // delayNew; otherwise the tween is stopped at the resting scale of 1.2.
            if (isAnimation && iconAnime) {
                newTween.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                StartCoroutine(delayNew(0.5f));
            } else {
                newTween.enabled = false;
                newTween.transform.localScale = new Vector3(1.2f, 1.2f, 1);
            }
        } else if (newSprite.enabled) {
            newSprite.enabled = false;
        }

    }
    /// <summary>
    /// 時間差でnew入れるよ
    /// </summary>
    /// <param name="time">時間差対象</param>
    /// <returns></returns>
    IEnumerator delayNew(float time) {
        // Unity stops this coroutine if the GameObject is deactivated during the wait, and the
        // tween then stays off.
        yield return new WaitForSeconds(time);
        newTween.enabled = true;
    }
    /// <summary>
    /// クリックした時に送るターゲットの設定
    /// </summary>
    public void SetIconClick(GameObject _target, string _function) {
        // Replaces any earlier registration; AllErase clears it.
        ClickTarget = _target;
        ClickFunctionName = _function;
    }
    /// <summary>
    /// クリックした時に送るターゲットの設定
    /// </summary>
    public void SetIconDown(GameObject _target, string _function) {
        DownTarget = _target;
        DownFunctionName = _function;
    }
    

    
    /// <summary>
    /// Tapを送る
    /// </summary>
    /// <param name="_target"></param>
    /// <param name="_function"></param>
    void Send(GameObject _target, string _function) {
        // Does nothing without a method name or target; DontRequireReceiver avoids an error when
        // the target has no such method, and this icon's GameObject is passed so the receiver can
        // tell which slot was hit.
        if (string.IsNullOrEmpty(_function)) return;
        if (_target == null) return;

        _target.SendMessage(_function, gameObject, SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// アイコンタップされた
    /// </summary>
    public void TapIcon() {
        if (ClickTarget != null) {
            Send(ClickTarget, ClickFunctionName);
        }
    }
    /// <summary>
    /// アイコンを押した
    /// </summary>
    public void SceneDown() {
        if (DownTarget != null) {
            Send(DownTarget, DownFunctionName);
        }
    }


    /// <summary>
    /// 持っている数を変更
    /// </summary>
    /// <param name="num"></param>
    public void SetHaveNum(int num) {
        // Redraws with the stored use count and skips InitBase's have > 0 check, so labels appear
        // even for 0.
        HaveNum = num;
        SetItemNum(HaveNum, UseNum);
    }
    /// <summary>
    /// 持っている数を返す
    /// </summary>
    public int GetHaveNum() {
        return HaveNum;
    }
    /// <summary>
    /// 使用中のアイテムの数を返す
    /// </summary>
    /// <returns></returns>
    public int GetUseNum() {
        return UseNum;
    }
    /// <summary>
    /// アイテムの使用数を変更する
    /// </summary>
    /// <param name="num"></param>
    public void SetUseNum(int num) {
        UseNum = num;
        SetItemNum(HaveNum, UseNum);
    }
    /// <summary>
    /// チェックアイコンを表示したりしなかったり
    /// </summary>
    /// <param name="_check"></param>
    public void CheckIconSet(bool _check) {
        CheckIcon.enabled = _check;
        // isEquip follows the check icon's visibility.
        isEquip = _check;
    }
    /// <summary>
    /// 選択中スプライトを表示したりしなかったり
    /// </summary>
    /// <param name="_check"></param>
    public void SelectIconSet(bool _check) {
        SelectFrame.enabled = _check;
        isEquip = _check;
    }
    /// <summary>
    /// 装備のランクを教えるよ
    /// </summary>
    /// <returns></returns>
    public int GetRank() {
        // These getters return the values cached by the last InitBase, or 0 for an empty id.
        return Rank;
    }
    /// <summary>
    /// 装備したアイテムのソート用プライオリティを教えるよ
    /// </summary>
    /// <returns></returns>
    public int GetSortID() {
        return SortID;
    }
    /// <summary>
    /// 装備したアイテムのカテゴリーを教えるよ
    /// </summary>
    /// <returns></returns>
    public int GetCategory() {
        return Category;
    }

    /// <summary>
    /// maxスプライトを消す
    /// </summary>
    public void DisableMaxSprite() {
        // Hides both badges but leaves their tweens running.
        maxSprite.enabled = false;
        endSprite.enabled = false;
    }
    /// <summary>
    /// 属性アイコンを消す
    /// </summary>
    public void DisableZIcon() {
        zIcon.enabled = false;
    }
    /// <summary>
    /// have/use両方は使わず、have数のみ使う場合に一言欲しい。
    /// </summary>
    /// <param name="_disable"></param>
    public void SetDisableUse(bool _disable) {
        // Redraws at once from the stored counts, so it works before or after the counts are set;
        // AllErase turns it back off.
        DisableUse = _disable;
        // 持ち数と使用数を初期化
        SetItemNum(HaveNum, UseNum);
    }
    /// <summary>
    /// 持数テキストの表示を切り替える
    /// </summary>
    public void SetEnableHave(bool _enable) {
        // Touches only the "×have" label, so while DisableUse is off it can show next to the
        // have/use labels.
        if (itemNumDraw != null) {
            itemNumDraw.enabled = _enable;
        }
    }
    /// <summary>
    /// Icon内のUILabelを全て表示不可にする
    /// </summary>
    public void SetDisableAllText() {
        // The stored counts remain, and the next SetHaveNum, SetUseNum or SetDisableUse turns
        // labels back on.
        itemNumHold.enabled = false;
        itemNumToUse.enabled = false;
        itemNumSplash.enabled = false;
        itemNumDraw.enabled = false;
    }
    /// <summary>
    /// SpriteのColor変更変数
    /// </summary>
    /// <param name="col"></param>
    public void SetColor(Color col) {
        // Only the icon, sub-parameter and attribute sprites are tinted; the badges keep their
        // colors.
        iconSprite.color = col;
        SubIcon.color = col;
        zIcon.color = col;
    }
    
    /// <summary>
    /// 表示を消す。UIPanel対応用
    /// </summary>
    public void DisablediconSprite() {
        // Hides only the main image; badges and labels stay as they are.
        iconSprite.enabled = false;
    }
    /// <summary>
    /// maxスプライトの表示中はTweenアクション
    /// </summary>
    public void EnabledMaxTween() {
        // Starts tweens only for badges that are visible, so call it after SetMaxSprite or
        // ShowMAX.
        if (maxSprite.enabled) {
            maxTween.enabled = true;
        }
        if (endSprite.enabled) {
            endTween.enabled = true;
        }
    }
    /// <summary>
    /// Tweenアクション停止dayo~
    /// </summary>
    public void DisabledMaxTween() {
        maxTween.enabled = false;
        endTween.enabled = false;
    }
    /// <summary>
    /// レベルテキストのローカルポジションを初期化
    /// </summary>
    public void InitLevelLabelPosition() {
        // Restores the default positions and scale but leaves levelLabelTicketEnabled unchanged.
        levelLabelPos = new Vector3(47f, 10f, -40f);
        levelLabelPosTicket = LEVEL_LABEL_POS_TIECKT;
        levelLabel.transform.localScale = LEVEL_LABEL_DEF_SCALE;
        levelLabel.transform.localPosition = levelLabelPos;
    }

    /// <summary>
    /// アビリティが付与可能か
    /// </summary>
    /// <param name="enable"></param>
    public void setEnableUnion(bool enable) {
        EnableUnionSprite.enabled = enable;
    }

    public void setEnableTargetIcon() {
        // The marker shows when the id matches either the target item id or the target mixed
        // recipe id; each piece is optional.
        if (iconId == GoeOptionSettings.Instance.GetTargetItemId() || iconId == GoeOptionSettings.Instance.GetTargetMixedRecipeId()) {
            if (TargetIcon != null) TargetIcon.enabled = true;
            if (TargetBg != null) TargetBg.enabled = true;
        } else {
            if (TargetIcon != null) TargetIcon.enabled = false;
            if (TargetBg != null) TargetBg.enabled = false;
        }
    }
}
