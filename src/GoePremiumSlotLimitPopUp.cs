/*
 * Builds one text block from sManager.PremiumSlotLimitTime listing time-limited premium slot
 * items, and slides it in. The OK tap hands closing to the pop-up controller. The go-to button
 * slides the pop-up out itself, waits, deactivates it, clears the current effect and opens the
 * Slot menu.
 */
using UnityEngine;
using System.Collections;

public class GoePremiumSlotLimitPopUp : MonoBehaviour
{
	public GoeStageSelectManager sManager;
	
	public UIPanel[] Panel;
	public BoxCollider[] bCollider;
	
	public TweenPosition tPosition;
	
	public UILabel Text;
	
	void Awake()
	{
		DisabledPremiumSlotLimit();
	}
	
	public void EnabledPremiumSlotLimit()
	{
		gameObject.SetActiveRecursively(true);
		
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = true;
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = true;
	}
	
	public void DisabledPremiumSlotLimit()
	{
		for(int i=0; i<Panel.Length; i++) Panel[i].enabled = false;
		for(int i=0; i<bCollider.Length; i++) bCollider[i].enabled = false;
		
		gameObject.SetActiveRecursively(false);		
	}
	
	//バトル終了後
	public void UpdatePremiumSlotLimit()
	{	
		//Text
		string str = string.Empty;
		
		bool touroku = false;
		bool jyosei = false;
		bool kisokakuritsu = false;
		
		{
			str = GoeDataTableManager.Instance.GetText(2002101) + "\n";
			
			// Entries with an empty name are skipped. Each slotId range (below 100, below 10000,
			// and the rest) gets its header once, before the first entry in that range.
			for(int i=0; i<sManager.PremiumSlotLimitTime.Count; i++)
			{
				GoeSlotInfo slotInfo = sManager.PremiumSlotLimitTime[i];
				if(!string.IsNullOrEmpty(slotInfo.SlotName))
				{
					if(slotInfo.slotId < 100)
					{
						if(!touroku)
						{
							touroku = true;
							
							str += GoeDataTableManager.Instance.GetText(2002102);
							str += "\n";
						}
					}
					else if(slotInfo.slotId < 10000)
					{
						if(!jyosei)
						{
							jyosei = true;
							
							str += GoeDataTableManager.Instance.GetText(2002103);
							str += "\n";
						}
					}
					else
					{
						if(!kisokakuritsu)
						{
							kisokakuritsu = true;
							
							str += GoeDataTableManager.Instance.GetText(2002104);
							str += "\n";
						}
					}
					
					str += slotInfo.SlotName;
					
					
					// The remaining time follows the name inside an NGUI colour tag.
					str += "[ffaa00]";
					string temp = GoeDataTableManager.Instance.GetText(4000166);//未開封 あと %d時間
					// Integer division plus one gives a whole count one above the truncated value,
					// so a LimitTime of 5400 gives 5400 / 60 / 60 = 1 and is shown as 2.
					int time = slotInfo.LimitTime / 60 / 60 + 1;
					str += temp.Replace("%d", time.ToString());
					
					
					str += GoeDataTableManager.Instance.GetText(2002116);
				}
			}
		}
		
		Text.text = str;
		
		tPosition.Play(true);
	}
	
	public void TapSlotOKButton()
	{
		sManager.sPopUpController.TapClosePremiumSlotLimit();
	}
	
	public void TapSlotGotoButton()
	{
		tPosition.Play(false);
		
		StartCoroutine( WaitErasePremiumSlotLimitPopUp() );
	}
	
	private IEnumerator WaitErasePremiumSlotLimitPopUp()
	{
		// The wait lets the reverse tween play before the object is deactivated and the Slot menu
		// opens.
		yield return new WaitForSeconds(0.31f);
		DisabledPremiumSlotLimit();
				
		sManager.sPopUpController.RemoveNowEffect();
		sManager.sMenuController.TapMenuButton("Slot");
	}
}
