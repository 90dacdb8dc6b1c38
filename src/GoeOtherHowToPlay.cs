/*
 * Builds a scrollable help list from the "helplistdata" table and gates the back button while a
 * ticket pop-up is pending. On the first Init, CreateParameter reads the visible rows, sorts them
 * with GoeHelpSort and stores ID-to-title pairs. CreateList then lays those pairs out as grid
 * items under each assigned root. SetUp and OnEnable drive the linked pop-up from InfoType. In
 * battle, SetUp also copies the type onto the linked GoeOtherHowToPlay.
 */
using UnityEngine;

/// <summary>
/// お得情報　お得な裏技TOPシーン
/// HowToPlayTutorial.TutorialManager　スクリプト使用
/// </summary>
public class GoeOtherHowToPlay : GoeOtherBase
{
	/// <summary>
	/// リストオブジェクトのプレハブ.
	/// </summary>
	public GameObject howToPlayListObjectPrefab;

	/// <summary>
	/// roowが余り横に配置されたリストルートオブジェクト.
	/// </summary>
	public GameObject listRootObjectH;
	/// <summary>
	/// columnが長く縦に配置されたリストルートオブジェクト.
	/// </summary>
	public GameObject listRootObjectV;

	/// <summary>
	/// リストの行間隔.
	/// </summary>
	public float intervalRowPosition;
	/// <summary>
	/// リストの列間隔.
	/// </summary>
	public float intervalColumnPosition;

	/// <summary>
	/// リストの一行の最大数（横）.
	/// </summary>
	public int rowMaxNum_H;
	/// <summary>
	/// リストの１列の最大数（縦）
	/// </summary>
	public int rowMaxNum_V;

	/// <summary>
	/// リスト生成フラグ.
	/// </summary>
	private bool completeInit = false;

	/// <summary>
	/// ヘルプポップアップ.
	/// </summary>
	public GoeOtherHowToPlayPopUp OtherHowToPlayPopUp;

	/// <summary>
	/// ヘルプ.
	/// </summary>
	public GoeOtherHowToPlay OtherHowToPlay;

	/// <summary>
	/// バトルフラグ.
	/// </summary>
	public bool isBattle;

	/// <summary>
	/// ヘルプ表示選択.
	/// </summary>
	public GoeOtherHowToPlayPopUp.INFO_TYPE InfoType = GoeOtherHowToPlayPopUp.INFO_TYPE.NONE;

	/// <summary>
	/// 全体フラグ（テストデバッグ用）.
	/// </summary>
	public bool AllFlg = false;

	/// <summary>
	/// リスト親.
	/// </summary>
	public Transform ListRoot;

	/// <summary>
	/// リストパネル.
	/// </summary>
	public UIPanel ListRootPanel;

	//テーブルから生成されるヘルプリスト.
	private System.Collections.Generic.Dictionary<int, string> howToPlayList = new System.Collections.Generic.Dictionary<int, string>();

	/// <summary>
	/// 有効になった時.
	/// </summary>
	private void OnEnable()
	{
		// Paired with the removal in OnDisable, so each enable cycle registers TapBackButton
		// exactly once.
		BriterenInputManager.inputBackButtonEvent += TapBackButton;

		// ヘルプ表示
		if (isBattle && OtherHowToPlay != null)
		{
			// In battle, TICKET shows the pop-up at once through QuickSetUp, and NONE moves it off
			// screen without playing the tween.
			if (InfoType == GoeOtherHowToPlayPopUp.INFO_TYPE.TICKET)
			{
				OtherHowToPlayPopUp.QuickSetUp(InfoType);
			}
			else if (InfoType == GoeOtherHowToPlayPopUp.INFO_TYPE.NONE)
			{
				OtherHowToPlayPopUp.QuickOpenClosePopUp(false);
			}
		}
	}

	/// <summary>
	/// 無効になった時.
	/// </summary>
	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= TapBackButton;
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="mainScene">Main scene.</param>
	public override void Init(BriterenOtherMainScene mainScene)
	{
		// The list is built only on the first Init; later calls go straight to base.Init, so table
		// data is not re-read.
		if (completeInit == false)
		{
			// 初回
			CreateParameter();

			// Both roots are filled from the same howToPlayList; only the per-line count differs.
			if (listRootObjectH != null)
			{
				CreateList(listRootObjectH, intervalRowPosition, intervalColumnPosition,
				           rowMaxNum_H);
			}

			if (listRootObjectV != null)
			{
				CreateList(listRootObjectV, intervalRowPosition, intervalColumnPosition,
				           rowMaxNum_V);
			}

			completeInit = true;
		}

		base.Init(mainScene);
	}

	/// <summary>
	/// 戻るボタン押下.
	/// </summary>
	public override void TapBackButton()
	{
		//ポップが表示されていたら何もしない
		if (GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}

		// While this object or its linked one holds a non-NONE InfoType, back is ignored until the
		// pop-up's OK path resets the type through SetUp(NONE).
		if (InfoType != GoeOtherHowToPlayPopUp.INFO_TYPE.NONE)
		{
			return;
		}

		if (OtherHowToPlay != null && OtherHowToPlay.InfoType != GoeOtherHowToPlayPopUp.INFO_TYPE.NONE)
		{
			return;
		}

		//ポップが表示されていたら何もしない
		if (GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}

		if (IsPlayPerform())
		{
			return;
		}

		base.TapBackButton();

		Reverse();
	}

	/// <summary>
	/// ヘルプリスト生成.
	/// </summary>
	private void CreateParameter()
	{
		howToPlayList.Clear();
		System.Collections.ArrayList sortList = new System.Collections.ArrayList();
		sortList.Clear();

		// With no table manager the list stays empty after Clear, so CreateList instantiates
		// nothing.
		if (GoeDataTableManager.Instance == null)
		{
			return;
		}

		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("helplistdata");

		// ヘルプリスト作成
		for (int i = 0; i < tableData.GetDataCount(); i++)
		{
			int flag = tableData.GetIntFromIndex(i, "flag");

			//テスト用全表示
			if (Debug.isDebugBuild && AllFlg == true)
			{
				// In a debug build with AllFlg set, every row counts as visible whatever its table
				// flag.
				flag = (int)GoeOtherHowToPlayPopUp.INFO_TYPE.TICKET;
			}

			//表示フラグ表示
			if (flag != (int)GoeOtherHowToPlayPopUp.INFO_TYPE.NONE)
			{
				GoeHelpSortClass cloneClass = new GoeHelpSortClass();
				cloneClass.ID = tableData.GetIntFromIndex(i, "id");
				int titleTextId = tableData.GetIntFromIndex(i, "title");
				cloneClass.title = GoeDataTableManager.Instance.GetHelpText(titleTextId);
				cloneClass.sortID = tableData.GetIntFromIndex(i, "sort");
				sortList.Add(cloneClass);
			}
		}

		//ソート処理
		GoeHelpSort comparer = new GoeHelpSort();
		// Sorting happens before the dictionary is filled, so entries are added in GoeHelpSort
		// order.
		sortList.Sort(comparer);

		//データ作成
		for (int i = 0; i < sortList.Count; i++)
		{
			GoeHelpSortClass sortClass = (GoeHelpSortClass)sortList[i];
			// If two rows share an ID, the one later in sorted order replaces the earlier title.
			howToPlayList[sortClass.ID] = sortClass.title;
		}
	}

	/// <summary>
	/// リスト作成.
	/// </summary>
	/// <param name="go">リストルートオブジェクト.</param>
	/// <param name="intervalRowPosition">リストの行間隔.</param>
	/// <param name="intervalColumnPosition">リストの列間隔.</param>
	/// <param name="rowMaxNum">リストの一行（列）の最大数.</param>
	private void CreateList(GameObject go, float intervalRowPosition, float intervalColumnPosition,
	                        int rowMaxNum)
	{
		//リスト数
		int num = 0;

		//ヘルプリスト生成
		foreach (System.Collections.Generic.KeyValuePair<int, string> pair in howToPlayList)
		{
			//リスト説明文
			float roswPos = intervalRowPosition * (num % rowMaxNum);
			// Items fill a line of rowMaxNum, then wrap. For example, with rowMaxNum 3, item 4
			// gets x = intervalRow * 1 and y = -intervalColumn * 1. rowMaxNum must be above zero,
			// or the modulo throws.
			float columPos = intervalColumnPosition * (num / rowMaxNum);

			//ヘルプリストオブジェクトのインスタンス化、パラメータの割り当て
			GameObject goChild = Instantiate(howToPlayListObjectPrefab);
			// The local transform is reset after parenting so the new parent's space decides where
			// the item sits.
			goChild.transform.parent = go.transform;
			goChild.transform.localPosition = new Vector3(roswPos, -columPos, 0);
			goChild.transform.localRotation = Quaternion.identity;
			goChild.transform.localScale = Vector3.one;

			GoeOtherHowToPlayListObject scr = goChild.GetComponent<GoeOtherHowToPlayListObject>();

			// Returning here skips all remaining entries, not just this one.
			if (scr == null)
			{
				Debug.LogError("GoeOtherHowToPlay Not GoeOtherHowToPlayListObject Script");
				return;
			}

			//リストデータ設定
			scr.Init(pair.Key, pair.Value);
			// Gives the item a back reference to this list.
			scr.OtherHowToPlay = this;

			num++;
		}
		
	}

	//pvBattle
	public void SetUp(GoeOtherHowToPlayPopUp.INFO_TYPE type)
	{
		// The type is stored even when it is NONE, which lets TapBackButton pass its InfoType
		// check again.
		InfoType = type;
		if (type != GoeOtherHowToPlayPopUp.INFO_TYPE.NONE)
		{
			OtherHowToPlayPopUp.SetUp(type);
		}

		if (isBattle && OtherHowToPlay != null)
		{
			// Mirrors the type onto the linked object so its back-button check sees the same
			// state.
			OtherHowToPlay.InfoType = type;
		}
	}

	/// <summary>
	/// 有効無効アクティブ化
	/// </summary>
	/// <param name="sw">アクティブフラグ</param>
	public void Active(bool sw)
	{
		if (sw)
		{
			// Fixed values reset the scroll view's position and visible clip area when it is
			// activated.
			ListRoot.localPosition = new Vector3(0f, 6.5f, 0f);
			ListRootPanel.clipRange = new Vector4(0f, -50, 850, 440);
		}
		else
		{
			//Panelの補間を止めて一番上の位置へ飛ばす
			SpringPanel sp = ListRoot.gameObject.GetComponent<SpringPanel>();
			// Disabling the SpringPanel stops any scroll motion still in progress.
			if (sp != null)
			{
				sp.enabled = false;
			}
		}
	}


}
