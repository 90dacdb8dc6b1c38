using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads every package named in the patch list one at a time, starting at startIndex, and logs
/// every failed path with its result code when done.
/// </summary>
public class GoeAllPatchLoad : MonoBehaviour
{
    public float md5HashLoopTime = 2.0f;
    public int loadingMaxCount = 10;
    public float assetBundleDestroyTime = 0.1f;
    public int unloadUnusedAssetsIntervalCount = 1000;
    public float loadDistance = 0.2f;
    public List<string> loadingAssetName = new List<string>();
    public List<string> failedAssetName = new List<string>();

    public bool checkMD5Hash = false;
    public int startIndex;

    List<string> patchList = new List<string>();

    /// <summary>
    /// 各種現在カウント
    /// </summary>
    public int nowIndex;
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

        yield return StartCoroutine(GoePatchManager.Instance.WaitLoadPatchList());

        foreach (string assetPath in GoePatchManager.Instance.file2version.Keys)
        {
            this.patchList.Add(assetPath);
        }

        if (text1)
        {	// 総アセット数
            // text1 starts out as the package count, but the hash loop later overwrites it with
            // its own counter.
            text1.text = "" + this.patchList.Count;
        }

        if (checkMD5Hash)
        {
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
            GoePatchManager.Instance.CheckHashList();

            yield return new WaitForSeconds(this.md5HashLoopTime);
            this.md5HashCount++;

            if (text1)
            {
                text1.text = "" + this.md5HashCount;
            }
            if (text4)
            {
                text4.text = "" + GoePatchManager.Instance.GetTotalDownloadCount();
            }
            if (text5)
            {
                text5.text = "" + GoePatchManager.Instance.GetCompleteDownloadCount();
            }
        }
    }

    /// <summary>
    /// アセットバンドルの読み込み一連の処理
    /// </summary>
    IEnumerator startLoading()
    {
        nowIndex = this.startIndex;
        listSize = this.patchList.Count;

        // If startIndex is at or past the list size, nothing loads and only an empty failure log
        // and the finish message are printed.
        while (this.nowIndex < this.listSize)
        {
            string assetPath = this.patchList[this.nowIndex];

			// Each package is loaded and released before the next one starts, so only one is held
			// at a time.
			yield return StartCoroutine(startLoadAssetBundle(assetPath));

            // The index is advanced before the modulo check so the cleanup runs after every full
            // interval; with an interval of 1000 it runs after packages 1000, 2000 and so on.
            this.nowIndex++;

            // 定期的に未使用アセットを自動アンロード
            if (this.unloadUnusedAssetsIntervalCount > 0 &&
                this.nowIndex % this.unloadUnusedAssetsIntervalCount == 0)
            {
                GoePatchManager.Instance.Cleanup();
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
            // Shows a one-based position, so the first package at index 0 displays as 1.
            text3.text = "" + (this.nowIndex + 1);
        }

        loadingAssetName.Add(assetPath);
        yield return StartCoroutine(GoePatchManager.Instance.WaitLoadAssetBundleObject(this.gameObject, assetPath, false));

        this.assetBundleCompleteCount++;

        bool wait = true;
        // Polls once per frame until the manager reports a final success or error state for this
        // path.
        while (wait)
        {
            GoePatchManager.ResultCode resultCode = GoePatchManager.Instance.CheckAssetBundle(assetPath);

            switch (resultCode)
            {
                case GoePatchManager.ResultCode.Wait:
                case GoePatchManager.ResultCode.Download:
                case GoePatchManager.ResultCode.DownloadCollection:
                case GoePatchManager.ResultCode.None:
                    yield return new WaitForEndOfFrame();
                    break;

                case GoePatchManager.ResultCode.Success:

                    // ここにきた場合は読み込みが完了してます

                    if (text5)
                    {
                        text5.text = "" + resultCode;
                    }

                    wait = false;
                    break;

                case GoePatchManager.ResultCode.ErrorUrl:
                case GoePatchManager.ResultCode.ErrorTimeOut:
                case GoePatchManager.ResultCode.ErrorResource:
                case GoePatchManager.ResultCode.ErrorABVersion:
                case GoePatchManager.ResultCode.ErrorNoAssetBundle:
                case GoePatchManager.ResultCode.ErrorPatchList:
                case GoePatchManager.ResultCode.ErrorLoading:
                case GoePatchManager.ResultCode.ErrorException:
                    // On failure the bundle is released here and the coroutine ends at once,
                    // skipping the delayed release at the bottom.
                    GoePatchManager.Instance.ReleaseAssetBundleObject(this.gameObject, assetPath);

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

        // After a success the bundle is kept for one more frame plus assetBundleDestroyTime before
        // it is released.
        yield return new WaitForEndOfFrame();

        // アセットバンドル削除
        yield return new WaitForSeconds(this.assetBundleDestroyTime);

        GoePatchManager.Instance.ReleaseAssetBundleObject(this.gameObject, assetPath);
    }

}
