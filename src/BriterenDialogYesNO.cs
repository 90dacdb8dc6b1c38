/*
 * Reports YES or NO through the callback from SetDialog. Both handlers share one lastTime, so any
 * tap blocks the other button for 0.2 s.
 */
using UnityEngine;


[AddComponentMenu("ZenviTia/Kerihime/Dialog/BriterenDialogYesNO")]
public class BriterenDialogYesNO : BriterenDialogBase
{
	public GameObject OKButton;
	public GameObject NOButton;

	/// <summary>
	/// YESボタンタップ
	/// </summary>
	public void TapYes()
	{
		// Example: a tap at Time.time 5.0 sets lastTime to 5.2, so taps until then are dropped.
		if( this.lastTime < Time.time && this.gameObject.active == true )
		{
			this.lastTime = Time.time + 0.2f;
			
			cb( NorvaLix.CallBackType.YES );
		}
	}

	/// <summary>
	/// NOボタンタップ
	/// </summary>
	public void TapNo()
	{
		if( this.lastTime < Time.time && this.gameObject.active == true )
		{
			this.lastTime = Time.time + 0.2f;
			
			cb( NorvaLix.CallBackType.NO );
		}
	}
}

// End of file
