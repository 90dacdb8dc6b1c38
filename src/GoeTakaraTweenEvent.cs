/*
 * Pulses this object's scale by 10% in x and y, repeating sooner as the count in
 * TreasureShipIconLabel grows. It grows over 0.2 s, and the finish callback tweens back to the
 * resting scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GoeTakaraTweenEvent : MonoBehaviour
{
	public UILabel TreasureShipIconLabel;
	
	private float nextPlayTime ;		//次にアニメーションを再生する時刻
	private float upScl ;				//グロースケール

	Vector3 scl = Vector3.zero;

	void Awake()
	{
		// Captures the resting scale once, before any tween runs.
		if( scl == Vector3.zero )	scl = this.gameObject.transform.localScale;
	}

	void Update()
	{
		// nextPlayTime starts at 0, so the first Update plays at once.
		if ( nextPlayTime < Time.time )		//アニメーションを再生する判定
		{
			TreasureShipIconGo();
		}
	}
	
	/// <summary>
	/// animation處理
	/// </summary>
	private void TreasureShipIconGo()
	{
		int number = 0;	//個数
		if (TreasureShipIconLabel != null && TreasureShipIconLabel.text.Length > 0)	number = int.Parse( TreasureShipIconLabel.text );
		
		//animation start
		if ( 0 <= number && number < 5 ){
			// Intervals: counts 0–4 replay every 4 s, 5–9 every 3 s, 10–14 every 2 s, and 15 or
			// more every second.
			nextPlayTime = Time.time + 4;
			upScl = 1.1f;
		}else if ( 5 <= number && number < 10){
			nextPlayTime = Time.time + 3;
			upScl = 1.1f;
		}else if (10 <= number && number < 15) {
			nextPlayTime = Time.time + 2;
			upScl = 1.1f;
		}else if (15 <= number) {
			nextPlayTime = Time.time + 1;
			upScl = 1.1f;
		}
		
		//Size設置
		Vector3 tempSize = new Vector3( scl.x * upScl ,scl.y * upScl ,scl.z );
		
		//Scale patten
		TweenScale tween = TweenScale.Begin(this.gameObject, 0.2f, tempSize);
		
		//Scale patten end function
		this.gameObject.GetComponent<TweenScale>().onFinished = TreasureShipIconFinish;
	}
	
	//Scale patten終end function
	void TreasureShipIconFinish(UITweener tween)
	{

		TweenScale tween2 = TweenScale.Begin(this.gameObject, 0.2f, scl);
	}
}
