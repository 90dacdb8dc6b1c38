using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Adds nothing to BriterenHagarenBattleController.
/// </summary>
public class BriterenAlexBattleController : BriterenHagarenBattleController
{
}
