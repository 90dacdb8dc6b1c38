/*
 * Applies a steal buff to the unit that owns the parent skill manager. It returns early for listed
 * non-player, non-enemy unit types, for units where CheckAddBuff refuses the buff, and when the
 * top owner's battle controller is not running. Before setting the buff, it plays a turn-end skill
 * sized to the target model (S, M or L) at the target's point. That skill plays only if the unit
 * has no steal buff yet, or its steal buff does not list the top owner's ID among its sources. The
 * buff is then registered through SetSkillBuff with the configured state skill names and an empty
 * turn-end name.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillStealBuffElement2")]
public class BriterenSkillStealBuffElement2 : BriterenSkillBaseElement2
{
    public float atkPowerRate = 1.0f;

    /** スキル名（Idle状態のスキル名） */
    public string buffIdleSkillName;

    /** スキル名（無効）を入れる */
    public string buffInvalidSkillName;

    /** スキル名（攻撃ヒット時）を入れる */
    public string buffBreakSkillName;

    /** スキル名（Damage状態のスキル名） */
    public string buffDamageSkillName;

    /** スキル名（Attack状態のスキル名） */
    public string buffAttackSkillName;

    /** スキル名（ターン終了時スキル名（サイズ：S）） */
    public string buffTurnEndSkillNameS;

    /** スキル名（ターン終了時スキル名（サイズ：M）） */
    public string buffTurnEndSkillNameM;

    /** スキル名（ターン終了時スキル名（サイズ：L）） */
    public string buffTurnEndSkillNameL;

    // バッファスキルのAssetBundle名取得
    public override void GetAssetBundles(ArrayList abnames)
    {
        // Every name is added even when empty or unset, so the list can hold null or empty
        // entries; all three sized turn-end names are added because which one plays is only
        // decided at run time from the model size.
        abnames.Add(buffIdleSkillName);
        abnames.Add(buffInvalidSkillName);
        abnames.Add(buffBreakSkillName);
        abnames.Add(buffDamageSkillName);
        abnames.Add(buffAttackSkillName);
        abnames.Add(buffTurnEndSkillNameS);
        abnames.Add(buffTurnEndSkillNameM);
        abnames.Add(buffTurnEndSkillNameL);
    }


    // 編集時のセットアップ
    protected override void editorSetup()
    {
        // The priority 80 stored here matches the value GetPriority returns, so changing one
        // without the other makes them disagree.
        priority = 80;
    }


    // プライオリティ取得
    public override int GetPriority()
    {
        return 80;
    }


    // スキルの処理
    public override void RunElement()
    {
        // Once-only elements and recovering elements leave before any unit or buff checks run.
        if (onceFlag)
        {
            return;
        }
        // 回復中の場合は処理を行なわない
        if (recoveryFlag)
        {
            return;
        }

        if (parentSkillManagerScr)
        {
            NorvaLixController2 thisBattleControllerScr
                = parentSkillManagerScr.GetBattleController();
            if (thisBattleControllerScr)
            {
                // Listed types leave with no effect; any unit type not listed falls through to the
                // buff logic.
                switch (thisBattleControllerScr.myUnitType)
                {
                    case NorvaLix.UnitType.None:
                    case NorvaLix.UnitType.Princess:
                    case NorvaLix.UnitType.Gimmick:
                    case NorvaLix.UnitType.Coin:
                    case NorvaLix.UnitType.Bullet:
                    case NorvaLix.UnitType.Item:
                    case NorvaLix.UnitType.Supporter:
                    case NorvaLix.UnitType.Summon:
                        // プレイヤー・敵以外は物盗りを食らわない
                        return;
                }
                NorvaLix.BuffType buffType
                    = NorvaLix.BuffType.Steal;
                // A false result from CheckAddBuff ends the method before any skill plays or any
                // buff is set.
                bool doneFlag
                    = thisBattleControllerScr.CheckAddBuff(buffType);
                if (!doneFlag)
                {
                    return;
                }
                // 自分自身のバトルコントローラが稼動中でない場合
                // バフ処理は行なわない
                // 必殺＞必殺の場合反撃が発生しなくなってしまうため対処
                NorvaLixController2 ownerBattleScr
                    = GetTopOwnerBattleController();
                if (!ownerBattleScr.IsRunning())
                {
                    return;
                }
                // The top owner ID identifies the thief: it is checked against the existing buff's
                // source list and passed to both the played skill and SetSkillBuff.
                int ownerID = GetTopOwnerID();

                // Stealバフスキル再生用
                string turnEndSkillName = buffTurnEndSkillNameS;
                // Small is the default, so any model size other than Middle or Large keeps the S
                // skill name.
                NorvaLix.ModelSizeType modelSizeType
                    = thisBattleControllerScr.GetModelSizeType();
                if (modelSizeType == NorvaLix.ModelSizeType.Middle)
                {
                    turnEndSkillName = buffTurnEndSkillNameM;
                }
                else if (modelSizeType == NorvaLix.ModelSizeType.Large)
                {
                    turnEndSkillName = buffTurnEndSkillNameL;
                }

                // 既に同じ人物の物盗りを食らっている場合はスキル再生を行わない
                bool regenerateFlag = false;
                // Example: owner 12 steals from a unit whose steal buff lists sources {7}; 12 is
                // absent, so the turn-end effect plays; a second steal by 12 finds it listed and
                // plays nothing, but SetSkillBuff below still runs.
                GoeBuff2 stealBuff
                    = thisBattleControllerScr.GetBuff(NorvaLix.BuffType.Steal);
                if (stealBuff == null)
                {
                    regenerateFlag = true;
                }
                else if (!stealBuff.sourceCharaIDList.Contains(ownerID))
                {
                    regenerateFlag = true;
                }
                if (regenerateFlag)
                {
                    Vector3 targetPoint
                        = thisBattleControllerScr.GetTargetPoint();
                    Quaternion targetRotation
                        = Quaternion.identity;
                    // Plays the sized skill on the target unit's own skill manager at its target
                    // point with identity rotation; the returned object is not used further.
                    GameObject childSkill
                        = thisBattleControllerScr.GetSkillManager()
                        .ExecParallelAssetPoolSkill(targetPoint, targetRotation
                                                    , ownerID, 0, turnEndSkillName, 0.0f
                                                    , NorvaLix.AttributeType.None
                                                    , NorvaLix.PartsType.Body, false);
                }


                // The turn-end skill name is passed as string.Empty here, because the sized skill
                // was already played directly above when needed.
                thisBattleControllerScr.SetSkillBuff(buffType
                                                     , 1, 0.0f, 0
                                                     , buffIdleSkillName, buffInvalidSkillName
                                                     , buffBreakSkillName, buffDamageSkillName, buffAttackSkillName
                                                     , string.Empty, ownerID);
            }
        }
    }
}
