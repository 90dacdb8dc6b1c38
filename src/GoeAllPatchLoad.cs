/*
 * Loads every asset bundle in the patch manager's file2version map one at a time, starting at
 * startIndex, and records each one that ends in an error code. Start resets the counters and runs
 * startAging, which waits for the patch list, copies its keys into patchList, can start a
 * hash-check loop alongside, then runs startLoading. startLoading yields on startLoadAssetBundle
 * for each path, so only one bundle is in flight at a time. Each load polls CheckAssetBundle once
 * a frame until it gets a final code, then releases the bundle, and the failures are logged as one
 * block at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeAllPatchLoad : MonoBehaviour
{
    public float md5HashLoopTime = 2.0f;
    public int loadingMaxCount = 10;
    /// <summary>
    /// Seconds a successfully loaded bundle stays held before it is released.
    /// </summary>
    public float assetBundleDestroyTime = 0.1f;
    /// <summary>
    /// Cleanup runs each time the number of paths passed reaches a multiple of this; zero or below
    /// turns it off.
    /// </summary>
    public int unloadUnusedAssetsIntervalCount = 1000;
    public float loadDistance = 0.2f;
    /// <summary>
    /// Each path is appended as its load begins and is never removed here, so the list grows with
    /// every attempt.
    /// </summary>
    public List<string> loadingAssetName = new List<string>();
    /// <summary>
    /// Holds "path:ResultCode" entries for loads that ended in an error code.
    /// </summary>
    public List<string> failedAssetName = new List<string>();

    public bool checkMD5Hash = false;
    /// <summary>
    /// Both Start and startLoading copy this into nowIndex before loading begins.
    /// </summary>
    public int startIndex;

    List<string> patchList = new List<string>();

    /// <summary>
    /// 各種現在カウント
    /// </summary>
    public int nowIndex;
	/// <summary>
	/// Stays 0 until startLoading sets it to patchList.Count.
	/// </summary>
	public int listSize;
    public int md5HashCount;
    public int assetBundleLoadCount;
    public int assetBundleCompleteCount;

    // 表示用GUIText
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

        nowIndex = this.startIndex;
        listSize = 0;
        StartCoroutine(this.startAging());
    }

    IEnumerator startAging()
    {
        Debug.Log("Loading version_info.txt");

        // file2version is read only after this coroutine has finished.
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());

        foreach (string assetPath in BriterenPatchManager.Instance.file2version.Keys)
        {
            this.patchList.Add(assetPath);
        }

        if (text1)
        {	// 総アセット数
            text1.text = "" + this.patchList.Count;
        }

        if (checkMD5Hash)
        {
            // Not yielded on, so the hash checks run alongside the loading and never stop.
            StartCoroutine(this.startCheckMD5hash());
        }

        StartCoroutine(this.startLoading());
    }

    /// <summary>
    /// MD5ハッシュチェックの定期処理
    /// </summary>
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

    /// <summary>
    /// アセットバンドルの読み込み一連の処理
    /// </summary>
    IEnumerator startLoading()
    {
        nowIndex = this.startIndex;
        // The bound is fixed here, so keys added to patchList later are not visited; if startIndex
        // is at or past it, only an empty log and the completion message are printed.
        listSize = this.patchList.Count;

        while (this.nowIndex < this.listSize)
        {
            string assetPath = this.patchList[this.nowIndex];

			// Yielding on the nested coroutine means the next path starts only after this one is
			// fully handled.
			yield return StartCoroutine(startLoadAssetBundle(assetPath));

            this.nowIndex++;

            // 定期的に未使用アセットを自動アンロード
            if (this.unloadUnusedAssetsIntervalCount > 0 &&
                this.nowIndex % this.unloadUnusedAssetsIntervalCount == 0)
            {
                BriterenPatchManager.Instance.Cleanup();
            }
        }

        string logTxt = "";
        foreach (string log in failedAssetName)
        {
            logTxt += log + System.Environment.NewLine;
        }

        Debug.Log(logTxt);

        Debug.Log("完了");
    }

    /// <summary>
    /// アセットバンドルの読み込み一連の処理
    /// </summary>
    IEnumerator startLoadAssetBundle(string assetPath)
    {
        if (text2)
        {	// 現在ロード中のアセット
            text2.text = "" + assetPath;
        }

        this.assetBundleLoadCount++;

        if (text3)
        {	// 読み込み中の数をカウントアップ
            // nowIndex is still this path's index here, so adding 1 shows a 1-based position, for
            // example 1 for index 0.
            text3.text = "" + (this.nowIndex + 1);
        }

        loadingAssetName.Add(assetPath);
        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));

        this.assetBundleCompleteCount++;

        bool wait = true;
        // Pending codes make the loop wait a frame and check again; only Success or an error code
        // ends it.
        while (wait)
        {
            BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundle(assetPath);

            switch (resultCode)
            {
                case BriterenPatchManager.ResultCode.Wait:
                case BriterenPatchManager.ResultCode.Download:
                case BriterenPatchManager.ResultCode.DownloadCollection:
                case BriterenPatchManager.ResultCode.None:
                    yield return new WaitForEndOfFrame();
                    break;

                case BriterenPatchManager.ResultCode.Success:

                    // ここにきた場合は読み込みが完了してます

                    if (text5)
                    {
                        text5.text = "" + resultCode;
                    }

                    wait = false;
                    break;

                case BriterenPatchManager.ResultCode.ErrorUrl:
                case BriterenPatchManager.ResultCode.ErrorTimeOut:
                case BriterenPatchManager.ResultCode.ErrorResource:
                case BriterenPatchManager.ResultCode.ErrorABVersion:
                case BriterenPatchManager.ResultCode.ErrorNoAssetBundle:
                case BriterenPatchManager.ResultCode.ErrorPatchList:
                case BriterenPatchManager.ResultCode.ErrorLoading:
                case BriterenPatchManager.ResultCode.ErrorException:
                    // On error the bundle is released at once, and yield break skips the hold
                    // delay and the second release below.
                    BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject, assetPath);

                    // ここで失敗ログの登録
                    this.failedAssetName.Add(assetPath + ":" + resultCode.ToString());

                    if (text5)
                    {
                        text5.text = "" + resultCode;
                    }

                    wait = false;
                    yield break;
            }
        }

        // On success the bundle is held for one frame plus assetBundleDestroyTime, about 0.1 s by
        // default, before release.
        yield return new WaitForEndOfFrame();

        // アセットバンドル削除
        yield return new WaitForSeconds(this.assetBundleDestroyTime);

        BriterenPatchManager.Instance.ReleaseAssetBundleObject(this.gameObject, assetPath);
    }

}
