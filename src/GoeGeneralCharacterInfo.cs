/*
 * Builds a character detail screen for one job ID and tears it down again. SetCharaInfo stores the
 * job and info type, opens a mask, plays the slide-in tweens and calls CreateAvatar. CreateAvatar
 * fills the labels from data tables and status managers, adds a characteristic-info prefab and
 * builds a rotatable avatar if none exists yet. Dragging turns the avatar while TapRotationArea is
 * set, and a tap on the skill area starts a skill preview through NorvaLixManager. Back input
 * first closes an open preview; otherwise it removes the avatar and info, tweens out, and then
 * NonActive notifies EndTarget.
 */
using UnityEngine;
using System.Collections;

public class GoeGeneralCharacterInfo : MonoBehaviour
{
	/// <summary>
	/// DEFAULT makes CreateAvatar use level 1 for weapon, skill and stats; NOW uses the item level
	/// from the user's inventory.
	/// </summary>
	public enum INFO_TYPE
	{
		DEFAULT,
		NOW
	}

	public UILabel	labelItemNameCategory;
	public UISprite	labelItemNameCategoryBase;

	public UIPanel[] SkillPreViewPanel;

	public UILabel JobTitle;
	public UILabel Name;
	public UILabel Level;
	public UILabel Atk;
	public UILabel HP;
	public UILabel SKillName;
	public UILabel SkillLabel;
	public UILabel SkillLV;
	public UISprite SkillIcon;
	public UISprite zBG;

	public GameObject PreViewMask;
	public GameObject AvatarRoot;
	public GameObject TopObject;
	public GameObject BackButtonObject;
	public Transform SkillPreViewTrans;

	public BoxCollider[] SkillPreViewCollider;

	public GameObject CharacteristicInfoPrafab;
	public GameObject CharacteristicInfoRoot;
	GameObject CharacteristicInfo;

	BriterenAvatar ava;
	public GoeMaskAnimation ma;
	public GoeMaskAnimation SkillPreViewma;
	public UIAnchor BackButtonAnchor;
	public TweenPosition tweenPreview;
	public TweenPosition tweenPreviewBackButton;

	BriterenCharacteristicInfo CharacteristicInfoScr;

	int JobID;
	int ItemID;
	int skillLV;

	public float rotationSpeed = 200;

	public float tapApprovalTime;
	public float tapApprovalDistance;
	private Vector3 pressPosition;

	private float pressTime { get; set; }
	/// <summary>
	/// Avatar Y angle in degrees. SetAvatarPos seeds it from a table row or 140, and each drag
	/// changes it.
	/// </summary>
	float rotAnglePlayer;

	/// <summary>
	/// Set once the back sequence starts; from then on back input and skill preview taps return at
	/// once.
	/// </summary>
	bool WaitBackEffect = false;
	/// <summary>
	/// True while the skill preview is shown, so back input closes the preview instead of leaving
	/// the screen.
	/// </summary>
	bool DrawSkillPreVirw = false;

	bool TapRotationArea;

	INFO_TYPE InfoType;

	/// <summary>
	/// When both are set, NonActive sends EndFunction to EndTarget and passes this GameObject as
	/// the argument.
	/// </summary>
	public GameObject EndTarget = null;
	public string EndFunction;

	// Use this for initialization
	void Awake()
	{
		// Preview panels and colliders start disabled and stay hidden until TapSkillPreview
		// enables them.
		PreViewMask.SetActive( false );
		for( int i = 0;i < SkillPreViewPanel.Length;i++ )
		{
			SkillPreViewPanel[i].enabled = false;
		}
		for( int i = 0;i < SkillPreViewCollider.Length;i++ )
		{
			SkillPreViewCollider[i].enabled = false;
		}
	}
	void Start()
	{
		GoeMaskManager.Instance.CloseMask( SkillPreViewma, 0.001f );
	}
	void OnEnable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent        			+= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent        					+= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent    					+= inputTouchCancelEvent;
		BriterenInputManager.inputBackButtonEvent    					+= inputBackButtonEvent;
		NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback 	+= OnUpdateSkillPreviewLabel;
	}
	void OnDisable()
	{
		BriterenInputManager.inputTouchMoveDeltaEvent        -= inputTouchMoveDeltaEvent;
		BriterenInputManager.inputTouchUpEvent        		-= inputTouchUpEvent;
		BriterenInputManager.inputTouchCancelEvent    		-= inputTouchCancelEvent;
		BriterenInputManager.inputBackButtonEvent    		-= inputBackButtonEvent;
		// NorvaLixManager.Instance may already be gone on teardown, so the unsubscribe is
		// guarded; OnEnable does not check.
		if( NorvaLixManager.Instance != null )
		{
			NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback -= OnUpdateSkillPreviewLabel;
		}
	}

	/// <summary>
	/// Entry point. CreateAvatar reads JobID and InfoType, so both are stored before it runs.
	/// </summary>
	public void SetCharaInfo( int _jobID, INFO_TYPE _type )
	{
		JobID = _jobID;
		InfoType = _type;
		if( BackButtonAnchor != null )
		{
			BackButtonAnchor.uiCamera = GoeSceneManager.Instance.UICamera;
		}

		PreViewMask.SetActive(true);
		GoeMaskManager.Instance.OpenMask( ma, 0.2f, 0.78f );
		tweenPreview.Play(true);
		tweenPreviewBackButton.Play(true);
		CreateAvatar();
	}

	void CreateAvatar()
	{
		//アイテム情報
		GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo( JobID );
		int lv = info.itemLevel;//レベルアップでinfoの中身が更新される
		// Example: with DEFAULT, an item at level 12 is still shown with level-1 weapon, skill
		// level and stats.
		if( InfoType == INFO_TYPE.DEFAULT )
		{
			lv = 1;
		}

		// This weapon ID feeds the skill icon, skill name, stats check, characteristic info and
		// avatar below.
		ItemID = GoeGenericFunction.Instance.GetNPCWeapon( JobID, lv );
		if( NorvaLixManager.Instance != null )
		{
			NorvaLixManager.Instance.battleMode = NorvaLixManager.BattleMode.Preview;
			NorvaLixManager.Instance.preViewEquipItemID = ItemID;
		}

		Name.text = GoeDataTableManager.Instance.GetText( 
			GoeDataTableManager.Instance.GetIntFromLabel( "itemdatas", JobID, "text" ) );
		//テキストサイズ調整
		if( JobID == 73 || JobID == 230 || JobID == 255 )
		{
			// Only the listed job IDs get a fixed label scale; any other ID keeps the scale the
			// label already has.
			Name.transform.localScale = new Vector3(22, 26, 1);
		}
		else
			if( JobID == 238 || JobID == 222 || JobID == 257 )
			{
				Name.transform.localScale = new Vector3(24, 26, 1);
			}
			else
				if( JobID == 224 || JobID == 266 )
				{
					Name.transform.localScale = new Vector3(25, 26, 1);
				}
				else
					if( JobID == 225 )
					{
						Name.transform.localScale = new Vector3(23, 26, 1);
					}
					else
						if( JobID == 226 || JobID == 228 )
						{
							Name.transform.localScale = new Vector3(20, 25, 1);
						}
						else
							if( JobID == 258 )
							{
								Name.transform.localScale = new Vector3(21, 25, 1);
							}
							else
								if( JobID == 256 )
								{
									Name.transform.localScale = new Vector3(19, 25, 1);
								}

		int TransItemID = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(JobID);
		// The owned count minus one becomes a suffix. Example: 3 owned gives num 2 and appends
		// "+2" in the colour markup; 1 or 0 owned adds nothing.
		int num = GoeUserStatusManager.Instance.GetItemNumInfo( TransItemID ) - 1;
		if( 1 <= num )
		{
			Name.text = Name.text + "[f05f05]+" + num;
		}

		JobTitle.text = GoeDataTableManager.Instance.GetText( JobID );
		GoeGenericFunction.Instance.UpdateJobTitleFontSize( JobTitle, JobID );

		SkillIcon.spriteName = GoeGenericFunction.Instance.GetSpecialSkillIcon( JobID, ItemID );

		skillLV = GoeGenericFunction.Instance.GetNPCSkillLevel( JobID, lv );
		SkillLV.text = "Lv" + skillLV;
		SkillLabel.text = GoeGenericFunction.Instance.GetSkillName( JobID, ItemID );

		// a and h receive attack and HP from GetCharacterBaseStatus through the out parameters.
		int a = 0;
		int m = 0;
		int h = 0;
		bool isTransmigItem = GoeGenericFunction.Instance.CheckTransmigrationItem(ItemID);
		GoeUserStatusManager.Instance.GetCharacterBaseStatus( JobID, lv, out a, out m, out h, isTransmigItem );
		Atk.text = a.ToString();
		HP.text = h.ToString();
		Level.text = lv.ToString();

		// The attribute background shows only when CheckOpenRank6 is true; otherwise it is hidden.
		if( GoeGenericFunction.Instance.CheckOpenRank6() )
		{
			zBG.spriteName = GoeGenericFunction.Instance.GetCharaAttribute(JobID);
			zBG.enabled = true;
		}
		else
		{
			zBG.enabled = false;
		}

		// A new characteristic-info instance is made on every call.
		CreateCharacteristicInfo( JobID, ItemID );

		// The avatar is built only if none exists. DeleteAvatar sets ava to null, so a later
		// SetCharaInfo builds it again.
		if( ava == null )
		{
			int avatarItemID = ItemID;
			if( GoeGenericFunction.Instance.CheckCollaboCharaOnlyWeapon( ItemID ) == true )
			{
				// The weapon ID is changed to -1 only for the avatar; the labels and characteristic info
				// above already used the real weapon ID.
				avatarItemID = -1;
			}

			// Job 47 uses the cyborg preset. Its AdjustEdgeSize and funnel setup wait in a
			// coroutine until loading is done.
			if( JobID == 47 )//RXF（強化）の場合
			{
				ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar( "NPC_" + JobID, "PresetCyborgPlayerEmpty", JobID, avatarItemID, skillLV, true );
				if( null != ava )
				{
					StartCoroutine("WaitAndSetCyborgEquip", skillLV );
				}
			}
			else
			{
				string presetKeyName = "PresetPlayerEmpty" + JobID;
				// A preset named after the job ID is used when one exists; otherwise the overload
				// without a preset name is called.
				if( GoeAvatarManager.Instance.CheckPreset( presetKeyName ) == true )
				{
					ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar( "NPC_" + JobID, presetKeyName, 
						JobID, avatarItemID, skillLV, true );
				}
				else
				{
					ava = GoeAvatarManager.Instance.CreateNpcEmptyAvatar( "NPC_" + JobID, 
						JobID, avatarItemID, skillLV, true );
				}

				ava.AdjustEdgeSize();
			}

			SetAvatarPos();
		}
	}

	//強化ハク用
	public System.Collections.IEnumerator WaitAndSetCyborgEquip( int skillLV )
	{
		//ちゃんと読み込まれるまで待つ
		float timeOut = Time.time + 10.0f;
		while( ( ava.CheckLoading() == false
		    || ava.GetNowEquip() == null )
		   && Time.time < timeOut )
		{
			yield return new WaitForEndOfFrame();
		}
		//武器が読み込まれるまで待つ
		while( ava.CheckLoadingEquipState() && Time.time < timeOut )
		{
			yield return new WaitForEndOfFrame();
		}

		//ファンネルの設定
		var cbc = ava.GetComponent<BriterenCyborgBattleController2>();
		if( cbc != null )
		{
			// The funnel count comes from the skill level.
			cbc.SetFunnel( cbc.getFunnelNumByLevel( skillLV ) );
		}

		ava.AdjustEdgeSize();
	}

	void SetAvatarPos()
	{
		// Without view data the model keeps scale 1 and no offset.
		float model_size = 1.0f;
		Vector3 model_pos = Vector3.zero;

		BriterenAvatarStatusViewParam viewData = GoeDynamicStatusManager.Instance.GetAvatarStatusViewData(JobID);
		if(viewData != null)
		{
			model_size = viewData.strengthViewScale;
			model_pos = viewData.strengthViewOffsetPos;
		}

		ava.transform.parent = AvatarRoot.transform;
		ava.transform.localPosition = new Vector3( 0, -160, -300 ) + model_pos;
		// Example: a view scale of 1.2 gives X and Y of 120 and a fixed Z of 0.7.
		ava.SetScale( 100.0f * model_size, 100.0f * model_size, 0.7f );

		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData( "mst_npc_equip_allow_item_categories" );
		// A non-negative index means a row for this job exists. Its rotation is then used for both
		// the first pose and the drag angle.
		int npc_id_index = tableData.ContainsIntData( "npc_id", JobID );
		if( npc_id_index >= 0 )
		{
			GoeGenericFunction.Instance.RotateObject( ava.transform, 0.0f, tableData.GetIntFromIndex( npc_id_index, "rotation" ), 0.0f );
		}
		else
		{
			GoeGenericFunction.Instance.RotateObject( ava.transform, 0.0f, 130.0f, 0.0f );
		}

		if( npc_id_index < 0 )
		{
			rotAnglePlayer = 140.0f;
		}
		else
		{
			rotAnglePlayer = tableData.GetIntFromIndex( npc_id_index, "rotation" );
		}

		// Puts the avatar's renderers on layer 8.
		ava.SetRendererLayer(8);
	}
	void CreateCharacteristicInfo( int _JobID, int _itemID )
	{
		// If the prefab lacks the info component, the instance is destroyed and nothing more is
		// set up.
		CharacteristicInfo = Instantiate( CharacteristicInfoPrafab );

		if( CharacteristicInfo == null )
		{
			return;
			}
		CharacteristicInfoScr = CharacteristicInfo.GetComponent<BriterenCharacteristicInfo>();
		if( CharacteristicInfoScr == null )
		{
			DestroyObject( CharacteristicInfo );
			return;
		}

		// After parenting, scale and position are reset so the info sits at the root's origin at
		// unit scale.
		CharacteristicInfo.transform.parent = CharacteristicInfoRoot.transform;
		CharacteristicInfo.transform.localScale = Vector3.one;
		CharacteristicInfo.transform.localPosition = Vector3.zero;

		CharacteristicInfoScr.CreateCharacteristicInfo( _JobID, _itemID );
	}

	void TapScreen()
	{
		TapRotationArea = true;

		// Stores where and when the press began, and lets drag events turn the avatar.
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
	}
	/// <summary>
	/// Goes through the back handler, so a tap on the mask passes the same checks as the back
	/// button.
	/// </summary>
	void TapMaskScreen()
	{
		//戻る(ボタン)
		inputBackButtonEvent ();
	}

	void TapSkillPreview()
	{
		if( WaitBackEffect )
		{
			return;
		}

		DrawSkillPreVirw = true;
		string lv = "  [FF6600]Lv." + skillLV + "[-]";

		//内容セット
		SKillName.text = GoeGenericFunction.Instance.GetSkillNamePreview( JobID, ItemID, 0 ) + lv;

		for( int i = 0;i < SkillPreViewPanel.Length;i++ )
		{
			SkillPreViewPanel[i].enabled = true;
		}
		for( int i = 0;i < SkillPreViewCollider.Length;i++ )
		{
			SkillPreViewCollider[i].enabled = true;
		}

		// Brings the preview to z -2000. TouchSkillPreviewPause moves it away to x 5000.
		SkillPreViewTrans.localPosition = new Vector3(0,0,-2000);

		//スキルプレビュー開始
		NorvaLixManager.Instance.StartSkillPreview( JobID, skillLV, true, ItemID,
			SkillPreViewCollider[1], NorvaLix.SkillPreviewType.COLLECTION, 0 );
		// The preview is started with the second collider, so SkillPreViewCollider needs at least
		// two entries.
		GoeSceneManager.Instance.UICamera2.SetActive( true );
		GoeMaskManager.Instance.OpenMask( SkillPreViewma, 0.2f, 0.78f );
	}


	/// <summary>
	/// True only when an avatar exists and its CheckLoading returns true; until then back input is
	/// ignored.
	/// </summary>
	public bool CheckModelLoading()
	{
		if( ava == null || ava.CheckLoading() == false )
		{
			return false;
		}
		return true;
	}

	void DeleteAvatar()
	{
		// The cyborg coroutine is stopped before the avatar it uses is destroyed.
		StopCoroutine("WaitAndSetCyborgEquip");
		GoeAvatarManager.Instance.DestroyAvatar( ava );
		ava = null;
	}

	void OnUpdateSkillPreviewLabel( int jobId, int equipItemId, int previewLoopIndex, int skillLv )
	{
		// The label is rebuilt with the loop index the preview reports, while keeping this
		// screen's job ID and stored skill level.
		string lv = "  [FF6600]Lv." + skillLV + "[-]";
		//内容セット
		SKillName.text = GoeGenericFunction.Instance.GetSkillNamePreview( JobID, equipItemId, previewLoopIndex ) + lv;
	}

	void TouchSkillPreviewPause()
	{
		// Closing waits until the preview reports that it is set up; if the manager is missing, it
		// goes ahead.
		if( NorvaLixManager.Instance != null && 
			NorvaLixManager.Instance.InitSkillPreView == false )
		{
			return;
		}

		DrawSkillPreVirw = false;
		TopObject.gameObject.SetActive(true);
		BackButtonObject.SetActive(true);

		for( int i = 0;i < SkillPreViewPanel.Length;i++ )
		{
			SkillPreViewPanel[i].enabled = false;
		}
		for( int i = 0;i < SkillPreViewCollider.Length;i++ )
		{
			SkillPreViewCollider[i].enabled = false;
		}

		SkillPreViewTrans.localPosition = new Vector3(5000,0,-1000);

		//スキルプレビュー終了
		NorvaLixManager.Instance.DestroyBattle(true);
		GoeSceneManager.Instance.UICamera2.SetActive( false );
		GoeMaskManager.Instance.CloseMask( SkillPreViewma, 0.0001f );
	}

	void inputTouchMoveDeltaEvent( Vector2 pos )
	{
		if( TapRotationArea )
		{
			// Example: speed 200, delta x 5 and a 0.016 s frame give an angle step of 16 degrees,
			// which SmoothDamp partly applies.
			float an = rotationSpeed * pos.x * Time.deltaTime;

			// The velocity starts at zero on each event, so no speed carries over between drag
			// events.
			float vel = 0.0f;
			rotAnglePlayer = Mathf.SmoothDamp( rotAnglePlayer, rotAnglePlayer - an, ref vel, 0.1f );

			if( ava != null )
			{
				ava.transform.localEulerAngles = new Vector3( 0, rotAnglePlayer, 0) ;
			}
		}
	}
	void inputTouchUpEvent( Vector2 pos )
	{
		TapRotationArea = false;
	}
	void inputTouchCancelEvent( Vector2 pos )
	{
		TapRotationArea = false;
	}
	void inputBackButtonEvent()
	{
		// The checks run in order: avatar loaded, no back sequence running, no popup open. A popup
		// handles its own cancel.
		if( CheckModelLoading() == false )
		{
			return;
		}

		if( WaitBackEffect )
		{
			return;
		}

		//サブメニューがセットされていた場合、キャンセル処理をさせる
		if( GoePopUpManager.Instance.CheckDrawPopUp() )
		{
			return;
		}

		// The sound plays before the branch, so it sounds both when closing the preview and when
		// leaving.
		GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_006", 1, 1 );
		if( DrawSkillPreVirw )
		{
			TouchSkillPreviewPause();
			return;
		}

		// Set before the teardown so repeated back input cannot start the teardown twice.
		WaitBackEffect = true;

		DeleteAvatar();
		if( NorvaLixManager.Instance != null )
		{
			// Tells the preview manager that no weapon is selected now.
			NorvaLixManager.Instance.preViewEquipItemID = -1;
		}
		if( CharacteristicInfoScr != null )
		{
			CharacteristicInfoScr.FoecrDeleateCharacteristicInfoText();
			CharacteristicInfoScr.RecycleCharacteristicIcon();
			CharacteristicInfoScr = null;
		}

		if( CharacteristicInfo != null )
		{
			DestroyObject( CharacteristicInfo );
			CharacteristicInfo = null;
		}

		tweenPreview.Play(false);
		tweenPreviewBackButton.Play(false);
		// NonActive runs 0.31 s after the tweens start playing backwards.
		Invoke( "NonActive", 0.31f );
	}

	void NonActive()
	{
		GoeMaskManager.Instance.CloseMask( ma, 0.2f );
		if( EndTarget != null && !string.IsNullOrEmpty(EndFunction) )
		{
			// DontRequireReceiver means a target without that method causes no error.
			EndTarget.SendMessage(EndFunction, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

}
