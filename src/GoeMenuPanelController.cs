/*
 * Drives the stage-select slide-out menu: a three-state open/close machine (CLOSE, OPEN, SECOND)
 * with a short tap lockout, a top level of main, sub and other button rows whose visibility
 * depends on the player's unlock progress, a second level of item or friend buttons, and labels
 * for player stats, tickets and news. TopButtonDraw computes button visibility and stores the item
 * and friend results in ItemStateList and FriendStateList, which ChangeMenuButtonDraw later reads,
 * so the menu must be opened before a submenu is shown. Layout depends on screen orientation.
 * ChangeScreenRotation briefly activates the hidden panel so its children can relayout, then
 * replays the current menu state with ResumeOpenMenu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メニューパネルコントローラー
/// </summary>
[ExecuteInEditMode]
public class GoeMenuPanelController : MonoBehaviour
{

    /// <summary>
    /// メイン,Oriantationインスタンス
    /// </summary>

    // インスタンスの取得
    public GoeStageSelectManager sManager;

    /// <summary>
    /// Every panel and collider switched together by EnabledMenuPanel and DisabledMenuPanel; the
    /// editor helpers at the end of the class can fill these from the children.
    /// </summary>
    public UIPanel[] Panel;
    public BoxCollider[] bCollider;

    #region メニュー開閉メンバー

    public UIPanel MenuPanel;
    public TweenPosition tPosition;
    public TweenScale tScale;
    // State
    private MENU_STATE MenuState;
    /// <summary>
    /// Tap lockout: set by TapMenuButton and cleared 0.21 s later by WaitMenuTapOk, so taps in
    /// between are ignored.
    /// </summary>
    private bool WaitOpenCloseMenu;

    public UILabel MenuButtonLabel;
    public GoeUIButtonSound MenuButtonSound;

    public GameObject MenuButton;

    #endregion

    #region メニューアイテムメンバー

    /// <summary>
    /// Two count labels, paired by index with MixedItemNumObject and always given the same text.
    /// </summary>
    public UILabel[] MixedItemNumLabel;

    /// <summary>
    /// 各メニューのボタン情報
    /// </summary> 
    public UIPanel[] MainPanel;
    /// <summary>
    /// Each collider array is parallel to its panel array: UpdateButtonList and the submenu code
    /// read the collider at the same index as the panel, so each must be at least as long.
    /// </summary>
    public BoxCollider[] MainCollider;
    public UIPanel[] SubPanel;
    public BoxCollider[] SubCollider;
    public UIPanel[] OtherPanel;
    public BoxCollider[] OtherCollider;
    public UIPanel[] ItemPanel;
    public BoxCollider[] ItemCollider;
    public UIPanel[] FriendPanel;
    public BoxCollider[] FriendCollider;

    /// <summary>
    /// Top-level button tweens, reset and replayed when BackMenu returns from a submenu.
    /// </summary>
    public TweenScale[] TopButtonScale;
    public TweenScale[] ItemButtonScale;
    public TweenScale[] FriendButtonScale;

    // State
    private MENU_TYPE MenuType;

    /// <summary>
    /// Row Y per [orientation][(int)MENU_TYPE], with 0 for horizontal and 1 for vertical; only
    /// MAIN, SUB and OTHER (rows 0 to 2) are used by UpdateButtonPos.
    /// </summary>
    private int[][] ButtonYPos = new int[2][] { new int[] { 50, -70, -190 }, new int[] { -10, -145, -280 } };
    /// <summary>
    /// X of the first visible button in a row, per orientation; the n-th visible button sits at
    /// StartXPos + n * IntervalXPos, e.g. horizontal third button at -210 + 2 * 210 = 210.
    /// </summary>
    private int[] StartXPos = new int[] { -210, -175 };
    private int[] IntervalXPos = new int[] { 210, 175 };
    private int ButtonZPos = -20;

    /// <summary>
    /// Z depth of MenuButton while open and closed; only the z component is changed by
    /// UpdateMenuButtonZPos.
    /// </summary>
    private int OpenMenuButtonZPos = -1300;
    private int CloseMenuButtonZPos = -540;

    // アイテム、フレンドのパネル状態
    private List<bool> ItemStateList = new List<bool>();
    /// <summary>
    /// Visibility per item and friend button, filled by TopButtonDraw and empty until the menu
    /// first opens; EffectSecondMenu and UpdateItemButtonPos index these by button.
    /// </summary>
    private List<bool> FriendStateList = new List<bool>();

    // Se変更
    public GameObject ChangeItemButton;
    public UISprite ChangeItemSprite;
    public UILabel ChangeItemLabel;

    // Data
    private int MixedItemNum;
	/// <summary>
	/// The two objects holding the mixed-item badge, shown or hidden together by
	/// UpdateMixedItemNum.
	/// </summary>
	public GameObject[] MixedItemNumObject;

    #endregion

    #region パラメータメンバー

    public NorvaLixRouletteIcon CharaIcon;

    // ユーザーデータ
    public UILabel UserName;
    public UILabel UserGold;
    public UILabel AtkLabel;
    public UILabel HPLabel;

    // チケット
    public UILabel RedTicketLabel;
    public UILabel BuleTicketLabel;
    public UILabel WhiteTicketLabel;
    public UILabel GreenTicketLabel;
    public UILabel GoldTicketLabel;
    public GameObject GoldTicket;

    // お知らせ
    public UILabel NewInfoLabel;
    public UISprite NewInfoSprite;

    #endregion

    #region enumList

    /// <summary>
    /// CLOSE is hidden, OPEN shows the top-level buttons, SECOND shows the item or friend submenu.
    /// </summary>
    public enum MENU_STATE
    {
        CLOSE, OPEN, SECOND
    }

    public enum MENU_TYPE
    {
        MAIN, SUB, OTHER, ITEM, FRIEND
    }

    #endregion

    #region new method

    /// <summary>
    /// With ExecuteInEditMode, Awake also runs in the editor; this work is limited to play mode,
    /// laying out for the current orientation and then starting hidden.
    /// </summary>
    private void Awake()
    {
        if (Application.isPlaying == true)
        {
            ChangeScreenRotation();
            DisabledMenuPanel();
        }
    }

    /// <summary>
    /// Shows the whole menu, but does not put MenuPanel back from its off-screen position;
    /// OpenMenuFunc does that.
    /// </summary>
    public void EnabledMenuPanel()
    {
        this.gameObject.SetActive(true);
        for (int i = 0; i < Panel.Length; i++)
        {
            Panel[i].enabled = true;
        }
        for (int i = 0; i < bCollider.Length; i++)
        {
            bCollider[i].enabled = true;
        }
        CharaIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Parks MenuPanel at x -5000 and resets the scale so the next open starts from a known state,
    /// then deactivates this GameObject last.
    /// </summary>
    public void DisabledMenuPanel()
    {
        for (int i = 0; i < Panel.Length; i++)
        {
            Panel[i].enabled = false;
        }
        for (int i = 0; i < bCollider.Length; i++)
        {
            bCollider[i].enabled = false;
        }

        CharaIcon.gameObject.SetActive(false);
        MenuPanel.transform.localPosition = new Vector3(-5000, 0, 0);
        tScale.transform.localScale = Vector3.one;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// BroadcastMessage does not reach inactive objects, so a hidden menu is enabled for the
    /// duration of the relayout and hidden again at the end, which also resets its position and
    /// scale.
    /// </summary>
    public void ChangeScreenRotation()
    {
        // ゲーム中のみ
        if (Application.isPlaying == false)
        {
            return;
        }
        // 0 selects the horizontal layout, 1 the vertical one, matching the index used by
        // SetMenuDrawPos.
        int openTExNum = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            openTExNum = 1;
        }
        bool waitPanel = this.gameObject.activeSelf;
        if (waitPanel == false)
        {
            EnabledMenuPanel();
        }
        // パネル内のscriptに信号を送信して対応させる
        this.BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
        // メニューパネル描画位置セット
        SetMenuDrawPos(openTExNum);
        // メニューを開いた状態であれば、再度メニュー開く
        ResumeOpenMenu();
        if (waitPanel == false)
        {
            DisabledMenuPanel();
        }
    }

    /// <summary>
    /// Sets the start point of the position tween to the left edge and top of the UI root, inset by
    /// 90 and 80. Horizontal example: manualHeight 640 and aspect 1.5 give partsWidth -480 and
    /// partsHigh 320, so from = (-390, 240, -370); the vertical layout divides by the aspect
    /// instead of multiplying.
    /// </summary>
    private void SetMenuDrawPos(int GUIType)
    {
        float partsWidth = 0;
        if (GUIType == 0)
        {
            partsWidth = GoeSceneManager.Instance.uiRoot.manualHeight * GoeGenericFunction.Instance.ScreenAcpect / 2 * -1;
        }
        else
        {
            partsWidth = GoeSceneManager.Instance.uiRoot.manualHeight / GoeGenericFunction.Instance.ScreenAcpect / 2 * -1;
        }
        float partsHigh = 0;
        partsHigh = GoeSceneManager.Instance.uiRoot.manualHeight / 2;
        this.tPosition.from = new Vector3(partsWidth + 90, partsHigh - 80, -370);
    }

    /// <summary>
    /// Each accepted tap acts by current state and starts the 0.21 s lockout; CLOSE opens, OPEN
    /// closes, SECOND goes back to the top level.
    /// </summary>
    public void TapMenuButton()
    {
        if (this.WaitOpenCloseMenu == true)
        {
            return;
        }
        this.WaitOpenCloseMenu = true;
        switch (MenuState)
        {
            case MENU_STATE.CLOSE: OpenMenu(); break;
            case MENU_STATE.OPEN: this.StartCoroutine(CloseMenu()); break;
            case MENU_STATE.SECOND: BackMenu(); break;
        }
        this.StartCoroutine(WaitMenuTapOk());
    }

    private IEnumerator WaitMenuTapOk()
    {
        yield return new WaitForSeconds(0.21f);
        this.WaitOpenCloseMenu = false;
    }

    #region タップ系メソッド

    private void OpenMenu()
    {
        // 三つの状態は非アクティブにすれば整合性は取れていると思う
        // A close still waiting to hide the panel is dropped so it cannot hide the reopened menu.
        this.StopAllCoroutines();
        // TapMenuButton starts WaitMenuTapOk only after OpenMenu returns, so the lockout timer is
        // not cancelled by StopAllCoroutines above.
        EnabledMenuPanel();
        // ストップステージ
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.MENU_OPEN, NorvaLix.STAGE_PHASE.MENU_OPEN);

        this.StartCoroutine(OpenMenuFunc());
    }

    /// <summary>
    /// Runs one frame after EnabledMenuPanel; the scale starts at 0.01 so the forward tween grows
    /// the menu from almost nothing, and the panel is moved back from -5000 to the origin.
    /// </summary>
    IEnumerator OpenMenuFunc()
    {
        yield return new WaitForEndOfFrame();

        MenuState = MENU_STATE.OPEN;
        MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002049);
        sManager.UpdateDragStageState(false);
        sManager.UpdateMask(true);

        tScale.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        tPosition.Play(true);
        tScale.Play(true);
        MenuButtonSound.sePath = "P_SE01_006";
        MenuPanel.transform.localPosition = Vector3.zero;

        // Rebuilds the top-level buttons and refreshes ItemStateList and FriendStateList, which a
        // later submenu depends on.
        TopButtonDraw();

        UpdateMenuButtonZPos(true);
        // Re-applies the last stored mixed-item count so the badge matches the current tutorial
        // state on each open.
        UpdateMixedItemNum(MixedItemNum);

        UpdateGroupTickets();
    }

    // ダミー部品使用時に正常にアイテム,フレンドを開くためのもの
    public IEnumerator ForceCloseMenu()
    {
        // Same close steps as CloseMenu but without the resume-or-effect check at the end; it has
        // to be run through StartCoroutine.
        MenuState = MENU_STATE.CLOSE;
        MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002048);
        sManager.UpdateDragStageState(true);
        sManager.UpdateMask(false);

        tPosition.Play(false);
        tScale.Play(false);
        MenuButtonSound.sePath = "P_SE01_003";

        yield return new WaitForSeconds(0.22f);
        DisabledMenuPanel();
        UpdateMenuButtonZPos(false);
    }

    /// <summary>
    /// The state becomes CLOSE at once, while the panel is only hidden after 0.22 s of reversed
    /// tweens; a tap that reopens during that wait goes through OpenMenu, whose StopAllCoroutines
    /// ends this coroutine before it hides anything.
    /// </summary>
    private IEnumerator CloseMenu()
    {
        MenuState = MENU_STATE.CLOSE;
        MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002048);
        sManager.UpdateDragStageState(true);
        sManager.UpdateMask(false);
        tPosition.Play(false);
        tScale.Play(false);
        MenuButtonSound.sePath = "P_SE01_003";
        yield return new WaitForSeconds(0.22f);
        DisabledMenuPanel();
        UpdateMenuButtonZPos(false);

        // After a resume the stage phases are reset to stage selection and the flag is cleared, so
        // this branch runs once per resume; otherwise the stage controller checks its effect
        // count.
        if (sManager.AfterResume == true)
        {
            sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
            sManager.OldPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
            sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
            sManager.AfterResume = false;
            sManager.sResumeController.UpdateResumeScene();
        }
        else
        {
            sManager.sController.CheckEffectCount();
        }
    }

    /// <summary>
    /// Returns from a submenu to the top level: state and label go back to OPEN and the top-level
    /// buttons replay their tweens and are redrawn one frame later by TopButtonDraw, which also
    /// hides every item and friend button.
    /// </summary>
    private void BackMenu()
    {
        MenuState = MENU_STATE.OPEN;
        MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002049);
        // 第一ボタンのエフェクト再生
        for (int i = 0; TopButtonScale.Length > i; i++)
        {
            TopButtonScale[i].Reset();
            TopButtonScale[i].Play(true);
        }

        sManager.HelpButtonScript.HelpID = 1;

        // 第一ボタンの再描画
        this.StartCoroutine(WaitBackMenuButtonScale());
    }

    private IEnumerator WaitBackMenuButtonScale()
    {

        yield return new WaitForEndOfFrame();
        TopButtonDraw();
    }

    /// <summary>
    /// Keeps x and y of MenuButton and sets only its depth.
    /// </summary>
    private void UpdateMenuButtonZPos(bool _open)
    {
        Vector3 wTemp = MenuButton.transform.localPosition;
        if (_open == true)
        {
            wTemp.z = OpenMenuButtonZPos;
        }
        else
        {
            wTemp.z = CloseMenuButtonZPos;
        }
        MenuButton.transform.localPosition = wTemp;
    }

    #endregion

    #region 画面の中央メニューボタンの描画

    /// <summary>
    /// The item and friend lists are stored for the submenu, but their buttons are all hidden here
    /// because only the top level is shown; visible main, sub and other buttons are then packed
    /// left to right in their rows.
    /// </summary>
    private void TopButtonDraw()
    {
        // 表示するボタンのパネルをチェック
        List<bool> checkMain = CheckDrawButton(MENU_TYPE.MAIN, MainPanel, false);
        List<bool> checkSub = CheckDrawButton(MENU_TYPE.SUB, SubPanel, false);
        List<bool> checkOther = CheckDrawButton(MENU_TYPE.OTHER, OtherPanel, false);
        ItemStateList = CheckDrawButton(MENU_TYPE.ITEM, ItemPanel, false);
        FriendStateList = CheckDrawButton(MENU_TYPE.FRIEND, FriendPanel, false);

        // ボタンの表示、非表示を切り替える（Panel,BoxCollider）
        UpdateButtonList(MainPanel, MainCollider, checkMain);
        UpdateButtonList(SubPanel, SubCollider, checkSub);
        UpdateButtonList(OtherPanel, OtherCollider, checkOther);
        UpdateButtonList(ItemPanel, ItemCollider, CheckDrawButton(MENU_TYPE.ITEM, ItemPanel, true));
        UpdateButtonList(FriendPanel, FriendCollider, CheckDrawButton(MENU_TYPE.FRIEND, FriendPanel, true));

        // ボタンの間隔（位置）を調整する
        UpdateButtonPos(MENU_TYPE.MAIN, MainPanel, checkMain);
        UpdateButtonPos(MENU_TYPE.SUB, SubPanel, checkSub);
        UpdateButtonPos(MENU_TYPE.OTHER, OtherPanel, checkOther);

        UpdateItemButtonPos();
    }

    /// <summary>
    /// With _allerase true, returns one false per panel without checking any unlock condition;
    /// otherwise the type picks the check, and a type not listed yields an empty list.
    /// </summary>
    private List<bool> CheckDrawButton(MENU_TYPE _type, UIPanel[] _panel, bool _allerase)
    {
        List<bool> wState = new List<bool>();
        if (_allerase == true)
        {
            for (int i = 0; i < _panel.Length; i++)
            {
                wState.Add(false);
            }
            return wState;
        }
        switch (_type)
        {
            case MENU_TYPE.MAIN: wState = CheckMain(); break;
            case MENU_TYPE.SUB: wState = CheckSub(); break;
            case MENU_TYPE.OTHER: wState = CheckOther(); break;
            case MENU_TYPE.ITEM: wState = CheckItem(); break;
            case MENU_TYPE.FRIEND: wState = CheckFriend(); break;
        }
        return wState;
    }

    /// <summary>
    /// Only the button at index 1 is gated, shown once the player level reaches
    /// DrawNPCUpGradeLevel; every other main button is shown.
    /// </summary>
    private List<bool> CheckMain()
    {
        List<bool> wStateList = new List<bool>();
        for (int i = 0; i < MainPanel.Length; i++)
        {
            if (i == 1)
            {
                if (GoeUserStatusManager.Instance.GetLevel() >= GoeDynamicStatusManager.Instance.DrawNPCUpGradeLevel)
                {
                    wStateList.Add(true);
                }
                else
                {
                    wStateList.Add(false);
                }
            }
            else
            {
                wStateList.Add(true);
            }
        }
        return wStateList;
    }

    /// <summary>
    /// Only index 2 is gated, by the achievement SearchOpenAchievementID; index 0 also resets the
    /// ChangeItemButton name, sprite and label on every check, as long as SubPanel has at least one
    /// entry.
    /// </summary>
    private List<bool> CheckSub()
    {
        List<bool> wStateList = new List<bool>();
        for (int i = 0; i < SubPanel.Length; i++)
        {
            if (i == 2)
            {
                // 実績がブロンズかでチェック
                if(GoeUserStatusManager.Instance.GetClearAchievementList(GoeStageSelectTutorialManager.SearchOpenAchievementID) == true)
                {
                    wStateList.Add(true);
                }
                else
                {
                    wStateList.Add(false);
                }
            }
            else
            {
                wStateList.Add(true);
            }
            // チュートリアル中の「三点リーダー」情報
            if (i == 0)
            {
                ChangeItemButton.gameObject.name = "Item";
                ChangeItemSprite.spriteName = "bt_menu1_item";
                ChangeItemLabel.text = GoeDataTableManager.Instance.GetText(2002124);
            }
        }
        return wStateList;
    }

    private List<bool> CheckOther()
    {
        List<bool> wStateList = new List<bool>();
        for (int i = 0; i < OtherPanel.Length; i++)
        {
            wStateList.Add(true);
        }
        return wStateList;
    }

    /// <summary>
    /// Index 0 is shown only when the ItemMixed tutorial value is exactly 1; the other item buttons
    /// are always shown.
    /// </summary>
    private List<bool> CheckItem()
    {
        List<bool> wStateList = new List<bool>();
        for (int i = 0; i < ItemPanel.Length; i++)
        {
            if (i == 0)
            {
                // チュートリアルが解禁しているか
                if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.ItemMixed) == 1)
                {
                    wStateList.Add(true);
                }
                else
                {
                    wStateList.Add(false);
                }
            }
            else
            {
                wStateList.Add(true);
            }
        }
        return wStateList;
    }

    private List<bool> CheckFriend()
    {
        List<bool> wStateList = new List<bool>();
        for (int i = 0; i < FriendPanel.Length; i++)
        {
            wStateList.Add(true);
        }
        return wStateList;
    }

    /// <summary>
    /// Reads _col and _state at each panel index, so both must be at least as long as _panel.
    /// </summary>
    private void UpdateButtonList(UIPanel[] _panel, BoxCollider[] _col, List<bool> _state)
    {
        for (int i = 0; i < _panel.Length; i++)
        {
            SetButtonActive(_panel[i], _col[i], _state[i]);
        }
    }

    private void SetButtonActive(UIPanel _panel, BoxCollider _col, bool _state)
    {
        _panel.enabled = _state;
        _col.enabled = _state;
    }

    /// <summary>
    /// Hidden buttons do not take a slot, so the visible ones close up to the left. Example,
    /// vertical SUB with states [true, false, true]: panel 0 goes to (-175, -145, -20) and panel 2
    /// to (0, -145, -20).
    /// </summary>
    private void UpdateButtonPos(MENU_TYPE _type, UIPanel[] _panel, List<bool> _state)
    {
        int ivm = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            ivm = 1;
        }
        int count = 0;
        for (int i = 0; i < _panel.Length; i++)
        {
            if (_state[i] == true)
            {
                Vector3 wPos = new Vector3(StartXPos[ivm] + (count * IntervalXPos[ivm]), ButtonYPos[ivm][((int)_type)], ButtonZPos);
                _panel[i].transform.localPosition = wPos;
                count++;
            }
        }
    }

    /// <summary>
    /// Lays out the item row by how many item buttons are visible, using fixed positions rather
    /// than the row arrays.
    /// </summary>
    private void UpdateItemButtonPos()
    {
        int count = 0;
        for (int i = 0; i < ItemStateList.Count; i++)
        {
            if (ItemStateList[i] == true)
            {
                count++;
            }
        }
        if (count <= 0)
        {
            CheckDrawButton(MENU_TYPE.ITEM, ItemPanel, true);
            return;
        }
        // With one or two visible buttons, the positions are always applied to ItemPanel[1] and
        // ItemPanel[2], whichever entries are the visible ones.
        if (count == 1)
        {
            ItemPanel[1].transform.localPosition = new Vector3(0, -69, ButtonZPos);
        }
        if (count == 2)
        {
            ItemPanel[1].transform.localPosition = new Vector3(-160, -69, ButtonZPos);
            ItemPanel[2].transform.localPosition = new Vector3(160, -69, ButtonZPos);
        }
        // With three visible, each entry of ItemStateList is placed 230 apart, giving x of -230, 0
        // and 230.
        if (count == 3)
        {
            for (int i = 0; i < ItemStateList.Count; i++)
            {
                ItemPanel[i].transform.localPosition = new Vector3(-230 + (i * 230), -69, ButtonZPos);
            }
        }
    }

    #endregion

    #region パラメータの取得

    /// <summary>
    /// Refreshes every player label; the character attribute is passed as -1 unless CheckOpenRank6
    /// is true, and a news count of zero clears the label and hides its sprite.
    /// </summary>
    public void UpdateParamater()
    {
        GoeCharacterInfo wPlayerDeckData = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        // プレイヤー情報
        UserName.text = GoeUserStatusManager.Instance.getUserName();
        UserGold.text = GoeUserStatusManager.Instance.GetGold().ToString();
        AtkLabel.text = wPlayerDeckData.charaAtk.ToString();
        HPLabel.text = wPlayerDeckData.charaHp.ToString();
        CharaIcon.SetLevel(GoeUserStatusManager.Instance.GetLevel());
        CharaIcon.SetIconJob(GoeUserStatusManager.Instance.GetJobID(), false);
        if (GoeGenericFunction.Instance.CheckOpenRank6() == true)
        {
            CharaIcon.SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(GoeUserStatusManager.Instance.GetJobID()));
        }
        else
        {
            CharaIcon.SetAttribute(-1);
        }

        // お知らせの数を取得
        if (GoeDynamicStatusManager.Instance.NewNewsCount == 0)
        {
            NewInfoLabel.text = string.Empty;
            NewInfoSprite.enabled = false;
        }
        else
        {
            NewInfoLabel.text = GoeDynamicStatusManager.Instance.NewNewsCount.ToString();
            NewInfoSprite.enabled = true;
        }
        UpdateGroupTickets();
    }

    /// <summary>
    /// ゴールドとチケットのパラメータを変更関数
    /// </summary>
    public void UpdateParamaterMini()
    {
        // プレイヤー情報
        UserGold.text = GoeUserStatusManager.Instance.GetGold().ToString();
        // Only gold and tickets are refreshed here; name, stats, icon and news keep their values
        // until UpdateParamater runs.
        UpdateGroupTickets();
    }

    /// <summary>
    /// Red and white both come from getTicket, with true for red and false for white; OpenMenuFunc
    /// also calls this so counts are current on each open.
    /// </summary>
    private void UpdateGroupTickets()
    {
        // チケット情報
        RedTicketLabel.text = GoeUserStatusManager.Instance.getTicket(true).ToString();
        BuleTicketLabel.text = GoeUserStatusManager.Instance.getContinueTicket().ToString();
        WhiteTicketLabel.text = GoeUserStatusManager.Instance.getTicket(false).ToString();
        GreenTicketLabel.text = GoeUserStatusManager.Instance.getNavigatingTicket().ToString();
        GoldTicketLabel.text = GoeUserStatusManager.Instance.getGoldTicket().ToString();
    }

    #endregion

    #region サブメニューメソッド

    /// <summary>
    /// Uses _resume false, so the submenu buttons play their entry tweens.
    /// </summary>
    public void ChangeMenuButtonDraw(MENU_TYPE _type)
    {
        ChangeMenuButtonDraw(_type, false);
    }

    /// <summary>
    /// Shows a submenu using the lists from the last TopButtonDraw: all item and friend buttons are
    /// hidden first, then the visible ones of the chosen type come back one frame later while the
    /// top-level buttons are hidden. A type other than ITEM or FRIEND still sets SECOND but shows
    /// no buttons and leaves the help ID unchanged.
    /// </summary>
    public void ChangeMenuButtonDraw(MENU_TYPE _type, bool _resume)
    {
        // どのメニューが押されたか判定
        MenuType = _type;

        // 各フレンド、アイテム情報取得
        UpdateButtonList(ItemPanel, ItemCollider, CheckDrawButton(MENU_TYPE.ITEM, ItemPanel, true));
        UpdateButtonList(FriendPanel, FriendCollider, CheckDrawButton(MENU_TYPE.FRIEND, FriendPanel, true));
        // アイテム、フレンドのボタン表示
        switch (_type)
        {
            case MENU_TYPE.ITEM:
                {
                    EffectSecondMenu(ItemStateList, ItemPanel, ItemCollider, ItemButtonScale, _resume);
                    break;
                }
            case MENU_TYPE.FRIEND:
                {
                    EffectSecondMenu(FriendStateList, FriendPanel, FriendCollider, FriendButtonScale, _resume);
                    break;
                }
        }
        // ヘルプ情報
        switch (_type)
        {
            case MENU_TYPE.ITEM: sManager.HelpButtonScript.HelpID = 22; break;
            case MENU_TYPE.FRIEND: sManager.HelpButtonScript.HelpID = 29; break;
        }
        MenuState = MENU_STATE.SECOND;
        MenuButtonLabel.text = GoeDataTableManager.Instance.GetText(2002061);
        this.StartCoroutine(WaitChangeMenuButtonDraw());
    }


    /// <summary>
    /// _resume true skips the entry tweens so a relayout after rotation does not replay them; _list
    /// is read at each tween index, so it must be at least as long as _scale.
    /// </summary>
    private void EffectSecondMenu(List<bool> _list, UIPanel[] _panel, BoxCollider[] _col, TweenScale[] _scale, bool _resume)
    {
        if (_resume == false)
        {
            for (int i = 0; i < _scale.Length; i++)
            {
                if (_list[i] == true)
                {
                    _scale[i].Reset();
                    _scale[i].Play(true);
                }
            }
        }
        this.StartCoroutine(WaitEffectSecondMenu(_panel, _col, _list));
    }

    /// <summary>
    /// Waits until the end of the frame so the top-level buttons are hidden after the submenu
    /// switch has started.
    /// </summary>
    private IEnumerator WaitChangeMenuButtonDraw()
    {
        yield return new WaitForEndOfFrame();
        // メイン、サブ、その他の描画パネルを非表示
        for (int i = 0; i < MainPanel.Length; i++)
        {
            SetButtonActive(MainPanel[i], MainCollider[i], false);
        }
        for (int i = 0; i < SubPanel.Length; i++)
        {
            SetButtonActive(SubPanel[i], SubCollider[i], false);
        }
        for (int i = 0; i < OtherPanel.Length; i++)
        {
            SetButtonActive(OtherPanel[i], OtherCollider[i], false);
        }
        yield break;
    }


    /// <summary>
    /// Applies the stored visibility one frame later, reading list at each panel index.
    /// </summary>
    private IEnumerator WaitEffectSecondMenu(UIPanel[] _panel, BoxCollider[] _col, List<bool> list)
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < _panel.Length; i++)
        {
            SetButtonActive(_panel[i], _col[i], list[i]);
        }
        yield break;
    }

    #endregion

    #region 状態を読み取り

    /// <summary>
    /// Redraws whatever menu level is showing, e.g. after rotation; in CLOSE nothing happens.
    /// </summary>
    public void ResumeOpenMenu()
    {
        switch (MenuState)
        {
            case MENU_STATE.OPEN: TopButtonDraw(); break;
            case MENU_STATE.SECOND: ChangeMenuButtonDraw(MenuType, true); break;
        }
    }

    #endregion

    #region Gets

    public MENU_STATE GetMenuState()
    {
        return this.MenuState;
    }

    #endregion

    /// <summary>
    /// アイテム混成数表示処理
    /// </summary>
    /// <param name="num"></param>
    public void UpdateMixedItemNum(int num)
    {
        // The count is stored so OpenMenuFunc can re-apply it; the badge is hidden when the count
        // is zero or less or the ItemMixed tutorial value is 0. Example: num 3 with the tutorial
        // value not 0 shows both objects with the text "3".
        MixedItemNum = num;
        if (num <= 0 || GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.ItemMixed) == 0)
        {
            MixedItemNumObject[0].SetActive(false);
            MixedItemNumObject[1].SetActive(false);
        }
        else
        {
            MixedItemNumObject[0].SetActive(true);
            MixedItemNumObject[1].SetActive(true);

            MixedItemNumLabel[0].text = num.ToString();
            MixedItemNumLabel[1].text = num.ToString();
        }
    }

    #region editor lib

    /// <summary>
    /// Editor helper: collects the UIPanel components on this object and its active children, since
    /// this overload skips inactive ones, into Panel.
    /// </summary>
    public void SetChildPanel()
    {
        UIPanel[] refPanel;
        refPanel = this.gameObject.GetComponentsInChildren<UIPanel>();
        if (refPanel != null)
        {
            Panel = refPanel;
        }
    }

    /// <summary>
    /// Editor helper: collects the BoxCollider components on this object and its active children
    /// into bCollider.
    /// </summary>
    public void SetAllCollider()
    {
        BoxCollider[] refPanel;
        refPanel = this.gameObject.GetComponentsInChildren<BoxCollider>();
        if (refPanel != null)
        {
            bCollider = refPanel;
        }
    }

    /// <summary>
    /// Editor helper: refreshes Panel from the children and enables each panel.
    /// </summary>
    public void ActhiveAllPanel()
    {
        UIPanel[] refPanel;
        refPanel = this.gameObject.GetComponentsInChildren<UIPanel>();
        if (refPanel != null)
        {
            Panel = refPanel;
            for (int i = 0; i < Panel.Length; i++)
            {
                Panel[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Editor helper: refreshes Panel from the children and disables each panel.
    /// </summary>
    public void OffAllPanel()
    {
        UIPanel[] refPanel;
        refPanel = this.gameObject.GetComponentsInChildren<UIPanel>();
        if (refPanel != null)
        {
            Panel = refPanel;
            for (int i = 0; i < Panel.Length; i++)
            {
                Panel[i].enabled = false;
            }
        }
    }

    #endregion

    #endregion
}
