/*
 * Turns a pop-up panel on or off as a unit: each UIPanel and BoxCollider in its arrays, and the
 * character icon when one is set.
 */
using UnityEngine;

public class GoeFriendListPopUpBase : MonoBehaviour
{
    public UIPanel[]	Panel;
    public GameObject	CharaIcon;
    public BoxCollider[]	bCollider;

    public void SetEnabled(bool _enabled)
    {
        for (int i = 0; i < Panel.Length; i++)
        {
            Panel[i].enabled = _enabled;
        }

        if (CharaIcon != null)
        {
            CharaIcon.SetActive(_enabled);
        }

        for (int i = 0; i < bCollider.Length; i++)
        {
            bCollider[i].enabled = _enabled;
        }
    }
}
