/*
 * Adds a SuperRobotReviveSystem to the rank-up enemy behaviour. Asset bundle names, start-up, the
 * per-frame update, revive, resume and late recovery are each forwarded to it after the base class
 * runs, and its revive controller is exposed as this enemy's.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeMechanicEVEnemyBattleController : GoeRankUpEnemyBattleController
{
	[SerializeField]
	private	SuperRobotReviveSystem	spRobotReviveSys	= new SuperRobotReviveSystem();

	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		abnames.AddRange(spRobotReviveSys.GetAssetBundleNames());
	}

	protected override void Start()
	{
		base.Start();
		
		// Init runs after base.Start and sets the revival count from this enemy's skill level.
		spRobotReviveSys.Init(this);
	}

	protected override void Update()
	{
		base.Update();
		
		spRobotReviveSys.Update();
	}

	public override void NotifyRevive()
	{
		base.NotifyRevive();

		spRobotReviveSys.NotifyRevive();
	}

	public override void Resume(string key)
	{
		base.Resume( key );

		spRobotReviveSys.Resume(key);
	}

	public override void LateRecovery(string key)
	{
		base.LateRecovery( key );

		// Late recovery restores the saved revival count into the revive controller.
		spRobotReviveSys.Recovery(key);
	}

	/// <returns>The revive controller.</returns>
	public override GoeReviveController GetReviveController()
	{
		return spRobotReviveSys.ReviveController;
	}

	protected override void checkItemDrop(NorvaLixController2 assailant, Vector3 hitpos, bool dead, bool isPopUp)
	{
		// 敵用など中心に出さないといけない場合がある
		hitpos.x = 0;

		base.checkItemDrop(assailant, hitpos, dead, isPopUp);
	}
}
