/*
 * Shows a needed coin count and widens the background's x scale by 20 per extra character: 1234
 * gives 90 + 3×20 = 150.
 */
using UnityEngine;

public class GoeNeedCoin : MonoBehaviour {
	public UISprite BG;
	public UILabel Coin;

	private int DefaultSize = 90;
	private int OneCharSize = 20;

	/// <summary> 必要コイン数の設定 </summary>
	public void SetNeedCoin(int _coin)
	{
		Coin.text = _coin.ToString();
		int charNum = Coin.text.Length - 1;
		Vector3 scl = BG.transform.localScale;
		scl.x = DefaultSize + ( charNum * OneCharSize );
		BG.transform.localScale = scl;
	}
}
