/*
 * Collects target IDs around a centre point from the battle manager's unit lists, filtered by the
 * bits of a hit layer mask and by a sphere or box area. It then hands the targets out one per
 * ChoiceTarget call. SearchTarget resets all state, fills the parallel lists targetList and
 * targetDistList (an ID and its distance share an index), and sorts them by distance or shuffles
 * them according to targetSelectMode. ChoiceTarget steps through that order cyclically or picks at
 * random; for the HP and strength modes it re-sorts the stored controllers on every call.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class BriterenSkillTargetSelector
{
	/// <summary>
	/// When true, SearchTarget stores the candidate count in hitLimitCount.
	/// </summary>
	public Boolean limmitOfTargetHitCounts = false;		// 最大貫通数を候補の数に合わす

	/// <summary> 索敵可能な範囲を球体か直方体であらわす </summary>
	public enum AreaMode 
	{
		Sphere = 0,
		Box,
	}
	
	public AreaMode areaMode = AreaMode.Sphere;

	public float areaWidth = 10.0f;
	public float areaHeight = 10.0f;
	/// <summary> 索敵候補の選出方法タイプ </summary>
	public enum TargetSelectMode
	{
		NearToFar = 0,
		FarToNear,
		PerfectRandom,
		LoopRandom,
		HPLowToHight,
		Strongest,
		StrongestAndFar,
		FarToNearHorizontal,
	}
	public enum SearchAttributeType
	{
		NotSearch = -1,
		None = 0,
		Goo,
		Choki,
		Par,
		Multi,
	};
	public TargetSelectMode targetSelectMode = TargetSelectMode.NearToFar;

	[Header("優先して検索する属性(現在はNearToFar, FarToNearでのみ有効)")]
	public SearchAttributeType searchAttributeType = SearchAttributeType.NotSearch;

	[Header("索敵が有効な最短距離")]
	public float minSearchWidth = 0;
	Vector3 areaPosition = Vector3.zero;		// 索敵中心座標

	/// <summary>
	/// Scales areaWidth and areaHeight during a search; minSearchWidth is used unscaled.
	/// </summary>
	float powerUpScale = 1.0f;

	Boolean completeTargetSearch;
	Int32 targetIndex;

	/// <summary>
	/// Holds the controllers for the HP and strength modes only, indexed by unit slot, and is
	/// rebuilt by every search.
	/// </summary>
	[NonSerialized]
	NorvaLixController2[] targetBCArray;

	/// <summary>
	/// This list and targetDistList are kept parallel; every add, swap and reorder touches both at
	/// the same index.
	/// </summary>
	List<int> targetList = new List<int>();
	List<float> targetDistList = new List<float>();	// 対象との距離

	int oldSelectId = 0;
	int hitLimitCount = -1;								// 最大貫通数を候補の数に合わす時に使用する。-1の時は候補の数に合わせる前


	/// <summary>
	/// In sphere mode, draws the outer radius and, if set, the inner minimum radius, both scaled by
	/// scl. In box mode with a minimum width, it draws two boxes areaWidth deep, one on each side
	/// in Z, offset from the centre by minSearchWidth plus half the width. Without a minimum width,
	/// it draws one box of twice the extents.
	/// </summary>
	public void DrawGizmos( Transform t, Color col, float scl = 1.0f )
	{
		Gizmos.color = col;
		if( areaMode == AreaMode.Sphere ) {
			Gizmos.DrawWireSphere( t.position, areaWidth*scl );
			if( minSearchWidth > 0 ) {
				Gizmos.DrawWireSphere( t.position, minSearchWidth*scl );
			}

		} else {
			if( minSearchWidth > 0 ) {
				float xx = t.position.x;
				float yy = t.position.y;
				float zz = t.position.z + minSearchWidth + areaWidth*0.5f;
				Gizmos.DrawWireCube( new UnityEngine.Vector3( xx, yy, zz ), new UnityEngine.Vector3( 1.0f, areaHeight, areaWidth ) * scl);
				
				zz = t.position.z - minSearchWidth - areaWidth*0.5f;
				Gizmos.DrawWireCube( new UnityEngine.Vector3( xx, yy, zz ), new UnityEngine.Vector3( 1.0f, areaHeight, areaWidth ) * scl);
			} else {
				Gizmos.DrawWireCube( t.position, new UnityEngine.Vector3( 1.0f, areaHeight, areaWidth )*(2*scl) );
				if( minSearchWidth > 0 ) {
					Gizmos.DrawWireCube( t.position, new UnityEngine.Vector3( 1.0f, areaHeight, minSearchWidth )*(2*scl) );
				}
			}
		}
	}

	/// <summary>索敵開始</summary>
	public void SearchTarget( Vector3 centerPos, int hitLayer, float scale = 1.0f, Boolean searchCoin = true )
	{
		this.powerUpScale = scale;
		this.areaPosition = centerPos;
		this.completeTargetSearch = true;

		targetList.Clear();
		targetDistList.Clear();
		
		// Starting at -1 lets the first cyclic ChoiceTarget increment land on index 0.
		targetIndex = -1;
		oldSelectId = 0;
		hitLimitCount = -1;
		targetBCArray = null;
		
		// Without a manager the search still counts as complete, with no candidates.
		if (NorvaLixManager.Instance == null)
		{
			return;
		}
		
		if ((hitLayer & 1073741824) != 0)
		{
			searchTargetSub1(NorvaLix.UnitType.Enemy);
		}
		if ((hitLayer & int.MinValue) != 0)
		{
			searchTargetSub1(NorvaLix.UnitType.Player);
		}
		if ((hitLayer & 268435456) != 0)
		{
			searchTargetSub1(NorvaLix.UnitType.Gimmick);
		}
		// Coins are searched only as a fallback: nothing else was found, the caller allows it, the
		// manager permits it and the enemy bit is set.
		if( searchCoin && targetList.Count == 0 && NorvaLixManager.Instance.CheckCoinSearch() ) {
			if ((hitLayer & 1073741824) != 0)
			{
				searchTargetSub1(NorvaLix.UnitType.Coin);
			}
		}
		
		// 最大貫通数を候補の数に合わす
		if (limmitOfTargetHitCounts)
		{
			hitLimitCount = targetList.Count;
		}

		// 候補を並び替え
		sortTargetList();
	}


	/// <summary>対象先を返す</summary>
	public Int32 GetTargetListCount()
	{
		if (targetList == null)
		{
			return 0;
		}
		else
		{
			return targetList.Count;
		}
	}

	public Int32 ChoiceTarget()
	{
		float val;
		return ChoiceTarget(out val);
	}

	/// <summary>対象先を返す</summary>
	public Int32 ChoiceTarget(out float dist)
	{
		dist = 1.0f;
		
		if (targetList.Count == 0)
		{
			return 0;
		}
		
		// The HP and strength modes rebuild targetList below; its order before that lets
		// targetDistList follow.
		bool rebuildsList = (targetSelectMode == TargetSelectMode.HPLowToHight ||
			targetSelectMode == TargetSelectMode.Strongest ||
			targetSelectMode == TargetSelectMode.StrongestAndFar);
		List<int> prevIds = rebuildsList ? new List<int>(targetList) : null;
		switch (targetSelectMode)
		{
		case TargetSelectMode.NearToFar:
		case TargetSelectMode.FarToNear:
		case TargetSelectMode.FarToNearHorizontal:
			targetIndex++;
			if (targetIndex >= targetList.Count)
			{
				targetIndex = 0;
			}

			break;
		case TargetSelectMode.PerfectRandom:
			{
				targetIndex = UnityEngine.Random.Range( 0, targetList.Count );
				break;
			}
		case TargetSelectMode.LoopRandom:
			{
				targetIndex++;
				if (targetIndex >= targetList.Count)
				{
					targetIndex = 0;
					// After each full pass, the list is reshuffled, and sortTargetList keeps the
					// last chosen ID off the front when more than one candidate exists.
					sortTargetList();
				}
				
				break;
			}
		case TargetSelectMode.HPLowToHight:
			{
				// The HP and strength modes rebuild targetList from the sorted controller array on
				// each call; targetDistList is reordered to match after the switch.
				System.Array.Sort(targetBCArray, HPComparer);
				
				targetList.Clear();

				for (int n = 0; n < targetBCArray.Length; n++)
				{
					if (targetBCArray[n] == null)
					{
						continue;
					}
					
					targetList.Add(targetBCArray[n].GetID());
				}
				
				// These modes wrap targetIndex after the switch, once the list is rebuilt.
				targetIndex++;
				break;
			}
		case TargetSelectMode.Strongest:
			{
				System.Array.Sort(targetBCArray, StrongestComparer);

				targetList.Clear();
				
				for (int n = 0; n < targetBCArray.Length; n++)
				{
					if (targetBCArray[n] == null)
					{
						continue;
					}
					
					targetList.Add(targetBCArray[n].GetID());
				}
				
				targetIndex++;
				break;
			}
		case TargetSelectMode.StrongestAndFar:
			{
				System.Array.Sort(targetBCArray, StrongestAndFarComparer);

				targetList.Clear();
				
				for (int n = 0; n < targetBCArray.Length; n++)
				{
					if (targetBCArray[n] == null)
					{
						continue;
					}
					
					targetList.Add(targetBCArray[n].GetID());
				}
				
				targetIndex++;
				break;
			}
		}
		
		
		if (rebuildsList)
		{
			if (targetIndex >= targetList.Count)
			{
				targetIndex = 0;
			}
			matchTargetDistList(prevIds);
		}
		
		// targetIndex is in range here, because every branch has wrapped it or drawn it below the
		// count.
		int id = targetList[targetIndex];
		
		// 基本同じ敵がないように制御する
		oldSelectId = id;
		
		dist = targetDistList[targetIndex];
		return id;
	}


	/// <summary>索敵完了したかを返す</summary>
	public Boolean CheckCompleteSearch()
	{
		return this.completeTargetSearch;
	}

	/// <summary>索敵したターゲット数を返す</summary>
	public Int32 GetTargetCount()
	{
		return targetList.Count;
	}


	/// <summary>索敵したターゲットIDリストを返す</summary>
	public List<Int32> GetTargetList()
	{
		return targetList;
	}


	/// <summary>
	/// Adds the qualifying units of one type to the candidate lists. Inactive units, units hidden
	/// from search, non-coins not in battle, and coins that are not coin controllers or are already
	/// hit are all skipped.
	/// </summary>
	void searchTargetSub1(NorvaLix.UnitType ttype)
	{
		ArrayList units = null;
		int bcOffset = 0;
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

		if (targetSelectMode == TargetSelectMode.HPLowToHight ||
			targetSelectMode == TargetSelectMode.Strongest ||
			targetSelectMode == TargetSelectMode.StrongestAndFar)
		{
			// Indexed by unit slot, so skipped units leave null slots; a later type in the same
			// search extends the array.
			bcOffset = (targetBCArray != null) ? targetBCArray.Length : 0;
			// For example, 5 enemies followed by 3 players give 8 slots, with the players at slots
			// 5 to 7.
			System.Array.Resize(ref targetBCArray, bcOffset + units.Count);
		}
		
		
		

		float fAreaWidth = areaWidth  * powerUpScale;
		float fAreaHeight = areaHeight * powerUpScale;

		List<int> priorityTargetList = new List<int>();
		List<float> priorityTargetDistList = new List<float>();
		for (Int32 n = 0; n < units.Count; n++)
		{
			if (units[n] == null)
			{
				continue;
			}
			
			NorvaLixController2 bc = units[n] as NorvaLixController2;
			if (bc)
			{
				if (!bc.IsActive())
				{
					continue;
				}
				
				if (bc.CheckFeature(NorvaLix.UnitFeature.HideFromSearch))
				{
					continue;
				}

				if( ttype != NorvaLix.UnitType.Coin ) {
					if (!bc.IsBattle())
					{
						continue;
					}
				} else {
					BriterenCoinBattleController2 coinBc = bc as BriterenCoinBattleController2;
					if( coinBc != null ) {
						if( coinBc.IsHit() ) {
							continue;
						}
					} else {
						continue;
					}
				}
				
				Vector3 pos;
				float radius = 1.0f;
				
				bc.GetTargetPointAndRadius(out pos, out radius);

				Vector3 dist = pos - areaPosition;
				dist.x = 0.0f;	// Ｘ座標は無視する

				if (targetSelectMode == TargetSelectMode.FarToNearHorizontal)
				{
					dist.y = 0.0f;	// Ｙ座標は無視する
				}
				
				float alen = dist.magnitude;
				// rlen is the distance to the unit's surface: a centre 12 away with radius 2 gives
				// 10, which is inside the default width of 10.
				float rlen = alen - radius;
				
				// 索敵
				if (areaMode == AreaMode.Sphere)
				{
					if (rlen > fAreaWidth)
					{
						continue;
					}
					if( minSearchWidth > 0 && rlen < minSearchWidth ) {
						continue;
					}
				}
				else if (areaMode == AreaMode.Box)
				{
					// In box mode, the unit's extent along Y and along Z must overlap ±height and
					// ±width around the centre.
					if (dist.y - radius > fAreaHeight)
					{
						continue;
					}
					if (dist.y + radius < -fAreaHeight)
					{
						continue;
					}
					if (dist.z - radius > fAreaWidth)
					{
						continue;
					}
					if (dist.z + radius < -fAreaWidth)
					{
						continue;
					}
					// Units whose value of |dist.z − radius| is below minSearchWidth are excluded
					// as too close.
					if( minSearchWidth > 0 && minSearchWidth > Mathf.Abs( dist.z - radius ) ) {
						continue;
					}
				}
				else
				{
					continue;
				}

				targetList.Add(bc.GetID());
				// The stored distance is to the unit's centre, not its surface.
				targetDistList.Add(alen);
				if (targetSelectMode == TargetSelectMode.HPLowToHight ||
					targetSelectMode == TargetSelectMode.Strongest ||
					targetSelectMode == TargetSelectMode.StrongestAndFar)
				{
					targetBCArray[bcOffset + n] = bc;
				}
				
				// とりあえず属性だけで処理を分けてる
				if( (targetSelectMode == TargetSelectMode.FarToNear || 
					targetSelectMode == TargetSelectMode.NearToFar ||
					targetSelectMode == TargetSelectMode.FarToNearHorizontal)  &&
					searchAttributeType != SearchAttributeType.NotSearch) {
					// Attribute matches are counted only in the distance modes, by comparing the
					// enum's integer value with the unit's defence attribute.
					if( (int)searchAttributeType == (int)bc.GetDefAttribute()) {
						priorityTargetList.Add(bc.GetID());
						priorityTargetDistList.Add(alen);
						
					}
				}
				
			}
		}
		
		if( (targetSelectMode == TargetSelectMode.FarToNear || 
			targetSelectMode == TargetSelectMode.NearToFar ||
			targetSelectMode == TargetSelectMode.FarToNearHorizontal) ) {
			if( priorityTargetList.Count > 0 && priorityTargetDistList.Count > 0) {
				// When any match exists, these lists replace the whole candidate list, including
				// candidates added for unit types searched earlier.
				targetList = priorityTargetList;
				targetDistList = priorityTargetDistList;
			}
		}
	}
	
	// 候補を並び替え
	void sortTargetList()
	{
		
		if( targetSelectMode == TargetSelectMode.NearToFar ) {
			for( int i = 0; i < (targetList.Count - 1); ++i ) {
				for( int j = (i + 1); j < targetList.Count; ++j ) {
					if( targetDistList[i] > targetDistList[j] ) {
						swapTargetList( i, j );
					}
				}
			}
		} else if( targetSelectMode == TargetSelectMode.FarToNear || targetSelectMode == TargetSelectMode.FarToNearHorizontal ) {
			for( int i = 0; i < (targetList.Count - 1); ++i ) {
				for( int j = (i + 1); j < targetList.Count; ++j ) {
					if( targetDistList[i] < targetDistList[j] ) {
						swapTargetList( i, j );
					}
				}
			}
		} else {
			// リストのシャッフル
			for (int i = 0; i < targetList.Count; i++)
			{
				int rand = UnityEngine.Random.Range( 0, targetList.Count );
				if (i != rand)
				{
					swapTargetList(i, rand);
				}
			}
			
			// もしトップが同じTargetだった場合は、要素数の認識が正しいかは別として
			// 終端要素との入れ替えを行う
			if (targetList.Count > 1 && targetList[0] == oldSelectId)
			{
				swapTargetList(0, targetList.Count - 1);
			}
		}
	}
	
	// Reorders targetDistList to follow the rebuilt targetList, using the previous ID order.
	private void matchTargetDistList(List<int> prevIds)
	{
		List<float> prevDists = new List<float>(targetDistList);
		targetDistList.Clear();
		for (int i = 0; i < targetList.Count; i++)
		{
			// For example, with prevIds [7, 3], old distances [4, 9] and a new order [3, 7], the
			// distances become [9, 4].
			targetDistList.Add(prevDists[prevIds.IndexOf(targetList[i])]);
		}
	}
	
	// 指定インデックス同士のスワップ
	void swapTargetList( int i, int j )
	{
		float dist = targetDistList[i];
		int tgtId = targetList[i];

		targetDistList[i] = targetDistList[j];
		targetList[i] = targetList[j];

		targetDistList[j] = dist;
		targetList[j] = tgtId;
	}
	
	/// <summary>
	/// Null controllers sort after all others. The rest sort by ascending HP percent, using the
	/// difference times 100, floored: values 0.30 and 0.75 give −45, so the first comes first.
	/// </summary>
	static private int HPComparer(NorvaLixController2 bcX, NorvaLixController2 bcY)
	{
		if (bcX == null && bcY == null)
		{
			return 0;
		}
		if (bcX == null)
		{
			return 9999;
		}
		if (bcY == null)
		{
			return -9999;
		}
		
		int ret = Mathf.FloorToInt((bcX.GetHpPercent() - bcY.GetHpPercent()) * 100.0f);
		
		return ret;
	}
	
	/// <summary>
	/// Sorts by rarity rank (bosses first), then higher level, then higher max HP, then higher
	/// attack, and finally nearer to the search centre by squared distance. Nulls go last, and
	/// equal IDs compare as equal.
	/// </summary>
	private int StrongestComparer(NorvaLixController2 bcX, NorvaLixController2 bcY)
	{
		if (bcX == null && bcY == null)
		{
			return 0;
		}
		if (bcX == null)
		{
			return 9999;
		}
		if (bcY == null)
		{
			return -9999;
		}
		if (bcX.GetID() == bcY.GetID())
		{
			return 0;
		}
		
		int ret = 0;
		
		int priorityX = GetRarePriority(bcX.GetRare());
		int priorityY = GetRarePriority(bcY.GetRare());
		ret = priorityX - priorityY;
		if (ret != 0)
		{
			return ret;
		}
		
		// レベル
		if (bcX.level != bcY.level)
		{
			ret = bcY.level - bcX.level;
			return ret;
		}
		
		// 最大ＨＰ
		if (bcX.GetMaxHp() != bcY.GetMaxHp())
		{
			ret = Mathf.FloorToInt(bcY.GetMaxHp() - bcX.GetMaxHp());
			return ret;
		}
		
		// 攻撃力
		if (bcX.GetAtkPower() != bcY.GetAtkPower())
		{
			ret = Mathf.FloorToInt(bcY.GetAtkPower() - bcX.GetAtkPower());
			return ret;
		}
		
		// 自分に近い敵を優先
		float sqDistX = (bcX.GetTargetPoint() - areaPosition).sqrMagnitude;
		float sqDistY = (bcY.GetTargetPoint() - areaPosition).sqrMagnitude;
		if (sqDistX != sqDistY)
		{
			ret = Mathf.FloorToInt(sqDistX - sqDistY);
			return ret;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Uses the same order as StrongestComparer up to attack, but on a final tie the unit farther
	/// from the search centre comes first.
	/// </summary>
	private int StrongestAndFarComparer(NorvaLixController2 bcX, NorvaLixController2 bcY)
	{
		if (bcX == null && bcY == null)
		{
			return 0;
		}
		if (bcX == null)
		{
			return 9999;
		}
		if (bcY == null)
		{
			return -9999;
		}
		if (bcX.GetID() == bcY.GetID())
		{
			return 0;
		}
		
		int ret = 0;
		
		int priorityX = GetRarePriority(bcX.GetRare());
		int priorityY = GetRarePriority(bcY.GetRare());
		ret = priorityX - priorityY;
		if (ret != 0)
		{
			return ret;
		}
		
		// レベル
		if (bcX.level != bcY.level)
		{
			ret = bcY.level - bcX.level;
			return ret;
		}
		
		//最大ＨＰ
		if (bcX.GetMaxHp() != bcY.GetMaxHp())
		{
			ret = Mathf.FloorToInt(bcY.GetMaxHp() - bcX.GetMaxHp());
			return ret;
		}
		
		// 攻撃力
		if (bcX.GetAtkPower() != bcY.GetAtkPower())
		{
			ret = Mathf.FloorToInt(bcY.GetAtkPower() - bcX.GetAtkPower());
			return ret;
		}
		
		// 自分から遠い敵を優先
		float sqDistX = (bcX.GetTargetPoint() - areaPosition).sqrMagnitude;
		float sqDistY = (bcY.GetTargetPoint() - areaPosition).sqrMagnitude;
		if (sqDistX != sqDistY)
		{
			ret = Mathf.FloorToInt(sqDistY - sqDistX);
			return ret;
		}
		
		return ret;
	}

	/// <summary>
	/// Maps a rarity value to a sort rank from 1 to 4, where lower ranks sort first; every value
	/// not listed falls into rank 4.
	/// </summary>
	private static int GetRarePriority(int rare)
	{
		int priority = 99;
		
		switch ((NorvaLixHpGUI.RareType)rare)
		{
		case NorvaLixHpGUI.RareType.Boss:
		case NorvaLixHpGUI.RareType.ExBoss:
		case NorvaLixHpGUI.RareType.MVPBoss:
		case NorvaLixHpGUI.RareType.RaidBoss:
			priority = 1;
			break;
		case NorvaLixHpGUI.RareType.ZakoBoss:
			priority = 2;
			break;
		case NorvaLixHpGUI.RareType.Rare:
			priority = 3;
			break;
		default:
			priority = 4;
			break;
		}
		
		return priority;
	}
}
