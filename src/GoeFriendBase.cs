using UnityEngine;
using System.Collections;

/// <summary>
/// Friend base class.
/// </summary>
public class GoeFriendBase : MonoBehaviour
{
	// Popular character name
	public UILabel PopularName;

	// Character name
	public UILabel CharacterName;

	// Friend flag
	public UILabel Friend;

	// ATK
	public UILabel Atk;

	// HP
	public UILabel HP;

	// Parent game object
	public MonoBehaviour Parent;
	
	// Function name of transmission point
	public string FunctionName;

	// Scroll view contents
	public UIDragPanelContents DragPanelContents;

	// Image icon top left
	public NorvaLixRouletteIcon Icon;

	// Friend code
	int FriendCode;

	// Friend flag
	int FriendFlag;
	
	// Cutout decoration (base)
	public UISprite Base;
	
	// Friend point
	public UILabel FriendPoint;
	
	// Select bucker management script
	public GoeSelectBacker SelectBacker;

	// Ticket image sprite
	public UISprite[] TicketSprite;
	
	// Friend data
	public Hashtable FriendData;
	
	// Avata related parameter label
	public UILabel AvatarParamLabel;
	
	// Support Partner Skill Label
	public UILabel SupporterLabel;
	
	// Princess skill label
	public UILabel PrincessSkillName;
	
	// Parameter panel list
	public UIPanel[] ParamPanel;
	
	// Status panel
	public UIPanel StatusPanel;

	// Display parameter type
	int type;

	float Cnt;

	bool UpdateLabel;
	
	// Collider before collaboration
	public BoxCollider bCollider;
	
	// Main panel
	public UIPanel MainPanel;
	
	// Collaboration awakening mark image
	public UISprite BanKakuseiSPrite;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Label setting invalidation
		PopularName.enabled = false;
		CharacterName.enabled = false;
		Friend.enabled = false;
		Atk.enabled = false;
		HP.enabled = false;
		Icon.iconLabel.enabled = false;
		
		// Battle start icon disabled
		if(bCollider != null)
		{
			// Tapping stays off until EnabledSet or EnabledFriendBase turns the collider back on.
			bCollider.enabled = false;
		}

		// Init runs after the labels are hidden so the blank question icon is what shows until
		// SetMyData fills it in.
		Init();
	}

	/// <summary>
	/// Disables members.
	/// </summary>
	public void DisabledFriendBase()
	{
		// Main panel invalidation
		MainPanel.enabled = false;
		
		// Status panel disabled
		StatusPanel.enabled = false;

		// Parameter panel disabled
		for(int i=0; i<ParamPanel.Length; i++)
		{
			ParamPanel[i].enabled = false;
		}
		
		// Battle start icon disabled
		if(bCollider != null)
		{
			bCollider.enabled = false;
		}

		// Icon invalidation
		Icon.gameObject.SetActive(false);
		
		// Object itself
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Enable member
	/// </summary>
	public void EnabledFriendBase()
	{
		this.gameObject.SetActive(true);
		
		// Key panel enable
		MainPanel.enabled = true;
		
		// Enable status panel
		StatusPanel.enabled = true;

		// Parameter panel enable
		for(int i=0; i<ParamPanel.Length; i++)
		{
			ParamPanel[i].enabled = true;
		}
		
		// Battle start icon enable
		if(bCollider != null)
		{
			bCollider.enabled = true;
		}

		// Icon Enable
		Icon.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets the enabled member.
	/// </summary>
	public void EnabledSet()
	{
		CharacterName.enabled = true;
		Friend.enabled = true;
		Atk.enabled = true;
		HP.enabled = true;
		Icon.iconLabel.enabled = true;
		
		// Battle start icon enable
		if(bCollider != null)
		{
			bCollider.enabled = true;
		}
	}

	void Init()
	{
		UpdateLabel = false;
	
		// Initialize each label
		PopularName.text = string.Empty;
		CharacterName.text = string.Empty;
		Friend.text = string.Empty;
		Atk.text = string.Empty;
		HP.text = string.Empty;
		FriendPoint.text = string.Empty;
		AvatarParamLabel.text = string.Empty;

		Icon.SetLevel(0);
		Icon.SetAttribute(NorvaLix.AttributeType.None);
		Icon.SetIconQuestion();

		for(int i=0; i<TicketSprite.Length; i++)
		{
			TicketSprite[i].enabled = false;
		}
		
		// Awakened logo invalid
		BanKakuseiSPrite.enabled = false;
	}

	/// <summary>
	/// Sets the my data.
	/// </summary>
	/// <param name="ht">Parameter of friend data</param>
	public void SetMyData(Hashtable ht)
	{
		if(ht != null)
		{
			UpdateLabel = true;
		
			FriendData = ht;
		
			// Each cast unboxes an int, so every one of these keys must be present and hold an int
			// or the cast throws.
			FriendCode = (int)ht["friend_cd"];

			int titleID = (int)ht["title_name_id"];
		
			Atk.text = ((int)ht["atk"]).ToString();
			HP.text = ((int)ht["hp"]).ToString();
		
			string userName = string.Empty; // User name
			string flag = string.Empty; // Friend flag
		
			FriendFlag = (int)ht["friend_flg"];
			// Friend flag 1 is drawn green with the friend point and ticket sprites; 2 and every
			// other value are drawn red with no point or tickets, and differ only in the status
			// text.
			if(FriendFlag == 1)
			{
				userName = "[64ff50]" + (string)ht["user_name"] + "[-]";
				flag = "[64ff50]" + GoeDataTableManager.Instance.GetText(4000063) + "[-]";
				int getPoint = (int)ht["get_point"];
				FriendPoint.text = getPoint.ToString();

				for(int i=0; i<TicketSprite.Length; i++)
				{
					TicketSprite[i].enabled = true;
				}

				// Reads TicketSprite[0], so this branch needs at least one ticket sprite assigned.
				Vector3 pos = TicketSprite[0].transform.localPosition;
				// Moves the first ticket sprite right by 14 units for each digit past the first,
				// so it sits after the point text; for "250" x becomes 110 + 2*14 = 138.
				pos.x = 110 + ((FriendPoint.text.Length-1) * 14);
				TicketSprite[0].transform.localPosition = pos;
			}
			else if(FriendFlag == 2)
			{
				userName = "[ff5a4b]" + (string)ht["user_name"] + "[-]";
				flag = "[ff5a4b]" + GoeDataTableManager.Instance.GetText(4000242) + "[-]";
				FriendPoint.text = string.Empty;

				for(int i=0; i<TicketSprite.Length; i++)
				{
					TicketSprite[i].enabled = false;
				}
			}
			else
			{
				userName = "[ff5a4b]" + (string)ht["user_name"] + "[-]";
				flag = "[ff5a4b]" + GoeDataTableManager.Instance.GetText(4000064) + "[-]";
				FriendPoint.text = string.Empty;

				for(int i=0; i<TicketSprite.Length; i++)
				{
					TicketSprite[i].enabled = false;
				}
			}

			Friend.text = flag;
		
			int jobID = (int)ht["job_id"];
			
			CharacterName.text = userName;
			// These job IDs get a narrower x scale on the name label than the default 23, so the
			// name width changes with job.
			if(jobID == 226 || jobID == 228 || jobID == 256)
			{
				CharacterName.transform.localScale = new Vector3(19,22,23);
			}
			else if(jobID == 230 || jobID == 255)
			{
				CharacterName.transform.localScale = new Vector3(22,23,23);
			}
			else if(jobID == 258)
			{
				CharacterName.transform.localScale = new Vector3(21,22,23);
			}
			else
			{
				CharacterName.transform.localScale = new Vector3(23,23,23);
			}
			
			Icon.SetLevel((int)ht["level"]);
			bool isCollaborate = GoeDataTableManager.Instance.IsCollaborationCharacterByNpcEquipItemCategories(jobID);
			// The icon uses the collaboration style when the job is a collaboration character or
			// passes the member check, so either test alone is enough.
			bool isMusuMemberIcon = isCollaborate == true ? true : false;
			if(GoeDataTableManager.Instance.IsMusuMemberJobIDCheck(jobID))
			{
				isMusuMemberIcon = true;
			}
			Icon.SetIconJob(jobID, isMusuMemberIcon);

			SetAttribute();

			// Princess component parameter display
			GoeTableData princessTableData = GoeDataTableManager.Instance.GetTableData("mst_princess_datas");
			int princessID = (int)ht["princess_id"];

			GoeTableData itemTableData = GoeDataTableManager.Instance.GetTableData("itemdatas");
			// Looks up the item table with the princess ID as well, so one ID must exist in both
			// tables.
			int itemID = (int)ht["princess_id"];

			// There is no princess skills
			bool hasPrincess = princessTableData.ContainsId(princessID) && itemTableData.ContainsId(itemID);

			// The column name is built from the princess level, so level 3 reads "power_lv3"; a
			// value of zero or less shows the "not equipped" text.
			int pawerLevel = hasPrincess ? itemTableData.GetIntFromId(itemID, "power_lv"+(int)ht["princess_level"]) : 0;
			if(pawerLevel > 0)
			{
				int textID = princessTableData.GetIntFromId(princessID, "param_text");
				string text = GoeDataTableManager.Instance.GetText(textID);
				text = text.Replace("%d", pawerLevel.ToString());
				
				AvatarParamLabel.text = text;
			}
			else
			{
				AvatarParamLabel.text = GoeDataTableManager.Instance.GetText(4000052);
			}

			// Supporter parameter display
			int SupporterId = 0;
			// A missing "chara_sup" key counts as an empty supporter slot (ID 0).
			if(ht.ContainsKey("chara_sup"))
			{
				SupporterId = (int)ht["chara_sup"];
			}

			// Support slot unused
			if(SupporterId != 0)
			{
				int supporterLevel = ht.ContainsKey("chara_sup_lv") ? (int)ht["chara_sup_lv"] : 1;
				GoeTableData table = GoeDataTableManager.Instance.GetTableData("supporter_data");
				int dataId = GoeDataTableManager.Instance.GetSupporterDataID(SupporterId, supporterLevel);
				
				SupporterLabel.text = GoeGenericFunction.Instance.GetSupporterSkillNameWithSkillLevel(SupporterId, supporterLevel);
			}
			else
			{
				// Not equipped
				SupporterLabel.text = GoeDataTableManager.Instance.GetText(4000052);
			}
			
			// For the time being, do not equip and display in any case
			PrincessSkillName.text = GoeDataTableManager.Instance.GetText(4000052);

			// Check 8 or more rank
			if(hasPrincess && GoeGenericFunction.Instance.CheckItemRankIsOver8(princessID))
			{
				PrincessSkillName.text = GoeGenericFunction.Instance.GetPrincessSkillName(princessID);
			}

			// Resets the rotation so the first parameter panel is shown and the timer in Update
			// cycles on from there.
			type = 0;

			// Stop all panels for the time being
			for(int i=0; i<ParamPanel.Length; i++)
			{
				ParamPanel[i].enabled = false;
			}
			
			ParamPanel[0].enabled = true;
			
			BanKakuseiSPrite.enabled = false;
			
			// Only for stage event type 11, evolved jobs get the awakening mark and no attribute;
			// TapBase then refuses to select them.
			if(GoeDynamicStatusManager.Instance.SelectStageEventType == 11)
			{
				if(GoeGenericFunction.Instance.IsEvolvedJob(jobID))
				{
					// Awakened logo valid
					BanKakuseiSPrite.enabled = true;
					Icon.SetAttribute(-1);
				}
			}
		}
	}

	/// <summary>
	/// Set attribute
	/// </summary>
	public void SetAttribute()
	{
		if(GoeGenericFunction.Instance.CheckOpenRank6())
		{
			// Reads FriendData, so SetMyData must have run with non-null data before this is
			// called.
			Icon.SetAttribute(GoeGenericFunction.Instance.GetCharaAttributeID((int)FriendData["job_id"]));
		}
		else
		{
			Icon.SetAttribute(-1);
		}
	}

	/// <summary>
	/// Perform initialization again
	/// </summary>
	public void SecondInit()
	{
		type = 0;

		// Stop all panels for the time being
		for(int i=0; i<ParamPanel.Length; i++)
		{
			ParamPanel[i].enabled = false;
		}
		
		// Assumes ParamPanel holds at least one panel.
		ParamPanel[0].enabled = true;
		
		BanKakuseiSPrite.enabled = false;
		
		if(GoeDynamicStatusManager.Instance.SelectStageEventType == 11)
		{
			// Reads FriendData, so with event type 11 this needs SetMyData to have run first.
			int jobID = (int)FriendData["job_id"];
			if(GoeGenericFunction.Instance.IsEvolvedJob(jobID))
			{
				// Awakened logo valid
				BanKakuseiSPrite.enabled = true;
				Icon.SetAttribute(-1);
			}
		}
	}

	/// <summary>
	/// Tap
	/// </summary>
	public void TapBase()
	{
		if(Parent != null)
		{
			if(SelectBacker.sManager.WaitBattlePanelTween)
            {
				return;
            }

			SelectBacker.StopBaseMove();

			// An awakened helper cannot be picked: it plays a different sound and returns before
			// the selection is stored.
			if(BanKakuseiSPrite.enabled)
			{
				GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
				return;
			}

			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);

            // The selection is stored before the message so the receiver of FunctionName can read
            // it.
            SelectBacker.SelectFriendData = FriendData;
			GoeDynamicStatusManager.Instance.SelectFriendCode = FriendCode;
			GoeDynamicStatusManager.Instance.SelectFriendFlag = FriendFlag;

			SelectBacker.SendMessage(FunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Update update label.
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	public void UpdateUpdateLabel(bool _state)
	{
		UpdateLabel = _state;
		if(UpdateLabel)
		{
			Cnt = 0;
		}
	}

	/// <summary>
	/// Updates the display type parameter panel.
	/// </summary>
	/// <param name="_type">Type.</param>
	public void UpdateParamPanelType(int _type)
	{
		type = _type;
		for(int i=0; i<ParamPanel.Length; i++)
		{
			ParamPanel[i].enabled = false;
		}
		// _type must be a valid index into ParamPanel, otherwise this throws.
		ParamPanel[type].enabled = true;
	}

	void Update()
	{
		if(UpdateLabel)
		{
			Cnt += Time.deltaTime;
			// Every ParamChangeWaitTime seconds the next parameter panel is shown, wrapping back
			// to index 0 after the last.
			if(Cnt >= GoeDynamicStatusManager.Instance.ParamChangeWaitTime)
			{
				Cnt = 0;

				type++;
				if(type >= ParamPanel.Length)
				{
					type = 0;
				}

				// Stop all panels for the time being
				for(int i=0; i<ParamPanel.Length; i++)
				{
					ParamPanel[i].enabled = false;
				}

				ParamPanel[type].enabled = true;
			}
		}
	}
}
