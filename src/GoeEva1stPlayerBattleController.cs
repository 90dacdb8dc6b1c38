/*
 * Runs one player unit in three attack styles: gatling fire by default, a positron rifle attack
 * when a special weapon is equipped, and a rampage mode entered the first time the unit is found
 * dead at turn end. GoNormalSkill and GoTapSkill check the rampage state first, then the weapon,
 * and start named coroutines, so StopCoroutine with the same name can cancel them. The
 * gatlingAttacking and rifleAttackFlag flags are shared: IsTapSkillInterval and Is2ndAttackMode
 * read them, and the coroutines clear them when they finish. tweenSys moves the transform during
 * steps and the rifle exit, and it pauses on hit stop. Resume and Recovery save and restore the
 * rampage state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 初代エヴァンゲリオンプレイヤーバトルコントローラ
/// </summary>
public class GoeEva1stPlayerBattleController : BriterenEvaPlayerBattleController
{
	//-------------------------------
	// 定義
	//-------------------------------

	/// <summary>
	/// 暴走状態定義
	/// </summary>
	private enum RampageState
	{
		/// <summary>
		/// Normal is set by Start and Init. WaitRampage lasts only while StartChangeRampageMode
		/// runs. Rampage swaps each action skill for its rampage version.
		/// </summary>
		Normal		= 0,	// 通常
		WaitRampage,		// 待機中
		Rampage,			// 暴走中
	}

	//-------------------------------
	// 処理
	//-------------------------------

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		// Every skill name this class can pass to goSkill goes into the list, so those bundles are
		// requested along with the base ones.
		base.getAssetBundleNames(abnames);

		abnames.Add(this.extraBackStepSkillName);
		abnames.Add(this.extraFrontStepSkillName);
		abnames.Add(this.rifleShotSkillName);
		// Each array slot is added whatever it holds, so all five entries are requested even if
		// only some are used.
		foreach (string item in this.rifleAttackSkillName)
		{
			abnames.Add(item);
		}
		abnames.Add(this.exitSkillName);
		abnames.Add(this.exitEndSkillName);
		abnames.Add(this.rampageIdleSkillName);
		abnames.Add(this.rampageWinSkillName);
		foreach (string item2 in this.gatlingSkillName)
		{
			abnames.Add(item2);
		}
		abnames.Add(this.rampageChangeSKillName);
		foreach (string item3 in this.rampageAttackSkillName)
		{
			abnames.Add(item3);
		}
		foreach (string item4 in this.rampageTapSkillName)
		{
			abnames.Add(item4);
		}
		abnames.Add(this.rampageDamageSkillName);
		abnames.Add(this.rampageFrontStepSkill);
		abnames.Add(this.rampageBackStepSkill);
		abnames.Add(this.rampageDeadSkillName);

		// The revive controller supplies its own bundle names, which are added after the skill
		// names.
		abnames.AddRange(this.reviveController.GetAssetBundleNames());
	}

	protected override void Start()
	{
		base.Start();

		// Start and Init both reset to Normal, so a rampage only survives a restart through
		// Recovery.
		this.InitRampageState();
	}

	protected override void Update()
	{
		base.Update();
		// Item hits are checked every frame only while gatling fire is active. The old position is
		// passed by ref so the check can carry it from one frame to the next.
		if (this.gatlingAttacking)
		{
			this.updateItemHit(this.itemCheckData.Mode, this.itemCheckData.HitRadius, ref this.itemCheckData.m_OldPosition);
		}
	}

	protected override void Init()
	{
		// The base Init runs first. The StopCoroutine that follows only reaches rifle coroutines
		// started by name, which is how GoPositronRifleSkill starts them.
		base.Init();

		//--正規の登場処理を飛ばしてしまうととまるのでとめておく
		this.StopCoroutine("WaitAndGoRifleSkill");

		//--Tween初期化
		this.tweenSys.Initialize(this);

		//--基本状態
		this.InitRampageState();

		// Init ends with the same per-wave reset, so both entry points leave the gatling and rifle
		// flags false.
		this.InitEveryWave();
	}

	/// <summary>
	/// 共通で１ウェーブごとに初期化する処理
	/// </summary>
	protected override void InitEveryWave()
	{
		// The base per-wave reset runs before this class clears its own attack state.
		base.InitEveryWave();

		//--ガトリング状態を戻す
		this.StopGatlingSkill();

		//--ライフル攻撃状態を戻す
		this.rifleAttackFlag = false;

		//被ダメージ反射を削除するフィーチャーを削除する
		this.DeleteInvalidReflectDamageFeature();

		//--表示に戻しておく
		this.SetDisplay(true);
	}

	/// <summary>
	/// 被ダメージ反射を削除するフィーチャーを削除する
	/// </summary>
	private void DeleteInvalidReflectDamageFeature()
	{
		// The feature is removed when there is no battle data, or when the battle lacks the
		// InvalidReflectDamage dress buff. With that buff the feature stays, even after the rifle
		// attack that added it ends.
		if (GoeDynamicStatusManager.Instance.BattleData == null || 
			(GoeDynamicStatusManager.Instance.BattleData.ExistSpecialStageDressBuff(GoeSpecialStageDressBuff.Types.InvalidReflectDamage) == false))
		{
			this.DeleteFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
		}
	}

	/// <summary>
	/// 暴走状態初期化
	/// </summary>
	public void InitRampageState(bool isRampage = false)
	{
		// true jumps straight to Rampage without the revive effect or a turn count. InitRampage,
		// Recovery and StopChangeRampageMode all use this path.
		if (isRampage)
		{
			this.rampageState = RampageState.Rampage;
			this.myAvatar.SetBaseAnimation("B_idle");
			this.reviveController.SetParameters(0, 100);//初代復活コントローラを暴走時仕様にする
		}
		else
		{
			this.rampageState = RampageState.Normal;
			this.myAvatar.SetBaseAnimation("idle");
			this.reviveController.SetParameters(1, 100);//初代復活コントローラを通常時仕様にする
		}

		//バトル途中からはじめたときにTapスキルがうまくセットされていないので
		//ここで更新しておく
		this.NotifyChangeNPCBuff();
	}

	/// <summary>
	/// Forces rampage with no transition; same as InitRampageState(true).
	/// </summary>
	public void InitRampage()
	{
		this.InitRampageState(true);
	}

	/// <summary>
	/// モード（攻撃状態など）を設定する
	/// 派生先でのみ使用する機能。基本クラスでの呼びだしは禁止。
	/// </summary>
	/// <param name="mode"></param>
	public override void SetNowMode(NorvaLix.CharaMode mode)
	{
		//Normalのみで動いている事を基本的にはサポートしない
		//Standbyはロード中の無効化のために使われるためステートマシンをスルー
		base.SetNowMode(mode);
		// When the new mode is not running, gatling coroutines are cancelled. The rifle flag is
		// cleared only while the special weapon is equipped, the only case in which the rifle
		// attack is started.
		if (this.IsRunning() == false)
		{
			//ガトリング状態を戻す
			this.StopGatlingSkill();

			//ライフル状態を戻す
			if (this.IsEquippingSpecialWeapon())
			{
				this.rifleAttackFlag = false;
			}
		}
	}

	/// <summary>
	/// 必殺技中であるかどうか
	/// </summary>
	/// <returns></returns>
	protected override bool IsTapSkillInterval()
	{
		// True while the base reports an interval or either of this class's attacks is active.
		// Is2ndAttackMode below uses the same three checks.
		if (base.IsTapSkillInterval())
		{
			return true;
		}

		if (this.gatlingAttacking)
		{
			return true;
		}

		if (this.rifleAttackFlag)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// ２撃目状態かどうか
	/// </summary>
	/// <returns></returns>
	public override bool Is2ndAttackMode()
	{
		if (base.Is2ndAttackMode())
		{
			return true;
		}

		if (this.gatlingAttacking)
		{
			return true;
		}

		if (this.rifleAttackFlag)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// ポジトロンライフル攻撃
	/// </summary>
	/// <param name="index"></param>
	private void GoPositronRifleSkill(int index)
	{
		// ポジトロンライフル攻撃フラグ設定
		this.rifleAttackFlag = true;

		//ライフル攻撃
		index = Mathf.Clamp(index, 0, 4);

		// The index was clamped to 0..4 to fit the five rifleAttackSkillName entries, e.g. 7
		// becomes 4 and -1 becomes 0.
		this.StartCoroutine("WaitAndGoRifleSkill", index);
	}

	/// <summary>
	/// ポジトロンライフル攻撃Ienuemrator
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	private IEnumerator WaitAndGoRifleSkill(int index)
	{
		//--被ダメージ反射を削除するフィーチャーを加える
		this.AddFeature(NorvaLix.UnitFeature.InvalidReflectDamage);

		//--タップ終了まで待つ
		yield return StartCoroutine(this.WaitHitStop());

		//-- HPを非表示
		this.CloseHpPoint();

		//アビリティインターバル中は新しく回避以外のスキル実行を受付けないため攻撃フラグを戻しておく
		if (this.IsRunning() == false)
		{
			// This exit comes before the collider is turned off or gravity is changed, so only the
			// flag and the feature need undoing.
			this.rifleAttackFlag = false;

			//被ダメージ反射を削除するフィーチャーを削除する
			this.DeleteInvalidReflectDamageFeature();

			yield break;
		}

		//--当たり判定OFF
		this.SetColliderHit(false);

		//--飛び立つ
		this.goSkill(this.exitSkillName);

		//--枠外に待機しておき、ライフルを展開する
		yield return StartCoroutine(this.WaitTime(this.exitStartTime));

		//--開始位置覚えておく
		Vector3 startPos = this.myTransform.position;

		//Rigidbodyの効果を消す
		this.myRigidbody.useGravity = false;
		// With gravity off, zeroing the velocities stops the body drifting while the tween moves
		// it. Kinematic bodies are skipped.
		if (this.myRigidbody.isKinematic == false)
		{
			//消す直前に強制停止
			this.myRigidbody.velocity        = Vector3.zero;
			this.myRigidbody.angularVelocity = Vector3.zero;
		}

		//--ポジション、回転調整(noitaには判定させない)
		Vector3 exitPos                 = this.myTransform.position + this.rifleExitOffset;

		//Rifle登場
		this.tweenSys.Start(exitPos, this.rifleExitTime, this.exitEase);

		//次のモデル表示までの間少し透けて表示する
		yield return StartCoroutine(this.WaitTime(this.fadeStartTime));
		// The fade starts fadeStartTime into the rise, and the next wait covers the rest. With the
		// defaults that is 0.2 + (0.6 - 0.2) = 0.6 s, the length of the rise tween.
		this.SetAlphaAnimation(0, this.rifleFadeoutTime);
		yield return StartCoroutine(this.WaitTime(this.rifleExitTime - this.fadeStartTime));

		//--画面外にゆくので変則的に非表示にしておいて、攻撃スキルのあとに表示を戻す
		this.SetDisplay(false);

		// The shot origin keeps x at 0. It takes z from the centre of the camera screen object's
		// collider and y from the princess unit; each falls back to 0 when that object is missing.
		Vector3 bgPos = Vector3.zero;
		GameObject obj = NorvaLixManager.Instance.GetCameraScreenObject();
		if (obj)
		{
			bgPos.z = obj.GetComponent<Collider>().bounds.center.z;
		}

		bgPos.y = NorvaLixManager.Instance.princessUnit ? NorvaLixManager.Instance.princessUnit.myTransform.position.y : 0.0f;

		// A stored target is kept only if its controller exists and is running. Otherwise the ID
		// becomes 0 and a fresh search runs before setHookTarget.
		int enemyID = this.GetEnemyTargetID();
		if (enemyID != 0)
		{
			//敵がプレイヤーである可能性
			NorvaLixController2 ebc = GoeSkillPoolManager.Instance.GetBattleController(enemyID);
			if (ebc == null || ebc.IsRunning() == false)
			{
				enemyID = 0;
			}
		}

		//候補となる敵unit検索 
		if (enemyID == 0)
		{
			//既存ターゲットがいないのでサーチ
			this.SearchingTarget();
		}

		Transform targetTransform = null;
		int targetID = 0;
		Vector3 targetPos = Vector3.zero;
		// If no hook target is found, no shot is fired and the unit goes straight to the return
		// sequence below.
		if (this.setHookTarget(true, 0, bgPos, this.GetMagicaPlayerBodyData(), out targetID, out targetTransform, out targetPos))
		{
			// 発射するキャラクター位置の更新
			//--○発射する
			Vector3 skillPos = bgPos;

			//第６章 NO２はちょっと特殊な画面にいるため特別な位置
			if (NorvaLixManager.Instance.nowStageID == 19901 && NorvaLixManager.Instance.nowWaveIndex + 1 == 2)
			{
				// The wave index is zero-based, so +1 == 2 picks the second wave of that stage.
				skillPos += this.rifleAttackOffsetPositionNo6;
			}
			else
			{
				skillPos += this.rifleAttackOffsetPosition;
			}

			// x is forced back to 0 after the offset is added, so neither offset's x value has any
			// effect.
			skillPos.x = 0;

			//地面にパーティクルがあるのでメインの当たりを地面に呼び出し
			GameObject shotObject = mySkillManager.ExecMainAssetPoolSkill(skillPos, Quaternion.identity, GetTopOwnerID(), GetID(), this.rifleShotSkillName, GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), GetEnemyTargetID());

			//ターゲット位置に命中スキルを呼び出し
			GameObject hitobj = mySkillManager.ExecParallelAssetPoolSkill(targetTransform.position, Quaternion.identity, GetTopOwnerID(), GetID(), this.rifleAttackSkillName[index], GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), GetEnemyTargetID());
			// The hit skill follows the target through a GoObjectTracer2, reusing one already on
			// the object.
			if (hitobj)
			{
				GoeObjectTracer2 tracer = hitobj.GetComponent<GoeObjectTracer2>();
				if (tracer == null) tracer = hitobj.AddComponent<GoeObjectTracer2>();
				tracer.SetTraceTarget(targetTransform, null, true, false, 0, true);
			}

			// ターゲット指定位置に生成する文字列パーティクルの方向設定
			if (shotObject)
			{
				//--攻撃スキル仕様時間
				Transform shotTransform = shotObject.transform;

				// The shot is re-aimed from skillPos toward the target each frame while any skill
				// is running. If the target disappears, the shot keeps its last rotation.
				while (mySkillManager.CheckSkillRun() == true)
				{
					//発射位置からターゲット方向を向く
					if (targetTransform)
					{
						Vector3 vecSkill    = targetTransform.position - skillPos;

						Quaternion skillRot = Quaternion.LookRotation(vecSkill, Vector3.up);
						shotTransform.rotation = skillRot;
					}
					yield return null;
				}
			}
		}


		//--画面が入る位置に表示しておく→飛びはねて移動
		this.SetDisplay(true);

		// The return skill plays and the alpha goes back to 1, undoing the earlier fade to 0 so a
		// repeat attack does not start transparent.
		this.goSkill(this.exitEndSkillName);
		this.SetAlphaAnimation(1, this.rifleFadeoutTime);//繰り返した時の不透明対策

		// The search point is shifted down by rifleExitOffset because the unit is still raised by
		// it, e.g. the default (0,30,0) lowers it by 30. If no landing spot is found, the unit
		// returns to startPos, which was recorded before the rise.
		Vector3 searchPos = this.landingSearchPos - this.rifleExitOffset;
		Vector3 landPos = this.myTransform.position - this.rifleExitOffset;
		bool find = NorvaLixManager.Instance.CalcLandingPosition(this.mySkillManager, this.colliderHeight, searchPos, this.landingSearchWidth.x, this.landingSearchWidth.y, true, this.landingSearchHeight, out landPos, true, false, 0.866f, true);
		if (find == false)
		{
			//見つからない場合は開始位置に戻す
			landPos = startPos;
		}

		//最初のキャラの位置に戻る→縮む
		this.tweenSys.Start(landPos, this.exitEndTime, this.exitEndEase);
		// Gravity comes back only after the return tween's full time has passed.
		yield return StartCoroutine(this.WaitTime(this.exitEndTime));

		// Rigidbodyの効果を元に戻す
		this.myRigidbody.useGravity = true;

		//地面に着くまで待つ
		while (this.IsNodeLanded() == false)
		{
			// This wait has no timeout, so the collider, flag and feature are not reset until
			// IsNodeLanded reports true.
			yield return new WaitForEndOfFrame();
		}

		//--当たり判定ON
		this.SetColliderHit(true);

		// 待機状態に戻す
		this.StopSkillAnimation();

		// ポジトロンライフル攻撃フラグ戻し
		this.rifleAttackFlag = false;

		//被ダメージ反射を削除するフィーチャーを削除する
		this.DeleteInvalidReflectDamageFeature();
	}

	/// <summary>
	/// 暴走状態をチェックして、notifyTurnEndを回避するか決める
	/// </summary>
	/// <returns>notify回避するならtrue</returns>
	public bool UpdateRampageState()
	{
		// Once in Rampage, death is no longer intercepted and the turn ends normally.
		if (this.IsRampageMode())
		{
			//もうそのまま
			return false;
		}

		// Only a Dead mode starts the transition. During WaitRampage the mode is Standby, so a
		// repeated call returns false.
		if (this.nowMode != NorvaLix.CharaMode.Dead)
		{
			//通常終了
			return false;
		}

		//--暴走状態移行開始
		this.rampageState = RampageState.WaitRampage;
		this.SetNowMode(NorvaLix.CharaMode.Standby);
		// Started by name so that StopChangeRampageMode can cancel it.
		StartCoroutine("StartChangeRampageMode");

		return true;
	}
	/// <summary>
	/// 暴走状態への以降を開始するEF実行
	/// </summary>
	/// <returns></returns>
	private IEnumerator StartChangeRampageMode()
	{
		//暴走演出に移る前にココで当たり判定を出す
		this.SetColliderHit(true);

		//バトルループスキル停止
		this.myAvatar.SetBaseAnimation("B_idle");

		//--復活演出
		this.goSkill(this.rampageChangeSKillName);
		// The state stays WaitRampage for the whole wait (7 s by default). WaitForTurnEndProcess
		// watches that state.
		yield return StartCoroutine(this.WaitTime(this.rampageIntervalTime));

		//--体力回復
		//ここだけ、AddParameterがNPC専用になっているので同等の処理を
		this.reviveController.Revive(this);

		//体力回復を同じターンの最後に反映
		this.reviveController.UpdateProcess(this);

		//--ここでターンカウント
		this.AddBattleTurn();

		// Rampage is set only after the revive and the turn count, so a waiting
		// WaitForTurnEndProcess resumes after both have happened.
		this.SetMuteki(false);

		//--覚醒状態（ダメージをマジックのように扱う状態）
		this.rampageState = RampageState.Rampage;

		//ここダメだが、CreateNPCBuffListを直接呼ぶよりは直通感ある
		this.NotifyChangeNPCBuff();
	}
	/// <summary>
	/// 暴走状態への移行中ステートマシンが変更されてしまった事をそれぞれに
	/// 通知していくために命令される処理をまとめている処理
	/// 暴走状態にならずターン評価中にTurnEndになるという正規ルートではない事が起きた場合に
	/// プレイヤーが操作不能になってしまうので、暴走状態の処理をキャンセルしなくてはならない
	/// ように作っている
	/// </summary>
	private void StopChangeRampageMode()
	{
		// Cancels the transition and goes straight to Rampage. This skips the revive and
		// AddBattleTurn that the coroutine would have done.
		this.StopCoroutine("StartChangeRampageMode");
		this.SetMuteki(false);
		this.InitRampageState(true);
	}
	/// <summary>
	/// 暴走状態かどうか
	/// 暴走状態だと表記する場合はIsMagicalDamage等と名前を合わせること
	/// </summary>
	/// <returns></returns>
	public bool IsRampageMode()
	{
		// WaitRampage counts as not rampage, so during the transition every skill override still
		// uses the base version.
		return (this.rampageState == RampageState.Rampage);
	}

	public override void NotifyTurnEnd()
	{
		// On the first death check the base notification is withheld; this class never calls it
		// for that turn.
		if (this.UpdateRampageState())
		{
			return;
		}

		//実際にターン終了の通知
		base.NotifyTurnEnd();
	}

	/// <summary>
	/// ターン終了時の処理の待機
	/// </summary>
	/// <returns></returns>
	public override IEnumerator WaitForTurnEndProcess()
	{
		// Only WaitRampage in a running mode makes the caller wait. Normal and Rampage return at
		// once.
		if (this.IsResurrection())
		{
			//--戦闘不能からの復活の場合はNPC待機処理を使用する
			yield return StartCoroutine(base.WaitForTurnEndProcess());
			yield break;
		}

		//今が動いていないのなら何もしない
		if (this.IsRunning() == false)
		{
			yield break;
		}

		//通常状態なら何もしない
		if ((this.rampageState == RampageState.Normal))
		{
			yield break;
		}

		if ((this.rampageState == RampageState.Rampage))
		{
			yield break;
		}

		//遷移待ち中なので二回目が終わるのを待ってやる
		while (this.rampageState == RampageState.WaitRampage)
		{
			//遷移待ち中にステートマシンが変更された場合かなり厄介なので
			//遷移待ち中はRunning状態のみで遷移を監視して、もしRunningでなかったら

			//--遷移待ちをキャンセルして、通常終了処理にうつる
			if (this.IsRunning() == false)
			{
				// Leaving the running mode mid-transition forces Rampage without the revive, so
				// the player is not left in WaitRampage.
				this.StopChangeRampageMode();
				break;
			}

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// step
	/// </summary>
	public override void GoStepSkill()
	{
		if (!this.IsRampageMode())
		{
			//--通常状態
			base.GoStepSkill();
			return;
		}

		//--覚醒状態
		if (this.rampageEnemySearchbox == null)
		{
			return;
		}

		// The distance to the target's edge is compared with search lengths scaled by the skill
		// scale. Example: targetDist 12, targetR 2, scale 1.5, maxSearchLength 6 gives 10 ≥ 9, so
		// a forward step. Between the two limits, or with a null search box, no step is taken; a
		// limit below 0.01 turns that side off.
		float skillScale = this.mySkillManager.GetSkillScale();

		//--Serchと同じ距離感で計算を行うためにスケールを掛けてあげる
		float distance = Mathf.Max(this.targetDist - this.targetR, 0.0f);
		if ((distance >= (this.rampageEnemySearchbox.maxSearchLength * skillScale)) &&
			(this.rampageEnemySearchbox.maxSearchLength >= 0.01f))
		{
			//距離が離れている場合は前方スキル
			this.GoForwardStepSkill();
		}
		else if ((distance <= (this.rampageEnemySearchbox.minSearchLength * skillScale)) &&
				 (this.rampageEnemySearchbox.minSearchLength >= 0.01f))
		{
			//距離が近い場合は後方スキル
			this.GoBackStepSkill();
		}
	}

	/// <summary>
	/// 戦闘終了処理
	/// </summary>
	public override void GoDeadSkill()
	{
		// In Rampage this override and the step, damage and win overrides below play the rampage
		// skill instead of the base one.
		if (this.IsRampageMode())
		{
			this.goSkill(this.rampageDeadSkillName);
		}
		else
		{
			base.GoDeadSkill();
		}
	}

	/// <summary>
	/// 前方ステップ
	/// </summary>
	public override void GoForwardStepSkill()
	{
		if (this.IsRampageMode())
		{
			this.goSkill(this.rampageFrontStepSkill);
		}
		else
		{
			base.GoForwardStepSkill();
		}
	}
	/// <summary>
	/// 後方ステップ
	/// </summary>
	public override void GoBackStepSkill()
	{
		if (this.IsRampageMode())
		{
			this.goSkill(this.rampageBackStepSkill);
		}
		else
		{
			base.GoBackStepSkill();
		}
	}

	/// <summary>
	/// 通常のダメージ
	/// </summary>
	public override void GoNormalDamageSkill()
	{
		if (this.IsRampageMode())
		{
			this.goSkill(this.rampageDamageSkillName, false);
		}
		else
		{
			base.GoNormalDamageSkill();
		}
	}
	/// <summary>
	/// ダメージの技情報取得
	/// </summary>
	/// <param name="weak"></param>
	/// <param name="damageBuffBreak"></param>
	/// <param name="blockBuffType"></param>
	/// <returns></returns>
	protected override string getDamageSkillName(bool weak, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC)
	{
		// Only the normal damage name is replaced. Other names from the base, and null or empty
		// results, pass through unchanged.
		string ret = base.getDamageSkillName(weak, damageBuffBreak, blockBuffType, assailantBC);
		if (this.IsRampageMode())
		{
			if (string.IsNullOrEmpty(ret) == false)
			{
				if (ret.Equals(this.getNormalDamageSkillName()))
				{
					//ノーマルダメージを差し替える
					ret = this.rampageDamageSkillName;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 勝ち
	/// </summary>
	public override void GoWinSkill()
	{
		if (this.IsRampageMode())
		{
			this.goSkill(this.rampageWinSkillName);
		}
		else
		{
			base.GoWinSkill();
		}
	}

	/// <summary>
	/// 必殺技
	/// </summary>
	/// <param name="index"></param>
	public override void GoTapSkill(int index)
	{
		// Checks run in order: rampage, then rifle when the special weapon is equipped, then
		// gatling. The rifle takes the same path as a normal attack.
		if (this.IsRampageMode())
		{
			this.goSkill(this.rampageTapSkillName[index]);
			return;
		}

		if (this.IsEquippingSpecialWeapon())
		{
			//ポジトロンライフル
			this.GoPositronRifleSkill(index);
			return;
		}

		//ガトリング登場
		base.GoTapSkill(index);
		// The flag is set after the base tap skill starts. WaitForLanding is started by name so
		// StopGatlingSkill can stop it.
		this.gatlingAttacking = true;
		StartCoroutine("WaitForLanding");
	}

	/// <summary>
	/// 通常攻撃
	/// </summary>
	/// <param name="index"></param>
	/// <param name="isMain"></param>
	public override void GoNormalSkill(int index, bool isMain)
	{
		if (this.IsRampageMode())
		{
			this.goSkill(this.rampageAttackSkillName[index]);
			return;
		}
		else if (this.IsEquippingSpecialWeapon())
		{
			//ポジトロンライフル
			this.GoPositronRifleSkill(index);
			return;
		}

		// The flag is set before the coroutine starts, so IsTapSkillInterval is already true in
		// this frame.
		this.gatlingAttacking = true;
		StartCoroutine("StartNormalSkill", index);
	}

	/// <summary>
	/// ノーマルスキルはじめ
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	private IEnumerator StartNormalSkill(int index)
	{
		//***
		//--近接特殊処理
		//***
		bool stepDone   = (this.targetDist < this.extraStepLength && NorvaLixManager.Instance.battleMode != NorvaLixManager.BattleMode.Preview);
		// Steps back only for a close target outside preview, e.g. targetDist 6 with
		// extraStepLength 10.
		if (stepDone)
		{
			// Rigidbodyの効果を消す
			this.myRigidbody.useGravity = false;
			if (this.myRigidbody.isKinematic == false)
			{
				//消す直前に強制停止
				this.myRigidbody.velocity        = Vector3.zero;
				this.myRigidbody.angularVelocity = Vector3.zero;
			}

			//重ね位置もおかしくなってしまうので、判定を切っておく
			this.SetColliderHit(false);

			//体格差に合わせて調整する
			this.AdjustBodyPositionX();

			//後方ステップ
			this.goSkill(this.extraBackStepSkillName);
			yield return StartCoroutine(this.WaitTime(this.extraBackStepWait));

			//--後方へ移動
			Vector3 toPos   = this.myTransform.position;
			// Facing right moves z down by extraStepLength; the front step reverses the sign, so
			// the two cancel. Example: z 20 goes to 10 and back to 20.
			toPos.z         = (toPos.z + this.extraStepLength * (this.CheckRightDirection() ? -1 : +1));
			this.tweenSys.Start(toPos, this.extraBackStepTime, this.extraBackStepEase);
			yield return StartCoroutine(this.WaitTime(this.extraBackStepTime));
		}

		//スキル開始
		base.GoNormalSkill(index, true);
		// Waits on the gatling coroutine, which is started by name so StopGatlingSkill can stop
		// it.
		yield return StartCoroutine("GoGatlingSkill", index);

		// Position, collider and gravity are restored only if the back step changed them.
		if (stepDone)
		{
			//ガトリング終わった後に前方ステップ
			yield return StartCoroutine("StartExtraFrontStep");

			//体格差による調整があった場合は戻す
			this.ResetBodyPositionX();

			//--ここまで来たら移動完了
			this.SetColliderHit(true);

			//重力OFFの解除
			this.myRigidbody.useGravity = true;
		}
	}

	/// <summary>
	/// 着地待ち
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator WaitForLanding()
	{
		// waitForSkillFinish stays true through landing and gatling fire. It is cleared when
		// GoGatlingSkill finishes or by StopGatlingSkill.
		this.waitForSkillFinish = true;

		yield return StartCoroutine(base.WaitForLanding());
		// The index comes from skill level minus one, clamped to 0..4, e.g. level 1 gives 0 and
		// level 9 gives 4.
		yield return StartCoroutine("GoGatlingSkill", Mathf.Clamp(this.skillLevel - 1, 0, 4));
	}

	/// <summary>
	/// ガトリング技
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	private IEnumerator GoGatlingSkill(int index)
	{
		//スキル終了待ち
		while (this.mySkillManager.CheckSkillRun() == true)
		{
			// Waits for the current skill to end. Reaching Win in the meantime cancels gatling
			// fire without playing it.
			if (this.nowMode == NorvaLix.CharaMode.Win)
			{
				//--勝ち状態になっていたら抜ける
				this.StopGatlingSkill();
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}

		//ガトリング
		this.goSkill(this.gatlingSkillName[index]);

		// The flags are cleared after the fixed gatlingSkillTime (3.6 s by default), not when the
		// gatling skill itself ends.
		yield return new WaitForSeconds(this.gatlingSkillTime);
		this.waitForSkillFinish = false;
		this.gatlingAttacking   = false;
	}

	/// <summary>
	/// ガトリングスキル止め
	/// </summary>
	/// <returns></returns>
	private void StopGatlingSkill()
	{
		// These stops reach only coroutines started by name, which both of these are.
		this.StopCoroutine("WaitForLanding");
		this.StopCoroutine("GoGatlingSkill");
		this.waitForSkillFinish = false;
		this.gatlingAttacking   = false;

		//フィールド中に地面付近で停止すると方向が分からなくなってしまうので、
		//フィールド中からエネミー方向に振り向くようにする
		if (IsField())
		{
			this.SetDirMode(NorvaLix.DirMode.TargetEnemy);
		}
	}

	/// <summary>
	/// 前方特殊ステップ
	/// </summary>
	private IEnumerator StartExtraFrontStep()
	{
		//ガトリング技→前方複数段技
		this.goSkill(this.extraFrontStepSkillName);
		// A fixed wait comes first, and the forward tween starts only after it.
		yield return new WaitForSeconds(this.extraFrontStepWait);

		//--しばらく待って移動しなければいけなかったのでTween化
		Vector3 toPos    = this.myTransform.position;
		toPos.z          = (toPos.z + this.extraStepLength * (this.CheckRightDirection() ? +1 : -1));
		this.tweenSys.Start(toPos, this.extraFrontStepTime, this.extraFrontStepEase);

		//EXTRA_FRONT_STEP_TIMEの秒数(修正値付き)だけまつ
		float frontStepEnd = Time.time + this.extraFrontStepTime;
		// The deadline is pushed back by each frame spent in hit stop, because the tween is paused
		// then. A 0.2 s step with 0.1 s of hit stop waits about 0.3 s.
		while (frontStepEnd > Time.time)
		{
			//ヒットストップの場合、時間を更新させる
			if (this.mySkillManager.IsHitStop())
			{
				frontStepEnd += Time.deltaTime;
			}

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// ヒットストップ開始通知
	/// </summary>
	public override void NotifyStartHitStop()
	{
		// The tween is paused and resumed together with hit stop, so step and rifle moves freeze
		// along with the hit.
		base.NotifyStartHitStop();

		//ヒットストップ開始
		this.tweenSys.Pause();
	}

	/// <summary>
	/// ヒットストップ終了通知
	/// </summary>
	public override void NotifyEndHitStop()
	{
		base.NotifyEndHitStop();

		//ヒットストップ終了
		this.tweenSys.Resume();
	}

	/// <summary>
	/// npcBuffリストの更新の通知
	/// </summary>
	public override void NotifyChangeNPCBuff()
	{
		base.NotifyChangeNPCBuff();

		NorvaLixManager.Instance.ReCreateNPCBuffList();	//非apiだがモンスターとのスイッチ時は我慢
	}

	/// <summary>
	/// 再開を記録
	/// </summary>
	/// <param name="key"></param>
	public override void Resume(string key)
	{
		base.Resume(key);

		// Any state other than Normal is saved as rampage, including WaitRampage.
		bool isRampage = (this.rampageState == RampageState.Normal) ? false : true;
		NorvaLixResume.Instance.SetBool(key + "_isRampage", isRampage);
	}
	/// <summary>
	/// 再開を記録をもとに処理
	/// </summary>
	/// <param name="key"></param>
	public override void Recovery(string key)
	{
		base.Recovery(key);

		bool isRampage = NorvaLixResume.Instance.GetBool(key + "_isRampage");
		// Only true is applied and restores Rampage directly. False leaves the state that Start or
		// Init set.
		if (isRampage)
		{
			this.InitRampageState(isRampage);
		}
	}

	//itweenからのコールバック
	private void OnUpdatePositionByITweenSystem(float value)
	{
		// Passes the tween's progress value on to tweenSys, which updates the position.
		this.tweenSys.UpdatePosition(value);
	}

	//===============================
	// フィールド
	//===============================
	//共通部
	[SerializeField] private string extraBackStepSkillName;
	[SerializeField] private string extraFrontStepSkillName;

	/// <summary>
	/// Used both as the close-range threshold for the back step and as the distance moved in each
	/// step.
	/// </summary>
	[SerializeField] private float extraStepLength		= 10;		//特殊に近づく距離
	[SerializeField] private float extraBackStepTime	= 0.2f;		//後方に飛ぶ時間
	[SerializeField] private float extraBackStepWait	= 0.1f;		//後方に飛ぶ時間開始
	[SerializeField] private iTween.EaseType extraBackStepEase = iTween.EaseType.linear;

	[SerializeField] private float extraFrontStepWait	= 0.0f;		//ガトリング等の攻撃の後に前方移動に入るまでのインターバルのデフォルト値（ガトリング扱い）
	[SerializeField] private float extraFrontStepTime	= 0.2f;		//前方移動までの時間
	[SerializeField] private iTween.EaseType extraFrontStepEase = iTween.EaseType.easeOutExpo;//ちょっと移動がきっかりにみえる

	[Header("ポジトロンライフル関連設定")]
	//ここからライフル系
	[SerializeField] private string rifleShotSkillName;                                              // 初代ライフル発射用スキル
	/// <summary>
	/// Five entries, matching the 0..4 clamp on rifle and gatling indexes; the other five-entry
	/// arrays below work the same way.
	/// </summary>
	[SerializeField] private string[] rifleAttackSkillName = new string[5];                          // 初代ライフル攻撃用スキル

	[SerializeField] private Vector3 rifleAttackOffsetPosition;                                      // 初代ライフル発射キャラクター位置
	[SerializeField] private Vector3 rifleAttackOffsetPositionNo6;                                   // 初代ライフル発射キャラクター位置(第6章 エヴァ２枠）


	//カットイン→ヌルっと飛び立ち→縮んで起動→台車のイメージ付近にライフル展開
	[SerializeField] private string exitSkillName;										//飛び立ち＋待機モーション
	[SerializeField] private float exitStartTime     = 0.21f;							//飛び立つモーションの開始タイミング
	[SerializeField] private float rifleExitTime     = 0.6f;							//ライフルモード時の時間(ライフルで使う時間にあわせておく、戻りで換装する時間分）
	/// <summary>
	/// How far the unit rises for the rifle attack; the landing search subtracts this value back
	/// out.
	/// </summary>
	[SerializeField] private Vector3 rifleExitOffset = new Vector3(0,30.0f, 0.0f);		//エヴァが飛び立つ距離
	[SerializeField] private float fadeStartTime     = 0.2f;							//透過を開始するタイミング
	[SerializeField] private float rifleFadeoutTime  = 0.25f;							//透過アニメーションの時間

	[SerializeField] private string exitEndSkillName;									//換装（補給）してから戻るスキル
	[SerializeField] private float exitEndTime       = 0.4f;							//着地までの時間
	[SerializeField] private iTween.EaseType exitEase    = iTween.EaseType.easeOutExpo;	//とぶ時の雰囲気
	[SerializeField] private iTween.EaseType exitEndEase = iTween.EaseType.easeOutExpo;	//元に戻るときの雰囲気

	//終了時に戻る位置についての設定(場所によって地形と接近するようなら指定する）
	public Vector3 landingSearchPos = new Vector3(0.0f, 0.0f, 0.0f);
	public float landingSearchHeight = 100.0f;
	/// <summary>
	/// x and y are passed to CalcLandingPosition as two separate search width values.
	/// </summary>
	public Vector2 landingSearchWidth = new Vector2(-7.0f, 3.0f);

	//ガトリング系  
	[SerializeField] private string[] gatlingSkillName = new string[5]; // モーション終わるまで待つスキル
	[SerializeField] private float gatlingSkillTime    = 3.6f;          // ガトリングスキル時間
	private bool rifleAttackFlag   = false;            //ライフル攻撃中の判定で使っております
	private bool gatlingAttacking;                     //ガトリング攻撃中

	//暴走状態
	[Header("暴走関連設定")]
	private RampageState rampageState;					// 暴走状態
	/// <summary>
	/// Time spent in WaitRampage before the revive is applied.
	/// </summary>
	[SerializeField] private float rampageIntervalTime = 7.0f;				// 暴走移行中のステートマシン巻き戻し防止用の暫定的な処理の待機時間
	[SerializeField] private string rampageChangeSKillName;					// 暴走移行
	[SerializeField] private string rampageIdleSkillName;					// 待機
	[SerializeField] private string[] rampageAttackSkillName = new string[5];		// 通常攻撃
	[SerializeField] private string[] rampageTapSkillName = new string[5];			// タップスキル
	[SerializeField] private string rampageDamageSkillName;					// ダメージ
	[SerializeField] private string rampageFrontStepSkill;					// 前方ステップ
	[SerializeField] private string rampageBackStepSkill;					// 後方ステップ
	[SerializeField] private string rampageWinSkillName;					// 勝利ポーズ
	[SerializeField] private string rampageDeadSkillName;					// 死亡モーション

	//暴走時の復活処理を行うコントローラ
	[SerializeField] private GoeReviveController reviveController     = new GoeReviveController();

	//暴走時のステップ判定に使う索敵範囲
	[SerializeField] private BriterenEnemySearchBox rampageEnemySearchbox;

	/// <summary>
	/// Initialized with this controller in Init. Moves the transform for steps and the rifle rise
	/// and return.
	/// </summary>
	private GoeITweenSystem tweenSys                   = new GoeITweenSystem();

	/// <summary>
	/// Item hit settings used by Update while gatling fire is active.
	/// </summary>
	public BriterenPlayerBattleController2.ItemCheckData itemCheckData = new BriterenPlayerBattleController2.ItemCheckData();
}
