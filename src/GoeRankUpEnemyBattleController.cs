/*
 * Enemy battle controller that picks its normal skill from the stage level and can keep its
 * position inside a box set in the Inspector. When limitMoveArea is set, Update first runs the
 * base logic and then clamps the position while the unit is running, and OnDrawGizmos draws the
 * same bounds in the Scene view. When isKinematicAtStandby is set, entering Standby makes the
 * rigidbody kinematic and any other mode makes it dynamic again. GoNormalSkill ignores the index
 * it is given and uses the clamped stage level instead. WaitTime counts down only in frames
 * without hit stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// ランクアップ敵の制御管理.
/// </summary>
public class GoeRankUpEnemyBattleController : GoeEnemyBattleController2
{
    /// <summary>
    /// 移動範囲の制限をする.
    /// </summary>
    public bool limitMoveArea = false;

    #region Version 2 Property.バージョン2用の空間位置情報の定義

    /// <summary>
    /// 移動の横の最大位置情報.
    /// </summary>
    [HideInInspector]
    public float H_MaxPos = 100f;
    /// <summary>
    /// 移動の縦の最大位置情報.
    /// </summary>
    [HideInInspector]
    public float V_MaxPos = 50f;
    /// <summary>
    /// 横方向の最小位置。
    /// </summary>
    [HideInInspector]
    public float H_minPos = 0.0f;
    #endregion

    #region Define.

    /// <summary>
    /// スタンバイ時にキネマティックにするフラグ.
    /// </summary>
    public bool isKinematicAtStandby = false;
    #endregion

    #region Public methods.どこからか触られるかもしれないので個々にまとめておく

    /// <summary>
    /// シーン上にギズモを置いて位置情報の参考とします.
    /// </summary>
    protected void OnDrawGizmos()
    {
        // 移動制限をしている場合にｙ軸の最大位置をギズモで表示する.
        if (limitMoveArea)
        {
            Gizmos.color = Color.red;

            // Both points sit at x = 0 and y = V_MaxPos, with z at the two horizontal bounds. The
            // two rays drop 100 units and the line joins their tops, which marks the z range and y
            // ceiling that CheckPosition enforces. They are drawn in world space, not relative to
            // this object.
            Vector3 scaleV = new Vector3(0f, V_MaxPos, H_minPos);
            Vector3 scaleH = new Vector3(0f, V_MaxPos, H_MaxPos);
            Gizmos.DrawRay(scaleV, Vector3.down * 100);
            Gizmos.DrawRay(scaleH, Vector3.down * 100);
            Gizmos.DrawLine(scaleV, scaleH);
        }
    }

    /// <summary>
    /// 毎フレーム処理関数.
    /// </summary>
    protected override void Update()
    {
        // The base update runs first, so the clamp acts on the position after this frame's
        // movement.
        base.Update();

        // 動作中なら位置を制限する.
        if (limitMoveArea && IsRunning())
        {
            CheckPosition();
        }
    }

    /// <summary>
    /// モード設定時のイベント.
    /// </summary>
    public override void SetNowMode(NorvaLix.CharaMode mode)
    {
        base.SetNowMode(mode);

        // スタンバイの時には、空中で停止.
        if (isKinematicAtStandby && myRigidbody != null)
        {
            // Only Standby freezes the body, so every later mode change turns physics back on.
            switch (mode)
            {
                case NorvaLix.CharaMode.Standby:
                    myRigidbody.isKinematic = true;
                    break;

                default:
                    myRigidbody.isKinematic = false;
                    break;
            }
        }
    }
    #endregion

    #region Check methods.移動の状態をチェックする

    /// <summary>
    /// 位置を移動範囲内に収める.
    /// </summary>
    private void CheckPosition()
    {
        // 位置のチェック.
        Vector3 movePos = myTransform.position;

        // 横方向の範囲.
        if (movePos.z < H_minPos)
        {
            // Keeps z within [H_minPos, H_MaxPos]; for example, z = 120 with a maximum of 100
            // becomes 100. The minimum is tested first, so it wins if the bounds are inverted.
            movePos.z = H_minPos;
        }
        else if (movePos.z > H_MaxPos)
        {
            movePos.z = H_MaxPos;
        }

        // Yの値もチェックしておく.
        if (movePos.y > V_MaxPos)
        {
            // Only a ceiling is enforced on y; nothing limits how low the unit can go.
            movePos.y = V_MaxPos;
        }
        // The whole vector is written back, and x is left as it was.
        myTransform.position = movePos;
    }
    #endregion

    #region Public methods.

    /// <summary>
    /// スキルのレベル.
    /// </summary>
    public int skillLevel
    {
        get
        {
            if (NorvaLixManager.Instance == null)
            {
                // With no manager instance, the level falls back to 1.
                return 1;
            }

            // For example, a stage level of 7 gives 5 and a stage level of 0 gives 1.
            int nowSkillLevel = Mathf.Clamp(NorvaLixManager.Instance.nowStageLv, 1, 5);

            return nowSkillLevel;
        }
    }

    /// <summary>
    /// スキルのレベルを見て、スキルを発動.
    /// いちおうindex情報も受けておく.
    /// </summary>
    public override void GoNormalSkill(int index, bool isMain)
    {
        // The caller's index is overwritten; skill level 3 selects entry 2.
        index = skillLevel - 1;

        string[] nowSkillNames = null;
        // The left-facing list is used only when it has entries and the unit is not facing right;
        // otherwise the normal list is used.
        if (leftNormalSkillNames != null && leftNormalSkillNames.Length > 0 && !CheckRightDirection())
        {
            nowSkillNames = leftNormalSkillNames;
        }
        else
        {
            nowSkillNames = normalSkillNames;
        }


        // An index past the end of the list does nothing; for example, with three names, levels 4
        // and 5 fire no skill.
        if (nowSkillNames != null && index >= 0 && index < nowSkillNames.Length)
        {
            goSkill(nowSkillNames[index], isMain);
        }
    }

    /// <summary>
    /// スキルを直接指定するメソッド.
    /// </summary>
    public void GoDirectNormalSkill(int level)
    {
        // Matches the 0–4 range of skillLevel − 1 and calls the base implementation, so the
        // stage-level selection above is bypassed.
        level = Mathf.Clamp(level, 0, 4);

        base.GoNormalSkill(level, true);
    }
    #endregion

    #region Invoke methods.

    /// <summary>
    /// 一定時間待ちコルーチン.
    /// </summary>
    protected IEnumerator WaitTime(float time)
    {
        while (time > 0f)
        {
            // Waits until the end of each frame and subtracts the frame time only while
            // mySkillManager reports no hit stop, so hit stop lengthens the wait. A time of 0 or
            // less returns at once.
            yield return new WaitForEndOfFrame();

            if (!mySkillManager.IsHitStop())
            {
                time -= Time.deltaTime;
            }
        }
    }
    #endregion
}
