/*
 * A skill element that, when run, tells a pet to stop following for keepTime, and tells it to
 * resume when the element is stopped. For a player owner the pet comes from GetMyPet, and for a
 * pet owner the controller itself is the pet. The stopped flag keeps StopFollow to a single
 * effective call per instance, because nothing here clears it.
 */
using UnityEngine;

public class BriterenSkillStopFollowElement : BriterenSkillBaseElement2 
{
	[System.NonSerialized] private bool stopped = false;


	//
	// 要素の実行
	//
	// @return none.
	//
	public override void RunElement()
	{
		// The base run happens first, before onceFlag and recoveryFlag are checked.
		base.RunElement();

		//一回しか処理しないフラグが立っているなら処理しない
		if( onceFlag )
		{
			return ;
		}

		// 回復中は処理しない
		if(recoveryFlag) return ;

		StopFollow();
	}

	void StopFollow()
	{
		if( stopped )
		{
			return;
		}

		NorvaLixController2 bc = GetTopOwnerBattleController();
		if( bc == null )
		{
			return ;
		}
		
		if( bc.myUnitType == NorvaLix.UnitType.Player)
		{
			// The Player branch assumes the top owner is a BriterenPlayerBattleController2 so that
			// its pet can be fetched.
			BriterenPlayerBattleController2 player = bc as BriterenPlayerBattleController2;
			GoePetBattleController pet = player.GetMyPet();
			if( pet == null )
			{
				return;
			}
			pet.StopFollow(keepTime);
		}
		else if( bc.myUnitType == NorvaLix.UnitType.Pet )
		{
			GoePetBattleController pet = bc as GoePetBattleController;
			if( pet == null )
			{
				return;
			}
			pet.StopFollow(keepTime);
		}
		// Reached after a successful StopFollow call, or when the owner is neither Player nor Pet.
		// A missing pet returns earlier, so a later run can try again.
		stopped = true;
	}


	//
	// 要素の停止
	//
	// @return  none.
	//
	public override void StopElement()
	{
		// RestartFollow is called whether or not StopFollow was actually issued, and the stopped
		// flag is left set.
		base.StopElement();
		NorvaLixController2 bc = GetTopOwnerBattleController();
		if( bc == null )
		{
			return ;
		}
		
		if( bc.myUnitType == NorvaLix.UnitType.Player)
		{
			BriterenPlayerBattleController2 player = bc as BriterenPlayerBattleController2;
			GoePetBattleController pet = player.GetMyPet();
			if( pet == null )
			{
				return;
			}
			pet.RestartFollow();
		}
		else if( bc.myUnitType == NorvaLix.UnitType.Pet )
		{
			GoePetBattleController pet = bc as GoePetBattleController;
			if( pet == null )
			{
				return;
			}
			pet.RestartFollow();
		}
	}
}
