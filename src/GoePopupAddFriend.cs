/*
 * Shows the user found by friend code in a popup, sends the friend request on OK, and cycles the
 * status panel on a timer. SetFriendData must run before the timer cycles panels, because it sets
 * MaxPanelCnt from the friend menu's panel count. On the server reply, only s_OK with
 * RequestResult 1 shows a confirmation dialog, and closing that dialog also leaves the add-friend
 * screen. Every other outcome just closes this popup.
 */
using System;
using UnityEngine;


public class GoePopupAddFriend : MonoBehaviour
{
	public UILabel TitleLabel;
	
	public GoeFriendMenu FrienMenu;
	
	public UILabel MatterLabel;
	
	public UILabel OkButtonLabel;
	
	public UILabel CancelButtonLabel;
	
	public BriterenAddFriend AddFriend;
	
	private float PanelCnt = 0f;
	
	private int PanelType = 0;
	
	private int MaxPanelCnt = 3;


	public void SetFriendData()
	{
		string title = GoeDataTableManager.Instance.GetText(4000062);
		string friendCode = GoeDynamicStatusManager.Instance.SearchFriendCode.ToString();
		friendCode = GoeGenericFunction.Instance.ShuffleFriendCode(friendCode.ToString());
		// Puts a comma after every third character, and the step of 4 skips the comma just
		// inserted: "123456789" becomes "123,456,789".
		for (int i = 3; i < friendCode.Length; i += 4)
		{
			friendCode = friendCode.Insert(i, ",");
		}
		title = title.Replace("%s", friendCode);
		this.TitleLabel.text = title;
		this.FrienMenu.SetMyData(null, GoeDynamicStatusManager.Instance.SearchFriendData, false);
		this.MaxPanelCnt = this.FrienMenu.ParamPanel.Length;
	}


	public void TapOkButton()
	{
		CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(this.FinRequestFriendCode);
		GalreBexVariable.Instance.RequestFriendcd(GoeDynamicStatusManager.Instance.SearchFriendCode, 1, cb);
	}


	private void FinRequestFriendCode(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			if (GoeDynamicStatusManager.Instance.RequestResult == 1)
			{
				CallBack.CallBack cb = new CallBack.CallBack(this.FinReqest);
				GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, cb, 20000045, null);
			}
			else
			{
				this.AddFriend.CloseIDResultPopUp();
			}
		}
		else
		{
			this.AddFriend.CloseIDResultPopUp();
		}
	}


	private void FinReqest(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		this.AddFriend.CloseIDResultPopUp();
		this.AddFriend.TapBackButton();
	}


	public void TapCancelButton()
	{
		this.AddFriend.CloseIDResultPopUp();
	}


	private void Update()
	{
		this.PanelCnt += Time.deltaTime;
		// Every ParamChangeWaitTime seconds the panel index moves on and wraps at MaxPanelCnt;
		// with 3 panels it runs 1, 2, 0, 1.
		if (this.PanelCnt >= GoeDynamicStatusManager.Instance.ParamChangeWaitTime)
		{
			this.PanelCnt = 0f;
			this.PanelType++;
			if (this.PanelType >= this.MaxPanelCnt)
			{
				this.PanelType = 0;
			}
			this.FrienMenu.TapStatusChangeButton(this.PanelType);
		}
	}
}
