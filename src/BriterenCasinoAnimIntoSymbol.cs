/*
 * Plays a one-second burst over a symbol at a given local position. The root pops from half size
 * to full while fading in (0.0833 s), grows slowly to 1.15 while the band spins (0.75 s), then
 * blows up to 5x while fading out (0.1666 s). Two skill effects start at the beginning, and the
 * P_Intensive_line one is stopped at the end. Then every tween is stopped and the root is hidden.
 */
using UnityEngine;
using System.Collections;

public class BriterenCasinoAnimIntoSymbol : GoeCasinoAnimBase
{
	public GameObject root;
	public UISprite spriteIntoSymbol;
	public UISprite spriteIntoSymbolBand;
	public BriterenSkillManager2 skillIntensiveline;
	public BriterenSkillManager2 skillAtariEffectRing;

	public void PlayFreeGameStart (Vector3 _localPos)
	{
		root.transform.localPosition = _localPos;
		StartCoroutine ("PlayFreeGameStartCoroutine");
	}

	IEnumerator PlayFreeGameStartCoroutine ()
	{
		root.SetActive (true);
		spriteIntoSymbol.alpha = 0;
		spriteIntoSymbolBand.alpha = 0;
		root.transform.localScale = new Vector3 (0.5f, 0.5f, 1f);
		spriteIntoSymbolBand.transform.localRotation = Quaternion.identity;

		StartSkill (skillIntensiveline, "P_Intensive_line");
		StartSkill (skillIntensiveline, "P_Atari_Effect_Ring");

		iTween.ScaleTo (root, iTween.Hash (
			"x", 1f, 
			"y", 1f, 
			"time", 0.0833f,
			"easetype", iTween.EaseType.linear));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 0f, 
			"to", 1f,
			"easetype", iTween.EaseType.linear,
			"time", 0.0833f,
			"onupdate", "SetAlpha"));

		yield return new WaitForSeconds (0.0833f);

		iTween.ScaleTo (root, iTween.Hash (
			"x", 1.15f, 
			"y", 1.15f, 
			"time", 0.75f,
			"easetype", iTween.EaseType.linear));
		// The 0.9166 s spin equals 0.75 + 0.1666 s, so the band keeps turning until the final fade
		// ends.
		iTween.RotateTo (spriteIntoSymbolBand.gameObject, iTween.Hash (
			"z", -100f, 
			"time", 0.9166f,
			"easetype", iTween.EaseType.linear));

		yield return new WaitForSeconds (0.75f);

		iTween.ScaleTo (root, iTween.Hash (
			"x", 5f, 
			"y", 5f, 
			"time", 0.1666f,
			"easetype", iTween.EaseType.linear));
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", 1f, 
			"to", 0f,
			"easetype", iTween.EaseType.linear,
			"time", 0.1666f,
			"onupdate", "SetAlpha"));

		yield return new WaitForSeconds (0.1666f);
		StopSkill ("P_Intensive_line", true);

		// Tweens are stopped explicitly before hiding, so none keep writing to the root or the
		// band after the burst.
		iTween.Stop (gameObject);
		iTween.Stop (root);
		iTween.Stop (spriteIntoSymbolBand.gameObject);
		root.SetActive (false);
	}

	void SetAlpha (float _value)
	{
		spriteIntoSymbol.alpha = _value;
		spriteIntoSymbolBand.alpha = _value;
	}
}
