/*
 * Runs the save-slot selection screen. On scene start it makes sure a device ID exists, asks the
 * server which slots hold characters, and fills the slot labels. Tapping an empty slot opens a
 * name panel, and confirming the name registers a new character; tapping a filled slot logs in.
 * Both paths end in StartLogin, which loads shared status tables and offers to resume an
 * interrupted battle or casino session before ChangeScene preloads assets and moves to stage
 * select. A transfer-code panel, a modal mask and a back-button handler share the screen, and
 * input is gated by SceneMove and StopAllTap, which each network failure branch clears while
 * re-enabling the slot colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NorvaLix;
using GalreBex;

/// <summary>
/// ゲーム開始シーン制御
/// </summary>
[ExecuteInEditMode]
public class BriterenLoginScene : BriterenSceneBase 
{
	// Unity側でのエディット用
	#region Unity

	/// スロットのラベルポインタ
	public UILabel[]	SLotName;

	/// 管理用メッセージ
	public UILabel		AdminMessage;
	/// バックボタン
	public GoeBackButton	BackButton;

	/// ボタン
	public BoxCollider[]	Button;

	#endregion Unity

	/// 選択中のスロットインデックス
	private int SlotIndex;

	/// フェードアウトを行わない
	private bool NotFadeOut;
	
	#region シーン処理

	/// プリロードするAssetBundle名
	public string[] preloadAssetBundles;
	/// プリロードするプレハブ
	public GameObject[] preloadPrefab;

	#endregion シーン処理

	/// <see cref="SetActive"/> 設定用
	public GameObject GooglePlayGameObj;

	// 移行コード

	/// <see cref="SetActive"/> 設定用
	public bool mOutTapTakeoverButton;
	/// <see cref="SetActive"/> 設定用
	public GameObject mTapTakeoverButtonObject;

	/// <see cref="SetActive"/> 設定用
	public GameObject mTakeoverTop;
	/// <see cref="localPosition"/> 設定用
	public GameObject mTakeoverRoot;

	/// 動作設定用
	public TweenPosition mSlotSelectTween;
	/// 動き設定用
	public TweenPosition mTakeoverTweenIn;
	/// タップコリジョン
	public BoxCollider[] mTakeoverCollider;

	/// <summary>
	/// Transfer-code login panel. TapSlotSelect writes the chosen slot index into it,
	/// SetUpdate(true) switches it on after the slide-in finishes, and CanTapBackButton lets it
	/// refuse a back request.
	/// </summary>
	public GoeTakeoverLogin mTakeoverLogin;
	/// バックボタン
	public TweenPosition TakeoverBackButtonTween;
	/// バックボタン
	public GoeBackButton TakeoverBackButton;
	
	public UISprite Mask;
	public BoxCollider MaskCollider;
	public UIPanel MaskPanel;

	/// 移行コードステータス
	private enum TAKEOVER_STATE
	{
		/// <summary>
		/// NONE means no transfer panel is open, so back leaves for the title. TapTakeover sets
		/// SLOT_SELECT, WaitTakeoverTweenIn sets INPUT once a slot is chosen, and
		/// WaitTakeoverTweenOut returns to NONE.
		/// </summary>
		NONE = 0,
		SLOT_SELECT,
		INPUT,
	}

	/// 移行状態ステータス
	private TAKEOVER_STATE TakeOverState = TAKEOVER_STATE.NONE;

	/// 名前入力中
	private bool isNameInput = false;

	/// スロットインデックス
	private int NameIndex = 0;
	
	/// 開始時の名前ID
	private int StartName = 2000;
	
	/// ネーム数
	private int NameIndexMax = 10;
	
	/// ランダムで出す名前ラベル
	public UILabel	NameChangeLabel;
	
	/// 動作設定用
	public TweenPosition NameTween;

	/// 動作設定用
	public TweenPosition BackNameTween;
	
	/// OBJ制御用
	public GameObject NameInputTop;

	/// 入力まち中
	private bool WaitMaskTap = false;

	/// マスクアニメーション
	public GoeMaskAnimation ma;

	/// すべてのタップ禁止
	public bool StopAllTap;

	#region 名前変更
	/// <see cref="BriterenUserStatusManager.setUserName"/> 設定時に利用
	private string NewName = string.Empty;
	/// <summary>
	/// One flag per slot, indexed 0 to 2 like the slot labels. DeleateLogin is set after the server
	/// deletes character data, and DataResetFlg is set for a slot holding the placeholder name;
	/// either flag makes NameChangeOK rename the existing account instead of registering a new one.
	/// </summary>
	private bool[] DeleateLogin = new bool[3] { false, false, false };
	private bool[] DataResetFlg = new bool[3] { false, false, false };
	#endregion


	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		// The class runs in edit mode as well, so all runtime setup is skipped unless the game is
		// playing.
		if (!Application.isPlaying)
		{
			return;
		}

		// The Google Play achievements and leaderboard buttons are hidden when the player is not
		// signed in.
		if ( PlayGameServices.isSignedIn() == false )
		{
			GooglePlayGameObj.SetActive(false);
		}

		mTakeoverTop.SetActive(false);
		// The transfer-code button is shown or hidden according to the inspector flag.
		mTapTakeoverButtonObject.SetActive( mOutTapTakeoverButton );

		GoeUserStatusManager.Instance.ClearFriendCode();

		// The mask panel is enabled and then the mask is closed, so the screen starts with no
		// dimming.
		MaskPanel.enabled = true;
		UpdateMask(false);

		// The name panel first shows the text for StartName, which matches NameIndex 0 used by
		// NameRandom.
		NameChangeLabel.text = GoeDataTableManager.Instance.GetText(StartName);
		NameInputTop.SetActive(false);
	}

	/// <summary>
	/// OnEnable
	/// </summary>
	private void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so the hardware back button only reaches this
		// scene while it is enabled.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}

	/// <summary>
	/// OnDisable
	/// </summary>
	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}

	/// <summary>
	/// シーン開始処理
	/// </summary>
	public override void SceneInit()
	{
		// Slot labels are cleared and the slot buttons are disabled until the server reports which
		// slots are filled.
		for (int index = 0; index < SLotName.Length; index++)
		{
			SLotName[index].text = string.Empty;
		}
		AdminMessage.text = string.Empty;

		SetColliderEnabled(false);

		BackButton.SetTitleLabel(2001000);	// セーブデータ選択

		TakeoverBackButton.SetTitleLabel(2090013);	// 戻る

		// An existing device ID goes straight to the slot check; otherwise one is created first,
		// and CreateUIID then runs the check itself.
		if (GoeUserStatusManager.Instance.getUIID().Length != 0)
		{
			CheckSlot();
		}
		else
		{
			CreateUIID();
		}
	}

	/// <summary>
	/// シーン終了処理
	/// </summary>
	public override void SceneRelease()
	{	
		// Release only reports completion to the scene manager.
		GoeSceneManager.Instance.FinSceneRelease();
	}

	/// <summary>
	/// 画面回転
	/// </summary>
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		// Sent to every child; children without the method are ignored.
		BroadcastMessage("ChangeScreenRotationStretch" , null , SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// ボタンタップ時の当たり判定有効設定
	/// </summary>
	private void SetColliderEnabled(bool _enabled)
	{
		// Null entries in the button array are skipped.
		for (int index = 0; index < Button.Length; index++)
		{
			if (Button[index] != null)
			{
				Button[index].enabled = _enabled;
			}
		}
	}

	/// <summary>
	/// ユーザーIDの生成
	/// </summary>
	private void CreateUIID()
	{
		// ユーザーIDの生成
		string UID = string.Empty;
		
		// If no device ID can be obtained, an OK dialog is shown and its callback quits the
		// application.
		UID = AndroidOpenUDID.GetOpenUDID();

		if (UID == null)
		{
			CallBack.CallBack CallBack = new CallBack.CallBack(ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 20000013);
			return;
		}

		GoeUserStatusManager.Instance.setUIID(UID);

		// Each of the three slots gets its own login ID built from the device ID, so slot index 0
		// gets the ID followed by "-1" and index 2 gets the ID followed by "-3".
		for (int index = 0; index < 3; index++)
		{
			GoeUserStatusManager.Instance.setLoginID(UID + "-" + (index + 1), index);
		}

		// The encrypted preferences are keyed by the new device ID.
		GoeCryptPlayerPrefs.Instance.Flash();
		if(GoeCryptPlayerPrefs.Instance!=null)
		{
			GoeCryptPlayerPrefs.Instance.SetCryptKey(UID);
		}

		CheckSlot();
	}
	
	
	/// <summary>
	/// エラーCallBack
	/// </summary>
	private void ErrorCallBack(CallBackType Type)
	{
		// Reached only when no device ID could be obtained; the game cannot continue, so it quits.
		GoePopUpManager.Instance.RemoveDialog();
		Application.Quit();
	}

	/// <summary>
	/// スロットの確認
	/// </summary>
	private void CheckSlot()
	{
		// The server reply arrives in SlotCheckCallBack.
		CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(SlotCheckCallBack);
		GalreBexVariable.Instance.SlotCheck(CallBack);
	}

	/// <summary>
	/// スロットの確認
	/// </summary>
	private void SlotCheckCallBack(ErrorCode eCode)
	{
		// 成功通知
		if (eCode == ErrorCode.s_OK)
		{
			// データの反映
			for (int index = 0; index < SLotName.Length; index++)
			{
				// An empty label later marks the slot as free for TapSlotButton and
				// TapDeleateButton.
				SLotName[index].text = GoeUserStatusManager.Instance.getUserName(index);

				// A slot holding this fixed placeholder name is shown as empty and flagged, so
				// confirming a name later renames the account rather than registering a new one.
				if (SLotName[index].text == "zenvitia")
				{
					SLotName[index].text = string.Empty;
					DataResetFlg[index] = true;
				}
			}

			// Slot buttons become tappable only after the slot list has arrived.
			SetColliderEnabled(true);

			CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(AdminMessageCallBack);
			// The admin message request and the fade-in both start without waiting on each other.
			GalreBexVariable.Instance.GetAdminPopup(CallBack);

			GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		}
		// 失敗通知
		else
		{
			// On failure the inputs are unlocked, but no fade-in is started.
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// 管理ポップアップ情報取得
	/// </summary>
	private void AdminMessageCallBack(ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{	
			// データの反映
			AdminMessage.text = GoeDynamicStatusManager.Instance.AdminMessage;
			// The stored message is cleared after it is copied to the label.
			GoeDynamicStatusManager.Instance.AdminMessage = string.Empty;
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// タップしたボタンGameObject を指定してSLotの値をずらす　入力値は０～２
	public void TapSlotButton(GameObject gameObject)
	{
		// Checked before the button name is parsed.
		if (StopAllTap)
		{
			return;
		}

		// The slot index comes from the GameObject name, for example "Button2" gives 2 - 1 = 1.
		// Any other name format makes int.Parse throw.
		int index = int.Parse(gameObject.name.Replace("Button", string.Empty)) - 1;

		if (SceneMove)
		{
			return;
		}

		// Later slot taps are ignored until a failure callback or CloseNameInput clears SceneMove.
		SceneMove = true;

		SlotIndex = index;
		// 新規	
		if (SLotName[index].text.Length == 0)
		{
			// Interrupted-battle data for the empty slot is deleted before registering, so the new
			// character is never offered an old resume.
			NorvaLixResume.Instance.Init();
			NorvaLixResume.Instance.Delete(SlotIndex);

			StartRegist(index);
		}
		// ログイン処理
		else
		{
			StopAllTap = true;	// ログインの成否まで操作をロック
			StartLogin(index, false);
		}
	}

	/// <summary>
	/// 新規登録時にCallBack
	/// </summary>
	private void RegistCallBack(ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{	
			// After registration succeeds, the name is stored for the slot and StartLogin runs
			// with _finLogin false, so a Login request still follows.
			GoeUserStatusManager.Instance.setUserName(NewName, SlotIndex);
			StartLogin(SlotIndex,false);
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// 名前の作成
	/// </summary>
	private string CreateStartUserName()
	{
		return GoeDataTableManager.Instance.GetText(0);
	}

	/// <summary>
	/// ゲーム新規開始
	/// </summary> 
	private void StartRegist(int _index)
	{
		// The 0.31 s lock covers the name panel sliding in.
		StartStopAllTap(0.31f);
		
		SlotIndex = _index;
		GoeUserStatusManager.Instance.SelectSlot = _index;

		// Resets this slot's target item and mixed recipe setting to 0.
		GoeOptionSettings.Instance.SetTargetItemAndMixedRecipeId(0, 0, _index);

		// While this flag is set, the back button closes the name panel instead of leaving the
		// scene.
		isNameInput = true;
		
		// UIのON
		BackNameTween.Play(true);
		NameInputTop.SetActive(true);
		NameTween.Play(true);
		UpdateMask(true);
	}

	/// <summary>
	/// ゲーム新規開始
	/// </summary> 
	private void StartRegist()
	{
		// Input stays locked until a failure callback or the scene change.
		StopAllTap = true;	// ログインの成否まで操作をロック
		
		// 言語を設定していない時の処理
		if (GoeOptionSettings.Instance.GetOptionLaungage(SlotIndex) == global::NorvaLix.LanguageType.NONE)
		{
			// Androidの時は、端末の言語を設定
			if (Application.platform == RuntimePlatform.Android)
			{
				// Runs only when the slot has no language yet. On Android the device's preferred
				// language ID is cast directly to LanguageType; every other platform gets JPN.
				GoeOptionSettings.Instance.SetOptionLaungage ((global::NorvaLix.LanguageType)AndroidDeviceInfo.GetPreferredLanguageID(), SlotIndex);                
			}else
			{
				GoeOptionSettings.Instance.SetOptionLaungage(global::NorvaLix.LanguageType.JPN, SlotIndex);
			}
		}

		// Registers the slot under the NewName that NameChangeOK captured.
		CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(RegistCallBack);
		GalreBexVariable.Instance.Regist(CallBack, SlotIndex, NewName);
	}

	/// <summary>
	/// ゲーム継続開始
	/// </summary> 
	private void StartLogin(int _index, bool _finLogin)
	{
		// Before any login request, the slot is selected and recorded as the last slot, and the
		// shared lookup tables below are filled.
		GoeUserStatusManager.Instance.SelectSlot = _index;
		GoeOptionSettings.Instance.SetLastSlot(_index);
		
		// ダイナミックステータスの設定
		// 吸血攻撃
		GoeDynamicStatusManager.Instance.SetVampireDrainAtkPowerRate();
		// 武器取れないカテゴリ登録
		GoeDynamicStatusManager.Instance.SetWeaponNGCategory();
		// 武器終了カテゴリ登録
		GoeDynamicStatusManager.Instance.SetWeaponCategory();
		// 強化カテゴリ登録
		GoeDynamicStatusManager.Instance.SetUpgradeCategory();
		// レシピカテゴリ登録
		GoeDynamicStatusManager.Instance.SetRecipeCategory();
		// 売却不可カテゴリ
		GoeDynamicStatusManager.Instance.SetNonSaleCategory();
		// 成功率アップ素材カテゴリー
		GoeDynamicStatusManager.Instance.SetMixedSucssesUpItemCategory();
		// 至高の素材カテゴリ
		GoeDynamicStatusManager.Instance.SetUltimateMaterialCategory();
		// 守護獣の輪廻転生カテゴリ
		GoeDynamicStatusManager.Instance.SetMemberTransmigrationCategory();	// ピックアップを行いリストのインデックスが変わるため
		// プレイヤーの輪廻転生カテゴリ
		GoeDynamicStatusManager.Instance.SetPlayerTransmigrationCategory();	// 同様
		// プレイヤーの輪廻転生レシピID
		GoeDynamicStatusManager.Instance.SetPlayerTransmigrationRecipeID();	// 同様
		// 守護獣超進化素材指定
		GoeDynamicStatusManager.Instance.SetSupporterSpecialEvolutionMaterialID();
		// 通知可能イベント確認
		GoeDynamicStatusManager.Instance.SetNotificationEventStageID();
		
		// 最大エリア数
		GoeDynamicStatusManager.Instance.MaxAreaNum = int.Parse (GoeDataTableManager.Instance.GetText (800000939));
		// 累計勝利クエスト数、累計探索クエスト数を取得
		GoeQuestAchievementManagerParamater.Instance.CheckStageClearAchivementList();
		
		// デッキ拡張可能数
		GoeDynamicStatusManager.Instance.MaxExtensionDeckNum = int.Parse(GoeDataTableManager.Instance.GetText(800002029));
		
		// Character IDs are set first and NPC weapon info is created afterwards.
		GoeDynamicStatusManager.Instance.SetCharacterIDList();
		GoeUserStatusManager.Instance.CreateNPCWeaponInfo();

		GoeDynamicStatusManager.Instance.SetEvolutionPossibleSupporterList();

		GoeDynamicStatusManager.Instance.SetAdvertisementDisplayList();

		GoeDynamicStatusManager.Instance.CheckInSessionLimitRanking();
		
		
		// Slot buttons stay disabled while dialogs or network requests are pending.
		SetColliderEnabled(false);

		// Both flags are reset so only the choices made in this login can set them.
		GoeDynamicStatusManager.Instance.isBattleResume = false;
		GoeDynamicStatusManager.Instance.isBattleAbort = false;
		
		// 前回の中断情報が消費仕切れていない場合、再開確認
		if (NorvaLixResume.Instance.CheckData(_index))
		{
			// An interrupted battle is checked first, and the casino is checked only when there is
			// no battle data, so at most one resume dialog appears.
			CallBack.CallBack CallBack = new CallBack.CallBack(ResumeCheckCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.YES_NO, CallBack, 20000051);
		}
		// カジノ中断充足がある場合はカジノ中断再開確認
		else if(GoeDynamicStatusManager.Instance.casinoInfo.CheckData(GoeUserStatusManager.Instance.SelectSlot))
		{
			CallBack.CallBack CallBack = new CallBack.CallBack(CasinoResumeCheckCallBack);
			GoePopUpManager.Instance.CreateDialog( DialogType.YES_NO, CallBack, 20000115 );
		}
		else
		{
			// _finLogin is true only when the caller has already logged in, after a rename, so the
			// scene changes without a second Login request.
			if (_finLogin)
			{
				StartCoroutine(ChangeScene());
			}
			else
			{
				CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(LoginCallBack);
				GalreBexVariable.Instance.Login(CallBack, _index);
			}
		}
	}
	
	// 再開確認CallBack
	private void ResumeCheckCallBack(CallBackType Type)
	{
		// Both answers load and check the saved battle. YES with valid data sets isBattleResume,
		// NO with valid data sets isBattleAbort, and invalid data is deleted. Only YES with
		// invalid data shows an error dialog before logging in.
		GoePopUpManager.Instance.RemoveDialog();
		
		GoeDynamicStatusManager.Instance.isBattleResume = false;
		
		// YES
		if (Type == CallBackType.YES)
		{
			// 整合性が取れていれば再開
			if (NorvaLixResume.Instance.LoadAndConsistency(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID()))
			{
				GoeDynamicStatusManager.Instance.isBattleResume = true;
			}
			// エラーポップアップ
			else
			{
				NorvaLixResume.Instance.Init();
				NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
				
				CallBack.CallBack CallBack = new CallBack.CallBack(ResumeErrorCallBack);
				GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 20000052);
				
				// ResumeErrorCallBack sends the login once the error dialog is closed.
				return;
			}
		}
		// No
		else
		{
			// Choosing not to resume still marks a valid battle as aborted, so it is handled after
			// login.
			if (NorvaLixResume.Instance.LoadAndConsistency(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID()))
			{
				GoeDynamicStatusManager.Instance.isBattleAbort = true;
			}
			else
			{
				NorvaLixResume.Instance.Init();
				NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
			}
		}
		
		CallBack.NetWorkCallBack CallBack1 = new CallBack.NetWorkCallBack(LoginCallBack);
		GalreBexVariable.Instance.Login(CallBack1, GoeUserStatusManager.Instance.SelectSlot);
	}

	/// <summary>
	/// 再開確認CallBack
	/// </summary>
	private void CasinoResumeCheckCallBack(CallBackType Type)
	{
		// YES with consistent data runs the admission check, and a resultValue of 1 resumes
		// through a normal login. Any other value logs in and then deletes the casino data.
		// Inconsistent data shows an error dialog in either branch. NO with consistent data logs
		// in and then deletes the casino data.
		GoePopUpManager.Instance.RemoveDialog();
		
		GoeDynamicStatusManager.Instance.isCasinoResume = false;
		
		// YES
		if (Type == CallBackType.YES)
		{
			// 整合性が取れていれば再開
			if (GoeDynamicStatusManager.Instance.casinoInfo.LoadAndConsistency(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID()))
			{
				int resultValue = 0;
				string errorMessage = string.Empty;
				ArrayList bodyArr = GoeGenericFunction.Instance.CasinoAdmissionLimitCheck( (int)GoeDynamicStatusManager.Instance.casinoInfo.GemeType, out resultValue, out errorMessage );

				// 条件達成している場合は
				if (resultValue == 1)
				{
					GoeDynamicStatusManager.Instance.isCasinoResume = true;
					
					CallBack.NetWorkCallBack CallBack1 = new CallBack.NetWorkCallBack(LoginCallBack);	// ログイン
					GalreBexVariable.Instance.Login(CallBack1, GoeUserStatusManager.Instance.SelectSlot);
				}
				// 条件を満たさなくなってしまった場合は
				else
				{
					CallBack.NetWorkCallBack CallBack2 = new CallBack.NetWorkCallBack(DeleateCasinoInterruptionDataLoginCallBack);	// カジノ中断データ削除
					GalreBexVariable.Instance.Login(CallBack2, GoeUserStatusManager.Instance.SelectSlot);
				}
			}
			// エラーポップアップ
			else
			{
				CallBack.CallBack CallBack = new CallBack.CallBack(CasinoResumeErrorCallBack);
				GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 20000052);
				
				return;
			}
		}
		// No
		else
		{
			// 整合性が取れていれば中断データ削除
			if (GoeDynamicStatusManager.Instance.casinoInfo.LoadAndConsistency(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID()))
			{
				CallBack.NetWorkCallBack CallBack1 = new CallBack.NetWorkCallBack(DeleateCasinoInterruptionDataLoginCallBack);	// ログイン
				GalreBexVariable.Instance.Login(CallBack1, GoeUserStatusManager.Instance.SelectSlot);
			}
			else
			{
				CallBack.CallBack CallBack = new CallBack.CallBack(CasinoResumeErrorCallBack);
				GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 20000052);
				
				return;
			}
		}
	}

	/// <summary>
	/// カジノ中断充足データ削除
	/// </summary>
	private IEnumerator DeleateCasinoInterruptionData()
	{
		// Runs only after a successful login. It sends the casino abort, polls once per frame
		// until the send finishes, deletes this slot's local casino data, and then changes scene.
		GoeCasinoNetwork casinoNetwork = new GoeCasinoNetwork();
		
		casinoNetwork.SendCasinoAbort();
		
		while(casinoNetwork.IsSendCasinoAbort())
		{
			yield return 0;
		}
		
		GoeDynamicStatusManager.Instance.casinoInfo.Delete(GoeUserStatusManager.Instance.SelectSlot);
		
		StartCoroutine(ChangeScene());
		
		yield break;
	}
	
	/// 再開確認エラーCallBack
	private void ResumeErrorCallBack(CallBackType Type)
	{
		// The broken resume data was already deleted in ResumeCheckCallBack, so this is a plain
		// login.
		GoePopUpManager.Instance.RemoveDialog();
		
		CallBack.NetWorkCallBack CallBack1 = new CallBack.NetWorkCallBack(LoginCallBack);
		GalreBexVariable.Instance.Login(CallBack1, GoeUserStatusManager.Instance.SelectSlot);
	}

	/// <summary>
	/// 再開確認エラーCallBack
	/// </summary>
	private void CasinoResumeErrorCallBack(CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();

		// Casino data is deleted only after a successful login, through
		// DeleateCasinoInterruptionDataLoginCallBack.
		CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(DeleateCasinoInterruptionDataLoginCallBack);	// カジノ中断データ削除、ログインの順に実行
		GalreBexVariable.Instance.Login(CallBack, GoeUserStatusManager.Instance.SelectSlot);
	}

	/// <summary>
	/// カジノ中断データ削除、ログイン
	/// </summary>
	private void DeleateCasinoInterruptionDataLoginCallBack(GalreBex.ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{	
			StartCoroutine(DeleateCasinoInterruptionData());
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// ログインのCallBack
	/// </summary>
	private void LoginCallBack(ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{	
			// The manager flag is cleared before the dialog so a later login does not show it
			// again.
			if (GoeDynamicStatusManager.Instance.DeleateCharaData)
			{
				GoeDynamicStatusManager.Instance.DeleateCharaData = false;

				CallBack.CallBack CallBack = new CallBack.CallBack(ClearDBCallBack);
				GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 20000088);
			}
			else
			{
				StartCoroutine(ChangeScene());
			}
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// キャラデータクリアポップアップ
	/// </summary>
	private void ClearDBCallBack(CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		
		// Any dialog button sends the data-delete request, and NetworkReciver handles the reply.
		CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(NetworkReciver);
		GalreBexVariable.Instance.DataDelete(CallBack);
	}

	/// <summary>
	/// データリセット通信結果
	/// </summary>
	private void NetworkReciver(GalreBex.ErrorCode eCode)
	{
		// 成功通知
		if (eCode == ErrorCode.s_OK)
		{
			// After the server deletes character data the slot is shown as empty and both flags
			// are set, so confirming a name goes through the rename path. The lock held since
			// login is handed to the same short timer that StartRegist uses for the name panel.
			StartStopAllTap(0.31f);
			SLotName[GoeUserStatusManager.Instance.SelectSlot].text = string.Empty;
			DataResetFlg[GoeUserStatusManager.Instance.SelectSlot] = true;
			DeleateLogin[GoeUserStatusManager.Instance.SelectSlot] = true;
			isNameInput = true;

			// UIのON
			BackNameTween.Play(true);
			NameInputTop.SetActive(true);
			NameTween.Play(true);

			UpdateMask(true);
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// ユーザー削除
	/// </summary>
	public void TapDeleateButton(int index)
	{
		// Only a filled slot can be deleted. The chain is login, then UserDelete, then an OK
		// dialog whose callback quits the application.
		if (SLotName[index].text.Length != 0)
		{
			GoeUserStatusManager.Instance.SelectSlot = index;
			CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(DeleateLoginCallBack);
			GalreBexVariable.Instance.Login(CallBack, index);
		}
	}

	/// <summary>
	/// 成功
	/// </summary>
	private void DeleateLoginCallBack(GalreBex.ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(FinDeleateCallBack);
			GalreBexVariable.Instance.UserDelete(CallBack);
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// 成功
	/// </summary>
	private void FinDeleateCallBack(GalreBex.ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{
			CallBack.CallBack CallBack = new CallBack.CallBack(DeleateCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 90000000);
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// 削除完了
	/// </summary>
	private void DeleateCallBack(CallBackType Type)
	{
		// The application quits whichever button closes the completion dialog.
		Application.Quit();
	}

	/// <summary>
	/// シーンの変更
	/// </summary>
	IEnumerator ChangeScene()
	{
		// The steps run in order: load the tips table, fade out the BGM, fade out the screen, load
		// user data, wait for icons, preload bundles and atlases, warm prefabs, reset per-session
		// state, and finally switch to stage select.
		yield return StartCoroutine(GoeFadeSingleton.Instance.LoadTipsTable(true));
		
		// BGMフェードアウト
		GoeSoundManager2.Instance.StopBgm(0.5f);

		if( NotFadeOut )
		{
			yield return new WaitForSeconds(0.01f);
		}
		else
		{
			yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));
		}
		
		BriterenPatchManager.Instance.noNetworkError = false;
		
		GoeUserStatusManager.Instance.LoadUserData();
		
		// Waits one frame at a time until icon loading reports it is done.
		while ( GoeIconManager2.Instance.CheckIconLoading() == false )
		{
			yield return new WaitForEndOfFrame();
		}
		
		// AssetBundleのプリロード
		if (preloadAssetBundles != null)
		{
			foreach(string assetPath in preloadAssetBundles)
			{
				// Null or empty names are skipped, and bundles load one after another.
				if( string.IsNullOrEmpty(assetPath) )
				{
					continue;
				}
				
				yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundle(assetPath));
			}
		}
		
		// Each atlas prefab is loaded from its bundle and its UIAtlas is kept in the shared
		// manager for later scenes.
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, "P_PetSkillIcon", false));
		GameObject AtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, "P_PetSkillIcon") as GameObject;
		GoeDynamicStatusManager.Instance.SupporterSkillIconAtlas = AtlasPrefab.GetComponent<UIAtlas>();
		
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, "P_PrincessSKillIcon", false));
		GameObject PSAtlasPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(this.gameObject, "P_PrincessSKillIcon") as GameObject;
		GoeDynamicStatusManager.Instance.PrincessSkillIconAtlas = PSAtlasPrefab.GetComponent<UIAtlas>();
		
		
		// Runs after all bundles are loaded.
		PreLoadPrefab();

		// プレイヤーIDを設定し、報酬受取を行う
		GoePurchaseManager.Instance.EndLoginAccount = true;
		
		// クライアント工程チュートリアル中のデータクリア
		NorvaLixManager.Instance.ResetClientTutorialData();
		
		// カジノ報酬情報ハッシュ初期化
		GoeDynamicStatusManager.Instance.CasinoPrizeInfoHash = "-1";

		// SS実績の確認
		GoeQuestAchievementManagerParamater.Instance.SetCheckALLAchievementWithStageIDList();
		
		// SBGM
		if (GoeSpecialItemBGMManager.Instance != null)
			GoeSpecialItemBGMManager.Instance.InitData();
		// 王女ボイス
		if (GoePrincessVoiceManager.Instance != null)
			GoePrincessVoiceManager.Instance.InitData();

		GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.STAGE_SELECT);
	}
	
	#region 名前変更

	/// <summary>
	/// InputClose
	/// </summary>
	void CloseNameInput()
	{
		// Ignored while the panel's back tween is still playing or while input is locked.
		if(BackNameTween.enabled)
		{
			return;
		}

		if(StopAllTap)
		{
			return;
		}
		
		StartStopAllTap(0.31f);
		// Slot buttons are re-enabled and SceneMove is cleared, so another slot can be chosen.
		SetColliderEnabled(true);
		
		isNameInput = false;
		SceneMove = false;
		BackNameTween.Play(false);
		NameTween.Play(false);
		UpdateMask(false);

		// The panel object is deactivated only after 0.3 s, so the closing tweens can finish
		// first.
		StartCoroutine(WaitCloseNameInput());
	}

	/// <summary>
	/// WaitCloseNameInput
	/// </summary>
	IEnumerator WaitCloseNameInput()
	{
		yield return new WaitForSeconds(0.3f);
		NameInputTop.SetActive(false);

	}
	#endregion

	/// <summary>
	/// inputBackButtonEvent
	/// </summary>
	void inputBackButtonEvent()
	{
		// Back presses are ignored while a popup, any of the three tweens or the input lock is
		// active. Otherwise the name panel closes first, then the transfer panel, and if neither
		// is open the game returns to the title.
		if(GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}

		if(mSlotSelectTween.enabled)
		{
			return;
		}

		if(mTakeoverTweenIn.enabled)
		{
			return;
		}

		if(NameTween.enabled)
		{
			return;
		}

		if(StopAllTap)
		{
			return;
		}

		if(isNameInput)
		{
			CloseNameInput();
		}
		else if(TakeOverState != TAKEOVER_STATE.NONE)
		{
			TapTakeoverBack();
		}
		else
		{
			if(!SceneMove)
			{
				StartCoroutine(BackScene());
			}
		}
	}


	/// <summary>
	/// タイトルに戻る
	/// </summary>
	public void TapBackButton()
	{
		// Both guards stop a second scene change from starting.
		if(SceneMove)
		{
			return ;
		}

		if(StopAllTap)
		{
			return ;
		}

		StartCoroutine(BackScene());
	}
	
	/// <summary>
	/// バックでタイトルに戻る
	/// </summary>
	IEnumerator BackScene()
	{
		// Input is locked briefly and SceneMove stays set, so no slot can be tapped during the
		// blackout.
		StartStopAllTap(0.31f);
		
		SceneMove = true;
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.TITLE);
	}
	
	/// <summary>
	/// プレハブの事前読み込み
	/// </summary>
	void PreLoadPrefab()
	{
		// Each prefab is created and destroyed once so it is loaded before the next scene; null
		// entries are skipped.
		foreach (GameObject prefab in preloadPrefab)
		{
			if (prefab == null)
			{
				continue;
			}

			GameObject instance = Instantiate(prefab);
			if (instance == null)
			{
				continue;
			}
			
			Destroy(instance);
		}
	}

	/// <summary>
	/// アチーブメント（実績）の表示
	/// </summary>
	void TapGooglePlayAchievements()
	{
		// Opens the Google Play achievements view.
		GoeGooglePlayGameServiceManager.Instance.ShowAchievements();
	}
	
	/// <summary>
	/// リーダーボード（ランキング）の表示
	/// </summary>
	void TapGooglePlayLeaderBoard()
	{
		// Opens the Google Play leaderboard view.
		GoeGooglePlayGameServiceManager.Instance.ShowLeaderBoard();
	}

	/// <summary>
	/// 移行コード開始
	/// </summary>
	void TapTakeover()
	{
		// Ignored while input is locked.
		if(StopAllTap)
		{
			return;
		}

		StartStopAllTap(0.31f);
		
		TakeOverState = TAKEOVER_STATE.SLOT_SELECT;
		// Slot buttons are turned off so only the transfer panel's colliders take taps.
		SetColliderEnabled(false);

		mTakeoverTop.SetActive(true);
		UpdateMask(true);

		TakeoverBackButton.SetTitleLabel(2090013);	// 戻る
		TakeoverBackButtonTween.Play(true);

		mSlotSelectTween.Play(true);
		
		SetTakeoverColliderEnabled(true);
	}


	/// <summary>
	/// スロット選択
	/// </summary>
	void TapSlotSelect(GameObject gameobject)
	{
		if(StopAllTap)
		{
			return;
		}

		// The 0.61 s lock covers both 0.31 s waits in WaitTakeoverTweenIn. The slot index comes
		// from the name, for example "Slot3" gives 2.
		StartStopAllTap(0.61f);
		// スロット選択時に、IDをキャッシュ
		mTakeoverLogin.mSelectSlotIndex = int.Parse(gameobject.name.Replace("Slot", string.Empty)) - 1;
		
		mSlotSelectTween.Play(false);
		StartCoroutine( WaitTakeoverTweenIn() );
	}

	/// <summary>
	/// 移行コードUI動き
	/// </summary>
	IEnumerator WaitTakeoverTweenIn()
	{
		// Waits for the slot list to slide out, then switches to INPUT and resets the panel to the
		// tween's start position before playing it forward.
		yield return new WaitForSeconds(0.31f);

		TakeOverState = TAKEOVER_STATE.INPUT;
		// The Unity object check skips the tween steps when the component is missing or destroyed.
		if(mTakeoverTweenIn)
		{
			mTakeoverRoot.transform.localPosition = mTakeoverTweenIn.from;
			mTakeoverTweenIn.enabled = true;
			mTakeoverTweenIn.Play(true);
		}

		yield return new WaitForSeconds(0.31f);

		if(mTakeoverTweenIn)
		{
			// Disabling the tween lets the back-button guards accept input again, and the login
			// panel starts updating only after the slide-in.
			mTakeoverTweenIn.enabled = false;
			mTakeoverLogin.SetUpdate(true);
		}
	}

	/// <summary>
	/// 移行コードUI動き
	/// </summary>
	void TapTakeoverBack()
	{
		// Ignored while either transfer tween is playing or input is locked.
		if(mSlotSelectTween.enabled)
		{
			return;
		}

		if(mTakeoverTweenIn.enabled)
		{
			return;
		}

		if(StopAllTap)
		{
			return;
		}

		// The lock starts before CanTapBackButton, so a refused back still blocks input for 0.31
		// s.
		StartStopAllTap(0.31f);

		// 戻れないなら抜ける
		if(!mTakeoverLogin.CanTapBackButton())
		{
			return;
		}
		mTakeoverLogin.SetUpdate(false);
		
		SetTakeoverColliderEnabled(false);

		// Which tween reverses depends on how far the player got: the slot list, or the code-input
		// panel.
		if(TakeOverState == TAKEOVER_STATE.SLOT_SELECT)
		{
			mSlotSelectTween.Play(false);
		}
		else
		{
			if(mTakeoverTweenIn)
			{
				mTakeoverTweenIn.enabled = true;
				mTakeoverTweenIn.Play(false);
			}
		}

		UpdateMask(false);

		TakeoverBackButtonTween.Play(false);

		StartCoroutine( WaitTakeoverTweenOut() );
	}

	/// <summary>
	/// 移行コードUI動き
	/// </summary>
	IEnumerator WaitTakeoverTweenOut()
	{
		// After the 0.31 s slide-out, slot buttons return and the state goes back to NONE. This
		// happens only if the input tween exists.
		yield return new WaitForSeconds(0.31f);
		if(mTakeoverTweenIn)
		{
			mTakeoverTweenIn.enabled = false;
			SetColliderEnabled(true);
			SetTakeoverColliderEnabled(false);
			mTakeoverTop.SetActive(false);
			
			TakeOverState = TAKEOVER_STATE.NONE;
		}
	}

	/// <summary>
	/// 名前ランダム
	/// </summary>
	public void NameRandom()
	{
		// Cycles NameIndex from 0 to 9 and shows text ID StartName + NameIndex. With the defaults,
		// the first tap shows 2001, and after 2009 the next tap wraps to 2000.
		NameIndex++;
		if(NameIndex >= NameIndexMax)
		{
			NameIndex = 0;
		}
		NameChangeLabel.text = GoeDataTableManager.Instance.GetText(StartName + NameIndex);
	}

	/// <summary>
	/// 名前確定
	/// </summary>
	public void NameChangeOK()
	{
		if(StopAllTap)
		{
			return;
		}
		
		// Each character's UTF-8 byte count is capped at 2, so a single-byte character counts 1
		// and any other counts 2. For example, "abc" totals 3, and six two-byte characters total
		// 12.
		System.Text.Encoding sjisEnc = System.Text.Encoding.GetEncoding("utf-8");

		string newName = NameChangeLabel.text;
		// Stored in the field so the later Regist or ChangeUserName request sends the same name.
		NewName = NameChangeLabel.text;
		int strSize = 0;

		for(int i = 0; i < newName.Length; i ++)
		{
			// 一文字
			string str = newName.Substring(i, 1);

			int byteSize = sjisEnc.GetByteCount(str);

			if(byteSize > 2)
				byteSize = 2;
			strSize += byteSize;
		}
		
		// 禁止ワードが含まれている場合は
		if (GoeGenericFunction.Instance.NGWordCheck(newName))
		{
			CallBack.CallBack CallBack = new CallBack.CallBack(NameErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 20000056);

			return;
		}
		
		// 12
		if(strSize <= 0 || strSize > 12)
		{
			// Rejects an empty name (size 0) as well as any total over 12.
			CallBack.CallBack CallBack = new CallBack.CallBack(NameErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, CallBack, 20000011);
		}
		else
		{
			// With neither flag set, the slot gets a new registration. Otherwise the account is
			// renamed: login, then ChangeUserName, then NetworkNameChange.
			if(!DeleateLogin[SlotIndex] && !DataResetFlg[SlotIndex])
			{
				StartRegist();
			}
			// 名前の変更
			else
			{
				StopAllTap = true;
				
				CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(ChangeUserNameLoginCallBack);
				GalreBexVariable.Instance.Login(CallBack, SlotIndex);
			}
		}
	}

	/// <summary>
	/// 名前変更のCallBack
	/// </summary>
	private void ChangeUserNameLoginCallBack(GalreBex.ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(NetworkNameChange);
			GalreBexVariable.Instance.ChangeUserName(NewName , CallBack);
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// 通信結果
	/// </summary>
	private void NetworkNameChange(ErrorCode eCode)
	{
		//成功通知
		if (eCode == ErrorCode.s_OK)
		{	
			// _finLogin is true because the rename chain already logged in.
			GoeUserStatusManager.Instance.setUserName(NewName);
			StartLogin(SlotIndex,true);
		}
		// 失敗通知
		else
		{
			StopAllTap = false;
			SceneMove = false;
			SetColliderEnabled(true);
		}
	}

	/// <summary>
	/// 名前エラーCallBack
	/// </summary>
	private void NameErrorCallBack(CallBackType Type)
	{
		// Only closes the dialog; the name panel stays open for another try.
		GoePopUpManager.Instance.RemoveDialog();
	}

	/// <summary>
	/// 移行コードのタップ判定有効設定
	/// </summary>
	private void SetTakeoverColliderEnabled(bool _enabled)
	{
		// Null entries are skipped.
		for (int i = 0; i < mTakeoverCollider.Length; i++)
		{
			if (mTakeoverCollider[i] != null)
			{
				mTakeoverCollider[i].enabled = _enabled;
			}
		}
	}
	
	/// <summary>
	/// ログイン画面のタップ処理を一括設定
	/// </summary>
	public void SetLoginAllColliderEnabled(bool _enabled)
	{
		// Sets the slot buttons and the transfer colliders together.
		SetColliderEnabled(_enabled);
		SetTakeoverColliderEnabled(_enabled);
	}

	/// <summary>
	/// マスク管理
	/// </summary>
	void UpdateMask(bool _state)
	{
		// Opens or closes the shared mask animation referenced by ma.
		if(_state)
		{
			GoeMaskManager.Instance.OpenMask(ma , 0.2f , 0.5f);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(ma , 0.2f);
		}
	}

	/// <summary>
	/// マスク管理
	/// </summary>
	void TapMask()
	{
		// A tap on the mask acts like the back button, and repeat taps are ignored for 0.31 s.
		if(WaitMaskTap)
		{
			return ;
		}

		WaitMaskTap = true;
		
		// 戻るボタンイベント
		inputBackButtonEvent();
		
		StartCoroutine(WaitMaskTapCoroutine());
	}

	/// <summary>
	/// WaitMaskTap
	/// </summary>
	IEnumerator WaitMaskTapCoroutine()
	{
		yield return new WaitForSeconds(0.31f);

		WaitMaskTap = false;

	}

	/// <summary>
	/// 画面回転(Stretch系オブジェクトのみ)
	/// </summary>
	public void UpdateRotation(bool isH)
	{
		// 1.プレファブからGoeScreenRotationStretchを探す
		BriterenScreenRotationStretch[] stretchObjects = this.gameObject.GetComponentsInChildren<BriterenScreenRotationStretch>();
		// Only stretch components on active objects under this object are changed: horizontal when
		// isH is true, vertical otherwise.
		if(stretchObjects != null)
		{
			// 2.「1」のインスタンスでループ
			foreach(BriterenScreenRotationStretch stretchObject in stretchObjects)
			{
			    // 3.「2」のインスタンスが描画対象の場合、
			    if(isH)
			    {
				    // ChangeScreenRotationStretch(横)メソッドコール
				    stretchObject.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL);
			    }
			    else
			    {
				    // ChangeScreenRotationStretch(縦)メソッドコール
				    stretchObject.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL);
			    }
			}
		}
	}
	
	/// <summary>
	/// すべてのタップ禁止
	/// </summary>
	public void StartStopAllTap(float _time)
	{
		// The timer coroutine is started by name so StopCoroutine can cancel a pending one, and
		// each call restarts the countdown. For example, a 0.61 s lock followed 0.1 s later by a
		// 0.31 s call unlocks 0.41 s after the first. A running timer clears the flag when it
		// expires, whoever set it.
		StopAllTap = true;
		StopCoroutine("StartWaitStopAllTap");
		StartCoroutine("StartWaitStopAllTap", _time);
	}

	/// <summary>
	/// すべてのタップ禁止
	/// </summary>
	IEnumerator StartWaitStopAllTap(float _time)
	{
		yield return new WaitForSeconds(_time);
		// Unlocks input once the requested time has passed.
		StopAllTap = false ;
	}
}
