/*
 * Holds inspector-configured skill names for a special weapon: lists of tap and attack skill names
 * plus forward and back step skill entries. Callers fetch a single name by index, or get every
 * configured name at once as asset bundle names. Callers can also ask whether a player's equipped
 * weapon matches the special skill data that the battle manager holds for that player's job.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特殊武器データ管理クラス
/// </summary>
public class GoeSpecialWeaponData : MonoBehaviour
{
    /// <summary>
    /// Serializable pair of an enabled flag and a step skill name. GetAssetBundleNames does not
    /// check Enabled, so a disabled step's name is still returned there.
    /// </summary>
    [Serializable]
    public class GoeStepSkillData
    {
        [SerializeField]
        private bool m_Enabled;
        [SerializeField]
        private string m_StepSkillName = string.Empty;

        public bool Enabled
        {
            get
            {
                return m_Enabled;
            }
        }

        public string StepSkillName
        {
            get
            {
                return m_StepSkillName;
            }
        }
    }

    [SerializeField]
    private bool m_DebugIsEquippedSpecialWeapon = false;
    [SerializeField]
    private List<string> m_TapSkillNames = new List<string>();
    [SerializeField]
    private List<string> m_AttackSkillNames = new List<string>();
    [SerializeField]
    private GoeStepSkillData m_ForwardStepSkillData = new GoeStepSkillData();
    [SerializeField]
    private GoeStepSkillData m_BackStepSkillData = new GoeStepSkillData();

    public GoeStepSkillData ForwardStepSkillData
    {
        get
        {
            return m_ForwardStepSkillData;
        }
    }

    public GoeStepSkillData BackStepSkillData
    {
        get
        {
            return m_BackStepSkillData;
        }
    }

    public List<string> GetAssetBundleNames()
    {
        // Names are collected in this order: tap names, attack names, forward step, back step.
        // Null or empty entries are skipped, and duplicate names are kept.
        List<string> result = new List<string>();

        for (int i = 0; i < m_TapSkillNames.Count; ++i)
        {
            if (!string.IsNullOrEmpty(m_TapSkillNames[i]))
            {
                result.Add(m_TapSkillNames[i]);
            }
        }

        for (int i = 0; i < m_AttackSkillNames.Count; ++i)
        {
            if (!string.IsNullOrEmpty(m_AttackSkillNames[i]))
            {
                result.Add(m_AttackSkillNames[i]);
            }
        }

        if (!string.IsNullOrEmpty(m_ForwardStepSkillData.StepSkillName))
        {
            result.Add(m_ForwardStepSkillData.StepSkillName);
        }

        if (!string.IsNullOrEmpty(m_BackStepSkillData.StepSkillName))
        {
            result.Add(m_BackStepSkillData.StepSkillName);
        }

        return result;
    }

    public string GetTapSKillName(int useSkillIndex)
    {
        // An out-of-range index, negative or past the end, yields an empty string rather than
        // throwing; for example, index 3 on a list of three names returns empty.
        if (useSkillIndex >= 0 && useSkillIndex < m_TapSkillNames.Count)
        {
            return m_TapSkillNames[useSkillIndex];
        }

        return string.Empty;
    }

    public string GetAttackSKillName(int useSkillIndex)
    {
        if (useSkillIndex >= 0 && useSkillIndex < m_AttackSkillNames.Count)
        {
            return m_AttackSkillNames[useSkillIndex];
        }

        return string.Empty;
    }

    public bool IsEquippedSpecialWeapon(BriterenPlayerBattleController2 battleController)
    {
        if (battleController != null)
        {
            if (NorvaLixManager.Instance != null)
            {
                GoeSpecialSkillData sss_data = NorvaLixManager.Instance.GetSpecialSkillData(battleController.GetJob());
                if (sss_data != null)
                {
                    // Returns true only when the manager exists, it has data for the job, and that
                    // data's item weapon id equals the equipped weapon item id. Any missing link
                    // yields false.
                    if (sss_data.ItemWeaponId.Equals(battleController.GetEquipWeaponItemId()))
                    {
                        return true;
                    }
                }
            }
        }
        
        return false;
    }
}
