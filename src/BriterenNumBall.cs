/*
 * Shows a numbered ball that switches between a large and a small sprite. A tap is forwarded to
 * the tap manager with the index last given to SetNumber, which is -1 until it is set.
 */
using UnityEngine;


public class BriterenNumBall : MonoBehaviour {
	public UISprite Image;
	public UILabel Number;
	public BriterenSlotScene2TapManager TapManager;
	public int Index = -1;
	
	private string BigImage   = "ic_page01_b";
	private string SmallImage = "ic_page01_c";
	private Vector3 BigScale = new Vector3(30, 30, 1);
	private Vector3 SmallScale = new Vector3(24, 24, 1);

	public void SetImage(bool _big){
		if(_big){
			Image.spriteName = BigImage;
		}else{
			Image.spriteName = SmallImage;
		}
	}

	public void SetNumber(int index){
		Index = index;
		Number.text = Index.ToString();
	}
	
	void TapNumBall(){
		TapManager.TapBallMove(Index);
	}
}
