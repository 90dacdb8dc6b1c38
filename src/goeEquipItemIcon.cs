/*
 * Each of these icons is one cell in an equipment list. SetEquipIdon draws the shared item icon
 * and shows a check sprite when the id matches the player's current weapon, accessory or princess
 * item. TapIcon highlights the cell and passes its id to the owning GoeEquipChange view, and
 * ResetIcon clears the highlight. The isSelect and isEquip flags hold the highlight and check
 * state, so the IconDrawSet overloads can hide the sprites and later restore exactly what was
 * shown.
 */
using UnityEngine;

public class GoeEquipItemIcon : MonoBehaviour
{
	public void SetEquipIdon(int id, int lv)
	{
		this.ID = id;
		this.LV = lv;
		this.Icon.Init(id, false, false, lv);
		this.Icon.changeComit(false);
		// The same item id is compared against all three equipped slots, so an item equipped in
		// any slot gets the check mark.
		if (id == GoeUserStatusManager.Instance.GetWeaponItemId() || id == GoeUserStatusManager.Instance.GetAcceItemId() || id == GoeUserStatusManager.Instance.GetPrincessItemId())
		{
			this.CheckIcon.enabled = true;
			// isEquip is set or cleared here so a reused icon never keeps a stale flag;
			// CheckIconSet can also change it later.
			this.isEquip = true;
		}
		else
		{
			this.CheckIcon.enabled = false;
			this.isEquip = false;
		}
		// Only the highlight sprite is turned off here, and isSelect keeps its value, so a later
		// IconDrawSet can show the highlight again until ResetIcon runs.
		this.Select.enabled = false;
	}

	public void TapIcon()
	{
		this.Select.enabled = true;
		this.isSelect = true;
		// The icon highlights itself before notifying the change view, and ResetIcon is the only
		// shown way to clear that highlight.
		this.EquipChange.TapItemIcon(this.ID);
	}

	public void ResetIcon()
	{
		this.Select.enabled = false;
		this.isSelect = false;
	}

	public void CheckIconSet(bool _check)
	{
		this.CheckIcon.enabled = _check;
		this.isEquip = _check;
	}

	public void IconDrawSet()
	{
		// The icon and the level label are shown again, and the highlight and check marks come
		// back only if their flags are set; newSprite and the collider are left as they are.
		this.Icon.iconSprite.enabled = true;
		this.Icon.levelLabel.enabled = true;
		if (this.isSelect)
		{
			this.Select.enabled = true;
		}
		if (this.isEquip)
		{
			this.CheckIcon.enabled = true;
		}
	}

	public void IconDrawSet(bool _state)
	{
		// Hiding also turns off newSprite and the BoxCollider, so a hidden cell cannot be tapped;
		// showing re-enables the collider but never newSprite.
		if (!_state)
		{
			this.Icon.iconSprite.enabled = false;
			this.Icon.levelLabel.enabled = false;
			this.Icon.newSprite.enabled = false;
			this.Select.enabled = false;
			this.CheckIcon.enabled = false;
			this.bCollider.enabled = false;
		}
		else
		{
			this.Icon.iconSprite.enabled = true;
			this.Icon.levelLabel.enabled = true;
			if (this.isSelect)
			{
				this.Select.enabled = true;
			}
			if (this.isEquip)
			{
				this.CheckIcon.enabled = true;
			}
			this.bCollider.enabled = true;
		}
	}

	public void SceneTap()
	{
		this.EquipChange.SceneTap();
	}

	public GoeItemIconGUI Icon;

	public UISprite CheckIcon;

	public UISprite Select;

	public TweenScale tScale;

	public GoeEquipChange EquipChange;

	private int ID;

	private int LV;

	private bool isEquip;

	private bool isSelect;

	public BoxCollider bCollider;
}
