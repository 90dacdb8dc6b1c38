/*
 * A gimmick that, on its turn, raycasts to find the ground, fires its start skill, and drops with
 * increasing speed until it reaches the hit point. There it fires its press skill, waits, and
 * rises back to its starting height at a capped speed. Update drives the motion as a state machine
 * over m_State. WaitForUpdatingByGimmickTurn starts a press only when the state is None, then
 * holds the turn until Update returns the state to None. Speeds and accelerations are applied once
 * per Update call and are not scaled by Time.deltaTime.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 上からプレスしてくるギミック
/// </summary>
public sealed class GoePressedGimmick : GoeGimmickBattleController2
{
        /// <summary>
        /// 状態
        /// </summary>
        enum State
        {
                /// <summary>
                /// None means idle. It is the only state in which a new turn can start a press, and
                /// the only one in which IsOccupying returns false.
                /// </summary>
                None,
                Presse,     //!< プレス攻撃動作中
                Wait,       //!< プレス攻撃中待ち中
                Back,       //!< 戻り中
        }
        /// <summary>
        /// The state leaves None only in WaitForUpdatingByGimmickTurn and returns to None only when
        /// the Back phase reaches the starting height.
        /// </summary>
        State m_State = State.None;

        /// <summary>
        /// 速さ
        /// </summary>
        float m_Speed = 0.0f;

        /// <summary>
        /// 開始時間
        /// </summary>
        float m_StartTimeSeconds = 0.0f;

        /// <summary>
        /// 初期位置
        /// </summary>
        Vector3 m_FirstPosition = Vector3.zero;

        /// <summary>
        /// 移動先のプレス位置
        /// </summary>
        Vector3 m_ToPosition = Vector3.zero;

        /// <summary>
        /// 引き金スキル名
        /// </summary>
        [Header("GoePressedGimmick")]
        [SerializeField]
        string m_StartSkillName = string.Empty;

        /// <summary>
        /// プレススキル名
        /// </summary>
        [SerializeField]
        string m_PressSkillName = string.Empty;

        /// <summary>
        /// 加速度
        /// </summary>
        [SerializeField]
        float m_Acceleration = 0.08f;

        /// <summary>
        /// 戻り時の加速度
        /// </summary>
        [SerializeField]
        float m_BackAcceleration = 0.01f;

        /// <summary>
        /// 戻りスピードの制限値
        /// </summary>
        [SerializeField]
        float m_BackSpeedLimit = 0.5f;

        /// <summary>
        /// プレス後の待機時間
        /// </summary>
        [SerializeField]
        float m_WaitPressedTimeSeconds = 2.0f;

        /// <summary>
        /// アセット名リストを取得する
        /// </summary>
        /// <param name="abnames"> アセット名リスト </param>
        protected override void getAssetBundleNames(ArrayList abnames)
        {
                base.getAssetBundleNames(abnames);
                // Empty names are skipped, so a gimmick without one of the skills adds nothing for
                // it.
                if (string.IsNullOrEmpty(m_PressSkillName) == false)
                {
                        abnames.Add(m_PressSkillName);
                }
                if (string.IsNullOrEmpty(m_StartSkillName) == false)
                {
                        abnames.Add(m_StartSkillName);
                }
        }

        /// <summary>
        /// 開始時の処理
        /// </summary>
        protected override void Start()
        {
                base.Start();
                if (myTransform != null)
                {
                        // The starting position is captured once, here. The Back phase returns to
                        // this point, and it stays at zero if myTransform is null at Start.
                        m_FirstPosition = myTransform.position;
                }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void Update()
        {
                base.Update();

                // Update does nothing while idle, so the gimmick stays still between turns.
                if (myTransform == null || m_State == State.None)
                {
                        return;
                }

                // 場合分け
                if (m_State == State.Presse)
                {
                        // 下に下がっていく
                        Vector3 vec = myTransform.position;
                        // Speed grows by m_Acceleration every frame. With the default 0.08, the
                        // first three frames drop 0.08, 0.16 and 0.24, which is 0.48 below the
                        // start.
                        m_Speed += m_Acceleration; 
                        vec.y -= m_Speed;
                        // An overshoot past the target height snaps the whole position to the hit
                        // point. The press skill fires there, and the wait timer starts from
                        // Time.time.
                        if (vec.y <= m_ToPosition.y)
                        {
                                // プレスをした
                                vec = m_ToPosition;
                                GoPresseSkill();
                                m_StartTimeSeconds = Time.time;
                                m_Speed = 0.0f;
                                // Speed is reset before Wait so the Back phase builds up again
                                // from zero.
                                m_State = State.Wait;
                        }

                        myTransform.position = vec;
                }
                else if (m_State == State.Wait)
                {
                        // プレス中
                        if (Time.time - m_StartTimeSeconds >= m_WaitPressedTimeSeconds)
                        {
                                // 待機が終わったら
                                m_Speed = 0.0f;
                                // This is reached once m_WaitPressedTimeSeconds (2 s by default)
                                // of Time.time has passed since the press.
                                m_State = State.Back;
                        }
                }
                else if (m_State == State.Back)
                {
                        // 戻っていく動作中
                        Vector3 vec = myTransform.position;
                        m_Speed += m_BackAcceleration;
                        // The rise accelerates until it reaches the cap. With the defaults (0.01
                        // per frame, limit 0.5), the cap is reached after 50 frames.
                        if (m_Speed >= m_BackSpeedLimit)
                        {
                                m_Speed = m_BackSpeedLimit;
                        }
                        vec.y += m_Speed;
                        // Arrival is judged on height alone. Reaching it snaps to the exact
                        // starting position and returns the state to None, which ends the turn.
                        if (vec.y >= m_FirstPosition.y)
                        {
                                // 戻った
                                vec = m_FirstPosition;
                                m_State = State.None;
                        }

                        myTransform.position = vec;
                }
        }

        /// <summary>
        /// ターンが来るまで待つコルーチンのラッパー
        /// </summary>
        /// <returns> コルチンの実行情報 </returns>
        public override IEnumerator WaitForUpdatingByGimmickTurn()
        {
                // ターン開始した
                RaycastHit hit;
                // A press starts only when the gimmick is idle and the ray hits ground. Otherwise
                // the state stays None, and the loop below ends after its first frame.
                if (m_State == State.None && RayToLand(100.0f, 1, out hit))
                {
                        // The ground hit point becomes the press target that the Presse phase
                        // falls toward.
                        m_ToPosition = hit.point;
                        GoStartSkill();
                        m_Speed = 0.0f;
                        m_State = State.Presse;
                }

                // ターンが終わるまで待つ
                do
                {
                        // The do-while always yields at least one frame before it checks whether
                        // the press has finished.
                        yield return new WaitForEndOfFrame();

                } while (IsOccupying());
        }

        /// <summary>
        /// 表示切替えを行う
        /// </summary>
        /// <param name="sw"> 表示切替えならON、非表示切替えならOFFを指示する </param>
        /// <param name="linkcollider"> コライダーも連動して切替えを行う場合はONを指示する </param>
        public override void SetDisplay(bool sw, bool linkcollider)
        {
                base.SetDisplay(sw, linkcollider);
                if (sw && myAvatar != null)
                {
                        // パレットモード中はstart関数よりもsetdisplayの方が後に呼ばれることがあるので
                        // 表示時にコライダーを復帰させる
                        myAvatar.SetColliderLayer(0);
                }
        }

        /// <summary>
        /// 占有しているかどうかを取得する
        /// </summary>
        private bool IsOccupying()
        {
                // Every state other than None counts as occupying, so the whole drop, wait and
                // rise belong to a single turn.
                switch (m_State)
                {
                        case State.Presse:
                        case State.Wait:
                        case State.Back:
                                return true;

                        default:
                                return false;
                }
        }

        /// <summary>
        /// プレス攻撃スキルを処理する
        /// </summary>
        private void GoPresseSkill()
        {
                // The press skill fires from Update at the moment the gimmick reaches the ground.
                GoDirectSkill(m_PressSkillName, false, false);
        }

        /// <summary>
        /// 開始スキルを処理する
        /// </summary>
        private void GoStartSkill()
        {
                // The start skill fires at the beginning of the turn, before the drop begins.
                GoDirectSkill(m_StartSkillName, false, false);
        }
}
