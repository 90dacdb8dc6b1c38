/*
 * Spawns one asset per run at a point along a direction vector. The asset is picked from
 * spawnAssetNames according to spawnMode. CalcSpawnPositionAndRotation supplies the base point and
 * rotation, an optional random tilt is added, and the vector length is random between the min and
 * max, multiplied by the skill scale and extended by the target radius. Spawn then either launches
 * the asset as a main or parallel skill through the skill manager, or creates a pooled bullet that
 * copies the owner's stats and target. The spawn index persists across runs, and OnDrawGizmos
 * draws the same base and direction in the scene view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ベクトルの指定された方向に生成する
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillVectorSpawnElement")]
public class BriterenSkillVectorSpawnElement : BriterenSkillBaseElement2 
{
	// スポーンインデックスなし
	private int spawnIndex = -1;

	/// <summary>
	/// Loop wraps back to 0, Clamp stays on the last name, and Random picks any index each run.
	/// </summary>
	[System.Serializable]
	public enum SpawnMode : int
	{
		Loop = 0,       // ループ
		Clamp,          // スポーンし切ったらそこで終わる
		Random,         // ランダム
	}
	// スポーンモード
	public SpawnMode spawnMode;

	[System.Serializable]
	public enum SpawnType : int
	{
		/// <summary>
		/// Bullet is given the value 10, so serialized data stores 10 for it and not 2.
		/// </summary>
		ParallelSkill = 0,
		MainSkill,
		Bullet = 10,    // ビヘイビア
	}
	// 生成タイプ
	public SpawnType spawnType;

	[System.Serializable]
	public enum SpawnBasePosition : int
	{
		SkillCenter = 0,				// スキルの中心
		SkillTargetPosition,			// スキルの対象
		ParentCharacterCenter,			// 親キャラクタの中心
		ParentCharacterTargetPosition,	// 親キャラクタの対象
	}
	// 生成の基準となる座標位置
	public SpawnBasePosition spawnBasePosition;

	// 回転を指定された角度でランダムにする
	public float  rotationRandomAngle;
	// スポーンするベクトルの長さ
	public float minVectorLength = 5.0f;
	/// <summary>
	/// Lengths are in world units before the skill scale and target radius are applied.
	/// </summary>
	public float maxVectorLength = 15.0f;
	// 対象の半径をベクトルの長さに足し込む
	public bool addTargetRadius = true;



	[System.Serializable]
	public enum SpawnScaleType : int
	{
		SkillScale = 0,	// スキルの大きさと合わせる
		None,			// スケールしない
	}
	// スポーンオブジェクトのスケール
	public SpawnScaleType spawnScaleType;

	// 親キャラクタの攻撃力をコピーする
	public bool copyAtkPower = true;


	[System.Serializable]
	public enum SpawnDirectionMode : int
	{
		SkillCenter = 0,// スキルの中心方向
		None,			// 方向を指定しない
	}
	// スポーンオブジェクトの方向
	public SpawnDirectionMode spawnDirectionMode;

	/// <summary>
	/// Decides which target information from the parent skill is copied onto the spawned skill or
	/// bullet in Spawn.
	/// </summary>
	private enum SpawnObjectSetType : int
	{
		None = 0,			// 無し
		TargetData,			// ターゲットデータを変える(current update/List)
		TargetId,			// ターゲットのIDを変える(Id player/enemy1-5)
		TargetIdAndNode,	// ターゲットのIDとノードを変える
	}
	// スポーンオブジェクト変更方法
	[SerializeField]
	private SpawnObjectSetType spawnObjectSetType;

	public string[] spawnAssetNames;




	//
	// ソースコードに表示記号(Sceneでのみ表示される)を描く
	//
	// @return none.
	//
	void OnDrawGizmos()
	{
		// Outside play mode the gizmo uses the element's own position and forward direction.
		Vector3 dir = transform.forward;
		Vector3 start = transform.position;

		if (Application.isPlaying)
		{
			Quaternion rot = Quaternion.identity;
			float radius = 0.0f;
			// During play the gizmo uses the same base calculation as RunElement, without the
			// random tilt or the target radius. The gray line covers 0 to the max length, and the
			// cyan line marks the min-to-max band.
			CalcSpawnPositionAndRotation(out start, out rot, out radius);
			dir = rot * Vector3.forward;
		}

		Gizmos.color = Color.gray;
		Gizmos.DrawLine(start, start + dir * maxVectorLength);

		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(start + dir * minVectorLength, start + dir * maxVectorLength);
	}


	//
	// 子要素のアセットバンドルを取得する
	//
	// @return none.
	//
	public override void GetAssetBundles(System.Collections.ArrayList abnames)
	{
		if (spawnAssetNames != null)
		{
			foreach (string abname in spawnAssetNames)
			{
				abnames.Add(abname);
			}
		}
	}


	//
	// 要素の実行
	//
	// @return  none.
	//
	public override void RunElement()
	{
		// 回復中は処理しない
		if (recoveryFlag)
		{
			return;
		}

		// データ破損に関する処理
		if (spawnAssetNames.Length == 0)
		{
			return;
		}
		// 一回しか処理しないフラグが立っているなら処理しない
		if (onceFlag)
		{
			return;
		}

		// モードで場合分け
		switch (spawnMode)
		{
		// With three names, Loop produces the indices 0, 1, 2, 0, 1, and so on.
		case SpawnMode.Loop:
			spawnIndex++;
			if (spawnIndex >= spawnAssetNames.Length)
			{
				spawnIndex = 0;
			}
			break;
		// With three names, Clamp produces 0, 1, 2, 2, 2, and so on, repeating the last asset.
		case SpawnMode.Clamp:
			spawnIndex++;
			if (spawnIndex >= spawnAssetNames.Length)
			{
				spawnIndex = spawnAssetNames.Length - 1;
			}
			break;
		case SpawnMode.Random:
			// The int Range excludes its upper bound, so the index falls between 0 and Length-1.
			spawnIndex = UnityEngine.Random.Range(0, spawnAssetNames.Length);
			break;
		}

		// スポーンオブジェクトの名前
		string spawnObjectName = spawnAssetNames[spawnIndex];

		// スポーンオブジェクトのスケール設定
		float boneScale = 1.0f;      // スケールなし
		// boneScale stays 1 when there is no skill manager or when spawnScaleType is None.
		if (parentSkillManagerScr != null && spawnScaleType == SpawnScaleType.SkillScale)
		{
			boneScale = parentSkillManagerScr.GetSkillScale();
		}



		// 回転角情報が負だったら回転角情報を反転しておく
		if (rotationRandomAngle < 0.0f)
		{
			// The field itself is made positive, so the change persists for later runs and in the
			// inspector.
			rotationRandomAngle = -rotationRandomAngle;
		}


		// 生成座標と回転角
		Vector3 spawnPosition = Vector3.zero;
		// 生成回転角
		Quaternion spawnRotation = Quaternion.identity;

		// 対象半径
		float targetRadius = 0.0f;

		// 生成に使うデータを計算する
		CalcSpawnPositionAndRotation(out spawnPosition, out spawnRotation, out targetRadius);

		// ランダム回転を計算する
		// 回転角度の指定があるならランダム角度を加える
		if (rotationRandomAngle != 0.0f)
		{
			// Multiplying on the right turns about the base rotation's own X axis, which tilts the
			// spawn vector up or down. For example, an angle of 30 gives a tilt between -30 and 30
			// degrees.
			Quaternion randomRot = Quaternion.AngleAxis(UnityEngine.Random.Range(-rotationRandomAngle, rotationRandomAngle), Vector3.right);
			spawnRotation = spawnRotation * randomRot;
		}

		// ベクトルの長さランダムを計算する
		float vectorLength = UnityEngine.Random.Range(minVectorLength, maxVectorLength);

		// スポーンオブジェクトのスケールを乗じる
		if (spawnScaleType == SpawnScaleType.SkillScale)
		{
			// For example, min 5 and max 15 might pick 10, and a skill scale of 2 makes it 20.
			vectorLength *= boneScale;
		}

		// 対象の半径を考慮する
		if (addTargetRadius)
		{
			// Continuing the example, a target radius of 1.5 makes the final length 21.5.
			vectorLength += targetRadius;
		}

		// ベクトルを計算する
		Vector3 vector = Vector3.forward * vectorLength;
		// The final length lies along the base rotation's forward direction, so the offset points
		// wherever the base and tilt rotations face.
		vector = spawnRotation * vector;

		// 生成座標を計算する
		Vector3 pos = spawnPosition + vector;

		// スポーンオブジェクトの回転角を指定する
		Quaternion objectRotation = myTransform.rotation;

		// 回転方向でスポーンオブジェクトの回転角を指定する
		if (spawnDirectionMode == SpawnDirectionMode.SkillCenter)
		{
			// Turns the element's rotation so the spawned object's forward runs along -vector,
			// facing back toward the base point.
			Quaternion rot = Quaternion.FromToRotation(myTransform.forward, -vector);
			objectRotation = rot * objectRotation;
		}
		else
		{
			// In None mode the object spawns with identity rotation, not the element's rotation.
			objectRotation = Quaternion.identity;	// 回転角をリセット
		}

		// 生成する
		Spawn(spawnObjectName, pos, objectRotation, boneScale);
	}


	//
	// 生成する座標と回転角を計算する
	// 親キャラクタが無いの時は自分の座標と回転角
	// 
	// @param[out] pos 出力位置
	// @param[out] rot 出力回転
	// @param[out] radius 対象半径
	// @return none.
	//
	private void CalcSpawnPositionAndRotation(out Vector3 pos, out Quaternion rot, out float radius)
	{
		// 自分の座標と回転
		pos = myTransform.position;
		// The element's own position and rotation are the defaults. They remain in use for the
		// SkillCenter base, and also when a target cannot be resolved.
		Quaternion baseRotation = myTransform.rotation;
		rot = baseRotation;

		// When a parent controller exists, radius comes from it for every base type. Without a
		// parent it is fixed at 1.
		if (parentBattleController != null)
		{
			// 対象半径を指定する
			radius = parentBattleController.GetTargetRadius();

			// 親キャラクタの中心
			if (spawnBasePosition == SpawnBasePosition.ParentCharacterCenter)
			{
				pos = parentBattleController.GetTargetPoint();

				// 回転方向でスポーンオブジェクトの回転角を指定する
				if (spawnDirectionMode == SpawnDirectionMode.SkillCenter)
				{
					rot = parentBattleController.myTransform.rotation;
					// For ParentCharacterCenter, the parent's rotation is composed to the right of
					// the element's rotation.
					rot = baseRotation * rot;
				}
			}
			// 親キャラクタの対象
			else if (spawnBasePosition == SpawnBasePosition.ParentCharacterTargetPosition)
			{
				int targetID = parentBattleController.GetEnemyTargetID();

				// If the target ID is 0 or unknown, pos, rot and radius keep the values already
				// set above.
				GetCharacterCenterAndRotation(targetID, ref pos, ref rot, ref radius);

				// 回転方向でスポーンオブジェクトの回転角を指定する
				if (spawnDirectionMode == SpawnDirectionMode.SkillCenter)
				{
					rot = baseRotation * rot;
				}
				else
				{
					rot = baseRotation;
				}
			}
			// スキルの対象
			else if (spawnBasePosition == SpawnBasePosition.SkillTargetPosition)
			{
				int targetId = parentSkill.GetSkillTargetId();

				GetCharacterCenterAndRotation(targetId, ref pos, ref rot, ref radius);

				// 回転方向でスポーンオブジェクトの回転角を指定する
				if (spawnDirectionMode == SpawnDirectionMode.SkillCenter)
				{
					// In this branch the element's rotation is composed to the right of the
					// target's rotation, the reverse order of the ParentCharacterTargetPosition
					// branch.
					rot = rot * baseRotation;
				}
				else
				{
					rot = baseRotation;
				}
			}
		}
		else
		{
			radius = 1.0f;
		}
	}


	// 指定IDのキャラクタの中心座標と回転角を取得する
	//
	// @retrun none.
	//
	private void GetCharacterCenterAndRotation(int id, ref Vector3 pos, ref Quaternion rot, ref float radius)
	{
		// An ID of 0 is treated as no target, and the ref values are left unchanged.
		if (id != 0)
		{
			NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(id);
			if (bc != null)
			{
				bc.GetTargetPointAndRadius(out pos, out radius);
				rot = bc.myTransform.rotation;
			}
		}
	}


	// スポーンを実行する
	//
	// @param[in] assetPath アセットパス
	// @param[in] pos 生成座標
	// @param[in] rot 生成回転角
	// @param[in] scl スケール
	//
	// @retrun none.
	//
	private void Spawn(string assetPath, Vector3 pos, Quaternion rot, float scl)
	{
		// Both skill spawn types go through parentSkillManagerScr and are skipped when it is
		// absent.
		if (spawnType == SpawnType.ParallelSkill || spawnType == SpawnType.MainSkill)
		{
			if (parentSkillManagerScr != null)
			{
				BriterenSkillManager2 skillManager = parentSkillManagerScr;
				NorvaLixController2 battleController = GetBattleController();

				// The attack power, attribute, critical and hit values passed to the skill come
				// from this element's battle controller.
				float atkPower = battleController.GetAtkPower();
				
				GameObject effectObject = null;
				if (spawnType == SpawnType.MainSkill)
				{
					effectObject = skillManager.ExecMainAssetPoolSkill(pos, rot, GetTopOwnerID(), skillManager.GetID(), assetPath, atkPower, battleController.GetAtkAttribute(), battleController.GetAtkCriticalPower(), battleController.GetAtkHitRitu(), 0);
				}
				else if (spawnType == SpawnType.ParallelSkill)
				{
					effectObject = skillManager.ExecParallelAssetPoolSkill(pos, rot, GetTopOwnerID(), skillManager.GetID(), assetPath, atkPower, battleController.GetAtkAttribute(), battleController.GetAtkCriticalPower(), battleController.GetAtkHitRitu(), 0);
				}

				// Target data is copied only when a skill object was returned and has a GoeSkill2
				// component.
				if (effectObject != null && spawnObjectSetType != SpawnObjectSetType.None)
				{
					GoeSkill2 skill = effectObject.GetComponent<GoeSkill2>();
					if (skill != null)
					{
						switch (spawnObjectSetType)
						{
						case SpawnObjectSetType.TargetData:
							skill.SetSkillTargetId(parentSkill.GetSkillTargetId());
							skill.SetSkillTargetPosition(parentSkill.GetSkillTargetPosition());
							break;
						case SpawnObjectSetType.TargetId:
							skill.SetSkillTargetId(parentSkill.GetSkillTargetId());
							break;
						case SpawnObjectSetType.TargetIdAndNode:
							skill.SetSkillTargetId(parentSkill.GetSkillTargetId());
							skill.SetSkillTargetNode(parentSkill.GetSkillTargetNode());
							break;
						default:
							break;
						}
					}
				}
			}
		}
		else if (spawnType == SpawnType.Bullet)
		{
			// For Bullet, the spawned object must carry a NorvaLixController2; its parent,
			// layer, scale and attack stats are copied from this skill's owners.
			GameObject orgGameObject = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, assetPath) as GameObject;
			// The pooled instance is created from the asset found under myGameObject's asset
			// lookup, at the computed position and rotation.
			GameObject spawnedObject = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, orgGameObject, pos, rot);
			
			if (spawnedObject != null)
			{
				NorvaLixController2 endless = spawnedObject.GetComponent<NorvaLixController2>();
				endless.GetSkillManager().SetTopOwnerID(GetTopOwnerID());

				// The bullet is reparented under the shared battle objects node, so it does not
				// move with the spawner.
				endless.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
				
				// 親と同じレイヤーにする
				spawnedObject.layer = parentSkillManagerScr.myGameObject.layer;
				
				// The uniform scale equals boneScale, so it is 1 unless the SkillScale type
				// applied the skill's scale.
				endless.myTransform.localScale = new Vector3(scl, scl, scl);

				endless.GetSkillManager().SetSkillScale(scl);
				// Without a parent battle controller the bullet keeps its own attack, hit,
				// attribute and parent settings.
				if (parentBattleController != null)
				{
					if (copyAtkPower)
					{
						// 親キャラクタの攻撃力をコピーする
						endless.atkPower = parentBattleController.GetAtkPower();
					}

					endless.hitRituPower = parentBattleController.GetAtkHitPower();
					endless.SetParentBattleController(parentBattleController);
					endless.attributeType = parentBattleController.GetAtkAttribute();
				}

				// 親の対象情報を更新する。
				switch(spawnObjectSetType)
				{
				case SpawnObjectSetType.TargetData:
					endless.SetEnemyTargetData(parentSkill.GetSkillTargetId());
					break;

				case SpawnObjectSetType.TargetId:
					endless.SetEnemyTargetID(parentSkill.GetSkillTargetId());
					break;

				// The target node can be handed only to a GoeExBulletBattleController. When the
				// parent skill has no node, the bullet falls back to the full target data for that
				// ID.
				case SpawnObjectSetType.TargetIdAndNode:
					{
						endless.SetEnemyTargetID(parentSkill.GetSkillTargetId());
						Transform tgtNode = parentSkill.GetSkillTargetNode();
						if (tgtNode != null)
						{
							GoeExBulletBattleController exbullet = endless as GoeExBulletBattleController;
							if (exbullet != null)
							{
								exbullet.SetTargetTransform(tgtNode);
							}
						}
						else
						{
							endless.SetEnemyTargetData(parentSkill.GetSkillTargetId());
						}
					}
					break;

				default:
					break;
				}
			}
		}
	}
}
