/*
 * Behaves exactly as the evolved player battle controller; it adds no members.
 */
using UnityEngine;


public class GoeJudgmentPlayerBattleController : GoeEvolvedPlayerBattleController {

}
