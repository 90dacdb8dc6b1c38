using UnityEngine;

/// <summary>
/// Shows the player's own profile. The tap handlers do nothing.
/// </summary>
public class BriterenMyStatus : BriterenFriendListPopUpBase
{
	public NorvaLixRouletteIcon Icon;

	public UILabel TitleLabel;

	public UILabel BackButtonLabel;

	public UILabel Honor;

	public UILabel PlayerName;

	public UILabel TimeStamp;

	public UILabel TwitterAccount;

	public UILabel FacebookAccount;

	public UILabel HornorButtonLabel;

	public UILabel FacebookButtonLabel;

	public UILabel FacebookButtonLabel2;

	public UILabel TwitterButtonLabel;

	public UILabel TwitterButtonLabel2;

	public BriterenFriendList FriendList;

	/// <summary>
	/// Must run after the user status is loaded. An empty Twitter or Facebook name shows the "not
	/// linked" text 4000052 in its place.
	/// </summary>
	public void SetMyData()
	{
		this.PlayerName.text = BriterenUserStatusManager.Instance.getUserName();
		int titleNameID = BriterenUserStatusManager.Instance.GetTitleNameID();
		this.Honor.text = BriterenGenericFunction.Instance.GetTitleName(titleNameID);
		// The time stamp is always blank on this screen.
		this.TimeStamp.text = string.Empty;
		if (BriterenUserStatusManager.Instance.GetMyTwitterName().Length > 0)
		{
			this.TwitterAccount.text = BriterenUserStatusManager.Instance.GetMyTwitterName();
		}
		else
		{
			this.TwitterAccount.text = BriterenDataTableManager.Instance.GetText(4000052);
		}
		if (BriterenUserStatusManager.Instance.GetMyFaceBookName().Length > 0)
		{
			this.FacebookAccount.text = BriterenUserStatusManager.Instance.GetMyFaceBookName();
		}
		else
		{
			this.FacebookAccount.text = BriterenDataTableManager.Instance.GetText(4000052);
		}
		this.Icon.SetLevel(BriterenUserStatusManager.Instance.GetLevel());
		this.Icon.SetIconJob(BriterenUserStatusManager.Instance.GetJobID(), false);
	}

	public void TapPopUpButton()
	{
	}

	public void TapBackButton()
	{
	}

	public void TapHornorButton()
	{
	}

	public void TapFacebookButton()
	{
	}

	public void TapTwitterButton()
	{
	}
}
