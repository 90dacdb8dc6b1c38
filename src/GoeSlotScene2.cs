/*
 * Runs the slot selection screen: it loads slot data from the server, builds one scrolling frame
 * per slot, and moves between menu, ticket shop and running modes by starting a coroutine named
 * after each mode. Frame images download one at a time through a shared flag and a URL-keyed
 * texture cache that is torn down on destroy. A polled red-ticket count, the back button and mask
 * taps all go through one overlay priority chain. Leaving the scene always passes through
 * ChangeScene, which the SceneMove flag limits to one run.
 */
using System.Collections;
using UnityEngine;

public class GoeSlotScene2 : BriterenSlotScene2Paramater
{
	#region Unity Call Back
	void Awake()
	{
		// Seeds the polled ticket count so CheckTicketNum only reacts to changes made after the
		// scene opened, not to the starting balance.
		oldTicketNum = GoeUserStatusManager.Instance.getTicket(true);
		nextCheckTime = nextCheckTimeInterval;
		wwwTextureCache = new System.Collections.Generic.Dictionary<string, Texture2D>();
		
		// Whatever scene was queued before, the scene added next is forced to stage select.
		if(GoeDynamicStatusManager.Instance.NextAddScene != GoeSceneManager.SCENE.STAGE_SELECT)
		{
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
		}
	}

	void Start()
	{
		GoeMaskManager.Instance.CloseMask(Slotma, 0.01f);
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy() 
	{
		// Stops any image download and releases its request before the cached textures are
		// destroyed, so no texture is written after cleanup.
		cancelWWWImage();
		destroyWWWImageCache();
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable() 
	{
		// Subscribed here and removed in OnDisable in matching pairs, so a disabled scene receives
		// no back-button or touch input.
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
		BriterenInputManager.inputTouchUpEvent += inputTouchUpEvent;
	}
	
	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
		BriterenInputManager.inputTouchUpEvent -= inputTouchUpEvent;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected virtual void Update()
	{
		// Polls every frame; CheckTicketNum itself throttles the real check to once per interval.
		CheckTicketNum();
	}

	/// <summary>
	/// Closes the web viewer on resume, but only after a recorded pause, so a resume without a
	/// prior pause does nothing.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!Application.isPlaying) return;
		
		if (pause) {
			NowApplicationPause = true;
		}
		else {
			if(!NowApplicationPause) return;
			NowApplicationPause = false;
			
			if(WebViewerScr != null) WebViewerScr.Close();
		}
	}
	#endregion	

	#region Scene & ScreenAcpect
	/// <summary>
	/// Switching to preview mode here is what ResumeUpdateDialogCallBack later checks before it
	/// destroys the preview battle.
	/// </summary>
	public override void SceneInit()
	{
		if(NorvaLixManager.Instance != null)
		{
			NorvaLixManager.Instance.battleMode = NorvaLixManager.BattleMode.Preview;
		}
		
		ChangeSlotMode(SlotMode.Init);
		StartCoroutine(UpdateHelpButton(0));
	}
	
	public override void SceneRelease()
	{
		// Stores the visible frame index; startInit reads it back and clamps it on the next visit
		// to a normal, non-event slot screen.
		GoeDynamicStatusManager.Instance.oldSlotMainFrameIndex = TapManager.NowIndex;
		
		GoeSceneManager.Instance.FinSceneRelease();
	}

	/// <summary>
	/// The order matters: frames are spaced with the new width by resetMainFramePosition before
	/// ResetMainFramePosition offsets the group, because that offset uses the same mainFrameWidth.
	/// </summary>
	public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);
		
		UpdateMessagePanelClipping(screenAspect);
		resetMainFramePosition();
		ResetMainFramePosition();
		TutorialManager.UpdateTutorials();
		
		if(BriterenRssGui != null) BriterenRssGui.ChangeScreenRotationStretch(screenAspect);
		
		if(WebViewerScr != null) WebViewerScr.UpdateinlineWebView();
		if(ticketShopScr.WebViewerScr != null) ticketShopScr.WebViewerScr.UpdateinlineWebView();
	}
	#endregion
	
	#region SlotMode
	/// <summary>
	/// Sets slotMode before starting the coroutine, so the coroutine already sees the new mode; a
	/// mode with no case leaves slotMode unchanged and starts nothing. Coroutines are started by
	/// name, which also lets them be stopped by name.
	/// </summary>
	public void ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode nextMode)
	{
		string coroutineName = null;
		switch(nextMode)
		{
		case SlotMode.Init:
			coroutineName = "startInit";
			break;
			
		case SlotMode.SlotMenu:
			coroutineName = "startSlotMenu";
			break;

		case SlotMode.SlotRunning:
			coroutineName = "startSlotRunning";
			break;
		
		case SlotMode.TicketPurchase:
			coroutineName = "startTicketPurchase";
			break;
			
		case SlotMode.TicketShop:
			coroutineName = "startTicketShop";
			break;
		}

		if(!string.IsNullOrEmpty(coroutineName))
		{
			slotMode = nextMode;
			StartCoroutine(coroutineName);
		}
	}

	private IEnumerator startInit()
	{
		// Waits one frame so the scene's other objects finish setting up before the shop and
		// bundles are touched.
		yield return new WaitForEndOfFrame();

		ticketShopScr.Init (TitleLabel, 2002011);

		ChangeTicketShopCollider (false);

		if (preloadAssetBundles != null) {
			foreach (string assetPath in preloadAssetBundles) {
				if (!string.IsNullOrEmpty (assetPath)) {
					BriterenPatchManager.Instance.LoadAssetBundleObject (gameObject, assetPath, false);
				}
			}
		}

		// A failed request or an empty slot list leaves the scene at once without a fade, since
		// the screen has not been faded in yet.
		if (!noNetwork) {
			yield return StartCoroutine (SendSlotView ());
			
			if (slotViewState != NetWorkState.Success) {
				StartCoroutine (ChangeScene (true));
				yield break;
			}
			
			if (GoeDynamicStatusManager.Instance.SlotData.SlotInfos == null || GoeDynamicStatusManager.Instance.SlotData.SlotInfos.Length <= 0) {
				StartCoroutine (ChangeScene (true));
				yield break;
			}
		}
		// MaxIndex falls back to zero when there is no network and no slot data, and
		// createMainFrame then builds no frames.
		if (GoeDynamicStatusManager.Instance.SlotData.SlotInfos != null) {
			TapManager.MaxIndex = GoeDynamicStatusManager.Instance.SlotData.SlotInfos.Length;
		} else {
			TapManager.MaxIndex = 0;
		}
		
		if (GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY) {
			TapManager.NowIndex = 0;
			isEnjoySlot = true;
		} else {
			// An index of -1 means no event slot was requested, so the last visited index is
			// reused, clamped into range; for example old index 5 with 3 slots gives 2.
			if (GoeDynamicStatusManager.Instance.EventSlotMainFrameIndex == -1) {
				TapManager.NowIndex = Mathf.Clamp (GoeDynamicStatusManager.Instance.oldSlotMainFrameIndex, 0, TapManager.MaxIndex - 1);
			} else {
				CheckNowIndex ();
			}
			isEnjoySlot = false;
		}
		
		TapManager.InitNumBall ();

		UpdateArrow ();
		
		// Frames are built before the bundle wait, and the rotation layout runs after both, so it
		// positions frames that already exist.
		yield return StartCoroutine (createMainFrame ());
		
		while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject (gameObject)) {
			yield return new WaitForSeconds (0.01f);
		}
		
		ChangeScreenRotation (GoeSceneManager.Instance.ScreenAcpect);
		
		UpdateCampaignFlag ();
		
		// Until the tutorial is finished, only red tickets and gold are shown; white and blue
		// counts are shown as zero.
		if(GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.FinishTutorial) == 1)
		{
			UpdateTicketNum();
		}
		else
		{
			TutorialUpdateTicketNum();
		}
		
		ChangeTitle(false);
		
		// Entering SlotMenu starts the image downloads and sets the title and top information for
		// the chosen frame.
		ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode.SlotMenu);

		if (GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY) {
			HelpButton.gameObject.SetActive(false);
			BackButtonRoot.SetActive(false);
			TicketInfoRoot.SetActive(false);
		}
		
		if(!noNetwork)
		{
			GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
			GoePopUpManager.Instance.DrawWaitCircle(false);
		}
		
		TutorialManager.CheckTutorials();
	}
	
	/// <summary>
	/// Blocks the caller until FinSlotView moves the state out of Download, either to Success or to
	/// ErrorNetWork; no timeout is applied here.
	/// </summary>
	public IEnumerator SendSlotView()
	{
		slotViewState = NetWorkState.Download;

		CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(FinSlotView);
		GalreBexVariable.Instance.SlotView(cb);

		while(slotViewState == NetWorkState.Download) yield return new WaitForEndOfFrame();
	}

	private void FinSlotView(GalreBex.ErrorCode eCode)
	{
		if(eCode != GalreBex.ErrorCode.s_OK){slotViewState = NetWorkState.ErrorNetWork;return;}
		slotViewState = NetWorkState.Success;
	}

	/// <summary>
	/// Builds one frame per SlotInfo and yields a frame between instances to spread the cost. The
	/// selected frame becomes FrameManager and its level interval is copied into the shared slot
	/// data, so NowIndex must already be valid for the array.
	/// </summary>
	private IEnumerator createMainFrame()
	{
		mainFrameManagers = null;
		
		// Clears the download flag so downloads from a rebuilt set of frames are not left waiting
		// on an earlier request.
		semaphoreWWW = false;
		
		GoeSlotData slotdata = GoeDynamicStatusManager.Instance.SlotData;
		if(slotdata.SlotInfos == null) yield break;
		if(slotdata.SlotInfos.Length == 0) yield break;

		FrameManager = null;

		mainFrameManagers = new BriterenSlotFrameManager[slotdata.SlotInfos.Length];
		
		for(int i=0;i<slotdata.SlotInfos.Length;i++)
		{
			GoeSlotInfo sinfo = slotdata.SlotInfos[i];
			
			GameObject mainFrameObj = Instantiate(mainFramePrefab);
			// Appends the index, so each instance gets a distinct name.
			mainFrameObj.name += i;
			Transform mainFrameTr = mainFrameObj.transform;
			mainFrameTr.parent = mainFrameGroup;
			mainFrameTr.localPosition = Vector3.zero;
			mainFrameTr.localRotation = Quaternion.identity;
			mainFrameTr.localScale = Vector3.one;
			
			BriterenSlotFrameManager mainFrame = mainFrameObj.GetComponent<BriterenSlotFrameManager>();
			
			mainFrameManagers[i] = mainFrame;
			
			mainFrame.Init(this, i);
			
			StartCoroutine(mainFrame.UpdateSlotMenu());
			yield return new WaitForEndOfFrame();
		}
		
		FrameManager = mainFrameManagers[TapManager.NowIndex];
		GoeDynamicStatusManager.Instance.SlotData.nowLvInterval = FrameManager.info.lvInterval;
		
		ChangeMainFrameCollider(true);
		resetMainFramePosition();
	}

	/// <summary>
	/// Places frame i at x = width × i along the group; for example, with a width of 1136 the frame
	/// at index 2 sits at 2272.
	/// </summary>
	private void resetMainFramePosition()
	{
		if(mainFrameManagers == null) return;
		
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			mainFrameWidth = WindowSizeH;
		}
		else
		{
			mainFrameWidth = WindowSizeV;
		}
        
		for(int i = 0; i < mainFrameManagers.Length; i++)
		{
			BriterenSlotFrameManager frame = mainFrameManagers[i];
			Transform frameTr = frame.transform;
			frameTr.localPosition = new Vector3(mainFrameWidth * i, 0f, 0f);
		}
	}
	
	/// <summary>
	/// FrameManager only switches when the index really changes and there is more than one frame;
	/// colliders, title, arrows and page labels are refreshed in every case.
	/// </summary>
	public void ActiveMainFrame(int newIndex, int oldIndex)
	{
		if(newIndex != oldIndex && mainFrameManagers != null && mainFrameManagers.Length > 1)
		{
			FrameManager = mainFrameManagers[newIndex];
			GoeDynamicStatusManager.Instance.SlotData.nowLvInterval = FrameManager.info.lvInterval;
		}
		
		if(!TutorialManager.NowTutorials) ChangeMainFrameCollider(true);
		
		ChangeTitle(false);
		UpdateArrow();
		UpdatePageNum();
	}

	/// <summary>
	/// Writes the position only when it differs, so a repeated call with no scroll leaves the
	/// transform alone.
	/// </summary>
	public void UpdateScrollPosition()
	{
		Vector3 newmainFrameGroupPosition = new Vector3(mainFrameGroupTargetX, mainFrameGroupTargetY, 0f);
		Vector3 oldmainFrameGroupPosition = mainFrameGroup.localPosition;
		if(oldmainFrameGroupPosition != newmainFrameGroupPosition)
		{
			mainFrameGroup.localPosition = newmainFrameGroupPosition;
		}
	}

	/// <summary>
	/// Stops every iTween on this object so a new scroll or reset never competes with a running
	/// one.
	/// </summary>
	public void StopScrollMainFrame()
	{
		iTween.Stop(gameObject);
	}

	public void ResetMainFramePosition()
	{
		StopScrollMainFrame();
		
		// Negative offset brings the current frame to the origin: NowIndex 2 and width 1136 give
		// -2272, which cancels frame 2's 2272.
		mainFrameGroupTargetX = -mainFrameWidth * TapManager.NowIndex;
		mainFrameGroupTargetY = 0f;
		UpdateScrollPosition();

		TapManager.FinMoveFrmae();
		setTopInformation();
	}

	/// <summary>
	/// Tweens from the last target X rather than the live transform, so an interrupted scroll
	/// resumes from where it stopped.
	/// </summary>
	public void ScrollMainFrame(int index)
	{
		StopScrollMainFrame();

		float fromX = mainFrameGroupTargetX;
		float toX = -mainFrameWidth * index;
		// iTween calls UpdateHandlerX and CompleteHandlerX by name, so renaming them breaks
		// scrolling silently.
		iTween.ValueTo(gameObject, iTween.Hash("from", fromX, "to", toX, "time", mainFrameScrollTime, "easetype", mainFrameScrollType, "onupdate", "UpdateHandlerX", "oncomplete", "CompleteHandlerX"));
	}

	private void UpdateHandlerX(float value)
	{
		mainFrameGroupTargetX = value;
		UpdateScrollPosition();
	}

	private void CompleteHandlerX()
	{
		TapManager.FinMoveFrmae();
		setTopInformation();
	}

	public void UpdateTicketNum()
	{
		redTicketNumberGUI.SetNumber(GoeUserStatusManager.Instance.getTicket(true), true);
		whiteTicketNumberGUI.SetNumber(GoeUserStatusManager.Instance.getTicket(false), true);
		blueTicketNumberGUI.SetNumber(GoeUserStatusManager.Instance.getContinueTicket(), true);
		coinNumberGUI.SetNumber(GoeUserStatusManager.Instance.GetGold(), true);
	}

	public void TutorialUpdateTicketNum()
	{
		redTicketNumberGUI.SetNumber(GoeUserStatusManager.Instance.getTicket(true), true);
		whiteTicketNumberGUI.SetNumber(0, true);
		blueTicketNumberGUI.SetNumber(0, true);
		coinNumberGUI.SetNumber(GoeUserStatusManager.Instance.GetGold(), true);
	}

	/// <summary>
	/// Downloads run one at a time: each coroutine waits on semaphoreWWW and only then checks the
	/// cache, so a later request for the same URL reuses the texture that the earlier one stored.
	/// </summary>
	private IEnumerator downloadWWWImage(int index)
	{
		BriterenSlotFrameManager mainFrame = mainFrameManagers[index];
		
		GoeSlotData slotdata = GoeDynamicStatusManager.Instance.SlotData;
		GoeSlotInfo info = slotdata.SlotInfos[index];
		
		string url = info.SlotImagURL;
		
		// An empty URL or the literal "NON" is treated as having no image and gets DefaultImage.
		if(!string.IsNullOrEmpty(url) && url != "NON")
		{
			StartCoroutine(mainFrame.DrawWaitCircleCoroutine(true));
			while(semaphoreWWW)
			{
				yield return new WaitForEndOfFrame();
			}

			if(wwwTextureCache.ContainsKey(url))
			{
				mainFrame.SlotImageRenderer.material.mainTexture = wwwTextureCache[url];
				mainFrame.SlotImageRenderer.enabled = true;
				StartCoroutine(mainFrame.DrawWaitCircleCoroutine(false));
			}
			else
			{
				semaphoreWWW = true;
				
				www = new WWW(url);
				// A request still unfinished after MaxWaitTime seconds is abandoned and
				// DefaultImage is shown; for example, with 10 seconds, a start at time 3 gives up
				// after time 13.
				float timeOut = Time.time + GalreBexVariable.Instance.MaxWaitTime;
				while(!www.isDone)
				{	
					if(Time.time > timeOut)
					{
						break;
					}
					yield return new WaitForEndOfFrame();
				}
				
				if(www.isDone)	
				{
					if(www.error == null || www.error == string.Empty)
					{
						Texture2D tex = www.texture;
						// A finished request with no error but a null texture leaves the renderer
						// as it was and caches nothing.
						if(null != tex)
						{
							
							mainFrame.SlotImageRenderer.material.mainTexture = tex;
							mainFrame.SlotImageRenderer.enabled = true;
							
							wwwTextureCache[url] = tex;
						}
					}
					else
					{
						mainFrame.SlotImageRenderer.material.mainTexture = DefaultImage;
						mainFrame.SlotImageRenderer.enabled = true;
					}
				}
				else
				{
					mainFrame.SlotImageRenderer.material.mainTexture = DefaultImage;
					mainFrame.SlotImageRenderer.enabled = true;
				}
				
				// The request is disposed and the flag released on every path, so the next waiting
				// download can start.
				www.Dispose();
				www = null;
				
				semaphoreWWW = false;
				StartCoroutine(mainFrame.DrawWaitCircleCoroutine(false));
			}		
		}
		else
		{
			mainFrame.SlotImageRenderer.material.mainTexture = DefaultImage;
			mainFrame.SlotImageRenderer.enabled = true;
			
			StartCoroutine(mainFrame.DrawWaitCircleCoroutine(false));
		}
	}

	public void cancelWWWImage()
	{
		// Stopping by name works because startSlotMenu starts the downloads by that same name.
		StopCoroutine("downloadWWWImage");
		
		if(null != www) www.Dispose();
		www = null;
	}

	/// <summary>
	/// Textures are detached from the frame materials before they are destroyed, so no material
	/// refers to a destroyed texture.
	/// </summary>
	private void destroyWWWImageCache()
	{
		if(mainFrameManagers != null)
		{
			for(int i = 0; i < mainFrameManagers.Length; i++)
			{
				BriterenSlotFrameManager mainFrame = mainFrameManagers[i];
				
				if(mainFrame == null) continue;
				
				if(mainFrame.SlotImageRenderer)
				{
					Material mat = mainFrame.SlotImageRenderer.material;
					if(mat != null)
					{
						mat.mainTexture = null;
					}
				}
			}
		}
		
		foreach(string key in wwwTextureCache.Keys)
		{
			Texture2D texture2d = wwwTextureCache[key];
			if(texture2d != null) Destroy(texture2d);
		}		
	}

	/// <summary>
	/// An open viewer is closed first, so at most one viewer object exists; CloseWebView is also
	/// passed as the viewer's close callback.
	/// </summary>
	public void DrawWebView(string url)
	{
		if(WebViewerScr)
		{
			CloseWebView ();
		}
		
		CallBack.WebViewCallBack cb = new CallBack.WebViewCallBack (CloseWebView);
		
		WebViewerObject = Instantiate(WebViewerPrefab);
		if(WebViewerObject != null)
		{
			WebViewerObject.transform.parent = transform;
			WebViewerScr = WebViewerObject.GetComponent<WebViewer>();
			if(WebViewerScr != null)
			{
				WebViewerScr.Url = url;
				WebViewerScr.StartWebView(cb);
			}
		}
	}

	/// <summary>
	/// Only drops the reference to the viewer script; the viewer object is removed by destroying
	/// WebViewerObject.
	/// </summary>
	private void CloseWebView()
	{
		if(WebViewerScr != null)
		{
			WebViewerScr = null;

		}
		if(WebViewerObject != null)
		{
			Destroy(WebViewerObject);
			WebViewerObject = null;
		}
	}
	#endregion

	#region SlotMode1 
	/// <summary>
	/// Each frame's menu update is awaited in turn before its image download starts; the downloads
	/// themselves run in parallel coroutines but are serialized by semaphoreWWW.
	/// </summary>
	private IEnumerator startSlotMenu()
	{
		ChangeTicketShopCollider (false);

		ChangeCollider (true);

		// The campaign flag of the selected slot is cleared on each return to the menu when
		// clearCampaignButtonPush is set.
		if (clearCampaignButtonPush) {
			GoeDynamicStatusManager.Instance.SlotData.ClearSlotCampaignFlagID (selectSlotId);
		}
		
		StartCoroutine (UpdateHelpButton (0));

		if (mainFrameManagers != null) {
			for (int i = 0; i < mainFrameManagers.Length; i++) {
				BriterenSlotFrameManager mainFrame = mainFrameManagers [i];
				
				yield return StartCoroutine (mainFrame.UpdateSlotMenu ());
				
				StartCoroutine ("downloadWWWImage", i);
			}
		}

		setTopInformation ();
		UpdatePageNum ();
		ChangeTitle (false);
	}

	/// <summary>
	/// With ticket true the title is the ticket-shop text; otherwise it is the current slot's name
	/// followed by a shared suffix text, or the suffix alone when there are no slots.
	/// </summary>
	public void ChangeTitle(bool ticket)
	{
		if(ticket)
		{
			TitleLabel.text = GoeDataTableManager.Instance.GetText(4000095);
		}
		else
		{
			GoeSlotData slotdata = GoeDynamicStatusManager.Instance.SlotData;
			if(slotdata.SlotInfos == null || slotdata.SlotInfos.Length <= 0)
			{
				TitleLabel.text = GoeDataTableManager.Instance.GetText(2002011);
			}
			else
			{
				GoeSlotInfo sinfo = slotdata.SlotInfos[TapManager.NowIndex];
				TitleLabel.text = GoeDataTableManager.Instance.GetText(sinfo.slotTextId) + GoeDataTableManager.Instance.GetText(2002011);
			}
		}
	}
	
	private void UpdateMessagePanelClipping(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		if(mainFrameManagers != null)
		{
			for(int i = 0; i < mainFrameManagers.Length; i++)
			{
				BriterenSlotFrameManager mainFrame = mainFrameManagers[i];
				if(mainFrame != null)
				{
					mainFrame.MessagePanel.transform.localPosition = Vector3.zero;
					if(screenAspect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
					{
						mainFrame.MessagePanel.clipRange = MessageClipRange_H;
					}
					else
					{
						mainFrame.MessagePanel.clipRange = MessageClipRange_V;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The same present flag is applied to every frame's new-ticket sprite.
	/// </summary>
	public void UpdateCampaignFlag()
	{
		if(GoeDynamicStatusManager.Instance)
		{
			GoeSlotData slotdata = GoeDynamicStatusManager.Instance.SlotData;
			bool flag = slotdata.GetPresentEnableFlag();
			if(mainFrameManagers != null)
			{
				for(int i = 0; i < mainFrameManagers.Length; i++)
				{
					BriterenSlotFrameManager mainFrame = mainFrameManagers[i];
					
					mainFrame.NewTicketSprite.enabled = flag;
				}
			}
		}
	}

	/// <summary>
	/// nowPage changes at once, while the help ID is set only after 0.3 seconds; page 0 is used for
	/// the menu and page 1 for the ticket shop.
	/// </summary>
	private IEnumerator UpdateHelpButton(int toPage)
	{
		nowPage = toPage;
		
		yield return new WaitForSeconds(0.3f);
		
		switch(toPage)
		{
		case 0:
			HelpButton.HelpID = 20;
			break;
			
		case 1:
			HelpButton.HelpID = 28;
			break;
		}
	}

	/// <summary>
	/// The labels show the 1-based page of each neighbour: with NowIndex 1 of 3, the left reads 1
	/// (index 0) and the right reads 3 (index 2, NowIndex + 2). At either end a fixed text is shown
	/// instead.
	/// </summary>
	public void UpdatePageNum()
	{
		if(TapManager.NowIndex == 0)
		{
			ArrowLLabel.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		else
		{
			ArrowLLabel.text = TapManager.NowIndex.ToString() + GoeDataTableManager.Instance.GetText(2015031) + TapManager.MaxIndex.ToString();
		}
		
		if(TapManager.NowIndex == TapManager.MaxIndex - 1)
		{
			ArrowRLabel.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		else
		{
			int targetIndex = TapManager.NowIndex + 1 + 1;
			if(targetIndex > TapManager.MaxIndex)
			{
				targetIndex = 1;
			}
			ArrowRLabel.text = targetIndex.ToString() + GoeDataTableManager.Instance.GetText(2015031) + TapManager.MaxIndex.ToString();
		}
	}
	
	/// <summary>
	/// With one slot or none, both arrows are hidden; otherwise an arrow is hidden only at its own
	/// end.
	/// </summary>
	public void UpdateArrow()
	{
		if(TapManager.MaxIndex <= 1)
		{
			ArrowLPanel.enabled = false;
			ArrowLCollider.enabled = false;
			ArrowRPanel.enabled = false;
			ArrowRCollider.enabled = false;
			return;
		}

		if(TapManager.NowIndex == 0)
		{
			ArrowLPanel.enabled = false;
			ArrowLCollider.enabled = false;
			ArrowRPanel.enabled = true;
			ArrowRCollider.enabled = true;
		}
		else if(TapManager.NowIndex >= TapManager.MaxIndex - 1)
		{
			ArrowLPanel.enabled = true;
			ArrowLCollider.enabled = true;
			ArrowRPanel.enabled = false;
			ArrowRCollider.enabled = false;
		}
		else
		{
			ArrowLPanel.enabled = true;
			ArrowLCollider.enabled = true;
			ArrowRPanel.enabled = true;
			ArrowRCollider.enabled = true;
		}
	}
	
	/// <summary>
	/// Turns every tutorial-registered collider on or off; in menu or shop mode the back button
	/// collider is forced on unless a tutorial is running, even when sw is false.
	/// </summary>
	public void ChangeCollider(bool sw)
	{
		if(null != TutorialManager.allColliders)
		{
			for(int i = 0; i < TutorialManager.allColliders.Length; i++)
			{
				if(TutorialManager.allColliders[i]) TutorialManager.allColliders[i].enabled = sw;
			}
		}
		
		switch(slotMode)
		{
		case SlotMode.SlotMenu:
		case SlotMode.TicketShop:
			if(!TutorialManager.NowTutorials) BackButtonCollider.enabled = true;
			break;
		}
		
		ChangeMainFrameCollider(sw);
	}
	
	/// <summary>
	/// Enabling makes only the current frame tappable, while disabling turns every frame off.
	/// </summary>
	public void ChangeMainFrameCollider(bool sw)
	{
		if(mainFrameManagers == null) return;
		for(int i = 0; i < mainFrameManagers.Length; i++)
		{
			BriterenSlotFrameManager mainFrame = mainFrameManagers[i];
			bool flag = sw;
			if(sw)
			{
				if(i != TapManager.NowIndex)
				{
					flag = false;
				}
			}
			mainFrame.ChangeMainFrameCollider(flag);
		}
	}
	
	public void ChangeTicketShopCollider(bool sw)
	{
		if (TicketShopCollider != null)
		{
			for (int i = 0; i < TicketShopCollider.Length; i++)
			{
				if (TicketShopCollider[i])
					TicketShopCollider[i].enabled = sw;
			}
		}
	}
	#endregion
	
	#region SlotMode2 
	/// <summary>
	/// Menu input is disabled and the tweens play forward into the shop; the help page switches to
	/// 1, and the buy-ticket help is shown the first time.
	/// </summary>
	public void PushBuyTicket()
	{
		ChangeCollider(false);
		
		RootTween.Play(true);
		Root2Tween.Play(true);
		
		StartCoroutine(UpdateHelpButton(1));

		TicketBuyButton.SetActive(false);
		ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode.TicketShop);
		
		if (GoeUserStatusManager.Instance.GetTutorialsList(NorvaLix.TutorialsType2.BuyTicket) == 0) {
			CallBack.TutorialCallBack cb = new CallBack.TutorialCallBack(CloseTutorial);
			GoePopUpManager.Instance.DrawHelp(1011, cb);
		}
	}
	/// <summary>
	/// Records the tutorial step and saves it to the server; FinSaveUserTutorial ignores the
	/// result.
	/// </summary>
	private void CloseTutorial()
	{
		GoeUserStatusManager.Instance.SetTutorialsList(14);
		CallBack.NetWorkCallBack nextcb = new CallBack.NetWorkCallBack(FinSaveUserTutorial);
		GalreBexVariable.Instance.SaveUserTutorial(nextcb); 
	}

	private void FinSaveUserTutorial(GalreBex.ErrorCode eCode){}
	
	private IEnumerator startTicketShop()
	{
		ticketShopScr.Init(TitleLabel, 2002060);

		ChangeTitle(true);
		
		ChangeTicketShopCollider(true);
		
		yield break;
	}
	#endregion
	
	/// <summary>
	/// The animation plays only while the red counter is active, but oldTicketNum is always updated
	/// so the same change is not reported twice.
	/// </summary>
	public void SuccessPurchase()
	{
		int nowTicketNum = GoeUserStatusManager.Instance.getTicket(true);

		if(redTicketNumberGUI.gameObject.activeSelf)
		{
			redTicketNumberGUI.SetNumberAnime1(nowTicketNum, true);
		}
		setTopInformation();

		oldTicketNum = nowTicketNum;
	}

	/// <summary>
	/// Runs the check once every nextCheckTimeInterval seconds of frame time; for example, with an
	/// interval of 1.0 it fires on the first frame after deltas add up to more than one second.
	/// </summary>
	public void CheckTicketNum()
	{
		nextCheckTime -= Time.deltaTime;
		if(nextCheckTime < 0.0f)
		{
			nextCheckTime = nextCheckTimeInterval;

			int nowTicketNum = GoeUserStatusManager.Instance.getTicket(true);

			if (oldTicketNum != nowTicketNum)
			{
				SuccessPurchase ();
			}
		}
	}
	
	#region スロットラン確認
	/// <summary>
	/// Builds the confirm text from a template: %s becomes the slot name and suffix, and %d becomes
	/// 1 for a single run, 11 when ten-plus-one applies and CheckElevenSlot accepts MaxRun, or
	/// MaxRun otherwise.
	/// </summary>
	public void CheckSlotRun(bool _one)
	{
		DrawCheckSlot = true;
		SlotRunOne = _one;
		string str = GoeDataTableManager.Instance.GetText(2015037);

		GoeSlotData slotdata = GoeDynamicStatusManager.Instance.SlotData;
		GoeSlotInfo info = slotdata.SlotInfos[TapManager.NowIndex];
		str = str.Replace("%s", GoeDataTableManager.Instance.GetText(info.slotTextId) + GoeDataTableManager.Instance.GetText(2002011));

		if (GoeDynamicStatusManager.Instance.IsEnableTenSlotPlusOne())
		{
			if (_one) 
			{
				str = str.Replace("%d", "1");
			}
			else if(FrameManager != null && FrameManager.CheckElevenSlot(FrameManager.MaxRun))
			{
				str = str.Replace("%d", "11");
			}
			else 
			{
				str = str.Replace("%d", FrameManager.MaxRun.ToString());
			}
		}
		else
		{
			if (_one) 
			{
				str = str.Replace("%d", "1");
			}
			else
			{
				str = str.Replace("%d", FrameManager.MaxRun.ToString());
			}
		}
		
		CheckSlotLabel.text = str;
		
		GoeMaskManager.Instance.OpenMask(Slotma, 0.2f, 0.78f);
		
		Root5Tween.Play(true);
	}
	
	/// <summary>
	/// Runs when held tickets cover one use, and always in ENJOY mode; otherwise non-Friend and
	/// non-Gold slots open the shop and all others show a dialog.
	/// </summary>
	public void PushSlot1Button()
	{
		if(FrameManager.HaveNum >= FrameManager.useTicketCount || GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY)
		{
			CloseSlotRunCheckDialog();

			ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode.SlotRunning);
			StartCoroutine(SlotRun.StartSlot(1));
		}
		else
		{
			if(needConductorTicketShop())
			{
				CloseSlotRunCheckDialog();

				PushBuyTicket();
			}
			else
			{
				ShowDialog();
			}
		}
	}
	
	/// <summary>
	/// Same rule as the single run, but it needs MaxUse tickets and starts MaxRun spins.
	/// </summary>
	public void PushSlot10Button()
	{
		if(FrameManager.HaveNum >= FrameManager.MaxUse || GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY)
		{
			CloseSlotRunCheckDialog();
			
			ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode.SlotRunning);
			
			StartCoroutine(SlotRun.StartSlot(FrameManager.MaxRun));
		}
		else
		{
			if(needConductorTicketShop())
			{
				CloseSlotRunCheckDialog();

				PushBuyTicket();
			}
			else
			{
				ShowDialog();
			}
		}		
	}
	
	private void CloseSlotRunCheckDialog()
	{
		GoeMaskManager.Instance.CloseMask(Slotma, 0.2f);
		
		Root5Tween.Play(false);
		
		DrawCheckSlot = false;
	}
	#endregion
	
	#region SlotMode3 
	/// <summary>
	/// Running mode needs no setup here; starting the spin happens in the push handlers through
	/// SlotRun.
	/// </summary>
	private IEnumerator startSlotRunning()
	{
		yield break;
	}
	#endregion
	
	public void ShowDialog()
	{			
		CallBack.CallBack cb = new CallBack.CallBack(dialogMessage);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 4000110, null);			
	}
	
	private void dialogMessage(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		CloseSlotRunCheckDialog();
	}

	/// <summary>
	/// Looks up the item's sort value; from 100 upward the slot that features the item is chosen.
	/// Because break leaves only the inner loop, the last slot listing the item wins, and 0 is used
	/// when none does.
	/// </summary>
	private void CheckNowIndex()
	{
		GoeTableData itemDataBase = GoeDataTableManager.Instance.GetTableData("itemdatas");
		int murabitoTicketItemId = GoeDynamicStatusManager.Instance.EventSlotMainFrameIndex;
		int sort = itemDataBase.GetIntFromId (murabitoTicketItemId, "sort");
		if (sort >= 100) {

			int targetItemID = GoeDynamicStatusManager.Instance.EventSlotMainFrameIndex;
			
			int targetSlotNumber = 0;
			GoeSlotData slotdata = GoeDynamicStatusManager.Instance.SlotData;
			for(int i = 0; i<slotdata.SlotInfos.Length; i++)
			{
				GoeSlotInfo sinfo = slotdata.SlotInfos[i];
				
				for(int j=0;j<sinfo.FeaturedProductItemID.Length;j++)
				{
					if(sinfo.FeaturedProductItemID[j] == targetItemID)
					{
						targetSlotNumber = i;
						break;
					}
				}
			}

			TapManager.NowIndex = Mathf.Clamp(targetSlotNumber, 0, TapManager.MaxIndex-1);
		} else {
			TapManager.NowIndex = 0;
		}
		
	}
	
	/// <summary>
	/// Ignored in ENJOY mode, during a purchase or purchase-history wait, and once a scene change
	/// has begun.
	/// </summary>
	public void TapBackButton()
	{
		if(GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY) return;

		if(ticketShopScr == null || ticketShopScr.BuyRequestFlag || ticketShopScr.WaitGetPurchaseHistory) return;
		
		if(SceneMove) return;
		
		if(slotMode == SlotMode.SlotMenu)
		{
			if (clearCampaignExit) {
				GoeDynamicStatusManager.Instance.SlotData.ClearAllSlotCampaignFlag();
			}

			StartCoroutine(ChangeScene(false));
		}
		else if(slotMode == SlotMode.TicketShop)
		{
			// An open package list closes first and consumes the press, so leaving the shop takes
			// a second press.
			if (ticketShopScr.DrawPackageFrame) {
				ticketShopScr.ClosePackageItemList (false);
				return;
			}

			ticketShopScr.StopAllAction = true;
			
			RootTween.Play(false);
			Root2Tween.Play(false);
			
			ChangeSlotMode(BriterenSlotScene2Paramater.SlotMode.SlotMenu);

		}
	}
	
	private void TapCloseTicketInfo()
	{
		GoeMaskManager.Instance.CloseMask(Slotma, 0.2f);
		
		DrawTicketInfo = false;
		Root4Tween.Play(false);
	}
	
	private void TapOpenTicketInfo()
	{
		GoeMaskManager.Instance.OpenMask(Slotma, 0.2f, 0.78f);
		
		DrawTicketInfo = true;
		Root4Tween.Play(true);
	}
	
	private void TapSlotOK()
	{
		if(SlotRunOne)
		{
			PushSlot1Button();
		}
		else
		{
			PushSlot10Button();
		}
	}
	
	/// <summary>
	/// DrawCheckSlot stays true for another 0.31 seconds after the dialog closes, so TapMaskScreen
	/// keeps ignoring taps until the close has finished.
	/// </summary>
	private void TapSlotNO()
	{
		GoeMaskManager.Instance.CloseMask(Slotma, 0.2f);
		
		Root5Tween.Play(false);
		
		StartCoroutine(WaitCloseSlotConfirmation());
	}
	
	private IEnumerator WaitCloseSlotConfirmation()
	{
		yield return new WaitForSeconds(0.31f);
		
		DrawCheckSlot = false;
	}	
	
	/// <summary>
	/// If the prefab has no preview component, the instance is destroyed straight away. The preview
	/// is told to call EndDrawItemPreView on this object when it ends, which removes it and clears
	/// the flag.
	/// </summary>
	public void DrawItemPreView(int[] FeaturedProductItemID)
	{
		ItemPreviewObject = Instantiate(ItemPreviewPrafab);
		if(ItemPreviewObject == null) return;
		ItemPreViewScr = ItemPreviewObject.GetComponent<GoeSlotScene2ItemPreView>();
		if(ItemPreViewScr == null)
		{
			DestroyObject(ItemPreviewObject);
			return;
		}
		
		ItemPreviewObject.transform.parent = transform;
		ItemPreviewObject.transform.localScale = Vector3.one;
		ItemPreviewObject.transform.localPosition = new Vector3(0, 0, -500);
		
		ItemPreViewScr.SlotScene = this;
		ItemPreViewScr.SceneType = GoeSlotScene2ItemPreView.SCENE_TYPE.SLOT;
		
		ItemPreViewScr.InitItemPreView();
		
		ItemPreViewScr.EndTarget = gameObject;
		ItemPreViewScr.EndFunction = "EndDrawItemPreView";
		
		ItemPreViewScr.DrawItemPreView(FeaturedProductItemID);
		
		DrawItemPreViewFlg = true;
		
	}
	
	public void EndDrawItemPreView()
	{
		if(ItemPreviewObject != null)
		{
			DestroyObject(ItemPreviewObject);
			ItemPreviewObject = null;
			ItemPreViewScr = null;
		}
		
		DrawItemPreViewFlg = false;
	}
	
	public void StartChangeScene()
	{
		StartCoroutine (ChangeScene (false));
	}
	
	/// <summary>
	/// SceneMove makes this run once; open web views are destroyed, the screen fades unless notFade
	/// is set, and the slot type is reset to NORMAL before the scene is removed.
	/// </summary>
	private IEnumerator ChangeScene(bool notFade)
	{
		if(SceneMove) yield break;

		SceneMove = true;
		
		if(WebViewerScr != null) WebViewerScr.CloseDestroy();
		if(ticketShopScr.WebViewerScr != null) ticketShopScr.WebViewerScr.CloseDestroy();
		
		if(!notFade)
		{
			yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));
		}
		
		GoeDynamicStatusManager.Instance.SlotType = BriterenSlotScene2Paramater.SLOT_TYPE.NORMAL;

		GoeSceneManager.Instance.RemoveScene();
	}
	
	/// <summary>
	/// Raises the input back button event event.
	/// </summary>
	private void inputBackButtonEvent()
	{
		// Handles one overlay per press in a fixed priority order, from web viewer to item
		// preview, and only then falls back to the screen back button. WaitMaskTap blocks further
		// presses for 0.51 seconds.
		if(GoePopUpManager.Instance.CheckDrawPopUp()) return;
		
		if(TutorialManager.NowTutorials) return;
		
		if(slotMode == BriterenSlotScene2Paramater.SlotMode.SlotRunning || slotMode == BriterenSlotScene2Paramater.SlotMode.Init) return;
		
		if(WaitMaskTap) return;
		WaitMaskTap = true;
		
		if(WebViewerScr != null)
		{
			WebViewerScr.CloseDestroy();
		}
		else if(DrawTicketInfo)
		{
			TapCloseTicketInfo();
		}
		else if(DrawCheckSlot)
		{
			TapSlotNO();
		}
		else if(ticketShopScr.WebViewerScr != null)
		{
			ticketShopScr.WebViewerScr.CloseDestroy();
		}
		else if(ticketShopScr.DrawOyurushi)
		{
			ticketShopScr.TapOyurushiNOButton();
		}
		else if(ticketShopScr.DrawPurchaseHistory)
		{
			ticketShopScr.TapPurchaseHistoryOKButton();
		}
		else if(ticketShopScr.DrawTicketCampainPopUp)
		{
			ticketShopScr.TapTicketCampainPopUpBackKey();
		}
		else if(DrawItemPreViewFlg)
		{
			if(ItemPreViewScr != null) {
				ItemPreViewScr.TapBackButton();
			}
		}
		else
		{
			TapBackButton();
		}
		
		StartCoroutine(WaitMaskTapCoroutine());
		
		// No sound plays when an item preview, either this scene's or the campaign popup's,
		// received the press.
		if(DrawItemPreViewFlg)
		{
			return;
		}
		
		if(ticketShopScr.DrawTicketCampainPopUp && ticketShopScr.TicketCampainPopUpScr != null && ticketShopScr.TicketCampainPopUpScr.DrawItemPreView)
		{
		    return;
		}

		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
	}
	
	/// <summary>
	/// A mask tap acts like the back button, except while the slot confirm dialog or an item
	/// preview is open.
	/// </summary>
	public void TapMaskScreen()
	{
		if(DrawCheckSlot) return;
		
		if(DrawItemPreViewFlg) return;
		
		inputBackButtonEvent();
	}
	
	private IEnumerator WaitMaskTapCoroutine()
	{
		yield return new WaitForSeconds(0.51f);
		
		WaitMaskTap = false;
	}
	
	/// <summary>
	/// Raises the input touch up event event.
	/// </summary>
	/// <param name="pos">Position.</param>
	private void inputTouchUpEvent(Vector2 pos)
	{
		// A touch release skips the spin effect while it is playing.
		if(SlotRun.NowRotationEffect)
		{
			SlotRun.StopRotationEffect();
		}
	}
	
	/// <summary>
	/// Debugs the send screen change.
	/// </summary>
	/// <param name="screenAspect">Screen aspect.</param>
	public void DebugSendScreenChange(GoeSceneManager.SCREEN_ACPECT screenAspect)
	{
		// Pushes the aspect straight to every stretch component before the normal rotation path,
		// which reaches them again by broadcast.
		var list = GetComponentsInChildren<BriterenScreenRotationStretch>();
		if(list != null)
		{
			foreach(var screenRotationStretch in list)
			{
				screenRotationStretch.ChangeScreenRotationStretch(screenAspect);
			}
		}
		
		ChangeScreenRotation(screenAspect);
	}

	#region Top Information
	/// <summary>
	/// Picks the ticket icon and count from the current frame's slot type, defaulting to red when
	/// no frame is set. The buy button shows only in menu or running mode, outside ENJOY and
	/// tutorials, and for slot types other than Friend and Gold.
	/// </summary>
	private void setTopInformation()
	{
		GoeSlotTypes nowType = GoeSlotTypes.None;
		
		if(FrameManager != null) 
		{
			nowType = FrameManager.SlotType;
		}
		
		switch(nowType)
		{
		case GoeSlotTypes.FriendSlot:
			TicketSprite.spriteName = "ic_white_ticket01";
			TicketLabel.SetNumber(GoeUserStatusManager.Instance.getTicket(false), true);
			setGoldToTopInformation();
			break;
		case GoeSlotTypes.GoldSlot:
			TicketSprite.spriteName = "ic_gold_ticket01";
			TicketLabel.SetNumber(GoeUserStatusManager.Instance.getGoldTicket(), true);
			setGoldToTopInformation();
			break;
		case GoeSlotTypes.NavigationSlot:
		case GoeSlotTypes.NavigationSlotPlus:
			TicketSprite.spriteName = "ic_red_ticket01";
			TicketLabel.SetNumber(GoeUserStatusManager.Instance.getTicket(true), true);
			setNavigatingTicketToTopInformation();
			break;
		default:
			TicketSprite.spriteName = "ic_red_ticket01";
			TicketLabel.SetNumber(GoeUserStatusManager.Instance.getTicket(true), true);
			setGoldToTopInformation();
			break;
		}
		
		if(GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY || TutorialManager.NowTutorials || isEnjoySlot)
		{
			TicketBuyButton.SetActive (false);
		}
		else if ((slotMode != BriterenSlotScene2Paramater.SlotMode.SlotMenu) && 
				 (slotMode != BriterenSlotScene2Paramater.SlotMode.SlotRunning))
		{
			TicketBuyButton.SetActive(false);
		}
		else
		{
			switch (nowType)
			{
			case GoeSlotTypes.FriendSlot:
			case GoeSlotTypes.GoldSlot:
				TicketBuyButton.SetActive(false);
				break;
			default:
				TicketBuyButton.SetActive(true);
				break;
			}
		}
	}
	
	private void setNavigatingTicketToTopInformation()
	{
		UISlicedSpriteSymbol.spriteName = "ic_navi_ticket01";
		
		CoinLabel.SetNumber(GoeUserStatusManager.Instance.getNavigatingTicket(), true);
	}
	
	private void setGoldToTopInformation()
	{
		UISlicedSpriteSymbol.spriteName = "ic_coin_para_60";
		
		CoinLabel.SetNumber(GoeUserStatusManager.Instance.GetGold(), true);
	}
	
	/// <summary>
	/// Matches the buy-button rule: true only when a frame is selected and its slot is neither
	/// Friend nor Gold.
	/// </summary>
	private bool needConductorTicketShop()
	{
		if(null != FrameManager && (FrameManager.SlotType != GoeSlotTypes.FriendSlot && FrameManager.SlotType != GoeSlotTypes.GoldSlot))
		{
			return true;
		}
		
		return false;
	}
    #endregion
	
	#region Resume Update
	/// <summary>
	/// Skipped while a popup is open, in ENJOY mode, or once a scene change has started.
	/// </summary>
	public void NotifyFinishResumeUpdate()
	{
		if(GoePopUpManager.Instance.CheckDrawPopUp()) return;
		
		if(GoeDynamicStatusManager.Instance.SlotType == BriterenSlotScene2Paramater.SLOT_TYPE.ENJOY) return;
		
		if(SceneMove) return;
		
		PopUpResumeUpdateDialog();
	}
	
	private void PopUpResumeUpdateDialog()
	{
		CallBack.CallBack cb = new CallBack.CallBack(ResumeUpdateDialogCallBack);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 2015052, null);
	}
	
	/// <summary>
	/// Destroys the preview battle set up by SceneInit, clears campaign flags when configured, then
	/// leaves with a fade.
	/// </summary>
	private void ResumeUpdateDialogCallBack(NorvaLix.CallBackType type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		
		if(NorvaLixManager.Instance.battleMode == NorvaLixManager.BattleMode.Preview)
		{
			NorvaLixManager.Instance.DestroyBattle(true);
		}
		
		if (clearCampaignExit) {
			GoeDynamicStatusManager.Instance.SlotData.ClearAllSlotCampaignFlag();
		}

		StartCoroutine(ChangeScene(false));
	}
	#endregion
}
