/*
 * Player controller with a private camera helper that, only while a battle manager exists and is
 * in Game mode, locks its auto camera onto this character with the value 100.
 */
using UnityEngine;

//! プレイヤーの戦闘コントローラ.
public class GoePerformerPlayerBattleController2 : BriterenPlayerBattleController2
{
	//-----------------------------------
	// カメラ関連.
	//-----------------------------------
	// カメラ情報を調整する.
	private void adjustCamera()
	{
		// バトルマネージャが無効な場合は、何も行わないで戻る.
		NorvaLixManager battleManager = NorvaLixManager.Instance;
		if( battleManager == null ){ return; }

		// バトルモードが戦闘でなければ、処理を行わずに戻る.
		if( battleManager.battleMode != NorvaLixManager.BattleMode.Game ){ return; }

		// カメラに自身をロックオンさせる.
		battleManager.GetCameraScr().SetAutoCameraToObjectLock( myGameObject, 100 );
	}

}
