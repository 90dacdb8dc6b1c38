/*
 * One invite row: its button forwards the stored ID and Name to the owning list, and
 * UpdateCollider toggles every non-null collider in bCollider.
 */
using UnityEngine;

public class BriterenInviteMenu : MonoBehaviour
{
	public UILabel AccountName;

	public UILabel InviteButtonLabel;

	public UISprite InviteButtonBG;

	public UIDragObject DragContents;

	public UIDragObject DragContents2;

	public BoxCollider[] bCollider;

	public BriterenInviteList InviteList;

	public string ID;

	public string Name;

	public void TapInviteButton()
	{
		this.InviteList.TapInviteButton(this.ID, this.Name);
	}

	public void UpdateCollider(bool _state)
	{
		for (int i = 0; i < this.bCollider.Length; i++)
		{
			if (this.bCollider[i] != null)
			{
				this.bCollider[i].enabled = _state;
			}
		}
	}
}
