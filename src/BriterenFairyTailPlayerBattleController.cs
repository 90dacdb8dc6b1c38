/*
 * A player battle controller type that adds no members to BriterenPlayerBattleController2.
 */
using UnityEngine;
using UnityEngine.UI;

public class BriterenFairyTailPlayerBattleController : BriterenPlayerBattleController2
{
}
