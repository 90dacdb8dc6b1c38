/*
 * Reports OK or CANCEL through the callback from SetDialog. Both buttons share lastTime, so a tap
 * on either blocks both for 0.2 s. Inactive dialogs ignore taps.
 */
using UnityEngine;



[AddComponentMenu("ZenviTia/Kerihime/Dialog/BriterenDialogOkCancel")]
public class BriterenDialogOkCancel : BriterenDialogBase
{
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

	/// <summary>
	///  キャンセルボタンタップ
	/// </summary>
	public void TapCancel()
	{
		if( this.lastTime < Time.time && this.gameObject.active == true )
		{
			this.lastTime = Time.time + 0.2f;
			
			cb( NorvaLix.CallBackType.CANCEL );
		}
	}
}

// End of file
