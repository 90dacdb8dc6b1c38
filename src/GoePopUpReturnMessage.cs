/*
 * Handles a reply message to a friend. SetSendMessage sets the recipient and clears the text,
 * TapOkButton checks the length and posts it, and a successful post shows a confirmation whose
 * callback closes the popup through InfoList.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class GoePopUpReturnMessage : MonoBehaviour
{
	public UILabel Name;
	public UILabel Message;
	public GoeInfoList InfoList;
	private int FriendCode;

	public void SetSendMessage(string UserName, int friendCD)
	{
		this.FriendCode = friendCD;
		this.Name.text = UserName;
		this.Message.text = string.Empty;
	}

	public void TapOkButton()
	{
		// Each character counts as its UTF-8 byte size capped at 2, so ASCII counts 1 and other
		// characters count 2. For example, "ab" followed by two 3-byte characters counts
		// 1+1+2+2=6. The limit of 320 allows 320 ASCII or 160 wide characters.
		Encoding encoding = Encoding.GetEncoding("utf-8");
		string message = this.Message.text;
		int size = 0;
		for (int i = 0; i < message.Length; i++)
		{
			string s = message.Substring(i, 1);
			int charSize = encoding.GetByteCount(s);
			if (charSize > 2)
			{
				charSize = 2;
			}
			size += charSize;
		}
		// An empty or too-long message shows dialog 20000019 and posts nothing.
		if (size <= 0 || size > 320)
		{
			CallBack.CallBack callBack = new CallBack.CallBack(this.ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000019, null);
			return;
		}
		CallBack.NetWorkCallBack callBack2 = new CallBack.NetWorkCallBack(this.FinPostMessage);
		GalreBexVariable.Instance.PostFriendMessage(this.Message.text, this.FriendCode.ToString(), callBack2);
	}

	private void ErrorCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	private void FinPostMessage(GalreBex.ErrorCode eCode)
	{
		// Only s_OK shows the confirmation; other codes leave the popup open.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			CallBack.CallBack callBack = new CallBack.CallBack(this.FinPosCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.C_OK, callBack, 20000020, null);
		}
	}

	private void FinPosCallBack(NorvaLix.CallBackType Type)
	{
		// The dialog is removed before the popup is closed.
		GoePopUpManager.Instance.RemoveDialog();
		this.InfoList.EraseReturnMessage();
	}

	public void TapCancelButton()
	{
		this.InfoList.EraseReturnMessage();
	}
}
