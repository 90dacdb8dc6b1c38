/*
 * Player berserker dash attack built as a two-step coroutine chain: a target lock step, then a
 * dash step that tweens to the target and casts the tap or normal skill there. GoTapSkill and
 * GoNormalSkill store the tap flag, main flag and index that the chain reads later. A critical is
 * judged per attack; critical dash and skill names replace the defaults when the critical system
 * provides them. A revive controller is loaded from RevivalCount and RevivalValue on start, retry
 * and continue. It is updated every frame, zeroed on Out, and saved and restored under a resume
 * key. Hit-stop pauses and resumes the tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeFateBerserkerPlayerBattleController : GoeFatePlayerBattleController
{
	[SerializeField]
	private int	RevivalValue = 100;

	[SerializeField]
	private GoeReviveController	m_ReviveController = new GoeReviveController();
	[HeaderAttribute("GoeFateBerserkerPlayerBattleController")]
	[SerializeField]
	private int			RevivalCount;		// 残機数
	private State		m_State;
	[SerializeField]
	private float		m_MoveTargetHeight = 20f;	// 対ダッシュ移動を行う際の対象高さ
	[SerializeField]
	private iTween.EaseType	m_MoveEaseType = iTween.EaseType.easeInQuart;	// ダッシュ移動で対象へ到達する際のモーション
	[SerializeField]
	private Vector3		m_MoveToOffsetPosition = Vector3.zero;	// 対象へダッシュ移動する場所への調整
	[SerializeField]
	private string		m_DashSkillName = string.Empty;
	[SerializeField]
	private float		m_DashSkillAnimationLength = 0.9f;		// ダッシュ攻撃アニメーションの長さ
	[SerializeField]
	private float		m_WaitTimeAfterDashSkill = 0.324f;	// ダッシュ後に攻撃する時間
	[SerializeField]
	private int			m_RotationCount = 3;			// ダッシュ時の回転数。３指定で３連撃に発展する
	[SerializeField]
	private float		m_RotationAnimationLength = 0.3f;	// １回の回転のアニメーションの長さ
	[SerializeField]
	private float		m_AttackAnimationLength = 0.1f;	// 攻撃アニメーションの長さ
	[SerializeField]
	private float		m_AfterEffectAnimationLength = 0.35f;	// 攻撃アニメーションが終わった後の秒スキルのアニメーションの長さ
	[SerializeField]
	private BriterenPlayerBattleController2.ItemCheckData	m_ItemCheckData = new BriterenPlayerBattleController2.ItemCheckData();
	[SerializeField]
	private GoeCriticalSystem	m_CriticalSystem = new GoeCriticalSystem();

	private bool		m_IsUseTapSkill;
	private bool		m_IsUseMainSkill;
	private int			m_TargetId;
	private int			m_UseSkillIndex = -1;
	/// <summary>
	/// Looked up from the avatar body on the first lock attempt that finds it, then reused.
	/// </summary>
	private BriterenMagicaPlayerBodyData	m_MagicaPlayerBodyData;

	private GoeITweenSystem	m_ITweenSystem = new GoeITweenSystem();	// ジャンプ移動用。
	private Vector3		m_TargetPosition = Vector3.zero;				// ダッシュ向かう敵のターゲットの位置

	private enum State
	{
		None,
		StartTargetLock,
		StartTapOrNormalSkill,
	}

	protected override void getAssetBundleNames(ArrayList assetBundleNames)
	{
		base.getAssetBundleNames(assetBundleNames);

		if(!string.IsNullOrEmpty(m_DashSkillName)) {
			assetBundleNames.Add(m_DashSkillName);
		}

		// アセットバンドル取得
		assetBundleNames.AddRange(m_ReviveController.GetAssetBundleNames());

		if (m_CriticalSystem.IsExistAssetBundle()) {
			assetBundleNames.AddRange(m_CriticalSystem.GetAssetBundleNames());
		}
	}

	protected override void Start()
	{
		base.Start();

		InitializeReviveController();
		m_ITweenSystem.Initialize(this);
		m_CriticalSystem.Initialize(this);
	}

	protected override void Update()
	{
		base.Update();

		// キャラ復活制御
		m_ReviveController.UpdateProcess (this);

		if (m_State != State.None) {
			// The item check runs in both chain states, from the lock step until EndProcess sets
			// the state to None.
			updateItemHit(m_ItemCheckData.Mode, m_ItemCheckData.HitRadius, ref m_ItemCheckData.m_OldPosition);
		}
	}

	public override void GoTapSkill(int index)
	{
		m_IsUseTapSkill = true;
		// Tap skills always run as main; normal skills keep the caller's isMain.
		m_IsUseMainSkill = true;
		m_UseSkillIndex = index;
		ChangeState(State.StartTargetLock);
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		m_IsUseTapSkill = false;
		m_IsUseMainSkill = isMain;
		m_UseSkillIndex = index;
		ChangeState(State.StartTargetLock);
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		// キャラ復活制御
		if (nowMode == NorvaLix.CharaMode.Out) {
			// Leaving the battle zeroes the remaining revival count.
			m_ReviveController.CurrentRevivalCount = 0;
		}
		if (!IsRunning()) {
			EndProcess();
		}
	}

	public override int GetAtkCriticalPower()
	{
		return m_CriticalSystem.GetCriticalPower();
	}

	private void EndProcess()
	{
		ChangeState(State.None);
		m_ItemCheckData.Reset(myTransform.position);
		m_ITweenSystem.Stop();
		if (IsRunning()) {
			SetColliderHit(true);
		}
		// SetKinematic(true) turns gravity on and kinematic off, returning the body to normal
		// physics.
		SetKinematic(true);
	}

	private void StopCoroutines()
	{
		StopCoroutine("StartTapOrNormalSkillByBerserker");
		StopCoroutine("StartTargetLockByBerserker");
	}

	private void ChangeState(State state)
	{
		// The state is set before stopping, so a coroutine that calls ChangeState hands over to
		// the next one by name.
		m_State = state;

		StopCoroutines();

		string coroutine = string.Empty;
		switch (m_State) {
		case State.StartTapOrNormalSkill : coroutine = "StartTapOrNormalSkillByBerserker"; break;
		case State.StartTargetLock       : coroutine = "StartTargetLockByBerserker"; break;
		}

		if (!string.IsNullOrEmpty(coroutine)) {
			StartCoroutine(coroutine);
		}
	}

	private IEnumerator StartTargetLockByBerserker()
	{
		m_ItemCheckData.Reset(myTransform.position);

		if (m_MagicaPlayerBodyData == null
		    && myAvatar != null 
		    && myAvatar.GetAvatarBody() != null) {
			m_MagicaPlayerBodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
		}

		Transform hookTransform = null;
		// Only a successful lock moves on to the attack coroutine; otherwise the chain ends here.
		if (setHookTarget(true, 0, myTransform.position, m_MagicaPlayerBodyData, out m_TargetId, out hookTransform, out m_TargetPosition) == true)
		{
			ChangeState(State.StartTapOrNormalSkill);
		}
		yield break;
	}

	private IEnumerator StartTapOrNormalSkillByBerserker()
	{
		// A target id of 0 skips the attack entirely.
		if (m_TargetId != 0) {
			string dashSkillName = string.Empty;
			m_CriticalSystem.Judge();
			if (m_CriticalSystem.IsCritical()) {
				// クリティカル時は通常のダッシュスキルではなくクリティカル用のダッシュスキルを使用する
				dashSkillName = m_CriticalSystem.GetCriticalDashSkillName();
			}
			// SetKinematic(false) zeroes velocity and makes the body kinematic so the tween can
			// move it.
			SetKinematic(false);
			SetColliderHit(false);

			// ダッシュスキルを呼ぶ
			if (string.IsNullOrEmpty(dashSkillName)) {
				dashSkillName = m_DashSkillName;
			}
			GoDirectSkill(dashSkillName, true);
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(m_WaitTimeAfterDashSkill));

			// ダッシュ移動処理
			float time = (m_DashSkillAnimationLength - m_WaitTimeAfterDashSkill) + (m_RotationAnimationLength * m_RotationCount) + m_AttackAnimationLength;
			Vector3 targetPosition = m_TargetPosition;
			Vector3 offsetPosition = m_MoveToOffsetPosition * mySkillManager.GetSkillScale();
			if ((targetPosition.z - myTransform.position.z) < 0f) {
				offsetPosition.z = -(offsetPosition.z);
			}
			targetPosition += offsetPosition;
			m_ITweenSystem.Start(targetPosition, time, m_MoveEaseType, m_MoveTargetHeight);
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(time - m_AttackAnimationLength));

			// 秒スキルを呼ぶ
			if (m_IsUseTapSkill) {
				string skillName = string.Empty;
				if (m_CriticalSystem.IsCritical()) {
					// クリティカル秒スキル取得
					skillName = m_CriticalSystem.GetCriticalTapSkillName(m_UseSkillIndex);
				}
				
				if (!string.IsNullOrEmpty(skillName)) {
					// クリティカル用秒スキル
					goSkill(skillName, m_IsUseMainSkill);
				}
				else {
					// 通常用秒スキル
					base.GoTapSkill(m_UseSkillIndex);
				}
			}
			else {
				string skillName = string.Empty;
				if (m_CriticalSystem.IsCritical()) {
					// クリティカル秒スキル取得
					skillName = m_CriticalSystem.GetCriticalNormalSkillName(m_UseSkillIndex);
				}
				
				if (!string.IsNullOrEmpty(skillName)) {
					// クリティカル用秒スキル
					goSkill(skillName, m_IsUseMainSkill);
				}
				else {
					// 通常用秒スキル
					base.GoNormalSkill(m_UseSkillIndex, m_IsUseMainSkill);
				}
			}
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(m_AttackAnimationLength + m_AfterEffectAnimationLength));
			EndProcess();
			// Escape from overlapping colliders is tried only after the attack has fully ended.
			EscaleCollision();
		}
		yield break;
	}

	private void SetKinematic(bool flag)
	{
		if (myRigidbody != null) {
			if (flag) {
				myRigidbody.useGravity = true;
				myRigidbody.isKinematic = false;
			}
			else {
				if (!myRigidbody.isKinematic) {
					myRigidbody.angularVelocity = Vector3.zero;
					myRigidbody.velocity = Vector3.zero;
				}
				myRigidbody.useGravity = false;
				myRigidbody.isKinematic = true;
			}
		}
	}

	public override void Resume (string key)
	{
		base.Resume(key);

		// 残機数退避
		NorvaLixResume.Instance.SetInt(key + "revival_count", m_ReviveController.CurrentRevivalCount);
	}

	public override void LateRecovery (string key)
	{
		base.LateRecovery(key);

		// 残機数回復
		m_ReviveController.CurrentRevivalCount = NorvaLixResume.Instance.GetInt(key + "revival_count");
	}
	
	private void InitializeReviveController()
	{
		// 残機数をセット
		m_ReviveController.SetParameters(RevivalCount, RevivalValue);
	}

	public override void NotifyBattleRetry ()
	{
		base.NotifyBattleRetry();
		// Retry and continue both reset the revive controller to the serialized count and value.
		InitializeReviveController();
	}
	
	public override void NotifyBattleContinue (bool powerUpFlag)
	{
		base.NotifyBattleContinue(powerUpFlag);
		InitializeReviveController();
	}

	public override void NotifyStartHitStop()
	{
		base.NotifyStartHitStop();
		m_ITweenSystem.Pause();
	}
	
	public override void NotifyEndHitStop()
	{
		base.NotifyEndHitStop();
		m_ITweenSystem.Resume();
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

	public override GoeReviveController GetReviveController()
	{
		return m_ReviveController;
	}


	[HeaderAttribute("めり込み脱出設定")]
	public bool enableEscapeCollider;
	protected void EscaleCollision()
	{
		// The escape call runs only when enableEscapeCollider is set.
		if (enableEscapeCollider) {
			// めり込み脱出
			NorvaLixManager.Instance.EscaleColisionCharacter(this);
		}
	}
}
