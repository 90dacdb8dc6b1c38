/*
 * Builds a target list once per activation from the battle manager's unit lists, or from the
 * owner's current enemy target, and spawns one skill per run. searchTarget picks which unit types
 * to scan from bits of the parent skill's hit layer. searchTargetSub1 keeps units whose collision
 * radius reaches into a sphere or a Y-Z box. sortTargetList orders or shuffles the two parallel
 * lists, choiceTarget steps through them, and choiceSkill picks an asset from
 * generateSkillAssetNames. generateSkill spawns that asset through this element's own skill
 * manager and makes it follow the target.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillAreaTargetElement2")]
public class BriterenSkillAreaTargetElement2 : BriterenSkillBaseElement2 {
    public enum AreaMode {
        Sphere,
        Box,
        MyTarget
    }

    public enum SkillGenerateMode {
        Loop,
        Clamp,
        Random1,
        Random2
    }

    public enum TargetSelectMode {
        NearToFar,
        FarToNear,
        Random1,
        Random2
    }

    public BriterenSkillAreaTargetElement2.AreaMode areaMode;

    /// <summary>
    /// Sphere radius, or half the side of the Y-Z box, before scaling by the skill scale.
    /// </summary>
    public float areaLength = 10f;

    public BriterenSkillAreaTargetElement2.TargetSelectMode targetSelectMode;

    public bool powerUpScale = true;

    /// <summary>
    /// Allows a fallback scan of coin units when nothing else is found.
    /// </summary>
    public bool useCoinSearch;

    public string[] generateSkillAssetNames;

    public BriterenSkillAreaTargetElement2.SkillGenerateMode skillGenerateMode;

    public bool limmitOfTargetHitCounts;
    /// <summary>
    /// -1 means no cap; searchTarget sets it to the target count when limmitOfTargetHitCounts is
    /// on.
    /// </summary>
    private int spawnLimitCount = -1;

    private bool completeTargetSearch;

    private int runningCount;

    /// <summary>
    /// Controller ids of targets; targetDistList holds the matching distance at the same index.
    /// </summary>
    private ArrayList targetList = new ArrayList();

    private ArrayList targetDistList = new ArrayList();

    private int targetIndex;

    private int oldSelectId;

    /// <summary>
    /// Position in workSkillIndexs of the last pick; starts at -1 so the first stepped pick is 0.
    /// </summary>
    private int skillIndex = -1;

    /// <summary>
    /// Asset index picked last, so a Random2 reshuffle does not start with it.
    /// </summary>
    private int oldSelectSkillIndex = -1;

    /// <summary>
    /// Order in which asset indexes are handed out; identity except in Random2, where it is
    /// shuffled.
    /// </summary>
    private int[] workSkillIndexs;

    public override void GetAssetBundles(ArrayList abnames) {
        if (generateSkillAssetNames != null) {
            string[] assetNames = generateSkillAssetNames;
            for (int i = 0; i < assetNames.Length; i++) {
                string item = assetNames[i];
                abnames.Add(item);
            }
        }
    }

    /// <summary>
    /// Non-sphere modes draw a cube of side 2 * areaLength; neither shape includes the skill scale.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        if (areaMode == BriterenSkillAreaTargetElement2.AreaMode.Sphere) {
            Gizmos.DrawWireSphere(base.transform.position, this.areaLength);
        } else {
            Gizmos.DrawWireCube(base.transform.position, Vector3.one * this.areaLength * 2f);
        }
    }

    public override void RunElement() {
        if (this.recoveryFlag) {
            return;
        }
        if (this.onceFlag) {
            return;
        }
        if (!this.completeTargetSearch) {
            this.searchTarget();
        }
        // searchTarget resets runningCount to 0 first, so the first run counts as 1 against
        // spawnLimitCount.
        this.runningCount++;
        if (this.spawnLimitCount > 0 && this.runningCount > this.spawnLimitCount) {
            return;
        }
        if (this.targetList.Count == 0) {
            return;
        }
        // One target and one asset per run, each advancing its own cursor.
        int id = this.choiceTarget();
        this.generateSkill(id);
    }

    /// <summary>
    /// Uses the parent controller's attack power, attribute, critical power and GetAtkHitRitu
    /// value, places the object at the target point with no rotation, and lets a tracer follow the
    /// target's center.
    /// </summary>
    protected virtual void generateSkill(int targetId) {
        if (targetId == 0) {
            return;
        }
        string assetName = this.choiceSkill();
        if (string.IsNullOrEmpty(assetName)) {
            return;
        }
        NorvaLixController2 battleController = GoeSkillPoolManager.Instance.GetBattleController(targetId);
        if (battleController == null) {
            return;
        }
        float scale = 1f;
        if (this.parentSkillManagerScr) {
            scale = this.parentSkillManagerScr.GetSkillScale();
        }
        Vector3 position = battleController.GetTargetPoint();
        Quaternion rotation = Quaternion.identity;
        BriterenSkillManager2 skman = this.parentSkillManagerScr;
        NorvaLixController2 parentbtcr = this.GetBattleController();
        if (skman) {
            float atkPower = parentbtcr.GetAtkPower();
            GameObject generateSkillObject = skman.ExecParallelAssetPoolSkill(this.GetTopOwnerID(), skman.GetID(), assetName, atkPower, parentbtcr.GetAtkAttribute(), parentbtcr.GetAtkCriticalPower(), parentbtcr.GetAtkHitRitu(), targetId);
            if (generateSkillObject) {
                Transform transform = generateSkillObject.transform;
                transform.position = position;
                transform.rotation = rotation;
                GoeObjectTracer2 btracer = generateSkillObject.GetComponent<GoeObjectTracer2>();
                if (btracer) {
                    Transform target = battleController.GetTargetTransform();
                    btracer.SetTraceTarget(target, null, NorvaLix.LinkMode.CenterTrace, null, false, 0f, true);
                }
            }
        }
    }

    /// <summary>
    /// Returns an asset name or null; a single name is returned without moving the cursor. Example
    /// with three names: Loop gives 0,1,2,0; Clamp gives 0,1,2,2; Random1 draws each time; Random2
    /// walks a shuffled order and reshuffles after each pass.
    /// </summary>
    protected string choiceSkill() {
        if (this.generateSkillAssetNames == null) {
            return null;
        }
        if (this.generateSkillAssetNames.Length == 1) {
            return this.generateSkillAssetNames[0];
        }
        if (this.workSkillIndexs == null) {
            this.createWorkSkillIndexs();
        }
        BriterenSkillAreaTargetElement2.SkillGenerateMode skillGenerateMode = this.skillGenerateMode;
        switch (skillGenerateMode) {
            case BriterenSkillAreaTargetElement2.SkillGenerateMode.Loop:
                this.skillIndex++;
                if (this.skillIndex >= this.workSkillIndexs.Length) {
                    this.skillIndex = 0;
                }
                break;
            case BriterenSkillAreaTargetElement2.SkillGenerateMode.Clamp:
                this.skillIndex++;
                if (this.skillIndex >= this.workSkillIndexs.Length) {
                    this.skillIndex = this.workSkillIndexs.Length - 1;
                }
                break;
            case BriterenSkillAreaTargetElement2.SkillGenerateMode.Random1:
                this.skillIndex = UnityEngine.Random.Range(0, this.workSkillIndexs.Length);
                break;
            default:
                if (skillGenerateMode == BriterenSkillAreaTargetElement2.SkillGenerateMode.Random2) {
                    this.skillIndex++;
                    if (this.skillIndex >= this.workSkillIndexs.Length) {
                        this.skillIndex = 0;
                        this.createWorkSkillIndexs();
                    }
                }
                break;
        }
        int index = this.workSkillIndexs[this.skillIndex];
        this.oldSelectSkillIndex = index;
        return this.generateSkillAssetNames[index];
    }

    /// <summary>
    /// Fills 0..n-1 and, for Random2, swaps each slot with a random one; if the first index equals
    /// the last pick it moves to the end, so with n &gt; 1 a pass never opens with a repeat.
    /// </summary>
    private void createWorkSkillIndexs() {
        this.workSkillIndexs = new int[this.generateSkillAssetNames.Length];
        for (int i = 0; i < this.generateSkillAssetNames.Length; i++) {
            this.workSkillIndexs[i] = i;
        }
        if (this.skillGenerateMode == BriterenSkillAreaTargetElement2.SkillGenerateMode.Random2) {
            for (int j = 0; j < this.workSkillIndexs.Length; j++) {
                int other = UnityEngine.Random.Range(0, this.workSkillIndexs.Length);
                if (j != other) {
                    int swap = this.workSkillIndexs[j];
                    this.workSkillIndexs[j] = this.workSkillIndexs[other];
                    this.workSkillIndexs[other] = swap;
                }
            }
            if (this.workSkillIndexs.Length > 1 && this.workSkillIndexs[0] == this.oldSelectSkillIndex) {
                int first = this.workSkillIndexs[0];
                this.workSkillIndexs[0] = this.workSkillIndexs[this.workSkillIndexs.Length - 1];
                this.workSkillIndexs[this.workSkillIndexs.Length - 1] = first;
            }
        }
    }

    /// <summary>
    /// Returns a target id, or 0 when empty, and stores it in oldSelectId for the next shuffle;
    /// sequential modes wrap to 0 after the last entry.
    /// </summary>
    private int choiceTarget() {
        if (this.targetList.Count == 0) {
            return 0;
        }
        switch (this.targetSelectMode) {
            case BriterenSkillAreaTargetElement2.TargetSelectMode.NearToFar:
            case BriterenSkillAreaTargetElement2.TargetSelectMode.FarToNear:
                this.targetIndex++;
                if (this.targetIndex >= this.targetList.Count) {
                    this.targetIndex = 0;
                }
                break;
            case BriterenSkillAreaTargetElement2.TargetSelectMode.Random1:
                this.targetIndex = UnityEngine.Random.Range(0, this.targetList.Count);
                break;
            case BriterenSkillAreaTargetElement2.TargetSelectMode.Random2:
                this.targetIndex++;
                if (this.targetIndex >= this.targetList.Count) {
                    this.targetIndex = 0;
                    this.sortTargetList();
                }
                break;
        }
        int result = (int)this.targetList[this.targetIndex];
        this.oldSelectId = result;
        return result;
    }

    private void searchTarget() {
        this.runningCount = 0;
        this.completeTargetSearch = true;
        this.targetList.Clear();
        this.targetDistList.Clear();
        this.targetIndex = -1;
        if (this.parentSkillManagerScr == null) {
            return;
        }
        bool isNormalMode = false;
        // Hit-layer bit 30 scans enemies, bit 31 players and bit 28 gimmicks; a layer with several
        // bits scans each list.
        if (this.areaMode == BriterenSkillAreaTargetElement2.AreaMode.Sphere || this.areaMode == BriterenSkillAreaTargetElement2.AreaMode.Box) {
            int hitLayer = this.parentSkill.GetHitLayer();

            if ((hitLayer & 1073741824) != 0) {
                this.searchTargetSub1(NorvaLix.UnitType.Enemy);
                isNormalMode = true;
            }

            if ((hitLayer & -2147483648) != 0) {
                this.searchTargetSub1(NorvaLix.UnitType.Player);
            }

            if ((hitLayer & 268435456) != 0) {
                this.searchTargetSub1(NorvaLix.UnitType.Gimmick);
            }
        } else if (this.areaMode == BriterenSkillAreaTargetElement2.AreaMode.MyTarget && this.parentBattleController) {
            this.targetList.Add(this.parentBattleController.GetEnemyTargetID());
            this.targetDistList.Add(1f);
        }
        // Coins are scanned only when nothing was found, coin search is enabled here and by the
        // manager, and the enemy bit was set.
        if (this.targetList.Count == 0 && this.useCoinSearch && isNormalMode && NorvaLixManager.Instance.CheckCoinSearch()) {
            this.searchTargetSub1(NorvaLix.UnitType.Coin);
        }
        if (limmitOfTargetHitCounts) {
            spawnLimitCount = this.targetList.Count;
        }
        this.sortTargetList();
    }

    /// <summary>
    /// Sorted modes use an exchange sort on distance; other modes shuffle and move the previous
    /// pick off the front.
    /// </summary>
    private void sortTargetList() {
        if (this.targetSelectMode == BriterenSkillAreaTargetElement2.TargetSelectMode.NearToFar) {
            for (int i = 0; i < this.targetList.Count - 1; i++) {
                for (int j = i + 1; j < this.targetList.Count; j++) {
                    if ((float)this.targetDistList[i] > (float)this.targetDistList[j]) {
                        this.swapTargetList(i, j);
                    }
                }
            }
        } else if (this.targetSelectMode == BriterenSkillAreaTargetElement2.TargetSelectMode.FarToNear) {
            for (int i = 0; i < this.targetList.Count - 1; i++) {
                for (int j = i + 1; j < this.targetList.Count; j++) {
                    if ((float)this.targetDistList[i] < (float)this.targetDistList[j]) {
                        this.swapTargetList(i, j);
                    }
                }
            }
        } else {
            for (int i = 0; i < this.targetList.Count; i++) {
                int other = UnityEngine.Random.Range(0, this.targetList.Count);
                if (i != other) {
                    this.swapTargetList(i, other);
                }
            }
            if (this.targetList.Count > 1 && (int)this.targetList[0] == this.oldSelectId) {
                this.swapTargetList(0, this.targetList.Count - 1);
            }
        }
    }

    /// <summary>
    /// Swaps both lists at the same indexes so each id keeps its distance.
    /// </summary>
    private void swapTargetList(int i, int j) {
        float distance = (float)this.targetDistList[i];
        int target = (int)this.targetList[i];
        this.targetDistList[i] = this.targetDistList[j];
        this.targetList[i] = this.targetList[j];
        this.targetDistList[j] = distance;
        this.targetList[j] = target;
    }

    /// <summary>
    /// Appends every active, eligible unit of one type inside the scaled area; an unknown type adds
    /// nothing.
    /// </summary>
    private void searchTargetSub1(NorvaLix.UnitType ttype) {
        ArrayList ctrlList = null;
        if (ttype == NorvaLix.UnitType.Player) {
            ctrlList = NorvaLixManager.Instance.playerUnits;
        } else if (ttype == NorvaLix.UnitType.Enemy) {
            ctrlList = NorvaLixManager.Instance.enemyUnits;
        } else if (ttype == NorvaLix.UnitType.Gimmick) {
            ctrlList = NorvaLixManager.Instance.gimmickUnits;
        } else if (ttype == NorvaLix.UnitType.Coin) {
            ctrlList = NorvaLixManager.Instance.coinUnits;
        } else {
            return;
        }
        float scale = 1f;
        if (this.powerUpScale) {
            scale = this.parentSkillManagerScr.GetSkillScale();
        }
        Vector3 myPos = this.myTransform.position;
        foreach (NorvaLixController2 btcr in ctrlList) {
            if (btcr) {
                if (!btcr.IsActive()) {
                    continue;
                }
                // Ordinary units must be in battle; coins must be coin controllers not yet hit.
                if (ttype != NorvaLix.UnitType.Coin) {
                    if (!btcr.IsBattle()) {
                        continue;
                    }
                } else {
                    BriterenCoinBattleController2 coinBtcr = btcr as BriterenCoinBattleController2;
                    if (coinBtcr != null) {
                        if (coinBtcr.IsHit()) {
                            continue;
                        }
                    } else {
                        continue;
                    }
                }

                Vector3 outVector;
                float collSize = 0f;
                btcr.GetTargetPointAndRadius(out outVector, out collSize);
                Vector3 targetPoint = outVector;
                // Distance ignores x, and the sphere test uses the surface distance. Example:
                // center 12 away, radius 3, areaLength 10 at scale 1 gives 9, so the unit is kept
                // with stored distance 12.
                Vector3 val = targetPoint - this.myTransform.position;
                val.x = 0f;
                float distance = val.magnitude;
                float surfaceDistance = distance - collSize;
                if (this.areaMode == BriterenSkillAreaTargetElement2.AreaMode.Sphere) {
                    if (surfaceDistance > this.areaLength * scale) {
                        continue;
                    }
                } else if (this.areaMode == BriterenSkillAreaTargetElement2.AreaMode.Box) {
                    // Keeps a unit whose radius overlaps the square from -L to L in y and z, L
                    // being areaLength * scale. Example: L 10, y 11, radius 2 gives 9 and passes.
                    if (val.y - collSize > this.areaLength * scale) {
                        continue;
                    }
                    if (val.y + collSize < -this.areaLength * scale) {
                        continue;
                    }
                    if (val.z - collSize > this.areaLength * scale) {
                        continue;
                    }
                    if (val.z + collSize < -this.areaLength * scale) {
                        continue;
                    }
                } else {
                    // Any mode other than Sphere or Box adds nothing here.
                    continue;
                }
                this.targetList.Add(btcr.GetID());
                this.targetDistList.Add(distance);
            }
        }
    }
}
