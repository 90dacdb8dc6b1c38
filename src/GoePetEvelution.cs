/*
 * Builds a scrollable list of the evolutions open to one selected supporter, then carries a chosen
 * evolution through confirmation, the server request, the effects and a follow-up equip step.
 * SetEvolutionScene gathers the matching table rows and spawns one menu per target. A menu's
 * button calls TapEvolutionButton, which stores the choice and opens the check dialog. After
 * confirmation, WaitCloseCheckDialog waits for the dialog to close and posts the request, and
 * FinEvolutionSupporter saves the result and plays the effects. FinEvolutionEffect then equips
 * directly or reopens the dialog in equip mode, and ChangeEquipSupporter posts any deck change
 * before TapBackButton tears the list down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoePetEvelution : MonoBehaviour {

	public GoeItemEquipUpgrade EquipScene = null;

	public GoePetEvolutionCheckDialog PetEvolutionCheckDialog = null;

	public UIDraggablePanel DraggablePanel = null;
	public UIPanel RootPanel = null;
	
	public UILabel Gold = null;
	
	public GameObject PetEvolutionMenuPrefab = null;
	public GameObject ListRoot = null;
	
	public GameObject newItemGetPrefab;
	
	public GameObject EvolutionEffectPrefab = null;
	private	GameObject		EvolutionEffect = null;
	
	
	private int	SelectSupporterID = -1;				// 進化するサポーターのID
	
	/// <summary>
	/// These hold the chosen evolution's target ID, material ID, material count, coin cost and
	/// type. TapEvolutionButton copies them from the tapped menu, and the request, the effect and
	/// the equip step read them later.
	/// </summary>
	private int aid;
	private int mid;
	private int mnum;
	private int needCoin;
	private int type;
	
	private List<int> SupporterIDList = new List<int>();	// そのIDに進化する一覧
	
	/// <summary>
	/// Spawned menu objects and their scripts, added in step at the same indices, so TapBackButton
	/// can recycle each menu's icons and destroy its object.
	/// </summary>
	private List<GameObject> SupporterMenuList = new List<GameObject>();
	private List<GoePetEvolutionMenu> SupporterMenuScriptList = new List<GoePetEvolutionMenu>();
	
	private	GoeTableData	tdata = null;
	
	/// <summary>
	/// Set true when the dialog opens. The dialog's FinishEndTween sets it false, which ends the
	/// wait loop in WaitCloseCheckDialog.
	/// </summary>
	public bool	DrawEvolutionSupporterCheckDialog = false;	// 表示 : 非表示

	/// <summary>
	/// Set when the evolution is confirmed and cleared in FinEvolutionEffect.
	/// </summary>
	public bool	isEvolutionEffect = false;
	
	/// <summary>
	/// Reset before each CreateNewDeckInfo call, which sets it when any deck slot is copied into
	/// the outgoing array. ChangeEquipSupporter posts the deck only when it ends true.
	/// </summary>
	private bool ChangeDeck;
	private bool newFlag;
	
	
	// Use this for initialization
	public void SetEvolutionScene (int id) {
		// Clearing the lists only drops references. The spawned menu objects are destroyed by
		// TapBackButton, not here.
		SelectSupporterID = id;
		SupporterIDList.Clear();
		SupporterMenuList.Clear();
		SupporterMenuScriptList.Clear();
		ListRoot.transform.localPosition = Vector3.zero;
		// Resets scroll position and the NGUI clip rectangle (center x, center y, width, height),
		// so the visible window spans y = -245 to 205.
		RootPanel.clipRange = new Vector4(0.0f, -20.0f, 1000.0f, 450.0f);
		Gold.text = GoeUserStatusManager.Instance.GetGold().ToString();
		// A missing table returns early, leaving an empty list with the draggable panel in its
		// previous state.
		tdata = GoeDataTableManager.Instance.GetTableData("mst_supporter_evolution");
		if(tdata == null) {
			return;
		}

		// 進化するものをすべてリストに加える
		for(int i = 0; i < tdata.GetDataCount(); i++) {
			// キー : s_id
			if(tdata.ContainsKey("s_id") == false) {
				continue;
			}
			
			// キー : id
			if(tdata.ContainsKey("id") == false) {
				continue;
			}
			
			// 選択したサポーターのIDと同じか
			int tid = tdata.GetIntFromIndex(i, "s_id");
			if(tid != SelectSupporterID) {
				continue;
			}
			
			// リストに加える
			int sid = tdata.GetIntFromIndex(i, "id");
			
			// IndexOf skips ids already added, so several rows sharing an id produce a single
			// menu.
			if(SupporterIDList.IndexOf(sid) == -1) {
				SupporterIDList.Add(sid);
			}
		}

		// 進化するサポーターリストの数に応じて Draggable Panel の有効無効を切り替え
		if(SupporterIDList.Count < 3) {
			// With fewer than three entries the menus fit the clip window, so dragging is off.
			// Menus at y = 100 and -100 fit inside -245..205, but a third at -300 does not.
			DraggablePanel.enabled = false;
		} else {
			DraggablePanel.enabled = true;
		}
		
		// 進化するサポーターリストを作る
		CreateEvolutionSupporterList();
	}

	// 進化するサポーターリストの作成
	void CreateEvolutionSupporterList() {
		// 数チェック
		if(SupporterIDList.Count <= 0) {
			return;
		}
		
		// 進化するサポーターのメニューを作成
		for(int i = 0; i < SupporterIDList.Count; i++) {
			// サポーターリストからID取得
			int	tid = SupporterIDList[i];
			
			// 先にメニューリストに詰めておく
			GameObject go = UnityEngine.Object.Instantiate( PetEvolutionMenuPrefab );
			SupporterMenuList.Add(go);
			
			// メニューの設定
			go.transform.parent = ListRoot.transform;
			// Each menu sits 200 units below the previous one, starting at y = 100, so indices 0,
			// 1 and 2 give 100, -100 and -300.
			go.transform.localPosition = new Vector3(0.0f, (i*(-200) + 100), 0.0f);
			go.transform.localScale = Vector3.one;
			
			// 各メニュー スクリプトとるやつ
			GoePetEvolutionMenu	menuS = go.GetComponent<GoePetEvolutionMenu>();

			// Draggable Panel をア設定
			menuS.DragPanelContents.draggablePanel = DraggablePanel;
			
			// 各サポーターリストのスクリプトの情報を設定
			menuS.SetData(tid, tdata, this);
			
			// スクリプトもリストに詰めておく
			SupporterMenuScriptList.Add(menuS);
		}
	}

	/// <summary>
	/// Called by a menu whose checks passed. It keeps the values for the later request, opens the
	/// dialog in evolution mode on the target ID and turns on the background mask.
	/// </summary>
	public void TapEvolutionButton( int _aid, int _mid, int _mnum, int _needCoin, int _type, bool _newFlag ) {
		DrawEvolutionSupporterCheckDialog = true;
		this.aid = _aid;
		this.mid = _mid;
		this.mnum = _mnum;
		this.needCoin = _needCoin;
		this.type = _type;
		this.newFlag = _newFlag;

        PetEvolutionCheckDialog.SetDialogInfo(aid, GoePetEvolutionCheckDialog.DIALOG_TYPE.EVOLUTION);
        EquipScene.EquipChange.UpdateSecondMask(true);
	}

	/// <summary>
	/// Called by the dialog's OK in evolution mode. The request is deferred to a coroutine because
	/// the dialog is still closing at this point.
	/// </summary>
	public void PostEvolutionSupporter() {
		isEvolutionEffect = true;
		StartCoroutine(WaitCloseCheckDialog());
	}
	
	IEnumerator WaitCloseCheckDialog() {
		while(DrawEvolutionSupporterCheckDialog == true) {
			yield return new WaitForEndOfFrame();
		}
        // Slots holding the old supporter are switched to aid when the player has one or fewer of
        // the old supporter, per the BEFORE_EVOLUTION rule in CheckSetDeckInfo.
        ChangeDeck = false;
        GoeDeckInfo[] DeckInfo = CreateNewDeckInfo(DECK_CHECKTYPE.BEFORE_EVOLUTION, this.aid);
        string str = GoeGenericFunction.Instance.CreatePostFormString(DeckInfo);

        // The remaining gold is computed locally and sent with the request. For example, 5000 gold
        // with a 1200 cost sends 3800.
        long afterGold = GoeUserStatusManager.Instance.GetGold() - needCoin;
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinEvolutionSupporter);
        GalreBexVariable.Instance.EvolutionSupporter(SelectSupporterID, aid, mid, mnum, needCoin, afterGold, str, cb);
	}
	
	/// <summary>
	/// Any code other than s_OK saves nothing and plays no effect, so the list stays open.
	/// </summary>
	private	void FinEvolutionSupporter( GalreBex.ErrorCode eCode ) {
		if(eCode == GalreBex.ErrorCode.s_OK){
			// Savedata Tableを更新
			SetResultEvolutionSupporterData();
			StartCoroutine(StartEvolutionEffect());
		}
	}
	
	
	//進化演出
	private	IEnumerator	StartEvolutionEffect() {
		// Spawns the effect under this object at z = -500 and waits for the effect's own coroutine
		// to finish before destroying it.
		EvolutionEffect = Instantiate(	EvolutionEffectPrefab );
		
		Transform t = EvolutionEffect.transform;
		t.parent = transform;
		t.localPosition = new Vector3( 0.0f, 0.0f, -500.0f );
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		
		GoeEvolutionEffect	Scr = EvolutionEffect.GetComponent<GoeEvolutionEffect>();
		
		yield return StartCoroutine(Scr.StartEvolutionEffect(SelectSupporterID,aid,mid));
		
		t = null;
		Scr = null;
		
		// 演出終了
		if(EvolutionEffect != null){
			DestroyObject(EvolutionEffect);
		}
		EvolutionEffect = null;
		
		
		GameObject	newItemGetObject;
		
		// 新規取得演出
		newItemGetObject = Instantiate( newItemGetPrefab );
		
		if(newItemGetObject != null){
			Transform	mt	=	newItemGetObject.transform;
			
			mt.parent			=	transform;
			mt.localPosition	=	Vector3.zero;
			mt.localRotation	=	Quaternion.identity;
			mt.localScale		=	Vector3.one;
			
			GoeNewItemGet	newItemGetScr	=	newItemGetObject.GetComponent<GoeNewItemGet>();
			
			if(newItemGetScr != null){
				// The item-get display receives this object and the name FinEvolutionEffect as its
				// finish receiver, which continues the flow once it ends.
				newItemGetScr.SetFinishEventReceiver(this.gameObject,"FinEvolutionEffect");
				
				// Type 0 and type 1 each set their own flag, and any other value sets neither.
				if(type == 0) {
					newItemGetScr.EvolutionType = true;
				} else if(type == 1) {
					newItemGetScr.OtherEvolutionTYpe = true;
				}
				
				List<GoeItemGetInfo>	listNewItemInfo	=	new List<GoeItemGetInfo>();
				GoeItemGetInfo	itemGetInfo	=	new GoeItemGetInfo(aid, newFlag);
				listNewItemInfo.Add(itemGetInfo);
				
				newItemGetScr.Init(listNewItemInfo, false, true, true);
			}
		}
		
		
	}

	/// <summary>
	/// The dialog flag is set again because the same dialog is reused for the equip question. If
	/// the evolved ID is already the equipped supporter, the deck update runs at once; otherwise
	/// the dialog reopens in equip mode.
	/// </summary>
	void FinEvolutionEffect() {
        DrawEvolutionSupporterCheckDialog = true;
        isEvolutionEffect = false;

        if (EquipScene.EquipChange.EquipSupporterID == this.aid) {
            ChangeEquipSupporter(true);
        } else {
            PetEvolutionCheckDialog.SetDialogInfo(aid, GoePetEvolutionCheckDialog.DIALOG_TYPE.EQUIP);
            EquipScene.EquipChange.UpdateSecondMask(true);
        }
	}
	
	private	void	SetResultEvolutionSupporterData() {
		// The server result is read from ResultEvolutionSupporterData. Each key is optional and is
		// skipped when absent.
		Hashtable	ht = GoeDynamicStatusManager.Instance.ResultEvolutionSupporterData;
		
		if(ht == null) {
			return;
		}
		
		if(ht.ContainsKey("after_gold")) {
			// after_gold may come back boxed as int or as long, so its type is checked first,
			// because unboxing to the wrong type throws.
			if( ht["after_gold"].GetType() == typeof(int) ) {
				GoeUserStatusManager.Instance.SaveGold((int)ht["after_gold"]);
			} else {
				GoeUserStatusManager.Instance.SaveGold((long)ht["after_gold"]);
			}		
		}
		
		// 進化素材を保存
		if(ht.ContainsKey("bsid")) {
			GoeUserStatusManager.Instance.SaveItemData((Hashtable)ht["bsid"]);
		}
		
		// サポーターを保存
		if(ht.ContainsKey("asid")) {
			GoeUserStatusManager.Instance.SaveItemData((Hashtable)ht["asid"]);
		}
		
		// 黒子の情報を保存
		if(ht.ContainsKey("chara_info")) {
			GoeGenericFunction.Instance.SetCharacterData((Hashtable)ht["chara_info"]);
		}		
		
		
		// 育成デッキ
		if(ht.ContainsKey("npc_formation")) {
            GoeGenericFunction.Instance.SaveUserDeckInfo((ArrayList)ht["npc_formation"]);
		}
		
		// 進化素材所持数を設定
		if(ht.ContainsKey("aumn")) {
			// aumn is unboxed as int and stored as the new held count of material mid.
			int tmpnum = (int)ht["aumn"];
			GoeUserStatusManager.Instance.SetItemNumInfo(mid, tmpnum);
		}
		
	}
	
	/// <summary>
	/// Selects which rule CheckSetDeckInfo applies: before evolution, equipping the new supporter,
	/// or unequipping.
	/// </summary>
	private enum DECK_CHECKTYPE {
		BEFORE_EVOLUTION,
		EQUIP,
		CANCEL
	};
	
	// 進化前の判定で育成デッキ用の情報を再構築
	private GoeDeckInfo [] CreateNewDeckInfo(DECK_CHECKTYPE _type, int newID) {
		
		GoeDeckInfo[] DeckInfo = GoeUserStatusManager.Instance.GetDeckInfo();
		
		// The output has MaxExtensionDeckNum slots. Slots past the saved deck's length are skipped
		// and stay null.
		GoeDeckInfo[] DestDeckInfo = new GoeDeckInfo[GoeDynamicStatusManager.Instance.MaxExtensionDeckNum];
		
		// 進化するサポーターの入手判定取得
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectSupporterID);
		
		
		for(int i = 0; i < DestDeckInfo.Length; i++) {
			if(i >= DeckInfo.Length) {
				continue;
			}
			DestDeckInfo[i] = new GoeDeckInfo();
			DestDeckInfo[i].Init();
			int setID = 0;
			bool isDeckDataCopy = CheckSetDeckInfo(_type, DeckInfo[i], itemInfo, i, out setID, newID);
			
			if(isDeckDataCopy == true) {
				// 育成デッキのデータがかわる
				this.ChangeDeck = true;
				
				// Copies the slot unchanged except for its supporter, which becomes setID.
				DestDeckInfo[i].DeckID							=		DeckInfo[i].DeckID;
				DestDeckInfo[i].NpcIDs[0]				=		DeckInfo[i].NpcIDs[0];
				DestDeckInfo[i].NpcIDs[1]				=		DeckInfo[i].NpcIDs[1];
				DestDeckInfo[i].NpcIDs[2]				=		DeckInfo[i].NpcIDs[2];
				DestDeckInfo[i].NpcIDs[3]				=		DeckInfo[i].NpcIDs[3];
				DestDeckInfo[i].WeaponID				=		DeckInfo[i].WeaponID;
				DestDeckInfo[i].AccesID					=		DeckInfo[i].AccesID;
				DestDeckInfo[i].DressID					=		DeckInfo[i].DressID;
				DestDeckInfo[i].PrincessAccesID[0]	=		DeckInfo[i].PrincessAccesID[0];
				DestDeckInfo[i].PrincessAccesID[1]	=		DeckInfo[i].PrincessAccesID[1];
				DestDeckInfo[i].SupporterID			=		setID;
			} else {
				// デッキマスターの時
				if(_type == DECK_CHECKTYPE.BEFORE_EVOLUTION) {
					// Before evolution, when the next scene is STAGE_SELECT, every slot is copied
					// unchanged, so the post carries the whole deck and ChangeDeck is set.
					if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.STAGE_SELECT){
						this.ChangeDeck = true;
						
						DestDeckInfo[i].DeckID							=		DeckInfo[i].DeckID;
						DestDeckInfo[i].NpcIDs[0]				=		DeckInfo[i].NpcIDs[0];
						DestDeckInfo[i].NpcIDs[1]				=		DeckInfo[i].NpcIDs[1];
						DestDeckInfo[i].NpcIDs[2]				=		DeckInfo[i].NpcIDs[2];
						DestDeckInfo[i].NpcIDs[3]				=		DeckInfo[i].NpcIDs[3];
						DestDeckInfo[i].WeaponID				=		DeckInfo[i].WeaponID;
						DestDeckInfo[i].AccesID					=		DeckInfo[i].AccesID;
						DestDeckInfo[i].DressID					=		DeckInfo[i].DressID;
						DestDeckInfo[i].PrincessAccesID[0]	=		DeckInfo[i].PrincessAccesID[0];
						DestDeckInfo[i].PrincessAccesID[1]	=		DeckInfo[i].PrincessAccesID[1];
						DestDeckInfo[i].SupporterID			=		DeckInfo[i].SupporterID;
					}
				}
			}
			
			// End装備からのデッキの変更
			if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.EQUIP) {
				// When the next scene is EQUIP, the temporary deck slot at the same index is
				// checked with the same rule, and its supporter is replaced when the rule says to
				// rewrite.
				GoeDeckInfo checkDeckInfo = GoeDynamicStatusManager.Instance.TempDeckInfo[i];
				
				isDeckDataCopy = CheckSetDeckInfo(_type, checkDeckInfo, itemInfo, i, out setID, newID);
				
				if(isDeckDataCopy == true) {
					checkDeckInfo.SupporterID = setID;
					GoeDynamicStatusManager.Instance.TempDeckInfo[i] = checkDeckInfo;
				}
			}
			
		}

		
		return DestDeckInfo;
	}
	
	/// <summary>
	/// Returns whether a slot must be rewritten, with the supporter it gets in setID (newID by
	/// default). BEFORE_EVOLUTION is true only for old-supporter slots when one or fewer remain.
	/// EQUIP is true for old-supporter slots with none left. Otherwise, other slots keep their own
	/// ID, and the selected slot writes newID into the equip scene's state, returning true unless
	/// the next scene is EQUIP. CANCEL is true only for old-supporter slots with none left;
	/// otherwise it keeps the slot's ID.
	/// </summary>
	private bool CheckSetDeckInfo(DECK_CHECKTYPE _type, GoeDeckInfo Info, GoeInventoryInfo iInfo, int index, out int setID, int newID) {
		
		setID = newID;
		
		if(_type == DECK_CHECKTYPE.BEFORE_EVOLUTION) {
			if(Info.SupporterID == SelectSupporterID){
				if(iInfo.itemNum <= 1){
					return true;
				}
			}
			return false;
		} else if(_type == DECK_CHECKTYPE.EQUIP) {
			if(Info.SupporterID == SelectSupporterID){
				if(iInfo.itemNum <= 0){
					return true;
				}
			}
			if(index != EquipScene.SelectDeckIndex){
				setID = Info.SupporterID;
			} else {
				EquipScene.SelectDeckInfo.SupporterID = setID;
				EquipScene.EquipChange.SelectDeckInfo.SupporterID = setID;
				EquipScene.EquipSupporterID = setID;
				EquipScene.EquipChange.EquipSupporterID = setID;
				if(GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.EQUIP) {
					return true;				
				}
			}
			return false;
		}else if(_type == DECK_CHECKTYPE.CANCEL) {
			if(Info.SupporterID == SelectSupporterID){
				if(iInfo.itemNum <= 0){
					return true;
				}
			}
			setID = Info.SupporterID;
			return false;
		}
		
		return true;
	}
	
	
	// サポーター付け替え
	public void ChangeEquipSupporter(bool _equip)
    {		
		DECK_CHECKTYPE	dType = DECK_CHECKTYPE.CANCEL;
		
		// 付ける or 外す
		if(_equip) {
			dType = DECK_CHECKTYPE.EQUIP;
		}
		
		// Cancel passes newID 0, so under the CANCEL rule, slots holding a supporter the player
		// has none of are rewritten to 0.
		int	newID = 0;
		
		if(_equip) {
			newID = aid;
		}
		
		
		// 育成デッキの変更判定
		this.ChangeDeck = false;
		GoeDeckInfo[] DeckInfo = CreateNewDeckInfo(dType, newID);
		
		// The deck is posted only when a slot changed. Otherwise the success callback runs
		// directly, so teardown follows the same path.
		if(this.ChangeDeck == true){
			// 育成デッキ変更
			string str = GoeGenericFunction.Instance.CreatePostFormString(DeckInfo);
			CallBack.NetWorkCallBack	cb = new CallBack.NetWorkCallBack(FinPostChangeNPC);
			GalreBexVariable.Instance.ChangeNPCFormation(str, cb);
			
			// 企画シーン & 今のシーンの企画 & きせかえ変更ありの場合　企画変更用データを更新
			if(GoeDynamicStatusManager.Instance.NextAddScene == GoeSceneManager.SCENE.STAGE_SELECT){
				// SelectDeck minus one is compared with SelectDeckIndex. For example, SelectDeck 2
				// matches index 1.
				if(GoeDynamicStatusManager.Instance.SelectDeck - 1 == EquipScene.SelectDeckIndex) {
					EquipScene.CurrentEquipWeaponID	=	DeckInfo[EquipScene.SelectDeckIndex].WeaponID;
				}
			}
		} else {
			FinPostChangeNPC(GalreBex.ErrorCode.s_OK);
		}
	}
	
	private	void	FinPostChangeNPC(GalreBex.ErrorCode eCode){
		// On a failed post nothing is torn down and the status is not restored.
		if(eCode == GalreBex.ErrorCode.s_OK) {
			NorvaLixManager.Instance.UpdatePlayerParam();
			
			// 進化した後の一覧終了
			TapBackButton();
			
			// ステータス元に戻す
			EquipScene.BackStatusForPetEvolution();
		}
	}
	
	public void TapBackButton() {
		// Each menu's pooled icons are handed back before its object is destroyed, and then both
		// lists are emptied.
		for(int i = 0; i < SupporterMenuList.Count; i++) {
			GoePetEvolutionMenu	petMenu	 =	SupporterMenuScriptList[i];
			
			petMenu.RecyclingIcon();
			
				
			GameObject	tgo	=	SupporterMenuList[i];
			DestroyObject(tgo);
		}
		
		SupporterMenuList.Clear();
		SupporterMenuScriptList.Clear();
	}
}
