/*
 * Drives the casino's shared on-screen bar: the medal count, the rate, bet and cost labels, a
 * stamina gauge with its recovery countdown, the start button's auto and flash states, and
 * hold-to-repeat plus and minus bet buttons. Init must run first. It sets isInit and
 * IsStaminaUpdateWait so that Update polls stamina recovery every frame against the casinoInfo
 * shared through GoeDynamicStatusManager, and RefreshUI pushes the current values into the
 * widgets. Release stops that polling. The bet itself is changed by actions handed in through
 * SetButtonAction; this class only times their repeats and cancels the hold once the bet reaches
 * its bound.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カジノ共通UIのGUIクラス
/// </summary>
public class BriterenCasinoCommonGUI : MonoBehaviour
{
	// カジノ情報
	private GoeCasinoInfo CInfo { get { return GoeDynamicStatusManager.Instance.casinoInfo; } }

	// スタミナ更新待ち
	public bool IsStaminaUpdateWait { get; set; }


	//=================================================================================
	// Medal
	//=================================================================================
	// メダル数
	[SerializeField]
	private GoeNumberAnimationGUI labelMedal = null;


	//=================================================================================
	// Button
	//=================================================================================
	// 現行画像
	[SerializeField]
	private UISprite spriteRateButton = null;

	// プレートレート画像
	[SerializeField]
	private GoeImageChangeButtonSprite imageChangeRateButton = null;

	// プレートレート数字
	[SerializeField]
	private UILabel labelRate = null;

	// ベット数
	[SerializeField]
	private UILabel labelBet = null;

	// コストラベル
	[SerializeField]
	private UILabel labelCost = null;

	//=================================================================================
	// Tween
	//=================================================================================
	// メダル数
	[SerializeField]
	private TweenScale tweenMedal = null;


	//=================================================================================
	// Stamina
	//=================================================================================
	// スタミナ
	[SerializeField]
	private UILabel labelStamina = null;

	// スタミナ回復時間
	[SerializeField]
	private UILabel labelStaminaRecoveryTime = null;

	// スタミナ回復時間非表示用オブジェクト
	[SerializeField]
	private GameObject objStaminaRecoveryTime = null;

	// スタミナ
	[SerializeField]
	private UIFilledSprite fillStamina = null;

	// スタミナ回復時間（秒）
	private int oldSetRecoverySecond = -1;


	/// <summary>
	/// Fill amount the gauge starts from; AnimStaminaFill reads it as the start of its lerp.
	/// </summary>
	private float startFillAmount;

	/// <summary>
	/// Fill ratio the gauge animation ends on; AnimStaminaFill assigns it exactly on its last
	/// frame.
	/// </summary>
	private float targetFillAmount;


	//=================================================================================
	// SlotStart
	//=================================================================================
	// Start画像
	[SerializeField]
	private UISprite spriteMainButton = null;

	// StartFlush画像
	[SerializeField]
	private UISprite spriteMainButtonFlush = null;

	// Startコライダー
	[SerializeField]
	private BoxCollider boxMainButton = null;

	// Startラベル
	[SerializeField]
	private UILabel labelMainButton = null;

	// Start画像切り替え
	[SerializeField]
	private GoeCasinoImageChangeMainButton imageChangeMainButton = null;

	// オートラベルフラッシュアニメーション
	[SerializeField]
	private GoeCasinoFrameAnimation animAutoLabelFlush = null;


	/// <summary>
	/// Auto label object; PerformFreeGameEndCoroutine pulses its scale together with the start
	/// button.
	/// </summary>
	[SerializeField]
	private GameObject objAutoLabel = null;

	/// <summary>
	/// Flashing auto label object, also scaled by PerformFreeGameEndCoroutine.
	/// </summary>
	[SerializeField]
	private GameObject objAutoLabelFlash = null;


	//=================================================================================
	// PlusButton
	//=================================================================================
	// Plus画像
	[SerializeField]
	private UISprite spritePlusButton = null;

	// Minus画像
	[SerializeField]
	private UISprite spriteMinusButton = null;

	// Plusボタン
	[SerializeField]
	private BriterenCasinoButtonHoldPress holdPlusButton = null;

	// Minusボタン
	[SerializeField]
	private BriterenCasinoButtonHoldPress holdMinusButton = null;


	// システムボタン(save.historyなど)
	[SerializeField]
	private BoxCollider[] boxButtons = null;


	// スタミナ演出中か
	private bool isStaminaAnim = false;

	// 初期化済みか
	private bool isInit = false;

	// 自動回転中か
	private bool isAuto = false;



	// プラスボタン押下時アクション
	private Action tapPlusButtonAction;

	// マイナスボタン押下時アクション
	private Action tapMinusButtonAction;


	// プラスボタン押下中か
	private bool isPlusTap = false;

	// プラスボタン押下時入力可能時間
	private float startPlusTapTime = 0.0f;


	// マイナスボタン押下中か
	private bool isMinusTap = false;

	// マイナスボタン押下時入力可能時間
	private float startMinusTapTime = 0.0f;
	

	//=================================================================================
	// 基本関数
	//=================================================================================
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		// Clearing the cached second means the next countdown value other than -1 is written to
		// the label, not skipped as unchanged.
		isStaminaAnim = false;
		oldSetRecoverySecond = -1;

		// Update does nothing until this is set.
		isInit = true;
		isAuto = false;
		// UpdateRecoveryStamina and RefreshStaminaUI both return early while this is false, so it
		// must be set before the RefreshUI call below.
		IsStaminaUpdateWait = true;

		// Clears any hold left over from an earlier session, so the next press counts as a fresh
		// tap and fires at once.
		isPlusTap = false;
		isMinusTap = false;

		// UI更新処理
		RefreshUI();
	}

	/// <summary>
	/// リソースを開放
	/// </summary>
	public void Release()
	{
		// Clearing both flags stops per-frame stamina polling and makes RefreshStaminaUI a no-op.
		isInit = false;
		IsStaminaUpdateWait = false;
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		if(!isInit)
		{
			return;
		}

		// This is the only per-frame work, and it runs only between Init and Release.
		UpdateRecoveryStamina();
	}

	/// <summary>
	/// スタミナ回復の更新
	/// </summary>
	private void UpdateRecoveryStamina()
	{
		// Calls to Release, or direct writes to the public property, switch recovery off here.
		if(!IsStaminaUpdateWait)
		{
			return;
		}

		// At full stamina neither branch runs, so the countdown label keeps its last text;
		// RefreshStaminaUI hides it instead.
		if(!CInfo.IsMaxStamina())
		{
			// スタミナ回復タイミング確認
			if(CInfo.IsStaminaRecoveryTime())
			{
				// Once the recovery moment is reached, stamina is raised through CInfo and the
				// whole bar is redrawn. That redraw animates the gauge and restarts or hides the
				// countdown.
				CInfo.RecoveryStamina();

				// 表示
				RefreshUI();
			}
			else
			{
				// Runs every frame, but SetStaminaRecoveryTime rewrites the text only when the
				// remaining whole seconds change.
				SetStaminaRecoveryTime(CInfo.GetStaminaTimeUntilRecovery());
			}
		}
	}


	//=================================================================================
	// UI関数
	//=================================================================================
	/// <summary>
	/// UI更新処理
	/// </summary>
	public void RefreshUI()
	{
		// メダル
		SetMedalLabel(GoeUserStatusManager.Instance.GetCasinoMedal(), false, false);

		// スタミナ
		SetStaminaValue(CInfo.stamina, CInfo.maxStamina, true);

		// コスト
		SetCostLabel(CInfo.slotCP);

		// スタミナの更新
		RefreshStaminaUI();
	}

	/// <summary>
	/// スタミナUI更新処理
	/// </summary>
	public void RefreshStaminaUI()
	{
		if(!IsStaminaUpdateWait)
		{
			return;
		}

		// マックスなら
		if(CInfo.IsMaxStamina())
		{
			// At full stamina the countdown object is hidden and CInfo.DeleateOtherNotification is
			// called.
			EnableStaminaRecoveryTime(false);
			CInfo.DeleateOtherNotification();
		}
		// マックスでなければ
		else
		{
			// Below the maximum, the countdown is shown and filled in straight away rather than
			// waiting for the next Update.
			EnableStaminaRecoveryTime(true);
			SetStaminaRecoveryTime(CInfo.GetStaminaTimeUntilRecovery());
		}
	}

	/// <summary>
	/// メダル数セット
	/// </summary>
	public void SetMedalLabel(long _num, bool _isAnim, bool _isAdd)
	{
		// オブジェクトが存在しなければ
		if(labelMedal == null)
		{
			// Without a medal label the tween below is skipped as well.
			return;
		}

		// アニメーション有りなら
		if(_isAnim)
		{
			// The animated path uses the label's SetNumberAnime1; _isAdd only adds the scale pulse
			// on top.
			labelMedal.SetNumberAnime1(_num, true);

			// 増加するアニメーションの時は
			if(_isAdd)
			{
				// Plays the scale tween forward from its start; TweenEndSetMedalLabel plays it
				// back 0.3 seconds later through Invoke.
				tweenMedal.Play(true);
				tweenMedal.Reset();

				// The string has to match the method name exactly, because Invoke finds the method
				// by name.
				Invoke("TweenEndSetMedalLabel", 0.3f);
			}
		}
		// アニメーション無しなら
		else
		{
			labelMedal.SetNumber(_num, true);
		}
	}

	/// <summary>
	/// Tweenを戻して終了
	/// </summary>
	public void TweenEndSetMedalLabel()
	{
		// Plays the medal tween backwards, returning the label to its resting scale.
		tweenMedal.Play(false);
		tweenMedal.Reset();
	}

	/// <summary>
	/// レートボタン画像セット
	/// </summary>
	public void SetRateSprite(int _index)
	{
		// The sprite names are 1-based while _index is 0-based, so index 0 gives "rate_button_on1"
		// and "rate_button_off1".
		int index = _index + 1;

		string on = "rate_button_on" + index;
		string off = "rate_button_off" + index;

		// Shows the off image now and hands both names to imageChangeRateButton for its own
		// switching.
		spriteRateButton.spriteName = off;
		imageChangeRateButton.onName = on;
		imageChangeRateButton.offName = off;
	}

	/// <summary>
	/// レート数セット
	/// </summary>
	public void SetRateLabel(int _num)
	{
		labelRate.text = _num.ToString();
	}

	/// <summary>
	/// ベット数セット
	/// </summary>
	public void SetBetLabel(int _num)
	{
		// A _num of 0 is written as-is; the colour check below only compares against CInfo.maxBet.
		labelBet.text = _num.ToString();

		// 最大以上なら
		if(CInfo.maxBet <= _num)
		{
			// With maxBet 10, a _num of 10 or more turns the label red and 9 leaves it white.
			labelBet.color = Color.red;
		}
		else
		{
			labelBet.color = Color.white;
		}
	}

	/// <summary>
	/// システムボタンボックスコライダーの有効化
	/// </summary>
	public void EnableSystemButton(bool _flag)
	{
		// Switches every collider in boxButtons together; the array has to be assigned in the
		// inspector.
		for(int i = 0; i < boxButtons.Length; i++)
		{
			boxButtons[i].enabled = _flag;
		}
	}

	/// <summary>
	/// スタートボタンボックスコライダーの判定取得
	/// </summary>
	public bool GetEnableMainButton()
	{
		// Reports only the collider state, not whether the flash or the sprite image is on.
		return boxMainButton.enabled;
	}

	/// <summary>
	/// スタートボタンボックスコライダーの有効化
	/// </summary>
	public void EnableMainButton(bool _flag)
	{
		// The collider decides whether the start button takes taps; the flash and the image only
		// follow it.
		boxMainButton.enabled = _flag;

		// MainButtonFlash有効化
		if(spriteMainButtonFlush != null)
		{
			// 自動回転中なら
			if(isAuto)
			{
				// During auto spin the flash stays off whatever _flag is, so it never shows while
				// spinning automatically.
				spriteMainButtonFlush.enabled = false;
			}
			else
			{
				spriteMainButtonFlush.enabled = _flag;
			}
		}

		// Lets the image changer swap its sprite to match the enabled state.
		if(imageChangeMainButton != null)
		{
			imageChangeMainButton.EnableMainButtonSprite(_flag);
		}
	}

	/// <summary>
	/// 画像切り替えタイプをセットする
	/// </summary>
	/// <param name="_infoType"></param>
	private void SetMainButtonInfoType(MAIN_BUTTON_INFO_TYPE _infoType)
	{
		// Forwards the mode to the image changer, which PerformFreeGameEndCoroutine later reads
		// back with GetInfoType.
		if(imageChangeMainButton != null)
		{
			imageChangeMainButton.ChangeInfoType(_infoType);
		}
	}

	/// <summary>
	/// スタートボタン処理
	/// </summary>
	public void ModeAutoButton(bool _auto)
	{
		// 自動回転ON
		if(_auto)
		{
			// Auto on shows the stop image with its label and starts the auto label's frame
			// animation from frame 0.
			SetMainButtonInfoType(MAIN_BUTTON_INFO_TYPE.MBIT_STOP);
			SetMainButtonLabel(false);

			// The object is activated before Play so that the animation runs on an active object.
			animAutoLabelFlush.gameObject.SetActive(true);
			animAutoLabelFlush.Play(0);
		}
		// 自動回転OFF
		else
		{
			SetMainButtonInfoType(MAIN_BUTTON_INFO_TYPE.MBIT_START);
			SetMainButtonLabel(true);
			
			animAutoLabelFlush.gameObject.SetActive(false);
		}

		// Stored only after the visuals change; EnableMainButton reads it to keep the flash off
		// during auto spin.
		isAuto = _auto;
	}

	/// <summary>
	/// メインボタンラベルをセットする
	/// </summary>
	private void SetMainButtonLabel(bool _isStart)
	{
		// Picks a text table ID for the start or the stop caption, and GetText returns the string
		// to display.
		int Id = 0;
		if(_isStart)
		{
			Id = 2021207;
		}
		else
		{
			Id = 2021219;
		}

		labelMainButton.text = GoeDataTableManager.Instance.GetText(Id);
	}

	/// <summary>
	/// コストラベルセット
	/// </summary>
	public void SetCostLabel(int _value)
	{
		// A missing cost label is skipped quietly, because RefreshUI calls this on every refresh.
		if(labelCost == null)
		{
			return;
		}

		// Appends the suffix text from the table to the number, so 5 gives "5" followed by that
		// text.
		labelCost.text = (_value + GoeDataTableManager.Instance.GetText(2021201));
	}


	//=================================================================================
	// BaseValue関数
	//=================================================================================
	/// <summary>
	/// スタミナ現行値を設定
	/// </summary>
	public void SetStaminaValue(int _nowValue, int _maxValue, bool _animation)
	{
		// Both widgets are required; if either is missing, neither the text nor the gauge changes.
		if(labelStamina == null || fillStamina == null)
		{
			return;
		}

		// テキスト表示
		labelStamina.text = (_nowValue + "/" + _maxValue);

		// 割合（最大1）
		float value = _nowValue / (float)_maxValue;

		// スタミナフィル
		if(_animation)
		{
			// 現行値を取得
			startFillAmount = fillStamina.fillAmount;

			// 目標値をセット
			targetFillAmount = value;

			// スタミナアニメーションが残っている可能性があるので
			StopCoroutine("AnimStaminaFill");
			// Started by name so that the StopCoroutine call before it can find it and cancel a
			// fill that is still running.
			StartCoroutine("AnimStaminaFill");
		}
		else
		{
			// Without animation the gauge jumps, and startFillAmount and targetFillAmount are left
			// as they were.
			fillStamina.fillAmount = value;
		}
	}

	/// <summary>
	/// 徐々にゲージを伸ばすアニメーション
	/// </summary>
	/// <returns></returns>
	private IEnumerator AnimStaminaFill()
	{
		// ゲージ切り替え速度
		// コメント：ほぼ固定値だが、処理の流れ上、変数に保持する
		float changeTime = 0.3f;

		// 経過時間
		float animTime = Time.time + changeTime;

		// Runs once per frame until the deadline passes; the deadline is 0.3 seconds after the
		// start.
		while(true)
		{
			// The last frame assigns the exact target, so a frame that overshoots the deadline
			// cannot leave a partial fill.
			if(animTime <= Time.time)
			{
				// ループ終了時にtargetValueを代入する
				fillStamina.fillAmount = targetFillAmount;
				break;
			}
			else
			{
				// t is the elapsed fraction of the animation. With 0.15 of the 0.3 seconds left, t
				// = 1 - 0.5 = 0.5, giving the midpoint between start and target.
				float t = 1 - ((animTime - Time.time) / changeTime);

				float fillAmount = Mathf.Lerp(startFillAmount, targetFillAmount, t);
				fillStamina.fillAmount = fillAmount;
			}

			// Yields one frame between steps.
			yield return 0;
		}
	}

	/// <summary>
	/// スタミナ回復時間表示を有効化
	/// </summary>
	public void EnableStaminaRecoveryTime(bool _flag)
	{
		// A missing countdown object is skipped.
		if(objStaminaRecoveryTime == null)
		{
			return;
		}

		// Hiding the parent object hides the countdown label with it.
		objStaminaRecoveryTime.SetActive(_flag);
	}

	/// <summary>
	/// スタミナ回復時間をセット
	/// </summary>
	public void SetStaminaRecoveryTime(int _second)
	{
		// Without a label there is nothing to write, and the cache stays unchanged.
		if(labelStaminaRecoveryTime == null)
		{
			return;
		}

		// 前回とスタミナ回復時間の秒数が同じなら何もしない
		if(oldSetRecoverySecond == _second)
		{
			// Update calls this every frame, so the label changes only when the second count does.
			return;
		}

		// 分
		int min = _second / 60;
		// 秒
		int sec = _second % 60;

		// Minutes are left unpadded and seconds padded to two digits, so 125 seconds gives 2 and 5
		// and reads "2:05".
		labelStaminaRecoveryTime.text = String.Format("{0}:{1:D2}", min, sec);

		// Cached so that the guard above can skip the same value on later frames.
		oldSetRecoverySecond = _second;
	}

	/// <summary>
	/// フリーゲーム後のMainButtonFlush点灯
	/// </summary>
	private void JudgeFreeGameEndFlushEnable(MAIN_BUTTON_INFO_TYPE infoType)
	{
		// The flash is only lit back up when the button has returned to the start image; the stop
		// image leaves it as it was.
		if(infoType == MAIN_BUTTON_INFO_TYPE.MBIT_START)
		{
			if(spriteMainButtonFlush != null)
			{
				spriteMainButtonFlush.enabled = true;
			}
		}
	}


	//=================================================================================
	// Coroutine関数
	//=================================================================================
	/// <summary>
	/// メインボタンをスケール変更しながら戻す
	/// </summary>
	public IEnumerator PerformFreeGameEndCoroutine()
	{
		// Without an image changer, the sprite swap and the flash check are skipped, but the scale
		// pulse below still runs.
		if(imageChangeMainButton != null)
		{
			imageChangeMainButton.EnableMainButtonSprite(true);

			// 画像の切り替えのタイミングにMainButtonFlushの点灯をする必要があるため
			MAIN_BUTTON_INFO_TYPE infoType = imageChangeMainButton.GetInfoType();
			// The flash has to light when the image switches, so it is decided from the mode the
			// changer holds now.
			JudgeFreeGameEndFlushEnable(infoType);
		}

		// スケールの初期値を取得
		Vector3 scaleMB  = spriteMainButton.transform.localScale;
		// The original scales are captured first so they can be restored exactly at the end.
		Vector3 scaleMBF = spriteMainButtonFlush.transform.localScale;
		Vector3 scaleBL  = labelMainButton.transform.localScale;
		Vector3 scaleAL  = objAutoLabel.transform.localScale;
		Vector3 scaleALF = objAutoLabelFlash.transform.localScale;

		// 拡大後のスケールを作る
		Vector2 targetMB  = new Vector2(scaleMB.x * 1.2f, scaleMB.y * 1.2f);
		// The flash grows by 1.3x while the other elements grow by 1.2x; a scale of 1 goes to 1.2
		// and 1.3.
		Vector2 targetMBF = new Vector2(scaleMBF.x * 1.3f, scaleMBF.y * 1.3f);
		Vector2 targetBL  = new Vector2(scaleBL.x * 1.2f, scaleBL.y * 1.2f);
		Vector2 targetAL  = new Vector2(scaleAL.x * 1.2f, scaleAL.y * 1.2f);
		Vector2 targetALF = new Vector2(scaleALF.x * 1.2f, scaleALF.y * 1.2f);

		// MainButton拡大
		iTween.ScaleTo(spriteMainButton.gameObject, iTween.Hash(
			"x", targetMB.x,
			"y", targetMB.y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));

		// MainButtonFlush拡大
		iTween.ScaleTo(spriteMainButtonFlush.gameObject, iTween.Hash(
			"x", targetMBF.x,
			"y", targetMBF.y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));

		// Label拡大
		iTween.ScaleTo(labelMainButton.gameObject, iTween.Hash(
			"x", targetBL.x,
			"y", targetBL.y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));

		// AutoLabel拡大
		iTween.ScaleTo(objAutoLabel.gameObject, iTween.Hash(
			"x", targetAL.x,
			"y", targetAL.y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));

		// AutoLabelFlash拡大
		iTween.ScaleTo(objAutoLabelFlash.gameObject, iTween.Hash(
			"x", targetALF.x,
			"y", targetALF.y,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));



		// iTween.ScaleToで拡大したスケールを時間差でもう一度動かして線形に戻る
		// 元のスケールに戻す
		iTween.ScaleTo(spriteMainButton.gameObject, iTween.Hash(
			"x", scaleMB.x,
			"y", scaleMB.y,
			"delay", 0.15f,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));

		// MainButtonFlush戻す
		iTween.ScaleTo(spriteMainButtonFlush.gameObject, iTween.Hash(
			"x", scaleMBF.x,
			"y", scaleMBF.y,
			"delay", 0.15f,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));

		// Label戻す
		iTween.ScaleTo(labelMainButton.gameObject, iTween.Hash(
			"x", scaleBL.x,
			"y", scaleBL.y,
			"delay", 0.15f,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));

		// AutoLabel戻す
		iTween.ScaleTo(objAutoLabel.gameObject, iTween.Hash(
			"x", scaleAL.x,
			"y", scaleAL.y,
			"delay", 0.15f,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));

		// AutoLabelFlash戻す
		iTween.ScaleTo(objAutoLabelFlash.gameObject, iTween.Hash(
			"x", scaleALF.x,
			"y", scaleALF.y,
			"delay", 0.15f,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"isLocal", true));

		// The grow takes 0.15 seconds, then the shrink 0.5 seconds after a 0.15-second delay, 0.65
		// seconds in all, so 0.7 seconds waits past both.
		yield return new WaitForSeconds(0.7f);

		// もとのスケールにスケール値をはめなおす
		spriteMainButton.transform.localScale     = scaleMB;		// 拡大バグ防止
		// Writing the captured scales back removes any drift the tweens leave, so repeated pulses
		// do not keep growing the button.
		spriteMainButtonFlush.transform.localScale= scaleMBF;		// 拡大バグ防止
		labelMainButton.transform.localScale      = scaleBL;		// 拡大バグ防止
		objAutoLabel.transform.localScale	      = scaleAL;		// 拡大バグ防止
		objAutoLabelFlash.transform.localScale    = scaleALF;		// 拡大バグ防止

		// The start collider is re-enabled only after the pulse ends, so the button takes no tap
		// while it is animating.
		boxMainButton.enabled = true;

		// Yields once more before ending.
		yield return 0;
	}

	//ベットに+ボタン反映時のアニメーション
	public void PlayPlusButtonTween()
	{
		// The scale is first reset to a fixed 24,24,1, so overlapping presses always pulse from
		// the same size and not from a half-grown one.
		Vector3 scaleBetCount = new Vector3(24, 24, 1);
		labelBet.gameObject.transform.localScale = scaleBetCount;//大きさがおかしくなるTweenのため、初期化する

		// 24 times 1.2 gives a peak scale of 28.8.
		Vector2 targetLabel = new Vector2(scaleBetCount.x * 1.2f, scaleBetCount.y * 1.2f);

		iTween.ScaleTo(labelBet.gameObject, iTween.Hash(
			"x", targetLabel.x,
			"y", targetLabel.y,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));

		// The shrink is delayed by the 0.25 seconds the grow takes, so the two tweens run one
		// after the other.
		iTween.ScaleTo(labelBet.gameObject, iTween.Hash(
			"x", scaleBetCount.x,
			"y", scaleBetCount.y,
			"delay", 0.25f,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeOutCubic,
			"isLocal", true));
	}

	//=================================================================================
	// 内部アクション関数
	//=================================================================================
	/// <summary>
	/// ボタン押下時アクションセット
	/// </summary>
	public void SetButtonAction(Action _tapPlusButtonAction, Action _tapMinusButtonAction)
	{
		// Both actions are called without a null check in the press handlers, so they must be set
		// before any press.
		tapPlusButtonAction = _tapPlusButtonAction;
		tapMinusButtonAction = _tapMinusButtonAction;
	}

	/// <summary>
	/// プラスボタン押下時処理
	/// </summary>
	public void PressPlusButton()
	{
		// 押していなかったら
		if(!isPlusTap)
		{
			// The first call of a press fires the action at once and opens a 0.3-second window
			// before repeats start.
			ChangePlusButtonImage(true);
			isPlusTap = true;
			// The repeat delay keeps a single tap from also counting as a held press.
			startPlusTapTime = Time.time + 0.3f;		// 連打ディレイ
			tapPlusButtonAction();						// 押下時アクションの実行
		}
		else
		{
			// 長押ししていて、長押し判定時間を越えていたら
			if(startPlusTapTime <= Time.time)
			{
				// Once the delay has passed, each further call while the button is held fires the
				// action again.
				tapPlusButtonAction();					// 押下時アクションの実行
			}
		}

		// 上限ベット値以上なら
		if(CInfo.maxBet <= CInfo.betMedal)
		{
			// Checked after the action runs, so the hold ends on the press that brings betMedal up
			// to maxBet.
			CancelPlusButtonPress();
		}
	}

	/// <summary>
	/// プラスボタンを離した時の処理
	/// </summary>
	public void ReleasePlusButton()
	{
		ChangePlusButtonImage(false);
		// Clearing the flag makes the next press count as a fresh tap with its own 0.3-second
		// delay.
		isPlusTap = false;
	}

	/// <summary>
	/// マイナスボタン押下時処理
	/// </summary>
	private void PressMinusButton()
	{
		// 押していなかったら
		if(!isMinusTap)
		{
			// Uses the same tap-then-repeat timing as PressPlusButton, on the minus flag and
			// action.
			ChangeMinusButtonImage(true);
			isMinusTap = true;
			startMinusTapTime = Time.time + 0.3f;		// 連打ディレイ
			tapMinusButtonAction();						// 押下時アクションの実行
		}
		else
		{
			// 長押ししていて、長押し判定時間を越えていたら
			if(startMinusTapTime <= Time.time)
			{
				tapMinusButtonAction();					// 押下時アクションの実行
			}
		}

		//最小ベット値以下なら
		if(CInfo.betMedal <= 0)
		{
			// The minus hold ends once betMedal has come down to 0 or below.
			CancelMinusButtonPress();
		}
	}

	/// <summary>
	/// マイナスボタンを離した時の処理
	/// </summary>
	private void ReleaseMinusButton()
	{
		ChangeMinusButtonImage(false);
		// Restores the off image and clears the flag so the next press starts a new delay.
		isMinusTap = false;
	}

	/// <summary>
	/// Plusボタン画像切り替え
	/// </summary>
	private void ChangePlusButtonImage(bool _on)
	{
		// A missing sprite is skipped, and the tap state still changes in the caller.
		if(spritePlusButton == null)
		{
			return;
		}

		if(_on)
		{ 
			// The on image is shown while the button is held; ReleasePlusButton switches back to
			// off.
			spritePlusButton.spriteName = "plus_big_button_on";
		}
		else
		{
			spritePlusButton.spriteName = "plus_big_button_off";
		}
	}

	/// <summary>
	/// Minusボタン画像切り替え
	/// </summary>
	private void ChangeMinusButtonImage(bool _on)
	{
		if(spriteMinusButton == null)
		{
			return;
		}

		if(_on)
		{
			// The minus button uses the same on and off switching as the plus button.
			spriteMinusButton.spriteName = "minus_big_button_on";
		}
		else
		{
			spriteMinusButton.spriteName = "minus_big_button_off";
		}
	}

	/// <summary>
	/// Plusボタン押下中断
	/// </summary>
	public void CancelPlusButtonPress()
	{
		// With no hold component assigned, nothing is cancelled and the hold is not stopped here.
		if(holdPlusButton == null)
		{
			return;
		}

		// Asks the hold component to stop its press, which stops the repeated calls to
		// PressPlusButton.
		holdPlusButton.PressCancel();
	}


	/// <summary>
	/// Minusボタン押下中断
	/// </summary>
	public void CancelMinusButtonPress()
	{
		if(holdMinusButton == null)
		{
			return;
		}

		// Ends the minus hold once the bet has reached its lower bound.
		holdMinusButton.PressCancel();
	}
}
