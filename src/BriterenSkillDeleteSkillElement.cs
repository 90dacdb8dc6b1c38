/*
 * Each time the element runs, removes every pooled skill whose name is in m_DeleteSkillNames, at
 * once when m_IsInstant is set.
 */
using System.Collections.Generic;
using UnityEngine;

#region BriterenSkillDeleteSkillElement

/// <summary>
/// BriterenSkillDeleteSkillElement
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDeleteSkillElement")]
public class BriterenSkillDeleteSkillElement : BriterenSkillBaseElement2
{
    #region serializable fields

    /// <summary>
    /// true = 即消し
    /// </summary>
    [HeaderAttribute("BriterenSkillDeleteSkillElement")]
    [SerializeField]
    private bool m_IsInstant = false;

    /// <summary>
    /// 削除するスキルのリスト
    /// </summary>
    [SerializeField]
    List<string> m_DeleteSkillNames = new List<string>();

    #endregion

    #region public

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        base.RunElement();
        // The pool manager matches the names; the list and the flag are passed through as they
        // are.
        GoeSkillPoolManager.Instance.RemoveSkillsByName(m_DeleteSkillNames, m_IsInstant);
    }

    #endregion
}

#endregion
