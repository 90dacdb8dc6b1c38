/*
 * Makes a pet character follow its master player in battle, either gliding toward an offset stand
 * position (Flow) or walking along the floor while handling holes, walls and slopes (Ground). Each
 * Update calls FollowMaster unless following is paused. FollowMaster compares the pet with a stand
 * position built from the master's position, facing and mode, then idles or moves. Ground movement
 * is a small state machine in moveState driven by physics queries against blockLayers. Jumps,
 * falls, rises and forced moves run as coroutines guarded by busy flags, which the per-frame
 * checks read so they skip work while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoePetBattleController")]
[ExecuteInEditMode]
public class GoePetBattleController : NorvaLixController2 
{
	/// <summary>
	/// Limit on the scale GetHitAngle returns: a hit below it counts as a climbable slope, a hit
	/// above it as a wall or a floor too steep to stand on.
	/// </summary>
	private const float SLOPE_MAX_ANGLE = 80f;

	//コルーチン名
	private const string _JumpBlock = "JumpBlock";
	private const string _FallToGround = "FallToGround";
	private const string _RiseOnCollider = "RiseOnCollider";
	private const string _JumpHole = "JumpHole";
	/// <summary>
	/// EndWait stops the forced move by this name, which works because WaitForceMove starts it
	/// through the string overload of StartCoroutine.
	/// </summary>
	private const string _ExecWaitMoving = "ExecWaitMoving";

	/// <summary>
	/// Flow glides toward the stand offset with no floor checks; Ground keeps to floors and runs
	/// the hole, wall and slope handling.
	/// </summary>
	public enum MoveType
	{
		Flow	= 1,	//相対位置を維持
		Ground	= 2,	//地上Mapから移動しない
	}

	/// <summary>
	/// Debug sphere that shows for lifeTime seconds, counted only on frames where Draw actually
	/// draws. A zero pos is treated as unset: it is not drawn and its timer does not advance.
	/// </summary>
	public class GizInfo
	{
		public Vector3 pos = Vector3.zero;
		public Color col = Color.blue;
		private float drawTime = 0f;
		private float lifeTime = 5f;

		public void Draw()
		{
			if( pos == Vector3.zero ){ return; }

			if( IsEnd() ){ return; }

			Gizmos.color = col;
			Gizmos.DrawSphere( pos, 0.5f );
			drawTime += Time.deltaTime;
		}

		public bool IsEnd()
		{
			return ( drawTime > lifeTime );
		}
	}

	//プレイヤーの情報
	public BriterenPlayerBattleController2 masterBattleController = null;

	//フォローを開始しないフラグ
	[System.NonSerialized()]
	private bool dontFollow = false;

	//プレイヤーからのオフセット位置
	public Vector3 offsetStandPos = new Vector3( 0f, 1f, -2f );
	public Vector3 offsetWinPos = new Vector3( 0f, 3f, 0f );

	/// <summary>
	/// Run and Stop are re-evaluated on every MoveGround call. AvoidBlock, AvoidHole and Wait
	/// persist across frames until EndJumpBlock, the end of JumpHole, RunForward's failure branch
	/// or IdleByMaster sets Stop.
	/// </summary>
	private enum MoveState : int
	{
		Stop		= 0,	//移動中断
		Run			= 1,	//移動中
		AvoidBlock	= 2,	//障害物回避中

		AvoidHole		= 3,
		Wait			= 4,
	}
	private MoveState moveState = MoveState.Stop;

	//流し用スキルの名前
	public string movingSkillName = string.Empty;

	/// <summary>
	/// Filled lazily by StopMoveSkill and compared with the running skill's name.
	/// </summary>
	[System.NonSerialized()]
	private string movingSkillName4Stop = string.Empty;

	//フォロー停止の位置を記録
	private Vector3 followStopPos = Vector3.zero;

	private enum BlockType
	{
		None	= 0,
		Wall	= 1,
		Slope	= 2,
	}
	//障害物の情報
	private RaycastHit blockHitInfo;
	private int blockID = 0;
	private bool isJumping = false;

	/// <summary>
	/// Busy flags set by the movement coroutines. IsArrived, MoveGround, AvoidHole and
	/// AdjustVerticalPosition return early while they are set, so two movements don't drive the
	/// position at once.
	/// </summary>
	private bool isFalling = false;
	private bool isHoleJumping = false;
	private bool isRising = false;
	private bool isWaiting = false;

	/// <summary>
	/// Set by RedyForWinningRun. While true, MoveGround only calls RunForward, and the slope, floor
	/// and height adjustments are skipped. IdleByMaster clears it unless the master is in Win mode.
	/// </summary>
	public bool freezeHeight = false;

	public MoveType moveType = MoveType.Flow;

	//移動判定距離
	public float standDistance = 0.25f;
	//移動判定距離
	private float searchLength = 1f;
	//壁にする層の指定
	private int blockLayers = 268451841;

	//設置オフセット
	public float WorldMapDiff;
	public float EquipDiff;
	public float PetViewDiff;
	public float PetViewDiff_H;
	public bool adjustRotateAtWorldMap = false;
	public Vector3 adjustAngle = Vector3.zero;
	public Vector3 IdolAdjustAngle = new Vector3( 0f, 180f, 0f );
	public Vector3 WinAdjustAngle = new Vector3( 0f, 180f, 0f );
	public Vector3 MoveAdjustAngle = Vector3.zero;

	//変動用
	[System.NonSerialized()]
	private Vector3 lastPosition = Vector3.zero;

	//デバッグしやすいようにGizmosで描く
	public List<GizInfo> gizmoInfoList = new List<GizInfo>();

	/// <summary>
	/// The wire sphere uses half the avatar scale, the same radius IsInCollider uses for its
	/// overlap test.
	/// </summary>
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere( myTransform.position, myAvatar.GetScale() * 0.5f );
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void SetTestSphereGizmo( Vector3 pos, Color col )
	{
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void DrawTestSphereGizmo()
	{

		for( int i=0; i < gizmoInfoList.Count; i++ )
		{
			if( gizmoInfoList[i] == null ){ continue; }

			gizmoInfoList[i].Draw();

			// Entries whose time has run out are dropped from the list after their last draw.
			if( gizmoInfoList[i].IsEnd() )
			{
				gizmoInfoList.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// Update sets the same two values again every frame.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();
		isSpeedLimit = false;
		disableOutCheck = true;
	}

	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () 
	{
		base.Update();

		// Set again every frame after base.Update, so these two settings hold whatever the base
		// update does with them.
		isSpeedLimit = false;
		disableOutCheck = true;

		// dontFollow is set by StopFollow and cleared by RestartFollow or
		// ReturnFollowStopPosition.
		if( dontFollow == false )
		{
			FollowMaster();
		}
	}

	public override void ResetData()
	{
		base.ResetData();
		Init();
	}

	/// <summary>
	/// Clears every busy flag and sizes the hole look-ahead to 1.5 avatar scales; for example, a
	/// scale of 2 gives a look-ahead of 3. normalSkillIndex comes from skillLevel, so SetPetParam
	/// must run before this for a new level to take effect. The pet then binds its master before
	/// SetDefaultPos, which returns early without one, and it is made invincible.
	/// </summary>
	public void Init()
	{
		isJumping = false;
		isFalling = false;
		isHoleJumping = false;
		isRising = false;
		isWaiting = false;
		freezeHeight = false;
		lastPosition = Vector3.zero;

		searchLength = myAvatar.GetScale() * 1.5f;

		//レベルから読み込む
		normalSkillIndex = skillLevel - 1;

		SetNowMode( NorvaLix.CharaMode.Standby );
		SetDirMode( NorvaLix.DirMode.MoveLeftRight, true );

		SetMyMaster();	//マスターとしてペットの生存を管理

		SetDefaultPos();

		SetMuteki( true );
	}

	private int skillLevel = 1;
	/// <summary>
	/// A negative petID or a non-positive level returns before any stat is touched. Current and
	/// maximum HP both become the base value plus the level bonus. skillLevel is only stored here
	/// and is applied at the next Init.
	/// </summary>
	public void SetPetParam( int petID, int pLevel, int atk, int hp )
	{
		if( petID < 0 ){ return; }
		if( pLevel <= 0 ){ return; }

		SetJob( petID, false );

		//レベルから数値を求める
		level = pLevel;
		int hpPlusParam = GoeGenericFunction.Instance.GetSupporterPlusParam( petID, level, false, false );
		int atkPlusParam = GoeGenericFunction.Instance.GetSupporterPlusParam( petID, level, true, false );
		hpMaxPower = hp + hpPlusParam;
		hpPower = hp + hpPlusParam;
		atkPower = atk + atkPlusParam;
 		skillLevel = GoeGenericFunction.Instance.GetSupporterSkillLevel( petID, level );
	}

	/// <summary>
	/// The master is chosen by the GameObject's name; any other name leaves the field as it was.
	/// Once a master is found, the pet registers itself with it.
	/// </summary>
	private void SetMyMaster()
	{
		if( name.CompareTo("player_pet") == 0 )
		{
			masterBattleController = NorvaLixManager.Instance.GetHeroBattleController() as BriterenPlayerBattleController2;
		}
		if( name.CompareTo("friend_pet") == 0 )
		{
			masterBattleController = NorvaLixManager.Instance.GetFriendBattleController() as BriterenPlayerBattleController2;
		}

		if( masterBattleController != null )
		{
			masterBattleController.SetMyPet( this );
		}
	}

	private void SetDefaultPos()
	{
		if( masterBattleController == null ){ return; }

		// Ground pets are first placed on the master, so after the second move lastPosition holds
		// the master's position instead of the pet's old spot.
		if( moveType == MoveType.Ground )
		{
			UpdatePosition( masterBattleController.myTransform.position );
		}

		UpdatePosition( GetStandPosition() );
	}

	protected override void editorSetup()
	{
		base.editorSetup();
	}

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		// The moving skill is added at most once, however often this runs.
		if (!string.IsNullOrEmpty(movingSkillName))
		{
			if (abnames.Contains(movingSkillName) == false)
			{
				abnames.Add(movingSkillName);
			}
		}
	}

	protected override float GetUltimateAttackPower(NorvaLix.AttributeType attr, NorvaLixController2 targetBc, NorvaLix.AttributeType targetAttr)
    {
		// The power comes from the shared attribute table, with the break-buff flag set when the
		// target carries that buff.
		bool hasAttrUp = targetBc.GetBuff( NorvaLix.BuffType.AttributeBreak ) != null;
        float pow = GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.GetAttributeAttackPower( true, attr, targetAttr, hasAttrUp );
        return pow;
    }

	public override void Resume( string key )
	{
		base.Resume( key );
	}

	public override void Recovery( string key )
	{
		base.Recovery( key );
	}

	public override void RecoveryAfter()
	{
		base.RecoveryAfter();
	}

	protected override void battleChangeMode( NorvaLix.CharaMode oldmode )
	{
		base.battleChangeMode( oldmode );
	}

	/// <summary>
	/// Only a running pet reacts. It copies the master's current mode, fades out and plays its
	/// death skill.
	/// </summary>
	public void NotifyMasterDied()
	{
		if( IsRunning() )
		{
			SetNowMode( masterBattleController.nowMode );
			SetAlphaAnimation( 0f, 1f, false );
			GoDeadSkill();
		}
	}

	public void DeadTest()
	{
		if( IsRunning() )
		{
			SetNowMode( NorvaLix.CharaMode.Dead );
			SetAlphaAnimation( 0f, 1f, false );
			GoDeadSkill();
		}
	}

	/// <summary>
	/// Only a pet that is not running reacts. It plays the pet resurrection skill if the master is
	/// resurrecting; otherwise it returns to Standby and fades back in.
	/// </summary>
	public void NotifyMasterAlive()
	{
		if( IsRunning() == false )
		{
			if( masterBattleController != null &&
				masterBattleController.GetNowMode() == NorvaLix.CharaMode.Resurrection )
			{
				GoDirectSkill( NorvaLixManager.Instance.petResurrectionSkill, false, false );
			}
			else
			{
				SetNowMode( NorvaLix.CharaMode.Standby );
				SetAlphaAnimation( 1f, 0.2f, false );
			}
		}
	}

	//プレイヤーの追跡の仕方を選択
	private void FollowMaster()
	{
		//マスター情報が登録されていないときは除外
		if( masterBattleController == null ){ return; }

		//走行中でない間は何もしない
		if( IsRunning() == false ){ return; }

		//スペシャルムーブ中に何もしない
		if( nowMode == NorvaLix.CharaMode.SecondSkill )
		{
			return;
		}

		// During this hit stop the moving skill is stopped and nothing moves the pet this frame.
		if( mySkillManager.IsHomuraHitStop() )
		{
			//stopMoveする
			StopMoveSkill();
			return;
		}

		//到着しているか
		bool bArrived = IsArrived();
		if( bArrived == true )
		{
			//待機
			IdleByMaster();
		}
		else
		{
			//移動
			MoveToMaster();
		}

		// Ground pets get a height correction every frame, whether idle or moving;
		// AdjustVerticalPosition itself returns while a movement coroutine runs.
		if( moveType == MoveType.Ground )
		{
			AdjustVerticalPosition();
		}
	}

	/// <summary>
	/// Always false during a jump, so IdleByMaster can't stop the moving skill or reset moveState
	/// mid-jump.
	/// </summary>
	private bool IsArrived()
	{
		if( isJumping == true ){ return false; }
		if( isHoleJumping == true ){ return false; }

		//到着しているか
		bool isArrived = false;

		//現在の距離を取って
		float nowDist = GetDistanceToStandPosition();

		//一定より近ければ到着
		if( nowDist <= standDistance )
		{
			isArrived = true;
		}
		return isArrived;
	}

	/// <summary>
	/// x is zeroed on both points, so only y and z count, and Ground pets also ignore y. Example:
	/// pet (3, 0.5, 4), stand (0, 1, 2): Ground gives |4 - 2| = 2, while Flow gives sqrt(0.25 + 4)
	/// ≈ 2.06.
	/// </summary>
	public float GetDistanceToStandPosition()
	{
		Vector3 myPos = myTransform.position;
		Vector3 standPos = GetStandPosition();
		myPos.x = 0f;
		standPos.x = 0f;
		if( moveType == MoveType.Ground )
		{
			standPos.y = myPos.y;
		}

		//現在の距離を取って
		float nowDist = Vector3.Distance( myPos, standPos );
		return nowDist;
	}

	/// <summary>
	/// Master position plus offsetWinPos in Win mode (lowered by 1 if the master holds power-up
	/// sweets) or offsetStandPos otherwise. The z offset is mirrored when the master doesn't face
	/// right. Example: master at z 10 facing left with offset z -2 gives z 12. With no master it
	/// returns the pet's own position, so the distance is 0 and the pet counts as arrived.
	/// </summary>
	public Vector3 GetStandPosition()
	{
		Vector3 standPos = myTransform.position;
		if( masterBattleController == null ){ return standPos; }

		Vector3 toPos = Vector3.zero;
		if( masterBattleController.nowMode == NorvaLix.CharaMode.Win )
		{
			toPos = offsetWinPos;

			//powerUPを持っている場合はオフセット座標を変更する
			if( masterBattleController.CheckPowerUpSweets() )
			{
				toPos.y -= 1;	//宝箱が登場してくる距離を空けないといけない
			}
		}
		else
		{
			toPos = offsetStandPos;
		}

		if( masterBattleController.CheckRightDirection() == false )
		{
			toPos.z *= -1.0f;
		}

		standPos = masterBattleController.myTransform.position + toPos;
		return standPos;
	}

	private void IdleByMaster()
	{
		// The moving skill is stopped before the master null check, so it stops even without a
		// master.
		StopMoveSkill();

		if( masterBattleController == null ){ return; }

		moveState = MoveState.Stop;

		//マスターの方を向く
		SetDir( masterBattleController.myTransform.forward );

		if( moveType == MoveType.Ground )
		{
			//必殺シーケンスから戻ってきた場合のstanPositionが変わるので
			if( masterBattleController.nowMode != NorvaLix.CharaMode.Win )
			{
				freezeHeight = false;
			}

			// Standing over a hole but not inside a wall means the pet would sink, so it jumps
			// clear instead of only fixing its height.
			if( IsInCollider() == false && IsFrontOfHole( 0f ) == true )
			{
				EmergencyMove();
			}
			else
			{
				//高さだけ調整する
				AdjustVerticalPosition();
			}
		}
	}

	//移動制御
	private void MoveToMaster()
	{
		switch( moveType )
		{
		case MoveType.Flow:
			MoveFlow();
			break;
		case MoveType.Ground:
			MoveGround();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The old position is recorded in lastPosition; code that writes myTransform.position directly
	/// skips this.
	/// </summary>
	private void UpdatePosition( Vector3 newPos )
	{
		lastPosition = myTransform.position;
		myTransform.position = newPos;
	}

	private void MoveFlow()
	{
		//移動するスキルに合わせて
		GoMoveSkill();

		Vector3 myPos = myTransform.position;
		Vector3 tgtPos = GetStandPosition();

		// Both points share the offset's x, so the glide only closes y and z.
		myPos.x = offsetStandPos.x;
		tgtPos.x = offsetStandPos.x;

		// Slerp treats both points as vectors from the world origin, so the path bends around the
		// origin while closing 5% of the gap per frame, a rate that depends on frame rate.
		Vector3 newPos = Vector3.Slerp( myPos, tgtPos, 0.05f );
		UpdatePosition( newPos );
	}


	//地上専用の移動制御
	private void MoveGround()
	{
		// A frozen height skips all hole and wall detection.
		if( freezeHeight == true )
		{
			RunForward();
			return;
		}

		//移動制御判定
		if( isJumping == true ){ return; }
		if( isHoleJumping == true ){ return; }

		switch( moveState )
		{
		case MoveState.Run:
		case MoveState.Stop:
			//穴のタイプ更新
			if( IsFrontOfHole( searchLength ) )
			{
				moveState = MoveState.AvoidHole;
			}
			else
			{
				moveState = MoveState.Run;
			}

			//障害物判定を見る
			if( moveState != MoveState.AvoidBlock )
			{
				//障害物のタイプ更新
				if( FindBlock() == BlockType.Wall )
				{
					// A wall overrides AvoidHole as well. A slope leaves the state at Run, but
					// FindBlock has written blockHitInfo, which RunForward reads to climb.
					moveState = MoveState.AvoidBlock;
				}
			}
			break;

		case MoveState.AvoidBlock:
		case MoveState.AvoidHole:
		case MoveState.Wait:
			//何もしない
			break;

		default:
			break;
		}

		//移動タイプの振り分け
		switch( moveState )
		{
		case MoveState.Run:
			RunForward();
			break;

		case MoveState.AvoidBlock:
			AvoidBlock();
			break;

		case MoveState.AvoidHole:
			AvoidHole();
			break;

		case MoveState.Wait:
			StopMoveSkill();
			break;

		case MoveState.Stop:
		default:
			if( IsFrontOfHole( 0f ) )
			{
				//このままだと永久に埋まるので緊急処理
				EmergencyMove();
			}
			break;
		}
	}

	//脱出不能状態になることがあるので、そういうときは痛くてもいいから脱出優先。
	private void EmergencyMove()
	{
		// Steps ahead by forward.z until the probe finds floor, giving up once 100 units have been
		// checked. Example: forward.z = 1 with holes at 0, 1 and 2 but floor at 3 gives
		// angleLength 3, and the landing lands one step further, at z + 4.
		Debug.LogWarning("!!!!EMERGENCY!!!!");
		float angleLength = 0f;

		Vector3 myPos = myTransform.position;
		while( IsFrontOfHole( Mathf.Abs( angleLength ) ) == true )
		{
			angleLength += myTransform.forward.z;

			if( Mathf.Abs(angleLength) > 100f ){ break; }
		}

		Vector3 landingPos = myTransform.position;
		landingPos.z += angleLength + myTransform.forward.z;
		StartCoroutine( _JumpHole, landingPos );
	}

	//真っすぐ進む
	private void RunForward()
	{
		Vector3 myPos = myTransform.position;
		Vector3 tgtPos = GetStandPosition();

		myPos.x = Mathf.Lerp( myPos.x, tgtPos.x, 0.05f );
		myPos.z = Mathf.Lerp( myPos.z, tgtPos.z, 0.05f );

		bool bCanMove = true;
		if( freezeHeight == false )
		{
			//坂がある時は坂を登る
			if( blockHitInfo.collider != null )
			{
				// Climb height is the z distance moved times tan(angle). Example: 0.2 moved on a
				// 30° slope adds 0.2 × 0.577 ≈ 0.115.
				float angle = GetHitAngle( blockHitInfo );
				if( angle < SLOPE_MAX_ANGLE )
				{
					float distance = Mathf.Abs( myPos.z - myTransform.position.z );
					//角度から高さを求める
					float hosei = angle * Mathf.Deg2Rad;	//度数法をラジアンに
					float addheight = distance * Mathf.Tan( hosei );
					myPos.y += addheight;
				}
			}

			//進む先に床は在るか
			Vector3 origin = myPos;
			// The probe starts one avatar scale above the next spot and looks 100 units down. No
			// floor, or a floor steeper than SLOPE_MAX_ANGLE, blocks the move.
			origin.y += myAvatar.GetScale();
			Ray ry = new Ray( origin, Vector3.down );
			RaycastHit floorHit;
			bCanMove = Physics.Raycast( ry, out floorHit, 100f, blockLayers );
			if( bCanMove == true )
			{
				float nextAngle = Mathf.Abs( GetHitAngle( floorHit ) );
				if( nextAngle > SLOPE_MAX_ANGLE )
				{
					bCanMove = false;
				}
			}
		}

		//下が穴だったら動かさない
		if( bCanMove == true )
		{
			UpdatePosition( myPos );	//誰も何もしてないのでここで動かす
			GoMoveSkill();
			searchLength = myAvatar.GetScale() * 1.5f;			//サーチを戻す
		}
		else
		{
			// On failure the look-ahead grows by one scale per failed frame, wrapping to 0 past
			// 100, and a forced move starts after 5 seconds unless one is already pending.
			StopMoveSkill();
			moveState = MoveState.Stop;		//おいつけていないけど本体側はStopしている

			//サーチの距離を伸ばして、通過する予定の床をさ回避
			if( searchLength > 100f )
			{
				searchLength = 0f;
			}
			else
			{
				searchLength += myAvatar.GetScale();
			}

			WaitForceMove();
		}
	}

	//位置が床面上にあるかを判定
	private bool IsPositionOnFloor( Vector3 pos )
	{
		// The ray starts at pos itself, so pos must be above the floor to find it.
		pos.x = 0f;
		Ray ry = new Ray( pos, Vector3.down );
		bool bhit = Physics.Raycast( ry, 100f, blockLayers );
		return bhit;
	}

	//指定距離進んだ先が穴かどうか
	private bool IsFrontOfHole( float length )
	{
		// In the NextWave state no spot counts as a hole, so the pet keeps walking.
		if( NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.NextWave )
		{
			//次のWaveに以降する間は穴判定を無視して進み続ける
			return false;
		}

		//キャラの座標から、指定距離先の穴判定をとる
		Vector3 origin = myTransform.position;
		origin.x = 0f;
		origin.z = origin.z + ( length * myTransform.forward.z );
		origin.y += myAvatar.GetScale();


		//壁に埋まっていたらfalse
		if( IsInCollider( origin ) == true )
		{
			return false;
		}


		//穴かどうかを判定
		float holeDistance = GetHoleDistance( myTransform.position );
		Ray ry = new Ray( origin, Vector3.down );
		// A sphere of half the avatar scale is swept down to the bottom of the camera area; no
		// solid hit means a hole.
		bool bHole = !Physics.SphereCast( ry, myAvatar.GetScale() * 0.5f, holeDistance, blockLayers, QueryTriggerInteraction.Ignore );

		return bHole;
	}

	//床を下に探す長さを返す=最低限床下判定が落ちないように
	public float GetHoleDistance( Vector3 pos )
	{
		float dist = 100f;
		GameObject camObj = NorvaLixManager.Instance.GetCameraScreenObject();
		if( camObj != null )
		{
			Bounds camBounds = camObj.GetComponent<Collider>().bounds;
			dist = Mathf.Clamp( pos.y - ( camBounds.center.y - camBounds.extents.y ), 0.1f, 100f );
		}
		return dist;
	}

	private void AvoidHole()
	{
		//判定が終わるまでは処理をしない
		if( isJumping == true ){ return; }
		if( isHoleJumping == true ){ return; }

		//一回め、直進する方向に穴があるか調べ、あるなら飛ぶ
		if( IsFrontOfHole( 0f ) )
		{
			// WaitAndJumpHole sets Wait before its first yield, so from the next frame MoveGround
			// stops calling AvoidHole.
			StartCoroutine( "WaitAndJumpHole" );
			return;
		}

		//プレイヤーの近くにいるなら待機する
		Vector3 tgtPos = masterBattleController.myTransform.position;
		tgtPos.x = myTransform.position.x;
		tgtPos.y = myTransform.position.y;
		float dist = Vector3.Distance( myTransform.position, tgtPos );
		if( dist < standDistance )
		{
			IdleByMaster();
			return;
		}

		//プレイヤーがいる方向を判定する
		bool bRightPlayer = false;
		if( CheckRightDirection() )
		{
			if( base.transform.position.z > masterBattleController.myTransform.position.z )
			{
				bRightPlayer = true;
			}
		}
		else
		{
			if( base.transform.position.z < masterBattleController.myTransform.position.z )
			{
				bRightPlayer = true;
			}
		}

		if( bRightPlayer == true )
		{
			RunForward();
			StopCoroutine( "WaitAndJumpHole" );
			return;
		}

		if( moveState != MoveState.Wait )
		{
			StartCoroutine( "WaitAndJumpHole" );
		}
	}

	/// <summary>
	/// A single 5-second budget covers both loops: first it searches each frame for a landing
	/// point, then it holds while the master is in a tap or special skill.
	/// </summary>
	private IEnumerator WaitAndJumpHole()
	{
		//移動スキルを止めて待機する
		moveState = MoveState.Wait;
		StopMoveSkill();

		float endTime = Time.time + 5f;
		bool bFoundLandPoint = false;
		Vector3 landPos = Vector3.zero;
		while( bFoundLandPoint == false && Time.time < endTime )
		{
			yield return new WaitForEndOfFrame();
			bFoundLandPoint = TryGetLandingPoint( out landPos );
		}

		bool bDoJump = false;
		while( bDoJump == false && Time.time < endTime )
		{
			//必殺、又は攻撃を受けている間はWaitに留まる=StopMoveSkillしたスキルを解放しない
			switch( masterBattleController.nowMode )
			{
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.SecondSkill:
				yield return new WaitForEndOfFrame();
				break;
			
			default:
				bDoJump = true;
				break;
			}
		}

		// bDoJump can only become true while time remains, which means the first loop ended by
		// finding a landing point, so landPos is valid here.
		if( bDoJump == true )
		{
			if( isHoleJumping == false )
			{
				//いけそうであればjumpする
				StartCoroutine( _JumpHole, landPos );
			}

			EndWait();
			yield break;
		}

		//時間切れの場合、少し強引にでも進む
		WaitForceMove( 0f );
		yield break;
	}

	/// <summary>
	/// isWaiting allows only one pending forced move; the default delay is 5 seconds.
	/// </summary>
	private void WaitForceMove( float limit = 5f )
	{
		if( isWaiting == true )
		{
			return;
		}

		isWaiting = true;
		StartCoroutine( _ExecWaitMoving, limit );
	}

	/// <summary>
	/// After the delay, the pet moves to the stand position only if a floor lies under it (a Ground
	/// pet keeps its own height for this test). delta grows by 3 × deltaTime per frame, so the
	/// glide takes about a third of a second. Each frame lerps from the current position, so the
	/// motion eases out before the final snap. isWaiting is cleared even when no floor was found.
	/// </summary>
	private IEnumerator ExecWaitMoving( float limit )
	{
		float endTime = limit + Time.time;
		while( Time.time < endTime )
		{
			yield return new WaitForEndOfFrame();
		}

		Vector3 newPos = GetStandPosition();
		if( moveType == MoveType.Ground )
		{
			newPos.y = myTransform.position.y;
		}
		bool isSafe = IsPositionOnFloor( newPos );

		//移動先に床があれば移動する
		if( isSafe == true )
		{
			float delta = 0f;
			while( delta <= 1f )
			{
				delta += ( ( 1f * Time.deltaTime ) * 3f );
				UpdatePosition( Vector3.Lerp( myTransform.position, newPos, delta ) );
				yield return new WaitForEndOfFrame();
			}
			UpdatePosition( newPos );
		}

		isWaiting = false;
		//move stateをstopにしない
		yield break;
	}

	/// <summary>
	/// Cancelling by name and clearing the flag lets a new forced move start later.
	/// </summary>
	private void EndWait()
	{
		//update用のwaitを切る
		StopCoroutine( _ExecWaitMoving );

		isWaiting = false;
	}

	//飛ぶ先を見つける
	private bool TryGetLandingPoint( out Vector3 landPos )
	{
		// The landing point is searched under the stand position, not under the pet.
		Vector3 origin = GetStandPosition();
		origin.x = 0f;

		RaycastHit rt;

		//キャラクターの最低高からレイを飛ばす
		int maxHit = 100;
		float holeDistance = GetHoleDistance( origin );
		Physics.Raycast( origin, Vector3.down, out rt, holeDistance, blockLayers );

		bool canStand = false;
		if( rt.collider != null )
		{
			if( rt.collider.isTrigger == false )
			{
				float angle = GetHitAngle( rt );
				// 60 is on GetHitAngle's scale, so a landing must be flatter than the 80 allowed
				// when walking.
				if( angle < 60f )
				{
					canStand = true;
				}
			}
		}

		if( canStand == true )
		{
			//着地座標はレイの到達位置からキャラクター半径分だけ上にあげた場所とする
			landPos = rt.point;
			// The landing point is one avatar scale above the floor hit.
			landPos.y += myAvatar.GetScale();
			return true;
		}

		landPos = Vector3.zero;
		return false;
	}

	//穴Jump
	private IEnumerator JumpHole( Vector3 landPoint )
	{
		isHoleJumping = true;

		Vector3 startPoint = myTransform.position;
		Vector3 nowPos = myTransform.position;

		float horizontalTime = 0f;
		float verticalTime = 0f;

		bool isFalling = false;

		float speed = 2f;
		
		//最高位置
		float topPosY = myAvatar.GetScale() * 1.5f + ( ( myTransform.position.y > landPoint.y )? myTransform.position.y : landPoint.y );

		while( horizontalTime < 1f )
		{
			//X--Z
			horizontalTime += Time.deltaTime * speed;

			if( 1f < horizontalTime )
			{
				horizontalTime = 1f;

				startPoint.x = offsetStandPos.x;
				landPoint.x = offsetStandPos.x;
			}
			

			if( isFalling == false )
			{
				verticalTime += Time.deltaTime * speed * 2f;
				nowPos.y = Mathf.Lerp( startPoint.y, topPosY, verticalTime );
			}
			else
			{
				verticalTime -= Time.deltaTime * speed * 2f;
				nowPos.y = Mathf.Lerp( landPoint.y, topPosY, verticalTime );
			}

			if( isFalling == false && verticalTime > 1f )
			{
				verticalTime = 1f;
				isFalling = true;
			}

			//Z--Y
			nowPos.z = Mathf.Lerp( startPoint.z, landPoint.z, horizontalTime );

			UpdatePosition( nowPos );		//直接動かしちゃいましょ

			GoMoveSkill();

			yield return new WaitForEndOfFrame();
		}

		// Resetting to Stop lets MoveGround run fresh hole and wall checks next frame.
		moveState = MoveState.Stop;
		isHoleJumping = false;
	}

	//ふさぐ地面を見つける
	private BlockType FindBlock()
	{
		//高さを調整
		Vector3 origin = myTransform.position;
		origin.x = 0f;

		BlockType bsType = FindBlock( origin );
		return bsType;
	}

	private BlockType FindBlock( Vector3 origin )
	{
		Ray ry = new Ray( origin, myTransform.forward );
		// Looks 2 units ahead and always overwrites blockHitInfo, so a miss clears an old slope
		// hit.
		if( Physics.Raycast( ry, out blockHitInfo, 2f, blockLayers ) == false )
		{
			return BlockType.None;
		}

		//トリガー判定なら省く
		if( blockHitInfo.collider.isTrigger == true )
		{
			return BlockType.None;
		}

		//NormalアングルはForwardから何度向いているかが取れるので、80度以下ならSlopeとみなす
		float angle = GetHitAngle( blockHitInfo );
		if( angle < SLOPE_MAX_ANGLE )
		{
			return BlockType.Slope;
		}

		return BlockType.Wall;
	}

	//Forwardベクトルから何度向いているかを求める
	private float GetHitAngle( RaycastHit rhit )
	{
		return GetHitAngle( rhit, myTransform.forward );
	}

	/// <summary>
	/// Vector3.Angle gives 0..180 between direction and the normal, then the result is shifted so
	/// flat ground reads 0. Examples with forward (0,0,1): an upward floor normal gives 90 - 90 =
	/// 0; a facing wall with normal (0,0,-1) gives 180 - 90 = 90, a wall; a 30° upslope with normal
	/// (0, 0.866, -0.5) gives 120 - 90 = 30, a slope; a downward ceiling normal gives 270 - 90 =
	/// 180.
	/// </summary>
	private float GetHitAngle( RaycastHit rhit, Vector3 direction )
	{
		//その表面のNormalベクトルから何度向いているかを求める
		float angle = Vector3.Angle( direction, rhit.normal );

		//y軸プラスに向いたNormalは進行方向から見ると90度ではなく270度になってほしい
		if( rhit.normal.y < 0f )
		{
			angle = 270f - angle;
		}
		else
		{
			angle -= 90f;
		}
		return angle;
	}

	//障害物回避
	private void AvoidBlock( )
	{
		//床面の障害物
		if( moveState == MoveState.AvoidBlock )
		{
			//判定が終わるまでは何もしない
			if( isJumping == true ){ return; }

			//ジャンプする
			StartCoroutine( _JumpBlock );
		}
	}

	private IEnumerator JumpBlock()
	{
		isJumping = true;

		float delta = 0f;
		float speed = 2.5f;

		Vector3 startPoint = myTransform.position;
		Vector3 landPoint = blockHitInfo.point;

		//着地座標を調べる
		float xPos = blockHitInfo.collider.bounds.center.x + blockHitInfo.collider.bounds.extents.x + ( myAvatar.GetScale() );
		landPoint.z = landPoint.z + myAvatar.GetScale() * myTransform.forward.z;
		float wallTop = blockHitInfo.collider.bounds.center.y + blockHitInfo.collider.bounds.extents.y;
		landPoint.y = wallTop;

		// The landing height is raised to the highest top among solid colliders within 1 unit.
		Collider[] hitCols = Physics.OverlapSphere( landPoint, 1f, blockLayers );

		if( hitCols != null )
		{
			for( int i=0; i < hitCols.Length; i++ )
			{
				if( hitCols[i] == null ){ continue; }
				if( hitCols[i].isTrigger == true ){ continue; }
				float topHeight = hitCols[i].bounds.center.y + hitCols[i].bounds.extents.y;
				if( landPoint.y < topHeight )
				{
					landPoint.y = topHeight;
				}
			}
		}

		//着地点の上に床が重なっていないか調べ、重なっていればその上に上げる
		Vector3 rayOrigin = landPoint;
		rayOrigin.x = 0f;
		rayOrigin.y -= 0.5f;

		RaycastHit rh;
		// While something overlaps just above the landing point, the point is raised by that
		// collider's full height.
		while( Physics.Raycast( rayOrigin, Vector3.up, out rh, myAvatar.GetScale(), blockLayers ) == true )
		{
			landPoint.y = landPoint.y + rh.collider.bounds.size.y;
			rayOrigin.y = landPoint.y - 0.1f;
		}

		//着地点の真上からレイを発射して、床の座標を求める
		rayOrigin = landPoint;
		rayOrigin.y += 1f;
		if( Physics.Raycast( rayOrigin, Vector3.down, out blockHitInfo, 100f, blockLayers ) == true )
		{
			if( blockHitInfo.collider.isTrigger == false )
			{
				landPoint.y = blockHitInfo.point.y;
			}
		}

		// Example: floor hit at y 2 with scale 1 gives a landing height of 3.5.
		landPoint.y += ( myAvatar.GetScale() * 1.5f );

		//着地できない時は処理を終える
		if( landPoint.y <= startPoint.y )
		{
			EndJumpBlock();
			yield break;
		}

		//着地点が立ち位置より先になる場合は飛ばない
		Vector3 tgtPos = GetStandPosition();
		// A landing past the stand position in the facing direction would overshoot the master's
		// side, so the pet does not jump.
		if( CheckRightDirection() )
		{
			if( tgtPos.z < landPoint.z )
			{
				EndJumpBlock();
				yield break;
			}
		}
		else
		{
			if( tgtPos.z > landPoint.z )
			{
				EndJumpBlock();
				yield break;
			}
		}

		//ジャンプ処理
		Vector3 nowPos = myTransform.position;

		// A straight 0.4 s move (1/2.5); x returns to the offset's x only on the final frame.
		while( delta < 1f )
		{
			delta += ( Time.deltaTime * speed);

			if( 1f < delta )
			{
				delta = 1f;
				nowPos.x = offsetStandPos.x;
			}
			else
			{
				nowPos.x = xPos;
			}

			nowPos.y = Mathf.Lerp( startPoint.y, landPoint.y, delta );
			nowPos.z = Mathf.Lerp( startPoint.z, landPoint.z, delta );

			UpdatePosition( nowPos );

			yield return new WaitForEndOfFrame();
		}

		EndJumpBlock();
		yield break;
	}

	private void EndJumpBlock()
	{
		isJumping = false;
		moveState = MoveState.Stop;
		StopMoveSkill();

		//障害物データを消す
		blockHitInfo = default( RaycastHit );
		blockID = 0;
	}

	//地上Map専用の高さ調整
	private void AdjustVerticalPosition()
	{
		// Runs only while no movement coroutine is active, so at most one fall or rise starts from
		// here.
		if( freezeHeight == true ){ return; }

		if( isJumping == true ){ return; }
		if( isHoleJumping == true ){ return; }
		if( isFalling == true ){ return; }
		if( isRising == true ){ return; }

		//坂を登っているのに勝手に落ちるのを防ぐ
		float hosei = myAvatar.GetScale() * 0.55f;		//高さの補正

		//床が下にあれば合わせる
		RaycastHit rhit;
		bool bhit = RayToLand( hosei, blockLayers, out rhit );

		//球が合った場合はコライダーあり
		if( bhit == false )
		{
			Collider[] cols = Physics.OverlapSphere( myTransform.position, hosei, blockLayers );
			for( int i=0; i < cols.Length; i++ )
			{
				if( cols[i] == null ){ continue; }
				if( cols[i].isTrigger == true ){ continue; }
				bhit = true;
				break;
			}
		}

		//コライダー内にいるときの特別処理
		if( IsInCollider() == true )
		{
			StartCoroutine( _RiseOnCollider );
			return;
		}

		//床がない、またはトリガーの上にいるときは落下する
		if( (bhit == false) || ( rhit.collider != null && rhit.collider.isTrigger == true ) )
		{
			StartCoroutine( _FallToGround );
			return;
		}
	}

	private IEnumerator FallToGround()
	{
		isFalling = true;
		Vector3 myPos = myTransform.position;

		//床のある場所を探す
		Vector3 origin = myTransform.position;
		origin.y += myAvatar.GetScale();

		Ray ry = new Ray( origin, Vector3.down );
		RaycastHit[] rhits = Physics.RaycastAll( ry, 100f, blockLayers );
		RaycastHit floorHit = default( RaycastHit );
		// Keeps the highest solid hit under the pet.
		for( int i=0; i < rhits.Length; i++ )
		{
			if( rhits[i].collider == null ){ continue; }
			if( rhits[i].collider.isTrigger == true ){ continue; }	//OnColLiderを読まないように

			if( floorHit.point.y != 0f )
			{
				if( floorHit.point.y >= rhits[i].point.y )
				{
					continue;
				}
			}

			floorHit = rhits[i];
		}

		if( floorHit.collider == null )
		{
			EndFall();
			yield break;
		}

		int floorID = floorHit.collider.GetInstanceID();
			
		//コライダー内にいたら上昇させる
		float endHeight = floorHit.point.y;
		// A floor above the pet with the pet inside a collider hands over to RiseOnCollider; the
		// fall loop below then doesn't run.
		if( endHeight > myPos.y )
		{
			if( IsInCollider() )
			{
				StartCoroutine( _RiseOnCollider );
			}
		}


		//床以下になるまで繰り返し落下する
		while( endHeight <= myPos.y )
		{
			if( IsInCollider() ){ break; }

			float fallLength = 0.15f;
			float landingheight = myAvatar.GetScale() * 0.5f;


			myPos = myTransform.position;

			//床が切り替わってる場合
			if( floorID != floorHit.collider.GetInstanceID() && floorHit.collider.isTrigger == false )
			{
				floorID = floorHit.collider.GetInstanceID();
				endHeight = floorHit.point.y;
			}


			// Each frame drops about 0.15 units (0.15 × (1 + deltaTime)), about 0.1525 at 60 fps,
			// and stops half a scale above the floor.
			fallLength += ( fallLength * Time.deltaTime );
			myPos.y -= fallLength;

			//規定値より床に近かった場合はそこで止める
			if( myPos.y < endHeight + landingheight )
			{
				myPos.y = endHeight + landingheight;
				UpdatePosition( myPos );
				break;
			}

			UpdatePosition( myPos );

			yield return new WaitForEndOfFrame();
		}

		EndFall();
	}

	private void EndFall()
	{
		isFalling = false;
	}

	//コライダーから脱出
	private IEnumerator RiseOnCollider()
	{
		isRising = true;

		Vector3 nowPos = myTransform.position;


		// The colliders overlapping the pet now decide which floor hits count as the surface to
		// climb onto.
		Collider[] hitCols = Physics.OverlapSphere( nowPos, myAvatar.GetScale() * 0.5f, blockLayers );

		//近くの床を調べる
		Vector3 searchPos = nowPos;
		searchPos.y += 100f;
		Ray ry = new Ray( searchPos, Vector3.down );
		RaycastHit[] rhits = Physics.RaycastAll( ry, 200f, blockLayers );
		if( rhits == null || rhits.Length == 0 )
		{
			isRising = false;
			yield break;
		}

		// Takes the highest hit that belongs to an overlapping collider, plus half a scale. With
		// no match endPoint stays at the current position, so the first step clamps back to it and
		// the loop ends.
		Vector3 endPoint = nowPos;
		for( int i=0; i < rhits.Length; i++ )
		{
			for( int j=0; j < hitCols.Length; j++ )
			{
				if( rhits[i].collider.GetInstanceID() != hitCols[j].GetInstanceID() ){ continue; }
				if( rhits[i].point.y + ( myAvatar.GetScale() * 0.5f ) < endPoint.y ){ continue; }

				endPoint = rhits[i].point;
				endPoint.y += ( myAvatar.GetScale() * 0.5f );
			}
		}

		//あったら上昇
		while( IsInCollider() )
		{
			// Rises 0.2 per frame, writing the position directly, so lastPosition is not updated.
			nowPos = myTransform.position;
			nowPos.y += 0.2f;

			if( nowPos.y > endPoint.y )
			{
				nowPos.y = endPoint.y;
				myTransform.position = nowPos;
				break;
			}

			myTransform.position = nowPos;
			yield return new WaitForEndOfFrame();
		}

		isRising = false;
	}

	private bool IsInCollider()
	{
		return IsInCollider( myTransform.position );
	}

	/// <summary>
	/// x is zeroed and only solid colliders within half the avatar scale count.
	/// </summary>
	private bool IsInCollider( Vector3 origin )
	{
		//自分が壁のColliderの内側の場合はレイが使えないので、球で調査
		bool bInside = false;

		origin.x = 0f;
		float range = myAvatar.GetScale() * 0.5f;
		Collider[] hitCols = Physics.OverlapSphere( origin, range, blockLayers );
		for( int i=0; i < hitCols.Length; i++ )
		{
			if( hitCols[i] == null ){ continue; }
			if( hitCols[i].isTrigger == true ){ continue; }

			bInside = true;
			break;
		}
		return bInside;
	}

	//短い移動スキルを流して、移動スキルを止める無駄を減らす
	public void GoMoveSkillForSearch()
	{
		if( IsSkillInterval() )
		{
			return;
		}
		goSkill( movingSkillName, true, false );
	}

	public void StopMoveSkillForSearch()
	{
		StopSkill( movingSkillName );
	}

	//なんか歩く用の演出
	private void GoMoveSkill()
	{
		if( IsSkillInterval() )
		{
			return;
		}
		SetDirMode( NorvaLix.DirMode.MoveLeftRight, true );
		goSkill( movingSkillName, true, false );
	}

	//なんか歩く用のスキルを止める
	private void StopMoveSkill()
	{
		// Turns a name like "pet:walk" into "walk(Clone)", the instance name compared with the
		// running skill. Without a ':' it stays empty and is retried on each call.
		if( string.IsNullOrEmpty( movingSkillName4Stop ) )
		{
			string[] array = movingSkillName.Split(new char[]{ ':' });
			if (array != null && 1 < array.Length)
			{
				movingSkillName4Stop = array[1] + "(Clone)";
			}
		}

		//移動スキルと指定スキルが一致していない場合は止めない=必要なスキルを止めてしまう
		GoeSkill2 skill = mySkillManager.GetRunningSkill();
		if( skill != null )
		{
			if( skill.name.CompareTo( movingSkillName4Stop ) != 0 )
			{
				return;
			}
		}

		//必殺発動中のみStopMoveしない
		switch( masterBattleController.nowMode )
		{
		case NorvaLix.CharaMode.SecondSkill:
		case NorvaLix.CharaMode.Win:			//ごり押し
			break;

		default:
			StopSkill( movingSkillName4Stop );
			StopSkillAnimation( false );
			break;
		}
	}

	//通常スキルにかかわらず、レベルに応じたスキルを発動する
	public override void GoNormalSkill()
	{
		//リーダーの攻撃モーションの時だけ攻撃する
		if( masterBattleController.IsField() == false )
		{ 
			return;
		}

		//レベルが上がっていたら、スキルも上げる
 		GoNormalSkill( normalSkillIndex );
	}

	//勝利ポーズを取る
	public void RedyForWinningRun()
	{
		EndWait();
		SetNowMode( NorvaLix.CharaMode.Standby );

		//地上座標を取る
		Vector3 standPos = myTransform.position;
		standPos = GetStandPosition();

		//プリンセス站立ち位置に床は存在しないかもなので、プリンセスは動かさない
		standPos.y = NorvaLixManager.Instance.princessUnit.myTransform.position.y + 0.5f; 	//+0.5fはrayの分
		GoeAvatarBody body = myAvatar.GetAvatarBody();
		if( body != null )
		{
			standPos.y -= body.transform.localPosition.y;
		}

		standPos.y += offsetWinPos.y;
		myTransform.position = standPos;

		freezeHeight = true;
	}

	/// <summary>
	/// Zero or negative times are ignored, as are calls while already paused. The current position
	/// is kept so RestartFollow can walk back there.
	/// </summary>
	public void StopFollow( float time = 5 )
	{
		if( time <= 0f ){ return; }

		//二重起動防止
		if( dontFollow == true )
		{
			return;
		}

		//止めるときは場所を覚えとく（置き去り防止用）
		followStopPos = myTransform.position;
		dontFollow = true;

		StartCoroutine("KeepStopFollow", time);
		return;
	}

	private IEnumerator KeepStopFollow( float time )
	{
		// The wait stretches by any hit-stop time.
		yield return StartCoroutine( WaitTime( time ) );
		RestartFollow();
		yield break;
	}

	public void RestartFollow()
	{
		// If the current spot is over a hole, the pet walks back to where following stopped before
		// it resumes.
		if( IsFrontOfHole( 0f ) == true )
		{
			//穴に行ってしまう場合はポジションを元に戻す
			StartCoroutine("ReturnFollowStopPosition");
		}
		else
		{
			dontFollow = false;
		}
	}

	private IEnumerator ReturnFollowStopPosition()
	{
		Vector3 firstPos = myTransform.position;

		float dist = Vector3.Distance( firstPos, followStopPos );
		float time = 0f;
		while( dist > standDistance )
		{
			//各Updateが止まった状態なので、ここで独自に動かす
			myTransform.position = Vector3.Lerp( firstPos, followStopPos, time );

			GoMoveSkill();

			yield return new WaitForEndOfFrame();


			time += Time.deltaTime;
			dist = Vector3.Distance( myTransform.position, followStopPos );
		}

		dontFollow = false;
	}

	//時間を待つ
	protected IEnumerator WaitTime( float time )
	{
		while( time > 0f )
		{
			yield return new WaitForEndOfFrame();
			// Hit-stop frames don't count, so the wait pauses with the battle.
			if( mySkillManager.IsHitStop() == false )
			{
				time -= Time.deltaTime;
			}
		}
		yield break;
	}
}
