/*
 * Keeps a reusable pool of characteristic icon objects with the same create, recycle and
 * debug-count flow as the character icon pool. Creation reuses the oldest pooled object or
 * instantiates the prefab under this transform. Recycling here only reparents the object, zeroes
 * its rotation and deactivates it, so any other state left on a returned icon carries over to its
 * next use. The outstanding count is reported from Update every CheckInterval seconds when
 * DrawCount is on in a debug build.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoeCharacteristicIconPoolManager : MonoBehaviour
{
	public GameObject CharacteristicIconPrefab;
	public float CheckInterval = 3f;
	public bool DrawCount;

	/// <summary>
	/// Incremented per create call and decremented per accepted recycle, so it reflects icons
	/// currently out of the pool.
	/// </summary>
	int CreateIconCount ;
	float CheckTime ;
	
	static GoeCharacteristicIconPoolManager instance = null ;
	public static GoeCharacteristicIconPoolManager Instance
	{	get { if (instance == null) { instance = FindObjectOfType(typeof(GoeCharacteristicIconPoolManager)) as GoeCharacteristicIconPoolManager ; } return instance ;} }
	
	// ゲームオブジェクトのポーリングリスト
	List<GameObject> CharacteristicIconPoolList = new List<GameObject>();
	
	void Awake()
	{
		instance = this ;
		// リリース版の時は表示しない
		if(!Debug.isDebugBuild)
		{
			DrawCount = false ;
		}
	}

	public GameObject CreateCharacteristicIcon()
	{
		GameObject menu = null ;
		
		if(CharacteristicIconPoolList.Count <= 0)
		{
			// ゲームオブジェクトの生成
			menu = Instantiate(CharacteristicIconPrefab) ;
			menu.transform.localScale = Vector3.one ;
			menu.transform.parent = this.transform ;
		}
		else
		{
			// ゲームオブジェクトの取り出し
			menu = CharacteristicIconPoolList[0] ;
			// Removing from the front returns the icon recycled longest ago.
			CharacteristicIconPoolList.RemoveAt(0) ;
		}
		
		if(menu != null)
		{
			menu.SetActive(true);
		}
		
		CreateIconCount++;
		
		return menu ;
	}
	
	public void RecycleCharacteristicIcon(GameObject menu)
	{
		if(menu == null)
		{
			return ;
		}
		
		// IndexOf is a linear search, so a duplicate check costs time proportional to the pool
		// size.
		if(CharacteristicIconPoolList.IndexOf(menu) != -1)
		{
			// 二重登録のエラー
			if(Debug.isDebugBuild)
			{
				Debug.LogWarning("Double destruction of the menu !!");
			}
			return ;
		}
		
		// ゲームオブジェクトのリサイクル
		CharacteristicIconPoolList.Add(menu);
		
		menu.transform.parent = this.transform ;
		
		menu.transform.localRotation = Quaternion.Euler(Vector3.zero) ;
		
		// 非表示
		menu.SetActive(false);
		
		CreateIconCount--;
	}
	
	void Update()
	{
		if(Debug.isDebugBuild && DrawCount)
		{
			// CheckTime starts at 0, so the first report can come as soon as Time.time passes
			// CheckInterval.
			if(CheckTime + CheckInterval < Time.time)
			{
				CheckTime = Time.time ;
				GoeLogManager.Instance.Log("CreateIconCount -> " + CreateIconCount.ToString() ) ;
			}
		}
	}
}
