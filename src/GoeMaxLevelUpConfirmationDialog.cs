/*
 * Shows a confirmation dialog that raises one NPC as many levels as the player's gold and the
 * level caps allow in a single step. DrawMaxLevelUpConfirmationDialog picks the starting level and
 * then has CheckMaxUpLevel simulate level-ups one at a time. The simulation writes its result into
 * the shared fields Level, NeedGold and NowGold. If no level can be gained, an OK error popup
 * appears instead of the dialog. TapOkButton passes those fields to the parent's
 * FinLevelUpNPCOther and then closes through TapCancelButton. Both tap handlers do nothing while
 * the parent's back-effect wait, started for 0.32s on open and close, is running.
 */
using System;
using System.Collections;
using UnityEngine;
using MainRecvResultStruct;
using CommonStatusRecvResultStruct;
using DRABETRO.PXmlrpc;


//最大レベルまでアップボタンで表示されるダイアログ。
//Lvアップ確認に似ているので、そこを編集しました

public class GoeMaxLevelUpConfirmationDialog : MonoBehaviour {
	/// <summary>
	/// Values 1 to 3 line up with the codes CheckMaxUpLevelRecursion returns: level cap,
	/// player-level limit and not enough gold.
	/// </summary>
	private enum ERROR_TYPE {
		LV_MAX = 1,
		PLAYER_LV,
		NEED_COIN,
	}
	public BriterenNPCUpgradeFrame NPCUpgradeFrame;
	
	//コスト軽減表示用
	public GoeCostOffPopUp CostOffPopUp;
	
	//ダイアログの Tween 設定
	public TweenPosition tPosition;
	
	//ダイアログのタイトル
	public UILabel Title;
	
	//レベルの表示
	public UILabel BeforeLevel;		//レベルアップ前
	public UILabel AfterLevel;		//レベルアップ後
	
	//コインの表示
	public UILabel NeedCoin;		//必要なコイン量
	public UILabel NowCoin;			//今持ってるコーン量
	
	//ダイアログを出力しているか
	public bool isDrawMaxLevelUpConfirmationDialog = false;
	
	//転職済みか
	private bool isTrans = false;

	/// <summary>
	/// These hold the simulation result: the target level, the total cost, and the gold left after
	/// paying it. TapOkButton reads them as they were left by the last
	/// DrawMaxLevelUpConfirmationDialog call.
	/// </summary>
	private long NeedGold;
	private long NowGold;
	private int Level;

	/// <summary>
	/// Kept so TapOkButton can name the same NPC slot and class when it commits.
	/// </summary>
	private int NowIndex;
	private GoeNPCSortClass SelectClass;

	//Lvアップするための処理
	public void DrawMaxLevelUpConfirmationDialog(GoeNPCSortClass Class,int _index){
		NowIndex =_index;
		SelectClass = Class;

		//Lvをもとめる
		isTrans = false;
		int BeforeLv=0;
		
		// Transferred-job characters level from tLV and are priced from the t_npc_gold column;
		// others use LV and npc_gold.
		if(GoeGenericFunction.Instance.CheckTransJobCategory(Class.JobID))
		{	BeforeLv = Class.tLV;
			isTrans = true;
		}
		else
		{	BeforeLv = Class.LV;
			isTrans = false;
		}

		//MaxLvを求める
		int Type =CheckMaxUpLevel(BeforeLv,isTrans);

		// Level only rises when a step succeeds, so equality means the very first step already
		// failed.
		if(Level<=BeforeLv)
		{	//エラーダイアログを出力
			System.Collections.ArrayList argList = new System.Collections.ArrayList();
			// NPCLvUpperLimit is passed as the text argument whichever error text is chosen.
			argList.Add(GoeDynamicStatusManager.Instance.NPCLvUpperLimit);
			int TextID=0;
			if(Type==1) TextID=20000069;
			else if(Type==2)TextID=20000068;//0221戦闘・ストーリー・NPC強化、NPC限界突破で転職可能なキャラクターが出た際に想定レベルが９０では無いため、エラーが出てしまう為対応
			else if(Type==3)TextID=20000000;
			CallBack.CallBack CallEventFunc = new CallBack.CallBack(ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallEventFunc, TextID, argList);
			
			return;
		}

		isDrawMaxLevelUpConfirmationDialog = true;
		
		//タイトル
		string name = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", Class.ID, "text"));
		string title =GoeDataTableManager.Instance.GetText(2017154);
		// The title text has its %s placeholder swapped for the item's display name.
		Title.text = title.Replace("%s",name);

		//レベルの表示
		BeforeLevel.text = BeforeLv.ToString();
		AfterLevel.text = Level.ToString();
		
		//必要なコインの表示
		NeedCoin.text = GoeGenericFunction.Instance.PutACommaInNumbers(NeedGold);
		// This shows the gold held now, not the remainder left in NowGold after the level-ups.
		NowCoin.text = GoeGenericFunction.Instance.PutACommaInNumbers(NPCUpgradeFrame.Parent.GetNowGold());
		
		//コスト軽減管理
		UpdteCostOffPopUp(Class.JobID);

		//裏を暗くする
		NPCUpgradeFrame.Parent.UpdateMask(true);
		
		//ダイアログ表示
		tPosition.Play(true);

		NPCUpgradeFrame.Parent.WaitBackEffectFunctionFromOther(0.32f);
	}

	//最大いくつまでアップできるかを求める( 条件差はあるがmaxL-1 )
	//ミックスアップの算出え参考です
	private int CheckMaxUpLevel(int NowLevel,bool isTrans)
	{
		NeedGold=0;
		NowGold=NPCUpgradeFrame.Parent.GetNowGold();
		Level=NowLevel;

		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("levelups");

		return CheckMaxUpLevelRecursion(tdata,isTrans);

	}

	//DoTween等の関係上再帰にしている
	private int CheckMaxUpLevelRecursion(GoeTableData tdata,bool isTrans){

		long NeedGold_Lvup = 0;
		
		//必要なコインを計算
		if(isTrans){
			NeedGold_Lvup = tdata.GetIntFromId(Level, "t_npc_gold");
		}else{
			NeedGold_Lvup = tdata.GetIntFromId(Level, "npc_gold");
		}
		
		// Each step's raw table cost passes through NPCUpgradeFrame.GetNeedCoin before it is
		// compared or summed.
		long CalcNeedGold = NPCUpgradeFrame.GetNeedCoin(NeedGold_Lvup);


		// The checks run in this order, and the recursion only ends at one of these three returns.
		// For example, start at Level 10 with 500 gold and step costs of 100, 150 and 300. Level
		// 10 costs 100, leaving 400 at Level 11. Level 11 costs 150, leaving 250 at Level 12.
		// Level 12 costs 300, which is more than 250, so it returns 3 with Level 12 and NeedGold
		// 250.
		if(Level>=GoeDynamicStatusManager.Instance.MaxCharaLV)
		{
			//エラーダイアログを出力
			return 1;//LvMax
		}
		else if(Level>= (GoeUserStatusManager.Instance.GetLevel() + GoeDynamicStatusManager.Instance.NPCLvUpperLimit))
		{
			//エラーダイアログを出力
			return 2;//プレイヤーLv*Lv10アップ限度
		}
		else if(CalcNeedGold>NowGold)//NeedCoin は今持っているコインより大きいか
		{
			return 3;//お金足りない
		}

		// Commit the step only after every check passed, so a failed step leaves Level and the
		// totals untouched.
		Level++;
		NeedGold+=CalcNeedGold;
		NowGold-=CalcNeedGold;
		return CheckMaxUpLevelRecursion(tdata,isTrans);
	}
	
	//コスト軽減管理
	public void UpdteCostOffPopUp(int JobID)
	{
		//閉じる
		CostOffPopUp.ErasePercent();
		
		//コスト軽減が無いならこの先は必要無い
		if(!GoeDynamicStatusManager.Instance.MemberUpGradeCostOff )return;

		//コスト軽減パッチか
		if(GoeDynamicStatusManager.Instance.MemberUpGradeCostOffPatch){

			// 999 selects a per-job ratio from the levelups_ratio table; any other value is shown
			// as a flat percentage.
			if(GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal==999){
				GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("levelups_ratio");
				
				//テーブルが存在しているか確認
				if(tableData.ContainsId(JobID)){
					// The popup is filled only if both the job's row and the lvup_ratio column
					// exist; otherwise it stays erased.
					if(tableData.ContainsKey("lvup_ratio"))
					{
						int val = tableData.GetIntFromId(JobID,"lvup_ratio");
						CostOffPopUp.SetPercent(val, false);
					}
				}
			}else{
				CostOffPopUp.SetPercent(GoeDynamicStatusManager.Instance.MemberUpGradeCostOffVal, false);
			}
		
		}else{
			//ダミー表記
			CostOffPopUp.SetPercent(GoeDynamicStatusManager.Instance.MemberUpGradeCostOffValGM, false);
		}
		
	}
	
	/// <summary>
	/// Whatever button type arrives, the error popup is simply removed.
	/// </summary>
	void ErrorCallBack( NorvaLix.CallBackType Type){
		GoePopUpManager.Instance.RemoveDialog();
	}

	//クリック時----------------------------
	void TapOkButton()
	{
		//連打防止-------------
		if (NPCUpgradeFrame.Parent.GetWaitBackEffect())return;
		//---------------------
		
		NPCUpgradeFrame.Parent.FinLevelUpNPCOther( NowIndex, SelectClass, isTrans, Level, NowGold, NeedGold);

		//--------------------
		//閉じる
		TapCancelButton();
		//--------------------
	}
	/// <summary>
	/// Also called by TapOkButton after the commit, so the same tap guard and close steps apply
	/// there.
	/// </summary>
	public void TapCancelButton()
	{
		//連打防止-------------
		if (NPCUpgradeFrame.Parent.GetWaitBackEffect())return;
		//---------------------
		
		isDrawMaxLevelUpConfirmationDialog = false;
		
		//裏を暗くする
		NPCUpgradeFrame.Parent.UpdateMask(false);
		
		//ダイアログを閉じる
		tPosition.Play(false);

		NPCUpgradeFrame.Parent.WaitBackEffectFunctionFromOther(0.32f);
	}
}
