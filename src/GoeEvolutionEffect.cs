/*
 * Plays a supporter evolution animation in fixed steps. A flash reveals the old icon, the material
 * icon slides in, both bounce and then meet in the centre, the flash swells and shrinks, the new
 * icon appears with a burst, and two text objects grow in. StartEvolutionEffect is the coroutine
 * callers yield on: it runs UpdateEvolutionEffect as a separate coroutine and returns only once
 * the animation has finished and a touch arrives. Parallel steps are joined through
 * WaitEffectCoroutineEndCount: it is reset to 0, two sub-coroutines each add one at their end, and
 * the parent polls until it reaches 2. Alpha fades are driven by iTween calling methods on this
 * object by name.
 */
using System.Collections;
using UnityEngine;

public class GoeEvolutionEffect : MonoBehaviour
{
	/// <summary>
	/// Fades in through firstIconAlpha, is scaled together with the flash, and is hidden at the
	/// moment the new icon is shown.
	/// </summary>
	public UISprite beforeSupporterIcon;

	public UISprite afterSupporterIcon;

	public UISprite materialIcon;

	/// <summary>
	/// Entries 0 and 1 receive alpha from eleventhTextAlpha01 and eleventhTextAlpha02, so the array
	/// needs at least two sprites.
	/// </summary>
	public UISprite[] EvolutionTextSprite;

	public GameObject beforeSupporterObject;

	public GameObject afterSupporterObject;

	public GameObject materialObject;

	/// <summary>
	/// All entries are hidden when a run starts, but only entries 0 and 1 are animated.
	/// </summary>
	public GameObject[] EvolutionText;

	public GameObject FlashPolygon;

	public GameObject subFlashPolygon;

	public Renderer FlashPolygonRenderer;

	public GoeMixedMoviePolygon mixFlashPolygon;

	public GoeMixedMoviePolygon submixFlashPolygon;

	public BriterenSkillManager2 mainSkillManager;

	public GoeMaskAnimation ma;

	public Vector3 firstIconSize = new Vector3(192f, 192f, 1f);

	/// <summary>
	/// These positions are local because SetiTweenMoveTo passes islocal true. The material goes to
	/// x=185, swings out to 210, settles at 170, pulls back to 200 and ends at 0; the old icon goes
	/// -200, -170, -200, 0.
	/// </summary>
	public Vector3 secondMateriamMovePos = new Vector3(185f, 0f, 0f);

	public Vector3 thirdBeforeBounsePos = new Vector3(-200f, 0f, 1f);

	public Vector3 thirdMaterialBounsePos = new Vector3(210f, 0f, 1f);

	public Vector3 fourthBeforeBounsePos = new Vector3(-170f, 0f, 0f);

	public Vector3 fourthMaterialBounsePos = new Vector3(170f, 0f, 0f);

	public Vector3 fifthBeforeOverlapPos = new Vector3(-200f, 0f, 0f);

	public Vector3 fifthMaterialOverlapPos = new Vector3(200f, 0f, 0f);

	public Vector3 sixthBeforeOverlapPos = new Vector3(0f, 0f, 0f);

	public Vector3 sixthMaterialOverlapPos = new Vector3(0f, 0f, 0f);

	public Vector3 seventhFlashScaleSize = new Vector3(512f, 512f, 1f);

	public Vector3 eighthFlashScaleSize = new Vector3(192f, 192f, 1f);

	public Vector3 ninthSubFlashScaleSize = new Vector3(750f, 750f, 1f);

	public Vector3 eleventhTextScaleSize = new Vector3(166f, 500f, 1f);

	public Vector3 twelfthTextScaleSize = new Vector3(166f, 130f, 1f);

	public Vector3 thirteenthTextScaleSize = new Vector3(166f, 166f, 1f);

	/// <summary>
	/// Used three ways: as the flash fade, as the old icon's alpha fade-in, and as the wait after
	/// each of them.
	/// </summary>
	public float firstFlashFadeTime = 0.3f;

	public float secondMaterialMoveTime = 0.3f;

	public float thirdBeforeBounseTime = 0.3f;

	public float fourthBeforeBounseTime = 0.2f;

	public float thirdMaterialBounseTime = 0.4f;

	public float fourthMaterialBounseTime = 0.3f;

	public float waitStartOverlapEffectTime = 0.2f;

	public float fifthBeforeOverlapTime = 0.3f;

	public float fifthMaterialOverlapTime = 0.3f;

	public float sixthBeforeOverlapTime = 0.1f;

	public float sixthMaterialOverlapTime = 0.1f;

	public float seventhFlashAlphaTime = 0.2f;

	public float seventhFlashScaleTime = 0.3f;

	public float eighthFlashScaleTime = 0.3f;

	public float ninthSubFlashScaleTime = 0.1f;

	public float tenthSubFlashFadeOutTime = 0.02f;

	public float tenthFlashAlphaTime = 0.5f;

	public float eleventhTextAlphaTime = 0.3f;

	public float eleventhTextScaleTime = 0.3f;

	public float twelfthTextScaleTime = 0.3f;

	public float thirteenthTextScaleTime = 0.15f;

	/// <summary>
	/// Set only by inputTouchDownEvent, and only after isAnimation is cleared.
	/// </summary>
	private bool TapEnd;

	/// <summary>
	/// True from the start of a run until both texts finish; touches are ignored while it is set.
	/// </summary>
	private bool isAnimation;

	/// <summary>
	/// Join counter for the paired sub-coroutines; it is reset before each pair is started.
	/// </summary>
	private int WaitEffectCoroutineEndCount;

	private void OnEnable()
	{
		// The handler is added on enable and removed on disable, so a disabled effect never
		// receives touches.
		BriterenInputManager.inputTouchDownEvent += this.inputTouchDownEvent;
	}

	private void OnDisable()
	{
		BriterenInputManager.inputTouchDownEvent -= this.inputTouchDownEvent;
	}

	/// <summary>
	/// The three ids are passed straight to the icon manager. Everything is hidden and the mask
	/// opened before the animation coroutine starts, and this coroutine then polls TapEnd once per
	/// frame.
	/// </summary>
	public IEnumerator StartEvolutionEffect(int bsid, int asid, int mid)
	{
		this.SetIconSprite(bsid, asid, mid);
		if (this.EvolutionText != null && 0 < this.EvolutionText.Length)
		{
			foreach (GameObject text in this.EvolutionText)
			{
				text.SetActive(false);
			}
		}
		this.beforeSupporterIcon.gameObject.SetActive(false);
		this.afterSupporterIcon.gameObject.SetActive(false);
		this.materialIcon.gameObject.SetActive(false);
		this.subFlashPolygon.SetActive(false);
		GoeMaskManager.Instance.OpenMask(this.ma, 0.2f, 0.75f);
		this.TapEnd = false;
		this.isAnimation = true;
		base.StartCoroutine(this.UpdateEvolutionEffect());
		// TapEnd is cleared above, so each run waits for a tap made after its animation ends.
		while (!this.TapEnd)
		{
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	private IEnumerator UpdateEvolutionEffect()
	{
		// The flash starts at icon size, so its first fade covers exactly the icon area.
		this.FlashPolygon.transform.localScale = this.firstIconSize;
		this.mixFlashPolygon.StartFlashAnimation(0f, this.firstFlashFadeTime, 0f, this.firstFlashFadeTime, 1f);
		yield return new WaitForSeconds(this.firstFlashFadeTime);
		this.beforeSupporterIcon.gameObject.SetActive(true);
		// Tweens a value from 0 to 1 on this GameObject, and iTween calls firstIconAlpha with each
		// step.
		this.SetiTweenValueTo(0, 1, this.firstFlashFadeTime, iTween.EaseType.linear, "firstIconAlpha");
		yield return new WaitForSeconds(this.firstFlashFadeTime);
		this.materialIcon.gameObject.SetActive(true);
		this.SetiTweenMoveTo(this.materialObject, this.secondMateriamMovePos, this.secondMaterialMoveTime, iTween.EaseType.linear);
		yield return new WaitForSeconds(this.secondMaterialMoveTime);
		// Trace: the old icon takes 0.3+0.2=0.5s and the material takes 0.4+0.3=0.7s, so the loop
		// below releases after about 0.7s, when the slower of the two has finished.
		this.WaitEffectCoroutineEndCount = 0;
		base.StartCoroutine(this.IconMoveToEffect(this.beforeSupporterObject, this.thirdBeforeBounsePos, this.thirdBeforeBounseTime, iTween.EaseType.easeOutCubic, this.fourthBeforeBounsePos, this.fourthBeforeBounseTime, iTween.EaseType.linear));
		base.StartCoroutine(this.IconMoveToEffect(this.materialObject, this.thirdMaterialBounsePos, this.thirdMaterialBounseTime, iTween.EaseType.easeOutCubic, this.fourthMaterialBounsePos, this.fourthMaterialBounseTime, iTween.EaseType.linear));
		while (this.WaitEffectCoroutineEndCount < 2)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(this.waitStartOverlapEffectTime);
		this.WaitEffectCoroutineEndCount = 0;
		base.StartCoroutine(this.IconMoveToEffect(this.beforeSupporterObject, this.fifthBeforeOverlapPos, this.fifthBeforeOverlapTime, iTween.EaseType.linear, this.sixthBeforeOverlapPos, this.sixthBeforeOverlapTime, iTween.EaseType.linear));
		base.StartCoroutine(this.IconMoveToEffect(this.materialObject, this.fifthMaterialOverlapPos, this.fifthMaterialOverlapTime, iTween.EaseType.linear, this.sixthMaterialOverlapPos, this.sixthMaterialOverlapTime, iTween.EaseType.linear));
		while (this.WaitEffectCoroutineEndCount < 2)
		{
			yield return new WaitForEndOfFrame();
		}
		// Alpha is set to 0 first, so that ColorTo fades the flash in to white over
		// seventhFlashAlphaTime instead of starting fully visible.
		this.FlashPolygonRenderer.material.color = new Color(1f, 1f, 1f, 0f);
		this.SetiTweenColorTo(this.FlashPolygonRenderer.gameObject, Color.white, this.seventhFlashAlphaTime, iTween.EaseType.linear);
		this.SetiTweenScaleTo(this.FlashPolygon, this.seventhFlashScaleSize, this.seventhFlashScaleTime, iTween.EaseType.easeOutQuint);
		// The old icon uses the same size, time and ease as the flash, so both grow in step.
		this.SetiTweenScaleTo(this.beforeSupporterIcon.gameObject, this.seventhFlashScaleSize, this.seventhFlashScaleTime, iTween.EaseType.easeOutQuint);
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_018", 1f, 1f);
		yield return new WaitForSeconds(this.seventhFlashScaleTime);
		this.SetiTweenScaleTo(this.FlashPolygon, this.eighthFlashScaleSize, this.eighthFlashScaleTime, iTween.EaseType.easeInQuint);
		this.SetiTweenScaleTo(this.beforeSupporterIcon.gameObject, this.eighthFlashScaleSize, this.eighthFlashScaleTime, iTween.EaseType.easeInQuint);
		yield return new WaitForSeconds(this.eighthFlashScaleTime);
		// The icons are swapped once the flash has shrunk back to icon size.
		this.beforeSupporterIcon.gameObject.SetActive(false);
		this.afterSupporterIcon.gameObject.SetActive(true);
		this.materialIcon.gameObject.SetActive(false);
		this.subFlashPolygon.SetActive(true);
		// The sub flash is reset to unit scale and opaque white on every run, so a repeat starts
		// from the same state.
		this.subFlashPolygon.transform.localScale = Vector3.one;
		this.submixFlashPolygon.addEffectRenderer.material.color = Color.white;
		this.SetiTweenScaleTo(this.subFlashPolygon, this.ninthSubFlashScaleSize, this.ninthSubFlashScaleTime, iTween.EaseType.easeOutQuint);
		yield return new WaitForSeconds(this.ninthSubFlashScaleTime);
		this.SetiTweenColorTo(this.submixFlashPolygon.addEffectRenderer.gameObject, new Color(1f, 1f, 1f, 0f), this.tenthSubFlashFadeOutTime, iTween.EaseType.linear);
		// The skill effect is optional; a null manager skips it.
		if (this.mainSkillManager != null)
		{
			this.mainSkillManager.ExecParallelAssetSkill("P_GUI_Skill:Pet_Skill_Up_Effect_01");
		}
		this.SetiTweenColorTo(this.FlashPolygonRenderer.gameObject, new Color(1f, 1f, 1f, 0f), this.tenthFlashAlphaTime, iTween.EaseType.linear);
		this.WaitEffectCoroutineEndCount = 0;
		// The second text starts 0.02+0.3=0.32s later. Each text takes 0.3+0.3+0.15=0.75s, so the
		// counter reaches 2 about 1.07s after the first text starts.
		base.StartCoroutine(this.TextEffectAnimation(this.EvolutionText[0], "eleventhTextAlpha01"));
		yield return new WaitForSeconds(this.tenthSubFlashFadeOutTime + 0.3f);
		base.StartCoroutine(this.TextEffectAnimation(this.EvolutionText[1], "eleventhTextAlpha02"));
		while (this.WaitEffectCoroutineEndCount < 2)
		{
			yield return new WaitForEndOfFrame();
		}
		// Clearing this lets the next touch set TapEnd and end StartEvolutionEffect.
		this.isAnimation = false;
		yield break;
	}

	/// <summary>
	/// Runs two moves back to back and adds one to the join counter. The waits equal the tween
	/// times, so the increment happens when the second move ends.
	/// </summary>
	private IEnumerator IconMoveToEffect(GameObject target, Vector3 pos1st, float time1st, iTween.EaseType type1st, Vector3 pos2nd, float time2nd, iTween.EaseType type2nd)
	{
		this.SetiTweenMoveTo(target, pos1st, time1st, type1st);
		yield return new WaitForSeconds(time1st);
		this.SetiTweenMoveTo(target, pos2nd, time2nd, type2nd);
		yield return new WaitForSeconds(time2nd);
		this.WaitEffectCoroutineEndCount++;
		yield break;
	}

	/// <summary>
	/// Activates the text, tweens its alpha from 0 to 1 through the named callback, and steps its
	/// scale through 166x500, then 166x130, then 166x166.
	/// </summary>
	private IEnumerator TextEffectAnimation(GameObject obj, string onupdate)
	{
		obj.SetActive(true);
		this.SetiTweenValueTo(0, 1, this.eleventhTextAlphaTime, iTween.EaseType.linear, onupdate);
		this.SetiTweenScaleTo(obj, this.eleventhTextScaleSize, this.eleventhTextScaleTime, iTween.EaseType.linear);
		yield return new WaitForSeconds(this.eleventhTextScaleTime);
		this.SetiTweenScaleTo(obj, this.twelfthTextScaleSize, this.twelfthTextScaleTime, iTween.EaseType.linear);
		yield return new WaitForSeconds(this.twelfthTextScaleTime);
		this.SetiTweenScaleTo(obj, this.thirteenthTextScaleSize, this.thirteenthTextScaleTime, iTween.EaseType.linear);
		yield return new WaitForSeconds(this.thirteenthTextScaleTime);
		this.WaitEffectCoroutineEndCount++;
		yield break;
	}

	private void SetiTweenValueTo(int from, int to, float time, iTween.EaseType type, string onupdate)
	{
		// The tween targets this object's own GameObject, so the onupdate name must be a method on
		// this component.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			from,
			"to",
			to,
			"time",
			time,
			"easetype",
			type,
			"onupdate",
			onupdate
		}));
	}

	private void SetiTweenMoveTo(GameObject target, Vector3 pos, float time, iTween.EaseType easetype)
	{
		iTween.MoveTo(target, iTween.Hash(new object[]
		{
			"position",
			pos,
			"time",
			time,
			"easetype",
			easetype,
			"islocal",
			true
		}));
	}

	private void SetiTweenColorTo(GameObject target, Color color, float time, iTween.EaseType easetype)
	{
		iTween.ColorTo(target, iTween.Hash(new object[]
		{
			"color",
			color,
			"easetype",
			easetype,
			"time",
			time
		}));
	}

	private void SetiTweenScaleTo(GameObject target, Vector3 scale, float time, iTween.EaseType easetype)
	{
		iTween.ScaleTo(target, iTween.Hash(new object[]
		{
			"scale",
			scale,
			"easetype",
			easetype,
			"time",
			time
		}));
	}

	/// <summary>
	/// Keeps the colour white and changes only its alpha.
	/// </summary>
	private void firstIconAlpha(float value)
	{
		this.beforeSupporterIcon.color = new Color(1f, 1f, 1f, value);
	}

	private void eleventhTextAlpha01(float value)
	{
		this.EvolutionTextSprite[0].color = new Color(1f, 1f, 1f, value);
	}

	private void eleventhTextAlpha02(float value)
	{
		this.EvolutionTextSprite[1].color = new Color(1f, 1f, 1f, value);
	}

	private void SetIconSprite(int bsid, int asid, int mid)
	{
		GoeIconManager2.Instance.ApplyIcon(this.beforeSupporterIcon, bsid);
		GoeIconManager2.Instance.ApplyIcon(this.afterSupporterIcon, asid);
		GoeIconManager2.Instance.ApplyIcon(this.materialIcon, mid);
	}

	/// <summary>
	/// Touches during the animation do nothing.
	/// </summary>
	private void inputTouchDownEvent(Vector2 pos)
	{
		if (this.isAnimation)
		{
			return;
		}
		this.TapEnd = true;
	}
}
