/*
 * Drives two sprite effects for a rank-8 star: a frame flash that steps FlashImage through a list
 * of sprite names, and an iTween alpha fade on FadeImage. Awake hides both sprites, and each
 * effect runs in a coroutine that is started and stopped by its string name. The fade runs in two
 * legs: the fade-in tween's completion callback clears WaitFadeInImage, which lets the coroutine
 * start the fade-out tween. UpdateAlpha hides a sprite whose alpha is below 0.01 instead of
 * drawing it nearly transparent.
 */
using UnityEngine;
using System.Collections;

public class GoeRank8StarFlash : MonoBehaviour {
	public enum	 EFFECT_TYPE {
		ONCE,	//１回だけ再生
		LOOP,	//ループで再生
	}
	
	public UISprite	FlashImage				= null;
	public string[]	FlashImageName			= new string[]{ "img_rank8_star_flash_1",
															"img_rank8_star_flash_2",
															"img_rank8_star_flash_3",
															"img_rank8_star_flash_4",
															"img_rank8_star_flash_5" 
															};
	public float	ChangeTime				= 0.1f;					//画像を切り替えるごとの秒数
	public float	WaitTime				= 0.5f;					//画像全部表示後の停止秒数
	public EFFECT_TYPE EffectType			= EFFECT_TYPE.ONCE;		//効果の種類

	/// <summary>
	/// Index into FlashImageName of the frame on screen; it is reset to 0 at each start and at each
	/// loop.
	/// </summary>
	private int		NowFlashIndex			= 0;

	//## フェイド用変数 ##
	[System.Serializable]
	public class FadeInfo{
		public float planeStartAlpha 			= 0;		//プレーンのスタートαチャンネル
		public float planeeEndAlpha 			= 1;		//プレーンのEndαチャンネル
		public float planeAlphaTime 			= 1;		//プレーンのアルファ操作時間(秒)
		public float planeAlphaDelayTime 		= 0;		//プレーンのアルファ変更までのディレイ時間(秒)
		public iTween.EaseType planeAlphaEaseType 	= iTween.EaseType.linear;
	};
	public UISprite FadeImage									= null;
	[Header("プレーン：フェイド・イン設定")]
	public FadeInfo dispFadeImageOnInfo							= new FadeInfo();
	[Header("プレーン：フェイド・アウト設定")]
	public FadeInfo dispFadeImageOffInfo						= new FadeInfo();
	/// <summary>
	/// True while the fade-in tween runs; the fade coroutine polls it every frame.
	/// </summary>
	bool			WaitFadeInImage								= false;


	//==============================================================================
	//	Instance
	//==============================================================================
	void Awake(){
		WaitFadeInImage					= false;
		// Awake dereferences both sprites, so both must be assigned before the object wakes.
		FlashImage.enabled				= false;
		FadeImage.enabled				= false;
	}


	//==============================================================================
	//	点滅
	//==============================================================================
	public void StartFlashEffect() {
		if ( null == FlashImage ) {
			return;
		}

		if (null == FlashImageName || FlashImageName.Length <= 0) {
			return;
		}

		// A zero or negative interval is rejected; the flash needs a positive time per frame.
		if ( 0.0f >= ChangeTime ) {
			return;
		}
		// Started by name so that StopFlashEffect can stop it with StopCoroutine(string).
		StartCoroutine( "StartFlashEffectfunction" );
	}

	public void StopFlashEffect() {
		StopCoroutine("StartFlashEffectfunction");
	}

	IEnumerator StartFlashEffectfunction() {
		FlashImage.spriteName	= FlashImageName[0];
		FlashImage.enabled		= true;
		NowFlashIndex			= 0;
		// With five names and a ChangeTime of 0.1, frames 0 to 4 appear at 0, 0.1, 0.2, 0.3 and
		// 0.4 seconds. At 0.5 the index reaches 5: ONCE hides the sprite and ends, while LOOP
		// hides it for the 0.5 WaitTime and shows frame 0 again at 1.0.
		while( true ) {
			yield return new WaitForSeconds( ChangeTime );

			++NowFlashIndex;
			if ( NowFlashIndex >= FlashImageName.Length ) {
				if ( EffectType == EFFECT_TYPE.ONCE ) {
					FlashImage.enabled		= false;
					yield break;
				} else {
					NowFlashIndex			= 0;
					if(WaitTime > 0.0f ){
						FlashImage.enabled	= false;
						yield return new WaitForSeconds( WaitTime );
					}
				}
			}
			// Re-enables the sprite after a LOOP pause has hidden it.
			FlashImage.enabled = true;
			FlashImage.spriteName = FlashImageName[NowFlashIndex];
		}
	}


	//==============================================================================
	//	フェイド
	//==============================================================================
	public void StartFadeEffect() {
		if( null == FadeImage ) {
			return;
		}

		// Snaps to the fade-in start alpha, because setAlpha reads the current alpha as the
		// tween's from value.
		Color boardFadeIn		= FadeImage.color;
		boardFadeIn.a			= dispFadeImageOnInfo.planeStartAlpha;
		FadeImage.color			= boardFadeIn;

		StartCoroutine("StartFadeEffectFunction");
	}

	public void StopFadeEffect() {
		// Stops the tween as well, since stopping only the coroutine would leave a running tween
		// still changing the alpha.
		iTween.StopByName( gameObject, "updateFadeImageAlpha");
		StopCoroutine("StartFadeEffectFunction");
	}

	IEnumerator StartFadeEffectFunction() {
		//フェード表示
		WaitFadeInImage = true;
		setAlpha( dispFadeImageOnInfo, "updateFadeImageAlpha", "completeFadeImageAlpha", FadeImage );

		// Waits frame by frame until completeFadeImageAlpha clears the flag at the end of the
		// fade-in tween.
		while( true == WaitFadeInImage ){
			yield return null;
		}

		//アルファ値変更
		setAlpha( dispFadeImageOffInfo, "updateFadeImageAlpha", "completeFadeImageAlpha", FadeImage );
	}

	void setAlpha( FadeInfo fadeInfo, string onupdate, string oncomplete, UISprite image ) {
		// 演出用アニメーション処理状態の初期化
		iTween.StopByName( gameObject, onupdate);

		// For under 0.01 seconds, the end alpha is applied at once, with no tween and no delay.
		if( fadeInfo.planeAlphaTime < 0.01f ){
			// 演出時間が0に近い場合はアニメーションの処理をしない。
			UpdateAlpha( fadeInfo.planeeEndAlpha, image );
		}else{
			Color boardColor		= image.color;
			// The tween is named after its onupdate callback, matching the StopByName calls. Its
			// from value is the current alpha, so each leg continues from where the previous one
			// left off.
			iTween.ValueTo( gameObject,
						iTween.Hash(
							"name",			onupdate,
							"from",			boardColor.a,
							"to",			fadeInfo.planeeEndAlpha,
							"delay",		fadeInfo.planeAlphaDelayTime,
							"time",			fadeInfo.planeAlphaTime,
							"easetype",		fadeInfo.planeAlphaEaseType,
							"onupdate",		onupdate,
							"oncomplete",	oncomplete
						)
			);
		}
	}

	void updateFadeImageAlpha( float value ) {
		if( null != FadeImage ){
			UpdateAlpha( value, FadeImage );
		}
	}

	void completeFadeImageAlpha() {
		WaitFadeInImage			= false;
	}

	//==============================================================================
	//	ボードのアルファ更新
	//==============================================================================
	void UpdateAlpha( float alpha, UISprite image ) {
		if( null != image ){
			// Below 0.01 the sprite is disabled and its color is left unchanged; a fade-out to 0
			// ends hidden, keeping the last alpha it drew.
			if( alpha < 0.01f ){
				if( image.enabled ){
					image.enabled = false;
				}
				return;
			}else{
				if( !image.enabled ){
					image.enabled = true;
				}
			}
			Color boardColor	= image.color;
			boardColor.a 		= alpha;
			image.color 		= boardColor;
		}
	}
}
