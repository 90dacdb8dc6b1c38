/*
 * Shared Fate player controller plus one inspector-set gateOfBabyloneSetting object.
 */
using UnityEngine;

/// <summary>
/// GOEプレイヤー用バトルコントローラのFateコラボキャラバージョン
/// [ギルガメッシュ]
/// </summary>
public class GoeFateGilgameshPlayerBattleController : GoeFatePlayerBattleController
{
	[Header( "ゲート・オブ・バビロン設定" )]
	public GoeFateGilgameshSystem gateOfBabyloneSetting; 
}
