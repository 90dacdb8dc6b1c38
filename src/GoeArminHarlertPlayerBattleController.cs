/*
 * Adds no members of its own; all behaviour comes from BriterenSingekiPlayerBattleController2.
 */
using UnityEngine;

public class GoeArminHarlertPlayerBattleController : BriterenSingekiPlayerBattleController2
{
}
