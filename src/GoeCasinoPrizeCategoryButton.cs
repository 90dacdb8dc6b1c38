/*
 * Marks a prize category button as selected by swapping its sprite and disabling its collider, so
 * the selected category can't be tapped again.
 */
using UnityEngine;

public class GoeCasinoPrizeCategoryButton : MonoBehaviour {
	
	public UISprite BG;
	public UIImageButton imageButton;
	public BoxCollider bCollider;
	
	public void SetSelect(bool _select){
		BG.enabled = true;
		if(_select){
			BG.spriteName = "but_button_02";
			imageButton.normalSprite = "but_button_02";
			bCollider.enabled = false;
		}else{
			BG.spriteName = "but_button_01";
			imageButton.normalSprite = "but_button_01";
			bCollider.enabled = true;
		}
	}
}
