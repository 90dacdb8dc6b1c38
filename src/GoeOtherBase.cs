/*
 * Base MonoBehaviour for one panel of the "other" menu, tied to a BriterenOtherMainScene. Init
 * stores the main scene, routes the position tween's finish event to PositionTweenEnd, runs the
 * subclass ProcessInit hook and activates the object. Activation then shows the horizontal or
 * vertical layout object to match the scene manager's screen aspect. Forward and Reverse pass this
 * panel's type, with its next or previous type, to the main scene. When a position tween ends, the
 * panel hides itself unless SelectTypeFlag marks a selection-driven transition. Subclasses share
 * the back-button, perform-check and local-storage deletion helpers.
 */
using UnityEngine;
using System;
using System.Collections;
using CallBack;

public class GoeOtherBase : MonoBehaviour {
	
	// その他のタイプ
	public enum OTHER_TYPE {
		/// <summary>
		/// OT_NONE is the zero value, so any field of this type that is never assigned, such as
		/// nextOtherType, holds it.
		/// </summary>
		OT_NONE,
		OT_TOP,						// トップ
		OT_TAKEOVER,				// データ引継ぎ
		OT_HOWTOPLAY,				// 遊び方
		OT_COPYRIGHT,				// 著作権
		OT_CREDIT,					// クレジット
		OT_OPTION_TOP,				// オプショントップ
		OT_OPTION_LANGUAGE,			// オプション言語設定
		OT_OPTION_SOUND,			// オプションサウンド設定
		OT_OPTION_SCREEN_ROTATION,	// オプション画面回転設定
		OT_COLLECTION_TOP,			// コレクショントップ
		OT_COLLECTION_ITEM,			// コレクションItem
		OT_COLLECTION_NPC,			// コレクションNPC
		OT_COLLECTION_STORY,		// コレクションStory
		OT_DATA_DELETE,				// データ削除
		OT_OPTION_RSS,				// RSS拡張
		OT_PROFILE,					// プロフィール
		OT_FRAME_RATE,				// フレームレート（デバッグ専用）
		OT_NOTICE_UNION_ITEM,		// WebView
		OT_SCREEN_SETTINGS,			// 画面設定
		OT_NOTICE_SETTINGS,			// プッシュ通知設定
		OT_LOCAL_NOTICE_SETTINGS,	// ローカル通知設定
		OT_LOGIN_BONUS_SETTINGS,	// ログインボーナス通知設定
		OT_EVENTSTAGE_NOTIFICATION_SETTINGS,// イベントマップ通知設定
		OT_ITEM_MASTER_NOTICE,		// アイテム無し通知
		OT_LIST,					// リスト
		OT_OTHER_NOTIFICATION_SETTINGS,		// その他通知設定
		OT_EXP_GRANT_CONFIRMATION_SETTINGS,// 研究熟練度付与確認設定
	}

	/// <summary>
	/// PositionTweenEnd hides the panel only for OST_NONE_SELECT, so with OST_SELECT the panel
	/// stays active once its tween finishes.
	/// </summary>
	public enum OTHER_SELECT_TYPE {			// 選択遷移の状態
		OST_NONE_SELECT,					// 選択遷移無し
		OST_SELECT,							// 選択による遷移
	}

	/// <summary>
	/// otherType is this panel's own identity; Forward sends nextOtherType and Reverse sends
	/// prevOtherType to the main scene alongside it.
	/// </summary>
	public OTHER_TYPE otherType;						// 種類
	public OTHER_TYPE prevOtherType;					// 一つ前の種類
	public OTHER_TYPE nextOtherType;					// 次の種類

	/// <summary>
	/// Must be assigned before Init, because TweenPositionSetting, SetPositionTween and
	/// PlayPositionTween all use it without a null check.
	/// </summary>
	public TweenPosition tweenPosition;			// 位置移動用のTween
	
	/// <summary>
	/// When false, LayoutSetting returns at once and neither layout object is touched on
	/// activation.
	/// </summary>
	public bool useLayoutChange;			// レイアウトチェンジを使用するかどうか
	public GameObject otherObjectH;			// レイアウトチェンジ時のObject　横
	/// <summary>
	/// Set by Init. While it is null, Forward, Reverse and the back-button helpers do nothing, and
	/// both perform checks report false.
	/// </summary>
	public BriterenOtherMainScene OtherMainScene {		// 自身を管轄しているメインのScene
		get;
		set;
	}
	/// <summary>
	/// Starts as OST_NONE_SELECT, the enum's zero value, so by default a finished position tween
	/// hides the panel.
	/// </summary>
	public OTHER_SELECT_TYPE SelectTypeFlag{		// 選択遷移の状態 
		get;
		set;
	}
	public GameObject otherObjectV;			// レイアウトチェンジ時のObject　縦
	
	// Initialize
	public virtual void Init(BriterenOtherMainScene mainScene) {
		OtherMainScene = mainScene;
		// The scene reference is stored before ProcessInit so overrides can use it. Active runs
		// last, so the layout is chosen after subclass setup.
		TweenPositionSetting ();
		ProcessInit ();
		// Init calls Active directly rather than Show, so ProcessStart does not run on the first
		// activation.
		Active (true);
	}

	/// <summary>
	/// Subclass hook, run once per Init before the object is activated.
	/// </summary>
	public virtual void ProcessInit() {

	}
	
	// このSceneの処理
	public virtual void ProcessStart() {

	}

	// Positionに使うTweenの初期設定をする
	private void TweenPositionSetting() {
		// The tween calls the method named here on eventReceiver when it finishes, so
		// PositionTweenEnd must keep this exact name.
		tweenPosition.eventReceiver = this.gameObject;
		tweenPosition.callWhenFinished = "PositionTweenEnd";
	}
	
	// Objectの表示設定をする
	public void Enable(bool flag) {
		// Show also runs the ProcessStart hook, while Hide only deactivates the object.
		if(flag) {
			Show ();
		} else {
			Hide ();
		}
	}

	// 表示させる
	public void Show() {
		// Activating first applies the layout before ProcessStart runs.
		Active (true);
		// 開始時の処理
		ProcessStart ();
	}

	// 非表示にする

	public void Hide() {
		Active (false);
	}
	
	// BoxColliderがConfigに反応しないため処理
	public void EnableBoxColider(bool flag) {
		// This includes colliders on this object itself. Without includeInactive, colliders under
		// inactive children are skipped and keep their current state.
		BoxCollider[] colliderList = this.gameObject.GetComponentsInChildren<BoxCollider>();
		
		foreach(BoxCollider collider in colliderList) {
			collider.enabled = flag;
		}
	}

	// オブジェクトのActive処理
	private void Active(bool flag) {
		this.gameObject.SetActive (flag);

		// Deactivating skips the layout step. Activating applies the current screen aspect, unless
		// the scene manager singleton does not exist yet.
		if(flag) {
			// 自分（ゲーム管理しているScenePanel）が表示されたら、スクリーンの状態によってレイアウトを変える
			if(GoeSceneManager.Instance == null) return;
			
			LayoutSetting(GoeSceneManager.Instance.ScreenAcpect);
		}
	}

	// 画面縦横比によるレイアウトセッティング
	public virtual void LayoutSetting(GoeSceneManager.SCREEN_ACPECT screenAcpect) {
		if(IsUseLayoutChange() == false) {
			return;
		}

		// Any aspect other than HORIZONTAL selects the vertical object and hides the horizontal
		// one.
		if(screenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL) {
			ActiveLayout(otherObjectH, true);
			ActiveLayout(otherObjectV, false);
		} else {
			ActiveLayout(otherObjectH, false);
			ActiveLayout(otherObjectV, true);
		}
	}

	// 各見た目Objectのセッティング再取得
	public virtual void LayoutParameterReset() {

	}

	// レイアウトオブジェクトのActive設定
	public void ActiveLayout(GameObject layoutObject, bool flag) {

		// A missing object is skipped, so a panel can supply only one of the two layouts.
		if(layoutObject == null) {
			return;
		}
		
		// 非表示になる場合、EndLayout()をSendする
		if(layoutObject.active == true && flag == false) {
			// EndLayout is sent only when the object goes from active to inactive.
			// DontRequireReceiver avoids an error when no component on it defines that method.
			layoutObject.SendMessage("EndLayout", SendMessageOptions.DontRequireReceiver);
		}
		
		layoutObject.SetActive(flag);
	}

	// 縦横レイアウトチェンジを使用するかどうか
	public bool IsUseLayoutChange() {
		return useLayoutChange;
	}

	// IHOtherアニメーション処理
	public void Forward() {
		if (OtherMainScene == null) {
			return;
		}
		// If nextOtherType was never set, the main scene receives OT_NONE as the target.
		OtherMainScene.Forward (this.otherType, this.nextOtherType);
	}

	// IOtherアニメーション処理
	public void Reverse(){
		if (OtherMainScene == null) {
			return;
		}
		// Mirrors Forward, but uses prevOtherType as the target.
		OtherMainScene.Reverse (this.otherType, this.prevOtherType);
	}

	// Position位置移動用にTweenのパラメータをセットする
	public void SetPositionTween(Vector3 from, Vector3 to, float duration) {
		// Only stores parameters; PlayPositionTween must be called to move. The easing is always
		// overwritten with EaseIn.
		tweenPosition.from = from;
		tweenPosition.to = to;
		tweenPosition.duration = duration;
		tweenPosition.method = UITweener.Method.EaseIn;
	}
	
	// Position位置移動用のTweenを再生する
	public void PlayPositionTween() {
		// Reset rewinds the tween, so every play starts again from "from", and Play(true) runs it
		// forward.
		tweenPosition.Reset();
		tweenPosition.Play(true);
	}
	
	// Position移動用Tweenの終了処理
	public void PositionTweenEnd() {
		if (SelectTypeFlag == OTHER_SELECT_TYPE.OST_NONE_SELECT) {
			Hide();		// 選択遷移が無い場合とはObjectのActive処理をOFFにする
		}
	}

	//演出中かを判定
	protected bool IsOtherPerform() {
		// Gives the same result as IsPlayPerform, but only subclasses can call it.
		if (OtherMainScene == null) {
			return false;
		}
		return OtherMainScene.PlayPerform;
	}

	// BackButtonが押された時の処理
	public virtual void TapBackButton() {
		// Overrides that call base get this back sound; the collection panel's override does not
		// call it.
		GoeSoundManager2.Instance.PlayAssetSe ("P_SE01_006", 1.0f, 1.0f);
	}
	
	// BackButtonを表示
	public void ShowBackButton() {
		// These back-button helpers only forward to the main scene and return silently when no
		// scene has been set.
		if (OtherMainScene == null) {
			return;
		}

		OtherMainScene.ShowBackButton();
	}

	// BackButtonを非表示
	public void HideBackButton() {
		if (OtherMainScene == null) {
			return;
		}

		OtherMainScene.HideBackButton();
	}
	
	// BackButtonのコライダーの有効無効
	public void EnableBackButtonCollider(bool flag) {
		if (OtherMainScene == null) {
			return;
		}

		OtherMainScene.EnableBackButtonCollider(flag);
	}

	// 演出の再生中かを判定
	public bool IsPlayPerform() {
		if (OtherMainScene == null) {
			return false;
		}
		return OtherMainScene.PlayPerform;
	}

	//! @brief ロード待ち ボックスコライダー更新を待つためInvokeを使っていが挙動不審のため変更
	public IEnumerator WaitCheckBoxStart(){
		// Waits two physics steps so collider changes can settle before ProcessWaitStart runs. It
		// must be started with StartCoroutine, because calling an iterator method directly runs
		// none of its body.
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		ProcessWaitStart();
	}
	//! @brief  開始処理
	public virtual void ProcessWaitStart(){

	}

	//! @brief 管理しているアイテムアイコンを全て破棄
	public virtual void AllRecycleItemIcon(){

	}

	/// <summary>
	/// Clears locally stored player data and resets the selected stage, then calls the SNS logout
	/// helpers. Compared with DeleteCharacterDataOfTakeOver, it also deletes the first-play effect,
	/// the tutorial bonus effect and the friend code.
	/// </summary>
	protected void DeleteCharacterData() {
		// 各ストレージの削除をする
		GoeUserStatusManager.Instance.DeleteFriendPassCode();

		// 今回グリンプス追加の為選択ステージの初期化
		GoeUserStatusManager.Instance.SetSelectStageID(101);

		GoeUserStatusManager.Instance.DeleteFaceBookData();
		GoeUserStatusManager.Instance.DeleteTwitterData();

		GoeUserStatusManager.Instance.DeleteFirstPlayEffect();
		GoeUserStatusManager.Instance.DeleteReadInfoID();
		GoeUserStatusManager.Instance.DeleteDeleateInfoID();
		GoeUserStatusManager.Instance.DeleteLastNewsID();
		GoeUserStatusManager.Instance.DeletePreReviewed();
		GoeUserStatusManager.Instance.DeleteTutorialsBonusEffect();
		GoeUserStatusManager.Instance.DeleteNewQuestIDList();
		GoeUserStatusManager.Instance.DeleteTechnicalBattleOoenNotice();
		GoeUserStatusManager.Instance.DeleteUltimateBattleOoenNotice();
		GoeUserStatusManager.Instance.DeleteTrnasJobEffect();
		GoeUserStatusManager.Instance.DeleteFilterSortSettings();
		GoeUserStatusManager.Instance.DeleteCasinoInfo();
		GoeUserStatusManager.Instance.DeleteWorldMapHelp();
		GoeUserStatusManager.Instance.DeleteCheckNewAchievementList();
		GoeUserStatusManager.Instance.DeleateTreasureChallengeData();
		GoeUserStatusManager.Instance.DeleateSelectStageIDRank();
		GoeUserStatusManager.Instance.DeleateSelectBattleTutorialData();
		GoeUserStatusManager.Instance.DeleteFriendCode();

		// The logout calls come after all storage deletions.
		FaceBookLogout();
		TwitterLogout();
	}

	/// <summary>
	/// 引継ぎ用のデータのみ削除する
	/// </summary>
	/// <description>
	/// 新規ゲーム開始またはタイトルに戻るやその他の時に元に戻さない情報以外を削除する
	/// </description>
	protected void DeleteCharacterDataOfTakeOver() {
		// 各ストレージの削除をする
		GoeUserStatusManager.Instance.DeleteFriendPassCode();

		// 今回グリンプス追加の為選択ステージの初期化
		GoeUserStatusManager.Instance.SetSelectStageID(101);

		// Makes the same deletions as DeleteCharacterData, except that the first-play effect,
		// tutorial bonus effect and friend code are kept.
		GoeUserStatusManager.Instance.DeleteFaceBookData();
		GoeUserStatusManager.Instance.DeleteTwitterData();
		
		GoeUserStatusManager.Instance.DeleteReadInfoID();
		GoeUserStatusManager.Instance.DeleteDeleateInfoID();
		GoeUserStatusManager.Instance.DeleteLastNewsID();
		GoeUserStatusManager.Instance.DeleteNewQuestIDList();
		GoeUserStatusManager.Instance.DeleteTechnicalBattleOoenNotice();
		GoeUserStatusManager.Instance.DeleteUltimateBattleOoenNotice();
		GoeUserStatusManager.Instance.DeletePreReviewed();
		GoeUserStatusManager.Instance.DeleteTrnasJobEffect();
		GoeUserStatusManager.Instance.DeleteFilterSortSettings();
		GoeUserStatusManager.Instance.DeleteCasinoInfo();
		GoeUserStatusManager.Instance.DeleteWorldMapHelp();
		GoeUserStatusManager.Instance.DeleteCheckNewAchievementList();
		GoeUserStatusManager.Instance.DeleateTreasureChallengeData();
		GoeUserStatusManager.Instance.DeleateSelectStageIDRank();
		GoeUserStatusManager.Instance.DeleateSelectBattleTutorialData();
		
		FaceBookLogout();
		TwitterLogout();
	}

	// Facebook Singleton Logout
	protected void FaceBookLogout() {
	}
	
	// Twitter Singleton Logout
	protected void TwitterLogout() {
	}
	
	// Fin Singleton Logout
	protected void FinLogout() {
	}
}
