/*
 * Routes skill choice through an optional GoeSpecialWeaponData component on the same object. When
 * that component exists and reports the special weapon equipped for this controller, its tap,
 * attack and step skills replace the inherited ones, and the base is used when the override name
 * is empty or the step entry is missing or disabled. The component is fetched in Awake and again
 * while asset bundle names are gathered, and its bundle names are appended to that list. In a
 * MagiYorishiro wave stage the special buff becomes a suicide-attack buff, and leaving the field
 * stops any running skill.
 */
using System.Collections;

public class GoeMagiPlayerBattleController : BriterenPlayerBattleController2
{
    protected GoeSpecialWeaponData SpecialWeaponData { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        SpecialWeaponData = GetComponent<GoeSpecialWeaponData>();
    }

    protected override void getAssetBundleNames(ArrayList assetBundleNames)
    {
        base.getAssetBundleNames(assetBundleNames);
        // With a null list nothing is added and the component is not fetched again here.
        if (assetBundleNames != null)
        {
            // Fetched again here instead of relying on the Awake result, so the property is set
            // whenever bundle names are gathered.
            SpecialWeaponData = GetComponent<GoeSpecialWeaponData>();
            if (SpecialWeaponData != null)
            {
                assetBundleNames.AddRange(SpecialWeaponData.GetAssetBundleNames());
            }
        }
    }

    protected override string GetTapSKillName(int useSkillIndex)
    {
        // Example: if the weapon data returns an empty name for index 2, the inherited tap skill
        // for index 2 is used.
        if (SpecialWeaponData != null && SpecialWeaponData.IsEquippedSpecialWeapon(this))
        {
            string tapSKillName = SpecialWeaponData.GetTapSKillName(useSkillIndex);
            if (!string.IsNullOrEmpty(tapSKillName))
            {
                return tapSKillName;
            }
        }
        return base.GetTapSKillName(useSkillIndex);
    }

    protected override string GetNormalSkillName(int useSkillIndex)
    {
        if (SpecialWeaponData != null && SpecialWeaponData.IsEquippedSpecialWeapon(this))
        {
            string attackSKillName = SpecialWeaponData.GetAttackSKillName(useSkillIndex);
            if (!string.IsNullOrEmpty(attackSKillName))
            {
                return attackSKillName;
            }
        }
        return base.GetNormalSkillName(useSkillIndex);
    }

    public override void GoForwardStepSkill()
    {
        // All four checks must pass; a missing or disabled forward step entry falls back to the
        // inherited step skill.
        if (SpecialWeaponData != null && SpecialWeaponData.IsEquippedSpecialWeapon(this) && SpecialWeaponData.ForwardStepSkillData != null && SpecialWeaponData.ForwardStepSkillData.Enabled)
        {
            goSkill(SpecialWeaponData.ForwardStepSkillData.StepSkillName, true, false);
        }
        else
        {
            base.GoForwardStepSkill();
        }
    }

    public override void GoBackStepSkill()
    {
        if (SpecialWeaponData != null && SpecialWeaponData.IsEquippedSpecialWeapon(this) && SpecialWeaponData.BackStepSkillData != null && SpecialWeaponData.BackStepSkillData.Enabled)
        {
            goSkill(SpecialWeaponData.BackStepSkillData.StepSkillName, true, false);
        }
        else
        {
            base.GoBackStepSkill();
        }
    }

    public override BriterenNpcBuff GetSpecialBuffAbility()
    {
        // Evaluated on each call, so the returned buff follows the current wave stage.
        if (NorvaLixManager.Instance != null)
        {
            BriterenWaveStage waveStageScr = NorvaLixManager.Instance.GetWaveStageScr();
            if (waveStageScr != null && waveStageScr.battleStageType == NorvaLix.BattleStageType.MagiYorishiro)
            {
                return new BriterenNpcBuff(BriterenNpcBuff.Types.SuicideAttackMagiToYorishiro, 0, GetJob(), true);
            }
        }
        return base.GetSpecialBuffAbility();
    }

    public override void SetOutMode(bool deadHeart = true)
    {
        base.SetOutMode(deadHeart);
        // Runs after the base out-mode handling so any skill still playing is stopped.
        StopSkill();
    }
}
