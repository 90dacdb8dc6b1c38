/*
 * Every Exec overload ends in execSkill: the pool variants look the asset up at once and return
 * the new object, while the others start loadAndExec, which waits for the asset to load before the
 * skill starts. execSkill takes a copy from BriterenObjectPoolManager (or instantiates one),
 * scales it, makes it the main skill (ending the previous one) or adds it to the parallel list,
 * passes on the parameters and starts it. Skills report back through NotifySkillEnd. Update ends
 * the hit stop when its time passes and drives the interpolated move. The hit stop and the time
 * stop are separate flags that share the avatar's animation speed, so each restores that speed
 * only when the other is off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スキル制御. Sits on every object that runs skills (characters, avatars, bullets, screens).
/// It makes skills from their assets (pooled objects holding a GoeSkill2), runs one main skill at
/// a time (the character's own action) beside any number of parallel ones, and owns the hit stop,
/// the skill time stop and the interpolated moves that skills ask for. It is registered with
/// GoeSkillPoolManager under its object's instance ID.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillManager2")]
public class BriterenSkillManager2 : MonoBehaviour
{
	/// <summary>
	/// Filled in Awake from this object's own components; the avatar, rigidbody and battle
	/// controller are null when the object lacks them, and each use in this class checks for that.
	/// </summary>
	[HideInInspector] public GameObject myGameObject;
	[HideInInspector] public Transform myTransform;
	[HideInInspector] public Rigidbody myRigidbody;
	[HideInInspector] public BriterenAvatar myAvatar;
	[HideInInspector] public NorvaLixController2 myBattleController;

	/// <summary>
	/// Zero means unset, and GetTopOwnerID then answers with this object's own ID.
	/// </summary>
	private int topOwnerID = 0;
	/// <summary>
	/// Multiplies the local scale of each skill object made by execSkill; ResetData sets it back to
	/// 1.
	/// </summary>
	private float skillScale = 1f;
	/// <summary>
	/// Can still point at a skill that has stopped running, so readers go through GetRunningSkill,
	/// which filters that out.
	/// </summary>
	private GoeSkill2 runningSkill = null;
	/// <summary>
	/// Entries leave only through NotifySkillEnd; GetSkills skips null or stopped ones.
	/// </summary>
	private List<GoeSkill2> parallelSkills = new List<GoeSkill2>();

	/// <summary>
	/// hitStopEndTime is in Time.time seconds; homuraHitStopFlag is set apart from the hit stop,
	/// and IsHitStop is true while either is on.
	/// </summary>
	private bool hitStopFlag = false;
	private float hitStopEndTime = 0f;
	private bool homuraHitStopFlag = false;

	// 補間移動.
	private bool movingFlag = false;
	/// <summary>
	/// Start, end, length and elapsed time of the move set by SetMovingAnimation; the two collider
	/// flags decide whether StopMovingAnimation turns hits back on.
	/// </summary>
	private Vector3 moveStartPos;
	private Vector3 moveEndPos;
	private float moveTime;
	private float moveNowTime;
	private float moveCurveSpeed;
	private bool moveDisableCollider;
	private bool moveRevivalCollider;

	void Awake()
	{
		myGameObject = gameObject;
		myTransform = transform;
		myRigidbody = GetComponent<Rigidbody>();
		myAvatar = GetComponent<BriterenAvatar>();
		myBattleController = GetComponent<NorvaLixController2>();
		// Registration in id2sm happens here in Awake, so the pool manager must already exist when
		// this object wakes to be listed under its ID.
		if (GoeSkillPoolManager.Instance) {
			GoeSkillPoolManager.Instance.id2sm[GetID()] = this;
		}
	}

	void OnDestroy()
	{
		if (GoeSkillPoolManager.Instance) {
			GoeSkillPoolManager.Instance.id2sm.Remove(GetID());
		}
		// Ends the main skill and only those parallel skills marked ownerDestroyAtTheEnd; other
		// parallel skills go on running.
		ForceEndSkill();
	}

	void Update()
	{
		if (hitStopFlag && Time.time >= hitStopEndTime) {
			EndHitStop();
		}
		// The move pauses during a hit stop or time stop, and because moveNowTime grows only
		// inside updateMoving, it later resumes from where it paused.
		if (movingFlag && !IsHitStop()) {
			updateMoving();
		}
	}

	//------------------------------------------------------------------
	// 基本情報.
	//------------------------------------------------------------------
	public int GetID()
	{
		return gameObject.GetInstanceID();
	}

	public void SetTopOwnerID(int id)
	{
		topOwnerID = id;
	}

	// 大元の実行者. 設定が無ければ自分.
	public int GetTopOwnerID()
	{
		// A skill object given an owner through SetTopOwnerID reports that owner's ID; otherwise
		// it reports its own.
		return topOwnerID != 0 ? topOwnerID : GetID();
	}

	public GameObject GetGameObject() { return myGameObject; }
	public Transform GetTransform() { return myTransform; }
	public Rigidbody GetRigidbody() { return myRigidbody; }
	public BriterenAvatar GetAvatar() { return myAvatar; }
	public NorvaLixController2 GetBattleController() { return myBattleController; }

	public NorvaLixController2 GetTopBattleController()
	{
		if (GoeSkillPoolManager.Instance) {
			NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(GetTopOwnerID());
			if (bc) return bc;
		}
		return myBattleController;
	}

	public BriterenAvatarWeakPoint GetWeakPoint(Collider col)
	{
		return myAvatar ? myAvatar.GetWeakPoint(col) : null;
	}

	public void ChangeMaterial(Material mat)
	{
		if (myAvatar) myAvatar.ChangeMaterial(mat);
	}

	public void ChangeMaterial(Material mat, int rendererIndex)
	{
		if (myAvatar) myAvatar.ChangeMaterial(mat, rendererIndex);
	}

	public void SetSkillScale(float scale) { skillScale = scale; }
	public float GetSkillScale() { return skillScale; }
	public Vector3 GetSkillScaleVector() { return new Vector3(skillScale, skillScale, skillScale); }
	/// <summary>
	/// Only the z axis is read, so a model scaled unevenly reports its z scale.
	/// </summary>
	public float GetModelScale() { return myTransform.localScale.z; }
	public Vector3 GetModelScaleVector() { return myTransform.localScale; }

	/// <summary>
	/// Clears the state a reused object carries. EndHitStop runs while homuraHitStopFlag is still
	/// set, so if a time stop was on, the avatar's animation speed stays at 0 after this call.
	/// </summary>
	public void ResetData()
	{
		skillScale = 1f;
		topOwnerID = 0;
		EndHitStop();
		homuraHitStopFlag = false;
		movingFlag = false;
	}

	//------------------------------------------------------------------
	// スキル実行.
	//------------------------------------------------------------------
	public GameObject ExecMainSkill(int topid, int ownerid, GameObject prefab, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget)
	{
		return execSkill(true, prefab, myTransform.position, myTransform.rotation, topid, ownerid, atk, attribute, NorvaLix.PartsType.Body, false, 1f, critical, hitRitu, hitTarget, false, null, Vector3.zero);
	}

	public void ExecMainAssetSkill(string assetPath)
	{
		// Defaults used by the short overloads: no attack, no attribute, no critical, hitRitu
		// 10000, hitTarget 0.
		ExecMainAssetSkill(GetTopOwnerID(), GetID(), assetPath, 0f, NorvaLix.AttributeType.None, 0, 10000, 0);
	}

	public void ExecMainAssetSkill(int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget)
	{
		// Position and rotation are read now, at call time, but the skill starts only after its
		// asset has loaded, possibly some frames later; no object is returned.
		StartCoroutine(loadAndExec(true, assetPath, myTransform.position, myTransform.rotation, topid, ownerid, atk, attribute, NorvaLix.PartsType.Body, false, 1f, critical, hitRitu, hitTarget, false));
	}

	public void ExecParallelAssetSkill(string assetPath)
	{
		ExecParallelAssetSkill(GetTopOwnerID(), GetID(), assetPath, 0f, NorvaLix.AttributeType.None, 0, 10000, 0);
	}

	public void ExecParallelAssetSkill(int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget = 0)
	{
		StartCoroutine(loadAndExec(false, assetPath, myTransform.position, myTransform.rotation, topid, ownerid, atk, attribute, NorvaLix.PartsType.Body, false, 1f, critical, hitRitu, hitTarget, false));
	}

	public void ExecParallelAssetSkill(Vector3 pos, Quaternion rot, int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, NorvaLix.PartsType target, bool weak, float weakRitu, int critical, int hitRitu, int hitTarget, bool recovery)
	{
		StartCoroutine(loadAndExec(false, assetPath, pos, rot, topid, ownerid, atk, attribute, target, weak, weakRitu, critical, hitRitu, hitTarget, recovery));
	}

	public GameObject ExecMainAssetPoolSkill(string assetPath)
	{
		return ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), assetPath, 0f, NorvaLix.AttributeType.None, 0, 10000, 0);
	}

	public GameObject ExecMainAssetPoolSkill(int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget = 0, Transform targetNode = null, Vector3 targetPos = default(Vector3))
	{
		// Runs in the same frame; returns null when the path is empty, the patch manager is
		// missing, or no GameObject comes back for the path.
		return execSkill(true, getAsset(assetPath), myTransform.position, myTransform.rotation, topid, ownerid, atk, attribute, NorvaLix.PartsType.Body, false, 1f, critical, hitRitu, hitTarget, false, targetNode, targetPos);
	}

	public GameObject ExecMainAssetPoolSkill(Vector3 pos, Quaternion rot, int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget)
	{
		return execSkill(true, getAsset(assetPath), pos, rot, topid, ownerid, atk, attribute, NorvaLix.PartsType.Body, false, 1f, critical, hitRitu, hitTarget, false, null, Vector3.zero);
	}

	public GameObject ExecMainAssetPoolSkill(Vector3 pos, Quaternion rot, int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, NorvaLix.PartsType target, bool weak, float weakRitu = 1f, int critical = 0, int hitRitu = 10000, int hitTarget = 0, bool recovery = false)
	{
		return execSkill(true, getAsset(assetPath), pos, rot, topid, ownerid, atk, attribute, target, weak, weakRitu, critical, hitRitu, hitTarget, recovery, null, Vector3.zero);
	}

	/// <summary>
	/// 実行者のモデルの大きさに合わせる.
	/// </summary>
	public GameObject ExecMainAssetPoolSkill_ModelScale(int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget, Transform targetNode, Vector3 targetPos)
	{
		GameObject go = ExecMainAssetPoolSkill(topid, ownerid, assetPath, atk, attribute, critical, hitRitu, hitTarget, targetNode, targetPos);
		if (go) {
			// Replaces the scale that execSkill gave: with skillScale 2 and a model scale of (1.5,
			// 1.5, 1.5), the object ends up at (1.5, 1.5, 1.5).
			go.transform.localScale = GetModelScaleVector();
		}
		return go;
	}

	public GameObject ExecParallelAssetPoolSkill(string assetPath)
	{
		return ExecParallelAssetPoolSkill(GetTopOwnerID(), GetID(), assetPath, 0f, NorvaLix.AttributeType.None, 0, 10000, 0);
	}

	public GameObject ExecParallelAssetPoolSkill(int topid, int ownerid, string assetPath)
	{
		return ExecParallelAssetPoolSkill(topid, ownerid, assetPath, 0f, NorvaLix.AttributeType.None, 0, 10000, 0);
	}

	/// <summary>
	/// 実行し、そのスキルの終了時間と行動間隔を返す.
	/// </summary>
	public GameObject ExecParallelAssetPoolSkill(string assetPath, out float skillEndTime, out float skillIntervalTime)
	{
		GameObject go = ExecParallelAssetPoolSkill(assetPath);
		GoeSkill2 skill = go ? go.GetComponent<GoeSkill2>() : null;
		// Both times are 0 when no object was made or it holds no GoeSkill2.
		skillEndTime = skill ? skill.endTime : 0f;
		skillIntervalTime = skill ? skill.intervalTime : 0f;
		return go;
	}

	public GameObject ExecParallelAssetPoolSkill(int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget = 0)
	{
		return execSkill(false, getAsset(assetPath), myTransform.position, myTransform.rotation, topid, ownerid, atk, attribute, NorvaLix.PartsType.Body, false, 1f, critical, hitRitu, hitTarget, false, null, Vector3.zero);
	}

	public GameObject ExecParallelAssetPoolSkill(Vector3 pos, Quaternion rot, int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, int critical, int hitRitu, int hitTarget)
	{
		return execSkill(false, getAsset(assetPath), pos, rot, topid, ownerid, atk, attribute, NorvaLix.PartsType.Body, false, 1f, critical, hitRitu, hitTarget, false, null, Vector3.zero);
	}

	public GameObject ExecParallelAssetPoolSkill(Vector3 pos, Quaternion rot, int topid, int ownerid, string assetPath, float atk, NorvaLix.AttributeType attribute, NorvaLix.PartsType target, bool weak, float weakRitu = 1f, int critical = 0, int hitRitu = 10000, int hitTarget = 0, bool recovery = false)
	{
		return execSkill(false, getAsset(assetPath), pos, rot, topid, ownerid, atk, attribute, target, weak, weakRitu, critical, hitRitu, hitTarget, recovery, null, Vector3.zero);
	}

	private GameObject getAsset(string assetPath)
	{
		if (string.IsNullOrEmpty(assetPath) || BriterenPatchManager.Instance == null) {
			return null;
		}
		return BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, assetPath) as GameObject;
	}

	private IEnumerator loadAndExec(bool main, string assetPath, Vector3 pos, Quaternion rot, int topid, int ownerid, float atk, NorvaLix.AttributeType attribute, NorvaLix.PartsType target, bool weak, float weakRitu, int critical, int hitRitu, int hitTarget, bool recovery)
	{
		// With no path or no patch manager, the coroutine ends without running anything.
		if (string.IsNullOrEmpty(assetPath) || BriterenPatchManager.Instance == null) {
			yield break;
		}
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(myGameObject, assetPath, false));
		execSkill(main, getAsset(assetPath), pos, rot, topid, ownerid, atk, attribute, target, weak, weakRitu, critical, hitRitu, hitTarget, recovery, null, Vector3.zero);
	}

	private GameObject execSkill(bool main, GameObject prefab, Vector3 pos, Quaternion rot, int topid, int ownerid, float atk, NorvaLix.AttributeType attribute, NorvaLix.PartsType target, bool weak, float weakRitu, int critical, int hitRitu, int hitTarget, bool recovery, Transform targetNode, Vector3 targetPos)
	{
		if (prefab == null) {
			return null;
		}
		// A copy given back to the pool earlier is reused, reactivated at pos and rot.
		GameObject go = BriterenObjectPoolManager.Instance
			? BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, prefab, pos, rot)
			: Instantiate(prefab, pos, rot) as GameObject;
		if (go == null) {
			return null;
		}
		GoeSkill2 skill = go.GetComponent<GoeSkill2>();
		// An object without a GoeSkill2 is returned as is: not scaled, not tracked, and not
		// started.
		if (skill == null) {
			return go;
		}
		// Multiplies whatever scale the object has now; for example, a prefab at (2, 2, 2) with
		// skillScale 0.5 ends up at (1, 1, 1).
		go.transform.localScale = go.transform.localScale * skillScale;
		if (main) {
			// Only one main skill at a time: the old one is told to end before the new one takes
			// its place.
			if (runningSkill) {
				runningSkill.EndSkill();
			}
			runningSkill = skill;
		} else {
			parallelSkills.Add(skill);
		}
		// Manager, parameters and targets are all set before StartSkill, so the skill has them
		// from its first step.
		skill.SetSkillManager(this);
		skill.SetSkillParam(topid, ownerid, atk, attribute, target, weak, weakRitu, critical, hitRitu, hitTarget, recovery);
		skill.SetSkillTargetNode(targetNode);
		skill.SetSkillTargetPosition(targetPos);
		if (myBattleController) {
			skill.SetSkillTargetId(myBattleController.GetEnemyTargetID());
		}
		skill.StartSkill();
		return go;
	}

	/// <summary>
	/// GoeSkill2の終了通知.
	/// </summary>
	public void NotifySkillEnd(GoeSkill2 skill)
	{
		// Called by an ending skill; it is removed from whichever slot holds it, and removing one
		// that is missing does nothing.
		if (runningSkill == skill) {
			runningSkill = null;
		}
		parallelSkills.Remove(skill);
	}

	public GoeSkill2 GetRunningSkill()
	{
		return (runningSkill && runningSkill.IsRunning()) ? runningSkill : null;
	}

	// メインスキル実行中.
	public bool CheckSkillRun()
	{
		return GetRunningSkill() != null;
	}

	// メインスキルの行動間隔中.
	public bool IsSkillInterval()
	{
		GoeSkill2 skill = GetRunningSkill();
		return skill != null && skill.IsInterval();
	}

	// 何もしていない.
	public bool IsIdol()
	{
		// True whenever no main skill is in its interval, including while a main skill is running
		// outside it.
		return !IsSkillInterval();
	}

	// 実行しているスキルの一覧(メインを含む).
	public List<GoeSkill2> GetSkills()
	{
		List<GoeSkill2> list = new List<GoeSkill2>();
		if (GetRunningSkill()) list.Add(runningSkill);
		foreach (GoeSkill2 sk in parallelSkills) {
			if (sk && sk.IsRunning()) list.Add(sk);
		}
		return list;
	}

	public void EndSkill()
	{
		GoeSkill2 skill = GetRunningSkill();
		if (skill) {
			skill.EndSkill();
		}
		runningSkill = null;
	}

	// 並列スキルも含めてすべて終わらせる.
	public void ForceEndSkill()
	{
		// Walks a new list made by GetSkills, so parallelSkills can change during the EndSkill
		// calls without disturbing the loop.
		foreach (GoeSkill2 sk in GetSkills()) {
			if (sk.ownerDestroyAtTheEnd || sk == runningSkill) {
				sk.EndSkill();
			}
		}
		runningSkill = null;
	}

	// 復帰時、退場済みキャラのスキルを終わらせる.
	public void DestroySkillEnd()
	{
		ForceEndSkill();
		StopMovingAnimation();
	}

	//------------------------------------------------------------------
	// ヒットストップ.
	//------------------------------------------------------------------
	public void StartHitStop(float time)
	{
		// An active stop is only lengthened, never shortened: with an end time of 5.0, a call at
		// 4.9 with 0.2 keeps 5.0, and one with 0.5 moves it to 5.4; the side effects below happen
		// only on the first start.
		float end = Time.time + time;
		if (hitStopFlag) {
			hitStopEndTime = Mathf.Max(hitStopEndTime, end);
			return;
		}
		hitStopFlag = true;
		hitStopEndTime = end;
		if (myAvatar) myAvatar.SetAnimationSpeed(0f);
		// Sleep and WakeUp apply only to non-kinematic bodies; a kinematic one is left as it is.
		if (myRigidbody && !myRigidbody.isKinematic) myRigidbody.Sleep();
		if (myBattleController) myBattleController.NotifyStartHitStop();
	}

	public void EndHitStop()
	{
		if (!hitStopFlag) return;
		hitStopFlag = false;
		// Animation resumes only if no time stop is on; otherwise it waits for EndHomuraTimeStop.
		if (myAvatar && !homuraHitStopFlag) myAvatar.SetAnimationSpeed(1f);
		if (myRigidbody && !myRigidbody.isKinematic) myRigidbody.WakeUp();
		if (myBattleController) myBattleController.NotifyEndHitStop();
	}

	public bool IsHitStop()
	{
		return hitStopFlag || homuraHitStopFlag;
	}

	// 時間停止(全体)の開始.
	public void StartHomuraTimeStop()
	{
		if (homuraHitStopFlag) return;
		// Unlike the hit stop, this touches neither the rigidbody nor the battle controller; it
		// only sets the flag and the animation speed.
		homuraHitStopFlag = true;
		if (myAvatar) myAvatar.SetAnimationSpeed(0f);
	}

	// 時間停止の解除(この実行者だけ動けるようにする時にも呼ばれる).
	public void EndHomuraTimeStop()
	{
		if (!homuraHitStopFlag) return;
		homuraHitStopFlag = false;
		if (myAvatar && !hitStopFlag) myAvatar.SetAnimationSpeed(1f);
	}

	public bool IsHomuraHitStop()
	{
		return homuraHitStopFlag;
	}

	//------------------------------------------------------------------
	// 補間移動.
	//------------------------------------------------------------------
	/// <summary>
	/// 実行者をmovePos(relativeなら今の位置からの差分)へhokanTime秒で動かす.
	/// </summary>
	public void SetMovingAnimation(Vector3 movePos, bool relative, float hokanTime, float curveSpeed, bool disableCollider, int option, bool revivalCollider, bool escapeCollider = false)
	{
		moveStartPos = myTransform.position;
		moveEndPos = relative ? moveStartPos + movePos : movePos;
		// The floor keeps the division in updateMoving finite: a hokanTime of 0 makes t reach 1 on
		// the next update, so the object jumps to the end point.
		moveTime = Mathf.Max(hokanTime, 0.0001f);
		moveNowTime = 0f;
		moveCurveSpeed = curveSpeed;
		moveDisableCollider = disableCollider;
		moveRevivalCollider = revivalCollider;
		movingFlag = true;
		// The collider stays off until StopMovingAnimation, and comes back then only when
		// revivalCollider was set.
		if (disableCollider && myBattleController) {
			myBattleController.SetColliderHit(false);
		}
	}

	private void updateMoving()
	{
		moveNowTime += Time.deltaTime;
		// With curveSpeed 2 and t 0.5, rate = 1 - 0.5² = 0.75; a curveSpeed below 1 counts as 1,
		// which gives a linear move.
		float t = Mathf.Clamp01(moveNowTime / moveTime);
		// curveSpeedが大きいほど始めが速い.
		float rate = 1f - Mathf.Pow(1f - t, Mathf.Max(moveCurveSpeed, 1f));
		myTransform.position = Vector3.Lerp(moveStartPos, moveEndPos, rate);
		if (t >= 1f) {
			// The final frame places the object exactly at moveEndPos, since rate is 1 when t is
			// 1.
			StopMovingAnimation();
		}
	}

	public void StopMovingAnimation()
	{
		if (!movingFlag) return;
		StopMovingAnimationFlagOnly();
		// Hits are restored only when this move had turned them off and was asked to bring them
		// back.
		if (moveDisableCollider && moveRevivalCollider && myBattleController) {
			myBattleController.SetColliderHit(true);
		}
	}

	// 位置や当たり判定はそのままで移動だけやめる.
	public void StopMovingAnimationFlagOnly()
	{
		// Unlike StopMovingAnimation, this leaves the collider as the move left it, even when the
		// move turned hits off.
		movingFlag = false;
	}
}
