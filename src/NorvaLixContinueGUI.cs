/*
 * Runs the battle continue dialog: it registers itself on NorvaLixManager.Instance, waits for
 * ticket data, and then polls the user's ticket count every few seconds so the counters, cap text,
 * buttons and layout stay current. Each tap handler records the tap in selectButtonInfo and
 * forwards a battle menu value through pushButton. A second tap is ignored until selectButtonInfo
 * returns to None. Opening and closing the ticket shop blacks out the screen first and then shows
 * or hides the shop panel on a timed Invoke, so the swap happens while the screen is dark.
 */
using UnityEngine;
using System.Collections;

public class NorvaLixContinueGUI : NorvaLixGUIBase {
    /// <summary>
    /// Records which button was tapped last. Anything other than None blocks the tap handlers, so
    /// only one menu value is sent per dialog showing.
    /// </summary>
    public enum SelectButtonInfo{
        None,
        TapContinueOk,
        TapOk,
        TapCancel,
        TapBuy,
        TapBuyCancel,
    }
    public SelectButtonInfo selectButtonInfo;
    
    public UILabel TitleLabel;
    public UILabel MatterLabel;
    public UILabel TicketLabel;
    public UILabel OkButtonLabel;
    public UILabel CancelButtonLabel;
    public UILabel CapLabel;
    public GameObject okButtonObject;
 	public GameObject buyButtonObject;
    public NorvaLixContinueTicketShopGUI ticketShop;
    /// <summary>
    /// Last count passed to SetTicketCount. AddTicketCount adjusts it locally without re-reading
    /// the user status.
    /// </summary>
    int ticketCount = 0;
    public GoeNumberAnimationGUI ticketCountGUI;
    public GoeNumberAnimationGUI continueticketCountGUI;

    /// <summary>
    /// Seconds between ticket polls. nextCheckTime counts down from this value every frame.
    /// </summary>
    float nextCheckTimeInterval = 3.0f;
    int oldTicketNum;
    float nextCheckTime;

    [System.Serializable]
    private struct TicketBox {
        [SerializeField]
        private GameObject m_BgSprite;
        [SerializeField]
        private GameObject m_TicketSprite;
        [SerializeField]
        private GameObject m_PekeSprite;
        [SerializeField]
        private GameObject m_TicketNumberLabel;

        public GameObject BgSprite {
            get { return m_BgSprite; }
        }

        public GameObject TicketSprite {
            get { return m_TicketSprite; }
        }

        public GameObject PekeSprite {
            get { return m_PekeSprite; }
        }

        public GameObject TicketNumberLabel {
            get { return m_TicketNumberLabel; }
        }
    }

    /// <summary>
    /// The numeric values 0 to 3 are used directly as indexes into ticketBoxs, so the inspector
    /// order of that array must match this order.
    /// </summary>
    private enum TicketBoxIndex {
        NecessaryPremiumTicket,
        NecessaryChallengeTicket,
        HavePremiumTicket,
        HaveChallengeTicket,
    }
    
    [SerializeField]
    private GameObject challengeTicketContinueButtonObject;
    [SerializeField]
    private GoeTextController ticketMessageLabel;
    [SerializeField]
    private TicketBox[] ticketBoxs;
    [SerializeField]
    private GameObject cancelButtonObject;
    [SerializeField]
    private GameObject necessaryObject;
    [SerializeField]
    private GameObject haveObject;

    /// <summary>
    /// Extra delay, in seconds, between the cancel notification and hiding the shop in
    /// CloseTicketShopEx.
    /// </summary>
    public float shipBonusCloseWait = 0.3F;

    // Use this for initialization
    IEnumerator Start () {
        // Registration lets the manager reach this dialog. OnDestroy clears it again so the
        // manager does not keep a destroyed object.
        if(NorvaLixManager.Instance){
            NorvaLixManager.Instance.battleContinueGUI = this;
        }

        if(ticketShop != null){
            ticketShop.Init();
        }

        while( ticketShop.Ticket.refreshTicketDataFlag ) yield return new WaitForEndOfFrame();
    
        EnableTicketShop(false);
        // Seeds the poll baseline so the first check only redraws if the count has changed since
        // startup.
        oldTicketNum = GoeUserStatusManager.Instance.getTicket(true);
        nextCheckTime = nextCheckTimeInterval;
        selectButtonInfo = SelectButtonInfo.None;
    }

    void OnDestroy(){
        if(NorvaLixManager.Instance){
            NorvaLixManager.Instance.battleContinueGUI = null;
        }
    }

    protected override void Update () {
        base.Update();
        CheckTicketNum();
    }
    
    public void CheckTicketNum(){
        // Counts down by frame time. When the countdown passes below zero it restarts at the full
        // interval and drops the overshoot, so at 60 fps a check runs about every 180 frames.
        nextCheckTime -= Time.deltaTime;
        if(nextCheckTime < 0){
            nextCheckTime = nextCheckTimeInterval;
            int ticketNum = GoeUserStatusManager.Instance.getTicket(true);
            // Redraws with animation and button checks only on a change. The baseline is updated
            // afterwards, so an unchanged count costs nothing.
            if(oldTicketNum != ticketNum){
                SetTicketCount(ticketNum, true, true);
                oldTicketNum = ticketNum;
            }
        }
    }
    
    /// <summary>
    /// num is the ticket count to show. anime chooses an animated counter over an instant one.
    /// buttonCheck decides whether the ok and buy buttons are swapped according to num. The layout
    /// branch at the end always runs and depends only on the treasure ship chase flag.
    /// </summary>
    public void SetTicketCount(int num, bool anime, bool buttonCheck){
        bool chaseTreasureShip = GoeDynamicStatusManager.Instance.IsChaseTreasureShipBattle();
        
        ticketCount = num;
        if(ticketCountGUI){
            if(anime){
                ticketCountGUI.SetNumberAnime1(num);
            }else{
                ticketCountGUI.SetNumber(num);
            }
        }
        
        if(continueticketCountGUI){
            if(anime){
                continueticketCountGUI.SetNumberAnime1(GoeUserStatusManager.Instance.getContinueTicket());
            }else{
                continueticketCountGUI.SetNumber(GoeUserStatusManager.Instance.getContinueTicket());
            }
        }

        if(CapLabel){
            string capText = GoeDataTableManager.Instance.GetText(2005012);

            int total = 0;
            // In a treasure ship chase the cap counts only the ticket count. Otherwise continue
            // tickets are added: with num 3 and 2 continue tickets, total is 5.
            if(chaseTreasureShip)
            {
                total = ticketCount;
            }
            else
            {
                total = ticketCount + GoeUserStatusManager.Instance.getContinueTicket();
            }

            // Every "%d" in the table text is replaced by the total. Text without the marker is
            // shown as it is.
            if(capText.IndexOf("%d") >= 0){
                capText = capText.Replace("%d", total.ToString());
            }
            CapLabel.text = capText;
        }
        
        if(buttonCheck){
            // Only num decides here, not continue tickets. At 0 or below the buy button replaces
            // the ok button. With 1 or more, ok is shown and buy is hidden.
            if(num <= 0){
                if(okButtonObject != null){
                	okButtonObject.SetActiveRecursively(false);
                }
                if(buyButtonObject != null){
                	buyButtonObject.SetActiveRecursively(true);
                }
            }else{
                if(okButtonObject != null){
                	okButtonObject.SetActiveRecursively(true);
                }
                if(buyButtonObject != null){
                	buyButtonObject.SetActiveRecursively(false);
                }
            }
        }

        // Chase mode hides the challenge ticket button and the challenge ticket cells, and moves
        // the remaining buttons inward. The else branch restores these states and positions. Each
        // value is set absolutely, so repeated calls always give the same layout for the same
        // flag.
        if(chaseTreasureShip)
        {
            if(challengeTicketContinueButtonObject != null)
            {
                challengeTicketContinueButtonObject.SetActive(false);
            }
            
            if(ticketBoxs != null)
            {
                TicketBoxIndex[] targetIndexs = new TicketBoxIndex[]
                    {
                        TicketBoxIndex.NecessaryChallengeTicket,
                        TicketBoxIndex.HaveChallengeTicket
                    };
                for(int i = 0; i < targetIndexs.Length; i++)
                {
                    // Skips an index the array is too short for. With only two cells assigned,
                    // NecessaryChallengeTicket (1) is handled and HaveChallengeTicket (3) is
                    // skipped.
                    if(ticketBoxs.Length <= (int)targetIndexs[i])
                        continue;

                    if(ticketBoxs[(int)targetIndexs[i]].BgSprite != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].BgSprite.SetActive(false);
                    }
                    if(ticketBoxs[(int)targetIndexs[i]].TicketSprite != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].TicketSprite.SetActive(false);
                    }
                    if(ticketBoxs[(int)targetIndexs[i]].PekeSprite != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].PekeSprite.SetActive(false);
                    }
                    if(ticketBoxs[(int)targetIndexs[i]].TicketNumberLabel != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].TicketNumberLabel.SetActive(false);
                    }
                }
            }

            // Only the x coordinate of each object is overwritten. y and z keep their current
            // values.
            Vector3 pos = Vector3.zero;

            if(okButtonObject != null)
            {
                pos = okButtonObject.transform.localPosition;
                pos.x = -100f;
                okButtonObject.transform.localPosition = pos;
            }
            if(buyButtonObject != null)
            {
                pos = buyButtonObject.transform.localPosition;
                pos.x = -100f;
                buyButtonObject.transform.localPosition = pos;
            }
            if(cancelButtonObject != null)
            {
                pos = cancelButtonObject.transform.localPosition;
                pos.x = 100f;
                cancelButtonObject.transform.localPosition = pos;
            }

            if(necessaryObject != null)
            {
                pos = necessaryObject.transform.localPosition;
                pos.x = 82f;
                necessaryObject.transform.localPosition = pos;
            }

            if(haveObject != null)
            {
                pos = haveObject.transform.localPosition;
                pos.x = 82f;
                haveObject.transform.localPosition = pos;
            }

            if(ticketMessageLabel != null)
            {
                // Switches the message text ID to match the chase layout and refreshes the label
                // at once.
                ticketMessageLabel.TextID = 2005023;
                ticketMessageLabel.UpdateText();
            }
        }
        else
        {
            if(challengeTicketContinueButtonObject != null)
            {
                challengeTicketContinueButtonObject.SetActive(true);
            }
            
            if(ticketBoxs != null)
            {
                TicketBoxIndex[] targetIndexs = new TicketBoxIndex[]
                    {
                        TicketBoxIndex.NecessaryChallengeTicket,
                        TicketBoxIndex.HaveChallengeTicket
                    };
                for(int i = 0; i < targetIndexs.Length; i++)
                {
                    if(ticketBoxs.Length <= (int)targetIndexs[i])
                        continue;

                    if(ticketBoxs[(int)targetIndexs[i]].BgSprite != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].BgSprite.SetActive(true);
                    }
                    if(ticketBoxs[(int)targetIndexs[i]].TicketSprite != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].TicketSprite.SetActive(true);
                    }
                    if(ticketBoxs[(int)targetIndexs[i]].PekeSprite != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].PekeSprite.SetActive(true);
                    }
                    if(ticketBoxs[(int)targetIndexs[i]].TicketNumberLabel != null)
                    {
                        ticketBoxs[(int)targetIndexs[i]].TicketNumberLabel.SetActive(true);
                    }
                }
            }

            Vector3 pos = Vector3.zero;

            if(okButtonObject != null)
            {
                pos = okButtonObject.transform.localPosition;
                pos.x = -200f;
                okButtonObject.transform.localPosition = pos;
            }
            if(buyButtonObject != null)
            {
                pos = buyButtonObject.transform.localPosition;
                pos.x = -200f;
                buyButtonObject.transform.localPosition = pos;
            }
            if(cancelButtonObject != null)
            {
                pos = cancelButtonObject.transform.localPosition;
                pos.x = 200f;
                cancelButtonObject.transform.localPosition = pos;
            }

            if(necessaryObject != null)
            {
                pos = necessaryObject.transform.localPosition;
                pos.x = 0f;
                necessaryObject.transform.localPosition = pos;
            }

            if(haveObject != null)
            {
                pos = haveObject.transform.localPosition;
                pos.x = 0f;
                haveObject.transform.localPosition = pos;
            }

            if(ticketMessageLabel != null)
            {
                ticketMessageLabel.TextID = 2005004;
                ticketMessageLabel.UpdateText();
            }
        }
    }

    public void AddTicketCount(int add){
        // Clamped at zero: a count of 1 with add -3 becomes 0. Only the main counter is animated.
        // The cap label and buttons are left unchanged.
        ticketCount = Mathf.Max(ticketCount + add, 0);
        if(ticketCountGUI){
            ticketCountGUI.SetNumberAnime1(ticketCount);
        }
    }

    public override void ShowWindow(bool sw){
        base.ShowWindow(sw);
        
        // The shop mask is updated and the shop is hidden on both show and hide. Only showing
        // resets the tap guard, which makes the buttons usable again.
        ticketShop.Ticket.UpdateMask(false);
        EnableTicketShop(false);
        if(sw){
            selectButtonInfo = SelectButtonInfo.None;
        }
    }

    public override void ChangeScreenRotation (NorvaLixGUIBase.ScreenRotation sr){
        base.ChangeScreenRotation (sr);
        
        GoeSceneManager.SCREEN_ACPECT sa;
        // Maps V to VERTICAL and every other rotation to HORIZONTAL. The shop ignores the change
        // while it is not shown.
        if(sr == ScreenRotation.V)
            sa = GoeSceneManager.SCREEN_ACPECT.VERTICAL;
        else
            sa = GoeSceneManager.SCREEN_ACPECT.HORIZONTAL;
        
        if(ticketShop != null)
            ticketShop.ChangeScreenRotation(sa);
    }

    public void OpenTicketShop(){
        GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);
        // Invoke calls by method name string, so renaming ActiveTicketShopWindow would silently
        // stop the shop from opening.
        Invoke("ActiveTicketShopWindow", GoeDynamicStatusManager.Instance.FadeTime);
    }
    public void OpenTicketShopEx()
    {
        GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);

        if(NorvaLixManager.Instance)
        {
            // The manager is notified right away, before the delayed shop display.
            NorvaLixManager.Instance.NortifyMenuButton(NorvaLix.BattleMenu.PayExBuySetup, 0);
        }

        Invoke("ActiveTicketShopWindow", GoeDynamicStatusManager.Instance.FadeTime);
    }

    public void CloseTicketShop(){
        GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);
        // The extra 0.05 seconds makes the hide land after the blackout of FadeTime has finished.
        Invoke("NonActiveTicketShopWindow", GoeDynamicStatusManager.Instance.FadeTime + 0.05f);
    }

    public void CloseTicketShopEx()
    {
        GoeFadeSingleton.Instance.BlackOut(GoeDynamicStatusManager.Instance.FadeTime);
        
        // Total delay before the shop hides is FadeTime + 0.05 + shipBonusCloseWait: with FadeTime
        // 0.5 and the default wait, that is 0.85 seconds.
        Invoke("NonActiveTicketShopWindowExSetup", GoeDynamicStatusManager.Instance.FadeTime + 0.05f);
    }

    void ActiveTicketShopWindow(){
        // Fades back in while the shop panel is enabled, so the panel appears as the screen
        // brightens.
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

        EnableTicketShop(true);
    }
    
    void NonActiveTicketShopWindow(){
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

        EnableTicketShop(false);

        // Resetting the guard lets the dialog's buttons respond again after a buy or buy-cancel
        // tap.
        selectButtonInfo = SelectButtonInfo.None;
    }
    
    void NonActiveTicketShopWindowExSetup()
    {
        if(NorvaLixManager.Instance)
        {
            NorvaLixManager.Instance.NortifyMenuButton(NorvaLix.BattleMenu.PayExBuyCancelSetup, 0);
        }

        Invoke( "NonActiveTicketShopWindow", shipBonusCloseWait );
    }
    
    public void EnableTicketShop(bool flag)
    {
        if(flag){
            if(ticketShop != null)
            {
                ticketShop.Show();
            }
        }else{
            if(ticketShop != null)
            {
                ticketShop.Hide();
            }
        }
    }

    public void TapContinueOkButton(){
        // Ignores the tap unless no button has been handled since the last reset. TapOkButton,
        // TapCancelButton and TapBuyButton guard the same way.
        if(selectButtonInfo != SelectButtonInfo.None) return;
          
        selectButtonInfo = SelectButtonInfo.TapContinueOk;
        pushButton(NorvaLix.BattleMenu.ContinueTicketOk, 0);
    }

    public void TapOkButton(){
        if(selectButtonInfo != SelectButtonInfo.None) return;
          
        selectButtonInfo = SelectButtonInfo.TapOk;
        pushButton(NorvaLix.BattleMenu.ContinueOk, 0);
    }

    public void TapCancelButton(){
        if(selectButtonInfo != SelectButtonInfo.None) return;
          
        selectButtonInfo = SelectButtonInfo.TapCancel;
        pushButton(NorvaLix.BattleMenu.ContinueCancel, 0);
    }
    
    public void TapBuyButton(){
        if(selectButtonInfo != SelectButtonInfo.None) return;

        selectButtonInfo = SelectButtonInfo.TapBuy;
        pushButton(NorvaLix.BattleMenu.ContinueBuy, 0);
    }

    public void TapBuyCancel(){
        // Valid only right after TapBuy. Any other state ignores the call, including a second buy
        // cancel.
        if(selectButtonInfo != SelectButtonInfo.TapBuy)return;

        selectButtonInfo = SelectButtonInfo.TapBuyCancel;
        pushButton(NorvaLix.BattleMenu.ContinueBuyCancel, 0);
    }
}
