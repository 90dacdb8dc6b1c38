/*
 * Drives an enemy dash attack. A normal skill sequence starts the back-position line coroutine,
 * then one coroutine does the rest: it judges a critical, fires a dash skill (the critical variant
 * if one is given), tweens toward the current target and casts the normal skill just before
 * arrival. Collider hits are off from the dash until EndProcess. ManualSkillEndFlag is false from
 * the sequence start until the attack ends or no target is found. Attack critical power comes from
 * the critical system.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeFateBerserkerEnemyBattleController : GoeRevivalEnemyBattleController
{
	private State			m_State;

	[SerializeField]
	[HeaderAttribute("GoeFateBerserkerEnemyBattleController")]
	private string			m_DashSkillName = string.Empty;
	[SerializeField]
	private float			m_DashSkillAnimationLength = 0.9f;		// ダッシュ攻撃アニメーションの長さ
	[SerializeField]
	private float			m_WaitTimeAfterDashSkill = 0.324f;		// ダッシュ後に攻撃する時間
	[SerializeField]
	private int				m_RotationCount = 3;					// ダッシュ時の回転数。３指定で３連撃に発展する
	[SerializeField]
	private float			m_RotationAnimationLength = 0.3f;		// １回の回転のアニメーションの長さ
	[SerializeField]
	private float			m_AttackAnimationLength = 0.1f;			// 攻撃アニメーションの長さ
	[SerializeField]
	private Vector3			m_MoveToOffsetPosition = Vector3.zero;	// 対象へダッシュ移動する場所への調整
	[SerializeField]
	private iTween.EaseType	m_MoveEaseType = iTween.EaseType.easeInQuart;	// ダッシュ移動で対象へ到達する際のモーション
	[SerializeField]
	private float			m_MoveTargetHeight = 20f;				// 対ダッシュ移動を行う際の対象高さ
	[SerializeField]
	private float			m_AfterEffectAnimationLength = 0.35f;	// 攻撃アニメーションが終わった後の秒スキルのアニメーションの長さ
	[SerializeField]
	private GoeCriticalSystem	m_CriticalSystem = new GoeCriticalSystem();

	private GoeITweenSystem	m_ITweenSystem = new GoeITweenSystem();	// ジャンプ移動用。

	private enum State
	{
		None,
		StartNormalSkill,
	}

	protected override void getAssetBundleNames(ArrayList assetBundleNames)
	{
		base.getAssetBundleNames(assetBundleNames);

		if (!string.IsNullOrEmpty(m_DashSkillName)) {
			assetBundleNames.Add(m_DashSkillName);
		}

		if (m_CriticalSystem.IsExistAssetBundle()) {
			assetBundleNames.AddRange(m_CriticalSystem.GetAssetBundleNames());
		}
	}
	
	protected override void Start()
	{
		base.Start();
		m_ITweenSystem.Initialize(this);
		m_CriticalSystem.Initialize(this);
	}

	public override void GoNormalSkillSequence(int sequenceNo)
	{
		// The flag stays false until EndProcess or the no-target branch sets it true again.
		m_BackPositionOverLine.ManualSkillEndFlag = false;
		m_BackPositionOverLine.SetStartPosition(myTransform.position);
		StartCoroutine(m_BackPositionOverLine.GetCoroutine());
		
		ChangeState(State.StartNormalSkill);
	}

	public override int GetAtkCriticalPower()
	{
		return m_CriticalSystem.GetCriticalPower();
	}

	private void StopCoroutines()
	{
		StopCoroutine("StartNormalSkillByBerserkerEnemy");
	}

	private void ChangeState(State state)
	{
		m_State = state;

		StopCoroutines();

		string coroutine = string.Empty;
		switch (m_State) {
		case State.StartNormalSkill : coroutine = "StartNormalSkillByBerserkerEnemy"; break;
		}

		if (!string.IsNullOrEmpty(coroutine)) {
			StartCoroutine(coroutine);
		}
	}

	private IEnumerator StartNormalSkillByBerserkerEnemy()
	{
		// targetId is read once into a local; 0 means no target, and then no dash happens.
		int localTargetId  = targetId;
		if (localTargetId != 0) {
			string dashSkillName = string.Empty;
			m_CriticalSystem.Judge();
			if (m_CriticalSystem.IsCritical()) {
				// クリティカル時は通常のダッシュスキルではなくクリティカル用のダッシュスキルを使用する
				dashSkillName = m_CriticalSystem.GetCriticalDashSkillName();
			}
			SetColliderHit(false);

			// ダッシュスキルを呼ぶ
			if (string.IsNullOrEmpty(dashSkillName)) {
				dashSkillName = m_DashSkillName;
			}
			GoDirectSkill(dashSkillName, true);
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(m_WaitTimeAfterDashSkill));

			// ダッシュ移動処理
			float time = (m_DashSkillAnimationLength - m_WaitTimeAfterDashSkill) + (m_RotationAnimationLength * m_RotationCount) + m_AttackAnimationLength;
			Vector3 targetPosition = targetPos;
			// The offset is scaled by the skill scale, and its z is mirrored when the target lies
			// at lower z.
			Vector3 offsetPosition = m_MoveToOffsetPosition * mySkillManager.GetSkillScale();
			if ((targetPosition.z - myTransform.position.z) < 0f) {
				offsetPosition.z = -(offsetPosition.z);
			}

			// もしターゲットが自機だったら自機が空中にいた場合はそれを配慮すべき
			NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(localTargetId);
			// A player target's collider height is subtracted from the offset's y, lowering the
			// stop point by that much.
			if (bc != null && bc.myUnitType == NorvaLix.UnitType.Player) {
				BriterenPlayerBattleController2 pbc = bc as BriterenPlayerBattleController2;
				if (pbc != null) {
					offsetPosition.y -= pbc.GetColliderHeight();
				}
			}
			
			targetPosition += offsetPosition;
			m_ITweenSystem.Start(targetPosition, time, m_MoveEaseType, m_MoveTargetHeight);
			// The wait is the travel time minus the attack length (1.476s with the defaults), so
			// the normal skill fires that long before the tween ends.
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(time - m_AttackAnimationLength));

			// 秒スキル呼び出し
			GoNormalSkill();
			// The wait covers the rest of the travel plus the after-effect: 0.1 + 0.35 = 0.45s
			// with the defaults.
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(m_AttackAnimationLength + m_AfterEffectAnimationLength));
			EndProcess();
		} else {
			// Without a target, only the state and the end flag are reset; colliders and the tween
			// were never touched.
			ChangeState(State.None);
			m_BackPositionOverLine.ManualSkillEndFlag = true;
		}
		yield break;
	}

	private void EndProcess()
	{
		ChangeState(State.None);
		m_ITweenSystem.Stop();
		// Collider hits come back only while running.
		if (IsRunning()) {
			SetColliderHit(true);
		}
		
		m_BackPositionOverLine.ManualSkillEndFlag = true;
	}

	private void OnUpdatePositionByITweenSystem(float value)
	{
		m_ITweenSystem.UpdatePosition(value);
	}
	
	private void OnUpdateHeightByITweenSystem(float value)
	{
		m_ITweenSystem.UpdateHeight(value);
	}
	
	private void OnCompletePositionByITweenSystem()
	{
		m_ITweenSystem.CompletePosition();
	}
}
