/*
 * Swaps the shared materials of groups of child renderers between normal, technical and ultimate
 * variants. editorSetup builds each group by collecting the child renderers whose shared material
 * is currently that group's normal material. ChangeStageMaterial then assigns the variant for the
 * chosen type to every renderer in each group. Because grouping keys on the normal material, setup
 * has to run while the renderers still use it.
 */
using System;
using UnityEngine;

/// <summary>
/// One material group: its three variants and the renderers found for it.
/// </summary>
[Serializable]
public class BriterenStageChangeMaterial
{
	public	Material	materialNormal;
	public	Material	materialTechnical;
	public	Material	materialUltimate;
	public	Renderer[]	stageRenderers;
}


[ExecuteInEditMode]
public class BriterenStageMaterialChanger : MonoBehaviour
{
/////////////////////////////////////////////////////////
	// Enum Decralations
/////////////////////////////////////////////////////////
	public enum StageMaterialType
	{
		Normal,
		Technical,
		Ultimate
	}
	
        
/////////////////////////////////////////////////////////
	// inspector properties
/////////////////////////////////////////////////////////
	/// <summary>
	/// 現在のステージマテリアルの種類
	/// </summary>
	public	StageMaterialType	stageMaterialType;

	/// <summary>
	/// 変更対象マテリアル情報
	/// </summary>
	public	BriterenStageChangeMaterial[]	changeMaterialInfos;

	
/////////////////////////////////////////////////////////
    // Method
/////////////////////////////////////////////////////////
    void Awake()
    {
    }
    
	void Update()
	{
	}
	
	void editorSetup()
	{
		// Also covers renderers on this object itself; inactive children are not returned.
		Renderer[]	childRenderers	=	gameObject.GetComponentsInChildren<Renderer>();

		if( changeMaterialInfos != null )
		{
			foreach( BriterenStageChangeMaterial changeInfo in changeMaterialInfos )
			{
				if( changeInfo != null )
				{
					Material	scriptAttachMaterial	=	null;
					scriptAttachMaterial	=	changeInfo.materialNormal;
					
					// Two passes: the first counts matches to size the array exactly, and the
					// second fills it in the same order.
					int	cnt	=	0;
					int	i	=	0;
					for( i=0; i<childRenderers.Length; ++i )
					{
						Renderer	childRenderer	=	childRenderers[i];
						if( childRenderer )
						{
							if( childRenderer.sharedMaterial == scriptAttachMaterial &&
								scriptAttachMaterial != null )
							{
								cnt++;
							}
						}
					}
					
					// Cleared first, so a group with no matching renderer, or with no normal
					// material, ends up null rather than keeping a stale list.
					changeInfo.stageRenderers	=	null;
					if( cnt > 0 )
					{
						changeInfo.stageRenderers	=	new Renderer[cnt];
						int	idx	=	0;
						for( i=0; i<childRenderers.Length; ++i )
						{
							Renderer	childRenderer	=	childRenderers[i];
							if( childRenderer )
							{
								if( childRenderer.sharedMaterial == scriptAttachMaterial &&
									scriptAttachMaterial != null )
								{
									changeInfo.stageRenderers[idx]	=	childRenderer;
									idx++;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ステージマテリアルの切替
	/// </summary>
	public void ChangeStageMaterial( BriterenStageMaterialChanger.StageMaterialType stType )
	{
		stageMaterialType	=	stType;
		
		foreach( BriterenStageChangeMaterial changeInfo in changeMaterialInfos )
		{
			if( changeInfo != null )
			{
				Material	materialTo		=	null;
				
				switch( stageMaterialType )
				{
				case BriterenStageMaterialChanger.StageMaterialType.Normal:
					materialTo	=	changeInfo.materialNormal;
					break;
					
				case BriterenStageMaterialChanger.StageMaterialType.Technical:
					materialTo	=	changeInfo.materialTechnical;
					break;

				case BriterenStageMaterialChanger.StageMaterialType.Ultimate:
					materialTo	=	changeInfo.materialUltimate;
					// Ultimate falls back to the technical material when no ultimate one is set.
					if( materialTo == null )
					{
						materialTo	=	changeInfo.materialTechnical;
					}
					break;
				}
				
				// A group missing the wanted variant is left on whatever material it currently
				// shows.
				if( materialTo == null )	continue;

				if( changeInfo.stageRenderers != null )
				{
					foreach( Renderer stageRenderer in changeInfo.stageRenderers )
					{
						if( stageRenderer )
						{
							// Assigning sharedMaterial changes the asset the renderer uses rather
							// than a per-renderer copy; the comparison skips renderers already
							// showing it.
							if( stageRenderer.sharedMaterial != materialTo )
							{
								stageRenderer.sharedMaterial	=	materialTo;
							}
						}
					}
				}
			}
		}
	}
}
