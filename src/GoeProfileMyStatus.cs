/*
 * Fills the profile's own-status page from GoeUserStatusManager and the data tables: name, title,
 * attack, HP, icon, princess item and accessory texts, skill name and friend code. SetMyData runs
 * once, guarded by InitFlag. ResetData calls it again only if it never ran; otherwise it just
 * resets the passcode area to its button. Update cycles through ParamPanel, showing one panel at a
 * time. The title and name-change buttons open child windows when NotifyTapToOtherProfile allows
 * it, while the Twitter and Facebook buttons ask the profile scene for another popup.
 */
using UnityEngine;
using System;

public class GoeProfileMyStatus : MonoBehaviour
{
	public NorvaLixRouletteIcon Icon = null;

	public BriterenProfileScene Profile = null;

	public UILabel Honor;
	public UILabel PlayerName;
	public UILabel Atk;
	public UILabel HP;

	public UILabel TwitterAccount;
	public UILabel FacebookAccount;
	
	public UILabel HornorButtonLabel;
	public UILabel FacebookButtonLabel;
	public UILabel FacebookButtonLabel2;
	public UILabel TwitterButtonLabel;
	public UILabel TwitterButtonLabel2;

	public UILabel AvatarParamLabel;
	public UILabel PlayerSubBonus;
	public UILabel PrincessAccseParamLabel1;
	public UILabel PrincessAccseParamLabel2;
	public UILabel PrincessSkillName;
	
	/// <summary>
	/// Index of the ParamPanel shown now and seconds since the last switch, both advanced in
	/// Update.
	/// </summary>
	int type = 0;
	float Cnt = 0;
	public UIPanel[] ParamPanel;

	/// <summary>
	/// プロフィールから呼ぶメニューウィンドウたち
	/// </summary>
	public GameObject	prefabHornor = null;
	public GameObject	prefabNameChange = null;
	public GameObject	gameObjectTop = null;
	
	
	/// <summary>
	/// 下記　引数のＰｒｅｆａｂが子Windowくくりとなる。
	/// </summary>
	public GameObject	gameObjectCallNameChange = null;

	/// <summary>
	/// フレンドコード・パスコードラベル
	/// </summary>
	public UILabel labelFriendCode = null;
	public UILabel labelFriendPassCode = null;

	// パスコード表示フラグ（true:表示　false:非表示）
	public GameObject textFriendPassCode = null;
	
	// パスコード表示ボタンフラグ（true:表示　false:非表示）
	public GameObject buttonFriendPassCode = null;

	public GoeBackButton	backButton;
	public int				titleId;

	/// <summary>
	/// Set at the end of SetMyData; while true, SetMyData returns at once.
	/// </summary>
	public bool	InitFlag
	{
		get;
		set;
	}

	/// <summary>
	///自分のパラメーターをセットし画面を作る関数
	/// </summary>
	public void	SetMyData()
	{
		if( InitFlag == true )
		{
			return;
		}

		if( backButton != null )
		{
			backButton.SetTitleLabel( titleId );
		}

		PlayerName.text = GoeUserStatusManager.Instance.getUserName();

		int TitleID = GoeUserStatusManager.Instance.GetTitleNameID();
		
		Honor.text = GoeGenericFunction.Instance.GetTitleName( TitleID );
		
		Atk.text = GoeUserStatusManager.Instance.GetAtk().ToString();
		
		HP.text = GoeUserStatusManager.Instance.GetHp().ToString();

		Icon.SetLevel( GoeUserStatusManager.Instance.GetLevel() );
		Icon.SetIconJob( GoeUserStatusManager.Instance.GetJobID(), false );

		int item_id = GoeUserStatusManager.Instance.GetPrincessItemId();
		GoeInventoryInfo My_item = GoeUserStatusManager.Instance.GetItemInfo( item_id );

		//パラメータ変化処理
		AvatarParamLabel.text = GoeDataTableManager.Instance.GetText(4000052);

		// An id of 0 means no princess item; then the avatar label keeps default text 4000052 and
		// PlayerSubBonus keeps whatever text it had.
		if( item_id != 0 ) 
		{

			//アバター
			GoeTableData princess_table = GoeDataTableManager.Instance.GetTableData( "mst_princess_datas" );
			GoeTableData item_table = GoeDataTableManager.Instance.GetTableData( "itemdatas" );
				
			// The power value is read from the column named for the item's level, e.g. level 3
			// reads "power_lv3"; only a value above 0 replaces the default text, with "%d" set to
			// that number.
			if( princess_table.ContainsId(item_id) && item_table.ContainsId(item_id) )
			{
				int param = item_table.GetIntFromId( item_id,"power_lv"+My_item.itemLevel );
				
				if( param > 0 )
				{
					string paramText = GoeDataTableManager.Instance.GetText( princess_table.GetIntFromId(item_id,"param_text") );
						
					paramText = paramText.Replace( "%d",param.ToString() );
						
					AvatarParamLabel.text = paramText;
				}
			}
			
			//サブパラメータボーナス
			int sub_param = princess_table.GetIntFromId( item_id, "sub_pow_param" );
			int sub_type  = princess_table.GetIntFromId( item_id, "sub_pow_type" );
			string sub_text = string.Empty;
			
			if( sub_param > 0 )
			{
				sub_text = GoeDataTableManager.Instance.GetText(princess_table.GetIntFromId(item_id,"sub_param_text"));
				
				sub_text = sub_text.Replace( "%d",GoePrincessEquipItem.getTextValueSubEffectType( ( GoePrincessEquipItem.SubEffectType )sub_type, sub_param ) );
			}
			else
			{
				sub_text = GoeDataTableManager.Instance.GetText(4000052);
			}

			PlayerSubBonus.text  = sub_text;
			
		}
		
		//プリンセスアクセサリー①
		PrincessAccseParamLabel1.text = GetPrincessAccseParam( GoeUserStatusManager.Instance.GetPrincessAcceItemId(0) );

		//プリンセスアクセサリー②
		PrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000052);
		// The skill name replaces the default text only when CheckItemRankIsOver8 is true for the
		// princess item.
		if( GoeGenericFunction.Instance.CheckItemRankIsOver8(item_id) == true )
		{
			PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(item_id);
		}
		
			
		// All panels are hidden and the first one shown, the same step Update repeats for each
		// later panel.
		for( int i = 0; i < ParamPanel.Length; i++ )
		{
			ParamPanel[i].enabled = false;
		}
		
		ParamPanel[0].enabled = true;

		InitTakeover();

		InitFlag = true;
	}


	/// <summary>
	/// Returns default text 4000052 unless the id is above 0, is in itemdatas, has inventory info
	/// and its level's power value is above 0; then it returns the accessory's param_text from
	/// mst_princess_datas with "%d" replaced, e.g. power 15 puts "15" in place of "%d".
	/// </summary>
	string GetPrincessAccseParam( int id )
	{
		string paramText = GoeDataTableManager.Instance.GetText(4000052);
		
		//バトル用文字列生成
		if( id > 0 )
		{
			GoeTableData item_table = GoeDataTableManager.Instance.GetTableData( "itemdatas" );
			GoeInventoryInfo item_info = GoeUserStatusManager.Instance.GetItemInfo( id );
			
			if( item_table.ContainsId(id) && item_info != null )
			{
				int param = item_table.GetIntFromId( id,"power_lv"+item_info.itemLevel );
				
				if( param > 0 )
				{
					string princessParamText = GoeDataTableManager.Instance.GetText( GoeDataTableManager.Instance.GetIntFromLabel( "mst_princess_datas", id,"param_text" ));
					princessParamText = princessParamText.Replace("%d",param.ToString() );
					
					paramText = princessParamText;
				}
			}
		}
		
		return paramText;
	}

	/// <summary>
	/// 称号の詳細画面を表示します。
	/// </summary>
	public void	TapHornorButton()
	{
		// ｗｉｎｄｏｗが出現する条件が揃っているか
		if( NotifyTapToOtherProfile() == false )
		{
			// 揃っていない場合は何もしない
			return ;
		}

		// The window is parented under gameObjectTop with an identity local transform;
		// Profile.oldType is set so the profile scene knows which popup is active, and
		// gameObjectCallNameChange is handed on as the window's endCallObject.
		GameObject newObject = Instantiate( prefabHornor );
		newObject.transform.parent = this.gameObjectTop.transform;
		newObject.transform.localPosition = Vector3.zero;
		newObject.transform.localRotation = Quaternion.identity;
		newObject.transform.localScale = Vector3.one;

		GoeProfileHornor PHornor = newObject.GetComponent<GoeProfileHornor>();
		if( PHornor != null )
		{
			if( Profile != null ) {
				Profile.oldType = (int)BriterenProfileScene.POPUPTYPE.HORNOR;
				PHornor.Profile = Profile;
			}

			// 終了時に呼ばれるべきObjectの設定
			PHornor.endCallObject = this.gameObjectCallNameChange;
		}
	}
	
	/// <summary>
	/// ユーザネーム変更ボタンタップ
	/// </summary>
	public void	TapNameChangeButton()
	{
		// ｗｉｎｄｏｗが出現する条件が揃っているか
		if( NotifyTapToOtherProfile() == false )
		{
			// 揃っていない場合は何もしない
			return ;
		}

		// Same setup as the title window; GoeProfileNameChange later sends SetMyData to
		// endCallObject after a rename and clears its isViewWindow flag when it closes.
		GameObject pObj = Instantiate( prefabNameChange );
		pObj.transform.parent = this.gameObjectTop.transform;
		pObj.transform.localPosition = Vector3.zero;
		pObj.transform.localRotation = Quaternion.identity;
		pObj.transform.localScale = Vector3.one;

		GoeProfileNameChange pPNC = pObj.transform.GetComponent<GoeProfileNameChange>();
		if( pPNC != null )
		{
			if( Profile != null ) {
				Profile.oldType = (int)BriterenProfileScene.POPUPTYPE.NAMECHANGE;
				pPNC.Profile = Profile;
			}
			
			// 終了時に呼ばれるべきObjectの設定
			pPNC.endCallObject = this.gameObjectCallNameChange;
		}
	}


	public void TapFacebookButton()
	{
		// isTwitter is set before the popup is chosen because the invite list and the SNS popup
		// read it. An empty account name opens the connect popup instead of the invite list.
		Profile.isTwitter = false;
		if( GoeUserStatusManager.Instance.GetMyFaceBookName().Length == 0 )
		{
			Profile.TapPopUpButton( (int)BriterenProfileScene.POPUPTYPE.SNS_CONNECT );
		}
		else
		{
			Profile.TapPopUpButton( (int)BriterenProfileScene.POPUPTYPE.INVITE );
		}
	}

	public void TapTwitterButton()
	{
		// Same as TapFacebookButton for Twitter, checked by screen name.
		Profile.isTwitter = true;
		if( GoeUserStatusManager.Instance.GetMyTwitterScreenName().Length == 0 )
		{
			Profile.TapPopUpButton( (int)BriterenProfileScene.POPUPTYPE.SNS_CONNECT );
		}
		else
		{
			Profile.TapPopUpButton( (int)BriterenProfileScene.POPUPTYPE.INVITE );
		}
	}


	/// <summary>
	/// 内部処理：ｗｉｎｄｏｗ生成時の処理。
	/// </summary>
	public bool		NotifyTapToOtherProfile()
	{
		// 相手視点の機能全般を呼び出すObjectにつけてあるスクリプトを取得する
		if( this.gameObjectCallNameChange == null ) {
			return false;
		}

		// Without a GoeOtherProfile the window may always open. Otherwise it opens only if
		// isAllowViewWindow is true, and isViewWindow is then set to true.
		GoeOtherProfile pOP = this.gameObjectCallNameChange.GetComponent< GoeOtherProfile >();
		if( pOP == null ) {
			// 見つからない場合nullで返ってくるので。
			return true ;
		}
		if (pOP.isAllowViewWindow() == false)
        {
			return false ;
		} else
        {
			// Windowが表示されるので、フラグを変更する
			pOP.isViewWindow = true ;
		}
		return true ;
	}

	/// <summary>
	/// パスコード機能用の前処理
	/// </summary>
	public void	InitTakeover()
	{
		// プレイヤーIDの表示
		this.InitFriendCode();
		
		// 引き継ぎIDの表示
		this.InitFriendPassCode();
	}
	
	/// <summary>
	/// プレイヤーIDの初期化処理
	/// </summary>
	public void InitFriendCode()
	{
		// The friend code is shuffled by GoeGenericFunction, parsed back to an int and formatted
		// with group separators, e.g. 1234567 shows as 1,234,567 in a culture using commas;
		// int.Parse throws if the shuffled text isn't a number in int range.
		int userCode = GoeUserStatusManager.Instance.GetFriendCode();
		
		string strShuffle = GoeGenericFunction.Instance.ShuffleFriendCode( userCode.ToString() );

		string strCode = string.Format( "{0:#,##0}", ( int.Parse( strShuffle ) ) );
		
		// プレイヤーIDの表示
		SetFriendCode( strCode );
	}
	
	/// <summary>
	/// 引継ぎIDの初期化処理
	/// </summary>
	public void	InitFriendPassCode()
	{
		// ボタン表示
		UseFriendPassCodeButton();
	}

	/// <summary>
	/// ボタン表示
	/// </summary>
	public void	UseFriendPassCodeButton()
	{
		// The passcode text stays hidden behind its button until a TakeoverView request succeeds.
		ActiveGameObject( this.textFriendPassCode, false );
		ActiveGameObject( this.buttonFriendPassCode, true );
	}
	
	/// <summary>
	/// テキスト表示
	/// </summary>
	public void	UseFriendPassCodeText()
	{
		ActiveGameObject( this.textFriendPassCode, true );
		ActiveGameObject( this.buttonFriendPassCode, false );
	}
	
	/// <summary>
	/// フレンドコードのセット
	/// </summary>
	public void SetFriendCode( string friendCode )
	{
		labelFriendCode.text = friendCode;
	}
	
	/// <summary>
	/// パスコードのセット
	/// </summary>
	/// <param name='friendPassCode'>
	public void	SetFriendPassCode( string friendPassCode )
	{
		labelFriendPassCode.text = friendPassCode;
	}
	
	/// <summary>
	/// ボタン
	/// </summary>
	/// <param name='go'>
	/// Go.
	/// </param>
	/// <param name='flag'>
	/// When set to <c>true</c> flag.
	/// </param>
	public void ActiveGameObject( GameObject go, bool flag ) {
		// SetActiveRecursively sets the active state of the object and all its children.
		go.SetActiveRecursively( flag );
	}
	
	/// <summary>
	/// 引継ぎIDを表示ボタンタップ
	/// </summary>
	private void TapTakeoverView()
	{
		// Asks the server for the passcode; NetworkTakeoverView shows it on success.
		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack( NetworkTakeoverView );
		
		GalreBexVariable.Instance.TakeoverView( callBack );
	}

	/// <summary>
	/// 通信処理終了コールバック　NetworkTakeoverView
	/// </summary>
	private void NetworkTakeoverView( GalreBex.ErrorCode eCode )
	{
		// On failure nothing changes and the button stays shown.
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			// プレイヤーIDを非表示にする
			UseFriendPassCodeText();

			// 通信成功後、パスコードの表示
			SetFriendPassCode( GoeUserStatusManager.Instance.GetFriendPassCode() );
		}
	}

	/// <summary>
	/// 画面復帰時コール
	/// </summary>
	public void ResetData()
	{
		// The first visit builds the whole page; later visits only hide the passcode again behind
		// its button.
		if( InitFlag == false )
		{
			SetMyData();
		}
		else
		{
			this.InitFriendPassCode();
		}
	}

	void Update()
	{
			// Cnt is reset to 0 rather than reduced, so time beyond the wait is dropped. Example:
			// with 3 panels the shown index goes 0, 1, 2, 0, one step each time Cnt reaches
			// ParamChangeWaitTime, which is read every frame.
			Cnt += Time.deltaTime;
	
			if( Cnt >= GoeDynamicStatusManager.Instance.ParamChangeWaitTime )
			{
				Cnt = 0;
	
				type++;
	
				if( type >= ParamPanel.Length )
				{
					type = 0;
				}

				for( int i = 0; i < ParamPanel.Length; i++ )
				{
					ParamPanel[i].enabled = false;
				}
	
				ParamPanel[type].enabled = true;
			}
	}
}
