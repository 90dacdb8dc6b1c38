/*
 * Deals damage whose settings depend on whether the targeted unit has a given feature or is a
 * revival enemy. RunElement checks for the feature and may skip the hit entirely according to
 * damageMode. Otherwise it scales power and critical rate, chooses reflect handling, passes both
 * values through the Adjust hooks and calls AddDamage. Afterwards it can reset the other
 * feature-damage elements of the same skill, and with useNegativeSetting it starts the positive or
 * negative skill on the target or the owner. GetPriority exposes damagePriority.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 特性によってダメージを処理するかどうかを決めるエレメント
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillFeatureDamageElement")]
public class GoeSkillFeatureDamageElement : BriterenSkillBaseElement2
{
	// 属性の指定(SkillManager＞対象キャラクター)
	public enum AttributeMode
	{
		Default			= 0,		// 指定なし(SkillManager＞対象パーツ)
		SameAsTarget	= 1,		// ターゲットと同じ属性の攻撃
	}
	[SerializeField]
	[Header("共通ダメージ設定")]
	protected AttributeMode			attributeMode;

	/// <summary>
	/// ダメージ計算のモード
	/// </summary>
	public enum DamageMode
	{
		/// <summary>
		/// FailDefaultDamage hits in both cases, FailNoDamage hits only when the feature matches,
		/// and SuccessNoDamage_FailDefaultDamage hits only when it does not.
		/// </summary>
		SuccessFeatureDamage_FailDefaultDamage = 0,
		SuccessFeatureDamage_FailNoDamage,
		SuccessNoDamage_FailDefaultDamage,
	}
	[Header("ダメージ処理モード")]
	// ダメージ処理のモード
	public DamageMode	damageMode;

	// 複数FeatureDamageがある場合の優先度
	[Header("複数FeatureDamageがある場合の優先順位：高い方が優先")]
	public int			damagePriority;

	// ダメージ処理後に他のFeatureDamageを無効にするかどうか
	[Header("ダメージ処理後に他のFeatureDamageを無効にするかどうか")]
	public bool			cancelAfterOtherFeatureDamage;

	// 対象の特性
	[HideInInspector]
	public NorvaLix.UnitFeature		targetUnitFeature;

    [SerializeField]
    private NorvaLix.AttackFeature attackFeature;

	// その他
	[Header("その他の対象特性")]
	public bool			targetRevivalHp;
	// ダメージ対象に対する処理
	[Header("以下は対象ユニットに対する効果")]
	public bool			allPositiveAttribute;			// 相手の属性に対して有利な属性に変化するか
	public int			addCriticalRate;				// クリティカル率の加算

	[Header("回避可能かどうか")]
	public bool			useBlock						= true;

	// 特性ありの時の攻撃力倍率
	public float		attackPowerRate					= 1.0f;

	// 全て無視するか、ターゲットのみ無視するか
	public enum InvalidReflectMode
	{
		None			= 0,
		TargetFeatureOn,
		AllOn,
	}
	/// <summary>
	/// None never sets the reflect-invalid flag; TargetFeatureOn sets it only when the feature
	/// matches; AllOn sets it in both cases.
	/// </summary>
	public InvalidReflectMode	invalidRefrectMode;

	[HideInInspector]
	public bool			useNegativeSetting;				// 特性攻撃に失敗したらnegativeSkillを起動させるかどうか
	[HideInInspector]
	public float		negativePowerRate				= 1.0f;
	[HideInInspector]
	public string		positiveSkillName				= string.Empty;
	[HideInInspector]
	public string		negativeSkillName				= string.Empty;

	// スキル使用者の指定
	// positiveSkillNameとnegativeSkillNameを誰が使うか
	public enum	Type
	{
		Target			= 0,		// 対象(Default)
		Owner,					// 発動者
	}
	[HideInInspector]
	public Type			skillUser;

	void OnValidate()
	{
		// Editor-only clamp to 0–10; values assigned at runtime are not clamped here.
		damagePriority	= Mathf.Clamp(damagePriority, 0, 10);
	}

	/// <summary>
	/// abnamesリストに追加する
	/// </summary>
	/// <param name="abnames">Abnames.</param>
	public override void GetAssetBundles( ArrayList abnames )
	{
		base.GetAssetBundles( abnames );
		abnames.Add( positiveSkillName );
		abnames.Add( negativeSkillName );
	}

	/// <summary>
	/// 優先度を返す
	/// </summary>
	/// <returns>The priority.</returns>
	public override int GetPriority()
	{
		return damagePriority;
	}

	/// <summary>
	/// 実行
	/// </summary>
	public override void RunElement()
	{
		if(recoveryFlag || parentSkillManagerScr==null)
		{
			return;
		}
		
		// 攻撃を受ける側の情報
		NorvaLixController2 battleController = parentSkillManagerScr.GetBattleController();
		if(battleController==null)
		{
			return;
		}
		
		// 攻撃の設定の情報
		float					damage		= parentSkill.GetSkillAtkPower();
		NorvaLix.PartsType		parts		= parentSkill.GetSkillDamageTarget();
		bool					weak		= parentSkill.GetSkillDamageWeak();
		float					weakRitu	= parentSkill.GetSkillDamageWeakRitu();
		NorvaLix.AttributeType	attr		= DecideAttackAttribute(parentSkill.GetSkillAtkAttribute());
		int						critical	= parentSkill.GetSkillCriticalPower();
		int						hitRitu		= parentSkill.GetSkillHitRitu();
		// Passed to AddDamage in the reflect argument; set below from invalidRefrectMode.
		bool					invalidAll	= false;

		// 特性が一致するかどうか
		bool checkFeture = checkUnitFeature( battleController );
	
		if(checkFeture)
		{
			// 特性ありの特別処理
			if(damageMode == DamageMode.SuccessNoDamage_FailDefaultDamage)
			{
				// 特性ありなら追加ダメージが生じないモードだったらおわり
				return;
			}

			// 有利属性
			if(allPositiveAttribute)
			{
				// 三すくみ判定
				if( battleController.attributeType == NorvaLix.AttributeType.Choki )
				{
					// On a match the attribute cycles: a Choki target is hit with Goo, Goo with
					// Par, and Par with Choki. A None or Multi target gets None, and any other
					// value keeps the attribute from DecideAttackAttribute.
					attr	= NorvaLix.AttributeType.Goo;
				}
				else if( battleController.attributeType == NorvaLix.AttributeType.Goo )
				{
					attr	= NorvaLix.AttributeType.Par;
				}
				else if( battleController.attributeType == NorvaLix.AttributeType.Par )
				{
					attr	= NorvaLix.AttributeType.Choki;
				}
				else if( battleController.attributeType == NorvaLix.AttributeType.None || battleController.attributeType == NorvaLix.AttributeType.Multi )
				{
					attr	= NorvaLix.AttributeType.None;
				}
			}

			// ダメージで変更するもの
			damage		*= attackPowerRate;
			// Added before AdjustCriticalRate, so 8000 plus an addCriticalRate of 5000 gives
			// 13000, which the hook lowers to 10000.
			critical	+= addCriticalRate;

			if( invalidRefrectMode == InvalidReflectMode.AllOn || invalidRefrectMode == InvalidReflectMode.TargetFeatureOn)
			{
				invalidAll	= true;
			}

		}
		else
		{
			// 特性なしの特別処理
			if(damageMode == DamageMode.SuccessFeatureDamage_FailNoDamage)
			{
				// 特性なしならダメージなしモード
				return;
			}

			// 特性なし時の変化
			if(useNegativeSetting)
			{
				damage	*= negativePowerRate;
			}

			if( invalidRefrectMode == InvalidReflectMode.AllOn )
			{
				invalidAll	= true;
			}
		}

		// バトルの設定からの値変更
		damage		= AdjustAtkPower(damage);
		// These virtual hooks run after the feature adjustments, so a subclass sees the scaled
		// values and sets the final ones.
		critical	= AdjustCriticalRate(critical);

		// 攻撃
		battleController.AddDamage( GetTopOwnerBattleController(), damage, attr, parts, myTransform.position, weak, weakRitu, new GoeCriticalData(critical, GoeCriticalData.Type.Critical, false), hitRitu, false, useBlock, invalidAll, attackFeature, false );

		// 他のFeatureDamageをキャンセル
		CancelAfterDamage();

			// The follow-up skills run only with useNegativeSetting, even the positive one, and
			// only after the hit and the cancel step.
			if( useNegativeSetting )
			{
				// 特性の有無に応じてスキルを起動
				NorvaLixController2 	actingBattleController	= null;
				switch(skillUser)
				{
						// 受けた側
					case Type.Target:
						actingBattleController	= battleController;
						break;

						// 与えた側
					case Type.Owner:
						actingBattleController	= GetTopOwnerBattleController();
						break;
				}
				// A missing target or owner means no follow-up skill runs.
				if(actingBattleController == null)
				{
					return;
				}

				// 特性エレメント
				if(checkFeture)
				{
					actingBattleController.GoDirectSkill( positiveSkillName, false );
				}
				else
				{
					actingBattleController.GoDirectSkill( negativeSkillName, false );
				}
			}
	}

	/// <summary>
	/// 指定する属性を計算する
	/// </summary>
	/// <returns>The attack attribute.</returns>
	/// <param name="baseAttr">属性.</param>
	private NorvaLix.AttributeType DecideAttackAttribute(NorvaLix.AttributeType baseAttr)
	{
		NorvaLix.AttributeType		resAttr	= baseAttr;
		switch (attributeMode)
		{
			case AttributeMode.Default:
				break;

			case AttributeMode.SameAsTarget:
				NorvaLixController2	bc	= parentSkillManagerScr.GetBattleController();
				if (bc)
				{
					resAttr		= bc.GetDefAttribute();
				}
				break;
		}

		return	resAttr;
	}

	/// <summary>
	/// 特性ありかどうかの判定
	/// </summary>
	private bool checkUnitFeature(NorvaLixController2 bc)
	{
		bool existFeture = false;
		// 特性一致の判定
		if( targetUnitFeature != NorvaLix.UnitFeature.None )
		{
			// The features are bit flags, so any shared bit counts as a match; a target feature of
			// None never matches here.
			existFeture = (targetUnitFeature & bc.unitFeature) == 0 ? false : true;
		}

		// 復活で判定
		if(	targetRevivalHp && bc is GoeRevivalEnemyBattleController )
		{
			existFeture = true;
		}
		
		return existFeture;
	}


	/// <summary>
	/// Cancels the all feature damage.
	/// </summary>
	private void cancelAllFeatureDamage()
	{
		// 今のエレメント以外のFeatureDamageをキャンセル
		for( int loopCount = 0; loopCount < parentSkill.skillElements.Length; ++loopCount )
		{
			BriterenSkillBaseElement2	currentElement	= parentSkill.skillElements[ loopCount ];
			// Only other feature-damage elements of the same skill are touched; this element and
			// null slots are skipped.
			if( currentElement!=null && currentElement is GoeSkillFeatureDamageElement && currentElement != this )
			{
				// 走っていたらキャンセル
				currentElement.runCount = 0;
			}
		}
	}

	/// <summary>
	/// Attack power rate change
	/// </summary>
	/// <returns></returns>
	/// <param name="atkPower"></param>
	protected virtual float AdjustAtkPower(float atkPower)
	{
		return atkPower;
	}

	/// <summary>
	/// Critical rate change
	/// </summary>
	/// <returns></returns>
	/// <param name="criticalRate"></param>
	protected virtual int AdjustCriticalRate(int criticalRate)
	{
		// Only the upper bound is clamped: rates above 10000 become 10000, and lower or negative
		// rates pass through unchanged.
		if (criticalRate > 10000)
		{
			criticalRate = 10000;
		}
		return criticalRate;
	}


	/// <summary>
	/// 攻撃後キャンセルする
	/// </summary>
	protected virtual void	CancelAfterDamage()
	{
		// 今のエレメント以外のFeatureDamageをみんなcancelしていく
		if( cancelAfterOtherFeatureDamage )
		{
			// Runs only when cancelAfterOtherFeatureDamage is set; otherwise the other elements
			// are left untouched.
			cancelAllFeatureDamage();
		}
	}
}
