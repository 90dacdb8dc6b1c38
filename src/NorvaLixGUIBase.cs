/*
 * Runs the shared show/hide and button-enable logic for battle UI windows. Awake caches
 * components, starts every tween in reverse, disables the display components and then opens the
 * window unless closeStart is set. ShowWindow sets isShow and plays the tweens forward or
 * backward. Update then treats the window as settled only when it is shown and no tween is still
 * enabled. Colliders are enabled only when buttons are allowed and the window is shown and
 * settled, and the display components are turned off once a close animation has finished. isDisp,
 * set through ChangeScreenRotation, gates both rendering and colliders without changing the
 * requested active state.
 */
using UnityEngine;
using NorvaLix;

//戦闘GUI用ベースクラス
[ExecuteInEditMode]
public class NorvaLixGUIBase : MonoBehaviour
{
	//該当する画面の向きのときにUIが表示されるようになる

	//どんな画面でもUIが表示される
	//横画面のときに表示されるUI
	//縦画面のときに表示されるUI
	public enum ScreenRotation
	{
		/// <summary>
		/// All opts out of orientation control, because ChangeScreenRotation returns at once for
		/// it; H and V show the UI only when the reported rotation matches.
		/// </summary>
		All = 0,
		H = 1,
		V = 2,
	}

	//表示/非表示切り替え可能な向き
	public ScreenRotation targetScreenRotation;

	//ウィンドウにボタンがあるかどうか
	protected bool	isButton;

	//ウィンドウ表示フラグ
	protected bool	isShow;

	//アニメ開始時間
	protected float	showTime;

	//アニメ中フラグ
	protected bool	isWindow;

	//表示しない場合はtrue
	public bool		closeStart;

	//連打防止
	public bool		onePush;

	//押した時にウインドウを閉じる設定
	public bool		autoClose;


	//戦闘演出によってUIを非表示に出来るようにするフラグ
	//disp とは挙動を違えて利用する
	public bool		activeFlag;


	//UI表示可能かどうか
	protected bool	enabledWindow;

	//ボタン択可能かどうか
	protected bool	enabledButton;


	//ゲームオブジェクト
	protected GameObject	myGameObject;

	//Transform
	protected Transform		myTransform;

	//UIAnchor (座標更新作業で使用)
	protected UIAnchor		myAnchor;


	//レイヤーチェック属性
	protected bool	isDisp = true;

	//当たり判定を勝手に操作するかどうか
	public bool		autoColliderOnOff = true;


	//Tween
	public UITweener[]				myTweens;

	//当たり判定全般(UIButtonも含む)
	public Collider[]				myMenuColliders;


	//UIに使われる表示するレイヤー
	public GameObject[]				myLayerObjects;

	//表示OFFにするもの
	public UIPanel[]				myPanels;				//UIバッチ処理に使用
	public Camera[]					myCameras;				//UIカメラ
	public UIWidget[]				myWidgets;				//メッセージ用のWidget
	public UITable[]				myTables;				//アイコン並び変えに使用
	public UIDraggablePanel[]		myDraggablePanels;		//ドラッグできるViewPort
	public GoeRangeSpecification[]	myRangeSpecifications;


	protected virtual void Awake() {

		//レイヤーチェック開始
		isDisp = true;

		isButton = false;
		isShow = false;
		isWindow = false;
		activeFlag = true;

		myGameObject = gameObject;
		myTransform = transform;

		//座標更新が必要なものがある場合
		myAnchor = GetComponent<UIAnchor>();
		if(myAnchor) {
			if(myAnchor.uiCamera == null)
				myAnchor.uiCamera = Camera.main;
		}

		//UI
		if(myTweens != null) foreach (UITweener tween in myTweens) {
			// Each tween plays in reverse here, so it counts as animating in Update until the
			// tween disables itself.
			if(tween) tween.Play(false);
		}

		enabledButton = true;

		// Display components are hidden first; isShow is still false at this point, so the
		// ShowWindow(true) that follows is not skipped by its same-state check.
		setActive(false);

		if(!closeStart) {
			ShowWindow(true);
		}
	}

	
	//処理内容
	protected virtual void Update() {

		//アニメチェック
		bool	tweeningflag = false;
		// Any tween component that is still enabled counts as a running animation; null entries
		// are ignored.
		if(myTweens != null) foreach (UITweener tween in myTweens) {
			if(tween) {
				if(tween.enabled) tweeningflag = true;
			}
		}


		//画面表示できるかできないか
		if(isShow && tweeningflag == false) {
			isWindow = true;
		} else {
			isWindow = false;
		}


		//UI表示できるかどうか
		enabledWindow = true;
		// Buttons may work only when all three hold: buttons are allowed, the window is shown, and
		// no animation is running.
		if(isButton == false || isShow == false || isWindow == false) {
			enabledWindow = false;
		}


		//ボタン判定更新
		if(autoColliderOnOff && enabledButton != enabledWindow) {
			// Colliders are touched only when the computed state changes. For example, while an
			// open tween plays they stay off, and they switch on in the first frame after it ends.
			enabledButton = enabledWindow;
			setButtonEnabled(enabledButton);
		}


		//fix
		if(isShow == false && tweeningflag == false) {
			// After a close animation ends, the panels, cameras and widgets are disabled; this
			// repeats every frame while the window stays hidden.
			setActive(false);
		}
	}
	
	//editor用に各コンポーネントの一括登録を行う
	//設置後に必ず実行
	protected virtual void editorSetup() {

		//ボタン(ウィンドウ)
		myMenuColliders = GetComponentsInChildren<Collider>();

		//UI
		Transform[] myLayerTransforms = GetComponentsInChildren<Transform>();
		if(myLayerTransforms != null) {
			// The child search also returns this object's own Transform, so the first entry is
			// normally this GameObject itself.
			myLayerObjects = new GameObject[myLayerTransforms.Length];
			int i=0;
			foreach (Transform t in myLayerTransforms) {
				GameObject go = t.gameObject;
				myLayerObjects[i++] = go;
			}
		} else {
			myLayerObjects = null;
		}

		//表示レイヤー制御 (戦闘画面以外が表示される場合の対策)
		myPanels = GetComponentsInChildren<UIPanel>();
		myCameras = GetComponentsInChildren<Camera>();

		myWidgets = GetComponentsInChildren<UIWidget>();
		myTables = GetComponentsInChildren<UITable>();
		myDraggablePanels = GetComponentsInChildren<UIDraggablePanel>();
		myRangeSpecifications = GetComponentsInChildren<GoeRangeSpecification>();
		
	}

	//開く
	public virtual void ShowWindow(bool sw) {

		//ステータスが同じ場合は何もしない
		if(isShow == sw) {
			// Repeated calls with the same state neither restart the tweens nor change the button
			// flags.
			return;
		}

		//強制的にアクティブにする
		setActive(true);

		//アニメーションON
		isShow		= sw;
		showTime	= Time.time;

		//閉じる時は初期化
		if(isShow) {
				isButton		= true;
			} else {
				// On close, the colliders are turned off at once instead of waiting for Update, so
				// a click cannot land during the close animation.
				isButton		= false;
				enabledWindow	= false;
				if(autoColliderOnOff) {
					enabledButton = enabledWindow;
					setButtonEnabled(enabledButton);
				}
			}

		StartAnimation(isShow);
	}

	public void StartAnimation(bool sw) {
		//アニメーション再生
		if(myTweens != null) foreach (UITweener tween in myTweens) {
			if(tween) tween.Play(sw);
		}
	}

	//ボタン有効
	public void EnableButton() {
		isButton = true;
	}

	//ボタン無効
	public void DisableButton() {
		isButton = false;
	}

	//ウィンドウ使用中かどうか
	public bool IsOpen() {
		return isShow;
	}



	//表示/非表示の切り替え
	public void SetActive(bool sw) {
		setActive(sw);
	}


	//画面が切り替わったらコールする
	public virtual void ChangeScreenRotation(ScreenRotation sr) {

		//制御なしならなにもしない
		if(targetScreenRotation == ScreenRotation.All) {
			return;
		}

		//処理開始
		if(sr == targetScreenRotation) {
			changeDisp(true);
		} else {
			changeDisp(false);
		}
	}


	//ボタン押下を有効化するか
	protected virtual void setButtonEnabled(bool sw) {

		// Colliders stay off while the orientation hides the window, even if buttons are otherwise
		// enabled.
		bool	enabled = sw && isDisp;

		if(myMenuColliders != null) {
			foreach(Collider x in myMenuColliders) {
				if(x) {
					x.enabled = enabled;
				}
			}
		}

	}


	//ボタンが押されたらコールされる
	protected void pushButton(BattleMenu id, int data = 0) {

		//押せる時のみ
		if(isButton == false) {
			// Clicks are ignored while isButton is false; this covers a closed window and a window
			// after a one-push click.
			return;
		}

		//ワンプッシュなら
		if(onePush) {
			// isButton stays false until EnableButton or ShowWindow(true) sets it again.
			isButton = false;
		}

		//ならコールされたら自動的にウィンドウを閉じるようになる
		if(autoClose) {
			isButton = false;
			// ShowWindow(false) also disables the colliders immediately.
			ShowWindow(false);
		}

		//マネージャーにボタン押下の通知を行う
		if(NorvaLixManager.Instance) {
			// The manager only receives the notification; each component decides for itself how to
			// react.
			NorvaLixManager.Instance.NortifyMenuButton(id,data);
		}
		//マネージャ-は垂れ流すのみ
		//制御そのものはそれぞれのコンポーネントで判定させる
	}





	//表示/非表示の切り替え
	protected void setActive(bool sw) {
		// Components are enabled only when both the requested state and the orientation allow it.
		bool	vv = sw && isDisp;

		if(myPanels != null) foreach(UIPanel x in myPanels) {
			if(x.enabled != vv) x.enabled = vv;
		}
		
		if(myCameras != null) foreach(Camera x in myCameras) {
			if(x.enabled != vv) x.enabled = vv;
		}

		if(myWidgets != null) foreach(UIWidget x in myWidgets) {
			if(x.enabled != vv) x.enabled = vv;
		}
		if(myTables != null) foreach(UITable x in myTables) {
			if(x.enabled != vv) x.enabled = vv;
		}
		if(myDraggablePanels != null) foreach(UIDraggablePanel x in myDraggablePanels) {
			if(x.enabled != vv) x.enabled = vv;
		}
		if(myRangeSpecifications != null) foreach(GoeRangeSpecification x in myRangeSpecifications) {
			if(x.enabled != vv) x.enabled = vv;
		}

		// The requested state is stored rather than the effective one, so changeDisp can reapply
		// it when the orientation changes.
		activeFlag = sw;
	}


	//disp
	protected void changeDisp(bool sw) {
		// The stored active state and button state are reapplied through the new isDisp, so
		// rotating back restores exactly what was shown before.
		isDisp = sw;
		setActive(activeFlag);
		setButtonEnabled(enabledButton);
	}
}
