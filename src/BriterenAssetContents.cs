/*
 * Loads one asset bundle for BriterenPatchManager, or one text file for names without a patch-list
 * version, and hands out per-object GoeAssetObjectContents children that track use counts.
 * LoadAssetBundle starts a coroutine that resolves a query string from the patch hash and patch
 * lists. It then downloads through downloadUrlWWW under a static flag shared by every instance, so
 * one download runs at a time, and repeats when the manager's retry dialog says so. DestroyObject
 * parks released objects for reuse and, once none are in use, starts a timer that destroys this
 * GameObject unless dontDestroy is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


//-------------------------------------------------
// アセットバンドルのコンテンツクラス
//-------------------------------------------------

// アセット読み込み
public class BriterenAssetContents : MonoBehaviour
{
	public string assetName = null;
	/// <summary>
	/// Stays None until a load starts, Download while loading, then Success or one of the error
	/// codes.
	/// </summary>
	public BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.ResultCode.None;
	public AssetBundle assetBundle = null;
	public string assetText = null;
	public bool dontDestroy = false;
	
	/// <summary>
	/// Objects currently in use, keyed by object name; each entry gets AddUseCount on every
	/// LoadAssetObject for its name.
	/// </summary>
	private Dictionary<string,GoeAssetObjectContents> fname2aoc = new Dictionary<string,GoeAssetObjectContents>();
	/// <summary>
	/// Objects released through DestroyObject, kept as children so a later LoadAssetObject can
	/// reuse them instead of creating a new GameObject.
	/// </summary>
	private Dictionary<string,GoeAssetObjectContents> fname2zero = new Dictionary<string,GoeAssetObjectContents>();

	// 現在ロードしているファイル名。nullが入るとロード完了のシグナルになる
	private string nowLoadingRequestName = null;
	// 現在操作しているWWW
	private WWW nowLoadingWWW = null;
	
	/// <summary>
	/// Static, so shared by every instance: while one instance downloads, all others wait in
	/// loadAssetBundleProcess.
	/// </summary>
	static private bool mutexFlag = false;
	/// <summary>
	/// Set by downloadUrlWWW when the user picks retry, making the do-while in
	/// loadAssetBundleProcess run the download again.
	/// </summary>
	private bool retryFlag = false;

	
	// ロード用のタイムアウト時間
	private float timeOutTime;

	/// <summary>
	/// Unloads the bundle with the manager's isAssetBundleUnloadTrue setting, or with true when no
	/// manager exists, then tells the manager this name is gone.
	/// </summary>
	void OnDestroy() {
		if ( assetBundle ) {
			bool isAssetBundleUnloadTrue = true;
			if ( BriterenPatchManager.Instance ) {
				isAssetBundleUnloadTrue = BriterenPatchManager.Instance.isAssetBundleUnloadTrue;
			}
			assetBundle.Unload(isAssetBundleUnloadTrue);
		}
		assetBundle = null;
		if ( nowLoadingWWW != null ) {
		}
		nowLoadingWWW = null;
		if ( BriterenPatchManager.Instance ) {
			BriterenPatchManager.Instance.unloadAssetBundle( assetName );
		}
	}

	/// <summary>
	/// Resets the download flag shared by all instances so the next waiting download can proceed.
	/// </summary>
	static public void ClearMutexFlag() {
		mutexFlag = false;
	}

	public void SetInfo( string aname, bool noDestroy ) {
		assetName = aname;
		dontDestroy = noDestroy;
	}
	
	public void LoadAssetBundle() {
		// Returns at once after a successful load or while a bundle is held.
		if ( resultCode == BriterenPatchManager.ResultCode.Success ) return;
		if ( assetBundle ) return;

		StartCoroutine( loadAssetBundleProcess() );
	}
	
	public void LoadAssetObject( string fname, bool backgroundLoading ) {
		backgroundLoading = true;
		
		GoeAssetObjectContents aoc = null;
		// An object already in use only has its use count raised; it is not loaded again.
		if ( fname2aoc.ContainsKey(fname) ) {
			aoc = fname2aoc[fname];
			aoc.AddUseCount();
		} else {
			// A parked object is taken back from fname2zero; otherwise a new child GameObject
			// named after the object is made under this one.
			if ( fname2zero.ContainsKey(fname) ) {
				aoc = fname2zero[fname];
				fname2zero.Remove(fname);
			} else {
				GameObject workObj = new GameObject(fname);
				workObj.transform.parent = this.transform;
				aoc = workObj.AddComponent<GoeAssetObjectContents>();
			}

			bool isMainObject = false;
			// When the object name compares equal to the bundle name, it is flagged as the main
			// object.
			if( assetName.CompareTo( fname ) == 0 ) isMainObject = true;

			aoc.SetInfo( this, fname, isMainObject );
			fname2aoc[fname] = aoc;
			aoc.AddUseCount();
			aoc.LoadObject(backgroundLoading);
		}
		// Cancels any pending destroyTimer so a new request keeps this bundle alive; the string
		// form of StopCoroutine only stops coroutines started by name, which is how DestroyObject
		// starts it.
		StopCoroutine("destroyTimer");
	}

	public bool IsSuccess() {
		if ( resultCode == BriterenPatchManager.ResultCode.Success ) return true;
		return false;
	}

	public bool IsError() {
		// Waiting, loading, success and not-started states are not errors; any other result code
		// is.
		switch( resultCode ) {
		case BriterenPatchManager.ResultCode.Wait:
		case BriterenPatchManager.ResultCode.Download:
		case BriterenPatchManager.ResultCode.DownloadCollection:
		case BriterenPatchManager.ResultCode.Success:
		case BriterenPatchManager.ResultCode.None:
			return false;
		}
		return true;
	}

	public void DestroyObject( string assetObjectName ) {
		if( fname2aoc.ContainsKey(assetObjectName) ) {
			GoeAssetObjectContents aoc = fname2aoc[assetObjectName];
			fname2aoc.Remove(assetObjectName);
			fname2zero[assetObjectName] = aoc;
		}
		// The countdown starts only when no objects remain in use, a manager exists and this
		// object is active, since a coroutine cannot start on an inactive GameObject.
		if( fname2aoc.Count == 0 && BriterenPatchManager.Instance && this.gameObject.activeInHierarchy ) {
			StartCoroutine("destroyTimer", BriterenPatchManager.Instance.assetDestroyTime);
		}
	}
	
	/// <summary>
	/// Returns null for names not in use, including parked ones.
	/// </summary>
	public GoeAssetObjectContents GetAssetObjectContents( string assetObjectName ) {
		if ( fname2aoc.ContainsKey(assetObjectName) ) {
			return fname2aoc[assetObjectName];
		}
		return null;
	}

	// ロード本体
	private IEnumerator loadAssetBundleProcess() {
		if( assetBundle != null ) yield break;

		resultCode = BriterenPatchManager.ResultCode.Download;

		// クエリストリングの作成
		string queryString = null;
		// A name matching the patch hash file gets no query string; otherwise the hash list is
		// checked first and waited on while it loads.
		if( BriterenPatchManager.Instance.ComparePatchHashFileName( assetName ) ) {
		} else {
			if( BriterenPatchManager.Instance.patchHashResult == BriterenPatchManager.PatchHashResult.Wait ) {
				BriterenPatchManager.Instance.CheckHashList();
			}
			while( BriterenPatchManager.Instance.patchHashResult == BriterenPatchManager.PatchHashResult.Loading ) {
				yield return new WaitForEndOfFrame();
			}
			// Names found by ComparePatchListFileName use versionMD5 as the query; any other name
			// needs the patch list loaded and its entry in file2version, else the load ends with
			// ErrorPatchList or ErrorNoAssetBundle before any download.
			if( BriterenPatchManager.Instance.ComparePatchListFileName( assetName ) ) {
				queryString = BriterenPatchManager.Instance.versionMD5;
			} else {
				if( BriterenPatchManager.Instance.patchListResult == BriterenPatchManager.PatchListResult.Wait ) {
					BriterenPatchManager.Instance.LoadPatchList();
				}
				while( BriterenPatchManager.Instance.patchListResult == BriterenPatchManager.PatchListResult.Loading ) {
					yield return new WaitForEndOfFrame();
				}
				if( BriterenPatchManager.Instance.patchListResult != BriterenPatchManager.PatchListResult.Success ) {
					Debug.LogError( "loadAssetBundle error. patch list result error!" );
					resultCode = BriterenPatchManager.ResultCode.ErrorPatchList;
					yield break;
				}
				if( BriterenPatchManager.Instance.file2version.ContainsKey( assetName ) == false ) {
					Debug.LogError( "このアセットバンドルはパッチリストに存在しません！->" + assetName );
					resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;
					yield break;
				}
				queryString = string.Empty + BriterenPatchManager.Instance.file2version[assetName];
			}
		}
		
		// クエリを変えると毎回ダウンロードしてしまう。
		if ( BriterenPatchManager.Instance.GetOldQueryStringFlag() ) {
			// For these URL types, when the manager asks for the old query style, a random integer
			// from 0 to 599,999,999 replaces the version query.
			if (	BriterenPatchManager.Instance.urlType == BriterenPatchManager.UrlType.Sale
				||	BriterenPatchManager.Instance.urlType == BriterenPatchManager.UrlType.AppleStore
				||	BriterenPatchManager.Instance.urlType == BriterenPatchManager.UrlType.DebugCompany
				||	BriterenPatchManager.Instance.urlType == BriterenPatchManager.UrlType.BriterenDebug )
			{
				int iRandnum = UnityEngine.Random.Range(0, 600000000);
				queryString = string.Empty + iRandnum;
			}
		}

		// データの取得
		BriterenPatchManager.Instance.AddTotalDownloadCount();
		BriterenPatchManager.Instance.SetProgress(assetName, 0.0f);

		string fname = assetName;
		bool isResource = false;
		// Names registered with PatchLocation.Resource load from GetResourcePath with no query and
		// never through the versioned cache.
		if( BriterenPatchManager.Instance.file2loc.ContainsKey( fname ) && 
			BriterenPatchManager.Instance.file2loc[fname] == BriterenPatchManager.PatchLocation.Resource ) {
			isResource = true;
		} else {
			isResource = false;
		}
		
		// The shared flag is held across the whole attempt, including any retry dialog, so other
		// instances stay blocked until it ends.
		do {
			retryFlag = false;
			while( mutexFlag ) yield return new WaitForEndOfFrame();
			mutexFlag = true;
			yield return StartCoroutine( downloadUrlWWW( fname, isResource, queryString ) );
			mutexFlag = false;
		} while( retryFlag );
		
		// Counted as complete and its progress removed whether the download succeeded or failed.
		BriterenPatchManager.Instance.AddCompleteDownloadCount();
		BriterenPatchManager.Instance.DelProgress(assetName);
	}
	
	/// <summary>
	/// Waits for the request, then the optional idle delay, then clears nowLoadingRequestName,
	/// which ends the polling loop in downloadUrlWWW.
	/// </summary>
	private IEnumerator downloadWWWSub( string myRequestName ) {
		yield return nowLoadingWWW;
		if( BriterenPatchManager.Instance.assetCompleteIdolTime > 0.001f ) {
			yield return new WaitForSeconds( BriterenPatchManager.Instance.assetCompleteIdolTime );
		}
		nowLoadingRequestName = null;
	}
	
	// ダウンロードタイムアウトの処理
	private IEnumerator downloadTimeOut()
	{
		// Polls every 0.1 s; since downloadUrlWWW moves timeOutTime forward on each progress
		// change, this fires only after networkTimeOutTime seconds without progress. With 10 s and
		// progress stalling at t=5, ErrorTimeOut is set near t=15.
		while( Time.time < timeOutTime )
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		resultCode = BriterenPatchManager.ResultCode.ErrorTimeOut;
		nowLoadingRequestName = null;
	}
	
	private IEnumerator downloadUrlWWW( string fname, bool isResource, string queryString ) {
		
		string url = null;
		if( isResource == false ) {
			// Remote URL with the resolved query appended, so a file whose version is 3 gets "?3";
			// a null query adds nothing.
			url = BriterenPatchManager.Instance.GetPlatformPath(fname);
			if( queryString != null ) {
				url = url + "?" + queryString;
			}
		} else {
			url = BriterenPatchManager.Instance.GetResourcePath(fname);
		}
		
		while( BriterenPatchManager.Instance.IsMaxLoadingAssetBundleCount() == true ) yield return new WaitForEndOfFrame();

		timeOutTime = Time.time + BriterenPatchManager.Instance.networkTimeOutTime;
		StartCoroutine("downloadTimeOut");
		BriterenPatchManager.Instance.IncLoadingAssetBundleCount();
		
		WWW www = null;
		try {
			if( BriterenPatchManager.Instance.file2version.ContainsKey( fname ) && isResource == false ) {
				// Versioned non-resource files go through Unity's cache keyed by their patch-list
				// version; everything else is a plain request.
				www = WWW.LoadFromCacheOrDownload(url, BriterenPatchManager.Instance.file2version[fname]);
			} else {
				www = new WWW(url);
			}
		} catch {
			resultCode = BriterenPatchManager.ResultCode.ErrorException;
			Debug.LogWarning( "パッチ読み込み例外発生(1)!!->" + fname );
		}
		
		// If creating the request threw, it is disposed and nulled, and the polling loop is
		// skipped because nowLoadingRequestName is then set to null.
		if( resultCode == BriterenPatchManager.ResultCode.ErrorException ) {
			try {
				if( www != null ){ www.Dispose(); }
			} catch {
				Debug.LogWarning( "パッチ読み込み例外発生(3)!!->" + fname );
			}
			www = null;
		}

		nowLoadingWWW = www;
		if( nowLoadingWWW != null ) {
			nowLoadingRequestName = fname;
			StartCoroutine("downloadWWWSub", fname);
		} else {
			nowLoadingRequestName = null;
		}

		float oldProgress = -1.0f;
		// Loops until downloadWWWSub or downloadTimeOut clears the name; progress below 0.99 is
		// reported, and any change resets the timeout.
		while( nowLoadingRequestName != null ) {
			float progress = nowLoadingWWW.progress;
			if( ! Mathf.Approximately(oldProgress, progress) ) {
				if ( progress < 0.99f ) {
					BriterenPatchManager.Instance.SetProgress( assetName, progress );
				}
				timeOutTime = Time.time + BriterenPatchManager.Instance.networkTimeOutTime;
				oldProgress = progress;
			}
			yield return new WaitForEndOfFrame();
		}
		
		BriterenPatchManager.Instance.DecLoadingAssetBundleCount();
		StopCoroutine("downloadWWWSub");
		StopCoroutine("downloadTimeOut");
		
		// Timeout and exception results are kept as they are; otherwise the request's error text
		// decides between ErrorUrl, ErrorABVersion and Success.
		if( resultCode == BriterenPatchManager.ResultCode.ErrorTimeOut ) {
		} else if( resultCode == BriterenPatchManager.ResultCode.ErrorException ) {
		} else {
			try{
				if( www.error != null ) {
					resultCode = BriterenPatchManager.ResultCode.ErrorUrl;
					if( www.error.IndexOf("references scripts that are not compatible") >= 0 ) {
						resultCode = BriterenPatchManager.ResultCode.ErrorABVersion;
					}
				} else {
					resultCode = BriterenPatchManager.ResultCode.Success;
					BriterenPatchManager.Instance.SetProgress( assetName, 1.0f );
				}
			} catch {
				resultCode = BriterenPatchManager.ResultCode.ErrorException;
				Debug.LogWarning( "パッチ読み込み例外発生(2)!!->" + fname );
			}
		}

		if( resultCode == BriterenPatchManager.ResultCode.ErrorException ) {
			BriterenPatchManager.Instance.SaveErrorException();
		}
		
		if( resultCode == BriterenPatchManager.ResultCode.Success ) {
			try {
				// Names without a patch-list version are read as text, which must be non-empty and
				// not begin with "<html>"; versioned names must yield a bundle. Any failure here
				// becomes ErrorException with both results cleared.
				if( BriterenPatchManager.Instance.file2version.ContainsKey( fname ) == false ) {
					assetText = www.text;
					if( String.IsNullOrEmpty( assetText ) ) {
						Debug.LogWarning( "www.text is null or empty! ->"+fname );
						throw new ApplicationException();
					}
					if( assetText.StartsWith("<html>") ) {
						Debug.LogWarning( "www.text is error text! ->"+assetText );
						throw new ApplicationException();
					}
				} else {
					assetBundle = www.assetBundle;
					if( assetBundle == null ) {
						Debug.LogWarning( "www.assetBundle is null! ->"+fname );
						throw new ApplicationException();
					}
				}
			} catch {
				Debug.LogWarning( "アセットバンドル読み込み例外!!!->" + assetName );
				resultCode = BriterenPatchManager.ResultCode.ErrorException;
				assetText = null;
				assetBundle = null;
			}
		}
		
		// On failure the request is disposed; unless noNetworkError is set, the manager's retry
		// dialog runs, and a retry sets retryFlag and resets resultCode to Download for the next
		// pass.
		if( resultCode != BriterenPatchManager.ResultCode.Success ) {
			Debug.LogWarning( "アセットバンドル読み込みエラー!!!->" + assetName + " ,resultCode->" + resultCode + " error->" + ( www != null ? www.error : String.Empty ) );
			if ( nowLoadingWWW != null ) {
				nowLoadingWWW.Dispose();
			}
			nowLoadingWWW = null;

			if( BriterenPatchManager.Instance.noNetworkError ) {
				Debug.LogWarning( "noNetworkError フラグが立っているのでアセットエラーをスルーします" );
			} else {
				yield return StartCoroutine( BriterenPatchManager.Instance.DispRetryDialog( resultCode ) );
				bool retry = BriterenPatchManager.Instance.IsRetry();
				if( retry ) {
					retryFlag = true;
					resultCode = BriterenPatchManager.ResultCode.Download;
				}
			}
			yield break;
		}
		
		if ( nowLoadingWWW != null ) {
			nowLoadingWWW.Dispose();
		}
		nowLoadingWWW = null;
	}
	
	
	/// <summary>
	/// A time above 0.01 gets up to 1 s of random extra wait, so 5 s becomes 5 to 6 s; smaller
	/// values destroy without waiting, and dontDestroy keeps the object.
	/// </summary>
	private IEnumerator destroyTimer(float time) {
		if( time > 0.01f ) {
			time += UnityEngine.Random.Range(0.0f, 1.0f);
			yield return new WaitForSeconds(time);
		}
		if( dontDestroy == false ) {
			Destroy(this.gameObject);
		}
	}
}
