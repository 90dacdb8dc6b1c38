/*
 * Shows and hides a fixed set of screen panels held in AllObject. Each OBJECT_INDEX value, cast to
 * int, is used as the array position, and panels can be switched one at a time or all together.
 */
using UnityEngine;

public class GoeItemEquipUpGradeActhiveController : MonoBehaviour {

    public GameObject[] AllObject;


    public enum OBJECT_INDEX
    {
        NONE = -1,
        STATUS,
        EQUIP_CHANGE,
        ITEM_UPGRADE,
        SKILL_UPGRADE,
        STATUS_POPUP,
        PET_CHANGE,
        PET_UPGRADE,
        IMTE_CONFIRMATION,
        UPGRADE_CONFIRMATION,
        DRAM_REEL,
        EQUIP_CHECK,
        MATERIAL_SELECT,
        PET_CONFIRMATION,
        PET_PREVIEW,
        MESSAGE,
        PET_EVOLUTION,
        ITEM_CONFIRMATION_CHECK,
    }

    public void SetActive(OBJECT_INDEX _index)
    {
        int index = (int)_index;
        // This guard only skips indexes past the end of the array. For example, MESSAGE is 14, so
        // this call does nothing unless AllObject holds at least 15 objects.
        if (index >= AllObject.Length)
        {
            return;
        }
        AllObject[index].SetActive(true);
    }

    public void SetNotActive(OBJECT_INDEX _index)
    {
        int index = (int)_index;
        if (index >= AllObject.Length)
        {
            return;
        }
        AllObject[index].SetActive(false);
    }

    public void AllActhive()
    {
        for (int i = 0; i < AllObject.Length; i++)
        {
            AllObject[i].SetActive(true);
        }
    }

    public void AllNotActhive()
    {
        for (int i = 0; i < AllObject.Length; i++)
        {
            AllObject[i].SetActive(false);
        }
    }
}
