/*
 * GoeITweenSystem moves an owner's transform in a straight line to a target and can lift it along
 * an arch. It does this by running two named iTween value tweens on the owner's game object;
 * UpdatePosition, UpdateHeight and CompletePosition take the progress values of those tweens.
 * Position and height are kept apart, so UpdatePosition can add the latest arch height on top of
 * the lerped point. GoeOnmyoujiSystem keeps ofuda objects in step with the stack count of the
 * owner's Onmyouji buff. RestoreOfuda, AddOfuda and RemoveOfuda change the buff, Update rebuilds
 * the object list to match, and LateUpdate carries and spins the ring that holds the objects,
 * which are spaced evenly on a circle whenever the list changes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ITween管理システムクラス
/// 高さを指定すると移動に高さを加えるITweenの書き込みができる
/// </summary>
public class GoeITweenSystem
{
    /// <summary>
    /// Owner whose game object carries the tweens and whose transform is moved; each public method
    /// except Reset and WaitForSeconds does nothing while it is null.
    /// </summary>
    private NorvaLixController2 m_Owner = null;
    /// <summary>
    /// Set by Pause and cleared by Resume and Stop; WaitForSeconds stops counting down while it is
    /// true.
    /// </summary>
    private bool m_IsPause = false;

    private Vector3 m_NowPosition = Vector3.zero;
    private Vector3 m_FromPosition = Vector3.zero;
    private Vector3 m_ToPosition = Vector3.zero;

    /// <summary>
    /// Arch offset added to Y in UpdatePosition; only UpdateHeight and Reset write it, so it stays
    /// 0 for moves started without a height.
    /// </summary>
    private float m_NowHeight = 0.0f;
    private float m_TargetHeight = 0.0f;
    /// <summary>
    /// Starting progress of the height tween, 0 unless given to the second Initialize; UpdateHeight
    /// maps 0.5 to the full height, so a value of 0.5 makes the arch start at its peak and only
    /// come down.
    /// </summary>
    private float m_HeightFromValue = 0.0f;

    /// <summary>
    ///　初期化
    /// </summary>
    /// <param name="owner"></param>
    public void Initialize(NorvaLixController2 owner)
    {
        m_Owner = owner;
    }

    /// <summary>
    ///　初期化
    /// </summary>
    /// <param name="owner"></param>
    public void Initialize(NorvaLixController2 owner, float heightFromValue)
    {
        m_Owner = owner;
        m_HeightFromValue = heightFromValue;
    }

    /// <summary>
    /// スタート
    /// </summary>
    /// <param name="toPosition"></param>
    /// <param name="time"></param>
    /// <param name="easetype"></param>
    public void Start(Vector3 toPosition, float time, iTween.EaseType easetype)
    {
        StartPosition(toPosition, time, easetype);
    }

    /// <summary>
    /// Both tweens share the same time, so the height tween reaches progress 1, where the arch is
    /// 0, together with the position tween; it is started after StartPosition has captured the
    /// start point.
    /// </summary>
    public void Start(Vector3 toPosition, float time, iTween.EaseType easetype, float targetHeight)
    {
        StartPosition(toPosition, time, easetype);
        StartHeight(time, easetype, targetHeight);
    }

    /// <summary>
    /// Same as the previous overload, but the arch gets its own easing while sharing the duration.
    /// </summary>
    public void Start(Vector3 toPosition, float time, iTween.EaseType easeTypePosition, float targetHeight, iTween.EaseType easeTypeHeight)
    {
        StartPosition(toPosition, time, easeTypePosition);
        StartHeight(time, easeTypeHeight, targetHeight);
    }

    /// <summary>
    /// ストップ
    /// </summary>
    public void Stop()
    {
        if (m_Owner != null)
        {
            // Stopping by name leaves any other iTween on the owner's game object running; both
            // names are stopped even when only the position tween was started.
            iTween.StopByName(m_Owner.myGameObject, "iTweenPosition");
            iTween.StopByName(m_Owner.myGameObject, "iTweenHeight");
            m_IsPause = false;
        }
    }

    /// <summary>
    /// リセット
    /// </summary>
    public void Reset()
    {
        // Clears the cached positions and heights only; running tweens keep going and
        // m_HeightFromValue keeps its value.
        m_NowPosition = Vector3.zero;
        m_FromPosition = Vector3.zero;
        m_ToPosition = Vector3.zero;
        m_NowHeight = 0.0f;
        m_TargetHeight = 0.0f;
    }

    /// <summary>
    ///　高さを計算
    /// </summary>
    private void StartHeight(float time, iTween.EaseType easetype, float targetHeight)
    {
        if (m_Owner != null)
        {
            // Stored before the tween starts, so UpdateHeight can scale its 0..1 curve by it from
            // the first callback.
            m_TargetHeight = targetHeight;
            // Runs from m_HeightFromValue to 1 with only an update callback; the end of the move
            // is handled by the position tween's complete callback.
            iTween.ValueTo(m_Owner.myGameObject, iTween.Hash(
                  "name", "iTweenHeight",
                  "from", m_HeightFromValue,
                  "to", 1.0f,
                  "time", time,
                  "easetype", easetype,
                  "onupdate", "OnUpdateHeightByITweenSystem"));
        }
    }

    /// <summary>
    /// 開始
    /// </summary>
    private void StartPosition(Vector3 toPosition, float time, iTween.EaseType easetype)
    {
        if (m_Owner != null)
        {
            // The start is read from the transform now, so a move begun during another one starts
            // wherever the owner currently is, including any height offset then applied.
            m_FromPosition = m_Owner.myTransform.position;
            m_ToPosition = toPosition;
            m_NowPosition = m_FromPosition;

            // Progress runs from 0 to 1 and UpdatePosition turns it into a point; the complete
            // callback is where the exact target is set.
            iTween.ValueTo(m_Owner.myGameObject, iTween.Hash(
                  "name", "iTweenPosition",
                  "from", 0.0f,
                  "to", 1.0f,
                  "time", time,
                  "easetype", easetype,
                  "onupdate", "OnUpdatePositionByITweenSystem",
                  "oncomplete", "OnCompletePositionByITweenSystem"));
        }
    }

    /// <summary>
    /// Lerps from the captured start to the target by the progress and lifts Y by the current arch
    /// height; e.g. from (0,0,0) to (4,0,0) at 0.5 with m_NowHeight 2 the owner is placed at
    /// (2,2,0). Vector3.Lerp clamps eased progress outside 0..1.
    /// </summary>
    public void UpdatePosition(float value)
    {
        if (m_Owner != null)
        {
            m_NowPosition = Vector3.Lerp(m_FromPosition, m_ToPosition, value);
            m_NowPosition.y = m_NowPosition.y + m_NowHeight;
            m_Owner.myTransform.position = m_NowPosition;
        }
    }

    /// <summary>
    /// 高さ更新
    /// </summary>
    /// <param name="value"></param>
    public void UpdateHeight(float value)
    {
        if (m_Owner != null)
        {
            // Folds the progress around 0.5 and doubles it, so 0..1 becomes 0..1..0, then applies
            // a quadratic ease-out; e.g. 0.25 becomes 0.5 and then 1-0.5²=0.75, 0.5 gives the full
            // height, and 1.0 gives 0. The arch therefore peaks at the halfway value and lands at
            // zero.
            float ratio = value;
            if (ratio > 0.5f)
            {
                ratio = 1.0f - ratio;
            }
            ratio = Mathf.Clamp01(ratio * 2.0f);

            ratio = (1.0f - ratio);
            ratio = ratio * ratio;
            ratio = Mathf.Clamp01(1.0f - ratio);
            m_NowHeight = m_TargetHeight * ratio;
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    public void CompletePosition()
    {
        if (m_Owner != null)
        {
            // Sets the owner exactly on m_ToPosition with no height added; Stop then ends the
            // height tween as well, even if its own time has not run out.
            m_Owner.myTransform.position = m_ToPosition;
        }

        Stop();
    }

    public void Pause()
    {
        if (m_Owner != null)
        {
            m_IsPause = true;
            // iTween.Pause pauses every tween on the game object, not only the two named ones.
            iTween.Pause(m_Owner.myGameObject);
        }
    }

    public void Resume()
    {
        if (m_Owner != null)
        {
            m_IsPause = false;
            // Like Pause, this resumes every tween on the owner's game object.
            iTween.Resume(m_Owner.myGameObject);
        }
    }

    /// <summary>
    /// 待機
    /// </summary>
    public IEnumerator WaitForSeconds(float seconds)
    {
        // Waits for the end of each frame, then subtracts that frame's deltaTime, and skips the
        // subtraction while paused, so paused time does not count; e.g. 0.05 s at a steady 60 fps
        // ends after about three counted frames. A value of 0 or less finishes without waiting.
        while (seconds > 0.0f)
        {
            yield return new WaitForEndOfFrame();
            if (m_IsPause == false)
            {
                seconds -= Time.deltaTime;
            }
        }
        yield break;
    }
}

/// <summary>
/// 陰陽師システムクラス
/// </summary>
[System.Serializable]
public class GoeOnmyoujiSystem
{
    // おふだ関連-----------------------------------------------
    public GameObject ofudaPrefab = null;
    /// <summary>レベル別の最大作成数</summary>
    public int[] ofudaCounts;
    /// <summary>レベルに応じたおふだの最大作成数</summary>
    private int maxOfudaCount;
    /// <summary>おふだの中心Transform</summary>
    public Transform ofudaCenterTransform;
    /// <summary>おふだの回転Transform</summary>
    public Transform ofudaRotationTransform;
    /// <summary>配置されているおふだ</summary>
    private System.Collections.Generic.List<Transform> ofudaTransforms = new System.Collections.Generic.List<Transform>();
    /// <summary>陰陽師:スキル待機時エフェクト名</summary>
    public string buffIdleSkillName;
    /// <summary>陰陽師:スキル無効時エフェクト名</summary>
    public string buffInvalidSkillName;
    /// <summary>陰陽師:スキル破棄時エフェクト名</summary>
    public string buffBreakSkillName;
    /// <summary>陰陽師:スキルヒット時エフェクト名</summary>
    public string buffDamageSkillName;
    /// <summary>陰陽師:スキル攻撃時エフェクト名</summary>
    public string buffAttackSkillName;
    /// <summary>陰陽師:スキル復元モード時エフェクト名</summary>
    public string ofudaRestoreSkillName;
    /// <summary>陰陽師:攻撃回復量</summary>
    public int attackRestoreCount = 1;
    /// <summary>おふだの回転速度</summary>
    public float ofudaRotationSpeed = 60.0f;
    /// <summary>おふだの長さ</summary>
    public float ofudaLength = 1.5f;
    /// <summary>おふだのX方向オフセット</summary>
    public float ofudaXOffset = 1.5f;
    /// <summary>おふだのY方向オフセット</summary>
    public float ofudaYOffset = 0.3f;
    /// <summary>おふだの拡大率</summary>
    public float ofudaScale = 1f;
    /// <summary>全部ビルボードにするかどうか</summary>
    public bool ofudaBillboard = true;


    /// <summary>
    /// アセットバンドル名リスト取得
    /// </summary>
    /// <param name="abnames">アセットバンドル名リスト</param>
    public void getAssetBundleNames(System.Collections.ArrayList abnames)
    {
        // Adds the six effect names as they are, in a fixed order.
        abnames.Add(buffIdleSkillName);
        abnames.Add(buffInvalidSkillName);
        abnames.Add(buffBreakSkillName);
        abnames.Add(buffDamageSkillName);
        abnames.Add(buffAttackSkillName);
        abnames.Add(ofudaRestoreSkillName);
    }


    /// <summary>
    /// 無効
    /// </summary>
    public void OnDisable()
    {
        // Destroys the ofuda objects only; the buff stacks are untouched, so the next Update
        // recreates objects for them.
        removeAllOfudaObject();
    }


    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="bc">バトルコントローラ２</param>
    public void Update(NorvaLixController2 bc)
    {
        // Runs every frame, so the visible objects follow stack changes made by AddOfuda,
        // RemoveOfuda or any other code that changes the Onmyouji buff.
        adjustOfudaObjectCount(bc);
    }

    /// <summary>
    /// 後更新
    /// </summary>
    /// <param name="bc">バトルコントローラ２</param>
    public void LateUpdate(NorvaLixController2 bc)
    {
        // おふだ回転--------------------------------------------
        if (ofudaCenterTransform)
        {
            // 回転用Transform
            float rotTime = Time.deltaTime;
            // During this hit stop the spin uses zero time, which freezes the ring while it still
            // follows the owner.
            if (bc.mySkillManager.IsHomuraHitStop())
            {
                rotTime = 0.0f;
            }
            // The centre keeps a fixed world rotation and follows the owner; X is set to
            // ofudaXOffset rather than offset from the owner, and Y is raised by ofudaYOffset.
            ofudaCenterTransform.rotation = Quaternion.identity;
            Vector3 pos = bc.myTransform.position;
            pos.x = ofudaXOffset;
            pos.y += ofudaYOffset;
            ofudaCenterTransform.position = pos;
            // Spins about local X by speed times frame time in degrees; at the default 60 a full
            // turn takes six seconds.
            ofudaRotationTransform.Rotate(ofudaRotationSpeed * rotTime, 0f, 0f);
            ofudaRotationTransform.localScale = Vector3.one * ofudaScale;

            // おふだ個別
            if (ofudaBillboard)
            {
                for (int i = 0; i < ofudaTransforms.Count; i++)
                {
                    Transform ofudaTransform = ofudaTransforms[i];
                    // Cancels the ring's spin on each ofuda so it keeps a fixed world orientation,
                    // overriding the random angle given in addOfudaObject.
                    ofudaTransform.rotation = Quaternion.identity;
                }
            }
        }
    }

    public void SetNowMode(BriterenPlayerBattleController2 pbc)
    {
        // Only the Win mode has an effect here.
        NorvaLix.CharaMode nowMode = pbc.GetNowMode();
        switch (nowMode)
        {
            case NorvaLix.CharaMode.Win:
                pbc.ResetAllSkillBuff(false);
                break;
        }
    }

    public void battleChangeMode(NorvaLixController2 bc, int skilllv)
    {
        // Entering Set or RouletteWait refills the stacks to the level's maximum; other modes
        // leave them as they are.
        switch (bc.GetNowMode())
        {
            case NorvaLix.CharaMode.Set:
            case NorvaLix.CharaMode.RouletteWait:
                RestoreOfuda(bc, skilllv);
                break;
        }
    }

    public void RestartSkillPreView(BriterenPlayerBattleController2 pbc, int skilllv)
    {
        RestoreOfuda(pbc, skilllv);
    }

    /// <summary>
    /// おふだ再設置
    /// </summary>
    public void RestoreOfuda(NorvaLixController2 bc, int skilllv)
    {
        // skilllv is 1-based; a level outside ofudaCounts leaves the maximum at 0, so every stack
        // is removed. E.g. ofudaCounts {2,3,5} with skilllv 2 gives a maximum of 3.
        maxOfudaCount = 0;
        int skillIndex = skilllv - 1;
        if (skillIndex >= 0 && skillIndex < ofudaCounts.Length)
        {
            maxOfudaCount = ofudaCounts[skillIndex];
        }

        int nowOfudaCount = 0;
        GoeBuff2 buff = bc.GetBuff(NorvaLix.BuffType.Onmyouji);
        if (buff != null)
        {
            nowOfudaCount = buff.repeatCount;
        }

        // The count is tracked locally and not re-read from the buff, so each AddOfuda or
        // RemoveOfuda call counts as one stack; e.g. 1 stack with a maximum of 3 calls AddOfuda
        // twice.
        while (nowOfudaCount != maxOfudaCount)
        {
            if (nowOfudaCount < maxOfudaCount)
            {
                AddOfuda(bc);
                nowOfudaCount++;
            }
            else
            {
                RemoveOfuda(bc);
                nowOfudaCount--;
            }
        }
    }

    /// <summary>
    /// 表示のおふだオブジェクト数をバフの重ね数と同じにする
    /// </summary>
    private void adjustOfudaObjectCount(NorvaLixController2 bc)
    {
        int onmyoujiCount = 0;
        GoeBuff2 buff = bc.GetBuff(NorvaLix.BuffType.Onmyouji);
        if (buff != null)
        {
            onmyoujiCount = buff.repeatCount;
        }

        // Objects follow the stack count one at a time. The local counter moves even when
        // addOfudaObject cannot create anything, so the loop always ends and a later Update tries
        // again.
        int transformCount = ofudaTransforms.Count;
        while (transformCount != onmyoujiCount)
        {
            if (transformCount < onmyoujiCount)
            {
                addOfudaObject();
                transformCount++;
            }
            else
            {
                // removeOfudaObject takes the oldest object, at index 0.
                transformCount--;
                removeOfudaObject();
            }
        }
    }

    /// <summary>
    /// おふだ再設置数指定
    /// </summary>
    public void RestoreOfuda(NorvaLixController2 bc, int num, int skilllv)
    {
        maxOfudaCount = 0;
        int skillIndex = skilllv - 1;
        if (skillIndex >= 0 && skillIndex < ofudaCounts.Length)
        {
            maxOfudaCount = ofudaCounts[skillIndex];
        }

        int nowOfudaCount = 0;
        GoeBuff2 buff = bc.GetBuff(NorvaLix.BuffType.Onmyouji);
        if (buff != null)
        {
            nowOfudaCount = buff.repeatCount;
        }
        // Adds at most num stacks and never goes past the level maximum; if the stacks already
        // exceed the maximum, the target is the maximum and the extra stacks are removed. E.g. 1
        // stack, num 3 and a maximum of 3 give a target of 3 and two adds.
        int targetOfudaCount = Mathf.Min(nowOfudaCount + num, maxOfudaCount);
        bool add = false;

        while (nowOfudaCount != targetOfudaCount)
        {
            if (nowOfudaCount < targetOfudaCount)
            {
                AddOfuda(bc);
                nowOfudaCount++;
                add = true;
            }
            else
            {
                RemoveOfuda(bc);
                nowOfudaCount--;
            }
        }
        // The restore effect plays only when at least one stack was added.
        if (add && !string.IsNullOrEmpty(ofudaRestoreSkillName))
        {
            bc.GoDirectSkill(ofudaRestoreSkillName, false, false);
        }
    }

    /// <summary>
    /// おふだ追加
    /// </summary>
    public void AddOfuda(NorvaLixController2 bc)
    {
        // Each call asks for one stack of the Onmyouji buff, carrying the idle, invalid, break,
        // damage and attack effect names.
        bc.SetSkillBuff(NorvaLix.BuffType.Onmyouji, 1, 0f, 1, buffIdleSkillName, buffInvalidSkillName, buffBreakSkillName, buffDamageSkillName, buffAttackSkillName, string.Empty, 0);
    }

    /// <summary>
    /// おふだ破棄
    /// </summary>
    public void RemoveOfuda(NorvaLixController2 bc)
    {
        bc.DamageSkillBuff(NorvaLix.BuffType.Onmyouji);
    }

    /// <summary>
    /// おふだオブジェクト追加
    /// </summary>
    private void addOfudaObject()
    {
        // Nothing is created unless both the ring transform and the prefab are set.
        if (ofudaRotationTransform && ofudaPrefab)
        {
            GameObject ofudaObj = GameObject.Instantiate(ofudaPrefab);
            if (ofudaObj)
            {
                Transform tf = ofudaObj.transform;
                // Parented to the spinning transform so it orbits with the ring; each ofuda gets
                // its own random X angle.
                tf.parent = ofudaRotationTransform;
                tf.localScale = Vector3.one;
                tf.localEulerAngles = new Vector3(UnityEngine.Random.Range(0.0f, 360.0f), 0.0f, 0.0f);
                ofudaTransforms.Add(tf);
                // Re-spacing after each add keeps the ring evenly spread.
                sortOfuda();
            }
        }
    }

    /// <summary>
    /// おふだオブジェクト破棄
    /// </summary>
    private void removeOfudaObject()
    {
        if (ofudaTransforms.Count > 0)
        {
            // Oldest first: the object created earliest is destroyed.
            Transform tf = ofudaTransforms[0];
            ofudaTransforms.RemoveAt(0);
            GameObject.Destroy(tf.gameObject);
            sortOfuda();
        }
    }

    /// <summary>
    /// おふだ全部削除
    /// </summary>
    private void removeAllOfudaObject()
    {
        // The list is emptied only while ofudaRotationTransform exists; entries that are already
        // null are skipped.
        if (ofudaRotationTransform)
        {
            for (int i = 0; i < ofudaTransforms.Count; i++)
            {
                if (ofudaTransforms[i] != null)
                {
                    GameObject obj = ofudaTransforms[i].gameObject;
                    ofudaTransforms[i] = null;
                    GameObject.Destroy(obj);
                }
            }
            ofudaTransforms.Clear();
        }
    }

    /// <summary>
    /// おふだのソート
    /// </summary>
    private void sortOfuda()
    {
        int max = ofudaTransforms.Count;
        if (max > 0)
        {
            // Spreads the objects evenly on a circle of radius ofudaLength in the ring's local YZ
            // plane; e.g. three ofuda sit at 0°, 120° and 240°, that is at (0, L, 0), (0, -0.5L,
            // 0.87L) and (0, -0.5L, -0.87L).
            float add = (360.0f / max) * Mathf.Deg2Rad;
            float ang = 0;
            for (int i = 0; i < max; i++)
            {
                Vector3 pos = new Vector3(0.0f, Mathf.Cos(ang), Mathf.Sin(ang)) * ofudaLength;
                ofudaTransforms[i].localPosition = pos;

                ang += add;
            }
        }
    }

    /// <summary>
    /// おふだ表示ON/OFF
    /// </summary>
    public void DispOfuda(bool sw)
    {
        if (ofudaCenterTransform)
        {
            // Hides or shows the whole ring; the buff stacks and objects are kept.
            ofudaCenterTransform.gameObject.SetActive(sw);
        }
    }
}// GoeOnmyoujiSystem
