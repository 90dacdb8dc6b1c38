/*
 * Fades a mask sprite's alpha with a TweenColor and controls its collider and active state.
 * StartMask activates the object, turns on the collider and tweens from alpha 0 to the given
 * alpha. StartMaskColliderOnly turns on only the blocking collider and keeps the sprite hidden.
 * CloseMask plays the tween backwards, or hides everything at once when the time is 0.01 or less.
 * MaskFinished is called when the tween ends and deactivates the object once the alpha is near
 * zero and the collider is off.
 */
using UnityEngine;

//────────────────────────────────────────────────────────
// ● 変更元
//  TweenColor
//
// ● 変更内容
// ・マスクのアルファのみの変更に特化させたもの。
//
//────────────────────────────────────────────────────────
/// <summary>
/// GoeMaskAnimationはColorのアルファのみの変更に特化させたTweeneです。
/// </summary>

#region 【イベントハンドラ】
/// <summary>
/// メンバー”callWhenFinished”に指定されたメソッド"MaskFinished"を提供します。
/// </summary>
#endregion

[RequireComponent(typeof(TweenColor))]
[AddComponentMenu("ZenviTia/Kerihime2/GUI/GoeMaskAnimation")]
public class GoeMaskAnimation : MonoBehaviour
{
	UISprite maskSprite;
	Collider maskCollider;
	TweenColor maskTween;

	bool finishColliderOff = false;

	void Awake()
	{
		maskSprite = GetComponent<UISprite>();
		// The mask starts transparent and hidden, with both tween colours at zero, so nothing
		// shows until StartMask.
		maskSprite.color = new Color( 0,0,0,0 );
		maskSprite.enabled = false;

		maskCollider = GetComponent<Collider>();

		maskTween = GetComponent<TweenColor>();
		maskTween.ignoreTimeScale = false;
		maskTween.from = new Color( 0,0,0,0 );
		maskTween.to = new Color( 0,0,0,0 );
		maskTween.eventReceiver = gameObject;
		// The tween reports its end by calling MaskFinished on this object.
		maskTween.callWhenFinished = "MaskFinished";

		maskTween.enabled = false;
		finishColliderOff = false;
	}

	public void StartMask( float time, float alpha )
	{
		this.gameObject.active = true;
		if( maskCollider ){
			maskCollider.enabled = true;
		}
		if( maskTween )
		{
			maskTween.from = new Color( 0,0,0,0 );
			maskTween.to = new Color( 0,0,0,alpha );
			maskTween.duration = time;
			finishColliderOff = false;
			maskSprite.enabled = true;
			maskTween.Play( true );
		}
	}
	public void StartMask( float time, float alpha, Color color )
	{
		this.gameObject.active = true;
		if( maskCollider ){
			maskCollider.enabled = true;
		}
		if( maskTween )
		{
			maskTween.from = new Color( color.r,color.g,color.b,0 );
			maskTween.to = new Color( color.r,color.g,color.b,alpha );
			maskTween.duration = time;
			finishColliderOff = false;
			maskSprite.enabled = true;
			maskTween.Play( true );
		}
	}
	public void StartMaskColliderOnly()
	{
		this.gameObject.active = true;
		if( maskCollider ){
			maskCollider.enabled = true;
		}
		if( maskTween )
		{
			finishColliderOff = false;
			maskTween.Reset();
			maskSprite.color = new Color( 0,0,0,0 );
			maskSprite.enabled = false;
		}
	}
	public void CloseMask( float time )
	{
		// Example: 0.001 hides the mask at once; 0.2 fades it out over 0.2 s.
		if( time > 0.01f )
		{
			if( maskTween )
			{
				finishColliderOff = true;
				// Only from is reset here. to keeps the alpha set by the last StartMask, so the
				// backwards play fades from that alpha down to 0.
				maskTween.from = new Color( 0,0,0,0 );
				maskTween.duration = time;
				maskTween.enabled = true;
				maskTween.Play( false );
			}
		}
		else
		{
			finishColliderOff = false;
			maskSprite.enabled = false;
			if( maskCollider ){
				maskCollider.enabled = false;
			}
			this.gameObject.active = false;
		}
	}
	public void CloseMask( float time, Color color )
	{
		if( time > 0.01f )
		{
			if( maskTween )
			{
				finishColliderOff = true;
				maskTween.from = new Color( color.r,color.g,color.b,0 );
				maskTween.duration = time;
				maskTween.enabled = true;
				maskTween.Play( false );
			}
		}
		else
		{
			finishColliderOff = false;
			maskSprite.enabled = false;
			if( maskCollider ){
				maskCollider.enabled = false;
			}
			this.gameObject.active = false;
		}
	}

	//Tweneのcallbackイベント
	void MaskFinished(UITweener tw)
	{
		// Runs at the end of both fade-in and fade-out, but acts only when the alpha has ended
		// near zero.
		if( maskSprite.color.a < 0.01f )
		{
			maskSprite.enabled = false;
			// finishColliderOff is set only by a timed CloseMask, so only that fade-out turns the
			// collider off.
			if( maskCollider && finishColliderOff ){
				maskCollider.enabled = false;
			}

			// The object is deactivated only when there is no collider or the collider is already
			// off.
			if( maskCollider == null )
			{
				this.gameObject.active = false;
			}
			else if( maskCollider.enabled == false )
			{
				this.gameObject.active = false;
			}
		}
	}
}
