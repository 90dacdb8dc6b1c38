/*
 * Player controller with a chance-based shield that cuts a hit to 1 damage and plays a shield
 * skill, plus a revive controller. The level index, skillLevel − 1 clamped to 0..4, picks entries
 * from ultShieldRates and reviveCounts. The roll in execDamage sets isRunUltShield, and
 * getDamageSkillName then uses that flag up to play ultShieldSkillName instead of the normal
 * damage skill. The revival count is saved and restored through NorvaLixResume under key +
 * "revival_count".
 */
using System.Collections;
using UnityEngine;
[AddComponentMenu("CalveFen/Battle/Player/PC5017BattleController")]
public class GoeLingYaoPlayerBattleController : BriterenHagarenBattleController {

    private bool isRunUltShield = false;

    [Header("最強の盾関連設定")]
    [SerializeField]
    private int[] ultShieldRates = new int[5];
    [SerializeField]
    private string ultShieldSkillName = string.Empty;

    [Header("復活関連設定")]
    [SerializeField]
    private GoeReviveController reviveController = new GoeReviveController();
    /// <summary>
    /// Revival count for each level index, passed to the revive controller by InitBattleStart.
    /// </summary>
    [SerializeField]
    private int[] reviveCounts = new int[5];

    /// <summary>
    /// ultShieldSkillName is added even when empty, followed by the revive controller's bundle
    /// names.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        abnames.Add(ultShieldSkillName);

        abnames.AddRange(reviveController.GetAssetBundleNames());
    }

    protected override void Start() {
        base.Start();

        InitBattleStart();
    }

    protected override void Update()
    {
        base.Update();
        reviveController.UpdateProcess(this);
    }

    /// <summary>
    /// Runs after the base class. RouletteWait clears the shield flag for the new wave. TapSkill
    /// and SecondSkill turn off the out check, and every other mode turns it back on and re-enables
    /// gravity. Out resets the revival count to zero.
    /// </summary>
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode) {
        base.battleChangeMode(oldmode);

        switch(nowMode) {
        case NorvaLix.CharaMode.RouletteWait:
            InitEveryWave();
            break;
        }

        switch (nowMode)
        {
            case NorvaLix.CharaMode.TapSkill:
            case NorvaLix.CharaMode.SecondSkill:
                disableOutCheck = true;
                break;
            default:
                disableOutCheck = false;
                myRigidbody.useGravity = true;
                break;
        }

        switch (nowMode)
        {
            case NorvaLix.CharaMode.Out:
                reviveController.CurrentRevivalCount = 0;
                break;
        }
    }

    private void InitBattleStart()
    {
        // For example, skillLevel 3 gives index 2; a level of 0 or less gives 0, and anything
        // above 5 gives 4.
        int lv = skillLevel - 1;
        lv = Mathf.Clamp(lv, 0, 4);

        reviveController.SetParameters(reviveCounts[lv], 100);

        InitEveryWave();
    }

    private void InitEveryWave() {
        isRunUltShield = false;
    }

    /// <summary>
    /// The flag is cleared on every hit. The shield can trigger only when the sweets shield is off,
    /// reflection is allowed, and the attacker exists with an ID different from this unit's. On
    /// success the damage becomes 1 and the attribute damage 0 before the base class applies them.
    /// </summary>
    protected override GoeDamageData execDamage(NorvaLixController2 topAssailantBc, float alldamage,
                                                float attributeDamage, NorvaLix.PartsType damageTarget, Vector3 hitpos,
                                                bool weak, GoeCriticalData criticalData, bool damageBuffBreak,
                                                NorvaLix.BuffType blockBuffType, bool allowReflect, NorvaLixDamageGUI.AnimeType animeTypeDamageGUI,
                                                bool nonStopRevival, int modifiedHpPower) {

        // 毎ダメージごと初期化
        isRunUltShield = false;

        // 最強の盾
        if (!IsEnabledSweetsShield() && allowReflect && topAssailantBc && topAssailantBc.GetID() != GetID()) {
            if (CheckRunUltimateShield(skillLevel-1)) {
                isRunUltShield = true;
                alldamage = 1f;
                attributeDamage = 0f;
            }
        }
        return base.execDamage(topAssailantBc, alldamage, attributeDamage, damageTarget ,hitpos, weak, criticalData, damageBuffBreak,blockBuffType,allowReflect, animeTypeDamageGUI , nonStopRevival, modifiedHpPower);
    }

    private bool CheckRunUltimateShield(int skillLv) {
        // During the PreView battle state the shield always triggers.
        if (NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.PreView) {
            return true;
        }

        skillLv = Mathf.Clamp(skillLv, 0, 4);

        int per = ultShieldRates[skillLv];
        int rate = Random.Range(0, 100);
        if (rate < per)
            return true;
        return false;
    }

    /// <summary>
    /// If the shield flag is set, it is cleared, the shield skill is started, and an empty name is
    /// returned in place of the base damage skill name, so the shield plays once per shielded hit.
    /// </summary>
    protected override string getDamageSkillName(bool weak, bool damageBuffBreak,
                                                 NorvaLix.BuffType blockBuffType, NorvaLixController2 assailantBC) {
        if (isRunUltShield) {
            isRunUltShield = false;
            goSkill( ultShieldSkillName, false, false);
            return string.Empty;
        }
        return base.getDamageSkillName(weak, damageBuffBreak, blockBuffType, assailantBC);
    }


    /// <summary>
    /// Retry, continue and destroy all reapply the level-based revive settings and clear the shield
    /// flag.
    /// </summary>
    public override void NotifyBattleRetry()
    {
        base.NotifyBattleRetry();
        InitBattleStart();
    }

    public override void NotifyBattleContinue(bool powerUpFlag)
    {
        base.NotifyBattleContinue(powerUpFlag);
        InitBattleStart();
    }

    public override void NotifyBattleDestroy()
    {
        base.NotifyBattleDestroy();
        InitBattleStart();
    }

    /// <summary>
    /// Saves the current revival count under this key so that LateRecovery can restore it.
    /// </summary>
    public override void Resume(string key) {
        base.Resume(key);

        NorvaLixResume.Instance.SetInt(key + "revival_count", reviveController.CurrentRevivalCount);
    }

    public override void LateRecovery(string key) {
        base.LateRecovery(key);

        reviveController.CurrentRevivalCount = NorvaLixResume.Instance.GetInt(key + "revival_count");
    }

    public override GoeReviveController GetReviveController()
    {
        return reviveController;
    }
}
