/*
 * Opens and closes the recipe list screen. Tapping sets the mixed scene's display state, clears
 * its back button, and instantiates the list prefab under the given parent at a position chosen by
 * the screen aspect. It then initializes the list's GoeRecipeList with this object and the name
 * "CloseRecipeList". Closing notifies the scene and destroys the instance.
 */
using UnityEngine;

public class GoeMixedRecipeListButton : MonoBehaviour {

	// コイン数の表など画面更新が必要なgameobjectは下記にアタッチする

	public GoeMixedScene goeMixedScene;
	public GameObject RecipeListPrefab;
	public Transform RecipeListParntTrans;
	public GameObject RecipeListObject;
	public GoeRecipeList RecipeListScr;

    /// <summary>
    /// Indexed by GoeSceneManager.Instance.ScreenAcpect cast to int, so that value must be 0 or 1
    /// or the lookup throws IndexOutOfRangeException; both entries are currently the same.
    /// </summary>
    public Vector3[] RecipeListPos = { new Vector3(0.0f, 0.0f, -600.0f), new Vector3(0.0f, 0.0f, -600.0f) };
	
	
	void Awake () 
	{
		
	}

	
	
	public	void	TapMixedRecipeList()
	{
		if ( goeMixedScene != null) {
			goeMixedScene.setMixedDispState( GoeMixedScene.MixedDispState.MIXED_RECIPE_LIST_BUTTON_START );

			goeMixedScene.setMixedBackButtonState(GoeMixedBackButton.State.NONE);
		}

		StartRecipeList();
	}

	
	public	void	StartRecipeList()
	{
		if ( RecipeListPrefab == null || RecipeListParntTrans == null) {
			return ;
		}
		
		// Any previous list is destroyed first, so only one instance is held in RecipeListObject
		// at a time.
		ClearRecipeList();
		
		RecipeListObject = Instantiate(RecipeListPrefab);
		if ( RecipeListObject == null) {
			return ;
		}
		
		Transform parentTrans = RecipeListObject.transform;
		if ( parentTrans != null) {
			parentTrans.parent = RecipeListParntTrans;

            Vector3 vecParentPos = RecipeListPos[(int)GoeSceneManager.Instance.ScreenAcpect];
            parentTrans.localPosition = vecParentPos;
			parentTrans.localRotation = Quaternion.identity;
			parentTrans.localScale = Vector3.one;
			
			// スクリプトを取得して、レシピ一覧の画面を作ってもらう
			GoeRecipeList scr = RecipeListObject.GetComponent<GoeRecipeList>();
			if( scr != null) {
				// The string must match the name of the CloseRecipeList method below;
				// RecipeListScr is set only when the prefab carries a GoeRecipeList.
				scr.InitRecipeList( gameObject, "CloseRecipeList" );
				RecipeListScr = scr;
			}
		}
	}
	
	public	void	CloseRecipeList()
	{
		if ( goeMixedScene != null) {
			// helpCloseWait is called before the display state changes to the close state.
			goeMixedScene.helpCloseWait();
		}

		if ( goeMixedScene != null) {
			goeMixedScene.setMixedDispState( GoeMixedScene.MixedDispState.MIXED_RECIPE_LIST_BUTTON_CLOSE, true );
		}
		
		ClearRecipeList();
	}
	
	public	void ClearRecipeList()
	{
		if( RecipeListObject != null ) {
			// Destruction happens at the end of the frame; clearing the field right away lets
			// repeated Clear or Start calls skip the old object.
			DestroyObject( RecipeListObject );
			RecipeListObject = null;
		}
	}
}
