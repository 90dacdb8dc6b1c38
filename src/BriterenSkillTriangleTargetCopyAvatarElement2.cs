/*
 * Spawns a copy-avatar object at a chosen target's point, copies the parent battle controller's
 * avatar onto it and gives it a start skill. A search collects IDs of active, living enemies,
 * players and gimmicks in range and between two limit lines built from the element's own rotation.
 * They are stored nearest first in parallel ID and distance lists. Each run picks one ID by the
 * selection mode and resolves it again through the skill pool manager, so a unit gone since the
 * search yields no spawn. An optional cap stops spawning after as many runs since the search as
 * targets it found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTriangleTargetCopyAvatarElement2")]
public class BriterenSkillTriangleTargetCopyAvatarElement2 : BriterenSkillBaseElement2
{

	// 検索の種類
	public enum TargetSelectMode
	{
		/// <summary>
		/// NearToFar and FarToNear step through the sorted list and wrap; Random may repeat;
		/// RandomIgnoreOldSelect uses every index once per round; NearToFarAverage splits the
		/// element's run count into per-target shares, nearest first.
		/// </summary>
		NearToFar = 0,
		Random,
		RandomIgnoreOldSelect,	// ランダムだが、前に選ばれたのは除外する

		FarToNear,
		NearToFarAverage,	// 複数回まとめて撃たれても一秒で10発撃ったら0.1秒ごとに個別の距離を算出するように
	}	

	public TargetSelectMode targetSelectMode = TargetSelectMode.NearToFar;

	// 検索の種類
	public enum TargetSearchMode {
		/// <summary>
		/// FirstTime searches on the first run and reuses the list; EveryTime searches before each
		/// run. SetupElement never searches.
		/// </summary>
		FirstTime = 0,
		EveryTime,
	}
	public TargetSearchMode targetSearchMode = TargetSearchMode.FirstTime;


	public BriterenSkillTriangleTargetCopyAvatarElement2()
	{
		
	}


	/// <summary>
	/// Set by every search, including one without a parent skill manager, so FirstTime mode does
	/// not search again.
	/// </summary>
	bool			completeTargetSearch = false;
	public float	targetRange = 20.0f;
	public float	targetUpAngle = 45.0f;
	public float	targetDownAngle = 45.0f;
	
	
	
	// 生成アバターの設定
	public string						generateCopyAvatarAssetName = null;
	
	public string[]						copyAvatarSkillAssetNames = null;
	
	public enum SkillMode {
		Loop = 0,
		Clamp = 1,
		Random = 2,
		RandomIgnoreOldSelect = 3,
	}
	public SkillMode 					skillMode = SkillMode.Loop;
	
	/// <summary>
	/// Starts at -1 so the first Loop or Clamp pick is the first name.
	/// </summary>
	int									skillIndex = -1;
	ArrayList							randomSkillSelectList = new ArrayList();
	/// <summary>
	/// -1 means no cap; only a search with MaximumSpawnOfTargetHitCounts set writes it, to that
	/// search's target count. A count of 0 leaves spawning uncapped, but an empty list spawns
	/// nothing anyway.
	/// </summary>
	int									spawnLimitCount = -1;


	public bool		MaximumSpawnOfTargetHitCounts = false;// ターゲット数までに生成回数を抑えます.ターゲットがいなくともrunCount分だけ生成します
	
	
	
	/// <summary>
	/// Reset by each search and incremented before the cap check, so in EveryTime mode it is 1 on
	/// every run and the cap never stops a spawn.
	/// </summary>
	int						runningCount = 0;
	
	/// <summary>
	/// Holds target IDs from GetID, not positions; targetDistList holds the centre distance of the
	/// same entry.
	/// </summary>
	ArrayList				targetList = new ArrayList();		
	ArrayList				targetDistList = new ArrayList();
	int						targetIndex = 0;

	ArrayList				randomSelectList = new ArrayList();

	/// <summary>
	/// Copied from the base runCount in SetupElement and split into targetRunCountList, the
	/// remaining NearToFarAverage share per target.
	/// </summary>
	int						targetRunCount = 0;
	
	List<int>				targetRunCountList = new List<int>();

	
	/// <summary>
	/// The avatar name is added as it is; the skill names only when the array exists.
	/// </summary>
	public override void GetAssetBundles(ArrayList abnames)
	{
		abnames.Add(generateCopyAvatarAssetName);
		
		if (copyAvatarSkillAssetNames != null) {
			foreach (var each in copyAvatarSkillAssetNames) {
				abnames.Add(each);
			}
		}
	}
	
	
	/// <summary>
	/// The limit lines follow the transform's rotation as the search does, but the range is drawn
	/// without the skill scale.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		var vector = Vector3.forward * targetRange;
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
		Gizmos.DrawRay(Vector3.zero, vector);
		
		Gizmos.color = Color.cyan;
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(-targetUpAngle, Vector3.right), transform.localScale);
		Gizmos.DrawRay(Vector3.zero, vector);
		
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(targetDownAngle, Vector3.right), transform.localScale);
		Gizmos.DrawRay(Vector3.zero, vector);
		
		Gizmos.matrix = Matrix4x4.identity;
	}
	

	/// <summary>
	/// No flag checks and no search; it only prepares the run shares used by NearToFarAverage.
	/// </summary>
	public override void SetupElement()
	{
		targetRunCount = runCount;
		targetRunCountList.Clear();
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
		if (targetSearchMode == TargetSearchMode.EveryTime || !completeTargetSearch) {
			searchTarget();
		}

		runningCount++;

		// Example: with the cap on and 3 targets found on the first FirstTime run, runs 1 to 3
		// spawn and run 4 returns.
		if (spawnLimitCount > 0 && runningCount > spawnLimitCount) {
			return;
		}
		if (targetList.Count == 0) {
			return;
		}
	
		float dist = 0.0f;
		int targetId = choiceTarget(out dist);
		generateCopyAvatar(targetId, dist);
	} 


	void generateCopyAvatar(int targetId, float dist)
	{
		// ID 0 is what choiceTarget returns for an empty list.
		if (targetId == 0) return;
		if (string.IsNullOrEmpty(generateCopyAvatarAssetName)) return;
	

		// The ID is resolved again at spawn time; a unit removed since the search ends the spawn
		// here.
		var battle = GoeSkillPoolManager.Instance.GetBattleController(targetId);
		if (battle == null) return;
		
		float scale = 1.0f;
		if (parentSkillManagerScr) {
			scale = parentSkillManagerScr.GetSkillScale();
		}

		float radius = 1.0f;
		Vector3 pos;
		battle.GetTargetPointAndRadius(out pos, out radius);

		//ワールドに戻して吐きなおす
		Quaternion	rot = Quaternion.identity;
		var manager = parentSkillManagerScr;
		var parentbattle = GetBattleController();
		// Nothing is spawned without a parent skill manager. The avatar faces +Z or -Z by the
		// parent's facing, not toward the target.
		if (manager) {
			float atk = parentbattle.GetAtkPower();
			
			// アバターの向き
			if (parentbattle.CheckRightDirection()) {
				rot = Quaternion.LookRotation(Vector3.forward);
			} else {
				rot = Quaternion.LookRotation(Vector3.back);
			}
			
			var srcArrow = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, generateCopyAvatarAssetName) as GameObject;
			var arrow = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, srcArrow, pos, rot);
			
			if (arrow) {
				var arrowBC = arrow.GetComponent<NorvaLixController2>();
				
				arrowBC.GetSkillManager().SetTopOwnerID(GetTopOwnerID());
				
				arrowBC.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
				arrow.layer = manager.myGameObject.layer;
				// Transform scale comes from the parent battle's x scale, while the skill scale
				// comes from the manager, so the two can differ.
				var sca = parentbattle.myTransform.localScale.x;		// ちよっと弄ってるので、スライダーが適用されてない
				arrowBC.myTransform.localScale = new Vector3(sca, sca, sca);
				
				arrowBC.GetSkillManager().SetSkillScale(scale);
				
				// Attack power, hit power, parent link and attribute are always copied from the
				// parent battle controller, with no flag to turn them off.
				arrowBC.atkPower = atk;
				arrowBC.hitRituPower = parentbattle.GetAtkHitPower();
				arrowBC.SetParentBattleController(parentbattle);
				arrowBC.attributeType = parentbattle.attributeType;
				
				// 矢のゲーム中モデルでセットアップする
				var copyAvatarBC = arrowBC as BriterenCopyAvatarBattleController2;
				
				// 一応ね、、
				if(copyAvatarBC)
				{
					// モデルのセットアップが終わってないとやばいかも
					var parentAvatar = parentbattle.GetAvatar();
					
					// 複製するし、通常プレーヤーに影響させないように他切り離し
					var copyAvatar = arrowBC.GetAvatar();
					copyAvatar.CopyAvatar(parentAvatar);
					copyAvatarBC.SetOriginalBattleController(parentbattle);

					// Reached only when the spawn is a BriterenCopyAvatarBattleController2, so
					// other spawns do not advance the skill index; a null or empty name leaves the
					// start skill unset.
					var skillAssetName = choiceSkill();
					if (!string.IsNullOrEmpty(skillAssetName)) {
						copyAvatarBC.SetStartSkillAssetName(skillAssetName);
					}
				}
			}
		}
	}




	/// <summary>
	/// Returns null when there are no names. With three names Loop gives 0,1,2,0; Clamp gives
	/// 0,1,2,2; RandomIgnoreOldSelect draws each index once per round from a pool that every search
	/// clears.
	/// </summary>
	string choiceSkill()
	{
		if (copyAvatarSkillAssetNames == null || copyAvatarSkillAssetNames.Length == 0) return null;

		switch (skillMode) {
		case SkillMode.Loop:
			skillIndex ++;
			if (skillIndex >= copyAvatarSkillAssetNames.Length) {
				skillIndex = 0;
			}
			break;
		case SkillMode.Clamp:
			skillIndex ++;
			if (skillIndex >= copyAvatarSkillAssetNames.Length) {
				skillIndex = copyAvatarSkillAssetNames.Length -1;
			}
			break;
		case SkillMode.Random:
			skillIndex = UnityEngine.Random.Range(0, copyAvatarSkillAssetNames.Length);
			break;
		case SkillMode.RandomIgnoreOldSelect:
			if (copyAvatarSkillAssetNames.Length >= 2) {
				if (randomSkillSelectList.Count == 0) {
					for (int i = 0; i < copyAvatarSkillAssetNames.Length; ++i) {
						randomSkillSelectList.Add(i);
					}
				}
				var tmp = UnityEngine.Random.Range(0, randomSkillSelectList.Count);
				skillIndex = (int)randomSkillSelectList[tmp];
				randomSkillSelectList.RemoveAt(tmp);
			} else {
				skillIndex = 0;
			}
			break;
		}

		string selectSkill = copyAvatarSkillAssetNames[skillIndex];

		return selectSkill;
	}

	
	/// <summary>
	/// Returns ID 0 with dist 0 for an empty list; otherwise the ID and centre distance at the
	/// chosen index.
	/// </summary>
	int choiceTarget(out float dist)
	{
		dist = 0.0f;
		if (targetList.Count == 0) return 0;

		switch (targetSelectMode) {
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
		// Example: runCount 10 and 3 targets give average 3 and surplus 1, so shares 4,3,3. Picks
		// stay on index 0 for four runs, then move to 1 once its share is spent, then to 2; each
		// pick takes one from the current share.
		case TargetSelectMode.NearToFarAverage:
			// With no run count every pick is the nearest target.
			if (targetRunCount <= 0) {
				targetIndex = 0;
			} else {
				if (targetRunCountList.Count == 0) {
					int average = targetRunCount / targetList.Count;
					int surplusAverage = targetRunCount % targetList.Count;
					for (int i = 0; i < targetList.Count; ++i) {
						targetRunCountList.Add(average + ((surplusAverage>0)?1:0));
						--surplusAverage;
					}
					targetIndex = 0;
				}
				
				// Advances by at most one index per pick.
				if (targetRunCountList[targetIndex] == 0) {
					++targetIndex;
				}
				targetRunCountList[targetIndex] = targetRunCountList[targetIndex]-1;
			}
			break;
		case TargetSelectMode.Random:
			targetIndex = UnityEngine.Random.Range(0, targetList.Count);
			break;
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
		return (int)targetList[targetIndex];
	}
	
	/// <summary>
	/// Limit vectors come from the element's full world rotation, so no facing flip is needed; each
	/// is targetRange times skill scale long.
	/// </summary>
	void searchTarget()
	{
		runningCount = 0;
		completeTargetSearch = true;
		
		targetList.Clear();
		targetDistList.Clear();
		// -1 makes the first NearToFar pick index 0 and the first FarToNear pick the last index.
		// NearToFarAverage keeps its place in its shares instead.
		if (targetSelectMode != TargetSelectMode.NearToFarAverage) targetIndex = -1;
		
		randomSelectList.Clear();
		// The skill pool is rebuilt with each search.
		randomSkillSelectList.Clear();
		
		if (parentSkillManagerScr == null) return;
		
		float scale = parentSkillManagerScr.GetSkillScale();

		// 自分を中心に生成される矢なので移動腺は影響しない
		Quaternion extraQuat = myTransform.rotation;

		// 範囲ベクトルの算出
		upQuat = extraQuat * Quaternion.AngleAxis(-targetUpAngle, Vector3.right);
		upVector = upQuat * (Vector3.forward * (targetRange * scale));
		downQuat = extraQuat * Quaternion.AngleAxis(targetDownAngle, Vector3.right);
		downVector = downQuat * (Vector3.forward * (targetRange * scale));
		
		int hitLayers = parentSkill.GetHitLayer();
		// Bits 30, 31 and 28 of the parent skill's hit layers add enemies, players and gimmicks in
		// that order.
		if ((hitLayers & (1 << 30)) != 0) {
			searchTargetSub1(NorvaLix.UnitType.Enemy);
		}
		if ((hitLayers & (1 << 31)) != 0) {
			searchTargetSub1(NorvaLix.UnitType.Player);
		}
		if ((hitLayers & (1 << 28)) != 0) {
			searchTargetSub1(NorvaLix.UnitType.Gimmick);
		}

		// 生成制限数
		if (MaximumSpawnOfTargetHitCounts) {
			// Set before sorting, which does not change the count.
			spawnLimitCount = targetList.Count;
		}

		
		// 距離でソート
		for (int i = 0; i < targetList.Count -1; ++i) {
			for (int j = i+1; j < targetList.Count; ++j) {
				if ((float)targetDistList[i] > (float)targetDistList[j]) {
					var tmpDist = (float)targetDistList[i];
					var tmpBattleId = (int)targetList[i];
					targetDistList[i] = targetDistList[j];
					targetList[i] = targetList[j];
					targetDistList[j] = tmpDist;
					targetList[j] = tmpBattleId;
				}
			}
		}
		// Run shares carry over to the next search while the number of targets stays the same.
		if (targetRunCountList.Count != targetList.Count) targetRunCountList.Clear();
	}

	/// <summary>
	/// Keeps active, living units whose sphere reaches within targetRange times skill scale and
	/// that, unless the sphere contains the element, lie between both limit lines; the target
	/// radius always counts here.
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
				
				targetList.Add(target.GetID());
				targetDistList.Add(distBasePoint);		// 基準点との距離を入れる
			}
		}
	}

	
	/// <summary>
	/// Limit vectors written by each search and read by the side tests in searchTargetSub1.
	/// </summary>
	Quaternion		upQuat;
	Vector3			upVector;
	Quaternion		downQuat;
	Vector3			downVector;

	// trueで線が上、falseで下
	bool checkVectorSide(bool up, Vector3 tarPos, float tarR, Vector3 basePos, Vector3 baseVec, Vector3 xvec)
	{
		// Up passes when cross.x times right.x is not positive, down when it is not negative;
		// otherwise the ray test decides.
		Vector3 tarVec = tarPos - basePos;
		Vector3 cross = Vector3.Cross(tarVec, baseVec);
		float cos = xvec.x * cross.x;
		if (up) {
			if (cos <= 0.0f) return true;
		} else {
			if (cos >= 0.0f) return true;
		}
		
		// 半径を勘案すべきではある
		if (testRaySphere(basePos, baseVec, tarPos, tarR)) {
			return true;
		}
		
		return false;
	}
	
	// 線分ベースの当たり判定
	bool testRaySphere(Vector3 linePos, Vector3 lineVector, Vector3 spherePos, float sphereR)
	{
		// Only the direction is kept, so the test covers the whole forward ray whatever
		// lineVector's length.
		lineVector.Normalize();
		
		// 重なってる場合
		Vector3 fromSphereVector = linePos - spherePos;
		// Squared distance from the sphere centre to the ray start minus r²; zero or less means
		// the start lies inside the sphere.
		float length = Vector3.Dot(fromSphereVector, fromSphereVector) - (sphereR*sphereR);
		if (length <= 0.0f) {
			return true;
		}
		
		// A positive dot means the centre lies behind an outside start, so the ray cannot reach
		// it.
		float dot = Vector3.Dot(fromSphereVector, lineVector);
		if (dot > 0.0f) return false;		// 球体が線の後方にある
		
		// Discriminant of the ray-sphere equation. Example: start at the origin along +Z, sphere
		// at (0,1,5) with radius 2: length 26 - 4 = 22, dot -5, s = 25 - 22 = 3, so it hits.
		float s = (dot * dot) - length;
		if (s < 0.0f) return false;
		
		return true;
	}
}
