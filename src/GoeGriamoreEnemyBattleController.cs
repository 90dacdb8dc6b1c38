using System.Collections;
using UnityEngine;

public class GoeGriamoreEnemyBattleController : GoeRankUpEnemyBattleController
{
    [SerializeField]
    [Header("グリアモール専用設定")]
    private NorvaLix.BuffType buffType = NorvaLix.BuffType.ATField;
    [SerializeField]
    private string shieldBrokenSkillName;
    [SerializeField]
    private GameObject shieldObject;
    private bool shieldBroken;

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        abnames.Add(shieldBrokenSkillName);
    }

    /// <summary>
    /// バフ数が変わったメッセージ
    /// </summary>
    /// <param name="isShow"></param>
    protected override void NotifyChangeBuff(bool isShow)
    {
        base.NotifyChangeBuff(isShow);

        if (isShow)
        {
            return;
        }

        // The shield breaks only when a buff-hide notice arrives and the shield buff is gone, and
        // it plays the break skill only the first time that happens.
        if (shieldBroken || GetBuff(buffType) != null)
        {
            return;
        }

        BreakShield();
    }

    private void BreakShield()
    {
        shieldBroken = true;
        shieldObject.SetActive(false);
        goSkill(shieldBrokenSkillName, false, false);
    }

}
