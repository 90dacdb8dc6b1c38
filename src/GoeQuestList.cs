/*
 * Builds and lays out the scrolling quest list. Start either runs locally in debug mode or
 * requests the quest list over the network, and on success calls GetQuestShowData, which clears
 * GoeQuestScene's shared static lists and, outside debug mode, sorts allQuestList by SortID.
 * CreateQuestInfoButtonScrollView then instantiates one prefab per allQuestList entry, links each
 * item to its data and to the draggable camera, and hands off to the horizontal or vertical
 * layout. The layout methods reparent items under allQuestListParent, place them in a two-column
 * grid or a single column, and reset the scroll camera. GoeQuestScene calls the same layout
 * methods on rotation, so allItemList must already be filled by then.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeQuestList : MonoBehaviour {

	/// <summary>
	/// Container parent for the list; no items are built unless both this and questInfoPrefab are
	/// set.
	/// </summary>
	public Transform listParent;
	public GameObject questInfoPrefab;
	public Transform[] tabButton;
	public Transform[] tabButtonV;
	/// <summary>
	/// Item spacing: y is the row step, x is the right column's offset, and z is added by both
	/// steps. Example: with (200, -100, 0), item 3 is at row 3/2 = 1 and is odd, so it lands at
	/// refPosition + (200, -100, 0).
	/// </summary>
	public Vector3 arrangeInterval = Vector3.zero;
  /// <summary>
  /// Grid origin for the horizontal layout; refPositionV is the column origin for the vertical one.
  /// </summary>
  public Vector3 refPosition = Vector3.zero;
  public Vector3 refPositionV = Vector3.zero;
  private List<GameObject> clearedItemList = new List<GameObject>();
  private List<GameObject> processingItemList = new List<GameObject>();
	/// <summary>
	/// Every instantiated item in allQuestList order; each item's index here decides its row and
	/// column on every re-layout.
	/// </summary>
	private List<GameObject> allItemList = new List<GameObject>();
  // 2013.6.15 Added for ScrollView
  public GameObject allQuestListParent = null;
  /// <summary>
  /// Viewport corners per orientation: index 0 is used by the horizontal layout and index 1 by the
  /// vertical layout, as is BottomRightHV.
  /// </summary>
  public Transform[] TopLeftHV;
  public Transform[] BottomRightHV;
  /// <summary>
  /// Scroll camera local position applied at the end of each layout: index 0 for horizontal, index
  /// 1 for vertical.
  /// </summary>
  public Vector3[] listCameraInitPostion = new Vector3[]{new Vector3(0f, -120f, -500f),new Vector3(0f, -380f, -500f)};
  
   
  // 2013.6.25 Added to use in debug mode
  public bool IsDebug = false;

  /// <summary>
  /// Returns a negative, zero or positive value as a's mID is below, equal to or above b's, for use
  /// with List.Sort.
  /// </summary>
  public static int SortByMID(QuestGUIData a, QuestGUIData b)
  {
	  return a.mID - b.mID;
  }

	// Use this for initialization
	void Start () 
  {
     // Debug mode skips the network and builds the list at once; otherwise the list is built from
     // the request callback.
     if (IsDebug == true)
     {
        GetQuestShowData();
        CreateQuestInfoButtonScrollView();
     } else {
          RequestQuestListData();
     }
	}

	// Request QUESTLIST Data
	public void RequestQuestListData()
	{
		// The callback receives the result code once GetQuestListData finishes.
		CallBack.NetWorkCallBack nwcb = new CallBack.NetWorkCallBack(InitQuestListPanelAfterRequest);
		GalreBexVariable.Instance.GetQuestListData(nwcb);
	}

	private void InitQuestListPanelAfterRequest(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK) {
			GetQuestShowData ();
			CreateQuestInfoButtonScrollView();
		} else {
			// On failure no list is built, and TapBackButton is sent as a message to components on
			// this object, such as GoeQuestScene, to leave the scene.
			this.gameObject.SendMessage("TapBackButton");
			return;
		}
	}

  /// <summary>
  /// Places the objects of GoeQuestScene.clearedList and processingList in the two-column grid,
  /// both starting at refPosition. Every entry needs gameObjRef set, which
  /// CreateQuestInfoButtonScrollView does.
  /// </summary>
  public void AdjustListItemPosition()
  {
    Vector3 lst_Y = new Vector3(0, arrangeInterval.y, arrangeInterval.z);
    Vector3 lst_X = new Vector3(arrangeInterval.x, 0, arrangeInterval.z);
    
      
    // cleared
    for (int cnt = 0; cnt < GoeQuestScene.clearedList.Count; cnt++)
    {
      QuestGUIData data = GoeQuestScene.clearedList[cnt];
      if (cnt % 2 == 0) 
      {
        data.gameObjRef.transform.localPosition = refPosition
        + lst_Y * (cnt / 2);
      } else {
        data.gameObjRef.transform.localPosition = refPosition
        + lst_Y * (cnt / 2)
        + lst_X;
      }
    }
    
    // Processing
    for (int cnt = 0; cnt < GoeQuestScene.processingList.Count; cnt++)
    {
      QuestGUIData data = GoeQuestScene.processingList[cnt];
      
      if (cnt % 2 == 0) 
      {
        data.gameObjRef.transform.localPosition = refPosition
        + lst_Y * (cnt / 2);
      } else {
        data.gameObjRef.transform.localPosition = refPosition
        + lst_Y * (cnt / 2)
        + lst_X;
      }
    }
  }

  public void CreateQuestInfoButtonScrollView() 
  {
    // Clearing first keeps a repeated call from laying out references to earlier items.
    clearedItemList.Clear();
    processingItemList.Clear();
    allItemList.Clear();
    
    if ((listParent != null) && (questInfoPrefab != null)) {
        // making item
        Vector3 lst_Y = new Vector3(0, arrangeInterval.y, arrangeInterval.z);
        Vector3 lst_X = new Vector3(arrangeInterval.x, 0, arrangeInterval.z);
        
        // A fresh container with an identity local transform, so the item positions set later are
        // measured from listParent's origin.
        allQuestListParent = new GameObject("allQuestListParent");
        allQuestListParent.transform.parent = listParent;
        allQuestListParent.transform.localScale = Vector3.one;
        allQuestListParent.transform.localRotation = Quaternion.identity;
        allQuestListParent.transform.localPosition = Vector3.zero;
         
        // Each item's UIDragCamera is given this camera so that dragging an item scrolls the list.
        UIDraggableCamera draggableCamera = GoeQuestScene.ScrollViewCameraObj.GetComponent<UIDraggableCamera>();
                  
          GameObject obj;

          for(int cnt = 0; cnt < GoeQuestScene.allQuestList.Count; cnt ++)
          {
            if (cnt % 2 == 0) 
            {
              // This world position is only initial; the layout call below reparents and
              // repositions every item.
              obj = Instantiate(questInfoPrefab, listParent.position + lst_Y * (cnt / 2), Quaternion.identity) as GameObject;
            } else {
              obj = Instantiate(questInfoPrefab, listParent.position + lst_Y * (cnt / 2) + lst_X, Quaternion.identity) as GameObject;
            }
              
            UIDragCamera camera = obj.GetComponentInChildren<UIDragCamera>();
            camera.draggableCamera = draggableCamera; 
			   
            QuestGUIData data = GoeQuestScene.allQuestList[cnt];
           
            QuestInfoBtn btn = obj.GetComponent<QuestInfoBtn>();
            btn.initData(data);
            // The data keeps a back reference to its item, which AdjustListItemPosition relies on.
            data.gameObjRef = obj;
  			allItemList.Add(obj);
         }

		// 2013.6.15 ScrollView
		if (GoeQuestScene.IsHorizontal() == true)
		{
		  UpdateListItemPosByHorizontal();
		} else {
		  UpdateListItemPosByVertical();
		}
    }
     
  }
  
  // 2013.6.15 Added to use in ScrollView
  public void UpdateListItemPosByHorizontal()
  {
     // Switches the scroll viewport to the horizontal corners before laying out.
     UIViewport viewPort = GoeQuestScene.ScrollViewCameraObj.GetComponent<UIViewport>(); 
    viewPort.topLeft = TopLeftHV[0];
    viewPort.bottomRight = BottomRightHV[0];
    
    Vector3 lst_Y = new Vector3(0, arrangeInterval.y, arrangeInterval.z);
    Vector3 lst_X = new Vector3(arrangeInterval.x, 0, arrangeInterval.z);
    
      // Update position
    GameObject obj;
      for(int cnt = 0; cnt < allItemList.Count; cnt ++)
    {
      obj = allItemList[cnt];
      if (cnt % 2 == 0) 
      {
        // left
        obj.transform.parent = allQuestListParent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = refPosition + lst_Y * (cnt / 2);
      } else {
        // right
        obj.transform.parent = allQuestListParent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = refPosition + lst_Y * (cnt / 2) + lst_X;
      }
      
      // 2013.6.25 Added
      QuestInfoBtn btn = obj.GetComponent<QuestInfoBtn>();
      // Passes the absolute row step, so a negative arrangeInterval.y still gives a positive size.
      btn.UpdateBackgroundByRotationDirection(Mathf.Abs(arrangeInterval.y));
    }

    // Moves the scroll camera back to the start of the list for this orientation.
    GoeQuestScene.ScrollViewCameraObj.transform.localPosition = listCameraInitPostion[0];
  }
  
   // 2013.6.15 Added to use in ScrollView
  public void UpdateListItemPosByVertical()
  {
    UIViewport viewPort = GoeQuestScene.ScrollViewCameraObj.GetComponent<UIViewport>(); 
    viewPort.topLeft = TopLeftHV[1];
    viewPort.bottomRight = BottomRightHV[1];
    
    Vector3 lst_Y = new Vector3(0, arrangeInterval.y, arrangeInterval.z);
    
      
    // Update position
    GameObject obj;
      for(int cnt = 0; cnt < allItemList.Count; cnt ++)
    {
      obj = allItemList[cnt];
		
	  obj.transform.parent = allQuestListParent.transform;
	  obj.transform.localScale = Vector3.one;
	  // Single column: item n sits n row steps from refPositionV. For example, n = 3 with interval
	  // (0, -100, 0) gives refPositionV + (0, -300, 0).
	  obj.transform.localPosition = refPositionV + lst_Y * cnt;
      
      // 2013.6.25 Added
      QuestInfoBtn btn = obj.GetComponent<QuestInfoBtn>();
      btn.UpdateBackgroundByRotationDirection(Mathf.Abs(arrangeInterval.y));
    }
    
    GoeQuestScene.ScrollViewCameraObj.transform.localPosition = listCameraInitPostion[1];
  }

  

  public void GetQuestShowData()
  {
    // All three shared lists are cleared first so that repeated calls do not duplicate entries.
    GoeQuestScene.clearedList.Clear();
    GoeQuestScene.processingList.Clear();
    GoeQuestScene.allQuestList.Clear();

		//2013.6.27
		if (IsDebug != true)
		{
			// Sorts only when the status manager holds valid quest list data; the order is
			// ascending SortID.
			if(GoeDynamicStatusManager.Instance.questListData != null
			   && GoeDynamicStatusManager.Instance.questListData.IsValid())
			{
			  string _emptyText = string.Empty;
			  GoeQuestScene.allQuestList.Sort(delegate(QuestGUIData qgd1, QuestGUIData qgd2) {
			    return (qgd1.SortID - qgd2.SortID);
			  });
			} else {
			}
		} else {
			// original debug mode
			CreatTestData ();
		}
  }

	/// <summary>
	/// Makes one QuestGUIData per icon name, with mID equal to its index and the icon taken at that
	/// index.
	/// </summary>
	private void CreatTestData()
	
	{
		string[] CategoryIcon = new string[]{
			"ic_qtpanel_area_castle01",
			"ic_qtpanel_area_cave01",
			"ic_qtpanel_area_grassland01",
			"ic_qtpanel_area_ice01",
			"ic_qtpanel_area_sea01",
			"ic_qtpanel_area_sky01",
			"ic_qtpanel_commu01",
			"ic_qtpanel_enemy01",
			"ic_qtpanel_etc01",
			"ic_qtpanel_fellow01",
			"ic_qtpanel_item01",
			"ic_qtpanel_ranking01",
			"ic_qtpanel_area_castle01",
			"ic_qtpanel_area_cave01",
			"ic_qtpanel_area_grassland01",
			"ic_qtpanel_area_ice01",
			"ic_qtpanel_area_sea01",
			"ic_qtpanel_area_sky01",
			"ic_qtpanel_commu01",
			"ic_qtpanel_enemy01",
			"ic_qtpanel_etc01",
			"ic_qtpanel_fellow01",
			"ic_qtpanel_item01",
			"ic_qtpanel_ranking01"
		};
		
		for(int cnt = 0; cnt <  CategoryIcon.Length; cnt ++)
		
		{
			
			QuestGUIData data = new QuestGUIData();
			int id = cnt;
			data.mID = id;
			// Random.value lies in [0, 1], so roughly half the entries get a true clear flag.
			data.clearFlag = Random.value > 0.5f ? true : false;
			data.questInfo = "クエストテスト情報 1-　" + cnt; 
			data.questInfoDetail = "クエストテスト情報 2-　" + cnt; 
			data.questInfo = "クリアで　XXX　GET" + cnt; 
			data.questIconName = CategoryIcon[id];
			
		}
	}
}
