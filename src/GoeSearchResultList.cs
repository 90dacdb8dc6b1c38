/*
 * Shows the items won by a finished search as a scrolling grid of icons. DrawSearchResultList
 * reads the result table, fills GetItemIDList with plain items and then auxiliary ones, and marks
 * ids the player does not yet own as new. It then starts coroutines that set clip ranges, set
 * scroll limits and build icons a few per frame. Once every icon exists, a new-item performance
 * plays for the new ids. Touch drag and flick scroll ListRoot vertically, and ChangeScreenRotation
 * lays the grid out again for the other aspect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeSearchResultList : MonoBehaviour
{
	public GameObject ListRoot;
	public GameObject newItemGetPrefab;
	public GameObject ItemIcon;
	public GameObject ResultListRoot;
	public TweenPosition ResultWindowTween;
	public UIPanel ResultWindowPanel;
	public GoeObjectRangeCheckController RangeCheckController;
	public GoeRangeSpecification Range;
	public GoeEmployeeSearch EmployeeSearch;
	public UIScrollBar ScrollBar;
	public GoeScrollBarController ScrollBarController;
	List<GoeSearchResultItemClass> GetItemIDList = new List<GoeSearchResultItemClass>();
	List<GoeItemGetInfo> listNewItemInfo = new List<GoeItemGetInfo>();
	List<GameObject> ItemIconList = new List<GameObject>();
	List<int> listNewItemID = new List<int>();
	int GUIType;
	/// <summary>
	/// Number of GetItemIDList entries that already have an icon; CreateIconList resumes from here
	/// after being stopped.
	/// </summary>
	int CreateIconIndex;
	bool vMove;
	Vector3 MovePos;
	float MoveOffset;
	Vector3 velocity = Vector3.zero;
	public float IconXOffset = 124f;
	public float IconYOffset = 110;
	public int[] ListXnum = new int[] { 6, 4 };
	float[] ListYnum = new float[] { 3.3f, 6.2f };
	public Vector3[] IconStartPos = new Vector3[] { new Vector3(-313f, 130f, -100f), new Vector3(-237f, 290f, -100f) };
	Vector4[] PanelClipRange = new Vector4[] { new Vector4(0f, 0f, 750f, 370f), new Vector4(0f, 0f, 540f, 690f) };
	Vector4[] RangeCheckRange = new Vector4[] { new Vector4(0f, 0f, 755f, 385f), new Vector4(0f, 0f, 545f, 705f) };
	
	/// <summary>
	/// True while icons are being built and until the new-item performance reports its end;
	/// TapCheck blocks scrolling while it is set.
	/// </summary>
	public bool ItemGetEndPerform {
		get;
		set;
	}
	
	private void Awake()
	{
		ItemGetEndPerform = false;
	}
	
	private void OnEnable()
	{
		BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}
	
	private void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}
	
	public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		if(screenAspect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			GUIType = 0;
		}
		else
		{
			GUIType = 1;
		}
		
		// A hidden root is switched on for the broadcast and switched off again at the end, so its
		// children get the layout change while the list stays hidden.
		bool CreateList = false;
		if(!ResultListRoot.activeSelf)
		{
			CreateList = true;
			ResultListRoot.SetActive(true);
		}
		
		ResultListRoot.gameObject.BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
		
		// Creation is stopped here and, only when the list was visible, resumed below from
		// CreateIconIndex, so built icons are just moved and the rest use the new layout.
		StopCoroutine("CreateIconList");
		
		for(int i=0; i<ItemIconList.Count; ++i)
		{
			GameObject Obj = ItemIconList[i];
			Obj.transform.localPosition = CreateIconPosition(i);
		}
		
		ListRoot.transform.localPosition = Vector3.zero;
		
		StartCoroutine("UpdateRange");
		
		StartCoroutine ("WaitReposition");
		
		if(!CreateList)
		{
			if(CreateIconIndex < GetItemIDList.Count)
			{
				StartCoroutine("CreateIconList");
			}
		}

		if(CreateList)
		{
			ResultListRoot.SetActive (false);
		}
	}
	
	public void SceneRelease()
	{
 		StopCoroutine("CreateIconList");
		StopCoroutine("UpdateRange");
		 RangeCheckController.ClearChild();
		ClearItemIDList();
	}
	
	public void DrawSearchResultList()
	{
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			GUIType = 0;
		}
		else
		{
			GUIType = 1;
		}
		
		Hashtable op = GoeDynamicStatusManager.Instance.ResultSearchData;
		
		// 取得したデータがあるかどうかを調べる
		if(op == null) 
		{
			// With no result data the screen goes back to the main scene instead.
			EmployeeSearch.InitialMainScene();
			return;
		}
		
		// Both id lists must be filled before CreateNewItemIDList, which marks new entries across
		// plain and auxiliary items alike.
		ClearItemIDList();
		CreateItemIDList(op);
		CreateEffectItemIDList(op);
		CreateNewItemIDList(op);
		// The range coroutines start before any icon exists; WaitReposition uses only the entry
		// count, so its limits hold while icons are still being built.
		StartCoroutine("UpdateRange");
		
		StartCoroutine ("WaitReposition");

		//プレハブを生成
		ListRoot.transform.localPosition = Vector3.zero;
		StartCoroutine("CreateIconList");

		ResultWindowTween.Play(true);

		StartCoroutine(WaitDrawSearchResult());
	}

	IEnumerator WaitDrawSearchResult()
	{
		yield return new WaitForSeconds(0.31f);
		
		EmployeeSearch.ReleaseStopTap(false);			
	}

	void SetScrollBar ()
	{
		int num = GetItemIDList.Count;
		
		// Rows are the item count divided by the columns, rounded up: 13 items in the 6-column
		// layout give 2 full rows plus 1, so 3 rows.
		int Ynum = num / ListXnum[GUIType];
		
		if (num % ListXnum[GUIType] != 0)
		{
			Ynum++;
		}
	
		ScrollBarController.SetScrollBar (Range.transform, ScrollBar, ListYnum[GUIType], Ynum, false, Range.GetLimitPos (false));
	}
	
	IEnumerator CreateIconList()
	{
		int cnt = 0;
		ScrollBar.alpha = 0;
		
		if (GetItemIDList == null)
		{
			yield break;
		}
		
		// Set before building so TapCheck ignores touches until the icons and any new-item
		// performance are done.
		ItemGetEndPerform = true;

		for(int c = CreateIconIndex; c < GetItemIDList.Count; ++c)
		{
			GoeSearchResultItemClass Clase = GetItemIDList[c];
			
			// CreateIconIndex advances per icon, so a restart after a stop continues at the first
			// entry that has no icon.
			CreateIconObject(Clase.itemId, Clase.auxiliary, Clase.isNew, c);
			CreateIconIndex ++;
			
			cnt++;
			
			// Icons are built three per frame; after each batch the range checker re-checks its
			// children before yielding.
			if (cnt >= 3)
			{
				cnt = 0;
				RangeCheckController.CheckChildObject();
				yield return new WaitForEndOfFrame();
			}
		}
		
		RangeCheckController.CheckChildObject();
		
		SetScrollBar();

        //Create item get performance.
		if (listNewItemInfo == null || listNewItemInfo.Count <= 0)
		{
			ItemGetEndPerform = false;
			yield break;
		}

        GameObject newItemGetObject = Instantiate(newItemGetPrefab);
        if (newItemGetObject == null)
        {
			ItemGetEndPerform = false;
            yield break;
        }

        newItemGetObject.transform.parent = EmployeeSearch.ResultRoot.transform;
        newItemGetObject.transform.localPosition = Vector3.zero;
        newItemGetObject.transform.localRotation = Quaternion.identity;
        newItemGetObject.transform.localScale = Vector3.one;
        
        GoeNewItemGet newItemGetScr = newItemGetObject.GetComponent<GoeNewItemGet>();
        if (newItemGetScr != null)
        {
            newItemGetScr.SetFinishEventReceiver(gameObject, "ItemGetPerformEnd");
            newItemGetScr.Init(listNewItemInfo, true, true, true);
        }
	}
	
	void CreateIconObject(int id, bool _effect, bool _new, int index)
	{
		GameObject Obj = GameObject.Instantiate(ItemIcon);
		ItemIconList.Add(Obj);
		
		Obj.transform.parent = ListRoot.transform;
		Obj.transform.localScale = Vector3.one;	
		Obj.transform.localPosition = CreateIconPosition(index);
		
		GoeSearchItemIcon ItemIconScr = Obj.GetComponent<GoeSearchItemIcon>();
		ItemIconScr.SetIconImage(id);
		
		// The frame marks auxiliary entries and the new mark marks unowned ones; both are set
		// explicitly to true or false.
		if(!_effect){
			ItemIconScr.SetFrame(false);
		}
		else{
			ItemIconScr.SetFrame(true);
		}
		
		if(!_new){
			ItemIconScr.SetNew(false);
		}
		else{
			ItemIconScr.SetNew(true);
		}	
	}
	
	Vector3 CreateIconPosition(int count)
	{
		// The grid fills left to right, then downward. For index 7 in the horizontal layout, row
		// 7/6 = 1 and column 7%6 = 1, so x = -313 + 124 = -189, y = 130 - 110 = 20, and z stays
		// -100.
		Vector3 Pos = IconStartPos[GUIType]; 
		
		int Ypos = count / ListXnum[GUIType];
		int Xpos = count % ListXnum[GUIType];
		
		Pos.x += Xpos * IconXOffset;
		Pos.y -= Ypos * IconYOffset;

		return Pos;
	}
	
	void ItemGetPerformEnd()
	{
		ItemGetEndPerform = false;
	}
	
	//リポジションまち 1Fまっても良いかもしれない
	IEnumerator WaitReposition()
	{ 
		yield return new WaitForFixedUpdate();
		
		Range.StopCheckRange = true;
		Vector3[] limit = new Vector3[4];
		
		// The limits are the first and last icon positions. With an empty list the index is -1,
		// and C# division and remainder give row 0, column -1.
		limit[0] = CreateIconPosition(0);
		limit[1] = CreateIconPosition( GetItemIDList.Count - 1);
		limit[2] = CreateIconPosition( GetItemIDList.Count - 1);
		limit[3] = CreateIconPosition(0);
			
		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos(limit,100,100);
		
		Range.StopCheckRange = false;
		
		SetScrollBar ();
	}
	
	IEnumerator UpdateRange()
	{
		// Clip settings for the current layout are applied first; the transform matrix is updated
		// only after the end of the frame.
		ResultWindowPanel.clipRange = PanelClipRange[GUIType];
		Range.rangePos  = new Vector2(PanelClipRange[GUIType].x, PanelClipRange[GUIType].y);
		Range.rangeSize = new Vector2(PanelClipRange[GUIType].z, PanelClipRange[GUIType].w);
		RangeCheckController.clipRange = RangeCheckRange[GUIType];

		yield return new WaitForEndOfFrame();

		RangeCheckController.UpdateTransformMatrix();
	}
	
	void CreateItemIDList(Hashtable data)
	{
		if(!data.ContainsKey("item")){
			return;
		}
		
		// Entries are Hashtables whose item_id must be a boxed int, or the unboxing cast throws.
		// Null entries are skipped, and SetResultItemData drops ids of 0 or less.
		ArrayList list = (ArrayList)data["item"];
		
		if (list == null || list.Count <= 0)
		{
			return;
		}
		
		for( int cnt = 0; cnt < list.Count; cnt ++ )
		{
			// リスト所得
			Hashtable param = (Hashtable)list[cnt];
			if( param == null )
			{
				continue;
			}
			
			int id = (int)param["item_id"];
			SetResultItemData(id, false);
		}
	}
	
	void CreateNewItemIDList(Hashtable data)
	{
		for(int i = 0; i < GetItemIDList.Count; ++i) {
			GoeSearchResultItemClass clas = GetItemIDList[i];
			
			// An entry is new when the player has no item info for it and its id is not yet
			// listed, so a repeated id is flagged only on its first entry.
			if(GoeUserStatusManager.Instance.GetItemInfo(clas.itemId) == null && listNewItemID.IndexOf(clas.itemId) == -1) {
				clas.isNew = true;
				GoeItemGetInfo info = new GoeItemGetInfo(clas.itemId,true);
				listNewItemInfo.Add(info);
				listNewItemID.Add (clas.itemId);
			}
		}
	}
	
	void CreateEffectItemIDList(Hashtable data)
	{
		if(!data.ContainsKey("elsi")){
			return;
		}
		
		ArrayList list = (ArrayList)data["elsi"];
		
		if (list == null  || list.Count <= 0)
		{
			return;
		}
		for( int cnt = 0; cnt < list.Count; cnt ++ )
		{
			// リスト所得
			Hashtable param = (Hashtable)list[cnt];
			if( param == null )
			{
				continue;
			}
			
			int id = (int)param["item_id"];
			SetResultItemData(id, true);
		}
	}
	
	public void ClearItemIDList()
	{
		CreateIconIndex = 0;
		GetItemIDList.Clear();
		listNewItemInfo.Clear();
		listNewItemID.Clear();
		
		for(int i=0; i<ItemIconList.Count; ++i)
		{
			GameObject Obj = ItemIconList[i];
			
			if(Obj != null) {
				GameObject.DestroyObject(Obj);
				Obj = null;
			}
		}
		ItemIconList.Clear();
	}
	
	public void SetResultItemData(int _id, bool _effect)
	{
		if(_id <= 0){
			return;
		}
		
		GoeSearchResultItemClass Clase = new GoeSearchResultItemClass();
		Clase.itemId	= _id;
		Clase.auxiliary	= _effect;
		GetItemIDList.Add(Clase);
	}
	
	public void TapResultCloseButton()
	{
		ResultWindowTween.Play(false);
		EmployeeSearch.InitialMainScene();
	}
	
	/// <summary>
	/// Scrolling is allowed only in the result list scene, while the window tween is not running,
	/// and while no icons are building and no performance is playing.
	/// </summary>
	bool TapCheck()
	{
		if( EmployeeSearch.GetSceneType() != GoeEmployeeSearch.SCENE_TYPE.RESULT_LIST) {
			return	false;
		}
		
		if(ResultWindowTween.enabled) {
			return false;
		}
		
		if (ItemGetEndPerform)
		{
			return	false;
		}
		
		return true;
	}
	
	void Update(){
		// Glides ListRoot toward MovePos with a 0.1 second smoothing time and stops within 0.001
		// units, or stops at once when Range.reMove is set or ListRoot is gone.
		if(vMove) {
			if(ListRoot != null && !Range.reMove) {
				ListRoot.transform.localPosition = Vector3.SmoothDamp(ListRoot.transform.localPosition, MovePos, ref velocity, 0.1f);
				if(Vector3.Distance(ListRoot.transform.localPosition, MovePos) <= 0.001f){
					vMove = false;
				}
			} else {
				vMove = false;
			}
		}
	}
	
	private void inputTouchDownEvent(Vector2 pos)
	{
		if(!TapCheck()){
			return;
		}
		
		vMove = false;
    }
	
	private void inputTouchMoveDeltaEvent(Vector2 pos)
	{
		if(!TapCheck()){
			return;
		}
		
		Vector3 wkPos = ListRoot.transform.localPosition;
		wkPos.y += pos.y;
		ListRoot.transform.localPosition = wkPos;
	}
	
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if(!TapCheck()){
			return;
		}
		
		if(ListRoot != null) {
			vMove = true;
			// The flick target is the current position plus the vertical flick scaled by
			// EquipListFlickRatioY; Update then eases toward it.
			MovePos = ListRoot.transform.localPosition;
			MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
		}
	}	
}
