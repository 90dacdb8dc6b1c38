/*
 * Downloads, tracks and releases asset bundles and the objects inside them, addressed as
 * "bundle:object" paths, and decides for each patch file whether it comes from the network or from
 * files shipped in StreamingAssets. Public Load, Wait and Check methods go through
 * loadAssetBundle, which creates one child GameObject holding a BriterenAssetContents per bundle
 * name and records it in req2abc. Callers then poll ResultCode values until loading leaves the
 * in-progress states. The patch list is fetched through the same bundle pipeline, parsed into
 * file2version and file2loc, and then merged with the preinstalled list. A hash file can be
 * compared with a saved value to flag changes or force a restart, and load errors go through
 * automatic retries and then a yes/no dialog whose answer sets isRetryFlag.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorvaLix;

public class BriterenPatchManager : MonoBehaviour {

	/*** error dialog text tableID	2014.10.07 Start ***/
	public enum ErrorTextCode {
		/// <summary>
		/// Each value is a text table ID passed to GoePopUpManager.CreateDialog; DispRetryDialog
		/// maps each error ResultCode to one of the e_Patch entries, and DispRestartDialog uses the
		/// two s_Patch entries.
		/// </summary>
		e_Patch_ErrorDialogTitle					= 2000000000,	// エラー時の題名（共通）
		s_Patch_RestartText							= 2000000080,	// 再起動の文言
		s_Patch_RestartTitle						= 2000000081,	// 再起動
		e_Patch_ErrorUrl							= 2000000800,	// パスの間違い可能性
		e_Patch_ErrorTimeOut						= 2000000801,	// タイムアウト
		e_Patch_ErrorResource						= 2000000802,	// プラットフォーム間違い
		e_Patch_ErrorABVersion						= 2000000803,	// バージョン間違い
		e_Patch_ErrorNoAssetBundle					= 2000000804,	// アセットバンドルが存在しない
		e_Patch_ErrorPatchList						= 2000000805,	// パッチリスト指定エラー
		e_Patch_ErrorLoading						= 2000000806,	// ロードエラー
		e_Patch_ErrorException						= 2000000807,	// 例外エラー
		e_Patch_ErrorUnknown						= 2000000808,	// 不明
	}
	/*** error dialog text tableID	2014.10.07 End ***/	

	private											const	string									PATCH_LIST_FNAME = "version_info.txt";
	/// <summary>
	/// Both patch file names contain no colon, so divideAssetName gives the same bundle name and
	/// object name for them.
	/// </summary>
	private											const	string									PATCH_HASH_FNAME = "version_hash.txt";
	/// <summary>
	/// SaveErrorException sets this PlayerPrefs key to 1, and Awake reads and deletes it on the
	/// next start.
	/// </summary>
	private											const	string									PATCH_EXCEPTION_SAVE_KEY = "patch_exception_code";

	/// <summary>
	/// Chooses which base path GetPlatformPath starts from; EditorDebug builds a file path under
	/// Application.dataPath instead of using one of the fields below.
	/// </summary>
	public											UrlType									urlType = UrlType.Sale;
	/// <summary>
	/// Chooses the "tegra" folder instead of "android" in both GetPlatformPath and GetResourcePath.
	/// </summary>
	public											bool									isTegra = false;
	public											bool									isPc = false;
	/// <summary>
	/// When true, a failed network download of the patch list or hash file does not end the
	/// coroutine; it goes on with the resource list or the hash comparison.
	/// </summary>
	public											bool									noNetworkError;
	
	public											string									SaleUrl = "http://XXX/";
	public											string									AppleStoreUrl = "http://203.0.113.10/KHpatch/KP2/AppleStore/";
	public											string									DebugCompanyUrl = "http://203.0.113.10/KHpatch/KP2/DebugCompany/";
	public											string									BriterenDebugUrl = "http://203.0.113.10/KHpatch/KP2/BriterenDebug/";
	public											string									LocalDebugUrl = "file:///F:/unity/PrincessPunt2/PatchTest/";

	[HideInInspector]public							string									SaleHTTPURL = "http://patch.example/";
	[HideInInspector]public							string									SaleHTTPSURL = "https://patch.example/";

	[HideInInspector]public							string									BriterenHTTPURL = "http://patch-cdn.example/";
	[HideInInspector]public							string									BriterenHTTPSURL = "https://patch-cdn.example/";

	/// <summary>
	/// GetPlatformPath appends only AndroidVersionName or TegraVersionName, and only when urlType
	/// is not EditorDebug.
	/// </summary>
	public											string									AndroidVersionName = string.Empty;
	public											string									IPhoneVersionName = string.Empty;
	public											string									TegraVersionName = string.Empty;
	public											string									WebPlayerVersionName = string.Empty;
	public											string									WindowsVersionName = string.Empty;
	/// <summary>
	/// Polled by callers after LoadPatchList; loadingPatchList sets it to Loading and then to
	/// Success or ErrorEncode.
	/// </summary>
	public											PatchListResult							patchListResult = PatchListResult.Wait;

	/// <summary>
	/// When false, Instance returns null outside play mode, so edit-time code gets no manager
	/// unless BuildMode is set.
	/// </summary>
	public static									bool									BuildMode = false;
	public static BriterenPatchManager							Instance {
															get { 
																if(BuildMode == false){
																	if(Application.isPlaying == false){
																		Debug.Log ("BriterenPatchManager Null!!");
																		return null;
																	}
																}
																// Lazy scene search used only if Awake has not yet
																// set the field or OnDestroy has cleared it.
																if(instance == null){
																	instance = FindObjectOfType(typeof(BriterenPatchManager)) as BriterenPatchManager;
																}
																return instance; 
															}
															}

	/// <summary>
	/// Given in megabytes; Awake converts it to bytes, e.g. 500 * 1024 * 1024 = 524288000. Zero or
	/// a negative value leaves Unity's cache limit unchanged.
	/// </summary>
	public											int										maximumCacheSizeMB = 500;

	/// <summary>
	/// isRetryDialog is true while a retry or restart wait is pending, and the coroutines spin on
	/// it; isRetryFlag is set when a retry is chosen and is cleared in this class only by
	/// AllCancelAndClear.
	/// </summary>
	private											bool									isRetryDialog;
	private											bool									isRetryFlag;

	public											Texture2D								loadProgressTexture;

	public											GameObject								GameRestartNotifyObject;
	public											string									GameRestartNotifyFunctionName;

	public											float									assetCompleteIdolTime = 0.0f;	// アセットロード待機時間 完了後
	public											float									assetObjectCollectionIdolTime = 0.0f;	// アセットロード待機時間 オブジェクトコレクションのみ
	public											float									assetOtherIdolTime = 0.0f;	// アセットロード待機時間 オブジェクトコレクション以外

	public											int										onceDispLayer = 0;

	private static									BriterenPatchManager							instance;

	/// <summary>
	/// Keys are patch file names without extension. A key's presence makes GetPlatformPath and
	/// GetResourcePath append ".csv"; file2loc holds the chosen source for the same keys.
	/// </summary>
	public											Dictionary<string, int>					file2version = new Dictionary<string, int>();
	public											Dictionary<string, PatchLocation>		file2loc = new Dictionary<string, PatchLocation>();
	/// <summary>
	/// Filled from the UnityVersion and MajorVersion entries of the network patch list by
	/// analizeNetworkPatchList.
	/// </summary>
	private											string									networkUnityVersion = "0";
	private											string									networkMajorVersion = "0";
	/// <summary>
	/// Raised and lowered through the Inc/Dec methods and compared with the max fields below to cap
	/// concurrent loads.
	/// </summary>
	private 										int										loadingAssetBundleCount = 0;
	private 										int										loadingAssetBundleObjectCount = 0;
	public											bool									isAssetBundleUnloadTrue = false;
	public 											bool									loadingResourcePatchList = true;
	public 											float									networkTimeOutTime = 20f;

	// ダウンロード数
	public											int										totalDownloadCount = 0;
	public											int										completeDownloadCount = 0;

	// MD5をチェック
	public											bool									enableMD5HashCheck = false;
	/// <summary>
	/// Holds the first hash seen in this run; a later different hash makes loadingPatchHash show
	/// the restart dialog. SetupQueryStringMode also inspects it for an underscore.
	/// </summary>
	public											string									versionMD5 = string.Empty;
	/// <summary>
	/// True when the downloaded hash differs from the one saved under LatestPatchHash, or when none
	/// is saved.
	/// </summary>
	private											bool									changeMD5 = false;

	public											bool									oldQueryString = false;

	public											PatchHashResult							patchHashResult = PatchHashResult.Wait;

	/// <summary>
	/// One entry per bundle name. Entries are added by loadAssetBundle and removed by
	/// unloadAssetBundle or AllCancelAndClear.
	/// </summary>
	private											Dictionary<string, BriterenAssetContents>	req2abc = new Dictionary<string, BriterenAssetContents>();
	/// <summary>
	/// Counts automatic retries since the last dialog; autoRetryCount is how many happen before a
	/// dialog is shown.
	/// </summary>
	private											int										nowAutoRetryCount = 0;
	public											float									networkErrorDummyWaitTime = 5.0f;
	public											int										autoRetryCount = 1;

	// プログレス
	private											Dictionary<string, float>				ab2per = new Dictionary<string, float>();
	private											ArrayList								delProgressNames = new ArrayList();
	public											float									assetDestroyTime = 10f;
	public											float									assetObjectDestroyTime = 10f;

	public											int										maxLoadingAssetBundleCount = 3;
	public											int										maxLoadingAssetBundleObjectCount = 5;

	// 無視ファイル
	private											Dictionary<string, bool>				ignorePathNames = new Dictionary<string, bool>();

	/// <summary>
	/// Output fields of the coroutine analizePatchList(BriterenVersionInfoData), which, as an
	/// iterator, cannot use out parameters.
	/// </summary>
	private											string									analyzeUnityVersion = "0";
	private											string									analyzeMajorVersion = "0";
	private											string									analyzeMD5str = string.Empty;
	private 										Dictionary<string, int>					analyzeF2V = new Dictionary<string, int>();
	private 										Dictionary<string, PatchLocation>		analyzeF2L = new Dictionary<string, PatchLocation>();

	/**** DEBUG SETTING	2014.11.13 Start ****/
	public											bool									systemRetryDialog = true;
	/// <summary>
	/// Forces entries marked Resource or Common in either patch list format to be loaded from the
	/// network.
	/// </summary>
	public											bool									debugNetworkOnly = false;
	public											int										debugAssetBundleCount = 0;
	public											bool									debugDontClearCache = true;
	/**** DEBUG SETTING	2014.11.13 End ****/

	private void Awake()
	{
		// Assigned here so Instance does not need a scene search after this object wakes.
		instance = this;

		// cached
		Caching.compressionEnabled = true;

		// app exception
		bool cacheExceptionCleanup = false;
		// Any exception from PlayerPrefs is swallowed, and the cache cleanup is then skipped.
		try{
			if(PlayerPrefs.HasKey(PATCH_EXCEPTION_SAVE_KEY)){
				int errorCode = PlayerPrefs.GetInt(PATCH_EXCEPTION_SAVE_KEY,0);
				// Only a positive stored code triggers cleanup, but the key is deleted either way,
				// so a recorded exception causes at most one cleanup.
				if(errorCode > 0){
					Debug.Log ("BriterenPatchManager cache exception.");
					cacheExceptionCleanup = true;
				}
				PlayerPrefs.DeleteKey(PATCH_EXCEPTION_SAVE_KEY);
			}
		}catch{
		}
		BriterenAssetContents.ClearMutexFlag();

		// cached
		if(cacheExceptionCleanup == true){
			// Clears Unity's download cache only after an exception was recorded in the previous
			// run.
			bool ret = Caching.CleanCache();
			Debug.Log ("Caching.CleanCache() ->" + ret);
		}

		if(maximumCacheSizeMB > 0){
			Caching.maximumAvailableDiskSpace = maximumCacheSizeMB * 1024 * 1024;
		}

		changeMD5 = false;
	}
	private void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Removes queued progress names here rather than in DelProgress, so ab2per is not changed at
	/// the point where DelProgress is called.
	/// </summary>
	private void Update(){
		// プログレス削除
		if(delProgressNames.Count > 0){
			foreach(string key in delProgressNames){
				if(ab2per.ContainsKey(key)){
					ab2per.Remove(key);
				}
			}
			delProgressNames.Clear();
		}
	}

	public	bool		IsChangeMD5()
	{
		return changeMD5;
	}

	/// <summary>
	/// Starts the patch list load without waiting; poll patchListResult, or use WaitLoadPatchList
	/// to yield until it finishes.
	/// </summary>
	public		void				LoadPatchList()
	{
		StartCoroutine(loadingPatchList());
	}
	public		IEnumerator			WaitLoadPatchList()
	{
		yield return StartCoroutine(loadingPatchList());
	}

	/// <summary>
	/// Ignored paths are matched by exact string. Load, Wait and Check calls for them report
	/// success and never start a load.
	/// </summary>
	public		void				AddIgnoreAssetName(string assetpath)
	{
		if(ignorePathNames.ContainsKey(assetpath) == false){
			ignorePathNames.Add(assetpath, true);
		}
	}

	/// <summary>
	/// obj may be null. If given, it gets a BriterenAssetBundleRequest, and the path is recorded on
	/// it only when the load actually starts. Ignored names return true without touching obj.
	/// </summary>
	public		bool				LoadAssetBundleObject(GameObject obj, string assetname, bool backgroundLoading)
	{
		if(checkIgnoreAssetName(assetname) == true){
			return true;
		}
		BriterenAssetBundleRequest req = null;
		if(obj){
			req = obj.GetComponent<BriterenAssetBundleRequest>();
			if(req == null){
				req = obj.AddComponent<BriterenAssetBundleRequest>();
			}
		}
		if(loadAssetBundleObject(assetname, backgroundLoading) == true){
			if(req){
				req.AddAssetRequest(assetname);
			}
			return true;
		}
		return false;	
	}
	/// <summary>
	/// Checks status at the end of each frame and stops on Success, any error, or None. None is
	/// what CheckAssetBundleObject returns when the bundle or object entry cannot be found.
	/// </summary>
	public		IEnumerator			WaitLoadAssetBundleObject(GameObject obj, string assetpath, bool backgroundLoading)
	{
		if(checkIgnoreAssetName(assetpath) == true){
			yield break;
		}
		bool ret = LoadAssetBundleObject(obj, assetpath, backgroundLoading);
		if(ret == false){
			yield break;
		}
		bool loop = true;
		while(loop == true){
			ResultCode rcode = CheckAssetBundleObject(assetpath);
			switch(rcode){
				case ResultCode.Wait:
				case ResultCode.Download:
				case ResultCode.DownloadCollection:
					yield return new WaitForEndOfFrame();
					break;
				default:
					loop = false;
					break;
			}
		}
	}
	/// <summary>
	/// Unlike the wait loop, this treats None as not done, so an unrequested path never reports
	/// done.
	/// </summary>
	public		bool				IsDoneAssetBundleObject(string assetpath)
	{
		if(checkIgnoreAssetName(assetpath) == true){
			return true;
		}
		ResultCode rcode = CheckAssetBundleObject(assetpath);
		switch(rcode){
			case ResultCode.Wait:
			case ResultCode.Download:
			case ResultCode.DownloadCollection:
			case ResultCode.None:
				return false;
			default:
				break;
		}
		return true;
	}
	/// <summary>
	/// A null object, or one with no request component, counts as done.
	/// </summary>
	public		bool				IsDoneAssetBundleObject(GameObject obj)
	{
		if(obj == null){
			return true;
		}
		BriterenAssetBundleRequest req = obj.GetComponent<BriterenAssetBundleRequest>();
		if(req == null){
			return true;
		}
		return req.IsDone();
	}
	/// <summary>
	/// Splits the path, then reads the object's result from its bundle's contents; gives None if
	/// the bundle or object entry does not exist.
	/// </summary>
	public		ResultCode			CheckAssetBundleObject(string assetpath)
	{
		if(checkIgnoreAssetName(assetpath) == true){
			return ResultCode.Success;
		}
		string assetname, filename;
		divideAssetName(assetpath, out assetname, out filename);
		if(req2abc.ContainsKey(assetname) == true){
			BriterenAssetContents aContents = req2abc[assetname];
			if(aContents){
				GoeAssetObjectContents oContents = aContents.GetAssetObjectContents(filename);
				if(oContents){
					return oContents.resultCode;
				}
			}
		}
		return ResultCode.None;
	}
	public		bool				IsGameObject(string assetpath)
	{
		string assetname, filename;
		divideAssetName(assetpath, out assetname, out filename);
		if(req2abc.ContainsKey(assetname) == true){
			BriterenAssetContents aContents = req2abc[assetname];
			if(aContents){
				GoeAssetObjectContents oContents = aContents.GetAssetObjectContents(filename);
				if(oContents){
					return oContents.isGameObject;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Adds a use reference without returning the object; balance it with ReleaseAssetBundleObject.
	/// </summary>
	public		bool				AddAssetBundleObjectCount(string assetpath)
	{
		string assetname, filename;
		divideAssetName(assetpath, out assetname, out filename);
		if(req2abc.ContainsKey(assetname) == true){
			BriterenAssetContents aContents = req2abc[assetname];
			if(aContents){
				GoeAssetObjectContents oContents = aContents.GetAssetObjectContents(filename);
				if(oContents){
					oContents.AddUseCount();
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Returns null until the object's result is Success. Each non-null return adds one use count
	/// and records the path on obj.
	/// </summary>
	public		UnityEngine.Object			GetAssetBundleObject(GameObject obj, string assetpath)
	{
		BriterenAssetBundleRequest req = null;
		if(obj){
			req = obj.GetComponent<BriterenAssetBundleRequest>();
			if(req == null){
				req = obj.AddComponent<BriterenAssetBundleRequest>();
			}
		}
		UnityEngine.Object ret = getAssetBundleObject(assetpath);
		if(ret && req){
			req.AddAssetRequest(assetpath);
		}
		return ret;
	}
	/// <summary>
	/// Passes noDestroy true, so bundles loaded through this method survive
	/// DestroyAllAssetBundle(false, ...).
	/// </summary>
	public		bool				LoadAssetBundle(string assetname)
	{
		if(checkIgnoreAssetName(assetname) == true){
			return true;
		}
		return loadAssetBundle(assetname, true);
	}
	public		IEnumerator			WaitLoadAssetBundle(string assetname)
	{
		if(checkIgnoreAssetName(assetname) == true){
			yield break;
		}
		bool ret = LoadAssetBundle(assetname);
		if(ret == false){
			yield break;
		}
		bool loop = true;
		while(loop == true){
			ResultCode rcode = CheckAssetBundle(assetname);
			switch(rcode){
				case ResultCode.Wait:
				case ResultCode.Download:
				case ResultCode.DownloadCollection:
					yield return new WaitForEndOfFrame();
					break;
				default:
					loop = false;
					break;
			}
		}
	}
	/// <summary>
	/// Bundle-level status, read from the contents component rather than from any single object.
	/// </summary>
	public		ResultCode			CheckAssetBundle(string assetname)
	{
		if(checkIgnoreAssetName(assetname) == true){
			return ResultCode.Success;
		}
		if(req2abc.ContainsKey(assetname) == true){
			BriterenAssetContents aContents = req2abc[assetname];
			if(aContents){
				return aContents.resultCode;
			}
		}
		return ResultCode.None;
	}
	public		int					GetProgressCount()
	{
		return ab2per.Count;
	}
	/// <summary>
	/// Lowers the object's use count once, then drops the path from obj's request list when obj has
	/// one.
	/// </summary>
	public		void				ReleaseAssetBundleObject(GameObject obj, string assetpath)
	{
		releaseAssetBundleObject(assetpath);
		if(obj){
			BriterenAssetBundleRequest req = obj.GetComponent<BriterenAssetBundleRequest>();
			if(req){
				req.DelAssetRequest(assetpath);
			}
		}
	}
	/// <summary>
	/// Only clears obj's request list through DelAllAssetRequest; it makes no use count change
	/// itself.
	/// </summary>
	public		void				ReleaseAssetBundleObject(GameObject obj)
	{
		BriterenAssetBundleRequest req = obj.GetComponent<BriterenAssetBundleRequest>();
		if(req){
			req.DelAllAssetRequest();
		}
	}
	/// <summary>
	/// Destroys the bundle's child GameObject but keeps its req2abc entry. Once Unity destroys the
	/// component, the Check methods' truth tests on it fail and they return None.
	/// </summary>
	public		void				DestroyAssetBundle(string assetname)
	{
		if(req2abc.ContainsKey(assetname) == true){
			BriterenAssetContents aContents = req2abc[assetname];
			GameObject obj = aContents.gameObject;
			aContents = null;
			GameObject.Destroy(obj);
		}
	}
	/// <summary>
	/// Children are collected first and destroyed afterwards, so the transform is not changed while
	/// it is being enumerated. With allDestroy false, only children whose contents are marked
	/// dontDestroy are kept. Children without a contents component are always destroyed. req2abc is
	/// left untouched.
	/// </summary>
	public		void				DestroyAllAssetBundle(bool allDestroy, bool cleanup)
	{
		ArrayList dellist = new ArrayList();
		foreach(Transform child in transform){
			if(allDestroy == true){
				dellist.Add(child.gameObject);
			}else{
				BriterenAssetContents aContents = child.GetComponent<BriterenAssetContents>();
				if(aContents){
					if(aContents.dontDestroy == false){
						dellist.Add(child.gameObject);
					}
				}else{
					dellist.Add(child.gameObject);
				}
			}
		}
		foreach(GameObject obj in dellist){
			GameObject.Destroy(obj);
		}
		if(cleanup == true){
			Cleanup();
		}
	}
	/// <summary>
	/// Collects, unloads unused assets, and then collects again, so memory freed by the unload can
	/// also be reclaimed.
	/// </summary>
	public		void				Cleanup()
	{
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	public		void				ResetDownloadCount()
	{
		totalDownloadCount = 0;
		completeDownloadCount = 0;
	}
	public		void				AddTotalDownloadCount()
	{
		totalDownloadCount++;
	}
	public		void				AddCompleteDownloadCount()
	{
		completeDownloadCount++;
	}
	public		int					GetTotalDownloadCount()
	{
		return totalDownloadCount;
	}
	public		int					GetCompleteDownloadCount()
	{
		return completeDownloadCount;
	}
	public		void				CheckHashList()
	{
		StartCoroutine(loadingPatchHash());
	}
	public		IEnumerator			WaitCheckHashList()
	{
		yield return StartCoroutine(loadingPatchHash());
	}

	/// <summary>
	/// Returns false only for a null or empty name. An existing entry is never reloaded and can
	/// only be raised to dontDestroy, never lowered. A new entry creates a child GameObject named
	/// after the bundle.
	/// </summary>
	private		bool				loadAssetBundle(string assetname, bool noDestroy)
	{

		if(string.IsNullOrEmpty(assetname) == true){
			return false;
		}

		if(req2abc.ContainsKey(assetname) == true){
			if(noDestroy == true){
				BriterenAssetContents aContents = req2abc[assetname];
				aContents.dontDestroy = true;
			}
		}else{
			GameObject obj = new GameObject(assetname);
			// Parenting under this manager is what lets DestroyAllAssetBundle find every bundle
			// object.
			obj.transform.parent = transform;;
			BriterenAssetContents aContents = obj.AddComponent<BriterenAssetContents>();
			aContents.SetInfo(assetname, noDestroy);
			// The entry is recorded before the load begins, so status checks find it straight
			// away.
			req2abc[assetname] = aContents;
			aContents.LoadAssetBundle();
		}


		return true;
	}
	/// <summary>
	/// Both parts of the path must be non-empty. A path with no colon uses the same string for
	/// bundle and object, e.g. "ui" loads object "ui" from bundle "ui".
	/// </summary>
	private		bool				loadAssetBundleObject(string assetpath, bool backgroundLoading)
	{
		string assetname, filename;
		divideAssetName(assetpath, out assetname, out filename);
		if(string.IsNullOrEmpty(assetname) == true){
			return false;
		}
		if(string.IsNullOrEmpty(filename) == true){
			return false;
		}
		// noDestroy is false here, so loading an object never protects its bundle from
		// DestroyAllAssetBundle(false, ...).
		if(loadAssetBundle(assetname, false) == false){
			Debug.LogError ("loadAssetBundleObject() not found patch list!->" + assetpath);
			return false;
		}
		BriterenAssetContents aContents = req2abc[assetname];
		aContents.LoadAssetObject(filename, backgroundLoading);
		return true;
	}
	/// <summary>
	/// Internal variant used for the patch list and hash file; it skips the ignore list and does
	/// not attach a request component.
	/// </summary>
	private		IEnumerator			waitLoadAssetBundleObject(string assetpath, bool backgroundLoading)
	{
		bool ret = loadAssetBundleObject(assetpath, backgroundLoading);
		if(ret == false){
			yield break;
		}
		bool loop = true;
		while(loop == true){
			ResultCode rcode = CheckAssetBundleObject(assetpath);
			switch(rcode){
				case ResultCode.Wait:
				case ResultCode.Download:
				case ResultCode.DownloadCollection:
					yield return new WaitForEndOfFrame();
					break;
				default:
					loop = false;
					break;
			}
		}
	}

	private		UnityEngine.Object			getAssetBundleObject(string assetpath)
	{
		ResultCode rcode = CheckAssetBundleObject(assetpath);
		if(rcode != ResultCode.Success){
			return null;
		}
		string assetname, filename;
		divideAssetName(assetpath, out assetname, out filename);
		if(req2abc.ContainsKey(assetname) == false){
			return null;
		}
		BriterenAssetContents aContents = req2abc[assetname];
		if(aContents){
			GoeAssetObjectContents oContents = aContents.GetAssetObjectContents(filename);
			if(oContents){
				oContents.AddUseCount();
				return oContents.loadObject;
			}
		}
		return null;
	}
	/// <summary>
	/// Same lookup as getAssetBundleObject but returns the loaded text; it also adds a use count on
	/// success.
	/// </summary>
	private		string				getAssetBundleText(string assetpath)
	{
		ResultCode rcode = CheckAssetBundleObject(assetpath);
		if(rcode != ResultCode.Success){
			return null;
		}
		string assetname, filename;
		divideAssetName(assetpath, out assetname, out filename);
		if(req2abc.ContainsKey(assetname) == false){
			return null;
		}
		BriterenAssetContents aContents = req2abc[assetname];
		if(aContents){
			GoeAssetObjectContents oContents = aContents.GetAssetObjectContents(filename);
			if(oContents){
				oContents.AddUseCount();
				return oContents.loadText;
			}
		}
		return null;
	}
	private		void				releaseAssetBundleObject(string assetpath)
	{
		string assetname, filename;
		divideAssetName(assetpath, out assetname, out filename);
		unloadAssetBundleObject(assetname, filename);
	}
	/// <summary>
	/// Removes only the dictionary entry; the bundle's child GameObject stays under this manager
	/// until it is destroyed.
	/// </summary>
	public		void				unloadAssetBundle(string assetBundleName)
	{
		if(req2abc.ContainsKey(assetBundleName) == true){
			req2abc.Remove(assetBundleName);
		}
	}
	public		void				unloadAssetBundleObject(string aname, string fname)
	{
		if(req2abc.ContainsKey(aname) == true){
			BriterenAssetContents aContents = req2abc[aname];
			if(aContents){
				GoeAssetObjectContents oContents = aContents.GetAssetObjectContents(fname);
				if(oContents){
					oContents.DelUseCount();
				}
			}
		}
	}

	/// <summary>
	/// Stops every coroutine on this behaviour, including pending delProgressDelay calls and any
	/// patch list or hash loads. It then destroys all bundle children, runs Cleanup, and empties
	/// both maps.
	/// </summary>
	public		void				AllCancelAndClear()
	{
		isRetryDialog = false;
		isRetryFlag = false;
		StopAllCoroutines();
		DestroyAllAssetBundle(true, true);
		req2abc.Clear();
		ab2per.Clear();
	}

	/// <summary>
	/// Sends false as the message argument; a missing receiver method raises no error.
	/// </summary>
	public		void				restartGame()
	{
		if(GameRestartNotifyObject && (!string.IsNullOrEmpty(GameRestartNotifyFunctionName))){
			GameRestartNotifyObject.SendMessage(GameRestartNotifyFunctionName, false, SendMessageOptions.DontRequireReceiver);
		}
	}

	public		void				IncLoadingAssetBundleCount()
	{
		loadingAssetBundleCount++;
	}
	public		void				DecLoadingAssetBundleCount()
	{
		loadingAssetBundleCount--;
	}
	public		int					GetLoadingAssetBundleCount()
	{
		return loadingAssetBundleCount;
	}
	/// <summary>
	/// True at or above the limit: with the default of 3, three bundles loading at once counts as
	/// full.
	/// </summary>
	public		bool				IsMaxLoadingAssetBundleCount()
	{
		if(loadingAssetBundleCount >= maxLoadingAssetBundleCount){
			return true;
		}
		return false;
	}	
	public		void				IncLoadingAssetBundleObjectCount()
	{
		loadingAssetBundleObjectCount++;
	}
	public		void				DecLoadingAssetBundleObjectCount()
	{
		loadingAssetBundleObjectCount--;
	}
	public		int					GetLoadingAssetBundleObjectCount()
	{
		return loadingAssetBundleObjectCount;
	}
	public		bool				IsMaxLoadingAssetBundleObjectCount()
	{
		if(loadingAssetBundleObjectCount >= maxLoadingAssetBundleObjectCount){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Builds base + platform folder + version name + "/" + fname, plus ".csv" if fname is a key of
	/// file2version. For example, with Sale, isTegra false, AndroidVersionName "_v2" and a listed
	/// fname "ui", the result is SaleUrl + "android_v2/ui.csv". EditorDebug uses "android_output"
	/// with no version name, and an unknown urlType returns null.
	/// </summary>
	public		string				GetPlatformPath(string fname)
	{
		string		path = null;
		string		outQuery = string.Empty;
		switch(urlType){
		case UrlType.Sale:
			path = SaleUrl;
			break;
		case UrlType.AppleStore:
			path = AppleStoreUrl;
			break;
		case UrlType.DebugCompany:
			path = DebugCompanyUrl;
			break;
		case UrlType.BriterenDebug:
			path = BriterenDebugUrl;
			break;
		case UrlType.LocalDebug:
			path = LocalDebugUrl;
			break;
		case UrlType.EditorDebug:
			path = "file:///" + Application.dataPath + "/Editor/AssetBundle/";
			outQuery = "_output";
			break;
		default:
			return null;
		}
		if(isTegra == true){
			path += "tegra" + outQuery;
			if(urlType != UrlType.EditorDebug){
				path += TegraVersionName;
			}
		}else{
			path += "android" + outQuery;
			if(urlType != UrlType.EditorDebug){
				path += AndroidVersionName;
			}
		}
		path += "/" + fname;
		if(file2version.ContainsKey(fname) == true){
			path += ".csv";
		}
		return path;
	}

	public		string				GetResourcePath(string fname)
	{
		string		path = "PreInstallAssetBundle/";
		if(isTegra == true){
			path += "tegra_output";
		}else{
			path += "android_output";
		}
		path = Application.streamingAssetsPath + "/" + path + "/" + fname;
		if(path.Contains("://") == false){
			path = "file:///" + path;
		}
		if(file2version.ContainsKey(fname) == true){
			path += ".csv";
		}
		return path;
	}

	/// <summary>
	/// True only when CompareTo reports the names equal.
	/// </summary>
	public		bool				ComparePatchListFileName(string fname)
	{
		if(fname.CompareTo(PATCH_LIST_FNAME) == 0){
			return true;
		}
		return false;
	}
	public		bool				ComparePatchHashFileName(string fname)
	{
		if(fname.CompareTo(PATCH_HASH_FNAME) == 0){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Overwrites any earlier value for the same bundle.
	/// </summary>
	public		void				SetProgress(string assetname, float per)
	{
		ab2per[assetname] = per;
	}
	public		void				DelProgress(string assetname)
	{
		StartCoroutine(delProgressDelay(assetname));
	}
	/// <summary>
	/// Waits for the end of the frame before queueing, and Update removes the name on a later
	/// frame, so the entry stays visible for at least the current frame.
	/// </summary>
	private 		IEnumerator		delProgressDelay(string assetname)
	{
		yield return new WaitForEndOfFrame();
		delProgressNames.Add(assetname);
	}

	public		void				DispProgressList()
	{
		foreach(string name in ab2per.Keys){
			Debug.Log ("progress->" + name);
		}
	}

	/// <summary>
	/// Saves at once so the flag is written to disk before any later failure; Awake acts on it at
	/// the next start.
	/// </summary>
	public		void				SaveErrorException()
	{
		PlayerPrefs.SetInt(PATCH_EXCEPTION_SAVE_KEY, 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Waits first until no popup is shown and no other retry wait is pending, but only when
	/// systemRetryDialog is false. Then it either retries automatically or shows the error dialog,
	/// and returns once isRetryDialog is cleared.
	/// </summary>
	public		IEnumerator			DispRetryDialog(ResultCode resultCode)
	{
		if(systemRetryDialog == false){
			while(GoePopUpManager.Instance.DialogManager.isDialog == true)
			{
				yield return new WaitForEndOfFrame();
			}
			while(isRetryDialog == true){
				yield return new WaitForEndOfFrame();
			}
		}

		// Automatic retry: the loop body runs once, after one second, setting isRetryFlag and
		// ending the wait. With autoRetryCount 1, the first error retries automatically, the
		// second shows the dialog, and the third retries automatically again.
		if((autoRetryCount > 0) && (nowAutoRetryCount < autoRetryCount)){
			nowAutoRetryCount++;
			isRetryDialog = true;
			while(isRetryDialog == true){
				yield return new WaitForSeconds(1f);
				isRetryFlag = true;
				isRetryDialog = false;
			}
		}else{
			// Resetting here gives the next error after a dialog its automatic retries again.
			nowAutoRetryCount = 0;
			if(systemRetryDialog == false){
				// Result codes with no matching case keep the e_Patch_ErrorUnknown text.
				int TID = (int)ErrorTextCode.e_Patch_ErrorUnknown;

				switch(resultCode){
				case ResultCode.ErrorUrl:
					TID = (int)ErrorTextCode.e_Patch_ErrorUrl;break;
				case ResultCode.ErrorTimeOut:
					TID = (int)ErrorTextCode.e_Patch_ErrorTimeOut;break;
				case ResultCode.ErrorResource:
					TID = (int)ErrorTextCode.e_Patch_ErrorResource;break;
				case ResultCode.ErrorABVersion:
					TID = (int)ErrorTextCode.e_Patch_ErrorABVersion;break;
				case ResultCode.ErrorNoAssetBundle:
					TID = (int)ErrorTextCode.e_Patch_ErrorNoAssetBundle;break;
				case ResultCode.ErrorPatchList:
					TID = (int)ErrorTextCode.e_Patch_ErrorPatchList;break;
				case ResultCode.ErrorLoading:
					TID = (int)ErrorTextCode.e_Patch_ErrorLoading;break;
				case ResultCode.ErrorException:
					TID = (int)ErrorTextCode.e_Patch_ErrorException;break;
				}

				CallBack.CallBack	cb = new CallBack.CallBack(dialogMessage);
				GoePopUpManager.Instance.CreateDialog(DialogType.YES_NO, cb, TID, (int)ErrorTextCode.e_Patch_ErrorDialogTitle, null);
			}
			// Ends only when dialogMessage gets YES. On NO, restartGame is called and
			// isRetryDialog stays true, so this coroutine keeps waiting.
			isRetryDialog = true;
			while(isRetryDialog == true){
				yield return new WaitForEndOfFrame();
			}
		}
	}
	/// <summary>
	/// Values below 0.01 seconds skip the wait entirely.
	/// </summary>
	public		IEnumerator			RetryDummyWait()
	{
		if(networkErrorDummyWaitTime >= 0.01f){
			yield return new WaitForSeconds(networkErrorDummyWaitTime);
		}
	}
	private		void				dialogMessage(CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		if(Type == CallBackType.YES){
			isRetryFlag = true;
			isRetryDialog = false;
		}else{
			restartGame();
		}
	}
	public		bool				IsRetry()
	{
		return isRetryFlag;
	}

	public		void				SetOldQueryStringFlag(bool sw)
	{
		oldQueryString = sw;
	}
	public		bool				GetOldQueryStringFlag()
	{
		return oldQueryString;
	}
	/// <summary>
	/// Old query string mode is chosen only when versionMD5 contains an underscore; a null, empty
	/// or underscore-free value leaves it off.
	/// </summary>
	public		void				SetupQueryStringMode()
	{
		oldQueryString = false;
		if(versionMD5 == null){
			return;
		}
		if((!string.IsNullOrEmpty(versionMD5)) && (versionMD5.IndexOf('_') >= 0)){
			oldQueryString = true;
			Debug.Log ("setup old query string mode.");
			return;
		}
	}

	/// <summary>
	/// Order: clear maps, load the network list through the bundle pipeline, parse it into
	/// file2version and file2loc, destroy its bundle, then merge the preinstalled list. A network
	/// failure ends with ErrorEncode unless noNetworkError is set; if loadingResourcePatchList is
	/// false, the network list alone gives Success.
	/// </summary>
	private			IEnumerator			loadingPatchList()
	{
		file2version.Clear();
		file2loc.Clear();
		patchListResult = PatchListResult.Loading;
		bool networkPatchListSuccess = false;
		yield return StartCoroutine(waitLoadAssetBundleObject(PATCH_LIST_FNAME, false));
		string text = getAssetBundleText(PATCH_LIST_FNAME);
		if(string.IsNullOrEmpty(text) == false){
			analizeNetworkPatchList(text);
			networkPatchListSuccess = true;
		}else{
			Debug.LogWarning ("loadPatchList() error. no text file->version_info.txt");
			networkPatchListSuccess = false;
		}
		DestroyAssetBundle(PATCH_LIST_FNAME);
		if(noNetworkError == false){
			if(networkPatchListSuccess == false){
				patchListResult = PatchListResult.ErrorEncode;
				yield break;
			}
		}
		if(loadingResourcePatchList == true){
			string rpath = GetResourcePath(PATCH_LIST_FNAME);
			WWW www = new WWW(rpath);
			yield return www;
			// Requires both no error and non-empty text; an empty preinstalled list counts as a
			// failure.
			if(www.error == null && (!string.IsNullOrEmpty(www.text))){
				analizeResoucePatchList(www.text);
				patchListResult = PatchListResult.Success;
			}else{
				Debug.LogError ("loadPatchList() error. (ResourceList) no text file->version_info.txt");
				patchListResult = PatchListResult.ErrorEncode;
			}
			www.Dispose();
		}else{
			patchListResult = PatchListResult.Success;
		}
	}
	private		void				clearPatchList()
	{
		file2version.Clear();
		file2loc.Clear();
		patchListResult = PatchListResult.Wait;
	}
	/// <summary>
	/// Same merge as the string overload below, but the entries come from a BriterenVersionInfoData
	/// component parsed by analizePatchList.
	/// </summary>
	private		IEnumerator			analizeResoucePatchList(GameObject obj)
	{
		BriterenVersionInfoData vinfo = obj.GetComponent<BriterenVersionInfoData>();
		if(vinfo == null){
			Debug.LogError ("analizeResoucePatchList() vinfo null error!!");
			yield break;
		}
		yield return StartCoroutine(analizePatchList(vinfo));
		bool allnetwork = false;
		foreach(string key in analyzeF2V.Keys){
			PatchLocation rl = analyzeF2L[key];
			if(file2version.ContainsKey(key) == true){
				bool net = true;
				if(allnetwork == false){
					if((rl == PatchLocation.Resource) || (rl == PatchLocation.Common)){
						if(file2version[key] > analyzeF2V[key]){
							net = true;
						}else{
							net = false;
						}
					}
				}
				if(net == true){
					file2loc[key] = PatchLocation.Network;
				}else{
					file2loc[key] = PatchLocation.Resource;
				}
			}else{
				file2version[key] = analyzeF2V[key];
				if(rl == PatchLocation.Common){
					rl = PatchLocation.Resource;
				}
				file2loc[key] = rl;
			}
		}
	}
	/// <summary>
	/// Merges the preinstalled list into the network maps. A file found in both keeps the network
	/// version; it loads from Resource when the preinstalled entry is Resource or Common and the
	/// network version is not newer, otherwise from Network. For example, network ui=5 with
	/// preinstalled ui=4 R gives Network, while 4 and 4 R gives Resource. A file only in this list
	/// is added with Common turned into Resource.
	/// </summary>
	private		void				analizeResoucePatchList(string txt)
	{
		string	unityVersion = "0";
		string	majorVersion = "0";
		string	MD5str = string.Empty;
		Dictionary<string, int> f2v = new Dictionary<string, int>();
		Dictionary<string, PatchLocation> f2l = new Dictionary<string, PatchLocation>();
		analizePatchList(txt, out unityVersion, out majorVersion, out MD5str, ref f2v, ref f2l);
		bool allnetwork = false;
		foreach(string key in f2v.Keys){
			PatchLocation rl = f2l[key];
			if(file2version.ContainsKey(key) == true){
				bool net = true;
				if(allnetwork == false){
					if((rl == PatchLocation.Resource) || (rl == PatchLocation.Common)){
						if(file2version[key] > f2v[key]){
							net = true;
						}else{
							net = false;
						}
					}
				}
				if(net == true){
					file2loc[key] = PatchLocation.Network;
				}else{
					file2loc[key] = PatchLocation.Resource;
				}
			}else{
				file2version[key] = f2v[key];
				if(rl == PatchLocation.Common){
					rl = PatchLocation.Resource;
				}
				file2loc[key] = rl;
			}
		}
	}
	/// <summary>
	/// Replaces the network maps with copies of the parsed results.
	/// </summary>
	private		IEnumerator			analizeNetworkPatchList(GameObject obj)
	{
		BriterenVersionInfoData vinfo = obj.GetComponent<BriterenVersionInfoData>();
		if(vinfo == null){
			Debug.LogError ("analizeNetworkPatchList() vinfo null error!!");
			yield break;
		}
		yield return StartCoroutine(analizePatchList(vinfo));
		file2version = new Dictionary<string, int>(analyzeF2V);
		file2loc = new Dictionary<string, PatchLocation>(analyzeF2L);
	}
	/// <summary>
	/// Parses straight into file2version and file2loc through ref; the VersionHash value is
	/// discarded.
	/// </summary>
	private		void				analizeNetworkPatchList(string txt)
	{
		networkUnityVersion = "0";
		networkMajorVersion = "0";
		string 	uuidHash = string.Empty;
		analizePatchList(txt, out networkUnityVersion, out networkMajorVersion, out uuidHash, ref file2version, ref file2loc);
	}
	/// <summary>
	/// Each entry's name is cut at its first '.'. patchType 0 means Network, 2 Resource, 1 Common,
	/// and any other value None. Duplicate names keep the first entry. The coroutine yields one
	/// frame after every 1001 entries to spread the work over frames.
	/// </summary>
	private		IEnumerator			analizePatchList(BriterenVersionInfoData vinfo)
	{
		analyzeUnityVersion = "0";
		analyzeMajorVersion = "0";
		analyzeMD5str = string.Empty;
		analyzeF2V.Clear();
		analyzeF2L.Clear();

		analyzeUnityVersion = vinfo.unityVersion;
		analyzeMajorVersion = vinfo.majorVersion.ToString();
		analyzeMD5str = vinfo.md5Hash;

		if((vinfo.tableDatas != null) && (vinfo.tableDatas.Length > 0)){
			int loopCount = 0;
			foreach(BriterenVersionInfoColumnData cdata in vinfo.tableDatas){
				int i = cdata.patchName.IndexOf('.');
				string fname = cdata.patchName.Substring(0,i);
				if(analyzeF2V.ContainsKey(fname) == true){
					Debug.LogWarning ("file2version file is found!? ->" + fname);
				}else{
					int mversion = cdata.patchVersion;
					analyzeF2V[fname] = mversion;
					PatchLocation rloc;
					if(cdata.patchType == 0)
					{
						rloc = PatchLocation.Network;
					}
					else if(cdata.patchType == 2)
					{
						if(debugNetworkOnly == false)
						{
							rloc = PatchLocation.Resource;
						}
						else
						{
							rloc = PatchLocation.Network;
						}
					}
					else if(cdata.patchType == 1)
					{
						if(debugNetworkOnly == false)
						{
							rloc = PatchLocation.Common;
						}
						else
						{
							rloc = PatchLocation.Network;
						}
					}
					else
					{
						rloc = PatchLocation.None;
					}
					analyzeF2L[fname] = rloc;
				}
				loopCount++;
				if(loopCount > 1000){
					yield return new WaitForEndOfFrame();
					loopCount = 0;
				}
			}
		}
	}
	/// <summary>
	/// Tokens are separated by commas, spaces or newlines, then split on ':'. Two parts are read as
	/// "VersionHash:x". Three parts are "UnityVersion:x:_", "MajorVersion:x:_" or
	/// "path:version:flag" with flag N, R or C. For example, "data/ui.unity3d:12:R" gives
	/// f2v["ui"]=12 and f2l["ui"]=Resource. A non-numeric version is logged and the file is
	/// skipped, and tokens with other part counts are ignored.
	/// </summary>
	private		void				analizePatchList(string txt, out string unityVersion, out string majorVersion, out string MD5str, ref Dictionary<string, int> f2v, ref Dictionary<string, PatchLocation> f2l)
	{
		unityVersion = "0";
		majorVersion = "0";
		MD5str = string.Empty;
		string[] tarr = txt.Split(new char[]{',', ' ', '\n'});
		foreach(string p in tarr){
			string[] sarr = p.Split(new char[]{':'});
			if(sarr.Length == 2){
				if(sarr[0].CompareTo("VersionHash") == 0){
					MD5str = sarr[1];
				}
			}else if(sarr.Length == 3){
				if(sarr[0].CompareTo("UnityVersion") == 0){
					unityVersion = sarr[1];
				}else if(sarr[0].CompareTo("MajorVersion") == 0){
					majorVersion = sarr[1];
				}else{
					string fname = System.IO.Path.GetFileNameWithoutExtension(sarr[0]);
					if(f2v.ContainsKey(fname) == true){
						Debug.LogWarning ("file2version file is found!? ->" + fname);
					}else{
						try{
							int mversion = int.Parse(sarr[1]);
							f2v[fname] = mversion;
							PatchLocation rloc;
							if(sarr[2].CompareTo("N") == 0){
								rloc = PatchLocation.Network;
							}else if(sarr[2].CompareTo("R") == 0){
								if(debugNetworkOnly == false){
									rloc = PatchLocation.Resource;
								}else{
									rloc = PatchLocation.Network;
								}
							}else if(sarr[2].CompareTo("C") == 0){
								if(debugNetworkOnly == false){
									rloc = PatchLocation.Common;
								}else{
									rloc = PatchLocation.Network;
								}
							}else{
								rloc = PatchLocation.None;
							}
							f2l[fname] = rloc;
						}catch(Exception e){
							Debug.LogError (e);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// "bundle:obj" gives ("bundle", "obj"), "bundle" gives ("bundle", "bundle"), and "a:b:c" gives
	/// ("a", "b"), ignoring the rest.
	/// </summary>
	private		void				divideAssetName(string assetpath, out string assetname, out string filename)
	{
		string[] sarr = assetpath.Split(new char[]{':'});
		assetname = sarr[0];
		filename = assetname;
		if(sarr.Length > 1){
			filename = sarr[1];
		}
	}
	/// <summary>
	/// Returns the collection component only when the object is a GameObject; anything else gives
	/// null.
	/// </summary>
	private		BriterenAssetBundleCollection	getAssetBundleCollection(UnityEngine.Object obj)
	{
		if(obj is GameObject){
			GameObject go = obj as GameObject;
			return go.GetComponent<BriterenAssetBundleCollection>();
		}
		return null;
	}
	private		bool				checkIgnoreAssetName(string assetpath)
	{
		if(ignorePathNames.ContainsKey(assetpath) == true){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Shows the first entry whose progress is at least 0.01, or the first key if none is. The bar
	/// is a GUI box across the top of the screen with a texture scaled by the fraction, e.g. width
	/// 1000 at 0.5 draws 0.5 * 990 = 495 pixels.
	/// </summary>
	private		void				updateProgressBar()
	{
		string progressName = null;
		foreach(string name in ab2per.Keys){
			if(progressName == null){
				progressName = name;
			}
			float per = ab2per[name];
			if(per >= 0.01f){
				progressName = name;
				break;
			}
		}
		float per2 = ab2per[progressName];
		float width = Screen.width;
		float space = 1f;
		float height = 8f;
		GUI.Box(new Rect(0, 0, width, height + space * 2f), string.Empty);
		if(per2 > 0.01f){
			float w = width - 10f;
			float wper = per2 * w;
			GUI.DrawTexture(new Rect(5, space, wper, height), loadProgressTexture, ScaleMode.StretchToFill, false);
		}
	}

	public		enum	PatchListResult{
		Wait,
		Loading,
		Success,
		ErrorNetwork,
		ErrorEncode,
		ErrorApplicationVersion,
		ErrorResource,
		ErrorResouceEncode,
	}
	public		enum	PatchHashResult{
		Wait,
		Loading,
		Success,
		ErrorNetwork,
	}
	/// <summary>
	/// Common is only an intermediate marker: merging turns it into Resource or Network. None marks
	/// unknown flags.
	/// </summary>
	public		enum	PatchLocation{
		Network,
		Resource,
		Common,
		None
	}
	public		enum	UrlType{
		Sale,
		AppleStore,
		DebugCompany,
		BriterenDebug,
		LocalDebug,
		EditorDebug
	}
	/// <summary>
	/// Wait, Download and DownloadCollection are the in-progress states that the wait loops keep
	/// polling on; None means no entry was found.
	/// </summary>
	public		enum	ResultCode
	{
		Wait,
		Download,
		DownloadCollection,
		Success,
		ErrorUrl,
		ErrorTimeOut,
		ErrorResource,
		ErrorABVersion,
		ErrorNoAssetBundle,
		ErrorPatchList,
		ErrorLoading,
		ErrorException,
		None,
	}

	/// <summary>
	/// Downloads the hash file text and compares it with the hash saved in PlayerPrefs to set
	/// changeMD5. The first hash in a run becomes versionMD5, and a later different hash shows the
	/// restart dialog before Success is reported. If a failed download is let through by
	/// noNetworkError, the empty text still marks changeMD5 true.
	/// </summary>
	private		IEnumerator			loadingPatchHash()
	{
		if(enableMD5HashCheck == false){
			patchHashResult = PatchHashResult.Success;
			// A fixed non-empty value without an underscore, so SetupQueryStringMode keeps
			// oldQueryString false.
			versionMD5 = "abc";
			yield break;
		}
		bool networkPatchHashSuccess = false;
		patchHashResult = PatchHashResult.Loading;
		yield return StartCoroutine(waitLoadAssetBundleObject(PATCH_HASH_FNAME, false));
		string text = getAssetBundleText(PATCH_HASH_FNAME);
		if(string.IsNullOrEmpty(text) == false){
			networkPatchHashSuccess = true;
		}else{
			Debug.LogWarning ("loadPatchHash() error. no text file->version_hash.txt");
			networkPatchHashSuccess = false;
		}
		DestroyAssetBundle(PATCH_HASH_FNAME);
		if(noNetworkError == false){
			if(networkPatchHashSuccess == false){
				patchHashResult = PatchHashResult.ErrorNetwork;
				yield break;
			}
		}
		changeMD5 = false;
		string localMD5 = PlayerPrefs.GetString("LatestPatchHash", string.Empty);
		if(string.IsNullOrEmpty(localMD5) == false){
			if(text != localMD5){
				changeMD5 = true;
			}
		}else{
			changeMD5 = true;
		}

		if(string.IsNullOrEmpty(versionMD5) == true){
			versionMD5 = text;
		}else{
			if((string.IsNullOrEmpty(text) == false) && (text.CompareTo(versionMD5) != 0)){
				yield return StartCoroutine(Instance.DispRestartDialog());
			}
		}
		patchHashResult = PatchHashResult.Success;
	}

	/// <summary>
	/// Saves versionMD5 as LatestPatchHash so the next check compares against it. An empty value is
	/// not saved, but changeMD5 is cleared either way.
	/// </summary>
	public		void				SaveAndClearLocalMD5()
	{
		if(string.IsNullOrEmpty(versionMD5) == false){
			PlayerPrefs.SetString("LatestPatchHash", versionMD5);
			PlayerPrefs.Save();
		}
		changeMD5 = false;
	}

	/// <summary>
	/// Waits until no popup is drawn and no retry wait is pending, shows an OK dialog, then waits
	/// on isRetryDialog. restartDialogMessage does not clear it, so this coroutine keeps waiting
	/// after the restart notice.
	/// </summary>
	public		IEnumerator					DispRestartDialog()
	{
		if(systemRetryDialog == false){

			while(GoePopUpManager.Instance.CheckDrawPopUp() == true)
			{
				yield return new WaitForEndOfFrame();
			}
			while(isRetryDialog == true){
				yield return new WaitForEndOfFrame();
			}
			int textid = (int)ErrorTextCode.s_Patch_RestartText;
			int titleid = (int)ErrorTextCode.s_Patch_RestartTitle;

			CallBack.CallBack	cb = new CallBack.CallBack(restartDialogMessage);
			GoePopUpManager.Instance.CreateDialog(DialogType.OK, cb, textid, titleid, null);
		}
		isRetryDialog = true;
		while(isRetryDialog == true){
			yield return new WaitForEndOfFrame();
		}
	}

	private		void				restartDialogMessage(CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		restartGame();
	}
}
