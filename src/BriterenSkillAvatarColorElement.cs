using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillAvatarColorElement")]
public class BriterenSkillAvatarColorElement : BriterenSkillBaseElement2
{
	// 設定変数.
	public Color	changeColor	= Color.white;		// 変更するカラー値.
	/// <summary>
	/// Duration in seconds of the colour change handed to the battle controller.
	/// </summary>
	public float	changeTime	= 1.0f;				// 変更時間（単位：秒)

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
		
		setColor();
	}

	//----------------------
	// private method.
	//----------------------
	// 色の設定.
	private void setColor()
	{
		if( parentBattleController == null )
		{
			return;
		}
		
		// モデルの色変更.
		parentBattleController.SetModelColor( changeColor, changeTime );
	}
}
