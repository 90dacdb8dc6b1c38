/*
 * Hides this object for battle ranks that its visibleType excludes. Disp only ever deactivates: an
 * object that should stay visible is left as it is and is never reactivated.
 */
using System;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenStageObjectChanger")]
public class BriterenStageObjectChanger : MonoBehaviour
{
/////////////////////////////////////////////////////////
	// Enum decralations
/////////////////////////////////////////////////////////
	// 可視化状態
	public enum VisibleType
	{
		AllOn,				//常に可視
		NormalOnly,			//イージーの場合だけ可視
		TechnicalOnly,		//ノーマルの場合だけ可視
		AllOff,				//不可視（SkyBoxレイヤー移動用）
		UltimateOnly,		//ハードの場合のみ可視
		NormalAndTechnical,	//イージーとノーマルの場合可視
		TechnicalAndUltimate,//ノーマルとハードの場合可視
	}
	
        
/////////////////////////////////////////////////////////
	// Profiprop
/////////////////////////////////////////////////////////
	public VisibleType	visibleType;

/////////////////////////////////////////////////////////
	// Method
/////////////////////////////////////////////////////////
    /// <summary>
    /// 戦闘難易度に応じて、オブジェクトの表示・非表示を実行する
    /// </summary>
    public void Disp(NorvaLix.BattleRankType rankType)
	{	
		// Stays true unless a rule below excludes the given rank.
		bool	bDisp	=	true;
	
		switch( visibleType )
		{
		case BriterenStageObjectChanger.VisibleType.AllOn:
			// AllOn leaves the object untouched for any rank.
			return;
			
		case BriterenStageObjectChanger.VisibleType.NormalOnly:
			if( rankType != NorvaLix.BattleRankType.Normal )
			{
				bDisp	=	false;
			}
			break;
		
		case BriterenStageObjectChanger.VisibleType.TechnicalAndUltimate:
			// For example, TechnicalAndUltimate with rank Normal hides the object, while Technical
			// or Ultimate keep it.
			if( rankType == NorvaLix.BattleRankType.Normal )
			{
				bDisp	=	false;
			}
			break;
			
		case BriterenStageObjectChanger.VisibleType.NormalAndTechnical:
			if( rankType == NorvaLix.BattleRankType.Ultimate )
			{
				bDisp	=	false;
			}
			break;
			
		case BriterenStageObjectChanger.VisibleType.TechnicalOnly:
			if( rankType != NorvaLix.BattleRankType.Technical )
			{
				bDisp	=	false;
			}
			break;

		case BriterenStageObjectChanger.VisibleType.UltimateOnly:
			if( rankType != NorvaLix.BattleRankType.Ultimate )
			{
				bDisp	=	false;
			}
			break;

		case BriterenStageObjectChanger.VisibleType.AllOff:
			// Hidden regardless of rank.
			bDisp	=	false;
			break;
		}
		
		
		if( bDisp == false )
		{
			// SetActiveRecursively deactivates the object and all of its children.
			gameObject.SetActiveRecursively( false );
		}
	}
}
