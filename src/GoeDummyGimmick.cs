/*
 * Concrete, sealed GoeGimmickBattleController2 subclass that adds no behaviour of its own.
 */
using UnityEngine;

public sealed class GoeDummyGimmick : GoeGimmickBattleController2
{
}
