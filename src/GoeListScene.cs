/*
 * Runs the list hub of the "other" menu. From TOP, a tap opens one of five sub-lists (item,
 * member, story, recipe, title); each is instantiated from its prefab under ListBaseTrans on first
 * use and reactivated afterwards. ListScene records which list is showing. TapBackButton tweens
 * the list out, and WaitNonActhiveList returns to TOP after 0.31 s and deactivates the list
 * object. CheckTap gates every transition on the parent's process type, running effects, the
 * WaitTapBackKey lock, popups and each sub-list's busy state. Back-key input is routed into
 * TapBackButton with a sound.
 */
using UnityEngine;
using System.Collections;

public class GoeListScene : GoeOtherBase {

	public enum LISTSCENE : int{
		ITEM = 0,
		MEMBER,
		STORY,
		RECIPE,
		TITLE,
		TOP,
	};
	//============
	// 変数定義
	//============
	public UIPanel TopPanel;
	/// <summary>
	/// Played forward when a list opens and backward when it closes.
	/// </summary>
	public TweenPosition TopTween;
	public UISprite RecipeCampainIcon;

	private GoeRecipeList			RecipeListScr;
	private GoeProfileHornor		HornorSrc;
	private GoeListStoryCollection	StoryScr;
	private GoeListNPCCollection	NPCScr;
	private GoeListItemCollection	ItemScr;
	
	/// <summary>
	/// TOP is the only state from which a Tap method opens a list.
	/// </summary>
	public LISTSCENE ListScene = LISTSCENE.TOP;
	
	//prefab用変数
	public Transform ListBaseTrans;
	public GameObject RecipeListPrefab;
	public GameObject HornorPrefab;
	public GameObject StoryPrefab;
	public GameObject NPCPrefab;
	public GameObject ItemPrefab;

	private  GameObject RecipeList;
	private GameObject Hornor;
	private GameObject Story;
	private GameObject NPC;
	private GameObject Item;

	/// <summary>
	/// Set on every transition by StartWaitTapBackKeyFunc and cleared by PositionTweenEnd or
	/// WaitTapBackKeyFunc; while set, CheckTap refuses input.
	/// </summary>
	public bool WaitTapBackKey = false;
	/// <summary>
	/// True from a back press until WaitNonActhiveList has returned to TOP.
	/// </summary>
	public bool		WaitTween	= false;
	/// <summary>
	/// Set by PressBackButton and cleared 0.31 s after a touch ends or is cancelled.
	/// </summary>
	public bool		StopItemListMove = false;
	

	//============
	// メソッド定義
	//============
	void OnEnable() {
		BriterenInputManager.inputTouchUpEvent		+= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent	+= inputTouchCancelEvent;
		BriterenInputManager.inputBackButtonEvent	+= inputBackButtonEvent;
	}
	
	void OnDisable() {
		BriterenInputManager.inputTouchUpEvent		-= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent	-= inputTouchCancelEvent;
		BriterenInputManager.inputBackButtonEvent	-= inputBackButtonEvent;
	}

	void Awake() {
		RecipeCampainIcon.enabled = false;
	}

	//-------------------
	//! @brief    画面回転に伴う配置設定.
	//! @param    screenAcpect	画面回転状態.
	//-------------------
	public override void LayoutSetting(GoeSceneManager.SCREEN_ACPECT screenAspect) {
		// Every child with a ChangeScreenRotationStretch receiver updates; then only lists that
		// are currently active get their own rotation handling.
		BroadcastMessage( "ChangeScreenRotationStretch" , null , SendMessageOptions.DontRequireReceiver );
		//ストーリー
		if(Story != null && Story.activeSelf == true ){
			StoryScr.ChangeScreenRotation();
		}
		//モンスター(NPC)
		if(NPC != null && NPC.activeSelf == true ){
			NPCScr.ChangeScreenRotation();
		}
		//アイテム
		if(Item != null && Item.activeSelf == true ){
			ItemScr.ChangeScreenRotation();
		}
		//レシピ
		if(RecipeListScr != null && RecipeListScr.gameObject.activeSelf == true ){
			RecipeListScr.ChangeScreenRotation();
		}
	}

	//-------------------
	//! @brief    アイコン解放の追加
	//-------------------
	public override void AllRecycleItemIcon() {
		//アイテムリストアイコンの解放
		if( Item != null ){
			// Runs whenever the list has been created, even while it is inactive.
			ItemScr.AllRecycleItemIcon();
		}
		//レシピ情報アイコンの解放
		if( RecipeList != null ){
			RecipeListScr.RecycleItemIcon();
		}
	}

	//-------------------
	//! @brief    アイテム図鑑画面に遷移する処理
	//! @param    なし
	//-------------------
	private void TapItem() {
		// TapItem's pattern is shared by the other Tap methods. ListScene is set before
		// instantiating and reset to TOP if Instantiate returns null. A first open calls Init;
		// later opens reactivate the object and call SetActiveScene.
		if( ListScene != LISTSCENE.TOP ){
			return;
		}

		if( CheckTap() == false ){
			return;
		}
		ListScene = LISTSCENE.ITEM;
		if( Item == null ){
			Item = Instantiate( ItemPrefab );
			if( Item == null ){
				ListScene = LISTSCENE.TOP;
				return;
			}
			Item.transform.parent = ListBaseTrans;
			Item.transform.localPosition = Vector3.zero;
			Item.transform.localScale = Vector3.one;
			ItemScr = Item.GetComponent<GoeListItemCollection>();
			ItemScr.Init( this );
		}else{
			Item.SetActive( true );
			ItemScr.SetActiveScene();
		}
		// Unlike the other lists, opening the item list starts no title effect.
		TopTween.Play(true);
		StartWaitTapBackKeyFunc();
		StartCoroutine( WaitTopSceneMove( LISTSCENE.ITEM ) );
	}

	//-------------------
	//! @brief    メンバー画面に遷移する処理
	//! @param    なし
	//-------------------
	private void TapMember() {
		if( ListScene != LISTSCENE.TOP ){
			return;
		}

		if( CheckTap() == false ){
			return;
		}
		ListScene = LISTSCENE.MEMBER;
		if( NPC == null ){
			NPC = Instantiate( NPCPrefab );
			if( NPC == null ){
				ListScene = LISTSCENE.TOP;
				return;
			}
			NPC.transform.parent = ListBaseTrans;
			NPC.transform.localPosition = Vector3.zero;
			NPC.transform.localScale = Vector3.one;
			NPCScr = NPC.GetComponent<GoeListNPCCollection>();
			NPCScr.Init( this );
		}else{
			NPC.SetActive( true );
			NPCScr.SetActiveScene();
		}
		TopTween.Play(true);
		// The ids passed to StartChangeEffect are title ids handed to the parent scene.
		StartChangeEffect(2090041);
		StartWaitTapBackKeyFunc();
		StartCoroutine( WaitTopSceneMove( LISTSCENE.MEMBER ) );
	}

	//-------------------
	//! @brief    ストーリー回想画面に遷移する処理
	//! @param    なし
	//-------------------
	private void TapStory() {
		if( ListScene != LISTSCENE.TOP ){
			return;
		}
		if( CheckTap() == false ){
			return;
		}
		ListScene = LISTSCENE.STORY;
		if( Story == null ){
			Story = Instantiate( StoryPrefab );
			if( Story == null ){
				ListScene = LISTSCENE.TOP;
				return;
			}
			Story.transform.parent = ListBaseTrans;
			Story.transform.localPosition = Vector3.zero;
			Story.transform.localScale = Vector3.one;
			StoryScr = Story.GetComponent<GoeListStoryCollection>();
			StoryScr.Init( this );
		}else{
			Story.SetActive( true );
			StoryScr.SetActiveScene();
		}
		TopTween.Play(true);
		StartChangeEffect(2090040);
		StartWaitTapBackKeyFunc();
		StartCoroutine( WaitTopSceneMove( LISTSCENE.STORY ) );
	}

	//-------------------
	//! @brief    レシピ一覧表示画面に遷移する処理
	//! @param    なし
	//-------------------
	private void TapRecipe() {
		if( ListScene != LISTSCENE.TOP ){
			return;
		}
		if( CheckTap() == false ){
			return;
		}
		ListScene = LISTSCENE.RECIPE;
		if( RecipeList == null ){
			RecipeList = Instantiate( RecipeListPrefab );
			if( RecipeList == null ){
				ListScene = LISTSCENE.TOP;
				return;
			}
			RecipeList.transform.parent = ListBaseTrans;
			RecipeList.transform.localPosition = Vector3.zero;
			RecipeList.transform.localScale = Vector3.one;
			RecipeListScr = RecipeList.GetComponent<GoeRecipeList>();
			// The recipe list is started without an owner and its own help button is hidden;
			// WaitTopSceneMove later shows the parent's help button with id 39.
			RecipeListScr.InitRecipeList( null , "" , false );
			RecipeListScr.HelpButton.gameObject.SetActive( false );
		}else{
			RecipeList.SetActive( true );
			RecipeListScr.SetActiveScene();
		}
		TopTween.Play(true);
		StartChangeEffect(4000215);
		StartWaitTapBackKeyFunc();
		StartCoroutine( WaitTopSceneMove( LISTSCENE.RECIPE ) );
	}

	//-------------------
	//! @brief    称号一覧表示画面に遷移する処理
	//! @param    なし
	//-------------------
	private void TapTitle() {
		if( ListScene != LISTSCENE.TOP ){
			return;
		}
		if( CheckTap() == false ){
			return;
		}
		ListScene = LISTSCENE.TITLE;
		if( Hornor == null ){
			// The title list sits at local z 2000 and is given this object and this scene to
			// report back to.
			Hornor = Instantiate( HornorPrefab );
			Hornor.transform.parent = ListBaseTrans;
			Hornor.transform.localPosition = new Vector3( 0.0f , 0.0f , 2000.0f );
			Hornor.transform.localScale = Vector3.one;
			HornorSrc = Hornor.GetComponent<GoeProfileHornor>();
			HornorSrc.endCallObject = this.gameObject;
			HornorSrc.SetNonProfile();
			HornorSrc.ListScene = this;
		}else{
			Hornor.SetActive( true );
			HornorSrc.SetActiveScene();
		}
		TopTween.Play(true);
		StartChangeEffect(2014022);
		StartWaitTapBackKeyFunc();
		StartCoroutine( WaitTopSceneMove( LISTSCENE.TITLE ) );
	}

	//-------------------
	//! @brief    アイテムリストの移動を止める
	//! @param    なし
	//-------------------
	private void PressBackButton() {
		StopItemListMove = true;
	}
	
	//-------------------
	//! @brief    戻るボタン等から呼ばれる処理
	//! @param    なし
	//-------------------
	public override void TapBackButton() {
		//他シーン連動中は押せない.
		if( CheckTap() == false ){
			return;
		}
		if(ListScene == LISTSCENE.TOP){
			// At TOP, back leaves the hub through Reverse; any open list is closed with the
			// reverse tween and WaitNonActhiveList.
			Reverse();
		}else if(ListScene == LISTSCENE.RECIPE){
			RecipeListScr.StopCreateListMenu();
			TopTween.Play(false);
			StartChangeEffect(2002175);
			StartCoroutine( WaitNonActhiveList( RecipeList ) );
		}else if(ListScene == LISTSCENE.TITLE){
			// The title list does not tween out here; SetMyData runs the same close sequence once
			// the title change has been handled.
			HornorSrc.StopCreateList();
			HornorSrc.SendChangeTitleName();
		}else if(ListScene == LISTSCENE.STORY){
			TopTween.Play(false);
			StartChangeEffect(2002175);
			StartCoroutine( WaitNonActhiveList( Story ) );
		}else if(ListScene == LISTSCENE.MEMBER){
			NPCScr.StopDelayCreateFrame();
			TopTween.Play(false);
			StartChangeEffect(2002175);
			StartCoroutine( WaitNonActhiveList( NPC ) );
		}else if(ListScene == LISTSCENE.ITEM){
			//アイテムリストの増殖が終わっていなければ戻れない
			if( ItemScr.GetItemListIsMove() == true ){
				return;
			}
			ItemScr.StopCreateFrame();
			TopTween.Play(false);
			StartChangeEffect(2002175);
			StartCoroutine( WaitNonActhiveList( Item ) );
		}
		// The base handling, the input lock and WaitTween run after every branch, including TOP.
		base.TapBackButton();
		StartWaitTapBackKeyFunc();
		if( ListScene != LISTSCENE.TOP ){
			WaitTween = true;
		}
	}

	//-------------------
	//! @brief    リストを非アクティブ状態に移行させる.
	//! @param    なし
	//-------------------
	IEnumerator WaitNonActhiveList( GameObject listObject ) {
		//戻る
		OtherMainScene.HelpButton.gameObject.SetActive( false );
		// During the wait ListScene still holds the closing list, so the ITEM check below sees the
		// list being closed.
		yield return new WaitForSeconds(0.31f);
		if(ListScene == LISTSCENE.ITEM){
			ItemScr.AllRecycleItemIcon();
		}
		OtherMainScene.HelpButton.gameObject.SetActive( true );
		OtherMainScene.HelpButton.HelpID = 27;
		WaitTween = false;
		ListScene = LISTSCENE.TOP;
		// Null is checked because the list object may have been destroyed during the wait.
		if( listObject != null )
		{
			listObject.SetActive( false );
		}
	}


	//-------------------
	//! @brief    一つのリストから違うリストに移行する際の挙動
	//-------------------
	IEnumerator WaitTopSceneMove( LISTSCENE _scene )
	{
		// The help button stays hidden after opening any list except the recipe list.
		OtherMainScene.HelpButton.gameObject.SetActive( false );
		yield return new WaitForSeconds(0.31f);
		switch(_scene)
		{
		case LISTSCENE.RECIPE:
			OtherMainScene.HelpButton.gameObject.SetActive( true );
			OtherMainScene.HelpButton.HelpID = 39;
			break;
		default:
			break;
		}
	}
	//-------------------
	//! @brief    親シーンのタイトル情報を変更する
	//-------------------
	public void SetTitleLabel( int id ) {
		OtherMainScene.ChangeTitleIdToOther(id);
	}


	//-------------------
	//! @brief     タイトル演出を開始する
	//-------------------
	public void StartChangeEffect(int id){
		OtherMainScene.ChangeAnimationTitleIdToOther(id);
	}


	//-------------------
	//! @brief    称号変更後の処理
	//-------------------
	private void SetMyData() {
		//自分自身を非アクティブにして上げる
		OtherMainScene.HelpButton.gameObject.SetActive( false );
		// Restores the title name and then closes the title list like the other lists.
		HornorSrc.InitStartTitleName();
		TopTween.Play(false);
		StartChangeEffect(2002175);
		StartCoroutine( WaitNonActhiveList( Hornor ) );
	}

	IEnumerator WaitClearStopItemListMove() {
		yield return new WaitForSeconds(0.31f);
		StopItemListMove = false;
	}

	public void inputTouchUpEvent(Vector2 pos) {
		if( StopItemListMove == true ){
			// Each touch end while the flag is set starts its own clear coroutine.
			StartCoroutine(WaitClearStopItemListMove());
		}
	}

	public void inputTouchCancelEvent(Vector2 pos) {
		if( StopItemListMove == true ){
			StartCoroutine(WaitClearStopItemListMove());
		}
	}

	//--------------------
	//! @brief  タップを受け付けられるかを判定する
	//--------------------
	bool CheckTap(){
		// Checks run in order, and the first failing one refuses the tap.
		if( OtherMainScene.ProcessOtherType != GoeOtherBase.OTHER_TYPE.OT_LIST ){
			return false;
		}
		//その他、演出中の場合
		if( IsOtherPerform() == true ){
			return false;
		}
		//3回押しのバグ対応
		if( WaitTapBackKey == true ){
			return false;
		}
		//ポップアップが出ていたら戻れない
		if( GoePopUpManager.Instance.CheckDrawPopUp() == true ){
			return false;
		}
		//NPCの詳細が表示されていたら戻れない
		if(ListScene == LISTSCENE.MEMBER && NPCScr.NowProgress != GoeListNPCCollection.COLLECTION_NPC_PROGRESS.CNP_LIST ){
			return false;
		}
		//モデルのロード待ちであったら、戻れない
		if(ListScene == LISTSCENE.MEMBER && NPCScr.NPCPreView.WaitTapBackButton == true){
			return false;
		}
		
		// While the item list is stopped, a tap attempt is forwarded as back to an open item
		// preview and then refused, so any CheckTap caller can close that preview.
		if( ListScene == ( int )LISTSCENE.ITEM && ItemScr.IsStop == true ) {
			if( ItemScr.NowProgress == BriterenListItemCollectionParamater.COLLECTION_ITEM_PROGRESS.CIP_ITEM_PREVIEW &&
			    ItemScr.GetItemPreViewScr() != null ){
				ItemScr.GetItemPreViewScr().TapBackButton();
			}
			return false;
		}
		// An enabled story background collider means the story view is busy.
		if( ListScene == LISTSCENE.STORY && StoryScr.storyController.BGCollider.enabled == true ){
			return false;
		}
		return true;
	}
	

	//--------------------
	//! @brief  戻るキー入力を親に転送する
	//--------------------
	void inputBackButtonEvent() {
		//入力SE
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		// The sound plays before CheckTap, so it also plays for a rejected back press.
		TapBackButton();//退避させたTapBackButtonを呼び出す。
	}
	
	
	//--------------------
	//! @brief  画面の号令タイミング終了に伴う決定ボタン等の押せる終了処理
	//--------------------
	void PositionTweenEnd() {
		WaitTapBackKey = false;
	}
	
	
	//--------------------
	//! @brief  画面の号令タイミング終了に伴う決定ボタン等の押せる開始処理
	//--------------------
	void StartWaitTapBackKeyFunc() {
		WaitTapBackKey = true;
	}
	
	
	//--------------------
	//! @brief  画面の号令タイミング終了に伴う決定ボタン等の押せる待ち関数
	//--------------------
	public IEnumerator WaitTapBackKeyFunc() {
		yield return new WaitForSeconds(0.31f);
		
		WaitTapBackKey = false;
	}

	//--------------------
	//! @brief  回転情報の更新処理
	//--------------------
	public void UpdateRotation(bool isH) {
		// Only active children are found, because includeInactive is not passed; the method
		// returns an empty array when there are none.
		BriterenScreenRotationStretch[] nowRotations = gameObject.GetComponentsInChildren<BriterenScreenRotationStretch>();
		if( nowRotations != null ){
			foreach( BriterenScreenRotationStretch nowRotation in nowRotations ){
				if( isH == true ){
					nowRotation.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.HORIZONTAL);
				} else {
					nowRotation.ChangeScreenRotationStretch(GoeSceneManager.SCREEN_ACPECT.VERTICAL);
				}
			}
		}
	}
}//class GoeListScene : GoeOtherBase
