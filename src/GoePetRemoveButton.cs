/*
 * Passes a tap on the remove-pet entry to the party scene, but only while the scene is in pet
 * mode.
 */
using UnityEngine;


public class GoePetRemoveButton : MonoBehaviour
{
	public GoePartyScene PartyScene;
	
	public UIDragPanelContents DragPanelContents;
	
	public BoxCollider bCollider;


	public void TapMenu()
	{
		if (this.PartyScene.GetPartyType() != GoePartyScene.PARTY_TYPE.PET)
		{
			return;
		}
		this.PartyScene.TapRemovePetMenu();
	}
}
