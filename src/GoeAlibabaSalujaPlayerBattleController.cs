/*
 * Shows or hides each skinned mesh renderer of the avatar's current equipment, using one of two
 * serialized on/off lists chosen by whether the special weapon is equipped. Entry i of the chosen
 * list is passed as the active flag for renderer index i. The refresh runs after equip changes,
 * the loaded notification, skill preview restarts and next-wave setup, and before battle
 * initialization, so the visible meshes follow the weapon state at each of those points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeAlibabaSalujaPlayerBattleController : GoeMagiPlayerBattleController
{
    [SerializeField]
    [Header("GoeAlibabaSalujaPlayerBattleController")]
    private List<bool> m_SkinnedMeshRenderersForDefault = new List<bool>();

    [SerializeField]
    private List<bool> m_SkinnedMeshRenderersForEquippedWeapon = new List<bool>();

    protected override void Awake()
    {
        base.Awake();
        isNotifiedLoaded = true;
    }

    public override void NotifyChangeEquip()
    {
        base.NotifyChangeEquip();
        InitializeSkinnedMeshRenderers();
    }

    public override void NotifyBattleContinue(bool powerUpFlag)
    {
        base.NotifyBattleContinue(powerUpFlag);
        isNotifiedLoaded = true;
    }

    public override void NortifyLoaded()
    {
        base.NortifyLoaded();
        InitializeSkinnedMeshRenderers();
    }

    public override IEnumerator NotifyBattleInitialize()
    {
        // The refresh runs as soon as this method is called, before the caller starts iterating
        // the base enumerator.
        InitializeSkinnedMeshRenderers();
        return base.NotifyBattleInitialize();
    }

    public override void RestartSkillPreView()
    {
        base.RestartSkillPreView();
        InitializeSkinnedMeshRenderers();
    }

    public override void NortifySetupNextWaveState()
    {
        base.NortifySetupNextWaveState();
        InitializeSkinnedMeshRenderers();
    }

    /// <summary>
    /// Does nothing without an avatar or a current equipment request; indexes past the chosen
    /// list's count are not touched, so a short list leaves the remaining renderers as they were.
    /// </summary>
    private void InitializeSkinnedMeshRenderers()
    {
        if (myAvatar != null)
        {
            BriterenAvatarRequest nowEquip = myAvatar.GetNowEquip();
            if (nowEquip != null)
            {
                if (SpecialWeaponData != null && SpecialWeaponData.IsEquippedSpecialWeapon(this))
                {
                    for (int i = 0; i < m_SkinnedMeshRenderersForEquippedWeapon.Count; i++)
                    {
                        nowEquip.SetActiveEquipSkinRenderers(i, m_SkinnedMeshRenderersForEquippedWeapon[i]);
                    }
                }
                else
                {
                    for (int j = 0; j < m_SkinnedMeshRenderersForDefault.Count; j++)
                    {
                        nowEquip.SetActiveEquipSkinRenderers(j, m_SkinnedMeshRenderersForDefault[j]);
                    }
                }
            }
        }
    }
}
