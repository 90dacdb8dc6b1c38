/*
 * Shows the detail window for one achievement: its reward list from the "mst_achievements" row, a
 * progress text and bar, and the remaining time, sliding in with two tweens. Init builds the
 * rewards first. It then either asks the network for the achievement's count, with OnResponseOK
 * continuing on success, or updates the progress at once. Both paths finish in TweenStart.
 * WaitMovePanel blocks the back button until TweenPositionEnd clears it. After a successful
 * response, Update counts frame time and calls ClearCash after 300 seconds.
 */
using UnityEngine;
using System;


public class GoeAchievementDetailWindow : GoeAchivementStateController
{
	#region 定数
	private const string PREFIX_ID	= "item_id_";
	private const string PREFIX_NUM	= "item_num_";
	
	/// <summary>
	/// Number of item_id_N / item_num_N column pairs read from the table row.
	/// </summary>
	private const int ITEM_MAX		= 13;	// 報酬項目数	
	
	private const int ID_TITLE			= 2018022;
	private const int ID_REWARD_BASE	= 2018023;
	#endregion 定数
	#region 変数
	/// <summary>
	/// A zero ID marks an empty slot; CreateList skips such slots.
	/// </summary>
	private int[] itemIDArray;
	private int[] itemNumArray;
	
	private string QuestID;
	
	/// <summary>
	/// Set by a successful network response; while it is true, Update accumulates CheckClearCount
	/// and clears the cache at 300 seconds.
	/// </summary>
	private bool CheckClearCash;
	private float CheckClearCount;
	/// <summary>
	/// Set to true in both branches of Init and cleared only by TweenPositionEnd; TapBackButton
	/// returns early while it is true.
	/// </summary>
	private bool WaitMovePanel;
	#endregion 変数
	#region インスペクター設定
	public GameObject		objMask;
	public GameObject		objBackButton;
	
	public TweenPosition	mainTween;
	public TweenPosition	BackTween;
	
	public GoeAchievementListContents myContents;
	
	[SerializeField]
	private GameObject		contentsPrefab;
	[SerializeField]
	private UIDraggablePanel		listRoot;
	[SerializeField]
	private UIGrid			listGrid;
	[SerializeField]
	private float listHeight			= 130.0f;
	
	private GameObject[] objListArray;
	
	[SerializeField]
	private UILabel			labelRewardBase;
	
	/// <summary>
	/// Restored by ResetListPos each time the list is rebuilt or the window is disabled.
	/// </summary>
	private Vector3 defaultListPos = new Vector3(0.0f, -174.0f,0.0f);
	private Vector3 defaultGridPos = new Vector3(0.0f,55.0f ,0.0f);
	private Vector4 defaultClipRect = new Vector4(0.0f, 0.0f, 500.0f,216.0f);
	public bool	isEnable = false;
	
	
	public GoeMaskAnimation	ma;
	
	public UIScrollBar ScrollBar;
	
	public UILabel AchivementNum;
	public UILabel TimeLabel;
	public NorvaLixHpAnimation EXPBar;
	#endregion インスペクター設定
	#region オーバライド
	void OnEnable()
    {
        // Subscribing only while the window is enabled, and unsubscribing in OnDisable, keeps
        // repeated enables from stacking duplicate handlers.
        BriterenInputManager.inputBackButtonEvent += TapBackButton;
    }
    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= TapBackButton;
    }
	#endregion オーバライド
	#region 関数
	public void Init(AchievementListContents selectedData)
	{
		// Enable runs before the null check, so the mask and back button appear even when no
		// achievement is passed.
		Enable();
		// バック ボタン
		GoeBackButton backButton = objBackButton.GetComponent<GoeBackButton>();
		backButton.SetTitleLabel(ID_TITLE);
		
		
		// 報酬 
		if (labelRewardBase != null)
		{
			labelRewardBase.text = GoeDataTableManager.Instance.GetText(ID_REWARD_BASE);
		}
		
		// 選択された実績が存在しない場合
		if (selectedData == null)
		{
			return;
		}

		GoeTableData myData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
		
		myContents.SetAchievementData(selectedData);
		
		// Condition type 1 keeps the label set by SetAchievementData; every other type shows the
		// mDetailTxtID text instead.
		if (myContents.myData.conditionType != 1)
		{
			myContents.SetlabelCondition(GoeDataTableManager.Instance.GetText(myData.GetIntFromIndex(myContents.myData.myRecordIndex,"mDetailTxtID")));
		}

		itemIDArray = new int[ITEM_MAX + 1];
		itemNumArray = new int[ITEM_MAX + 1];

		string prefix_id = string.Empty;
		string prefix_num = string.Empty;
		int id = 0;
		int rewardnum = 0;
	
		QuestID = myData.GetStringFromIndex(myContents.myData.myRecordIndex,"mIconImageID");
		
		// Reads item_id_1 through item_id_13 and stops at the first zero, so filled slots are
		// packed from index 0. For example, IDs present only in columns 1 and 2 give rewardnum 2,
		// and a quest reward then goes into index 2.
		for(int i = 0; i < ITEM_MAX; i ++)
		{
			prefix_id = PREFIX_ID + (i + 1).ToString();
			id = myData.GetIntFromIndex(myContents.myData.myRecordIndex, prefix_id);
			
			if(id == 0)
			{
				break;
			}
			
			itemIDArray[i] = myData.GetIntFromIndex(myContents.myData.myRecordIndex, prefix_id);
			
			prefix_num = PREFIX_NUM + (i + 1).ToString();
			itemNumArray[i] = myData.GetIntFromIndex(myContents.myData.myRecordIndex, prefix_num);
			rewardnum ++;
		}
		
		// A quest reward occupies the slot after the last item, using item_list_id with count 0.
		// The arrays hold one slot beyond the 13 item columns, so index 13 is valid for it.
		if ( QuestID != "-" )
		{
			itemIDArray[rewardnum] = myData.GetIntFromIndex(myContents.myData.myRecordIndex,"item_list_id");
			itemNumArray[rewardnum] = 0;
		}
		
		CreateList(itemIDArray,itemNumArray);			
		
		int conditionID = myData.GetIntFromIndex(myContents.myData.myRecordIndex,"condition1");

		// The network is asked only when the category needs the API and no count is saved yet.
		// Otherwise the saved or local data is shown immediately.
		if (CheckNeedAPIAchievementCategory(conditionID) && !CheckSavedNumberOfAchievement(myContents.myData.ID))
		{
			WaitMovePanel = true;
			
			CallBack.NetWorkCallBack responseOK = new CallBack.NetWorkCallBack(OnResponseOK);
			
			// The window continues in OnResponseOK. On any code other than s_OK, the progress,
			// time and slide-in are all skipped.
			GalreBexVariable.Instance.GetNumberOfAchievement(myContents.myData.ID,responseOK);
		}
		else
		{
			WaitMovePanel = true;
			
			UpdateAchivementNum(myData);
			
			// Passing true makes UpdateReminingTime use the saved end date instead of the table's
			// mClient_end_date.
			if (CheckNeedAPIAchievementCategory(conditionID))
			{
				UpdateReminingTime(myData,true);
			}
			else
			{
				UpdateReminingTime(myData,false);
			}

			TweenStart();
		}		
	}
	private void OnResponseOK(GalreBex.ErrorCode eCode)
	{
		// After a successful response, the values are saved before the display reads them.
		// CheckClearCash starts the 300-second cache timer.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			// true:キャッシュを叩いてくれる。false：実績の件数(APIからの)を再アサイン。

			CheckClearCash = true;
			
			// ネットワークから返ってきた動的パラメータを保存
			SavedNumberOfAchievement(myContents.myData.ID);
			
			SavedAchievementEndDate(myContents.myData.ID);
			
			GoeTableData myData = GoeDataTableManager.Instance.GetTableData("mst_achievements");
			
			UpdateAchivementNum(myData);

			UpdateReminingTime(myData,true);
					
			TweenStart();
		}
	}
	#region UI更新
	private void UpdateAchivementNum(GoeTableData tdata)
	{
		// The bar width is set to 400 before the fraction, so SetHp is applied to that width.
		EXPBar.SetHpWidth(400, false);
		
		string resultNum = string.Empty;
		float per = 0.0f;
		
		// The inherited state check fills both the text and the fraction from this row.
		AchivementStateCHeck(out resultNum,out per,tdata,myContents.myData.myRecordIndex);
		
		AchivementNum.text = resultNum;
		
		EXPBar.SetHp(per, NorvaLixHpAnimation.AnimeType.None);
	}
	private void UpdateReminingTime(GoeTableData tdata,bool gs)
	{
		int timeType = tdata.GetIntFromIndex(myContents.myData.myRecordIndex, "mDisplayTime");
		
		// An mDisplayTime of 0 shows a fixed text and skips the time calculation entirely.
		if (timeType == 0)
		{
			TimeLabel.text = GoeDataTableManager.Instance.GetText(4000052);
			return;
		}
		
		long overTime = 0;
		
		// Both the current time and the end time are turned into whole seconds from the same fixed
		// tick offset, at 10,000,000 ticks per second, so only their difference matters.
		DateTime dt = GoeGenericFunction.Instance.GetOffsetNowClientTime();

		// 現在時刻(UTC)をゼロ時0分0秒からの秒数に変換
		long curTime = (dt.Ticks - 621355968000000000) / 10000000;
		
		long remain_Time = 0;
		if (gs == false)
		{
			string end_time = tdata.GetStringFromIndex(myContents.myData.myRecordIndex, "mClient_end_date");			
			// DateTime.Parse throws FormatException if mClient_end_date is not a readable date.
			DateTime rt2 = System.DateTime.Parse (end_time);		
			
			// 終了時間(UTC)ゼロ時0分0秒からの秒数に変換
			remain_Time = (rt2.Ticks - 621355968000000000) / 10000000;	
		}
		else
		{
			string time = GetSavedAchievementEndDate(myContents.myData.ID);
			
			// With no saved end date, the remaining time equals the current time, so overTime
			// becomes 0 and "-" is shown.
			if (time != string.Empty)
			{
				int year,month,day,hour,minute,second;

				GoeGenericFunction.Instance.GetFreeWordNotificationYMD(time,out year,out month,out day,out hour,out minute,out second);
				
				DateTime rt = new System.DateTime(year,month,day,hour,minute,second);	
				
				remain_Time = (rt.Ticks - 621355968000000000) / 10000000;
			}
			else
			{
				remain_Time = curTime;
			}
		}
		
		// 終了時間(UTC) - 現在時刻(UTC)
		overTime = remain_Time - curTime;
		
		//タイム更新
		string resultTime = GoeDataTableManager.Instance.GetText(2002082);
		// Only the largest unit is shown, rounded down by integer division: 90000 seconds gives 1
		// day, 7200 gives 2 hours, and 59 gives 0 minutes.
		if ( overTime <= 0 )
		{
			//あと"-"
			resultTime = "-";
		}
		else if ( overTime >= 86400 )
		{
			//あと"[ff3333]0[-]日"
			long dayNum = overTime / 86400;
			resultTime = resultTime + "[ff3333]" + dayNum.ToString() + "[-]";
			resultTime += GoeDataTableManager.Instance.GetText(GoeGenericFunction.DayTextID);
		}
		else if ( overTime >= 3600 )
		{
			//あと"[ff3333]0[-]時間"
			long hourNum = overTime / 3600;
			resultTime = resultTime + "[ff3333]" + hourNum.ToString() + "[-]";
			resultTime += GoeDataTableManager.Instance.GetText(GoeGenericFunction.HourTextID);
		}
		else 
		{
			//あと"[ff3333]0[-]分"
			long minuteNum = overTime / 60;
			resultTime = resultTime + "[ff3333]" + minuteNum.ToString() + "[-]";
			resultTime += GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);
		}
		TimeLabel.text = resultTime;
	}
	#endregion
	private void CreateList(int[] idArray,int[] numArray)
	{
		if(idArray==null 
			|| itemNumArray==null)
		{
			return;
		}
		// Allocated once, sized to the first array (14); its rows are reused on every later Init.
		if(objListArray==null)
		{
			objListArray=new GameObject[idArray.Length];
		}
		int rewardNum=0;
		for(int i=0;i<idArray.Length;++i)
		{
			// Each nonzero ID fills the row with the same index, creating that row from the prefab
			// the first time.
			if(idArray[i]!=0)
			{
				GameObject listObj=objListArray[i];
				
				if(listObj==null)
				{
					listObj=Instantiate(contentsPrefab,Vector3.zero,Quaternion.identity) as GameObject;
					listObj.transform.parent=listGrid.transform;
					listObj.transform.localPosition=new Vector3(0,0,0);
					listObj.transform.localScale=Vector3.one;
					objListArray[i]=listObj;
				}
				else
				{
					listObj.SetActive(true);
				}
				GoeAchievementDetailContents cont=listObj.GetComponent<GoeAchievementDetailContents>();
				if(cont!=null)
				{
					// Only the quest reward's row, the one with count 0, shows the quest.
					cont.Init(idArray[i],numArray[i],numArray[i]==0 ? QuestID : "-");
				}
				rewardNum++;
			}
		}
		// Because IDs are packed from index 0, rows from rewardNum onward belong to an earlier,
		// longer reward list and are hidden.
		if(rewardNum<objListArray.Length)
		{
			for(int i=rewardNum;i<objListArray.Length;++i)
			{
				if(objListArray[i]!=null)
				{
					objListArray[i].SetActive(false);
				}
			}
		}
		// The panel's movement state is refreshed and the grid laid out before the positions are
		// reset to their defaults.
		listRoot.UpdateShouldMove();
		listGrid.Reposition();
		ResetListPos();
		// Three or more rows enable dragging and show the scroll bar; with fewer rows the list is
		// fixed and the bar is invisible.
		if(rewardNum >= 3)
		{
			listRoot.enabled=true;
		}
		else
		{
			listRoot.enabled=false;
		}
		
		if (rewardNum >= 3)
		{
		 	ScrollBar.alpha = 1.0f; 
		}
		else
		{
			ScrollBar.alpha = 0.0f; 
		}
		
		
	}
	/// <summary>
	/// リストのポジションを初期化.
	/// </summary>
	private void ResetListPos()
	{
		// The SpringPanel is disabled so it does not move the panel away from the reset position.
		SpringPanel sp = listRoot.GetComponent<SpringPanel>();
		if( sp != null)
		{
			sp.enabled = false;
		}
		listRoot.transform.localPosition=defaultListPos;
		UIPanel panel=listRoot.GetComponent<UIPanel>();
		if(panel!=null)
		{
			panel.clipRange=defaultClipRect;
		}
		listGrid.transform.localPosition=defaultGridPos;	
	}
	/// <summary>
	/// T=開く; F=閉める
	/// </summary>
	/// <param name='_state'>
	/// _state.
	/// </param>
	private void UpdateMask(bool _state)
	{
		if(_state)
		{
			GoeMaskManager.Instance.OpenMask(ma,0.2f,0.75f);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(ma,0.2f);
		}
	}
	/// <summary>
	/// Tween Start
	/// </summary>
	private void TweenStart()
	{
		// Clearing onFinished keeps the Disable handler from a previous close from running when
		// this opening tween ends.
		mainTween.Play (true);
		mainTween.onFinished = null;
		
		BackTween.Play (true);
	}
	private void TweenPositionEnd()
	{
		WaitMovePanel = false;
	}
	/// <summary>
	/// Enable
	/// </summary>
	public void Enable()
	{
		isEnable = true;
		UpdateMask(true);
		objBackButton.SetActive(true);
	}
	public void Disable()
	{
		isEnable=false;
		UpdateMask(false);
		objBackButton.SetActive(false);

		ResetListPos();
	}

	public void TapBackButton()
	{
		if(!isEnable)
		{
			return;
		}
		// Closing is ignored while the window is disabled, while a popup is shown, or while
		// WaitMovePanel is set.
		if(GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}
		
		if (WaitMovePanel)
		{
			return;
		}
		
		mainTween.Play (false);
		// Disable runs only after the reverse tween finishes, so the mask closes once the panel
		// has slid out.
		mainTween.onFinished = (UITweener tween) => { Disable(); };
		
		BackTween.Play (false);

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
	}
	
	
	void Update()
	{
		
		if (CheckClearCash == false)
		{
			return;
		}
		
		CheckClearCount += Time.deltaTime;
		
		// 300 seconds of accumulated frame time; the counter and flag are reset before the cache
		// is cleared.
		if (CheckClearCount >= 300.0f)
		{
			CheckClearCash = false;
			
			CheckClearCount = 0.0f;
			
			ClearCash();
		}
	}
	
	public GameObject GetlistRoot()
	{
		return listRoot.gameObject;
	}
	
	public void AllCashClear()
	{
		ClearCash();
	}
	#endregion 関数
}
