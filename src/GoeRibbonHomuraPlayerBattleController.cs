/*
 * Runs a player unit's magic attack as a two-state mode. Starting a tap or normal skill switches
 * to Attack, which launches the startMagicaAttack coroutine. That coroutine waits out hit stop,
 * picks a hook target, fires the matching pooled skill, waits for the skill's interval and then
 * returns the mode to None. Returning to None releases the hook target, rotation lock, weapon and
 * rigidbody drag. Target search tries a hook target in the current search box first, then a coin
 * search box, then the base coin search.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GoeRibbonHomuraPlayerBattleController : GoeMagicaPlayerBattleController 
{
	private enum MagicaAttackMode
	{
		None = 0,
		Attack , 
		};

	/// <summary>
	/// While this is anything but None, both IsTapSkillInterval and Is2ndAttackMode report true.
	/// </summary>
	MagicaAttackMode magicaAttackMode = MagicaAttackMode.None;
	
	[Header("攻撃")]
	public string attackTapSkillName;
	public string attackNormalSkillName;
	public float attackTargetRadius = 3.0f;
	
	bool isBowTarget = false;
	Vector3 bowTargetPosition = Vector3.zero;

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
	// Both skill names are loaded with the base bundles so startMagicaAttack can execute them from
	// the asset pool.
	abnames.Add(attackNormalSkillName);
		abnames.Add(attackTapSkillName);
	}

	protected override bool	searchTargetPoint(bool far , NorvaLix.UnitType ttype , out Vector3 outpos , out float outr , out float outdist , out int outtargetid)
	{
		outpos = Vector3.zero;
		outr = outdist = 0;
		outtargetid = 0;

		bool isFind     = false;
		bool IsCoinMode = false;
		
		if (NorvaLixManager.Instance != null) {
			IsCoinMode  = NorvaLixManager.Instance.CheckCoinSearch();
		}

		bool IsFarEnemy = enemySearchType == SearchType.Farthest ? true  : false;

		int index       = (int) nowEnemySearchMode;

		// nowEnemySearchMode indexes the search boxes; an out-of-range index or a null box skips
		// to the coin fallback below.
		if (enemySeartchBoxs != null && index < enemySeartchBoxs.Length && index >= 0 )
		{
			BriterenEnemySearchBox box = enemySeartchBoxs[index];
			if (box != null)
			{
				float myZ = myTransform.position.z;
				float myDir = CheckRightDirection() ? 1.0f : -1.0f;
				
				float searchWidth = box.enemySearchWidth;
				// A mirrored box searches the same width behind the unit; otherwise the back width
				// is 0.
				float backsearchWidth = box.mirrorSearchBox ? searchWidth : 0.0f;
				
				isFind = searchHookTarget( true , myZ , myDir , searchWidth , backsearchWidth ,  SortHookMode.Rare , SearchHookMode.None);
				
				if (isFind)
				{
					NorvaLixController2 tgtbt = GoeSkillPoolManager.Instance.GetBattleController(hookTargetId);
					outpos     = hookTargetPosition;
					// The reported radius is the configured attackTargetRadius, not a value taken
					// from the target.
					outr       = attackTargetRadius;
					outdist    = Vector3.Distance(outpos , myTransform.position);
					outtargetid = hookTargetId;
				}
				else
				{
					if (IsCoinMode && useCoinSearchBox)
					{
						// With exactly seven boxes, the seventh is used for the coin search;
						// otherwise the current box is reused.
						if (enemySeartchBoxs.Length == 7) {
							box = enemySeartchBoxs[6];
						}
						isFind = box.SearchNearTargetPoint(true , true , mySkillManager.GetSkillScale() , IsFarEnemy , out outpos , out outr , out outdist , out outtargetid);
					}
				}
			}
		}

		// The base search runs only in coin mode and only for coin units, so outside coin mode a
		// miss returns false with the zeroed outputs.
		if (!isFind)
		{
			if (IsCoinMode)
			{
				bool coinfar = coinSearchType == SearchType.Farthest;
				isFind = base.searchTargetPoint(coinfar , NorvaLix.UnitType.Coin , out outpos , out outr , out outdist , out outtargetid);
			}
		}
		return isFind;
	}
	
	
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		switch(nowMode)
		{
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.DeadOut:
			case NorvaLix.CharaMode.LoseAWave:
				// Leaving the field mid-attack stops the skill before the base class handles the
				// mode change.
				if (magicaAttackMode == MagicaAttackMode.Attack)
				{
					StopSkill();
				}
				break;
		}
		base.battleChangeMode(oldmode);
	}

	public override void GoNormalSkill(int index, bool isMain)
	{ 
		magicaAttackType = MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;
	StartMagicaAttack(MagicaAttackType.NormalSkill, index);
	}

	public override void GoTapSkill(int index)
	{ 
	magicaAttackType = MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;
	StartMagicaAttack(MagicaAttackType.TapSkill, index);
	}

	protected override void resetMagicaData()
	{
		base.resetMagicaData();
		stopAttackCoroutine();

		isBowTarget	 = false;
		magicaAttackMode   = MagicaAttackMode.None;
	}

	protected override void CancelMagicaAttack()
	{
		base.CancelMagicaAttack();
	}
	
	protected override void DiscardMagicaAttack()
	{
		base.DiscardMagicaAttack();

		magicaAttackMode = MagicaAttackMode.None;
		stopAttackCoroutine();
		myRigidbody.drag   = 0.0f;
	}

	protected override void StartMagicaAttack(MagicaAttackType atkType, int index)
	{
		base.StartMagicaAttack(atkType, index);
		
		SetWeapon(true);
		
		ChangeMagicaAttackMode(MagicaAttackMode.Attack);
	}


	private void ChangeMagicaAttackMode(MagicaAttackMode newmode)
	{
		// A pending cancel forces None, so an attack started while cancelling tears down at once.
		if (attackCancel)
		{
			newmode = MagicaAttackMode.None;
		}

		magicaAttackMode = newmode;

		// Stopping first keeps at most one startMagicaAttack running; it is started by name
		// because StopCoroutine with a string only stops coroutines started that way.
		stopAttackCoroutine();
		string itvCoroutineName = null;
		switch (newmode)
		{
		case MagicaAttackMode.None:
			isBowTarget = false;
			releaseHookTarget();
			unlockHookRotation();
			SetWeapon(false);
			myRigidbody.drag   = 0.0f;
			break;
				
		case MagicaAttackMode.Attack:
			itvCoroutineName = "startMagicaAttack";
			break;
		}
		
		if (itvCoroutineName != null)
		{
			StartCoroutine(itvCoroutineName);
		}
		
	}
	
	void stopAttackCoroutine()
	{
		StopCoroutine("startMagicaAttack");
	}
	
	protected override bool IsTapSkillInterval()
	{
		if (magicaAttackMode != MagicaAttackMode.None)
		{
			return true;
		}
		return false;
	}

	public override bool Is2ndAttackMode()
	{
		if (magicaAttackMode != MagicaAttackMode.None)
		{
			return true;
		}
		return false;
	}

	public override Vector3 GetEnemyTargetPoint()
	{
		if (isBowTarget)
		{
			// While isBowTarget holds, bowTargetPosition overrides the base targetPos.
			return bowTargetPosition;
		}
		return targetPos;
	}

	IEnumerator startMagicaAttack()
	{
		iTween.Stop(myGameObject);
		isBowTarget = false;
		FixedLeftRightTransform();

		// Hit stop must end before a target is chosen.
		yield return StartCoroutine(waitHitStop());
		
		if (!setHookTarget(true , 0 , myTransform.position , magicaPlayrBodyData , out hookTargetId , out hookTarget , out hookTargetPosition))
		{
			// With no hook target, the unit stays in attack mode for one second before returning
			// to None.
			yield return new WaitForSeconds(1.0f);
			ChangeMagicaAttackMode(MagicaAttackMode.None);
			yield break;
		}
				
		// An empty skill name skips the skill, so the attack ends immediately.
		string skillname = IsMagicaTapSkill() ? attackTapSkillName : attackNormalSkillName;
		if (!string.IsNullOrEmpty(skillname))
		{
			GameObject ms = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID() , GetID() , skillname , GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);
			GoeSkill2 skill = ms.GetComponent<GoeSkill2>();
			if (skill != null)
			{
				skill.SetSkillTargetId(hookTargetId);
				// A live target node is tracked; otherwise the skill aims at the stored position.
				if (hookTarget)
				{
					skill.SetSkillTargetNode(hookTarget);
				}
				else
				{
					skill.SetSkillTargetPosition(hookTargetPosition);
				}
				// Attack mode lasts for the skill's interval time, then the final line returns to
				// None.
				yield return StartCoroutine(waitTime(skill.GetIntervalTime()));
			}
		}
		
		ChangeMagicaAttackMode(MagicaAttackMode.None);
	}
}
