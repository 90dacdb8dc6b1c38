/*
 * Lists the player's Twitter or Facebook friends with an invite button for each. Friend IDs come
 * from GoeUserStatusManager. The set used to filter rows, NonPlayID, comes from
 * GoeDynamicStatusManager and is fetched over the network when it is not yet loaded. The list is
 * rebuilt only when the selected service differs from the one last built, recorded in OldType.
 * Tapping a row's button opens a prefilled invite message panel. After an invite result, OldType
 * is reset so the next build reflects the new invite state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BriterenInviteList : MonoBehaviour
{
	public GameObject InviteMenuPrefab;

	public GameObject InviteList;

	public BoxCollider DragArea;

	public UIScrollBar ScrollBar;

	public UITable Table;

	public BriterenAddFriend AddFriend;

	public UIPanel ListPanel;

	/// <summary>
	/// Index-aligned lists of the row objects and their BriterenInviteMenu scripts.
	/// </summary>
	private ArrayList ObjectList = new ArrayList();

	private ArrayList ScriptList = new ArrayList();

	private bool isTwitter;

	private BriterenInviteList.TYPE Type;

	private BriterenInviteList.TYPE OldType;

	/// <summary>
	/// IDs a friend must appear in to get a row.
	/// </summary>
	private ArrayList NonPlayID;

	public UILabel InviteName;

	public UILabel InviteMessage;

	public TweenPosition InviteTween;

	public UIInput InputText;

	public bool DrawMessageInput;

	private string SelectID = string.Empty;

	private void Awake()
	{
		this.DragArea.enabled = false;
	}

	public void CreateinviteList(bool _isTwitter)
	{
		this.ScrollBar.alpha = 0f;
		this.isTwitter = _isTwitter;
		if (this.isTwitter)
		{
			this.Type = BriterenInviteList.TYPE.TWITTER;
		}
		else
		{
			this.Type = BriterenInviteList.TYPE.FACEBOOK;
		}
		// With no friend IDs, the rows are destroyed and OldType is set to NONE, so any later call
		// rebuilds.
		if (this.isTwitter)
		{
			if (GoeUserStatusManager.Instance.GetOtherTwitterID() == null || GoeUserStatusManager.Instance.GetOtherTwitterID().Count == 0)
			{
				this.OldType = BriterenInviteList.TYPE.NONE;
				this.DestroyListOnly();
				return;
			}
		}
		else if (GoeUserStatusManager.Instance.GetFaceBookFriendID() == null || GoeUserStatusManager.Instance.GetFaceBookFriendID().Count == 0)
		{
			this.OldType = BriterenInviteList.TYPE.NONE;
			this.DestroyListOnly();
			return;
		}
		this.ListPanel.enabled = true;
		if (this.isTwitter)
		{
			this.NonPlayID = GoeDynamicStatusManager.Instance.MutualFollowerID;
		}
		else
		{
			this.NonPlayID = GoeDynamicStatusManager.Instance.FaceBookFriendID;
		}
		// A null filter list triggers a fetch whose callback builds the list; an empty but
		// non-null list builds no rows.
		if (this.NonPlayID == null)
		{
			this.GetPlayerID();
		}
		else
		{
			this.CreateList();
		}
	}

	private void GetPlayerID()
	{
		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(this.FinGetFriend);
		if (this.isTwitter)
		{
			GalreBexVariable.Instance.GetMutualFollower(callBack);
		}
		else
		{
			GalreBexVariable.Instance.GetFaceBookFriend(callBack);
		}
	}

	private void FinGetFriend(GalreBex.ErrorCode eCode)
	{
		// Nothing is built when the fetch fails.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			if (this.isTwitter)
			{
				this.NonPlayID = GoeDynamicStatusManager.Instance.MutualFollowerID;
			}
			else
			{
				this.NonPlayID = GoeDynamicStatusManager.Instance.FaceBookFriendID;
			}
			this.CreateList();
		}
	}

	private void CreateList()
	{
		this.DragArea.enabled = true;
		this.ScrollBar.alpha = 1f;
		// A changed service destroys the old rows and rebuilds after one fixed-update wait, which
		// lets Unity's deferred destroy remove the old rows before new ones are added.
		if (this.Type != this.OldType)
		{
			this.DestroyList();
			return;
		}
		if (this.OldType != BriterenInviteList.TYPE.NONE)
		{
			return;
		}
		this.StartCreateList();
	}

	private void StartCreateList()
	{
		GoeLogManager.Instance.Log("StartCreateList");
		this.OldType = this.Type;
		this.ObjectList.Clear();
		this.ScriptList.Clear();
		ArrayList arrayList;
		if (this.isTwitter)
		{
			arrayList = GoeUserStatusManager.Instance.GetOtherTwitterID();
		}
		else
		{
			arrayList = GoeUserStatusManager.Instance.GetFaceBookFriendID();
		}
		// The list is moved to the origin while rows are added and then put back, before the table
		// repositions its children.
		Vector3 localPosition = this.InviteList.transform.localPosition;
		this.InviteList.transform.localPosition = Vector3.zero;
		if (arrayList != null && this.NonPlayID != null && this.NonPlayID.Count != 0)
		{
			for (int i = 0; i < arrayList.Count; i++)
			{
				// Row index i is also used for the name lookups, so the name lists must be aligned
				// with the ID list.
				string value = (string)arrayList[i];
				if (this.NonPlayID.IndexOf(value) != -1)
				{
					GameObject inviteMenuObject = UnityEngine.Object.Instantiate<GameObject>(this.InviteMenuPrefab);
					inviteMenuObject.transform.parent = this.InviteList.transform;
					inviteMenuObject.transform.localScale = Vector3.one;
					inviteMenuObject.transform.localPosition = Vector3.zero;
					BriterenInviteMenu component = inviteMenuObject.GetComponent<BriterenInviteMenu>();
					if (this.isTwitter)
					{
						component.AccountName.text = GoeUserStatusManager.Instance.GetOtherTwitterScreenName(i);
					}
					else
					{
						component.AccountName.text = GoeUserStatusManager.Instance.GetFaceBookFriendName(i);
					}
					if (this.isTwitter)
					{
						component.Name = GoeUserStatusManager.Instance.GetOtherTwitterScreenName(i);
					}
					else
					{
						component.Name = GoeUserStatusManager.Instance.GetFaceBookFriendName(i);
					}
					component.DragContents.target = this.InviteList.transform;
					component.DragContents2.target = this.InviteList.transform;
					component.InviteList = this;
					if (this.isTwitter)
					{
						// Twitter rows use the screen name as their ID, while Facebook rows use
						// the friend ID.
						component.ID = GoeUserStatusManager.Instance.GetOtherTwitterScreenName(i);
					}
					else
					{
						component.ID = (string)arrayList[i];
					}
					int inviteIndex = -1;
					if (this.isTwitter)
					{
						inviteIndex = GoeUserStatusManager.Instance.GetInviteTwitterID().IndexOf((string)arrayList[i]);
					}
					else
					{
						inviteIndex = GoeUserStatusManager.Instance.GetInviteFaceBookID().IndexOf((string)arrayList[i]);
					}
					// Friends not yet invited get an active button (text 4000060, sprite a).
					// Friends already invited get text 4000061, sprite c and disabled colliders.
					if (inviteIndex == -1)
					{
						component.InviteButtonLabel.text = GoeDataTableManager.Instance.GetText(4000060);
						component.InviteButtonBG.spriteName = "bt_invite01_a";
						component.UpdateCollider(true);
					}
					else
					{
						component.InviteButtonLabel.text = GoeDataTableManager.Instance.GetText(4000061);
						component.InviteButtonBG.spriteName = "bt_invite01_c";
						component.UpdateCollider(false);
					}
					this.ObjectList.Add(inviteMenuObject);
					this.ScriptList.Add(component);
				}
			}
		}
		this.InviteList.transform.localPosition = localPosition;
		this.Table.Reposition();
	}

	private void DestroyListOnly()
	{
		for (int i = 0; i < this.ObjectList.Count; i++)
		{
			UnityEngine.Object.DestroyObject((GameObject)this.ObjectList[i]);
		}
	}

	private void DestroyList()
	{
		for (int i = 0; i < this.ObjectList.Count; i++)
		{
			UnityEngine.Object.DestroyObject((GameObject)this.ObjectList[i]);
		}
		base.StartCoroutine(this.WaitCreateList());
	}

	private IEnumerator WaitCreateList()
	{
		yield return new WaitForFixedUpdate();
		this.StartCreateList();
		yield break;
	}

	public void TapInviteButton(string _id, string _name)
	{
		this.DrawMessageInput = true;
		this.SelectID = _id;
		this.InviteName.text = _name;
		string text = GoeDataTableManager.Instance.GetText(4000128);
		// The message template has %s replaced by the player's friend code and %n by the player's
		// own account name for the service.
		text = text.Replace("%s", GoeUserStatusManager.Instance.GetFriendCode().ToString());
		if (this.isTwitter)
		{
			text = text.Replace("%n", GoeUserStatusManager.Instance.GetMyTwitterScreenName());
		}
		else
		{
			text = text.Replace("%n", GoeUserStatusManager.Instance.GetMyFaceBookName());
		}
		this.InviteMessage.text = "dummy";
		this.InputText.text = text;
		this.AddFriend.UpdateMask(true);
		this.InviteTween.Play(true);
	}

	/// <summary>
	/// OK closes the panel the same way cancel does.
	/// </summary>
	public void TapOKButton()
	{
		this.TapCancelButton();
	}

	public void TapCancelButton()
	{
		this.DrawMessageInput = false;
		this.AddFriend.UpdateMask(false);
		this.InviteTween.Play(false);
	}

	private void FinSNSConnect(GalreBex.ErrorCode eCode)
	{
		CallBack.CallBack callBack = new CallBack.CallBack(this.FinCallBack);
		// On success, the selected ID is recorded as invited and the invite count is updated
		// before the confirmation dialog. The wait circle is hidden in either case.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			if (this.isTwitter)
			{
				GoeUserStatusManager.Instance.SetInviteTwitterID(this.SelectID);
			}
			else
			{
				GoeUserStatusManager.Instance.SetInviteFaceBookID(this.SelectID);
			}
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, callBack, 20000046, null);
			GoeUserStatusManager.Instance.SetSNSInviteNum();
		}
		else
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000047, null);
		}
		GoePopUpManager.Instance.DrawWaitCircle(false);
	}

	private void FinCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		this.DrawMessageInput = false;
		this.AddFriend.UpdateMask(false);
		this.InviteTween.Play(false);
		// Resetting OldType forces the next CreateinviteList to rebuild rows with the updated
		// invite state.
		this.OldType = BriterenInviteList.TYPE.NONE;
		this.AddFriend.TapBackButton();
	}

	public void UpdateCollider(bool _state)
	{
		this.DragArea.enabled = _state;
		foreach (BriterenInviteMenu inviteMenu in this.ScriptList)
		{
			if (inviteMenu != null)
			{
				inviteMenu.UpdateCollider(false);
			}
		}
	}

	private enum TYPE
	{
		NONE,
		TWITTER,
		FACEBOOK
	}
}
