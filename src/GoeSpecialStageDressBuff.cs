using UnityEngine;

/// <summary>
/// 特殊ステージ用着せ替えのスキル
/// </summary>
public class GoeSpecialStageDressBuff
{
	/// <summary>
	/// 効果のタイプ
	/// </summary>
	public enum Types
	{
		None = 0,
		/// <summary>
		/// 即死効果防止
		/// </summary>
		InstantDeathDefense,
		/// <summary>
		/// 反射無効化
		/// </summary>
		InvalidReflectDamage,
		/// <summary>
		/// 追加ウェーブを許可する
		/// </summary>
		AllowExtraWave,
	}

	/// <summary>
	/// スキルの効果タイプ
	/// </summary>
	public Types Type { get; private set; }

	/// <summary>
	/// 効果の値
	/// </summary>
	public int Value { get; private set; }

	/// <summary>
	/// アイテムID
	/// {"d_id"}
	/// </summary>
	public int ItemID { get; private set; }

	/// <summary>
	/// 効果表示
	/// {"txt_id"}
	/// </summary>
	public int GuiTextId { get; private set; }

	/// <summary>
	/// 表示文字
	/// </summary>
	public string GuiText { get; private set; }

	/// <summary>
	/// 重複できる種類のスキルか
	/// </summary>
	public bool IsOverlap { get; private set; }

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public GoeSpecialStageDressBuff(Types type, int value, int itemID, int txtID)
	{
		// Value is set before GuiText because the display text substitutes it for "%d".
		this.Type = type;
		this.Value = value;
		this.ItemID = itemID;
		this.GuiTextId = txtID;
		this.GuiText = this.GetGuiText(txtID, this.Value);
		this.IsOverlap = this.CheckOverlapType(this.Type);
	}

	/// <summary>
	/// 重複フラグ
	/// </summary>
	private bool CheckOverlapType(Types type)
	{
		// Every known effect type is non-stacking; only None or an unlisted value reports as
		// overlappable.
		switch (type)
		{
		case Types.InstantDeathDefense:
		case Types.InvalidReflectDamage:
		case Types.AllowExtraWave:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// textIDからテキストを取得する
	/// </summary>
	private string GetGuiText(int textId, int value)
	{
		string result = string.Empty;

		// The fetched text must not be null, since IndexOf is called on it directly.
		result = GoeDataTableManager.Instance.GetText(textId);
		if (result.IndexOf("%d") >= 0)
		{
			// Every "%d" in the text is replaced, not only the first.
			result = result.Replace("%d", value.ToString());
		}
		return result;
	}
}
