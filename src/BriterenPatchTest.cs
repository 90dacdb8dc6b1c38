/*
 * Drives a manual, two-stage on-screen test of BriterenPatchManager: the first button loads the
 * patch list, after which buttons run the asset load coroutine or call Cleanup. The coroutines
 * show different ways to load by name: waiting through WaitLoadAssetBundleObject, or starting
 * LoadAssetBundleObject and polling IsDoneAssetBundleObject, with this GameObject or null as
 * owner. The longer ones then fetch results with GetAssetBundleObject, instantiate or apply them
 * for three seconds and release them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


//-------------------------------------------------
// AsssetBundleの読み込みのテスト
//-------------------------------------------------

public class BriterenPatchTest : MonoBehaviour
{
	/// <summary>
	/// 0 shows only the patch-list button; 1 shows the load and cleanup buttons.
	/// </summary>
	private int testno = 0;

	/// <summary>
	/// Receives a loaded texture as its material's main texture in the longer tests.
	/// </summary>
	public Renderer cubeRenderer;
	public int maxFps = 60;

	void Awake() {
		testno = 0;
		if(maxFps > 0) {
		}
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI() {
		// パッチリスト読み込みテスト
		if( testno == 0 ) {
			// Both stages draw at the same rectangle, so once testno becomes 1 the load-test
			// button takes this one's place.
			if(GUI.Button (new Rect(10, 100, 150, 100), "Load Patch List") ) {
				testno = 1;
				BriterenPatchManager.Instance.LoadPatchList();
			}
		}
		if( testno == 1 ) {

			// アセットバンドル読み込みテスト
			if( GUI.Button (new Rect(10, 100, 150, 100), "Asset Load Test") ) {
				// Each press starts another coroutine; earlier runs are not stopped.
				StartCoroutine(testAssetBundleRequest5());
			}
	
			if( GUI.Button (new Rect(10, 250, 150, 100), "Cleanup") ) {
				BriterenPatchManager.Instance.Cleanup();
			}

		}
	}

	IEnumerator testAssetBundleRequest5() {
		// Waits for the load with this GameObject as owner and only logs; the object is not
		// fetched or released here.
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( this.gameObject, "P_SwordMan_Skill:Skill002_Attack", true ) );
		Debug.Log( "OK!" );
	}

	IEnumerator testAssetBundleRequest1() {

		// Both names are awaited one after the other before either object is fetched.
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( this.gameObject, "P_Area1:Stage1-1", true ) );
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( this.gameObject, "P_bg_area4", true ) );

		// Results are cast with as, so a missing or differently typed object gives null and the
		// matching step below is skipped.
		GameObject loadObj = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, "P_Area1:Stage1-1" ) as GameObject;
		Texture2D loadTex = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, "P_bg_area4" ) as Texture2D;
		GameObject instObj = null;
		
		if( loadObj ) {
			instObj = Instantiate( loadObj, new Vector3(1, 1, -7.61f), Quaternion.identity ) as GameObject;
		}
		
		if( loadTex ) {
			cubeRenderer.material.mainTexture = loadTex;
		}
		
		yield return new WaitForSeconds(3);
		
		if( instObj ) {
			Destroy(instObj);
		}
		// Releases each name for this owner, then also calls the owner-only overload.
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( this.gameObject, "P_Area1:Stage1-1" );
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( this.gameObject, "P_bg_area4" );
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( this.gameObject );
	}

	
	IEnumerator testAssetBundleRequest2() {
		// Starts both loads without waiting, then polls IsDoneAssetBundleObject every frame.
		BriterenPatchManager.Instance.LoadAssetBundleObject( this.gameObject, "P_Area1:Stage1-1", true );
		BriterenPatchManager.Instance.LoadAssetBundleObject( this.gameObject, "P_bg_area4", true );
		while( BriterenPatchManager.Instance.IsDoneAssetBundleObject("P_Area1:Stage1-1") == false ) yield return new WaitForEndOfFrame();
		while( BriterenPatchManager.Instance.IsDoneAssetBundleObject("P_bg_area4") == false ) yield return new WaitForEndOfFrame();
		
		GameObject loadObj = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, "P_Area1:Stage1-1" ) as GameObject;
		Texture2D loadTex = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, "P_bg_area4" ) as Texture2D;
		GameObject instObj = null;
		
		if( loadObj ) {
			instObj = Instantiate( loadObj, new Vector3(1, 1, -7.61f), Quaternion.identity ) as GameObject;
		}
		
		if( loadTex ) {
			cubeRenderer.material.mainTexture = loadTex;
		}
		
		yield return new WaitForSeconds(3);
		
		if( instObj ) {
			Destroy(instObj);
		}
		
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( this.gameObject );
	}
	IEnumerator testAssetBundleRequest3() {
		// Uses a null owner for loading, fetching and releasing.
		BriterenPatchManager.Instance.LoadAssetBundleObject( null, "P_Area1:Stage1-1", true );
		BriterenPatchManager.Instance.LoadAssetBundleObject( null, "P_bg_area4", true );
		while( BriterenPatchManager.Instance.IsDoneAssetBundleObject("P_Area1:Stage1-1") == false ) yield return new WaitForEndOfFrame();
		while( BriterenPatchManager.Instance.IsDoneAssetBundleObject("P_bg_area4") == false ) yield return new WaitForEndOfFrame();
		
		GameObject loadObj = BriterenPatchManager.Instance.GetAssetBundleObject( null, "P_Area1:Stage1-1" ) as GameObject;
		Texture2D loadTex = BriterenPatchManager.Instance.GetAssetBundleObject( null, "P_bg_area4" ) as Texture2D;
		GameObject instObj = null;
		
		if( loadObj ) {
			instObj = Instantiate( loadObj, new Vector3(1, 1, -7.61f), Quaternion.identity ) as GameObject;
		}
		
		if( loadTex ) {
			cubeRenderer.material.mainTexture = loadTex;
		}
		
		yield return new WaitForSeconds(3);
		
		if( instObj ) {
			Destroy(instObj);
		}
		
		// Each name is released twice with the null owner.
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, "P_Area1:Stage1-1" );
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, "P_bg_area4" );
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, "P_Area1:Stage1-1" );
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, "P_bg_area4" );
	}


	IEnumerator testAssetBundleRequest4() {
		// Waits only on the P_Test:Collection1 name, then fetches objects under two other names
		// for the same owner.
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadAssetBundleObject( this.gameObject, "P_Test:Collection1", true ) );

		GameObject loadObj = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, "P_Area1:Stage1-1" ) as GameObject;
		Texture2D loadTex = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, "P_bg_area4" ) as Texture2D;
		GameObject instObj = null;
		
		if( loadObj ) {
			instObj = Instantiate( loadObj, new Vector3(1, 1, -7.61f), Quaternion.identity ) as GameObject;
		}
		
		if( loadTex ) {
			cubeRenderer.material.mainTexture = loadTex;
		}
		
		yield return new WaitForSeconds(3);
		
		if( instObj ) {
			Destroy(instObj);
		}
		
		// Releases everything held for this owner in one call.
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( this.gameObject );
	}
}
