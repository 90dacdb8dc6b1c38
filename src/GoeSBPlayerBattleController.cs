/*
 * Extends the base player battle controller so that, while a particular weapon counts as equipped,
 * tap and normal skills are replaced by skills named in two serialized arrays. Awake copies the
 * inspector value mySpecialWeapon into specialWeaponID. IsEquippingSpecialWeapon combines that id,
 * the equipSpecialWeapon flag, the skill-test flag and the current weapon to decide which path
 * GoTapSkill and GoNormalSkill take. The replacement names are also added to the asset bundle list
 * so they load with the base ones.
 */
using System.Collections;
using UnityEngine;

public class GoeSBPlayerBattleController : BriterenPlayerBattleController2
{
    #region サモンズコラボ用
    /// <summary>
    /// サモンズコラボの road to の特殊攻撃を装備するか
    /// </summary>
    [HeaderAttribute("サモンズコラボキャラ設定")]
    public int mySpecialWeapon = 0;
    private int specialWeaponID;
    
    /// <summary>
    /// サモンズコラボの road to の特殊攻撃を装備しているときに使用する技
    /// </summary>
    [SerializeField]
    private string[] exTapSkillNames = new string[5];
    
    [SerializeField]
    private string[] exNormalSkillNames = new string[5];
    
    /// <summary>
    /// 特殊武器を装備しているか
    /// </summary>
    [SerializeField]
    private bool equipSpecialWeapon = false;
    
    /// <summary>
    /// わざテスト中かどうか
    /// true だったら武器の ID によらず、equipSpecialWeapon で判定する。
    /// </summary>
    [System.NonSerialized]
    protected bool isSkillTest;
    #endregion

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        // Base names come first, then every entry of both arrays, including empty ones.
        base.getAssetBundleNames(abnames);

        for (int i = 0; i < exTapSkillNames.Length; i++ )
        {
            abnames.Add(exTapSkillNames[i]);
        }
        for (int i = 0; i < exNormalSkillNames.Length; i++)
        {
            abnames.Add(exNormalSkillNames[i]);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // サモンズフラグを保存
        specialWeaponID = mySpecialWeapon;
    }

    /// <summary>
    /// Turns the InvalidReflectDamage unit feature on or off to match enable.
    /// </summary>
    protected void SetInvalidReflectDamage(bool enable)
    {
        if (enable)
        {
            AddFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
        }
        else
        {
            DeleteFeature(NorvaLix.UnitFeature.InvalidReflectDamage);
        }
    }

    public override void GoTapSkill(int index)
    {
        if (IsEquippingSpecialWeapon())
        {
            // index must be inside exTapSkillNames (5 entries by default), or the array access
            // throws; the same holds for exNormalSkillNames below.
            GoDirectSkill(exTapSkillNames[index], true, false);
        }
        else
        {
            base.GoTapSkill(index);
        }
    }

    public override void GoNormalSkill(int index, bool isMain)
    {
        if (IsEquippingSpecialWeapon())
        {
            GoDirectSkill(exNormalSkillNames[index], true, false);
        }
        else
        {
            base.GoNormalSkill(index, isMain);
        }
    }

    /// <summary>
    /// Checks run in this order: in skill-test mode only the flag counts; otherwise an id of 0 or
    /// less gives false, a set flag gives true, and otherwise the current weapon is compared with
    /// the id, e.g. specialWeaponID 1200 with weapon 1200 gives true.
    /// </summary>
    public bool IsEquippingSpecialWeapon()
    {
        if (isSkillTest)
        {
            return equipSpecialWeapon;
        }

        if (specialWeaponID <= 0) 
        {
            return false;
        }

        if (equipSpecialWeapon) 
        {
            return true;
        }

        if (GoeUserStatusManager.Instance == null) return false;

        int curWeaponId = 0;

        // Game mode reads the equipped weapon; any other battle mode uses the preview item id
        // instead.
        if (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Game)
        {
            curWeaponId = GetEquipWeaponItemId();
        }
        else
        {
            curWeaponId = NorvaLixManager.Instance.preViewEquipItemID;
        }

        if (curWeaponId == specialWeaponID)
        {
            return true;
        }

        return false;
    }
}
