/*
 * Runs a dead-out sequence once a death check passes. On the first run it asks the battle
 * controller whether instant death is blocked and caches the verdict in m_CheckKillFlag. If
 * nothing blocks, each m_MovingDatas entry goes to the skill manager's moving animation once the
 * parent skill's clock reaches its startMovingTime. After the last entry's hokanTime has passed,
 * the controller enters out mode. If the kill is blocked, the element cuts its keepTime, runs any
 * bad-status-invalid buff skill and reports the block reason. m_DoneFlag keeps the out-mode or
 * block step to one call, and EndElement sets out mode if RunElement never reached it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using NorvaLix;

#region BriterenSkillDeadOutMovingElement

/// <summary>
/// BriterenSkillDeadOutMovingElement
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillDeadOutMovingElement")]
public class BriterenSkillDeadOutMovingElement : BriterenSkillDeadOutElement
{
    /// <summary>
    /// MovingData
    /// </summary>
    [Serializable]
    private class MovingData
    {
        /// <summary>
        /// Parent skill time, in the units of GetNowTime, at which this entry's move starts.
        /// Entries are consumed in list order, so a later entry with an earlier start time still
        /// waits for the one before it.
        /// </summary>
        public float startMovingTime   = 0f;
        /// <summary>
        /// Move offset. It is used as given when isWorld is true; otherwise SetMove rotates it by
        /// the skill manager's transform, scales it by the skill scale and flattens it onto the
        /// forward axis.
        /// </summary>
        public Vector3 movingPosition = Vector3.zero;
        /// <summary>
        /// Interpolation time passed to the moving animation. It is also added to the start time to
        /// set when RunElement may switch to out mode after the last entry.
        /// </summary>
        public float hokanTime         = 1f;
        public float moveCurveSpeed    = 2f;
        public bool isWorld            = false;
        public bool isRevivalCollider  = true;
        public bool isDisableCollider  = false;
        /// <summary>
        /// When true, SetMove passes a fixed non-zero value as the custom hit flag instead of 0.
        /// </summary>
        public bool manualCoinAndItemHitCheck = false;
    }

    /// <summary>
    /// MovingList
    /// </summary>
    [HeaderAttribute("BriterenSkillDeadOutMovingElement")]
    [SerializeField]
    private List<MovingData> m_MovingDatas = new List<MovingData>();
    /// <summary>
    /// 死亡オーラ判定が通ったかどうか
    /// </summary>
    private bool? m_CheckKillFlag = null;
    /// <summary>
    /// 移動が終了したかどうか
    /// </summary>
    private bool? m_DoneFlag = null;
    /// <summary>
    /// MovingListのindex
    /// </summary>
    private int m_MovingDataIndex = 0;
    /// <summary>
    /// WaitTime(オーラが消えるまで待つ)
    /// </summary>
    private float m_WaitTimeMoving = 0f;

    /// <summary>
    /// NotifyBlockType
    /// </summary>
    private NotifyBlockType m_NotifyBlockType = NotifyBlockType.None;

    /// <summary>
    /// 実行
    /// </summary>
    public override void RunElement()
    {
        // With either flag set the call does nothing, so the kill check, the move index and the
        // done flag stay as they were.
        if (recoveryFlag || onceFlag)
        {
            return;
        }

        // The kill check runs only once; later calls reuse the cached verdict even if the target's
        // state changes.
        if (m_CheckKillFlag == null)
        {
            // CheckKill returns None when nothing blocks, otherwise the block reason, which is
            // kept for NotifyBlock in the blocked branch.
            m_NotifyBlockType = CheckKill();
            if (m_NotifyBlockType == NotifyBlockType.None)
            {//死亡処理に入る
                m_CheckKillFlag = true;
            }
            else //死亡判定が通らなかった
            {
                m_CheckKillFlag = false;
            }
        }

        if(m_CheckKillFlag != null &&
           (bool)m_CheckKillFlag == true &&
           parentSkill != null)
        {
            // Each call starts at most one move because the index advances by one per move, so two
            // entries due in the same frame start on consecutive calls.
            if (m_MovingDataIndex < m_MovingDatas.Count)
            {
                // Example: with startMovingTime 0.5 and GetNowTime 0.3 the call returns here; at
                // 0.5 or later the move starts.
                if (parentSkill.GetNowTime() < m_MovingDatas[m_MovingDataIndex].startMovingTime)
                {
                    return;
                }
                SetMove(m_MovingDatas[m_MovingDataIndex]);
                // Only the last entry's value matters, since out mode waits for this time once the
                // index passes the end; a start at 0.5 with hokanTime 1 gives 1.5. With an empty
                // list the wait time stays 0.
                m_WaitTimeMoving = parentSkill.GetNowTime() + m_MovingDatas[m_MovingDataIndex].hokanTime;
                m_MovingDataIndex++;
            }
            else if (parentSkill.GetNowTime() >= m_WaitTimeMoving)
            {
                // Setting the flag before calling SetOutMode limits it to one call across later
                // frames and EndElement.
                if(m_DoneFlag == null)
                {
                    m_DoneFlag = true;
                    var controller = GetBattleController();
                    if (controller != null)
                    {
                        controller.SetOutMode(deadHeart);
                    }
                }
            }
        }
        else if(m_CheckKillFlag != null &&
                (bool)m_CheckKillFlag == false)
        {
            // Zeroed on every call in the blocked branch, not just the first.
            keepTime = 0; //cut SkillElement
            if (m_DoneFlag == null)
            {
                m_DoneFlag = true;
                var controller = GetBattleController();
                if (controller != null)
                {
                    // If the target holds an InvalidBadStatus buff, that buff's named skill runs
                    // before the block is reported.
                    var buff = controller.GetBuff(NorvaLix.BuffType.InvalidBadStatus);
                    if(buff != null)
                    {
                        controller.GoDirectSkill(buff.buffInvalidSkillName);
                    }
                    // Reports the reason from CheckKill (UnitFeature or Dodge) at the controller's
                    // target point.
                    controller.NotifyBlock(m_NotifyBlockType, controller.GetTargetPoint());
                }
            }
        }
    }

    /// <summary>
    /// 移動設定行う
    /// </summary>
    /// <param name="movingData"></param>
    private void SetMove(MovingData movingData)
    {
        // Without both the parent skill and its manager, RunElement still consumes the entry but
        // no move starts.
        if (parentSkill && parentSkillManagerScr)
        {
            int customHitFlag = 0;
            if(movingData.manualCoinAndItemHitCheck) 
            {
                // A fixed value replaces the default 0 for the custom hit flag argument.
                customHitFlag = 8388608;
            }

            if (movingData.isWorld)
            {
                parentSkillManagerScr.SetMovingAnimation(
                    movingData.movingPosition,
                    true,
                    movingData.hokanTime,
                    movingData.moveCurveSpeed,
                    movingData.isDisableCollider,
                    customHitFlag,
                    movingData.isRevivalCollider
                    );
            }
            else
            {
                // Converts the local offset to world space with the manager's rotation and scales
                // it by GetSkillScale.
                var v = parentSkillManagerScr.myTransform.rotation * movingData.movingPosition * parentSkillManagerScr.GetSkillScale();
                // The horizontal part is folded onto z, keeping its length and the sign of z; for
                // example (3, 2, -4) becomes (0, 2, -5).
                var y = v.y; v.y = 0;
                var m = v.magnitude; v.z = v.z >= 0 ? m : -m;
                v.y = y; v.x = 0;
                parentSkillManagerScr.SetMovingAnimation(
                    v,
                    true,
                    movingData.hokanTime,
                    movingData.moveCurveSpeed,
                    movingData.isDisableCollider,
                    customHitFlag,
                    movingData.isRevivalCollider
                    );
            }
        }
    }

    /// <summary>
    /// 死亡判定判定かどうか
    /// </summary>
    /// <returns></returns>
    private NotifyBlockType CheckKill()
    {
        // Without a controller nothing can block, so the kill goes ahead.
        var controller = GetBattleController();
        if(controller != null)
        {
            // Immunity is checked before the death damage block, so a unit with both reports
            // UnitFeature.
            if (controller.CheckFeature(UnitFeature.InvalidInstantDeath))
            {
                return NotifyBlockType.UnitFeature;
            }

            if (controller.CheckDeathDamageBlock())
            {
                return NotifyBlockType.Dodge;
            }
        }
        return NotifyBlockType.None;
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void EndElement()
    {
        base.EndElement();
        // Handles an element that ends before RunElement reached the out-mode step, such as one
        // still waiting on a move. Blocked kills are not touched here.
        if(m_CheckKillFlag != null &&
           (bool)m_CheckKillFlag == true &&
           parentSkill != null )
        {
            if(m_DoneFlag == null)
            { // RunElementで実行し損ねた場合
                m_DoneFlag = true;
                var controller = GetBattleController();
                if (controller != null)
                {
                    controller.SetOutMode(deadHeart);
                }
            }
        }
    }
}

#endregion
