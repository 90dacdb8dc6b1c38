/*
 * A gimmick whose current normal skill index picks an "enter" skill from a parallel array of
 * names. ResetData puts that index back to a configured starting value.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 通常攻撃スキルを切替えるギミック
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeGimmickBattleController2")]
public class GoeSwitchGimmickBattleController : GoeGimmickBattleController2
{
        /// <summary> 開始時の通常スキルインデックス </summary>
        [Header("開始ノーマルスキルインデックス")]
        public int startNormalSkillIndex;

        /// <summary> 通常攻撃スキルに応じたenterスキルデータ </summary>
        [Header("現在のノーマルスキルインデックスに対応した初期化(enter)スキル")]
        public string[] enterSkillNames;

        /// <summary> 死亡・場外時にenterスキルを処理しないフラグ </summary>
        [Header("死亡・場外時にはenterスキルを実行させないフラグ")]
        public bool noEnterSkillBattleRetire = true;

        /// <summary>
        /// アセット名リストを取得する
        /// </summary>
        /// <param name="abnames"> アセット名リスト </param>
        protected override void getAssetBundleNames(ArrayList abnames)
        {
                base.getAssetBundleNames(abnames);

                // スキル
                if (enterSkillNames != null)
                {
                        // Null or empty entries are skipped, so an index with no enter skill adds
                        // no asset name.
                        for (int i = 0; i < enterSkillNames.Length; i++)
                        {
                                if (string.IsNullOrEmpty(enterSkillNames[i]) == false)
                                {
                                        abnames.Add(enterSkillNames[i]);
                                }
                        }
                }
        }

#region ダイレクトテンション系
        /// <summary>
        /// 通常攻撃を初期化する
        /// </summary>
        public override void GoEnterSkill()
        {
                /// リトライなどで場外に消えている場合はダイレクトスキルを処理しない
                if (noEnterSkillBattleRetire)
                {
                        // With the flag on, a unit that is no longer running (for example, after
                        // death or leaving the field) skips its enter skill.
                        if (!IsRunning())
                        {
                                return;
                        }
                }

                // enterスキルデータがあれば、ダイレクトスキルとして処理する
                if (enterSkillNames != null
                        && normalSkillIndex >= 0
                        && normalSkillIndex < enterSkillNames.Length
                        && string.IsNullOrEmpty(enterSkillNames[normalSkillIndex]) == false)
                {
                        // The enter skill fires only when the current index falls inside the array
                        // and its entry is non-empty. For example, index 1 with two names fires
                        // enterSkillNames[1], while index 2 fires nothing.
                        goSkill(enterSkillNames[normalSkillIndex], true, false);
                }
        }
#endregion

#region 制御関数

        /// <summary>
        /// バトル時の状態を初期化する
        /// </summary>
        public override void ResetData()
        {
                // After the base reset, normalSkillIndex is set back to startNormalSkillIndex, so
                // the next GoEnterSkill uses the starting entry.
                base.ResetData();

                // 通常攻撃の設定をリセットする
                normalSkillIndex = startNormalSkillIndex;
        }
#endregion
}
