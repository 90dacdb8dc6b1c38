/*
 * Spawns pooled damage numbers and critical or block markers and tracks them in two lists. Each
 * LateUpdate projects their world positions onto the UI panel through the battle camera.
 * AddDamage, AddCritical and AddBlock hand out rising depths so newer labels draw on top, and
 * AddDamage also reports each hit to the total-damage manager. Labels leave the lists through
 * DelDamage and DelCritical, and DelAllDamage clears both lists. Start and OnDestroy register and
 * clear this instance on NorvaLixManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class NorvaLixDamageManagerGUI : NorvaLixGUIBase
{
    public NorvaLixTotalDamageManagerGUI battleTotalDamageManager;

    public GameObject damagePrefab;
    public GameObject damageNumberPrefab;
    public GameObject criticalPrefab;
    public GameObject overCriticalPrefab;
    public GameObject blockPrefab;

    public Transform panelTransform;

    List<NorvaLixDamageGUI> damageScrs = new List<NorvaLixDamageGUI>();
    List<NorvaLixCriticalGUI> criticalScrs = new List<NorvaLixCriticalGUI>();

    /// <summary>
    /// Base depth: raised by 2 per damage and by 1 per critical or block, so newer labels sort
    /// above older ones.
    /// </summary>
    private int numberDepth;
    /// <summary>
    /// Z given to critical and block markers; damage numbers use 0.
    /// </summary>
    public float criticalPositionZ = -1.0f;

    private bool warmupFlag;


    // Use this for initialization
    void Start()
    {

        //  足し忘れ防止.
        if (NorvaLixManager.Instance)
        {
            NorvaLixManager.Instance.battleDamageManagerGUI = this;
        }

        numberDepth = 0;

    }

    private void OnDestroy()
    {
        //  足し忘れ防止.
        if (NorvaLixManager.Instance)
        {
            NorvaLixManager.Instance.battleDamageManagerGUI = null;
        }
    }

    /// <summary>
    /// Viewport x is centred and scaled by UI height times aspect, and y is scaled by UI height.
    /// For example, viewport (0.75, 0.5) with height 614 and aspect 1.66666 gives about (255.8,
    /// 307).
    /// </summary>
    void LateUpdate()
    {
        if (NorvaLixManager.Instance == null)
        {
            return;
        }

        Goe2DCameraController ccs = NorvaLixManager.Instance.GetCameraScr();

        Camera battlecamera = ccs.GetCamera();

        // Defaults used when there is no scene manager or UI camera.
        float uiHeight = 614;
        if (GoeSceneManager.Instance)
        {
            uiHeight = GoeSceneManager.Instance.uiRoot.manualHeight;
        }
        float aspect = 1.66666f;
        if (myAnchor.uiCamera)
        {
            aspect = myAnchor.uiCamera.aspect;
        }

        if (battlecamera)
		{
			for(int i=0; i<damageScrs.Count; i++)
            {
                NorvaLixDamageGUI damagescr = damageScrs[i];
                if (damagescr)
                {
                    Transform trans = damagescr.myTransform;

                    Vector3 disp = battlecamera.WorldToViewportPoint(damagescr.dispWorldPos);
                    Vector3 pos = new Vector3((disp.x - 0.5f) * uiHeight * aspect, disp.y * uiHeight, 0);

                    trans.localPosition = pos;
				}
			}
			for(int i=0; i<criticalScrs.Count; i++)
			{
				NorvaLixCriticalGUI criticalscr = criticalScrs[i];
				if(criticalscr)
				{
					Transform trans = criticalscr.myTransform;

					Vector3 disp = battlecamera.WorldToViewportPoint(criticalscr.dispWorldPos);
                    Vector3 pos = new Vector3((disp.x - 0.5f) * uiHeight * aspect, disp.y * uiHeight, criticalPositionZ);

                    trans.localPosition = pos;
				}
			}
		}

    }


    /// <summary>
    /// For example, numberDepth 4 with attributeDamage 10 gives the digits depth 104 and a critical
    /// marker 105, and the next call starts from 6.
    /// </summary>
    public void AddDamage(NorvaLixController2 assailant, NorvaLixDamageGUI.DamageType dtype, long damage, long attributeDamage, Vector3 worldPos, GoeCriticalData criticalData, NorvaLixDamageGUI.AnimeType animeTypeDamageGUI = NorvaLixDamageGUI.AnimeType.None)
    {
        int depth = numberDepth;

        if (attributeDamage > 0)
        {
            depth += 100;
        }

        // A null criticalData becomes a NormalAttack default, so no critical styling or marker
        // follows.
        if (criticalData == null)
        {
            criticalData = new GoeCriticalData(0, GoeCriticalData.Type.NormalAttack, false);
        }

        if (damagePrefab)
        {
            GameObject obj = BriterenObjectPoolManager.Instance.Spawn(damagePrefab);
            if (obj)
            {
                NorvaLixDamageGUI scr = obj.GetComponent<NorvaLixDamageGUI>();
                // Copied before Init because the label's coroutine reads it; later SetWarmupFlag
                // calls don't reach labels already spawned.
                scr.SetWarmupFlag(warmupFlag);
                scr.Init(this, dtype, damage, attributeDamage, worldPos, depth, criticalData.IsCriticalAttack(), animeTypeDamageGUI);
                Transform trans = scr.myTransform;
                trans.parent = panelTransform;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                damageScrs.Add(scr);
            }
        }

        
        GameObject criticalObj = null;
        if (criticalData.IsCriticalAttack())
        {
            // Only Critical and OverCritical spawn a marker; other critical types only enlarge the
            // number.
            switch(criticalData.type)
            {
                case GoeCriticalData.Type.Critical:
                    criticalObj = criticalPrefab;
                    break;
                case GoeCriticalData.Type.OverCritical:
                    criticalObj = overCriticalPrefab;
                    break;
            }            
        }

        if (criticalObj)
        {
            GameObject obj = BriterenObjectPoolManager.Instance.Spawn(criticalObj);
            if (obj)
            {
                NorvaLixCriticalGUI scr = obj.GetComponent<NorvaLixCriticalGUI>();
                depth += 1;
                scr.Init(this, worldPos, depth);
                Transform trans = scr.myTransform;
                trans.parent = panelTransform;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                criticalScrs.Add(scr);
            }
        }

        numberDepth += 2;

        if (battleTotalDamageManager != null)
        {
            // Receives the damage as passed, before Init drops its sign.
            battleTotalDamageManager.AddDamagePerHit(assailant, damage, dtype);
        }
    }

    public void AddCritical(Vector3 worldPos)
    {
        int depth = numberDepth;
        if (criticalPrefab)
        {
            GameObject obj = BriterenObjectPoolManager.Instance.Spawn(criticalPrefab);
            if (obj)
            {
                NorvaLixCriticalGUI scr = obj.GetComponent<NorvaLixCriticalGUI>();
                depth += 1;
                scr.Init(this, worldPos, depth);
                Transform trans = scr.myTransform;
                trans.parent = panelTransform;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                criticalScrs.Add(scr);
            }
        }
        // Raised by 1 here because no damage number shares this slot.
        numberDepth += 1;
    }

    public void AddBlock(Vector3 worldPos)
    {
        int depth = numberDepth;
        if (blockPrefab)
        {
            GameObject obj = BriterenObjectPoolManager.Instance.Spawn(blockPrefab);
            if (obj)
            {
                NorvaLixCriticalGUI scr = obj.GetComponent<NorvaLixCriticalGUI>();
                depth += 1;
                scr.Init(this, worldPos, depth);
                Transform trans = scr.myTransform;
                trans.parent = panelTransform;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                criticalScrs.Add(scr);
            }
        }
        numberDepth += 1;
    }

    public void DelDamage(NorvaLixDamageGUI scr)
    {
        damageScrs.Remove(scr);
    }

    public void DelCritical(NorvaLixCriticalGUI scr)
    {
        criticalScrs.Remove(scr);
    }

    /// <summary>
    /// Each pass despawns the first entry without removing it here, so each loop ends only as
    /// entries leave through DelDamage or DelCritical, which OnObjectDespawn calls for damage
    /// labels.
    /// </summary>
    public void DelAllDamage()
    {
        while(damageScrs.Count > 0)
        {
            NorvaLixDamageGUI scr = damageScrs[0];
            BriterenObjectPoolManager.Instance.Despawn(scr.gameObject);
        }
        damageScrs.Clear();
        while (criticalScrs.Count > 0)
        {
            NorvaLixCriticalGUI scr = criticalScrs[0];
            BriterenObjectPoolManager.Instance.Despawn(scr.gameObject);
        }
        criticalScrs.Clear();

        if (battleTotalDamageManager != null)
        {
            battleTotalDamageManager.Hide();
        }
    }

    public void SetWarmupFlag(bool sw)
    {
        warmupFlag = sw;
    }

    /// <summary>
    /// Fills the pool ahead of use: 60 labels, 300 digit sprites, and 3 each of critical and block
    /// markers.
    /// </summary>
    public void PrePoolPrefab()
    {
        if (damagePrefab)
        {
            BriterenObjectPoolManager.Instance.PrePooled(damagePrefab, 60, true);
        }
        if (damageNumberPrefab)
        {
            BriterenObjectPoolManager.Instance.PrePooled(damageNumberPrefab, 300, true);
        }
        if (criticalPrefab)
        {
            BriterenObjectPoolManager.Instance.PrePooled(criticalPrefab, 3, true);
        }
        if (blockPrefab)
        {
            BriterenObjectPoolManager.Instance.PrePooled(blockPrefab, 3, true);
        }
    }
}
