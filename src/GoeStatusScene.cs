/*
 * Shows a status screen for either the player or the princess model and its panels, in one of two
 * layouts. The layouts are index 0 when the screen is not vertical and 1 when it is, held in
 * paired arrays. ChangePanel first hides everything through EraseStatus, then turns on the set for
 * the current StatusType and GUIType and places, scales and turns the matching EquipScene model.
 * Touch drags arrive through an event subscribed while enabled and rotate the shown model, and a
 * skill preview is opened and closed through NorvaLixManager. MoveSelectStatus plays a tween, and
 * a coroutine waits until FinStatusTween clears WaitStatusMove before putting the moved object
 * back at the position captured in Awake. A short press and release on the trigger opens the
 * status popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeStatusScene : MonoBehaviour {
	public UIPanel[]	ObjectPanel;
	public UIPanel[]	PlayerPanel;
	public UIPanel[]	PrincessPanel;
	public UIPanel[]	PlayerWeaponPanel;
	public UIPanel[]	PlayerAccsePanel;
	public UIPanel[]	PrincessAvatarPanel;
	public GameObject[]	ModelBG;
	public GameObject[]	CharaIcon;
	public BoxCollider[] PlayerButon;
	public BoxCollider[] PrincessButon;
	public BoxCollider[] PreViewButon;
	public BoxCollider	BackButton;
	public BoxCollider[] WeaponChange;
	public BoxCollider[] AccseChange;
	public BoxCollider[] PrincessChange;
	public UISprite[]	 PlayerButtonImage;
	public UISprite[]	 PrincessButtonImage;
	public UISprite[]	 PreViewButtonImage;
	public UIPanel			PreViewPanel;
	public GameObject		PreViewWindow;
	public GameObject		PreViewWindowNA;
	public GameObject		PreViewStopButton;
	public GoePlayerStatus[]	PlayerStatus;
	public GoePrincessStatus[]	PrincessStatus;
	public GoeEquipScene		EquipScene;
	public GoeEquipChange		EquipChange;
	public TweenPosition[]	WeaponStatusTween;
	public TweenPosition[]	AccseStatusTween;
	public TweenPosition[]	PrincessStatusTween;
	public GoeBackButton	BackButtonScr;

	/// <summary>
	/// Layout index into every two-element array here: 0 for a non-vertical screen, 1 for a
	/// vertical one.
	/// </summary>
	public int				GUIType;

	private enum STATUS_TYPE {
		PLAYER,
		PRINCESS
	}

	/// <summary>
	/// Starts at PLAYER, the first enum value, so the first ChangePanel shows the player set.
	/// </summary>
	private STATUS_TYPE		StatusType;

	/// <summary>
	/// Each model keeps its own yaw, so switching between them keeps each orientation; both start
	/// at 150 degrees.
	/// </summary>
	private float			rotAnglePlayer	= 150.0f;
	private float			rotAnglePrincess = 150.0f;
	/// <summary>
	/// One SmoothDamp velocity shared by both models' drag rotation.
	/// </summary>
	private float			rotAngleVelocity;
	public float			rotationSpeed = 200.0f;
	/// <summary>
	/// Set by MoveSelectStatus and cleared by FinStatusTween; WaitStatusmove polls it every frame.
	/// </summary>
	private bool			WaitStatusMove;
	public GameObject[]		WeaponStatusObj;
	public GameObject[]		AccseStatusObj;
	public GameObject[]		PrincessStatusObj;
	/// <summary>
	/// Resting positions captured in Awake, so the tweened status objects can be returned after
	/// each move.
	/// </summary>
	private Vector3[]		WeaponStatusPos = new Vector3[2];
	private Vector3[]		AccseStatusPos = new Vector3[2];
	private Vector3[]		PrincessStatusPos = new Vector3[2];
	public BoxCollider		PreViewCollider;
	public BoxCollider		PreViewStopCollider;
	public BoxCollider		MaskCollider;
	public Vector3[]		PreViewStopButtonPos;
	public Vector3[]		PreViewWindowSize;
	public Vector3[]		PreViewWindowNASize;
	public Vector3[]		PreViewColliderSize;
	public GoeStatusPopup	StatusPopupScr = null;
	/// <summary>
	/// Longest gap in seconds between press and release that still counts as a tap.
	/// </summary>
	public float			StatusPopupJudgeTapSecond = 0.25f;
	public GameObject[]		ObjStatusPupupTrriger;
	/// <summary>
	/// -1 means no press is being timed; otherwise it holds realtimeSinceStartup from the press.
	/// </summary>
	private float			StatusPopupTapStartTime = -1;

	private void Awake() 
	{
		// Needs at least two entries in each object array, one per layout. EraseStatus then hides
		// everything until UpdateStatusScene or ChangeScreenRotation builds a layout.
		for (int i=0; i<2; i++) {
			WeaponStatusPos[i] = WeaponStatusObj[i].transform.localPosition;
			AccseStatusPos[i] = AccseStatusObj[i].transform.localPosition;
			PrincessStatusPos[i] = PrincessStatusObj[i].transform.localPosition;
		}

		EraseStatus();
		BackButtonScr.SetTitleLabel( 2003009 );
	}

	/// <summary>
	/// このScriptが有効になったとき
	/// </summary>
	private void OnEnable() 
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;	// コールバック追加
	}

	/// <summary>
	/// このScriptが無効になったとき
	/// </summary>
	private void OnDisable() 
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;	// コールバック解除
	}

	/// <summary>
	/// Recomputes GUIType from the screen aspect, applies that layout's preview window, collider
	/// and stop-button geometry, then rebuilds the panels. UpdateStatusScene does the same without
	/// the preview geometry.
	/// </summary>
	public void ChangeScreenRotation()
	{
		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ){
			GUIType = 1;
		}

		PreViewWindow.transform.localScale = PreViewWindowSize[GUIType];
		PreViewWindowNA.transform.localScale = PreViewWindowNASize[GUIType];
		PreViewCollider.size = PreViewColliderSize[GUIType];
		PreViewStopButton.transform.localPosition = PreViewStopButtonPos[GUIType];

		ChangePanel();
	}

	public void UpdateStatusScene()
	{
		GUIType = 0;
		if( GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL ){
			GUIType = 1;
		}

		ChangePanel();
	}

	/// <summary>
	/// Turns off only the colliders and leaves panels and models visible, so the screen stays drawn
	/// but cannot be tapped.
	/// </summary>
	public void EraseStatusScene()
	{
		for(int i=0; i<2; i++) {
			PlayerButon[i].enabled		= false;
			PrincessButon[i].enabled	= false;
			PreViewButon[i].enabled		= false;
			WeaponChange[i].enabled		= false;
			AccseChange[i].enabled		= false;
			PrincessChange[i].enabled	= false;
		}

		BackButton.enabled				= false;
	}

	/// <summary>
	/// Hides both layouts, then moves both models far off view. Preview controls are switched off
	/// only when the preview panel is not enabled and EquipChange.TapEquipChange is false, so an
	/// open preview stays as it is.
	/// </summary>
	private void EraseStatus()
	{
		for(int i=0; i<2; i++) {
			ObjectPanel[i].enabled			= false;
			PlayerPanel[i].enabled			= false;
			PrincessPanel[i].enabled		= false;
			PlayerWeaponPanel[i].enabled	= false;
			PlayerAccsePanel[i].enabled		= false;
			PrincessAvatarPanel[i].enabled	= false;
			ModelBG[i].active				= false;
			PlayerButon[i].enabled			= false;
			PrincessButon[i].enabled		= false;
			PreViewButon[i].enabled			= false;
			PlayerButtonImage[i].enabled	= false;
			PrincessButtonImage[i].enabled	= false;
			PreViewButtonImage[i].enabled	= false;
			WeaponChange[i].enabled			= false;
			AccseChange[i].enabled			= false;
			PrincessChange[i].enabled		= false;
			CharaIcon[i].SetActiveRecursively(false);
			ObjStatusPupupTrriger[i].active	= false;
		}

		BackButton.enabled				= false;

		// The models are moved 5000 units left rather than deactivated; ChangePanel moves the
		// current one back.
		if( EquipScene != null && EquipScene.Princess != null ){
			EquipScene.Princess.transform.localPosition = new Vector3(-5000,0,0);
		}
		if( EquipScene != null && EquipScene.Player != null ){
			EquipScene.Player.transform.localPosition = new Vector3(-5000,0,0);
		}

		if( false == PreViewPanel.enabled && false == EquipChange.TapEquipChange ){
			UpdatePreViewUI( false );
		}
	}

	private void ChangePanel() 
	{
		EraseStatus();
		ObjectPanel[GUIType].enabled	= true;
		BackButton.enabled				= true;
		ModelBG[GUIType].active			= true;
		ObjStatusPupupTrriger[GUIType].active = true;
		// Each view turns on the button for the other character, not its own, so the user can
		// switch. The player view also turns on preview, weapon and accessory controls.
		if(StatusType == STATUS_TYPE.PLAYER ){
			PlayerPanel[GUIType].enabled		= true;
			PlayerWeaponPanel[GUIType].enabled		= true;
			PlayerAccsePanel[GUIType].enabled		= true;
			PrincessButon[GUIType].enabled			= true;
			PrincessButtonImage[GUIType].enabled	= true;
			PreViewButtonImage[GUIType].enabled	= true;
			PreViewButon[GUIType].enabled	= true;
			WeaponChange[GUIType].enabled	= true;
			AccseChange[GUIType].enabled	= true;
			CharaIcon[GUIType].SetActiveRecursively(true);
			UpdatePlayerInfo();

			// Example: in layout 0 the player sits at (220,-100,-2000), in layout 1 at
			// (0,65,-2000). Both use scale 160.
			if( GUIType == 0 ) {
				EquipScene.Player.transform.localPosition = new Vector3(220,-100,-2000);
			} else {
				EquipScene.Player.transform.localPosition = new Vector3(0,65,-2000);
			}

			EquipScene.Player.SetScale(160,160,1);
			// Reapplies the stored yaw, so a model keeps its dragged rotation when the panels are
			// rebuilt.
			GoeGenericFunction.Instance.RotateObject(EquipScene.Player.transform, 0.0f, rotAnglePlayer, 0.0f);
		} else {
			PlayerButon[GUIType].enabled		= true;
			PrincessPanel[GUIType].enabled		= true;
			PrincessAvatarPanel[GUIType].enabled= true;
			PlayerButtonImage[GUIType].enabled	= true;
			PrincessChange[GUIType].enabled		= true;
			UpdatePrincessInfo();

			// The princess uses scale 160 in layout 0 and a smaller 130 in layout 1.
			if( GUIType == 0 ) {
				EquipScene.Princess.transform.localPosition = new Vector3(220,-220,-2000);
				EquipScene.Princess.SetScale(160,160,1);
			} else {
				EquipScene.Princess.transform.localPosition = new Vector3(0,-50,-2000);
				EquipScene.Princess.SetScale(130,130,1);
			}
			
			GoeGenericFunction.Instance.RotateObject(EquipScene.Princess.transform, 0.0f, rotAnglePrincess, 0.0f);
		}
	}

	public void UpdatePlayerInfo()
	{
		BackButtonScr.SetTitleLabel( 4000078 );
		PlayerStatus[GUIType].UpdatePlayerInfo();

		// The popup is reset only when it is not currently showing.
		if( null != StatusPopupScr && (false == StatusPopupScr.isShowing()) ){
			StatusPopupScr.Reset();
		}
	}

	public void UpdatePrincessInfo()
	{
		BackButtonScr.SetTitleLabel( 4000079 );
		PrincessStatus[GUIType].UpdatePrincessInfo();
	}

	/// <summary>
	/// Restarts the tween for the item type from its beginning, then starts a coroutine that waits
	/// for FinStatusTween. An unknown type plays no tween, but the flag is still set.
	/// </summary>
	public void MoveSelectStatus( GoeEquipScene.ITEM_TYPE _type )
	{
		switch( _type )
		{
			case GoeEquipScene.ITEM_TYPE.WEAPON:
				WeaponStatusTween[GUIType].Reset();
				WeaponStatusTween[GUIType].Play(true);
				break;
			case GoeEquipScene.ITEM_TYPE.ACCSE:
				AccseStatusTween[GUIType].Reset();
				AccseStatusTween[GUIType].Play(true);
				break;
			case GoeEquipScene.ITEM_TYPE.PRINCESS:
				PrincessStatusTween[GUIType].Reset();
				PrincessStatusTween[GUIType].Play(true);
				break;
		}

		WaitStatusMove = true;
		StartCoroutine( WaitStatusmove( _type ) );
	}

	/// <summary>
	/// Polls once per frame end until WaitStatusMove is false, then snaps the object back. GUIType
	/// is read when the wait ends, not when the tween started.
	/// </summary>
	private IEnumerator WaitStatusmove( GoeEquipScene.ITEM_TYPE _type )
	{
		while( true == WaitStatusMove ){
			yield return new WaitForEndOfFrame();
		}

		switch( _type )
		{
			case GoeEquipScene.ITEM_TYPE.WEAPON:
				WeaponStatusObj[GUIType].transform.localPosition = WeaponStatusPos[GUIType];
				break;
			case GoeEquipScene.ITEM_TYPE.ACCSE:
				AccseStatusObj[GUIType].transform.localPosition = AccseStatusPos[GUIType];
				break;
			case GoeEquipScene.ITEM_TYPE.PRINCESS:
				PrincessStatusObj[GUIType].transform.localPosition = PrincessStatusPos[GUIType];
				break;
		}

		yield break;
	}

	/// <summary>
	/// Forwards the finish to EquipScene, then releases any coroutine waiting in WaitStatusmove.
	/// </summary>
	public void FinStatusTween()
	{
		EquipScene.FinStatusTween();
		if( true == WaitStatusMove ){
			WaitStatusMove = false;
		}
	}

	public void TapPlayerButton()
	{
		StatusType = STATUS_TYPE.PLAYER;
		ChangePanel();
	}

	public void TapPrincessButton()
	{
		StatusType = STATUS_TYPE.PRINCESS;
		ChangePanel();
	}

	/// <summary>
	/// Applies the current layout's preview geometry before showing the preview UI and enabling
	/// UICamera2. The preview uses the player's job, weapon item and PreViewCollider.
	/// </summary>
	public void TapPreViewButton()
	{
		PreViewWindow.transform.localScale = PreViewWindowSize[GUIType];
		PreViewWindowNA.transform.localScale = PreViewWindowNASize[GUIType];
		PreViewCollider.size = PreViewColliderSize[GUIType];
		PreViewStopButton.transform.localPosition = PreViewStopButtonPos[GUIType];

		UpdatePreViewUI( true );
		GoeSceneManager.Instance.UICamera2.active = true;
		GoeCharacterInfo	CharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		// GetSkillLevel receives charaJob minus one, while StartSkillPreview receives charaJob
		// itself.
		NorvaLixManager.Instance.StartSkillPreview( CharacterInfo.charaJob,
													 GoeUserStatusManager.Instance.GetSkillLevel( CharacterInfo.charaJob - 1 ), 
													 false, 
													 CharacterInfo.weaponItemId,												 
													 PreViewCollider,
													 NorvaLix.SkillPreviewType.STATUS,
													 0
													  );
	}

	/// <summary>
	/// Undoes TapPreViewButton in reverse: hides the preview UI, disables UICamera2 and ends the
	/// preview.
	/// </summary>
	public void TapPreViewStopButton()
	{
		UpdatePreViewUI( false );
		GoeSceneManager.Instance.UICamera2.active = false;
		NorvaLixManager.Instance.DestroyBattle( true );
	}

	/// <summary>
	/// One flag drives the preview panel, both preview colliders, the EquipScene mask and the mask
	/// collider together.
	/// </summary>
	private void UpdatePreViewUI( bool _state )
	{
		PreViewPanel.enabled		= _state;
		PreViewCollider.enabled		= _state;
		PreViewStopCollider.enabled	= _state;
		EquipScene.Mask.enabled		= _state;
		MaskCollider.enabled		= _state;
	}

	/// <summary>
	/// InputTouch - TouchMove - Deltaタッチ
	/// Argument: Deltaタッチ座標
	/// </summary>
	private void inputTouchMoveDeltaEvent(Vector2 pos) 
	{
		// 特定情報画面表示中の場合、ドラッグによるモデルの回転は行わない
		if( (null != EquipScene) && (EquipScene.GetTapBack() == true) ){
			return;
		}

		// Drag rotation only works while the equip scene is in its STATUS mode, so drags inside
		// equip sub-screens don't turn the model.
		if( (null != EquipScene) && (EquipScene.SceneType != GoeEquipScene.SCENE_TYPE.STATUS) ){
			return;
		}

		if( StatusType == STATUS_TYPE.PLAYER ){
			// Example: rotationSpeed 200, pos.x 3, deltaTime 0.02 gives rotAngle 12. The target
			// becomes yaw minus 12, and SmoothDamp with a 0.1 s smooth time moves only part of the
			// way there.
			float rotAngle = rotationSpeed * pos.x * Time.deltaTime;
			rotAnglePlayer = Mathf.SmoothDamp(rotAnglePlayer, rotAnglePlayer-rotAngle, ref rotAngleVelocity, 0.1f);
			if((null != EquipScene) && EquipScene.Player){
				EquipScene.Player.transform.localEulerAngles = new Vector3(0, rotAnglePlayer, 0);
			}
		} else {
			float rotAngle = rotationSpeed * pos.x * Time.deltaTime;
			rotAnglePrincess = Mathf.SmoothDamp(rotAnglePrincess, rotAnglePrincess-rotAngle, ref rotAngleVelocity, 0.1f);
			if((null != EquipScene) && EquipScene.Princess){
				EquipScene.Princess.transform.localEulerAngles = new Vector3(0, rotAnglePrincess, 0);
			}
		}
	}

	/// <summary>
	/// The player, preview and accessory buttons are always off during tutorials. Step 0 enables
	/// only weapon change, step 5 the princess button, step 6 princess change, and step 4 the back
	/// button.
	/// </summary>
	public void UpdateTutorials( int step )
	{
		PlayerButon[GUIType].enabled		= false;
		PreViewButon[GUIType].enabled		= false;
		AccseChange[GUIType].enabled		= false;
		if( 0 == step ){
			WeaponChange[GUIType].enabled	= true;
		} else {
			WeaponChange[GUIType].enabled	= false;
		}

		if( 5 == step ){
			PrincessButon[GUIType].enabled		= true;
		} else {
			PrincessButon[GUIType].enabled		= false;
		}

		if( 6 == step ){
			PrincessChange[GUIType].enabled		= true;
		} else {
			PrincessChange[GUIType].enabled		= false;
		}

		if( 4 != step ){
			BackButton.enabled					= false;
		} else {
			BackButton.enabled					= true;
			// At step 4 the first cross marker of the current layout's tutorial set is also turned
			// off.
			if(GUIType == 0)
			{
				EquipScene.TutorialsCross_H[0].enabled = false;
			}else{
				EquipScene.TutorialsCross_V[0].enabled = false;
			}
		}
	}

	private void StatusPopupTriggerOnPress()
	{
		// 処理対象外なら除外
		if( 0 != EquipScene.GetTutorialsStep() ){
			return;
		}

		// Timing starts only with a popup present and no press already being timed, so repeated
		// presses do not move the start time.
		if( (null == StatusPopupScr) || (-1.0f < StatusPopupTapStartTime) ){
			return;
		}

		StatusPopupTapStartTime = Time.realtimeSinceStartup;
	}

	private void StatusPopupTriggerOnRelease()
	{
		// 処理対象外なら除外
		if( 0 != EquipScene.GetTutorialsStep() ){
			return;
		}

		if( (null == StatusPopupScr) || (0.0f > StatusPopupTapStartTime) ){
			return;
		}

		// Example: a press at 10.00 and release at 10.20 gives 0.20 ≤ 0.25, so the popup opens. A
		// release at 10.40 does not open it. Either way the timer resets to -1.
		if( StatusPopupJudgeTapSecond >= (Time.realtimeSinceStartup - StatusPopupTapStartTime) ){
			StatusPopupScr.ShowWindow( 0 );
		}

		StatusPopupTapStartTime = -1;
	}
}
