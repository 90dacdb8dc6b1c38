/*
 * A serializable helper that a commander battle controller owns and drives. It ranks candidate
 * targets by configured distance bands, shows a marker at the top-priority range and keeps it in
 * place, and redirects a freshly spawned commander-weapon bullet onto the current target with a
 * skill chosen by band and skill level. Initialize must run first: it stores the user controller
 * and sorts skillRangeSettings so the best band comes first, then places the marker at that band's
 * midpoint. Distances are measured along z only. A target behind the user's facing direction is
 * pushed out of range while tapping, and it selects the last band's skill for the huge weapon.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class GoeCharacterCommander
{
	[Serializable]
	public class SkillRangeSetting
	{
		/// <summary>
		/// A smaller positive value ranks higher. Zero or a negative value sorts after every
		/// positive one. GetPriorityAtDistance returns this value as the target score.
		/// </summary>
		public int priority;
		public float minDist;
		public float maxDist;
		public string[] skillNames = new string[5];

		/// <summary>
		/// Both bounds are exclusive: with minDist 10 and maxDist 20, a distance of 15 is inside,
		/// while 10 and 20 are outside.
		/// </summary>
		public bool IsContain(float dist)
		{
			return (minDist < dist && dist < maxDist);
		}
	}

	private GameObject priorityRangeObj;
	private NorvaLixController2 userBC;

	[SerializeField]
	private float topPriorityLength = 41.25f;
	[SerializeField]
	private float outOfRangeLength = 45f;
	[SerializeField]
	private float hugeWeaponHeight = 40f;

	public SkillRangeSetting[] skillRangeSettings = new SkillRangeSetting[5];

	[SerializeField]
	private string priorityRangeSkillName = string.Empty;

	public void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		for(int i = 0; i < skillRangeSettings.Length; ++i)
		{
			// Null bands are skipped, but null or empty names inside a band are still added.
			if (skillRangeSettings[i] == null) continue;

			for(int j = 0; j < skillRangeSettings[i].skillNames.Length; ++j)
			{
				abnames.Add(skillRangeSettings[i].skillNames[j]);
			}
		}
		abnames.Add(priorityRangeSkillName);
	}

	public void Initialize(NorvaLixController2 user)
	{
		if (user == null)
		{
			Debug.LogError ("Initialize Failed @ GoeCharacterCommander");
			return;
		}
		userBC = user;

		// 優先射程別にソート
		System.Array.Sort(skillRangeSettings, SkillRangeSetComparer);

		// 最短の優先射程位置は、自分から一番近い位置
		var strs = skillRangeSettings [0];
		// A band with minDist 10 and maxDist 30 places the marker 20 along z from the user.
		topPriorityLength = (strs.maxDist + strs.minDist) * 0.5f;
	}

	public void ShowTopPriorityRange()
	{
		if (userBC == null) return;

		if (priorityRangeObj == null)
		{
			// The first call creates the marker through the user's direct skill. Later calls
			// reactivate the existing object.
			priorityRangeObj = userBC.GoDirectSkill (priorityRangeSkillName, false, false);
		}
		else
		{
			priorityRangeObj.SetActive (true);
		}

		if (priorityRangeObj == null)
		{
			// 司令官以外の場合はｺﾚﾅｲんやで
			return;
		}

		var pos = userBC.myTransform.position;
		// The offset is always toward +z, whichever way the user faces.
		pos.z += topPriorityLength;
		priorityRangeObj.transform.position = pos;
	}

	public IEnumerator UpdatePriorityRangePos()
	{
		// Runs once per frame at end of frame while the marker exists and is active. Only z
		// follows the user.
		while(priorityRangeObj && priorityRangeObj.activeSelf)
		{
			if (userBC == null || !userBC.IsRunning()) break;

			Vector3 pos = priorityRangeObj.transform.position;
			pos.z = userBC.myTransform.position.z + topPriorityLength;
			priorityRangeObj.transform.position = pos;
			yield return new WaitForEndOfFrame();
		}
	}

	public void HideTopPriorityRange()
	{
		if (userBC == null) return;

		if (priorityRangeObj == null)
		{
			return;
		}

		userBC.StopCoroutine("UpdatePriorityRangePos");

		var skill = priorityRangeObj.GetComponent<GoeSkill2>();
		// A marker without GoeSkill2 stays active and its reference is kept, so a later Show
		// reuses the same object.
		if (skill == null)
		{
			// NorvaLixWeaponSkill系で消えないのでPoolManagerにはしばらく居続けます。
			// でも使いまわしているオブジェクトなので弾は出ないはずです。
			return;
		}
		skill.EndSkill();

		// Cleared so the next Show creates a fresh marker.
		priorityRangeObj = null;
	}

	public bool SearchTopPriorityTarget(out Vector3 outpos, out float outr, out float outdist, out int outtargetid)
	{
		List<NorvaLixController2> targetList = null;

		// Players target enemies while any enemy is alive, and coins otherwise. Enemies target
		// players. Any other unit type gets no list and the method returns false.
		if (userBC.myUnitType == NorvaLix.UnitType.Player)
		{
			if (NorvaLixManager.Instance.CheckAliveEnemyCount() > 0)
			{
				targetList = new List<NorvaLixController2> ((NorvaLixController2[]) NorvaLixManager.Instance.enemyUnits.ToArray (typeof(NorvaLixController2)));
			} 
			else
			{
				targetList = new List<NorvaLixController2> ((NorvaLixController2[]) NorvaLixManager.Instance.coinUnits.ToArray (typeof(NorvaLixController2)));
			}
		}
		else if (userBC.myUnitType == NorvaLix.UnitType.Enemy)
		{
			targetList = new List<NorvaLixController2> ((NorvaLixController2[]) NorvaLixManager.Instance.playerUnits.ToArray (typeof(NorvaLixController2)));
		}

		if (targetList == null || targetList.Count == 0)
		{
			outpos = Vector3.zero;
			outr = 0f;
			outdist = 0f;
			outtargetid = 0;
			return false;
		}

		// 優先順に並び替えた上で、最上位の攻撃対象を探す。
		targetList.Sort(TargetComparer);

		NorvaLixController2 targetBC = null;
		for(int i = 0; i < targetList.Count; ++i)
		{
			targetBC = targetList[i];
			if (targetBC != null)
			{
				break;
			}
		}

		if (targetBC == null)
		{
			outpos = Vector3.zero;
			outr = 0f;
			outdist = 0f;
			outtargetid = 0;
			return false;
		}

		// The reported distance is along z only, and the radius is always 0.
		outpos = targetBC.GetTargetPoint();
		outr = 0f;
		outdist = GetHorizontalDistance (outpos);
		outtargetid = targetBC.GetID();
		return true;
	}

	public void GoHugeWeaponAttack(int hugeWeaponID)
	{
		if (userBC == null) return;

		// VFXが飛んでくるとき
		var hugeWeaponBC = GoeSkillPoolManager.Instance.GetBattleController(hugeWeaponID);
		if (hugeWeaponBC == null)
		{
			return;
		}

		// 弾じゃないとき
		var exBulletBC = hugeWeaponBC as GoeExBulletBattleController;
		if (exBulletBC == null)
		{
			return;
		}

		// 司令官の一撃用の挙動をしていないとき
		if (exBulletBC.moveType != GoeExBulletBattleController.MoveType.CommanderWeapon)
		{
			return;
		}

		// いま作ったばかりのVFXが飛んできていることを利用して
		// 一撃用の挙動で、狙った位置に飛んでくるようにしている。

		// 弾の射出位置を、自分の位置にあわせる
		var pos = exBulletBC.myTransform.position;

		// 弾の射出位置と、狙っているターゲット位置をあわせる。
		var target = userBC.GetEnemyTargetPoint();
		pos.y = target.y + hugeWeaponHeight;
		pos.z = target.z;
		exBulletBC.myTransform.position = pos;

		// 狙っているターゲットIDをあわせる
		exBulletBC.myTransform.localScale = Vector3.one;
		exBulletBC.myTransform.rotation = Quaternion.identity;
		exBulletBC.SetEnemyTargetID(userBC.GetEnemyTargetID());

		// 狙っているターゲットidにあった射程1or2を取得し
		string skillName = GetHugeWeaponSkillName();

		// 弾を目的位置に飛ばせる！
		exBulletBC.GoDirectSkill(skillName, false, false);
	}

	private string GetHugeWeaponSkillName()
	{
		// Skill level 1 gives index 0. Controllers of other types keep index 0. The index must
		// fall within skillNames (5 entries by default).
		int weaponIndex = 0;		// 初期値は武器1
		if (userBC.myUnitType == NorvaLix.UnitType.Player)
		{
			var pBC = userBC as BriterenPlayerBattleController2;
			if (pBC)
			{
				weaponIndex = pBC.GetSkillLevel()-1;
			}
		}
		else if (userBC.myUnitType == NorvaLix.UnitType.Enemy)
		{
			var eBC = userBC as GoeRankUpEnemyBattleController;
			if (eBC)
			{
				weaponIndex = eBC.skillLevel-1;
			}
		}

		string range = string.Empty;

		// A target behind the user uses the last array element, which after sorting is the
		// lowest-ranked band.
		if (IsBackPosition(userBC.GetEnemyTargetPoint()) && skillRangeSettings[skillRangeSettings.Length - 1] != null)
		{
			// 背面だったら
			range = skillRangeSettings[skillRangeSettings.Length - 1].skillNames[weaponIndex];
			return range;
		}

		// 狙っている相手の距離を取得
		var dist = GetHorizontalDistance(userBC.GetEnemyTargetPoint());

		for(int i = 0; i < skillRangeSettings.Length; ++i)
		{
			// The first band whose exclusive range holds dist wins. Because the bands are sorted,
			// higher-priority bands are checked first.
			if (skillRangeSettings[i].minDist < dist && dist < skillRangeSettings[i].maxDist)
			{
				// dist < その優先射程設定のmaxDistだったら、出撃位置とVFX名が決まる
				// 出撃位置が決まるのは、その優先射程設定の優先度がに支配される。
				range = skillRangeSettings[i].skillNames[weaponIndex];
				break;
			}
		}

		return range;
	}

	// 水平方向の距離を取得する
	private float GetHorizontalDistance(Vector3 tPos)
	{
		// With x and y zeroed on both points, the result is the absolute z gap: user z 5 and
		// target z -12 give 17.
		var pos = userBC.myTransform.position;
		pos.x = 0f;
		pos.y = 0f;
		tPos.x = pos.x;
		tPos.y = pos.y;

		var dist = Vector3.Distance(tPos, pos);
		return dist;
	}

	// 背面判定をする
	private bool IsBackPosition(Vector3 pos)
	{
		// The comparison is strict, so a target at the same z is never behind the user.
		if (userBC.CheckRightDirection())
		{
			// 右向きの時は、自分より後ろが味方の背面
			return (userBC.myTransform.position.z > pos.z);
		}
		else
		{
			// 左向きの時は、自分より後ろが味方の背面
			return (userBC.myTransform.position.z < pos.z);
		}
	}

	// 降順に並び替える(priority = 0 の時は一番下)
	private int SkillRangeSetComparer(SkillRangeSetting stX, SkillRangeSetting stY)
	{
		// The large values work like ±1, because Sort only uses their sign.
		if (stX == null && stY == null) return 0;	// どちらもnull
		if (stX == null) return 9999;				// xだけnullなのでyの方が順位が上
		if (stY == null) return -9999;				// yだけnullなのでxの方が順位が上

		// xの優先度が0の時は一番後なので大きい値を返す
		if (stX.priority <= 0) return 9999;

		// yの優先度が0の時は一番後なので大きい値を返す
		if (stY.priority <= 0) return -9999;

		// 優先度が高い順に並び替える
		return (stX.priority - stY.priority);
	}

	private bool IsTapState()
	{
		// Tapping covers ShotWait, Shot and TapSkill, the only modes in which a target behind the
		// user is excluded.
		if (userBC == null) return false;

		switch(userBC.nowMode)
		{
		case NorvaLix.CharaMode.ShotWait:
		case NorvaLix.CharaMode.Shot:
		case NorvaLix.CharaMode.TapSkill:
			return true;
		default:
			return false;
		}
	}

	// 優先度順に並び替える
	// 優先度リストの上の要素ほど、優先度を高く評価する
	private int TargetComparer(NorvaLixController2 bcX, NorvaLixController2 bcY)
	{
		if (bcX == null && bcY == null) return 0;	// どちらもnull
		if (bcX == null) return 9999;				// xだけnullなのでyの方が順位が上
		if (bcY == null) return -9999;				// yだけnullなのでxの方が順位が上

		if (bcX.GetID() == bcY.GetID())
		{
			// IDが同じだったらそもそも抽選の対象にしない
			return 0;
		}

		// 攻撃対象のステートを見て、攻撃対象外だったら"非常に評価が低い"状態にする
		if (bcX.myUnitType != NorvaLix.UnitType.Coin && !bcX.IsBattle()) return 9999;
		if (bcY.myUnitType != NorvaLix.UnitType.Coin && !bcY.IsBattle()) return -9999;

		var xpos = bcX.GetTargetPoint();
		var xdis = GetHorizontalDistance(xpos);
		// The 9999 sentinel lies outside every band whose maxDist is below it, so it scores
		// priority 9999.
		if (outOfRangeLength <= xdis)
		{
			xdis = 9999f;
		}
		else if (IsTapState() && IsBackPosition(xpos))
		{
			// 味方の背面は撃たない
			xdis = 9999f;
		}

		var ypos = bcY.GetTargetPoint();
		var ydis = GetHorizontalDistance(ypos);
		if (outOfRangeLength <= ydis)
		{
			ydis = 9999f;
		}
		else if (IsTapState() && IsBackPosition(ypos))
		{
			// 味方の背面は撃たない
			ydis = 9999f;
		}

		// A target at 15 in a priority-1 band against one at 25 in a priority-2 band gives 1 - 2 =
		// -1, so the first target sorts first.
		var xval = GetPriorityAtDistance(xdis);
		var yval = GetPriorityAtDistance(ydis);

		// A lower priority number wins. Ties go to the nearer target, with the gap scaled by 100
		// and truncated toward zero, so gaps under 0.01 compare equal in either order.
		if (xval != yval)
		{
			return xval - yval;
		}

		// With xdis 12.30 and ydis 12.10, the result is about 20, which is positive, so y sorts
		// first.
		int val = (int)((xdis - ydis) * 100f);

		return val;
	}

	// 射程ベースの順位付けで、距離に対応する優先度を取得する
	private int GetPriorityAtDistance(float dist)
	{
		// The 9999 sentinel distances also arrive here and are looked up like any other distance.
		if (dist < 0f) dist *= -1f;

		for(int i = 0; i < skillRangeSettings.Length; ++i)
		{
			if (skillRangeSettings[i].IsContain(dist))
			{
				return skillRangeSettings[i].priority;
			}
		}

		// No band matched, so the result ranks after every configured band whose priority is below
		// 9999.
		return 9999;
	}
}
