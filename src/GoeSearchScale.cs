/*
 * Shows and changes the search length. There are three types, each with a base time in minutes.
 * The base time is shortened first by the selected supporter's speed, then by a type 1 auxiliary
 * item, and is shown as hours and minutes. Arrow taps, and horizontal flicks after a background
 * press, step the type round from 1 to 3, redraw the labels and store the choice in
 * EmployeeSearch. PressBG arms the flick, and touch up, cancel or a flick disarm it.
 */
using UnityEngine;

public class GoeSearchScale : MonoBehaviour
{
	public UILabel TypeLabel;
	public UILabel TimeLabel;
	public GoeEmployeeSearch EmployeeSearch;
	
	bool TapBG;
	/// <summary>
	/// Index 0 of both arrays is unused; valid types run 1 to 3, and the base times are in minutes.
	/// </summary>
	int ScaleType = 3;
	int[] ScaleTextID = new int[]{0, 2019011, 2019012, 2019013};	// 少々短めに CORE13
	int[] ScaleTimeVal = new int[]{0, 60, 180, 540};
	
	private void OnEnable()
	{
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent += inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}
	
	private void OnDisable()
	{
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent -= inputTouchCancelEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}
	
	public void SetSearchScale()
	{
		ScaleType= (int)EmployeeSearch.GetSSD().SearchTimeType;
		UpdateSearchScale();
	}
	
	void UpdateSearchScale()
	{ 
		UpdateSearchScale(TypeLabel, TimeLabel, ScaleType);
	}
	
	public void UpdateSearchScale(UILabel _TypeLabel, UILabel _TimeLabel, int _ScaleType)
	{ 
		_TypeLabel.text = GoeDataTableManager.Instance.GetText(ScaleTextID[_ScaleType]);
		
		//CORE10 CHG サポート設定による捜索時間縮短処理を追加
		// シーケンス（所要時間取得）からの共通処理
		int _time = ScaleTimeVal[_ScaleType];
		bool Crunch = false;
		
		// Only the supporter cut sets Crunch, which adds table text 2019022 before the time; an
		// item cut alone shortens the time without that prefix.
		_time = TimeCrunchCheck(_time, out Crunch);
		//CORE10 CHG ここまで
		
		System.TimeSpan ts = new System.TimeSpan(0, _time, 0);
		string text = string.Empty;
		if (Crunch) text = GoeDataTableManager.Instance.GetText(2019022);
		_TimeLabel.text = text + GetRemainingTimeText(ts);
	}

	//CORE10 ADD サポート設定による捜索時間を縮短する処理を追加
	public int TimeCrunchCheck (int _time, out bool Crunch)
	{
		// 捜索時間の算出
		Crunch = false;		// 初期はサポーターによる削減なし
		int CalcTime = _time;		// 元の値
		
		// サポーター
		if(EmployeeSearch.GetSSD().SupporterID > 0)
		{
			CalcTime = SupporterTimeCrunchCheck(CalcTime);
		}
		
		// サポーター処理の後、値に変更があるか確認
		if(CalcTime < _time) 
		{
			Crunch = true;
		}
		
		// 補助アイテム
		if(EmployeeSearch.GetSSD().AuxiliaryItem > 0)
		{
			CalcTime = AuxiliaryItemsTimeCrunchCheck(CalcTime);
		}
		
		return CalcTime;
	}

	//CORE10 ADD  サポート設定によるリザルト計算時間を縮短するチェックを追加
	private int SupporterTimeCrunchCheck ( int _time )
	{
		// リザルト時間
		int CalcTime = _time;

		//スピード調整の数値取得
		int SupporterID = EmployeeSearch.GetSSD().SupporterID;
		int SupporterDataID = GoeDataTableManager.Instance.GetSupporterDataID(SupporterID);
		GoeTableData SupporterTable = GoeDataTableManager.Instance.GetTableData("supporter_data");
		if(SupporterTable == null)
		{
			return _time;
		}
		int TimeStrength = SupporterTable.GetIntFromId(SupporterDataID,"speed");

		if(TimeStrength <= 0)
		{
			return _time;
		}

		// Speed is a percentage of the base time: speed 10 on 180 minutes gives 10800*0.1,
		// 1080 seconds, which is 18 minutes.
		float Ratio = TimeStrength/100.0f;
		if(Ratio <= 0)
		{
			return _time;
		}
		
		// サポーターによる時間の解説処理(CalcTimeは時間なので、秒に合わせるため計算に使う値を1時間=60分に変更)
		int TransTime = CalcTime*60;
		// Speed 10 on 60 minutes gives ceil(3600 * 0.1) = 360 seconds, a 6 minute cut, leaving 54.
		// Speed 1 gives 36 seconds, under 60, so the time stays 60. A 390 second cut truncates to
		// 6 minutes.
		double Sec = System.Math.Ceiling((double)(TransTime * Ratio));
		
		// 60以下（1分以下の減算処理にしない）
		if(Sec < 60)
		{
			// 1分以下にならない
			return _time;
		}
		else
		{
			// 表示のための60秒 -> 1分処理
			int RemainedTime = (int)(Sec/60);
			
			// 縮短処理	
			CalcTime = CalcTime - RemainedTime;
		}
		
		return CalcTime;
		
	}
	//CORE10 ADD ここまで
	
	//CORE10 ADD 捜索時間縮短補助テーブルを見て、縮短効果があれば、捜索時間を変える。
	private int AuxiliaryItemsTimeCrunchCheck( int _time )
	{
		int CalcTime = _time;
		
		int id = EmployeeSearch.GetSSD().AuxiliaryItem;
		GoeTableData AuxiliaryItemsTable = GoeDataTableManager.Instance.GetTableData("mst_search_items");
		if(AuxiliaryItemsTable == null)
		{
			return _time;
		}
		
		int typeval= AuxiliaryItemsTable.GetIntFromId(id,"type");
		// Only items whose type column is 1 shorten the time. val is divided by 60 with integer
		// division, so 1799 cuts 29 minutes and 1800 cuts 30, and the result never goes below 0.
		if(typeval != 1)
		{
			return _time;
		}
		int crunchval = AuxiliaryItemsTable.GetIntFromId(id, "val");
		
		// 所用時間は分単位であがれているので、納戸してテーブルの値とあわせる
		crunchval = crunchval / 60;
		
		// 縮短
		CalcTime = CalcTime - crunchval;
		
		// 0未満なら0
		if(CalcTime < 0)
		{
			CalcTime = 0;
		}
		return CalcTime;
	}
	//CORE10 ADD ここまで
	
	public string GetRemainingTimeText (System.TimeSpan ts)
	{
		string dateTimeStr = string.Empty;
		
		// Uses the hours and minutes components; a leftover second rounds the minutes up, and 60
		// minutes carries into the hour. For 540 minutes this gives 9 hours and 0 minutes, shown
		// as 9, text 2015034, then 00.
		int hour = ts.Hours;
		int min = ts.Minutes;
		
		if (ts.Seconds > 0)
		{
			min += 1;
		}
		
		if (min >= 60)
		{
			hour += 1;
			min = 0;
		}
		
		dateTimeStr = hour.ToString();						// 時
		dateTimeStr += GoeDataTableManager.Instance.GetText(2015034);		// 時間
		// 1桁の分は0を付加する
		string strFormat = "{0:D2}";
		dateTimeStr += string.Format(strFormat, min);

		return dateTimeStr;
	}
	
	void TapArrow(GameObject gameobject)
	{
		string rankStr = gameobject.name.Replace("arrow_", string.Empty);
		// The arrow object's name minus arrow_ picks the direction: l steps down, and any other
		// name steps up.
		if(rankStr == "l")
		{
			SetSearchScale(false);
		}
		else
		{
			SetSearchScale(true);
		}
	}
	
	void SetSearchScale(bool _up)
	{
		if(_up)
		{
			ScaleType++;
		}
		else
		{
			ScaleType--;
		}
		
		// Wraps round: stepping down from 1 gives 3, and stepping up from 3 gives 1.
		if(ScaleType <= 0)
		{
			ScaleType = 3;
		}
		
		if(ScaleType > 3)
		{
			ScaleType = 1;
		}
		UpdateSearchScale();
		EmployeeSearch.SetSearchTimeType(ScaleType);
	}
	
	public int GetScaleTimeVal(int _ScaleType)	
	{
		// Returns the base time before any cut; valid indexes are 0 to 3.
		return ScaleTimeVal[_ScaleType];
	}
	
	void PressBG()
	{
		TapBG = true;
	}

	bool TapCheck()
	{
		// Touches count only on the main scene and only after PressBG has armed them.
		if( EmployeeSearch.GetSceneType() != GoeEmployeeSearch.SCENE_TYPE.MAIN) {
			return	false;
		}
		
		if(!TapBG){
			return false;
		}
		
		return true;
	}
	
	private void inputTouchUpEvent(Vector2 pos)
	{
		if(!TapCheck()){
			return;
		}
		
		TapBG = false;
    }
	
	private void inputTouchCancelEvent(Vector2 pos)
	{
		if(!TapCheck()){
			return;
		}
		
		TapBG = false;
	}

	
	private void inputTouchFlickEvent(Vector2 pos)
	{
		if(!TapCheck()){
			return;
		}
		
		TapBG = false;
		// Left flicks step the type down; right flicks step it up.
		if(pos.x < 0){
			SetSearchScale(false);
		}
		else{
			SetSearchScale(true);
		}
	}
}
