/*
 * Shows a given string in the message label of a popup.
 */
using UnityEngine;

public class GoeInfoPopUpMessage : MonoBehaviour
{
	public UILabel Message;

	public void SetMessage(string _mes)
	{
		this.Message.text = _mes;
	}
}
