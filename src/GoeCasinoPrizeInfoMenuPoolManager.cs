using UnityEngine;

/// <summary>
/// Pool of the casino prize rows (GoeCasinoPrizeInfoMenu), reused instead of rebuilt. A row is handed out under the given parent, showing the given prize.
/// </summary>
public class GoeCasinoPrizeInfoMenuPoolManager : GoeMenuPoolManager<GoeCasinoPrizeInfoMenuPoolManager>
{
	public GameObject PrizeInfoMenuPrefab;

	public GameObject CreatePrizeInfoMenu(PrizeInfo info, Transform parent, GoeCasinoPrizeExChange scene)
	{
		GameObject menu = CreateMenu(PrizeInfoMenuPrefab, parent);
		GoeCasinoPrizeInfoMenu script = menu != null ? menu.GetComponent<GoeCasinoPrizeInfoMenu>() : null;
		if (script != null)
		{
			script.SetIcon(info, scene);
		}

		return menu;
	}

	public void RecyclePrizeInfoMenuIcon(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
