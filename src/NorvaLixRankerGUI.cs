/*
 * Shows one row of a ranking list (a rank badge or number, a name and a coin total) and keeps its
 * own coin tally next to the animated coin display. Init must run first: it sets the rank, then
 * either fills the name and coins or hides both for an empty slot. AddCoin1 raises the stored
 * tally and starts the display's add animation. GetCoinCount returns the stored tally, while
 * GetDispCoinCount asks the display for the number it currently shows.
 */
using UnityEngine;

public class NorvaLixRankerGUI : MonoBehaviour {

	public UILabel nameLabel;
	public UISprite rankSprite;
	public UILabel rankLabel;
	public GameObject coinTop;
	public GoeNumberAnimationGUI coinGUI;

	private long coinCount = 0;

	public Vector3 scaleCrownIconRank1;
	public Vector3 scaleCrownIconRank2;
	public Vector3 scaleCrownIconRank3;

	public void Init(int rank, string rname, long rcoin, bool selfFlag, bool empty) {
		SetRank( rank );
		if( !empty ) {
			nameLabel.text = rname;
			// The local player's name gets a different colour from every other row.
			if ( selfFlag ) {
				nameLabel.color = new Color( 0, 0.686f, 1 );
			} else {
				nameLabel.color = new Color( 0.392f, 1, 0.313f );
			}

			coinCount = rcoin;
			coinGUI.SetNumber( rcoin, true );
		} else {
			nameLabel.gameObject.active = false;
			coinTop.SetActiveRecursively( false );
		}
	}

	public void SetRank( int rank ) {
		// Rank 7 becomes "0007", so object names sort in rank order for ranks up to 9999.
		gameObject.name = string.Format("{0:D4}", rank);

		// Any rank of 3 or below takes this branch, including 0 or negative values. Those get a
		// sprite name ending in that number, and no scale case matches them.
		if ( rank <= 3 ) {
			rankSprite.spriteName = "ic_ranking_" + rank;
			rankSprite.color = new Color( 1, 1, 1, 1 );
			rankLabel.gameObject.active = false;

			switch(rank)
			{
				case 1 : rankSprite.transform.localScale = scaleCrownIconRank1; break;
				case 2 : rankSprite.transform.localScale = scaleCrownIconRank2; break;
				case 3 : rankSprite.transform.localScale = scaleCrownIconRank3; break;
			}

		} else {
			// An alpha of 0.01 leaves the sprite almost invisible instead of disabling it. The
			// numeric label is then moved to the name label's height.
			rankSprite.color = new Color( 1, 1, 1, 0.01f );
			rankLabel.gameObject.active = true;
			rankLabel.text = "" + rank;
			Vector3 vpos = rankLabel.gameObject.transform.localPosition;
			vpos.y = nameLabel.gameObject.transform.localPosition.y;
			rankLabel.gameObject.transform.localPosition = vpos;
		}
	}

	public void AddCoin1( long addcoin ) {
		coinCount += addcoin;
		coinGUI.AddNumberAnime1( addcoin, true );
	}

	public long GetCoinCount() {
		return coinCount;
	}

	public long GetDispCoinCount() {
		return coinGUI.GetDispNumber();
	}
}
