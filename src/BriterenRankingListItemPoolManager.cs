/*
 * Keeps two pools of reusable, inactive GameObjects under this manager's transform: one for
 * ranking list items and one for ranking history objects. Callers take an object with a Create
 * method and return it with the matching Recycle method. Both kinds share one in-use counter,
 * which Update logs at intervals in debug builds. Other code reaches the manager through the
 * static Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class BriterenRankingListItemPoolManager : MonoBehaviour
{
	// アイコン作成用のプレハブを入れておきます。
	public GameObject RankingListItemPrefab;
	public GameObject RankingHistroyObjectPrefab;
	
	public bool DrawCount;
	
	private List<GameObject> RankingListItemPoolList = new List<GameObject>();
	private List<GameObject> RankingHistroyObjectPoolList = new List<GameObject>();
	
	/// <summary>
	/// Counts objects of both kinds handed out and not yet recycled; each Create adds one and each
	/// accepted Recycle takes one away.
	/// </summary>
	private int CreateIconCount = 0;
	public float CheckInterval = 3.0f;
	
	/// <summary>
	/// Time of the last count log; it starts at 0, so with the default 3.0 interval the first log
	/// comes once Time.time passes 3.0.
	/// </summary>
	private float CheckTime;
	
	public BriterenRankingListItemPoolManager()
	{
	}
	

    //マネージャのインスタンスを保存しておくプロパティです。
    private static BriterenRankingListItemPoolManager instance = null;
    public static BriterenRankingListItemPoolManager Instance { get {
            // Falls back to a scene search when accessed before Awake has stored the instance.
            if (instance == null)
            { instance = FindObjectOfType (typeof(BriterenRankingListItemPoolManager)) as BriterenRankingListItemPoolManager; }
            return instance;
        }
    }

    void Awake ()
    {
        instance = this;
		// Outside debug builds the count log is switched off whatever the Inspector says.
		if (!Debug.isDebugBuild)
		{
			DrawCount = false;
		}
    }

	// ランキングリストの項目をプールから取得、なければ新しく作成します。
	public GameObject CreateRankingListItem()
	{
		GameObject result = null;
		
		if (RankingListItemPoolList.Count <= 0)
		{
			// プールに使用されていないアイコンがない場合、新しいアイコンを作る
			result = Instantiate(RankingListItemPrefab);
			result.transform.localScale = Vector3.one;
			result.transform.parent = transform;
		}
		else
		{
			// プールから使用による有効化されていない物(Active == false)を取得
			result = RankingListItemPoolList[0];
			// Takes the front entry, so the item recycled longest ago is reused first.
			RankingListItemPoolList.RemoveAt(0);
		}
		if (result != null)
		{
			result.SetActive(true);
		}
		
		// The counter rises whether the item came from the pool or was newly made.
		CreateIconCount++;
		
		return result;
	}

	
	public void RecycleRankingListItem(GameObject menu)
	{
		if(menu == null)
		{
			return;	
		}
		
		//二重にItemが入っている場合は警告を出して終了
		if (RankingListItemPoolList.IndexOf(menu) != -1)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Double destruction of the menu !!");
			}
			// Returning before the decrement keeps one object from lowering CreateIconCount twice.
			return;
		}
		
		RankingListItemPoolList.Add(menu);
		menu.transform.parent = transform;
		
		// Only rotation is reset here; position and scale stay as the caller left them.
		menu.transform.localRotation = Quaternion.Euler(Vector3.zero);
		menu.SetActive(false);

		CreateIconCount--;
	}
	
	// ランキング履歴オブジェクトをプールから取得、なければ新しく作成します。
	public GameObject CreateRankingHistoryObject()
	{
		GameObject result = null;
		
		if (RankingHistroyObjectPoolList.Count <= 0)
		{
			// プールに使用されていないアイコンがない場合、新しいアイコンを作る
			result = Instantiate(RankingHistroyObjectPrefab);
			result.transform.localScale = Vector3.one;
			result.transform.parent = transform;
		}
		else
		{
			// プールから使用による有効化されていない物(Active == false)を取得
			result = RankingHistroyObjectPoolList[0];
			RankingHistroyObjectPoolList.RemoveAt(0);
		}
		if (result != null)
		{
			result.SetActive(true);
		}
		
		// Shares the counter with list items, so the logged count covers both kinds.
		CreateIconCount++;
		
		return result;
	}

	
	public void RecycleRankingHistoryObject(GameObject menu)
	{
		if(menu == null)
		{
			return;	
		}
		
		//二重にItemが入っている場合は警告を出して終了
		if (RankingHistroyObjectPoolList.IndexOf(menu) != -1)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Double destruction of the menu !!");
			}
			return;
		}
		
		RankingHistroyObjectPoolList.Add(menu);
		menu.transform.parent = transform;
		
		menu.transform.localRotation = Quaternion.Euler(Vector3.zero);
		menu.SetActive(false);

		CreateIconCount--;
	}
	

	/*==========================================================
	 * デバッグ処理
	 *==========================================================*/
	// 使用中の数を一定間隔でログに出力します。
	void Update()
	{
		if (Debug.isDebugBuild)
		{	
			if (DrawCount && CheckTime + CheckInterval < Time.time)
			{
				CheckTime = Time.time;
				GoeLogManager.Instance.Log("CreateIconCount -> " + this.CreateIconCount.ToString());
			}
		}
	}
}
