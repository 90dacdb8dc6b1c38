/*
 * Fills one pet entry of the party menu from the supporter table and reacts to taps on it.
 * SetStatus must run first, because it stores the pet ID that TapMenu passes to the party scene
 * and GetPetID returns. A tap counts only while the party scene is in pet mode. It marks the entry
 * as selected with a mask and a label text, and EraseCheckMark clears both again.
 */
using System;
using UnityEngine;


public class GoePetMenuButton : MonoBehaviour
{
	public UILabel PetName;
	
	public UILabel SkillName;
	
	public UILabel Atk;
	
	public UILabel HP;
	
	public UILabel Lebel;
	
	public UISprite CheckMark;
	
	public UISprite PetAttributeIcon;
	
	public UILabel NumberLabel;
	
	public UISprite Mask;
	
	public GoePartyScene PartyScene;
	
	public UIDragPanelContents DragPanelContents;
	
	private int PetID;
	
	public BoxCollider bCollider;


	public void SetStatus(int id, int lv)
	{
		this.PetID = id;
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("supporter_data");
		// Attack and HP come from the same helper with the level applied; the third argument is
		// true for attack and false for HP.
		this.Atk.text = GoeGenericFunction.Instance.GetSupporterPlusParam(this.PetID, lv, true, true).ToString();
		this.HP.text = GoeGenericFunction.Instance.GetSupporterPlusParam(this.PetID, lv, false, true).ToString();
		GameObject assetBundleObject = BriterenPatchManager.Instance.GetAssetBundleObject(base.gameObject, "P_SupporterIcon") as GameObject;
		UIAtlas component = assetBundleObject.GetComponent<UIAtlas>();
		this.CheckMark.atlas = component;
		this.CheckMark.spriteName = "pet_icon_" + id.ToString();
		// The supporter_data row depends on both pet and level, so the name, skill and attribute
		// below are read from this row and not from the pet ID.
		int supporterDataID = GoeDataTableManager.Instance.GetSupporterDataID(this.PetID, lv);
		this.PetName.text = GoeDataTableManager.Instance.GetText(tableData.GetIntFromId(supporterDataID, "name_text_id"));
		this.Lebel.text = lv.ToString();
		this.SkillName.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(this.PetID, lv);
		int skill = tableData.GetIntFromId(supporterDataID, "skill");
		if (skill == 3 || skill == 101)
		{
			this.SkillName.transform.localScale = new Vector3(20f, 20f, 1f);
		}
		else
		{
			this.SkillName.transform.localScale = new Vector3(22f, 22f, 1f);
		}
		// The icon starts hidden. It is shown only when rank 6 is open and the table has both this
		// row and an Attribute column, whose value indexes zIcon.
		this.PetAttributeIcon.enabled = false;
		if (GoeGenericFunction.Instance.CheckOpenRank6() && tableData.ContainsId(supporterDataID) && tableData.ContainsKey("Attribute"))
		{
			this.PetAttributeIcon.spriteName = GoeDynamicStatusManager.Instance.zIcon[tableData.GetIntFromId(supporterDataID, "Attribute")];
			this.PetAttributeIcon.enabled = true;
		}
	}


	public void TapMenu()
	{
		if (this.PartyScene.GetPartyType() != GoePartyScene.PARTY_TYPE.PET)
		{
			return;
		}
		this.SelectMenu();
		this.PartyScene.TapPetMenu(this.PetID);
	}


	public void SelectMenu()
	{
		// Shows a fixed table text in the number label as the selected marker; EraseCheckMark
		// empties it.
		string text = GoeDataTableManager.Instance.GetText(4000088);
		this.NumberLabel.text = text;
		this.Mask.enabled = true;
	}


	public void EraseCheckMark()
	{
		this.NumberLabel.text = string.Empty;
		this.Mask.enabled = false;
	}


	public int GetPetID()
	{
		return this.PetID;
	}
}
