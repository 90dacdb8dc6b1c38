/*
 * Drives a summoned unit. It registers as a Summon in Bullet mode, takes attack order, skill level
 * and identity from its parent controller, fires its enter skill, and can keep searching for a
 * target. Each frame it may lock itself in place once it rests on the ground, and it destroys
 * itself when the object it is attached to is gone or out of battle. Resume and Recovery write and
 * read its state under a key prefix, and SetRecoveryFlag makes Start skip the parent setup. It
 * also overrides damage reflection, healing and critical power.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenSummonBattleController2")]
public class BriterenSummonBattleController2 : NorvaLixController2
{
	[Header("召喚オブジェクト設定")]

	public int destroyTurnCount = 3;
	public float destroySkillDelayTime = 0.5f;
	public bool destroyInvalidAttachLink;
	public int	skillStartTurn = 1;
	
	public bool isSkillHit;
	public bool isSearchTarget;
	
	public bool fixThePositionWhenStopOnGround;
	public float fixThePositionMeasureTime = 0.5f;
	bool fixPositionFlag;
	int onGroundCount;
	float velocityZeroTime = 0;
	Vector3 velocityOldPosition = Vector3.zero;
	
	public bool disableCollisionIfStopped = false;
	bool disableCollisionFlag = false;
	
	public string myAssetPath;
	int subAttackOrder;
	NorvaLix.UnitType parentUnitType;
	int parentSkillLevel = 1;
	string parentUnitName;
	bool parentCopyWeapon;
	bool isRecovery;
	
	[SerializeField] bool forceMuteki;
	[SerializeField] bool isParent;
	[SerializeField] GameObject floorCollider;
	[SerializeField] bool enableEnemySearch;
	[SerializeField] string customSearchSkill = string.Empty;
	[SerializeField] NorvaLix.CharaMode[] searchMode = new NorvaLix.CharaMode[0];
	bool isSearching;
	
	[SerializeField] bool dontUseGravity;

	protected override void getAssetBundleNames( ArrayList abnames )
	{
		// The custom search skill is fired at run time through GoDirectSkill, so it is listed here
		// to be loaded with the other bundles.
		base.getAssetBundleNames( abnames );

		// Search用特殊技もAssetBundle対象に
		abnames.Add( customSearchSkill );
	}

	protected override void Awake()
	{
		base.Awake();

		if( NorvaLixManager.Instance )
		{
			// Registered with the manager before myUnitType is set; the manager receives the
			// Summon type explicitly.
			NorvaLixManager.Instance.AddBattleObject( myGameObject, NorvaLix.UnitType.Summon );
		}

		myUnitType	=	NorvaLix.UnitType.Summon;
		
		nowMode		=	NorvaLix.CharaMode.Bullet;
	}

    protected override void Start()
    {
        base.Start();

		if( myAvatar )
		{
			myAvatar.SetColliderLayer( myGameObject.layer );	// 必要があればAvatar側でレイヤーをいじられる事を考慮
		}

		// Skipped after Recovery, which already restored the parent data from saved state. The
		// flag is cleared below, so it affects only this first Start.
		if( !isRecovery )
		{
			NorvaLixController2	parentBC	=	GetParentBattleController();
			if( parentBC )
			{
				BriterenPlayerBattleController2	playerBC	=	parentBC as BriterenPlayerBattleController2;
				if( playerBC )
				{
					parentSkillLevel	=	playerBC.skillLevel;
				}
				parentUnitType		=	parentBC.myUnitType;
				parentUnitName		=	parentBC.myGameObject.name;
				// The summon shares its parent's attack order, plus a sub-order the manager issues
				// for that parent order.
				SetAttackOrder( parentBC.GetAttackOrder() );
				if( NorvaLixManager.Instance )
				{
					int nextSummonOrder = NorvaLixManager.Instance.GetNextSummonSubAttackOrder( parentBC.GetAttackOrder() );
					this.SetSubAttackOrder( nextSummonOrder );
				}
				
				// With isParent, the link is dropped after the data is copied; GetAtkCriticalPower
				// then reads the top owner instead.
				if( isParent )
				{
					SetParentBattleController( null );
				}
			}
			
			startBullet();			//エンタースキルを実行
			
			if( enableEnemySearch )
			{
				DoSearch();            // 初期方向決め

				// Faces the found target, or otherwise a point 100 units ahead of the top owner
				// along its direction.
				if( isTargetPos )
				{
					FixedTargetLeftRightTransform( targetPos );
				}
				else
				{
					NorvaLixController2 topOwner = GoeSkillPoolManager.Instance.GetBattleController( GetTopOwnerID() );
					if( topOwner != null )
					{
						FixedTargetLeftRightTransform( topOwner.myTransform.position + topOwner.GetDirection() * 100f );
					}
				}
			}
		}
		isRecovery = false;
		
		velocityOldPosition = myTransform.position;

		SetMuteki( forceMuteki );

		if( floorCollider != null )
		{
			floorCollider.layer = 0;
			// Layer 0 OR 14 gives 14, so the floor collider ends up on layer 14.
			floorCollider.layer |= 14;
		}
    }

	protected override void Update()
	{
		base.Update();
		
		if( fixThePositionWhenStopOnGround && fixPositionFlag == false )
		{
			// During hit stop the measurement is frozen, but the last position below is still
			// updated.
			bool	updateMove = !( mySkillManager != null && mySkillManager.IsHitStop() );
			if( updateMove )
			{
				float	velocity	=	( myTransform.position - velocityOldPosition ).magnitude;
				// Moving less than 0.01 units since the last frame counts as stopped.
				if( velocity < 0.01f )
				{
					// velocityZeroTime is reset to 0 while moving, so the first stopped frame
					// records when the stop began.
					if( velocityZeroTime < 1.0f )
					{
						velocityZeroTime	=	Time.time;
					}
					else
					{
						// For example, with a measure time of 0.5 and a stop recorded at 10.0, at
						// 10.51 with at least one ground contact the unit is fixed for good,
						// because fixPositionFlag ends this check.
						if( Time.time > velocityZeroTime + fixThePositionMeasureTime &&
							onGroundCount > 0 )
						{
							fixPositionFlag	=	true;
							
							// Kinematic stops physics from moving it any further.
							myRigidbody.isKinematic	=	true;
							
							if( disableCollisionIfStopped )
							{
								disableCollisionFlag	=	true;
								SetColliderEnable( false );
							}
						}
					}
				}
				else
				{
					velocityZeroTime	=	0;
				}
			}
		}
		velocityOldPosition	=	myTransform.position;
			
				
		// The attach link is invalid when the transform is gone or the attached controller has
		// left battle. RunDestroy may be called every frame until the unit is Dead.
		if( destroyInvalidAttachLink )
		{
			if ( attachTransform == null )
			{
				RunDestroy();
			}
			else
			{
				NorvaLixController2 attachBC = GoeSkillPoolManager.Instance.GetBattleController( attachObjectId );
				if( attachBC && !attachBC.IsBattle() )
				{
					RunDestroy();
				}
			}
		}

		if( enableEnemySearch )
		{
			DoSearch();
		}
		
		if( dontUseGravity )
		{
			// Reapplied every frame rather than set once.
			myRigidbody.useGravity	=	false;
		}
	}
	
	void DoSearch()
	{
		if( enableEnemySearch == false )
		{
			return;
		}

		bool	executable = false;
		// Searching runs only in modes listed in searchMode, so with an empty list it never runs.
		for( int i = 0; i < searchMode.Length; ++i )
		{
			if( this.nowMode == searchMode[i] )
			{
				executable = true;
				break;
			}
		}
		if( executable == false )
		{
			return;
		}

		if( !string.IsNullOrEmpty( customSearchSkill ) )
		{
			DoCustomSearch();
		}
		else
		{
			DoNormalSearch();
		}
	}

	void DoNormalSearch()
	{
		// Summons of an enemy owner target players; otherwise they target enemies, or coins once
		// no enemy is alive.
		NorvaLix.UnitType unitType = NorvaLix.UnitType.Enemy;

		NorvaLixController2 topOwner = GoeSkillPoolManager.Instance.GetBattleController( GetTopOwnerID() );
		if( topOwner != null )
		{
			if( topOwner.myUnitType == NorvaLix.UnitType.Enemy )
			{
				unitType = NorvaLix.UnitType.Player;
			}
			else if( NorvaLixManager.Instance.CheckAliveEnemyCount() == 0 )
			{
				unitType = NorvaLix.UnitType.Coin;
			}
		}

		// Writes the inherited target fields directly; isTargetPos reports whether a point was
		// found.
		isTargetPos = searchTargetPoint( false, unitType, out targetPos, out targetR, out targetDist, out targetId );
	}

	void DoCustomSearch()
	{
		// Only one custom search runs at a time.
		if( isSearching )
		{
			return;
		}

		StartCoroutine( "StartCustomSearch" );
	}

	IEnumerator StartCustomSearch()
	{
		// The target is cleared before the skill runs, so any target present after the wait was
		// set during this search.
		targetPos = Vector3.zero;
		targetId = 0;
		targetDist = 0f;
		targetR = 0f;
		isTargetPos = false;

		GameObject obj = GoDirectSkill( customSearchSkill, false, false );
		GoeSkill2 skill = obj.GetComponent<GoeSkill2>();
		if( skill == null )
		{
			// Returns before isSearching is set, so the next frame tries again.
			yield break;
		}

		isSearching = true;
		// Waits for the skill's endTime; if no target was set meanwhile, the normal search fills
		// it in.
		yield return new WaitForSeconds( skill.endTime );
		if( !isTargetPos )
		{
			DoNormalSearch();
		}
		isSearching = false;
	}

	protected override void OnCollisionEnter( Collision collision )
	{
		base.OnCollisionEnter( collision );

		checkGround( collision, 1 );
	}
	
	protected void OnCollisionExit( Collision collision )
	{
		checkGround( collision, -1 );
	}
	
	void checkGround( Collision collision, int addcount )
	{
		// Counts current contacts with layer 0 objects, +1 on enter and -1 on exit, only until the
		// position is fixed.
		if( fixThePositionWhenStopOnGround && fixPositionFlag == false && collision.gameObject.layer == 0 )
		{
			onGroundCount	+=	addcount;
		}
	}

	public override void NotifyKill( int targetID, bool weak )
	{
		// Weak-point kills add to the parent player's score count; other parent types get nothing.
		if( weak )
		{
			BriterenPlayerBattleController2	playerBC	= GetParentBattleController() as BriterenPlayerBattleController2;
			if( playerBC )
			{
				playerBC.AddScoreWeakHitCount();
			}
		}
	}
	
	public override void NotifyHitDamage( int targetID, float alldamage, float turedamage, bool weak )
	{
		// Weak-point hits credit the parent player the same way as weak-point kills.
		if( weak )
		{
			BriterenPlayerBattleController2	playerBC	= GetParentBattleController() as BriterenPlayerBattleController2;
			if( playerBC )
			{
				playerBC.AddScoreWeakHitCount();
			}
		}
	}

	// スキル中攻撃が当たったかどうか。isSkillHitがtrueならば、消滅時に技を出さない
	public override bool IsSkillHit()
	{
		return isSkillHit;
	}
	
	// スキル中ターゲットが補足できていたかどうか。trueならば、消滅時に必殺技へのスコア加算をする
	public override bool IsSkillSearchTarget()
	{
		return isSearchTarget;
	}

	public override void GoNormalSkill()
	{
		// The skill index is level minus one, so level 1 uses index 0. The skill fires only from
		// battle turn skillStartTurn onward.
		SetNormalSkillNowIndex( parentSkillLevel - 1 );

		if ( GetBattleTurn() >= skillStartTurn )
		{
			GoNormalSkillNowIndex();
		}
	}
	
	public void SetSubAttackOrder( int suborder )
	{
		subAttackOrder	=	suborder;
	}

	public int GetSubAttackOrder()
	{
		return subAttackOrder;
	}
	
	public void SetParentUnityType( NorvaLix.UnitType ptype )
	{
		parentUnitType	=	ptype;
	}
	
	public NorvaLix.UnitType GetParentUnitType()
	{
		return	parentUnitType;
	}

	public bool CheckDestroy()
	{
		// A count of 0 or less disables turn-based destruction; with 3 it returns true from battle
		// turn 3 on.
		if ( destroyTurnCount > 0 && GetBattleTurn() >= destroyTurnCount )
		{
			return true;
		}
		return false;
	}

	public void SetRecoveryFlag()
	{
		isRecovery = true;
	}

	public void RunDestroy()
	{
		if ( GetNowMode() == NorvaLix.CharaMode.Dead )
		{
			return;
		}

		StartCoroutine( startDead() );
	}
	private IEnumerator startDead()
	{
		// Waits until any running skill interval ends before dying.
		while ( IsRunning() && IsSkillInterval() )
		{
			yield return new WaitForEndOfFrame();
		}
		// Several RunDestroy calls can start this coroutine; the first to get here sets Dead, and
		// the rest stop at this check.
		if ( GetNowMode() == NorvaLix.CharaMode.Dead )
		{
			yield break;
		}
		SetNowMode( NorvaLix.CharaMode.Dead );
		// The dead skill fires destroySkillDelayTime seconds after the mode becomes Dead.
		yield return new WaitForSeconds( destroySkillDelayTime );
		GoDeadSkill();
	}
	
	public void SetCopyWeaponFlag( bool sw )
	{
		parentCopyWeapon	=	sw;
	}

	public int GetParentSkillLevel()
	{
		return	parentSkillLevel;
	}
	
	public void Resume( string key )
	{
		NorvaLixResume bres = NorvaLixResume.Instance;

		// Every entry uses the key plus a fixed suffix, and Recovery reads back the same suffixes.
		bres.SetString( key + "assetPath", myAssetPath );
		bres.SetInt( key + "suborder", subAttackOrder );
		bres.SetInt( key + "parentType", (int)parentUnitType );
		bres.SetInt( key + "parentSkillLv", parentSkillLevel );
		bres.SetString( key + "parentUnitName", parentUnitName );
		bres.SetBool( key + "parentCopyWeapon", parentCopyWeapon );
		bres.SetInt( key + "layer", myGameObject.layer );
		bres.SetInt( key + "atkPower", (int)atkPower );
		bres.SetInt( key + "attribute", (int)attributeType );
		bres.SetBool( key + "fixPositionFlag", fixPositionFlag );
		bres.SetBool( key + "disableCollisionFlag", disableCollisionFlag );
		bres.SetFloat( key + "scl", myTransform.localScale.x );
		// The attachment is saved as the attached controller's object name and node name, and only
		// when that controller is found.
		if( attachTransform && attachObjectId != 0 )
		{
			string nodeName = attachTransform.name;
			NorvaLixController2 attachBC = GoeSkillPoolManager.Instance.GetBattleController( attachObjectId );
			if ( attachBC )
			{
				bres.SetString( key + "attachObjectName", attachBC.name );
				bres.SetString( key + "attachNodeName", nodeName );
			}
		}
	}
	
	public void Recovery( string key )
	{
		NorvaLixResume bres = NorvaLixResume.Instance;

		subAttackOrder = bres.GetInt( key + "suborder" );
		parentUnitType = (NorvaLix.UnitType)bres.GetInt( key + "parentType" );
		parentSkillLevel = bres.GetInt( key + "parentSkillLv" );
		parentUnitName = bres.GetString( key + "parentUnitName" );
		parentCopyWeapon = bres.GetBool( key + "parentCopyWeapon" );
		myGameObject.layer = bres.GetInt( key + "layer" );
		atkPower = bres.GetInt( key + "atkPower" );
		attributeType = (NorvaLix.AttributeType)bres.GetInt( key + "attribute" );
		fixPositionFlag = bres.GetBool( key + "fixPositionFlag" );
		disableCollisionFlag = bres.GetBool( key + "disableCollisionFlag" );
		float scl = bres.GetFloat( key + "scl" );
		// A unit that was fixed, or had collisions off at save time, is put back into that state.
		if ( fixPositionFlag )
		{
			myRigidbody.isKinematic = true;
		}
		if ( disableCollisionFlag )
		{
			SetColliderEnable( false );
		}
		// The parent is found again by its avatar name, and its id becomes the top owner id.
		if ( !string.IsNullOrEmpty( parentUnitName ) )
		{
			BriterenAvatar	parentAvatar	=	GoeAvatarManager.Instance.GetAvatar( parentUnitName, false );
			if ( parentAvatar )
			{
				NorvaLixController2 parentBC = parentAvatar.GetBattleController();
				if ( parentBC )
				{
					SetParentBattleController( parentBC );
					mySkillManager.SetTopOwnerID( parentBC.GetID() );
				}
				if ( parentCopyWeapon )
				{
					copyWeapon( parentAvatar );
				}
			}
		}
		if ( myAvatar )
		{
			// Scale is clamped to 0.5–10; for example, a saved 12 becomes 10.
			scl = Mathf.Clamp( scl, 0.5f, 10.0f );
			myAvatar.SetScale( scl );
		}
		string attachObjectName = bres.GetString( key + "attachObjectName" );
		string attachNodeName = bres.GetString( key + "attachNodeName" );
		
		if( !string.IsNullOrEmpty( attachNodeName ) && !string.IsNullOrEmpty( attachObjectName ) )
		{
			BriterenSkillManager2 skillmanager = GoeSkillPoolManager.Instance.GetSkillManager( attachObjectName );
			if( skillmanager )
			{
				BriterenAvatar attachAvatar = skillmanager.GetAvatar();
				if ( attachAvatar )
				{
					Transform node = attachAvatar.GetNode( attachNodeName );
					int id = skillmanager.GetID();
					// Reattached only when the node exists and the skill manager has a non-zero
					// id.
					if( node && id != 0 )
					{
						AttachNode( node, id );
					}
				}
			}
		}
	}
	
	public override void LateRecovery( string key )
	{
		base.LateRecovery( key );
		// Recovery set the parent link, so isParent drops it again here, as Start would.
		if ( isParent )
		{
			SetParentBattleController( null );
		}
	}

	void startBullet()
	{
		if ( !string.IsNullOrEmpty( enterSkillName ) )
		{
			// The current direction mode is captured now and restored at the end of the frame,
			// after the enter skill has started in Free mode.
			StartCoroutine( revivalDirMode( GetDirMode() ) );

			SetDirMode( NorvaLix.DirMode.Free, true );
			GoEnterSkill();
		}
	}
	
	IEnumerator revivalDirMode( NorvaLix.DirMode dirMode )
	{
		yield return new WaitForEndOfFrame();
		SetDirMode( dirMode, false );
	}

	void copyWeapon( BriterenAvatar ownerAva )
	{
		BriterenAvatar meAva = GetAvatar();
		Renderer mr = null;
		MeshFilter mf = null;
		if ( meAva )
		{
			GoeAvatarBody body = meAva.GetAvatarBody();
			if ( body && body.myRenderers != null && body.myRenderers.Length > 0 )
			{
				// Only the first body renderer receives the weapon's look.
				mr = body.myRenderers[0];
				mf = mr.GetComponent< MeshFilter >();
			}
		}
		Renderer weaponMr = null;
		MeshFilter weaponMf = null;
		if ( ownerAva )
		{
			GameObject equipObj = ownerAva.GetNormalEquipObject();
			if ( equipObj )
			{
				weaponMr = equipObj.GetComponent< Renderer >();
				weaponMf = equipObj.GetComponent< MeshFilter >();
			}
		}

		// Material and mesh are copied only when both sides have a renderer and a mesh filter.
		if ( mr && mf && weaponMr && weaponMf )
		{
			mr.material = weaponMr.material;
			mf.mesh = weaponMf.mesh;
		}
	}
	
	protected override GoeDamageData execDamage( NorvaLixController2 topAssailantBc, float alldamage, float attributeDamage, NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, GoeCriticalData criticalData, 
		bool damageBuffBreak, NorvaLix.BuffType blockBuffType, bool allowReflect, NorvaLixDamageGUI.AnimeType animeTypeDamageGUI, bool nonStopRevival, int modifiedHpPower )
	{
		// When reflection is allowed and possible, it is forced; otherwise damageBuffBreak is
		// turned off for the base call.
		if( allowReflect && EnableReflectDamage( topAssailantBc ) )
		{
			ReflectDamage( topAssailantBc, alldamage, true );
		}
		else
		{
			damageBuffBreak	=	false;
		}
		return base.execDamage(topAssailantBc, alldamage, attributeDamage, damageTarget, hitpos, weak, criticalData, damageBuffBreak, blockBuffType, allowReflect, animeTypeDamageGUI, nonStopRevival, modifiedHpPower);
	}
	
	protected override void ReflectDamage( NorvaLixController2 assailantBC, float damage, bool forceExec )
	{
		if ( assailantBC == null )	{	return;	}
		
		if ( forceExec == false )
		{
			// Without forcing, reflection needs the DamageReflect buff, positive damage and a
			// reflectable assailant.
			if( GetBuff( NorvaLix.BuffType.DamageReflect ) == null )	{	return;	}
			if( damage <= 0 )	{	return;	}
			ValidateAssailantBC( ref assailantBC );
			bool reflectable = EnableReflectDamage( assailantBC );
			if ( !reflectable )
			{
				return;
			}
		}
		
		float	reflectRate	=	GetDamageReflectRate( assailantBC );
		float	tmpDamage	=	damage * reflectRate;
		// Reflected damage is tmp²/(tmp+defence). For example, damage 100, rate 0.5 and defence 50
		// give tmp 50 and reflect 2500/100 = 25, before ReduceReflectDamage.
		float	reflect		=	tmpDamage * tmpDamage / ( tmpDamage + assailantBC.GetDefPower() );
		reflect				=	ReduceReflectDamage( assailantBC, reflect );
		
		assailantBC.AddDamage(null, reflect, assailantBC.attributeType, NorvaLix.PartsType.Body,
					assailantBC.GetTargetPoint(), false, 1.0f, null, 10000, true, false, true, NorvaLix.AttackFeature.None, false );
		
		NotifyReflectDamage();
	}
	
	public override void HpRecovery(int useid, float recoveryRitu, Vector3 hitpos, GoeCriticalData criticalData)
	{
		// A forced-muteki summon cannot be healed, whether by rate or by value.
		if ( forceMuteki )
		{
			return;
		}
		base.HpRecovery( useid, recoveryRitu, hitpos, criticalData );
	}
	
	public override void HpRecoveryValue(int useid, float recoveryValue, Vector3 hitpos, GoeCriticalData criticalData)
	{
		if ( forceMuteki )
		{
			return;
		}
		base.HpRecoveryValue( useid, recoveryValue, hitpos, criticalData );
	}

	public override int GetAtkCriticalPower()
	{
		// An isParent summon has dropped its parent link, so it uses its top owner's critical
		// power when that owner is found.
		if ( isParent )
		{
			NorvaLixController2 ownerBC = GoeSkillPoolManager.Instance.GetBattleController( GetTopOwnerID() );
			if ( ownerBC != null )
			{
				return ownerBC.GetAtkCriticalPower();
			}
		}
		return base.GetAtkCriticalPower();
	}
}
