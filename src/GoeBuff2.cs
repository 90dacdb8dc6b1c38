/*
 * Holds the state of one buff: its type, counters, strength, sources and the names of its effect
 * skills. It also holds static per-type tables, filled by InitializeStatic or on first use through
 * checkStatic. A buff is set up by CreateBuff, merged with a later cast of the same type through
 * CheckRepeat, and counted down by DecrementTurn. The controller asks CheckEndTurn,
 * CheckAttackBreak and the CheckLoss methods whether to drop the buff. ExecBuffSkill maps each
 * skill kind to its stored name and plays it on a skill manager. Resume and Recovery save and
 * rebuild a buff by key prefix.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクターに付くスキルバフ一つ分. A NorvaLixController2 keeps its buffs in buffStatus, ordered
/// by priority; each buff counts down its turns, can be refreshed by a second cast of the same
/// type, be broken by hits, and runs its idle, break, damage, attack, turn-end and invalid skills
/// on the holder's skill manager. The per-type rules (bad status, colour, priority, limits) are
/// set up once by InitializeStatic.
/// </summary>
public class GoeBuff2
{
	/// <summary>
	/// Each value selects one of the six skill-name fields in ExecBuffSkill.
	/// </summary>
	public enum BuffSkillType {
		IdleSkill,
		InvalidSkill,
		BreakSkill,
		DamageSkill,
		AttackSkill,
		TurnEndSkill,
	}

	/// <summary>
	/// Result of CheckAttackBreak: None means unaffected, Break means hit but still active, End
	/// means used up.
	/// </summary>
	public enum BuffChangeState {
		None,
		Break,
		End,
	}

	// 種類ごとの情報(BuffTypeの値で引く).
	public static float[] isBuffColor;
	/// <summary>
	/// Colour A is white for every bad status and colour B is its own tint; types never passed to
	/// setBad keep the default colour.
	/// </summary>
	public static Color[] buffColorA;
	public static Color[] buffColorB;
	public static string[] buffColorName;
	/// <summary>
	/// Also the flag for checkStatic: while this is null the tables have not been built.
	/// </summary>
	private static bool[] badBuff;
	private static int[] buffPriority;
	private static int[] maxLimitValue;

	/// <summary>
	/// Decides which static table entries, merge rule, break rule and permanence apply.
	/// </summary>
	public NorvaLix.BuffType buffType = NorvaLix.BuffType.None;
	// 残り回数(重ね掛け数).
	public int repeatCount;
	// 残りターン.
	public int restTurn;
	/// <summary>
	/// Meaning depends on the type: Guard defence power, or the percentage for AttackDown and
	/// DefenceDown.
	/// </summary>
	public float buffValue;
	public int buffLevel;
	/// <summary>
	/// Copied from buffPriority at creation; types not given a priority get 0.
	/// </summary>
	public int priority;
	/// <summary>
	/// Distinct ids of the characters that cast this buff. An id of 0 is never added. For Steal,
	/// the list length is the count.
	/// </summary>
	public List<int> sourceCharaIDList = new List<int>();
	public string buffIdleSkillName;
	public string buffInvalidSkillName;
	public string buffBreakSkillName;
	public string buffDamageSkillName;
	public string buffAttackSkillName;
	public string buffTurnEndSkillName;
	/// <summary>
	/// Set by CreateBuff only for Resurrection, and the flag below only for the two Permanent up
	/// types.
	/// </summary>
	public bool isNotResetAtDead = false;
	public bool isNotResetAtContinue = false;

	/// <summary>
	/// Attack attribute of the first caster, or None when there is no caster or it cannot be found.
	/// </summary>
	private NorvaLix.AttributeType attributeType = NorvaLix.AttributeType.None;
	private BriterenSkillManager2 skillManager;
	/// <summary>
	/// The running idle-skill object, held so it can be ended; only one is kept at a time.
	/// </summary>
	private GameObject idleSkillObject;

	/// <summary>
	/// 種類ごとの情報を作る. Called once at the title.
	/// </summary>
	public static void InitializeStatic()
	{
		// Every table is indexed by the enum's integer value and sized to the enum's value count.
		int n = System.Enum.GetValues(typeof(NorvaLix.BuffType)).Length;
		isBuffColor = new float[n];
		buffColorA = new Color[n];
		buffColorB = new Color[n];
		buffColorName = new string[n];
		badBuff = new bool[n];
		buffPriority = new int[n];
		maxLimitValue = new int[n];

		// Sets the tint flag for these types to 0.5. The three resets below must come after these
		// calls, or setBad would turn the tint back on for AttributeBreak, Steal and ForbidShot.
		setBad(NorvaLix.BuffType.Curse, 60, new Color(0.6f, 0.2f, 0.8f));
		setBad(NorvaLix.BuffType.Poison, 70, new Color(0.5f, 0.1f, 0.7f));
		setBad(NorvaLix.BuffType.DeadlyPoison, 75, new Color(0.4f, 0f, 0.5f));
		setBad(NorvaLix.BuffType.Burn, 72, new Color(1f, 0.3f, 0.1f));
		setBad(NorvaLix.BuffType.Stun, 80, new Color(1f, 1f, 0.2f));
		setBad(NorvaLix.BuffType.Darkness, 65, new Color(0.2f, 0.2f, 0.2f));
		setBad(NorvaLix.BuffType.DefenceDown, 50, new Color(0.3f, 0.4f, 1f));
		setBad(NorvaLix.BuffType.AttackDown, 55, new Color(0.2f, 0.6f, 1f));
		setBad(NorvaLix.BuffType.NotRecoveryHp, 45, new Color(0.5f, 0.5f, 0.5f));
		setBad(NorvaLix.BuffType.AttributeBreak, 40, Color.white);
		setBad(NorvaLix.BuffType.Steal, 30, Color.white);
		setBad(NorvaLix.BuffType.ForbidShot, 35, Color.white);
		// 色を付けないもの.
		isBuffColor[(int)NorvaLix.BuffType.AttributeBreak] = 0f;
		isBuffColor[(int)NorvaLix.BuffType.Steal] = 0f;
		isBuffColor[(int)NorvaLix.BuffType.ForbidShot] = 0f;

		// Non-bad types get their priority here; Resurrection (90) and InvalidBadStatus (85) rank
		// above every bad status.
		buffPriority[(int)NorvaLix.BuffType.Guard] = 20;
		buffPriority[(int)NorvaLix.BuffType.BehemothShield] = 25;
		buffPriority[(int)NorvaLix.BuffType.SweetsShield] = 25;
		buffPriority[(int)NorvaLix.BuffType.ATField] = 25;
		buffPriority[(int)NorvaLix.BuffType.ATFieldEva] = 25;
		buffPriority[(int)NorvaLix.BuffType.DamageReflect] = 15;
		buffPriority[(int)NorvaLix.BuffType.AttackUp] = 10;
		buffPriority[(int)NorvaLix.BuffType.PermanentAttackUp] = 5;
		buffPriority[(int)NorvaLix.BuffType.PermanentDefenceUp] = 5;
		buffPriority[(int)NorvaLix.BuffType.Resurrection] = 90;
		buffPriority[(int)NorvaLix.BuffType.InvalidBadStatus] = 85;

		// Only these three types have a display cap; every other type stays at 0, meaning no cap.
		maxLimitValue[(int)NorvaLix.BuffType.Steal] = 99;
		maxLimitValue[(int)NorvaLix.BuffType.BehemothShield] = 99;
		maxLimitValue[(int)NorvaLix.BuffType.Curse] = 99;
	}

	private static void setBad(NorvaLix.BuffType type, int prio, Color col)
	{
		int i = (int)type;
		// For example, Poison gets bad = true, priority 70, tint flag 0.5 and the colour name
		// "BuffPoison".
		badBuff[i] = true;
		buffPriority[i] = prio;
		isBuffColor[i] = 0.5f;
		buffColorA[i] = Color.white;
		buffColorB[i] = col;
		buffColorName[i] = "Buff" + type;
	}

	private static void checkStatic()
	{
		// Builds the tables on first use, so the static queries work even if InitializeStatic was
		// never called.
		if (badBuff == null) InitializeStatic();
	}

	// 状態異常か.
	public static bool IsBadBuff(NorvaLix.BuffType type)
	{
		checkStatic();
		return badBuff[(int)type];
	}

	// 表示する数値の上限(0なら無し).
	public static int GetMaxLimitValue(NorvaLix.BuffType type)
	{
		checkStatic();
		return maxLimitValue[(int)type];
	}

	//------------------------------------------------------------------
	// 生成と重ね掛け.
	//------------------------------------------------------------------
	public void CreateBuff(NorvaLix.BuffType type, int count, float power, int level, string idleSkillName, string invalidSkillName, string breakSkillName, string damageSkillName, string attackSkillName, string turnEndSkillName, BriterenSkillManager2 sm, int sourceID)
	{
		checkStatic();
		buffType = type;
		repeatCount = count;
		// A new buff lasts as many turns as its count, and the two only diverge after merging or
		// damage.
		restTurn = count;
		buffValue = power;
		buffLevel = level;
		priority = buffPriority[(int)type];
		buffIdleSkillName = idleSkillName;
		buffInvalidSkillName = invalidSkillName;
		buffBreakSkillName = breakSkillName;
		buffDamageSkillName = damageSkillName;
		buffAttackSkillName = attackSkillName;
		buffTurnEndSkillName = turnEndSkillName;
		// Resurrection survives death, and the Permanent up types survive a continue.
		isNotResetAtDead = (type == NorvaLix.BuffType.Resurrection);
		isNotResetAtContinue = (type == NorvaLix.BuffType.PermanentAttackUp || type == NorvaLix.BuffType.PermanentDefenceUp);
		sourceCharaIDList.Clear();
		// Clears the list so that reusing this object drops the sources of an earlier buff.
		if (sourceID != 0) sourceCharaIDList.Add(sourceID);
		attributeType = NorvaLix.AttributeType.None;
		// The attribute is read once, from the caster's controller as found through the skill pool
		// manager.
		if (sourceID != 0 && GoeSkillPoolManager.Instance) {
			NorvaLixController2 src = GoeSkillPoolManager.Instance.GetBattleController(sourceID);
			if (src) attributeType = src.GetAtkAttribute();
		}
		// Plays the new idle skill on sm; a null sm falls back to the manager stored earlier.
		GoIdleSkill(sm);
	}

	/// <summary>
	/// 同じ種類なら掛け直してtrue.
	/// </summary>
	public bool CheckRepeat(NorvaLix.BuffType type, int count, float power, int level, BriterenSkillManager2 sm, int sourceID)
	{
		// A different type returns false with nothing changed, so the caller can try the next buff
		// or add a new one.
		if (type != buffType) return false;
		switch (type) {
		case NorvaLix.BuffType.Steal:
			// 盗った人数分.
			if (sourceID != 0 && !sourceCharaIDList.Contains(sourceID)) sourceCharaIDList.Add(sourceID);
			// Repeat casts do not stack counts: stolen by characters 5 and 8, then 5 again, the
			// count stays 2.
			repeatCount = sourceCharaIDList.Count;
			break;
		// These types add counts: 3 plus a new cast of 2 gives 5. Their turn count and value are
		// left alone.
		case NorvaLix.BuffType.BehemothShield:
		case NorvaLix.BuffType.Curse:
			// 重ねる.
			repeatCount += count;
			if (sourceID != 0 && !sourceCharaIDList.Contains(sourceID)) sourceCharaIDList.Add(sourceID);
			break;
		default:
			// Each field keeps the larger value. With 1 turn left and a new cast of 3 turns at
			// power 15 over power 20, the buff has 3 turns at power 20.
			repeatCount = Mathf.Max(repeatCount, count);
			restTurn = Mathf.Max(restTurn, count);
			buffValue = Mathf.Max(buffValue, power);
			buffLevel = Mathf.Max(buffLevel, level);
			if (sourceID != 0 && !sourceCharaIDList.Contains(sourceID)) sourceCharaIDList.Add(sourceID);
			break;
		}
		// Restarts the idle skill only when none is held, so a refresh does not replay a running
		// one.
		if (idleSkillObject == null) GoIdleSkill(sm);
		return true;
	}

	public void CopyBuff(GoeBuff2 src, bool startBuffSkill, BriterenSkillManager2 sm)
	{
		buffType = src.buffType;
		repeatCount = src.repeatCount;
		restTurn = src.restTurn;
		buffValue = src.buffValue;
		buffLevel = src.buffLevel;
		priority = src.priority;
		// A new list, so changing the sources of one buff does not affect the other.
		sourceCharaIDList = new List<int>(src.sourceCharaIDList);
		buffIdleSkillName = src.buffIdleSkillName;
		buffInvalidSkillName = src.buffInvalidSkillName;
		buffBreakSkillName = src.buffBreakSkillName;
		buffDamageSkillName = src.buffDamageSkillName;
		buffAttackSkillName = src.buffAttackSkillName;
		buffTurnEndSkillName = src.buffTurnEndSkillName;
		isNotResetAtDead = src.isNotResetAtDead;
		isNotResetAtContinue = src.isNotResetAtContinue;
		attributeType = src.attributeType;
		// Unlike GoIdleSkill, a null sm is stored here too. The source's idle-skill object is not
		// taken over; a new one starts only if startBuffSkill is true.
		skillManager = sm;
		if (startBuffSkill) GoIdleSkill(sm);
	}

	//------------------------------------------------------------------
	// ターン経過.
	//------------------------------------------------------------------
	// 行動グループの終わりに1ターン減らす.
	public void DecrementTurn()
	{
		// Permanent buffs never count down, and the count stops at 0.
		if (isPermanent()) return;
		if (restTurn > 0) restTurn--;
	}

	// ターンの始めに切れていればtrue(アイドルスキルも止める).
	public bool CheckEndTurn()
	{
		// Unlike CheckEndTurnImmediate below, this also stops the idle skill when the buff has run
		// out.
		if (isPermanent() || restTurn > 0) return false;
		ClearIdleSkill();
		return true;
	}

	// ターン終了スキルの直後に切れるか.
	public bool CheckEndTurnImmediate()
	{
		// Same test as CheckEndTurn but with no side effect on the idle skill.
		return !isPermanent() && restTurn <= 0;
	}

	// 攻撃したら消えるか.
	public bool CheckLossWhenAttack()
	{
		// Only AttackUp is lost on attacking; returning true also stops its idle skill, and the
		// caller is left to remove it.
		if (buffType != NorvaLix.BuffType.AttackUp) return false;
		ClearIdleSkill();
		return true;
	}

	// ショットを撃ったら消えるか.
	public bool CheckLossWhenShot()
	{
		// Only Stun is lost when a shot is fired, and it is handled the same way as above.
		if (buffType != NorvaLix.BuffType.Stun) return false;
		ClearIdleSkill();
		return true;
	}

	// 次のWaveに持ち越すか.
	public bool IsContinueWave()
	{
		return isPermanent();
	}

	private bool isPermanent()
	{
		// These four types ignore turn counting, never end through CheckEndTurn, and carry over to
		// the next wave.
		switch (buffType) {
		case NorvaLix.BuffType.PermanentAttackUp:
		case NorvaLix.BuffType.PermanentDefenceUp:
		case NorvaLix.BuffType.BehemothShield:
		case NorvaLix.BuffType.Resurrection:
			return true;
		}
		return false;
	}

	/// <summary>
	/// 攻撃を受けた時. 守り系は回数を減らし、無くなったら終わり.
	/// </summary>
	public BuffChangeState CheckAttackBreak(BriterenSkillManager2 sm)
	{
		// Each hit takes one from the count. Guard at 2: the first hit leaves 1, plays the damage
		// skill and returns Break. The second hit leaves 0, stops the idle skill, plays the break
		// skill and returns End.
		switch (buffType) {
		case NorvaLix.BuffType.Guard:
		case NorvaLix.BuffType.BehemothShield:
		case NorvaLix.BuffType.Stun:
			repeatCount--;
			if (repeatCount <= 0) {
				ClearIdleSkill();
				ExecBuffSkill(sm, BuffSkillType.BreakSkill, false);
				return BuffChangeState.End;
			}
			ExecBuffSkill(sm, BuffSkillType.DamageSkill, false);
			return BuffChangeState.Break;
		}
		return BuffChangeState.None;
	}

	//------------------------------------------------------------------
	// 効果.
	//------------------------------------------------------------------
	public float GetDefPower()
	{
		// Returns 0 for any type other than Guard.
		return buffType == NorvaLix.BuffType.Guard ? buffValue : 0f;
	}

	public bool GetMuteki()
	{
		// Invincibility lasts only while hits remain; CheckAttackBreak brings the count down to 0.
		return buffType == NorvaLix.BuffType.BehemothShield && repeatCount > 0;
	}

	// 攻撃力ダウン率(%).
	public float GetAtkDownRate()
	{
		return buffType == NorvaLix.BuffType.AttackDown ? buffValue : 0f;
	}

	// 防御力ダウン率(%).
	public float GetDefDownRate()
	{
		return buffType == NorvaLix.BuffType.DefenceDown ? buffValue : 0f;
	}

	// 掛けた者の攻撃属性.
	public NorvaLix.AttributeType GetAttributeType()
	{
		return attributeType;
	}

	//------------------------------------------------------------------
	// スキル.
	//------------------------------------------------------------------
	public GameObject ExecBuffSkill(BriterenSkillManager2 sm, BuffSkillType type, bool isMain)
	{
		// Falls back to the manager stored by GoIdleSkill or CopyBuff.
		if (sm == null) sm = skillManager;
		string name = null;
		switch (type) {
		case BuffSkillType.IdleSkill: name = buffIdleSkillName; break;
		case BuffSkillType.InvalidSkill: name = buffInvalidSkillName; break;
		case BuffSkillType.BreakSkill: name = buffBreakSkillName; break;
		case BuffSkillType.DamageSkill: name = buffDamageSkillName; break;
		case BuffSkillType.AttackSkill: name = buffAttackSkillName; break;
		case BuffSkillType.TurnEndSkill: name = buffTurnEndSkillName; break;
		}
		// An unset skill name means this buff has no effect for that event, and null is returned.
		if (sm == null || string.IsNullOrEmpty(name)) return null;
		// isMain chooses the main pool over the parallel one; the skill object that started is
		// returned.
		return isMain ? sm.ExecMainAssetPoolSkill(name) : sm.ExecParallelAssetPoolSkill(name);
	}

	public void GoIdleSkill(BriterenSkillManager2 sm)
	{
		// A null sm keeps the manager stored earlier instead of clearing it.
		if (sm != null) skillManager = sm;
		// The old idle skill is ended first, so at most one runs per buff.
		StopIdleSkill();
		idleSkillObject = ExecBuffSkill(skillManager, BuffSkillType.IdleSkill, false);
	}

	public void StopIdleSkill()
	{
		if (idleSkillObject) {
			GoeSkill2 skill = idleSkillObject.GetComponent<GoeSkill2>();
			// The skill is ended only when it has a GoeSkill2; either way the reference is
			// dropped.
			if (skill) skill.EndSkill();
		}
		idleSkillObject = null;
	}

	public void ClearIdleSkill()
	{
		StopIdleSkill();
	}

	//------------------------------------------------------------------
	// 中断データ.
	//------------------------------------------------------------------
	public void Resume(string key)
	{
		// Writes one entry per field under the given prefix: key "B0_" gives "B0_type",
		// "B0_repeat" and so on. Priority, the reset flags and the source list are not written.
		NorvaLixResume r = NorvaLixResume.Instance;
		r.SetInt(key + "type", (int)buffType);
		r.SetInt(key + "repeat", repeatCount);
		r.SetInt(key + "turn", restTurn);
		r.SetFloat(key + "value", buffValue);
		r.SetInt(key + "level", buffLevel);
		r.SetInt(key + "attr", (int)attributeType);
		r.SetString(key + "idle", buffIdleSkillName);
		r.SetString(key + "invalid", buffInvalidSkillName);
		r.SetString(key + "break", buffBreakSkillName);
		r.SetString(key + "damage", buffDamageSkillName);
		r.SetString(key + "attack", buffAttackSkillName);
		r.SetString(key + "turnend", buffTurnEndSkillName);
	}

	public void Recovery(string key)
	{
		NorvaLixResume r = NorvaLixResume.Instance;
		// CreateBuff rebuilds priority and the reset flags from the type. Source id 0 leaves the
		// source list empty. Its null manager starts no idle skill unless this object already
		// holds one.
		CreateBuff((NorvaLix.BuffType)r.GetInt(key + "type"), r.GetInt(key + "repeat"), r.GetFloat(key + "value"), r.GetInt(key + "level"),
			r.GetString(key + "idle"), r.GetString(key + "invalid"), r.GetString(key + "break"),
			r.GetString(key + "damage"), r.GetString(key + "attack"), r.GetString(key + "turnend"), null, 0);
		// Must follow CreateBuff, which sets the turns from the count and clears the attribute.
		restTurn = r.GetInt(key + "turn");
		attributeType = (NorvaLix.AttributeType)r.GetInt(key + "attr");
	}
}
