/*
 * An anchor piece of a jointed gimmick. Its parent is set through Init, where a null parent is
 * ignored, and it exposes its own HingeJoint. When a mode change leaves it dead, it tells the
 * parent which anchor broke and disables its collider.
 */
using UnityEngine;

[ExecuteInEditMode, AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeJointAnchorGimmickBattleController2")]
/// <summary>
/// ギミックの構成用
/// goeのアンカーにHingeJointが設定されているギミック
/// </summary>
public class GoeJointAnchorGimmickBattleController2 : GoeGimmickBattleController2
{

    #region キャッシュ参照する参照

    [HideInInspector]
    public BriterenDoubleJointGimmickBattleController2 parentGimmick;

    #endregion

    public HingeJoint hinge
    {
        get
        {
            // Looks the component up on every access instead of caching it.
            return GetComponent<HingeJoint>();
        }
    }
        
    public void Init(BriterenDoubleJointGimmickBattleController2 parent)
    {
        if ( parent == null)
        {
            return;
        }
        parentGimmick = parent;
    }

    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        // Runs the base spring-joint release before the anchor-specific handling.
        base.battleChangeMode(oldmode);

        if ( IsDead() )
        {
            if ( parentGimmick )
            {
                parentGimmick.NotifyBreakAnchor(this);
            }

            Collider col = GetComponent<Collider>();
            if ( col )
            {
                col.enabled = false;
            }
        }
    }

}
