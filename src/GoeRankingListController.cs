/*
 * Fills a scrolling ranking view from a list of Hashtable entries. The first two entries go into
 * fixed top slots with 3D models, and the rest are laid out two per row and created only as
 * needed. StartCreateRankingList stores the list and starts a coroutine that polls the scroll
 * offset each frame. The coroutine asks goeCalcIconRowArea which item range should exist, returns
 * items leaving that range to the pool and takes new ones from it. dicRanking, RankingObjectList
 * and RankingScriptList track the same live pooled items and are always changed together.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GoeRankingListController : MonoBehaviour
{
	public GoeRankingScene2 RankingScene2;
	public UIScrollBar ScrollBar;
	public UIDraggablePanel DraggablePanel;
	public GoeRangeSpecification Range;
	public GoeScrollBarController ScrollBarController;
	public GoeRankingSubViewChildListItem[] TopRankingItemScript;
	public GameObject ListRoot;
	public GameObject ViewCamera;
	public BoxCollider DragArea;
	public GameObject[] TopRankingItemObject;
	/// <summary>
	/// Entries 0 and 1 are shown in the top slots; scroll item index j displays entry j + 2.
	/// </summary>
	private ArrayList RankingDataList;
	private List<GameObject> RankingObjectList = new List<GameObject> ();
	private List<GoeRankingSubViewChildListItem> RankingScriptList = new List<GoeRankingSubViewChildListItem> ();

	private Vector3 ListDefaultPos = new Vector3 (0.0f, -2.0f, -100.0f);
	private Vector3 LeftRangePos = new Vector3 (-215.0f, -43.0f, 0.0f);
	private Vector3 RightRangePos = new Vector3 (215.0f, -43.0f, 0.0f);
	private Vector3 MenuStartPos = new Vector3 (-215.0f, -342.0f, 0.0f);
	private int xInterval = 430;
	private int yInterval = 128;
	/// <summary>
	/// Sizes for each limit, passed index for index with the four limit positions built in
	/// CreateRankingList.
	/// </summary>
	private float[] xLimitScale = new float[] { 420.0f, 420.0f, 420.0f, 420.0f };
	private float[] yLimitScale = new float[] { 460.0f, 460.0f, 136.0f, 460.0f };
	public GoeCalcIconRowArea goeCalcIconRowArea = new GoeCalcIconRowArea();
	/// <summary>
	/// Maps a scroll item index to its live item, so an index already on screen is not created
	/// twice.
	/// </summary>
	private Dictionary<int, GoeRankingSubViewChildListItem> dicRanking = new Dictionary<int, GoeRankingSubViewChildListItem>();


	public void StartCreateRankingList (ArrayList _list)
	{
		RankingDataList = _list;
		ListRoot.transform.localPosition = ListDefaultPos;

		// Started by name so that StopCreateRankigItem can stop it with StopCoroutine(string),
		// which only stops coroutines that were started by name.
		StartCoroutine ("CreateRankingList");
	}

	private IEnumerator CreateRankingList ()
	{
		if( RankingDataList == null )
		{
			yield break;
		}

		ViewCamera.SetActive (true);
		// Top slots are filled before the count check, so one or two entries still show even when
		// there is no scrolling list.
		UpdateTopRankingItem ();

		// With two or fewer entries nothing is left for the scroll list, and the scroll bar and
		// drag panel are not enabled.
		if (RankingDataList.Count <= 2) {
			yield break;	
		}

		// Index of the last scroll item; its position becomes limit[2].
		int max = RankingDataList.Count - 3;

		Vector3[] limit = new Vector3[4];
		limit [0] = LeftRangePos;
		limit [1] = RightRangePos;
		limit [2] = CreateMenuPosition (max);
		limit [3] = RightRangePos;

		Range.SetLimitClear ();
		Range.SetLimitPos (limit, xLimitScale, yLimitScale, false);
		Range.StopCheckRange = false;

		// Row count rounded up at two per row, for example 7 entries gives 3 plus 1 = 4.
		int cnt = RankingDataList.Count / 2;
		if (RankingDataList.Count %2 == 1) {
			cnt++;
		}

		ScrollBarController.SetScrollBar (Range.transform, ScrollBar, 2, cnt, false, Range.GetLimitPos (false));
		ScrollBar.gameObject.SetActive(true);
		DraggablePanel.enabled = true;

		// Int32.MinValue cannot match a real offset, so the first pass always computes a range.
		int oldPos = Int32.MinValue;
		int oldStart = 0;
		int oldEnd = 0;

		while (true) {
			int newPos = (int)Range.transform.localPosition.y - 180;  
		
			// An unchanged offset, or a changed offset with an unchanged range, just waits for the
			// next frame.
			if (oldPos == newPos) {
				yield return new WaitForEndOfFrame ();
				continue;
			}
		
			int newStart = 0;
			int newEnd = 0;
			// The range is bounded by Count - 2 because the first two entries are not part of the
			// scroll list.
			goeCalcIconRowArea.GetDrawIconIndex (ref newStart, ref newEnd, newPos, 230, yInterval, 2, 6, RankingDataList.Count - 2);

			if (oldStart == newStart && oldEnd == newEnd) {
				yield return new WaitForEndOfFrame ();
				continue;
			}

			// Deleting before creating returns items to the pool first, so they can be reused for
			// the new range.
			DeleteDisableRanking (newStart, newEnd, oldStart, oldEnd);
			CreateEnableRanking (RankingDataList, newStart, newEnd, oldStart, oldEnd);

			oldPos = newPos;
			oldStart = newStart;
			oldEnd = newEnd;

			yield return new WaitForEndOfFrame ();
		}
	}

	private void CreateEnableRanking( ArrayList list, int newStart, int newEnd, int oldStart, int oldEnd ) {
		int crIconS = Int32.MinValue;
		int crIconE = Int32.MinValue;
		// The create range from GetCreateIconIndex is used with an exclusive end.
		goeCalcIconRowArea.GetCreateIconIndex(ref crIconS, ref crIconE, newStart, newEnd, oldStart, oldEnd);
		for (int j = crIconS; j < crIconE; j++) {
			if( !CreateRankingFromIndex(j, list) ) continue;
		}
	}
	
	/// <summary>
	/// Returns false when the index already has a live item, and true otherwise, including when the
	/// pool gives no object, in which case nothing is tracked.
	/// </summary>
	private bool CreateRankingFromIndex( int index, ArrayList list ) {
		if( dicRanking.ContainsKey(index) ) return false;
		
		Hashtable menuData = (Hashtable)list [index + 2];
		GameObject ranking = BriterenRankingListItemPoolManager.Instance.CreateRankingListItem();
		if( ranking != null ) {
			ranking.transform.parent = ListRoot.transform;
			ranking.transform.localScale = Vector3.one;
			// For example, index 3 sits in row 1, right column: (-215 + 430, -342 - 128) = (215,
			// -470).
			ranking.transform.localPosition = CreateMenuPosition(index);
			
			GoeRankingSubViewChildListItem script = ranking.GetComponent<GoeRankingSubViewChildListItem>();
			// Passes index + 2 as the data index so it matches the entry's position in the full
			// list.
			UpdateRankingItem (script, menuData, index + 2);
			script.DragPanelContents.draggablePanel = DraggablePanel;
			script.GoToStatusUIButtonMessage.target = RankingScene2.gameObject;
			
			RankingScriptList.Add (script);
			RankingObjectList.Add (ranking);
			
			dicRanking[index] = script;
		}
		return true;
	}
	
	private void DeleteDisableRanking( int newStart, int newEnd, int oldStart, int oldEnd) {
		int delIconS = Int32.MinValue;
		int delIconE = Int32.MinValue;
		goeCalcIconRowArea.GetDeleteIconIndex(ref delIconS, ref delIconE, newStart, newEnd, oldStart, oldEnd);
		// Both ends negative means there is nothing to delete.
		if (delIconS < 0 && delIconE < 0) return;
		for (int j = delIconS; j < delIconE; j++) {
			DeleteRankingFromIndex(j);
		}
	}
	
	private void DeleteRankingFromIndex( int index ) {
		// Indices with no live item are ignored, so deleting a range that was never created has no
		// effect.
		if( !dicRanking.ContainsKey(index) ) return;
		
		GoeRankingSubViewChildListItem script = dicRanking[index];
		// The item is removed from all three collections before it goes back to the pool.
		RankingScriptList.Remove(script);
		RankingObjectList.Remove(script.gameObject);
		dicRanking.Remove(index);
		BriterenRankingListItemPoolManager.Instance.RecycleRankingListItem(script.gameObject);
	}

	/// <summary>
	/// Even counts go in the left column and odd counts in the right; each pair of counts moves one
	/// row down by yInterval.
	/// </summary>
	private Vector3 CreateMenuPosition (int count)
	{
		Vector3 pos = MenuStartPos;
		int tmpy = count / 2;
		int tmpx = count % 2;

		pos.x += tmpx * xInterval;
		pos.y -= tmpy * yInterval;

		return pos;
	}

	/// <summary>
	/// Hides the top slots, model camera, scroll bar and drag panel; CreateRankingList turns the
	/// camera, scroll bar and panel back on.
	/// </summary>
	public	void	DisabledListObjectActhive()
	{
		for (int i = 0; i < TopRankingItemObject.Length; i++) {
			TopRankingItemObject [i].SetActive (false);
		}

		ViewCamera.SetActive (false);
		ScrollBar.gameObject.SetActive (false);
		DraggablePanel.enabled = false;
	}

	/// <summary>
	/// Returns every tracked item to the pool and empties all three collections together so they
	/// stay in step.
	/// </summary>
	private void RecycleItem ()
	{
		for (int i = 0; i < RankingObjectList.Count; ++i) {
			BriterenRankingListItemPoolManager.Instance.RecycleRankingListItem (RankingObjectList [i]);
		}
		RankingObjectList.Clear ();
		RankingScriptList.Clear ();
		dicRanking.Clear ();
	}

	public void StopCreateRankigItem ()
	{
		RankingScene2.RankingListScene.backBtnLimitLabel.enabled = false;

		StopCoroutine ("CreateRankingList");
		RecycleItem ();
		Range.StopCheckRange = true;
		Range.reMove = false;
	}

	/// <summary>
	/// Each top slot is shown only when its entry exists. UpdateRankingItem runs before CreateModel
	/// because it writes replacement values into chara_data that CreateModel then reads.
	/// </summary>
	private void UpdateTopRankingItem ()
	{
		if (RankingDataList.Count >= 1) {
			TopRankingItemObject [0].SetActive (true);
			UpdateRankingItem (TopRankingItemScript [0], (Hashtable)RankingDataList [0], 0);
			CreateModel ((Hashtable)RankingDataList [0], 0);
		}

		if (RankingDataList.Count >= 2) {
			TopRankingItemObject [1].SetActive (true);
			UpdateRankingItem (TopRankingItemScript [1], (Hashtable)RankingDataList [1], 1);
			CreateModel ((Hashtable)RankingDataList [1], 1);
		}
	}

	/// <summary>
	/// Reads one entry and its chara_data table, swaps -1 placeholders for fixed values and hands
	/// the result to the item.
	/// </summary>
	private void UpdateRankingItem (GoeRankingSubViewChildListItem item, Hashtable ht,int dataindex)
	{
		int rank = (int)ht ["rank"];
		int friendcd = (int)ht ["friend_cd"];
		int title_name_id = (int)ht ["title_name_id"];
		long score = 0L;
		// The value is boxed as either int or long, and unboxing must name the exact type; casting
		// a boxed int straight to long throws InvalidCastException.
		if (ht ["value"].GetType () == typeof(int)) {
			score = (int)ht ["value"];
		} else {
			score = (long)ht ["value"];
		}
		Hashtable cd = (Hashtable)ht ["chara_data"];
		string username = (string)ht ["user_name"];
		int charaJob = (int)cd ["chara_job"];
		int charaLv = (int)cd ["chara_level"];
		int charaPrincess = (int)cd ["chara_princess"];
		int charaWeapon = (int)cd ["chara_weapon"];
		int charaP_acce1 = (int)cd ["chara_p_acc1"];
		int charaP_acce2 = (int)cd ["chara_p_acc2"];
		int charaSkillLv = 5;	//デフォルト
		if (cd.ContainsKey ("chara_skill_lv")) {
			charaSkillLv = (int)cd ["chara_skill_lv"];
		}
		int chara1 = 0;
		int chara2 = 0;
		int chara3 = 0;
		int chara4 = 0;
		// For the local player's own row, when it is shown as data index 100 or has a rank over
		// 100, the party comes from the current player character info; if partyNpcIds is null the
		// party stays 0.
		if( friendcd == GoeUserStatusManager.Instance.GetFriendCode() ) {
			if( dataindex == 100 || rank > 100 ) {
				GoeCharacterInfo characterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
				if( characterInfo.partyNpcIds != null ) {
					chara1 = characterInfo.partyNpcIds[0];
					chara2 = characterInfo.partyNpcIds[1];
					chara3 = characterInfo.partyNpcIds[2];
					chara4 = characterInfo.partyNpcIds[3];
				}
			} else {
				chara1 = (int)cd ["chara_party_1"];
				chara2 = (int)cd ["chara_party_2"];
				chara3 = (int)cd ["chara_party_3"];
				chara4 = (int)cd ["chara_party_4"];				
			}
		} else {
			chara1 = (int)cd ["chara_party_1"];
			chara2 = (int)cd ["chara_party_2"];
			chara3 = (int)cd ["chara_party_3"];
			chara4 = (int)cd ["chara_party_4"];				
		}
		
		string perrank = string.Empty;
		string pernum = string.Empty;
		// Only event rankings read "per"; it is turned into an id and then into two texts,
		// selected by 0 and 1.
		if( RankingScene2.SceneType == GoeRankingScene2.SCENE_TYPE.EVENT_RANKING ) {
			int per = (int)ht["per"];
			int id = GoeGenericFunction.Instance.GetRankingIDIndex(per);
			perrank = GoeGenericFunction.Instance.GetRankingIDTxt(id, 0);
			pernum = GoeGenericFunction.Instance.GetRankingIDTxt(id, 1);
		}

		if (friendcd == -1) {
			username = "HERO";	
		}
		// The level, skill level, job, weapon and princess replacements are written back into
		// chara_data so later readers of the same table see them, while the party replacements
		// stay local.
		if (charaLv == -1) {
			charaLv = 500;
			cd["chara_level"] = charaLv;
		}
		if (charaSkillLv == -1) {
			charaSkillLv = 5;	//スキル効果時間を伸ばした状態にする
			cd["chara_skill_lv"] = charaSkillLv;
		}
		if (chara1 == -1) {
			chara1 = 1;
		}
		if (chara2 == -1) {
			chara2 = 2;
		}
		if (chara3 == -1) {
			chara3 = 3;
		}
		if (chara4 == -1) {
			chara4 = 4;
		}
		if (charaJob == -1) {
			charaJob = 1;
			cd["chara_job"] = charaJob;
		}
		if (charaWeapon == -1) {
			charaWeapon = 18000;
			cd["chara_weapon"] = charaWeapon;
		}
		if (charaPrincess == -1) {
			charaPrincess = 980000;
			cd["chara_princess"] = charaPrincess;
		}
		item.SetLimitListItemValue (username, score, rank, charaLv, charaJob, friendcd, title_name_id,
										chara1, chara2, chara3, chara4,
										perrank, pernum);
	}

	/// <summary>
	/// Builds the player and princess models for the top slot at index from chara_data, then starts
	/// waiting for them to load.
	/// </summary>
	private void CreateModel (Hashtable ht, int index)
	{
		Hashtable cd = (Hashtable)ht ["chara_data"];
		int charaJob = (int)cd ["chara_job"];
		int charaLv = (int)cd ["chara_level"];
		int charaPrincess = (int)cd ["chara_princess"];
		int charaWeapon = (int)cd ["chara_weapon"];
		int charaP_acce1 = (int)cd ["chara_p_acc1"];
		int charaP_acce2 = (int)cd ["chara_p_acc2"];
		int charaSkillLv = 5;	//デフォルト
		if (cd.ContainsKey ("chara_skill_lv")) {
			charaSkillLv = (int)cd ["chara_skill_lv"];
		}
		
		RankingScene2.RankingListScene.UpdatePlayerAvatar (index, charaJob, charaWeapon, charaSkillLv, TopRankingItemObject [index].transform);	
		RankingScene2.RankingListScene.UpdatePrincessrModel (index, charaPrincess, charaP_acce1, charaP_acce2, TopRankingItemObject [index].transform);
		
		RankingScene2.RankingListScene.StartWaitLoadModel ();
	}
}
