/*
 * Controls a bullet that grows stronger each time it bounces or reflects: its level rises, the
 * attack skill switches to the name for that level, the bullet scales up with an iTween tween and
 * its speed drops.
 */
using UnityEngine;
using System.Collections;

/**
 * ふぐミサイル制御
 */
[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeFugumecaBulletBattleController")]
[ExecuteInEditMode]
public class GoeFugumecaBulletBattleController : GoeExBulletBattleController
{
	public int currentLevel = 0;
	public string[] attackSkillNames;
	public float scaleUpRate = 1.5f;
	public float maxScale = 3;
	public iTween.EaseType scaleUpEase = iTween.EaseType.easeOutBounce;
	public float scaleUpTime = 0.5f;

	public string GetSkillName()
	{
		return GetSkillName(currentLevel);
	}

	public string GetSkillName(int level)
	{
		// Levels past the end reuse the last name. Example: with three names, level 5 uses index
		// 2, and negative levels use index 0.
		if (attackSkillNames == null || attackSkillNames.Length == 0) {
			return string.Empty;
		}
		
		if (level < 0) {
			level = 0;
		} else if (level != 0 && attackSkillNames.Length <= level) {
			level = attackSkillNames.Length - 1;
		}

		return attackSkillNames [level];
	}

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames (abnames);
		foreach (var nsname in this.attackSkillNames) {
			if (string.IsNullOrEmpty (nsname)) {
				continue;
			}
			abnames.Add(nsname);
		}
	}

	protected override void Start ()
	{
		base.Start ();
		// Replaces the first normal skill with the name for the starting level.
		this.normalSkillNames[0] = this.GetSkillName ();
	}
	
	protected override void BoundEvent ()
	{
		base.BoundEvent ();
		LevelUpEvent ();
	}

	protected override void ReflectEvent (Vector3 newVector)
	{
		base.ReflectEvent (newVector);
		LevelUpEvent ();
	}

	private void LevelUpEvent ()
	{
		currentLevel++;
		base.StopSkill (normalSkillNames[0]);
		normalSkillNames[0] = GetSkillName ();
		// Targets targetId only when targetOnlySkillHit is set, and 0 otherwise.
		base.goSkillTarget (normalSkillNames[0], true, base.targetOnlySkillHit ? targetId : 0, 1f);
		ScaleUp ();
		// Never drops below 1. Example: speed 6 with boundLossSpeed 2 goes 4, 2, 1, 1.
		moveSpeed = Mathf.Max (moveSpeed - boundLossSpeed, 1f);
	}

	private void ScaleUp ()
	{
		Vector3 newScale = transform.localScale;
		// Example: rate 1.5 and max 3, starting from scale 1, give 1.5, 2.25, then 3 instead of
		// 3.375.
		newScale.x = Mathf.Min (newScale.x * scaleUpRate, maxScale);
		newScale.y = Mathf.Min (newScale.y * scaleUpRate, maxScale);
		newScale.z = Mathf.Min (newScale.z * scaleUpRate, maxScale);

		iTween.ScaleTo (base.gameObject, iTween.Hash(
			"delay", 0,
			"islocal", true,
			"easetype", scaleUpEase,
			"time", scaleUpTime,
			"scale", newScale));
		
		myAvatar.AdjustEdgeSizeNow(true);
	}

}
