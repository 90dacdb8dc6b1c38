using UnityEngine;

/// <summary>
/// Pool of the friend list rows (GoeFriendMenu), reused instead of rebuilt.
/// </summary>
public class GoeFriendMenuPoolManager : GoeMenuPoolManager<GoeFriendMenuPoolManager>
{
	public GameObject FriendMenuPrefab;

	public GameObject CreateFriendMenu()
	{
		return CreateMenu(FriendMenuPrefab);
	}

	public void RecycleFriendMenuIcon(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
