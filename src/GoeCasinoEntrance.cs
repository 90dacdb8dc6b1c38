/*
 * Runs the casino entrance scene: on init it either jumps straight back into a saved slot or poker
 * game, or requests casino info from the server, builds the stage model, fills the shared medal
 * and stamina GUI and fades in. Every navigation handler funnels into ChangeScene, which chooses
 * the next scene, plays a sound, optionally fades out and removes this scene. The SceneMove flag
 * stops a second transition from starting, and a non-null CasinoPurchase marks the purchase panel
 * as open, which blocks the hardware back key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeCasinoEntrance : BriterenSceneBase {
	
	public BriterenCasinoCommonGUI CasinoCommonGUI;
	
	/// <summary>
	/// Set just before the casino info request and cleared only by RecvCasinoInfo on s_OK;
	/// InitScene polls it once per frame.
	/// </summary>
	private bool WaitAPI = false;
	
	private Vector3 StageScale = new Vector3(120,120,100);
	public GameObject StageRoot;
	
	public GameObject CasinoPurchasePrefab;
	/// <summary>
	/// Non-null while the purchase panel is open; CloseCasinoPurchase resets it so the back key
	/// works again.
	/// </summary>
	private GameObject CasinoPurchase = null;
	
	void OnEnable()
	{
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}
	
	public override void SceneInit()
	{
		StartCoroutine(InitScene());
	}
	
	public override void SceneRelease()
	{
		GoeSceneManager.Instance.FinSceneRelease();
	}
	
	public IEnumerator StartDrawScene()
	{
		DrawAddSceneNonBG();
		
		// DrawAnimationコールを待つための時間調整
		yield return new WaitForSeconds(0.01f);
		
		GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
	}
	
	private IEnumerator InitScene()
	{
		// The resume flag is cleared first so it is used once; the saved state must load and pass
		// the slot and login check, and the saved game type must be Slot or Poker, otherwise the
		// normal setup below runs.
		if(GoeDynamicStatusManager.Instance.isCasinoResume){
			GoeDynamicStatusManager.Instance.isCasinoResume = false;
			bool ok = GoeDynamicStatusManager.Instance.casinoInfo.LoadAndConsistency(GoeUserStatusManager.Instance.SelectSlot, GoeUserStatusManager.Instance.getLoginID());
			if(ok && ChangeSceneforCasinoResume()){
				yield break;
			}
		}
		
		WaitAPI = true;
		
		CallBack.NetWorkCallBack callback;
		callback = new CallBack.NetWorkCallBack(RecvCasinoInfo);
		// The callback clears WaitAPI, so the loop below holds this coroutine until a successful
		// reply.
		GalreBexVariable.Instance.CasinoInfo(14000, callback);
		
		while (WaitAPI) {
			yield return new WaitForEndOfFrame();
		}
		
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundleObject(gameObject, "P_CasinoStage_Model", false));
		GameObject prefab = BriterenPatchManager.Instance.GetAssetBundleObject(gameObject, "P_CasinoStage_Model") as GameObject;
		GameObject StageModel = Instantiate(prefab);
		StageModel.transform.parent = StageRoot.transform;
		StageModel.transform.localScale = StageScale;
		StageModel.transform.localPosition = new Vector3(0,0,0);
		
		RefreshUI();
		
		// Arriving with OldSceneType ENTRANCE opens the purchase panel at once; resetting it to
		// NONE makes that happen only once.
		if (GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType == GoeCasinoInfo.CHANGE_TYPE.ENTRANCE){
			GoeDynamicStatusManager.Instance.casinoInfo.OldSceneType = GoeCasinoInfo.CHANGE_TYPE.NONE;
			TapCasinoPurchaseButton();
		}
		
		StartCoroutine(StartDrawScene());
	}
	
	private void RecvCasinoInfo(GalreBex.ErrorCode eCode)
	{
		if( eCode == GalreBex.ErrorCode.s_OK ){
			WaitAPI = false;
		}
	}
	
	private void RefreshUI()
	{
		CasinoCommonGUI.Init();
		CasinoCommonGUI.SetMedalLabel(GoeUserStatusManager.Instance.GetCasinoMedal(), false, false );
		CasinoCommonGUI.SetStaminaValue(GoeDynamicStatusManager.Instance.casinoInfo.stamina, GoeDynamicStatusManager.Instance.casinoInfo.maxStamina, true);
	}
	
	private void CloseCasinoPurchase()
	{
		CasinoPurchase = null;
		RefreshUI();
	}

	private void UpdateCasinoPurchase()
	{
		RefreshUI();
	}
	
	/// <summary>
	/// Returns true for Slot or Poker after requesting an unfaded transition, telling InitScene to
	/// stop; any other type falls back to the entrance.
	/// </summary>
	private bool ChangeSceneforCasinoResume()
	{
		if(GoeDynamicStatusManager.Instance.casinoInfo.GemeType == NorvaLix.CasinoGameType.Slot){
			GotoSlot(false);
			return true;
		}else if(GoeDynamicStatusManager.Instance.casinoInfo.GemeType == NorvaLix.CasinoGameType.Poker){
			GotoPoker(false);
			return true;
		}
		return false;
	}
	
	private void TapSlotButton()
	{
		GotoSlot(true);
	}
	
	/// <summary>
	/// _fade is false on resume so the jump skips the tips fade-out; the SceneMove check drops the
	/// call while a transition is already running.
	/// </summary>
	private void GotoSlot(bool _fade)
	{
		if(SceneMove)
			return;

		GoeDynamicStatusManager.Instance.SelectStageID = 14000;
		StartCoroutine(ChangeScene(GoeCasinoInfo.CHANGE_TYPE.SLOT, _fade));
	}

	private void TapPokerButton()
	{
		GotoPoker(true);
	}
	
	private void GotoPoker(bool _fade)
	{
		if(SceneMove)
			return;
		
		GoeDynamicStatusManager.Instance.SelectStageID = 14001;
		StartCoroutine(ChangeScene(GoeCasinoInfo.CHANGE_TYPE.POKER, _fade));
	}
	
	private void TapPrizeButton()
	{
		if(SceneMove)
			return;
		
		GoeDynamicStatusManager.Instance.SelectStageID = -1;
		StartCoroutine(ChangeScene(GoeCasinoInfo.CHANGE_TYPE.PRIZE, true));
	}
	
	private void TapCasinoPurchaseButton()
	{
		// The panel receives this object and two method names as strings, so those names must stay
		// in step with CloseCasinoPurchase and UpdateCasinoPurchase.
		CasinoPurchase = Instantiate(CasinoPurchasePrefab);
		if(CasinoPurchase != null){
			CasinoPurchase.transform.parent = this.transform;
			CasinoPurchase.transform.localPosition = new Vector3(0.0f, 0.0f,-2700.0f);
			CasinoPurchase.transform.localScale = Vector3.one;
			GoeCasinoPurchase gcsp= CasinoPurchase.GetComponent<GoeCasinoPurchase>();
			if(gcsp != null){
				gcsp.SetCasinoPurchase(NorvaLix.CasinoGameType.Other, this.gameObject, "CloseCasinoPurchase", "UpdateCasinoPurchase");
			}
		}
	}
	
	private void TapBackButton()
	{
		if(SceneMove)
			return;
		
		StartCoroutine(ChangeScene(GoeCasinoInfo.CHANGE_TYPE.ENTRANCE, true));
	}
	
	private IEnumerator ChangeScene(GoeCasinoInfo.CHANGE_TYPE _type, bool _fade)
	{
		// Set before any yield so taps during the fade-out are rejected by the SceneMove checks.
		SceneMove = true;
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003");
		
		if(_fade){
			yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));
		}
		
		// ENTRANCE here means leaving the casino, so it maps to stage select.
		if(_type == GoeCasinoInfo.CHANGE_TYPE.ENTRANCE){
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
		}else if(_type == GoeCasinoInfo.CHANGE_TYPE.SLOT){
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_SLOT;
		}else if(_type == GoeCasinoInfo.CHANGE_TYPE.POKER){
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_POKER;
		}else if(_type == GoeCasinoInfo.CHANGE_TYPE.PRIZE){
			GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.CASINO_PRIZE;
		}
		GoeSceneManager.Instance.RemoveScene();
	}
	
	/// <summary>
	/// The back key acts as the back button only while no purchase panel is open.
	/// </summary>
	private void  inputBackButtonEvent()
	{
		if(CasinoPurchase == null)
		{
			TapBackButton();
		}
	}
}
