/*
 * Holds one princess equipment item's id and its main and sub effect, each stored as an effect
 * type plus an integer value. It also provides static lookups that turn an effect type into an
 * icon sprite name and a sub effect into display text. The constructor casts raw integers to the
 * enums without a range check. An integer with no named member becomes an unnamed enum value, and
 * every lookup switch falls through to an empty string for it. The lookups take only the enum, and
 * the value where one is needed, so callers can use them without an instance.
 */
using UnityEngine;

public class GoePrincessEquipItem
{
	// プリンセスの装備アイテムのメインスキルタイプ
	public enum MainEffectType
	{
		None,				// なし
		HpUp,				// HP増加
		CoinUp,				// コイン獲得量増加
		AttackUp,			// 全属性攻撃力増加
		GoldBoxUp,			// 宝箱の良い方が出る確率増加
		CriticalUp,			// クリティカル発生増加
		BlockUp,			// クリティカル被弾時の無効化
		JewelleryBoxUp,		// 耳飾り入手確率増加
		Unknown08,			// メイン効果Unknown08
		Unknown09,			// メイン効果Unknown09
		ReflectDamageReduction,	// ボス戦敵反射日割合の減少量
		IntrusionChanceUp,	// 遭遇戦の確率の増加量
		WoodenBoxUp,		// 宝箱入手確率増加量（木箱）
		RedBoxUp,			// 宝箱入手確率増加量(赤箱）
		MaterialBagUp,		// 宝箱入手確率増加量（素材袋）
		PlatinumBoxUp,		// 宝箱入手確率増加量（プラチナ箱）
	};
	
	// プリンセスの装備アイテムのサブスキルタイプ
	public enum SubEffectType
	{
		None,								// なし
		WeaponExperienceUp,					// 武器レベル効果倍率
		AccessoryExperienceUp,				// アクセサリーレベル効果倍率
		DressExperienceUp,					// 服レベル効果倍率
		GoodsExperienceUp,					// 小物レベル効果倍率
		GoldBoxUp,							// 宝箱入手確率増加量（金箱）
		CoinUp,								// コイン獲得量増加量
		Unknown07,							// サブ効果Unknown07
		Unknown08,							// サブ効果Unknown08
		Unknown09,							// サブ効果Unknown09
		ReflectDamageReduction,				// ボス戦敵反射日割合の減少量
		IntrusionChanceUp,					// 遭遇戦の確率の増加量
		WoodenBoxUp,						// 宝箱入手確率増加量（木箱）
		RedBoxUp,							// 宝箱入手確率増加量(赤箱）
		MaterialBagUp,						// 宝箱入手確率増加量（素材袋）
		PlatinumBoxUp,						// 宝箱入手確率増加量（プラチナ箱）
	};

	/// <summary>
	/// Casts follow declaration order starting at zero, so mainType 2 becomes CoinUp and subType 1
	/// becomes WeaponExperienceUp.
	/// </summary>
	public GoePrincessEquipItem(int itemId, int mainType, int mainValue, int subType, int subValue)
	{
		ItemId = itemId;
		MainType = (MainEffectType)mainType;
		MainValue = mainValue;
		SubType = (SubEffectType)subType;
		SubValue = subValue;
	}

	/// <summary>
	/// Writes the id and each type/value pair to the Unity console as three separate log lines.
	/// </summary>
	private void print() 
	{
		Debug.Log("item id->" + ItemId);
		Debug.Log("main type->" + MainType + " main value->" + MainValue);	
		Debug.Log("sub type->" + SubType + " sub value->" + SubValue);	
	}
	
	public int ItemId { get; set; }

	public MainEffectType MainType { get; set; }
	public int MainValue { get; set; }
	public SubEffectType SubType { get; set; }
	public int SubValue { get; set; }

	// メイン効果のアイコン画像名情報を得る
	public static string getIconSpriteNameMainEffectType(MainEffectType type)
	{
		// None, Unknown08 and Unknown09 match no case and fall through to the empty string.
		// JewelleryBoxUp and RedBoxUp map to the same sprite name.
		switch (type) 
		{
			case MainEffectType.HpUp:               return "ic_heartup_para";
			case MainEffectType.CoinUp:             return "ic_coin_para";
			case MainEffectType.AttackUp:           return "ic_atkall_para";
			case MainEffectType.GoldBoxUp:          return "ic_treasurebox_para"; // 宝箱
			case MainEffectType.CriticalUp:         return "ic_critical_para";
			case MainEffectType.BlockUp:            return "ic_kaihi_para";
			case MainEffectType.JewelleryBoxUp:     return "ic_treasurebox02";
			case MainEffectType.IntrusionChanceUp:  return "ic_exboss_up_para";
			case MainEffectType.WoodenBoxUp:        return "ic_treasurebox01";
			case MainEffectType.RedBoxUp:           return "ic_treasurebox02";
			case MainEffectType.MaterialBagUp:      return "ic_treasurebox_big06_32";
			case MainEffectType.PlatinumBoxUp:      return "ic_treasurebox_big07_32";
			case MainEffectType.ReflectDamageReduction: return "ic_hansha_down";
		}
		return string.Empty;
	}
	// サブ効果のアイコン画像名情報を得る
	public static string getIconSpriteNameSubEffectType(SubEffectType type)
	{
		// None and Unknown07 to Unknown09 fall through to the empty string. Several effects reuse
		// the main-effect sprite names, while CoinUp, GoldBoxUp, MaterialBagUp and PlatinumBoxUp
		// use their own "_sub" variants.
		switch (type) {
			case SubEffectType.WeaponExperienceUp:		return "ic_weapon_up_para";
			case SubEffectType.AccessoryExperienceUp:	return "ic_accse_up_para";
			case SubEffectType.DressExperienceUp:		return "ic_dress_up_para";
			case SubEffectType.GoodsExperienceUp:		return "ic_p_accse_u_para";
			case SubEffectType.IntrusionChanceUp:		return "ic_exboss_up_para";
			case SubEffectType.CoinUp:					return "ic_coin_para_sub";
			case SubEffectType.GoldBoxUp:				return "ic_treasurebox_para_sub";
			case SubEffectType.WoodenBoxUp:				return "ic_treasurebox01";
			case SubEffectType.RedBoxUp:				return "ic_treasurebox02";
			case SubEffectType.MaterialBagUp:			return "ic_treasurebox_big06_sub";
			case SubEffectType.PlatinumBoxUp:			return "ic_treasurebox_big07_sub";
			case SubEffectType.ReflectDamageReduction:	return "ic_hansha_down";
		}
		return string.Empty;
	}
	
	// サブ効果の効果内容の表示文字列を得る
	public static string getTextValueSubEffectType(SubEffectType type, int value)
	{
		// Types with no case, such as None and the Unknown entries, return the empty string.
		switch (type) {
			case SubEffectType.WeaponExperienceUp:
			case SubEffectType.AccessoryExperienceUp:
			case SubEffectType.DressExperienceUp:
			case SubEffectType.GoodsExperienceUp:
	            // The value is stored in hundredths, so 150 becomes 1.5 and renders as "×1.5"
	            // followed by table text 4000209. The float is formatted with the current culture.
	            return string.Format("{0}{1}{2}", "×", (float)value / 100, GoeDataTableManager.Instance.GetText(4000209) );
			case SubEffectType.IntrusionChanceUp:
	            // The raw integer is shown unscaled after "+" and is followed by table text
	            // 4000210.
	            return string.Format("{0}{1}{2}", "+", value, GoeDataTableManager.Instance.GetText(4000210) );
			case SubEffectType.GoldBoxUp:
			case SubEffectType.CoinUp:
			case SubEffectType.ReflectDamageReduction:
			case SubEffectType.WoodenBoxUp:
			case SubEffectType.RedBoxUp:
			case SubEffectType.MaterialBagUp:
			case SubEffectType.PlatinumBoxUp:
	            // These effects show only "+" and the raw integer, with no suffix text.
	            return string.Format("{0}{1}", "+", value);
		}
		return string.Empty;
	}
};
