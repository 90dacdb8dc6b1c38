/*
 * Serializable, inspector-set preview options exposed read-only: a loop index, a soul gem standby
 * flag and a change-from-gem-skill flag.
 */
using UnityEngine;
using System;

[Serializable]
public class BriterenMagicaSkillPreviewData
{
    [SerializeField]
    int m_PreviewLoopIndex = 0;
    /// <summary>プレビュー時のループ指定インデックスを取得(-1 指定無し)</summary>
    public int PreviewLoopIndex
    {
        get 
        {
            return m_PreviewLoopIndex;
        }
    }

    [SerializeField]
    bool m_StandbySoulGem = false;
    /// <summary>魂石エフェクトスキル待機中にするかどうか</summary>
    public bool StandbySoulGem
    {
        get
        { 
            return m_StandbySoulGem;
        }
    }

    [SerializeField]
    bool m_UseChangeFromGemSkill = true;
    /// <summary>魂石スキルからチェンジするかどうか</summary>
    public bool UseChangeFromGemSkill
    {
        get
        {
            return m_UseChangeFromGemSkill;
        }
    }
}
