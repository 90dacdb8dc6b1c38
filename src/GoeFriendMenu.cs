/// <summary>
/// Fills one friend-list row from a FriendStatusStr and sends taps on it back to the owning
/// GoeFriendList. SetMyData must run first. It stores the list and friend record that TapBase later
/// hands to the list. It also sets MaxPanelCnt, which TapStatusChangeButton uses to choose the
/// enabled ParamPanel. Labels use text looked up through GoeDataTableManager and
/// GoeGenericFunction, with text 4000052 as the fallback wherever a princess or supporter value is
/// missing.
/// </summary>
public class GoeFriendMenu : GoeFriendListPopUpBase
{
	public NorvaLixRouletteIcon	Icon;
	public UILabel	Honor;
	public UILabel	PlayerName;
	public UILabel	Atk;
	public UILabel	Hp;
	public UILabel	AvatarParamLabel;
	public UILabel	SupporterLabel;
	public UILabel	PrincessSkillName;
	public UIDragPanelContents	PanelContents;
	public UISprite	Base;

	private GoeFriendList		FriendList = null;
	public GoeFriendStatusClass.FriendStatusStr	FriendData = null;

	public UIPanel[]			ParamPanel;
	public UILabel				LastLoginTime;
	public bool UpdatePanel = true;
	public int MaxPanelCnt = 0;
	
	private int			type = 0;

	/// <summary>
	/// FriendList is stored even when Str is null, but the labels, FriendData and MaxPanelCnt are
	/// then left as they were. isFrined only chooses which of two colour tags wraps the name.
	/// </summary>
	public void SetMyData( GoeFriendList _list, GoeFriendStatusClass.FriendStatusStr Str, bool isFrined )
	{
		FriendList = _list;

		if( Str != null )
		{
			FriendData = Str;

			if( isFrined )
			{
				PlayerName.text = "[64ff50]"+Str.UserName+"[-]";
				
			}
			else
			{
				PlayerName.text = "[ff5a4b]"+Str.UserName+"[-]";
				
			}

			int TitleNameParam	= Str.TitleNameID;
			Honor.text = GoeGenericFunction.Instance.GetTitleName( TitleNameParam );
			
			int LastTimeComparison = GoeGenericFunction.Instance.TimeComparison( Str.LastTime );
			if( LastLoginTime != null )
			{
				LastLoginTime.text = GoeGenericFunction.Instance.CreateTimeComparisonText( LastTimeComparison );
			}
			Atk.text			= Str.Atk.ToString();
			Hp.text				= Str.HP.ToString();
			
			//ステータス
			Icon.SetLevel( Str.Level );
			Icon.SetIconJob( Str.JobID );
			
			AvatarParamLabel.text = GoeDataTableManager.Instance.GetText( 4000052 );
			if( Str.PrincessID != 0 )
			{
				GoeTableData princess_table_data = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
				GoeTableData item_table_data = GoeDataTableManager.Instance.GetTableData("itemdatas");
				// The avatar label keeps its fallback unless the ID is in both tables and the
				// level column is positive. For example, PrincessLV 3 reads column power_lv3, and
				// a value of 12 replaces %d in the princess's param_text.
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
			
			// Only the first parameter panel starts enabled; with no panels, none is enabled.
			MaxPanelCnt = ParamPanel.Length;
			for( int i = 0 ; i < MaxPanelCnt ; i++ )
			{
				ParamPanel[i].enabled = false;	
			}
			if( MaxPanelCnt > 0 )
			{
				ParamPanel[0].enabled = true;
			}
		}
	}
	public void TapBase()
	{
		// Taps are ignored while the list is moving. Otherwise this row's record is copied to the
		// list before popup 0 opens, so the popup shows this friend.
		if( FriendList.GetisMove() )
		{
			return;
		}
		//ステータスを見る
		FriendList.FriendData = FriendData;
		FriendList.TapPopUpButton(0);
		FriendList.UpdateHelpButtonState( false );
	}

	public  void TapStatusChangeButton( int _type )
	{
		// The chosen index is shown only when panels exist, and _type is used as given.
		type = _type;
		for( int i = 0 ; i < MaxPanelCnt ; i++ )
		{
			ParamPanel[i].enabled = false;	
		}
		if( MaxPanelCnt > 0 )
		{
			ParamPanel[type].enabled = true;
		}
	}
}
