/*
 * Shows the owned pets as a grid of pooled icons, shows the currently equipped one, and routes
 * taps on an icon to a confirmation dialog for equipping, removing, upgrading or evolving.
 * CreateItemList filters and sorts inventory entries into ItemDataList. ReCreateItemList waits a
 * frame, clears the old icons and restarts CreateItemIconList, which lays icons out from that list
 * over several frames. GUIType is 1 when the screen aspect is vertical and 0 otherwise, and it
 * picks the column count, start position and clip rectangles used for layout. Drags move Offset
 * directly, and flicks set a target that Update eases toward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoePetChange : MonoBehaviour {

	// SceneParts
	public UILabel PetName;
	public UILabel PetLevel;
	public UILabel AtkLabel;
	public UILabel HPLabel;
	public UILabel TypeLAbel;

	public UISprite NonItemIcon;
	public GoeItemEquipChange EquipChange;
	public GoeItemEquipUpgrade EquipScene;
	public GoePetConfirmationDialog ConfirmationDialog;

	/// <summary>
	/// Parent of the list icons and the remove button; its drag limits and origin are reset each
	/// time CreateItemIconList runs.
	/// </summary>
	public GoeRangeSpecification Range;

	/// <summary>
	/// Component of the equipped-pet icon, fetched once in SceneInit and re-initialised for each
	/// pet shown.
	/// </summary>
	private GoeItemIcon PetIconScr;

	public TweenPosition ListTween;
	public UIPanel ListParentPanel;

	public GoeObjectRangeCheckController RangeCheckController;

	// ItemList
	/// <summary>
	/// アイテムアイコンをリストアップする際の各列の数
	/// 0をNormalモード、１をEasyモードの数とする
	/// </summary>
	public int[] ListXnum = new int[]{6,4};
	/// <summary>
	/// 各リストにおけるアイコンの開始位置
	/// 0をNormalモード、１をEasyモードの数とする
	/// </summary>
	public Vector3[] IconStartPos = new Vector3[] {
		new Vector3( 62, -60, -100),
		new Vector3(-187, 115, -100),
	};

	/// <summary>
	/// アイテムアイコンの横送りのピクセル数
	/// </summary>
	public float IconXOffset = (125f-7f);
	/// <summary>
	/// アイテムアイコンの縦送りのピクセル数
	/// </summary>
	public float IconYOffset = (-160f+37f);
	/// <summary>
	/// リスト生成開始配置座標
	/// </summary>
	public GameObject Offset;

	public GameObject EquipItemIconBase;
	public GameObject RemoveIconPrefab;

	private GameObject PetIcon;
	private GameObject RemoveIcon;
	/// <summary>
	/// Icon order follows this list, shifted by one slot because slot 0 holds the remove button.
	/// </summary>
	List<GoeItemClass> ItemDataList = new List<GoeItemClass>();	// アイテムの数が足りないので適当な値で区切るデータリスト
	List<GameObject> ItemIconList = new List<GameObject>();			// アイテムのアイコンの表示リスト
	/// <summary>
	/// Maps item id to its GoeItemIcon. A missing id gives null, which the casts at the lookups
	/// pass through. A repeated id keeps the last icon built.
	/// </summary>
	Hashtable ItemIconScript = new Hashtable();						// アイテムのアイコンの表示リスト
	/// <summary>
	/// SmoothDamp state, carried between frames while a flick eases.
	/// </summary>
	private Vector3 velocity = Vector3.zero;

	private int GUIType;
	/// <summary>
	/// Indexed by GUIType; x and y become Range.rangePos and z and w become Range.rangeSize in
	/// UpdateObjectPos.
	/// </summary>
	protected Vector4[] PanelClipRange = new Vector4[]{
		new Vector4(   0.0f,  -97.0f, 765.0f,  300.0f),
		new Vector4(   0.0f, -130.0f, 475.0f,  515.0f),
	};

	// vars
	private bool vMove;
	/// <summary>
	/// -1 means no icon chosen; ChangeEquipSet resets it to -1 after an equip change.
	/// </summary>
	private int ClickItemID = -1;
	private Vector3 MovePos;
	/// <summary>
	/// Offset position captured at touch down; click handlers compare it with the current position
	/// to tell a tap from a drag.
	/// </summary>
	private Vector3 TapListPos;
	private float MoveOffset;

	/// <summary>
	/// When set, the next UpdatePetChange rebuilds ItemDataList once and clears the flag.
	/// </summary>
	public bool ResetFlag;

	/// <summary>
	/// Handlers are added here and removed in OnDisable, so input only moves the list while this
	/// component is enabled.
	/// </summary>
	void OnEnable() {
		// 入力イベント設定
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent += inputTouchFlickEvent;
	}

	void OnDisable() {
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchFlickEvent -= inputTouchFlickEvent;
	}

	/// <summary>
	/// Builds the equipped-pet icon and the data list but no list icons; those come from
	/// ReCreateItemList later. RangeCheckController gets a clip rectangle a little larger than
	/// PanelClipRange for the same GUIType.
	/// </summary>
	public void SceneInit () {
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			GUIType = 1;
		}
		UpdateObjectPos();
		// リストイン・アウト用の移動範囲の設定
		CallBack.RangeCallBack rcb = new CallBack.RangeCallBack(RangeCallBack);
		Range.cb = rcb;
		Range.StopCheckRange = true;
		PetIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000, false, false, 0, -1, -1, false, EquipItemIconBase.transform);
		PetIconScr = PetIcon.GetComponent<GoeItemIcon>();
		// パレント変更に伴って原点に戻っていないことがあるので
		PetIcon.transform.localPosition = Vector3.zero;
		PetIcon.transform.localScale = Vector3.one;

		CreateItemList();
		if(GUIType == 0) {
			RangeCheckController.clipRange = new Vector4(   0.0f,  -97.0f, 770.0f,  320.0f);
		} else {
			RangeCheckController.clipRange = new Vector4(   0.0f, -130.0f, 480.0f,  530.0f);
		}
	}
	/// <summary>
	/// If the screen is inactive, it is activated for the duration so BroadcastMessage reaches the
	/// children, then deactivated again at the end. The list icons are rebuilt only while the scene
	/// type is PET.
	/// </summary>
	public void ChangeScreenRotation () {
		// 画面が表示状態で無いならば表示することで子供の表示を行わせる
		bool ScreenOpen = false;
		if(!gameObject.activeSelf) {
			ScreenOpen = true;
			EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE);
		}
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
			GUIType = 1;
		}
		BroadcastMessage("ChangeScreenRotationStretch",null,SendMessageOptions.DontRequireReceiver);
		UpdateObjectPos();
		if(GUIType == 0) {
			RangeCheckController.clipRange = new Vector4(   0.0f,  -97.0f, 770.0f,  320.0f);
		} else {
			RangeCheckController.clipRange = new Vector4(   0.0f, -130.0f, 480.0f,  530.0f);
		}
		if(EquipScene.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.PET) {
			StartCoroutine(ReCreateItemList());
		}
		if(ScreenOpen) {
			EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CHANGE);
		}
	}

	public void UpdatePetChange() {
		if(ResetFlag) {
			ResetFlag = false;
			CreateItemList();
		}
		// SupporterID 0 leaves the placeholder labels and hides the pet icon.
		UpdateNowEquipItemParam(EquipChange.SelectDeckInfo.SupporterID);
		ReCreateItemListStart();
		EquipScene.TutorialController.DrawPetUpGradeTutorial();
	}

	/// <summary>
	/// Returns the list icons to the pool and destroys the remove button. ItemIconScript is left as
	/// is and is cleared when CreateItemIconList next runs.
	/// </summary>
	void ClearItemIcon() {
		Range.reMove = false; // とりあえずReMoveを止めておく
		// SetLimitClearの所でエラー予防のために
		RangeCheckController.ClearChild();

		for(int i=0; i<ItemIconList.Count; ++i) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIconList[i]);
		}
		ItemIconList.Clear();
		if(RemoveIcon != null) {
			DestroyObject(RemoveIcon);
			RemoveIcon = null;
		}
	}

	/// <summary>
	/// Starts the coroutine.
	/// </summary>
	public void ReCreateItemListStart() {
		StartCoroutine(ReCreateItemList());
	}
	/// <summary>
	/// CreateItemIconList is always started by its string name, so the StopCoroutine call by that
	/// name can halt a build that is still running before the icons are cleared.
	/// </summary>
	public IEnumerator ReCreateItemList() {
		StopCoroutine("CreateItemIconList");
		vMove = false;
		yield return new WaitForEndOfFrame();
		ClearItemIcon();
		StartCoroutine("CreateItemIconList");
	}
	/// <summary>
	/// An inventory entry is kept only if its item id is in itemdatas, its category passes
	/// SupporterCategoryCheck, its count is above zero, and its id and level map to a
	/// supporter_data row. The list is then sorted with AscendingOrderCompare.
	/// </summary>
	public void CreateItemList() {
		// 再初期化を行う
		ItemDataList.Clear();
		Dictionary<int , GoeInventoryInfo> ItemList = GoeUserStatusManager.Instance.InventoryInfoDict;
		GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("itemdatas");
		GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("supporter_data");
		foreach(GoeInventoryInfo Info in ItemList.Values) {
			if(tdata.ContainsId(Info.itemId) == false)
				continue;
			int category = tdata.GetIntFromId(Info.itemId, "category");
			if(GoeGenericFunction.Instance.SupporterCategoryCheck(category) == false)
				continue; // 合成取得素材に類するアイテム
			if(Info.itemNum <= 0)
				continue;

			// The supporter row depends on both item id and level, and the max exp comes from that
			// row.
			int sID = GoeDataTableManager.Instance.GetSupporterDataID(Info.itemId, Info.itemLevel);
			if(sdata.ContainsId(sID) == false)
				continue;
			GoeItemClass item = new GoeItemClass();
			item.itemId = Info.itemId;
			item.itemLevel = Info.itemLevel;
			item.itemNum = Info.itemNum;
			item.itemExp = Info.itemExp;
			item.itemMaster = Info.itemMaster;
			item.itemMaxExp = sdata.GetIntFromId(sID, "exp");
			item.SortID   = tdata.GetIntFromId(Info.itemId, "sort");
			item.Category = tdata.GetIntFromId(Info.itemId, "category");
			item.Rank     = tdata.GetIntFromId(Info.itemId, "rank");
			ItemDataList.Add(item);
		}
		// ソートを行う
		ItemDataList.Sort(GoeItemClass.AscendingOrderCompare);
	}
	/// <summary>
	/// Starts by setting every label to the placeholder text and hiding the icon. A nonzero ID then
	/// overwrites the labels only if both the supporter row and the inventory entry exist, but the
	/// icon is re-initialised and shown in either case.
	/// </summary>
	private void UpdateNowEquipItemParam(int ID) {
		string Empty = GoeDataTableManager.Instance.GetText(4000052);
		PetName.text = Empty;
		PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", Empty);
		AtkLabel.text = Empty;
		HPLabel.text = Empty;
		TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", Empty);
		NonItemIcon.enabled = true;
		if(PetIcon != null) {
			PetIcon.SetActive(false);
		}
		if(ID != 0) {
			// 装備初期化に登録されている場合行う
			GoeTableData sdata = GoeDataTableManager.Instance.GetTableData("supporter_data");
			int sID = GoeDataTableManager.Instance.GetSupporterDataID(ID);
			GoeInventoryInfo Info = GoeUserStatusManager.Instance.GetItemInfo(ID);
			int Rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", ID, "rank");
			int max = GoeGenericFunction.Instance.GetSupporterMaxLevel(Rank);
			if(sdata.ContainsId(sID) && Info != null) {
				PetName.text = GoeDataTableManager.Instance.GetText(sdata.GetIntFromId(sID, "name_text_id"));
				// MAXレベルにしか付かない文字コードを表示のために書き換える
				if(Info.itemLevel != max) {
					// For example, level 3 with max 10 puts 3 into the level format, followed by
					// "/10". At max level the number is replaced by text 2017128.
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", Info.itemLevel.ToString()) + "/" + max.ToString();
				} else {
					PetLevel.text = GoeDataTableManager.Instance.GetText(2000001).Replace("%d", GoeDataTableManager.Instance.GetText(2017128)) + "/" + max.ToString();
				}
				AtkLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ID, Info.itemLevel, true, true).ToString();
				HPLabel.text = GoeGenericFunction.Instance.GetSupporterPlusParam(ID, Info.itemLevel, false, true).ToString();
				TypeLAbel.text = GoeDataTableManager.Instance.GetText(2017028).Replace("%d", GoeGenericFunction.Instance.GetSupporterType(ID));
			}
			PetIconScr.AllErase();
			PetIconScr.Init(ID, false, false, 0, -1, -1, false);
			PetIconScr.changeComit(false);
			if(PetIcon != null) {
				PetIcon.SetActive(true);
			}
			NonItemIcon.enabled = false;
		}
	}

	/// <summary>
	/// Built at most once per clear, at layout slot 0, so items start at slot 1.
	/// </summary>
	private void CreateRemoveButton() {
		if(RemoveIcon == null) {
			RemoveIcon = Instantiate(RemoveIconPrefab);
			RemoveIcon.transform.parent = Range.transform;
			RemoveIcon.transform.localScale = Vector3.one;
			RemoveIcon.transform.localPosition = CreateIconPosition(0);
			BriterenNPCRemoveIcon Scr = RemoveIcon.GetComponent<BriterenNPCRemoveIcon>();
			Scr.SetIconDown(gameObject, "SceneTap");
			Scr.SetIconClick(gameObject, "RemoveClick");
		}
	}

	/// <summary>
	/// Lays out one icon per ItemDataList entry, starting at slot 1. It pauses for a frame each
	/// time icnt reaches CreateIconCount. Because icnt starts at 1 and resets to 0, the first pause
	/// comes after CreateIconCount - 1 icons and later pauses come every CreateIconCount icons;
	/// with a count of 10, pauses follow icons 9, 19, 29 and so on.
	/// </summary>
	IEnumerator CreateItemIconList() {
		int icnt = 1;
		int count = 1;
		int PosCnt = 1;
		// リムーブボタン作成
		CreateRemoveButton();

		Range.StopCheckRange = true;
		// スクロール言った先にいるかもしれないのでさらにリセットする
		Range.transform.localPosition = Vector3.zero;
		// アイコン情報初期か
		ItemIconScript.Clear();
		ItemIconList.Clear();
		// 作成開始
		count = ItemDataList.Count;
		// ドラッグ範囲設定
		Vector3[] limit = new Vector3[4];
		// The limits span slot 0 to slot count, which is the last item's slot. For example, with
		// GUIType 0, 6 columns and 13 items, slot 13 is row 2, column 1, giving (62 + 118, -60 -
		// 246) = (180, -306).
		limit[0] = CreateIconPosition(0);
		limit[1] = CreateIconPosition(count);
		limit[2] = CreateIconPosition(count);
		limit[3] = CreateIconPosition(0);
		Range.ResetOriginPos();
		Range.SetLimitClear();
		Range.SetLimitPos(limit, 100, 100);
		Range.StopCheckRange = false;

		if(ItemDataList == null)
			yield break;
		if(ItemDataList.Count <= 0)
			yield break;
		for(int i=0; i<ItemDataList.Count; ++i) {
			GoeItemClass Class = ItemDataList[i];
			GameObject Icon = GoeIconPoolManager.Instance.CreateItemIcon(Class.itemId, false, false, 0, Class.itemNum, 0, false, Range.transform);
			if(Icon != null) {
				Icon.transform.localScale = Vector3.one;
				Icon.transform.localPosition = CreateIconPosition(PosCnt);
				GoeItemIcon Scr = Icon.GetComponent<GoeItemIcon>();
				Scr.SetIconDown(gameObject, "SceneTap");
				Scr.SetIconClick(gameObject, "IconClick");
				Scr.SetDisableUse(true);
				Scr.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
				Scr.EraseNew();
				// HashTableに登録して装備アイテムが何個あるか求める
				ItemIconScript[Class.itemId] = Scr;
				// 指定アイテム作成
				ItemIconList.Add(Icon);

				// The icon of the pet currently in the deck gets the set mark.
				if(Class.itemId == EquipChange.SelectDeckInfo.SupporterID) {
					// セットチェック
					Scr.CheckIconSet(true);
				}
			}
			PosCnt++;
			// いっぺんに１７０個以上作成するとゲームが固まることが多いので切っておく
			icnt++;
			if(icnt >= GoeDynamicStatusManager.Instance.CreateIconCount) {
				icnt = 0;
				yield return new WaitForEndOfFrame();
			}
		}
		yield return new WaitForEndOfFrame();
		// Child range checking waits until the equip-change tween has finished.
		while(EquipScene.WaitEqipChangeTween) {
			yield return new WaitForEndOfFrame();
		}
		RangeCheckController.CheckChildObject();
	}

	/// <summary>
	/// Maps a slot index to a row-major grid position. For example, with GUIType 1 (4 columns),
	/// slot 5 is row 1, column 1, giving (-187 + 118, 115 - 123) = (-69, -8).
	/// </summary>
	private Vector3 CreateIconPosition(int count) {
		Vector3 Pos = IconStartPos[GUIType];
		int y = count / ListXnum[GUIType];
		int x = count % ListXnum[GUIType];
		Pos.x += (x * IconXOffset);
		Pos.y += (y * IconYOffset);
		return Pos;
	}

	private void UpdateObjectPos() {
		ListParentPanel.clipRange = PanelClipRange[GUIType];
		Range.rangePos = new Vector2(PanelClipRange[GUIType].x,PanelClipRange[GUIType].y);
		Range.rangeSize = new Vector2(PanelClipRange[GUIType].z,PanelClipRange[GUIType].w);
	}

	/// <summary>
	/// NONE is the only report that leaves flick easing running.
	/// </summary>
	public void RangeCallBack(GoeRangeSpecification.TYPE type) {
		if(type != GoeRangeSpecification.TYPE.NONE) {
			// 全部止める
			vMove = false;
		}
	}

	/// <summary>
	/// Goes back only when the list has moved less than ClickCheckVal since touch down.
	/// </summary>
	private void TapMaskScreen() {
		float length = Vector3.Distance(TapListPos, Offset.transform.localPosition);
		if(Mathf.Abs(length) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
			return;
		// 一つ前のスクリーンに戻ってリストを作成する
		EquipScene.inputBackButtonEvent();
	}

	/// <summary>
	/// Blocked by TapCheck; when blocked, TapListPos keeps the value from the previous touch.
	/// </summary>
	public void SceneTap() {
		if(TapCheck() == false)
			return;
		vMove = false;
		TapListPos = Offset.transform.localPosition;
	}

	/// <summary>
	/// Ignored while the equip tween runs or when no pet is equipped (id 0 or below).
	/// </summary>
	public void TapNowEquip() {
		if(EquipScene.WaitEqipChangeTween)
			return;
		ClickItemID = EquipChange.SelectDeckInfo.SupporterID;
		if(ClickItemID <= 0)
			return;
		DrawItemConfirmationDialog();
	}

	/// <summary>
	/// The same drag check is repeated inside DrawItemConfirmationDialog.
	/// </summary>
	public void IconClick (GameObject gameobj) {
		if(gameobj != null) {
			// タップ中の移動が無いかチェック
			float length = Vector3.Distance(TapListPos, Offset.transform.localPosition);
			if(Mathf.Abs(length) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
				return;
			GoeItemIcon Scr = gameobj.GetComponent<GoeItemIcon>();
			ClickItemID = Scr.iconId;
			DrawItemConfirmationDialog();
		}
	}

	/// <summary>
	/// Blocked during the tutorial and when the list was dragged. Unmarks the equipped icon, then
	/// equips id 0.
	/// </summary>
	public void RemoveClick() {
		if(EquipScene.TutorialController.GetisTutorial())
			return;
		// タップ中の移動が無いかチェック
		float length = Vector3.Distance(TapListPos, Offset.transform.localPosition);
		if(Mathf.Abs(length) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
			return;
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1.0f);
		// 登録されているアイコンにクマークを設定する
		GoeItemIcon Scr = (GoeItemIcon)ItemIconScript[EquipChange.SelectDeckInfo.SupporterID];
		if(Scr != null) {
			Scr.CheckIconSet(false);
		}
		ChangeEquipSet(0);
	}
	
	private void DrawItemConfirmationDialog() {
		float length = Vector3.Distance(TapListPos, Offset.transform.localPosition);
		if(Mathf.Abs(length) >= GoeDynamicStatusManager.Instance.ClickCheckVal)
			return;
		EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.PET_CONFIRMATION);
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1.0f);
		EquipChange.UpdateSecondMask(true);
		ConfirmationDialog.SetSelectItem(ClickItemID);
		EquipScene.UpdateSupporterTickerAnchor();
	}

	public void TapBackButton() {
		StopCoroutine("CreateItemIconList");
		ClearItemIcon();
	}

	/// <summary>
	/// Both branches set the deck's SupporterID; only the non-EQUIP path also stores it in user
	/// status. The deck is then saved to TempDeckInfo at SelectEquipChangeDeck for EQUIP, or to
	/// user status at index SelectDeck - 1 otherwise.
	/// </summary>
	private void ChangeEquipSet (int ID) {
		if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP) {
			EquipChange.SelectDeckInfo.SupporterID = ID;
		} else {
			EquipChange.SelectDeckInfo.SupporterID = ID;
			// ユーザー情報にも指定する
			GoeUserStatusManager.Instance.SetSupporterItemId(ID);
		}
		if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP) {
			GoeDynamicStatusManager.Instance.TempDeckInfo[GoeDynamicStatusManager.Instance.SelectEquipChangeDeck] = EquipChange.SelectDeckInfo;
		} else {
			GoeUserStatusManager.Instance.SetDeckInfo(EquipChange.SelectDeckInfo, GoeDynamicStatusManager.Instance.SelectDeck - 1);
		}
		EquipScene.isPetUpdate = true;
		EquipScene.UpdateStatus();
		ClickItemID = -1;
		// 装備アイテムの情報を登録
		EquipChange.EquipSupporterID = ID;
		// とりあえずBackを擬似的に実行
		EquipScene.TapSecondBackButton();
	}

	/// <summary>
	/// The old mark is removed before ChangeEquipSet overwrites SupporterID, because the lookup
	/// needs the previous id.
	/// </summary>
	public void TapEquipButton() {
		// 登録されているものに対してのクマ消去
		GoeItemIcon Scr = (GoeItemIcon)ItemIconScript[EquipChange.SelectDeckInfo.SupporterID];
		if(Scr != null) {
			Scr.CheckIconSet(false);
		}
		// 新規登録の項目にクマを付ける
		Scr = (GoeItemIcon)ItemIconScript[ClickItemID];
		if(Scr != null) {
			Scr.CheckIconSet(true);
			Scr.EraseNew();
		}
		GoeUserStatusManager.Instance.SetEquipItemIDList(ClickItemID);
		// 装備アイテムの情報を登録
		EquipChange.EquipSupporterID = ClickItemID;
		ChangeEquipSet(ClickItemID);
	}

	/// <summary>
	/// Clears the list icons before switching to the upgrade view for ClickItemID.
	/// </summary>
	public void TapUpGradeButton() {
		StopCoroutine("CreateItemIconList");
		ClearItemIcon();
		EquipScene.DrawSupporterItemUpGrade(ClickItemID);
	}

	public void TapEvolutionButton() {
		EquipScene.DrawSupporterEvolution(ClickItemID);
	}

	// 設定表示中などはTapを禁止する
	private bool TapCheck() {
		// Taps pass only if the ticker is not tapped, no popup is showing, the confirmation dialog
		// is closed, the scene type is PET and the FinishTutorial value is nonzero.
		if(EquipScene.Status.SupporterEicker.GetTapTicker())
			return false;

		if(GoePopUpManager.Instance.CheckDrawPopUp())
			return false;
		if(ConfirmationDialog.DrawItemConfirmationDialog)
			return false;
		if(EquipScene.SceneType != GoeItemEquipUpgrade.SCENE_TYPE.PET)
			return false;
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 0)
			return false;
		return true;
	}

	/// <summary>
	/// Rebuilds the data but leaves the list empty; AllResetScene instead rebuilds the icons too.
	/// </summary>
	public void ResetScene() {
		EquipChange.UpdateSecondMask(false);
		CreateItemList();
		StopCoroutine("CreateItemIconList");
		vMove = false;
		ClearItemIcon();
	}

	public void AllResetScene() {
		EquipChange.UpdateSecondMask(false);
		CreateItemList();
		StartCoroutine(ReCreateItemList());
	}

	/// <summary>
	/// シーン遷移で呼ばれる関数
	/// </summary>
	public void RecyclingIcon() {
		// Unlike ClearItemIcon, this also returns PetIcon to the pool and nulls it.
		RangeCheckController.ClearChild();
		if(PetIcon != null) {
			GoeIconPoolManager.Instance.RecycleItemIcon(PetIcon);
			PetIcon = null;
		}
		int i;
		for(i = 0; i < ItemIconList.Count; i++) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIconList[i]);
		}
		ItemIconList.Clear();
	}

	/// <summary>
	/// 装備できる武器リストの要素をを返す.NULLの時は0
	/// </summary>
	/// <returns>The item data list count.</returns>
	public int GetItemDataListCount() {
		if(ItemDataList == null)
			return 0;
		return ItemDataList.Count;
	}

	/// <summary>
	/// Eases Offset toward MovePos with a 0.1 s smooth time. Easing stops within 0.001 units of the
	/// target, or at once if Offset is null or Range.reMove is set.
	/// </summary>
	void Update () {
        if (vMove)
        {
            if (Offset != null && Range.reMove == false)
            {
                Offset.transform.localPosition = Vector3.SmoothDamp(Offset.transform.localPosition, MovePos, ref velocity, 0.1f);
                if (Vector3.Distance(Offset.transform.localPosition, MovePos) <= 0.001f)
                {
                    vMove = false;
                }
            }
            else
            {
                vMove = false;
            }
        }
	}
	// Windows用入力デバイス
	private void inputTouchMoveDeltaEvent(Vector2 pos) {
		if(TapCheck() == false)
			return;
		// 方向を見て方向を変えるアイコン読み込み
		Vector3 Pos = Offset.transform.localPosition;
		// Only the vertical delta is applied, moving Offset directly with no easing.
		Pos.y += pos.y;
		Offset.transform.localPosition = Pos;
	}
	// 入力渡し
	private void inputTouchFlickEvent (Vector2 pos) {
		if(TapCheck() == false)
			return;
		if(Offset != null) {
			vMove = true;
			MovePos = Offset.transform.localPosition;
			// The target is the current position plus the flick's y times EquipListFlickRatioY; a
			// flick of 200 with a ratio of 1.5 sets a target 300 units further along y.
			MovePos.y += pos.y * GoeDynamicStatusManager.Instance.EquipListFlickRatioY;
		}
	}
}
