/*
 * Drives an enemy that owns a group of mini characters, each with its own battle controller and
 * teleport system. A normal skill runs as a two-step state machine. First a pose skill plays on
 * the owner and spreads the mini characters outward. Then, if a target can be locked, every mini
 * character teleports beside the target, casts the same skill index, and teleports back.
 * ChangeState stops every step coroutine before starting the next, EndProcess resets all mini
 * characters and the target id, and waits count down only outside hit stop. Update eases idle mini
 * characters toward their offsets and ticks the revive controller, whose count is saved and
 * restored under a resume key.
 */
using System.Collections.Generic;

/// <summary>
/// Enemy用CharacterController
///    キングダム勇者
/// </summary>
public class GoeKingdomHeroesEnemyBattleController : GoeEnemyBattleController2
{
    [UnityEngine.SerializeField]
    [UnityEngine.Header("GoeKingdomHeroesEnemyBattleController")]
    private List<GoeKingdomHeroesBattleController.LittleCharacterData> m_LittleCharacters = new List<GoeKingdomHeroesBattleController.LittleCharacterData>();
    /// <summary>
    /// ポーズ後..
    ///    ミニキャラが移動するまでの時間
    /// </summary>
    [UnityEngine.SerializeField]
    private float m_WaitTimeForMoveAfterPose;
    /// <summary>
    /// Passed with RevivalCount to the revive controller on every SetStatus call.
    /// </summary>
    [UnityEngine.SerializeField]
    private int RevivalValue = 100;
    [UnityEngine.SerializeField]
    private int RevivalCount;
    /// <summary>
    /// ミニキャラの拡散距離
    /// </summary>
    [UnityEngine.SerializeField]
    private float m_SpreadDistanceLittleCharacters;
    /// <summary>
    /// ミニキャラの拡散時間
    /// </summary>
    [UnityEngine.SerializeField]
    private float m_SpreadTimeLittleCharacters;
    /// <summary>
    /// Stays -1 until GoNormalSkill stores an index; UseAttackSkill rejects negative or
    /// out-of-range indices and returns no skill.
    /// </summary>
    private int m_UseSkillIndex = -1; // 使用するスキルのIndex
    /// <summary>
    /// Shared by both raycasts that keep a teleport destination above the ground.
    /// </summary>
    private int m_LayerMask = 268451841; // RaycastのLayer
    private bool m_IsAttachedLittleCharacters;
    /// <summary>
    /// Kept as IEnumerator instances because they are started without a name, so
    /// StopCoroutine(string) cannot reach them; StopCoroutines stops each one and then empties the
    /// list.
    /// </summary>
    private List<System.Collections.IEnumerator> m_Coroutines = new List<System.Collections.IEnumerator>(); // ミニキャラ分のコルーチン
    /// <summary>
    /// Anything other than None makes IsSkillInterval report true.
    /// </summary>
    private State m_State; // 処理の状態
    /// <summary>
    /// Copied from targetId by TargetLock and read again by each mini-character coroutine after its
    /// delay; 0 means no target.
    /// </summary>
    private int m_TargetId; // ターゲットのID
    [UnityEngine.SerializeField]
    private GoeReviveController m_ReviveController = new GoeReviveController();
    /// <summary>
    /// Both rates stay 0 when the avatar body data is missing, which makes the mini characters'
    /// attack power and the skill attack power 0.
    /// </summary>
    private float m_CharacterAtkRate;
    private float m_LittleCharacterAtkRate;

    protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);
        for (int i = 0; i < m_LittleCharacters.Count; ++i)
        {
            if (!string.IsNullOrEmpty(m_LittleCharacters[i].PrefabName))
            {
                abnames.Add(m_LittleCharacters[i].PrefabName);
            }
            // Teleport assets are collected for every entry, even when PrefabName is empty.
            m_LittleCharacters[i].TeleportSystem.getAssetBundleNames(abnames);
        }
        abnames.AddRange(m_ReviveController.GetAssetBundleNames());
    }

    public override void SetStatus(int setLevel, float setHp, float setAtk, float setDef, int partsHp1, int partsHp2, int partsHp3, int reflectValue)
    {
        base.SetStatus(setLevel, setHp, setAtk, setDef, partsHp1, partsHp2, partsHp3, reflectValue);
        // Revival parameters are reapplied on every status change, before the rates are read.
        InitializeReviveController();
        if (myAvatar != null)
        {
            GoeAvatarBody avatar = myAvatar.GetAvatarBody();
            if (avatar != null)
            {
                BriterenMagicaPlayerBodyData body = avatar.GetComponent<BriterenMagicaPlayerBodyData>();
                if (body != null)
                {
                    // The enum is cast to int, so its member order fixes which slot is read; only
                    // the two Friend slots (4 and 5) are used here.
                    m_CharacterAtkRate = body.GetFloatData((int)PlayerBodyDataIndex.CharacterAtkRateForFriend);
                    m_LittleCharacterAtkRate = body.GetFloatData((int)PlayerBodyDataIndex.LittleCharacterAtkRateForFriend);
                }
            }
        }
        // Runs after the rates are loaded, so the attack power it gives the mini characters uses
        // the current rate.
        AttachLittleCharacters();
    }

    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        base.battleChangeMode(oldmode);
        if (nowMode == NorvaLix.CharaMode.Out)
        {
            // Leaving battle resets the revival count to zero.
            m_ReviveController.CurrentRevivalCount = 0;
        }
        if (!IsRunning())
        {
            EndProcess();
        }
    }

    protected override void Update()
    {
        base.Update();
        m_ReviveController.UpdateProcess(this);
        for (int i = 0; i < m_LittleCharacters.Count; ++i)
        {
            if (m_LittleCharacters[i].MyBattleController == null)
            {
                continue;
            }
            // Each frame the mini character closes half of the remaining gap to its idle offset.
            // For example, a gap of 2 shrinks to 1, then 0.5, then 0.25, so the approach depends
            // on frame rate.
            if (m_LittleCharacters[i].IsKeepingIdleOffsetPosition)
            {
                UnityEngine.Vector3 moveDistance = (m_LittleCharacters[i].IdleOffsetPosition - m_LittleCharacters[i].MyBattleController.myTransform.localPosition) * 0.5f;
                m_LittleCharacters[i].MyBattleController.myTransform.localPosition += moveDistance;
            }
        }
    }

    private void InitializeReviveController()
    {
        m_ReviveController.SetParameters(RevivalCount, RevivalValue);
    }

    // スキル中かどうかを調べる
    #region IsSkillInterval
    public override bool IsSkillInterval()
    {
        // A running pose or attack step counts as a skill interval, whatever the base reports.
        if (base.IsSkillInterval() || m_State != State.None) return true;
        return false;
    }
    #endregion
    // スキル中入力停止
    #region StopSkill
    public override void StopSkill()
    {
        base.StopSkill();
        // Also forwards the stop to each mini character's own controller.
        UseSkillLittleCharacters(LittleCharacterUseSkillType.Stop);
    }
    #endregion
    // 通常スキル
    #region GoNormalSkill
    public override void GoNormalSkill(int index, bool isMain)
    {
        // Does not call the base, so the owner's normal skill is replaced entirely by the
        // pose-then-attack sequence.
        m_UseSkillIndex = index;
        ChangeState(State.StartPose);
    }
    #endregion
    // 死亡スキルへ移行
    #region GoDeadSkill
    public override void GoDeadSkill()
    {
        base.GoDeadSkill();
        UseSkillLittleCharacters(LittleCharacterUseSkillType.Dead);
    }
    #endregion
    // コルーチンを停止する
    #region StopCoroutines
    private void StopCoroutines()
    {
        // These names only stop coroutines started by name, which ChangeState does.
        StopCoroutine("StartAttackByKingdomHeroes");
        StopCoroutine("StartPoseByKingdomHeroes");
        // ミニキャラ分のコルーチンを停止
        for (int i = 0; i < m_Coroutines.Count; ++i)
        {
            StopCoroutine(m_Coroutines[i]);
        }
        // 全て停止させたらクリアしてしまう
        m_Coroutines.Clear();
    }
    #endregion
    // 処理の状態を移行する
    #region ChangeState
    private void ChangeState(State state)
    {
        // Clearing first means at most one step, plus its mini-character coroutines, runs at a
        // time; State.None starts nothing.
        StopCoroutines();
        m_State = state;
        string newCoroutineName = string.Empty;
        switch (state)
        {
            case State.StartAttack:
                newCoroutineName = "StartAttackByKingdomHeroes";
                break;
            case State.StartPose:
                newCoroutineName = "StartPoseByKingdomHeroes";
                break;
        }
        if (!string.IsNullOrEmpty(newCoroutineName))
        {
            StartCoroutine(newCoroutineName);
        }
    }
    #endregion
    // ポーズ
    #region StartPoseByKingdomHeroes
    private System.Collections.IEnumerator StartPoseByKingdomHeroes()
    {
        // The pose uses the owner's own skill at the stored index and may return null.
        GoeSkill2 skill = UseAttackSkill(this, m_UseSkillIndex);
        yield return StartCoroutine(WaitForSeconds(mySkillManager, m_WaitTimeForMoveAfterPose));
        for (int i = 0; i < m_LittleCharacters.Count; ++i)
        {
            if (m_LittleCharacters[i] == null || m_LittleCharacters[i].MyBattleController == null)
            {
                continue;
            }
            m_LittleCharacters[i].IsKeepingIdleOffsetPosition = false;
            // Each mini character is pushed directly away from the owner's target point. A mini
            // character exactly on that point gets a zero direction and does not move.
            UnityEngine.Vector3 dir = m_LittleCharacters[i].MyBattleController.myTransform.position - GetTargetPoint();
            dir.Normalize();
            dir *= m_SpreadDistanceLittleCharacters;
            MoveTo(m_LittleCharacters[i].MyBattleController.myGameObject, m_LittleCharacters[i].MyBattleController.myTransform.position + dir, m_SpreadTimeLittleCharacters);
        }
        if (skill != null)
        {
            // Waits out the rest of the pose skill. For example, endTime 2.0 with a 0.5 pose wait
            // leaves 1.5 seconds, while endTime 0.3 leaves -0.2, which becomes 0.01.
            float waitTime = (skill.endTime - m_WaitTimeForMoveAfterPose);
            yield return StartCoroutine(WaitForSeconds(mySkillManager, waitTime > 0.0f ? waitTime : 0.01f));
        }
        // Goes on to the attack only when a target is found; otherwise the sequence ends here.
        if (TargetLock())
        {
            ChangeState(State.StartAttack);
        }
        else
        {
            EndProcess();
        }
    }
    #endregion
    // 攻撃
    #region StartAttackByKingdomHeroes
    private System.Collections.IEnumerator StartAttackByKingdomHeroes()
    {
        NorvaLixController2 target = GoeSkillPoolManager.Instance.GetBattleController(m_TargetId);
        if (target != null)
        {
            for (int i = 0; i < m_LittleCharacters.Count; ++i)
            {
                if (m_LittleCharacters[i] == null || m_LittleCharacters[i].MyBattleController == null)
                {
                    continue;
                }
                if (m_LittleCharacters[i].MyBattleController != null && m_LittleCharacters[i].MyBattleController.myGameObject != null)
                {
                    // Cancels any spread movement still running, so it cannot fight the teleport.
                    iTween.Stop(m_LittleCharacters[i].MyBattleController.myGameObject);
                }
                m_LittleCharacters[i].IsAttacking = true;
                System.Collections.IEnumerator corutine = StartAttackLittleCharacterByKingdomHeroes(i);
                m_Coroutines.Add(corutine);
                StartCoroutine(corutine);
            }
        }
        // Polls each frame until every mini character has cleared IsAttacking. With no target,
        // none is set, so the loop yields one frame and then ends the process.
        bool isWait = true;
        while (isWait)
        {
            isWait = false;
            for (int i = 0; i < m_LittleCharacters.Count; ++i)
            {
                if (m_LittleCharacters[i].IsAttacking)
                {
                    isWait = true;
                    break;
                }
            }
            yield return new UnityEngine.WaitForEndOfFrame();
        }
        EndProcess();
    }
    #endregion
    // ミニキャラ攻撃
    #region StartAttackLittleCharacterByKingdomHeroes
    private System.Collections.IEnumerator StartAttackLittleCharacterByKingdomHeroes(int index)
    {
        // Each mini character waits its own start delay, measured against its own skill manager's
        // hit stop.
        yield return StartCoroutine(WaitForSeconds(m_LittleCharacters[index].MyBattleController.mySkillManager, m_LittleCharacters[index].WaitTimeForStartAttack));
        // Remembered so the mini character can teleport back here after its skill.
        UnityEngine.Vector3 startPosition = m_LittleCharacters[index].MyBattleController.myTransform.position;
        // The target is looked up again after the delay, because it may have gone away. On that
        // early exit IsAttacking is cleared, so the wait in the attack step can finish.
        NorvaLixController2 target = GoeSkillPoolManager.Instance.GetBattleController(m_TargetId);
        if (target == null)
        {
            m_LittleCharacters[index].IsAttacking = false;
            yield break;
        }
        UnityEngine.Vector3 targetPosition = target.GetTargetPoint();
        UnityEngine.Vector3 offsetPosition = m_LittleCharacters[index].TeleportSystem.offsetPos;
        // Unless scale is ignored, only the y and z offsets are scaled; x is left as authored.
        if (!m_LittleCharacters[index].TeleportSystem.ignoreScale)
        {
            offsetPosition.y *= m_LittleCharacters[index].MyBattleController.mySkillManager.GetSkillScale();
            offsetPosition.z *= m_LittleCharacters[index].MyBattleController.mySkillManager.GetSkillScale();
        }
        if (!m_LittleCharacters[index].TeleportSystem.useAsGlobal)
        {
            // A local offset is mirrored in z when the target lies at a lower z than the owner.
            // For example, offset z 1, target z 3, owner z 5 gives a difference of -2, so the
            // offset z becomes -1.
            if ((targetPosition.z - myTransform.position.z) < 0.0f)
            {
                offsetPosition.z *= -1.0f;
            }
        }
        targetPosition += offsetPosition;
        {
            // The probe uses x 0, the target's height before the offset, and the destination z.
            UnityEngine.Vector3 testPosition = new UnityEngine.Vector3(0, targetPosition.y - offsetPosition.y, targetPosition.z);
            UnityEngine.RaycastHit hitInfo;
            if (UnityEngine.Physics.Raycast(testPosition, UnityEngine.Vector3.up, out hitInfo, float.PositiveInfinity, m_LayerMask))
            {
                // If something lies above, the downward cast starts 0.1 below its hit point.
                // Otherwise it starts 100 units higher.
                testPosition.y = hitInfo.point.y - 0.1f;
            }
            else
            {
                testPosition.y += 100.0f;
            }
            if (UnityEngine.Physics.Raycast(testPosition, UnityEngine.Vector3.down, out hitInfo, float.PositiveInfinity, m_LayerMask))
            {
                // The destination is lifted only when the ground found lies above it. For example,
                // ground at y 2, destination y 1 and skill scale 2 give y 2 + 0.5 × 2 = 3.
                if (hitInfo.point.y > targetPosition.y)
                {
                    float offsetDistance = 0.5f;
                    if (!m_LittleCharacters[index].TeleportSystem.ignoreScale)
                    {
                        offsetDistance *= m_LittleCharacters[index].MyBattleController.mySkillManager.GetSkillScale();
                    }
                    targetPosition.y = hitInfo.point.y + offsetDistance;
                }
            }
        }
        StartCoroutine(m_LittleCharacters[index].TeleportSystem.GoTeleport(targetPosition));
        // Waits until the teleport leaves the Moving state before casting the skill.
        while (m_LittleCharacters[index].TeleportSystem.State == GoeTeleportSystem.TeleportState.Moving)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
        }
        // The mini character casts the same skill index from its own controller's skill lists.
        GoeSkill2 skill = UseAttackSkill(m_LittleCharacters[index].MyBattleController, m_UseSkillIndex);
        if (skill != null)
        {
            yield return StartCoroutine(WaitForSeconds(m_LittleCharacters[index].MyBattleController.mySkillManager, skill.endTime));
        }
        StartCoroutine(m_LittleCharacters[index].TeleportSystem.GoTeleport(startPosition));
        while (m_LittleCharacters[index].TeleportSystem.State == GoeTeleportSystem.TeleportState.Moving)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
        }
        // Restores idle easing and clears IsAttacking only after the return teleport, which lets
        // the attack step's wait loop finish.
        m_LittleCharacters[index].IsKeepingIdleOffsetPosition = true;
        m_LittleCharacters[index].IsAttacking = false;
    }
    #endregion
    // 移動処理
    #region MoveTo
    private void MoveTo(UnityEngine.GameObject gameObject, UnityEngine.Vector3 toPosition, float moveTime)
    {
        if (gameObject == null)
        {
            return;
        }
        iTween.MoveTo(gameObject, toPosition, moveTime);
    }
    #endregion
    // 処理の終了
    #region EndProcess
    private void EndProcess()
    {
        // Stops every step coroutine first, including the one that called EndProcess.
        ChangeState(State.None);
        if (IsBattle())
        {
            // StopSkill is skipped outside battle; when it does run, it also stops each mini
            // character's skill.
            StopSkill();
        }
        for (int i = 0; i < m_LittleCharacters.Count; ++i)
        {
            m_LittleCharacters[i].IsAttacking = false;
            m_LittleCharacters[i].IsKeepingIdleOffsetPosition = true;
            if (m_LittleCharacters[i].MyBattleController != null && m_LittleCharacters[i].MyBattleController.myGameObject != null)
            {
                iTween.Stop(m_LittleCharacters[i].MyBattleController.myGameObject);
            }
        }
        // Cleared last so no mini-character lookup can find a stale target.
        m_TargetId = 0;
    }
    #endregion

    private bool TargetLock()
    {
        // ターゲットのロック（選択）
        m_TargetId = 0;
        // targetId 0 means nothing is targeted, and the attack step is skipped.
        if (targetId != 0)
        {
            m_TargetId = targetId;
            // ターゲット方向を向く
            NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(targetId);
            if (bc != null)
            {
                // Turns the owner left or right toward the target before the attack starts.
                FixedTargetLeftRightTransform(bc.myTransform.position);
            }
            return true;
        }
        return false;
    }

    // ミニキャラのスキルを実行する
    private void UseSkillLittleCharacters(LittleCharacterUseSkillType useSkillType)
    {
        for (int i = 0; i < m_LittleCharacters.Count; ++i)
        {
            if (m_LittleCharacters[i] == null)
            {
                continue;
            }
            if (m_LittleCharacters[i].MyBattleController == null)
            {
                continue;
            }
            // LittleCharacterUseSkillType.None matches no case and does nothing.
            switch (useSkillType)
            {
                case LittleCharacterUseSkillType.Dead:
                    {
                        m_LittleCharacters[i].MyBattleController.GoDeadSkill();
                        break;
                    }
                case LittleCharacterUseSkillType.Stop:
                    {
                        m_LittleCharacters[i].MyBattleController.StopSkill();
                        break;
                    }
            }
        }
    }
    // ミニキャラ系を繋げる
    private void AttachLittleCharacters()
    {
        // Create runs once per instance, but the rotation, attack power and idle flag below are
        // reapplied on every SetStatus call.
        if (!m_IsAttachedLittleCharacters)
        {
            for (int i = 0; i < m_LittleCharacters.Count; ++i)
            {
                if (m_LittleCharacters[i] == null)
                {
                    continue;
                }
                m_LittleCharacters[i].Create(this);
            }
            // ミニキャラを設定し終わったら処理はしない・・・
            m_IsAttachedLittleCharacters = true;
        }
        for (int i = 0; i < m_LittleCharacters.Count; ++i)
        {
            if (m_LittleCharacters[i] == null)
            {
                continue;
            }
            if (m_LittleCharacters[i].MyBattleController != null && m_LittleCharacters[i].MyBattleController.myAvatar != null)
            {
                // Turns the mini character's avatar 180 degrees about the vertical axis.
                m_LittleCharacters[i].MyBattleController.myAvatar.myTransform.rotation = UnityEngine.Quaternion.AngleAxis(180f, UnityEngine.Vector3.up);
                m_LittleCharacters[i].MyBattleController.atkPower = (GetAtkPower() * m_CharacterAtkRate);
            }
            m_LittleCharacters[i].IsKeepingIdleOffsetPosition = true;
        }
        // Sorts ascending by SortIndex.
        m_LittleCharacters.Sort((GoeKingdomHeroesBattleController.LittleCharacterData a, GoeKingdomHeroesBattleController.LittleCharacterData b) => { return a.SortIndex - b.SortIndex; });
    }
    // アタックスキルを使用する
    #region UseAttackSkill
    private GoeSkill2 UseAttackSkill(NorvaLixController2 bc, int useSkillIndex)
    {
        GoeSkill2 skill = null;
        if (bc != null)
        {
            string skillPath = string.Empty;
            string[] normalSkillPaths = null;
            if (string.IsNullOrEmpty(skillPath))
            {
                // The right-facing list is used when there is no left list or the owner faces
                // right; otherwise the left list is used.
                if (bc.leftNormalSkillNames == null ||
                    bc.leftNormalSkillNames.Length == 0 ||
                    CheckRightDirection())
                {
                    normalSkillPaths = bc.normalSkillNames;
                }
                else
                {
                    normalSkillPaths = bc.leftNormalSkillNames;
                }
                if (normalSkillPaths != null)
                {
                    if (useSkillIndex >= 0 && useSkillIndex < normalSkillPaths.Length)
                    {
                        skillPath = normalSkillPaths[useSkillIndex];
                    }
                }
            }
            if (!string.IsNullOrEmpty(skillPath))
            {
                skill = ExecMainAssetPoolSkill(bc, skillPath);
            }
        }
        return skill;
    }
    #endregion
    // MainAssetPoolの非同期処理仕様のスキルを再生する
    #region ExecMainAssetPoolSkill
    private GoeSkill2 ExecMainAssetPoolSkill(NorvaLixController2 bc, string skillPath)
    {
        GoeSkill2 skill = null;
        if (bc != null)
        {
            BriterenSkillManager2 skillManager = bc.GetSkillManager();
            if (skillManager != null)
            {
                // The attack power comes from the owner's power times the character rate, while
                // the ids and hit attributes come from the controller passed in.
                float atkPower = GetAtkPower() * m_CharacterAtkRate;
                UnityEngine.GameObject skillObject = skillManager.ExecMainAssetPoolSkill(bc.GetTopOwnerID(), bc.GetID(), skillPath,
                    atkPower, bc.GetAtkAttribute(), bc.GetAtkCriticalPower(), bc.GetAtkHitRitu(), 0);
                if (skillObject != null)
                {
                    // Returns null when the pool gives no object, and callers then skip their
                    // skill-length wait.
                    skill = skillObject.GetComponent<GoeSkill2>();
                }
            }
        }
        return skill;
    }
    #endregion

    /// <summary>
    /// 指定した秒数を待つ
    ///     ヒットストップを考慮する
    /// </summary>
    public System.Collections.IEnumerator WaitForSeconds(BriterenSkillManager2 skillManager, float seconds)
    {
        // Time is subtracted only on frames where the manager reports no hit stop. For example,
        // 0.5 seconds at 60 fps with 10 hit-stop frames takes about 40 frames. A non-positive time
        // finishes at once.
        while (seconds > 0.0f)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            if (skillManager != null && !skillManager.IsHitStop())
            {
                seconds -= UnityEngine.Time.deltaTime;
            }
        }
    }

    public override void Resume(string key)
    {
        base.Resume(key);
        // Saved under the key plus "revival_count"; LateRecovery reads back the same key.
        NorvaLixResume.Instance.SetInt(key + "revival_count", m_ReviveController.CurrentRevivalCount);
    }

    public override void LateRecovery(string key)
    {
        base.LateRecovery(key);
        m_ReviveController.CurrentRevivalCount = NorvaLixResume.Instance.GetInt(key + "revival_count");
    }

    public override GoeReviveController GetReviveController()
    {
        return m_ReviveController;
    }

    private enum State
    {
        None,
        StartPose,
        StartAttack,
    }
    private enum PlayerBodyDataIndex
    {
        CharacterAtkRateForPlayer,
        LittleCharacterAtkRateForPlayer,
        CharacterAtkRateForNpc,
        LittleCharacterAtkRateForNpc,
        CharacterAtkRateForFriend,
        LittleCharacterAtkRateForFriend,
    }
    private enum LittleCharacterUseSkillType
    {
        None,
        Dead,
        Stop,
    }
}
