/*
 * Adds m_AddDrag to the rigidbody drag of a target battle controller and removes the same amount
 * when the element ends or is destroyed. RunElement resolves the target id from m_TargetType and
 * stores it in m_TargetId. ResetDrag uses that id to subtract the drag and then clears it, so
 * EndElement followed by OnDestroy subtracts only once.
 */
using UnityEngine;

#region BriterenSkillDragElement

/// <summary>
/// BriterenSkillDragElement
/// スキルを出す対象の Rigidbody の持つもともとの Drag の値に追加して、その状態をスキル持続時間の間だけ維持する
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Physics/BriterenSkillDragElement")]
public class BriterenSkillDragElement : BriterenSkillBaseElement2
{
    #region private types

    /// <summary>
    /// ターゲットの種類
    /// </summary>
    private enum TargetType
    {
        /// <summary>
        /// None yields id 0, which makes RunElement skip the drag.
        /// </summary>
        None,
        ParentSkill,
        ParentBattleController,
        Self,
    }

    #endregion

    #region serializable fields

    /// <summary>
    /// ターゲットの種類
    /// </summary>
    [HeaderAttribute("BriterenSkillDragElement")]
    [SerializeField]
    private TargetType m_TargetType = TargetType.None;

    /// <summary>
    /// 加算する Drag
    /// </summary>
    [SerializeField]
    private float m_AddDrag;

    /// <summary>
    /// 加算する AngularDrag
    /// </summary>
    [SerializeField]
    private float m_AddAngularDrag;

    #endregion

    #region private fields

    /// <summary>
    /// 対象の持つ id
    /// </summary>
    private int m_TargetId = 0;

    #endregion

    #region public types

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        base.RunElement();

        // base.RunElement has already run by this point, whatever the flags are.
        if (recoveryFlag || onceFlag)
        {
            return;
        }

        // The id is read again on each qualifying call and replaces the stored one.
        m_TargetId = GetTargetId();
        if (m_TargetId != 0)
        {
            var controller = GoeSkillPoolManager.Instance.GetBattleController(m_TargetId);
            if (controller != null)
            {
                controller.AddRigidbodyDrag(m_AddDrag);
            }
        }
    }

    /// <summary>
    /// 実行終了
    /// </summary>
    public override void EndElement()
    {
        base.EndElement();
        ResetDrag();
    }

    #endregion

    #region private

    /// <summary>
    /// ターゲットの id を取得する
    /// </summary>
    /// <returns></returns>
    private int GetTargetId()
    {
        var id = 0;
        switch (m_TargetType)
        {
            case TargetType.ParentSkill:
                if(parentSkill != null)
                {
                    // Uses the parent skill's own target.
                    id = parentSkill.GetSkillTargetId();
                }
                break;

            case TargetType.ParentBattleController:
                if(parentBattleController != null)
                {
                    // Uses the enemy that the parent controller is targeting.
                    id = parentBattleController.GetEnemyTargetID();
                }
                break;

            case TargetType.Self:
                if(parentBattleController != null)
                {
                    // Uses the parent controller itself.
                    id = parentBattleController.GetID();
                }
                break;
        }

        return id;
    }

    /// <summary>
    /// 加えた Drag を元に戻す
    /// </summary>
    private void ResetDrag()
    {
        // Id 0 means nothing was added or the drag was already removed.
        if(m_TargetId != 0 && GoeSkillPoolManager.Instance != null)
        {
            var controller = GoeSkillPoolManager.Instance.GetBattleController(m_TargetId);
            if(controller != null)
            {
                controller.AddRigidbodyDrag(-m_AddDrag);
                // The id is cleared only after a successful subtraction; if the controller is
                // gone, the id stays.
                m_TargetId = 0;
            }
        }
    }

    /// <summary>
    /// 終了時
    /// </summary>
    private void OnDestroy()
    {
        // Removes the added drag if the element is destroyed before EndElement cleared it.
        ResetDrag();
    }

    #endregion
}

#endregion
