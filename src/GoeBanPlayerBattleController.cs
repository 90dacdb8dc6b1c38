/*
 * A Goe7Sin character that brings itself back to life. If it is in Dead mode at turn end,
 * ExecReviveSkill runs: it removes any leftover Resurrection buff, plays the revive skill, and
 * waits for the skill's endTime. It then revives through its own GoeReviveController, returns to
 * Standby, waits reviveIntervalTime, adds a battle turn and resets. doRevive is set from the start
 * of the revive until Init, and WaitForTurnEndProcess holds the turn flow on it for up to five
 * seconds. Going Out strips Steal buffs that carry this character's ID and turns off the forced
 * restore for the next wave. Init runs at start, retry, destroy, initialize and continue.
 */
using System.Collections;
using UnityEngine;

public class GoeBanPlayerBattleController : Goe7SinPlayerBattleController
{
    [SerializeField]
    private string reviveSkillName;
    private bool doRevive;

    [SerializeField]
    private float reviveIntervalTime = 1.0f;

    /// <summary>
    /// Used only inside this class; GetReviveController returns null, so callers of that method
    /// never get this instance.
    /// </summary>
    GoeReviveController reviveController = new GoeReviveController();

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        abnames.Add(reviveSkillName);
    }


    protected override void Start()
    {
        base.Start();

        Init();
    }


    private void Init()
    {
        doRevive = false;
        // SetOutMode applies the same parameters again.
        reviveController.SetParameters(1, 100);
        forceRestoreNextWave = true;
    }

    public override void NotifyTurnEnd()
    {
        // The base turn-end handling is not called; this override acts only in Dead mode.
        if(nowMode == NorvaLix.CharaMode.Dead)
        {
            StartRevive();
        }
    }

    private void StartRevive()
    {
        doRevive = true;
        // Started by name, so the string must match the coroutine method name.
        StartCoroutine("ExecReviveSkill");
    }

    private IEnumerator ExecReviveSkill()
    {
        //レイズビートル演出による蘇生の際、補正によって0HPへのダメージが発生し、それをノーダメージに変換してしまう事があったので、
        //もし残っていた場合は先に解除してしまうように対応
        DeleteSkillBuff(NorvaLix.BuffType.Resurrection, false);

        var sObj = GoDirectSkill(reviveSkillName, true, false);

        // If either early exit is taken, doRevive stays true, so WaitForTurnEndProcess waits until
        // its five second limit.
        if (sObj == null)
        {
            yield break;
        }

        var skill = sObj.GetComponent<GoeSkill2>();
        if (skill == null)
        {
            yield break;
        }

        // Hit stop frames do not count toward this wait, as WaitTime skips them.
        float waitTime = skill.endTime;
        yield return StartCoroutine(WaitTime(waitTime));

        //蘇生処理
        reviveController.Revive(this);
        // The revive and UpdateProcess run before the mode goes back to Standby with collision on
        // and invincibility off.
        reviveController.UpdateProcess(this);

        ChangeRevivedState();

        if (reviveIntervalTime > 0)
        {
            yield return StartCoroutine(WaitTime(reviveIntervalTime));
        }
        EndRevive();
    }


    /// <summary>
    /// 通常状態に変更する。
    /// </summary>
    private void ChangeRevivedState()
    {
        SetNowMode(NorvaLix.CharaMode.Standby);
        SetColliderHit(true);
        SetMuteki(false);
    }

    private void EndRevive()
    {
        // Init clears doRevive here, which lets WaitForTurnEndProcess finish.
        AddBattleTurn();
        Init();
    }

    /// <summary>
    /// 蘇生コントロール取得
    /// </summary>
    /// <returns>蘇生コントロール</returns>
    public override GoeReviveController GetReviveController()
    {
        return null;
    }

    /// <summary>
    /// ターン終了時処理待ち
    /// </summary>
    /// <returns></returns>
    public override IEnumerator WaitForTurnEndProcess()
    {
        // For example, if it starts at Time.time 10, it stops waiting after 15 even if doRevive is
        // still true.
        var limitTime = Time.time + 5.0f;

        while (doRevive)
        {
            yield return new WaitForEndOfFrame();

            if (Time.time > limitTime)
            {
                break;
            }
        }
    }

    /// <summary>
    /// ステータス変化メッセージ
    /// </summary>
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        base.battleChangeMode(oldmode);
        if(nowMode == NorvaLix.CharaMode.LoseAWave)
        {
            RemoveStealBuff();
        }
        else if (nowMode == NorvaLix.CharaMode.Out || nowMode == NorvaLix.CharaMode.DeadOut)
        {
            // Once the character is fully out, the next wave no longer forces a restore.
            forceRestoreNextWave = false;

        }
    }

    public override void SetOutMode(bool deadHeart)
    {
        base.SetOutMode(deadHeart);
        RemoveStealBuff();
        doRevive = false;
        forceRestoreNextWave = false;
        reviveController.SetParameters(1, 100);
    }

    private void RemoveStealBuff()
    {
        ArrayList enemyBC = NorvaLixManager.Instance.enemyUnits;

        if (enemyBC == null)
        {
            return;
        }

        // For each enemy, this character's ID is removed from its Steal buff. For example, with
        // three sources the repeatCount drops to 2; when no sources remain, the buff is removed
        // from buffStatus.
        for(int i = 0; i < enemyBC.Count; ++i)
        {
            if(enemyBC[i] == null)
            {
                continue;
            }

            var bc = enemyBC[i] as NorvaLixController2;

            var buff = bc.GetBuff(NorvaLix.BuffType.Steal);
            if(buff == null)
            {
                continue;
            }


            if(!buff.sourceCharaIDList.Contains(GetID()))
            {
                continue;
            }

            buff.sourceCharaIDList.Remove(GetID());
            if(buff.sourceCharaIDList.Count == 0)
            {
                bc.buffStatus.Remove(buff);
            }
            else
            {
                buff.repeatCount = buff.sourceCharaIDList.Count;
            }
        }
    }

    /// <summary>
    /// ドロップアイテムが戦闘後に落ちてくる演出のアセット名を返す。
    /// </summary>
    /// <returns>ドロップアイテム演出アセット名(完全に死んだ時のみ)</returns>
    public override string GetDeadDropItemAssetName()
    {
        // Only the Out mode returns the base drop asset; DeadOut and every other mode return an
        // empty name.
        if(nowMode == NorvaLix.CharaMode.Out)
        {
            return base.GetDeadDropItemAssetName();
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// バトルのリトライ前の後処理をする
    /// </summary>
    public override void NotifyBattleRetry()
    {
        base.NotifyBattleRetry();

        Init();
    }
    /// <summary>
    /// バトルの破棄前の後処理をする
    /// </summary>
    public override void NotifyBattleDestroy()
    {
        base.NotifyBattleDestroy();

        Init();
    }
    /// <summary>
    /// バトルの開始時の処理をする
    /// </summary>
    /// <returns></returns>
    public override IEnumerator NotifyBattleInitialize()
    {
        // Init runs before the base initialization coroutine is returned.
        Init();
        return base.NotifyBattleInitialize();
    }

    /// <summary>
    /// バトルコンティニュー処理
    /// </summary>
    /// <param name="powerUpFlag">パワーアップ使用フラグ</param>
    public override void NotifyBattleContinue(bool powerUpFlag)
    {
        base.NotifyBattleContinue(powerUpFlag);

        Init();
    }

}
