/*
 * Shows a scrollable list of news entries and lets the user open, reply to, delete or mark them
 * read. SceneInit requests the list over the network, and FinGetInfoList then sorts the shared
 * list newest first in place and counts unread entries per category for the tab badges. It then
 * builds the unread view with one menu prefab per entry, laid out in two columns when horizontal
 * or one column when vertical. Tapping an entry opens a detail popup chosen through DetaileType,
 * marks the entry read and recounts the badges. Switching tabs destroys the menus and rebuilds
 * them after a fixed update. FinNetWork gates the buttons until the list arrives, and
 * WaitTapBackKey debounces back input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CallBack;
using GalreBex;
using GoeAssetBundle;
using PlayerData;

public class GoeInfoList : BriterenSceneBase {
	
	public GameObject MenuPrefab;
	public GameObject Offset;
	public GameObject[] PopUpDetaile;
	public GameObject PopUpBase;
	public BoxCollider[] DragArea;
	public BoxCollider[] H_ColliderSave;
	public BoxCollider[] V_ColliderSave;
	public GameObject FriendStatusPrefab;
	GameObject FriendStatus;
	GameObject PopUpDetailes;
	Hashtable FriendData;
	public BoxCollider AllReadButton;
	public GameObject newItemGetPrefab;
	bool ItemGetEndPerform = false;
	
	public enum INFO_TYPE {
		FRIEND = 0,
		GIFT_PLAYER = 1,
		GIFT_GM = 2,
		MESSAGE_PLAYER = 3,
		EVENT_TEXT = 4,
		EVENT_IMAGE = 5,
		ACHIEVEMENT = 6,
	}
	
	public enum SORT_TYPE {
		NEW = 0,
		FRIEND = 1,
		MESSAGE = 2,
		GIFT = 3,
		ACHIEVEMENT = 4,
	}
	
	public enum PREFAB_TYPE {
		MESSAGE = 0,
		GIFT,
		FRIEND,
		IMAGE,
		ACHIEVEMENT,
	}
	
	public enum EVENT_TYPE {
		ADD_FRIEND = 0,
		RETURN_MES,
		OK,
	}
	
	/// <summary>
	/// IconType and DetaileType are both indexed by news_type in INFO_TYPE order; IconType picks an
	/// IconName index and DetaileType picks a PopUpDetaile index that is also cast to PREFAB_TYPE,
	/// e.g. news_type 6 gives icon index 3 and PREFAB_TYPE.ACHIEVEMENT (4), while news_type 5 gives
	/// 3 (IMAGE), which TapMenuButton's switch has no case for, so only the common fields are
	/// filled.
	/// </summary>
	public string[] IconName = { "ic_info_balloon", "ic_info_gift", "ic_info_letter", "ic_info_trophy", };
	public int[] IconType = { 2, 1, 1, 0, 0, 0, 3, };
	public int[] DetaileType = { 2, 1, 1, 0, 0, 3, 4, };

	public UIPanel InfoListPanel;
	public UIScrollBar[] ScrollBar;

	public TweenPosition tPosition;

	ArrayList ListObject = new ArrayList();

	public GoeRangeSpecification Range;

	/// <summary>
	/// Filled by SummarizeNewInfo: index 0 is the unread total, then friend, message, gift and
	/// achievement; passed to SetNewInfo in that order.
	/// </summary>
	int[] NewInfoNum = new int[5];
	
	public GoeSelectTab[] TabBase;

	/// <summary>
	/// Layout values indexed by GUIType: horizontal places two columns at x 196/580 stepping -131
	/// per row from y -69, vertical one column at x 392 stepping -133 from y -100, all at z -50;
	/// ListNum goes to SetScrollBar.
	/// </summary>
	int[] ListNum = { 3, 5 };
	int[] HXPos = { 196, 580 };
	int VXPos = 392;
	int[] StartYPos = { -69, -100 };
	int HYDiff = -131;
	int VYDiff = -133;
	int ZPos = -50;
	
	public GoeScrollBarController ScrollBarController;
	public GoeBackButton BackButton;
	
	public GoeBackButton ViewBackButton;
	public TweenPosition BackTween;
	public TweenPosition MessageTween;
	public GoePopUpReturnMessage ReturnMessageScr;
	public GoeMaskAnimation ma;
	public GoeMaskAnimation ma2;

	public UILabel TimeLabel;
	public UILabel NameLabel;
	public UILabel OKLabel;
	public UISprite Icon;

	/// <summary>
	/// IDs of unread entries in the list currently built; decides whether All Read is shown and
	/// which IDs TapAllReadButton marks.
	/// </summary>
	ArrayList NewNewsIDList = new ArrayList();
	
	public UIPanel[] ListPanel;
	
	public GameObject Mask;
	public UIPanel AllReadButtonPanel;
	
	int NewsID;
	
	/// <summary>
	/// 0 for horizontal, 1 for vertical; selects TabBase, ScrollBar, ListNum and StartYPos entries.
	/// </summary>
	int GUIType = 0;
	
	SORT_TYPE SortType;
	EVENT_TYPE eventType;
	
	bool ReturnMessageFlg = false;
	
	int OldTitleID;
	
	void OnEnable() {
		BriterenInputManager.inputBackButtonEvent += this.inputBackButtonEvent;
	}
	void OnDisable() {
		BriterenInputManager.inputBackButtonEvent -= this.inputBackButtonEvent;
	}
	
	/// <summary>
	/// Stays false until FinGetInfoList succeeds; TapTabButton, TapBackButton and TapAllReadButton
	/// return early while it is false, so a failed request leaves them inert.
	/// </summary>
	bool FinNetWork = false;
	
	int InfoType;
	
	bool DrawMask;
	
	/// <summary>
	/// True from SceneInit until StartDrawScene has faded in, and for 0.31 s after each back or
	/// popup transition; input handlers return early while set.
	/// </summary>
	bool WaitTapBackKey = false;
	
	/// <summary>
	/// Resets both tabs' badges, places WindowBase at the parked position, closes both masks almost
	/// instantly and hides All Read before sending the request; the list itself is only built in
	/// FinGetInfoList.
	/// </summary>
	public override void SceneInit(){
		WaitTapBackKey = true;
		TabBase[0].SetNewInfo(0, 0, 0, 0, 0);
		TabBase[1].SetNewInfo(0, 0, 0, 0, 0);

		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ) {
			GUIType = 1;
		}
		ChangePanel();
		WindowBase.transform.localPosition = new Vector3(-1664f, 0f, -1500f);
		
		DrawMask = false;
		GoeMaskManager.Instance.CloseMask( ma, 0.01f );
		GoeMaskManager.Instance.CloseMask( ma2, 0.01f );
		
		SetAllReadButton(false);
		
		BackButton.SetTitleLabel(2004000);
		
		FinNetWork = false;
		NetWorkCallBack GetInfoList = new NetWorkCallBack( FinGetInfoList );
		GalreBexVariable.Instance.GetNewsList( GetInfoList );
	}
	public override void SceneRelease(){
		GoeSceneManager.Instance.FinSceneRelease();
	}
	
	/// <summary>
	/// Recomputes GUIType and re-runs TapTabButton for the current tab so every menu is recreated
	/// with the new orientation's positions; before the network finishes TapTabButton ignores this.
	/// </summary>
	public override void ChangeScreenRotation ( GoeSceneManager.SCREEN_ACPECT screenAspect ) {
		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ) {
			GUIType = 1;
		}
		this.BroadcastMessage("ChangeScreenRotationStretch",null,SendMessageOptions.DontRequireReceiver);
		ChangePanel();
		TapTabButton(SortType);
		
		if( FriendStatus != null ) {
			GoeFrinedStatus FriendStatusScr = FriendStatus.GetComponent<GoeFrinedStatus>();
			FriendStatusScr.ChangeScreenRotation( screenAspect );
		}
	}
	
	/// <summary>
	/// Waits 0.01 s after DrawAddScene, starts a 0.3 s fade and releases the back key after 0.28 s;
	/// any pending item IDs then trigger the item-get effect.
	/// </summary>
	public IEnumerator StartDrawScene () {
		DrawAddScene();
		
		yield return new WaitForSeconds( 0.01f );
		
		GoeFadeSingleton.Instance.FadeIn(0.3f);
		
		yield return new WaitForSeconds( 0.28f );
		
		WaitTapBackKey = false;
		
		ItemGetEndPerform = false;
		if (GoeDynamicStatusManager.Instance.GetInfoNewItemList.Count > 0) {
			StartGetNewItemEffect();
		}
	}
	
	void FinGetInfoList ( GalreBex.ErrorCode eCode ) {
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// reply arriving after the scene is gone is dropped here.
		if( this == null ) return;
		
		if( eCode == GalreBex.ErrorCode.s_OK ) {
			ArrayList InfoList = GoeDynamicStatusManager.Instance.InfoList;
			
			// NewSort swaps inside the manager's own ArrayList, so later rebuilds in
			// WaitCreateList read the same list already sorted.
			InfoList = NewSort( InfoList );
			
			// Counting runs on the full list before SortList, because the badges cover every
			// category while the NEW tab keeps only unread entries.
			CheckNewInfo( InfoList );
			
			InfoList = SortList( InfoList, SORT_TYPE.NEW );
			TabBase[GUIType].SetSelectTab( SORT_TYPE.NEW );
			
			CreateInfoList( InfoList );

			FinNetWork = true;
			
			StartCoroutine( StartDrawScene() );
		}
	}
	
	/// <summary>
	/// Turns each pending item ID into a GoeItemGetInfo, spawns the effect under this object at z
	/// -1500 and registers ItemGetPerformEnd as its finish callback; ItemGetEndPerform blocks
	/// leaving the scene until that callback runs.
	/// </summary>
	private void StartGetNewItemEffect () {
		ItemGetEndPerform	= true;
		
		List<GoeItemGetInfo>	getItemInfoList	= new List<GoeItemGetInfo>();
		
		for(int i = 0; i < GoeDynamicStatusManager.Instance.GetInfoNewItemList.Count; ++i) {
			int		itemId	= GoeDynamicStatusManager.Instance.GetInfoNewItemList[i];
			
			GoeItemGetInfo	info	= new GoeItemGetInfo(itemId, true);
			
			getItemInfoList.Add(info);
		}
		
		if(getItemInfoList.Count > 0) {
			GameObject	go	= GameObject.Instantiate(newItemGetPrefab);
			if(go != null) {
				ItemGetEndPerform	= true;
				
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(0, 0, -1500);
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				
				GoeNewItemGet	newItemGetScr	= go.GetComponent<GoeNewItemGet>();
				if(newItemGetScr != null) {
					newItemGetScr.Rank6OverEfcPosZH = -14f;
					newItemGetScr.SetFinishEventReceiver(this.gameObject, "ItemGetPerformEnd");
					newItemGetScr.Init(getItemInfoList, true, true, true);
				}
			}
		}
		// Cleared whether or not the effect could be spawned, so the same items are not shown
		// again on the next draw.
		GoeDynamicStatusManager.Instance.GetInfoNewItemList.Clear();
	}
	
	void ItemGetPerformEnd() {
		ItemGetEndPerform	= false;
	}
	
	/// <summary>
	/// Exchange sort into descending time order: each pair is compared through ConvertTimeString
	/// and swapped when the earlier slot is older, e.g. times 100, 300, 200 become 300, 100, 200
	/// and then 300, 200, 100.
	/// </summary>
	ArrayList NewSort( ArrayList InfoList ) {
		for( int i = 0; i < InfoList.Count - 1; ++i ) {
			for( int j = i + 1; j < InfoList.Count; ++j ) {
				Hashtable ht0 = (Hashtable)InfoList[i];
				Hashtable ht1 = (Hashtable)InfoList[j];
				
				string st0 = (string)ht0["news_time"];
				string st1 = (string)ht1["news_time"];
				
				int time0 = GoeGenericFunction.Instance.ConvertTimeString( st0 );
				int time1 = GoeGenericFunction.Instance.ConvertTimeString( st1 );
				
				if( time0 < time1 ) {
					Hashtable temp = (Hashtable)InfoList[i];
					InfoList[i] = (Hashtable)InfoList[j];
					InfoList[j] = temp;
				}
			}
		}
		
		return InfoList;
	}
	
	/// <summary>
	/// Rebuilds NewInfoNum from zero and walks the list from the end; friend entries (news_type 0)
	/// are skipped when the old news ID is -1 or above the entry's ID. Every entry not skipped also
	/// raises LastID, which starts from the stored value, so the stored ID never decreases, e.g.
	/// stored 10 and entries 12 and 8 store 12.
	/// </summary>
	void CheckNewInfo( ArrayList InfoList ) {
		int LastID = GoeUserStatusManager.Instance.GetLastNewsID();
		NewInfoNum = new int[5];
		if( InfoList != null && InfoList.Count != 0 ) {
			for( int i = InfoList.Count - 1; i >= 0; --i ) {
				Hashtable ht = (Hashtable)InfoList[i];
				
				if( (int)ht["news_type"] == 0 ) {
					if( GoeUserStatusManager.Instance.GetoldNewsID() == -1 ) continue;
					if( GoeUserStatusManager.Instance.GetoldNewsID() > (int)ht["news_id"] ) continue;
				}
				
				if( CheckCheckNewInfoOne( ht ) ) {
					SummarizeNewInfo( NewInfoNum, ht );
				}
				if( LastID < (int)ht["news_id"] ) {
					LastID = (int)ht["news_id"];
				}
			}
		}
		GoeUserStatusManager.Instance.SetLastNewsID( LastID );
	}
	
	/// <summary>
	/// True only when the entry is neither read nor deleted and its news_friend is not an
	/// ArrayList; entries holding an ArrayList there are never counted, and SortList also drops
	/// them.
	/// </summary>
	bool CheckCheckNewInfoOne( Hashtable ht ) {
		bool Read = GoeUserStatusManager.Instance.GetReadInfoID((int)ht["news_id"]);
		bool Deleate = GoeUserStatusManager.Instance.GetDeleateInfoID((int)ht["news_id"]);
		
		bool Flag = false;
		if( ht["news_friend"].GetType() == typeof( ArrayList ) ) {
			Flag = true;
		}
		
		if( Read == false && Deleate == false && Flag == false ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Switches each pair of panels, drag areas and collider sets by index, 0 for horizontal and 1
	/// for vertical, and clears the other orientation's tabs.
	/// </summary>
	void ChangePanel() {
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
			ListPanel[0].enabled = true;
			ListPanel[1].enabled = false;
			DragArea[0].enabled = true;
			DragArea[1].enabled = false;
			for( int i = 0; i < H_ColliderSave.Length; i++ ) {
				H_ColliderSave[ i ].enabled = true;
			}
			for( int i = 0; i < V_ColliderSave.Length; i++ ) {
				V_ColliderSave[ i ].enabled = false;
			}
			TabBase[ 1 ].EraseAllTab();
		} else {
			ListPanel[0].enabled = false;
			ListPanel[1].enabled = true;
			DragArea[0].enabled = false;
			DragArea[1].enabled = true;
			for( int i = 0; i < H_ColliderSave.Length; i++ ) {
				H_ColliderSave[ i ].enabled = false;
			}
			for( int i = 0; i < V_ColliderSave.Length; i++ ) {
				V_ColliderSave[ i ].enabled = true;
			}
			TabBase[0].EraseAllTab();
		}
	}

	void CreateInfoList( ArrayList InfoList ) {
		// Offset is zeroed before children are attached so that CreateBasePos values are local to
		// it; it is moved to its display position only after all menus are placed.
		Offset.transform.localPosition = Vector3.zero;
		Offset.transform.localScale = Vector3.one;
		int InfoNum = 0;
		
		NewNewsIDList.Clear();
		
		if( InfoList != null && InfoList.Count != 0 ) {
			for( int i = 0; i < InfoList.Count; i++ ) {
				Hashtable ht = (Hashtable)InfoList[i];
				
				GameObject InfoMenu = GameObject.Instantiate( MenuPrefab );
				InfoMenu.transform.parent = Offset.transform;
				InfoMenu.transform.localPosition = CreateBasePos( i );
				InfoMenu.transform.localScale = Vector3.one;
				
				GoeInfoMenu Menu = InfoMenu.GetComponent<GoeInfoMenu>();
				bool Read = GoeUserStatusManager.Instance.GetReadInfoID((int)ht["news_id"]);
				// Each menu gets this scene and its entry, which lets it call TapMenuButton with
				// that entry.
				Menu.SetInfoMenu( this, ht, Read );
				Menu.DragPanel.target = Offset.transform;
				
				ListObject.Add( InfoMenu );
				
				if( Read == false ) {
					NewNewsIDList.Add( (int)ht["news_id"] );
				}
				
				InfoNum++;
			}
			
			// In horizontal mode the count passed on as total is halved and then rounded up to
			// even, e.g. 5 entries give 2, 3 give 1 then 2, 1 stays 1 then becomes 2, 4 give 2;
			// vertical passes the count unchanged.
			if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
				
				if( InfoNum > 1 ) InfoNum = InfoNum / 2;
				if( InfoNum % 2 == 1 ) InfoNum++;
			}
		}
		
		// All Read is enabled only on the NEW tab and only when at least one unread entry was
		// built.
		if( NewNewsIDList == null || NewNewsIDList.Count <= 0 || SortType != SORT_TYPE.NEW ) {
			SetAllReadButton(false);
		}
		else if( NewNewsIDList != null && NewNewsIDList.Count > 0 && SortType == SORT_TYPE.NEW ) {
			SetAllReadButton(true);
		}
		
		TabBase[GUIType].SetNewInfo( NewInfoNum[0], NewInfoNum[1], NewInfoNum[2], NewInfoNum[3], NewInfoNum[4] );
		
		if( GUIType == 0 ) {
			Offset.transform.localPosition = new Vector3(-385f, 180f, 0f);
			InfoListPanel.clipRange = new Vector4( 0f, -30f, 850f, 420f);
		}
		else {
			Offset.transform.localPosition = new Vector3(-385f, 290f, 0f);
			InfoListPanel.clipRange = new Vector4( 0f, -90f, 500f, 690f);
		}

		StartCoroutine( WaitReposition( InfoNum ) );
	}
	
	/// <summary>
	/// Runs one fixed update later, sets the range rectangle for the orientation, resets its origin
	/// and limits, then hands Offset, the row count and the lower limit to the scroll bar
	/// controller.
	/// </summary>
	IEnumerator WaitReposition ( float total ) {
		yield return new WaitForFixedUpdate();
		
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL ) {
			Range.rangePos = new Vector2( 385f, -200f );
			Range.rangeSize = new Vector2( 850, 440 );
		} else {
			Range.rangePos = new Vector2( 385f, -360f );
			Range.rangeSize = new Vector2( 500, 720 );
		}
		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos();
		
		ScrollBarController.SetScrollBar( Offset.transform, ScrollBar[GUIType], ListNum[GUIType], total, false, Range.GetLimitPos( false ) );
	}

	/// <summary>
	/// Horizontal fills rows two at a time, e.g. cnt 3 gives x 580 and y -69 + 1 * -131 = -200;
	/// vertical stacks, e.g. cnt 3 gives x 392 and y -100 + 3 * -133 = -499.
	/// </summary>
	Vector3 CreateBasePos(int cnt)
	{
		Vector3 res = new Vector3(0, 0, 0);
		if (GUIType == 0) {
			res.x = HXPos[cnt % 2];
			res.y = StartYPos[GUIType] + (cnt / 2) * HYDiff;
			res.z = ZPos;
		} else {
			res.x = VXPos;
			res.y = StartYPos[GUIType] + VYDiff * cnt;
			res.z = ZPos;
		}
		return res;
	}

	/// <summary>
	/// Index 0 counts every entry passed in; a news_type outside 0 to 6 raises only that total.
	/// </summary>
	void SummarizeNewInfo( int[] num, Hashtable ht ) {
		num[0]++;
		
		switch( (INFO_TYPE)((int)ht["news_type"]) ) {
			case INFO_TYPE.FRIEND:
				num[1]++;
				break;
			case INFO_TYPE.GIFT_GM:
			case INFO_TYPE.GIFT_PLAYER:
				num[3]++;
				break;
			case INFO_TYPE.MESSAGE_PLAYER:
			case INFO_TYPE.EVENT_TEXT:
			case INFO_TYPE.EVENT_IMAGE:
				num[2]++;
				break;
			case INFO_TYPE.ACHIEVEMENT:
				num[4]++;
				break;
		}
	}
	
	/// <summary>
	/// Returns a new list in the input's order and leaves the input untouched. Deleted entries,
	/// filtered friend entries and ArrayList news_friend entries are dropped for every tab; NEW
	/// then keeps only unread ones, while the other tabs keep read entries too.
	/// </summary>
	public ArrayList SortList( ArrayList _arr, SORT_TYPE _type ) {
		ArrayList BackInfo = new ArrayList();
		for( int i = 0; i < _arr.Count; i++ ) {
			Hashtable ht = (Hashtable)_arr[i];
			
			if( GoeUserStatusManager.Instance.GetDeleateInfoID((int)ht["news_id"]) ) {
				continue;
			}
			
			if( (int)ht["news_type"] == 0 ) {
				if( GoeUserStatusManager.Instance.GetoldNewsID() == -1 ) continue;
				if( GoeUserStatusManager.Instance.GetoldNewsID() > (int)ht["news_id"] ) continue;
			}
			
			bool Flag = false;
			if( ht["news_friend"].GetType() == typeof( ArrayList ) ) {
				Flag = true;
			}
			
			if( Flag ) {
				continue;
			}
			
			switch( _type ) {
				case SORT_TYPE.NEW:
					if( CheckCheckNewInfoOne( ht ) ) {
						BackInfo.Add( ht );
					}
					break;
				case SORT_TYPE.FRIEND:
					if( (int)ht["news_type"] == 0 ) {
						BackInfo.Add( ht );
					}
					break;
				case SORT_TYPE.GIFT:
					if( (int)ht["news_type"] == 1 || (int)ht["news_type"] == 2 ) {
						BackInfo.Add( ht );
					}
					break;
				case SORT_TYPE.MESSAGE:
					if( (int)ht["news_type"] == 3 || (int)ht["news_type"] == 4 || (int)ht["news_type"] == 5 ) {
						BackInfo.Add( ht );
					}
					break;
				case SORT_TYPE.ACHIEVEMENT:
					if( (int)ht["news_type"] == 6 ) {
						BackInfo.Add( ht );
					}
					break;
			}
		}
		
		return BackInfo;
	}
	
	/// <summary>
	/// The hashtable here is the friend data from TapMenuButton, which is null for every type but
	/// 0, and only case 0 reads it. eventType picks the OK label text and the title ID comes from
	/// news_type; a type outside 0 to 6 keeps the previous eventType.
	/// </summary>
	private void ButtonUpdate( Hashtable ht, int Type ) {
		switch( Type ) {
			case 0:
				int friend_cd = (int)ht["friend_cd"];
				
				if( GoeUserStatusManager.Instance.GetFriendData( friend_cd.ToString() ) == null ) {
					eventType = EVENT_TYPE.ADD_FRIEND;
				}
				else {
					eventType = EVENT_TYPE.OK;
				}
				break;
			case 1:
			case 3:
				eventType = EVENT_TYPE.RETURN_MES;
				break;
			case 2:
			case 4:
			case 5:
			case 6:
				eventType = EVENT_TYPE.OK;
				break;
		}
		
		int TextID = 0;
		switch( eventType ) {
			case EVENT_TYPE.ADD_FRIEND:
				TextID = 2004004;
				break;
			case EVENT_TYPE.RETURN_MES:
				TextID = 2004005;
				break;
			case EVENT_TYPE.OK:
				TextID = 2004002;
				break;
		}
		OKLabel.text = GoeDataTableManager.Instance.GetText(TextID);
		
		switch( Type ) {
			case 0:
				TextID = 2004006;
				break;
			case 1:
				TextID = 2004007;
				break;
			case 2:
				TextID = 2004007;
				break;
			case 3:
				TextID = 2004008;
				break;
			case 4:
				TextID = 2004008;
				break;
			case 5:
				TextID = 2004008;
				break;
			case 6:
				TextID = 2004009;
				break;
		}
		ViewBackButton.SetTitleLabel(TextID);
		// Remembered so EraseReturnMessage can restore this title after the reply panel closes.
		OldTitleID = TextID;
	}
	
	void UpdateCommon( PREFAB_TYPE _type, Hashtable ht ) {
		string day = (string)ht["news_time"];
		// Keeps the first 16 characters and replaces each '-' with '/'; Substring throws
		// ArgumentOutOfRangeException if news_time is shorter.
		day = day.Substring(0, 16);
		day = day.Replace( "-", "/" );
		TimeLabel.text = day;
		
		string st = GoeDataTableManager.Instance.GetText((int)ht["news_title"]);
		// For friend entries whose friend_cd has no friend data, one literal substring of the
		// title is swapped for another.
		if( (int)ht["news_type"] == 0 ) {
			Hashtable frined = (Hashtable)ht["news_friend"];
			if( GoeUserStatusManager.Instance.GetFriendData( ((int)frined["friend_cd"]).ToString() ) == null ) {
				st = st.Replace("2aff00","ff9075");
			}
		}
		
		// %s becomes a fixed table text for news_type 2 and 4 and news_name otherwise; %n is
		// removed.
		if( st.IndexOf( "%s" ) != -1 ) {
			int _info = (int)ht["news_type"];
			if( _info == 2 || _info == 4 ) {
				st = st.Replace("%s",GoeDataTableManager.Instance.GetText(300000012));
			}
			else {
				st = st.Replace("%s",(string)ht["news_name"]);
			}
		}
		if( st.IndexOf( "%n" ) != -1 ) {
			st = st.Replace("%n","");
		}
		
		NameLabel.text = st;
		
		Icon.spriteName = IconName[IconType[(int)ht["news_type"]]];
	}

	/// <summary>
	/// Destroys every current menu and empties ListObject, then rebuilds the chosen tab in
	/// WaitCreateList after a fixed update.
	/// </summary>
	public void TapTabButton( SORT_TYPE _type ) {
		if( !FinNetWork ) return;
		SortType = _type;
		
		for( int i = 0; i < ListObject.Count; i++ ) {
			if( ListObject[ i ] != null ){
				DestroyObject( (GameObject)ListObject[ i ] );
			}
		}
		ListObject.Clear();
		
		StartCoroutine( WaitCreateList(_type ) );
	}
	
	IEnumerator WaitCreateList(SORT_TYPE _type) {
		yield return new WaitForFixedUpdate();
		
		ArrayList InfoList = GoeDynamicStatusManager.Instance.InfoList;
		InfoList = SortList( InfoList, _type );
		TabBase[GUIType].SetSelectTab( _type );
		
		CreateInfoList( InfoList );
	}
	
	/// <summary>
	/// Records NewsID and InfoType for the later buttons, spawns the detail prefab chosen by
	/// DetaileType and fills it by type; FriendData is kept only for MESSAGE and GIFT, where
	/// ReturnMessage reads it.
	/// </summary>
	public void TapMenuButton( Hashtable _ht ) {
		int _info  = DetaileType[(int)_ht["news_type"]];
		int _newsID = (int)_ht["news_id"];
		InfoType = _info;
		Hashtable friend = null;

		NewsID = _newsID;

		GameObject PopUpDetailesObj = GameObject.Instantiate( PopUpDetaile[_info] );
		if( PopUpDetailesObj != null ) {
			PopUpDetailesObj.transform.parent = PopUpBase.transform;
			PopUpDetailesObj.transform.localPosition = new Vector3(0, -40, 0);
			PopUpDetailesObj.transform.localScale = Vector3.one;
			switch( (PREFAB_TYPE)_info ) {
				case PREFAB_TYPE.FRIEND:
					GoeInfoPopUpFriend InfoPopUpFriend = PopUpDetailesObj.GetComponent<GoeInfoPopUpFriend>();
					InfoPopUpFriend.SetData( _ht, this );
					
					friend = (Hashtable)_ht["news_friend"];
					break;
				case PREFAB_TYPE.MESSAGE:
					GoeInfoPopUpMessage InfoPopUpMessage = PopUpDetailesObj.GetComponent<GoeInfoPopUpMessage>();
					InfoPopUpMessage.SetMessage((string)_ht["news_message"]);
					
					FriendData = (Hashtable)_ht["news_friend"];
					
					break;
				case PREFAB_TYPE.GIFT:
					GoeInfoPopUpGift InfoPopUpGift = PopUpDetailesObj.GetComponent<GoeInfoPopUpGift>();
					
					InfoPopUpGift.SetGift ((int)_ht["news_item"], (string)_ht["news_name"], (int)_ht["news_type"]);
					
					FriendData = (Hashtable)_ht["news_friend"];
					break;
				case PREFAB_TYPE.ACHIEVEMENT:
					GoeInfoPopUpAchivement InfoPopUpAchivement = PopUpDetailesObj.GetComponent<GoeInfoPopUpAchivement>();
					
					int questData_id = (int)_ht["news_item"];
					
					// The achievement message is built from news_text with three parameters:
					// news_name, the quest's achievement text with newlines removed and its
					// get-name text.
					GoeTableData _QuestTable = GoeDataTableManager.Instance.GetTableData("mst_quests");
					ArrayList param = new ArrayList();
					param.Add( (string)_ht["news_name"] );
					param.Add( GoeDataTableManager.Instance.GetText( _QuestTable.GetIntFromId( questData_id, "mAchievementText" ) ).Replace( "\n", "" ) );
					param.Add( GoeDataTableManager.Instance.GetText( _QuestTable.GetIntFromId( questData_id, "mGetNameTxtID" ) ) );
					
					GoeOptionSettings.Instance.SetFontAll( InfoPopUpAchivement.Message, (int)_ht["news_text"], param );
					
					InfoPopUpAchivement.QuestText.text = GoeDataTableManager.Instance.GetText( _QuestTable.GetIntFromId( questData_id, "mQuestInfoTxtID" ) );
					InfoPopUpAchivement.QuestIcon.spriteName = _QuestTable.GetStringFromId( questData_id, "mIconImageID" );
					break;
			}
			
			// ButtonUpdate must run before UpdateCommon and the tweens so eventType and OldTitleID
			// match this entry when the OK button is pressed.
			ButtonUpdate( friend, (int)_ht["news_type"] );
			UpdateCommon( (PREFAB_TYPE)_info, _ht );
			
			tPosition.Play( true );
			BackTween.Play( true );
			DrawMask = true;
			GoeMaskManager.Instance.OpenMask( ma, 0.2f, 0.75f );
			
			// Marking read and recounting refreshes the badges at once; the list menus themselves
			// are not rebuilt here.
			GoeUserStatusManager.Instance.SetReadInfoID( _newsID );
			ArrayList InfoList = GoeDynamicStatusManager.Instance.InfoList;
			CheckNewInfo( InfoList );
			
			TabBase[GUIType].SetNewInfo( NewInfoNum[0], NewInfoNum[1], NewInfoNum[2], NewInfoNum[3], NewInfoNum[4] );
			
			PopUpDetailes = PopUpDetailesObj;
		}
	}
	
	/// <summary>
	/// The status view calls EraseFriendStatus on this transform when it closes; keeping it in
	/// FriendStatus lets ChangeScreenRotation forward rotations to it.
	/// </summary>
	public void DrawFriendStatus( int cd ) {
		FriendStatus = GameObject.Instantiate( FriendStatusPrefab );
		if( FriendStatus != null ) {
			FriendStatus.transform.parent = transform;
			FriendStatus.transform.localScale = Vector3.one;
			GoeFrinedStatus FriendStatusScr = FriendStatus.GetComponent<GoeFrinedStatus>();
			FriendStatusScr.StartDrawFriendStatus( cd, transform, "EraseFriendStatus", new Vector3(0f, 0f, -500f ));
		}
	}
	
	void EraseFriendStatus() {
		DestroyObject(FriendStatus);
		FriendStatus = null;
	}

	/// <summary>
	/// On success GetHelperList is set and an OK dialog opens, whose callback closes the detail and
	/// rebuilds the current tab; any other code does nothing.
	/// </summary>
	void FinApprovalFriendRequest ( GalreBex.ErrorCode eCode ) {
		if( eCode == GalreBex.ErrorCode.s_OK ) {
			GoeDynamicStatusManager.Instance.GetHelperList = true;
			
			CallBack.CallBack Back = new CallBack.CallBack( OKCallBack );
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, Back, 20000003);
		}
	}

	void OKCallBack ( NorvaLix.CallBackType Type ) {
		GoePopUpManager.Instance.RemoveDialog();
		TapViewBackButton();
		
		TapTabButton(SortType);
	}

	public void AddFriend() {
		CallBack.NetWorkCallBack back = new CallBack.NetWorkCallBack( FinApprovalFriendRequest );
		GalreBexVariable.Instance.ApprovalFriendRequest( NewsID, back );
	}

	/// <summary>
	/// Opens the second mask, shows the reply title and sets ReturnMessageFlg so the next back
	/// closes the reply panel instead of the detail; name and code come from FriendData stored in
	/// TapMenuButton.
	/// </summary>
	public void ReturnMessage() {
		if( WaitTapBackKey ) return;
		
		GoeMaskManager.Instance.OpenMask( ma2, 0.2f, 0.75f );
		
		ViewBackButton.StartChangeEffect(2004005);
		ReturnMessageFlg = true;
		
		string name = (string)FriendData["user_name"];
		int Cd = (int)FriendData["friend_cd"];
		
		ReturnMessageScr.SetSendMessage( name, Cd );
		
		MessageTween.Play( true );
		
		StartWaitTapBackKeyFunc();
	}
	
	public void EraseReturnMessage() {
		if( WaitTapBackKey ) return;
		
		ViewBackButton.StartChangeEffect(OldTitleID);
		ReturnMessageFlg = false;
		
		MessageTween.Play( false );
		GoeMaskManager.Instance.CloseMask( ma2, 0.2f );
		
		StartWaitTapBackKeyFunc();
	}
	
	/// <summary>
	/// Once marked deleted the entry is dropped by SortList, so the rebuild after closing no longer
	/// shows it.
	/// </summary>
	void DeleateAchivement() {
		GoeUserStatusManager.Instance.SetDeleateInfoID( NewsID );
		TapViewBackButton();
		TapTabButton(SortType);
	}
	
	public void TapCancelButton() {
		CallBack.CallBack back = new CallBack.CallBack( CheckDeleateCallBack );
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, back, 20000050);
	}
	
	/// <summary>
	/// Only YES deletes; any other answer just removes the dialog and leaves the detail open.
	/// </summary>
	void CheckDeleateCallBack( NorvaLix.CallBackType Type ) {
		GoePopUpManager.Instance.RemoveDialog();
		
		if( Type == NorvaLix.CallBackType.YES ) {
			GoeUserStatusManager.Instance.SetDeleateInfoID( NewsID );
			TapViewBackButton();
			TapTabButton(SortType);
		}
	}
	
	/// <summary>
	/// Dispatches on the eventType chosen in ButtonUpdate when the detail was opened.
	/// </summary>
	public void TapOkButton() {
		switch( eventType ) {
			case EVENT_TYPE.ADD_FRIEND:
				AddFriend();
				break;
			case EVENT_TYPE.RETURN_MES:
				ReturnMessage();
				break;
			case EVENT_TYPE.OK:
				TapViewBackButton();
				break;
		}
	}

	/// <summary>
	/// Closes one level per call: the reply panel first if open, otherwise the detail popup; a gift
	/// popup recycles its item icon before being destroyed.
	/// </summary>
	public void TapViewBackButton() {
		if( ReturnMessageFlg ) {
			EraseReturnMessage();
		} else {
			tPosition.Play( false );
			BackTween.Play( false );
			DrawMask = false;
			GoeMaskManager.Instance.CloseMask( ma, 0.2f );
			if( InfoType == (int)PREFAB_TYPE.GIFT ) {
				GoeInfoPopUpGift gift = PopUpDetailes.GetComponent<GoeInfoPopUpGift>();
				gift.RecycleItemIcon();
			}
			if( PopUpDetailes != null ) {
				DestroyObject( PopUpDetailes );
			}
			
			StartWaitTapBackKeyFunc();
		}
	}

	/// <summary>
	/// Sets SceneMove so inputBackButtonEvent ignores further input, then waits for the fade to
	/// black before removing the scene.
	/// </summary>
	public void TapBackButton() {
		if( !FinNetWork ) return;
		if( ItemGetEndPerform ) {
			return;
		}

		SceneMove = true;
		StartCoroutine(ChangeScene());
	}
	
	/// <summary>
	/// Marks every unread ID of the built list read, recounts badges and rebuilds; on the NEW tab
	/// this leaves the list empty, so NewNewsIDList is empty and All Read is hidden.
	/// </summary>
	public void TapAllReadButton() {
		if( !FinNetWork ) return;
		if( NewNewsIDList == null || NewNewsIDList.Count <= 0 ) return;
		
		for( int i = 0; i < NewNewsIDList.Count; i++ ) {
			int _newsID = (int)NewNewsIDList[i];
			
			GoeUserStatusManager.Instance.SetReadInfoID( _newsID );
		}
		
		ArrayList InfoList = GoeDynamicStatusManager.Instance.InfoList;
		CheckNewInfo( InfoList );
		
		TapTabButton(SortType);
	}
	
	void SetAllReadButton( bool _state ) {
		AllReadButtonPanel.enabled = _state;
		AllReadButton.enabled = _state;
	}
	
	IEnumerator ChangeScene () {
		yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut( GoeDynamicStatusManager.Instance.FadeTime ) );
		GoeSceneManager.Instance.RemoveScene();
	}

	/// <summary>
	/// Ignored while debouncing, while a popup is drawn, after leaving has begun or during the item
	/// effect; otherwise closes the detail if its mask is drawn, else leaves the scene.
	/// </summary>
	void inputBackButtonEvent() {
		if( WaitTapBackKey ) return;
		if( GoePopUpManager.Instance.CheckDrawPopUp() ) return;
		
		if( SceneMove ) return;
		if( ItemGetEndPerform ) return;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006");
		if( DrawMask ) {
			TapViewBackButton();
		}
		else {
			TapBackButton();
		}
		StartWaitTapBackKeyFunc();
	}
	
	/// <summary>
	/// Stopping by name cancels a running timer so the 0.31 s window restarts from this call;
	/// StopCoroutine(string) only finds coroutines started with the string overload, which is why
	/// StartCoroutine uses the name too.
	/// </summary>
	void StartWaitTapBackKeyFunc() {
		WaitTapBackKey = true;
		StopCoroutine("WaitTapBackKeyFunc");
		StartCoroutine( "WaitTapBackKeyFunc" );
	}
	
	public IEnumerator WaitTapBackKeyFunc() {
		yield return new WaitForSeconds(0.31f);
		WaitTapBackKey = false;
	}
}
