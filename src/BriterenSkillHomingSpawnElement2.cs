/*
 * Spawns one pooled object per run from a list of asset names at this element's pose, taken
 * relative to the skill manager unless inWorldSpace is set, with an optional random area offset
 * and random pitch. The new object's controller gets the top owner ID, the battle objects node as
 * parent, the manager's layer, the skill scale, and the parent's attack power, hit rate, attribute
 * and controller. When the parent is a pilot and the spawn is a bullet, a homing target is
 * searched and handed to the bullet's SetHomingTarget; the homing move element reads its start and
 * aim points from that same bullet controller type.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillHomingSpawnElement2")]
public class BriterenSkillHomingSpawnElement2 : BriterenSkillBaseElement2 {

	//===============================================================
	// Element共通
	//===============================================================

	public string[] spawnAssetNames;
	public enum SpawnMode {
		Loop,
		Clamp,
		Random
	};
	/// <summary>
	/// Loop cycles 0,1,2,0 for three names, Clamp gives 0,1,2,2, and Random picks any index with
	/// equal odds.
	/// </summary>
	public SpawnMode spawnMode = SpawnMode.Loop;
	public bool inWorldSpace = false;			// 回転、位置を絶対空間にするか
	/// <summary>
	/// Degrees of random pitch either way applied to each spawn; a negative value is made positive
	/// on the first run.
	/// </summary>
	public float rotationRandomAngle = 0.0f;	// スポーンする位置の回転角度

	/// <summary>
	/// Multiplies the manager's rigidbody velocity for non-kinematic spawns; the default 0 gives
	/// them zero velocity.
	/// </summary>
	public float forceMultiply = 0f;				// ミサイル乱れ飛び

	public bool copyAtkPower = true;

	// ホーミング射撃用奴！
	public float enemySearchRadius = 20f;
	/// <summary>
	/// Distance ahead of the pilot, multiplied by the skill scale, used as the aim point when no
	/// homing target is found.
	/// </summary>
	public float emptyTargetForwardLength = 20f;

	public bool isAreaSpawn = false;
	public bool copyOwnerEquipModel = false;

	// バレットだけ壁を透過しないための処理。バレットのみレイヤーを強制変更
	public bool throughWallWithoutBullet;

	//===============================================================
	// ゲーム用制御コード
	//===============================================================

	private int spawnIndex = -1;	// GameObjectPool作成用のインデックス

	// エリア外から打つやつ
	void OnDrawGizmos() {
		// Area mode draws the unit cube scaled by this transform, matching the box calcSpawnArea
		// samples; otherwise a 7-unit forward ray.
		if (isAreaSpawn) {
			Gizmos.color = Color.white;
			Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
			Gizmos.DrawWireCube (Vector3.zero, Vector3.one);
			Gizmos.matrix = Matrix4x4.identity;
		}
		else {
			Gizmos.color = Color.red;
			Vector3 toforward = Vector3.forward * 7f;
			Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
			Gizmos.DrawRay(Vector3.zero, toforward);
			Gizmos.matrix = Matrix4x4.identity;
		}
	}

	// アセットバンドルシートにセットする用のハンドル
	public override void GetAssetBundles(ArrayList abnames) {
		if (spawnAssetNames != null) {
			foreach (string nm in spawnAssetNames) {
				abnames.Add(nm);
			}
		}
	}

	// このスキルにかかる前に呼ばれるスキル初期化ハンドル
	private BriterenPilotPlayerBattleController2 pilotbc;	// ホーミングが取るためにパイロットの保存をしとく
	public override void SetupElement() {
		// Null unless the parent is a pilot, which turns off homing setup in RunElement.
		pilotbc = parentBattleController as BriterenPilotPlayerBattleController2;
	}

	// スキル実行中毎フレーム呼ばれる
	public override void RunElement() {
		if (recoveryFlag) return;	// リカバリー実行中は動かない
		if (spawnAssetNames.Length == 0) return;

		if (onceFlag) return;

		// スポーンするサンプルオブジェクトを得る
		switch (spawnMode) {
			case SpawnMode.Loop:
				spawnIndex += 1;
				if(spawnIndex >= spawnAssetNames.Length)
				{
					spawnIndex = 0;
				}
				break;
			case SpawnMode.Clamp:
				spawnIndex += 1;
				if(spawnIndex >= spawnAssetNames.Length)
				{
					spawnIndex = spawnAssetNames.Length - 1;
				}
				break;
			case SpawnMode.Random:
				spawnIndex = UnityEngine.Random.Range (0, spawnAssetNames.Length);
				break;
		}
		string assetname = spawnAssetNames[spawnIndex];

		// スポーンする位置の回転角度
		if (rotationRandomAngle < 0.0f) {
			rotationRandomAngle = - rotationRandomAngle;
		}

		Vector3 pos = this.myTransform.position;					// スポーンする位置
		Quaternion rot = this.myTransform.rotation;				// スポーンする位置

		// 親Transformが居たら、親空間で考える
		if (parentSkillManagerScr && ! inWorldSpace && parentSkillManagerScr) {
			rot = parentSkillManagerScr.myTransform.rotation * myTransform.localRotation;

			Vector3 spos = parentSkillManagerScr.myTransform.TransformDirection (myTransform.localPosition);
			spos.Scale(parentSkill.myTransform.localScale);
			pos = parentSkillManagerScr.myTransform.position + spos;
		}

		// エリア指定スポーン
		if (isAreaSpawn) {
			pos += calcSpawnArea();
		}

		// 回転角考慮
		if (rotationRandomAngle != 0.0f) {
			Quaternion addAngleRot = Quaternion.AngleAxis(UnityEngine.Random.Range(-rotationRandomAngle, rotationRandomAngle), Vector3.right );		// X軸んを考慮
			rot *= addAngleRot;
		}

		// スキルスケール
		float scl = 1;
		if (parentSkillManagerScr) {
			scl = parentSkillManagerScr.GetSkillScale ();
		}

		// オブジェクトを作る
		GameObject objsample = BriterenPatchManager.Instance.GetAssetBundleObject (myGameObject, assetname) as GameObject;	// サンプルを本物に変える

		GameObject newone = BriterenObjectPoolManager.Instance.CreatePooled (myGameObject,	objsample, pos, rot);	// スキル用にオブジェクトプールを作って
		if (newone) {
			// スキルの情報を複製
			NorvaLixController2 gbc = newone.GetComponent<NorvaLixController2> ();
			gbc.GetSkillManager ().SetTopOwnerID (GetTopOwnerID ());
			gbc.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;	// バトルノードの中に

			// レイヤー設定
			if (parentSkillManagerScr) {
				newone.layer = parentSkillManagerScr.myGameObject.layer;
			}
			// Applied after copying the manager's layer so it overrides the inherited value.
			if (throughWallWithoutBullet && newone.layer == 31) {
				newone.layer = 15;
			}

			// スケール設定
			gbc.myTransform.localScale = new Vector3(scl, scl, scl);
			gbc.GetSkillManager ().SetSkillScale (scl);


			// atkattribを合わせる
			if (parentBattleController) {
				if (copyAtkPower) {
					// ダメージは合わせる
					gbc.atkPower = parentBattleController.GetAtkPower ();
				}
				gbc.hitRituPower = parentBattleController.GetAtkHitPower ();
				
				gbc.SetParentBattleController (parentBattleController);
				
				gbc.attributeType = parentBattleController.GetAtkAttribute ();
			}

			// バレット移動力一緒
			if (gbc && parentSkillManagerScr) {
				Rigidbody parentrb = gbc.myRigidbody;
				if (parentrb && ! parentrb.isKinematic && parentSkillManagerScr.myRigidbody) {
					parentrb.velocity = parentSkillManagerScr.myRigidbody.velocity * forceMultiply;
				}
			}

			if (copyOwnerEquipModel) {
				CopyOwnerWeaponModel(gbc);
			}

			// 射撃方法に関する処理。
			if (pilotbc) {
				// ホーミング射撃！
				BriterenBulletBattleController2 bulletbc = gbc as BriterenBulletBattleController2;
				// A target is searched on every spawn, and the pilot's homing start, the aim point
				// and the pilot ID go to the bullet.
				if (bulletbc) {
					pilotbc.SearchHomingTarget(enemySearchRadius, emptyTargetForwardLength);
					Transform tts = pilotbc.GetHomingTarget();
					Vector3 ttp = Vector3.zero;
					if (tts) {
						ttp = tts.position;
					}
					else {
						// Example: forward length 20 and scale 2 aim 40 units ahead of the pilot.
						ttp = pilotbc.myTransform.position + pilotbc.myTransform.forward * emptyTargetForwardLength * scl;
					}
					bulletbc.SetHomingTarget(pilotbc.GetHomingStartPosition(), ttp, pilotbc.GetID());
				}
			}
		}
	}

	// スポーン箇所を計算
	private Vector3 calcSpawnArea() {
		// Returns a random offset inside the box spanned by half the local Y and Z scale along up
		// and forward; a Y scale of 4 gives up to 2 units either way, with no X offset.
		float areaY = myTransform.localScale.y / 2;
		float areaZ = myTransform.localScale.z / 2;
		Vector3 ypos = myTransform.up * UnityEngine.Random.Range(-areaY, areaY);
		Vector3 zpos = myTransform.forward * UnityEngine.Random.Range(-areaZ, areaZ);

		return ypos + zpos;
	}
}
