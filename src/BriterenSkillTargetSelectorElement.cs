/*
 * Runs the selector's target search from the parent battle controller's position, hit layer mask
 * and skill scale, then stores the chosen target id on that controller.
 */
using UnityEngine;

/// <summary>
/// スキルターゲット選択スキルエレメント
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTargetSelectorElement")]
public class BriterenSkillTargetSelectorElement : BriterenSkillBaseElement2
{
    [Header("BriterenSkillTargetSelectorElement")]
    public BriterenSkillTargetSelector m_SkillTargetSelector = new BriterenSkillTargetSelector();       //!< スキルターゲットセレクタ

    [SerializeField]
    private bool ignoreCoin;

    /// <summary>
    /// ターゲットを検索して親のバトルコントローラーにセットします
    /// </summary>
    public override void RunElement()
    {
		if (recoveryFlag || onceFlag) {
			return;
		}

        int targetID = 0;
        if (parentBattleController != null && parentBattleController.myTransform != null && parentBattleController.mySkillManager != null)
        {
            // Coins are included unless ignoreCoin is set.
            m_SkillTargetSelector.SearchTarget(
                parentBattleController.myTransform.position,
                parentBattleController.GetHitLayerMask(false),
                parentBattleController.mySkillManager.GetSkillScale(), !ignoreCoin);

            int targetCount = m_SkillTargetSelector.GetTargetCount();
            if (targetCount > 0)
            {
                targetID = m_SkillTargetSelector.ChoiceTarget();
            }

            // Written even when nothing was found, so a failed search sets the target id to 0.
            parentBattleController.SetEnemyTargetData(targetID);
        }
    }
}
