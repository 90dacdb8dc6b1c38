/*
 * Runs the pre-wave presentation for a stage: moving stage objects through transform controllers
 * and stepping a battle camera through a list of focus entries. StartAnimationForNextWave sets the
 * Run state, stores the camera and zeroes the timer, and Update then advances the timer and the
 * camera state machine each frame while in Run. StopAnimationForNextWave and
 * CancelAnimationForNextWave both return to None, finish the transform controllers and restore the
 * camera; the cancel path also sets IsCanceled, which the next start clears.
 * IsAnimationForNextWave reports whether the run is still inside the configured wait, and
 * subclasses hook in through StartProcess, RunProcess, EndProcess and CancelProcess.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージ(Wave待機演出なし)
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoeStage3")]
public class GoeStage3 : GoeStage2
{
    /// <summary>
    /// 状態
    /// </summary>
    private enum State
    {
        /// <summary>
        /// なし
        /// </summary>
        None,
        /// <summary>
        /// 走る
        /// </summary>
        Run
    }

    /// <summary>
    /// ステートデータ
    /// </summary>
    [System.Serializable]
    public class ToNextWaveData
    {
        /// <summary>
        /// フォーカスデータ
        /// </summary>
        [SerializeField]
        private Goe2DCameraController.FocusData m_FocusData = new Goe2DCameraController.FocusData();
        /// <summary>
        /// カメラ背景データ
        /// </summary>
        [SerializeField]
        private Goe2DCameraController.CameraBGData m_CameraBGData = new Goe2DCameraController.CameraBGData();
        /// <summary>
        /// トリガースキルデータ
        /// </summary>
        [SerializeField]
        private GoeTriggerSkillData m_TriggerSkillData = new GoeTriggerSkillData();

        /// <summary>
        /// フォーカスデータ
        /// </summary>
        public Goe2DCameraController.FocusData FocusData
        {
            get
            {
                return this.m_FocusData;
            }
        }

        /// <summary>
        /// カメラ背景データ
        /// </summary>
        public Goe2DCameraController.CameraBGData CameraBGData
        {
            get
            {
                return this.m_CameraBGData;
            }
        }

        /// <summary>
        /// トリガースキルデータ
        /// </summary>
        public GoeTriggerSkillData TriggerSkillData
        {
            get
            {
                return this.m_TriggerSkillData;
            }
        }
    }

    /// <summary>
    /// Only Run makes Update advance the timer and camera; None leaves everything still.
    /// </summary>
    private State m_State;

    /// <summary>
    /// 直前の演出に入ってからの経過時間
    /// </summary>
    protected float m_AnimationTimeSeconds = float.MaxValue;

    /// <summary>
    /// 戦闘カメラ
    /// </summary>
    protected Goe2DCameraController m_BattleCamera;

    /// <summary>
    /// 戦闘カメラの状態
    /// </summary>
    private BattleCameraState m_BattleCameraState;

    /// <summary>
    /// 現在のステートデータのインデックス
    /// </summary>
    private int m_IndexToNextWaveDatas;

    /// <summary>
    /// 現在のToNextWaveDatasのステートに入ってからの経過時間
    /// </summary>
    private float m_CurrentPassTimeSeconds;

    /// <summary>
    /// プレイヤーが演出強制キャンセル中か
    /// </summary>
    private bool m_IsCanceled;

    /// <summary>
    /// 直前の演出に入ってから待機する時間
    /// </summary>
    [SerializeField]
    [Header("GoeStage3")]
    private float m_WaitAnimationNextWaveForSeconds = 0f;

    /// <summary>
    /// 強制カメラワーク中にかかる移動時間（UIを画面内に表示するアニメーションの時間など）
    /// </summary>
    [SerializeField]
    private float m_OverrideCameraWaveMoveHokanTime;

    /// <summary>
    /// Rebuilt by editorSetup from this object's active child controllers and started or finished
    /// together.
    /// </summary>
    [SerializeField]
    private List<GoeTransformController> m_TransformControllers = new List<GoeTransformController>();   

    /// <summary>
    /// Fallback orthographic size of 15, replaced by the camera's current size when
    /// InitializeBattleCamera runs with a camera and at least one entry.
    /// </summary>
    private float m_UserOrthographicSize = 15f;

    /// <summary>
    /// Entries are handled in list order, one focus step each.
    /// </summary>
    [SerializeField]
    private List<ToNextWaveData> m_ToNextWaveDatas = new List<ToNextWaveData>();

    public bool IsCanceled
    {
        get
        {
            return this.m_IsCanceled;
        }
    }

    public float OverrideCameraWaveMoveHokanTime
    {
        get
        {
            return this.m_OverrideCameraWaveMoveHokanTime;
        }
    }

    /// <summary>
    /// エディタセットアップ
    /// </summary>
    protected override void editorSetup()
    {
        base.editorSetup();

        // The list is rebuilt from scratch so removed children do not linger; passing false leaves
        // out inactive objects, and controllers on this object itself are included.
        m_TransformControllers.Clear();
        GoeTransformController[] _tcstmp = gameObject.GetComponentsInChildren<GoeTransformController>(false);
        if (_tcstmp != null && _tcstmp.Length > 0)
        {
            m_TransformControllers.AddRange(_tcstmp);
        }
    }

    /// <summary>
    /// 直前の演出がスタート
    /// </summary>
    protected virtual void StartProcess()
    {
        // Controllers start first, then camera setup, which reads the camera that
        // StartAnimationForNextWave stored just before.
        this.StartTransformControllers();
        this.InitializeBattleCamera();
    }

    /// <summary>
    /// 毎フレーム
    /// </summary>
    protected virtual void RunProcess()
    {
        //　NOP
    }

    /// <summary>
    /// 直前の演出が終了
    /// </summary>
    protected virtual void EndProcess()
    {
        //　NOP
    }

    /// <summary>
    /// 直前の演出がキャンセル
    /// </summary>
    protected virtual void CancelProcess()
    {
        //　NOP
    }

    /// <summary>
    /// 直前の演出を開始する
    /// </summary>
    /// <param name="battleCamera">戦闘カメラ</param>
    public void StartAnimationForNextWave(Goe2DCameraController battleCamera)
    {
        // The camera must be stored before StartProcess, because InitializeBattleCamera inside it
        // reads m_BattleCamera.
        this.m_IsCanceled = false;
        this.ChangeState(State.Run);
        this.m_BattleCamera = battleCamera;
        // A zero timer makes IsAnimationForNextWave true until the wait passes; before the first
        // start the timer is float.MaxValue, so it reports false.
        this.m_AnimationTimeSeconds = 0f;
        this.StartProcess();
    }

    /// <summary>
    /// 直前の演出が終了
    /// </summary>
    public void StopAnimationForNextWave()
    {
        // Stop and cancel share the same teardown and differ only in the hook called and the
        // cancel flag.
        this.ChangeState(State.None);
        this.EndTransformControllers();
        this.EndBattleCamera();
        this.EndProcess();
    }

    /// <summary>
    /// 直前の演出がキャンセルされた
    /// </summary>
    public void CancelAnimationForNextWave()
    {
        this.ChangeState(State.None);
        this.EndTransformControllers();
        this.EndBattleCamera();
        this.CancelProcess();
        // Set after CancelProcess, so an override still sees the flag as cleared by the last
        // start.
        this.m_IsCanceled = true;
    }

    /// <summary>
    /// 制限時間内か
    /// </summary>
    /// <returns>真を返したら制限時間内</returns>
    public bool IsAnimationForNextWave()
    {
        // With a wait of 2.0 seconds, 1.5 accumulated seconds give true and 2.0 gives false; with
        // the default wait of 0 this never returns true.
        if (this.m_State == State.Run && this.m_AnimationTimeSeconds < this.m_WaitAnimationNextWaveForSeconds)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 状態を変更
    /// </summary>
    /// <param name="state">新しい状態</param>
    private void ChangeState(State state)
    {
        this.m_State = state;
    }

    /// <summary>
    /// 毎フレーム
    /// </summary>
    protected override void Update()
    {
        base.Update();

        switch (this.m_State)
        {
            case State.Run:
                // Time only accumulates in Run, so a stopped or cancelled run keeps its last timer
                // value.
                this.m_AnimationTimeSeconds += Time.deltaTime;
                this.UpdateBattleCamera();
                this.RunProcess();
                break;
        }
    }

    /// <summary>
    /// TransformControllerの動作開始
    /// </summary>
    private void StartTransformControllers()
    {
        for (int i = 0; i < m_TransformControllers.Count; i++)
        {
            if (m_TransformControllers[i] == null)
            {
                continue;
            }

            m_TransformControllers[i].RunProcess();
        }
    }

    /// <summary>
    /// TransformControllerの動作終了
    /// </summary>
    private void EndTransformControllers()
    {
        for (int i = 0; i < m_TransformControllers.Count; i++)
        {
            if (m_TransformControllers[i] == null)
            {
                continue;
            }

            m_TransformControllers[i].EndProcess();
        }
    }

    /// <summary>
    /// 戦闘カメラを有効にする
    /// </summary>
    private void InitializeBattleCamera()
    {
        // The sequence needs both a camera and at least one entry; otherwise the state is None and
        // UpdateBattleCamera does nothing.
        if (this.m_BattleCamera != null && this.m_ToNextWaveDatas.Count > 0)
        {
            // The current size is remembered to fill entries whose target size is 0 or less.
            m_UserOrthographicSize = m_BattleCamera.GetComponent<Camera>().orthographicSize;
            this.m_BattleCameraState = BattleCameraState.SetCameraToFocusData;
            this.m_IndexToNextWaveDatas = 0;
        }
        else
        {
            this.m_BattleCameraState = BattleCameraState.None;
        }
    }

    /// <summary>
    /// 戦闘カメラ更新
    /// </summary>
    private void UpdateBattleCamera()
    {
        switch (this.m_BattleCameraState)
        {
            case BattleCameraState.None:
                //　NOP
                break;
            case BattleCameraState.SetCameraToFocusData:
                // Once the index passes the last entry, the sequence ends in None.
                if (this.m_ToNextWaveDatas.Count > this.m_IndexToNextWaveDatas)
                {
                    // A skipped entry does not move the camera, but still fires its trigger skill
                    // and passes through the moving state, where IsSkip ends it on the next frame.
                    if (!this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].FocusData.IsSkip)
                    {
                        this.m_CurrentPassTimeSeconds = 0f;
                        this.m_BattleCamera.SetAllLimmit(false);

                        // This writes into the stored entry itself, so after the first run a
                        // non-positive target stays replaced by the remembered size.
                        if (m_ToNextWaveDatas[m_IndexToNextWaveDatas].FocusData.ToOrthoGraphicSize <= 0)
                            m_ToNextWaveDatas[m_IndexToNextWaveDatas].FocusData.ToOrthoGraphicSize = m_UserOrthographicSize;

                        // The max bound is the larger of the camera's max and the target, so the
                        // target is never clamped down, e.g. max 30 and target 40 give 40; the
                        // initial 50 is always overwritten.
                        float _maxSize = 50f;
                        if (m_BattleCamera.cameraMaxSize < m_ToNextWaveDatas[m_IndexToNextWaveDatas].FocusData.ToOrthoGraphicSize) _maxSize = m_ToNextWaveDatas[m_IndexToNextWaveDatas].FocusData.ToOrthoGraphicSize;
                        else _maxSize = m_BattleCamera.cameraMaxSize;

                        this.m_BattleCamera.SetAutoCameraNextWave(
                            m_BattleCamera.cameraMinSize,
                            _maxSize,
                            m_BattleCamera.GetNowCameraSize(),
                            this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].FocusData);
                    }

                    // The trigger skill fires once per entry as the entry begins, skipped or not.
                    this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].TriggerSkillData.TriggerSkill();
                    this.m_BattleCameraState = BattleCameraState.MovingCameraToFocusData;
                }
                else
                {
                    this.m_BattleCameraState = BattleCameraState.None;
                }
                break;
            case BattleCameraState.MovingCameraToFocusData:
                this.m_CurrentPassTimeSeconds += Time.deltaTime;
                // An entry ends when it is skipped or when its own TimeSeconds has elapsed since
                // it began.
                if (this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].FocusData.IsSkip
                    || this.m_CurrentPassTimeSeconds >= this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].FocusData.TimeSeconds)
                {
                    // A background starts only when IsOn is set without IsOff and ends only when
                    // IsOff is set without IsOn; both or neither change nothing here.
                    if (this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.IsOn &&
                            !this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.IsOff)
                    {
                        this.m_BattleCamera.StartCameraBg(
                            this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.BgPrefab,
                            this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.BgId,
                            this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.Time);
                    }
                    else if (this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.IsOff &&
                            !this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.IsOn)
                    {
                        this.m_BattleCamera.EndCameraBg(this.m_ToNextWaveDatas[this.m_IndexToNextWaveDatas].CameraBGData.BgId);
                    }

                    // The next entry is set up on the following frame, so each entry spends at
                    // least one frame in each state.
                    this.m_IndexToNextWaveDatas += 1;
                    this.m_BattleCameraState = BattleCameraState.SetCameraToFocusData;
                }
                break;
        }
    }

    /// <summary>
    /// 戦闘カメラを無効にする
    /// </summary>
    private void EndBattleCamera()
    {
        if (this.m_BattleCamera != null)
        {
            // Teardown ends the background of every entry flagged IsOff, whether or not the
            // sequence reached it, then restores camera limits and resets its tweens.
            for (int i = 0; i < this.m_ToNextWaveDatas.Count; i += 1)
            {
                if (this.m_ToNextWaveDatas[i].CameraBGData.IsOff)
                {
                    this.m_BattleCamera.EndCameraBg(this.m_ToNextWaveDatas[i].CameraBGData.BgId);
                }
            }

            this.m_BattleCamera.SetAllLimmit(true);
            this.m_BattleCamera.ResetTweenerMethod();
        }
        // The state goes to None even when no camera was given.
        this.m_BattleCameraState = BattleCameraState.None;
    }

    /// <summary>
    /// ステージの動きを有効にする（演出作成用）
    /// </summary>
    public void StartTransformControllersFromEditor()
    {
        // Starts only the movers, with no change to state, timer or camera.
        this.StartTransformControllers();
    }

    /// <summary>
    /// 戦闘カメラの状態
    /// </summary>
    private enum BattleCameraState
    {
        /// <summary>
        /// なし
        /// </summary>
        None,
        /// <summary>
        /// 移動先のデータをセットする
        /// </summary>
        SetCameraToFocusData,
        /// <summary>
        /// 移動中
        /// </summary>
        MovingCameraToFocusData
    }
}
