using UnityEngine;

/// <summary>
/// ボタンUI用処理
/// </summary>
[ExecuteInEditMode]
public class BriterenSceneGUIBase : MonoBehaviour
{
	/// <summary>
	/// 画面サイズ
	/// </summary>
	public enum ScreenRotation
	{
		/// <summary>
		/// 全て
		/// </summary>
		All,

		/// <summary>
		/// 横
		/// </summary>
		H,

		/// <summary>
		/// 縦
		/// </summary>
		V,
	}

	/// <summary>
	/// ターゲットとなる画面サイズ
	/// </summary>
	public ScreenRotation targetScreenRotation;

	/// <summary>
	/// ボタンが有効な状態かどうか
	/// </summary>
	private bool isButton;

	/// <summary>
	/// 表示中かどうか
	/// </summary>
	private bool isShow;

	/// <summary>
	/// ウィンドウ表示中かどうか
	/// </summary>
	private bool isWindow;

	/// <summary>
	/// アクティブかどうか
	/// </summary>
	private bool activeFlag;

	/// <summary>
	/// 初期状態で閉じておくかどうか
	/// </summary>
	public bool closeStart;

	/// <summary>
	/// 一度だけ押せるかどうか
	/// </summary>
	public bool onePush;

	/// <summary>
	/// 押したら自動で閉じるかどうか
	/// </summary>
	public bool autoClose;

	/// <summary>
	/// ボタンが有効な状態かどうか(読取専用)
	/// </summary>
	protected bool enabledWindow;

	/// <summary>
	/// ボタンが使用可能な状態かどうか(読取専用)
	/// </summary>
	protected bool enabledButton;

	/// <summary>
	/// 処理対象のゲームオブジェクト
	/// </summary>
	protected GameObject myGameObject;

	/// <summary>
	/// 処理対象のゲームオブジェクトのトランスフォーム
	/// </summary>
	protected Transform myTransform;

	/// <summary>
	/// 処理対象のゲームオブジェクトのUIAnchor
	/// </summary>
	protected UIAnchor myAnchor;

	/// <summary>
	/// ボタンコライダ
	/// </summary>
	public Collider[] myMenuColliders;

	/// <summary>
	/// アニメーション
	/// </summary>
	public UITweener[] myTweens;

	/// <summary>
	/// 子オブジェクトのレイヤーを切り替えるためのオブジェクト
	/// </summary>
	public GameObject[] myLayerObjects;


	/// <summary>
	/// パネル制御UIパネル
	/// </summary>
	public UIPanel myPanel;

	public bool autoColliderOnOff=true;


	/// <summary>
	/// 継承先でのAwake前処理は必ずこの処理を呼ぶようにする
	/// </summary>
	protected virtual void Awake()
	{
		// Subclasses must call this base Awake. It sets the active flag to true first so that the
		// setActive(false) call below really turns off the panel.
		this.isButton = false;
		this.isShow = false;
		this.isWindow = false;
		this.activeFlag = true;
		this.myGameObject = this.gameObject;
		this.myTransform = this.transform;
		this.myAnchor = this.GetComponent<UIAnchor>();
		if (this.myAnchor && this.myAnchor.uiCamera == null)
		{
			this.myAnchor.uiCamera = Camera.main;
		}
		if (this.myTweens != null)
		{
			foreach (UITweener tween in this.myTweens)
			{
				if (tween)
				{
					// Playing each tween backwards puts it into its hidden state before the window
					// may be shown.
					tween.Play(false);
				}
			}
		}
		this.enabledButton = true;
		this.setActive(false);
		if (!this.closeStart)
		{
			this.ShowWindow(true);
		}
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected virtual void Update()
	{
		bool isTween = false;
		if (this.myTweens != null)
		{
			foreach (UITweener tween in this.myTweens)
			{
				if (tween && tween.enabled)
				{
					isTween = true;
				}
			}
		}
		// The window counts as open only when shown and with no tween still running, so colliders
		// stay off during the open and close animations.
		this.isWindow = (this.isShow && !isTween) ? true : false;
		this.enabledWindow = (!this.isButton || !this.isShow || !this.isWindow) ? false : true;
		if (autoColliderOnOff && (this.enabledButton != this.enabledWindow))
		{
			this.enabledButton = this.enabledWindow;
			this.setButtonEnabled(this.enabledButton);
		}
		// The panel turns off only after the closing tweens finish.
		if (!this.isShow && !isTween)
		{
			this.setActive(false);
		}
	}

	/// <summary>
	/// エディタ設定用
	/// </summary>
	protected virtual void editorSetup()
	{
		// Gathers every child collider and transform, including this object's own, from the
		// hierarchy.
		this.myMenuColliders = this.GetComponentsInChildren<Collider>();
		this.myLayerObjects = null;
		Transform[] array = this.GetComponentsInChildren<Transform>();
		if (array != null)
		{
			this.myLayerObjects = new GameObject[array.Length];
			for (int i = 0; i < array.Length; i++)
			{
				GameObject item = array[i].gameObject;
				this.myLayerObjects[i] = item;
			}
		}
		this.myPanel = this.GetComponentInChildren<UIPanel>();
	}

	/// <summary>
	/// 表示非表示切り替え
	/// </summary>
	/// <param name="sw">表示する場合はtrue</param>
	public virtual void ShowWindow(bool sw)
	{
		// Repeating the current state does nothing, so tweens are not restarted.
		if (this.isShow == sw)
		{
			return;
		}
		// Activated before the tweens play so the closing animation is visible. Update turns it
		// off later.
		this.setActive(true);
		this.isShow = sw;
		if (this.isShow)
		{
			this.isButton = true;
		}
		else
		{
			this.isButton = false;
			this.enabledWindow = false;
			// When hiding, colliders go off at once instead of waiting for Update.
			if (autoColliderOnOff)
			{
				this.enabledButton = this.enabledWindow;
				this.setButtonEnabled(this.enabledButton);
			}
		}
		if (this.myTweens != null)
		{
			foreach (UITweener tween in this.myTweens)
			{
				if (tween)
				{
					tween.Play(this.isShow);
				}
			}
		}
	}

	/// <summary>
	/// ボタン有効
	/// </summary>
	public void EnableButton()
	{
		this.isButton = true;
	}

	/// <summary>
	/// ボタン無効
	/// </summary>
	public void DisableButton()
	{
		this.isButton = false;
	}

	/// <summary>
	/// 開いているかどうか
	/// </summary>
	/// <returns>開いている場合はtrue</returns>
	public bool IsOpen()
	{
		return this.isShow;
	}

	/// <summary>
	/// 画面の向き切り替え
	/// </summary>
	/// <param name="sr">Sr.</param>
	public virtual void ChangeScreenRotation(ScreenRotation sr)
	{
		// With All, the layer never changes. Otherwise children move to layer 8 when the
		// orientation matches and to layer 19 when it does not.
		if (this.targetScreenRotation == ScreenRotation.All)
		{
			return;
		}
		else
		{
			if(sr == targetScreenRotation)
			{
				changeLayer( 8);
			}
			else
			{
				changeLayer(19);
			}
		}
	}

	/// <summary>
	/// ボタンの使用可/使用不可
	/// </summary>
	/// <param name="sw">ボタン使用可の場合はtrue</param>
	protected virtual void setButtonEnabled(bool sw)
	{
		if (this.myMenuColliders != null)
		{
			foreach (Collider col in this.myMenuColliders)
			{
				if (col)
				{
					col.enabled = sw;
				}
			}
		}
	}

	/// <summary>
	/// ボタンを押した時の処理
	/// </summary>
	protected void pushButton()
	{
		if (!this.isButton)
		{
			return;
		}
		if (this.onePush)
		{
			this.isButton = false;
		}
		if (this.autoClose)
		{
			this.isButton = false;
			this.ShowWindow(false);
		}
	}

	/// <summary>
	/// active:アクティブ
	/// </summary>
	/// <param name="sw">アクティブの場合はtrue</param>
	protected void setActive(bool sw)
	{
		// Skips when unchanged. The panel toggle is the only side effect.
		if (this.activeFlag == sw)
		{
			return;
		}
		if (this.myPanel)
		{
			this.myPanel.enabled = sw;
		}
		this.activeFlag = sw;
	}

	/// <summary>
	/// 子オブジェクトのレイヤーを切り替える
	/// </summary>
	/// <param name="l">L.</param>
	protected void changeLayer(int l)
	{
		if (this.myLayerObjects != null)
		{
			foreach (GameObject item in this.myLayerObjects)
			{
				if (item)
				{
					item.layer = l;
				}
			}
		}
	}
}
