/*
 * Shows the cost pop-up before a stage starts. It fills in the coins or tickets needed and held,
 * the stage's info text, a discount badge and a boss danger badge, and then slides in. The OK tap
 * first checks a required character or weapon and then the balance. A shortfall opens an error
 * dialog whose callback closes back to stage selection, while success moves the phase on to backer
 * selection. Every close runs through one coroutine that plays the slide out, waits and then
 * deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class GoeNeedCoinPopUp : MonoBehaviour
{
	/// <summary>
	/// Coin and Ticket choose which balance is shown; TicketOnly shows ticket amounts but stops
	/// before the info text, badges and slide-in.
	/// </summary>
	public enum Mode{
		Coin = 0,
		Ticket,
		TicketOnly,
	}
	
	public UILabel HaveLabel, NeedLabel;
	public UILabel InfoLabel;
	public UILabel[] CoinTitleLabel;
	public UISprite[] IconCoin;
	public UISprite[] IconTicket;
	public UISprite Denger;
	
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	
	public GoeStageSelectManager sManager;
	
	public GoeCostOffPopUp CostOffPopUp;
	
	
	public TweenPosition tPosition;
	
	/// <summary>
	/// Hides the pop-up as soon as it loads, so it stays off until EnabledNeedCoinPopUp turns it
	/// back on.
	/// </summary>
	void Awake()
	{
		DisabledNeeCoinCPopUp();
	}
	
	public void EnabledNeedCoinPopUp()
	{
		gameObject.SetActiveRecursively(true);
		
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = true;
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = true;
	}
	
	public void DisabledNeeCoinCPopUp()
	{
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = false;
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = false;
		
		gameObject.SetActiveRecursively(false);		
	}
	
	
	/// <summary>
	/// False maps to Coin and true to Ticket; TicketOnly can be reached only through the other
	/// overload.
	/// </summary>
	public void SetUp(long _coin, bool isSecond)
	{
		Mode mode = Mode.Coin;
		if(isSecond) mode = Mode.Ticket;
		
		SetUp(_coin, mode);
	}
	
	public void SetUp(long _coin, Mode mode)
	{
		//コイン・チケットが必要であるパネルを消しておく
		for(int i=0; i<2; i++)
		{
			// Clears both icon pairs before the chosen mode turns one set back on; in TicketOnly
			// mode the coin icons are left as they were.
			if(mode != Mode.TicketOnly)
				IconCoin[ i ].enabled = false;
			IconTicket[ i ].enabled = false;
		}
		
		
		
		// Clear data is keyed by the stage ID as a string, and stageStatus stays null when there
		// is no table or no entry, which later erases the discount badge.
		Hashtable shash = GoeUserStatusManager.Instance.GetAllStageClearData();
  		StageStatusClass.StageStatusStr stageStatus = null;
		if(shash != null)
		{
			stageStatus = (StageStatusClass.StageStatusStr)shash[GoeDynamicStatusManager.Instance.SelectStageID.ToString()];
		}
		
		switch(mode)
		{
		case Mode.Coin:
			{
				NeedLabel.text = _coin.ToString();
				HaveLabel.text = GoeUserStatusManager.Instance.GetGold().ToString();
				
				CoinTitleLabel[0].text = GoeDataTableManager.Instance.GetText(2002039);
				CoinTitleLabel[1].text = GoeDataTableManager.Instance.GetText(2002040);
				
				
				for(int i=0; i<2; i++)	IconCoin[ i ].enabled = true;
				
			}break;
			
		case Mode.Ticket:
		case Mode.TicketOnly:
			{
				// The ticket modes read the required count from dynamic status, so _coin is used
				// only in Coin mode.
				NeedLabel.text = GoeDynamicStatusManager.Instance.NeedEventStageTicketNum.ToString();
				HaveLabel.text = GoeUserStatusManager.Instance.getTicket(true).ToString();
				
				CoinTitleLabel[0].text = GoeDataTableManager.Instance.GetText(2002080);
				CoinTitleLabel[1].text = GoeDataTableManager.Instance.GetText(2002081);
	
				
				for(int i=0; i<2; i++)	IconTicket[ i ].enabled = true;
				
			}break;
		}
		
		// TicketOnly returns here, so no info text, badges or slide-in are set up by this call.
		if(mode == Mode.TicketOnly) return;
		
		
		GoeTableData stagedatas = GoeDataTableManager.Instance.GetTableData("stagedatas");
		int stageId = GoeDynamicStatusManager.Instance.SelectStageID;;
		if(stagedatas.ContainsId( stageId ))
		{
			int text_id = 0;
			// Coin reads event_stage_text and Ticket reads event_stage_text_second; the default
			// case also uses the Coin column.
			switch(mode)
			{
			default:
			case Mode.Coin:
				
				text_id = stagedatas.GetIntFromId( stageId, "event_stage_text" );
				break;
				
			case Mode.Ticket:
				
				text_id = stagedatas.GetIntFromId( stageId, "event_stage_text_second" );
				break;
			}
			
			InfoLabel.text = GoeDataTableManager.Instance.GetText( text_id );
			
			
			// The percent is shown only in Coin mode with a nonzero RatioEnt, so a RatioEnt of 30
			// gives SetPercent(30, false). Every other case erases it, so no value from an earlier
			// stage is left showing.
			if(CostOffPopUp) 
			{
				if(stageStatus != null)
				{
					if(mode == Mode.Coin)
					{
						int ratio = stageStatus.RatioEnt;
						if(ratio != 0)
						{
							CostOffPopUp.SetPercent(ratio, false);
						}
						else CostOffPopUp.ErasePercent();
					}
					else CostOffPopUp.ErasePercent();
				}
				else CostOffPopUp.ErasePercent();
			}
			
			int bossId = 0;
			// bossId stays 0 when the table lacks the boss column, and that skips the danger
			// lookup.
			if( stagedatas.ContainsKey("stage_boss_id") ) 
				bossId = stagedatas.GetIntFromId( stageId, "stage_boss_id" );
			
			
			//表示を消しておく
			if(Denger) Denger.enabled = false;
			
			// The badge was hidden just above and comes back only for a Danger or UltraDanger boss
			// found in enemys; the two sprites get widths of 122 and 170 at the same height of 61.
			if(bossId != 0)
			{
				GoeTableData enemyData = GoeDataTableManager.Instance.GetTableData("enemys");
				if( enemyData.ContainsId( bossId ) ) 
				{
					NorvaLixExBossGUI.DangerTypes dangerType = NorvaLixExBossGUI.GetDangerType(false, bossId );
					if(dangerType == NorvaLixExBossGUI.DangerTypes.UltraDanger)
					{
						if(Denger)
						{
							Denger.enabled = true;
							Denger.spriteName = "ic_danger2";
							Denger.transform.localScale = new Vector3(170, 61, 1.0f);
						}
					}
					else if(dangerType == NorvaLixExBossGUI.DangerTypes.Danger)
					{
						if(Denger)
						{
							Denger.enabled = true;
							Denger.spriteName = "ic_danger";
							Denger.transform.localScale = new Vector3(122, 61, 1.0f);
						}
					}
				}
			}
		}
		else
		{
			if(Denger) Denger.enabled = false;
		}
		tPosition.Play(true);
	}
	
	public void SetNeedNum(int num)
	{
		if(num < 0) return;
		
		if(NeedLabel != null)
		{
			NeedLabel.text = num.ToString();
		}
	}
	
	public void SetInfoTextID(int text_id)
	{
		if(text_id < 0) return;
		
		if(InfoLabel != null)
		{
			InfoLabel.text = GoeDataTableManager.Instance.GetText( text_id );	
		}
	}
	
	public void TapOKButton()
	{
		// A running tween means the pop-up is still sliding, so the tap is dropped; a StageNeedNPC
		// of -1 skips the requirement check below.
		if(tPosition.enabled == true) return;
		
		
		//必要キャラが設定されてるなら、チェック
		if(sManager.StageNeedNPC != -1)
		{
			//所持武器
			bool isHaveWeapon = false;
			
			//一般キャラの判定
			if(!GoeGenericFunction.Instance.CheckTransJobCategory( sManager.StageNeedNPC ))
			{
				// Ordinary categories pass if the item is in the inventory at all, while
				// job-change categories go through CheckPlayerTransWeapon.
				GoeInventoryInfo invinfo = GoeUserStatusManager.Instance.GetItemInfo( sManager.StageNeedNPC );
				if(invinfo != null) isHaveWeapon = true;
			}
			else
			{
				isHaveWeapon = CheckPlayerTransWeapon( sManager.StageNeedNPC );
			}
			
			if( isHaveWeapon == false )
			{
				// The job-change dialog also passes the category's text as an argument for its
				// message.
				CallBack.CallBack callBack = new CallBack.CallBack(CloseNeedCoinError);
				
				if( GoeGenericFunction.Instance.CheckTransJobCategory( sManager.StageNeedNPC ) == false )
				{
					GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000058);
				}
				else
				{
					ArrayList extraArray = new ArrayList();
					extraArray.Add( GoeDataTableManager.Instance.GetText( sManager.StageNeedNPC ) );
						
					GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000090, extraArray);
				}
				return;
			}
		}
		
		
		//コインチェック
		if(sManager.EventStageisSecond)
		{
			// This branch follows sManager.EventStageisSecond, not the mode given to SetUp, so the
			// two must agree for the shown amounts to match this check.
			if(GoeDynamicStatusManager.Instance.NeedEventStageTicketNum > GoeUserStatusManager.Instance.getTicket( true ))
			{
				CallBack.CallBack callBack = new CallBack.CallBack(CloseNeedCoinError);
			
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000066);
			
				return;
			}
		}
		else //コインチェック
		{
			if(sManager.StageNeedCoin > GoeUserStatusManager.Instance.GetGold())
			{
				CallBack.CallBack callBack = new CallBack.CallBack(CloseNeedCoinError);
			
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000017);
			
				return;
			}
		}
		
		
		// Success closes with isSelectStage false, which leaves the stage-select mask and dragging
		// as they are.
		sManager.sMenuController.SetWaitTapBackButton();
		sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_BACKER, NorvaLix.STAGE_PHASE.SELECT_BACKER);
		
		StartCoroutine(CloseNeedPopUp(false));
		
	}
	
	/// <summary>
	/// Matches the category itself or the category plus 200, so category 5 passes if either 5 or
	/// 205 is held.
	/// </summary>
	private bool CheckPlayerTransWeapon(int category)
	{
	    //transJobCategory
		if(GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.IndexOf( category ) != -1)
		{
			return true;	
		}
		
		//修正：転職カテゴリの武器解除
		if(GoeDynamicStatusManager.Instance.HavePlayerTransWeapon.IndexOf( category + 200 ) != -1)
		{
			return true;
		}

		//所持していない場合
		return false;
	}
	
	
	public void TapCancelButton()
	{
		if(tPosition.enabled == true) return;
		
		StartCoroutine(CloseNeedPopUp(true));
	}
	
	/// <summary>
	/// With isSelectStage true, the coroutine removes the mask, re-enables dragging and returns the
	/// phase to SELECT_STAGE before the slide out. The 0.31 second wait then lets the reverse tween
	/// play before the object is deactivated.
	/// </summary>
	IEnumerator CloseNeedPopUp(bool isSelectStage)
	{
		if(isSelectStage)
		{
			sManager.UpdateMask(false);
			sManager.UpdateDragStageState(true);
			
			sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
		}
		
		tPosition.Play(false);
		
      	sManager.sMenuController.SetWaitTapBackKey();
		
		yield return new WaitForSeconds(0.31f);
		
		
		DisabledNeeCoinCPopUp();
	}
	
	private void CloseNeedCoinError(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		StartCoroutine(CloseNeedPopUp(true));
	}
}
