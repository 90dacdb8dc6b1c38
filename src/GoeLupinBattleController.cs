/*
 * Computes a bonus coin amount from a skill level and a plus count using three fixed tables.
 */
using UnityEngine;


[AddComponentMenu("CalveFen/Battle/Player/LupinBattleController")]
public class GoeLupinBattleController : GoeLT3BattleController
{
    private static readonly int[] baseExtraCoins = { 300, 300, 3000, 3000, 30000 };
    private static readonly float[] plusFactor = { 0.0f, 0.2f, 0.35f, 0.5f, 0.6f, 0.69f, 0.77f, 0.84f, 0.9f, 0.95f, 1.00f };
    private static readonly int[] skillLevelFactor = { 33, 33, 333, 333, 3333 };
    /// <summary>
    /// The level is clamped to 0..4, and plusCount − 1 to 0..10. The result is base +
    /// ceil(levelFactor × plusFactor); for example, level 2 with plusCount 3 gives 3000 + ceil(333
    /// × 0.35 = 116.55) = 3117.
    /// </summary>
    public static int GetExtraCoin(int skillLevel, int plusCount)
    {
        skillLevel = Mathf.Clamp(skillLevel, 0, 4);
        plusCount = Mathf.Clamp(plusCount - 1, 0, 10);
        var baseExtraCoin = baseExtraCoins[skillLevel];
        var skillLevelFactorValue = skillLevelFactor[skillLevel];
        var plusFactorValue = plusFactor[plusCount];
        var extraCoin = baseExtraCoin + (float)System.Math.Ceiling(skillLevelFactorValue * plusFactorValue);
        return Mathf.RoundToInt(extraCoin);
    }
}
