/*
 * Runs the quest scene and holds state shared with the list and the popup. Awake publishes the
 * singleton, the static scroll camera and popup references, and the colliders to switch off while
 * the popup is open; OnDisable clears them. SceneInit enables the UI, lays out the list for the
 * current orientation and fades in. ChangeScreenRotation toggles the horizontal and vertical views
 * and lays the list out again through GoeQuestList. The back button closes the popup if it is
 * shown and otherwise leaves the scene; it is ignored while another popup is shown, a scene move
 * is under way or a popup animation is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeQuestScene : BriterenSceneBase {
	
	private static GoeQuestScene _instance;

    public GoeStrategyScene Strategy = null;
    public List<Transform> uiButtonList = null;
	
	/// <summary>
	/// Quest data shared with GoeQuestList; being static, these lists outlive any one scene
	/// instance.
	/// </summary>
	public static List<QuestGUIData> clearedList = new List<QuestGUIData> ();
	public static List<QuestGUIData> processingList = new List<QuestGUIData> ();
	public static List<QuestGUIData> allQuestList = new List<QuestGUIData> ();

	public GameObject viewH;
	public GameObject viewV;
	public UIPanel[] mainUIPanels;
	public Camera scrollViewCamera;
	/// <summary>
	/// Static copy of scrollViewCamera, set in Awake and cleared in OnDisable; GoeQuestList and
	/// DisableBackgroundCollider read it.
	/// </summary>
	public static Camera ScrollViewCameraObj = null;
	public GameObject PopupMenuRef;
	public static GameObject PopupMenuObj = null;
	public GameObject PopupMenuBackgroundRef;
	public static GameObject PopupMenuBackgroundObj = null;
	public GameObject[] collideBtnArr;
	/// <summary>
	/// BoxColliders taken from collideBtnArr and switched together by DisableBackgroundCollider; a
	/// null entry is skipped there.
	/// </summary>
	public static ArrayList collideBoxExceptPopupArr = new ArrayList();
	
	public bool isSNSPopupShowed = false;
	/// <summary>
	/// True while the popup opens or closes, until OnSNSPopupAnimCompleted clears it; the back
	/// button is ignored meanwhile.
	/// </summary>
	private bool isWaiting = false;
	
	public static GoeQuestScene Instance
	{
		get {
			return _instance;
		}
	}

	private void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so the handler is attached only while the
		// scene is enabled.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}

	private void OnDestory()
	{
		OnDisable();
	}

	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
		collideBoxExceptPopupArr.Clear();
		ScrollViewCameraObj = null;
		PopupMenuObj = null;
	}

	private void inputBackButtonEvent()
	{
		// popup check
		if (GoePopUpManager.Instance.CheckDrawPopUp() == true)
			return;
		if ( SceneMove )
		{
			return;
		}
		if ( isWaiting )
		{
			return;
		}
			
		// The popup counts as hidden only when it sits exactly at y 1500; any other y counts as
		// shown.
		if (PopupMenuRef.transform.localPosition.y != 1500)
			isSNSPopupShowed = true;
		else
			isSNSPopupShowed = false;
			
		if ( isSNSPopupShowed )
		{
			HiddenSNSPopup();
		}
		else
		{
			TapBackButton();
		}
	}

	public GoeHelpButton HelpButton;
	public GoeBackButton backBtn = null;
	
	public override void SceneInit()
	{
		backBtn.SetTitleLabel(2016000);
		
		// Panels and the camera are enabled before the layout, so the list is visible once
		// rotation is applied.
		UpdateGUIState(true);
		initUICamera();
		ChangeScreenRotation(GoeSceneManager.Instance.ScreenAcpect);
		
		StartCoroutine(StartDrawScene());
	}
	
	public override void SceneRelease()
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}
	
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		UpdateGUIState( true );
	
		bool IsHorizontalScreen = IsHorizontal();
		viewH.SetActiveRecursively( IsHorizontalScreen );
		viewV.SetActiveRecursively( !IsHorizontalScreen );
		
		GoeQuestList list = this.GetComponent<GoeQuestList>();
		if ( IsHorizontalScreen )
		{
			list.UpdateListItemPosByHorizontal();
		}
		else
		{
			list.UpdateListItemPosByVertical();
		}
	}

	public IEnumerator StartDrawScene()
	{
		DrawAddScene();
		// Waits briefly after adding the scene before starting the fade-in.
		yield return new WaitForSeconds( 0.01f );
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}
	
	public void TapBackButton()
	{
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
		StartCoroutine(ChangeScene());
		
		
	}
	
	private IEnumerator ChangeScene()
	{
		// The scene is removed only after the blackout finishes.
		yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime ) );
		
		GoeSceneManager.Instance.RemoveScene();
	}
	
	public void EraseScene()
	{
		UpdateGUIState( false );
	}
	
	void  UpdateGUIState( bool _state )
	{	
		for( int i = 0; i < mainUIPanels.Length; i++ )
		{
			mainUIPanels[i].enabled = _state;
		}
		scrollViewCamera.enabled = _state;
	}

	public static void DisableBackgroundCollider(bool enableFlag)
	{
		for (int i = 0; i < collideBoxExceptPopupArr.Count; i++)
		{
			BoxCollider obj = collideBoxExceptPopupArr[i] as BoxCollider;
	
			if (obj != null)
			{
				obj.enabled = enableFlag;
			}
		}

		UIDraggableCamera draggableCamera = ScrollViewCameraObj.GetComponent<UIDraggableCamera>();
		// A scale of (0, 1) allows vertical dragging only; zero stops scrolling while the popup is
		// open.
		draggableCamera.scale = (enableFlag == true) ? new Vector2(0, 1) : Vector2.zero;
	}
	
	public void EnableMainUICollider()
	{
		this.HelpButton.bCollider.enabled = true;
		DisableBackgroundCollider(true);
	}
	
	public void EnablePopupMask()
	{
		BoxCollider PopupMaskRef = PopupMenuBackgroundRef.GetComponent<BoxCollider>(); 
		PopupMaskRef.enabled = true;
	}
	
	public void DisablePopupMask()
	{
		BoxCollider PopupMaskRef = PopupMenuBackgroundRef.GetComponent<BoxCollider>();
		PopupMaskRef.enabled = false;
	}
	
	#region      // internal
	void Awake () 
	{
		_instance = this;
		
		// ScrollView
		PopupMenuObj = PopupMenuRef;
		PopupMenuBackgroundObj = PopupMenuBackgroundRef;
		ScrollViewCameraObj = scrollViewCamera; 
		
		
		collideBoxExceptPopupArr.Clear();
		for (int i = 0; i < collideBtnArr.Length; i++)
		{
			BoxCollider comp = collideBtnArr[i].GetComponent<BoxCollider>();
			collideBoxExceptPopupArr.Add(comp);
		}
		// ScrollView : KEEP IT! UIPanel/Widget Problem
		UIViewport viewPort = scrollViewCamera.GetComponent<UIViewport>(); 
        viewPort.sourceCamera = GoeSceneManager.Instance.UICamera;
		UIViewport viewPortSrc = scrollViewCamera.GetComponent<UIViewport>(); 
		viewPortSrc.sourceCamera = GoeSceneManager.Instance.UICamera;
	}

	void start () 
	{
		initUICamera();
		ChangeScreenRotation( GoeSceneManager.Instance.ScreenAcpect );
	}

	private void InitScriptParameter()
	{
		initUICamera();
	}

	private void initUICamera()
	{
		UIViewport viewPort = scrollViewCamera.GetComponent<UIViewport>(); 
		viewPort.sourceCamera = GoeSceneManager.Instance.UICamera;
    }

	/// <summary>
	/// Used by both this scene and GoeQuestList to choose the layout and viewport.
	/// </summary>
	public static bool IsHorizontal()
	{
		return GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
	}

	// Animation SNS Popup
	public void ShowSNSPopup(int questID, bool clearFlag)
	{
		// Main UI input and list scrolling are disabled before the popup is filled; isWaiting
		// stays true until the open animation reports completion.
		this.HelpButton.bCollider.enabled = false;
		isWaiting = true;
		DisableBackgroundCollider(false);
		

		GoeQuestSNSPopUp snsPopup = PopupMenuObj.GetComponent<GoeQuestSNSPopUp>();
		snsPopup.SetSNS(questID, clearFlag);
	}

	private void OnSNSPopupAnimCompleted()
	{
		this.isWaiting = false;
	}

	private void HiddenSNSPopup()
	{
		isWaiting = true;
		GoeQuestSNSPopUp snsPopup = PopupMenuObj.GetComponent<GoeQuestSNSPopUp>();
		// Closes through the popup's own close button, so that button's click handling runs.
		snsPopup.closePopupButton.SendMessage("OnClick");
	}
	
	#endregion
}
