/*
 * Runs the evolution effect on its own so it can be checked in a scene. Awake caps the frame rate,
 * and Start launches a coroutine that waits for data tables, icons, font loading and the patch
 * list, then requests two asset bundles and marks the test ready. Test does nothing but log until
 * that flag is set. Once it is, StartTest creates the effect prefab under linkTransform, plays it
 * with the three configured IDs and destroys it when the effect's coroutine finishes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Goe evolution effect test.
/// </summary>
public class GoeEvolutionEffectTest : MonoBehaviour
{
    /// ベースにするサポーター
    public int brfoerSupporterID = 0;

    /// 変化後のサポーター
    public int afterSupporterID = 0;

    /// 素材サポーター
    public int materialID = 0;


    /// 最高フレームレート
    public int maxFps = 40;


    /// 強化合成演出
    public GameObject EvolutionEffectPrefab = null;

    /// 強化合成演出オブジェクト格納
    private GameObject EvolutionEffect = null;


    public Transform linkTransform = null;

    /// テスト準備
    bool testReady = false;




    /// <summary>
    /// 初期化
    /// </summary>
    void Awake ()
    {
        // ready : false
        testReady = false;

        // target frame rate
        Application.targetFrameRate = maxFps;
    }



    /// <summary>
    /// 開始処理
    /// </summary>
    void Start ()
    {
        // 初期設定
        StartCoroutine (this.evolutionEffectTest ());
    }


    /// <summary>
    /// 初期設定
    /// </summary>
    IEnumerator evolutionEffectTest ()
    {
        // The waits run one after another, so each later step starts only after the earlier load
        // reports done.
        yield return new WaitForEndOfFrame ();
        yield return StartCoroutine (GoeDataTableManager.Instance.WaitAllLoading ());

        // Iocn
        yield return StartCoroutine (GoeIconManager2.Instance.WaitInit ());

        // Font
        while (GoeOptionSettings.Instance.LodingFontAsset) { 
            // Polls once per frame while the option settings still report a font asset loading.
            yield return new WaitForEndOfFrame ();
        }

        // Patch
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());

        // must load..
        // P_GUI_Skill
        BriterenPatchManager.Instance.LoadAssetBundle("P_GUI_Skill");

        // P_Common
        BriterenPatchManager.Instance.LoadAssetBundle("P_Common");


        Debug.Log ("Evolution Effect Test Ready!");
        testReady = true;
    }


    /// <summary>
    /// 準備完了チェック
    /// </summary>
    public bool IsReady ()
    {
        return testReady;
    }


    /// <summary>
    /// テストスタート
    /// </summary>
    public void Test ()
    {
        if (IsReady ()) {
            StartCoroutine (StartTest ());
        } else {
            Debug.Log ("no ready..");
        }
    }


    /// <summary>
    /// 開始
    /// </summary>
    public IEnumerator StartTest ()
    {
        // set obj
        EvolutionEffect = Instantiate (EvolutionEffectPrefab);
        Transform t = EvolutionEffect.transform;
        t.parent        = linkTransform;
        // The local transform is reset after parenting, so the effect sits at linkTransform's
        // origin with no rotation and unit scale.
        t.localPosition = new Vector3 (0, 0, 0);
        t.localRotation = Quaternion.identity;
        t.localScale    = Vector3.one;

        GoeEvolutionEffect Scr = EvolutionEffect.GetComponent<GoeEvolutionEffect> ();

        // The test waits here for the whole effect sequence before cleaning up.
        yield return StartCoroutine (Scr.StartEvolutionEffect (brfoerSupporterID, afterSupporterID, materialID));

        // delete 
        t = null;
        Scr = null;
        // The object is destroyed only if it still exists, and the field is cleared either way, so
        // a later run starts without a stale reference.
        if (EvolutionEffect != null) {
            DestroyObject (EvolutionEffect);
        }
        EvolutionEffect = null;
    }
}
