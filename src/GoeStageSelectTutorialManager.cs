/*
 * Runs the stage-select screen's tutorial flow. It picks the tutorial that applies from the user's
 * recorded tutorial flags, player level and last battle result, then hides or restores world-map
 * UI, places a guide arrow for each step and saves completion to the server. CheckTutorial sets
 * isTutorial, tutorialsType and tutorialStep, which the other methods read. SetTutorialUI,
 * StartDrawTutorial and SetArrow present the tutorial, and CheckNextTutorialStep and
 * BackTutorialStep move the step. Completion takes one of two server chains: one restores the
 * whole map and rebuilds stage content, the other opens a menu screen or resumes queued stage
 * effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AfterTecnicalBattle is the only state carried from one CheckTutorial call to the next;
/// isTutorial, tutorialsType and tutorialStep are reset at the start of each call.
/// </summary>
public class GoeStageSelectTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Every UI, phase and task operation in this class goes through this reference, so it must be
	/// assigned before any method runs.
	/// </summary>
	public GoeStageSelectManager sManager;                      //StageSelectManager

	// チュートリアルが有効
	private bool isTutorial;
	public bool IsTutorial
	{
		set
		{
			// Writes only when the value differs, which has the same net effect as a plain
			// assignment.
			if( isTutorial != value )
			{
				isTutorial = value;
			}
		}
		get
		{
			return isTutorial;
		}
	}
		
	// チュートリアルステップ
	private int tutorialStep;
	public int TutorialStep
	{
		set
		{
			if( tutorialStep != value )
			{
				tutorialStep = value;
			}
		}
		get
		{
			return tutorialStep;
		}
	}
	
	// チュートリアルタイプ
	private NorvaLix.TutorialsType2 tutorialsType;
	public NorvaLix.TutorialsType2 TutorialsType
	{
		set
		{
			if( tutorialsType != value )
			{
				tutorialsType = value;
			}
		}
		get
		{
			return tutorialsType;
		}
	}
	
	// チュートリアル後に遷移先画面
	private NorvaLix.TutorialsType2 ChangeSceneType;
	// チュートリアル後に遷移するかどうか
	private bool isChangeScene;
	
	// 技巧戦チュートリアル終了後
	private bool AfterTecnicalBattle;
	
	// アロー表示位置情報
	private Vector3[][] ArrowPos = 
	{
		new Vector3[] { new Vector3(-131, -207, -400), new Vector3(-105, -180, -400) }, 		// 出撃する
		new Vector3[] { new Vector3(-300, 20, -1200), new Vector3(-200, 100, -1200) }, 		// 戦闘開始
		new Vector3[] { new Vector3(100, -100, -400), new Vector3(90, -90, -400) }, 		// 決定する
		new Vector3[] { new Vector3(-160, 3080, -600), new Vector3(50, 4210, -600) }, 		// スロット実行
		new Vector3[] { new Vector3(250, -260, -2500), new Vector3(40, -300, -2500) }, 		// おわり
		new Vector3[] { new Vector3(-60, -50, -400), new Vector3(-40, -40, -400) },			// バトルスキップ
		new Vector3[] { new Vector3(-100, 60, -400), new Vector3(-100, 60, -400) },			// もう1回出撃
	};
	
	// アロー表示方向情報
	private GoeTutorialsArrow.ARROW_TYPE[][] ArrowType =
	{
		new GoeTutorialsArrow.ARROW_TYPE[2], 	// 出撃する
		new GoeTutorialsArrow.ARROW_TYPE[2], 	// 戦闘開始
		new GoeTutorialsArrow.ARROW_TYPE[2], 	// 決定する
		new GoeTutorialsArrow.ARROW_TYPE[2], 	// スロット実行
		new GoeTutorialsArrow.ARROW_TYPE[2], 	// おわり
		new GoeTutorialsArrow.ARROW_TYPE[2], 	// バトルスキップ
		new GoeTutorialsArrow.ARROW_TYPE[] { GoeTutorialsArrow.ARROW_TYPE.RIGHT, GoeTutorialsArrow.ARROW_TYPE.RIGHT }, 	// もう1回出撃
	};
	
	// アロー表示パネル情報
	private int[][] PanelIndex = 
	{
		new int[] { 3, 3 },			// 出撃する
		new int[] { 3, 3 },			// 戦闘開始
		new int[] { 3, 3 },			// 決定する
		new int[] { 3, 3 },			// スロット実行
		new int[] { 3, 3 },			// おわり
		new int[] { 3, 3 },			// バトルスキップ
		new int[] { 2, 2 },			// もう1回出撃
	};
	
	#region Constant Variables

	/// <summary>
	/// Sequential IDs from 100000000 through 100000009; only SearchOpenAchievementID is read inside
	/// this class.
	/// </summary>
	public static int SlotOpenAchievement = 100000000;		// スロットが解放される
	public static int gotoEquipTutorial = 100000001;		// 装備へ誘導される
	public static int FinishTutorial = 100000002;			// チュートリアルを終了させる
	
	public static int MemberUpGrade = 100000003;			// 隊員強化の誘導がされる
	public static int SkillUpGrade = 100000004;				// 技術強化の誘導がされる
	public static int ItemUpGrade = 100000005;				// 装備強化の誘導がされる
	public static int ItemMixed = 100000006;				// 合成の誘導がされる
	public static int MemberEquip = 100000007;				// 装備交換の誘導がされる
	public static int TutorialSkip = 100000008;				// チュートリアルスキップがされる
	
	public static int SearchSupporter = 100000009;			// 捜索で探すの誘導がされる
	/// <summary>
	/// CheckTutorial offers SearchSupporter only once GetClearAchievementList reports this
	/// achievement as cleared.
	/// </summary>
	public static int SearchOpenAchievementID = 71;			// 捜索で探すが出現する達成報酬ID
	
	#endregion
	
	/// <summary>
	/// 画面回転切り替え
	/// </summary>
	public void ChangeScreenRotation()
	{
		//チュートリアル中ではないなら処理を抜ける
		if( !isTutorial )
		{
			// With no active tutorial there is no arrow to re-place.
			return;
		}
		
		//アロー表示中ならアローを移動させる
		if( sManager.ArrowScript.Arrow.enabled )
		{
			// Re-runs the full placement so the arrow moves to the ArrowPos and PanelIndex column
			// for the current sManager.GUIType.
			SetArrow();
		}
	}
	
	/// <summary>
	/// 現在のチュートリアル状態を判断する
	/// </summary>
	public void CheckTutorial()
	{
		// Starts from a clean state so the chain below can select a tutorial; if nothing matches,
		// isTutorial stays false.
		isTutorial = false;
		tutorialsType = NorvaLix.TutorialsType2.None;
		TutorialStep = 0;
		
		GoeInventoryInfo exitItemInfo = GoeUserStatusManager.Instance.GetItemInfo( 3978100 );	//退職届
		GoeInventoryInfo forceConvertItemInfo = GoeUserStatusManager.Instance.GetItemInfo(978000);	// 強装解析許諾書(制服)
		
		
		// Only the first branch whose condition holds is taken. Each step of the fixed chain needs
		// the previous flag at 1 and its own at 0, so a user whose StartTutorial flag is 0 gets
		// StartTutorial and stage 101 whatever else is recorded.
		if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.StartTutorial ) == 0 )
		{
			tutorialsType = NorvaLix.TutorialsType2.StartTutorial;
			GoeUserStatusManager.Instance.SetSelectStageID( 101 );
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.StartTutorial ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.Battle1_2 ) == 0 )
		{
			tutorialsType = NorvaLix.TutorialsType2.Battle1_2;
			GoeUserStatusManager.Instance.SetSelectStageID( 102 );
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.Battle1_2 ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.Battle1_3 ) == 0 )
		{
			tutorialsType = NorvaLix.TutorialsType2.Battle1_3;
			GoeUserStatusManager.Instance.SetSelectStageID( 103 );
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.Battle1_3 ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.SlotRun ) == 0 )
		{
			// SlotRun, EquipChange and FinishTutorial all select stage 104.
			tutorialsType = NorvaLix.TutorialsType2.SlotRun;
			GoeUserStatusManager.Instance.SetSelectStageID( 104 );
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.SlotRun ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.EquipChange ) == 0 )
		{
			tutorialsType = NorvaLix.TutorialsType2.EquipChange;
			GoeUserStatusManager.Instance.SetSelectStageID( 104 );
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.EquipChange ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 0 )
		{
			tutorialsType = NorvaLix.TutorialsType2.FinishTutorial;
			GoeUserStatusManager.Instance.SetSelectStageID( 104 );
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.MemberUpgrade ) == 0 &&
				 GoeDynamicStatusManager.Instance.DrawNPCUpGradeLevel <= GoeUserStatusManager.Instance.GetLevel() )
		{
			// From here on, each branch needs FinishTutorial recorded plus a player level at or
			// above a threshold, and no stage ID is set. Because the chain stops at the first
			// match, a player past both the member and skill thresholds gets MemberUpgrade now and
			// SkillUpgrade on a later check.
			tutorialsType = NorvaLix.TutorialsType2.MemberUpgrade;
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.SkillUpgrade ) == 0 &&
				 GoeDynamicStatusManager.Instance.DrawSkillUpGradeLevel <= GoeUserStatusManager.Instance.GetLevel() )
		{
			tutorialsType = NorvaLix.TutorialsType2.SkillUpgrade;
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.ItemUpgrade ) == 0 &&
				 GoeDynamicStatusManager.Instance.DrawItemUpGradeLevel <= GoeUserStatusManager.Instance.GetLevel() )
		{
			tutorialsType = NorvaLix.TutorialsType2.ItemUpgrade;
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.ItemMixed ) == 0 &&
				 GoeDynamicStatusManager.Instance.ItemMixedLevel <= GoeUserStatusManager.Instance.GetLevel() )
		{
			tutorialsType = NorvaLix.TutorialsType2.ItemMixed;
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.MemberEquip ) == 0 &&
				 ( GoeDynamicStatusManager.Instance.NPCEquipChangeLevel - GoeDynamicStatusManager.Instance.NPCLvUpperLimit ) <= GoeUserStatusManager.Instance.GetLevel() )
		{
			// The threshold is lowered by NPCLvUpperLimit: with NPCEquipChangeLevel 30 and
			// NPCLvUpperLimit 5, this tutorial is offered from player level 25.
			tutorialsType = NorvaLix.TutorialsType2.MemberEquip;
		}
		else if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 &&
				 GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.SearchSupporter ) == 0 &&
				 GoeDynamicStatusManager.Instance.StartSearchLevel <= GoeUserStatusManager.Instance.GetLevel() &&
				 GoeUserStatusManager.Instance.GetClearAchievementList( SearchOpenAchievementID ) )
		{
			tutorialsType = NorvaLix.TutorialsType2.SearchSupporter;
		}
		
		
		// isTutorial is true exactly when the chain above picked a type.
		if( tutorialsType != NorvaLix.TutorialsType2.None )
		{
			isTutorial = true;
		}
		
		
		// 技巧戦チュートリアル終了か判断する
		if( !AfterTecnicalBattle )
		{
			// 技巧戦チュートリアル
			if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 1 &&
				GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.TechnicalBattle ) == 0 &&
				GoeDynamicStatusManager.Instance.SelectBattleResult == GoeDynamicStatusManager.BattleResult.Win &&
				GoeDynamicStatusManager.Instance.SelectStageID / 100 == 1 && (GoeDynamicStatusManager.Instance.SelectStageID % 100) == 7 &&
				GoeDynamicStatusManager.Instance.SelectStageLV == 1 )
			{
				// チュートリアルが表示されていないなら表示させる
				if( !isTutorial )
				{
					// Reached after a win on stage level 1 where SelectStageID is 107 (107 / 100 =
					// 1 and 107 % 100 = 7), while TechnicalBattle is still unrecorded. If the
					// chain chose nothing, the technical-battle tutorial is selected at once.
					tutorialsType = NorvaLix.TutorialsType2.TechnicalBattle;
					isTutorial = true;
				}
				else
				{
					// Another tutorial takes precedence, so this flag defers TechnicalBattle to
					// the next CheckTutorial call.
					AfterTecnicalBattle = true;
				}
			}
		}
		else
		{
			// 技巧戦チュートリアル
			isTutorial = true;
			// This deferred case overrides whatever the chain chose, and clearing the flag makes
			// it fire once.
			tutorialsType = NorvaLix.TutorialsType2.TechnicalBattle;
			AfterTecnicalBattle = false;
		}
	}
	
	/// <summary>
	/// 初期的なチュートリアルを表示する
	/// </summary>
	public void StartDrawTutorial()
	{
		// Only three tutorial types open a help popup; any other type leaves the screen unchanged.
		// CloseTutorial goes to DrawHelp as the callback and branches on the same tutorialsType.
		CallBack.TutorialCallBack tutorialCallBack = new CallBack.TutorialCallBack( CloseTutorial );
		switch( tutorialsType )
		{
		case NorvaLix.TutorialsType2.StartTutorial:
			GoePopUpManager.Instance.DrawHelp( 1001, tutorialCallBack );
			break;
		case NorvaLix.TutorialsType2.TechnicalBattle:
			GoePopUpManager.Instance.DrawHelp( 1010, tutorialCallBack );
			break;
		case NorvaLix.TutorialsType2.Transmigration:
			GoePopUpManager.Instance.DrawHelp( 1019, tutorialCallBack );
			break;
		}
	}
	
	/// <summary>
	/// チュートリアルを閉じた時
	/// </summary>
	private void CloseTutorial()
	{
		// StartTutorial moves on to the stage effects without recording anything. The other two
		// types record completion through SendFinishTutorial with no screen change.
		if( tutorialsType == NorvaLix.TutorialsType2.StartTutorial )
		{
			sManager.sController.CheckNextStageEffect();
		}
		else if( tutorialsType == NorvaLix.TutorialsType2.TechnicalBattle )
		{
			// チュートリアル終了
			SendFinishTutorial( NorvaLix.TutorialsType2.TechnicalBattle, false );
		}
		else if( tutorialsType == NorvaLix.TutorialsType2.Transmigration )
		{
			// チュートリアル終了
			SendFinishTutorial( NorvaLix.TutorialsType2.Transmigration, false );
		}
	}
	
	/// <summary>
	/// チュートリアルのUIを設定する
	/// </summary>
	public void SetTutorialUI()
	{
		// ステージのドラッグを無効化
		sManager.UpdateDragStageState(false);
		
		// ステージカーソルを除外
		sManager.cursorRight.SetActiveRecursively( false );
		sManager.cursorLeft.SetActiveRecursively( false );
		
		// 財宝船を除外
		sManager.TreasureShipIcon.enabled = false;
		sManager.TreasureShipCollider.enabled = false;
		sManager.TreasureShipLabel.enabled = false;
		
		// ステージエリアを除外
		if( GoeUserStatusManager.Instance.GetTutorialsList( NorvaLix.TutorialsType2.FinishTutorial ) == 0 )
		{
			// Stage areas are hidden only before FinishTutorial is recorded, so level-gated
			// tutorials keep them visible.
			sManager.StageIconBaseScript.UpdateAreaDrawState( false );
		}
		
		// 目標アイテムを除外
		sManager.TargetItem.SetTargetItemButtonActive(false);
		
		// The first three tutorials hide every world-map menu button.
		if( tutorialsType == NorvaLix.TutorialsType2.StartTutorial ||
			tutorialsType == NorvaLix.TutorialsType2.Battle1_2 || tutorialsType == NorvaLix.TutorialsType2.Battle1_3 )
		{
			// 不要なメニュー表示を除外する
			for( int i = 0; i < sManager.WorldMapMenuButton.Length; i++ )
			{
				sManager.WorldMapMenuButton[i].SetActiveRecursively( false );
			}
		}
		else if( tutorialsType == NorvaLix.TutorialsType2.SlotRun || tutorialsType == NorvaLix.TutorialsType2.EquipChange ||
				 tutorialsType == NorvaLix.TutorialsType2.FinishTutorial )
		{
			// 不要なメニュー表示を除外する
			for( int i = 0; i < sManager.WorldMapMenuButton.Length - 1; i++ )
			{
				// This loop stops one short of the last button, and index 3 is then switched on
				// explicitly; with four buttons, that leaves only the last one visible.
				sManager.WorldMapMenuButton[i].SetActiveRecursively( false );
			}
			sManager.WorldMapMenuButton[3].SetActiveRecursively( true );
		}
	}
	
	/// <summary>
	/// アローを移動させる
	/// </summary>
	public void SetArrow()
	{
		// type selects a row of ArrowPos, ArrowType and PanelIndex, and -1 means no arrow. Other
		// tutorial types, and steps outside the listed cases (for example StartTutorial step 2),
		// keep -1 and hide the arrow.
		int type = -1;
		switch( tutorialsType )
		{
		case NorvaLix.TutorialsType2.StartTutorial:
			if( tutorialStep == 0 )
			{
				type = 0;
			}
			else if( tutorialStep == 1 )
			{
				type = 1;
			}
			break;
		case NorvaLix.TutorialsType2.Battle1_2:
			if( tutorialStep == 0 )
			{
				type = 2;
			}
			else if( tutorialStep == 1 )
			{
				type = 1;
			}
			else if( tutorialStep == 2 )
			{
				type = 3;
			}
			else if( tutorialStep == 3 )
			{
				type = 4;
			}
			break;
		case NorvaLix.TutorialsType2.Battle1_3:
			if( tutorialStep == 0 )
			{
				// Battle1_3 differs from Battle1_2 only at step 0 (row 5 instead of row 2); steps
				// 1 to 3 share rows 1, 3 and 4.
				type = 5;
			}
			else if( tutorialStep == 1 )
			{
				type = 1;
			}
			else if( tutorialStep == 2 )
			{
				type = 3;
			}
			else if( tutorialStep == 3 )
			{
				type = 4;
			}
			break;
		case NorvaLix.TutorialsType2.SlotRun:
			if( tutorialStep == 0 )
			{
				type = 6;
			}
			break;
		case NorvaLix.TutorialsType2.EquipChange:
			type = -1;
			break;
		}
		
		//アロー表示
		if( type != -1 )
		{
			// sManager.GUIType picks the column, and every row has two entries, so it must be 0 or
			// 1. Example: Battle1_2 at step 2 gives type 3, so with GUIType 1 the position is (50,
			// 4210, -600) under AllAnchor[3].
			Vector3 position = ArrowPos[type][sManager.GUIType];
			
			// The base panel is reparented to the chosen anchor, then its local position and scale
			// are reset, so the position passed to SetArrow is measured from that anchor's origin
			// at unit scale.
			sManager.ArrowBasePanel.transform.parent = sManager.AllAnchor[PanelIndex[type][sManager.GUIType]].transform;
			sManager.ArrowBasePanel.transform.localPosition = Vector3.zero;
			sManager.ArrowBasePanel.transform.localScale = Vector3.one;
			// ArrowType rows 0 to 5 are created with default entries, so they carry the enum's
			// default member; only the last row sets RIGHT.
			sManager.ArrowScript.SetArrow( ArrowType[ type ][ sManager.GUIType ], position );
		}
		//アロー削除
		else
		{
			sManager.ArrowScript.DisabledArrow();
		}
	}
	
	/// <summary>
	/// チュートリアルで遷移できるステージかどうか
	/// </summary>
	public bool TutorialStageCheck()
	{
		// False means the stage may not be left: either no tutorial is active, or one of the first
		// three tutorials is on the stage CheckTutorial assigned it (101, 102 or 103).
		if( tutorialsType == NorvaLix.TutorialsType2.None )
		{
			return false;
		}
		
		if( tutorialsType == NorvaLix.TutorialsType2.StartTutorial &&
			sManager.SelectStageID == 101 )
		{
			return false;
		}
		
		if( tutorialsType == NorvaLix.TutorialsType2.Battle1_2 &&
			sManager.SelectStageID == 102 )
		{
			return false;
		}
		
		if( tutorialsType == NorvaLix.TutorialsType2.Battle1_3 &&
			sManager.SelectStageID == 103 )
		{
			return false;
		}
		
		// True for any other tutorial type on any stage, and for the first three tutorials when a
		// different stage is selected.
		return true;
	}
	
	/// <summary>
	/// 次のチュートリアルステップに進める
	/// </summary>
	public void CheckNextTutorialStep()
	{
		// Only the first three tutorials advance; other types ignore the call. The step has no
		// upper bound, so moving past the mapped steps hides the arrow.
		if( !isTutorial )
		{
			return;
		}
		
		switch( tutorialsType )
		{
		case NorvaLix.TutorialsType2.StartTutorial:
		case NorvaLix.TutorialsType2.Battle1_2:
		case NorvaLix.TutorialsType2.Battle1_3:
			tutorialStep += 1;
			SetArrow();
			break;
		}
	}
	
	/// <summary>
	/// 前のチュートリアルステップに戻す
	/// </summary>
	public void BackTutorialStep()
	{
		if( !isTutorial )
		{
			return;
		}
		
		switch( tutorialsType )
		{
		case NorvaLix.TutorialsType2.StartTutorial:
			// From step 0 the step becomes -1, which SetArrow maps to no arrow.
			tutorialStep -= 1;
			SetArrow();
			break;
		case NorvaLix.TutorialsType2.Battle1_2:
		case NorvaLix.TutorialsType2.Battle1_3:
			// Going back from step 2 returns straight to step 0 and skips step 1; from step 3 or
			// step 1, it moves back by one.
			if( tutorialStep == 2 )
			{
				tutorialStep = 0;
			}
			else
			{
				tutorialStep -= 1;
			}
			SetArrow();
			break;
		}
	}
	
	/// <summary>
	/// チュートリアル終了をサーバに送信する
	/// </summary>
	public void SendFinishTutorial()
	{
		//チュートリアル終了をセットする
		GoeUserStatusManager.Instance.SetTutorialsList( 6 );
		
		//ユーザーのチュートリアルリストをサーバに送信
		CallBack.NetWorkCallBack netCallback = new CallBack.NetWorkCallBack( FinSaveUserTutorial );
		// Records completion locally with the argument 6, then saves the tutorial list. The chain
		// continues in FinSaveUserTutorial and then FinGetHelperList, which restores the map only
		// on success.
		GalreBexVariable.Instance.SaveUserTutorial( netCallback );
	}
	
	/// <summary>
	/// ユーザーチュートリアル送信終了
	/// </summary>
	/// <param name="eCode">E code.</param>
	private void FinSaveUserTutorial( GalreBex.ErrorCode eCode )
	{
		//サポーター情報を取得
		CallBack.NetWorkCallBack netCallback = new CallBack.NetWorkCallBack( FinGetHelperList );
		// Requests the helper list whatever eCode holds; only FinGetHelperList tests for s_OK.
		GalreBexVariable.Instance.GetHelperList( netCallback );
	}
	
	/// <summary>
	/// ヘルパーリスト取得終了
	/// </summary>
	/// <param name="eCode">E code.</param>
	private void FinGetHelperList( GalreBex.ErrorCode eCode )
	{
	    // On any other code nothing changes: isTutorial and tutorialsType keep their values and
	    // the UI stays as SetTutorialUI left it.
	    if( eCode == GalreBex.ErrorCode.s_OK )
		{
			//ヘルパーリストを再設定する
			sManager.ResetHelperList = true;
			
			//アローを非表示にする
			sManager.ArrowScript.DisabledArrow();
			
			//チュートリアル終了
			isTutorial = false;
			TutorialsType = NorvaLix.TutorialsType2.None;
			
			//ステージエリアを表示
			sManager.StageIconBaseScript.UpdateAreaDrawState( true );
			
			//ワールドマップのメニュー表示
			for( int i = 0; i < sManager.WorldMapMenuButton.Length; i++ )
			{
				// Turning on every button undoes both loops in SetTutorialUI.
				sManager.WorldMapMenuButton[i].SetActiveRecursively( true );
			}
			
			//カーソル位置を再設定する
			sManager.StageIconBaseMoveManager.UpdateCursorUI();
			
			//財宝船の生成
			StartCoroutine( CreateTreasureShip() );
			
			//目標アイテムを更新する
			sManager.TargetItem.SetTargetItemButtonActive( true );
		}
	}
	
	/// <summary>
	/// 財宝船を生成する
	/// </summary>
	private IEnumerator CreateTreasureShip()
	{
		//ローディング表示
		GoePopUpManager.Instance.DrawNowLoading();
		// Shows a loading popup and enables its collider for as long as the stage content is being
		// rebuilt.
		GoePopUpManager.Instance.UpdateCollider( true );
		
		// Raised here before the creators start, so the wait loop below also covers the treasure
		// ship.
		sManager.WaitCreateTreasureShip = true;
		
		// イベントステージを生成する
		StartCoroutine( sManager.StageIconBaseController.CreateEventStageIcon() );
		
		//特殊ステージを生成する
		sManager.SpecialRaidController.CreateSpecialRaidStage();
		
		// 財宝船を生成する
		sManager.TreasureShipController.CreateTreasureShip();
		
		//生成が終わるのを待つ
		while( sManager.WaitCreateEventStage || sManager.WaitCreateTreasureShip || sManager.WaitCreateSpecialRaid )
		{
			// Polls once per fixed update and continues only after all three sManager wait flags
			// read false.
			yield return new WaitForFixedUpdate();
		}
		
		// NEWイベントのマークを表示
		sManager.sMiscellaneous.CheckEventStageMark();
		
		// キャンペーンのマークを表示
		sManager.sMenuController.UpdateCampaignMark();
		
		//ローディング解除
		GoePopUpManager.Instance.UpdateCollider( false );
		GoePopUpManager.Instance.DrawSpace();
		
		// ステージリストの再描画チェック
		bool eventStageDisplayFlag = sManager.EventStageList.gameObject.activeSelf;
		
		// If the event stage list is inactive, it is enabled only for SetUpEventStageList and then
		// disabled again, so its visibility is unchanged.
		if( !eventStageDisplayFlag )
		{
			sManager.EventStageList.EnabledEvenstStageList();
		}
		
		sManager.EventStageList.SetUpEventStageList();
		
		if( !eventStageDisplayFlag )
		{
			sManager.EventStageList.DisabledEvenstStageList();
		}
		
		//該当ステージの達成チェックリストを再設定する
		GoeQuestAchievementManagerParamater.Instance.SetCheckAchievementWithStageIDList( sManager );
		
		// イベントフィーバーボーナスアイコンのプレハブを生成する
		sManager.WorldMapEventBuffIconController.CreateEventBuffIconLargeCategory();
		
		// レベルアップ達成リストボタンを更新する
		sManager.LvUpAchievementListButton.UpdateLvUpAchievementListButton();
		
		// 目標アイテムを更新する
		sManager.TargetItem.UpdateTargetItem();
		
		//技巧挑戦システムの準備が完了するまで待つ
		yield return StartCoroutine( sManager.TreasureChallengeSystemContoller.InitTreasureChallengeSystem() );
		
		//チュートリアル終了後のやるべきこと
		if( GoeDynamicStatusManager.Instance.AfterLoginBonus )
		{
			// Each pending After flag queues its phase in this fixed order, which sets the order
			// of the queued tasks.
			sManager.SetTask(  NorvaLix.STAGE_PHASE.LOGIN_BONUS );
		}
		
		if( GoeDynamicStatusManager.Instance.AfterInfoNum )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.NEW_INFO_NUM );
		}
		
		if( GoeDynamicStatusManager.Instance.AfterEnjoySlot )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP );
		}
		
		if( GoeDynamicStatusManager.Instance.AfterWorldMapEventBuffIconHelp )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.EVENT_ICON_HELP );
		}
		
		// 特殊ステージ説明(沿岸警備)
		sManager.sDecision.CheckSpecialRaidHelp();
		
		if( GoeDynamicStatusManager.Instance.AfterGrantEXPHelp )
		{
			sManager.SetTask( NorvaLix.STAGE_PHASE.GRANT_EXP_HELP );
		}
		
		if( GoeDynamicStatusManager.Instance.AfterLatestInfoDisplay )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY );
		}
		
		if( GoeDynamicStatusManager.Instance.AfterAdDisplay )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.AD_DISPLAY );
		}
		
		// All flags are cleared, including AfterSpecialRaidHelp, which is not queued here; raid
		// help goes through sDecision.CheckSpecialRaidHelp above instead.
		GoeDynamicStatusManager.Instance.AfterLoginBonus = false;
		GoeDynamicStatusManager.Instance.AfterInfoNum = false;
		GoeDynamicStatusManager.Instance.AfterEnjoySlot = false;
		GoeDynamicStatusManager.Instance.AfterWorldMapEventBuffIconHelp = false;
		GoeDynamicStatusManager.Instance.AfterSpecialRaidHelp = false;
		GoeDynamicStatusManager.Instance.AfterGrantEXPHelp = false;
		GoeDynamicStatusManager.Instance.AfterLatestInfoDisplay = false;
		GoeDynamicStatusManager.Instance.AfterAdDisplay = false;

		// Resumes the stage-effect sequence once the rebuild and task queueing have finished.
		sManager.sController.CheckNextStageEffect();
	}
	
	/// <summary>
	/// チュートリアルの合成画面へ遷移する
	/// </summary>
	public void GotoItemMixed()
	{
		// Leaves the tutorial and opens the mix screen without saving any completion to the
		// server.
		isTutorial = false;
		TutorialsType = NorvaLix.TutorialsType2.None;
		
		sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		sManager.OldPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
		sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
		// Drops the first entry of the sManager task list before the menu tap.
		sManager.GetTask().RemoveAt(0);
		sManager.sMenuController.TapMenuButton( "Mixed" );
	}
	
	/// <summary>
	/// チュートリアルの終了をサーバに送信する
	/// </summary>
	/// <param name="_type">チュートリアルタイプ.</param>
	/// <param name="_change">ステージ終了後に画面遷移するか.</param>
	public void SendFinishTutorial( NorvaLix.TutorialsType2 _type, bool _change )
	{
		// Both values are kept for FinSaveUserTutorial2, which reads them once the server replies.
		ChangeSceneType = _type;
		isChangeScene = _change;
		
		//チュートリアル終了をセットする
		GoeUserStatusManager.Instance.SetTutorialsList( (int)_type );
		
		//ユーザーのチュートリアルリストをサーバに送信
		CallBack.NetWorkCallBack netCallback = new CallBack.NetWorkCallBack( FinSaveUserTutorial2 );
		GalreBexVariable.Instance.SaveUserTutorial( netCallback );
	}
	
	/// <summary>
	/// ユーザーチュートリアル送信終了
	/// </summary>
	/// <param name="eCode">E code.</param>
	private void FinSaveUserTutorial2( GalreBex.ErrorCode eCode )
	{
	    // On any code other than s_OK nothing changes, and the tutorial stays active.
	    if( eCode == GalreBex.ErrorCode.s_OK )
		{
			//チュートリアル終了
			isTutorial = false;
			TutorialsType = NorvaLix.TutorialsType2.None;
			
			//画面遷移するか
			if( isChangeScene )
			{
				sManager.StagePhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
				sManager.OldPhase = NorvaLix.STAGE_PHASE.SELECT_STAGE;
				sManager.PopUpPhase = NorvaLix.STAGE_PHASE.NONE;
				// The screen-change path first resets all three phases to the stage-select state,
				// then drops the head task.
				sManager.GetTask().RemoveAt(0);
				
				// 残りのチュートリアルがあれば追加
				CheckRemainingTutorial();
				
				// CheckRemainingTutorial has already run, so a newly found tutorial and any queued
				// After tasks are in place before the menu screen opens.
				switch( ChangeSceneType )
				{
				case NorvaLix.TutorialsType2.MemberUpgrade:
					sManager.sMenuController.TapMenuButton( "MemberUpGrade" );
					break;
				case NorvaLix.TutorialsType2.SkillUpgrade:
					// SkillUpgrade and ItemUpgrade both open "EquipUpGrade", and MemberUpgrade and
					// MemberEquip both open "MemberUpGrade".
					sManager.sMenuController.TapMenuButton( "EquipUpGrade" );
					break;
				case NorvaLix.TutorialsType2.ItemUpgrade:
					sManager.sMenuController.TapMenuButton( "EquipUpGrade" );
					break;
				case NorvaLix.TutorialsType2.ItemMixed:
					sManager.sMenuController.TapMenuButton( "Mixed" );
					break;
				case NorvaLix.TutorialsType2.MemberEquip:
					sManager.sMenuController.TapMenuButton( "MemberUpGrade" );
					break;
				case NorvaLix.TutorialsType2.SearchSupporter:
					sManager.sMenuController.TapMenuButton( "Search" );
					break;
				}
			}
			//画面遷移しない
			else
			{
				// Without a screen change, the head task is dropped and the effect count is
				// checked, leaving the player on stage select.
				sManager.GetTask().RemoveAt(0);
				
				// 残りのチュートリアルがあれば追加
				CheckRemainingTutorial();
				
				sManager.sController.CheckEffectCount();
			}
		}
	}
	
	/// <summary>
	/// まだ残りのチュートリアルがあるかを確認する
	/// </summary>
	private void CheckRemainingTutorial()
	{
		// Re-selects the tutorial and lets sDecision act on it before any deferred popups are
		// queued.
		CheckTutorial();
		sManager.sDecision.CheckDrawTutorial();
		
		// Each After flag is queued and cleared only when no tutorial was found; otherwise it
		// stays set for a later pass.
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterLoginBonus )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.LOGIN_BONUS );
			GoeDynamicStatusManager.Instance.AfterLoginBonus = false;
		}
		
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterInfoNum )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.NEW_INFO_NUM );
			GoeDynamicStatusManager.Instance.AfterInfoNum = false;
		}
		
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterEnjoySlot )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.ENJOY_SLOT_POPUP );
			GoeDynamicStatusManager.Instance.AfterEnjoySlot = false;
		}
		
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterWorldMapEventBuffIconHelp )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.EVENT_ICON_HELP );
			GoeDynamicStatusManager.Instance.AfterWorldMapEventBuffIconHelp = false;
		}
		
		// Unlike CreateTreasureShip, this path queues SPECIAL_RAID_HELP directly.
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterSpecialRaidHelp )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.SPECIAL_RAID_HELP );
			GoeDynamicStatusManager.Instance.AfterSpecialRaidHelp = false;
		}
		
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterGrantEXPHelp )
		{
			sManager.SetTask( NorvaLix.STAGE_PHASE.GRANT_EXP_HELP );
			GoeDynamicStatusManager.Instance.AfterGrantEXPHelp = false;
		}
		
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterLatestInfoDisplay )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.LATEST_INFO_DISPLAY );
			GoeDynamicStatusManager.Instance.AfterLatestInfoDisplay = false;
		}
		
		if( !isTutorial && GoeDynamicStatusManager.Instance.AfterAdDisplay )
		{
			sManager.SetTask(  NorvaLix.STAGE_PHASE.AD_DISPLAY );
			GoeDynamicStatusManager.Instance.AfterAdDisplay = false;
		}
	}
	
	/// <summary>
	/// 最初のスキップに対する答え
	/// </summary>
	/// <param name="_skip">はい.</param>
	public void CheckSkipTutorial( bool _skip )
	{
		// Yes opens a second confirmation; no continues with the stage effects and leaves the
		// tutorial in place.
		if( _skip )
		{
			sManager.GenericMessagePopUp.CheckTutorialSkipSecond();
		}
		else
		{
			sManager.sController.CheckNextStageEffect();
		}
	}
	
	/// <summary>
	/// チュートリアルのスキップをセットする
	/// </summary>
	public void CheckSecondSkipTutorial()
	{
		// Calls SetTutorialsList for each integer from 1 through 6 inclusive, then saves.
		for( int i = 1; i <= 6; i++ )
		{
			GoeUserStatusManager.Instance.SetTutorialsList( i );
		}
		// Shares the FinSaveUserTutorial chain, so a successful skip restores the full world map
		// just as SendFinishTutorial() does.
		CallBack.NetWorkCallBack netCallback = new CallBack.NetWorkCallBack( FinSaveUserTutorial );
		GalreBexVariable.Instance.SaveUserTutorial( netCallback );
	}
}
