/*
 * Changes the avatar to changeCostumeName when the element ends or its object is destroyed,
 * whichever comes first; the complete flag makes the change happen once.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Avatar/BriterenSkillAvatarCostumeEndElement")]
public class BriterenSkillAvatarCostumeEndElement : BriterenSkillBaseElement2
{
	public string	changeCostumeName;		// 変更するコスチューム名.
	
	private bool	complete = false;		// コンプリートしたかどうか？

	private void OnDestroy()
	{
		setCostume( changeCostumeName );
	}
	
	public override void EndElement()
	{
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

		if ( complete == true )
		{
			return;
		}
		
		BriterenAvatar avatar = parentBattleController.GetAvatar();
		if ( avatar != null )
		{
			// コスチュームの再設定.
			avatar.ChangeCostume( cname );
		}
		
		// Set even when the avatar is missing, so a later call will not retry; a missing owner
		// returns before this and leaves a retry possible.
		complete = true;
	}
}
