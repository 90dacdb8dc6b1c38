/*
 * Enemy variant that fires bullet skills at player units. On a normal skill it sorts the player
 * list, aims at the first target and picks a skill name from the boss or zako list by slot
 * skillLevel-1. Firing the skill starts a coroutine that raises bulletSkillRunnning for the
 * skill's endTime, and IsSkillInterval reports true while it is raised. Update caps that flag at
 * skillRunLimit seconds, and mode changes to Standby or to a non-running state clear it.
 * doneSearchByFrame links the two halves: choosing a zako skill turns periodic target search on,
 * and the end of the skill wait turns it off again.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
public class GoeWeaponDealerEnemyBattleController : GoeRankUpEnemyBattleController
{
	/// <summary>
	/// Set by StartWaitForSkillEnd and cleared by its end, by the time cap in Update, or by
	/// battleChangeMode.
	/// </summary>
	private bool bulletSkillRunnning;
	private float skillRunTime;
	
	/// <summary>
	/// Starts false, so updateEnemySearch does nothing until a zako skill has been selected.
	/// </summary>
	private bool doneSearchByFrame;
	
	/// <summary>
	/// Each array is indexed by skillLevel-1. The MVP and treasure lists are only added to the
	/// asset bundle names; selection here uses the zako and boss lists.
	/// </summary>
	[SerializeField] string[] zakoBulletSkillNames	= new string[5];
	[SerializeField] string[] bossBulletSkillNames	= new string[5];
	[SerializeField] string[] MVPBulletSkillNames	= new string[5];
	[SerializeField] string[] treasureBulletSkillNames = new string[5];
	/// <summary>
	/// Replaced with a fresh sorted copy of the player units on every skill selection.
	/// </summary>
	List<BriterenPlayerBattleController2> myTargetList = new List<BriterenPlayerBattleController2>();
	
	private float skillRunLimit = 5.0f;
	
	protected override void getAssetBundleNames( System.Collections.ArrayList abnames )
	{
		base.getAssetBundleNames( abnames );
		
		// Empty or null slots are skipped; names repeated across lists are added again each time.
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
	}
	
	protected override void Start()
	{
		base.Start();
		bulletSkillRunnning = false;
	}
	
	protected override void Update()
	{
		base.Update();
		
		if( bulletSkillRunnning )
		{
			// Example: at 60 frames per second about 300 frames pass before skillRunTime exceeds
			// 5.0 and the flag drops, even if the coroutine is still waiting.
			skillRunTime += Time.deltaTime;
			if( skillRunTime > skillRunLimit )
			{
				bulletSkillRunnning = false;
			}
		}
		else
			skillRunTime = 0.0f;
	}

	protected override void battleChangeMode( NorvaLix.CharaMode oldmode )
	{
		base.battleChangeMode( oldmode );

		// Entering Standby or no longer running ends the bullet skill state; a coroutine that is
		// still waiting clears the flag again when it finishes.
		if( nowMode == NorvaLix.CharaMode.Standby )
			bulletSkillRunnning = false;
		if( IsRunning() == false )
			bulletSkillRunnning = false;
	}
	
	protected override void updateEnemySearch ()
	{
		//何かしらのスキル発動中は全体検索しないように
		if( doneSearchByFrame == false ) return;
		// azw throttles the search; each pass schedules the next one 0.1 to 0.12 seconds later.
		if( Time.time < azw ) return;

		//'12/7/8 4-4-17 Fix	負荷軽減の為に更新タイミングをズラす
		azw = Time.time + Random.Range(0.1f, 0.120f);	//'12/7/9 4-4-17 Fix 調整

		// Modes not listed here leave isTargetPos and the target fields unchanged.
		switch( nowMode )
		{
		case NorvaLix.CharaMode.None:
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:	//オートモード時の構え中は攻撃対象探さない
		case NorvaLix.CharaMode.HitSkill:	//HitSkill中は攻撃対象探さない
			isTargetPos = false;
			break;
		case NorvaLix.CharaMode.Shot:
		case NorvaLix.CharaMode.TapSkill:
		case NorvaLix.CharaMode.SecondSkill:
		case NorvaLix.CharaMode.FrontBackStep:
			if( doneSearchByFrame == false ) break;
			// searchTargetPoint writes targetPos, targetR, targetDist and targetId through its out
			// parameters, and its result decides isTargetPos.
			if( searchTargetPoint(false, NorvaLix.UnitType.Player, out targetPos, out targetR, out targetDist, out targetId) == true )
			{
				isTargetPos = true;
			}
			else
				isTargetPos = false;
			break;
		case NorvaLix.CharaMode.Standby:
			if( searchTargetPoint(false, NorvaLix.UnitType.Player, out targetPos, out targetR, out targetDist, out targetId) == true )
			{
				isTargetPos = true;
			}
			else
				isTargetPos = false;
			break;
		}
	}
	
	public override void GoNormalSkill( int index, bool isMain )
	{
		// The passed index is discarded: skillLevel 1 selects slot 0, and only skillLevel 1 to 5
		// stays inside the five-slot arrays.
		index = skillLevel-1;
		GoBulletSkill( index );
	}
	
	private void GoBulletSkill(int index)
	{
		string selectedSkillName = GetSelectedSkillName( index );
		
		//参照保持
		GameObject skill = goSkill( selectedSkillName, false, false );
		// Without a spawned skill object or a GoeSkill2 component, no wait is started and the flag
		// stays as it was.
		if( skill == null )
			return ;
		GoeSkill2 skillClass = skill.GetComponent<GoeSkill2>();
		if( skillClass == null )
			return ;
		
		// Started by method name with endTime as its single argument.
		StartCoroutine( "StartWaitForSkillEnd", skillClass.endTime );
	}
	
	private IEnumerator StartWaitForSkillEnd(float endTime)
	{
		//フラグ処理
		bulletSkillRunnning = true;
		
		//endTimeを待ってフラグ処理
		yield return StartCoroutine( WaitTime( endTime ) );
		// Clearing doneSearchByFrame stops updateEnemySearch until the next zako skill is chosen.
		doneSearchByFrame = false;
		bulletSkillRunnning = false;
	}
	
	public override bool IsSkillInterval()
	{
		// While a bullet skill runs, the interval is reported without asking the base.
		if( bulletSkillRunnning )
			return true;
		
		return base.IsSkillInterval();
	}
	
	private string GetSelectedSkillName(int index)
	{
		// The ArrayList conversion throws InvalidCastException if playerUnits holds an element of
		// another type.
		myTargetList = new List<BriterenPlayerBattleController2>((BriterenPlayerBattleController2[]) NorvaLixManager.Instance.playerUnits.ToArray(typeof(BriterenPlayerBattleController2)));
		myTargetList.Sort(TargetComparer);
		
		BriterenPlayerBattleController2 targetBC = null;
		if( myTargetList.Count > 0 )
			targetBC = myTargetList[0];
		
		// With no player units the name is empty, and goSkill receives string.Empty.
		if( targetBC == null )
			return string.Empty;
		
		//ソートでここで使う変数(targetPut、targetR、targetId)は死んでいるので再度設定
		//ちなみにtargetIdは直後の疾走が発動した際に呪符を飛ばす為に必要
		targetId 	= targetBC.GetID();
		targetPos	= targetBC.GetTargetPoint();
		targetR		= targetBC.GetTargetRadius();
		FixedTargetLeftRightTransform( targetPos );
		
		string selectedSkillName = string.Empty;
		// Only a running target with an evolved job gets a boss skill. Every other target,
		// including a non-running one sorted first, gets a zako skill and enables searching.
		if( targetBC.IsRunning() && GoeGenericFunction.Instance.IsEvolvedJob( targetBC.GetJob() ) )
			selectedSkillName = bossBulletSkillNames[index];
		else
		{
			selectedSkillName = zakoBulletSkillNames[index];
			doneSearchByFrame = true;
		}
		
		return selectedSkillName;
	}
	
	/// <summary>
	/// Sort order: units not on the field or not running go last, evolved jobs before others, then
	/// nearer first; distance differences under one unit truncate to 0 and count as ties.
	/// </summary>
	int TargetComparer( BriterenPlayerBattleController2 bcX, BriterenPlayerBattleController2 bcY)
	{
		if( bcX == null && bcY == null)
			return 0;
		if( bcX != null && bcY != null && bcX.GetID() == bcY.GetID() )
			return 0;
		if( bcX == null || bcX.IsField() == false || bcX.IsRunning() == false )
			return 9999;
		if( bcY == null || bcY.IsField() == false || bcY.IsRunning() == false )
			return -9999;
		
		bool bIsEvolvedJob_X = GoeGenericFunction.Instance.IsEvolvedJob( bcX.GetJob() );
		int isNotEvolvedJob_X = bIsEvolvedJob_X ? -1 : 1;
		bool bIsEvolvedJob_Y = GoeGenericFunction.Instance.IsEvolvedJob( bcY.GetJob() );
		int isNotEvolvedJob_Y = bIsEvolvedJob_Y ? -1 : 1;
		
		// Example: X evolved gives -1 and Y not evolved gives 1, so tmp is -2 and X sorts first.
		// With equal kinds, distances 10.7 and 10.2 give (int)0.5 = 0, a tie.
		int tmp = isNotEvolvedJob_X - isNotEvolvedJob_Y;
		if( tmp == 0 )
		{
			float distX = Vector3.Distance( myTransform.position, bcX.myTransform.position );
			float distY = Vector3.Distance( myTransform.position, bcY.myTransform.position );
			tmp = (int)( distX - distY );
		}
		
		return tmp;
	}
}
