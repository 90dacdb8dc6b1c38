/*
 * Handles the profile's SNS connect popup for the service given by Profile.isTwitter. TapOkButton
 * shows a confirmation dialog, and closing it runs FinSNSConnect, which posts the friend list.
 * FinPostFriend then refreshes the profile and shows a result dialog whose callback closes the
 * popup. The buttons' colliders are turned off when the flow ends and turned back on by
 * UpdateSNSPopUp.
 */
using UnityEngine;
using System;

public class GoeProfilePopUpSNS : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel MatterLabel;
	public UILabel OkButtonLabel;
	public UILabel CancelButtonLabel;

	public BriterenProfileScene Profile;

	public BoxCollider	OKButton;
	public BoxCollider	ChancelButton;

	/// <summary>
	/// While true, the back key does nothing.
	/// </summary>
	bool		IsSendNetwork
	{
		get;
		set;
	}

	void OnEnable()
    {
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }

	public void UpdateSNSPopUp()
	{
		// Re-enables the colliders that FinPostFriend and TapCancelButton turn off.
		OKButton.enabled = true;
		ChancelButton.enabled = true;
		
        if (Profile.isTwitter)
		{
			TitleLabel.text = GoeDataTableManager.Instance.GetText(4000056);
		}
		else 
		{
			TitleLabel.text = GoeDataTableManager.Instance.GetText(4000054);
		}

		if (Profile.isTwitter)
		{
			MatterLabel.text = GoeDataTableManager.Instance.GetText(4000057);
		} else
		{
			MatterLabel.text = GoeDataTableManager.Instance.GetText(4000055);
		}
	}

	public void TapOkButton()
	{
		CallBack.CallBack CallBack =
			new CallBack.CallBack( ConfirmationCallBack );

		GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.OK,
											   CallBack,
			                                   20000061,
			                                   null );
		
	}

	void ConfirmationCallBack( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();
		
		// The wait circle stays until FinSNSConnect hides it; IsSendNetwork is set after that call
		// returns, so it stays true until TapCancelButton clears it.
		GoePopUpManager.Instance.DrawWaitCircle( true );

		CallBack.NetWorkCallBack CallBack =
			new CallBack.NetWorkCallBack( FinSNSConnect );

		FinSNSConnect( GalreBex.ErrorCode.s_OK );

		IsSendNetwork = true;
	}

	public void TapCancelButton()
	{
		if( GoePopUpManager.Instance.CheckDrawPopUp() == true )
			return;

		if( Profile == null )
			return;

		// Only acts while SNS_CONNECT is the profile's current popup, since the back-key event
		// reaches other screens too.
		if( Profile.GetOldType() != (int)BriterenProfileScene.POPUPTYPE.SNS_CONNECT )
			return;

		GoePopUpManager.Instance.DrawWaitCircle( false );

        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
		
		OKButton.enabled = false;
		ChancelButton.enabled = false;

		Profile.TapPopUpButton( (int)BriterenProfileScene.POPUPTYPE.MY_STATUS );

		IsSendNetwork = false;
	}

	void FinSNSConnect( GalreBex.ErrorCode eCode )
	{
		GoePopUpManager.Instance.DrawWaitCircle( false );

		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			CallBack.NetWorkCallBack CallBack =
				new CallBack.NetWorkCallBack( FinPostFriend );

			if( Profile.isTwitter )
			{
				GalreBexVariable.Instance.PostMutualFollower( CallBack );
			}
			else
			{
				GalreBexVariable.Instance.PostFaceBookFriend( CallBack );
			}
		}

		IsSendNetwork = false;
	}

	void FinPostFriend( GalreBex.ErrorCode eCode )
	{
		if( eCode == GalreBex.ErrorCode.s_OK )
		{
			Profile.SetMyData();
			
			// Message 20000004 for Twitter, 20000005 for Facebook.
			int Message = 20000004;
			
			if(Profile.isTwitter == false)
			{
				Message = 20000005;
			}
			
			CallBack.CallBack CallBack =
				new CallBack.CallBack( OKCallBack );
			
			GoePopUpManager.Instance.CreateDialog( NorvaLix.DialogType.C_OK,
			                                       CallBack,
			                                       Message,
			                                       null );
		}
		else
		{
			// On failure the popup returns to MY_STATUS without a dialog.
			Profile.TapPopUpButton( (int)BriterenProfileScene.POPUPTYPE.MY_STATUS );
		}

		// The colliders are turned off on both outcomes, so the buttons can't start the flow again
		// until UpdateSNSPopUp runs.
		OKButton.enabled = false;
		ChancelButton.enabled = false;
	}

	void OKCallBack( NorvaLix.CallBackType Type )
	{
		GoePopUpManager.Instance.RemoveDialog();

		Profile.CloseSNSCheckPopUp();
	}

	void inputBackButtonEvent()
	{
		if( IsSendNetwork == true )
			return;

		TapCancelButton();
	}
}
