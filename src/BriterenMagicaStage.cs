/*
 * Stage component that hands characters their entry and exit spots, camera moves and wait times
 * during a group sequence. Drop and back positions are built lazily, one slot per in-battle doll,
 * and then handed out at random without repeats until every slot has been used. Each camera focus
 * move runs once and is latched by its done flag. The wait getters return a value that grows by a
 * fixed delay on each call, so successive callers are staggered. NotifyStartEnemy2ndSkill clears
 * the slots, flags, counters and waits so the next sequence starts fresh.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 魔法少女ステージ管理クラス
/// </summary>
[ExecuteInEditMode][AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenMagicaStage")]
public class BriterenMagicaStage : BriterenStageParticleStop
{
    [Header("BriterenMagicaStage")]

    [SerializeField] int m_MaxClaraDoll;
    /// <summary>
    /// Number of drop and back slots, and the number of SetCameraFocusForEndLeadEnter calls needed
    /// before the end camera move fires.
    /// </summary>
    [SerializeField] int m_MaxInBattleClaraDoll;
    [SerializeField] float m_WaitTimeCameraFocusForStartLeadEnter;
    [SerializeField] float m_DelayTimeForStartLeadEnter = 0.0f;
    [SerializeField] float m_CameraFocusHokanTimeForEndLeadEnter;
    [SerializeField] float m_WaitTimeCameraFocusForEndLeadEnter;
    [SerializeField] float m_WaitTimeCameraFocusForBack;
    [SerializeField] float m_DelayTimeForDrop = 0.0f;
    [SerializeField] float m_WaitTimeCameraFocusForDrop;

    /// <summary>
    /// Running wait total; each getter call adds its delay to it, and the stage reset zeroes it.
    /// </summary>
    float m_WaitTimeForDrop = 0.0f;
    float m_WaitTimeForStartLeadEnter = 0.0f;

    bool m_IsSomeoneAttacking = false;
    /// <summary>誰か攻撃中かどうか true:誰か攻撃中 / false:誰も攻撃していない</summary>
    public bool IsSomeoneAttacking
    {
        get { return m_IsSomeoneAttacking; }
        set { m_IsSomeoneAttacking = value; }
    }

    [SerializeField] NorvaLixCameraFocusInfo m_CameraFocusForStartLeadEnter = new NorvaLixCameraFocusInfo();
    [SerializeField] Vector3 m_CameraFocusPositionForEndLeadEnter = Vector3.zero;
    /// <summary>
    /// Element 0 is the nearest and element 1 the farthest z offset from the princess base
    /// position; CreateBackPositions reads both, so the array needs two entries.
    /// </summary>
    [SerializeField] float[] m_BackDistanceMinMax = new float[2];
    [SerializeField] NorvaLixCameraFocusInfo m_CameraFocusForBack = new NorvaLixCameraFocusInfo();
    [SerializeField] NorvaLixCameraFocusInfo m_CameraFocusForDrop = new NorvaLixCameraFocusInfo();
    bool m_IsDoneCameraFocusForStartLeadEnter = false;
    bool m_IsDoneCameraFocusForEndLeadEnter = false;
    bool m_IsDoneCameraFocusForBack = false;
    bool m_IsDoneCameraFocusForDrop = false;
    /// <summary>
    /// Counts calls to SetCameraFocusForEndLeadEnter that arrive before the end camera move has
    /// fired.
    /// </summary>
    int m_EndLeadEnterCount = 0;

    List<int> m_UsedClaraDollIndexs = new List<int>();

    List<Vector3> m_BackPositions = new List<Vector3>();
    List<int> m_UsedBackPositionIndexs = new List<int>();
    List<Vector3> m_DropPositions = new List<Vector3>();
    List<int> m_UsedDropPositionIndexs = new List<int>();

    /// <summary>
    /// -1 means no idle motion has been chosen yet.
    /// </summary>
    int m_IdleMotionIndex = -1;

    /// <summary>
    /// 敵二回目の奥義が始まる前に呼ばれる通知
    /// </summary>
    public override void NotifyStartEnemy2ndSkill()
    {
        // Emptying the position lists makes the next Get call rebuild them, so drop spots follow
        // the current camera and back spots get fresh jitter.
        m_DropPositions.Clear();
        m_UsedDropPositionIndexs.Clear();

        m_BackPositions.Clear();
        m_UsedBackPositionIndexs.Clear();

        m_WaitTimeForDrop = 0.0f;
        m_WaitTimeForStartLeadEnter = 0.0f;

        m_WaitTimeCameraFocusForStartLeadEnter = 0.0f;
        m_IsDoneCameraFocusForStartLeadEnter = false;
        
        m_IsDoneCameraFocusForEndLeadEnter = false;
        m_IsDoneCameraFocusForBack = false;
        m_IsDoneCameraFocusForDrop = false;

        m_EndLeadEnterCount = 0;
    }

    /// <summary>
    /// 全員のエンター演出が終わったらカメラを指定位置へ移動させる
    /// </summary>
    /// <returns>待ち時間</returns>
    public float SetCameraFocusForEndLeadEnter(NorvaLixController2 bc)
    {
        if(bc != null)
        {
            if (!m_IsDoneCameraFocusForEndLeadEnter)
            {
                // Counts one caller per call, so each character must call this only once per
                // sequence for the threshold to mean all have finished.
                m_EndLeadEnterCount++;

                // If the camera is missing at this point, the flag stays false and the next call
                // tries again.
                if (m_EndLeadEnterCount >= m_MaxInBattleClaraDoll && (NorvaLixManager.Instance != null))
                {
                    Goe2DCameraController cameraScr = NorvaLixManager.Instance.GetCameraScr();
                
                    if (cameraScr != null)
                    {
                        cameraScr.SetAutoCameraToPosition(m_CameraFocusPositionForEndLeadEnter, m_CameraFocusHokanTimeForEndLeadEnter, false, false, Goe2DCameraController.EndLimitMode.None);
                        m_IsDoneCameraFocusForEndLeadEnter = true;
                    }
                }
            }
        }

        // Returned on every call, even when the camera did not move.
        return m_WaitTimeCameraFocusForEndLeadEnter;
    }

    public float SetCameraFocusForStartLeadEnter(NorvaLixController2 bc)
    {
        if (bc != null)
        {
            // Only the first non-null caller moves the camera. Later callers just receive the wait
            // time.
            if (!m_IsDoneCameraFocusForStartLeadEnter)
            {
                bc.AdjustBattleCamera(m_CameraFocusForStartLeadEnter,null);
                m_IsDoneCameraFocusForStartLeadEnter = true;
            }
        }

        return m_WaitTimeCameraFocusForStartLeadEnter;
    }

    public float SetCameraFocusForBack(NorvaLixController2 bc)
    {
        if (bc != null)
        {
            if (!m_IsDoneCameraFocusForBack)
            {
                bc.AdjustBattleCamera(m_CameraFocusForBack,null);
                m_IsDoneCameraFocusForBack = true;
            }
        }

        return m_WaitTimeCameraFocusForBack;
    }

    public float SetCameraFocusForDrop(NorvaLixController2 bc)
    {
        if (bc != null)
        {
            if (!m_IsDoneCameraFocusForDrop)
            {
                bc.AdjustBattleCamera(m_CameraFocusForDrop,null);
                m_IsDoneCameraFocusForDrop = true;
            }
        }

        return m_WaitTimeCameraFocusForDrop;
    }

    void CreateDropPositions()
    {
        // Builds only when the list is empty. If the manager, camera script or camera is missing,
        // it stays empty and GetDropPosition returns Vector3.zero.
        if (m_DropPositions.Count <= 0 && (NorvaLixManager.Instance != null))
        {
            Goe2DCameraController cameraScr = NorvaLixManager.Instance.GetCameraScr();

            if (cameraScr != null)
            {
                Camera camera = cameraScr.GetCamera();

                if (camera != null)
                {
                    // For a perspective camera, the viewport z here is the distance from the
                    // camera, so the two corners sit at different depths.
                    Vector3 minDropPosition = camera.ViewportToWorldPoint(new Vector3(0.1f, 0.1f, 0.1f));
                    Vector3 maxDropPosition = camera.ViewportToWorldPoint(new Vector3(0.9f, 0.75f, 0.9f));

                    if (m_MaxInBattleClaraDoll > 0)
                    {
                        float totalDistance = maxDropPosition.z - minDropPosition.z;
                        // Example: with 4 slots and world z running from 0 to 8, distance is 2 and
                        // the slots get z 7, 5, 3 and 1, the centre of each slice.
                        float distance = totalDistance / m_MaxInBattleClaraDoll;

                        for (int j = 0; j < m_MaxInBattleClaraDoll; j++)
                        {
                            // x is fixed at 0 and y is taken from the upper viewport corner, so
                            // only z varies between slots.
                            Vector3 dropPosition = new Vector3(0,maxDropPosition.y,((maxDropPosition.z + (distance * 0.5f)) - (distance * (j + 1))));

                            m_DropPositions.Add(dropPosition);
                        }
                    }
                }
            }
        }
    }

    void CreateBackPositions()
    {
        if (m_BackPositions.Count <= 0 && m_MaxInBattleClaraDoll > 0 && (NorvaLixManager.Instance != null) && (NorvaLixManager.Instance.princessUnit != null))
        {
            Vector3 backPosition = NorvaLixManager.Instance.princessUnit.basePosition;

            float totalDistance = (m_BackDistanceMinMax[1] - m_BackDistanceMinMax[0]);
            // Example: with min 2, max 6 and 4 slots, distance is 1. Slot 2 then sits at base z +
            // 4, shifted by up to ±0.3.
            float distance = totalDistance / m_MaxInBattleClaraDoll;

            for (int j = 0; j < m_MaxInBattleClaraDoll; j++)
            {
                // Jitter stays within ±30% of a slot width, so neighbouring slots cannot swap
                // order.
                float alpha = Random.Range(distance * -0.3f, distance * 0.3f);

                float z = backPosition.z + m_BackDistanceMinMax[0] + (distance * j) + alpha;

                Vector3 position = new Vector3(backPosition.x, backPosition.y, z);

                m_BackPositions.Add(position);
            }
        }
    }

    /// <summary>
    /// エンター演出開始のための待ち時間を取得する
    /// </summary>
    /// <returns>待ち時間</returns>
    public float GetWaitTimeForStartLeadEnter()
    {
        // The value is read before the delay is added. After a reset with a delay of 0.5, calls
        // return 0, 0.5, 1.0 and so on.
        float waitTime = m_WaitTimeCameraFocusForStartLeadEnter;

        if (m_DelayTimeForStartLeadEnter > 0.0f)
        {
            m_WaitTimeCameraFocusForStartLeadEnter += m_DelayTimeForStartLeadEnter;
        }

        return waitTime;
    }

    /// <summary>
    /// ドロップ開始のための待ち時間を取得する
    /// </summary>
    /// <returns>待ち時間</returns>
    public float GetWaitTimeForDrop()
    {
        // Same read-then-add pattern as the lead enter wait, using the drop delay.
        float waitTime = m_WaitTimeForDrop;

        if (m_DelayTimeForDrop > 0.0f)
        {
            m_WaitTimeForDrop += m_DelayTimeForDrop;
        }

        return waitTime;
    }

    /// <summary>
    /// ドロップ演出開始位置を取得する
    /// </summary>
    /// <returns>ドロップ開始位置</returns>
    public Vector3 GetDropPosition()
    {
        // Fills the slot list on first use after a reset.
        CreateDropPositions();

        Vector3 position = Vector3.zero;

        // Once every slot has been handed out, the used list is cleared so a new round begins.
        if(m_UsedDropPositionIndexs.Count >= m_DropPositions.Count)
        {
            m_UsedDropPositionIndexs.Clear();
        }

        if(m_DropPositions.Count > 0)
        {
            List<int> unusedDropPositionIndexs = new List<int>();

            // Candidates are bounded by m_MaxInBattleClaraDoll; the bounds check below skips an
            // index the list does not hold.
            for (int i = 0; i < m_MaxInBattleClaraDoll; i++)
            {
                if (m_UsedDropPositionIndexs.Contains(i))
                {
                    continue;
                }

                unusedDropPositionIndexs.Add(i);
            }

            if (unusedDropPositionIndexs.Count > 0)
            {
                // The pick is random among the unused slots and is marked used, so no slot repeats
                // within a round.
                int dropIndex = unusedDropPositionIndexs[Random.Range(0, unusedDropPositionIndexs.Count)];

                if (dropIndex < m_DropPositions.Count)
                {
                    position = m_DropPositions[dropIndex];
                    m_UsedDropPositionIndexs.Add(dropIndex);
                }
            }
        }

        return position;
    }

    /// <summary>
    /// お帰り演出開始位置を取得する
    /// </summary>
    /// <returns>お帰り開始位置</returns>
    public Vector3 GetBackPosition()
    {
        // Same round-based random pick as GetDropPosition, applied to the back slots. It returns
        // Vector3.zero when no slot could be built.
        CreateBackPositions();

        Vector3 position = Vector3.zero;

        if (m_UsedBackPositionIndexs.Count >= m_BackPositions.Count)
        {
            m_UsedBackPositionIndexs.Clear();
        }

        if (m_BackPositions.Count > 0)
        {
            List<int> unusedBackPositionIndexs = new List<int>();

            for (int i = 0; i < m_MaxInBattleClaraDoll; i++)
            {
                if (m_UsedBackPositionIndexs.Contains(i))
                {
                    continue;
                }

                unusedBackPositionIndexs.Add(i);
            }

            if (unusedBackPositionIndexs.Count > 0)
            {
                int dropIndex = unusedBackPositionIndexs[Random.Range(0, unusedBackPositionIndexs.Count)];

                if (dropIndex < m_BackPositions.Count)
                {
                    position = m_BackPositions[dropIndex];
                    m_UsedBackPositionIndexs.Add(dropIndex);
                }
            }
        }

        return position;
    }

    /// <summary>
    /// まだ使用されていないクララドールのインデックスを取得する
    /// </summary>
    /// <returns>クララドールの空きインデックス(-1 空きなし)</returns>
    public int GetUnusedClaraDollIndex()
    {
        int index = -1;

        // All indices used, so a new round starts. The method returns -1 only when m_MaxClaraDoll
        // is zero or less.
        if(m_UsedClaraDollIndexs.Count >= m_MaxClaraDoll)
        {
            m_UsedClaraDollIndexs.Clear();
        }

        List<int> unusedClaraDollIndexs = new List<int>();

        for(int i=0;i< m_MaxClaraDoll;i++)
        {
            if(m_UsedClaraDollIndexs.Contains(i))
            {
                continue;
            }

            unusedClaraDollIndexs.Add(i);
        }

        if(unusedClaraDollIndexs.Count > 0)
        {
            // Random unused index, recorded so it is not returned again until the round resets.
            index = unusedClaraDollIndexs[Random.Range(0, unusedClaraDollIndexs.Count)];
            m_UsedClaraDollIndexs.Add(index);
        }

        return index;
    }

    /// <summary>
    /// 待機モーションのインデックス番号(0 または 1)を取得する
    /// 待機モーションの片方しか使っていない場合などはこちらでモーションを選択して下さい
    /// </summary>
    public int GetIdleMotionIndex()
    {
        // The first call picks at random; the flip below then applies on every call.
        if(m_IdleMotionIndex < 0)
        {
            m_IdleMotionIndex = (Random.Range(0, 100) < 50) ? 0 : 1;
        }

        // Alternates 0 and 1 on each call, so consecutive callers get different idle motions.
        m_IdleMotionIndex = (m_IdleMotionIndex == 0) ? 1 : 0;

        return m_IdleMotionIndex;
    }
}
