/*
 * Runs an assassin-style attack as one coroutine: lock onto a target, fire a dash skill, arc to a
 * point offset from the target, cast the chosen normal skill there, then arc back to a searched
 * landing spot. GoTapSkill and GoNormalSkill set the attack type and skill index, and the
 * coroutine reads them. ChangeState stops the running coroutine before starting a new one. While
 * the state is not None, Update checks for item pickups and the controller reports itself as in a
 * skill interval. EndProcess restores gravity, collision, the avatar offset and the tween.
 * Hit-stop pauses and resumes the tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeFateAssasinPlayerBattleController : GoeFatePlayerBattleController
{
	[SerializeField]
	private float		m_WaitTimeAfterTapDashSkill;	// ダッシュスキル発動後、攻撃予定キャラに向かって移動する開始までの遅延時間
	[SerializeField]
	private float		m_WaitTimeAfterDashSkill;		// ダッシュスキル発動後、攻撃予定キャラに向かって移動する開始までの遅延時間
	[SerializeField]
	private float		m_BackDashAnimationTime;		// アサシンの「飛び回る」動作で着地位置に移動するまでの時間を指定する
	[SerializeField]
	private float		m_AvatarModelOffsetX;			// アバターモデルに設定するプレイヤーキャラ位置からのローカル座標X位置

	[HeaderAttribute("GoeFateAssasinPlayerBattleController")]
	[SerializeField]
	private BriterenPlayerBattleController2.ItemCheckData	m_ItemCheckData = new BriterenPlayerBattleController2.ItemCheckData();
	[SerializeField]
	private string		m_TapDashSkillName = string.Empty;
	[SerializeField]
	private string		m_DashSkillName = string.Empty;
	[SerializeField]
	private Vector3		m_OffsetPositionForDash = Vector3.zero;
	[SerializeField]
	private float[]		m_DashTimeDistanceMinMax = new float[2];
	[SerializeField]
	private float[]		m_DashTimeMinMax = new float[2];
	[SerializeField]
	private DashData	m_DashData = new DashData();
	[SerializeField]
	private DashData	m_BackDashData = new DashData();
	[SerializeField]
	private LandingSearchData	m_LandingSearchData = new LandingSearchData();

	private AttackTypes		m_AttackType;
	private States			m_State;
	private int				m_TargetId;
	/// <summary>
	/// -1 means no skill chosen; GetUseNormalSkillName then returns an empty name.
	/// </summary>
	private int				m_UseSkillIndex = -1;

	private GoeITweenSystem	m_ITweenSystem = new GoeITweenSystem();	// ジャンプ移動用。
	private Vector3			m_TargetPosition = Vector3.zero;			// 攻撃予定キャラの位置

	[System.Serializable]
	private class DashData
	{
		[SerializeField]
		private float	m_Height;
		[SerializeField]
		private iTween.EaseType		m_EaseType = iTween.EaseType.linear;
		[SerializeField]
		private iTween.EaseType		m_HeightEaseType = iTween.EaseType.linear;

		public float Height
		{
			get { return m_Height; }
		}

		public iTween.EaseType EaseType
		{
			get { return m_EaseType; }
		}

		public iTween.EaseType HeightEaseType
		{
			get { return m_HeightEaseType; }
		}
	}

	[System.Serializable]
	private class LandingSearchData
	{
		[SerializeField]
		private Vector3		m_Position = new Vector3(0f, 6f, -4f);
		[SerializeField]
		private float[]		m_Width = new float[2] {-8f, 2f};
		/// <summary>
		/// This field is not serialized, so it keeps float.MaxValue and is passed as the height
		/// limit to CalcLandingPosition.
		/// </summary>
		private float		m_Height = float.MaxValue;
		[SerializeField]
		private bool		m_IsRetry = true;

		public Vector3 Position
		{
			get { return m_Position; }
		}

		public float[] Width
		{
			get { return m_Width; }
		}

		public float Height
		{
			get { return m_Height; }
		}

		public bool IsRetry
		{
			get { return m_IsRetry; }
		}
	}

	private enum AttackTypes
	{
		None,
		Hit,
		Tap,
		Normal,
	}

	private enum States
	{
		None,
		StartAttack,
		StartLand,
	}

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		if (!string.IsNullOrEmpty(m_DashSkillName)) {
			abnames.Add(m_DashSkillName);
		}

		if (!string.IsNullOrEmpty(m_TapDashSkillName)) {
			abnames.Add(m_TapDashSkillName);
		}
	}

	protected override void Start()
	{
		base.Start();
		m_ITweenSystem.Initialize(this, 0.05f);
	}

	protected override void Update()
	{
		base.Update();

		if (m_State != States.None) {
			// The old position is passed by ref, so each frame's check covers the movement since
			// the previous check.
			updateItemHit(m_ItemCheckData.Mode, m_ItemCheckData.HitRadius, ref m_ItemCheckData.m_OldPosition);
		}
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);
		// Leaving running mode cancels any attack in progress and restores physics and the avatar
		// offset.
		if (!IsRunning()) {
			EndProcess();
		}
	}

	public override bool IsSkillInterval()
	{
		// Holds off new skills until this controller's own sequence returns to None, as well as
		// during the base interval.
		return (m_State != States.None || base.IsSkillInterval());
	}
	
	public override void GoTapSkill(int index)
	{
		// Tap and normal requests share one coroutine and differ only in dash skill name and wait
		// time. The skill cast at the target always comes from normalSkillNames.
		m_AttackType = AttackTypes.Tap;
		m_UseSkillIndex = index;
		ChangeState(States.StartAttack);
	}

	/// <summary>
	/// isMain is not stored; the cast skill is run through ExecMainAssetPoolSkill either way.
	/// </summary>
	public override void GoNormalSkill(int index, bool isMain)
	{
		m_AttackType = AttackTypes.Normal;
		m_UseSkillIndex = index;
		ChangeState(States.StartAttack);
	}

	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry();
		EndProcess();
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

	/// <summary>
	/// These handlers only forward tween progress and completion to the tween system.
	/// </summary>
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

	private void EndProcess()
	{
		// Going to None stops the attack coroutine first, so the cleanup below is not undone by a
		// still-running sequence.
		ChangeState(States.None);
		m_ItemCheckData.Reset(myTransform.position);
		m_ITweenSystem.Stop();
		SetRigidbody(true);
		SetEnableAvatarModelOffsetX(false);
	}

	private void StopCoroutines()
	{
		StopCoroutine("StartAttackByFateAssasin");
	}

	private void ChangeState(States state)
	{
		// Stopping by name first means that restarting StartAttack begins the sequence over
		// instead of running two copies.
		StopCoroutines();

		m_State = state;

		string coroutine = string.Empty;
		switch (m_State) {
		case States.StartAttack : coroutine = "StartAttackByFateAssasin"; break;
		}

		if (!string.IsNullOrEmpty(coroutine)) {
			StartCoroutine(coroutine);
		}
	}

	private IEnumerator StartAttackByFateAssasin()
	{
		// The item check's old position is set to the current one so the first check doesn't sweep
		// from a stale spot.
		m_ItemCheckData.Reset(myTransform.position);
		yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(0.01f));

		// ロックオンしたらダッシュ処理を行う
		if (TargetLock()) {
			// 敵のターゲットに向きを向かせる
			FixedTargetLeftRightTransform(m_TargetPosition);
			// ダッシュしだしたらアイテム吸い込み状態にする
			SetRigidbody(false);
			SetEnableAvatarModelOffsetX(true);

			// ダッシュスキルを呼ぶ
			ExecMainAssetPoolSkill(m_AttackType == AttackTypes.Tap ? m_TapDashSkillName : m_DashSkillName);
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(m_AttackType == AttackTypes.Tap ? m_WaitTimeAfterTapDashSkill : m_WaitTimeAfterDashSkill));

			// ダッシュ移動処理
			Vector3 targetPosition = m_TargetPosition;
			Vector3 offsetPosition = m_OffsetPositionForDash * mySkillManager.GetSkillScale();
			// The z offset is mirrored when the target lies at lower z. For example, an offset z
			// of 2 becomes -2, so the stop point stays on the same side relative to the dash
			// direction.
			if ((targetPosition.z - myTransform.position.z) < 0f) {
				offsetPosition.z = -(offsetPosition.z);
			}
			targetPosition += offsetPosition;
			// Dash height is added to the straight distance before picking a time. With distance
			// range 5..15 and time range 0.2..0.6, a distance of 10 gives 0.4s. InverseLerp
			// clamps, so anything beyond the range gets the end times.
			float distance = Vector3.Distance(myTransform.position, targetPosition) + m_DashData.Height;
			float moveTime = Mathf.Lerp(m_DashTimeMinMax[0], m_DashTimeMinMax[1], Mathf.InverseLerp(m_DashTimeDistanceMinMax[0], m_DashTimeDistanceMinMax[1], distance));
			m_ITweenSystem.Start(targetPosition, moveTime, m_DashData.EaseType, m_DashData.Height, m_DashData.HeightEaseType);
			yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(moveTime));

			// 秒スキル呼び出し
			float waitTime = 0f;
			GoeSkill2 useSkill = ExecMainAssetPoolSkill(GetUseNormalSkillName());
			if (useSkill != null) {
				// waitTime is what is left of the skill after its interval and the back dash. For
				// example, endTime 2, interval 0.5 and back dash 0.4 leave 1.1s, waited after
				// landing. If no skill spawns, it stays 0.
				waitTime = useSkill.endTime - (useSkill.intervalTime + m_BackDashAnimationTime);
				yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(useSkill.intervalTime));
			}

			// 戻る処理
			Vector3 landingPosition = Vector3.zero;
			// If no landing spot is found, the back dash and the final wait are skipped and
			// EndProcess runs straight away.
			bool isSuccess = NorvaLixManager.Instance.CalcLandingPosition(mySkillManager, colliderHeight, m_LandingSearchData.Position, m_LandingSearchData.Width[0], m_LandingSearchData.Width[1], true, m_LandingSearchData.Height, out landingPosition, m_LandingSearchData.IsRetry);
			if (isSuccess) {
				float height = m_BackDashData.Height;
				// When landing lower, the arc height is half the drop, but never below the
				// configured height. For example, from y=10 to y=2 gives 4; with a configured
				// height of 5 it stays 5.
				if (landingPosition.y < myTransform.position.y) {
					height = (myTransform.position.y - landingPosition.y) * 0.5f;
					if (height < m_BackDashData.Height) {
						height = m_BackDashData.Height;
					}
				}
				m_ITweenSystem.Start(landingPosition, m_BackDashAnimationTime, m_BackDashData.EaseType, height, m_BackDashData.HeightEaseType);
				yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(m_BackDashAnimationTime));

				if (waitTime > 0f) {
					yield return StartCoroutine(m_ITweenSystem.WaitForSeconds(waitTime));
				}
			}
		}

		// Also runs when the target lock fails, so state, physics and the offset are always
		// restored.
		EndProcess();
	}

	private bool TargetLock()
	{
		Transform hookTransform = null;
		BriterenMagicaPlayerBodyData d = null;
		// Passes false and no body data, unlike the berserker player, which passes true and its
		// cached body data.
		if (setHookTarget(false, 0, myTransform.position, d, out m_TargetId, out hookTransform, out m_TargetPosition) == true)
		{
			return true;
		}

		return false;
	}

	private void SetRigidbody(bool enable)
	{
		if (myRigidbody == null) {
			return;
		}

		if (enable) {
			myRigidbody.useGravity = true;
			myRigidbody.isKinematic = false;
			// Collider hits are toggled only while running, so a character outside running mode
			// keeps its collider state.
			if (IsRunning()) {
				SetColliderHit(true);
			}
		}
		else {
			// Velocity is zeroed only while still non-kinematic, before the body is switched to
			// kinematic.
			if (!myRigidbody.isKinematic) {
				myRigidbody.angularVelocity = Vector3.zero;
				myRigidbody.velocity = Vector3.zero;
			}
			myRigidbody.useGravity = false;
			myRigidbody.isKinematic = true;
			if (IsRunning()) {
				SetColliderHit(false);
			}
		}
	}

	private void SetEnableAvatarModelOffsetX(bool enable)
	{
		if (myAvatar != null) {
			if (enable) {
				myAvatar.modelOffsetX = m_AvatarModelOffsetX;
			}
			else {
				myAvatar.modelOffsetX = 0f;
			}
			myAvatar.UpdateOffsetX();
		}
	}

	private string GetUseNormalSkillName()
	{
		// Guards against the -1 default and against indexes beyond normalSkillNames.
		if (m_UseSkillIndex >= 0 && normalSkillNames.Length > m_UseSkillIndex) {
			return normalSkillNames[m_UseSkillIndex];
		}
		return string.Empty;
	}

	private GoeSkill2 ExecMainAssetPoolSkill(string skillPath)
	{
		GoeSkill2 sk = null;
		// Returns null when there is no skill manager, no spawned object, or no GoeSkill2 on it.
		if ((mySkillManager) != null) {
			GameObject skill = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillPath, GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu());
			if (skill != null) {
				sk = skill.GetComponent<GoeSkill2>();
			}
		}
		return sk;
	}
}
