/*
 * Makes every living player unit play a configured skill directly when the element runs,
 * optionally leaving out the unit whose ID matches the top owner. SurprisePrincess is called
 * afterwards but has an empty body.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillSurpriseUnitElement2")]
public class BriterenSkillSurpriseUnitElement2 : BriterenSkillBaseElement2
{
    public string surpriseSkillName = string.Empty;

    /// <summary>自身を巻き込む</summary>
    public bool surpriseOwner = false;

    public override void GetAssetBundles(ArrayList abnames)
    {
        // Adds the name even when it is empty.
        abnames.Add(surpriseSkillName);
    }

    public override void RunElement()
    {
        if (onceFlag)
        {
            return;
        }
        if (recoveryFlag)
        {
            return;
        }

        SurpriseUnits();
        SurprisePrincess();
    }

    /// <summary> ユニットを驚かす </summary>
    private void SurpriseUnits()
    {
        foreach (NorvaLixController2 battleScr in NorvaLixManager.Instance.playerUnits)
        {
            if (battleScr.IsDead())
            {
                continue;
            }
            // When surpriseOwner is false, the unit with the top owner's ID is skipped.
            if (!surpriseOwner && battleScr.GetID() == GetTopOwnerID())
            {
                continue;
            }

            // Both flags are false, the same call the stun element makes for its failure skill.
            battleScr.GoDirectSkill(surpriseSkillName, false, false);
        }
    }

    /// <summary> プリンセスを驚かす </summary>
    private void SurprisePrincess()
    {
    }
}
