/*
 * A player unit controller that adds nothing to its base class.
 */
using UnityEngine;

public class BriterenEva5thPlayerBattleController : BriterenEvaPlayerBattleController {
	
}
