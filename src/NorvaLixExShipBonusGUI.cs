/*
 * Runs a two-window popup for spending tickets on a coin bonus. Window 1 offers a RED path, a BULE
 * path (shown only when the player holds continue tickets), cancel and buy. Window 2 picks how
 * many tickets to use and asks for confirmation in a dialog. Open stores the parameters and
 * computes the reward, then Init resets everything to window 1. The Tap handlers set selectInfo
 * and ChoiceEnd to block repeat taps. Next and Back slide the windows with tweens and use Invoke
 * to change each window's state once its tween has had time to finish. Outcomes are reported
 * through pushButton with BattleMenu values.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixExShipBonusGUI : NorvaLixGUIBase {
	
	/// <summary>
	/// Indexes buttonPosList and buttonPosObjList. RED, BULE and CANCEL are the layout used when
	/// the BULE button is shown; RED2 and CANCEL2 are the layout used without it. MAX sizes both
	/// arrays.
	/// </summary>
	public enum ButtonPosInfo{
		RED,
		BULE,
		CANCEL,
		RED2,
		CANCEL2,
		MAX
	}
	
	/// <summary>
	/// NONE means nothing has been chosen yet. Every window 1 Tap handler returns early unless
	/// selectInfo is NONE.
	/// </summary>
	public enum SelectInfo{
		NONE,
		RED,
		BULE,
		CANCEL,
		BUY,
	}
	
	[System.Serializable]
	public class TiaraParam{
		public int playerLevel;
		public int price;
		public int allNum;
		public int needTicketNum;
		
		/// <summary>
		/// These defaults apply until Open receives a non-null parameter. Start overwrites
		/// needTicketNum.
		/// </summary>
		public TiaraParam(){
			playerLevel = 100;
			price = 10000;
			allNum = 100;
			needTicketNum = 1;
		}
	}
	public TiaraParam tiaraParam;
	
	public Vector3 window1TweenFrom = Vector3.zero;
	public Vector3 window1TweenTo   = Vector3.zero;
	public Vector3 window2TweenFrom = Vector3.zero;
	public Vector3 window2TweenTo   = Vector3.zero;
	
	public Vector3 window1TweenBuyButtonFrom = Vector3.zero;
	public Vector3 window1TweenBuyButtonTo   = Vector3.zero;
	public Vector3 window2TweenBackButtonFrom = Vector3.zero;
	public Vector3 window2TweenBackButtonTo   = Vector3.zero;
	
	public GameObject window1;
	public GameObject window2;
	public TweenPosition window1Tween;
	public TweenPosition window2Tween;
	
	public UIAnchor window1BuyButtonAnchor;
	public TweenPosition window1TweenBuyButton;
	public UIAnchor window2BackButtonAnchor;
	public TweenPosition window2TweenBackButton;
	
	public UILabel labelPlayerLevel;
	public UILabel labelPlayerLevel2;
	
	public UILabel labelTiaraAllGetCoinNum;
	public UILabel labelTiaraAllGetCoinNum2;
	/// <summary>
	/// tiaraAllCoinGetNum is fixed at Open for one ticket. tiaraAllCoinGetNum2 follows the current
	/// useTicketNum.
	/// </summary>
	public long tiaraAllCoinGetNum;
	public long tiaraAllCoinGetNum2;
	
	public UILabel labelUseNum;
	public UILabel labelUseNum2;
	
	/// <summary>
	/// getTicketRangeNum clamps the ticket count to these bounds. The max is also written into the
	/// set-max label and bounds the confirm dialog.
	/// </summary>
	public int useTicketNumMin = 1;
	public int useTicketNumMax = 50;
	
	public int labelUseNumTextID = 2008027;
	
	public int titleLabelRedTextID = 2008031;
	public int titleLabelBuleTextID  = 2008032;
	
	public int useTicketNumTextID_2_1 = 2008033;
	public int useTicketNumTextID_2_2 = 2008034;

	public NorvaLix.DialogType dialogTypeRed;
	public int dialogRedTextID = 2008039;
	public int dialogRedTitleTextID = 2008040;
	public NorvaLix.DialogType dialogTypeBule;
	public int dialogBuleTextID = 2008041;
	public int dialogBuleTitleTextID = 2008042;
	
	public UILabel labelUseTicketSetMax;
	public int labelUseTicketSetMaxTextID = 2008043;
	/// <summary>
	/// Token that updateText replaces with useTicketNumMax in the set-max label text.
	/// </summary>
	public string CheckTextChangeName	= "%d";
	
	public SelectInfo selectInfo;
	
	/// <summary>
	/// window2ButtonBoxList is read by Window2ButtonBoxInfo order: BACK, PLUS, MINUS, CHALLENGE.
	/// </summary>
	public BoxCollider[] window1ButtonBoxList;
	public BoxCollider[] window2ButtonBoxList;
	
	public NorvaLixNeedCoinPopUp goeNeedCoinPopUp;
	
	public int useTicketNum = 1;

	public Vector3[] buttonPosList = new Vector3[(int)ButtonPosInfo.MAX];
	public GameObject[] buttonPosObjList = new GameObject[(int)ButtonPosInfo.MAX];
	
	void Awake(){
		// Created here so that Start and Open can read fields before any parameter has been
		// supplied.
		tiaraParam = new TiaraParam();
	}
	// Use this for initialization
	void Start () {
		if(tiaraParam != null){
			tiaraParam.needTicketNum = GoeDynamicStatusManager.Instance.needContinueTicketNum;
		}
		
		if(NorvaLixManager.Instance){
			// Registers with the manager; OnDestroy clears the registration again.
			NorvaLixManager.Instance.battleExShipBonusGUI = this;
		}
		
		SetAllActive(myActive);
	}
	
	void OnDestroy () {
		if(NorvaLixManager.Instance){
			NorvaLixManager.Instance.battleExShipBonusGUI = null;
		}
	}
	
	private void Init(){
		if( window1 == null || window2 == null ){
			TapChallengeButton();
		}
		
		SetTweenPositionFrom();

		EnableButtonWindow1(true);
		EnableButtonWindow2(false);
		
		setWindow1Acitve(true);
		setButtonPosWindow1();
		SetupTicket();
		
		setWindow2Active(false);
		
		updateText();
		updateTextUseTicketNumAndTiaraGetCoin();
		
		ChoiceEnd = false;
		selectInfo = SelectInfo.NONE;
	}
	
	/// <summary>
	/// Play(false) runs each tween in its reverse direction, rewinding both windows and both
	/// buttons before Init sets which window is visible.
	/// </summary>
	public void SetTweenPositionFrom(){
		if(window1Tween != null){
			window1Tween.Play(false);
		}
		if(window1TweenBuyButton != null){
			window1TweenBuyButton.Play(false);
		}
		
		if(window2Tween != null){
			window2Tween.Play(false);
		}
		if(window2TweenBackButton != null){
			window2TweenBackButton.Play(false);
		}
	}
	
	/// <summary>
	/// A null argument keeps the previous tiaraParam. Example with the defaults: 10000 price × 100
	/// allNum × 1 ticket gives a reward of 1,000,000.
	/// </summary>
	public void Open(TiaraParam tiara_param){
		if( window1BuyButtonAnchor != null && 
			window1BuyButtonAnchor.uiCamera == null){
			window1BuyButtonAnchor.uiCamera = Camera.main;
		}
		if( window2BackButtonAnchor != null && 
			window2BackButtonAnchor.uiCamera == null){
			window2BackButtonAnchor.uiCamera = Camera.main;
		}
		
		if(tiara_param != null){
			tiaraParam = tiara_param;
		}
		useTicketNum = 1;
		
		tiaraAllCoinGetNum = getTiaraCoinGetNum(tiaraParam.price, tiaraParam.allNum, useTicketNum, true);
		tiaraAllCoinGetNum2 = tiaraAllCoinGetNum;
		
		Init();
		ShowWindow(true);
	}
	
	public void Close(){
		ShowWindow(false);
	}
	
	/// <summary>
	/// Besides hiding the popup, this also slides window 2 out, which is needed when a choice is
	/// made from window 2.
	/// </summary>
	private void Close(bool window2){
		Close();
		if(window2){
			setWindow2Tween(false);
		}
	}
	
	/// <summary>
	/// Runs each fixed step so the anchored buttons keep following their tweens.
	/// </summary>
	void FixedUpdate(){
		window1BuyButtonTweenUpdate();
		window2BackButtonTweenUpdate();
	}
	
	private void window1BuyButtonTweenUpdate(){
		UIAnchor target_anchor = window1BuyButtonAnchor;
		if(IsActive() == false){
			return;
		}
		if(window1 == null){
			return;
		}
		if(window1.active == false){
			return;
		}
		if(window1TweenBuyButton == null || window1TweenBuyButton.enabled == false ){
			return;
		}
		if( target_anchor == null){
			return;
		}
		// Copies the tweened local x into the anchor's relative offset, so the anchor places the
		// button where the tween currently has it.
		float pos = window1TweenBuyButton.gameObject.transform.localPosition.x;
		float offset = target_anchor.relativeOffset.x;
		if( offset != pos ){
			target_anchor.relativeOffset.x = pos;
		}
	}
	private void window2BackButtonTweenUpdate(){
		UIAnchor target_anchor = window2BackButtonAnchor;
		if(IsActive() == false){
			return;
		}
		if(window2 == null){
			return;
		}
		if(window2.active == false){
			return;
		}
		// Unlike the window 1 check, this tween is followed even while it is disabled.
		if(window2TweenBackButton == null ){
			return;
		}
		if( target_anchor == null){
			return;
		}
		float pos = window2TweenBackButton.gameObject.transform.localPosition.x;
		float offset = target_anchor.relativeOffset.x;
		if( offset != pos ){
			target_anchor.relativeOffset.x = pos;
		}
	}
	
	public void ticketShopCancel(){
	}
	
	/// <summary>
	/// Puts the popup in ticket-only mode with the required count and a title chosen from
	/// selectInfo, so it must run after selectInfo is set.
	/// </summary>
	public void SetupTicket(){
		if(goeNeedCoinPopUp != null){
			goeNeedCoinPopUp.SetUp(0,GoeNeedCoinPopUp.Mode.TicketOnly);
			goeNeedCoinPopUp.SetNeedNum(tiaraParam.needTicketNum);
			
			string Title	= getSelectTitleStr();
			
			goeNeedCoinPopUp.setTitleLabelText(Title);
		}
	}
	
	public bool IsActive () {
		return myActive;
	}
	
	public GameObject myObject;
	public bool myActive = false;
	
	public void SetAllActive( bool sw ){
		if(myObject != null){
			myObject.SetActiveRecursively(sw);
		}
		
		changeDisp(sw);
		
		// myActive is updated only after the display change, and IsActive reads it.
		myActive = sw;
	}
	
	public void SetNeedTicketNum( int num ){
		tiaraParam.needTicketNum = num;
	}
	
	public void DisableWindow1(){
		setWindow1Acitve(false);
	}
	
	public void ActiveButtonWindow1(){
		setWindow1Acitve(true);
		useTicketNum = 1;
		
		selectInfo = SelectInfo.NONE;
		ChoiceEnd = false;
	}

	public void ActiveButtonWindow2(){
		EnableButtonWindow2(true);
	}
	
	public void DisableWindow2(){
		EnableButtonWindow2(false);
		setWindow2Active(false);
	}
	
	public void EnableButtonWindow1(bool flag){
		foreach(BoxCollider box in window1ButtonBoxList){
			if(box != null) box.enabled=flag;
		}
	}
	/// <summary>
	/// When enabling, the plus/minus limits are applied again right away, so buttons at a limit do
	/// not come back on.
	/// </summary>
	public void EnableButtonWindow2(bool flag){
		foreach(BoxCollider box in window2ButtonBoxList){
			if(box != null) box.enabled=flag;
		}
		
		if(flag){
			setAutoTicketNumCollderAll(selectInfo);
		}
	}
	
	/// <summary>
	/// Only the visible window follows sw; the other window's buttons are forced off. If both
	/// windows are active, the window 2 block runs last, so window 2 ends enabled and window 1 ends
	/// disabled.
	/// </summary>
	protected override void setButtonEnabled(bool sw){
		base.setButtonEnabled(sw);
		
		if(window1 != null && window1.gameObject.active == true){
			EnableButtonWindow1(sw);
			EnableButtonWindow2(false);
		}
		if(window2 != null && window2.gameObject.active == true){
			EnableButtonWindow2(sw);
			EnableButtonWindow1(false);
		}
	}
	
	/// <summary>
	/// Holding continue tickets selects the RED/BULE/CANCEL positions; otherwise the RED2/CANCEL2
	/// positions are used. The BULE button is then shown or hidden to match.
	/// </summary>
	public void setButtonPosWindow1(){
		bool bule_button_set_active = getBuleButtonAcitve();
		
		if(bule_button_set_active){
			for(int i = (int)ButtonPosInfo.RED;i <= (int)ButtonPosInfo.CANCEL;++i){
				GameObject obj = buttonPosObjList[i];
				if(obj == null){
					continue;
				}
				obj.transform.localPosition = buttonPosList[i];
			}
		}else{
			for(int i = (int)ButtonPosInfo.RED2;i <= (int)ButtonPosInfo.CANCEL2;++i){
				GameObject obj = buttonPosObjList[i];
				if(obj == null){
					continue;
				}
				obj.transform.localPosition = buttonPosList[i];
			}
		}
		setBuleButtonActive(bule_button_set_active);
	}
	
	/// <summary>
	/// True when the player holds at least one continue ticket.
	/// </summary>
	private bool getBuleButtonAcitve(){
		int continue_ticket = GoeUserStatusManager.Instance.getContinueTicket();
		if(continue_ticket > 0){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// SetActiveRecursively is called only when the button's current state differs from the
	/// requested one.
	/// </summary>
	private void setBuleButtonActive(bool bule_active){
		GameObject bule_button_obj = buttonPosObjList[(int)ButtonPosInfo.BULE];
		if( bule_button_obj == null ){
			return;
		}
		
		bool set_active = false;
		if(bule_button_obj.active == false){
			if(bule_active == true){
				set_active = true;
			}
		}else{
			if(bule_active == false){
				set_active = true;
			}
		}
		
		if(set_active){
			bule_button_obj.SetActiveRecursively(bule_active);
		}
	}
	
	public	void TapRedTicketChallenge()		{
		if( selectInfo !=SelectInfo.NONE )	return;
		selectInfo = SelectInfo.RED;
		
		// With fewer owned tickets than needTicketNum, this reports PayExBuy instead of advancing.
		// selectInfo stays RED until TapBuyCancel resets it.
		if(isTicketShop(SelectInfo.RED)){
			pushButton(NorvaLix.BattleMenu.PayExBuy, 0);
		}else{
			Next();
		}
	}

	public	void TapBuleTicketChallenge()		{
		if( selectInfo !=SelectInfo.NONE )	return;
		selectInfo = SelectInfo.BULE;
		
		Next();
	}
	
	public void TapCancelButton0(){
		if( selectInfo !=SelectInfo.NONE )	return;
		selectInfo = SelectInfo.CANCEL;
		pushButton(NorvaLix.BattleMenu.PayExCancel, 0);
		Close();
		setWindow1Tween(false);
		EnableButtonWindow1(false);
	}
	public void TapBuyButton(){
		if( selectInfo !=SelectInfo.NONE )	return;
		selectInfo = SelectInfo.BUY;
		pushButton(NorvaLix.BattleMenu.PayExBuy, 0);
	}
	
	/// <summary>
	/// Window 1 slides out and is deactivated after its tween duration. Window 2 is activated
	/// immediately, but its buttons are enabled only after window 2's tween duration, so taps
	/// during the slide are ignored. The ticket popup and texts are refreshed first so window 2
	/// shows values for the chosen path.
	/// </summary>
	private void Next(){
		setWindow1Tween(false);
		if(window1Tween != null){
			Invoke("DisableWindow1", window1Tween.duration);
		}
		EnableButtonWindow1(false);
		SetupTicket();
		updateTextUseTicketNumAndTiaraGetCoin();
		
		setWindow2Tween(true);
		if(window2Tween != null){
			Invoke("ActiveButtonWindow2", window2Tween.duration);
		}
		setWindow2Active(true);
		EnableButtonWindow2(false);
	}
	
	/// <summary>
	/// sidein false moves from From to To (slide out); true swaps the ends. Play then Reset
	/// restarts each tween from its new from value.
	/// </summary>
	private void setWindow1Tween( bool sidein) {
		if(window1Tween != null){
			if( !sidein ){
				window1Tween.from	= window1TweenFrom;
				window1Tween.to		= window1TweenTo;
			}else{
				window1Tween.from	= window1TweenTo;
				window1Tween.to		= window1TweenFrom;
			}
			window1Tween.Play(true);
			window1Tween.Reset();
		}
		
		if(window1TweenBuyButton != null){
			if( !sidein ){
				window1TweenBuyButton.from	= window1TweenBuyButtonFrom;
				window1TweenBuyButton.to	= window1TweenBuyButtonTo;
			}else{
				window1TweenBuyButton.from	= window1TweenBuyButtonTo;
				window1TweenBuyButton.to	= window1TweenBuyButtonFrom;
			}
			window1TweenBuyButton.Play(true);
			window1TweenBuyButton.Reset();
		}
	}
	
	/// <summary>
	/// The direction is mirrored relative to window 1: here sidein true moves from From to To.
	/// </summary>
	private void setWindow2Tween( bool sidein) {
		if(window2Tween != null){
			if( sidein ){
				window2Tween.from	= window2TweenFrom;
				window2Tween.to		= window2TweenTo;
			}else{
				window2Tween.from	= window2TweenTo;
				window2Tween.to		= window2TweenFrom;
			}
			window2Tween.Play(true);
			window2Tween.Reset();
		}
		if(window2TweenBackButton != null){
			if( sidein ){
				window2TweenBackButton.from	= window2TweenBackButtonFrom;
				window2TweenBackButton.to	= window2TweenBackButtonTo;
			}else{
				window2TweenBackButton.from	= window2TweenBackButtonTo;
				window2TweenBackButton.to	= window2TweenBackButtonFrom;
			}
			window2TweenBackButton.Play(true);
			window2TweenBackButton.Reset();
		}
	}
	
	/// <summary>
	/// Mirrors Next. Window 1 colliders are enabled at once, but its Tap handlers still ignore
	/// input until ActiveButtonWindow1 resets selectInfo to NONE after the tween.
	/// </summary>
	private void Back(){
		setWindow2Tween(false);
		if(window2Tween != null){
			Invoke("DisableWindow2", window2Tween.duration);
		}
		EnableButtonWindow2(false);
		
		setWindow1Tween(true);
		if(window1Tween != null){
			Invoke("ActiveButtonWindow1", window1Tween.duration);
		}
		setWindow1Acitve(true);
		EnableButtonWindow1(true);
	}
	
	private void setWindow1Acitve(bool sw){
		if(window1 != null){
			window1.gameObject.SetActiveRecursively(sw);
		}
		
		// The BULE button is re-evaluated whenever window 1 is shown, because activating the
		// window recursively would otherwise show it unconditionally.
		if(sw == true){
			bool bule_button_set_active = getBuleButtonAcitve();
			setBuleButtonActive(bule_button_set_active);
		}
	}
	
	private void setWindow2Active(bool sw){
		if(window2 != null){
			window2.gameObject.SetActiveRecursively(sw);
		}
	}
	
	public void TapBackButton(){
		if (ChoiceEnd) {
			return;
		}
		
		Back();
		// Setting ChoiceEnd blocks back, plus, minus and challenge until ActiveButtonWindow1 or
		// TapBuyCancel clears it.
		ChoiceEnd = true;
	}
	
	public void TapPlusButton(){
		if (ChoiceEnd) {
			return;
		}
		
		int ticket = plusTicket(useTicketNum);
		// An unchanged result means the count is already at a limit. A result of zero or less
		// happens when no tickets of the selected type are owned, because the count is capped at
		// the owned number.
		if (ticket == useTicketNum || ticket <= 0) {
			return;
		}
		
		useTicketNum = ticket;
		updateTextUseTicketNumAndTiaraGetCoin();
		
		setAutoTicketNumCollderAll(selectInfo, ticket);
	}
	
	public void TapMinusButton(){
		if (ChoiceEnd) {
			return;
		}
		
		int ticket = minusTicket(useTicketNum);
		if (ticket == useTicketNum || ticket <= 0) {
			return;
		}
		
		useTicketNum = ticket;
		updateTextUseTicketNumAndTiaraGetCoin();
		
		setAutoTicketNumCollderAll(selectInfo, ticket);
	}
	
	public void TapChallengeButton(){
		if (ChoiceEnd) {
			return;
		}
		
		selectTicketUse(selectInfo, true);
	}
	
	/// <summary>
	/// Returning from the shop clears the selection so window 1 accepts taps again.
	/// </summary>
	public void TapBuyCancel(){
		pushButton(NorvaLix.BattleMenu.PayExBuyCancel, 0);
		ChoiceEnd = false;
		selectInfo = SelectInfo.NONE;
	}
	
	public bool ChoiceEnd { get; set; }
	
	private void continueTicketZeroErrorDialogMessage(NorvaLix.CallBackType Type) {
		GoePopUpManager.Instance.RemoveDialog();
		switch (Type) {
			case NorvaLix.CallBackType.OK:
			break;
			case NorvaLix.CallBackType.CANCEL:
			case NorvaLix.CallBackType.EXTRA:
			break;
		}
	}
	
	/// <summary>
	/// With check true, a confirm dialog is shown first; with check false, the ticket is actually
	/// used. RED and any other value take the RED path.
	/// </summary>
	private void selectTicketUse(SelectInfo select_info, bool check){
		switch(select_info){
		case SelectInfo.RED:
		default:
			if(check){
				CallTiaraShipUseTicketDialog(dialogTypeRed, dialogRedTextID, dialogRedTitleTextID, useTicketNum);
			}else{
				useTicketRed();
			}
		break;
		case SelectInfo.BULE:
		if(check){
				CallTiaraShipUseTicketDialog(dialogTypeBule, dialogBuleTextID, dialogBuleTitleTextID, useTicketNum);
			}else{
				useTicketBule();
			}
		break;
		}
	}
	
	/// <summary>
	/// Reports the choice, closes the popup with window 2 sliding out, and sets ChoiceEnd so later
	/// window 2 taps are ignored.
	/// </summary>
	private void useTicketRed(){
		pushButton(NorvaLix.BattleMenu.PayExOk, 0);
		SetupTicket();
		Close(true);
		EnableButtonWindow2(false);
		
		ChoiceEnd = true;
	}
	
	private void useTicketBule(){
		pushButton(NorvaLix.BattleMenu.PayExContinueOk, 0);
		SetupTicket();
		Close(true);
		EnableButtonWindow2(false);
		
		ChoiceEnd = true;
	}
	
	/// <summary>
	/// Only the RED path can send the player to the shop.
	/// </summary>
	private bool isTicketShop(SelectInfo select_info){
		int ticket_num;
		switch(select_info){
		case SelectInfo.RED:
			ticket_num = GoeUserStatusManager.Instance.getTicket(true);
			if(ticket_num < tiaraParam.needTicketNum){
				return true;
			}
			break;
		}
		return false;
	}
	
	private void updateText(){
		string player_level_str = tiaraParam.playerLevel.ToString();
		if(labelPlayerLevel != null){
			labelPlayerLevel.text = player_level_str;
		}
		if(labelPlayerLevel2 != null){
			labelPlayerLevel2.text = player_level_str;
		}
		
		if(labelTiaraAllGetCoinNum != null){
			labelTiaraAllGetCoinNum.text = tiaraAllCoinGetNum.ToString();
		}
		if(labelTiaraAllGetCoinNum2 != null){
			// This label starts from the one-ticket value; updateTextUseTicketNumAndTiaraGetCoin
			// later replaces it with the value for the current count.
			labelTiaraAllGetCoinNum2.text = tiaraAllCoinGetNum.ToString();
		}
		
		string trap_coin_get = GoeDataTableManager.Instance.GetText(labelUseNumTextID);
		// The count comes first, followed by the looked-up text.
		trap_coin_get	= useTicketNum.ToString() + trap_coin_get;
		if(labelUseNum != null){
			labelUseNum.text = trap_coin_get;
		}
		
		if(labelUseTicketSetMax != null){
			string set_text = GoeDataTableManager.Instance.GetText(labelUseTicketSetMaxTextID);
			if( ! string.IsNullOrEmpty( set_text ) ){
				// Example: with useTicketNumMax 50, every occurrence of "%d" in the text becomes
				// "50".
				if( set_text.IndexOf( CheckTextChangeName ) >= 0 ){
					set_text = set_text.Replace(CheckTextChangeName,useTicketNumMax.ToString());
				}
				if(labelUseTicketSetMax.text != set_text){
					labelUseTicketSetMax.text = set_text;
				}
			}
		}
	}
	
	private void updateTextUseTicketNumAndTiaraGetCoin(){
		if(labelUseNum2 != null){
			// The label is built as prefix text, then the count, then suffix text.
			string use_ticket_get = 	GoeDataTableManager.Instance.GetText(useTicketNumTextID_2_1);
						use_ticket_get+= 	useTicketNum.ToString();
						use_ticket_get+= 	GoeDataTableManager.Instance.GetText(useTicketNumTextID_2_2);
			if(labelUseNum2.text != use_ticket_get){
				labelUseNum2.text = use_ticket_get;
			}
		}

		long tiara_coin_get = getTiaraCoinGetNum(tiaraParam.price, tiaraParam.allNum, useTicketNum, true);
		if(tiaraAllCoinGetNum2 != tiara_coin_get){
			// A result of zero or less never replaces the stored value, so the label keeps the
			// last positive amount.
			if(tiara_coin_get > 0){
				tiaraAllCoinGetNum2 = tiara_coin_get;
				if(labelTiaraAllGetCoinNum2 != null){
					string tiara_coin_get_str = tiaraAllCoinGetNum2.ToString();
					if(labelTiaraAllGetCoinNum2.text != tiara_coin_get_str){
						labelTiaraAllGetCoinNum2.text = tiara_coin_get_str;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// With force_ticket false, the count is first clamped by getTicketRangeNum; with true, it is
	/// used as given.
	/// </summary>
	public long getTiaraCoinGetNum(int tiara_price, int tiara_get_num, int use_ticket_num, bool force_ticket){
		int use_ticket_num_range = 1;
		if(force_ticket == false){
			use_ticket_num_range = getTicketRangeNum(use_ticket_num, true);
		}else{
			use_ticket_num_range = use_ticket_num;
		}
		
		long price = tiara_price;
		long getNum = tiara_get_num;
		long ticketRange = use_ticket_num_range;
		// Multiplies in long so the product of three ints cannot overflow int. Example: 10000 ×
		// 100 × 50 = 50,000,000.
		long ret = price * getNum * ticketRange;
		
		return ret;
	}
	
	private int plusTicket(int use_tikect_num){
		int plus_ticket_num = use_tikect_num;
		plus_ticket_num += 1;
		return getTicketRangeNum(plus_ticket_num, true);
	}
	
	private int minusTicket(int use_tikect_num){
		int plus_ticket_num = use_tikect_num;
		plus_ticket_num -= 1;
		return getTicketRangeNum(plus_ticket_num, true);
	}
	
	/// <summary>
	/// Clamps the count to the min/max range, then caps it by the tickets owned for selectInfo.
	/// Example: with the range 1 to 50 and 3 RED tickets owned, a request of 4 becomes 3. With none
	/// owned it becomes 0, which the callers reject.
	/// </summary>
	private int getTicketRangeNum(int use_ticket_num, bool have_over_check){
		int check_num = use_ticket_num;
		if(check_num < useTicketNumMin){
			check_num = useTicketNumMin;
		}else if(check_num > useTicketNumMax){
			check_num = useTicketNumMax;
		}
		
		if(have_over_check){
			int over_max_num = tiaraParam.needTicketNum;
			switch(selectInfo){
			case SelectInfo.RED:
			default:
				over_max_num = GoeUserStatusManager.Instance.getTicket(true);
				break;
			case SelectInfo.BULE:
				over_max_num = GoeUserStatusManager.Instance.getContinueTicket();
				break;
			}
			if(check_num > over_max_num){
				check_num = over_max_num;
			}
		}
		
		return check_num;
	}
	
	private string getSelectTitleStr(){
		switch(selectInfo){
		case SelectInfo.RED:
		default:
			return GoeDataTableManager.Instance.GetText(titleLabelRedTextID);
		case SelectInfo.BULE:
			return GoeDataTableManager.Instance.GetText(titleLabelBuleTextID);
		}
	}
	
	
	private void CallTiaraShipUseTicketDialog(NorvaLix.DialogType type, int textID, int titleTextID, int use_ticket_num) {
		// The count is passed to the dialog as its only option. A titleTextID of zero or less uses
		// the overload without a title.
		if( use_ticket_num < 0 || use_ticket_num > useTicketNumMax ){
			return;
		}

		CallBack.CallBack dele = new CallBack.CallBack(CallTiaraShipUseTicketDialogMessage);
		if (null == dele) return;
		
		System.Collections.ArrayList option = new System.Collections.ArrayList();
		if (null == option) return;
		option.Add(use_ticket_num);
		
		if( titleTextID <=0 ){
			GoePopUpManager.Instance.CreateDialog(type, dele, textID, option);
		}else{
			GoePopUpManager.Instance.CreateDialog(type, dele, titleTextID, textID, option);
		}
	}
	
	/// <summary>
	/// OK performs the use for the current selectInfo. Cancel or extra only closes the dialog and
	/// leaves ChoiceEnd false, so window 2 stays usable.
	/// </summary>
	private void CallTiaraShipUseTicketDialogMessage(NorvaLix.CallBackType Type) {
		GoePopUpManager.Instance.RemoveDialog();
		switch (Type) {
			case NorvaLix.CallBackType.OK:
			selectTicketUse(selectInfo, false);
			break;
			case NorvaLix.CallBackType.CANCEL:
			case NorvaLix.CallBackType.EXTRA:
			break;
		}
	}
	
	private enum Window2ButtonBoxInfo{
		BACK,
		PLUS,
		MINUS,
		CHALLENGE,
		MAX
	}
	
	/// <summary>
	/// Returns null when the list is missing, the index is out of range or the slot is empty.
	/// </summary>
	private BoxCollider getWindow2ButtonBox(Window2ButtonBoxInfo box_info){
		if(window2ButtonBoxList == null){
			return null;
		}
		if((int)box_info < 0 || (int)box_info >= window2ButtonBoxList.Length){
			return null;
		}
		if(window2ButtonBoxList[(int)box_info] == null){
			return null;
		}
		return window2ButtonBoxList[(int)box_info];
	}
	
	/// <summary>
	/// Does nothing when either window is missing or window 2 is inactive, and writes the enabled
	/// state only when it changes.
	/// </summary>
	private void enableWindow2BoxCollider(Window2ButtonBoxInfo box_info, bool enable){
		if( window1 == null || window2 == null ){
			return;
		}
		
		BoxCollider box = getWindow2ButtonBox(box_info);
		if(box == null){
			return;
		}
		if(window2.gameObject.active == false){
			return;
		}
		
		if(box.enabled != enable){
			box.enabled = enable;
		}
	}
	
	/// <summary>
	/// Decides whether the PLUS or MINUS collider should be usable. Paths other than RED or BULE
	/// are left alone, and owning no tickets disables the button. Example: with 3 tickets owned and
	/// 3 in use, PLUS is disabled and MINUS is enabled; at 1 in use, MINUS is disabled.
	/// </summary>
	private void setAutoTicketNumCollder(SelectInfo select_info, Window2ButtonBoxInfo box_info, int use_ticket_num){
		int hav_ticket = 0;
		bool box_active_set = false;
		
		switch(select_info){
		case SelectInfo.RED:
			hav_ticket = GoeUserStatusManager.Instance.getTicket(true);
			break;
		case SelectInfo.BULE:
			hav_ticket = GoeUserStatusManager.Instance.getContinueTicket();
			break;
		default:
			return;
		}
		
		if(hav_ticket <= 0){
			enableWindow2BoxCollider(box_info, false);
			return;
		}
		
		if(use_ticket_num <= 0){
			return;
		}
		
		// When the player owns and uses only the minimum, both PLUS and MINUS are disabled.
		if(use_ticket_num <= useTicketNumMin && hav_ticket <= useTicketNumMin){
			box_active_set = true;
		}
		
		switch(box_info){
		case Window2ButtonBoxInfo.PLUS:
			if(use_ticket_num >= useTicketNumMax){
				box_active_set = true;
			}else if(use_ticket_num >= hav_ticket){
				box_active_set = true;
			}
			break;
		case Window2ButtonBoxInfo.MINUS:
			if(use_ticket_num <= useTicketNumMin){
				box_active_set = true;
			}
			break;
		// Any other box is left untouched.
		default:
			return;
		}
		
		if(box_active_set){
			enableWindow2BoxCollider(box_info, false);
		}else{
			enableWindow2BoxCollider(box_info, true);
		}
	}
	
	/// <summary>
	/// Checks the limits against the stored useTicketNum. The overload below checks them against a
	/// count passed by the caller.
	/// </summary>
	private void setAutoTicketNumCollderAll(SelectInfo select_info){
		setAutoTicketNumCollder(select_info, Window2ButtonBoxInfo.PLUS, useTicketNum);
		setAutoTicketNumCollder(select_info, Window2ButtonBoxInfo.MINUS, useTicketNum);
	}
	
	private void setAutoTicketNumCollderAll(SelectInfo select_info, int use_ticket_num){
		setAutoTicketNumCollder(select_info, Window2ButtonBoxInfo.PLUS, use_ticket_num);
		setAutoTicketNumCollder(select_info, Window2ButtonBoxInfo.MINUS, use_ticket_num);
	}
}
