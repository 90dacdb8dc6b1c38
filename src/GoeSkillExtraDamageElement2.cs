/*
 * Deals an extra hit to the controller the skill manager targets, combining the parent skill's
 * attack values with this element's own attribute and critical-rate rules. RunElement gathers the
 * damage parameters and gets the critical rate from GetCriticalRateAsMode. It passes them to
 * AddDamage, and when the hit succeeds and the critical data reports a critical attack, it runs
 * the configured extra skill on the hit controller. GetAssetBundles adds that extra skill's name
 * so its bundle is listed with the parent's.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 追加ダメージ用エレメント
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillExtraDamageElement2")]
public class GoeSkillExtraDamageElement2 : BriterenSkillBaseElement2
{
	// 属性の指定(SkillManager＞対象キャラクター)
	public enum AttributeMode
	{
		Default			= 0,		// 指定なし(SkillManager＞対象パーツ)
		SameAsTarget	= 1,		// ターゲットと同じ属性の攻撃
	}
	[SerializeField]
	protected AttributeMode			attributeMode;

	// クリティカル率の指定
	public enum CriticalRateMode
	{
		Default			= 0,		// 指定なし(SkillManagerの設定を使う)
		Add				= 1,		// 個別にSkillManagerの設定に加算
		OverWrite		= 2,		// 個別にSkillManagerの設定を上書き
		haveTargetBuff	= 3,		// ターゲットがバフ効果を持っていたら上書き
	}
	
	public NorvaLix.BuffType[]		targetBuffList;
	public CriticalRateMode			criticalRateMode;
	/// <summary>
	/// Used only by the Add, OverWrite and haveTargetBuff modes; Default ignores it.
	/// </summary>
	public int						criticalRate			= 20000;

	[SerializeField]
	private GoeCriticalData.Type	criticalType			= GoeCriticalData.Type.Critical;
	[SerializeField]
	private bool					isPenetration;
	[SerializeField]
	private bool					invalidReflect;
	[SerializeField]
	private bool					certainHit;
    [SerializeField]
    private NorvaLix.AttackFeature attackFeature;

	[SerializeField]
	private string					extraCriticalSkillName	= string.Empty;


	/// <summary>
	/// abnamesリストに追加する
	/// </summary>
	/// <param name="abnames">Abnames.</param>
	public override void GetAssetBundles( ArrayList abnames )
	{
		base.GetAssetBundles( abnames );
		abnames.Add( extraCriticalSkillName );
	}

	/// <summary>
	/// 実行
	/// </summary>
	public override void RunElement()
	{
		// Nothing is dealt while recovering, or without a skill manager to name the target.
		if(recoveryFlag || parentSkillManagerScr==null)
		{
			return;
		}

		NorvaLixController2 battleController = parentSkillManagerScr.GetBattleController();
		if(battleController==null)
		{
			return;
		}

		float					damage		= parentSkill.GetSkillAtkPower();
		NorvaLix.AttributeType	attr		= DecideAttackAttribute(parentSkill.GetSkillAtkAttribute());
		NorvaLix.PartsType		parts		= parentSkill.GetSkillDamageTarget();
		bool					weak		= parentSkill.GetSkillDamageWeak();
		float					weakRitu	= parentSkill.GetSkillDamageWeakRitu();
        int                     critical    = GetCriticalRateAsMode();
		// The rate is wrapped with this element's critical type and penetration flag; the
		// wrapper's IsCriticalAttack result later decides whether the extra skill fires.
		GoeCriticalData			criticalData      = new GoeCriticalData(critical, criticalType, isPenetration);
		int						hitRitu		= parentSkill.GetSkillHitRitu();

		// 攻撃
		GoeDamageData damageCheckResult = battleController.AddDamage( GetTopOwnerBattleController(), damage, attr, parts, myTransform.position, weak, weakRitu, criticalData, hitRitu, false, !certainHit, invalidReflect,
		                                                                  attackFeature, false);
		// 必殺チェック
		if (damageCheckResult.IsSuccessDamage && criticalData.IsCriticalAttack())
		{
			// The extra skill runs on the damaged controller, not on the owner, and only when the
			// hit both lands and is critical.
			battleController.GoDirectSkill(extraCriticalSkillName, false);
		}
	}

    /// <summary>
    /// 追加ダメージ攻撃属性を判定する(モードから属性を判定する)
    /// </summary>
    /// <param name="baseAttr">既存の攻撃属性(SkillManager＞対象キャラクター)</param>
    /// <returns>modeに応じた属性値</returns>
    private NorvaLix.AttributeType DecideAttackAttribute(NorvaLix.AttributeType baseAttr)
    {
        // Default keeps the skill's attribute. SameAsTarget takes the target's defence attribute,
        // and keeps the base attribute when there is no target controller.
        NorvaLix.AttributeType resAttr = baseAttr;
        switch (attributeMode)
        {
            case AttributeMode.Default:
                break;

            case AttributeMode.SameAsTarget:
                NorvaLixController2 bc = parentSkillManagerScr.GetBattleController();
                if (bc)
                {
                    resAttr = bc.GetDefAttribute();
                }
                break;
        }

        return resAttr;
    }

    /// <summary>
    /// モードからクリティカル率を計算
    /// </summary>
    /// <returns></returns>
    private int GetCriticalRateAsMode()
    {
        // The base rate depends on criticalType: Critical uses the skill's critical power, and
        // OverCritical uses the top owner's over-critical power. Any other type, or a missing
        // owner, leaves 0.
        int criticalRateLocal       = 0;
        switch (criticalType)
        {
            case GoeCriticalData.Type.Critical:
                criticalRateLocal   = parentSkill.GetSkillCriticalPower();
                break;
            
            case GoeCriticalData.Type.OverCritical:
                NorvaLixController2 bc = GetTopOwnerBattleController();
                if (bc == null)
                {
                    break;
                }
                criticalRateLocal   = bc.GetOverCriticalPower();
                break;
        }

        // The mode then adjusts the base rate, with no clamping. For example, a base of 5000 with
        // Add and criticalRate 20000 gives 25000, while OverWrite gives 20000 whatever the base.
        switch (criticalRateMode)
        {
            case CriticalRateMode.Default:
                break;

            case CriticalRateMode.Add:
                criticalRateLocal += criticalRate;
                break;

            case CriticalRateMode.OverWrite:
                criticalRateLocal = criticalRate;
                break;

            case CriticalRateMode.haveTargetBuff:
                NorvaLixController2 bc = parentSkillManagerScr.GetBattleController();
                if (bc == null)
                {
                    break;
                }
                // The first listed buff that is not None and that the target holds overwrites the
                // rate with criticalRate and stops the scan. With no match, the base rate stays.
                for (int loopCount = 0; loopCount < targetBuffList.Length; ++loopCount)
                {
                    if (targetBuffList[loopCount] != NorvaLix.BuffType.None && bc.GetBuff(targetBuffList[loopCount]) != null)
                    {
                        criticalRateLocal = criticalRate;
                        break;
                    }
                }
                break;
        }

        return criticalRateLocal;
    }
}
