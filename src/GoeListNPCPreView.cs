/*
 * Shows the detail view of one collection NPC. SettingNpcPreview fills the labels from the item
 * and job tables, works out the NPC's weapon, spawns an avatar under modelAttachTransform and
 * turns on swipe rotation. While enabled, the component listens to the input manager's swipe and
 * back events: swipes turn the avatar, and back closes a skill preview or the status popup before
 * it fades out to the list. A skill preview prefab spawned over this view reports back by calling
 * EndSkillPreview by name. State is shared with the owning GoeListNPCCollection through
 * NowProgress, which gates back handling, and WaitTapBackButton, which GoeListScene.CheckTap also
 * reads.
 */
using UnityEngine;
using System.Collections;

public class GoeListNPCPreView : MonoBehaviour {

	//====================
	// 関数定義
	//====================
	//----------------------------------
	/// <summary>
	/// OnEnableが走る際に指定の関数を登録する
	/// (メンバ情報を変更できるようにしている)
	/// </summary>
	//----------------------------------
	void OnEnable() {
		// Each += here is matched by a -= in OnDisable. Without that pairing, a hidden preview
		// would still react, and re-enabling would register the handler a second time.
		BriterenInputManager.inputTouchMoveDeltaEvent	+= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputBackButtonEvent		+= TapBackButton;
	}

	//----------------------------------
	/// <summary>
	/// OnDisableが走る際に登録した関数を削除する
	/// (メンバ情報を変更できるようにしている)
	/// </summary>
	//----------------------------------
	void OnDisable() {
		BriterenInputManager.inputTouchMoveDeltaEvent	-= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputBackButtonEvent		-= TapBackButton;

		// Disabling the object also destroys the avatar, so hiding the preview from FadePreviewEnd
		// or from a parent leaves no model behind.
		DeleteAvatar();
	}

	//----------------------------------
	/// <summary>
	/// 画面回転に伴う修正
	/// </summary>
	//----------------------------------
	public void ChangeScreenRotation() {
		// GUIType indexes skillPreview: 1 when the scene reports vertical, 0 for any other aspect,
		// so skillPreview needs at least two prefabs.
		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ){
			GUIType = 1;
		}
		// An open skill preview was built from the other layout's prefab, so it is destroyed and
		// rebuilt at once; TapSkillPreview sets progress back to CNP_SKILL_PREVIEW itself.
		if( CollectionNpcSrc.NowProgress == GoeListNPCCollection.COLLECTION_NPC_PROGRESS.CNP_SKILL_PREVIEW &&
		    ObjectSkillPreview != null ){
			srcSkillPrevie.DestroySkillPreview();
			ObjectSkillPreview = null;
			TapSkillPreview();
		}
	}

	//----------------------------------
	/// <summary>
	/// NPC詳細画面のセットアップ
	/// </summary>
	/// <param name="inventoryInfo">Inventory info.</param>
	//----------------------------------
	public void SettingNpcPreview( GoeInventoryInfo inventoryInfo ) {
		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ){
			GUIType = 1;
		}
		GoeTableData tableItemSrc = GoeDataTableManager.Instance.GetTableData("itemdatas");
		// An id missing from itemdatas only logs an error; no label is updated and no avatar is
		// created.
		if( tableItemSrc.ContainsId(inventoryInfo.itemId) == false ){
			GoeLogManager.Instance.LogError("ItemDataError");
			return;
		}
		// GetJobId returns its argument unchanged, so the job id equals the item id and is used
		// directly as a text id and table key below.
		Job = GetJobId(inventoryInfo.itemId);
		int labelId = tableItemSrc.GetIntFromId( inventoryInfo.itemId , "text" );
		labelNpcName.text = GoeDataTableManager.Instance.GetText( labelId );
		//転職Lv制限該当NPCだったら、教えるくん・タタムさんのNPC名サイズを少し小さくする
		if( Job == 226 ||
		    Job == 228 ||
		    Job == 256 ){
			labelNpcName.transform.localScale = new Vector3( 22f, 22f, 1f );
		}else{
		    labelNpcName.transform.localScale = new Vector3( 24f, 24f, 1f );
		}
		labelNpcJobName.text = GoeDataTableManager.Instance.GetText( Job );
		NowLevel = inventoryInfo.itemLevel;
		labelLv.text = NowLevel.ToString();

		int nowPower = 0;
		int nowMp = 0;
		int nowHeart = 0;
		// The weapon comes from GetNPCWeapon for this job and level, and may be replaced below
		// when job and weapon disagree on transmigration category.
		int weaponId = GoeGenericFunction.Instance.GetNPCWeapon( Job , inventoryInfo.itemLevel );
		//バトル最大ダメージプレビュー
		if( NorvaLixManager.Instance != null ){
			// The battle manager receives the weapon before the category check below, so its
			// preview weapon can differ from the one used for stats and the avatar.
			NorvaLixManager.Instance.battleMode = NorvaLixManager.BattleMode.Preview;
			NorvaLixManager.Instance.preViewEquipItemID = weaponId;
		}
		//転生ジョブであれば転生武器
		if( tableItemSrc.ContainsId( weaponId ) == true ){
			// The check runs only for a weapon found in itemdatas; an unknown id passes through
			// unchanged. A transmigration job with a normal weapon gets GetNPCDefaultWeapon(...,
			// true); a normal job with a transmigration weapon gets the false variant.
			int weaponCategory = tableItemSrc.GetIntFromId( weaponId, "category" );
			if( GoeGenericFunction.Instance.CheckTransJobCategory( Job ) ){
				if( GoeGenericFunction.Instance.CheckTransJobCategory( weaponCategory ) == false ){
					weaponId = GoeGenericFunction.Instance.GetNPCDefaultWeapon( Job , NowLevel , true );
				}
			}else{
				if( GoeGenericFunction.Instance.CheckTransJobCategory( weaponCategory ) ){
					weaponId = GoeGenericFunction.Instance.GetNPCDefaultWeapon( Job , NowLevel , false );
				}
			}
		}
		//転生装備であれば、行動力として引く値を変更する。
		bool actionPointPlusMode = GoeGenericFunction.Instance.CheckTransmigrationItem( weaponId );
		// Power, MP and heart come back through out parameters, computed with actionPointPlusMode
		// from the corrected weapon; the labels show power and heart.
		GoeUserStatusManager.Instance.GetCharacterBaseStatus(Job , inventoryInfo.itemLevel , out nowPower , out nowMp , out nowHeart , actionPointPlusMode );
		labelPower.text = nowPower.ToString();
		labelHeart.text = nowHeart.ToString();

		int skillLv = GoeGenericFunction.Instance.GetNPCSkillLevel( Job );
		spriteSkillIcon.spriteName = GoeGenericFunction.Instance.GetSpecialSkillIcon( Job,weaponId );
		labelSkillLv.text = "Lv" + skillLv.ToString();
		// The name is wrapped in NGUI color markup, [FFBB00]…[-], so only the name is tinted and
		// the appended " Lv" text keeps the label color.
		labelSkillName.text = "[FFBB00]" + GoeGenericFunction.Instance.GetSkillName( Job,weaponId ) + "[-]";
		labelSkillName.text += " Lv" + skillLv.ToString();
		//イリス、ハーシェル以外はlocalscale変更
		if( Job == 219 ){
			labelSkillName.transform.localScale = new Vector3( 24f, 24f, 1f );
		}else if( Job == 223 ){
			labelSkillName.transform.localScale = new Vector3( 24f, 24f, 1f );
		}else if( Job == 263 ){
			labelSkillName.transform.localScale = new Vector3( 23f, 24f, 21f );
		}else{
			labelSkillName.transform.localScale = new Vector3( 25f, 25f, 1f );
		}
		
		battleRouletteIcon.SetIconJob(Job, true);
		//武器はNPC固定の武器セット以外とする
		int displayWeaponId = weaponId;
		// Collab-only weapons are not drawn on the avatar: -1 is passed instead, while stats and
		// skill above still use weaponId.
		if( GoeGenericFunction.Instance.CheckCollaboCharaOnlyWeapon( displayWeaponId ) == true ){
			displayWeaponId = -1;
		}
		
		// A job-specific preset named "PresetPlayerEmpty" followed by the job id, for example
		// "PresetPlayerEmpty226", is used when the avatar manager has it; otherwise the overload
		// without a preset builds the avatar.
		string emptyAvatarPreset = "PresetPlayerEmpty" + Job;
		
		if( GoeAvatarManager.Instance.CheckPreset( emptyAvatarPreset ) ){
			Ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar( avatarName , emptyAvatarPreset, Job , displayWeaponId , skillLv , true );
		}else{
			Ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar( avatarName , Job , displayWeaponId , skillLv , true );			
		}
		
		// Per-job view data can scale and offset the model; without it, scale stays 1 and offset
		// zero. For example, modelScale.x 100 with statusViewScale 1.2 gives 120 for both of the
		// first two SetScale arguments, because both come from modelScale.x.
		float scale = 1.0f;
		Vector3 offsetPos = Vector3.zero;
		BriterenAvatarStatusViewParam statusViewData = GoeDynamicStatusManager.Instance.GetAvatarStatusViewData( Job );
		if( statusViewData != null ){
			scale = statusViewData.statusViewScale;
			offsetPos = statusViewData.statusViewOffsetPos;
		}
		//transで位置調整
		Ava.transform.parent = modelAttachTransform;
		Ava.transform.localPosition = modelPosition + offsetPos ;
		Ava.SetScale( modelScale.x * scale , modelScale.x * scale , 0.7f );
		GoeTableData tableNpcAllowItemSrc = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
		// The index is negative when the job has no row in the equip-category table; a found row's
		// rotation column replaces the shared angleY.
		int lookingIndex = GoeDataTableManager.Instance.ContainsIntData("mst_npc_equip_allow_item_categories", "npc_id", Job);

		if( lookingIndex < 0 ){
			//個別の回転値が入っていないので、全員の回転値に任せる
			Ava.transform.rotation = Quaternion.AngleAxis( angleY , Vector3.up );
		}else{
			//個別の回転値が入っているので、個別の値を入れる
			Ava.transform.rotation = Quaternion.AngleAxis( tableNpcAllowItemSrc.GetIntFromIndex( lookingIndex , "rotation") , Vector3.up );
		}
		//アバターのレイヤーをUIにする

		Ava.SetRendererLayer(8);

		//個別の回転値が入っていないので、全員の回転値に任せる
		if( lookingIndex < 0 ){
			// rotAnglePlayer must start at the avatar's initial angle, because swipes overwrite
			// the rotation from this value; a mismatch would make the first swipe snap the model.
			rotAnglePlayer = angleY;
		}else{
			//個別の回転値が入っているので、個別の値を入れる
			rotAnglePlayer = tableNpcAllowItemSrc.GetIntFromId( Job , "rotation");
		}
		ModelRotationFlag = true;

		UpdateMask( false );
		// The popup is given this object and the method name "CloseStatusPopUp", so renaming that
		// method must be matched here.
		StatusPopupScr.SetResponse( this.gameObject , "CloseStatusPopUp" );
	}

	//----------------------------------
	/// <summary>
	/// モデルデータのロード状態を確かめ、ロード終了状態であるかを伝える
	/// </summary>
	/// <returns><c>true</c>, if model loading was checked, <c>false</c> otherwise.</returns>
	//----------------------------------
	public bool CheckModelLoading(){
		// Returns false only while an avatar exists and is still loading; with no avatar it
		// reports true, so back input is not held up.
		if( Ava != null && Ava.CheckLoading() == false ){
			return false;
		}
		return true;
	}

	//----------------------------------
	/// <summary>
	/// モデルの位置を変更する
	/// </summary>
	//----------------------------------
	public void UpdateModelPosition(){
		// Reapplies the same offset and scale as SettingNpcPreview without touching rotation; it
		// does nothing before an avatar exists.
		if( Ava == null ){
			return;
		}
		float scale = 1.0f;
		Vector3 offsetPos = Vector3.zero;
		BriterenAvatarStatusViewParam statusViewData = GoeDynamicStatusManager.Instance.GetAvatarStatusViewData( Job );
		if( statusViewData != null ){
			scale = statusViewData.statusViewScale;
			offsetPos = statusViewData.statusViewOffsetPos;
		}
		//transで位置調整
		Ava.transform.localPosition = modelPosition + offsetPos;
		Ava.SetScale( modelScale.x * scale , modelScale.x * scale , 0.7f );
	}

	//----------------------------------
	/// <summary>
	/// ステータスポップアップを閉じる処理
	/// </summary>
	//----------------------------------
	void CloseStatusPopUp() {
		// Clearing the flag makes the next back press leave the preview instead of pressing the
		// popup's OK button.
		DrawStatusPopup = false;
	}

	//----------------------------------
	/// <summary>
	/// 戻るボタンを押された時の対応
	/// </summary>
	//----------------------------------
	void TapBackButton() {
		// Back is ignored while the model loads, during the cooldown, while a managed popup is
		// drawn, or while the status window's tween is running.
		if( CheckModelLoading() == false ){
			return;
		}

		//押せない時は、無視
		if( WaitTapBackButton == true ) {
			return;
		}
		if( GoePopUpManager.Instance.CheckDrawPopUp() == true ){
			return;
		}
		if( StatusPopupScr.tweenWindow.enabled == true ){
			return;
		}

		// In any progress other than the NPC preview, such as CNP_SKILL_PREVIEW, back only pauses
		// an existing skill preview and never leaves the screen.
		if( CollectionNpcSrc.NowProgress != GoeListNPCCollection.COLLECTION_NPC_PROGRESS.CNP_NPC_PREVIEW ) {
			WaitTapBackButton = true;
			StartCoroutine(WaitTapBackButtonFunction());
			if( ObjectSkillPreview != null ){
				//スキルプレビュー中の戻る入力
				srcSkillPrevie.TouchSkillPreviewPause();
			}
			return;
		}

		// With the status popup open, back acts as its OK button and the preview stays.
		if(DrawStatusPopup){
			WaitTapBackButton = true;
			StartCoroutine(WaitTapBackButtonFunction());
			StatusPopupScr.TapOkButton();
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
			return;
		} else {
			// Progress returns to CNP_LIST right away, while FadePreviewEnd keeps
			// WaitTapBackButton set until the fade has run.
			WaitTapBackButton = true;
			StartCoroutine(WaitTapBackButtonFunction());
			DeleteAvatar();
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
			StartCoroutine(FadePreviewEnd());
			//選択状態にしておく
			CollectionNpcSrc.NowProgress = GoeListNPCCollection.COLLECTION_NPC_PROGRESS.CNP_LIST;
		}
	}
	
	//----------------------------------
	/// <summary>
	/// 連続ボタンタップ防止
	/// </summary>
	/// <returns>The tap back button function.</returns>
	//----------------------------------
	IEnumerator WaitTapBackButtonFunction()
	{
		// Each run clears the lock after 0.3 s; when runs overlap, the earliest one clears it
		// first.
		yield return new WaitForSeconds(0.3f);
		
		WaitTapBackButton = false;
	}

	//----------------------------------
	/// <summary>
	/// スキルプレビューの画面表示
	/// </summary>
	//----------------------------------
	void TapSkillPreview() {
		// The layout-specific prefab is parented here and its local rotation and scale are reset
		// so the parent's transform does not distort it.
		GameObject nowSkillPreview = Instantiate(skillPreview[GUIType]);
		nowSkillPreview.transform.parent = transform;
		nowSkillPreview.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);
		nowSkillPreview.transform.localRotation = Quaternion.identity;
		nowSkillPreview.transform.localScale = Vector3.one;

		int skillLv = GoeGenericFunction.Instance.GetNPCSkillLevel( Job );
		srcSkillPrevie = nowSkillPreview.GetComponent<GoeCollectionSkillPreview>();
		// Same category correction as SettingNpcPreview, but through direct table lookups and the
		// two-argument GetNPCDefaultWeapon.
		int weaponId = GoeGenericFunction.Instance.GetNPCWeapon( Job , NowLevel );
		
		//カテゴリで転生武器かを判定し、ジョブと合わないならば職業種別の武器を割り当てる
		if( GoeDataTableManager.Instance.ContainsId("itemdatas", weaponId ) == true ){
			int weaponCategory = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", weaponId, "category");
			if( GoeGenericFunction.Instance.CheckTransJobCategory( Job ) ){
				if( GoeGenericFunction.Instance.CheckTransJobCategory( weaponCategory ) == false ){
					weaponId = GoeGenericFunction.Instance.GetNPCDefaultWeapon( Job , NowLevel );
				}
			}else{
				if( GoeGenericFunction.Instance.CheckTransJobCategory( weaponCategory ) ){
					weaponId = GoeGenericFunction.Instance.GetNPCDefaultWeapon( Job , NowLevel );
				}
			}
		}

		//武器はNPC固定の武器セット以外とする
		if( GoeGenericFunction.Instance.CheckCollaboCharaOnlyWeapon( weaponId ) == true ){
			weaponId = -1;
		}
		
		// The preview gets this object and the name "EndSkillPreview", which it uses to report its
		// end.
		srcSkillPrevie.Init( Job , skillLv , true , weaponId , this.gameObject , "EndSkillPreview" );

		// While the skill preview runs, swipes stop rotating the avatar and the mask opens; a
		// non-null ObjectSkillPreview tells ChangeScreenRotation and TapBackButton that a preview
		// is open.
		ModelRotationFlag = false;
		UpdateMask( true );
		ObjectSkillPreview = nowSkillPreview;
		CollectionNpcSrc.NowProgress = GoeListNPCCollection.COLLECTION_NPC_PROGRESS.CNP_SKILL_PREVIEW;
	}

	//----------------------------------
	/// <summary>
	/// アイテムIDから職業コードを取り出す
	/// </summary>
	/// <returns>職業コード</returns>
	//----------------------------------
	int GetJobId( int itemId ) {
		return itemId;
	}

	//----------------------------------
	/// <summary>
	/// プレビューが終わる時のフェード演出
	/// </summary>
	//----------------------------------
	IEnumerator FadePreviewEnd() {
		// Back stays locked for the whole fade. Deactivating this object stops its coroutines, but
		// this step has no later yield, so the lines after SetActive(false) still run, and the
		// final reset clears a lock whose cooldown coroutine was stopped.
		WaitTapBackButton = true;
		GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);
		yield return new WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);

		CollectionNpcSrc.ListScene.OtherMainScene.backButton.gameObject.SetActive(true);
		gameObject.SetActive(false);
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		listRoot.SetActive(true);
		UpdateMask( false );
		ModelRotationFlag = false;
		CollectionNpcSrc.ChangeScreenRotation();
		WaitTapBackButton = false;
	}

	//----------------------------------
	/// <summary>
	/// スキル情報プレビューが終わった時の連携処理
	/// </summary>
	//----------------------------------
	void EndSkillPreview() {
		// Undoes TapSkillPreview's state and starts a short back lock after the preview ends.
		ModelRotationFlag = true;
		UpdateMask( false );
		ObjectSkillPreview = null;
		CollectionNpcSrc.NowProgress = GoeListNPCCollection.COLLECTION_NPC_PROGRESS.CNP_NPC_PREVIEW;

		WaitTapBackButton = true;
		StartCoroutine(WaitTapBackButtonFunction());
	}
	
	//----------------------------------
	/// <summary>
	/// マスク情報を変更する処理
	/// trueの時は出現、falseの時は消滅
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	//----------------------------------
	void UpdateMask(bool _state) {
		if(_state == true){
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
		} else {
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		}
	}

	//----------------------------------
	/// <summary>
	/// スワイプ入力処理(モデルの回転を扱う)
	/// </summary>
	/// <param name="pos">移動位置量</param>
	//----------------------------------
	void inputTouchMoveDeltaEvent(Vector2 pos) {
		if(ModelRotationFlag == false){
			return;
		}
		// Horizontal movement is scaled by speed and frame time: pos.x 10, rotationSpeed 200 and
		// deltaTime 0.016 give 32 degrees, subtracted from the angle. SmoothDamp starts from zero
		// velocity on every call, so each event moves only part of the way and no momentum carries
		// over.
		float delta = rotationSpeed * pos.x * Time.deltaTime;
		//スムーズに回転仕切るための補間値
		float dummy = 0;
		rotAnglePlayer = Mathf.SmoothDamp(rotAnglePlayer, rotAnglePlayer - delta, ref dummy, 0.1f );
		
		if(Ava != null){
			// Only the Y angle is written, replacing the rotation set up in SettingNpcPreview.
			Ava.transform.localEulerAngles = new Vector3(0, rotAnglePlayer, 0);
		}
	}

	//----------------------------------
	/// <summary>
	/// モデルの破壊
	/// </summary>
	//----------------------------------
	void DeleteAvatar() {
		// Ava is cleared even when the avatar manager is gone, so later checks see no model.
		if(Ava != null){
			if( GoeAvatarManager.Instance != null ){
				GoeAvatarManager.Instance.DestroyAvatar( Ava );
			}
			Ava = null;
		}
	}

	//----------------------------------
	/// <summary>
	/// ステータスポップアップの表示トリガー開始
	/// </summary>
	//----------------------------------
	void StatusPopupTriggerOnPress() {
		// A start time of -1 means no press is pending; a second press while one is pending keeps
		// the first start time.
		if(StatusPopupScr == null || StatusPopupTapStartTime > -1){
			return;
		}
		StatusPopupTapStartTime = Time.realtimeSinceStartup;
	}
	
	//----------------------------------
	/// <summary>
	/// ステータスポップアップの表示トリガー判定処理
	/// </summary>
	//----------------------------------
	void StatusPopupTriggerOnRelease() {
		if(WaitTapBackButton == true){
			return;
		}
		if(StatusPopupScr == null || StatusPopupTapStartTime < 0){
			return;
		}
		// A release within StatusPopupJudgeTapSecond opens the popup: with 0.25, press at 10.00
		// and release at 10.20 opens it, release at 10.30 does not. realtimeSinceStartup ignores
		// timeScale. An early return while WaitTapBackButton is set keeps the pending start time.
		if((Time.realtimeSinceStartup - StatusPopupTapStartTime) <= StatusPopupJudgeTapSecond){
			//ステータスウィンドウ起動
			StatusPopupScr.ShowWindow(Job, NowLevel);
			DrawStatusPopup = true;
		}
		StatusPopupTapStartTime = -1;
	}

	//====================
	// 変数定義
	//====================
	public GoeListNPCCollection CollectionNpcSrc;
	public GameObject listRoot;								//!< リストを表示しているルートオブジェクト.
	public GoeInventoryInfo inventoryInfo;					//!< NPC情報を受け取る.
	public NorvaLixRouletteIcon battleRouletteIcon;
	public UILabel labelNpcJobName;
	public UILabel labelNpcName;
	public UILabel labelLv;
	public UILabel labelPower;
	public UILabel labelHeart;
	public UISprite spriteSkillIcon;
	public UILabel labelSkillLv;
	public UILabel labelSkillName;
	public GameObject[] skillPreview;
	
	public Transform modelAttachTransform;		//モデルの制御用トランスフォーム
	public Vector3 modelPosition;				//モデルの移動先座標
	public Vector3 modelScale;					//モデルのサイズ値
	public float angleY;						//モデルの最初の向き(全体)

	//引き継ぎ情報などを残す場合はメンバ変数として、情報を保持する
	float		rotAnglePlayer;					//(ローカル)モデルの回転角度.
	/// <summary>
	/// Null whenever no model exists; every user checks for that.
	/// </summary>
	BriterenAvatar		Ava { get; set; }					//!< アバター情報.
	int			Job { get; set; }					//!< ジョブ情報.
	bool		ModelRotationFlag { get; set; }		//!< スワイプきた時にモデルをぐるぐる回すために用意.
	public GameObject maskObject;
	public GoeStatusPopup StatusPopupScr;
	public string avatarName = "NpcCollectionModel";
	/// <summary>
	/// Set by SettingNpcPreview and reused by the skill preview and the status popup.
	/// </summary>
	int NowLevel;
	
	public float rotationSpeed = 200.0f;							//!< ローカルで回転をさせるのはモデルやPキャラ等.
	public float StatusPopupJudgeTapSecond = 0.25f;					//!< ステータスポップアップを表示仕切るためのボタン情報.
	/// <summary>
	/// -1 means no press is pending; see StatusPopupTriggerOnPress.
	/// </summary>
	float StatusPopupTapStartTime = -1.0f;							//!< タップ秒数を計るための変数

	bool DrawStatusPopup = false;								//!< ステータスポップアップを描くためのフラグ
	/// <summary>
	/// Non-null only while a skill preview is open.
	/// </summary>
	public GameObject ObjectSkillPreview { get; set; }			//!< スキルポップアップを出す変数
	int GUIType = 0;							//!< 画面タイプ
	GoeCollectionSkillPreview srcSkillPrevie = null;		//!< スキルプレビュースクリプトの情報
	public GoeMaskAnimation ma;
	/// <summary>
	/// Also read by GoeListScene.CheckTap to block leaving the member list during this view's
	/// cooldowns.
	/// </summary>
	public bool WaitTapBackButton = false;
}
