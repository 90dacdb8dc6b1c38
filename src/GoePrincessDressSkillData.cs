/*
 * Loads one dress item's skill row from the "princess_skill_datas" table into read-only
 * properties, and lists the asset bundles that skill needs. The parameterless constructor only
 * resets fields through Clear. The id constructor calls Initialize, which resets first and then
 * fills each property whose column exists in the table. If the table manager, the table or the id
 * is missing, every value stays at Clear's defaults, so callers see DressItemId 0, SkillType None
 * and SkillAttackRate 1.0. GetLimitKick maps a level to one of the six kick thresholds, and
 * GetUseAssetBundleNames picks the loaded names that need preloading.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プリンセスシリーズ これはGoeDataTableManager.GetTableData("princess_skill_datas");についての情報
/// </summary>
public class GoePrincessDressSkillData
{
    /// <summary>
    /// ドレスのタイプ
    /// </summary>
    public enum DressSkillType
    {
        /// <summary>
        /// スキルなし
        /// </summary>
        None = 0,
        /// <summary>
        /// NPC
        /// </summary>
        NPC = 1,
        /// <summary>
        /// 敵
        /// </summary>
        Enemy = 2
    }
    public GoePrincessDressSkillData()
    {
        // Parameterless construction gives the Clear defaults, an empty skill with type None and
        // rate 1.0.
        Clear();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public GoePrincessDressSkillData(int dressItemId)
    {
        // Initialize calls Clear itself, so the defaults are in place even when the lookup fails.
        this.Initialize(dressItemId);
    }
    /// <summary>
    /// dressItemId
    /// </summary>
    public int DressItemId { get; private set; }
    /// <summary>
    /// 必要キック数のリスト(0個)
    /// </summary>
    public int SkillLv0LimitKick { get; private set; }
    /// <summary>
    /// 必要キック数のリスト(1個)
    /// </summary>
    public int SkillLv1LimitKick { get; private set; }
    /// <summary>
    /// 必要キック数のリスト(2個)
    /// </summary>
    public int SkillLv2LimitKick { get; private set; }
    /// <summary>
    /// 必要キック数のリスト(3個)
    /// </summary>
    public int SkillLv3LimitKick { get; private set; }
    /// <summary>
    /// 必要キック数のリスト(4個)
    /// </summary>
    public int SkillLv4LimitKick { get; private set; }
    /// <summary>
    /// 必要キック数のリスト(5個)
    /// </summary>
    public int SkillLv5LimitKick { get; private set; }
    /// <summary>
    /// ドレスのタイプ
    /// </summary>
    public DressSkillType SkillType { get; private set; }
    /// <summary>
    /// 召喚キャラ
    /// </summary>
    public int NpcJobId { get; private set; }
    /// <summary>
    /// 装着武器
    /// </summary>
    public int EquipWeaponItemId { get; private set; }
    /// <summary>
    /// 敵弾Prefab
    /// </summary>
    public string EnemyBallPrefabName { get; private set; }
    /// <summary>
    /// 召喚キャラのAB
    /// </summary>
    public string EnemyPrefabName { get; private set; }
    /// <summary>
    /// スキル属性
    /// </summary>
    public int AttributeType { get; private set; }
    /// <summary>
    /// スキル属性倍率
    /// </summary>
    public float SkillAttackRate { get; private set; }
    /// <summary>
    /// スキル名テキストID
    /// </summary>
    public int SkillTextId { get; private set; }
    /// <summary>
    /// 説明テキストID(未使用)
    /// </summary>
    public int SkillExplainId { get; private set; }
    /// <summary>
    /// アイコンID
    /// </summary>
    public int SkillIconId { get; private set; }
    /// <summary>
    /// カットイン
    /// </summary>
    public string CutInSkillName { get; private set; }
    /// <summary>
    /// 召喚
    /// </summary>
    public string SummonSkillName { get; private set; }


    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(int dressItemId)
    {
        // Resetting before the lookup means a reused instance given an unknown id keeps nothing
        // from the id it held before.
        this.Clear();

        // Each guard (manager, table, id) falls through silently; nothing is raised and the object
        // simply stays cleared.
        if (GoeDataTableManager.Instance != null)
        {
            GoeTableData _t = GoeDataTableManager.Instance.GetTableData("princess_skill_datas");
            if (_t != null)
            {
                if (_t.ContainsId(dressItemId))
                {
                    // DressItemId is set only after the id is confirmed in the table, so a nonzero
                    // value shows the row was found.
                    this.DressItemId = dressItemId;

                    // Each column is read only if the table has that key, so an absent column
                    // leaves the Clear default (0 or empty string) instead of failing;
                    // need_kick_num_0 to need_kick_num_5 fill the thresholds for levels 0 to 5.
                    if (_t.ContainsKey("need_kick_num_0")) { this.SkillLv0LimitKick = _t.GetIntFromId(this.DressItemId, "need_kick_num_0"); }
                    if (_t.ContainsKey("need_kick_num_1")) { this.SkillLv1LimitKick = _t.GetIntFromId(this.DressItemId, "need_kick_num_1"); }
                    if (_t.ContainsKey("need_kick_num_2")) { this.SkillLv2LimitKick = _t.GetIntFromId(this.DressItemId, "need_kick_num_2"); }
                    if (_t.ContainsKey("need_kick_num_3")) { this.SkillLv3LimitKick = _t.GetIntFromId(this.DressItemId, "need_kick_num_3"); }
                    if (_t.ContainsKey("need_kick_num_4")) { this.SkillLv4LimitKick = _t.GetIntFromId(this.DressItemId, "need_kick_num_4"); }
                    if (_t.ContainsKey("need_kick_num_5")) { this.SkillLv5LimitKick = _t.GetIntFromId(this.DressItemId, "need_kick_num_5"); }

                    // The stored integer is cast straight to the enum: 0 is None, 1 NPC, 2 Enemy,
                    // and any other number becomes an unnamed enum value without error.
                    if (_t.ContainsKey("skill_type")) { this.SkillType = (DressSkillType)_t.GetIntFromId(this.DressItemId, "skill_type"); }
                    if (_t.ContainsKey("npc_job_id")) { this.NpcJobId = _t.GetIntFromId(this.DressItemId, "npc_job_id"); }
                    if (_t.ContainsKey("equip_weapon_item_id")) { this.EquipWeaponItemId = _t.GetIntFromId(this.DressItemId, "equip_weapon_item_id"); }
                    if (_t.ContainsKey("enemy_ball_prefab_name")) { this.EnemyBallPrefabName = _t.GetStringFromId(this.DressItemId, "enemy_ball_prefab_name"); }
                    if (_t.ContainsKey("enemy_prefab_name")) { this.EnemyPrefabName = _t.GetStringFromId(this.DressItemId, "enemy_prefab_name"); }
                    if (_t.ContainsKey("attribute_type")) { this.AttributeType = _t.GetIntFromId(this.DressItemId, "attribute_type"); }
                    // The table holds the rate as an integer percentage, e.g. 150 becomes 1.5f and
                    // 100 becomes 1.0f; without the column the Clear default of 1.0 stays, so the
                    // multiplier is neutral.
                    if (_t.ContainsKey("rate")) { this.SkillAttackRate = _t.GetIntFromId(this.DressItemId, "rate") * 0.01f; }
                    if (_t.ContainsKey("skill_text_id")) { this.SkillTextId = _t.GetIntFromId(this.DressItemId, "skill_text_id"); }
                    if (_t.ContainsKey("skill_explain_text_id")) { this.SkillExplainId = _t.GetIntFromId(this.DressItemId, "skill_explain_text_id"); }
                    if (_t.ContainsKey("icon_id")) { this.SkillIconId = _t.GetIntFromId(this.DressItemId, "icon_id"); }
                    if (_t.ContainsKey("cutin_skill_name")) { this.CutInSkillName = _t.GetStringFromId(this.DressItemId, "cutin_skill_name"); }
                    if (_t.ContainsKey("summon_skill_name")) { this.SummonSkillName = _t.GetStringFromId(this.DressItemId, "summon_skill_name"); }
                }
            }
        }
    }


    /// <summary>
    /// 使用するアセットバンドル名のリストを返す
    /// </summary>
    /// <returns></returns>
    public List<string> GetUseAssetBundleNames()
    {
        // A new list on each call, filled in the order cut-in, summon, bullet, enemy; it is empty
        // when no name qualifies.
        List<string> _returnList = new List<string>();
        // Cut-in and summon names are added whenever they are non-empty, with no prefix check.
        if (!string.IsNullOrEmpty(this.CutInSkillName)) _returnList.Add(this.CutInSkillName);

        if (!string.IsNullOrEmpty(this.SummonSkillName)) _returnList.Add(this.SummonSkillName);

        // Bullet and enemy prefab names are added only when they begin with "P_", e.g. "P_ball01"
        // is added and "ball01" is not.
        if (!string.IsNullOrEmpty(this.EnemyBallPrefabName) && this.EnemyBallPrefabName.StartsWith("P_")) _returnList.Add(this.EnemyBallPrefabName);

        if (!string.IsNullOrEmpty(this.EnemyPrefabName) && this.EnemyPrefabName.StartsWith("P_")) _returnList.Add(this.EnemyPrefabName);

        return _returnList;
    }


    /// <summary>
    /// データを消去
    /// </summary>
    private void Clear()
    {
        // Ids and thresholds go to 0 and strings to empty rather than null, so later IsNullOrEmpty
        // checks and string concatenation never meet null from this class.
        this.DressItemId = 0;
        this.SkillLv0LimitKick = 0;
        this.SkillLv1LimitKick = 0;
        this.SkillLv2LimitKick = 0;
        this.SkillLv3LimitKick = 0;
        this.SkillLv4LimitKick = 0;
        this.SkillLv5LimitKick = 0;
        this.SkillType = DressSkillType.None;
        this.NpcJobId = 0;
        this.EquipWeaponItemId = 0;
        this.EnemyBallPrefabName = string.Empty;
        this.EnemyPrefabName = string.Empty;
        this.AttributeType = 0;
        // The rate defaults to 1.0, not 0, so a skill with no rate column keeps a neutral
        // multiplier.
        this.SkillAttackRate = 1.0f;
        this.SkillTextId = 0;
        this.SkillExplainId = 0;
        this.SkillIconId = 0;
        this.CutInSkillName = string.Empty;
        this.SummonSkillName = string.Empty;
    }

    /// <summary>
    /// Returns the kick threshold for a skill level; levels 0 to 5 select the matching property.
    /// </summary>
    public int GetLimitKick(int _lv)
    {
        switch (_lv)
        {
            case 0: return SkillLv0LimitKick;
            case 1: return SkillLv1LimitKick;
            case 2: return SkillLv2LimitKick;
            case 3: return SkillLv3LimitKick;
            case 4: return SkillLv4LimitKick;
            case 5: return SkillLv5LimitKick;
        }
        // Any level outside 0 to 5, negative or larger, falls back to the level 0 threshold
        // instead of throwing; e.g. GetLimitKick(7) returns SkillLv0LimitKick.
        return SkillLv0LimitKick;
    }


    /// <summary>
    /// ログでデータを見るの用
    /// </summary>
    private void DebugPrint()
    {
        // Writes every property to the Unity log, one line each, between separator lines.
        Debug.Log("GoePrincessDressSkillData ----------");
        Debug.Log("DressItemId->" + this.DressItemId);
        Debug.Log("SkillLv0LimitKick->" + this.SkillLv0LimitKick);
        Debug.Log("SkillLv1LimitKick->" + this.SkillLv1LimitKick);
        Debug.Log("SkillLv2LimitKick->" + this.SkillLv2LimitKick);
        Debug.Log("SkillLv3LimitKick->" + this.SkillLv3LimitKick);
        Debug.Log("SkillLv4LimitKick->" + this.SkillLv4LimitKick);
        Debug.Log("SkillLv5LimitKick->" + this.SkillLv5LimitKick);
        Debug.Log("SkillType->" + this.SkillType);
        Debug.Log("NpcJobId->" + this.NpcJobId);
        Debug.Log("EquipWeaponItemId->" + this.EquipWeaponItemId);
        Debug.Log("EnemyBallPrefabName->" + this.EnemyBallPrefabName);
        Debug.Log("EnemyPrefabName->" + this.EnemyPrefabName);
        Debug.Log("AttributeType->" + this.AttributeType);
        Debug.Log("SkillAttackRate->" + this.SkillAttackRate);
        Debug.Log("SkillTextId->" + this.SkillTextId);
        Debug.Log("SkillExplainId->" + this.SkillExplainId);
        Debug.Log("SkillIconId->" + this.SkillIconId);
        Debug.Log("CutInSkillName->" + this.CutInSkillName);
        Debug.Log("SummonSkillName->" + this.SummonSkillName);
        Debug.Log("------------------------------------");
    }
}
