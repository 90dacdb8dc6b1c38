/*
 * Drives a deck-rename panel: on start it shows the current deck name, sets the party scene's
 * rename flag and opens a mask. Each frame it trims input to 15 characters. The back button closes
 * the panel; OK saves the name if it passes the NG-word check and the length check. Closing clears
 * the flag and destroys the object once the tween ends.
 */
using UnityEngine;
using Goe;
using System;

public class GoeDeckNameChange : MonoBehaviour
{
	public BriterenProfileScene Profile;						//	プロフィールレーベル用
	public GoePartyDeck PartyDeck;
	public UILabel labelName;
	public UIInput InputName;
	public UITweener tweenPosition;
	public GoeMaskAnimation ma;
	
	private string ChangeName { get; set; }
	/// <summary>
	/// Holds the last trimmed text written back, so Update skips input that is unchanged since
	/// then.
	/// </summary>
	private string textBk = string.Empty;
	
	void OnEnable()
	{
		BriterenInputManager.inputBackButtonEvent += TapBackButton;
	}
	
	void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= TapBackButton;
	}
	
	// Use this for initialization
	void Start ()
	{
		labelName.text = PartyDeck.GetDeckName();
		textBk = labelName.text;
		PartyDeck.PartyScene.nameChangeFlg = true;
		GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
	}
	
	void Update()
	{
		string work = InputName.text;
		if(textBk != work){
			int len = work.Length;
			// For example, an 18-character entry is cut to its first 15 and written back to the
			// input.
			if(15 < len){
				work = work.Substring(0,15);
				textBk = work;
				InputName.text = work;
			}
		}
	}
	
	private void TapBackButton()
	{
		// The flag is cleared by EndProcess, so further back presses after closing do nothing.
		if(!PartyDeck.PartyScene.nameChangeFlg)
			return;
		if(GoePopUpManager.Instance.CheckDrawPopUp())
			return;
		
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f ,1.0f);
		EndProcess();
	}
	
	private void inputBackButtonEvent()
	{
		TapBackButton();
	}
	
	
	private void DestroyThisObject()
	{
		Destroy(this.gameObject);
	}
	
	private void TapNameChangeOK()
	{
		if(!PartyDeck.PartyScene.nameChangeFlg)
			return;
		string str = labelName.text;
		// A flagged name opens dialog 20000056, whose callback only removes it, so the panel stays
		// open.
		if( GoeGenericFunction.Instance.NGWordCheck(str) ) {
			CallBack.CallBack callback = new CallBack.CallBack(ErrorCallBack);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, callback, 20000056, null);
		} else {
			int len = str.Length;
			// An empty or overlong name is ignored.
			if(len > 0 && len <= 15){
				ChangeName = labelName.text;
				PartyDeck.SetDeckName(ChangeName);
				// デッキ名変更画面を終了
				EndProcess();
			}
		}
	}
	
	private void EndProcess()
	{
		GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		tweenPosition.Play(false);
		// Destruction waits for the reverse tween so the slide-out can finish.
		Invoke("DestroyThisObject", tweenPosition.duration);
		PartyDeck.PartyScene.nameChangeFlg = false;
	}
	
	private void ErrorCallBack(NorvaLix.CallBackType Type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}
	
}
