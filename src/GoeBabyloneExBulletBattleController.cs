/*
 * Aims this controller and its weapon nodes at a target, then plays timed spawn and removal
 * effects for each used weapon. Start copies the parent's enemy target and calls LookAt once.
 * LookAt turns the body, skill and weapon nodes, records each weapon's final world and local
 * position, and moves each weapon back by a start offset. setStatus then starts one coroutine per
 * status: Spawn fires a spawn skill per weapon and tweens the weapon back to its recorded spot,
 * Move destroys those spawned skill objects, and Dead fires a removal skill at each recorded
 * position. weaponDirections, weaponUse and the three state arrays share the same index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バビロン宝具出現スクリプト
/// </summary>
public class GoeBabyloneExBulletBattleController : GoeExBulletBattleController {
	[Header("ギルガメッシュ設定")]
	public	float	idolSize ;
	public	GoeAvatarNodeDirection	bodyDirection;
	public	Transform	nodeRoot;
	public	Transform	skillRootNode;
	public	GoeAvatarNodeDirection	skillDirection;
	
	public	GoeAvatarNodeDirection[]	weaponDirections ;
	/// <summary>
	/// Parallel to weaponDirections: entry i enables weapon i's spawn and removal, and it is read
	/// for every index of weaponDirections.
	/// </summary>
	public	bool[]						weaponUse ;
	public	float	frontAngle = 30.0f ;
	public	float	bodyDirectionMaxAngle = 30.0f ;
	
	public	float	weaponAnimationStartTime ;
	[Header("宝具出現設定")]
	public	float	weaponDirectionMaxAngle = 80.0f ;
	
	public	float	weaponHoseiAngle = 3.0f ;
	
	public	Vector3				weaponMoveStartOffset ;
	
	public	float	weaponAnimationDelay = 0.1f ;
	public	float	weaponMoveAnimationDelay = 0.5f ;
	
	public	float	weaponMoveAnimationTime = 1.0f ;
	public	iTween.EaseType	weaponMoveEaseType = iTween.EaseType.linear ;
	
	public	string			weaponSpawnSkillName ;
	
	[Header("宝具消滅設定")]
	public	float	weaponRemoveStartTime ;
	public	float	weaponEffectRemoveStartTime ;
	public	float	weaponRemoveDelayTime ;
	
	public	string			weaponRemoveSkillName ;
	
	//	状態
	private	Vector3[]	weaponLocalEndPositions ;
	/// <summary>
	/// Filled by LookAt with each weapon's world position after aiming; spawn and removal skills
	/// fire here, while the local array holds the tween destination.
	/// </summary>
	private	Vector3[]	weaponWorldEndPositions ;
	/// <summary>
	/// Spawned skill objects per weapon index, kept so startWeaponRemoveEffect can destroy them.
	/// </summary>
	private	GameObject[]	weponSpawnSkillObjects ;
	
	/// <summary>
	/// Adds the two effect skill names fired later through GoDirectSkill to the names the base
	/// collects.
	/// </summary>
	protected	override	void	getAssetBundleNames( ArrayList abnames )
	{
		base.getAssetBundleNames( abnames ) ;
		
		abnames.Add( weaponSpawnSkillName ) ;
		abnames.Add( weaponRemoveSkillName ) ;
	}
	
	/// <summary>
	/// Draws a yellow box in bodyDirection's space, 200 units along forward and idolSize above and
	/// below the axis, marking the band that LookAt treats as straight ahead.
	/// </summary>
	protected	void	OnDrawGizmos()
	{
		if ( idolSize > 0 && bodyDirection ) {
			Transform	trans = bodyDirection.transform ;
			Gizmos.matrix = Matrix4x4.TRS( trans.position, trans.rotation, trans.lossyScale ) ;
			Gizmos.color = Color.yellow ;
			Gizmos.DrawWireCube( Vector3.forward * 100, new Vector3( 10, idolSize * 2, 200 ) ) ;
			Gizmos.matrix = Matrix4x4.identity ;
		}
	}

	protected	override	void	Start()
	{
		NorvaLixController2		parentBC = GetParentBattleController() ;
		
		if ( parentBC != null ) {
			SetEnemyTargetData( parentBC.GetEnemyTargetID() ) ;
		}
		
		// Aiming runs once, here, before base.Start; LookAt reads isTargetPos and targetPos.
		LookAt() ;
		
		base.Start() ;
	}
	
	/// <summary>
	/// Empty body, so the base SetAutoDestroy is not run for this controller.
	/// </summary>
	protected	override	void	SetAutoDestroy()
	{
	}
	
	private	void	LookAt()
	{
		Vector3			targetBasePos = myTransform.position ;
		Vector3			forwardVec = myTransform.forward ;
		Vector3			tgtPos = targetBasePos + forwardVec * 200 ;
		
		if ( isTargetPos )
		{
			tgtPos = targetPos ;
			// Target x is zeroed, so aiming stays in the YZ plane.
			tgtPos.x = 0 ;
		}
		
		Vector3			tgtPos2 = tgtPos ;
		
		if ( idolSize > 0 ) {
			Vector3		localTgtPos = myTransform.InverseTransformPoint( tgtPos ) ;
			
			// A target inside the band |y| <= idolSize and in front is replaced by a point
			// straight ahead.
			if ( Mathf.Abs( localTgtPos.y ) <= idolSize && localTgtPos.z >= 0 ) {
				tgtPos2 = targetBasePos + forwardVec * 200 ;
			} else {
				// Otherwise the target is pulled toward the forward axis by idolSize across the
				// line of sight, then placed back at distance 200. Example with myTransform at the
				// origin, unrotated, and idolSize 10: target (0,30,0) gives vec up, rot turns up
				// into -forward, hosei becomes (0,0,-10), tgtPos2 becomes (0,30,10), and the aim
				// tilts toward forward.
				Vector3		vec = tgtPos2 - targetBasePos ;
				
				float		sign = 1.0f ;
				
				// sign makes the correction push down for a target above and up for one below.
				if ( Vector3.Dot( myTransform.up, vec ) < 0 ) {
					sign = -sign ;
				}
				
				Quaternion	rot = Quaternion.FromToRotation( forwardVec, vec ) ;
				Vector3		hosei = myTransform.up * sign * idolSize ;
				
				hosei = rot * hosei ;
				
				tgtPos2 -= hosei ;
				
				Vector3		vec2 = tgtPos2 - targetBasePos ;
				vec2.Normalize() ;
				
				tgtPos2 = targetBasePos + vec2 * 200 ;
			}
		}
		
		Transform	bodyTransform = myTransform ;
		
		if ( bodyDirection ) {
			bodyTransform = bodyDirection.myTransform ;
			
			bodyDirection.SetTarget( tgtPos2 ) ;
			bodyDirection.limitAngle = bodyDirectionMaxAngle ;
			bodyDirection.UpdateDirection() ;
			bodyDirection.SetManualUpdate( true ) ;
			
			Quaternion	cor ;
			
			// Extra yaw of frontAngle about world up, with its sign flipped when the body faces
			// -z, so the turn mirrors between the two facings.
			if ( bodyTransform.forward.z >= 0 ) {
				cor = Quaternion.AngleAxis( frontAngle, Vector3.up ) ;
			} else {
				cor = Quaternion.AngleAxis( -frontAngle, Vector3.up ) ;
			}
			
			bodyTransform.rotation = cor * bodyTransform.rotation ;
			
			if ( skillRootNode ) {
				// Rotates skillRootNode so its forward loses its x part and lies in the YZ plane.
				Vector3		svec = skillRootNode.forward ;
				Vector3		tvec = svec ;
				tvec.x = 0 ;
				tvec.Normalize() ;
				
				cor = Quaternion.FromToRotation( svec, tvec ) ;
				
				skillRootNode.rotation = cor * skillRootNode.rotation ;
			}
		}
		
		if ( nodeRoot ) {
			GoePhysics.ProjectionYZ( nodeRoot ) ;
		}
		
		if ( skillDirection != null ) {
			skillDirection.SetTarget( tgtPos2 ) ;
			skillDirection.limitAngle = weaponDirectionMaxAngle ;
			skillDirection.UpdateDirection() ;
			skillDirection.SetManualUpdate( true ) ;
			
			GoePhysics.ProjectionYZ( skillDirection.myTransform ) ;
		}
		
		if ( weaponDirections != null && weaponDirections.Length > 0 )
		{
			// Weapons are aimed from nodeRoot's frame, so nodeRoot must be set whenever
			// weaponDirections has entries.
			bodyTransform = nodeRoot ;
			
			Vector3		bodyForward = bodyTransform.forward ;
			Vector3		bodyUp = bodyTransform.up ;
			Vector3		bodyRight = bodyTransform.right ;
			Vector3		bodyPos = bodyTransform.position ;
			
			// Shared aim point for every weapon: 300 units from nodeRoot toward the adjusted
			// target, with x removed.
			Vector3		vvec = tgtPos2 - bodyPos ;
			vvec.x = 0 ;
			vvec.Normalize() ;
			vvec *= 300 ;
			
			//	武器の初期位置
			weaponLocalEndPositions = new Vector3[ weaponDirections.Length ] ;
			weaponWorldEndPositions = new Vector3[ weaponDirections.Length ] ;
			
			weponSpawnSkillObjects = new GameObject[weaponDirections.Length] ;
			
			for ( int i = 0; i < weaponDirections.Length; ++i ) {
				GoeAvatarNodeDirection	dir = weaponDirections[i] ;
				
				if ( dir ) {
					//	回転補正
					float	hosei1 = Vector3.Dot( bodyUp, dir.myTransform.position - bodyPos ) ;
					float	hosei2 = weaponHoseiAngle * hosei1 ;
					hosei2 = -hosei2 ;
					
					Vector3	weaponTgtPos = bodyPos + vvec ;
					
					dir.SetTarget( weaponTgtPos ) ;
					dir.limitAngle = weaponDirectionMaxAngle ;
					dir.SetManualUpdate( true ) ;
					dir.UpdateDirection() ;
					
					Quaternion	cor ;
					
					cor = Quaternion.AngleAxis( hosei2, bodyRight ) ;
					dir.myTransform.rotation = cor * dir.myTransform.rotation ;
					
					GoePhysics.ProjectionYZ( dir.myTransform ) ;
					
					// Recorded after aiming and correction; the spawn tween later returns the
					// weapon to the local value.
					weaponWorldEndPositions[i] = dir.myTransform.position ;
					
					weaponLocalEndPositions[i] = dir.myTransform.localPosition ;
					// Moves the weapon off its end point by weaponMoveStartOffset in its own local
					// rotation; the spawn tween starts from this spot.
					dir.myTransform.localPosition += dir.myTransform.localRotation * weaponMoveStartOffset;
				}
			}
		}
	}
	
	protected	override	void	setStatus( Status newStatus )
	{
		switch ( newStatus ) {
		case	Status.Spawn:
			//	武器の出現処理
			StartCoroutine( startWeaponSpawnStatus() ) ;
			break ;
		case	Status.Move:
			//	武器の消滅エフェクト処理
			StartCoroutine( startWeaponRemoveEffect() ) ;
			break ;
		case	Status.Dead:
			//	武器の消滅処理
			StartCoroutine( startWeaponRemoveStatus() ) ;
			break ;
		}
		
		base.setStatus( newStatus ) ;
	}
	
	/// <summary>
	/// Waits weaponAnimationStartTime, then starts each used weapon's spawn without waiting for it,
	/// spacing starts by weaponAnimationDelay: with 0.5 and 0.1, three used weapons begin at 0.5,
	/// 0.6 and 0.7 s.
	/// </summary>
	private	IEnumerator	startWeaponSpawnStatus()
	{
		yield return StartCoroutine( waitTime( weaponAnimationStartTime ) ) ;
		
		if ( weaponDirections != null && weaponDirections.Length > 0 ) {
			for ( int i = 0; i < weaponDirections.Length; ++i ) {
				if ( weaponUse[i] ) {
					//	武器の出現
					StartCoroutine( startWeaponSpawn1(i) ) ;
					yield return StartCoroutine( waitTime( weaponAnimationDelay ) ) ;
				}
			}
		}
	}
	
	private	IEnumerator	startWeaponSpawn1( int index )
	{
		GoeAvatarNodeDirection	dir = weaponDirections[index] ;
		
		if ( dir ) {
			//	武器出現
			weponSpawnSkillObjects[index] = GoDirectSkill( weaponSpawnSkillName, false, weaponWorldEndPositions[index], dir.myTransform.rotation, 1 ) ;
			
			yield return StartCoroutine( waitTime( weaponMoveAnimationDelay ) ) ;
			
			GameObject	gobj = dir.myTransform.gameObject ;
			
			// islocal is needed because weaponLocalEndPositions holds localPosition values.
			iTween.MoveTo( gobj, iTween.Hash( "position", weaponLocalEndPositions[index], "time", weaponMoveAnimationTime, "easetype", weaponMoveEaseType, "islocal", true ) ) ;
		}
	}
	
	/// <summary>
	/// Fires the removal skill at each used weapon's recorded position, pausing
	/// weaponRemoveDelayTime between weapons only when that delay is positive.
	/// </summary>
	private	IEnumerator	startWeaponRemoveStatus()
	{
		yield return StartCoroutine( waitTime( weaponRemoveStartTime ) ) ;
		
		if ( weaponDirections != null && weaponDirections.Length > 0 ) {
			for ( int i = 0; i < weaponDirections.Length; ++i ) {
				if ( weaponUse[i] ) {
					//	武器の消滅処理 & 消滅エフェクト
					GoeAvatarNodeDirection	dir = weaponDirections[i] ;
					
					if ( dir ) {
						GoDirectSkill( weaponRemoveSkillName, false, weaponWorldEndPositions[i], dir.myTransform.rotation, 1 ) ;
					}
					
					if ( weaponRemoveDelayTime > 0 ) {
						yield return StartCoroutine( waitTime( weaponRemoveDelayTime ) ) ;
					}
				}
			}
		}
	}
	
	private	IEnumerator	startWeaponRemoveEffect()
	{
		yield return StartCoroutine( waitTime( weaponEffectRemoveStartTime ) ) ;
		
		if ( weaponDirections != null && weaponDirections.Length > 0 ) {
			for ( int i = 0; i < weaponDirections.Length; ++i ) {
				if ( weaponUse[i] ) {
					// Slots stay null for weapons whose spawn never ran, and this check skips
					// them.
					if ( weponSpawnSkillObjects[i] != null ) {
						Destroy( weponSpawnSkillObjects[i] ) ;
					}
					
					weponSpawnSkillObjects[i] = null ;
					
					if ( weaponRemoveDelayTime > 0 ) {
						yield return StartCoroutine( waitTime( weaponRemoveDelayTime ) ) ;
					}
				}
			}
		}
	}
}
