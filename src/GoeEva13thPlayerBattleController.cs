/*
 * Drives an RS hopper effect alongside a player character. The manager's root position is updated
 * every frame, and each mode change shows or hides the effect. It is shown only on the field while
 * running, except when Win is entered from RouletteWait, ShotWait or Set. Cut-in skill coroutines
 * and hit stops pause it, and continue, retry and destroy notifications hide it.
 */
using UnityEngine;
using System.Collections;

public class GoeEva13thPlayerBattleController : BriterenEvaPlayerBattleController
{
	[SerializeField]
	private GoeEvaRSHopperManager RSHopperManager = new GoeEvaRSHopperManager();
	
	
	
	
	protected override void Update()
	{
		base.Update();
		
		RSHopperManager.UpdateRootPosition();
	}


	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);


		// For example, on the field and running, a change from Set to Win hides the hopper, while
		// a change from Shot to Win shows it.
		bool isSetUVAnim = true;
		if(IsField()){
			if(IsRunning()){
				if(nowMode == NorvaLix.CharaMode.Win){
					if(oldmode == NorvaLix.CharaMode.RouletteWait ||
					   oldmode == NorvaLix.CharaMode.ShotWait ||
					   oldmode == NorvaLix.CharaMode.Set ||
					   oldmode == NorvaLix.CharaMode.ShotWait

					   ){
						isSetUVAnim = false;
					}
				}
			}else{
				isSetUVAnim = false;
			}
		}else{
			isSetUVAnim = false;
		}

		if(isSetUVAnim){
			SetRSHopper();
		}else{
			HideRSHopper();
		}
	}

	public void TestSetRSHopper(){
		SetRSHopper();
	}


	private void SetRSHopper(){
		// An active hopper needs nothing more; a manager still in state None is initialized before
		// it is enabled.
		if(RSHopperManager.MyState == GoeEvaRSHopperManager.State.Active){
			return;
		}

		if(RSHopperManager.MyState == GoeEvaRSHopperManager.State.None){
			RSHopperManager.Init(this);
		}
		RSHopperManager.SetEnable(true);


	}

	private void HideRSHopper(){

		// Init also runs before hiding, so the manager always leaves state None.
		if(RSHopperManager.MyState == GoeEvaRSHopperManager.State.None){
			RSHopperManager.Init(this);
		}
		RSHopperManager.SetEnable(false);

	}


	protected override IEnumerator CutInAndGoTapSkill(int index){
		
		RSHopperManager.Pause();
		// Pauses before the base cut-in coroutine and resumes only after it has finished.
		yield return StartCoroutine(base.CutInAndGoTapSkill(index));
		RSHopperManager.Resume();
		
	}
	protected override IEnumerator CutInAndGoNormalSkill(int index){
		
		RSHopperManager.Pause();
		yield return StartCoroutine(base.CutInAndGoNormalSkill(index));
		RSHopperManager.Resume();
	}

	public override void NotifyStartHitStop()
	{
		base.NotifyStartHitStop();

		RSHopperManager.Pause();
	}
	
	public override void NotifyEndHitStop()
	{
		base.NotifyEndHitStop();

		RSHopperManager.Resume();
	}



	public override void NotifyBattleContinue(bool powerUpFlag){
		base.NotifyBattleContinue(powerUpFlag);

		HideRSHopper();
	}
	
	public override void NotifyBattleRetry(){
		base.NotifyBattleRetry();

		HideRSHopper();
	}
	
	public override void NotifyBattleDestroy(){
		base.NotifyBattleDestroy();
		

		HideRSHopper();
	}


}
