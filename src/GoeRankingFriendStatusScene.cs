/*
 * Shows another user's status in three tabs (player, princess and pet), each with a 3D avatar that
 * can be spun by dragging, plus a skill preview over the player tab. A caller supplies the data
 * with SetUserStatusData and builds the avatars with CreateViewItemAvata; UpdateStatusScene then
 * lays out the screen for the current orientation and opens the player tab. ChangePanel is the one
 * place that switches tabs: it first resets everything through EraseStatus, then enables the
 * chosen tab's panels, buttons and model. Drag events, subscribed only while the component is
 * enabled, rotate only the current tab's avatar. DestoryAvata and RecyclingIcon release the
 * avatars and icons.
 */
using UnityEngine;
using System.Collections;

public class GoeRankingFriendStatusScene : MonoBehaviour
{
	/// <summary>
	/// Names under which GoeAvatarManager keeps the three avatars; the pet is fetched back by its
	/// name, and DestoryAvata destroys all three by name.
	/// </summary>
	public static string princessAvatarName = "RankingUserStatus_Princess";
	public static string soliderAvatarName = "RankingUserStatus_Solider";
	public static string petAvatarName = "RankingUserStatus_Pet";
	
	public UIPanel ObjectPanel;
	public UIPanel PlayerPanel;
	public UIPanel PrincessPanel;
	public UIPanel PrincessIconPanel;
	public GameObject PetRoot;
	
	public GameObject ModelBG;
	public GameObject CharaIcon;
	
	private GameObject PetIcon;
	
	public BoxCollider PlayerButon;
	public BoxCollider PrincessButon;
	public BoxCollider PetButton;
	
	public BriterenRssGUI GoeRssGui;
	
	public UISprite	PlayerImageButton;
	public UISprite	PrincessImageButton;
	public UISprite	SupporterImageButton;
	
	public UIImageButton	PlayerImageButtonScript;
	public UIImageButton	PrincessImageButtonScript;
	public UIImageButton	SupporterImageButtonScript;
	
	
	public TweenPosition PlayerArrowTween;
	
	public BriterenRankingStatusPlayerData PlayerStatus;
	public BriterenRankingStatusPrincessData PrincessStatus;
	
	public GoeItemEquipPrincessStatus PrincessAccseStatus1;
	public GoeItemEquipPrincessStatus PrincessAccseStatus2;
	
	public GoePetStatus PetStatus;
	
	/// <summary>
	/// Set by TapChangePetButton to the tab that was shown before it switched to the pet tab.
	/// </summary>
	private STATUS_TYPE OldType = STATUS_TYPE.PET;
	
	public GoeMaskAnimation ma;
	
	/// <summary>
	/// Y rotation of each avatar in degrees, kept separately so each tab keeps its own spin across
	/// tab switches; CreateViewItemAvata resets all three to 150.
	/// </summary>
	private float rotAnglePlayer = 150;
	private float rotAnglePrincess = 150;
	private float rotAnglePet = 150;
	public float rotationSpeed = 200.0f;
    /// <summary>
    /// SmoothDamp velocity state, shared by all three angles.
    /// </summary>
    private float rotAngleVelocity = 0.0f;
	
	public UIAnchor LeftAnchor;
	
	/// <summary>
	/// 0 for the horizontal layout and 1 for the vertical one; it picks the model positions in
	/// ChangePanel and UpdatePetModel.
	/// </summary>
	private int GUIType = 0;
	
	public enum STATUS_TYPE
	{
		PLAYER,
		PRINCESS,
		PET
	}
	
	public STATUS_TYPE StatusType = STATUS_TYPE.PET;
	/// <summary>
	/// Z depth for the princess and pet models, set by SetUserStatusData; the soldier uses
	/// PlayerModelZPos, which SetUserStatusData leaves alone.
	/// </summary>
	private float ModelZPos = -500.0f;
	public float PlayerModelZPos = -500.0f;
	
	public bool DrawPetPreView = false;
	public bool DrawPreView = false;
	
	public UserStatusData userStatusData;
	
	public BoxCollider PreViewButon;		//スキルプレビューボタン
	public UILabel SkillName;
	
	public UIPanel PreViewPanel;
	public UIPanel NamePlatePanel;
	public GameObject PreViewWindow;
	public GameObject PreViewWindowNA;
	public GameObject PreViewStopButton;
	public BoxCollider PreViewCollider;
	public BoxCollider PreViewStopCollider;
	
	public BoxCollider MaskCollider;
	
	Color playerTitleColor;
	
	/// <summary>
	/// Has to run before a tab is shown, because the Update*Info methods and the preview read
	/// userStatusData. A ranking caller gets a Z of -500 and any other caller gets 0.
	/// </summary>
	public void SetUserStatusData(UserStatusData pData, Color pPlayerTitleColor, bool isRanking)
	{
		userStatusData = pData;
		playerTitleColor = pPlayerTitleColor;
		
		LeftAnchor.uiCamera = GoeSceneManager.Instance.UICamera;

		if( isRanking == true )    // ランキングはおおきく
		{
			ModelZPos = -500.0f;
		}else                      // ギルドは小さく
		{
			ModelZPos = 0.0f;
		}
		
	}

	/// <summary>
	/// Starts with every panel, button and model hidden.
	/// </summary>
	private void Awake()
	{
		// 全情報の初期化
        EraseStatus();
	}

	/// <summary>
	/// Paired with OnDisable so the static event stops driving this scene while it is disabled and
	/// does not keep calling a disabled object.
	/// </summary>
	private void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent += inputTouchMoveDeltaEvent;
	}

	private void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent -= inputTouchMoveDeltaEvent;
	}

	public GameObject PrincessSkillTop;
	public Transform AvatarBG;
	public Transform AvatarBGNA;

	public Transform Accse1Object;
	public Transform Accse2Object;

    /// <summary>
    /// GUIType comes from the scene manager's current aspect, not from the argument; the argument
    /// is only passed on to GoeRssGui. An open preview is restarted by coroutine so it is rebuilt
    /// for the new layout. ChangePanel then re-lays the current tab, and the broadcast lets
    /// children restretch.
    /// </summary>
    public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}
		
		if( DrawPreView )
		{
			StartCoroutine(SkillPreViewROtation());
		}
		
		if(GoeRssGui != null)
		{
			GoeRssGui.ChangeScreenRotationStretch(screenAspect);
		}
		
		ChangePanel();
        BroadcastMessage( "ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver );
    }

	/// <summary>
	/// ChangeScreenRotation recomputes GUIType itself and runs ChangePanel, and TapPlayerButton
	/// runs it again, so the scene always ends on the player tab. avaSolider must already exist, so
	/// CreateViewItemAvata has to be called first.
	/// </summary>
	public void UpdateStatusScene()
	{
		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
		{
			GUIType = 1;
		}
		
		ChangeScreenRotation(GoeSceneManager.Instance.ScreenAcpect);
		
		TapPlayerButton();
	}
	
	public void EraseStatusScene()
	{
		EraseStatus();
	}

    /// <summary>
    /// Hides the avatars by moving them to x = -5000 instead of deactivating them, so they keep
    /// their state and can simply be moved back.
    /// </summary>
    private void EraseStatus()
    {
		ObjectPanel.enabled = false;
		PlayerPanel.enabled = false;
		PrincessPanel.enabled = false;
		PrincessIconPanel.enabled = false;
		PetRoot.SetActive(false);
		
        ModelBG.active = false;
        CharaIcon.SetActiveRecursively(false);

        PlayerButon.enabled = false;
        PrincessButon.enabled = false;
        PetButton.enabled = false;
        PreViewButon.enabled = false;

		
		// Every tab button is reset to the "a" sprite; ChangePanel then gives only the current
		// tab's button the "b" sprite.
		PlayerImageButton.spriteName = "bt_equip_change_a";
		PrincessImageButton.spriteName = "bt_equip_change_a";
		SupporterImageButton.spriteName = "bt_equip_change_a";
		
		PlayerImageButtonScript.normalSprite = "bt_equip_change_a";
		PrincessImageButtonScript.normalSprite = "bt_equip_change_a";
		SupporterImageButtonScript.normalSprite = "bt_equip_change_a";


		if(avaPrincess != null)
		{
			avaPrincess.transform.localPosition = new Vector3(-5000, 0, 0);
		}
		
		if(avaSolider != null)
		{
			avaSolider.transform.localPosition = new Vector3(-5000, 0, 0);
		}
		
		if(avaPet != null)
		{
			avaPet.transform.localPosition = new Vector3(-5000, 0, 0);
		}
		
		// An open preview survives tab switches and rotation. Only when the preview panel is
		// already off does this disable the preview colliders and close the mask again.
		if(!PreViewPanel.enabled)
		{
			UpdatePreViewUI(false);
		}
    }

    /// <summary>
    /// The player branch needs avaSolider and the princess branch needs avaPrincess to be non-null.
    /// The pet branch allows a pet that has not finished loading.
    /// </summary>
    void ChangePanel()
    {
		EraseStatus();
		
		ObjectPanel.enabled = true;
		ModelBG.active = true;
		
		// Each branch enables the buttons of the other two tabs, so the current tab's own button
		// cannot be pressed.
		if(StatusType == STATUS_TYPE.PLAYER)
		{
			PlayerPanel.enabled = true;
	        PrincessButon.enabled = true;
	        PetButton.enabled = true;
	        CharaIcon.SetActiveRecursively(true);
            PreViewButon.enabled = true;
			
			PlayerImageButton.spriteName = "bt_equip_change_b";
			
			PlayerImageButtonScript.normalSprite = "bt_equip_change_b";

			UpdatePlayerInfo();
			
			// The avatar's own view offset is added to the base position. For example, the
			// horizontal layout gives (220, -100, PlayerModelZPos) + diff.
			Vector3 diff = avaSolider.GetStatusViewOffset();
			
			if(GUIType == 0)
			{
				avaSolider.transform.localPosition = new Vector3 (220, -100, PlayerModelZPos) + diff;
			}
			else
			{
				avaSolider.transform.localPosition = new Vector3 (0, 90, PlayerModelZPos) + diff;
			}

			// Job 618 gets a scale of 70 instead of 136. CreateSoliderAvatarForRanking applies the
			// same rule, so both places have to change together.
			int jobId = GoeUserStatusManager.Instance.GetJobFromWeaponID(pWeaponID);
			if(jobId == 618)
			{
				avaSolider.SetScale(70, 70, 0.7f);
			}
			else
			{
				avaSolider.SetScale(136, 136, 0.7f);
			}
			
			// Reapplies the stored angle so a spin made earlier is kept when the tab is shown
			// again.
			GoeGenericFunction.Instance.RotateObject(avaSolider.transform, 0, rotAnglePlayer, 0);
			
			// The arrow tween runs only on the player tab; the other two branches turn it off.
			PlayerArrowTween.enabled = true;
			
		}else if(StatusType == STATUS_TYPE.PRINCESS)
		{
	        PlayerButon.enabled = true;
	        PetButton.enabled = true;
	        PrincessPanel.enabled = true;
			PrincessIconPanel.enabled = true;
			
			PrincessImageButton.spriteName = "bt_equip_change_b";
			
			PrincessImageButtonScript.normalSprite = "bt_equip_change_b";
			
			
			UpdatePrincessInfo();
			// Resizes the princess background and moves the accessories before the model is
			// placed.
			UpdatePrincessStatusPosition();
			
			if(GUIType == 0)
			{
				avaPrincess.transform.localPosition = new Vector3 (220, -240, ModelZPos);
				avaPrincess.SetScale(160, 160, 0.7f);
			}
			else
			{
				avaPrincess.transform.localPosition = new Vector3(0, -65, ModelZPos);
				avaPrincess.SetScale(130, 130, 0.7f);
			}
			
			GoeGenericFunction.Instance.RotateObject(avaPrincess.transform, 0, rotAnglePrincess, 0);
			
			PlayerArrowTween.enabled = false;
		}
		else
		{
			PlayerButon.enabled = true;
			PrincessButon.enabled = true;
			
			SupporterImageButton.spriteName = "bt_equip_change_b";
			
			SupporterImageButtonScript.normalSprite = "bt_equip_change_b";
			
			// If the pet is still loading, this does nothing; CreatePetAvatarForRanking calls
			// UpdatePetModel itself once the pet exists and the pet tab is still current.
			UpdatePetModel();
			UpdatePetInfo();
			
			PetRoot.SetActive(true);
			
			PlayerArrowTween.enabled = false;
		}
    }
	
	public void UpdatePlayerInfo()
	{
		// The data is passed by ref, so the callee can change the struct this scene holds.
		PlayerStatus.UpdatePlayerInfo(ref userStatusData, playerTitleColor);
	}
	
	public void UpdatePrincessInfo()
	{
		PrincessStatus.UpdatePrincessInfo(ref userStatusData);
		PrincessAccseStatus1.UpdatePrincessInfoOther(userStatusData);
		PrincessAccseStatus2.UpdatePrincessInfoOther(userStatusData);
	}
	
	public void UpdatePetInfo()
	{
		PetStatus.UpdatePetStatus(userStatusData.chara_supporter.item_id,
									userStatusData.chara_supporter.item_level,
									userStatusData.chara_supporter.item_gage,
									userStatusData.SupporterAtk,
									userStatusData.SupportetHP);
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
	/// Stops the preview, waits until the end of the frame, and then starts it again so it is
	/// rebuilt for the new layout.
	/// </summary>
	private IEnumerator SkillPreViewROtation()
	{
		// 一旦プレビューを止めて
		TapPreViewStopButton();
		
		yield return new WaitForEndOfFrame();
		
		// プレビューを再生
		TapPreViewButton();
	}
	
	/// <summary>
	/// Shows the preview UI and label, turns on the second UI camera, and starts the preview with
	/// the user's job, skill level and weapon. PreViewCollider is passed to the preview.
	/// </summary>
	public void TapPreViewButton()
	{
		DrawPreView = true;
		UpdatePreViewUI(true);
		UpdateFrame();
		
		GoeSceneManager.Instance.UICamera2.SetActive(true);
		NorvaLixManager.Instance.StartSkillPreview(userStatusData.chara_job, userStatusData.skill_lv,  false, userStatusData.chara_weapon.item_id, PreViewCollider, NorvaLix.SkillPreviewType.RANKING_FRIEND_STATUS, 0);
	}

    /// <summary>
    /// Does nothing while a preview manager exists but has no preview set up. In the pet-preview
    /// state it calls TapPetBackButton instead of tearing down the battle preview.
    /// </summary>
    public void TapPreViewStopButton()
    {
		if(NorvaLixManager.Instance != null && !NorvaLixManager.Instance.InitSkillPreView)
		{
			return;
		}
		
		if(DrawPetPreView)
		{
			TapPetBackButton();
		}
		else
		{
			DrawPreView = false;
			UpdatePreViewUI(false);
			
			GoeSceneManager.Instance.UICamera2.SetActive(false);
			NorvaLixManager.Instance.DestroyBattle(true);
		}
    }

    /// <summary>
    /// The shown level is clamped to MaxSkillLevel. For example, skill_lv 12 with a maximum of 10
    /// gives "  [FF6600]Lv.10[-]", where the bracket codes are NGUI colour tags.
    /// </summary>
    public void UpdateFrame()
    {
        string levelText;

        int skillLv = userStatusData.skill_lv;
        if (skillLv >= GoeDynamicStatusManager.Instance.MaxSkillLevel)
        {
            skillLv = GoeDynamicStatusManager.Instance.MaxSkillLevel;
        }
        levelText = "  [FF6600]Lv." + skillLv.ToString() + "[-]";

        SkillName.text = GoeGenericFunction.Instance.GetSkillName(userStatusData.chara_job, userStatusData.chara_weapon.item_id) + levelText;
    }
	
	/// <summary>
	/// A single flag turns all four preview pieces on or off together, and opens or closes the mask
	/// to match.
	/// </summary>
	void UpdatePreViewUI(bool _state)
	{
		PreViewPanel.enabled = _state;
		NamePlatePanel.enabled = _state;

		PreViewCollider.enabled = _state;
		PreViewStopCollider.enabled = _state;
		
		if(_state)
		{
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		}
	}
	
	// ペット部分表示
	public void TapChangePetButton()
	{
		OldType = StatusType;
		StatusType = STATUS_TYPE.PET;
		ChangePanel();
	}

	public void TapPetViewButton()
	{
	}
	
	public void TapPetBackButton()
	{
	}

    /// <summary>
    /// Only the horizontal drag delta is used. For example, 200 × 3 × 0.02 gives a rot of 12, and
    /// SmoothDamp with a smoothTime of 0.1 moves the angle part of the way toward angle − 12. The
    /// last block handles the pet tab and any other value.
    /// </summary>
    private void inputTouchMoveDeltaEvent(Vector2 pos)
    {
        if (StatusType == STATUS_TYPE.PLAYER)
        {
			float	rot	= rotationSpeed * pos.x * Time.deltaTime;
			rotAnglePlayer = Mathf.SmoothDamp(rotAnglePlayer, rotAnglePlayer - rot, ref rotAngleVelocity, 0.1f);
			
			if (avaSolider)
	        {
	        	avaSolider.transform.localEulerAngles = new Vector3( 0, rotAnglePlayer , 0);
			}
	        return;
		}
		
		if(StatusType == STATUS_TYPE.PRINCESS)
		{
			float	rot	= rotationSpeed * pos.x * Time.deltaTime;
			rotAnglePrincess = Mathf.SmoothDamp(rotAnglePrincess, rotAnglePrincess - rot, ref rotAngleVelocity, 0.1f);
			
			if (avaPrincess)
	        {
	            avaPrincess.transform.localEulerAngles = new Vector3( 0, rotAnglePrincess , 0);
			}
			return;
		}
		
		{
			float	rot	= rotationSpeed * pos.x * Time.deltaTime;
			rotAnglePet = Mathf.SmoothDamp(rotAnglePet, rotAnglePet - rot, ref rotAngleVelocity, 0.1f);
			
			if (avaPet)
	        {
	        	avaPet.transform.localEulerAngles = new Vector3( 0, rotAnglePet , 0);
			}
		}
    }
	
	/// <summary>
	/// Stored so the avatar coroutines, which are started by name with no arguments, can read the
	/// IDs.
	/// </summary>
	int pPrincessItemID = 0;
	int pWeaponID = 0;
	int pSkillLv = 0;
	int pPrincessAccseID1 = 0;
	int pPrincessAccseID2 = 0;
	
	/// <summary>
	/// The princess and soldier coroutines are started by string so DestoryAvata can stop them by
	/// name. A pet is built only when pPetID is not 0, and negative IDs end inside the coroutine.
	/// </summary>
	public void CreateViewItemAvata(int _pPrincessItemID, int _pWeaponID, int _pSkillLv, int _pPrincessAccseID1, int _pPrincessAccseID2, int pPetID)
	{
		rotAnglePlayer = 150;
		rotAnglePrincess = 150;
		rotAnglePet = 150;
		
		pPrincessItemID = _pPrincessItemID;
		pWeaponID = _pWeaponID;
		pSkillLv = _pSkillLv;
		pPrincessAccseID1 = _pPrincessAccseID1;
		pPrincessAccseID2 = _pPrincessAccseID2;
		
		StartCoroutine("CreatePrincessAvatarForRanking");
		StartCoroutine("CreateSoliderAvatarForRanking");
		
		if(pPetID != 0)
		{
			StartCoroutine("CreatePetAvatarForRanking", pPetID);
		}
	}
	
	public BriterenAvatar avaPrincess;
	/// <summary>
	/// Nothing is awaited before yield break, so this runs to the end inside StartCoroutine and
	/// avaPrincess is set by the time CreateViewItemAvata returns. Scale 1 is kept until
	/// ChangePanel sets the size for the layout.
	/// </summary>
	private IEnumerator CreatePrincessAvatarForRanking()
	{
		avaPrincess = GoeAvatarManager.Instance.CreatePrincessEmptyAvatar(  princessAvatarName,
		                                                                    pPrincessItemID,
		                                                                    pPrincessAccseID1,
		                                                                    pPrincessAccseID2,
		                                                                    true);
		avaPrincess.myTransform.parent = transform;
		avaPrincess.SetScale(1, 1, 0.7f);
		avaPrincess.SetRendererLayer(8);
		
		yield break;
	}
	
	public BriterenAvatar avaSolider;
	private IEnumerator CreateSoliderAvatarForRanking()
	{
		int job = GoeUserStatusManager.Instance.GetJobFromWeaponID(pWeaponID);
		
		avaSolider = GoeAvatarManager.Instance.CreatePlayerEmptyAvatar(soliderAvatarName, job, pWeaponID, pSkillLv, true);
		avaSolider.myTransform.parent = transform;
		
		if(job == 618)
		{
			avaSolider.SetScale(70, 70, 0.7f);
		}
		else
		{
			avaSolider.SetScale(136, 136, 0.7f);
		}
		
		avaSolider.SetRendererLayer(8);
		
		// Replaces the 150 starting angle with the value the avatar manager derives from this
		// avatar's battle controller, which is given the current angle as input.
		rotAnglePlayer	= GoeAvatarManager.Instance.GetInitialRotationFromWeaponCategoryTable( avaSolider.GetBattleController(), rotAnglePlayer );
		
		yield break;
	}
	
	public BriterenAvatar avaPet;
	/// <summary>
	/// Waits for the manager's creation coroutine, then fetches the pet by name and parks it
	/// off-screen until UpdatePetModel places it.
	/// </summary>
	private IEnumerator CreatePetAvatarForRanking(int pPetID)
	{
		if (pPetID <= 0)
		{
			yield break;
		}
		
		yield return StartCoroutine(GoeAvatarManager.Instance.CreatePetEmptyAvatar(gameObject, petAvatarName, pPetID, Vector3.zero, Quaternion.identity));
		
		avaPet = GoeAvatarManager.Instance.GetAvatar(petAvatarName, true);
		avaPet.transform.parent = transform;
		avaPet.transform.localPosition = new Vector3(-5000, 0, 0);
		avaPet.gameObject.SetActive(true);
		avaPet.SetRendererLayer(8);

		if(StatusType == STATUS_TYPE.PET)
		{
			UpdatePetModel();
		}
	}

	/// <summary>
	/// The vertical position adds an offset from GetSupporterPositionDiff. For example, the
	/// horizontal layout gives (220, -100 + diff, ModelZPos).
	/// </summary>
	private void UpdatePetModel()
	{
		if(avaPet == null)
		{
			return;
		}
		
		float diff = GoeGenericFunction.Instance.GetSupporterPositionDiff(GoeGenericFunction.SCENE_TYPE.PET_CHANGE, avaPet);

        if (GUIType == 0)
        {
			avaPet.transform.localPosition = new Vector3 (220, -100 + diff, ModelZPos);
		}
		else
		{
			avaPet.transform.localPosition = new Vector3(0, 63 + diff, ModelZPos);
		}
        avaPet.SetScale(130, 130, 0.7f);
		GoeGenericFunction.Instance.RotateObject(avaPet.transform, 0, rotAnglePet, 0);
	}
	
	/// <summary>
	/// When the princess item's rank check passes, the skill area is shown, both backgrounds grow
	/// taller, and both accessory blocks move down by 98.
	/// </summary>
	public void UpdatePrincessStatusPosition()
	{
		if(GoeGenericFunction.Instance.CheckItemRankIsOver8(userStatusData.chara_princess.item_id))
		{
			PrincessSkillTop.SetActive(true);
			
			AvatarBG.transform.localScale = new Vector3(376, 210, 1);
			AvatarBGNA.transform.localScale = new Vector3(366, 202, 1);
			Accse1Object.localPosition = new Vector3(0, -98, 0);
			Accse2Object.localPosition = new Vector3(0, -98, 0);
		}
		else
		{
			PrincessSkillTop.SetActive(false);
			
			AvatarBG.transform.localScale = new Vector3(376, 112, 1);
			AvatarBGNA.transform.localScale = new Vector3(366, 102, 1);
			Accse1Object.localPosition = new Vector3(0, 0, 0);
			Accse2Object.localPosition = new Vector3(0, 0, 0);
		}
	}
	
	/// <summary>
	/// Stops any avatar coroutine still running before destroying the avatars by name, so a late
	/// pet creation does not reattach a destroyed avatar.
	/// </summary>
	public void DestoryAvata()
	{
		StopCoroutine("CreatePrincessAvatarForRanking");
		StopCoroutine("CreateSoliderAvatarForRanking");
		StopCoroutine("CreatePetAvatarForRanking");
		
		GoeAvatarManager.Instance.DestroyAvatar(soliderAvatarName);
		GoeAvatarManager.Instance.DestroyAvatar(princessAvatarName);
		GoeAvatarManager.Instance.DestroyAvatar(petAvatarName);
	}
	
	/// <summary>
	/// Passes the call to each of the five status widgets so they can return their icons.
	/// </summary>
	public void RecyclingIcon()
	{
		PlayerStatus.RecyclingIcon();
		PrincessStatus.RecyclingIcon();
		PrincessAccseStatus1.RecyclingIcon();
		PrincessAccseStatus2.RecyclingIcon();
		PetStatus.RecyclingIcon();
	}
}
