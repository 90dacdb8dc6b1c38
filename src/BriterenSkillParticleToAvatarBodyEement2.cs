/*
 * Covers the avatar's body with copies of one particle, one copy at each point computed from the
 * avatar's colliders. Sphere and capsule colliders get random points within their radius. Box
 * colliders get points stepped along y and z at effectSize spacing, adjusted by RotatePoint, with
 * a grid fill when both axes hold many steps. The centre of every non-null collider is always
 * included. Each point gets a pooled effect named by its index, and the stored IDs let OnDestroy
 * fade them out.
 */
using UnityEngine;
using System.Collections;
using BriterenCommonData;
using BriterenParticle;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Particle/BriterenSkillParticleToAvatarBodyEement2")]
public class BriterenSkillParticleToAvatarBodyEement2 : BriterenSkillBaseElement2
{
	//---------------------------public.

	//project setting.
	public string particleName;
	
	//runtime setting. 
	public NorvaLix.LinkMode linkMode = NorvaLix.LinkMode.None;

	public string linkNodeName;
	public float offsetX = 0.0f;

	public bool rotationFix = false;
	public bool particleFadeoutAtTheDestroy = false;

	//---------------------------private.
	private System.Collections.ArrayList effIds = new ArrayList();

	/// <summary>
	/// The y and z parts set the spacing between points along each axis. They are also the
	/// thresholds below which a collider gets only its centre point. The x part is not read here.
	/// </summary>
	[SerializeField]
	private Vector3 effectSize = new Vector3(0f, 5f, 5f);

	private void OnDestroy()
	{
		if(GoeSkillPoolManager.Instance != null && particleFadeoutAtTheDestroy)
		{
			foreach(int id in effIds)
			{
				BriterenParticleManager manager = GoeSkillPoolManager.Instance.GetParticleManager(id);
				if(manager != null)
				{
					manager.RunFadeOut();
				}
			}
		}
	}

	/// <summary>
	/// Only particleName is registered.
	/// </summary>
	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		//ベースパーティクルの登録.
		abnames.Add( particleName );
	}

	public override void RunElement()
	{
		if (recoveryFlag)
		{
			return;
		}

		// Unlike the single-particle element, an empty name is rejected here, and there is no
		// play-once guard.
		if (string.IsNullOrEmpty(particleName) == false && onceFlag == false)
		{
			playParticle();
		}
	}

	public override void EndElement()
	{
	}

	/// <summary>
	/// The avatar comes from parentBattleController. A null avatar is passed through and produces a
	/// null array.
	/// </summary>
	Vector3[] GetEffectPoint()
	{
		BriterenAvatar ava = null;
		if (parentBattleController != null)
		{
			ava = parentBattleController.myAvatar;
		}

		return GetEffectPoint(ava);
	}

	Vector3[] GetEffectPoint(BriterenAvatar ava)
	{
		// The result stays null when there is no avatar or the avatar has no collider array.
		Vector3[] effPos = null;

		System.Collections.Generic.List<Vector3> addPosList = new System.Collections.Generic.List<Vector3>();
		if (ava != null)
		{
			if (ava.myColliders != null)
			{
				for (int i = 0; i < ava.myColliders.Length; i++)
				{
					if (ava.myColliders[i] == null)
					{
						continue;
					}

					int addedH = 0;
					int addedV = 0;

					Collider col = ava.myColliders[i];

					Vector3 basePos = col.bounds.center;

					// Any collider that is neither a sphere nor a capsule goes to the box branch.
					if (col as SphereCollider || col as CapsuleCollider)
					{
						//球かカプセルのコライダー.
						Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
						float radius = 0f;
						if (col as SphereCollider)
						{
							SphereCollider spCol = col as SphereCollider;
							bounds = spCol.bounds;
							radius = spCol.radius;
						}
						else if (col as CapsuleCollider)
						{
							CapsuleCollider capCol = col as CapsuleCollider;
							bounds = capCol.bounds;

							// A capsule's radius is scaled by the transform's localScale.z only.
							radius = capCol.radius * col.transform.localScale.z;
						}
						// Points are sampled only when the world bounds are larger than effectSize
						// in y or z. Otherwise only the centre is added below.
						if (effectSize.y < bounds.size.y || effectSize.z < bounds.size.z)
						{
							Vector3 minPos = basePos - bounds.extents;
							Vector3 maxPos = basePos + bounds.extents;

							// The point count is the rounded radius times 4. A radius of 2.4
							// rounds to 2 and gives 8 points, and a radius of 0.5 or less gives
							// none.
							int effCount = Mathf.RoundToInt(radius) * 4;
							int loopCount = 0;

							Vector3 tPos = Vector3.zero;
							int addCount = 0;
							while (addCount < effCount)
							{
								// Only y and z are drawn. tPos.x keeps its initial 0, and the
								// distance check against radius uses all three axes.
								tPos.y = Random.Range(minPos.y, maxPos.y);
								tPos.z = Random.Range(minPos.z, maxPos.z);

								float dist = Vector3.Distance(tPos, basePos);
								if (dist < radius)
								{
									addPosList.Add(tPos);
									addCount++;
								}
								loopCount++;
								// The loop stops after 101 draws, so fewer than effCount points
								// can be added.
								if (100 < loopCount)
								{
									break;
								}
							}
						}
					}
					else
					{
						//箱ベース.
						BoxCollider box = col as BoxCollider;

						// box.size is the collider's local, unscaled size, and the limits below
						// are built from it around the world centre.
						if (effectSize.y < box.size.y)
						{
							//まず上下の端.
							Vector3 basePosUp = basePos;
							float upedSize = effectSize.y;

							Vector3 minPos = basePos - (box.size / 2);
							Vector3 maxPos = basePos + (box.size / 2);
							// Steps downward from the centre in effectSize.y increments until a
							// step goes past minPos.y. Example: centre y 0, size.y 12, spacing 5
							// gives minPos.y -6 and candidates at -5 and -10. A candidate is kept
							// only if, after rotation, it is still above minPos and inside the
							// world bounds.
							while (minPos.y < basePosUp.y)
							{
								//端から上へ上げて.
								basePosUp = basePos - new Vector3(0, upedSize, 0);

								//回転計算.
								float baseDis = Vector3.Distance(basePos, basePosUp);
								// The box's X Euler angle decides how each candidate is turned
								// around the centre.
								Vector3 tPos = RotatePoint(basePos, basePosUp, box.transform.rotation.eulerAngles.x, baseDis);

								if (minPos.y <= tPos.y && box.bounds.Contains(tPos))
								{
									AddPositionToList(ref addPosList, tPos, basePosUp);
									addedV++;
								}
								upedSize += effectSize.y;
							}

							basePosUp = basePos;
							upedSize = effectSize.y;
							// Steps upward in the same way, using the same example: candidates at
							// 5 and 10 with a maxPos.y of 6.
							while (basePosUp.y <= maxPos.y)
							{
								//端から上へ上げて.
								basePosUp = basePos + new Vector3(0, upedSize, 0);

								//回転計算.
								float baseDis = Vector3.Distance(basePos, basePosUp);
								Vector3 tPos = RotatePoint(basePos, basePosUp, box.transform.rotation.eulerAngles.x, baseDis);

								if (tPos.y < maxPos.y && box.bounds.Contains(tPos))
								{
									AddPositionToList(ref addPosList, tPos, basePosUp);
									addedV++;
								}
								upedSize += effectSize.y;
							}
						}

						// Repeats the same stepping along z, backwards and then forwards, and
						// counts the kept points in addedH.
						if (effectSize.z < box.size.z)
						{
							//端から、今度は前後ろの端.
							Vector3 basePosFB = basePos;
							float fbsSize = effectSize.z;

							Vector3 minPos = basePos - (box.size / 2);
							Vector3 maxPos = basePos + (box.size / 2);
							while (minPos.z < basePosFB.z)
							{
								basePosFB = basePos - new Vector3(0, 0, fbsSize);

								//回転計算.
								float baseDis = Vector3.Distance(basePos, basePosFB);
								Vector3 tPos = RotatePoint(basePos, basePosFB, box.transform.rotation.eulerAngles.x, baseDis);

								if (minPos.z <= tPos.z && box.bounds.Contains(tPos))
								{
									AddPositionToList(ref addPosList, tPos, basePosFB);
									addedH++;
								}
								fbsSize += effectSize.z;
							}

							basePosFB = basePos;
							fbsSize = effectSize.z;
							while (basePosFB.z < maxPos.z)
							{
								basePosFB = basePos + new Vector3(0, 0, fbsSize);

								//回転計算.
								float baseDis = Vector3.Distance(basePos, basePosFB);
								Vector3 tPos = RotatePoint(basePos, basePosFB, box.transform.rotation.eulerAngles.x, baseDis);

								if (tPos.z <= maxPos.z && box.bounds.Contains(tPos))
								{
									AddPositionToList(ref addPosList, tPos, basePosFB);
									addedH++;
								}
								fbsSize += effectSize.z;
							}
						}
					}

					//両方で境界線。未回転.
					addPosList.Add(basePos);

					//横軸と縦軸ともに、大きすぎる壁はさらに補間.
					if (1 < addedH && 1 < addedV )
					{
						Debug.Log(col.name + " HUGE!!! @ addH = " + addedH + " / addV = " + addedV);

						//X軸に対して横向きにも補完.
						for (int idH = 1; idH <= addedH / 2; idH++)
						{
							for (int idV = 1; idV <= addedV / 2; idV++ )
							{
								// The z offset comes from idH and the y offset from idV.
								float vSize = effectSize.z * idH;
								float hSize = effectSize.y * idV;

								float baseDis = 0f;

								//右上.
								Vector3 pos = basePos + new Vector3(0, hSize, vSize);

								baseDis = Vector3.Distance(basePos, pos);
								Vector3 tPos = RotatePoint(basePos, pos, col.transform.rotation.eulerAngles.x, baseDis);

								addPosList.Add(tPos);

								//左上.
								pos = basePos + new Vector3(0, hSize, -vSize);
								
								baseDis = Vector3.Distance(basePos, pos);
								tPos = RotatePoint(basePos, pos, col.transform.rotation.eulerAngles.x, baseDis);

								addPosList.Add(tPos);


								//左下.
								pos = basePos + new Vector3(0, -hSize, -vSize);

								baseDis = Vector3.Distance(basePos, pos);
								tPos = RotatePoint(basePos, pos, col.transform.rotation.eulerAngles.x, baseDis);

								addPosList.Add(tPos);

								//右下.
								pos = basePos + new Vector3(0, -hSize, vSize);

								baseDis = Vector3.Distance(basePos, pos);
								tPos = RotatePoint(basePos, pos, col.transform.rotation.eulerAngles.x, baseDis);

								addPosList.Add(tPos);
							}
						}
					}
				}
				// The list is copied into an array once all colliders have been processed.
				effPos = new Vector3[addPosList.Count];

				int i2 = 0;
				foreach (Vector3 pos in addPosList)
				{
					effPos[i2] = pos;
					i2++;
				}
			}
		}

		return effPos;
	}

	/// <summary>
	/// Moves targetPos by |sin|·radius in y and |cos|·radius in z, with signs chosen by where the
	/// target lies relative to basePos. Example: angle 30, radius 5, base (0,0,0) and target
	/// (0,5,0) give (0,2.5,4.33). Any multiple of 90, including 0, returns the target unchanged.
	/// </summary>
	Vector3 RotatePoint(Vector3 basePos, Vector3 targetPos, float angle, float radius)
	{
		if ((angle % 90f) == 0)
		{
			//90度だと回転はまったくなし.
			return targetPos;
		}

		//回転がかけられるか.
		if ((basePos.y == targetPos.y) && (basePos.z == targetPos.z))
		{
			// A target level with the base in both y and z has no direction to turn, so it is
			// returned as is.
			return targetPos;
		}

		Vector3 rotatePoint = targetPos;

		float radian = angle * Mathf.Deg2Rad;
		float sin = Mathf.Sin(radian);
		float cos = Mathf.Cos(radian);

		if (basePos.y < targetPos.y)
		{
			//分岐するための境界が上側.
			if (basePos.z <= targetPos.z)
			{
				//回転すべきが下側.
				rotatePoint.y -= System.Math.Abs(sin * radius);
				rotatePoint.z += System.Math.Abs(cos * radius);
			}
			else
			{
				//逆の回転がかかる場所.
				rotatePoint.y += System.Math.Abs(sin * radius);
				rotatePoint.z += System.Math.Abs(cos * radius);
			}
		}
		else
		{
			//分岐するための境界が下側.
			if (basePos.z <= targetPos.z)
			{
				//回転すべきが下側.
				rotatePoint.y -= System.Math.Abs(sin * radius);
				rotatePoint.z -= System.Math.Abs(cos * radius);
			}
			else
			{
				//回転すべきが上側.
				rotatePoint.y += System.Math.Abs(sin * radius);
				rotatePoint.z -= System.Math.Abs(cos * radius);
			}
		}

		return rotatePoint;
	}

	/// <summary>
	/// A null list is ignored. The basePos argument is not read.
	/// </summary>
	void AddPositionToList(ref System.Collections.Generic.List<Vector3> posList, Vector3 addPos, Vector3 basePos)
	{
		if (posList == null)
		{
			return;
		}

		posList.Add(addPos);
	}

	//適用タイプによって挙動が変わってくる.
	void playParticle()
	{
		GameObject objParticle = BriterenPatchManager.Instance.GetAssetBundleObject(parentSkill.myGameObject, particleName) as GameObject;
		if (objParticle != null)
		{
			Vector3[] effPoses = GetEffectPoint();

			int count = 0;
			// Every point gets the same world-X offsetX and the same rotation rule.
			foreach (Vector3 vPos in effPoses)
			{
				//座標と回転を作成.
				Vector3 pos = vPos + new Vector3(offsetX, 0f, 0f);

				Quaternion rot;
				if (rotationFix)
				{
					rot = Quaternion.identity;
				}
				else
				{
					rot = myTransform.rotation;
				}

				GameObject effect = BriterenObjectPoolManager.Instance.CreatePooled(parentSkill.myGameObject, objParticle, pos, rot);

				if (effect != null)
				{
					// count advances even when spawning fails, so the names follow the point index
					// and can have gaps.
					effect.name = "effect_" + count;
				}
				count++;

				if (effect != null)
				{
					//リストへ追加.
					effIds.Add(effect.GetInstanceID());
				}
			}
		}
	}

	/// <summary>
	/// Works the same as the single-particle element's helper: obj and all its descendants are put
	/// on layer 21.
	/// </summary>
	void setInvisibleLayer(GameObject obj)
	{
		int layerNo = 21;

		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach (Transform trans in children)
		{
			trans.gameObject.layer = layerNo;
		}

		//いらん可能性大だが一応.
		obj.layer = layerNo;
	}

}
