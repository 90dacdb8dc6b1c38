/*
 * Background that, on each DispOn, tweens its vertical position from one configured y to another
 * over a set time with a chosen easing. This runs after the usual display setup, and any earlier
 * move is stopped first so each call restarts the move.
 */
using UnityEngine;

public class NorvaLixMoveUltimateBG : NorvaLixUltimateBG
{
    [SerializeField]
    [Header("NorvaLixMoveUltimateBG")]
    private float m_FromPositionY = 0.0f;

    [SerializeField]
    private float m_ToPositionY = 0.0f;

    [SerializeField]
    private float m_MoveTime = 0.0f;

    [SerializeField]
    private iTween.EaseType m_EaseType = iTween.EaseType.linear;

    private Vector3 m_FromPosition = Vector3.zero;

    private Vector3 m_ToPosition = Vector3.zero;

    public override void DispOn(float time, BriterenSkillManager2 sm, bool destroy)
    {
        // 親クラス処理呼び出し
        base.DispOn(time, sm, destroy);

        // 前回ムーブを停止
        iTween.StopByName(this.gameObject, "PlaneMove");

        // ムーブする座標の設定
        m_FromPosition = new Vector3(transform.position.x, m_FromPositionY, transform.position.z);
        // The from and to positions keep the current world x and z and take only the configured y
        // values. The tween then runs from 0 to 1 over m_MoveTime and feeds OnUpdatePlaneMove by
        // name.
        m_ToPosition = new Vector3(transform.position.x, m_ToPositionY, transform.position.z);

        // ムーブの開始
        iTween.ValueTo(gameObject, iTween.Hash(
            "name", "PlaneMove",
            "from", 0.0f,
            "to", 1.0f,
            "time", m_MoveTime,
            "easetype", m_EaseType,
            "onupdate", "OnUpdatePlaneMove"
        ));
    }

    private void OnUpdatePlaneMove(float value)
    {
        Vector3 newPosition = transform.localPosition;

        // Only y is interpolated: from 0 to 4 at a value of 0.25 gives 1. The x and z of the local
        // position stay as they are.
        newPosition.y = Vector3.Lerp(m_FromPosition, m_ToPosition, value).y;
        
        transform.localPosition = newPosition;
    }
}
