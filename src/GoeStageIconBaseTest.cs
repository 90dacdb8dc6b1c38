/*
 * Holds references for a stage icon base, assigned in the inspector or by other code: normal and
 * event area transforms, icon tables, area controllers, UI panels, sprites and labels. It declares
 * only fields and no methods.
 */
using UnityEngine;
using System.Collections;

public class GoeStageIconBaseTest : MonoBehaviour
{
	public new  GoeStageIcon[]						mStageIcon				;
	
	public	Hashtable		StageIconTable				;
	public	Hashtable		EventStageIconTable			;
	public  GameObject		EventBase					;
	public  GameObject[]	AreaTrans					;
	public	GameObject[]	EventAreaTrans				;
	public	ArrayList		EventAreaIconController	= new ArrayList();
	public	Transform		IconBase					;
	public GoeAreaIconController[]	AreaIconController			;
	
	public	UIPanel					BasePanel					;
	public	UIPanel[]				ChildPanel					;
	public 	UISprite[] 				Sprites 					;
	public 	UILabel[] 				Labels 						;

	// 長押し処理に利用する、長押し開始時刻
	private float TapStartTime = -1;
	// エリア移動ボタン長押し判定の時間(単位：sec)
	public float JudgeTapSecond = 0.5f;

}
