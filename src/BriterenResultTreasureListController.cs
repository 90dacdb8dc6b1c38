using UnityEngine;
using System.Collections;

/// <summary>
/// かきわけアイテム取得演出表示用のスクリプト
/// </summary>
public class BriterenResultTreasureListController : MonoBehaviour {
	/// <summary>
	/// 取得したアイテム数のカウンタ
	/// </summary>
	private int count = 0;

	/// <summary>
	/// Gridコンポーネント
	/// </summary>
	public UIGrid grid = null;

	/// <summary>
	/// Gridのパネルコンポーネント
	/// </summary>
	public UIPanel gridPanel = null;

	/// <summary>
	/// 取得アイテムを表示するプレハブ
	/// </summary>
	public GameObject treasurePanelPrefab = null;

	/// <summary>
	/// かきわけ中スコア表示用
	/// </summary>
	public GoeNumberAnimationGUI coinAnim;

	/// <summary>
	/// UIDraggablePanelコンポーネント
	/// </summary>
	public UIDraggablePanel gridDraggablePanel;

	/// <summary>
	/// かきわけアイテムデータ参照用
	/// </summary>
	private GoeTableData itemdatas = null;

	public int pushCount = 0;


	/// <summary>
	/// アイテムデータを取得
	/// </summary>
	private void Start() {
		NorvaLixResultManager manager = NorvaLixResultManager.Instance;
		// The count starts at zero and the item table is loaded before the items are added, so
		// each item's score is counted.
		this.coinAnim.SetNumber(0, true);
		this.itemdatas = GoeDataTableManager.Instance.GetTableData("itemdatas");
		foreach (ST_BATTLE_RESULT_ITEM_DATA data in manager.treasureArray)
		{
			this.setTreasurePanelIcon(data.itemID, data.isNewItem);
		}
	}


	/// <summary>
	/// トレジャーリストに表示しているアイテム数を取得する
	/// </summary>
	/// <returns>The item count.</returns>
	public int GetItemCount() {
		return this.count;
	}


	/// <summary>
	/// アイテムリストを設定
	/// </summary>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="isNew">New item flag.</param>
	public void setTreasurePanelIcon(int itemId, bool isNew) {
		GameObject prefab = GameObject.Instantiate (this.treasurePanelPrefab);
		this.count++;
		// Names are zero-padded to six digits, for example i_000012, so the grid's name order
		// matches arrival order.
		string prefabName = string.Format("i_{0:D6}", this.count);
		prefab.name = prefabName;
		Transform prefabTransform = prefab.transform;
		prefabTransform.parent = this.grid.transform;
		prefabTransform.localScale = Vector3.one * 0.7f;
		prefabTransform.localPosition = Vector3.zero;

		GoeItemIconGUI gui = prefab.GetComponent<GoeItemIconGUI>();
		gui.iconId = itemId;
		gui.dispNew = isNew;
		gui.changeComit(true);
		grid.Reposition();
		// Scrolling starts from the fifth entry, because four entries fill one row.
		if (this.count >= 5) {
			StartCoroutine(this.scrollView());
		}

		// スコア計算
		if (itemdatas != null)
		{
			int category = itemdatas.GetIntFromId(itemId, "category");
			// Items whose category is 96 add no score.
			if(category != 96)
			{
				int score = itemdatas.GetIntFromId(itemId, "clearance");
				coinAnim.AddNumberAnime1(score, true);
			}
		}
	}

	/// <summary>
	/// GridのScrollViewを制御する
	/// </summary>
	/// <returns>The view.</returns>
	private IEnumerator scrollView() {
		// Waits for the end of the frame so that Reposition has finished before the clip position
		// is read.
		yield return new WaitForEndOfFrame();

		float nowPosY = gridPanel.transform.localPosition.y + gridPanel.clipRange.y - gridPanel.clipRange.w / 2;
		// Targets the row of the newest item, 4 per row: count 9 gives row 2, so -2*cellHeight-10.
		float targetPosY = -grid.cellHeight * ((count - 1) / 4) - 10f;
		float targetY = nowPosY - targetPosY;

		Vector3 pos = new Vector3(-42, targetY, -70); // 下
		SpringPanel.Begin(gridPanel.gameObject, pos, 13);
	}
}
