/*
 * Redirects this character's normal and tap skills to enhanced versions while a configured special
 * weapon is equipped. IsEquippingSpecialWeapon makes that decision, and GoNormalSkill, GoTapSkill
 * and subclasses all call it. The enhanced skills' asset bundles are added alongside the base
 * ones, so they are loaded whether or not the weapon is worn. Battle init, preview restart, next
 * wave, load and equip change each call SetEquipSkinRenderers, an empty hook that subclasses fill
 * in to show or hide weapon meshes. It also optionally suppresses the out check during skills,
 * grants a stage-only attack buff, resets the costume when a skill stops, and provides a WaitTime
 * coroutine that pauses during hit stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Goe7SinPlayerBattleController : GoeFlightPlayerBattleController
{
    [SerializeField]
    private int specialWeaponID;
    [SerializeField]
    private bool equipSpecialWeapon;
    [SerializeField]
    private bool noOutOnSkill;
    [SerializeField]
    private bool initCostumeAfterRouletteWait;

    [SerializeField]
    [Header("7つの大罪コラボキャラ設定")]
    private bool is7DeadlySinMember = true;
    [SerializeField]
    private string[] exNormalSkillNames = new string[5] ;
    [SerializeField]
    private string[] exTapSkillNames = new string[5] ;
    [SerializeField]
    private string initCostumeName = "init";

    /// <summary>
    /// Gets the asset bundle names.
    /// </summary>
    /// <param name="abnames">Abnames.</param>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        // 強化必殺スキルのAsetBundle追加
        for (int i = 0; i < exNormalSkillNames.Length; i++)
        {
            abnames.Add(exNormalSkillNames[i]);
        }
        // 強化タップスキルのAsetBundle追加
        for (int i = 0; i < exTapSkillNames.Length; i++)
        {
            abnames.Add(exTapSkillNames[i]);
        }
    }
    /// <summary>
    /// ステータス変化
    /// </summary>
    /// <param name="oldmode">旧ステータス</param>
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        base.battleChangeMode(oldmode);
        // When noOutOnSkill is false, disableOutCheck keeps whatever value the base class left.
        if (noOutOnSkill)
        {
            // 必殺・通常スキル中はDisableする
            if (nowMode == NorvaLix.CharaMode.TapSkill || nowMode == NorvaLix.CharaMode.SecondSkill)
            {
                disableOutCheck = true;
            }
            else
            {
                disableOutCheck = false;
            }
        }
    }

    /// <summary>
    /// 強化武器を装備しているか
    /// </summary>
    /// <returns></returns>
    public bool IsEquippingSpecialWeapon()
    {
        // When azz is true, the inspector flag alone decides and no item lookup happens.
        if (azz)
        {
            return equipSpecialWeapon;
        }

        // The inspector flag forces the enhanced skills whatever item is actually worn.
        if (equipSpecialWeapon)
        {
            return true;
        }

        // An ID of zero or below can never match an item, so the lookup is skipped.
        if (specialWeaponID <= 0)
            return false;

        if (GoeUserStatusManager.Instance == null)
            return false;

        int itemId = 0;
        // Outside Game battles, the previewed item stands in for the equipped one.
        if (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game)
        {
            itemId = GetEquipWeaponItemId();
        }
        else
        {
            itemId = NorvaLixManager.Instance.preViewEquipItemID;
        }

        // For example, with specialWeaponID 3001 and a Game battle where GetEquipWeaponItemId
        // returns 3001, the result is true; if it returns 0, the result is false.
        if (itemId == specialWeaponID)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 強化必殺スキルを実行する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="isMain"></param>
    public override void GoNormalSkill(int index, bool isMain)
    {
        if (IsEquippingSpecialWeapon())
        {
            // The enhanced skill is fired directly with the same index, and isMain is not used on
            // this path.
            GoDirectSkill(exNormalSkillNames[index], true, false);
        }
        else
        {
            base.GoNormalSkill(index, isMain);
        }
    }
    /// <summary>
    /// 強化タップスキルを実行する
    /// </summary>
    /// <param name="index"></param>
    public override void GoTapSkill(int index)
    {
        if (IsEquippingSpecialWeapon())
        {
            GoDirectSkill(exTapSkillNames[index], true, false);
        }
        else
        {
            base.GoTapSkill(index);
        }
    }
    /// <summary>
    /// バトルの初期化処理
    /// </summary>
    /// <returns></returns>
    public override IEnumerator NotifyBattleInitialize()
    {
        // The meshes are set before the base initialization coroutine is handed back to the
        // caller.
        SetEquipSkinRenderers();

        return base.NotifyBattleInitialize();
    }
    /// <summary>
    /// スキルプレビュー再開
    /// </summary>
    public override void RestartSkillPreView()
    {
        base.RestartSkillPreView();

        SetEquipSkinRenderers();
    }
    /// <summary>
    /// ネクスト開始前通知
    /// </summary>
    public override void NortifySetupNextWaveState()
    {
        base.NortifySetupNextWaveState();

        SetEquipSkinRenderers();
    }
    /// <summary>
    /// ロード完了通知
    /// </summary>
    public override void NortifyLoaded()
    {
        base.NortifyLoaded();

        SetEquipSkinRenderers();
    }
    /// <summary>
    /// 装備変更通知
    /// </summary>
    public override void NotifyChangeEquip()
    {
        base.NotifyChangeEquip();

        SetEquipSkinRenderers();
    }
    /// <summary>
    /// メッシュの表示処理
    /// </summary>
    protected virtual void SetEquipSkinRenderers()
    {
    }
    /// <summary>
    /// 特性バフを返す
    /// </summary>
    /// <returns></returns>
    public override BriterenNpcBuff GetSpecialBuffAbility()
    {
        // The buff is produced only for members on a SevenSinRedDemon stage; in every other case
        // the result is null.
        if (NorvaLixManager.Instance != null && is7DeadlySinMember)
        {
            BriterenWaveStage waveStage = NorvaLixManager.Instance.GetWaveStageScr();
            if (waveStage != null && waveStage.battleStageType == NorvaLix.BattleStageType.SevenSinRedDemon)    // イベントグラビたけしのふれあい城でのみ発動
            {
                BriterenNpcBuff attackUp = new BriterenNpcBuff(BriterenNpcBuff.Types.SevenSinAttackToRedDemon, 0);
                attackUp.JobID = GetJob();
                // This flag is set so the buff also counts as a character NPC enhancement.
                attackUp.charaNpcFlag = true;    // 強制的にキャラNPC強化を付ける

                return attackUp;
            }
        }

        return null;
    }

    /// <summary>
    /// Counts down only on frames where the skill manager is not in hit stop, so hit stop lengthens
    /// the real wait. A time of zero or less ends without yielding.
    /// </summary>
    protected IEnumerator WaitTime(float time)
    {
        while(time > 0)
        {
            yield return new WaitForEndOfFrame();
            // Each loop yields before it subtracts, so a 1.0 second wait at 60 fps takes about 60
            // frames without hit stop.
            if(!mySkillManager.IsHitStop())
            {
                time -= Time.deltaTime;
            }
        }
    }

    public override void StopSkill()
    {
        base.StopSkill();
        if(initCostumeAfterRouletteWait)
        {
            // The costume goes back to initCostumeName only in the four modes listed; in any other
            // mode the skill costume stays.
            switch(nowMode)
            {
                case NorvaLix.CharaMode.Set:
                case NorvaLix.CharaMode.Pull:
                case NorvaLix.CharaMode.ShotWait:
                case NorvaLix.CharaMode.RouletteWait:
                    myAvatar.ChangeCostume(initCostumeName);
                    break;
            }
        }

    }

}
