/*
 * Sets the shot arrow's material texture to match the attribute of the player who is shooting,
 * each time the arrow is enabled. It falls back to AttributeType.None outside attribute battles or
 * when there is no shooter.
 */
using UnityEngine;

public class NorvaLixShotArrow : MonoBehaviour
{
	private NorvaLix.AttributeType currentAttribute;
	
	[SerializeField] private Material arrowMaterial;
	// NOTE: 属性分.
	[SerializeField] private Texture[] arrowTextures = new Texture[5];
	
    void OnEnable()
    {
        if (NorvaLixManager.Instance.IsAttributeBattle() == false)
        {
            ChangeArrowTexture(NorvaLix.AttributeType.None);
            return;
        }
        
        BriterenPlayerBattleController2 bcPlayer = NorvaLixManager.Instance.NowShotPlayer;
        
        if (bcPlayer == null)
        {
            ChangeArrowTexture(NorvaLix.AttributeType.None);
            return;
        }
        
        ChangeArrowTexture(bcPlayer.attributeType);
    }
    
	public void ChangeArrowTexture(NorvaLix.AttributeType attr)
	{	
		if (arrowMaterial == null)
		{
			return;
		}
		
		// The attribute's integer value is the array index, so every attribute passed in must be
		// below arrowTextures.Length. The texture is set on the referenced material, so every
		// renderer that uses that material changes with it.
		arrowMaterial.mainTexture = arrowTextures[ (int)attr];
	}

}
