using System;
using System.Text;
using UnityEngine;


public class GoePopupSendMessage : GoeFriendListPopUpBase
{
	public UILabel Name;
	
	public UILabel Message;
	
	public UILabel TemplateLabel;
	
	public UILabel OkButtonLabel;
	
	public UILabel CancelButtonLabel;
	
	public GoeFriendList FriendList;
	
	private GoeFriendStatusClass.FriendStatusStr Data;
	
	private bool isPost = false;


	public void SetSendMessage(GoeFriendStatusClass.FriendStatusStr Str)
	{
		this.Data = Str;
		this.Name.text = Str.UserName;
		this.Message.text = string.Empty;
	}


	/// <summary>
	/// isPost stops a second send while one is in flight; it is reset after the success dialog
	/// is closed, or when the send does not succeed.
	/// </summary>
	public void TapOkButton()
	{
		if (this.isPost)
		{
			return;
		}
		Encoding encoding = Encoding.GetEncoding("utf-8");
		string text = this.Message.text;
		int num = 0;
		// Every character counts as 1 or 2 units (UTF-8 byte count capped at 2), so "ab" is 2 and
		// two kana are 4; the limit is 320 units.
		for (int i = 0; i < text.Length; i++)
		{
			string @string = text.Substring(i, 1);
			int byteCount = encoding.GetByteCount(@string);
			if (byteCount > 2)
			{
				byteCount = 2;
			}
			num += byteCount;
		}
		// An empty message (0 units) is rejected just like one that is too long.
		if (num <= 0 || num > 320)
		{
			CallBack.CallBack cb = new CallBack.CallBack(this.ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 20000019, null);
		}
		else
		{
			this.isPost = true;
			CallBack.NetWorkCallBack cb2 = new CallBack.NetWorkCallBack(this.FinPostMessage);
			GalreBexVariable.Instance.PostFriendMessage(this.Message.text, this.Data.FriendCode, cb2);
		}
	}


	private void ErrorCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}


	/// <summary>
	/// Only s_OK shows the result dialog; any other code clears isPost so the message can be sent again.
	/// </summary>
	private void FinPostMessage(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.CallBack cb = new CallBack.CallBack(this.FinPosCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, cb, 20000020, null);
		}
		else
		{
			this.isPost = false;
		}
	}


	private void FinPosCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
		this.isPost = false;
		this.FriendList.TapBackButton(1);
	}


	public void TapCancelButton()
	{
		this.FriendList.TapBackButton(1);
	}
}
