/*
 * Drives the data-takeover form on the login screen. While SetUpdate(true) is on, Update reformats
 * the friend code and passcode labels each frame and enables the run button only for a nine-digit
 * code and a non-empty alphanumeric passcode. Confirming the dialog sends the decoded code and a
 * Triple DES encrypted passcode with its IV to the server; on success, local user data is deleted,
 * the screen fades and the game restarts at the title. OpenDialogFlag, NetworkFlag and the login
 * scene's StopAllTap block back and repeat taps while a dialog or request is pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CallBack;
using GalreBex;
using NorvaLix;

public class GoeTakeoverLogin : MonoBehaviour
{
	public UILabel inputLabelFriendCode;
	public UILabel inputLabelFriendPassCode;
	
	public BoxCollider buttonBoxRun;
	public UILabel labelRun;
	
	public BriterenLoginScene mLoginScene;
	
	public int mSelectSlotIndex;
	
	/// <summary>
	/// Last text the formatters wrote, so they rework a label only after the user edits it.
	/// </summary>
	string oldInputFriendCode = string.Empty;
	string oldInputFriendPassCode = string.Empty;
	
	bool OpenDialogFlag{get; set;}
	bool NetworkFlag{get; set;}
	
	
	/// <summary>
	/// False by default, so Update does nothing until SetUpdate(true).
	/// </summary>
	private bool mUpdate{get; set;}
	

	void Start()
	{
		ActiveRunButton(false);
	}


	public void SetUpdate(bool update)
	{
		mUpdate = update;
	}

	void Update()
	{
		if (!mUpdate)
		{
			return;
		}
		
		UpdateFriendCode();
		UpdateFriendPassCode();
		
		RunButtonUpdate();
	}
	
	void RunButtonUpdate()
	{
		bool val = CheckRun();
		ActiveRunButton(val);
	}
	
	bool CheckRun()
	{
		if (!CheckFriendCode())
		{
			return false;
		}
		if (!CheckFriendPassCode())
		{
			return false;
		}
		return true;
	}

	public bool CanTapBackButton()
	{
		if (GoePopUpManager.Instance.CheckDrawPopUp()) 
		{
			return false;
		}

		if (OpenDialogFlag)
		{
			return false;
		}

		if (NetworkFlag) 
		{
			return false;
		}
		return true;
	}

	bool CheckFriendCode()
	{
		// Group commas added by UpdateFriendCode are stripped first: "123,456,789" becomes nine
		// digits and passes.
		string val = ReplaceComma(inputLabelFriendCode.text);
		
		if (!GoeOtherAPI.IsMatchNumber(val)) 
		{
			return false;
		}
		
		if (val.Length != 9) 
		{
			return false;
		}
		return true;
	}
	
	bool CheckFriendPassCode()
	{
		if (inputLabelFriendPassCode.text.Length == 0) 
		{
			return false;
		}
		if (!GoeOtherAPI.IsMatchAlphanumeric(inputLabelFriendPassCode.text)) 
		{
			return false;
		}
		return true;
	}


	public void UpdateFriendCode()
	{
		string inputVal = inputLabelFriendCode.text;
		
		if (oldInputFriendCode.Equals(inputVal))
		{
			return;
		}
		
		// Non-digits dropped, then anything past nine digits is cut off.
		inputVal = GoeOtherAPI.ExtractsStringOfNumber(inputVal);
		
		if (inputVal.Length == 0)
		{
			inputLabelFriendCode.text = string.Empty;
			return;
		}
		
		if (inputVal.Length > 9)
		{
			inputVal = inputVal.Remove(9);
		}

		// Nine digits at most is 999,999,999, within int range; "123456789" is shown as
		// "123,456,789".
		int val = System.Convert.ToInt32(inputVal);
		inputVal = string.Format("{0:#,##0}", val);
		
		inputLabelFriendCode.text = inputVal;
		oldInputFriendCode = inputVal;
	}

	public void UpdateFriendPassCode()
	{
		string inputVal = inputLabelFriendPassCode.text;
		
		if (oldInputFriendPassCode.Equals(inputLabelFriendPassCode.text))
		{
			return;
		}

		
		if (inputVal.Length == 0)
		{
			inputLabelFriendPassCode.text = string.Empty;
			return;
		}
		
		// Non-alphanumeric characters are dropped.
		inputVal = GoeOtherAPI.ExtractsStringOfAlphanumeric(inputVal);
		
				
		inputLabelFriendPassCode.text = inputVal;
		oldInputFriendPassCode = inputVal;
	}
	
	string ReplaceComma(string text)
	{
		return text.Replace(",", string.Empty);	
	}

	void TapTakeover2() 
	{
		if (mLoginScene.StopAllTap)
		{
			return;
		}
		
		// Set before the dialog opens so further taps are ignored until it is answered.
		mLoginScene.StopAllTap = true;
		
		//引き継ぎを行うと現在データは削除されます。よろしいですか？
		CallBack.CallBack takeoverCallBack = new CallBack.CallBack(DataTakeoverCallBack);
		GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, takeoverCallBack, 20000018, null);

		OpenDialogFlag = true;
	}
	
	void DataTakeoverCallBack(NorvaLix.CallBackType Type)
	{
		if (Type == NorvaLix.CallBackType.YES) 
		{
			// On yes, colliders stay off and NetworkFlag stays set until the response; on no, taps
			// are allowed again.
			SendNetworkTakeoverRun(mSelectSlotIndex);
			mLoginScene.SetLoginAllColliderEnabled(false);
			NetworkFlag = true;
		}
		else 
		{
			mLoginScene.StopAllTap = false;
		}
		
		// The dialog is removed and its flag cleared for either answer.
		GoePopUpManager.Instance.RemoveDialog();
		OpenDialogFlag = false;
	}


	void SendNetworkTakeoverRun(int select_slot_index)
	{
		// Digits are taken from the formatted label and decoded before parsing.
		string friend_code_str = GoeOtherAPI.ExtractsStringOfNumber(inputLabelFriendCode.text);
		friend_code_str = GoeGenericFunction.Instance.DecodeFriendCode(friend_code_str);
		int friendCode = int.Parse(friend_code_str);

		string friendPassCode = inputLabelFriendPassCode.text;
		
		// A fresh IV is made per request and sent with the encrypted passcode.
		string iv = GoeOtherTripleDES.GenerateIV(8);
		friendPassCode = GoeOtherTripleDES.TripleDesEncode(friendPassCode, iv);
		
		GoeUserStatusManager.Instance.SelectSlot = select_slot_index;
		GoeOptionSettings.Instance.SetLastSlot(select_slot_index);

		NetWorkCallBack method = NetworkTakeoverRun;
		GalreBexVariable.Instance.TakeoverRun(friendCode, friendPassCode, iv, method);
	}

	void NetworkTakeoverRun(ErrorCode eCode)
	{
		if (eCode == ErrorCode.s_OK)
		{
			DeleteCharacterDataOfTakeOver();
			GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);

			// Restart runs 1.1 s later, after the blackout starts.
			Invoke("TitleBack",1.1f);
		}
		else
		{
			// Failure restores input so the user can retry.
			mLoginScene.SetLoginAllColliderEnabled(true);
			NetworkFlag = false;
			mLoginScene.StopAllTap = false;
		}
	}

	void TitleBack()
	{
		NetworkFlag = false;
		GoeSceneManager.Instance.GameRestart(true, GoeSceneManager.RestartType.Title);
	}

	public void ActiveRunButton(bool active)
	{
		if (active) 
		{
			buttonBoxRun.enabled = true;
			labelRun.color = Color.white;
		}
		else 
		{
			buttonBoxRun.enabled = false;
			labelRun.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
		}
	}

	#region メインデータ等の削除

	/// <summary>
	/// Delete Takeover到着時にクリアする。
	/// </summary>
	void DeleteCharacterDataOfTakeOver()
	{
		GoeUserStatusManager.Instance.DeleteFriendPassCode();
		GoeUserStatusManager.Instance.SetSelectStageID(101);
		
		GoeUserStatusManager.Instance.DeleteFaceBookData();
		GoeUserStatusManager.Instance.DeleteTwitterData();
		
		GoeUserStatusManager.Instance.DeleteReadInfoID();
		GoeUserStatusManager.Instance.DeleteDeleateInfoID();
		GoeUserStatusManager.Instance.DeleteLastNewsID();

		GoeUserStatusManager.Instance.DeleteNewQuestIDList();
		
		GoeUserStatusManager.Instance.DeleteTechnicalBattleOoenNotice();
		GoeUserStatusManager.Instance.DeleteUltimateBattleOoenNotice();
		GoeUserStatusManager.Instance.DeletePreReviewed();
		
		GoeUserStatusManager.Instance.DeleteTrnasJobEffect();
				
		GoeUserStatusManager.Instance.DeleteFilterSortSettings();

		GoeUserStatusManager.Instance.DeleteCasinoInfo();
		
		GoeUserStatusManager.Instance.DeleteWorldMapHelp();
		GoeUserStatusManager.Instance.DeleteCheckNewAchievementList();
		GoeUserStatusManager.Instance.DeleateTreasureChallengeData();
		GoeUserStatusManager.Instance.DeleateSelectStageIDRank();
		GoeUserStatusManager.Instance.DeleateSelectBattleTutorialData();

		FaceBookLogout();
		TwitterLogout();
	}
	
	void FaceBookLogout()
	{
	}
	void TwitterLogout()
	{
	}
	
	void FinLogout()
	{
	}
	
	#endregion		
}
