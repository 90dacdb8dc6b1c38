using UnityEngine;

/// <summary>
/// Pool of the battle pause menu buff rows (NorvaLixBuffInfoMenu), reused instead of rebuilt.
/// </summary>
public class NorvaLixBuffInfoMenuPoolManager : GoeMenuPoolManager<NorvaLixBuffInfoMenuPoolManager>
{
	public GameObject BuffInfoMenuPrefab;

	public GameObject CreateBattleBuffInfoMenu()
	{
		return CreateMenu(BuffInfoMenuPrefab);
	}

	public void RecycleBattleBuffInfoMenu(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
