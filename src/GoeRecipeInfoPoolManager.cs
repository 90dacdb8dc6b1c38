/*
 * Pools recipe info objects for reuse. CreateRecipeInfo takes the oldest pooled object, or
 * instantiates the prefab under this transform when the pool is empty, and then activates it.
 * RecycleRecipeInfo resets an object, deactivates it and puts it back in the pool. CreateIconCount
 * tracks how many objects are out, and Update logs it every CheckInterval seconds in debug builds
 * while DrawCount is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeRecipeInfoPoolManager : MonoBehaviour 
{
	private static GoeRecipeInfoPoolManager instance = null;
	
	public static GoeRecipeInfoPoolManager Instance 
	{
		get {
			if (instance == null) {  
				instance = FindObjectOfType(typeof(GoeRecipeInfoPoolManager)) as GoeRecipeInfoPoolManager;
			}
			return instance; 
		}
	}
    public GameObject RecipeInfoPrefab;
	private List<GameObject> RecipeInfoPoolList = new List<GameObject>();
	public bool DrawCount = false;
	public float CheckInterval = 3.0f;
	/// <summary>
	/// Goes up on each create and down on each accepted recycle, so it counts the objects currently
	/// handed out.
	/// </summary>
	private int CreateIconCount = 0;
	private float CheckTime;	
	// Init
	void Awake()
	{
        instance = this;		
		
		if(!Debug.isDebugBuild)
		{
			DrawCount = false; 
		}
	}
    public GameObject CreateRecipeInfo()
    {   
        GameObject Menu = null;
        if( RecipeInfoPoolList.Count <= 0 )
        {
            Menu = Instantiate( RecipeInfoPrefab );
            Menu.transform.localScale = Vector3.one;
            Menu.transform.parent = transform;	    
        }
        else
        {   
            Menu = RecipeInfoPoolList[0];
            RecipeInfoPoolList.RemoveAt(0);
        }
		if( Menu != null )
		{
		    Menu.SetActive(true);
		}	
		CreateIconCount++;
        return Menu;
    }
	/// <summary>
    /// メニュー破棄
    /// </summary>
    public void RecycleRecipeInfo( GameObject menu )
    {
		if( menu == null )
		{
		    return;
		}	
	
        // An object already in the pool is rejected, so a second recycle cannot queue it twice or
        // lower the count twice.
        if( RecipeInfoPoolList.IndexOf( menu ) != -1 )
        {
		    if(Debug.isDebugBuild)
		    {
		        Debug.LogWarning("Double destruction of the menu !!");	
		    }
            return;		
        }	
		
		RecipeInfoPoolList.Add( menu );
		menu.transform.parent = transform;
		BriterenRecipeListMenu listMenu = menu.GetComponent<BriterenRecipeListMenu>();
		if( listMenu != null )
		{
			// Clears the menu's item icons and recipe data before it waits in the pool.
			listMenu.RecycleItemIcon();	
			listMenu.RecipeItemClass = null;
		}
		menu.transform.localRotation = Quaternion.Euler(Vector3.zero);

        menu.SetActive(false);
		CreateIconCount--;
    }		
	void Update()
	{
		if(Debug.isDebugBuild)
		{
			if(DrawCount)
			{
				if(CheckTime + CheckInterval < Time.time)
				{
					CheckTime = Time.time;

			        GoeLogManager.Instance.Log( "Create RecipeInfo Count -> " + CreateIconCount.ToString() );
				}
			}		
		}	
	}		
}
