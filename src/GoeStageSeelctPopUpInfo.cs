/*
 * Fills a shared info pop-up's title and text according to its type and slides it in; OK slides it
 * back out without deactivating anything.
 */
using UnityEngine;

public class GoeStageSeelctPopUpInfo : MonoBehaviour
{
	public enum PopUpType{
		NEW_INFO,
		HELPER,
		MESSAGE,
	}	
		
	public UILabel Title;
	public UILabel Text;
	public BriterenStageSelect StageSelect;
	
	public TweenPosition tPosition;
	
	public void UpdatePopUp(PopUpType type, int num, string message)
	{
		//Title
		{	
			
			switch(type)
			{
			case PopUpType.NEW_INFO:
				Title.text = GoeDataTableManager.Instance.GetText( 4000091 );
				break;
				
			case PopUpType.HELPER:
				Title.text = GoeDataTableManager.Instance.GetText( 4000092 );
				break;			
			case PopUpType.MESSAGE :
				Title.text = GoeDataTableManager.Instance.GetText( 4000093 );
				break;
			}
		}
		
		//Text
		{
			switch(type)
			{
			// NEW_INFO and HELPER put num in place of %d in a table text, while MESSAGE shows
			// message as given and ignores num.
			case PopUpType.NEW_INFO:
				{
					string temp = GoeDataTableManager.Instance.GetText( 4000089 );
					temp = temp.Replace("%d", num.ToString());
					Text.text = temp;
				}
				break;
				
			case PopUpType.HELPER:
				{
					string temp = GoeDataTableManager.Instance.GetText( 4000090 );
					temp = temp.Replace("%d", num.ToString());
					Text.text = temp;
				}
				break;
			case PopUpType.MESSAGE:
				{
					Text.text = message;
				}
				break;
			}
		}
		
		tPosition.Play(true);
	}
	
	
	public void TapOkButton()
	{
		tPosition.Play(false);
	}
}
