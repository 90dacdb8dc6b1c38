/*
 * Builds and runs the profile screen's invite list for either Twitter or Facebook, chosen from
 * Profile.isTwitter. CreateinviteList picks the friend ID list and takes the cached list of IDs to
 * match. When that cache is null it fetches it through GalreBexVariable first. CreateList then
 * builds one GoeProfileInviteMenu row for each friend found in both lists. A row's tap calls
 * TapInviteButton, which fills and opens the invite popup; FinSNSConnect records the invited ID
 * and shows a result dialog, and FinCallBack returns to the MY_STATUS popup.
 */
using UnityEngine;
using System;
using System.Collections;

public class GoeProfileInviteList : MonoBehaviour
{
    public GameObject	InviteMenuPrefab;
    public GameObject	InviteList;
	public GoeBackButton backButton;
	public TweenPosition backButtonTween;

	public UIScrollBar ScrollBar;
	public UITable Table;

	public BriterenProfileScene Profile;

	public UIPanel ListPanel;

	/// <summary>
	/// Instantiated row objects, kept so they can be destroyed before a rebuild.
	/// </summary>
	ArrayList ObjectList = new ArrayList();
	bool isTwitter = false;

	enum TYPE
	{
		NONE,
		TWITTER,
		FACEBOOK
	};
	/// <summary>
	/// Type is the service wanted now; OldType is the service the current rows were built for, and
	/// NONE means no rows were built yet or a rebuild is being forced.
	/// </summary>
	TYPE Type = TYPE.TWITTER;
	TYPE OldType = TYPE.NONE;

	/// <summary>
	/// IDs the friend list is matched against; null means they have not been fetched from the
	/// server yet.
	/// </summary>
	ArrayList NonPlayID = null;

	/// <summary>
	/// ID of the row whose invite popup is open; FinSNSConnect stores it as invited on success.
	/// </summary>
	string SelectID = string.Empty;

	public UILabel InviteName;
	public UILabel InviteMessage;
	public TweenPosition InviteTween;

    public UIInput InputText;

	/// <summary>
	/// While true, TapBackButton does nothing; FinSNSConnect sets it back to false.
	/// </summary>
	bool IsSendNetwork
	{
		get;
		set;
	}

	/// <summary>
	/// True while the invite popup is open, so the back key closes the popup instead of the whole
	/// list.
	/// </summary>
	bool IsInvitePopup
	{
		get;
		set;
	}

	/// <summary>
	/// The back-key event is static and other screens listen to it too; subscribing only while
	/// enabled keeps a hidden list from reacting, and OnDisable removes the same handler.
	/// </summary>
	void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += TapBackButton;
    }

    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= TapBackButton;
    }

	public void CreateinviteList()
	{
		// The scroll bar stays hidden until CreateList runs, so it isn't shown while there are no
		// rows or the IDs are still being fetched.
		ScrollBar.alpha = 0;

		isTwitter = Profile.isTwitter;

		if(isTwitter)
		{
			Type = TYPE.TWITTER;
		}
		else
		{
			Type = TYPE.FACEBOOK;
		}

		backButton.SetTitleLabel( 2014003 );
		backButtonTween.Play( true );

		if(isTwitter)
		{
			// With no friends for the chosen service, any old rows are destroyed, the panel is not
			// enabled and nothing is fetched.
			if(GoeUserStatusManager.Instance.GetOtherTwitterID() == null ||
			   GoeUserStatusManager.Instance.GetOtherTwitterID().Count == 0)
			{
				DestroyListOnly();
				return;
			}
		}
		else
		{
			if(GoeUserStatusManager.Instance.GetFaceBookFriendID() == null ||
			   GoeUserStatusManager.Instance.GetFaceBookFriendID().Count == 0)
			{
				DestroyListOnly();
				return;
			}
		}

		ListPanel.enabled = true;

		if(isTwitter)
		{
			NonPlayID = GoeDynamicStatusManager.Instance.MutualFollowerID;
		}
		else
		{
			NonPlayID = GoeDynamicStatusManager.Instance.FaceBookFriendID;
		}
		
		// A null cache means the server hasn't been asked yet; GetPlayerID fetches it and builds
		// the list from its callback, otherwise the list is built at once.
		if(NonPlayID == null)
		{
			GetPlayerID();
		}
		else
		{
			CreateList();
		}
	}

	void GetPlayerID()
	{
		// Both services report through FinGetFriend, which reads the cache that the request fills.
		CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack( FinGetFriend );

		if(isTwitter)
		{
			GalreBexVariable.Instance.GetMutualFollower( CallBack );
		}
		else
		{
			GalreBexVariable.Instance.GetFaceBookFriend( CallBack );
		}
	}

	void FinGetFriend( GalreBex.ErrorCode eCode )
	{
		// On any error the list isn't built and the panel stays empty; nothing retries the
		// request.
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			if(isTwitter)
			{
				NonPlayID = GoeDynamicStatusManager.Instance.MutualFollowerID;
			}
			else
			{
				NonPlayID = GoeDynamicStatusManager.Instance.FaceBookFriendID;
			}
			
			CreateList();
		}
	}

	void CreateList()
	{
		ScrollBar.alpha = 1f;

		// A different service, or OldType NONE after an invite, destroys the old rows and rebuilds
		// them a fixed update later; with the same service the existing rows are kept.
		if(Type != OldType)
		{
			DestroyList();
			return;
		}
		
		switch(OldType)
		{
			case TYPE.NONE:
				StartCreateList();
				break;
		}
	}

	void StartCreateList()
	{
		// Set first, so a later CreateList for the same service keeps these rows.
		OldType = Type;

		ObjectList.Clear();

		ArrayList FollowerID;

		if(isTwitter)
		{
			FollowerID = GoeUserStatusManager.Instance.GetOtherTwitterID();
		}
		else
		{
			FollowerID = GoeUserStatusManager.Instance.GetFaceBookFriendID();
		}

		// The scroll position is saved and the list set to its origin while rows are added, then
		// the position is put back before Table.Reposition lays out the rows.
		Vector3 pos = InviteList.transform.localPosition;
		InviteList.transform.localPosition = Vector3.zero;
		
		if( 	FollowerID != null
		    &&	NonPlayID != null
		    &&	NonPlayID.Count > 0 )
		{
			// j indexes the friend list and the name getters in step, so names come from the same
			// position. Example: friends [a, b, c] and match list [c, a] give rows for a (j=0) and
			// c (j=2), in friend-list order.
			for( int j = 0; j < FollowerID.Count; j++ )
			{
				string temp = (string)FollowerID[j];
				
				if( NonPlayID.IndexOf( temp ) != -1 )
				{
					GameObject newObject = Instantiate( InviteMenuPrefab );
					newObject.transform.parent = InviteList.transform;
					newObject.transform.localScale = Vector3.one;
					newObject.transform.localPosition = Vector3.zero;

					GoeProfileInviteMenu Menu =
						newObject.GetComponent<GoeProfileInviteMenu>();
					
					if(isTwitter)
					{
						Menu.AccountName.text = GoeUserStatusManager.Instance.GetOtherTwitterScreenName(j);
					}
					else
					{
						Menu.AccountName.text = GoeUserStatusManager.Instance.GetFaceBookFriendName(j);
					}

					if(isTwitter)
					{
						Menu.Name = GoeUserStatusManager.Instance.GetOtherTwitterScreenName(j);
					}
					else
					{
						Menu.Name = GoeUserStatusManager.Instance.GetFaceBookFriendName(j);
					}
					
					Menu.DragContents.target     = InviteList.transform;
					Menu.DragContents2.target    = InviteList.transform;

					Menu.InviteList = this;
					
					if(isTwitter)
					{
						// For Twitter the row ID is the screen name, for Facebook the friend ID;
						// it becomes SelectID when the row is tapped.
						Menu.ID = GoeUserStatusManager.Instance.GetOtherTwitterScreenName(j);
					}
					else
					{
						Menu.ID = (string)FollowerID[j];
					}
					
					// A friend already in the service's invited list gets a disabled button with
					// text 4000061; otherwise the button stays tappable with text 4000060.
					int JudgeType = -1;
					if(isTwitter)
					{
						JudgeType = GoeUserStatusManager.Instance.GetInviteTwitterID().IndexOf((string)FollowerID[j]);
					}
					else
					{
						JudgeType = GoeUserStatusManager.Instance.GetInviteFaceBookID().IndexOf((string)FollowerID[j]);
					}
					
					if(JudgeType == -1)
					{
						Menu.InviteButtonLabel.text = GoeDataTableManager.Instance.GetText( 4000060 );
						Menu.InviteButtonBG.spriteName = "bt_invite01_a";
						Menu.bCollider.enabled = true; 
					}
					else
					{
						Menu.InviteButtonLabel.text = GoeDataTableManager.Instance.GetText( 4000061 );
						
						Menu.InviteButtonBG.spriteName = "bt_invite01_c";
						Menu.bCollider.enabled = false; 
					}

					ObjectList.Add( newObject );
				}
			}
		}
		
		InviteList.transform.localPosition = pos;

		Table.Reposition();
	}

	/// <summary>
	/// Used when there is nothing to show; ObjectList is not cleared here, and StartCreateList
	/// clears it before the next build.
	/// </summary>
	void DestroyListOnly()
	{
		for( int i = 0; i < ObjectList.Count; i++ )
		{
			DestroyObject( (GameObject)ObjectList[i] );
		}
	}

	void DestroyList()
	{
		for( int i = 0; i < ObjectList.Count; i++ )
		{
			DestroyObject( (GameObject)ObjectList[i] );
		}

		// Destroy only takes effect after the current frame's update loop, so the rebuild waits a
		// fixed update until the old rows are gone.
		StartCoroutine( WaitCreateList() );
	}
	
	IEnumerator WaitCreateList()
	{
		yield return new WaitForFixedUpdate();
		
		StartCreateList();
	}



	public void TapInviteButton( string _id, string _name )
	{
		// Builds the invite text from template 4000128: "%s" becomes the player's friend code and
		// "%n" the player's own account name for the service, e.g. code 12345 turns "%s" into
		// "12345".
		SelectID = _id;
		InviteName.text = _name;

		string Title = GoeDataTableManager.Instance.GetText( 4000128 );
		Title = Title.Replace("%s",GoeUserStatusManager.Instance.GetFriendCode().ToString() );

		if(isTwitter)
		{
			Title = Title.Replace("%n",GoeUserStatusManager.Instance.GetMyTwitterScreenName() );
		}
		else
		{
			Title = Title.Replace("%n",GoeUserStatusManager.Instance.GetMyFaceBookName() );
		}

		InviteMessage.text = "dummy";
		InputText.text = Title;

		// The mask is moved in front and the popup tween played forward; TapCancelButton moves the
		// mask back to -500.
		Profile.MaskEnabled( true );
		Profile.MaskSetPos( -2200 );
		InviteTween.Play( true );

		IsInvitePopup = true;
	}

	/// <summary>
	/// OK only closes the popup, the same as cancel.
	/// </summary>
	public void TapOKButton()
	{
		TapCancelButton();
	}

	public void TapCancelButton()
	{
		Profile.MaskSetPos( -500 );
		InviteTween.Play( false );

		IsInvitePopup = false;
	}

	/// <summary>
	/// On success the selected ID is stored as invited, so the next build shows that row's button
	/// disabled, and the invite count is raised; either dialog ends in FinCallBack.
	/// </summary>
	void FinSNSConnect( GalreBex.ErrorCode eCode )
	{
		CallBack.CallBack CallBack =
			new CallBack.CallBack( FinCallBack );
		

		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			if(isTwitter)
			{
				GoeUserStatusManager.Instance.SetInviteTwitterID( SelectID );
			}
			else
			{
				GoeUserStatusManager.Instance.SetInviteFaceBookID( SelectID );
			}

			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.C_OK,
												   CallBack,
			                                       20000046,
			                                       null );
			
			GoeUserStatusManager.Instance.SetSNSInviteNum();
		}
		else
		{
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK,
												   CallBack,
			                                       20000047,
			                                       null );
		}

		GoePopUpManager.Instance.DrawWaitCircle( false );

		IsSendNetwork = false;
	}

	void FinCallBack( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();

		Profile.MaskSetPos( -500 );
		InviteTween.Play( false );

		// Forces CreateList to rebuild next time so the new invite state is shown.
		OldType = TYPE.NONE;

		Return();
	}

	public void TapBackButton()
	{
		// The back-key event reaches every listening screen, so this one acts only when no dialog
		// is open, no request is pending and the profile's current popup is INVITE.
		if( GoePopUpManager.Instance.CheckDrawPopUp() == true )
			return;

		if(IsSendNetwork == true)
			return;

		if( Profile == null )
			return;

		if( Profile.GetOldType() != (int)BriterenProfileScene.POPUPTYPE.INVITE )
			return;

        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);

		if( IsInvitePopup == true )
		{
			TapCancelButton();
		}
        else
        {
		    Return();
        }
	}

	/// <summary>
	/// Closes the list and tells the profile scene to show MY_STATUS; used by the back key and
	/// after an invite finishes.
	/// </summary>
	public void Return()
	{
		backButtonTween.Play( false );

		ListPanel.enabled = false;

		Profile.TapPopUpButton( (int)BriterenProfileScene.POPUPTYPE.MY_STATUS );
	}
}
