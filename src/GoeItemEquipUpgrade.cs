/*
 * Runs the equipment screen: SceneInit picks a deck, copies its item IDs into the Equip* baseline
 * fields, builds the player, princess and pet avatars, initialises the sub-panels and fades in
 * through StartDrawScene. SceneType records which sub-screen is shown. Tap handlers and the back
 * key move between status, change, upgrade, skill and pet screens by playing tweens, switching
 * objects through ActhiveController and starting WaitChangeEquip, which clears the tween flags
 * after 0.31 s. TapBack, WaitBackEffect and the WaitEqip* flags make repeat taps during a
 * transition or server post do nothing. On leaving, the edited SelectDeckInfo is compared with the
 * baseline; if it changed it is stored, and outside the EQUIP flow it is also posted, before
 * ChangeScene recycles icons, destroys avatars and removes the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 装備強化シーン.
/// </summary>
[ExecuteInEditMode()]
public class GoeItemEquipUpgrade : BriterenSceneBase
{
    /// <summary>
    /// Disabled at SceneInit; nothing else in this class turns it back on.
    /// </summary>
    public UISprite Mask;

    public GameObject DeckNoRoot;

    public GameObject TickerRoot;

    /// <summary>
    /// Disabled together with Mask at SceneInit.
    /// </summary>
    public BoxCollider MaskCollider;	

	/// <summary>
	/// Re-enabled by WaitFadePetScene after the pet view returns to the status screen.
	/// </summary>
	public BoxCollider BackButtonCollider;	

    /// <summary>
    /// Enabled only while StartDrawTransEffect runs, from its first step until the final skill has
    /// been triggered.
    /// </summary>
    public BoxCollider TransMaskCollider;

    /// <summary>
    /// Enabled by StartWaitLoadModel and disabled by WaitLoadModel once CheckModelLoading reports
    /// that every required avatar is loaded.
    /// </summary>
    public BoxCollider AllStioCollider;

    public GoeItemEquipStatus Status;

    public GoeItemEquipSkillUpGrade SkillUpGrade;

    public BriterenRssGUI GoeRssGui;

    public GoeItemEquipChange EquipChange;

    public GoeItemUpGrade ItemUpGrade;

    public GoeItemConfirmationDialog ItemConfirmationDialog;

    public GoeItemEquipUpGradeTutorialController TutorialController;

    public GoePetChange PetChange;

	public GoePetUpGrade PetUpGrade;

	public GoePetEvelution PetEvelution;

    public GoeBackButton BackButtonScr;

    public GoeBackButton SecondBackButtonScr;

    public TweenPosition SecondBackButtonTween;

    public TweenPosition EqipChangeTween;

    public TweenPosition EqipUpGradeTween;

    public TweenPosition EquipStatusTween;

    public TweenPosition PetChangeTween;

    public TweenPosition PetUpgradeTween;

    public TweenPosition PetStatusTween;

    /// <summary>
    /// Mask that UpdateMask opens and closes when a sub-screen is entered or left.
    /// </summary>
    public GoeMaskAnimation ma;

    /// <summary>
    /// Mask that StartDrawTransEffect shows, opens and later closes in white.
    /// </summary>
    public GoeMaskAnimation Transma;

    public GoeItemEquipUpGradeActhiveController ActhiveController;

    public BriterenSkillManager2 SkillManager;

    public UISprite TransMaskSprite;

    public UIAnchor TickerAnchor;

    public UISprite TransKakuseiSpriteA;

    public UISprite TransKakuseiSpriteB;

    public UITweener TransKakuseiTweenA;

    public UITweener TransKakuseiTweenA2;

    public UITweener TransKakuseiTweenB;

    public UITweener TransKakuseiTweenB2;

    /// <summary>
    /// Minimum number of seconds that StartDrawTransEffect holds the opened mask after calling
    /// UpdateStatus. For example, if the player model loads in 0.4 s, it waits a further 1.1 s with
    /// the default of 1.5.
    /// </summary>
    public float kakuseiSpriteWaitTime = 1.5f;

    /// <summary>
    /// Preset sound effect name played as each sprite appears in StartKakuseiSpriteEffect; a null
    /// or empty value plays nothing.
    /// </summary>
    public string kakuseiSpriteSound;

    private static Dictionary<string, int> bau;

    /// <summary>
    /// Set once a leave has started, and checked by TapTopBackButton, TapSkillUpGradeButton and the
    /// back key. It is cleared only when a post fails, when the duplicate-accessory dialog closes,
    /// or after the pet-scene fade.
    /// </summary>
    private bool TapBack;

    /// <summary>
    /// Current sub-screen. TapSecondBackButton, the back-key routing, help-button placement and the
    /// orientation-dependent layout all branch on it.
    /// </summary>
    public SCENE_TYPE SceneType;

    public enum SCENE_TYPE
    {
        STATUS,
        CHANGE,
        UPGRADE,
        SKILL,
        PET,
        PET_UPGRADE,
        PET_EVOLITION
    }

    /// <summary>
    /// When true, the back key confirms the status popup instead of navigating.
    /// </summary>
    public bool DrawStatusPopup;

    /// <summary>
    /// True from the start of a change or pet transition until WaitChangeEquip or one of the
    /// Wait*Tween coroutines clears it; taps that open another sub-screen are ignored while it is
    /// set.
    /// </summary>
    public bool WaitEqipChangeTween;

    /// <summary>
    /// Set when an upgrade or evolution panel slides in, and cleared by WaitChangeEquip 0.31 s
    /// later.
    /// </summary>
    public bool WaitEqipUpGradeTween;

    /// <summary>
    /// One-shot request that UpdatePetModel consumes: if a pet avatar exists, it is destroyed and
    /// rebuilt instead of being reused.
    /// </summary>
    public bool isPetUpdate;

    /// <summary>
    /// When set before a transition ends, WaitChangeEquip runs StartDrawTransEffect, which clears
    /// the flag at its end. While it is set, the back key is ignored.
    /// </summary>
    public bool DrawTransEffect;

    /// <summary>
    /// While true, the back key is ignored.
    /// </summary>
    public bool DrawPetUpGradeEffect;

    /// <summary>
    /// Set by SceneInit when the scene is entered in the EQUIP flow with a nonzero
    /// MixedItemCategory; StartDrawScene then opens the change screen directly.
    /// </summary>
    private bool cameMixed;

    /// <summary>
    /// Copied from GoeDynamicStatusManager and cleared there during SceneInit, so the request is
    /// acted on once. PRINCESS_ONLY makes StartDrawScene open the princess panel.
    /// </summary>
    public GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE gotoEquipItemMasterState = GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.NONE;

    /// <summary>
    /// DrawEquipChange casts these values straight to ITEM_CATEGORY, so WEAPON through P_ACCSE_1
    /// must keep their order. P_ACCSE_2 is remapped to P_ACCSE_1 before the cast.
    /// </summary>
    public enum ITEM_TYPE
    {
        WEAPON,
        ACCSE,
        PRINCESS,
        P_ACCSE_1,
        P_ACCSE_2,
    }

    public enum TICKER_POS
    {
        NORMAL,
        FRONT,
    }

    /// <summary>
    /// The Equip* IDs are a baseline snapshot of the deck taken in SceneInit and refreshed by
    /// FinPostChangePet. TapTopBackButton and PostChangeEquip compare them with SelectDeckInfo to
    /// detect and send changes.
    /// </summary>
    public int EquipWeaponID;

    public int EquipAccseID;

    public int EquipPrincessID;

    /// <summary>
    /// Allocated in Awake with MaxPrincessAcceNum entries in play mode; only slots 0 and 1 are read
    /// or written here.
    /// </summary>
    public int[] EquipPrincessAccseID;

    public int EquipSupporterID;

    /// <summary>
    /// Zero-based deck index; GoeDynamicStatusManager.SelectDeck is one-based, so deck 3 becomes
    /// index 2.
    /// </summary>
    public int SelectDeckIndex;

    /// <summary>
    /// Weapon the user currently has equipped, read separately from the deck in SceneInit and set
    /// to the deck weapon after a successful pet post.
    /// </summary>
    public int CurrentEquipWeaponID;

    /// <summary>
    /// Each avatar field is null when no avatar exists; the Destory*Avata methods null it after
    /// destroying the avatar.
    /// </summary>
    public BriterenAvatar Princess;

    public BriterenAvatar Player;

	public BriterenAvatar Pet;

    /// <summary>
    /// 現在のデッキ情報
    /// </summary>
    public GoeDeckInfo SelectDeckInfo;

    public GoeHelpButton HelpButton;

    /// <summary>
    /// True during the opening fade and for 0.31 s after back-key presses and screen switches.
    /// While set, the back key and the change/pet buttons do nothing.
    /// </summary>
    private bool WaitBackEffect;

    private void Awake()
    {
        // The array is sized only in play mode because the size comes from a runtime singleton; in
        // edit mode it is left as it is.
        if (Application.isPlaying)
        {
            EquipPrincessAccseID = new int[GoeDynamicStatusManager.Instance.MaxPrincessAcceNum];
        }
        // The loading and transformation blockers start off and are turned on only while a model
        // load or the transformation effect runs.
        AllStioCollider.enabled = false;
        TransMaskCollider.enabled = false;
        TransMaskSprite.enabled = false;

        gotoEquipItemMasterState = GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.NONE;
        // Sets the ticker depth for the current orientation right away; in edit mode the call
        // returns immediately.
        UpdateSupporterTickerAnchor();
    }

    private void OnEnable()
    {
        // Subscribes while enabled and unsubscribes in OnDisable, so the static event never calls
        // a disabled scene.
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

    private void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }

	/// <summary>
	/// Scene初期化.
	/// </summary>
	public override void SceneInit()
	{
        // Held until StartDrawScene has finished fading in.
        WaitBackEffect = true;
        Mask.enabled = false;
        MaskCollider.enabled = false;
		UpdateBackButtonTitle(2003009);
        // In the EQUIP flow the deck comes from the temporary deck list, unless MixedItemCategory
        // is nonzero. In that case the saved deck SelectDeck-1 is used and also recorded as
        // SelectEquipChangeDeck. Outside the EQUIP flow the saved deck SelectDeck-1 is always
        // used.
        if (GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
        {
            if (GoeDynamicStatusManager.Instance.MixedItemCategory != 0)
            {
                cameMixed = true;
                GoeDynamicStatusManager.Instance.SelectEquipChangeDeck = GoeDynamicStatusManager.Instance.SelectDeck - 1;
                SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck - 1);
                SelectDeckIndex = GoeDynamicStatusManager.Instance.SelectDeck - 1;
            }
            else
            {
                SelectDeckInfo = GoeDynamicStatusManager.Instance.TempDeckInfo[GoeDynamicStatusManager.Instance.SelectEquipChangeDeck];
                SelectDeckIndex = GoeDynamicStatusManager.Instance.SelectEquipChangeDeck;
            }
        }
        else
        {
            // The request is copied and then reset on the manager so that a later entry does not
            // repeat it.
            if (GoeDynamicStatusManager.Instance.gotoEquipItemMasterState != GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.NONE)
            {
                gotoEquipItemMasterState = GoeDynamicStatusManager.Instance.gotoEquipItemMasterState;
                GoeDynamicStatusManager.Instance.gotoEquipItemMasterState = GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.NONE;
            }

            SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo(GoeDynamicStatusManager.Instance.SelectDeck - 1);
            SelectDeckIndex = GoeDynamicStatusManager.Instance.SelectDeck - 1;
        }
        // A WeaponID of 0 is treated as an empty deck and filled from the user's current weapon,
        // accessory, dress and two princess accessories; SupporterID is left as it is.
        if(SelectDeckInfo.WeaponID == 0)
        {
            SelectDeckInfo.WeaponID   = GoeUserStatusManager.Instance.GetWeaponItemId();
            SelectDeckInfo.AccesID    = GoeUserStatusManager.Instance.GetAcceItemId();
            SelectDeckInfo.DressID    = GoeUserStatusManager.Instance.GetPrincessItemId();
            SelectDeckInfo.PrincessAccesID[0] = GoeUserStatusManager.Instance.GetPrincessAcceItemId(0);
            SelectDeckInfo.PrincessAccesID[1] = GoeUserStatusManager.Instance.GetPrincessAcceItemId(1);
        }
		// The baseline is taken after the fill-in above, so filled values do not count as edits
		// when the user leaves.
		EquipWeaponID    = SelectDeckInfo.WeaponID;
		EquipAccseID     = SelectDeckInfo.AccesID;
		EquipPrincessID  = SelectDeckInfo.DressID;
		EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
		EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
		EquipSupporterID = SelectDeckInfo.SupporterID;
        CurrentEquipWeaponID = GoeUserStatusManager.Instance.GetWeaponItemId();
        // All three avatars are requested before the status and sub-panels are initialised; each
        // request restarts the single load waiter.
        UpdateModel();
        Status.UpdateStatusScene();

        EquipChange.SceneInit();

        ItemUpGrade.SceneInit();

        PetChange.SceneInit();

        PetUpGrade.SceneInit();

        TutorialController.CheckTutorials();

        HelpButton.HelpID = 2;
        // Places the help button for SceneType, which is still at its value from the previous
        // visit or its default.
        UpdateHelpButtonPos();

        TickerRoot.SetActive(false);

        // The rest of the opening, including panel activation, the cameMixed jump and the fade-in,
        // runs in this coroutine.
        StartCoroutine( StartDrawScene() );
	}

	/// <summary>
	/// Scene終了.
	/// </summary>
    public override void SceneRelease()
    {
        // Only reports to the scene manager that release has finished; avatars and icons are
        // cleaned up in ChangeScene instead.
        GoeSceneManager.Instance.FinSceneRelease();
    }

	/// <summary>
	/// 画面の向きの変更.
	/// </summary>
	public override void ChangeScreenRotation( GoeSceneManager.SCREEN_ACPECT screenAspect )
	{
        // Each sub-panel is rotated first, and then the positions that depend on SceneType and
        // orientation are recomputed.
        Status.ChangeScreenRotation(screenAspect);

        SkillUpGrade.ChangeScreenRotation(screenAspect);
	
        if ( GoeRssGui != null )
        {
			GoeRssGui.ChangeScreenRotationStretch( screenAspect );
		}
		
        EquipChange.ChangeScreenRotation();
        
        ItemUpGrade.ChangeScreenRotation();

        TutorialController.ChangeScreenRotation();
        
        PetChange.ChangeScreenRotation();
        
        PetUpGrade.ChangeScreenRotation();
        
        UpdateDeckNoPos();

        // The supporter ticker is re-laid out only on pet screens, the skill screen, or the status
        // screen while it shows its pet tab.
        if( SceneType == SCENE_TYPE.PET
        || SceneType == SCENE_TYPE.PET_UPGRADE
        || SceneType == SCENE_TYPE.SKILL 
        || ( SceneType == SCENE_TYPE.STATUS && Status.StatusType == GoeItemEquipStatus.STATUS_TYPE.PET ) )
        {
            Status.SupporterEicker.ChangeRotationTicker();
        }

        UpdateHelpButtonPos();

        UpdateSupporterTickerAnchor();

        // The skill manager has a fixed local position for each orientation, with the same z of
        // -3000.
        if ( screenAspect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            SkillManager.transform.localPosition = new Vector3(220, -100, -3000);
        }
        else
        {
            SkillManager.transform.localPosition = new Vector3(0, 93, -3000);
        }
	}

    /// <summary>
    /// Sceneの追加.
    /// </summary>
    public IEnumerator StartDrawScene()
    {
        DrawAddScene();
        // One short wait before objects are activated, so that DrawAddScene's work is in place
        // first.
        yield return new WaitForSeconds(0.01f);
        // All panels are switched off, and then only the status panel is switched on.
        ActhiveController.AllNotActhive();
        ActhiveController.SetActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.STATUS);
        // Opens the change screen on the weapon category with the mixed subcategory. It then
        // clears MixedItemCategory and sets NextAddScene to STAGE_SELECT, so PostChangeEquip and
        // ChangeScene treat this visit as outside the EQUIP flow: changes are saved to the user
        // deck and posted.
        if( cameMixed )
        {
            ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE);
            SceneType = SCENE_TYPE.CHANGE;
            EquipChange.ChangeItemCategory(GoeItemEquipChangeParamater.ITEM_CATEGORY.WEAPON, GoeDynamicStatusManager.Instance.MixedItemCategory );
            WaitEqipChangeTween = true;
            EqipChangeTween.Play(true);
            SecondBackButtonTween.Play(true);
            HelpButton.gameObject.SetActive(false);
            StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.NONE));

            UpdateMask( true );

            GoeDynamicStatusManager.Instance.MixedItemCategory = 0;
            GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
        }
        
        // Only PRINCESS_ONLY triggers an action, which switches the status panel to the princess.
        if( gotoEquipItemMasterState != GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.NONE
        && gotoEquipItemMasterState == GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.PRINCESS_ONLY )
        {
            Status.TapPrincessButton();
        }

        // Input stays blocked by WaitBackEffect until the fade-in time has passed.
        GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
        yield return new WaitForSeconds( GoeDynamicStatusManager.Instance.FadeTime );
        WaitBackEffect = false;
    }

    /// <summary>
    /// Destroys the three avatars by their fixed names; each one is skipped if its field is already
    /// null.
    /// </summary>
    public void DestoryAvata()
    {
        DestoryPlayerAvata();
        DestoryPrincessAvata();
        DestoryPetAvata();
    }
    
    public void DestoryPlayerAvata()
    {
        if( Player != null )
        {
            // The name must match the one passed to CreatePlayerEmptyAvatar in UpdatePlayerModel.
            GoeAvatarManager.Instance.DestroyAvatar ("EquipPlayer");
            Player = null;
        }
    }
    
    public void DestoryPrincessAvata()
    {
        if( Princess != null )
        {
            GoeAvatarManager.Instance.DestroyAvatar ("EquipPrincess");
            Princess = null;
        }
    }

	public void DestoryPetAvata()
	{
		if( Pet != null )
		{
			GoeAvatarManager.Instance.DestroyAvatar("EquipPet");
			Pet = null;
		}
	}

    private void StartWaitLoadModel()
    {
        // Each Update*Model call comes through here. Stopping by name before starting again keeps
        // only one WaitLoadModel running, and the colliders stay on until the last requested model
        // has loaded.
        StopCoroutine("WaitLoadModel");
        AllStioCollider.enabled = true;
        StartCoroutine("WaitLoadModel");
    }
    
    private IEnumerator WaitLoadModel()
    {
        // Polls once per fixed update until CheckModelLoading is true, then removes the input
        // blocker.
        while(!CheckModelLoading())
        {
            yield return new WaitForFixedUpdate();
        }
        AllStioCollider.enabled = false;
    }

    public void UpdateModel()
    {
        // Each call starts a load wait, and UpdatePetModel may also create its avatar
        // asynchronously.
        UpdatePlayerModel();
        UpdatePrincessrModel();
		UpdatePetModel();
    }

    /// <summary>
    /// プレイヤーモデルの更新.
    /// </summary>
    public void UpdatePlayerModel()
    {
        // The job comes from the deck's weapon, and GetSkillLevel takes a zero-based index, so job
        // 2 reads the level at index 1.
        int jobID     = GoeUserStatusManager.Instance.GetJobFromWeaponID(SelectDeckInfo.WeaponID);
        int skillLv   = GoeUserStatusManager.Instance.GetSkillLevel( jobID - 1 );
        // All three avatars are parented to this scene at local x -5000 on renderer layer 8.
        Player = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar ("EquipPlayer", jobID , SelectDeckInfo.WeaponID, skillLv, true);
        Player.transform.parent = transform;
        Player.transform.localPosition = new Vector3(-5000, 0, 0);
        Player.gameObject.SetActive(true);
        Player.SetRendererLayer(8);
        // Restarts the load waiter so that the new player counts toward CheckModelLoading.
        StartWaitLoadModel();
    }

    /// <summary>
    /// プリンセスモデルの更新.
    /// </summary>
    public void UpdatePrincessrModel()
    {
        Princess = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar ("EquipPrincess" , SelectDeckInfo.DressID, SelectDeckInfo.PrincessAccesID[0], SelectDeckInfo.PrincessAccesID[1],true );
        Princess.transform.parent = transform;
        Princess.transform.localPosition = new Vector3(-5000, 0, 0);
        Princess.gameObject.SetActive(true);
        Princess.SetRendererLayer(8);
        StartWaitLoadModel();
    }

    /// <summary>
    /// パートナーモデルの更新.
    /// </summary>
    public void UpdatePetModel()
    {
        // A SupporterID of 0 or below means no partner: any existing pet avatar is removed and no
        // load wait is started.
        if(SelectDeckInfo.SupporterID <= 0)
        {
            DestoryPetAvata();
            return;
        }

        // isPetUpdate is consumed only when a pet avatar exists; otherwise it stays set for a
        // later call.
        if( Pet != null && isPetUpdate )
        {
            isPetUpdate = false;
            DestoryPetAvata();
        }

        // The waiter starts before the coroutine assigns Pet. When Pet is null at this point,
        // CheckModelLoading keeps returning false until the new avatar exists and has loaded.
        StartWaitLoadModel();
		StartCoroutine( CreatePetAvatar());
    }

	private IEnumerator CreatePetAvatar()
	{
		// Waits for the manager's creation coroutine to finish, then fetches the result by the
		// same name.
		yield return StartCoroutine( GoeAvatarManager.Instance.CreatePetEmptyAvatar( gameObject, "EquipPet", SelectDeckInfo.SupporterID,      
		                                                Vector3.zero, Quaternion.identity ) );

		Pet = GoeAvatarManager.Instance.GetAvatar( "EquipPet", true );                                            

		Pet.transform.parent        = transform;
		Pet.transform.localPosition = new Vector3(-5000, 0, 0);
		Pet.gameObject.SetActive(true);
		Pet.SetRendererLayer(8);
        
        // If the status panel is showing the pet, its model view is refreshed, because the pet can
        // arrive after the Status.UpdateModel call in UpdateStatus.
        if( Status.StatusType == GoeItemEquipStatus.STATUS_TYPE.PET )
        {
            Status.UpdateModel();
        }
	}

    /// <summary>
    /// モデルの読み込み確認.
    /// </summary>
    public bool CheckModelLoading()
    {
        // Returns true only when the player and princess exist and report loaded, the pet does too
        // when SupporterID is nonzero, and the manager also holds avatars named "princess" and
        // "player".
        if( Player == null || ( !Player.CheckLoading() ) )
        {
            return false;
        }

        if( Princess == null || ( !Princess.CheckLoading() ) )
        {
            return false;
        }

		if( SelectDeckInfo.SupporterID != 0 )
		{
			if( Pet == null || ( !Pet.CheckLoading() ) )
			{
				return false;
			}
		}

        if( GoeAvatarManager.Instance.GetAvatar("princess", false) == null )
        {
            return false;
        }

        if( GoeAvatarManager.Instance.GetAvatar("player", false) == null )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// プリンセスアクセサリー２つ同じ時の警告ダイアログ.
    /// </summary>
    private void WarningPrinncessAccseDialog(NorvaLix.CallBackType Type)
    {
        // Callback for the duplicate princess accessory dialog. It empties slot 1 in the deck, the
        // change panel and the equip dialog, clears TapBack so the user can leave again, and
        // rebuilds avatars and status.
        GoePopUpManager.Instance.RemoveDialog();
        SelectDeckInfo.PrincessAccesID[1] = 0;
        EquipChange.EquipPrincessAccseID[1] = 0;
        ItemUpGrade.EquipDialog.SetEquipPrincessAccseID(1, 0);
        TapBack = false;

        UpdateStatus();
    }

    public void UpdateDeckNoPos()
    {
        // On pet-related screens in horizontal layout, the deck number is raised 40 units; in
        // every other case it sits at the origin.
        if( SceneType == SCENE_TYPE.PET
        || SceneType == SCENE_TYPE.PET_UPGRADE
        || SceneType == SCENE_TYPE.PET_EVOLITION
        || ( SceneType == SCENE_TYPE.STATUS && Status.StatusType == GoeItemEquipStatus.STATUS_TYPE.PET ) )
        {
            if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
            {
                DeckNoRoot.transform.localPosition = new Vector3( 0,40, 0 );
            }
            else
            {
                DeckNoRoot.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            DeckNoRoot.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// パートナーチケットアンカーのDepth位置を更新.
    /// </summary>
    public void UpdateSupporterTickerAnchor()
    {
        // The first condition that holds sets the depth, in this order: equip confirmation dialog,
        // sort filter, pet confirmation dialog, pet preview, default. For example, a horizontal
        // screen with the equip dialog open gets -10 even if the pet preview is also shown.
        if( Application.isPlaying == false )
        {
            return;
        }

        if( EquipChange.ItemConfirmationDialog.DrawItemConfirmationDialog  )
        {
            if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
            {
                TickerAnchor.depthOffset = -10;
            }
            else
            {
                TickerAnchor.depthOffset = -7;
            }
        }
        else if( EquipChange.SortFilter != null )
        {
            if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
            {
                TickerAnchor.depthOffset = -10;
            }
            else
            {
                TickerAnchor.depthOffset = -8;
            }
        }
        else if( PetChange.ConfirmationDialog.DrawItemConfirmationDialog  )
        {
            if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
            {
                TickerAnchor.depthOffset = -10;
            }
            else
            {
                TickerAnchor.depthOffset = -7;
            }
        }
        else if( Status.DrawPetPreView )
        {
            if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
            {
                TickerAnchor.depthOffset = -7;
            }
            else
            {
                TickerAnchor.depthOffset = -4;
            }
        }
        else
        {
            if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL )
            {
                TickerAnchor.depthOffset = -8;
            }
            else
            {
                TickerAnchor.depthOffset = -6;
            }
        }
    }

    private IEnumerator WaitFadePetScene()
    {
        // Fades to black, returns the status panel from the pet view behind the black screen, and
        // restores the colliders. TapBack is cleared only after the fade-in, so the user cannot
        // leave during the transition.
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
        Status.PetBack();
        UpdateDeckNoPos();
        TickerRoot.SetActive(false);
        BackButtonCollider.enabled = true;
        // Re-enables the help collider that TapTopBackButton disabled.
        HelpButton.bCollider.enabled = true;
        yield return new WaitForSeconds(0.01f);
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
        yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);
        TapBack = false;
    }

    public void TapTopBackButton()
    {
        // TapBack is set before either path and is not cleared when the scene leaves successfully,
        // so a second tap in the meantime does nothing.
        if (TapBack)
        {
            return;
        }
        TapBack = true;
        HelpButton.bCollider.enabled = false;
        
        // If any of the six IDs differs from the baseline, the deck is saved or posted first;
        // otherwise the scene leaves directly.
        if( EquipWeaponID != SelectDeckInfo.WeaponID
        ||  EquipAccseID  != SelectDeckInfo.AccesID
        ||  EquipPrincessID != SelectDeckInfo.DressID
        ||  EquipPrincessAccseID[0] != SelectDeckInfo.PrincessAccesID[0]
        ||  EquipPrincessAccseID[1] != SelectDeckInfo.PrincessAccesID[1]
        ||  EquipSupporterID != SelectDeckInfo.SupporterID )
        {
            PostChangeEquip(false);
        }
        else
        {
            StartCoroutine(ChangeScene());
        }
    }
   
    private void PostChangeEquip(bool isPet)
    {
		// Two identical nonzero princess accessories are rejected with a dialog and nothing is
		// saved. For example, [5,5] is rejected, while [5,0] and [0,0] pass.
		if ( ( SelectDeckInfo.PrincessAccesID[0] == SelectDeckInfo.PrincessAccesID[1] )
		&& (SelectDeckInfo.PrincessAccesID[0] != 0)
		&& (SelectDeckInfo.PrincessAccesID[1] != 0 ) )
		{
			CallBack.CallBack CBack = new CallBack.CallBack(this.WarningPrinncessAccseDialog);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CBack, 20000084, null);
			return;
		}

        // The EQUIP flow writes only the temporary deck entry; otherwise the saved deck at
        // SelectDeck-1 is updated.
        if (GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP)
        {
            GoeDynamicStatusManager.Instance.TempDeckInfo[GoeDynamicStatusManager.Instance.SelectEquipChangeDeck] = SelectDeckInfo;
        }
        else
        {
            GoeUserStatusManager.Instance.SetDeckInfo(SelectDeckInfo, GoeDynamicStatusManager.Instance.SelectDeck - 1);
        }

        if (GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.EQUIP)
        {
			// Each argument is -1 when unchanged and the new ID when changed. For example,
			// changing only the weapon from 100 to 200 sends (200,-1,-1,-1,-1,-1), and removing an
			// item sends 0, which is distinct from -1.
			int WeaponID = -1;
			if (EquipWeaponID != SelectDeckInfo.WeaponID)
			{
				WeaponID = SelectDeckInfo.WeaponID;
			}
			
			int AcceID = -1;
			if (EquipAccseID != SelectDeckInfo.AccesID)
			{
				AcceID = SelectDeckInfo.AccesID;
			}
			
			int PrincessID = -1;
			if (EquipPrincessID != SelectDeckInfo.DressID)
			{
				PrincessID = SelectDeckInfo.DressID;
			}
			
			int PrincessAccse1ID = -1;
			if (EquipPrincessAccseID[0] != SelectDeckInfo.PrincessAccesID[0])
			{
				PrincessAccse1ID = SelectDeckInfo.PrincessAccesID[0];
			}
			
			int PrincessAccse2ID = -1;
			if (EquipPrincessAccseID[1] != SelectDeckInfo.PrincessAccesID[1])
			{
				PrincessAccse2ID = SelectDeckInfo.PrincessAccesID[1];
			}
			
			int SupporterID = -1;
			if (EquipSupporterID != SelectDeckInfo.SupporterID)
			{
				SupporterID = SelectDeckInfo.SupporterID;
			}

            CallBack.NetWorkCallBack eventfunc;
            // The pet variant stays in the scene after success; the equip variant leaves the
            // scene.
            if (isPet)
            {
                eventfunc = new CallBack.NetWorkCallBack(FinPostChangePet);
            }
            else
            {
                eventfunc = new CallBack.NetWorkCallBack(FinPostChangeEquip);
            }

            GalreBexVariable.Instance.ChangeUserEquip(WeaponID,
				                                            AcceID,
				                                            PrincessID,
				                                            PrincessAccse1ID,
				                                            PrincessAccse2ID,
				                                            SupporterID,
				                                            eventfunc);
        }
        else
        {
            // In the EQUIP flow there is no server call, and the same continuation runs
            // immediately.
            if (isPet)
            {
                StartCoroutine(WaitFadePetScene());
            }
            else
            {
                StartCoroutine(ChangeScene());
            }
		}
    }

    private void FinPostChangeEquip(GalreBex.ErrorCode eCode)
    {
        // On any error code, TapBack is cleared so the user can try leaving again.
        if (eCode == GalreBex.ErrorCode.s_OK)
        {
            StartCoroutine(ChangeScene());
        }
        else
        {
            TapBack = false;
        }
    }

    private void FinPostChangePet(GalreBex.ErrorCode eCode)
    {
        // On success the baseline is moved to the posted deck, so a later TapTopBackButton sees no
        // difference and does not send again.
        if(eCode == GalreBex.ErrorCode.s_OK)
        {
            // 装備情報更新
            EquipWeaponID    = SelectDeckInfo.WeaponID;
            EquipAccseID     = SelectDeckInfo.AccesID;
            EquipPrincessID  = SelectDeckInfo.DressID;
            EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
            EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];
            EquipSupporterID = SelectDeckInfo.SupporterID;
            CurrentEquipWeaponID = SelectDeckInfo.WeaponID;
            StartCoroutine(WaitFadePetScene());
        }
        else
        {
            TapBack = false;
        }
    }

    private IEnumerator ChangeScene()
    {
        // Icons and avatars are released behind a black screen. In the EQUIP flow, NextAddScene is
        // set to MEMBER_CHANGE before the scene is removed.
        yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut( GoeDynamicStatusManager.Instance.FadeTime ) );
        Status.RecyclingIcon();
        ItemConfirmationDialog.RecyclingIcon();
        ItemUpGrade.RecyclingIcon();
        EquipChange.RecyclingIcon();
        PetChange.RecyclingIcon();
        PetUpGrade.RecyclingIcon();

        Status.PetPreView.RecyclingIcon();
        
        DestoryAvata();
        if( GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP )
        {
            GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.MEMBER_CHANGE;
        }
        GoeSceneManager.Instance.RemoveScene();
    }

    /// <summary>
    /// 戻るボタンのタイトル変更.
    /// </summary>
    public void UpdateBackButtonTitle( int _id )
    {
        // The argument is a text ID that the back button resolves to its label.
        BackButtonScr.SetTitleLabel(_id);
    }

    /// <summary>
    /// 内画面戻るボタンのタイトル変更.
    /// </summary>
    public void UpdateSecondBackButtonTitle( int _id )
    {
        // The argument is a text ID passed to the inner back button.
        SecondBackButtonScr.SetTitleLabel( _id );
    }

    /// <summary>
    /// LVが足りないためのダイアログ.
    /// </summary>
    private void LVisnotEnough(NorvaLix.CallBackType Type)
    {
        // Only closes the level warning dialog; the skill screen stays closed.
        GoePopUpManager.Instance.RemoveDialog();
    }

    /// <summary>
    /// 技強化保留ボタン.
    /// </summary>
    public void TapSkillUpGradeButton()
    {
        // Ignored once a leave has started.
        if (TapBack)
        {
            return;
        }

        // Below the required player level, a dialog shows that level and the skill screen is not
        // opened.
        if (GoeUserStatusManager.Instance.GetLevel() < GoeDynamicStatusManager.Instance.DrawSkillUpGradeLevel)
        {
            ArrayList arrayList = new ArrayList();
            arrayList.Add(GoeDynamicStatusManager.Instance.DrawSkillUpGradeLevel);
            CallBack.CallBack CBack = new CallBack.CallBack(this.LVisnotEnough);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CBack, 20000040, arrayList );
            return;
        }

        ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.SKILL_UPGRADE);
        UpdateMask(true);
        SceneType = SCENE_TYPE.SKILL;
        SecondBackButtonTween.Play(true);

        // The skill screen is set up for the job given by the deck's weapon, not by the user's
        // currently equipped weapon.
        int currentJobID = GoeUserStatusManager.Instance.GetJobFromWeaponID(SelectDeckInfo.WeaponID);
        SkillUpGrade.Init(currentJobID);

        HelpButton.HelpID = 7;
        UpdateHelpButtonPos();

        Status.SetSkillUpGradeEventTicker();
    }

    /// <summary>
    /// 内画面戻るボタンをタップ.
    /// </summary>
    public void TapSecondBackButton()
    {
        // Each case reverses the entry into its screen, and a WaitChangeEquip call, where present,
        // deactivates the panel that was left once its tween is done.
        switch (SceneType)
        {
            case SCENE_TYPE.SKILL:
                {
                    // While a NorvaLixManager exists and its skill preview is not yet initialised,
                    // the tap is dropped before any state changes, so the ticker update and
                    // back-effect timer at the end are skipped too.
                    if(NorvaLixManager.Instance != null)
                    {
                        if(!NorvaLixManager.Instance.InitSkillPreView)
                        {
                            return;
                        }
                    }

                    UpdateMask(false);
                    SceneType = SCENE_TYPE.STATUS;
                    SecondBackButtonTween.Play(false);
                    SkillUpGrade.TapBackButton();
                    Status.UpdateHelpButton();
                    TickerRoot.SetActive(false);
                }
                break;
            // The change panel is deactivated by WaitChangeEquip after the 0.31 s slide-out.
            case SCENE_TYPE.CHANGE:
                UpdateMask(false);
                WaitEqipChangeTween = true;
                SceneType = SCENE_TYPE.STATUS;
                SecondBackButtonTween.Play(false);
                EqipChangeTween.Play(false);
                EquipChange.TapBackButton();
                Status.UpdateHelpButton();
                HelpButton.gameObject.SetActive(false);
                TickerRoot.SetActive(false);
                StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE));
                break;
            case SCENE_TYPE.UPGRADE:
                // The change panel is reactivated before the upgrade panel slides out, and
                // WaitChangeEquip turns off the upgrade panel afterwards.
                ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE);
                WaitEqipChangeTween = true;
                SceneType = SCENE_TYPE.CHANGE;
                // Category 201 uses a fixed title ID; other categories use CategoryTextID plus the
                // category value.
                if (EquipChange.GetSelectCategory() == 201)
                {
                    SecondBackButtonScr.StartChangeEffect(2200101);
                }
                else
                {
                    SecondBackButtonScr.StartChangeEffect(GoeGenericFunction.CategoryTextID + EquipChange.GetSelectCategory());
                }
                EqipUpGradeTween.Play(false);
                ItemUpGrade.TapBackButton();         
                EquipChange.ReCreateItemListStart();
                EquipChange.UpdateHelpButton();
                EquipChange.UpdateItemUpGradeAchievement(EquipChange.GetSelectCategory());
                HelpButton.gameObject.SetActive(false);
                Status.SetItemUpGradeEventTicker();
                StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_UPGRADE));
                break;

			// Returns from pet change to the status screen.
			case SCENE_TYPE.PET:
				StartWaitBackEffectOther();
				UpdateMask(false);
				WaitEqipChangeTween = true;
				SceneType = SCENE_TYPE.STATUS;
				SecondBackButtonTween.Play(false);
				PetChangeTween.Play(false);
				Status.UpdateHelpButton();
				PetChange.TapBackButton();
				HelpButton.gameObject.SetActive(false);
				StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE));
                break;

			// Upgrade and evolution both slide out on PetUpgradeTween and return to the pet change
			// screen.
			case SCENE_TYPE.PET_UPGRADE:
				ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE);
				WaitEqipChangeTween = true;
				SceneType = SCENE_TYPE.PET;
				SecondBackButtonScr.StartChangeEffect(4000224);
				PetUpgradeTween.Play(false);
				PetUpGrade.TapBackButton();  
				PetChange.UpdatePetChange();
                HelpButton.gameObject.SetActive(false);
				StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_UPGRADE));
				break;

			case SCENE_TYPE.PET_EVOLITION:
				StartWaitBackEffectOther();
				ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE);
				WaitEqipChangeTween = true;
				SceneType = SCENE_TYPE.PET;
				SecondBackButtonScr.StartChangeEffect(4000224);
				PetUpgradeTween.Play(false);
				PetEvelution.TapBackButton();  
				PetChange.UpdatePetChange();
                HelpButton.gameObject.SetActive(false);
				StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_EVOLUTION));
				break;
        }

        // These run after every case except the early return for an uninitialised skill preview.
        UpdateSupporterTickerAnchor();
		StartWaitBackEffectOther();
    }

    /// <summary>
    /// 装備選択ボタンをタップ.
    /// </summary>
    public void TapChangeEquipButton(GameObject gameObject)
    {
        // Ignored while a sub-screen tween or the back-effect window is active.
        if (WaitEqipUpGradeTween || WaitEqipChangeTween)
        {
            return;
        }
        if (WaitBackEffect)
        {
            return;
        }
        ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE);

        // The tapped object's name selects the item type.
        switch (gameObject.name)
        {
            case "WeaponButton":
                DrawEquipChange(ITEM_TYPE.WEAPON);
                break;
            case "AccseButton":
                DrawEquipChange(ITEM_TYPE.ACCSE);
                break;
            case "PrincessButtonBG":
                DrawEquipChange(ITEM_TYPE.PRINCESS);
                break;
            case "PrincessAccse1Button":
                DrawEquipChange(ITEM_TYPE.P_ACCSE_1);
                break;
            case "PrincessAccse2Button":
                DrawEquipChange(ITEM_TYPE.P_ACCSE_2);
                break;
        }
        UpdateMask( true );

        StartWaitBackEffectOther();
    }

    /// <summary>
    /// 選択装備変更の表示
    /// </summary>
    private void DrawEquipChange(ITEM_TYPE _type)
    {
        // The second princess accessory button sets slot 1 and uses the P_ACCSE_1 category. For
        // example, PrincessAccse2Button gives PrincessAccseNo 1 with the same list as the first
        // accessory.
        SceneType = SCENE_TYPE.CHANGE;
        if (_type == ITEM_TYPE.P_ACCSE_1)
        {
            EquipChange.PrincessAccseNo = 0;
        }
        else if (_type == ITEM_TYPE.P_ACCSE_2)
        {
            EquipChange.PrincessAccseNo = 1;
            _type = ITEM_TYPE.P_ACCSE_1;
        }
        EquipChange.ChangeItemCategory((GoeItemEquipChangeParamater.ITEM_CATEGORY)_type);
        WaitEqipChangeTween = true;
        EqipChangeTween.Play(true);
        SecondBackButtonTween.Play(true);
        HelpButton.gameObject.SetActive(false);
        StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.NONE));
        Status.SetItemUpGradeEventTicker();

        // Only while the tutorial runs and the EquipChange tutorial entry is 0: step 0 moves to 1,
        // 3 to 4, and 7 to 8; other steps are left alone.
        if (TutorialController.GetisTutorial() 
        && ( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.EquipChange ) == 0) )
        {
            if (TutorialController.GetTutorialsStep() == 0)
            {
                TutorialController.SetTutorialsStep(1);
            }
            else if (TutorialController.GetTutorialsStep() == 3)
            {
                TutorialController.SetTutorialsStep(4);
            }
            else if (TutorialController.GetTutorialsStep() == 7)
            {
                TutorialController.SetTutorialsStep(8);
            }
        }
    }

    /// <summary>
    /// 選択装備変更タッチの終了.
    /// </summary>
    private void FinEqipChangeTween()
    {
    }


	/// <summary>
	/// 選択パートナー変更ボタンをタップ.
	/// </summary>
	public void TapChangePetButton()
	{
		// Same gates as TapChangeEquipButton.
		if (WaitEqipUpGradeTween || WaitEqipChangeTween)
		{
			return;
		}
		
		if (WaitBackEffect)
		{
			return;
		}

		ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE);
		
		SceneType = SCENE_TYPE.PET;
		UpdateMask( true );
		
		// The pet list is refreshed before the panel slides in.
		PetChange.UpdatePetChange();
		UpdateSecondBackButtonTitle( 4000224 );
		
		WaitEqipChangeTween = true;
		PetChangeTween.Play(true);
		SecondBackButtonTween.Play(true);
		HelpButton.gameObject.SetActive(false);
		
		StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.NONE));
		StartWaitBackEffectOther();
	}



    public void UpdateHelpButtonPos()
    {
        // The help button keeps x and y at -50 and uses z -1600 on the status screen and -3000 on
        // all other screens.
        if (SceneType == SCENE_TYPE.STATUS)
        { 
            HelpButton.gameObject.transform.localPosition = new Vector3(-50, -50, -1600);
        }
        else if(SceneType == SCENE_TYPE.UPGRADE)
        {
            HelpButton.gameObject.transform.localPosition = new Vector3(-50, -50, -3000);
        }
        else
        {
            HelpButton.gameObject.transform.localPosition = new Vector3(-50, -50, -3000);
        }
    }

    private IEnumerator WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX _index)
    {
        UpdateHelpButtonPos();
        // 0.31 s matches the mask duration in UpdateMask and the slide-in time the flags wait for.
        yield return new WaitForSeconds(0.31f);
        // Help is hidden on the pet change screen and on the status screen's pet tab, and shown
        // everywhere else.
        if(SceneType == SCENE_TYPE.PET || (SceneType == SCENE_TYPE.STATUS && Status.StatusType == GoeItemEquipStatus.STATUS_TYPE.PET ))
        {
            HelpButton.gameObject.SetActive(false);
        }
        else
        {
            HelpButton.gameObject.SetActive(true);
        }
        // NONE means no previous panel needs to be turned off, which is the case when entering a
        // screen from status.
        if (_index != GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.NONE )
        {
            ActhiveController.SetNotActive(_index);
        }
        WaitEqipUpGradeTween = false;
        WaitEqipChangeTween = false;
        // The transformation effect, if requested, starts only after the tween flags are cleared.
        if( DrawTransEffect )
        {
            StartCoroutine( StartDrawTransEffect() );
        }
    }

    private IEnumerator StartDrawTransEffect()
    {
        // Timeline: at 0 s the blocker is turned on and two skills play. At 1 s the mask opens,
        // and sprites A and B are scheduled 1.8 s and 2.3 s later. At about 2.01 s UpdateStatus
        // rebuilds the avatars.
        TransMaskCollider.enabled = true;
        TransMaskSprite.enabled =  false;
        Transma.gameObject.SetActive(true);

        if( SkillManager != null )
        {
            SkillManager.ExecParallelAssetSkill("P_GUI_Skill:First_Evolve_Ready_Skill");
        }

        if( SkillManager != null )
        {
            SkillManager.ExecParallelAssetSkill("P_GUI_Skill:First_Evolve_SE");
        }

        yield return new WaitForSeconds(1.0f);
        TransMaskSprite.enabled = true;
        GoeMaskManager.Instance.OpenMask(Transma, 1.0f, 1.0f, Color.white);
        StartCoroutine( StartKakuseiSpriteEffect( 1.8f, TransKakuseiSpriteA, TransKakuseiTweenA, TransKakuseiTweenA2 ) );
        StartCoroutine( StartKakuseiSpriteEffect( 2.3f, TransKakuseiSpriteB, TransKakuseiTweenB, TransKakuseiTweenB2 ) );

        yield return new WaitForSeconds(1.0f + 0.01f);
        float  stime = Time.time;
        UpdateStatus();
		// Polls each end of frame until the rebuilt player reports loaded; UpdateStatus has just
		// created it, so Player is not null here.
		while(true)
		{
			if( Player.CheckLoading() == false )
			{
                yield return new WaitForEndOfFrame();
			}
			else
			{
				break;
			}
		}
        float  ntime = Time.time;
        float  loadTime = ntime - stime;
        // Pads the hold so that at least kakuseiSpriteWaitTime passes after UpdateStatus. For
        // example, a 0.3 s load with the default 1.5 s waits another 1.2 s.
        if( loadTime < kakuseiSpriteWaitTime )
        {
            yield return new WaitForSeconds(kakuseiSpriteWaitTime - loadTime );
        }
        GoeMaskManager.Instance.CloseMask(Transma, 1.0f, Color.white);
        StartCoroutine( EndKakuseiSpriteEffect( 0.3f, TransKakuseiSpriteA, TransKakuseiTweenA, TransKakuseiTweenA2 ) );
        StartCoroutine( EndKakuseiSpriteEffect( 0.3f, TransKakuseiSpriteB, TransKakuseiTweenB, TransKakuseiTweenB2 ) );
        // The 0.7 s wait matches EndKakuseiSpriteEffect's 0.3 s delay plus its 0.1 s and 0.3 s
        // steps, so both sprites are hidden before the final skill.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(0.2f);
        if( SkillManager != null )
        {
            SkillManager.ExecParallelAssetSkill("P_GUI_Skill:First_Evolve_Skill");
        }

        Player.GetBattleController().GoEventSkill( 1, false );

        // The blocker and sprite are turned off and the request flag is cleared only at the very
        // end, so the back key stays ignored for the whole effect.
        TransMaskCollider.enabled = false;
        TransMaskSprite.enabled =  false;

        DrawTransEffect = false;
    }

    private IEnumerator StartKakuseiSpriteEffect(float delay, UISprite sprite, UITweener tween, UITweener tween2)
    {
        // A delay of 0.01 s or less starts at once without a wait.
        if( delay > 0.01f )
        {
            yield return new WaitForSeconds(delay);
        }
        Transform t = sprite.transform;
        // The scale is reset to one before showing the sprite, so a later replay starts from a
        // known size.
        t.localScale = Vector3.one;
        sprite.enabled = true;

        tween.enabled = true;
        tween.Play(true);

        if( !string.IsNullOrEmpty( kakuseiSpriteSound ) )
        {
            GoeSoundManager2.Instance.PlayPresetSe(kakuseiSpriteSound, 1.0f, 1.0f );
        }

        // The second tween starts 0.2 s after the first.
        yield return new WaitForSeconds(0.2f);
        tween2.enabled = true;
        tween2.Play(true);
    }

    private IEnumerator EndKakuseiSpriteEffect(float delay, UISprite sprite, UITweener tween, UITweener tween2)
    {
        if( delay > 0.01f )
        {
            yield return new WaitForSeconds(delay);
        }
        // Reverses the start sequence: second tween first, the first tween 0.1 s later, and the
        // sprite is hidden 0.3 s after that.
        tween2.Play(false);
        yield return new WaitForSeconds(0.1f);
        tween.Play(false);
        yield return new WaitForSeconds(0.3f);
        sprite.enabled = false;
    }

    /// <summary>
    /// 装備強化の表示.
    /// </summary>
    public void DrawItemUpGrade(int id)
    {
        // Opens the upgrade panel for the given item ID; WaitChangeEquip turns off the change
        // panel after the slide-in.
        ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_UPGRADE);
        TickerRoot.SetActive(false);
        SceneType = SCENE_TYPE.UPGRADE;
        WaitEqipUpGradeTween = true;
        ItemUpGrade.SetUpGradeScene(id);
        SecondBackButtonScr.StartChangeEffect(2002000);
        EqipUpGradeTween.Play(true);
        HelpButton.gameObject.SetActive(false);
        StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE));
    }

	/// <summary>
	/// パートナー強化の表示.
	/// </summary>
	public void DrawSupporterItemUpGrade(int id)
	{
		// The help button is shown right away with its own ID, and WaitChangeEquip keeps it shown
		// because PET_UPGRADE is not a hidden case.
		ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_UPGRADE);

		SceneType = SCENE_TYPE.PET_UPGRADE;
		WaitEqipUpGradeTween = true;

		PetUpGrade.SetUpGradeScene(id);
		
		SecondBackButtonScr.StartChangeEffect(2017031);

		PetUpgradeTween.Play(true);
        HelpButton.gameObject.SetActive(true);
        HelpButton.HelpID = 41;
		StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE));
	}
	
	
	/// <summary>
	/// パートナー 進化の表示.
	/// </summary>
	public void DrawSupporterEvolution(int id)
	{
		// Evolution reuses PetUpgradeTween, and WaitChangeEquip turns off the pet change panel
		// afterwards.
		ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_EVOLUTION);

		SceneType = SCENE_TYPE.PET_EVOLITION;
		WaitEqipUpGradeTween = true;

		PetEvelution.SetEvolutionScene (id);
		
		SecondBackButtonScr.StartChangeEffect(2017147);

		PetUpgradeTween.Play(true);
		HelpButton.gameObject.SetActive(true);
        HelpButton.HelpID = 49;
		StartCoroutine(WaitChangeEquip(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE));
	}

    private void UpdateMask(bool _state)
    {
         // Both directions use 0.31 s, the same duration that WaitChangeEquip and
         // WaitBackEffectFunction wait.
         if (_state)
         {
             GoeMaskManager.Instance.OpenMask(ma, 0.31f, 0.75f);
         }
         else
         {
             GoeMaskManager.Instance.CloseMask(ma, 0.31f);
         }
    }
    
    /// <summary>
    /// ステータスの更新.
    /// </summary>
    public void UpdateStatus()
    {
        // Destroys and rebuilds all three avatars so that each fixed avatar name is created afresh
        // from SelectDeckInfo. The status panel's model view and values are then refreshed.
        DestoryAvata();
        UpdateModel();
        Status.UpdateModel();
        Status.UpdateStatusScene();
    }

    /// <summary>
    /// ステータスから装備強化の戻る.
    /// </summary>
    public void BackEquipForUpGrade()
    {
        // Goes from upgrade back to change and refreshes the change list, status values and player
        // parameters. This path uses WaitItemUpGradeTween instead of WaitChangeEquip, so help
        // visibility is left as it is and no transformation effect is started.
        ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.EQUIP_CHANGE);
        WaitEqipChangeTween = true;
        SceneType = SCENE_TYPE.CHANGE;
        SecondBackButtonScr.StartChangeEffect(GoeGenericFunction.CategoryTextID + EquipChange.GetSelectCategory() );
        EqipUpGradeTween.Play(false);
        ItemUpGrade.TapBackButton();
        EquipChange.AllResetScene();
        Status.UpdateStatusScene();
        NorvaLixManager.Instance.UpdatePlayerParam();
        StartCoroutine(WaitItemUpGradeTween());
    }

	/// <summary>
	/// ステータスからパートナー強化の戻る.
	/// </summary>
	public void BackEquipForPetUpGrade()
	{
		// Pet counterpart of BackEquipForUpGrade, returning to pet change and turning off the
		// upgrade panel after 0.32 s.
		ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE);
		WaitEqipChangeTween = true;
		SceneType = SCENE_TYPE.PET;
        SecondBackButtonScr.StartChangeEffect(4000224);
		PetUpgradeTween.Play(false);
		PetUpGrade.TapBackButton();
		PetChange.AllResetScene();
		Status.UpdateStatusScene();
		NorvaLixManager.Instance.UpdatePlayerParam();
		StartCoroutine(WaitSupporterUpGradeTween());
	}

    private IEnumerator WaitItemUpGradeTween()
    {
        // Waits just past the 0.31 s slide, then turns off the panel. Only WaitEqipChangeTween is
        // cleared here.
        yield return new WaitForSeconds(0.32f);
        ActhiveController.SetNotActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.ITEM_UPGRADE );
        WaitEqipChangeTween = false;
    }

	private IEnumerator WaitSupporterUpGradeTween()
	{
		yield return new WaitForSeconds(0.32f);
		ActhiveController.SetNotActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_UPGRADE );
		WaitEqipChangeTween = false;
	}

	private IEnumerator WaitSupporterEvolutionTween()
	{
		yield return new WaitForSeconds(0.32f);
		ActhiveController.SetNotActive( GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_EVOLUTION );
		WaitEqipChangeTween = false;
	}

    /// <summary>
    /// 装備強化からステータスの戻る.
    /// </summary>
    public void BackStatusForUpGrade()
    {
        // Jumps from upgrade straight to status: both stacked panels are closed, the status tween
        // is reset and replayed, and the avatars are rebuilt.
        SceneType = SCENE_TYPE.STATUS;
        SecondBackButtonTween.Play(false);
        UpdateMask(false);
        EquipChange.UpdateSecondMask(false);
        EquipChange.TapBackButton();
        ItemUpGrade.TapBackButton();
        EquipStatusTween.Reset();
        EquipStatusTween.Play(true);
        UpdateStatus();
        StartCoroutine(WaitItemUpGradeTween());
    }
    
    /// <summary>
    /// パートナー強化からステータスの戻る.
    /// </summary>
    public void BackStatusForPetUpGrade()
    {
        // Pet counterpart of BackStatusForUpGrade: it closes pet upgrade and pet change, resets
        // pet change, replays the pet status tween and rebuilds the avatars.
        SceneType = SCENE_TYPE.STATUS;
        SecondBackButtonTween.Play(false);
        UpdateMask(false);
        PetUpGrade.UpdateSecondMask(false);
        PetUpGrade.TapBackButton();
        PetChange.TapBackButton();
        PetChange.ResetScene();
        PetStatusTween.Reset();
        PetStatusTween.Play(true);
        UpdateStatus();
        StartCoroutine(WaitSupporterUpGradeTween());
    }

    /// <summary>
    /// パートナー進化からステータスの戻る.
    /// </summary>
    public void BackStatusForPetEvolution()
    {
        // Same as BackStatusForPetUpGrade, but closes the evolution panel and turns it off through
        // WaitSupporterEvolutionTween.
        SceneType = SCENE_TYPE.STATUS;
        SecondBackButtonTween.Play(false);
        UpdateMask(false);
        PetUpGrade.UpdateSecondMask(false);
        PetEvelution.TapBackButton();
        PetChange.TapBackButton();
        PetChange.ResetScene();
        PetStatusTween.Reset();
        PetStatusTween.Play(true);
        UpdateStatus();
        StartCoroutine(WaitSupporterEvolutionTween());
    }

    /// <summary>
    /// Tapバックフラグを取得.
    /// </summary>
    public bool GetTapBack()
    {
        // Lets other panels check whether a leave is in progress.
        return TapBack;
    }


    /// <summary>
    /// 戻るボタン演出待ちを開始.
    /// </summary>
    public void StartWaitBackEffectOther()
    {
        // Restarting the timer measures the 0.31 s window from the latest call.
        WaitBackEffect = true;
        StopCoroutine("WaitBackEffectFunction");
        StartCoroutine("WaitBackEffectFunction");
    }
    
    #region InputEvent
    /// <summary>
    /// Back Buttonが押された
    /// </summary>
    public void inputBackButtonEvent()
    {
        // Each guard drops the press completely: models still loading, an effect playing, a leave
        // in progress, a tutorial, an open popup, or the back-effect window.
        if (!CheckModelLoading())
        {
            return;
        }

        if( DrawPetUpGradeEffect )
        {
            return;
        }

        if( DrawTransEffect )
		{
			return;
		}

        if ( TapBack )
        {
            return;
        }

        if ( TutorialController.GetisTutorial() )
        {
            return;
        }
        if ( GoePopUpManager.Instance.CheckDrawPopUp() )
        {
            return;
        }
        if ( WaitBackEffect )
        {
            return;
        }

        // Inside the upgrade, pet upgrade, evolution and change screens, the press is also dropped
        // while a post or effect is running.
        if (SceneType == SCENE_TYPE.UPGRADE)
        {
            if ( ItemUpGrade.UpGradePosting )
            {
                return;
            }

            if ( ItemUpGrade.DrawUpGradeEffect )
            {
                return;
            }
        }
        else if(SceneType == SCENE_TYPE.PET_UPGRADE)
        {
            if( PetUpGrade.UpGradePosting )
            {
                return;
            }
            
            if( PetUpGrade.DrawUpGradeEffect )
            {
                return;
            }
        }
        else if(SceneType == SCENE_TYPE.PET_EVOLITION )
        {
            if( PetEvelution.isEvolutionEffect )
            {
                return;
            }
        }
        else if(SceneType == SCENE_TYPE.CHANGE )
        {
            if( EquipChange.ItemConfirmationDialog.ItemGrantUpgradeCheckDialog.DrawUpGradeEffect )
            {
                return;
            }
        }


        // Input is blocked before dispatch, and the timer below releases the block 0.31 s later.
        WaitBackEffect = true;
        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);

        // Only the innermost open layer is closed per press. For example, on the upgrade screen
        // with the material dialog and its drum reel both open, one press cancels only the reel.
        if ( DrawStatusPopup )
        {
            Status.StatusPopupScr.TapOkButton();
        }
        else if (SceneType == SCENE_TYPE.STATUS)
        {
            if(Status.DrawPetPreView)
            {
                Status.PetPreView.TapPetBackButton();
            }
            else
            {
                // With no pet preview open, the status screen's back key behaves like the top back
                // button and may save, post and leave.
                TapTopBackButton();
            }
        }
        else if (SceneType == SCENE_TYPE.SKILL)
        {
            TapSecondBackButton();
        }
        else if (SceneType == SCENE_TYPE.CHANGE)
        {
            if ( EquipChange.ItemConfirmationDialog.ItemGrantUpgradeCheckDialog.DrawItemGrantUpgradeCheckDialog )
            {
                EquipChange.ItemConfirmationDialog.ItemGrantUpgradeCheckDialog.TapCancelButton();
            }
            else if ( EquipChange.ItemConfirmationDialog.DrawItemConfirmationDialog )
            {
                EquipChange.ItemConfirmationDialog.CloseDialog();
            }
            else if (EquipChange.SortFilter != null)
            {
                EquipChange.SortController.InputBackButton();
            }
            else
            {
                TapSecondBackButton();
            }
        }
        else if (SceneType == SCENE_TYPE.UPGRADE)
        {
            if (ItemUpGrade.MaterialSetDialog.DramReel.DrawDramReel)
            {
                ItemUpGrade.MaterialSetDialog.DramReel.TapCancelButton();
            }
            else
            {
                if (ItemUpGrade.MaterialSetDialog.DrawMaterialSetDialog)
                {
                    ItemUpGrade.MaterialSetDialog.CloseDialog();
                }
                else
                {
                    if ( ItemUpGrade.UpGradeConfirmationDialog.DrawUpGradeConfirmationDialog )
                    {
                        ItemUpGrade.UpGradeConfirmationDialog.CloseUpGradeConfirmationDialog();
                    }
                    else 
                    {
                        if (ItemUpGrade.EquipDialog.DrawItemEquipCheckDialog)
                        {
                            ItemUpGrade.EquipDialog.TapCancelButton();
                        }
                        else
                        {
                            if (ItemUpGrade.SortFilter != null)
                            {
                                ItemUpGrade.SortController.InputBackButton();
                            }
                            else
                            {
                                TapSecondBackButton();
                            }
                        }
                    }
                }
            }
        }
        else if (SceneType == SCENE_TYPE.PET)
        {
            if(Status.DrawPetPreView)
            {
                Status.PetPreView.TapPetBackButton();
            }
            else
            {
                if(PetChange.ConfirmationDialog.DrawItemConfirmationDialog)
                {
                    PetChange.ConfirmationDialog.CloseDialog();
                }
                else
                {
                    TapSecondBackButton();
                }
            }
        }
        else if (SceneType == SCENE_TYPE.PET_UPGRADE)
        {
            if(PetUpGrade.MaterialSetDialog.DramReel.DrawDramReel)
            {
                PetUpGrade.MaterialSetDialog.DramReel.TapCancelButton();
            }
            else
            {
                if(PetUpGrade.MaterialSetDialog.DrawMaterialSetDialog)
                {
                    PetUpGrade.MaterialSetDialog.CloseDialog();
                }
                else
                {
                    if( PetUpGrade.UpGradeConfirmationDialog.DrawUpGradeConfirmationDialog ) 
                    {
                        PetUpGrade.UpGradeConfirmationDialog.CloseUpGradeConfirmationDialog();
                    }    
                    else 
                    {
                        if(PetUpGrade.EquipDialog.DrawItemEquipCheckDialog)
                        {
                            PetUpGrade.EquipDialog.TapCancelButton();
                        }
                        else
                        {
                            if(PetUpGrade.DrawPetUpGradeConfirmation)
                            {
                                PetUpGrade.TapUpGradeCancelButton();
                            }
                            else
                            {
                                TapSecondBackButton();
                            }
                        }
                    }
                }
            }
        }
        else if (SceneType == SCENE_TYPE.PET_EVOLITION)
        {
            if(PetEvelution.DrawEvolutionSupporterCheckDialog)
            {
                PetEvelution.PetEvolutionCheckDialog.TapCancelButton();
            }
            else 
            {
                TapSecondBackButton();
            }
        }

        // Restarts the release timer for this press.
        StopCoroutine("WaitBackEffectFunction");
        StartCoroutine("WaitBackEffectFunction");
    }

	private IEnumerator WaitBackEffectFunction()
	{
		// Clears the block 0.31 s after the last restart.
		yield return new WaitForSeconds(0.31f);
 		WaitBackEffect = false;
	}

    public void ClearWaitBackEffect()
    {
        // Lets other panels end the back-effect window early.
        WaitBackEffect = false;
    }

    public bool GetWaitBackEffect()
    {
        // True while a change tween or the back-effect window is active; WaitEqipUpGradeTween is
        // not considered.
        bool ret = false;
        if ( WaitEqipChangeTween || WaitBackEffect )
        {
            ret = true;
        }
        return ret;
    }

    public void UpdateRotation( bool isH )
    {
        // Applies the chosen orientation to every stretch component under this scene;
        // GetComponentsInChildren without arguments returns only active ones.
        BriterenScreenRotationStretch[] stetchs = this.gameObject.GetComponentsInChildren<BriterenScreenRotationStretch>();
        if ( stetchs != null )
        {
            foreach ( BriterenScreenRotationStretch node in stetchs )
            {
                if ( isH )
                {
                    node.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL);
                }
                else
                {
                    node.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL);
                }
            }
        }
    }
    #endregion InputEvent
}
