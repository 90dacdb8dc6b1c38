/*
 * Shows a ranking user's status screen behind a fade. StartDrawFriendStatus stores the parent,
 * return method and position, then requests the user's data with FinGetFriendData as the callback.
 * When valid data is in GoeDynamicStatusManager.tempUserStatusData, it instantiates the status
 * prefab under Base and fills it. The DrawStatusScene coroutine then waits for the blackout,
 * builds the avatar and tells the parent through FadeEndCallMethod. Closing by the back button, by
 * back input or after a failed load runs the same coroutine with false: it tears the scene down
 * and sends callMethod to the parent, while SceneMove blocks further back input during a
 * transition.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Friend status class.
/// </summary>
public class GoeFrinedStatus : MonoBehaviour
{
	// Status scene
	public GoeRankingFriendStatusScene StatusScene;

	// BG
	public TweenPosition BG;

	// Return button
	public GoeBackButton BackButton;

	// Anchor
	public UIAnchor Anchor;

	// Anchor
	public UIAnchor Anchor2;

	// Parent game object
	public GameObject ParentObj;

	// Base game object
	public GameObject Base;

	// Back button object
	public GameObject BackButtonObject;

	// Status
	public GameObject StatusPrefab;

	// Status Object
	GameObject StatusObj;

	// Parent
	Transform Parent;

	// Call method
	string callMethod;

	// Calling method when fade-in end
	public string FadeEndCallMethod;

	// position
	Vector3 Pos;

	// Scene move in progress
	bool SceneMove;

	// Name color
	public Color NameColor;

	// Not End Fade In
	public bool NotEndFadeIn;

	/// <summary>
	/// Event registration
	/// </summary>
	void OnEnable()
	{
		// The handler is registered only while this object is enabled; OnDisable removes it, so
		// back input does not reach a disabled status screen.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
	
	/// <summary>
	/// Event deletion
	/// </summary>
	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		Anchor.uiCamera = GoeSceneManager.Instance.UICamera;
		Anchor2.uiCamera = GoeSceneManager.Instance.UICamera;
		// An orange-yellow colour that is later passed to SetUserStatusData for the user's name.
		NameColor = new Color(1f,0.7f,0.0f,1f);
	}

	/// <summary>
	/// Screen orientation switching processing
	/// </summary>
	public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		this.transform.localPosition = Vector3.zero;

		if(StatusScene != null)
		{
			StatusScene.ChangeScreenRotation(screenAspect);
		}

		int GUIType = 0;
		// GUIType 1 means the vertical layout, which puts the status object at z -1500 instead of
		// -500, the same offsets used when it is created in FinGetFriendData.
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}

		if(StatusObj != null)
		{
			if(GUIType == 0)
			{
				StatusObj.transform.localPosition = new Vector3(0f,0f,-500);
			}
			else
			{
				StatusObj.transform.localPosition = new Vector3(0f,0f,-1500);
			}
		}
	}

	/// <summary>
	/// Display status
	/// </summary>
	public void StartDrawFriendStatus(int friendCd, Transform _parent, string _method, Vector3 _pos)
	{
        // Set before the request so back input is ignored until DrawStatusScene finishes drawing.
        SceneMove = true;
		
		Parent = _parent;
		callMethod = _method;
		Pos = _pos;

		this.transform.localPosition = Vector3.zero;

		CallBack.NetWorkCallBack getApiCallBack = FinGetFriendData;
		GalreBexVariable.Instance.GetRankingUserStatusData(friendCd, getApiCallBack);
	}

	/// <summary>
	/// Fin get friend data.
	/// </summary>
	/// <param name="eCode">E code.</param>
	public void FinGetFriendData(GalreBex.ErrorCode eCode)
	{
		int GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}

		// Three cases lead to the closing path of DrawStatusScene: no valid temporary data, a null
		// instantiate result, or a prefab without a GoeRankingFriendStatusScene component.
		bool failed = false;

		if(GoeDynamicStatusManager.Instance.tempUserStatusData != null && GoeDynamicStatusManager.Instance.tempUserStatusData.IsValid())
		{
			StatusObj = Instantiate(StatusPrefab);
			if(StatusObj != null)
			{
				StatusScene = StatusObj.GetComponent<GoeRankingFriendStatusScene>();

				StatusObj.transform.parent = Base.transform;
				StatusObj.transform.localScale = Vector3.one;

				if(GUIType == 0)
				{
					StatusObj.transform.localPosition = new Vector3(0f,0f,-500);
				}
				else
				{
					StatusObj.transform.localPosition = new Vector3(0f,0f,-1500);
				}
				
				if(StatusScene != null)
				{
					StatusScene.SetUserStatusData(GoeDynamicStatusManager.Instance.tempUserStatusData, NameColor, false);
					
					StartCoroutine(DrawStatusScene(true));
				}
				else
				{
					failed = true;
				}
			}
			else
			{
				failed = true;
			}
		}
		else
		{
			failed = true;
		}

		if(failed)
		{
			StartCoroutine(DrawStatusScene(false));
		}
	}

	/// <summary>
	/// Both paths first wait for the blackout, so every layout change and teardown happens while
	/// the screen is black.
	/// </summary>
	IEnumerator DrawStatusScene(bool _draw)
	{
		// Wait until blackout
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		
		if(StatusScene != null)
		{
			if(_draw)
			{
				// Status screen display

				BackButtonObject.transform.localPosition = Vector3.zero;
		
				ParentObj.transform.localPosition = Pos;
				
				// The avatar is built from the equipment item ids held in the status data that was
				// set in FinGetFriendData.
				StatusScene.CreateViewItemAvata(StatusScene.userStatusData.chara_princess.item_id,
				                                StatusScene.userStatusData.chara_weapon.item_id,
				                                StatusScene.userStatusData.skill_lv,
				                                StatusScene.userStatusData.chara_princess_accse_1.item_id,
				                                StatusScene.userStatusData.chara_princess_accse_2.item_id,
				                                StatusScene.userStatusData.chara_supporter.item_id);

				StatusScene.UpdateStatusScene();
				
				BG.enabled = true;

				BackButton.SetTitleLabel(2003014);
				
				// The parent is told only once drawing is complete, and clearing SceneMove then
				// allows back input again.
				Parent.gameObject.SendMessage(FadeEndCallMethod, this.gameObject, SendMessageOptions.DontRequireReceiver);

				SceneMove = false;
			}
			else
			{
				// When closing, the back button is moved to x -400, and the status, avatar and
				// icons are removed before the parent's callMethod is sent.
				BackButtonObject.transform.localPosition = new Vector3(-400f,0f,0f);

				StatusScene.EraseStatusScene();
				StatusScene.DestoryAvata();
				StatusScene.RecyclingIcon();
				
				Parent.gameObject.SendMessage(callMethod, this.gameObject, SendMessageOptions.DontRequireReceiver);
				BG.enabled = false;
			}
		}
		else
		{
			// When no status scene exists, only the parent is notified and the background tween is
			// disabled.
			Parent.gameObject.SendMessage(callMethod, this.gameObject, SendMessageOptions.DontRequireReceiver);
			BG.enabled = false;
		}

		// A close with NotEndFadeIn set ends here and leaves the screen faded out; every other
		// case fades back in.
		if(!_draw && NotEndFadeIn)
		{
			yield break;
		}
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}

	/// <summary>
	/// Touched return button
	/// </summary>
	public void TapBackButton()
	{
		if(SceneMove)
		{
			return;
		}

        SceneMove = true;
		StartCoroutine(DrawStatusScene(false));
	}

	/// <summary>
	/// Input system
	/// </summary>
	void inputBackButtonEvent()
	{
		// Back input does nothing while a pop-up is shown or a transition is running.
		if(GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}

		if(SceneMove)
		{
			return;
		}

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);

		// While the second UI camera is active, or a pet preview is drawn, back input stops the
		// preview instead of closing the status screen.
		if(GoeSceneManager.Instance.UICamera2.active)
		{
            StatusScene.TapPreViewStopButton();
			return;
		}

		if(StatusScene.DrawPetPreView)
		{
			// Skill preview
			StatusScene.TapPreViewStopButton();
		}
		else
		{
			// Friend status
			SceneMove = true;
			StartCoroutine(DrawStatusScene(false));
		}
	}
}
