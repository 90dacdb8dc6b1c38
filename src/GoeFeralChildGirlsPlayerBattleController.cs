/*
 * Places the HP display at the name point of the current equipment's avatar body when there is
 * one, otherwise at the unit's own position. In both cases the point is then raised by the unit's
 * vertical scale times GetHpDispOffsetY.
 */
using UnityEngine;

/// <summary>
/// HP表示位置をカスタマイズした娘クラス
/// </summary>
public class GoeFeralChildGirlsPlayerBattleController : GoeGirlsPlayerBattleController
{
        /// <summary>
        /// HPの表示位置の取得
        /// </summary>
        public override UnityEngine.Vector3 GetHpPoint()
        {
                Vector3 ret = myTransform.position;

                GoeAvatarBody avatarBody = null;

                if (myAvatar != null && myAvatar.GetNowEquip() != null)
                {
                        avatarBody = myAvatar.GetNowEquip().GetAvatarBody();
                }
                if (avatarBody != null && avatarBody.myNamePoint != null)
                {
                        ret = avatarBody.myNamePoint.GetPosition();
                }

                // The offset scales with localScale.y, so a unit twice as tall gets twice the
                // lift.
                ret.y += myTransform.localScale.y * GetHpDispOffsetY();
                return ret;
        }
}
