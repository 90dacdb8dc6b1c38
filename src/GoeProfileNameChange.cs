/*
 * Runs the rename window opened from the profile page. Start shows the current name and opens the
 * mask, and TapNameChangeOK checks the typed name and sends a changed one through
 * GalreBexVariable. NetworkNameChange stores the new name, updates the lobby avatar and tells
 * endCallObject to refresh. EndProcess closes the mask, slides the window out, destroys it after
 * the tween and resets the profile's popup state.
 */
using UnityEngine;
using System;
using System.Text;

public class GoeProfileNameChange : MonoBehaviour
{
	/// <summary>
	/// UserName用のラベル
	/// </summary>
	public	UILabel	labelName;

	/// <summary>
	/// 終了時に呼ぶべきobject
	/// </summary>
	public	GameObject	endCallObject
	{
		get;
		set;
	}

	/// <summary>
	/// The name that was sent, kept so the callback stores the same value even if the label changes
	/// during the request.
	/// </summary>
	string		ChangeName {
		get;
		set;
	}

	public	BriterenProfileScene		Profile;

	//================================= ANIMATION ====================================//
	
	// アニメーション
	public	UITweener	tweenPosition;
	public	GoeMaskAnimation	ma;

	/// <summary>
	/// 終了処理が終わっているかのフラグ
	/// </summary>
	bool		EndFlag {
		get;
		set;
	}
	/// <summary>
	/// 通信中フラグ
	/// </summary>
	bool		NetworkFlag {
		get;
		set;
	}

	/// <summary>
	/// Listens to the shared back-key event only while enabled, so a hidden window does not react.
	/// </summary>
	void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += TapBackButton;
    }

    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= TapBackButton;
    }

	// 初期化
	void Start()
	{
		labelName.text = GoeUserStatusManager.Instance.getUserName();

		EndFlag = false;

		// マスクのアニメーション開始
		GoeMaskManager.Instance.OpenMask( ma, 0.2f, 0.75f );
		
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	void TapBackButton()
	{
		if( GoePopUpManager.Instance.CheckDrawPopUp() == true )
			return;

		// While a rename request is pending the back key does nothing.
		if( NetworkFlag == true )
			return ;
		
        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
		
		this.EndProcess();
	}
		
	/// <summary>
	/// 破棄関数
	/// </summary>
	void DestroyThisObject()
	{
		Destroy( base.gameObject );
	}


	/// <summary>
	/// 確認ウィンドウから帰ってきたときの処理
	/// </summary>
	void TapNameChangeOK()
	{
		// A second tap is ignored when the window has ended or a request is still pending.
		if( this.EndFlag == true || this.NetworkFlag == true )
		{
			return ;
		}

		// テキストから文字数を取得
		Encoding enc =
			System.Text.Encoding.GetEncoding( "utf-8" );
		
		string temp = labelName.text;
		// Counts width, not characters: each UTF-16 unit's UTF-8 byte count, capped at 2. Example:
		// "abc" counts 3, while each Japanese kana is 3 UTF-8 bytes and counts 2, so six kana
		// reach the limit of 12.
		int numOfString = 0;

		for (int i = 0; i < temp.Length; i++)
		{
			string strOne = temp.Substring(i, 1);

			// Unicode文字？ 文字数＋２
			int size = enc.GetByteCount(strOne);
			if (size > 2)
			{
				size = 2;
			}

			// 文字数加算
			numOfString += size;
		}
		
		// 文字チェック
		bool bTerm = GoeGenericFunction.Instance.NGWordCheck( temp );
		// The NG-word check runs before the length check, so a listed word shows dialog 20000056
		// whatever its length.
		if ( bTerm )
		{
			CallBack.CallBack callBack =
				new CallBack.CallBack( ErrorCallBack );
			
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK,
			                                       callBack,
			                                       20000056 /*これは文字に使えません*/,
			                                       null );
			return;
		}
		
		// 文字数チェック
		if( numOfString <= 0 || numOfString > 12 )
		{
			CallBack.CallBack callBack =
				new CallBack.CallBack( ErrorCallBack );
			
			GoePopUpManager.Instance.CreateDialog(
				NorvaLix.DialogType.OK,
				callBack,
				20000011 /*１文字以上６文字以内*/,
				null );
		}
		else
		{
			// ユーザ通信成功時の更新用
			ChangeName = labelName.text;

			// 通信処理
			string oldName = GoeUserStatusManager.Instance.getUserName();
			// An unchanged name closes the window without sending a request.
			if( oldName.Equals( ChangeName ) )
			{
				// 名前変更処理は何もしないでOK
				EndProcess();
				return;
			}

			// ユーザネーム変更通信処理
			CallBack.NetWorkCallBack callBack =
				new CallBack.NetWorkCallBack( NetworkNameChange );
			
			GalreBexVariable.Instance.ChangeUserName( ChangeName, callBack );
			
			// Set after the request is started; NetworkNameChange clears it on both success and
			// failure.
			NetworkFlag = true ;
		}
	}

	/// <summary>
	/// 通信処理終了コールバック　NetworkNameChange
	/// </summary>
	void NetworkNameChange( GalreBex.ErrorCode eCode )
	{
		// On failure only the flag is cleared and the window stays open for another try; no dialog
		// is shown here.
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			// 新しいユーザネームを登録

			GoeUserStatusManager.Instance.setUserName( ChangeName );

			// 新しいユーザネームをロビーに反映
			NorvaLixManager.Instance.UpdatePlayerAvatar();

			// 呼び出し先処理に命令をだす
			if( endCallObject != null ) {
				// SendMessage calls SetMyData on each component of that object that has it.
				endCallObject.SendMessage( "SetMyData" );
			}

			// 終了処理を呼ぶ
			EndProcess();
		} 
		
		NetworkFlag = false;
	}

	/// <summary>
	/// 処理終了時に呼ばれる
	/// </summary>
	private void EndProcess()
	{
		// マスクのアニメーションを開始する
		GoeMaskManager.Instance.CloseMask( ma, 0.2f );

		// Destruction is delayed by the tween's duration so the slide-out can finish; EndFlag then
		// blocks further OK taps.
		tweenPosition.Play( false );
		
		// 削除処理
		Invoke( "DestroyThisObject", tweenPosition.duration );

		EndFlag = true;

		if( Profile != null ) {
			Profile.oldType = (int)BriterenProfileScene.POPUPTYPE.MY_STATUS;
		}

		if( endCallObject != null ) {
			// Clears the flag NotifyTapToOtherProfile set when the window opened.
			GoeOtherProfile pOP = endCallObject.GetComponent< GoeOtherProfile >();
			if( pOP != null ) {
				pOP.isViewWindow = false;
			}
		}
	}

	void ErrorCallBack( NorvaLix.CallBackType Type )
	{
		// Closing the error dialog leaves the window open so the name can be edited again.
		GoePopUpManager.Instance.RemoveDialog();
	}
}
