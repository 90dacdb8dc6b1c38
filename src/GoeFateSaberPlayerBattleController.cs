/*
 * Extends the player battle controller so that the alpha of the avatar body's first renderer fades
 * out and back in around win, event, death and special-weapon normal attacks. While the special
 * weapon is equipped, normal attacks also use their own skill list. Each timed change is a
 * DelayEnableInvisibleAir coroutine started by name: it waits for a delay, lengthened by any hit
 * stop, and then calls EnableInvisibleAir. Event skills first cancel every pending change and snap
 * alpha back to 1. Mode changes show the body again, and make reflected damage invalid only in
 * SecondSkill with the special weapon.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using NorvaLix;

public class GoeFateSaberPlayerBattleController : GoeFatePlayerBattleController
{
	/// <summary>
	/// Delay before hiding on win and event skills; with the in-code default of 0 the coroutine
	/// never enters its wait loop, so hiding starts at once inside StartCoroutine.
	/// </summary>
	[SerializeField] float winEnableTime;
	[SerializeField] float enableTime = 0.5f;
	[SerializeField] float attackEnableTime = 0.25f;
	[SerializeField] float attackDisableTime = 4.25f;
	[SerializeField] float winDisableTime = 1.6f;
	[SerializeField] float invisibleAirFadeOutTime = 0.5f;
	[SerializeField] float invisibleAirFadeInTime = 1f;

	/// <summary>
	/// Indexed directly by the normal-skill index in GoNormalSkill while the special weapon is
	/// equipped; empty entries are left out of the asset bundle list.
	/// </summary>
	[Header("エクスカリバー設定")]
	public string[] exculiburSkillNames = new string[5];
	/// <summary>
	/// One scheduled visibility change, passed boxed through the string overload of StartCoroutine;
	/// only enable and delay are read.
	/// </summary>
	struct EnableSet
	{
		public bool enable;
		public float delay;
		public float fadeOut;
		public float fadeIn;
	}
	
	/// <summary>
	/// Adds each non-empty special-weapon skill name after the base names, so those bundles are
	/// requested along with the others.
	/// </summary>
	protected override void getAssetBundleNames (System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames (abnames);

		foreach (var element in exculiburSkillNames) {
			if (string.IsNullOrEmpty (element)) {
				continue;
			}
			abnames.Add (element);
		}
	}

	public override void ResetData()
	{
		base.ResetData ();
	}

	public override void SetNowMode(CharaMode mode )
	{
		base.SetNowMode (mode);

		// Guarded because the colour change reads GetAvatarBody().myRenderers[0] and would fail
		// before the body exists.
		if (myAvatar.GetAvatarBody() != null) {
			EnableInvisibleAir(true);
		}
		switch(mode)
		{
		case CharaMode.SecondSkill:
			// In SecondSkill without the special weapon, no call is made, so whatever
			// reflect-damage setting was set earlier stays in place.
			if(IsEquippingSpecialWeapon())
			{
				SetInvalidReflectDamage(true);
			}
			break;
		default:
			SetInvalidReflectDamage(false);
			break;
		}
	}

	/// <summary>
	/// Schedules only a hide; the body stays hidden until a later mode change, event skill or
	/// attack shows it again.
	/// </summary>
	public override void GoWinSkill()
	{
		EnableSet enableset = new EnableSet();
		enableset.enable = false;
		enableset.delay = winEnableTime;
		StartCoroutine("DelayEnableInvisibleAir",enableset);
		base.GoWinSkill ();
	}

	public override void GoEventSkill(int index,bool isWaitLoading)
	{
		// StopCoroutine by name cancels every running DelayEnableInvisibleAir, including both
		// halves of an earlier hide/show pair, before alpha is set straight to 1 with no fade.
		StopCoroutine ("DelayEnableInvisibleAir");
		EnableInvisibleAirColor (true, 0f);

		base.GoEventSkill (index, isWaitLoading);
		
		EnableSet enableset = new EnableSet();
		enableset.enable = false;
		enableset.delay = winEnableTime;
		StartCoroutine("DelayEnableInvisibleAir", enableset);

		// Shows again after winDisableTime (1.6 by default), which should be later than the hide
		// scheduled just above; otherwise the hide lands last.
		enableset = new EnableSet ();
		enableset.enable = true;
		enableset.delay = winDisableTime;
		StartCoroutine ("DelayEnableInvisibleAir", enableset);
	}

	/// <summary>
	/// Polls once per end of frame until the skill manager reports no running skill, then applies
	/// the change.
	/// </summary>
	IEnumerator WaitAndEnableInvisibleAir(bool enable)
	{
		while (mySkillManager.CheckSkillRun()) {
			yield return new WaitForEndOfFrame();
		}
		EnableInvisibleAir (enable);
	}
	public override void GoDeadSkill()
	{
		base.GoDeadSkill ();
		EnableInvisibleAir (false);
	}
	
	/// <summary>
	/// With the special weapon, the body hides after attackEnableTime (0.25) and shows again after
	/// attackDisableTime (4.25), both counted from this call.
	/// </summary>
	public override void GoNormalSkill(int index,bool isMain)
	{
		if(IsEquippingSpecialWeapon())
		{
			EnableSet enableset = new EnableSet();
			enableset.enable = false;
			enableset.delay = attackEnableTime;
			StartCoroutine("DelayEnableInvisibleAir",enableset);

			string path = exculiburSkillNames [index];

			goSkill (path, isMain, false);

			enableset = new EnableSet();
			enableset.enable = true;
			enableset.delay = attackDisableTime;
			StartCoroutine("DelayEnableInvisibleAir",enableset);
		}
		else
		{
			base.GoNormalSkill(index,isMain);
		}
	}

	IEnumerator DelayEnableInvisibleAir(EnableSet enableSet)
	{
		// The deadline moves back by each frame's deltaTime spent in hit stop; for example, a 0.25
		// delay started at t=10 with three 0.016 s hit-stop frames finishes near t=10.298 instead
		// of 10.25.
		float waitEndTime = Time.time + enableSet.delay;
		
		while( Time.time < waitEndTime )
		{
			yield return new WaitForEndOfFrame();
			
			// ヒットストップ中ならヒットストップ時間が増加するので再計算する
			if( mySkillManager.IsHitStop() )
			{
				waitEndTime += Time.deltaTime;
			}
		}
		this.EnableInvisibleAir(enableSet.enable);
	}

	public void EnableInvisibleAir(bool enable)
	{
		EnableInvisibleAirColor (enable);
	}
	
	/// <summary>
	/// Chooses the fade length by direction: 1 s by default to show, 0.5 s to hide.
	/// </summary>
	void EnableInvisibleAirColor(bool enable)
	{
		float fadeTime = 0f;
		if (enable) {
			fadeTime = invisibleAirFadeInTime;
		} else {
			fadeTime = invisibleAirFadeOutTime;
		}
		EnableInvisibleAirColor (enable,fadeTime);
	}
	/// <summary>
	/// Keeps the material's RGB and targets alpha 1 or 0; a fadeTime of zero or less sets the
	/// colour at once, otherwise an iTween named "EnableInvisibleAirColor" animates only the alpha.
	/// </summary>
	void EnableInvisibleAirColor(bool enable,float fadeTime)
	{
		// Only the first renderer of the body is faded, and the list must hold at least one entry.
		Renderer targetRandR = myAvatar.GetAvatarBody().myRenderers[0];
		if (targetRandR != null) {
			Color temp = targetRandR.material.color;
			if (enable) {
				temp.a = 1f;
			} else {
				temp.a = 0;
			}
			if (fadeTime <= 0f) {
				targetRandR.material.color = temp;
			} else {
				Hashtable tweenArgs = new Hashtable ();
				tweenArgs.Add ("name", "EnableInvisibleAirColor");
				tweenArgs.Add ("a", temp.a);
				tweenArgs.Add ("time", fadeTime);
				iTween.ColorTo (targetRandR.gameObject, tweenArgs);
			}
		}
	}
}
