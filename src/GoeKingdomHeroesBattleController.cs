/*
 * Runs a main hero together with a list of companion characters that are loaded from asset
 * bundles, parented under the hero and made to mirror most of the hero's actions. Tap and normal
 * skills do not play at once. They start a two-phase coroutine sequence held in m_State: a pose
 * phase, where the hero plays the skill and the companions spread outward, then an attack phase,
 * where each companion teleports to the locked target, plays the same skill index and teleports
 * back. ChangeState always stops every running sequence coroutine before starting the next, and
 * EndProcess returns everything to idle. The file also sets up revival parameters and saves and
 * restores the companions' power-up state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GoeKingdomHeroesBattleController : GoeFlightPlayerBattleController
{
	/// <summary>
	/// Inspector-configured companion. MyBattleController stays null until Create succeeds, and
	/// every loop in the outer class skips entries where it is null.
	/// </summary>
	[Serializable]
	public class LittleCharacterData
	{
		[SerializeField]
		private string m_PrefabName = string.Empty;
		
		[SerializeField]
		private GoeTeleportSystem m_TeleportSystem = new GoeTeleportSystem();
		
		[SerializeField]
		private Vector3 m_IdleOffsetPosition = Vector3.zero;
		
		[SerializeField]
		private Vector3 m_WinOffsetPosition = Vector3.zero;
		
		[SerializeField]
		private Vector3 m_DisplayOffsetPosition = Vector3.zero;
		
		[SerializeField]
		private int m_SortIndex;
		
		[SerializeField]
		private float m_WaitTimeForStartAttack;
		
		/// <summary>
		/// Set only by a successful Create.
		/// </summary>
		private NorvaLixController2 m_MyBattleController;
		
		/// <summary>
		/// Set true when an attack coroutine starts for this companion and cleared when it returns.
		/// StartAttackByKingdomHeroes waits until every companion's flag is clear.
		/// </summary>
		private bool m_IsAttacking;
		
		/// <summary>
		/// While true, the outer Update eases this companion back toward IdleOffsetPosition every
		/// frame.
		/// </summary>
		private bool m_IsKeepingIdleOffsetPosition;
		
		public string PrefabName { get { return m_PrefabName; } }
		
		public NorvaLixController2 MyBattleController { get { return m_MyBattleController; } }
		
		public GoeTeleportSystem TeleportSystem { get { return m_TeleportSystem; } }
		
		public int SortIndex { get { return m_SortIndex; } }
		
		public Vector3 IdleOffsetPosition { get { return m_IdleOffsetPosition; } }
		
		public Vector3 WinOffsetPosition { get { return m_WinOffsetPosition; } }
		
		public Vector3 DisplayOffsetPosition { get { return m_DisplayOffsetPosition; } }
		
		public bool IsAttacking
		{
			get { return m_IsAttacking; }
			set { m_IsAttacking = value; }
		}
		
		public float WaitTimeForStartAttack { get { return m_WaitTimeForStartAttack; } }
		
		public bool IsKeepingIdleOffsetPosition
		{
			get { return m_IsKeepingIdleOffsetPosition; }
			set { m_IsKeepingIdleOffsetPosition = value; }
		}
		
		/// <summary>
		/// Returns false at the first missing piece: a null parent or parent object or transform,
		/// an empty prefab name, an asset that is not a GameObject, a null pooled object, or no
		/// NorvaLixController2 component. In each of these cases m_MyBattleController is left
		/// unchanged. On success the companion takes the parent's top owner ID and hit power, and
		/// the teleport system is bound to it.
		/// </summary>
		public bool Create(NorvaLixController2 parent)
		{
			if (parent == null || parent.myGameObject == null || parent.myTransform == null) return false;
			if (string.IsNullOrEmpty(m_PrefabName)) return false;
			UnityEngine.Object assetBundleObject = BriterenPatchManager.Instance.GetAssetBundleObject(parent.myGameObject,
																								 m_PrefabName);
			GameObject prefab = assetBundleObject as GameObject;
			if (prefab == null) return false;
			GameObject go = BriterenObjectPoolManager.Instance.CreatePooled(parent.myGameObject,
																	   prefab,
																	   parent.myTransform.position, 
																	   Quaternion.identity);
			if (go == null) return false;
			NorvaLixController2 battleController = go.GetComponent<NorvaLixController2>();
			if (battleController == null) return false;
			battleController.GetSkillManager().SetTopOwnerID(parent.GetTopOwnerID());
			battleController.SetParentBattleController(parent);
			if (battleController.myAvatar != null)
			{
				battleController.myAvatar.InitShader();
			}
			battleController.hitRituPower = parent.GetAtkHitPower();
			m_TeleportSystem.Init(battleController);
			// Parenting comes before the offset, so the idle offset is relative to the hero's
			// transform.
			battleController.myTransform.parent = parent.myTransform;
			battleController.myTransform.localPosition = m_IdleOffsetPosition;
			m_MyBattleController = battleController;
			return true;
		}
	}
	
	/// <summary>
	/// Each value maps to one call on the companions in UseSkillLittleCharacters. None does
	/// nothing.
	/// </summary>
	private enum LittleCharacterUseSkillType
	{
		None,
		ForwardStep,
		BackStep,
		Running,
		Shot,
		Dead,
		Win,
		Lose,
		Stop,
		StageWin,
		Lvup,
		WorldMapLose,
	}
	
	/// <summary>
	/// Values are passed by ordinal (0 to 5) to GetFloatData, so reordering members changes which
	/// stored rate is read.
	/// </summary>
	private enum PlayerBodyDataIndex
	{
		CharacterAtkRateForPlayer,
		LittleCharacterAtkRateForPlayer,
		CharacterAtkRateForNpc,
		LittleCharacterAtkRateForNpc,
		CharacterAtkRateForFriend,
		LittleCharacterAtkRateForFriend,
	}
	
	/// <summary>
	/// StartPose and StartAttack each map to a coroutine name in ChangeState. None only stops what
	/// is running.
	/// </summary>
	private enum State
	{
		None,
		StartPose,
		StartAttack,
	}
	
	/// <summary>
	/// Sorted by SortIndex in Awake. The position in this list is also the key suffix used by
	/// Resume and LateRecovery, so the order must match between saving and restoring.
	/// </summary>
	[HeaderAttribute("GoeKingdomHeroesBattleController")]
	[SerializeField]
	private List<LittleCharacterData> m_LittleCharacters = new List<LittleCharacterData>();
	
	/// <summary>
	/// Delay after the hero's pose skill starts before the companions spread. It is also subtracted
	/// from the skill's end time for the second wait.
	/// </summary>
	[SerializeField]
	private float m_WaitTimeForMoveAfterPose;
	
	/// <summary>
	/// RevivalCount and RevivalValue reach the revive controller only through
	/// InitializeReviveController.
	/// </summary>
	[SerializeField]
	private int RevivalCount;
	
	[SerializeField]
	private int RevivalValue = 100;
	
	[SerializeField]
	private GoeReviveController m_ReviveController = new GoeReviveController();
	
	/// <summary>
	/// Companions move this far outward from the hero, over m_SpreadTimeLittleCharacters seconds,
	/// during the pose phase.
	/// </summary>
	[SerializeField]
	private float m_SpreadDistanceLittleCharacters;
	
	[SerializeField]
	private float m_SpreadTimeLittleCharacters;
	
	[SerializeField]
	private Vector3 m_StageWinPlayerTargetPosition = Vector3.zero;
	
	[SerializeField]
	private Vector3 m_StageWinFriendTargetPosition = Vector3.zero;
	
	[SerializeField]
	private Vector3 m_StageWinNpcTargetPosition = Vector3.zero;
	
	public Vector3 StageWinPlayerTargetPosition { get { return m_StageWinPlayerTargetPosition; } }
	
	public Vector3 StageWinFriendTargetPosition { get { return m_StageWinFriendTargetPosition; } }
	
	public Vector3 StageWinNpcTargetPosition { get { return m_StageWinNpcTargetPosition; } }
	
	private State m_State = State.None;
	
	private bool m_IsUseTapSkill = false;
	
	/// <summary>
	/// Stays -1 until a tap or normal skill is requested. With -1 no skill name is found and
	/// UseAttackSkill returns null.
	/// </summary>
	private int m_UseSkillIndex = -1;
	
	/// <summary>
	/// Zero means no target is locked, and the attack phase then ends at once.
	/// </summary>
	private int m_TargetId = 0;
	
	private Vector3 m_TargetPosition = Vector3.zero;
	
	/// <summary>
	/// Layer mask for the two height-probing raycasts in the companion attack coroutine.
	/// </summary>
	private int m_LayerMask = 268451841;
	
	/// <summary>
	/// Both rates are loaded in NotifyBattleInitialize. They stay 0 until then, so companion attack
	/// computed earlier is 0.
	/// </summary>
	private float m_CharacterAtkRate = 0f;
	
	private float m_LittleCharacterAtkRate = 0f;
	
	/// <summary>
	/// Per-companion attack coroutines are started by enumerator rather than by name, so they are
	/// kept here to be stopped by reference.
	/// </summary>
	private List<IEnumerator> m_Coroutines = new List<IEnumerator>();
	
	/// <summary>
	/// Set by a power-up continue. The next StartBodyScalingIn consumes it, but only when it finds
	/// at least one candidate.
	/// </summary>
	private bool m_ContinuePowerUpLittleCharacters;
	
	protected virtual void Awake()
	{
		base.Awake();
		isNotifiedLoaded = true;
		// Subtraction gives ascending order: SortIndex values 3, 1, 2 end up ordered 1, 2, 3.
		m_LittleCharacters.Sort(delegate(LittleCharacterData a, LittleCharacterData b) {
			return a.SortIndex - b.SortIndex;
		});
	}
	
	protected override void getAssetBundleNames(System.Collections.ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (!string.IsNullOrEmpty(m_LittleCharacters[i].PrefabName)) {
				abnames.Add(m_LittleCharacters[i].PrefabName);
			}
			m_LittleCharacters[i].TeleportSystem.getAssetBundleNames(abnames);
			abnames.AddRange(m_ReviveController.GetAssetBundleNames());
		}
	}
	
	/// <summary>
	/// Clears rotation and turns idle easing back on, so Update pulls each companion back to its
	/// idle offset for the next wave.
	/// </summary>
	public override void NortifySetupNextWaveState ()
	{
		for (int i = 0; i < m_LittleCharacters.Count; i++)
		{
			if (m_LittleCharacters[i] == null || m_LittleCharacters[i].MyBattleController == null) continue;
			m_LittleCharacters[i].IsKeepingIdleOffsetPosition = true;
			m_LittleCharacters[i].MyBattleController.myTransform.rotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Going Out resets the revival count and makes the shrink instant. Companions lose their
	/// power-up when the hero is not running or loses, and leaving battle cancels any pose or
	/// attack sequence.
	/// </summary>
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
		base.battleChangeMode (oldmode);
		bool instant = false;
		if (nowMode == NorvaLix.CharaMode.Out)
		{
			m_ReviveController.CurrentRevivalCount = 0;
			instant = true;
		}
		if (!IsRunning() || nowMode == NorvaLix.CharaMode.Lose)
		{
			StartBodyScalingOut(instant);
		}
		if (!IsBattle())
		{
			EndProcess();
		}
	}
	
	public override void GoStageWinSkill()
	{
		base.GoStageWinSkill();
		for (int i = 0; i < m_LittleCharacters.Count; i++)
		{
			if (m_LittleCharacters[i] == null || m_LittleCharacters[i].MyBattleController == null) continue;
			// Easing is switched off first, otherwise Update would drag the companion away from
			// the win offset on the next frame.
			m_LittleCharacters[i].IsKeepingIdleOffsetPosition = false;
			m_LittleCharacters[i].MyBattleController.myTransform.localPosition = m_LittleCharacters[i].IdleOffsetPosition;
			m_LittleCharacters[i].MyBattleController.myTransform.localPosition = m_LittleCharacters[i].WinOffsetPosition;
		}
		UseSkillLittleCharacters(LittleCharacterUseSkillType.StageWin);
	}
	
	protected override void Update() {
		base.Update();
		m_ReviveController.UpdateProcess(this);
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i].MyBattleController == null) continue;
			if (m_LittleCharacters[i].IsKeepingIdleOffsetPosition) {
				// Moves half of the remaining gap each frame. With an idle z of 2 starting from 0,
				// z goes 1, 1.5, 1.75, and so on, so it approaches the offset but the speed
				// depends on the frame rate.
				Vector3 distance = (m_LittleCharacters[i].IdleOffsetPosition - m_LittleCharacters[i].MyBattleController.myTransform.localPosition) * 0.5f;
				m_LittleCharacters[i].MyBattleController.myTransform.localPosition += distance;
			}
		}
	}
	
	private void InitializeReviveController()
	{
		m_ReviveController.SetParameters(RevivalCount, RevivalValue);
	}
	
	/// <summary>
	/// Any sequence in progress is cancelled before revival is reset and companion power-ups are
	/// dropped instantly.
	/// </summary>
	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry();
		EndProcess();
		InitializeReviveController();
		StartBodyScalingOut(true);
	}
	
	/// <summary>
	/// When powerUpFlag is set, the next StartBodyScalingIn powers up all eligible companions at
	/// once instead of one at random.
	/// </summary>
	public override void NotifyBattleContinue(bool powerUpFlag) {
		base.NotifyBattleContinue(powerUpFlag);
		InitializeReviveController();
		m_ContinuePowerUpLittleCharacters = false;
		if (powerUpFlag) {
			m_ContinuePowerUpLittleCharacters = true;
		}
	}
	
	/// <summary>
	/// Reports busy while the companion sequence is in any state other than None, even if the base
	/// controller is idle.
	/// </summary>
	public override bool IsSkillInterval() {
		if (!base.IsSkillInterval() && m_State == State.None) {
			return false;
		}
		return true;
	}
	
	public override void GoHitSkill()
	{
		base.GoHitSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Stop);
	}
	
	public override void GoForwardStepSkill()
	{
		base.GoForwardStepSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.ForwardStep);
	}
	
	public override void GoBackStepSkill()
	{
		base.GoBackStepSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.BackStep);
	}
	
	public override void GoRunningSkill()
	{
		base.GoRunningSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Running);
	}
	
	public override void GoShotSkill()
	{
		base.GoShotSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Shot);
	}
	
	public override void StopSkill()
	{
		base.StopSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Stop);
	}
	
	/// <summary>
	/// Forwards the stop to every companion. For names starting with "ShotPose" it also ends the
	/// companion's jump animation.
	/// </summary>
	public override void StopSkill(string skillName) {
		base.StopSkill(skillName);
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] == null || m_LittleCharacters[i].MyBattleController == null) continue;
			BriterenPlayerBattleController2 bc = m_LittleCharacters[i].MyBattleController as BriterenPlayerBattleController2;
			if (bc == null) continue;
			bc.StopSkill(skillName);
			if (skillName.StartsWith("ShotPose")) {
				BriterenAvatar avatar = bc.GetAvatar();
				if (avatar != null) {
					avatar.StopSkillAnimation("jump", false);
				}
			}
		}
	}
	
	/// <summary>
	/// Does not play the skill here. The index is stored and the pose coroutine plays it through
	/// UseAttackSkill, with the tap-skill camera adjustment.
	/// </summary>
	public override void GoTapSkill(int index)
	{
		m_IsUseTapSkill = true;
		m_UseSkillIndex = index;
		ChangeState(State.StartPose);
	}
	
	/// <summary>
	/// Same flow as GoTapSkill, but the name comes from the normal-skill lists and depends on the
	/// hero's facing.
	/// </summary>
	public override void GoNormalSkill(int index, bool isMain)
	{
		m_IsUseTapSkill = false;
		m_UseSkillIndex = index;
		ChangeState(State.StartPose);
	}
	
	public override void GoDeadSkill()
	{
		base.GoDeadSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Dead);
	}
	
	public override void GoBattleRecoveryDeadSkill()
	{
		base.GoBattleRecoveryDeadSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Dead);
	}
	
	public override void GoWinSkill()
	{
		base.GoWinSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Win);
	}
	
	public override void GoLoseSkill()
	{
		base.GoLoseSkill();
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Lose);
	}

	/// <summary>
	/// Does nothing unless the hero is running. Candidates are companions not already powered up.
	/// Random.Range excludes its upper bound, so with 3 candidates the index is 0, 1 or 2. With no
	/// candidates, m_ContinuePowerUpLittleCharacters stays set.
	/// </summary>
	public override void StartBodyScalingIn(NorvaLix.PowerUpType powtype, bool instant)
	{
		if (!IsRunning()) return;
		List<BriterenPlayerBattleController2> targets = new List<BriterenPlayerBattleController2>();
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i].MyBattleController == null) continue;
			BriterenPlayerBattleController2 bc = m_LittleCharacters[i].MyBattleController as BriterenPlayerBattleController2;
			if (bc == null) continue;
			if (bc.CheckPowerUpSweets()) continue;
			targets.Add(bc);
		}
		if (targets.Count > 0) {
			if (m_ContinuePowerUpLittleCharacters) {
				for (int i = 0; i < targets.Count; i++) {
					targets[i].StartBodyScalingIn(powtype, true);
				}
				m_ContinuePowerUpLittleCharacters = false;
			} else {
				int index = UnityEngine.Random.Range(0, targets.Count);
				targets[index].StartBodyScalingIn(powtype, instant);
			}
		}
	}
	
	/// <summary>
	/// Only companions that currently have a power-up are scaled back.
	/// </summary>
	public override void StartBodyScalingOut(bool instant)
	{
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i].MyBattleController == null) continue;
			BriterenPlayerBattleController2 bc = m_LittleCharacters[i].MyBattleController as BriterenPlayerBattleController2;
			if (bc == null) continue;
			if (!bc.CheckPowerUpSweets()) continue;
			bc.StartBodyScalingOut(instant);
		}
	}
	
	/// <summary>
	/// The two phase coroutines were started by name, so they must be stopped by name. The
	/// companion ones are stopped by stored enumerator, and then the list is emptied.
	/// </summary>
	private void StopCoroutines()
	{
		StopCoroutine("StartAttackByKingdomHeroes");
		StopCoroutine("StartPoseByKingdomHeroes");
		for (int i = 0; i < m_Coroutines.Count; i++) {
			StopCoroutine(m_Coroutines[i]);
		}
		m_Coroutines.Clear();
	}
	
	/// <summary>
	/// Stopping first guarantees that only one phase runs at a time. When StartPose calls this to
	/// enter StartAttack, the call comes after the pose coroutine's last yield, so nothing of the
	/// pose phase runs afterwards.
	/// </summary>
	private void ChangeState(State state)
	{
		StopCoroutines();
		m_State = state;
		string funcName = string.Empty;
		switch (state)
		{
		case State.StartAttack:
			funcName = "StartAttackByKingdomHeroes";
			break;
			
		case State.StartPose:
			funcName = "StartPoseByKingdomHeroes";
			break;
		}
		if (!string.IsNullOrEmpty(funcName)) {
			StartCoroutine(funcName);
		}
	}
	
	/// <summary>
	/// Waits are hit-stop aware. Example: a skill endTime of 2.0 with a pose wait of 0.5 gives a
	/// second wait of 1.5. A pose wait of 2.5 gives a floor of 0.01 instead.
	/// </summary>
	private IEnumerator StartPoseByKingdomHeroes() {
		GoeSkill2 skill = UseAttackSkill(this, m_UseSkillIndex, m_IsUseTapSkill, true);
		yield return StartCoroutine(WaitForSeconds(mySkillManager, m_WaitTimeForMoveAfterPose));
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] == null || m_LittleCharacters[i].MyBattleController == null) continue;
			m_LittleCharacters[i].IsKeepingIdleOffsetPosition = false;
			// Spreads along the hero-to-companion direction. A companion exactly at the hero's
			// position normalizes to a zero vector and does not move.
			Vector3 elementSpread = m_LittleCharacters[i].MyBattleController.myTransform.position - myTransform.position;
			elementSpread.Normalize();
			elementSpread = elementSpread * m_SpreadDistanceLittleCharacters;
			MoveTo(m_LittleCharacters[i].MyBattleController.myGameObject, m_LittleCharacters[i].MyBattleController.myTransform.position + elementSpread, m_SpreadTimeLittleCharacters);
		}
		if (skill != null) {
			float waitTime = skill.endTime - m_WaitTimeForMoveAfterPose;
			yield return StartCoroutine(WaitForSeconds(mySkillManager, waitTime > 0f ? waitTime : 0.01f));
		}
		// The attack phase only starts when the inherited targetId still resolves to a live
		// controller. Otherwise everything returns to idle.
		if (TargetLock()) {
			ChangeState(State.StartAttack);
		} else {
			EndProcess();
		}
	}
	
	/// <summary>
	/// Stops the spread tweens so they do not fight the teleport, then starts one tracked coroutine
	/// per companion.
	/// </summary>
	private IEnumerator StartAttackByKingdomHeroes() {
		if (m_TargetId != 0) {
			for (int i = 0; i < m_LittleCharacters.Count; i++) {
				if (m_LittleCharacters[i] == null || m_LittleCharacters[i].MyBattleController == null) continue;
				if (m_LittleCharacters[i].MyBattleController != null && m_LittleCharacters[i].MyBattleController.myGameObject != null) {
					iTween.Stop(m_LittleCharacters[i].MyBattleController.myGameObject);
				}
				m_LittleCharacters[i].IsAttacking = true;
				IEnumerator coroutine = StartAttackLittleCharacterByKingdomHeroes(i);
				m_Coroutines.Add(coroutine);
				StartCoroutine(coroutine);
			}
			bool isWait = true;
			while (isWait) {
				isWait = false;
				for (int i = 0; i < m_LittleCharacters.Count; i++) {
					if (m_LittleCharacters[i].IsAttacking) {
						isWait = true;
						break;
					}
				}
				// The yield is at the end of the loop body, so at least one frame passes even if
				// every companion has already finished.
				yield return new WaitForEndOfFrame();
			}
		}
		EndProcess();
	}
	
	/// <summary>
	/// Waits the companion's own delay on its own skill manager, then builds the destination.
	/// Example: a teleport offset of (0,1,2) at skill scale 1.5 becomes (0,1.5,3). If the target
	/// lies at a lower z than the hero, and the offset is not global, it becomes (0,1.5,-3).
	/// </summary>
	private IEnumerator StartAttackLittleCharacterByKingdomHeroes(int index) {
		yield return StartCoroutine(WaitForSeconds(m_LittleCharacters[index].MyBattleController.mySkillManager, m_LittleCharacters[index].WaitTimeForStartAttack));
		Vector3 startPosition = m_LittleCharacters[index].MyBattleController.myTransform.position;
		Vector3 targetPosition = m_TargetPosition;
		Vector3 offsetPosition = m_LittleCharacters[index].TeleportSystem.offsetPos;
		if (!m_LittleCharacters[index].TeleportSystem.ignoreScale) {
			offsetPosition.y = offsetPosition.y * m_LittleCharacters[index].MyBattleController.mySkillManager.GetSkillScale();
			offsetPosition.z = offsetPosition.z * m_LittleCharacters[index].MyBattleController.mySkillManager.GetSkillScale();
		}
		if (!m_LittleCharacters[index].TeleportSystem.useAsGlobal) {
			if (targetPosition.z - myTransform.position.z < 0f) {
				offsetPosition.z = offsetPosition.z * -1f;
			}
		}
		targetPosition = targetPosition + offsetPosition;
		// Yを調整
		Vector3 testPosition = new Vector3(0f, targetPosition.y - offsetPosition.y, targetPosition.z);
		RaycastHit hit;
		if (GoePhysics.RaycastNoTrigger(testPosition, Vector3.up, out hit, Mathf.Infinity, m_LayerMask)) {
			testPosition.y = hit.point.y - 0.1f;
		} else {
			testPosition.y += 100f;
		}
		if (GoePhysics.RaycastNoTrigger(testPosition, Vector3.down, out hit, Mathf.Infinity, m_LayerMask)) {
			// The point is only raised, never lowered. With ground at y 2, a target y of 1.5 and
			// skill scale 2, the result is y = 3.
			if (hit.point.y > targetPosition.y) {
				float offsetDistance = 0.5f;
				if (!m_LittleCharacters[index].TeleportSystem.ignoreScale) {
					offsetDistance = offsetDistance * m_LittleCharacters[index].MyBattleController.mySkillManager.GetSkillScale();
				}
			targetPosition.y = hit.point.y + offsetDistance;
			}
		}
		// The start position was recorded before the teleport, so the companion returns there
		// after its skill. Clearing IsAttacking at the end is what releases the wait loop in
		// StartAttackByKingdomHeroes.
		StartCoroutine(m_LittleCharacters[index].TeleportSystem.GoTeleport(targetPosition));
		while (m_LittleCharacters[index].TeleportSystem.State == GoeTeleportSystem.TeleportState.Moving) {
			yield return new WaitForEndOfFrame();
		}
		GoeSkill2 skill = UseAttackSkill(m_LittleCharacters[index].MyBattleController, m_UseSkillIndex, m_IsUseTapSkill, true);
		if (skill != null) {
			yield return StartCoroutine(WaitForSeconds(m_LittleCharacters[index].MyBattleController.mySkillManager, skill.endTime));
		}
		StartCoroutine(m_LittleCharacters[index].TeleportSystem.GoTeleport(startPosition));
		while (m_LittleCharacters[index].TeleportSystem.State == GoeTeleportSystem.TeleportState.Moving) {
			yield return new WaitForEndOfFrame();
		}
		m_LittleCharacters[index].IsKeepingIdleOffsetPosition = true;
		m_LittleCharacters[index].IsAttacking = false;
	}
	
	private void MoveTo(GameObject gameObject, Vector3 toPosition, float moveTime)
	{
		if (gameObject == null) return;
		iTween.MoveTo(gameObject, toPosition, moveTime);
	}
	
	/// <summary>
	/// Switching to None stops every sequence coroutine. In battle, StopSkill also stops the
	/// companions through the override. Easing is re-enabled and tweens are stopped, so companions
	/// drift home from wherever the sequence left them.
	/// </summary>
	private void EndProcess()
	{
		ChangeState(State.None);
		if (IsBattle()) {
			StopSkill();
		}
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] == null) continue;
			m_LittleCharacters[i].IsAttacking = false;
			m_LittleCharacters[i].IsKeepingIdleOffsetPosition = true;
			if (m_LittleCharacters[i].MyBattleController != null) {
				if (m_LittleCharacters[i].MyBattleController.myGameObject != null) {
					iTween.Stop(m_LittleCharacters[i].MyBattleController.myGameObject);
				}
				m_LittleCharacters[i].MyBattleController.SetAlphaAnimation(1.0f, 0.0f, false);
			}
		}
		m_TargetId = 0;
	}
	
	/// <summary>
	/// Resolves the inherited targetId through the pool. On success it stores the ID and aim point
	/// and turns the hero toward the target.
	/// </summary>
	private bool TargetLock()
	{
		NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
		if (battleController != null) {
			m_TargetId = targetId;
			m_TargetPosition = battleController.GetTargetPoint();
			FixedTargetLeftRightTransform(m_TargetPosition);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only companions whose controller is a BriterenPlayerBattleController2 are driven. Level-up
	/// and world-map loss map to event skills 0 and 1.
	/// </summary>
	private void UseSkillLittleCharacters(LittleCharacterUseSkillType useSkillType)
	{
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] == null) continue;
			if (m_LittleCharacters[i].MyBattleController == null) continue;
			BriterenPlayerBattleController2 bc = m_LittleCharacters[i].MyBattleController as BriterenPlayerBattleController2;
			if (bc == null) continue;
			switch (useSkillType) {
			case LittleCharacterUseSkillType.ForwardStep:
				bc.GoForwardStepSkill();
				break;
			case LittleCharacterUseSkillType.BackStep:
				bc.GoBackStepSkill();
				break;
			case LittleCharacterUseSkillType.Running:
				bc.StopSkill(); // 立ち止まった時に走るため
				bc.GoRunningSkill();
				break;
			case LittleCharacterUseSkillType.Shot:
				bc.GoShotSkill();
				break;
			case LittleCharacterUseSkillType.Dead:
				bc.GoDeadSkill();
				break;
			case LittleCharacterUseSkillType.Win:
				bc.GoWinSkill();
				break;
			case LittleCharacterUseSkillType.Lose:
				bc.GoLoseSkill();
				break;
			case LittleCharacterUseSkillType.Stop:
				bc.StopSkill();
				break;
			case LittleCharacterUseSkillType.StageWin:
				bc.GoStageWinSkill();
				break;
			case LittleCharacterUseSkillType.Lvup:
				bc.GoEventSkill(0, true, false);
				break;
			case LittleCharacterUseSkillType.WorldMapLose:
				bc.GoEventSkill(1, true, false);
				break;
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when the job has no inventory entry. The result is truncated: a hero attack of
	/// 1000 at rate 0.3 plus a level attack of 201 at rate 0.5 gives 300 + 100.5 = 400.5, stored as
	/// 400. The friend branch uses only the hero part.
	/// </summary>
	private float GetLittleCharacterAtk(int jobId)
	{
		float atkPower = 0f;
		GoeInventoryInfo byData = GoeUserStatusManager.Instance.GetItemInfo(jobId);
		if (byData != null) {
			int lvAtkPow = 0;
			int lvDefense = 0;
			int lvHP = 0;
			GoeUserStatusManager.Instance.GetCharacterBaseStatus(jobId, byData.itemLevel, out lvAtkPow, out lvDefense, out lvHP, false, false);
			if (IsFriend()) {
				atkPower = (int)((float)GetAtkPower() * m_CharacterAtkRate);
			} else {
				atkPower = (int)((float)GetAtkPower() * m_CharacterAtkRate + lvAtkPow * m_LittleCharacterAtkRate);
			}
		}
		return atkPower;
	}
	
	/// <summary>
	/// Looks up the skill name on the avatar first, then falls back to the controller's arrays with
	/// bounds checks. An index out of range gives an empty name and a null result. The normal-skill
	/// lookup uses the hero's facing even for a companion.
	/// </summary>
	private GoeSkill2 UseAttackSkill(NorvaLixController2 bc, int useSkillIndex, bool isTapSkill, bool isAdjustCamera)
	{
		GoeSkill2 skill = null;
		if (bc != null) {
			string skillAssetName = string.Empty;
			if (isTapSkill) {
				BriterenAvatar avatar = bc.GetAvatar();
				if (avatar != null) {
					skillAssetName = avatar.GetTapSkillAssetName(useSkillIndex);
				}
				if (string.IsNullOrEmpty(skillAssetName)) {
					BriterenPlayerBattleController2 bc2 = bc as BriterenPlayerBattleController2;
					if (bc2 != null && bc2.tapSkillNames != null && 0 <= useSkillIndex && useSkillIndex < bc2.tapSkillNames.Length) {
						skillAssetName = bc2.tapSkillNames[useSkillIndex];
					}
				}
			} else {
				BriterenAvatar avatar = bc.GetAvatar();
				if (avatar != null) {
					skillAssetName = avatar.GetNormalSkillAssetName(useSkillIndex, CheckRightDirection());
				}
				if (string.IsNullOrEmpty(skillAssetName)) {
					if (bc.normalSkillNames != null && 0 <= useSkillIndex && useSkillIndex < bc.normalSkillNames.Length) {
						skillAssetName = bc.normalSkillNames[useSkillIndex];
					}
				}
			}
			if (!string.IsNullOrEmpty(skillAssetName)) {
				skill = ExecMainAssetPoolSkill(bc, skillAssetName);
			}
			// The camera adjustment runs for tap skills whether or not a skill was found.
			if (isTapSkill) {
				if (isAdjustCamera) {
					adjustTapSkillCamera();
				}
			}
		}
		return skill;
	}
	
	/// <summary>
	/// Spawns the skill with the given controller's own stats and owner IDs. Returns the spawned
	/// object's GoeSkill2 component, or null if nothing was spawned.
	/// </summary>
	private GoeSkill2 ExecMainAssetPoolSkill(NorvaLixController2 bc, string skillPath)
	{
		GoeSkill2 skill = null;
		if (bc != null) {
			BriterenSkillManager2 sm = bc.GetSkillManager();
			if (sm != null) {
				GameObject go = sm.ExecMainAssetPoolSkill(bc.GetTopOwnerID(),
														  bc.GetID(),
														  skillPath,
														  bc.GetAtkPower(), 
														  bc.GetAtkAttribute(), 
														  bc.GetAtkCriticalPower(), 
														  bc.GetAtkHitRitu(), 
														  0);
				if (go != null) {
					skill = go.GetComponent<GoeSkill2>();
				}
			}
		}
		return skill;
	}
	
	/// <summary>
	/// Counts down only on frames outside hit stop, so hit stop lengthens the wait. A null skill
	/// manager means the countdown never advances. A value of 0 or less returns without waiting.
	/// </summary>
	public IEnumerator WaitForSeconds(BriterenSkillManager2 skillManager, float seconds) {
		while (seconds > 0f) {
			yield return new WaitForEndOfFrame();
			if (skillManager != null && !skillManager.IsHitStop()) {
				seconds = seconds - Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Stores the revival count and each companion's power-up flag, keyed by key plus the list
	/// index.
	/// </summary>
	public override void Resume(string key)
	{
		base.Resume(key);
		NorvaLixResume.Instance.SetInt(key + "revival_count", m_ReviveController.CurrentRevivalCount);
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] != null && m_LittleCharacters[i].MyBattleController != null) {
				BriterenPlayerBattleController2 bc = m_LittleCharacters[i].MyBattleController as BriterenPlayerBattleController2;
				if (bc != null) {
					NorvaLixResume.Instance.SetBool(key + "power_up" + i, bc.CheckPowerUpSweets());
				}
			}
		}
	}
	
	/// <summary>
	/// Companions saved as powered up are scaled in instantly with the Recovery type.
	/// </summary>
	public override void LateRecovery(string key)
	{
		base.LateRecovery(key);
		m_ReviveController.CurrentRevivalCount = NorvaLixResume.Instance.GetInt(key + "revival_count");
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] != null && m_LittleCharacters[i].MyBattleController != null) {
				BriterenPlayerBattleController2 bc = m_LittleCharacters[i].MyBattleController as BriterenPlayerBattleController2;
				if (bc != null && NorvaLixResume.Instance.GetBool(key + "power_up" + i)) {
					bc.StartBodyScalingIn(NorvaLix.PowerUpType.Recovery, true);
				}
			}
		}
	}
	
	/// <summary>
	/// Calls the three-argument overload with true. Companions follow only for event index 1.
	/// </summary>
	public override void GoEventSkill(int index, bool isWaitLoading) {
		GoEventSkill(index, true, isWaitLoading);
		if (index == 1) {
			UseSkillLittleCharacters(LittleCharacterUseSkillType.WorldMapLose);
		}
	}
	
	public override void GoLevelUpSkill(Vector3 targetPosition) {
		base.GoLevelUpSkill(targetPosition);
		UseSkillLittleCharacters(LittleCharacterUseSkillType.Lvup);
	}
	
	/// <summary>
	/// Chooses the attack rates for player, friend or NPC by enum ordinal. If the avatar, body or
	/// data is missing, the rates keep their earlier values. Companions are then laid out for
	/// battle.
	/// </summary>
	public override IEnumerator NotifyBattleInitialize() {
		InitializeReviveController();
		if (myAvatar != null) {
			GoeAvatarBody ab = myAvatar.GetAvatarBody();
			if (ab != null) {
				BriterenMagicaPlayerBodyData playerBodyData = ab.GetComponent<BriterenMagicaPlayerBodyData>();
				if (playerBodyData != null) {
					if (IsPlayer()) {
						m_CharacterAtkRate = playerBodyData.GetFloatData((int)PlayerBodyDataIndex.CharacterAtkRateForPlayer);
						m_LittleCharacterAtkRate = playerBodyData.GetFloatData((int)PlayerBodyDataIndex.LittleCharacterAtkRateForPlayer);
					} else if(IsFriend()) {
						m_CharacterAtkRate = playerBodyData.GetFloatData((int)PlayerBodyDataIndex.CharacterAtkRateForFriend);
						m_LittleCharacterAtkRate = playerBodyData.GetFloatData((int)PlayerBodyDataIndex.LittleCharacterAtkRateForFriend);
					} else {
						m_CharacterAtkRate = playerBodyData.GetFloatData((int)PlayerBodyDataIndex.CharacterAtkRateForNpc);
						m_LittleCharacterAtkRate = playerBodyData.GetFloatData((int)PlayerBodyDataIndex.LittleCharacterAtkRateForNpc);
					}
				}
			}
		}
		SettingLittleCharacters(true);
		yield break;
	}
	
	public override void RestartSkillPreView() {
		base.RestartSkillPreView();
		SettingLittleCharacters(true);
	}
	
	/// <summary>
	/// If any companion fails to load, layout is skipped. Companions created before the failure
	/// stay created.
	/// </summary>
	public override void NortifyLoaded()
	{
		base.NortifyLoaded();
		if (!LoadLittleCharacters()) {
			return;
		}
		SettingLittleCharacters(false);
	}
	
	/// <summary>
	/// Idle layout applies when forced or in the battle, help or slot scene: idle offset, easing
	/// on, layer 0 and computed attack. Otherwise it uses the display offset, easing off and layer
	/// 8. Scale and rotation are reset in both cases.
	/// </summary>
	private void SettingLittleCharacters(bool isForcedBattle)
	{
		GoeSceneManager.SCENE nowScene = GoeSceneManager.Instance.GetNowScene();
		bool isIdle = isForcedBattle ||
						nowScene == GoeSceneManager.SCENE.BATTLE ||
						nowScene == GoeSceneManager.SCENE.CHARACTER_HELP ||
						GoeSceneManager.SCENE.SLOT == nowScene;
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] == null) continue;
			if (m_LittleCharacters[i].MyBattleController == null) continue;
			if (m_LittleCharacters[i].MyBattleController.myTransform != null) {
				m_LittleCharacters[i].MyBattleController.myTransform.localScale = Vector3.one;
				m_LittleCharacters[i].MyBattleController.myTransform.localRotation = Quaternion.identity;
				if (isIdle) {
					m_LittleCharacters[i].MyBattleController.myTransform.localPosition = m_LittleCharacters[i].IdleOffsetPosition;
					m_LittleCharacters[i].IsKeepingIdleOffsetPosition = true;
				} else {
					m_LittleCharacters[i].MyBattleController.myTransform.localPosition = m_LittleCharacters[i].DisplayOffsetPosition;
					m_LittleCharacters[i].IsKeepingIdleOffsetPosition = false;
				}
			}
			if (m_LittleCharacters[i].MyBattleController.myAvatar != null) {
				m_LittleCharacters[i].MyBattleController.myAvatar.AdjustEdgeSize();
				if (isIdle) {
					m_LittleCharacters[i].MyBattleController.myAvatar.SetRendererLayer(0);
				} else {
					m_LittleCharacters[i].MyBattleController.myAvatar.SetRendererLayer(8);
				}
			}
			if (isIdle) {
				m_LittleCharacters[i].MyBattleController.atkPower = GetLittleCharacterAtk(m_LittleCharacters[i].MyBattleController.GetJob());
			}
		}
	}
	
	/// <summary>
	/// Null entries are skipped. The first failed Create returns false without trying the rest.
	/// </summary>
	private bool LoadLittleCharacters()
	{
		for (int i = 0; i < m_LittleCharacters.Count; i++) {
			if (m_LittleCharacters[i] == null) continue;
			if (!m_LittleCharacters[i].Create(this)) {
				return false;
			}
		}
		return true;
	}
	
	public override GoeReviveController GetReviveController()
	{
		return m_ReviveController;
	}
	
	public void TestRevivalSkill()
	{
		m_ReviveController.GoRevivalSkill(this);
	}
	
	/// <summary>
	/// Bypasses the phase state machine and overwrites the stored skill index. The coroutine is
	/// started by name with an argument and is not in m_Coroutines, so StopCoroutines does not stop
	/// it.
	/// </summary>
	public void TestAttackLittleCharacter(int index)
	{
		if (index >= 0 && index < m_LittleCharacters.Count) {
			if (TargetLock()) {
				m_UseSkillIndex = 4; // ShotスキルID
				m_IsUseTapSkill = false;
				m_LittleCharacters[index].IsAttacking = true;
				StartCoroutine("StartAttackLittleCharacterByKingdomHeroes", index);
			}
		}
	}
	
	/// <summary>
	/// Cancels any pose or attack sequence and returns the companions to idle when the hero is
	/// resurrected.
	/// </summary>
	protected override void NotifyResurrection() {
		base.NotifyResurrection();
		EndProcess();
	}
}
