/*
 * Fills the player's own status panel from GoeUserStatusManager: name, title text from the title
 * ID, a cleared timestamp, both social account names, and the icon's level and job. The button
 * handlers have empty bodies, so tapping those buttons does nothing here.
 */
using UnityEngine;

public class BriterenMyStatus : GoeFriendListPopUpBase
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

	public GoeFriendList FriendList;

	public void SetMyData()
	{
		this.PlayerName.text = GoeUserStatusManager.Instance.getUserName();
		int titleNameID = GoeUserStatusManager.Instance.GetTitleNameID();
		this.Honor.text = GoeGenericFunction.Instance.GetTitleName(titleNameID);
		this.TimeStamp.text = string.Empty;
		// An empty account name falls back to table text 4000052; Facebook below uses the same
		// fallback.
		if (GoeUserStatusManager.Instance.GetMyTwitterName().Length > 0)
		{
			this.TwitterAccount.text = GoeUserStatusManager.Instance.GetMyTwitterName();
		}
		else
		{
			this.TwitterAccount.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		if (GoeUserStatusManager.Instance.GetMyFaceBookName().Length > 0)
		{
			this.FacebookAccount.text = GoeUserStatusManager.Instance.GetMyFaceBookName();
		}
		else
		{
			this.FacebookAccount.text = GoeDataTableManager.Instance.GetText(4000052);
		}
		// Level is set before the job, both from the current user status.
		this.Icon.SetLevel(GoeUserStatusManager.Instance.GetLevel());
		this.Icon.SetIconJob(GoeUserStatusManager.Instance.GetJobID(), false);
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
