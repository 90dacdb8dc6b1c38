/*
 * Drives an automatic NPC that walks up behind its target, carries the target off past the screen
 * edge, and then makes the target lose the wave. Initialize caches the target's rigidbody,
 * transform and game object, shifts this object along X by m_OffsetPositionX, and records an
 * outside point 10 units further along Z. Update then runs a small state machine: ApproachTarget,
 * then TakeTargetOutside, then Finish, then None. Each waiting state moves on only once no iTween
 * is running, and SetState does the entry work for each state. The target's kinematic flag, out
 * check, speed limit and X position are saved on entering ApproachTarget and restored on Finish.
 * If either transform is missing, Update goes straight to StateFinish instead.
 */
using System.Collections;
using UnityEngine;


public sealed class GoeAutoZenigata : BriterenAutoNPCController {

    /// <summary>
    /// Holds the target values that SetTargetTemporaryParameters overwrites, so that
    /// RevertTargetTemporaryParameters can put them back; one instance lives for the whole
    /// component.
    /// </summary>
    private class PreviousParameter {

        public bool IsKinematicForRigidbody { get; set; }
        public bool DisableOutCheckForBC { get; set; }
        public bool IsSpecialSpeedLimitForPBC { get; set; }
        public float PositionX { get; set; }


        public PreviousParameter() {
            IsKinematicForRigidbody = false;
            DisableOutCheckForBC = false;
            IsSpecialSpeedLimitForPBC = false;
            PositionX = 0.0f;
        }
    }

    /// <summary>
    /// このクラスのみで使用している。
    /// ステート種別
    /// </summary>
    private enum State {
        /// <summary>
        /// None is both the state before Initialize succeeds and the resting state after
        /// StateFinish; Update does nothing while in it.
        /// </summary>
        None = 0,
        ApproachTarget,
        TakeTargetOutside,
        Finish,
    }


    [Header("GoeAutoZenigataParameters")]
    [SerializeField] float m_OffsetPositionX = 0.0f;
    /// <summary>
    /// Extra Z distance beyond the target's radius at which the approach stops.
    /// </summary>
    [SerializeField] float m_OffsetApproachDistanceZ = 0.0f;

    /// <summary>
    /// Played by UseSkill on entering ApproachTarget and TakeTargetOutside; empty names are left
    /// out of the asset bundle list.
    /// </summary>
    [SerializeField] string m_RunInSkillName = string.Empty;
    [SerializeField] string m_RunOutSkillName = string.Empty;

    PreviousParameter m_PrevParameterTarget = new PreviousParameter();

    Rigidbody m_MyRigidbody = null;
    Rigidbody m_TargetRigidbody = null;

    Transform m_TargetTransform = null;

    State m_State = State.None;
    GameObject m_TargetGameObject = null;

    /// <summary>
    /// Set once in Initialize and shared as the destination for this object's move and for the
    /// target's iTween, so both head to the same point.
    /// </summary>
    Vector3 m_OutsidePosition = Vector3.zero;


    /// <summary>
    /// Appends the two skill names after the base class's entries, skipping empty ones so no blank
    /// bundle name is requested.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames) {
        base.getAssetBundleNames(abnames);

        // スキルファイル
        if (!string.IsNullOrEmpty(m_RunInSkillName)) {
            abnames.Add(m_RunInSkillName);
        }
        if (!string.IsNullOrEmpty(m_RunOutSkillName)) {
            abnames.Add(m_RunOutSkillName);
        }
    }

    /// <summary>
    /// The target references must be cached before IsError runs. If m_Target is null they stay
    /// null, IsError is true, no state is entered, and Update then calls StateFinish every frame.
    /// </summary>
    protected override void Initialize() {
        if (m_Target != null) {
            m_TargetRigidbody = m_Target.myRigidbody;
            m_TargetTransform = m_Target.myTransform;
            m_TargetGameObject = m_Target.myGameObject;
        }

        // 銭形
        m_MyRigidbody = GetComponent<Rigidbody>();
        m_MyTransform = this.transform;
        m_MyGameObject = this.gameObject;

        // オルフェとの間の位置
        Vector3 position = m_MyTransform.position;
        position.x += m_OffsetPositionX;
        m_MyTransform.position = position;

        // 上へ移動させる場合は、画面外に移動させたら進まなくなる
        position.z += 10.0f;
        m_OutsidePosition = position;

        // ステート設定
        if (!IsError()) {
            SetState(State.ApproachTarget);
        }
    }

    /// <summary>
    /// The base Update runs first each frame, then the error check, and only then the current
    /// state's step.
    /// </summary>
    protected override void Update() {
        // Super
        base.Update();

        // エラーならば終了
        if (IsError()) {
            StateFinish();
            return;
        }

        switch (m_State) {

            case State.None: {
                    break;
                }
            case State.ApproachTarget: {
                    StateApproachTarget();
                    break;
                }
            case State.TakeTargetOutside: {
                    StateTakeTargetOutside();
                    break;
                }
            case State.Finish: {
                    StateFinish();
                    break;
                }
        }
    }

    /// <summary>
    /// Returns true when either this object's transform or the target's transform is missing; the
    /// rigidbodies are not checked here.
    /// </summary>
    bool IsError() {
        if (m_MyTransform != null &&
            m_TargetTransform != null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Performs the entry actions of the new state and only then stores it in m_State, so code run
    /// during entry still sees the previous state.
    /// </summary>
    void SetState(State state) {

        switch (state) {

            // Entry order: lock the camera on the target, play the run-in skill, freeze the
            // target's controls, make this body kinematic, match Y, then start the move and the
            // turn.
            case State.ApproachTarget: {

                    m_Target.AdjustBattleCamera(NorvaLixCameraFocusInfo.CameraMode.CharacterLock, 0.1f);
                    UseSkill(m_RunInSkillName);
                    SetTargetTemporaryParameters();
                    SetKinematicOnRigidbody(m_MyRigidbody, true);

                    // 奥行きY座標を合わせる
                    AdjustPositionY();

                    // オルフェの後ろで止まる
                    Vector3 targetPosition;
                    float targetRadius;
                    // The stop point keeps this object's X and uses the target's Y and its Z plus
                    // the returned radius plus m_OffsetApproachDistanceZ; for example target Z 3,
                    // radius 1 and offset 0.5 give Z 4.5.
                    m_Target.GetTargetPointAndRadius(out targetPosition, out targetRadius);
                    StartModeTo(new Vector3(
                                        m_MyTransform.position.x,
                                        m_TargetTransform.position.y,
                                        m_TargetTransform.position.z + targetRadius + m_OffsetApproachDistanceZ));

                    // オルフェの方を向く
                    StartRotateTo(new Vector3(
                                        m_MyTransform.position.x,
                                        m_TargetTransform.position.y,
                                        m_TargetTransform.position.z));
                    break;
                }
            // Starts the target's damage skill and this object's run-out skill, and sends this
            // object toward the outside point. The target's collider is turned off, its direction
            // is fixed to Left, and its X is snapped to m_OffsetPositionX. The target is then
            // tweened to the same point over m_MoveTimeSeconds with m_MoveEaseType.
            case State.TakeTargetOutside: {

                    CallTargetNormalDamageSkill();

                    UseSkill(m_RunOutSkillName);

                    // オルフェを画面上に移動させる
                    StartModeTo(m_OutsidePosition);
                    StartRotateTo(m_OutsidePosition);

                    if (m_Target != null) {
                        // NOTE: 念のために無効化をしておく
                        m_Target.SetColliderHit(false);
                    }

                    if (m_Target != null) {
                        // 場外判定時の向き変更対策
                        m_Target.SetDirMode(NorvaLix.DirMode.Left, true);
                    }

                    if (m_Target != null &&
                        m_Target.myTransform != null) {
                        // 場外判定時の座標変更対策
                        Vector3 position = m_Target.myTransform.position;
                        position.x = m_OffsetPositionX;
                        m_Target.myTransform.position = position;
                    }

                    // This iTween is what StateTakeTargetOutside waits on through IsRunningITweens
                    // before moving to Finish.
                    iTween.MoveTo(m_TargetGameObject, iTween.Hash(
                                                        "position", m_OutsidePosition,
                                                        "time", m_MoveTimeSeconds,
                                                        "easetype", m_MoveEaseType));
                    break;
                }
            // SetLoseAWave deactivates the target's game object before its saved parameters are
            // restored.
            case State.Finish: {
                    // オルフェを敗北させる
                    SetLoseAWave(m_Target);
                    RevertTargetTemporaryParameters();
                    break;
                }
        }

        m_State = state;
    }

    /// <summary>
    /// Stays in TakeTargetOutside until every running iTween has ended, then enters Finish.
    /// </summary>
    void StateTakeTargetOutside() {
        if (IsRunningITweens()) {
            return;
        }

        SetState(State.Finish);
    }

    /// <summary>
    /// Stays in ApproachTarget while the move and rotate tweens started on entry are still running.
    /// </summary>
    void StateApproachTarget() {

        // 移動中は全ての処理をスルー
        if (IsRunningITweens()) {
            return;
        }

        SetState(State.TakeTargetOutside);
    }

    /// <summary>
    /// Does nothing when the rigidbody is null.
    /// </summary>
    void SetKinematicOnRigidbody(Rigidbody rigidbody, bool isKinematic) {

        if (rigidbody != null) {
            rigidbody.isKinematic = isKinematic;
        }
    }

    //! Player(Target) の通常退場演出
    void CallTargetNormalDamageSkill() {
        if (m_Target != null) {
            m_Target.GoNormalDamageSkill();
        }
    }

    /// <summary>
    /// バトルコントローラーの敗北モードに変更
    /// </summary>
    /// <param name="battleController"></param>
    void SetLoseAWave(NorvaLixController2 battleController) {

        if (battleController != null) {

            BriterenPlayerBattleController2 playerBattleController = battleController as BriterenPlayerBattleController2;

            if (playerBattleController != null) {
                playerBattleController.StartBodyScalingOut(true);
            }

            battleController.SetNowMode(NorvaLix.CharaMode.LoseAWave);
        }

        if (m_TargetGameObject != null) {
            m_TargetGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets None before calling Finish so that later Updates stop dispatching a state step.
    /// </summary>
    void StateFinish() {
        SetState(State.None);
        Finish();
    }

    // 奥行きY座標を合わせる
    void AdjustPositionY() {
        if (m_MyTransform == null ||
            m_TargetTransform == null) {
            return;
        }

        Vector3 position = m_MyTransform.position;
        position.y = m_TargetTransform.position.y;
        m_MyTransform.position = position;
    }

    /// <summary>
    /// Saves each value before overwriting it. A second call before reverting would record the
    /// already changed values, so it must run only once per approach. The X saved here is what
    /// RevertTargetTemporaryParameters writes back.
    /// </summary>
    void SetTargetTemporaryParameters() {

        // プレイヤーを制御できないように設定
        if (m_TargetRigidbody != null) {
            m_PrevParameterTarget.IsKinematicForRigidbody = m_TargetRigidbody.isKinematic;
            m_TargetRigidbody.isKinematic = true;
        }

        if (m_Target != null) {
            m_PrevParameterTarget.DisableOutCheckForBC = m_Target.disableOutCheck;
            m_Target.disableOutCheck = true;

            // プレイヤーのスピードを通常に戻す
            BriterenPlayerBattleController2 playerBattleController = m_Target as BriterenPlayerBattleController2;
            if (playerBattleController != null) {
                m_PrevParameterTarget.IsSpecialSpeedLimitForPBC = playerBattleController.isSpecialSpeedLimit;
                playerBattleController.isSpecialSpeedLimit = false;
            }

            // オルフェの座標を保存する
            if (m_Target.myTransform != null) {
                m_PrevParameterTarget.PositionX = m_Target.myTransform.position.x;
            }
        }
    }

    /// <summary>
    /// Restores the saved values, and also clears the avatar's TransformedSkillName, which was
    /// never saved, so the target's transformed state is not restored.
    /// </summary>
    void RevertTargetTemporaryParameters() {
        if (m_TargetRigidbody != null) {
            m_TargetRigidbody.isKinematic = m_PrevParameterTarget.IsKinematicForRigidbody;
        }

        if (m_Target != null) {

            m_Target.disableOutCheck = m_PrevParameterTarget.DisableOutCheckForBC;

            // プレイヤーのスピードを通常に戻す
            BriterenPlayerBattleController2 playerBattleController = m_Target as BriterenPlayerBattleController2;
            if (playerBattleController != null) {
                playerBattleController.isSpecialSpeedLimit = m_PrevParameterTarget.IsSpecialSpeedLimitForPBC;

                if (playerBattleController.myAvatar != null) {
                    BriterenTransformAvatar avatar = playerBattleController.myAvatar as BriterenTransformAvatar;
                    if (avatar != null) {
                        // プレイヤーの変身状態解除
                        avatar.TransformedSkillName = string.Empty;
                    }
                }
            }

            if (m_Target.myTransform != null) {
                // オルフェの座標を戻す
                Vector3 targetPosition = m_Target.myTransform.position;
                targetPosition.x = m_PrevParameterTarget.PositionX;
                m_Target.myTransform.position = targetPosition;
            }
        }
    }
}
