/*
 * Component that holds a serialized lead-attack skill name and a flag that other code sets once
 * the lead attack has been handled.
 */
using UnityEngine;

[System.Serializable]
public class BriterenLeadAttackSkillData : MonoBehaviour
{
    //SPで初撃を必要とするキャラの名前を読んだらtrue
    //戦闘中に一度だけ読み込めばいい
    private bool m_IsDoneLeadAttackSkill = false;

    //リード特性のスキル名を登録しておく場所
    [SerializeField]
    private string m_LeadAttackSkillName = string.Empty;


    public string LeadAttackSkillName
    {
        get
        {
            return m_LeadAttackSkillName;
        }
    }

    /// <summary>
    /// The component only starts this at false; all later changes come through the public setter.
    /// </summary>
    public bool IsDoneLeadAttackSkill
    {
        get
        {
            return m_IsDoneLeadAttackSkill;
        }

        set
        {
            m_IsDoneLeadAttackSkill = value;
        }
    }
}
