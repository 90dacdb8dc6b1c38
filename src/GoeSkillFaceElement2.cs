/*
 * Switches the skill user's avatar to another face when the element runs. SetupElement must run
 * first to find the avatar on the parent battle controller's object; without that avatar,
 * RunElement does nothing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スキル実行：顔差分処理
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Avatar/GoeSkillFaceElement2")]
public class GoeSkillFaceElement2 : BriterenSkillBaseElement2
{
	public BriterenAvatar.LooksType		toFace;		// 差分を張る顔指定
	public float					duration;	// 持続時間(0以下で永続)

	private BriterenAvatar				parentAvatar;


	public override void GetAssetBundles( ArrayList abnames )
	{
		base.GetAssetBundles(	abnames );
	}

	public override void SetupElement()
	{
		base.SetupElement();
		if (parentBattleController != null) 
		{
			// Cached once here and reused by every later RunElement call.
			parentAvatar = parentBattleController.gameObject.GetComponent<BriterenAvatar>();
		}
	}

	public override void RunElement()
	{
		if (parentAvatar != null) 
		{
			parentAvatar.ChangeFace(toFace, duration);
		}
	}
}
