/*
 * Drives a party check panel shown before a stage starts. It displays the selected deck's own
 * character, NPC slots and a helper read from a Hashtable, along with stage name, wave count,
 * mission stars, a buff line and a navigation ticket toggle. Awake builds ten pooled item icons
 * with InitUI, and the Update methods then reuse them by list index. SetPartyData stores the
 * helper data, stage area and deck index and then refreshes every section, while ReSetPartyData
 * refreshes only the deck-dependent parts. Arrow taps, drags and flicks change NowIndex, and
 * StartMoveList slides the Offset list out and back in. The isMoveList and DownInput flags gate
 * all input while that slide plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoePartyVerification : MonoBehaviour
{
	public UILabel PlayerBonus;
	public UILabel PlayerSubBonus;
	public UILabel PlayerAtk;
	public UILabel PlayerHP;
	public UILabel PlayerAccse1;
	public UILabel PlayerSupporter;
	public UILabel PlayerPrincessSkillName;
	public UILabel FriendBonus;
	public UILabel FriendAtk;
	public UILabel FriendHP;
	public UILabel FriendSupporter;
	public UILabel FriendPrincessSkillName;
	/// <summary>
	/// Slot 0 is the player's character, slot i+1 shows NPC i, and the helper uses the FRIEND index
	/// of the ICON_INDEX enum.
	/// </summary>
	public NorvaLixRouletteIcon[]	CharaIcon;
	public UISprite					PlayerSkillIcon;
	public UILabel					PlayerSkillLevel;
	public UISprite					FriendSkillIcon;
	public UILabel					FriendSkillLevel;
	public UILabel					StageLabel;
	public UILabel					WaveNumLabel;
	public UILabel					DeckNO;
	public UILabel					DeckName;
	public UILabel					NaviTicketLabel;
	public UISprite[]				MissionStar;
	public TweenPosition			BaseTween;
	public TweenPosition			PopUpTween;
	public UILabel					WaveNumTitle;
	public UISprite					NonAccseIcon1;
	public UISprite					NonAccseIcon2;
	public UISprite					NonPlayerSupporterIcon;
	public UISprite					NonHelperSupporterIcon;
	/// <summary>
	/// Enabled by InfoUpdate and disabled by DisabledPartyVerification; EnabledPartyVerification
	/// does not turn them back on.
	/// </summary>
	public UIPanel[]				ParamLabelPanel;
	public UIPanel[]				FriendParamLabelPanel;
	public UIPanel 					LabelPanel;
	public UIPanel[]				MainPanel;
	public UISprite[]				BanKakuseiSPrite;
	public UISprite					BanKakuseiButtonSPrite;
	public UISprite 				NavigationTicketButton;
	public UISprite					NavigationTicketTitle;
	/// <summary>
	/// Switched on and off together by EnabledPartyVerification, DisabledPartyVerification and
	/// UpdateButtonState.
	/// </summary>
	public BoxCollider[]			bCollider;
	/// <summary>
	/// InitUI parents one icon under each of entries 0 to 5 here and entries 0 to 3 of
	/// HelperIconBase, so the arrays need at least that many elements.
	/// </summary>
	public GameObject[]				PlayerIconBase;
	public GameObject[]				HelperIconBase;
	/// <summary>
	/// Holds the sliding deck list. Drags set its local x directly, and BaseTween animates it
	/// between -1500, 0 and 1500.
	/// </summary>
	public GameObject				Offset;
	/// <summary>
	/// Hidden while the FinishTutorial flag is 0, so the deck cannot be changed by arrow before
	/// then.
	/// </summary>
	public GameObject[]				Arrow;
	public BoxCollider				NavigationTicketCollider;
	public GameObject				NaviTicketRoot;
	public GoeStageSelectManager	sManager;
	public UICheckbox				NaviCheckBox = null;

	/// <summary>
	/// Set in SetPartyData to whether SelectStageLV is at least 6, and passed along with Area to
	/// the update methods.
	/// </summary>
	private bool					Rank6 = true;
	/// <summary>
	/// PlayerIconList and PlayerIconScriptList run in parallel, holding the pooled GameObject and
	/// its GoeItemIcon at the same index. Player slots are weapon, accessory, dress, princess
	/// accessory 1 and 2, then supporter. Helper slots are weapon, accessory, princess, then
	/// supporter.
	/// </summary>
	private ArrayList				PlayerIconList = new ArrayList();
	private ArrayList				HelperIconList = new ArrayList();
	private ArrayList				PlayerIconScriptList = new ArrayList();
	private ArrayList				HelperIconScriptList = new ArrayList();
	/// <summary>
	/// Helper record passed to SetPartyData. UpdateHelperInfo and HelperClick read it, so it must
	/// be set before either runs.
	/// </summary>
	private Hashtable				FriendData = null;
	public UILabel					BuffLabel = null;
	public UIPanel[]				ParamPanel;
	/// <summary>
	/// Index of the ParamPanel entry that Update currently shows, flipped between 0 and 1.
	/// </summary>
	private int						type = 0;
	/// <summary>
	/// Seconds accumulated since the last ParamPanel switch.
	/// </summary>
	private float					Cnt = 0.0f;
	/// <summary>
	/// True only when the stage has a buff whose text could be built. Update alternates the panels
	/// only while it is set.
	/// </summary>
	private bool					UpdatePanel = false;
	/// <summary>
	/// For normal stages this is SelectStageID / 100 (stage 305 gives 3). For IDs at or above
	/// StartEventStageID it is the full ID.
	/// </summary>
	private int						Area;
	private float					paramCnt = 0.0f;
	private int						paramtype = 0;
	private float					FriendparamCnt = 0.0f;
	private int						Friendparamtype = 0;
	/// <summary>
	/// Sum of horizontal drag deltas since the last StartMoveList reset it to 0. Its sign and size
	/// pick the next deck in CheckNextMove.
	/// </summary>
	private float					MoveOffset = 0.0f;
	/// <summary>
	/// True from the start of a slide until its last tween has waited out. While it is set, clicks,
	/// arrow taps, drags and the ticket toggle are ignored.
	/// </summary>
	private bool 					isMoveList = false;
	/// <summary>
	/// Set by SceneTap when an icon is pressed. TapCheck requires it, so drags only count after a
	/// press on the panel.
	/// </summary>
	private bool 					DownInput = false;
	// 何番目のパーティか
	public int						NowIndex = 0;
	/// <summary>
	/// Number of open decks. Every index change wraps NowIndex into 0 to MaxIndex - 1.
	/// </summary>
	private int						MaxIndex = 0;
	/// <summary>
	/// Offset position recorded at press time, compared by CheckListMove to tell a drag from a tap.
	/// </summary>
	private Vector3					TapListPos;
	/// <summary>
	/// Set by CheckBattleStartButtonBanSpriteState when the current deck contains an evolved job on
	/// an event type 11 stage.
	/// </summary>
	public bool						isStageStartBan = false;
	/// <summary>
	/// 1 when the ticket checkbox is ticked and 0 otherwise; converted to a bool for
	/// UpdateNavigationTicketButton.
	/// </summary>
	private int						UseNavigationTicket;
	/// <summary>
	/// When true, SetPartyData unticks the navigation checkbox before syncing the ticket display.
	/// </summary>
	public bool						InitNaviticketStatus = true;

	/// <summary>
	/// Icons must exist before any update method indexes the script lists. The panel then starts
	/// hidden and inactive.
	/// </summary>
	void Awake()
	{
		InitUI();
		DisabledPartyVerification();
	}

	/// <summary>
	/// Subscribes only while the object is active and unsubscribes in OnDisable. Because
	/// DisabledPartyVerification deactivates the object, touch events are not handled while the
	/// panel is hidden.
	/// </summary>
	void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent	+= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}

	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent	-= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}

	/// <summary>
	/// Activates the object before touching its parts, then re-enables panels, colliders and
	/// character icons. It also re-enables the collider of every item icon, including slots that
	/// UpdatePartyData had emptied and disabled.
	/// </summary>
	public void EnabledPartyVerification()
	{
		gameObject.SetActive(true);

		LabelPanel.enabled = true;

		for (int i = 0; i < MainPanel.Length; i++) {
			MainPanel[i].enabled = true;
		}
		for (int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = true;
		}
		if (PlayerIconScriptList != null) {
			for (int i = 0; i < PlayerIconScriptList.Count; i++) {
				GoeItemIcon gISL = (GoeItemIcon)PlayerIconScriptList[i];
				gISL.bCollider.enabled = true;
			}
		}
		if (HelperIconScriptList != null) {
			for (int i = 0; i < HelperIconScriptList.Count; i++) {
				GoeItemIcon gISL = (GoeItemIcon)HelperIconScriptList[i];
				gISL.bCollider.enabled = true;
			}
		}
		for (int i = 0; i < CharaIcon.Length; i++) {
			CharaIcon[i].gameObject.SetActive(true);
		}
	
		// Ends by hiding the icon holders and skill icon parents. Nothing in this class sets them
		// active again.
		DisabledPlayerIcon();
		DisabledFriendIcon();
	}

	/// <summary>
	/// Mirrors EnabledPartyVerification, but also turns off the parameter panels. Deactivating the
	/// GameObject comes last, which also fires OnDisable and drops the input handlers.
	/// </summary>
	public void DisabledPartyVerification()
	{
		LabelPanel.enabled = false;
		
		for (int i = 0; i < MainPanel.Length; i++) {
			MainPanel[i].enabled = false;
		}
		for (int i = 0; i < ParamLabelPanel.Length; i++) {
			ParamLabelPanel[i].enabled = false;
		}
		for (int i = 0; i < FriendParamLabelPanel.Length; i++) {
			FriendParamLabelPanel[i].enabled = false;
		}
		for (int i = 0; i < ParamPanel.Length; i++) {
			ParamPanel[i].enabled = false;
		}
		for (int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = false;
		}
		if (PlayerIconScriptList != null) {
			for (int i = 0; i < PlayerIconScriptList.Count; i++) {
				GoeItemIcon gISL = (GoeItemIcon)PlayerIconScriptList[i];
				gISL.bCollider.enabled = false;
			}
		}
		if (HelperIconScriptList != null) {
			for (int i = 0; i < HelperIconScriptList.Count; i++) {
				GoeItemIcon gISL = (GoeItemIcon)HelperIconScriptList[i];
				gISL.bCollider.enabled = false;
			}
		}
		for (int i = 0; i < CharaIcon.Length; i++) {
			CharaIcon[i].gameObject.SetActive(false);
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns every created icon GameObject to the pool. The lists keep their entries; only InitUI
	/// clears them.
	/// </summary>
	public void RecycleItemIcon()
	{
		for (int i = 0; i < PlayerIconList.Count; i++) {
			if (PlayerIconList[i] != null) {
				GoeIconPoolManager.Instance.RecycleItemIcon((GameObject)PlayerIconList[i]);
			}
		}
		for (int i = 0; i < HelperIconList.Count; i++) {
			if (HelperIconList[i] != null) {
				GoeIconPoolManager.Instance.RecycleItemIcon((GameObject)HelperIconList[i]);
			}
		}
	}

	/// <summary>
	/// Clears the four lists, then creates six player icons and four helper icons from the pool.
	/// Each icon is placed at its base's origin at unit scale, so its position comes from the base.
	/// The GoeItemIcon of each is stored at the same index as its object.
	/// </summary>
	private void InitUI()
	{
		PlayerIconList.Clear();
		HelperIconList.Clear();
		PlayerIconScriptList.Clear();
		HelperIconScriptList.Clear();

		GameObject gObject;
		GoeItemIcon GISL;

		// These blank-icon arguments match the Init call UpdatePartyData uses to empty a slot when
		// the deck has no weapon.
		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, PlayerIconBase[0].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		PlayerIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		PlayerIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, PlayerIconBase[1].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		PlayerIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		PlayerIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, PlayerIconBase[2].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		PlayerIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		PlayerIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, PlayerIconBase[3].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		PlayerIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		PlayerIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, PlayerIconBase[4].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		PlayerIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		PlayerIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, PlayerIconBase[5].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		PlayerIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		PlayerIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, HelperIconBase[0].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		HelperIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		HelperIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, HelperIconBase[1].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		HelperIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		HelperIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, HelperIconBase[2].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		HelperIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		HelperIconScriptList.Add(GISL);

		gObject = GoeIconPoolManager.Instance.CreateItemIcon(0, false, false, 0, -1, -1, false, HelperIconBase[3].transform);
		gObject.transform.localPosition = Vector3.zero;
		gObject.transform.localScale = Vector3.one;
		HelperIconList.Add(gObject);
		GISL = gObject.GetComponent<GoeItemIcon>();
		HelperIconScriptList.Add(GISL);

		// Ban marks start hidden; the update methods and CheckBattleStartButtonBanSpriteState turn
		// them on per deck.
		for (int i = 0; i < BanKakuseiSPrite.Length; i++) {
			BanKakuseiSPrite[i].enabled = false;
		}
		BanKakuseiButtonSPrite.enabled = false;

		SetPopUpTween();
	}

	/// <summary>
	/// If the panel is hidden, it is enabled for the duration so the pivot changes, tween setup and
	/// broadcast run on an active hierarchy. At the end the panel is disabled again, restoring its
	/// earlier state.
	/// </summary>
	public void ChangeScreenRotation()
	{
		bool isActive = gameObject.active;

		if (isActive == false) {
			EnabledPartyVerification();
		}

		// Same pivot choice as InfoUpdate: centered and right-aligned in horizontal layout,
		// left-aligned otherwise.
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
			StageLabel.pivot = UIWidget.Pivot.Center;
		} else {
			StageLabel.pivot = UIWidget.Pivot.Left;
		}
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
			WaveNumTitle.pivot = UIWidget.Pivot.Right;
		} else {
			WaveNumTitle.pivot = UIWidget.Pivot.Left;
		}

		SetPopUpTween();
		// With DontRequireReceiver, children that lack ChangeScreenRotationStretch are skipped
		// without an error.
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

		if (isActive == false) {
			DisabledPartyVerification();
		}
	}

	/// <summary>
	/// A null table returns at once and keeps all earlier state. SelectDeck is 1-based while
	/// NowIndex is 0-based, so deck 1 maps to index 0.
	/// </summary>
	public void SetPartyData(Hashtable _ht)
	{
		if (_ht == null) {
			return;
		}

		FriendData = _ht;

		NowIndex	= GoeDynamicStatusManager.Instance.SelectDeck - 1;
		MaxIndex	= GoeDynamicStatusManager.Instance.OpenDeckNum;

		// Example: with StartEventStageID above 305, stage 305 gives area 3, while an event stage
		// keeps its whole ID.
		if (GoeDynamicStatusManager.Instance.SelectStageID < GoeUserStatusManager.Instance.StartEventStageID) {
			Area = GoeDynamicStatusManager.Instance.SelectStageID / 100;
		} else {
			Area = GoeDynamicStatusManager.Instance.SelectStageID;
		}

		Rank6 = true;
		if (GoeDynamicStatusManager.Instance.SelectStageLV < 6) {
			Rank6 = false;
		}

		// 情報の表示
		InfoUpdate();

		// 自分キャラの表示
		UpdatePartyData(Area, Rank6);
		// NPCキャラの表示
		UpdateNPCInfo(Area, Rank6);
		// ヘルパーの表示
		UpdateHelperInfo(Area, Rank6);
		// バトルスタートボタンが有効かどうか
		CheckBattleStartButtonBanSpriteState();

		// Arrows are shown only once the FinishTutorial flag is no longer 0.
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) {
			for (int i = 0; i < Arrow.Length; i++) {
				Arrow[i].SetActive(false);
			}
		} else {
			for (int i = 0; i < Arrow.Length; i++) {
				Arrow[i].SetActive(true);
			}
		}

		// The box is unticked when asked to by InitNaviticketStatus, or when the ticket UI is
		// hidden or has no tickets to use. TapUseNavigationButton then syncs sprites and label,
		// unless its own guards return early.
		if (InitNaviticketStatus || !NaviTicketRoot.activeSelf || !NavigationTicketCollider.enabled) {
			NaviCheckBox.isChecked = false;
		}
		TapUseNavigationButton();

	}

	/// <summary>
	/// Runs only after the tutorial is finished. It opens the item master notice for the current
	/// deck and returns true when any of the four checked equipment flags is set; otherwise it
	/// returns false.
	/// </summary>
	private bool CheckDrawItemMasterNotice()
	{
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1) {
			bool hasK = false, hasH = false, hasA = false, hasT = false;
			GoeGenericFunction.Instance.CheckCurrnetEquipItemMaster(out hasK, out hasH, out hasA, out hasT);

			// 外すものがあるかどうか
			if (hasK || hasH || hasA || hasT) {
				// ある場合
				sManager.sPopUpController.startItemMasterNotice(false, NowIndex);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds only the deck-dependent parts (own character, NPCs, ticket UI, ban state) and
	/// leaves the stage info and helper untouched. It reuses the Area and Rank6 from the last
	/// SetPartyData call.
	/// </summary>
	public void ReSetPartyData()
	{
		NowIndex = GoeDynamicStatusManager.Instance.SelectDeck - 1;

		// 自分キャラの表示
		UpdatePartyData(Area, Rank6);
		// NPCキャラの表示
		UpdateNPCInfo(Area, Rank6);

		// Integer division puts IDs 100 to 199 in the first group, so stage 105 at level 1 hides
		// the ticket UI.
		if (GoeDynamicStatusManager.Instance.SelectStageID / 100 == 1 && GoeDynamicStatusManager.Instance.SelectStageLV == 1) {
			NaviTicketRoot.SetActive(false);
		} else {
			if (GoeUserStatusManager.Instance.getNavigatingTicket() <= 0) {
				NavigationTicketCollider.enabled = false;
			} else {
				NavigationTicketCollider.enabled = true;
			}

			NaviTicketRoot.SetActive(true);
			// Unlike InfoUpdate, UseNavigationTicket is not reset here, so the current checkbox
			// state is applied again.
			TapUseNavigationButton();
		}

		MaxIndex = GoeDynamicStatusManager.Instance.OpenDeckNum;

		CheckBattleStartButtonBanSpriteState();

	}

	/// <summary>
	/// Labels and stars are blanked first, so a stage ID missing from stagedatas leaves an empty
	/// info area when the method returns early.
	/// </summary>
	private void InfoUpdate()
	{
		StageLabel.text = string.Empty;
		WaveNumLabel.text = string.Empty;
		BuffLabel.text = string.Empty;
		for (int i = 0; i < MissionStar.Length; i++) {
			MissionStar[i].enabled = false;
		}

		GoeTableData tDataStage;
		tDataStage = GoeDataTableManager.Instance.GetTableData("stagedatas");
		if (!tDataStage.ContainsId(GoeDynamicStatusManager.Instance.SelectStageID)) {
			return;
		}
		
		// Looks up the text at stage_name_id plus 10000000 (123 becomes 10000123) and falls back
		// to the text at stage_name_id itself when that is empty.
		int a = tDataStage.GetIntFromId(GoeDynamicStatusManager.Instance.SelectStageID, "stage_name_id");
		int b = a + 10000000;
		StageLabel.text = GoeDataTableManager.Instance.GetText(b);
		if (StageLabel.text.Length == 0) {
			StageLabel.text = GoeDataTableManager.Instance.GetText(tDataStage.GetIntFromId(GoeDynamicStatusManager.Instance.SelectStageID, "stage_name_id"));
		}
		
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
			StageLabel.pivot = UIWidget.Pivot.Center;
		} else {
			StageLabel.pivot = UIWidget.Pivot.Left;
		}
		
		WaveNumLabel.text = tDataStage.GetIntFromId(GoeDynamicStatusManager.Instance.SelectStageID, "max_wave").ToString();
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
			WaveNumTitle.pivot = UIWidget.Pivot.Right;
		} else {
			WaveNumTitle.pivot = UIWidget.Pivot.Left;
		}

		StageStatusClass.StageStatusStr statusStr;
		statusStr = GoeUserStatusManager.Instance.GetStageClearData(GoeDynamicStatusManager.Instance.SelectStageID);
		ArrayList list;
		// Mission flags for the selected level are at index SelectStageLV - 1, so level 1 reads
		// element 0. MissionStar needs at least as many entries as that list.
		list = (ArrayList)statusStr.Mission[GoeDynamicStatusManager.Instance.SelectStageLV - 1];
		for (int i = 0; i < list.Count; i++) {
			MissionStar[i].enabled = true;
			// On treasure ship stages every star uses the "_a" sprite. Otherwise a flag of 1 gives
			// "_b" and any other value gives "_a".
			if (sManager.IsTreasureShipStage) {
				MissionStar[i].spriteName = "ic_star02_a";
			} else {
				if ((int)list[i] == 1) {
					MissionStar[i].spriteName = "ic_star02_b";
				} else {
					MissionStar[i].spriteName = "ic_star02_a";
				}
			}
		}


		// 表示するステータスのキャラクター
		ParamPanel[0].enabled = true;
		ParamPanel[1].enabled = false;

		for (int i = 0; i < ParamLabelPanel.Length; i++) {
			ParamLabelPanel[i].enabled = true;
		}
		for (int i = 0; i < FriendParamLabelPanel.Length; i++) {
			FriendParamLabelPanel[i].enabled = true;
		}

		// The buff line is only worked out for stages that are not treasure ship stages. The icon
		// tables are keyed by the stage ID as a string, and the event table is used for IDs at or
		// above StartEventStageID.
		if (sManager.IsTreasureShipStage == false) {
			GoeStageIcon stageIconScript = null;

			if (GoeDynamicStatusManager.Instance.SelectStageID < GoeUserStatusManager.Instance.StartEventStageID) {
				stageIconScript = (GoeStageIcon)sManager.StageIconBaseScript.StageIconTable[
					GoeDynamicStatusManager.Instance.SelectStageID.ToString()];
			} else {
				stageIconScript = (GoeStageIcon)sManager.StageIconBaseScript.EventStageIconTable[
					GoeDynamicStatusManager.Instance.SelectStageID.ToString()];
			}
			// A missing icon or a NONE buff stops the panel alternation, and BuffLabel stays
			// empty.
			if (stageIconScript != null && stageIconScript.BuffType != GoeStageIcon.BUFF_TYPE.NONE) {
				// タイマーバフ
				Cnt = 0.0f;
				UpdatePanel = true;
				if (stageIconScript.BuffType == GoeStageIcon.BUFF_TYPE.COIN) {
					// 制限時間の取得
					if (GoeDataTableManager.Instance.ContainsId("mst_buff_time", GoeDynamicStatusManager.Instance.SelectStageID)) {
						string BuffString = GoeDataTableManager.Instance.GetText(2002076);
						BuffString = BuffString.Replace("%d", GoeDataTableManager.Instance.GetIntFromLabel("mst_buff_time", GoeDynamicStatusManager.Instance.SelectStageID, "buff_a_val").ToString());
						BuffLabel.text = BuffString;
					} else {
						UpdatePanel = false;
					}
				} else {
					// 敵の数
					BuffLabel.text = GoeDataTableManager.Instance.GetText(2002077);
				}	
			} else {
				UpdatePanel = false;
			}
		}

		// Because the value was just reset to 0, both branches below pass false. The label shows
		// the full ticket count, and the shared UseNavigationTicket flag is cleared.
		UseNavigationTicket = 0;
		if (GoeDynamicStatusManager.Instance.SelectStageID / 100 == 1 && GoeDynamicStatusManager.Instance.SelectStageLV == 1) {
			NaviTicketRoot.SetActive(false);
		} else {
			NaviTicketRoot.SetActive(true);
			if (GoeUserStatusManager.Instance.getNavigatingTicket() <= 0) {
				NavigationTicketCollider.enabled = false;
			} else {
				NavigationTicketCollider.enabled = true;
			}

			if (NavigationTicketCollider.enabled) {
				UpdateNavigationTicketButton((UseNavigationTicket == 1));
			} else {
				UpdateNavigationTicketButton(false);
			}
		}
	}

	/// <summary>
	/// With a ticket in use the label shows one fewer (3 owned, ticked, shows 2). The chosen state
	/// is also written to GoeDynamicStatusManager for use elsewhere.
	/// </summary>
	private void UpdateNavigationTicketButton(bool _state)
	{
		int ticket = GoeUserStatusManager.Instance.getNavigatingTicket();
		if (_state) {
			NaviTicketLabel.text = GoeDataTableManager.Instance.GetText(2007005).Replace("%d", (ticket-1).ToString());
		} else {
			NaviTicketLabel.text = GoeDataTableManager.Instance.GetText(2007005).Replace("%d", ticket.ToString());
		}
		GoeDynamicStatusManager.Instance.UseNavigationTicket = _state;
	}

	/// <summary>
	/// A weapon ID of 0 or below is treated as an empty deck: stats show "-", every icon is reset
	/// to blank, and the character icon gets job 0 and no attribute.
	/// </summary>
	private void UpdatePartyData(int area, bool rank6)
	{
		GoeDeckInfo deckInfo;
		deckInfo = GoeUserStatusManager.Instance.GetDeckInfo(NowIndex);
		if (deckInfo.WeaponID <= 0) {
			PlayerBonus.text = "-";
			PlayerAtk.text = "-";
			PlayerHP.text = "-";
			PlayerAccse1.text = "-";
			for (int i = 0; i < PlayerIconScriptList.Count; i++) {
				GoeItemIcon gISL = (GoeItemIcon)PlayerIconScriptList[i];
				gISL.AllErase();
				gISL.Init(0, false, false, 0, -1, -1, false);
				gISL.changeComit(false);
			}
			NonAccseIcon1.enabled = true;
			NonAccseIcon2.enabled = true;
			CharaIcon[0].iconLabel.text = "-";
			CharaIcon[0].SetIconJob(0, true);
			CharaIcon[0].SetIconFrame(PlayerType.MINE);
			CharaIcon[0].SetAttribute(-1);
			PlayerSkillIcon.spriteName = "skill_000000";
			PlayerSkillLevel.text = string.Empty;
			PlayerSubBonus.text = "-";
			PlayerSupporter.text = GoeDataTableManager.Instance.GetText(4000052);
			BanKakuseiSPrite[0].enabled = false;
			PlayerPrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000052);
		} else {
			GoeCharacterInfo cInfo;
			cInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
			int selfJob = GoeUserStatusManager.Instance.GetJobFromWeaponID(deckInfo.WeaponID);

			PlayerBonus.text = string.Empty;
			GoeTableData tDataDress;
			tDataDress = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
			GoeTableData tDataItemPower;
			tDataItemPower = GoeDataTableManager.Instance.GetTableData("itemdatas");
			// The bonus is shown only if the dress ID is in both tables. Power comes from the
			// column "power_lv" plus the item's level, so level 3 reads "power_lv3". A
			// non-positive power shows the text at 4000052 instead.
			if (tDataDress.ContainsId(deckInfo.DressID) && tDataItemPower.ContainsId(deckInfo.DressID)) {
				GoeInventoryInfo gInfo;
				gInfo = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.DressID);
				int paramVal;
				paramVal = tDataItemPower.GetIntFromId(deckInfo.DressID, "power_lv" + gInfo.itemLevel);
				string paramStr = string.Empty;
				if (paramVal > 0) {
					paramStr = GoeDataTableManager.Instance.GetText(tDataDress.GetIntFromId(deckInfo.DressID, "param_text"));
					paramStr = paramStr.Replace("%d", paramVal.ToString());
				} else {
					// ママがなしのIDです
					paramStr = GoeDataTableManager.Instance.GetText(4000052);
				}
				string strTemp = paramStr;
				PlayerBonus.text = strTemp;
			}

			// sub
			if (tDataDress.ContainsId(deckInfo.DressID) && tDataItemPower.ContainsId(deckInfo.DressID)) {
				int subEffectVal = tDataDress.GetIntFromId(deckInfo.DressID, "sub_pow_param");
				int subEffectType = tDataDress.GetIntFromId(deckInfo.DressID, "sub_pow_type");
				string strSubTemp = string.Empty;
				if (subEffectVal > 0) {
					strSubTemp = GoeDataTableManager.Instance.GetText(tDataDress.GetIntFromId(deckInfo.DressID, "sub_param_text"));
					strSubTemp = strSubTemp.Replace("%d", GoePrincessEquipItem.getTextValueSubEffectType((GoePrincessEquipItem.SubEffectType)subEffectType, subEffectVal));
				} else {
					// ママがなしのIDです
					strSubTemp = GoeDataTableManager.Instance.GetText(4000052);
				}
				string subStrTemp = strSubTemp;
				PlayerSubBonus.text = subStrTemp;
			}

			// Princess accessory 1 gets a text line and an icon toggle. Accessory 2 below only
			// toggles its placeholder icon.
			if (tDataDress.ContainsId(deckInfo.PrincessAccesID[0]) && tDataItemPower.ContainsId(deckInfo.PrincessAccesID[0])) {
				GoeInventoryInfo gInfo;
				gInfo = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.PrincessAccesID[0]);
				int paramVal;
				paramVal = tDataItemPower.GetIntFromId(deckInfo.PrincessAccesID[0], "power_lv" + gInfo.itemLevel);
				string paramStr = string.Empty;
				if (paramVal > 0) {
					paramStr = GoeDataTableManager.Instance.GetText(tDataDress.GetIntFromId(deckInfo.PrincessAccesID[0], "param_text"));
					paramStr = paramStr.Replace("%d", paramVal.ToString());
				} else {
					// ママがなしのIDです
					paramStr = GoeDataTableManager.Instance.GetText(4000052);
				}
				string strTemp = paramStr;
				PlayerAccse1.text = strTemp;
				NonAccseIcon1.enabled = false;
			} else {
				PlayerAccse1.text = GoeDataTableManager.Instance.GetText(4000052);
				NonAccseIcon1.enabled = true;
			}

			if (tDataDress.ContainsId(deckInfo.PrincessAccesID[1]) && tDataItemPower.ContainsId(deckInfo.PrincessAccesID[1])) {
				NonAccseIcon2.enabled = false;
			} else {
				NonAccseIcon2.enabled = true;
			}

			PlayerSupporter.text = GoeDataTableManager.Instance.GetText(4000052);
			// A supporter ID of 0 means no supporter. A non-zero ID with no row in supporter_data
			// also keeps the default text and shows the placeholder icon.
			int supporterID = deckInfo.SupporterID;
			if (supporterID != 0) {
				GoeTableData tDataSupporter = GoeDataTableManager.Instance.GetTableData("supporter_data");
				int SupporterTableID = GoeDataTableManager.Instance.GetSupporterDataID(supporterID);
				if (tDataSupporter.ContainsId(SupporterTableID)) {
					GoeInventoryInfo gInfo = GoeUserStatusManager.Instance.GetItemInfo(supporterID);
					PlayerSupporter.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(supporterID, gInfo.itemLevel);
					NonPlayerSupporterIcon.enabled = false;
				} else {
					NonPlayerSupporterIcon.enabled = true;
				}
			} else {
				NonPlayerSupporterIcon.enabled = true;
			}

			GoeCharacterInfo charaInfo;
			// CreateNewCharaInfo sets neither attack nor HP. The labels show whatever
			// SetPlayerDeckCharacterStatus leaves in charaAtk and charaHp.
			charaInfo = CreateNewCharaInfo(deckInfo, cInfo, selfJob);
			GoeUserStatusManager.Instance.SetPlayerDeckCharacterStatus(charaInfo, deckInfo.SupporterID);
			PlayerAtk.text = charaInfo.charaAtk.ToString();
			PlayerHP.text = charaInfo.charaHp.ToString();

			GoeInventoryInfo inv;
			inv = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.WeaponID);
			// Slot 0 shows the weapon, and its Z icon is hidden for this view.
			GoeItemIcon gISL = (GoeItemIcon)PlayerIconScriptList[0];
			gISL.AllErase();
			gISL.Init(deckInfo.WeaponID, false, false, inv.itemLevel);
			gISL.changeComit(false);
			gISL.DisableZIcon();

			inv = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.AccesID);
			gISL = (GoeItemIcon)PlayerIconScriptList[1];
			gISL.AllErase();
			gISL.Init(deckInfo.AccesID, false, false, inv.itemLevel);
			gISL.changeComit(false);

			inv = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.DressID);
			gISL = (GoeItemIcon)PlayerIconScriptList[2];
			gISL.AllErase();
			gISL.Init(deckInfo.DressID, false, false, inv.itemLevel);
			gISL.changeComit(false);

			// An empty princess accessory slot is erased and its collider turned off, so it cannot
			// be tapped.
			if (deckInfo.PrincessAccesID[0] > 0) {
				inv = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.PrincessAccesID[0]);
				gISL = (GoeItemIcon)PlayerIconScriptList[3];
				gISL.AllErase();
				gISL.Init(deckInfo.PrincessAccesID[0], false, false, inv.itemLevel);
				gISL.changeComit(false);
			} else {
				gISL = (GoeItemIcon)PlayerIconScriptList[3];
				gISL.AllErase();
				gISL.bCollider.enabled = false;
			}

			if (deckInfo.PrincessAccesID[1] > 0) {
				inv = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.PrincessAccesID[1]);
				gISL = (GoeItemIcon)PlayerIconScriptList[4];
				gISL.AllErase();
				gISL.Init(deckInfo.PrincessAccesID[1], false, false, inv.itemLevel);
				gISL.changeComit(false);
			} else {
				gISL = (GoeItemIcon)PlayerIconScriptList[4];
				gISL.AllErase();
				gISL.bCollider.enabled = false;
			}

			// The supporter icon is initialised with level 0, unlike the other slots, which use
			// the inventory level.
			if (supporterID != 0) {
				inv = GoeUserStatusManager.Instance.GetItemInfo(supporterID);
				gISL = (GoeItemIcon)PlayerIconScriptList[5];
				gISL.AllErase();
				gISL.Init(supporterID, false, false, 0);
				gISL.changeComit(false);
			} else {
				gISL = (GoeItemIcon)PlayerIconScriptList[5];
				gISL.AllErase();
				gISL.bCollider.enabled = false;
			}

			CharaIcon[0].SetLevel(cInfo.charaLevel);
			CharaIcon[0].SetIconJob(selfJob, false);
			CharaIcon[0].SetIconFrame(PlayerType.MINE);
			// The attribute is shown only when CheckOpenRank6 passes; -1 clears it.
			if (GoeGenericFunction.Instance.CheckOpenRank6()) {
				CharaIcon[0].SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(selfJob));
			} else {
				CharaIcon[0].SetAttribute(-1);
			}
			PlayerSkillIcon.spriteName = GoeGenericFunction.Instance.GetSpecialSkillIcon(selfJob, cInfo.weaponItemId);
			// Skill levels are read by job minus one, so job 1 reads index 0.
			PlayerSkillLevel.text = "Lv" + GoeUserStatusManager.Instance.GetSkillLevel(selfJob-1).ToString();

			BanKakuseiSPrite[0].enabled = false;
			// On event type 11 stages an evolved job gets the ban mark and loses its attribute
			// display.
			if (GoeDynamicStatusManager.Instance.SelectStageEventType == 11 && GoeGenericFunction.Instance.IsEvolvedJob(selfJob)) {
				BanKakuseiSPrite[0].enabled = true;
				CharaIcon[0].SetAttribute(-1);
			}

			PlayerPrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000052);
			// The princess skill name replaces the default text only when CheckItemRankIsOver8 is
			// true for the dress.
			bool skillIsOver8 = GoeGenericFunction.Instance.CheckItemRankIsOver8(deckInfo.DressID);
			if (skillIsOver8) {
				PlayerPrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(deckInfo.DressID);
			}
		}

		// Press and click messages are wired on every refresh, including empty decks, so any icon
		// press starts drag tracking through SceneTap.
		for (int i = 0; i < PlayerIconScriptList.Count; i++) {
			GoeItemIcon gISL = (GoeItemIcon)PlayerIconScriptList[i];
			gISL.SetIconDown(this.gameObject, "SceneTap");
			gISL.SetIconClick(this.gameObject, "EquipClick");
		}

		// The deck number is shown 1-based: index 0 fills "%d" with 1.
		string strTempPN = GoeDataTableManager.Instance.GetText(4000163);
		strTempPN = strTempPN.Replace("%d", (NowIndex + 1).ToString());
		DeckNO.text = strTempPN;

		DeckName.text = GoeUserStatusManager.Instance.LoadDeckNamePlayerPrefs(NowIndex);

		DisabledPlayerIcon();
	}

	private void DisabledPlayerIcon()
	{
		for (int i = 0; i < PlayerIconBase.Length; i++) {
			GameObject target = PlayerIconBase[i];
			target.SetActive(false);
		}
		PlayerSkillIcon.transform.parent.gameObject.SetActive(false);
	}

	private void DisabledFriendIcon()
	{
		for (int i = 0; i < HelperIconBase.Length; i++) {
			GameObject target = HelperIconBase[i];
			target.SetActive(false);
		}
		FriendSkillIcon.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// NPC i is drawn in CharaIcon[i+1] and BanKakuseiSPrite[i+1], so both arrays need
	/// NpcIDs.Length + 1 entries. An ID of 0 or below shows an empty slot. A positive ID is passed
	/// directly as the job for the icon, the attribute and the evolved check.
	/// </summary>
	private void UpdateNPCInfo(int area, bool rank6)
	{
		GoeDeckInfo deckInfo;
		deckInfo = GoeUserStatusManager.Instance.GetDeckInfo(NowIndex);
		for (int i = 0; i < deckInfo.NpcIDs.Length; i++) {
			if (deckInfo.NpcIDs[i] <= 0) {
				CharaIcon[i+1].iconLabel.text = "-";
				CharaIcon[i+1].SetIconJob(0, true);
				CharaIcon[i+1].SetAttribute(-1);
				BanKakuseiSPrite[i+1].enabled = false;
			} else {
				GoeInventoryInfo tInfo;
				tInfo = GoeUserStatusManager.Instance.GetItemInfo(deckInfo.NpcIDs[i]);
				CharaIcon[i+1].SetLevel(tInfo.itemLevel);
				CharaIcon[i+1].SetIconJob(deckInfo.NpcIDs[i], true);
				if (GoeGenericFunction.Instance.CheckOpenRank6()) {
					CharaIcon[i+1].SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(deckInfo.NpcIDs[i]));
				} else {
					CharaIcon[i+1].SetAttribute(-1);
				}

				BanKakuseiSPrite[i+1].enabled = false;
				if (GoeDynamicStatusManager.Instance.SelectStageEventType == 11 && GoeGenericFunction.Instance.IsEvolvedJob(deckInfo.NpcIDs[i])) {
					BanKakuseiSPrite[i+1].enabled = true;
					CharaIcon[i+1].SetAttribute(-1);
				}
			}
		}
	}
   
	/// <summary>
	/// Keys other than chara_sup and chara_sup_lv are read without a check. Unboxing a missing
	/// key's null throws NullReferenceException, and a non-int value throws InvalidCastException.
	/// </summary>
	private void UpdateHelperInfo(int area, bool rank6)
	{
		CharaIcon[(int)NorvaLixRouletteIcon.ICON_INDEX.FRIEND].SetLevel((int)FriendData["level"]);
		int jobID = (int)FriendData["job_id"];
		bool isCollaboration = GoeDataTableManager.Instance.IsCollaborationCharacterByNpcEquipItemCategories(jobID);
		// A premium frame is used for collaboration characters and for jobs that pass
		// IsMusuMemberJobIDCheck.
		bool usePremiumFrame = isCollaboration ? true : false;
		if (GoeDataTableManager.Instance.IsMusuMemberJobIDCheck(jobID)) {
			usePremiumFrame = true;
		}
		CharaIcon[(int)NorvaLixRouletteIcon.ICON_INDEX.FRIEND].SetIconJob(jobID, usePremiumFrame);
		CharaIcon[(int)NorvaLixRouletteIcon.ICON_INDEX.FRIEND].SetIconFrame(PlayerType.ALLY);
		if (GoeGenericFunction.Instance.CheckOpenRank6()) {
			CharaIcon[(int)NorvaLixRouletteIcon.ICON_INDEX.FRIEND].SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID(jobID));
		} else {
			CharaIcon[(int)NorvaLixRouletteIcon.ICON_INDEX.FRIEND].SetAttribute(-1);
		}
		
		FriendBonus.text = string.Empty;
		GoeTableData tDataDress;
		tDataDress = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
		GoeTableData tDataItemPower;
		tDataItemPower = GoeDataTableManager.Instance.GetTableData("itemdatas");

		int princessid = (int)FriendData["princess_id"];
		if (tDataDress.ContainsId(princessid) && tDataItemPower.ContainsId(princessid)) {
			// Same bonus rule as the player side, with the level taken from princess_level instead
			// of the inventory.
			int paramVal = tDataItemPower.GetIntFromId(princessid, "power_lv" + (int)FriendData["princess_level"]);
			string paramStr = string.Empty;
			if (paramVal > 0) {
				paramStr = GoeDataTableManager.Instance.GetText(tDataDress.GetIntFromId(princessid, "param_text"));
				paramStr = paramStr.Replace("%d", paramVal.ToString());
			} else {
				// ママがなしのIDです
				paramStr = GoeDataTableManager.Instance.GetText(4000052);
			}
			string strTemp = paramStr;
			FriendBonus.text = strTemp;
		}

		FriendSupporter.text = GoeDataTableManager.Instance.GetText(4000052);
		int supporterID = 0;
		// The supporter keys are optional and default to ID 0 (none) and skill level 1.
		if (FriendData.ContainsKey("chara_sup")) {
			supporterID = (int)FriendData["chara_sup"];
		}
		if (supporterID != 0) {
			int supporterSkillLevel = 1;
			if (FriendData.ContainsKey("chara_sup_lv")) {
				supporterSkillLevel = (int)FriendData["chara_sup_lv"];
			}
			GoeTableData tDataSupporter = GoeDataTableManager.Instance.GetTableData("supporter_data");
			int SupporterTableID = GoeDataTableManager.Instance.GetSupporterDataID(supporterID, supporterSkillLevel);
			if (tDataSupporter.ContainsId(SupporterTableID)) {
				FriendSupporter.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(supporterID, supporterSkillLevel);
				NonHelperSupporterIcon.enabled = false;
			} else {
				NonHelperSupporterIcon.enabled = true;
			}
		} else {
			NonHelperSupporterIcon.enabled = true;
		}

		FriendAtk.text = ((int)FriendData["atk"]).ToString();
		FriendHP.text = ((int)FriendData["hp"]).ToString();

		GoeItemIcon gISL = (GoeItemIcon)HelperIconScriptList[0];
		gISL.AllErase();
		int weaponID = (int)FriendData["weapon_id"];
		// A weapon ID of 0 or below leaves the slot erased with its collider off.
		if (weaponID > 0) {
			gISL.Init(weaponID, false, false, (int)FriendData["weapon_level"]);
			gISL.changeComit(false);
			gISL.DisableMaxSprite();
			gISL.DisableZIcon();
		} else {
			gISL.bCollider.enabled = false;
		}

		gISL = (GoeItemIcon)HelperIconScriptList[1];
		gISL.AllErase();
		gISL.Init((int)FriendData["acce_id"], false, false, (int)FriendData["acce_level"]);
		gISL.changeComit(false);
		gISL.DisableMaxSprite();

		gISL = (GoeItemIcon)HelperIconScriptList[2];
		gISL.AllErase();
		gISL.Init((int)FriendData["princess_id"], false, false, (int)FriendData["princess_level"]);
		gISL.changeComit(false);
		gISL.DisableMaxSprite();

		if (supporterID != 0) {
			int supporterSkillLevel = FriendData.ContainsKey("chara_sup_lv") ? (int)FriendData["chara_sup_lv"] : 1;
			gISL = (GoeItemIcon)HelperIconScriptList[3];
			gISL.AllErase();
			gISL.Init(supporterID, false, false, 0);
			gISL.changeComit(false);
		} else {
			gISL = (GoeItemIcon)HelperIconScriptList[3];
			gISL.AllErase();
			gISL.bCollider.enabled = false;
		}

		FriendSkillIcon.spriteName = GoeGenericFunction.Instance.GetSpecialSkillIcon(jobID, (int)FriendData["weapon_id"]);
		FriendSkillLevel.text = "Lv" + ((int)FriendData["skill_level"]).ToString();

		FriendPrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000052);
		princessid = (int)FriendData["princess_id"];
		bool skillIsOver8 = GoeGenericFunction.Instance.CheckItemRankIsOver8(princessid);
		if (skillIsOver8) {
			FriendPrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(princessid);
		}

		// Helper icons send clicks to HelperClick, while presses still go to SceneTap for drag
		// tracking.
		for (int i = 0; i < HelperIconScriptList.Count; i++) {
			gISL = (GoeItemIcon)HelperIconScriptList[i];
			gISL.SetIconDown(this.gameObject, "SceneTap");
			gISL.SetIconClick(this.gameObject, "HelperClick");
		}

		DisabledFriendIcon();
	}
    
	/// <summary>
	/// Copies the deck's equipment IDs and the player's level into a fresh record for stat
	/// calculation. The princess accessory array is assigned by reference, so both objects share
	/// that array.
	/// </summary>
	private GoeCharacterInfo CreateNewCharaInfo(GoeDeckInfo info, GoeCharacterInfo cInfo, int jobID)
	{
		GoeCharacterInfo newInfo = new GoeCharacterInfo();
		newInfo.weaponItemId = info.WeaponID;
		newInfo.acceItemId = info.AccesID;
		newInfo.princessItemId = info.DressID;
		newInfo.princessAcceItemId = info.PrincessAccesID;
		newInfo.charaLevel = cInfo.charaLevel;
		newInfo.charaJob = jobID;
		newInfo.supporterItemId = info.SupporterID;
		return newInfo;
	}

	/// <summary>
	/// Clears the ban state first so a previous deck's ban does not carry over. Only event type 11
	/// stages go on to check. Any evolved job, whether the player's job from the weapon or any NPC
	/// ID, sets the ban.
	/// </summary>
	private void CheckBattleStartButtonBanSpriteState()
	{
		isStageStartBan = false;
		BanKakuseiButtonSPrite.enabled = false;
		if (GoeDynamicStatusManager.Instance.SelectStageEventType != 11) {
			return;
		}

		GoeDeckInfo deckInfo;
		deckInfo = GoeUserStatusManager.Instance.GetDeckInfo(NowIndex);

		int selfJob;
		selfJob = GoeUserStatusManager.Instance.GetJobFromWeaponID(deckInfo.WeaponID);
		bool ban;
		ban = false;
		if (GoeGenericFunction.Instance.IsEvolvedJob(selfJob)) {
			ban = true;
		}
		for (int i = 0; i < deckInfo.NpcIDs.Length; i++) {
			if (GoeGenericFunction.Instance.IsEvolvedJob(deckInfo.NpcIDs[i])) {
				ban = true;
			}
		}

		if (ban) {
			BanKakuseiButtonSPrite.enabled = true;
			isStageStartBan = true;
		}
	}

	/// <summary>
	/// Colliders change at once, while character icons change after the given delay. Overlapping
	/// calls each start a coroutine, and the last one to finish sets the icons.
	/// </summary>
	public void UpdateButtonState(bool _state, float wait)
	{
		for (int i = 0; i < bCollider.Length; i++) {
			bCollider[i].enabled = _state;
		}

		StartCoroutine(WaitFadeOut(_state, wait));
	}

	private IEnumerator WaitFadeOut(bool _state, float wait)
	{
		yield return new WaitForSeconds(wait);

		for (int i = 0; i < CharaIcon.Length; i++) {
			CharaIcon[i].gameObject.SetActive(_state);
		}
	}

	/// <summary>
	/// Ignored during a slide, before the tutorial is finished, or outside the PARTY_INFO phase.
	/// Otherwise it clears the press flag so the tap does not turn into a drag, then opens the
	/// Party menu.
	/// </summary>
	public void EquipClick()
	{
		if (isMoveList) { return; }
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) { return; }
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO) { return; }
		if (DownInput) { DownInput = false; }
		sManager.sMenuController.TapMenuButton("Party");
	}

	/// <summary>
	/// Opens friend info only when friend_flg is present and equals 0 or 1; a missing key returns.
	/// FriendData must already be set by SetPartyData.
	/// </summary>
	public void HelperClick()
	{
		if (FriendData.ContainsKey("friend_flg")) {
			int friendState = (int)FriendData["friend_flg"];
			if (friendState != 0 && friendState != 1) {
				return;
			}
		} else {
			return;
		}
		if (isMoveList) { return; }
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) { return; }
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO) { return; }
		if (DownInput) { DownInput = false; }
		sManager.sMenuController.TapMenuButton("FriendInfo");
	}

	public void TapArrow(GameObject gameobject)
	{
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO) { return; }
		if (isMoveList) { return; }

		int old_index = NowIndex;
		// An object named "ArrowR" gives "R" and moves forward; any other name moves back.
		string dirname = gameobject.name.Replace("Arrow", string.Empty);
		if (dirname == "R") {
			// 右
			NowIndex++;
		} else {
			// 左
			NowIndex--;
		}
		// Wraps around: with 3 decks, going back from 0 gives 2 and going forward from 2 gives 0.
		if (NowIndex < 0) {
			NowIndex = MaxIndex - 1;
		}
		if (NowIndex >= MaxIndex) {
			NowIndex = 0;
		}

		StartMoveList(old_index);
	}

	/// <summary>
	/// Records where the list rested at the press so CheckListMove can measure the drag. It also
	/// clears isMoveList, which can end a slide's input block early.
	/// </summary>
	public void SceneTap()
	{
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO) { return; }
		DownInput = true;
		isMoveList = false;
		TapListPos = Offset.transform.localPosition;
	}

	/// <summary>
	/// A press that turned into a drag is not passed on as a mask tap.
	/// </summary>
	private void TapMaskScreen()
	{
		if (CheckListMove()) { return; }
		sManager.sMenuController.TapMaskScreen();
	}

	/// <summary>
	/// Guarded like the clicks. It maps the checkbox to sprites and UseNavigationTicket, then
	/// updates the label and shared flag.
	/// </summary>
	private void TapUseNavigationButton()
	{
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) { return; }
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO) { return; }
		if (isMoveList) { return; }

		bool is_check = NaviCheckBox.isChecked;
		// チェック状態に応じて表示を変える
		if (is_check) {
			NavigationTicketTitle.spriteName = "ic_use_navi_ticket_on";
			NavigationTicketButton.spriteName = "bt_use_navi_ticket_on";
			UseNavigationTicket = 1;
		} else {
			NavigationTicketTitle.spriteName = "ic_use_navi_ticket_off";
			NavigationTicketButton.spriteName = "bt_use_navi_ticket_off";
			UseNavigationTicket = 0;
		}
		UpdateNavigationTicketButton((UseNavigationTicket == 1));
	}

	/// <summary>
	/// False when no press is active. Otherwise a list displacement of at least ClickCheckVal since
	/// the press counts as a drag.
	/// </summary>
	public bool CheckListMove()
	{
		if (DownInput == false) {
			return false;
		}
		float distance;
		distance = Vector3.Distance(TapListPos, Offset.transform.localPosition);
		if (Mathf.Abs(distance) >= GoeDynamicStatusManager.Instance.ClickCheckVal) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A drag over 100 units picks the neighbour: dragging left (MoveOffset -150) goes forward,
	/// dragging right goes back. A drag of 100 or less (-60) keeps the index, so StartMoveList only
	/// eases the list back to 0.
	/// </summary>
	private void CheckNextMove()
	{
		int old_index = NowIndex;
		if (Mathf.Abs(MoveOffset) > 100.0f) {
			if (MoveOffset < 0.0f) {
				NowIndex++;
			} else {
				NowIndex--;
			}
		}
		if (NowIndex < 0) {
			NowIndex = MaxIndex - 1;
		}
		if (NowIndex >= MaxIndex) {
			NowIndex = 0;
		}
		StartMoveList(old_index);
	}

	/// <summary>
	/// Starts phase one of a slide: the list eases off-screen to x -1500 or 1500 over 0.3 seconds.
	/// The wrap cases are checked first so that going from the last deck to the first still slides
	/// left (3 decks, 2 to 0, gives -1500). Equal indices, including a single deck, just return to
	/// 0 with no data swap.
	/// </summary>
	private void StartMoveList(int OldIndex)
	{
		isMoveList = true;
		MoveOffset = 0.0f;

		float set_pos = 0;
		bool MoveNext = true;

		if (NowIndex == 0 && OldIndex == MaxIndex - 1) {
			set_pos = -1500.0f;
		} else if (NowIndex == MaxIndex - 1 && OldIndex == 0) {
			set_pos = 1500.0f;
		} else if (OldIndex < NowIndex) {
			set_pos = -1500.0f;
		} else if (OldIndex > NowIndex) {
			set_pos = 1500.0f;
		} else if (OldIndex == NowIndex) {
			// 最大数が１つの場合は同一になるので、時間差でデータの書き換えのみを実行する
			set_pos = 0;
			MoveNext = false;
		}

		BaseTween.method = UITweener.Method.EaseIn;
		BaseTween.duration = 0.3f;
		BaseTween.from = Offset.transform.localPosition;
		BaseTween.to = new Vector3(set_pos, BaseTween.from.y, BaseTween.from.z);
		BaseTween.Reset();
		BaseTween.Play(true);

		// The wait matches the tween duration, so the data swap happens after the list is
		// off-screen.
		StartCoroutine(WaitListMove(0.3f, MoveNext));
	}

	/// <summary>
	/// Phase two moves the list to the opposite side, refreshes the deck data while it is hidden,
	/// and eases it back to 0. A list that left to the left re-enters from the right.
	/// </summary>
	private IEnumerator WaitListMove(float time, bool SecondMove)
	{
		yield return new WaitForSeconds(time);

		if (SecondMove) {
			Vector3 pos;
			pos = Offset.transform.localPosition;
			if (pos.x < 0.0f) {
				pos.x = 1500.0f;
			} else {
				pos.x = -1500.0f;
			}
			Offset.transform.localPosition = pos;
			
			// 情報を入れ替える
			UpdatePartyData(Area, Rank6);
			UpdateNPCInfo(Area, Rank6);

			//バトルスタートボタンのバン絵表示更新
			CheckBattleStartButtonBanSpriteState();

			BaseTween.method = UITweener.Method.EaseInOut;
			BaseTween.duration = 0.3f;
			BaseTween.from = pos;
			BaseTween.to = new Vector3(0.0f, pos.y, pos.z);
			BaseTween.Reset();
			BaseTween.Play(true);

			StartCoroutine(WaitListMoveSecond(0.3f));
		} else {
			// Without a second move the slide is over after the first tween, so input is unblocked
			// here.
			isMoveList = false;
			DownInput = false;
		}
	}

	/// <summary>
	/// Waits out the entering tween before input is unblocked.
	/// </summary>
	private IEnumerator WaitListMoveSecond(float time)
	{
		yield return new WaitForSeconds(time);
		isMoveList = false;
		DownInput = false;
	}

	/// <summary>
	/// Drags and flicks count only after the tutorial, in PARTY_INFO, with no slide running, and
	/// after a press on the panel.
	/// </summary>
	private bool TapCheck()
	{
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) { return false; }
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO) { return false; }
		if (isMoveList) { return false; }
		if (DownInput == false) { return false; }
		return true;
	}

	/// <summary>
	/// Reads the deck at the swiped-to NowIndex. Swiping here does not write SelectDeck back.
	/// </summary>
	public GoeDeckInfo GetSelectDeck()
	{
		return GoeUserStatusManager.Instance.GetDeckInfo(NowIndex);
	}
    
	/// <summary>
	/// Sets fixed start and end points for the popup tween per orientation, both at z -900.
	/// </summary>
	private void SetPopUpTween()
	{
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
			PopUpTween.from = new Vector3(290.0f, 125.0f, -900.0f);
			PopUpTween.to = new Vector3(290.0f, 140.0f, -900.0f);
		} else {
			PopUpTween.from = new Vector3(180.0f, 208.0f, -900.0f);
			PopUpTween.to = new Vector3(180.0f, 200.0f, -900.0f);
		}
	}
    
	public bool GetisMoveList()
	{
		return isMoveList;
	}
    
	/// <summary>
	/// Runs only in the PARTY_INFO phase. It switches the parameter panels every
	/// BattleInfoChangeWaitTime seconds; with a wait of 3, panel 1 appears after 3 seconds and
	/// panel 0 after 6.
	/// </summary>
	void Update()
	{
		if (sManager.StagePhase != NorvaLix.STAGE_PHASE.PARTY_INFO) {
			return;
		}
		if (UpdatePanel) {
			Cnt += Time.deltaTime;
			if (Cnt >= GoeDynamicStatusManager.Instance.BattleInfoChangeWaitTime) {
				Cnt = 0.0f;
				if (type == 0) {
					type = 1;
				} else {
					type = 0;
				}
				// Both panels are switched off before one is enabled, so only one is visible at a
				// time.
				ParamPanel[0].enabled = false;
				ParamPanel[1].enabled = false;
				ParamPanel[type].enabled = true;
			}
		}
	}

	/// <summary>
	/// type and Cnt are left as they are, so the next switch in Update still follows the earlier
	/// type.
	/// </summary>
	public void ResetPanel()
	{
		ParamPanel[0].enabled = true;
		ParamPanel[1].enabled = false;
	}
    
	/// <summary>
	/// The list's x is set to the running sum of deltas. Since slides leave the list at 0 with
	/// MoveOffset reset, the list follows the finger from rest.
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if (TapCheck() == false) { return; }

		MoveOffset += pos.x;
		Vector3 movePos;
		movePos = Offset.transform.localPosition;
		movePos.x = MoveOffset;
		Offset.transform.localPosition = movePos;
	}

	/// <summary>
	/// Releasing after a real drag picks the next deck. A release within the click threshold leaves
	/// the list and index unchanged.
	/// </summary>
	private void inputTouchUpEvent(Vector2 pos)
	{
		if (TapCheck() == false) { return; }
		if (CheckListMove() == false) { return; }
		CheckNextMove();
	}

	/// <summary>
	/// A cancelled touch is resolved the same way as a release.
	/// </summary>
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if (TapCheck() == false) { return; }
		if (CheckListMove() == false) { return; }
		CheckNextMove();
	}

	/// <summary>
	/// A flick changes the deck by its direction alone, without the 100-unit or click threshold: a
	/// leftward flick goes forward, anything else goes back, with the same wrap-around.
	/// </summary>
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if (TapCheck() == false) { return; }
		int old_index = NowIndex;
		if (pos.x < 0.0f) {
			NowIndex++;
		} else {
			NowIndex--;
		}
		if (NowIndex < 0) {
			NowIndex = MaxIndex - 1;
		}
		if (NowIndex >= MaxIndex) {
			NowIndex = 0;
		}
		StartMoveList(old_index);
	}


}
