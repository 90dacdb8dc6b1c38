/*
 * Keeps a per-path reference count of bundle requests made through this component and hands them
 * back to BriterenPatchManager as one release per count, either one at a time or all at once on
 * destroy.
 */
using UnityEngine;
using System.Collections.Generic;


//-------------------------------------------------
// AssetBundleRequest
//
// BriterenPatchManagerのアセットリクエストカウンタを自動管理するためのコンポーネント
// オブジェクト削除以外を対象にしている。
// ローカル未登録アセットの扱いは考慮していない
//-------------------------------------------------
[AddComponentMenu("ZenviTia/Utility/Patch/BriterenAssetBundleRequest")]
public class BriterenAssetBundleRequest : MonoBehaviour
{
	// 使用するアセットバンドル
	public Dictionary<string,int> useAssetBundlePaths = new Dictionary<string, int>();
	
	// 削除されるときにすべての内部で使用しているアセットバンドルパスのレファレンスをデリファレンスする
	protected virtual void OnDestroy() {
		DelAllAssetRequest();
	}
	
	// アセットパスのレファレンスを加算する
	public void AddAssetRequest( string assetpath ) {
		// Only records the count: a path seen for the first time starts at 1, so two calls with
		// the same path leave 2.
		if( useAssetBundlePaths.ContainsKey( assetpath ) ) {
			int refCount = useAssetBundlePaths[assetpath];
			useAssetBundlePaths[assetpath] = refCount + 1;
		} else {
			useAssetBundlePaths[assetpath] = 1;
		}
	}

	// 使用しているアセットバンドルがすべてロード完了したかどうか返す
	public bool IsDone() {
		foreach( string assetpath in useAssetBundlePaths.Keys ) {
			if( BriterenPatchManager.Instance.IsDoneAssetBundleObject( assetpath ) == false ) return false;
		}
		return true;
	}
	
	// アセットパスのレファレンスを減算する
	public void DelAssetRequest( string assetpath ) {
		if( useAssetBundlePaths.ContainsKey( assetpath ) ) {
			int refCount = useAssetBundlePaths[assetpath];
			refCount--;
			useAssetBundlePaths[assetpath] = refCount;
			// Each call releases once at the manager while the path is tracked; an unknown path
			// does nothing, and the entry is dropped when its count reaches 0.
			BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, assetpath );
			if( refCount == 0 ) {
				useAssetBundlePaths.Remove( assetpath );
			}
		}
	}
	
	// 内部で使用しているアセットバンドルパスのレファレンスをすべてデリファレンスする
	public void DelAllAssetRequest() {
		// Without a manager no release is made, but the counts are still cleared.
		if ( BriterenPatchManager.Instance ) {
			foreach( string key in useAssetBundlePaths.Keys ) {
				if( string.IsNullOrEmpty(key) == false ) {
					int refCount = useAssetBundlePaths[key];
					for( int i=0; i<refCount; i++ ) {
						BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, key );
					}
				}
			}
		}
		useAssetBundlePaths.Clear();
	}
}
