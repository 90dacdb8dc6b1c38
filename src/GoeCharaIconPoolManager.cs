/*
 * Keeps a reusable pool of character icon objects. CreateCharaIcon hands out the oldest pooled
 * object, or instantiates the prefab under this transform when the pool is empty. RecycleCharaIcon
 * takes an object back, resets it through BriterenCharaIcon.InitCharaIcon, zeroes its rotation and
 * deactivates it. A counter tracks icons handed out but not yet returned, and Update reports it
 * periodically in debug builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeCharaIconPoolManager : MonoBehaviour
{
	public GameObject CharaIconPrefab;
	public float CheckInterval = 3f;
	public bool DrawCount;

	/// <summary>
	/// Counts icons handed out minus icons recycled; it is incremented even when no object is
	/// produced, so it can drift from the real number of active icons.
	/// </summary>
	int CreateIconCount ;
	float CheckTime ;
	
	static GoeCharaIconPoolManager instance = null ;
	public static GoeCharaIconPoolManager Instance
	{	get { if (instance == null) { instance = FindObjectOfType(typeof(GoeCharaIconPoolManager)) as GoeCharaIconPoolManager ; } return instance ;} }
	
	// ゲームオブジェクトのポーリングリスト
	List<GameObject> CharaIconPoolList = new List<GameObject>();
	
	void Awake()
	{
		// Overwrites any instance the lazy getter may already have found, so the Awake-ing
		// component wins.
		instance = this ;
		// リリース版の時は表示しない
		if(!Debug.isDebugBuild)
		{
			DrawCount = false ;
		}
	}

	public GameObject CreateCharaIcon()
	{
		GameObject menu = null ;
		
		if(CharaIconPoolList.Count <= 0)
		{
			// ゲームオブジェクトの生成
			menu = Instantiate(CharaIconPrefab) ;
			menu.transform.localScale = Vector3.one ;
			menu.transform.parent = this.transform ;
		}
		else
		{
			// ゲームオブジェクトの取り出し
			menu = CharaIconPoolList[0] ;
			// Taking from index 0 while recycling appends at the end makes the pool first-in
			// first-out.
			CharaIconPoolList.RemoveAt(0) ;
		}
		
		if(menu != null)
		{
			menu.SetActive(true);
		}
		
		CreateIconCount++;
		
		return menu ;
	}
	
	public void RecycleCharaIcon(GameObject menu)
	{
		if(menu == null)
		{
			return ;
		}
		
		// Rejecting an already-pooled object keeps the same icon from being handed out twice and
		// the counter from being decremented twice.
		if(CharaIconPoolList.IndexOf(menu) != -1)
		{
			// 二重登録のエラー
			if(Debug.isDebugBuild)
			{
				Debug.LogWarning("Double destruction of the menu !!");
			}
			return ;
		}
		
		// ゲームオブジェクトのリサイクル
		CharaIconPoolList.Add(menu);
		
		menu.transform.parent = this.transform ;
		
		// ゲームオブジェクトの初期状態を設定 
		BriterenCharaIcon chara = menu.GetComponent<BriterenCharaIcon>() ;
		
		if(chara != null)
		{
			chara.InitCharaIcon() ;
		}
		
		menu.transform.localRotation = Quaternion.Euler(Vector3.zero) ;
		
		// 非表示
		menu.SetActive(false);
		
		CreateIconCount--;
	}
	
	void Update()
	{
		if(Debug.isDebugBuild && DrawCount)
		{
			// With CheckInterval 3 and CheckTime 0, the first report happens once Time.time
			// exceeds 3, then roughly every 3 seconds.
			if(CheckTime + CheckInterval < Time.time)
			{
				CheckTime = Time.time ;
				GoeLogManager.Instance.Log("Create RecipeInfo Count -> " + CreateIconCount.ToString() ) ;
			}
		}
	}
}
