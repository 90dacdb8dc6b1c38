/*
 * Shows or hides the base and boss sprites together.
 */
using UnityEngine;

public class GoeMVPBossInfo : MonoBehaviour
{
    public UISprite Base;
    public UISprite Boss;
    
    public void SetEnable(bool _enabled)
    {
        Base.enabled = _enabled;
        Boss.enabled = _enabled;
    }
    
    public void SetBoss(int _boss)
    {
    }
}
