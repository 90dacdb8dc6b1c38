/*
 * Drives the princess unit through the battle's shot cycle and starts her dress skills. Mode
 * changes reach battleChangeMode, which starts coroutines. These advance the loop ShotWait to Shot
 * to Standby to Set by calling SetNowMode. Each frame, Update moves her along z toward
 * targetPosition in the way the current mode needs. The position fields are shared by the setters,
 * the coroutines and the per-frame movers. GoDressSummonSkill records a princess order, startShot
 * then plays that order's cut-in in place of the normal pre-shot skill, and EndPrincessOrder or
 * mode None clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoePrincessBattleController2")]
[ExecuteInEditMode()]
public class GoePrincessBattleController2 : NorvaLixController2 {

	public enum PrincessType {
		None,
		Player,
		Friend,
	}

	public enum PrincessOrderStates {
		None,
		WaitForShot,
		Shot,
	}

	public static readonly string PlayerPrincessOrderUnitAvatarName = "playerPrincessOrderUnit";	///<	召喚アバター名
	public static readonly string FriendPrincessOrderUnitAvatarName = "friendPrincessOrderUnit";
	/// <summary>
	/// The Ball names are the unit names plus a suffix, such as playerPrincessOrderUnitBall. Static
	/// readonly fields initialise in textual order, so these two must stay below the names they
	/// build on.
	/// </summary>
	public static readonly string PlayerPrincessOrderUnitBallAvatarName = GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName + "Ball";	///<	テレポアバター名
	public static readonly string FriendPrincessOrderUnitBallAvatarName = GoePrincessBattleController2.FriendPrincessOrderUnitAvatarName + "Ball";

	/// <summary>
	/// The z of this position caps every target: SetTargetPosition and SetShotVector clamp
	/// targetPosition.z to at most this value. The Set mode also walks back to it.
	/// </summary>
	public Vector3 basePosition;
	public Transform baseTransform;
	/// <summary>
	/// Reference point for shots. ShotWait and Shot place the target a fixed z distance from it,
	/// and facing checks which side of it the target lies on.
	/// </summary>
	public Vector3 playerPosition;
	public Transform playerComaTransform;
	public Vector3 targetPosition;

    [SerializeField]
    private PrincessType m_PrincessType = PrincessType.None;    ///<    姫タイプ
	private PrincessType m_UsingPrincessOrder = PrincessType.None;	///<	使用中姫指示
	private PrincessOrderStates m_PrincessOrderState = PrincessOrderStates.None;	///<	姫指示状態

	/// <summary>
	/// walkSpeed drives the Pull and ShotWait approach and returnSpeed drives Set. walkSpeedLimit
	/// caps that movement per second, walkRange scales SetShotVector, and runSpeed drives the Shot
	/// dash.
	/// </summary>
	public float walkSpeed = 2.0f;
	public float walkSpeedLimit = 1.0f;
	public float walkRange = 1.0f;
	public float runSpeed = 5.0f;
	public float returnSpeed = 2.0f;

	private GoePrincessDressSkillData m_PlayerPrincessDressSkillData = new GoePrincessDressSkillData();	///<	プレイヤー姫着せ替えデータ
	private GoePrincessDressSkillData m_FriendPrincessDressSkillData = new GoePrincessDressSkillData();

    [SerializeField]
    private float m_FadeOutTimeForPrincessOrderUnit = 1.0f;

	public float FadeOutTimeForPrincessOrderUnit
	{
        get { return m_FadeOutTimeForPrincessOrderUnit; }
	}

	public GoePrincessBattleController2.PrincessOrderStates PrincessOrderState
	{
		get { return m_PrincessOrderState; }
	}

	protected override void Awake()
	{
		// Both dress data sets are initialised and their bundle names merged before base.Awake
		// runs. This puts them in useAssetBundleNames by the time the base Awake executes.
		m_PlayerPrincessDressSkillData.Initialize(this.GetPrincessItemId(PrincessType.Player));
		m_FriendPrincessDressSkillData.Initialize(this.GetPrincessItemId(PrincessType.Friend));

		this.AddUseAssetBundleNames(m_PlayerPrincessDressSkillData.GetUseAssetBundleNames());
		this.AddUseAssetBundleNames(m_FriendPrincessDressSkillData.GetUseAssetBundleNames());

		base.Awake();
	}

    protected override void Start()
    {
        base.Start();
    }

	protected override void Update()
	{
		// Set, Pull and ShotWait ease toward the target, and Shot dashes at a fixed speed. Every
		// other mode only keeps y pinned to the base height.
		base.Update();

		switch(this.nowMode) {
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
			this.updateTarget();
			break;
		case NorvaLix.CharaMode.Shot:
			this.updateKickTarget();
			break;
		default:
			this.updateY();
			break;
		}

	}

	public void SetBasePosition(Vector3 pos)
	{
		this.basePosition = pos;
	}

	public void SetBaseComaPosition(Transform t)
	{
		this.baseTransform = t;
	}

	public void SetPlayerPosition(Vector3 pos)
	{
		this.playerPosition = pos;
	}

	public void SetPlayerComaTransform(Transform t)
	{
		this.playerComaTransform = t;
	}

	/// <summary>
	/// Only z is clamped. For example, with basePosition.z = 0, a pos with z = 3 becomes z = 0,
	/// while z = -2 is kept.
	/// </summary>
	public void SetTargetPosition(Vector3 pos)
	{
		this.targetPosition = pos;
		this.targetPosition.z = Mathf.Min(this.targetPosition.z, this.basePosition.z);
	}

	/// <summary>
	/// Only vec.z is used, and the target's x and y copy playerPosition. For example, with vec.z =
	/// 0.5, walkRange = 1 and player z = 2, the target z is 1.5, then clamped to basePosition.z.
	/// </summary>
	public void SetShotVector(Vector3 vec)
	{
		float wz = -vec.z * this.walkRange;

		this.targetPosition = this.playerPosition + new Vector3(0.0f, 0.0f, wz * 1.0f);

		this.targetPosition.z = Mathf.Min(this.targetPosition.z, this.basePosition.z);
	}
	
	public void GoSurpriseSkill(NorvaLixController2 bc)
	{
		this.nowMode = NorvaLix.CharaMode.Surprise;
		this.StartCoroutine(this.execSurpriseSkill(bc));
	}

	private IEnumerator execSurpriseSkill(NorvaLixController2 bc)
	{
		// Noop
		yield return 0;
	}
	
	private IEnumerator moveSurprisePosition(NorvaLixController2 bc)
	{
		Vector3 p = this.transform.position;
		float t = Time.realtimeSinceStartup + 4f;
		while(Time.realtimeSinceStartup < t) {
			p.y = bc.transform.position.y - 0.5f;
			if(bc.CheckRightDirection()) {
				p.z = bc.transform.position.z - 2f;
			} else {
				p.z = bc.transform.position.z + 2f;
			}
			this.transform.position = p;
			
			yield return 0;
		}
		yield return 0;
	}
	
	private IEnumerator rotateAsSurprise()
	{
		this.transform.eulerAngles = new Vector3(0, 90, 0);
		float t = Time.realtimeSinceStartup + 4f;
		while(Time.realtimeSinceStartup < t) {
			Vector3 rot = this.transform.rotation.eulerAngles;
			rot.y += 12f;
			this.transform.eulerAngles = rot;
			
			yield return 0;
		}
		yield return 0;
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		switch(this.nowMode) {

		case NorvaLix.CharaMode.None:
			// Stopping all coroutines here halts any running ShotWait, Shot or Standby step, so
			// the cycle does not restart on its own.
			this.StopAllCoroutines();
			this.myAvatar.StopSkillAnimation(true);
			this.myAvatar.SetBaseAnimation("idle");
			this.SetDirMode(NorvaLix.DirMode.Free,false);

			this.m_UsingPrincessOrder = PrincessType.None;

			break;
			
		case NorvaLix.CharaMode.Set:
			this.myAvatar.SetBaseAnimation("idle");
			// Pointing the target back at basePosition makes updateTarget walk her home at
			// returnSpeed.
			this.SetTargetPosition(this.basePosition);

            // The pause window is shown while aiming in Set, hidden in Pull, and shown again near
            // the end of startShot.
            if (NorvaLixManager.Instance != null && NorvaLixManager.Instance.battlePauseGUI != null)
            {
                NorvaLixManager.Instance.UpdatepauseMenuFlag(true);
                NorvaLixManager.Instance.battlePauseGUI.ShowWindow(true);
            }

            break;
		
		case NorvaLix.CharaMode.Pull:
            if (NorvaLixManager.Instance != null && NorvaLixManager.Instance.battlePauseGUI != null)
            {
                NorvaLixManager.Instance.UpdatepauseMenuFlag(false);
                NorvaLixManager.Instance.battlePauseGUI.ShowWindow(false);
            }
			break;
			
		case NorvaLix.CharaMode.ShotWait:
			this.StartCoroutine(this.startShotWait());
			break;
		
		case NorvaLix.CharaMode.Shot:
			// The order state moves to Shot only when a summon set an order earlier in this cycle.
			if(this.m_UsingPrincessOrder != PrincessType.None) {
				this.m_PrincessOrderState = PrincessOrderStates.Shot;
			}
			this.StartCoroutine(this.startShot());
			break;

		case NorvaLix.CharaMode.Standby:
			this.StartCoroutine(this.startStandby());
			break;

		case NorvaLix.CharaMode.Win:
			break;

		case NorvaLix.CharaMode.Lose:
			break;

		}
	}

	IEnumerator startShotWait()
	{
		// Enforces at least 1.5 units of z between target and player, keeping the sign. For
		// example, a gap of 0.4 becomes 1.5, -0.2 becomes -1.5, and exactly 0 becomes 1.5. A gap
		// of 3 is kept.
		float distance_z = this.targetPosition.z - this.playerPosition.z;

		if(Mathf.Abs(distance_z) < 1.5f) {
			if(distance_z < 0.0f) {
				distance_z = -1.5f;
			}else{
				distance_z = 1.5f;
			}
		}
		this.targetPosition.z = this.playerPosition.z + distance_z;

		// updateTarget moves her during ShotWait. This loop only polls until she is within 0.1 z
		// of the target, then switches to Shot.
		while(!this.checkTargetMove()) {
			yield return new WaitForEndOfFrame();
		}

		this.SetNowMode(NorvaLix.CharaMode.Shot);
	}
	
	IEnumerator startShot()
	{
		// With a princess order active, the cut-in skill runs on the manager's princess unit. Its
		// end time delays the dash below.
		float waitTimeDressSkill = 0.0f;
		if(this.m_UsingPrincessOrder != PrincessType.None)
		{
			waitTimeDressSkill = this.GoDressCutInSkill(this.m_UsingPrincessOrder);
		}

		// The dash target is exactly 1 unit from the player on the target's side. For example, a
		// gap of -0.7 gives player z - 1, and 2.5 gives player z + 1.
		float distance_z = this.targetPosition.z - this.playerPosition.z;
		if(distance_z < 0.0f) {
			distance_z = -1.0f;
		}else{
			distance_z = 1.0f;
		}
		this.targetPosition.z = this.playerPosition.z + distance_z;

		this.myAvatar.SetBaseAnimation("dash");

		if(this.m_UsingPrincessOrder == PrincessType.None)
		{
			this.GoNormalSkill(1);
		}

		// A returned time of 0, such as when no cut-in unit exists, skips the wait.
		if(waitTimeDressSkill > 0.0f) {
			yield return new WaitForSeconds(waitTimeDressSkill);
		}

		// updateKickTarget moves her at runSpeed during Shot. This waits until she is within 0.1 z
		// of the dash target.
		while(!this.checkTargetMove()) {
			yield return new WaitForEndOfFrame();
		}

		this.GoNormalSkill(0);

		// 姫の通常ショットヴォイス
		if(this.m_UsingPrincessOrder == PrincessType.None)
		{
			if(GoePrincessVoiceManager.Instance != null)
			{
				GoePrincessVoiceManager.Instance.PlayShotVoice(1.0f, 1.0f);
			}
		}

        if (NorvaLixManager.Instance != null && NorvaLixManager.Instance.battlePauseGUI != null)
        {
            NorvaLixManager.Instance.UpdatepauseMenuFlag(true);
            NorvaLixManager.Instance.battlePauseGUI.ShowWindow(true);
        }

		this.myAvatar.SetBaseAnimation("idle");

		// After 0.4 s she enters Standby, whose coroutine waits 0.5 s more and returns to Set,
		// closing the loop.
		yield return new WaitForSeconds(0.4f);
		this.SetNowMode(NorvaLix.CharaMode.Standby);
	}

	IEnumerator startStandby()
	{
		yield return new WaitForSeconds(0.5f);
		this.SetNowMode(NorvaLix.CharaMode.Set );
	}

	private float getPrincessY()
	{
		// A base transform, when assigned, overrides basePosition.y, so she follows a moving base
		// vertically.
		if(this.baseTransform != null) {
			return this.baseTransform.position.y;
		} else {
			return basePosition.y;
		}
	}

	private void updateTarget()
	{	
		Vector3 stp = this.targetPosition - this.myTransform.position;
		stp.x = 0.0f;
		
		// Facing rule: when she is more than 0.3 from the target, she turns 180 degrees when
		// moving toward lower z. When she is closer, she turns 180 when the target lies at greater
		// z than the player.
		bool flag = true;
		if(Mathf.Abs(stp.z) <= 0.3f) {
			if(this.targetPosition.z > this.playerPosition.z) {
				flag = false;
			}
		} else if(stp.z < 0.0f) {
			flag = false;
		}
		if(flag) {
			this.myTransform.localRotation = Quaternion.identity;
		} else {
			this.myTransform.localEulerAngles = new Vector3(0,180,0);
		}


		float speed = this.walkSpeed;
		
		switch(this.nowMode) {
		case NorvaLix.CharaMode.Set:
			speed = this.returnSpeed;
			break;
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
			break;
		}

		// Facing above uses the world position, but the step here uses localPosition. The two
		// agree only while the parent adds no offset or rotation.
		float sz = targetPosition.z - this.myTransform.localPosition.z;


		// The step is a fraction of the remaining gap, clamped to 0.1 to 1, then capped so the
		// speed stays within walkSpeedLimit. For example, speed 2 and dt 0.016 give 0.032, which
		// becomes 0.1. A gap of 2 gives m = 0.2 and v = 12.5, so with a limit of 1, m shrinks to
		// 0.016, which is limit × dt.
		float m = (sz) * Mathf.Clamp((speed * Time.deltaTime), 0.1f, 1f);
		float v = Mathf.Abs(m) / Time.deltaTime;


		if (v > this.walkSpeedLimit) {
			float limit = this.walkSpeedLimit / v;
			m *= limit;

		}

		Vector3 mpos = this.myTransform.localPosition + new Vector3(0, 0, m);
		mpos.y = getPrincessY();
		this.myTransform.localPosition = mpos;

		// v is the speed before the cap, so the walk animation is chosen from the requested speed
		// rather than the one actually used.
		if(v > 0.5f) {
			this.myAvatar.SetBaseAnimation("walk");
		}else{
			this.myAvatar.SetBaseAnimation("idle");
		}
	}

	private void updateKickTarget()
	{
		Vector3 stp = this.targetPosition - this.myTransform.position;
		stp.x = 0.0f;
		
		bool flag = true;
		// During the dash, facing depends only on which side of the player the target lies.
		if(this.targetPosition.z > this.playerPosition.z) {
			flag = false;
		}
		if(flag) {
			this.myTransform.localRotation = Quaternion.identity;
		} else {
			this.myTransform.localEulerAngles = new Vector3(0,180,0);
		}


		float m = this.runSpeed * Time.deltaTime;

		// Moves at runSpeed without overshooting. For example, runSpeed 5 and dt 0.02 give 0.1,
		// but a remaining gap of 0.05 moves only 0.05.
		if(m > Mathf.Abs(stp.z)) {
			m = Mathf.Abs(stp.z);
		}
		if(stp.z < 0.0f) {
			m = -m;
		}

		Vector3 mpos = this.myTransform.localPosition + new Vector3(0,0,m);
		mpos.y = getPrincessY();
		this.myTransform.localPosition = mpos;
	}

	private void updateY()
	{
		// Without a baseTransform, y is left unchanged in the other modes.
		if(this.baseTransform) {
			float py = getPrincessY();
			Vector3 p = this.myTransform.localPosition;
			if(!Mathf.Approximately(py, p.y)) {
				p.y = py;
				this.myTransform.localPosition = p;
			}
		}
	}

	private bool checkTargetMove()
	{
		// Arrival means a local-z gap under 0.1. x and y are ignored.
		float sz = this.targetPosition.z - this.myTransform.localPosition.z;
		
		if(Mathf.Abs(sz) < 0.1f) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Returns the summon skill's end time, or 0. The order is recorded only when the chosen dress
	/// data has a summon skill name, so None or an empty name changes nothing.
	/// </summary>
	public float GoDressSummonSkill(PrincessType princessType)
	{
		string summonSkillName = string.Empty;

		if(princessType == PrincessType.Player)
		{
			summonSkillName = this.m_PlayerPrincessDressSkillData.SummonSkillName;
		}
		else if(princessType == PrincessType.Friend)
		{
			summonSkillName = this.m_FriendPrincessDressSkillData.SummonSkillName;
		}

		if(!string.IsNullOrEmpty(summonSkillName))
		{
			this.m_UsingPrincessOrder = princessType;
			this.m_PrincessOrderState = PrincessOrderStates.WaitForShot;

			return this.GoPrincessDirectSkill(summonSkillName);
		}

		return 0.0f;
	}

	/// <summary>
	/// The cut-in runs on the manager's player or friend princess unit, not necessarily this one.
	/// It returns 0 when the manager is missing, the unit is null, or the type is None.
	/// </summary>
	public float GoDressCutInSkill(PrincessType princessType)
	{
		string cutInSkillName = string.Empty;
		GoePrincessBattleController2 ct = null;

		if(NorvaLixManager.Instance != null)
		{
			if(princessType == PrincessType.Player)
			{
				cutInSkillName = this.m_PlayerPrincessDressSkillData.CutInSkillName;
				ct = NorvaLixManager.Instance.princessSkillUnit;
			}
			else if(princessType == PrincessType.Friend)
			{
				cutInSkillName = this.m_FriendPrincessDressSkillData.CutInSkillName;
				ct = NorvaLixManager.Instance.princessSkillFriendUnit;
			}
		}

		if(ct != null)
		{
			return ct.GoPrincessDirectSkill(cutInSkillName);
		}

		return 0f;
	}

	/// <summary>
	/// Returns the spawned skill's endTime in seconds, or 0 when no object or no GoeSkill2
	/// component comes back.
	/// </summary>
	private float GoPrincessDirectSkill(string skillName)
	{
		GameObject go = this.GoDirectSkill(skillName, true, false);
		if(go != null)
		{
			GoeSkill2 skill = go.GetComponent<GoeSkill2>();
			if(skill != null)
			{
				return skill.endTime;
			}
		}

		return 0.0f;
	}

	/// <summary>
	/// Reads the equipped dress item ID from the user status for the player and from battle data
	/// for the friend. It falls back to 0 when the source is missing or the type is None.
	/// </summary>
	private int GetPrincessItemId(GoePrincessBattleController2.PrincessType princessType)
	{
		if(princessType == GoePrincessBattleController2.PrincessType.Player)
		{
			if(GoeUserStatusManager.Instance != null)
			{
				return GoeUserStatusManager.Instance.GetPrincessItemId();
			}
		}
		else if(princessType == GoePrincessBattleController2.PrincessType.Friend)
		{
            if (GoeDynamicStatusManager.Instance != null && GoeDynamicStatusManager.Instance.BattleData != null)
            {
                return GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemId();
			}
        }

		return 0;
	}

	public GoePrincessBattleController2.PrincessType GetPrincessType()
	{
		return this.m_PrincessType;
	}

	public GoePrincessDressSkillData GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType princessType)
	{
		// Returns null for PrincessType.None.
		GoePrincessDressSkillData playerData = null;

		if(princessType == PrincessType.Player)
		{
			playerData = this.m_PlayerPrincessDressSkillData;
		}
		else if(princessType == PrincessType.Friend)
		{
			playerData = this.m_FriendPrincessDressSkillData;
		}
		
		return playerData;
	}

	public GoePrincessBattleController2.PrincessType UsingPrincessOrder()
	{
		return this.m_UsingPrincessOrder;
	}

	public void EndPrincessOrder()
	{
		this.m_UsingPrincessOrder = PrincessType.None;
		this.m_PrincessOrderState = PrincessOrderStates.None;
	}

	/// <summary>
	/// Merges names into useAssetBundleNames, skipping null, empty and already present entries. For
	/// example, existing [a] plus [a, "", b] gives [a, b]. A null or empty input leaves the array
	/// untouched.
	/// </summary>
	private void AddUseAssetBundleNames(List<string> addAssetBundleNames)
	{
		if(addAssetBundleNames != null && addAssetBundleNames.Count > 0)
		{
			List<string> useAssetBundleNameList = new List<string>(this.useAssetBundleNames);
			
			for(int i = 0; i < addAssetBundleNames.Count; i++)
			{
				if(string.IsNullOrEmpty(addAssetBundleNames[i])) {
					continue;
				}

				if(useAssetBundleNameList.Contains(addAssetBundleNames[i])) {
					continue;
				}

				useAssetBundleNameList.Add(addAssetBundleNames[i]);
			}
			
			this.useAssetBundleNames = useAssetBundleNameList.ToArray();
		}
	}

	/// <summary>
	/// Re-initialises this unit's own data objects from the given ones' item IDs rather than
	/// storing them. A null argument resets that side to item 0.
	/// </summary>
	public void SyncPrincessDressSkillData(GoePrincessDressSkillData playerPrincessDressSkillData, GoePrincessDressSkillData friendPrincessDressSkillData)
	{
		if(playerPrincessDressSkillData != null)
		{
			m_PlayerPrincessDressSkillData.Initialize(playerPrincessDressSkillData.DressItemId);
		}
		else
		{
			m_PlayerPrincessDressSkillData.Initialize(0);
		}

		if(friendPrincessDressSkillData != null)
		{
			m_FriendPrincessDressSkillData.Initialize(friendPrincessDressSkillData.DressItemId);
		}
		else
		{
			m_FriendPrincessDressSkillData.Initialize(0);
		}
	}

    public override void NotifyChangeEquip()
    {
        base.NotifyChangeEquip();

        BriterenAvatarAdditionalData additionalData = this.myAvatar.GetAvatarAdditionalData();
        if(additionalData != null)
        {
            // Copies entry by entry up to this unit's own array length. Empty names from the
            // avatar keep the current skill name at that index.
            for(int i = 0; i < this.normalSkillNames.Length; i++)
            {
                string skillName = additionalData.normalSkillNames[i];
                if (string.IsNullOrEmpty(skillName))
                {
                    continue;
                }
                this.normalSkillNames[i] = skillName;
            }
        }
    }

}
