/*
 * Player controller that plays killedSkillName when NotifyExecDeathDamage is called, using
 * isKilling to stop overlapping runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[AddComponentMenu("CalveFen/Battle/Player/GoemonBattleController")]
public class GoeGoemonBattleController : GoeLT3BattleController {
    [HideInInspector]
    public string killedSkillName;

    /// <summary>
    /// Set at the start of ExecKilledSkill. If no skill is running right after goSkill, the
    /// coroutine exits with this still true, and later notifications then return at once.
    /// </summary>
    private bool isKilling = false;

    /// <summary>
    /// Adds killedSkillName after the base class's entries without checking for empty.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames) {
        base.getAssetBundleNames(abnames);
        abnames.Add(killedSkillName);
    }

    public void NotifyExecDeathDamage() {
        if (isKilling) {
            return;
        } 
         StartCoroutine(ExecKilledSkill());
    }

    private IEnumerator ExecKilledSkill() {
        if (isKilling) {
            yield break;
        }

        isKilling = true;
        goSkill(killedSkillName, true);
        GoeSkill2 sk = mySkillManager.GetRunningSkill();
        if (sk == null) {
            yield break;
        }

        // Waits until the running skill ends or is replaced by one with a different ID, for at
        // most 5 seconds from this point.
        float limitTime = Time.time + 5f;

        while ( Time.time < limitTime ) {
            yield return new WaitForEndOfFrame();
            GoeSkill2 newSk = mySkillManager.GetRunningSkill();
            if (newSk == null || sk.GetID() != newSk.GetID()) {
                break;
            }
        }

        isKilling = false;
    }
}
