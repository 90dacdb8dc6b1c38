/*
 * Lowers the revive count on the parent battle controller's revive controller by downNum and
 * starts downCountSkillName on the parent. For revival enemies it then runs the item drop check
 * tied to the revive count.
 */
using NorvaLix;
using System.Collections;
using UnityEngine;

public class BriterenSkillDownReviveCountElement : BriterenSkillBaseElement2
{
    /// <summary>
    /// Reviveカウントを下げる量
    /// </summary>
    [SerializeField]
    private int downNum = 1;

    /// <summary>
    /// DownCountの際に出すスキルの名前
    /// </summary>
    [SerializeField]
    private string downCountSkillName = string.Empty;

    /// <summary>
    /// 使用する patch data の取得
    /// </summary>
    /// <param name="abnames"></param>
    public override void GetAssetBundles(ArrayList abnames)
    {
        base.GetAssetBundles(abnames);
        abnames.Add(downCountSkillName);
    }

    public override void RunElement()
    {
        // base.RunElement runs before the recovery check, so it also runs during recovery.
        base.RunElement();

        if (recoveryFlag)
        {
            return;
        }

        DownReviveCount();
    }

    /// <summary>
    /// 再生成カウントを下げる処理
    /// </summary>
    private void DownReviveCount()
    {
        if (parentBattleController == null)
        {
            return;
        }

        // 最上位親の reviveController に対して処理する
        GoeReviveController controller = parentBattleController.GetReviveController();
        if (controller == null)
        {
            return;
        }

        // A count of 0 or below stops here, so the follow-up skill and the drop check both need a
        // count above 0.
        if (controller.CurrentRevivalCount <= 0)
        {
            return;
        }
        
        controller.DownRevivalCount(downNum);
        parentBattleController.GoDirectSkill(downCountSkillName);

        // Only enemy units continue to the drop check, and only when the controller is a revival
        // enemy controller.
        if(parentBattleController.myUnitType != UnitType.Enemy)
        {
            return;
        }

        GoeRevivalEnemyBattleController czBattleController = parentBattleController as GoeRevivalEnemyBattleController;
        if (czBattleController == null)
        {
            return;
        }

        // 共通処理を呼び出す
        czBattleController.CheckItemDropAsReviveCount(GetTopOwnerBattleController(), myTransform.position);
    }
}
