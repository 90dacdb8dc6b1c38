/// <summary>
/// Face of the casino main button (GoeCasinoImageChangeMainButton).
/// </summary>
public enum MAIN_BUTTON_INFO_TYPE
{
	MBIT_START,		// スタート
	MBIT_STOP,		// ストップ
	MBIT_BLACK,		// 押せない
}
