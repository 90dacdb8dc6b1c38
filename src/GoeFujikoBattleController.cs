/*
 * Player controller that follows each tap or normal skill with a second attack. GoNormalSkill and
 * GoTapSkill record the type and index, run the base skill, and then StartFujikoAttack sets the
 * level to index + 1 and enters FirstAttack. FirstAttack starts a coroutine by name that polls
 * every frame until no skill is running. It then goes to SecondAttack, or to None if the battle
 * manager reports a general win or the battle has stopped. The second coroutine fires
 * secondAttackSkillNames[index], waits that skill's interval outside hit stop, and returns to
 * None. While the mode is not None, IsTapSkillInterval and Is2ndAttackMode report true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CalveFen/Battle/Player/FujikoBattleController")]
public class GoeFujikoBattleController : GoeLT3BattleController
{
    public enum FujikoAttackType
    {
        None = 0,
        TapSkill,
        NormalSkill,
    }

    public enum FujikoAttackMode
    {
        None = 0,
        FirstAttack,
        SecondAttack
    }

    [Header("不二子2nd攻撃行動")]
    public string[] secondAttackSkillNames;

    protected FujikoAttackType fujikoAttackType;
    protected int fujikoAttackSkillIndex;

    private FujikoAttackMode fujikoAttackMode;

    /// <summary>
    /// Level 1 before any attack and after every reset; StartFujikoAttack sets it to index + 1, so
    /// index 0 gives level 1.
    /// </summary>
    protected int fujikoAttackSkillLv = 1; //未初期の場合の強制LV1設定

 
    /// <summary>
    /// Appends every non-empty second-attack skill name after the base class's entries.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
        if (secondAttackSkillNames != null)
        {
            for (var i = 0; i < secondAttackSkillNames.Length; i++)
            {
                if (!string.IsNullOrEmpty(secondAttackSkillNames[i]))
                {
                    abnames.Add(secondAttackSkillNames[i]);
                }
            }
        }
    }

    /// <summary>
    /// Draws a cyan wire sphere of radius 2 at targetPos in the editor's scene view.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(targetPos , 2.0f);
    }

    public override void GoNormalSkill(int index, bool isMain)
    {
        fujikoAttackType = FujikoAttackType.NormalSkill;
        fujikoAttackSkillIndex = index;

        base.GoNormalSkill(index, isMain);

        StartFujikoAttack(FujikoAttackType.NormalSkill, index);
    }

    public override void GoTapSkill(int index)
    {
        fujikoAttackType = FujikoAttackType.TapSkill;
        fujikoAttackSkillIndex = index;

        base.GoTapSkill(index);

        StartFujikoAttack(FujikoAttackType.TapSkill, index);
    }

    public override void NotifyBattleRetry()
    {
        base.NotifyBattleRetry();

        resetFujikoData();
    }

    public override void NotifyBattleContinue(bool powerUpFlag)
    {
        base.NotifyBattleContinue(powerUpFlag);

        resetFujikoData();
    }

    public override void NotifyBattleDestroy()
    {
        base.NotifyBattleDestroy();

        resetFujikoData();
    }

    /// <summary>
    /// Ends hit stop and clears the fields to their defaults. It writes fujikoAttackMode directly,
    /// so unlike ChangeFujikoAttackMode it neither stops the coroutines nor resets direction and
    /// animation.
    /// </summary>
    private void resetFujikoData()
    {
        // NOTE:念のためリセット
        NotifyEndHitStop();

        StopFujikoAttack();

        fujikoAttackType = FujikoAttackType.None;
        fujikoAttackSkillIndex = 0;
        fujikoAttackSkillLv = 1;
        fujikoAttackMode = FujikoAttackMode.None;
    }

    protected void StartFujikoAttack(FujikoAttackType atkType, int index)
    {
        //コルーチン開始前にスキルレベルを確定する
        fujikoAttackSkillLv = (index + 1);

        ChangeFujikoAttackMode(FujikoAttackMode.FirstAttack);
    }

    public void StopFujikoAttack()
    {

    }

    /// <summary>
    /// Runs before the base class handles the change. Dead, Win, Lose, Transform, Out, DeadOut and
    /// LoseAWave also stop both attack coroutines; RouletteWait and None only reset the data.
    /// </summary>
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        switch (nowMode) {
        case NorvaLix.CharaMode.RouletteWait:
        case NorvaLix.CharaMode.None:
            resetFujikoData();
            break;
        case NorvaLix.CharaMode.Dead:
        case NorvaLix.CharaMode.Win:
        case NorvaLix.CharaMode.Lose:
        case NorvaLix.CharaMode.Transform:
            stopAttackCoroutine();
            StopFujikoAttack();
            resetFujikoData();
            break;
        case NorvaLix.CharaMode.Out:
        case NorvaLix.CharaMode.DeadOut:
        case NorvaLix.CharaMode.LoseAWave:
            stopAttackCoroutine();
            StopFujikoAttack();
            resetFujikoData();
            break;
        }
        base.battleChangeMode(oldmode);
    }

    /// <summary>
    /// Both coroutines are stopped before any new one starts, so at most one runs at a time. They
    /// are started and stopped by string name, and StopCoroutine by name only matches coroutines
    /// started this way. None puts direction back to forward with enemy targeting and stops the
    /// skill animation.
    /// </summary>
    private void ChangeFujikoAttackMode(FujikoAttackMode newmode)
    {
        fujikoAttackMode = newmode;
        
        stopAttackCoroutine();

        var coroutineName = (string)null;
        switch (newmode)
        {
            case FujikoAttackMode.None:
                ResetDirLockTime();
                SetDir(myTransform.forward);
                SetDirMode(NorvaLix.DirMode.TargetEnemy, false);
                StopSkillAnimation(false);
                break;
            case FujikoAttackMode.FirstAttack:
                coroutineName = "startFujikoAttackFirst";
                break;
            case FujikoAttackMode.SecondAttack:
                coroutineName = "startFujikoAttackSecond";
                break;
        }
        if (coroutineName != null)
        {
            StartCoroutine(coroutineName);
        }
    }


    private void stopAttackCoroutine()
    {
        StopCoroutine("startFujikoAttackFirst");
        StopCoroutine("startFujikoAttackSecond");
    }

    /// <summary>
    /// Reports an interval for the whole time the first or second attack is pending.
    /// </summary>
    protected override bool IsTapSkillInterval()
    {
        if (fujikoAttackMode != FujikoAttackMode.None)
        {
            return true;
        }
        return false;
    }

    public override bool Is2ndAttackMode()
    {
        if (fujikoAttackMode != FujikoAttackMode.None)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks every frame at end of frame. If the battle stops, it returns to None and exits; once
    /// no skill is running, it leaves the loop.
    /// </summary>
    private IEnumerator startFujikoAttackFirst()
    {
        while (true)
        {
            if (!IsBattle())
            {
                ChangeFujikoAttackMode(FujikoAttackMode.None);
                yield break;
            }
            else if (!mySkillManager.CheckSkillRun())
            {
               break;
            }
            yield return new WaitForEndOfFrame();
        }

        // On a general win the second attack is skipped.
        if (NorvaLixManager.Instance.CheckWinGeneral())
        {
            ChangeFujikoAttackMode(FujikoAttackMode.None);
        }
        else
        {
            ChangeFujikoAttackMode( FujikoAttackMode.SecondAttack);
        }
    }

    /// <summary>
    /// The second skill runs with this unit's current attack power, attribute, critical power and
    /// hit rate. The mode returns to None right away if the skill is missing or returns no
    /// GoeSkill2 component.
    /// </summary>
    private IEnumerator startFujikoAttackSecond()
    {
        var secondSkillName = (string)null;
        if (secondAttackSkillNames != null && fujikoAttackSkillIndex >= 0 && fujikoAttackSkillIndex < secondAttackSkillNames.Length)
        {
            secondSkillName = secondAttackSkillNames[fujikoAttackSkillIndex];
        }
        if (!string.IsNullOrEmpty(secondSkillName))
        {
            var subAtkObj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), secondSkillName,
                                                              GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower() , GetAtkHitRitu() );
            if (subAtkObj != null)
            {
                var subAtkScript = subAtkObj.GetComponent<GoeSkill2>();
                if (subAtkScript != null)
                {
                    // waitTime does not count frames spent in hit stop, so the interval stretches
                    // by any hit stop.
                    yield return StartCoroutine(waitTime(subAtkScript.intervalTime));
                }
            }
        }

        ChangeFujikoAttackMode(FujikoAttackMode.None);
    }
}
