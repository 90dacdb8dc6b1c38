/*
 * Gives a player character a separate battle flow while a special weapon is equipped; without it,
 * the mode, skill, damage and scaling overrides defer to the base controller. With the weapon,
 * leaving Shot mode fires one N2 attack skill chosen by skill level, and hit and tap skills are
 * redirected to that same attack. Collisions or received damage then start the hit attack.
 * SetNowMode records the mode and its start time, then battleChangeMode sets collisionAttackFlag,
 * which the collision checks read. The n2done flag limits the N2 attack to one per enable cycle
 * until OnDisable clears it.
 */
using UnityEngine;
using System.Collections;

public class GoeEva0thPlayerBattleController : BriterenEvaPlayerBattleController
{
	public string N2ShotSkillName;
	/// <summary>
	/// GoN2AttackSkill clamps its index to 0..4 before indexing this array, so five entries are
	/// expected; every entry is also added as an asset bundle name.
	/// </summary>
	public string[] N2AttackSkillName = new string[5];

	[SerializeField]
	private float groundCollisionLockTime = 0.1f;
	[System.NonSerialized]
	private bool n2done = false;

	/// <summary>
	/// True only after entering Shot or PreViewShot under the special weapon; gates the
	/// collision-triggered hit attack.
	/// </summary>
	private bool collisionAttackFlag = false;

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(N2ShotSkillName);
		foreach (var item in N2AttackSkillName) {
			abnames.Add(item);
		}
	}
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		// Passes true so the scale-out reaches the base even with the special weapon, which skips
		// non-instant scale-outs.
		if(CheckPowerUpSweets()){
			StartBodyScalingOut(true);
		}


		if(IsEquippingSpecialWeapon()){
			// Restores the skill wait and the collider hits that GoN2AttackSkill switched off.
			waitForSkillFinish = false;
			SetColliderHit(true);
		}

		n2done = false;

	}

	protected override void Start()
	{
		base.Start();


		forceRestoreNextWave = IsEquippingSpecialWeapon();
	}

	public override void GoShotSkill()
	{
		string skillname = string.Empty;
		if(IsEquippingSpecialWeapon()){
			skillname = N2ShotSkillName;
		}else{
			skillname = shotSkillName;
		}
		goSkill(skillname,true);
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);


		// Contacts in the first groundCollisionLockTime seconds of a mode are skipped; both Enter
		// and Stay use the same check.
		if(Time.time >= modeStartTime+groundCollisionLockTime ){
			checkCollisionAttack();
		}
	}
	protected override void OnCollisionStay(Collision collision)
	{
		base.OnCollisionStay(collision);

		if(Time.time >= modeStartTime+groundCollisionLockTime ){
			checkCollisionAttack();
		}
	}


	private void checkCollisionAttack(){
		if(!IsEquippingSpecialWeapon()){
			return;
		}
		
		// Only Shot, Standby and PreViewShot allow the collision hit attack; any other mode
		// returns without change.
		if(!goHitAttack && collisionAttackFlag){
			switch(nowMode){
			case NorvaLix.CharaMode.Shot:
			case NorvaLix.CharaMode.Standby:
			case NorvaLix.CharaMode.PreViewShot:
				break;
			default:
				return;
			}
			
			// Faces right and makes the rigidbody kinematic so physics stops moving it, then marks
			// the hit attack as started so later contacts do nothing.
			SetDirMode(NorvaLix.DirMode.Right,true);
			myRigidbody.isKinematic = true;
			
			goHitAttack = true;	
		}
	}
	
	public override void SetNowMode(NorvaLix.CharaMode mode)
	{
		if(!IsEquippingSpecialWeapon()){
			base.SetNowMode(mode);
			return;
		}
		
		
		// Re-entering the current mode is ignored, so modeStartTime and the buff reset do not run
		// again.
		if (nowMode == mode) {
			return;
		}
		
		NorvaLix.CharaMode oldMode = nowMode;
		
		nowMode = mode;
		modeStartTime = Time.time;
		switch (nowMode) {
		case NorvaLix.CharaMode.Dead:
		case NorvaLix.CharaMode.Out:
		case NorvaLix.CharaMode.DeadOut:
		case NorvaLix.CharaMode.LoseAWave:
			// Ending modes reset buffs with true, while Win resets them with false.
			ResetAllSkillBuff(true);
			break;
		case NorvaLix.CharaMode.Win:
			ResetAllSkillBuff(false);
			break;
		}
		battleChangeMode(oldMode);
	}
	
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		if(!IsEquippingSpecialWeapon()){
			base.battleChangeMode(oldmode);
			return;
		}


		
		base.battleChangeMode(oldmode);
		
		// Leaving Shot fires the N2 attack once; skillLevel 3 selects N2AttackSkillName[2].
		if(!n2done && oldmode == NorvaLix.CharaMode.Shot){
			GoN2AttackSkill(skillLevel-1);
		}

		switch (nowMode) {
			case NorvaLix.CharaMode.None:
			case NorvaLix.CharaMode.Enter:
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.ShotWait:
			case NorvaLix.CharaMode.Dead:
			case NorvaLix.CharaMode.Out:
			case NorvaLix.CharaMode.Win:
			case NorvaLix.CharaMode.Lose:
		case NorvaLix.CharaMode.RouletteWait:
		case NorvaLix.CharaMode.DeadOut:
		case NorvaLix.CharaMode.Sleep:
		case NorvaLix.CharaMode.LoseAWave:
		case NorvaLix.CharaMode.PreViewSet:
		case NorvaLix.CharaMode.Resurrection:
			collisionAttackFlag = false;
			break;
			case NorvaLix.CharaMode.Shot:
		case NorvaLix.CharaMode.PreViewShot:
			collisionAttackFlag = true;
			break;
			case NorvaLix.CharaMode.HitSkill:
		case NorvaLix.CharaMode.TapSkill:
			// SetNowMode re-enters this method with DeadOut, which clears collisionAttackFlag
			// before this call continues.
			SetNowMode( NorvaLix.CharaMode.DeadOut );
			break;
		}


		if(nowMode == NorvaLix.CharaMode.PreViewSet){
			SetPreViewSet();
		}


		if (nowMode == NorvaLix.CharaMode.Out) {
			SetNowMode (NorvaLix.CharaMode.DeadOut);
		}
		
	}
	public override void ResetData()
	{
		base.ResetData();
		
		collisionAttackFlag = false;
		
		
	}
	
	
	
	public override void GoHitSkill() {
		if(IsEquippingSpecialWeapon()){
			// Uses the level-based N2 attack, which does nothing if it already fired.
			GoN2AttackSkill(skillLevel-1);
			return;
		}
		base.GoHitSkill();
	}
	public override void GoTapSkill(int index) {
		if(IsEquippingSpecialWeapon()){
			GoN2AttackSkill(index);
			return;
		}
		base.GoTapSkill(index);
	}
	
	
	
	private void GoN2AttackSkill(int index){
		if(n2done)return;//念のため
		
		n2done = true;
		// With skillLevel 7, the index 6 becomes 4; a negative index becomes 0.
		index = Mathf.Clamp(index,0,4);
		goSkill(N2AttackSkillName[index],true);
		// Collider hits stay off and waitForSkillFinish stays set until OnDisable restores them.
		SetColliderHit(false);
		waitForSkillFinish = true;
	}
	
	protected override void notifyDamage(float alldamage, float turedamage, bool dead, bool weak)
	{
		if(!IsEquippingSpecialWeapon()){
			base.notifyDamage(alldamage,turedamage,dead,weak);
			return;
		}
		
		
		// Base damage handling is skipped; damage only starts the hit attack, and only once.
		if(!goHitAttack){
			SetDirMode(NorvaLix.DirMode.Right,true);
			myRigidbody.isKinematic = true;
			
			goHitAttack = true;	
		}
		
	}
	
	
	public override void StartBodyScalingOut(bool instant)
	{
		if(!IsEquippingSpecialWeapon()){		
			base.StartBodyScalingOut(instant);
			return;
		}

		
		// Only an instant scale-out reaches the base; a gradual one is dropped while the weapon is
		// equipped.
		if(instant){
			base.StartBodyScalingOut(instant);
		}
	}
	

	public void InitPreViewN2(){
		myAvatar.SetSkillAnimation ("idle2", WrapMode.Loop, 0.0f);
	}
	
	private void SetPreViewSet(){
		myAvatar.SetSkillAnimation ("idle2", WrapMode.Loop, 0.0f);
		
	}
	
	public override void RestartSkillPreView()
	{
		// Undoes the hit attack's flag and kinematic lock without calling the base.
		collisionAttackFlag = false;
		myRigidbody.isKinematic = false;
	}
}
