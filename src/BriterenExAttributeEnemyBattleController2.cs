/*
 * Adds per-attribute damage resistance and an optional looping idle effect to an enemy battle
 * controller. AddDamage records the incoming attack attribute. execDamage uses it to scale damage
 * by a resistance percentage and then resets it to None, and getDamageSkillName uses it to swap in
 * a per-attribute damage effect. The idle effect runs only in attribute battles without an
 * AttributeBreak buff; it starts when the HP display is shown or the unit becomes visible, and
 * ends on hide, fade-out, death, or when that buff appears. The techArmor object is shown only in
 * attribute battles.
 */
using System.Collections;
using ZenviTiaUtil;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenExAttributeEnemyBattleController2")]
[ExecuteInEditMode]
public class BriterenExAttributeEnemyBattleController2 : GoeEnemyBattleController2
{
	[HideInInspector] public GameObject techArmor;
	/// <summary>
	/// Damage percentages per attack attribute: 100 leaves damage unchanged, 50 halves it, and 0 or
	/// less makes AddDamage report an attribute block.
	/// </summary>
	[HideInInspector] public int resistGoo = 100;
	[HideInInspector] public int resistChoki = 100;
	[HideInInspector] public int resistPar = 100;
	/// <summary>
	/// Optional damage effect names per attribute; an empty name keeps the base name.
	/// </summary>
	[HideInInspector] public string resistGooDamageSkillName = string.Empty;
	[HideInInspector] public string resistChokiDamageSkillName = string.Empty;
	[HideInInspector] public string resistParDamageSkillName = string.Empty;
	[HideInInspector] public string extraIdleSkillName = string.Empty;

	/// <summary>
	/// Holds the running idle effect so that it is started at most once and can be ended later.
	/// </summary>
	private GameObject extraIdleSkillObject;
	/// <summary>
	/// Attribute of the hit in progress; AddDamage sets it and execDamage clears it to None.
	/// </summary>
	private NorvaLix.AttributeType attackAttribute;

	/// <summary>
	/// Non-empty effect names are added to the bundle list so that they are loaded with the unit.
	/// </summary>
	protected override void getAssetBundleNames (ArrayList abnames)
	{
		base.getAssetBundleNames (abnames);

		if (!string.IsNullOrEmpty (resistGooDamageSkillName)) {
			abnames.Add (resistGooDamageSkillName);
		}
		if (!string.IsNullOrEmpty (resistChokiDamageSkillName)) {
			abnames.Add (resistChokiDamageSkillName);
		}
		if (!string.IsNullOrEmpty (resistParDamageSkillName)) {
			abnames.Add (resistParDamageSkillName);
		}

		if (!string.IsNullOrEmpty (extraIdleSkillName)) {
			abnames.Add (extraIdleSkillName);
		}
	}

	protected override void Start ()
	{
		base.Start ();

		Init ();
	}

	private void Init ()
	{
		// The armor's visibility is set once at start and left unchanged when no manager exists.
		if (NorvaLixManager.Instance != null) {
			bool ex_attr_battle = NorvaLixManager.Instance.IsAttributeBattle ();
			if (techArmor != null) {
				techArmor.SetActive(ex_attr_battle);
			}
		}
	}

	public override void NotifyShowHPGUI ()
	{
		base.NotifyShowHPGUI ();

		SetExtraIdleSkill ();
	}

	public override void NotifyHideHPGUI ()
	{
		base.NotifyHideHPGUI ();

		ClearExtraIdleSkill ();
	}

	public void SetExtraIdleSkill ()
	{
		if (!NorvaLixManager.Instance.IsAttributeBattle ()) {
			return;
		}

		if (GetBuff (NorvaLix.BuffType.AttributeBreak) != null) {
			return;
		}

		// Skips when an effect is already held, so repeated show notifications do not stack
		// effects.
		if (extraIdleSkillObject == null && !string.IsNullOrEmpty(extraIdleSkillName)) {
			extraIdleSkillObject = mySkillManager.ExecParallelAssetPoolSkill (extraIdleSkillName);
		}
	}

	public void ClearExtraIdleSkill ()
	{
		// Uses Unity's object truth test, so an effect object that has already been destroyed
		// counts as absent.
		if (extraIdleSkillObject) {
			GoeSkill2 skill = extraIdleSkillObject.GetComponent<GoeSkill2>();
			if (skill) {
				skill.EndSkill ();
			}
			extraIdleSkillObject = null;
		}
	}

	public override void SetAlphaAnimation (float alpha, float animeTime, bool no2)
	{
		base.SetAlphaAnimation (alpha,animeTime,no2);

		// Below half opacity the unit is treated as hidden and the effect is ended; at 0.5 or
		// above, the effect is restarted in attribute battles.
		if (alpha < 0.5f) {
			ClearExtraIdleSkill ();
		}
		else if (NorvaLixManager.Instance != null) {
			bool ex_attr_battle = NorvaLixManager.Instance.IsAttributeBattle ();
			if (ex_attr_battle) {
				SetExtraIdleSkill ();
			}
		}
	}

	protected override void battleChangeMode (NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode (oldmode);
		switch (nowMode) {
		case NorvaLix.CharaMode.Dead:
			ClearExtraIdleSkill ();
			break;
		}
	}

	protected override void NotifyChangeBuff(bool isShow)
	{
		base.NotifyChangeBuff (isShow);
		if (GetBuff (NorvaLix.BuffType.AttributeBreak) != null) {
			ClearExtraIdleSkill ();
		}
	}

	public override GoeDamageData AddDamage (NorvaLixController2 topAssailantBc,
	                                         float atk,
	                                         NorvaLix.AttributeType atkAttribute,
	                                         NorvaLix.PartsType damageTarget,
	                                         Vector3 hitpos,
	                                         bool weak,
	                                         float weakRitu,
	                                         GoeCriticalData criticalData,
	                                         int atkHitRitu,
	                                         bool reflectDamage,
	                                         bool useBlock,
	                                         bool invalidReflect,
	                                         NorvaLix.AttackFeature attackFeature,
	                                         bool nonStopRevival)
	{
		// Under AttributeBreak, every hit is treated as the attribute that GetBadAttribute
		// returns.
		if (GetBuff (NorvaLix.BuffType.AttributeBreak) != null) {
			atkAttribute = GetBadAttribute ();
		}
		// Stored before the base call so that execDamage and getDamageSkillName, which read this
		// field, see the attribute if they run from there.
		attackAttribute = atkAttribute;
		GoeDamageData damageData = base.AddDamage (topAssailantBc,
		                                           atk,
		                                           atkAttribute,
		                                           damageTarget,
		                                           hitpos,
		                                           weak,
		                                           weakRitu,
		                                           criticalData,
		                                           atkHitRitu,
		                                           reflectDamage,
		                                           useBlock,
		                                           invalidReflect,
		                                           attackFeature,
		                                           nonStopRevival);
		bool execDamege = true;

		// 属性耐性なしの判定
		if (GetAttributeRate (atkAttribute) <= 0) {
			execDamege = false;
		}

		if (!execDamege) {
			return new GoeDamageData(false,0.0f,0.0f,NorvaLix.NotifyBlockType.AttributeResist);
		}
		else {
			return damageData;
		}
	}

	protected override string getDamageSkillName (bool weak, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC)
	{
		string reStr = base.getDamageSkillName (weak, damageBuffBreak, blockBuffType, assailantBC);
		string tmpstr = string.Empty;
		// Goo, Choki and Par each map to their own effect name; any other attribute keeps the base
		// name.
		switch (attackAttribute) {
		case NorvaLix.AttributeType.Goo:
			tmpstr = resistGooDamageSkillName;
			break;
		case NorvaLix.AttributeType.Choki:
			tmpstr = resistChokiDamageSkillName;
			break;
		case NorvaLix.AttributeType.Par:
			tmpstr = resistParDamageSkillName;
			break;
		}
		if(!string.IsNullOrEmpty(tmpstr)){
			reStr = tmpstr;
		}
		return reStr;
	}

	protected override GoeDamageData execDamage (NorvaLixController2 topAssailantBc,
	                                             float alldamage,float attributeDamage,
	                                             NorvaLix.PartsType damageTarget,Vector3 hitpos,
	                                             bool weak,GoeCriticalData criticalData,
	                                             bool damageBuffBreak,NorvaLix.BuffType blockBuffType,
	                                             bool allowReflect,
	                                             NorvaLixDamageGUI.AnimeType animeTypeDamageGUI,
	                                             bool nonStopRevival,
	                                             int modifiedHpPower)
	{
		// Both totals are scaled by the resistance percentage: a resist of 50 turns an alldamage
		// of 200 into 100.
		int resist = GetAttributeRate (attackAttribute);
		alldamage			*= resist / 100.0f;
		attributeDamage		*= resist / 100.0f;
		GoeDamageData damageData = base.execDamage (topAssailantBc, alldamage, attributeDamage, damageTarget, hitpos,
		                             weak, criticalData, damageBuffBreak, blockBuffType, allowReflect,
		                             animeTypeDamageGUI, nonStopRevival, modifiedHpPower);
		// Reset so that a later call without a new AddDamage uses a rate of 100 and the base
		// damage effect name.
		attackAttribute = NorvaLix.AttributeType.None;
		return damageData;
	}

	/// <summary>
	/// None, Multi and any other attribute return 100, which means no change.
	/// </summary>
	private int GetAttributeRate (NorvaLix.AttributeType attr)
	{
		int reRate = 0;
		switch (attr) {
		case NorvaLix.AttributeType.Goo:
			reRate = resistGoo;
			break;
		case NorvaLix.AttributeType.Choki:
			reRate = resistChoki;
			break;
		case NorvaLix.AttributeType.Par:
			reRate = resistPar;
			break;
		case NorvaLix.AttributeType.None:
		case NorvaLix.AttributeType.Multi:
		default:
			reRate = 100;
			break;
		}
		return reRate;
	}
}
