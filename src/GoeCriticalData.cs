/*
 * Rolls a critical hit once, when the object is built, against a rate on a 0–9999 scale. It then
 * answers three questions from that stored result: whether the hit is critical, whether it
 * penetrates, and which damage multiplier from GoeDynamicStatusManager applies.
 */
using UnityEngine;

/*!
 * @file	GoeCriticalData.cs
 *
 * @brief	会心データ取得.
 * @detail	クリティカルの判定結果と攻撃ダメージ倍率をここで管理
 */
public class GoeCriticalData
{
	//!< 会心結果.
	public enum Type
	{
		/// 通常攻撃.
		NormalAttack = 0,

		/// クリティカル攻撃.
		Critical = 1,

		/// オーバークリティカル攻撃.
		OverCritical = 2,
	};

	/// 会心の結果を取得.
	public Type type { get; private set; }

	/// 会心率(クリティカル率)を取得.
	public int rate { get; private set; }

	/// 貫通攻撃であるか.
	private bool isPenetrationAttack = false;


	/// デフォルトコンストラクタは使用禁止.
	private GoeCriticalData()
	{
	}

	/*!
	 * @brief   コンストラクタ.
	 * @param	rate			判定を出すレート
	 * @param	cType			会心時の結果
	 * @param	isPenetration	会心時に貫通攻撃とするか
	 */
	public GoeCriticalData(int rate, Type cType = Type.Critical, bool isPenetration = false)
	{
		// 確率を計算
		this.rate = rate;

		// パラメータと乱数から、判定データを作成
		if (UnityEngine.Random.Range(0, 10000) < this.rate)
		{
			// Reached when the roll is below rate, because Random.Range(0, 10000) returns 0..9999.
			// A rate of 2500 succeeds on 2500 of the 10000 values, 10000 or more always succeeds,
			// and 0 or less never does.
			this.type = cType;
			this.isPenetrationAttack = isPenetration;
		}
		else
		{
			// On a miss the penetration flag stays false, so only a rate of 20000 or more can
			// still make IsPenetrationAttack return true.
			this.type = Type.NormalAttack;
		}
	}

	/*!
	 * @brief	貫通攻撃(会心率200%以上)ならtrueを返す.
	 */
	public bool IsPenetrationAttack()
	{
		if (this.isPenetrationAttack)
		{
			return true;
		}

		// A rate of 20000 or more counts as penetrating even when the constructor flag was false.
		// Such a rate also always wins the roll.
		if (this.rate >= 20000)
		{
			return true;
		}

		return false;
	}

	/*!
	 * @brief	クリティカルならtrueを返す.
	 */
	public bool IsCriticalAttack()
	{
		bool flag = false;

		switch (this.type)
		{
		case Type.NormalAttack:
			flag = false;
			break;

		case Type.Critical:
		case Type.OverCritical:
			flag = true;
			break;
		}

		return flag;
	}

	/*!
	 * @brief	会心ダメージ倍率を取得.
	 */
	public float GetAttackUpPower()
	{
		float power = 1.0f;

		switch (this.type)
		{
		case Type.NormalAttack:
			power = 1.0f;
			break;

		case Type.Critical:
			// Both multipliers are read from the singleton on every call rather than stored, so
			// they follow its current values.
			power = GoeDynamicStatusManager.Instance.battleCriticalDamageRitu;
			break;

		case Type.OverCritical:
			power = GoeDynamicStatusManager.Instance.battleOverCriticalDamageRitu;
			break;
		}

		return power;
	}
}
