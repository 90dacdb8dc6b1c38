/*
 * Asks the player to write a review. The OK tap reports the review through GalreBexVariable, and
 * the result callback decides what happens next; the cancel tap only asks the pop-up controller to
 * close it.
 */
using UnityEngine;

public class GoeReViewPopUp : MonoBehaviour
{
	public GoeStageSelectManager sManager;

	public GameObject Image;
	
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	
	public TweenPosition tPosition;
	
	void Awake()
	{
		DisabledReViewPopUp();
	}
	
	public void EnabledReViewPopUp()
	{
		gameObject.SetActiveRecursively(true);
		
		for(int i=0; i<Panel.Length; i++) 		Panel[i].enabled = true;
		for(int i=0; i<bCollider.Length; i++) 	bCollider[i].enabled = true;
		
		Image.active = true;
	}
	
	public void DisabledReViewPopUp()
	{
		for(int i=0; i<Panel.Length; i++) 		Panel[i].enabled = false;
		for(int i=0; i<bCollider.Length; i++) 	bCollider[i].enabled = false;
		
		Image.active = false;
		
		gameObject.SetActiveRecursively(false);		
	}
	
	public void TapOKButton()
	{
		CallBack.NetWorkCallBack netCallback = new CallBack.NetWorkCallBack(FinPostReView);
		GalreBexVariable.Instance.ReviewWrote(netCallback);
	}
	
	public void TapCancelButton()
	{
		sManager.sPopUpController.CloseDrawReView();
	}
	
	/// <summary>
	/// On success the pre-reviewed flag is saved, the pop-up closes and the store page for the
	/// running platform opens, with a general URL for any other platform. A review error also saves
	/// the flag and closes. Any other code leaves the pop-up open.
	/// </summary>
	private void FinPostReView(GalreBex.ErrorCode eCode)
	{
		if(eCode == GalreBex.ErrorCode.s_OK)
		{
			GoeUserStatusManager.Instance.SetPreReviewed();

			sManager.sPopUpController.CloseDrawReView();
			//ストアリンク
			if(Application.platform == RuntimePlatform.Android)
			{
				Application.OpenURL( GoeDynamicStatusManager.Instance.GooglePlayURL );
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Application.OpenURL( GoeDynamicStatusManager.Instance.iTunesURL );
			}
			else
			{
				Application.OpenURL( GoeDynamicStatusManager.Instance.ZenvitiaMobileURL );
			}
		}
		else if(eCode == GalreBex.ErrorCode.e_ReViewError)
		{
			GoeUserStatusManager.Instance.SetPreReviewed();
        	sManager.sPopUpController.sManager.sPopUpController.CloseDrawReView();
		}
	}
}
