/*
 * Shows a friend request screen for the friend from the last battle, with name, title, stats,
 * avatar bonus, supporter skill and princess skill. OK sends a request with the selected friend
 * code. The network callback either closes the screen at once or first shows a dialog that
 * re-fetches the helper list. While the screen is active, Update rotates through the parameter
 * panels one at a time.
 */
using UnityEngine;

public class GoeStageSelectAddFriend : MonoBehaviour
{
	public GoeStageSelectManager sManager;
	
	public UILabel TitleLabel;	//画面のタイトル
	
	public GoeFriendMenu FrienMenu;
	
	public UILabel MatterLabel;		//追加しますか

	public UILabel OkButtonLabel;	//OKラベル
	public UILabel CancelButtonLabel;	//キャンセルラベル
	
	/// <summary>
	/// type is the index of the parameter panel on show, and Cnt counts the seconds since that
	/// panel last changed; Update drives both.
	/// </summary>
	private int type = 0;
	private float Cnt = 0.0f;
	
    public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	
	public TweenPosition tPosition;
	
	public GameObject CharaIcon;
	
	void Awake()
	{
		DisabledAddFriend();
	}
	
	public void EnabledAddFriend()
	{
		gameObject.SetActiveRecursively(true);
		
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = true;
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = true;
		
		CharaIcon.SetActiveRecursively(true);
	}
	
	public void DisabledAddFriend()
	{
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = false;
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = false;
		
		CharaIcon.SetActiveRecursively(false);
		
		gameObject.SetActiveRecursively(false);		
	}
	public void SetFriendData()
	{
		//TitleLabel
	   	string titleStr = GoeDataTableManager.Instance.GetText(4000073);
		TitleLabel.text = titleStr;
		
		
		//プレイヤー
		GoeCharacterInfo finfo;
		finfo = GoeDynamicStatusManager.Instance.BattleData.friendInfo;
		
		//Name
		FrienMenu.PlayerName.text = "[ff5a4b]" + finfo.charaName + "[-]";
		
		int titleID = finfo.titleName;
		FrienMenu.Honor.text = GoeGenericFunction.Instance.GetTitleName(titleID);
		
		FrienMenu.Atk.text = finfo.charaAtk.ToString();
		FrienMenu.Hp.text = finfo.charaHp.ToString();
		

		FrienMenu.Icon.SetLevel(finfo.charaLevel);
		FrienMenu.Icon.SetIconJob(finfo.charaJob, false);
	
		//修正：まずは、パネルをリセットしておく
		FrienMenu.AvatarParamLabel.text = GoeDataTableManager.Instance.GetText(4000052);//なし
		
		// The avatar label was just reset to the none text, so no value from an earlier friend
		// stays. It is replaced only when both tables have the item and the level column holds a
		// positive value; for example, level 3 reads power_lv3.
		if(finfo.princessItemId != 0)
		{
		    GoeTableData princessDatas = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
  			GoeTableData itemdatas = GoeDataTableManager.Instance.GetTableData("itemdatas");
			if(princessDatas.ContainsId( finfo.princessItemId ) && itemdatas.ContainsId( finfo.princessItemId ))
			{
				int paramValue = itemdatas.GetIntFromId( finfo.princessItemId, "power_lv" + finfo.princessItemLv );
				
				if(paramValue > 0)
				{
					string paramText = GoeDataTableManager.Instance.GetText( princessDatas.GetIntFromId( finfo.princessItemId, "param_text" ) );
					paramText = paramText.Replace("%d", paramValue.ToString());
					
					//アバターパネル
					FrienMenu.AvatarParamLabel.text = paramText;
				}
			}
		}
		
		int supporterID = finfo.supporterItemId;
		
		if(supporterID != 0)
		{
		    GoeTableData sd = GoeDataTableManager.Instance.GetTableData("supporter_data");
			
			int dataID = GoeDataTableManager.Instance.GetSupporterDataID( supporterID );
			
		    //修正：サポスキの表示をレベルをつける
			FrienMenu.SupporterLabel.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(supporterID, GoeDynamicStatusManager.Instance.SelectFrinedSupporterLV);
		}
        //パネルの初期化
		else FrienMenu.SupporterLabel.text = GoeDataTableManager.Instance.GetText(4000052);//なし
		
		
		//修正：プリキャクスキルを判断して、スキル名表示をプリキャクスキルの説明に変更する
		FrienMenu.PrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000052);//なし
		// The princess skill name also defaults to the none text and is replaced only when
		// CheckItemRankIsOver8 passes.
		if(GoeGenericFunction.Instance.CheckItemRankIsOver8( finfo.princessItemId ) == true)
		{
			FrienMenu.PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName( finfo.princessItemId );
		}
		
		//Parameterパネル表示切り替え
		FrienMenu.MaxPanelCnt = FrienMenu.ParamPanel.Length;
		// MaxPanelCnt is taken from the panel array just above, and Update and InitPanel both rely
		// on it; only the first panel starts visible.
		for(int i=0; i<FrienMenu.MaxPanelCnt; i++)
		{
			FrienMenu.ParamPanel[i].enabled = false;
		}
		
		if(FrienMenu.MaxPanelCnt > 0)
		{
			FrienMenu.ParamPanel[0].enabled = true;
		}
		
		tPosition.Play(true);
	}
	
	/// <summary>
	/// Shows only the first panel again, using the count that SetFriendData stored.
	/// </summary>
	public void InitPanel()
	{
		for(int i=0; i<FrienMenu.MaxPanelCnt; i++)
		{
			FrienMenu.ParamPanel[i].enabled = false;
		}
		
		if(FrienMenu.MaxPanelCnt > 0)
		{
			FrienMenu.ParamPanel[0].enabled = true;
		}
	}
	
	public void TapOkButton()
	{
		//登録
		CallBack.NetWorkCallBack netCallback = new CallBack.NetWorkCallBack(FinRequestFriendCode);
		//2.1対応
		GalreBexVariable.Instance.RequestFriendcd(GoeDynamicStatusManager.Instance.SelectFriendCode, 2, netCallback);
	}
	
	private void FinRequestFriendCode(GalreBex.ErrorCode eCode)
	{
		// A RequestResult of 1 after success goes through a C_OK dialog whose callback FinReqest
		// plays a sound, removes the dialog, re-fetches the helper list and then closes. Any other
		// result closes at once.
		if(eCode == GalreBex.ErrorCode.s_OK)
		{
			//メンテ中通信禁止
			if(GoeDynamicStatusManager.Instance.RequestResult == 1)
			{
				//メンテ中
				CallBack.CallBack callBack = new CallBack.CallBack(FinReqest);
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, callBack, 20000045);
			}
			else
			{
				//返答が無い
				sManager.sPopUpController.closeFriendRequest();
			}
		}
		else//ここに来ることないけど。エラー発生時
		{
			//返答が無い
			sManager.sPopUpController.closeFriendRequest();
		}
	}
	
    private void FinReqest(NorvaLix.CallBackType Type)
    {
    	GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		
		GoePopUpManager.Instance.RemoveDialog();
		sManager.sNetwork.startReGetHelperList();
		
		sManager.sPopUpController.closeFriendRequest();
    }
    
    
	public void TapCancelButton()
	{
		sManager.sPopUpController.closeFriendRequest();
	}
	
	//フレンドの詳細を見る
	public void TapFriendStatus()
	{
		sManager.sMenuController.DrawFriendStatus(GoeDynamicStatusManager.Instance.SelectFriendCode);
	}
	
	/// <summary>
	/// Once Cnt reaches ParamChangeWaitTime it resets and the next panel is shown, wrapping back to
	/// 0; with three panels the order is 0, 1, 2, 0.
	/// </summary>
	void Update()
	{
		Cnt += Time.deltaTime;
		
		if( Cnt >= GoeDynamicStatusManager.Instance.ParamChangeWaitTime )
		{
			Cnt = 0.0f;
			
			type++;
			
			if(type >= FrienMenu.MaxPanelCnt) type = 0;
			
			for(int i=0; i<FrienMenu.MaxPanelCnt; i++) FrienMenu.ParamPanel[i].enabled = false;
			FrienMenu.ParamPanel[type].enabled = true;
		}
	}
}
