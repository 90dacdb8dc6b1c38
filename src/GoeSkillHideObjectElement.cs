/*
 * Hides the player, pet, princess, enemy, coin and item units while the skill runs, and shows them
 * again when it ends. RunElement hides them once per setup and records each hidden controller.
 * EndElement walks that list to show them again, and SetupElement clears it for the next run. With
 * m_FadeAnimation, units that have an avatar fade out instead of having their display switched
 * off.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillHideObjectElement")]
public class GoeSkillHideObjectElement : BriterenSkillBaseElement2
{
	// 自分を含めるかどうか
	[SerializeField]
	private bool m_WithoutMe = false;
	
	// フェードアニメーションを有効にする
	// 必ずアルファアニメーションが出来ているアバター数式を使用してください
	[SerializeField]
	private bool m_FadeAnimation = false;
	
	// 非表示を処理を完了しているかどうか
	private bool m_IsHide = false;
	
	// 非表示にしたオブジェクト
	private List<NorvaLixController2> m_HideObjects = new List<NorvaLixController2>();
	
	//---------------------------
	// スキル要素
	public override void SetupElement()
	{
		// Resets the guard and the list so a new run hides units again.
		m_IsHide = false;
		m_HideObjects.Clear();
	}
	
    public override void RunElement()
    {
    	// m_IsHide makes the hiding happen once, even if RunElement is called on later frames.
    	if(onceFlag || recoveryFlag == true || m_IsHide == true)
    	{
    		return;
    	}
    	
    	// プレイヤー、ペット
    	for(int i = 0; i < NorvaLixManager.Instance.playerUnits.Count; i++)
    	{
    		HideObject(NorvaLixManager.Instance.playerUnits[i]);
    	}
    	
    	for(int i = 0; i < NorvaLixManager.Instance.petUnits.Count; i++)
    	{
    		HideObject(NorvaLixManager.Instance.petUnits[i]);
    	}
    	
    	// 王女
    	HideObject(NorvaLixManager.Instance.princessUnit);
    	
    	// 敵
    	for(int i = 0; i < NorvaLixManager.Instance.enemyUnits.Count; i++)
    	{
    		HideObject(NorvaLixManager.Instance.enemyUnits[i]);
    	}
    	
    	for(int i = 0; i < NorvaLixManager.Instance.coinUnits.Count; i++)
    	{
    		HideObject(NorvaLixManager.Instance.coinUnits[i]);
    	}
    	
    	for(int i = 0; i < NorvaLixManager.Instance.itemUnits.Count; i++)
    	{
    		HideObject(NorvaLixManager.Instance.itemUnits[i]);
    	}
    	
    	m_IsHide = true;
    }
    
    public override void EndElement()
    {
    	for(int iLoop = 0; iLoop < m_HideObjects.Count; iLoop++)
    	{
    		// Entries that compare equal to null are skipped.
    		if(m_HideObjects[iLoop] == null)
    		{
    			continue;
    		}
    		
    		if(m_FadeAnimation == true)
    		{
    			BriterenAvatar iAvatar = m_HideObjects[iLoop].GetAvatar();
    			if(iAvatar != null)
    			{
    				// Alpha animation with 1 as the first argument undoes the hide's 0.
    				iAvatar.SetAlphaAnimation(1.0f, 1.0f, false);
    			}
    			else
    			{
    				// Avatar-less units were hidden with SetDisplay, so they are shown the same
    				// way.
    				m_HideObjects[iLoop].SetDisplay(true);
    			}
    		}
    		else
    		{
    			m_HideObjects[iLoop].SetDisplay(true);
    		}
    	}
    	
    	m_HideObjects.Clear();
    }
    
    private void HideObject(object obj)
    {
    	// Entries that are not controllers, including a null princess, are skipped.
    	NorvaLixController2 bc = obj as NorvaLixController2;
    	if(bc == null)
    	{
    		return;
    	}
    	
    	// 自分を省く
    	if(m_WithoutMe == true && CheckMe(bc) == true)
    	{
    		return;
    	}
    	
    	// Each hidden unit is recorded, whether faded or switched off, so EndElement can restore
    	// it.
    	if(m_FadeAnimation == true)
    	{
			BriterenAvatar iAvatar = bc.GetAvatar();
			if(iAvatar != null)
			{
				iAvatar.SetAlphaAnimation(0.0f, 1.0f, false);
				
				m_HideObjects.Add(bc);
			}
			else
			{
				bc.SetDisplay(false);
				
				m_HideObjects.Add(bc);
			}
    	}
    	else
    	{
    		bc.SetDisplay(false);
    		m_HideObjects.Add(bc);
    	}
    }

    // 自分がどうか
    private bool CheckMe(NorvaLixController2 bc)
    {
    	if(bc == null || parentBattleController == null)
    	{
    		return false;
    	}
    	// Matches by instance ID against the owner's controller.
    	return (bc.GetInstanceID() == parentBattleController.GetInstanceID());
    }
}
