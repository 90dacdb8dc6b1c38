/*
 * Fills the search confirmation dialog from the current search settings and slides it in. On Yes
 * or No it slides out and hands back to GoeEmployeeSearch, which either sends the search or
 * closes.
 */
using UnityEngine;

/// <summary>
/// Asks before the supporter search starts: the chosen supporter, destination and item. Yes sends
/// the search (GoeEmployeeSearch.StartPostAPI), No closes.
/// </summary>
public class GoeSearchStartCheckDialog : MonoBehaviour
{
	public GoeEmployeeSearch EmployeeSearch;
	public TweenPosition tPosition;
	public GameObject SupporterIconRoot;
	public GameObject DestinationIconRoot;
	public GameObject ItemIconRoot;
	public UILabel DestinationLabel;

	private GameObject SupporterIcon = null;
	private GameObject DestinationIcon = null;
	private GameObject ItemIcon = null;

	public void DrawSearchStartCheckDialog()
	{
		SearchSettingsData ssd = EmployeeSearch.GetSSD();
		// An id of 0 or less means that slot was not chosen; its icon and label are then left as
		// they were.
		if (ssd.SupporterID > 0) SupporterIcon = EmployeeSearch.SetItemIcon(ssd.SupporterID, SupporterIcon, SupporterIconRoot);
		if (ssd.SearchDestination > 0)
		{
			DestinationIcon = EmployeeSearch.SetItemIcon(ssd.SearchDestination, DestinationIcon, DestinationIconRoot);
			if (DestinationLabel != null)
			{
				// The destination's name text id is read from the "text" column of its itemdatas
				// row.
				DestinationLabel.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", ssd.SearchDestination, "text"));
			}
		}
		if (ssd.AuxiliaryItem > 0) ItemIcon = EmployeeSearch.SetItemIcon(ssd.AuxiliaryItem, ItemIcon, ItemIconRoot);

		if (tPosition != null) tPosition.Play(true);
	}

	public void TapYesButton()
	{
		if (tPosition != null) tPosition.Play(false);
		EmployeeSearch.StartPostAPI();
	}

	public void TapNoButton()
	{
		if (tPosition != null) tPosition.Play(false);
		EmployeeSearch.CloseStartCheckDialog();
	}

	public void RecycleItemIcon()
	{
		if (SupporterIcon != null) GoeIconPoolManager.Instance.RecycleItemIcon(SupporterIcon);
		if (DestinationIcon != null) GoeIconPoolManager.Instance.RecycleItemIcon(DestinationIcon);
		if (ItemIcon != null) GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
		// The fields are cleared so that a later draw or recycle starts from no icons.
		SupporterIcon = DestinationIcon = ItemIcon = null;
	}
}
