/*
 * Pushes a named avatar node (the attack part) out toward the nearest enemy whenever a tap or
 * normal skill fires, holds it there, then tweens it back and settles it at local zero. GoTapSkill
 * and GoNormalSkill run the base skill, then MoveAttackParts picks a target and starts the
 * ExecMoveAttackParts coroutine. That coroutine runs the "kappa_go" tween, waits, runs the
 * "kappa_return" tween, and on completion calls EndMoveAttackParts, which starts
 * ReturnAttackParts. Meanwhile Update watches the skill manager's hit stop and pauses or resumes
 * the part's iTween, moving nowPartsState between Go/Return and Pause.
 */
using System;
using UnityEngine;
using System.Collections;

public class BriterenKappaBattleController : GoeFlightPlayerBattleController
{
    [Serializable]
    public class PartsMoveSetting
    {
        /// <summary>
        /// Offset applied only when the nearest enemy is not ahead of the part: added when facing
        /// right, subtracted when facing left.
        /// </summary>
        public Vector3 partsMovePosition = new Vector3( 0, 0, 5 );	//移動量.

        /// <summary>
        /// Seconds between the skill trigger and the start of the outward tween.
        /// </summary>
        public float partsMoveDelay = 0.4f;
        public float partsMoveTime = 1.0f;		//移動にかかる時間.
        public iTween.EaseType partsMoveType = iTween.EaseType.easeInOutCubic;

        /// <summary>
        /// Seconds from the outward tween's start until the return starts; frames spent in hit stop
        /// are added on top.
        /// </summary>
        public float partsBackStartTime = 3.5f;	//戻り開始までの時間
    }

    public string attackPartsName;
    /// <summary>
    /// Looked up on myAvatar by attackPartsName; while it is null, Update retries the lookup every
    /// frame and the move coroutines exit at once.
    /// </summary>
    public GameObject attackParts;

    [HeaderAttribute( "パーツの動作設定" )]
    public PartsMoveSetting normalSkillSetting = new PartsMoveSetting();
    public PartsMoveSetting tapSkillSetting = new PartsMoveSetting();


    /// <summary>
    /// Set to Go when the outward tween starts, to Return when the return tween starts, and to
    /// Pause while hit stop freezes either; Init puts it back to Default.
    /// </summary>
    public PartsState nowPartsState;
    /// <summary>
    /// State to restore when hit stop ends, either Go or Return.
    /// </summary>
    [NonSerialized] private PartsState oldState;

    private bool isPause;


    /// <summary>
    /// Shared by Start and ResetData so that a reset also clears the pause flag and the state.
    /// </summary>
    private void Init()
    {
        isPause = false;
        nowPartsState = PartsState.Default;
    }

    protected override void Start()
    {
        base.Start();
        Init();

        FindAttackParts();
    }

    /// <summary>
    /// The state machine runs only after the part has been found; until then each frame only
    /// retries the lookup.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if ( attackParts == null )
        {
            FindAttackParts();
        }
        else
        {
            //動作状態更新
            UpdatePartsState();
        }
    }

    public override void ResetData()
    {
        base.ResetData();
        Init();
        FindAttackParts();
    }


    //攻撃パーツの検索
    private void FindAttackParts()
    {
        // If the node is not found, attackParts keeps its previous value.
        Transform partsTran = myAvatar.GetNode( attackPartsName );
        if ( partsTran != null )
        {
            attackParts = partsTran.gameObject;
        }
    }

    //攻撃パーツの状態更新
    private void UpdatePartsState()
    {
        // Default does nothing, so hit stop only pauses the part while a go or return move is in
        // progress.
        switch ( nowPartsState )
        {
            case PartsState.Default:
                break;

            case PartsState.Go:
            case PartsState.Return:
                //ヒットストップが入っていたら一時停止
                if ( mySkillManager.IsHitStop() )
                {
                    // Remembers which move was running so the same state comes back after the
                    // pause.
                    oldState = nowPartsState;
                    nowPartsState = PartsState.Pause;
                    isPause = true;
                    iTween.Pause( attackParts );
                }
                break;

            case PartsState.Pause:
                // Resumes only a pause that this method started, and only once hit stop has ended.
                if ( isPause && !mySkillManager.IsHitStop() )
                {
                    isPause = false;
                    iTween.Resume( attackParts );
                    nowPartsState = oldState;
                }
                break;
        }
    }


    //タップスキルを実行
    public override void GoTapSkill( int index )
    {
        base.GoTapSkill( index );
        // The base skill runs first; the part move follows it.
        MoveAttackParts( tapSkillSetting );
    }
    //通常スキルを実行
    public override void GoNormalSkill( int index, bool isMain )
    {
        base.GoNormalSkill( index, isMain );
        MoveAttackParts( normalSkillSetting );
    }


    //攻撃パーツを移動させる
    private void MoveAttackParts( PartsMoveSetting setting )
    {
        //最も近い敵に向けて移動させる準備
        searchTargetPoint( false, NorvaLix.UnitType.Enemy, out targetPos, out targetR, out targetDist, out targetId );
        // Each call starts its own coroutine, so moves can overlap; the StopByName calls in the
        // coroutine cancel an older tween before the new one starts.
        StartCoroutine( ExecMoveAttackParts( setting ) );
    }
    //攻撃パーツを移動させる(コルーチン)
    private IEnumerator ExecMoveAttackParts( PartsMoveSetting setting )
    {
        if ( attackParts == null )
        {
            yield break;
        }
        if ( setting == null )
        {
            yield break;
        }

        // WaitForSeconds uses scaled time.
        yield return new WaitForSeconds( setting.partsMoveDelay );

        //戻り時間を取得
        float backStartTime = setting.partsBackStartTime;

        //ヒットストップ中は待つ
        while ( mySkillManager.IsHitStop() )
        {
            yield return new WaitForEndOfFrame();
        }

        //行く・帰る動作を停止する
        iTween.StopByName( attackParts, "kappa_go" );
        iTween.StopByName( attackParts, "kappa_return" );

        //初期位置
        Vector3 startPos = attackParts.transform.position;
        Vector3 destination = startPos;

        //指定の量だけ移動
        bool isSearch = false;
        // isSearch is true when the enemy lies ahead in the facing direction. Example, facing
        // right with startPos.z = 2: a target at z = 6 gives destination z = 6; a target at z = 1
        // gives startPos + (0,0,5), so z = 7.
        if ( CheckRightDirection() )
        {
            if ( startPos.z < targetPos.z )
            {
                isSearch = true;
            }
        }
        else
        {
            if ( startPos.z > targetPos.z )
            {
                isSearch = true;
            }
        }

        //探している場合は現在の位置から最も近い敵の場所へ向けて移動
        if ( isSearch )
        {
            // Only z follows the enemy; x and y stay at the part's start.
            destination.z = targetPos.z;
        }
        else if ( CheckRightDirection() )
        {
            destination = startPos + setting.partsMovePosition;
        }
        else
        {
            destination = startPos - setting.partsMovePosition;
        }

        //指定時間で指定位置へ移動
        Hashtable tweenHash = iTween.Hash(
            "name", "kappa_go",
            "position", destination,
            "time", setting.partsMoveTime,
            "easetype", setting.partsMoveType
        );
        iTween.MoveTo( attackParts, tweenHash );

        // Update checks for hit stop only after this state is set.
        nowPartsState = PartsState.Go;

        //指定時間立ったら戻る
        float waitEndTime = backStartTime + Time.time;
        while ( Time.time < waitEndTime )
        {
            if ( mySkillManager.IsHitStop() )
            {
                waitEndTime += Time.deltaTime;	//ヒットストップ中は待ち時間を停止
            }
            yield return new WaitForEndOfFrame();
        }

        //戻る
        nowPartsState = PartsState.Return;
        // Returns to startPos in world space with easeOutBack, over the same duration as the
        // outward move. iTween calls the completion by method name on this gameObject, so renaming
        // EndMoveAttackParts breaks the callback.
        tweenHash = iTween.Hash(
            "name", "kappa_return",
            "position", startPos,
            "time", setting.partsMoveTime,
            "easetype", iTween.EaseType.easeOutBack,
            "oncompletetarget", gameObject,
            "oncomplete", "EndMoveAttackParts"
        );
        iTween.MoveTo( attackParts, tweenHash );
    }


    //戻り終わったコールバック
    public void EndMoveAttackParts()
    {
        StartCoroutine( ReturnAttackParts() );
    }
    //攻撃パーツを戻し終わったコルーチン
    private IEnumerator ReturnAttackParts()
    {
        if ( attackParts == null )
        {
            yield break;
        }

        // Local zero is treated as the rest position, so nothing is done if the part is already
        // there.
        if ( attackParts.transform.localPosition == Vector3.zero )
        {
            yield break;
        }

        float delta = 0;

        Transform partsTran = attackParts.transform;
        Vector3 nowPos = partsTran.localPosition;
        // delta grows by 1.2 per second, so the slide takes about 0.83 s; the assignment after the
        // loop snaps the part to zero, since the last step can stop short of 1.
        while ( delta <= 1.0f )
        {
            partsTran.localPosition = Vector3.Slerp( nowPos, Vector3.zero, delta );
            delta += Time.deltaTime * 1.2f;
            yield return new WaitForEndOfFrame();
        }
        partsTran.localPosition = Vector3.zero;
    }


    //攻撃パーツの状態
    public enum PartsState
    {
        Default,
        Go,
        Return,
        Pause,
    }
}
