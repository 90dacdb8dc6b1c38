/*
 * Shows the player's own friend code and searches for another player by a typed code. The own code
 * is shuffled and shown with group separators. A search entry must be exactly 9 characters, is
 * decoded, and is rejected if it equals the player's own code; otherwise the server search runs.
 * Update redraws the typed text into DrawLabel with commas on every frame.
 */
using System;
using UnityEngine;

public class GoeIDSearch : MonoBehaviour
{
	public UILabel TitleLabel;
	
	public UILabel BackButtonLabel;
	
	public UILabel YourIDTitleLabel;
	
	public UILabel YourID;
	
	public UILabel SearchIDTitleLabel;
	
	public UILabel SearchID;
	
	public UILabel SearchButtonLabel;
	
	public UILabel ReviewButtonLabel;
	
	public UILabel DrawLabel;
	
	public BriterenAddFriend AddFriend;
	
	public BoxCollider[] bCollider;
	
	private void Awake()
	{
		// Colliders stay off until SetIDSearch enables them.
		this.UpdateCollider(false);
	}
	
	public void SetIDSearch()
	{
		int friendCode = GoeUserStatusManager.Instance.GetFriendCode();
		string text = GoeGenericFunction.Instance.ShuffleFriendCode(friendCode.ToString());
		this.YourID.text = string.Format("{0:#,0}", int.Parse(text));
		this.SearchID.text = string.Empty;
		this.DrawLabel.text = string.Empty;
		this.UpdateCollider(true);
	}
	
	public void TapSearchButton()
	{
		CallBack.CallBack callBack = new CallBack.CallBack(this.ErrorCallBack);
		// The entry length must be exactly 9; error dialogs close through ErrorCallBack.
		if (this.SearchID.text.Length < 9 || this.SearchID.text.Length > 9)
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000014, null);
			return;
		}
		string text = GoeGenericFunction.Instance.DecodeFriendCode(this.SearchID.text);
		GoeDynamicStatusManager.Instance.SearchFriendCode = int.Parse(text);
		if (GoeDynamicStatusManager.Instance.SearchFriendCode == GoeUserStatusManager.Instance.GetFriendCode())
		{
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callBack, 20000015, null);
			return;
		}
		CallBack.NetWorkCallBack callBack2 = new CallBack.NetWorkCallBack(this.FinCheckFriendCode);
		GalreBexVariable.Instance.SearchFriendcd(int.Parse(text), callBack2);
	}
	
	private void ErrorCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}
	
	private void FinCheckFriendCode(GalreBex.ErrorCode eCode)
	{
		// The result popup appears only on s_OK with SearchResult 1.
		if (eCode == GalreBex.ErrorCode.s_OK && GoeDynamicStatusManager.Instance.SearchResult == 1)
		{
			this.AddFriend.DrawIDResultPopUp();
		}
	}
	
	public void UpdateCollider(bool _state)
	{
		for (int i = 0; i < this.bCollider.Length; i++)
		{
			this.bCollider[i].enabled = _state;
		}
	}
	
	private void Update()
	{
		string text = this.SearchID.text.Replace("|", string.Empty);
		text = GoeOtherAPI.ExtractsStringOfNumber(text);
		// Commas go in from the left after every three digits, with the index stepping by 4 to
		// account for each comma added. Example: 1234567 becomes 123,456,7.
		if (text.Length >= 4)
		{
			for (int i = 3; i < text.Length; i += 4)
			{
				text = text.Insert(i, ",");
			}
		}
		// The caret character stripped above is put back at the end.
		if (this.SearchID.text.IndexOf("|") != -1)
		{
			text += "|";
		}
		this.DrawLabel.text = text;
	}
	
	public void TapReviewButton()
	{
	}
}
