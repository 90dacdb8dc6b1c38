/*
 * Makes an enemy unit summon planet skills at nearby player units after each normal attack.
 * GoNormalSkill starts ExecExtraSkill by name. After delay1stPlanet, it builds a nearest-first
 * target list sized by skill level, picks a small or big planet skill for each slot from the
 * target's attribute, and fires them planetInterval apart. Each spawned planet bullet is reported
 * back through NotifySpawnedBullet, which aims it at the matching slot in the shared
 * attackTargetInfo. extraSkillRunning marks summoning in progress; battleChangeMode clears it or
 * stops the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorvaLix;
using UnityEngine;
using Random = UnityEngine.Random;

public class GoeAstrologerEnemyBattleController : GoeRankUpEnemyBattleController
{
	#region 占星術師固有ステータス
	[Header("占星術師固有設定")]
	[SerializeField] private float planetLimitDistance = 50f;
	/// <summary>
	/// Percent chance of a small planet for targets not forced to small: with 50,
	/// Random.Range(0,100) values 0 to 49 pick small.
	/// </summary>
	[SerializeField] private int smallPlanetRate = 50;
	/// <summary>
	/// Seconds passed to WaitTime before targets are chosen; 0 or less skips the wait.
	/// </summary>
	[SerializeField] private float delay1stPlanet = 0.5f;
	[SerializeField] private float planetInterval = 0.2f;

	[Header("大惑星召喚スキル")]
	[SerializeField] private string[] GooBigPlanetSkillNames = new string[5];
	[SerializeField] private string[] ChokiBigPlanetSkillNames = new string[5];
	[SerializeField] private string[] ParBigPlanetSkillNames = new string[5];

	[Header("小惑星召喚スキル")]
	[SerializeField] private string[] GooSmallPlanetSkillNames = new string[5];
	[SerializeField] private string[] ChokiSmallPlanetSkillNames = new string[5];
	[SerializeField] private string[] ParSmallPlanetSkillNames = new string[5];
	#endregion 占星術師固有ステータス

	#region バトル内プリロードデータ取得
	/// <summary>
	/// Appends every non-empty planet skill name after the base names so those skills are
	/// preloaded; a name that appears in several arrays is added once per appearance.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		foreach (string abn in GooBigPlanetSkillNames) {
			if (string.IsNullOrEmpty(abn)) continue;
			abnames.Add (abn);
		}
		foreach (string abn in ChokiBigPlanetSkillNames) {
			if (string.IsNullOrEmpty(abn)) continue;
			abnames.Add (abn);
		}
		foreach (string abn in ParBigPlanetSkillNames) {
			if (string.IsNullOrEmpty(abn)) continue;
			abnames.Add (abn);
		}
		foreach (string abn in GooSmallPlanetSkillNames) {
			if (string.IsNullOrEmpty(abn)) continue;
			abnames.Add (abn);
		}
		foreach (string abn in ChokiSmallPlanetSkillNames) {
			if (string.IsNullOrEmpty(abn)) continue;
			abnames.Add (abn);
		}
		foreach (string abn in ParSmallPlanetSkillNames) {
			if (string.IsNullOrEmpty(abn)) continue;
			abnames.Add (abn);
		}
	}
	#endregion バトル内プリロードデータ取得

	#region 初期化
	protected override void Start ()
	{
		base.Start();
		// Summoning starts switched off; battleChangeMode repeats this at each wave start.
		InitEveryWave();
	}

	// ウェーブごとに変わる設定の初期化
	private void InitEveryWave ()
	{
		extraSkillRunning = false;
	}
	#endregion 初期化

	#region バトル制御関数
	protected override void battleChangeMode (CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		// ウェーブ開始時
		if (nowMode == CharaMode.RouletteWait) {
			InitEveryWave();
		}

		// If a mode change leaves this unit not running, summoning in progress stops;
		// StopCoroutine by name only works because ExecExtraSkill is started by name.
		if (extraSkillRunning && !IsRunning()) {
			StopExtraSkill();
		}
	}
	#endregion バトル制御関数

	#region 通常攻撃・スキル
	// 通常攻撃中の特殊惑星召喚
	private bool extraSkillRunning;
	private int[] attackTargetIDArray;
	private int attackCount;
	private TargetInfo[] attackTargetInfo;
	public override void GoNormalSkill (int index, bool isMain)
	{
		base.GoNormalSkill(index, isMain);
		// The incoming index is replaced by the skill level: level 3 uses array entry 2 and fills
		// three target slots.
		index = skillLevel-1; // スキルレベルを使って特殊惑星を出す

		StartCoroutine("ExecExtraSkill", index);
	}
	/// <summary>
	/// Filled slots get one planet skill each, with planetInterval between them, and empty slots
	/// are skipped; extraSkillRunning stays true for the whole run so Is2ndAttackMode keeps
	/// reporting an attack.
	/// </summary>
	private IEnumerator ExecExtraSkill (int index)
	{
		extraSkillRunning = true;
		if (delay1stPlanet > 0f) {
			yield return StartCoroutine(WaitTime(delay1stPlanet));
		}

		// 現在スキルレベルに応じて攻撃対象を決定する
		attackTargetInfo = GetAttackTargetInfo(index+1);

		// 決定した攻撃対象に設定されているスキル(=惑星)を召喚する
		for (int i=0; i<attackTargetInfo.Length; i++) {
			// Summoning pauses during the skill manager's hit stop, checking again every physics
			// step.
			while (mySkillManager.IsHitStop()) {
				yield return new WaitForFixedUpdate();
			}
			if (attackTargetInfo[i] == null) {
				continue;
			}
			if (attackTargetInfo[i].bc == null) {
				continue;
			}
			// goSkill spawns the planet bullet, and NotifySpawnedBullet then matches it to a slot
			// by attribute and size.
			if (ChooseAndSetExtraSkill(index, ref attackTargetInfo[i])) {
				goSkill(attackTargetInfo[i].skillName, false, false);
				yield return StartCoroutine(WaitTime(planetInterval));
			}
		}

		extraSkillRunning = false;
	}
	private void StopExtraSkill ()
	{
		extraSkillRunning = false;
		StopCoroutine("ExecExtraSkill");
	}

	// 攻撃状態中であることを示す
	public override bool Is2ndAttackMode ()
	{
		// The unit counts as attacking while planets are still being summoned or a skill interval
		// is running.
		if (extraSkillRunning) return true;
		if (IsSkillInterval()) return true;
		return base.Is2ndAttackMode();
	}
	#endregion 通常攻撃・スキル

	#region 惑星召喚演出
	/// <summary>
	/// One target slot: the unit, its Y/Z distance, the attribute used to match bullets, the chosen
	/// planet size and skill, and how many planet bullets have been aimed at it.
	/// </summary>
	private class TargetInfo
	{
		public NorvaLixController2 bc;
		public float distToOwner;
		public AttributeType atkAttribute;
		public bool isSmall;
		public int attackCount;
		public string skillName = string.Empty;
		public bool isCompleteAttack ()
		{
			// A small-planet slot is complete after three bullets, a big-planet slot after one.
			if (isSmall)	return attackCount >= 3;
			else			return attackCount >= 1;
		}
	}
	// 敵の残機数から攻撃対象を決定
	private TargetInfo[] GetAttackTargetInfo (int sLevel)
	{
		// The clamp keeps the slot count within the five entries of each skill-name array.
		sLevel = Mathf.Clamp(sLevel, 1, 5);
		ArrayList tArray = NorvaLixManager.Instance.playerUnits;
		// ret has one entry per player unit, and skipped units leave nulls there that the sort
		// moves to the end.
		TargetInfo[] ret = new TargetInfo[tArray.Count];
		for (int i=0; i<tArray.Count; i++) {
			if (tArray[i] == null) {
				continue;
			}
			NorvaLixController2 bc = tArray[i] as NorvaLixController2;
			if (bc == null) {
				continue;
			}
			if (!bc.IsRunning()) {
				continue;
			}
			if(!bc.IsBattle()){
				continue;
			}
			Vector3 posSelf = this.myTransform.position;
			posSelf.x = 0f; // Ｘ座標を見ない
			Vector3 posTarget = bc.myTransform.position;
			posTarget.x = 0f;
			float dist = Vector3.Distance(posSelf, posTarget);
			if (dist > planetLimitDistance) {
				continue;
			}
			TargetInfo tInfo = new TargetInfo();
			tInfo.bc = bc;
			tInfo.distToOwner = dist;
			AttributeType atk = bc.attributeType;
			if (atk == AttributeType.None || atk == AttributeType.Multi) {
				// Matches the switch default in ChooseAndSetExtraSkill, so Goo-array planets match
				// these slots.
				atk = AttributeType.Goo; // 該当なしか混合の場合は グー扱い
			}
			tInfo.atkAttribute = atk;
			ret[i] = tInfo;
		}

		// 距離の近い順に突き合わせる
		Array.Sort(ret, TargetComparer);

		// Slots are filled from the sorted list nearest first, wrapping to the start when it runs
		// out: with valid units A (nearer) and B and sLevel 3, the result is A, B, A.
		TargetInfo[] rRet = new TargetInfo[sLevel];
		if (ret.Length == 0) {
			return rRet;
		}
		int idx = 0;
		for (int i=0; i<sLevel; i++) {
			if (i >= ret.Length) {
				idx = 0;
			}
			int loop = 0;
			// Null entries are skipped with wraparound; after ret.Length steps without a valid
			// unit the search stops and the slot stays null.
			while (ret[idx] == null || ret[idx].bc == null) {
				if (loop >= ret.Length) {
					break;
				}
				idx++;
				if (idx >= ret.Length) {
					idx = 0;
				}
				loop++;
			}
			if (ret[idx] != null) {
				// Fresh copies mean attack counts and planet sizes start from zero for each
				// summoning run.
				TargetInfo tInfo = new TargetInfo();
				tInfo.bc = ret[idx].bc;
				tInfo.distToOwner = ret[idx].distToOwner;
				tInfo.atkAttribute = ret[idx].atkAttribute;
				rRet[i] = tInfo;
			}
			idx++;
		}
		return rRet;
	}
	// 半分ぐらいの確率でどっちか召喚
	private bool ChooseAndSetExtraSkill (int index, ref TargetInfo tInfo)
	{
		if (tInfo == null) {
			return false;
		}
		if (tInfo.bc == null) {
			return false;
		}

		string skillName = string.Empty;
		bool isSmall = false;

		// Targets with stunResistNo 7 or the Undead feature always get a small planet; any other
		// target rolls against smallPlanetRate.
		if (tInfo.bc.stunResistNo == 7 ||
		    tInfo.bc.CheckFeature(UnitFeature.Undead)) {
			isSmall = true;
		}
		else {
			int rand = Random.Range(0, 100);
			if (rand < smallPlanetRate)	isSmall = true;
		}

		if (isSmall) {
			// 小惑星召喚
			switch (tInfo.bc.attributeType) {
				default:
					skillName = GooSmallPlanetSkillNames[index]; break;
				case AttributeType.Choki:
					skillName = ChokiSmallPlanetSkillNames[index]; break;
				case AttributeType.Par:
					skillName = ParSmallPlanetSkillNames[index]; break;
			}
		}
		else {
			// 大惑星召喚
			switch (tInfo.bc.attributeType) {
				default:
					skillName = GooBigPlanetSkillNames[index]; break;
				case AttributeType.Choki:
					skillName = ChokiBigPlanetSkillNames[index]; break;
				case AttributeType.Par:
					skillName = ParBigPlanetSkillNames[index]; break;
			}
		}
		tInfo.skillName = skillName;
		tInfo.isSmall = isSmall;
		return true;
	}

	// 弾が飛んでいったことの通知
	public override void NotifySpawnedBullet (int bulletID)
	{
		base.NotifySpawnedBullet(bulletID);

		// Only astrological planet bullets are routed, each to the first incomplete slot whose
		// attribute and size match. With two small Par slots, the first slot takes three bullets
		// before the second gets any.
		NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(bulletID);
		BriterenPlanetBulletBattleController pBC = bc as BriterenPlanetBulletBattleController;
		if (pBC == null) {
			return;
		}
		if (pBC.moveType != GoeExBulletBattleController.MoveType.AstrologicalPlanet) {
			return;
		}
		for (int i=0; i<attackTargetInfo.Length; i++) {
			if (attackTargetInfo[i] == null) {
				continue;
			}
			if (attackTargetInfo[i].bc == null) {
				continue;
			}
			if (attackTargetInfo[i].isCompleteAttack()) {
				continue;
			}
			if (attackTargetInfo[i].atkAttribute != pBC.planetAttribute) {
				continue;
			}
			if (attackTargetInfo[i].isSmall != pBC.isSmall) {
				continue;
			}
			NorvaLixController2 targetBC = attackTargetInfo[i].bc;
			if (targetBC == null) {
				continue;
			}
			pBC.SetEnemyTargetData(targetBC.GetID());
			pBC.SetTargetPosition(targetBC.GetTargetPoint());
			attackTargetInfo[i].attackCount++;
			break;
		}
	}

	// 弾を当てる敵をDistToOwnerから決定する
	private static int TargetComparer (TargetInfo tX, TargetInfo tY)
	{
		// Nulls and entries without a unit sort last; otherwise the distance difference times 100
		// decides, so 3.2 against 1.5 gives 170 and the nearer unit comes first.
		if (tX == null && tY == null) {
			return 0;
		} else if (tX == null) {
			return 9999;
		} else if (tY == null) {
			return -9999;
		}

		if (tX.bc == null && tY.bc == null) {
			return 0;
		} else if (tX.bc == null) {
			return 9999;
		} else if (tY.bc == null) {
			return -9999;
		}
		int diff = Mathf.FloorToInt((tX.distToOwner - tY.distToOwner) * 100f);
		return diff;
	}
	#endregion 惑星召喚演出
}
