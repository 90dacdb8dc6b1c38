/*
 * Holds a label and friend-list reference; its tap handler is empty.
 */
using UnityEngine;

public class BriterenFriendAddButton : GoeFriendListPopUpBase 
{
	public UILabel ButtonLabel;
	
	public GoeFriendList FriendList;
	
	
	public void TapPopUpButton()
	{
		
	}
}
