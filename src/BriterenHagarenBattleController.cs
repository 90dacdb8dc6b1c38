using UnityEngine;

/// <summary>
/// Takes all of its behaviour from BriterenPlayerBattleController2.
/// </summary>
public class BriterenHagarenBattleController : BriterenPlayerBattleController2
{
}
