/*
 * An enemy battle controller type that adds no members to GoeEnemyBattleController2.
 */
using UnityEngine;

public class BriterenFairyTailEnemyBattleController : GoeEnemyBattleController2
{

}
