/*
 * Shows a set of model renderers for a timed fade-in, stay and fade-out. Awake hides them, the
 * first RunElement frame shows them and picks FadeIn or Stay, and each later frame adds time to
 * nowStatusTime. When nowStatusTime reaches nextStatusTime, the element moves to the next status.
 * setStatus resets both timers and starts an alpha animation for the fade phases.
 * updateModelColorAnimation steps that animation and, only when the value changes, writes the
 * colour with the new alpha to the first material of each renderer and lets GoeAvatarManager
 * choose a shader for that alpha.
 */
using UnityEngine;

/**
 * スキル要素：姿勢モデルアニメ再生.
 */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillModelAnimationElement2")]
public class BriterenSkillModelAnimationElement2 : BriterenSkillBaseElement2{

	public string startAnimationName;

	public float fadeInTime = 0.0f;
	public float fadeOutTime = 0.0f;
	public float stayTime = 1.0f;

	/// <summary>
	/// Filled by editorSetup from all child renderers; setColor writes to the first material of
	/// each one.
	/// </summary>
	public Renderer[] modelRenderers;
	/// <summary>
	/// One GameObject per renderer, in the same order; stays null when no renderers were found, and
	/// setModelActive then does nothing.
	/// </summary>
	public GameObject[] modelGameObjects;
	
	private enum Status{
		None,
		FadeIn,
		Stay,
		FadeOut,
		End
		};
	private Status status;
	
	// 制御用
	private float nextStatusTime = 0.0f;
	/// <summary>
	/// nowStatusTime counts up in RunElement, and nextStatusTime is the length of the current
	/// status; setStatus zeroes both.
	/// </summary>
	private float nowStatusTime = 0.0f;

	// モデルが使用する予定のアニメーション
	private GoeAnimeLinearFloat alphaFadeAnimation;
	private BriterenAnimeColorBase colorAnimation;
	
	// 現在値
	private float nowModelAlpha = 1.0f;
	private Color nowModelColor = Color.white;


	/**
	 * エディターから値を設定した時の処理.
	 */
	protected override void editorSetup(){
		base.editorSetup();

		// モデルを作る
		modelRenderers = GetComponentsInChildren<Renderer>();
		modelGameObjects = null;
		
		// ゲームオブジェクトを取得しておく
		if( modelRenderers.Length > 0){
			modelGameObjects = new GameObject[modelRenderers.Length];
			
			for( int roop=0; roop<modelRenderers.Length; roop++){
				modelGameObjects[roop] = modelRenderers[roop].gameObject;
			}
		}
	}

	/**
	 * Awake
	 */
	protected override void Awake(){
		base.Awake();

		// オブジェクトの初期化
		setModelActive( false);
		setStatus( Status.None);	// 要素未開始
	}



	/**
	 * 要素の内容を実行する
	 */
	public override void RunElement(){
		
		if( recoveryFlag == true){
			return;
		}
		if( onceFlag == true){
			return;
		}
		
		// Only the first run frame shows the models and chooses the starting status; a fade time
		// of 0.001 or less skips that fade.
		if( GetRunFrameCount() == 1){
			// 要素開始
			setModelActive( true);
			
			if( fadeInTime > 0.001f){
				// intロジック開始
				setStatus( Status.FadeIn);
			}else{
				setStatus( Status.Stay);
			}
		}
		
		// 経過時間を確認しておく
		nowStatusTime += Time.deltaTime;

		// 現在のステータスを評価する
		if( nowStatusTime >= nextStatusTime){
			
			// 次のステータスへ
			switch( status){
			case Status.FadeIn:
				setStatus( Status.Stay);
				break;
			case Status.Stay:
				// With no fade-out time the models are hidden as soon as stayTime has passed.
				if( fadeOutTime > 0.001f){
					setStatus( Status.FadeOut);
				}else{
					setStatus( Status.End);
				}
				break;
			// No later status is set after FadeOut; the models stay active until EndElement hides
			// them.
			case Status.FadeOut:
				break;
			}
		}

		// アニメーションを更新
		updateModelColorAnimation();
	}

	/**
	 * 要素を終了させる
	 */
	public override void EndElement(){
		// オブジェクトの終了
		setModelActive( false);
	}



	/**
	 * オブジェクトのステータスを更新する
	 */
	private void setStatus( Status newStatus){
		
		// ステータスを設定
		status = newStatus;
		nextStatusTime = 0.0f;
		nowStatusTime = 0.0f;
		
		// ステータスごとの初期化を行う
		switch( status){
		case Status.None:
			break;
			
		case Status.FadeIn:
			if( fadeInTime > 0.001f){
				// The zero-time call applies alpha 0 at once, so the fade that follows runs from 0
				// to 1 over fadeInTime.
				setAlphaAnimation( 0.0f, 0.0f);
				setAlphaAnimation( 1.0f, fadeInTime);
				
				nextStatusTime = fadeInTime;
			}
			break;
		case Status.Stay:
			nextStatusTime = stayTime;
			break;
		case Status.FadeOut:
			if( fadeOutTime > 0.001f){
				// Fades from the current alpha, which is 1 after a completed fade-in.
				setAlphaAnimation( 0.0f, fadeOutTime);
				
				nextStatusTime = fadeOutTime;
			}
			break;
		case Status.End:
			setModelActive( false);
			break;
		}
	}
	
	/**
	 * モデルのアルファ値アニメを作成する
	 */
	private void setAlphaAnimation( float alpha, float animeTime){

		// Starts from nowModelAlpha, so a new fade continues from wherever the last value was.
		alphaFadeAnimation = new GoeAnimeLinearFloat(
			"alpha",
			nowModelAlpha,
			alpha,
			animeTime,
			GoeAnimeBase.LoopMode.None
			);
		
		// 1Fも経過させない場合は即座に更新させる
		if( animeTime < 0.01f){
			// Applies a zero-length animation now instead of on the next RunElement frame.
			updateModelColorAnimation();
		}
	}
	
	/**
	 * モデルの表示切り替え.
	 */
	private void setModelActive( bool sw){
		if( modelGameObjects != null){
			for( int roop=0; roop<modelGameObjects.Length; roop++){

				GameObject obj = modelGameObjects[roop];
				if( obj != null){
					// Writes only when the state actually differs.
					if( obj.active != sw){
						obj.active = sw;
					}
				}
			}
		}
	}
	
	/**
	 * モデルのカラーアニメを更新させる
	 */
	private void updateModelColorAnimation(){
		
		bool flag = false;
		if( alphaFadeAnimation != null){
			// alphaアニメーションを適用
			alphaFadeAnimation.Update();
			float alpha = alphaFadeAnimation.getValue();
			
			// 終了したら破棄
			if( alphaFadeAnimation.isEnd()){
				alphaFadeAnimation = null;
			}
			
			// The colour is rewritten only when alpha or colour changed during this call, so
			// frames with no change touch no materials.
			if( nowModelAlpha != alpha){
				nowModelAlpha = alpha;
				flag = true;
			}
		}
		
		if( colorAnimation != null){
			// カラーアニメーション開始
			colorAnimation.Update();
			Color col = colorAnimation.getValue();
			
			// 終了したら破棄
			if( colorAnimation.isEnd()){
				colorAnimation = null;
			}
			
			if( nowModelColor != col){
				nowModelColor = col;
				flag = true;
			}
		}
		
		if( flag){
			updateModelColor();
		}
	}

	
	/**
	 * モデルのカラーを更新する
	 */
	private void updateModelColor(){

		// alpha値の補正を行う
		Color col = new Color( nowModelColor.r, nowModelColor.g, nowModelColor.b, nowModelAlpha);
		setColor( col);
	}
	
	/**
	 * モデルのカラー設定を行う
	 */
	void setColor( Color col){
		if( modelRenderers != null){
			// Only materials[0] of each renderer is changed; GetAvatarShader picks a shader from
			// the current shader name and the alpha, and a null result leaves the shader as it is.
			foreach( Renderer tarModel in modelRenderers){

				// カラーを設定する
				tarModel.materials[0].color = col;
				
				// シェーダを取得する
				Shader curShader = GoeAvatarManager.Instance.GetAvatarShader( 
					tarModel.materials[0].shader.name,
					col.a);
				if( curShader){
					if( tarModel.materials[0].shader != curShader){
						// シェーダが異なる場合は設定する
						tarModel.materials[0].shader = curShader;
					}
				}

			}
		}
	}



}
