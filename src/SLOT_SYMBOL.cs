/// <summary>
/// Casino slot reel symbol. The value is one digit of the server's result string, the id of the
/// "mst_casino_slot_odds" row and the number of the symbol sprite; 2 to 8 are the paying symbols.
/// </summary>
public enum SLOT_SYMBOL
{
	SS_NONE			= 0,	// 未定値
	SS_INTO_SYMBOL	= 1,	// フリーゲーム突入シンボル(メダル)
	SS_HIGH_HEELED	= 9,	// フリーゲーム中のメダルの代わり(ハイヒール)
}
