using UnityEngine;

/// <summary>
/// The news ticker of the world map: when the player has the ticker on (option), the ticker
/// (GetTicker's lines) is started again on the map's UI, else it is hidden.
/// </summary>
public class GoeTickerController : MonoBehaviour
{
	public GoeStageSelectUI UIScr;

	/// <summary>
	/// 流れるお知らせの処理
	/// </summary>
	public void SetupTicker()
	{
		if (UIScr == null) return;

		if (GoeOptionSettings.Instance.GetOptionRSS())
		{
			UIScr.InitRSS();
			UIScr.UpdateRSSState(true);
			UIScr.StartRSS();
		}
		else
		{
			UIScr.UpdateRSSState(false);
		}
	}
}
