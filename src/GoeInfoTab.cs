/*
 * Controls how one info tab looks: its selected or unselected sprite and size, whether it can be
 * tapped, its unread-count badge, and a fully hidden state.
 */
using UnityEngine;

public class GoeInfoTab : MonoBehaviour
{
	public UILabel NewLabel;
	public UISprite NewIcon;
	public UISprite SubjectIcon;
	public UISprite BG;
	public UIImageButton imageButton;
	public BoxCollider bCollider;

	public void SetSelect(bool _select)
	{
		this.BG.enabled = true;
		if (_select)
		{
			this.BG.spriteName = "bt_if_tab_b";
			this.imageButton.normalSprite = "bt_if_tab_b";
			// The selected tab's collider is turned off so it cannot be tapped again. Selected
			// tabs are 95x95 and unselected ones 90x76.
			this.bCollider.enabled = false;
			this.BG.transform.localScale = new Vector3(95f, 95f, 1f);
		}
		else
		{
			this.BG.spriteName = "bt_if_tab_a";
			this.imageButton.normalSprite = "bt_if_tab_a";
			this.bCollider.enabled = true;
			this.BG.transform.localScale = new Vector3(90f, 76f, 1f);
		}
	}

	public void SetNewInfo(int num)
	{
		// A count of zero hides the badge and clears the label.
		if (num == 0)
		{
			this.NewLabel.text = string.Empty;
			this.NewIcon.enabled = false;
		}
		else
		{
			this.NewLabel.text = num.ToString();
			this.NewIcon.enabled = true;
		}
	}

	public void EeaseTab()
	{
		// Hides the background and badge and turns the collider off; SetSelect turns the
		// background back on.
		this.BG.enabled = false;
		this.bCollider.enabled = false;
		this.NewLabel.text = string.Empty;
		this.NewIcon.enabled = false;
	}
}
