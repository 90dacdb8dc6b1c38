/*
 * Runs a summon attack for a player character. A tap or normal skill request starts one coroutine
 * that picks a spirit, shows the matching key mesh, plays a start skill, spawns the spirit from
 * the object pool, waits while the spirit reports a skill interval, plays an end skill and returns
 * to State.None. While m_State is not None, IsSkillInterval reports true. The skill name lists are
 * indexed 0 for tap and 1 for normal requests, and the spirit asset list by StarSpiritIndex minus
 * one. The key renderers are taken from the equipment at battle start and stay hidden until a
 * spirit is chosen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeLucyHeartfiliaPlayerBattleController : BriterenFairyTailPlayerBattleController
{
    [Header("GoeLucyHeartfiliaPlayerBattleController")]
    [SerializeField] private int m_AquariusWeaponItemId;

    /// <summary>
    /// Entry 0 is used for tap attacks and entry 1 for normal skills; a missing entry gives an
    /// empty name.
    /// </summary>
    [SerializeField] private List<string> m_SummonStartSkillNames = new List<string>();
    /// <summary>
    /// Same indexing as the start list: 0 for tap, 1 for normal.
    /// </summary>
    [SerializeField] private List<string> m_SummonEndSkillNames = new List<string>();

    /// <summary>
    /// Indexed by StarSpiritIndex minus one: Aquarius 0, Sagittarius 1, Taurus 2.
    /// </summary>
    [SerializeField] private List<string> m_SummonStarSpiritAssetNames = new List<string>();
    /// <summary>
    /// Scaled by model scale and added to the caster position; its z is negated when the character
    /// does not face right.
    /// </summary>
    [SerializeField] private Vector3 m_SummonStarSpiritOffsetPosition = Vector3.zero;
    /// <summary>
    /// When true, the spawned spirit's transform gets the skill scale; otherwise it gets the model
    /// scale.
    /// </summary>
    [SerializeField] private bool m_UseSkillScaleStarSpiritModel = false;

    /// <summary>
    /// Taken from the equipment's skin renderer list in NotifyBattleInitialize; at most one is
    /// enabled at a time.
    /// </summary>
    private SkinnedMeshRenderer m_SkinnedMeshRendererKeyAquarius = null;
    private SkinnedMeshRenderer m_SkinnedMeshRendererKeySagittarius = null;
    private SkinnedMeshRenderer m_SkinnedMeshRendererKeyTaurus = null;

    /// <summary>
    /// Positions in equipSkinRenderers; Main is not read here.
    /// </summary>
    private enum SkinnedMeshRendererIndex
    {
        Main = 0,
        Aquarius,
        Sagittarius,
        Taurus,
    }

    /// <summary>
    /// Set by GoTapSkill or GoNormalSkill to pick entry 0 or 1 of the summon skill name lists.
    /// </summary>
    private bool m_IsTapAttack = false;

    private enum State
    {
        None = 0,
        Attack,
    }

    /// <summary>
    /// Attack while the attack coroutine runs, which makes IsSkillInterval return true.
    /// </summary>
    private State m_State = State.None;

    /// <summary>
    /// None is 0, so a value minus one gives the asset list index; GetStarSpiritIndex never returns
    /// None.
    /// </summary>
    private enum StarSpiritIndex
    {
        None = 0,
        Aquarius,
        Sagittarius,
        Taurus,
    }

    /// <summary>
    /// Adds each non-empty name from the three lists; a null or empty list adds nothing.
    /// </summary>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        if ((null != m_SummonStartSkillNames) && (0 < m_SummonStartSkillNames.Count))
        {
            for (int i = 0; i < m_SummonStartSkillNames.Count; ++i)
            {
                if (string.IsNullOrEmpty(m_SummonStartSkillNames[i]) == true)
                    continue;

                abnames.Add(m_SummonStartSkillNames[i]);
            }
        }

        if ((null != m_SummonEndSkillNames) && (0 < m_SummonEndSkillNames.Count))
        {
            for (int i = 0; i < m_SummonEndSkillNames.Count; ++i)
            {
                if (string.IsNullOrEmpty(m_SummonEndSkillNames[i]) == true)
                    continue;

                abnames.Add(m_SummonEndSkillNames[i]);
            }
        }

        if ((null != m_SummonStarSpiritAssetNames) && (0 < m_SummonStarSpiritAssetNames.Count))
        {
            for (int i = 0; i < m_SummonStarSpiritAssetNames.Count; ++i)
            {
                if (string.IsNullOrEmpty(m_SummonStarSpiritAssetNames[i]) == true)
                    continue;

                abnames.Add(m_SummonStarSpiritAssetNames[i]);
            }
        }
    }

    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        base.battleChangeMode(oldmode);

        // When the character is no longer running after a mode change, any attack in progress is
        // stopped.
        if (this.IsRunning() == false)
        {
            ChangeState(State.None);
        }
    }

    public override bool IsSkillInterval()
    {
        if (State.None != m_State)
            return true;

        return base.IsSkillInterval();
    }

    public override IEnumerator NotifyBattleInitialize()
    {
        if (null != myAvatar)
        {
            BriterenAvatarRequest avatarRequest = myAvatar.GetNowEquip();
            // Each key is read only when the list is long enough for its index; for example, a
            // list of 3 yields Aquarius and Sagittarius but no Taurus. All keys are then hidden.
            if ((null != avatarRequest) && (null != avatarRequest.equipSkinRenderers) && (0 < avatarRequest.equipSkinRenderers.Count))
            {
                if (1 < avatarRequest.equipSkinRenderers.Count)
                {
                    m_SkinnedMeshRendererKeyAquarius = avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.Aquarius];
                }

                if (2 < avatarRequest.equipSkinRenderers.Count)
                {
                    m_SkinnedMeshRendererKeySagittarius = avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.Sagittarius];
                }

                if (3 < avatarRequest.equipSkinRenderers.Count)
                {
                    m_SkinnedMeshRendererKeyTaurus = avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.Taurus];
                }
            }
        }

        InitializeSkinnedMeshRenderer();

        yield break;
    }

    public override void NotifyBattleRetry()
    {
        base.NotifyBattleRetry();
        ChangeState(State.None);
    }

    /// <summary>
    /// index is ignored; a new request stops any running attack and starts it over.
    /// </summary>
    public override void GoTapSkill(int index)
    {
        m_IsTapAttack = true;
        ChangeState(State.Attack);
    }

    public override void GoNormalSkill(int index, bool isMain)
    {
        m_IsTapAttack = false;
        ChangeState(State.Attack);
    }

    private void StopCoroutines()
    {
        // Stops by name, matching ChangeState, which starts the attack under the same name.
        StopCoroutine("AttackByLucyHeartfilia");
    }

    /// <summary>
    /// Always stops the running attack first; State.None leaves _state empty so nothing new starts,
    /// which is how attacks are cancelled.
    /// </summary>
    private void ChangeState(State state)
    {
        StopCoroutines();
        m_State = state;

        string _state = string.Empty;
        switch (state)
        {
            case State.Attack:
                {
                    _state = "AttackByLucyHeartfilia";
                }
                break;
        }

        if (string.IsNullOrEmpty(_state) == false)
        {
            StartCoroutine(_state);
        }
    }

    private IEnumerator AttackByLucyHeartfilia()
    {
        // Short initial wait that also pauses during hit stop.
        yield return StartCoroutine(WaitForSeconds(0.01f));

        StarSpiritIndex starSpiritIndex = GetStarSpiritIndex();
        if (0 != starSpiritIndex)
        {
            GoeSkill2 skill = ExecMainAssetPoolSkill(GetSummonStartSkillName());
            // A missing start skill skips its wait.
            if (null != skill)
            {
                yield return StartCoroutine(WaitForSeconds(skill.intervalTime));
            }

            // The spirit is spawned only while still in battle; the end skill plays either way.
            if (IsBattle() == true)
            {
                NorvaLixController2 starSpirit = SummonStarSpirit(starSpiritIndex, this.myTransform.position, m_SummonStarSpiritOffsetPosition, true);
                if (null != starSpirit)
                {
                    // Polls once per frame until the spirit no longer reports a skill interval.
                    do
                    {
                        yield return null;
                    }
                    while (starSpirit.IsSkillInterval());
                }
            }

            skill = ExecMainAssetPoolSkill(GetSummonEndSkillName());
            if (null != skill)
            {
                yield return StartCoroutine(WaitForSeconds(skill.intervalTime));
            }
        }

        // Returning to None ends the attack and clears the busy state that IsSkillInterval
        // reports.
        ChangeState(State.None);
    }

    /// <summary>
    /// Returns the spawned spirit's controller, or null when the game object, asset, pooled object
    /// or GoeExBulletBattleController component is missing.
    /// </summary>
    private NorvaLixController2 SummonStarSpirit(StarSpiritIndex starSpiritIndex, Vector3 position, Vector3 offsetPosition, bool enabledParentScale)
    {
        if (null != this.myGameObject)
        {
            GameObject gobj = BriterenPatchManager.Instance.GetAssetBundleObject(this.myGameObject, GetStarSpiritAssetName(starSpiritIndex)) as GameObject;
            if (null != gobj)
            {
                Quaternion rotation = Quaternion.identity;

                // Mirrors the spawn for a character that does not face right: offset z flips and
                // the spirit faces back.
                if (CheckRightDirection() == false)
                {
                    offsetPosition.z = -offsetPosition.z;
                    rotation = Quaternion.LookRotation(Vector3.back);
                }

                // Both scales stay 1 unless enabledParentScale is true and a skill manager exists.
                float skillScale = 1.0f;
                float modelScale = 1.0f;

                if ((enabledParentScale == true) && (null != mySkillManager))
                {
                    skillScale = mySkillManager.GetSkillScale();
                    modelScale = mySkillManager.GetModelScale();
                }

                // The spawn point is position plus offset times model scale; for example, offset
                // (0,0,2), model scale 1.5 and facing left give position + (0,0,-3).
                gobj = BriterenObjectPoolManager.Instance.CreatePooled(this.myGameObject, gobj, position + (offsetPosition * modelScale), rotation);
                if (null != gobj)
                {
                    GoeExBulletBattleController starBattleController = gobj.GetComponent<GoeExBulletBattleController>();
                    if (null != starBattleController)
                    {
                        BriterenSkillManager2 starSkillManager = starBattleController.GetSkillManager();
                        if (null != starSkillManager)
                        {
                            // The spirit's skills are credited to this character's ID.
                            starSkillManager.SetTopOwnerID(GetID());
                        }

                        if (null != starBattleController.myTransform)
                        {
                            if (m_UseSkillScaleStarSpiritModel == true)
                            {
                                starBattleController.myTransform.localScale = new Vector3(skillScale, skillScale, skillScale);
                            }
                            else
                            {
                                starBattleController.myTransform.localScale = new Vector3(modelScale, modelScale, modelScale);
                            }
                        }

                        if (null != starSkillManager)
                        {
                            starSkillManager.SetSkillScale(skillScale);
                        }

                        // Attack power, hit power, attribute and target are copied from this
                        // character, and this controller becomes the spirit's parent.
                        starBattleController.atkPower = GetAtkPower();
                        starBattleController.hitRituPower = GetAtkHitPower();
                        starBattleController.SetParentBattleController(this);

                        starBattleController.attributeType = GetAtkAttribute();
                        starBattleController.SetEnemyTargetData(GetEnemyTargetID());
                        starBattleController.myAvatar.AdjustEdgeSizeNow(true);

                        starBattleController.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

                        return starBattleController;
                    }
                }
            }
        }

        return null;
    }

    private string GetStarSpiritAssetName(StarSpiritIndex starSpiritIndex)
    {
        // Example: Taurus is 3, giving index 2; a list shorter than 3 gives an empty name.
        int index = (int)starSpiritIndex - 1;
        if ((null != m_SummonStarSpiritAssetNames) && (index < m_SummonStarSpiritAssetNames.Count))
        {
            return m_SummonStarSpiritAssetNames[index];
        }

        return string.Empty;
    }

    private string GetSummonStartSkillName()
    {
        if (null != m_SummonStartSkillNames)
        {
            // Tap requests read entry 0, normal skills entry 1.
            int index = (m_IsTapAttack == true) ? 0 : 1;
            if (index < m_SummonStartSkillNames.Count)
            {
                return m_SummonStartSkillNames[index];
            }
        }

        return string.Empty;
    }

    private string GetSummonEndSkillName()
    {
        if (null != m_SummonEndSkillNames)
        {
            int index = (m_IsTapAttack == true) ? 0 : 1;
            if (index < m_SummonEndSkillNames.Count)
            {
                return m_SummonEndSkillNames[index];
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Counts down only in frames without hit stop, so hit stop lengthens the wait: 0.5 s with 0.2
    /// s of hit stop takes about 0.7 s. Without a skill manager it ends at once.
    /// </summary>
    private IEnumerator WaitForSeconds(float seconds)
    {
        if (null != mySkillManager)
        {
            while (0.0f < seconds)
            {
                if (mySkillManager.IsHitStop() == false)
                    seconds -= Time.deltaTime;

                yield return null;
            }
        }
    }

    private GoeSkill2 ExecMainAssetPoolSkill(string skillName)
    {
        GoeSkill2 goeSkill = null;

        if (null != mySkillManager)
        {
            // Returns the GoeSkill2 on the spawned object, or null when there is no skill manager,
            // no object or no component.
            GameObject gobj = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillName,
                                                                    GetAtkPower(),
                                                                    GetAtkAttribute(),
                                                                    GetAtkCriticalPower(),
                                                                    GetAtkHitRitu(),
                                                                    0);
            if (null != gobj)
            {
                goeSkill = gobj.GetComponent<GoeSkill2>();
            }
        }

        return goeSkill;
    }

    /// <summary>
    /// Also shows the chosen spirit's key. Aquarius is chosen whenever its weapon matches;
    /// otherwise Random.Range(0, 100) gives 0 to 99, so Sagittarius and Taurus each get 50%.
    /// </summary>
    private StarSpiritIndex GetStarSpiritIndex()
    {
        if (CheckUseAquarius() == true)
        {
            SetSkinnedMeshRendererKey(SkinnedMeshRendererIndex.Aquarius);
            return StarSpiritIndex.Aquarius;
        }
        else if (Random.Range(0, 100) < 50)
        {
            SetSkinnedMeshRendererKey(SkinnedMeshRendererIndex.Sagittarius);
            return StarSpiritIndex.Sagittarius;
        }
        else
        {
            SetSkinnedMeshRendererKey(SkinnedMeshRendererIndex.Taurus);
            return StarSpiritIndex.Taurus;
        }
    }

    private bool CheckUseAquarius()
    {
        // Preview mode compares with the preview equip id, where 0 or less means none; otherwise
        // the equipped weapon id is used.
        if ((null != NorvaLixManager.Instance) &&
            (NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview))
        {
            if (NorvaLixManager.Instance.preViewEquipItemID <= 0)
                return false;

            return (m_AquariusWeaponItemId == NorvaLixManager.Instance.preViewEquipItemID);
        }

        if (m_AquariusWeaponItemId <= 0)
            return false;

        return (m_AquariusWeaponItemId == this.GetEquipWeaponItemId());
    }

    /// <summary>
    /// Hides all three keys; missing ones are skipped.
    /// </summary>
    private void InitializeSkinnedMeshRenderer()
    {
        if (null != m_SkinnedMeshRendererKeySagittarius)
        {
            m_SkinnedMeshRendererKeySagittarius.enabled = false;
        }

        if (null != m_SkinnedMeshRendererKeyTaurus)
        {
            m_SkinnedMeshRendererKeyTaurus.enabled = false;
        }

        if (null != m_SkinnedMeshRendererKeyAquarius)
        {
            m_SkinnedMeshRendererKeyAquarius.enabled = false;
        }
    }

    private void SetSkinnedMeshRendererKey(SkinnedMeshRendererIndex skinnedMeshRendererIndex)
    {
        // Hides all keys, then shows only the requested one; Main leaves all of them hidden.
        InitializeSkinnedMeshRenderer();

        if (skinnedMeshRendererIndex == SkinnedMeshRendererIndex.Sagittarius)
        {
            if (null != m_SkinnedMeshRendererKeySagittarius)
            {
                m_SkinnedMeshRendererKeySagittarius.enabled = true;
            }
        }
        else if (skinnedMeshRendererIndex == SkinnedMeshRendererIndex.Taurus)
        {
            if (null != m_SkinnedMeshRendererKeyTaurus)
            {
                m_SkinnedMeshRendererKeyTaurus.enabled = true;
            }
        }
        else if (skinnedMeshRendererIndex == SkinnedMeshRendererIndex.Aquarius)
        {
            if (null != m_SkinnedMeshRendererKeyAquarius)
            {
                m_SkinnedMeshRendererKeyAquarius.enabled = true;
            }
        }
    }
}
