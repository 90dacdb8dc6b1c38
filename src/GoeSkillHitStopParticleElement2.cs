/*
 * On each run that is neither once nor recovery, spawns a pooled particle at this position shifted
 * by offsetX, using identity rotation when rotationFix is set, and optionally makes it follow the
 * avatar or the skill manager. Each spawned instance id goes into effIds, and pause, restart and
 * destroy later look the particles up by these ids through the pool manager. On destroy, the
 * particles fade only when particleFadeoutAtTheDestroy is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillHitStopParticleElement2")]
public class GoeSkillHitStopParticleElement2 : BriterenSkillBaseElement2 {
	public String particleName;

	public NorvaLix.LinkMode linkMode = default(NorvaLix.LinkMode);
	public string linkNodeName = default(string);

	public float offsetX = default(float);

	public bool rotationFix = false;

	public bool particleFadeoutAtTheDestroy = false;

	List<int> effIds = new List<int>();

	void OnDestroy()
	{
		// Ids that no longer resolve to a particle manager are skipped; the list is cleared either
		// way.
		if (GoeSkillPoolManager.Instance && particleFadeoutAtTheDestroy)
		{
			for (int i = 0; i < effIds.Count; ++i)
			{
				int id = effIds[i];
				BriterenParticleManager ptcScr = GoeSkillPoolManager.Instance.GetParticleManager(id);

				if (ptcScr)
				{
					ptcScr.RunFadeOut();
				}
			}
		}
		effIds.Clear();
	}

	public override void GetAssetBundles(ArrayList abnames) {
		abnames.Add(particleName);
	}

	public override void RunElement() {
		if (recoveryFlag) {
			//回復ならリターン
			return;
		}

		// An empty particle name or a once run spawns nothing.
		if (!string.IsNullOrEmpty(particleName) && !onceFlag) {
			playParticle();
		}
	}

	public override void EndElement() {
	}

	void playParticle() {
		GameObject pcobj = BriterenPatchManager.Instance.GetAssetBundleObject(
			parentSkill.myGameObject, particleName) as GameObject;
		if (pcobj) {
			Vector3 pos = myTransform.position + new Vector3(offsetX, 0, 0);
			Quaternion rot;
			if (rotationFix) {
				rot = Quaternion.identity;
			}
			else {
				rot = myTransform.rotation;
			}

			GameObject inst = BriterenObjectPoolManager.Instance.CreatePooled(parentSkill.myGameObject, pcobj, pos, rot);
			if (inst) {
				if (linkMode != NorvaLix.LinkMode.None)
				{
					if (parentSkillManagerScr)
					{
						GoeObjectTracer2 tracer = inst.GetComponent<GoeObjectTracer2>();
						if (tracer)
						{
							// Follows the avatar when there is one, otherwise the skill manager's
							// transform.
							BriterenAvatar avatar = parentSkillManagerScr.GetAvatar();
							if (avatar)
							{
								tracer.SetTraceTarget(parentSkillManagerScr.GetAvatar(), myTransform, linkMode, linkNodeName, true, offsetX, rotationFix);
							}
							else
							{
								tracer.SetTraceTarget(parentSkillManagerScr.myTransform, myTransform, linkMode, linkNodeName, true, offsetX, rotationFix);
							}
						}
					}
				}
				// Recorded so PauseAnimation, RestartAnimation and OnDestroy can reach this
				// particle.
				effIds.Add(inst.GetInstanceID());
			}
		}
	}

	void setInvisibleLayer(GameObject obj)
	{
		int layer = 21;

		Transform[] transforms = obj.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms)
		{
			t.gameObject.layer = layer;
		}
		obj.layer = layer;
	}

	public override void PauseAnimation()
	{
		base.PauseAnimation();
		// Pauses each recorded particle that still resolves; RestartAnimation resets them the same
		// way.
		for (int i = 0; i < effIds.Count; ++i)
		{
			int id = effIds[i];
			BriterenParticleManager ptcScr = GoeSkillPoolManager.Instance.GetParticleManager(id);

			if (ptcScr)
			{
				ptcScr.SetTimeStop(2f);
			}
		}
	}

	public override void RestartAnimation()
	{
		base.RestartAnimation();
		for (int i = 0; i < effIds.Count; ++i)
		{
			int id = effIds[i];
			BriterenParticleManager ptcScr = GoeSkillPoolManager.Instance.GetParticleManager(id);

			if (ptcScr)
			{
				ptcScr.ResetTimeStop();
			}
		}
	}
}
