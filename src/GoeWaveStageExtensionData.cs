/*
 * Per-stage inspector settings: the battle turns at which enemy and gimmick attacks begin (both 2
 * by default) and an optional extra wave label with text id, line-break flag and color. The label
 * text is looked up in the data table manager by id.
 */
using System;

using UnityEngine;

[Serializable]
public class GoeWaveStageExtensionData : MonoBehaviour {

    [Header("GoeWaveStageExtensionData")]

    [SerializeField]
    private int m_StartEnemyAttackBattleTurn = 2;

    public int StartEnemyAttackBattleTurn
    {
        get{
            return m_StartEnemyAttackBattleTurn;
        }
    }

    [SerializeField]
    private int m_StartGimmickAttackBattleTurn = 2;

    public int StartGimmickAttackBattleTurn
    {
        get{
            return m_StartGimmickAttackBattleTurn;
        }
    }

    [SerializeField]
    private int m_AdditionalWaveLabelTextId = -1;

    public string GetAdditionalWaveLabelText()
    {
        string _additionalWaveLabelText = string.Empty;
        // Without the table manager the label is an empty string.
        if (GoeDataTableManager.Instance != null)
        {
            _additionalWaveLabelText = GoeDataTableManager.Instance.GetText(this.m_AdditionalWaveLabelTextId);
        }
        return _additionalWaveLabelText;
    }

    public bool ExistsAdditionalWaveLabelText()
    {
        // -1 is the default meaning no label; any other id, 0 included, counts as present.
        return (this.m_AdditionalWaveLabelTextId != -1);
    }

    [SerializeField]
    private bool m_IsStartLineBreakAdditionalWaveLabelText = false;

    public bool IsStartLineBreakAdditionalWaveLabelText
    {
        get
        {
            return m_IsStartLineBreakAdditionalWaveLabelText;
        }
    }

    [SerializeField]
    private Color m_AdditionalWaveLabelTextColor = Color.white;

    public Color AdditionalWaveLabelTextColor
    {
        get
        {
            return m_AdditionalWaveLabelTextColor;
        }
    }

}
