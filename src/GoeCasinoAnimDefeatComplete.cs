/*
 * Plays a timed reward pop-up for a defeat. The coroutine activates the root, builds the medal
 * count from per-digit sprites plus a unit sprite, and pops the count in with iTween scaling and
 * fading. It then starts two named skills and dims a mask sprite, fades everything out, and
 * deactivates the root. Digit sprites are instantiated from a prefab only when needed, kept in a
 * list and reused by later plays. iTween "onupdate" calls SetNumberAlpha and SetAlphaMask by name,
 * so renaming those methods silently breaks the fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//==================================================================================================================
/**
 * @brief   闘牌師撃破アニメーション
 */
public class GoeCasinoAnimDefeatComplete : GoeCasinoAnimBase
{
	/// <summary>
	/// Horizontal step per digit in local units; the unit sprite sits half the total digit width to
	/// the right, and each digit steps left by this amount.
	/// </summary>
	private const float	POINT_SIZE_X = 25;
	
	[SerializeField]
	private GameObject		objSystemRoot;
	
	[SerializeField]
	private GameObject		objRewardRoot;		//!< 効果の親
	
	[SerializeField]
	private UISprite		spriteMask;			//!< 暗幕
	
	[SerializeField]
	private BriterenSkillManager2 skillToubatuSeikou;
	
	[SerializeField]
	private BriterenSkillManager2 skillIntensiveLine;
	
	[SerializeField]
	private GameObject			prefabNumberObject;		// create object

	[SerializeField]
	private UISprite			spriteMai;					// 「枚」スプライト
	
	[SerializeField]
	private Transform			pointNumber;			// リザルトの基点
	
	[SerializeField]
	private int					numberDepth;			// リザルトの深度
	
	/// <summary>
	/// Index 0 holds the ones digit; the list only grows and its sprites are reused by later
	/// CreateNumber calls.
	/// </summary>
	List<UISprite> numberSprits = new List<UISprite>();
	
	
	//==========================================================================
	// 公開関数
	//==========================================================================
	/// メモリ開放
	public void Release()
	{
		// Only drops the references; the instantiated objects stay under pointNumber, and the next
		// CreateNumber instantiates fresh ones.
		numberSprits.Clear();
	}
	
	//==========================================================================
	// 内部関数
	//==========================================================================
	/// 初期化
	void InitTransform()
	{
		// Undoes the 1.5 scale left by the previous play's ending tween.
		objRewardRoot.transform.localScale = Vector3.one;
		
		SetAlphaMask(0);
	}

	//==========================================================================
	//
	//==========================================================================
	//! 闘牌師撃破アニメーション
	public IEnumerator PlayDefeatCompletePerform(int _getRewardMedal)
	{
		// パーツの有効化
		objSystemRoot.SetActive( true );
		
		// Transform初期化
		InitTransform();
		
		// リワードポイント表示
		CreateNumber( _getRewardMedal );
		
		// 有効化
		SetNumberAlpha( 0.0f );
		
		// スキル制御
		StartSkill( skillToubatuSeikou, "P_Toubatsu_Effect" );
		
		// Snapping to 1.5 and then tweening to 1.3 gives a quick shrinking pop-in.
		objRewardRoot.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
		
		iTween.ScaleTo( objRewardRoot, iTween.Hash(
			"x", 	1.3f,
			"y", 	1.3f,
		    "time", 	0.1f,
        	"easetype", iTween.EaseType.linear,
			"isLocal", true));
		
		// Fades the digits and unit in over the same 0.1s as the scale; the 0.11s wait below lets
		// both finish.
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", 	0.0f,
			"to", 		1.0f,
		    "time", 	0.1f,
        	"easetype", iTween.EaseType.linear,
			"onupdate", "SetNumberAlpha"));
		
		yield return new WaitForSeconds( 0.11f );
		
		StartSkill( skillIntensiveLine, "P_Intensive_line" );
		
		// The mask only reaches 0.4, so the scene behind stays partly visible.
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", 	0.0f,
			"to", 		0.4f,
		    "time", 	0.5f,
        	"easetype", iTween.EaseType.linear,
			"onupdate", "SetAlphaMask"));
		
		// 待機時間
		yield return new WaitForSeconds( 1.6f );
		
		iTween.ScaleTo( objRewardRoot, iTween.Hash(
			"x", 	1.5f,
			"y", 	1.5f,
		    "time", 	0.1f,
        	"easetype", iTween.EaseType.linear,
			"isLocal", true));
		
		// Animation:フェードアウト
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", 	1.0f,
			"to", 		0.0f,
		    "time", 	0.1f,
        	"easetype", iTween.EaseType.linear,
			"onupdate", "SetNumberAlpha"));
		
		yield return new WaitForSeconds( 0.1f );
		
		// Animation:フェードアウト
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", 	0.4f,
			"to", 		0.0f,
		    "time", 	0.16666f,
        	"easetype", iTween.EaseType.linear,
			"onupdate", "SetAlphaMask"));
		
		// 0.2s covers the 0.16666s mask fade before the tweens are stopped.
		yield return new WaitForSeconds( 0.2f );
		
		// スキルのループだけを解除する
		StopSkill( "P_Intensive_line", true );
		
		// イージング停止
		iTween.Stop( gameObject );
		
		// Stops any tween still running so it cannot overwrite the alpha and enable state reset
		// below.
		iTween.Stop( objRewardRoot );
		
		// 透明に戻す
		SetNumberAlpha( 0.0f );
		
		// 無効化
		SetNumberEnable( false );
		
		// パーツの無効化
		objSystemRoot.SetActive( false );
	}
	
	
	//--------------------------------------------------------------------------
	//! アルファ値入力:暗幕
	void SetAlphaMask( float _value )
	{
		spriteMask.alpha = _value;
	}
	
	
	//--------------------------------------------------------------------------
	//! リワード表示
	void CreateNumber( int _number )
	{
		string numberName = "img_number_gold_";
		
		// 桁数取得
		int numberLength = (_number).ToString("D").Length;
		
		Vector3 apos		= Vector3.zero;
		apos.x 				= POINT_SIZE_X * 0.5f * numberLength;
		
		// 単位
		spriteMai.transform.localPosition	= apos;
		spriteMai.enabled					= true;

		// １桁目(2回目からは-POINT_SIZE_X分)
		apos.x -= POINT_SIZE_X;
		
		for ( int num = 0; num < numberLength; num++ )
		{
			// 割り算した余りが数値
			int setNum = _number % 10;
	
			// 小数点以下の切り捨て
			_number = _number / 10;
			
			UISprite setSprits = null;
			
			// 数字を設定できる状態
			if( numberSprits.Count > num )
			{
				setSprits = numberSprits[ num ];
			}
			// 生成して設定
			else
			{
				// 生成
				GameObject createObject = Object.Instantiate( prefabNumberObject );
		
				if( createObject )
				{
					setSprits = createObject.GetComponent< UISprite >();
				
					// 子に設定して位置・スケールをセット
					Transform t		= createObject.transform;
					// Holds the prefab's scale, not a position; it is restored after reparenting
					// because assigning parent keeps the world transform and would change the
					// local scale.
					Vector3 localPos	= t.localScale;
					
					t.parent	= pointNumber;
					
					t.localScale	= localPos;
					
					numberSprits.Add( setSprits );
				}

			}
	
			if( setSprits )
			{
				// 再設定
				setSprits.transform.localPosition	= apos;
				// The name is the prefix plus the digit 0–9.
				setSprits.spriteName				= numberName + setNum;
				
				setSprits.depth						= numberDepth;
				// Starts transparent so nothing shows until the fade-in tween raises it.
				setSprits.alpha						= 0.0f;
				
				if( !setSprits.enabled)
				{
					setSprits.enabled = true;
				}
			}
			
			// インデクス分減らしておく
			apos.x -= POINT_SIZE_X;
		}
		
		// 残りを無効化
		for ( int num = numberLength; num < numberSprits.Count; num++ )
		{
			// Hides digits left from a longer earlier value, e.g. showing 56 after 1234 disables
			// indices 2 and 3.
			UISprite setSprits = numberSprits[ num ];
			
			if( setSprits )
			{
				setSprits.enabled = false;
			}
		}
	}
	
	
	//--------------------------------------------------------------------------
	//! アルファ値入力:数値
	void SetNumberAlpha( float _value )
	{
		for ( int num = 0; num < numberSprits.Count; num++ )
		{
			// Also sets alpha on disabled leftover sprites, which stay hidden.
			numberSprits[ num ].alpha = _value;
		}
		spriteMai.alpha = _value;
	}
	
	//--------------------------------------------------------------------------
	//! スプライトの有効状態設定：数値
	void SetNumberEnable( bool _flag )
	{
		for ( int num = 0; num < numberSprits.Count; num++ )
		{
			numberSprits[ num ].enabled = _flag;
		}
		spriteMai.enabled = _flag;
	}
}
