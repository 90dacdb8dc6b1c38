/*
 * Player variant that picks enemy targets by a fixed rank table and fires bullet skills on top of
 * the base tap and normal skills. searchTargetPoint rebuilds and sorts myTargetList from the enemy
 * units, falling back to the base search when no enemy is alive. GetSelectedSkillName later reads
 * that same list to choose a skill list by the first target's rare type. A fired skill sets
 * bulletSkillRunnning for its endTime, and both skill intervals report true meanwhile. Update caps
 * the flag at skillRunLimit seconds, and InitEveryWave clears it on start, roulette, not running,
 * retry and destroy.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
public class GoeWeaponDealerPlayerBattleController : GoeEvolvedPlayerBattleController
{
	private bool bulletSkillRunnning;
	private float skillRunTime;
	
	/// <summary>
	/// Set only when a zako skill is chosen and cleared when the skill wait ends; while true,
	/// TapSkill, SecondSkill and FrontBackStep keep searching every frame.
	/// </summary>
	private bool doneSearchByFrame;

	/// <summary>
	/// All eight arrays hold five slots read directly by the caller's index; the tap lists serve
	/// GoTapSkill and the others GoNormalSkill.
	/// </summary>
	[SerializeField] string[] zakoBulletSkillNames	= new string[5];
	[SerializeField] string[] bossBulletSkillNames	= new string[5];
	[SerializeField] string[] MVPBulletSkillNames	= new string[5];
	[SerializeField] string[] treasureBulletSkillNames = new string[5];
	
	[SerializeField] string[] tapZakoBulletSkillNames	= new string[5];
	[SerializeField] string[] tapBossBulletSkillNames	= new string[5];
	[SerializeField] string[] tapMVPBulletSkillNames	= new string[5];
	[SerializeField] string[] tapTreasureBulletSkillNames = new string[5];
	
	/// <summary>
	/// Written by searchTargetPoint and read by GetSelectedSkillName, so a skill picks from the
	/// order of the last search. It starts empty, which sends a skill fired before any search to
	/// the zako lists.
	/// </summary>
	List<NorvaLixController2> myTargetList = new List<NorvaLixController2>();
	private float skillRunLimit = 5.0f;
	
	/// <summary>
	/// GetPriority returns the position of a unit's GetRare() value in this table. A value of 5
	/// ranks 0 (first), 7 ranks 1 and 0 ranks 5; values not in the table rank 9999.
	/// </summary>
	private static int[] targetPriority = new int[]{
		5,		//1	
		7,		//2
		3,		//3
		2,		//4
		4,		//5
		0,		//6
		1,		//7
		6,		//8
		8,		//9
	};
	
	protected override void getAssetBundleNames( System.Collections.ArrayList abnames )
	{
		base.getAssetBundleNames( abnames );
		
		foreach( string name in zakoBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}
		
		foreach( string name in bossBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}		
		
		foreach( string name in MVPBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}		
		
		foreach( string name in treasureBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}
		
		// Tap lists are collected after the normal lists; empty or null slots are skipped and
		// repeats are added again.
		foreach( string name in tapZakoBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}
		
		foreach( string name in tapBossBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}
		
		foreach( string name in tapMVPBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}		
		
		foreach( string name in tapTreasureBulletSkillNames )
		{
			if( string.IsNullOrEmpty( name ) )
				continue;
			
			abnames.Add( name );
		}
	}
	
	protected override void Start()
	{
		base.Start();
		
		InitEveryWave();
	}
	
	/// <summary>
	/// Only the running flag is reset; a StartWaitForSkillEnd that is still waiting will clear the
	/// flags again when it ends.
	/// </summary>
	private void InitEveryWave()
	{
		bulletSkillRunnning = false;
	}
	
	protected override void Update()
	{
		base.Update();
		
		if( bulletSkillRunnning )
		{
			// Caps the flag at 5 seconds even if the coroutine has not finished.
			skillRunTime += Time.deltaTime;
			if( skillRunTime > skillRunLimit )
			{
				bulletSkillRunnning = false;
			}
		}
		else
			skillRunTime = 0.0f;
	}
	
	protected override void updateEnemySearch ()
	{
		switch( nowMode )
		{
		// Modes not listed keep the current target.
		case NorvaLix.CharaMode.None:
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:	//オートモード時の構え中は攻撃対象探さない
		case NorvaLix.CharaMode.RouletteWait:	//スキル抽選画面中は攻撃対象探さない
			isTargetPos = false;
			break;
		// HitSkill keeps the current target, unlike the modes above that clear it.
		case NorvaLix.CharaMode.HitSkill:	//HitSkill中は攻撃対象探さない
			break;
		case NorvaLix.CharaMode.Standby:
			// Standby searches on a randomised 0.03 to 0.06 second timer.
			if( Time.time >= azw )
			{
				SearchingTarget();
				
				//'12/7/8 4-4-17 Fix	負荷軽減の為に更新タイミングをズラす
				azw = Time.time + Random.Range(0.03f, 0.06f);	//'12/7/9 4-4-17 Fix 調整
			}
			break;
		// Shot and PreViewShot search every frame without the timer.
		case NorvaLix.CharaMode.Shot:
		case NorvaLix.CharaMode.PreViewShot:
			SearchingTarget();
			break;
		case NorvaLix.CharaMode.TapSkill:
		case NorvaLix.CharaMode.SecondSkill:
		case NorvaLix.CharaMode.FrontBackStep:
			// Skill modes search only after a zako skill was chosen.
			if( doneSearchByFrame == false ) break;
			SearchingTarget();
			break;
		}
	}
	
	protected override bool searchTargetPoint(bool far, NorvaLix.UnitType ttype, out Vector3 outpos, out float outr, out float outdist, out int outtargetid)
	{
		// ToArray(Type) throws InvalidCastException if enemyUnits holds another type.
		myTargetList = new List<NorvaLixController2>((NorvaLixController2[]) NorvaLixManager.Instance.enemyUnits.ToArray(typeof(NorvaLixController2)));
		
		// With no alive enemy or an empty list, the base search fills the out values and
		// myTargetList keeps the unsorted copy.
		if(NorvaLixManager.Instance.CheckAliveEnemyCount() <= 0 || myTargetList == null || myTargetList.Count==0)
		{
			return base.searchTargetPoint(far, ttype, out outpos, out outr, out outdist, out outtargetid);
		}
		
		myTargetList.Sort(TargetComparer);
		
		NorvaLixController2 targetBC = null;
		if( myTargetList.Count > 0 )
			targetBC = myTargetList[0];
		
		if( targetBC == null )
			return base.searchTargetPoint(far, ttype, out outpos, out outr, out outdist, out outtargetid);
		
		outtargetid 	= targetBC.GetID();
		outpos			= targetBC.GetTargetPoint();
		outr			= targetBC.GetTargetRadius();
		// outdist is measured to the target point without subtracting the radius.
		outdist 		= Vector3.Distance(myTransform.position, outpos);

		return true;
	}
	
	protected override void battleChangeMode( NorvaLix.CharaMode oldmode )
	{
		base.battleChangeMode( oldmode );
		
		// Both conditions reset the flag, and both can hold in one call.
		if( nowMode == NorvaLix.CharaMode.RouletteWait )
			InitEveryWave();
		if( IsRunning() == false )
			InitEveryWave();
	}
	
	public override void GoTapSkill( int index )
	{
		// The base tap skill runs first, then the bullet skill with the same index.
		base.GoTapSkill( index );
		GoBulletSkill( index, true );
	}
	
	public override void GoNormalSkill( int index, bool isMain )
	{
		base.GoNormalSkill( index, isMain );
		GoBulletSkill( index, false );
	}
	
	private void GoBulletSkill(int index, bool isTap)
	{
		string selectedSkillName = GetSelectedSkillName( index, isTap );
		
		//参照保持
		GameObject skill = goSkill( selectedSkillName, false, false );
		if( skill == null )
			return ;
		GoeSkill2 skillClass = skill.GetComponent<GoeSkill2>();
		if( skillClass == null )
			return ;
		
		// Started by name, so endTime is passed as the single argument.
		StartCoroutine( "StartWaitForSkillEnd", skillClass.endTime );
	}
	
	private IEnumerator StartWaitForSkillEnd(float endTime)
	{
		//フラグ処理
		bulletSkillRunnning = true;
		
		//endTimeを待ってフラグ処理
		yield return StartCoroutine( WaitTime( endTime ) );
		// Clearing doneSearchByFrame stops per-frame searching in skill modes.
		doneSearchByFrame = false;
		bulletSkillRunnning = false;
	}
	
	public override bool IsSkillInterval()
	{
		if( bulletSkillRunnning )
			return true;
		
		return base.IsSkillInterval();
	}

	protected override bool IsTapSkillInterval()
	{
		// While a bullet skill runs, tap skills are blocked just as normal skills are through
		// IsSkillInterval.
		if( bulletSkillRunnning )
			return true;
		
		return base.IsTapSkillInterval();
	}
	
	private string GetSelectedSkillName(int index, bool isTap)
	{
		string selectedSkillName = string.Empty;
		
		NorvaLixController2 targetBC = null;
		if( myTargetList.Count > 0 )
			targetBC = myTargetList[0];
		
		// Without a live enemy or a first target, a zako skill is chosen and searching is enabled.
		if( NorvaLixManager.Instance.CheckAliveEnemyCount() <= 0 || targetBC == null )
		{
			if( isTap )
				selectedSkillName = tapZakoBulletSkillNames[index];
			else
				selectedSkillName = zakoBulletSkillNames[index];
			doneSearchByFrame = true;
			
			return selectedSkillName;
		}

		//ソートでここで使う変数(targetPut、targetR、targetId)は死んでいるので再度設定
		//ちなみにtargetIdは直後の疾走が発動した際に呪符を飛ばす為に必要
		targetId 	= targetBC.GetID();
		targetPos	= targetBC.GetTargetPoint();
		targetR		= targetBC.GetTargetRadius();
		FixedTargetLeftRightTransform( targetPos );
		
		// The rare field is read here, while GetPriority uses GetRare(). Values not listed in the
		// switch leave the name empty.
		NorvaLixHpGUI.RareType thisRare = (NorvaLixHpGUI.RareType)targetBC.rare;
		switch( thisRare )
		{
		case NorvaLixHpGUI.RareType.None:
		case NorvaLixHpGUI.RareType.Rare:
			if( isTap )
				selectedSkillName = tapZakoBulletSkillNames[index];
			else
				selectedSkillName = zakoBulletSkillNames[index];
			// Only zako choices turn on per-frame searching.
			doneSearchByFrame = true;
			
			break;
		case NorvaLixHpGUI.RareType.Boss:
		case NorvaLixHpGUI.RareType.ZakoBoss:
			if( isTap )
				selectedSkillName = tapBossBulletSkillNames[index];
			else
				selectedSkillName = bossBulletSkillNames[index];
			break;
		case NorvaLixHpGUI.RareType.ExBoss:
		case NorvaLixHpGUI.RareType.MVPBoss:
		case NorvaLixHpGUI.RareType.RaidBoss:
			if( isTap )
				selectedSkillName = tapMVPBulletSkillNames[index];
			else
				selectedSkillName = MVPBulletSkillNames[index];
			break;
		case NorvaLixHpGUI.RareType.TreasureBox:
		case NorvaLixHpGUI.RareType.Undead:
			if( isTap )
				selectedSkillName = tapTreasureBulletSkillNames[index];
			else
				selectedSkillName = treasureBulletSkillNames[index];
			break;
		}
		
		return selectedSkillName;
	}
	
	/// <summary>
	/// Units that are not running sort last; otherwise the lower rank wins, then the nearer unit,
	/// with distance differences under one unit truncated to 0.
	/// </summary>
	int TargetComparer( NorvaLixController2 bcX, NorvaLixController2 bcY)
	{
		if( bcX == null && bcY == null)
			return 0;
		if( bcX != null && bcY != null && bcX.GetID() == bcY.GetID() )
			return 0;
		// Two non-running units compare equal; a non-running X sorts after any running Y.
		if( bcX == null || bcX.IsRunning() == false )
			return ( bcY == null || bcY.IsRunning() == false ) ? 0 : 9999;
		if( bcY == null || bcY.IsRunning() == false )
			return -9999;
		
		int priorityX = GetPriority( bcX );
		int priorityY = GetPriority( bcY );
		
		// Example: priorities 0 and 3 give -3, so X sorts first. With equal priorities, distances
		// 8.9 and 8.2 give (int)0.7 = 0, a tie.
		int tmp = priorityX - priorityY;
		if( tmp == 0 )
		{
			float distX = Vector3.Distance( myTransform.position, bcX.myTransform.position );
			float distY = Vector3.Distance( myTransform.position, bcY.myTransform.position );
			tmp = (int)( distX - distY );
		}
		
		return tmp;
	}
	
	int GetPriority(NorvaLixController2 bc)
	{
		int priority = 9999;
		// A null unit ranks 9999, the same as a rare value missing from the table.
		if( bc == null )
			return priority;
		
		int rare = bc.GetRare();
		for( int i=0; i<targetPriority.Length; i++ )
		{
			//優先度に一致したら
			if( rare == targetPriority[i] )
			{
				//現在の優先度とする
				priority = i;
				// The first match wins, so a repeated table value would take its lower position.
				break;
			}
		}
		
		return priority;
	}
	
	/// <summary>
	/// Retry and destroy reset the flag after the base has handled the notification.
	/// </summary>
	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry();
		
		InitEveryWave();
	}
	
	public override void NotifyBattleDestroy()
	{
		base.NotifyBattleDestroy();
		
		InitEveryWave();
	}
}
