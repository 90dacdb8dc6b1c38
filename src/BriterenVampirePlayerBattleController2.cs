/*
 * Extends the player battle controller with a drain counter that rises on each hit or kill once a
 * tap or normal skill has run, capped per skill level. The counter scales attack power through a
 * per-level rate table and picks fallback skill assets by index. Each increment queues a small
 * bat, which a coroutine spawns under a rotation-locked parent and places from a fixed position
 * table. Modes that pause movement turn gravity off, raise drag and keep a looping hover effect
 * alive, and other modes restore them. Death and retry clear the counter and bats, and
 * Resume/Recovery store the counter under a key suffix and rebuild the bats from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 吸血鬼固有処理
/// </summary>
[ExecuteInEditMode]
public class BriterenVampirePlayerBattleController2 : BriterenPlayerBattleController2 {

    /// <summary>
    /// 浮遊期間中使う常時発動スキル名（非同期エフェクト）
    /// </summary>
	public string hoveringSkillName;

	// 浮遊中フラグ
	private bool hoveringFlag;
	// 浮遊スキルインスタンス
	private GameObject nowHoveringSkillObject;

	// 現在のコウモリ数
	private int AtkDrainPower;

	/// <summary>
	/// コウモリ最大数
	/// </summary>
	public int[] AtkDrainPowerCounts;

	// コウモリ（攻撃力{ドレイン、スキル倍率）最大ドレイン値
	private int maxAtkDrainPower;

	// コウモリのプレハブ
	public GameObject BatPrefab;

	public Transform BatCenterTransform;
	public Transform BatRotationTransform;

	// 透明かどうか
	private bool isAlpha;
	// コウモリ出現時のスキル名
	public string SmallBatAppearanceSkillName;

	/// <summary>
	/// Spawned bats in spawn order: sortBat gives entry i the position BatPos[i], and
	/// removeBatObject takes from the front.
	/// </summary>
	private List<Transform> BatTransforms = new List<Transform>();

	/// <summary>
	/// Local positions under BatRotationTransform, assigned by list index rather than by bat
	/// identity.
	/// </summary>
	public Vector3[] BatPos = {
		new Vector3(-5f,  -0.3f ,0.7f),
		new Vector3( 5f,   0.2f ,-1f),

		new Vector3( 5f,   0.6f ,-0.2f),
		new Vector3( 5f,  -0.5f ,-0.4f),

		new Vector3(-5f,  -0.9f ,1.6f),
		new Vector3(-5f,   0.8f ,0.5f),

		new Vector3(-5f,   1.4f ,0.2f),
		new Vector3( 5f,   1.2f ,1.6f),

		new Vector3(-5f,   1.0f ,-1.4f),
		new Vector3( 5f,  -0.7f ,-1.3f),
	};

	public float SmallBatSize = 0.2f;
	/// <summary>
	/// Delay before AddSmallBatCoroutine spawns its first queued bat.
	/// </summary>
	public float WaitBatAddEffectTime = 0.3f;
	/// <summary>
	/// Pause between consecutive queued bats in AddSmallBatCoroutine.
	/// </summary>
	public float IntervalBatAddEffectTime = 0.2f;

	// 増加するバットの数
	private int AddSmallBatCount;

	public string[] VampireTapSkillName;
	public string[] VampireNormalSkillName;

	/// <summary>
	/// Added to addRigidbodyDrag while movement is paused, damping drift while gravity is off.
	/// </summary>
	public float horizonLockDrag = 1f;

	// 吸血鬼スキルを実行したかどうか
	private bool ExecVampireSkill;

	/// <summary>
	/// 使用するアセットバンドル名を追加
	/// </summary>
	/// <param name="abnames">Abnames.</param>
	protected override void getAssetBundleNames(ArrayList abnames) {
		base.getAssetBundleNames(abnames);
		abnames.Add(hoveringSkillName);
		abnames.Add(SmallBatAppearanceSkillName);

		if (VampireTapSkillName != null) {
			foreach (string name in VampireTapSkillName) {
				abnames.Add(name);
			}
		}
		if (VampireNormalSkillName != null) {
			foreach (string name in VampireNormalSkillName) {
				abnames.Add(name);
			}
		}
	}

	/// <summary>
	/// Re-applies the gravity and drag chosen for the current mode every frame, so values changed
	/// elsewhere are pulled back; Shot mode returns early and leaves the physics as it is.
	/// </summary>
	protected override void Update() {
		base.Update();

		// 移動不可能なとき
		bool pauseFlag = false;
		switch(nowMode) {
			// スキル２開始～終了
			case NorvaLix.CharaMode.HitSkill:
			case NorvaLix.CharaMode.TapSkill:
				// スタンバイ中（メインにすると戻る
			case NorvaLix.CharaMode.Standby:
			case NorvaLix.CharaMode.SecondSkill:
			case NorvaLix.CharaMode.FrontBackStep:
			case NorvaLix.CharaMode.Win:
			case NorvaLix.CharaMode.Lose:
				pauseFlag = true;
				break;
			case NorvaLix.CharaMode.Shot:
				// 例外
				return;
		}

		if (pauseFlag) {
			if(myRigidbody.useGravity) {
				myRigidbody.useGravity = false;
			}
			// Drag is only written when it differs from the target value.
			if (myRigidbody.drag != horizonLockDrag + addRigidbodyDrag) {
				myRigidbody.drag = horizonLockDrag + addRigidbodyDrag;
			}
		} else {
			if (!myRigidbody.useGravity) {
				myRigidbody.useGravity = true;
			}
			// 抵抗力
			if (myRigidbody.drag != addRigidbodyDrag) {
				myRigidbody.drag = addRigidbodyDrag;
			}
		}
	}

    protected override void LateUpdate() {
		base.LateUpdate();

		// 回転させない
		if (BatRotationTransform) {
			// Resetting world rotation each late update keeps the bats from turning with the
			// character.
			BatRotationTransform.rotation = Quaternion.identity;
			BatRotationTransform.Rotate(0f, 0f, 0f);
		}
	}

	/// <summary>
	/// いろんなモードが切り替わったときに呼ばれる
	/// </summary>
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
		// Mode-specific effects: Standby also clears ExecVampireSkill so hits stop feeding the
		// counter until the next skill, Dead/DeadOut zero the counter and destroy bats, and
		// RouletteWait only clears the flag; every non-hovering mode falls to the else branch and
		// restores gravity and drag.
		base.battleChangeMode(oldmode);

		// 浮遊させるかどうか
		bool hoveringPause = false;
		switch(nowMode) {
			// スキル２開始～終了
			case NorvaLix.CharaMode.HitSkill:
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.SecondSkill:
			case NorvaLix.CharaMode.FrontBackStep:
			case NorvaLix.CharaMode.Win:
			case NorvaLix.CharaMode.Lose:
				hoveringPause = true;
				break;
			// 死亡時はバットを初期化
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.DeadOut:
				AtkDrainPower = 0;
				AddSmallBatCount = 0;
				removeAllBatObject();
                break;
			// スタンバイ中（メインにすると戻る
			case NorvaLix.CharaMode.Standby:
				hoveringPause = true;
				ExecVampireSkill = false;
				break;
			// ルーレット時は吸血鬼スキルを解除
			case NorvaLix.CharaMode.RouletteWait:
				ExecVampireSkill = false;
                break;
		}

		if (hoveringPause) {
			myRigidbody.drag = horizonLockDrag + addRigidbodyDrag;
			myRigidbody.useGravity = false;
			SetHoveringSkill();
		} else {
			ResetRigidbodyDrag();
			myRigidbody.useGravity = true;
			ClearHoveringSkill();
		}
    }


	/// <summary>
	/// ドラキュラ浮遊スキル実行
	/// </summary>
	public void SetHoveringSkill() {
		// Keeps at most one hover effect; calls while one exists do nothing.
		if (nowHoveringSkillObject == null && !string.IsNullOrEmpty(hoveringSkillName)) {
			nowHoveringSkillObject = mySkillManager.ExecParallelAssetPoolSkill(hoveringSkillName);
		}
	}

	/// <summary>
	/// ドラキュラ浮遊スキル終了
	/// </summary>
	public void ClearHoveringSkill() {
		if (nowHoveringSkillObject) {
			GoeSkill2 skillScr = nowHoveringSkillObject.GetComponent<GoeSkill2>();

			if (skillScr) {
				skillScr.EndSkill();
			}
			// Cleared even without a BriterenSkill2 component, so the next hover can start a fresh
			// effect.
			nowHoveringSkillObject = null;
		}

	}


	/// <summary>
	/// αアニメ設定
	/// </summary>
	public override void SetAlphaAnimation(float alpha, float animeTime, bool no2) {
		base.SetAlphaAnimation(alpha, animeTime, no2);

		if (BatRotationTransform) {
			if (alpha == 0f) {
				// Hiding skips the fade time and deactivates the bats almost at once.
				StartCoroutine(WaitBatAlpha(alpha, 0.0001f));
			} else {
				StartCoroutine(WaitBatAlpha(alpha, animeTime));
			}
		}
	}

	/// <summary>
	/// alpha値の取得
	/// アニメーションが終わったらアルファする
	/// </summary>
	private IEnumerator WaitBatAlpha(float alpha, float animeTime) {
		// コウモリの透明かをチェック
		if (alpha == 0f) {
			// Set before the wait so a bat spawned during the wait already starts hidden.
			isAlpha = true;
		} else {
			isAlpha = false;
		}

		yield return new WaitForSeconds(animeTime);

		for (int i=0; i < BatTransforms.Count; i++) {
			if(BatTransforms[i]) {
				GameObject obj = BatTransforms[i].gameObject;
				if(alpha == 0f) {
					obj.SetActiveRecursively(false);
				} else {
					obj.SetActiveRecursively(true);
				}
			}
		}

		// コウモリが透明じゃなくバット追加分がある場合はコルーチンをならしとく
		if (!isAlpha && AddSmallBatCount > 0) {
			// This is the only place the spawn coroutine is started, so bats queued by hits appear
			// only after a non-zero alpha animation.
			StartCoroutine(AddSmallBatCoroutine());
		}
	}

	/// <summary>
	/// コウモリを順に追加する
	/// </summary>
	private IEnumerator AddSmallBatCoroutine() {
		// コルーチン待ち
		yield return new WaitForSeconds(WaitBatAddEffectTime);

		// 小さいAvatarがダメージ増に応じて追加していく
		while (AddSmallBatCount > 0) {
			// Decrementing before spawning lets a second coroutine sharing the counter spawn only
			// what is still queued.
			AddSmallBatCount--;
			addBatObject();
			// 追加間隔を待つ
			yield return new WaitForSeconds(IntervalBatAddEffectTime);
		}

		// バットの追加終了
		AddSmallBatCount = 0;
	}

	/// <summary>
	/// 攻力計算
	/// </summary>
	public override float GetAtkPower() {
		// Clamps the drain count to the last entry of this skill level's rate row; e.g. drain 5
		// with a 4-entry row uses index 3. skillLevel must be at least 1.
		int addAtkBaseIndex = AtkDrainPower;
		if (addAtkBaseIndex >= GoeDynamicStatusManager.Instance.VampireAtkPowerRate[skillLevel-1].Length) {
			addAtkBaseIndex = GoeDynamicStatusManager.Instance.VampireAtkPowerRate[skillLevel-1].Length -1;
		}
		// Result is (base attack × drain rate + buff) × power-up multiplier.
		float newAtk = (base.GetAtkPower() * GoeDynamicStatusManager.Instance.VampireAtkPowerRate[skillLevel-1][addAtkBaseIndex] + GetatkBuffPower()) * GetatkPowerUp();
		return newAtk;
	}

	public override void NotifyKill(int targetID, bool weak) {
		base.NotifyKill(targetID, weak);
		UpdateAtkDrainPower();
	}

	public override void NotifyHitDamage(int targetID, float alldamage, float turedamage, bool weak) {
		base.NotifyHitDamage(targetID, alldamage, turedamage, weak);
		UpdateAtkDrainPower();
	}


	/// <summary>
	/// Counts only after a tap or normal skill has set ExecVampireSkill. The cap comes from
	/// AtkDrainPowerCounts[skillLevel-1], or 0 when out of range. Example: cap 3, drain 2 becomes 3
	/// and queues one bat; at 3 it becomes 4, clamps back to 3 and queues nothing.
	/// </summary>
	private void UpdateAtkDrainPower() {
		if (!ExecVampireSkill) return;

		// 最大値を取得してバットを進める
		maxAtkDrainPower = 0;
		int tmpskill = skillLevel-1;
		if (tmpskill >= 0 && tmpskill < AtkDrainPowerCounts.Length) {
			maxAtkDrainPower = AtkDrainPowerCounts[tmpskill];
		}

		AtkDrainPower += 1;
		if (AtkDrainPower > maxAtkDrainPower) {
			AtkDrainPower = maxAtkDrainPower;
		} else {
			// Avatarを追加する回数を増やす
			if(AtkDrainPower > 0) {
				AddSmallBatCount += 1;
			}
		}
	}

	/// <summary>
	/// バットを１つ追加
	/// </summary>
	private void addBatObject() {
		if (BatRotationTransform && BatPrefab) {
			GameObject obj = Instantiate(BatPrefab);
			if (obj) {
				Transform tf = obj.transform;

				// Parenting under BatRotationTransform makes the bat inherit the identity rotation
				// set in LateUpdate.
				tf.parent = BatRotationTransform;
				tf.localScale = new Vector3(SmallBatSize, SmallBatSize, SmallBatSize);
				tf.localEulerAngles = Vector3.zero;

				BatTransforms.Add(tf);

				// BatAvatarをとってくる
				BriterenAvatar batAvatar = obj.GetComponent<BriterenAvatar>();

				// Re-places every bat by index, including the new one.
				sortBat();

				// A bat spawned while the character is transparent starts hidden.
				if (isAlpha) {
					obj.SetActiveRecursively(false);
				}

				// 出現スキルを実行する
				BriterenSkillManager2 skillManager = obj.GetComponent<BriterenSkillManager2>();
				// Throws if the prefab lacks BriterenSkillManager2.
				skillManager.ExecParallelAssetPoolSkill(SmallBatAppearanceSkillName);
			}
		}
	}

	/// <summary>
	/// バットを１つ削除
	/// </summary>
	private void removeBatObject() {

		// Removes the oldest bat, then shifts the rest into lower position slots.
		if (BatTransforms.Count > 0) {
			Transform tf = BatTransforms[0];
			BatTransforms.RemoveAt(0);
			Destroy(tf.gameObject);
			sortBat();
		}
	}

	/// <summary>
	/// すべてのバットを消す
	/// </summary>
	private void removeAllBatObject() {
		if (BatRotationTransform) {
			// Detaches every child of BatRotationTransform, then destroys the bats tracked in the
			// list.
			BatRotationTransform.DetachChildren();
			for (int i=0; i < BatTransforms.Count; i++) {
				if (BatTransforms[i]) {
					GameObject removeobj = BatTransforms[i].gameObject;
					BatTransforms[i] = null;
					Destroy(removeobj);
				}
			}
			BatTransforms.Clear();
		}
	}



	/// <summary>
	/// バットの配置変更
	/// </summary>
	private void sortBat() {
		int batCount = BatTransforms.Count;

		if (batCount > 0) {
			for (int i=0; i < batCount; i++) {
				BatTransforms[i].localPosition = BatPos[i];
			}
		}
	}


	/// <summary>
	/// タップスキルのゴー
	/// </summary>
	public override void GoTapSkill(int index) {
		// タップスキル処理
		string skillName = null;
		if (myAvatar) {
			skillName = myAvatar.GetTapSkillAssetName(index);
		}
		// An avatar-supplied asset name wins; otherwise the drain count indexes
		// VampireTapSkillName, so more bats pick a later entry, and an out-of-range count leaves
		// the name null.
		if(skillName == null && VampireTapSkillName != null && AtkDrainPower >= 0 && AtkDrainPower < VampireTapSkillName.Length) {
			skillName = VampireTapSkillName[AtkDrainPower];
		}

		goSkill(skillName, true, false);
		
		//カメラ処理
		if (tapCameraMode != TapCameraMode.None) {
			Goe2DCameraController cameraScr = NorvaLixManager.Instance.GetCameraScr();
			if (cameraScr) {
				switch (tapCameraMode) {
					case TapCameraMode.AllCharacterCamera:
						cameraScr.SetAutoCameraToAllCharacter(0.6f, myTransform, 3f, false, false, Goe2DCameraController.EndLimitMode.None);
						break;
					case TapCameraMode.ZoomOut:
						// サイズ
						float newcameraZoomSize = Mathf.Max(cameraZoomSize, cameraScr.GetNowCameraSize());

						Vector3 newzoomOffset = new Vector3(0f, cameraZoomOffset.y, cameraZoomOffset.z);
						// Mirrors the offset when the character faces negative z.
						if (myTransform.forward.z < 0f) {
							newzoomOffset = -newzoomOffset;
						}

						newzoomOffset += myTransform.position;

						//指定位置へ0.6秒でカメラを移動
						cameraScr.SetAutoCameraToPosition(newzoomOffset, newcameraZoomSize, 0.6f, false, false);
						break;
				}
			}
		}

		// Set after the skill starts, so later hits and kills grow the counter.
		ExecVampireSkill = true;
	}


	/// <summary>
	/// 通常スキル実行
	/// </summary>
	/// <param name="index">通常スキル番号</param>
    public override void GoNormalSkill(int index, bool isMain) {
		string skillName = null;
		if (myAvatar) {
			skillName = myAvatar.GetNormalSkillAssetName(index, CheckRightDirection ());
		}
		// Same fallback as the tap skill: the drain count indexes VampireNormalSkillName when the
		// avatar gives no name.
		if(skillName == null && VampireNormalSkillName != null && AtkDrainPower >= 0 && AtkDrainPower < VampireNormalSkillName.Length) {
			skillName = VampireNormalSkillName [AtkDrainPower];
		}

		goSkill(skillName, isMain, false);
		ExecVampireSkill = true;
    }

	/// <summary>
	/// バトルのやり直し
	/// </summary>
	public override void NotifyBattleRetry() {
		base.NotifyBattleRetry();

		// 吸血鬼の特殊演出物
		AtkDrainPower = 0;
		AddSmallBatCount = 0;
		removeAllBatObject();
	}

	/// <summary>
	/// セーブ
	/// </summary>
	public override void Resume(string key) {
		// Only the drain count is stored, under key + "AtkDrainPower".
		NorvaLixResume rinstance = NorvaLixResume.Instance;
		rinstance.SetInt(key + "AtkDrainPower", AtkDrainPower);
	}

	/// <summary>
	/// 復帰
	/// </summary>
	public override void Recovery(string key) {
		NorvaLixResume rinstance = NorvaLixResume.Instance;
		// The restored count is clamped to the current level's cap and its bats are spawned at
		// once, skipping the coroutine; e.g. saved 5 with cap 3 gives 3 bats.
		AtkDrainPower = rinstance.GetInt(key + "AtkDrainPower");

		// 最大値を取得してバットを進める
		maxAtkDrainPower = 0;
		int tmpskill = skillLevel-1;
		if (tmpskill >= 0 && tmpskill < AtkDrainPowerCounts.Length) {
			maxAtkDrainPower = AtkDrainPowerCounts[tmpskill];
		}
		if (AtkDrainPower > maxAtkDrainPower) {
			AtkDrainPower = maxAtkDrainPower;
		}

		if (AtkDrainPower > 0) {
			AddSmallBatCount = AtkDrainPower;
		}

		for (int i=0; i < AddSmallBatCount; i++) {
			addBatObject();
		}
		AddSmallBatCount = 0;
	}

	/// <summary>
	/// コウモリ付与（デバッグ用
	/// </summary>
	public void ChangeAtkDrain(int power) {
		// removeAllBatObject empties the list when BatRotationTransform is set, so the loop then
		// adds bats until their count matches power.
		AtkDrainPower = power;
		removeAllBatObject();
		int batcount = BatTransforms.Count;
		while(batcount != AtkDrainPower) {
			if (batcount < AtkDrainPower) {
				addBatObject();
				batcount++;
			} else {
				batcount--;
				removeBatObject();
			}
		}
	}
}
