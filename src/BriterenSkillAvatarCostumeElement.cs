/*
 * Changes the owning unit's avatar costume to changeCostumeName when the element runs, unless the
 * once or recovery flag is set or the owner or its avatar is missing.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Avatar/BriterenSkillAvatarCostumeElement")]
public class BriterenSkillAvatarCostumeElement : BriterenSkillBaseElement2
{
	public string	changeCostumeName;		// 変更するコスチューム名.

	// スケルトンスキル再生.
	public override void RunElement()
	{
		//１度のみ
		if( onceFlag )
			return;
		
		// skip when modified skill to recovery.
		if ( recoveryFlag )
		{
			return;
		}

		setCostume( changeCostumeName );
	}

	//----------------------
	// private method.
	//----------------------
	// コスチュームの設定.
	private void setCostume( string cname )
	{
		if( parentBattleController == null )
		{
			return;
		}
		
		BriterenAvatar avatar = parentBattleController.GetAvatar();
		if ( avatar != null )
		{
			// コスチューム変更.
			avatar.ChangeCostume( cname );
		}
	}
}
