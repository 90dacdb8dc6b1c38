/*
 * Extends a feature damage element: when the owner's current defence attribute equals
 * targetAttributeType, attack power is multiplied and the critical rate raised before the base
 * adjustments run. Optionally, after damage it disables the other attribute damage elements of the
 * same skill.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillAttributeTypeDamageElement")]
//属性対象のダメージスキルエレメント
public class BriterenSkillAttributeTypeDamageElement : GoeSkillFeatureDamageElement
{
	[Header("ここから属性用設定")]
	public NorvaLix.AttributeType	targetAttributeType;						// 効果を受ける対象の属性
	public int						attributeAddCriticalRate;					// 追加クリティカル値
	
	[Header("ダメージ処理後に他のAttributeTypeDamageを無効にするかどうか")]
	public bool						cancelAfterOtherAttributeTypeDamage = false;				// ダメージ後に、他の属性ダメージエレメントを無効
	
	[Header("攻撃倍率")]
	public float attributeAttackPowerRate = 1.0f;	//毒や呪いなどの属性で追加攻撃力に対する倍率
	
	
	//バトル中の今の属性を参照し、スキルが対象としている属性ならば補正攻撃力や属性ダメージレート増減
	private bool checkUnitAttributeType()
	{
		// Returns false when there is no skill manager or controller, or when targetAttributeType
		// is None.
		bool rt = false;
		NorvaLixController2 myBC = null;
		if( parentSkillManagerScr != null )
		{
			myBC = parentSkillManagerScr.GetBattleController();
		}
		
		if( myBC != null )
		{
			if( this.targetAttributeType != NorvaLix.AttributeType.None )
			{
				//バトル中の現在の属性が対象属性なら受け属性有利処理
				rt = (myBC.GetDefAttribute() == this.targetAttributeType);
			}
		}
		
		return rt;
	}
	
	protected override float AdjustAtkPower( float atkPower )
	{
		if( checkUnitAttributeType() == true )
		{
			// Applied before the base adjustment, e.g. 100 with rate 1.5 passes 150 to the base.
			atkPower *= attributeAttackPowerRate;
		}
		
		return base.AdjustAtkPower( atkPower );
	}
	
	protected override int AdjustCriticalRate( int criticalRate )
	{
		if( checkUnitAttributeType() == true )
		{
			criticalRate += attributeAddCriticalRate;
		}
		return base.AdjustCriticalRate( criticalRate );
	}
	
	// ダメージ後処理に動作を加える場合continueでスキップできる形で呼び出す
	protected override void CancelAfterDamage()
	{
		//通常実行
		base.CancelAfterDamage();
		
		//ダメージ後に他の属性バトルスキルダメージを無効にする
		if( cancelAfterOtherAttributeTypeDamage == true )
		{
			cancelAllAttributeTypeDamage();
		}
	}
	
	//属性ダメージスキルを無効化する
	private void cancelAllAttributeTypeDamage()
	{
		// Every other element of this type or a subclass in the parent skill gets runCount 0; this
		// element keeps its own count.
		for( int i=0; i<parentSkill.skillElements.Length; ++i )
		{
			BriterenSkillBaseElement2 skBase = parentSkill.skillElements[ i ];
			if( skBase != null )
			{
				if( skBase is BriterenSkillAttributeTypeDamageElement && skBase != this )
				{
					//実行回数をゼロにして無効化する
					skBase.runCount = 0;
				}
			}
		}
	}
}
