/*
 * Controls the slot screen's overlay visuals: five pay-line sprites that blink during a reach, a
 * frame flash on hits, a prize-move dialog with a scale tween, and a swap between normal and
 * performance backgrounds. Line blinking and the background fade run through iTween value tweens.
 * Their onupdate callbacks are looked up by method name on this GameObject, so those setter
 * methods must keep their names. Init must run first to reset both state flags, and Release hands
 * cleanup to the hit-symbol animation.
 */
using UnityEngine;
using System.Collections;

public class GoeCasinoSlotGUI : MonoBehaviour
{
	public UISprite[] spriteLines;
	public GoeCasinoFrameAnimation animFrameHitFlash;
	public GoeCasinoAnimSymbolHit animSymbolHit;
	public UISprite spriteFrameRoutine;

	// ミドル・ルーレット移動用
	[SerializeField]
	private GameObject dialogMovePrize;
	[SerializeField]
	private TweenScale tweenDialogMovePrize;
	[SerializeField]
	private UILabel labelDialogMovePrize;
	[SerializeField]
	private UILabel labelDialogMovePrizeTitle;
	
	//パチンコ用ルートポイントリスト
	[SerializeField]
	private GameObject objStageList;

	[SerializeField]
	private UISprite[] spriteBG;
	[SerializeField]
	private UISprite[] spritePerformBG;

	private readonly string SPRITE_NAME_TABLE = "slot_table";
	private readonly string SPRITE_NAME_REEL_BACK = "white";

	// ミドル・ルーレット移動ダイアログを開いているか
	public bool IsOpenMovePrizeDialog	{ get; set; }
	public bool IsPerformBG				{ get; set; }

	public void Init()
	{
		animSymbolHit.Init();

		IsOpenMovePrizeDialog = false;
		IsPerformBG = false;
	}
	
	public void Release()
	{
		animSymbolHit.Release();
	}

	public void RefreshUI()
	{
	}

	///// 主に途中表示用 /////
	public void EnableLine(int _index, bool _flag)
	{
		spriteLines[_index].enabled = _flag;
	}

	public void EnableAllLine(bool _flag)
	{
		for(int i = 0;i < spriteLines.Length;i++)
		{
			spriteLines[i].enabled = _flag;
		}
	}

	public void SetAlphaAllLine(float _alpha)
	{
		for(int i = 0;i < spriteLines.Length;i++)
		{
			spriteLines[i].alpha = _alpha;
		}
	}

	/// <summary>
	/// There is one fixed-index setter per line because iTween's onupdate passes only the value.
	/// PlayReachLinePerform builds these names as "SetLineAlpha" plus the index, so only indices 0
	/// to 4 have a matching callback.
	/// </summary>
	private void SetLineAlpha0(float _value)	{ SetLineAlpha(0, _value);	}
	private void SetLineAlpha1(float _value)	{ SetLineAlpha(1, _value);	}
	private void SetLineAlpha2(float _value)	{ SetLineAlpha(2, _value);	}
	private void SetLineAlpha3(float _value)	{ SetLineAlpha(3, _value);	}
	private void SetLineAlpha4(float _value)	{ SetLineAlpha(4, _value);	}
	
	private void SetLineAlpha(int _index, float _value)
	{
		spriteLines[_index].alpha = _value;
	}
	
	public void ReachPerform(int _bitReach, bool _isStart)
	{
		if(_isStart)
		{
			if((_bitReach & 1 << 0) != 0)
			{
				PlayReachLinePerform(0);
			}

			if((_bitReach & 1 << 1) != 0)
			{
				PlayReachLinePerform(1);
			}

			if((_bitReach & 1 << 2) != 0)
			{
				PlayReachLinePerform(2);
			}

			if((_bitReach & 1 << 3) != 0)
			{
				PlayReachLinePerform(3);
			}

			if((_bitReach & 1 << 4) != 0)
			{
				PlayReachLinePerform(4);
			}
		}
		else
		{
			// Stops every iTween on this GameObject, which ends all blinking lines at once, then
			// restores full alpha and hides the lines.
			iTween.Stop(this.gameObject);
			StopReachLinePerform();
		}
	}
	
	public void PlayReachLinePerform(int _index)
	{
		spriteLines[_index].enabled = true;

		string funcName = "SetLineAlpha" + _index;

		// A ping-pong of 0.1 seconds loops the alpha between 0 and 1 until ReachPerform is called
		// with _isStart false.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
											   "to", 1f,
			                                   "easetype", iTween.EaseType.linear,
			                                   "time", 0.1f, 
			                                   "looptype", iTween.LoopType.pingPong,
			                                   "onupdate", funcName));
	}

	public void StopReachLinePerform()
	{
		SetAlphaAllLine(1f);
		EnableAllLine(false);
	}

	public void PlayHitPerform(int _getMedalNum)
	{
		PlayHitFrameFlush();
		animSymbolHit.Play(_getMedalNum);
	}

	public void PlayHitFrameFlush()
	{
		// Stopping by name first lets a new hit restart the flash, so it never runs a second copy
		// alongside the first.
		StopCoroutine("PlayHitFrameFlushCoroutine");
		StartCoroutine("PlayHitFrameFlushCoroutine");
	}

	private IEnumerator PlayHitFrameFlushCoroutine()
	{
		animFrameHitFlash.Play(0);
		// The routine frame stays hidden while the flash animation reports IsPlay and is shown
		// again once it ends.
		spriteFrameRoutine.enabled = false;

		while(animFrameHitFlash.IsPlay)
		{
			yield return 0;
		}

		spriteFrameRoutine.enabled = true;
	}

	public void OpenMovePrizeDialog(int _type)
	{
		if(IsOpenMovePrizeDialog)
		{
			return;
		}

		IsOpenMovePrizeDialog = true;

		dialogMovePrize.SetActive(true);

		// Starts from near-zero scale so the forward tween grows the dialog into view.
		tweenDialogMovePrize.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		tweenDialogMovePrize.Play(true);
		tweenDialogMovePrize.Reset();

		int strID = 0;
		int titleID = 0;

		// Only types 0 and 1 pick text IDs; any other value leaves both at 0 for the lookup.
		switch(_type)
		{
		case 0:
			strID = 20000127;
			titleID = 200001270;
			break;
			
		case 1:
			strID = 20000128;
			titleID = 200001280;
			break;
		}

		labelDialogMovePrize.text = GoeDataTableManager.Instance.GetText(strID);
		labelDialogMovePrizeTitle.text = GoeDataTableManager.Instance.GetText(titleID);
		
		// The stage list stays hidden while the dialog is open and is shown again by
		// CloseMovePrizeDialog.
		objStageList.SetActive(false);
	}

	public void CloseMovePrizeDialog()
	{
		if(!IsOpenMovePrizeDialog)
		{
			return;
		}

		IsOpenMovePrizeDialog = false;

		// The dialog object stays active here; CallBackDialogTweenScaleMovePrize deactivates it
		// only while the open flag is false.
		tweenDialogMovePrize.Play(false);
		tweenDialogMovePrize.Reset();
		
		objStageList.SetActive(true);
	}

	// ダイアログを消す
	private void CallBackDialogTweenScaleMovePrize()
	{
		// Checking the flag keeps a dialog that was opened again from being hidden.
		if(!IsOpenMovePrizeDialog)
		{
			dialogMovePrize.SetActive(false);
		}
	}

	/// <summary>
	/// Runs as a coroutine, so callers must pass it to StartCoroutine. Switching to the performance
	/// background fades those sprites from alpha 0 to 1 over 0.1 seconds, then waits the same time
	/// before hiding the normal sprites, so both sets overlap during the fade. Switching back swaps
	/// them at once.
	/// </summary>
	public IEnumerator SwitchSpriteBG(bool _isPerform)
	{
		if(_isPerform)
		{
			for(int i = 0;i < spritePerformBG.Length;i++)
			{
				spritePerformBG[i].gameObject.SetActive(true);
				spritePerformBG[i].alpha = 0f;
			}

			iTween.ValueTo(gameObject, iTween.Hash("from", 0f,
			                                       "to", 1f,
			                                       "time", 0.1f,
			                                       "easetype", iTween.EaseType.linear,
			                                       "onupdate", "SetAlphaSpriteBlackBG"));

			yield return new WaitForSeconds(0.1f);

			for(int i = 0;i < spriteBG.Length;i++)
			{
				spriteBG[i].gameObject.SetActive(false);
			}
		}
		else
		{
			for(int i = 0;i < spriteBG.Length;i++)
			{
				spriteBG[i].gameObject.SetActive(true);
			}

			for(int i = 0;i < spritePerformBG.Length;i++)
			{
				spritePerformBG[i].gameObject.SetActive(false);
				spritePerformBG[i].alpha = 0f;
			}
		}

		// Set only at the end, so during the 0.1-second fade IsPerformBG still reports the
		// previous value.
		IsPerformBG = _isPerform;
	}

	private void SetAlphaSpriteBlackBG(float _value)
	{
		for(int i = 0;i < spritePerformBG.Length;i++)
		{
			spritePerformBG[i].alpha = _value;
		}
	}
}
