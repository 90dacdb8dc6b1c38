/*
 * Stress-tests the patch manager by loading random bundles from the patch list in loadingMaxCount
 * parallel loops. Each loop loads one bundle, holds it for assetBundleDestroyTime and releases it
 * before picking the next. Start caps the frame rate and runs startAging, which waits for the
 * patch list, copies its keys, can start hash checks and launches the loops. It then calls
 * Resources.UnloadUnusedAssets every 10 s for good. All loops share the counters shown in the
 * GUIText fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoePatchAging : MonoBehaviour
{
    public float md5HashLoopTime = 2.0f;
    /// <summary>
    /// The number of loading loops started together; with 10, up to ten bundles are loading or held
    /// at once.
    /// </summary>
    public int loadingMaxCount = 10;
    public float assetBundleDestroyTime = 5.0f;

    List<string> patchList = new List<string>();
    public bool checkMD5Hash = true;

    public int md5HashCount;
    public int assetBundleLoadCount;
    public int assetBundleCompleteCount;

    public GUIText text1;
    public GUIText text2;
    public GUIText text3;
    public GUIText text4;
    public GUIText text5;

    void Start()
    {
        this.md5HashCount = 0;
        this.assetBundleLoadCount = 0;
        this.assetBundleCompleteCount = 0;

        Application.targetFrameRate = 40;

        StartCoroutine(this.startAging());
    }

    IEnumerator startAging()
    {
        Debug.Log("Loading version_info.txt");

        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());

        foreach (string assetPath in BriterenPatchManager.Instance.file2version.Keys)
        {
            this.patchList.Add(assetPath);
        }

        if (checkMD5Hash)
        {
            StartCoroutine(this.startCheckMD5hash());
        }

        // These coroutines are not yielded on, so all of them run at the same time.
        for (int i = 0; i < this.loadingMaxCount; i++)
        {
            StartCoroutine(this.startLoading());
        }

        // 定期的に未使用アセットを自動アンロード
        while (true)
        {
            yield return new WaitForSeconds(10f);
            Resources.UnloadUnusedAssets();
        }
    }

    IEnumerator startCheckMD5hash()
    {
        while (true)
        {
            BriterenPatchManager.Instance.CheckHashList();

            yield return new WaitForSeconds(this.md5HashLoopTime);
            this.md5HashCount++;

            if (text1)
            {
                text1.text = "" + this.md5HashCount;
            }
            if (text4)
            {
                text4.text = "" + BriterenPatchManager.Instance.GetTotalDownloadCount();
            }
            if (text5)
            {
                text5.text = "" + BriterenPatchManager.Instance.GetCompleteDownloadCount();
            }
        }
    }

    IEnumerator startLoading()
    {
        while (true)
        {
            // The int overload leaves out the upper bound, so the index runs from 0 to Count - 1;
            // several loops can pick the same path at once.
            int index = Random.Range(0, this.patchList.Count);
            string assetPath = this.patchList[index];

            yield return StartCoroutine(startLoadAssetBundle(assetPath));
        }
    }

    IEnumerator startLoadAssetBundle(string assetPath)
    {
        // Every loop shares these counters; Unity coroutines run on the main thread, so the
        // increments do not interleave.
        this.assetBundleLoadCount++;

        if (text2)
        {
            text2.text = "" + this.assetBundleLoadCount;
        }

        Debug.Log("loading->" + assetPath);

        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));

        // The difference between the load count and this count is the number of loads still in
        // progress.
        this.assetBundleCompleteCount++;

        if (text3)
        {
            text3.text = "" + this.assetBundleCompleteCount;
        }

        // No CheckAssetBundle result is read here; each path is released after the delay, whatever
        // the load returned.
        yield return new WaitForSeconds(this.assetBundleDestroyTime);

        BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject, assetPath);
    }

}
