/*
 * Switches a sort tab between its selected and unselected sprite, size and clickability.
 */
using UnityEngine;

// ソートボタンのタブクラス
public class BriterenNPCListTab : MonoBehaviour {
	//--------------------------------------------------------
	// attributes
	public UISprite BG;
	public UIImageButton imageButton;
	public BoxCollider bCollider;
	
	//--------------------------------------------------------
	// functions
	public void SetSelect(bool _select) {
		BG.enabled = true;
		if (_select) {
			BG.spriteName = "bt_if_tab_b";
			imageButton.normalSprite = "bt_if_tab_b";
			// The selected tab's collider is off, so tapping it again does nothing until
			// SetSelect(false) turns the collider back on.
			bCollider.enabled = false;
			BG.transform.localScale = new Vector3(95, 95, 1);
		}else {
			BG.spriteName = "bt_if_tab_a";
			imageButton.normalSprite = "bt_if_tab_a";
			bCollider.enabled = true;
			BG.transform.localScale = new Vector3(90, 76, 1);
		}
	}
}
