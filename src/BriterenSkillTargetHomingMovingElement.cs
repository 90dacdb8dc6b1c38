/*
 * Moves the parent battle controller horizontally toward its enemy target with an iTween named
 * movePos, waits, and for the return type tweens back to where it started. RunElement starts two
 * coroutines. startMoving computes the destination and sequences the tweens, while
 * startHitStopCheck pauses and resumes the tween as hit stop begins and ends and sets hitStopFlag,
 * which waitTime reads to freeze its countdown. The destination is the target point at the mover's
 * height, shifted by an offset plus the target radius, then clamped to a distance range from the
 * start.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// スキルターゲット速度制御要素
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTargetHomingMovingElement")]
public class BriterenSkillTargetHomingMovingElement : BriterenSkillBaseElement2
{
  public enum MoveType
  {
    /// <summary>水平に歩く</summary>
    HoraizonGo = 1,
    /// <summary>水平に歩いて戻る</summary>
    HoraizonGoAndReturn = 2,
  }

  /// <summary>移動モード</summary>
  public BriterenSkillTargetHomingMovingElement.MoveType moveType = BriterenSkillTargetHomingMovingElement.MoveType.HoraizonGo;

  /// <summary>オフセット距離（＋の場合はターゲット、＊の場合はプレイヤー）</summary>
  public float moveOffsetLength;

  /// <summary>ターゲットのヒットレンジを加算するかどうか</summary>
  public bool addEnemyTargetPointRadius = true;

  /// <summary>
  /// When above 0.001, caps the added target radius at this value times the target's model scale.
  /// </summary>
  public float addEnemyTargetRadiusMax;

  /// <summary>ターゲットとの最低距離</summary>
  public float moveMinLength;

  /// <summary>ターゲットとの最大距離</summary>
  public float moveMaxLength = 10;

  /// <summary>歩いてくる時間</summary>
  public float goMoveTime = 1f;

  /// <summary>待機時間</summary>
  public float moveWaitTime = 1f;

  /// <summary>帰ってくる時間（戻りがあるモード）</summary>
  public float returnMoveTime = 1f;

  public iTween.EaseType goMoveEaseType = iTween.EaseType.linear;
  public iTween.EaseType returnMoveEaseType = iTween.EaseType.linear;

  /// <summary>
  /// Turns the controller left or right toward the target before it moves.
  /// </summary>
  public bool changeDirection;

  private bool hitStopFlag;

  #region implemeted BaseElement
  
  /// <summary>
  /// 要素の実行
  /// </summary>
  public override void RunElement ()
  {
    if (onceFlag)
    {
      return;
    }
    
    //リカバリーなら抜ける
    if (recoveryFlag) return;
    
    if (parentSkill && parentSkillManagerScr && parentBattleController)
    {
      // Cleared before the coroutines start, so a paused state left from an earlier run does not
      // freeze the new countdown.
      hitStopFlag = false;
      
      StartCoroutine (startMoving ());
      
      StartCoroutine (startHitStopCheck ());
    }
  }

  /// <summary>
  /// Pauses and resumes the iTween on the parent battle controller's object when hit stop starts or ends; the flag keeps each
  /// call to one per transition.
  /// </summary>
  IEnumerator startHitStopCheck ()
  {
    while (true)
    {
      if (parentSkillManagerScr != null)
      {
        if (parentSkillManagerScr.IsHitStop ())
        {
          if (!hitStopFlag)
          {
            iTween.Pause (parentBattleController.myGameObject);
            hitStopFlag = true;
          }
        }
        else
        {
          if (hitStopFlag)
          {
            iTween.Resume (parentBattleController.myGameObject);
            hitStopFlag = false;
          }
        }
				
        yield return null;
      }
      else
      {
        yield break;
      }
    }
  }
  
  /// <summary>指定した時間待機</summary>
  private IEnumerator waitTime (float time)
  {
    // Counts down only on frames outside hit stop, so the wait grows by the hit stop's length, in
    // step with the paused tween.
    while (time > 0)
    {
      yield return null;
      
      if (!hitStopFlag)
      {
        time -= Time.deltaTime;
      }
    }
  }

  private IEnumerator startMoving ()
  {
    int eneid = parentBattleController.GetEnemyTargetID ();
    if (eneid == 0)
    {
      yield break;
    }
		
    // Stops any earlier movePos tween on this object before a new one starts.
    iTween.Stop (parentBattleController.myGameObject, "movePos");

    Vector3 startPos = parentBattleController.myTransform.position;

    NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController (eneid);
    if (tbc == null)
    {
      yield break;
    }

    Vector3 enemyPos = tbc.GetTargetPoint ();

    switch (moveType)
    {
      case MoveType.HoraizonGo:
        {
          enemyPos.y = startPos.y;
          break;
        }
			
      case MoveType.HoraizonGoAndReturn:
        {
          enemyPos.y = startPos.y;
          break;
        }
    }

    float enemyRadius = parentBattleController.GetEnemyTargetRadius ();

    Vector3 v = enemyPos - startPos;
    v.Normalize ();

    //ターゲットからのレンジを計算
    float offset = moveOffsetLength;
		
    if (addEnemyTargetPointRadius)
    {
      float addr = enemyRadius;
      if (addEnemyTargetRadiusMax > 0.001f)
      {
        float maxoff = addEnemyTargetRadiusMax;
        if (tbc.GetSkillManager ())
        {
          //敵の実際のスケールを考慮する
          maxoff *= tbc.GetSkillManager ().GetModelScale ();
          addr = Mathf.Min (addr, maxoff);
        }
      }
      // The radius grows the offset in its own sign: offset 1 with radius 0.5 gives 1.5, offset -1
      // gives -1.5, and offset 0 counts as positive.
      offset += (offset >= 0) ? addr : (-addr);
    }

    // v points from the start to the enemy, so a positive offset puts the destination beyond the
    // enemy point and a negative one short of it.
    Vector3 targetPos = enemyPos + v * offset;

    Vector3 v2 = targetPos - startPos;
    float len = v2.magnitude;
    v2.Normalize ();

    // Example: a destination 12 units away with moveMaxLength 10 is pulled to 10 along the same
    // line; moveMinLength pushes a near one farther out.
    len = Mathf.Clamp (len, moveMinLength, moveMaxLength);
    v2 *= len;
    targetPos = startPos + v2;
		
    if (this.changeDirection && parentBattleController.CheckEnemyTarget ())
    {
      this.parentBattleController.FixedTargetLeftRightTransform (enemyPos);
			
      if (parentSkill.myObjectTracer != null)
      {
        parentSkill.myObjectTracer.UpdateTracer ();
      }
    }
    
    iTween.MoveTo (parentBattleController.myGameObject, iTween.Hash ("name", "movePos", "position", targetPos, "time",
      goMoveTime, "easetype", goMoveEaseType));
    
    // Waits out the go tween and then the hold, both on the hit-stop-aware clock.
    yield return StartCoroutine (waitTime (goMoveTime));
    
    yield return StartCoroutine (waitTime (moveWaitTime));
		
    if (parentBattleController != null)
    {
      switch (moveType)
      {
        case MoveType.HoraizonGoAndReturn:
          {
            // Returns to startPos, recorded before the go tween began.
            iTween.MoveTo (parentBattleController.myGameObject, iTween.Hash ("name", "movePos", "position", startPos,
              "time", returnMoveTime, "easetype", returnMoveEaseType));
            break;
          }
      }
    }
    
    yield return null;
  }

  #endregion
}
