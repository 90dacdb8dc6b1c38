/*
 * Spawns pooled prefabs from a list of asset names and, when targets are in reach, tilts each
 * spawn toward one of them. A search gathers active, living enemies and players whose sphere is
 * inside a range and that lie between an upper and a lower limit line. It stores them nearest
 * first in two parallel lists, and a selection mode picks one per run. The pick becomes a
 * world-space pitch that is applied on top of the spawn's own pose. The spawned object takes
 * owner, layer, scale and attack values from the parent skill and battle controller. The search
 * runs at setup (or on the first run if none has happened) or before every run, by
 * targetSearchMode.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillTriangleRotationSpawnElement2")]
public class BriterenSkillTriangleRotationSpawnElement2 : BriterenSkillBaseElement2
{
	Quaternion initLocalRotation;

	// 検索の種類
	public enum TargetSelectMode
	{
		/// <summary>
		/// NearOnly always takes the nearest; NearToFar and FarToNear step through the sorted list
		/// and wrap; Random may repeat; RandomIgnoreOldSelect uses each index once per round before
		/// refilling.
		/// </summary>
		NearOnly = 0,
		NearToFar,
		Random,
		RandomIgnoreOldSelect,	// ランダムだが、前に選ばれたのは除外する

		FarToNear,
	}	

	public TargetSelectMode		targetSelectMode;

	// 検索の種類
	public enum TargetSearchMode {
		/// <summary>
		/// GenerateTime searches in SetupElement and reuses that list; RunTime searches again
		/// before each spawn.
		/// </summary>
		GenerateTime = 0,
		RunTime,
	}
	public TargetSearchMode		targetSearchMode;


	public BriterenSkillTriangleRotationSpawnElement2()
	{
		
	}


	/// <summary>
	/// Set by every search, even one that finds nothing or has no parent skill manager, so
	/// GenerateTime mode does not search again after that.
	/// </summary>
	bool			completeTargetSearch = false;
	public float	targetRange = 20.0f;
	public float	targetUpAngle = 45.0f;
	public float	targetDownAngle = 45.0f;
	/// <summary>
	/// When false, target radii count as zero for both the range test and the side tests.
	/// </summary>
	public bool		targetRadius = true;
	
	// 生成アバターの設定
	public string[]						spawnAssetNames;
	/// <summary>
	/// Starts at -1 so the first Loop or Clamp spawn uses the first name; it is never reset by a
	/// search.
	/// </summary>
	int									spawnIndex = -1;
	
	public enum SpawnMode {
		Loop = 0,
		Clamp = 1,
		Random = 2,
	}
	public SpawnMode 					spawnMode;
	public float						rotationRandomAngle = 0;

	public bool							copyAtkPower = true;
	public bool							throughWallWithoutBullet = false;
	

	int								runningCount = 0;
	
	/// <summary>
	/// Parallel lists: targetList holds target points and targetDistList the centre distance of the
	/// same entry; both are sorted together, nearest first.
	/// </summary>
	ArrayList						targetList = new ArrayList();
	ArrayList						targetDistList = new ArrayList();
	int								targetIndex = 0;
	
	/// <summary>
	/// Indices not yet used in the current RandomIgnoreOldSelect round; refilled when empty and
	/// cleared by each search.
	/// </summary>
	ArrayList						randomSelectList = new ArrayList();
	
	public override void GetAssetBundles(ArrayList abnames)
	{
		if (spawnAssetNames != null) {
			foreach (var each in spawnAssetNames) {
				abnames.Add(each);
			}
		}
	}

	/// <summary>
	/// Draws the forward range ray and the two limit lines. The limit lines use only the angles
	/// plus a 180° turn when facing -Z, as searchTarget does, and the range is drawn without the
	/// skill scale.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		var vector = Vector3.forward * targetRange;
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
		Gizmos.DrawRay(Vector3.zero, vector);
		
		// 反転時のもころころさせないと駄目…
		
		// 移動体は反転されないので
		Quaternion extraQuat = Quaternion.identity;
		if (transform.forward.z < 0.0f) {
			extraQuat = Quaternion.LookRotation(Vector3.back);
		}

		Gizmos.color = Color.cyan;
		Gizmos.matrix = Matrix4x4.TRS(transform.position, extraQuat * Quaternion.AngleAxis(-targetUpAngle, Vector3.right), transform.localScale);
		Gizmos.DrawRay(Vector3.zero, vector);
		
		Gizmos.matrix = Matrix4x4.TRS(transform.position, extraQuat * Quaternion.AngleAxis(targetDownAngle, Vector3.right), transform.localScale);
		Gizmos.DrawRay(Vector3.zero, vector);
		
		Gizmos.matrix = Matrix4x4.identity;
	}


	protected override void  Awake()
	{
		base.Awake();
		
		// 回転書き換えるので、戻すため
		initLocalRotation = myTransform.localRotation;
	}

	/// <summary>
	/// Both flags come from the base element; when either is set no search happens here.
	/// </summary>
	public override void SetupElement()
	{
		if (recoveryFlag) {
			return;
		}
		if (onceFlag) {
			return;
		}
		
		if (targetSearchMode == TargetSearchMode.GenerateTime) {
			searchTarget();
		}
	}
	
	public override void RunElement()
	{
		if (recoveryFlag) {
			return;
		}
		if (onceFlag) {
			return;
		}
		
		// 検索モードの切替
		if (targetSearchMode == TargetSearchMode.RunTime || !completeTargetSearch) {
			// Also runs in GenerateTime mode when SetupElement returned early, so a spawn never
			// picks from a list that was never built.
			searchTarget();
		}

		runningCount++;
		
		// Reset every run so that, with no target, the spawn keeps its unadjusted rotation. In
		// RunTime mode the search just reset targetIndex, so NearToFar always takes the nearest
		// and FarToNear the farthest.
		adjustRotatoin = Quaternion.identity;
		if (targetList.Count > 0) {
			float dist = 0.0f;
			var pos = choiceTarget(out dist);
			adjustRotation(pos, dist);
		}

		generatoObject();
	} 

	Quaternion		upQuat;
	Vector3			upVector;
	Quaternion		downQuat;
	Vector3			downVector;
		
		
	public bool directionFlip = false;
	
	
	/// <summary>
	/// World-space turn toward the chosen target, written by adjustRotation and left-multiplied
	/// onto the spawn rotation in generatoObject.
	/// </summary>
	Quaternion adjustRotatoin = Quaternion.identity;
	
	
	/// <summary>
	/// Zeroing x keeps the aim in the Y-Z plane, so the turn is a pitch only. The vector goes to
	/// GoePhysics with the limit vectors from the last search, swapped when facing -Z, and the turn
	/// is measured from forward or back to match the facing.
	/// </summary>
	void adjustRotation(Vector3 targetPos, float dist)
	{
		Vector3 vec = targetPos - myTransform.position;
		vec.x = 0;	// Z軸であるべき
		
		// 見てる方向次第では反転しないといか
		if (myTransform.forward.z >= 0.0f) {
			vec = GoePhysics.AdustVectorAxisX(vec, upVector, downVector);
			adjustRotatoin = Quaternion.FromToRotation(Vector3.forward, vec);
		} else {
			vec = GoePhysics.AdustVectorAxisX(vec, downVector, upVector);
			adjustRotatoin = Quaternion.FromToRotation(Vector3.back, vec);
		}
	}



	/// <summary>
	/// With three names Loop gives 0,1,2,0,...; Clamp gives 0,1,2,2,...; Random picks any index
	/// each time.
	/// </summary>
	void generatoObject()
	{
		// アバター
		switch (spawnMode) {
		case SpawnMode.Loop:
			spawnIndex ++;
			if (spawnIndex >= spawnAssetNames.Length) {
				spawnIndex = 0;
			}
			break;
		case SpawnMode.Clamp:
			spawnIndex ++;
			if (spawnIndex >= spawnAssetNames.Length) {
				spawnIndex = spawnAssetNames.Length - 1;
			}
			break;
		case SpawnMode.Random:
			spawnIndex = UnityEngine.Random.Range(0, spawnAssetNames.Length);
			break;
		}

		var assetName = spawnAssetNames[spawnIndex];
		
		// A negative setting is flipped in the field itself, so the jitter range below is
		// symmetric.
		if (rotationRandomAngle < 0.0f) {
			rotationRandomAngle = -rotationRandomAngle;
		}

		var spawnPos = myTransform.position;
		var spawnRotation = myTransform.rotation;
		
		//親スキルの姿勢を追加
		if (parentSkillManagerScr) {
			// The element's local pose is re-expressed under the manager's current transform; its
			// local offset is turned into the manager's space and scaled by parentSkill's local
			// scale.
			spawnRotation = parentSkillManagerScr.myTransform.rotation * myTransform.localRotation;
			
			Vector3 dpos = parentSkillManagerScr.myTransform.TransformDirection(myTransform.localPosition);
			dpos.Scale(parentSkill.myTransform.localScale);
			spawnPos = parentSkillManagerScr.myTransform.position + dpos;
		}
		
		
		// 一曲調整
		if (rotationRandomAngle != 0.0f) {
			// Random pitch about local X; multiplied on the right so it turns within the spawn's
			// own frame.
			Quaternion	rquat = Quaternion.AngleAxis(UnityEngine.Random.Range(-rotationRandomAngle,
															rotationRandomAngle), Vector3.right);
			
			spawnRotation = spawnRotation * rquat;
		}

		float scale = 1.0f;
		if (parentSkillManagerScr) {
			scale = parentSkillManagerScr.GetSkillScale();
		}

		// Left-multiplied so the target turn is applied in world space after the local jitter.
		spawnRotation = adjustRotatoin * spawnRotation;
		var srcPrefab = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, assetName) as GameObject;
		var genObject = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, srcPrefab, 
															spawnPos, spawnRotation);
		
		if (genObject) {
			
			var genBattle = genObject.GetComponent<NorvaLixController2>();
			genBattle.GetSkillManager().SetTopOwnerID(GetTopOwnerID());
			genBattle.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
			
			if (parentSkillManagerScr) {
				genObject.layer = parentSkillManagerScr.myGameObject.layer;
			}
			// Runs after the parent's layer was copied, so it acts on the inherited layer: 31
			// becomes 15, other layers stay.
			if (throughWallWithoutBullet) {	// ※スキルでも行う
				if (genObject.layer == 31) {
					genObject.layer = 15;
				}
			}
			
			// Transform scale and skill scale both follow the manager's skill scale, or 1 without
			// a manager.
			genBattle.myTransform.localScale = new Vector3(scale, scale, scale);
			genBattle.GetSkillManager().SetSkillScale(scale);
			
			// パラメーターを発射元から
			if (parentBattleController) {
				// Only attack power is optional; hit power, parent link and attribute are always
				// copied when a parent battle controller exists.
				if (copyAtkPower) {
					genBattle.atkPower = parentBattleController.GetAtkPower();
				}
				genBattle.hitRituPower = parentBattleController.GetAtkHitPower();
				genBattle.SetParentBattleController(parentBattleController);
				genBattle.attributeType = parentBattleController.GetAtkAttribute();
			}
			if (copyOwnerEquipModel) {
				CopyOwnerWeaponModel(genBattle);
			}
		}
	}

	
	public bool copyOwnerEquipModel = false;

	
	/// <summary>
	/// Returns Vector3.zero with dist 0 for an empty list. After a search targetIndex is -1, so the
	/// first NearToFar pick is index 0 and the first FarToNear pick wraps to the last, farthest
	/// index.
	/// </summary>
	Vector3 choiceTarget(out float dist)
	{
		dist = 0.0f;
		if (targetList.Count == 0) return Vector3.zero;

		switch (targetSelectMode) {
		case TargetSelectMode.NearOnly:
			targetIndex = 0;	// ざっくり
			break;
		case TargetSelectMode.NearToFar:
			targetIndex ++;
			if (targetIndex >= targetList.Count) {
				targetIndex = 0;
			}
			break;
		case TargetSelectMode.FarToNear:
			targetIndex --;
			if (targetIndex < 0) {
				targetIndex = targetList.Count -1;
			}
			break;
		case TargetSelectMode.Random:
			targetIndex = UnityEngine.Random.Range(0, targetList.Count);
			break;
		// With 3 targets the pool is [0,1,2]; each pick removes its index, so all three are used
		// before a refill. With fewer than 2 targets index 0 is used. searchTarget clears the
		// pool, so a round lasts only until the next search.
		case TargetSelectMode.RandomIgnoreOldSelect:
			if (targetList.Count >= 2) {
				if (randomSelectList.Count == 0) {
					for (int i = 0; i < targetList.Count; ++i) {
						randomSelectList.Add(i);
					}
				}
				var tmp = UnityEngine.Random.Range(0, randomSelectList.Count);
				targetIndex = (int)randomSelectList[tmp];
				randomSelectList.RemoveAt(tmp);
			} else {
				targetIndex = 0;
			}
			break;
		}
		
		dist = (float)targetDistList[targetIndex];
		return (Vector3)targetList[targetIndex];
	}
	
	/// <summary>
	/// Resets all selection state, then rebuilds the up and down limit vectors, each targetRange
	/// times skill scale long, which searchTargetSub1 and adjustRotation read. Facing -Z adds a
	/// 180° turn about Y and sets directionFlip.
	/// </summary>
	void searchTarget()
	{
		runningCount = 0;
		completeTargetSearch = true;
		
		targetList.Clear();
		targetDistList.Clear();
		targetIndex = -1;
		
		randomSelectList.Clear();
		
		if (parentSkillManagerScr == null) return;
		
		float scale = parentSkillManagerScr.GetSkillScale();

		directionFlip = false;
		Quaternion extraQuat = Quaternion.identity;
		if (myTransform.forward.z < 0.0f) {
			extraQuat = Quaternion.LookRotation(Vector3.back);
			directionFlip = true;
		}

		// 範囲ベクトルの算出
		upQuat = extraQuat * Quaternion.AngleAxis(-targetUpAngle, Vector3.right);
		upVector = upQuat * (Vector3.forward * (targetRange * scale));
		downQuat = extraQuat * Quaternion.AngleAxis(targetDownAngle, Vector3.right);
		downVector = downQuat * (Vector3.forward * (targetRange * scale));
		
		// 敵だけじゃないのでチェック
		int hitLayers = parentSkill.GetHitLayer();
		// Bit 30 of the parent skill's hit layers adds enemies; bit 31 adds players.
		if ((hitLayers & (1 << 30)) != 0) {
			searchTargetSub1(NorvaLix.UnitType.Enemy);
		}
		if ((hitLayers & (1 << 31)) != 0) {
			searchTargetSub1(NorvaLix.UnitType.Player);
		}
		
		// 距離でソート
		for (int i = 0; i < targetList.Count -1; ++i) {
			for (int j = i+1; j < targetList.Count; ++j) {
				if ((float)targetDistList[i] > (float)targetDistList[j]) {
					var tmpDist = (float)targetDistList[i];
					var tmpPos = (Vector3)targetList[i];
					targetDistList[i] = targetDistList[j];
					targetList[i] = targetList[j];
					targetDistList[j] = tmpDist;
					targetList[j] = tmpPos;
				}
			}
		}
	}
	
	/// <summary>
	/// Gimmick and Coin lists are handled here too, though searchTarget asks only for enemies and
	/// players; Princess and other types add nothing.
	/// </summary>
	void searchTargetSub1(NorvaLix.UnitType ttype)
	{
		ArrayList tempArray;
		
		if (ttype == NorvaLix.UnitType.Player) {
			tempArray = NorvaLixManager.Instance.playerUnits;
		} else if (ttype == NorvaLix.UnitType.Enemy) {
			tempArray = NorvaLixManager.Instance.enemyUnits;
		} else if (ttype == NorvaLix.UnitType.Gimmick) {
			tempArray = NorvaLixManager.Instance.gimmickUnits;
		} else if (ttype == NorvaLix.UnitType.Coin) {
			tempArray = NorvaLixManager.Instance.coinUnits;
		} else if (ttype == NorvaLix.UnitType.Princess) {
			// 候補がない
			return;
		} else {
			// 候補がない
			return;
		}
		
		//マジック使用時に相手の位置計算用
		float scale = parentSkillManagerScr.GetSkillScale();

		Vector3 homePos = myTransform.position;
		Vector3 xvec = myTransform.right;

		foreach (NorvaLixController2 target in tempArray) {
			if (target) {
				if (!target.IsActive()) continue;
				if (target.IsDead()) continue;
				
				// 上下と距離を個別に見る
				Vector3 tarPos;
				float tarR = 1.0f;
				target.GetTargetPointAndRadius(out tarPos, out tarR);
				if (!targetRadius) {
					tarR = 0.0f;
				}

				// Example: range 20 and skill scale 1.5 give a limit of 30; a centre 31 away with
				// radius 2 has distRadius 29 and is kept, but with targetRadius off it is 31 and
				// skipped. The stored distance is the centre distance, 31.
				float distBasePoint = Vector3.Distance(myTransform.position, tarPos);
				float distRadius = distBasePoint - tarR;
				
				
				if (distRadius > (targetRange * scale)) {
					continue;
				}
				
				//距離だけ近くても真横なら外してほしい
				if (distRadius > 0.0f) {
					// 上判定
					if (!checkVectorSide(true, tarPos, tarR, homePos, upVector, xvec)) continue;
					if (!checkVectorSide(false, tarPos, tarR, homePos, downVector, xvec)) continue;
				}
				
				// Reached only by targets in range that, unless their sphere contains the element,
				// lie below the up line and above the down line.
				targetList.Add(tarPos);
				targetDistList.Add(distBasePoint);		// 基準点との距離を入れる
			}
		}
	}

	// trueで線が上、falseで下
	bool checkVectorSide(bool up, Vector3 tarPos, float tarR, Vector3 basePos, Vector3 baseVec, Vector3 xvec)
	{
		// The sign of cross.x times right.x tells the side of the limit line. Example: facing +Z
		// with right (1,0,0) and a 45° up line (0,0.71,0.71)·L, a target straight ahead at (0,0,d)
		// gives -0.71·L·d, so it passes the up test; one straight above gives a positive value.
		Vector3 tarVec = tarPos - basePos;
		Vector3 cross = Vector3.Cross(tarVec, baseVec);
		float cos = xvec.x * cross.x;
		if (up) {
			if (cos <= 0.0f) return true;
		} else {
			if (cos >= 0.0f) return true;
		}
		
		// 半径を勘案すべきではある
		if (GoePhysics.TestRaySphere(basePos, baseVec, tarPos, tarR)) {
			// A target on the wrong side still passes when its sphere touches the limit ray.
			return true;
		}

		return false;
	}
}
