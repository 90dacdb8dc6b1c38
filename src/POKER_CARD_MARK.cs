/// <summary>
/// Card suit of the casino poker. The order is that of GoeCasinoPokerCard.POKER_CARD_SPRITE_NAME_PREFIX.
/// </summary>
public enum POKER_CARD_MARK
{
	PCM_NONE,		// 未定
	PCM_CLUBS,		// クローバー
	PCM_DIAMONDS,	// ダイヤ
	PCM_HEARTS,		// ハート
	PCM_SPADES,		// スペード
	PCM_JOKER,		// ジョーカー
	PCM_BACK,		// 裏面
}
