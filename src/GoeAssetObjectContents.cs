/*
 * Loads one named asset out of a parent bundle container, counts how many users hold it, and
 * schedules its own release when that count drops to zero. LoadObject starts loadingProcess once.
 * It waits for the parent to succeed, takes either the parent's text or the named asset, then
 * loads and waits for any extra bundles listed on a BriterenAssetBundleCollection of a loaded
 * GameObject. Progress is registered with the patch manager singleton under "parent:object" and
 * removed on every exit path. AddUseCount and DelUseCount start and stop destroyTimer, which tells
 * the parent to drop this entry and releases the listed bundles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeAssetObjectContents : MonoBehaviour {

	public string assetObjectName;
	public BriterenAssetContents parentContents;

	/// <summary>
	/// SetInfo sets this to Wait, and LoadObject only proceeds from Wait, so repeated load calls do
	/// nothing.
	/// </summary>
	public BriterenPatchManager.ResultCode resultCode;

	public bool mainObject;

	public Object loadObject;
	public bool isGameObject;

	public string loadText;

	public int useCount;

	public string[] assetCollections;

	void OnDestroy(){
		loadObject = null;
		loadText = null;
		assetCollections = null;
	}

	/// <summary>
	/// Must run before LoadObject, because loadingProcess reads parentContents and assetObjectName.
	/// </summary>
	public void SetInfo(BriterenAssetContents parent, string fname, bool mainFlg){
		assetObjectName = fname;
		parentContents = parent;
		useCount = 0;
		resultCode = BriterenPatchManager.ResultCode.Wait;
		mainObject = mainFlg;
	}

	public void AddUseCount(){
		useCount ++;
		// A new user cancels a pending release; the string overload of StopCoroutine only stops
		// coroutines started by name, which is why destroyTimer is started with a string.
		StopCoroutine("destroyTimer");
	}

	public void DelUseCount(){
		// Clamped so an extra release cannot go negative; from 0 it stays 0 and still restarts the
		// timer.
		useCount = Mathf.Max(0, useCount - 1);
		if(useCount == 0){
			StopCoroutine("destroyTimer");
			// Coroutines cannot start on an inactive object, so without the manager or when
			// inactive no release is scheduled here.
			if(BriterenPatchManager.Instance && gameObject.activeInHierarchy){
				StartCoroutine("destroyTimer", BriterenPatchManager.Instance.assetObjectDestroyTime);
			}
		}
	}

	public void LoadObject(bool backgroundLoading){
		if(resultCode != BriterenPatchManager.ResultCode.Wait){
			return;
		}
		// Download marks the object as in progress before the coroutine yields, so a second call
		// sees it is not Wait.
		resultCode = BriterenPatchManager.ResultCode.Download;
		StartCoroutine(loadingProcess(backgroundLoading));		
	}

	//読み込んだが、設定されている他のアセットバンドルオブジェクトが読み込まれているか
	public bool CheckCollection(){
		if(assetCollections != null){
			foreach(string ap in assetCollections){
				if(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(ap)){
					return false;
				}
			}
		}
		return true;
	}

	IEnumerator loadingProcess(bool backgroundLoading){
		string pname = parentContents.assetName + ":" + assetObjectName;
		BriterenPatchManager.Instance.SetProgress(pname, 0);
		// Polls every frame; a parent error only ends the wait when noNetworkError is set,
		// otherwise it keeps waiting.
		while(!parentContents.IsSuccess()){
			if(BriterenPatchManager.Instance.noNetworkError && parentContents.IsError()){
				Debug.LogWarning("アセットバンドルオブジェクトの読み込みに失敗しました！ ->" + pname);
				resultCode = parentContents.resultCode;
				BriterenPatchManager.Instance.DelProgress(pname);
				yield break;			
			}
			yield return new WaitForEndOfFrame();
		}
		
		AssetBundle ab = parentContents.assetBundle;
		// A null bundle with text is treated as text-only content and never reaches asset loading.
		if(ab == null){
			//テキストだったらAssetBundleオブジェクト無し
			if(!string.IsNullOrEmpty(parentContents.assetText)){
				loadText = parentContents.assetText;
				resultCode = BriterenPatchManager.ResultCode.Success;
				BriterenPatchManager.Instance.SetProgress(pname, 1);
			}else{
				Debug.LogError("loadAssetBundleObject error. Null asset bundle->" + parentContents.assetName + ":" + assetObjectName);
				resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;
			}

			BriterenPatchManager.Instance.DelProgress(pname);
			yield break;
		}

		BriterenAssetBundleCollection abc = null;
		// A main object whose name is absent from the bundle still counts as success, with no
		// loaded object.
		if(mainObject && !ab.Contains(assetObjectName)){

			loadObject = null;
			resultCode = BriterenPatchManager.ResultCode.Success;
			BriterenPatchManager.Instance.SetProgress(pname, 1);
		}else{

			//最大カウントなら待つ
			while(BriterenPatchManager.Instance.IsMaxLoadingAssetBundleObjectCount()){
				yield return new WaitForEndOfFrame();
			}

			Object obj = null;
			if(backgroundLoading){
				// The synchronous branch skips the in-flight counter; only the async load is
				// bracketed by Inc and Dec.
				if(loadObject != null){
					obj = loadObject;
				}else{
					BriterenPatchManager.Instance.IncLoadingAssetBundleObjectCount();
					AssetBundleRequest request = ab.LoadAssetAsync(assetObjectName, typeof(Object));
					yield return request;
					BriterenPatchManager.Instance.DecLoadingAssetBundleObjectCount();
					if (request.isDone) {
						obj = request.asset;
					}else{
						Debug.LogError("loadAssetBundle error LoadAsync! Damage->" + parentContents.assetName + ":" + assetObjectName);
						//ここでエラーへ
						resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;
					}
				}

			}else{
				obj = ab.LoadAsset(assetObjectName, typeof(Object));
			}
			
			if(obj == null){
				Debug.LogWarning("次のアセットバンドルの読み込みに失敗しました！ ->" + parentContents.assetName + ":" + assetObjectName);
				resultCode = BriterenPatchManager.ResultCode.ErrorNoAssetBundle;

			}else{
				loadObject = obj;
				resultCode = BriterenPatchManager.ResultCode.Success;
				BriterenPatchManager.Instance.SetProgress(pname, 1);

				if(loadObject is GameObject){
					isGameObject = true;
					GameObject gobj = loadObject as GameObject;
					abc = gobj.GetComponent<BriterenAssetBundleCollection>();
					if(abc && abc.useAssetBundleNames != null){
						// A copy, so later changes to the component's array do not alter what
						// destroyTimer releases.
						assetCollections = new string[abc.useAssetBundleNames.Length];
						abc.useAssetBundleNames.CopyTo(assetCollections, 0);
					}
				}
				
			}
		}
		

		//アセットバンドルオブジェクトならば、親であるアセットバンドルと、
		//AssetBundleCollectionで設定しているアセットバンドルをダウンロードする
		if(resultCode == BriterenPatchManager.ResultCode.Success && assetCollections != null && assetCollections.Length > 0){

			// While dependencies load, other objects that list this one see DownloadCollection and
			// only bump its count.
			resultCode = BriterenPatchManager.ResultCode.DownloadCollection;
			List<string> loadnames = new List<string>();

			for(int i=0; i<assetCollections.Length; i++){
				string apath = assetCollections[i];
				if(!string.IsNullOrEmpty(apath)){
					//今現在読み込み中か以下をチェック
					BriterenPatchManager.ResultCode ccode = BriterenPatchManager.Instance.CheckAssetBundleObject(apath);
					// For a list {"a", "", "b"} where "a" is already Success: "a" gets its count
					// raised, the empty entry is skipped, and "b" is started and then waited on
					// below.
					switch(ccode){
						//着手中　次の処理が始まるまでウエイトさせる
						case BriterenPatchManager.ResultCode.DownloadCollection:
						//読み込みが完了しているならインクリメント
						case BriterenPatchManager.ResultCode.Success:
							BriterenPatchManager.Instance.AddAssetBundleObjectCount(apath);
							continue;
					}

					//ここでもう一回ロードする
					loadnames.Add(apath);

					//バックグラウンドローディング
					BriterenPatchManager.Instance.LoadAssetBundleObject(null, apath, false);
				}
			}

			//経過を待つ
			for(int i=0; i<loadnames.Count; i++){
				string apath = loadnames[i];

				// Waits on each started name in turn, with no timeout.
				while(!BriterenPatchManager.Instance.IsDoneAssetBundleObject(apath)){
					yield return new WaitForEndOfFrame();
				}
			}
			//終わり
			resultCode = BriterenPatchManager.ResultCode.Success;
		}

		BriterenPatchManager.Instance.DelProgress(pname);

		//ワンス復旧
		if(resultCode == BriterenPatchManager.ResultCode.Success && abc && abc.onceDispFlag){
			// A throwaway copy on the invisible layer receives OnceDisp and is destroyed after
			// half a second.
			GameObject gobj = Instantiate(loadObject) as GameObject;

			setInvisibleLayer(gobj);
			gobj.SendMessage("OnceDisp",  SendMessageOptions.DontRequireReceiver);
			Destroy(gobj, 0.5f);
		}
	}
	//全てのレイヤーを不可視レイヤーに設定
	void setInvisibleLayer(GameObject obj){
		int ilayer = BriterenPatchManager.Instance.onceDispLayer;
		Transform[] ts = obj.GetComponentsInChildren<Transform>();
		foreach(Transform t in ts){
			t.gameObject.layer = ilayer;
		}

		//一応
		obj.layer = ilayer;
	}

	IEnumerator destroyTimer(float time){
		// Times up to 0.01 release at once; otherwise 0 to 1 second is added, so 5 becomes 5 to 6
		// seconds, spreading out releases.
		if(time > 0.01f){
			//回避行動
			time += Random.Range(0, 1f);

			yield return new WaitForSeconds(time);
		}

		//アセットコンテンツ側に、破棄するように伝える
		if(parentContents){
			parentContents.DestroyObject(assetObjectName);
		}


		if(assetCollections != null && BriterenPatchManager.Instance){
			for(int i=0; i<assetCollections.Length; i++){
				string apath = assetCollections[i];
				if(!string.IsNullOrEmpty(apath)){
					BriterenPatchManager.Instance.ReleaseAssetBundleObject(null, apath);
				}
			}
		}
		// Cleared so a later run of the timer does not release the same bundles again.
		assetCollections = null;
	}

}
