/*
 * After the base rank handling, the whole GameObject is shown or hidden according to the Enable
 * flag of that rank's entry. Ranks count from 1, so rank 1 reads element 0.
 */
using UnityEngine;

/// <summary>
/// ランクに応じて表示を切替えるサーチギミック
/// </summary>
public sealed class GoeSearchRobotGimmick : BriterenSearchGimmickBattleController
{
        [System.Serializable]
        class StatusRankData
        {
                public bool Enable = true;
        }

        /// <summary>
        /// ランク別の機体ステータスデータ
        /// </summary>
        [Header("GoeSearchRobotGimmickParameters")]
        [SerializeField]
        StatusRankData[] m_StatusRankDatas;

        /// <summary>
        /// ランク別ステータスを適用する
        /// </summary>
        /// <param name="rank"> ランク番号（1～） </param>
        public override void SetRankStatus(int rank)
        {
                base.SetRankStatus(rank);

                // For example, rank 3 reads m_StatusRankDatas[2]. A rank past the end of the array
                // leaves the active state as it was.
                int datanum = rank - 1;
                if (datanum < m_StatusRankDatas.Length && myGameObject != null)
                {
                        myGameObject.SetActive(m_StatusRankDatas[datanum].Enable);
                }
        }
}
