/*
 * Relays a press of this slot button to the owning GoeSlotScene along with this button's slotId,
 * and lets that scene toggle the tutorial marker object and the campaign icon. Each call does
 * nothing when its reference is unassigned.
 */
using UnityEngine;

public class GoeSlotButton : MonoBehaviour {
    public int slotId;

    public UISlicedSprite buttonBG;
    public UISprite campaignIcon;
    public GameObject tutorialObject;
    public Collider buttonCollider;
    public UILabel buttonLabel;
    public UILabel ticketLabel;
    public UISprite ticketSPrite;


    public GoeSlotScene parentSlotScene;

    public UILabel timeLabe;

    public void PushSlotButton()
    {
        if(parentSlotScene)
        {
            parentSlotScene.PushSlotButton(slotId);
        }
    }

    public void SetTutorialCross(bool sw)
    {
        if (tutorialObject)
        {
            tutorialObject.SetActiveRecursively(sw);
        }
    }

    public void SetCampaignIcon(bool sw)
    {
        if(campaignIcon)
        {
            campaignIcon.enabled = sw;
        }
    }
}
