/*
 * Runs a sphere-shaped hit check on every RunElement call and spawns a hit skill on each target it
 * accepts. The sphere is centred on this transform, and its radius is hitRadius times the parent
 * manager's skill scale. OverlapSphere results are filtered and turned into per-frame candidates
 * in id2hit and id2weak through AddHitDict. The candidates are then handled in SortZenletor order
 * by hit, which runs target checks, can redirect the hit to a parent controller, and launches the
 * skill through the target's own skill manager. id2end persists across frames, so each body is hit
 * once until SetupElement or RepeatElement clears it. When useExCustomSkillInfo is on,
 * GetExSkillInfo picks the skill names and attack rate by battle turn and skill level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// BriterenSkillHitElementをいつくみあわあせたclassです。
/// </summary>
[RequireComponent( typeof( GoeObjectTracer2 ) )]
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Hit/BriterenSkillSphereHitElement2")]
public class BriterenSkillSphereHitElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// One entry of exSkillInfos; once GetExSkillInfo selects it, its names and rate replace the
	/// element-level ones in GetRunSkillName and GetAtkPowerRate.
	/// </summary>
	[System.Serializable]
	public class ExSkillInfo
	{
		public string		normalHitSkillAssetName;		//!< 当たった時に発生させるスキル名
		public string		weakHitSkillAssetName;			//!< 当たった時に発生させるスキル名
		public float		atkPowerRate				= 1.0f;	//!< 攻撃力倍率
	}
	
	/// <summary>
	/// Chooses which battle controller GetMyBattleTurn reads the turn and skill level from:
	/// parentBattleController or the top owner's controller.
	/// </summary>
	public enum ExCustomInfoTarget
	{
		Parent		=	0,
		TopOwner	=	1,
	}

	/// <summary>
	/// Half-width of the random jitter that hit adds on Y and Z to the spawn position; X is never
	/// jittered.
	/// </summary>
	const float YZ_RANDOM_LENGTH = 0.5f;

	/// <summary>
	/// Scaled by the parent manager's skill scale both in RunElement and in the gizmo, so the drawn
	/// sphere matches the real query.
	/// </summary>
	public float				hitRadius					= 3.0f;							//!< 当たり半径
	public NorvaLix.LinkMode	linkMode;													//!< リンクモード
	public string				linkNodeName;												//!< リンクノード名
	public float				atkPowerRate				= 1.0f;							//!< 攻撃力倍率
	public string				normalHitSkillAssetName;									//!< 当たった時に発生させるスキル名
	public string				weakHitSkillAssetName;										//!< 当たった時に発生させるスキル名

	public bool					useExCustomSkillInfo		= false;						//!< 追加攻撃情報を使用するかどうか
	public ExCustomInfoTarget	exCustomInfoTarget			= ExCustomInfoTarget.Parent;	//!< 情報のCustomInfo元（自分 or TopOwner）
	/// <summary>
	/// Stride of exSkillInfos per turn: the index is (turn-1)*exCustomBattleTurnAddCount +
	/// (skilllv-1), so each turn owns this many consecutive skill-level slots.
	/// </summary>
	public int					exCustomBattleTurnAddCount	= 5;							//!< 追加攻撃参照用のターンカウント
	/// <summary>
	/// Turns above this value are clamped to it before the index is built, so later turns reuse the
	/// last turn's slots.
	/// </summary>
	public int					exCustomMaxBattleTurn		= 1;							//!< 追加攻撃参照用のターンカウントのターン数の限界
	public BriterenSkillSphereHitElement2.ExSkillInfo[]	exSkillInfos;							//!< 追加攻撃情報（１ターン目から順番に積んでいく）

	public NorvaLix.HitSkillPos hitSkillPosition	= NorvaLix.HitSkillPos.HitColliderOrigin;//!< 衝突したキャラのどこをSkillの位置とするか？
	
	/// <summary>
	/// Per-frame candidates keyed by the rigidbody GameObject's instance ID; hit averages the
	/// Vector4's x,y and z,w pairs. It is cleared at the start and end of every RunElement.
	/// </summary>
	protected Dictionary< int, Vector4 >		id2hit			= new Dictionary< int, Vector4 >();
	/// <summary>
	/// Per-frame collider that HitFind recorded for an ID; hit passes it on as weakcol for
	/// weak-point lookup and HitPoint placement.
	/// </summary>
	protected Dictionary< int, Collider >		id2weak			= new Dictionary< int, Collider >();
	/// <summary>
	/// IDs already handled; unlike the other two dictionaries it survives between frames, which is
	/// what limits each body to one hit until reset.
	/// </summary>
	protected Dictionary< int, bool >			id2end			= new Dictionary< int, bool >();

	/// <summary>
	/// ヒット対象の特徴
	/// </summary>
	[HideInInspector]
	public NorvaLix.UnitFeature	hitTargetFeature				= 0;
	
	/// <summary>
	/// 無視するヒット対象の特徴
	/// </summary>
	[HideInInspector]
	public NorvaLix.UnitFeature	ignoreHitTargetFeature			= 0;
	
	/// <summary>
	/// 自分の発生源のエリアにいるかどうか
	/// </summary>
	[SerializeField]
	protected bool					ignoreSkillOwner;

	public BriterenSkillLayerTarget		hitCustomTarget;					//!< スキルのヒット層が対象とするスキルとは違うもの
	
	/// <summary>
	/// 発生出力用トレーサースクリプト
	/// </summary>
	[HideInInspector]
	public GoeObjectTracer2			myTracerScr;

	protected override void editorSetup()
	{
		base.editorSetup();
		// The tracer is cached here because SetupElement binds it to the avatar; the layer is
		// forced to a fixed value.
		myTracerScr	= GetComponent<GoeObjectTracer2>();
		gameObject.layer = 27;
	}

	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		// The two element-level names are added as they are; ex entries are added only when
		// non-empty and not already in the list.
		abnames.Add( normalHitSkillAssetName );
		abnames.Add( weakHitSkillAssetName );
		if( exSkillInfos != null )
		{
			for( int i = 0; i < exSkillInfos.Length; i++ )
			{
				BriterenSkillSphereHitElement2.ExSkillInfo exInfo = exSkillInfos[ i ];
				if( !string.IsNullOrEmpty( exInfo.normalHitSkillAssetName ) &&
				   !abnames.Contains( exInfo.normalHitSkillAssetName ) )
				{
					abnames.Add( exInfo.normalHitSkillAssetName );
				}
				
				if( !string.IsNullOrEmpty( exInfo.weakHitSkillAssetName ) &&
				   !abnames.Contains( exInfo.weakHitSkillAssetName ) )
				{
					abnames.Add( exInfo.weakHitSkillAssetName );
				}
			}
		}
	}

	void OnDrawGizmos()
	{
		// Blue while ended or idle, yellow while the check is live.
		if( endFlag || !IsRunning() )
		{
			Gizmos.color	= Color.blue;
		}
		else
		{
			Gizmos.color 	= Color.yellow;
		}

		float skillScale	= 1.0f;
		if( parentSkillManagerScr )
		{
			skillScale = parentSkillManagerScr.GetSkillScale();
		}
		Gizmos.DrawWireSphere( transform.position, hitRadius * skillScale );
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// BriterenSkillBaseElementのSetup追加条件
	/// </summary>
	public override void SetupElement()
	{
		// Clearing all three dictionaries lets a reused element hit every target again from the
		// start.
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();

		if( parentSkillManagerScr != null )
		{
			if( myTracerScr && parentSkill && parentSkillManagerScr )
			{
				// Binds the tracer so this transform follows the avatar's link node according to
				// linkMode; RunElement then reads myTransform.position as the sphere centre.
				myTracerScr.SetTraceTarget( parentSkillManagerScr.GetAvatar(), myTransform, linkMode, linkNodeName, false, 0.0f, false );
			}

			// Must run before GetMask and hit, because both consult hitCustomTarget.
			hitCustomTarget.Init( parentSkillManagerScr.GetGameObject() );
		}
	}

	/// <summary>
	/// BriterenSkillBaseElementのUpdate追加の条件
	/// </summary>
	public override void RunElement()
	{
		// While onceFlag or recoveryFlag is set, only the per-frame dictionaries are emptied;
		// id2end is kept, so bodies hit earlier stay excluded afterwards.
		if( onceFlag ||
		   recoveryFlag )
		{
			id2hit.Clear();
			id2weak.Clear();
			return;
		}
		
		Vector3		pos				=	myTransform.position;
		id2hit.Clear();
		id2weak.Clear();

		float		skillScale		=	1.0f;
		if( parentSkillManagerScr )
		{
			skillScale = parentSkillManagerScr.GetSkillScale();
		}
		
		int			mask			= GetMask();

		Collider[] hitInfo = Physics.OverlapSphere( pos, hitRadius * skillScale, mask );
		if( hitInfo != null && hitInfo.Length > 0 )
		{
			for( int i = 0 ; i < hitInfo.Length ; ++i )
			{
				Collider col        =  hitInfo[i];

				// ギミックトリガーチェック
				if ( CheckGimmickTrigger( col ) )
				{
					continue;
				}
				
				// The ID comes from the attached rigidbody's GameObject, so colliders without one
				// are skipped, and several colliders on one body collapse into a single candidate.
				if( col.attachedRigidbody == null )
				{
					continue;
				}
				
				// This same ID is the key that GoeSkillPoolManager.GetSkillManager resolves in
				// hit.
				int			colid   =  col.attachedRigidbody.gameObject.GetInstanceID();
				
				//目標のIDを指定されている場合は
				if ( parentSkill.hitTargetID != 0 && colid != parentSkill.hitTargetID )
				{
					// A non-zero hitTargetID limits hits to that one body; zero accepts any body.
					continue;
				}
				
				// 二回ヒットするのを禁止する
				if( id2end.ContainsKey( colid ) == false )
				{
					int  collayer  = col.gameObject.layer;
					// AddHitDict is the override point where subclasses can reject a candidate
					// before it reaches id2hit.
					AddHitDict( colid, col, collayer, mask );
				}
			}
		}
		
		// ヒットの処理を行う
		if( id2hit.Count > 0 )
		{
			// Hits are processed in the order SortZenletor returns, not the order OverlapSphere
			// found them.
			List<int> idlst = SortZenletor( id2hit );

			// IDs already ended are skipped here, but every listed ID is still marked ended below,
			// so a target that hit() rejects is not retried until a reset.
			foreach( int id in idlst )
			{
				if( id2end.ContainsKey( id ) == false )
				{
					if( id2weak.ContainsKey( id ) )
					{
						hit( id, id2weak[ id ], id2hit[ id ] );
					}
					else 
					{
						hit( id, null, id2hit[ id ] );
					}
				}
				id2end[ id ] = true;
			}
		}
		
		// Emptying again here means the parent lookups inside hit only ever see the current
		// frame's candidates.
		id2hit.Clear();
		id2weak.Clear();
	}
	
	/// <summary>
	/// スキルがループしたら呼ばれるメソッド
	/// </summary>
	public override void RepeatElement()
	{
		// Called when the skill loops; clearing id2end allows every body to be hit again on the
		// next pass.
		id2hit.Clear();
		id2end.Clear();
	}

	protected virtual int GetMask()
	{
		// The parent skill's hit layer is replaced entirely, not combined, when hitCustomTarget
		// carries data.
		int  mask  =  parentSkill.GetHitLayer();
		//ヒット対象化スキルの場合は
		if( hitCustomTarget.useData )
		{
			mask = hitCustomTarget.GetHitLayer();
		}

		return mask;
	}

	protected virtual void AddHitDict( int id, Collider col, int collayer, int mask )
	{
		// Delegates to the shared HitFind, which fills id2hit and id2weak for this element's
		// position and hitSkillPosition.
		BriterenSkillHitElement2.HitFind( id, col, collayer, myTransform.position, hitSkillPosition, id2hit, id2weak);
	}

	protected void hit( int id, Collider weakcol, Vector4 hitarea )
	{
		// Fallback position for HitPoint: X is 0, Y is the midpoint of z and w, and Z is the
		// midpoint of x and y; for example, (1,3,2,4) gives (0,3,2).
		Vector3  pos  = new Vector3( 0.0f,
									(hitarea.z + hitarea.w) * 0.5f,
									(hitarea.x + hitarea.y) * 0.5f );

		float	atkrate	= 1.0f;

		// A body with no registered skill manager, or a manager with no battle controller, gets no
		// hit.
		BriterenSkillManager2  skillmgr  =  GoeSkillPoolManager.Instance.GetSkillManager( id );
		if( skillmgr == null )
		{
			return;
		}

		NorvaLixController2  target  =  skillmgr.GetBattleController();
		if( target == null )
		{
			return;
		}

		if( ignoreSkillOwner && target.GetID() == parentBattleController.GetID() )
		{
			return;
		}
		if( target.IsSkillHit() == false )
		{
			return;
		}
		
		// ヒット対象化スキルは
		if( hitCustomTarget.CheckHitBattleController(target) == false )
		{
			return;
		}
		
		// Targets in these modes are never hit.
		switch( target.GetNowMode() )
		{
			case NorvaLix.CharaMode.None:
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.ShotWait:
			case NorvaLix.CharaMode.RouletteWait:
				return;
		}
		
		// The target must match hitTargetFeature, and a non-zero ignoreHitTargetFeature excludes
		// any target that matches it.
		if( target.CheckFeature( hitTargetFeature ) == false )
		{
			return;
		}
		
		if( ignoreHitTargetFeature != 0 && target.CheckFeature( ignoreHitTargetFeature ) )
		{
			return;
		}
		
		if( target )
		{
			// A child controller's hit is redirected to its parent: the ID and manager become the
			// parent's, and the weak collider is looked up again under the parent's ID.
			NorvaLixController2  parent  = target.GetParentBattleController();
			if( parent )
			{
				skillmgr	= parent.GetSkillManager();
				id			= skillmgr.GetID();

				
				if( id2weak.ContainsKey( id ) )
				{
					weakcol = id2weak[ id ];
				}
				else
				{
					weakcol = null;
				}
				
				// If the parent is itself a candidate this frame, it is hit on its own turn in the
				// loop, so this redirected hit is dropped.
				if( id2hit.ContainsKey( id ) )
				{
					return;
				}
				
				if( id2end.ContainsKey( id) )
				{
					return;
				}
			}
		}
		
		// Marks the final, possibly redirected ID, so further children of the same parent in the
		// same frame are skipped.
		id2end[ id ]  =  true;

		if ( skillmgr )
		{	
			NorvaLix.PartsType	parts = NorvaLix.PartsType.Body;
			
			bool weakpoint		= false;
			// A weak-point component supplies atkrate and the damaged part; only a WeakDamagePoint
			// switches to the weak-hit skill name.
			if( weakcol != null )
			{
				BriterenAvatarWeakPoint weak = skillmgr.GetWeakPoint( weakcol );
				if( weak )
				{
					atkrate = weak.atkPowerRate;
					parts   = weak.damagePartsTarget;
					if( weak.pointType == NorvaLix.PointType.WeakDamagePoint )
					{
						weakpoint = true;
					}
				}
			}
			
			string skillName = GetRunSkillName( weakpoint );
			int		id2	= 0;
			if( parentSkillManagerScr )
			{
				id2 = parentSkillManagerScr.GetID();
			}

			// The skill's base power is multiplied by the element rate; for example, 100 * 1.5
			// gives 150. The weak-point atkrate is passed separately.
			float	atkPower	= parentSkill.GetSkillAtkPower() * GetAtkPowerRate( target );
			int		criPower	= parentSkill.GetSkillCriticalPower();
			int		hitPower	= parentSkill.GetSkillHitRitu();

			Vector3    worldpos		=	myTransform.position;
			Quaternion worldrot		= 	myTransform.rotation;
			
			// HitColliderOrigin keeps this element's position; HitCharacterCenter uses the target
			// avatar's target point; HitPoint uses the closest bounds point on the weak collider,
			// or the hitarea midpoint when there is none.
			switch( hitSkillPosition )
			{
			case NorvaLix.HitSkillPos.HitColliderOrigin:
				break;
			case NorvaLix.HitSkillPos.HitCharacterCenter:
				if( skillmgr.myAvatar )
				{
					worldpos = skillmgr.myAvatar.GetTargetPoint();
				}
				break;
			case NorvaLix.HitSkillPos.HitPoint:
				if( weakcol != null )
				{
					pos = weakcol.ClosestPointOnBounds( myTransform.position );
				}
				worldpos = pos;
				break;
			}

			// Each coordinate is drawn in -0.5..0.5, so repeated hits on one spot spread slightly
			// on Y and Z.
			Vector3 rndpos = new Vector3( 0.0f,
									Random.Range( -YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH ) ,
									Random.Range( -YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH ) );

			worldpos += rndpos;

			// Runs on the target's skill manager, carrying this manager's ID as id2 and the top
			// owner ID.
			GameObject skill = skillmgr.ExecParallelAssetPoolSkill( worldpos, worldrot, GetTopOwnerID(), id2, skillName, atkPower, parentSkill.GetSkillAtkAttribute(), parts, weakpoint, atkrate, criPower, hitPower, 0, recoveryFlag );
			
			parentSkill.NotifyHit( id );
		}
	}

	/// <summary>
	/// 攻撃倍率を取得する
	/// </summary>
	/// <returns>倍率</returns>
	protected virtual float GetAtkPowerRate( NorvaLixController2 bc )
	{
		// The ex entry's rate wins only when ex info is enabled and an entry exists for the
		// current turn and level; otherwise atkPowerRate is used.
		if( useExCustomSkillInfo )
		{
			ExSkillInfo info = GetExSkillInfo();
			if( info != null )
			{
				return info.atkPowerRate;
			}
		}
		
		return atkPowerRate;
	}

	/// <summary>
	/// 動作するスキル名を取得する
	/// </summary>
	/// <returns>Skill名</returns>
	/// <param name="weakpoint">Weakpointかどうか</param>
	protected virtual string GetRunSkillName( bool weakpoint )
	{
		// Same fallback as GetAtkPowerRate; when an ex entry is found, its name is returned even
		// if it is empty.
		if( useExCustomSkillInfo )
		{
			ExSkillInfo info = GetExSkillInfo();
			if( info != null )
			{
				if( weakpoint )
				{
					return info.weakHitSkillAssetName;
				}
				else
				{
					return info.normalHitSkillAssetName;
				}
			}
		}

		if( weakpoint )
		{
			return weakHitSkillAssetName;
		}
		else
		{
			return normalHitSkillAssetName;
		}
	}

	/// <summary>
	/// 自身のオーナーのバトル回数とスキルレベルを取得する
	/// </summary>
	/// <param name="turn">ターン数</param>
	/// <param name="skilllv">スキルレベル</param>
	protected void GetMyBattleTurn( out int turn, out int skilllv )
	{
		// Both stay 1 when no controller is found. Players give their own skill level and summons
		// their parent's; other unit types keep level 1.
		turn = 1;
		skilllv = 1;
		
		NorvaLixController2 bc = null;
		if( exCustomInfoTarget == ExCustomInfoTarget.Parent )
		{
			bc = parentBattleController;
		}
		else if( exCustomInfoTarget == ExCustomInfoTarget.TopOwner )
		{
			bc = GetTopOwnerBattleController();
		}
		if( bc )
		{
			turn = bc.GetBattleTurn();
			if( bc.myUnitType == NorvaLix.UnitType.Player )
			{
				BriterenPlayerBattleController2 p = bc as BriterenPlayerBattleController2;
				if( p )
				{
					skilllv = p.GetSkillLevel();
				}
			}
			else if( bc.myUnitType == NorvaLix.UnitType.Summon )
			{
				BriterenSummonBattleController2 s = bc as BriterenSummonBattleController2;
				if( s )
				{
					skilllv = s.GetParentSkillLevel();
				}
			}
		}
	}

	/// <summary>
	/// 使用する追加攻撃情報を取得する
	/// </summary>
	/// <returns>追加攻撃情報</returns>
	protected BriterenSkillSphereHitElement2.ExSkillInfo GetExSkillInfo()
	{
		if( exSkillInfos == null )
		{
			return null;
		}

		int turn = 1;
		int skilllv = 1;
		GetMyBattleTurn( out turn, out skilllv );

		// Worked example with exCustomBattleTurnAddCount 5 and skill level 4: if the max is 1,
		// turn 3 is clamped to 1 and the index is 0*5+3 = 3; if the max is 2, turn 3 becomes 2 and
		// the index is 1*5+3 = 8.
		turn = Mathf.Min( turn, exCustomMaxBattleTurn );

		turn = Mathf.Max( turn - 1, 0 );
		skilllv = Mathf.Max( skilllv - 1, 0 );

		int infoIndex = ( turn * exCustomBattleTurnAddCount ) + skilllv;
		// An index past the array yields null, so callers fall back to the element-level values.
		if( infoIndex < exSkillInfos.Length )
		{
			return exSkillInfos[ infoIndex ];
		}

		return null;
	}
}
