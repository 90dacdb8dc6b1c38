/*
 * Runs one doll enemy's battle behaviour. SetStatus takes an unused skin and an idle motion from
 * the stage when it is a BriterenMagicaStage, applies them, and records the start position. Normal
 * attacks and lead entry each run as a coroutine started by name in ChangeState, which first stops
 * both. The attack jumps away, reappears at a stage drop position spinning downward, then makes
 * repeated passes through a target, taking turns with other dolls through the stage's
 * IsSomeoneAttacking flag. EndProcess resets rotation, tween, offsets, alpha and that flag, and
 * runs when a sequence ends, on cancel, and when the mode stops running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeClaraDollsEnemyBattleController : GoeRevivalEnemyBattleController {
	/// <summary>
	/// None means idle. Any other value makes IsSkillInterval report true, so a new skill cannot
	/// start during a sequence.
	/// </summary>
	private enum States : int {
		None,
		StartAttack,
		StartLeadEnter,
	}
	[SerializeField]
	[Header("GoeClaraDollsEnemyBattleController")]
	private string m_IdleMotionNameA = string.Empty;
	[SerializeField]
	private string m_IdleMotionNameB = string.Empty;
	[SerializeField]
	private BriterenSkillTargetSelector m_SkillTargetSelector = new BriterenSkillTargetSelector();
	[SerializeField]
	private float m_TeleportFadeTime = 0f;
	[SerializeField]
	private float m_DropDistance = 0f;
	[SerializeField]
	private float m_DropTime = 0f;
	[SerializeField]
	private string m_JumpStartSkillName = string.Empty;
	[SerializeField]
	private string m_DropStartSkillNameA = string.Empty;
	[SerializeField]
	private string m_DropStartSkillNameB = string.Empty;
	[SerializeField]
	private float[] m_DropRotationSpeedMinMax = new float[2];
	[SerializeField]
	private int m_AttackCount = 0;
	[SerializeField]
	private float m_AttackDistanceToTarget = 0f;
	[SerializeField]
	private float m_AttackSpeed = 0f;
	[SerializeField]
	private string m_AttackStartSkillNameA = string.Empty;
	[SerializeField]
	private string m_AttackStartSkillNameB = string.Empty;
	[SerializeField]
	private iTween.EaseType m_AttackMoveEaseType = iTween.EaseType.linear;
	[SerializeField]
	private float m_AvatarModelOffsetX = 0f;
	[SerializeField]
	private Transform m_ModelOffset = null;
	[SerializeField]
	private float m_WaitTimeForAutoCameraToAllCharacter = 0f;
	[SerializeField]
	private string m_LeadEnterSkillNameA = string.Empty;
	[SerializeField]
	private string m_LeadEnterSkillNameB = string.Empty;
	[SerializeField]
	private float m_StartLeadEnterLocalPositionZ = 800f;
	[SerializeField]
	private float m_TimeFromEnterToLand = 0f;
	[SerializeField]
	private float m_TimeRunForLeadEnter = 0f;
	/// <summary>
	/// Filled from child components in SetStatus. m_ClaraDollIndex indexes into this list, so it
	/// must be filled before SetUpClaraDoll runs.
	/// </summary>
	private List<BriterenSkinChange> m_ClaraDollsSkinChanger = new List<BriterenSkinChange>();
	/// <summary>
	/// -1 means no skin has been applied yet. Resume saves the index only when it is zero or above.
	/// </summary>
	private int m_ClaraDollIndex = -1;
	private GoeClaraDollsEnemyBattleController.States m_State = GoeClaraDollsEnemyBattleController.States.None;
	private float m_DropRotationDirection = 0f;
	private float m_DropRotationSpeed = 0f;
	/// <summary>
	/// While true, Update turns the transform about world X each frame by m_DropRotationSpeed
	/// degrees per second, in the sign held by m_DropRotationDirection (+1 or -1).
	/// </summary>
	private bool m_AutoRotationFlag = false;
	private GoeITweenSystem m_ITweenSystem = new GoeITweenSystem();
	private BriterenMagicaStage m_MagicaStage = null;
	/// <summary>
	/// Keeps the HP gauge hidden until lead entry finishes or is cancelled. The value is also saved
	/// and restored through Resume and LateRecovery.
	/// </summary>
	private bool m_IsShowHpGauge = false;
	/// <summary>
	/// 0 selects idle motion A; any other value selects B.
	/// </summary>
	private int m_IdleMotionIndex = 0;
	/// <summary>
	/// True only while this doll has set the stage's shared IsSomeoneAttacking flag, so EndProcess
	/// clears only a flag this doll set.
	/// </summary>
	private bool m_IsAttackFlagOwner = false;
	/// <summary>
	/// Captured at the end of SetStatus. Lead entry runs back to this position, and a cancel snaps
	/// straight to it.
	/// </summary>
	private Vector3 m_InitializeLocalPosition = Vector3.zero;
	/// <summary>
	/// Adds each nonempty extra skill name to the base list, so the bundles for the jump, drop,
	/// attack and lead-enter skills are requested as well.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList assetBundleNames) {
		base.getAssetBundleNames(assetBundleNames);
		if (string.IsNullOrEmpty(this.m_JumpStartSkillName) == false) assetBundleNames.Add(this.m_JumpStartSkillName);
		if (string.IsNullOrEmpty(this.m_DropStartSkillNameA) == false) assetBundleNames.Add(this.m_DropStartSkillNameA);
		if (string.IsNullOrEmpty(this.m_DropStartSkillNameB) == false) assetBundleNames.Add(this.m_DropStartSkillNameB);
		if (string.IsNullOrEmpty(this.m_AttackStartSkillNameA) == false) assetBundleNames.Add(this.m_AttackStartSkillNameA);
		if (string.IsNullOrEmpty(this.m_AttackStartSkillNameB) == false) assetBundleNames.Add(this.m_AttackStartSkillNameB);
		if (string.IsNullOrEmpty(this.m_LeadEnterSkillNameA) == false) assetBundleNames.Add(this.m_LeadEnterSkillNameA);
		if (string.IsNullOrEmpty(this.m_LeadEnterSkillNameB) == false) assetBundleNames.Add(this.m_LeadEnterSkillNameB);
	}
	/// <summary>
	/// Skin changers are gathered before the stage hands out a skin index, because SetUpClaraDoll
	/// ignores any index outside that list. Without a BriterenMagicaStage, no skin or idle motion
	/// is applied.
	/// </summary>
	public override void SetStatus(int setLevel, float setHp, float setAtk, float setDef, int partsHp1, int partsHp2, int partsHp3, int reflectValue) {
		base.SetStatus(setLevel, setHp, setAtk, setDef, partsHp1, partsHp2, partsHp3, reflectValue);
		this.m_ClaraDollsSkinChanger.Clear();
		this.GetComponentsInChildren<BriterenSkinChange>(this.m_ClaraDollsSkinChanger);
		GoeStage2 stage_scr = NorvaLixManager.Instance.GetStageScr();
		if(stage_scr != null) {
			this.m_MagicaStage = stage_scr as BriterenMagicaStage;
			if(this.m_MagicaStage != null) {
				int clara_doll_index = this.m_MagicaStage.GetUnusedClaraDollIndex();
				this.SetUpClaraDoll(clara_doll_index);
				this.m_IdleMotionIndex = this.m_MagicaStage.GetIdleMotionIndex();
				this.SetBaseAnimation();
			}
		}
		this.m_ITweenSystem.Initialize(this);
		if(this.myTransform != null) this.m_InitializeLocalPosition = this.myTransform.localPosition;
	}
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
		base.battleChangeMode(oldmode);
		// When the new mode is not running, any attack or entry in progress is torn down at once.
		if(this.IsRunning() == false) this.EndProcess();
	}
	protected override void Update() {
		base.Update();
		if(this.myTransform != null && this.m_AutoRotationFlag == true) {
			this.myTransform.Rotate(Vector3.right * this.m_DropRotationDirection, this.m_DropRotationSpeed * Time.deltaTime, Space.World);
		}
	}
	/// <summary>
	/// The requested direction is ignored; Vector3.right is always passed to the base.
	/// </summary>
	public override void SetDir(Vector3 dir) {
		base.SetDir(Vector3.right);
	}
	/// <summary>
	/// Passing false moves the avatar's colliders to layer 19, and passing true restores the
	/// object's own layer. The attack coroutine turns hits off while it moves around.
	/// </summary>
	public override void SetColliderHit(bool sw) {
		int layer = 0;
		if(sw == true) {
			layer = this.myGameObject.layer;
		} else {
			layer = 19;
		}
		if(this.myAvatar) {
			this.myAvatar.SetColliderLayer(layer);
		}
	}
	public override bool IsSkillInterval() {
		if(this.m_State != GoeClaraDollsEnemyBattleController.States.None) return true;
		return base.IsSkillInterval();
	}
	public override bool IsShowHpGauge() {
		if(this.m_IsShowHpGauge == false) return false;
		return base.IsShowHpGauge();
	}
	/// <summary>
	/// sequenceNo is ignored, so every normal skill sequence starts the attack coroutine.
	/// </summary>
	public override void GoNormalSkillSequence(int sequenceNo) {
		this.ChangeState(States.StartAttack);
	}
	public override string GetLeadEnterSkillName() {
		// Random.Range(0, 100) returns 0 to 99, so values 0 to 49 pick A: an even split.
		if(Random.Range(0, 100) < 50) return this.m_LeadEnterSkillNameA;
		return this.m_LeadEnterSkillNameB;
	}
	public override void GoLeadEnterSkill() {
		this.ChangeState(States.StartLeadEnter);
	}
	/// <summary>
	/// Puts the doll into the same end state as a finished entry: shown, at the initial position,
	/// facing front, with the HP gauge visible.
	/// </summary>
	public override void CancelLeadEnterSkill() {
		base.CancelLeadEnterSkill();
		this.EndProcess();
		this.StopSkillAnimation(true);
		this.SetDisplay(true, false);
		this.myTransform.localPosition = this.m_InitializeLocalPosition;
		if(this.m_MagicaStage != null) {
			this.m_MagicaStage.SetCameraFocusForEndLeadEnter(this);
		}
		this.SetDirMode(NorvaLix.DirMode.Front, true);
		this.m_IsShowHpGauge = true;
	}
	public override void NotifyStartHitStop() {
		base.NotifyStartHitStop();
		// Halts tween movement for the length of the hit stop; NotifyEndHitStop resumes it.
		this.m_ITweenSystem.Pause();
	}
	public override void NotifyEndHitStop() {
		base.NotifyEndHitStop();
		this.m_ITweenSystem.Resume();
	}
	public override void Resume(string key) {
		base.Resume(key);
		// The resume key is suffixed per value. LateRecovery reads the same suffixes back.
		NorvaLixResume.Instance.SetInt(key + "clara_hp_flg", (this.m_IsShowHpGauge == true) ? 1 : 0);
		if(this.m_ClaraDollIndex >= 0) {
			NorvaLixResume.Instance.SetInt(key + "clara_skin_index", this.m_ClaraDollIndex);
		}
	}
	public override void LateRecovery(string key) {
		base.LateRecovery(key);
		this.m_IsShowHpGauge = (NorvaLixResume.Instance.GetInt(key + "clara_hp_flg") == 1) ? true : false;
		this.m_ClaraDollIndex = NorvaLixResume.Instance.GetInt(key + "clara_skin_index");
		// SetUpClaraDoll skips an out-of-range index, so the skin stays unchanged in that case,
		// although m_ClaraDollIndex still takes the read value.
		this.SetUpClaraDoll(this.m_ClaraDollIndex);
	}
	private void SetUpClaraDoll(int index) {
		// Acts only when the index is inside the skin list and the avatar, skill manager and
		// transform all exist. The uniform scale is the skill scale times the skin's modelScale;
		// for example, 1.2 × 0.5 gives 0.6.
		if(0 <= index && index < this.m_ClaraDollsSkinChanger.Count && this.myAvatar != null && this.mySkillManager != null && this.myTransform != null) {
			this.m_ClaraDollsSkinChanger[index].ChangeSkin(this.myAvatar);
			this.m_ClaraDollIndex = index;
			float skill_scale = this.mySkillManager.GetSkillScale();
			float scale = skill_scale * this.m_ClaraDollsSkinChanger[index].modelScale;
			this.myTransform.localScale = new Vector3(scale, scale, scale);
			this.myAvatar.AdjustEdgeSizeNow(true);
		}
	}
	private void StopCoroutines() {
		// Uses the same string names that ChangeState passes to StartCoroutine, because in Unity a
		// coroutine can be stopped by name only if it was started by name.
		this.StopCoroutine("StartAttackByClaraDolls");
		this.StopCoroutine("StartLeadEnterByClaraDolls");
	}
	/// <summary>
	/// Both coroutines are stopped before switching, so at most one sequence runs. None starts
	/// nothing, which lets EndProcess use this call just to stop.
	/// </summary>
	private void ChangeState(GoeClaraDollsEnemyBattleController.States state) {
		this.StopCoroutines();
		this.m_State = state;
		string method_name = string.Empty;
		switch(this.m_State) {
			case GoeClaraDollsEnemyBattleController.States.StartAttack:		method_name = "StartAttackByClaraDolls";	break;
			case GoeClaraDollsEnemyBattleController.States.StartLeadEnter:	method_name = "StartLeadEnterByClaraDolls";	break;
		}
		if(string.IsNullOrEmpty(method_name) == false) {
			this.StartCoroutine(method_name);
		}
	}
	private void EndProcess() {
		this.ChangeState(GoeClaraDollsEnemyBattleController.States.None);
		this.m_AutoRotationFlag = false;
		this.SetEnableModelOffset(false);
		this.m_ITweenSystem.Stop();
		// Hits are restored only while the mode is running.
		if(this.IsRunning() == true) {
			this.SetColliderHit(true);
		}
		this.SetAlphaAnimation(1.0f, 0.0f, false);
		this.SetEnableAvatarModelOffsetX(false);
		if(this.m_MagicaStage != null) {
			// Released here as well when this doll holds it, so an interrupted attack loop cannot
			// leave other dolls waiting forever.
			if(this.m_IsAttackFlagOwner == true) {
				this.m_MagicaStage.IsSomeoneAttacking = false;
			}
		}
		// Ownership is cleared whether or not a stage exists.
		this.m_IsAttackFlagOwner = false;
	}
    /// <summary>
    /// Moves the doll far back in depth and waits for the camera and the stage delay. It then fires
    /// a lead-enter skill, shows the model, waits until landing, and tweens back to the initial
    /// position while the camera refocuses.
    /// </summary>
    private IEnumerator StartLeadEnterByClaraDolls() {
		{
			float wait_time = 0.0f;
			Vector3 start_local_position = this.myTransform.localPosition;
			// A random 0 to 10 is added, so dolls entering together do not share an exact depth.
			start_local_position.z = this.m_StartLeadEnterLocalPositionZ + Random.Range(0.0f, 10.0f);
			this.myTransform.localPosition = start_local_position;
			if(this.m_MagicaStage != null) {
				// The stage call sets the camera and returns how many seconds to wait.
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_MagicaStage.SetCameraFocusForStartLeadEnter(this)));
			}
			if(this.m_MagicaStage != null) {
				wait_time = this.m_MagicaStage.GetWaitTimeForStartLeadEnter();
			}
			// Without a stage, wait_time stays 0.
			yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(wait_time));
			this.GoDirectSkill(this.GetLeadEnterSkillName());
			yield return null;
			this.SetDisplay(true, false);	// HACK:これを最初にすると位置が遠い時にうまく動かない.
			yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_TimeFromEnterToLand));
			this.m_ITweenSystem.Start(this.m_InitializeLocalPosition, this.m_TimeRunForLeadEnter, iTween.EaseType.linear);
			if(this.m_MagicaStage != null) {
				this.m_MagicaStage.SetCameraFocusForEndLeadEnter(this);
			}
			yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_TimeRunForLeadEnter));
			this.SetDirMode(NorvaLix.DirMode.Front, true);
			this.m_IsShowHpGauge = true;
			this.EndProcess();
		}
	}
	/// <summary>
	/// If no target is found at the start, the coroutine goes straight to EndProcess.
	/// </summary>
	private IEnumerator StartAttackByClaraDolls() {
		NorvaLixController2 target = this.GetSearchTargetBattleController();
		if(target != null) {
			if(0.0f < this.m_WaitTimeForAutoCameraToAllCharacter) {
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_WaitTimeForAutoCameraToAllCharacter));
			}
			this.SetColliderHit(false);
			this.SetEnableAvatarModelOffsetX(true);
			// This pose is restored after the attack loop.
			Vector3 start_local_position = this.myTransform.localPosition;
			Quaternion start_local_rotation = this.myTransform.localRotation;
			GoeSkill2 use_skill = this.ExecMainAssetPoolSkill(this.m_JumpStartSkillName);
			if(use_skill != null) {
				// Waits for the jump skill's intervalTime. If the skill did not spawn, there is no
				// wait.
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(use_skill.intervalTime));
			}
			// Alpha goes to 0 over zero time, hiding the doll at once before the teleport.
			this.SetAlphaAnimation(0.0f, 0.0f, false);
			this.SetDirMode(NorvaLix.DirMode.Free, true);
			if(this.m_MagicaStage != null) {
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_MagicaStage.SetCameraFocusForDrop(this)));
			}
			Vector3 drop_position = Vector3.zero;
			if(this.m_MagicaStage != null) {
				drop_position = this.m_MagicaStage.GetDropPosition();
				// A zero vector is treated as no drop position, and the doll stays where it is.
				if(drop_position != Vector3.zero) {
					this.myTransform.position = drop_position;
				}
			}
			// Half the time the spin is positive, starting at a pitch of 0 to 180; otherwise it is
			// negative, starting at 0 to -180. Yaw is always 180.
			float angle = 0.0f;
			if(Random.Range(0, 100) < 50) {
				this.m_DropRotationDirection = 1.0f;
				angle = Random.Range(0.0f, 180.0f);
			} else {
				this.m_DropRotationDirection = -1.0f;
				angle = Random.Range(0.0f, -180.0f);
			}
			Quaternion local_rotation = this.myTransform.localRotation;
			local_rotation.eulerAngles = new Vector3(angle, 180.0f, local_rotation.eulerAngles.z);
			this.myTransform.localRotation = local_rotation;
			// Uniform between the first two array entries, so the array needs at least two
			// elements.
			this.m_DropRotationSpeed = Random.Range(this.m_DropRotationSpeedMinMax[0], this.m_DropRotationSpeedMinMax[1]);
			this.m_AutoRotationFlag = true;
			this.SetEnableModelOffset(true);
			if(this.m_MagicaStage != null) {
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_MagicaStage.GetWaitTimeForDrop()));
			}
			// Falls m_DropDistance over m_DropTime and fades out during the final
			// m_TeleportFadeTime. For example, with DropTime 1.0 and fade 0.3, it waits 0.7 and
			// then fades for 0.3.
			drop_position.y -= this.m_DropDistance;
			this.m_ITweenSystem.Start(drop_position, this.m_DropTime, iTween.EaseType.linear);
			this.SetAlphaAnimation(1.0f, 0.0f, false);
			this.ExecMainAssetPoolSkill((Random.Range(0, 100) < 50) ? this.m_DropStartSkillNameA : this.m_DropStartSkillNameB);
			yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_DropTime - this.m_TeleportFadeTime));
			this.SetAlphaAnimation(0.0f, this.m_TeleportFadeTime, false);
			yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_TeleportFadeTime));
			this.m_AutoRotationFlag = false;
			this.m_ITweenSystem.Stop();
			// Starts from a random pitch. Each pass then composes another rotation onto this
			// value, so directions change from pass to pass.
			Quaternion total = Quaternion.Euler(Random.Range(-180.0f, 180.0f), 0.0f, 0.0f);
			for(int i = 0; i < this.m_AttackCount; i++) {
				if(this.m_MagicaStage != null) {
					// Polls every frame until no other doll holds the flag, then claims it.
					for(; this.m_MagicaStage.IsSomeoneAttacking == true; ) {
						yield return null;
					}
					this.m_MagicaStage.IsSomeoneAttacking = true;
					this.m_IsAttackFlagOwner = true;
				}
				// Each pass adds a flip of 180 ± 90 degrees about X, with yaw 180, on top of the
				// running rotation.
				Quaternion q = Quaternion.Euler(180.0f + Random.Range(-90.0f, 90.0f), 180.0f, 0.0f);
				total = q * total;
				this.myTransform.localRotation = total;
				Vector3 target_point = target.myTransform.localPosition;
				// Places the doll m_AttackDistanceToTarget behind the target along the rotated
				// back axis. The end point is the same distance in front, so one pass covers twice
				// the distance.
				this.myTransform.localPosition = target_point + (total * Vector3.back * this.m_AttackDistanceToTarget);
				this.ExecMainAssetPoolSkill((Random.Range(0, 100) < 50) ? this.m_AttackStartSkillNameA : this.m_AttackStartSkillNameB);
				target_point += total * Vector3.forward * this.m_AttackDistanceToTarget;	// HACK:前方向.
				// Requires a positive m_AttackSpeed. Example: distance 5 and speed 20 give 0.5 s,
				// half 0.25 and fade 0.1. The doll fades in over 0.1, fires the normal skill at
				// 0.25, waits 0.15 more, and then fades out over 0.1.
				float move_time = this.m_AttackDistanceToTarget * 2.0f / this.m_AttackSpeed;
				float move_time_half = move_time * 0.5f;
				float fade_time = move_time * 0.2f;
				this.SetAlphaAnimation(1.0f, fade_time, false);
				this.m_ITweenSystem.Start(target_point, move_time, this.m_AttackMoveEaseType);
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(move_time_half));
				// The normal skill fires at the midpoint, when the doll passes through the target.
				this.ExecParallelAssetPoolSkill(this.GetUseNormalSkillName());
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(move_time_half - fade_time));
				this.SetAlphaAnimation(0.0f, fade_time, false);
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(fade_time));
				if(this.m_MagicaStage != null) {
					// The flag is released after every pass, so dolls take turns pass by pass
					// rather than for a whole attack.
					this.m_MagicaStage.IsSomeoneAttacking = false;
					this.m_IsAttackFlagOwner = false;
					yield return null;	// HACK:スキルのリセットがあるので、フレームが変わるまで待つ必要がある.
				}
				this.m_ITweenSystem.Stop();
				// A target is chosen again for each pass, and the loop ends early when none is
				// found.
				target = this.GetSearchTargetBattleController();
				if(target == null) break;
			}
			// Restores the pose saved before the jump, faces front, stops the skill and returns to
			// the idle animation.
			this.SetEnableModelOffset(false);
			this.myTransform.localPosition = start_local_position;
			this.myTransform.localRotation = start_local_rotation;
			this.SetDirMode(NorvaLix.DirMode.Front, true);
			this.StopSkill();
			this.SetBaseAnimation();
			yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(1.5f));	// HACK:SetLandPosition()でのカメラズレタリを考慮して待ちを入れている.
			if(this.m_MagicaStage != null) {
				yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_MagicaStage.SetCameraFocusForBack(this)));
			}
			// Fades back in over m_TeleportFadeTime before EndProcess runs.
			this.SetAlphaAnimation(1.0f, this.m_TeleportFadeTime, false);
			yield return this.StartCoroutine(this.m_ITweenSystem.WaitForSeconds(this.m_TeleportFadeTime));
		}
		this.EndProcess();
	}
	/// <summary>
	/// Searches around the doll's position using the hit layer mask and the skill scale. When
	/// targets exist, it stores the chosen id in targetId and the enemy target data, then looks up
	/// that controller. Otherwise it returns null.
	/// </summary>
	private NorvaLixController2 GetSearchTargetBattleController() {
		NorvaLixController2 result = null;
		if(this.myTransform != null && this.mySkillManager != null) {
			this.m_SkillTargetSelector.SearchTarget(this.myTransform.position, this.GetHitLayerMask(false, true, false, false), this.mySkillManager.GetSkillScale(), true);
			int target_count = this.m_SkillTargetSelector.GetTargetCount();
			if(0 < target_count) {
				this.targetId = this.m_SkillTargetSelector.ChoiceTarget();
				this.SetEnemyTargetData(this.targetId);
				result = GoeSkillPoolManager.Instance.GetBattleController(this.targetId);
			}
		}
		return result;
	}
	private void SetBaseAnimation() {
		if(this.myAvatar == null) return;
		this.myAvatar.SetBaseAnimation((this.m_IdleMotionIndex == 0) ? this.m_IdleMotionNameA : this.m_IdleMotionNameB);
	}
	/// <summary>
	/// Reads only the avatar's first collider, which must exist. It returns 0 if that collider is
	/// not a CapsuleCollider.
	/// </summary>
	private float GetColliderHeight() {
		float height = 0.0f;
		CapsuleCollider cc = this.myAvatar.myColliders[0] as CapsuleCollider;
		if(cc != null) {
			height = cc.height;
		}
		return height;
	}
	/// <summary>
	/// When enabled, lowers the model offset by half the capsule height; for example, height 2
	/// gives y = -1. When disabled, the offset resets to zero.
	/// </summary>
	private void SetEnableModelOffset(bool enable) {
		if(this.myTransform == null || this.m_ModelOffset == null) return;
		if(enable == false) {
			this.m_ModelOffset.localPosition = Vector3.zero;
		} else {
			float height_offset = this.GetColliderHeight() * 0.5f * -1;
			Vector3 pos = this.m_ModelOffset.localPosition;
			pos.y = height_offset;
			this.m_ModelOffset.localPosition = pos;
		}
	}
	/// <summary>
	/// UpdateOffsetX is called in both cases, so the new value takes effect at once.
	/// </summary>
	private void SetEnableAvatarModelOffsetX(bool enable) {
		if(this.myAvatar != null) {
			if(enable == true) {
				this.myAvatar.modelOffsetX = this.m_AvatarModelOffsetX;
			} else {
				this.myAvatar.modelOffsetX = 0.0f;
			}
			this.myAvatar.UpdateOffsetX();
		}
	}
	private string GetUseNormalSkillName() {
		// SelectNormalSkill sets normalSkillIndex. An index outside normalSkillNames yields an
		// empty name.
		this.SelectNormalSkill();
		if(0 <= this.normalSkillIndex && this.normalSkillIndex < this.normalSkillNames.Length) {
			return this.normalSkillNames[this.normalSkillIndex];
		}
		return string.Empty;
	}
	/// <summary>
	/// Same arguments as ExecMainAssetPoolSkill but sent through the parallel path. Returns the
	/// spawned GoeSkill2, or null when there is no manager or no object.
	/// </summary>
	private GoeSkill2 ExecParallelAssetPoolSkill(string skillPath) {
		GoeSkill2 skill = null;
		if(this.mySkillManager != null) {
			GameObject skill_object = this.mySkillManager.ExecParallelAssetPoolSkill(
				this.GetTopOwnerID(), this.GetID(), skillPath, this.GetAtkPower(),
				this.GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);
			if(skill_object != null) {
				skill = skill_object.GetComponent<GoeSkill2>();
			}
		}
		return skill;
	}
	private GoeSkill2 ExecMainAssetPoolSkill(string skillPath) {
		GoeSkill2 skill = null;
		if(this.mySkillManager != null) {
			GameObject skill_object = this.mySkillManager.ExecMainAssetPoolSkill(
				this.GetTopOwnerID(), this.GetID(), skillPath, this.GetAtkPower(),
				this.GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);
			if(skill_object != null) {
				skill = skill_object.GetComponent<GoeSkill2>();
			}
		}
		return skill;
	}
	/// <summary>
	/// These three methods forward tween step values and completion to m_ITweenSystem.
	/// </summary>
	private void OnUpdatePositionByITweenSystem(float value) {
		this.m_ITweenSystem.UpdatePosition(value);
	}
	private void OnUpdateHeightByITweenSystem(float value) {
		this.m_ITweenSystem.UpdateHeight(value);
	}
	private void OnCompletePositionByITweenSystem() {
		this.m_ITweenSystem.CompletePosition();
	}
	public void DebugMagicaStageNotifyStartEnemy2ndSkill() {
		if(this.m_MagicaStage != null) {
			this.m_MagicaStage.NotifyStartEnemy2ndSkill();
		}
	}
}
