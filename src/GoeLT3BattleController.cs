/*
 * Base for several player controllers, adding a cached body data lookup and two coroutines that
 * wait on hit stop.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("CalveFen/Battle/Player/LT3BattleController")]
public class GoeLT3BattleController : BriterenPlayerBattleController2 {
    private BriterenMagicaPlayerBodyData playrBodyData = null;
    private bool playerBodyDataFlag = false;

    /// <summary>
    /// The flag is set before the lookup, so a null result is cached too and never looked up again.
    /// </summary>
    protected BriterenMagicaPlayerBodyData getPlayerBodyData() {
        if (!playerBodyDataFlag) {
            playerBodyDataFlag = true;
            playrBodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
        }
        return playrBodyData;
    }

    protected IEnumerator waitHitStop() {
        while (mySkillManager.IsHitStop()) {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Counts down only on frames without hit stop; for example, 0.5 s with 0.2 s of hit stop takes
    /// about 0.7 s.
    /// </summary>
    protected IEnumerator waitTime(float time) {
        while (time > 0) {
            yield return new WaitForEndOfFrame();
            if (!mySkillManager.IsHitStop()) {
                time -= UnityEngine.Time.deltaTime;
            }
        }
    }
}
