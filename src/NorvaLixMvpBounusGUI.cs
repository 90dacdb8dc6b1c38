/*
 * Runs the MVP bonus track: ten reward slots, each with an item icon, a score threshold and a
 * star, plus a counting score display. Init lights every slot whose threshold the starting score
 * already meets and sets nowGetIndex past those slots. Show then starts the checking. While it
 * runs, Update compares the score display's currently shown number with the next threshold,
 * unlocking at most one slot per frame, and queues each newly reached item id. A coroutine plays a
 * grow animation for each queued item, 1.5 seconds apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NorvaLixMvpBounusGUI : NorvaLixGUIBase
{
	public GoeNumberAnimationGUI	scoreScr;		// 得点
	public GoeItemIconGUI[]			iconScrs;		// ボーナスアイテム表示
	public BriterenBounusScoreGUI[]		scoreScrs;		// 得点表示
	public GoeBounusStarGUI[]		starScrs;		// 星表示

	public GoeItemIconGUI			getIconScr;		// ボーナス獲得動作に使うアイコン
	public UITweener				getIconTween;	// 大きくさせたり小さくさせたり

	/// <summary>
	/// These three arrays and the three GUI arrays are read in parallel by index; slots 0 to 9 are
	/// accessed, so each array needs at least ten entries.
	/// </summary>
	public int[]					bounusItemIds = new int[10];	// 各得点に対するボーナス品目ID
	public int[]					bounusItemNums = new int[10];	// 各得点で入手できる数
	public int[]					bounusItemHearts = new int[10];	// 各得点

	public int						nowPlayerScore;					// 計算中に指定する得点を受け渡す用

	private int						nowGetIndex;					// 今いくつのボーナス得てたっけ
	private Queue<int>				iconQueue = new Queue<int>();	// 得点入ったときにたまってるキュー
	private bool					isRunning;						// さぁ数える！
	private bool					iconAnime;						// アイコン動作中

	private void Start()
	{
		if( NorvaLixManager.Instance )
		{
			if( targetScreenRotation == ScreenRotation.V )
			{
				NorvaLixManager.Instance.battleMvpBounusGUI_V = this;
			}
			else
			{
				NorvaLixManager.Instance.battleMvpBounusGUI_H = this;
			}
		}
	}

	private void OnDestroy()
	{
		if( NorvaLixManager.Instance )
		{
			if( targetScreenRotation == ScreenRotation.V )
			{
				NorvaLixManager.Instance.battleMvpBounusGUI_V = null;
			}
			else
			{
				NorvaLixManager.Instance.battleMvpBounusGUI_H = null;
			}
		}
	}
	
	protected override void Update()
	{
		base.Update();

		// ボーナス得点獲得チェック
		if( isRunning && nowGetIndex < 10 )
		{
			// Thresholds are tested strictly in slot order, so a later slot is never unlocked
			// before every earlier one has been reached.
			int checkScore = bounusItemHearts[nowGetIndex];
			// Using the animated displayed value rather than nowPlayerScore makes rewards pop as
			// the counter passes each threshold.
			int bounusScore = (int)scoreScr.GetDispNumber();
			
			// 規定点達成していたら取得
			if( bounusScore >= checkScore )
			{
				iconQueue.Enqueue(bounusItemIds[nowGetIndex]);		// 取った事にする
				iconScrs[nowGetIndex].ShowNew();					// NEWを表示
				starScrs[nowGetIndex].SwitchOn();					// 星を点灯
				nowGetIndex++;
			}
		}

		// アイコンキューが溜まってたら動作
		if( !iconAnime )
		{
			if( iconQueue.Count > 0 )
			{
				iconAnime = true;
				StartCoroutine( startGetAnime() );
			}
		}
	}
	
	public void TapNextButton()
	{
		pushButton(NorvaLix.BattleMenu.MvpBounusNext);
	}

	// 計算始める前の初期化	nowscore = バトル終了得点 addscore = 今回プレイの得点　表示を現在のスコアまで進めてると「+addscore」の表示ができないので
	public void Init( int nowscore, int addscore )
	{
		nowPlayerScore = nowscore;		// 得点
		nowGetIndex = 0;								// 0クリアして
		for( int tt = 0; tt < 10; tt++ )
		{
			GoeItemIconGUI iconscr  = iconScrs[tt];		// 隣り合った配列だからtt一個で管理
			BriterenBounusScoreGUI scrscr = scoreScrs[tt];
			GoeBounusStarGUI starscr = starScrs[tt];
			int itemid    = bounusItemIds[tt];
			int itemnum   = bounusItemNums[tt];
			int itemscore = bounusItemHearts[tt];
			// Example: nowscore 1200 with thresholds 500, 1000 and 1500 lights the first two slots
			// and leaves nowGetIndex at 2.
			bool sw = nowscore >= itemscore;			// 得点ゲットしてるかどうか
			
			iconscr.Init( itemid, false, sw, itemnum );	// 得点ゲットしてたら光る
			iconscr.changeComit( false );				// とりあえずレアリティオーバーレイは切っておく
			scrscr.SetNumber( itemscore );				// 得点入れて
			if( sw ) starscr.SwitchOn();				// clearアイテム分の星を光らせる
			
			if( sw ) nowGetIndex++;						// 得点を獲得してたら1回分進めておく
		}
		
		getIconTween.gameObject.SetActiveRecursively( false );
		scoreScr.SetNumber( nowscore, true );
	}

	public void Show( int addscore )
	{
		isRunning = true;
		nowPlayerScore += addscore;
	}
	
	private IEnumerator startGetAnime()
	{
		while( iconQueue.Count > 0 )	// キューの数だけ再生
		{
			int itemid = iconQueue.Dequeue();

			getIconTween.gameObject.SetActiveRecursively( true );
			getIconScr.Init( itemid, false, false, -1 );		// 戻ったときはにっこり背景にしておく 見た目優先なので個数も付けない
			getIconScr.changeComit( false );					// とりあえずレアリティオーバーレイは切っておく

			getIconTween.transform.localScale = new Vector3(0.001f,0.001f,0.001f);
			getIconTween.Reset();
			getIconTween.Play( true );

			yield return new WaitForSeconds(1.5f);
		}

		// Clearing the flag once the queue drains lets Update start a new coroutine for items
		// queued later.
		iconAnime = false;
	}
}
