/*
 * Builds a scrollable grid of NPC collection entries in one of two layouts, 0 for a horizontal
 * screen and 1 for a vertical one, and swaps to a model preview when an owned entry is tapped.
 * Init picks the layout index from the screen aspect, filters and sorts the character IDs into
 * npcList, then CreateFrame sizes the range and scroll bar and starts a coroutine that
 * instantiates icons a few per frame, resuming from CreateCount. ChangeScreenRotation re-derives
 * the layout index and reflows everything already created. Drag and flick events move ListTop, and
 * Update eases it toward a flick target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeListNPCCollection : MonoBehaviour {
	public enum COLLECTION_NPC_PROGRESS {
		CNP_LIST,
		CNP_NPC_PREVIEW,
		CNP_SKILL_PREVIEW,
	}

	public GoeInventoryInfo NowItemInventoryInfo { get; set; }
	public COLLECTION_NPC_PROGRESS NowProgress { get; set; }

	/// <summary>
	/// Every per-layout array is indexed by GUIType, so each needs two entries; rowMaxNum is how
	/// many entries sit side by side before wrapping (the modulus in CreateObjectPos), and
	/// rowMaxNum times columnMaxNum is the count that still fits without a scroll bar, 6
	/// horizontally and 5 vertically.
	/// </summary>
	public int[] rowMaxNum = {2, 1};
	public int[] columnMaxNum = {3, 5};

	public float[] intervalRowPosition = {440f, 250f};
	public float[] intervalColumnPosition = {-145f, -145f};
	public Vector2[] RangeSize = {new Vector2(900f, 420f + 90f), new Vector2(520f, 740f)};
	public Vector2[] RangePos = {new Vector2(220f, -170f), new Vector2(0, -290f)};
	Vector3[] StartListPos = {new Vector3(-205, 130, 0), new Vector3(0, 290, 0)};
	Vector3[] ModelPos = {new Vector3(270, -95, 100), new Vector3(-15, 39, 100)};


	//表示用
	public UIPanel ListPanel;
	public UISlicedSprite SlicedSpriteScrollBarFor;
	public UISlicedSprite SlicedSpriteScrollBarBack;
	public UILabel			labelNpcCount;
	public UIAnchor anchorPreviewBackButton;

	public GameObject npcPrefab;
	public GameObject ListTop;
	public GameObject listRoot;
	public GameObject objectNpcPreview;
	public GameObject H_BG;
	public GameObject V_BG;

	/// <summary>
	/// Kept parallel to npcList by index, so ResetObjectPos can place each icon at the slot of its
	/// data entry.
	/// </summary>
	List<GameObject> NPCObjectList = new List<GameObject>();
	public GoeRangeSpecification Range;
	public GoeObjectRangeCheckController RangeCheckController;
	public UIScrollBar ScrollBar;
	public GoeScrollBarController ScrollBarController;

	bool			IsFlick = false;
	/// <summary>
	/// Copy of maxNpcCount, used to decide whether the scroll bar is needed and how many rows it
	/// spans.
	/// </summary>
	int				ListCount = 0;
	/// <summary>
	/// Number of icons instantiated so far and the index DelayCreateFrame resumes from; once it
	/// reaches npcList.Count the grid is complete.
	/// </summary>
	int CreateCount = 0;
	/// <summary>
	/// npcCount counts owned entries and maxNpcCount counts every listed entry; together they form
	/// the owned/total label.
	/// </summary>
	int npcCount = 0;
	int maxNpcCount = 0;
	List<GoeCollectionObjectInfo> npcList = new List<GoeCollectionObjectInfo>();
	/// <summary>
	/// Target position for Update's easing, which runs only while vMove is set.
	/// </summary>
	Vector3 MovePos;
	bool vMove = false;
	int GUIType = 0;

	public GoeListScene ListScene;
	public GoeListNPCPreView NPCPreView;

	public void ChangeScreenRotation() {
		Range.StopCheckRange = true;
		Range.reMove = false;
		vMove = false;
		IsFlick = false;
		MovePos = Vector3.zero;

		this.GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL )
		{
			GUIType = 1;
		}
		// The list is snapped back to the new layout's start, so any scroll position is lost on
		// rotation.
		ListTop.transform.localPosition = StartListPos[GUIType];

		//アクティブにしないとComponentがnullになりUpdateRangeでNullExceptionが発生する
		//ComponentがnullになるのはオブジェクトのSetActive(false)が行われたとき
		if( !objectNpcPreview.activeSelf  )
		{
			objectNpcPreview.SetActive(true);
			BroadcastMessage ("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
			objectNpcPreview.SetActive(false);
		}

		UpdateRange();
		UpdateRangeSetting();

		// The controller is refreshed only once every icon exists; while DelayCreateFrame is still
		// running it keeps onCheck on and calls CheckChildObject itself.
		if (CreateCount >= npcList.Count) {
			StartCoroutine(UpdateRangeCheckController());
		}

		// Must follow the GUIType change so existing icons reflow into the new number of columns.
		ResetObjectPos();
		NPCPreView.modelPosition = ModelPos [GUIType];
		NPCPreView.UpdateModelPosition ();

		UpdateModelBG();
		SetScrollBar ();

		NPCPreView.ChangeScreenRotation ();
	}

	/// <summary>
	/// Turns range checks off, waits at least one frame end and then until ListScene.TopTween
	/// stops, so the transform matrix is captured at the settled position before checks resume.
	/// </summary>
	IEnumerator UpdateRangeCheckController() {
		RangeCheckController.onCheck = false;
		yield return new WaitForEndOfFrame();
		while ( ListScene.TopTween.enabled ) {
			yield return new WaitForEndOfFrame();
		}
		RangeCheckController.UpdateTransformMatrix();
		RangeCheckController.onCheck = true;
	}


	/// <summary>
	/// Resumes icon creation if an earlier run was stopped before finishing, then applies the
	/// current layout.
	/// </summary>
	public void SetActiveScene(){
		BroadcastMessage ("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
		if (CreateCount < npcList.Count) {
			StartCoroutine("DelayCreateFrame");
		}
		ChangeScreenRotation ();
	}

	/// <summary>
	/// Must run before the other methods, since it wires Range.cb and fills npcList, which every
	/// layout step reads.
	/// </summary>
	public void Init(GoeListScene _listScene){

		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL )
		{
			GUIType = 1;
		}

		CallBack.RangeCallBack rangecallback = new CallBack.RangeCallBack (RangeCallBack);
		Range.cb = rangecallback;


		anchorPreviewBackButton.uiCamera = Camera.main;


		objectNpcPreview.SetActive (false);
		NowProgress = COLLECTION_NPC_PROGRESS.CNP_LIST;
		NowItemInventoryInfo = null;
		ListScene = _listScene;
		CreateCount = 0;
		CreateNpcListData ();
		CreateFrame (); 
		SetNpcCountLabel ();

		UpdateModelBG ();
	}

	void CreateNpcListData () {
		npcList.Clear ();
		npcCount = 0;

		GoeTableData table = GoeDataTableManager.Instance.GetTableData("itemdatas");

		for ( int i = 0; i < GoeDynamicStatusManager.Instance.CharacterIDList.Count; i++ )
		{
			int itemId = GoeDynamicStatusManager.Instance.CharacterIDList[i];

			//テーブルにないもの除外
			if ( !table.ContainsId( itemId) )
				continue;

			//NPC以外引いておく
			int category = table.GetIntFromId(itemId, "category");
			if ( category != 0)
				continue;


			int npcItemId = table.GetIntFromId( itemId, "item_id" );
			// Entries that getCalendarCollectOpenItem rejects are left out of both counts, not
			// shown as unowned.
			bool placing = GoeGenericFunction.Instance.getCalendarCollectOpenItem(npcItemId);
			if ( !placing ) {
				continue;
			}

			//進化不可能だった場合はリストに表示しない
			if ( GoeGenericFunction.Instance.CheckTransJobCategory(npcItemId) ) {
				int evolutionNpcId;
				if ( !GoeGenericFunction.Instance.CheckNPCEvolutionPossible(npcItemId, out evolutionNpcId) ) {
					continue;
				}
			}


			int sortId = table.GetIntFromId( itemId, "sort" );

			GoeCollectionObjectInfo cObject = new GoeCollectionObjectInfo();

			//所持確認
			if ( GoeUserStatusManager.Instance.InventoryInfoDict.ContainsKey( npcItemId ) ) {
				cObject.dataObject = GoeUserStatusManager.Instance.InventoryInfoDict[ npcItemId ];
				cObject.possessionFlag = true;
				npcCount++;
			}
			else {
				cObject.possessionFlag = false;
			}

			cObject.dataId = npcItemId;
			cObject.sortId = sortId;
			npcList.Add( cObject );
			maxNpcCount++;
		}
		ListCount = maxNpcCount;

		//sortで並び替え
		npcList.Sort ( ( gcoi1, gcoi2 ) => gcoi1.sortId - gcoi2.sortId );
	}

	/// <summary>
	/// With an empty list it returns before the range, scroll bar or coroutine are set up.
	/// </summary>
	void CreateFrame () {
		if ( npcList == null || npcList.Count <= 0 ) {
			return;
		}
		ListTop.transform.localPosition = StartListPos[this.GUIType];

		UpdateRangeSetting();
		UpdateRange();
		SetScrollBar();

		StartCoroutine( "DelayCreateFrame" );
	}

	/// <summary>
	/// Started by name so StopDelayCreateFrame can stop it by name. From CreateCount 0 with 5
	/// entries, it yields after the 2nd and 4th icons, and the final CheckChildObject picks up the
	/// 5th.
	/// </summary>
	IEnumerator DelayCreateFrame () {
		RangeCheckController.onCheck = true;

		int icnt = 0;
		int count = 0;
		count = CreateCount;

		while (count < npcList.Count) {
			GameObject obj = Instantiate(npcPrefab);

			obj.transform.parent = ListTop.transform;
			obj.transform.localPosition = CreateObjectPos(count);
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;


			NPCObjectList.Add( obj );
			GoeListNPCIcon npcIcon = obj.GetComponent<GoeListNPCIcon>();
			npcIcon.SettingIconList( npcList[ count ], gameObject, this );


			CreateCount++;
			icnt++;

			//リスト生成時の重さSS行列反映がGCを噴き出すので少し開けながらやる
			if ( icnt >= 2 ) {
				icnt = 0;
				RangeCheckController.CheckChildObject();
				yield return new WaitForEndOfFrame();
			}

			count++;
		}
		RangeCheckController.CheckChildObject();
	}

	/// <summary>
	/// CreateCount keeps the progress, so a later SetActiveScene resumes where this stopped.
	/// </summary>
	public void StopDelayCreateFrame () {
		StopCoroutine( "DelayCreateFrame" );

		RangeCheckController.onCheck = false;
	}


	/// <summary>
	/// Limits span the first and last entries' slots. With an empty list the last index is -1,
	/// which gives x equal to minus one row interval and y 0, since -1 % 2 is -1 and -1 / 2 is 0.
	/// </summary>
	void UpdateRangeSetting () {
		Range.StopCheckRange = true;
		Vector3[] pos= new Vector3[4];

		pos[0] = CreateObjectPos( 0 );
		pos[1] = CreateObjectPos( npcList.Count - 1 );
		pos[2] = CreateObjectPos( npcList.Count - 1 );
		pos[3] = CreateObjectPos( 0 );

		Range.ResetOriginPos();

		Range.SetLimitClear ();
		Range.SetLimitPos ( pos, 430, 132.0f);
		Range.StopCheckRange = false;
	}

	/// <summary>
	/// Horizontal example: count 5 gives 5 % 2 = 1, so x = 440, and 5 / 2 = 2, so y = -290.
	/// Vertical, with one per row, count 3 gives x 0 and y -435.
	/// </summary>
	Vector3 CreateObjectPos (int count) {
		Vector3 pos = Vector3.zero;
		pos.x = intervalRowPosition[GUIType] * ( count % rowMaxNum[GUIType] );
		pos.y = intervalColumnPosition[GUIType] * ( count / rowMaxNum[GUIType] );
		return pos;
	}

	void ResetObjectPos(){
		int cnt = 0;
		for (cnt = 0; cnt < NPCObjectList.Count; cnt++) {
			GameObject obj = NPCObjectList[cnt];
			obj.transform.localPosition = CreateObjectPos (cnt);
		}
	}

	void SetScrollBar () {
		// Uses strict less-than, so exactly 6 horizontal entries still shows the bar.
		if (ListCount < rowMaxNum[GUIType] * columnMaxNum[GUIType]) {
			ScrollBar.enabled = false;
			ScrollBarController.enabled = false;
			SlicedSpriteScrollBarFor.enabled = false;
			SlicedSpriteScrollBarBack.enabled = false;
		} else {
			ScrollBar.enabled = true;
			ScrollBarController.enabled = true;
			SlicedSpriteScrollBarFor.enabled = true;
			SlicedSpriteScrollBarBack.enabled = true;
			ScrollBar.scrollValue = 0;
			// Integer division plus one, so 7 horizontal entries give 4 rows and 6 entries also
			// give 4.
			int rnum = ListCount / rowMaxNum[GUIType] + 1;
			
			ScrollBarController.SetScrollBar( ListTop.transform, ScrollBar, columnMaxNum[GUIType], rnum, false, Range.GetLimitPos( false ) );
			ScrollBar.gameObject.SetActive( true );
		}
	}

	void UpdateRange ()
	{
		Range.rangeSize = RangeSize[GUIType];
		Range.rangePos = RangePos[GUIType];

		if( GUIType == 0 ) {
			// The clip area is 5 units taller than the range in both layouts; only the horizontal
			// one is offset.
			RangeCheckController.clipRange = new Vector4( 15, -40f, RangeSize[GUIType].x, RangeSize[GUIType].y + 5f );
		}
		else {
			RangeCheckController.clipRange = new Vector4( 0, 0, RangeSize[GUIType].x, RangeSize[GUIType].y + 5f );
		}
	}

	/// <summary>
	/// Taps are ignored while ListScene.WaitTween is set.
	/// </summary>
	public void EnablePreview (GoeInventoryInfo inventoryInfo) {
		if ( ListScene.WaitTween ) {
			return ;
		}
		StartPreview( inventoryInfo, false );
	}

	/// <summary>
	/// The layoutChange path shows the preview at once without a fade and leaves NowProgress and
	/// NowItemInventoryInfo unchanged.
	/// </summary>
	void StartPreview (GoeInventoryInfo inventoryInfo, bool layoutChange) {
		if ( !layoutChange ) {
			StartCoroutine( FadePreviewStart( inventoryInfo ) );
			this.NowItemInventoryInfo = inventoryInfo;
			this.NowProgress = COLLECTION_NPC_PROGRESS.CNP_NPC_PREVIEW;

		}
		else {
			listRoot.SetActive( false );
			objectNpcPreview.SetActive( true );
			NPCPreView.modelPosition = ModelPos [GUIType];
			NPCPreView.SettingNpcPreview( inventoryInfo );
		}
	}

	/// <summary>
	/// The back button and preview are switched only after the blackout has had FadeTime to finish,
	/// and the fade-in waits until the model has loaded, polled every fixed update.
	/// </summary>
	IEnumerator FadePreviewStart (GoeInventoryInfo inventoryInfo) {
		listRoot.SetActive(false);

		// ブラックアウト
		GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);
		yield return new  WaitForSeconds(GoeDynamicStatusManager.Instance.FadeTime);

		this.ListScene.OtherMainScene.backButton.gameObject.SetActive(false);
		objectNpcPreview.SetActive(true);

		NPCPreView.modelPosition = ModelPos [GUIType];
		NPCPreView.SettingNpcPreview(inventoryInfo);

		// モデルのロードが完了するまで待つ
		while(!NPCPreView.CheckModelLoading())
		{
			yield return new  WaitForFixedUpdate();
		}

		// フェードイン
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}

	public void SetNpcCountLabel(){
		labelNpcCount.text = npcCount.ToString() + "/" + maxNpcCount.ToString();
	}

	void UpdateModelBG () {
		if (GUIType == 0) {
			H_BG.SetActive (true);
			V_BG.SetActive (false);
		} else {
			H_BG.SetActive (false);
			V_BG.SetActive (true);
		}
	}

	/// <summary>
	/// Any range type other than the enum's default value stops flick easing.
	/// </summary>
	public void RangeCallBack ( GoeRangeSpecification.TYPE type ) {
		if ( type != default(GoeRangeSpecification.TYPE) ) {
			vMove = false;
			IsFlick = false;
		}
	}

	bool TapCheck () {
		if ( IsFlick ) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// The first tap after a flick only cancels the easing.
	/// </summary>
	public void SceneTap () {
		if ( IsFlick ) {
			IsFlick = false;
			vMove = false;
			return ;
		}

		if ( !TapCheck() ) {
			return ;
		}
	}

	/// <summary>
	/// A drag moves the list by the vertical delta only; x is untouched.
	/// </summary>
	void inputTouchMoveDeltaEvent (Vector2 pos) {
		if ( !TapCheck() ) {
			return ;
		}

		Vector3 vec = ListTop.transform.localPosition;
		vec.y += pos.y;
		ListTop.transform.localPosition = vec;
	}

	void inputTouchFlickEvent (Vector2 pos) {
		if ( !TapCheck() ) {
			return ;
		}

		vMove = true;
		MovePos = ListTop.transform.localPosition;
		// The flick target is 30% of the delta beyond the current position: a delta of 200 moves
		// the target 60 units.
		MovePos.y += pos.y * 0.3f;
	}
	
 	/// <summary>
 	/// Kept between frames because SmoothDamp carries its velocity through this reference.
 	/// </summary>
 	Vector3 velocity = Vector3.zero;
	void Update () {

		if (vMove) {
			if ( ListTop != null ) {
				ListTop.transform.localPosition =
					Vector3.SmoothDamp( ListTop.transform.localPosition, MovePos, ref velocity, 0.1f ); 
				if (Vector3.Distance (ListTop.transform.localPosition, MovePos) <= 0.1f) {
					vMove = false;
					IsFlick = false;
				} 
			}
			else {
				vMove = false;
				IsFlick = false;
			}
		}

	}

	/// <summary>
	/// The handlers are added here and removed in OnDisable, so the static input events call this
	/// only while it is enabled.
	/// </summary>
	void OnEnable () {
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent 		+= inputTouchFlickEvent;
	}
	
	void OnDisable () {
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent 		-= inputTouchFlickEvent;
	}

	void OnDestroy ()
	{
		// preViewEquipItemID is reset to -1 only when the manager instance still exists.
		if( NorvaLixManager.Instance != null )
		{
			NorvaLixManager.Instance.preViewEquipItemID = -1;

		}

        RangeCheckController.ClearChild();
	}
}
