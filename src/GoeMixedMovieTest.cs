/*
 * Test harness for the mix movie. Start runs a coroutine that waits one frame, then for the data
 * tables, icon manager, font loading and patch list. Along the way it gives the user 1000 tickets
 * and loads two asset bundles, then marks itself ready. Test runs StartTest only after that point.
 * StartTest uses the assigned MixMovieObject, or instantiates the prefab under linkTransform. It
 * plays StartMixMove with the configured ids and destroys the movie object only if it created it.
 */
using UnityEngine;
using System.Collections;

using DRABETRO.PXmlrpc;
public class GoeMixedMovieTest : MonoBehaviour {
	
	bool testReady = false;
	
	public int recipeItemId;
	
	public int[] sourceItemIds;
	
	public int resultItemId;
	
	public int resultBigSuccessItemId;
	
	public GameObject MixMoviePrefab;
	public GameObject MixMovieObject;
	public Transform linkTransform;
	
	public int maxFps = 40;
	
	void Awake(){
		testReady = false;
		
		// Caps the frame rate at maxFps before Start begins loading.
		Application.targetFrameRate = maxFps;
	}
	
	// Use this for initialization
	void Start () {
	
		StartCoroutine(mixedMovieTest());
		
	}
	
	IEnumerator mixedMovieTest()
	{
		//1.0フレーム終了しないと、感動モダンの作成で失敗する。
		yield return new WaitForEndOfFrame();
		
		yield return StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());
		
		yield return StartCoroutine( GoeIconManager2.Instance.WaitInit() );
		
		while(GoeOptionSettings.Instance.LodingFontAsset) 
		{
			yield return new WaitForEndOfFrame();
		}
		//チケットを大量に所持
		GoeUserStatusManager.Instance.setTicket(true,1000);
		
		
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadPatchList());
		
		BriterenPatchManager.Instance.LoadAssetBundle("P_GUI_Skill");
		BriterenPatchManager.Instance.LoadAssetBundle("P_Common");
		
		
		Debug.Log("MixedMovieTest Ready!");
		testReady=true;
		
	}
	
	public bool IsReady()
	{
		return testReady;
	}
	
	public void Test()
	{
		
		if(IsReady())
		{
			StartCoroutine(StartTest());
		}
		else
		{
			Debug.Log("no ready..");
		}
	}
	
	public IEnumerator StartTest()
	{
		
		GameObject MixMovie = MixMovieObject;
		
		// The same null check on MixMovieObject is used three times to decide whether this run
		// created, placed and later destroys its own instance.
		if(MixMovieObject==null)
		{
			MixMovie = Instantiate(MixMoviePrefab);
		}
		
		Transform t = MixMovie.transform;
		
		if(MixMovieObject==null)
		{
			t.parent = linkTransform;
			t.localPosition = new Vector3(0.0f,0.0f,0.0f);
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		
		GoeMixedMovie mixedMovieScr = MixMovie.GetComponent<GoeMixedMovie>();
		
		System.Collections.Generic.List<int> sourceIds = new System.Collections.Generic.List<int>();
		
		int recipeId = recipeItemId;
		int resultId = resultItemId;
		
		// The inspector array is copied into a List because StartMixMove takes the sources in that
		// form.
		for(int i=0; i<sourceItemIds.Length; i++)
		{
			sourceIds.Add(sourceItemIds[i]);
		}
		
		
		
		yield return StartCoroutine(mixedMovieScr.StartMixMove(resultId,recipeId,sourceIds,resultBigSuccessItemId));
		
		t = null;
		
		mixedMovieScr = null;
		
		if(MixMovieObject==null)
		{
			Destroy(MixMovie);
		}
		MixMovie = null;
	}
}
