/*
 * Shoots a wire from this bullet to its target and holds the target with extra drag. On Move,
 * LaunchWire checks the target, starts the shot, waits the flight time, fires the hit skill at the
 * wire's target position and adds hitAddDrag. LateUpdate then updates the wire each frame and
 * cancels when the target is gone or out of battle. On Dead, EndWire fires the removal skill, ends
 * the shot and takes the added drag back off.
 */
using UnityEngine;
using System.Collections;
using tp5.common;

/// <summary>
/// Exワイヤー攻撃
/// </summary>
public class GoeWireExBulletBattleController : GoeExBulletBattleController
{
	public	float		wireSpeed = 100 ;
	/// <summary>
	/// Added to the target's drag on hit and subtracted by the same amount in EndWire.
	/// </summary>
	public	float		hitAddDrag = 10 ;
	
	[Header("ここからExワイヤー設定")]
	public	BriterenSingekiWire	myWireScr;
	
	public	string		wireRemoveSkillName;
	
	/// <summary>
	/// When set, Coin targets are checked with IsRunning instead of IsBattle.
	/// </summary>
	public	bool		isUseCoinSearch;
	
	/// <summary>
	/// Set only after drag is added, so EndWire removes drag only in that case.
	/// </summary>
	private	bool		addDragFlag ;
	private	GoeWireSystem	wireSystem ;
	
	protected	override	void	getAssetBundleNames( ArrayList abnames )
	{
		base.getAssetBundleNames( abnames ) ;
		
		abnames.Add( wireRemoveSkillName ) ;
	}
	
	protected	override	void	LateUpdate()
	{
		base.LateUpdate() ;
		UpdateWire() ;
	}
	
	protected	override	void	setStatus( Status newStatus )
	{
		switch ( newStatus ) {
		case	Status.Spawn:
			break ;
		case	Status.Move:
			StartCoroutine( "LaunchWire" ) ;
			break ;
		case	Status.Dead:
			StartCoroutine( "EndWire" ) ;
			break ;
		}
		
		base.setStatus( newStatus ) ;
	}
	
	private	IEnumerator LaunchWire()
	{
		if ( myWireScr == null ) {
			CancelWire() ;
			yield break ;
		}
		
		// Each failed check ends the bullet through CancelWire before any wire exists.
		if ( targetId == 0 ) {
			CancelWire() ;
			yield break ;
		}
		
		NorvaLixController2		tbc = GoeSkillPoolManager.Instance.GetBattleController( targetId ) ;
		
		if ( tbc == null ) {
			CancelWire() ;
			yield break ;
		}
		
		if ( ! CheckTarget( tbc ) ) {
			CancelWire() ;
			yield break ;
		}
		
		wireSystem = new GoeWireSystem() ;
		wireSystem.Setup( myWireScr ) ;
		wireSystem.SetAnimationSpeed( wireSpeed ) ;
		
		if ( tbc ) {
			wireSystem.SetWireTarget( tbc.GetTargetTransform(), targetId ) ;
		}
		
		wireSystem.SetWireLink( true ) ;
		
		Vector3		tpos = targetPos ;
		
		float		mtime = wireSystem.StartWireShot( tpos, myTransform, wireSpeed ) ;
		// Waits at least 0.1 s even if the shot reports a shorter time.
		float		moveTime = Mathf.Max( 0.1f, mtime );
		
		yield return StartCoroutine( waitTime( moveTime ) ) ;
		
		if ( ! string.IsNullOrEmpty( targetHitSkillName ) ) {
			if ( wireSystem.GetWireTargetPosition( out tpos ) ) {
				goTargetSkill( targetHitSkillName, tpos, Quaternion.identity, targetHitSkillAtkPowerRate, true ) ;
			}
		}
		
		// The target is checked again after the flight, since it may have left battle meanwhile.
		if ( tbc ) {
			if ( ! CheckTarget( tbc ) ) {
				CancelWire() ;
			} else {
				tbc.AddRigidbodyDrag( hitAddDrag ) ;
				addDragFlag = true ;
			}
		}
	}
	
	//	ワイヤー発射キャンセル
	private	void	CancelWire()
	{
		SetForceEndFlag() ;
	}
	
	//	ワイヤー位置更新
	private	void	UpdateWire()
	{
		// Nothing to update until LaunchWire has created the wire.
		if ( wireSystem == null ) {
			return ;
		}
		
		if ( myWireScr.wireLinking ) {
			// The bullet's local z scale is passed to the wire update.
			float	scale = myTransform.localScale.z ;
			wireSystem.UpdateWire( scale ) ;
		}
		
		if ( targetId == 0 ) {
			CancelWire() ;
		} else {
			NorvaLixController2		tbc = GoeSkillPoolManager.Instance.GetBattleController( targetId ) ;
			
			if ( ! CheckTarget( tbc ) ) {
				CancelWire() ;
				// Cleared so later frames cancel without another lookup.
				targetId = 0 ;
			}
		}
	}
	
	private	IEnumerator	EndWire()
	{
		GoDirectSkill( wireRemoveSkillName, false, false ) ;
		
		//	撤収景色を始める
		if ( wireSystem != null ) {
			wireSystem.EndWireShot() ;
		}
		
		// Drag is removed only if it was added and the target controller is still found.
		if ( addDragFlag ) {
			if ( targetId != 0 ) {
				NorvaLixController2	tbc = GoeSkillPoolManager.Instance.GetBattleController( targetId ) ;
				
				if ( tbc ) {
					tbc.AddRigidbodyDrag( -hitAddDrag ) ;
				}
			}
		}
		
		addDragFlag = false ;
		
		yield break ;
	}
	
	private	bool	CheckTarget( NorvaLixController2 target )
	{
		// A null target fails the check.
		if ( target != null ) {
			if ( isUseCoinSearch && target.myUnitType == NorvaLix.UnitType.Coin ) {
				return target.IsRunning() ;
			} else {
				return target.IsBattle() ;
			}
		}
		
		return false ;
	}
}
