/*
 * Adds two optional skill names, one for each facing direction, to the player battle controller.
 * Both names join the list of asset bundles to load. GoCancelLargeScaleMagicSkill runs the name
 * that matches the current facing through the skill manager.
 */
using System.Collections;
using UnityEngine;

// アバター：キャラクター（プレイヤーキャラ）
// INDEXバトルのキャラ用バトルコントローラ機能
public class GoeIndexBattleController : BriterenPlayerBattleController2
{
    // セッティング
    [SerializeField]
    private string m_RightCancelLargeScaleMagicSkillName = string.Empty;

    // セッティング
    [SerializeField]
    private string m_LeftCancelLargeScaleMagicSkillName = string.Empty;

    // ロードが必要なアセットバンドルをすべて取得
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        // The base list is filled first, so the two skill bundles are added after the inherited
        // names.
        base.getAssetBundleNames(abnames);

        // 追加のアセットバンドル
        if (!string.IsNullOrEmpty(m_RightCancelLargeScaleMagicSkillName))
        {
            abnames.Add(m_RightCancelLargeScaleMagicSkillName);
        }

        if (!string.IsNullOrEmpty(m_LeftCancelLargeScaleMagicSkillName))
        {
            abnames.Add(m_LeftCancelLargeScaleMagicSkillName);
        }
    }

    // 大魔法スキル（敵を倒す効果なし）のモーションに移行
    // 実行した場合：キャンセル秒数を返す
    // 中断した場合：0.0fを返す
    public float GoCancelLargeScaleMagicSkill()
    {
        float dummyA = 0f;
        float dummyB = 0f;
        // The right-facing name is used when CheckRightDirection returns true, and the left one
        // otherwise, so each direction can point to its own bundle.
        string cancelLargeScaleMagicSkillName = CheckRightDirection() ? m_RightCancelLargeScaleMagicSkillName : m_LeftCancelLargeScaleMagicSkillName;
        if (mySkillManager != null && !string.IsNullOrEmpty(cancelLargeScaleMagicSkillName))
        {
            mySkillManager.ExecParallelAssetPoolSkill(cancelLargeScaleMagicSkillName, out dummyA, out dummyB);
        }

        // dummyA takes the first out value of ExecParallelAssetPoolSkill. It stays 0 when there is
        // no skill manager or the chosen name is empty, so callers get 0 in either case.
        return dummyA;
    }
}
