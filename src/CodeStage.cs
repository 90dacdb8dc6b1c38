/*
 * Unity UI components for several menu scenes, a recipe list row and tab, and a restart loader.
 * The scene classes derive from BriterenSceneBase, which supplies SceneInit/SceneRelease and
 * helpers that place the window and start the shared background tweens on GoeSceneManager. Each
 * scene raises the protected SceneMove flag while a transition or fade runs and checks it to
 * ignore input meanwhile. The "other" scene creates its sub-screens from prefabs on first use,
 * keeps them in a dictionary keyed by type, and slides them in and out with a lock that a delayed
 * Invoke releases. The shop scene polls the ticket count every few seconds and keeps one display
 * set per screen orientation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills one recipe list row from a GoeRecipeItemClass: name, category, acquisition spot, a pooled
/// icon and an optional event effect. SetMenu overwrites iconObject without recycling the icon
/// already there, so RecycleItemIcon should run before a row is filled again.
/// </summary>
public class BriterenRecipeListMenu : MonoBehaviour
{
    /// <summary>
    /// Text table IDs read through GoeDataTableManager.GetText; NonItemTextID replaces the item
    /// name when the recipe is not owned.
    /// </summary>
    private const int NonItemTextID = 4000217;
    private const int WeaponTextID = 4000218;
	private const int AccseTextID = 2200097;
    private const int DressTextID = 2200098;
    private const int GoodsTextID = 2200101;
    private const int OtherTextID = 2002006;

    [SerializeField]
    UILabel labelItemName;
    [SerializeField]
    UILabel labelCategory;
    [SerializeField]
    UILabel labelSpot;
    [SerializeField]
    GoeCostOffPopUp CostOffPopUp;
    [SerializeField]
    Transform iconRoot;

    public UIButtonMessage ButtonMessage;

    //------------------------
    [HideInInspector]
    public GoeRecipeItemClass RecipeItemClass;
    /// <summary>
    /// Icon taken from GoeIconPoolManager by SetMenu and kept so RecycleItemIcon can hand it back;
    /// null when none is held.
    /// </summary>
    GameObject iconObject;

    //------------------------
    public void SetMenu(GoeRecipeItemClass _class)
    {
        //--------- データセット
        RecipeItemClass = _class;

        //---- アイテム名
        if (RecipeItemClass.Have == true)
        {
            // Only an owned recipe shows the real item name; otherwise the fixed NonItemTextID
            // text is shown instead.
            labelItemName.text = GoeDataTableManager.Instance.GetItemNameFromID(RecipeItemClass.itemId);
        }
        else
        {
            labelItemName.text = GoeDataTableManager.Instance.GetText(NonItemTextID);
        }
        //---- カテゴリ
          switch (RecipeItemClass.Category)
        {
            // Category 1 adds the item's own ItemCategory to a base ID through
            // GetWeaponCategoryTextID; 2 to 4 use fixed IDs, and 5 and any other value share
            // OtherTextID.
            case 1: labelCategory.text = GoeDataTableManager.Instance.GetText(GetWeaponCategoryTextID(RecipeItemClass.ItemCategory));
                break;
            case 2: labelCategory.text = GoeDataTableManager.Instance.GetText(AccseTextID);
                break;
            case 3: labelCategory.text = GoeDataTableManager.Instance.GetText(DressTextID);
                break;
            case 4: labelCategory.text = GoeDataTableManager.Instance.GetText(GoodsTextID);
                break;
            case 5: labelCategory.text = GoeDataTableManager.Instance.GetText(OtherTextID);
                break;
            default: labelCategory.text = GoeDataTableManager.Instance.GetText(OtherTextID);
                break;
        }
        //---- 入手箇所
        GoeTableData ItemData_Table = GoeDataTableManager.Instance.GetTableData("mixed_itemdatas");
        GoeTableData ItemUnion_Table = GoeDataTableManager.Instance.GetTableData("mst_item_unions");

        // When the item is absent from the item data table the spot label is cleared explicitly,
        // so text from an earlier fill of this row does not remain.
        if (ItemData_Table.ContainsId(RecipeItemClass.itemId) == false)
        {
            labelSpot.text = string.Empty;
        }
        else
        {
            // Only the first route column, route_info_text_id0, is read.
            int TextID = ItemData_Table.GetIntFromId(RecipeItemClass.itemId, "route_info_text_id0");

            string Text = GoeDataTableManager.Instance.GetText(TextID);
            // Every "・" is removed, not just the first.
            Text = Text.Replace("・", string.Empty);

            //(を見つけたら改行を挿入
            int Index = Text.IndexOf("（");
            // Only the first full-width "（" gets a line break before it; for example "A（B）"
            // becomes "A", a newline, then "（B）". A text without it is left on one line.
            if (Index != -1)
            {
                Text = Text.Insert(Index, System.Environment.NewLine);
            }
            labelSpot.text = Text;
        }

        //---- アイテムアイコン
        if (RecipeItemClass.Have == true)
        {
            // An owned recipe gets the icon of its item; an unowned one asks the pool for ID 0
            // instead, with all other arguments the same.
            iconObject = GoeIconPoolManager.Instance.CreateItemIcon(RecipeItemClass.itemId, false, false, 0, -1, -1, false, iconRoot);
        }
        else
        {
            iconObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, iconRoot);
        }

        // The pooled icon is placed under iconRoot, so its local position and scale are reset to
        // sit at the root's origin at unit size.
        iconObject.transform.localPosition = Vector3.zero;
        iconObject.transform.localScale = Vector3.one;
        GoeItemIcon IconScr = iconObject.GetComponent<GoeItemIcon>();
        // The icon's collider and range check are turned off, so the icon does not react to taps
        // itself.
        IconScr.bCollider.enabled = false;
        IconScr.RangeCheck.isCheck = false;

        //------ コストオフ獲得できるかどうかの表示
        CostOffPopUp.ErasePercent();

        //---- イベント(エフェクトの有無)
        if (GoeDynamicStatusManager.Instance.RecipeDropUpPatch || GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch)
        {
            // Both stay 0 when the matching patch is off, the item is missing from the table or
            // the column is missing; the effect is shown only if at least one ends up nonzero.
            int DropUp = 0;
            int ProUp = 0;

            //-- 施工強化イベント
            if (GoeDynamicStatusManager.Instance.ItemMixedGreatSuccessPatch)
            {
                if (ItemUnion_Table.ContainsId(RecipeItemClass.itemId))
                {
                    // The "pro_up" key is checked on the table before it is read for this item.
                    if (ItemUnion_Table.ContainsKey("pro_up"))
                    {
                        ProUp = ItemUnion_Table.GetIntFromId(RecipeItemClass.itemId, "pro_up");
                    }
                }
            }
            //-- 成功率イベント
            if (GoeDynamicStatusManager.Instance.RecipeDropUpPatch)
            {
                if (ItemData_Table.ContainsId(RecipeItemClass.itemId))
                {
                    // Same guard as for pro_up, against the item data table.
                    if (ItemData_Table.ContainsKey("drop_up"))
                    {
                        DropUp = ItemData_Table.GetIntFromId(RecipeItemClass.itemId, "drop_up");
                    }
                }
            }

            //-- エフェクト表示
            if (DropUp != 0 || ProUp != 0)
            {
                // Runs when either value is nonzero, so DropUp 0 with ProUp 10 still shows the
                // effect.
                CostOffPopUp.SetRecipeEvent(DropUp, ProUp, true, false);
            }
        }
    }

    //------------------------
    public void SetRecipePerLable(bool _type)
    {
        // Passes the flag straight to the cost-off popup.
        CostOffPopUp.SetRecipePerLable(_type);
    }

    //------ 武器種別のTextIDを返す
    private int GetWeaponCategoryTextID(int _category)
    {
		// The text ID is the base ID plus the category number, so category 3 reads the third ID
		// after the base; the text table needs consecutive entries for each category.
		int _id =  GoeGenericFunction.CategoryTextID + _category;
        return _id;
    }

    //---------
    public void RecycleItemIcon()
    {
        // After recycling the field is nulled, so a second call does nothing.
        if (iconObject != null)
        {
            GoeIconPoolManager.Instance.RecycleItemIcon(iconObject);
            iconObject = null;
        }
    }
}

/// <summary>
/// One tab of the recipe list. SetEnable shows the selected sprite at the taller height and turns
/// the collider off, so the selected tab cannot be tapped again; SetDisable does the reverse. A tap
/// reports tabID to the parent list.
/// </summary>
public class BriterenRecipeListTab : MonoBehaviour
{
    /// <summary>
    /// Sprite names used for the selected and unselected state.
    /// </summary>
    private const string SPRITE_ENABLE = "bt_if_tab_b";
    private const string SPRITE_DISABLE = "bt_if_tab_a";

    /// <summary>
    /// Y scale of the background sprite for the selected (54) and unselected (48) state.
    /// </summary>
    private const float SCALE_ENABLE = 54.0f;
    private const float SCALE_DISABLE = 48.0f;

    /// <summary>
    /// Value passed to parent.TapTab when this tab is tapped.
    /// </summary>
    public int tabID;
    public bool tabEnable;

    public GoeRecipeList parent;

    [SerializeField]
    UISprite spriteBG;
    [SerializeField]
    BoxCollider buttonColider;

    //-----------------------
    // タブを有効化
    public void SetEnable()
    {
        spriteBG.spriteName = SPRITE_ENABLE;
        Vector3 Scale = spriteBG.transform.localScale;
        // Only the height changes; the x and z scale are kept as they were.
        Scale.y = SCALE_ENABLE;
        spriteBG.transform.localScale = Scale;
        // The selected tab takes no taps.
        buttonColider.enabled = false;
    }

    //-----------------------
    // タブを無効化
    public void SetDisable()
    {
        spriteBG.spriteName = SPRITE_DISABLE;
        Vector3 Scale = spriteBG.transform.localScale;
        Scale.y = SCALE_DISABLE;
        spriteBG.transform.localScale = Scale;
        // An unselected tab can be tapped to select it.
        buttonColider.enabled = true;
    }

    /// <summary>
    /// Sets the collider alone, leaving sprite and height untouched, so its state can differ from
    /// what SetEnable or SetDisable left.
    /// </summary>
    public void SetColliderEnabled(bool _state)
    {
        buttonColider.enabled = _state;
    }

    //-----------------------
    public void TapButton()
    {
        // parent has to be assigned, since it is called without a null check.
        parent.TapTab(tabID);
    }
}

/// <summary>
/// Friend scene with a top menu and two sub-scenes. The Back methods turn the top menu colliders on
/// again, set SceneType back to TOP, run BaseTween backwards and then erase the sub-scene after a
/// fixed delay.
/// </summary>
public class BriterenFriendMainScene : BriterenSceneBase
{
    public TweenPosition BaseTween;

    public BriterenProfileScene Profile;
    public GoeFriendList FrinedList;

    /// <summary>
    /// Tracks which view is shown; the Back methods set it to TOP.
    /// </summary>
    private SCENETYPE SceneType;

    public UIPanel TopMenuPanel;
    public BoxCollider[] TopMenuCollider;
    public GameObject FriendPrefab;
    public GameObject ProfilePrefab;

    private bool InitProfile = true;
    private bool InitFrinedList = true;



    public override void SceneInit()
    {
        // Plays the scene's entry effect, then hides the wait circle.
        StartAddSceneInEffect();

        GoePopUpManager.Instance.DrawWaitCircle(false);
    }

    public override void SceneRelease()
    {
        // Only reports to the scene manager that release is done.
        GoeSceneManager.Instance.FinSceneRelease();
    }

    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
    }


    public void TapFrienButton()
    {
    }

    public void TapProfileButton()
    {
    }

    public void TapBackButton()
    {
        // Back from the top level removes the whole scene through the manager.
        GoeSceneManager.Instance.RemoveScene();
    }

    public void BackFriendScene()
    {
        UpdateTopMenuButton(true);
        SceneType = SCENETYPE.TOP;

        // Play(false) runs the tween backwards; the sub-scene is erased only after the delay,
        // while it slides out. The 0.51 s is fixed and not read from BaseTween, so it has to match
        // the tween's length if that changes.
        BaseTween.Play(false);
        // Invoke finds the method by its name string, so renaming WaitEraseFriend stops the erase
        // with no compile error.
        Invoke("WaitEraseFriend", 0.51f);
    }

    public void BackProfileScene()
    {
        UpdateTopMenuButton(true);
        SceneType = SCENETYPE.TOP;

        BaseTween.Play(false);
        // Same order as BackFriendScene, ending with the profile sub-scene.
        Invoke("WaitEraseProfile", 0.51f);
    }


    private void WaitEraseFriend()
    {
        FrinedList.EraseScene();
    }

    private void WaitEraseProfile()
    {
        Profile.EraseScene();
    }

    private void UpdateTopMenuButton(bool _state)
    {
        // Sets every collider in the array to the same state.
        for (int i = 0; i < TopMenuCollider.Length; i++)
        {
            TopMenuCollider[i].enabled = _state;
        }
    }


    private enum SCENETYPE
    {
        TOP = 0,
        FRIENDLIST,
        PROFILE,
    }
}

/// <summary>
/// Scene holding a stack of "other" sub-screens. Show creates a screen from its prefab on first use
/// and stores it in dicOtherBase; Forward and Reverse slide two screens, move the selected flag,
/// animate the back button title and lock further transitions until EndTweenPerform runs.
/// </summary>
public class BriterenOtherMainScene : BriterenSceneBase
{
    /// <summary>
    /// Inspector row linking a screen type to its prefab and back button title text ID; the lookups
    /// return the first row whose type matches.
    /// </summary>
    [Serializable]
    public class OtherEntry
    {
        public GoeOtherBase.OTHER_TYPE otherType;
        public GoeOtherBase otherPrefabObject;
        public int otherTitleId;
    }
    public OtherEntry[] otherEntryArray;

    public GameObject sceneBase;

    public GoeBackButton backButton;
    public BoxCollider backButtonCollider;

    public float duration;

    public Vector3 tweenInFrom;
    public Vector3 tweenInTo;
    public Vector3 tweenOutFrom;
    public Vector3 tweenOutTo;

    /// <summary>
    /// Screens created so far, by type; filled by CreateOtherObject and emptied by ClearOtherBase.
    /// </summary>
    Dictionary<GoeOtherBase.OTHER_TYPE, GoeOtherBase> dicOtherBase = new Dictionary<GoeOtherBase.OTHER_TYPE, GoeOtherBase>();

    /// <summary>
    /// Transition lock: set by Forward and Reverse, cleared by EndTweenPerform; while it is true
    /// both return at once.
    /// </summary>
    private bool PlayPerformFlag = false;
    public bool PlayPerform
    {
        get { return PlayPerformFlag; }
        set { PlayPerformFlag = value; }
    }


    /// <summary>
    /// The screen currently shown; TapBackButton sends the tap to it.
    /// </summary>
    private GoeOtherBase.OTHER_TYPE ProcessOtherTypeFlag;
    public GoeOtherBase.OTHER_TYPE ProcessOtherType
    {
        get { return ProcessOtherTypeFlag; }
        set { ProcessOtherTypeFlag = value; }
    }

    public GoeHelpButton HelpButton;

    //-------------------------
    void Start()
    {
        // Starts at the top screen.
        ProcessOtherType = GoeOtherBase.OTHER_TYPE.OT_TOP;
    }

    //-------------------------
    public override void SceneInit()
    {
        //--- シーン遷移中フラグを有効
        SceneMove = true;

        //--- TOP画面の表示
        Show(GoeOtherBase.OTHER_TYPE.OT_TOP);
        // otherEntryArray must have an OT_TOP row; otherwise Show creates nothing and this
        // dictionary lookup throws KeyNotFoundException.
        SelectOtherBase(GoeOtherBase.OTHER_TYPE.OT_TOP, GoeOtherBase.OTHER_SELECT_TYPE.OST_SELECT);

        //--- 戻るボタンのタイトル更新
        ChangeTitleId(GoeOtherBase.OTHER_TYPE.OT_TOP);

        //--- シーンの演出を開始
        StartCoroutine(StartDrawScene());
    }

    //-------------------------
    public override void SceneRelease()
    {
        ClearOtherBase();

        GoeSceneManager.Instance.FinSceneRelease();
    }

    //------ シーンの回転
    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        //--- 生成されたOtherBaseに対して回転を適用
        foreach (GoeOtherBase elem in dicOtherBase.Values)
        {
            // Only active screens get the new layout and a parameter reset; inactive ones are
            // skipped.
            if (elem.gameObject.active == true)
            {
                elem.LayoutSetting(screenAspect);
                elem.LayoutParameterReset();
            }
        }
    }

    //-------------------------
    public IEnumerator StartDrawScene()
    {
        // Places the window, waits briefly, then fades in, and clears SceneMove only after the
        // full fade time has passed.
        DrawAddScene();
        yield return new WaitForSeconds(0.01f);

        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);

        //--- シーン遷移中フラグを解除
        SceneMove = false;
    }

    //-------------
    public bool GetSceneMove()
    {
        // Gives the sub-screens read access to the protected SceneMove flag.
        return SceneMove;
    }

    //-------------------------

    public void ClearOtherBase()
    {
        dicOtherBase.Clear();
    }

    public void AllRecycleItemIcon()
    {
        // Only the list screen is asked to recycle icons, and only if it was created.
        if (IsOtherBase(GoeOtherBase.OTHER_TYPE.OT_LIST) == true)
        {
            GoeOtherBase OtherBaseScr = GetOtherBase(GoeOtherBase.OTHER_TYPE.OT_LIST);
            OtherBaseScr.AllRecycleItemIcon();
        }
    }

    public void Show(GoeOtherBase.OTHER_TYPE otherType)
    {
        // Lazy creation: a type is instantiated on its first Show. If creation fails,
        // ShowOtherBase throws on the missing key.
        if (IsOtherBase(otherType) == false)
        {
            CreateOtherObject(otherType);
        }
        ShowOtherBase(otherType);
    }

    public void Hide(GoeOtherBase.OTHER_TYPE otherType)
    {
        // Hiding a type that was never created does nothing.
        if (IsOtherBase(otherType) == false)
        {
            return;
        }
        HideOtherBase(otherType);
    }

    private void ShowOtherBase(GoeOtherBase.OTHER_TYPE otherType)
    {
        GoeOtherBase OtherBaseScr = GetOtherBase(otherType);
        OtherBaseScr.Show();
    }

    private void HideOtherBase(GoeOtherBase.OTHER_TYPE otherType)
    {
        GoeOtherBase OtherBaseScr = GetOtherBase(otherType);
        OtherBaseScr.Hide();
    }

    private bool IsOtherBase(GoeOtherBase.OTHER_TYPE otherType)
    {
        return dicOtherBase.ContainsKey(otherType);
    }

    private GoeOtherBase GetOtherBase(GoeOtherBase.OTHER_TYPE otherType)
    {
        // The indexer throws when the type is absent, so callers check IsOtherBase or call Show
        // first.
        return dicOtherBase[otherType];
    }

    private void CreateOtherObject(GoeOtherBase.OTHER_TYPE otherType)
    {
        GoeOtherBase prefabObject = GetEntryOtherObject(otherType);
        // A type with no inspector row creates nothing.
        if (prefabObject == null)
        {
            return;
        }

        GoeOtherBase OtherBaseScr = Instantiate(prefabObject);
        if (OtherBaseScr == null)
        {
            return;
        }

        // The instance goes under sceneBase with its local position, rotation and scale reset, so
        // it starts at the scene origin.
        OtherBaseScr.transform.parent = sceneBase.transform;
        OtherBaseScr.transform.localPosition = Vector3.zero;
        OtherBaseScr.transform.localRotation = Quaternion.identity;
        OtherBaseScr.transform.localScale = Vector3.one;

        // Init gets this scene before the instance is stored.
        OtherBaseScr.Init(this);
        dicOtherBase[otherType] = OtherBaseScr;
    }

    private GoeOtherBase GetEntryOtherObject(GoeOtherBase.OTHER_TYPE otherType)
    {
        foreach (var elem in otherEntryArray)
        {
            if (elem.otherType == otherType)
            {
                return elem.otherPrefabObject;
            }
        }
        // null when no row matches; CreateOtherObject then creates nothing.
        return null;
    }

    private int GetEntryTitleId(GoeOtherBase.OTHER_TYPE otherType)
    {
        foreach (OtherEntry elem in otherEntryArray)
        {
            if (elem.otherType == otherType)
            {
                return elem.otherTitleId;
            }
        }
        // 0 when no row matches; the back button is then handed title ID 0.
        return 0;
    }

    //---------------
    public void Forward(GoeOtherBase.OTHER_TYPE nowType, GoeOtherBase.OTHER_TYPE nextType)
    {
        // A second Forward or Reverse during a slide is dropped, not queued.
        if (PlayPerform == true)
        {
            return;
        }

        // Show comes first so the next screen exists before it is tweened and selected.
        Show(nextType);

        // The current screen moves from tweenOutFrom to tweenOutTo and the next one from
        // tweenInFrom to tweenInTo; Reverse passes false, which swaps the ends so each screen goes
        // back the way it came.
        WithOut(nowType, true);
        WithIn(nextType, true);

        SelectOtherBase(nowType, GoeOtherBase.OTHER_SELECT_TYPE.OST_NONE_SELECT);
        SelectOtherBase(nextType, GoeOtherBase.OTHER_SELECT_TYPE.OST_SELECT);

        ChangeAnimationTitleId(nextType);

        // The lock is released duration + 0.3 s later; with duration 0.5 that is after 0.8 s.
        SetEndCallTweenPerform();
        ProcessOtherType = nextType;
        PlayPerform = true;

        StartCoroutine(WaitForward(nextType));
    }

    private IEnumerator WaitForward(GoeOtherBase.OTHER_TYPE forwardType)
    {
        // The help button is hidden for the slide and shown again with help ID 27 only when the
        // slide arrives at the list screen; for any other target it stays hidden.
        if (HelpButton != null) { HelpButton.gameObject.SetActive(false); }

        // Waits the same duration used for the position tweens.
        yield return new WaitForSeconds(duration);

        if (HelpButton != null)
        {
            if (forwardType == GoeOtherBase.OTHER_TYPE.OT_LIST)
            {
                HelpButton.HelpID = 27;
                HelpButton.bCollider.enabled = true;
                HelpButton.gameObject.SetActive(true);
            }
        }
    }

    //---------------
    public void Reverse(GoeOtherBase.OTHER_TYPE nowType, GoeOtherBase.OTHER_TYPE prevType)
    {
        if (PlayPerform == true)
        {
            return;
        }

        Show(prevType);

        WithIn(nowType, false);
        WithOut(prevType, false);

        SelectOtherBase(nowType, GoeOtherBase.OTHER_SELECT_TYPE.OST_NONE_SELECT);
        SelectOtherBase(prevType, GoeOtherBase.OTHER_SELECT_TYPE.OST_SELECT);

        ChangeAnimationTitleId(prevType);

        SetEndCallTweenPerform();
        ProcessOtherType = prevType;
        PlayPerform = true;

        StartCoroutine(WaitReverse(prevType));
    }

    private IEnumerator WaitReverse(GoeOtherBase.OTHER_TYPE prevType)
    {
        if (HelpButton != null) { HelpButton.gameObject.SetActive(false); }

        yield return new WaitForSeconds(duration);

        // After a reverse slide the help button comes back, with help ID 33, only when returning
        // to the top screen.
        if (prevType == GoeOtherBase.OTHER_TYPE.OT_TOP)
        {
            if (HelpButton != null)
            {
                HelpButton.HelpID = 33;
                HelpButton.bCollider.enabled = true;
                HelpButton.gameObject.SetActive(true);
            }
        }
    }

    //--------------
    private void WithIn(GoeOtherBase.OTHER_TYPE otherType, bool forward)
    {
        // Forward runs tweenInFrom to tweenInTo; reverse runs the same path backwards.
        Vector3 from = forward ? tweenInFrom : tweenInTo;
        Vector3 to = forward ? tweenInTo : tweenInFrom;

        GoeOtherBase OtherBaseScr = GetOtherBase(otherType);

        OtherBaseScr.SetPositionTween(from, to, duration);
        OtherBaseScr.PlayPositionTween();
    }

    //------------------
    private void WithOut(GoeOtherBase.OTHER_TYPE otherType, bool forward)
    {
        // Forward runs tweenOutFrom to tweenOutTo; reverse runs it backwards.
        Vector3 from = forward ? tweenOutFrom : tweenOutTo;
        Vector3 to = forward ? tweenOutTo : tweenOutFrom;

        GoeOtherBase OtherBaseScr = GetOtherBase(otherType);

        OtherBaseScr.SetPositionTween(from, to, duration);
        OtherBaseScr.PlayPositionTween();
    }

    //-------------------
    private void SelectOtherBase(GoeOtherBase.OTHER_TYPE otherType, GoeOtherBase.OTHER_SELECT_TYPE selectType)
    {
        GoeOtherBase OtherBaseScr = GetOtherBase(otherType);
        OtherBaseScr.SelectTypeFlag = selectType;
    }

    //------------------
    private void SetEndCallTweenPerform()
    {
        // Invoke uses the method name string, so EndTweenPerform must keep its name or the lock
        // stays on.
        Invoke("EndTweenPerform", duration + 0.3f);
    }

    private void EndTweenPerform()
    {
        PlayPerform = false;
    }

    private void TapBackButton()
    {
        // Sends the back tap to the screen in ProcessOtherType.
        GoeOtherBase OtherBaseScr = GetOtherBase(ProcessOtherType);
        OtherBaseScr.TapBackButton();
    }

    //-------
    private void ChangeTitleId(GoeOtherBase.OTHER_TYPE otherType)
    {
        // Sets the title at once; ChangeAnimationTitleId animates the change instead.
        backButton.SetTitleLabel(GetEntryTitleId(otherType));
    }

    //-------
    private void ChangeAnimationTitleId(GoeOtherBase.OTHER_TYPE otherType)
    {
        backButton.StartChangeEffect(GetEntryTitleId(otherType));
    }

    /// <summary>
    /// These two take a raw title ID instead of looking one up by screen type.
    /// </summary>
    public void ChangeAnimationTitleIdToOther(int id)
    {
        backButton.StartChangeEffect(id);
    }

    public void ChangeTitleIdToOther(int id)
    {
        backButton.SetTitleLabel(id);
    }

    //--------------
    public void ShowBackButton()
    {
        backButton.gameObject.SetActive(true);
    }

    public void HideBackButton()
    {
        backButton.gameObject.SetActive(false);
    }

    public void EnableBackButtonCollider(bool flag)
    {
        backButtonCollider.enabled = flag;
    }
}

/// <summary>
/// Loader that clears memory and then loads the start scene. It waits for the end of a frame,
/// collects garbage, unloads unused assets, collects again, waits another frame, then 0.1 s, and
/// loads GameStartSceneName; an empty name leaves it in this scene.
/// </summary>
public class BriterenRestartGame : MonoBehaviour
{
	public string GameStartSceneName = "login";

	void Start()
	{
		StartCoroutine(restartProcess());
	}

	IEnumerator restartProcess()
	{
		Debug.Log("Start estart Scene.");
		
		yield return new WaitForEndOfFrame();
		// Collecting first drops unreachable managed objects, so the assets only they referenced
		// count as unused for UnloadUnusedAssets.
		GC.Collect();
		AsyncOperation async = Resources.UnloadUnusedAssets();
		// Waits until the unload has finished before going on.
		yield return async;
		GC.Collect();
		yield return new WaitForEndOfFrame();
		
		//--- シーン移動
		if (!string.IsNullOrEmpty(GameStartSceneName))
		{
			yield return new WaitForSeconds(0.1f);		//--- 基本スタートのみ
			Application.LoadLevel(GameStartSceneName);
		}
	}
}

/// <summary>
/// Base for the scenes in this file. Subclasses implement SceneInit and SceneRelease and use the
/// helpers here to place WindowBase and start the manager's shared tweens.
/// </summary>
public abstract class BriterenSceneBase : MonoBehaviour
{
    //-----------------------------
    //	Variables
    //-----------------------------
    public UIPanel Panel;
    public BriterenWindowBase WindowBase;
    public GoeSceneManager.SCENE Scene;

    /// <summary>
    /// True during a transition; subclasses check it to ignore taps and back input until it is
    /// cleared.
    /// </summary>
    protected bool SceneMove = false;


    //-----------------------------
    //	Abstract Functions
    //-----------------------------
    /// <summary>
    /// シーンの初期化
    /// </summary>
    public abstract void SceneInit();

    /// <summary>
    /// シーン終了時
    /// </summary>
    public abstract void SceneRelease();

    //-----------------------------
    //	Functions
    //-----------------------------
    /// <summary>
    /// 開始演出
    /// </summary>
    public void StartAddSceneInEffect()
    {
        // The window starts off to the side at x = -1664 and StartEffect is expected to bring it
        // in; DrawAddScene places it at x = 0 directly. All three helpers use z = -1500.
        WindowBase.transform.localPosition = new Vector3(-1664, 0, -1500);
        WindowBase.StartEffect();
        // Plays the manager's position tween forward and turns on the background movement tween;
        // the shop's slot move plays it backwards and turns that tween off.
        GoeSceneManager.Instance.TPositon.Play(true);

        GoeSceneManager.Instance.BGMoveTween.enabled = true;
    }

    public void DrawAddScene()
    {
        WindowBase.transform.localPosition = new Vector3(0, 0, -1500);
        GoeSceneManager.Instance.TPositon.Play(true);

        GoeSceneManager.Instance.BGMoveTween.enabled = true;
    }
    public void DrawAddSceneNonBG()
    {
        // Places the window only, leaving both manager tweens untouched.
        WindowBase.transform.localPosition = new Vector3(0, 0, -1500);
    }

    /// <summary>
    /// 画面回転の時の更新
    /// </summary>
    /// <param name="screenAspect">画面の向き</param>
    public virtual void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
    }
}

/// <summary>
/// Ticket shop scene. It shows the ticket count in one of two display sets picked by screen
/// orientation, polls the count every few seconds to animate changes, and handles the device back
/// button by closing the topmost open layer before leaving the scene.
/// </summary>
public class BriterenShopMainScene : BriterenSceneBase
{
    public GoeTicketShop Ticket;

    public BoxCollider BackButton;
    public BoxCollider[] MenuCollider;

    /// <summary>
    /// Arrays indexed 0 for horizontal and 1 for vertical layouts; at least two entries are needed,
    /// as the code indexes both.
    /// </summary>
    public UILabel[] TicketLabel;
    public UIPanel[] TicketPanel;

    public GoeNumberAnimationGUI[] redTicketNumberGUI;

    public GoeBackButton BackButtonScr;
    private int oldTicketNum;
    private float nextCheckTime;
    /// <summary>
    /// Seconds between ticket count checks.
    /// </summary>
    private float nextCheckTimeInterval = 3.0f;

    private void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so the static event holds no handler
        // for a disabled or destroyed scene.
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

    private void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }

    public override void SceneInit()
    {
        SceneMove = true;

        // Ticket gets the back button label and the title text ID also set on the back button
        // below.
        Ticket.Init(BackButtonScr.TitleLabel, 2008010);

        // Clears both orientation sets, then turns on only the one for the current orientation.
        EraseTicketGUI();
        UpdateTicketGUI();
        Ticket.UpdateScenePanel(true);
        BackButtonScr.SetTitleLabel(2008010);

        // Starting value for CheckTicketNum to compare against.
        oldTicketNum = GoeUserStatusManager.Instance.getTicket(true);
        nextCheckTime = nextCheckTimeInterval;

        StartCoroutine(StartDrawScene());
    }

    public override void SceneRelease()
    {
        GoeSceneManager.Instance.FinSceneRelease();
    }

    private void Update()
    {
        CheckTicketNum();
    }

    public void CheckTicketNum()
    {
        // Countdown in real frame time; at 60 fps about 180 frames pass before it drops below zero
        // and is reset to 3.
        nextCheckTime -= Time.deltaTime;
        if (nextCheckTime < 0.0f)
        {
            nextCheckTime = nextCheckTimeInterval;
            int nowTicketNum = GoeUserStatusManager.Instance.getTicket(true);
            // The display is animated only when the count has changed since the last check or
            // purchase.
            if (oldTicketNum != nowTicketNum)
            {
                UpdateTicketDisp();
                oldTicketNum = nowTicketNum;
            }
        }
    }

    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        // Both panels are turned off before the refresh picks the set for the new orientation.
        TicketPanel[0].enabled = false;
        TicketPanel[1].enabled = false;

        EraseTicketGUI();
        UpdateTicketGUI();
    }

    public IEnumerator StartDrawScene()
    {
        DrawAddScene();
        yield return new WaitForSeconds(0.01f);

        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);

        SceneMove = false;
    }

    private void EraseTicketGUI()
    {
        // Both sets are turned off and given a number without animation.
        for (int i = 0; i < 2; i++)
        {
            TicketLabel[i].enabled = false;
            TicketPanel[i].enabled = false;
            redTicketNumberGUI[i].SetNumber(GoeUserStatusManager.Instance.getTicket(false), true);
        }
    }

    private void UpdateTicketGUI()
    {
        int i = 0;
        // Vertical screens use set 1, all others set 0.
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            i = 1;
        }
        BackButton.enabled = true;
        TicketLabel[i].enabled = true;
        TicketPanel[i].enabled = true;
        redTicketNumberGUI[i].SetNumber(GoeUserStatusManager.Instance.getTicket(true), true);
        // The inline web view, if open, is refreshed too.
        if ( Ticket.WebViewerScr != null ){
            Ticket.WebViewerScr.UpdateinlineWebView();
        }
    }
    public void SuccessPurchase()
    {
        int i = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            i = 1;
        }
        int ticketNum = GoeUserStatusManager.Instance.getTicket(true);
        redTicketNumberGUI[i].SetNumberAnime1(ticketNum, true);
        // Storing the new count keeps the next poll from animating the same change again.
        oldTicketNum = ticketNum;
    }

    public void UpdateTicketDisp()
    {
        int i = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            i = 1;
        }
        int ticketNum = GoeUserStatusManager.Instance.getTicket(true);
        // Does not update oldTicketNum; CheckTicketNum sets it after calling this.
        redTicketNumberGUI[i].SetNumberAnime1(ticketNum, true);
    }

    public void BackTicketScene()
    {
        //広告見てオトクの隠しボタンのエフェクト中は戻るを禁じる
        //２重押し防止
        if (Ticket.OyurushiTween.enabled == true) { return; }
        // Back is refused while these tweens play or the campaign popup is busy.
        if (Ticket.PurchaseHistoryTween.enabled == true) { return; }
        if (Ticket.TicketCampainPopUpScr != null)
        {
            if (Ticket.TicketCampainPopUpScr.WaitGetPurchaseCampain == true) { return; }	//広告処理待ちフラグが生きているときは戻るを禁止
            if (Ticket.TicketCampainPopUpScr.MainTween.enabled == true) { return; }
        }


        //----- グッズパッケージ中であれば、その画面へ
        if (Ticket.DrawPackageFrame == true)
        {
            // With the package frame open, back closes only that frame and stays in the shop.
            Ticket.ClosePackageItemList(false);
            return;
        }

        //２重押し防止
        Ticket.StopAllAction = true;

        // ChangeScene checks SceneMove itself, so a repeated tap after it starts has no effect.
        StartCoroutine(ChangeScene());
    }

    private IEnumerator ChangeScene()
    {
        // A scene change already running makes this call end at once.
        if (SceneMove == true)
        {
            yield break;
        }

        SceneMove = true;

        // The web view is closed before the fade starts.
        if (Ticket.WebViewerScr != null) Ticket.WebViewerScr.CloseDestroy();

        // Arriving from the casino gives the casino return path with a tips fade; otherwise a
        // plain black-out is used.
        if (GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType != GoeCasinoInfo.CHANGE_TYPE.NONE)
        {
            GoeDynamicStatusManager.Instance.casinoInfo.SetSceneOfCasinoReturningFromTheTicketPurchase();
            yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));
			// Special item BGM coroutines are stopped unless the next scene is the casino prize
			// scene, and only if that manager exists.
			if(GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.CASINO_PRIZE && GoeSpecialItemBGMManager.Instance != null)
			{
				GoeSpecialItemBGMManager.Instance.StopAllBGMCoroutine();
			}
        }
        else
        {
            yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
        }

        // Cleared before the scene is removed, so the flag does not carry into a later visit.
        GoeDynamicStatusManager.Instance.gotoDirectPackageItemList = false;
        GoeSceneManager.Instance.RemoveScene();
    }

    //----- 実機戻るボタン
    private void inputBackButtonEvent()
    {
        //ポップアップ焦点時は戻るボタン判定しない
        if (GoePopUpManager.Instance.CheckDrawPopUp() == true)
        {
            // Back input is ignored while a popup is drawn.
            return;
        }

        if (SceneMove == true) { return; }

        // Ignored while a purchase request or purchase history fetch is pending, or with no
        // Ticket.
        if (this.Ticket == null ||
            this.Ticket.BuyRequestFlag == true || this.Ticket.WaitGetPurchaseHistory == true) { return; }

        // The sound plays for every back press that passes the checks above.
        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);

        // ウエブビュー表示中は最優先で閉じる
        if (this.Ticket.WebViewerScr != null)
        {
            // Only the topmost open layer is closed per press, in this order: web view, oyurushi,
            // purchase history, campaign popup, and only then the scene itself.
            this.Ticket.WebViewerScr.CloseDestroy();
        }
        else if (this.Ticket.DrawOyurushi == true)
        {
            Ticket.TapOyurushiNOButton();
        }
        else if (this.Ticket.DrawPurchaseHistory == true)
        {
            Ticket.TapPurchaseHistoryOKButton();
        }
        else if (this.Ticket.DrawTicketCampainPopUp == true)
        {
            Ticket.TapTicketCampainPopUpBackKey();
        }
        else
        {
            BackTicketScene();
        }
    }

    //--------------------------------
    // スロットボタン
    //--------------------------------
    private void OnBtnSlotClicked()
    {
        // Same guards as the back button; SceneMove is set here before the coroutine starts, so a
        // second tap during the fade is refused.
        if (GoePopUpManager.Instance.CheckDrawPopUp()) { return; }

        if (SceneMove) { return; }

        if (Ticket == null || Ticket.BuyRequestFlag == true) { return; }

        SceneMove = true;

        StartCoroutine(MoveSlotScene());
    }

    private IEnumerator MoveSlotScene()
    {
        // After the black-out the slot scene is added, the casino return type is cleared, the exit
        // effects play and this scene destroys its own object.
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

        GoeDynamicStatusManager.Instance.EventSlotMainFrameIndex = -1;
        GoeSceneManager.Instance.AddingScene(GoeSceneManager.SCENE.SLOT);
        GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType = GoeCasinoInfo.CHANGE_TYPE.NONE;

        WindowBase.EndEffect();
        GoeSceneManager.Instance.TPositon.Play(false);

        GoeSceneManager.Instance.BGMoveTween.enabled = false;
        // Destroying the object also runs OnDisable, which removes the back button handler.
        Destroy(this.gameObject);
    }

    public void NotifyFinishResumeUpdate()
    {
        // The dialog is skipped while another popup is shown or a transition runs.
        if (GoePopUpManager.Instance.CheckDrawPopUp()) { return; }
        if (SceneMove) { return; }

        CallBack.CallBack callBack = new CallBack.CallBack(ResumeUpdateDialogCallBack);
        GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 2015052,
                                              null);
    }

    private void ResumeUpdateDialogCallBack(NorvaLix.CallBackType type)
    {
        GoePopUpManager.Instance.RemoveDialog();
        // A preview battle is destroyed before leaving.
        if (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview)
        {
            NorvaLixManager.Instance.DestroyBattle(true);
        }
        GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
        // With OldSceneType set to NONE, ChangeScene takes the black-out branch instead of the
        // casino return path.
        GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType = GoeCasinoInfo.CHANGE_TYPE.NONE;

        StartCoroutine(ChangeScene());
    }
}
