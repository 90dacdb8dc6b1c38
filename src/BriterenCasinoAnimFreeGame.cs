/*
 * Drives the free-game overlay of the slot screen: a remaining-count row built from separate
 * sprites, a mask animated through listAnimMask, a spawned slot cut-in, and a closing banner.
 * Motion comes from iTween tweens. Alpha fades run as ValueTo tweens on this GameObject whose
 * onupdate names the SetAlpha* receivers, so those method names must not change. The count uses
 * two sprites, spriteCount[0] and [1], alternated through isCountFirst so a new number can slide
 * in while the old one slides out. Several coroutines are started by string name, which also ties
 * behaviour to method names.
 */
using UnityEngine;
using System.Collections;

public class BriterenCasinoAnimFreeGame : GoeCasinoAnimBase
{
	
	/// <summary>
	/// Each value is passed as an int to BriterenCasinoFrameAnimation.Play, so the order must match
	/// the animation indices configured on every mask.
	/// </summary>
	public enum MASK_ANIMATION
	{
		MA_INIT = 0,
		MA_START,
		MA_STOP,
		MA_NUMBER_DECISION,
		MA_FADE_IN,
		MA_FADE_OUT
	};

	public GoeCasinoFrameAnimation[] listAnimMask;
	public GameObject objSlotCutinRoot;
	public GameObject objFreeGameMask;

	public Transform rootFreeGameCountLabel;
	public Transform rootSyuuryouLabel;

	public UISprite[] spriteCount;
	public UISprite spriteFreeGame;
	public UISprite spriteKai;
	public UISprite spriteKakutoku;
	public UISprite spriteNokori;
	public UISprite spriteRi;
	public UISprite spriteSyuu;
	public UISprite spriteRyou;

	/// <summary>
	/// True while spriteCount[0] holds the number on screen and false when spriteCount[1] does.
	/// AnimFreeGameNumberCoroutine writes the next number into the other slot and flips it, and the
	/// fade-out paths read it so they fade only the visible slot.
	/// </summary>
	private bool isCountFirst = true;
	/// <summary>
	/// Component on the instance made by CreateSlotCutIn. It stays null until then, and the cut-in
	/// play and stop methods do nothing while it is null.
	/// </summary>
	private BriterenCasinoAnimSlotCutin scrSlotCutIn;

	/// <summary>
	/// Puts the count row straight into its settled top-bar layout with no animation, with slot 0
	/// as the visible number. The positions and scales here (count x 138, Kai x 194, FreeGame x
	/// -92, Nokori x 42, Ri x 85) must match where AnimFreeGameEndPerformCoroutine animates the
	/// same sprites.
	/// </summary>
	public void SetFreeGameResumeUI (int _freeGameCount)
	{
		isCountFirst = true;
		rootFreeGameCountLabel.localPosition = new Vector3 (0, 207, 0);
		rootFreeGameCountLabel.localScale = new Vector3 (1, 1, 1);
		if (isCountFirst)
			spriteCount [0].alpha = 1.0f;
		else
			spriteCount [1].alpha = 1.0f;
		spriteCount [0].gameObject.SetActive (true);
		spriteCount [0].spriteName = GoeCasinoSlotSymbol.GetFreeGameNumberSpriteName (_freeGameCount);
		spriteCount [0].transform.localPosition = new Vector3 (138, 0, 0);
		spriteCount [0].transform.localScale = new Vector3 (63, 63, 1);

		spriteFreeGame.gameObject.SetActive (true);
		spriteFreeGame.transform.localPosition = new Vector3 (-92, 0, 1);
		spriteFreeGame.transform.localScale = new Vector3(203,44.8f,1);
		spriteFreeGame.alpha = 1.0f;

		spriteKai.gameObject.SetActive (true);
		spriteKai.transform.localPosition = new Vector3 (194, 0, 0);
		spriteKai.transform.localScale = new Vector3 (49, 49, 1);
		spriteKai.alpha = 1.0f;

		spriteNokori.gameObject.SetActive (true);
		spriteNokori.transform.localPosition = new Vector3 (42, 0, 0);
		spriteNokori.transform.localScale = new Vector3 (49, 49, 1);
		spriteNokori.alpha = 1.0f;

		spriteRi.gameObject.SetActive (true);
		spriteRi.transform.localPosition = new Vector3 (85, 0, 0);
		spriteRi.transform.localScale = new Vector3 (49, 49, 1);
		spriteRi.alpha = 1.0f;
	}

	public void CreateSlotCutIn (GameObject _assetSlotCutIn)
	{
		if (_assetSlotCutIn == null)
			return;

		GameObject effectSlotCutIn = Instantiate (_assetSlotCutIn);
		if (effectSlotCutIn == null) {
			GoeLogManager.Instance.LogError ("CreateSlotCutInObjectNone");
			return;
		}

		// Assigning parent keeps the world transform, so the local position, rotation and scale
		// are reset afterwards to place the instance exactly on the root.
		effectSlotCutIn.transform.parent = objSlotCutinRoot.transform;
		effectSlotCutIn.transform.localPosition = Vector3.zero;
		effectSlotCutIn.transform.localRotation = Quaternion.identity;
		effectSlotCutIn.transform.localScale = Vector3.one;
		// Kept hidden until PlayFreeGameCutinPerform activates it.
		effectSlotCutIn.SetActive (false);

		scrSlotCutIn = effectSlotCutIn.GetComponent<BriterenCasinoAnimSlotCutin> ();

		// Without the component the instance stays in the hierarchy, but the cut-in play and stop
		// calls become no-ops.
		if (scrSlotCutIn == null) {
			GoeLogManager.Instance.LogError ("CreateSlotCutInScriptNone");
			return;
		}
	}

	#region FreeGameCutIn
	public void PlayFreeGameCutinPerform ()
	{
		if (scrSlotCutIn != null) {
			scrSlotCutIn.gameObject.SetActive (true);
			scrSlotCutIn.Play ();
		}
	}

	public void StopFreeGameCutinPerform ()
	{
		if (scrSlotCutIn != null) {
			scrSlotCutIn.gameObject.SetActive (false);
		}
	}
	#endregion

	#region Masks
	/// <summary>
	/// Sends the same animation index to every mask in the array; an empty array plays nothing.
	/// </summary>
	public void PlayMaskAnimation (MASK_ANIMATION _maskAnimation)
	{
		for (int i = 0; i < listAnimMask.Length; ++i) {
			listAnimMask [i].Play ((int)_maskAnimation);
		}
	}

	public void InitFreeGameMask ()
	{
		// The mask object is switched on here. AnimNumberDecisionCoroutine and AnimFreeGameEnd are
		// where it is switched off again.
		objFreeGameMask.SetActive (true);
		PlayMaskAnimation (MASK_ANIMATION.MA_INIT);
	}

	public void PlayFreeGameMask ()
	{
		PlayMaskAnimation (MASK_ANIMATION.MA_START);
	}

	public void StopFreeGameMask ()
	{
		PlayMaskAnimation (MASK_ANIMATION.MA_STOP);
	}

	public void AnimNumberDecision ()
	{
		StartCoroutine ("AnimNumberDecisionCoroutine");
	}

	/// <summary>
	/// Plays the number-decision animation and gives it 1.5 s before hiding the mask object.
	/// </summary>
	private IEnumerator AnimNumberDecisionCoroutine ()
	{
		PlayMaskAnimation (MASK_ANIMATION.MA_NUMBER_DECISION);
		yield return new WaitForSeconds (1.5f);
		objFreeGameMask.SetActive (false);
	}
	#endregion

	#region FreeGameEndPerform
	/// <summary>
	/// Count-won sequence. The number first grows at the bottom of the screen (scale 90 to 135 over
	/// 1 s). Then the number, Kai, Kakutoku and FreeGame assemble with 0.7 s tweens. A second later
	/// they slide into the top-bar layout used by SetFreeGameResumeUI while Nokori and Ri drop in.
	/// isCountFirst is reset so slot 0 is the visible number afterwards.
	/// </summary>
	public IEnumerator AnimFreeGameEndPerformCoroutine (int _freeGameCount)
	{
		isCountFirst = true;
		spriteCount [0].spriteName = GoeCasinoSlotSymbol.GetFreeGameNumberSpriteName (_freeGameCount);
		rootFreeGameCountLabel.localPosition = new Vector3 (0, 207, 0);
		rootFreeGameCountLabel.localScale = new Vector3 (1, 1, 1);

		spriteCount [0].gameObject.SetActive (true);
		spriteCount [0].transform.localPosition = new Vector3 (0, -229.5f, 0);
		spriteCount [0].transform.localScale = new Vector3 (90, 90, 1);
		spriteCount [0].alpha = 1.0f;
		iTween.ScaleTo (spriteCount [0].gameObject, iTween.Hash (
			"x", 135f,
			"y", 135f,
			"time", 1f,
			"isLocal", true));

		yield return new WaitForSeconds (1.0f);

		spriteFreeGame.gameObject.SetActive (true);
		spriteKai.gameObject.SetActive (true);
		spriteKakutoku.gameObject.SetActive (true);

		iTween.ScaleTo (spriteCount [0].gameObject, iTween.Hash (
			"x", 108f,
			"y", 108f,
			"time", 0.7f,
			"isLocal", true));
		iTween.MoveTo (spriteCount [0].gameObject, iTween.Hash (
			"x", -125,
			"time", 0.7f,
			"easetype", iTween.EaseType.easeOutQuart,
			"isLocal", true));

		spriteKai.transform.localPosition = new Vector3 (-38, -222.8f, 0);
		spriteKai.transform.localScale = new Vector3 (70, 70, 0);
		spriteKai.alpha = 1.0f;

		// Kakutoku starts at five times its settled size (850x500 against 170x100) and fully
		// transparent, so it shrinks and fades in over the same 0.7 s.
		spriteKakutoku.transform.localScale = new Vector3 (850, 500, 1);
		spriteKakutoku.alpha = 0.0f;
		iTween.ScaleTo (spriteKakutoku.gameObject, iTween.Hash (
			"x", 170f,
			"y", 100f,
			"time", 0.7f,
			"easetype", iTween.EaseType.easeOutBounce,
			"isLocal", true));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1f,
			"easetype", iTween.EaseType.easeOutQuart,
			"time", 0.7f,
			"onupdate", "SetAlphaKakutoku"));

		// FreeGame starts transparent, 26 units below its target y of -96, and rises while fading
		// in.
		spriteFreeGame.alpha = 0f;
		spriteFreeGame.transform.localPosition = new Vector3 (0, -122f, 0);
		spriteFreeGame.transform.localScale = new Vector3(290,64.0f,0);
		iTween.MoveTo (spriteFreeGame.gameObject, iTween.Hash (
			"y", -96f,
			"time", 0.7f,
			"easetype", iTween.EaseType.easeOutQuart,
			"isLocal", true));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1f,
			"easetype", iTween.EaseType.easeOutQuart,
			"time", 0.7f,
			"onupdate", "SetAlphaFreeGame"));

		yield return new WaitForSeconds (1.0f);

		spriteNokori.gameObject.SetActive (true);
		spriteRi.gameObject.SetActive (true);

		iTween.MoveTo (spriteCount [0].gameObject, iTween.Hash (
			"x", 138,
			"y", 0,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));
		iTween.MoveTo (spriteKai.gameObject, iTween.Hash (
			"x", 194,
			"y", 0,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));
		iTween.MoveTo (spriteFreeGame.gameObject, iTween.Hash (
			"x", -92, 
			"y", 0f,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));
		iTween.ScaleTo (spriteCount [0].gameObject, iTween.Hash (
			"x", 63f,
			"y", 63f, 
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));
		iTween.ScaleTo (spriteKai.gameObject, iTween.Hash (
			"x", 49f,
			"y", 49f, 
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));
		iTween.ScaleTo (spriteFreeGame.gameObject, iTween.Hash (
			"x",203f,
			"y",44.8f,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));

		// Nokori and Ri start 293 units above the row and fall into place with elastic easing. The
		// 0.2 s and 0.4 s delays stagger them, so Ri settles 1.4 s after this point.
		spriteNokori.alpha = 1.0f;
		spriteNokori.transform.localPosition = new Vector3 (42, 293, 0);
		spriteNokori.transform.localScale = new Vector3 (49, 49, 0);
		iTween.MoveTo (spriteNokori.gameObject, iTween.Hash (
			"x", 42,
			"y", 0f,
			"time", 1.0f,
			"delay", 0.2f,
			"easetype", iTween.EaseType.easeOutElastic,
			"isLocal", true));

		spriteRi.alpha = 1.0f;
		spriteRi.transform.localPosition = new Vector3 (85, 293, 0);
		spriteRi.transform.localScale = new Vector3 (49, 49, 0);
		iTween.MoveTo (spriteRi.gameObject, iTween.Hash (
			"x", 85,
			"y", 0f,
			"time", 1.0f,
			"delay", 0.4f,
			"easetype", iTween.EaseType.easeOutElastic,
			"isLocal", true));

		// Kakutoku is reset to its settled size and grows back to 850x500 while fading out,
		// reversing its entrance.
		spriteKakutoku.transform.localScale = new Vector3 (170, 100, 1);
		spriteKakutoku.alpha = 1.0f;
		iTween.ScaleTo (spriteKakutoku.gameObject, iTween.Hash (
			"x", 850f, 
			"y", 500f, 
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutBounce,
			"isLocal", true));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutQuart, 
			"onupdate", "SetAlphaKakutoku"));

		// Only 0.7 s is waited, so the coroutine returns while the Nokori and Ri drops (up to 1.4
		// s) are still running. Kakutoku is hidden once its 0.5 s fade has finished.
		yield return new WaitForSeconds (0.7f);
		spriteKakutoku.gameObject.SetActive (false);
	}

	/// <summary>
	/// Shows a new count. The value goes into whichever slot is hidden and the flag flips: with
	/// isCountFirst true, the number is written to spriteCount[1], slot 1 slides in, slot 0 slides
	/// out, and isCountFirst becomes false. A count of 1 or more pulses the row. A count of 0 or
	/// less runs the finale, in which the row drops to the centre, swaps in the number, departs,
	/// and then the end banner plays.
	/// </summary>
	public IEnumerator AnimFreeGameNumberCoroutine (int _freeGameCount)
	{
		int newIndex;
		int oldIndex;
		if (!isCountFirst) {
			spriteCount [0].spriteName = GoeCasinoSlotSymbol.GetFreeGameNumberSpriteName (_freeGameCount);
			newIndex = 0;
			oldIndex = 1;
		} else {
			spriteCount [1].spriteName = GoeCasinoSlotSymbol.GetFreeGameNumberSpriteName (_freeGameCount);
			newIndex = 1;
			oldIndex = 0;
		}

		isCountFirst = !isCountFirst;
		// Pulse: the row grows to 1.45 in 0.3 s and creeps toward 1.5, the digits swap at the
		// enlarged size, and the row bounces back to 1 over 0.5 s.
		if (_freeGameCount >= 1) {
			rootFreeGameCountLabel.localScale = new Vector3 (1, 1, 1);
			iTween.ScaleTo (rootFreeGameCountLabel.gameObject, iTween.Hash (
				"x", 1.45f,
				"y", 1.45f,
				"easetype", iTween.EaseType.linear,
				"time", 0.3f,
				"isLocal", true));
			// The slower 1.5 s scale is started 0.28 s in, just before the 0.3 s grow would end.
			yield return new WaitForSeconds (0.28f);
			iTween.ScaleTo (rootFreeGameCountLabel.gameObject, iTween.Hash (
				"x", 1.5f,
				"y", 1.5f,
				"easetype", iTween.EaseType.linear,
				"time", 1.5f,
				"isLocal", true));
			yield return new WaitForSeconds (0.7f);
			yield return StartCoroutine (AnimFreeGameCountChange (newIndex, oldIndex));
			iTween.ScaleTo (rootFreeGameCountLabel.gameObject, iTween.Hash (
				"x", 1f,
				"y", 1f,
				"easetype", iTween.EaseType.easeOutBounce,
				"time", 0.5f,
				"isLocal", true));
			yield return new WaitForSeconds (0.5f);
		} else {
			// Finale: the row is reset to its top-bar place, pops up to y 230, then bounces down
			// to the centre from 0.13 s while scaling to 1.5. The 1.5 s wait covers the 0.13 +
			// 0.95 s bounce and the 1.2 s scale.
			rootFreeGameCountLabel.localPosition = new Vector3 (0, 207, 0);
			rootFreeGameCountLabel.localScale = new Vector3 (1, 1, 1);
			iTween.ScaleTo (rootFreeGameCountLabel.gameObject, iTween.Hash (
				"x", 1.5f,
				"y", 1.5f,
				"easetype", iTween.EaseType.easeOutExpo,
				"time", 1.2f,
				"isLocal", true));
			iTween.MoveTo (rootFreeGameCountLabel.gameObject, iTween.Hash (
				"x", 0,
				"y", 230,
				"time", 0.15f,
				"easetype", iTween.EaseType.linear,
				"isLocal", true));
			iTween.MoveTo (rootFreeGameCountLabel.gameObject, iTween.Hash (
				"x", 0,
				"y", 0,
				"delay", 0.13f,
				"time", 0.95f,
				"easetype", iTween.EaseType.easeOutBounce,
				"isLocal", true));
			yield return new WaitForSeconds (1.5f);
			yield return StartCoroutine (AnimFreeGameCountChange (newIndex, oldIndex));
			// Stops the concentration-line effect started by BriterenCasinoAnimIntoSymbol before
			// the counter leaves the screen.
			StopSkill ("P_Intensive_line_BG", false);
			// Both coroutines are started by string name and awaited in turn, so the row has left
			// before the end banner starts.
			yield return StartCoroutine ("AnimFreeGameCountDepart");
			yield return StartCoroutine ("AnimFreeGameEnd");
		}
	}

	/// <summary>
	/// Cross-fades the two count slots. The new slot starts 50 units above, at alpha 0, and drops
	/// to y 0 while fading in. The old slot sinks to y -40 and fades out 0.1 s later. The 0.4 s
	/// wait covers the old slot's 0.1 + 0.3 s tweens. Receiver names are built from the index, so
	/// only indices 0 and 1 have matching methods.
	/// </summary>
	IEnumerator AnimFreeGameCountChange (int _newIndex, int _oldIndex)
	{
		string newOutUpdateName = "SetAlphaFreeGameCount" + _newIndex.ToString ();
		spriteCount [_newIndex].gameObject.SetActive (true);
		spriteCount [_newIndex].transform.localPosition = new Vector3 (138, 50, 0);
		spriteCount [_newIndex].transform.localScale = new Vector3 (63, 63, 1);
		spriteCount [_newIndex].alpha = 0f;

		iTween.MoveTo (spriteCount [_newIndex].gameObject, iTween.Hash (
			"x", 138,
			"y", 0,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeInOutElastic,
			"isLocal", true));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1f,
			"delay", 0.03f,
			"time", 0.30f,
			"easetype", iTween.EaseType.easeOutCubic,
			"onupdate", newOutUpdateName));

		string oldOutUpdateName = "SetAlphaFreeGameCount" + _oldIndex.ToString ();
		iTween.MoveTo (spriteCount [_oldIndex].gameObject, iTween.Hash (
			"x", 138,
			"y", -40,
			"delay", 0.1f,
			"time", 0.30f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"delay", 0.1f,
			"time", 0.30f,
			"easetype", iTween.EaseType.easeOutCubic,
			"onupdate", oldOutUpdateName));

		yield return new WaitForSeconds (0.4f);
		spriteCount [_oldIndex].gameObject.SetActive (true);
	}

	/// <summary>
	/// Sends the row 200 units below centre in 0.2 s while fading every part out over 0.3 s, with
	/// isCountFirst picking the visible count slot. It returns after 0.2 s, so the fades are still
	/// finishing when the caller moves on.
	/// </summary>
	IEnumerator AnimFreeGameCountDepart ()
	{
		iTween.MoveTo (rootFreeGameCountLabel.gameObject, iTween.Hash (
			"x", 0,
			"y", -200,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));
		if (isCountFirst) {
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 1f, 
				"to", 0f,
				"time", 0.3f,
				"easetype", iTween.EaseType.easeOutQuart,
				"onupdate", "SetAlphaFreeGameCount0"));
		} else {
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 1f, 
				"to", 0f,
				"time", 0.3f,
				"easetype", iTween.EaseType.easeOutQuart,
				"onupdate", "SetAlphaFreeGameCount1"));
		}
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaFreeGame"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaKai"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaNokori"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaRi"));
		yield return new WaitForSeconds (0.2f);
	}

	/// <summary>
	/// End banner: FreeGame drops in at y 280 from three times its size (870x192 to 290x64). Then
	/// Syuu and Ryou shrink from 2x to 1x while fading in, and the mask fades in. After 2 s
	/// everything enlarges slightly and fades out over 0.2 s, and the mask fade-out is played.
	/// </summary>
	IEnumerator AnimFreeGameEnd ()
	{
		// The finale left the row at scale 1.5, so it is reset before the banner appears.
		rootFreeGameCountLabel.localScale = new Vector3 (1, 1, 1);

		spriteFreeGame.transform.localPosition = new Vector3 (0, 280f, 0);
		spriteFreeGame.transform.localScale = new Vector3(870,192.0f,0);
		iTween.ScaleTo (spriteFreeGame.gameObject, iTween.Hash (
			"x", 290f,
			"y", 64f,
			"time", 1f,
			"easetype", iTween.EaseType.easeOutBounce,
			"isLocal", true));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1f,
			"easetype", iTween.EaseType.linear,
			"time", 0.3f,
			"onupdate", "SetAlphaFreeGame"));
		yield return new WaitForSeconds (0.3f);

		spriteSyuu.gameObject.SetActive (true);
		spriteRyou.gameObject.SetActive (true);
		spriteSyuu.alpha = 0f;
		spriteRyou.alpha = 0f;
		rootSyuuryouLabel.transform.localPosition = new Vector3 (0, 200, 0);
		rootSyuuryouLabel.localScale = new Vector3 (2.0f, 2.0f, 1f);
		iTween.ScaleTo (rootSyuuryouLabel.gameObject, iTween.Hash (
			"x", 1f,
			"y", 1f,
			"time", 1f,
			"easetype", iTween.EaseType.easeOutBounce,
			"isLocal", true));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1f,
			"easetype", iTween.EaseType.linear,
			"time", 0.3f,
			"onupdate", "SetAlphaSyuu"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1f,
			"easetype", iTween.EaseType.linear,
			"time", 0.3f,
			"onupdate", "SetAlphaRyou"));

		PlayMaskAnimation (MASK_ANIMATION.MA_FADE_IN);
		objFreeGameMask.SetActive (true);

		yield return new WaitForSeconds (2f);
		iTween.ScaleTo (spriteFreeGame.gameObject, iTween.Hash (
			"x", 435f,
			"y", 114.8f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));
		iTween.ScaleTo (rootSyuuryouLabel.gameObject, iTween.Hash (
			"x", 1.5f,
			"y", 1.5f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));

		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "SetAlphaFreeGame"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "SetAlphaSyuu"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "SetAlphaRyou"));

		PlayMaskAnimation (MASK_ANIMATION.MA_FADE_OUT);
		objFreeGameMask.SetActive (false);
	}

	/// <summary>
	/// Fades the count row out over 0.5 s without moving it, choosing the visible count slot from
	/// isCountFirst. Kakutoku, Syuu and Ryou are not touched.
	/// </summary>
	public void StopFreeGameEndPerform ()
	{
		StartCoroutine ("StopFreeGameEndPerformCoroutine");
	}

	IEnumerator StopFreeGameEndPerformCoroutine ()
	{
		if (isCountFirst) {
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 1f, 
				"to", 0f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuart,
				"onupdate", "SetAlphaFreeGameCount0"));
		} else {
			iTween.ValueTo (gameObject, iTween.Hash (
				"from", 1f, 
				"to", 0f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuart,
				"onupdate", "SetAlphaFreeGameCount1"));
		}
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaFreeGame"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaKai"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaNokori"));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutQuart,
			"onupdate", "SetAlphaRi"));
		yield return new WaitForSeconds (0.5f);
	}
	#endregion

	/// <summary>
	/// Appends the count to a fixed prefix; for example, 5 gives "effect_num5".
	/// </summary>
	public string GetEffectCountSpriteName (int _freeGameCount)
	{
		return "effect_num" + _freeGameCount.ToString ();
	}

	/// <summary>
	/// This and the following setters receive the ValueTo onupdate callbacks, each setting one
	/// sprite's alpha to the tweened value. They are referenced only by their string names.
	/// </summary>
	void SetAlphaFreeGameCount0 (float _value)
	{
		spriteCount [0].alpha = _value;
	}

	void SetAlphaFreeGameCount1 (float _value)
	{
		spriteCount [1].alpha = _value;
	}

	void SetAlphaFreeGame (float _value)
	{
		spriteFreeGame.alpha = _value;
	}

	void SetAlphaKai (float _value)
	{
		spriteKai.alpha = _value;
	}

	void SetAlphaKakutoku (float _value)
	{
		spriteKakutoku.alpha = _value;
	}

	void SetAlphaNokori (float _value)
	{
		spriteNokori.alpha = _value;
	}

	void SetAlphaRi (float _value)
	{
		spriteRi.alpha = _value;
	}

	void SetAlphaSyuu (float _value)
	{
		spriteSyuu.alpha = _value;
	}

	void SetAlphaRyou (float _value)
	{
		spriteRyou.alpha = _value;
	}
}
