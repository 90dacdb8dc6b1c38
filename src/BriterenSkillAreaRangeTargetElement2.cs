/*
 * Finds hit targets once per activation with a physics sphere around the element, then on each run
 * spawns a distance-banded skill on a fixed set of chosen targets. searchTarget overlaps colliders
 * on the parent skill's hit layer and hands them to BriterenSkillHitElement2.HitFind to fill
 * id2hit and id2weak. hit then turns each new id into one entry across seven parallel ArrayLists
 * that share an index. sortTargetList orders or shuffles those lists, and choiceTarget picks up to
 * HitEnemyNum indexes once. generateSkill maps each index's distance through the normal or
 * critical range table to an asset, which it spawns through the target's skill manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillAreaRangeTargetElement2")]
public class BriterenSkillAreaRangeTargetElement2 : BriterenSkillBaseElement2 {
    /// <summary>
    /// Search radius before scaling; searchTarget multiplies it by the skill scale only when
    /// powerUpScale is set.
    /// </summary>
    public float hitRadius = 3f;

    /// <summary>
    /// Decides both the order sortTargetList gives the target lists and how choiceTarget walks
    /// them.
    /// </summary>
    public BriterenSkillAreaRangeTargetElement2.TargetSelectMode targetSelectMode;

    /// <summary>
    /// When true, the skill scale widens the search sphere and stretches every range band in
    /// generateSkill; when false both use a factor of 1.
    /// </summary>
    public bool powerUpScale = true;

    /// <summary>
    /// When true, searchTarget caps the number of spawning runs at the number of targets it
    /// accepted.
    /// </summary>
    public bool limmitOfTargetHitCounts;

    public NorvaLix.LinkMode linkMode;

    public string linkNodeName;

    /// <summary>
    /// Number of target slots RunElement fills; slots beyond the number of found targets get index
    /// -1 and spawn nothing.
    /// </summary>
    public int HitEnemyNum = 1;
    private float atkPowerRate = 1f;
    /// <summary>
    /// Highest runningCount that may still spawn; -1, or 0 when nothing was found, means no cap
    /// because RunElement only checks positive values.
    /// </summary>
    private int spawnLimitCount = -1;

    /// <summary>
    /// Set after the first run picks its targets, so later runs reuse targetSelectIndexList instead
    /// of choosing again.
    /// </summary>
    private bool completeTargetChoice;

    private bool completeTargetSearch;

    /// <summary>
    /// Runs since the search, reset to 0 by searchTarget and compared against both runCount and
    /// spawnLimitCount.
    /// </summary>
    private int runningCount;

    /// <summary>
    /// Instance IDs of listed targets; this and the next six lists are parallel, entry i of each
    /// describing the same target, so every add or swap must touch all seven.
    /// </summary>
    private ArrayList targetList = new ArrayList();

    /// <summary>
    /// Distance from this element to each target point in the Y-Z plane, used for sorting and for
    /// the range-band lookup.
    /// </summary>
    private ArrayList targetDistList = new ArrayList();

    private ArrayList targetAtkList = new ArrayList();

    private ArrayList targetCriticalList = new ArrayList();

    /// <summary>
    /// Damage part of each target, stored as a boxed NorvaLix.PartsType and read back through an
    /// int cast.
    /// </summary>
    private ArrayList targetPartsTargetList = new ArrayList();

    /// <summary>
    /// True where the hit collider is a weak damage point; selects the critical range table in
    /// generateSkill.
    /// </summary>
    private ArrayList targetweakPointList = new ArrayList();

    private ArrayList targetPartsAtkList = new ArrayList();

    /// <summary>
    /// List indexes chosen by choiceTarget, one per HitEnemyNum slot, with -1 for slots that found
    /// no target.
    /// </summary>
    private ArrayList targetSelectIndexList = new ArrayList();

    /// <summary>
    /// Cursor for choiceTarget; searchTarget resets it to -1 so the first sequential pick is index
    /// 0.
    /// </summary>
    private int targetIndex;

    private int oldSelectId;

    private int skillIndex = -1;

    private int oldSelectSkillIndex = -1;

    [HideInInspector]
    public GoeObjectTracer2 myTracerScr;

    /// <summary>
    /// Range bands for ordinary hits, tried in array order; the first whose scaled range covers the
    /// target distance is used.
    /// </summary>
    public BriterenSkillAreaTargetRange[] generateNormalSkills;

    public BriterenSkillAreaTargetRange[] generateCriticalSkills;

    /// <summary>
    /// Chooses where the spawned skill appears: the target point of the hit controller or the
    /// target avatar's point.
    /// </summary>
    public NorvaLix.HitSkillPos hitSkillPosition;

    private float dist;

    private int targetId;

    private int[] workSkillIndexs;

    /// <summary>
    /// Hit results keyed by rigidbody instance ID, filled by BriterenSkillHitElement2.HitFind; only
    /// the keys are read here.
    /// </summary>
    private Dictionary<int, Vector4> id2hit = new Dictionary<int, Vector4>();

    private Dictionary<int, Collider> id2weak = new Dictionary<int, Collider>();

    /// <summary>
    /// Ids already handled this activation, including ones hit rejected, so they are not listed
    /// again.
    /// </summary>
    private Dictionary<int, bool> id2end = new Dictionary<int, bool>();

    /// <summary>
    /// Caches the tracer so SetupElement can attach it to the caster's avatar.
    /// </summary>
    protected override void editorSetup() {
        base.editorSetup();

        myTracerScr = GetComponent<GoeObjectTracer2>();
    }

    public override void GetAssetBundles(ArrayList abnames) {
        if (generateNormalSkills != null) {
            foreach (BriterenSkillAreaTargetRange range in generateNormalSkills) {
                abnames.Add(range.generateSkillAssetName);
            }
        }

        if (generateCriticalSkills != null) {
            foreach (BriterenSkillAreaTargetRange range2 in generateCriticalSkills) {
                abnames.Add(range2.generateSkillAssetName);
            }
        }
    }

    /// <summary>
    /// Clearing the three dictionaries lets ids handled in an earlier activation be found and
    /// listed again.
    /// </summary>
    public override void SetupElement() {
        id2hit.Clear();
        id2weak.Clear();
        id2end.Clear();

        if (myTracerScr && parentSkill && parentSkillManagerScr) {
            myTracerScr.SetTraceTarget(parentSkillManagerScr.GetAvatar(), myTransform, linkMode, linkNodeName, false, 0f, false);
        }
    }

    private void OnDrawGizmos() {
        // Blue while finished or idle, yellow while running; the sphere uses the skill scale
        // whenever a manager exists, regardless of powerUpScale.
        if (endFlag || !IsRunning()) {
            Gizmos.color = Color.blue;
        } else {
            Gizmos.color = Color.yellow;
        }

        float skillScale = 1f;
        if ((parentSkillManagerScr)) {
            skillScale = parentSkillManagerScr.GetSkillScale();
        }

        Gizmos.DrawWireSphere(transform.position, hitRadius * skillScale);
    }

    /// <summary>
    /// The runCount, recoveryFlag and onceFlag guards come before the search, so a blocked run
    /// never triggers it.
    /// </summary>
    public override void RunElement() {
        if (runningCount >= runCount)
            return;

        if (recoveryFlag) {
            return;
        }

        if (onceFlag) {
            return;
        }

        // searchTarget resets runningCount to 0, so the increment below makes the first run count
        // as 1.
        if (!completeTargetSearch) {
            searchTarget();
        }

        runningCount++;
        // Example: three accepted targets with limmitOfTargetHitCounts set give a limit of 3, so
        // runs 1 to 3 spawn and later runs return here.
        if (spawnLimitCount > 0 && runningCount > spawnLimitCount) {
            return;
        }

        if (targetList.Count == 0) {
            return;
        }

        // Targets are chosen once and every later run spawns on the same indexes. Example: 2
        // targets, HitEnemyNum 3, NearToFar gives [0, 1, -1], and generateSkill skips the -1 slot.
        if (!completeTargetChoice) {
            completeTargetChoice = true;
            for (int i = 0; i < HitEnemyNum; i++) {
                targetSelectIndexList.Add(choiceTarget(i));
            }
        }
        for (int i = 0; i < HitEnemyNum; i++) {
            generateSkill((int)targetSelectIndexList[i]);
        }

    }

    /// <summary>
    /// Reads the stored data for one list index, picks a range band, executes the asset through the
    /// target's own skill manager and reports the hit to the parent skill.
    /// </summary>
    private void generateSkill(int index) {
        if (index == -1)
            return;
        int targetId = (int)targetList[index];
        float dist = (float)targetDistList[index];
        float atkPower = (float)targetAtkList[index];
        NorvaLix.PartsType damagePartsTarget = (NorvaLix.PartsType)((int)targetPartsTargetList[index]);
        bool weakPointFlag = (bool)targetweakPointList[index];
        float partsAtkRate = (float)targetPartsAtkList[index];
        int crit = (int)targetCriticalList[index];

        if (targetId == 0) {
            return;
        }

        float skillScale = 1f;
        if (powerUpScale) {
            skillScale = parentSkillManagerScr.GetSkillScale();
        }

        string assetName = null;
        // Example: bands at 2 and 5 with skillScale 1.5 reach 3 and 7.5, so a target at dist 4
        // takes the second band and its atkPowerRate. Beyond every band assetName stays null and
        // nothing spawns.
        if (weakPointFlag) {
            if (generateCriticalSkills == null) {
                return;
            }
            foreach (BriterenSkillAreaTargetRange range in generateCriticalSkills) {
                if (dist <= range.range * skillScale) {
                    atkPower *= range.atkPowerRate;
                    assetName = range.generateSkillAssetName;
                    break;
                }
            }
        } else {
            if (generateNormalSkills == null) {
                return;
            }
            foreach (BriterenSkillAreaTargetRange range2 in generateNormalSkills) {
                if (dist <= range2.range * skillScale) {
                    atkPower *= range2.atkPowerRate;
                    assetName = range2.generateSkillAssetName;
                    break;
                }
            }
        }

        if (string.IsNullOrEmpty(assetName)) {
            return;
        }

        NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
        if (battleController == null) {
            return;
        }

        BriterenSkillManager2 skillManager = battleController.GetSkillManager();
        // A target that stopped running since the search is skipped without notifying the parent
        // skill.
        if (!battleController.IsRunning()) {
            return;
        }

        float scale = 1f;
        if (parentSkillManagerScr) {
            scale = parentSkillManagerScr.GetSkillScale();
        }

        Vector3 position = battleController.GetTargetPoint();
        Quaternion rotation = Quaternion.identity;
        BriterenSkillManager2 skman = parentSkillManagerScr;
        NorvaLixController2 parentbtcr = GetBattleController();
        if (skman) {
            switch (hitSkillPosition) {
                case NorvaLix.HitSkillPos.HitColliderOrigin:
                    break;
                case NorvaLix.HitSkillPos.HitCharacterCenter:
                    if (skillManager.myAvatar) {
                        position = skillManager.myAvatar.GetTargetPoint();
                    }
                    break;
            }

            // Executed on the target's skill manager, carrying this owner's ids, the stored
            // attack, part and weak-point data, and the parent controller's attribute and
            // GetAtkHitRitu value.
            GameObject generateSkillObject = skillManager.ExecParallelAssetPoolSkill(position, rotation, GetTopOwnerID(), skman.GetID(), assetName, atkPower, parentbtcr.GetAtkAttribute(), damagePartsTarget, weakPointFlag, partsAtkRate, crit, parentbtcr.GetAtkHitRitu(), targetId, recoveryFlag);

            // NotifyHit runs whether or not a skill object came back.
            parentSkill.NotifyHit(targetId);

            if (generateSkillObject) {
                Transform transform = generateSkillObject.transform;

                GoeObjectTracer2 btracer = generateSkillObject.GetComponent<GoeObjectTracer2>();
                if (btracer) {
                    Transform target = battleController.GetTargetTransform();
                    btracer.SetTraceTarget(target, null, NorvaLix.LinkMode.CenterTrace, null, false, 0f, true);
                }
            }
        }
    }

    /// <summary>
    /// Returns a list index for slot cnt, or -1 when there are no more targets than cnt.
    /// </summary>
    private int choiceTarget(int cnt) {
        if (targetList.Count == 0) {
            return -1;
        }

        if (targetList.Count <= cnt) {
            return -1;
        }

        switch (targetSelectMode) {
            // Sequential modes rely on sortTargetList having ordered the lists; since cnt stays
            // below the count the cursor steps 0, 1, 2.
            case BriterenSkillAreaRangeTargetElement2.TargetSelectMode.NearToFar:
            case BriterenSkillAreaRangeTargetElement2.TargetSelectMode.FarToNear:
                targetIndex++;
                if (targetIndex >= targetList.Count) {
                    targetIndex = -1;
                }
                break;
            case BriterenSkillAreaRangeTargetElement2.TargetSelectMode.Random1:
                // Draws until it finds an index not chosen for an earlier slot; cnt being below
                // the count leaves at least one free index, so the loop ends.
                while (true) {
                    targetIndex = UnityEngine.Random.Range(0, targetList.Count);
                    if (targetSelectIndexList.IndexOf(targetIndex) == -1)
                        break;
                }
                break;
            case BriterenSkillAreaRangeTargetElement2.TargetSelectMode.Random2:
                targetIndex++;
                if (targetIndex >= targetList.Count) {
                    targetIndex = 0;
                    sortTargetList();
                }
                break;
        }
        int result = targetIndex;

        return result;
    }

    /// <summary>
    /// Rebuilds every target list from one physics overlap, run once per activation from
    /// RunElement.
    /// </summary>
    private void searchTarget() {
        runningCount = 0;
        completeTargetSearch = true;

        targetList.Clear();
        targetDistList.Clear();
        targetAtkList.Clear();
        targetCriticalList.Clear();
        targetPartsTargetList.Clear();
        targetweakPointList.Clear();
        targetPartsAtkList.Clear();
        targetSelectIndexList.Clear();

        targetIndex = -1;

        if (parentSkillManagerScr == null) {
            return;
        }

        Vector3 position = myTransform.position;

        float skillScale = 1f;
        if (powerUpScale) {
            skillScale = parentSkillManagerScr.GetSkillScale();
        }

        int hitLayer = parentSkill.GetHitLayer();
        Collider[] cols = Physics.OverlapSphere(position, hitRadius * skillScale, hitLayer);
        if (cols != null && cols.Length > 0) {
            for (int i = 0; i < cols.Length; i++) {
                Collider col = cols[i];

                if (col.isTrigger) {
                    continue;
                }

                // Targets are keyed by the rigidbody's GameObject, so colliders on one body share
                // an id; when the parent skill has a hitTargetID every other body is ignored.
                int instanceID = col.attachedRigidbody.gameObject.GetInstanceID();
                if (parentSkill.hitTargetID != 0 && instanceID != parentSkill.hitTargetID) {
                    continue;
                }

                if (!id2end.ContainsKey(instanceID)) {
                    int layer = col.gameObject.layer;

                    BriterenSkillHitElement2.HitFind(instanceID, col, layer, myTransform.position, hitSkillPosition, id2hit, id2weak);
                }
            }
        }

        // Each found id is marked handled even when hit rejects it, so it stays out until
        // SetupElement clears id2end.
        foreach (int Id in id2hit.Keys) {
            if (!id2end.ContainsKey(Id)) {
                if (id2weak.ContainsKey(Id)) {
                    hit(Id, id2weak[Id]);
                } else {
                    hit(Id, null);
                }
            }
            id2end[Id] = true;
        }

        if (limmitOfTargetHitCounts) {
            spawnLimitCount = targetList.Count;
        }

        sortTargetList();
    }

    /// <summary>
    /// Drops targets that cannot be hit, are not searchable, or are in Set, Pull, ShotWait or
    /// RouletteWait mode, then appends one entry to the parallel lists.
    /// </summary>
    private void hit(int id, Collider weakcol) {
        float partsAtkRate = 1f;

        BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(id);
        if (skillManager == null) {
            return;
        }

        NorvaLixController2 battleController = skillManager.GetBattleController();
        if (battleController == null) {
            return;
        }

        if (!battleController.IsSkillHit()) {
            return;
        }

        if (!battleController.IsSkillSearchTarget()) {
            return;
        }

        switch (battleController.GetNowMode()) {
            case NorvaLix.CharaMode.Set:
            case NorvaLix.CharaMode.Pull:
            case NorvaLix.CharaMode.ShotWait:
            case NorvaLix.CharaMode.RouletteWait:
                return;
        }

        if (battleController) {
            // A child unit is replaced by its parent's id and weak collider; the parent is dropped
            // if it was found directly or already handled, so one body is listed once.
            NorvaLixController2 parentBtcr = battleController.GetParentBattleController();
            if (parentBtcr) {
                skillManager = parentBtcr.GetSkillManager();
                id = skillManager.GetID();

                if (id2weak.ContainsKey(id)) {
                    weakcol = id2weak[id];
                } else {
                    weakcol = null;
                }

                if (id2hit.ContainsKey(id)) {
                    return;
                }

                if (id2end.ContainsKey(id)) {
                    return;
                }
            }
        }

        // Marked before the IsActive check below, so an inactive target is not retried either.
        id2end[id] = true;

        if (skillManager) {
            NorvaLix.PartsType partsType = NorvaLix.PartsType.Body;
            bool weakPointFlag = false;

            // Only a collider that maps to a weak point changes part and rate, and only a
            // WeakDamagePoint sets the weak flag.
            if (weakcol != null) {
                BriterenAvatarWeakPoint avatarWeakPoint = skillManager.GetWeakPoint(weakcol);
                if (avatarWeakPoint)
                {
                    partsAtkRate = avatarWeakPoint.atkPowerRate;
                    partsType = avatarWeakPoint.damagePartsTarget;
                    if (avatarWeakPoint.pointType == NorvaLix.PointType.WeakDamagePoint)
                    {
                        weakPointFlag = true;
                    }
                }

            }

            float atkpower = parentSkill.GetSkillAtkPower();
            int crit = parentSkill.GetSkillCriticalPower();

            float skillScale = 1f;
            if (powerUpScale) {
                skillScale = parentSkillManagerScr.GetSkillScale();
            }

            if (!battleController.IsActive()) {
                return;
            }

            Vector3 targetPoint;
            float collSize = 1.0f;
            battleController.GetTargetPointAndRadius(out targetPoint, out collSize);
            
            // Zeroing x measures distance in the Y-Z plane only. Example: offset (5, 3, 4) gives
            // 5.
            Vector3 vector = targetPoint - myTransform.position;
            vector.x = 0f;
            float distance = vector.magnitude;

            targetList.Add(id);
            targetDistList.Add(distance);
            targetAtkList.Add(atkpower);
            targetCriticalList.Add(crit);
            targetPartsTargetList.Add(partsType);
            targetweakPointList.Add(weakPointFlag);
            targetPartsAtkList.Add(partsAtkRate);


        }
    }


    /// <summary>
    /// Sorted modes use an exchange sort on distance, swapping whole entries. Random modes swap
    /// each slot with a random one, then move a first entry equal to oldSelectId to the end.
    /// </summary>
    private void sortTargetList() {
        if (targetSelectMode == BriterenSkillAreaRangeTargetElement2.TargetSelectMode.NearToFar) {
            for (int i = 0; i < targetList.Count - 1; i++) {
                for (int j = i + 1; j < targetList.Count; j++) {
                    if ((float)targetDistList[i] > (float)targetDistList[j]) {
                        swapTargetList(i, j);
                    }
                }
            }
        } else if (targetSelectMode == BriterenSkillAreaRangeTargetElement2.TargetSelectMode.FarToNear) {
            for (int i = 0; i < targetList.Count - 1; i++) {
                for (int j = i + 1; j < targetList.Count; j++) {
                    if ((float)targetDistList[i] < (float)targetDistList[j]) {
                        swapTargetList(i, j);
                    }
                }
            }
        } else {
            for (int i = 0; i < targetList.Count; i++) {
                int other = UnityEngine.Random.Range(0, targetList.Count);
                if (i != other) {
                    swapTargetList(i, other);
                }
            }

            if (targetList.Count > 1 && (int)targetList[0] == oldSelectId) {
                swapTargetList(0, targetList.Count - 1);
            }
        }
    }

    /// <summary>
    /// Swaps entries i and j in all seven lists so each list keeps describing the same target at
    /// each index.
    /// </summary>
    private void swapTargetList(int i, int j) {
        float distance = (float)targetDistList[i];
        int target = (int)targetList[i];
        float atk = (float)targetAtkList[i];
        int critical = (int)targetCriticalList[i];
        NorvaLix.PartsType partsType = (NorvaLix.PartsType)((int)targetPartsTargetList[i]);
        bool weakPoint = (bool)targetweakPointList[i];
        float partsAtk = (float)targetPartsAtkList[i];

        targetDistList[i] = targetDistList[j];
        targetList[i] = targetList[j];
        targetAtkList[i] = targetAtkList[j];
        targetCriticalList[i] = targetCriticalList[j];
        targetPartsTargetList[i] = targetPartsTargetList[j];
        targetweakPointList[i] = targetweakPointList[j];
        targetPartsAtkList[i] = targetPartsAtkList[j];

        targetDistList[j] = distance;
        targetList[j] = target;
        targetAtkList[j] = atk;
        targetCriticalList[j] = critical;
        targetPartsTargetList[j] = partsType;
        targetweakPointList[j] = weakPoint;
        targetPartsAtkList[j] = partsAtk;
    }

    public enum TargetSelectMode {
        NearToFar,
        FarToNear,
        Random1,
        Random2,
    }
}
