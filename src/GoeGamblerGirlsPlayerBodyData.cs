/*
 * Holds inspector-tunable slot settings on the avatar body, which the battle controller reads for
 * the run limit, miracle multipliers, per-type drop caps and per-level drop counts. The rate and
 * cap arrays are indexed by the slot type's value minus 501, so their eight entries line up with
 * result codes 501 to 508. The drop count tables are indexed by skill level minus one. A lookup
 * returns 0 when the index falls outside its array.
 */
using UnityEngine;
using NorvaLix;

public class GoeGamblerGirlsPlayerBodyData : MonoBehaviour
{
	/// <summary>
	/// スロットの抽選はアバターが亡くなっても回していいようなので
	/// 消えてしまうアバタースクリプトに置くのは違うと判断して追加
	/// </summary>

	[SerializeField, Header("GoeGamblerGirlsPlayerBodyData")]
	private int m_MaxCountSlotRun = 200;					// スロットを回せる最大回数
	/// <summary>
	/// The controller turns a 0 entry into a multiplier of 1.
	/// </summary>
	[SerializeField]
	private int[] m_PrincessMiracleBonusRates = new int[] { 2, 0, 0, 2, 2, 0, 2, 0 };	// プリンセスミラクルボーナス倍率
	/// <summary>
	/// The controller reads -1 entries as no cap; 99 caps that type's running total.
	/// </summary>
	[SerializeField]
	private int[] m_MaxDropCounts = new int[] { 99, -1, -1, 99, 99, -1, -1, -1 };		// スロット獲得最大数
	[SerializeField]
	private int[] m_PlatinumBoxDropCountsBySkillLevel = new int[] { 1, 2, 3, 4, 5 }; // プラチナボックス加算数
	[SerializeField]
	private int[] m_RedBoxDropCountsBySkillLevel = new int[] { 1, 2, 3, 4, 5 };      // レッドボックス加算数
	[SerializeField]
	private int[] m_WoodBoxDropCountsBySkillLevel = new int[] { 1, 2, 3, 4, 5 };     // 木箱ボックス加算数
	[SerializeField]
	private int[] m_CrownDropCountsBySkillLevel = new int[] { 2, 4, 6, 8, 10 };      // 王冠の加算数

	// スロットルを回せる最大回数を返却する
	public int GetMaxCountSlotRun()
	{
		return m_MaxCountSlotRun;
	}

	// プリンセスミラクル時の倍率を取得する
	public int GetPrincessMiracleBonusRate(GamblerSlotType gamblerSlotType)
	{
		int bonus = 0;

		int enumIndex = -1;
		enumIndex = (int)gamblerSlotType - 501;
		// Types below 501 give a negative index and fall through to 0.
		if (enumIndex >= 0 && m_PrincessMiracleBonusRates.Length > enumIndex)
		{
			bonus = m_PrincessMiracleBonusRates[enumIndex];
		}

		return bonus;
	}

	// スロットごとの加算可能最大数を取得する
	public int GetMaxDropCount(GamblerSlotType gamblerSlotType)
	{
		int maxCount = 0;

		int enumIndex = -1;
		enumIndex = (int)gamblerSlotType - 501;
		if (enumIndex >= 0 && m_MaxDropCounts.Length > enumIndex)
		{
			maxCount = m_MaxDropCounts[enumIndex];
		}

		return maxCount;
	}

	// スロットごとのレベル毎の加算値を取得する
	public int GetDropCount(GamblerSlotType gamblerSlotType, int skillLevel)
	{
		int dropCount = 0;

		// 当たり配列の取得
		int[] dropCountArray = null;
		// Only four slot types have level tables; any other type returns 0.
		switch (gamblerSlotType)
		{
			case GamblerSlotType.G_PLATINUM_BOX:
				dropCountArray = m_PlatinumBoxDropCountsBySkillLevel;
				break;
			case GamblerSlotType.G_RED_BOX:
				dropCountArray = m_RedBoxDropCountsBySkillLevel;
				break;
			case GamblerSlotType.G_WOOD_BOX:
				dropCountArray = m_WoodBoxDropCountsBySkillLevel;
				break;
			case GamblerSlotType.G_GOLDEN_TIME:
				dropCountArray = m_CrownDropCountsBySkillLevel;
				break;
		}
		// 配列のインデクス
		if (dropCountArray != null)
		{
			// Skill level 1 maps to the first entry, so crown at level 3 gives 6; level 0 or a
			// level above the table length gives 0.
			int dropPowerIndex = skillLevel - 1;
			if (dropPowerIndex >= 0 && dropPowerIndex < dropCountArray.Length)
			{
				dropCount = dropCountArray[dropPowerIndex];
			}
		}

		return dropCount;
	}
}
