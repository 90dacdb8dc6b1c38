/*
 * Wraps the ticket shop panel that the continue dialog and ship bonus screen show and hide. Paired
 * labels, panels and number counters use index 0 for horizontal and 1 for vertical, and only the
 * pair for the current orientation is enabled. While the component is enabled it listens for the
 * back button and closes the top open shop layer first. When no layer is open, it cancels the
 * purchase through whichever caller GUI is open. It also polls the ticket count every few seconds
 * and reanimates the counter on a change.
 */
using UnityEngine;

public class NorvaLixContinueTicketShopGUI : MonoBehaviour {
    public NorvaLixContinueGUI continueGui;
    public NorvaLixExShipBonusGUI  exShipBonusGui;
    public GoeTicketShop    Ticket;
    public UILabel[]        TicketLabel;
    public UIPanel[]        TicketPanel;
    public UIPanel[]   ticketRootPanel;
    public BoxCollider[] ticketRootBox;

    public GoeNumberAnimationGUI[] redTicketNumberGUI;
    public GoeBackButton    BackButtonScr;
   
    int oldTicketNum;
    float nextCheckTimeInterval = 3.0f;
    float nextCheckTime;
    public GoeHelpButton HelpButton;
    
    
    public bool IsShow{
        get;
        set;
    }
    void OnEnable(){
        // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
        // object off the static event.
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }
    void OnDisable(){
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }
    /// <summary>
    /// Must run before the first poll: it sets the baseline count and the countdown.
    /// </summary>
    public void Init() {
        BackButtonScr.SetTitleLabel(2008010);
        oldTicketNum = GoeUserStatusManager.Instance.getTicket(true);
        nextCheckTime = nextCheckTimeInterval;
    }
    void Update(){
        CheckTicketNum();
    }
    
    public void CheckTicketNum(){
        nextCheckTime -= Time.deltaTime;
        if(nextCheckTime < 0){
            nextCheckTime = nextCheckTimeInterval;
            int num = GoeUserStatusManager.Instance.getTicket(true);
            if(oldTicketNum != num){
                oldTicketNum = num;
                UpdateTicketDisp();
            }
        }
    }
    
    public void Show(){
        TicketRootEnable(true);
        // Both orientations are cleared first and then only the current one is enabled, so
        // switching orientation never leaves both visible.
        EraseTicketGUI();
        UpdateTicketGUI();
        Ticket.UpdateScenePanel(true);
        Ticket.Init(BackButtonScr.TitleLabel, 2008010);
        IsShow = true;
    }
    public void Hide(){
        TicketRootEnable(false);
        Ticket.UpdateScenePanel(false);
        IsShow = false;
    }

    public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect){
        if(!IsShow)
            return;

        TicketPanel[0].enabled = false;
        TicketPanel[1].enabled = false;
        
        EraseTicketGUI();
        UpdateTicketGUI();

        if(Ticket.WebViewerScr != null)
            Ticket.WebViewerScr.UpdateinlineWebView();
    }

    void EraseTicketGUI(){
        // The loop is fixed at two, so TicketLabel, TicketPanel and redTicketNumberGUI each need
        // at least two entries.
        for (int i = 0; i < 2; i++) {
            TicketLabel[i].enabled = false;
            TicketPanel[i].enabled = false;
            redTicketNumberGUI[i].SetNumber(GoeUserStatusManager.Instance.getTicket(false));
        }
    }
    void UpdateTicketGUI(){
        int h = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
            h = 1;
        }
        
        TicketLabel[h].enabled = true;
        TicketPanel[h].enabled = true;
        redTicketNumberGUI[h].SetNumber(GoeUserStatusManager.Instance.getTicket(true));
    }

    public void SuccessPurchase() {
        // Anything other than an ok purchase result leaves the display untouched.
        if (GoePurchaseManager.Instance.ResultCodeVal != GoePurchaseManager.ResultCode.s_Ok) return;
        
        int	h = 0;
        if (GoeSceneManager.Instance.ScreenAcpect== GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
            h = 1;
        }
        
        int ticketval = GoeUserStatusManager.Instance.getTicket(true);


        // On the second event stage one ticket is taken off and saved, floored at zero: 5 becomes
        // 4, and 0 stays 0.
        if( NorvaLixManager.Instance.EventStageisSecond )
        {
            ticketval--;
            if(ticketval < 0)
            {
                ticketval = 0;
            }
            GoeUserStatusManager.Instance.saveTicket(true, ticketval);
        }


        redTicketNumberGUI[h].SetNumberAnime1(ticketval);

        // Updating the baseline stops the next poll from redrawing the same value again.
        oldTicketNum = ticketval;
        
        UpdateTicketDisp();


        NorvaLixManager.Instance.ResumeSnapshot( false, true );


    }

    public void UpdateTicketDisp() {
        int	h = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) {
            h = 1;
        }

        int ticket = GoeUserStatusManager.Instance.getTicket(true);
        redTicketNumberGUI[h].SetNumberAnime1(ticket);    
        
    }
    
    void TicketRootEnable(bool flag){
        foreach(UIPanel p in ticketRootPanel){
            p.enabled = flag;
        }
        foreach(BoxCollider c in ticketRootBox){
            c.gameObject.active = flag;
        }        
        HelpButton.gameObject. SetActiveRecursively( flag );
    }
    
    private void inputBackButtonEvent(){
        if(!IsShow)
            return;
        
        // Back presses are ignored while a popup is drawn, a fade is running or a buy request is
        // pending, so a purchase is never interrupted.
        if(GoePopUpManager.Instance.CheckDrawPopUp() || GoeFadeSingleton.Instance.isFade)
            return;
        
        if(Ticket == null || Ticket.BuyRequestFlag) 
            return;
        
        // Closes only the topmost layer, in this priority order: web view, then the two popups,
        // then the campaign popup, then the package list. Only when none is open is the shop
        // itself cancelled.
        if( Ticket.WebViewerScr != null){
            Ticket.WebViewerScr.CloseDestroy();
        }else if (Ticket.DrawOyurushi == true) {
            Ticket.TapOyurushiNOButton();
        } else if (Ticket.DrawPurchaseHistory == true) {
            Ticket.TapPurchaseHistoryOKButton();
        } else if (Ticket.DrawTicketCampainPopUp == true) {
            Ticket.TapTicketCampainPopUpBackKey();
        } else if (Ticket.DrawPackageFrame == true) {
            Ticket.ClosePackageItemList(false);
        } else {
            Ticket.DisablesMaskCollider();
            Ticket.StopAllAction = true;

            // Routes the cancel to the ship bonus screen when it is open, otherwise to the
            // continue dialog, whose TapBuyCancel acts only after TapBuy.
            if(exShipBonusGui != null && exShipBonusGui.IsOpen())
            {
                exShipBonusGui.TapBuyCancel();
            }
            else
            {
                continueGui.TapBuyCancel();
            }
        }
        
        // No sound is played when the campaign popup is showing an item preview. Every other back
        // press plays it.
        if(Ticket.DrawTicketCampainPopUp == true && Ticket.TicketCampainPopUpScr != null && Ticket.TicketCampainPopUpScr.DrawItemPreView){
        }
        else{
            GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1f, 1f);
        }
        
    }
}
