/*
 * After the base recovery, directly fires the current normal skill again when its index is 0 or 1.
 */
using UnityEngine;

public class GoeMakarovDreyarEnemyBattleController : BriterenFairyTailEnemyBattleController
{
    public override void LateRecovery(string key)
    {
        base.LateRecovery(key);

        int n = GetNormalSkillNowIndex();
        if (n == 0 || n == 1) {
            GoDirectSkill(normalSkillNames[n]);
        }
    }
}
