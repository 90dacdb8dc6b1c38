/*
 * Takes the checkbox's ChangeTitleName message and stores the tapped quest ID as the picker's
 * pending title.
 */
using UnityEngine;


public class GoeProfileHornorListObject : MonoBehaviour
{
	public GoeProfileHornor profileHornor;
	
	public GoeProfileHornorCheckBox checkBox;
	
	public UILabel textNameLabel;


	public void ChangeTitleName(int questId)
	{
		this.profileHornor.ChangeTitleNameId = questId;
	}
}
