using UnityEngine;
using System.Collections;

/// <summary>
/// NPC Friend base class.
/// </summary>
public class GoeNPCFriendBase : MonoBehaviour
{
	// Number of remaining number of times
	public UILabel RemainingNumber;
	
	// Job name
	public UILabel JobName;

	// Friends hanger
	public GoeFriendBase FriendBase;
	
	// Level gauge
	public GoeRangeGUI RangeGUI;
	
	// Help label
	public UILabel HelpLabel;

	// Osusume label
	public UILabel OsusumeLabel;

	// Label for awakening help
	public UILabel KakuseiHelpLabel;

	// Label for awakening recommendation
	public UILabel KakuseiOsusumeLabel;

	// Remaining time label
	public GameObject NokoriCountText;

	// Side panel
	public UISlicedSprite HelpPanelBG;

	[HideInInspector]
	// Select bucker management script
	public GoeSelectBacker SelectBacker;

	[HideInInspector]
	public string FunctionName;

	// Friend code
	int FriendCode;

	// Friend flag
	int FriendFlag;

	Hashtable npcData;

	// Job ID
	int JobID;

	// Item ID
	int ItemID;

	public GameObject[] skillPreview;

	GameObject objectSkillPreview;

	[HideInInspector]
	public GoeCollectionSkillPreview srcSkillPrevie;

	public bool DrawSkillPreView;

	int GUIType;

	void Awake()
	{
		GUIType = 0;
		// Any aspect other than horizontal uses index 1, choosing the second skill preview prefab.
		if(GoeSceneManager.Instance.ScreenAcpect != GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			GUIType = 1;
		}
	}

	/// <summary>
	/// Sets the my data.
	/// </summary>
	/// <param name="ht">HT.</param>
    public void SetMyData(Hashtable ht, int hID)
	{
        // A non-zero hID shows the awakening help and recommendation labels and panel, and hides
        // the remaining-count text.
        if (hID != 0)
        {
            HelpLabel.enabled = false;
            OsusumeLabel.enabled = false;
            KakuseiHelpLabel.enabled = true;
            KakuseiOsusumeLabel.enabled = true;
            NokoriCountText.SetActive(false);
            HelpPanelBG.spriteName = "fr_member_panel_kakusei_osusume01";
        }
        else
        {
            HelpLabel.enabled = true;
            OsusumeLabel.enabled = true;
            KakuseiHelpLabel.enabled = false;
            KakuseiOsusumeLabel.enabled = false;
            NokoriCountText.SetActive(true);
            HelpPanelBG.spriteName = "fr_member_panel_osusume01";
        }
        
		npcData = ht;
		FriendCode = (int)ht["friend_cd"];
		FriendFlag = (int)ht["friend_flg"];

		// The friend base fills the shared labels first; EnabledSet then shows them and turns
		// tapping on.
		FriendBase.SetMyData(ht);
		FriendBase.EnabledSet();
		
		// Number of remaining times
		RemainingNumber.text = GoeDynamicStatusManager.Instance.RecommendedBackerRemainingNumber.ToString();

		// Job ID
		JobID = (int)ht["job_id"];
		
		// Item ID
		ItemID = (int)ht["weapon_id"];

		JobName.text = GoeDataTableManager.Instance.GetText(JobID);
	}

	/// <summary>
	/// Preview button tap
	/// </summary>
	public void TapPreViewButton()
	{
		// The preview only opens in the helper selection phase, when not resuming and not already
		// showing, so only one preview exists at a time.
		if(SelectBacker.sManager.IsResume)
		{
			// In return
			return;
		}

		if(DrawSkillPreView)
		{
			// During skill preview
			return;
		}

		// Friend selection phase only
		if(SelectBacker.sManager.StagePhase != NorvaLix.STAGE_PHASE.SELECT_BACKER)
		{
			return;
		}

		DrawSkillPreView = true;

		SelectBacker.ViewCamera.gameObject.SetActive(false);
		GoeMaskManager.Instance.OpenMask(SelectBacker.ma, 0.2f, 0.5f);
		
		objectSkillPreview = Instantiate (skillPreview[GUIType]);
		objectSkillPreview.transform.parent = SelectBacker.SkillPreViewRoot.transform;
		objectSkillPreview.transform.localPosition = Vector3.zero;
		objectSkillPreview.transform.localRotation = Quaternion.identity;
		objectSkillPreview.transform.localScale = Vector3.one;

		int lvParam = (int)npcData["skill_level"];

		// Preview display
		srcSkillPrevie = objectSkillPreview.GetComponent<GoeCollectionSkillPreview>();
		
		bool isCollaborate = GoeDataTableManager.Instance.IsCollaborationCharacterByNpcEquipItemCategories(JobID);
		bool isMusuMemberIcon = isCollaborate == true ? true : false;
		if(GoeDataTableManager.Instance.IsMusuMemberJobIDCheck(JobID))
		{
			isMusuMemberIcon = true;
		}
		// The preview calls EndSkillPreview on this object when it finishes, which restores the
		// camera and mask.
		srcSkillPrevie.Init(JobID, lvParam, isMusuMemberIcon, ItemID, gameObject, "EndSkillPreview");
	}
	
	/// <summary>
	/// Calling when fade in the character skill preview
	/// </summary>
	void EndSkillPreview()
	{
		objectSkillPreview = null;
		DrawSkillPreView = false;

		SelectBacker.ViewCamera.gameObject.SetActive(true);
		GoeMaskManager.Instance.CloseMask(SelectBacker.ma, 0.2f);

		if(NorvaLixManager.Instance != null)
		{
			// Resets the preview equip ID that the preview may have set in the battle manager.
			NorvaLixManager.Instance.preViewEquipItemID = -1;
		}
	}

	/// <summary>
	/// Tap
	/// </summary>
	public void TapBase()
	{
		if(SelectBacker != null)
		{
			// Cannot tap during battle start panel display
			if(SelectBacker.sManager.WaitBattlePanelTween)
            {
				return;
            }

			SelectBacker.StopBaseMove();

			// In case of awakened character(except of quest clear package stage)
			if(FriendBase.BanKakuseiSPrite.enabled)
			{
				GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
				return;
			}

			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);

			SelectBacker.SelectFriendData = npcData;
			GoeDynamicStatusManager.Instance.SelectFriendCode = FriendCode;
			GoeDynamicStatusManager.Instance.SelectFriendFlag = FriendFlag;

			SelectBacker.SendMessage(FunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Changes the screen rotation.
	/// </summary>
	public void ChangeScreenRotation()
	{
		BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

		GUIType = 0;
		if(GoeSceneManager.Instance.ScreenAcpect != GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
		{
			GUIType = 1;
		}

		// A running preview is destroyed and reopened so it is built from the prefab matching the
		// new orientation.
		if(DrawSkillPreView && objectSkillPreview != null)
		{
			// During preview
			
			srcSkillPrevie.DestroySkillPreview();
			objectSkillPreview = null;
			DrawSkillPreView = false;
			
			TapPreViewButton();
		}
	}
}
