/*
 * Drives one battle unit: it keeps HP, attack and defence stats, a priority-ordered buff list,
 * facing and target state, and starts named skills through the cached BriterenSkillManager2.
 * Damage arrives through AddDamage or AddPercentDamage, which roll block and hit chances and apply
 * defence, attribute matchups and multipliers. execDamage then applies shields, part HP, body HP,
 * revival and death, and reports to NorvaLixManager. Update runs the per-frame gate, facing and
 * stage-out check, FixedUpdate caps speed, and LateUpdate follows an attach node and clears the
 * contact counter. editorSetup fills the cached component fields that nearly every method reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 0108, 0618

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Battle/NorvaLixController2")]
public class NorvaLixController2 : BriterenAssetBundleCollection
	{
		/// <summary>
		/// Length in seconds of the movement window that SmoothLeftRight facing keeps in
		/// posHistroy; older movement fades out over this span.
		/// </summary>
		private const float POS_HISTROY_TIME	= 0.1f;

		/// <summary>
		/// Change-state skill name prefixes; GetChangeStateSkillName appends S, M or B from the
		/// model size before the skill manager runs the result.
		/// </summary>
		private const string changeStateAttackUpSkillName = "P_Common:Change_type_04_";
		private const string changeStateDefUpSkillName = "P_Common:Change_type_05_";
		
		/// <summary>
		/// Prefixes picked by the unit's own attribute for the ToStrong and ToWeak change types;
		/// they get the same size suffix as the other prefixes.
		/// </summary>
		private const string changeStateToGoo = "P_Common:Change_type_01_";
		private const string changeStateToChoki = "P_Common:Change_type_02_";
		private const string changeStateToPar = "P_Common:Change_type_03_";
		
		/// <summary>
		/// FixedUpdate slows any gravity-driven body at or above this speed, and
		/// GetDirectionHokanSpeed returns it as the default turn rate.
		/// </summary>
		protected const float	maxVelocity	= 10.0f;
		/// <summary>
		/// Velocity factor applied each physics step while over maxVelocity. A speed of 15 goes to
		/// 13.5, 12.15, 10.94, then 9.84, so four steps bring it under the cap.
		/// </summary>
		protected const float slowdownVelocityRitu = 0.9f;

		/// <summary>
		/// Current state; change it through SetNowMode so buff resets, the drag reset and the
		/// battleChangeMode hook run.
		/// </summary>
		public NorvaLix.CharaMode nowMode;
		protected float modeStartTime;

		public NorvaLix.DirMode dirMode;
		public NorvaLix.UnitType myUnitType;
		/// <summary>
		/// Desired facing. UpdateDirection turns the transform toward it, and CheckRightDirection
		/// reads its z sign to tell right-facing from left-facing.
		/// </summary>
		private Vector3 direction = Vector3.forward;
		/// <summary>
		/// Position sampled when a movement-based facing mode last updated; subtracting it from the
		/// current position gives the movement vector.
		/// </summary>
		private Vector3 oldPosition = Vector3.zero;
		/// <summary>
		/// Earliest time TargetEnemy facing picks its side again; each pick schedules the next one
		/// 0.18 to 0.22 s ahead.
		/// </summary>
		private float nextDirTime = 0;
		/// <summary>
		/// Point for TargetRight facing. TargetEnemy also writes its chosen forward or back vector
		/// here, so the two modes share this value.
		/// </summary>
		private Vector3 dirTarget = Vector3.zero;
		/// <summary>
		/// Facing updates are skipped while this is at or after Time.time; SetDirLock sets it to
		/// now plus the lock length.
		/// </summary>
		protected float dirLockTime = 0;

		/// <summary>
		/// Cached target data filled by SetEnemyTargetData; isTargetPos tells whether targetPos,
		/// targetR and targetDist hold a valid target.
		/// </summary>
		protected int targetId = 0;
		protected Vector3 targetPos;
		protected float targetR = 0;
		protected float targetDist = 0;
		protected bool isTargetPos = false;

		protected float azw = 0;
		/// <summary>
		/// Decaying sum of recent joint movement, about POS_HISTROY_TIME seconds long, read by
		/// SmoothLeftRight facing.
		/// </summary>
		private Vector3 posHistroy = Vector3.zero;
		
		public string charaName = string.Empty;
		public int level = 1;

		/// <summary>
		/// Next time UpdateOutCheck may test for leaving the stage; the random spread keeps many
		/// units from checking on the same frame.
		/// </summary>
		private float nextOutCheckTime = 0;

		protected int battleTurn = 0;
		
		public float hpMaxPower = 10f;
		public float atkPower = 5f;
		/// <summary>
		/// Factor applied to reflected damage this unit receives while it is a Player. SetBuff maps
		/// a 0–10000 input, so 2500 becomes 0.75 and 10000 or more becomes 0.
		/// </summary>
		private float mReduceReflectDamageValue = 1.0f;
		public float ReduceReflectDamageValue {
			get { return mReduceReflectDamageValue; }
		}

		/// <summary>
		/// Multipliers set by SetPowerUp. hpPowerUp scales the whole max HP, hpBuffPower included,
		/// in GetMaxHp.
		/// </summary>
		private float hpPowerUp = 1f;
		private float atkPowerUp = 1f;
		private float defPowerUp = 1f;

		/// <summary>
		/// Current HP as a float. execDamage subtracts from it and compares with zero, while the
		/// damage it reports uses truncated long values.
		/// </summary>
		public float hpPower = 10f;
		/// <summary>
		/// Flat bonuses set by SetBuff. The HP and attack bonuses are added before the power-up
		/// multiplier, and the defence bonus before the down rate.
		/// </summary>
		private float hpBuffPower = 0f;
		private float atkBuffPower = 0f;
		private float defBuffPower = 0f;
		
		public string normalDamageSkillName;
		public string weakDamageSkillName;
		public string deadSkillName;
		public string enterSkillName;
		public string winSkillName;
		public string loseSkillName;
		/// <summary>
		/// Candidate normal attacks. SelectNormalSkill picks an index, and leftNormalSkillNames is
		/// the list it consults while the unit faces negative z.
		/// </summary>
		public string[] normalSkillNames;
		public string[] leftNormalSkillNames;
		public string[] eventSkillNames;

		public enum NormalSkillMode {
			Loop		= 0,
			Clamp		= 1,
			Random		= 2
		}
		public NormalSkillMode normalSkillMode;
		/// <summary>
		/// Mode IDs of the NorvaLixCommon attack system; None (0) is the idle mode.
		/// </summary>
		public enum CommonAttackMode {
			None		= 0
		}
		/// <summary>
		/// Index of the chosen normal skill; -1 means none is chosen yet, so the first Loop or
		/// Clamp selection yields 0.
		/// </summary>
		protected int normalSkillIndex = -1;
		protected float secondSkillTime = 0;

		public NorvaLix.AttributeType attributeType;
		
		public int charaJob;
		public bool charaNpcFlag;
		public byte rare;
		public float defPower = 2f;

		/// <summary>
		/// SetSkillBuff rejects DefenceDown, NotRecoveryHp and AttackDown buffs when stunResistNo
		/// is 7.
		/// </summary>
		public int poisonResistNo = 1;
		public int stunResistNo = 0;
		
		/// <summary>
		/// Set by OverwriteNowHP and never cleared in this class; while set, ResetData and
		/// SetStatus start HP at overwriteHP instead of the max.
		/// </summary>
		[System.NonSerialized]
		private bool isHPOverwritten;
		[System.NonSerialized]
		private float	overwriteHP = 10f;

		/// <summary>
		/// Active buffs. SetSkillBuff keeps them in descending priority, so GetBuff, IsBuff and the
		/// skill-name lookups return the highest-priority match first.
		/// </summary>
		[System.NonSerialized]
		public List<GoeBuff2>	buffStatus		= new List<GoeBuff2>();

		/// <summary>
		/// Base hit factor; GetAtkHitRitu scales it to the 0–10000 range used by the hit roll,
		/// after any Darkness buff.
		/// </summary>
		[System.NonSerialized]
		public float	hitRituPower	= 1f;

		/// <summary>
		/// HP-threshold state change. IsChangeState sets changedState when the HP percent drops
		/// below changePoint, and changeValue is a percentage applied to attack or defence (150
		/// means x1.5).
		/// </summary>
		public NorvaLix.ChangeStateType	changeType		= NorvaLix.ChangeStateType.None;
		public int	changePoint		= 0;
		public float changeValue = 1f;
		public bool changedState;

		[HideInInspector] public NorvaLix.UnitFeature unitFeature;
		
		/// <summary>
		/// SetNowMode clears buffs on Out, Lose, LoseAWave and Win only when this is Body.
		/// </summary>
		public NorvaLix.PartsType partsType		= NorvaLix.PartsType.Body;
		/// <summary>
		/// Three part slots. Many methods here use them without a null check, so all three must be
		/// assigned even when a unit has no parts.
		/// </summary>
		public GoePartsStatusData2    partsStatus1;
		public GoePartsStatusData2    partsStatus2;
		public GoePartsStatusData2    partsStatus3;

		/// <summary>
		/// Recomputed every Update from nowMode. It is false during the set, pull, shot, bullet and
		/// preview modes, so FixedUpdate does not slow a launch.
		/// </summary>
		protected bool	isSpeedLimit;
		[System.NonSerialized]
		protected float	invalidSkillSpeedLimitTime;

		[System.NonSerialized]
		protected float initRigidbodyDrag;
		[System.NonSerialized]
		protected float addRigidbodyDrag;

		protected int atkOrder	= 0;

		/// <summary>
		/// Root controller of a part chain. SetParentBattleController walks to the top before
		/// storing it, and the CharaData getters below forward to it.
		/// </summary>
		private NorvaLixController2 parentBattleController;
		/// <summary>
		/// When set, LateUpdate copies this node's position, rotation and scale onto the unit each
		/// frame.
		/// </summary>
		public Transform	attachTransform;
		[System.NonSerialized]
		public int attachObjectId;

		public bool isInvisible;
		public bool disableOutCheck;
		public bool disableNameGUI;
		
		/// <summary>
		/// When true, execDamage zeroes the incoming damage but still runs the reaction and
		/// notification path.
		/// </summary>
		protected bool	mutekiFlag;
		/// <summary>
		/// Contacts counted by the collision callbacks since the last LateUpdate, which resets it;
		/// CheckCollision reads it.
		/// </summary>
		protected int collisionStayCount = 0;
		
		protected bool	onceFlag	= false;

		/// <summary>
		/// While true, Update polls CheckLoading and calls NortifyLoaded once loading finishes;
		/// NortifyLoaded clears it.
		/// </summary>
		[System.NonSerialized]
		protected bool isNotifiedLoaded = false;

		/// <summary>
		/// Serializable UnityEvent carrying the controller, so inspector listeners can subscribe.
		/// The three events below fire from NotifyTurnEnd, NotifyChangeBuff and NotifyChangeEquip.
		/// </summary>
		[System.Serializable]
		public class BattleControllerEvent : UnityEngine.Events.UnityEvent<NorvaLixController2>
		{
		}

		public BattleControllerEvent turnEndEvent			= new BattleControllerEvent();
		public BattleControllerEvent changeBuffEvent		= new BattleControllerEvent();
		public BattleControllerEvent changeEquipEvent		= new BattleControllerEvent();

		/// <summary>
		/// Cached component references filled by editorSetup. Most methods read myGameObject and
		/// myTransform without a null check.
		/// </summary>
		[HideInInspector] public GameObject myGameObject;
		[HideInInspector] public Transform myTransform;
		[HideInInspector] public BriterenAvatar	myAvatar;
		[HideInInspector] public BriterenSkillManager2 mySkillManager;
		[HideInInspector] public Rigidbody myRigidbody;
		[HideInInspector] public Transform myJointTransform;		//BriterenAvatar->Station_LowerSpine
		[HideInInspector] public Renderer[] myRenderers;
		[HideInInspector] public Camera[] myCameras;

		/// <summary>
		/// Optional sibling components looked up in Awake and again in getAssetBundleNames. They
		/// are null when the unit has none, and each use checks for that.
		/// </summary>
		protected BriterenBehemothShieldData BehemothShieldData { get; private set; }
		protected BriterenLeadAttackSkillData LeadAttackSkillData { get; private set; }
		
		protected BriterenATFieldData ATFieldData { get; private set; }
		protected GoeReduceCriticalData ReduceCriticalData { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			
			// Buff values and power-ups start neutral here, and ResetData repeats this for later
			// battles.
			hpBuffPower = 0;
			atkBuffPower = 0;
			defBuffPower = 0;
			hpPowerUp = 1.0f;
			atkPowerUp = 1.0f;
			defPowerUp = 1.0f;
			
			// Each call runs InitHp on the slot and then spawns the prefab for each configured
			// part object, registering it with NorvaLixManager.
			attachPartsPrefab(partsStatus1);
			attachPartsPrefab(partsStatus2);
			attachPartsPrefab(partsStatus3);
			
			// Drag is captured only when editorSetup found a rigidbody, so ResetRigidbodyDrag
			// restores this original value.
			if (myRigidbody != null) {
				initRigidbodyDrag = myRigidbody.drag;
				addRigidbodyDrag = 0.0f;
				
				SetRigidbodyMaxVelocity();
			}

			BehemothShieldData = GetComponent<BriterenBehemothShieldData>();
			LeadAttackSkillData = GetComponent<BriterenLeadAttackSkillData>();
			ATFieldData = GetComponent<BriterenATFieldData>();
			ReduceCriticalData = GetComponent<GoeReduceCriticalData>();
		}
		
		protected virtual void OnceDisp()
		{
			onceFlag = true;
		}

		protected override void Start()
		{
			base.Start();
		}
		
		protected override void Update()
		{
			base.Update();

			if (myRigidbody != null) {
				SetRigidbodyMaxVelocity();
			}

			// Polls until assets and avatar finish loading, then fires NortifyLoaded; that clears
			// the flag, so the notice fires once per request.
			if (isNotifiedLoaded) {
				if (CheckLoading()) {
					NortifyLoaded();
				}
			}

			// During hit stop the rest of the frame logic is skipped: enemy search, facing, the
			// out check and the speed-limit flag.
			if (mySkillManager != null) {
				if (mySkillManager.IsHitStop()) {
					return;
				}
			}

			updateEnemySearch();
			UpdateDirection(false);
			// Only these unit types can be sent out of bounds; other kinds, such as bullets and
			// summons, are never checked here.
			if (!disableOutCheck) {
				switch (myUnitType) {
				case NorvaLix.UnitType.Player:
				case NorvaLix.UnitType.Enemy:
				case NorvaLix.UnitType.Parts:
				case NorvaLix.UnitType.Gimmick:
				case NorvaLix.UnitType.Npc:
					UpdateOutCheck();
					break;
				}
			}
			// Launch and preview modes turn the cap off so a shot keeps its full speed; every
			// other mode turns it back on.
			switch (nowMode) {
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.ShotWait:
			case NorvaLix.CharaMode.Shot:
			case NorvaLix.CharaMode.PreViewShot:
			case NorvaLix.CharaMode.PreViewSet:
			case NorvaLix.CharaMode.Bullet:
				isSpeedLimit = false;
				break;
			default:
				isSpeedLimit = true;
				break;
			}
			
			//落下しないユニットを無理矢理落下させる
			if ( myRigidbody != null )
			{
				// Flipping isKinematic and back restores the original setting, so the only lasting
				// change is to the sleep state.
				var bIsSleep = myRigidbody.IsSleeping();
				if ( bIsSleep )
				{
					//物理エンジンを無効→有効で、スリープ状態が解除される
					var control = myRigidbody.isKinematic;
					myRigidbody.isKinematic = !control;
					myRigidbody.isKinematic = control;
				         
					//スリープ状態を解除
					myRigidbody.WakeUp();
				}
			}
		}
		
		/* コリジョン関連*/
		protected virtual void OnCollisionEnter(Collision collision)
		{
			// Enter and Stay both add to the count, so one contact can add several times before
			// LateUpdate; callers only test whether the count is above zero.
			collisionStayCount += 1;
		}

		protected virtual void OnCollisionStay(Collision collision)
		{
			collisionStayCount += 1;
		}
		
		protected virtual void FixedUpdate()
		{
			// The cap applies only to dynamic bodies under gravity, only while isSpeedLimit is on,
			// and only after the skill exemption time has passed. It scales velocity down by 10%
			// per step instead of clamping it.
			if (myRigidbody != null) {
				if (isSpeedLimit) {
					if (invalidSkillSpeedLimitTime < Time.time) {
						if (myRigidbody.isKinematic == false && myRigidbody.useGravity == true) {
							Vector3 velocity = myRigidbody.velocity;
							float mag = velocity.magnitude;
							if (mag >= maxVelocity) {
								myRigidbody.velocity = velocity * slowdownVelocityRitu;
							}
						}
					}
				}
			}
		}
		
		protected virtual void LateUpdate()
		{
			// Runs after Update, so an attached part ends the frame exactly on its node; the
			// node's world scale is written as this object's local scale.
			if (attachTransform != null) {
				myTransform.position		= attachTransform.position;
				myTransform.localRotation	= attachTransform.rotation;
				myTransform.localScale		= attachTransform.lossyScale;
			}
			// Cleared here so CheckCollision sees only contacts reported since the previous frame.
			collisionStayCount = 0;
		}
		
		public virtual void DestroyWithScaleAnimation(float animeTime = 0.5f)
		{
			// Durations under 0.001 s destroy at once. Otherwise the object shrinks to 0.01 local
			// scale with iTween and is destroyed when the tween time ends.
			if (animeTime < 0.001f) {
				Destroy(myGameObject);
			}else{
				Destroy(myGameObject,animeTime);
				
				iTween.ScaleTo(myGameObject,iTween.Hash(
					"x",0.01f,
					"y",0.01f,
					"z",0.01f,
					"time",animeTime,
					"islocal",true,
					"easeType",iTween.EaseType.easeOutQuad
				));
			}
		}
		
		/* 初期化処理 */
		public virtual void ResetData()
		{
			// Returns the unit to a fresh battle state: mode None, facing forward, no target, no
			// chosen normal skill, full or overwritten HP, neutral bonuses. buffStatus itself is
			// left as it is.
			this.nowMode = NorvaLix.CharaMode.None;
			this.modeStartTime = 0;
			direction = Vector3.forward;
			oldPosition = Vector3.zero;
			dirTarget = Vector3.zero;
			posHistroy = Vector3.zero;
			nextDirTime = 0;
			isTargetPos = false;
			
			normalSkillIndex = -1;
			secondSkillTime = 0;
			
			hpPower = hpMaxPower;
			if (isHPOverwritten) {
				hpPower		= overwriteHP;
			}
			hpBuffPower		= 0f;
			atkBuffPower	= 0f;
			defBuffPower	= 0f;
			hpPowerUp		= 1f;
			atkPowerUp		= 1f;
			defPowerUp		= 1f;

			nextOutCheckTime	= 0;
			
			battleTurn = 0;
			
			collisionStayCount = 0;

			changedState = false;
		}
		
        /// <summary>
        /// Caches component references and disables every child camera; SearchCamera can later find
        /// those cameras by object name.
        /// </summary>
        protected override void editorSetup ()
		{
			base.editorSetup();
			myGameObject = this.gameObject;
			myTransform = this.transform;
			myRigidbody = GetComponent<Rigidbody>();
			myAvatar = GetComponent<BriterenAvatar>();
			mySkillManager = GetComponent<BriterenSkillManager2>();

			myRenderers = base.GetComponentsInChildren<Renderer>();
			myCameras = base.GetComponentsInChildren<Camera>();
			if (myCameras != null)
			{
				foreach (Camera c in myCameras)
				{
					c.enabled = false;
				}
			}
		}

		/// <summary>
		/// Lists every skill name this unit may start. The six single names and the array entries
		/// are added as they are, while names from the optional components are added only when
		/// non-empty.
		/// </summary>
		protected override void getAssetBundleNames (ArrayList abnames)
		{
			abnames.Add(normalDamageSkillName);
			abnames.Add(weakDamageSkillName);
			abnames.Add(deadSkillName);
			abnames.Add(enterSkillName);
			abnames.Add(winSkillName);
			abnames.Add(loseSkillName);
			if (normalSkillNames != null) {
				foreach (string s in normalSkillNames) {
					abnames.Add(s);
				}
			}
			if (leftNormalSkillNames != null) {
				foreach (string s in leftNormalSkillNames) {
					abnames.Add(s);
				}
			}
			if (eventSkillNames != null) {
				foreach (string s in eventSkillNames) {
					abnames.Add(s);
				}
			}
			if (partsStatus1 != null) {
				partsStatus1.GetAssetBundleNames(abnames);
			}
			if (partsStatus2 != null) {
				partsStatus2.GetAssetBundleNames(abnames);
			}
			if (partsStatus3 != null) {
				partsStatus3.GetAssetBundleNames(abnames);
			}

			// These lookups also refresh the cached properties that the damage and lead-attack
			// code later read.
			BehemothShieldData = GetComponent<BriterenBehemothShieldData>();
			if (BehemothShieldData != null) {
				if (!string.IsNullOrEmpty(BehemothShieldData.BreakShieldSkillName)) {
					abnames.Add(BehemothShieldData.BreakShieldSkillName);
				}
				if (!string.IsNullOrEmpty(BehemothShieldData.ShieldSkillName)) {
					abnames.Add(BehemothShieldData.ShieldSkillName);
				}
			}
			LeadAttackSkillData = GetComponent<BriterenLeadAttackSkillData>();
			if (LeadAttackSkillData != null) {
				if (!string.IsNullOrEmpty(LeadAttackSkillData.LeadAttackSkillName)) {
					abnames.Add(LeadAttackSkillData.LeadAttackSkillName);
				}
			}
			ATFieldData = GetComponent<BriterenATFieldData>();
			if (ATFieldData != null) {
				if (!string.IsNullOrEmpty(ATFieldData.ShieldSkillName)) {
					abnames.Add(ATFieldData.ShieldSkillName);
				}
				if (!string.IsNullOrEmpty(ATFieldData.BreakShieldSkillName)) {
					abnames.Add(ATFieldData.BreakShieldSkillName);
				}
			}
		}
	
	
	
        /* 基本情報系 */
		public GameObject GetGameObject()
		{
			return myGameObject;
		}

		/// <summary>
		/// Instance ID of the GameObject. Elsewhere in this class
		/// GoeSkillPoolManager.GetBattleController turns such IDs back into controllers.
		/// </summary>
		public int GetID()
		{
			return myGameObject.GetInstanceID();
		}

		public int GetTopOwnerID()
		{
			// 0 when there is no skill manager; goSkill passes this value on as the owner of each
			// started skill.
			if (mySkillManager) {
				return mySkillManager.GetTopOwnerID();
			}
			return 0;
		}

		public Transform GetTransform()
		{
			return myTransform;
		}
		
		public BriterenSkillManager2 GetSkillManager()
		{
			return mySkillManager;
		}
		
		public BriterenAvatar GetAvatar()
		{
			return myAvatar;
		}
		
		public Rigidbody GetRigidbody()
		{
			return myRigidbody;
		}
		
		public void SetParentBattleController(NorvaLixController2 parentbc)
		{
			// Walks the given controller's parent chain to its root before storing it, so a part
			// of a part links straight to the top body. Passing null clears the link.
			if (parentbc != null) {
				while (parentbc.GetParentBattleController()) { parentbc = parentbc.GetParentBattleController(); }
			}
			parentBattleController = parentbc;
		}
		
		public NorvaLixController2 GetParentBattleController()
		{
			return parentBattleController;
		}

		public NorvaLixController2 GetTopBattleController()
		{
			// Returns the stored parent, which is already the root when set through
			// SetParentBattleController; otherwise returns this.
			if (parentBattleController != null) {
				return parentBattleController;
			}
			return this;
		}
		
		public void SetBattleController(NorvaLixController2 bc)
		{
			// Unlike SetParentBattleController this stores bc without walking the chain, and null
			// leaves the current link in place.
			if (bc != null) {
				parentBattleController = bc;
			}
		}
		
		public void AttachNode(Transform node, int bcid)
		{
			attachTransform		= node;
			attachObjectId		= bcid;
			// The body becomes kinematic so physics does not fight the per-frame copy in
			// LateUpdate; bcid records the owner's ID.
			if (myRigidbody) {
				myRigidbody.isKinematic = true;
			}
		}
		
		public void DetachNode()
		{
			attachObjectId		= 0;
			// Kinematic is turned back off only when a node was attached, so calling this on a
			// free unit leaves its rigidbody alone.
			if (attachTransform) {
				attachTransform		= null;
				if (myRigidbody) {
					myRigidbody.isKinematic = false;
				}
			}
		}
		
		public virtual void SetNowMode(NorvaLix.CharaMode mode)
		{
			// Same-mode calls return early, so the mode timer, the speed exemption reset and the
			// hooks run only on a real change.
			if (nowMode == mode) {
				return;
			}
			
			NorvaLix.CharaMode oldnowMode = nowMode;
			
			nowMode = mode;
			modeStartTime = Time.time;

			ResetInvalidSkillSpeedLimit();
			
			// Buff clearing runs before the drag reset and battleChangeMode. Dead and DeadOut keep
			// buffs here; execDamage clears them separately on death.
			switch (nowMode) {
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.DeadOut:
				break;
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.Lose:
			case NorvaLix.CharaMode.LoseAWave:
				// Out and defeat clear even the buffs that continue into the next wave, while Win
				// keeps them.
				if (partsType == NorvaLix.PartsType.Body) {
					ResetAllSkillBuff(true);
				}
				break;
			case NorvaLix.CharaMode.Win:
				if (partsType == NorvaLix.PartsType.Body) {
					ResetAllSkillBuff(false);
				}
				break;
			}
			// These idle and pre-launch modes drop any drag added during battle back to the value
			// from Awake.
			switch (nowMode) {
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.RouletteWait:
			case NorvaLix.CharaMode.DeadOut:
			case NorvaLix.CharaMode.None:
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.PreViewSet:
				ResetRigidbodyDrag();
				break;
			}
			
			battleChangeMode(oldnowMode);
		}

		public void SetNowModeWithParts(NorvaLix.CharaMode mode) {
			SetNowMode(mode);
			// Parts receive the same mode after the body, so the body's mode-change side effects
			// run first.
			if (partsStatus1 != null) {
				partsStatus1.SetNowMode(mode);
			}
			if (partsStatus2 != null) {
				partsStatus2.SetNowMode(mode);
			}
			if (partsStatus3 != null) {
				partsStatus3.SetNowMode(mode);
			}
		}
		
		public NorvaLix.CharaMode GetNowMode()
		{
			return nowMode;
		}
		
		
		public virtual void GoNormalDamageSkill()
		{
			// Damage reactions start as pooled parallel skills, while the dead, enter, win and
			// lose skills below start as main skills.
			goSkill(normalDamageSkillName,false, false);
		}

		public virtual void GoWeakDamageSkill()
		{
			goSkill (weakDamageSkillName,false, false);
		}
		
		public virtual void GoDeadSkill()
		{
			goSkill (deadSkillName,true, false);
		}
		
		public void GoChangeStateSkill()
		{
			// Does nothing when the change type yields no name or there is no skill manager; the
			// skill runs in parallel with whatever is playing.
			var strSkillName = GetChangeStateSkillName();
			var skillManager = GetSkillManager();
			
			if( string.IsNullOrEmpty( strSkillName ) ) return;
			if( skillManager == null ) return;
			
			skillManager.ExecParallelAssetSkill(strSkillName);
		}
		
		public virtual string GetChangeStateSkillName()
		{
			// Example: AttackUp on a model of size 10 gives the AttackUp prefix plus M. None and
			// unlisted types return an empty string before any suffix is added.
			var skillName = string.Empty;
			
			switch( changeType )
			{
				case NorvaLix.ChangeStateType.None:
				default:
					return skillName;
					
				case NorvaLix.ChangeStateType.AttackUp:
					skillName = changeStateAttackUpSkillName;
					break;
				
				case NorvaLix.ChangeStateType.DefUp:
					skillName = changeStateDefUpSkillName;

					break;
				case NorvaLix.ChangeStateType.ToStrong:
				case NorvaLix.ChangeStateType.ToWeak:
				
					// For ToStrong and ToWeak the prefix follows the unit's own attribute, so the
					// shown state matches its current matchup.
					switch( attributeType )
					{
					case NorvaLix.AttributeType.Goo:
						skillName = changeStateToGoo;
						break;
						
					case NorvaLix.AttributeType.Choki:
						skillName = changeStateToChoki;
						break;
						
					case NorvaLix.AttributeType.Par:
						skillName = changeStateToPar;
						break;
					}
					break;
			}
			
			// Size thresholds come from GetModelSizeType: up to 5 is S, up to 15 is M, anything
			// larger is B.
			switch (GetModelSizeType())
			{
				case NorvaLix.ModelSizeType.Small:
					skillName += "S";
					break;
				case NorvaLix.ModelSizeType.Middle:
					skillName += "M";
					break;
				case NorvaLix.ModelSizeType.Large:
					skillName += "B";
					break;
			}
			
			return skillName;
		}

		public virtual void GoBattleRecoveryDeadSkill()
		{
			goSkill (deadSkillName,true, false);
		}

		public virtual void GoEnterSkill()
		{
			goSkill(enterSkillName,true, false);
		}
		
		public virtual void GoWinSkill()
		{
			goSkill(winSkillName,true, false);
		}
		
		public virtual void GoLoseSkill()
		{
			goSkill(loseSkillName,true, false);
		}
		
		public virtual void SelectNormalSkill()
		{
			// Only updates normalSkillIndex. With three skills, Loop gives 0, 1, 2, 0 from the
			// initial -1, Clamp gives 0, 1, 2, 2, and Random picks any index. An empty or null
			// list leaves the index unchanged.
			string[] skilllist;
			// The left list is used only when it has entries and the unit faces negative z.
			if (leftNormalSkillNames == null || leftNormalSkillNames.Length <= 0 || CheckRightDirection()) {
				skilllist = normalSkillNames;
			}else{
				skilllist = leftNormalSkillNames;
			}
			
			if (skilllist != null && skilllist.Length > 0) {
				switch (normalSkillMode) {
				case NormalSkillMode.Loop:
					normalSkillIndex += 1;
					if (normalSkillIndex >= skilllist.Length) {
						normalSkillIndex = 0;
					}
					break;
				case NormalSkillMode.Clamp:
					normalSkillIndex += 1;
					if (normalSkillIndex >= skilllist.Length) {
						normalSkillIndex = skilllist.Length - 1;
					}
					break;
				case NormalSkillMode.Random:
					if (skilllist.Length > 1) {
						normalSkillIndex = Random.Range(0,skilllist.Length);
					}else{
						normalSkillIndex = 0;
					}
					break;
				}
			}
		}
		
		public int GetNormalSkillNowIndex()
		{
			return normalSkillIndex;
		}
		
		public void SetNormalSkillNowIndex(int index)
		{
			normalSkillIndex = index;
		}
		
		public void GoNormalSkillNowIndex()
		{
			// Index -1, meaning nothing selected, starts no skill.
			if (normalSkillIndex >= 0) GoNormalSkill(normalSkillIndex);
		}
		
		public virtual void GoNormalSkill()
		{
			// Select and fire in one step; callers that choose now and fire later use
			// SelectNormalSkill and GoNormalSkillNowIndex separately.
			SelectNormalSkill();
			GoNormalSkillNowIndex();
		}
		
		public virtual void GoNormalSkill(int index, bool isMain)
		{
			// Out-of-range indexes and a null list start nothing.
			if (normalSkillNames != null && index >= 0 && index <normalSkillNames.Length) {
				goSkill(normalSkillNames[index], isMain, false);
			}
		}
		
		public void GoNormalSkill(int index)
		{
			GoNormalSkill(index, true);
		}
		
		public string GetNormalSkillName(int index)
		{
			if (normalSkillNames != null && index >= 0 && index <normalSkillNames.Length) {
				return normalSkillNames[index];
			}
			return null;
		}
		
		public virtual int GetNromalSkillSequenceCount()
		{
			return 1;
		}

		public string GetLeadAttackSkillName()
		{
			if (LeadAttackSkillData != null) {
				return LeadAttackSkillData.LeadAttackSkillName;
			}
			return string.Empty;
		}
		
		public void SetDoneLeadAttackSkill()
		{
			if (LeadAttackSkillData != null) {
				LeadAttackSkillData.IsDoneLeadAttackSkill = true;
			}
		}
		
		public bool IsDoneLeadAttackSkill()
		{
			if (LeadAttackSkillData != null) {
				return LeadAttackSkillData.IsDoneLeadAttackSkill;
			}
			return false;
		}
		
		public virtual void GoNormalSkillSequence(int sequenceNo)
		{
			GoNormalSkill();
		}
		
		public bool CheckExecNormalSkillNowIndex()
		{
			// True only when the current index points at a non-empty entry of normalSkillNames and
			// a skill manager exists.
			if (normalSkillNames != null && normalSkillIndex >= 0 && normalSkillIndex < normalSkillNames.Length  && mySkillManager &&
			    !string.IsNullOrEmpty(normalSkillNames[normalSkillIndex])) 
			{
				return true;
			}
			return false;
		}
		
		public void GoBuff2ndAttack()
		{
			// Uses the first buff in priority order that carries an attack skill name.
			string skillname = GetBuff2ndAttackSkillName();
			if (!string.IsNullOrEmpty(skillname)) {
				goSkill(skillname, true, false);
			}
		}
		
		public void GoEventSkill(int index, bool isMain, bool isWaitLoading)
		{
			if (eventSkillNames != null && index >= 0 && index <eventSkillNames.Length) {
				goSkill(eventSkillNames[index], isMain, isWaitLoading);
			}
		}
		
		public virtual void GoEventSkill(int index, bool isWaitLoading)
		{
			GoEventSkill(index, true, isWaitLoading);
		}
		
		public virtual void GoLevelUpSkill(Vector3 targetPosition)
		{
			// Plays the first event skill at targetPosition and schedules an avatar face reset for
			// when that skill ends. Stopping the previous coroutine by name keeps only one reset
			// pending.
			if (eventSkillNames != null && eventSkillNames.Length > 0 && mySkillManager != null) {
				var skillObj = mySkillManager.ExecMainAssetPoolSkill(
					targetPosition, mySkillManager.transform.rotation, 0, 0,
					eventSkillNames[0], 0f, NorvaLix.AttributeType.None,
					NorvaLix.PartsType.Body, false, 0f, 0, 0, 0, false);
				if (skillObj != null) {
					var skill = skillObj.GetComponent<GoeSkill2>();
					if (skill != null) {
						StopCoroutine("WaitAndResetFace");
						StartCoroutine("WaitAndResetFace", skill.endTime);
					}
				}
			}
		}

		private System.Collections.IEnumerator WaitAndResetFace(float waitTime)
		{
			// Without an avatar there is nothing to reset, so the coroutine ends before waiting.
			if (myAvatar == null) {
				yield break;
			}
			yield return new WaitForSeconds(waitTime);
			myAvatar.ResetFace();
		}
		
		public GameObject GoDirectSkill(GameObject skillprefab)
		{
			// Runs a prefab directly with zero attack power and no attribute, passing 10000 in the
			// slot where goSkill passes the hit rate.
			if (mySkillManager) {
				return(mySkillManager.ExecMainSkill(GetTopOwnerID(),GetID(),skillprefab,0,NorvaLix.AttributeType.None,0,10000,0));
			}
			return null;
		}
		
		public GameObject GoDirectSkill(string skillname,bool isMain, Vector3 pos, Quaternion rot,float atkPowerRate)
		{
			return goSkillTarget(skillname, isMain, 0, atkPowerRate, pos, rot);
		}
		
		public GameObject GoDirectSkill(string skillname, bool isMain, bool isWait = false)
		{
			return goSkill(skillname, isMain, isWait);
		}

		public GameObject GoDirectSkill(string skillname)
		{
			return goSkill(skillname, true, false);
		}
		
		public bool CheckCritical(int criticalRitu, out float ciriticalPower)
		{
			// criticalRitu is out of 10000: 2500 succeeds when Random.Range(0, 10000) returns
			// 0–2499, a 25% chance. Zero or less never rolls. The multiplier comes from
			// GoeDynamicStatusManager on success and is 1 otherwise.
			ciriticalPower = 1.0f;
			bool res		= false;
			if (criticalRitu > 0) {
				if (Random.Range(0,10000) < criticalRitu) {
					res = true;
					ciriticalPower = GoeDynamicStatusManager.Instance.battleCriticalDamageRitu;
				}
			}
			return res;
		}

		public bool CheckBlock(int blockRitu)
		{
			// Same 0–10000 scale as CheckCritical; a blockRitu of 0 or less never blocks.
			if (blockRitu > 0) {
				if (Random.Range(0,10000) < blockRitu) {
					return true;
				}
			}
			return false;
		}

		private bool CheckAttackFeature(NorvaLix.AttackFeature attackFeature, NorvaLix.AttackFeature checkAttackFeature)
		{
			return ((attackFeature & checkAttackFeature) != 0) ? true : false;
		}

		private bool CheckBlockAttackFeature( NorvaLix.AttackFeature attackFeature )
		{
			// Only instant-death attacks can be blocked here. They are blocked only when the unit
			// has InvalidInstantDeath, which CheckFeature also grants while an InvalidBadStatus
			// buff is active.
			if( attackFeature == NorvaLix.AttackFeature.None ) return false;
			
			
			//即死攻撃はブロック可能
			if( CheckAttackFeature(attackFeature, NorvaLix.AttackFeature.InstantDeath) )
			{
				if(CheckFeature(NorvaLix.UnitFeature.InvalidInstantDeath))
				{
					return true;
				}
			}
			return false;
		}
		
		private bool IsSuccessATFieldBuff(float damageValue, NorvaLixController2 assailant)
		{
			// Returns true to absorb the whole hit, and ATField takes precedence over ATFieldEva.
			// A hit at or below buffValue is absorbed without using a charge; a larger one uses
			// one. With buffValue 500 and repeatCount 2, a hit of 300 plays the shield skill and
			// keeps 2, while a hit of 800 drops to 1 and plays the break skill.
			var buff = GetBuff(NorvaLix.BuffType.ATField);
			if (buff == null) {
				buff = GetBuff(NorvaLix.BuffType.ATFieldEva);
			}
			if (buff != null && buff.repeatCount > 0) {

				// The Eva variant does not absorb hits from an Eva player controller unless that
				// player has DisabledATFieldNeutralize set.
				if (assailant != null && (buff.buffType == NorvaLix.BuffType.ATFieldEva)) {
					var evaplayer = assailant as BriterenEvaPlayerBattleController;
					if (evaplayer != null && !evaplayer.DisabledATFieldNeutralize) {
						return false;
					}
				}

				if (damageValue <= buff.buffValue) {
					if (ATFieldData != null) {
						GoDirectSkill(ATFieldData.ShieldSkillName, ATFieldData.IsShieldSkillMain, false);
					}
				}else{
					buff.repeatCount--;
					// When the last charge is used, the buff's idle skill is cleared and the buff
					// leaves the list.
					if (buff.repeatCount <= 0) {
						buff.ClearIdleSkill();
						buffStatus.Remove(buff);
					}
					
					if (ATFieldData != null) {
						GoDirectSkill(ATFieldData.BreakShieldSkillName, ATFieldData.IsShieldSkillMain, false);
					}
				}
				return true;
			}
			return false;
		}
		
		protected virtual float GetUltimateAttackPower(NorvaLix.AttributeType attr, NorvaLixController2 targetBc, NorvaLix.AttributeType targetAttr)
		{
			return 1.0f;
		}
		
		public virtual GoeDamageData AddDamage(NorvaLixController2 topAssailantBc,float atk,NorvaLix.AttributeType atkAttribute,NorvaLix.PartsType damageTarget,Vector3 hitpos, bool weak = false, float weakRitu = 1f, GoeCriticalData criticalData = null,int atkHitRitu = 10000,bool reflectDamage = false, bool useBlock = true, bool invalidReflect = false,NorvaLix.AttackFeature attackFeature = NorvaLix.AttackFeature.None, bool nonStopRevival = false)
		{
			// Early exits, in this order: auto-NPC invalidation, already dead, feature block,
			// dodge, then miss. Each one returns a non-hit GoeDamageData carrying its block type.
			if (NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC(topAssailantBc)) {
				NotifyInvalidatedDamageByWaitingAutoNPC(topAssailantBc);
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.InvalidatedDamageByAutoNPC);
			}
			
			if (hpPower <= 0) {
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.AlreadyDied);
			}
			
			// An AttributeBreak buff turns any incoming attribute into the one that is strong
			// against this unit, so the matchup always favours the attacker.
			var attributeBreakBuff = (GetBuff(NorvaLix.BuffType.AttributeBreak) != null);
			if (attributeBreakBuff) {
				atkAttribute	= GetBadAttribute();
			}
			
			// 攻撃特性
			if (CheckBlockAttackFeature(attackFeature)) {
				// A blocked instant-death hit also plays the InvalidBadStatus buff's invalid
				// skill, when that buff exists.
				if (attackFeature == NorvaLix.AttackFeature.InstantDeath) {
					var invalidBadStatusBuff = GetBuff( NorvaLix.BuffType.InvalidBadStatus );
					if( invalidBadStatusBuff != null ) GoDirectSkill( invalidBadStatusBuff.buffInvalidSkillName, false, false );
				}
				NotifyBlock(NorvaLix.NotifyBlockType.UnitFeature,hitpos);
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.UnitFeature);
			}
			
			//反射時/Eva時はブロック不可
			if (reflectDamage && useBlock) {
				// Reflected damage can never be dodged or missed, because both checks below need
				// useBlock.
				useBlock = false;
			}

			//ブロック判定
			if (useBlock && CheckBlock(GetDefBlockPower())) {
				NotifyBlock(NorvaLix.NotifyBlockType.Dodge,hitpos);
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.Dodge);
			}
			
			// ヒットチェック(atkHitRituはCharaDataの値)
			if (useBlock && (atkHitRitu < 10000) && (atkHitRitu < Random.Range(0, 10000)))
			{
				// Reached on a miss. atkHitRitu 8000 misses when the roll is 8001–9999, about 20%;
				// 10000 or more never misses.
				NotifyBlock(NorvaLix.NotifyBlockType.Hit,hitpos);
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.Hit);
			}
			
			// 属性ポイント
			var atkAttributePoint = getAtkAttributePoint(atkAttribute, GetDefAttribute());
			// The attribute point is a percentage of atk added to defence: atk 200 with point 20
			// adds 40 defence, and a negative point lowers defence instead.
			float defencePower = GetDefPower();
			float defenceAttributePower = 0f;
			if (atkAttributePoint != 0) {
				// 属性防御力計算
				defenceAttributePower = atk * atkAttributePoint * 0.01f;
			}
			
			if (criticalData == null) {
				// A missing critical record becomes a plain normal attack, so the code below can
				// read it without null checks.
				criticalData = new GoeCriticalData(0, GoeCriticalData.Type.NormalAttack, false);
			}
			
			// 貫通攻撃
			if ((!CheckFeature(NorvaLix.UnitFeature.Chromium) && criticalData.IsPenetrationAttack()) ||
			    (CheckFeature(NorvaLix.UnitFeature.Chromium) && criticalData.type == GoeCriticalData.Type.OverCritical && criticalData.IsPenetrationAttack())) {
				// Penetration removes all defence, attribute defence included. Against a Chromium
				// unit only an over-critical penetration does this.
				defencePower = 0.0f;
				defenceAttributePower = 0.0f;
			}
			
			// ダメージ
			var val1 = Mathf.Max(atk - (defencePower + defenceAttributePower), 0);

			// Example: atk 100, defence 20 and no attribute give val1 80. The random spread adds 1
			// plus up to val1/16, so the result is 81–86. Reflected damage skips the spread.
			var alldamage = val1;
			var rand = Random.Range(0.0f,1.0f);
			if (!reflectDamage) {
				alldamage += (rand * (val1 / 16.0f) + 1);
			}

			// クロミウム特殊処理
			if (CheckFeature(NorvaLix.UnitFeature.Chromium) && criticalData.type != GoeCriticalData.Type.OverCritical) {
				// Chromium units take exactly 1 before the multipliers unless the hit is an
				// over-critical.
				alldamage = 1;
			}
			
			// クリティカル倍率
			var criticalpower = criticalData.GetAttackUpPower();
			
			// 相性
			var ultimatepower = 1.0f;
			// Applies only in Ultimate-rank battles that are not forced-attribute battles, and
			// only with a known assailant. The weak rate is then adjusted by that assailant's deck
			// effects.
			if (NorvaLixManager.Instance.GetBattleRankType() == NorvaLix.BattleRankType.Ultimate
			    && topAssailantBc != null
			    && !NorvaLixManager.Instance.IsForcedAttributeBattle()) {
				ultimatepower = topAssailantBc.GetUltimateAttackPower(atkAttribute, this, GetDefAttribute());
			}
			
			// 弱点倍率
			weakRitu = (topAssailantBc != null) ? topAssailantBc.AdjustWeakDamageRate(weak, weakRitu) : weakRitu;
			
			// 属性バトルデッキエフェクトによる倍率

			var attributepower = 1.0f;
			// Deck-effect rates apply only in attribute battles with a real attribute. Attacking
			// with the attribute strong against this unit uses the positive rate, and the weak one
			// uses the negative rate.
			if (NorvaLixManager.Instance.IsAttributeBattle()
			    && atkAttribute != NorvaLix.AttributeType.None && atkAttribute != NorvaLix.AttributeType.Multi) {
				if(atkAttribute == GetBadAttribute())
				{
					attributepower = NorvaLixManager.Instance.GetDeckEffectRate(BriterenDeckEffectData.EffectTypes.PositiveAttributeDamage,topAssailantBc);
				}
				else if(atkAttribute == GetGoodAttribute())
				{
					attributepower = NorvaLixManager.Instance.GetDeckEffectRate(BriterenDeckEffectData.EffectTypes.NegativeAttributeDamage,topAssailantBc);
				}
			}
			// 属性強制決着バトル
			var forcedAttribute = 0;
			// forcedAttribute reports the sign of the forced matchup; it drives both the attribute
			// portion and the damage animation below.
			var forcedAttributeRate = NorvaLixManager.Instance.GetAssailantForcedAttributeRate(atkAttribute, GetDefAttribute(), attributeBreakBuff, out forcedAttribute);

			// 減少量を加算 最小値制御
			var sumReduceRate = GetReduceDamageRate(criticalData);
			// The critical-reduction rate scales the base, which is then floored at 1 before the
			// multipliers, so a reduction never zeroes a hit.
			alldamage = Mathf.Max(alldamage * sumReduceRate, 1.0f);

			// Example: base 86 with weak 1.5, critical 2 and the other factors at 1 gives 258.
			var totaldamage = alldamage * weakRitu * criticalpower * ultimatepower * attributepower * forcedAttributeRate;
			
			// A reflected hit on a unit at full HP is capped at max HP minus 1, so a reflection
			// alone never takes it from full to zero.
			if (reflectDamage && hpPower >= GetMaxHp() && totaldamage > GetMaxHp()) {
				totaldamage = GetMaxHp() - 1;
			}

			// Each hit does at least 1, raised to 2 when the top assailant's job is 612.
			var minDamage = 1f;
			if (topAssailantBc != null) {
				if (topAssailantBc.GetJob() == 612) {
					minDamage = 2f;
				}
			}

			totaldamage = Mathf.Max(minDamage, totaldamage);

			// 属性防御分のダメージ
			var turedamage = 0f;
			// The portion credited to the attribute is the final damage minus the same hit
			// recomputed without attribute defence and without the ultimate, deck-effect and
			// forced factors. It reuses the same random roll, so the spread cancels out.
			if (atkAttributePoint != 0) {
				var val2 = Mathf.Max(atk - defencePower, 0);
				var alldamage2 = val2 + rand * (val2 / 16.0f) + 1;
				alldamage2 = Mathf.Max(alldamage2 * sumReduceRate, 1.0f);
				var totaldamage2 = alldamage2 * weakRitu * criticalpower;
				turedamage = totaldamage - totaldamage2;
			}

			// In a forced-attribute battle the attribute portion is instead the difference from
			// base times weak and critical rates; this replaces the value above.
			if (forcedAttribute != 0)
			{
				var trueAlldamage = alldamage * weakRitu * criticalpower;
				turedamage = totaldamage - trueAlldamage;
			}
			
			// The flag starts true and turns false when an invincibility buff applies without an
			// active sweets shield. Both values are zeroed but execDamage still runs, then the
			// result is replaced with a MutekiBuff block type.
			var isMutekiBuff = true;
			if (!IsEnabledSweetsShield() && IsMutekiBuff()) {
				totaldamage = 0;
				turedamage = 0;
				isMutekiBuff = false;
			}
			
			// This becomes execDamage's allowReflect. It is the inverse of invalidReflect and is
			// forced false without a top assailant or for reflected damage, so a reflection does
			// not bounce back.
			var _invalidReflect = !invalidReflect;
			if (topAssailantBc == null || reflectDamage) {
				_invalidReflect = false;
			}

			var animeType = NorvaLixDamageGUI.AnimeType.None;
			// A negative attribute point or a positive forced result shows the Good animation, and
			// the opposite signs show Bad.
			if (atkAttributePoint < 0 || forcedAttribute > 0) {
				animeType = NorvaLixDamageGUI.AnimeType.Good;
			} else if (atkAttributePoint > 0 || forcedAttribute < 0) {
				animeType = NorvaLixDamageGUI.AnimeType.Bad;
			}
			var gdd = execDamage(topAssailantBc,totaldamage,turedamage,damageTarget,hitpos,weak,criticalData,true,NorvaLix.BuffType.None, _invalidReflect,
			                        animeType, nonStopRevival, 0);
			if (!isMutekiBuff) {
				return new GoeDamageData(false, totaldamage, turedamage, NorvaLix.NotifyBlockType.MutekiBuff);
			} else {
				return gdd;
			}
		}

		public virtual GoeDamageData AddPercentDamage(NorvaLixController2 topAssailantBc,float atk,NorvaLix.PercentDamageType percentType, int blockBuffFlag, NorvaLix.AttributeType atkAttribute,NorvaLix.PartsType damageTarget,Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData,int atkHitRitu,bool useBlock,NorvaLix.AttackFeature attackFeature, bool allowReflect = true, bool nonStopRevival = false)
		{
			// Damage comes from a share or a fixed amount instead of attack minus defence, so
			// defence, attributes and critical multipliers do not apply.
			if (NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC(topAssailantBc)) {
				NotifyInvalidatedDamageByWaitingAutoNPC(topAssailantBc);
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.InvalidatedDamageByAutoNPC);
			}
			
			if (hpPower <= 0) {
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.AlreadyDied);
			}
			
			// 攻撃特性
			if (CheckBlockAttackFeature(attackFeature)) {
				// A blocked instant-death hit plays the InvalidBadStatus buff's invalid skill, as
				// in AddDamage.
				if (attackFeature == NorvaLix.AttackFeature.InstantDeath) {
					var invalidBadStatusBuff = GetBuff( NorvaLix.BuffType.InvalidBadStatus );
					if( invalidBadStatusBuff != null ) GoDirectSkill( invalidBadStatusBuff.buffInvalidSkillName, false, false );
				}
				NotifyBlock(NorvaLix.NotifyBlockType.UnitFeature,hitpos);
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.UnitFeature);
			}
			
			//ブロック判定
			if((attackFeature == NorvaLix.AttackFeature.InstantDeath && CheckDeathDamageBlock()) || 
			   (useBlock && CheckBlock(GetDefBlockPower())))
			{
				// Instant-death hits can be dodged by the death-block roll even when useBlock is
				// false.
				NotifyBlock(NorvaLix.NotifyBlockType.Dodge,hitpos);
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.Dodge);
			}
			// ヒットチェック(atkHitRituはCharaDataの値)
			if (atkHitRitu < 10000) {
				// Unlike AddDamage, this hit roll runs even when useBlock is false.
				if (atkHitRitu < Random.Range(0, 10000)) {
					NotifyBlock(NorvaLix.NotifyBlockType.Hit,hitpos);
					return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.Hit);
				}
			}
			
			if (criticalData == null) {
				criticalData = new GoeCriticalData(0, GoeCriticalData.Type.NormalAttack, false);
			}
			
			var totaldamage = 1.0f;
			var expDead		= 0;
			// MaxHP with atk 0.25 and max HP 1800 gives 450; NowHP with atk 0.5 and 301 HP gives
			// ceil(150.5) = 151, and both give at least 1. Dead uses the whole max HP, and
			// Constant uses atk as it is.
			switch (percentType) {
			case NorvaLix.PercentDamageType.MaxHP:
				totaldamage = Mathf.Ceil(GetMaxHp() * atk);
				totaldamage = Mathf.Max(totaldamage, 1f);
				break;
			case NorvaLix.PercentDamageType.NowHP:
				totaldamage = Mathf.Ceil(hpPower * atk);
				totaldamage = Mathf.Max(totaldamage, 1f);
				break;
			case NorvaLix.PercentDamageType.Dead:
				totaldamage = Mathf.Ceil(GetMaxHp());
				break;
			// HP1 leaves exactly 1 HP. expDead becomes execDamage's modifiedHpPower, which sets HP
			// to 1 and derives the damage from the drop, so 57.8 HP gives 56 damage.
			case NorvaLix.PercentDamageType.HP1:
				totaldamage = (Mathf.Floor(hpPower) - 1);
				expDead = 1;
				break;
			case NorvaLix.PercentDamageType.Constant:
				totaldamage = atk;
				break;
			}
			
			var turedamage = totaldamage;
			var buffBreak = false;
			// A buff whose type bit is in blockBuffFlag cancels the damage and the HP1 override.
			// It also makes execDamage run guard break against that buff type.
			var blockbufftype = IsBuff(blockBuffFlag);
			if (blockbufftype != NorvaLix.BuffType.None) {
				turedamage = 0;
				expDead = 0;
				buffBreak = true;	
			}
			return execDamage(topAssailantBc,turedamage,0,damageTarget,hitpos,weak,null,buffBreak,blockbufftype,allowReflect,NorvaLixDamageGUI.AnimeType.None, nonStopRevival, expDead);
		}
		
		protected virtual void ReflectDamage(
			NorvaLixController2 assailantBC,
			float						damage, bool forceExec
		){
			// Sends a share of damage back to the attacker as a reflected AddDamage with no top
			// assailant, no block and no further reflection. forceExec skips the buff,
			// zero-damage, bullet-to-owner and eligibility checks.
			if (assailantBC == null) {
				return;
			}
			
			if (!forceExec) {
				var isReflectBuff = GetBuff(NorvaLix.BuffType.DamageReflect) != null;
				if (!isReflectBuff) {
					return;
				}
			
				if (damage <= 0.0f) {
					return;
				}
				
				// A bullet is replaced by its top controller, so the shooter takes the reflection.
				ValidateAssailantBC(ref assailantBC);
				
				var isEnableReflectDamage = EnableReflectDamage(assailantBC);
				if (!isEnableReflectDamage) {
					return;
				}
			}
			
			var reflectDamage = damage * GetDamageReflectRate(assailantBC);
			reflectDamage = ReduceReflectDamage(assailantBC, reflectDamage);

			assailantBC.AddDamage(null,reflectDamage,assailantBC.attributeType,NorvaLix.PartsType.Body,assailantBC.GetTargetPoint(),
				false,1f,null,10000,true, false, true, NorvaLix.AttackFeature.None, false);
						
			NotifyReflectDamage();
		}

		protected float ReduceReflectDamage(NorvaLixController2 battleController, float reflectDamage)
		{
			// Only Player controllers with a factor below 1 reduce reflected damage; a factor of
			// 0.75 turns 400 into 300.
			if (battleController != null && battleController.ReduceReflectDamageValue < 1.0f && battleController.myUnitType == NorvaLix.UnitType.Player) {
				reflectDamage *= battleController.ReduceReflectDamageValue;
			}
			return reflectDamage;
		}

		protected bool CheckAssailantIsToma(int instanceID)
		{
			// True for a controller with job 58, or with job 0 when it is a
			// BriterenZenletorPlayerBattleController2. Zero or unknown IDs give false.
			if (instanceID == 0) {
				return false;
			}
			
			var battleController = GoeSkillPoolManager.Instance.GetBattleController(instanceID);
			if (battleController == null) {
				return false;
			}
			
			var res = false;
			var jobid = battleController.GetJob();
			if (jobid == 58) {
				res = true;
			}
			if (jobid == 0) {
				var evamagibattlecontroller = battleController as BriterenZenletorPlayerBattleController2;
				if (evamagibattlecontroller != null) {
					res = true;
				}
			}
			return res;
		}

		protected void ValidateAssailantBC(ref NorvaLixController2 assailantBC)
		{
			if (assailantBC == null) {
				return;
			}
			switch (assailantBC.myUnitType) {
			case NorvaLix.UnitType.Bullet:
				// bulletの場合はbulletにしない
				var topBC = assailantBC.GetTopBattleController();
				if (topBC == null) {
					return;
				}
				assailantBC = topBC;
				break;
			}
		}
		
		protected bool EnableReflectDamage(NorvaLixController2 assailantBC)
		{
			// Reflection needs a DamageReflect buff and an assailant that is in battle, not
			// matched by CheckAssailantIsToma and without InvalidReflectDamage. The two sides must
			// also oppose: players and their summons reflect onto enemies and spawned gimmicks,
			// while enemies, gimmicks and enemy summons reflect onto players.
			var isReflectBuff = GetBuff(NorvaLix.BuffType.DamageReflect) != null;
			if (!isReflectBuff) {
				return false;
			}			
			
			if (assailantBC == null) {
				return false;
			}
			
			var isAssailantToma = CheckAssailantIsToma(assailantBC.GetID());
			if (isAssailantToma) {
				return false;
			}
			
			var isAssailantBattle = assailantBC.IsBattle();
			if (!isAssailantBattle) {
				return false;
			}
			
			var isAssailantInvalid = assailantBC.CheckFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
			if (isAssailantInvalid) {
				return false;
			}
						
			var isEnemyReflect = false;
			var assailantUnitType = assailantBC.myUnitType;

			switch (myUnitType) {
			case NorvaLix.UnitType.Player:
				// Player被ダメ
				if(assailantUnitType == NorvaLix.UnitType.Enemy) {
					isEnemyReflect = true;	
				}
				var gimmickBc = assailantBC as GoeGimmickBattleController3;
				if (gimmickBc != null && gimmickBc.IsSpawnedGimmick) {
					isEnemyReflect = true;
				}
				break;
			case NorvaLix.UnitType.Enemy:
				// Enemy被ダメ
				if(assailantUnitType == NorvaLix.UnitType.Player) {
					isEnemyReflect = true;
				}
				break;
			case NorvaLix.UnitType.Gimmick:
				// Gimmick被ダメ
				if(assailantUnitType == NorvaLix.UnitType.Player) {
					isEnemyReflect = true;
				}
				break;
			case NorvaLix.UnitType.Summon:
				// 召喚被ダメ
				var topOwnerId = GetTopOwnerID();
				var topOwnerBc = GoeSkillPoolManager.Instance.GetBattleController(topOwnerId);
				if (topOwnerBc == null) {
					return false;
				}
				if (topOwnerBc.myUnitType == NorvaLix.UnitType.Player) {
					// 召喚：プレイヤー
					if(assailantUnitType == NorvaLix.UnitType.Enemy) {
						isEnemyReflect = true;
					}
					var assailantGimmickBc = assailantBC as GoeGimmickBattleController3;
					if (assailantGimmickBc != null && assailantGimmickBc.IsSpawnedGimmick) {
						isEnemyReflect = true;
					}
				}else if (topOwnerBc.myUnitType == NorvaLix.UnitType.Enemy) {
					// 召喚：エネミー
					if(assailantUnitType == NorvaLix.UnitType.Player) {
						isEnemyReflect = true;
					}
				}
				break;
			default:
				return false;
			}
			return isEnemyReflect;
		}
		
		protected virtual float GetDamageReflectRate(NorvaLixController2 assailantBC)
		{
			return 1.0f;
		}
		
		protected virtual void NotifyReflectDamage()
		{
		}

		protected virtual GoeDamageData execDamage(NorvaLixController2 topAssailantBc,float alldamage,float attributeDamage,NorvaLix.PartsType damageTarget,Vector3 hitpos, bool weak, GoeCriticalData criticalData,bool damageBuffBreak,NorvaLix.BuffType blockBuffType,bool allowReflect,NorvaLixDamageGUI.AnimeType animeTypeDamageGUI, bool nonStopRevival, int modifiedHpPower)
		{
			// Order of work: a won battle applies nothing, an invincible unit zeroes values,
			// shields absorb and return, then part HP, body HP with revival, the reaction skill,
			// notifications, item drop and the buff reset on death.
			NorvaLix.NotifyBlockType notifyBlockType = NorvaLix.NotifyBlockType.None;

			// 即勝利
			if (NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Win) {
				// Once the battle is won, later hits change nothing and report BattleStateWin.
				return new GoeDamageData(false, 0f, 0f, NorvaLix.NotifyBlockType.BattleStateWin);
			}
			
			if (mutekiFlag) {
				alldamage			= 0;
				attributeDamage		= 0;
				notifyBlockType		= NorvaLix.NotifyBlockType.MutekiUnit;
			}
			
			// シールド
			if (IsSuccessSweetsShield(alldamage) || IsSuccessATFieldBuff(alldamage, topAssailantBc)) {
				// Both shields see the value after invincibility zeroing; the AT field is tried
				// only when the sweets shield fails. A success returns before HP changes or any
				// reaction skill.
				NotifyChangeBuff(true);
				return new GoeDamageData(true, alldamage, attributeDamage, NorvaLix.NotifyBlockType.Shield);
			}
			
			// 部位
			var nextSkillName = string.Empty;
			// A hit aimed at Parts1–3 lowers that part's HP by the full value and the body's HP
			// below as well. At 0 the part's destruct skill becomes the reaction and its weak
			// point is turned off.
			GoePartsStatusData2 dmgparts = null;
			switch (damageTarget) {
			case NorvaLix.PartsType.Parts1: dmgparts = partsStatus1; break;
			case NorvaLix.PartsType.Parts2: dmgparts = partsStatus2; break;
			case NorvaLix.PartsType.Parts3: dmgparts = partsStatus3; break;
			}
			
			if (dmgparts != null) {
				dmgparts.hpPower -= alldamage;
				if (dmgparts.hpPower <= 0.0f) {
					dmgparts.hpPower = 0.0f;
					if (!string.IsNullOrEmpty(dmgparts.destructDamageSkillName)) {
						nextSkillName = dmgparts.destructDamageSkillName;
					}
					dmgparts.Dead(true);
					if (myAvatar) {
						myAvatar.InactiveWeakPoint(damageTarget);
					}
				}
			}

			// 本体
			var isDead = false;
			// dam is the HP loss reported to the manager and the assailant, kept in long values.
			long dam = 0;
			long ovk = 0;
			// The HP1 path sets HP to modifiedHpPower directly and rewrites alldamage to the
			// integer drop.
			if (modifiedHpPower > 0) {
				dam = (long)hpPower - modifiedHpPower; // ダメージから算出するためalldamageを書き換え
				hpPower = modifiedHpPower;
				alldamage = dam;
			} else {
				// Example with HP 100.0 and damage 30.6: ovk is 70, dam starts at 30, HP becomes
				// 69.4, and dam gains 70 - 69, giving 31, the drop in whole HP. With HP 20 and
				// damage 50, ovk is -30 and dam stays 20.
				ovk = (long)hpPower - (long)alldamage;
				dam = hpPower > alldamage ? (long)alldamage : (long)hpPower; 

				hpPower -= alldamage;
				if (ovk > 0) {
					// オーバーキル分を加算
					dam += ovk - (long)hpPower;
				}
			}

			// At zero or below, the manager is asked to revive; a refusal makes a Supporter keep 1
			// HP and kills any other unit.
			if (hpPower <= 0.0f) {
				
				bool checkRevive = true;
				// Without nonStopRevival the loop runs once. With it, each revival subtracts the
				// leftover overkill from the HP Revive left, and the loop repeats while that stays
				// at or below 0.
				do {
					// 復活抑止用ダメージオーバー分保存
					float damageOver = Mathf.Abs(hpPower);

					if (!NorvaLixManager.Instance.Revive(this)) {
						checkRevive = false;
						if (myUnitType == NorvaLix.UnitType.Supporter) {
							// サポーターは体力0にならず、1になる　クエストで戦闘サポートキャラが死なない場合があるため
							hpPower = 1.0f;
						} else {
							hpPower = 0.0f;
							isDead = true;
							SetDeadMode();
						}
					} else {
						// A revival plays the weak-damage reaction unless a part-destruct skill
						// was already chosen.
						if (string.IsNullOrEmpty(nextSkillName)) {
							nextSkillName = getWeakDamageSkillName();
						}

						if (nonStopRevival) {
							hpPower = hpPower - damageOver;
						}
					}

				} while (checkRevive && hpPower <= 0.0f && nonStopRevival);

				// After chained revivals the surviving HP is handed to the revive controller, when
				// a subclass supplies one.
				if (!isDead) {
					if (nonStopRevival && GetReviveController() != null) {
						GetReviveController().SetStackReviveHp((int)hpPower);
					}
				}
			}
		
			// The damage reaction is chosen only when neither a part destruct nor a revival set
			// one.
			if(string.IsNullOrEmpty(nextSkillName))
			{
		    	// 弱点
		    	nextSkillName = getDamageSkillName(weak,damageBuffBreak,blockBuffType,topAssailantBc);
		    }
			// ダメージ表示
			notifyDamage(alldamage, dam, isDead, weak);
			
			// ダメージ
			NorvaLixManager.Instance.NotifyDamage(topAssailantBc, this, alldamage, attributeDamage, dam, hitpos, isDead, criticalData, animeTypeDamageGUI);
			
			// A death plays the dead skill and reports the kill. Otherwise the reaction plays,
			// guard break runs when asked, and the assailant hears of the hit.
			if (isDead) {
				GoDeadSkill();
				if (topAssailantBc) {
					topAssailantBc.NotifyKill(GetID(),weak);
				}
			} else {
				goSkill(nextSkillName, true,false);
				
				// ガード崩し
				if (damageBuffBreak) {
					DamageAllSkillBuff(blockBuffType);
				}
				if (topAssailantBc) {
					topAssailantBc.NotifyHitDamage(GetID(),alldamage,dam,weak);
				}
			}

			// アイテムドロップ
			checkItemDrop(topAssailantBc, hitpos, isDead, true);
			
			// バフリセット
			if (isDead) {
				// A death clears every buff, wave-persistent ones included, except those kept for
				// dead units.
				ResetAllSkillBuff(true);
			}

			return new GoeDamageData(true, alldamage, attributeDamage, notifyBlockType);
		}
		
		public virtual void HpRecovery(int useid, float recoveryRitu, Vector3 hitpos, GoeCriticalData criticalData)
		{
			// Dead units and princess-order units get no healing; criticalData must not be null,
			// because its multiplier is read directly.
			if (hpPower <= 0) {
				return;
			}

			// 変身受付中は回復を適応しない
			if (IsPrincessOrderUnit() || IsPrincessOrderUnitBall()) {
				return;
			}

			var criticalpower = criticalData.GetAttackUpPower();

			// Example: max HP 1800, rate 0.1 and critical 1 give 180; at 1700 HP only 100 is
			// applied and reported as real recovery.
			var recovery = (int)Mathf.Max(GetMaxHp() * recoveryRitu * criticalpower,0);
			var realrecovery = (int)Mathf.Min(GetMaxHp() - hpPower, recovery);
			hpPower = Mathf.Min(hpPower + recovery,GetMaxHp());

			NorvaLixManager.Instance.NotifyRecovery(this, recovery, realrecovery, hitpos, criticalData);

			NotifyRecoveryHP(useid, recovery);
		}

		public virtual void HpRecoveryValue(int useid, float recoveryValue, Vector3 hitpos, GoeCriticalData criticalData)
		{
			// Unlike HpRecovery, a unit in Resurrection mode can be healed from 0 HP.
			if (hpPower <= 0 && GetNowMode() != NorvaLix.CharaMode.Resurrection) {
				return;
			}
			
			// 変身受付中は回復を適応しない
			if (IsPrincessOrderUnit() || IsPrincessOrderUnitBall()) {
				return;
			}

			var criticalpower = criticalData.GetAttackUpPower();
			
			var recovery = (int)Mathf.Max(recoveryValue * criticalpower,0);

			// MaxHpとは差分がゼロになっている、実際の回復数
			var realrecovery = (int)Mathf.Min(GetMaxHp() - hpPower, recovery);

			// 実際の回復数を加算しているので、回復し過ぎないようになっている
			hpPower = Mathf.Min(hpPower + recovery,GetMaxHp());

			NorvaLixManager.Instance.NotifyRecovery(this, recovery, realrecovery, hitpos, criticalData);
			
			// The hook receives the requested value, not the critical-scaled amount that
			// HpRecovery passes.
			NotifyRecoveryHP(useid, recoveryValue);
		}
		
		protected virtual string getDamageSkillName(bool weak,bool damageBuffBreak,NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC)
		{
			// A weak hit uses the weak-damage skill and falls back to the normal one when that
			// name is empty.
			string nextSkillName = null;
			if (weak) {
				nextSkillName = getWeakDamageSkillName();
			}
			if (string.IsNullOrEmpty(nextSkillName)) {
				nextSkillName = getNormalDamageSkillName();
			}
			if (damageBuffBreak) {
				// ダメージオーバーライド
				for (int i=0;i<buffStatus.Count;i++) {
					// The first buff in priority order with a damage skill wins; when
					// blockBuffType is set, only a buff of that type counts.
					var buff = buffStatus[i];
					if (!string.IsNullOrEmpty(buff.buffDamageSkillName)) {
						if (blockBuffType != NorvaLix.BuffType.None) {
							if (buff.buffType == blockBuffType) {
								nextSkillName = buff.buffDamageSkillName;
								break; // 一番優先度の高いバフだったら終了
							}
						} else {
							nextSkillName = buff.buffDamageSkillName;
							break; // 一番優先度の高いバフだったら終了								
						}
					}
				}
				
				// ビヒモスシールド
				string behemothShieldSkill = GetBehemothShieldSkillName();
				// An active Behemoth shield overrides any buff reaction.
				if (!string.IsNullOrEmpty(behemothShieldSkill)) {
					nextSkillName = behemothShieldSkill;
				}
			}
			return nextSkillName;
		}
		
		private string GetBehemothShieldSkillName()
		{
			// The break skill plays on the last remaining charge and the shield skill on every
			// earlier one.
			if (BehemothShieldData != null) {
				var buff = GetBuff(NorvaLix.BuffType.BehemothShield);
				if (buff != null && buff.repeatCount > 0) {
					if (buff.repeatCount == 1) {
						return BehemothShieldData.BreakShieldSkillName;
					} else {
						return BehemothShieldData.ShieldSkillName;
					}
				}
			}
			return string.Empty;
		}
		
		protected virtual string getNormalDamageSkillName()
		{
			return normalDamageSkillName;
		}
		
		protected virtual string getWeakDamageSkillName()
		{
			return weakDamageSkillName;
		}

		public virtual string GetLeadEnterSkillName()
		{
			return string.Empty;
		}
		
		public virtual void GoLeadEnterSkill()
		{
		}
		
		public virtual void CancelLeadEnterSkill()
		{
			if (mySkillManager != null) {
				mySkillManager.EndSkill();
			}
		}
		
		/* ステータス関連 */
		public void		SetStatus(int setLevel,float setHp,float setAtk,float setDef, int partsHp1 = 0,int partsHp2 = 0,int partsHp3 = 0)
		{
			SetStatus(setLevel, setHp, setAtk, setDef, partsHp1, partsHp2, partsHp3, 0);
		}
		
		/// <summary>
		/// Sets base stats and resets HP to the new max, or to the overwritten value. Part HP is
		/// written to all three slots, so each must be assigned.
		/// </summary>
		public virtual void		SetStatus(int setLevel,float setHp,float setAtk,float setDef, int partsHp1,int partsHp2,int partsHp3, int reflectValue)
		{
			level			= setLevel;
			hpMaxPower		= setHp;
			hpPower			= setHp;
			if (isHPOverwritten) {
				hpPower			= overwriteHP;
			}
			atkPower		= setAtk;
			defPower		= setDef;
			partsStatus1.hpMaxPower	= partsHp1;
			partsStatus1.hpPower	= partsHp1;
			
			partsStatus2.hpMaxPower	= partsHp2;
			partsStatus2.hpPower	= partsHp2;
			
			partsStatus3.hpMaxPower	= partsHp3;
			partsStatus3.hpPower	= partsHp3;
		}
		
		public void OverwriteNowHP(float nowHP)
		{
			// Negative values are ignored; the stored value takes effect at the next SetStatus or
			// ResetData.
			if (nowHP < 0) {
				return;
			}
			isHPOverwritten		= true;
			overwriteHP			= nowHP;
		}

		public void SetBuff(int hpBuff,int atkBuff,int defBuff,int reduceReflectDamage)
		{
			hpBuffPower 	= hpBuff;
			atkBuffPower 	= atkBuff;
			defBuffPower 	= defBuff;
			// Current HP becomes hpMaxPower plus hpBuff without the hpPowerUp factor, and any
			// damage taken so far is discarded.
			hpPower			= hpMaxPower + hpBuff;
			// Example: 2500 gives 0.75, so reflected damage on a Player drops by a quarter.
			mReduceReflectDamageValue = (reduceReflectDamage >= 10000) ? 0.0f : 1.0f - (reduceReflectDamage / 10000.0f);
		}
		
		public float GetMaxHp()
		{
			// Example: 1000 base plus 200 buff at power-up 1.5 gives 1800.
			return ((hpMaxPower + hpBuffPower) * hpPowerUp);
		}

		public bool IsChangeState()
		{
			// With no change type or a threshold of 0 or less, the stored flag is returned
			// unchanged.
			if (changeType == NorvaLix.ChangeStateType.None) {
				return changedState;
			}

			if (changePoint <= 0) {
				return changedState;
			}

			// Example: at 29.9% HP the floored value 29 is below a changePoint of 30, so the state
			// turns on; at 0 HP it turns off.
			var hpPowerInt = Mathf.FloorToInt(GetHpPercent() * 100f);
			if (0 < hpPower && hpPowerInt < changePoint) {
				changedState = true;
			} else {
				changedState = false;
			}
			return changedState;
		}
		
		public virtual float GetAtkPower()
		{
			// Example: atk 100, AttackUp state 150, AttackUp buff 1.2, atkBuffPower 20, power-up 1
			// and 10% down give 100 x 1.5 x 1.2 = 180, plus 20 = 200, times 0.9 = 180.
			float res = atkPower;
			if (changedState && changeType == NorvaLix.ChangeStateType.AttackUp) {
				res *= (changeValue * 0.01f);
			}

			res *= GetBuffAttackPowerUpRate();

			var p = 1.0f;
			p -= (GetBuffAtkDownRate() * 0.01f);
			
			var oneMoreAttackPower = 1.0f;
			if (CheckFeature(NorvaLix.UnitFeature.OneMoreAttack)) {
				oneMoreAttackPower = NorvaLixManager.Instance.oneMoreAttackPowerRate;
			}
			res	= (res + atkBuffPower) * atkPowerUp * p * oneMoreAttackPower;
			return res;
		}

		private float GetBuffAttackPowerUpRate()
		{
			// Only buff values above 1 count, and several AttackUp or PermanentAttackUp buffs
			// multiply together.
			float res = 1f;
	
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				if (buff.buffType == NorvaLix.BuffType.AttackUp || buff.buffType == NorvaLix.BuffType.PermanentAttackUp) {
					if (buff.buffValue > 1.0f) {
						res *= buff.buffValue;
					}
				}
			}

			return res;
		}
		
		public float GetDefPower()
		{
			// A negative base defence returns 1e9, so AddDamage leaves only its minimum damage.
			// Example: def 50, DefUp 200, defBuffPower 5, buff defence 10, 20% down and
			// PermanentDefenceUp 1.25 give (100 + 5 + 10) x 0.8 x 1.25 = 115.
			float res = defPower;
			if (res < 0) {
				return 1000000000f;
			}
			if (changedState && changeType == NorvaLix.ChangeStateType.DefUp) {
				res = defPower * (changeValue * 0.01f);
			}
			
			var buffSkillPower = 0.0f;
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				buffSkillPower += buff.GetDefPower();
			}
			
			var p = 1.0f;
			p -= (GetBuffDefDownRate() * 0.01f);
			return ((res + defBuffPower + buffSkillPower) * defPowerUp * p) * GetBuffDefencePowerUpRate();
		}

		private float GetBuffDefencePowerUpRate()
		{
			float res = 1f;
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				if (buff.buffType == NorvaLix.BuffType.PermanentDefenceUp) {
					if (buff.buffValue > 1.0f) {
						res *= buff.buffValue;
					}
				}
			}
			return res;
		}
		
		public float GetatkBuffPower()
		{
			return atkBuffPower;
		}

		public float GetatkPowerUp()
		{
			return atkPowerUp;
		}

		public bool IsMutekiBuff()
		{
			// True when any buff reports invincibility; AddDamage reads this alongside the sweets
			// shield.
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				if (buff.GetMuteki()) {
					return true;
				}
			}
			return false;
		}

		public int CheckColorBuff()
		{
			// Returns the highest-priority buff type whose color table entry is above 0, or 0 when
			// none is. Ties keep the earlier entry, and a priority of 0 is never picked.
			int typeno = 0;
			int maxpriority = 0;
			for (int i=0;i<buffStatus.Count;i++) {
				GoeBuff2 buff	= buffStatus[i];
				int ibtype = (int)buff.buffType;
				
				float bufftype	= GoeBuff2.isBuffColor[ibtype];
				if (bufftype > 0.0f) {
					if (buff.priority > maxpriority) {
						maxpriority		= buff.priority;
						typeno = ibtype;
					}
				}
			}
			return typeno;
		}
		
		public virtual NorvaLix.BuffType IsBuff(int buffBitFlag)
		{
			// The flag is indexed by buff type, so type 3 is bit 8. The first matching buff in
			// priority order is returned.
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				int buffTypeFlag = (1 << (int)buff.buffType);
				if ((buffBitFlag & buffTypeFlag) != 0) {
					return buff.buffType;
				}
			}
			return NorvaLix.BuffType.None;
		}

		public GoeBuff2 GetBuff(NorvaLix.BuffType btype)
		{
			// Linear search; with several buffs of one type the highest-priority one is returned.
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				if (buff.buffType == btype) {
					return buff;
				}
			}
			return null;
		}
		
		public bool GetBuffLevel(NorvaLix.BuffType btype, out int level)
		{
			level = 0;
			var buff = GetBuff(btype);
			if (buff != null) {
				level = buff.buffLevel;
				return true;
			}
			return false;
		}
		
		public bool GetBuffValue(NorvaLix.BuffType btype, out float value)
		{
			value = 0f;
			var buff = GetBuff(btype);
			if (buff != null) {
				value = buff.buffValue;
				return true;
			}
			return false;
		}
		
		public bool GetBuffCount(NorvaLix.BuffType btype, out int count)
		{
			count = 0;
			var buff = GetBuff(btype);
			if (buff != null) {
				count = buff.repeatCount;
				return true;
			}
			return false;
		}

		public int GetBuffAtkDownRate()
		{
			var buff = GetBuff(NorvaLix.BuffType.AttackDown);
			if (buff == null) {
				return 0;
			}
			
			// The down rate is truncated to a whole percentage before the attack formula uses it.
			var downrate = (int)buff.GetAtkDownRate();
			return downrate;
		}
		
		public int GetBuffDefDownRate()
		{
			var buff = GetBuff(NorvaLix.BuffType.DefenceDown);
			if (buff == null) {
				return 0;
			}
			
			var downrate = (int)buff.GetDefDownRate();
			return downrate;
		}
		
		public bool IsBuff2ndAttack()
		{
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				if (!string.IsNullOrEmpty(buff.buffAttackSkillName)) {
					return true;
				}
			}
			return false;
		}
		
		public string GetBuff2ndAttackSkillName()
		{
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				if (!string.IsNullOrEmpty(buff.buffAttackSkillName)) {
					return buff.buffAttackSkillName;
				}
			}
			return null;
		}
		
		public NorvaLix.NotifyBlockType CheckBlockBuff(NorvaLix.BuffType btype)
		{
			// Only bad buffs can be blocked: a random resist roll gives Dodge first, then the
			// InvalidBadStatus feature or buff gives UnitFeature.
			if( !GoeBuff2.IsBadBuff(btype) ) return NorvaLix.NotifyBlockType.None;
			
			if (CheckBadStatusBlock(btype)) return NorvaLix.NotifyBlockType.Dodge;
			
			if (CheckFeature(NorvaLix.UnitFeature.InvalidBadStatus)) return NorvaLix.NotifyBlockType.UnitFeature;
			
			return NorvaLix.NotifyBlockType.None;
		}

		private bool CheckBadStatusBlock(NorvaLix.BuffType buffType)
		{
			// The block power is on the 0–10000 scale used by the other rolls.
			if (GoeBuff2.IsBadBuff(buffType) && Random.Range(0, 10000) < GetBadStatusBlockPower()) {
				return true;
			}
			return false;
		}
		
		public bool CheckDeathDamageBlock()
		{
			if (Random.Range(0, 10000) < GetDeathDamageBlockPower())
			{
				return true;
			}
			return false;
		}
		
		public void SetPowerUp(float hpPow,float atkPow,float defPow)
		{
			// Current HP moves by the change in max HP. Example: max 1000 at 600 HP going to x1.5
			// makes max 1500 and HP 1100, then clamps to 0..max.
			var lastMax = GetMaxHp();
			
			hpPowerUp	= hpPow;
			atkPowerUp	= atkPow;
			defPowerUp	= defPow;

			hpPower		+= GetMaxHp() - lastMax;
			hpPower		= Mathf.Clamp(hpPower, 0, GetMaxHp());
		}
		
		public float GetHpPercent()
		{
			// Capped at 1, and 0 when max HP is not positive, so callers never divide by zero.
			float hpMax = GetMaxHp();
			if (hpMax > 0.0f) {
				return Mathf.Min((hpPower / hpMax), 1.0f);
			}
			return 0f;
		}
		
		public void SetSkillBuff(NorvaLix.BuffType buffType,int buffCount,float buffPower,int buffLevel,string buffIdleSkillName, string buffInvalidSkillName, string buffBreakSkillName, string buffDamageSkillName, string buffAttackSkillName, string buffTurnEndSkillName, int sourceID = 0)
		{
			// 状態異常耐性
			NorvaLix.NotifyBlockType ntype = CheckBlockBuff(buffType);
			// A blocked bad buff is announced at the target point and plays the InvalidBadStatus
			// buff's invalid skill when present.
			if (ntype != NorvaLix.NotifyBlockType.None) {
				NotifyBlock(ntype, GetTargetPoint());
				
				var invalidBadStatusBuff = GetBuff( NorvaLix.BuffType.InvalidBadStatus );
				if( invalidBadStatusBuff != null ) GoDirectSkill(invalidBadStatusBuff.buffInvalidSkillName, false, false);
				
				return;
			}
			
			// 耐性定数によって無効にする
			switch (buffType) {
			// A stunResistNo of 7 rejects DefenceDown, NotRecoveryHp and AttackDown, and the
			// Undead feature also rejects DefenceDown.
			case NorvaLix.BuffType.DefenceDown:
				if (stunResistNo == 7) {
					return;
				}
				
				if (CheckFeature(NorvaLix.UnitFeature.Undead)) {
					return;
				}
				break;
			case NorvaLix.BuffType.NotRecoveryHp:
			case NorvaLix.BuffType.AttackDown:
				if (stunResistNo == 7) {
					return;
				}
				break;
			}
			
			// AttributeBreak only matters in attribute battles, so it is dropped elsewhere.
			if( buffType == NorvaLix.BuffType.AttributeBreak && !NorvaLixManager.Instance.IsAttributeBattle() ) return;
			
			// An existing buff that accepts the repeat refreshes itself, and no new entry is made.
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				var refresh = buff.CheckRepeat(buffType,buffCount, buffPower,buffLevel,mySkillManager, sourceID);
				if (refresh) {
					NotifyChangeBuff();
					return;
				}
			}
			
			var newBuff = new GoeBuff2();
			newBuff.CreateBuff(buffType,buffCount,buffPower,buffLevel,buffIdleSkillName,buffInvalidSkillName,buffBreakSkillName,buffDamageSkillName,buffAttackSkillName,buffTurnEndSkillName,mySkillManager, sourceID);
			
			// A new buff goes before the first entry of lower priority, so equal priorities keep
			// older buffs first and the list stays in descending order.
			if (buffStatus.Count == 0) {
				buffStatus.Add(newBuff);
			}else{
				bool isinsert = false;
				for (int i=0;i<buffStatus.Count;i++) {
					var buff = buffStatus[i];
					if (newBuff.priority > buff.priority) {
						buffStatus.Insert(i,newBuff);
						isinsert = true;
						break;
					}
				}
				if (!isinsert) {
					buffStatus.Add(newBuff);
				}
			}
			NotifyChangeBuff(true);
		}
		
		public void ResetAllSkillBuff(bool forced = false)
		{
			// Removal happens in a second pass so the index loop is not disturbed. forced ignores
			// wave persistence, while buffs kept for dead units survive whenever the unit is not
			// running.
			List<GoeBuff2>	removelist = new List<GoeBuff2>();
			for (int i=0;i<buffStatus.Count;i++) {
				if (!forced) {
					if (buffStatus[i].IsContinueWave()) {
						// 次Waveに継続する場合
						continue;
					}
				}
				if (buffStatus[i].isNotResetAtDead && !IsRunning()) {
					// 死亡状態であればスキルバフを解除しない場合
					continue;
				}
				buffStatus[i].ClearIdleSkill();
				removelist.Add(buffStatus[i]);
			}
			for (int i=0;i<removelist.Count;i++) {
				buffStatus.Remove(removelist[i]);
			}
			NotifyChangeBuff();
		}

		public void ResetSkillBuffAtContinue()
		{
			List<GoeBuff2>	removelist = new List<GoeBuff2>();
			// Null entries are skipped, and buffs marked to survive a continue stay in the list.
			for (int i=0;i<buffStatus.Count;i++) {
				if (buffStatus[i] == null) {
					continue;
				}
				if (buffStatus[i].isNotResetAtContinue) {
					continue;
				}
				buffStatus[i].ClearIdleSkill();
				removelist.Add(buffStatus[i]);
			}
			for (int i=0;i<removelist.Count;i++) {
				buffStatus.Remove(removelist[i]);
			}
			NotifyChangeBuff();
		}

		public void AbsoluteResetAllSkillBuff()
		{
			// Clears every buff's idle skill before emptying the list, whatever its flags.
			for (int i=0;i<buffStatus.Count;i++) {
				buffStatus[i].ClearIdleSkill();
			}
			buffStatus.Clear();
			NotifyChangeBuff();
		}

		public void GroupTurnEndAllSkillBuff()
		{
			// Only counts turns down; DecrementAllSkillBuff later removes the buffs that have
			// ended.
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				buff.DecrementTurn();
			}
		}
		
		public virtual void DecrementAllSkillBuff()
		{
			// The index advances only when nothing was removed, because Remove shifts later
			// entries down.
			int i=0;
			while (i<buffStatus.Count) {
				var buff		= buffStatus[i];
				if (buff.CheckEndTurn()) {
					buffStatus.Remove(buff);
					buff			= null;
				}else{
					i++;
				}
			}
			NotifyChangeBuff();
		}
		
		public void DecrementBuffWhenAttack()
		{
			// Same loop shape as DecrementAllSkillBuff, removing buffs that are spent by
			// attacking.
			int i=0;
			while (i<buffStatus.Count) {
				var buff		= buffStatus[i];
				if (buff.CheckLossWhenAttack()) {
					buffStatus.Remove(buff);
					buff			= null;
				}else{
					i++;
				}
			}
			NotifyChangeBuff();
		}
		
		public void DecrementBuffWhenShot()
		{
			// Same loop shape, removing buffs that are spent by a shot.
			int i=0;
			while (i<buffStatus.Count) {
				var buff		= buffStatus[i];
				if (buff.CheckLossWhenShot()) {
					buffStatus.Remove(buff);
					buff			= null;
				}else{
					i++;
				}
			}
			NotifyChangeBuff();
		}
		
		public void DamageAllSkillBuff(NorvaLix.BuffType blockBuffType)
		{
			// With a block type set, only buffs of that type take the hit. A break or an end makes
			// the change notice visible.
			bool isBreak = false;
			int i=0;
			while (i<buffStatus.Count) {
				var buff = buffStatus[i];
				if (blockBuffType != NorvaLix.BuffType.None && buff.buffType != blockBuffType) {
					i++;
					continue;
				}
				var tres	= buff.CheckAttackBreak(mySkillManager);
				if (tres == GoeBuff2.BuffChangeState.End) {
					buffStatus.Remove(buff);
					buff			= null;
					isBreak			= true;
				}else{
					if (tres == GoeBuff2.BuffChangeState.Break) {
						isBreak		= true;
					}
					i++;
				}
			}
			NotifyChangeBuff(isBreak);
		}

		public void DamageSkillBuff(NorvaLix.BuffType btype)
		{
			// Only the first buff of the type is hit, and the loop stops after it.
			var isBreak = false;
			for (int i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				if (buff.buffType != btype) {
					continue;
				}
				var tres = buff.CheckAttackBreak(mySkillManager);
				if (tres == GoeBuff2.BuffChangeState.End) {
					buffStatus.Remove(buff);
					buff	= null;
					isBreak	= true;
				} else if (tres == GoeBuff2.BuffChangeState.Break) {
					isBreak	= true;
				}
				break;
			}
			NotifyChangeBuff(isBreak);
		}
		
		public bool DeleteSkillBuff(GoeBuff2 buff, bool isShow = true)
		{
			// Succeeds only for a buff that is in the list; the change notice fires only on
			// removal.
			if (buff != null && buffStatus.Contains(buff)) {
				buff.ClearIdleSkill();
				buffStatus.Remove(buff);
				NotifyChangeBuff(isShow);
				return true;
			}
			return false;
		}

		public bool DeleteSkillBuff(NorvaLix.BuffType buffType, bool isShow = true)
		{
			// Removes only the first buff of that type, and the change notice fires even when
			// nothing was removed.
			var isDelete = false;

			var removeTarget = buffStatus.Find((buff) => buff.buffType == buffType);
			if (removeTarget != null) {
				removeTarget.ClearIdleSkill();
				buffStatus.Remove(removeTarget);
				isDelete = true;
			}
			NotifyChangeBuff(isShow);
			return isDelete;
		}
		
		public virtual bool DeleteSkillBuff(NorvaLix.BuffType[] buffTypes, bool isShow = true)
		{
			// One buff per listed type is removed; a null array is logged and sends no notice.
			var isDelete = false;
			if (buffTypes != null) {
				for (var i=0;i<buffTypes.Length;i++) {
					var removeTarget = buffStatus.Find((buff) => buff.buffType == buffTypes[i]);
					if (removeTarget != null) {
						removeTarget.ClearIdleSkill();
						buffStatus.Remove(removeTarget);
						isDelete = true;
					}
				}
				NotifyChangeBuff(isShow);
			} else {
				GoeLogManager.Instance.LogError("NorvaLixController2->DeleteSkillBuff buffTypes->" + buffTypes);
			}
			return isDelete;
		}
		
		public void RestartSkillBuff(bool instant)
		{
			// The delayed path waits until both the battle and this unit are in battle before
			// restarting idle skills.
			if (instant) {
				RestartSkillBuffIdle();
				NotifyChangeBuff();
			} else {
				StartCoroutine("WaitAndRestartSkillBuff");
			}
		}

		private System.Collections.IEnumerator WaitAndRestartSkillBuff()
		{
			while (NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.Battle) {
				yield return new WaitForEndOfFrame();
			}
			while (!IsBattle()) {
				yield return new WaitForEndOfFrame();
			}
			RestartSkillBuffIdle();
			NotifyChangeBuff();
		}
		
		public void RestartSkillBuffIdle()
		{
			for (var i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				buff.GoIdleSkill(mySkillManager);
			}
		}

		public void StopSkillBuffIdle()
		{
			for (var i=0;i<buffStatus.Count;i++) {
				var buff = buffStatus[i];
				buff.StopIdleSkill();
			}
		}
		
		public void CopySkillBuff(NorvaLixController2 bc, bool startBuffSkill = true)
		{
			// Replaces the buffs with copies of bc's. The forced reset also drops wave-persistent
			// buffs, but buffs kept for dead units survive while this unit is not running.
			ResetAllSkillBuff(true);
			for(var i=0;i<bc.buffStatus.Count;i++) {
				var buff = bc.buffStatus[i];
				var newBuff = new GoeBuff2();
				newBuff.CopyBuff(buff, startBuffSkill, mySkillManager);
				buffStatus.Add(newBuff);
			}
			NotifyChangeBuff();
		}
		
		/* 攻撃属性関連 */
		public void SetAttribute(NorvaLix.AttributeType attr)
		{
			attributeType = attr;
		}

		public virtual NorvaLix.AttributeType GetAtkAttribute()
		{
			// Outside attribute battles the attack attribute is None, so skills carry no matchup.
			if(NorvaLixManager.Instance && NorvaLixManager.Instance.IsAttributeBattle()) 
			{
				return attributeType;
			}
			return NorvaLix.AttributeType.None;
		}

		public virtual NorvaLix.AttributeType GetDefAttribute()
		{
			if(NorvaLixManager.Instance && NorvaLixManager.Instance.IsAttributeBattle())
			{
				return attributeType;
			}
			return NorvaLix.AttributeType.None;
		}

		public NorvaLix.AttributeType GetGoodAttribute()
		{
			// Cycle used by the matchup code: Goo returns Choki, Choki returns Par and Par returns
			// Goo. Each is the attribute this unit attacks at the good point.
			if (NorvaLixManager.Instance) {
				switch (attributeType) {
				case NorvaLix.AttributeType.Goo:
					return NorvaLix.AttributeType.Choki;
				case NorvaLix.AttributeType.Choki:
					return NorvaLix.AttributeType.Par;
				case NorvaLix.AttributeType.Par:
					return NorvaLix.AttributeType.Goo;
				}
			}
			return NorvaLix.AttributeType.None;
		}

		public NorvaLix.AttributeType GetBadAttribute()
		{
			// Reverse cycle: the returned attribute gets the good point when it attacks this unit.
			// AttributeBreak and the positive deck effect both use it.
			if (NorvaLixManager.Instance) {
				switch (attributeType) {
				case NorvaLix.AttributeType.Goo:
					return NorvaLix.AttributeType.Par;
				case NorvaLix.AttributeType.Choki:
					return NorvaLix.AttributeType.Goo;
				case NorvaLix.AttributeType.Par:
					return NorvaLix.AttributeType.Choki;
				}
			}
			return NorvaLix.AttributeType.None;
		}
		
		/* CharaData参照関連 */
		public virtual int GetAtkCriticalPower()
		{
			// Parts and bullets inherit this value from their root controller; a unit without a
			// parent gets 0 unless a subclass overrides.
			if (parentBattleController) {
				return parentBattleController.GetAtkCriticalPower();
			}
			return 0;
		}

		public virtual int GetOverCriticalPower()
		{
			if (parentBattleController) {
				return parentBattleController.GetOverCriticalPower();
			}
			return 0;
		}

		public virtual int GetDefBlockPower()
		{
			if (parentBattleController) {
				return parentBattleController.GetDefBlockPower();
			}
			return 0;
		}
		
		protected virtual int GetBadStatusBlockPower()
		{
			if (parentBattleController) {
				return parentBattleController.GetBadStatusBlockPower();
			}
			return 0;
		}
		
		protected virtual int GetDeathDamageBlockPower()
		{
			if (parentBattleController) {
				return parentBattleController.GetDeathDamageBlockPower();
			}
			return 0;
		}
		
		public float GetAtkHitPower()
		{
			// Example: a Darkness buff of 0.7 on a base of 1 gives 0.7, which GetAtkHitRitu turns
			// into 7000.
			var hitppw = hitRituPower;
			var buff = GetBuff(NorvaLix.BuffType.Darkness);
			if( buff != null ) hitppw *= buff.buffValue;
			return hitppw;
		}

		public virtual int GetAtkHitRitu()
		{
			return (int)(10000 * GetAtkHitPower());
		}
		
		/* ステート処理 */
		protected bool IsLanded()
		{
			// Probes half the world height, which RayToLand scales again by the avatar scale,
			// against layer mask 1.
			return IsLanded(myTransform.lossyScale.y/2.0f);
		}
		
		protected virtual bool IsLanded(float height)
		{
			int mask = 1;
			bool res = RayToLand(height,mask);
			return(res);
		}
		
		protected bool RayToLand(float height,int mask)
		{
			RaycastHit rh;
			return(RayToLand(height,mask,out rh));
		}
		
		protected bool RayToLand(float height,int mask,out RaycastHit rh)
		{
			// The ray starts with x forced to 0, matching the y–z plane used by the facing code,
			// and its length grows with the avatar scale.
			Vector3 rayPos = myTransform.position;
			rayPos.x = 0;
			Ray aRay = new Ray(rayPos, Vector3.down );
			height *= myAvatar.GetScale();
			return( Physics.Raycast(aRay, out rh, height,mask) );
		}
		
		protected bool RayToForward(float length,int mask)
		{
			// Sphere radius and length both scale with the avatar, and trigger colliders are
			// ignored.
			Ray aRay = new Ray(myTransform.position, this.transform.forward );
			length *= myAvatar.GetScale();
			return( Physics.SphereCast(aRay, myAvatar.GetScale(), length,mask,QueryTriggerInteraction.Ignore) );
		}
		
		protected bool RayToForward(float length,int mask, out RaycastHit rHit)
		{
			Ray aRay = new Ray(myTransform.position, this.transform.forward );
			length *= myAvatar.GetScale();
			return( Physics.SphereCast(aRay, myAvatar.GetScale(), out rHit,length,mask,QueryTriggerInteraction.Ignore) );
		}
		
		public bool CheckDying()
		{
			// Dying means at or below 20% of max HP.
			if (GetHpPercent() <= 0.2f) {
				return(true);
			}
			return(false);
		}
		
		public bool IsActive()
		{
			return( myGameObject.activeSelf );
		}

		public bool IsDead()
		{
			// Resurrection counts as dead until StartResurrection returns the unit to Standby.
			switch (nowMode) {
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.DeadOut:
			case NorvaLix.CharaMode.Resurrection:
				return true;
			}
			return false;
		}
		
		public bool IsRunning()
		{
			// An inactive object is never running, whatever its mode.
			if (!myGameObject.activeSelf) {
				return false;
			}

			switch (nowMode) {
			case NorvaLix.CharaMode.LoseAWave:
			case NorvaLix.CharaMode.Runaway:
			case NorvaLix.CharaMode.Resurrection:
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.DeadOut:
				return false;
			}

			return true;
		}

		public bool IsResurrection()
		{
			if (!myGameObject.activeSelf) {
				return false;
			}

			switch (nowMode) {
			case NorvaLix.CharaMode.Resurrection:
				return true;
			default:
				return false;
			}
		}
		
		public bool Check2ndSkillExec()
		{
			if (IsRunning()) {
				switch (nowMode) {
				case NorvaLix.CharaMode.Standby:
					return true;
				}
			}
			return false;
		}

		public bool Is2ndSkillRunning()
		{
			if (IsRunning()) {
				switch (nowMode) {
				case NorvaLix.CharaMode.SecondSkill:
				case NorvaLix.CharaMode.FrontBackStep:
					return true;
				}
			}
			return false;
		}
		
		public bool IsCompleteBattleAction()
		{
			// An inactive object counts as finished. Standby is finished only when the skill
			// manager has no running skill.
			if (!myGameObject.activeSelf) {
				return true;
			}

			switch (nowMode) {
			case NorvaLix.CharaMode.Shot:
			case NorvaLix.CharaMode.HitSkill:
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.SecondSkill:
			case NorvaLix.CharaMode.FrontBackStep:
			case NorvaLix.CharaMode.PreViewShot:
			case NorvaLix.CharaMode.PreViewSet:
				return false;
			case NorvaLix.CharaMode.Standby:
				if (mySkillManager && mySkillManager.GetRunningSkill() != null) {
					return false;
				}
				break;
			}

			return true;
		}

		public bool IsBattle()
		{
			// Only active units in an action mode are in battle; entry, launch-setup, result and
			// dead modes are excluded.
			if (!myGameObject.activeSelf) {
				return false;
			}
			
			switch (nowMode) {
			case NorvaLix.CharaMode.None:
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.DeadOut:
			case NorvaLix.CharaMode.LoseAWave:
			case NorvaLix.CharaMode.Runaway:
			case NorvaLix.CharaMode.Resurrection:
				return false;
			case NorvaLix.CharaMode.Enter:
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.ShotWait:
			case NorvaLix.CharaMode.Win:
			case NorvaLix.CharaMode.Lose:
			case NorvaLix.CharaMode.RouletteWait:
				return false;
			}
			return true;
		}

		public virtual bool IsSkillInterval()
		{
			if (mySkillManager && mySkillManager.IsSkillInterval()) {
				return true;
			}
			return false;
		}

		public virtual bool IsSkillHit()
		{
			if (myUnitType == NorvaLix.UnitType.Bullet) {
				return false;
			}
			return true;
		}
		
		public virtual bool IsSkillSearchTarget()
		{
			return true;
		}
		
		public virtual bool Is2ndAttackMode()
		{
			return false;
		}

		public virtual bool IsWaitForSkillFinish()
		{
			return (false);
		}

		public bool Is2ndAttackEnd()
		{
			// A unit that stopped running ends its second attack at once; otherwise it waits for
			// the skill interval and the second-attack mode to clear.
			if (!IsRunning()) {
				return true;
			}
			
			if (IsSkillInterval()) {
				return false;
			}
			
			if (Is2ndAttackMode()) {
				return false;
			}
			
			return true;
		}

		public virtual bool CheckOneMoreAttack()
		{
			return (GetBuff(NorvaLix.BuffType.OneMoreAttack) != null);
		}
		
		/* 視点処理系 */
		public Vector3 GetTargetPoint()
		{
			// Falls back to the transform position when there is no avatar.
			if (myAvatar) {
				return(myAvatar.GetTargetPoint());
			}
			return myTransform.position;
		}
		
		public void GetTargetPointAndRadius(out Vector3 tarpos,out float tarr)
		{
			// Defaults are the transform position and radius 1 when there is no avatar.
			tarpos = myTransform.position;
			tarr = 1;
			if (myAvatar) {
				myAvatar.GetTargetPointAndRadius(out tarpos, out tarr);
			}
		}

		public float GetTargetRadius()
		{
			var targetRadius = 1f;
			if (myAvatar) {
				targetRadius = myAvatar.GetTargetRadius();
			}
			return targetRadius;
		}
		
		public void GetTargetPointAndCameraRadius(out Vector3 tarpos,out float camerar)
		{
			tarpos = myTransform.position;
			camerar = 1;
			if (myAvatar) {
				myAvatar.GetTargetPointAndCameraRadius(out tarpos, out camerar);
			}
		}
		
		public Transform GetTargetTransform()
		{
			if (myAvatar) {
				return(myAvatar.GetTargetTransform());
			}
			return(myTransform);
		}
		
		public virtual Vector3 GetHpPoint()
		{
			if (myAvatar) {
				return(myAvatar.GetHpPoint());
			}
			return(myTransform.position);
		}

		public virtual bool IsShowHpGauge()
		{
			return true;
		}

		public void CloseHpPoint()
		{
			if (NorvaLixManager.Instance && NorvaLixManager.Instance.battleHpManagerGUI) {
				NorvaLixManager.Instance.battleHpManagerGUI.CloseId(GetID());
			}
		}
		
		/* 方向関連 */
		public void	SetUnitType(NorvaLix.UnitType utype)
		{
			myUnitType = utype;
		}
		
		public virtual void SetDirMode(NorvaLix.DirMode value, bool instant = false)
		{
			// oldPosition resets so movement-based modes start from zero motion; instant applies
			// the new facing in the same call.
			dirMode = value;
			oldPosition = myTransform.position;
			if (instant) {
				UpdateDirection(true);
			}
		}
		
		public NorvaLix.DirMode GetDirMode()
		{
			return dirMode;
		}
		
		public void	SetDirTarget(Vector3 pos)
		{
			dirTarget = pos;
		}
		
		public Vector3 GetDirTarget()
		{
			return dirTarget;
		}
		
		public virtual void SetDir(Vector3 dir)
		{
			// Putting oldPosition one unit behind makes the next movement-based update read dir as
			// the last movement.
			direction = dir.normalized;
			oldPosition = myTransform.position - direction;
		}
		
		protected virtual bool IsAlwaysLockHorizon()
		{
			return false;
		}
		
		protected virtual float GetDirectionHokanSpeed()
		{
			// Used as the Slerp rate in UpdateDirection; a negative value makes the turn instant.
			return maxVelocity;
		}
		
		protected virtual void SetRigidbodyMaxVelocity()
		{
		}
		
		/* 無敵状態 */
		public void SetMuteki(bool sw)
		{
			mutekiFlag =	sw;
		}
		
		public bool IsMuteki()
		{
			return mutekiFlag;
		}
		
		/* 状態処理 */
		public virtual void SetDeadMode()
		{
			// Parts die first, passing their own flag for whether to enter dead mode. The avatar's
			// colliders then move to layer 25.
			partsStatus1.Dead(partsStatus1.callDeadModeIfParentDead);
			partsStatus2.Dead(partsStatus2.callDeadModeIfParentDead);
			partsStatus3.Dead(partsStatus3.callDeadModeIfParentDead);
			SetNowMode(NorvaLix.CharaMode.Dead);
			if (myAvatar) {
				myAvatar.SetColliderLayer(25);
			}
		}

		public void DestroyPartsObject()
		{
			destroyPartsSub(partsStatus1);
			destroyPartsSub(partsStatus2);
			destroyPartsSub(partsStatus3);
		}

		private void destroyPartsSub(GoePartsStatusData2 parts)
		{
			// Each attached part's object is destroyed and its slot link cleared, so the slot no
			// longer points at it.
			if (parts.partsObjects != null) {
				for (var i=0;i<parts.partsObjects.Length;i++) {
					var parObj = parts.partsObjects[i];
					var loadBc = parObj.GetBattleController();
					if (loadBc) {
						Destroy(loadBc.GetGameObject());
						parObj.SetBattleController(null);
					}
				}
			}
		}
		
		public void RecoveryPartsDead()
		{
			// The int cast means any part with max HP above 0 and current HP below 1 counts as
			// broken. Its destruct skill replays through goSkillRecovery and its weak point is
			// turned off.
			if (partsStatus1.hpMaxPower > 0 && (int)partsStatus1.hpPower == 0) {
				if (!string.IsNullOrEmpty(partsStatus1.destructDamageSkillName)) {
					goSkillRecovery(partsStatus1.destructDamageSkillName);
				}
				partsStatus1.Dead(true);
				if (myAvatar) {
					myAvatar.InactiveWeakPoint(NorvaLix.PartsType.Parts1);
				}
			}
			
			if (partsStatus2.hpMaxPower > 0 && (int)partsStatus2.hpPower == 0) {
				if(!string.IsNullOrEmpty(partsStatus2.destructDamageSkillName)) {					
					goSkillRecovery(partsStatus2.destructDamageSkillName);
				}
				partsStatus2.Dead(true);
				if (myAvatar) {
					myAvatar.InactiveWeakPoint(NorvaLix.PartsType.Parts2);
				}
			}
			
			if (partsStatus3.hpMaxPower > 0 && (int)partsStatus3.hpPower == 0) {
				if(!string.IsNullOrEmpty(partsStatus3.destructDamageSkillName)) {					
					goSkillRecovery(partsStatus3.destructDamageSkillName);
				}
				partsStatus3.Dead(true);
				if (myAvatar) {
					myAvatar.InactiveWeakPoint(NorvaLix.PartsType.Parts3);
				}
			}
		}

		/* シーケンス処理 */
		public virtual void SetDisplay(bool sw, bool linkcollider = false)
		{
			// isInvisible forces the hidden state. Shown uses the GameObject's own layer and
			// hidden uses layer 19, applied to the avatar, the cached renderers and all three
			// parts.
			int layer = 0;
			if (isInvisible) {
				sw = false;
			}
			if (sw) {
				layer = myGameObject.layer;
			} else {
				layer = 19;
			}
			
			if (myAvatar) {
				myAvatar.SetRendererLayer(layer);	
				if (linkcollider) {
					myAvatar.SetColliderLayer(layer);
				}
			}
			if (myRenderers != null) {
				for (int i=0;i<myRenderers.Length;i++) {
					var r = myRenderers[i];
					if (r != null) {
						r.gameObject.layer = layer;
					}
				}
			}
			
			partsStatus1.SetDisplay(sw, true);
			partsStatus2.SetDisplay(sw, true);
			partsStatus3.SetDisplay(sw, true);
		}

		public void SetPartsActive(bool sw)
		{
			partsStatus1.SetActive(sw);
			partsStatus2.SetActive(sw);
			partsStatus3.SetActive(sw);
		}

		public virtual void SetColliderHit(bool sw)
		{
			// The same layer choice as SetDisplay, applied only to the avatar's colliders.
			int layer = 0;
			if (sw) {
				layer = myGameObject.layer;
			} else {
				layer = 19;
			}
			if (myAvatar) {
				myAvatar.SetColliderLayer(layer);
			}
		}

		public void SetColliderEnable(bool sw)
		{
			if (myAvatar) {
				myAvatar.SetColliderEnable(sw);
			}
		}
		
		public Camera SearchCamera(string cname)
		{
			// Matches cameras by exact GameObject name; null when none matches.
			if (myCameras != null) {
				for (int i=0;i<myCameras.Length;i++) {
					var c = myCameras[i];
					if (c.gameObject.name.CompareTo(cname) == 0) {
						return c;
					}
				}
			}
			return(null);
		}
		
		/* 基本パラメータ関連 */
		public void SetCharacterName(string cname)
		{
			charaName = cname;
		}
		
		public string GetCharacterName()
		{
			// An empty name is shown as "ERROR".
			if (string.IsNullOrEmpty(charaName)) {
				return("ERROR");
			}
			return(charaName);
		}

		public void SetRare(byte param)
		{
			rare = param;
		}
		
		public byte GetRare()
		{
			return(rare);
		}
		
		public void	SetJob(int jobid,bool npcflag)
		{
			charaJob = jobid;
			charaNpcFlag = npcflag;
		}
		
		public int GetJob()
		{
			return(charaJob);
		}
		
		public bool IsNpc()
		{
			return(charaNpcFlag);
		}
		
		public bool IsPlayer()
		{
			if (myAvatar != null) {
				return(myAvatar.IsPlayer());
			}
			return(false);
		}

		public bool IsFriend()
		{
			if (myAvatar != null) {
				return (myAvatar.IsFriend());
			}
			return(false);
		}

		public byte GetPlayerType()
		{
			// 1 for the player's own unit, 2 for a friend, 0 otherwise; the player check runs
			// first.
			if (IsPlayer()) {
				return(1);
			}else if (IsFriend()) {
				return(2);
			}
			return(0);
		}

		public virtual bool IsEnabledSweetsShield()
		{
			return false;
		}
		
		protected virtual bool IsSuccessSweetsShield(float damageValue)
		{
			return false;
		}
	
		// 変身受付ユニット用
		public bool IsPrincessOrderUnit()
		{
			// Identified by the avatar object's name matching either of the player or friend names
			// from GoePrincessBattleController2; HP recovery checks this.
			var avatar = GetAvatar();
			if (avatar != null && avatar.name != null) {
				if (avatar.name.Equals(GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName)
				    || avatar.name.Equals(GoePrincessBattleController2.FriendPrincessOrderUnitAvatarName)) {
					return true;				
				}
			}
			return false;
		}

		public bool IsPrincessOrderUnitBall()
		{
			var avatar = GetAvatar();
			if (avatar != null && avatar.name != null) {
				if (avatar.name.Equals(GoePrincessBattleController2.PlayerPrincessOrderUnitBallAvatarName)
				    || avatar.name.Equals(GoePrincessBattleController2.FriendPrincessOrderUnitBallAvatarName)) {
					return true;				
				}
			}
			return false;
		}

		// パーツのビジビリティを更新
		public void ChangePartsVisible(bool sw, int partsNo, int partsIndex)
		{
			// partsNo must be 1, 2 or 3; other values do nothing.
			GoePartsStatusData2 psdata = null;

			if (partsNo==1) {
				psdata = partsStatus1;
			}else if (partsNo==2) {
				psdata = partsStatus2;
			}else if (partsNo==3) {
				psdata = partsStatus3;
			}
			
			if (psdata != null) {
				psdata.ChangePartsVisible(sw, partsIndex);
			}
		}
		/* バトル用ステータス */
		public int GetBattleTurn()
		{
			return(battleTurn);
		}

		public void AddBattleTurn()
		{
			battleTurn++;
		}

		public void SetBattleTurn(int turn)
		{
			battleTurn = turn;
		}
		
		public bool CheckEnemyTarget()
		{
			return isTargetPos;
		}
		
		public void SetEnemyTargetID(int id)
		{
			targetId = id;
		}

		public void SetEnemyTargetData(int id)
		{
			// ID 0 or an unknown controller clears the target.
			if (id == 0) {
				targetId = 0;
				isTargetPos = false;
				return;
			}
			var tarbc = GoeSkillPoolManager.Instance.GetBattleController(id);
			if (tarbc == null) {
				targetId = 0;
				isTargetPos = false;
				return;
			}
			
			targetId = id;
			tarbc.GetTargetPointAndRadius(out targetPos, out targetR);

			// Distance ignores x: a target 3 units away in z and 4 in y gives 5.
			var difpos = targetPos - GetTargetPoint();
			difpos.x = 0;

			targetDist = difpos.magnitude;
			isTargetPos = true;
		}
		
		public virtual int GetEnemyTargetID()
		{
			return targetId;
		}
		
		public virtual Vector3 GetEnemyTargetPoint()
		{
			return targetPos;
		}
		
		public virtual float GetEnemyTargetRadius()
		{
			return targetR;
		}
		
		public virtual Transform GetEnemeyTargetTransform()
		{
			// Looked up again on each call, so a target removed since SetEnemyTargetData yields
			// null.
			if (targetId == 0) {
				return null;
			}
			
			var tarbc = GoeSkillPoolManager.Instance.GetBattleController(targetId);
			if (tarbc == null) {
				return null;
			}
			return tarbc.GetTargetTransform();
		}

		/* 攻撃順 */
		public void	SetAttackOrder(int order)
		{
			atkOrder = order;
		}

		public int GetAttackOrder()
		{
			return(atkOrder);
		}

		/* 方向固定フラグ */
		public void SetDirLock(float lockTime)
		{
			// Facing stays fixed until Time.time passes now plus lockTime; CheckDirLock stays true
			// up to that moment.
			dirLockTime = Time.time + lockTime;
		}

		public void ResetDirLockTime()
		{
			dirLockTime = 0.0f;
		}

		public bool CheckDirLock()
		{
			return (dirLockTime >= Time.time);
		}
		
		/* バトル用 ロードチェック */
		public bool CheckLoading()
		{
			// Both the bundles and the avatar must be done; a unit without an avatar needs only
			// the bundles.
			if (!IsDoneAssetBundle()) {
				return false;
			}
			if (myAvatar && !myAvatar.CheckLoading()) {
				return false;
			}
			return true;
		}
		
		/* 判定 */
		public bool CheckCollision()
		{
			// True only for contacts reported since the last LateUpdate.
			return(collisionStayCount > 0);
		}

		/* 演出 */
		public virtual void SetAlphaAnimation(float alpha,float animeTime,bool no2 = false)
		{
			// The avatar and all three parts fade together, so every part slot must be assigned.
			if (myAvatar) {
				myAvatar.SetAlphaAnimation(alpha,animeTime,no2);
			}
			partsStatus1.SetAlphaAnimation(alpha,animeTime,no2);
			partsStatus2.SetAlphaAnimation(alpha,animeTime,no2);
			partsStatus3.SetAlphaAnimation(alpha,animeTime,no2);
		}
		
		/* モードチェンジ検知 */
		protected virtual void battleChangeMode(NorvaLix.CharaMode oldmode)
		{
			// Subclasses that override this should call it, or the look-at reset on idle modes is
			// lost.
			AvatarResetLookAt(oldmode);
		}
		
		private void AvatarResetLookAt(NorvaLix.CharaMode previous)
		{
			// Look-at is reset only on entering idle or set-up modes, so aiming carries through
			// action modes.
			if (myAvatar != null) {
				//モードに応じて処理を分ける
				switch(nowMode) {
				case NorvaLix.CharaMode.Standby:
				case NorvaLix.CharaMode.Dead:
				case NorvaLix.CharaMode.Set:
				case NorvaLix.CharaMode.RouletteWait:
				case NorvaLix.CharaMode.PreViewSet:
					//待機状態に移行した場合にLookAtをリセット
					myAvatar.ResetLookAt();
					break;
				default:
					break;
				}
			}
		}

		private void AvatarResetLookAt()
		{
			if (myAvatar != null) {
				myAvatar.ResetLookAt();
			}
		}
		protected virtual void checkItemDrop(NorvaLixController2 assailant,Vector3 hitpos,bool dead,bool isPopUp)
		{
		}
		
		protected virtual void notifyDamage(float alldamage,float turedamage,bool dead, bool weak)
		{
			// Base reaction to any damage is a look-at reset; subclasses add the damage display.
			AvatarResetLookAt();
		}
		
		protected virtual void NotifyRecoveryHP(int useid, float recoveryValue)
		{
		}
		
		public virtual void NotifySpawnedBullet(int bulletID)
		{
		}
		
		public virtual void NotifyChangeNPCBuff()
		{
		}
		
		protected virtual void NotifyChangeBuff()
		{
			NotifyChangeBuff(false);
		}
		
		protected virtual void NotifyChangeBuff(bool isShow)
		{
			// An inactive unit skips everything, the color update and the event included.
			if (!myGameObject.activeSelf) {
				return;
			}
			
			UpdateStatusColor();
			
			if (NorvaLixManager.Instance != null && NorvaLixManager.Instance.battleHpManagerGUI != null) {
				NorvaLixManager.Instance.battleHpManagerGUI.NotifyChangeBuff(GetID(),buffStatus, isShow);
			} 
			
			changeBuffEvent.Invoke(this);
		}
		
		private void UpdateStatusColor()
		{
			// A color buff starts a ping-pong only when that color animation is not already
			// playing. With no color buff, the body is reset to white only when some color
			// animation is running.
			if (myAvatar) {
				var typeno = CheckColorBuff();
				
				// バッドステバフに合わせて色を変える
				if (typeno > 0) {
					// 停止中は変えない
					if (IsRunning()) {
						// The buff type number indexes the GoeBuff2 color tables directly.
						var cola = GoeBuff2.buffColorA[typeno];
						var colb = GoeBuff2.buffColorB[typeno];
						var name = GoeBuff2.buffColorName[typeno];
						var power = GoeBuff2.isBuffColor[typeno];
						if (!myAvatar.CheckColorAnimation(name)) {
							myAvatar.SetColorPingPong(name, cola, colb, power);
							partsStatus1.SetColorPingPong(name, cola, colb, power);
							partsStatus2.SetColorPingPong(name, cola, colb, power);
							partsStatus3.SetColorPingPong(name, cola, colb, power);
						}
					}
				} else {
					// 既存アニメーションが実行中のみ初期化をかける不要な処理を行わないため
					if (myAvatar.CheckColorAnimation()) {
						myAvatar.SetColor(null,Color.white,1);
						partsStatus1.SetColor(null,Color.white,1);
						partsStatus2.SetColor(null,Color.white,1);
						partsStatus3.SetColor(null,Color.white,1);
					}
				}
			}
		}
		
		public void SetModelColor(Color col, float time)
		{
			if (myAvatar != null) {
				myAvatar.SetColor("body",col,time);
				partsStatus1.SetColor("body",col,time);
				partsStatus2.SetColor("body",col,time);
				partsStatus3.SetColor("body",col,time);
			}
		}
		
		public void SetEdgeModelColor(Color col, float time)
		{
			if (myAvatar != null) {
				myAvatar.SetEdgeColor("edge",col,time);
				partsStatus1.SetEdgeColor("edge",col,time);
				partsStatus2.SetEdgeColor("edge",col,time);
				partsStatus3.SetEdgeColor("edge",col,time);
			}
		}
		
		public void SetEdgeModelColorPingPong(Color cola, Color colb, float time)
		{
			if (myAvatar != null) {
				myAvatar.SetEdgeColorPingPong("edge",cola,colb,time);
				partsStatus1.SetEdgeColorPingPong("edge",cola,colb,time);
				partsStatus2.SetEdgeColorPingPong("edge",cola,colb,time);
				partsStatus3.SetEdgeColorPingPong("edge",cola,colb,time);
			}
		}
		
		public virtual void NotifyKill(int targetID, bool weak)
		{
		}
		
		public virtual void NotifyHitDamage(int targetID,float alldamage,float turedamage, bool weak)
		{
		}

		public virtual void NotifyStartHitStop() {
		}

		public virtual void NotifyEndHitStop() {
		}
		
		public virtual void NotifyBlock(NorvaLix.NotifyBlockType notifyBlockType,Vector3 missPosition)
		{
			// The block type is not passed to the manager; only the unit and the miss position
			// are.
			if (NorvaLixManager.Instance != null) {
				NorvaLixManager.Instance.NotifyBlock(this,missPosition);
			}
		}
		
		protected virtual void NotifyInvalidatedDamageByWaitingAutoNPC(NorvaLixController2 assailant)
		{
		}
		
		public virtual void NortifyLoaded()
		{
			isNotifiedLoaded = false;
		}

		public virtual void NotifyChangeEquip()
		{
			changeEquipEvent.Invoke(this);
		}
		
		public virtual void NotifyRevive()
		{
		}
		
		protected virtual void NotifyResurrection()
		{
		}

		public virtual void NotifyTapSkillEnd(out bool needWait)
		{
			needWait = false;
		}
		
		public virtual IEnumerator ProcessAfterTapSKillEnd()
		{
			yield break;
		}

		public virtual void NotifyTurnEnd()
		{
			// A dead unit holding a Resurrection buff starts reviving as the turn ends;
			// WaitForTurnEndProcess lets callers wait for it.
			turnEndEvent.Invoke(this);
			
			if (GetNowMode() == NorvaLix.CharaMode.Dead) {
				if (GetBuff(NorvaLix.BuffType.Resurrection) != null) {
					StartCoroutine(StartResurrection());
				}
			}
		}
		
		protected virtual IEnumerator StartResurrection()
		{
			// Turn count is raised to at least 1 so the revived unit counts as having acted.
			SetNowMode(NorvaLix.CharaMode.Resurrection);
			if (GetBattleTurn() <= 0) {
				SetBattleTurn(1);
			}

			// Waits 1.5 s by default, or the interval of the buff's invalid skill when one starts.
			var waitTime = 1.5f;
			var buff = GetBuff(NorvaLix.BuffType.Resurrection);
			if (buff != null) {
				var initObj = buff.ExecBuffSkill(mySkillManager, GoeBuff2.BuffSkillType.InvalidSkill, true);
				if (initObj != null) {
					var initSkill = initObj.GetComponent<GoeSkill2>();
					if (initSkill != null) {
						waitTime = initSkill.GetIntervalTime();
					}
				}
				buff.ClearIdleSkill();
			}
			
			// Time counts only outside hit stop, so the revival pauses with the hit stop.
			while (waitTime > 0) {
				yield return null;
				if (!mySkillManager.IsHitStop()) {
					waitTime -= Time.deltaTime;
				}
			}

			// HP becomes at least 1 and colliders return to the object's own layer before the unit
			// goes back to Standby.
			DeleteSkillBuff(NorvaLix.BuffType.Resurrection, false);
			hpPower = Mathf.Max(hpPower, 1);
			SetColliderHit(true);
			SetNowMode(NorvaLix.CharaMode.Standby);
			var ava = GetAvatar();
			if (ava != null) {
				ava.ChangeFace(BriterenAvatar.LooksType.Default);
				ava.StartBlink();
				ava.ResetCostume();
			}
			
			NotifyResurrection();
		}
		
		public virtual IEnumerator WaitForTurnEndProcess()
		{
			while (GetNowMode() == NorvaLix.CharaMode.Resurrection)
			{
				yield return null;
			}
		}
		
		public NorvaLixHpGUI GetMyHPGUI()
		{
			var ret = default(NorvaLixHpGUI);
			// Returns null when no HP GUI is registered for this ID.
			var isGet = NorvaLixManager.Instance.battleHpManagerGUI.id2scr.TryGetValue(GetID(), out ret);
			return ret;
		}
		
		public virtual void NotifyShowHPGUI()
		{
		}

		public virtual void NotifyHideHPGUI()
		{
		}

		/* 関数 */
		protected virtual bool searchTargetPoint(bool far,NorvaLix.UnitType ttype,out Vector3 outpos,out float outr,out float outdist,out int outtargetid)
		{
			// Picks the nearest or farthest active, in-battle target of a type by distance minus
			// radius, so larger units count as closer. Returns false when nothing qualifies or the
			// type is unsupported.
			outpos = Vector3.zero;
			outr = 0;
			outdist = 0;
			outtargetid = 0;
			
			ArrayList tarlist = null;
			if (ttype == NorvaLix.UnitType.Player) {
				tarlist = NorvaLixManager.Instance.playerUnits;
			}else if (ttype == NorvaLix.UnitType.Enemy) {
				tarlist = NorvaLixManager.Instance.enemyUnits;
			}else if (ttype == NorvaLix.UnitType.Gimmick) {
				tarlist = NorvaLixManager.Instance.gimmickUnits;
			}else if (ttype == NorvaLix.UnitType.Coin) {
				tarlist = NorvaLixManager.Instance.coinUnits;
			}else if (ttype == NorvaLix.UnitType.Princess) {
				// The princess is returned at once with radius 2 and a straight 3D distance,
				// without any battle check.
				outtargetid = NorvaLixManager.Instance.princessUnit.GetID();
				outpos = NorvaLixManager.Instance.princessUnit.myTransform.position;
				outr = 2;
				outdist = Vector3.Distance(outpos,myTransform.position);
				return true;
			}else{
				return false;
			}
			
			// Far mode starts at 0, so a target whose distance minus radius is 0 or less is never
			// picked in far mode.
			float minval = (far) ? 0 : 100000;
			bool isfirst = false;
			
			for (int i=0;i<tarlist.Count;i++) {
				var bc = tarlist[i] as NorvaLixController2;
				if (bc) {
					if (!bc.IsActive()) {
						continue;
					}
					// Coins are skipped once hit, and anything in the coin list that is not a coin
					// controller is skipped.
					if (ttype == NorvaLix.UnitType.Coin) {
						// Coin
						var coin = bc as BriterenCoinBattleController2;
						if (coin != null) {
							if (coin.IsHit()) {
								continue;
							}
						} else {
							continue;
						}
					} else if (!bc.IsBattle()) {
						continue;
					}
					
					Vector3 pos;
					float r = 1.0f;
					bc.GetTargetPointAndRadius(out pos,out r);
					
					var dist = Vector3.Distance(myTransform.position,pos);
					var val = dist - r;
					
					bool issetpos = false;
					if (!far && val < minval) {
						issetpos = true;
					}else if (far && val > minval) {
						issetpos = true;
					}
					
					if (issetpos) {
						minval = val;
						outtargetid = bc.GetID();
						outpos = pos;
						outdist = dist;
						outr = r;
						isfirst = true;
					}
				}
			}
			return isfirst;
		}
		
		protected virtual GameObject goSkill(string skillname,bool isMain = true, bool isWait = false)
		{
			// Empty names and a missing skill manager start nothing. Every variant passes the
			// current attack power, attribute, critical rate and hit rate.
			if (mySkillManager) {
				if (string.IsNullOrEmpty(skillname)) return null;
				
				if (isMain) {
					// The waiting variants return null even when a skill starts; only the pooled
					// variants return the skill object.
					if (isWait) {
						mySkillManager.ExecMainAssetSkill(GetTopOwnerID(), GetID(),skillname,GetAtkPower(),GetAtkAttribute(), GetAtkCriticalPower(),GetAtkHitRitu(),0);
					}else{
						return(mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(),skillname,GetAtkPower(),GetAtkAttribute(), GetAtkCriticalPower(),GetAtkHitRitu(),0));
					}
				}else{
					if (isWait) {
						mySkillManager.ExecParallelAssetSkill(GetTopOwnerID(), GetID(),skillname,GetAtkPower(),GetAtkAttribute(), GetAtkCriticalPower(),GetAtkHitRitu(),0);
					}else{
						return(mySkillManager.ExecParallelAssetPoolSkill(GetTopOwnerID(), GetID(),skillname,GetAtkPower(),GetAtkAttribute(), GetAtkCriticalPower(),GetAtkHitRitu(),0));
					}
				}
			}
			return null;
		}
		
		protected GameObject goSkillTarget(string skillname,bool isMain,int tarId,float atkPowerRate,Vector3 pos, Quaternion rot)
		{
			// Attack power is scaled by atkPowerRate, and the skill starts at the given position
			// and rotation.
			if (mySkillManager) {
				if (string.IsNullOrEmpty(skillname)) return null;
				
				if (isMain) {
					return(mySkillManager.ExecMainAssetPoolSkill( pos, rot, GetTopOwnerID(), GetID(),skillname,GetAtkPower() * atkPowerRate,GetAtkAttribute(),GetAtkCriticalPower(),GetAtkHitRitu(),tarId));
				}else{
					return(mySkillManager.ExecParallelAssetPoolSkill( pos, rot, GetTopOwnerID(), GetID(),skillname,GetAtkPower() * atkPowerRate,GetAtkAttribute(),GetAtkCriticalPower(),GetAtkHitRitu(),tarId));
				}
			}
			return null;
		}
		
		protected void goSkillTarget(string skillname,bool isMain,int tarId,float atkPowerRate)
		{
			if (mySkillManager != null) {
				if (string.IsNullOrEmpty(skillname)) {
					return;
				}
				if (isMain) {
					mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(),skillname,GetAtkPower() * atkPowerRate,GetAtkAttribute(),GetAtkCriticalPower(),GetAtkHitRitu(),tarId);
				} else {
					mySkillManager.ExecParallelAssetPoolSkill(GetTopOwnerID(), GetID(),skillname,GetAtkPower() * atkPowerRate,GetAtkAttribute(),GetAtkCriticalPower(),GetAtkHitRitu(),tarId);
				}
			}
		}

		protected void goSkillRecovery(string skillname)
		{
			// Plays a skill at the unit's own position with fixed parameters, for replaying part
			// destruction.
			if (mySkillManager != null) {
				if (string.IsNullOrEmpty(skillname)) {
					return;
				}
				mySkillManager.ExecParallelAssetPoolSkill(
					myTransform.position, myTransform.rotation,
					GetTopOwnerID(), GetID(), skillname, GetAtkPower(),
					GetAtkAttribute(), NorvaLix.PartsType.Body, false, 1f,
					0, 10000, 0, true);
			}
		}

		public virtual void StopSkill()
		{
			if (mySkillManager) {
				mySkillManager.EndSkill();
			}
			if (myAvatar) {
				myAvatar.StopSkillAnimation(false);
			}
		}
		
		public virtual void StopSkill(string skillName)
		{
			// Stops only when the running skill's object name matches exactly.
			if (mySkillManager) {
				var runningSkill = mySkillManager.GetRunningSkill();
				if (runningSkill) {
					if (runningSkill.myGameObject.name.CompareTo(skillName) == 0) {
						StopSkill();
					}
				}
			}
		}
		
		public void StopSkillAnimation(bool immediate = false)
		{
			if (myAvatar) {
				myAvatar.StopSkillAnimation(immediate);
			}
		}

		public void ForceStopSkill() {
			if (mySkillManager == null) {
				return;
			}
			mySkillManager.ForceEndSkill();
		}

		/* 敵検索 */
		protected virtual void updateEnemySearch()
		{
		}

		public virtual void HitBullet(NorvaLixController2 pbc)
		{
		}

		public virtual void HitManual(NorvaLixController2 pbc)
		{
		}
		
		/* 方向処理 */
		private void UpdateDirection(bool instant)
		{
			// Facing runs only in movement and idle modes. Each DirMode sets direction, then the
			// transform turns toward it at GetDirectionHokanSpeed, or instantly.
			bool update = true;
			
			switch (nowMode) {
			case NorvaLix.CharaMode.None:
			case NorvaLix.CharaMode.Enter:
			case NorvaLix.CharaMode.HitSkill:
			case NorvaLix.CharaMode.TapSkill:
			case NorvaLix.CharaMode.SecondSkill:
			case NorvaLix.CharaMode.FrontBackStep:
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.DeadOut:
			case NorvaLix.CharaMode.LoseAWave:
			case NorvaLix.CharaMode.Resurrection:
				update = false;
				break;
			}
			
			Vector3 myangle = myTransform.forward;
			
			if (dirMode == NorvaLix.DirMode.None) {
				update = false;
			}
			
			float dirhokanspeed = GetDirectionHokanSpeed();
			// Within a direction lock direction keeps its last value, and the turn toward it below
			// still runs.
			if (update && dirLockTime < Time.time) {
				switch (dirMode) {
				case NorvaLix.DirMode.Free:
					break;
				case NorvaLix.DirMode.Right:
					direction = Vector3.forward;
					break;
				case NorvaLix.DirMode.Left:
					direction = Vector3.back;
					break;
				case NorvaLix.DirMode.Front:
					direction = Vector3.right;
					break;
				// Only movement toward +z over 0.01 changes the facing, and only then does
				// oldPosition advance. Movement toward -z over 0.01 snaps to forward.
				case NorvaLix.DirMode.MoveRight: {
					
					Vector3 moveangle = myTransform.position - oldPosition;
					moveangle.x = 0;
					
					if (moveangle.z > 0.01f) {
						moveangle.Normalize();
						
						// Steep climbs are limited to 45 degrees: a move of (0, 0.9, 0.44) clamps
						// y to 0.707 and sets z to 0.707. LookRotation normalizes the result
						// later.
						const float yawDirectionClampRatio  = 0.707106f;
						const float yawDirectionRatio		= 0.707106f;
						
						if (Mathf.Abs(moveangle.y) >= yawDirectionClampRatio) {
							moveangle.y = Mathf.Clamp(moveangle.y, -yawDirectionClampRatio, yawDirectionClampRatio);
							moveangle.z = yawDirectionRatio;
							direction = moveangle;
						}else{
							direction = moveangle;
						}
						oldPosition = myTransform.position;
					}else if (moveangle.z < -0.01f) {
						direction = Vector3.forward;
					}
					
				}
				break;
				case NorvaLix.DirMode.TargetRight: {
					
					Vector3 moveangle = dirTarget - myTransform.position;
					moveangle.x = 0;
					
					// Aims at dirTarget when it lies toward +z, with the same 45-degree limit;
					// otherwise faces forward.
					if (moveangle.z > 0) {
						
						const float yawDirectionClampRatio  = 0.707106f;
						const float yawDirectionRatio		= 0.707106f;
						
						moveangle.Normalize();
						if (Mathf.Abs(moveangle.y) >= yawDirectionClampRatio) {
							moveangle.y = Mathf.Clamp(moveangle.y, -yawDirectionClampRatio, yawDirectionClampRatio);
							moveangle.z = yawDirectionRatio;
							direction = moveangle;
						}else{
							direction = moveangle;
						}
					}else{
						direction = Vector3.forward;
					}
				}
				break;
				case NorvaLix.DirMode.TargetEnemy:
					// Only the side, +z or -z, is chosen toward the target, or kept from the
					// current facing without one.
					if (Time.time >= nextDirTime) {
						if (isTargetPos) {
							Vector3 vec = targetPos - myTransform.position;
							if (vec.z >= 0) {
								dirTarget = Vector3.forward;
							}else{
								dirTarget = Vector3.back;
							}
						}else{
							if (myangle.z >= 0) {
								dirTarget = Vector3.forward;
							}else{
								dirTarget = Vector3.back;
							}
						}
						nextDirTime			= Time.time + Random.Range(0.18f,0.22f);
					}
					direction			= dirTarget;
					break;
				case NorvaLix.DirMode.MoveBullet: {
					//投げ物かバレットのとき
					Vector3 moveangle = myTransform.position - oldPosition;
					moveangle.x = 0;
					
					// Any z movement sets the facing along the path; with none the method returns,
					// skipping the horizon lock and the turn.
					if (moveangle.z > 0 || moveangle.z < 0) {
						moveangle.Normalize();
						direction = moveangle;
						oldPosition = myTransform.position;
					}else{
						// 進んでいないとき
						//角度を変更しない
						return;
					}
					
				}
				break;
				case NorvaLix.DirMode.MoveLeftRight: {
					//横移動
					Vector3 moveangle = myTransform.position - oldPosition;
					// z speed is movement over deltaTime: 0.03 in 0.02 s is 1.5 units/s, over the
					// threshold of 1, so the unit faces its motion. The turn rate doubles either
					// way.
					moveangle.x = 0.0f;
					
					moveangle.y = 0.0f;
					
					oldPosition = myTransform.position;
					moveangle.z *= (1.0f / Time.deltaTime);
					if (Mathf.Abs(moveangle.z) > 1) {
						direction = moveangle;
						direction.Normalize();
						dirhokanspeed *= 2.0f;
					}else{
						dirhokanspeed *= 2.0f;
					}
				}
				break;
				case NorvaLix.DirMode.SmoothLeftRight: {
					//横移動
					if (myJointTransform == null) {
						return;
					}
					// Averages joint movement over about 0.1 s. At deltaTime 0.02 the history is
					// multiplied by 0.8 and the new movement is added, so a steady 0.05 per frame
					// settles near 0.25.
					Vector3 moveangle = myJointTransform.position - oldPosition;
					oldPosition = myJointTransform.position;
					moveangle.x = 0.0f;
					if (Time.deltaTime >= POS_HISTROY_TIME) {
						posHistroy = moveangle * (POS_HISTROY_TIME / Time.deltaTime);
					}else{
						posHistroy *= (POS_HISTROY_TIME - Time.deltaTime) / POS_HISTROY_TIME;
						posHistroy += moveangle;
					}
					
					float val = Mathf.Clamp(posHistroy.z * 1,-1,1);
					
					// A busy skill manager keeps the facing, though the history above is still
					// updated.
					if (mySkillManager && !mySkillManager.IsIdol()) {
						return;
					}
					
					if (val > 0.01f) {
						direction = Vector3.forward;
					}else if (val < -0.01f) {
						direction = Vector3.back;
					}
					// Half the base turn rate, so left-right flips look smooth.
					dirhokanspeed *= 0.5f;
				}
				break;
				}
			}
			
			// Units that always lock the horizon drop pitch while touching something.
			if (IsAlwaysLockHorizon() && CheckCollision()) {
				Vector3 angle = myangle;
				angle.y = 0;
				angle.Normalize();
				myTransform.rotation = Quaternion.LookRotation(angle,Vector3.up);
			}
			
			if (dirhokanspeed < 0) {
				instant = true;
			}
			
			if (update && direction.magnitude > 0.001f) {
				float diff = Vector3.Angle(myangle,direction);
				// Turns under 0.3 degrees are skipped. The Slerp step is deltaTime times the rate:
				// 0.016 s at the default 10 moves 16% of the way.
				if (diff > 0.3f || instant) {
					var rot = Quaternion.LookRotation(direction.normalized);
					if (instant) {
						myTransform.rotation = rot;
					}else{
						myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rot, Time.deltaTime * dirhokanspeed);
					}
				}
			}
		}

		public void FixedLeftRightDirection()
		{
			// z of exactly 0 counts as facing forward.
			if (direction.z > 0) {
				direction = Vector3.forward;
			}else{
				direction = Vector3.back;
			}
			
			var rot = Quaternion.LookRotation(direction);
			myTransform.rotation = rot;
		}
		
		public void FixedLeftRightTransform()
		{
			var myangle = myTransform.forward;
			if(myangle.z > 0)
			{
				direction = Vector3.forward;
			}
			else
			{
				direction = Vector3.back;
			}
			
			var rot = Quaternion.LookRotation(direction);
			myTransform.rotation = rot;
		}
		
		public void FixedLeftTransform()
		{
			direction = Vector3.back;
			var rot = Quaternion.LookRotation(direction);
			myTransform.rotation = rot;
		}
		
		public void FixedRightTransform()
		{
			direction = Vector3.forward;
			var rot = Quaternion.LookRotation(direction);
			myTransform.rotation = rot;
		}
		
		public void FixedTargetLeftRightTransform(Vector3 targetPos)
		{
			if (targetPos.z - myTransform.position.z >= 0)
			{
				myTransform.rotation = Quaternion.identity;
				direction = Vector3.forward;
			}
			else
			{
				// This quaternion is a 180-degree turn about y, facing -z.
				myTransform.rotation = new Quaternion(0,1,0,0);
				direction = Vector3.back;
			}
		}
		
		public bool CheckRightDirection()
		{
			// z of exactly 0 counts as facing right.
			return direction.z >= 0;
		}
		
		public Vector3 GetDirection()
		{
			return direction;
		}

		/* OutCheck */
		private void UpdateOutCheck()
		{
			// Skipped battle states return before rescheduling, so the first check after them runs
			// at once.
			if (Time.time < nextOutCheckTime) {
				return;
			}
			
			switch (NorvaLixManager.Instance.battleState) {
			case NorvaLixManager.BattleState.Init:
			case NorvaLixManager.BattleState.Enter:
			case NorvaLixManager.BattleState.Win:
			case NorvaLixManager.BattleState.WinGUI:
			case NorvaLixManager.BattleState.Restart:
			case NorvaLixManager.BattleState.Result:
			case NorvaLixManager.BattleState.PreView:
			case NorvaLixManager.BattleState.NextWave:
			case NorvaLixManager.BattleState.ResumeRecovery:
				return;
			}
			
			// Units outside play, such as during entry, launch set-up or result modes, are never
			// sent out.
			switch (nowMode) {
			case NorvaLix.CharaMode.Enter:
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.ShotWait:
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.Win:
			case NorvaLix.CharaMode.Lose:
			case NorvaLix.CharaMode.RouletteWait:
			case NorvaLix.CharaMode.DeadOut:
			case NorvaLix.CharaMode.Transform:
			case NorvaLix.CharaMode.PreViewShot:
			case NorvaLix.CharaMode.LoseAWave:
			case NorvaLix.CharaMode.PreViewSet:
				break;
			default:
				if (NorvaLixManager.Instance.CheckStageOut(myTransform.position)) {
					SetOutMode();
				}
				break;
			}
			
			nextOutCheckTime = Time.time + Random.Range(0.2f,0.25f);
		}

		
		private void attachPartsPrefab(GoePartsStatusData2 pstatus)
		{
			// An entry with an empty asset name or no attach transform ends the loop for this
			// slot, so later entries in the slot are not spawned.
			pstatus.InitHp();
			
			for (var i=0;i<pstatus.partsObjects.Length;i++) {
				var parObj = pstatus.partsObjects[i];
				var parTra = parObj.partsAttachTransform;
				string assetUrlPartsHead = parObj.partsAssetName;
				if (string.IsNullOrEmpty(assetUrlPartsHead) || parTra == null) {
					return;
				}

				var assetPartsHead = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, assetUrlPartsHead) as GameObject;
				if (assetPartsHead) {
					var animalPartsGameObjHead = Instantiate(assetPartsHead); 
					if (animalPartsGameObjHead) {
						// The spawned part follows its node, links to this unit's root, starts
						// hidden unless this is a gimmick, and is registered as a Parts unit.
						var animalPartsHead = animalPartsGameObjHead.GetComponent<NorvaLixController2>();
						animalPartsHead.AttachNode(parTra, GetID());
						parObj.SetBattleController(animalPartsHead);
						animalPartsHead.SetParentBattleController(this);
						animalPartsHead.isInvisible = parObj.invisibleStart;
						if (myUnitType != NorvaLix.UnitType.Gimmick) {
							animalPartsHead.SetDisplay(false, true);
						}

						if (animalPartsHead.myAvatar) {
							animalPartsHead.myAvatar.InitShader();
						}

						NorvaLixManager.Instance.AddBattleObject(animalPartsHead.myGameObject, NorvaLix.UnitType.Parts);
					}
				}
			}
		}
		
		protected int getAtkAttributePoint(NorvaLix.AttributeType atkAttribute,NorvaLix.AttributeType defAttribute)
		{
			// 相性計算
			if (NorvaLixManager.Instance == null) {
				return 0;
			}
			if (NorvaLixManager.Instance.IsForcedAttributeBattle()) {
				return 0;
			}
			if (!NorvaLixManager.Instance.IsAttributeBattle()) {
				return 0; // 相性無し
			}
			
			var res = 0;
			
			switch (atkAttribute) {
			case NorvaLix.AttributeType.None:
			case NorvaLix.AttributeType.Multi:
				// Attackers without an attribute get the bad point only against a unit with
				// AttributeBreak.
				if (GetBuff(NorvaLix.BuffType.AttributeBreak) != null) {
					res = NorvaLixManager.Instance.AttributeBadPoint;
				}
				break;
			case NorvaLix.AttributeType.Goo:
				if (defAttribute == NorvaLix.AttributeType.Choki) {
					res = NorvaLixManager.Instance.AttributeGoodPoint;
				} else if (defAttribute == NorvaLix.AttributeType.Par) {
					res = NorvaLixManager.Instance.AttributeBadPoint;
				}
				break;
			case NorvaLix.AttributeType.Choki:
				if (defAttribute == NorvaLix.AttributeType.Par) {
					res = NorvaLixManager.Instance.AttributeGoodPoint;
				} else if (defAttribute == NorvaLix.AttributeType.Goo) {
					res = NorvaLixManager.Instance.AttributeBadPoint;
				}
				break;
			case NorvaLix.AttributeType.Par:
				if (defAttribute == NorvaLix.AttributeType.Goo) {
					res = NorvaLixManager.Instance.AttributeGoodPoint;
				} else if (defAttribute == NorvaLix.AttributeType.Choki) {
					res = NorvaLixManager.Instance.AttributeBadPoint;
				}
				break;
			}
			return res;
		}
		
		public void DebugDispSkillBuff()
		{
		}
		
		/* Inspectorに設定した状態によって条件が変わる(IBattleControllerEvent2のに使用する) */
		public bool CheckAIStatus(NorvaLix.EnemyAI aiType,int aiParameter)
		{
			// None never matches and Always always does. HpLessPercent 30 is true at 29.9% HP
			// because the percent is truncated to 29.
			if (aiType == NorvaLix.EnemyAI.None) {
				return(false);
			}
			
			if (aiType == NorvaLix.EnemyAI.Always) {
				return true;
			}
			
			if (aiType == NorvaLix.EnemyAI.HpLessPercent) {
				var hpPercent = (int)(GetHpPercent() * 100);
				if (hpPercent < aiParameter) {
					return(true);
				}
			}else if (aiType == NorvaLix.EnemyAI.HpGreaterPercent) {
				var hpPercent = (int)(GetHpPercent() * 100);
				if (hpPercent > aiParameter) {
					return(true);
				}
			}else if (aiType == NorvaLix.EnemyAI.PartsBreake || aiType == NorvaLix.EnemyAI.PartsExist) {
				// aiParameter selects part slot 1–3; other values never match.
				GoePartsStatusData2 pstatus = null;
				switch (aiParameter) {
				case 1:
					pstatus = partsStatus1;
					break;
				case 2:
					pstatus = partsStatus2;
					break;
				case 3:
					pstatus = partsStatus3;
					break;
				}
				
				if (pstatus != null) {
					if (aiType == NorvaLix.EnemyAI.PartsBreake) {
						if (pstatus.IsDead()) {
							return(true);
						}
					}else{
						if (!pstatus.IsDead()) {
							return(true);
						}
					}
				}
			}else if (aiType == NorvaLix.EnemyAI.TurnEqual) {
				if (GetBattleTurn() == aiParameter) {
					return(true);
				}
			}else if (aiType == NorvaLix.EnemyAI.TurnLess) {
				if (GetBattleTurn() < aiParameter) {
					return(true);
				}
			}else if (aiType == NorvaLix.EnemyAI.TurnGreater) {
				if (GetBattleTurn() > aiParameter) {
					return(true);
				}
			}
			
			return(false);
		}

		public NorvaLix.ModelSizeType GetModelSizeType()
		{
			// Up to 5 is Small, up to 15 is Middle and larger is Large; without an avatar the type
			// is Small.
			if (myAvatar) {
				var v = myAvatar.GetModelSize();
				
				if ( v <= 5.0f )
				{
					return NorvaLix.ModelSizeType.Small;
				}
				else if ( v <= 15.0f )
				{
					return NorvaLix.ModelSizeType.Middle;
				}
				
				return NorvaLix.ModelSizeType.Large;

			}
			
			return NorvaLix.ModelSizeType.Small;
		}
		
		public void ResetFeature()
		{
			unitFeature = 0;
		}
		
		public void AddFeature(NorvaLix.UnitFeature addFeature)
		{
			unitFeature |= addFeature;
		}
		
		public void DeleteFeature(NorvaLix.UnitFeature deleteFeature)
		{
			// XOR flips the given bits and runs only when CheckFeature reports the feature
			// present.
			if (!CheckFeature(deleteFeature)) {
				return;
			}
			unitFeature ^= deleteFeature;
		}
		
		public bool CheckFeature(NorvaLix.UnitFeature targetFeature)
		{
			// The empty feature always counts as present. An InvalidBadStatus buff grants the
			// InvalidBadStatus and InvalidInstantDeath features.
			if( targetFeature == 0 ) return true;
			
			if ( GetBuff(NorvaLix.BuffType.InvalidBadStatus) != null )
			{
				if ( targetFeature == NorvaLix.UnitFeature.InvalidBadStatus ) return true;
				
				if ( targetFeature == NorvaLix.UnitFeature.InvalidInstantDeath ) return true;
			}
			
			return ( unitFeature & targetFeature ) == 0 ? false : true;
		}
		
		public virtual bool CheckAddBuff(NorvaLix.BuffType bufftype)
		{
			return true;
		}
		
		public virtual void SetOutMode(bool deadHeart = true)
		{
			// Score-attack battles count each player unit leaving the field.
			if (myUnitType == NorvaLix.UnitType.Player && NorvaLixManager.Instance && (NorvaLixManager.Instance.IsScoreAttackActivityBattle())) {
				GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.AddCharacterDeadCount();
			}
			
			var lastMode = nowMode;
			SetNowMode(NorvaLix.CharaMode.Out);
			
			// HP is set to 1 before the object is deactivated, and the manager receives the
			// previous mode.
			hpPower = 1;
			myGameObject.SetActiveRecursively(false);
			
			NorvaLixManager.Instance.NotifyOutOfField(this, lastMode, deadHeart);
		}
		
		public void ResetInvalidSkillSpeedLimit()
		{
			invalidSkillSpeedLimitTime = 0;
		}
		
		public void SetInvalidSkillSpeedLimit(float dtime = 0)
		{
			// Durations under 0.001 s exempt the unit until ResetInvalidSkillSpeedLimit or the
			// next mode change.
			if (dtime >= 0.001f) {
				invalidSkillSpeedLimitTime = (Time.time + dtime);
			}else{
				invalidSkillSpeedLimitTime = 1e8f; //解除するまでリミットなし
			}
		}
		
		public int GetHitLayerMask(bool hitFriend, bool hitEnemy = true, bool hitGimmick = false, bool includeWeakPoint = true)
		{
			int res = 0;
			int layer = myGameObject.layer;
			// Layers 31, 15, 23, 28 and 29 target bit 30 (plus 26 for weak points) as enemy and
			// bit 31 as friend. Layer 30 swaps the two, and any other layer targets both when
			// hitEnemy is set.
			if (layer == 31 || layer == 15 ||
				layer == 23 || layer == 28 || layer == 29) {
				// プレイヤー陣営
				if (hitEnemy) {
					res |= 1<<30;
					if (includeWeakPoint) {
						res |= 1<<26;
					}
				}
				if (hitFriend) {
					res |= 1<<31;
				}
				
			} else if (layer == 30) {
				// 敵陣営
				if (hitEnemy) {
					res |= 1<<31;
				}
				if (hitFriend) {
					res |= 1<<30;
				}
				
			} else if (hitEnemy) {
				res |= 1<<31;
				res |= 1<<30;
				
			}
			
			if (hitGimmick) {
				// Bit 28 is added on request, whatever the side.
				res |= 1<<28;
			}
			return res;
		}
		
		public Bounds GetBounds(float size)
		{
			return new Bounds(GetTargetPoint(),Vector3.one * size);
		}
		
		public Bounds GetBounds()
		{
			Vector3 tarpos;
			float tarr;
			GetTargetPointAndRadius(out tarpos,out tarr);
			return new Bounds(tarpos,Vector3.one * tarr);
		}
		
		public Bounds GetBoundsExtent(float addSize)
		{
			Vector3 tarpos;
			float tarr;
			GetTargetPointAndRadius(out tarpos, out tarr);
			return new Bounds(tarpos, Vector3.one * (tarr + addSize));
		}
		
		public void ResetRigidbodyDrag()
		{
			if (myRigidbody) {
				myRigidbody.drag = initRigidbodyDrag;
				addRigidbodyDrag = 0.0f;
			}
		}
		
		public void ResetRigidbodyVelocity(bool isKinematicOff)
		{
			if (myRigidbody != null) {
				if (isKinematicOff) {
					if (myRigidbody.isKinematic) {
						myRigidbody.isKinematic = false;
					}
				}
				if (!myRigidbody.isKinematic) {
					myRigidbody.velocity = Vector3.zero;
					myRigidbody.angularVelocity = Vector3.zero;
				}
			}
		}
		
		public void AddRigidbodyDrag(float addDrag)
		{
			if (IsBattle() && myRigidbody) {
				// The added drag and the rigidbody drag are each kept at 0 or more; it changes
				// only during battle modes.
				addRigidbodyDrag = Mathf.Max(addRigidbodyDrag + addDrag, 0.0f);
				myRigidbody.drag = Mathf.Max(myRigidbody.drag + addDrag, 0.0f);
			}
		}

		public void AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode cameraMode, float hokanTime = 0.1f, float cameraSize = 0.0f, List<int> focusIds = null, bool freeY = false, bool limitOff = false, Goe2DCameraController.EndLimitMode endLimitMode = Goe2DCameraController.EndLimitMode.None, bool enablePreView = false)
		{
			// Outside Game mode the camera moves only when enablePreView is set.
			var battleManager = NorvaLixManager.Instance;
			if (battleManager == null) {
				return;
			}
			
			if (battleManager.battleMode != NorvaLixManager.BattleMode.Game) {
				if (!enablePreView) {
					return;
				}
			}
			
			if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterLock) {
				battleManager.GetCameraScr().SetAutoCameraToCharacterLock(myGameObject, 0, hokanTime, hokanTime, false, cameraSize,freeY, limitOff, endLimitMode);
			} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterPosition) {
				var focusPos = GetTargetPoint();
				focusPos.x = 0f;
				// Sizes above 1 zoom to the point unless the camera is locked; otherwise only the
				// position changes.
				if (cameraSize > 1.0f) {
					if (!battleManager.GetCameraScr().CheckAutoCameraLock()) {
						battleManager.GetCameraScr().setAutoCameraToPosition(focusPos, cameraSize, hokanTime, false, false, freeY, limitOff, endLimitMode);
					}
				}else{
					battleManager.GetCameraScr().SetAutoCameraToPosition(focusPos, hokanTime, freeY, limitOff, endLimitMode);
				}
			} else {
				// Bounds start as this unit's own box grown by cameraSize. Modes that end with
				// applySelfCenter null frame the group without centering on this unit.
				var bounds = GetBoundsExtent(cameraSize);
				var applySelfCenter = myTransform;
				if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.AllAndCharacter) {
					battleManager.calcAllEnemyBoundingBox();
					bounds = battleManager.GetAllEnemyBoundingBox();
					bounds.Encapsulate(battleManager.GetAllPlayerBoundingBox());
					bounds.Expand(cameraSize);
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndSelectList) {
					if (focusIds != null) {
						for (var i=0;i<focusIds.Count;i++) {
							EncapsulateCharacterId(ref bounds, focusIds[i], cameraSize);
						}
					}
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.AllEnemy) {
					battleManager.calcAllEnemyBoundingBox();
					bounds = battleManager.GetAllEnemyBoundingBox();
					bounds.Expand(cameraSize);
					applySelfCenter = null;
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.AllEnemyAndCharacter) {
					battleManager.calcAllEnemyBoundingBox();
					bounds.Encapsulate(battleManager.GetAllEnemyBoundingBox());
					bounds.Expand(cameraSize);
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.AllSupporterAndCharacter) {
					if (battleManager.calcAllSupporterBoundingBox()) {
						bounds.Encapsulate(battleManager.GetAllSupporterBoundingBox());
						bounds.Expand(cameraSize);
					}
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.AllSupporter) {
					if (battleManager.calcAllSupporterBoundingBox()) {
						bounds = battleManager.GetAllSupporterBoundingBox();
						bounds.Expand(cameraSize);
						applySelfCenter = null;
					}
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndTarget) {
					EncapsulateCharacterId(ref bounds, GetEnemyTargetID(), cameraSize);
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllCharacter ||
					cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllEnemys ||
					cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllPlayers) {
					// Front modes add units whose target point lies on or ahead of the plane
					// through this unit, using its forward with x removed.
					var pos = myTransform.position;
					var normal = myTransform.forward;
					normal.x = 0f;
					normal.Normalize();
					if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllCharacter ||
						cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllPlayers) {

						foreach(NorvaLixController2 uplayer in battleManager.playerUnits) {
							EncapsulateCharacterDirection(ref bounds, uplayer, cameraSize, pos, normal);
						}
					}
					if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllCharacter ||
							cameraMode == NorvaLixCameraFocusInfo.CameraMode.CharacterAndFrontAllEnemys) {
						foreach(NorvaLixController2 uenemy in battleManager.enemyUnits) {
							EncapsulateCharacterDirection(ref bounds, uenemy, cameraSize, pos, normal);
						}
					}

				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.Target) {
					// Target mode gives up without a valid target, leaving the camera as it is.
					if (!GetCharacterBounds(ref bounds, GetEnemyTargetID(), cameraSize)) {
						return;
					}
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.AllPlayer) {
					battleManager.calcAllPlayerBoundingBox();
					bounds = battleManager.GetAllPlayerBoundingBox();
					bounds.Expand(cameraSize);
					applySelfCenter = null;
				} else if (cameraMode == NorvaLixCameraFocusInfo.CameraMode.AllPlayerAndCharacter) {
					battleManager.calcAllPlayerBoundingBox();
					bounds.Encapsulate(battleManager.GetAllPlayerBoundingBox());
					bounds.Expand(cameraSize);
				}
				battleManager.SetAllCharacterBoundingBox(bounds);
				battleManager.GetCameraScr().SetAutoCameraToAllCharacter(hokanTime, applySelfCenter, 0f, freeY, limitOff, endLimitMode);
			}
		}

		public void AdjustBattleCamera(NorvaLixCameraFocusInfo focusInfo, List<int> focusIds = null)
		{
			if (focusInfo != null) {
				AdjustBattleCamera(focusInfo.cameraMode, focusInfo.cameraHokanTime, focusInfo.cameraSize, focusIds, false, false, Goe2DCameraController.EndLimitMode.None, false);
			}
		}
		
		protected virtual float AdjustWeakDamageRate(bool isWeakDamage, float weakDamageRate)
		{
			// Only weak hits are scaled, by this controller's WeakDamage deck effect.
			if (isWeakDamage && NorvaLixManager.Instance != null) {
				weakDamageRate *= NorvaLixManager.Instance.GetDeckEffectRate(BriterenDeckEffectData.EffectTypes.WeakDamage, this);
			}
			return weakDamageRate;
		}
		
		protected void EncapsulateCharacterId(ref Bounds bounds, int id, float addsize)
		{
			// ID 0 or an unknown controller leaves the bounds unchanged.
			if (id == 0) {
				return ;
			}
			var bc = GoeSkillPoolManager.Instance.GetBattleController(id);
			if (bc == null) {
				return ;
			}
			bounds.Encapsulate(bc.GetBoundsExtent(addsize));
		}
		
		protected bool GetCharacterBounds(ref Bounds bounds, int id, float addsize = 0f)
		{
			if (id == 0) {
				return false;
			}
			var bc = GoeSkillPoolManager.Instance.GetBattleController(id);
			if (bc == null) {
				return false;
			}
			bounds = bc.GetBoundsExtent(addsize);
			return true;
		}

		public virtual GoeReviveController GetReviveController()
		{
			return null;
		}

		protected void EncapsulateCharacterDirection(ref Bounds bounds, NorvaLixController2 tbc, float addsize, Vector3 basePos, Vector3 baseNormal)
		{
			if (tbc == null) {
				return;
			}
			if (!tbc.IsBattle()) {
				return;
			}
			var targetPos = tbc.GetTargetPoint();
			var vec = targetPos - basePos;
			var d = Vector3.Dot(baseNormal, vec);
			// Units behind the plane are left out.
			if (d < 0f) {
				return;
			}
			bounds.Encapsulate(tbc.GetBoundsExtent(addsize));
		}

		private float GetReduceDamageRate(GoeCriticalData criticalData) {
			var rate = 1.0f;
			// Without a critical-reduction component the rate is 1.
			if (ReduceCriticalData != null) {
				rate = ReduceCriticalData.GetReduceRate(criticalData);
			}
			return rate;
		}

		public bool IsReduceCritical() {
			return ReduceCriticalData != null;
		}
		
		public virtual void Resume(string key)
		{
			// Saves the lead-attack flag as 1 or 0 under key plus "doneLeadAttack"; Recovery reads
			// it back.
			if (NorvaLixResume.Instance != null && LeadAttackSkillData != null) {
				NorvaLixResume.Instance.SetInt(key + "doneLeadAttack", LeadAttackSkillData.IsDoneLeadAttackSkill ? 1 : 0);
			}
		}
		
		public virtual void Recovery(string key)
		{
			if (NorvaLixResume.Instance != null && LeadAttackSkillData != null ) {
				LeadAttackSkillData.IsDoneLeadAttackSkill = NorvaLixResume.Instance.GetInt(key + "doneLeadAttack") == 1 ? true : false;
			}
		}
		
		public virtual void RecoveryAfter()
		{
		}
		
		public virtual void LateRecovery(string key)
		{
			// Refreshes the buff display. Attribute battles also reinitialize the HP GUI so up
			// buffs are not taken for idle.
			NotifyChangeBuff();
			
			// アップバフがあるので、アイドルだと誤認される、アップバフで誤認が起きないようにするため
			if (NorvaLixManager.Instance.IsAttributeBattle()) {
				var bhpgui = GetMyHPGUI();
				if (bhpgui) {
					bhpgui.ReInit(this);
				}
			}
		}
	}
