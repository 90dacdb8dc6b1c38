/*
 * Controls a player-side battle unit that the user launches by dragging and releasing, then drives
 * through its hit, tap, step and standby behaviour. Touch handlers record the pull in screen and
 * world space. startPull turns that pull into an aim arrow and a camera zoom, startShotWait
 * derives shootVector from it, and startShot applies that vector as a physics impulse.
 * battleChangeMode is the hub: each mode change starts the matching coroutine or setup routine.
 * Update starts the hit skill that OnCollisionEnter flagged, through the goHitAttack/runHitAttack
 * latch, and the speed cap and collision brake share the last-frame displacement held in
 * fixedOldPos/fixedDirection. Power-up body scaling, skill asset names, search boxes and transform
 * links are kept alongside.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ExecuteInEditMode lets Update run in the editor as well, which is why the special speed limit
/// inside Update is wrapped in Application.isPlaying.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenPlayerBattleController2")]
[ExecuteInEditMode()]
public class BriterenPlayerBattleController2 : NorvaLixController2 {
	/// <summary>
	/// 体力の表示位置のオフセット
	/// </summary>
	private const float hpDispOffsetY = 2.0f;

	/// <summary>
	/// タップスキル発動タイミング
	/// </summary>
	private const float TAP_SKILL_PERMISSION_TIME = 0.06f;

	/// <summary>
	/// Each value is cast to int and used as an index into enemySeartchBoxs: TapSkill is 0 and
	/// NormalSkillLv1 to Lv5 are 1 to 5. None (-1) fails every bounds check, so in that mode no
	/// search box is consulted.
	/// </summary>
	public enum SearchMode {
		None = -1,
		TapSkill = 0,
		NormalSkillLv1,
		NormalSkillLv2,
		NormalSkillLv3,
		NormalSkillLv4,
		NormalSkillLv5
	}

	/// <summary>
	/// Picks which candidate a search returns. It becomes the isFar argument passed to the search
	/// box or to the base coin search.
	/// </summary>
	public enum SearchType {
		Nearest = 0,
		Farthest
	}

    /// <summary>
    /// Chosen by adjustTapSkillCamera after a tap skill starts. None leaves the camera alone,
    /// AllCharacterCamera frames every character, and ZoomOut moves the camera to an offset from
    /// this unit.
    /// </summary>
    public enum TapCameraMode
    {
        None = 0,
        AllCharacterCamera,
        ZoomOut,
    }

	/// <summary>
	/// One-based level. Normal skill, tap skill and extended dead skill indices all use skillLevel
	/// - 1, so level 1 selects element 0. startStandby maps 0 and 1 to the Lv1 search box and
	/// anything above 4 to Lv5.
	/// </summary>
	public int			skillLevel = 1;
    /// <summary>
    /// Used only when the avatar yields no tap skill asset name. It is indexed by skillLevel - 1
    /// through GetTapSKillName, and every entry is also registered as an asset bundle name.
    /// </summary>
    public string[]     tapSkillNames;
    public TapCameraMode tapCameraMode;
    /// <summary>
    /// Lower bound for the ZoomOut camera size. The camera never zooms in, because the larger of
    /// this and the current size is used.
    /// </summary>
    public float        cameraZoomSize = 20.0f;
    /// <summary>
    /// Only Y and Z are read. The offset is negated when the unit faces negative Z, so the camera
    /// stays on the side the unit faces.
    /// </summary>
    public Vector3      cameraZoomOffset;
    /// <summary>
    /// Per-level dead skill overrides indexed by skillLevel - 1. A null or empty entry falls back
    /// to deadSkillName.
    /// </summary>
    public string[]     extendDeadSkillNames;

    /// <summary>
    /// Holds the object that goSkill returned for the last dead skill, so that ReleaseDeadSKill can
    /// reach its particle elements later.
    /// </summary>
    [System.NonSerialized] GameObject   deadSkillObj;

    public string		stageWinSkillName;
	public string		hitSkillName;
	public string		forwardStepSkillName;
	public string		backStepSkillName;
	public string		runningSkillName;
    public string       shotSkillName;
	/// <summary>
	/// Velocity magnitude under which a shot counts as stopped, but only once startShot has enabled
	/// its speed check.
	/// </summary>
	public float		shotEndSpeed = 0.1f;
	/// <summary>
	/// Earliest Time.time at which a touch may turn the shot into a tap skill. It is set when Shot
	/// mode starts.
	/// </summary>
	private float		tapSkillPermissionTime;

	/// <summary>
	/// World position of the unit at touch down. The shot direction is pullPos - pullTargetPos with
	/// X dropped, so the shot points opposite to the drag.
	/// </summary>
	private Vector3		pullPos;
	/// <summary>
	/// Updated each pull frame by calcPullTargetPos to pullPos plus the clamped drag vector. It
	/// keeps its last value while the drag is below minPullDistance.
	/// </summary>
	private Vector3		pullTargetPos;
	private float		shotTime;
    /// <summary>
    /// World-space point under the touch. checkTapHit writes it on a successful tap, and
    /// calcPullTargetPos rewrites it from pullScreenPos every pull frame.
    /// </summary>
    private Vector3     tapWallPosition;

	/// <summary>
	/// Written by startShotWait (or replaced there by the tutorial vector) and consumed by
	/// startShot as the impulse direction and size.
	/// </summary>
	private Vector3 shootVector;

	/// <summary>
	/// Screen coordinates of the touch down and of the latest touch move. The move handler writes
	/// them and startPull reads them every frame.
	/// </summary>
	private Vector2		pullScreenPos;
	private Vector2		pullScreenTargetPos;
	/// <summary>
	/// Camera size when the pull began. cancelPull restores it, startShotWait releases the camera
	/// lock to it, and it is the lower end of the pull zoom.
	/// </summary>
	private float		pullStartCameraSize;

	/// <summary>
	/// While set, startShot never ends the shot on low speed. The touch-down handler sets it when a
	/// tap skill starts.
	/// </summary>
	protected bool ignoreShotStopCheck = false;
	/// <summary>
	/// Enables the low-speed stop in startShot. OnCollisionStay sets it during Shot, startShot
	/// clears it throughout the first 0.5 s, and it is forced on after 10 s.
	/// </summary>
	protected bool shotEndSpeedCheck = false;

	/// <summary>
	/// runHitAttack and goHitAttack form a once-per-shot latch. OnCollisionEnter raises
	/// goHitAttack, Update starts the hit skill when it sees goHitAttack without runHitAttack and
	/// then sets runHitAttack, and startShot and ResetData clear both.
	/// </summary>
	private bool		runHitAttack;
	protected bool goHitAttack;
	/// <summary>
	/// True while the power-up body scaling is applied. It switches collider, navigation and
	/// event-move heights to their scaled variants.
	/// </summary>
	private bool		powerUpSweets;

	/// <summary>
	/// Current index into enemySeartchBoxs. Entering Set picks TapSkill, and entering Standby picks
	/// the box that matches skillLevel.
	/// </summary>
	public SearchMode			nowEnemySearchMode;
	public SearchType			enemySearchType = SearchType.Nearest;
	public SearchType			coinSearchType = SearchType.Nearest;
	public bool					useCoinSearchBox = false;
	/// <summary>
	/// Indexed by (int)nowEnemySearchMode, and an index outside the array means no box is
	/// consulted. When the array has exactly seven entries, element 6 serves as the coin search
	/// box.
	/// </summary>
	public BriterenEnemySearchBox[]	enemySeartchBoxs = new BriterenEnemySearchBox[5];

	/// <summary>
	/// Base height used for navigation and shot-line offsets and as the fallback collider height.
	/// It is multiplied by GetPowerUpScale (2.5) while powered up.
	/// </summary>
	public float				colliderHeight = 0.7f;
	/// <summary>
	/// Optional marker whose Y becomes the launch height. Without it, shotSetPosition.y is used.
	/// </summary>
	protected Transform			playerComaTransform;
	protected Vector3			shotSetPosition;
	protected Vector3			shotWaitPosition;

	//----------------------------------------
	// イベント移動用
	private float   eventMoveTime;
	/// <summary>
	/// Set by MoveShotSetPosition and MoveShotWaitPosition just before the eventMoving coroutine
	/// starts, and read by that coroutine. The time is in seconds.
	/// </summary>
	private Vector3 eventMovePos;

    // Item接触判定方法
    public  enum	ItemCheckMode {
        None = 0,
        Line,
        Point,
    }

	/// <summary>
	/// Inspector settings for item pickup checks. m_OldPosition holds the previous position for
	/// Line-mode sweeps, and Reset moves it to the given point so the next sweep starts there.
	/// </summary>
	[System.Serializable()]
	public class ItemCheckData {
		[SerializeField]	private ItemCheckMode	m_Mode;
		[SerializeField]	private float			m_HitRadius = 2.0f;
		[HideInInspector]	public	Vector3			m_OldPosition = Vector3.zero;

        public ItemCheckData() {}

		public ItemCheckMode		Mode	{ get { return this.m_Mode; } }
		public float				HitRadius { get { return this.m_HitRadius; } }

		public	void				Reset( Vector3 position ) {
			this.m_OldPosition = position;
		}
	};

    public bool		runNextWaveWinSkill = true;				// 次Waveで退場の時、岩破壊スキル再生判定

    /// <summary>
    /// GetDeadDropItemAssetName picks between the player and npc names by isNpc. Both names are
    /// registered as asset bundle names.
    /// </summary>
    public string	playerDeadDropItemAssetName;
    public string	npcDeadDropItemAssetName;

	/// <summary>
	/// Set by SetNpcFlag. It decides which dead-drop item asset name is returned.
	/// </summary>
	private	bool	isNpc;

	/// <summary>
	/// Flat bonuses added last in GetAtkCriticalPower and GetDefBlockPower, before the sum is
	/// clamped to 0..10000.
	/// </summary>
	public int addCriticalPower = 0;
	public int addBlockPower = 0;

	public string transformSkillName;
	public string[] otherSkillNames;				// 必ず手動でアセット名を登録すること

	// 特別移動制限
	public bool isSpecialSpeedLimit = false;
	/// <summary>
	/// Maximum Z travel per second under the special speed limit. Update scales it by
	/// Time.deltaTime to get the per-frame cap.
	/// </summary>
	public float specialSppedLimitValue = 10.0f;
	/// <summary>
	/// fixedOldPos is the position at the end of the last full Update, and fixedDirection is the
	/// displacement over that frame. The speed cap and the collision brake both read them.
	/// </summary>
	private Vector3 fixedOldPos = Vector3.zero;
	private Vector3 fixedDirection = Vector3.zero;

    public bool		waitForSkillFinish;				// (ex)スキル中の移動を許可しない

    public bool		forceRestoreNextWave = false;	// 次のウェーブに進むときに、死んだキャラを強制復活

	/// <summary>
	/// Tutorial aiming override. While the flag is set, the pull arrow shows tutorialShootVector,
	/// and startShotWait demands a long enough drag before shooting that vector at
	/// tutorialShootLen.
	/// </summary>
	private bool tutorialShootFlag = false;
	private Vector3 tutorialShootVector = Vector3.zero;
	private float tutorialShootLen = 0f;

	/// <summary>
	/// When set, FixedUpdate makes the rigidbody kinematic once Z reaches tutorialShootStopZ and
	/// then clears the flag. CheckTutorialStopZ reports true after that happens.
	/// </summary>
	private bool tutorialShootStopFlag = false;
	private float tutorialShootStopZ = 0f;

	////////////////////////////////////////
	// 回収スコアアタック用

	protected int scoreWeakHitCount = 0;
	///////////////////////////////////////
	
	[SerializeField] GoePetBattleController myPet;
	
	[System.NonSerialized]
	protected bool azz = false;
	/// <summary>
	/// Per-character vertical adjustment. It is added only in GetShotLineOffsetY.
	/// </summary>
	public float ShotLimeYOffSet = 0f;

	[SerializeField] bool useAvatarBodyHpPoint = false;		// アバターの高さから体力ゲージの位置を決定する
	public float maxAngularVelocity = 7;                    //AngularVelocity制限 
	
	/// <summary>
	/// めり込み脱出パラメータ
	/// </summary>
	[System.Serializable()]
	public class EscapeCollisionInfo
	{
		/// <summary>
		/// ステップ回数
		/// </summary>
		public int stepCount = 3;
		
		/// <summary>
		/// ステップ長さ
		/// </summary>
		public float stepLength = 5.0f;
		
		/// <summary>
		/// めり込みチェック用半径
		/// </summary>
		public float checkRadius = 0.6f;
		
		/// <summary>
		/// パワーアップをscaleするか
		/// </summary>
		public bool usePowerUpScale = true;
		
		/// <summary>
		/// 脱出方向初期値
		/// </summary>
		public Vector3 searchStartDirection = Vector3.up;
	}
	
	/// <summary>
	/// めり込み脱出パラメータ
	/// </summary>
	[Header("ヒットめり込み脱出パラメータ")]
	public EscapeCollisionInfo escapeCollisionInfo = new EscapeCollisionInfo();
	
	/// <summary>
	/// Applied to the rigidbody by SetRigidbodyMaxVelocity.
	/// </summary>
	public float maxDepenetrationVelocity = 30.0f;          //めり込みから押出すスピード
	
	/// <summary>
	/// 衝突ブレーキパラメータ
	/// </summary>
	[SerializeField]
	[Header("衝突ブレーキパラメータ")]
	private bool useCollisionBreake = false;
	/// <summary>
	/// Ends of the brake fraction. x applies when the contact normal is perpendicular to the motion
	/// and y when it is parallel; see OnCollisionEnter.
	/// </summary>
	[SerializeField]
	private Vector2 collisionBreakMinMax = new Vector2(0.0f, 0.9f);
	
	//バトルのBodyScaleCoroutine対象
	private Coroutine bodyScaleCoroutine = null;
	
	/// <summary>
	/// Played by IsSuccessSweetsShield when a hit is absorbed. The break name below is played when
	/// a hit is too large. Each is registered as an asset bundle name only if it is non-empty.
	/// </summary>
	[SerializeField]
	private string sweetsShieldSkillName = "P_Player_Common:SweetsShield";
	[SerializeField]
	private string sweetsShieldBreakSkillName = "P_Player_Common:SweetsShieldBreak";

	protected override void Awake() {
		base.Awake();
		
		// SpeedLimitをを持ちます
		this.isSpeedLimit = true;
	}
	
	/// <summary>
	/// Seeds fixedOldPos with the spawn position, so the first frame's displacement is not measured
	/// from the world origin.
	/// </summary>
	protected override void Start() {
		base.Start();
		
		this.fixedOldPos = this.myTransform.position;
		this.fixedDirection = Vector3.zero;
	}
	
	/// <summary>
	/// Order matters. The special Z cap corrects the position before base.Update runs, hit stop
	/// skips everything after base.Update, and fixedOldPos/fixedDirection are refreshed last.
	/// During a hit stop fixedOldPos is not refreshed, so the next displacement spans the whole
	/// stop.
	/// </summary>
	protected override void Update() {
		if (Application.isPlaying) {
			if (this.isSpecialSpeedLimit) {
				Vector3	pos = this.myTransform.position;
				bool	isCheck = true;
				
				// The cap applies only during the Battle state.
				if (NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.Battle) {
					isCheck = false;
				}
				
				// Only skill, standby and step modes are capped. Shot and the aiming modes pass
				// unrestricted, so the launch itself is never slowed here.
				switch (this.nowMode) {
				case NorvaLix.CharaMode.HitSkill:
				case NorvaLix.CharaMode.TapSkill:
				case NorvaLix.CharaMode.Standby:
				case NorvaLix.CharaMode.SecondSkill:
				case NorvaLix.CharaMode.FrontBackStep:
					break;
				default:
					isCheck = false;
					break;
				}
				
				if (isCheck == true) {
					// Stage Z bounds are enforced first, and the per-frame cap is then measured
					// from last frame's position.
					pos = NorvaLixManager.Instance.ClampStageOutZ(pos);

					float	t = specialSppedLimitValue * Time.deltaTime;
					// The sampled displacement has its Z part capped
					// at specialSppedLimitValue * deltaTime. Example: a limit of 10 at 0.02 s per
					// frame allows at most 0.2 units of Z travel per frame; X and Y pass through
					// unchanged.
					Vector3	dirctionVelocity = pos - this.fixedOldPos;
					
					if (Mathf.Abs(dirctionVelocity.z) >= t) {
						dirctionVelocity.z = Mathf.Sign(dirctionVelocity.z) * t;
						pos = this.fixedOldPos + dirctionVelocity;
					}
					
					// The position is written back even when the cap did not trigger, so the stage
					// clamp from ClampStageOutZ still takes effect.
					this.myTransform.position = pos;
				}
			}
		}
		
		base.Update();
		
		// While hit stop is active, neither the hit skill start nor the displacement bookkeeping
		// below runs.
		if (mySkillManager.IsHitStop() == true) {
			return;
		}
		
		// Starts the hit skill once per raised flag. runHitAttack keeps later frames from calling
		// GoHitSkill again until startShot or ResetData clears the pair.
		if (this.goHitAttack == true && this.runHitAttack == false) {
			this.runHitAttack = true;
			
			this.SetNowMode(NorvaLix.CharaMode.HitSkill);
			this.GoHitSkill();
			
			NorvaLixManager.Instance.NotifyHitSkill();
		}
		
		// fixedDirection is the displacement this frame, which the collision brake uses as the
		// travel direction.
		this.fixedDirection = this.myTransform.position - this.fixedOldPos;
		this.fixedOldPos = this.myTransform.position;
	}
	
	/// <summary>
	/// The tutorial stop runs before base.FixedUpdate, so the body is already kinematic in the same
	/// physics step where the stop Z is reached.
	/// </summary>
	protected override void FixedUpdate() {
		if (this.tutorialShootStopFlag == true) {
			if (this.myTransform.position.z >= this.tutorialShootStopZ) {
				if (this.myRigidbody != null) {
					if (this.myRigidbody.isKinematic == false) {
						this.myRigidbody.isKinematic = true;
					}
				}
				
				this.tutorialShootStopFlag = false;
			}
		}
		
		base.FixedUpdate();
	}
	
	#region - MonoBehaviour Function -
	//=========================================================================
	// virtual MonoBehaviour function
	//=========================================================================
	protected virtual void OnEnable() {
		// Subscribes to static input events. OnDisable removes the same handlers, and without that
		// pairing a disabled controller would keep reacting to touches.
		BriterenInputManager.inputTouchDownEvent		+= this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent		+= this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent		+= this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent	+= this.inputTouchCancelEvent; 
	}
	
	//----------------------------------------
	protected virtual void OnDisable() {
		BriterenInputManager.inputTouchDownEvent		-= this.inputTouchDownEvent;
		BriterenInputManager.inputTouchMoveEvent		-= this.inputTouchMoveEvent;
		BriterenInputManager.inputTouchUpEvent		-= this.inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent	-= this.inputTouchCancelEvent; 
	}
	
	//----------------------------------------
	protected override void OnCollisionEnter(Collision collision) {

		// During Shot, the first qualifying contact raises goHitAttack for Update to act on.
		// Independently, the optional collision brake trims Z speed on every contact during Shot.
		base.OnCollisionEnter(collision);

        // ショット中か？
        if (this.nowMode == NorvaLix.CharaMode.Shot) {
			// Once a hit attack is flagged, later contacts in the same shot skip the lookup.
			if (this.goHitAttack == false)
			{
				// プレイヤーだけ向きを特別に変更
				this.SetDirMode(NorvaLix.DirMode.Right, true);

				// The collided object is matched to a skill manager by instance ID. Objects
				// unknown to GoeSkillPoolManager never trigger the hit attack.
				int instanceId = collision.gameObject.GetInstanceID();
				
				// 衝突相手からスキルマネージャを取得する
				BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(instanceId);
				if( skillManager != null ){
					NorvaLixController2 bc = skillManager.GetBattleController();
					
					// A registered manager with no battle controller still triggers the hit. Only
					// gimmicks that disable player hit damage, or are already dead, are excluded.
					if( bc != null ){
						// 衝突先はギミック？
						if( bc.myUnitType == NorvaLix.UnitType.Gimmick ){
							GoeGimmickBattleController2 gbc = bc as GoeGimmickBattleController2;
							if (gbc) {
								// プレイヤーとの接触ダメージは無効か？もしくは死亡済みか？
								if( gbc.disablePlayerHitAttack || gbc.IsDead() ) {
									// ヒット攻撃判定しない
									return;
								}
							}
						}
					}
					
					this.goHitAttack = true;
				}
			}
			
			// Worked example with the defaults (0, 0.9): a head-on contact gives dot 1 and angle
			// 0.9. Friction 0.6 doubles to 1.2, which clamps to 1, so Z velocity is multiplied by
			// 0.1. With friction 0.2, angle becomes 0.36 and Z velocity keeps 0.64 of its value. A
			// collider with no material counts as friction 1.
			if (useCollisionBreake == true) {
				
				// 接触情報が存在したら、衝突ブレーキ適用
				if ((myRigidbody != null) && (myRigidbody.isKinematic == false) && (collision.contacts != null) && (collision.contacts.Length > 0)) {

                    // 接触法線
                    Vector3 normal = collision.contacts[0].normal;


					// Below 0.01 units of movement last frame the direction is too small to
					// normalize meaningfully, so no brake is applied.
					if (fixedDirection.magnitude > 0.01f) {
						
						// 移動進行方向に対して、法線がどれぐらい反射する方向なのか？
						float	dot = Vector3.Dot(normal, fixedDirection.normalized);
						
						// 逆方向に対して反射しそうか？
						if (dot < 0.0f) {
							dot = -dot;
						}
						
						// 0～1に収める
						dot = Mathf.Clamp01(dot);
						
						// 反射しそうだったら、30度（計算だけど）以上は止めてやる
						float	angle = Mathf.Lerp(collisionBreakMinMax.x, collisionBreakMinMax.y, dot);

						// 上下滑り・壁はり付きを防ぐために、コライダーの摩擦が高ければ停止処理を行う
						float	friction = 1.0f;
						if ((collision.collider != null) && (collision.collider.sharedMaterial != null)) {
							friction = collision.collider.sharedMaterial.dynamicFriction;
						}
						
						friction = Mathf.Clamp01(friction * 2.0f);
						angle *= friction;

						Vector3 rg = myRigidbody.velocity;
						rg.z *= Mathf.Clamp01(1.0f - angle);	// 反射しそうだったら、Z軸スピードを削ってやる
						myRigidbody.velocity = rg;
					}
				}
			}
		}
	
    }
	
	//----------------------------------------
	protected override void OnCollisionStay(Collision collision)
    {
		// Any lingering contact during Shot enables startShot's low-speed stop check. startShot
		// ignores contacts made in the first 0.5 s after launch.
		base.OnCollisionStay(collision);

		switch (nowMode) {
		case NorvaLix.CharaMode.Shot:
			this.shotEndSpeedCheck = true;
			break;
		}
    }
	
	//----------------------------------------
	protected virtual void OnApplicationPause(bool pauseStatus)
    {
        // On resume (pauseStatus false), a pull in progress is cancelled back to Set and any
        // navigation line is cleared.
        if (pauseStatus == false)
        {
            if (nowMode == NorvaLix.CharaMode.Pull)
            {
                cancelPull();

                if (NorvaLixManager.Instance.CheckShotNavigation())
                {
                    NorvaLixManager.Instance.battleShotLineManagerGUI.ClearNavigate();
                }
            }
        }
    }

	#endregion
	
	#region - overrideable -

	//----------------------------------------
	public override void ResetData() {
		// Along with the base reset, this turns off interpolation, resets drag, clears the
		// hit-attack latch and drops power-up and wait-for-skill state.
		base.ResetData();

		if (this.myRigidbody) {
			this.myRigidbody.interpolation = RigidbodyInterpolation.None; 	// 補完オフ
			ResetRigidbodyDrag();
		}

		this.runHitAttack = false;		// 衝突ヒット攻撃を発動済み
		this.goHitAttack = false;		// 衝突ヒット攻撃を発動
		this.powerUpSweets = false;
		this.waitForSkillFinish = false;
	}
	
	//----------------------------------------
	public virtual IEnumerator NotifyBattleInitialize() {
		yield break;
	}
	
	//----------------------------------------
	public virtual void NortifySetupNextWaveState() {
		
	}
	
	//----------------------------------------
	public virtual void NotifyBattleRetry() {
		// Both retry and destroy clear every skill buff through AbsoluteResetAllSkillBuff.
		this.AbsoluteResetAllSkillBuff();
	}
	
	//----------------------------------------
	public virtual void NotifyBattleContinue(bool powerUpFlag) {
	}
	
	//----------------------------------------
	public virtual void NotifyBattleDestroy() {
		this.AbsoluteResetAllSkillBuff();
	}
	
	//----------------------------------------
	public virtual void NotifyBattleWin() {
	}
	
	//----------------------------------------
	public override void NotifyKill( int targetID, bool weak ) {
		// A weak kill feeds the weak-hit counter. Every kill, weak or not, increments the parallel
		// kill count.
		if (weak == true) {
			// スコアアタック用
			AddScoreWeakHitCount();
		}
		
		NorvaLixManager.Instance.ScoreAttackIncrementTapSkillParallelKillCount();
	}
	
	//----------------------------------------
	public override void NotifyHitDamage( int targetID, float alldamage, float turedamage, bool weak ){
		if (weak == true) {
			// スコアアタック用
			AddScoreWeakHitCount();
		}
	}

	protected override void notifyDamage(float alldamage, float turedamage, bool dead, bool weak) {
		base.notifyDamage(alldamage, turedamage, dead, weak);
		
		// Deaths are counted only in score-attack activity battles.
		if (NorvaLixManager.Instance && NorvaLixManager.Instance.IsScoreAttackActivityBattle() && dead == true) {
			//　やられた回数を増やしておく
			GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddCharacterDeadCount();
		}
	}

	//----------------------------------------
	public virtual void NotifyShotRouletetResult(NorvaLix.ShotRouletteResult result) {
	}

	//----------------------------------------
	public virtual void NotifySummonedByPrincessOrder() {
	}

	//----------------------------------------
	protected override void getAssetBundleNames( System.Collections.ArrayList abnames ){
		// 基底クラスのアセットバンドル名の取得
		base.getAssetBundleNames( abnames );

        // Every configured skill and drop-item name is appended to the asset bundle list. Single
        // names are added as they stand, while only the two sweets shield names are skipped when
        // null or empty.
        if (tapSkillNames != null) {
			foreach (string n in tapSkillNames) {
				abnames.Add( n );
			}
		}

		if (extendDeadSkillNames != null) {
			foreach (string str in extendDeadSkillNames) {
				abnames.Add(str);
			}
		}

		// スキルのアセットバンドル名の追加
		abnames.Add( this.hitSkillName );
		abnames.Add( this.forwardStepSkillName );
		abnames.Add( this.backStepSkillName );
		abnames.Add( this.runningSkillName );
        abnames.Add( this.shotSkillName );

		abnames.Add( this.playerDeadDropItemAssetName );
		abnames.Add( this.npcDeadDropItemAssetName );
		
		abnames.Add( this.transformSkillName );
		if (this.otherSkillNames != null) {
			foreach (string abname in this.otherSkillNames) {
				abnames.Add(abname);
			}
		}
		abnames.Add( this.stageWinSkillName );

		if( !string.IsNullOrEmpty(this.sweetsShieldSkillName) ){
			abnames.Add(this.sweetsShieldSkillName);
		}
		if( !string.IsNullOrEmpty(this.sweetsShieldBreakSkillName) ){
			abnames.Add(this.sweetsShieldBreakSkillName);
		}
	}

	//----------------------------------------
	// スキルレベル
	//----------------------------------------
	
	// スキルレベルを設定する
	public virtual void SetSkillLevel( int level ){
		// No range check is made here. The readers bound skillLevel - 1 themselves, and
		// SelectNormalSkill copies it unchecked.
		this.skillLevel = level;
	}
	
	// スキルレベルを取得する
	public int GetSkillLevel(){
		return this.skillLevel;
	}
	
	// 通常スキルの種類をスキルレベルに合わせて取得
	public override void SelectNormalSkill() {
		// Converts the one-based level to a zero-based index; for example, level 3 gives
		// normalSkillIndex 2.
		this.normalSkillIndex = this.skillLevel - 1;
	}

	//----------------------------------------
	public virtual void GoTapSkill(int index) {
		// The avatar's asset name wins. Only a null result falls back to tapSkillNames. The camera
		// is adjusted after the skill starts.
		string assetName = null;

		if (this.myAvatar != null) {
			assetName = this.myAvatar.GetTapSkillAssetName(index);
		}
		
		if (assetName == null) {
			assetName = GetTapSKillName(index);
		}

		this.goSkill(	assetName, true, false );
		this.adjustTapSkillCamera();
	}

	//----------------------------------------
	/// <summary>
	/// skill assetbundle nameを取得。Avatarから取得できない場合は、こちらから取得する
	/// </summary>
	/// <returns></returns>
	/// <param name="index"></param>
	protected virtual string GetTapSKillName(int index) {
		// An out-of-range index or a missing array yields an empty string, not null, unlike
		// GetNormalSkillName.
		string ret = string.Empty;
		if ((this.tapSkillNames != null) && (index >= 0) && (index < this.tapSkillNames.Length)) {
			ret = this.tapSkillNames[index];
		}
		
		return ret;
	}

	//----------------------------------------
	protected void	adjustTapSkillCamera() {
		// For ZoomOut with cameraZoomSize 20, a current size of 15 becomes 20 while a current size
		// of 25 stays 25. Preview battles never move the camera.
		switch (tapCameraMode) {
		case TapCameraMode.None:
			break;

		default:
			// プレビュー時カメラ調整なし
			if (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview) {
				break;
			}
			
			Goe2DCameraController	cameraScript = NorvaLixManager.Instance.GetCameraScr();
			if (cameraScript) {
				switch (tapCameraMode) {
				case TapCameraMode.AllCharacterCamera:
					// 全員が画角いっぱいになるように調整
					cameraScript.SetAutoCameraToAllCharacter(0.6f, myTransform, 5.0f, false, false, Goe2DCameraController.EndLimitMode.None);
					break;
					
				case TapCameraMode.ZoomOut:
					float size = Mathf.Max(cameraZoomSize, cameraScript.GetNowCameraSize());
					
					Vector3	offset = new Vector3(	0.0f, cameraZoomOffset.y, cameraZoomOffset.z );
					
					if (myTransform.forward.z < 0.0f) {
						offset = -offset;
					}
					
					// カメラ移動
					Vector3 pos = offset + myTransform.position;
					cameraScript.SetAutoCameraToPosition(pos, size, 0.6f, false, false);
					
					break;
				}
			}
			
			break;
		}
	}

	//----------------------------------------
	public virtual void GoTapSkill() {
		// Uses the tap skill that matches the current level, for example index 1 at level 2.
		this.GoTapSkill(this.skillLevel - 1);
	}
	
	//----------------------------------------
	public override void GoNormalSkill( int index, bool isMain ){
		// The avatar is asked first, with the facing direction. Only a null result falls back to
		// the controller's name arrays.
		string assetName = null;

		if (this.myAvatar != null) {
			assetName = this.myAvatar.GetNormalSkillAssetName(index, this.CheckRightDirection());
		}

		if (assetName == null) {
			assetName = this.GetNormalSkillName(index);
		}
		
		this.goSkill( assetName, isMain, false );
	}
	
	//----------------------------------------
	/// <summary>
	/// skill assetbundle nameを取得。Avatarから取得できない場合は、こちらから取得する
	/// </summary>
	/// <returns></returns>
	/// <param name="index"></param>
	protected virtual string GetNormalSkillName(int index) {
		string ret = null;
		string[] displaySkillNames;
		
		// Left-facing names are used only when the array is non-empty and the unit faces left.
		// Otherwise normalSkillNames is used in both directions.
		if ((this.leftNormalSkillNames != null) && (this.leftNormalSkillNames.Length > 0) && (this.CheckRightDirection() == false)) {
			displaySkillNames = this.leftNormalSkillNames;
		} else {
			displaySkillNames = this.normalSkillNames;
		}

		// Out of range or missing arrays return null.
		if ((displaySkillNames != null) && (index >= 0) && (index < displaySkillNames.Length)) {
			ret = displaySkillNames[index];
		}

		return ret;
	}
	
	//----------------------------------------
	public virtual void GoHitSkill() {
		this.goSkill( this.hitSkillName, true, false );
	}

	//----------------------------------------
	public virtual void GoForwardStepSkill() {
		this.goSkill( this.forwardStepSkillName, true, false );
	}
	
	//----------------------------------------
	public virtual void GoBackStepSkill() {
		this.goSkill( this.backStepSkillName, true, false );
	}

	//----------------------------------------
	public virtual void GoRunningSkill() {
		this.goSkill( this.runningSkillName, true, false );
	}
    //----------------------------------------
    public virtual void GoShotSkill() {
        this.goSkill(this.shotSkillName, true, false);
    }

	//----------------------------------------
	public bool IsShot() {
		// True while the unit is aiming, flying or running a shot-derived skill, or in second
		// attack mode. Inactive or dead units are never considered shooting.
		if (IsActive() == false) {
			return false;
		}
		
		if (IsDead() == true) {
			return false;
		}
		
		switch (nowMode) {
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
		case NorvaLix.CharaMode.Shot:
		case NorvaLix.CharaMode.HitSkill:
		case NorvaLix.CharaMode.TapSkill:
		case NorvaLix.CharaMode.PreViewShot:
		case NorvaLix.CharaMode.PreViewSet:
			return true;

		default:
			if (Is2ndAttackMode() == true) {
				return true;
			}
			break;
		}
		
		return false;
	}

	//----------------------------------------
	public bool IsField() {
		// True for active, living units in any mode other than waiting or aiming, for example
		// Standby, Shot or a skill mode.
		if (IsActive() == false) {
			return false;
		}
		
		if (IsDead() == true) {
			return false;
		}

		switch (nowMode) {
		case NorvaLix.CharaMode.None:
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
		case NorvaLix.CharaMode.PreViewShot:
		case NorvaLix.CharaMode.PreViewSet:
		case NorvaLix.CharaMode.RouletteWait:
			return false;

		default:
			return true;
		}
	}

	//----------------------------------------
	public virtual void GoStepSkill() {
		// Example with maxSearchLength 8, minSearchLength 2 and skill scale 1.5: the surface
		// distance len = targetDist - targetR steps forward at 12 or more and back at 3 or less. A
		// limit under 0.01 disables that direction, and the forward check wins if both match.
		if (this.isTargetPos == false) {
			return;
		}
		
		float		skillScale	= this.mySkillManager.GetSkillScale();
		int			i			= (int)this.nowEnemySearchMode;

		if ((this.enemySeartchBoxs != null) && (i < this.enemySeartchBoxs.Length) && (i >= 0)) {
			BriterenEnemySearchBox searchBox = this.enemySeartchBoxs[i];
			
			if (searchBox) {
				float len = Mathf.Max(targetDist - targetR, 0.0f);
				
				if (len >= searchBox.maxSearchLength * skillScale && searchBox.maxSearchLength >= 0.01f) {
					this.GoForwardStepSkill();
					return;
				}
				
				if (len <= searchBox.minSearchLength * skillScale && searchBox.minSearchLength >= 0.01f) {
					this.GoBackStepSkill();
					return;
				}
			}
		}
	}

	//----------------------------------------
	public virtual void GoStageWinSkill() {
		// A stage-specific win skill replaces the regular win skill when one is named.
		if (!string.IsNullOrEmpty(stageWinSkillName)) {
			this.goSkill(stageWinSkillName, true, false);
		} else {
			this.GoWinSkill();
		}
	}

	//----------------------------------------
	public void GoTransformSkill() {
		this.goSkill(this.transformSkillName, true, false);
	}

	//----------------------------------------
	// ショット方向ベクトル取得
	//----------------------------------------
	public Vector3 GetShotVector() {
		// Same formula startShotWait uses: the vector from the drag point back to the start,
		// flattened to the Y–Z plane.
		Vector3	shotTargetVector = pullPos - pullTargetPos;
		shotTargetVector.x = 0.0f;
		
		return shotTargetVector;
	}

	//----------------------------------------
	public override Vector3 GetHpPoint() {
		// Both branches raise the point by twice the transform's Y scale. They differ only in
		// whether the base point comes from the base class or from the transform position.
		if (this.useAvatarBodyHpPoint == false) {
			return this.CalcDefaultHpPoint();
		}
		
		// 骨情報、座標に存在しないキャラクター
		Vector3 top = base.GetHpPoint();

		top.y += this.myTransform.localScale.y * 2.0f;
		return top;
	}
	
	//----------------------------------------
	private Vector3 CalcDefaultHpPoint() {
		Vector3	topPos	= this.myTransform.position;
		float	cy		= this.myTransform.localScale.y * 2.0f;

		topPos.y += cy;
		
		return topPos;
	}
	
	//----------------------------------------
	protected float GetHpDispOffsetY() {
		return hpDispOffsetY;
	}

	//----------------------------------------
	// カスタムイベント実行用
	//----------------------------------------
	public void SetPlayerComaTransform( Transform t ) {
		this.playerComaTransform = t;
	}
	
	//----------------------------------------
	public float getPlayerComaY() {
		// Falls back to the stored shot position's height when no marker is set.
		if (this.playerComaTransform != null) {
			return this.playerComaTransform.position.y;
		}
		
		return this.shotSetPosition.y;
	}

	//----------------------------------------
	//----------------------------------------
	public void SetShotPosition(Vector3 pos) {
		this.shotSetPosition = pos;
	}

	//----------------------------------------
	public virtual Vector3 GetShotPosition() {
		return this.shotSetPosition;
	}

	//----------------------------------------
	public virtual void SetShotWaitPosition(Vector3 pos) {
		this.shotWaitPosition = pos;
	}

	//----------------------------------------
	public virtual Vector3 GetShotWaitPosition() {
		return this.shotWaitPosition;
	}

	//----------------------------------------
	public virtual float GetPowerUpScale() {
		// Multiplier applied to collider-based heights while powered up.
		return 2.5f;
	}

	//----------------------------------------
	// ナビ用座標
	//----------------------------------------
	public Vector3 GetNavigatePosition() {
		// With colliderHeight 0.7 and no power-up, the Y adjustment is -0.7 + 0.7 = 0. Powered up,
		// it is -1.75 + 0.7 = -1.05.
		Vector3 ret = this.myTransform.position;
		ret.y -= this.colliderHeight * (this.CheckPowerUpSweets() ? this.GetPowerUpScale() : 1.0f);
		ret.y += 0.7f;
		return ret;
	}
		
	//----------------------------------------
	// ナビ用点の距離補正値
	//----------------------------------------
	public float GetShotLineOffsetY() {
		
		// 足下から補正
		float ret = -this.colliderHeight * (this.CheckPowerUpSweets() ? this.GetPowerUpScale() : 1.0f);
		// The fixed 0.7 matches the lift in GetNavigatePosition, so the shot line and the
		// navigation point share the same base.
		ret += 0.7f;
		
		// キャラごとの調整用
		ret += this.ShotLimeYOffSet;
		
		return ret;
	}

	//----------------------------------------
	public float GetColliderHeight(){	// ※ 初期値はcolliderHeightにしていましたが、キャラクターのコライダー位置も考慮して再計算することにしました
		// Reads the first avatar collider. For a capsule with radius 0.5 and center.y 0.2 the
		// result is 0.3, or 0.75 when powered up. A non-capsule collider falls back to
		// colliderHeight. myAvatar and its collider list must exist.
		CapsuleCollider cc = this.myAvatar.myColliders[0] as CapsuleCollider;
		
		float	r = 0;
		
		if( cc ){
			r = ( cc.radius - cc.center.y );
		} else {
			r = this.colliderHeight;
		}
		r = r * ( this.CheckPowerUpSweets() ? this.GetPowerUpScale() : 1.0f );
		
		return r;
	}

	//----------------------------------------
	public virtual void MoveShotSetPosition(float moveTime) {
		// Stops a running eventMoving by name before starting a new one. This only works because
		// both move methods start it by name.
		this.StopCoroutine("eventMoving");

        this.eventMoveTime = moveTime;
		this.eventMovePos = this.GetShotPosition();
		this.eventMovePos.y = this.getPlayerComaY();

        // カプセル形状の中心座標を取得
        BriterenAvatar avatar = this.myAvatar;
        CapsuleCollider cc = avatar.myColliders[0] as CapsuleCollider;

		float centerY = 0.0f;
        if(cc != null)
        {
            centerY = cc.center.y;
        }

        // With colliderHeight 0.7 and centerY 0, the unpowered target lands at coma Y + 0. Powered
        // up with Y scale 1.25, it lands at coma Y + 0.875 - 0.7 = 0.175.
        if (this.powerUpSweets)
        {
			this.eventMovePos.y += this.myTransform.localScale.y * (this.colliderHeight - centerY) - 0.7f;
        }
		else
        {
			this.eventMovePos.y += this.colliderHeight - centerY - 0.7f;

		}
	

        this.StartCoroutine("eventMoving", EventMoveType.ShotSet);
	}

	//----------------------------------------
	public virtual void MoveShotWaitPosition(float moveTime) {
		// Same target math as MoveShotSetPosition, but toward the stored shot-wait position.
		this.StopCoroutine("eventMoving");
		
        this.eventMoveTime = moveTime;
		this.eventMovePos = this.GetShotWaitPosition();
		this.eventMovePos.y = this.getPlayerComaY();
		
        // カプセル形状の中心座標を取得
        BriterenAvatar avatar = this.myAvatar;
        CapsuleCollider cc = avatar.myColliders[0] as CapsuleCollider;
		
		float centerY = 0.0f;
        if(cc != null)
        {
            centerY = cc.center.y;
        }
		
        if (this.powerUpSweets)
        {
			this.eventMovePos.y += this.myTransform.localScale.y * (this.colliderHeight - centerY) - 0.7f;
        }
		else
        {
			this.eventMovePos.y += this.colliderHeight - centerY - 0.7f;
		}

        this.StartCoroutine("eventMoving", EventMoveType.ShotWait); 
	}

	//----------------------------------------
	public enum EventMoveType {
		ShotSet,
		ShotWait,
		Win,
	}

	//----------------------------------------
	protected virtual IEnumerator eventMoving(EventMoveType mtype) {
        // Plays the running skill and an animated move covering the displacement to eventMovePos
        // over eventMoveTime. It waits that long, then stops the skill. The displacement is taken
        // once at the start.
        this.SetDirMode(NorvaLix.DirMode.MoveLeftRight, false);
		this.GoRunningSkill();

        BriterenSkillManager2 sm = this.GetSkillManager();

		//----------------------------------------
		// 移動演出
        sm.SetMovingAnimation(this.eventMovePos - this.myTransform.position, true, this.eventMoveTime, 1.5f, true, 0, true, false);
        yield return new WaitForSeconds(this.eventMoveTime);

        //move -> wait
        switch( mtype ){
        case EventMoveType.ShotSet:
        case EventMoveType.ShotWait:
            //----------------------------------------
            // 移動演出 -> 待機演出
            this.SetDirMode(NorvaLix.DirMode.Right, false);
            break;
        }

        this.StopSkill();
	}
	
	//----------------------------------------
	public virtual void StartBodyScalingIn(NorvaLix.PowerUpType powtype, bool instant) {
		// A non-running unit is powered up only when instant is set. Status multipliers are
		// applied on every call, but the scale animation plays only on the first non-instant call.
		// Instant calls reapply the fixed 1.25 body scale each time.
		if (!this.IsRunning() && !instant) {
			return;
		}

        this.SetPowerUp(1.5f, 1.5f, 1.0f);

		if (this.powerUpSweets == false || instant == true) {
			this.powerUpSweets = true;
			
			if (instant) {
				float scl = 1.25f;
				this.setBodyScaling(scl, 1.5f);
			} else {
				this.StartBodyScaling("BodyScalingIn", 1.25f, 1.25f, 1.5f);
			}
		}
		
		// 変身している側（見た目を担当している側）
		BriterenPlayerBattleController2	transformOwner = this.GetTransformOwnerPlayerBattleController();
		// The controller that provides the visuals receives the same power-up instantly, so both
		// sides of a transformation stay in sync.
		if (transformOwner != null) {
			if (transformOwner != this) {
				// 見た目を担当している側にも反映させる
				transformOwner.StartBodyScalingIn(powtype, true);
			}
		}
	}

	//----------------------------------------
	public virtual void StartBodyScalingOut(bool instant) {		
        // Status multipliers are reset unconditionally. The scale itself is reverted only if the
        // unit was powered up or instant is set, and an inactive object skips the animation.
        this.SetPowerUp(1.0f, 1.0f, 1.0f);      //ステータスを戻す

        if (this.powerUpSweets == false && instant == false) {
			return;
		}
		
		this.powerUpSweets = false;
		
		if (instant) {
			this.resetBodyScaling();
		} else {
			GameObject gObj = this.myGameObject;
			if (gObj != null) {
				if (gObj.activeSelf == true) {
					this.StartBodyScaling("BodyScalingOut", 1.0f, 1.0f, 1.0f);
				}
			}
		}
	}

	//----------------------------------------
	public bool CheckPowerUpSweets() {
		return this.powerUpSweets;
	}

	//----------------------------------------
	protected void SetPowerUpSweetsFlag( bool powerUp ) {
		this.powerUpSweets = powerUp;
	}
	
	//----------------------------------------
	public void SetPowerUpSweets( bool powerUp ) {
		// Sets the flag without touching scale or status; StartBodyScalingIn and
		// StartBodyScalingOut handle those.
		this.powerUpSweets = powerUp;
	}

	//----------------------------------------
	public void SetNpcFlag( bool flag )
    {
		this.isNpc = flag;
	}

	//----------------------------------------
	public bool IsNpc() {
		return this.isNpc;
	}

	//----------------------------------------
	protected override bool IsLanded(float height) {
        // Passes a fixed layer mask to RayToLand.
        int layer = 1342193665;
		bool result = this.RayToLand(height, layer);
		return result;
	}

	//----------------------------------------
	public virtual string GetDeadDropItemAssetName() {
		if (this.IsNpc()) {
			return this.npcDeadDropItemAssetName;
		}
		return this.playerDeadDropItemAssetName;
	}

	//----------------------------------------
	public override void GoDeadSkill() {
		// Example: at skillLevel 2, extendDeadSkillNames[1] is used if it is non-empty. Otherwise,
		// or when the array is missing or too short, deadSkillName is played.
		string assetName = null;

        // 特殊な死亡スキルは存在するか？
		if (this.extendDeadSkillNames != null && skillLevel - 1 >= 0 && skillLevel - 1 < this.extendDeadSkillNames.Length) {
			assetName = this.extendDeadSkillNames[this.skillLevel - 1];
		}

        // なければデフォを設定
		if (string.IsNullOrEmpty(assetName)) {
			assetName = this.deadSkillName;
		}

		this.deadSkillObj = this.goSkill( assetName, true, false );
	}

    /// <summary>
    /// Calls UnlinkTracer on every particle element of the last dead skill object. The object must
    /// carry a GoeSkill2 component.
    /// </summary>
    public void ReleaseDeadSKill()
    {
        if (this.deadSkillObj != null)
        {
            GoeSkill2 c = this.deadSkillObj.GetComponent<GoeSkill2>();
            for (int i = 0; i < c.skillElements.Length; ++i)
            {
                BriterenSkillBaseElement2 ele = c.skillElements[i];
                if (ele != null)
                {
                    BriterenSkillParticleElement2 pele = ele as BriterenSkillParticleElement2;
                    if (pele != null)
                    {
                        pele.UnlinkTracer();
                    }
                }
            }
        }
    }

	#endregion
	
	#region - baseclass override -

	//----------------------------------------
	//----------------------------------------
	public override int GetAtkCriticalPower() {
		// Worked example: base 500 + equipment buff 200 + supporter buff 100 + addCriticalPower 50
		// = 850. Sums below 0 or above 10000 are clamped.
		int	power	= GoeDynamicStatusManager.Instance.battleBaseCriticalRate;

		power += GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.CriticalUp);

        //サポーターバフ
        if (GoeGenericFunction.Instance != null)
        {
            power += GoeGenericFunction.Instance.GetSupporterBuffBalue(GoePrincessEquipItem.MainEffectType.CriticalUp);
        }

		power += this.addCriticalPower;
		power = Mathf.Clamp(power, 0, 10000);

		return power;
	}

	public override int GetDefBlockPower() {
		// Same summation as the critical rate, using the BlockUp buffs and addBlockPower, clamped
		// to 0..10000.
		int	power	= GoeDynamicStatusManager.Instance.battleBaseBlockRate;

		power += GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(GoePrincessEquipItem.MainEffectType.BlockUp);

        //サポーターバフ
        if (GoeGenericFunction.Instance != null)
        {
            power += GoeGenericFunction.Instance.GetSupporterBuffBalue(GoePrincessEquipItem.MainEffectType.BlockUp);
        }

		power += this.addBlockPower;
		power = Mathf.Clamp(power, 0, 10000);

		return power;
	}

	#endregion
	
	#region - virtual preview -

	//----------------------------------------
	public virtual void RestartSkillPreView() {
	}

	//----------------------------------------
	public virtual void RestartNPCLevelUp() {
	}

	#endregion
	
	#region - virtual base -

	//----------------------------------------
	public void CopyBattleParamater( BriterenPlayerBattleController2 bc, float offsetY ) {
		// Places this unit on the source unit, raised by offsetY times the source avatar scale;
		// offsetY 1 at scale 1.25 lifts it 1.25. fixedOldPos is reseeded so the speed cap does not
		// treat the jump as motion. HP is carried as a fraction, so 50% of the source becomes 50%
		// of this unit's maximum.
		float scl = bc.GetAvatar().GetScale();
		this.myTransform.position = bc.myTransform.position + new Vector3( 0.0f, (offsetY * scl), 0.0f );
		this.myTransform.rotation = bc.myTransform.rotation;
		this.fixedOldPos = this.myTransform.position;
		this.fixedDirection = Vector3.zero;

		this.SetUnitType( bc.myUnitType );
		
		this.battleTurn = bc.GetBattleTurn();
		this.atkOrder = bc.GetAttackOrder();
		
		// Velocities are copied only into a non-kinematic body.
		if (this.myRigidbody.isKinematic == false) {
			this.myRigidbody.velocity			= bc.myRigidbody.velocity;
			this.myRigidbody.angularVelocity	= bc.myRigidbody.angularVelocity;
		}

		if (bc.CheckPowerUpSweets()) {
			this.StartBodyScalingIn(NorvaLix.PowerUpType.Transform, true);
		} else {
			this.StartBodyScalingOut(true);
		}
		
		this.hpPower = bc.GetHpPercent() * this.GetMaxHp();
		this.dirLockTime = 0.0f;
		
		this.CopySkillBuff( bc, false );
	}

	//----------------------------------------
	public void StartTransform(bool invisibleStart, string afterSkillName, float offsetY) {
		// Only a transform avatar with a linked avatar hands off to the manager. The transformed
		// skill plays whenever the avatar is a transform avatar.
		BriterenTransformAvatar	transformAvatar = this.GetAvatar() as BriterenTransformAvatar;
		if (transformAvatar) {
			BriterenAvatar linkAvatar = transformAvatar.GetLinkAvatar();
			if (linkAvatar) {
				BriterenPlayerBattleController2	linkedBC = linkAvatar.GetBattleController() as BriterenPlayerBattleController2;
				
				if (NorvaLixManager.Instance) {
					NorvaLixManager.Instance.SetupTransformPlayer(this, linkedBC, invisibleStart, afterSkillName, offsetY);
				}
			}
			
			transformAvatar.GoTransformedSkill(true);
		}
	}

	//----------------------------------------
	public BriterenPlayerBattleController2 GetTransformPlayerBattleController() {
		// Returns the linked avatar's player controller, or null when this avatar is not a
		// transform avatar, has no link, or the link's controller is of another type.
		BriterenTransformAvatar	transformAvatar = this.GetAvatar() as BriterenTransformAvatar;
		if (transformAvatar) {
			BriterenAvatar linkAvatar = transformAvatar.GetLinkAvatar();
			if (linkAvatar) {
				BriterenPlayerBattleController2	bc = linkAvatar.GetBattleController() as BriterenPlayerBattleController2;
				return bc;
			}
		}
		
		return null;
	}

	//----------------------------------------
	public BriterenPlayerBattleController2 GetTransformOwnerPlayerBattleController() {
		BriterenTransformAvatar	transformAvatar = this.GetAvatar() as BriterenTransformAvatar;
		// The Owner avatar, or a character that is not transformed, owns itself. A transformed
		// avatar's owner is its linked controller.
		if (transformAvatar && transformAvatar.transformAvatarType != NorvaLix.TransformAvatarType.Owner) {
			BriterenAvatar linkAvatar = transformAvatar.GetLinkAvatar();
			if (linkAvatar) {
				BriterenPlayerBattleController2	bc = linkAvatar.GetBattleController() as BriterenPlayerBattleController2;
				return bc;
			}
		}
		
		// 変身せずに退場してるのでオリジナルの自分がオーナー
		return this;
	}

	//----------------------------------------
	//----------------------------------------
	protected override bool searchTargetPoint(bool far, NorvaLix.UnitType ttype, out Vector3 outpos, out float outr, out float outdist, out int outtargetid) {
		// The far and ttype arguments are not read. Enemy search uses enemySearchType and coin
		// search uses coinSearchType. The order is: priority target in the current box, then a
		// coin through the box (element 6 when there are seven), then the base coin search.
		// Outputs are zeroed first, so a miss returns zeros.
		outpos		= Vector3.zero;
		outr		= 0.0f;
		outdist		= 0.0f;
		outtargetid	= 0;
		
		bool	ret		= false;
		bool	isFar	= this.enemySearchType == SearchType.Farthest;
        bool    isSearchCoin = false;

		if (NorvaLixManager.Instance) {
            isSearchCoin = NorvaLixManager.Instance.CheckCoinSearch();
		}

		int	i = (int)this.nowEnemySearchMode;
		if ((this.enemySeartchBoxs != null) && (i < this.enemySeartchBoxs.Length) && (i >= 0)) {
			BriterenEnemySearchBox searchBox = this.enemySeartchBoxs[i];
			
			if (searchBox) {
				//----------------------------------------
				// まずは最優先ターゲットを探す
				ret = searchBox.SearchNearTargetPoint(true, false, this.mySkillManager.GetSkillScale(), isFar, out outpos, out outr, out outdist, out outtargetid);
				
				if (!ret && isSearchCoin && this.useCoinSearchBox) {
					// なかったらコインを探す
					// 接触判定大がデータとしてなければ、接触判定小を使用
					if (this.enemySeartchBoxs.Length == 7) {
						searchBox = this.enemySeartchBoxs[6];
					}
					ret = searchBox.SearchNearTargetPoint( true, true, this.mySkillManager.GetSkillScale(), isFar, out outpos, out outr, out outdist, out outtargetid );
				}
			}
		}
		
		// 攻撃対象を見つけられなかったのでコインを探す
		if (!ret && isSearchCoin) {
			bool	coinFar	= this.coinSearchType == SearchType.Farthest;
			ret = base.searchTargetPoint(coinFar, NorvaLix.UnitType.Coin, out outpos, out outr, out outdist, out outtargetid);
		}

		return ret;
	}
	
	//----------------------------------------
	public bool CheckSearchBox( Vector3 pos, float r) {
		// Tests whether a sphere at pos with radius r lies in the current mode's box, scaled by
		// the skill scale. With no valid box the answer is false.
		int	i = (int)this.nowEnemySearchMode;
		
		if (this.enemySeartchBoxs != null && i < this.enemySeartchBoxs.Length && i >= 0) {
			BriterenEnemySearchBox searchBox = this.enemySeartchBoxs[i];
			if (searchBox) {
				return searchBox.CheckSearchBox(this.mySkillManager.GetSkillScale(), pos, r);
			}
		}
		return false;
	}

	//----------------------------------------
	//----------------------------------------
	protected override void updateEnemySearch() {
		// Waiting and aiming modes drop the target, and skill modes keep the target they had.
		// Standby searches again at random 0.03–0.06 s intervals timed by azw. Shot searches every
		// frame.
		switch (this.nowMode) {
		case NorvaLix.CharaMode.None:
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
		case NorvaLix.CharaMode.RouletteWait:
		case NorvaLix.CharaMode.PreViewSet:
			// 待ちモードはターゲットなし
			this.isTargetPos = false;
			break;
			
		case NorvaLix.CharaMode.HitSkill:
		case NorvaLix.CharaMode.TapSkill:
		case NorvaLix.CharaMode.SecondSkill:
		case NorvaLix.CharaMode.FrontBackStep:
			break;
			
		case NorvaLix.CharaMode.Standby:
			// ターゲット更新は若干Standbyモードの時は遅くても良い
			if ( Time.time >= azw ) {
				
				// エネミーサーチ
				SearchingTarget();
				azw = Time.time + Random.Range(0.03f, 0.06f);
			}
			break;
			
		case NorvaLix.CharaMode.Shot:
		case NorvaLix.CharaMode.PreViewShot:
			// ショット時には常に
			// エネミーサーチ
			SearchingTarget();
			break;
		}
	}
	
	//----------------------------------------
	public void SearchingTarget() {
        // Writes straight into the base target fields. GoStepSkill reads targetDist and targetR
        // after this.
        if (searchTargetPoint(false, NorvaLix.UnitType.Enemy, out targetPos, out targetR, out targetDist, out targetId))
        {
            isTargetPos = true;
        }
        else
        {
            isTargetPos = false;
        }
	}
	
	//----------------------------------------
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
		// Runs after the base mode change: power-up teardown first, then the direction lock reset,
		// then per-mode setup, then the pet notification.
		base.battleChangeMode(oldmode);
		
		if (this.powerUpSweets == true) {
			switch (this.nowMode) {
			// Death-type modes shrink with animation, while Out reverts the scale instantly.
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.Lose:
			case NorvaLix.CharaMode.DeadOut:
            case NorvaLix.CharaMode.LoseAWave:
				this.StartBodyScalingOut(false);
				break;

			case NorvaLix.CharaMode.Out:
				this.StartBodyScalingOut(true);
				break;
			}
		}

		switch (this.nowMode) {
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.Win:
		case NorvaLix.CharaMode.Lose:
		case NorvaLix.CharaMode.PreViewSet:
			this.dirLockTime = 0.0f;
			break;
		}

		switch( this.nowMode ){
		case NorvaLix.CharaMode.None:
			// Returning to None stops every coroutine on this component, including pull, shot and
			// body scaling, before idling.
			this.StopAllCoroutines();
			
			this.myAvatar.StopSkillAnimation(true);
			this.myAvatar.SetBaseAnimation("idle");
			
			this.SetDirMode(NorvaLix.DirMode.Right, false);
			break;
		
		case NorvaLix.CharaMode.Set:
			StartCoroutine( startSet() );
			break;
			
		case NorvaLix.CharaMode.Pull:
			StartCoroutine( startPull() );
			break;
			
		case NorvaLix.CharaMode.ShotWait:
            StartCoroutine( startShotWait() );
			break;
			
		case NorvaLix.CharaMode.Shot:
			// Entering Shot at Time.time 10.00 lets taps become tap skills only from 10.06 onward.
			this.tapSkillPermissionTime = Time.time + TAP_SKILL_PERMISSION_TIME;
			
            StartCoroutine( startShot() );

			// All HP gauges are hidden and then shown again: the shooter's gauge at once and every
			// other player's after 1.2 s.
			NorvaLixManager.Instance.battleHpManagerGUI.ShowAll(false);
			for( int i = 0; i < NorvaLixManager.Instance.playerUnits.Count; i++ ){
				if (NorvaLixManager.Instance.playerUnits[i] == null) {
					continue;
				}
				
				NorvaLixController2 bc = NorvaLixManager.Instance.playerUnits[i] as NorvaLixController2;
				
				float showWaitTime	= 0.0f;
				if( bc.GetID() != this.GetID() ){
					// 発射キャラ以外は少し遅れると
					showWaitTime	= 1.2f;
				}
				
				NorvaLixHpGUI gui = bc.GetMyHPGUI();
				if (gui != null) {
					gui.Show( true, showWaitTime );
				}
			}
			break;
			
		case NorvaLix.CharaMode.HitSkill:
            StartCoroutine( startHitSkill() );
			break;
			
		case NorvaLix.CharaMode.TapSkill:
            StartCoroutine( startTapSkill() );
			break;
			
		case NorvaLix.CharaMode.Standby:
			this.startStandby();
			break;
		
		case NorvaLix.CharaMode.FrontBackStep:
			this.startFrontBackStep();
			break;
			
		case NorvaLix.CharaMode.SecondSkill:
			this.startSecondSkill();
			break;
		
		case NorvaLix.CharaMode.RouletteWait:
			this.resetTutorialShootVector();
			break;
		}
				
		// The pet is told its master died unless the unit is running or resurrecting.
		if ( !IsRunning() && !IsResurrection() ) {
			
			if (myPet != null) {
				myPet.NotifyMasterDied();
			}
			
		} else {
			
			if (myPet != null) {
				myPet.NotifyMasterAlive();
			}
			
		}
		
	}
	
	//----------------------------------------
	//----------------------------------------
	private IEnumerator	startSet() {
		// Aiming uses the tap skill search box. The coroutine finishes immediately.
		this.nowEnemySearchMode = SearchMode.TapSkill;
		yield break;
	}

	//----------------------------------------
	private IEnumerator	startPull() {
        // Exits at once if the mode changed again before the coroutine began.
        if (this.nowMode != NorvaLix.CharaMode.Pull) {
            yield break;
        }

		//----------------------------------------
		
		// 姫の指示がだせるならUIに表示する
		if (NorvaLixManager.Instance.princessUnit.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None) {
			NorvaLixManager.Instance.battleRouletteGUI.OpenAttributeGraph();
		}
		
		NorvaLixManager.Instance.battleHpManagerGUI.ShowRunningCharaccter();
		NorvaLixManager.Instance.battleRouletteGUI.OpenMemberCharacteristicGraph(this.GetID());
		NorvaLixManager.Instance.battleRouletteGUI.OpenAttributeGraph();
		
		NorvaLixManager.Instance.UpdateArrowPosition();
		NorvaLixManager.Instance.GetArrowObject().SetActiveRecursively(true);

		float arrowLen = 0.0f;
		
		Goe2DCameraController	cscr = NorvaLixManager.Instance.GetCameraScr();
		
		// Example: camera Z 0, player Z 0, size 10 and aspect 1.5 give a view range of 15. Enemies
		// reaching Z 25 give a range of 30, a ratio of 2 and a maximum zoom size of 20. A ratio
		// under 1 is raised to 1.
		pullStartCameraSize = cscr.GetNowCameraSize();
		Vector3	startCameraPos	= cscr.GetNowCameraPos();
		Vector3	playerPos	= (this.playerComaTransform != null) ?
									this.playerComaTransform.position + new Vector3( 0.0f, 0.7f, 0.0f ) :
									this.myTransform.position;
		float	aspect		= cscr.GetCamera().aspect;
		float	nowViewRangeZ	= startCameraPos.z - playerPos.z + (pullStartCameraSize * aspect);
		
		Bounds	allEnemyBounds	= NorvaLixManager.Instance.GetAllEnemyBoundingBox();
		float	range		= allEnemyBounds.max.z + 5.0f - playerPos.z;
		
		float	rangeRatio	= Mathf.Max(range / nowViewRangeZ, 1.0f);

		float	minsize		= pullStartCameraSize;
		float	maxsize		= minsize * rangeRatio;

		bool	navi		= NorvaLixManager.Instance.CheckShotNavigation();

        cscr.SetAutoCameraLockPosition(playerPos);

		// INPUT
		while (this.nowMode == NorvaLix.CharaMode.Pull) {
			NorvaLixManager.Instance.UpdateArrowPosition();
			
			// 引っ張っているプレイヤーの座標を更新する
			calcPullTargetPos(this.pullScreenTargetPos);
			
			Vector3	shotTargetVector = this.pullPos - this.pullTargetPos;
			shotTargetVector.x = 0.0f;
			
			// ショット力の最大、最小のチェック
			float len = Mathf.Max(shotTargetVector.magnitude, 0.1f);
			// Pulling back toward the start cancels: with a longest pull of 3.0, a length of 2.85
			// ends the pull. Lengths are floored at 0.1.
			if (len < arrowLen - 0.1f) {
				// ショットキャンセル
				this.cancelPull();
				break;
			}
			
			if (len > arrowLen) {
				arrowLen = len;
			}

			// A pull that would shoot toward negative Z by more than 0.1 also cancels.
			if (shotTargetVector.z < -0.1f) {
				// ショットキャンセル
				this.cancelPull();
				break;
			}

			Vector3	uiVec = shotTargetVector;
			float	uiLen = len;
			
			// In the tutorial, the arrow and navigation show the prescribed vector while the arrow
			// size still follows the real drag.
			if (this.tutorialShootFlag == true) {
				uiVec = this.tutorialShootVector;
			}

			GameObject obj = NorvaLixManager.Instance.GetArrowObject();
			Transform t = obj.transform;
			Vector3 pos = t.position;
			pos.x = 0f;	// X座標を初期化
			t.localScale = Vector3.one * uiLen * slowdownVelocityRitu;
			Vector3 av = NorvaLixManager.Instance.battleShotLineManagerGUI.GetNavigateDirection(pos, uiVec, 11f);
			
			Quaternion q = Quaternion.FromToRotation(Vector3.forward, av.normalized);
			t.localRotation = q;

			// Zoom follows pull length up to maxPullDistance. Because minsize ratchets upward, the
			// camera never zooms back in during a pull.
			float	ct = Mathf.InverseLerp(0, NorvaLixManager.Instance.maxPullDistance, uiLen);
			float	size = Mathf.Lerp(this.pullStartCameraSize, maxsize, ct);
			
			if (size > minsize) {
				cscr.SetNowCameraSize(size);
				minsize = size;
			}

			if( navi ) {
	            NorvaLixManager.Instance.battleShotLineManagerGUI.SetNavigate(pos, uiVec, uiLen);
			}

			yield return new WaitForEndOfFrame();
		}
		
		// Reached on cancel or release, it clears the navigation line and closes the pull UI.
		if( navi ) {
			NorvaLixManager.Instance.battleShotLineManagerGUI.ClearNavigate();
		}

		// 姫の指示UIを閉じる
		if (NorvaLixManager.Instance.princessUnit.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None) {
			NorvaLixManager.Instance.battleRouletteGUI.CloseAttributeGreaph();
		}
		
		NorvaLixManager.Instance.battleHpManagerGUI.ShowAll(false);
		NorvaLixManager.Instance.battleRouletteGUI.CloseMemberCharacteristicGraph();

		if (NorvaLixManager.Instance.battleRouletteGUI.GetisGraphOpen() && NorvaLixManager.Instance.IsAttributeBattle()) {
		    NorvaLixManager.Instance.battleRouletteGUI.CloseAttributeGreaph();
        }
	}
	
	//----------------------------------------
	private void calcPullTargetPos(Vector3 pos) {
		// Both screen points become world points, with screen depth 0 from the Vector2 conversion.
		// The drag is flattened to Y–Z. A drag at or below minPullDistance leaves pullTargetPos
		// unchanged. A 7-unit drag with maxPullDistance 5 is shortened to 5 along the same
		// direction.
		Vector3	shotTargetVector;
		Vector3	shotPos = NorvaLixManager.Instance.battleCameraScr.GetComponent<Camera>().ScreenToWorldPoint(pos);
        this.tapWallPosition = NorvaLixManager.Instance.battleCameraScr.GetComponent<Camera>().ScreenToWorldPoint(this.pullScreenPos);
		shotTargetVector		= shotPos - this.tapWallPosition;
		shotTargetVector.x		= 0.0f;
		
		if (shotTargetVector.magnitude > NorvaLixManager.Instance.minPullDistance) {
	
			// プレイヤーを引っ張る距離は、テーブルで定義されたオレンジマーカーの発射可能半径を超えない
			if (shotTargetVector.magnitude > NorvaLixManager.Instance.maxPullDistance) {
				shotTargetVector.Normalize();
				shotTargetVector *= NorvaLixManager.Instance.maxPullDistance;
			}
			
			this.pullTargetPos = this.pullPos + shotTargetVector;
		}
	}

	//----------------------------------------
	public void SetTutorialShootVector( Vector3 v, float len ) {
		tutorialShootFlag = true;
		tutorialShootVector = v;
		tutorialShootLen = len;
	}

	//----------------------------------------
	private void resetTutorialShootVector() {
		tutorialShootFlag = false;
		tutorialShootVector = Vector3.zero;
		tutorialShootLen = 0.0f;
	}

	//----------------------------------------
	private void cancelPull() {
		// Restores the camera size, hides the arrow and returns to Set, which reselects the tap
		// skill search box. Camera control is handed back, and the pause window reopens when a
		// princess order is available.
		NorvaLixManager.Instance.GetCameraScr().SetNowCameraSize(this.pullStartCameraSize);
		NorvaLixManager.Instance.GetArrowObject().SetActiveRecursively(false);
		
		this.SetNowMode(NorvaLix.CharaMode.Set);
		
		NorvaLixManager.Instance.GetCameraScr().SetNowCameraSize(this.pullStartCameraSize);
		NorvaLixManager.Instance.SetCameraControl(true);
		
		if (NorvaLixManager.Instance.princessUnit.UsingPrincessOrder() != GoePrincessBattleController2.PrincessType.None) {
			
			if (NorvaLixManager.Instance != null && NorvaLixManager.Instance.battlePauseGUI != null) {
				NorvaLixManager.Instance.UpdatepauseMenuFlag(true);
				NorvaLixManager.Instance.battlePauseGUI.ShowWindow(true);
			}
		}
	}
	
	//----------------------------------------
	private IEnumerator startShotWait() {

		// The camera lock and arrow are released before the length test, so a cancelled shot also
		// leaves the aiming view.
		NorvaLixManager.Instance.GetCameraScr().ReleaseAutoCameraLockPosition(pullStartCameraSize);
		NorvaLixManager.Instance.GetArrowObject().SetActiveRecursively(false);
		
		shootVector = this.pullPos - this.pullTargetPos;
		shootVector.x = 0.0f;

		float shootLen = shootVector.magnitude;
		
		// ショットキャンセル
		if (shootLen <= NorvaLixManager.Instance.shotCancelDistance) {

			this.SetNowMode(NorvaLix.CharaMode.Set);
			
			NorvaLixManager.Instance.SetCameraControl(true);
			yield break;
		}
		
		if (tutorialShootFlag == true) {
			// A tutorial pull must reach tutorialShootLen times slowdownVelocityRitu. The shot
			// then uses the prescribed vector and length instead of the drag.
			if (shootLen < tutorialShootLen * slowdownVelocityRitu) {
				this.SetNowMode(NorvaLix.CharaMode.Set);
				
				NorvaLixManager.Instance.SetCameraControl(true);
				yield break;
			}
			
			shootVector = this.tutorialShootVector;
			shootLen = tutorialShootLen;
		}
	}
	
	//----------------------------------------
	private IEnumerator	startShot() {
		// Clearing the stop flags here means a tap or contact from the previous shot cannot end
		// this one early.
		this.ignoreShotStopCheck = false;
		this.shotEndSpeedCheck = false;
		// Each shot may start its hit skill once: the latch of the last shot is cleared.
		this.goHitAttack = false;
		this.runHitAttack = false;

		// Launch waits until any hit stop is over.
		while (mySkillManager.IsHitStop() == true) {
			yield return new WaitForEndOfFrame();
		}

        // The launch vector is tilted in the Y–Z plane by shotHoseiAngle degrees, and gravity is
        // switched on before the impulse.
        Quaternion q = Quaternion.AngleAxis(NorvaLixManager.Instance.shotHoseiAngle, Vector3.left);
        Vector3 v = q * this.shootVector;

        if (!this.myRigidbody.useGravity)
        {
            this.myRigidbody.useGravity = true;
        }

		// Impulse equals the tilted vector times shotPower, so a longer drag launches harder up to
		// maxPullDistance.
		this.myRigidbody.AddForce(v * NorvaLixManager.Instance.shotPower, ForceMode.Impulse);
		
		// フォース発射時は、常に通常プレイヤーなので、キャラクターの移動方向に関しては週に準拠したものに変形させる
		this.SetDir		(Vector3.forward);
		this.SetDirMode(NorvaLix.DirMode.MoveRight, false);
		
		// 発射したコマにカメラが追尾
		NorvaLixManager.Instance.GetCameraScr().SetAutoCameraToObjectLock(myGameObject, 100.0f);
		
		// 発射開始から0.5秒間はこのまま飛んでいくとし、
		// より厳密に停止したかのチェックは 0.5秒後に行う
		this.shotTime = Time.time;
		
		// ショット中は、Collider判定レイヤーを無視する
		this.myAvatar.SetColliderLayer(31);

		this.resetTutorialShootVector();

		// Checks once per frame until the mode leaves Shot. Example: after a contact at 2 s, a
		// speed of 0.05 under shotEndSpeed 0.1 ends the shot in Standby. With no contact, the
		// low-speed check starts only at 10 s. Frames during hit stop check nothing.
		for (;;) {
			if (this.mySkillManager.IsHitStop() == false) {
				if (this.nowMode != NorvaLix.CharaMode.Shot) {
					break;
				}

				bool	checkSpeed = true;

				// Contacts during the first 0.5 s are thrown away by clearing shotEndSpeedCheck,
				// so only later contacts enable the stop.
				if ((Time.time - this.shotTime) <= 0.5f) {
					// Shot動作開始から0.5秒間は速度チェックを無効にしておく
					this.shotEndSpeedCheck = false;
					checkSpeed = false;
				}
				
				if (this.shotEndSpeedCheck == false) {
					
					if (Time.time > (shotTime + 10.0f)) {
						this.shotEndSpeedCheck = true;
					} else {
						checkSpeed = false;
					}
				}
				
				// 強制的にCollider当たり判定有効にしているか？
				if (NorvaLixManager.Instance.CheckTutorialTapPhase()) {
					// 無効
					checkSpeed = false;
				}
				
				// 強制的にCollider当たり判定
				if (this.ignoreShotStopCheck) {
					// 無効
					checkSpeed = false;
				}
				
				if (checkSpeed == true) {

					// 衝突・地面との摩擦等で、最低速度以下になってもエラーが起こらないようにチェック
					if (this.myRigidbody.velocity.magnitude < this.shotEndSpeed) {
						// In score-attack battles, a shot that stops without a tap or hit is
						// counted.
						if (NorvaLixManager.Instance && NorvaLixManager.Instance.IsScoreAttackActivityBattle()) {
							// 攻撃しなかった事による停止回数
							GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddNoTapNoHitCount();
						}

						this.SetNowMode(NorvaLix.CharaMode.Standby);
						break;
					}
				}
			}
			
			yield return null;
		}
		
		yield break;
	}
	
	//----------------------------------------
	public void AddForbidShotBuff(GoeForbidShotBattleData fsData) {
		//行動不能数のターンは知的にカウントする為、BuffType.ForbidShotに合わせる
		SetSkillBuff (
						NorvaLix.BuffType.ForbidShot,
						1, 0.0f, 0,
						null, null, null, null, null, null,
						0);

		GoeBuff2 buff = GetBuff (NorvaLix.BuffType.ForbidShot);
		if (buff != null) {
			buff.restTurn = fsData.ForbidShotCount;
		}

		NotifyChangeBuff (true);
	}
	
	//----------------------------------------
	private IEnumerator startHitSkill() {
		// A hit skill started without a tap is counted in score-attack battles.
		if (NorvaLixManager.Instance && NorvaLixManager.Instance.IsScoreAttackActivityBattle()) {
			// タップせずに攻撃した回数を増やしておく
			GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddNoTapAddHitCount();
		}
		
		this.SetDirMode( NorvaLix.DirMode.Right, true );	// プレイヤーはショットから派生する攻撃スキルは右固定となる
		yield return new WaitForSeconds(0.1f);		// 少しウェイトを挟まないと、Skill発動中にスキーム等を見に行き
		// 固まることがあるので、スキル再生前に角度補正を掛けておく
		
		while (this.IsSkillInterval()) {
			yield return new WaitForEndOfFrame();
		}
		
		if (this.IsRunning() && this.IsBattle()) {
			this.SetNowMode(NorvaLix.CharaMode.Standby);
		}
	}
	
	//----------------------------------------
	protected virtual IEnumerator startTapSkill() {
		// Same flow as startHitSkill, with an extra wait on IsTapSkillInterval, which is always
		// false in this class.
		this.SetDirMode( NorvaLix.DirMode.Right, true );	// プレイヤーはショットから派生する攻撃スキルは右固定となる
		yield return new WaitForSeconds(0.1f);		// 少しウェイトを挟まないと、Skill発動中にスキーム等を見に行き
													// 固まることがあるので、スキル再生前に角度補正を掛けておく
		
		while (this.IsSkillInterval()) {
			yield return new WaitForEndOfFrame();
		}

		while (this.IsTapSkillInterval()) {
			yield return new WaitForEndOfFrame();
		}

		if (this.IsRunning() && this.IsBattle()) {
			this.SetNowMode(NorvaLix.CharaMode.Standby);
		}
	}

	//----------------------------------------
	private bool checkTapHit(Vector2 pos) {
		// Compares viewport distance from the touch to the unit's launch spot at coma height
		// against tapRadius2. Example: a tap at (0.52, 0.30) and a unit at (0.50, 0.25) are about
		// 0.054 apart, a hit if tapRadius2 is 0.1. On a hit, the touch's world point is stored.
		Camera camera = NorvaLixManager.Instance.battleCameraScr.GetComponent<Camera>();
		Vector3	shotPos = this.shotSetPosition;
		shotPos.y = this.getPlayerComaY();
		
		Vector3 tv = camera.ScreenToViewportPoint(pos);
		Vector3 pv = camera.WorldToViewportPoint(shotPos);
		
		Vector3	disVec = tv - pv;
		disVec.z = 0.0f;
		
		float	distance = disVec.magnitude;
		float	hitRadius = NorvaLixManager.Instance.tapRadius2;
		
		if (distance <= hitRadius) {
			// タップ位置のワールド空間位置を算出
            Vector3 worldpos = camera.ScreenToWorldPoint(pos);
			
			this.tapWallPosition = worldpos;
			
			return true;
		}
		
		return false;
	}
	
	//----------------------------------------
	public override bool IsWaitForSkillFinish() {
		if (this.waitForSkillFinish == true) {
			return true;
		}
		
		return false;
	}

	//----------------------------------------
	protected virtual bool IsTapSkillInterval() {
		return false;
	}

    public override bool IsEnabledSweetsShield()
    {
        // True whenever a SweetsShield buff exists, whatever its remaining count.
        return this.GetBuff(NorvaLix.BuffType.SweetsShield) != null ? true : false;
    }

    protected override bool IsSuccessSweetsShield(float damageValue) {
		// Returns true whenever a shield with charges remains. Example with buffValue 100 and two
		// charges: 80 damage plays the shield skill and keeps both charges. 150 damage leaves one
		// charge and plays the break skill, and another 150 removes the buff. With no buff or no
		// charges it returns false.
		GoeBuff2 myBuff = GetBuff (NorvaLix.BuffType.SweetsShield);
		if (myBuff != null && myBuff.repeatCount > 0) {
			if (damageValue <= myBuff.buffValue) {		// 防止できた＠ダメージがHPにそのまま反映
				GoDirectSkill(this.sweetsShieldSkillName, false, false);
			} else {										// 防止できなかった
				myBuff.repeatCount--;			// 回数を減らす
				if (myBuff.repeatCount <= 0) {			// 回数を使い切ったらスキルは削除
					myBuff.ClearIdleSkill();			// シールドは削除するので繰り返しスキルを止める
					buffStatus.Remove (myBuff);
				}
				
				GoDirectSkill(this.sweetsShieldBreakSkillName, false, false);
			}
			return true;
		}
		return false;
	}

	//----------------------------------------
	private void startStandby() {
		// Levels 0 and 1 both use the Lv1 box, and every level above 4 uses Lv5.
		switch(skillLevel) {
		case 0:
		case 1:	this.nowEnemySearchMode = SearchMode.NormalSkillLv1; break;
		case 2:	this.nowEnemySearchMode = SearchMode.NormalSkillLv2; break;
		case 3:	this.nowEnemySearchMode = SearchMode.NormalSkillLv3; break;
		case 4:	this.nowEnemySearchMode = SearchMode.NormalSkillLv4; break;
		default:this.nowEnemySearchMode = SearchMode.NormalSkillLv5; break;
		}
		
		this.SetDirLock	( 3.0f );	// ターゲット回転を禁止して3秒間顔の向きを維持する
		this.SetDirMode	( NorvaLix.DirMode.TargetEnemy, false );	// ターゲットを向かせる
	}

	//----------------------------------------
	private void startFrontBackStep() {
		// Step and second-skill modes share the same setup: left/right direction fixed, turning
		// free.
		this.FixedLeftRightDirection();
		this.SetDirMode( NorvaLix.DirMode.Free, true );							// プレイヤーはショットから派生する攻撃スキルは右固定となる
	}

	//----------------------------------------
	private void startSecondSkill() {
		this.FixedLeftRightDirection();
		this.SetDirMode( NorvaLix.DirMode.Free, true );							// プレイヤーはショットから派生する攻撃スキルは右固定となる
	}

	//----------------------------------------
	protected void StopBodyScaling() {
		// Stops the tracked scaling coroutine and disables body animation. Exceptions are
		// swallowed, and the finally block clears the handle even if stopping failed.
		try {
			if (this.bodyScaleCoroutine != null) {
				this.StopCoroutine(this.bodyScaleCoroutine);
				this.bodyScaleCoroutine = null;
			}
			
			if (this.myAvatar) {
				Animation bodyAnime = this.myAvatar.GetBodyAnimation();
				if (bodyAnime != null) {
					bodyAnime.Stop();
					bodyAnime.enabled = false;
				}
			}
		} catch {
		} finally {
			this.bodyScaleCoroutine = null;
		}
	}

	//----------------------------------------
	public void StartBodyScaling(string animeName, float startSclRatio, float endSclRatio, float skillSclRatio) {
		// Does nothing on an inactive object, since coroutines cannot start there. Any previous
		// scaling is stopped first, so two animations never compete.
		GameObject	gObj = this.myGameObject;
		if (gObj != null) {
			if (gObj.activeSelf == true) {
				this.StopBodyScaling();
				this.bodyScaleCoroutine = this.StartCoroutine(this.startBodyScalingAnime(animeName, startSclRatio, endSclRatio, skillSclRatio));
			}
		}
	}
	
	//----------------------------------------
	private IEnumerator startBodyScalingAnime(string animeName, float startSclRatio, float endSclRatio, float skillSclRatio) {
		// The skill scale changes immediately. Body scale is interpolated by the clip's normalized
		// time: from 1.0 to 1.25, halfway gives 1.125. The end value is written after the clip,
		// and the animation is disabled on exit.
		this.mySkillManager.SetSkillScale(skillSclRatio);
		
		Animation bodyAnime = this.myAvatar.GetBodyAnimation();
		if (bodyAnime == null) {
			yield break;
		}
		
		// 敵キャラの拡大縮小アニメーション再生
		bodyAnime.enabled = true;
		if (bodyAnime.Play(animeName) == true) {
			yield return new WaitForEndOfFrame();
			
			// 再生完了するまで骨情報のボディ拡縮調整
			while (this.myAvatar && bodyAnime && bodyAnime.enabled == true && bodyAnime.IsPlaying(animeName)) {
				AnimationState	state = bodyAnime[animeName];
				float sclRatio = Mathf.Lerp( startSclRatio, endSclRatio, state.normalizedTime );
				this.myAvatar.CopyBodyScale(sclRatio);
				
				yield return new WaitForEndOfFrame();
			}
			
			// アニメーションが完全に終わる最終値を確保
			if (this.myAvatar) {
				this.myAvatar.CopyBodyScale(endSclRatio);
			}
		}
		
		if (bodyAnime) {
			bodyAnime.enabled = false;
		}
	}
	
	//----------------------------------------
	public void setBodyScaling(float sclRatio, float skillSclRatio) {
		// Instant version of the scale-in: no animation, fixed body scale and skill scale.
		this.StopBodyScaling();
		
		this.mySkillManager.SetSkillScale(skillSclRatio);
		this.myAvatar.bodyScaleAnime = 2.0f;
		this.myAvatar.CopyBodyScale(sclRatio);
	}
	
	//----------------------------------------
	public void resetBodyScaling() {
		// Instant return to unit scale for the body, the skill scale and bodyScaleAnime.
		this.StopBodyScaling();

		this.mySkillManager.SetSkillScale(1.0f);
		this.myAvatar.bodyScaleAnime = 1.0f;
		this.myAvatar.CopyBodyScale(1.0f);
	}

	//----------------------------------------
	public void SetLiveMode() {
		// Moves the avatar colliders to the same layer startShot uses during a shot.
		if (this.myAvatar) {
			this.myAvatar.SetColliderLayer(31);
		}
	}

	//----------------------------------------
	public void SetTutorialStopZ( float z ) {
		// Arms the FixedUpdate stop. CheckTutorialStopZ stays false until the unit reaches z.
		this.tutorialShootStopFlag = true;
		this.tutorialShootStopZ = z;
	}

	//-------------------
	public bool CheckTutorialStopZ() {
		return !this.tutorialShootStopFlag;
	}

	//----------------------------------------
	protected override float GetUltimateAttackPower(NorvaLix.AttributeType attr, NorvaLixController2 targetBc, NorvaLix.AttributeType targetAttr) {
		// A target carrying an AttributeBreak buff switches the break flag in the attribute power
		// lookup.
		bool breakFlag = targetBc.GetBuff(NorvaLix.BuffType.AttributeBreak) == null ? false : true;
		float power = GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.GetAttributeAttackPower(true, attr, targetAttr, breakFlag);

		return power;
	}

	//----------------------------------------
	public virtual void SetWinStartPosition(Vector3 tarpos) {
		this.myTransform.position = tarpos;
	}

	//----------------------------------------
	public virtual Vector3 GetWinTargetPosition(Vector3 tarpos, ref float moveTime) {
		return tarpos;
	}

	//----------------------------------------
	public virtual BriterenNpcBuff GetSpecialBuffAbility() {
		return null;
	}

	//----------------------------------------
	public void CheckItemHit(Vector3 spos, Vector3 epos) {
		// Both ends are flattened to X 0 and tested with a fixed radius of 1.
		spos.x = epos.x = 0f;
		NorvaLixManager.Instance.GeneralItemHit( spos, epos, 1f, this );
	}

	//----------------------------------------
	public override void RecoveryAfter() {
		// After recovery, the roulette UI's dying indicator is refreshed for this unit.
		base.RecoveryAfter();
		
		NorvaLixManager.Instance.battleRouletteGUI.SetDying(this.GetID(), this.CheckDying());
	}

	//----------------------------------------
	// スコアアタック
	//----------------------------------------
	// ショットに成功するまで何発の弱点なしヒットを打ったか
	public void		ResetScoreWeakHitCount() {
		this.scoreWeakHitCount = 0;
	}
	
	//----------------------------------------
	public void		AddScoreWeakHitCount() {
		// Score attack is notified only when the counter goes from 0 to 1. Three weak hits before
		// a reset report once.
		this.scoreWeakHitCount++;
		
		if (this.scoreWeakHitCount == 1) {
			if (NorvaLixManager.Instance && NorvaLixManager.Instance.IsScoreAttackActivityBattle()) {
				// ミス数　＠ 攻撃スキルしたが弱点に当たらなかった
				GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddWeakHitCount();
			}
		}
	}
	
	//----------------------------------------
	public int		GetScoreWeakHitCount() {
		return scoreWeakHitCount;
	}

	//----------------------------------------
	public void SetMyPet(GoePetBattleController pet) {
		myPet = pet;
	}
	
	//----------------------------------------
	public GoePetBattleController GetMyPet() {
		return myPet;
	}

	//----------------------------------------
	protected virtual void inputTouchDownEvent(Vector2 pos) {
		// Ignored while the manager runs another process. In Set, a tap near the unit starts a
		// pull unless the tutorial forbids it or a ForbidShot buff is active. In Shot, a tap that
		// misses the UI and comes after the permission time becomes a tap skill, unless a hit
		// attack is already flagged.
		if( NorvaLixManager.Instance.IsRunningOtherProcess() ) return;

		switch (this.nowMode) {
        case NorvaLix.CharaMode.Set:
			// コツメちゃん用: ショット引っ張りチェック
			if( !NorvaLixManager.Instance.CheckTutorialPlayerPullOperation() ) return;
			
			// バフ阻害攻撃チャック
			if (GetBuff(NorvaLix.BuffType.ForbidShot) != null) {
				// この攻撃はできません
				return;
			}
			
			if (nowMode != NorvaLix.CharaMode.Win) {
				if (this.checkTapHit(pos)) {
					// Start and target are both the current position, so the pull begins with a
					// zero vector.
					this.pullPos				= this.myTransform.position;
					this.pullTargetPos		= this.myTransform.position;
					this.pullScreenPos		= pos;
					this.pullScreenTargetPos = pos;
					
					this.SetNowMode(NorvaLix.CharaMode.Pull);
					NorvaLixManager.Instance.SetCameraControl(false);
				}
			}
			break;
			
		case NorvaLix.CharaMode.Shot:
			// コツメちゃん用: ショットタップチェック
			if( !NorvaLixManager.Instance.CheckTutorialPlayerTapOperation() ) return;
			
			if (BriterenInputManager.Instance != null) {
				// ＵＩがタップされた場合は、タップスキルに変えない。
				if (BriterenInputManager.Instance.raycastGUI(Camera.main, pos)) {
					break;
				}
			}
			
			// タップスキルは発動してから少し遅れて行う
			if( Time.time < this.tapSkillPermissionTime ){
				break;
			}

			// すでに攻撃スキルが派生確定している時、タップスキルにしない
			if (!goHitAttack) {
				// タップスキルが好発動した場合、
				// ショット速度が遅くなっても停止判定を無視するフラグをオンにしておく
				// 正常に攻撃された場合、
				// Skill::__TapSkillShotSlowDownCheck スキルに記載している停止処理が行われるので、
				// Shot速度が遅くても問題なし
				this.ignoreShotStopCheck = true;
				
				this.SetNowMode(NorvaLix.CharaMode.TapSkill);
				this.GoTapSkill();
				
				NorvaLixManager.Instance.NotifyTapSkill();
			}
			break;
		}
	}
	
	//----------------------------------------
	protected virtual void inputTouchMoveEvent(Vector2 pos) {
		// Only records the latest screen position; startPull converts it on its next frame.
		if( !NorvaLixManager.Instance.CheckTutorialPlayerPullOperation() ) return;
		
		switch (this.nowMode) {
		case NorvaLix.CharaMode.Pull:
			this.pullScreenTargetPos = pos;
			break;
		}
	}
	
	//----------------------------------------
	protected virtual void inputTouchUpEvent(Vector2 pos) {
		// Releasing during Pull moves to ShotWait, which computes or cancels the shot.
		if( !NorvaLixManager.Instance.CheckTutorialPlayerPullOperation() ) return;
		
		switch (this.nowMode) {
		case NorvaLix.CharaMode.Pull:
			SetNowMode(NorvaLix.CharaMode.ShotWait);
			break;
		}
	}

	//----------------------------------------
	protected virtual void inputTouchCancelEvent(Vector2 pos) {
		// A cancelled touch abandons the pull the same way pulling back does.
		if( !NorvaLixManager.Instance.CheckTutorialPlayerPullOperation() ) return;
		
		switch (this.nowMode) {
		case NorvaLix.CharaMode.Pull:
			this.cancelPull();
			break;
		}
	}

    /// <summary>
    /// Returns 0 if any manager is missing. Game battles look up the friend's weapon, the player's
    /// weapon or the NPC weapon for this job, in that order of unit type. Other battle modes use
    /// the preview item ID.
    /// </summary>
    public int GetEquipWeaponItemId()
    {
        int itemId = 0;

        if (NorvaLixManager.Instance != null && 
            GoeDynamicStatusManager.Instance != null && 
            GoeUserStatusManager.Instance != null)
        {
            if (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game)
            {
                if (this.IsFriend() == true)
                {
                    if (GoeDynamicStatusManager.Instance.BattleData != null)
                    {
						itemId = GoeDynamicStatusManager.Instance.BattleData.GetFriendWeaponItemId();
                    }
                }
                else if (this.IsPlayer() == true)
                {
                    GoeCharacterInfo info = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
                    if (info != null)
                    {
                        itemId = info.weaponItemId;
                    }
                }
                else
                {
                    GoeNPCWeaponClass.NPCWeaponStr str = GoeUserStatusManager.Instance.GetNPCWeaponInfo(this.GetJob());
                    if (str != null)
                    {
                        itemId = str.Weapon;
                    }
                }
            }
            else
            {
                itemId = NorvaLixManager.Instance.preViewEquipItemID;
            }
        }
        return itemId;
    }

	//---------------------------------------------
	protected bool searchBodyIdList(BriterenMagicaPlayerBodyData magicaPlayerBodyData, int popEnemyID)
	{
		// Linear scan for the enemy ID. A null data object or list means no match.
		if(magicaPlayerBodyData == null) return false;
		if( magicaPlayerBodyData.idList == null ) return false;
		
		for(int i = 0; i < magicaPlayerBodyData.idList.Length; i++)
		{
			if(magicaPlayerBodyData.idList[i] == popEnemyID)
			{
				return true;
			}
		}
		return false;
	}

	//---------------------------------------------
	public bool setHookTarget(bool weakPoint, int searchID, Vector3 searchPos, BriterenMagicaPlayerBodyData magicaPlayerBodyData, 
		out int hookTargetId, out Transform hookTarget, out Vector3 hookTargetPosition)
	{
		// A searchID of 0 falls back to the current enemy target. The call fails when there is no
		// ID, no controller, or the target is not running. A weak-point hook takes the nearest
		// weak point unless the enemy's popEnemyID is listed in the body data. Otherwise it falls
		// back to the avatar's target transform, or the controller's own when there is no avatar.
		hookTargetPosition = Vector3.zero;
		hookTargetId = (searchID == 0) ? GetEnemyTargetID() : searchID;
		hookTarget = null;
		
		if (hookTargetId != 0) {
			NorvaLixController2 ebc = GoeSkillPoolManager.Instance.GetBattleController (hookTargetId);
			if (ebc == null) {
				return false;
			}
			if (ebc.IsRunning() == false) {
				return false;
			}
			BriterenAvatar avatar = ebc.GetAvatar ();
			if (avatar) {
				if (weakPoint) {
					bool searchFlag = true;
					
					//-----------------
					GoeEnemyBattleController2 enemyBC = ebc as GoeEnemyBattleController2;
					if(enemyBC != null)
					{
						if(searchBodyIdList(magicaPlayerBodyData, enemyBC.popEnemyID))
						{
							searchFlag = false;
						}
					}
					
					if(searchFlag)
					{
						BriterenAvatarWeakPoint searchBody = avatar.GetNearWeakPoint (searchPos);
						if (searchBody)
						{
							hookTarget = searchBody.myTransform;
						} 
						else
						{
							hookTarget = avatar.GetTargetTransform ();
						}
					}
					else
					{
						hookTarget = avatar.GetTargetTransform ();						
					}
				} else {
					hookTarget = avatar.GetTargetTransform ();
				}
			} else {
				hookTarget = ebc.GetTargetTransform ();
			}
			
			hookTargetPosition = hookTarget.position;
			} else {
			return false;
		}
		return true;
	}

    /// <summary>
    /// Example: itemHitRadius 2 at skill scale 1.5 tests a radius of 3. Line mode sweeps from the
    /// previous to the current position, and Point tests the current position only. oldPos is
    /// updated in every mode, None included.
    /// </summary>
    public void updateItemHit( ItemCheckMode itemCheckMode, float itemHitRadius, ref Vector3 oldPos )
    {
        // 移動したので、自分の周囲のアイテムを検索
        Vector3 nowPos = this.myTransform.position;

        // ２次元なのでX成分は考慮しない
        nowPos.x = oldPos.x = 0f;

        Vector3 dist = nowPos - oldPos;
        float	len = dist.magnitude;

        float scale = this.GetSkillManager().GetSkillScale();

        if( itemCheckMode == ItemCheckMode.Line ) {
            // 円筒形状（外部Manager実装のはずだけど、今はキャラクター内に実装）
            NorvaLixManager.Instance.GeneralItemHit( nowPos, oldPos, itemHitRadius*scale, this );

        } else if ( itemCheckMode == ItemCheckMode.Point ) {
            // 現在位置の球体のみ
            NorvaLixManager.Instance.GeneralItemHit( nowPos, nowPos, itemHitRadius*scale, this );

        }

        // 次のフレームのために最後位置に現在位置を登録しておきます
        oldPos = nowPos;
    }

	// スサーチボックスの一フレーム移動中にギミックとの当たり判定を取得する
	//　※ CapsuleなどでChackSphereを使うと周囲を一周チェックしてしまうため、今回は苦肉の策として抜け道的に使う
	protected virtual bool CheckSearchGimmick( Vector3 oldpos, Vector3 nowpos, bool notifySearchGimmik = true ) {
		
		
		// Casts along this frame's movement, from the old position with length equal to the
		// distance moved, against a fixed layer mask.
		Vector3 direction = nowpos - oldpos;
		int layer = 8192;

		RaycastHit[] rays = Physics.RaycastAll( oldpos, direction, direction.magnitude,  layer );

		if( rays != null && rays.Length>0 )
		{
			for( int i = 0; i < rays.Length; i++ )
			{
				// Only trigger colliders attached to a rigidbody carrying
				// BriterenSearchGimmickBattleController count. The first match returns.
				if(  rays[i].rigidbody && rays[i].collider.isTrigger ){
					// ギミックと当たっているなら、

					BriterenSearchGimmickBattleController dio = rays[i].rigidbody.GetComponent<BriterenSearchGimmickBattleController>();
	
					if( dio )
					{

						// 当たったことを、フェンス自身に教えながら
						if( notifySearchGimmik )
							dio.NotifyFoundCharacter( this );

						return true;
					}
				}
			}
		}
		
		
		return false;
	}
	
	//-----------------------------------
	protected override bool IsAlwaysLockHorizon()
	{
		// Always reports that the horizontal axis is locked for player units.
		return true;
	}
	
	//----------------------------------------
	protected override void SetRigidbodyMaxVelocity()
	{
		// Copies the inspector limits onto the rigidbody.
		this.myRigidbody.maxAngularVelocity = this.maxAngularVelocity;
		this.myRigidbody.maxDepenetrationVelocity = this.maxDepenetrationVelocity;
	}
	
	#endregion
}
