/*
 * Pools stage list icons for reuse. CreateStageListIcon takes the oldest pooled icon, or
 * instantiates the prefab under this transform when the pool is empty, and then activates it.
 * RecycleStageListIcon reparents, resets and deactivates an icon and puts it back in the pool.
 * CreateIconCount holds how many icons are out, and Update logs it every CheckInterval seconds in
 * debug builds when DrawCount is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeStageListIconPoolManager : MonoBehaviour 
{
	private static GoeStageListIconPoolManager instance = null;
	
	public static GoeStageListIconPoolManager Instance 
	{
		get {
			if (instance == null) {  
				instance = FindObjectOfType(typeof(GoeStageListIconPoolManager)) as GoeStageListIconPoolManager;
			}
			return instance; 
		}
	}
    public GameObject StageListIconPrefab;
	private List<GameObject> StageListIconPoolList = new List<GameObject>();
	public bool DrawCount = false;
	public float CheckInterval = 3.0f;
	private int CreateIconCount = 0;
	private float CheckTime;	
	// Init
	void Awake()
	{
        instance = this;		
		
		// Outside debug builds the count display is forced off, whatever the inspector set.
		if(!Debug.isDebugBuild)
		{
			DrawCount = false; 
		}
	}
    public GameObject CreateStageListIcon()
    {   
        GameObject Menu = null;
        if( StageListIconPoolList.Count <= 0 )
        {
            Menu = Instantiate( StageListIconPrefab );
            Menu.transform.localScale = Vector3.one;
            Menu.transform.parent = transform;	    
        }
        else
        {   
            Menu = StageListIconPoolList[0];
            StageListIconPoolList.RemoveAt(0);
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
    public void RecycleStageListIcon( GameObject menu )
    {
		if( menu == null )
		{
		    return;
		}	
	
        // Rejecting an icon that is already pooled keeps later creates from handing it out twice.
        if( StageListIconPoolList.IndexOf( menu ) != -1 )
        {
		    if(Debug.isDebugBuild)
		    {
		        Debug.LogWarning("Double destruction of the menu !!");	
		    }
            return;		
        }	
		
		StageListIconPoolList.Add( menu );
		menu.transform.parent = transform;
		GoeEventStageIcon stageIcon = menu.GetComponent<GoeEventStageIcon>();
		if( stageIcon != null )
		{
			// Drops the icon's atlas reference while the icon sits unused in the pool.
			stageIcon.Icon.atlas = null;	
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
				// With the default 3-second interval, a log at Time.time 10 sets CheckTime to 10,
				// so the next log comes only after 13.
				if(CheckTime + CheckInterval < Time.time)
				{
					CheckTime = Time.time;

			        GoeLogManager.Instance.Log( "Create RecipeInfo Count -> " + CreateIconCount.ToString() );
				}
			}		
		}	
	}		
}
