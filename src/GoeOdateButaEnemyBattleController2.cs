/*
 * Enemy controller that raises a butaRoot object along its local z as HP is lost. Dividing
 * treeHeigth by max HP gives one HP's height step. On Start and after recovery, butaRoot is placed
 * at step × HP lost, and each damage notice tweens it up by step × damage.
 */
using UnityEngine;
using System.Collections;

// スキルマネージャ2.1.
[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeOdateButaEnemyBattleController2")]
public class GoeOdateButaEnemyBattleController2 : GoeEnemyBattleController2
{
	[SerializeField]
	GameObject butaRoot = null;				//!< 豚が乗っている部分.

	float	heightPerHP;					//!< HP1つ分の高さ.

	[SerializeField]
	float	treeHeigth = 7;					//!< HP最大の時の木の高さ.

	protected override void Start ()
	{
		base.Start();

		Init();
	}

	public override void RecoveryAfter()
	{
		base.RecoveryAfter();
		Init();
	}

	void Init()
	{
		SetHeightPerHP();
		SetHeight();
	}

	void SetHeightPerHP()
	{
		// For example, treeHeigth 7 and max HP 70 give 0.1 per HP.
		heightPerHP = treeHeigth / GetMaxHp();
	}

	void SetHeight()
	{
		// HP lost, floored: with max 70 and hpPower 42.5 it is 27, so with a step of 0.1, z is set
		// to 2.7.
		int hp = Mathf.FloorToInt(GetMaxHp() - hpPower);
		
		// With no HP lost, butaRoot keeps its current position.
		if( hp <= 0 ) { return; }

		float height = heightPerHP * hp;
		Vector3 pos = butaRoot.transform.localPosition;
		pos.z = height;
		butaRoot.transform.localPosition = pos;
	}

	protected override void notifyDamage(float alldamage, float turedamage, bool dead, bool weak)
	{
		base.notifyDamage(alldamage, turedamage, dead, weak);

		RiseButa(turedamage);
	}

	void RiseButa(float steps)
	{
		StartCoroutine(ExecRiseButa(steps));
	}

	IEnumerator	ExecRiseButa(float steps)
	{
		float	dist = heightPerHP * steps;
		float	time = 0.1f;

		iTween tween = butaRoot.GetComponent<iTween>();
		// If an earlier rise is still running, it is stopped and butaRoot snapped to the height
		// for the current HP. The new relative move then starts from a settled spot, not from
		// halfway through a tween.
		if (tween != null && tween.isRunning)
		{
			iTween.Stop(butaRoot);
			SetHeight ();
		}

		// Moves butaRoot by dist on local z over 0.1 s; it is relative, so moves add up.
		iTween.MoveBy(this.butaRoot,
					  iTween.Hash("z", dist,
					  			  "easetype", iTween.EaseType.easeOutExpo,
					  			  "time", time ));

		yield return new WaitForSeconds(time);
	}
}
