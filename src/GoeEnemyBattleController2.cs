/*
 * Drives an enemy combatant on top of the shared battle controller. It weakens an optional spring
 * joint as damage lands, restores saved drop and HP progress when a wave is resumed, and decides
 * when lost HP releases drop items. Damage enters through execDamage, which may switch the enemy
 * into runaway mode, where every later hit is dodged, and then applies reflect damage. The reflect
 * rate is read once from the text table into static arrays shared by all instances, then scaled by
 * level and by the gap between the two bodies. checkItemDrop walks HP thresholds from
 * calcNextHpPercent and counts drops as nowDropCount plus an offset restored from pop info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeEnemyBattleController2")]
[ExecuteInEditMode]
public class GoeEnemyBattleController2 : NorvaLixController2
{
	/// <summary>
	/// Multiplier applied to the joint's spring in Awake and to minSpringPower and
	/// recoverySpringPower wherever they are used, so all spring values share one scale.
	/// </summary>
	[NonSerialized]
	public const float springPowerUnity5 = 4.304f;

	[NonSerialized]
	public const float springDamperUnity5 = 7.11f;

	[NonSerialized]
	private const int REFLACT_RATE_ID = 800001402;

	/// <summary>
	/// Converts table integers to fractions, e.g. 2500 becomes 0.25.
	/// </summary>
	[NonSerialized]
	private const float TABLE_VALUE_RATE = 0.0001f;

	[NonSerialized]
	public const string REFLECT_COLUMN_NAME = "reflect_rate";

	[NonSerialized]
	public const int DISTANCE_POINTS_ID = 800001403;

	[NonSerialized]
	private const string REFLECT_SKILL_NAME_S = "P_Enemy_Common:Enemy_Reflect_Damage_S";

	[NonSerialized]
	private const string REFLECT_SKILL_NAME_M = "P_Enemy_Common:Enemy_Reflect_Damage_M";

	[NonSerialized]
	private const string REFLECT_SKILL_NAME_L = "P_Enemy_Common:Enemy_Reflect_Damage_L";

	public bool bossEnemy;

	public int popID;

	[NonSerialized]
	public int popEnemyID;

	public int dropCoinValue;

	public int hpDropCount;

	public int deadDropCount;

	private int nowDropCount;

	/// <summary>
	/// HP fraction below which the next HP drop is released; 0 means no HP drop is pending.
	/// </summary>
	private float nextHpPercent;

	public bool damageSpringJoint;

	/// <summary>
	/// Spring strength captured after scaling in Awake; upper bound for both the recovery and the
	/// damage clamps.
	/// </summary>
	private float maxSpringPower;

	/// <summary>
	/// Unscaled floor; every use multiplies it by springPowerUnity5.
	/// </summary>
	public float minSpringPower;

	public float recoverySpringPower;

	[NonSerialized]
	protected float oldSpringDamper;

	private SpringJoint mySpringJoint;

	[NonSerialized]
	private float reflectRate;

	[SerializeField]
	private int runawayRate;

	public int dropDelayTime = -1;

	[SerializeField]
	private string runawaySkillName = string.Empty;

	/// <summary>
	/// Filled on the first GetDamageReflectRate call and indexed by stunResistNo; stays null while
	/// the table text is empty.
	/// </summary>
	[NonSerialized]
	private static float[] reflectRates = null;

	/// <summary>
	/// Fallback per entry, in table units, so 20 becomes 0.002.
	/// </summary>
	[NonSerialized]
	private static int[] reflectRatesDefault = new int[]
	{
		2,
		5,
		8,
		16,
		20,
		20,
		20,
		20
	};

	/// <summary>
	/// Parallel to distanceRates; both are built together from "point:percent" entries, with rates
	/// stored as fractions.
	/// </summary>
	[NonSerialized]
	public static float[] distancePoints = null;

	[NonSerialized]
	public static float[] distanceRates = null;

	/// <summary>
	/// Drops already granted before a recovery; GetNowDropCount adds it to nowDropCount.
	/// </summary>
	private int OffsetDropCount { get; set; }

	protected override void Awake()
	{
		base.Awake();
		this.isSpeedLimit = true;
		this.mySpringJoint = base.GetComponent<SpringJoint>();
		// Needs both the flag and a joint, otherwise maxSpringPower stays 0.
		if (this.damageSpringJoint && this.mySpringJoint)
		{
			this.mySpringJoint.spring *= GoeEnemyBattleController2.springPowerUnity5;
			this.mySpringJoint.damper *= GoeEnemyBattleController2.springDamperUnity5;
			this.maxSpringPower = this.mySpringJoint.spring;
		}
		this.OffsetDropCount = 0;
	}

	protected override void Start()
	{
		base.Start();
		// Saved pop progress is pulled in only for a live game battle of the ChaseTreasureShip
		// type.
		if (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game && GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.SelectBattleType == GoeDynamicStatusManager.BattleType.ChaseTreasureShip)
		{
			this.UpdatePrivateRaidData();
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	public override void ResetData()
	{
		base.ResetData();
		this.nowDropCount = 0;
		this.nowMode = NorvaLix.CharaMode.Standby;
		if (this.bossEnemy)
		{
			this.disableOutCheck = true;
		}
		// Velocities are cleared only when the body is simulated, not kinematic.
		if (this.myRigidbody && !this.myRigidbody.isKinematic)
		{
			this.myRigidbody.velocity = Vector3.zero;
			this.myRigidbody.angularVelocity = Vector3.zero;
		}
	}

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		// All three reflect effects are registered because getDamageSkillName picks one by model
		// size at hit time.
		abnames.Add("P_Enemy_Common:Enemy_Reflect_Damage_S");
		abnames.Add("P_Enemy_Common:Enemy_Reflect_Damage_M");
		abnames.Add("P_Enemy_Common:Enemy_Reflect_Damage_L");
		abnames.Add(this.runawaySkillName);
	}

	public override void SetStatus(int setLevel, float setHp, float setAtk, float setDef, int partsHp1, int partsHp2, int partsHp3, int reflectValue)
	{
		base.SetStatus(setLevel, setHp, setAtk, setDef, partsHp1, partsHp2, partsHp3, reflectValue);
		// Table units, so 1500 becomes a rate of 0.15.
		this.reflectRate = reflectValue * GoeEnemyBattleController2.TABLE_VALUE_RATE;
	}

	public void SetPopID(int id)
	{
		this.popID = id;
	}

	public int GetPopID()
	{
		return this.popID;
	}

	public void SetDrops(int hpcnt, int deadcnt, int coinvalue)
	{
		this.dropCoinValue = coinvalue;
		this.hpDropCount = hpcnt;
		this.deadDropCount = deadcnt;
		// Drop progress restarts here; nextHpPercent stays 0 until calcNextHpPercent runs.
		this.nowDropCount = 0;
		this.nextHpPercent = 0f;
	}

	private void UpdatePrivateRaidData()
	{
		EnemyPopInfo2 enemyPopInfo = null;
		if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null && NorvaLixManager.Instance != null)
		{
			enemyPopInfo = GoeDynamicStatusManager.Instance.BattleData.GetEnemyPopInfo(NorvaLixManager.Instance.nowWaveIndex, this.popID);
		}
		if (enemyPopInfo != null)
		{
			// Each recovery value is applied only when it is non-negative; a negative value leaves
			// the current state untouched.
			if (enemyPopInfo.NowDropCountForRecovery >= 0)
			{
				this.OffsetDropCount = enemyPopInfo.NowDropCountForRecovery;
			}
			GoeReviveController reviveController = base.GetReviveController();
			if (reviveController != null && enemyPopInfo.NowReviveHpCountForRecovery >= 0)
			{
				reviveController.CurrentRevivalCount = enemyPopInfo.NowReviveHpCountForRecovery;
			}
			if (this.partsStatus1 != null && enemyPopInfo.NowParts1HpForRecovery >= 0)
			{
				this.partsStatus1.hpPower = enemyPopInfo.NowParts1HpForRecovery;
			}
			if (this.partsStatus2 != null && enemyPopInfo.NowParts2HpForRecovery >= 0)
			{
				this.partsStatus2.hpPower = enemyPopInfo.NowParts2HpForRecovery;
			}
			if (this.partsStatus3 != null && enemyPopInfo.NowParts3HpForRecovery >= 0)
			{
				this.partsStatus3.hpPower = enemyPopInfo.NowParts3HpForRecovery;
			}
			if (enemyPopInfo.TotalHpForRecovery >= 0L)
			{
				// With a revive controller the stored total goes through CalculateNowHp; otherwise
				// it is cast to int directly.
				if (reviveController != null)
				{
					this.hpPower = reviveController.CalculateNowHp(this, enemyPopInfo.TotalHpForRecovery);
				}
				else
				{
					this.hpPower = (int)enemyPopInfo.TotalHpForRecovery;
				}
				// Clamped so a restored enemy never starts at zero HP.
				if (this.hpPower < 1f)
				{
					this.hpPower = 1f;
				}
				if (NorvaLixResume.Instance != null)
				{
					NorvaLixResume.ResumeState state = NorvaLixResume.Instance.GetState();
					if (state == NorvaLixResume.ResumeState.Init && GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null && NorvaLixManager.Instance != null)
					{
						// E.g. hpPower 700 with max 1000 gives -300, which is added to the wave
						// total; only negative gaps are reported, and only while the resume state
						// is Init.
						int hpOver = (int)(this.hpPower - this.hpMaxPower);
						if (hpOver < 0)
						{
							GoeDynamicStatusManager.Instance.BattleData.AddTotalHp(NorvaLixManager.Instance.nowWaveIndex, hpOver, 0);
						}
					}
				}
			}
			// Recomputed after part deaths, since OffsetDropCount may have moved the current
			// threshold.
			this.RecoveryPartsDead();
			this.calcNextHpPercent();
		}
	}

	/// <summary>
	/// Raises the spring by the scaled recovery step, clamped between the scaled minimum and
	/// maxSpringPower, and returns true only when the spring was below max. E.g. max 43.04, spring
	/// 30, recovery 2 gives 30 + 8.608 = 38.608.
	/// </summary>
	public bool RecoverySpring()
	{
		if (this.mySpringJoint && this.damageSpringJoint)
		{
			float spring = this.mySpringJoint.spring;
			if (spring < this.maxSpringPower)
			{
				spring = Mathf.Clamp(spring + this.recoverySpringPower * GoeEnemyBattleController2.springPowerUnity5, this.minSpringPower * GoeEnemyBattleController2.springPowerUnity5, this.maxSpringPower);
				this.mySpringJoint.spring = spring;
				return true;
			}
		}
		return false;
	}

	public override NorvaLix.AttributeType GetAtkAttribute()
	{
		// Outside an ultimate battle the attack carries no attribute.
		if (NorvaLixManager.Instance.IsUltimateBattle())
		{
			return base.GetAtkAttribute();
		}
		return NorvaLix.AttributeType.None;
	}

	/// <summary>
	/// Keys are the given prefix plus fixed suffixes; Recovery must read the same suffixes back.
	/// </summary>
	public override void Resume(string key)
	{
		base.Resume(key);
		NorvaLixResume instance = NorvaLixResume.Instance;
		instance.SetInt(key + "parts1_hp", (int)this.partsStatus1.hpPower);
		instance.SetInt(key + "parts2_hp", (int)this.partsStatus2.hpPower);
		instance.SetInt(key + "parts3_hp", (int)this.partsStatus3.hpPower);
		instance.SetInt(key + "nowDropCount", this.nowDropCount);
		if (this.mySpringJoint)
		{
			instance.SetFloat(key + "springPower", this.mySpringJoint.spring);
		}
	}

	public override void Recovery(string key)
	{
		base.Recovery(key);
		NorvaLixResume instance = NorvaLixResume.Instance;
		this.partsStatus1.hpPower = instance.GetInt(key + "parts1_hp");
		this.partsStatus2.hpPower = instance.GetInt(key + "parts2_hp");
		this.partsStatus3.hpPower = instance.GetInt(key + "parts3_hp");
		this.nowDropCount = instance.GetInt(key + "nowDropCount");
		if (this.mySpringJoint)
		{
			this.mySpringJoint.spring = instance.GetFloat(key + "springPower");
		}
	}

	public override void RecoveryAfter()
	{
		base.RecoveryAfter();
		// Re-checks the Ultimate state change once the restored values are in place.
		this.ChangeState(false);
	}

	/// <summary>
	/// Saves the damper and raises it to 1000000 so the joint resists motion during hit stop.
	/// NotifyEndHitStop restores it, so a second start before an end would save the raised value.
	/// </summary>
	public override void NotifyStartHitStop()
	{
		if (this.mySpringJoint != null)
		{
			this.oldSpringDamper = this.mySpringJoint.damper;
			this.mySpringJoint.damper = 1000000f;
		}
	}

	public override void NotifyEndHitStop()
	{
		if (this.mySpringJoint != null)
		{
			this.mySpringJoint.damper = this.oldSpringDamper;
		}
	}

	public virtual void NotifySetupPreView()
	{
	}

	public virtual void NotifyReSetupPreView()
	{
	}

	protected override void updateEnemySearch()
	{
		// Searches run at most once per random 0.1 to 0.12 s interval, with the next allowed time
		// kept in azw.
		if (Time.time < this.azw)
		{
			return;
		}
		this.azw = Time.time + UnityEngine.Random.Range(0.1f, 0.12f);
		switch (this.nowMode)
		{
		case NorvaLix.CharaMode.None:
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
		case NorvaLix.CharaMode.HitSkill:
			this.isTargetPos = false;
			break;
		// Only Standby looks for a player target; the modes listed above clear the target, and any
		// other mode leaves isTargetPos as it was.
		case NorvaLix.CharaMode.Standby:
			if (this.searchTargetPoint(false, NorvaLix.UnitType.Player, out this.targetPos, out this.targetR, out this.targetDist, out this.targetId))
			{
				this.isTargetPos = true;
			}
			else
			{
				this.isTargetPos = false;
			}
			break;
		}
	}

	/// <summary>
	/// Without table percentages and with hpDropCount 4, the thresholds are 1, 0.75, 0.5 and 0.25.
	/// HP falling to 0.6 releases indices 0 and 1 and then stops, because 0.6 is not below 0.5. A
	/// first threshold of 1 means any damage from full HP releases the first drop.
	/// </summary>
	protected override void checkItemDrop(NorvaLixController2 assailant, Vector3 hitpos, bool dead, bool isPopUp)
	{
		bool isThief = NorvaLixManager.Instance.IsThief(assailant);
		this.calcNextHpPercent();
		float hpPercentIncludedRevivalEnemy = this.GetHpPercentIncludedRevivalEnemy();
		List<BriterenDropItem> list = new List<BriterenDropItem>();
		int dropCount = this.GetNowDropCount();
		while (hpPercentIncludedRevivalEnemy < this.nextHpPercent && dropCount < this.hpDropCount)
		{
			list.Add(new BriterenDropItem(false, dropCount, hitpos, isThief));
			if (dropCount >= this.hpDropCount)
			{
				break;
			}
			this.nowDropCount++;
			dropCount = this.GetNowDropCount();
			this.calcNextHpPercent();
		}
		// Death drops follow the HP drops in index order, hpDropCount + i. Next come one box per
		// Steal buff repeat and the fixed indices 53 and 54, and the whole list is delivered after
		// dropDelayTime.
		if (dead)
		{
			for (int i = 0; i < this.deadDropCount; i++)
			{
				list.Add(new BriterenDropItem(true, this.hpDropCount + i, hitpos, isThief));
			}
			GoeBuff2 buff = base.GetBuff(NorvaLix.BuffType.Steal);
			if (buff != null)
			{
				for (int j = 0; j < buff.repeatCount; j++)
				{
					list.Add(new BriterenDropItem(true, NorvaLixData2.INDEX_THIEF_BOX[j], hitpos, isThief));
				}
			}
			list.Add(new BriterenDropItem(true, 53, hitpos, isThief));
			list.Add(new BriterenDropItem(true, 54, hitpos, isThief));
			this.dropItem(list, this.dropDelayTime, assailant, isPopUp);
		}
		else
		{
			this.dropItem(list, assailant, isPopUp);
		}
	}

	private void dropItem(List<BriterenDropItem> dropItems, NorvaLixController2 assailant, bool isPopUp)
	{
		NorvaLixManager.Instance.NotifyDropItem(this.popID, this.dropCoinValue, dropItems, assailant, isPopUp);
	}

	/// <summary>
	/// With a delay of 0 or less, such as the default -1, the items are sent at once; otherwise a
	/// coroutine waits first.
	/// </summary>
	private void dropItem(List<BriterenDropItem> dropItems, float delay, NorvaLixController2 assailant, bool isPopUp)
	{
		if (delay <= 0f)
		{
			this.dropItem(dropItems, assailant, isPopUp);
		}
		else
		{
			base.StartCoroutine(this.delayAndDrop(dropItems, delay, assailant, isPopUp));
		}
	}

	private IEnumerator delayAndDrop(List<BriterenDropItem> dropItems, float delay, NorvaLixController2 assailant, bool isPopUp)
	{
		yield return new WaitForSeconds(delay);
		NorvaLixManager.Instance.NotifyDropItem(this.popID, this.dropCoinValue, dropItems, assailant, isPopUp);
		yield break;
	}

	/// <summary>
	/// With a percentage table, the threshold is the entry at the current drop index in 1/10000
	/// units, e.g. 6000 gives 0.6. It becomes 0 once that index reaches the info's hpDropCount or
	/// the list length. Without a table, HP is split evenly: 1 - count/hpDropCount.
	/// </summary>
	private void calcNextHpPercent()
	{
		if (this.hpDropCount <= 0)
		{
			this.nextHpPercent = 0f;
			return;
		}
		EnemyPopInfo2 enemyPopInfo = null;
		if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null && NorvaLixManager.Instance != null)
		{
			enemyPopInfo = GoeDynamicStatusManager.Instance.BattleData.GetEnemyPopInfo(NorvaLixManager.Instance.nowWaveIndex, this.popID);
		}
		if (enemyPopInfo != null && enemyPopInfo.DropHpPercentages != null && enemyPopInfo.DropHpPercentages.Count > 0)
		{
			int nowDropCount = this.GetNowDropCount();
			if (enemyPopInfo.hpDropCount > nowDropCount && enemyPopInfo.DropHpPercentages.Count > nowDropCount)
			{
				this.nextHpPercent = enemyPopInfo.DropHpPercentages[nowDropCount] / 10000f;
			}
			else
			{
				this.nextHpPercent = 0f;
			}
		}
		else
		{
			this.nextHpPercent = 1f - 1 / (float)this.hpDropCount * this.GetNowDropCount();
		}
	}

	/// <summary>
	/// After a win nothing lands. The runaway roll comes before damage, so the hit that triggers
	/// runaway is itself dodged.
	/// </summary>
	protected override GoeDamageData execDamage(NorvaLixController2 topAssailantBc, float alldamage, float attributeDamage, NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, GoeCriticalData criticalData, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, bool allowReflect, NorvaLixDamageGUI.AnimeType animeTypeDamageGUI, bool nonStopRevival, int modifiedHpPower)
	{
		if (NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Win)
		{
			return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.BattleStateWin);
		}
		if (this.CheckDoRunaway())
		{
			this.SetRunawayMode(true);
		}
		if (this.nowMode == NorvaLix.CharaMode.Runaway)
		{
			this.NotifyBlock(NorvaLix.NotifyBlockType.Dodge, hitpos);
			return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.Dodge);
		}
		// Reflect eligibility is taken before base damage is applied and passed to ReflectDamage
		// afterwards.
		bool reflect = false;
		if (allowReflect)
		{
			reflect = this.EnableReflectDamage(topAssailantBc);
		}
		GoeDamageData result = base.execDamage(topAssailantBc, alldamage, attributeDamage, damageTarget, hitpos, weak, criticalData, damageBuffBreak, blockBuffType, allowReflect, animeTypeDamageGUI, nonStopRevival, modifiedHpPower);
		if (allowReflect && topAssailantBc != null)
		{
			this.ReflectDamage(topAssailantBc, alldamage, reflect);
		}
		return result;
	}

	/// <summary>
	/// runawayRate is a percent chance; the integer roll covers 0 to 99, so a rate of 25 succeeds
	/// on 25 of 100 outcomes. No roll is made when the enemy is already running away, the rate is 0
	/// or less, a Stun buff is active, or IsHomuraHitStop reports true.
	/// </summary>
	protected virtual bool CheckDoRunaway()
	{
		if (this.nowMode == NorvaLix.CharaMode.Runaway)
		{
			return false;
		}
		if (this.runawayRate <= 0)
		{
			return false;
		}
		if (this.GetBuff(NorvaLix.BuffType.Stun) != null)
		{
			return false;
		}
		if (this.mySkillManager.IsHomuraHitStop())
		{
			return false;
		}
		float roll = UnityEngine.Random.Range(0, 100);
		return roll < this.runawayRate;
	}

	/// <summary>
	/// The result is the base rate for stunResistNo, times level, times a distance rate. A missing
	/// or non-numeric distance table gives 0.
	/// </summary>
	protected override float GetDamageReflectRate(NorvaLixController2 assailantBC)
	{
		if (GoeEnemyBattleController2.reflectRates == null)
		{
			string reflectRateText = GoeDataTableManager.Instance.GetText(GoeEnemyBattleController2.REFLACT_RATE_ID);
			if (!string.IsNullOrEmpty(reflectRateText))
			{
				// Entries are separated by '$'; an entry that fails to parse falls back to the
				// default at the same position.
				string[] rateTexts = reflectRateText.Split(new char[]
				{
					'$'
				});
				int index = 0;
				int rate = 0;
				GoeEnemyBattleController2.reflectRates = new float[rateTexts.Length];
				foreach (string rateText in rateTexts)
				{
					if (!int.TryParse(rateText, out rate))
					{
						rate = GoeEnemyBattleController2.reflectRatesDefault[index];
					}
					GoeEnemyBattleController2.reflectRates[index] = rate * GoeEnemyBattleController2.TABLE_VALUE_RATE;
					index++;
				}
			}
		}
		if (GoeEnemyBattleController2.distancePoints == null || GoeEnemyBattleController2.distanceRates == null)
		{
			string distancePointsText = GoeDataTableManager.Instance.GetText(GoeEnemyBattleController2.DISTANCE_POINTS_ID);
			if (string.IsNullOrEmpty(distancePointsText))
			{
				Debug.LogError("テキストスタートアップテーブルにデータがありません");
				return 0f;
			}
			string[] pointTexts = distancePointsText.Split(new char[]
			{
				'$'
			});
			int distancePoint = 0;
			int ratePercent = 0;
			GoeEnemyBattleController2.distancePoints = new float[pointTexts.Length];
			GoeEnemyBattleController2.distanceRates = new float[pointTexts.Length];
			for (int n = 0; n < pointTexts.Length; n++)
			{
				// Each entry has the form "point:percent".
				string[] pointAndRate = pointTexts[n].Split(new char[]
				{
					':'
				});
				if (!int.TryParse(pointAndRate[0], out distancePoint))
				{
					Debug.LogError("数値でないデータが入力されています");
					return 0f;
				}
				if (!int.TryParse(pointAndRate[1], out ratePercent))
				{
					Debug.LogError("数値でないデータが入力されています");
					return 0f;
				}
				GoeEnemyBattleController2.distancePoints[n] = distancePoint;
				GoeEnemyBattleController2.distanceRates[n] = ratePercent * 0.01f;
			}
		}
		float result = 1f;
		if (GoeEnemyBattleController2.reflectRates != null)
		{
			result = GoeEnemyBattleController2.reflectRates[this.stunResistNo];
		}
		else
		{
			result = GoeEnemyBattleController2.reflectRatesDefault[this.stunResistNo] * GoeEnemyBattleController2.TABLE_VALUE_RATE;
		}
		result *= this.level;
		Vector3 b;
		float targetRadius;
		this.GetTargetPointAndRadius(out b, out targetRadius);
		// x is zeroed on both points, so only the y and z offset counts; the radii are subtracted
		// and the result is floored at 1.
		b.x = 0f;
		Vector3 a;
		float assailantRadius;
		assailantBC.GetTargetPointAndRadius(out a, out assailantRadius);
		a.x = 0f;
		float distance = Vector3.Distance(a, b);
		float distanceRate = 0f;
		distance = Mathf.Max(distance - (targetRadius + assailantRadius), 1f);
		// Takes the rate of the last point lying below the distance. E.g. points [3, 6] with rates
		// [0.5, 1.0]: distance 4 gives 0.5, and distance 2 or less gives 0.
		for (int i = 0; i < GoeEnemyBattleController2.distancePoints.Length; i++)
		{
			if (distance <= GoeEnemyBattleController2.distancePoints[i])
			{
				break;
			}
			distanceRate = GoeEnemyBattleController2.distanceRates[i];
		}
		result *= distanceRate;
		return result;
	}

	protected override string getDamageSkillName(bool weak, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC)
	{
		// Small models get the S effect, Large the L effect, and any other size the M effect.
		if (this.EnableReflectDamage(assailantBC))
		{
			NorvaLix.ModelSizeType modelSizeType = this.GetModelSizeType();
			if (modelSizeType == NorvaLix.ModelSizeType.Small)
			{
				return "P_Enemy_Common:Enemy_Reflect_Damage_S";
			}
			if (modelSizeType == NorvaLix.ModelSizeType.Large)
			{
				return "P_Enemy_Common:Enemy_Reflect_Damage_L";
			}
			return "P_Enemy_Common:Enemy_Reflect_Damage_M";
		}
		return base.getDamageSkillName(weak, damageBuffBreak, blockBuffType, assailantBC);
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		string[] skillNames;
		// The left-facing set is used only when it is non-empty and the enemy is not facing right;
		// an out-of-range index does nothing.
		if (this.leftNormalSkillNames != null && this.leftNormalSkillNames.Length > 0 && !this.CheckRightDirection())
		{
			skillNames = this.leftNormalSkillNames;
		}
		else
		{
			skillNames = this.normalSkillNames;
		}
		if (skillNames != null && index >= 0 && index < skillNames.Length)
		{
			this.goSkill(skillNames[index], isMain, false);
		}
	}

	protected override void notifyDamage(float alldamage, float turedamage, bool dead, bool weak)
	{
		base.notifyDamage(alldamage, turedamage, dead, weak);
		if (this.mySpringJoint)
		{
			// On death the spring is zeroed and detached and gravity is turned on, so the body
			// falls free.
			if (dead)
			{
				this.mySpringJoint.spring = 0f;
				this.mySpringJoint.connectedBody = null;
				if (this.myRigidbody)
				{
					this.myRigidbody.useGravity = true;
				}
			}
			else if (this.damageSpringJoint)
			{
				// Spring loss is proportional to the share of max HP lost. E.g. max 43.04 and
				// scaled min 8.608 give a range of 34.432, so a hit for 25% of max HP removes
				// 8.608.
				float damageRatio = turedamage / this.GetMaxHp();
				float springLoss = (this.maxSpringPower - this.minSpringPower * GoeEnemyBattleController2.springPowerUnity5) * damageRatio;
				float spring = this.mySpringJoint.spring;
				spring = Mathf.Clamp(spring - springLoss, this.minSpringPower * GoeEnemyBattleController2.springPowerUnity5, this.maxSpringPower);
				this.mySpringJoint.spring = spring;
			}
		}
		this.ChangeState(true);
	}

	/// <summary>
	/// Acts only in Ultimate rank, only once (changedState), and only when IsChangeState holds.
	/// ToStrong takes the good attribute and ToWeak the bad one, then the change skill plays.
	/// </summary>
	private void ChangeState(bool playEffect = true)
	{
		NorvaLix.BattleRankType battleRankType = NorvaLixManager.Instance.GetBattleRankType();
		if (battleRankType != NorvaLix.BattleRankType.Ultimate)
		{
			return;
		}
		if (this.changedState)
		{
			return;
		}
		if (this.IsChangeState())
		{
			switch (this.changeType)
			{
			case NorvaLix.ChangeStateType.ToStrong:
				this.SetAttribute(this.GetGoodAttribute());
				break;
			case NorvaLix.ChangeStateType.ToWeak:
				this.SetAttribute(this.GetBadAttribute());
				break;
			}
			this.GoChangeStateSkill();
		}
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		// Dead modes drop the spring to 0; entering Standby calls SetDirLock with 2.
		if (this.nowMode == NorvaLix.CharaMode.Dead || this.nowMode == NorvaLix.CharaMode.DeadOut)
		{
			if (this.mySpringJoint)
			{
				this.mySpringJoint.spring = 0f;
			}
		}
		else if (this.nowMode == NorvaLix.CharaMode.Standby)
		{
			this.SetDirLock(2f);
		}
	}

	protected override float GetUltimateAttackPower(NorvaLix.AttributeType attr, NorvaLixController2 targetBc, NorvaLix.AttributeType targetAttr)
	{
		// None falls back to this enemy's own attribute; field break applies when the target has
		// an AttributeBreak buff.
		if (attr == NorvaLix.AttributeType.None)
		{
			attr = this.attributeType;
		}
		bool inFieldBreak = targetBc.GetBuff(NorvaLix.BuffType.AttributeBreak) != null;
		return GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.GetAttributeAttackPower(false, attr, targetAttr, inFieldBreak);
	}

	public override void SetOutMode(bool deadHeart)
	{
		// The previous mode is kept for NotifyOutOfField. HP is captured before zeroing so the
		// same amount leaves the wave total and the HP display, and the revival count is cleared
		// so the enemy cannot come back.
		NorvaLix.CharaMode charaMode = this.nowMode;
		this.SetNowMode(NorvaLix.CharaMode.Out);
		int hp = (int)this.hpPower;
		this.hpPower = 0f;
		GoeReviveController reviveController = base.GetReviveController();
		if (reviveController != null)
		{
			reviveController.SetZeroRevivalCount();
		}
		this.myGameObject.SetActive(false);
		// Death drops are raised with the enemy itself as assailant and no pop-up.
		this.checkItemDrop(this, Vector3.zero, true, false);
		GoeDynamicStatusManager.Instance.BattleData.SetQuestDeadFlag(NorvaLixManager.Instance.nowWaveIndex, this.popID);
		GoeDynamicStatusManager.Instance.BattleData.SubTotalHp(NorvaLixManager.Instance.nowWaveIndex, hp, hp);
		if (NorvaLixManager.Instance.battleStageGUI != null)
		{
			NorvaLixManager.Instance.battleStageGUI.AddHp(-hp);
		}
		NorvaLixManager.Instance.NotifyOutOfField(this, charaMode, false);
	}

	public void SetRunawayMode(bool doSkill)
	{
		// Stops a simulated body and turns off its gravity, moves the colliders to layer 25, then
		// either hides the enemy at once or plays the runaway skill.
		this.SetNowMode(NorvaLix.CharaMode.Runaway);
		if (this.myRigidbody && !this.myRigidbody.isKinematic)
		{
			this.myRigidbody.velocity = Vector3.zero;
			this.myRigidbody.angularVelocity = Vector3.zero;
			this.myRigidbody.useGravity = false;
		}
		if (this.myAvatar)
		{
			this.myAvatar.SetColliderLayer(25);
		}
		if (!doSkill)
		{
			this.myGameObject.SetActive(false);
		}
		else
		{
			this.goSkill(this.runawaySkillName, true, false);
		}
	}

	/// <summary>
	/// Subclasses can override this to fold revival HP into the percentage used for drops.
	/// </summary>
	protected virtual float GetHpPercentIncludedRevivalEnemy()
	{
		return this.GetHpPercent();
	}

	public override void DecrementAllSkillBuff()
	{
		int index = 0;
		// Darkness buffs classed as bad never expire here. Others are removed when CheckEndTurn is
		// true, without advancing the index, because the next buff shifts into that slot.
		while (index < this.buffStatus.Count)
		{
			GoeBuff2 goeBuff = this.buffStatus[index];
			if (GoeBuff2.IsBadBuff(goeBuff.buffType) && goeBuff.buffType == NorvaLix.BuffType.Darkness)
			{
				index++;
			}
			else
			{
				if (goeBuff.CheckEndTurn())
				{
					this.buffStatus.Remove(goeBuff);
					goeBuff = null;
					continue;
				}
				index++;
			}
		}
		this.NotifyChangeBuff();
	}

	public virtual NorvaLixHpGUI.HpType GetHpType()
	{
		if (!this.bossEnemy)
		{
			return NorvaLixHpGUI.HpType.Enemy;
		}
		return NorvaLixHpGUI.HpType.Boss;
	}

	/// <summary>
	/// Local drops plus the offset restored from pop info.
	/// </summary>
	public int GetNowDropCount()
	{
		return this.nowDropCount + this.OffsetDropCount;
	}
}
