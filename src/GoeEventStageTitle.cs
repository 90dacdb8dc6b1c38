/*
 * Fills the title and two text labels from the data table's text lookup.
 */
using UnityEngine;

public class GoeEventStageTitle : MonoBehaviour
{

	public UILabel Title;
	public UILabel Text;
	public UILabel Text2;
	public UISprite BG;
	public GoeRangeGUI RangeGUI;
	public GameObject TitleObject;

	public void SetTitle(int id, int text)
	{
		this.Title.text = GoeDataTableManager.Instance.GetText( id );
		this.Text.text = GoeDataTableManager.Instance.GetText( text );
		// The second text uses the next ID, so text 500 shows 500 and 501.
		this.Text2.text = GoeDataTableManager.Instance.GetText( text + 1 );
		return ;
	}

}
