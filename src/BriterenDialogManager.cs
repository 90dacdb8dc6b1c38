/*
 * Creates, stacks and removes modal dialogs. On Android, CreateDialog shows YES_NO and OK as
 * native alerts and reports the pressed button through alertButtonClickedEvent. Other types, and
 * every type on other platforms, get a prefab instance that SetDialog parents here, records in
 * DialogList and DialogBaseList, and fills through BriterenDialogBase. The two lists stay
 * index-aligned, so removal looks up one index and clears both. callBack, DialogType and isDialog
 * describe the latest dialog and are shared with the native callback and the back-button handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenDialogManager : MonoBehaviour
{
	/// <summary>YesNOダイアログ</summary>
	public GameObject YesNO;

	/// <summary>OKダイアログ</summary>
	public GameObject OK;

	public float MaxWidth = 1.440f;

	/// <summary>ダイアログの配列</summary>
	private ArrayList DialogList = new ArrayList();

	/// <summary>ダイアログの配列</summary>
	private ArrayList DialogBaseList = new ArrayList();

	/// <summary>オフセット</summary>
	private Vector3 DialogPos = new Vector3(0f, 0f,-3200f);

	/// <summary>ダイアログ</summary>
	private NorvaLix.DialogType DialogType;

	private GameObject Dialog;

	public bool isDialog;
	private bool isBriterenDialog;
	private CallBack.CallBack callBack;

	/// <summary>
	/// Subscribes only while enabled, paired with the unsubscribe in OnDisable, so native alert
	/// results reach this manager only while it is enabled.
	/// </summary>
	private void OnEnable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
	}

	private void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}

	/// <summary>
	/// ダイアログを作る
	/// </summary>
	public GameObject CreateDialog( NorvaLix.DialogType Type, CallBack.CallBack cb , int TextID , ArrayList param )
	{
		return CreateDialog( Type, cb, TextID, 0, param ); 
	}

	/// <summary>
	/// A TitleTextID of 0 means the title ID is derived from TextID. callBack is overwritten on
	/// every call, so only the latest dialog's callback receives native or back-button results.
	/// </summary>
	public GameObject CreateDialog( NorvaLix.DialogType Type, CallBack.CallBack cb , int TextID , int TitleTextID, ArrayList param )
	{
		isBriterenDialog = false;

		if( Application.platform == RuntimePlatform.Android )
		{
			isBriterenDialog = false;
		}
		else
		{
			isBriterenDialog = true;
		}




		// ゲーム内ダイアログ
		if (isBriterenDialog)
		{
			Dialog = null;
			DialogType = Type;
			
			this.callBack = cb;
			
			// C_OK shares the OK prefab. Any other type leaves Dialog null, and the SetDialog call
			// below needs a non-null object.
			switch( DialogType )
			{
			case NorvaLix.DialogType.YES_NO:
				Dialog = Instantiate( YesNO );
				break;
				
			case NorvaLix.DialogType.OK:
			case NorvaLix.DialogType.C_OK:
				Dialog = Instantiate( OK );
				break;
			}
			
			SetDialog( Dialog , cb, TextID , TitleTextID , param );

			// SetDialog has already added this dialog to DialogList, so the first dialog sits at z
			// -3200.1 and the second at -3200.2, with each newer one 0.1 further along negative z.
			Vector3 pos = DialogPos;
			pos.z -= DialogList.Count*0.1f;
			
			Dialog.transform.position = pos;
			Dialog.transform.localScale = new Vector3(0.00000001f,0.00000001f,1f);
		}
		// ネイティブダイアログ
		else
		{
			this.callBack = cb;

			/** Titleに設定するテキストID 0だったらデータから取る */
			int _titleTextID = 0;

			// Derivation example: TextID 1234567 gives title 12345670. A product above
			// int.MaxValue, such as 300000000 * 10, fails TryParse and yields -1 with a warning.
			// IDs in 10000001–19999999 or 30000001–39999999 all use 100000000 instead.
			if( TitleTextID == 0 )
			{			
				long v = TextID*10L;
				if( !int.TryParse( v.ToString() , out _titleTextID ) )
				{
					_titleTextID = -1;
					GoeLogManager.Instance.LogWarning( "タイトルID範囲外エラー" );
				}

				if (TextID >= 10000001 && TextID < 20000000)
				{
					_titleTextID = 100000000;
				}

				if (TextID >= 30000001 && TextID < 40000000)
				{
					_titleTextID = 100000000;
				}
			}
			else
			{	
				_titleTextID = TitleTextID;			
			}


			string title = GoeDataTableManager.Instance.GetText( _titleTextID );
			
			string text = GoeDataTableManager.Instance.GetText( TextID );

			// Debug builds append TextID on a new line for the 10000001–19999999 range, as
			// BriterenDialogBase.SetDialog does.
			if (Debug.isDebugBuild)
			{
				if (TextID >= 10000001 && TextID < 20000000)
				{
					text += "\n";
					text += TextID.ToString();
				}
			}

			if( param != null )
			{
				for( int i = 0; i < param.Count; i++ )
				{
					text = text.Replace( "%p"+i.ToString() , param[i].ToString() );
				}
			}
			
			// Button labels come from the text table, and each falls back to a second ID when the
			// first returns an empty string. alertButtonClickedEvent repeats this lookup to
			// recognise the pressed button.
			string yesstr = GoeDataTableManager.Instance.GetText( 4000158 );
			string nostr = GoeDataTableManager.Instance.GetText( 4000159 );
			
			if( yesstr == string.Empty ) yesstr = GoeDataTableManager.Instance.GetText( 2000000110 );
			if( nostr == string.Empty ) nostr = GoeDataTableManager.Instance.GetText( 2000000111 );
			
			// On Android, types other than YES_NO and OK, such as C_OK, fall through to an in-game
			// dialog built from the OK prefab.
			if( Type == NorvaLix.DialogType.YES_NO )
			{
				EtceteraAndroid.showAlert( title , text , yesstr , nostr );
			}
			else if( Type == NorvaLix.DialogType.OK )
			{
				// The OK button's label is the literal "OK", which alertButtonClickedEvent
				// compares against.
				EtceteraAndroid.showAlert( title , text , "OK" );
			}
			else
			{
				/** クライアントダイアログを作る */
				CreateClientDialog( Type, cb, TextID, TitleTextID, param);
			}
		}

		// isDialog is set on both paths. It is cleared by alertButtonClickedEvent for native
		// alerts, or by WaitDestroyDialog when the last in-game dialog closes.
		isDialog = true;
		return Dialog;
	}

	/// <summary>
	/// ネイティブダイアログのアンロックが遅れるので処理しておく
	/// </summary>
	/// <returns>The force unLock screen rotation.</returns>
	private IEnumerator WaitForceUnLockScreenRotation( NorvaLix.DialogType Type, string Title, string Text, string yes, string no )
	{
		/** 一フレーム待つ */
		yield return new WaitForFixedUpdate();
	}

	/** クライアントダイアログを作る */
	private void CreateClientDialog( NorvaLix.DialogType Type, CallBack.CallBack cb , int TextID , int TitleTextID , ArrayList param)
	{
		// Builds the dialog the same way as the in-game branch of CreateDialog, but always from
		// the OK prefab, whatever Type is.
		Dialog = null;
		DialogType = Type;

		Dialog = Instantiate( OK );
		

		SetDialog( Dialog , cb, TextID , TitleTextID ,param );
		
		Vector3 pos = DialogPos;
		pos.z -= DialogList.Count*0.1f;
		
		Dialog.transform.position = pos;
		Dialog.transform.localScale = new Vector3(0.00000001f,0.00000001f,1f);

	}

	/// <summary>
	/// ダイアログの内容を作成
	/// </summary>
	/// <param name="obj">オブジェクト</param>
	/// <param name="TextID">文章ID</param>
	private void SetDialog(GameObject obj, CallBack.CallBack cb , int TextID, int TitleTextID, ArrayList param)
	{
		// Parents the dialog under this manager. It then derives the title ID with the same rules
		// as the native branch of CreateDialog before handing both IDs to the dialog's
		// BriterenDialogBase.
		obj.transform.parent = this.transform;
		

		/** Titleに設定するテキストID 0だったらデータから取る */
		int _titleTextID = 0;
		if( TitleTextID == 0 )
		{
			long v = TextID * 10L;
			if( !int.TryParse( v.ToString(), out _titleTextID ) )
			{
				_titleTextID = -1;
				GoeLogManager.Instance.LogWarning( "タイトルID範囲外エラー" );
			}

			if (TextID >= 10000001 && TextID < 20000000)
			{
				_titleTextID = 100000000;
			}

			if (TextID >= 30000001 && TextID < 40000000)
			{
				_titleTextID = 100000000;
			}

		}
		else
		{	
			_titleTextID = TitleTextID;			
		}

		// DialogList and DialogBaseList are appended together here, so index i in each refers to
		// the same dialog. The prefab must carry a BriterenDialogBase subclass, or mono is null.
		DialogList.Add(obj);
	
		BriterenDialogBase mono = obj.GetComponent<BriterenDialogBase>();
		mono.SetDialog(cb, _titleTextID , TextID , param );
		DialogBaseList.Add(mono);
	}
	
	/// <summary>
	/// ダイアログを削除.
	/// </summary>
	public void RemoveDialog()
	{
		// Closes the most recently created dialog and does nothing when none is open.
		if (this.DialogList != null && this.DialogList.Count > 0)
		{
			int id = this.DialogList.Count - 1;
			RemoveDialogReal(id);
		}
	}
	
	/// <summary>
	/// 指定したゲームオブジェクトからダイアログを削除.
	/// </summary>
	public void RemoveDialog( GameObject Obj )
	{
		if (this.DialogList != null && this.DialogList.Count > 0)
		{
			// Objects not managed here give index -1 and are ignored.
			int id = this.DialogList.IndexOf( Obj );
			if (id >= 0)
			{
				RemoveDialogReal(id);
			}
		}
	}
	
	/// <summary>
	/// ダイアログを削除
	/// </summary>
	private void RemoveDialogReal( int Index )
	{
		// Plays the close tweens at once. The GameObject and its list entries are removed only
		// after the delay in WaitDestroyDialog.
		if (this.DialogBaseList != null && this.DialogBaseList.Count > 0)
		{
			BriterenDialogBase obj = this.DialogBaseList[Index] as BriterenDialogBase;
			obj.Remove();
			
			StartCoroutine( WaitDestroyDialog( Index ) );
		}
	}
	
	/// <summary>
	/// 時間まってダイアログを削除
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitDestroyDialog( int Index )
	{
		// 最後の場合はフラグを下げる
		if( (DialogList.Count-1) <= 0 )
		{
			// This check runs before the wait, so closing the only remaining dialog clears
			// isDialog immediately, even though its object lives another 0.51 s.
			isDialog = false;
		}

		GameObject target = DialogList[Index] as GameObject;

		// 0.51 s lets the close tween end first; the dialog is looked up again afterwards
		// because other dialogs may close meanwhile.
		yield return new WaitForSeconds( 0.51f );

		int current = this.DialogList.IndexOf( target );
		if( current < 0 ) yield break;

		// Both lists are removed at the same index to keep them aligned.
		DestroyObject( target );
		this.DialogList.RemoveAt( current );
		this.DialogBaseList.RemoveAt( current );
	}



	/// <summary>
	/// ネイティブダイアログ用のコールバック
	/// </summary>
	/// <param name="positiveButton">押されたボタンの文字列</param>
	private void alertButtonClickedEvent( string positiveButton )
	{

		// The pressed button's text is matched against the same table labels CreateDialog used.
		// Text that matches none of them calls nothing.
		isDialog = false;

		string yesstr = GoeDataTableManager.Instance.GetText( 4000158 );
		string nostr = GoeDataTableManager.Instance.GetText( 4000159 );
		
		if( yesstr == string.Empty ) yesstr = GoeDataTableManager.Instance.GetText( 2000000110 );
		if( nostr == string.Empty ) nostr = GoeDataTableManager.Instance.GetText( 2000000111 );
		
		if( positiveButton == yesstr )
		{
			callBack( NorvaLix.CallBackType.YES );
		}
		else if( positiveButton == nostr )
		{
			callBack( NorvaLix.CallBackType.NO );
		}
		else if( positiveButton == "OK" )
		{
			callBack( NorvaLix.CallBackType.OK );
		}
	}

	/// <summary>
	/// バックボタンイベント
	/// </summary>
	private void inputBackButtonEvent()
	{
		// Answers for the most recent dialog through the stored DialogType and callBack. YES_NO
		// reports NO, OK and C_OK report OK, and other types do nothing.
		if( !isDialog ) return;

		switch( DialogType )
		{
		case NorvaLix.DialogType.C_OK:
			callBack( NorvaLix.CallBackType.OK );
			break;
			
		case NorvaLix.DialogType.YES_NO:
			callBack( NorvaLix.CallBackType.NO );
			break;
			
		case NorvaLix.DialogType.OK:
			callBack( NorvaLix.CallBackType.OK );
			break;
		}
	}

}

// End of file
