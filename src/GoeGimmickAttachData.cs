/*
 * Holds per-gimmick inspector settings that GoeGimmickBattleController3 reads: an unbreakable
 * flag, a base damage reflect rate, and reflect levels indexed by rank.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeGimmickAttachData : MonoBehaviour
{
    [SerializeField]
    bool m_Unbreakable = false;

    [SerializeField]
    float m_DamageReflectRate = 0.0016f;

    [SerializeField]
    List<int> m_DamageReflectLevels = new List<int>();

    public float DamageReflectRate
    {
        get { return this.m_DamageReflectRate; }
    }

    public List<int> DamageReflectLevels
    {
        get { return this.m_DamageReflectLevels; }
    }

    public bool Unbreakable
    {
        get { return this.m_Unbreakable; }
    }
}
