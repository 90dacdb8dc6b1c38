/*
 * A Goe7Sin character with a full counter. While it is in Standby, a hit from a boss-rank attacker
 * can be cancelled if the sweets shield is off, no blocking buff is active and the attack is not
 * instant death. AddDamage and AddPercentDamage both ask CheckForFullCounter first. On a counter
 * they skip the base damage and return zero damage with the BattleController block type.
 * CheckForFullCounter also calls NotifyBlock, and that override fires the counter skill unless a
 * skill interval is active. SetEquipSkinRenderers switches between the broken-sword and Liz-sword
 * meshes according to IsEquippingSpecialWeapon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class GoeMeliodasPlayerBattleController : Goe7SinPlayerBattleController
{
    /// <summary>
    /// When this name is empty, the counter skill is neither loaded nor fired, but hits are still
    /// cancelled.
    /// </summary>
    [SerializeField]
    [Header("GoeMeliodasPlayerBattleController")]
    string m_FullCounterSkillName = string.Empty;
    /// <summary>
    /// If any of these buffs is active, the counter is blocked and damage goes through the base
    /// path.
    /// </summary>
    [SerializeField]
    List<NorvaLix.BuffType> m_CannotUseFullCounterBuffTypes = new List<NorvaLix.BuffType>();

    /// <summary>
    /// These values are indices into the current equipment's equipSkinRenderers list.
    /// </summary>
    private enum SkinnedMeshRendererIndex
    {
        Main = 0, // メイン
        BrokenSwordHand = 1, // 折れた剣の持ち手側
        LizSwordHand = 2, // リズ剣の持ち手側
        BrokenSwordSheath = 3, // 折れた剣の鞘の中
    };
    protected override void Awake()
    {
        base.Awake();

        isNotifiedLoaded = true;
    }
    /// <summary>
    /// アセットバンドルリストの取得
    /// </summary>
    /// <param name="abnames">アセットバンドルリスト</param>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        if (!string.IsNullOrEmpty(m_FullCounterSkillName))
        {
            abnames.Add(m_FullCounterSkillName);
        }
    }
    /// <summary>
    /// 攻撃がブロックされた通知
    /// </summary>
    /// <param name="notifyBlockType"></param>
    /// <param name="missPosition"></param>
    public override void NotifyBlock(NorvaLix.NotifyBlockType notifyBlockType, Vector3 missPosition)
    {
        base.NotifyBlock(notifyBlockType, missPosition);

        // Only the BattleController block type, which CheckForFullCounter sends, triggers the
        // counter skill; other types get only the base handling.
        if (notifyBlockType == NorvaLix.NotifyBlockType.BattleController)
        {
            GoFullCounterSkill();
        }
    }

    /// <summary>
    /// バトルコンティニュー
    /// </summary>
    /// <param name="powerUpFlag"></param>
    public override void NotifyBattleContinue(bool powerUpFlag)
    {
        base.NotifyBattleContinue(powerUpFlag);
        isNotifiedLoaded = true;
    }
    /// <summary>
    /// ダメージ処理
    /// </summary>
    /// <param name="topAssailantBc">相手のバトルコントローラー</param>
    /// <param name="atk">攻撃力</param>
    /// <param name="atkAttribute">攻撃属性</param>
    /// <param name="damageTarget">ダメージの受ける場所</param>
    /// <param name="hitpos">ヒットポジション</param>
    /// <param name="weak">弱点ならtrue</param>
    /// <param name="weakRitu">弱点の時の率</param>
    /// <param name="criticalData">クリティカル率</param>
    /// <param name="atkHitRitu">攻撃ヒット率</param>
    /// <param name="reflectDamage">反射のダメージを送れるか</param>
    /// <param name="useBlock">ブロックを使うか </param>
    /// <param name="invalidReflect">ノックバックの無効化</param>
    /// <param name="attackFeature">技の特徴</param>
    /// <param name="nonStopRevival">ストップの蘇生</param>
    /// <returns></returns>
    public override GoeDamageData AddDamage(NorvaLixController2 topAssailantBc, float atk, NorvaLix.AttributeType atkAttribute,
        NorvaLix.PartsType damageTarget, Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData, int atkHitRitu,
        bool reflectDamage, bool useBlock, bool invalidReflect, NorvaLix.AttackFeature attackFeature, bool nonStopRevival)
    {
        // On a counter, base AddDamage never runs, so none of its damage handling happens for this
        // hit.
        if (CheckForFullCounter(topAssailantBc, hitpos, attackFeature))
        {
            return new GoeDamageData(false, 0, 0, NorvaLix.NotifyBlockType.BattleController);
        }

        return base.AddDamage(topAssailantBc, atk, atkAttribute, damageTarget, hitpos, weak, weakRitu, criticalData, atkHitRitu,
            reflectDamage, useBlock, invalidReflect, attackFeature, nonStopRevival);
    }
    /// <summary>
    /// ダメージ処理
    /// </summary>
    /// <param name="topAssailantBc"></param>
    /// <param name="atk"></param>
    /// <param name="percentType"></param>
    /// <param name="blockBuffFlag"></param>
    /// <param name="atkAttribute"></param>
    /// <param name="damageTarget"></param>
    /// <param name="hitpos"></param>
    /// <param name="weak"></param>
    /// <param name="weakRitu"></param>
    /// <param name="criticalData"></param>
    /// <param name="atkHitRitu"></param>
    /// <param name="useBlock"></param>
    /// <param name="attackFeature"></param>
    /// <param name="allowReflect"></param>
    /// <param name="nonStopRevival"></param>
    /// <returns></returns>
    public override GoeDamageData AddPercentDamage(NorvaLixController2 topAssailantBc, float atk, NorvaLix.PercentDamageType percentType, int blockBuffFlag,
        NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget,
        Vector3 hitpos, bool weak, float weakRitu, GoeCriticalData criticalData, int atkHitRitu, bool useBlock, NorvaLix.AttackFeature attackFeature, bool allowReflect,
        bool nonStopRevival)
    {
        if (CheckForFullCounter(topAssailantBc, hitpos, attackFeature))
        {
            return new GoeDamageData(false, 0, 0, NorvaLix.NotifyBlockType.BattleController);
        }

        return base.AddPercentDamage(topAssailantBc, atk, percentType, blockBuffFlag, atkAttribute, damageTarget,
            hitpos, weak, weakRitu, criticalData, atkHitRitu, useBlock, attackFeature, allowReflect,
            nonStopRevival);
    }
    /// <summary>
    /// カウンターチェック
    /// </summary>
    /// <param name="assailant"></param>
    /// <param name="hitPosition"></param>
    /// <param name="attackFeature"></param>
    /// <returns></returns>
    bool CheckForFullCounter(NorvaLixController2 assailant, Vector3 hitPosition, NorvaLix.AttackFeature attackFeature)
    {
        bool isFullCounter = false;

        // Any mode other than Standby turns the counter off before any other check.
        if (nowMode != NorvaLix.CharaMode.Standby)
        {
            return false;
        }
        // スイーツシールドが有効時は何もしない
        if (!IsEnabledSweetsShield())
        {
            // With no assailant, the rank stays None and no counter happens.
            NorvaLixHpGUI.RareType rareType = NorvaLixHpGUI.RareType.None;
            if (assailant != null)
            {
                rareType = (NorvaLixHpGUI.RareType)assailant.rare;
            }

            // Only these five boss ranks can be countered; ordinary enemies always take the base
            // damage path.
            if (rareType == NorvaLixHpGUI.RareType.Boss
                || rareType == NorvaLixHpGUI.RareType.ExBoss
                || rareType == NorvaLixHpGUI.RareType.ZakoBoss
                || rareType == NorvaLixHpGUI.RareType.MVPBoss
                || rareType == NorvaLixHpGUI.RareType.RaidBoss)    // Boss
            {
                // IsBuff returns 0 when none of the listed buffs is active.
                var buffBitFlag = NorvaLixManager.Instance.GetBuffBitFlag(m_CannotUseFullCounterBuffTypes.ToArray());
                if (IsBuff(buffBitFlag) == 0 && attackFeature != NorvaLix.AttackFeature.InstantDeath)
                {
                    // Because NotifyBlock is overridden, this call also leads to
                    // GoFullCounterSkill.
                    NotifyBlock(NorvaLix.NotifyBlockType.BattleController, hitPosition);
                    isFullCounter = true;
                }
            }
        }

        return isFullCounter;
    }

    protected override void SetEquipSkinRenderers()
    {
        base.SetEquipSkinRenderers();
        if (myAvatar != null)
        {
            var avatarRequest = myAvatar.GetNowEquip();
            if (avatarRequest != null && avatarRequest.equipSkinRenderers != null && avatarRequest.equipSkinRenderers.Count > 0)
            {
                // With the special weapon, the broken-sword sheath and the Liz sword hand are
                // shown and the broken sword hand is hidden; without it, the opposite. Each index
                // is checked separately against the count.
                if (IsEquippingSpecialWeapon())
                {
                    if ((int)SkinnedMeshRendererIndex.BrokenSwordSheath < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.BrokenSwordSheath].gameObject.SetActive(true);
                    }
                    if ((int)SkinnedMeshRendererIndex.LizSwordHand < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.LizSwordHand].gameObject.SetActive(true);
                    }
                    if ((int)SkinnedMeshRendererIndex.BrokenSwordHand < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.BrokenSwordHand].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if ((int)SkinnedMeshRendererIndex.BrokenSwordSheath < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.BrokenSwordSheath].gameObject.SetActive(false);
                    }
                    if ((int)SkinnedMeshRendererIndex.LizSwordHand < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.LizSwordHand].gameObject.SetActive(false);
                    }
                    if ((int)SkinnedMeshRendererIndex.BrokenSwordHand < avatarRequest.equipSkinRenderers.Count)
                    {
                        avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.BrokenSwordHand].gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    void GoFullCounterSkill()
    {
        // Skipped while a skill interval is active, so blocks that come close together fire the
        // skill only once.
        if (!string.IsNullOrEmpty(m_FullCounterSkillName)
            && !IsSkillInterval())
        {
            this.GoDirectSkill(m_FullCounterSkillName, true, false);
        }
    }

    /// <summary>
    /// Takes the same path as a real block, with the same name and interval checks.
    /// </summary>
    public void DebugGoFullCounterSkill()
    {
        GoFullCounterSkill();
    }
}
