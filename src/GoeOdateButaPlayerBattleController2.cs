/*
 * Player controller that turns a collision into a hit attack. Entering Shot or PreViewShot sets
 * collisionAttackFlag, and a collision then turns the character right, makes its rigidbody
 * kinematic and sets goHitAttack, once only. Entering HitSkill or TapSkill starts a coroutine that
 * waits out the running skill's intervalTime and then switches to DeadOut, and Out goes straight
 * on to DeadOut. Disabling and retrying stop that coroutine and clear waitForSkillFinish.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

// スキルマネージャ2.1.
[ExecuteInEditMode]
public class GoeOdateButaPlayerBattleController2 : BriterenPlayerBattleController2
{
	/// <summary>
	/// Seconds after modeStartTime before OnCollisionStay may trigger the attack.
	/// </summary>
	public float	groundCollisionLockTime = 0.1f;	//!<	地面に接触して得られる攻撃のロック時間.

	bool collisionAttackFlag = false;	//!<	攻撃フラグ.
    bool waitingScaleOut = false;       //!<    子机がスキルのアニメーションによって、スケールアウトできないので、フラグ管理して戻す.

	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);

		checkCollisionAttack();
	}

	protected override void OnCollisionStay(Collision collision)
	{
		base.OnCollisionStay(collision);

		// Stay contacts count only once the lock time has passed since the last mode change;
		// OnCollisionEnter has no such delay.
		if( Time.time >= modeStartTime + groundCollisionLockTime ){

			checkCollisionAttack();
		}

	}

	void checkCollisionAttack()
	{
		// goHitAttack keeps this from running twice. Modes that battleChangeMode does not list,
		// such as Standby, keep the flag's last value.
		if (!goHitAttack && collisionAttackFlag)
		{
			switch( nowMode ){
			case NorvaLix.CharaMode.Shot:
			case NorvaLix.CharaMode.Standby:
			case NorvaLix.CharaMode.PreViewShot:
				break;

			default:
				return;
			}

			//	敵の右に行くのでコチラを向かせる.
			SetDirMode( NorvaLix.DirMode.Right, true );

			// Stops the rigidbody from reacting to physics, so the character no longer hits other
			// objects.
			myRigidbody.isKinematic = true;	//	他のものに当たらなくする.

			goHitAttack = true;
		}
	}

    public override IEnumerator NotifyBattleInitialize()
    {
        waitForSkillFinish = false;

        return base.NotifyBattleInitialize();
    }

    public override void RecoveryAfter()
    {
        base.RecoveryAfter();

        // A character still on the field after recovery is forced to DeadOut and its avatar is
        // given back to the avatar manager.
        if( IsField() ){

        	SetNowMode( NorvaLix.CharaMode.DeadOut );

            GoeAvatarManager.Instance.RecycleAvatar(myAvatar);
        }

    }

    /// <summary>
    /// Ignores a request for the mode already set. It records modeStartTime, which the collision
    /// lock reads, and clears skill buffs: passing true for dead, out and lose modes, and false for
    /// Win. Then it runs the mode hooks.
    /// </summary>
    public override void SetNowMode( NorvaLix.CharaMode mode )
    {
    	if (nowMode == mode) { return; }

    	NorvaLix.CharaMode	oldmode = nowMode;
    	nowMode = mode;
    	modeStartTime = Time.time;

    	//! スキルバフを解除する.
    	switch (nowMode)
    	{
    	case NorvaLix.CharaMode.Dead:
    	case NorvaLix.CharaMode.Out:
    	case NorvaLix.CharaMode.DeadOut:
    	case NorvaLix.CharaMode.LoseAWave:

    		ResetAllSkillBuff( true );
    		break;

    	case NorvaLix.CharaMode.Win:

    		ResetAllSkillBuff( false );
    		break;
    	}

    	battleChangeMode( oldmode );
    }

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		switch (nowMode)
		{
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
			collisionAttackFlag = false;
			break;

		case NorvaLix.CharaMode.Shot:
		case NorvaLix.CharaMode.PreViewShot:
			collisionAttackFlag = true;
			break;

		case NorvaLix.CharaMode.HitSkill:
		case NorvaLix.CharaMode.TapSkill:

			//! スキルの演出が終わった際に自爆フラグを入れる.
			StartCoroutine( "WaitForSkillAndDie" );
			break;
		}

		// Out goes on to DeadOut through SetNowMode; DeadOut does not chain further, so this
		// happens only once.
		if (nowMode == NorvaLix.CharaMode.Out)
		{
			SetNowMode( NorvaLix.CharaMode.DeadOut );
		}
	}

	//! スキルの演出が終わった際に自爆フラグを入れる.
	IEnumerator WaitForSkillAndDie()
	{
		yield return new WaitForEndOfFrame();


		GoeSkill2 skill = mySkillManager.GetRunningSkill();

		// With no running skill, the coroutine ends and the character stays in the skill mode.
		if (skill == null) { yield break; }

		// Raised for the whole wait and lowered just before the switch to DeadOut.
		waitForSkillFinish = true;
		yield return new WaitForSeconds( skill.intervalTime );

		waitForSkillFinish = false;
		SetNowMode( NorvaLix.CharaMode.DeadOut );
	}

	public override void ResetData()
	{
		base.ResetData();
		collisionAttackFlag = false;
	}

	/// <summary>
	/// Restarting a preview resets the attack flag, makes the rigidbody non-kinematic again and
	/// sets alpha back to 1 at once.
	/// </summary>
	public override void RestartSkillPreView()
	{
		collisionAttackFlag = false;
		myRigidbody.isKinematic = false;
		SetAlphaAnimation(1.0f, 0.0f, false);
	}

	/// <summary>
	/// Skill level 1 maps to index 0.
	/// </summary>
	public override void GoHitSkill()
	{
		//	スキル発動.
		GoTapSkill( skillLevel - 1 );
	}

	/// <summary>
	/// Any damage notice sets up the same hit attack as a collision, whatever the mode, once per
	/// goHitAttack; base.notifyDamage is not called.
	/// </summary>
	protected override void notifyDamage(float alldamage, float turedamage, bool dead, bool weak)
	{
		if (!goHitAttack)
		{
			//	敵の右に行くのでコチラを向かせる.
			SetDirMode( NorvaLix.DirMode.Right, true );

			myRigidbody.isKinematic = true;	//	他のものに当たらなくする.

			goHitAttack = true;
		}
	}

    //! スケールアウト演出の開始.
    public override void StartBodyScalingOut(bool instant)
    {
        // Only an instant scale-out runs the base at once; otherwise waitingScaleOut defers it to
        // OnDisable.
        if( instant ){
        	base.StartBodyScalingOut(instant);
        }

        SetPowerUpSweets(false);

        waitingScaleOut = true;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Runs the deferred instant scale-out if a sweets power-up is still on or a scale-out is
        // pending.
        if( CheckPowerUpSweets() || waitingScaleOut ){

        	waitingScaleOut = false;

	        base.StartBodyScalingOut( true );
        }

        SetAlphaAnimation(1.0f, 0.0f, false);

        // Stopped by name, which matches the string StartCoroutine call, so a skill that is still
        // pending cannot switch this character to DeadOut later.
        StopCoroutine( "WaitForSkillAndDie" );
        waitForSkillFinish = false;
    }

    //! リトライ要請のゲームリスタートの件の通知.
    public override void NotifyBattleRetry()
    {
        base.NotifyBattleRetry();

        StopCoroutine( "WaitForSkillAndDie" );
        waitForSkillFinish = false;
    }
}
