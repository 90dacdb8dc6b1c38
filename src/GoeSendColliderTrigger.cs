/*
 * Forwards a trigger entry to the target gimmick only when hitPlayer is set and the entering
 * collider is on layer 31. The collider must also have an attached rigidbody whose registered
 * battle controller is a Player unit; every other contact is ignored.
 */
using UnityEngine;

/// <summary>
/// collider情報を送信するトリガーコンポーネント.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoeSendColliderTrigger")]
public class GoeSendColliderTrigger : MonoBehaviour
{
    #region Define.

    /// <summary>
    /// ギミックのコントローラ.
    /// </summary>
    public GoeGimmickBattleController2 targetGimmick;

    /// <summary>
    /// プレイヤーへダメージを与えるのならtrue.
    /// </summary>
    public bool hitPlayer = true;
    #endregion
    
    #region Monobehaviour methods based on physics.

	/// <summary>
	/// 進入イベント.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
        if (targetGimmick)
        {
            GameObject obj = other.gameObject;
            int layer = obj.layer;

            bool hit = false;

            // プレイヤー用の処理
            if (hitPlayer && layer == 31)
            {
                Rigidbody body = other.attachedRigidbody;
                if (body != null)
                {
                    // The lookup uses the rigidbody's GameObject instance ID in the pool manager,
                    // so colliders on child objects resolve to the unit that owns them.
                    NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(body.gameObject.GetInstanceID());
                    if (bc && bc.myUnitType == NorvaLix.UnitType.Player)
                    {
                        hit = true;
                    }
                }
            }

            // ギミックにあたったことを知らせる.
            if (hit)
            {
                targetGimmick.NotifyTriggerEnter(other);
            }
        }
	}
    #endregion
}
