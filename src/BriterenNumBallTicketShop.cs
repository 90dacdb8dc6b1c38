/*
 * A numbered ball shows its index on a label, swaps between two sprites for a big or small look,
 * and passes taps to the tap manager along with that index.
 */
using UnityEngine;

public class BriterenNumBallTicketShop : MonoBehaviour
{
	public UISprite Image;

	public UILabel Number;

	public BriterenPackageFrmaeTapManager TapManager;

	/// <summary>
	/// Stays -1 until SetNumber assigns it, so a tap before then passes -1.
	/// </summary>
	public int Index = -1;

	private string BigImage = "ic_page01_b";
	private string SmallImage = "ic_page01_c";

	private Vector3 BigScale = new Vector3(30, 30, 1);
	private Vector3 SmallScale = new Vector3(24, 24, 1);

	public void SetImage(bool _big)
	{
		if (_big == true)
		{
			Image.spriteName = BigImage;
		}
		else
		{
			Image.spriteName = SmallImage;
		}
	}

	public void SetNumber(int index)
	{
		Index = index;
		Number.text = Index.ToString();
	}

	void TapNumBall()
	{
		TapManager.TapBallMove(Index);
	}
}
