/*
 * Overrides the force element's speed limit hook: when invalidSpeedLimit is set, it lifts the
 * controller's skill speed limit for invalidSpeedLimitTime.
 */
using UnityEngine;

/// <summary>
/// BriterenSkillExForceElement
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillExForceElement")]
public class BriterenSkillExForceElement : GoeSkillForceElement3
{
    // デフォルトで最高速度以上にさせるかの設定
    public bool invalidSpeedLimit = false;

    /// <summary>
    /// Duration passed to SetInvalidSkillSpeedLimit; it matters only while invalidSpeedLimit is
    /// true.
    /// </summary>
    public float invalidSpeedLimitTime = 0f;

    protected override void setSkillSpeedLimit()
    {
        if (invalidSpeedLimit)
        {
            var controller = this.parentSkillManagerScr.GetBattleController();
            if(controller != null)
            {
                controller.SetInvalidSkillSpeedLimit(invalidSpeedLimitTime);
            }
        }
    }
}
