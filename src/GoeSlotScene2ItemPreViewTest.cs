/*
 * Sets up a standalone test of the item preview. Start runs a coroutine that waits for the data
 * tables, icons and fonts, calls setTicket with 1000, loads two asset bundles and fills the
 * dynamic item categories, then marks the test ready. Test then creates one preview for getItemID
 * under SetTransform, and the preview's end callback destroys it so another can be started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeSlotScene2ItemPreViewTest : MonoBehaviour {

	/// <summary>
	/// Set only at the end of newItemInfoTest; Test refuses to start until then.
	/// </summary>
	bool					testReady;
	bool					testEnd;
	
	public GoeSlotScene2ItemPreView.SCENE_TYPE	SceneType;
	
	public GameObject		ItemPreviewPrafab;
	GameObject				ItemPreviewObject;
	GoeSlotScene2ItemPreView	ItemPreViewScr;
	public Transform		SetTransform;
	
	public int				maxFps	= 60;
	public int				getItemID = 10000;

	// Use this for initialization
	void Awake() {
		testReady	= false;
		testEnd		= true;
		// Uses maxFps as it is at Awake, so later changes to the field have no effect.
		Application.targetFrameRate	= maxFps;
	}
	
	void Start () {
		StartCoroutine( newItemInfoTest() );
	}
	/// <summary>
	/// Steps run in order, each yield finishing before the next starts, and testReady is set only
	/// after all of them.
	/// </summary>
	IEnumerator newItemInfoTest() {
	
		// 静的init
		yield return new WaitForEndOfFrame();
		yield return StartCoroutine( GoeDataTableManager.Instance.WaitAllLoading() ) ;
		yield return StartCoroutine( GoeIconManager2.Instance.WaitInit() ) ;
		// フォントAssetの配置が終わるまで待機
		while( GoeOptionSettings.Instance.LodingFontAsset ) {
			yield return new WaitForEndOfFrame();
		}
		//所持チケット本数よしなに
		GoeUserStatusManager.Instance.setTicket(true,1000);
		
		// アセットバンドル読込
		yield return StartCoroutine( BriterenPatchManager.Instance.WaitLoadPatchList() ) ;
		BriterenPatchManager.Instance.LoadAssetBundle("P_GUI_Skill");
		BriterenPatchManager.Instance.LoadAssetBundle("P_Common");
		
		//GoeDynamicTable更新 
		GoeDynamicStatusManager.Instance.SetWeaponNGCategory();
		GoeDynamicStatusManager.Instance.SetWeaponCategory();
		GoeDynamicStatusManager.Instance.SetUpgradeCategory();
		GoeDynamicStatusManager.Instance.SetRecipeCategory();
		GoeDynamicStatusManager.Instance.SetNonSaleCategory();
		GoeDynamicStatusManager.Instance.SetMixedSucssesUpItemCategory();
		GoeDynamicStatusManager.Instance.SetUltimateMaterialCategory();
		GoeDynamicStatusManager.Instance.SetMemberTransmigrationCategory();
		GoeDynamicStatusManager.Instance.SetPlayerTransmigrationRecipeID();
		GoeDynamicStatusManager.Instance.SetSupporterSpecialEvolutionMaterialID();
		
		Debug.Log("Item Info Test Ready!");		
		testReady = true;
		
		yield break;
	}

	
//------------------------------------
//お篩テスト
	void StartTest() {
		// If the prefab lacks the preview script, the new object is destroyed and the reference
		// cleared, so Test can try again.
		ItemPreviewObject = Instantiate(ItemPreviewPrafab);
		if(ItemPreviewObject==null) {
			return;
		}
		ItemPreViewScr = ItemPreviewObject.GetComponent<GoeSlotScene2ItemPreView>();
		if(ItemPreViewScr==null) {
			DestroyObject(ItemPreviewObject);
			ItemPreviewObject	= null;
			return;
		}
		ItemPreviewObject.transform.parent			= SetTransform;
		ItemPreviewObject.transform.localScale		= Vector3.one;
		// Parented under SetTransform at unit scale and placed at z -900 in local space.
		ItemPreviewObject.transform.localPosition	= new Vector3(0.0F,0.0F,-900.0F);
		
		// The preview takes an array of item IDs; the test passes only getItemID.
		int	[]temp	= new int[1];
		temp[0]				= getItemID;
		ItemPreViewScr.TestFlag		= true;
		ItemPreViewScr.SceneType	= SceneType;
		// TestFlag and SceneType are set before InitItemPreView runs, and the EndFunction string
		// must match the name of EndDrawItemPreView below.
		ItemPreViewScr.InitItemPreView();
		ItemPreViewScr.EndTarget	= this.gameObject;
		ItemPreViewScr.EndFunction	= "EndDrawItemPreView";
		ItemPreViewScr.DrawItemPreView(temp);
		
	}
	
	public void EndDrawItemPreView() {
		// Destroys the preview and clears both references, which is what lets Test start another
		// one.
		if(ItemPreviewObject!=null) {
			DestroyObject(ItemPreviewObject);
			ItemPreviewObject	= null;
			ItemPreViewScr		= null;
		}
	}

	public void Test() {
		// Only one preview exists at a time; a call while one is shown just logs a message.
		if(ItemPreviewObject!=null) {
			Debug.Log("詳細表示中");
			return;
		}
		if(testReady) {
			StartTest();
			return;
		}
		Debug.Log("no ready..");
	}
	
	

}
