/*
 * Shows a logo, then fades a white layer in and loads the scene named GameStartSceneName. Update
 * runs a START, WAIT, NEXT sequence: WAIT begins after MinWaitTime, the fade starts after
 * MaxWaitTime more, and the material's alpha follows the fade.
 */
using UnityEngine;

public class GoeLogo : MonoBehaviour
{
	private enum CautionType
	{
		START,
		WAIT,
		NEXT,
	}
	
	public string GameStartSceneName = "Caution";
	public GameObject MaskImage;

	public Renderer ImageRenderer;

	Color fadeColor;
	GoeAnimeFloatBase fadeAnime;

	CautionType cType;
	float WaitTime;
	public float MaxWaitTime = 3.0f;
	float WaitMinTime;
	public float MinWaitTime = 1.5f;

	void OnEnable()
	{
		ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;	
	}

	// Use this for initialization
	void Start ()
	{
		// Starts fully transparent.
		fadeColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		ImageRenderer.material.SetColor("_Color", fadeColor);
		MaskImage.SetActive(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (cType == CautionType.START)
		{
			WaitMinTime += Time.deltaTime;
			if (WaitMinTime > MinWaitTime)
			{
				cType = CautionType.WAIT;
			}
		}
		
		// 現在は3秒待機
		if (cType == CautionType.WAIT)
		{
			// WaitTime counts only in WAIT, so the defaults give about 1.5 + 3 = 4.5 s before
			// fading.
			WaitTime += Time.deltaTime;
			if (WaitTime >= MaxWaitTime)
			{
				cType = CautionType.NEXT;
				fadeColor = Color.white;
				// Alpha goes from 0 to 1 over 0.5 s.
				fadeAnime = new GoeAnimeLinearFloat(null ,0.0f, 1.0f, 0.5f, GoeAnimeBase.LoopMode.None);
			}
		}

		if (fadeAnime == null)
		{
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
					
					// An empty name leaves the scene in place after the fade.
					if (! string.IsNullOrEmpty(GameStartSceneName))
					{
						Application.LoadLevel(GameStartSceneName);
					}
			
				break;
			}
		}

		// Reached only while a fade runs; before that the early return skips it.
		ImageRenderer.material.SetColor("_Color", fadeColor);
	}
}
