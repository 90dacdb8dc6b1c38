/*
 * Moves the skill manager's transform from where it stood to a point at the enemy target, holds it
 * there, then moves it back, as a three-phase state machine advanced once per RunElement call.
 * SetupElement computes the end point through CalcMoveEndPoint and enters Move1. RunElement then
 * drives move for the two travel phases and stop for the hold, resetting start and end positions
 * and times at each switch. Collider hits on the parent controller are restored by endMoving from
 * StopElement or EndElement, and travel can optionally check coin and item pickups along each
 * frame's step.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキルintervalElement(ターゲットに向かって移動して待機して移動して戻る)
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTargetGoAndReturnMovingElement2")]
public class BriterenSkillTargetGoAndReturnMovingElement2 : BriterenSkillBaseElement2
{
  /// <summary>
  /// 移動モード
  /// </summary>
  protected enum MovingMode
  {
    /// <summary>
    /// None means idle: RunElement returns at once until SetupElement sets Move1.
    /// </summary>
    None,
    Move1,
    Stop,
    Move2,
  }

  /// <summary>
  /// ターゲットのトランスフォーム
  /// </summary>
  protected Transform targetTransform
  {
    get; 
    private set;
  }

  /// <summary>
  /// ターゲットオフセット位置
  /// </summary>
  public Vector3 targetOffset;

  /// <summary>
  /// 移動１時間
  /// </summary>
  public float movingInTime = 1;

  /// <summary>
  /// When positive, pushes the end point past the target along the line from the skill manager's
  /// position by this many units.
  /// </summary>
  [SerializeField]
  protected float extendLength;

  /// <summary>パワーアップ時の挙動フラグ.</summary>
  public bool adjustAsPowerUpScale;

  // ------------------------------ stop time: --------------------------

  /// <summary>停止時間</summary>
  public float stopTime = 1;

  // ------------------------------ moving out time: --------------------------

  /// <summary>戻り移動時間</summary>
  public float movingOutTime = 1;

  // -------- setting: ----------
  protected BriterenSkillTargetGoAndReturnMovingElement2.MovingMode nowMode;
  /// <summary>
  /// Enemy ID read in CalcMoveEndPoint; 0 means there is no target and setup stops there.
  /// </summary>
  protected int moveTargetId;
  /// <summary>移動開始位置</summary>
  protected Vector3 startPosition;

  /// <summary>移動開始地点</summary>
  protected Vector3 startMovePos;
  /// <summary>移動終了地点</summary>
  protected Vector3 endMovePos;
  /// <summary>移動開始時間</summary>
  protected float startMoveTime;
  /// <summary>移動終了時間</summary>
  protected float endMoveTime;

  /// <summary>移動の曲がる度合い.</summary>
  public float moveCurveSpeed = 2.0f;
  /// <summary>移動の曲がる度合い.</summary>
  protected float moveCurve = 1.0f;

  /// <summary>
  /// Nonzero turns on the per-step coin and item check in move; SetupElement sets it from
  /// coinAndItemHitCheck.
  /// </summary>
  private int moveManualHitLayer;
  /// <summary>コインとアイテムを処理するフラグ.</summary>
  public bool coinAndItemHitCheck = true;

  /// <summary>プレイヤーに向く方向の切り替え</summary>
  [SerializeField]
  protected bool m_LookAtPlayerFoot;

  [SerializeField]
  protected bool adjustDirectionLR;

  /// <summary>ウィークウィークポイントを狙う.</summary>
  [SerializeField]
  protected bool aimWeakPoint;

  /// <summary>
  /// Enemies whose popEnemyID is in this list are aimed at through their normal target point even
  /// when aimWeakPoint is set.
  /// </summary>
  [SerializeField]
  private List<int> invalidWeakPointEnemyIDList = new List<int>()
  {
    8040,
    8041,
    8042,
    8043,
    8540,
    8541,
    108040,
    108041,
    108042,
    108043,
    167040,
    167042,
    622040,
    622041,
    622043,
    622044,
  };

  /// <summary>
  /// When set, move reports its phase finished as soon as the parent controller stops running,
  /// which ends travel early.
  /// </summary>
  [SerializeField]
  protected bool stopAtDead;

  /// <summary>
  /// With this set, stop leaves the transform where it is instead of pinning it to endMovePos each
  /// frame.
  /// </summary>
  [SerializeField, Header ("移動停止中に位置を固定しない")]
  protected bool dontFixWhenStop;

  // ==================================================
  /// <summary>
  /// セットアップ要素
  /// </summary>
  public override void  SetupElement ()
  {
    //リカバリーフラグが立っていたら抜ける
    if (recoveryFlag) return;

    //一回目だけ動作
    if (onceFlag) return;

    // On failure nowMode is left as it was, so RunElement stays idle if it was None.
    bool res = CalcMoveEndPoint ();

    if (!res)
    {
      return;
    }

    int cnit = 0;
    if (coinAndItemHitCheck)
    {
      cnit = 8388608;
    }


    // Move1 runs from startPosition to endMovePos over movingInTime seconds, with elapsed time
    // counted from zero.
    nowMode = MovingMode.Move1;

    startMovePos = startPosition;
    startMoveTime = 0;
    endMoveTime = movingInTime;
    moveCurve = moveCurveSpeed;
    moveManualHitLayer = cnit;
  }

  /// <summary>
  /// 移動終点を計算する
  /// </summary>
  protected bool CalcMoveEndPoint ()
  {
    // Returns false without touching endMovePos when a link or target is missing; startPosition is
    // still recorded once the manager is known.
    if (parentSkillManagerScr == null)
    {
      return false;
    }

    Transform parenttr = parentSkillManagerScr.myTransform;

    startPosition = parenttr.position;

    NorvaLixController2 bc = parentBattleController;
    if (bc == null)
    {
      return false;
    }

    moveTargetId = bc.GetEnemyTargetID ();
    if (moveTargetId == 0)
    {
      return false;
    }

    NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController (moveTargetId);
    if (tbc == null)
    {
      return false;
    }

    //ウィークポイント
    if (IsAimWeakPoint (tbc) && tbc.myAvatar != null)
    {
      /** 弱点を考慮する */
      BriterenAvatarWeakPoint weak = tbc.myAvatar.GetNearWeakPoint (startPosition);
      // Falls back to the target point when the avatar has no weak point near the start position.
      if (weak == null)
      {
        endMovePos = tbc.GetTargetPoint ();
        targetTransform = tbc.GetTargetTransform ();
      }
      else
      {
        endMovePos = weak.GetPosition ();
        targetTransform = weak.GetTransform ();
      }
    }
    else
    {
      endMovePos = tbc.GetTargetPoint ();

      /** 弱点を狙わない */
      targetTransform = tbc.GetTargetTransform ();
    }


    // Example: start (0,0,0), end (0,0,10) and extendLength 2 give an end point of (0,0,12).
    if (extendLength > 0)
    {
      Vector3 leng = endMovePos - parentSkillManagerScr.myTransform.position;
      endMovePos += leng.normalized * extendLength;
    }
		
    //パワーアップによるオフセットのスケーリング.
    Vector3 offset = targetOffset;
    if (adjustAsPowerUpScale && bc.myUnitType == NorvaLix.UnitType.Player)
    {
      BriterenPlayerBattleController2 pbc = bc as BriterenPlayerBattleController2;
      if (pbc != null && pbc.CheckPowerUpSweets ())
      {
        // This scales a local copy of the serialized offset for this use only.
        offset *= pbc.GetPowerUpScale ();
      }
    }

    // The offset is applied as is when the manager faces +Z; when it faces -Z only z is mirrored,
    // so (1,0,2) becomes (1,0,-2).
    if (parenttr.forward.z >= 0f)
    {
      endMovePos += offset;
    }
    else
    {
      endMovePos += new Vector3 (offset.x, offset.y, -offset.z);
    }

    if (this.adjustDirectionLR)
    {
      this.parentBattleController.FixedTargetLeftRightTransform (endMovePos);
    }

    // Lowers the end point by the target's collider height only when the target is a player
    // controller; other targets keep the height.
    if (m_LookAtPlayerFoot)
    {
      float colliderHeight = 0;
      BriterenPlayerBattleController2 pbc = tbc as BriterenPlayerBattleController2;
      if (pbc != null)
      {
        colliderHeight = pbc.GetColliderHeight ();
      }

      endMovePos.y = endMovePos.y - colliderHeight;
    }

    return true;
  }

  /// <summary>
  /// Aiming at a weak point needs the flag, an enemy controller and an enemy ID that is not on the
  /// exclusion list.
  /// </summary>
  private bool IsAimWeakPoint (NorvaLixController2 tbc)
  {
    if (!aimWeakPoint)
    {
      return false;
    }

    if (tbc == null)
    {
      return false;
    }

    GoeEnemyBattleController2 enemyCon = tbc as GoeEnemyBattleController2;
    if (enemyCon == null)
    {
      return false;
    }

    if (this.invalidWeakPointEnemyIDList.Contains (enemyCon.popEnemyID))
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// 停止要素の呼び出し
  /// </summary>
  public override void StopElement ()
  {
    endMoving ();
  }
  /// <summary>
  /// 要素の最後に呼ばれる（正常・異常で終了した場合に呼ばれる)
  /// </summary>
  public override void EndElement ()
  {	
    endMoving ();
  }

  // 移動を終了し、あたり判定をONに戻す
  void endMoving ()
  {
    // Setting None makes later RunElement calls return at once.
    nowMode = MovingMode.None;
    if (parentBattleController != null)
    {
      parentBattleController.SetColliderHit (true);
    }
  }

  /// <summary>
  /// 要素の実行
  /// </summary>
  public override void RunElement ()
  {
    //リカバリーなら抜ける
    if (recoveryFlag) return;


    // Collider hits are turned off on the first run frame and turned back on when Move2
    // finishes or the element stops or ends.
    if (GetRunFrameCount () == 1 && parentBattleController != null)
    {
      parentBattleController.SetColliderHit (false);
    }

    // An ended element is forced idle, so no further movement happens.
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
        // The hold pins the position actually reached, which differs from the planned end point if
        // stopAtDead ended Move1 early.
        nowMode = MovingMode.Stop;
        startMovePos = tran.position;
        endMovePos = startMovePos;
        startMoveTime = 0;
        endMoveTime = stopTime;
      }
      else if (nowMode == MovingMode.Stop)
      {
        // The return goes back to startPosition recorded in CalcMoveEndPoint, with a fresh ease
        // curve.
        nowMode = MovingMode.Move2;
        startMovePos = tran.position;
        endMovePos = startPosition;
        startMoveTime = 0;
        endMoveTime = movingOutTime;
        moveCurve = moveCurveSpeed;
      }
      else if (nowMode == MovingMode.Move2)
      {
        nowMode = MovingMode.None;
        parentBattleController.SetColliderHit (true);
      }
    }
  }

  /// <summary>
  /// 停止要素
  /// </summary>
  protected bool stop (Transform tran)
  {
    // Elapsed time builds up frame by frame; a stopTime of 0 ends the hold after one frame.
    startMoveTime += Time.deltaTime;		
    if (!dontFixWhenStop)
    {
      tran.position = endMovePos;
    }
    if (startMoveTime >= endMoveTime)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// 移動要素
  /// </summary>
  protected virtual bool move (Transform tran)
  {
    if (stopAtDead && this.parentBattleController && !this.parentBattleController.IsRunning ())
    {
      return true;
    }

    startMoveTime += Time.deltaTime;
    // Ease-out: halfway through with moveCurve 2 gives 1 - 0.5^2 = 0.75, so most of the distance
    // is covered early; moveCurve 1 is linear.
    float range = Mathf.Clamp01 (startMoveTime / endMoveTime);
    range = 1.0f - Mathf.Pow (1.0f - range, moveCurve);

    //古い位置を保存する
    Vector3 oldpos = tran.position;

    // Linear blend between the phase's start and end with the eased fraction.
    Vector3 newpos = startMovePos * (1 - range) + endMovePos * range;
    tran.position = newpos;

    //コイン＆アイテム取りの位置判定（移動距離を基にチェックします）
    if (moveManualHitLayer != 0)
    {
      //移動量の計算
      Vector3 leng = newpos - oldpos;
      hitCheckCoinAndItem (oldpos, leng);
    }

    // A threshold just under 1 lets the phase finish despite float error in the ease.
    if (range > 0.999f)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// コインとアイテムのヒット判定を行います
  /// </summary>
  private void hitCheckCoinAndItem (Vector3 origin, Vector3 dir)
  {
    NorvaLixController2 bc = parentSkillManagerScr.GetBattleController ();
    if (bc == null)
    {
      return;
    }

    //最後の位置を計算
    float radius = bc.GetTargetRadius ();
    Vector3 last = origin + dir;

    float ray = radius;

    //開始位置から終了
    NorvaLixManager.Instance.GeneralItemHit (origin, last, ray, bc);
  }
}
