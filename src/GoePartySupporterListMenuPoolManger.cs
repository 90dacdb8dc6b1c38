using UnityEngine;

/// <summary>
/// Pool of the party screen supporter rows (GoePetMenuButton), reused instead of rebuilt.
/// </summary>
public class GoePartySupporterListMenuPoolManger : GoeMenuPoolManager<GoePartySupporterListMenuPoolManger>
{
	public GameObject PartyListMenuPrefab;

	public GameObject CreatePartyListMenu()
	{
		return CreateMenu(PartyListMenuPrefab);
	}

	public void RecyclePartyListMenu(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
