using UnityEngine;
using System.Collections;

/// <summary>
/// シーン管理
/// Lives in the "login" scene with the other managers, which is loaded additively and never
/// unloaded. Each screen is an engine scene named after its SCENE value (SCENE.TITLE loads
/// "TITLE") whose root script is a BriterenSceneBase. A full change releases the screen on show
/// (and any screen added over it) through SceneRelease, which calls back FinSceneRelease, then
/// loads the next one and calls its SceneInit. Screens added over the world map come and go with
/// AddingScene and RemoveScene; when one is removed the world map gets SceneReStart.
/// </summary>
public class GoeSceneManager : MonoBehaviour
{
	/// <summary>
	/// 画面の種類
	/// </summary>
	public enum SCENE
	{
		TITLE,
		LOGIN,
		STAGE_SELECT,
		STORY,
		BATTLE,
		BATTLE_RESULT,
		EQUIP,
		JUMP_EQUIP,
		MEMBER_CHANGE,
		MEMBER_UPGRADE,
		MEMBER_PLUS_ONE,
		MIXED,
		ITEMSELL,
		TICKET,
		SLOT,
		CASINO_ENTRANCE,
		CASINO_SLOT,
		CASINO_POKER,
		CASINO_PRIZE,
		RANKING,
		FRIEND_LIST,
		ADD_FRIEND,
		PROFILE,
		QUEST,
		ACHIEVEMENT_LIST,
		INFOLIST,
		OTHER,
		CHARACTER_HELP,
		EMPLOYEESEARCH,
	}

	/// <summary>
	/// 画面の向き. The values are the column index of the per-orientation arrays (GUIType) and the
	/// "rt" value sent to the server.
	/// </summary>
	public enum SCREEN_ACPECT
	{
		HORIZONTAL,
		VERTICAL,
	}

	/// <summary>
	/// 再起動先
	/// </summary>
	public enum RestartType
	{
		Title,
	}

	private static GoeSceneManager instance;

	public static GoeSceneManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(GoeSceneManager)) as GoeSceneManager;
			}
			return instance;
		}
	}

	/// <summary>UIカメラ</summary>
	public Camera UICamera;
	/// <summary>スキルプレビュー用UIカメラ</summary>
	public GameObject UICamera2;
	public UIRoot uiRoot;
	/// <summary>追加シーンの背景の移動</summary>
	public TweenPosition TPositon;
	public UITweener BGMoveTween;
	/// <summary>ステージセレクトの背景</summary>
	public UIPanel StageSelectBG;

	/// <summary>
	/// NGUI manual heights of the two orientations; the layouts are made for 614 in landscape and
	/// 1024 in portrait.
	/// </summary>
	public int HorizonManualHeight = 614;
	public int VerticalManualHeight = 1024;

	/// <summary>The last screen that opened a GUI over another (e.g. "Magicpot").</summary>
	public string LastCallGuiSceneName = string.Empty;

	public SCREEN_ACPECT ScreenAcpect;

	/// <summary>Rotation is followed only while this is 0.</summary>
	public int LockRotationCount { get; private set; }

	/// <summary>The screen on show under any added screen.</summary>
	public BriterenSceneBase NowSceneBase { get; private set; }

	/// <summary>The screen added over the world map, or null.</summary>
	public BriterenSceneBase AddScene { get; private set; }

	private SCENE nowScene;
	private SCENE nextScene;
	/// <summary>True from ChangeScene until the next screen is loaded.</summary>
	private bool changeScene;
	private BriterenSceneBase releaseScene;
	/// <summary>The aspect the world map was last laid out for while a screen lay over it.</summary>
	private SCREEN_ACPECT baseSceneAcpect;

	private void Awake()
	{
		instance = this;
		ScreenAcpect = GetDeviceAcpect();
		baseSceneAcpect = ScreenAcpect;
		ApplyManualHeight();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Update()
	{
		if (LockRotationCount > 0)
		{
			return;
		}
		SCREEN_ACPECT acpect = GetDeviceAcpect();
		if (acpect == ScreenAcpect)
		{
			return;
		}
		ScreenAcpect = acpect;
		ApplyManualHeight();
		// The world map under an added screen is laid out again when it comes back.
		if (NowSceneBase != null && AddScene == null)
		{
			baseSceneAcpect = acpect;
			NowSceneBase.ChangeScreenRotation(acpect);
		}
		if (AddScene != null)
		{
			AddScene.ChangeScreenRotation(acpect);
		}
	}

	private SCREEN_ACPECT GetDeviceAcpect()
	{
		return Screen.width >= Screen.height ? SCREEN_ACPECT.HORIZONTAL : SCREEN_ACPECT.VERTICAL;
	}

	private void ApplyManualHeight()
	{
		if (uiRoot != null)
		{
			uiRoot.manualHeight = (ScreenAcpect == SCREEN_ACPECT.HORIZONTAL) ? HorizonManualHeight : VerticalManualHeight;
		}
	}

	public int GetHorizonManualHeight()
	{
		return HorizonManualHeight;
	}

	public int GetVerticalManualHeight()
	{
		return VerticalManualHeight;
	}

	public void LockScreenRotation()
	{
		LockRotationCount++;
	}

	public void UnlockScreenRotation()
	{
		if (LockRotationCount > 0)
		{
			LockRotationCount--;
		}
	}

	/// <summary>
	/// 現在のシーン; an added screen while one is open.
	/// </summary>
	public SCENE GetNowScene()
	{
		return nowScene;
	}

	/// <summary>
	/// シーン切り替え: releases the screens on show, then loads the scene.
	/// </summary>
	public void ChangeScene(SCENE scene)
	{
		nextScene = scene;
		changeScene = true;
		ReleaseNext();
	}

	/// <summary>
	/// Releases the added screen first, then the screen under it; once none is left, the next
	/// scene loads.
	/// </summary>
	private void ReleaseNext()
	{
		releaseScene = (AddScene != null) ? AddScene : NowSceneBase;
		if (releaseScene != null)
		{
			releaseScene.SceneRelease();
		}
		else
		{
			StartCoroutine(LoadScene(nextScene, false));
		}
	}

	/// <summary>
	/// Called by each screen's SceneRelease when it has let go of its things.
	/// </summary>
	public void FinSceneRelease()
	{
		BriterenSceneBase released = releaseScene;
		releaseScene = null;
		if (released == null)
		{
			return;
		}
		Destroy(released.gameObject);
		if (released == AddScene)
		{
			AddScene = null;
		}
		else
		{
			NowSceneBase = null;
		}

		if (changeScene)
		{
			ReleaseNext();
		}
		else if (NowSceneBase != null)
		{
			// 追加シーンが閉じたので下のシーンを再開する
			nowScene = NowSceneBase.Scene;
			NowSceneBase.SendMessage("SceneReStart", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// 追加シーン: opens a screen over the world map.
	/// </summary>
	public void AddingScene(SCENE scene)
	{
		StartCoroutine(LoadScene(scene, true));
	}

	/// <summary>
	/// 追加シーンを閉じる
	/// </summary>
	public void RemoveScene()
	{
		if (AddScene == null)
		{
			return;
		}
		changeScene = false;
		releaseScene = AddScene;
		AddScene.SceneRelease();
	}

	/// <summary>
	/// The world map has started again after an added screen closed.
	/// </summary>
	public void FinishSceneReStart()
	{
		if (NowSceneBase != null && baseSceneAcpect != ScreenAcpect)
		{
			baseSceneAcpect = ScreenAcpect;
			NowSceneBase.ChangeScreenRotation(ScreenAcpect);
		}
	}

	/// <summary>
	/// The world map restarted only to open the next added screen, so it is not laid out again.
	/// </summary>
	public void FinishSceneReStartToNext()
	{
	}

	/// <summary>
	/// Loads the scene named for the SCENE value and initialises its root script.
	/// </summary>
	private IEnumerator LoadScene(SCENE scene, bool add)
	{
		Object[] before = FindObjectsOfType(typeof(BriterenSceneBase));
		yield return Application.LoadLevelAdditiveAsync(scene.ToString());
		// A frame more lets the loaded scripts start.
		yield return null;

		BriterenSceneBase loaded = null;
		foreach (Object obj in FindObjectsOfType(typeof(BriterenSceneBase)))
		{
			BriterenSceneBase sceneBase = obj as BriterenSceneBase;
			if (System.Array.IndexOf(before, obj) >= 0)
			{
				continue;
			}
			if (loaded == null || sceneBase.Scene == scene)
			{
				loaded = sceneBase;
			}
		}
		if (add)
		{
			changeScene = false;
		}
		if (loaded == null)
		{
			Debug.LogError("GoeSceneManager: scene " + scene + " has no BriterenSceneBase");
			yield break;
		}
		loaded.Scene = scene;
		nowScene = scene;
		if (add)
		{
			AddScene = loaded;
		}
		else
		{
			changeScene = false;
			NowSceneBase = loaded;
			baseSceneAcpect = ScreenAcpect;
		}
		loaded.SceneInit();
	}

	/// <summary>
	/// ゲームの再起動: deletes the battle resume data if asked, then goes back to the title.
	/// </summary>
	public void GameRestart(bool deleteBattleResume, RestartType type)
	{
		if (deleteBattleResume && NorvaLixResume.Instance != null)
		{
			NorvaLixResume.Instance.Delete(GoeUserStatusManager.Instance.SelectSlot);
		}
		switch (type)
		{
		case RestartType.Title:
			ChangeScene(SCENE.TITLE);
			break;
		}
	}

	/// <summary>
	/// スキルプレビューのUIカメラ
	/// </summary>
	public void SetSkillPreViewUICamera(bool flag)
	{
		if (UICamera2 != null)
		{
			UICamera2.SetActive(flag);
		}
	}
}
