/*
 * Turns the top-owner battle controller to face its enemy target and gives its rigidbody a
 * one-shot impulse toward that point, with direction mode set to Free. The previous mode is saved
 * on the first run that reaches the push, and EndElement or StopElement restores it and clears the
 * saved flag so the next activation saves it again.
 */
using UnityEngine;

public class BriterenSkillTargetForceElement : BriterenSkillBaseElement2
{
  public float forcePower = 1f;

  [System.NonSerialized]
  private NorvaLix.DirMode tempDirMode;

  [System.NonSerialized]
  private bool dirModeSaved = false;

  #region implemeted BaseElement

  /// <summary>
  /// 要素の実行
  /// </summary>
  public override void RunElement ()
  {
    //リカバリーなら抜ける
    if (recoveryFlag)
    {
      return;
    }

    if (parentSkillManagerScr)
    {
      NorvaLixController2 bc = this.GetTopOwnerBattleController ();

      if (bc == null || !bc.IsRunning ())
      {
        return;
      }

      //敵がいない時は抜ける
      if (!bc.CheckEnemyTarget ())
      {
        return;
      }

      // Saving only once keeps later runs from overwriting the saved mode with the Free mode set
      // on the next line.
      if (!dirModeSaved)
      {
        tempDirMode = bc.GetDirMode ();
        dirModeSaved = true;
      }
      bc.SetDirMode (NorvaLix.DirMode.Free, true);

      Vector3 enemy = bc.GetEnemyTargetPoint ();

      //方向(ベクトル)を取得して回転させる
      Vector3 vec = enemy - bc.myTransform.position;
      Quaternion rotTo = Quaternion.LookRotation (vec);
      bc.myTransform.rotation = rotTo;

      // The impulse size is forcePower whatever the distance: vec (3,0,4) normalizes to
      // (0.6,0,0.8), and forcePower 2 pushes (1.2,0,1.6).
      Vector3 forpow = vec.normalized * forcePower;
      bc.myRigidbody.AddForce (forpow, ForceMode.Impulse);     
    }
  }

  private void EndAddForce ()
  {
    // The flag is cleared before the null check, so the next push captures the mode again even
    // when no controller is found here.
    dirModeSaved = false;
    NorvaLixController2 bc = this.GetTopOwnerBattleController ();
    if (bc == null)
    {
      return;
    }

    bc.SetDirMode (tempDirMode, true);
  }

  /// <summary>
  /// 要素の最後に呼ばれる（正常・異常で終了した場合に呼ばれる)
  /// </summary>
  public override void EndElement ()
  {
    base.EndElement ();
    EndAddForce ();
  }
  
  /// <summary>
  /// 要素が途中中断した場合に呼ばれる
  /// </summary>
  public override void StopElement ()
  {
    base.StopElement ();
    EndAddForce ();
  }

  #endregion
}
