/*
 * Narrows the sphere hit in two ways. First, GetMask can add one extra fixed layer bit to the
 * query mask. Second, for colliders on layers 19 or 25, the layer of the owning skill manager's
 * GameObject must agree with layer bits present in the mask.
 */
using UnityEngine;
using NorvaLix;

/// <summary>
/// BriterenSkillSphereHitElement2の判定を少し変更したもの。
/// 
/// 敵味方の判定を可能とする
/// </summary>
[RequireComponent( typeof( GoeObjectTracer2 ) )]
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Hit/BriterenSkillSphereHitElement3")]
public class BriterenSkillSphereHitElement3 : BriterenSkillSphereHitElement2
{
	public bool checkNoneDrawLayer	= true;	//!< 描画しない層も当たり判定する
	
	protected override int GetMask()
	{
		int mask		= base.GetMask();
		if( checkNoneDrawLayer == true )
		{
			// Adds one fixed layer bit on top of the base mask whenever checkNoneDrawLayer is set.
			mask		|= 524288;
		}
		return mask;
	}
	
	protected override void AddHitDict( int id, Collider col, int collayer, int mask )
	{
		// 敵味方の判定を行う
		if( collayer == 19 || collayer == 25 )
		{
			// Colliders on these layers are dropped when no skill manager is registered under
			// their ID.
			BriterenSkillManager2		skillmgr  =  GoeSkillPoolManager.Instance.GetSkillManager( id );
			if( skillmgr != null )
			{
				int		layer	= skillmgr.myGameObject.layer;
				int		pLayer	= int.MinValue;
				int		eLayer	= 1073741824;
				// If the mask has neither bit, no filtering happens. Otherwise layer 31 needs
				// pLayer's bit, layer 30 needs eLayer's bit, and any other layer is rejected.
				if( (mask & (pLayer | eLayer) ) != 0 )
				{
					bool	hit		= false;
					if( (mask & pLayer) != 0 &&
					   layer == 31  )
					{
						hit		= true;
					}
					
					if( (mask & eLayer) != 0 &&
					   layer == 30 )
					{
						hit		= true;
					}
					
					if( !hit )
					{
						return;
					}
				}
			}
			else
			{
				return;
			}
		}
		
		base.AddHitDict( id, col, collayer, mask );
	}
}
