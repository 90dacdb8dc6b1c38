/*
 * Serializable distance band naming a skill asset and attack multiplier.
 */
using System;

[Serializable]
public class BriterenSkillAreaTargetRange {
    public float range;

    public string generateSkillAssetName;

    public float atkPowerRate = 1f;
}
