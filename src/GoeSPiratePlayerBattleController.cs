/*
 * Player controller that picks skills through a critical system. While a skill runs, it turns off
 * its own collider and out-of-bounds check until the skill's end time. GoNormalSkill and
 * GoTapSkill call ReadyForSkill, choose the critical or plain skill name, then start
 * WaitAndCloseSkill, which blocks camera particles for the skill's duration before CloseSkill
 * restores everything. skillEndTime lets IsWaitForSkillFinish report that wait. After another
 * player's tap skill, this controller plays a level-indexed auto skill at that player's position
 * together with its own follow-up skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 覚醒空賊専用の振る舞いが必要なのでBaseクラスを継承させる。
public class GoeSPiratePlayerBattleController : GoeEvolvedPlayerBattleController
{
	// ヒットした際のスキル終了時間を取得用
	private float skillEndTime = 0f;

	[HideInInspector]
    [HeaderAttribute("覚醒空賊専用設定 ---------------------")]
    public string[] autoSkillName = new string[5];
	[HideInInspector]
	public string[] myAutoSKillName = new string[5];
	[HideInInspector]
    public string[] leftMyAutoSKillName = new string[5];

	[SerializeField]
	GoeCriticalSystem criticalSys = new GoeCriticalSystem();

    [SerializeField]
	string[] criticalShipSkillNames = new string[5];
    
	/// <summary>
	/// Adds all auto skill names without filtering, then the critical bundles if present, then the
	/// ship skill names.
	/// </summary>
	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		
		foreach(string name in autoSkillName)
            abnames.Add( name );
            
        foreach(string name in myAutoSKillName)
            abnames.Add( name );
            
        foreach(string name in leftMyAutoSKillName)
            abnames.Add( name );
		
		if(criticalSys.IsExistAssetBundle())
		{
			// 下記が存在していないようであれば処理を分ける
			abnames.AddRange(criticalSys.GetAssetBundleNames());
		}
		// ドカン船専用スキルの相殺
		for(int i = 0; i < criticalShipSkillNames.Length ; i++)
		{
            abnames.Add( criticalShipSkillNames[i] );
		}
	}

	public override IEnumerator NotifyBattleInitialize()
	{
		// Init runs when this method is called, before the caller iterates the base coroutine.
		Init();
		return base.NotifyBattleInitialize ();
	}

	private void Init()
	{
		CloseSkill();
		// Stops a pending close by name so it cannot fire after the reset; stopping by string only
		// matches coroutines started with the string overload, as they are here.
		base.StopCoroutine("WaitAndCloseSkill");

		// クリティカルシステム初期化
		criticalSys.Initialize(this);

		SetFromBodyData();
	}


    protected override void battleChangeMode (NorvaLix.CharaMode oldmode)
    {
		base.battleChangeMode (oldmode);

		if(!IsRunning())// 停止
		{
			base.StopCoroutine("WaitAndCloseSkill");
			CloseSkill();
		}
    }

	private void SetFromBodyData()
    {
		GoeAvatarBody body = myAvatar.GetAvatarBody();
		if(body == null)
			return;

		BriterenMagicaPlayerBodyData bodyData = body.GetComponent<BriterenMagicaPlayerBodyData>();
		if(bodyData == null)
			return;

		// Integer slot 0 of the body data becomes the extra critical power.
		criticalSys.SetAddCriticalPower(bodyData.GetIntData(0));
    }
	
	public override int GetAtkCriticalPower ()
	{
		return criticalSys.GetCriticalPower();
	}

    public override void GoHitSkill()
    {
        // Judged before the base hit skill, so that hit uses a fresh critical result.
        criticalSys.Judge();

        base.GoHitSkill();
    }

	public override void GoNormalSkill( int index, bool isMain)
	{		
		ReadyForSkill();
		string useSkillName = SelectUseSkillNames(false, index);
		goSkill( useSkillName, isMain, false );
		// Read right after goSkill to get the skill just started; null means nothing started, so
		// the collider and checks are restored at once.
		GoeSkill2 runningSkill = mySkillManager.GetRunningSkill();
		if(runningSkill == null)
		{
			CloseSkill(); // スキルが動かなかった。
			return;
		}
		// Example: a skill with endTime 2 started at time 10 sets skillEndTime to 12, so
		// IsWaitForSkillFinish stays true until then.
		skillEndTime = Time.time + runningSkill.endTime;
		StartCoroutine("WaitAndCloseSkill", runningSkill.endTime);
	}

	public override void GoTapSkill( int index)
	{		
		ReadyForSkill();
		string useSkillName = SelectUseSkillNames(true, index);
		goSkill( useSkillName, true, false );
		adjustTapSkillCamera();
		GoeSkill2 runningSkill = mySkillManager.GetRunningSkill();
		if(runningSkill == null)
		{
			CloseSkill(); // スキルが動かなかった。
			return;
		}
		skillEndTime = Time.time + runningSkill.endTime;
		StartCoroutine("WaitAndCloseSkill", runningSkill.endTime);
		CloseHpPoint();
	}

	/// <summary>スキル開始準備（移動以外の操作を許可しない）</summary>
	private void ReadyForSkill()
	{
		SetColliderHit(false);
		// Undone by CloseSkill, either after the wait or immediately when no skill started.
		disableOutCheck = true;
	}

	private IEnumerator WaitAndCloseSkill(float keepTime)
	{
		// Camera particles are blocked for the same duration the coroutine then waits.
		NorvaLixManager.Instance.DisallowPlayCameraParticle(keepTime);
		yield return new WaitForSeconds(keepTime);
		CloseSkill();
	}

	/// <summary>スキル終了処理（移動以外の操作を許可）（設定戻し）</summary>
	private void CloseSkill()
	{
		NorvaLixManager.Instance.AllowPlayCameraParticle();
		NorvaLixManager.Instance.PlayCameraParticle(true);

		SetColliderHit(true);
		disableOutCheck = false;
	}

	private string SelectUseSkillNames(bool isTap, int index)
	{		
		criticalSys.Judge();
		string useSkillName = string.Empty;
		if(criticalSys.IsCritical())
		{
			// クリティカル中
			if(isTap)
			{
				// タップスキルだけある
				useSkillName = criticalSys.GetCriticalTapSkillName(index);
			}			
			else if(CheckRightDirection())
			{	
				// 右ノーマル
				useSkillName = criticalSys.GetCriticalNormalSkillName(index);
			}
			else
			{
				// 左ノーマル
				useSkillName = criticalSys.GetCriticalLeftNormalSkillName(index);
			}
		}
		else
		{
			
			// 無印
			if(isTap)
			{
				useSkillName = tapSkillNames[index];
			}			
			else if(CheckRightDirection())
			{
				useSkillName = normalSkillNames[index];
			}
			else
			{
				useSkillName = leftNormalSkillNames[index];
			}
		}

		return useSkillName;
	}

	// ヒットした玉を認識して判定に使用する
    public override void NotifySpawnedBullet( int bulletID )
    {
        base.NotifySpawnedBullet(bulletID);
		// クリティカルでなければ何もしない。
		if(!criticalSys.IsCritical())
		{
			return;
		}

        NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(bulletID);
        if(bc == null)
			return;

        GoeExBulletBattleController exbc = bc as GoeExBulletBattleController;
        if(exbc == null)
            return;
		if(exbc.GetTopOwnerID() != GetID())
			return;
		
		exbc.extraEnterSkillName = criticalShipSkillNames;
    }

	// Tapスキルを使ったキャラを待つ必要があるかを確認する
	public override bool IsWaitForSkillFinish ()
	{
		// Compares against the end time recorded when the last skill started. It starts at 0, so
		// there is no wait before the first skill.
		return ( Time.time < skillEndTime );
	}

	public override void NotifyTapSkillEnd( out bool needWait )
	{
		// Asks to wait whenever this character is in battle.
		needWait = IsBattle();
	}

	// カットインの後処理をする事で自身のスキルに切り替える
	public override IEnumerator ProcessAfterTapSKillEnd()
	{
		// Returns when no player is shooting or the shooter is this character, so the auto skill
		// only follows another player's tap skill.
		NorvaLixController2 bc = NorvaLixManager.Instance.NowShotPlayer;
		if(bc == null)
			yield break;
		if(bc.GetID() == GetID())
			yield break;

		// Example: skill level 0 or 1 picks slot 0, level 3 picks slot 2, and levels above the
		// array length clamp to the last slot.
		int index = Mathf.Clamp(skillLevel - 1, 0, autoSkillName.Length - 1);
		GameObject skillObj = GoDirectSkill( autoSkillName[index], false, bc.myTransform.position, bc.myTransform.rotation, 1f);// 相手と同じ位置

		string mySkillName = string.Empty;
		if(CheckRightDirection())
		{
			mySkillName = myAutoSKillName[index];
		}
		else
		{
			mySkillName = leftMyAutoSKillName[index];
		}

		GameObject mySkillObj = GoDirectSkill( mySkillName, true, false); // 自分
		// If either skill failed to start there is nothing to wait for, so the coroutine ends at
		// once.
		if(skillObj == null || mySkillObj == null)
			yield break;

		GoeSkill2 skill = skillObj.GetComponent<GoeSkill2>();
		GoeSkill2 mySkill = mySkillObj.GetComponent<GoeSkill2>();
		if(skill == null || mySkill == null)
			yield break;
		
		// 長い方に待たせる
		float waitTime = Mathf.Max(skill.intervalTime, mySkill.intervalTime);

		yield return new WaitForSeconds(waitTime);
	}

    public override void NotifyBattleRetry()
    {
        base.NotifyBattleRetry();
        Init();
    }

	public override void NotifyBattleDestroy()
	{
		base.NotifyBattleDestroy();
		Init();
	}

    public override void NotifySummonedByPrincessOrder()
    {
        // Being summoned resets state without calling the base.
        Init();
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void TestAutoSKill()
    {
        // Editor-only entry point; the Conditional attribute removes calls to it from builds
        // without UNITY_EDITOR.
        StartCoroutine("ProcessAfterTapSKillEnd");
    }
    
}
