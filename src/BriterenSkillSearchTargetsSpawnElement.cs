/*
 * Searches an area around the owning battle controller for targets, then fires configured parallel
 * skills at them in up to three groups. RunElement calls Initialize, which copies the search
 * centre, skill scale and hit layer mask from the parent and configures the shared target
 * selector. CreateSpawnDatas then picks distinct target ids and builds a first wave, an optional
 * second wave with one entry per target, and an optional top wave. Each SpawnData is handed to the
 * DelaySpawn coroutine, which waits out its delay and calls Spawn, and Spawn routes ParallelSkill
 * entries to UseParallelSkill. When the first wave is empty, the no-target skill is run directly
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/" + "BriterenSkillSearchTargetsSpawnElement")]
public class BriterenSkillSearchTargetsSpawnElement : BriterenSkillBaseElement2
{
    /// <summary>
    /// m_MaxTargetCount caps how many distinct target ids are kept from the search, and
    /// m_MaxSpawnCount caps first-wave entries. If either is 0 or less, no first wave is built and
    /// the no-target skill runs.
    /// </summary>
    [Header("BriterenSkillSearchTargetsSpawnElement")]
    // マッチ上限数
    [SerializeField]
    private int m_MaxTargetCount = 0;

    // 生成上限数
    [SerializeField]
    private int m_MaxSpawnCount = 0;

    /// <summary>
    /// These three flags, with a fixed true fourth argument, are passed to GetHitLayerMask to build
    /// the mask used by the target search.
    /// </summary>
    [SerializeField]
    private bool hitFriend = false;
    [SerializeField]
    private bool hitEnemy = true;
    [SerializeField]
    private bool hitGimmick = false;

    /// <summary>
    /// When set, UseParallelSkill runs each spawned skill through the target's own skill manager
    /// from GoeSkillPoolManager and drops it if that manager is missing. Otherwise the parent skill
    /// manager runs it.
    /// </summary>
    [SerializeField]
    private bool spawnAsTargetSkill = false;

    // ウィークポイント対象
    [SerializeField]
    private bool m_IsWeakPoint = false;

    /// <summary>
    /// Only ParallelSkill produces anything in Spawn, so None leaves every first-wave entry inert.
    /// </summary>
    [SerializeField]
    private SpawnTypes m_SpawnType = SpawnTypes.None;

    /// <summary>
    /// Per-pass stagger for the first wave: loop pass n waits n times this value. At 0 or less, all
    /// first-wave entries are immediate.
    /// </summary>
    [SerializeField]
    private float m_SpawnDelayTime = 0f;

    /// <summary>
    /// An enemy whose popEnemyID is listed gets a single entry at its main target point instead of
    /// one per weak damage point, though the entry is still flagged as a weak point.
    /// </summary>
    [SerializeField]
    private List<int> m_IgnoreWeakPointPopEnemyIds = new List<int>();

    [SerializeField]
    private string m_SpawnSkillName = string.Empty;

    [SerializeField]
    private BriterenSkillTargetSelector.AreaMode m_SearchAreaMode;

    /// <summary>
    /// Width and Height are copied into the selector on every run.
    /// </summary>
    [SerializeField]
    private AreaSize m_SearchAreaSize = new AreaSize();

    [SerializeField]
    private BriterenSkillTargetSelector.TargetSelectMode m_SearchTargetSelectMode;

    [SerializeField]
    private SpawnTypes m_2ndSpawnType = SpawnTypes.None;

    [SerializeField]
    private float m_2ndSpawnDelayTime = 0f;


    /// <summary>
    /// The second wave is built only when this name is non-empty; m_2ndSpawnType and
    /// m_2ndSpawnDelayTime apply to all of its entries.
    /// </summary>
    [SerializeField]
    private string m_2ndSpawnSkillName = string.Empty;

    // 抽選特殊スキル
    [SerializeField]
    private int m_2ndSpawnSpecialSkillRate = 0;

    /// <summary>
    /// m_2ndSpawnSpecialSkillRate is the percent chance that a second-wave entry uses this name
    /// instead of m_2ndSpawnSkillName. The roll is made only when this name is non-empty.
    /// </summary>
    [SerializeField]
    private string m_2ndSpawnSpecialSkillName = string.Empty;

    /// <summary>
    /// Run through GoDirectSkill on the parent when the first wave ends up empty.
    /// </summary>
    [SerializeField]
    private string m_NoTargetSkillName = string.Empty;

    /// <summary>
    /// The top wave is built only when the type is not None and m_TopSpawnSkillName is non-empty,
    /// and its entries never wait.
    /// </summary>
    [SerializeField]
    private SpawnTypes m_TopSpawnType = SpawnTypes.None;

    [SerializeField]
    private string m_TopSpawnSkillName = string.Empty;

    /// <summary>
    /// All three lists are rebuilt on every run. Started coroutines hold their own SpawnData
    /// references, so clearing a list does not cancel pending spawns.
    /// </summary>
    private List<SpawnData> m_TopSpawnDatas = new List<SpawnData>();
    private List<SpawnData> m_SpawnDatas = new List<SpawnData>();
    private List<SpawnData> m_2ndSpawnDatas = new List<SpawnData>();
    private BriterenSkillTargetSelector m_SkillTargetSelector = new BriterenSkillTargetSelector();
    private Vector3 m_SearchCenterPosition = Vector3.zero;
    private float m_PowerUpScale = 1f;
    /// <summary>
    /// Distinct targets chosen by the search, in choice order. The first wave cycles through them
    /// and the top wave uses each once.
    /// </summary>
    private List<int> m_1stSpawnTargetIds = new List<int>();
    /// <summary>
    /// Ids that already have a second-wave entry, so each target gets at most one.
    /// </summary>
    private List<int> m_2ndSpawnTargetIds = new List<int>();

    [Serializable]
    private class AreaSize
    {
        [SerializeField]
        private float m_Width = 1f;

        [SerializeField]
        private float m_Height = 1f;

        public float Width
        {
            get { return m_Width; }
        }


        public float Height
        {
            get { return m_Height; }
        }
    }

    /// <summary>
    /// One pending spawn: the target id, the node to track, where to spawn, whether a weak point
    /// was hit, the spawn type, the delay and the skill name.
    /// </summary>
    private class SpawnData
    {
        // 攻撃対象
        private int m_TargetId = 0;

        // 攻撃対象の場所
        private Transform m_TargetNode = null;

        // スキル発動場所
        private Vector3 m_SkillPosition = Vector3.zero;

        // ウィークポイント対象かどうか
        private bool m_IsWeakPoint = false;

        // 生成方法
        private SpawnTypes m_SpawnType = SpawnTypes.None;

        private float m_SpawnDelayTime = 0f;

        private string m_SpawnSkillName = string.Empty;


        public SpawnData(int targetId, Transform targetNode, Vector3 skillPosition, bool isWeakPoint, SpawnTypes spawnType, float spawnDelayTime, string spawnSkillName)
        {
            m_TargetId = targetId;
            m_TargetNode = targetNode;
            m_SkillPosition = skillPosition;
            m_IsWeakPoint = isWeakPoint;
            m_SpawnType = spawnType;
            m_SpawnDelayTime = spawnDelayTime;
            m_SpawnSkillName = spawnSkillName;
        }


        public int TargetId
        {
            get { return m_TargetId; }
        }


        public Transform TargetNode
        {
            get { return m_TargetNode; }
        }


        public Vector3 SkillPosition
        {
            get { return m_SkillPosition; }
        }


        public bool IsWeakPoint
        {
            get { return m_IsWeakPoint; }
        }


        public SpawnTypes SpawnType
        {
            get { return m_SpawnType; }
        }


        public float SpawnDelayTime
        {
            get { return m_SpawnDelayTime; }
        }


        public string SpawnSkillName
        {
            get { return m_SpawnSkillName; }
        }
    }

    /// <summary>
    /// Set in Initialize only when a parent battle controller exists; otherwise the previous value,
    /// initially 0, is used for the search.
    /// </summary>
    private int m_HitLayerMask = 0;
    /// <summary>
    /// Reused buffer returned by GetWeakDamagePoints. Each call clears it, so a caller must finish
    /// with the list before calling again.
    /// </summary>
    private List<BriterenAvatarWeakPoint> m_AvatarWeakDamagePoints = new List<BriterenAvatarWeakPoint>();

    /// <summary>
    /// Adds every non-empty skill name this element can spawn, so all of them are listed whichever
    /// branch later runs.
    /// </summary>
    public override void GetAssetBundles(ArrayList abnames)
    {
        base.GetAssetBundles(abnames);

        if (!string.IsNullOrEmpty(m_SpawnSkillName))
        {
            abnames.Add(m_SpawnSkillName);
        }

        if (!string.IsNullOrEmpty(m_2ndSpawnSkillName))
        {
            abnames.Add(m_2ndSpawnSkillName);
        }

        if (!string.IsNullOrEmpty(m_2ndSpawnSpecialSkillName))
        {
            abnames.Add(m_2ndSpawnSpecialSkillName);
        }

        if (!string.IsNullOrEmpty(m_TopSpawnSkillName))
        {
            abnames.Add(m_TopSpawnSkillName);
        }

        if (!string.IsNullOrEmpty(m_NoTargetSkillName))
        {
            abnames.Add(m_NoTargetSkillName);
        }
    }

    public override void RunElement()
    {
        if (recoveryFlag) return;
        if (onceFlag) return;

        Initialize();

        // The top wave is launched only when the first wave is non-empty, even though
        // CreateSpawnDatas builds it separately.
        if (CreateSpawnDatas())
        {
        	for (int ii=0; ii<m_TopSpawnDatas.Count; ii++) {
            	// The coroutine is started by its method name as a string, so renaming DelaySpawn
            	// would break these calls.
            	StartCoroutine("DelaySpawn", m_TopSpawnDatas[ii]);
            }
            for (int ii = 0; ii < m_SpawnDatas.Count; ii++)
            {
                StartCoroutine("DelaySpawn", m_SpawnDatas[ii]);
            }

            for (int ii = 0; ii < m_2ndSpawnDatas.Count; ii++)
            {
                StartCoroutine("DelaySpawn", m_2ndSpawnDatas[ii]);
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(m_NoTargetSkillName) && parentBattleController != null)
            {
                parentBattleController.GoDirectSkill(m_NoTargetSkillName);
            }
        }
    }

    /// <summary>
    /// Values are taken from the parent on every run, so the search follows the owner's current
    /// position and skill scale.
    /// </summary>
    private void Initialize()
    {
        if (parentBattleController != null)
        {
            m_SearchCenterPosition = parentBattleController.myTransform.position;
            m_PowerUpScale = parentBattleController.mySkillManager.GetSkillScale();
            this.m_HitLayerMask = parentBattleController.GetHitLayerMask(this.hitFriend, this.hitEnemy, this.hitGimmick, true);
        }

        InitializeSkillTargetSelector();
    }


    private void InitializeSkillTargetSelector()
    {
        m_SkillTargetSelector.areaMode = m_SearchAreaMode;
        m_SkillTargetSelector.targetSelectMode = m_SearchTargetSelectMode;
        m_SkillTargetSelector.areaWidth = m_SearchAreaSize.Width;
        m_SkillTargetSelector.areaHeight = m_SearchAreaSize.Height;
    }


    private bool CreateSpawnDatas()
    {
        m_SkillTargetSelector.SearchTarget(m_SearchCenterPosition, m_HitLayerMask, m_PowerUpScale, true);
        int targetCount = m_SkillTargetSelector.GetTargetCount();

        m_1stSpawnTargetIds.Clear();
        if (targetCount > 0 && m_MaxTargetCount > 0)
        {
            // ChoiceTarget is called at most targetCount times and repeats are skipped, so fewer
            // distinct ids than targetCount can result. The loop also stops as soon as
            // m_MaxTargetCount ids are held.
            for (int ii = 0; ii < targetCount; ii++)
            {
                int targetId = m_SkillTargetSelector.ChoiceTarget();
                if (m_1stSpawnTargetIds.Contains(targetId))
                {
                    continue;
                }

                m_1stSpawnTargetIds.Add(targetId);

                if (m_1stSpawnTargetIds.Count >= m_MaxTargetCount)
                {
                    break;
                }
            }
        }

        float spawnDelayTime = 0f;
        m_SpawnDatas.Clear();
        if (m_1stSpawnTargetIds.Count > 0 && m_MaxSpawnCount > 0)
        {
            int spawnCount = 0;
            int targetIndex = 0;
            int dataCount = 0;
            // Cycles over the chosen targets until m_MaxSpawnCount is reached. Example with
            // targets A and B, cap 5, stagger 0.2 and no weak points: A at 0, B at 0.2, A at 0.4,
            // B at 0.6, A at 0.8. A target without a battle controller still uses up one count but
            // adds nothing, so the wave can hold fewer entries than the cap.
            while (spawnCount < m_MaxSpawnCount)
            {
                if (m_SpawnDelayTime > 0f)
                {
                    spawnDelayTime = m_SpawnDelayTime * dataCount;
                }

                int targetId = m_1stSpawnTargetIds[targetIndex];
                NorvaLixController2 targetBattleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
                if (targetBattleController != null)
                {
                    // In weak-point mode, an avatar with weak damage points gets one entry per
                    // point, all sharing the current delay. A target with no avatar or no such
                    // points falls back to a single entry at its target point, flagged false.
                    if (m_IsWeakPoint)
                    {
                        BriterenAvatar avatar = targetBattleController.GetAvatar();
                        if (avatar == null)
                        {
                            m_SpawnDatas.Add(new SpawnData(targetId, targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), false, m_SpawnType, spawnDelayTime, m_SpawnSkillName));
                            spawnCount += 1;
                        }
                        else
                        {
                            List<BriterenAvatarWeakPoint> weakDamagePoints = GetWeakDamagePoints(avatar);
                            if (weakDamagePoints != null && weakDamagePoints.Count > 0)
                            {
                                if (IsIgnoreWeakPointEnemy(targetBattleController))
                                {
                                    m_SpawnDatas.Add(new SpawnData(targetId, targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), true, m_SpawnType, spawnDelayTime, m_SpawnSkillName));
                                    spawnCount += 1;
                                }
                                else
                                {
                                    // Both counters advance per entry, so with 3 weak points and 2
                                    // slots left only 2 entries are made, and the while loop then
                                    // ends.
                                    for (int spawnIndex = 0; spawnIndex < weakDamagePoints.Count && spawnCount < m_MaxSpawnCount; spawnCount++, spawnIndex++)
                                    {
                                        m_SpawnDatas.Add(new SpawnData(targetId, weakDamagePoints[spawnIndex].GetTransform(), weakDamagePoints[spawnIndex].GetPosition(), true, m_SpawnType, spawnDelayTime, m_SpawnSkillName));
                                    }
                                }
                            }
                            else
                            {
                                m_SpawnDatas.Add(new SpawnData(targetId, targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), false, m_SpawnType, spawnDelayTime, m_SpawnSkillName));
                                spawnCount += 1;
                            }
                        }
                    }
                    else
                    {
                        m_SpawnDatas.Add(new SpawnData(targetId, targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), false, m_SpawnType, spawnDelayTime, m_SpawnSkillName));
                        spawnCount += 1;
                    }
                }
                else
                {
                    spawnCount += 1;
                }

                targetIndex += 1;
                if (targetIndex >= m_1stSpawnTargetIds.Count)
                {
                    targetIndex = 0;
                }

                // dataCount counts loop passes, not entries, so a pass that adds several
                // weak-point entries raises the next delay by only one step.
                dataCount++;
            }
        }

        m_2ndSpawnTargetIds.Clear();
        m_2ndSpawnDatas.Clear();
        // The second wave has one entry per distinct first-wave target. In weak-point mode, only
        // targets whose entries are flagged as weak points qualify.
        if (m_SpawnDatas.Count > 0 && !string.IsNullOrEmpty(m_2ndSpawnSkillName))
        {
            for (int ii = 0; ii < m_SpawnDatas.Count; ii++)
            {
                if (m_IsWeakPoint && !m_SpawnDatas[ii].IsWeakPoint)
                {
                    continue;
                }

                if (!m_2ndSpawnTargetIds.Contains(m_SpawnDatas[ii].TargetId))
                {
                    // The id is recorded before the controller check, so a target whose controller
                    // is missing is not tried again on its later entries.
                    m_2ndSpawnTargetIds.Add(m_SpawnDatas[ii].TargetId);

                    NorvaLixController2 targetBattleController = GoeSkillPoolManager.Instance.GetBattleController(m_SpawnDatas[ii].TargetId);
                    if (targetBattleController == null)
                    {
                        continue;
                    }

                    string spawnSkillName = m_2ndSpawnSkillName;
                    if (!string.IsNullOrEmpty(m_2ndSpawnSpecialSkillName))
                    {
                        // Int Random.Range returns 0 to 99. A rate of 30 gives a 30 percent
                        // chance, 100 or more always picks the special skill, and 0 or less never
                        // does.
                        if (UnityEngine.Random.Range(0, 100) < m_2ndSpawnSpecialSkillRate)
                        {
                            spawnSkillName = m_2ndSpawnSpecialSkillName;
                        }
                    }

                    // The delay adds m_2ndSpawnDelayTime to spawnDelayTime as last set by the
                    // first-wave loop. Example: cap 5, stagger 0.2 and second delay 1 give 0.8 + 1
                    // = 1.8 for every second-wave entry.
                    m_2ndSpawnDatas.Add(new SpawnData(m_SpawnDatas[ii].TargetId, targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), false, m_2ndSpawnType, m_2ndSpawnDelayTime+spawnDelayTime, spawnSkillName));
                }
            }
        }

        // top
        m_TopSpawnDatas.Clear();
        // The top wave follows the first-wave weak-point rules but ignores m_MaxSpawnCount. Every
        // weak damage point of every chosen target gets an entry, all with delay 0.
        if (!string.IsNullOrEmpty(m_TopSpawnSkillName) && m_TopSpawnType != SpawnTypes.None) {
            for (int ii=0; ii<m_1stSpawnTargetIds.Count; ii++) {
                NorvaLixController2 targetBattleController = GoeSkillPoolManager.Instance.GetBattleController(m_1stSpawnTargetIds[ii]);
                if (targetBattleController!=null) {
                    if (m_IsWeakPoint) {
                        BriterenAvatar avatar = targetBattleController.GetAvatar();
                        if (avatar == null)
                        {
                            m_TopSpawnDatas.Add(new SpawnData(m_1stSpawnTargetIds[ii], targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), false, m_TopSpawnType, 0, m_TopSpawnSkillName));
                        }
                        else
                        {
                            List<BriterenAvatarWeakPoint> weakDamagePoints = GetWeakDamagePoints(avatar);
                            if (weakDamagePoints != null && weakDamagePoints.Count > 0)
                            {
                                if (IsIgnoreWeakPointEnemy(targetBattleController))
                                {
                                    m_TopSpawnDatas.Add(new SpawnData(m_1stSpawnTargetIds[ii], targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), true, m_TopSpawnType, 0, m_TopSpawnSkillName));
                                }
                                else
                                {
                                    for (int jj=0; jj<weakDamagePoints.Count; jj++) {
                                        m_TopSpawnDatas.Add(new SpawnData(m_1stSpawnTargetIds[ii], weakDamagePoints[jj].GetTransform(), weakDamagePoints[jj].GetPosition(), true, m_TopSpawnType, 0, m_TopSpawnSkillName));
                                    }
                                }
                            }
                            else
                            {
                                m_TopSpawnDatas.Add(new SpawnData(m_1stSpawnTargetIds[ii], targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), false, m_TopSpawnType, 0, m_TopSpawnSkillName));
                            }
                        }
                    }
                    else
                    {
                        m_TopSpawnDatas.Add(new SpawnData(m_1stSpawnTargetIds[ii], targetBattleController.GetTargetTransform(), targetBattleController.GetTargetPoint(), false, m_TopSpawnType, 0, m_TopSpawnSkillName));
                    }
                }
            }
        }

        // Only the first wave decides the result; second-wave or top-wave entries alone do not
        // count.
        return m_SpawnDatas.Count > 0;
    }


	/// <summary>
	/// Dispatches on the entry's own spawn type. Any type other than ParallelSkill, including None,
	/// does nothing.
	/// </summary>
	private void Spawn(SpawnData spawnData) {
        if (spawnData!=null) {
            switch (spawnData.SpawnType)
            {
                case SpawnTypes.ParallelSkill:
                    UseParallelSkill(spawnData);
                    break;
            }
        }
	}
    
    /// <summary>
    /// Since StartCoroutine runs up to the first yield at once, an entry with a delay of 0 or less
    /// spawns in the same frame it is started.
    /// </summary>
    private IEnumerator DelaySpawn(SpawnData spawnData)
    {
        if (spawnData != null && spawnData.SpawnDelayTime > 0f)
        {
            yield return new WaitForSeconds(spawnData.SpawnDelayTime);
        }
        Spawn(spawnData);

        yield break;
    }


    /// <summary>
    /// Starts the named skill at the recorded skill position with identity rotation, passing the
    /// parent's attack power, attribute, critical power and hit rate. It then points the new skill
    /// at the target id and, while the node still exists, at the tracked node.
    /// </summary>
    private void UseParallelSkill(SpawnData spawnData)
    {
        if (parentSkillManagerScr == null || parentBattleController == null || spawnData == null)
        {
            return;
        }

        BriterenSkillManager2 skillManager = null;
        if (spawnAsTargetSkill)
        {
            skillManager = GoeSkillPoolManager.Instance.GetSkillManager(spawnData.TargetId);
            if (skillManager == null)
            {
                return;
            }
        }
        else
        {
            skillManager = parentSkillManagerScr;
        }

        GameObject obj = skillManager.ExecParallelAssetPoolSkill(spawnData.SkillPosition, Quaternion.identity, GetTopOwnerID(), parentSkillManagerScr.GetID(), spawnData.SpawnSkillName, this.parentBattleController.GetAtkPower(), this.parentBattleController.GetAtkAttribute(), this.parentBattleController.GetAtkCriticalPower(), this.parentBattleController.GetAtkHitRitu(), 0);
        if (obj == null)
        {
            return;
        }

        GoeSkill2 parallelSkill = obj.GetComponent<GoeSkill2>();
        if (parallelSkill)
        {
            parallelSkill.SetSkillTargetId(spawnData.TargetId);
            // If TargetNode was destroyed before a delayed spawn fires, the recorded skill
            // position is used as the target position instead.
            if (spawnData.TargetNode != null)
            {
                parallelSkill.SetSkillTargetPosition(spawnData.TargetNode.position);
                parallelSkill.SetSkillTargetNode(spawnData.TargetNode);
            }
            else
            {
                parallelSkill.SetSkillTargetPosition(spawnData.SkillPosition);
            }
        }
    }

    /// <summary>
    /// True only for enemy battle controllers whose popEnemyID is in m_IgnoreWeakPointPopEnemyIds;
    /// any other controller type returns false.
    /// </summary>
    private bool IsIgnoreWeakPointEnemy(NorvaLixController2 bc)
    {
        bool result = false;

        GoeEnemyBattleController2 enemyBc = bc as GoeEnemyBattleController2;
        if (enemyBc != null)
        {
            for (int ii = 0; ii < m_IgnoreWeakPointPopEnemyIds.Count; ii++)
            {
                if (m_IgnoreWeakPointPopEnemyIds[ii] == enemyBc.popEnemyID)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Filters the avatar's weak point list down to WeakDamagePoint entries, keeping their order. A
    /// null or empty list yields an empty result.
    /// </summary>
    private List<BriterenAvatarWeakPoint> GetWeakDamagePoints(BriterenAvatar avatar)
    {
        m_AvatarWeakDamagePoints.Clear();

        List<BriterenAvatarWeakPoint> weakPoints = avatar.GetWeakPointList();
        if (weakPoints != null && weakPoints.Count > 0)
        {
            for (int ii = 0; ii < weakPoints.Count; ii++)
            {
                if (weakPoints[ii].pointType == NorvaLix.PointType.WeakDamagePoint)
                {
                    m_AvatarWeakDamagePoints.Add(weakPoints[ii]);
                }
            }
        }

        return m_AvatarWeakDamagePoints;
    }

    private enum SpawnTypes
    {
        None,
        ParallelSkill,
    }
}
