/*
 * Builds one entry of a stage selection list: it fills in the job or stage icon, sort key, stage
 * name, remaining-time label and event-buff icons from the static stage table and the matching
 * dynamic event record, and then handles taps on the entry. UpdateStageListButton is the entry
 * point. It subscribes TimerUpdateEvent to a static manager event, and on each tick that handler
 * redraws the time label from the StartTime and StartLimit values captured in SetTimeLimit. A tap
 * closes the list and shows an OK dialog when attacks or play time are used up; otherwise it waits
 * 0.3 s and hands the stage to the battle controller according to stage kind. Buff icons come from
 * a pool and are only released by RecycleEventBuffIcon, because UpdateStageListButton appends to
 * the icon lists without clearing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeStageSelectListButton : MonoBehaviour
{
	public NorvaLixRouletteIcon Icon;				//ディスプレイに表示するJOBが入る

	public UILabel StageName;						//ディスプレイに表示するイベント名

	public UILabel LimitTime;						//ディスプレイに表示する制限時間

	public UIDragPanelContents DragPanelContents;	//ディスプレイ

	public UISprite PriIcon;

	public UISprite BG;

	public UISprite LimitBG;

	public UIPanel Panel;

	public UISprite MVPBossIcon;					//MVPイベント用アイコンプレハブ

	public UISprite CasinoIcon;						//カジノ用アイコンプレハブ

	public UILabel CasinoCampainLabel;

	public GameObject EventBuffIconRoot;			//イベントバフアイコンのルート

	public int JobID;								//JOBID

	public int SortID;								//sortID

	public int StageID;								//ステージＩＤ

	/// <summary>
	/// Whole seconds since the Unix epoch (client time with offset), taken when SetTimeLimit runs.
	/// </summary>
	private int StartTime;							//制限時間表示処理を開始した時間

	/// <summary>
	/// Remaining minutes after ReduceFromRemainingTime has already subtracted the world-map elapsed
	/// time; TimerUpdateEvent counts down from this value.
	/// </summary>
	private int StartLimit;							//開始時のRemainingTime

	private int MaxTime;							//イベントの制限時間

	/// <summary>
	/// Only the value 1 changes behaviour: it lets play-time-limited stages fall through to
	/// elapsed-time counting in ReduceFromRemainingTime and TimerUpdateEvent.
	/// </summary>
	private int SecondTime;							//準備時間

	private bool isGuerrilla;						//限定ステージの時true

	private bool isCasino;							//カジノステージの時はtrue

	private bool isPlayTimeLimit;					//期間限定プレイ中はtrue

	private bool OffHours;           //時間外プレイフラグ

	private bool isUpdate;							//タイマー処理をするか否か

	/// <summary>
	/// Clamped to 0 or more by SetText; TapStageButton reads it to block exhausted play-time
	/// stages.
	/// </summary>
	private int NowRemainingTime;					//更新処理を制御しているスクリプトから参照される値

	private string EndTime = string.Empty;			//イベント終了時刻

	private int xInterval = 100;					//配置間隔

	/// <summary>
	/// Icon i is placed at x = -140 + 100 * i, so the third icon (i = 2) sits at x = 60.
	/// </summary>
	private Vector3 StartLeftPos = new Vector3(-140f,-35f,-100f);	//左から配置していくときの開始位置

	private List<GameObject> IconObjectList = new List<GameObject>();	//生成したアイコンのオブジェクトを格納するリスト

	private List<GoeWorldMapEventBuffIcon> IconScriptList = new List<GoeWorldMapEventBuffIcon>();	//生成したアイコンのスクリプトを格納するリスト

	/// <summary>
	/// プレビュー用ステージID
	/// </summary>
	private List<int> NewPreViewStageIDList = new List<int>()
	{
		90023,
		90024,
		90025,
		90026,
		90027,
		90028,
		90029,
		90030,
		90031,
		90032,
		90033,
		90034,
		90035,
		90036
	};

	/// <summary>
	/// Parallel to NewPreViewStageIDList by index: the stage at position k uses the job at position
	/// k.
	/// </summary>
	private List<int> NewPreViewStageJobIDList = new List<int>()
	{
		2,
		3,
		4,
		5,
		6,
		10,
		11,
		12,
		18,
		20,
		21,
		22,
		43,
		16
	};

	public GoeStageSelectList StageSelectList;
	public BoxCollider bCollider;



	private void OnDestroy()
	{
		// The event is static and outlives this object, so the handler must be removed here or
		// ticks would still reach a destroyed component.
		GoeStageSelectManager.TimerUpdateEvent -= TimerUpdateEvent;		//時間更新用のイベントに登録している処理を登録解除
	}

	/// <summary>
	/// 表示状態にする
	/// </summary>
	public void EnabledStageListButton()
	{
		// Re-enables only the shared parts; PriIcon, CasinoIcon, the campaign label and Icon stay
		// as DisabledStageListButton left them until UpdateStageListButton chooses which to show.
		gameObject.SetActive(true);

		Panel.enabled = true;
		bCollider.enabled = true;
		BG.enabled = true;
		LimitBG.enabled = true;
		StageName.enabled = true;
		LimitTime.enabled = true;
	}

	/// <summary>
	/// 非表示状態にする
	/// </summary>
	public void DisabledStageListButton()
	{
		Panel.enabled = false;
		bCollider.enabled = false;
		BG.enabled = false;
		LimitBG.enabled = false;
		StageName.enabled = false;
		LimitTime.enabled = false;
		PriIcon.enabled = false;
		CasinoIcon.enabled = false;
		CasinoCampainLabel.enabled = false;
		Icon.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ステージ選択ボタンの情報を更新する
	/// </summary>
	/// <param name="_stage">ステージID</param>
	public void UpdateStageListButton(int _stage)
	{
		// Stores the ID before refreshing, because the parameterless overload reads StageID for
		// every lookup.
		StageID = _stage;
		UpdateStageListButton();
	}

	/// <summary>
	/// ステージ選択ボタンの情報を更新する
	/// </summary>
	public void UpdateStageListButton()
	{
		// Clears the previous stage's flags; isUpdate stays false, so ticks are ignored until
		// SetTimeLimit runs for a stage that shows a timer.
		isGuerrilla = false;
		isCasino = false;
		isPlayTimeLimit = false;

		isUpdate = false;

		// Removing a handler that is not subscribed does nothing, so remove-then-add leaves
		// exactly one subscription however often this runs.
		GoeStageSelectManager.TimerUpdateEvent -= TimerUpdateEvent;		//二重登録を防ぐ
		GoeStageSelectManager.TimerUpdateEvent += TimerUpdateEvent;		//更新処理を登録

		GoeTableData StageData = GoeDataTableManager.Instance.GetTableData("stagedatas");

		// Casino stages skip the stage-table check. For other IDs without a table row nothing is
		// updated, and the fields keep their previous values.
		if(StageData.ContainsId(StageID) == true || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CASINO)	//ID順繰りで次が玄門０２イベントだった時とか限定レリック有り判定をさけるため
		{
			Hashtable DynamicEventData = null;

			if(StageSelectList.GetStageType() != GoeStageSelectList.STAGE_TYPE.CASINO)
			{
				//動的情報からStageIDと同じイベントデータを取得
				ArrayList StageEventData = GoeDynamicStatusManager.Instance.StageEventData;
				// The first record whose stage_id matches is used. For casino lists, or when no
				// record matches, DynamicEventData stays null.
				foreach (Hashtable item in StageEventData)
				{
					int StageIDEvent = (int)item["stage_id"];

					if(StageIDEvent == StageID)
					{
						DynamicEventData = item;
						break;
					}
				}
			}

			if ( (StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.PREVIEW) && 
				 ( (StageID >= StageSelectList.sManager.PreViewStageDefaultIDMini) && (StageID <= StageSelectList.sManager.PreViewStageDefaultIDMax) ) )
			{	//２１次プレビュー対応

				// Example: 90025 is at index 2, so JobID = 4 + 600 = 604. An ID in the preview
				// range but not in the list maps directly, for example 90040 gives 90040 - 90000 +
				// 600 = 640.
				int index = NewPreViewStageIDList.IndexOf(StageID);

				if (index == -1)
				{
					JobID = StageID - 90000 + 600;
				}
				else
				{
					JobID = NewPreViewStageJobIDList[index] + 600;
				}

			}
			else if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.MVPBOSS || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CASINO || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CHALLENGE || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.GROUP)
			{//ＭＶＰイベントの時とカジノ時はJOBIDを0にする
				JobID = 0;
			}
			else{
				// Normal stages take their required job from the stage table's need_npc_id column;
				// 0 or less means no job requirement.
				JobID = StageData.GetIntFromId(StageID,"need_npc_id");
			}

			//SortIDの設定
			if(JobID > 0)		//必要ＪＯＢがないステージは０
			{
				GoeTableData ItemData = GoeDataTableManager.Instance.GetTableData("itemdatas");

				if(ItemData.ContainsId(JobID))
				{
					// Jobs in the trans category keep their raw sort value, and others get 1000
					// added so they sort after them. For example, sort 15 becomes 1015. If
					// itemdatas has no row for the job, SortID keeps its old value.
					if(GoeGenericFunction.Instance.CheckTransJobCategory(JobID) == true)
					{
						SortID = ItemData.GetIntFromId(JobID,"sort");

					}else{
						SortID = ItemData.GetIntFromId(JobID,"sort") + 1000;

					}


				}
			}
			else{
				if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CHALLENGE || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.GROUP)	//アサルトステージの時はbattle側で賢いソートをする
				{
					// Challenge and group stages sort by the dynamic record's group_type,
					// defaulting to 0 when the key is absent.
					int group_type = 0;

					//dynamic側からsortを持ってくる
					if(DynamicEventData.ContainsKey("group_type"))
					{
						group_type = (int)DynamicEventData["group_type"];
					}

					SortID = group_type;

				}
				else{
					// Other job-less stages sort by their own ID.
					SortID = StageID;

				}
			}

			if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.MVPBOSS || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CHALLENGE || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.GROUP)
			{
				PriIcon.enabled = false;
				CasinoIcon.enabled = false;
				Icon.gameObject.SetActive(false);

				MVPBossIcon.gameObject.SetActive(true);

				// Event-style stages show only the boss icon, whose sprite is chosen per stage by
				// the icon manager.
				GoeEventStageIconManager.Instance.ApplyIcon(MVPBossIcon,StageID);
			}
			else if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CASINO){

				PriIcon.enabled = false;
				CasinoIcon.enabled = true;
				Icon.gameObject.SetActive(false);
				MVPBossIcon.gameObject.SetActive(false);


				GoeGenericFunction.Instance.SetCasinoIconSPrite(StageID,CasinoIcon);

			}
			else{

				CasinoIcon.enabled = false;
				Icon.gameObject.SetActive(true);
				MVPBossIcon.gameObject.SetActive(false);

				if(JobID > 0)		//職業指定のステージの時
				{
					PriIcon.enabled = false;
					Icon.gameObject.SetActive(true);
					if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.PREVIEW)
					{
						// The second argument is true only for non-preview stages whose job is
						// outside the trans category.
						Icon.SetIconJob(JobID, false);
					}else if(GoeGenericFunction.Instance.CheckTransJobCategory(JobID) == true)
					{
						Icon.SetIconJob(JobID, false);
					}else{
						Icon.SetIconJob(JobID, true);
					}

				}
				else{	//職業指定がないステージの時

					PriIcon.enabled = true;
					Icon.gameObject.SetActive(false);

					// The hundreds digit of the ID picks the sprite. For example, 10612 gives 612,
					// then 6, so the acce sprite; 10512 gives 5, so the hime sprite.
					int ges = StageID % 10000;
					int fizz = ges / 100;

					if(fizz == 6)
					{
						PriIcon.spriteName = "ic_char_acce";
					}else{
						PriIcon.spriteName = "ic_char_hime";
					}
				}
			}
			// Preview and casino entries never show a timer, so SetTimeLimit is not called and
			// isUpdate stays false.
			if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.PREVIEW || StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CASINO)
			{
				LimitBG.enabled = false;
				LimitTime.enabled = false;

			}else{


				int stage_type = (int)DynamicEventData["event_type"];


				// For challenge stages the timer is shown only for play-time-limited events; every
				// other listed type always shows it.
				if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CHALLENGE && stage_type != (int)NorvaLix.EventStageType.PlayTimeLimit)
				{//チャレンジバトルの時、期間限定ステージだけ制限時間表記
					LimitBG.enabled = false;
					LimitTime.enabled = false;
				}else{
					LimitBG.enabled = true;
					LimitTime.enabled = true;
					int time_limit = (int)DynamicEventData["time_limit"];
					// If the record has no event_playtime, 60 is passed as the maximum time.
					// EndTime is not reset here, so without end_time it keeps the previous stage's
					// value.
					int playtime_limit = 60;
					if(DynamicEventData.ContainsKey("end_time"))
					{
						EndTime = (string)DynamicEventData["end_time"];
					}

					if(DynamicEventData.ContainsKey("event_playtime"))
					{
						playtime_limit = (int)DynamicEventData["event_playtime"];
					}
					
					SetTimeLimit(time_limit,stage_type,playtime_limit);
				}
				
			}

			if(StageSelectList.GetStageType() != GoeStageSelectList.STAGE_TYPE.CASINO)
			{
				StageName.text = GoeDataTableManager.Instance.GetText(StageData.GetIntFromId(StageID,"stage_name_id"));

				if(StageID == 11401)
				{
					// Stage 11401 gets a slightly smaller label scale (22 instead of 24).
					StageName.transform.localScale = new Vector3(22,22,1);
				}else{
					StageName.transform.localScale = new Vector3(24,24,1);
				}

			}else{
				StageName.text = GoeGenericFunction.Instance.GetCasinoStageName(StageID);
			}

			if(StageSelectList.GetStageType() == GoeStageSelectList.STAGE_TYPE.CASINO)
			{
				isCasino = true;
			 	int campaign_text_id = 0;
				// The label is shown only when a campaign is running for this casino stage, using
				// the text ID returned through the out parameter.
				if(GoeGenericFunction.Instance.CheckInSessionCasinoCampain(out campaign_text_id,StageID) == false)
				{
					CasinoCampainLabel.enabled = false;
				}else{
					CasinoCampainLabel.enabled = true;
					CasinoCampainLabel.text = GoeDataTableManager.Instance.GetText(campaign_text_id);
				}

			}else{
				CasinoCampainLabel.enabled = false;

			}


			// Until the tutorial is finished, no buff icons are created; the name, icon and timer
			// have already been set above.
			if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0) 
			{
				return;
			}

			//-------------イベントバフ生成-----------------

			//大分類ステージごとのリストにアクセス

			if(GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryListEachStageID.ContainsKey(StageID) == false)
			{
				return;
			}

			List<int> eventBuffList = GoeDynamicStatusManager.Instance.WorldMapEventBuffLargeCategoryListEachStageID[StageID];
			
			if(eventBuffList == null || eventBuffList.Count <= 0)
			{
				return;
			}
			
			// Sorts the list stored in the manager's dictionary in place, so the icons appear left
			// to right in ascending buff ID.
			eventBuffList.Sort();//ListをSortする
			
			//アイコンの生成
			for(int i = 0;i < eventBuffList.Count;i++)
			{
				GameObject eventBuffIcon = GoeWorldMapEventBuffIconPoolManager.Instance.CreateWorldMapEventBuffIcon();

				// A skipped icon still uses up its index, so the icons after it leave a gap where
				// it would have been.
				if(eventBuffIcon == null)
				{
					continue;
				}


			
				GoeWorldMapEventBuffIcon eventBuffIconScript = eventBuffIcon.GetComponent<GoeWorldMapEventBuffIcon>();


				if(eventBuffIconScript == null)
				{
					// An object without the icon script goes straight back to the pool instead of
					// being kept.
					GoeWorldMapEventBuffIconPoolManager.Instance.RecycleWorldMapEventBuffIcon(eventBuffIcon);
					continue;
				}

				eventBuffIcon.transform.parent = EventBuffIconRoot.transform;

				eventBuffIcon.transform.localPosition = CreatePosition(i);
				eventBuffIcon.transform.localScale = Vector3.one;
				
				eventBuffIconScript.SetupIcon(eventBuffList[i],true,null);

				// The icon's collider is turned off so a tap on it reaches this button and is not
				// taken by the icon.
				eventBuffIconScript.bCollider.enabled = false;
				
				IconObjectList.Add(eventBuffIcon);
				IconScriptList.Add(eventBuffIconScript);

			}
			//--------------------------------------

		}

	}

	/// <summary>
	/// 小アイコンの座標を取得する
	/// </summary>
	/// <returns>小アイコンの座標</returns>
	/// <param name="index">Index.</param>
	private Vector3 CreatePosition(int index)
	{
		// Vector3 is a struct, so this copies the value and StartLeftPos itself never moves.
		Vector3 newPos = StartLeftPos;
		
		newPos.x += index * xInterval;
		
		return newPos;
	}

	/// <summary>
	/// イベントバフアイコンをリサイクルキューに戻す
	/// </summary>
	public void RecycleEventBuffIcon()
	{
		for(int i = 0;i < IconObjectList.Count;i++)
		{
			// Hands every icon created by UpdateStageListButton back to the pool. The lists are
			// then cleared so the same objects are not recycled twice.
			GoeWorldMapEventBuffIconPoolManager.Instance.RecycleWorldMapEventBuffIcon(IconObjectList[i]);
		}
		
		IconObjectList.Clear();
		IconScriptList.Clear();
	}

	/// <summary>
	/// 動的データから制限時間を設定する
	/// </summary>
	/// <param name="RemainingTime">残り時間</param>
	/// <param name="type">ステージのタイプ</param>
	/// <param name="maxTime">イベントの制限時間</param>
	void SetTimeLimit(int RemainingTime,int type,int maxTime)
	{
		//表示中ゲリラだったらフラグtrue
		if(type == (int)NorvaLix.EventStageType.Guerrilla)
		{
			isGuerrilla = true;
		}else{
			isGuerrilla = false;
		}

		if(type == (int)NorvaLix.EventStageType.PlayTimeLimit)
		{
			isPlayTimeLimit = true;
		}else{
			isPlayTimeLimit = false;
		}

		if(isPlayTimeLimit)
		{
			// SecondTime is refreshed only when the event record is also play-time-limited;
			// otherwise it keeps its previous value.
			Hashtable StageData = GoeGenericFunction.Instance.GetEventStageData(StageID);
			if(StageData != null)
			{
				int stageType = (int)StageData["event_type"];

				if(stageType == (int)NorvaLix.EventStageType.PlayTimeLimit)
				{
					SecondTime = 0;

					if(StageData.ContainsKey("second_time"))
					{
						SecondTime = (int)StageData["second_time"];
					}
				}

			}

		}

		MaxTime = maxTime;

		isUpdate = true;


		// 621355968000000000 is the .NET tick count at 1970-01-01 and there are 10,000,000 ticks
		// per second, so this gives whole Unix seconds.
		StartTime = (int)((GoeGenericFunction.Instance.GetOffsetNowClientTime().Ticks - 621355968000000000L) / 10000000);

		// StartTime must be set first because ReduceFromRemainingTime uses it. StartLimit then
		// stores the reduced value, so later ticks subtract only the time since StartTime.
		RemainingTime = ReduceFromRemainingTime(RemainingTime);//経過時間を減算

		StartLimit = RemainingTime;

		SetText(RemainingTime,maxTime);	//文字設定

	}
	/// <summary>
	/// 経過時間を減算
	/// </summary>
	/// <param name="RemainingTime">残り時間</param>
	private int ReduceFromRemainingTime(int RemainingTime)
	{
		// Guerrilla values are attack counts rather than minutes, so no elapsed time is taken off.
		if(isGuerrilla)
		{
			return RemainingTime;
		}
		
		if(isPlayTimeLimit)
		{
			int Difference = 0;

			// A successful end-time check replaces the value outright. If it fails, the value is
			// returned unchanged unless SecondTime is 1, in which case the code falls through to
			// the elapsed-time deduction.
			if(GoeGenericFunction.Instance.CheckDifferenceEndTimeAndNowTime(EndTime,MaxTime,out Difference))
			{
				RemainingTime = Difference;
				return RemainingTime;
			}else if(SecondTime != 1)
			{
				return RemainingTime;
			}


		}
		
		int WorldmapStartCountTime = (int)((StageSelectList.sManager.WorldMapInitStartTime.Ticks - 621355968000000000L) / 10000000);//ワールドマップ本ゲーム開始の時間を取得
		
		// Whole minutes since the world map started. For example, a start 600 s before StartTime
		// gives 10, so 120 becomes 110.
		int elapsed = (StartTime - WorldmapStartCountTime) / 60;//経過時間を計算
		
		RemainingTime -= elapsed;//残り時間から減算

		return RemainingTime;
	}

	/// <summary>
	/// LimitTimeLabelに制限時間を表示する
	/// </summary>
	/// <param name="RemainingTime">Remaining time.</param>
	/// <param name="maxTime">Max time.</param>
	void SetText(int RemainingTime,int maxTime)
	{
		if(RemainingTime < 0)
		{	//制限時間が０以下だった時は０を入れておく
			RemainingTime = 0;
		}

		// Stored after clamping, so TapStageButton sees 0 rather than a negative number.
		NowRemainingTime = RemainingTime;

		string Text = GoeDataTableManager.Instance.GetText(2002082)  + " ";//残り時間表記


		LimitTime.color = Color.white;

		if(isGuerrilla)
		{	//ゲリラステージだったら、残りアタック回数
			// Produces "remaining/max" followed by the minute text, for example 3/5, and turns red
			// at 0.
			Text += RemainingTime.ToString();
			Text += "/";
			Text += maxTime.ToString();
			Text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);

			if(RemainingTime <= 0)
			{
				LimitTime.color = Color.red;
			}
		}else if(RemainingTime >= 60 * 24)
		{
			// Integer division truncates: 3000 minutes shows as 2 days, and 90 minutes falls to
			// the next branch and shows as 1 hour.
			int days = RemainingTime / 60 / 24;
			
			Text += days.ToString();
			Text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.DayTextID);
			
		}else if(RemainingTime >= 60)
		{
			int hour = RemainingTime / 60;
			
			Text += hour.ToString();
			Text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.HourTextID);
		}else{
			int min = RemainingTime;	//ここでは端数を切り捨てて良い
			
			Text += min.ToString();
			Text += GoeDataTableManager.Instance.GetText(GoeGenericFunction.MinuteTextID);//分
		}

		LimitTime.text = Text;
	}

	/// <summary>
	/// 制限時間更新用の処理
	/// </summary>
	void TimerUpdateEvent()
	{
		if(!isUpdate)
		{
			return;
		}
		
		if(isGuerrilla)			//ゲリラステージだったら計算しない
		{
			return;
		}
		
		// With SecondTime not 1, play-time stages are redrawn only when the end-time check
		// succeeds; otherwise the label is left as it is.
		if(isPlayTimeLimit && SecondTime != 1)//ＯＮでなかったら時間更新を行う。
		{
			int Difference = 0;
			
			//現在なら
			if(GoeGenericFunction.Instance.CheckDifferenceEndTimeAndNowTime(EndTime,MaxTime,out Difference))
			{
				SetText(Difference,MaxTime);//制限時間に設定する事４時間分とか。
			}
			
			return;
			
		}
		
		int NowTime = (int)((GoeGenericFunction.Instance.GetOffsetNowClientTime().Ticks - 621355968000000000L) / 10000000);//ローカルを参照
		
		// Example: StartLimit 110 and 125 s since StartTime give elapsed 2, so the label shows 108
		// minutes.
		int elapsed = (NowTime - StartTime) / 60;//経過時間

		SetText(StartLimit - elapsed,MaxTime);				//テキスト変更
	}

	/// <summary>
	/// ボタンタップ時の呼び出し
	/// </summary>
	public void TapStageButton()
	{
		//リスト閉じる
		StageSelectList.CloseSelectStageList();
		// Starts the back-button tween and sets NotUpdateModelPos before any dialog can appear, so
		// LVisnotEnough has to restore the list state.
		StageSelectList.sManager.BackButtonTween.Play(false);
		StageSelectList.sManager.NotUpdateModelPos = true;


		if(isGuerrilla)
		{
			// Guerrilla attacks are checked against freshly fetched event data rather than the
			// displayed label.
			Hashtable eventStageData = GoeGenericFunction.Instance.GetEventStageData(StageID);
			if(eventStageData != null)
			{
				int type = (int)eventStageData["event_type"];
				
				if(type == (int)NorvaLix.EventStageType.Guerrilla)
				{
					int timelimit = (int)eventStageData["time_limit"];
					
					if(timelimit <= 0)
					{
						CallBack.CallBack CallBack = new CallBack.CallBack(LVisnotEnough);
						
						GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000080, null);
						return;
					}
				}
			}
		}
		else if(isPlayTimeLimit)
		{
			Hashtable eventStageData = GoeGenericFunction.Instance.GetEventStageData(StageID);
			if(eventStageData != null)
			{
				int type = (int)eventStageData["event_type"];
				
				if(type == (int)NorvaLix.EventStageType.PlayTimeLimit)
				{
					// Play-time stages use the last value drawn by SetText, which is never below
					// 0.
					if(NowRemainingTime <= 0)
					{
						CallBack.CallBack CallBack = new CallBack.CallBack(LVisnotEnough);
						
						GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000135, null);
						return;
					}
				}
			}

		}
		

		//時間を置きましょう
		StartCoroutine(WaitClose());



	}

	/// <summary>
	/// 一定時間待つ
	/// </summary>
	System.Collections.IEnumerator WaitClose()
	{
		// Waits 0.3 s after the list closes before handing control to the battle side.
		yield return new WaitForSeconds(0.3f);
		
		// Guerrilla stages open the limit popup and casino stages go to the casino handler with
		// the integer ID; all others go through the event-stage handler with the ID as a string.
		if(isGuerrilla)
		{
			StageSelectList.sManager.sBattle.DrawLimitStageCheckPopup(StageID.ToString());
		}else if(isCasino)
		{
			StageSelectList.sManager.sBattle.TapCasinoStageListButton(StageID);
		}else{
			StageSelectList.sManager.sBattle.TapEventStageIDButton(StageID.ToString(),true);
		}

		
	}

	/// <summary>
	/// ダイアログを閉じてステージ選択に戻す処理
	/// </summary>
	/// <param name="Type">Type.</param>
	void LVisnotEnough(NorvaLix.CallBackType Type)
	{
		// Used as the OK callback of both exhausted-stage dialogs, and the callback type argument
		// is ignored. It removes the dialog, makes the list usable again and returns the stage
		// phase to SELECT_STAGE.
		GoePopUpManager.Instance.RemoveDialog();

		//リストボタン押せるようにする
		StageSelectList.sManager.UpdateMask(false);

		//スクロール可能にする
		StageSelectList.sManager.UpdateDragStageState(true);

		//ワールドマップボタンのTweenを戻す
		StageSelectList.sManager.BackButtonTween.Play(false);

		StageSelectList.sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE,NorvaLix.STAGE_PHASE.NONE);
	}
}
