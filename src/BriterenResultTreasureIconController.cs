using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// かきわけアイテムController
/// </summary>
public class BriterenResultTreasureIconController : GoeResultController {
	/// <summary>
	/// Number of the icon stack.
	/// </summary>
	public int iconStackNum = 6;

	/// <summary>
	/// パネルのオブジェクト
	/// </summary>
	public GameObject panelObject;

	/// <summary>
	/// パネル
	/// </summary>
	private UIPanel panel;

	/// <summary>
	/// アイテムアイコンの原点X
	/// </summary>
	public float base_point_x = 0.0f;

	/// <summary>
	/// アイテムアイコンの原点Y
	/// </summary>
	public float base_point_y = -122.0f;

	/// <summary>
	/// アイテムアイコンの原点Z
	/// </summary>
	public float base_point_z = 8.0f;

	/// <summary>
	/// 表示アイテム間距離
	/// </summary>
	public float between_length = 60.0f;

	/// <summary>
	/// アイテムアイコンプレハブ
	/// </summary>
	public GameObject iconPrefab;

	/// <summary>
	/// Gets or sets the icon prefab2.
	/// </summary>
	/// <value>The icon prefab2.</value>
	public GameObject iconPrefab2;

	/// <summary>
	/// Gets or sets the icon prefab3.
	/// </summary>
	/// <value>The icon prefab3.</value>
	public GameObject iconPrefab3;

	/// <summary>
	/// Gets or sets the icon prefabs of type.
	/// </summary>
	/// <value>The icon prefabs of type.</value>
	public GameObject[] iconPrefabsOfType;

	/// <summary>
	/// スタック中のアイテム数のオブジェクト
	/// </summary>
	public GameObject remainCountObject;


	/// <summary>
	/// スタック中アイテム数テキストの表示形式
	/// </summary>
	public string remainCountTextExp = string.Empty;

	/// <summary>
	/// スタック中のアイテム数テキスト
	/// </summary>
	private UILabel remainCountLabel;

	/// <summary>
	/// 取得ボタンラベル
	/// </summary>
	public UILabel btnLabel;

	/// <summary>
	/// 取得ボタンの点滅アニメーション
	/// </summary>
	public UITweener btnTweener;

	/// <summary>
	/// Gets or sets the treasure controller.
	/// </summary>
	/// <value>The treasure controller.</value>
	public NorvaLixResultTreasureController TreasureController { get; set; }

	/// <summary>
	/// 使用するタイプ一覧
	/// </summary>
	public QuataTec.TreasureType[] useTypes = new QuataTec.TreasureType[]{
		QuataTec.TreasureType.none
	};

	/// <summary>
	/// パネルのアイテム列
	/// </summary>
	private Queue iconStack = new Queue();


	/// <summary>
	/// ボタンを押した後の移動先にあるアイテム列
	/// </summary>
	protected Queue iconQueue = new Queue();

	/// <summary>
	/// トレジャーリストコントローラ
	/// </summary>
	public BriterenResultTreasureListController listController;

	/// <summary>
	/// エフェクト位置左下のポイント
	/// </summary>
	public Transform effectTargetLT;

	/// <summary>
	/// エフェクト位置右下のポイント
	/// </summary>
	public Transform effectTargetRB;

	/// <summary>
	/// アイテム取得状態かどうか
	/// </summary>
	private bool isPressed = false;

	/// <summary>
	/// アイテム取得演出最初の移動秒数
	/// </summary>
	public float getDelayTime = 0.3f;

	/// <summary>
	/// アイテム取得連鎖秒数
	/// </summary>
	public float startChainTime = 1.0f;

	/// <summary>
	/// アイテム取得演出移動秒数
	/// </summary>
	public float nextDelayTime = 0.1f;

	/// <summary>
	/// アイテム取得連鎖状態かどうか
	/// </summary>
	private bool isStartChain = false;

	/// <summary>
	/// タイマー（取得演出用）
	/// </summary>
	private float getTimer = 0.0f;

	private bool isEnablePressBtn = true;

	/// <summary>
	/// 全取得中かどうか
	/// </summary>
	private bool isAll = false;

	/// <summary>
	/// 全取得完了時の通知
	/// </summary>
	private GetAllMessage getAllMessage;

	/// <summary>
	/// Gets or sets the play item identifier.
	/// </summary>
	/// <value>The play item identifier.</value>
	private int PlayItemId { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether this instance is new.
	/// </summary>
	/// <value><c>true</c> if this instance is new; otherwise, <c>false</c>.</value>
	private bool IsNew { get; set; }

	/// <summary>
	/// Gets the new item queue.
	/// </summary>
	/// <value>The new item queue.</value>
	private Queue<int> newItemQueue = new Queue<int>(); 

	/// <summary>
	/// Gets or sets a value indicating whether this instance is release action.
	/// </summary>
	/// <value><c>true</c> if this instance is release action; otherwise, <c>false</c>.</value>
	private bool IsReleaseAction { get; set; }

	/// <summary>
	/// Gets or sets the new item get parent transform.
	/// </summary>
	/// <value>The new item get parent transform.</value>
	public Transform newItemGetParentTransform;

	/// <summary>
	/// Gets or sets the new item get prefab.
	/// </summary>
	/// <value>The new item get prefab.</value>
	public GameObject newItemGetPrefab;

	/// <summary>
	/// Gets a value indicating whether this instance is new item get perform.
	/// </summary>
	/// <value><c>true</c> if this instance is new item get perform; otherwise, <c>false</c>.</value>
	private bool IsNewItemGetPerform
	{
		get 
		{
			if (this.TreasureController == null)
			{
				return false;
			}
			return this.TreasureController.isNewItemGetPerform;
		}
		set 
		{
			if (this.TreasureController != null)
			{
				this.TreasureController.isNewItemGetPerform = value;
			}
		}
	}

	/// <summary>
	/// 最初
	/// </summary>
	void Awake() {
		this.IsNew = false;
		this.newItemQueue.Clear();
	}


	/// <summary>
	/// 更新前処理
	/// </summary>
	void Start() {
		NorvaLixResultManager manager = NorvaLixResultManager.Instance;
		foreach (QuataTec.TreasureType tmpType in this.useTypes) {
			setIcon(manager.getTreasureArray(tmpType), tmpType);
		}
		this.updateButton();

	}


	// フレーム更新
	void Update() {
		// Skip is read every frame even when not pressed, so TreasureController must be set before
		// the first Update.
		bool isSkip = TreasureController.CheckSkip();
		if (this.isPressed) {
			// スキップボタンのチェック
			if (isSkip) {
				// While skipping, a waiting new-item animation starts only when none is playing,
				// and collecting continues every frame without waiting for the timer.
				if(!this.IsNewItemGetPerform && newItemQueue.Count > 0)
				{
					var newGetItemId = this.newItemQueue.Dequeue();
					this.CreateNewItemGetPerform(newGetItemId);
					this.IsNew = false;
				}
				this.getIcon();
			} else {
				this.getTimer += Time.deltaTime;
				// The timer keeps running during a new-item animation but no icon is collected
				// until it ends.
				if(this.IsNewItemGetPerform)
				{
					return;
				}

				// Both branches share nextDelayTime; the first collection after the press sets
				// isStartChain, which only changes the move duration of the icons behind.
				if (this.isStartChain) {
					if (getTimer > nextDelayTime) {
						this.getTimer = 0.0f;
						if(this.IsNew)
						{
							var newGetItemId = this.newItemQueue.Dequeue();
							this.IsNew = false;
							// If the new-item animation cannot start, collection goes on at once
							// so the queue still drains.
							if(!this.CreateNewItemGetPerform(newGetItemId))
							{
								this.getIcon();
							}
						}
						else
						{
							this.getIcon();
						}
					}
				} else {
					if (this.getTimer > this.nextDelayTime) {
						this.getTimer = 0.0f;
						if(this.IsNew)
						{
							var newGetItemId = this.newItemQueue.Dequeue();
							this.IsNew = false;
							if(!this.CreateNewItemGetPerform(newGetItemId))
							{
								this.isStartChain = true;
								this.getIcon();
							}
						}
						else
						{
							this.isStartChain = true;
							this.getIcon();
						}


					}
				}
			}
		}
	}


	/// <summary>
	/// トレジャー表示リストにアイテムを追加する
	/// </summary>
	/// <param name="list">List.</param>
	/// <param name="type">Type.</param>
	public void setIcon(ArrayList list, QuataTec.TreasureType type) {
		// effectType starts as the type passed in and is overwritten for each item, so every item
		// gets a type from its own drop type or falls back to the list type.
		QuataTec.TreasureType effectType = type;
		for (int i = 0; i < list.Count; i++) {
			ST_BATTLE_RESULT_ITEM_DATA data = (ST_BATTLE_RESULT_ITEM_DATA)list[i];
			bool addFlag = false;
			// For a type not in useTypes, or none, addFlag stays false and the whole list is
			// dropped.
			if (this.isUsingType(type)) {
				switch (data.dropItemtype) {
				case NorvaLix.DropItemType.RainbowBox:
					addFlag = true;
					effectType = QuataTec.TreasureType.rainbow;
					break;
				case NorvaLix.DropItemType.ThiefBox:
					addFlag = true;
					effectType = QuataTec.TreasureType.thief;
					break;
				case NorvaLix.DropItemType.JewelBox:
					addFlag = true;
					effectType = QuataTec.TreasureType.jewel;
					break;
				case NorvaLix.DropItemType.RagBag:
					addFlag = true;
					effectType = QuataTec.TreasureType.ragBag;
					break;
				case NorvaLix.DropItemType.PlatinumBox:
					addFlag = true;
					effectType = QuataTec.TreasureType.platinum;
					break;
				default:
					addFlag = true;
					effectType = type;
					break;
				}
			}
			if (addFlag) {
				// Only the first iconStackNum items of each list are made into GameObjects. The
				// rest wait as plain data and are created one at a time as slots free up. Because
				// i counts within one list, each type in useTypes can add up to iconStackNum
				// visible icons.
				if (i < this.iconStackNum) {
					this.iconQueue.Enqueue(this.createIcon(data.itemID, effectType));
				} else {
					this.iconStack.Enqueue(new ST_TREASURE_ICON_DATA(data.itemID, effectType));
				}
			}
		}
		this.setRemainCount();
	}


	/// <summary>
	/// 使用タイプ中かどうかを返す
	/// </summary>
	/// <returns><c>true</c>, if using type was ised, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	private bool isUsingType(QuataTec.TreasureType type) {
		bool isOK = false;
		if (type == QuataTec.TreasureType.none) {
			return false;
		}
		foreach (QuataTec.TreasureType tmpType in this.useTypes) {
			if (tmpType == type) {
				isOK = true;
				break;
			}
		}
		return isOK;
	}

	/// <summary>
	/// アイコンを生成する
	/// </summary>
	/// <returns>The icon.</returns>
	/// <param name="itemId">Item identifier.</param>
	/// <param name="type">Type.</param>
	private GameObject createIcon(int itemId, QuataTec.TreasureType type) {
		GameObject prefab = null;
		for (int i = 0; i < this.useTypes.Length; i++) {
			if (this.useTypes[i] == type) {
				// iconPrefabsOfType is indexed in parallel with useTypes, so the two arrays must
				// line up and iconPrefabsOfType must be at least as long.
				prefab = GameObject.Instantiate(this.iconPrefabsOfType[i]);
				break;
			}

		}
		// A type not found in useTypes falls back to the first prefab.
		if (prefab == null) {
			prefab = GameObject.Instantiate(this.iconPrefabsOfType[0]);
		}
		BriterenResultTreasureIcon icon = prefab.GetComponent<BriterenResultTreasureIcon>();
		icon.initialize(itemId, type);
		Transform prefabTransform = prefab.transform;
		Vector3 prefabLocalScale = prefabTransform.localScale;
		prefabTransform.parent = gameObject.transform;
		// Each new icon stacks one step above the current queue. With base_point_y -122 and
		// between_length 60, the first icon sits at -92, the second at -32.
		prefabTransform.localPosition = new Vector3(this.base_point_x, this.base_point_y + this.between_length * 0.5f + this.iconQueue.Count * this.between_length, this.base_point_z);
		prefabTransform.localScale = prefabLocalScale;

		if (this.panel == null) {
			this.panel = this.panelObject.GetComponent<UIPanel>();
		}
		icon.setWidget(this.panel);

		return prefab;
	}


	/// <summary>
	/// アイテムを取得する
	/// </summary>
	private void getIcon() {
		bool isSkip = this.TreasureController.CheckSkip();
		// On an empty queue this also ends collect-all, which IsAllAction reports.
		if (this.iconQueue.Count < 1) {
			this.isAll = false;
			return;
		}
		QuataTec.TreasureType effectType = this.useTypes[0];
		// Refill before dequeueing so the visible stack keeps its count while stored items remain.
		if (this.iconStack.Count > 0) {
			ST_TREASURE_ICON_DATA stackData = (ST_TREASURE_ICON_DATA)this.iconStack.Dequeue();
			iconQueue.Enqueue(this.createIcon(stackData.itemId, stackData.type));
			effectType = stackData.type;
		}

		GameObject prefab = this.iconQueue.Dequeue() as GameObject;
		BriterenResultTreasureIcon icon = prefab.GetComponent<BriterenResultTreasureIcon>();
		this.PlayItemId = icon.ItemId;
		effectType = icon.treasureType;
		NorvaLixResultManager manager = NorvaLixResultManager.Instance;
		// IsNew is set from haveTreasure for this item, and the id is queued for the new-item
		// animation that Update plays on the next tick.
		this.IsNew = manager.haveTreasure(effectType, this.PlayItemId);
		if (this.IsNew) {
			this.newItemQueue.Enqueue(this.PlayItemId);
		}
		int count = this.listController.pushCount;
		Vector3 vecLT = effectTargetLT.position;
		Vector3 vecRB = effectTargetRB.position;
		// The list target spreads over 4 columns between the two corner points and 2 rows.
		// pushCount 5 gives column 1: x one third from LT to RB, on the RB row. From pushCount 4
		// on, every target uses the bottom row.
		float x = Mathf.Lerp(vecLT.x, vecRB.x, (count % 4) / 3.0f);
		float y = (count < 4) ? vecLT.y : vecRB.y;
		Vector3 targetPosition = new Vector3(x, y, vecLT.z);

		this.listController.pushCount++;

		// When skipping, an icon already at world y 1 or above is credited straight away with no
		// flight.
		if (isSkip && icon.transform.position.y >= 1.0f)
		{
			if (this.IsNew) {
				this.effectHitTrue(this.PlayItemId);
			} else {
				this.effectHitFalse(this.PlayItemId);
			}
			GameObject.Destroy(icon.gameObject);
		}
		else
		{
			if (this.IsNew) {
				icon.getAction2(targetPosition, this.gameObject, "effectHitTrue",0);
			} else {
				icon.getAction2(targetPosition, this.gameObject, "effectHitFalse",0);
			}
		}

		if (!isSkip)
		{
			// 既存物の移動
			Vector3 pos = new Vector3(this.base_point_x, this.base_point_y + this.between_length * 0.5f, this.base_point_z);
			IEnumerator num = this.iconQueue.GetEnumerator();
			while (num.MoveNext()) {
				prefab = num.Current as GameObject;
				icon = prefab.GetComponent<BriterenResultTreasureIcon>();
				// The first shift after a press takes startChainTime/2 (0.5 s by default). Once
				// chaining, it takes getDelayTime/2 (0.15 s).
				float moveSecond = (isStartChain) ? getDelayTime * 0.5f : startChainTime * 0.5f;
				icon.startMove(pos, moveSecond);
				pos.y += this.between_length;
			}
		}

		this.setRemainCount();
		this.updateButton();
		// The collect-all notice fires from the call that empties the queue; getAllMessage is not
		// cleared, so later presses stay blocked.
		if (this.iconQueue.Count < 1 && this.getAllMessage != null) {
			this.getAllMessage.Invoke();
		}
	}


	/// <summary>
	/// スタック中のアイテム数を表示する
	/// </summary>
	private void setRemainCount() {
		if (this.remainCountLabel == null) {
			this.remainCountLabel = this.remainCountObject.GetComponent<UILabel>();
		}
		int remainCount = this.iconQueue.Count + this.iconStack.Count;
		if (remainCountTextExp.Length > 0) {
			// remainCountTextExp acts as a prefix; the trailing "[-]" closes an NGUI color tag
			// that the prefix is expected to open.
			remainCountLabel.text = this.remainCountTextExp + remainCount.ToString() + "[-]";
		} else {
			remainCountLabel.text = remainCount.ToString();
		}
	}


	/// <summary>
	/// 取得ボタンの状態を更新する
	/// </summary>
	private void updateButton() {
		string emptyString = "Empty";
		string enableString = "Get!!";
		if (this.iconQueue.Count == 0) {
			this.btnLabel.text = emptyString;
			if (this.btnTweener) {
				this.btnTweener.style = UITweener.Style.Once;
				this.btnTweener.Play(false);
			}
		} else {
			this.btnLabel.text = enableString;
			// ボタンの点滅制御
			if (this.btnTweener && !this.btnTweener.enabled) {
				this.btnTweener.Play(true);
			}
		}

	}


	/// <summary>
	/// アイテムを取得ボタンを押し始めた
	/// </summary>
	public void pressAction() {
		// Ignored when the queue is empty, within startChainTime of the last press, during
		// collect-all, or while a new-item animation is pending.
		if (this.iconQueue.Count < 1 || !this.isEnablePressBtn) {
			return;
		}
		if (this.getAllMessage != null) {
			return;
		}
		if (this.IsNew) 
		{
			return;
		}

		this.isPressed = true;
		this.isStartChain = false;
		this.isEnablePressBtn = false;

		// 演出初期化
		this.getTimer = 0.0f;
		// 最初の取得
		this.getIcon();
		// Re-enables pressing after startChainTime, which limits how fast taps repeat.
		this.Invoke("onEnabePress", this.startChainTime);
	}

	private void onEnabePress(){
		this.isEnablePressBtn = true;
	}

	/// <summary>
	/// アイテムを取得ボタンを離した
	/// </summary>
	public void releaseAction() {
		if (this.getAllMessage != null) {
			return;
		}
		if (this.TreasureController.CheckSkip())
		{
			return;
		}
		// A release during a new-item animation is held and applied in EndNewItemGetPerform, so
		// collecting stops only after the animation ends.
		if (this.IsNew || this.IsNewItemGetPerform) 
		{
			this.IsReleaseAction = true;
			return;
		}
		isPressed = false;
	}


	/// <summary>
	/// エフェクトが当たった時の処理
	/// </summary>
	/// <param name="receiveData">Receive data.</param>
	public override void effectHit(ST_BATTLE_RESULT_EFFECT_HIT_DATA receiveData) {
		this.listController.setTreasurePanelIcon(receiveData.data1, receiveData.data2);
	}


	/// <summary>
	/// エフェクトが当たった時の処理
	/// </summary>
	/// <param name="data1">Data1.</param>
	public void effectHitTrue(int data1) {
		this.listController.setTreasurePanelIcon(data1, true);
	}

	/// <summary>
	/// エフェクトが当たった時の処理
	/// </summary>
	/// <param name="data1">Data1.</param>
	public void effectHitFalse(int data1) {
		this.listController.setTreasurePanelIcon(data1, false);
	}


	/// <summary>
	/// 全取得ボタンを押した時の処理
	/// </summary>
	public bool getAllAction (NorvaLixResultBase observer) {
		if (this.iconQueue.Count < 1) {
			this.isAll = false;
			return false;
		}
		// Once set, this blocks press and release for the rest of the scene.
		this.getAllMessage = new GetAllMessage(observer.getAllMessage);
		this.isPressed = true;
		this.isStartChain = true;

		this.getTimer = 0.0f;
		this.isAll = true;
		this.getIcon();
		return true;
	}

	/// <summary>
	/// 取得中の状態か
	/// </summary>
	/// <returns><c>true</c>, if all action was ised, <c>false</c> otherwise.</returns>
	public bool IsAllAction () {
		return this.isAll;
	}

	public bool IsEmpty()
	{
		return iconQueue.Count <= 0;
	}

	/// <summary>
	/// 演出中か
	/// </summary>
	/// <returns>演出中の場合はtrue、演出中じゃない場合はfalse</returns>
	public bool IsAnimation()
	{
 		if (IsNew) 
		{
			return true;
		}
		if(IsNewItemGetPerform)
		{
			return true;
		}
		if(newItemQueue.Count > 0)
		{
			return true;
		}
		return false;
	}



	/// <summary>
	/// Returns false when the prefab or its component is missing, or when Init declines. Only on
	/// success does it wait for the EndNewItemGetPerform callback. On failure a partly set up
	/// object may remain in the scene.
	/// </summary>
	public bool CreateNewItemGetPerform(int itemId)
	{

		var newItemGet = GameObject.Instantiate (newItemGetPrefab);
		if (newItemGet == null)
		{
			return false;
		}
		
		newItemGet.transform.parent = newItemGetParentTransform;
		newItemGet.transform.localPosition = Vector3.zero;
		newItemGet.transform.localRotation = Quaternion.identity;
		newItemGet.transform.localScale = Vector3.one;
		
		GoeNewItemGet getAnimation = newItemGet.GetComponent<GoeNewItemGet> ();
		if (getAnimation == null) 
		{
			return false;
		}
		
		var result = getAnimation.Init (itemId, false, true, true);
		if (result) 
		{
			getAnimation.SetMaskFadeEventReceiver (this.gameObject, "EndNewItemGetPerform");
			this.IsNewItemGetPerform = true;
		}
		return result;
	}

	/// <summary>
	/// Ends the new item get perform.
	/// </summary>
	public void EndNewItemGetPerform()
	{
		// A release held back during the animation takes effect here, unless skip is active, in
		// which case collecting continues.
		if (this.IsReleaseAction && !this.TreasureController.CheckSkip()) 
		{
			this.isPressed = false;
			this.IsReleaseAction = false;
		}
		this.IsNewItemGetPerform = false;
	}

}
