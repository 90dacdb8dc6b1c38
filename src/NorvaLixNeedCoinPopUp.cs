/*
 * Fills the entry-cost popup for a stage: the required and held amounts, title labels, cost icons,
 * the event description, an admission discount and a boss danger mark. SetUp chooses between a
 * coin layout and a ticket layout and reads gold or ticket counts from the user status manager.
 * For every mode except TicketOnly, it also looks up the selected stage in the stagedatas table
 * for the description text, the discount percentage and the boss id. The other public methods
 * adjust single parts afterwards: the needed count, the description, the title, and which of the
 * OK and Buy buttons sits on screen.
 */
using UnityEngine;
using System.Collections;

// イベントステージで入る時の消費チケット表示
public class NorvaLixNeedCoinPopUp : MonoBehaviour
{
	public enum Mode
	{
		Coin,		// 通常のコイン挑戦ステージ
		Ticket,		// 通常のコイン + チケットを必要とするステージ
		TicketOnly,	// チケットのみのイベントステージ
	}

	// チケット表示
	public UILabel		HaveLabel;
	public UILabel		NeedLabel;
	
	// チケット表示2
	public UILabel		HaveLabel2;
	public UILabel		NeedLabel2;
	
	// チケット説明欄
	public UILabel		InfoLabel;
	//ポップアップタイトル
	public UILabel		titleLabel;
	
	public UILabel[]	CoinTitleLabel;
	public UISprite[]	IconCoin;
	public UISprite[]	IconTicket;
	public GoeCostOffPopUp	CostOffPopUp;		// 割引表示
	public UISprite		Denger;
	
	public int needTicketNum = 1;
	
	public BoxCollider	OKButtonCollider;
	public BoxCollider	BuyButtonCollider;
	
	public GameObject OKButtonObject;
	public GameObject BuyButtonObject;
	
	public void SetUp( long _coin, bool isSecond )
	{
		GoeNeedCoinPopUp.Mode mode = GoeNeedCoinPopUp.Mode.Coin;
		
		// This overload maps false to the coin layout and true to the ticket layout; TicketOnly
		// can be reached only through the Mode overload.
		if( isSecond ) mode = GoeNeedCoinPopUp.Mode.Ticket;

		SetUp( _coin, mode );
	}
	
	public void SetUp( long _coin, GoeNeedCoinPopUp.Mode mode )
	{
		for( int i = 0; i < 2; i++ )
		{
			// Icons start hidden, except coin icons in TicketOnly mode, which keep their current
			// state; the switch below re-enables the set that fits the mode. Both icon arrays need
			// at least two entries.
			if( mode != GoeNeedCoinPopUp.Mode.TicketOnly && IconCoin != null && IconCoin[i] != null ) IconCoin[i].enabled = false;
			if( IconTicket != null && IconTicket[i] != null ) IconTicket[i].enabled = false;
		}
		
		System.Collections.Hashtable clearList = GoeUserStatusManager.Instance.GetAllStageClearData();		// クリア済みステージリスト
		StageStatusClass.StageStatusStr sdata = null;														// そのステージのクリア情報
		if( clearList != null ) sdata = (StageStatusClass.StageStatusStr)clearList[GoeDynamicStatusManager.Instance.SelectStageID.ToString()];

		switch( mode )
		{
		case GoeNeedCoinPopUp.Mode.Coin:
			if( NeedLabel != null ) NeedLabel.text = _coin.ToString();
			
			if( HaveLabel != null )
			{
				HaveLabel.text = GoeUserStatusManager.Instance.GetGold().ToString();
			}
			
			if( CoinTitleLabel[0] != null ) {
				CoinTitleLabel[0].text = GoeDataTableManager.Instance.GetText(2002039);
			}
			
			if( CoinTitleLabel[1] != null ) {
				CoinTitleLabel[1].text = GoeDataTableManager.Instance.GetText(2002040);
			}
			
			for( int i = 0; i < 2; i++ )
				if( IconCoin != null && IconCoin[i] != null ) IconCoin[i].enabled = true;
			break;
		case GoeNeedCoinPopUp.Mode.Ticket:
		case GoeNeedCoinPopUp.Mode.TicketOnly:
			// Ticket and TicketOnly share one layout: both needed labels show the event ticket
			// requirement, and the two held labels show the two different ticket counts.
			if( NeedLabel != null ) NeedLabel.text = GoeDynamicStatusManager.Instance.NeedEventStageTicketNum.ToString();
			if( HaveLabel != null ) HaveLabel.text = GoeUserStatusManager.Instance.getTicket(true).ToString();
			
			if( NeedLabel2 != null ) NeedLabel2.text = GoeDynamicStatusManager.Instance.NeedEventStageTicketNum.ToString();
			if( HaveLabel2 != null ) HaveLabel2.text = GoeUserStatusManager.Instance.getContinueTicket().ToString();
			
			if( CoinTitleLabel[0] != null ) {
				CoinTitleLabel[0].text = GoeDataTableManager.Instance.GetText(2002080);
			}
			
			if( CoinTitleLabel[1] != null ) {
				CoinTitleLabel[1].text = GoeDataTableManager.Instance.GetText(2002081);
			}

			for( int i = 0; i < 2; i++ )
				if( IconTicket != null && IconTicket[i] != null ) IconTicket[i].enabled = true;
			break;
		}
		
		// TicketOnly stops here, leaving the description, discount and danger mark as they already
		// were.
		if( mode == GoeNeedCoinPopUp.Mode.TicketOnly ) return;		
		
		// イベントステージ説明表示
		GoeTableData stageTable = GoeDataTableManager.Instance.GetTableData("stagedatas");
		int stageid = GoeDynamicStatusManager.Instance.SelectStageID;

		// ステージ情報
		if( stageTable.ContainsId(stageid) )
		{
			int text_id = 0;
			switch( mode )
			{
			// Coin and any other value read the first description column; Ticket reads the second.
			case GoeNeedCoinPopUp.Mode.Coin : default : text_id = stageTable.GetIntFromId( stageid, "event_stage_text" ); break;
			case GoeNeedCoinPopUp.Mode.Ticket :         text_id = stageTable.GetIntFromId( stageid, "event_stage_text_second" ); break;
			}
			if( InfoLabel != null ) InfoLabel.text = GoeDataTableManager.Instance.GetText(text_id);
			
			// 所持コインが必要なステージでは入場料割引値表示　事前にデータの有効性を確かめておいてから呼び出すこと
			if( CostOffPopUp )
			{
				if( mode == GoeNeedCoinPopUp.Mode.Coin )
				{
					int offper = stageTable.GetIntFromId( stageid, "off_stage_admission_value" );
					// A percentage of 0 means no discount, so the label is erased rather than
					// showing 0.
					if( offper != 0 ) CostOffPopUp.SetPercent( offper, false );
					else              CostOffPopUp.ErasePercent();
				}
				else
				{
					CostOffPopUp.ErasePercent();
				}
			}
			
			// ボスいるか調べて危険度マーク付ける
			int _bossId = 0;
			// The column is checked first; if the table has no boss column, the boss id stays 0
			// and no mark is shown.
			if( stageTable.ContainsKey( "stage_boss_id" ) ) _bossId = stageTable.GetIntFromId( stageid, "stage_boss_id" );		// ボスの敵ID
			if( Denger ) Denger.enabled = false;		// とりあえず隠しといて
			if( _bossId != 0 && GoeDataTableManager.Instance.ContainsId("enemys", _bossId) )	// ボスの情報が有効ならば
			{
				NorvaLixExBossGUI.DangerTypes _dangerType = NorvaLixExBossGUI.GetDangerType( false, _bossId );
				
				if( _dangerType == NorvaLixExBossGUI.DangerTypes.UltraDanger )
				{
					if( Denger )
					{
						Denger.enabled = true;
						Denger.spriteName = "ic_danger2";
						// The two danger sprites are scaled to different widths, 170 and 122, at
						// the same height of 61.
						Denger.transform.localScale = new Vector3(170,61,1);		// 画像サイズが違うので拡大させとく
					}
				}
				else if( _dangerType == NorvaLixExBossGUI.DangerTypes.Danger )
				{
					if( Denger )
					{
						Denger.enabled = true;
						Denger.spriteName = "ic_danger";
						Denger.transform.localScale = new Vector3(122,61,1);
					}
				}
			}
			
		}
		else if( Denger )
		{
			Denger.enabled = false;
		}
	}
	
	public void SetNeedNum( int num )
	{
		// Negative counts are ignored; a valid count is stored for UpdateOkAndBuyButton and
		// written to both needed labels.
		if( num < 0 ) return;
		
		needTicketNum = num;
				
		if( NeedLabel != null ) NeedLabel.text = num.ToString();
		if( NeedLabel2 != null ) NeedLabel2.text = num.ToString();
	}
	
	public void SetInfoTextID( int text_id )
	{
		if( text_id < 0 ) return;
		
		if( InfoLabel != null ) InfoLabel.text = GoeDataTableManager.Instance.GetText(text_id);
	}
	
	public void setTitleLabelText( string text )
	{
		if( string.IsNullOrEmpty( text ) ) return;
		
		// Null or empty titles are ignored, and the label is only reassigned when its text
		// actually changes.
		if( titleLabel != null && titleLabel.text != text ) titleLabel.text = text;
	}
	
	public void UpdateOkAndBuyButton()
	{
		int num = GoeUserStatusManager.Instance.getTicket(true);
		
		// Buttons are swapped by position rather than by activation: the unusable one moves far
		// off screen and the other takes the shared spot. For example, 0 tickets held with
		// needTicketNum 1 shows Buy.
		if( num < needTicketNum )
		{
			if( OKButtonObject != null ) OKButtonObject.transform.localPosition = new Vector3(-5000,-5000,-5000);
			if( BuyButtonObject != null ) BuyButtonObject.transform.localPosition = new Vector3(-180,-210,-20);
		}
		else
		{
			if( OKButtonObject != null ) OKButtonObject.transform.localPosition = new Vector3(-180,-210,-20);
			if( BuyButtonObject != null ) BuyButtonObject.transform.localPosition = new Vector3(-5000,-5000,-5000);
		}
	}
}
