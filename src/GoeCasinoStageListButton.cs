/*
 * One entry of the casino stage list. SetUpButton fills in the icon, name and optional campaign
 * text for a stage ID and stores where to report a tap. TapStageButton sends that ID to the
 * target's named method.
 */
using UnityEngine;

using NorvaLix;

public class GoeCasinoStageListButton : MonoBehaviour
{
	public UILabel StageName;
	public UISprite CasinoIcon;
	public UILabel CasinoCampainLabel;
	public UIDragPanelContents	DragPanelContents;

	private int			StageID;
	private GameObject	Target;
	private	string		Function;

	public	void	SetUpButton(int _id,UIDraggablePanel _panel,GameObject _target,string _function)
	{
		this.StageID							= _id;
		this.Target								= _target;
		this.Function							= _function;
		// Linking the panel lets a drag that starts on this button scroll the list.
		this.DragPanelContents.draggablePanel	= _panel;

		GoeGenericFunction.Instance.SetCasinoIconSPrite(this.StageID,this.CasinoIcon);
		this.StageName.text = GoeGenericFunction.Instance.GetCasinoStageName(this.StageID);

		int TextID = 0;
		if ( GoeGenericFunction.Instance.CheckInSessionCasinoCampain(out TextID, this.StageID) == false ) 
		{
			this.CasinoCampainLabel.enabled = false;
		}
		else
		{
			this.CasinoCampainLabel.enabled = true;
			this.CasinoCampainLabel.text = GoeDataTableManager.Instance.GetText(TextID);
		}
	}


	private void TapStageButton()
	{
		Target.SendMessage(Function,StageID);
	}
}
