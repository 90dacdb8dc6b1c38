/// <summary>
/// One casino prize: the item, its medal price, the stock left (-1 = no limit) and the exchange
/// period. Filled from the server's "pil" list by GoeCasinoInfo; a value type, so a changed copy is
/// written back into the list.
/// </summary>
public struct PrizeInfo
{
	public int		eID;				// 交換ID
	public int		ItemID;				// アイテムID
	public int		MedalCost;			// 必要メダル
	public int		RemainingNumber;	// 残り個数(-1は無制限)
	public string	StartTime;			// 交換期間開始
	public string	EndTime;			// 交換期間終了
	public int		SortID;				// 並び順
}
