/*
 * Medal-acquired popup for stage select. Enabling it turns on its panels and colliders.
 * TapOkButton plays the slide tween backward, and after a short wait clears the manager's
 * DrawMedalGetPopUp flag, hides the popup, and moves to the stage select list with the casino
 * stage type.
 */
using UnityEngine;

public class GoeMedalGetPopUp : MonoBehaviour
{
    public GoeStageSelectManager sManager = null;

    public UIPanel[] Panel = null;
    public BoxCollider[] bCollider = null;
    public TweenPosition tPosition = null;
    public UILabel Title = null;
    public UILabel Text = null;

    ////////////////////////////////////////////////
	// 初期化関数
	void Awake()
	{
		DisabledAdminPopUp();
	}

	////////////////////////////////////////////////
	// 有効・無効化関数
	public void EnabledAdminPopUp()
	{
		gameObject.SetActive(true);

		for(int i=0; i<Panel.Length; i++) {
			Panel[i].enabled = true;
		}
		for(int i=0; i<bCollider.Length; i++) {
			bCollider[i].enabled = true;
		}
	}
	
	////////////////////////////////////////////////
	// 有効・無効化関数
	public void DisabledAdminPopUp()
	{
		for(int i=0; i<Panel.Length; i++) {
			Panel[i].enabled = false;
		}
		for(int i=0; i<bCollider.Length; i++) {
			bCollider[i].enabled = false;
		}

		gameObject.SetActive(false);
	}

    public void TapOkButton() {
        
        // Taps are ignored while the slide tween runs or when the manager is not showing the
        // popup, so repeated taps start only one close.
        if(tPosition.enabled) {
            return;
        }

        if(!sManager.DrawMedalGetPopUp) {
            return;
        }
        
        tPosition.Play(false);
        StartCoroutine(WaitErasePopUp());
        sManager.sMenuController.SetWaitTapBackKey();
    }
    //UIのアニメーションが終わるまで待つ
    private System.Collections.IEnumerator WaitErasePopUp() {
        // The 0.31 s wait lets the backward slide finish before the popup is hidden.
        yield return new WaitForSeconds(0.31f);
        sManager.DrawMedalGetPopUp = false;
        DisabledAdminPopUp();

        // The list type is set before the phase change, so the list reopens on the casino stages.
        sManager.ListStageType = GoeStageSelectList.STAGE_TYPE.CASINO;
        sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST,
                                        NorvaLix.STAGE_PHASE.STAGE_SELECT_LIST);
    }
}
