/*
 * Shows as many floating-eye objects on the character's equipment as its skill level calls for.
 * SetFunnel finds the equipped asset that belongs to this character's category. It then enables
 * the first N numbered objects of that asset and disables the rest. It runs again on battle
 * initialization, preview and party-screen restarts, level changes and equipment changes, so the
 * display follows the current state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// BriterenCyborg BattleController
/// </summary>
[ExecuteInEditMode]
public class BriterenCyborgBattleController2 : BriterenPlayerBattleController2 {

    /// <summary>
    /// マシン少女の装備カテゴリID
    /// </summary>
    private const int MY_EQUIP_CATEGORY = 47;


    /// <summary>
    /// レベル別の浮遊する目の数
    /// </summary>
    private readonly int[] FUNNEL_NUM = {1, 3, 5, 7, 9};

    // +---+--------------+
    // | 1 | 1            |
    // | 2 | 3            |
    // | 3 | 5            |
    // | 4 | 7            |
    // | 5 | 9            |
    // +---+--------------+


    /// <summary>
    /// 現在のスキルレベルに応じた浮遊する目の数を取得します (1～5)
    /// </summary>
    public int CurrentFunnelNum {
        get {
            // skillLevel must be between 1 and 5; any other level throws. For example, level 3
            // gives FUNNEL_NUM[2] = 5 eyes.
            return FUNNEL_NUM[skillLevel - 1];
        }
    }

    /// <summary>
    /// スキルレベルに対応した 浮遊する目の数を取得する (1～5)
    /// </summary>
    /// <param name="skillLv">スキルレベル</param>
    public int getFunnelNumByLevel(int skillLv) {
        return FUNNEL_NUM[skillLv - 1];
    }

    /// <summary>
    /// 戦闘の初期化処理
    /// </summary>
    /// <returns>コルーチン</returns>
    public override IEnumerator NotifyBattleInitialize() {
        // SetFunnel runs when this method is called, before the returned base coroutine is
        // iterated.
        SetFunnel();
        return base.NotifyBattleInitialize();
    }

    /// <summary>
    /// プレビュー再開処理
    /// </summary>
    public override void RestartSkillPreView() {
        base.RestartSkillPreView();
        SetFunnel();
    }

    /// <summary>
    /// パーティ編成の表示再開処理
    /// </summary>
    public override void RestartNPCLevelUp() {
        base.RestartNPCLevelUp();
        SetFunnel();
    }

    /// <summary>
    /// スキルレベルの設定
    /// </summary>
    /// <param name="level">スキルレベル</param>
    public override void SetSkillLevel(int level) {
        base.SetSkillLevel(level);
        SetFunnel();
    }

    /// <summary>
    /// パーティ編成の切り替え通知
    /// </summary>
    public override void NotifyChangeEquip() {
        base.NotifyChangeEquip();
        SetFunnel();
    }

    /// <summary>
    /// 浮遊する目の表示を設定
    /// </summary>
    public void SetFunnel() {
        SetFunnel(this.CurrentFunnelNum);
    }

    /// <summary>
    /// 浮遊する目の表示を設定
    /// </summary>
    /// <param name="num">表示する目の数</param>
    public void SetFunnel(int num) {
        // When GetNowEquip returns null, nothing is changed.
        BriterenAvatarRequest avatarRequest = this.myAvatar.GetNowEquip();

        if (avatarRequest != null) {

            //装備のIDの頭3桁がマシン少女と一緒のものを抽出
            string find_equip = string.Empty;
            foreach (string eqAsset in avatarRequest.equipAssetNames) {
                if (string.IsNullOrEmpty(eqAsset)) {
                    continue;
                }
                // For example, "P_470012" becomes "470012". Names that do not parse as integers
                // are skipped.
                string part = eqAsset.Replace("P_", string.Empty);
                int itemId;
                if(int.TryParse(part, out itemId)) {
                    if(GoeDataTableManager.Instance.ContainsId("itemdatas", itemId)) {
                        int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "category");
                        // A match by category ends the search at once.
                        if (category == MY_EQUIP_CATEGORY) { // 独自カテゴリ
                            find_equip = eqAsset;
                            break;
                        }
                    }
                    else {
                        int r_start = 470000;
                        int r_end = 479999;
                        // An id with no itemdatas row counts when it falls between 470000 and
                        // 479998. This does not stop the loop, so a later entry can replace the
                        // match.
                        if(r_start <= itemId && itemId < r_end) {
                            find_equip = eqAsset;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(find_equip)) { // 対象が無い場合はスキップ
                return;
            }


            int funnelInd = 1;
            GameObject funnelObj = null;
            // Keys are the asset name followed by 1, 2, 3 and so on. TryGetValue sets funnelObj to
            // null on a missing key, so the loop stops at the first gap. With num 3, objects 1 to
            // 3 are shown and objects 4 onward are hidden.
            do {
                string funnelKey = find_equip + funnelInd.ToString();
                if (avatarRequest.equip2obj.TryGetValue(funnelKey, out funnelObj)) {
                    var renderer = funnelObj.GetComponent<Renderer>();
                    if (renderer != null) {
                        if(funnelInd < num + 1) {
                            renderer.enabled = true;
                        }
                        else {
                            renderer.enabled = false;
                        }
                    }
                }
                ++funnelInd;
            } while (funnelObj != null);
        }
    }
}
// EOF
