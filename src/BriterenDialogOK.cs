/*
 * Reports OK through the callback set by SetDialog, ignoring repeat taps within 0.2 s and taps
 * while inactive.
 */
using UnityEngine;



[AddComponentMenu("ZenviTia/Kerihime/Dialog/BriterenDialogOK")]
public class BriterenDialogOK : BriterenDialogBase
{
	public GameObject OKButton;

	/// <summary>
	///  OKボタンタップ
	/// </summary>
	public void TapOK()
	{
		if( this.lastTime < Time.time && this.gameObject.active == true )
		{
			this.lastTime = Time.time + 0.2f;

			cb( NorvaLix.CallBackType.OK );
		}
	}
}

// End of file
