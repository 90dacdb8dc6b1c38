/*
 * Spawns pooled bullet objects from asset names and aims each one at a target chosen by one of
 * three modes: the parent skill's target info, the owning battle controller's enemy target, or a
 * box or sphere area search run on the element's first run frame. RunElement resets the rotation
 * indices on that first frame, picks a target, steps the spawn node and asset indices, and passes
 * the result to SpawnBullet. SpawnBullet places, rotates, scales and sets up the spawned
 * controller. In area-search mode a coroutine can wait out a per-asset delay, skipping hit-stop
 * time, and then re-aim the bullet through the same ChoiceAreaTarget rotation that normal spawns
 * use. searchEnemys and the four index fields are the state these calls share.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillTargetHomuraSpawnElement")]
public class BriterenSkillTargetHomuraSpawnElement : BriterenSkillBaseElement2
{
    public enum TargetMode
    {
        DefaultEnemy,
        SkillInfo,
        AreaSearch,		//!< 拡張エリア検索
    }

    public enum SearchWeakMode
    {
        None,			//!< なし
        SingleWeakPoint,//!< 単一弱点
        MultiWeakPoint,	//!< 複数弱点
    }

    public enum ReTargetMode
    {
        None,				//!< なし
        TargetDead,			//!< ターゲットがやられたとき
    }

    public enum RandomAngleMode
    {
        LeftRight,		//!< 左右ランダム
        Left,			//!< 左固定
        Right,			//!< 右固定
    }

    /// <summary>
    /// Selects where RunElement takes the target from; AreaSearch is the only mode that fills
    /// searchEnemys and allows re-targeting.
    /// </summary>
    public TargetMode targetMode;
    public NorvaLixManager.SearchUnitAreaMode searchAreaMode;
    public Vector3 searchCenterPos;
    /// <summary>
    /// Half extents of the box area, since the gizmo draws searchSize * 2; in sphere mode only x is
    /// used, as the radius. At runtime it is multiplied by the skill scale.
    /// </summary>
    public Vector3 searchSize;
    public bool searchPlayer;
    public bool searchEnemy = true;
    /// <summary>
    /// When true, coins are searched only if the unit search finds nothing and
    /// NorvaLixManager.CheckCoinSearch returns true.
    /// </summary>
    public bool searchCoin = true;
    public NorvaLixManager.SearchUnitSortMode searchSortMode;
    public SearchWeakMode searchWeakMode;
    /// <summary>
    /// Caps how many of the sorted search results the target rotation cycles through: with 5
    /// results and a cap of 3 the order is 0, 1, 2, 0.
    /// </summary>
    public int searchMaxCount = 10;
    public bool copyAtkPower = true;

    /// <summary>
    /// Used in turn, one per RunElement call; the position in this array also picks the matching
    /// reTargetTimes entry.
    /// </summary>
    public string[] spawnAssetNames;
    /// <summary>
    /// Added to the world x of the spawn position after all rotations are applied.
    /// </summary>
    public float spawnOffsetX;
    public bool powerUpSpeed;
    /// <summary>
    /// Turns the spawn rotation so this element's forward points at the target position.
    /// </summary>
    public bool isTargetDirectionSpawn;
    /// <summary>
    /// When true the bullet gets a fixed target position even if a target transform was found, so
    /// it does not follow a moving target.
    /// </summary>
    public bool isLockTargetPosition;
    /// <summary>
    /// Node names looked up on the parent avatar; when non-empty they take priority over
    /// spawnNodes.
    /// </summary>
    public string[] spawnNodeNames;
    public Transform[] spawnNodes;
    public float targetOffsetX;
    public float randomXAngle;
    public RandomAngleMode randomYMode;
    /// <summary>
    /// Degree range for the random yaw; a zero vector turns it off, and randomYMode decides the
    /// sign.
    /// </summary>
    public Vector2 randomYAngleMinMax;
    public ReTargetMode reTargetMode;
    /// <summary>
    /// Delay in seconds before re-targeting, indexed by the spawn asset index; the first entry is
    /// used when the array is shorter.
    /// </summary>
    public float[] reTargetTimes;
    /// <summary>
    /// Enemies whose popEnemyID is listed here are aimed at their body target point instead of a
    /// weak point.
    /// </summary>
    public List<int> ignoreWeakEnemyIds;

    public override void GetAssetBundles(System.Collections.ArrayList abnames)
    {
        // A null spawnAssetNames adds nothing; repeated names are added once per occurrence.
        if (spawnAssetNames != null)
        {
            // Every spawn asset name is registered for loading.
            for (int j = 0; j < spawnAssetNames.Length; j++)
            {
                abnames.Add(spawnAssetNames[j]);
            }
        }
    }

    /// <summary>
    /// Editor helper: draws a red 7-unit forward ray when no spawn node names are set and, in
    /// AreaSearch mode, the search volume in local space without the skill scale.
    /// </summary>
    void OnDrawGizmos()
    {
        if (spawnNodeNames == null || spawnNodeNames.Length == 0)
        {
            Gizmos.color = Color.red;
            Vector3 worldPosDir = Vector3.forward * 7f;
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
            Gizmos.DrawRay(Vector3.zero, worldPosDir);
            Gizmos.matrix = Matrix4x4.identity;
        }

        if (targetMode == TargetMode.AreaSearch)
        {
            Gizmos.color = new Color(1f, 0.5f, 0.25f);
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
            if (searchAreaMode == NorvaLixManager.SearchUnitAreaMode.Box)
            {
                Gizmos.DrawWireCube(searchCenterPos, searchSize * 2);
            }
            else
            {
                Gizmos.DrawWireSphere(searchCenterPos, searchSize.x);
            }

            Gizmos.matrix = Matrix4x4.identity;
        }
    }

    // エレメントの開始処理
    public override void RunElement()
    {
        // Nothing is spawned while recovering, for once-only elements, or without a parent battle
        // controller.
        if (recoveryFlag)
        {
            return;
        }

        if (onceFlag)
        {
            return;
        }

        if (parentBattleController == null)
        {
            return;
        }

        if (targetMode == TargetMode.AreaSearch)
        {
            // The area search runs only on the first run frame, and later frames of the same run
            // reuse searchEnemys, so units that enter the area afterwards are not considered.
            if (GetRunFrameCount() == 1)
            {
                float scale = parentSkillManagerScr.GetSkillScale();
                // searchCenterPos is in this element's local space, so the volume follows the
                // element's position and rotation.
                Vector3 center = myTransform.TransformPoint(searchCenterPos);

                Vector3 size = searchSize * scale;
                bool isCoinSearch = false;
                if (searchCoin)
                {
                    isCoinSearch = NorvaLixManager.Instance.CheckCoinSearch();
                }
                // The final false leaves coins out of this first search.
                searchEnemys = NorvaLixManager.Instance.SearchUnit(searchAreaMode, center, size, myTransform.position, searchSortMode, searchPlayer, searchEnemy, false);
                // 敵がいない場合はコインを検索する
                if (searchEnemys.Count == 0 && isCoinSearch)
                {
                    // This second search looks for coins only, with players and enemies switched
                    // off.
                    searchEnemys = NorvaLixManager.Instance.SearchUnit(searchAreaMode, center, size, myTransform.position, searchSortMode, false, false, true);
                }
            }
        }

        if (GetRunFrameCount() == 1)
        {
            // Set to -1 so that the first increment in each rotation gives index 0.
            enemysIndex = -1;
            weakIndex = -1;
            nodesIndex = -1;
            spawnsIndex = -1;
        }

        Transform targetNode = null;
        Vector3 targetPos = Vector3.zero;
        int targetID = 0;
        if (targetMode == TargetMode.AreaSearch)
        {
            // With an empty search result targetID stays 0 and targetPos stays Vector3.zero, and a
            // bullet is still spawned with that position.
            if (searchEnemys.Count > 0)
            {
                targetID = ChoiceAreaTarget(ref targetPos, ref targetNode);
            }
        }
        else if (targetMode == TargetMode.SkillInfo)
        {
            // Takes the node, position and id that the parent skill already holds.
            targetNode = parentSkill.GetSkillTargetNode();
            targetPos = parentSkill.GetSkillTargetPosition();
            targetID = parentSkill.GetSkillTargetId();
        }
        else if (targetMode == TargetMode.DefaultEnemy)
        {
            NorvaLixController2 bc = GetTopOwnerBattleController();
            if (bc)
            {
                targetID = bc.GetEnemyTargetID();
                // A weak point may replace the body target point here; if no controller exists for
                // the id, targetPos stays zero.
                GetTargetWeakPointNode(targetID, ref targetPos, ref targetNode);
            }
        }

        // スポーンノードのインデックスだけ更新します
        if (spawnNodeNames != null && spawnNodeNames.Length > 0)
        {
            // The name list wins over spawnNodes; with neither set, nodesIndex stays -1 and
            // SpawnBullet uses this element's own transform.
            nodesIndex = (nodesIndex + 1) % spawnNodeNames.Length;
        }
        else if (spawnNodes != null && spawnNodes.Length > 0)
        {
            nodesIndex = (nodesIndex + 1) % spawnNodes.Length;
        }

        // スポーンアセットのインデックス更新
        string spawnAsset = null;
        if (spawnAssetNames != null && spawnAssetNames.Length > 0)
        {
            // Assets are used round-robin: three names give 0, 1, 2, 0 over successive calls.
            spawnsIndex = (spawnsIndex + 1) % spawnAssetNames.Length;
            spawnAsset = spawnAssetNames[spawnsIndex];
        }

        SpawnBullet(targetID, targetPos, targetNode, spawnAsset);
    }

    /// <summary>
    /// Advances the shared rotation over searchEnemys and returns the chosen id, or returns 0 with
    /// a fallback position when the chosen unit is missing or not running. In MultiWeakPoint mode
    /// it stays on the current enemy and walks its weak points first: an enemy with three weak
    /// points gives weak points 0, 1, 2 over three calls, and the fourth call moves on to the next
    /// enemy.
    /// </summary>
    private int ChoiceAreaTarget(ref Vector3 targetPos, ref Transform targetNode)
    {
        int targetID = 0;
        // 複数の弱点を攻撃する場合
        BriterenAvatar av;
        // enemysIndex is -1 on the first call of a run, so this branch only continues an enemy
        // that was already chosen.
        if (searchWeakMode == SearchWeakMode.MultiWeakPoint && enemysIndex >= 0)
        {
            targetID = searchEnemys[enemysIndex];
            av = GoeSkillPoolManager.Instance.GetAvatar(targetID);
            if (av)
            {
                NorvaLixController2 bc = av.GetBattleController();
                if (bc && bc.IsRunning())
                {
                    if (CheckIgnoreWeakEnemyId(bc) == false)
                    {
                        List<BriterenAvatarWeakPoint> wList = av.GetWeakPointList();
                        if (wList != null && wList.Count > 0)
                        {
                            weakIndex++;
                            // Once weakIndex passes the end of the list, control falls through to
                            // the next enemy.
                            if (weakIndex < wList.Count)
                            {
                                targetNode = wList[weakIndex].myTransform;
                                targetPos = targetNode.position;
                                return targetID;
                            }
                        }
                    }
                }
            }
        }

        weakIndex = -1; // enemy切り替えたので
        enemysIndex++;
        // Only the first Min(searchMaxCount, Count) results take part in the rotation.
        enemysIndex %= Mathf.Min(searchMaxCount, searchEnemys.Count);

        // A missing or stopped next enemy is not skipped here; the call returns 0 and the caller
        // decides whether to try again.
        targetID = searchEnemys[enemysIndex];
        NorvaLixController2 nextBc = GoeSkillPoolManager.Instance.GetBattleController(targetID);
        if (nextBc)
        {
            av = nextBc.GetAvatar();
            if (nextBc && nextBc.IsRunning())
            {
                if (av)
                {
                    // Defaults to the avatar's target point; a weak point replaces it below when
                    // the mode asks for one.
                    targetPos = av.GetTargetPoint();
                    targetNode = av.GetTargetTransform();

                    // 最も近い弱点を狙う
                    if (CheckIgnoreWeakEnemyId(nextBc) == false)
                    {
                        if (searchWeakMode == SearchWeakMode.SingleWeakPoint)
                        {
                            BriterenAvatarWeakPoint wp = av.GetNearWeakPoint(myTransform.position);
                            if (wp)
                            {
                                // 必殺の弱点を狙う
                                targetNode = wp.myTransform;
                                targetPos = targetNode.position;
                            }
                        }
                        else if (searchWeakMode == SearchWeakMode.MultiWeakPoint)
                        {
                            List<BriterenAvatarWeakPoint> wList = av.GetWeakPointList();
                            if (wList != null && wList.Count > 0)
                            {
                                // Starts this enemy's weak point walk; later calls continue it in
                                // the branch at the top.
                                weakIndex = 0;
                                targetNode = wList[weakIndex].myTransform;
                                targetPos = targetNode.position;
                            }
                        }
                    }
                }
                else
                {
                    // Without an avatar the controller's own target point is used and weak points
                    // are not considered.
                    targetPos = nextBc.GetTargetPoint();
                    targetNode = nextBc.GetTargetTransform();
                }

                return targetID;
            }
        }

        // 見つからない場合は、現在位置｜０の座標
        targetPos = myTransform.TransformPoint(new Vector3(0f, 0f, 30f));
        // Fallback: a point 30 units ahead of this element, then moved to world x = 0.
        targetPos.x = 0f;
        targetNode = null;
        return 0;
    }

    /// <summary>
    /// Used in DefaultEnemy mode. It starts from the controller's target point and transform and,
    /// unless the enemy is in ignoreWeakEnemyIds, swaps in the nearest weak point or the next weak
    /// point in a cycle. When no controller exists for targetId the refs are left as passed in.
    /// </summary>
    private void GetTargetWeakPointNode(int targetId, ref Vector3 targetPos, ref Transform targetNode)
    {
        NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(targetId);
        if (bc)
        {
            targetPos = bc.GetTargetPoint();
            targetNode = bc.GetTargetTransform();

            // 最も近い弱点を狙う
            BriterenAvatar av = bc.GetAvatar();
            if (av != null && CheckIgnoreWeakEnemyId(bc) == false)
            {
                if (searchWeakMode == SearchWeakMode.SingleWeakPoint)
                {
                    BriterenAvatarWeakPoint wp = av.GetNearWeakPoint(myTransform.position);
                    if (wp)
                    {
                        // 必殺の弱点を狙う
                        targetNode = wp.myTransform;
                        targetPos = targetNode.position;
                    }
                }
                else if (searchWeakMode == SearchWeakMode.MultiWeakPoint)
                {
                    List<BriterenAvatarWeakPoint> wList = av.GetWeakPointList();
                    if (wList != null && wList.Count > 0)
                    {
                        // weakIndex is reset to -1 on the first run frame, so a target with two
                        // weak points gives 0, 1, 0, 1 over successive calls.
                        weakIndex = (weakIndex + 1) % wList.Count;

                        targetNode = wList[weakIndex].myTransform;
                        targetPos = targetNode.position;
                    }
                }
            }
        }
    }

    private void SpawnBullet(int targetId, Vector3 targetPos, Transform targetNode, string spawnBullet)
    {
        // A null or empty asset name spawns nothing, so without spawnAssetNames RunElement only
        // picks targets and steps indices.
        if (string.IsNullOrEmpty(spawnBullet))
        {
            return;
        }

        Vector3 spawnPos = myTransform.position;
        Quaternion spawnRot = myTransform.rotation;

        if (nodesIndex >= 0)
        {
            if (spawnNodeNames != null && spawnNodeNames.Length > 0)
            {
                // The node is looked up by name on the parent avatar at each spawn; an unknown
                // name keeps this element's transform.
                Transform spawnTransform = parentBattleController.GetAvatar().GetNode(spawnNodeNames[nodesIndex]);
                if (spawnTransform != null)
                {
                    spawnPos = spawnTransform.position;
                    spawnRot = spawnTransform.rotation;
                }
            }
            else if (spawnNodes != null && spawnNodes.Length > 0)
            {
                Transform spawnTransform = spawnNodes[nodesIndex];
                if (spawnTransform != null)
                {
                    spawnPos = spawnTransform.position;
                    spawnRot = spawnTransform.rotation;
                }
            }
        }

        if (isTargetDirectionSpawn)
        {
            Vector3 targetDirecion = targetPos - spawnPos;
            // The turn is measured from this element's forward, not the spawn node's, and is
            // applied on top of the spawn node rotation.
            Quaternion rolQua = Quaternion.FromToRotation(myTransform.forward, targetDirecion);
            spawnRot = rolQua * spawnRot;
        }

        // ランダム角度
        if (randomXAngle > 0.01f)
        {
            // Random pitch between -randomXAngle and +randomXAngle degrees about the world x axis,
            // because the rotation is multiplied in front of spawnRot.
            float randomAngle = Random.Range(-randomXAngle, randomXAngle);

            Quaternion rotQua = Quaternion.AngleAxis(randomAngle, Vector3.right);
            spawnRot = rotQua * spawnRot;

        }
        if (randomYAngleMinMax.magnitude > 0.001f)
        {
            float randomAngle = Random.Range(randomYAngleMinMax.x, randomYAngleMinMax.y);
            if (randomYMode == RandomAngleMode.LeftRight)
            {
                // Integer Random.Range excludes 100, so 50 of the values 0 to 99 keep the sign,
                // giving an even chance.
                randomAngle  *= (Random.Range(0, 100) < 50) ? 1 : -1;
            }
            else if (randomYMode == RandomAngleMode.Left)
            {
                // Left and Right modes make the turn side depend on which way the parent faces,
                // and negate the angle when needed.
                if (parentBattleController.CheckRightDirection())
                {
                    randomAngle = -randomAngle;
                }
            }
            else if (randomYMode == RandomAngleMode.Right)
            {
                if (parentBattleController.CheckRightDirection() == false)
                {
                    randomAngle = -randomAngle;
                }
            }

            Quaternion rotQua = Quaternion.AngleAxis(randomAngle, Vector3.up);
            spawnRot = rotQua * spawnRot;
        }

        spawnPos.x += spawnOffsetX;

        // The skill scale sets the spawned object's uniform scale and skill scale, and with
        // powerUpSpeed it also multiplies the move speed.
        float spawnScale = parentSkillManagerScr.GetSkillScale();

        // The prefab comes from the loaded asset bundle; CreatePooled places the instance at the
        // computed position and rotation.
        GameObject orgObj = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, spawnBullet) as GameObject;

        GameObject spawnObj = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, orgObj, spawnPos, spawnRot);
        if (spawnObj)
        {
            NorvaLixController2 spawnBC = spawnObj.GetComponent<NorvaLixController2>();
            // Owner id, attack values, attribute and parent controller are copied so the bullet
            // acts for the parent.
            spawnBC.GetSkillManager().SetTopOwnerID(GetTopOwnerID());
            spawnBC.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
            spawnObj.layer = parentSkillManagerScr.myGameObject.layer; // 親の物に合わせる
            spawnBC.myTransform.localScale = new Vector3(spawnScale, spawnScale, spawnScale);
            spawnBC.GetSkillManager().SetSkillScale(spawnScale);
            if (copyAtkPower)
            {
                spawnBC.atkPower = parentBattleController.GetAtkPower();
            }
            spawnBC.hitRituPower = parentBattleController.GetAtkHitPower();
            spawnBC.SetParentBattleController(parentBattleController);
            spawnBC.attributeType = parentBattleController.GetAtkAttribute();
            // Target and re-target settings apply only when the spawned controller is a
            // GoeExBulletBattleController.
            GoeExBulletBattleController ebc = spawnBC as GoeExBulletBattleController;
            if (ebc != null)
            {
                if (isLockTargetPosition == false)
                {
                    // A transform target lets the bullet follow the target; without one it gets
                    // the fixed position.
                    if (targetNode != null)
                    {
                        ebc.SetTargetTransform(targetNode);
                    }
                    else
                    {
                        ebc.SetTargetPosition(targetPos);
                    }
                }
                else
                {
                    ebc.SetTargetPosition(targetPos);
                }
                ebc.SetEnemyTargetData(targetId);
                ebc.SetTargetOffset(new Vector3(targetOffsetX, 0f, 0f));

                if (powerUpSpeed)
                {
                    ebc.moveSpeed *= spawnScale;
                }


                // リターゲット設定
                if (targetMode == TargetMode.AreaSearch)
                {
                    float setRTime = 0f;
                    if(reTargetTimes != null && reTargetTimes.Length > 0)
                    {
                        // With reTargetTimes {0.5, 1} and a third asset at index 2, the delay is
                        // 0.5, taken from the first entry.
                        if(spawnsIndex < reTargetTimes.Length)
                        {
                            setRTime = reTargetTimes[spawnsIndex];
                        }
                        else
                        {
                            setRTime = reTargetTimes[0]; // 取りあえず先頭をセット
                        }
                    }

                    // Re-targeting needs a mode other than None and a positive delay; one
                    // coroutine runs per spawned bullet.
                    if (reTargetMode != ReTargetMode.None && setRTime > 0f)
                    {
                        StartCoroutine(startReTarget(ebc, setRTime));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits rtime seconds of time outside hit stop, counted frame by frame, then re-targets. The
    /// wait also ends when parentSkillManagerScr becomes null, and ReTargetBullet is still called
    /// in that case.
    /// </summary>
    private System.Collections.IEnumerator startReTarget(GoeExBulletBattleController ebc, float rtime)
    {
        while (rtime > 0f && parentSkillManagerScr != null)
        {
            yield return null;
            if (!parentSkillManagerScr.IsHitStop())
            {
                rtime -= Time.deltaTime;
            }
        }

        ReTargetBullet(ebc);
    }

    /// <summary>
    /// In TargetDead mode, a bullet whose current target is still running keeps that target.
    /// Otherwise it asks ChoiceAreaTarget for a nonzero id, which also advances the rotation used
    /// by later spawns. If every try returns 0, the bullet's target is left unchanged.
    /// </summary>
    private void ReTargetBullet(GoeExBulletBattleController ebc)
    {
        if (ebc == null)
        {
            return;
        }

        // 生存判定で切る
        int curTargetId = ebc.GetEnemyTargetID();
        NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(curTargetId);

        if (reTargetMode == ReTargetMode.TargetDead && bc && bc.IsRunning())
        {
            return; // 動いてるならターゲットは変更しない
        }


        int targetID = 0;
        Vector3 targetPos = Vector3.zero;
        Transform targetNode = null;
        // The cap bounds the retries because ChoiceAreaTarget returns 0 for each missing or
        // stopped enemy; an empty searchEnemys skips the loop.
        for (int j = 0; j < searchEnemys.Count * 3; j++)
        {
            targetID = ChoiceAreaTarget(ref targetPos, ref targetNode);
            if (targetID != 0)
            {
                if (isLockTargetPosition == false)
                {
                    if (targetNode != null)
                    {
                        ebc.SetTargetTransform(targetNode);
                    }
                    else
                    {
                        ebc.SetTargetPosition(targetPos);
                    }
                }
                else
                {
                    ebc.SetTargetPosition(targetPos);
                }
                ebc.SetEnemyTargetData(targetID);
                break;
            }
        }
    }


    /// <summary>
    /// True only when the list exists and bc is an enemy controller whose popEnemyID is in it;
    /// controllers of any other type are not ignored.
    /// </summary>
    private bool CheckIgnoreWeakEnemyId(NorvaLixController2 bc)
    {
        if (ignoreWeakEnemyIds == null)
        {
            return false;
        }

        GoeEnemyBattleController2 enemyBC = bc as GoeEnemyBattleController2;
        if(enemyBC == null)
        {
            return false;
        }

        return ignoreWeakEnemyIds.Contains(enemyBC.popEnemyID);
    }

    /// <summary>
    /// Area search results, filled on the first run frame in AreaSearch mode only.
    /// </summary>
    private List<int> searchEnemys;
    /// <summary>
    /// Current position in searchEnemys, shared by spawning and re-targeting.
    /// </summary>
    private int enemysIndex;
    /// <summary>
    /// Weak point position within the current enemy; -1 means none has been chosen yet.
    /// </summary>
    private int weakIndex;
    private int nodesIndex;
    /// <summary>
    /// Current spawn asset index; it also selects the reTargetTimes entry.
    /// </summary>
    private int spawnsIndex;

}
