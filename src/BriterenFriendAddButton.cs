using UnityEngine;

/// <summary>
/// Button in the friend list popup; its tap handler does nothing.
/// </summary>
public class BriterenFriendAddButton : BriterenFriendListPopUpBase 
{
	public UILabel ButtonLabel;
	
	public BriterenFriendList FriendList;
	
	
	public void TapPopUpButton()
	{
		
	}
}
