/*
 * Common base for the Fate collaboration player controllers. It decides whether the special weapon
 * is equipped, toggles the reflect-damage-immunity feature, and cuts reflected damage by a
 * percentage. AddDamage records whether the incoming hit is reflected, and the execDamage override
 * reads and clears that flag, reducing the damage once through CalcCutReflectDamage.
 */
using System;

using UnityEngine;

/// <summary>
/// Fateコラボ対象キャラ専用 プレイヤーの戦闘管理の共通設定分
/// </summary>
public class GoeFatePlayerBattleController : GoeFlightPlayerBattleController
{
	//スペシャルウェポンID
	[Header("Fateコラボキャラ設定")]
	public NorvaLix.ItemID mySpecialWeapon;
	/// <summary>
	/// Set once in Awake by casting mySpecialWeapon, then compared against equipped or preview item
	/// IDs.
	/// </summary>
	int specialWeaponID;		//実行時用の変数

	//特殊武器装備フラグ
	[SerializeField]
	bool equipSpecialWeapon = false;	//特殊武器装備フラグ

	//反射カットするかどうかのフラグ
	public bool cutReflectDamage = false;	//true:反射ダメージをカットする
	
	//カット％
	public float cutRate = 0.0f;	//カット率

	//反射ダメージかどうかのフラグ
	private bool hitReflectDamage = false;

	//プレビュー用フラグ（実行テスト時用）
	[NonSerialized]
	protected bool isSkillTest = false; //スキルプレビュー動作

	//Awake時の処理
	protected override void Awake()
	{
		//ベースクラスの処理
		base.Awake();

		//スペシャルウェポンのIDを取得する
		specialWeaponID = (int)mySpecialWeapon;
	}

	/// <summary>
	/// 反射ダメージ無視フラグ
	/// </summary>
	/// <param name="enable"></param>
	protected void SetInvalidReflectDamage( bool enable )
	{
		// Turning the flag off leaves the feature in place while the stage dress buff grants the
		// same immunity, so a skill ending does not remove the buff's effect.
		if( enable == true )
		{
			// 無視フラグを立てる
			AddFeature( NorvaLix.UnitFeature.InvalidReflectDamage );
		}
		else
		{
			// ドレスの効果で一律ダメージ反射無効させるときはフラグを下さない
			if( !( GoeDynamicStatusManager.Instance.BattleData != null &&
				GoeDynamicStatusManager.Instance.BattleData.ExistSpecialStageDressBuff( GoeSpecialStageDressBuff.Types.InvalidReflectDamage ) ) )
			{
				// 無視フラグを下す
				DeleteFeature( NorvaLix.UnitFeature.InvalidReflectDamage );
			}
		}
	}
	
	// 指定部位に指定ダメージを与える。
	public override GoeDamageData AddDamage(
		// 攻撃者のバトルコントローラ。
		NorvaLixController2 topAssailantBc,
		
		// 攻撃力。
		float atk,
		
		// 攻撃属性。
		NorvaLix.AttributeType atkAttribute,
		
		// ダメージを受ける部位。NONEなら自動判定
		NorvaLix.PartsType damageTarget,

		// 受けたヒット座標
		Vector3 hitpos,
		
		// 弱点
		bool weak,
		
		// 弱点ダメージの倍率
		float weakRitu,
		
		// クリティカル
		GoeCriticalData	criticalData,

		// 攻撃ヒット倍率
		int atkHitRitu,

		// 反射ダメージかどうか
		bool reflectDamage,

		// 盾が使えるかどうか
		bool useBlock,

		// 反射を無効にするかどうか
		bool invalidReflect,

		// 攻撃の特殊効果フラグ
		NorvaLix.AttackFeature attackFeature,

		// 復活処理に関するオプション
		bool nonStopRevival
	)
	{
		// Stored before the base call so the execDamage override can see whether this hit is
		// reflected.
		hitReflectDamage = reflectDamage;

		return base.AddDamage( topAssailantBc, atk, atkAttribute, damageTarget, hitpos, weak, weakRitu, criticalData, atkHitRitu, reflectDamage, useBlock, invalidReflect, attackFeature, nonStopRevival );
	}

	// 実際にダメージを与える。
	protected override GoeDamageData execDamage( NorvaLixController2 topAssailantBc,
				   float alldamage,
				   float attributeDamage,
				   NorvaLix.PartsType damageTarget,
				   Vector3 hitpos,
				   bool weak,
				   GoeCriticalData criticalData,
				   bool damageBuffBreak,
				   NorvaLix.BuffType blockBuffType,
				   bool allowReflect,
				   NorvaLixDamageGUI.AnimeType animeTypeDamageGUI,
				   bool nonStopRevival,
				   int modifiedHpPower
	)
	{
		//反射ダメージフラグがtrueなら一度falseへ変え、ダメージ処理に入る
		if (hitReflectDamage)
		{
			//再利用しないように先にフラグを折っておく
			hitReflectDamage = false;

			//フラグがtrueなら反射カットを掛ける
			alldamage = CalcCutReflectDamage(alldamage);
		}

		//適応ダメージを元にベース処理で追加処理
		return base.execDamage( topAssailantBc, alldamage, attributeDamage, damageTarget, hitpos, weak, criticalData, damageBuffBreak, blockBuffType, allowReflect, animeTypeDamageGUI, nonStopRevival, modifiedHpPower);
	}

	/// <summary>
	/// 反射ダメージ加工処理
	/// </summary>
	/// <param name="damageValue"></param>
	/// <returns></returns>
	protected float CalcCutReflectDamage(float damageValue)
	{
		//反射ダメージカット対象じゃなければそのまま返す
		if (cutReflectDamage == false)
		{
			// With cutting disabled, reflected damage passes through unchanged.
			return damageValue;
		}

		//対象なので加工してから値を返す
		float finDamageValue = damageValue - (damageValue * (cutRate * 0.01f));
		// cutRate is a percentage: 30 turns 100 into 70, 100 turns it into 0, and values above 100
		// give a negative result.
		return finDamageValue;
	}

	/// <summary>
	/// 特殊武器を装備中かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsEquippingSpecialWeapon()
	{
		//スキルテスト時はフラグの値で判定する
		if (isSkillTest)
		{
			// In skill preview only the inspector flag counts, regardless of the equipment data.
			return equipSpecialWeapon;
		}

		//↓通常画面での自動判定

		//フラグでtrueが指定されている場合はtrueを返す
		if (equipSpecialWeapon)
		{
			return true;
		}

		//GOEキャラデータが取得できていなければスキップ
		if (GoeUserStatusManager.Instance == null)
		{
			// Without user status data, only the inspector flag can make this true.
			return false;
		}

		int useID = 0;
		// battleMode 0 compares the actually equipped weapon; any other mode uses the preview item
		// ID.
		if (NorvaLixManager.Instance.battleMode == 0)
		{
			//GOEキャラデータから現在の装備IDを取得
			useID = GetEquipWeaponItemId();
		}
		else
		{
			//プレビューモード時はプレビュー用の装備IDを取得する
			useID = NorvaLixManager.Instance.preViewEquipItemID;
		}

		//使用ID設定がスペシャルウェポンIDと一致したらtrueを返す
		if (useID == specialWeaponID)
		{
			return true;
		}

		//一致しなければfalseを返す
		return false;
	}
}
