using UnityEngine;

/// <summary>
/// 衣装(スキン装備): the skin of an avatar, with its face. Each expression is a place on the face
/// texture (faceOffsets, by LooksType) shown on the face renderer.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/BriterenAvatarSkinEquip")]
public class BriterenAvatarSkinEquip : MonoBehaviour
{
	public Renderer faceRenderer;
	public Vector2[] faceOffsets;

	public void ChangeFace(BriterenAvatarRequest request, BriterenAvatar.LooksType looks)
	{
		int i = (int)looks;
		if (faceRenderer == null || faceOffsets == null || i < 0 || i >= faceOffsets.Length) {
			return;
		}
		faceRenderer.material.mainTextureOffset = faceOffsets[i];
	}
}
