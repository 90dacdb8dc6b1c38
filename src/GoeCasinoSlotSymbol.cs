/*
 * Drives one slot-machine reel symbol made of a normal sprite, a gray overlay sprite and an
 * optional free-game number sprite. Reach, hit and fade effects tween the gray overlay's alpha
 * through iTween ValueTo, whose onupdate strings name the private setter methods at the end of the
 * class. NormalGameMode and FreeGameNumberChoiceMode are coroutines that swap which of the symbol
 * and the number is visible, each finishing one second after it starts. Sprite names are built
 * from the SLOT_SYMBOL value, so SlotSymbol must be set before any effect runs.
 */
using System.Collections;
using UnityEngine;

public class GoeCasinoSlotSymbol : MonoBehaviour
{
	public GameObject FreeGameNumberPrefab;
	public UISprite spriteSymbol;
	public UISprite spriteSymbolGray;
	public GameObject objSpriteRoot;
	public UISprite spriteFreeGameNumber;
	public BriterenSkillManager2 skillHitSymbolEffect;

	public SLOT_SYMBOL SlotSymbol { get; set; }

	public int FreeGameNumber { get; set; }

	/// <summary>
	/// Symbol 3 gives "symbol03", or "symbol_gray03" when gray is requested; D2 pads single digits
	/// to two.
	/// </summary>
	public static string GetSymbolSpriteName(SLOT_SYMBOL _symbol, bool _isGray)
	{
		string text = "symbol";
		string arg = string.Format("{0:D2}", (int)_symbol);
		if (_isGray)
		{
			text += "_gray";
		}
		return text + arg;
	}

	public static string GetFreeGameNumberSpriteName(int _num)
	{
		return "effect_num" + _num;
	}

	/// <summary>
	/// Hides the gray overlay and can create the free-game number sprite, which the mode-switching
	/// coroutines read.
	/// </summary>
	public void Init(bool _isCreateSpriteFreeGameNumber)
	{
		spriteSymbolGray.enabled = false;
		if (_isCreateSpriteFreeGameNumber)
		{
			CreateSpriteFreeGameNumber();
		}
	}

	/// <summary>
	/// On either error it logs and returns, leaving spriteFreeGameNumber as it was or null; on
	/// success the number object is parented here at zero offset and starts hidden.
	/// </summary>
	public void CreateSpriteFreeGameNumber()
	{
		GameObject numberObject = Instantiate(FreeGameNumberPrefab);
		if (numberObject == null)
		{
			GoeLogManager.Instance.LogError("Error CreateSpriteFreeGameNumber");
			return;
		}
		spriteFreeGameNumber = numberObject.GetComponentInChildren<UISprite>();
		if (spriteFreeGameNumber == null)
		{
			GoeLogManager.Instance.LogError("Error GetUISprite");
			return;
		}
		numberObject.transform.parent = base.transform;
		numberObject.transform.localPosition = Vector3.zero;
		numberObject.transform.localScale = Vector3.one;
		spriteFreeGameNumber.enabled = false;
	}

	public void PlayReachPerform()
	{
		spriteSymbolGray.enabled = true;
		spriteSymbolGray.spriteName = GetSymbolSpriteName(SlotSymbol, _isGray: true);
		spriteSymbolGray.alpha = 0f;
		// A ping-pong tween from 0 to 1 every 0.04 seconds makes the overlay flicker until
		// something stops the tweens on this object.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.linear, "time", 0.04f, "looptype", iTween.LoopType.pingPong, "onupdate", "SetSpriteAlphaGlayAlpha"));
	}

	public void StopReachPerform()
	{
		// Stopping by game object halts every iTween running on it, not just the flicker.
		iTween.Stop(base.gameObject);
		spriteSymbolGray.enabled = false;
	}

	public void PlayHitPerform()
	{
		spriteSymbolGray.enabled = true;
		spriteSymbolGray.spriteName = GetSymbolSpriteName(SlotSymbol, _isGray: true);
		spriteSymbolGray.alpha = 0f;
		// The symbol pops to 1.3 times its size and eases back to 1 over 1.5 seconds while the
		// overlay flickers twice as fast as in the reach effect.
		objSpriteRoot.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
		iTween.ScaleTo(objSpriteRoot, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 1.5f, "easetype", iTween.EaseType.easeInQuint));
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.linear, "time", 0.02f, "looptype", iTween.LoopType.pingPong, "onupdate", "SetSpriteAlphaGlayAlpha"));
		StartSkill(skillHitSymbolEffect, "P_Atari_Effect_Flash");
	}

	public void StopHitPerform()
	{
		iTween.Stop(base.gameObject);
		// Scale is reset directly because the pop tween runs on objSpriteRoot rather than on this
		// object.
		objSpriteRoot.transform.localScale = new Vector3(1f, 1f, 1f);
		spriteSymbolGray.enabled = false;
	}

	public void SymbolGrayFadeIn()
	{
		spriteSymbolGray.enabled = true;
		spriteSymbolGray.spriteName = GetSymbolSpriteName(SlotSymbol, _isGray: true);
		spriteSymbolGray.alpha = 0f;
		objSpriteRoot.transform.localScale = new Vector3(1f, 1f, 1f);
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.linear, "time", 0.3f, "onupdate", "SetSpriteAlphaGlayAlpha"));
	}

	public void SymbolGrayFadeOut()
	{
		// Started by name, which is what a by-name StopCoroutine needs to reach it.
		StartCoroutine("SymbolGrayFadeOutCoroutine");
	}

	private IEnumerator SymbolGrayFadeOutCoroutine()
	{
		spriteSymbolGray.enabled = true;
		spriteSymbolGray.spriteName = GetSymbolSpriteName(SlotSymbol, _isGray: true);
		spriteSymbolGray.alpha = 1f;
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 1f, "to", 0f, "easetype", iTween.EaseType.linear, "time", 0.3f, "onupdate", "SetSpriteAlphaGlayAlpha"));
		// Waits for the full 0.3 second tween so the overlay is hidden only once its alpha reaches
		// 0.
		yield return new WaitForSeconds(0.3f);
		spriteSymbolGray.enabled = false;
	}

	/// <summary>
	/// The symbol shrinks from 280 by 212 to 126 by 106 in 0.8 seconds while fading in over 0.4; a
	/// visible number grows to 180 and fades out at the same time.
	/// </summary>
	public IEnumerator NormalGameMode()
	{
		spriteSymbol.enabled = true;
		spriteSymbol.transform.localScale = new Vector3(280f, 212f, 0f);
		spriteSymbol.alpha = 0f;
		iTween.ScaleTo(spriteSymbol.gameObject, iTween.Hash("x", 126f, "y", 106f, "time", 0.8f, "isLocal", true));
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.linear, "time", 0.4f, "onupdate", "SetSpriteSymbolAlpha"));
		// The number is only animated out when it is showing, for example after
		// FreeGameNumberChoiceMode; spriteFreeGameNumber must exist here.
		if (spriteFreeGameNumber.enabled)
		{
			iTween.ScaleTo(spriteFreeGameNumber.gameObject, iTween.Hash("x", 180f, "y", 180f, "time", 0.8f, "isLocal", true));
			iTween.ValueTo(base.gameObject, iTween.Hash("from", 1f, "to", 0f, "easetype", iTween.EaseType.linear, "time", 0.4f, "onupdate", "SetSpriteFreeGameNumberAlpha"));
		}
		yield return new WaitForSeconds(1f);
		spriteFreeGameNumber.enabled = false;
	}

	/// <summary>
	/// The reverse of NormalGameMode: the number shrinks from 180 to 90 and fades in while the
	/// symbol grows and fades out, then both symbol sprites are hidden.
	/// </summary>
	public IEnumerator FreeGameNumberChoiceMode()
	{
		spriteFreeGameNumber.enabled = true;
		spriteFreeGameNumber.transform.localScale = new Vector3(180f, 180f, 0f);
		spriteFreeGameNumber.alpha = 0f;
		iTween.ScaleTo(spriteFreeGameNumber.gameObject, iTween.Hash("x", 90f, "y", 90f, "time", 0.8f, "isLocal", true));
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.linear, "time", 0.4f, "onupdate", "SetSpriteFreeGameNumberAlpha"));
		iTween.ScaleTo(spriteSymbol.gameObject, iTween.Hash("x", 280f, "y", 212f, "time", 0.8f, "isLocal", true));
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 1f, "to", 0f, "easetype", iTween.EaseType.linear, "time", 0.4f, "onupdate", "SetSpriteSymbolAlpha"));
		yield return new WaitForSeconds(1f);
		spriteSymbol.enabled = false;
		spriteSymbolGray.enabled = false;
	}

	public void DisableNumber()
	{
		spriteFreeGameNumber.enabled = false;
	}

	/// <summary>
	/// This setter and the two after it are reached only through iTween onupdate strings, so
	/// renaming them means changing those strings too.
	/// </summary>
	private void SetSpriteSymbolAlpha(float _value)
	{
		spriteSymbol.alpha = _value;
	}

	private void SetSpriteAlphaGlayAlpha(float _value)
	{
		spriteSymbolGray.alpha = _value;
	}

	private void SetSpriteFreeGameNumberAlpha(float _value)
	{
		spriteFreeGameNumber.alpha = _value;
	}

	private void StartSkill(BriterenSkillManager2 _skillManager, string _skillName)
	{
		// The bool cast uses Unity's object test, so an unassigned or destroyed manager is
		// skipped.
		if ((bool)_skillManager && !string.IsNullOrEmpty(_skillName))
		{
			_skillManager.ExecParallelAssetSkill(_skillName);
		}
	}

	public bool IsIntoSymbol()
	{
		return SlotSymbol == SLOT_SYMBOL.SS_INTO_SYMBOL;
	}
}
