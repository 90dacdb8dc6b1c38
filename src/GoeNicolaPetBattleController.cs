/*
 * Each frame, after the base update, shows the effect object while no skill runs and hides it
 * while one does, calling SetActive only when that visibility changes.
 */
using UnityEngine;
using P31RestKit;

/// <summary>
/// ペットバトルロジック　ニコラ
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeNicolaPetBattleController")]
public class GoeNicolaPetBattleController : GoePetBattleController
{
    [HeaderAttribute("ニコラ設定")]
    public GameObject	PuruPuruEffectNode;

    /// <summary>
    /// Last visibility sent; because it starts true, the first frame with no skill running makes no
    /// SetActive call.
    /// </summary>
    private bool effectDisp = true;


	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

        UpdatePuruPuru();
	}

    private void UpdatePuruPuru()
    {
        if( mySkillManager != null )
        {
            bool    _sw = !mySkillManager.CheckSkillRun();
            DispEffect(_sw);
        }
    }

    private void DispEffect( bool sw )
    {
        if( effectDisp == sw )
        {
            return;
        }
        effectDisp = sw;

        if( PuruPuruEffectNode != null )
        {
            PuruPuruEffectNode.SetActive( sw );
        }
    }

}
