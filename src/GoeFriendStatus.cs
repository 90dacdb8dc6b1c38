/*
 * Shows one friend's full status popup and carries out its actions through the GoeFriendList that
 * owns it. SetFriendStatus fills the labels and keeps the friend code that deletion needs later,
 * while Update cycles the parameter panels on a timer. The message, present and back buttons just
 * call the list. Delete asks for confirmation and sends a ban request with the friend code. On
 * success it erases the local friend data and refreshes the list before going back.
 */
using UnityEngine;

public class GoeFriendStatus : GoeFriendListPopUpBase 
{
	public NorvaLixRouletteIcon	Icon;
	public UILabel	Honor;
	public UILabel	PlayerName;
	public UILabel	Atk;
	public UILabel	Hp;
	public UILabel	TwitterAccount;
	public UILabel	FacebookAccount;


	public UILabel	MessageButtonLabel;
	public UILabel	PresentButtonLabel;
	public UILabel	DeleteButtonLabel;
	public UILabel	AvatarParamLabel;
	public UILabel	SupporterLabel;
	public UILabel	PrincessSkillName;
	
	public GoeFriendList 	FriendList;
	public UIPanel[] 		ParamPanel;
	
	private string			FriendCD = null;
	private int				type = 0;
	private float			Cnt = 0;
	
	/// <summary>
	/// Every ParamChangeWaitTime seconds the next panel is shown in turn; with three panels, type
	/// runs 0, 1, 2, 0. Resetting Cnt to zero drops any overshoot, so each period starts fresh.
	/// </summary>
	void Update()
	{
		Cnt += Time.deltaTime;
		if( Cnt >= GoeDynamicStatusManager.Instance.ParamChangeWaitTime )
		{
			for( int i = 0 ; i < ParamPanel.Length ; i++ )
			{
				ParamPanel[i].enabled = false;
			}
			Cnt = 0;
			type++;
			
			if( type >= ParamPanel.Length )
			{
				type = 0;
			}
			ParamPanel[type].enabled = true;
		}	
	}
	
	/// <summary>
	/// A null Str leaves every label and the stored friend code as they were.
	/// </summary>
	public void SetFriendStatus( GoeFriendStatusClass.FriendStatusStr Str )
	{
		
		if( Str != null )
		{
			
			PlayerName.text		= Str.UserName;
			
			int TitleNameParam	= Str.TitleNameID;
			Honor.text = GoeGenericFunction.Instance.GetTitleName( TitleNameParam );
			Atk.text			= Str.Atk.ToString();
			Hp.text				= Str.HP.ToString();
			
			// A connected account with an empty name shows text 4000052, and an unconnected one
			// shows text 4000053, both indented by four spaces. The Facebook label below follows
			// the same rules.
			if( Str.TwitterConnect == 1 )
			{
				string s = Str.TwitterName;
				if( s.Length != 0 )
				{
					TwitterAccount.text = s;
				}
				else
				{
					TwitterAccount.text = "    "+GoeDataTableManager.Instance.GetText( 4000052 );
				}
			}
			else
			{
				TwitterAccount.text = "    "+GoeDataTableManager.Instance.GetText( 4000053 );
			}
			if( Str.FaceBookConnect == 1 )
			{
				string s = Str.FaceBookName;
				if( s.Length != 0 )
				{
					FacebookAccount.text = s;	
				}
				else
				{
					FacebookAccount.text = "    "+GoeDataTableManager.Instance.GetText( 4000052 );	
				}
			}
			else
			{
				FacebookAccount.text = "    "+GoeDataTableManager.Instance.GetText( 4000053 );
			}
			
			//ステータス
			Icon.SetLevel( Str.Level );
			Icon.SetIconJob( Str.JobID );
			
			AvatarParamLabel.text = GoeDataTableManager.Instance.GetText( 4000052 );
			if( Str.PrincessID != 0 )
			{
				GoeTableData princess_table_data = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
				GoeTableData item_table_data = GoeDataTableManager.Instance.GetTableData("itemdatas");
				// The avatar label is replaced only when the ID exists in both tables and the
				// item's power_lv column for the current level is positive.
				if (princess_table_data.ContainsId(Str.PrincessID) && item_table_data.ContainsId(Str.PrincessID))
				{
					int param = item_table_data.GetIntFromId(Str.PrincessID, "power_lv" + Str.PrincessLV);
					if (param > 0)
					{
						string param_text = GoeDataTableManager.Instance.GetText(princess_table_data.GetIntFromId(Str.PrincessID, "param_text"));
						param_text = param_text.Replace("%d", param.ToString());
						AvatarParamLabel.text = param_text;
					}
				}
			}
			int SupporterID = Str.SupporterID;
			if( SupporterID != 0 )
			{
				GoeTableData supporter_table_data = GoeDataTableManager.Instance.GetTableData("supporter_data");
				int supporter_skill = GoeDataTableManager.Instance.GetSupporterDataID(SupporterID, Str.SupporterLV);
				SupporterLabel.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel( SupporterID, Str.SupporterLV );
			}
			else
			{
				SupporterLabel.text = GoeDataTableManager.Instance.GetText( 4000052 );
			}
			
			PrincessSkillName.text	= GoeDataTableManager.Instance.GetText(4000052);
			if ( GoeGenericFunction.Instance.CheckItemRankIsOver8( Str.PrincessID ) == true )
			{
				PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(Str.PrincessID);
			}
			
			if( ParamPanel.Length > 0 )
			{
				for( int i = 0 ; i < ParamPanel.Length ; i++ )
				{
					ParamPanel[i].enabled = false;
				}
				ParamPanel[0].enabled = true;
			}
			
			// Kept so DeleteCheck can name the friend after the dialog closes.
			FriendCD = Str.FriendCode;
		}
	}	
	
	//戻る
	public void TapBackButton()
	{
		FriendList.TapBackButton(0);
	}
	
	//メッセージを送る
	public void TapMessageButton()
	{
		FriendList.TapPopUpButton(1);	
	}
	//プレゼントを送る
	public void TapPresentButton()
	{
		FriendList.TapPopUpButton(2);
	}
	//フレンド削除
	public void TapDeletButton()
	{
		//本当に消すか？
		CallBack.CallBack cb = new CallBack.CallBack(DeleteCheck);
		// The YES_NO dialog reports the answer to DeleteCheck, which does nothing further for any
		// answer but YES.
		GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.YES_NO,cb,20000012,null);
		
	}
	
	private void DeleteCheck( NorvaLix.CallBackType Type )
	{
		// The dialog is removed before the request is sent, whatever the answer.
		GoePopUpManager.Instance.RemoveDialog();
		
		if( Type == NorvaLix.CallBackType.YES )
		{
			CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack( FinFriendBanCode );
			GalreBexVariable.Instance.FriendBan(FriendCD,cb);
		}
	}
	
	/// <summary>
	/// Local data and the list are changed only on s_OK; the popup goes back to the list whatever the
	/// result.
	/// </summary>
	private void FinFriendBanCode( GalreBex.ErrorCode eCode )
	{
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			GoeUserStatusManager.Instance.EraseFriendData(FriendCD);
			FriendList.UpdateFriendList(true); //リストを更新する
		}
		FriendList.TapBackButton(0);
	}
}
