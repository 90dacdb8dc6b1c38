/*
 * Picks a target ID for a skill and hands it to the parent battle controller. RunElement calls
 * searchTarget to rebuild parallel ID and distance lists from the manager's unit lists, then calls
 * choiceTarget to step or draw an index into them. searchTarget resets targetIndex to -1 and sorts
 * both lists by ascending distance, so the selection modes depend on that order. In EveryTime mode
 * the lists are rebuilt on each run, and in FirstTime mode they are built only once.
 */
using System.Collections;
using UnityEngine;

/* ------------------------------------ */
/* BriterenSkillTriangleTargetSetElement     */
/* ------------------------------------ */
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTriangleTargetSetElement")]
public class BriterenSkillTriangleTargetSetElement : BriterenSkillBaseElement2
{
	// ターゲット取得モード
	public enum TargetSearchMode
	{
		FirstTime		= 0,		// 最初のみ
		EveryTime		= 1,		// 毎回
	}
	/// <summary>
	/// Chooses whether RunElement rebuilds the candidate lists on every run or only on the first
	/// run.
	/// </summary>
	public TargetSearchMode targetSearchMode;

	// ターゲット選択モード
	public enum TargetSelectMode
	{
		NearToFar		= 0,		// 近い順に選択
		Random			= 1,		// ランダム
		RandomIgnoreOldSelect			= 2,		// 前回と違うランダム
		FarToNear		= 3,		// 遠い順に選択
	}
	public TargetSelectMode targetSelectMode;

	// ターゲットを取る距離
	public float targetRange = 20.0f;
	// ターゲットを取る角度上
	public float targetUpAngle = 45.0f;
	// ターゲットを取る角度下
	public float targetDownAngle = 45.0f;
	// ターゲットリスト
	private ArrayList targetList = new ArrayList();
	// ターゲットの距離リスト
	private ArrayList targetDistList = new ArrayList();
	// ランダム選択リスト
	private ArrayList randomSelectList = new ArrayList();
	// コイン探索するかフラグ
	public bool	useCoinSearch = false;

	/// <summary>
	/// Set by searchTarget, so in FirstTime mode later runs reuse the lists it built.
	/// </summary>
	private bool completeTargetSearch;
	private int runningCount = 0;
	/// <summary>
	/// searchTarget resets this to -1, so the first NearToFar step lands on 0 (nearest) and the
	/// first FarToNear step wraps to Count-1 (farthest).
	/// </summary>
	private int targetIndex = 0;

	/// <summary>
	/// The rotated up and down boundary directions, rebuilt in searchTarget before any unit is
	/// tested, are read by searchTargetSub1 through upVector and downVector.
	/// </summary>
	private Quaternion upQuat;
	private Vector3 upVector;
	private Quaternion downQuat;
	private Vector3 downVector;

	/************************************************/
	/* Gizmos描画											*/
	/************************************************/
	void OnDrawGizmos()
	{
		// The editor preview draws the unscaled targetRange, so it is shorter or longer than the
		// live search whenever the skill scale differs from 1.
		Gizmos.color = Color.red;
		Vector3 v = Vector3.forward * targetRange;
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
		Gizmos.DrawRay(Vector3.zero, v);

		Gizmos.color = Color.cyan;
		// A negative angle about the local right axis tilts the ray upward, and a positive angle
		// tilts it downward, matching how searchTarget builds upQuat and downQuat.
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(-targetUpAngle, Vector3.right), transform.localScale);
		Gizmos.DrawRay(Vector3.zero, v);
		Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation * Quaternion.AngleAxis(targetDownAngle, Vector3.right), transform.localScale);
		Gizmos.DrawRay(Vector3.zero, v);

		// Resets the matrix so that later gizmo drawing is not left in this object's space.
		Gizmos.matrix = Matrix4x4.identity;
	}

	/************************************************/
	/* ターゲットを求める							*/
	/************************************************/
	public override void	RunElement()
	{
		if (recoveryFlag)
		{
			return;
		}

		if (onceFlag)
		{
			return;
		}

		if (targetSearchMode == TargetSearchMode.EveryTime || !completeTargetSearch)
		{
			searchTarget();
		}

		// This count goes back to 0 whenever searchTarget rebuilds the lists.
		runningCount++;

		// If nothing was found, no target is sent and the previous target data stays in place.
		if (targetList.Count == 0)
		{
			return;
		}

		float dist = 0;
		var id = choiceTarget(out dist);
		if (parentBattleController != null)
		{
			parentBattleController.SetEnemyTargetData(id);
		}
	}

	/// <summary>
	/// ターゲット取得
	/// </summary>
	private int choiceTarget(out float dist)
	{
		dist = 0;

		if (targetList.Count == 0)
		{
			return 0;
		}

		// 近い順に選択
		switch (targetSelectMode)
		{
			case TargetSelectMode.NearToFar:
				targetIndex++;
				if (targetIndex >= targetList.Count)
				{
					targetIndex = 0;
				}
				break;
			// 遠い順に選択
			case TargetSelectMode.FarToNear:
				targetIndex--;
				if (targetIndex < 0)
				{
					targetIndex = targetList.Count - 1;
				}
				break;
			// ランダムに選択
			case TargetSelectMode.Random:
				// The integer overload of Random.Range excludes its upper bound, so the result is
				// always a valid index.
				targetIndex = Random.Range(0, targetList.Count);
				break;
			// 前回と違うランダム
			case TargetSelectMode.RandomIgnoreOldSelect:
				// The indices form a bag that is refilled only when it is empty, so each target is
				// drawn once before any repeats. With three targets, the first three draws are
				// indices 0 to 2 in some order.
				if (targetList.Count >= 2)
				{
					if (randomSelectList.Count == 0)
					{
						for (int i = 0; i < targetList.Count; i++)
						{
							randomSelectList.Add(i);
						}
					}
					int tmp = Random.Range(0,randomSelectList.Count);
					targetIndex = (int)randomSelectList[tmp];
					randomSelectList.RemoveAt(tmp);
				}
				else
				{
					targetIndex = 0;
				}
				break;
		}

		// targetDistList and targetList share indices, so the distance and the ID always come from
		// the same unit.
		dist = (float)targetDistList[targetIndex];

		return (int)targetList[targetIndex];
	}

	/// <summary>
	/// ターゲット取得
	/// </summary>
	private void searchTarget()
	{
		runningCount = 0;

		completeTargetSearch = true;
		// ターゲットリストクリア
		targetList.Clear();
		targetDistList.Clear();
		targetIndex = -1;
		randomSelectList.Clear();

		if (
			parentSkillManagerScr == null
			)
		{
			// スキルマネージャーがいないので判定しない
			return;
		}

		// The skill scale stretches both the boundary rays and, in searchTargetSub1, the range
		// cutoff.
		float skillScale = parentSkillManagerScr.GetSkillScale();

		// 自分の回転
		Quaternion myQ = myTransform.rotation;
		// 上
		Quaternion upOval = Quaternion.AngleAxis(-targetUpAngle, Vector3.right);

		upQuat = myQ * upOval;
		upVector = upQuat * (Vector3.forward * (targetRange * skillScale));

		// 下
		Quaternion downOval = Quaternion.AngleAxis(targetDownAngle, Vector3.right);
		downQuat = myQ * downOval;
		downVector = downQuat * (Vector3.forward * (targetRange * skillScale));

		int layer = parentSkill.GetHitLayer();


		// エネミー
		if ((layer & 0x40000000) != 0)
		{
			searchTargetSub1(NorvaLix.UnitType.Enemy);
		}

		// プレイヤー
		if ((layer & int.MinValue) != 0)
		{
			searchTargetSub1(NorvaLix.UnitType.Player);
		}

		// ギミック
		if ((layer & 0x10000000) != 0)
		{
			searchTargetSub1(NorvaLix.UnitType.Gimmick);
		}

		// コインを探す
		// まだ何もターゲット見つかっていないかつ属性が敵、コイン探索の設定ONかつEnemyのターゲット見つかっていない
		if (targetList.Count == 0 && useCoinSearch && ((0x40000000 & layer) != 0) && NorvaLixManager.Instance.CheckCoinSearch())
		{
			searchTargetSub1(NorvaLix.UnitType.Coin);
		}

		// This exchange sort orders both lists by ascending distance and swaps them in step.
		// Targets that were pushed back with a value of 1000 or more therefore come after every
		// target inside the area.
		for (int i=0;i<targetList.Count - 1;i++)
		{
			for (int j=i+1;j<targetList.Count;j++)
			{
				if ((float)targetDistList[i] > (float)targetDistList[j])
				{
					float tmpDist = (float)targetDistList[i];
					int tmpId = (int)targetList[i];
					targetDistList[i] = targetDistList[j];
					targetList[i] = targetList[j];
					targetDistList[j] = tmpDist;
					targetList[j] = tmpId;
				}
			}
		}
	}

	/// <summary>
	/// ターゲット取得サブ
	/// </summary>
	private void searchTargetSub1(NorvaLix.UnitType ttype)
	{
		// Any other unit type returns without adding anything.
		ArrayList units;
		if (ttype == NorvaLix.UnitType.Player)
		{
			units = NorvaLixManager.Instance.playerUnits;
		}
		else if (ttype == NorvaLix.UnitType.Enemy)
		{
			units = NorvaLixManager.Instance.enemyUnits;
		}
		else if (ttype == NorvaLix.UnitType.Gimmick)
		{
			units = NorvaLixManager.Instance.gimmickUnits;
		}
		else if (ttype == NorvaLix.UnitType.Coin)
		{
			units = NorvaLixManager.Instance.coinUnits;
		}
		else
		{
			return;
		}

		foreach (NorvaLixController2 targetBc in units)
		{
			if (null == targetBc)
			{
				continue;
			}

			// コインなら未回収かどうか判定する
			if (ttype == NorvaLix.UnitType.Coin)
			{
				// A coin entry that is not this controller type, or that is already hit, is
				// skipped.
				BriterenCoinBattleController2 coin = targetBc as BriterenCoinBattleController2;
				if (coin != null)
				{
					if (coin.IsHit())
					{
						continue;
					}
				}
				else
				{
					continue;
				}
			}
			else
			{
				if (!targetBc.IsBattle())
				{
					// 判定に含まない
					continue;
				}
			}

			float skillScale = parentSkillManagerScr.GetSkillScale();
			
			Vector3 targetPos;
			float targetRadius = 1.0f;

			targetBc.GetTargetPointAndRadius(out targetPos, out targetRadius);
			
			// 自分の座標
			Vector3 parentVec = myTransform.position;

			Vector3 myVec = targetPos - parentVec;
			float myDist = myVec.magnitude;

			// The distance to the target's surface decides the range cutoff, but the list stores
			// the distance to its centre.
			float targetDist = myDist - targetRadius;
			// 距離がターゲット取得距離よりも大きいとき
			if (targetDist > targetRange * skillScale)
			{
			  continue;
			}

			// ターゲットのすぐ近くにいなく、ターゲット範囲に入っていないとき
			if (targetDist > 0 && !checkVectorArea(targetPos, targetRadius, parentVec, myVec, myTransform.forward, myTransform.right))
			{
				// 上、下のベクトルにかぶっているかどうか調べる
				if (!testRaySphere(parentVec , upVector,targetPos,targetRadius) && !testRaySphere(parentVec , downVector,targetPos,targetRadius))
				{
					float dotFlag = Vector3.Dot(myTransform.forward, myVec.normalized);
					if (dotFlag < 0)
					{
						// 攻撃対象外である
						// 対象はキャラの後に在る
						continue;
					}
					else
					{
						// 範囲外の対象は1000に「角度に応じて変化する値」を足して後回しにする
						myDist = 1000 + (1 - dotFlag);
					}
				}
			}

			targetList.Add(targetBc.GetID());
			targetDistList.Add(myDist);
		}
	}
	
	/// <summary>
	/// ベクトル内調査
	/// </summary>
	private bool checkVectorArea(
		Vector3 tarPos,
		float tarR,
		Vector3 basePos,
		Vector3 tarVec,
		Vector3 forwardVec,
		Vector3 rightVec
		)
	{
		// Zeroing x projects both vectors onto the world Y-Z plane, so only the vertical angle
		// along z is measured.
		forwardVec.x = 0;
		tarVec.x = 0;

		float angle = Vector3.Angle(forwardVec, tarVec);

		// Yの右か左か
		if (Vector3.Cross(forwardVec,tarVec).x < 0)
		{
			if (forwardVec.z >= 0)
			{
				if (angle <= targetUpAngle)
				{
					return true;
				}
			}
			else
			{
				if (angle <= targetDownAngle)
				{
					return true;
				}
			}
		}
		else
		{
			if (forwardVec.z >= 0)
			{
				if (angle <= targetDownAngle)
				{
					return true;
				}
			}
			else
			{
				if (angle <= targetUpAngle)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 線と球のあたり判定
	/// </summary>
	private bool testRaySphere
	(
		Vector3	linePos,
		Vector3	lineVector,
		Vector3	spherePos,
		float		sphereR
	)
	{
		// このベクトルは正規化しておかないとダメ
		lineVector.Normalize();

		// 終点までのベクトル
		Vector3	pVec = (linePos - spherePos);
		// 球の半径の判定
		float	pValue = Vector3.Dot(pVec, pVec) - sphereR * sphereR;
		// 球の半径の中に終点がある
		if ( pValue <= 0.0f )
		{
			return true;
		}

		// 終点に向かって伸びるベクトル
		float b = Vector3.Dot(pVec, lineVector);

		// A positive b means the sphere lies behind the ray's origin, so the ray cannot reach it.
		if(b > 0.0f)
		{
			return false;
		}

		// This is the quadratic discriminant, and a negative value means the ray passes the sphere
		// without touching it.
		float	jValue = b * b - pValue;

		if ( jValue < 0.0f )
		{
			return false;
		}
		return true;
	}
}
