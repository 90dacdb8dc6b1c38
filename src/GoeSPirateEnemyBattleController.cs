/*
 * Enemy controller that picks normal skills through a critical system and tracks a ship bullet it
 * spawns. Each normal skill clears the tracked ship, rolls a critical judgment and picks the
 * critical or plain skill for the facing direction. A bullet spawned afterward that belongs to
 * this character becomes the tracked ship, and on a critical it gets the critical ship skills as
 * its entry skills. When the character stops running, the skills of this character and the tracked
 * ship are force-ended and the camera reset skill plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeSPirateEnemyBattleController :  GoeRankUpEnemyBattleController
{
    #region Inspector
	[SerializeField]
	GoeCriticalSystem criticalSys = new GoeCriticalSystem();

    [SerializeField]
    string[] criticalShipSkillNames = new string[5];

	[SerializeField]
	string cameraResetSkill = string.Empty;

    #endregion

    GoeExBulletBattleController spaceShip = null;
    
	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		// Critical bundles are added only when the critical system reports it has any.
		if(criticalSys.IsExistAssetBundle())
		{
			// 下記が存在していないようであれば処理を分ける
			abnames.AddRange(criticalSys.GetAssetBundleNames());
		}
		// ドカン船専用スキルの相殺
		for(int i = 0; i < criticalShipSkillNames.Length ; i++)
		{
            abnames.Add( criticalShipSkillNames[i] );
		}
        
        abnames.Add( cameraResetSkill );
	}

	protected override void Start ()
	{
		base.Start ();
		// クリティカルシステム初期化
		criticalSys.Initialize(this);
	}

    protected override void battleChangeMode (NorvaLix.CharaMode oldmode)
    {
		base.battleChangeMode (oldmode);
		// This cleanup runs once per tracked ship, because spaceShip is set to null afterward.
		if(!IsRunning())// 停止
		{
			if(spaceShip != null)
			{
				mySkillManager.ForceEndSkill();
				spaceShip.mySkillManager.ForceEndSkill();
				GoDirectSkill(cameraResetSkill, false, false);
				spaceShip = null;
			}
		}
    }

	
	public override int GetAtkCriticalPower ()
	{
		return criticalSys.GetCriticalPower();
	}

	public override void GoNormalSkill( int index, bool isMain)
	{	
		string skillName = SelectUseSkillNames(index);
		goSkill( skillName, isMain, false );
	}

	private string SelectUseSkillNames(int index)
	{		
		// Cleared first so that a ship from an earlier skill is not force-ended for this one.
		spaceShip = null;
		// Judge runs on every normal skill, so the critical result is decided per attack before
		// IsCritical is read.
		criticalSys.Judge();
		string useSkillName = string.Empty;
		if(criticalSys.IsCritical())
		{
			// クリティカル
			if(CheckRightDirection())
			{
				useSkillName = criticalSys.GetCriticalNormalSkillName(index);
			}
			else
			{
				useSkillName = criticalSys.GetCriticalLeftNormalSkillName(index);
			}		
		}
		else
		{		
			// 無印
			if(CheckRightDirection())
			{
				useSkillName = normalSkillNames[index];
			}
			else
			{
				useSkillName = leftNormalSkillNames[index];
			}
		}

		return useSkillName;
	}

    public override void NotifySpawnedBullet(int bulletID)
    {
        base.NotifySpawnedBullet( bulletID );
        NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(bulletID);
        if(bc == null)
            return;
        GoeExBulletBattleController exbc = bc as GoeExBulletBattleController;
        if(exbc == null)
            return;
        // Only bullets whose top owner is this character become the tracked ship.
        if(exbc.GetTopOwnerID() != GetID())
            return;
        spaceShip = exbc;
        if(! criticalSys.IsCritical())
            return;
        exbc.extraEnterSkillName = criticalShipSkillNames;
    }


}
