/*
 * Shows a caution image while the scene named by GameStartSceneName loads additively in the
 * background, then switches to the title scene. Update runs a three-state machine: START holds for
 * MinWaitTime, WAIT ends on a tap or click or after MaxWaitTime more seconds, and NEXT starts a
 * black fade-in whose end launches gotoLoginScene. That coroutine polls the loadLoginScene flag
 * set by startLoadLevel, so the scene change waits for both the fade and the load.
 */
using System.Collections;
using UnityEngine;

public class Caution : MonoBehaviour
{
	private enum CautionType
	{
		START,
		WAIT,
		NEXT
	}

	public Renderer ImageRenderer;
	public float MaxWaitTime = 3f;
	public float MinWaitTime = 1.5f;
	public string GameStartSceneName = "login";
	private Color fadeColor;
	private GoeAnimeFloatBase fadeAnime;
	private CautionType cType;
	/// <summary>
	/// WaitTime only grows during WAIT, so with the defaults the screen moves on by itself after
	/// 1.5 + 3 = 4.5 seconds, plus the 0.5 second fade.
	/// </summary>
	private float WaitTime;
	private float WaitMinTime;
	private bool loadLoginScene;

	private void Start()
	{
		fadeColor = new Color(1f, 1f, 1f, 1f);
		fadeAnime = new GoeAnimeLinearFloat(null, 1f, 0f, 0.5f, GoeAnimeBase.LoopMode.None);
		StartCoroutine(startLoadLevel());
	}

	private IEnumerator startLoadLevel()
	{
		AsyncOperation async = Application.LoadLevelAdditiveAsync(GameStartSceneName);
		yield return async;
		loadLoginScene = true;
	}

	private IEnumerator gotoLoginScene()
	{
		while (!loadLoginScene)
		{
			yield return new WaitForEndOfFrame();
		}
		GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.TITLE);
		Object.Destroy(base.gameObject);
	}

	private void inputTouchUp()
	{
		// Taps are ignored until START has ended and again once NEXT has begun.
		if (cType != CautionType.WAIT)
		{
			return;
		}
		bool flag = false;
		// On phones only the first touch's Began phase counts; other platforms use the left mouse
		// button.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			int touchCount = Input.touchCount;
			if (touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
			{
				flag = true;
			}
		}
		else if (Input.GetMouseButtonDown(0))
		{
			flag = true;
		}
		if (flag)
		{
			cType = CautionType.NEXT;
			fadeColor = new Color(0f, 0f, 0f, 0f);
			fadeAnime = new GoeAnimeLinearFloat(null, 0f, 1f, 0.5f, GoeAnimeBase.LoopMode.None);
		}
	}

	private void Update()
	{
		if (cType == CautionType.START)
		{
			WaitMinTime += Time.deltaTime;
			if (WaitMinTime > MinWaitTime)
			{
				cType = CautionType.WAIT;
			}
		}
		inputTouchUp();
		if (cType == CautionType.WAIT)
		{
			WaitTime += Time.deltaTime;
			if (WaitTime >= MaxWaitTime)
			{
				cType = CautionType.NEXT;
				fadeColor = new Color(0f, 0f, 0f, 0f);
				fadeAnime = new GoeAnimeLinearFloat(null, 0f, 1f, 0.5f, GoeAnimeBase.LoopMode.None);
			}
		}
		if (fadeAnime == null)
		{
			// With no fade running, the material keeps the color it was last given.
			return;
		}
		fadeAnime.Update();
		fadeColor.a = fadeAnime.getValue();
		if (fadeAnime.isEnd())
		{
			fadeAnime = null;
			switch (cType)
			{
			case CautionType.START:
				break;
			case CautionType.NEXT:
				StartCoroutine(gotoLoginScene());
				break;
			}
		}
		ImageRenderer.material.SetColor("_Color", fadeColor);
	}
}
