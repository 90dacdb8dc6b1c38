/*
 * Opens and closes the odds dialog. Open fills a vertical list of rows in a fixed order: a
 * heading, the enemy defeat reward, another heading, then one row per slot symbol 2 through 8 with
 * its payout from the odds table. Rows are created once and reused by index on later opens. Open
 * then plays the tweens and mask, and the open and close flags let IsOpenClose report whether
 * either performance is running. Open and Close are coroutines that the caller must start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GoeCasinoSlotDialogOdds : MonoBehaviour {

	public GameObject oddsContentsPrefab;
	public Transform listRoot;
	
	public TweenPosition mainTween;
	public TweenPosition titleTween;
	public GoeMaskAnimation maskObject;

	private List<GoeCasinoSlotDialogOddsContents> listContents = null;
	private readonly float CONTENTS_HEIGHT = 60.0f;
	private bool isOpenPerform = false;             // オープン演出の有効
	private bool isClosePerform = false;            // クローズ演出の有効

	public bool IsOpen { get; set; }                // 開いているフラグ


	/** ダイアログを開く */
	public IEnumerator Open() {

		IsOpen = true;

		isOpenPerform = true;

		// Created on the first open and kept, so rows persist between opens.
		if (listContents == null) {
			listContents = new List<GoeCasinoSlotDialogOddsContents>();
		}

		GoeCasinoSlotDialogOddsContents workContent = null;

		// i is the row index and sets each row's position, giving 10 rows from y=0 down to y=−540.
		int i = 0;
		workContent = CreateContents(i++);
		// A missing row ends the build at that point.
		if (workContent == null) yield break;
		workContent.InitLabel(2021221);					// 今回の報酬

		workContent = CreateContents(i++);
		if (workContent == null) yield break;
		BriterenCasinoSlotData _data = GoeDynamicStatusManager.Instance.casinoInfo.casinoSlotData;
		int nameTextId = GetEnemyModelNameTextId(_data.enemyId);	// 敵の名前
		workContent.InitDefeat(_data.enemyCompleteRewardMedal, nameTextId);

		workContent = CreateContents(i++);
		if (workContent == null) yield break;
		workContent.InitLabel(2021220);					// 配当

		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_casino_slot_odds");


		// Table ids 2 through 8 are cast directly to SLOT_SYMBOL, giving seven odds rows.
		for (int j = 2; j < 9; j++) {
			workContent = CreateContents(i++);
			if (workContent == null) yield break;
			int pay = tdata.GetIntFromId(j, "odds");
			workContent.InitOdds((SLOT_SYMBOL)j, pay);
		}


		mainTween.Play(true);
		titleTween.Play(true);
		mainTween.Reset();
		titleTween.Reset();
		GoeMaskManager.Instance.OpenMask(maskObject, 0.2f, 0.75f);

		// The open performance counts as running for 0.3 s.
		yield return new WaitForSeconds(0.3f);
		isOpenPerform = false;
	}


	/** ダイアログを閉じる */
	public IEnumerator Close() {
		// IsOpen becomes false only after the 0.2 s close performance finishes.
		isClosePerform = true;
		mainTween.Play(false);
		titleTween.Play(false);
		GoeMaskManager.Instance.CloseMask(maskObject, 0.2f);
		yield return new WaitForSeconds(0.2f);
		isClosePerform = false;
		IsOpen = false;
	}


	/** オープン・クローズ演出の有効 */
	public bool IsOpenClose() {
		const bool IS_OPEN_CLOSE_PIASE = true;
		// The comparison with true makes this equal to isOpenPerform || isClosePerform.
		return (isOpenPerform || isClosePerform) == IS_OPEN_CLOSE_PIASE;
	}


	/** リストと位置調整 */
	private GoeCasinoSlotDialogOddsContents CreateContents(int _listCount) {
		GoeCasinoSlotDialogOddsContents result = null;
		// An existing row is returned as is; its position was set when it was created.
		if (_listCount < listContents.Count) {
			// 既に生成されたリストを返す
			result = listContents[_listCount];
		} else {
			// 生成する
			GameObject workObject = UnityEngine.Object.Instantiate(oddsContentsPrefab);
			if (workObject == null) return null;

			result = workObject.GetComponent<GoeCasinoSlotDialogOddsContents>();
			if (result == null) return null;

			result.transform.parent = listRoot;
			// Each row is placed 60 units below the previous one.
			result.transform.localPosition = new Vector3(0.0f, -CONTENTS_HEIGHT * _listCount, 0.0f);
			result.transform.localScale = Vector3.one;

			listContents.Add(result);
		}

		return result;
	}


	/** 与えらえたIDから敵モデル名のテキストIDを取得する */
	private int GetEnemyModelNameTextId(int _enemyId) {
		GoeTableData _table = GoeDataTableManager.Instance.GetTableData("mst_casino_enemy_model");
		// Reads the "name" column of the enemy model table as a text id.
		return _table.GetIntFromId(_enemyId, "name");
	}
}
