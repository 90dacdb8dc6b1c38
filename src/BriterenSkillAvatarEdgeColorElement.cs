/*
 * Changes the owner's model edge colour over changeTime seconds on each run that is not stopped by
 * the once or recovery flag: to changeColorA when pingpong is false, or through
 * SetEdgeModelColorPingPong with A and B when it is true.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillAvatarEdgeColorElement")]
public class BriterenSkillAvatarEdgeColorElement : BriterenSkillBaseElement2
{
	public bool		pingpong = false;				// true:Aから色変更してBに戻す　Falseその場からAに色を変更する
	public Color	changeColorA	= Color.black;	// 変更するカラー値とPingpong時のカラー元地
	public Color	changeColorB	= Color.red;	// 変更するカラー値(PingPong時必要）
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
		
		//エッジのみ
		// エッジの色変更.
		if( pingpong == false )
		{
			parentBattleController.SetEdgeModelColor( changeColorA, changeTime );
		}
		else
		{
			parentBattleController.SetEdgeModelColorPingPong( changeColorA, changeColorB, changeTime );
		}
	}
}
