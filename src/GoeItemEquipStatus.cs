/*
 * Drives the status panel of the equipment screen, switching between a player, princess and pet
 * view held in StatusType. ChangePanel is the central redraw: EraseStatus hides every panel,
 * change button and model, UpdateModel places the chosen model and enables that view's widgets,
 * the matching Update*Info refreshes its stat widgets, and the deck label, cost-off popups and
 * pool EXP widgets follow. Tap handlers set StatusType and then call ChangePanel. Touch events
 * from the input manager, subscribed in OnEnable and removed in OnDisable, rotate the current
 * model and slide the pool EXP widget away until the finger is released. A press and release timed
 * against StatusPopupJudgeTapSecond opens the status popup, and the personality info toggle is
 * saved per save slot in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

// アイテム装備画面ステータス
public class GoeItemEquipStatus : MonoBehaviour {
	// ステータスタイプ
	public enum STATUS_TYPE {
		/// <summary>
		/// Selects which view ChangePanel draws; ChangePanel and UpdateModel send any value other
		/// than PLAYER or PRINCESS down the pet branch.
		/// </summary>
		PLAYER,
		PRINCESS,
		PET,
	}

	// プレイヤーステータス
	public GoeItemEquipPlayerStatus PlayerStatus;
	// 姫ステータス
	public GoeItemEquipPrincessStatus PrincessStatus;
	// 姫専用装備１ステータス
	public GoeItemEquipPrincessStatus PrincessAccse_1;
	// 姫専用装備２ステータス
	public GoeItemEquipPrincessStatus PrincessAccse_2;
	// パペットステータス
	public GoePetStatus PetStatus;
	// ペットプレビュー
	public GoePetPreView PetPreView;
	// 装備シーン
	public GoeItemEquipUpgrade EquipScene;
	// ペットプレビューTween
	public TweenPosition PetPreViewTween;
	// ペットプレビュー戻るボタンTween
	public TweenPosition PetPreViewBackTween;
	// コストOFFポップアップ(雑魚)
	public UISprite WeaponCostOffCampain;
	// コストOFFポップアップ(アクセ)
	public UISprite AccseCostOffCampain;
	// コストOFFポップアップ(姫通常服)
	public UISprite PrincessCostOffCampain;
	// コストOFFポップアップ(姫アクセ１)
	public UISprite PrincessAccse1CostOffCampain;
	// コストOFFポップアップ(姫アクセ２)
	public UISprite PrincessAccse2CostOffCampain;
	// コストOFFポップアップ(スキル)
	public UISprite SkillCostOffCampain;
	// コストOFFポップアップ(ペット)
	public UISprite PetCostCampain;
	// マスク
	public GoeMaskAnimation ma;
	// ペットイベントSUPPORTER
	public GoeItemEquipUpgradeSupporterTicker SupporterEicker;
	// プールEXPGUI
	public GoeNumberAnimationGUI[] poolEXPGUI;
	// プールEXPRootTween
	public TweenPosition PoolEXPRootTween;
	// プレイヤー矢印Tween
	public TweenPosition[] PlayerArrowTween;
	// 姫矢印Tween
	public TweenPosition[] PrincessArrowTween;
	// ペット矢印Tween
	public TweenPosition[] SupporterArrowTween;
	// 性格表示用スクリプト
	BriterenCharacteristicInfo CharacteristicInfoScr;

	// アバタ背景
	public Transform AvatarBG;
	// アバタ背景NONE_AMOUNT
	public Transform AvatarBGNA;
	// アクセサリ１オブジェクト
	public Transform Accse1Object;
	// アクセサリ２オブジェクト
	public Transform Accse2Object;

	// PlayerPanel
	public UIPanel PlayerPanel;
	// ProicessPanel
	public UIPanel PrincessPanel;
	// PetCostCampainPanel
	public UIPanel PetCostCampainPanel;
	// PlayerItemPanel
	public UIPanel[] PlayerItemPanel;
	// PrincessItemPanel
	public UIPanel[] PrincessItemPanel;
	// 主人公アイコン
	public GameObject PlayerIcon;
	// 背景のハートが入っている四角
	public GameObject[] ModelBG;
	// プレイヤールート
	public GameObject PlayerRoot;
    // 姫キャラ変更時にクロスを防ぐためのオブジェクト
    public GameObject PrincessSkillTop;
	// プリンセスルート
	public GameObject PrincessRoot;
	// ペットルート
	public GameObject PetRoot;
	// PetButton
	public GameObject PetButton;
	// ペットプレビュー中Mask
	public GameObject PetPreViewMask;
	// 詳細能力ボタン
	public GameObject AbilityDetailsButton;

	// 性格情報プレハブ
	public GameObject CharacteristicInfoPrafab;
	// 性格情報ルート
	public GameObject CharacteristicInfoRoot;
	// 性格情報
	GameObject CharacteristicInfo;
	// デッキ番号位置
	public Transform DeckTrans;
	// デッキ番号テキスト
	public UILabel DeckNO;
	// PlayerImageButton
	public UISprite PlayerImageButton;
	// PrincessImageButton
	public UISprite PrincessImageButton;
	// SupporterImageButton
	public UISprite SupporterImageButton;
	// PlayerImageButtonScript
	public UIImageButton PlayerImageButtonScript;
	// PrincessImageButtonScript
	public UIImageButton PrincessImageButtonScript;
	// SupporterImageButtonScript
	public UIImageButton SupporterImageButtonScript;
	// 性格情報表示OFFボタン
	public UIImageButton CharacteristicInfoStateButton;
	// 武器変更ボタン
	public BoxCollider ChangeWeaponButton;
	// アクセサリ変更ボタン
	public BoxCollider ChangeAccseButton;
	// 服変更ボタン
	public BoxCollider ChangeDressButton;
	// 姫アクセサリ１変更ボタン
	public BoxCollider ChangePAccse1Button;
	// 姫アクセサリ２変更ボタン
	public BoxCollider ChangePAccse2Button;
	// プレイヤー変更ボタン
	public BoxCollider ChangePlayerButton;
	// 姫変更ボタン
	public BoxCollider ChangePrincessButton;
	// 魔法変更ボタン
	public BoxCollider ChangeSkillButton;
	// ペット変更ボタン
	public BoxCollider ChangePetButton;

	// ステータスタイプ
	public STATUS_TYPE StatusType;
	// GUIタイプ
	public int GUIType;

	// 現在の回転角度	
	float rotAnglePlayer = 150.0f;
	// 現在の回転角度
	float rotAnglePrincess = 150.0f;
	// 現在の回転角度	
	float rotAnglePet = 150.0f;
	// 回転速度
	public float rotationSpeed = 200.0f;

	// 回転加速度のためのrotAnglePlayer値
	float rotAngleVelocity = 0.0f;

	// ペットプレビュー展開中フラグ
	public bool DrawPetPreView = false;

	// ライブラリボタン入力判定時間
	public float StatusPopupJudgeTapSecond = 0.25f;
	// ライブラリボタン入力判定開始時刻
	float StatusPopupTapStartTime = -1.0f;

	// PUSHプール(gui)縮小API
	bool ErasePoolEXPGUI;

	// ライブラリスクリプト
	public GoeStatusPopup StatusPopupScr;

	// ステータスアクセス直前のステータス
	STATUS_TYPE OldType = STATUS_TYPE.PET;
	
    // デッキ番号のラベルおよび詳細能力ボタン、性格情報表示切り替え用ボタンの
    // 装備変更画面と支援キャラ変更画面での縦方向の位置補正に使う変数
    readonly float DECK_LABEL_EQUIP_POS_Y             = 25.0f; // デッキ番号のラベルの装備変更画面でのY位置
    /// <summary>
    /// Each SUPPORTER value sits above its EQUIP partner (label 25 to 68, detail button -280 to
    /// -236, toggle -214 to -170). The Adjust* methods use the SUPPORTER value only in the pet view
    /// with at least one of the four pet event flags set, which is when the ticker is shown.
    /// </summary>
    readonly float DECK_LABEL_SUPPORTER_POS_Y         = 68.0f; // デッキ番号のラベルの支援キャラ変更画面でのY位置
    readonly float ABILITY_DETAILS_BUTTON_EQUIP_POS_Y = -280.0f; // 詳細能力ボタンの装備変更画面でのY位置
    readonly float ABILITY_DETAILS_BUTTON__SUPPORTER_POS_Y = -236.0f;// 詳細能力ボタンの支援キャラ変更画面でのY位置
    readonly float CHARACTERISTIC_INFO_EQUIP_POS_Y    = -214.0f; // 性格情報表示OFFボタンの装備変更画面でのY位置
    readonly float CHARACTERISTIC_INFO_SUPPORTER_POS_Y = -170.0f;// 性格情報表示OFFボタンの支援キャラ変更画面でのY位置

	// 性格情報を描画するか
	protected bool DrawCharacteristicInfo = true;   // 性格情報を描画するか

    /// <summary>
    /// GUIType 0 is the landscape layout and 1 the portrait one; ChangePanel also uses it as an
    /// index into ModelBG, so ModelBG needs at least two entries.
    /// </summary>
    private void Awake()
    {
		// 初期化
		GUIType = 0;

		// 画面設定
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL){
			// Portrait screens use layout 1; ChangeScreenRotation repeats this check when the
			// orientation changes.
			GUIType = 1;
		}

		// The preview mask stays hidden until TapPetViewButton opens the pet preview.
		PetPreViewMask.SetActive(false);

		// 性格情報表示設定を読み込む
		int num = PlayerPrefs.GetInt("MUDCIF_E" + GoeUserStatusManager.Instance.SelectSlot.ToString(), 1);
		// The stored value defaults to 1 when the slot has none, so personality info is shown
		// unless TapCharacteristicInfoButton saved 0; any value other than 1 hides it.
		if(1 == num){
			DrawCharacteristicInfo = true;
		}else{
			DrawCharacteristicInfo = false;
		}
		// 性格画像切り替え用ボタンの表示を切り替える
		UpdateCharacteristicInfoStateButton();
	}


    private void OnEnable()
    {
        // Handlers are added here and removed in OnDisable, so a disabled panel stops reacting to
        // drags; adding them without the matching removal would stack a duplicate call each time
        // the object is enabled again.
        BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
    }

    private void OnDisable()
    {
        BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
        BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
    }
	
#region ステータスシーン描画
	// 画面リサイズ
	public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		// 初期化
		GUIType = 0;

		// 画面設定
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL){
			GUIType = 1;
		}
		// Records whether this method switched the status object on, so that it can be switched
		// off again after ChangePanel; the layout is then rebuilt for the new orientation even
		// while the panel is hidden, and its previous activation state is restored.
		bool active = false;
		// オブジェクトがアクティブでない場合はオブジェクトをアクティブにする
		if(!gameObject.activeSelf)
		{
			active = true;
			// アイテム装備オブジェクトをアクティブにする
			EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.STATUS);
		}

		// パネルの変更
		ChangePanel();

		// オブジェクトを非アクティブに戻す
		if(active){
			// アイテム装備オブジェクトを非アクティブにする
			EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.STATUS);
		}
	}
	
	// コストオフポップアップを全て消す
	void SetCostOffPopUp(){
		// 武器
		WeaponCostOffCampain.enabled = false;
		// アクセサリ
		AccseCostOffCampain.enabled = false;
		// 姫
		PrincessCostOffCampain.enabled = false;
		// PrincessAccse1
		PrincessAccse1CostOffCampain.enabled = false;
		// PrincessAccse2
		PrincessAccse2CostOffCampain.enabled = false;
		// ペット
		PetCostCampain.enabled = false;
		// 魔法
		SkillCostOffCampain.enabled = false;
	}
	// ステータス消去
	void EraseStatus(){
		// PLAYERの背景非表示
		ModelBG[0].SetActive(false);
		// PRINCESSの背景非表示
		ModelBG[1].SetActive(false);

		// プレイヤーパネルOFF
		PlayerPanel.enabled = false;
		// プリンセスパネルOFF
		PrincessPanel.enabled = false;

		// プレイヤーアイコンOFF
		PlayerIcon.SetActive(false);

		// 性格情報描画OFF
		CharacteristicInfoRoot.SetActive(false);

		// 武器変更ボタンOFF
		ChangeWeaponButton.enabled = false;
		// アクセサリ変更ボタンOFF
		ChangeAccseButton.enabled = false;
		// 服変更ボタンOFF
		ChangeDressButton.enabled = false;
		// 姫アクセサリ１変更ボタンOFF
		ChangePAccse1Button.enabled = false;
		// 姫アクセサリ２変更ボタンOFF
		ChangePAccse2Button.enabled = false;
		// プレイヤー変更ボタンOFF
		ChangePlayerButton.enabled = false;
		// 姫変更ボタンOFF
		ChangePrincessButton.enabled = false;
		// 魔法変更ボタンOFF
		ChangeSkillButton.enabled = false;
		// ペット変更ボタンOFF
		ChangePetButton.enabled = false;

		// Playerボタン元に戻す
		PlayerImageButton.spriteName = "bt_equip_change_a";
		// Princessボタン元に戻す
		PrincessImageButton.spriteName = "bt_equip_change_a";
		// Supporterボタン元に戻す
		SupporterImageButton.spriteName = "bt_equip_change_a";
		// Playerボタン元に戻す
		PlayerImageButtonScript.normalSprite = "bt_equip_change_a";
		// Princessボタン元に戻す
		PrincessImageButtonScript.normalSprite = "bt_equip_change_a";
		// Supporterボタン元に戻す
		SupporterImageButtonScript.normalSprite = "bt_equip_change_a";

		// 姫のキャラクターを遠くに飛ばす
		if(EquipScene != null &&
		   EquipScene.Princess != null){
			// Each redraw parks all three models at x and z of -5000; UpdateModel then moves only
			// the current view's model back into place, so the other two stay out of sight.
			EquipScene.Princess.transform.localPosition = new Vector3(-5000.0f, 0.0f, -5000.0f);
		}
		// 主人のキャラクターを遠くに飛ばす
		if(EquipScene != null &&
		   EquipScene.Player != null){
			EquipScene.Player.transform.localPosition = new Vector3(-5000.0f, 0.0f, -5000.0f);
		}
		// ペットのキャラクターを遠くに飛ばす
		if(EquipScene != null &&
		   EquipScene.Pet != null){
			EquipScene.Pet.transform.localPosition = new Vector3(-5000.0f, 0.0f, -5000.0f);
		}
	}

	// ステータスシーン描画
	public void UpdateStatusScene(){
		// シーンの更新
		ChangePanel();
	}

	// ステータスシーンの描画更新
	void ChangePanel(){
		// 画面上のステータスを消す
		EraseStatus();

		// ハートの背景描画設定
		ModelBG[GUIType].SetActive(true);

		// モデルの表示を更新
		UpdateModel();

		// (PlayerInfoに変更) PlayerPanelのリサイズ
		base.BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

		// ステータスタイプによる処理分岐
		if(StatusType == STATUS_TYPE.PLAYER){
			// プレイヤーステータスを更新
			UpdatePlayerInfo();
		}else if (StatusType == STATUS_TYPE.PRINCESS){
			// 姫ステータスを更新
			UpdatePrincessInfo();
		}else{
			// ペットステータスを更新
			UpdatePetInfo();
		}
		// デッキ番号の更新
		int selectDeckForDeckNO = 0;
		// From the EQUIP scene the deck index is zero-based and has 1 added, so
		// SelectEquipChangeDeck 2 shows deck 3; otherwise SelectDeck is shown unchanged.
		if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP){
			selectDeckForDeckNO = GoeDynamicStatusManager.Instance.SelectEquipChangeDeck+1;
		}else{
			selectDeckForDeckNO = GoeDynamicStatusManager.Instance.SelectDeck;
		}
		// The table text carries a %d placeholder; Replace substitutes every occurrence with the
		// deck number, and text without one is shown as it is.
		string text = GoeDataTableManager.Instance.GetText(4000163);
		text = text.Replace( "%d", selectDeckForDeckNO.ToString() );
		DeckNO.text = text;

		// コストOFFポップアップを全て消す
		SetCostOffPopUp();

		// PUSHプールGUIの更新
		UpdatePoolEXPGUI();
	}
	
	// PUSHプールGUI反映
	void UpdatePoolEXPGUI(){
		// パペットプール反映
		for( int i = 0; i < 4; ++i ){
			// Exactly four pool values, indices 0 to 3, are pushed, so poolEXPGUI must hold at
			// least four widgets or this loop throws.
			poolEXPGUI[i].SetNumber( GoeUserStatusManager.Instance.GetPoolEXP(i), true );
		}
		// プレイヤーと姫の場合のみ表示する
		if(( STATUS_TYPE.PLAYER == StatusType )||( STATUS_TYPE.PRINCESS == StatusType )){
			// Pool EXP widgets are shown only for the player and princess views; the pet view
			// hides their root.
			PoolEXPRootTween.gameObject.SetActive(true);
		}else{
			PoolEXPRootTween.gameObject.SetActive(false);
		}
	}

	// ヘルプボタンの設定
	public void UpdateHelpButton(){
		// 装備シーン
		if(EquipScene.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.STATUS){
			// プレイヤー
			if(StatusType == STATUS_TYPE.PLAYER){
				// ヘルプのTIPSを読み込む
				EquipScene.HelpButton.HelpID = 2;
			}else if (StatusType == STATUS_TYPE.PRINCESS){
				// 姫
				// ヘルプのTIPSを読み込む
				EquipScene.HelpButton.HelpID = 8;
			}else{
				// ペット
				if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE){
					// ヘルプのTIPSを読み込む
					EquipScene.HelpButton.HelpID = 40;
				}else{
					// ペット強化
					// ヘルプのTIPSを読み込む
					EquipScene.HelpButton.HelpID = 41;
				}
			}
		}
		// Runs even when SceneType is not STATUS; in that case HelpID keeps its previous value and
		// only the position is refreshed.
		EquipScene.UpdateHelpButtonPos();
	}
	#endregion

	#region 武器描画
	// モデル描画
	public void UpdateModel(){
		// Each branch turns on only its own root, item panels and change buttons, relying on
		// EraseStatus having disabled everything first. After the branch, the three Adjust* calls
		// read StatusType and the pet event flags, and UpdateArrow switches the arrows to match.
		if(StatusType == STATUS_TYPE.PLAYER){
			// プレイヤー描画
			PlayerRoot.SetActive(true);
			PrincessRoot.SetActive(false);
			PetRoot.SetActive(false);

			PlayerPanel.enabled = true;		// プレイヤーパネル表示
			// 主人公アイコンを表示
			PlayerIcon.SetActive(true);
			
			// 武器変更ボタンON
			ChangeWeaponButton.enabled = true;
			// アクセサリ変更ボタンON
			ChangeAccseButton.enabled = true;
			// 姫変更ボタンON
			ChangePrincessButton.enabled = true;
			// ペット変更ボタンON
			ChangePetButton.enabled = true;
			// 魔法変更ボタンON
			ChangeSkillButton.enabled = true;

			// Playerボタン強調
			PlayerImageButton.spriteName = "bt_equip_change_b";
			// Playerボタン強調
			PlayerImageButtonScript.normalSprite = "bt_equip_change_b";

			// プレイヤーの職業ID
			int selectJobID = EquipScene.Player.GetBattleController().GetJob();
			// プレイヤーのオフセット値
			Vector3 viewOffset = EquipScene.Player.GetStatusViewOffset();

			
			// Landscape places the player at (220, -100) and portrait at (0, 93), both at z -2000,
			// with the model's own view offset added on top.
			if(GUIType == 0){
				// 横
				EquipScene.Player.transform.localPosition = new Vector3(220.0f,-100.0f, -2000.0f) + viewOffset; // 座標をセット
				// Job 618 is scaled to 70 instead of 136 in both layouts; the z scale is 0.7 in
				// every case.
				if(selectJobID == 618){
					EquipScene.Player.SetScale(70,70,0.7f); // スケールをセット
				}else{
					EquipScene.Player.SetScale(136,136,0.7f); // スケールをセット
				}
			}else{
				// 縦
				EquipScene.Player.transform.localPosition = new Vector3(0.0f, 93.0f, -2000.0f) + viewOffset;
				if(selectJobID == 618){
					EquipScene.Player.SetScale(70,70,0.7f); // スケールをセット
				}else{
					EquipScene.Player.SetScale(136,136,0.7f); // スケールをセット
				}
			}

			// 「初期角度」補正
			rotAnglePlayer = GoeAvatarManager.Instance.GetInitialRotationFromWeaponCategoryTable(EquipScene.Player.GetBattleController(),rotAnglePlayer);

			// プレイヤーの角度をセット
			GoeGenericFunction.Instance.RotateObject(EquipScene.Player.transform,0.0f,rotAnglePlayer,0.0f);

			// プレイヤーのアイテムパネル描画
			for(int i = 0; i < PlayerItemPanel.Length; i++){
				// 表示
				PlayerItemPanel[i].enabled = true;
			}

			// プリンセスのアイテムパネル描画OFF
			for(int i = 0; i < PrincessItemPanel.Length; i++){
				// 非表示
				PrincessItemPanel[i].enabled = false;
			}

			// PetCostCampainPanel
			PetCostCampainPanel.enabled = false;

			// 詳細能力ボタン
			AbilityDetailsButton.SetActive(true);

			// 性格情報作成
			CreateCharacteristicInfo(selectJobID, EquipScene.EquipChange.SelectDeckInfo.WeaponID);

			// 性格情報表示切り替えボタンを表示する
			CharacteristicInfoStateButton.gameObject.SetActive(true);

		}else if (StatusType == STATUS_TYPE.PRINCESS){
			// 姫描画
			PlayerRoot.SetActive(false);
			PrincessRoot.SetActive(true);
			PetRoot.SetActive(false);
			// UpdatePrincessStatusPosition runs before the model is placed, so the background and
			// accessory layout already matches the current dress.
			PrincessPanel.enabled = true;	// 姫パネル表示
			
			// 服変更ボタンON
			ChangeDressButton.enabled = true;
			// アクセサリ変更ボタンON
			ChangePAccse1Button.enabled = true;
			// アクセサリ変更ボタンON
			ChangePAccse2Button.enabled = true;
			// プレイヤー変更ボタンON
			ChangePlayerButton.enabled = true;
			// ペット変更ボタンON
			ChangePetButton.enabled = true;

			// Princessボタン強調
			PrincessImageButton.spriteName = "bt_equip_change_b";
			// Princessボタン強調
			PrincessImageButtonScript.normalSprite = "bt_equip_change_b";

			// 姫の画像位置を調整
			UpdatePrincessStatusPosition();

			// Princess positions use no per-model offset: landscape at (230, -240) with scale 160,
			// portrait at (0, -65) with scale 130.
			if(GUIType == 0){
				// 横
				EquipScene.Princess.transform.localPosition = new Vector3(230.0f, -240.0f, -2000.0f);
				EquipScene.Princess.SetScale(160,160,0.7f); // スケールをセット
			}else{
				// 縦
				EquipScene.Princess.transform.localPosition = new Vector3(0.0f, -65.0f, -2000.0f);
				EquipScene.Princess.SetScale(130,130,0.7f); // スケールをセット
			}


			// プリンセスの角度をセット
			GoeGenericFunction.Instance.RotateObject(EquipScene.Princess.transform,0.0f,rotAnglePrincess,0.0f);

			// プレイヤーのアイテムパネル描画OFF
			for(int i = 0; i < PlayerItemPanel.Length; i++){
				// 非表示
				PlayerItemPanel[i].enabled = false;
			}

			// プリンセスのアイテムパネル描画
			for(int i = 0; i < PrincessItemPanel.Length; i++){
				// 表示
				PrincessItemPanel[i].enabled = true;
			}

			// PetCostCampainPanel
			PetCostCampainPanel.enabled = false;

			// 詳細能力ボタン
			AbilityDetailsButton.SetActive(true);

			// 性格情報を描画しない
			CharacteristicInfoRoot.SetActive(false);
			// Only the player view builds personality info; here both its root and its toggle
			// button are hidden.
			CharacteristicInfoStateButton.gameObject.SetActive(false);
		}else{
			// ペット描画
			if(EquipScene.Pet != null){
				// 支援キャラのタイプに寄って描画される位置を変更する
				float sudDiff = GoeGenericFunction.Instance.GetSupporterPositionDiff(GoeGenericFunction.SCENE_TYPE.PET_CHANGE, EquipScene.Pet);
				// ペットの画像位置を調整
				if(GUIType == 0){
					// 横
					EquipScene.Pet.transform.localPosition = new Vector3(220.0f,-100.0f + sudDiff, -2000.0f);
					// The pet gets scale 120 in both layouts, and its height gets sudDiff, a
					// per-supporter offset, added; in landscape, for example, a sudDiff of 20
					// gives y -80.
					EquipScene.Pet.SetScale(120,120,0.7f); // スケールをセット
				}else{
					// 縦
					EquipScene.Pet.transform.localPosition = new Vector3(0.0f,63.0f + sudDiff, -2000.0f);
					EquipScene.Pet.SetScale(120,120,0.7f);	// スケールをセット
				}
				// ペットの角度をセット
				GoeGenericFunction.Instance.RotateObject(EquipScene.Pet.transform,0.0f,rotAnglePet,0.0f);

				// 詳細能力ボタン
				AbilityDetailsButton.SetActive(true);
			}else{
				// ペットが"None"の場合
				// 詳細能力ボタン
				AbilityDetailsButton.SetActive(false);
			}

			// プレイヤー変更ボタンON
			ChangePlayerButton.enabled = true;
			// 姫変更ボタンON
			ChangePrincessButton.enabled = true;

			// With no pet assigned, this branch still shows the empty pet root and the player and
			// princess change buttons, while the detail button stays hidden.
			PlayerRoot.SetActive(false);
			PrincessRoot.SetActive(false);
			PetRoot.SetActive(true);
			// Supporterボタン強調
			SupporterImageButton.spriteName = "bt_equip_change_b";
			// Supporterボタン強調
			SupporterImageButtonScript.normalSprite = "bt_equip_change_b";

			// パネル描画OFF
			for(int i = 0; i < PlayerItemPanel.Length; i++){
				// 非表示
				PlayerItemPanel[i].enabled = false;
			}

			// パネル描画OFF
			for(int i = 0; i < PrincessItemPanel.Length; i++){
				// 非表示
				PrincessItemPanel[i].enabled = false;
			}

			// PetCostCampainPanel
			PetCostCampainPanel.enabled = true;

			// 性格情報を描画しない
			CharacteristicInfoRoot.SetActive(false);
			// PetCostCampainPanel is enabled only in this branch; both other views disable it.
			CharacteristicInfoStateButton.gameObject.SetActive(false);
		}

		// ヘルプボタンの設定
		UpdateHelpButton();

		// 詳細能力ボタンの描画位置YをPET支援キャラの装備状態に合わせて変更
		AdjustAbilityDetailsButtonPositionY();
		
		// デッキ番号ボタンの描画位置YをPET支援キャラの装備状態に合わせて変更
		AdjustDeckLabelPositionY();
		
		//性格情報切り替えボタンの描画位置YをPET支援キャラの装備状態に合わせて変更
		AdjustCharacteristicInfoStateButtonPositionY();

		// 矢印の表示を更新
		UpdateArrow();
	}
	
	// 性格情報を作成する
	void CreateCharacteristicInfo(int _JobID, int _itemID){
		// The root follows the saved toggle, yet the info is rebuilt even while hidden, so turning
		// the toggle on later only reactivates the root without building the info again.
		CharacteristicInfoRoot.SetActive( DrawCharacteristicInfo );
		// 性格表示が既にある場合は消す
		if(CharacteristicInfoScr != null){
			// The old info hands back its icons before its object is destroyed, so each call
			// replaces the previous instance instead of stacking copies under the root.
			CharacteristicInfoScr.RecycleCharacteristicIcon();
			CharacteristicInfoScr = null;	
		}
		// 性格表示が既にある場合は消す
		if(CharacteristicInfo != null){
			// ゲームオブジェクトを破棄する
			GameObject.DestroyObject(CharacteristicInfo);
			CharacteristicInfo = null;
		}
		// ゲームオブジェクトの作成
		CharacteristicInfo = GameObject.Instantiate(CharacteristicInfoPrafab);

		// ゲームオブジェクトの作成に失敗したら、returnする
		if(CharacteristicInfo == null){
			return;
		}

		// ゲームオブジェクトからGoeCharacteristicInfoスクリプトを取得
		CharacteristicInfoScr = CharacteristicInfo.GetComponent<BriterenCharacteristicInfo>();
		// スクリプトの取得に失敗したらGameObjectを消して、returnする
		if(CharacteristicInfoScr == null){
			GameObject.DestroyObject(CharacteristicInfo);
			return;
		}

		// 性格情報を装備シーンに設定する
		CharacteristicInfo.transform.parent = CharacteristicInfoRoot.transform;
		// Assigning transform.parent keeps the world position, so local scale and position are
		// reset to place the copy at the root's origin with unit scale.
		CharacteristicInfo.transform.localScale = Vector3.one;
		CharacteristicInfo.transform.localPosition = Vector3.zero;
		
		// 性格情報を作成する
		CharacteristicInfoScr.CreateCharacteristicInfo(_JobID, _itemID);
	}

	// 矢印をアップデート
	void UpdateArrow(){
		// 矢印表示OFF
		UpdateArrowState(PlayerArrowTween, false);
		// All three arrow sets are switched off first, then only the set for the current view is
		// switched on, so at most one set animates.
		UpdateArrowState(PrincessArrowTween, false);
		UpdateArrowState(SupporterArrowTween, false);

		// 矢印表示ON
		if(STATUS_TYPE.PLAYER == StatusType){
			UpdateArrowState(PlayerArrowTween, true);
		}else if(STATUS_TYPE.PRINCESS == StatusType){
			UpdateArrowState(PrincessArrowTween, true);
		}else if(STATUS_TYPE.PET == StatusType){
			UpdateArrowState(SupporterArrowTween, true);
		}
	}

	// 矢印の指定された状態を更新する
	void UpdateArrowState(TweenPosition[] tp, bool _state){
		// Tween分ループ
		for(int i = 0; i < tp.Length; i++){
			// Each tween is enabled or disabled as a component; an empty array does nothing.
			tp[i].enabled = _state;
		}
	}

	// 姫の位置を更新する
	public void UpdatePrincessStatusPosition(){

		// A dress that passes CheckItemRankIsOver8 gets the tall layout: background heights 210
		// and 202 instead of 112 and 104, both accessory objects lowered to y -98, and the first
		// princess arrow raised from y 150 to y 100, still swinging x from 40 to 60.
		if(GoeGenericFunction.Instance.CheckItemRankIsOver8(EquipScene.SelectDeckInfo.DressID)){
            // 姫キャラ変更時にクロスを防ぐためのオブジェクト
            PrincessSkillTop.SetActive(true);

			AvatarBG.transform.localScale = new Vector3(376.0f, 210.0f, 1.0f);
			AvatarBGNA.transform.localScale = new Vector3(366.0f, 202.0f, 1.0f);
			Accse1Object.transform.localPosition = new Vector3(0.0f, -98.0f, 0.0f);
			Accse2Object.transform.localPosition = new Vector3(0.0f, -98.0f, 0.0f);

			// The tween's from and to are rewritten together with the current position, so the
			// arrow swings around the new height instead of returning to the old one.
			PrincessArrowTween[0].transform.localPosition = new Vector3(40.0f, 100.0f, -130.0f);
			PrincessArrowTween[0].from = new Vector3(40.0f, 100.0f, -130.0f);
			PrincessArrowTween[0].to = new Vector3(60.0f, 100.0f, -130.0f);

		}else{
            // 姫キャラ変更時にクロスを防ぐためのオブジェクト
            PrincessSkillTop.SetActive(false);

			// The normal layout restores the short background and puts the accessories back at the
			// origin, undoing the tall layout.
			AvatarBG.transform.localScale = new Vector3(376.0f, 112.0f, 1.0f);
			AvatarBGNA.transform.localScale = new Vector3(366.0f, 104.0f, 1.0f);
			Accse1Object.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			Accse2Object.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

			PrincessArrowTween[0].transform.localPosition = new Vector3(40.0f, 150.0f, -130.0f);
			PrincessArrowTween[0].from = new Vector3(40.0f, 150.0f, -130.0f);
			PrincessArrowTween[0].to = new Vector3(60.0f, 150.0f, -130.0f);
		}
	}
	#endregion

	#region パペット
	// プレイヤー側のボタンを押した時
	public void TapPlayerButton(){
		// チュートリアル
		if(EquipScene.TutorialController.GetisTutorial()){
			// 変更チュートリアル終了
			if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.EquipChange) == 0){
				// During the tutorial, the player view is blocked while the equip change tutorial
				// entry is still 0.
				return;
			}
		}

		// プレイヤーにステータスタイプを設定
		StatusType = STATUS_TYPE.PLAYER;
		// ステータスパネルの変更
		ChangePanel();

		// チケット描画を無効化
		EquipScene.TickerRoot.SetActive(false);
		// チケットの切り替わりモーション停止開始
		SupporterEicker.InitTicker();
	}

	// 姫側のボタンを押した時
	public void TapPrincessButton(){
		// チュートリアル
		if(EquipScene.TutorialController.GetisTutorial()){
			// 変更チュートリアル終了
			if((GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.EquipChange) == 0) && EquipScene.TutorialController.GetTutorialsStep() != 6){
				// During the tutorial, the princess view is still allowed at step 6 even while the
				// entry is 0.
				return;
			}
		}
		
		// 姫にステータスタイプを設定
		StatusType = STATUS_TYPE.PRINCESS;
		// ステータスパネルの変更
		ChangePanel();

		// チケット描画を無効化
		EquipScene.TickerRoot.SetActive(false);
		// チケットの切り替わりモーション停止開始
		SupporterEicker.InitTicker();

		// 初回選択の場合、姫のEquipChangeチュートリアルへ
		if(EquipScene.TutorialController.GetisTutorial()){
			// 変更チュートリアル終了
			if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.EquipChange) == 0){
				// Choosing the princess while the entry is still 0 advances the tutorial to step
				// 7.
				EquipScene.TutorialController.SetTutorialsStep(7);
			}
		}
	}
	
	// ペット側のボタンを押した時
	public void TapChangePetButton(){
        // ペットにステータスタイプを設定
        OldType = StatusType;
        // Saves the previous view for PetBack. OldType starts as PET, and a second tap while
        // already on the pet view also stores PET, so PetBack then stays on the pet view.
        StatusType = STATUS_TYPE.PET;

        // ステータスパネルの変更
        ChangePanel();

        // 支援キャラの一部のボタン表示を
        // 各設定値で表示するか非表示にするかを切り替える関数
        SetSupporterEventTicker();
	}

	// ペットプレビュー表示ボタンを押した時
	public void TapPetViewButton(){
		// プレイヤーの向き調整の更新無効化
		DrawPetPreView = true;
		// ペットプレビューオブジェクトをアクティブにする
		EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_PREVIEW);
		// マスク開始
		GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);

		// ペットプレビューの更新
		int selectSID = EquipScene.EquipChange.SelectDeckInfo.SupporterID;
		// ペットを取得
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(selectSID);
		// itemInfo is used without a null check, so the supporter ID of the selected deck must
		// resolve to an owned item; its level and the deck's weapon ID drive the preview.
		PetPreView.UpdatePetPreView(selectSID, itemInfo.itemLevel, EquipScene.EquipChange.SelectDeckInfo.WeaponID);
		// ペットプレビューTween開始
		PetPreViewTween.Play(true);
		// 戻るボタンTween開始
		PetPreViewBackTween.Play(true);

		// 支援キャラアイテムの左右アンカー位置調整
        // 支援キャラ表示アイテムの左右固定アンカーを画面サイズに応じてずらす
		EquipScene.UpdateSupporterTickerAnchor();

	}
	// ペットプレビュー終了ボタンを押した
	public void TapPetBackButton(){
		// プレイヤーの向き調整の更新有効
		DrawPetPreView = false;
		// マスク終了
		GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		// ペットプレビューTween開始
		PetPreViewTween.Play(false);
		// 戻るボタンTween開始
		PetPreViewBackTween.Play(false);
		// ペットプレビューオブジェクトを非アクティブにするのは少し待つ
		StartCoroutine(WaitClosePetView());
	}

	
	// ペットプレビューオブジェクトを非アクティブにするのは少し待つ
	IEnumerator WaitClosePetView(){
		// 少しウェイト
		yield return new WaitForSeconds(0.32f);
		// ペットプレビューオブジェクトを非アクティブにする
		EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_PREVIEW);
		// 支援キャラアイテムの左右アンカー位置調整
		EquipScene.UpdateSupporterTickerAnchor(); // 支援キャラ表示アイテムの左右固定アンカーを画面サイズに応じてずらす
	}
	
	// ペットシーン
	IEnumerator WaitFadePetScene(){
		// シーン終了
		yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut( GoeDynamicStatusManager.Instance.FadeTime ) );
		// ステータスタイプを元にステータスパネルの変更
		ChangePanel();

		// 支援キャラの一部のボタン表示を
		// 各設定値で表示するか非表示にするかを切り替える関数
		SetSupporterEventTicker();
		
		// デッキ番号の位置を変更
		EquipScene.UpdateDeckNoPos();
		// 戻るボタンをONにする
		EquipScene.BackButtonCollider.enabled = true;
		// 少しだけ待つ
		yield return new WaitForSeconds(0.01f);

		// ブラックアウト終了
		GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
	}
	
	// ステータスタイプを前に戻す
	public void PetBack(){
		// ステータスの戻し
		StatusType = OldType;
		// ステータスパネルの変更
		ChangePanel();
	}
	
	// 支援キャラステータスイベントのチケットを貼る
	void SetSupporterEventTicker(){
		// Any one of the four pet event flags shows the ticker; with none set it is hidden and its
		// switching motion reset. The same four flags pick the Y positions in the Adjust* methods.
		if((GoeDynamicStatusManager.Instance.PetUpGradeCostOff)||
		   (GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusPatch)||
		   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthPatch)||
		   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationPatch)){
			// 支援キャラのチケット描画を有効化
			EquipScene.TickerRoot.SetActive(true);
			// 支援キャラのチケットを貼る
			SupporterEicker.SetupSupporterTicker();
		}else{
			// 支援キャラのチケット描画を無効化
			EquipScene.TickerRoot.SetActive(false);
			// チケットの切り替わりモーション停止開始
			SupporterEicker.InitTicker();
		}
	}

	// 姫のアイテム強化イベントのチケットを貼る
	public void SetItemUpGradeEventTicker(){
		// Same show-or-reset pattern as the pet ticker, keyed only on the item cost-off flag.
		if(GoeDynamicStatusManager.Instance.ItemUpGradeCostOff){
			// 支援キャラのチケット描画を有効化
			EquipScene.TickerRoot.SetActive(true);
			// 姫のアイテム強化のチケットを貼る
			SupporterEicker.SetupItemUpGradeTicker();
		}else{
			// 姫のアイテム強化のチケット描画を無効化
			EquipScene.TickerRoot.SetActive(false);
			// チケットの切り替わりモーション停止開始
			SupporterEicker.InitTicker();
		}
	}

	// 魔法門強化イベントのチケットを貼る
	public void SetSkillUpGradeEventTicker(){
		// Skill version of the same pattern, keyed on the skill cost-off flag.
		if(GoeDynamicStatusManager.Instance.SkillUpGradeCostOff){
			// 支援キャラのチケット描画を有効化
			EquipScene.TickerRoot.SetActive(true);
			// 魔法門強化のチケットを貼る
			SupporterEicker.SetupSkillUpGradeTicker();
		}else{
			// 魔法門強化のチケット描画を無効化
			EquipScene.TickerRoot.SetActive(false);
			// チケットの切り替わりモーション停止開始
			SupporterEicker.InitTicker();
		}
	}

	// ステータスライブラリの更新
	public void UpdateStatusPopup(){
		// ステータスポップアップのステータスタイプによるウィンドウ切り変え
		if(StatusPopupScr != null && !StatusPopupScr.isShowing()){
			// オブジェクトを一度アクティブにしてウィンドウを切り変える
			bool active = false;
			// オブジェクトがアクティブでない場合はオブジェクトをアクティブにする
			if(!StatusPopupScr.gameObject.activeSelf)
			{
				// While the popup is not showing, its object is switched on just for Reset and
				// switched off again if it was inactive before; an open popup is left untouched.
				active = true;
				// ステータスポップアップオブジェクトをアクティブにする
				EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.STATUS_POPUP);
			}

			// ステータスポップアップを最初から表示し直す
			// 順番が悪いと消したりする処理やコストオフボタンが読み込めない場合あり
			StatusPopupScr.Reset();

			// オブジェクトを非アクティブに戻す
			if(active){
				// ステータスポップアップを非アクティブにする
				EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.STATUS_POPUP);
			}
		}
	}

	// プレイヤーの更新
	public void UpdatePlayerInfo(){
		// 戻るボタンタイトルの設定
		EquipScene.UpdateBackButtonTitle(4000078);
		// パッシブスキルマスター完了フラグの作成
		bool bMaster = false;
		// エクワップシーンにマスター完了フラグがセットされていたら、
		// パッシブスキルのマスター終了モーションフラグを処理を追加するためのフラグをOFFにして渡す
		if(EquipScene.gotoEquipItemMasterState != GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.NONE){
			// Any master state other than NONE passes true; the state is not cleared here, so
			// every redraw while it stays set passes true again.
			bMaster = true;
		}
		// プレイヤーステータスの更新
		PlayerStatus.UpdatePlayerInfo(bMaster);
		// ステータスポップアップのステータスタイプによるウィンドウ切り変えのアップデート
		UpdateStatusPopup();
		
		// ヘルプボタンの表示
		EquipScene.HelpButton.gameObject.SetActive(true);
	}

	// 姫ステータスを更新
	public void UpdatePrincessInfo(){
		// 戻るボタンタイトルの設定
		EquipScene.UpdateBackButtonTitle(4000079);
		// パッシブスキルマスター完了フラグの作成
		bool bMaster = false;
		// エクワップシーンにマスター完了フラグがセットされていたら、
		// パッシブスキルのマスター終了モーションフラグを処理を追加するためのフラグをOFFにして渡す
		if(EquipScene.gotoEquipItemMasterState != GoeItemMasterNotificationPopUp.ITEM_MASTER_STATE.NONE){
			// The same flag is passed to the dress widget and both accessory widgets.
			bMaster = true;
		}
		// 姫ステータスの更新
		PrincessStatus.UpdatePrincessInfo(bMaster);
		// 姫ステータスの更新_1
		PrincessAccse_1.UpdatePrincessInfo(bMaster);
		// 姫ステータスの更新_2
		PrincessAccse_2.UpdatePrincessInfo(bMaster);
		// プレイヤーのステータスも一緒に更新(参照されてるのはレベルとAPのみ)
		PlayerStatus.UpdateChraInfo();
		// ステータスポップアップのステータスタイプによるウィンドウ切り変えのアップデート
		UpdateStatusPopup();

		// ヘルプボタンの表示
		EquipScene.HelpButton.gameObject.SetActive(true);
	}

	// ペットステータスを更新
	public void UpdatePetInfo(){
		// 戻るボタンタイトルの設定
		EquipScene.UpdateBackButtonTitle(4000223);
		// ペットステータスの更新
		PetStatus.UpdatePetStatus(EquipScene.EquipChange.SelectDeckInfo.SupporterID);
		// プレイヤーのステータスも一緒に更新(参照されてるのはレベルとAPのみ)
		PlayerStatus.UpdateChraInfo();
		// ステータスポップアップのステータスタイプによるウィンドウ切り変えのアップデート
		UpdateStatusPopup();
		// ペットタッチ時のチュートリアル描画
		EquipScene.TutorialController.DrawPetTutorial();

		// ペット強化シーン以外ではヘルプボタンを表示しない
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE){
			// ヘルプボタンの表示
			EquipScene.HelpButton.gameObject.SetActive(false);
		}
	}
	#endregion

	#region ステータスポップアップ
	// ステータスポップアップトリガー
	void StatusPopupTriggerOnPress(){
		// チュートリアル時は非表示
		// ENDチュートリアル経過前も非表示
		if(GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 0){
			// A press is timed only once the finish tutorial entry is nonzero and no tutorial is
			// running.
			return;
		}
		
		if(EquipScene.TutorialController.GetisTutorial()){
			return;
		}
		// nullだったり、ライブラリ展開中の処理はここに書く
		if(StatusPopupScr == null || -1.0f < StatusPopupTapStartTime){
			// A start time above -1 means a press is already being timed, so a second press does
			// not restart the clock.
			return;
		}
		// 押し下げ時刻を格納
		StatusPopupTapStartTime = Time.realtimeSinceStartup;
	}

	// ステータスポップアップトリガー
	void StatusPopupTriggerOnRelease(){
        if (EquipScene.DrawStatusPopup) {
            // DrawStatusPopup is set further down when the popup opens and cleared 0.32 s after
            // CloseStatusPopUp, so releases in between are ignored and the recorded press time is
            // kept.
            return;
        }

		// チュートリアル時は非表示
		// ENDチュートリアル経過前も非表示
		if(GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 0){
			return;
		}
		
		if(EquipScene.TutorialController.GetisTutorial()){
			return;
		}
		// nullだったり、リリースされた判定フレームが入っていなかったら処理ここに書く
		if(StatusPopupScr == null || StatusPopupTapStartTime < 0.0f){
			// A release with no recorded press does nothing. Otherwise a press at 10.00 s and
			// release at 10.20 s gives 0.20, which is within 0.25, and opens the popup, while a
			// release at 10.30 s only clears the timer.
			return;
		}

		// 現在の時刻が、押し下げ時刻＋閾値以下なら、ライブラリ展開開始
		if(Time.realtimeSinceStartup - StatusPopupTapStartTime <= StatusPopupJudgeTapSecond){
			// 支援キャラが未編成の場合は、詳細情報は表示しない
			if(StatusType == STATUS_TYPE.PET){
				if(EquipScene.EquipChange.SelectDeckInfo.SupporterID == 0){
					// Supporter ID 0 means no supporter is assigned, so the popup is not opened.
					return;
				}
			}
			// ライブラリ有効化
			EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.STATUS_POPUP);
			// ライブラリ展開フラグを立てる
			EquipScene.DrawStatusPopup = true;
			// ライブラリを新装備センターから所持アイテムの情報を読むか確認
			if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP){
				// From the EQUIP scene the popup reads the deck being edited; otherwise
				// UseDeckInfo is false and SelectDeckInfo is left as it was.
				StatusPopupScr.UseDeckInfo = true;
				StatusPopupScr.SelectDeckInfo =  EquipScene.SelectDeckInfo;
			}else{
				StatusPopupScr.UseDeckInfo = false;
			}
			
			// ライブラリの戻るボタンのコールバックを作ってセットします
			StatusPopupScr.SetResponse(gameObject, "CloseStatusPopUp");
			
			// Player and princess open window 0; the pet view opens the supporter window.
			if(StatusType != STATUS_TYPE.PET){
				// ウィンドウシーン番号セット
				StatusPopupScr.ShowWindow(0);
			}else{
				StatusPopupScr.ShowWindow(StatusPopupScr.SUPPORTER_CHARACTER_ID);
			}

		}
		
		// ライブラリ展開判定時間リセット
		StatusPopupTapStartTime = -1.0f;
	}
	
	// ライブラリ展開API戻るボタン
	void CloseStatusPopUp(){
		// ライブラリが少し後にOFFになるので、その後にEquipScene側に通知する。
		StartCoroutine( WaitCloseStatusPopUp() );
	}
	// ライブラリが少し後にOFFになるので、その後にEquipScene側に通知する。
	IEnumerator WaitCloseStatusPopUp()
	{
		// 少しウェイト
		yield return new WaitForSeconds(0.32f);

		// ライブラリ展開フラグを解除し、後にEquipScene側に通知する。
		EquipScene.DrawStatusPopup = false;
		
		// ライブラリ無効化
		EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.STATUS_POPUP);
	}
	#endregion

#region アイコンリサイクル
	
	// アイコンをリサイクル
	public void RecyclingIcon(){
		// プレイヤーアイコンのリサイクル
		PlayerStatus.RecyclingIcon();
		// 姫アイコンのリサイクル
		PrincessStatus.RecyclingIcon();
		// 姫アクセサリ１アイコンのリサイクル
		PrincessAccse_1.RecyclingIcon();
		// 姫アクセサリ２アイコンのリサイクル
		PrincessAccse_2.RecyclingIcon();
		// ペットアイコンのリサイクル
		PetStatus.RecyclingIcon();
		// ペットプレビュー
		PetPreView.RecyclingIcon();
	}
#endregion

#region 性格情報描画ON／OFF
	// 性格情報を表示する・しないを切り替える
	void TapCharacteristicInfoButton(){
		// ポップアップフラグがONの場合
		if(GoePopUpManager.Instance.CheckDrawPopUp()){
			// The toggle is ignored while a popup is drawn, while the back effect is pending,
			// outside the STATUS scene, and while the ticker is tapped.
			return;
		}
		// イベンドを受付前の場合
		if(EquipScene != null && EquipScene.GetWaitBackEffect()){
			return;
		}

		// 装備シーンではない場合
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.STATUS){
			return;
		}
		// Ticker表示されてる間は動かない
		if(SupporterEicker.GetTapTicker()){
			return;
		}

		EquipScene.StartWaitBackEffectOther();
		
		// Flips the flag. Turning it off also clears the blinking text of the existing info, while
		// turning it on only reactivates the root holding the info that CreateCharacteristicInfo
		// built.
		if(DrawCharacteristicInfo){
			DrawCharacteristicInfo = false;
		}else{
			DrawCharacteristicInfo = true;
		}
		if((!DrawCharacteristicInfo)&&(CharacteristicInfoScr != null)){
			// すでに作っている性格情報の点滅テキストを削除 
			CharacteristicInfoScr.FoecrDeleateCharacteristicInfoText();
		}

		CharacteristicInfoRoot.SetActive( DrawCharacteristicInfo );

		// 性格画像切り替え用ボタンの表示を切り替える
		UpdateCharacteristicInfoStateButton();

		// 性格情報表示設定を保存する
		int intSetDeleteHopeOK = 0;
		if(DrawCharacteristicInfo){
			intSetDeleteHopeOK =1;
		}
		// Saved as 1 or 0 under the same slot-specific key that Awake reads; Save writes
		// PlayerPrefs out at once instead of waiting for the application to quit.
		PlayerPrefs.SetInt("MUDCIF_E" + GoeUserStatusManager.Instance.SelectSlot.ToString(), intSetDeleteHopeOK);	
		PlayerPrefs.Save();
	}

	// 性格情報表示切り替えボタンの表示更新
	protected void UpdateCharacteristicInfoStateButton()
	{
		// Sprite b marks the shown state and a the hidden one, the same pair used to highlight the
		// selected view buttons.
		if(DrawCharacteristicInfo){
			CharacteristicInfoStateButton.normalSprite = "bt_equip_change_b";
			CharacteristicInfoStateButton.target.spriteName = "bt_equip_change_b";
		}else{
			CharacteristicInfoStateButton.normalSprite = "bt_equip_change_a";
			CharacteristicInfoStateButton.target.spriteName = "bt_equip_change_a";
		}
	}

#endregion

	#region プレイヤー回転
	// 指を左右にThreshold以上動かした時にコールされる
	void inputTouchMoveDeltaEvent(Vector2 pos){
		// ポップアップフラグがONの場合
		if(GoePopUpManager.Instance.CheckDrawPopUp()){
			// Drags rotate nothing while a popup is drawn, after back was tapped, outside the
			// STATUS scene, or while the ticker is tapped.
			return;
		}
		// 戻るの後はキャラクター動かない
		if((EquipScene != null) && EquipScene.GetTapBack()){
			return;
		}
		// 装備シーンではない場合
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.STATUS){
			return;
		}
		// Ticker表示されてる間は動かない
		if(SupporterEicker.GetTapTicker()){
			return;
		}
		
		// The drag's x is scaled by rotationSpeed and frame time, e.g. 200 × 10 × 0.016 = 32
		// degrees, and the angle eases toward its current value minus that amount with a 0.1 s
		// smooth time, so a positive x lowers the angle.
		if(StatusType == STATUS_TYPE.PLAYER){
			// プレイヤーのTransformコンポーネントのlocalEulerAnglesプロパティを更新する
			float rotAngle = rotationSpeed * pos.x * Time.deltaTime;
			// rotAngleVelocity is shared by all three models, so speed built up in one view
			// carries into the next view's first drag.
			rotAnglePlayer = Mathf.SmoothDamp(rotAnglePlayer, (rotAnglePlayer - rotAngle), ref rotAngleVelocity, 0.1f);

			// If the player model is missing, only the stored angle changes; UpdateModel uses it
			// on the next redraw.
			if ( EquipScene != null && EquipScene.Player){
				EquipScene.Player.transform.localEulerAngles = new Vector3(0,rotAnglePlayer,0);
			}
		}else if(StatusType == STATUS_TYPE.PRINCESS){
			// プリンセスのTransformコンポーネントのlocalEulerAnglesプロパティを更新する
			float rotAngle = rotationSpeed * pos.x * Time.deltaTime;
			rotAnglePrincess = Mathf.SmoothDamp(rotAnglePrincess, (rotAnglePrincess - rotAngle), ref rotAngleVelocity, 0.1f);
			
			if ( EquipScene != null && EquipScene.Princess){
				EquipScene.Princess.transform.localEulerAngles = new Vector3(0,rotAnglePrincess,0);
			}
		}else if(EquipScene.Pet != null){
			// ペットのTransformコンポーネントのlocalEulerAnglesプロパティを更新する
			float rotAngle = rotationSpeed * pos.x * Time.deltaTime;
			// Pet rotation runs only when a pet exists; without one, a drag only reaches the pool
			// EXP check below.
			rotAnglePet = Mathf.SmoothDamp(rotAnglePet, (rotAnglePet - rotAngle), ref rotAngleVelocity, 0.1f);
			EquipScene.Pet.transform.localEulerAngles = new Vector3(0,rotAnglePet,0);
		}
		// プールEXPgui消します
		if(( !ErasePoolEXPGUI )&&(Time.realtimeSinceStartup - StatusPopupTapStartTime > StatusPopupJudgeTapSecond) && ( !EquipScene.DrawStatusPopup )){
			// The slide-out plays once per drag; the flag blocks replays until touch up or cancel
			// clears it. With no press being timed the start time is -1, so the elapsed value is
			// seconds since startup plus 1, which always passes the 0.25 check.
			ErasePoolEXPGUI = true; // 1回解除だけです
			PoolEXPRootTween.Play(true);
		}
	}

	// 指が離された時にコールされる
	// 引数は最後の一フレーム分の移動量x差分
	void inputTouchUpEvent(Vector2 pos){
		// ポップアップフラグがONの場合
		if(GoePopUpManager.Instance.CheckDrawPopUp()){
			return;
		}
		// 戻るの後はキャラクター動かない
		if((EquipScene != null) && EquipScene.GetTapBack()){
			return;
		}
		// 装備シーンではない場合、Tweenは解除する必要がない。
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.STATUS){
			return;
		}
		// Ticker表示されてる間は動かない
		if(SupporterEicker.GetTapTicker()){
			return;
		}
		// Nothing was slid out since the last release, so there is nothing to undo.
		if( !ErasePoolEXPGUI ){
			return;
		}
		ErasePoolEXPGUI = false; // 1回解除だけです
		// The tween is disabled and then played backwards, bringing the pool EXP widgets back and
		// allowing the next drag to slide them out again.
		PoolEXPRootTween.enabled = false;
		PoolEXPRootTween.Play(false);
	}
	// 指の移動量を無視してほしい時に呼び出される
	// 引数はとりあえず呼び出し元のタッチ位置
	void inputTouchCancelEvent(Vector2 pos){
		// ポップアップフラグがONの場合
		if(GoePopUpManager.Instance.CheckDrawPopUp()){
			return;
		}
		// 戻るの後はキャラクター動かない
		if((EquipScene != null) && EquipScene.GetTapBack()){
			return;
		}		
		// 装備シーンではない場合、Tweenは解除する必要がない。
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.STATUS){
			return;
		}
		// Ticker表示されてる間は動かない
		if(SupporterEicker.GetTapTicker()){
			return;
		}
		// Same restore as touch up, for a touch that the input manager cancels.
		if( !ErasePoolEXPGUI ){
			return;
		}
		ErasePoolEXPGUI = false; // 1回解除だけです
		PoolEXPRootTween.enabled = false;
		PoolEXPRootTween.Play(false);
	}
#endregion
	
    // 詳細能力ボタンの描画位置Yをなる位置に変更する
    public void AdjustAbilityDetailsButtonPositionY()
    {
		// 詳細能力ボタンを装備変更画面の位置に移動する
		Vector3 btnPos = AbilityDetailsButton.transform.localPosition;
		// The equip-screen Y is the default. The pet view with any pet event flag set moves the
		// button up 44 units to -236, and X and Z keep their current values.
		btnPos.y = ABILITY_DETAILS_BUTTON_EQUIP_POS_Y;
		// 装備変更画面でペット支援キャラを選択中
		if(StatusType == STATUS_TYPE.PET){
			// 支援キャラ画面にのみチケットがあるか確認をしてるチケットが貼っている場合、下にボタンをずらす
			if((GoeDynamicStatusManager.Instance.PetUpGradeCostOff)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusPatch)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthPatch)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationPatch)){
				// 詳細能力ボタンを支援キャラ変更画面の位置に移動する
				btnPos.y = ABILITY_DETAILS_BUTTON__SUPPORTER_POS_Y;
			}
		}
		// 装備変更画面、支援キャラ変更画面のいずれの場合でも上記の状態の前者の場合は
		// 詳細能力ボタンの表示位置Yを更新する
		AbilityDetailsButton.transform.localPosition = btnPos;
	}

	// デッキ番号のラベルの描画位置Yをなる位置に変更する
	public void AdjustDeckLabelPositionY()
    {
		// デッキ番号を装備変更画面の位置に移動する
		Vector3 tempPos = DeckTrans.localPosition;
		// The label moves from 25 to 68, 43 units up, under the same pet-and-event condition.
		tempPos.y = DECK_LABEL_EQUIP_POS_Y;

		// 装備変更画面でペット支援キャラを選択中
		if(StatusType == STATUS_TYPE.PET){
			// 支援キャラ画面にのみチケットがあるか確認をしてるチケットが貼っている場合、下にボタンをずらす
			if((GoeDynamicStatusManager.Instance.PetUpGradeCostOff)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusPatch)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthPatch)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationPatch)){
				// デッキ番号を支援キャラ変更画面の位置に移動する
				tempPos.y = DECK_LABEL_SUPPORTER_POS_Y;
			}
		}
		// 装備変更画面、支援キャラ変更画面のいずれの場合でも上記の状態の前者の場合は
		// デッキ番号のラベルの表示位置Yを更新する
		DeckTrans.localPosition = tempPos;
	}
	
    // 性格情報アイコン切り替えボタンの描画位置Yをなる位置に変更する
    public void AdjustCharacteristicInfoStateButtonPositionY()
    {
		// 性格情報アイコン切り替えボタンを装備変更画面の位置に移動する
		Vector3 btnPos = CharacteristicInfoStateButton.transform.localPosition;
		// The toggle button moves from -214 to -170 under the same condition, keeping X and Z.
		btnPos.y = CHARACTERISTIC_INFO_EQUIP_POS_Y;
		// 装備変更画面でペット支援キャラを選択中
		if(StatusType == STATUS_TYPE.PET){
			// 支援キャラ画面にのみチケットがあるか確認をしてるチケットが貼っている場合、下にボタンをずらす
			if((GoeDynamicStatusManager.Instance.PetUpGradeCostOff)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeEXPPlusPatch)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthPatch)||
			   (GoeDynamicStatusManager.Instance.PetUpGradeSuperGrowthMagnificationPatch)){
				// ペット支援キャラ画面にのみチケットがある場合性格情報アイコン切り替えボタンを支援キャラ変更画面の位置に移動する
				btnPos.y = CHARACTERISTIC_INFO_SUPPORTER_POS_Y;
			}
		}
		// 装備変更画面、支援キャラ変更画面のいずれの場合でも上記の状態の前者の場合は
		// 性格情報アイコン切り替えボタンの表示位置Yを更新する
		CharacteristicInfoStateButton.transform.localPosition = btnPos;
	}
}
