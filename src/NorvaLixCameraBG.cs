/*
 * Base behaviour for battle background effects that run on a display timer and an optional destroy
 * timer. DispOn arms the display timer and links a skill manager, and Update counts the timer down
 * each frame except during hit stop. On expiry, DispOff either just clears the timer or arms a
 * destroy countdown, which finally unregisters the object from the camera script and destroys it.
 * ContinueTime can restart the display, even cancelling a pending destroy. Init parents the object
 * to the battle camera and applies a per-stage, per-wave offset; subclasses hook ChangePause,
 * DispOn, DispOff and Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カメラ制御(バトル画面用:背景エフェクト)クラス
/// </summary>
public class NorvaLixCameraBG : MonoBehaviour
{
    /// <summary>
    /// 特殊オフセットデータを持つクラス
    /// </summary>
    [Serializable]
    public class SpecialOffset
    {
        public int stageId;							/** ステージID */
        public int waveId;							/** waveid */
        public Vector3 offset;						/** オフセット */
    }
    
    public int bgId;								/** BGID */
    public enum DispMode								/** BGのタイマー管理状態 */
    {
        None,

        IgnoreCancel,								/// 時間がかかっても強制終了しない
    }
    public DispMode dispMode;							/** BGのタイマー管理状態 */

    public enum DispType								/** BGの表示重複時の処理 */
    {
        Overlap,								/// 重複の処理なし
        Continue,								/// 同種のBGを用いて表示継続
    }
    public DispType dispType;							/** BGの表示重複時の処理 */
    
    /// <summary>
    /// Seconds between DispOff(true) and the actual destroy. This countdown keeps running during
    /// hit stop.
    /// </summary>
    public float destroyTime = 1.2f;						/** BGの削除の時間 */
    protected bool useDestroy;								/** BGの削除を使用するか */

    [HideInInspector]
    public bool useDispTime;							/** 表示時間の使用 */
    [HideInInspector]
    public float dispTime;								/** BGの表示時間 */
    [NonSerialized]
    protected bool useDestroyTime;						    /** 削除時間の使用 */
    [NonSerialized]
    protected float destroyTimeLeft;						/** 削除時間の残り */

    // スキルアニメを参照して、ヒットストップが掛かったら時間を止める
    [HideInInspector]
    public BriterenSkillManager2 linkSkillManager;					/** GoeSkillManager2クラスへの参照 */
    [NonSerialized]
    public NorvaLixController2 linkBattleController;			/** BattleControllerクラスへの参照 */

    public List<int> ignoreAreaIds = new List<int>();
    
    // エフェクト中のポーズ
    [NonSerialized]
    protected bool pause;										/** エフェクト中のポーズフラグ */

    // 位置調整
    [NonSerialized]
    public Camera targetCamera;							    /** バトルカメラへの参照 */
    [NonSerialized]
    protected Transform targetCameraTransform;				/** バトルカメラのトランスフォームへの参照 */
    public List<SpecialOffset> specialOffsetList = new List<SpecialOffset>();		/** 特殊オフセットデータのリスト */
    [NonSerialized]
    protected Transform myTransform;							/** 乗っているゲームオブジェクトのトランスフォームへの参照 */

    protected virtual void Awake()
    {
        myTransform = transform;
        pause = false;
    }

    protected virtual void Update()
    {
        if(useDispTime == true)
        {
            // バトル中の状態
            bool is_battle_play = true;
            if(linkSkillManager != null)
            {
                // Hit stop of the linked skill counts as not playing, which both freezes the
                // display timer and pauses the effect.
                if(linkSkillManager.IsHitStop() == true)
                {   // ヒットストップ中
                    is_battle_play = false;
                }
            }

            // ポーズ状態を管理する
            if (pause != (!is_battle_play))
            {
                // ChangePause fires only when the state changes, once when hit stop starts and
                // once when it ends, not every frame.
                pause = !is_battle_play;
                ChangePause();
            }
            
            // バトルキャラの状況で、時間を減らします
            if (linkBattleController != null && !linkBattleController.IsRunning())
            {
                // While the linked battle character is not running, the remaining time is capped
                // at two seconds: 5.0 drops to 2.0, while 1.5 and -1 stay as they are.
                dispTime = Mathf.Min(dispTime, 2.0f);
            }

            // バトル中 or ポーズ中ではない
            if (is_battle_play == true && dispTime > 0.0f)
            {
                // A dispTime of -1 fails the greater-than-zero test above, so such a display never
                // expires on its own and lasts until DispOff is called.
                dispTime -= Time.deltaTime;

                if (dispTime <= 0.0f)
                {
                    DispOff(useDestroy);
                }
            }
        }

        if (useDestroyTime == true)
        {
            destroyTimeLeft -= Time.deltaTime;
            if (destroyTimeLeft <= 0.0f)
            {
                useDestroyTime = false;
                // Unregisters from the camera script before destroying, so the camera script no
                // longer holds this background.
                NorvaLixManager.Instance.GetCameraScr().RemoveCameraBg(this);
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="battleCamera"></param>
    /// <param name="cameraTransform"></param>
    /// <param name="spawnPosition"></param>
    /// <param name="stageId"></param>
    /// <param name="waveId"></param>
    /// <param name="topBattleController"></param>
    public virtual void Init(Camera battleCamera, Transform cameraTransform, Vector3 spawnPosition, int stageId, int waveId, NorvaLixController2 topBattleController)
    {
        // バトルカメラの参照が必要
        targetCamera = battleCamera;

        // Uses the transform cached in Awake, so Init must run after Awake.
        Transform my_transform = GetTransform();
        Vector3 local_position = my_transform.localPosition;
        my_transform.parent = cameraTransform;
        // Keeps the prefab's authored depth but centres the object on the camera, so the effect
        // sits straight in front of the camera at that distance.
        my_transform.localPosition = new Vector3(0.0f, 0.0f, local_position.z);   // XとYをゼロに
        my_transform.localRotation = Quaternion.identity;                                     // 回転初期化
        my_transform.localPosition = OffsetPosition(my_transform.localPosition, stageId, waveId);
    }

    /// <summary>
    /// Transformの取得
    /// </summary>
    /// <returns></returns>
    public Transform GetTransform()
    {
        return myTransform;
    }

    /// <summary>
    /// 位置にオフセットを付ける
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="stageId"></param>
    /// <param name="waveId"></param>
    /// <returns></returns>
    protected Vector3 OffsetPosition(Vector3 pos, int stageId, int waveId)
    {
        for(int i = 0; i < specialOffsetList.Count; i++)
        {
            SpecialOffset spoff = specialOffsetList[i];
            // Only an entry matching both stage and wave is applied.
            if(spoff.stageId == stageId && spoff.waveId == waveId)
            {   // 該当するWave
                // 加算
                pos += spoff.offset;
                // Stops at the first match, so later duplicates for the same stage and wave are
                // ignored. With no match, pos is returned unchanged.
                break;
            }
        }
        return pos;
    }

    /// <summary>
    /// BGの表示処理
    /// </summary>
    public virtual void DispOn(float time, BriterenSkillManager2 sm, bool destroy)
    {
        // Exactly -1 means no time limit, and values of at least 0.01 start a countdown. Anything
        // else, such as 0 or 0.005, leaves the timer off, so Update never hides the effect.
        if (time == -1.0f || time >= 0.01f)
        {
            useDispTime = true;
            dispTime = time;
        }
        else
        {
            useDispTime = false;
            dispTime = 0.0f;
        }

        linkSkillManager = sm;
        if (sm != null)
        {
            // The battle controller is taken from the skill manager so that Update can shorten the
            // display when that character stops running. With a null manager, the previous
            // controller link is kept.
            linkBattleController = sm.GetBattleController();
        }

        useDestroy = destroy;
    }

    /// <summary>
    /// BGの非表示処理
    /// </summary>
    public virtual void DispOff(bool destroy)
    {
        useDispTime = false;
        dispTime = 0.0f;

        // Without destroy, only the timer stops; the object stays alive and can be shown again
        // with DispOn.
        if(destroy == true)
        {
            useDestroyTime = true;
            destroyTimeLeft = destroyTime;
        }
    }

    /// <summary>
    /// BGの表示時間を継続させる
    /// </summary>
    public virtual void ContinueTime(float addTime, BriterenSkillManager2 sm)
    {
        if (useDispTime == true)
        {
            // Replaces rather than adds to the remaining time: 0.4 s left with an addTime of 3
            // gives 3.
            dispTime = addTime;
        }
        else if (useDestroyTime == true)
        {
            // 削除中なのでキャンセル
            useDestroyTime = false;
            // A background already counting down to destruction is revived and shown again. If
            // neither timer is active, the call does nothing.
            destroyTimeLeft = 0.0f;

            useDispTime = true;
            dispTime = addTime;
        }
    }

    /// <summary>
    /// ポーズの状態切り替え(子クラス用)
    /// </summary>
    protected virtual void ChangePause()
    {
    }
}
