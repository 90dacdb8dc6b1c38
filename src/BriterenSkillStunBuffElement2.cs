/*
 * Applies a stun buff to a player or enemy unit on a percentage roll, and plays a failure skill on
 * that unit when the roll misses. RunElement filters out listed unit types, non-running units,
 * units refusing the buff, units lacking an optional required feature, and owners whose damage the
 * manager marks invalid for an auto NPC. It then compares a 1 to 100 dice roll against GetStunOdds
 * for the target's stun resist number. GetStunOdds picks the odds by oddsType: DIRECT returns
 * stunOddsDirect, while the other types read a '$'-separated text row from GoeDataTableManager and
 * fall back to GetDefaultOdds. On success the buff is set with the turn-end skill chosen by model
 * size.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillStunBuffElement2")]
public class BriterenSkillStunBuffElement2 : BriterenSkillBaseElement2
{
    /// <summary>
    /// Table ID read by GetStunOdds for the HIGH odds type.
    /// </summary>
    private const int ID_STUN_ODDS = 800000941;

    //--------------------------------------------------
    // 気絶メダル
    //--------------------------------------------------
    //	ダメージが発生すると、気絶する確率でダメージ0の無効になる。
    //	気絶は1ターン継続する。

    // 気絶確率タイプ
    public enum ODDS_TYPE
    {
        HIGH = 0,
        LOW = 1,
        DIRECT = 2,
        LOAD_TABLE = 3,
    }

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

    /** 確率判定に失敗した場合のスキル名 */
    public string buffFailedSkillName;

    /** 気絶確率タイプ */
    public ODDS_TYPE oddsType = ODDS_TYPE.HIGH;

    /** 気絶確率指定(直接指定用) */
    [HideInInspector]
    public int stunOddsDirect = 0;

    /** 指定ユニットに対してのみ有効化フラグ */
    [HideInInspector]
    public bool limitedFeature = false;

    /** 対象とするユニット種別 */
    [HideInInspector]
    public NorvaLix.UnitFeature targetFeature = NorvaLix.UnitFeature.None;

    /// <summary>
    /// Fallback percentages per resist number used by GetDefaultOdds: stunOddsDefault for
    /// LOAD_TABLE and stunOddsDefaultLow for LOW; both hold nine entries.
    /// </summary>
    private int[] stunOddsDefault = {100, 50, 50, 30, 20, 20, 10, 0, 0};
    private int[] stunOddsDefaultLow = {2, 1, 1, 1, 1, 1, 1, 0, 0 };

    /// <summary>
    /// Table IDs for LOW, indexed by skillLevel - 1, so skill levels 1 to 5 map to its five entries
    /// in order.
    /// </summary>
    private int[] ID_STUN_ODDS_BY_LEVEL
        = new int[] { 800000944, 800000945, 800000946, 800000947, 800000948 };
    /// <summary>
    /// Public per-instance ID table for LOAD_TABLE; if it is null, or the skill level points past
    /// its end, GetStunOdds returns 0 and no stun happens.
    /// </summary>
    public int[] IDStunOddsLevel
        = new int[] { 800000944, 800000945, 800000946, 800000947, 800000948 };

    // 気絶確率を取得
    public int GetStunOdds(int resistNo)
    {
        // Each table-driven branch allocates one slot per StunRegist name, so a parsed row can be
        // indexed by resist number.
        int[] stunOdds = null;

        int odds_id = 0;
        int size = 0;
        switch (oddsType)
        {
            case ODDS_TYPE.HIGH:
                // 現在存在する_END分
                size = Enum.GetNames(typeof(NorvaLix.StunRegist)).Length;
                stunOdds = new int[size];

                odds_id = ID_STUN_ODDS;
                break;
            case ODDS_TYPE.LOW:
                // 現在存在する_END分
                size = Enum.GetNames(typeof(NorvaLix.StunRegist)).Length;
                stunOdds = new int[size];

                NorvaLixController2 bc_low = GetTopOwnerBattleController();
                if (bc_low != null)
                {
                    BriterenPlayerBattleController2 playerBC
                       = bc_low.GetComponent<BriterenPlayerBattleController2>();
                    if (playerBC != null)
                    {
                        // Example: a player at skill level 3 reads ID_STUN_ODDS_BY_LEVEL[2].
                        odds_id = ID_STUN_ODDS_BY_LEVEL[playerBC.skillLevel - 1];
                    }
                    else
                    {
                        Debug.LogError(bc_low.name
                                       + " doesn't have Skill Level (NOT PLAYER)....!!");
                        // An owner without a player controller has no skill level, so the odds are
                        // 0 after an error is logged.
                        return 0;
                    }
                }
                break;
            case ODDS_TYPE.LOAD_TABLE:
                {
                    //LOAD_TABLE
                    // 現在存在する_END分
                    size = Enum.GetNames(typeof(NorvaLix.StunRegist)).Length;
                    stunOdds = new int[size];

                    NorvaLixController2 bcLoadTable = GetTopOwnerBattleController();
                    if(bcLoadTable != null)
                    {
                        BriterenPlayerBattleController2 playerBC
                            = bcLoadTable.GetComponent<BriterenPlayerBattleController2>();
                        if(playerBC != null)
                        {
                            if(IDStunOddsLevel != null
                                && (playerBC.skillLevel - 1) < IDStunOddsLevel.Length)
                            {
                                odds_id = IDStunOddsLevel[(playerBC.skillLevel - 1)];
                            }
                            else
                            {
                                //IDが設定されていなければ、気絶しない
                                return 0;
                            }
                        }
                        else
                        {
                            Debug.LogError(bcLoadTable.name
                                           + " doesn't have Skill Level (NOT PLAYER)....!!");
                            return 0;
                        }
                    }
                }
                break;
            case ODDS_TYPE.DIRECT:
                // DIRECT skips the table lookup and returns the configured percentage unchanged.
                return stunOddsDirect;
        }

        // Each entry of the row is one resist number's percentage, in order. Example: "100$50$x"
        // stores 100 and 50 at indexes 0 and 1, and index 2 takes GetDefaultOdds(2) because "x"
        // does not parse.
        string oddsTable = GoeDataTableManager.Instance.GetText(odds_id);
        if (!string.IsNullOrEmpty(oddsTable))
        {
            string [] oddsTableArray = oddsTable.Split('$');
            int index = 0;
            int odds = 0;
            foreach (string oddsStr in oddsTableArray)
            {
                if (!int.TryParse(oddsStr, out odds))
                {
                    odds = GetDefaultOdds(index);
                }
                stunOdds[index] = odds;
                ++index;
            }
            // Returns the slot for the requested resist number; slots the row did not fill stay 0.
            return stunOdds[resistNo];
        }
        // With no row found, the defaults apply; for HIGH, GetDefaultOdds returns 0.
        return GetDefaultOdds(resistNo);
    }

    /// <summary>デフォルト確率取得</summary>
    private int GetDefaultOdds(int registType)
    {
        int[] stunOdds = null;
        // HIGH has no default table and falls to the default case, which returns 0.
        switch (oddsType)
        {
            case ODDS_TYPE.LOW:
                stunOdds = stunOddsDefaultLow;
                break;
            case ODDS_TYPE.LOAD_TABLE:
                stunOdds = stunOddsDefault;
                break;
            case ODDS_TYPE.DIRECT:
                return stunOddsDirect;
            default:
                return 0;
        }

        // An index at or past the end of the chosen table logs a warning and yields 0, meaning no
        // stun.
        if (registType >= stunOdds.Length)
        {
            Debug.LogWarning("Invalid StunRegistType : " + registType);
            return 0;
        }
        return stunOdds[registType];
    }


    // バッファスキルのAssetBundle名取得
    public override void GetAssetBundles(ArrayList abnames)
    {
        // All nine names are added, including the failure skill, whether set or not.
        abnames.Add(buffIdleSkillName);
        abnames.Add(buffInvalidSkillName);
        abnames.Add(buffBreakSkillName);
        abnames.Add(buffDamageSkillName);
        abnames.Add(buffAttackSkillName);
        abnames.Add(buffTurnEndSkillNameS);
        abnames.Add(buffTurnEndSkillNameM);
        abnames.Add(buffTurnEndSkillNameL);
        abnames.Add(buffFailedSkillName);
    }


    // スキルの処理
    public override void RunElement()
    {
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
                        // プレイヤー・敵以外は気絶を食らわない
                        return;
                }
                //戦闘中で無いと気絶は処理しない
                if (!thisBattleControllerScr.IsRunning())
                {
                    return;
                }
                NorvaLix.BuffType buffType
                    = NorvaLix.BuffType.Stun;
                bool doneFlag//重複して気絶しないか調べてるだけ
                    = thisBattleControllerScr.CheckAddBuff(buffType);
                if (!doneFlag)
                {
                    return;
                }
                //指定したタイプのユニットでなかったら気絶を処理しない
                if (limitedFeature == true
                    && !thisBattleControllerScr.CheckFeature(targetFeature))
                {
                    return;
                }
                NorvaLixController2 ownerBC = GetTopOwnerBattleController();
                // No stun when the manager reports the owner's damage as invalidated for an auto
                // NPC; a missing owner controller skips this check.
                if (ownerBC && NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC(ownerBC))
                {
                    return;
                }
                // 気絶確率

                int dice = UnityEngine.Random.Range(1, 101);
                int resistType = thisBattleControllerScr.stunResistNo;
                int stunOdds = GetStunOdds(resistType);
                if (stunOdds < dice)
                {
                    // On a failed roll the failure skill is played directly on the target, and no
                    // buff is set.
                    thisBattleControllerScr.GoDirectSkill(buffFailedSkillName, false, false);
                    return;
                }
                // Stunバフスキル再生用
                string turnEndSkillName = buffTurnEndSkillNameS;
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
                // Unlike the steal element, the sized turn-end skill name is handed to
                // SetSkillBuff instead of being played here.
                thisBattleControllerScr.SetSkillBuff(buffType
                                                     , 1, 0.0f, 0
                                                     , buffIdleSkillName, buffInvalidSkillName
                                                     , buffBreakSkillName, buffDamageSkillName, buffAttackSkillName
                                                     , turnEndSkillName, GetTopOwnerID());
            }
        }
    }
}
