using UnityEngine;

/// <summary>
/// Takes all of its behaviour from BriterenHagarenBattleController.
/// </summary>
public class BriterenEdwardBattleController : BriterenHagarenBattleController
{
}
