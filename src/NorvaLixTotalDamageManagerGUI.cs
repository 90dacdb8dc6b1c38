/*
 * Declares references to one battle-wide total damage display and a serialized list of
 * per-character displays. It also holds Inspector-editable hide timing, a show offset, and a
 * use-index counter that starts at 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class NorvaLixTotalDamageManagerGUI : MonoBehaviour
{
    [SerializeField] private NorvaLixTotalDamageGUI m_BattleTotalDamage = null;
    [SerializeField] private List<NorvaLixTotalDamageGUI> m_CharacterTotalDamages;
    /// <summary>
    /// Both delays are in seconds.
    /// </summary>
    [SerializeField] private float m_HideDelayStartTime    = 0.5f;
    [SerializeField] private float m_HideDelayIntervalTime = 0.3f;

    [SerializeField] private Vector3 m_ShowOffsetPosition = Vector3.zero;

    private int m_UseIndexCharacterTotalDamage = 1;

    public void AddDamagePerHit(NorvaLixController2 battleController, long damage, NorvaLixDamageGUI.DamageType damageType)
    {
    }

    public void Hide()
    {
    }

    private NorvaLixTotalDamageGUI GetCharacterTotalDamage(int characterId)
    {
        return null;
    }
}
