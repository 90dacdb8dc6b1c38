/*
 * Starts an alpha animation on the owner toward targetAlpha over alphaAnimationTime seconds each
 * time it runs; it skips only recovered skills and has no once check.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Avatar/BriterenSkillAvatarAlphaFadeElement2")]
public class BriterenSkillAvatarAlphaFadeElement2 : BriterenSkillBaseElement2
{
	public	float	targetAlpha = 0.0f;		// 指定αに設定する.
	public	float	alphaAnimationTime = 1.0f;	// アニメーションする時間（秒）.

	// スケルトンスキル再生.
	public override void RunElement()
	{
		// skip when modified skill to recovery.
		if ( recoveryFlag )
		{
			return;
		}

		if ( parentBattleController )
		{
			parentBattleController.SetAlphaAnimation( targetAlpha, alphaAnimationTime, false );
		}
	}
}
