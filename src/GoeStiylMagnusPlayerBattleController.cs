/*
 * Runs every tap or normal skill call through one state coroutine that chooses between a summon
 * attack and the base skill by distance to the target. Both calls set `m_IsTapAttack` and
 * `m_UseSkillIndex`, then enter `StartAttack`, which starts `StartAttackByStiylMagnus`. Within
 * `m_InnocentiusAttackDistance`, that coroutine plays the summon skill. It then spawns a pooled
 * bullet object at a facing-mirrored offset and configures it from this controller's stats.
 * Otherwise it calls the base skill with the stored index. While the state is not `None`,
 * `IsSkillInterval` reports busy. A mode change outside battle ends the process early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// --------------------------------------------------
// ステイル＝マグヌス
// --------------------------------------------------
public class GoeStiylMagnusPlayerBattleController : BriterenPlayerBattleController2 {
	// --------------------------------------------------
	// enum

	// 状態
	private enum States {
		/// <summary>
		/// Idle. `ChangeState` starts no coroutine for this state.
		/// </summary>
		None,
		/// <summary>
		/// The attack coroutine is running.
		/// </summary>
		StartAttack,
	}


	// --------------------------------------------------
	// パラメータ

	[Header("GoeStiylMagnusPlayerBattleController")]
	// リボーントリガータップスキル名
	[SerializeField]
	private string m_InnocentiusSummonTapSkillName = String.Empty;
	// リボーントリガー通常スキル名
	[SerializeField]
	private string m_InnocentiusSummonNormalSkillName = String.Empty;
	// アセットバンドル名
	[SerializeField]
	private string m_InnocentiusAssetName = String.Empty;
	// リボーントリガーを呼び出す座標(Offset)
	[SerializeField]
	private Vector3 m_InnocentiusSummonOffsetPosition = Vector3.zero;
	// リボーントリガー回転開始待ち時間
	[SerializeField]
	private float m_InnocentiusRotationDelayTime;
	// リボーントリガー回転時間
	[SerializeField]
	private float m_InnocentiusRotationTime;
	// リボーントリガーが発射されるターゲットとの距離
	[SerializeField]
	private float m_InnocentiusAttackDistance;
	// スキル開始からリボーントリガーを出現させるまで待つ時間
	[SerializeField]
	private float m_DelayTimeInnocentiusSummon;
	// リボーントリガーを出現させてから通常スキル分待つ時間
	[SerializeField]
	private float m_WaitTimeInnocentiusAttack;
	// リボーントリガー回転のイーズ変更
	[SerializeField]
	private iTween.EaseType m_InnocentiusRotationEaseType = iTween.EaseType.linear;
	// ターゲットの方向を向く
	[SerializeField]
	private bool m_EnabledAttentionToTarget;


	// --------------------------------------------------
	// メンバ変数

	// 状態
	States m_State;
	// リボーントリガーのタップスキルかどうか
	bool m_IsTapAttack;
	// スキルのINDEX
	int m_UseSkillIndex = -1;









	// --------------------------------------------------
	// 内部から呼ばれる処理

	// 必要なアセットバンドル名列挙
	override protected void getAssetBundleNames(ArrayList abnames)
	{
		// 継承元
		base.getAssetBundleNames(abnames);

		// リボーントリガー
		if (!String.IsNullOrEmpty(m_InnocentiusAssetName)) {
			// Each name is added only when set, so an unset summon is never requested as a bundle.
			abnames.Add(m_InnocentiusAssetName);
		}

		if (!String.IsNullOrEmpty(m_InnocentiusSummonTapSkillName)) {
			abnames.Add(m_InnocentiusSummonTapSkillName);
		}

		if (!String.IsNullOrEmpty(m_InnocentiusSummonNormalSkillName)) {
			abnames.Add(m_InnocentiusSummonNormalSkillName);
		}
	}



	// スキル使った時かどうか
	public override bool IsSkillInterval()
	{
		// Reports busy for the whole coroutine, including its waits, so the base does not treat
		// the skill as finished early.
		if (m_State != States.None)
		{
			return true;
		}
		return base.IsSkillInterval();
	}



	// MODE変更
	override protected void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		// 基本処理
		base.battleChangeMode(oldmode);

		// バトル以外の時
		if (!this.IsRunning())
		{
			// スキル始動に失敗してるため終了させる
			this.EndProcess();
		}
	}



	// タップスキル処理
	public override void GoTapSkill(int index)
	{
		// タップスキルはタップスキルにする
		m_IsTapAttack = true;

		// 使用するINDEX
		m_UseSkillIndex = index;

		// 始動処理
		ChangeState(States.StartAttack);

		// `ChangeState` stops any running attack first, so a new call replaces a pending one.
		return;
	}



	// 通常スキル処理
	public override void GoNormalSkill(int index, bool isMain)
	{
		// 通常スキルはタップスキルにしない
		m_IsTapAttack = false;

		// 使用するINDEX
		m_UseSkillIndex = index;

		// 始動処理
		ChangeState(States.StartAttack);

		// The `isMain` argument is not stored. The base fallback later always passes true.
		return;
	}



	// ターゲットとの距離取得
	private float GetDistanceToTarget()
	{
		// ターゲットとの距離
		var dist = float.MaxValue;
		// With no target, the distance stays `float.MaxValue`, so the summon path is never chosen.
		if (GetEnemyTargetID() != 0)
		{
			// キャラクター同士の距離
			Vector3 pos = this.myTransform.position;
			Vector3 epos = GetEnemyTargetPoint();
			dist = Vector3.Distance(pos, epos);

			// 当たり判定の半径を取得
			float myRadius = this.GetTargetRadius();
			// Example: centers 10 apart with radii 1.5 and 0.5 give 8. Overlapping bodies give a
			// negative gap.
			float enemyRadius = this.GetEnemyTargetRadius();

			// キャラクターの当たり判定半径分を差し引いた距離
			dist -= (enemyRadius + myRadius);
		}
		return dist;
	}



	// リボーントリガー攻撃かどうか
	private bool IsInnocentiusAttack()
	{
		// Strict comparison, so a gap exactly equal to the threshold takes the base skill.
		return (GetDistanceToTarget() < m_InnocentiusAttackDistance);
	}



	// リボーントリガー召喚
	private GameObject SummonInnocentius(Vector3 pos, bool isRight, float modelScl)
	{
		// 回転
		Quaternion rot = Quaternion.LookRotation(Vector3.right);


		// リボーントリガーを用意
		var prefab = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, m_InnocentiusAssetName) as GameObject;

		// リボーントリガー作成
		GameObject bulletGameObject = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, prefab, pos, rot);

		// A null result from the pool skips all setup. Otherwise the object is given this
		// controller's stats, target and scale, then turned to y 0 or 180 by `isRight` after the
		// configured delay.
		if (bulletGameObject != null)
		{
			// Bullet取得
			GoeExBulletBattleController bullet = bulletGameObject.GetComponent<GoeExBulletBattleController>();

			// スキル発射者のIDを設定
			bullet.GetSkillManager().SetTopOwnerID(this.GetID());

			// 親を設定
			bullet.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

			// スケールを設定
			var sklScale = mySkillManager.GetSkillScale();
			// `modelScl` receives the skill scale at the call site, so the model grows in step
			// with the skill.
			bullet.myTransform.localScale = new Vector3(modelScl, modelScl, modelScl);
			bullet.GetSkillManager().SetSkillScale(sklScale);

			// スキルのパラメータを設定
			bullet.atkPower = GetAtkPower();
			// Attack, hit power and attribute are copied from this controller, so hits use the
			// owner's current stats.
			bullet.hitRituPower = GetAtkHitPower();
			bullet.SetParentBattleController(this);
			bullet.attributeType = GetAtkAttribute();

			// ターゲットを設定
			bullet.SetEnemyTargetData(GetEnemyTargetID());

			// Edge設定
			bullet.myAvatar.AdjustEdgeSizeNow(true);

			// リボーントリガー回転
			iTween.RotateTo(bulletGameObject, iTween.Hash(
				"y", (isRight ? 0.0f : 180.0f), "time", m_InnocentiusRotationTime, "delay", m_InnocentiusRotationDelayTime, "easetype", m_InnocentiusRotationEaseType));
		}

		// The caller only stores the object and does not use it further.
		return bulletGameObject;
	}



	// 状態変更
	private void ChangeState(States state)
	{
		// 開始してるコルーチンを全て終了させる
		StopCoroutines();

		// 状態を変更
		m_State = state;

		// 状態に応じたコルーチン名
		var coroutineName = String.Empty;
		// Only `StartAttack` maps to a coroutine. `None` leaves the name empty, so nothing new
		// starts.
		switch (m_State)
		{
		case States.StartAttack:
			coroutineName = "StartAttackByStiylMagnus";
			break;
		}

		// コルーチンを開始する
		if (!String.IsNullOrEmpty(coroutineName))
		{
			// Started by name so `StopCoroutines` can stop it by the same name.
			StartCoroutine(coroutineName);
		}

		return;
	}


	// コルーチンを全て中断する
	private void StopCoroutines()
	{
		StopCoroutine("StartAttackByStiylMagnus");
	}


	// 終了する
	private void EndProcess()
	{
		// Also called at the end of the coroutine itself, which returns the state to `None`.
		ChangeState(States.None);

		return;
	}



	// スキル始動
	IEnumerator StartAttackByStiylMagnus()
	{
		// 表示の更新を待つ
		yield return StartCoroutine(WaitForSeconds(0.01f));

		// ターゲットを設定
		if (m_EnabledAttentionToTarget)
		{
			// Facing is fixed only when a target exists.
			if (GetEnemyTargetID() != 0)
			{
				SetEnemyTargetData(GetEnemyTargetID());

				// ターゲットの居場所を左右の向きとして保存
				FixedTargetLeftRightTransform(GetEnemyTargetPoint());
			}
		}

		// リボーントリガー攻撃か
		if (IsInnocentiusAttack())
		{

			// リボーントリガースキルを呼ぶ
			var innocentiusSkillName = (m_IsTapAttack ? m_InnocentiusSummonTapSkillName : m_InnocentiusSummonNormalSkillName);
			// Picks the summon skill by the tap flag. The stored index is not used on this path.
			GoDirectSkill(innocentiusSkillName);

			// タップスキルだったらカメラのアニメをリボーントリガー攻撃に合うように再調整
			if (m_IsTapAttack)
			{
				// Retunes the tap camera for the summon attack.
				this.adjustTapSkillCamera();
			}

			// 右に向いているかどうかを保存
			var isRightDirection = CheckRightDirection();

			// スキルのスケール
			var sklScale = mySkillManager.GetSkillScale();

			// リボーントリガーを出す座標のオフセット
			var offsetPosition = m_InnocentiusSummonOffsetPosition;

			// 左に向いているならオフセットを反転させる
			if (!isRightDirection)
			{
				// Mirrors the offset when facing left. Example: offset (0,1,2) becomes (0,1,-2),
				// and with skill scale 1.5 the spawn point is the position plus (0,1.5,-3).
				offsetPosition.z = -offsetPosition.z;
			}

			// リボーントリガーを出す座標 = 自身の座標 + ((Offset移動値) * スキルのスケール)
			var summonPoint = myTransform.position + offsetPosition * sklScale;

			// スキル始動からリボーントリガーを呼び出す迄待つ
			yield return StartCoroutine(WaitForSeconds(m_DelayTimeInnocentiusSummon));

			// リボーントリガーを呼び出す
			GameObject obj = SummonInnocentius(summonPoint, isRightDirection, sklScale);

			// リボーントリガーを出した後に待つ分
			yield return StartCoroutine(WaitForSeconds(m_WaitTimeInnocentiusAttack));
		}
		else
		{
			// 通常スキル
			if (m_IsTapAttack)
			{
				// Falls back to the base skill with the stored index.
				base.GoTapSkill(m_UseSkillIndex);
			}
			else
			{
				// `isMain` is always true here, whatever the original call passed.
				base.GoNormalSkill(m_UseSkillIndex, true);
			}
		}

		// 終了処理
		EndProcess();

		yield break;
	}



	// ヒットストップ中を除いて指定時間待つ
	private IEnumerator WaitForSeconds(float seconds)
	{
		// Without a skill manager, nothing waits and the time passes at once.
		if (mySkillManager != null)
		{
			while (seconds > 0.0f)
			{
				// Yields before counting, so any positive wait lasts at least one frame.
				yield return null;

				// Frames spent in hitstop are not counted.
				if (!mySkillManager.IsHitStop())
				{
					seconds -= Time.deltaTime;
				}
			}
		}
	}




	// リボーントリガーのパラメータを固定でスキルを始動. 開発用
	public void DebugInnocentiusAttack(int skillLevel)
	{
		// ターゲットとの距離を固定
		m_InnocentiusAttackDistance = int.MaxValue;

		// 呼び出すスキルレベル
		this.skillLevel = skillLevel;

		// スキルを始動
		GoNormalSkill(skillLevel - 1, true);

		// Sets the threshold to `int.MaxValue` so the summon runs whenever a target exists, and
		// uses skill index `skillLevel - 1`. For example, level 1 gives index 0. The threshold
		// stays changed for this instance.
		return;
	}
}
