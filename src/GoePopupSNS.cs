/*
 * Drives the popup that adds friends from a social network, choosing Twitter or Facebook texts and
 * requests by AddFriend.isTwitter. OK first asks for confirmation. Closing that dialog shows the
 * wait circle and calls FinSNSConnect directly with s_OK, which hides the circle and posts mutual
 * followers or Facebook friends. A successful post shows a network-specific result dialog that
 * closes the popup when dismissed. A failed post closes the popup at once.
 */
using System;
using UnityEngine;


public class GoePopupSNS : MonoBehaviour
{
	public UILabel TitleLabel;
	
	public UILabel MatterLabel;
	
	public UILabel OkButtonLabel;
	
	public UILabel CancelButtonLabel;
	
	public BriterenAddFriend AddFriend;


	/// <summary>
	/// Title and body texts are chosen separately, both from the same isTwitter flag.
	/// </summary>
	public void UpdateSNSPopUp()
	{
		if (this.AddFriend.isTwitter)
		{
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(4000056);
		}
		else
		{
			this.TitleLabel.text = GoeDataTableManager.Instance.GetText(4000054);
		}
		if (this.AddFriend.isTwitter)
		{
			this.MatterLabel.text = GoeDataTableManager.Instance.GetText(4000057);
		}
		else
		{
			this.MatterLabel.text = GoeDataTableManager.Instance.GetText(4000055);
		}
	}


	public void TapOkButton()
	{
		CallBack.CallBack cb = new CallBack.CallBack(this.ConfirmationCallBack);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000061, null);
	}


	private void ConfirmationCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		GoePopUpManager.Instance.DrawWaitCircle(true);
		CallBack.NetWorkCallBack netWorkCallBack = new CallBack.NetWorkCallBack(this.FinSNSConnect);
		this.FinSNSConnect(GalreBex.ErrorCode.s_OK);
	}


	public void TapCancelButton()
	{
		// Hides the wait circle before closing, so a circle left from the connect step does not
		// outlive the popup.
		GoePopUpManager.Instance.DrawWaitCircle(false);
		this.AddFriend.CloseSNSCheckPopUp();
	}


	private void FinSNSConnect(GalreBex.ErrorCode eCode)
	{
		GoePopUpManager.Instance.DrawWaitCircle(false);
		// Any code other than s_OK leaves the popup open and sends no post.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(this.FinPostFriend);
			if (this.AddFriend.isTwitter)
			{
				GalreBexVariable.Instance.PostMutualFollower(cb);
			}
			else
			{
				GalreBexVariable.Instance.PostFaceBookFriend(cb);
			}
		}
	}


	private void FinPostFriend(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			// Result text 20000004 is used for Twitter and 20000005 for Facebook.
			int num = 20000004;
			if (!this.AddFriend.isTwitter)
			{
				num = 20000005;
			}
			CallBack.CallBack cb = new CallBack.CallBack(this.OKCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, cb, num, null);
		}
		else
		{
			this.AddFriend.CloseSNSCheckPopUp();
		}
	}


	private void OKCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		this.AddFriend.CloseSNSCheckPopUp();
	}
}
