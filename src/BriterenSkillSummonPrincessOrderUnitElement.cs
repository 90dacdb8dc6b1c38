/*
 * Spawns a princess order unit as an NPC player avatar when the element runs. It reads which
 * princess order is in use (player or friend) and that princess's dress skill data. From these it
 * picks the avatar name, using the ball variant when the dress skill type is Enemy, and fetches
 * that avatar from GoeAvatarManager. The avatar's controller is then reset and configured:
 * invincible, player type, NPC flag and feature, skill level 5, attribute, attack scaled from the
 * owner's character, equipment buffs, placement at the stage's player coma area, and a parent of
 * the battle objects node. Finally it is registered through SetPrincessOrderUnit.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

public class BriterenSkillSummonPrincessOrderUnitElement : BriterenSkillBaseElement2
{
    public override void RunElement()
    {
        if (onceFlag || recoveryFlag)
        {
            return;
        }

        // The name stays empty when skillData is null or the order type is neither Player nor
        // Friend; GetAvatar is still called with it.
        string avatarName = string.Empty;
        if (NorvaLixManager.Instance != null
            && NorvaLixManager.Instance.princessUnit != null 
            && GoeAvatarManager.Instance != null)
        {
            GoePrincessBattleController2.PrincessType type
                = NorvaLixManager.Instance.princessUnit.UsingPrincessOrder();
            GoePrincessDressSkillData skillData
                = NorvaLixManager.Instance.princessUnit.GetPrincessDressSkillData(type);
            if (skillData != null)
            {
                if (type == GoePrincessBattleController2.PrincessType.Player)
                {
                    avatarName = GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName;
                }
                else if (type == GoePrincessBattleController2.PrincessType.Friend)
                {
                    avatarName = GoePrincessBattleController2.FriendPrincessOrderUnitAvatarName;
                }
                // The ball variant depends on which base name was set: anything other than the
                // player name, including an empty name, maps to the friend ball name.
                if (skillData.SkillType == GoePrincessDressSkillData.DressSkillType.Enemy)
                {
                    avatarName = avatarName.Equals(GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName)
                        ? GoePrincessBattleController2.PlayerPrincessOrderUnitBallAvatarName
                        : GoePrincessBattleController2.FriendPrincessOrderUnitBallAvatarName;
                }
            }
            BriterenAvatar thisAvatarScr = GoeAvatarManager.Instance.GetAvatar(avatarName, true);
            if (thisAvatarScr != null)
            {
                // A missing coma area gives a null transform, and every position set below then
                // falls back to the world origin.
                Transform initTransform = GetInitializeTransform();
                thisAvatarScr.ResetData();
                // Layer 31 is the same bit the sun element adds to its character mask when
                // hitPlayer is set.
                thisAvatarScr.SetColliderLayer(31);
                thisAvatarScr.myTransform.position
                    = initTransform != null ? initTransform.position : Vector3.zero;
                thisAvatarScr.myTransform.rotation = Quaternion.identity;
                thisAvatarScr.myTransform.localScale = Vector3.one;

                BriterenPlayerBattleController2 playerController
                    = thisAvatarScr.GetComponent<BriterenPlayerBattleController2>();
                if (playerController != null)
                {
                    playerController.SetMuteki(true);
                    playerController.SetUnitType(NorvaLix.UnitType.Player);
                    playerController.SetNpcFlag(true);
                    playerController.SetNowMode(NorvaLix.CharaMode.None);
                    playerController.ResetRigidbodyVelocity(true);
                    playerController.SetAlphaAnimation(1.0f, 0.0f, false);
                    playerController.SetPlayerComaTransform(initTransform);
                    playerController.SetShotPosition(
                        initTransform != null ? initTransform.position : Vector3.zero);
                    playerController.SetShotWaitPosition(
                        initTransform != null ? initTransform.position : Vector3.zero);
                    // In attribute battles the dress skill's attribute is cast to the battle
                    // attribute enum; otherwise the unit gets no attribute.
                    if (NorvaLixManager.Instance.IsAttributeBattle())
                    {
                        playerController.SetAttribute(
                            (NorvaLix.AttributeType) skillData.AttributeType);
                    }
                    else
                    {
                        playerController.SetAttribute(NorvaLix.AttributeType.None);
                    }

                    // Attack equals the owner's charaAtk times SkillAttackRate. Example: 1000 and
                    // 1.5 give 1500. If the needed manager or data is missing, atkPower is not
                    // assigned here.
                    if (type == GoePrincessBattleController2.PrincessType.Player
                        && GoeUserStatusManager.Instance != null)
                    {
                        playerController.atkPower 
                            = GoeUserStatusManager.Instance.GetPlayerCharacterInfo().charaAtk
                            * skillData.SkillAttackRate;
                    }
                    else if (type == GoePrincessBattleController2.PrincessType.Friend
                             && GoeDynamicStatusManager.Instance != null
                             && GoeDynamicStatusManager.Instance.BattleData != null
                             && GoeDynamicStatusManager.Instance.BattleData.friendInfo != null)
                    {
                        playerController.atkPower
                            = GoeDynamicStatusManager.Instance.BattleData.friendInfo.charaAtk
                                                        * skillData.SkillAttackRate;
                    }
                    // Skill level 5 is fixed; under the stun element's LOW and LOAD_TABLE lookups
                    // it selects index 4 of their ID tables.
                    playerController.SetSkillLevel(5);
                    playerController.AddFeature(NorvaLix.UnitFeature.Npc);
                    if (GoeDynamicStatusManager.Instance != null
                        && GoeDynamicStatusManager.Instance.BattleData != null)
                    {
                        // Passes the HP-up and attack-up buff values, 0 for the third argument,
                        // and the sum of the main and sub reflect damage reduction values.
                        playerController.SetBuff(
                            GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(
                                GoePrincessEquipItem.MainEffectType.HpUp),
                            GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(
                                GoePrincessEquipItem.MainEffectType.AttackUp),
                            0,
                            GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(
                                GoePrincessEquipItem.MainEffectType.ReflectDamageReduction)
                            + GoeDynamicStatusManager.Instance.BattleData.GetBuffValue(
                                GoePrincessEquipItem.SubEffectType.ReflectDamageReduction));
                    }

                    playerController.SetDirMode(NorvaLix.DirMode.Right, true);
                    
                    // The unit is reparented under the battle objects node only after
                    // configuration, then registered as the current order unit.
                    playerController.myTransform.parent
                        = NorvaLixManager.Instance.battleObjectsNode;

                    NorvaLixManager.Instance.SetPrincessOrderUnit(playerController);
                }
            }
        }
    }

    /// <summary>
    /// Returns the stage's player coma area transform, or null when the manager, the current stage
    /// or the area object is missing.
    /// </summary>
    private Transform GetInitializeTransform()
    {
        Transform result = null;
        if (NorvaLixManager.Instance != null
            && NorvaLixManager.Instance.nowStageScr != null
            && NorvaLixManager.Instance.nowStageScr.playerComaAreaObject != null)
        {
            result = NorvaLixManager.Instance.nowStageScr.playerComaAreaObject.transform;
        }

        return result;
    }
}
