/*
 * Base class for in-game dialogs. SetDialog fills the Title and Text labels from the text table
 * and stores the callback that the subclasses' button handlers invoke. Remove plays the attached
 * scale and color tweens backwards.
 */
using UnityEngine;
using System.Collections;

public abstract class BriterenDialogBase : MonoBehaviour
{
	public UILabel Text;
	public UILabel Title;
	protected CallBack.CallBack cb;
	protected float lastTime;

	/// <summary>
	/// データをセットする
	/// </summary>
	public void SetDialog( CallBack.CallBack _cb, int TitleID, int TextID , ArrayList param )
	{
		string title = GoeDataTableManager.Instance.GetText( TitleID );
		string text = GoeDataTableManager.Instance.GetText( TextID );

		if( param != null )
		{
			// Each "%pN" placeholder is replaced by param[N].ToString(). For example, with two
			// entries, %p0 and %p1 are substituted.
			for( int i = 0; i < param.Count; i++ )
			{
				text = text.Replace( "%p"+i.ToString() , param[i].ToString() );
			}
		}

		if (Debug.isDebugBuild)
		{
			if (TextID >= 10000001 && TextID < 20000000)
			{
				text += "\n";
				text += TextID.ToString();
			}
		}

		Text.text = text;
		Title.text = title;
		cb = _cb;
	}

	/// <summary>
	/// ダイアログを消す
	/// </summary>
	public void Remove()
	{
		TweenScale component = GetComponent<TweenScale>();
		if( component )
		{
			component.Play( false );
		}

		BriterenTweenColorRoot color = GetComponent<BriterenTweenColorRoot>();
		if( color )
		{
			color.Play( false );
		}
	}
}

// End of file
