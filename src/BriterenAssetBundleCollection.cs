using UnityEngine;
using System;
using System.Collections;


//-------------------------------------------------
// 使用するAssetBundleの情報クラス
//
// サブクラスを使用することが望ましい
// AssetBundle情報を一つのスクリプトにまとめると不具合が起こりにくい
// 
// サブクラスのgetAssetBundleNames()をオーバーライドを行い、
// AssetBundle名をabnamesに追加する
// 
// サブクラスのAwake()でEditor対応の場合は、
// 
// #ifdef UNITY_EDITOR
// 	if( Application.isEditor == true && Application.isPlaying == false ) {
// 		editorSetup();
// 	}
// #endif
// 
// として、abnamesをuseAssetBundleNamesに登録して、
// AssetBundle情報をシリアライズするのが望ましい。
//-------------------------------------------------
[ExecuteInEditMode]
public class BriterenAssetBundleCollection : MonoBehaviour
{
	// 表示のみのサブクラスのための初期化
	public bool onceDispFlag = false;
	// Unityエディタで使用するアセットバンドルの名前
	public string[] useAssetBundleNames;

	//
	// 基本実装
	//

	// Awake
	protected virtual void Awake() {
		// In the editor, outside play mode, the subclass's names are copied into
		// useAssetBundleNames so they are serialized and loaded here when the game runs.
		if( Application.isEditor == true && Application.isPlaying == false ) {
			editorSetup();
		}
		autoLoadAssetBundle();
	}

	// Start
	protected virtual void Start() {
	}
	
	// Update
	protected virtual void Update() {
	}
	
	// OnDestroy
	protected virtual void OnDestroy() {
	}

	// Unityエディタ時の初期化
	protected virtual void editorSetup() {
		// Copies the subclass's names into the serialized array so they survive into play mode.
		collectionAssetBundleNames();
	}

	// 使用するアセットバンドル名前をabnamesに追加する
	protected virtual void getAssetBundleNames( ArrayList abnames ) {
	}
	
	//
	// 外部公開
	//
	
	// 必要なアセットバンドルをすべてロード完了したかどうか返す
	public bool IsDoneAssetBundle() {
		// Null means there is nothing to wait on, so this counts as done.
		if ( useAssetBundleNames != null ) {
			for( int i=0; i<useAssetBundleNames.Length; i++ ) {
				if( BriterenPatchManager.Instance.IsDoneAssetBundleObject( useAssetBundleNames[i] ) == false ) {
					return false;
				}
			}
		}
		return true;
	}


	//
	// ローカル関数
	//

	// コレクションアセットバンドル名を取得しuseAssetBundleNamesに登録
	private void collectionAssetBundleNames() {
		ArrayList names = new ArrayList();
		getAssetBundleNames(names);
		ArrayList assetBundleNames = new ArrayList();

		foreach( string abname in names ) {
			// Null and empty names are dropped so no load is ever asked for a blank path.
			if( !String.IsNullOrEmpty( abname ) ) {
				assetBundleNames.Add( abname );
			}
		}

		if( assetBundleNames.Count > 0 ) {
			useAssetBundleNames = new string[assetBundleNames.Count];
			for( int i=0; i<assetBundleNames.Count; i++ ) {
				useAssetBundleNames[i] = assetBundleNames[i] as string;
			}
		} else {
			// With no usable names the array is set to null, not left empty, and both readers
			// treat null as nothing to load.
			useAssetBundleNames = null;
		}
	}
	
	// 自動でアセットバンドルのロードを開始します
	private void autoLoadAssetBundle() {
		if ( useAssetBundleNames != null ) {
			GameObject gameObj = gameObject;
			foreach( string useAssetBundleName in useAssetBundleNames ) {
				// This object is passed as owner and the load is not awaited here;
				// IsDoneAssetBundle reports completion.
				BriterenPatchManager.Instance.LoadAssetBundleObject( gameObj, useAssetBundleName, false );
			}
		}
	}	
}
