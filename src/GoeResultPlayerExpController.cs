/*
 * Drives the player card on the quest result screen: job icon, level, experience number and gauge.
 * Experience arrives through UpdateShowExp into a queue, and Update feeds one entry per frame into
 * setShowExp unless a level-up is pending or a cut-in plays. SetNextLv detects overflow, advances
 * the target level and max from the levelups table and keeps the remainder. When the eased
 * animation reaches the max, UpdateExpAnimation starts the level-up cut-in, and closedCutIt
 * restarts the gauge from zero. AddVirtualExp counts releases reported by the icon controller, and
 * CheckNextExp allows emission while that count is below the current max.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// クエスト結果画面に出るプレイヤーカード表示
/// </summary>
public class GoeResultPlayerExpController : MonoBehaviour
{
	//================================================================================
	// 列挙型（Enumerate）
	//================================================================================
	private enum posLabelNum : int {
		EXP_COUNT		= 0
	,	EXP_COUNT_MAX	= 1
	,	MAX
	}

	[Serializable]
	public class posSetTargetX {
		/// <summary>
		/// set reads pos_x[0], pos_x[1] and pos_x[2], depending on the value's digit count.
		/// </summary>
		public float[] pos_x;
		public Transform targetTrans;
		public void set( int value ) {
			if( targetTrans == null ) {
				return ;
			}

			// Picks a horizontal slot by digit count. Values under 1,000,000 use pos_x[0], seven
			// digits pos_x[1], and eight digits pos_x[2]. Nine or more shift pos_x[2] by a further
			// pos_x[0] − pos_x[1]; for example, pos_x {0, −10, −20} gives −30 for 123456789. Only
			// x changes.
			int numMask						= 0;				// 初期値は4桁
			bool isOver8Digits				= false;

			if(value >= 1000000 && value <= 9999999){
				numMask						= 1;				// 7桁
			}else if(value >= 10000000 && value <= 99999999){
				numMask						= 2;				// 8桁
			}else if(value >= 100000000){
				numMask						= 2;				// 9桁以上(8桁の位置からさらにずらす)
				isOver8Digits				= true;
			}

			float targetHorizonPos			= pos_x[ numMask ];

			if( isOver8Digits ) {
				float shift					= pos_x[ 0 ] - pos_x[ 1 ];
				targetHorizonPos			-= shift;
			}

			Vector3 localPos				= targetTrans.localPosition;
			targetTrans.localPosition		= new Vector3( targetHorizonPos, localPos.y, localPos.z );
		}
	}

	//================================================================================
	// プロパティ
	//================================================================================
	public GoeResultPlayerExpController.posSetTargetX[] posSetTargetTable = new posSetTargetX[2];

	//================================================================================
	// process
	//================================================================================
	void Awake() {
		// Puts every label at the slot for value 0 before Start fills in the real numbers.
		foreach( posSetTargetX row in posSetTargetTable ) {
			if( row != null ) {
				row.set( 0 );
			}
		}
	}
	//================================================================================
	// プライベートメソッド
	//================================================================================

	NorvaLixResultManager ResultInstance;

	// Use this for initialization
	void Start()
	{		
		ResultInstance = NorvaLixResultManager.Instance;
		
		int job			 = ResultInstance.UserJob;
		int lv			 = ResultInstance.UserLevel;
		int exp			 = ResultInstance.UserExp;
		int maxExp		 = ResultInstance.UserMaxExp;
		
		//UI処理
		characterIcon.SetIconJob( job, false );	//アイコンセット
		characterIcon.SetLevel ( lv );	//レベル値
		
		expLabel.text	 = exp.ToString();
		// Both labels are positioned by maxExp's digit count, not by the current value.
		posSetLabel( posLabelNum.EXP_COUNT, maxExp );

		expMaxLabel.text = ( "/"+maxExp.ToString() );
		posSetLabel( posLabelNum.EXP_COUNT_MAX, maxExp );

		nowDispExpMax	 = dispExpMax = maxExp;
		nowDispExpCount  = dispExpCount = exp;
		nowDispLevel	 = dispLevel = lv;

		// Starts the release counter at the current experience, so CheckNextExp allows maxExp −
		// exp releases before the first level-up.
		virtualExpCount  = nowDispExpCount;	//Updateに呼ばれる演出用

		nowDispPercent   = nowDispExpCount / (float)nowDispExpMax;	//0　〜　num(/max)%から演出開始

		expSlider.sliderValue = Mathf.Clamp( nowDispPercent, 0.0f, 1.0f );
	}
	
	// Update is called once per frame
	void Update()
	{
		//----------   自動実行   ----------
		if( isCutInAnimation ) return;

		//裏に溜まっているのを表に出してやる
		if( ( expQueue.Count > 0 ) && ( !isLevelUp ) ) {
			// One queued gain per frame; while isLevelUp is set, gains stay queued, and the cut-in
			// that follows keeps them queued until closedCutIt ends it.
			setShowExp( (int)expQueue.Dequeue(), true );
		}

		//固定演出の更新処理
		if( isExpAnimation ) UpdateExpAnimation();
	}
	//================================================================================
	// パブリックメソッド
	//================================================================================
	
	/// <summary>
	/// Updates the show exp.
	/// </summary>
	public void UpdateShowExp( int num )
	{
		//映さず、 溜めるだけ
		expQueue.Enqueue( num );
	}
	
	/// <summary>
	/// Sets the show exp.
	/// </summary>
	private void setShowExp( int num, bool isAnimation )
	{
		// 数値のみ反映
		dispExpCount	+= num;

		// ゲージ反映限界値
		SetNextLv( dispExpCount, dispExpMax );
		
		// 実物と特設表示数が異なったらアニメーション開始
		if( nowDispExpCount != dispExpCount )
		{
			// Update passes true, so this immediate path is not taken here; it jumps to the
			// carried remainder and redraws the level, labels and gauge.
			if( !isAnimation )
			{
				dispExpCount			= dispExpReCount;				
				nowDispExpCount			= dispExpCount;
				nowDispLevel			= dispLevel;
				nowDispExpMax			= dispExpMax;
				expLabel.text			= dispExpCount.ToString();
				posSetLabel( posLabelNum.EXP_COUNT, dispExpMax );

				characterIcon.SetLevel(dispLevel);

				expMaxLabel.text		= "/" + dispExpMax.ToString();
				posSetLabel( posLabelNum.EXP_COUNT_MAX, dispExpMax );

				float _nowDispExpPercent = dispExpCount / (float)dispExpMax;
				_nowDispExpPercent 		= Mathf.Clamp( _nowDispExpPercent, 0.0f, 1.0f );

				if( expSlider ) expSlider.sliderValue = _nowDispExpPercent;

				isExpAnimation			= false;
			}
			else
			{
				//アニメーション開始
				if( !isExpAnimation )
				     InitSettingExpAnimation ();
				else UpdateSettingExpAnimation ();
				isExpAnimation			= true;
			}
		}
	}

	//============================================
	//============================================
	private void closedCutIt()
	{
		// Callback from the level-up cut-in: resumes Update and animates from the zeroed count
		// toward the remainder left by UpdateExpAnimation.
		isCutInAnimation			= false;
		//固定数字アニメーション
		InitSettingExpAnimation();
		//GUI
		expLabel.text				= "0";
		//現在の固定値（0経験値）を埋めて上げる
		posSetLabel( posLabelNum.EXP_COUNT, nowDispExpMax );

		expMaxLabel.text			= "/" + nowDispExpMax.ToString();
		posSetLabel( posLabelNum.EXP_COUNT_MAX, nowDispExpMax );

		expSlider.sliderValue		= 0.0f;
	}

	//============================================
	/// <summary>
	/// Checks the next exp.
	/// </summary>
	public bool CheckNextExp()
	{
		// Compares the release counter, not experience, with the current max; UpdateExpAnimation
		// resets the counter to 0 on each level-up.
		if( virtualExpCount < nowDispExpMax )
			return true;
		return false;
	}

	/// <summary>
	/// Adds the virtual exp.[When Called]
	/// </summary>
	public void AddVirtualExp()
	{
		virtualExpCount ++;
	}
	/// <summary>
	/// Determines whether this instance is animation .
	/// </summary>
	public bool IsAnimation()
	{
		if( isExpAnimation )
			return true;
		if( isCutInAnimation )
			return true;
		return false;
	}
		
	public bool IsCutInAnimation()
	{
		if( isCutInAnimation )
			return true;
		return false;
	}
	//============================================
	/// <summary>
	/// Sets the next lv.Retention Sleep .
	/// </summary>
	public void SetNextLv( int expCount, int expMax )
	{
		// Example: expMax 100 and expCount 340 raise the level by one and take the new max from
		// the levelups table. The target is held at 100 and 240 is kept in dispExpReCount. An
		// exact hit, with otherExp 0, also levels up with remainder 0.
		int otherExp = expCount - expMax;
		
		//	現プレイヤーExp量 - 次のレベルに必要な経験値 = 下回る数値なら何もしない
		if( otherExp < 0 ){
			return;
		}

		isLevelUp				= true;

		//上回っているならばクリアしていることになり、 次のレベルにしてあげる
		GoeDataTableManager manager = GoeDataTableManager.Instance;
		dispLevel++;
		dispExpMax = manager.GetIntFromLabel( "levelups", dispLevel, "exp_ball_0" );

		dispExpCount			 = expMax;
		dispExpReCount			 = otherExp;
	}
	
	
	
	//============================================	
	//============================================
	//============================================
	private void InitSettingExpAnimation()
	{	//初期化
		aniStartTime			= Time.time;
		aniStartCount			= nowDispExpCount;//原本数値
		aniTargetCount			= dispExpCount;//特設数値
		
		// Duration is the share of the current max crossed times expAnimationTime; with 2 s and a
		// max of 200, going from 0 to 100 takes 1 s.
		aniEndTime				= aniStartTime + ( expAnimationTime * ( aniTargetCount - nowDispExpCount ) / dispExpMax );
		isExpAnimation			= true;
	}
	
	private void UpdateSettingExpAnimation()
	{	//特設の埋め合わせ
		aniEndTime				+= expAnimationTime * ( dispExpCount - aniTargetCount ) / dispExpMax;
		aniTargetCount			= dispExpCount;
	}

	private void UpdateExpAnimation()
	{	//演出開始
		float perNum			= 0.0f;
		
		//演出終了しているか
		if( aniEndTime > Time.time )
		{
			//実行終了までの時間(0 ~ 1)
			var diff = Mathf.Clamp01((Time.time - aniStartTime) / (aniEndTime - aniStartTime) );
			//0度〜90度の範囲にまで加速する(0 ~ 1)
			perNum = Mathf.Lerp( aniStartCount, aniTargetCount, Mathf.Sin(diff * Mathf.PI * 0.5f) );

			nowDispExpCount		 = (int)perNum;
		}
		else
		{
			nowDispExpCount		 = aniTargetCount;//演出を終了する為最後の式を入れてあげる
			perNum				 = nowDispExpCount;
			isExpAnimation		 = false;//演出終了処理
		}
		
		//何％演出処理を施されているのか
		nowDispPercent = perNum / nowDispExpMax;

		//Gui更新
		if( expSlider ) expSlider.sliderValue = Mathf.Clamp( nowDispPercent, 0.0f, 1.0f );

		expLabel.text = nowDispExpCount.ToString();	//GUI
		posSetLabel( posLabelNum.EXP_COUNT, nowDispExpMax );

		// Reaching the max starts the level-up cut-in for the old level, commits the new level and
		// max, and moves the remainder into the target. SetNextLv then runs again, so a remainder
		// larger than the new max queues another level-up; for example, remainder 240 with new max
		// 200 gives another level with 40 carried.
		if( nowDispExpCount >= nowDispExpMax )
		{
			isLevelUp			= false;//レベルアップ状態終了
			isCutInAnimation	= true;

			ClosedCutInDelegate fun = closedCutIt;
			// 演出終了
			cutInController.startLevelUp( nowDispLevel, fun );

			//消化して起きたいから
			nowDispLevel		= dispLevel;
			characterIcon.SetLevel(nowDispLevel);
			nowDispExpMax		= dispExpMax;
			dispExpCount		= dispExpReCount;
			dispExpReCount		= 0;
			nowDispExpCount		= 0;
			nowDispPercent		= 0;

			//バーチャルリセット
			virtualExpCount		= 0;

			//DB
			SetNextLv( dispExpCount, nowDispExpMax );
		}
	}

	/// <summary>
	/// Posistion set label. this func is leftAlignment+numMask
	/// </summary>
	private void posSetLabel( posLabelNum num, int value ) {
		// Index 0 is the experience label and 1 the max label, matching posLabelNum.
		posSetTargetX work = posSetTargetTable[ (int)num ];
		if( work != null ) {
			work.set( value );
		}
	}

	public int GetDispLevel()
	{	
		return dispLevel;
	}
	
	//================================================================================
	// プロパティ
	//================================================================================
	private int dispLevel = 1;
	private int nowDispLevel = 1;
	
	private Queue expQueue = new Queue();
	
	//グラフ用
	public float expAnimationTime = 2;

	//================================================================================
	// プライベート変数
	//================================================================================
	private float nowDispPercent;
	
	private int nowDispExpMax;	
	private int dispExpMax;	
	
	private int dispExpCount;
	/// <summary>
	/// Experience beyond the max on a pending level-up; it becomes the new target once the cut-in
	/// starts.
	/// </summary>
	private int dispExpReCount;
	private int nowDispExpCount;
	
	private bool isExpAnimation;
	private bool isLevelUp;
	
	//================================================================================
	// インターフェース
	//================================================================================
	public UILabel expLabel;								//経験値表示ラベル
	public UILabel expMaxLabel;								//経験値最大値ラベル
	public UISlider expSlider;								//経験値プログレスバー

	//エフェクト用
	public NorvaLixResultController resultController;
	public NorvaLixResultCutInController cutInController;	//カットイン
	
	private float aniStartTime;
	private float aniEndTime;
	private int aniStartCount;
	private int aniTargetCount;
	
	//================================================================================
	// 内部参照
	//================================================================================

	//Viewから流れて来た数値
	private int virtualExpCount;//ボタン押下時Update2の間に入りこんじゃった追いつけねーじゃん対策

	/// <summary>
	/// Set by UpdateExpAnimation when a level-up cut-in starts and cleared by closedCutIt; while it
	/// is true, Update does nothing.
	/// </summary>
	public bool isCutInAnimation;

	public NorvaLixRouletteIcon characterIcon;				// プレイヤーアイコン
}
