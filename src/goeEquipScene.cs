/*
 * Runs the equipment screen, which switches between a status view and an item-change view tracked
 * in SceneType. SceneInit picks a layout index in GUIType and moves the player and princess
 * avatars under the scene. It also records the equipped weapon, accessory and princess ids, sets
 * up the panels and fades in. An equip button opens the change view through DrawEquipChange, which
 * keeps the scene in STATUS with screen rotation locked until FinStatusTween ends the status
 * slide. Leaving from the status view sends only the changed equipment ids to the server, then
 * fades to black and removes the scene. Each tutorial step selects an arrow from two tables
 * indexed by step and layout.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoeEquipScene : BriterenSceneBase
{
	private void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable means the back key reaches this scene
		// only while it is active.
		BriterenInputManager.inputBackButtonEvent += this.inputBackButtonEvent;
	}

	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= this.inputBackButtonEvent;
	}

	public override void SceneInit()
	{
		// GUIType indexes the two-element panel arrays and the inner arrays of ArrowPos and
		// ArrowType: it is 1 for a vertical screen and 0 for any other aspect.
		this.GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			this.GUIType = 1;
		}
		this.UpdateModel();
		// These snapshots are compared with the live ids in TapBackStatusButton to detect what
		// changed while the scene was open.
		this.EquipWeaponID = GoeUserStatusManager.Instance.GetWeaponItemId();
		this.EquipAccseID = GoeUserStatusManager.Instance.GetAcceItemId();
		this.EquipPrincessID = GoeUserStatusManager.Instance.GetPrincessItemId();
		this.Mask.enabled = false;
		this.ChangePanel();
		this.EqipChange.SceneInit();
		this.StatusScene.UpdateStatusScene();
		base.StartCoroutine(this.StartDrawScene());
	}

	public IEnumerator StartDrawScene()
	{
		this.DrawAddScene();
		yield return new WaitForSeconds(0.01f);
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
		yield break;
	}

	public void DrawScene()
	{
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}

	public override void SceneRelease()
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}

	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		// The layout is read from the scene manager's current aspect and passed to both child
		// views, but only the view that is currently active is told to lay itself out again.
		this.GUIType = 0;
		if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			this.GUIType = 1;
		}
		this.StatusScene.GUIType = this.GUIType;
		this.EqipChange.GUIType = this.GUIType;
		this.ChangePanel();
		if (this.SceneType == GoeEquipScene.SCENE_TYPE.STATUS)
		{
			this.StatusScene.ChangeScreenRotation();
		}
		if (this.SceneType == GoeEquipScene.SCENE_TYPE.CHANGE)
		{
			this.EqipChange.ChangeScreenRotation();
		}
	}

	private void UpdateModel()
	{
		this.Princess = GoeAvatarManager.Instance.GetAvatar("princess", true);
		this.Player = GoeAvatarManager.Instance.GetAvatar("player", true);
		this.Princess.transform.parent = base.transform;
		this.Player.transform.parent = base.transform;
		// Both avatars are placed at local x -5000 under this scene. The player's Rigidbody is
		// made kinematic so that physics does not move it.
		this.Princess.transform.localPosition = new Vector3(-5000f, 0f, 0f);
		this.Player.transform.localPosition = new Vector3(-5000f, 0f, 0f);
		this.Princess.gameObject.SetActiveRecursively(true);
		this.Player.gameObject.SetActiveRecursively(true);
		this.Player.GetComponent<Rigidbody>().isKinematic = true;
	}

	private void ChangePanel()
	{
		// In STATUS every object, status and list panel is hidden. Otherwise the list panel is
		// shown, with index 0 of each pair for a horizontal screen and index 1 for any other
		// aspect.
		if (this.SceneType == GoeEquipScene.SCENE_TYPE.STATUS)
		{
			this.ObjectPanel[0].enabled = false;
			this.ObjectPanel[1].enabled = false;
			this.StatusPanel[0].enabled = false;
			this.StatusPanel[1].enabled = false;
			this.ListPanel.enabled = false;
		}
		else
		{
			this.ListPanel.enabled = true;
			if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
			{
				this.ObjectPanel[0].enabled = true;
				this.ObjectPanel[1].enabled = false;
				this.StatusPanel[0].enabled = true;
				this.StatusPanel[1].enabled = false;
			}
			else
			{
				this.ObjectPanel[0].enabled = false;
				this.ObjectPanel[1].enabled = true;
				this.StatusPanel[0].enabled = false;
				this.StatusPanel[1].enabled = true;
			}
		}
	}

	private void DrawEquipChange(GoeEquipScene.ITEM_TYPE _type)
	{
		// Rotation stays locked until EquipWaitStatusmove finishes, so GUIType cannot change
		// during the slide.
		GoeSceneManager.Instance.LockScreenRotation();
		// SceneType is CHANGE only long enough for ChangePanel to show the change layout, then it
		// goes back to STATUS. EquipWaitStatusmove sets CHANGE for good later, so a back press
		// during the slide still goes to TapBackStatusButton.
		this.SceneType = GoeEquipScene.SCENE_TYPE.CHANGE;
		this.ChangePanel();
		this.SceneType = GoeEquipScene.SCENE_TYPE.STATUS;
		GoeEquipChange.ITEM_CATEGORY item_CATEGORY = (GoeEquipChange.ITEM_CATEGORY)_type;
		this.EqipChange.ChangeItemCategory(item_CATEGORY, true);
		// The status panel for the current layout stays hidden until the slide has finished and
		// EquipWaitStatusmove shows it again.
		this.StatusPanel[this.GUIType].enabled = false;
		this.UITween.Play(true);
		this.BackButtonTween.Play(true);
		this.StatusScene.MoveSelectStatus(_type);
		this.WaitStatusMove = true;
		base.StartCoroutine(this.EquipWaitStatusmove());
	}

	private void FinDrawTutorials()
	{
		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(this.FinSaveUserTutorial);
		GalreBexVariable.Instance.SaveUserTutorial(callBack);
	}

	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
		}
	}

	/// <summary>
	/// Checks once per frame until FinStatusTween clears WaitStatusMove, then shows the status
	/// panel, waits 0.1 seconds, switches to CHANGE and unlocks rotation. If FinStatusTween is
	/// never called, the scene stays in STATUS with rotation locked.
	/// </summary>
	private IEnumerator EquipWaitStatusmove()
	{
		while (this.WaitStatusMove)
		{
			yield return new WaitForEndOfFrame();
		}
		this.StatusPanel[this.GUIType].enabled = true;
		yield return new WaitForSeconds(0.1f);
		this.SceneType = GoeEquipScene.SCENE_TYPE.CHANGE;
		GoeSceneManager.Instance.UnlockScreenRotation();
		yield break;
	}

	public void FinStatusTween()
	{
		if (this.WaitStatusMove)
		{
			this.WaitStatusMove = false;
		}
	}

	public void TapBackStatusButton()
	{
		// TapBack blocks repeated taps while a save or fade is running. Only a failed equipment
		// post clears it, and GetTapBack exposes it to other code.
		if (this.TapBack)
		{
			return;
		}
		this.TapBack = true;
		if (this.EquipWeaponID != GoeUserStatusManager.Instance.GetWeaponItemId() || this.EquipAccseID != GoeUserStatusManager.Instance.GetAcceItemId() || this.EquipPrincessID != GoeUserStatusManager.Instance.GetPrincessItemId())
		{
			// A value of -1 marks a slot as unchanged. For example, if only the weapon went from
			// 1001 to 1002, the call sends (1002, -1, -1, -1, -1, -1).
			int weapon = -1;
			if (this.EquipWeaponID != GoeUserStatusManager.Instance.GetWeaponItemId())
			{
				weapon = GoeUserStatusManager.Instance.GetWeaponItemId();
			}
			int acce = -1;
			if (this.EquipAccseID != GoeUserStatusManager.Instance.GetAcceItemId())
			{
				acce = GoeUserStatusManager.Instance.GetAcceItemId();
			}
			int princess = -1;
			if (this.EquipPrincessID != GoeUserStatusManager.Instance.GetPrincessItemId())
			{
				princess = GoeUserStatusManager.Instance.GetPrincessItemId();
			}
			CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(this.FinPostChangeEquip);
			// Leaving the scene waits for FinPostChangeEquip.
			GalreBexVariable.Instance.ChangeUserEquip(weapon, acce, princess, -1, -1, -1, callBack);
		}
		else
		{
			// With no equipment changes, the scene fades out and is removed without any server
			// call.
			this.ChangePanel();
			base.StartCoroutine(this.ChangeScene());
		}
	}

	public void TapBackTopButton()
	{
		// Returns from the change view to the status view. Both tweens play backward to undo the
		// slide started in DrawEquipChange, and range checking in the change view is stopped.
		this.Mask.enabled = false;
		this.UpdateModel();
		this.EqipChange.Range.StopCheckRange = true;
		this.SceneType = GoeEquipScene.SCENE_TYPE.STATUS;
		this.StatusScene.UpdateStatusScene();
		this.EqipChange.EraseAllIcon();
		this.EqipChange.EraseSelect();
		this.UITween.Play(false);
		this.BackButtonTween.Play(false);
	}

	public void TapChangeEquipButton(GameObject gameObject)
	{
		// The tapped button's name picks the item type. Any other name opens no change view, but
		// the status scene is still erased and the mask still enabled.
		this.StatusScene.EraseStatusScene();
		string name = gameObject.name;
		switch (name)
		{
		case "WeaponButton":
			this.DrawEquipChange(GoeEquipScene.ITEM_TYPE.WEAPON);
			break;
		case "AccseButton":
			this.DrawEquipChange(GoeEquipScene.ITEM_TYPE.ACCSE);
			break;
		case "PrincessButton":
			this.DrawEquipChange(GoeEquipScene.ITEM_TYPE.PRINCESS);
			break;
		case "PrincessAccseButton":
			this.DrawEquipChange(GoeEquipScene.ITEM_TYPE.PRINCESS_ACCSE);
			break;
		}
		this.Mask.enabled = true;
	}

	private void FinPostChangeEquip(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			this.ChangePanel();
			base.StartCoroutine(this.ChangeScene());
		}
		else
		{
			// Clearing TapBack after a server error lets the player press back again to retry.
			this.TapBack = false;
		}
	}

	private void FinSaveEquipChangeTutorial(GalreBex.ErrorCode eCode)
	{
		// On success this continues as if the equipment post had succeeded; on an error TapBack
		// stays set.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			this.FinPostChangeEquip(GalreBex.ErrorCode.s_OK);
		}
	}

	private IEnumerator ChangeScene()
	{
		// The scene is removed only after WaitBlackOut has finished.
		yield return base.StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		GoeSceneManager.Instance.RemoveScene();
		yield break;
	}

	public void EraseTutorials()
	{
		this.TutorialsArrow.DisabledArrow();
		// The loop uses TutorialsPanel_H's length for both arrays, so TutorialsPanel_V needs at
		// least as many entries.
		for (int i = 0; i < this.TutorialsPanel_H.Length; i++)
		{
			this.TutorialsPanel_H[i].enabled = false;
			this.TutorialsPanel_V[i].enabled = false;
		}
	}

	public void UpdateTutorials()
	{
		this.EraseTutorials();
		if (this.GUIType == 0)
		{
			for (int i = 0; i < this.TutorialsPanel_H.Length; i++)
			{
				this.TutorialsPanel_H[i].enabled = true;
			}
			for (int i = 0; i < this.TutorialsCross_H.Length; i++)
			{
				this.TutorialsCross_H[i].enabled = true;
			}
		}
		else
		{
			for (int i = 0; i < this.TutorialsPanel_V.Length; i++)
			{
				this.TutorialsPanel_V[i].enabled = true;
			}
			for (int i = 0; i < this.TutorialsCross_V.Length; i++)
			{
				this.TutorialsCross_V[i].enabled = true;
			}
		}
		// At step 7 the tutorial moves on to step 8 when the player's weapon id exists in
		// "itemdatas" and its category is anything other than 1.
		if (this.TutorialsStep == 7)
		{
			GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
			if (GoeDataTableManager.Instance.ContainsId("itemdatas", playerCharacterInfo.weaponItemId) && GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", playerCharacterInfo.weaponItemId, "category") != 1)
			{
				this.TutorialsStep = 8;
			}
		}
		this.StatusScene.UpdateTutorials(this.TutorialsStep);
		this.EqipChange.UpdateTutorials(this.TutorialsStep);
		// TutorialsStep must be between 0 and 8 to index the nine rows of ArrowPos and ArrowType.
		// For example, step 3 in the vertical layout draws a RIGHT arrow at (-70, -315, -6000).
		this.TutorialsArrow.SetArrow(this.ArrowType[this.TutorialsStep][this.GUIType], this.ArrowPos[this.TutorialsStep][this.GUIType]);
		// Step 4 anchors the arrow to the top-left corner; every other step anchors it to the
		// center.
		if (this.TutorialsStep == 4)
		{
			this.ArrowAnchor.side = UIAnchor.Side.TopLeft;
		}
		else
		{
			this.ArrowAnchor.side = UIAnchor.Side.Center;
		}
	}

	public int GetTutorialsStep()
	{
		return this.TutorialsStep;
	}

	public void SetTutorialsStep(int step)
	{
		this.TutorialsStep = step;
	}

	public void UpdateStatus()
	{
		this.UpdateModel();
		this.StatusScene.UpdateStatusScene();
	}

	public bool GetTapBack()
	{
		return this.TapBack;
	}

	private void inputBackButtonEvent()
	{
		// The back key does nothing while a popup is shown or the scene is moving. Otherwise it
		// plays a sound and then stops the preview if the second UI camera is active, leaves the
		// scene from STATUS, or returns from CHANGE to the status view.
		if (GoePopUpManager.Instance.CheckDrawPopUp())
		{
			return;
		}
		if (base.SceneMove)
		{
			return;
		}
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
		if (GoeSceneManager.Instance.UICamera2.active)
		{
			this.StatusScene.TapPreViewStopButton();
		}
		else if (this.SceneType == GoeEquipScene.SCENE_TYPE.STATUS)
		{
			this.TapBackStatusButton();
		}
		else
		{
			this.TapBackTopButton();
		}
	}

	public UIPanel[] ObjectPanel;

	public UIPanel[] StatusPanel;

	public UIPanel ListPanel;

	public TweenPosition UITween;

	public TweenPosition BackButtonTween;

	public UISprite Mask;

	public GoeStatusScene StatusScene;

	public GoeEquipChange EqipChange;

	public GoeStrategyScene Strategy;

	public UIAnchor ArrowAnchor;

	/// <summary>
	/// This stays STATUS during the slide into the change view and becomes CHANGE only when
	/// EquipWaitStatusmove finishes; the back key uses it to choose a route.
	/// </summary>
	public GoeEquipScene.SCENE_TYPE SceneType;

	private int GUIType;

	private bool TapBack;

	/// <summary>
	/// Set when DrawEquipChange starts the slide and cleared by FinStatusTween.
	/// </summary>
	private bool WaitStatusMove;

	public BriterenAvatar Princess;

	public BriterenAvatar Player;

	public int EquipWeaponID;

	public int EquipAccseID;

	public int EquipPrincessID;

	public int EquipPrincessAccseID;

	public GoeTutorialsArrow TutorialsArrow;

	public UIPanel[] TutorialsPanel_H;

	public UIPanel[] TutorialsPanel_V;

	public UISprite[] TutorialsCross_H;

	public UISprite[] TutorialsCross_V;

	/// <summary>
	/// Set from outside through SetTutorialsStep and may be raised from 7 to 8 in UpdateTutorials.
	/// </summary>
	private int TutorialsStep;

	/// <summary>
	/// Nine rows, one for each tutorial step, each holding the horizontal arrow position at index 0
	/// and the vertical one at index 1.
	/// </summary>
	private Vector3[][] ArrowPos = new Vector3[][]
	{
		new Vector3[]
		{
			new Vector3(50f, 0f, -4000f),
			new Vector3(60f, -290f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(-200f, 0f, -4000f),
			new Vector3(-50f, 130f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(-220f, 0f, -4000f),
			new Vector3(-70f, 135f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(50f, -185f, -4000f),
			new Vector3(-70f, -315f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(220f, -50f, -4500f),
			new Vector3(220f, -50f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(250f, 232f, -4500f),
			new Vector3(100f, 404f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(50f, 40f, -4000f),
			new Vector3(0f, -190f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(10f, -95f, -4000f),
			new Vector3(160f, 5f, -6000f)
		},
		new Vector3[]
		{
			new Vector3(-330f, -95f, -4000f),
			new Vector3(-190f, 5f, -6000f)
		}
	};

	/// <summary>
	/// Rows built as new ARROW_TYPE[2] hold the enum's default value in both slots; only steps 3, 5
	/// and 7 name RIGHT explicitly.
	/// </summary>
	private GoeTutorialsArrow.ARROW_TYPE[][] ArrowType = new GoeTutorialsArrow.ARROW_TYPE[][]
	{
		new GoeTutorialsArrow.ARROW_TYPE[2],
		new GoeTutorialsArrow.ARROW_TYPE[2],
		new GoeTutorialsArrow.ARROW_TYPE[2],
		new GoeTutorialsArrow.ARROW_TYPE[]
		{
			GoeTutorialsArrow.ARROW_TYPE.RIGHT,
			GoeTutorialsArrow.ARROW_TYPE.RIGHT
		},
		new GoeTutorialsArrow.ARROW_TYPE[2],
		new GoeTutorialsArrow.ARROW_TYPE[]
		{
			GoeTutorialsArrow.ARROW_TYPE.RIGHT,
			GoeTutorialsArrow.ARROW_TYPE.RIGHT
		},
		new GoeTutorialsArrow.ARROW_TYPE[2],
		new GoeTutorialsArrow.ARROW_TYPE[]
		{
			GoeTutorialsArrow.ARROW_TYPE.RIGHT,
			GoeTutorialsArrow.ARROW_TYPE.RIGHT
		},
		new GoeTutorialsArrow.ARROW_TYPE[2]
	};

	public enum SCENE_TYPE
	{
		STATUS,
		CHANGE
	}

	/// <summary>
	/// DrawEquipChange casts these values directly to GoeEquipChange.ITEM_CATEGORY, so both enums
	/// have to keep the same order.
	/// </summary>
	public enum ITEM_TYPE
	{
		WEAPON,
		ACCSE,
		PRINCESS,
		PRINCESS_ACCSE
	}
}
