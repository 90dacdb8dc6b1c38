/*
 * Describes one battle buff: its type, an integer value, display text built from a per-type text
 * id, whether it stacks, and the owning job. The four constructors fill different subsets of the
 * job, NPC flag, name and equipment fields. The text-id constructor forces Type to None and uses
 * the caller's id. The text is fetched from GoeDataTableManager at construction. In it, %d is
 * replaced by Value, or for AntiAir, %n is replaced by the equipped item's name.
 */
using UnityEngine;

/// <summary>
/// 特殊効果発動のバトルバフクラス
/// </summary>
public class BriterenNpcBuff
{
	/// <summary>
	/// バフ種類
	/// </summary>
	public enum Types
	{
		None,									// なし
		// アイテムカテゴリ効果
		CoinUp				= 2,				// ドロップアイテム培養槽
		AntiAir				= 3,				// 迎撃武器
		// ジョブアイテム効果
		NonRecovery			= 99,				// 回復行動無効
		KanzakiWizSTST		= 100,				// 神崎ウィザード杖効果
		UMadokaSA			= 101,				// 鹿目まどかＳＡ効果
		SaverWithExcalibur	= 102,				// セイバー(エクスカリバー)
		ArcherWithCaladbolg	= 103,				// アーチャー(カラドボルク)
		Eva1stWithPositronRifle	= 104,			// 初号機(陽電子ライフル)
		Eva0thWithN2Missile		= 105,			// 零号機(N2爆薬)
		ATFieldNeutralize		= 106,			// Ａ．Ｔフィールド中和
		MahouSyoujo				= 107,			// 魔法少女効果
		DevilHomura				= 108,			// 悪魔ほむら効果
		LancerWithGaeBolg		= 109,			// ランサー(ゲイボルク)
		MasouSayaka				= 110,			// 魔想さやか効果
		MasouKyoko				= 111,			// 魔想杏子効果
		MasouMami				= 112,			// 魔想マミ効果
		FairyTailDragonSlayer	= 113,			// フェアリーテイル
		LucyWithAquariusKey		= 114,			// ルーシィ(アクエリアス)
		ReliefBow				= 115,			// 巫女装備
		SevenSinLizSword		= 116,			// リズ装備
		SevenSinGroundGladius	= 117,			// 大罪装備A
		SevenSinAttackToRedDemon= 118,			// 真の大罪キャラ効果
		AttackOnTitanErwinTrick	= 119,			// エルヴィン特攻
		MagicalMirai2016HatsuneMiku	= 120,		// マジミラ２０１６ 
		Eva2ndWithThunderSpear		= 121,		// 2号機(ロンギヌスの槍)
		SuicideAttackAwakedEva13th	= 122,		// Eva13号機、暴走状態自爆
		MagiAladdinStaff		= 124,			// マギアラジン用最終攻撃杖　
		MagiAmonSword			= 125,			// マギアモン用最終攻撃剣　
		SuicideAttackMagiToYorishiro				= 123,			// 降臨したマギに対する自爆
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type"></param>
	/// <param name="value"></param>
	public BriterenNpcBuff(Types type, int value)
	{
		// Type must be assigned before GuiText, because GetGuiText branches on the Type property.
		Type			= type;
		Value			= value;
		GuiTextId		= GetGuiTextId(Type);
		GuiText			= GetGuiText(GuiTextId, Value);
		IsOverlap		= CheckOverlapType(Type);
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type"></param>
	/// <param name="value"></param>
	public BriterenNpcBuff(Types type, int value, int jobId, bool charaNpcFlag)
	{
		Type = type;
		Value = value;
		GuiTextId = GetGuiTextId(Type);
		GuiText = GetGuiText(GuiTextId, Value);
		IsOverlap = CheckOverlapType(Type);
		//【魔法少女まどか☆マギカ】ステージスキルの効果が更新されないバグ修正
		JobID = jobId;
		this.charaNpcFlag = charaNpcFlag;
	}

	// 迎撃システム対応
	public BriterenNpcBuff(Types type, int value, int jobID, int equipID)
	{
		// EquipID is set before GuiText so that the AntiAir %n lookup sees the weapon id. The
		// other constructors leave EquipID at 0 at that point.
		Type = type;
		Value = value;
		OwnerJobID = jobID;
		EquipID = equipID;
		GuiTextId = GetGuiTextId(Type);
		GuiText = GetGuiText(GuiTextId, Value);
		IsOverlap = CheckOverlapType(Type);
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="guiTextId"></param>
	/// <param name="jobId"></param>
	/// <param name="npcFlag"></param>
	public BriterenNpcBuff(int guiTextId, int jobId, bool charaNpcFlag, string charaName)
	{
		// With Type None, GetGuiText only applies the %d replacement, and Value 0 puts "0" in its
		// place.
		Type			= Types.None;
		Value			= 0;
		GuiTextId		= guiTextId;
		GuiText			= GetGuiText(GuiTextId, Value);
		IsOverlap		= false;
		JobID			= jobId;
		this.charaNpcFlag = charaNpcFlag;
		this.charaName		= charaName;
		// 迎撃システム対応 ジョブIDと同じ値を入れる
		OwnerJobID = jobId;
		// 未使用なので0を入れる
		EquipID = 0;
	}

	//
	// プロパティ
	//
	/// <summary>
	/// 先発効果種類
	/// </summary>
	public Types Type { get; private set; }

	/// <summary>
	/// 先発効果の値
	/// </summary>
	public int Value { get; private set; }

	/// <summary>
	/// 表示名
	/// </summary>
	public string GuiText { get; set; }

	/// <summary>
	/// NPCスキル表示用スキル名ID
	/// </summary>
	public int GuiTextId { get; private set; }

	/// <summary>
	/// 重複効果かどうか
	/// </summary>
	public bool IsOverlap { get; private set; }

	/// <summary>
	/// 発動キャラクタＩＤ
	/// </summary>
	public int JobID { get; set; }

	/// <summary>
	/// NPCかどうか
	/// </summary>
	public bool charaNpcFlag { get; set; }

	/// <summary>
	/// NPCチェック用キャラ名
	/// </summary>
	public string charaName { get; set; }

	//=============================================================
	// 迎撃システム対応
	//=============================================================
	/// <summary>
	/// 効果元の迎撃兵装装備ジョブID
	/// </summary>
	public int OwnerJobID { get; private set; }

	/// <summary>
	/// 効果元の迎撃兵装
	/// </summary>
	public int EquipID { get; private set; }
	//=============================================================



	/// <summary>
	/// 先発効果の重複種類をチェック
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	private bool CheckOverlapType(Types type)
	{
		// Only CoinUp and AntiAir stack; every other type, None included, is exclusive.
		if (type == Types.CoinUp)
		{
			return true;
		}
		if (type == Types.AntiAir)
		{
			return true;
		}
        return false;
    }
	
	//--------------------------------------
	/// <summary>
	/// 表示テキストを取得
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	private string GetGuiText(int textId, int value)
	{
		string result = string.Empty;

		// GoeDataTableManager.Instance is dereferenced directly here, so it must exist before any
		// constructor runs.
		result = GoeDataTableManager.Instance.GetText(textId);
		if(Type == Types.AntiAir)	// 迎撃システムの場合は、装備武器に応じて %n を置き換える
		{
			string wpnName = GetEquipWeaponName();
			// When the text has no %n, or the weapon name is empty, the text is returned
			// unchanged. %d is never substituted for AntiAir.
			if(result.IndexOf("%n") >= 0 && !string.IsNullOrEmpty(wpnName))
			{
				result = result.Replace("%n", wpnName);
			}
			return result;
		}

		if (result.IndexOf("%d") >= 0)
		{
			// Replace substitutes every occurrence: with value 5, a text containing %d twice gets
			// 5 in both places.
			result = result.Replace("%d", value.ToString());
		}

		return result;
	}
	
	/// <summary>
	/// 装備の武器の名前を取得
	/// </summary>
	/// <returns></returns>
	private string GetEquipWeaponName()
	{
		// Uses EquipID as it stands when GuiText is built, so it only names a weapon if a
		// constructor has set it first.
		string name = GoeDataTableManager.Instance.GetItemNameFromID(EquipID);
		return name;
	}
	
	

	/// <summary>
	/// 文言ＩＤを取得する
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	private int GetGuiTextId(Types type)
	{
		// Types with no case, such as None, return 0 as their text id.
		int id = 0;

		switch (type)
		{
			case Types.CoinUp:						id = 6001000;		break;
			case Types.NonRecovery:					id = 6001001;		break;
			case Types.KanzakiWizSTST:				id = 6001002;		break;
			case Types.UMadokaSA:					id = 6001003;		break;
			case Types.SaverWithExcalibur:			id = 6001004;		break;
			case Types.ArcherWithCaladbolg:			id = 6001005;		break;
			case Types.Eva1stWithPositronRifle:		id = 6001006;		break;
			case Types.Eva0thWithN2Missile:			id = 6001007;		break;
			case Types.ATFieldNeutralize:			id = 6001008;		break;
			case Types.MahouSyoujo:					id = 6001009;		break;
			case Types.DevilHomura:					id = 6001010;		break;
			case Types.LancerWithGaeBolg:			id = 6001011;		break;
			case Types.MasouSayaka:					id = 6001012;		break;
			case Types.MasouKyoko:					id = 6001013;		break;
			case Types.MasouMami:					id = 6001014;		break;
			case Types.AntiAir:						id = 6001016;		break;
			case Types.FairyTailDragonSlayer:		id = 6001017;		break;
			case Types.LucyWithAquariusKey:			id = 6001018;		break;
			case Types.ReliefBow:					id = 6001019;		break;
			case Types.SevenSinLizSword:			id = 6001020;		break;
			case Types.SevenSinGroundGladius:		id = 6001021;		break;
			case Types.SevenSinAttackToRedDemon:	id = 6001022;		break;
			// Text ids are not in enum order, so adding a type needs its own case here or it falls
			// back to 0.
			case Types.AttackOnTitanErwinTrick:		id = 6001026;		break;	
			case Types.MagicalMirai2016HatsuneMiku:	id = 6001027;		break;	
			case Types.Eva2ndWithThunderSpear:		id = 6001028;		break;	
			case Types.SuicideAttackAwakedEva13th:	id = 6001029;		break;	
			case Types.MagiAmonSword:				id = 6001030;		break;	
			case Types.MagiAladdinStaff:			id = 6001031;		break;	
			case Types.SuicideAttackMagiToYorishiro:id = 6001032;		break;	
		}

		return id;
	}
}
