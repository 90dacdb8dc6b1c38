/*
 * Shared battle helper for one NorvaLixController2, which is set by Init. It runs one registered
 * coroutine per mode ID: ChangeMode stops every running mode coroutine before starting the one
 * registered for the new ID on the controller, and StartAttack and EndAttack go through it.
 * StartMove and EndMove bracket a scripted move, and while the flags set by StartMove hold, Update
 * keeps gravity off and applies the X offset and item pickup each frame. SetHookTarget picks a
 * target, and LateUpdate keeps following and turning toward it until it vanishes. WaitTime and
 * WaitHitStop let mode coroutines stall while Pause is in effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/**
 * @file	NorvaLixCommon.cs
 *
 * @brief	キャラクタバトルに関する共通処理.
 */
public class NorvaLixCommon
{
	/**
	 * @enum	攻撃種別
	 */
	public enum AttackType
	{
		None,			//!< なし.
		TapSkill,		//!< オリジナルスキル.
		NormalSkill,	//!< 特定スキル.
	};
	
	/**
	 * @enum	フック回転モード
	 */
	public enum HookRotationMode
	{
		None,		//!< なし.
		Ortho,  	//!< 正射影.
		Pers,	  	//!< 遠近.
	};

	/**
	 * @brief	modeIDに対応した非同期処理コルーチン
	 */
	public delegate IEnumerator coroutineFunc();

	/**
	 * @brief	modeIDに対応した値保持クラス.
	 */
	private class ModeInfo
	{
		/// <summary>
		/// Several entries may share an ID; ChangeMode starts only the first match.
		/// </summary>
		public int modeId;					//!< モードID.
		public coroutineFunc coroutineIE;	//!< コルーチンを生成するメソッド.
		public Coroutine runCoroutine;		//!< 実行中のコルーチン.
	}

	//!< 保持クラスのリスト.
	private List<ModeInfo> modeInfos = new List<ModeInfo>();

	//!< 初期化に必要なバトルコントローラー.
	private NorvaLixController2 parentBattleController;

	//!< 現在のモード.
	private int nowMode;

	//!< 現在の攻撃タイプ.
	public AttackType attackType { get; set; }
	public int attackSkillIndex { get; set; }
	public int attackSkillLv { get; set; }

	//!< ヒットストップ中フラグ.
	private bool isHitStop;

	//!< 現在のX軸オフセット.
	private float nowOffsetX;

	//!< 前回の位置.
	private Vector3 oldPos;
	
	//!< 重力計算を切っているフラグ.
	private bool gravityOffFlag;

	//!< 当たり判定を切っているフラグ.
	private bool collisionOffFlag;

	//!< X軸オフセット有効フラグ.
	private bool offsetXFlag;

	// !< アイテム取得の有無.
	private bool itemHitFlag;
	/// <summary>
	/// Radius passed to the player's line item check in Update.
	/// </summary>
	float itemHitRadius = 2.0f;

	//!< フック対象ID.
	private int hookTargetId;

	//!< フック対象.
	private Transform hookTarget;

	//!< フック対象を追跡するか.
	private bool hookTrace;

	//!< フック対象の座標.
	private Vector3 hookTargetPosition;

	//!< フック対象への回転モード.
	private HookRotationMode hookRotationMode;

	//!< Void乳データ.
	private BriterenMagicaPlayerBodyData magicaPlayrBodyData;
	
	/*!
	 * @brief	初期設定.
	 * 
	 * @param	bc					バトルコントローラー
	 * 
	 * 必ずbattleに配置したオブジェクトで呼びだされる.
	 */
	public void Init(NorvaLixController2 bc)
	{
		// Until this is called, the methods below skip their controller work. ExecSkill returns
		// null in that case.
		parentBattleController = bc;
	}
	
	/*!
	 * @brief	更新処理.
	 * 
	 * gravityFlagがセットされていた場合は移動が終わるまで
	 * オブジェクトの重力計算を切る.
	 */
	public void Update()
	{
		if (parentBattleController == null)
		{
			return;
		}

		// While a move holds gravity off, gravity is turned off again if it has been re-enabled.
		// Velocities are cleared only at that moment, and only for non-kinematic bodies.
		if (gravityOffFlag == true)
		{
			Rigidbody rigidbody = parentBattleController.myRigidbody;
			if (rigidbody.useGravity == true)
			{
				rigidbody.useGravity = false;
				
				// 物理演算が無効化されていないか確認してから初期化.
				if (rigidbody.isKinematic == false)
				{
					rigidbody.velocity = Vector3.zero;
					rigidbody.angularVelocity = Vector3.zero;
				}
			}
		}

		if (offsetXFlag == true)
		{
			// The offset is divided by the z scale, floored at 0.01, and capped at 30. For
			// example, offset 3 at scale 1.5 gives 2, and offset 40 at scale 1 gives 30.
			parentBattleController.myAvatar.modelOffsetX = Mathf.Min(nowOffsetX / Mathf.Max(parentBattleController.myTransform.localScale.z, 0.01f), 30f);
		}

		if (itemHitFlag == true)
		{
			// アイテム取得を開放している場合 = プレイヤー
			BriterenPlayerBattleController2 playerController = this.parentBattleController as BriterenPlayerBattleController2;

			// Item pickup runs only for player controllers. oldPos, first captured by StartMove,
			// is passed by ref.
			if (playerController)
			{
				playerController.updateItemHit(BriterenPlayerBattleController2.ItemCheckMode.Line, itemHitRadius, ref oldPos);
			}
		}
	}

	/*!
	 * @brief	更新処理.
	 */
	public void LateUpdate()
	{
		UpdateTargetTrace();
	}
	
	/*!
	 * @brief	データをリセットする.
	 */
	public void ResetData()
	{
		// Local state is cleared even without a controller. The hit-stop notification and avatar
		// offset reset need one.
		ResetHookTarget();

		attackType = AttackType.None;
		attackSkillIndex = 0;
		attackSkillLv = 0;
		nowOffsetX = 0f;
		collisionOffFlag = false;
		gravityOffFlag = false;
		isHitStop = false;
		oldPos = Vector3.zero;
		if (parentBattleController)
		{
			parentBattleController.NotifyEndHitStop();
			parentBattleController.myAvatar.modelOffsetX = 0f;
			parentBattleController.myAvatar.UpdateOffsetX();
		}
	}
	
	/*!
	 * @brief	スキルで一時停止.
	 */
	public void Pause()
	{
		isHitStop = true;
	}
	
	/*!
	 * @brief	一時停止解除.
	 */
	public void Resume()
	{
		isHitStop = false;
	}
	
	/*!
	 * @brief	指定した時間分待つ.
	 * 
	 * @param	time				待つ時間(秒単位)
	 */
	public IEnumerator WaitTime(float time)
	{
		// The timer is checked at the end of each frame, and no time is counted while isHitStop is
		// set. So a 0.5 s wait that overlaps a 0.2 s hit stop lasts about 0.7 s.
		while (time > 0.0f)
		{
			yield return new WaitForEndOfFrame();
			
			if (isHitStop == false)
			{
				time -= Time.deltaTime;
			}
		}
	}
	
	/*!
	 * @brief	ヒットストップ状態を待つ.
	 */
	public IEnumerator WaitHitStop()
	{
		while (isHitStop == true)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	/*!
	 * @brief	modeIDの登録.
	 * 
	 * @param	modeId				モードID
	 * @param	coroutine			モードIDに対応した処理メソッド
	 * 
	 * modeIDに対応したコルーチンをリストに登録する.
	 * モード変更の際に、呼びだされる.
	 */
	public void AddMode(int modeId, coroutineFunc coroutineIE)
	{
		// No duplicate check is made; a later entry with the same ID is never started.
		ModeInfo modeInfo = new ModeInfo();
		modeInfo.modeId = modeId;
		modeInfo.coroutineIE = coroutineIE;
		modeInfo.runCoroutine = null;
		modeInfos.Add(modeInfo);
	}
	
	/*!
	 * @brief	モードの変更.
	 * 
	 * @param	modeId				設定したいmodeID
	 * 
	 * modeを変更する.
	 */
	public void ChangeMode(int modeId)
	{
		// nowMode is updated even when there is no controller or no entry for the ID, so IsAttack
		// still reflects the request.
		nowMode = modeId;
		// Stopping every tracked coroutine first keeps at most one mode coroutine running.
		StopModeCoroutine();
		
		if (parentBattleController)
		{
			int mode = -1;
			for (int i=0; i<modeInfos.Count; ++i)
			{
				if (modeInfos[i].modeId == nowMode)
				{
					mode = i;
					break;
				}
			}
			if (mode >= 0)
			{
				ModeInfo modeInfo = modeInfos[mode];
				if (modeInfo.coroutineIE != null)
				{
					// The coroutine runs on the controller, and its handle is kept so that
					// StopModeCoroutine can end it.
					modeInfo.runCoroutine = parentBattleController.StartCoroutine(modeInfo.coroutineIE());
				}
			}
		}
	}
	
	/*!
	 * @brief	攻撃開始.
	 *
	 * @param	startModeId			登録されたスタートモードID
	 * @param	atype				攻撃タイプ
	 *
	 * 攻撃開始するために必要な処理を呼びだす.
	 */
	public void StartAttack(int startModeId, AttackType atype, int skillIndex, int skillLv)
	{
		// The attack fields are set before ChangeMode, so the new mode coroutine sees them from
		// its first step.
		attackType = atype;
		attackSkillIndex = skillIndex;
		attackSkillLv = skillLv;
		SetupMagicaBodyData();

		ChangeMode(startModeId);
	}

	/*!
	 * @brief	攻撃終了.
	 *
	 * @param	startModeId		登録されたスタートモードID
	 *
	 * 攻撃終了するために必要な処理を呼びだす.
	 */
	public void EndAttack(int startModeId)
	{
		// Leaves attackType and the skill fields as they are; only ResetData or the next
		// StartAttack changes them.
		ChangeMode(startModeId);
	}

	/*!
	 * @brief	攻撃中か.
	 * 
	 * @return	true(攻撃中)
	 * 
	 * noneモード以外なら、trueを返す.
	 */
	public bool IsAttack()
	{
		return nowMode != (int)NorvaLixController2.CommonAttackMode.None;
	}
	
	/*!
	 * @brief	TapSkill攻撃か.
	 * 
	 * @return	true(攻撃中)
	 * 
	 * TapSkill攻撃ならtrueを返す.
	 */
	public bool IsTapSkill()
	{
		return attackType == AttackType.TapSkill;
	}
	
	/*!
	 * @brief	NormalSkill攻撃か.
	 * 
	 * @return	true(攻撃中)
	 * 
	 * NormalSkill攻撃ならtrueを返す.
	 */
	public bool IsNormalSkill()
	{
		return attackType == AttackType.NormalSkill;
	}
	
	/*!
	 * @brief	移動開始.
	 * 
	 * @param	gravity				重力計算を有効にする(デフォルト無効)
	 * @param	collision			当たり判定を有効にする(デフォルト無効)
	 * @param	offsetX				オフセット位置
	 * 
	 * 移動する前に必ず呼びだす.
	 * 重力計算と当たり判定フラグを解除して、移動できるようにする.
	 */
	public void StartMove(bool gravity, bool collision, bool itemHit, float offsetX = 0f)
	{
		if (parentBattleController == null)
		{
			return;
		}

		Rigidbody rigidbody = parentBattleController.myRigidbody;
		// Velocities are zeroed only on non-kinematic bodies.
		rigidbody.useGravity = gravity;
		// 物理演算が無効化されていないか確認してから初期化.
		if (rigidbody.isKinematic == false)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
		gravityOffFlag = (gravity == false);

		parentBattleController.SetColliderHit(collision);
		collisionOffFlag = (collision == false);

		nowOffsetX = offsetX;
		// Only a positive offset enables offset tracking in Update; zero or negative values leave
		// it off.
		offsetXFlag = (offsetX > 0);

		oldPos = parentBattleController.myTransform.position;
		itemHitFlag = itemHit;

		// Stays set until EndMove.
		parentBattleController.disableOutCheck = true;
	}
	
	/*!
	 * @brief	移動終了.
	 * 
	 * @param	gravity				重力計算を有効にする
	 * @param	collition			当たり判定を有効にする
	 * 
	 * 重力計算と当たり判定フラグを解除する.
	 */
	public void EndMove(bool gravity, bool collision)
	{
		if (parentBattleController == null)
		{
			return;
		}
		
		parentBattleController.myRigidbody.useGravity = gravity;
		// Clears every flag StartMove set, so Update stops forcing gravity, applying the offset
		// and checking items.
		gravityOffFlag = false;

		parentBattleController.SetColliderHit(collision);
		collisionOffFlag = false;

		nowOffsetX = 0f;
		offsetXFlag = false;
		parentBattleController.myAvatar.modelOffsetX = 0f;
		parentBattleController.myAvatar.UpdateOffsetX();

		// X座標を0に戻す.
		Vector3 pos = parentBattleController.myTransform.position;
		// Every move ends with the character snapped back to x = 0.
		pos.x = 0f;
		parentBattleController.myTransform.position = pos;

		itemHitFlag = false;

		parentBattleController.disableOutCheck = false;
	}

	/// フック対象情報を設定
	public bool SetHookTarget(
			Vector3 searchPos,
			int searchID,
			bool weakPoint,
			bool trace,
			HookRotationMode traceRotationMode
			)
	{
		// プレイヤーキャラをサーチ
		BriterenPlayerBattleController2 player = this.parentBattleController as BriterenPlayerBattleController2;
		// Body data is fetched before searching, because the player search takes it as an
		// argument.
		SetupMagicaBodyData();

		bool result = false;

		// プレイヤーキャラでサーチ
		if (player)
		{
			result = player.setHookTarget(
					weakPoint,
					searchID,
					searchPos,
					magicaPlayrBodyData,
					out hookTargetId,
					out hookTarget,
					out hookTargetPosition
					);
		}
		// 敵キャラでサーチ
		else
		{
			// Non-player owners look the target up in the pool by ID and hook onto its avatar's
			// target transform.
			NorvaLixController2 target = GoeSkillPoolManager.Instance.GetBattleController(searchID);
			if (target != null)
			{
				Transform targetTransform = target.myAvatar.GetTargetTransform();

				// 頭の座標を取得
				if (targetTransform)
				{
					hookTargetId = searchID;
					hookTarget = targetTransform;
					hookTargetPosition = targetTransform.position;
					result = true;
				}
			}
		}

		// On failure, trace and rotation are cleared so LateUpdate does nothing. On success they
		// are taken from the arguments.
		if (!result)
		{
			hookTargetId = 0;
			hookTarget = null;
			hookTrace = false;
			hookRotationMode = HookRotationMode.None;
		}
		else
		{
			hookTrace = trace;
			hookRotationMode = traceRotationMode;
		}

		return result;
	}

	/// フック対象情報をリセット
	public void ResetHookTarget()
	{
		hookTargetId = 0;
		hookTarget = null;
		hookTrace = false;
		hookTargetPosition = Vector3.zero;
		hookRotationMode = HookRotationMode.None;
	}

	/// フック対象処理中かどうかを取得
	public bool IsHookTarget()
	{
		// ID 0 means no target, so a target with ID 0 cannot be hooked.
		return (hookTargetId != 0);
	}

	/// フック対象IDを取得
	public int GetHookTarget()
	{
		return hookTargetId;
	}

	/// フック対象の座標を取得
	public Vector3 GetHookTargetPosition()
	{
		return hookTargetPosition;
	}

	/// Void乳データ取得
	public BriterenMagicaPlayerBodyData GetMagicaPlayerBodyData()
	{
		SetupMagicaBodyData();
		return magicaPlayrBodyData;
	}

	/*!
	 * @brief	スキル情報を生成(主にスキルプールのものを使用).
	 */
	public GoeSkill2 ExecSkill(bool main, string skillName)
	{
		if (parentBattleController == null)
		{
			return null;
		}

		GameObject skillObject = null;
		if (main == true)
		{
			// Main and parallel pools take the same arguments, drawn from the controller's current
			// attack stats.
			skillObject = parentBattleController.mySkillManager.ExecMainAssetPoolSkill(
					parentBattleController.GetTopOwnerID(),
					parentBattleController.GetID(),
					skillName,
					parentBattleController.GetAtkPower(),
					parentBattleController.GetAtkAttribute(),
					parentBattleController.GetAtkCriticalPower(),
					parentBattleController.GetAtkHitRitu()
						);
		}
		else
		{
			skillObject = parentBattleController.mySkillManager.ExecParallelAssetPoolSkill(
					parentBattleController.GetTopOwnerID(),
					parentBattleController.GetID(),
					skillName,
					parentBattleController.GetAtkPower(),
					parentBattleController.GetAtkAttribute(),
					parentBattleController.GetAtkCriticalPower(),
					parentBattleController.GetAtkHitRitu()
						);
		}

		if (skillObject)
		{
			return skillObject.GetComponent<GoeSkill2>();
		}

		return null;
	}

	/*!
	 * @brief	スキル情報を生成した時の待機時間を取得.
	 */
	public float ExecSkillReturnIntervalTime(bool main, string skillName)
	{
		GoeSkill2 skill = ExecSkill(main, skillName);
		if (skill != null)
		{
			return skill.GetIntervalTime();
		}

		// -1 tells the caller that no skill was created.
		return -1f;
	}

	/*!
	 * @brief	ターゲット対象を追いかけるようにトレーサー設定.
	 */
	public void TraceHookTarget(GoeSkill2 skill, bool hookTrace, bool rotationFix, float offsetX = 0f)
	{
		if (skill != null && IsHookTarget())
		{		
			// The skill is placed at the stored hook position, then follows the target only when
			// tracing is asked for and the transform still exists.
			skill.myTransform.position = GetHookTargetPosition();

			if (hookTrace && hookTarget)
			{
				GoeObjectTracer2 tracer = skill.GetComponent<GoeObjectTracer2>();
				if (tracer == null)
				{
					// The tracer component is added on first use and reused after that.
					tracer = skill.myGameObject.AddComponent<GoeObjectTracer2>();
				}

				if (tracer)
				{
					// Offset tracing is enabled only for a non-zero offsetX.
					tracer.SetTraceTarget(hookTarget, null, true, (offsetX != 0), offsetX, rotationFix);
				}
			}
		}
	}

	/*!
	 * @brief	モードのコルーチンを停止する.
	 * 
	 * 登録された全てのモードのコルーチンを停止する.
	 */
	void StopModeCoroutine()
	{
		if (parentBattleController == null)
		{
			return;
		}
		
		for (int i=0; i<modeInfos.Count; ++i)
		{
			// Handles are cleared after stopping, so a later ChangeMode never stops the same
			// coroutine twice.
			if (modeInfos[i].runCoroutine != null)
			{
				parentBattleController.StopCoroutine(modeInfos[i].runCoroutine);
				modeInfos[i].runCoroutine = null;
			}
		}
	}

	// magicaPlayerBodyData のキャッシュ
	bool magicaPlayerBodyDataFlag;

	/// @brief	Void乳データのセットアップ.
	void SetupMagicaBodyData()
	{
		// The flag is set before the lookup, so a missing component is not searched for again.
		if (magicaPlayerBodyDataFlag == false && parentBattleController && magicaPlayrBodyData == null)
		{
			magicaPlayerBodyDataFlag = true;
			magicaPlayrBodyData = parentBattleController.myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
		}
	}

	/// @brief	ターゲット追跡対象の情報を更新
	void UpdateTargetTrace()
	{
		if (parentBattleController == null)
		{
			return;
		}

		// ターゲット追跡対象情報を更新
		if (hookTargetId != 0 && hookTarget != null)
		{
			// ターゲット情報
			NorvaLixController2 targetController = GoeSkillPoolManager.Instance.GetBattleController(hookTargetId);
			// A target that is missing or no longer running drops the ID and transform. The
			// rotation mode and last position stay, so turning continues toward that point.
			if (targetController == null)
			{
				// ターゲットが見つからない
				hookTargetId = 0;
				hookTarget = null;
			}
			else
			{
				if (!targetController.IsRunning())
				{
					// ターゲットが死亡・消滅
					hookTargetId = 0;
					hookTarget = null;
				}
				else
				{
					if (hookTarget != null && hookTrace)
					{
						// Without trace, the position stays the snapshot taken in SetHookTarget.
						hookTargetPosition = hookTarget.position;
					}
				}
			}
		}

		// ターゲットに向きを変える
		if (hookRotationMode != HookRotationMode.None)
		{
			Vector3 targetVec = Vector3.zero;

			// 正射影なら横向きにしない
			bool success = false;
			if (hookRotationMode == HookRotationMode.Ortho)
			{
				targetVec = hookTargetPosition - parentBattleController.myTransform.position;
				// Zeroing x keeps the turn in the y-z plane, so the character never turns
				// sideways.
				targetVec.x = 0;
				success = true;
			}
			// 遠近なら、ターゲット方向へ向く
			else if (hookRotationMode == HookRotationMode.Pers)
			{
				Vector3 myPos = parentBattleController.myTransform.position;
				targetVec = hookTargetPosition - myPos;
				success = true;
			}

			if (success)
			{
				// Near-zero vectors are skipped so that LookRotation gets a usable direction.
				if (targetVec.magnitude > 0.01f)
				{
					Quaternion startQ = parentBattleController.myTransform.rotation;
					Quaternion endQ = Quaternion.LookRotation(targetVec.normalized, Vector3.up);
					// The blend factor is deltaTime × 50, clamped to 1. At 60 fps that covers
					// about 0.83 of the remaining angle per frame, and at 50 fps or slower it
					// snaps fully.
					parentBattleController.myTransform.rotation = Quaternion.Slerp(startQ, endQ, Mathf.Clamp01(Time.deltaTime * 50));
					parentBattleController.myAvatar.UpdateOffsetX();
				}
			}
		}
	}
}
