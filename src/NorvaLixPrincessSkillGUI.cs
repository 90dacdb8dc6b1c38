/*
 * Drives the battle HUD's two summon skill buttons, one for the player side and one for the friend
 * side, each with a two-digit count of kicks left before that skill can be used. The counts live
 * in GoeDynamicStatusManager's BattleData. SubKickCount lowers them there, and OnOpenFinish then
 * animates any count that differs from the cached playerKickNumOld/friendKickNumOld: the Out
 * callbacks swap the digit sprites, and the In callbacks enable the button and start its ready
 * animation once the count reaches zero. ClearKickCount refills a used side to its dress-level
 * limit. InitPrincessDressSkillData fills pdsd/fdsd and must run before OnOpenFinish, SubKickCount
 * or ClearKickCount, which read them.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixPrincessSkillGUI : NorvaLixGUIBase
{
	public UITweener panelTween;

	public UISprite playerKickNum1;
	public UISprite playerKickNum10;
	public UISprite friendKickNum1;
	public UISprite friendKickNum10;
	public UISprite playerKickNumBG;
	public UISprite friendKickNumBG;
	public GameObject playerKickNumObj;
	public GameObject friendKickNumObj;
	
	/// <summary>
	/// Awake copies this into the panel's local position before Init runs, so the panel starts here
	/// whatever its scene placement.
	/// </summary>
	public Vector3 startPos = new Vector3(636.0f, 300.0f, -100.0f);

	public BoxCollider skillButton1;
	public BoxCollider skillButton2;

	public GoeTweenValuToOnUpdate playerKickNumTween1;
	public GoeTweenValuToOnUpdate playerKickNumTween10;
	public GoeTweenValuToOnUpdate friendKickNumTween1;
	public GoeTweenValuToOnUpdate friendKickNumTween10;

	public GoeTweenValuToOnUpdate playerKickNumBGTween;
	public GoeTweenValuToOnUpdate friendKickNumBGTween;

	public UISprite playerPrincessSkillIcon;
	public UISprite friendPrincessSkillIcon;

	public UISprite playerAdditiveFlashIconSprite;
	public UISprite friendAdditiveFlashIconSprite;

	public TweenColor playerAdditiveFlashIconTween;
	public TweenColor friendAdditiveFlashIconTween;

	public UISprite playerSkillFlash;
	public UISprite friendSkillFlash;

	public GoeTweenValuToOnUpdate PlayerPrincessSkillFlashTween;
	public GoeTweenValuToOnUpdate FriendPrincessSkillFlashTween;

	private bool isOperation;
	/// <summary>
	/// Set as soon as Open passes its checks, even while WaitAndOpen is still waiting, so a second
	/// Open during the wait returns early and Close can cancel the pending coroutine.
	/// </summary>
	private bool openFlag;
	private bool isPlayerSkill = false;

	/// <summary>
	/// Dress skill data for the player (pdsd) and friend (fdsd) side; a DressItemId above 0 is what
	/// makes a side's button visible and its count tracked.
	/// </summary>
	private GoePrincessDressSkillData pdsd;
	private GoePrincessDressSkillData fdsd;

	/// <summary>
	/// Mid grey (128/255 per channel) tint for an icon still counting down; ExecColor restores full
	/// white when the skill is ready.
	/// </summary>
	private Color WaitColor = new Color(128.0f / 255.0f, 128.0f / 255.0f, 128.0f / 255.0f);
	private Color ExecColor = new Color(1.0f, 1.0f, 1.0f);
	private float ExecScale = 1.2f;
	/// <summary>
	/// Absolute local scale of a waiting icon; SetExecAnim tweens it from 84 up to 100 when the
	/// skill becomes usable.
	/// </summary>
	private Vector3 WaitScale = new Vector3(84.0f, 84.0f, 1f);
	private Vector3 WaitFlashScale = new Vector3(100.0f, 100.0f, 1f);

	public GameObject playerSkillButtonObj;
	public GameObject friendSkillButtonObj;

	/// <summary>
	/// Last count shown on screen; OnOpenFinish compares it with the live BattleData count to
	/// decide whether the digits need animating.
	/// </summary>
	private int playerKickNumOld = 0;
	private int friendKickNumOld = 0;

	/// <summary>
	/// Out callbacks snap the number to this scale before bouncing it back to 1, matching the 1.25
	/// that OnOpenFinish grows it to.
	/// </summary>
	private Vector3 NumberScaleBig = new Vector3(1.25f, 1.25f, 1f);

	/// <summary>
	/// Local x of the ones digit: posX1 when it stands alone (count below 10), posX10 when a tens
	/// digit is shown and it moves right to make room.
	/// </summary>
	private float posX1 = 7.0f;
	private float posX10 = 15.0f;
	/// <summary>
	/// A digit is appended to form the sprite name, e.g. basename + 7.
	/// </summary>
	private string basename = "img_number_gold_";

	private int player_skillId = -1;
	private int friend_skillId = -1;

	[SerializeField]
	private float openWaitTime = 0.5f; //< 弾の表示をまつ時間

	/// <summary>
	/// Side whose skill was last summoned, set through SetSummonPrincessType; both the
	/// parameterless ClearKickCount and AddExecPricessSkillCount read it.
	/// </summary>
	private GoePrincessBattleController2.PrincessType SummonPrincessType = GoePrincessBattleController2.PrincessType.Player;

#region MonoBehaviour functions
	protected override void Awake()
	{
		base.Awake();
		panelTween.gameObject.transform.localPosition = startPos;
		Init();
	}

	/// <summary>
	/// Registers this instance as NorvaLixManager.battlePrincessSkillGUI, the field the skill
	/// window's TapOkButton uses to reach it; OnDestroy clears it again.
	/// </summary>
	private void Start()
	{
		if (NorvaLixManager.Instance) {
			NorvaLixManager.Instance.battlePrincessSkillGUI = this;
		}
	}

	private void OnDestroy()
	{
		if (NorvaLixManager.Instance) {
			NorvaLixManager.Instance.battlePrincessSkillGUI = null;
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}
#endregion

	/// <summary>
	/// Resets only local display state (flags, cached counts, colliders, digit alpha); BattleData
	/// counts are left untouched.
	/// </summary>
	public void Init()
	{
		openFlag = false;
		playerKickNumOld = 0;
		friendKickNumOld = 0;

		skillButton1.enabled = false;
		skillButton2.enabled = false;

		KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Player, 1.0f);
		KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Friend, 1.0f);
	}

	/// <summary>
	/// With resumeRecoveryFlag false, ChangeActiveSkillButton first zeroes both sides' counts so a
	/// fresh battle starts with both buttons ready; with it true the stored counts are kept and
	/// displayed.
	/// </summary>
	public void InitPrincessDressSkillData(bool resumeRecoveryFlag)
	{
		pdsd = NorvaLixManager.Instance.princessUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Player);
		fdsd = NorvaLixManager.Instance.princessUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Friend);

		if(resumeRecoveryFlag){
		}else{
			ChangeActiveSkillButton(GoePrincessBattleController2.PrincessType.Player);
			ChangeActiveSkillButton(GoePrincessBattleController2.PrincessType.Friend);
		}
		SetKickNumber(GetKickCount(GoePrincessBattleController2.PrincessType.Player), GoePrincessBattleController2.PrincessType.Player);
		SetKickNumber(GetKickCount(GoePrincessBattleController2.PrincessType.Friend), GoePrincessBattleController2.PrincessType.Friend);

		// Syncing the cache to the live count keeps the next OnOpenFinish from animating a change
		// that never happened.
		playerKickNumOld = GetKickCount(GoePrincessBattleController2.PrincessType.Player);
		friendKickNumOld = GetKickCount(GoePrincessBattleController2.PrincessType.Friend);

		if(GetKickCount(GoePrincessBattleController2.PrincessType.Player) == 0){
			KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Player, 0.0f);
		}
		if(GetKickCount(GoePrincessBattleController2.PrincessType.Friend) == 0){
			KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Friend, 0.0f);
		}

		// A side without a dress hides its whole button. Otherwise a count above 0 greys and
		// shrinks the icon, stops its flashes and disables the collider, while a count of 0
		// enables the collider and starts the ready animation.
		if(pdsd.DressItemId > 0){
			playerSkillButtonObj.SetActive(true);
			GoeGenericFunction.Instance.SetPrincessSkillIconImage(playerPrincessSkillIcon, pdsd.DressItemId);

			if(GetKickCount(GoePrincessBattleController2.PrincessType.Player) > 0){
				playerPrincessSkillIcon.color = WaitColor;
				playerPrincessSkillIcon.gameObject.transform.localScale = WaitScale;

				playerAdditiveFlashIconTween.enabled = false;
				playerAdditiveFlashIconTween.Reset();
				playerAdditiveFlashIconSprite.alpha = 0.0f;
				playerSkillFlash.alpha = 0.0f;
				iTween.Stop(PlayerPrincessSkillFlashTween.gameObject);

				skillButton1.enabled = false;
			}else{
				skillButton1.enabled = true;
				SetExecAnim(GoePrincessBattleController2.PrincessType.Player);
			}

		}else{
			playerSkillButtonObj.SetActive(false);
		}

		if(fdsd.DressItemId > 0){
			friendSkillButtonObj.SetActive(true);
			GoeGenericFunction.Instance.SetPrincessSkillIconImage(friendPrincessSkillIcon, fdsd.DressItemId);

			if(GetKickCount(GoePrincessBattleController2.PrincessType.Friend) > 0){
				friendPrincessSkillIcon.color = WaitColor;
				friendPrincessSkillIcon.gameObject.transform.localScale = WaitScale;

				friendAdditiveFlashIconTween.enabled = false;
				friendAdditiveFlashIconTween.Reset();
				friendAdditiveFlashIconSprite.alpha = 0.0f;
				friendSkillFlash.alpha = 0.0f;
				iTween.Stop(FriendPrincessSkillFlashTween.gameObject);

				skillButton2.enabled = false;
			}else{
				skillButton2.enabled = true;
				SetExecAnim(GoePrincessBattleController2.PrincessType.Friend);
			}

		}else{
			friendSkillButtonObj.SetActive(false);
		}
	}

	/// <summary>
	/// Plays the panel tween forward only when CheckSkillExec passes and the panel is not already
	/// open. If GoeSkillPoolManager reports a bullet object, the opening is deferred to
	/// WaitAndOpen; it is started by name so Close can stop it by name.
	/// </summary>
	public void Open()
	{
		if (!CheckSkillExec()) {
			return;
		}
		if (openFlag) {
			return;
		}

		openFlag = true;

		if (GoeSkillPoolManager.Instance.CheckExistBulletObject()) {
			// 弾の表示をまつ
			StartCoroutine("WaitAndOpen", openWaitTime);
		} else {
			if (panelTween) {
				panelTween.Play(true);
			}
			isOperation = true;
		}
	}

	/// <summary>
	/// Polls at each end of frame until waitTime has passed or no bullet object remains, whichever
	/// comes first; with openWaitTime 0.5 the panel opens at most about 0.5 s later. CheckSkillExec
	/// is repeated because the battle may have changed during the wait; if it fails nothing plays
	/// and openFlag stays set until Close.
	/// </summary>
	IEnumerator WaitAndOpen(float waitTime) {

		var waitEnd = Time.time + waitTime;
		while (Time.time < waitEnd) {
			yield return new WaitForEndOfFrame();
			if (!GoeSkillPoolManager.Instance.CheckExistBulletObject()) {
				break;
			}
		}

		if (!CheckSkillExec()) {
			yield break;
		}

		if (panelTween) {
			panelTween.Play(true);
		}
		isOperation = true;
	}

	/// <summary>
	/// Stopping WaitAndOpen first keeps a deferred open from playing after the panel has been
	/// closed; the panel tween is then played in reverse.
	/// </summary>
	public void Close()
	{
		if (!openFlag) {
			return;
		}

		StopCoroutine("WaitAndOpen");

		openFlag = false;
		if (panelTween) {
			panelTween.Play(false);
		}
		isOperation = false;
	}

	/// <summary>
	/// For each dressed side whose live count differs from the cache, grows the number to 1.25 over
	/// 0.5 s while fading both digits to 0; iTween then calls the matching Out callback on this
	/// object. The cache is updated at once, so calling again before the animation ends does not
	/// restart it.
	/// </summary>
	public void OnOpenFinish()
	{
		if(pdsd.DressItemId > 0){
			if(playerKickNumOld != GetKickCount(GoePrincessBattleController2.PrincessType.Player)){
				iTween.ScaleTo(playerKickNumObj,
					iTween.Hash("x",1.25f,"y",1.25f,"time",0.5f,"islocal",true,
					"easeType",iTween.EaseType.easeOutCubic,"onComplete","OnPlayerKickNumberOut","onCompleteTarget",gameObject));
				playerKickNumTween1.PlayValuToAlpha(1.0f, 0.0f, 0.0f, 0.5f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.easeInCubic);
				playerKickNumTween10.PlayValuToAlpha(1.0f, 0.0f, 0.0f, 0.5f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.easeInCubic);

				playerKickNumOld = GetKickCount(GoePrincessBattleController2.PrincessType.Player);
			}
		}

		if(fdsd.DressItemId > 0){
			if(GetKickCount(GoePrincessBattleController2.PrincessType.Friend) != friendKickNumOld){
				iTween.ScaleTo(friendKickNumObj,
					iTween.Hash("x",1.25f,"y",1.25f,"time",0.5f,"islocal",true,
					"easeType",iTween.EaseType.easeOutCubic,"onComplete","OnFriendKickNumberOut","onCompleteTarget",gameObject));
				friendKickNumTween1.PlayValuToAlpha(1.0f, 0.0f, 0.0f, 0.5f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.easeInCubic);
				friendKickNumTween10.PlayValuToAlpha(1.0f, 0.0f, 0.0f, 0.5f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.easeInCubic);

				friendKickNumOld = GetKickCount(GoePrincessBattleController2.PrincessType.Friend);
			}
		}
	}

	/// <summary>
	/// Stops the fade tweens so they cannot overwrite alpha, writes the new digits, and sets them
	/// to alpha 0 after SetKickNumber raised it to 1. It then bounces the scale from 1.25 back to 1
	/// over 0.4 s while fading in over 0.2 s, and finally calls OnPlayerKickNumberIn.
	/// </summary>
	private void OnPlayerKickNumberOut()
	{
		iTween.Stop(playerKickNumTween1.gameObject);
		iTween.Stop(playerKickNumTween10.gameObject);

		SetKickNumber(GetKickCount(GoePrincessBattleController2.PrincessType.Player), GoePrincessBattleController2.PrincessType.Player);
		playerKickNum1.alpha = 0.0f;
		playerKickNum10.alpha = 0.0f;
		playerKickNumObj.gameObject.transform.localScale = NumberScaleBig;
		iTween.ScaleTo(playerKickNumObj,
			iTween.Hash("x",1.0f,"y",1.0f,"time",0.4f,"islocal",true,
			"easeType",iTween.EaseType.easeOutBounce,"onComplete","OnPlayerKickNumberIn","onCompleteTarget",gameObject));
		playerKickNumTween1.PlayValuToAlpha(0.0f, 1.0f, 0.0f, 0.2f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.linear);
		playerKickNumTween10.PlayValuToAlpha(0.0f, 1.0f, 0.0f, 0.2f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.linear);
	}

	/// <summary>
	/// Friend-side mirror of OnPlayerKickNumberOut, ending in OnFriendKickNumberIn.
	/// </summary>
	private void OnFriendKickNumberOut()
	{
		iTween.Stop(friendKickNumTween1.gameObject);
		iTween.Stop(friendKickNumTween10.gameObject);

		SetKickNumber(GetKickCount(GoePrincessBattleController2.PrincessType.Friend), GoePrincessBattleController2.PrincessType.Friend);
		friendKickNum1.alpha = 0.0f;
		friendKickNum10.alpha = 0.0f;
		friendKickNumObj.gameObject.transform.localScale = NumberScaleBig;
		iTween.ScaleTo(friendKickNumObj,
			iTween.Hash("x",1.0f,"y",1.0f,"time",0.4f,"islocal",true,
			"easeType",iTween.EaseType.easeOutBounce,"onComplete","OnFriendKickNumberIn","onCompleteTarget",gameObject));
		friendKickNumTween1.PlayValuToAlpha(0.0f, 1.0f, 0.0f, 0.2f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.linear);
		friendKickNumTween10.PlayValuToAlpha(0.0f, 1.0f, 0.0f, 0.2f, true, GoeTweenValuToOnUpdate.Looptype.Once, iTween.EaseType.linear);
	}

	/// <summary>
	/// A count of 0 hides the number and makes the skill usable; any other count makes the number
	/// fully visible.
	/// </summary>
	private void OnPlayerKickNumberIn()
	{
		if(GetKickCount(GoePrincessBattleController2.PrincessType.Player) == 0){
			KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Player, 0.0f);
			skillButton1.enabled = true;
			SetExecAnim(GoePrincessBattleController2.PrincessType.Player);
		}else{
			KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Player, 1.0f);
		}
	}

	private void OnFriendKickNumberIn()
	{
		if(GetKickCount(GoePrincessBattleController2.PrincessType.Friend) == 0){
			KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Friend, 0.0f);
			skillButton2.enabled = true;
			SetExecAnim(GoePrincessBattleController2.PrincessType.Friend);
		}else{
			KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType.Friend, 1.0f);
		}
	}

	/// <summary>
	/// Lowers each dressed side's count by one, never below 0 (3 becomes 2, 0 stays 0). Only
	/// BattleData changes; the digits follow when OnOpenFinish sees the difference.
	/// </summary>
	public void SubKickCount()
	{
		if(pdsd.DressItemId > 0){
			if(GetKickCount(GoePrincessBattleController2.PrincessType.Player) > 0){
				SetKickCount(GoePrincessBattleController2.PrincessType.Player, GetKickCount(GoePrincessBattleController2.PrincessType.Player) - 1);
			}
		}

		if(fdsd.DressItemId > 0){
			if(GetKickCount(GoePrincessBattleController2.PrincessType.Friend) > 0){
				SetKickCount(GoePrincessBattleController2.PrincessType.Friend, GetKickCount(GoePrincessBattleController2.PrincessType.Friend) - 1);
			}
		}
	}
	
	/// <summary>
	/// The player's item level comes from the user's princess item and the friend's from
	/// BattleData; either is passed to that side's GetLimitKick. A type matching neither side
	/// yields 0.
	/// </summary>
	private int GetLimitKickCount(GoePrincessBattleController2.PrincessType type)
	{
		int ret = 0;
		int itemLevel = 0;
		if(type == GoePrincessBattleController2.PrincessType.Player){
			int itemId = GoeUserStatusManager.Instance.GetPrincessItemId();
			itemLevel = GoeUserStatusManager.Instance.GetItemInfo(itemId).itemLevel;
			ret = pdsd.GetLimitKick(itemLevel);
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			itemLevel = GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemLv();
			ret = fdsd.GetLimitKick(itemLevel);
		}
		return ret;
	}
	
	public int GetKickCount(GoePrincessBattleController2.PrincessType type)
	{
		int ret = 0;
		if(type == GoePrincessBattleController2.PrincessType.Player){
			ret = GoeDynamicStatusManager.Instance.BattleData.PlayerPrincessKickNum;
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			ret = GoeDynamicStatusManager.Instance.BattleData.FriendPrincessKickNum;
		}
		return ret;
	}

	private void SetKickCount(GoePrincessBattleController2.PrincessType type, int cnt)
	{
		if(type == GoePrincessBattleController2.PrincessType.Player){
			GoeDynamicStatusManager.Instance.BattleData.PlayerPrincessKickNum = cnt;
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			GoeDynamicStatusManager.Instance.BattleData.FriendPrincessKickNum = cnt;
		}
	}

	public void ClearKickCount()
	{
		ClearKickCount (SummonPrincessType);
	}

	/// <summary>
	/// A limit of 0 or less is raised to 1, so a side that has just used its skill always goes back
	/// to waiting. For example, a limit of 0 sets the count to 1. The cache is set to the new count
	/// so OnOpenFinish does not animate the refill. The final checks disable the collider of each
	/// side whose count is above 0.
	/// </summary>
	public void ClearKickCount(GoePrincessBattleController2.PrincessType type)
	{
		// Counts the use for SummonPrincessType, not for the type argument.
		AddExecPricessSkillCount();
		int limitKickCnt = 0;
		if(type == GoePrincessBattleController2.PrincessType.Player){
			playerAdditiveFlashIconTween.enabled = false;
			playerAdditiveFlashIconTween.Reset();
			playerAdditiveFlashIconSprite.alpha = 0.0f;
			iTween.Stop(playerSkillFlash.gameObject);
			limitKickCnt = GetLimitKickCount(GoePrincessBattleController2.PrincessType.Player);
			if(limitKickCnt <= 0){
				limitKickCnt = 1;
				SetKickCount(GoePrincessBattleController2.PrincessType.Player, limitKickCnt);
			}
			SetKickCount(type, limitKickCnt);
			playerPrincessSkillIcon.color = WaitColor;
			playerPrincessSkillIcon.gameObject.transform.localScale = WaitScale;
			playerSkillFlash.gameObject.transform.localScale = WaitFlashScale;
			playerSkillFlash.alpha = 0.0f;
			SetKickNumber(limitKickCnt, type);
			playerKickNumOld = limitKickCnt;
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			friendAdditiveFlashIconTween.enabled = false;
			friendAdditiveFlashIconTween.Reset();
			friendAdditiveFlashIconSprite.alpha = 0.0f;
			iTween.Stop(friendSkillFlash.gameObject);
			limitKickCnt = GetLimitKickCount(GoePrincessBattleController2.PrincessType.Friend);
			if(limitKickCnt <= 0){
				limitKickCnt = 1;
				SetKickCount(GoePrincessBattleController2.PrincessType.Friend, limitKickCnt);
			}
			SetKickCount(type, limitKickCnt);
			friendPrincessSkillIcon.color = WaitColor;
			friendPrincessSkillIcon.gameObject.transform.localScale = WaitScale;
			friendSkillFlash.gameObject.transform.localScale = WaitFlashScale;
			friendSkillFlash.alpha = 0.0f;
			SetKickNumber(limitKickCnt, type);
			friendKickNumOld = limitKickCnt;
		}

		if(GetKickCount(GoePrincessBattleController2.PrincessType.Player) > 0){
			skillButton1.enabled = false;
		}
		if(GetKickCount(GoePrincessBattleController2.PrincessType.Friend) > 0){
			skillButton2.enabled = false;
		}
	}

	private void AddExecPricessSkillCount()
	{
		if(SummonPrincessType == GoePrincessBattleController2.PrincessType.Player){
			GoeDynamicStatusManager.Instance.BattleData.PlayerPrincessSkillCount ++;
		}else if(SummonPrincessType == GoePrincessBattleController2.PrincessType.Friend){
			GoeDynamicStatusManager.Instance.BattleData.FriendPrincessSkillCount ++;
		}
	}
	
	/// <summary>
	/// dispNum10 holds num % 10 (the ones) and dispNum holds num / 10 (the tens). For example, 12
	/// shows sprite 1 as tens and sprite 2 as ones at posX10, while 7 hides the tens and puts the
	/// ones at posX1. For 0, only the ones sprite name is set, leaving visibility and alpha as they
	/// were.
	/// </summary>
	private void SetKickNumber(int num, GoePrincessBattleController2.PrincessType type)
	{
		int dispNum10 = num % 10;
		int dispNum = num / 10;
		if(type == GoePrincessBattleController2.PrincessType.Player){
			if(num != 0){
				KickCountObjSetAlpha(type, 1.0f);
				if(dispNum == 0){
					playerKickNum10.enabled = false;
					playerKickNum1.transform.localPosition = new Vector3(posX1, playerKickNum1.transform.localPosition.y, playerKickNum1.transform.localPosition.z);
				}else{
					playerKickNum10.enabled = true;
					playerKickNum10.spriteName = basename + dispNum;
					playerKickNum1.transform.localPosition = new Vector3(posX10, playerKickNum1.transform.localPosition.y, playerKickNum1.transform.localPosition.z);
				}
			}
			playerKickNum1.spriteName = basename + dispNum10;
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			if(num != 0){
				KickCountObjSetAlpha(type, 1.0f);
				if(dispNum == 0){
					friendKickNum10.enabled = false;
					friendKickNum1.transform.localPosition = new Vector3(posX1, friendKickNum1.transform.localPosition.y, friendKickNum1.transform.localPosition.z);
				}else{
					friendKickNum10.enabled = true;
					friendKickNum10.spriteName = basename + dispNum;
					friendKickNum1.transform.localPosition = new Vector3(posX10, friendKickNum1.transform.localPosition.y, friendKickNum1.transform.localPosition.z);
				}
			}
			friendKickNum1.spriteName = basename + dispNum10;
		}
	}

	/// <summary>
	/// Forces the count to 0 and syncs the cache, then reuses the In handler to hide the number,
	/// enable the collider and start the ready animation.
	/// </summary>
	public void ChangeActiveSkillButton(GoePrincessBattleController2.PrincessType type)
	{
		if(type == GoePrincessBattleController2.PrincessType.Player){
			SetKickCount(GoePrincessBattleController2.PrincessType.Player, 0);
			playerKickNumOld = GetKickCount(GoePrincessBattleController2.PrincessType.Player);
			OnPlayerKickNumberIn();
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			SetKickCount(GoePrincessBattleController2.PrincessType.Friend, 0);
			friendKickNumOld = GetKickCount(GoePrincessBattleController2.PrincessType.Friend);
			OnFriendKickNumberIn();
		}
	}

	private void KickCountObjSetAlpha(GoePrincessBattleController2.PrincessType type, float a)
	{
		if(type == GoePrincessBattleController2.PrincessType.Player){
			playerKickNum10.alpha = a;
			playerKickNum1.alpha = a;
			playerKickNumBG.alpha = a;
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			friendKickNum10.alpha = a;
			friendKickNum1.alpha = a;
			friendKickNumBG.alpha = a;
		}
	}

	/// <summary>
	/// Tweens the icon up to 100 over 0.2 s at full colour. The flash tweens are reset and stopped
	/// before replaying, so each call starts them from their beginning.
	/// </summary>
	private void SetExecAnim(GoePrincessBattleController2.PrincessType type){
		if(type == GoePrincessBattleController2.PrincessType.Player){
			iTween.ScaleTo(playerPrincessSkillIcon.gameObject,
				iTween.Hash("x", 100, "y", 100, "time", 0.2f, "islocal", true,
				"easeType", iTween.EaseType.easeOutCubic));
			playerPrincessSkillIcon.color = ExecColor;
			playerAdditiveFlashIconTween.enabled = false;
			playerAdditiveFlashIconTween.Reset();
			playerAdditiveFlashIconSprite.alpha = 0.0f;
			iTween.Stop(PlayerPrincessSkillFlashTween.gameObject);
			PlayerPrincessSkillFlashTween.PlayValuTo();
			playerAdditiveFlashIconTween.Play(true);
		}else if(type == GoePrincessBattleController2.PrincessType.Friend){
			iTween.ScaleTo(friendPrincessSkillIcon.gameObject,
				iTween.Hash("x", 100, "y", 100, "time", 0.2f, "islocal", true,
				"easeType", iTween.EaseType.easeOutCubic));
			friendPrincessSkillIcon.color = ExecColor;
			friendAdditiveFlashIconTween.enabled = false;
			friendAdditiveFlashIconTween.Reset();
			friendAdditiveFlashIconSprite.alpha = 0.0f;
			iTween.Stop(FriendPrincessSkillFlashTween.gameObject);
			FriendPrincessSkillFlashTween.PlayValuTo();
			friendAdditiveFlashIconTween.Play(true);
		}
	}

	/// <summary>
	/// True only when no other process is running, no tutorial is active, the battle state is
	/// Battle and the princess is in Set mode. Open, WaitAndOpen and both tap handlers rely on it.
	/// </summary>
	private bool CheckSkillExec()
	{
		// 他の処理が進行してたらスキルボタンは操作できない
		if (NorvaLixManager.Instance.IsRunningOtherProcess()) {
			return false;
		}

		if(NorvaLixManager.Instance.CheckTutorial()){
			return false;
		}

		// バトル中以外は操作できない
		if (NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.Battle) {
			return false;
		}
		// プリンセスの状態がセット状態でないとき（プレイヤーが死んでるときとか）は操作できない
		if (NorvaLixManager.Instance.princessUnit.nowMode != NorvaLix.CharaMode.Set) {
			return false;
		}

		return true;
	}

	public void SetSummonPrincessType(GoePrincessBattleController2.PrincessType type)
	{
		SummonPrincessType = type;
	}

#region Callbacks

	// プレイヤー召喚
	public void TapSkillButton1()
	{
		if (!CheckSkillExec()) {
			return;
		}
		// The trailing 1 marks the player button to the handler of PrincessSkillWindowOpen;
		// TapSkillButton2 passes 2 for the friend side.
		pushButton(NorvaLix.BattleMenu.PrincessSkillWindowOpen, 1);
	}
	// フレンド召喚
	public void TapSkillButton2()
	{
		if (!CheckSkillExec()) {
			return;
		}
		pushButton(NorvaLix.BattleMenu.PrincessSkillWindowOpen, 2);
	}

#endregion
}
