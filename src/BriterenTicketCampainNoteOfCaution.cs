/*
 * Sets up the caution section of the ticket campaign popup: Awake fills the URL label from a text
 * ID, taps and presses forward to the popup, and Initialize shows the new or old label depending
 * on IsEnableBuyPremiumTicketForFirstTime.
 */
using UnityEngine;

public class BriterenTicketCampainNoteOfCaution : MonoBehaviour {

	public UILabel URL;

	public GoeTicketCampainPopUp TicketCampainPopUp;
	
    [SerializeField]
    private UILabel m_OldLabel;
    [SerializeField]
    private UILabel m_NewLabel;

	void Awake()
	{
		string URLStr = GoeDataTableManager.Instance.GetText(800002007);
		URL.text = URLStr;
	}
	
	private void TapURL()
	{
		TicketCampainPopUp.TapCampainURL();
	}
	
	private void PressURL()
	{
		TicketCampainPopUp.SceneTap();
	}
	
	
	/// <summary>
	/// Exactly one label is turned on, and each is null-checked, so either may be left unassigned.
	/// </summary>
	public void Initialize()
	{
		// Normal Ticket NoteItem off
        if ( GoeDynamicStatusManager.Instance.IsEnableBuyPremiumTicketForFirstTime() )
        {
            if(m_OldLabel != null)
            {
                m_OldLabel.enabled = false;
            }
            if(m_NewLabel != null)
            {
                m_NewLabel.enabled = true;
            }
        }
        else
        {
            if(m_OldLabel != null)
            {
                m_OldLabel.enabled = true;
            }
            if(m_NewLabel != null)
            {
                m_NewLabel.enabled = false;
            }
        }
	}
}
