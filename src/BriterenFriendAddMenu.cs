/*
 * Holds the labels and friend-list reference for a friend-add menu; all four tap handlers have
 * empty bodies and change no state.
 */
using UnityEngine;

public class BriterenFriendAddMenu : GoeFriendListPopUpBase 
{
	public UILabel TitleLabel;
	public UILabel BackButtonLabel;
	public UILabel SerchIDButtonLabel;
	public UILabel TwitterButtonLabel;
	public UILabel FacebookButtonLabel;
	
	public GoeFriendList FriendList;
	
	public void TapIDSearchButton()
	{
		
	}
	
	public void TapTwitterButton()
	{
		
	}
	
	public void TapFacebookButton()
	{
		
	}
	
	public void TapBackButton()
	{
		
	}
}
