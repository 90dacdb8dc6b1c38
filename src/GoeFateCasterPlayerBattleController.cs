/*
 * Runs this character's tap skill as a chain of teleport strikes. A coroutine moves the character
 * to the nearest running enemy not yet hit in this run, fires the tap skill there, and waits an
 * interval that hit stop stretches. It repeats this up to attackCountArray[index] times, then
 * teleports back to the starting point. isTapSkillRunning is set before the coroutine starts and
 * is reported by IsWaitForSkillFinish, so the battle holds other actions until EndTapSkill clears
 * it and restores collider hits, direction mode and reflect handling. ruleBreakerResult, set
 * through NotifyRuleBreakerResult, adds an extra wait after each strike, and the powered-up sweets
 * state swaps in the large skill names.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Fateコラボ対象キャラ専用 プレイヤーの戦闘管理
/// 『キャスター』
/// </summary>
public class GoeFateCasterPlayerBattleController : GoeFatePlayerBattleController
{
	//ルール・ブレイカーの結果フラグ
	public bool ruleBreakerResult; //スキル『ルール・ブレイカー』検出結果（trueでクールタイムを延長する）

	//全部の攻撃が終わるまで戦闘を他の行動を遅らせたい場合にtrueにするフラグ
	private bool isTapSkillRunning; //タップ攻撃中フラグ

	//超大好物クリーム使用時のスキル
	public string[] largeTapSkillNames = new string[5];		//超大好物クリーム使用時のタップ攻撃スキル
	/// <summary>
	/// Read with the index passed to GoNormalSkill when facing right with sweets active, so the
	/// array must be at least as long as any index used there.
	/// </summary>
	public string[] largeAttackSkillNames = new string[5];			//超大好物クリーム使用時の前方へのスキル
	/// <summary>
	/// Same rule as the forward array, but read when CheckRightDirection is false.
	/// </summary>
	public string[] leftLargeAttackSkillNames = new string[5];		//超大好物クリーム使用時の後ろ方向のスキル

	//テレポート機能の取り扱い
	public GoeTeleportSystem teleportSys = new GoeTeleportSystem();

	/// <summary>
	/// n段目のタップ攻撃のアニメ内で使わせて、スキルを何回発生させるかの指定配列
	/// </summary>
	public int[] attackCountArray = new int[] { 1, 2, 3, 4, 5 };

	//連打動作設定
	public float tapIntervalTime = 0.3f;	//連続タップ時間間隔
	public float endIntervalTime = 0.8f;	//タップ攻撃終了後、開始地点へ戻るまでの待機時間
	/// <summary>
	/// Converted to float at use: with tapIntervalTime 0.3 and waitRate 2, each strike is followed
	/// by 0.3 s plus a further 0.6 s.
	/// </summary>
	public int waitRate = 2;				//ルール・ブレイカー発動時のクールタイム倍率

	//タップ攻撃対象バトルコントローラリスト
	private ArrayList tapTargetList = new ArrayList();

	/// <summary>
	/// 攻撃中に既に攻撃したバトルコントローラリスト
	/// </summary>
	private ArrayList attackedTargetList = new ArrayList();

	/// <summary>
	/// タップ攻撃終了時にテレポートで戻るための開始地点
	/// </summary>
	private Vector3 teleportStartPos = Vector3.zero;

	/// <summary>
	/// インスタンスを生成する時にアセット名をローディングリストへセットする
	/// </summary>
	/// <param name="abnames"></param>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		// The base adds the shared asset names first; these arrays are then appended after them.
		base.getAssetBundleNames(abnames);

		// Empty or null slots of the five-element arrays are skipped so that unset entries never
		// reach the loading list.
		foreach (string s in largeAttackSkillNames)
		{
			if (string.IsNullOrEmpty(s)) continue;
			abnames.Add(s);
		}
		foreach (string s in largeTapSkillNames)
		{
			if (string.IsNullOrEmpty(s)) continue;
			abnames.Add(s);
		}
		foreach (string s in leftLargeAttackSkillNames)
		{
			if (string.IsNullOrEmpty(s)) continue;
			abnames.Add(s);
		}

		//テレポート機能用
		teleportSys.getAssetBundleNames(abnames);
	}

	/// <summary>
	/// Enable時の処理
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		//テレポート管理の初期化
		teleportSys.Init(this);
	}

	//-=-=-=-=-==-=-=-=-=-
	//戦闘処理

	/// <summary>
	/// 対象スキル終了待ちが必要か、フラグで返す
	/// </summary>
	/// <returns></returns>
	public override bool IsWaitForSkillFinish()
	{
		// True from GoTapSkill until EndTapSkill runs, covering every strike and the teleport
		// home.
		return isTapSkillRunning;
	}

	/// <summary>
	/// タップスキル用処理
	/// </summary>
	/// <param name="index"></param>
	public override void GoTapSkill(int index)
	{
		//反射無視フラグを立てる
		SetInvalidReflectDamage(true);

		//フラグだけ先に変更
		isTapSkillRunning = true;

		//コルーチン開始
		StartCoroutine("StartTapSkill", index);
	}

	/// <summary>
	/// バトルモードが変わったときの処理を自分専用に行う
	/// </summary>
	/// <param name="oldmode"></param>
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		//ベースクラスの処理
		base.battleChangeMode(oldmode);

		//バトル動作中でないので、呼出しコルーチンなどの予約停止を呼び出す
		if (!IsRunning() && isTapSkillRunning)
		{
			// The string form matches the string-started coroutine in GoTapSkill, and EndTapSkill
			// then restores what the interrupted coroutine would have restored.
			StopCoroutine("StartTapSkill");
			EndTapSkill();
		}
	}

	/// <summary>
	/// 「StartTapSkill」メインコルーチン
	/// </summary>
	/// <returns></returns>
	private IEnumerator StartTapSkill(int index)
	{

		//一応、１フレーム待ち
		yield return new WaitForEndOfFrame();

		//hitstop中はモーション的に静止しているため、hitstopが終わるまで待つ
		while (mySkillManager.IsHitStop())
		{
			// Polling each frame until hit stop ends keeps the strikes from starting while the
			// motion is frozen.
			yield return new WaitForEndOfFrame();
		}

		//Hit判定から除外するようにする
		SetColliderHit(false);

		//「既に攻撃したターゲットリスト」
		attackedTargetList.Clear();

		//物理挙動を止める
		if (!myRigidbody.isKinematic)
		{
			// Velocity is only cleared on a non-kinematic body.
			myRigidbody.velocity = Vector3.zero;
		}

		//テレポート開始地点を記録
		teleportStartPos = myTransform.position;

		//攻撃カウントを順次スキルへ実行する
		for (int count = 0; count < attackCountArray[index]; count++)
		{
			//ターゲットを索敵する
			//ターゲットの左側へ回り込ませずに右側へ固定しながら攻撃を実行する
			SetDirMode(NorvaLix.DirMode.Right, true);
			
			// The call also records the chosen enemy's ID, so each enemy is struck at most once
			// per run.
			NorvaLixController2 targetBC = GetTargetBattleController();
			if (targetBC == null)
			{
				//攻撃対象が存在しない＝見失った扱い＝強制終了してつぎの行動をすすめる
				//ただし最初はぶっぱで攻撃を出しておく
				if (count == 0)
				{
					// With no target on the first pass, the skill fires once in place and the run
					// ends without a return teleport, because the character never moved.
					GoTapSkillOnce(index);
					EndTapSkill();
					//終了。
					yield break;
				}
				// On a later pass, the loop stops and falls through to the return wait and the
				// teleport back.
				break;
			}

			//ターゲットへテレポート
			teleportSys.SetTarget(targetBC);
			// The teleport runs as a separate coroutine, and this loop polls its state each frame
			// until it leaves Moving.
			StartCoroutine(teleportSys.GoTeleport());
			while (teleportSys.State == GoeTeleportSystem.TeleportState.Moving)
			{
				yield return new WaitForEndOfFrame();
			}

			//スキルを使用
			GoTapSkillOnce(index);

			//次スキルセンター地点までのクールタイムを「タップ遅時間」＋「hitStopの間」止める
			float endTime = Time.time + tapIntervalTime;
			// Each frame spent in hit stop pushes endTime later by that frame's delta. For
			// example, a 0.3 s interval with 0.1 s of hit stop ends about 0.4 s after the strike.
			while (Time.time < endTime)
			{
				//スキル発動中なるhitStopの間、クールタイム終了時間の延長を行う
				if (mySkillManager.IsHitStop())
				{
					endTime += Time.deltaTime;
				}
				yield return new WaitForEndOfFrame();
			}

			//ルール・ブレイカーが発動なら、『クールタイム』＋「α」だけ待たせる
			if (ruleBreakerResult == true)
			{
				//クールタイム時間の倍率
				float waitrate = waitRate; //効果中には指定クールタイムが足される

				//クールタイム終了時間を◆再取得◆して延長する
				endTime = Time.time + tapIntervalTime * waitrate;
				// endTime is recomputed from the current time, so this wait adds to the regular
				// interval instead of overlapping it.
				while (Time.time < endTime)
				{
					//スキル発動中なるhitStopの間、クールタイム終了時間の延長を行う
					if (mySkillManager.IsHitStop())
					{
						endTime += Time.deltaTime;
					}
					yield return new WaitForEndOfFrame();
				}
			}
		}

		//テレポート回収前の待ち時間
		yield return new WaitForSeconds(endIntervalTime);

		//テレポート時間
		//開始前地点にテレポートする
		StartCoroutine(teleportSys.GoTeleport(teleportStartPos));

		//終了待ち
		while (teleportSys.State == GoeTeleportSystem.TeleportState.Moving)
		{
			yield return new WaitForEndOfFrame();
		}

		//終了
		EndTapSkill();
	}

	/// <summary>
	/// タップスキルを発生させる
	/// </summary>
	private void GoTapSkillOnce(int index)
	{
		//通常スキルへ設定
		string skillname = null;

		//アバターが存在する場合はアバターから名前を取得する
		if (myAvatar)
		{
			// The avatar's name takes priority; the prefab array is used only when this returns
			// null, not when it returns an empty string.
			skillname = myAvatar.GetTapSkillAssetName(index);
		}

		//もし見つからなかったらPrefabのデータを使うようにする
		if (skillname == null && tapSkillNames != null)
		{
			if (0 <= index && index < tapSkillNames.Length)
			{
				skillname = tapSkillNames[index];
			}
		}

		//条件による攻撃スキルの取り換え

		//超大好物クリームキャンディ動作
		if (CheckPowerUpSweets())
		{
			// While the sweets are active, this replaces whichever name was found above, using the
			// same index.
			skillname = largeTapSkillNames[index];
		}

		//スキル発動
		goSkill(skillname, true, false);
	}

	/// <summary>
	/// ターゲットのバトルコントローラを返す
	/// </summary>
	/// <returns></returns>
	private NorvaLixController2 GetTargetBattleController()
	{
		//対象がいなければ「敵」ユニット一覧をtapTargetListへ設定する
		if (tapTargetList.Count == 0)
		{
			// The field now points to the manager's list object itself. If that list is empty, the
			// count check below returns null at once.
			tapTargetList = NorvaLixManager.Instance.enemyUnits;
		}

		//対象がすでにいない＝全部攻撃し終わっている
		if (attackedTargetList.Count == tapTargetList.Count)
		{
			// Equal counts mean every entry has been taken. With zero enemies both counts are 0,
			// so null is returned.
			return null;
		}

		//最短のターゲットを探し出す
		NorvaLixController2 retBC = null;
		// boundDis is only compared after retBC has been set, so its starting value never wins.
		float boundDis = 0f;
		// Distances are measured from teleportStartPos, not from the current position, so targets
		// are ranked by distance from where the run began.
		for (int i = 0; i < tapTargetList.Count; i++)
		{
			//n番目の相手のバトルコントローラ
			NorvaLixController2 bc = tapTargetList[i] as NorvaLixController2;

			//存在しないか動作中でなければスキップ
			if (bc == null)
			{
				continue;
			}
			if (!bc.IsRunning())
			{
				continue;
			}

			//本処理内で既に攻撃しているならスキップ
			if (attackedTargetList.Contains(bc.GetID()))
			{
				continue;
			}
			
			//テレポート開始地点から敵との距離を求める
			float dis = Vector3.Distance(teleportStartPos, bc.myTransform.position);
			
			//暫定値がないか比較用値より近いなら更新
			if (retBC == null || dis < boundDis)
			{
				//暫定値として返す
				retBC = bc;
				boundDis = dis;
			}
		}

		//ターゲットへ攻撃したリストに登録する
		if (retBC != null)
		{
			// The ID is stored rather than the controller, to match the Contains(bc.GetID()) check
			// in the loop.
			attackedTargetList.Add(retBC.GetID());
		}

		return retBC;
	}

	/// <summary>
	/// タップスキル処理終了時の後始末
	/// </summary>
	private void EndTapSkill()
	{
		//フラグだけ先に変更
		isTapSkillRunning = false;

		//Hit判定を戻す
		SetColliderHit(true);

		//対象を変える
		SetDirMode(NorvaLix.DirMode.TargetEnemy, true);

		//テレポートしていた場合は座標リセット
		teleportStartPos = Vector3.zero;

		//ターゲットリストを消す
		attackedTargetList.Clear();

		//反射無視フラグを解除する
		SetInvalidReflectDamage(false);
	}

	/// <summary>
	/// 通常スキル取得
	/// </summary>
	/// <param name="index"></param>
	public override void GoNormalSkill(int index, bool isMain)
	{
		// Every branch below assigns a name, so this starting value is always replaced.
		string skillName = string.Empty;

		//必殺スキルの方向判定
		if (CheckRightDirection())
		{
			//通常スキル

			//超大好物クリームキャンディ
			if (CheckPowerUpSweets())
			{
				// Forward plus sweets uses the large array; the three other cases use the normal
				// or left arrays.
				skillName = largeAttackSkillNames[index];
			}

			//通常スキル
			else
			{
				skillName = normalSkillNames[index];
			}
		}
		else
		{
			// 後ろ向きのスキル

			//超大好物クリームキャンディ
			if (CheckPowerUpSweets())
			{
				skillName = leftLargeAttackSkillNames[index];
			}

			//通常スキル
			else
			{
				skillName = leftNormalSkillNames[index];
			}
		}
		//スキル発生（メインスキル）
		goSkill(skillName, isMain, false);
	}

	//-=-=-=-=-=-=-=-=-=-
	//プログラムトリガーイベント

	/// <summary>
	/// プログラムトリガー通知
	/// ルール・ブレイカーの成否を渡す（trueならタップ攻撃後のクールタイムを延長する）
	/// </summary>
	/// <param name="result"></param>
	public void NotifyRuleBreakerResult(bool result)
	{
		//ルール・ブレイカー成否を渡す
		ruleBreakerResult = result;
	}

	/// <summary>
	/// 再挑戦時のログ巻き戻し通知
	/// </summary>
	public override void NotifyBattleRetry()
	{
		// The base rewind runs first, then the tap state and flags are reset.
		base.NotifyBattleRetry();

		//タップ攻撃終了処理
		EndTapSkill();
	}

	/// <summary>
	/// プログラムイベント;バトル終了時
	/// </summary>
	public override void NotifyBattleDestroy()
	{
		// Tap flags and collider state are restored when the battle is torn down.
		base.NotifyBattleDestroy();

		//タップ攻撃終了処理
		EndTapSkill();
	}
}
