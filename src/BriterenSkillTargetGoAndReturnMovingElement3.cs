/*
 * Extends the go, hold and return mover with more options: restarting from the current position or
 * re-targeting on the first run frame, following the target during Move1, pinning y or z to the
 * position first seen, locking facing, skipping the return leg, and escaping overlapping colliders
 * on finish. RunElement repeats the parent loop with these hooks added, and finish ends the
 * movement for normal completion, EndElement and StopElement alike.
 */
using UnityEngine;

/// <summary>
/// スキルintervalElement(ターゲットに向かって移動して待機して移動して戻る) / 高機能版
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTargetGoAndReturnMovingElement3")]
public class BriterenSkillTargetGoAndReturnMovingElement3 : BriterenSkillTargetGoAndReturnMovingElement2
{
  [SerializeField, Header ("BriterenSkillTargetGoAndReturnMovingElement3\n")]
  private bool m_DisableReturn = false;
  
  // -------- setting: ----------
  private Vector3 defaultPosition = Vector3.zero;

  /// <summary>Y座標固定フラグ</summary>
  public bool fixPosition_Y;

  /// <summary>
  /// Like fixPosition_Y, pins z during travel to the z of defaultPosition.
  /// </summary>
  public bool fixPosition_Z;
  
  // ------------------------------ target lock: --------------------------
    
  /// <summary>ターゲット追尾を行うかどうか</summary>
  [Header("ターゲット追従設定")]
    public bool lockTarget;
    
  /// <summary>ターゲット追尾時間（０で無限）</summary>
    public float lockTargetTime;
    
  /// <summary>ターゲット追尾時間</summary>
    private float lockTime;

  // ------------------------------ direction lock: --------------------------

  /// <summary>キャラクターの向きをロックする時間（相手に背を向けたまま移動等）</summary>
  [Header("方向ロック設定")]
  public float directionLockTime;

  // ------------------------------ escape collider: --------------------------

  /// <summary>うまっているコライダーから脱出するかどうか</summary>
  [Header("めり込み脱出設定")]
  public bool enableEscapeCollider;

  /// <summary>終了フラグ</summary>
  private bool finishEscale;


  // ------------------------------ settings on start: --------------------------

  [Header("実行時再初期化設定")]

  /// <summary>移動開始地点を実行時座標にする</summary>
  public bool startNowPosition;

  [Header ("移動開始時にターゲットを再設定する")]
  [SerializeField]
  private bool retargetAtMoveStart;

  #region implemeted BaseElement

  /// <summary>
  /// 要素の実行
  /// </summary>
  public override void RunElement ()
  {
    //リカバリーなら抜ける
    if (recoveryFlag) return;
    
    // defaultPosition is taken from the controller on the first run while it is still zero; a
    // controller standing at the origin makes this repeat each frame with the same value.
    if (Vector3.Distance (Vector3.zero, this.defaultPosition) == 0.0f && this.parentBattleController)
    {
      this.defaultPosition = this.parentBattleController.myTransform.position;
    }
		
    //初回ならprepareにする
    if (GetRunFrameCount () == 1)
    {
      if (parentBattleController != null)
      {
        parentBattleController.SetColliderHit (false);
        // Direction lock applies only for times of at least 0.001.
        if (directionLockTime >= 0.001f)
        {
          parentBattleController.SetDirLock (directionLockTime);
        }
      }

      // Replaces the setup-time start, so Move1's origin and Move2's return point both become
      // where the controller stands now.
      if (startNowPosition && parentBattleController != null)
      {
        Vector3 nowpos = parentBattleController.myTransform.position;
        startPosition = nowpos;
        startMovePos = startPosition;
      }

      if (retargetAtMoveStart)
      {
        // The result is ignored. This also rewrites startPosition from the skill manager's
        // transform after the startNowPosition step above.
        this.CalcMoveEndPoint ();
      }
    }
		
    if (this.GetEndFlag ())
    {
      nowMode = BriterenSkillTargetGoAndReturnMovingElement2.MovingMode.None;
    }
    if (nowMode == MovingMode.None)
    {
      return;
    }
    if (parentSkillManagerScr == null)
    {
      return;
    }
    Transform tran = parentSkillManagerScr.GetTransform ();

    //ヒットストップで中止
    if (parentSkillManagerScr.IsHitStop ())
    {
      return;
    }
		
    bool next = false;

    //ターゲットロック
    if (lockTarget && nowMode == MovingMode.Move1)
    {
      // Retarget runs before move, so this frame's interpolation heads for the refreshed end
      // point.
      Retarget();
      
      lockTime += Time.deltaTime;
    }
    
    if (nowMode == MovingMode.Move1 || nowMode == MovingMode.Move2)
    {
      next = move (tran);
    }
    else if (nowMode == MovingMode.Stop)
    {
      next = stop (tran);
    }
    if (next)
    {
      //次のモードへ
      if (nowMode == MovingMode.Move1)
      {
        nowMode = MovingMode.Stop;
        startMovePos = tran.position;
        endMovePos = startMovePos;
        startMoveTime = 0;
        endMoveTime = stopTime;
      }
      else if (nowMode == MovingMode.Stop)
      {
        //Move2がない場合はもうここで終了
        if (this.m_DisableReturn || this.movingOutTime <= 0)
        {
          //出た場所を移動前の座標に強制させる
          Vector3 myPosition = this.parentBattleController.myTransform.position;
          // Only x is snapped back to the start; y and z keep where the hold left them.
          myPosition.x = this.startPosition.x;
          this.parentBattleController.myTransform.position = myPosition;
          finish ();
        }
        else
        {
          nowMode = MovingMode.Move2;
          startMovePos = tran.position;
          endMovePos = startPosition;
          startMoveTime = 0;
          endMoveTime = movingOutTime;
          moveCurve = moveCurveSpeed;
        }
      }
      else if (nowMode == MovingMode.Move2)
      {
        finish ();
      }
    }
  }
		
  void Retarget ()
  {
    // Follows while lockTargetTime is under 0.0001 (unlimited) or lockTime has not passed it. It
    // uses the raw targetOffset, without extendLength or power-up scaling.
    if (lockTargetTime < 0.0001f || lockTime <= lockTargetTime)
    {
      NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController (moveTargetId);
			
      if (tbc == null)
      {
        return;
      }
			
      if (!tbc.IsBattle ())
      {
        return;
      }
			
      if (targetTransform != null)
      {
        endMovePos = targetTransform.position;
				
        if (parentSkillManagerScr.myTransform.forward.z >= 0f)
        {
          endMovePos += targetOffset;
        }
        else
        {
          endMovePos += new Vector3 (targetOffset.x, targetOffset.y, -targetOffset.z);
        }
      }

    }
  }
	
  /// <summary>
  /// 移動要素
  /// </summary>
  protected override bool move (Transform tran)
  {
    // Base move interpolates first, then the axis pins override the moved position, so y and z
    // stay at defaultPosition during travel.
    bool next = base.move (tran);
		
    if (nowMode == MovingMode.Move1 || nowMode == MovingMode.Move2)
    {
      if (fixPosition_Y)
      {
        Vector3 tPos = tran.position;
        tPos.y = this.defaultPosition.y;
        tran.position = tPos;
      }

      if (fixPosition_Z)
      {
        Vector3 tPos = tran.position;
        tPos.z = this.defaultPosition.z;
        tran.position = tPos;
      }
    }
		
    return next;
  }
	
  /// <summary>
  /// 終了処理
  /// </summary>
  private void finish ()
  {
    nowMode = MovingMode.None;

    if (this.parentBattleController == null)
    {
      return;
    }

    // Collider hits are restored here only while the controller is running, and the escape is
    // requested at most once, since finishEscale is never cleared.
    if (this.parentBattleController.IsRunning ())
    {
      //うまっている場合何かスケール変化したことにして脱出フラグを立てる
      if (enableEscapeCollider && !finishEscale)
      {
        NorvaLixManager.Instance.EscaleColisionCharacter (this.parentBattleController);
        finishEscale = true;
      }
			
      //ヒットフラグを立てる
      this.parentBattleController.SetColliderHit (true);
    }
  }

  /// <summary>
  /// 要素の最後に呼ばれる（正常・異常で終了した場合に呼ばれる)
  /// </summary>
  public override void EndElement ()
  {
    // base.EndElement runs endMoving, which re-enables hits whether or not the controller is
    // running before finish runs.
    base.EndElement ();
    finish ();
  }
  
  /// <summary>
  /// 要素が途中中断した場合に呼ばれる
  /// </summary>
  public override void StopElement ()
  {
    base.StopElement ();
    finish ();
  }

  #endregion
}
