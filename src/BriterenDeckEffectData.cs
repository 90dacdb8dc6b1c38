using UnityEngine;

/// <summary>
/// デッキ効果情報
/// </summary>
public class BriterenDeckEffectData
{
	/// <summary>
	/// 効果タイプ
	/// </summary>
	public enum EffectTypes
	{
		None					= 0,					// なし
		WeakDamage				= 1,					// 弱点ダメージUP
		PositiveAttributeDamage	= 2,					// 有利属性ダメージUP
		NegativeAttributeDamage	= 3,					// 不利属性ダメージUP
		HP						= 4,					// HP UP
	}

	public BriterenDeckEffectData(int boundaryCount, int jobId, string characterName, int jobPlus, int effectType, int effectRate, int jobPlusAddEffectRate, int effectTextId, int titleTextId, bool isPlayer, bool isFriend)
	{
		BoundaryCount = boundaryCount;
		JobId = jobId;
		// A negative jobPlus is clamped to 0, so it never lowers the rate.
		JobPlus = jobPlus < 0 ? 0 : jobPlus;
		EffectType = (EffectTypes)effectType;
		// The raw values are percentages. For example, effectRate 20 with jobPlusAddEffectRate 5
		// and JobPlus 2 gives 0.2 + 0.1 = 0.3.
		OriginalEffectRate = effectRate * 0.01f;
		// JobPlusAddEffectRate	:	超える度のプラスに対する水増しDBのミリ値を取得したものに０．０１を掛け、プラス値を掛けたもの)
		JobPlusAddEffectRate = jobPlusAddEffectRate * 0.01f * JobPlus;
		// 総計そのもの（オリジナル＋加算値）
		EffectRate = OriginalEffectRate + JobPlusAddEffectRate;
		EffectTextId = effectTextId;
		TitleTextId = titleTextId;
		CharacterName = characterName;

		// Without the table manager, the text fields stay null and IsNpc stays false.
		if (GoeDataTableManager.Instance != null)
		{
			EffectGuiText = GoeDataTableManager.Instance.GetText(EffectTextId);
			TitleGuiText = GoeDataTableManager.Instance.GetText(TitleTextId);
			// The name is looked up only when none was passed in.
			if (string.IsNullOrEmpty(CharacterName))
			{
				CharacterName = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", jobId, "text"));
			}

			// ＮＰＣにのみ攻略アシストの効果を付与するかどうかの判断
			var table = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
			if (table != null)
			{
				// Characters flagged npc_only are always shown as NPC; otherwise only units that
				// are neither the player nor a friend count as NPC.
				if (table.GetIntFromId(jobId, "npc_only") == 1)
				{
					IsNpc = true;
				}
				else
				{
					IsNpc = isPlayer || isFriend ? false : true;
				}
			}
			else
			{
				IsNpc = isPlayer || isFriend ? false : true;
			}
		}
	}

	//
	// プロパティ
	//
	/// <summary>
	/// ジョブＩＤ
	/// </summary>
	public int JobId { get; private set; }
	/// <summary>
	/// 汎用項目　ユーザー所持ジョブ系統によって何を表すかが変化する
	/// .ＮＰＣ：好感度(最大値は10)
	/// .それ以外：超えた回数(最大値は4)
	/// </summary>
	public int JobPlus { get; private set; }
	/// <summary>
	/// 効果種類
	/// </summary>
	public EffectTypes EffectType { get; private set; }
	/// <summary>
	/// 効果率
	/// （JobPlusの加算を含む）
	/// </summary>
	public float EffectRate { get; private set; }
	/// <summary>
	/// BattleMasterから読み込んだオリジナル値
	/// </summary>
	public float OriginalEffectRate { get; private set; }
	/// <summary>
	/// JobPlusAddEffectRate	:	超える度のプラスに対する水増しDBのミリ値を取得したものに０．０１を掛け、プラス値を掛けたもの)
	/// </summary>
	public float JobPlusAddEffectRate { get; private set; }
	/// <summary>
	/// 効果文言ID
	/// </summary>
	public int EffectTextId { get; private set; }
	/// <summary>
	/// 効果文言
	/// </summary>
	public string EffectGuiText { get; private set; }
	/// <summary>
	/// 効果タイトルID
	/// </summary>
	public int TitleTextId { get; private set; }
	/// <summary>
	/// 効果タイトル文言
	/// </summary>
	public string TitleGuiText { get; private set; }
	/// <summary>
	/// キャラ名
	/// </summary>
	public string CharacterName { get; private set; }

	//
	// 以下UI表示用
	//
	public bool IsNpc { get; private set; }

	/// <summary>
	/// 超えている回数
	/// </summary>
	public int BoundaryCount { get; private set; }
}
