/*
 * Shows the post-battle notice for one of two unlock tiers, chosen by the technical flag: it picks
 * the title, the text column and the image, and then slides in. The flag is kept so that the OK
 * tap asks the pop-up controller to close the matching notice.
 */
using UnityEngine;

public class GoeOpenRank6NoticePopUp : MonoBehaviour
{
	public GoeStageSelectManager sManager;
	
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	
	public TweenPosition tPosition;
	
	public GameObject Image;
	
	public UILabel Title;
	public UILabel Text;
	
	public Texture2D[] ImageTexture;
	
	public Renderer ImageRenderer;
	
	private bool isTecnical;
	
	void Awake()
	{
		DisabledOpenRank6NoticePopUp();
	}
	
	public void EnabledOpenRank6NoticePopUp()
	{
		gameObject.SetActiveRecursively(true);
		
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = true;
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = true;
		
		Image.active = true;
	}
	
	public void DisabledOpenRank6NoticePopUp()
	{
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = false;
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = false;
		
		Image.active = false;
		
		gameObject.SetActiveRecursively(false);		
	}
	
	//バトル終了後
	//引数：クリアステージID
	//引数：強者フラグ
	public void SetText(int id, bool _isTecnical)
	{
		isTecnical = _isTecnical;
		
		
		//Title
		if(isTecnical)
		{
            Title.text = GoeDataTableManager.Instance.GetText(740000000);
		}
		else
		{
            Title.text = GoeDataTableManager.Instance.GetText(760000000);
		}
			
		// Technical IDs below the event start ID are remapped before the lookup, so stage 12
		// becomes 12 * 100 + 1 = 1201; a missing row leaves the text empty.
		if(id < GoeUserStatusManager.Instance.StartEventStageID && _isTecnical )
			id = id * 100 + 1;//修正：イベント領域のID算出対応
		
		GoeTableData data = GoeDataTableManager.Instance.GetTableData("stagedatas");		
		if(!data.ContainsId(id))
		{
			Text.text = string.Empty;
		}
		else if(isTecnical)
		{
        	Text.text = GoeDataTableManager.Instance.GetText( data.GetIntFromId(id, "open_rank6_text") );
		}
		else
		{
 			Text.text = GoeDataTableManager.Instance.GetText( data.GetIntFromId(id, "open_rank11_text") );       	
		}
		
		// ImageTexture needs at least two entries: index 0 is used for technical and index 1
		// otherwise.
		if(isTecnical)
		{
			ImageRenderer.material.mainTexture = ImageTexture[ 0 ];
		}
		else
		{
			ImageRenderer.material.mainTexture = ImageTexture[ 1 ];
		}
		
		tPosition.Play(true);
	}
	
	public void TapOKButton()
	{
		if(isTecnical)
		{
			sManager.sPopUpController.startCloseRank6();
		}
		else
		{
			sManager.sPopUpController.startCloseRank11();
		}
	}
}
