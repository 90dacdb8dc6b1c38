using UnityEngine;

/// <summary>
/// かきわけアイテムControllerで使用する定数・構造体
/// </summary>
public class BriterenResultTreasureIcon : MonoBehaviour {
	/// <summary>
	/// panel設定用ウィジット
	/// </summary>
	private UIWidget[] widgets;

	/// <summary>
	/// エフェクトプレハブ
	/// </summary>
	public GameObject moveEffectPrefab;

	/// <summary>
	/// 移動用のプレハブ
	/// </summary>
	public GameObject movePrefab;

	/// <summary>
	/// トレジャーのタイプ
	/// </summary>
	public QuataTec.TreasureType treasureType;

	/// <summary>
	/// 移動中の位置へのコールバック待機時間
	/// </summary>
	public float removeDelayTime = 0.1f;

	/// <summary>
	/// 移動中かどうか
	/// </summary>
	private bool isMoving = false;

	/// <summary>
	/// 開始位置
	/// </summary>
	private Vector3 startPos;

	/// <summary>
	/// 移動先位置
	/// </summary>
	private Vector3 movePos;

	/// <summary>
	/// 移動時間
	/// </summary>
	private float moveTime = 0.0f;

	/// <summary>
	/// 移動タイマー
	/// </summary>
	private float moveTimer = 0.0f;

	/// <summary>
	/// パネル上のアイテムID
	/// </summary>
	private int itemId;

	/// <summary>
	/// アイテムIDを返すプロパティ
	/// </summary>
	/// <value>The item identifier.</value>
	public int ItemId {
		get {
			return this.itemId;
		}
	}


	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="itemId_">Item identifier.</param>
	/// <param name="type">Type.</param>
	public void initialize (int itemId_, QuataTec.TreasureType type) {
		this.itemId = itemId_;
		this.treasureType = type;
	}



	// 更新前処理
	void Start () {
	}


	/// <summary>
	/// フレーム更新
	/// </summary>
	void Update () {
		if (this.isMoving) {
			this.moveTimer += Time.deltaTime;
			// Eases out with a quarter sine: rate 0 at start, 1 once the timer reaches moveTime,
			// so the icon slows as it arrives. With moveTime 0.15 and timer 0.075, rate is
			// sin(π/4), about 0.71.
			float rate = Mathf.Sin((Mathf.PI / 2.0f) * Mathf.Clamp01(this.moveTimer / this.moveTime));
			this.gameObject.transform.localPosition = this.startPos * (1.0f - rate) + this.movePos * rate;
			// The last frame can overshoot moveTime slightly, so the progress is capped at 1 and the
			// position lands exactly on movePos before movement stops here.
			if (this.moveTimer > this.moveTime) {
				this.moveTimer = 0.0f;
				this.isMoving = false;
				this.moveTime = 0.0f;
			}
		}
	}


	/// <summary>
	/// パネルを設定する
	/// </summary>
	/// <param name="panel">Panel.</param>
	public void setWidget (UIPanel panel) {
		if (panel == null) {
			return;
		}
		// Child widgets are looked up once and cached, so children added after the first call are
		// never registered with a later panel.
		if (widgets == null) {
			widgets = GetComponentsInChildren <UIWidget>();
		}

		int arrayNum = widgets.Length;
		for (int i = 0; i < arrayNum; i++) {
			panel.AddWidget(widgets[i]);
		}
	}


	/// <summary>
	/// 対象に当たる処理に置き換え
	/// </summary>
	/// <param name="targetPos">Target position.</param>
	/// <param name="notifyObject">Notify object.</param>
	/// <param name="notifyFunction">Notify function.</param>
	/// <param name="effectType">Effect type.</param>
	public void getAction2 (Vector3 targetPos, GameObject notifyObject, string notifyFunction, int effectType) {
		// Hands the flight off to a separate homing object and destroys this icon, so nothing may
		// use this component after the call returns.
		GameObject moveObject = GameObject.Instantiate(movePrefab);
		Transform moveTransform = moveObject.transform;
		// Pushed 2 units toward the camera on z so the flying copy draws in front of the stack.
		moveTransform.position = transform.position + new Vector3(0.0f, 0.0f, -2.0f);
		moveTransform.localScale = Vector3.one;
		BriterenHomingSkill skill = moveObject.GetComponent<BriterenHomingSkill>();
		// The callback receives this icon's itemId when the homing object reaches its target.
		skill.SetNotifyFunction(notifyObject, notifyFunction, this.itemId);
		skill.GoMove(targetPos, effectType);
		Destroy(gameObject);

	}


	/// <summary>
	/// 指定座標へ動く
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="time">Time.</param>
	public void startMove (Vector3 pos, float time) {
		// Restarting mid-move begins from the current position, so a chain of presses never snaps
		// an icon back.
		this.isMoving = true;
		this.startPos = gameObject.transform.localPosition;
		this.movePos = pos;
		this.moveTime = time;
	}

}




/// <summary>
/// Lightweight record for icons beyond the visible stack, kept until a slot opens. itemId 0 marks
/// the empty value.
/// </summary>
public struct ST_TREASURE_ICON_DATA {

	/// <summary>
	/// パネル上のアイテムID
	/// </summary>
	public int itemId;

	/// <summary>
	/// パネル上のトレジャータイプ
	/// </summary>
	public QuataTec.TreasureType type;



	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="itemId_">Item identifier.</param>
	/// <param name="type_">Type.</param>
	public ST_TREASURE_ICON_DATA(int itemId_, QuataTec.TreasureType type_) {
		itemId = itemId_;
		type = type_;
	}



	/// <summary>
	/// Equality and hash use itemId only, so two records with the same id but different types
	/// compare equal.
	/// </summary>
	public override bool Equals(object obj) {
		if (obj == null || this.GetType() != obj.GetType()) {
			return false;
		}
		ST_TREASURE_ICON_DATA tmp = (ST_TREASURE_ICON_DATA)(obj);
		return (itemId == tmp.itemId);
	}


	public override int GetHashCode() {
		return itemId;
	}


	public static ST_TREASURE_ICON_DATA getEmpty() {
		ST_TREASURE_ICON_DATA tmp;
		tmp = new ST_TREASURE_ICON_DATA();
		tmp.itemId = 0;
		return tmp;
	}


	/// <summary>
	/// Comparing with a bool tests "is not empty": data == true holds when itemId is nonzero, data
	/// == false when it is 0.
	/// </summary>
	public static bool operator ==(ST_TREASURE_ICON_DATA c, bool flag) {
		bool a = (c.itemId == 0) ? false : true;
		return (a == flag);
	}


	public static bool operator !=(ST_TREASURE_ICON_DATA c, bool flag) {
		bool a = (c.itemId == 0) ? false : true;
		return !(a == flag);
	}

}
