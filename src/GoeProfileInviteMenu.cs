/*
 * A list row that keeps the ID and name set by GoeProfileInviteList and passes them back to it
 * when its invite button is tapped.
 */
using UnityEngine;

public class GoeProfileInviteMenu : MonoBehaviour
{
	public UILabel AccountName;
	public UILabel InviteButtonLabel;
	public UISprite InviteButtonBG;
	public UIDragObject DragContents;
	public UIDragObject DragContents2;
	public BoxCollider bCollider;
	public GoeProfileInviteList	InviteList;

	public string ID;
	public string Name;

	public void TapInviteButton()
	{
		InviteList.TapInviteButton( ID, Name );
	}
}
