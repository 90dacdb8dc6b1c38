/*
 * Finds a target for a battle unit in the manager's coin, enemy or player list. Each candidate is
 * tested against a search box and a distance ring in the local Y–Z plane, and the same volumes are
 * drawn as editor gizmos. Both search overloads score a candidate the same way: 1 if it is inside
 * the height band and past the start Z, 2 if it is also inside the min–max ring, and 3 if an
 * attribute or buff condition also holds. The highest score wins, and ties go to the nearest
 * target point, or the farthest when requested. CheckSearchBox repeats only the box test for a
 * given sphere. Awake must run before any search, because the searches read the cached transform.
 */
using UnityEngine;
using System.Collections;
using ZenviTiaUtil;
using P31RestKit;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenEnemySearchBox")]
public class BriterenEnemySearchBox : MonoBehaviour
{
	/// <summary>
	/// When set, distances ignore height as well as X, and the gizmos draw the ring as vertical
	/// lines instead of spheres.
	/// </summary>
	public bool horizonOnly;
	/// <summary>
	/// When set, candidates can score at most 1, because the min–max ring test is skipped.
	/// </summary>
	public bool distanceSearchOnly;
	/// <summary>
	/// Chooses how scl scales the height band: false scales only the band's height around
	/// enemySearchStartY, and true scales both band edges from zero. With start 3, height 5 and scl
	/// 2, false gives -2..8 and true gives 1..11.
	/// </summary>
	public bool zeroCenterScaling;
	/// <summary>
	/// When set, ties are broken on the distance to the target point's surface (distance minus
	/// radius) rather than to its center.
	/// </summary>
	public bool includeTargetPointRadiusInDistance;

	private Transform myTransform;

	public float enemySearchStartZ = 1.0f;
	public float enemySearchStartY = 3.0f;
	public float enemySearchWidth = 100.0f;
	public float enemySsearchHeight = 5.0f;
	public float minSearchLength = 2.0f;
	public float maxSearchLength = 8.0f;
	/// <summary>
	/// When set, the box also reaches into negative Z, because the Z test uses the absolute offset,
	/// and a second box is drawn.
	/// </summary>
	public bool mirrorSearchBox = true;

	public enum SearchAttributeType
	{
		NotSearch = -1,
		None = 0,
		Goo,
		Choki,
		Par,
		Multi,
	}
	/// <summary>
	/// NotSearch turns off the attribute bonus in the first SearchNearTargetPoint overload; any
	/// other value is compared by its integer value with the candidate's defense attribute.
	/// </summary>
	public SearchAttributeType searchAttributeType = SearchAttributeType.NotSearch;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// Cached here and used by the searches instead of transform.
		myTransform = transform;
	}
	void OnDrawGizmosSelected()
	{
		DrawGizmos();
	}
	public void DrawGizmos()
	{
		// The box is drawn at world X zero, not at this object's X, while Y and Z follow the
		// object; its center sits half a width past the start Z.
		float f1 = 0.0f;
		float f2 = transform.position.y + enemySearchStartY;
		float f3 = transform.position.z + enemySearchStartZ + enemySearchWidth * 0.5f;
		Gizmos.DrawWireCube(new Vector3(f1,f2,f3),new Vector3(5.0f,enemySsearchHeight,enemySearchWidth));
		if(mirrorSearchBox){
			f3 = transform.position.z - enemySearchStartZ - enemySearchWidth * 0.5f;
			Gizmos.DrawWireCube(new Vector3(f1,f2,f3),new Vector3(5.0f,enemySsearchHeight,enemySearchWidth));
		}
		if(!horizonOnly){
			// A minimum length under 0.01 is treated as no inner bound and is not drawn.
			if(minSearchLength >= 0.01f){
				Gizmos.color = new Color(1.0f,0.8f,0.1f);
				Gizmos.DrawWireSphere(transform.position,minSearchLength);
			}
			Gizmos.color = new Color(1.0f,0.3f,0.1f);
			Gizmos.DrawWireSphere(transform.position,maxSearchLength);
		}
		else{
			// In horizon mode the ring is a distance along Z only, so each bound is drawn as a
			// vertical line spanning the unscaled height band.
			if(minSearchLength >= 0.01f){
				Gizmos.color = new Color(1.0f,0.8f,0.1f);
				Gizmos.DrawLine(transform.position + new Vector3(0.0f,enemySearchStartY - enemySsearchHeight * 0.5f,minSearchLength),
				                transform.position + new Vector3(0.0f,enemySearchStartY + enemySsearchHeight * 0.5f,minSearchLength));
				if(mirrorSearchBox){
					Gizmos.DrawLine(transform.position + new Vector3(0.0f,enemySearchStartY - enemySsearchHeight * 0.5f,-minSearchLength),
					                transform.position + new Vector3(0.0f,enemySearchStartY + enemySsearchHeight * 0.5f,-minSearchLength));
				}
			}
			Gizmos.color = new Color(1.0f,0.3f,0.1f);
			Gizmos.DrawLine(transform.position + new Vector3(0.0f,enemySearchStartY - enemySsearchHeight * 0.5f,maxSearchLength),
			                transform.position + new Vector3(0.0f,enemySearchStartY + enemySsearchHeight * 0.5f,maxSearchLength));
			if(mirrorSearchBox){
				Gizmos.DrawLine(transform.position + new Vector3(0.0f,enemySearchStartY - enemySsearchHeight * 0.5f,-maxSearchLength),
				                transform.position + new Vector3(0.0f,enemySearchStartY + enemySsearchHeight * 0.5f,-maxSearchLength));
			}
		}
	}
	/// <summary>
	/// Picks from the coin list when coin is set, else the enemy list when enemy is set, else the
	/// player list. It returns true with the chosen unit's target point, radius, Y–Z distance and
	/// ID in the out values, or false with zeroed outputs when no unit qualifies. scl scales the
	/// box start, the height band and the ring.
	/// </summary>
	public bool SearchNearTargetPoint(bool enemy,
	                                  bool coin,
	                                  float scl,
	                                  bool priorityFar,
	                                  out Vector3 outpos,
	                                  out float outr,
	                                  out float outdist,
	                                  out int outtargetid)
	{
		outpos = Vector3.zero;
		outr = 0.0f;
		outdist = 0.0f;
		outtargetid = 0;
		ArrayList list = null;
		if(coin){
			list = NorvaLixManager.Instance.coinUnits;
		}
		else if(enemy){
			list = NorvaLixManager.Instance.enemyUnits;
		}
		else{
			list = NorvaLixManager.Instance.playerUnits;
		}

		bool rb = false;

		float myEnemySearchY = enemySearchStartY;
		float othEnemySearchY = enemySearchStartY;
		if(!zeroCenterScaling){
			myEnemySearchY = enemySearchStartY - enemySsearchHeight * scl * 0.5f;
			othEnemySearchY = enemySearchStartY + enemySsearchHeight * scl * 0.5f;
		}
		else{
			myEnemySearchY = (enemySearchStartY - enemySsearchHeight * 0.5f) * scl;
			othEnemySearchY = (enemySearchStartY + enemySsearchHeight * 0.5f) * scl; 
		}

		int CandnType = 0;
		// Best tie-break distance so far; it starts at the extreme value so that the first
		// comparable candidate always wins.
		float farestEnemyTPDist = priorityFar ? float.MinValue : float.MaxValue;
		foreach(NorvaLixController2 bc in list){
			if(bc == null){
				continue;
			}
			if(!bc.IsBattle()){
				continue;
			}
			if(coin){
				// 拾済の硬貨はスルー
				BriterenCoinBattleController2 coinBC = bc as BriterenCoinBattleController2;
				if(coinBC != null && coinBC.IsHit()){
					continue;
				}
			}
			int candID = bc.GetID();
			Vector3 candPos;
			float candRad = 1.0f;
			bc.GetTargetPointAndRadius(out candPos,out candRad);
			// X is dropped, so targets are compared only in the Y–Z plane.
			Vector3 dif = myTransform.position - candPos;
			dif.x = 0.0f;
			if(horizonOnly){
				dif.y = 0.0f;
			}
			float candDistance = dif.magnitude;
			// 優先度計算
			int nType = 0;
			Vector3 dif2 = candPos - myTransform.position;
			dif2.x = 0.0f;
			float absDistance = candDistance;
			float candDistZ = dif2.z;
			if(mirrorSearchBox){
				candDistZ = Mathf.Abs(candDistZ);
			}
			// Each bound is widened by the candidate's radius, so a target whose sphere only
			// touches the band or the start Z still counts.
			if(dif2.y - candRad <= othEnemySearchY &&
			   dif2.y + candRad >= myEnemySearchY &&
			   candDistZ + candRad >= enemySearchStartZ * scl){
				nType = 1;
				if(!distanceSearchOnly &&
				   absDistance + candRad >= minSearchLength * scl &&
				   absDistance - candRad <= maxSearchLength * scl){
					nType = 2;
					// The attribute bonus is added only to units that are already inside the ring.
					if(searchAttributeType != SearchAttributeType.NotSearch &&
					   (int)searchAttributeType == (int)bc.GetDefAttribute()){
						nType += 1;
					}
				}
			}
			// TargetPointまでの距離
			float distSource = includeTargetPointRadiusInDistance ? candDistance - candRad : candDistance;

			// TargetPointの比較。小さいか大きいかに従って単純に入れ替えます。他にうまい方法が考えつかない。
			if(nType > 0){
				// A higher score always replaces the current pick, whatever its distance; an equal
				// score replaces it only when closer, or farther when priorityFar is set.
				if(nType > CandnType){
					CandnType = nType;
					outtargetid = candID;
					outpos = candPos;
					outdist = absDistance;
					outr = candRad;
					farestEnemyTPDist = distSource;
					rb = true;
				}
				else if(nType == CandnType){
					if((!priorityFar && distSource < farestEnemyTPDist) ||
					   (priorityFar && distSource > farestEnemyTPDist)){
						CandnType = nType;
						outtargetid = candID;
						outpos = candPos;
						outdist = absDistance;
						outr = candRad;
						farestEnemyTPDist = distSource;
						rb = true;
					}
				}
			}
			else if(CandnType == 0){
				if((!priorityFar && distSource < farestEnemyTPDist) ||
				   (priorityFar && distSource > farestEnemyTPDist)){
					if(candDistZ > 0.0f){
						CandnType = nType;
						outtargetid = candID;
						outpos = candPos;
						outdist = absDistance;
						outr = candRad;
						farestEnemyTPDist = distSource;
						rb = true;
					}
				}
			}
		}
		return rb;
	}
	/// <summary>
	/// Scores like the overload above, but only over the enemy list, and it skips inactive and dead
	/// units. The third level depends on a buff of type bType instead of an attribute. With
	/// forBuffed it favors units whose bType buff lists this object's parent controller as a
	/// source; otherwise it favors units without the buff or with one applied only by others.
	/// </summary>
	public bool SearchNearTargetPoint(float scl,
	                                  bool priorityFar,
	                                  out Vector3 outpos,
	                                  out float outr,
	                                  out float outdist,
	                                  out int outtargetid,
	                                  NorvaLix.BuffType bType,
	                                  bool forBuffed)
	{
		outpos = Vector3.zero;
		outr = 0.0f;
		outdist = 0.0f;
		outtargetid = 0;
		ArrayList list = NorvaLixManager.Instance.enemyUnits;

		bool rb = false;

		float myEnemySearchY = enemySearchStartY;
		float othEnemySearchY = enemySearchStartY;
		if(!zeroCenterScaling){
			myEnemySearchY = enemySearchStartY - enemySsearchHeight * scl * 0.5f;
			othEnemySearchY = enemySearchStartY + enemySsearchHeight * scl * 0.5f;
		}
		else{
			myEnemySearchY = (enemySearchStartY - enemySsearchHeight * 0.5f) * scl;
			othEnemySearchY = (enemySearchStartY + enemySsearchHeight * 0.5f) * scl; 
		}

		int CandnType = 0;
		float farestEnemyTPDist = priorityFar ? float.MinValue : float.MaxValue;
		foreach(NorvaLixController2 bc in list){
			if(bc == null){
				continue;
			}
			if(!bc.IsActive()){
				continue;
			}
			if(bc.IsDead()){
				continue;
			}
			int candID = bc.GetID();
			Vector3 candPos;
			float candRad = 1.0f;
			bc.GetTargetPointAndRadius(out candPos,out candRad);
			Vector3 dif = myTransform.position - candPos;
			dif.x = 0.0f;
			if(horizonOnly){
				dif.y = 0.0f;
			}
			float candDistance = dif.magnitude;
			// 優先度計算
			int nType = 0;
			Vector3 dif2 = candPos - myTransform.position;
			dif2.x = 0.0f;
			float absDistance = candDistance;
			float candDistZ = dif2.z;
			if(mirrorSearchBox){
				candDistZ = Mathf.Abs(candDistZ);
			}
			if(dif2.y - candRad <= othEnemySearchY &&
			   dif2.y + candRad >= myEnemySearchY &&
			   candDistZ + candRad >= enemySearchStartZ * scl){
				nType = 1;
				if(!distanceSearchOnly &&
				   absDistance + candRad >= minSearchLength * scl &&
				   absDistance - candRad <= maxSearchLength * scl){
					nType = 2;
					var buff = bc.GetBuff(bType);
					if(buff == null){
						// This branch is empty: a unit without the buff stays at 2 when buffed
						// units are wanted.
						if(forBuffed){
						}
						else{
							nType = 3;
						}
					}
					else{
						// The owner is the controller on this object's parent; if none is found, a
						// buffed unit stays at 2.
						NorvaLixController2 mbc = this.transform.parent.GetComponent<NorvaLixController2>();
						if(mbc != null){
							if((buff.sourceCharaIDList.Contains(mbc.GetID()))){
								if(forBuffed){
									nType = 3;
								}
							}
							else{
								if(!forBuffed){
									nType = 3;
								}
							}
						}
					}
				}
			}
			// TargetPointまでの距離
			float distSource = includeTargetPointRadiusInDistance ? candDistance - candRad : candDistance;

			// TargetPointの比較。小さいか大きいかに従って単純に入れ替えます。他にうまい方法が考えつかない。
			if(nType > 0){
				if(nType > CandnType){
					CandnType = nType;
					outtargetid = candID;
					outpos = candPos;
					outdist = absDistance;
					outr = candRad;
					farestEnemyTPDist = distSource;
					rb = true;
				}
				else if(nType == CandnType){
					if((!priorityFar && distSource < farestEnemyTPDist) ||
					   (priorityFar && distSource > farestEnemyTPDist)){
						CandnType = nType;
						outtargetid = candID;
						outpos = candPos;
						outdist = absDistance;
						outr = candRad;
						farestEnemyTPDist = distSource;
						rb = true;
					}
				}
			}
			else if(CandnType == 0){
				if((!priorityFar && distSource < farestEnemyTPDist) ||
				   (priorityFar && distSource > farestEnemyTPDist)){
					if(candDistZ > 0.0f){
						CandnType = nType;
						outtargetid = candID;
						outpos = candPos;
						outdist = absDistance;
						outr = candRad;
						farestEnemyTPDist = distSource;
						rb = true;
					}
				}
			}
		}
		return rb;
	}
	/// <summary>
	/// Returns whether a sphere at pos with radius r passes the same height band and start Z test
	/// that gives a score of 1, without the distance ring.
	/// </summary>
	public bool CheckSearchBox(float scl,Vector3 pos,float r)
	{
		float my = enemySearchStartY;
		float My = enemySearchStartY;
		if(!zeroCenterScaling){
			my = enemySearchStartY - enemySsearchHeight * scl * 0.5f;
			My = enemySearchStartY + enemySsearchHeight * scl * 0.5f;
		}
		else{
			my = (enemySearchStartY - enemySsearchHeight * 0.5f) * scl;
			My = (enemySearchStartY + enemySsearchHeight * 0.5f) * scl; 
		}
		Vector3 dif2 = pos - myTransform.position;
		dif2.x = 0.0f;
		float candDistZ = dif2.z;
		if(mirrorSearchBox){
			candDistZ = Mathf.Abs(candDistZ);
		}
		if(dif2.y - r <= My && dif2.y + r >= my && candDistZ + r >= enemySearchStartZ * scl){
			return true;
		}
		return false;
	}
}
