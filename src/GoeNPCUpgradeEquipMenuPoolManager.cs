using UnityEngine;

/// <summary>
/// Pool of the member rows (BriterenNPCUpgradeEquipMenu), reused instead of rebuilt. A row is handed out under the given parent.
/// </summary>
public class GoeNPCUpgradeEquipMenuPoolManager : GoeMenuPoolManager<GoeNPCUpgradeEquipMenuPoolManager>
{
	public GameObject NPCUpgradeEquipMenuPrefab;

	public GameObject CreateNPCUpgradeEquipMenu(Transform parent)
	{
		return CreateMenu(NPCUpgradeEquipMenuPrefab, parent);
	}

	public void RecycleNPCUpgradeEquipMenu(GameObject menu)
	{
		RecycleMenu(menu);
	}
}
