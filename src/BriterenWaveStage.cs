/*
 * Runs a multi-wave battle stage. It holds one GoeStage2 per wave and drives them together: it
 * switches which waves draw, swaps rank-dependent materials and objects, passes on time-stop and
 * particle switches, and collects the asset bundle names the base collection loads. Awake numbers
 * the waves and hands them the custom coin and item paths. editorSetup gathers child components
 * and the renderers that each material swap will touch. Background tint changes are tweened by
 * iTween into the value and color fields, and Update pushes them to the BG manager and every wave
 * each frame. A change of shader type first fades the current tint to zero and queues the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenWaveStage")]
[ExecuteInEditMode]
public class BriterenWaveStage : BriterenAssetBundleCollection
{
    #region Types
    /// <summary>
    /// Chosen by SetBattleRank. It selects which material of each BriterenStageChangeMaterial entry
    /// is applied.
    /// </summary>
    public enum StageMaterialType
    {
        Normal = 0,
        Technical,
        Ultimate,
    }

    /// <summary>
    /// Decides how ActiveWave treats the waves directly before and after the active one.
    /// </summary>
    public enum SideDrawType
    {
        ArtDraw,
        AllOff,
    }

    [Serializable]
    public class VictoryGuestSupporter
    {
        public string guestAssetName = null;
        public string victorySkillName = null;
        public Vector3 position;
        public VictoryGuestPopMode popMode = VictoryGuestPopMode.None;
        public float popDelayTime = 0f;
        public float scale = 1f;
    }

    public enum VictoryGuestPopMode
    {
        None,
        FadeIn,
    }
    #endregion

    #region Fields
    public string ResultBgmName = "P_BGM_Result";
    public float ResultBgmVolume = 0.5f;
    public NorvaLix.BattleStageType battleStageType;
    public BriterenBGManager bgManager;
    public string customStageACoinAssetPath = string.Empty;
    public string customStageBCoinAssetPath = string.Empty;
    [SerializeField]
    private List<string> customStageItemAssetPaths = new List<string>();
    /// <summary>
    /// One stage per wave, in wave order. Indexes here are zero-based, but Awake gives each stage a
    /// one-based myWaveNumber.
    /// </summary>
    public GoeStage2[] waveStages;
    public BriterenCameraParticle[] cameraParticles;
    [NonSerialized]
    private List<Camera> cameraParticleCameras;
    public SideDrawType sideDrawType = SideDrawType.ArtDraw;
    public StageMaterialType stageMaterialType;
    public BriterenStageChangeMaterial[] changeMaterialInfos;
    public BriterenStageObjectChanger[] changeObjectInfos;
    public GameObject[] customDropItemPrefabs;
    public bool waitAllPlayerActionForGimmickTurn = false;
    public VictoryGuestSupporter[] victoryGuestSupporters = null;
    public float victoryGuestWaitTime = 0f;
    /// <summary>
    /// True while a background tint is shown or tweening. Update only pushes tint values while this
    /// is set, and clears it once the value settles at zero.
    /// </summary>
    [NonSerialized]
    private bool isBgChange = false;
    [NonSerialized]
    private int nowBgId = 0;
    [NonSerialized]
    private GoeAvatarManager.BgShaderType nowBgShaderType = GoeAvatarManager.BgShaderType.Light;
    [NonSerialized]
    private float nowBgChangeValue = 0f;
    [NonSerialized]
    private float oldBgChangeValue = 0f;

    /// <summary>
    /// The queued change waits here while the previous shader type fades out. Update starts it when
    /// the value reaches zero.
    /// </summary>
    [NonSerialized]
    private bool isNextBgChange = false;
    [NonSerialized]
    private int nextBgId = 0;
    [NonSerialized]
    private GoeAvatarManager.BgShaderType nextBgShaderType = GoeAvatarManager.BgShaderType.Light;
    [NonSerialized]
    private float nextBgValue = 0f;
    [NonSerialized]
    private float nextBgAnimeTime = 0f;
    [NonSerialized]
    private float nextBgDelayTime = 0f;
    [NonSerialized]
    private iTween.EaseType nextBgEaseType;
    [NonSerialized]
    private Color nextBgColor;
    /// <summary>
    /// Current tween target for the background color. It is written directly by an immediate change
    /// or by iTween through updateBgColor(Color).
    /// </summary>
    public Color bgColor = Color.white;
    private Color oldBgColor = Color.white;

    [NonSerialized]
    private Color endBgColor = Color.white;
    #endregion

    public GoeWaveStageExtensionData WaveStageExtensionData { get; private set; }

    #region MonoBehaviour Functions
    protected override void Awake()
    {
        base.Awake();

        // The stage always ends up with a GoeWaveStageExtensionData. If none is attached, one is
        // added and then fetched again.
        WaveStageExtensionData = GetComponent<GoeWaveStageExtensionData>();
        if (WaveStageExtensionData == null)
        {
            gameObject.AddComponent<GoeWaveStageExtensionData>();
            WaveStageExtensionData = GetComponent<GoeWaveStageExtensionData>();
        }

        if (waveStages != null)
        {
            for (int i = 0; i < waveStages.Length; ++i)
            {
                // Waves are numbered from 1, so waveStages[0] gets 1.
                waveStages[i].myWaveNumber = i + 1;
                waveStages[i].SetCustomProbAssetPath(customStageACoinAssetPath, customStageBCoinAssetPath, customStageItemAssetPaths);
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        updateBgColor();
    }
    #endregion

    #region AssetBundle
    /// <summary>
    /// Editor-time collection of child components. changeStageMaterial can only swap renderers that
    /// were gathered here.
    /// </summary>
    protected override void editorSetup()
    {
        bgManager = gameObject.GetComponentInChildren<BriterenBGManager>();
        cameraParticles = gameObject.GetComponentsInChildren<BriterenCameraParticle>();

        base.editorSetup();

        changeObjectInfos = gameObject.GetComponentsInChildren<BriterenStageObjectChanger>();

        var renderers = gameObject.GetComponentsInChildren<Renderer>();
        if (changeMaterialInfos != null)
        {
            foreach (var changeMaterialInfo in changeMaterialInfos)
            {
                if (changeMaterialInfo != null)
                {
                    Material mapMaterial = null;

                    // Renderers are matched by the Normal material, so only renderers still using
                    // the Normal material when this runs are recorded. A null materialNormal
                    // matches nothing.
                    mapMaterial = changeMaterialInfo.materialNormal;

                    int cnt = 0;
                    foreach (var renderer in renderers)
                    {
                        if (renderer && renderer.sharedMaterial == mapMaterial && mapMaterial != null)
                        {
                            cnt += 1;
                        }
                    }

                    // A first pass counts the matches and a second fills an array of exactly that
                    // size. If nothing matches, stageRenderers becomes null, and
                    // changeStageMaterial then skips the entry.
                    if (cnt > 0)
                    {
                        changeMaterialInfo.stageRenderers = new Renderer[cnt];
                        int j = 0;
                        foreach (var renderer in renderers)
                        {
                            if (renderer && renderer.sharedMaterial == mapMaterial && mapMaterial != null)
                            {
                                changeMaterialInfo.stageRenderers[j] = renderer;
                                ++j;
                            }
                        }
                    }
                    else
                    {
                        changeMaterialInfo.stageRenderers = null;
                    }

                }
            }
        }
    }

    protected override void getAssetBundleNames(ArrayList abnames)
    {
        // The dictionary's keys remove duplicate bundle names across waves. For example, two waves
        // that both list the same bundle contribute it once.
        var hashAssets = new Dictionary<string, int>();

        if (waveStages != null)
        {
            foreach (var ws in waveStages)
            {
                if (ws == null)
                {
                    continue;
                }

                var ae = new ArrayList();
                ws.GetAssetBundleList(ae);
                foreach (string s in ae)
                {
                    hashAssets[s] = 1;
                }
            }
        }

        foreach (string k in hashAssets.Keys)
        {
            abnames.Add(k);
        }

        // The coin paths are added as they are, without the empty check that the item paths below
        // get.
        abnames.Add(customStageACoinAssetPath);
        abnames.Add(customStageBCoinAssetPath);

        for (int i = 0; i < customStageItemAssetPaths.Count; i++)
        {
            if (!string.IsNullOrEmpty(customStageItemAssetPaths[i]))
            {
                abnames.Add(customStageItemAssetPaths[i]);
            }
        }

        // Load Guest
        if (victoryGuestSupporters != null)
        {
            foreach (var vgs in victoryGuestSupporters)
            {
                // Each guest contributes both its asset and its victory skill name.
                abnames.Add(vgs.guestAssetName);
                abnames.Add(vgs.victorySkillName);
            }
        }
    }
    #endregion

    /// <summary>
    /// 指定ウェーブのステージスクリプトを得る
    /// </summary>
    /// <param name="waveIndex"></param>
    /// <returns></returns>
    public GoeStage2 GetStageScr(int waveIndex)
    {
        // Index is zero-based and not range-checked here.
        return waveStages[waveIndex];
    }

    /// <summary>
    /// ウェーブの数を得る
    /// </summary>
    /// <returns></returns>
    public int GetWaveCount()
    {
        if (waveStages == null)
        {
            return 0;
        }


        return waveStages.Length;
    }

    /// <summary>
    /// 指定ウェーブを有効にする
    /// </summary>
    /// <param name="waveIndex"></param>
    public virtual void ActiveWave(int waveIndex, NorvaLix.BattleRankType rankType)
    {
        if (waveStages == null)
        {
            return;
        }

        // Only the active wave and its two neighbours can draw. For example, with 5 waves and
        // waveIndex 2: waves 0 and 4 are AllOff, 2 is AllOn, and 1 and 3 follow sideDrawType
        // (ArtOnly for ArtDraw).
        for (int i = 0; i < waveStages.Length; ++i)
        {
            if (i < waveIndex - 1 || i > waveIndex + 1)
            {
                waveStages[i].SetStageMode(GoeStage2.StageMode.AllOff);
            }
            else if (i == waveIndex)
            {
                waveStages[i].SetStageMode(GoeStage2.StageMode.AllOn);
            }
            else if (sideDrawType == SideDrawType.ArtDraw)
            {
                waveStages[i].SetStageMode(GoeStage2.StageMode.ArtOnly);
            }
            else if (sideDrawType == SideDrawType.AllOff)
            {
                waveStages[i].SetStageMode(GoeStage2.StageMode.AllOff);
            }
        }

        // Rank-dependent objects are refreshed on every wave switch, not only when the rank is
        // set.
        ChangeStageObject(rankType);
    }

    /// <summary>
    /// 召喚船を有効にする
    /// </summary>
    /// <param name="waveIndex"></param>
    public void DispExShip(int waveIndex)
    {
        if (waveIndex >= GetWaveCount())
        {
            return;
        }

        // The ship is shown only when side waves are drawn as art. In AllOff mode the call does
        // nothing.
        if (sideDrawType == SideDrawType.ArtDraw)
        {
            waveStages[waveIndex].DispShip(true);
        }
    }

    /// <summary>
    /// 全ての敵のアセットをプリロドする
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator PreLoadingAllEnemyAssets()
    {
        // All waves fill one shared list, and the dictionary keys then remove duplicate enemy
        // asset paths.
        var asset2cnt = new Dictionary<string, int>();

        if (waveStages != null)
        {
            var ae = new ArrayList();
            foreach (var st in waveStages)
            {
                st.GetLoadingEnemyAssets(ae);
            }
            foreach (string s in ae)
            {
                asset2cnt[s] = 1;
            }
        }

        if (asset2cnt.Count > 0)
        {
            // Every load is started before any wait, so bundles load together. The second loop
            // then yields a frame at a time until each one is done.
            foreach (var assetPath in asset2cnt.Keys)
            {
                BriterenPatchManager.Instance.LoadAssetBundleObject(gameObject, assetPath, false);
            }
            foreach (var assetPath in asset2cnt.Keys)
            {
                while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(assetPath))
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// カメラパーティクル有効にする
    /// </summary>
    public virtual void SetCameraParticle(int cameraParticleID)
    {
        // At most one ID is active: particles with a matching particleID play, and all others are
        // stopped.
        if (cameraParticles != null)
        {
            for (int i = 0; i < cameraParticles.Length; i++)
            {
                BriterenCameraParticle particle = cameraParticles[i];
                if (particle)
                {
                    if (particle.particleID == cameraParticleID)
                    {
                        particle.Play();
                    }
                    else
                    {
                        particle.Stop();
                    }
                }
            }
        }
    }
    public virtual void ResetCameraParticle()
    {
        if (cameraParticles != null)
        {
            for (int i = 0; i < cameraParticles.Length; i++)
            {
                BriterenCameraParticle particle = cameraParticles[i];
                if (particle)
                {
                    particle.Stop();
                }
            }
        }
    }

    public virtual void SetBattleRank(NorvaLix.BattleRankType rankType)
    {
        // Normal and Technical map straight across. Any other rank uses the Ultimate materials.
        if (rankType == NorvaLix.BattleRankType.Normal)
        {
            changeStageMaterial(StageMaterialType.Normal);
        }
        else if (rankType == NorvaLix.BattleRankType.Technical)
        {
            changeStageMaterial(StageMaterialType.Technical);
        }
        else
        {
            changeStageMaterial(StageMaterialType.Ultimate);
        }

        ChangeStageObject(rankType);
    }

    /// <summary>
    /// カスタムドロップアイテムに設定されたプレハブを取得
    /// </summary>
    public GameObject GetCustomDropItemPrefab(int index)
    {
        // Returns null when no prefabs are configured or the index is past the end.
        if (customDropItemPrefabs != null && index < customDropItemPrefabs.Length)
            return customDropItemPrefabs[index];
        return null;
    }

    /// <summary>
    /// ステージアイテムの名前を取得
    /// </summary>
    /// <param name="itemType">アイテムID</param>
    /// <returns></returns>
    public string GetItemAssetName(NorvaLix.StageItem itemType)
    {
        // A custom path on this stage takes priority. An empty result falls back to the manager's
        // default path for the item, if the manager exists.
        string itemAssetPath = GetCustomStageItemAssetPath(itemType);
        if (string.IsNullOrEmpty(itemAssetPath) && NorvaLixManager.Instance != null)
        {
            itemAssetPath = NorvaLixManager.Instance.GetStageItemAssetPath(itemType);
        }
        return itemAssetPath;
    }

    public List<Camera> GetCameraParticleCameras()
    {
        // Built only on the first call. Null particles and particles with no parent Camera are
        // skipped, and a camera shared by several particles is listed once.
        if (cameraParticleCameras == null)
        {
            cameraParticleCameras = new List<Camera>();
            if (cameraParticles != null)
            {
                for (int i = 0; i < cameraParticles.Length; i++)
                {
                    BriterenCameraParticle particle = cameraParticles[i];
                    if (particle != null)
                    {
                        Camera cam = particle.GetComponentInParent<Camera>();
                        if (cam != null && !cameraParticleCameras.Contains(cam))
                        {
                            cameraParticleCameras.Add(cam);
                        }
                    }
                }
            }
        }
        return cameraParticleCameras;
    }

    public void SetCameraParticleCameraVisible(bool sw)
    {
        List<Camera> cams = GetCameraParticleCameras();
        for (int i = 0; i < cams.Count; i++)
        {
            cams[i].enabled = sw;
        }
    }

    /// <summary>
    /// Empty virtual hook that subclasses override. The coroutine ends at once.
    /// </summary>
    public virtual IEnumerator StartInitStage(int waveIndex)
    {
        yield break;
    }

    public virtual void StartNextWave(int waveIndex)
    {

    }

    public virtual IEnumerator StartBattle(int waveIndex)
    {
        yield break;
    }

    /// <summary>
    /// ターン開始時の動きを開始する
    /// </summary>
    public virtual IEnumerator StartGimmickTurn(int battleTurn, int nowWaveIndex)
    {
        // The wave index must be in range and the wave must have gimmicks. Otherwise the turn ends
        // immediately.
        if (waveStages != null && 
            nowWaveIndex >= 0 && nowWaveIndex < waveStages.Length &&
            waveStages[nowWaveIndex].myGimmicks != null )
        {
            for (int i = 0; i < waveStages[nowWaveIndex].myGimmicks.Length; i++)
            {
                // Gimmicks run one after another: each gimmick's turn coroutine must finish before
                // the next starts.
                yield return StartCoroutine(waveStages[nowWaveIndex].myGimmicks[i].WaitForUpdatingByGimmickTurn());
            }
        }
        yield break;
    }


    public virtual void Resume(System.Collections.Hashtable ht)
    {
    }

    public virtual void Recovery(Hashtable ht)
    {
    }

    public virtual void RecoveryFix()
    {
    }

    #region protected functions
    protected void changeStageMaterial(StageMaterialType stType)
    {
        // The chosen type is stored in the serialized field even when entries have no material for
        // it.
        stageMaterialType = stType;

        for (int i = 0; i < changeMaterialInfos.Length; ++i)
        {
            var changeMaterialInfo = changeMaterialInfos[i];
            if (changeMaterialInfo != null)
            {
                Material nextMaterial = null;
                switch (stageMaterialType)
                {
                    case StageMaterialType.Normal:
                        nextMaterial = changeMaterialInfo.materialNormal;
                        break;
                    case StageMaterialType.Technical:
                        nextMaterial = changeMaterialInfo.materialTechnical;
                        break;
                    case StageMaterialType.Ultimate:
                        // Ultimate falls back to the Technical material when no Ultimate one is
                        // set.
                        nextMaterial = changeMaterialInfo.materialUltimate;
                        if (nextMaterial == null)
                        {
                            nextMaterial = changeMaterialInfo.materialTechnical;
                        }
                        break;
                    default:
                        break;
                }

                // Entries without a material for this type keep whatever their renderers currently
                // show.
                if (nextMaterial == null)
                {
                    continue;
                }

                if (changeMaterialInfo.stageRenderers != null && nextMaterial != null)
                {
                    for (int j = 0; j < changeMaterialInfo.stageRenderers.Length; ++j)
                    {
                        Renderer renderer = changeMaterialInfo.stageRenderers[j];
                        if (renderer)
                        {
                            // Only renderers recorded by editorSetup are changed, and a material
                            // is assigned only when it differs.
                            if (renderer.sharedMaterial != nextMaterial)
                            {
                                renderer.sharedMaterial = nextMaterial;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each changer decides for itself what to show for the given rank.
    /// </summary>
    public void ChangeStageObject(NorvaLix.BattleRankType rankType)
    {
        if (changeObjectInfos != null)
        {
            for (int i = 0; i < changeObjectInfos.Length; ++i)
            {
                BriterenStageObjectChanger changer = changeObjectInfos[i];
                if (changer)
                {
                    changer.Disp(rankType);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Time stop is forwarded to the BG manager and then to every non-null wave. EndTimeStop
    /// mirrors it.
    /// </summary>
    public void StartTimeStop()
    {
        if (bgManager != null)
        {
            bgManager.StartTimeStop();
        }

        if (waveStages != null)
        {
            for (int i = 0; i < waveStages.Length; i++)
            {
                GoeStage2 st = waveStages[i];
                if (st != null)
                {
                    st.StartTimeStop();
                }
            }
        }
    }

    public void EndTimeStop()
    {
        if (bgManager != null)
        {
            bgManager.EndTimeStop();
        }

        if (waveStages != null)
        {
            for (int i = 0; i < waveStages.Length; i++)
            {
                GoeStage2 st = waveStages[i];
                if (st != null)
                {
                    st.EndTimeStop();
                }
            }
        }
    }

    public void SetBgParticle(bool sw)
    {
        // The camera particles are switched through the manager, and each wave's own particles are
        // switched here.
        if (NorvaLixManager.Instance != null)
        {
            NorvaLixManager.Instance.PlayCameraParticle(sw);
        }

        if (waveStages != null)
        {
            for (int i = 0; i < waveStages.Length; i++)
            {
                GoeStage2 st = waveStages[i];
                if (st != null)
                {
                    st.PlayWaveParticle(sw);
                }
            }
        }
    }

    #region BG Alpha Animation
    public void StartBgValueAnimation(int id, GoeAvatarManager.BgShaderType shaderType, float value, float time, Color col, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        // A direct re-tween is allowed when nothing is showing or the shader type is unchanged.
        // Otherwise the current tint must first fade out.
        if (!isBgChange || (isBgChange && nowBgShaderType == shaderType))
        {
            // 綺麗に表示できていない場合は指定の値に変化させる
            nowBgShaderType = shaderType;
            nowBgId = id;
            // The running tweens are stopped by name so the new ones start from the present value
            // and color.
            iTween.StopByName(gameObject, "BgAlpha");
			iTween.StopByName(gameObject, "BgColor");
            // A time under 0.01 with a delay under 0.001 counts as immediate. The fields are set,
            // and Update pushes them on its next run.
            if (time < 0.01f && delay < 0.001f)
            {
                // 即変更
                nowBgChangeValue = value;
                bgColor = col;
            }
            else
            {
                // iTween reports each step of the value and the color to the named methods, which
                // write the fields that Update reads.
                iTween.ValueTo(gameObject, iTween.Hash("name", "BgAlpha", "from", nowBgChangeValue, "to", value, "time", time, "delay", delay, "easetype", easeType, "onupdate", "updateBgValue"));
                iTween.ValueTo(gameObject, iTween.Hash("name", "BgColor", "from", bgColor, "to", col, "time", time, "delay", delay, "easetype", easeType, "onupdate", "updateBgColor"));
            }
            isNextBgChange = false;
        }
        else
        {
            // ０に変化させてから指定の値に変化させる
            nowBgId = id;
            // The old tint fades to 0 and white over 0.2 seconds. The new request is stored and
            // started by updateBgColor once the value reaches zero.
            var terminateTime = 0.2f;

            iTween.StopByName(gameObject, "BgAlpha");
            iTween.StopByName(gameObject, "BgColor");
            iTween.ValueTo(gameObject, iTween.Hash("name", "BgAlpha", "from", nowBgChangeValue, "to", 0f, "time", terminateTime, "easetype", iTween.EaseType.linear, "onupdate", "updateBgValue"));
            iTween.ValueTo(gameObject, iTween.Hash("name", "BgColor", "from", bgColor, "to", Color.white, "time", terminateTime, "easetype", iTween.EaseType.linear, "onupdate", "updateBgColor"));
            isNextBgChange = true;
            nextBgId = id;
            nextBgShaderType = shaderType;
            nextBgValue = value;
            nextBgAnimeTime = time;
            // The fade time counts toward the requested delay. For example, a delay of 0.5 leaves
            // 0.3 after the fade, and a delay of 0.1 leaves 0.
            nextBgDelayTime = Mathf.Max(0f, delay - terminateTime);
            nextBgEaseType = easeType;
            nextBgColor = col;
        }

        // Set in both branches so Update starts pushing values right away.
        isBgChange = true;
    }

    /// <summary>
    /// Ends the tint only if it was started with the same id, so a newer animation is not cut off
    /// by an older caller.
    /// </summary>
    public void EndBgValueAnimation(int id, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        if (!isBgChange)
        {
            // すでに変化していなければ処理しない
            return;
        }

        if (nowBgId != id)
        {
            // 終了指定IDと現在のBGのIDが異なるので処理しない
            return;
        }

        EndBgValueAnimation(time, delay, easeType);
    }

    public void EndBgValueAnimation(float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        if (!isBgChange)
        {
            // すでに変化していなければ処理しない
            return;
        }

        // Fades the value to 0 and the color to white, either at once or by tween. Any queued
        // change is dropped.
        iTween.StopByName(gameObject, "BgAlpha");
		iTween.StopByName(gameObject, "BgColor");
        if (time < 0.01f && delay < 0.001f)
        {
            // 即変更
            nowBgChangeValue = 0f;
            bgColor = Color.white;
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("name", "BgAlpha", "from", nowBgChangeValue, "to", 0f, "time", time, "delay", delay, "easetype", easeType, "onupdate", "updateBgValue"));
            iTween.ValueTo(gameObject, iTween.Hash("name", "BgColor", "from", bgColor, "to", Color.white, "time", time, "delay", delay, "easetype", easeType, "onupdate", "updateBgColor"));
        }
        isNextBgChange = false;
        // isBgChange stays true so that Update keeps pushing until the value reaches zero and then
        // clears it. nowBgId is reset so no id matches any more.
        isBgChange = true;
        nowBgId = 0;
    }

    /// <summary>
    /// Target of the "BgAlpha" tween's onupdate.
    /// </summary>
    private void updateBgValue(float value)
    {
        nowBgChangeValue = value;
    }

    /// <summary>
    /// Target of the "BgColor" tween's onupdate.
    /// </summary>
    private void updateBgColor(Color col)
    {
        bgColor = col;
    }

    /// <summary>
    /// Runs every frame from Update and pushes the tweened tint to the BG manager and every wave.
    /// </summary>
    private void updateBgColor()
    {
        if (!isBgChange)
        {
            return;
        }

        if (waveStages == null)
        {
            return;
        }

        // The Ambient type sets the global shader color every frame, before the unchanged-value
        // check, so color-only changes still reach shaders.
        if (nowBgShaderType == GoeAvatarManager.BgShaderType.Ambient)
        {
            Shader.SetGlobalColor("_BgCol", bgColor);
        }

        // Unless the type is Ambient, nothing is pushed while the value has not moved since the
        // last push.
        if (oldBgChangeValue == nowBgChangeValue)
        {
            return;
        }

        var isMainSet = false;

        // Only the Light shader type asks the receivers to set their main value.
        if (nowBgShaderType == GoeAvatarManager.BgShaderType.Light)
        {
            isMainSet = true;
        }

        if (bgManager != null)
        {
            bgManager.UpdateBgColor(nowBgShaderType, nowBgChangeValue, bgColor, isMainSet);
        }

        for (int i = 0; i < waveStages.Length; ++i)
        {
            var stage = waveStages[i];
            if (stage != null)
            {
                stage.UpdateBgColor(nowBgShaderType, nowBgChangeValue, bgColor, isMainSet);
            }
        }

        oldBgChangeValue = nowBgChangeValue;
        // Once the value settles at zero, the change is over. Any queued change is started (the
        // first branch applies, because isBgChange is now false), and then the queue is cleared.
        if (Mathf.Approximately(nowBgChangeValue, 0f))
        {
            nowBgChangeValue = 0f;
            oldBgChangeValue = 0f;
            isBgChange = false;
            if (isNextBgChange)
            {
                StartBgValueAnimation(nextBgId, nextBgShaderType, nextBgValue, nextBgAnimeTime, nextBgColor, nextBgDelayTime, nextBgEaseType);
                isNextBgChange = false;
                nextBgValue = 0f;
                nextBgAnimeTime = 0f;
                nextBgDelayTime = 0f;
                nextBgEaseType = iTween.EaseType.linear;
                nextBgColor = Color.white;

            }
        }
    }

    #endregion

    #region AutoNPC
    /// <summary>
    /// Returns null; BriterenWaveStageWithAutoNPC overrides it to spawn helpers.
    /// </summary>
    public virtual BriterenAutoNPCController CreateAutoNPC(KeyValuePair<NorvaLixController2, string> notice, float positionZ)
    {
        return null;
    }
    #endregion

    public void SkipAnimationForNextWave(int waveIndex)
    {
        // Only stages that are BriterenStage3 can cancel their next-wave animation; others are left
        // alone.
        if (waveStages == null || waveIndex >= waveStages.Length || waveIndex < 0)
        {
            return;
        }
        GoeStage3 stage = waveStages[waveIndex] as GoeStage3;
        if (stage == null)
        {
            return;
        }

        stage.CancelAnimationForNextWave();
    }

    public virtual void NotifyBattleContinue()
    {
    }

    /// <summary>
    /// The item enum value is used directly as a list index. For example, an item whose value is 2
    /// reads customStageItemAssetPaths[2]. Values outside the list return an empty string.
    /// </summary>
    public string GetCustomStageItemAssetPath(NorvaLix.StageItem stageItemType)
    {
        var nStageItemType = (int)stageItemType;
        if (nStageItemType >= 0 && nStageItemType < customStageItemAssetPaths.Count)
        {
            return customStageItemAssetPaths[nStageItemType];
        }
        else
        {
            return string.Empty;
        }
    }

}
