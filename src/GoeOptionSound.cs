/*
 * Sound options screen with an on/off toggle and a volume bar for each of BGM, SE and voice.
 * ProcessStart reads the saved flags and volumes from GoeOptionSettings and draws them through the
 * ButtonActive and Update*ScrollBar methods. It also hooks each scroll bar's onChange. A toggle
 * tap flips its flag, redraws it, applies it to sound, saves it and locks that button for one
 * second. Dragging a bar recomputes a 1 to 100 volume into the matching SetXVOL field. Press and
 * release animate the bar, and release saves the volume and plays BGM, a sample SE or a sample
 * voice so the new level can be heard.
 */
using System;
using UnityEngine;

public class GoeOptionSound : GoeOtherBase
{
	public GameObject		objectBGMON;
	public GameObject		objectBGMOFF;
	public GameObject		objectSEON;
	public GameObject		objectSEOFF;
	public GameObject		objectVOICEON;
	public GameObject		objectVOICEOFF;

	public GameObject		BgmScrollbarFront;
	public BoxCollider		BgmScrollBarCollider;
	public UIScrollBar		BgmhorizontalScrollBar;
	public UILabel			BgmVol;
	public UILabel			BgmArrowVol;
	public GameObject		BgmArrowVolObj;
	public UISlider			BgmSliderOn;
	public UISlider			BgmSliderOff;
	public UISlicedSprite 	tScaleBgm;

	public GameObject		SeScrollbarFront;
	public BoxCollider		SeScrollBarCollider;
	public UIScrollBar		SehorizontalScrollBar;
	public UILabel			SeVol;
	public UILabel			SeArrowVol;
	public GameObject		SeArrowVolObj;
	public UISlider			SeSliderOn;
	public UISlider			SeSliderOff;
	public UISlicedSprite 	tScaleSe;
	
	public GameObject		VoiceScrollbarFront;
	public BoxCollider		VoiceScrollBarCollider;
	public UIScrollBar		VoicehorizontalScrollBar;
	public UILabel			VoiceVol;
	public UILabel			VoiceArrowVol;
	public GameObject		VoiceArrowVolObj;
	public UISlider			VoiceSliderOn;
	public UISlider			VoiceSliderOff;
	public UISlicedSprite 	tScaleVoice;

	/// <summary>
	/// Width in local units of the bar track and the offset added at its left end; CalcuVolumPos
	/// turns a 0 to 1 value into a knob x position with them.
	/// </summary>
	protected int BackGroundSize = 298;
	protected int PagePointSize = 4;
	
	/// <summary>
	/// Grey given to a volume label while its channel is off; OnColor, white, is used while it is
	/// on.
	/// </summary>
	protected Color OffColor = new Color(0.5647059f,0.5647059f,0.5647059f);
	protected Color OnColor = new Color(1,1,1);

	/// <summary>
	/// Near-zero scale that hides the popup volume arrows, so the Press methods can grow them from
	/// it.
	/// </summary>
	protected Vector3 minScale = new Vector3(0.01f,0.01f,0.01f);
	
	/// <summary>
	/// Sample voice assets; GetSampleVoice picks one at random on each voice bar release.
	/// </summary>
	protected string[] SampleVoiceList = new string[]{
			"P_Sample_voice_001",
			"P_Sample_voice_002",
	};

	/// <summary>
	/// Current on/off flags for the three channels, read from and saved back to GoeOptionSettings.
	/// </summary>
	private bool SetBGM { get; set; }
	private bool SetSE { get; set; }
	private bool SetVOICE { get; set; }
	/// <summary>
	/// Current volumes, each in 1 to 100 once an Update*ScrollBar method has run for that channel.
	/// </summary>
	private int SetBGMVOL { get; set; }
	private int SetSEVOL { get; set; }
	private int SetVOICEVOL { get; set; }
	/// <summary>
	/// Handle of the sample voice last played, or -1 when none has been started, so a release can
	/// stop it before playing another.
	/// </summary>
	private int SetVOICEID { get; set; }
	/// <summary>
	/// Set for one second after a toggle tap so repeated taps are ignored; the matching
	/// FreePushButton method clears it through Invoke.
	/// </summary>
	private bool StopPushButtonBGM { get; set; }
	private bool StopPushButtonSE { get; set; }
	private bool StopPushButtonVOICE { get; set; }

	/// <summary>
	/// The back-button event is subscribed only while the screen is enabled and removed on disable,
	/// so a hidden screen does not react to it.
	/// </summary>
	void OnEnable() {
		BriterenInputManager.inputBackButtonEvent += TapBackButton;
	}
	
	void OnDisable() {
		BriterenInputManager.inputBackButtonEvent -= TapBackButton;
	}

	public override void ProcessStart()
	{
		// ボリューム
		SetVOICEID = -1;
		// Each loaded volume goes through VolumeActive, which converts it to 0 to 1 and back, so
		// the SetXVOL fields are recomputed there; e.g. 50 becomes 0.5 and then 50 again, while a
		// stored 0 becomes 1.
		SetBGMVOL = GoeOptionSettings.Instance.GetOptionBGMVOL();
		SetSEVOL = GoeOptionSettings.Instance.GetOptionSEVOL();
		SetVOICEVOL = GoeOptionSettings.Instance.GetOptionVOICEVOL();

		// ボリューム
		VolumeActiveBGM(SetBGMVOL);
		VolumeActiveSE(SetSEVOL);
		VolumeActiveVOICE(SetVOICEVOL);


		// ボタン
		SetBGM = GoeOptionSettings.Instance.GetOptionBGM();
		SetSE = GoeOptionSettings.Instance.GetOptionSE();
		SetVOICE = GoeOptionSettings.Instance.GetOptionVOICE();

		// Drawing on or off also enables or disables the bar's collider, so an off channel's bar
		// cannot be dragged.
		ButtonActiveBGM(SetBGM);
		ButtonActiveSE(SetSE);
		ButtonActiveVOICE(SetVOICE);
		
		// Clear the tap locks so the toggles respond at once when the screen opens.
		StopPushButtonBGM = false;
		StopPushButtonSE = false;
		StopPushButtonVOICE = false;

		// スクロールバーのイベントリスナー登録
		if(BgmhorizontalScrollBar != null)
			BgmhorizontalScrollBar.onChange += OnBGMScrollBarBar;
		if(SehorizontalScrollBar != null)
			SehorizontalScrollBar.onChange += OnSEScrollBarBar;
		if(VoicehorizontalScrollBar != null)
			VoicehorizontalScrollBar.onChange += OnVOICEScrollBarBar;

		// 縮小
		BgmArrowVolObj.transform.localScale = minScale;
		// Arrow popups start shrunk and inactive; the Press methods activate and grow them, and
		// the Release methods shrink and deactivate them again.
		BgmArrowVolObj.SetActive(false);
		SeArrowVolObj.transform.localScale = minScale;
		SeArrowVolObj.SetActive(false);
		VoiceArrowVolObj.transform.localScale = minScale;
		VoiceArrowVolObj.SetActive(false);
		// Bar height starts at 50, the same height the Release methods tween back to; Press
		// expands it to 110.
		tScaleBgm.transform.localScale = new Vector3(tScaleBgm.transform.localScale.x, 50, tScaleBgm.transform.localScale.z);
		tScaleSe.transform.localScale = new Vector3(tScaleSe.transform.localScale.x, 50, tScaleSe.transform.localScale.z);
		tScaleVoice.transform.localScale = new Vector3(tScaleVoice.transform.localScale.x, 50, tScaleVoice.transform.localScale.z);
	}

	/// <SUMMARY>
	/// 戻るボタン
	/// </SUMMARY>
	public override void TapBackButton()
	{
		// Back is ignored while a popup is drawn or while IsPlayPerform is true; otherwise the
		// base handler runs before Reverse.
		if(GoePopUpManager.Instance.CheckDrawPopUp()) {
			return ;
		}
		if(IsPlayPerform()) {
			return;
		}
		base.TapBackButton();
		Reverse();
	}



	
	/// <SUMMARY>
	/// ボタン用
	/// </SUMMARY>

	// ボタン
	void TapButtonBGM()
	{
		// Taps are ignored during the one-second lock set by LockPushButtonBGM.
		if(StopPushButtonBGM) {
			return;
		}
		
		// Order: flip the flag, redraw the button, apply it to playback, save it, then lock the
		// button.
		SetBGM = !SetBGM;
		ButtonActiveBGM(SetBGM);
		PlayBGM(SetBGM);
		SaveBGM(SetBGM);

		LockPushButtonBGM();
	}

	void TapButtonSE()
	{
		// Same flow as TapButtonBGM, but PlaySE only passes the flag to GoeOptionSettings and
		// starts no sound.
		if(StopPushButtonSE) {
			return;
		}
		
		SetSE = !SetSE;
		ButtonActiveSE(SetSE);
		PlaySE(SetSE);
		SaveSE(SetSE);
		
		LockPushButtonSE();
	}

	void TapButtonVOICE()
	{
		// Same flow as TapButtonBGM for the voice channel.
		if(StopPushButtonVOICE) {
			return;
		}
		
		SetVOICE = !SetVOICE;
		ButtonActiveVOICE(SetVOICE);
		PlayVOICE(SetVOICE);
		SaveVOICE(SetVOICE);
		
		LockPushButtonVOICE();
	}

	/// <summary>
	/// Routes the flag to the on or off drawing method; the SE and voice versions below work the
	/// same way.
	/// </summary>
	void ButtonActiveBGM(bool flag)
	{
		if(flag) {
			ButtonBGMON();
		}else{
			ButtonBGMOFF();
		}
	}

	void ButtonActiveSE(bool flag)
	{
		if(flag) {
			ButtonSEON();
		}else{
			ButtonSEOFF();
		}
	}

	void ButtonActiveVOICE(bool flag)
	{
		if(flag) {
			ButtonVOICEON();
		}else{
			ButtonVOICEOFF();
		}
	}

	// ボリューム
	void VolumeActiveBGM(int vol)
	{
		// Converts a 1 to 100 volume to the 0 to 1 range the bar uses; e.g. 75 gives 0.75.
		float hValue = vol / 100.0f;
		UpdateBGMScrollBar(hValue);
	}

	void VolumeActiveSE(int vol)
	{
		float hValue = vol / 100.0f;
		UpdateSEScrollBar (hValue);
	}

	void VolumeActiveVOICE(int vol)
	{
		float hValue = vol / 100.0f;
		UpdateVOICEScrollBar (hValue);
	}


	/// <SUMMARY>
	/// 現在のボタン状態によって表示切替
	/// </SUMMARY>
	void ButtonBGMON()
	{
		ActiveObject(objectBGMON, true);
		ActiveObject(objectBGMOFF, false);
		// The collider follows the on state, so the BGM volume can only be dragged while BGM is
		// on.
		BgmScrollBarCollider.enabled = true;
		BgmVol.color = OnColor;
	}
	
	void ButtonBGMOFF()
	{
		ActiveObject(objectBGMON, false);
		ActiveObject(objectBGMOFF, true);
		BgmScrollBarCollider.enabled = false;
		BgmVol.color = OffColor;
	}

	void ButtonSEON()
	{
		ActiveObject(objectSEON, true);
		ActiveObject(objectSEOFF, false);
		SeScrollBarCollider.enabled = true;
		SeVol.color = OnColor;
	}
	
	void ButtonSEOFF()
	{
		ActiveObject(objectSEON, false);
		ActiveObject(objectSEOFF, true);
		SeScrollBarCollider.enabled = false;
		SeVol.color = OffColor;
	}

	void ButtonVOICEON()
	{
		ActiveObject(objectVOICEON, true);
		ActiveObject(objectVOICEOFF, false);
		VoiceScrollBarCollider.enabled = true;
		VoiceVol.color = OnColor;
	}
	
	void ButtonVOICEOFF()
	{
		ActiveObject(objectVOICEON, false);
		ActiveObject(objectVOICEOFF, true);
		VoiceScrollBarCollider.enabled = false;
		VoiceVol.color = OffColor;
	}

	/// <SUMMARY>
	/// 各BGMの再生/停止
	/// </SUMMARY>
	void PlayBGM(bool flag)
	{
		// The flag is passed to GoeOptionSettings first, and playback is then started or stopped
		// here.
		GoeOptionSettings.Instance.ReflectionOptionBGM(flag);

		// BGMをオンにした場合は、マップセレクトBGMを再生
		if (flag)
		{
			// 現在の音量を適用する
			GoeOptionSettings.Instance.ReflectionOptionBGMVOL(SetBGMVOL);
			
			// When GoeSpecialItemBGMManager exists it starts the map select BGM; otherwise the
			// sound manager plays it directly at 0.5.
			if (GoeSpecialItemBGMManager.Instance != null)
			{
				GoeSpecialItemBGMManager.Instance.StartScpecialItemBGM("P_BGM_MapSelect", true);
			}
			else
			{
				GoeSoundManager2.Instance.PlayAssetBgm("P_BGM_MapSelect", 0.5f);
			}
		}
		// オフにした場合は、再生を停止するだけ
		else
		{
			// Turning off only stops the special item BGM coroutines, and nothing further is done
			// here when that manager is absent.
			if (GoeSpecialItemBGMManager.Instance != null)
			{
				GoeSpecialItemBGMManager.Instance.StopAllBGMCoroutine();
			}
		}
	}

	void PlaySE(bool flag)
	{
		GoeOptionSettings.Instance.ReflectionOptionSE(flag);
	}

	void PlayVOICE(bool flag)
	{
		GoeOptionSettings.Instance.ReflectionOptionVOICE(flag);
	}

	/// <SUMMARY>
	/// 現状設定の保存
	/// </SUMMARY>
	void SaveBGM(bool flag)
	{
		// Saves the SetBGM field rather than the flag argument; its only caller passes that same
		// field, so the two agree.
		GoeOptionSettings.Instance.SetOptionBGM(SetBGM);
	}

	void SaveSE(bool flag)
	{
		GoeOptionSettings.Instance.SetOptionSE(SetSE);
	}

	void SaveVOICE(bool flag)
	{
		GoeOptionSettings.Instance.SetOptionVOICE(SetVOICE);
	}

	/// <SUMMARY>
	/// 該当ゲームオブジェクトの表示切替
	/// </SUMMARY>
	void ActiveObject(GameObject go, bool flag)
	{
		// Sets the active state of the object and all of its children.
		go.SetActiveRecursively(flag);
	}


	
	/// <SUMMARY>
	/// ボタンロック機能
	/// </SUMMARY>
	void LockPushButtonBGM()
	{
		// Invoke calls FreePushButtonBGM by name after one second, so renaming that method also
		// requires changing this string.
		StopPushButtonBGM = true;
		Invoke ("FreePushButtonBGM", 1.0f);
	}
	void LockPushButtonSE()
	{
		StopPushButtonSE = true;
		Invoke ("FreePushButtonSE", 1.0f);
	}
	void LockPushButtonVOICE()
	{
		StopPushButtonVOICE = true;
		Invoke ("FreePushButtonVOICE", 1.0f);
	}


	/// <SUMMARY>
	/// ボタンロック解除
	/// </SUMMARY>
	void FreePushButtonBGM()
	{
		StopPushButtonBGM = false;
	}
	void FreePushButtonSE()
	{
		StopPushButtonSE = false;
	}
	void FreePushButtonVOICE()
	{
		StopPushButtonVOICE = false;
	}

	
	/// <SUMMARY>
	/// 音量調整
	/// </SUMMARY>

	// 音量調整
	void OnBGMScrollBarBar(UIScrollBar sb)
	{
		// Drag changes are ignored while IsPlayPerform is true.
		if(IsPlayPerform()) {
			return;
		}
		// Reads the bar's own scrollValue rather than the sb argument to move the knob and
		// recompute SetBGMVOL.
		UpdateBGMScrollBar(BgmhorizontalScrollBar.scrollValue);
		
		// BGM volume is applied live while dragging, e.g. SetBGMVOL 80 gives 0.8; SE and voice
		// volumes are applied only on release.
		GoeSoundManager2.Instance.ChangeBGMVolume(SetBGMVOL / 100.0f);
	}
	
	void OnSEScrollBarBar(UIScrollBar sb)
	{
		if(IsPlayPerform()) {
			return;
		}
		UpdateSEScrollBar(SehorizontalScrollBar.scrollValue);
	}

	void OnVOICEScrollBarBar(UIScrollBar sb)
	{
		if(IsPlayPerform()) {
			return;
		}
		UpdateVOICEScrollBar(VoicehorizontalScrollBar.scrollValue);
	}

	public void BgmScrollBarPress()
	{
		if(IsPlayPerform()) {
			return;
		}
		
		// バーを拡張
		iTween.ScaleTo(tScaleBgm.gameObject, iTween.Hash("y", 110, "time", 0.1f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic));
		
		// 背景を表示
		tScaleBgm.alpha = 1.0f;
		// The arrow is activated before UpdateBGMScrollBar so that method also copies the volume
		// text into the arrow label.
		BgmArrowVolObj.SetActive(true);
		UpdateBGMScrollBar(BgmhorizontalScrollBar.scrollValue);

		// 縮小から拡大
		BgmArrowVolObj.transform.localScale = minScale;
		// Stops any running tween on the arrow so the grow from minScale is not fought by a shrink
		// still in progress.
		iTween.Stop (BgmArrowVolObj); 
		iTween.ScaleTo(BgmArrowVolObj, 
		               iTween.Hash("x", 1f, "y", 1f, "time", 0.2f, "islocal", true, "easeType", iTween.EaseType.easeOutBounce));
	}

	public void SeScrollBarPress()
	{
		if(IsPlayPerform()) {
			return;
		}
		// バーを拡張
		iTween.ScaleTo(tScaleSe.gameObject, iTween.Hash("y", 110, "time", 0.1f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic));

		// 背景を表示
		tScaleSe.alpha = 1.0f;
		// Same sequence as BgmScrollBarPress for the SE bar.
		SeArrowVolObj.SetActive(true);
		UpdateSEScrollBar(SehorizontalScrollBar.scrollValue);

		// 縮小から拡大
		SeArrowVolObj.transform.localScale = minScale;
		iTween.Stop (SeArrowVolObj); 
		iTween.ScaleTo(SeArrowVolObj, 
		               iTween.Hash("x", 1f, "y", 1f, "time", 0.2f, "islocal", true, "easeType", iTween.EaseType.easeOutBounce));
	}

	public void VoiceScrollBarPress()
	{
		if(IsPlayPerform()) {
			return;
		}
		// バーを拡張
		iTween.ScaleTo(tScaleVoice.gameObject, iTween.Hash("y", 110, "time", 0.1f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic));

		// 背景を表示
		tScaleVoice.alpha = 1.0f;
		// Same sequence as BgmScrollBarPress for the voice bar.
		VoiceArrowVolObj.SetActive(true);
		UpdateVOICEScrollBar(VoicehorizontalScrollBar.scrollValue);

		// 縮小から拡大
		VoiceArrowVolObj.transform.localScale = minScale;
		iTween.Stop (VoiceArrowVolObj); 
		iTween.ScaleTo(VoiceArrowVolObj, 
		               iTween.Hash("x", 1f, "y", 1f, "time", 0.2f, "islocal", true, "easeType", iTween.EaseType.easeOutBounce));
	}

	public void BgmScrollBarRelease()
	{		
		if(IsPlayPerform()) {
			return;
		}
		// バーを縮小
		iTween.ScaleTo(tScaleBgm.gameObject, iTween.Hash("y", 50, "time", 0.08f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic));

		// 背景を非表示
		tScaleBgm.alpha = 0.5f;
		// Kept active during the shrink tween; when the tween ends, CompleteBgmArrow is called on
		// this gameObject and deactivates it.
		BgmArrowVolObj.SetActive(true);
		iTween.ScaleTo(BgmArrowVolObj, 
		               iTween.Hash("x", 0.01f, "y", 0.01f, "time", 0.1f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic, "onComplete", "CompleteBgmArrow", "onCompleteTarget", gameObject));

		// 現在のボリューム設定を保存
		GoeOptionSettings.Instance.SetOptionBGMVOL(SetBGMVOL);
		// SetBGMVOL holds the last value computed by UpdateBGMScrollBar during the press or drag.
		GoeOptionSettings.Instance.ReflectionOptionBGMVOL(SetBGMVOL);
		
		// BGM切り替え
		if(GoeSoundManager2.Instance.CheckPlayBGM()) {
			// If BGM is already playing, only its volume changes; otherwise PlayBGM(SetBGM) starts
			// the map select BGM when BGM is on.
			GoeSoundManager2.Instance.ChangeBGMVolume(SetBGMVOL / 100.0f);
		}
		else {
			PlayBGM(SetBGM);
		}
	}

	public void SeScrollBarRelease()
	{
		// After this check, the SE volume is applied before the sample SE plays, so the sample is
		// heard at the new level.
		if(IsPlayPerform()) {
			return;
		}

		// 現在のボリューム設定を適用する
		GoeOptionSettings.Instance.ReflectionOptionSEVOL(SetSEVOL);
		
		// サンプル用SEを再生する
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);

		// バーを縮小
		iTween.ScaleTo(tScaleSe.gameObject, iTween.Hash("y", 50, "time", 0.08f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic));

		// 背景を非表示
		tScaleSe.alpha = 0.5f;
		SeArrowVolObj.SetActive(true);
		iTween.ScaleTo(SeArrowVolObj, 
		               iTween.Hash("x", 0.01f, "y", 0.01f, "time", 0.1f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic, "onComplete", "CompleteSeArrow", "onCompleteTarget", gameObject));

		// 現在のボリューム設定を保存
		GoeOptionSettings.Instance.SetOptionSEVOL(SetSEVOL);
	}

	public void VoiceScrollBarRelease()
	{
		// After this check, the voice volume is applied before a random sample voice plays, and
		// that sample's handle is kept in SetVOICEID for the next release.
		if(IsPlayPerform()) {
			return;
		}

		// 再生中のサンプルボイスを停止する
		if(SetVOICEID >= 0) {
			// SetVOICEID is -1 until a sample has played, so the first release has nothing to
			// stop; stopping the previous sample keeps samples from overlapping.
			GoeSoundManager2.Instance.StopVoice(SetVOICEID);
		}

		// 現在のボリューム設定を適用する
		GoeOptionSettings.Instance.ReflectionOptionVOICEVOL(SetVOICEVOL);

		// サンプル用ボイスを再生する
		SetVOICEID = GoeSoundManager2.Instance.PlayAssetVoice(GetSampleVoice(), 1f, 1f);

		// バーを縮小
		iTween.ScaleTo(tScaleVoice.gameObject, iTween.Hash("y", 50, "time", 0.08f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic));

		// 背景を非表示
		tScaleVoice.alpha = 0.5f;
		// Same shrink-and-deactivate sequence as the BGM bar, ending in CompleteVoiceArrow.
		VoiceArrowVolObj.SetActive(true);
		iTween.ScaleTo(VoiceArrowVolObj, 
		               iTween.Hash("x", 0.01f, "y", 0.01f, "time", 0.1f, "islocal", true, "easeType", iTween.EaseType.easeOutCubic, "onComplete", "CompleteVoiceArrow", "onCompleteTarget", gameObject));

		// 現在のボリューム設定を保存
		GoeOptionSettings.Instance.SetOptionVOICEVOL(SetVOICEVOL);
	}
	
	/// <summary>
	/// Called by name from the Release tweens' onComplete, so these method names must match those
	/// strings.
	/// </summary>
	void CompleteBgmArrow()
	{
		BgmArrowVolObj.SetActive(false);
	}
	
	void CompleteSeArrow()
	{
		SeArrowVolObj.SetActive(false);
	}

	void CompleteVoiceArrow()
	{
		VoiceArrowVolObj.SetActive(false);
	}

	// バー表示を更新
	void UpdateBGMScrollBar(float hValue)
	{
		// Moves the knob to the x position given by CalcuVolumPos.
		Vector3 vect = BgmScrollbarFront.transform.localPosition;
		vect.x = CalcuVolumPos(hValue);
		BgmScrollbarFront.transform.localPosition = vect;
		
		// Maps 0 to 1 onto a 1 to 100 volume: 0 gives floor(0)+1 = 1, 0.5 gives floor(49.5)+1 = 50
		// and 1 gives 99+1 = 100.
		float scrollValue = 99 * hValue;
		SetBGMVOL = (int)(Math.Floor(scrollValue) + 1);
		
		BgmVol.text  = SetBGMVOL.ToString();
		// Both the on and off sliders get the same value, so they stay in step.
		BgmSliderOn.sliderValue = hValue;
		BgmSliderOff.sliderValue = hValue;

		// The arrow label is refreshed only while the arrow popup is active.
		if(BgmArrowVolObj.activeSelf){
			BgmArrowVol.text = BgmVol.text;
		}
	}
	
	void UpdateSEScrollBar(float hValue)
	{
		Vector3 vect = SeScrollbarFront.transform.localPosition;
		vect.x = CalcuVolumPos(hValue);
		SeScrollbarFront.transform.localPosition = vect;
		
		float scrollValue = 99 * hValue;
		SetSEVOL = (int)(Math.Floor(scrollValue) + 1);
		
		SeVol.text  = SetSEVOL.ToString();
		SeSliderOn.sliderValue = hValue;
		SeSliderOff.sliderValue = hValue;

		if(SeArrowVolObj.activeSelf){
			SeArrowVol.text = SeVol.text;
		}
	}

	void UpdateVOICEScrollBar(float hValue)
	{
		Vector3 vect = VoiceScrollbarFront.transform.localPosition;
		vect.x = CalcuVolumPos(hValue);
		VoiceScrollbarFront.transform.localPosition = vect;
		
		float scrollValue = 99 * hValue;
		SetVOICEVOL = (int)(Math.Floor(scrollValue) + 1);
		
		VoiceVol.text  = SetVOICEVOL.ToString();
		VoiceSliderOn.sliderValue = hValue;
		VoiceSliderOff.sliderValue = hValue;

		if(VoiceArrowVolObj.activeSelf){
			VoiceArrowVol.text = VoiceVol.text;
		}
	}

	float CalcuVolumPos(float hValue)
	{
		// With the default sizes, 0 gives 4, 0.5 gives 153 and 1 gives 302.
		return ((BackGroundSize * hValue) + PagePointSize);
	}

	string GetSampleVoice(){
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1 can
		// be picked.
		int no = UnityEngine.Random.Range(0, this.SampleVoiceList.Length);
		return this.SampleVoiceList[no];
	}
}
