/*
 * Each frame, the texture named by textureName on the renderer's material moves by scrollSpeed
 * times the frame's duration, so it drifts at a steady rate per second.
 */
using UnityEngine;

/// <summary>
/// UVスクロール(任意のテクスチャ): scrolls the named texture of the material.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Particle/BriterenUVScrollEx")]
public class BriterenUVScrollEx : MonoBehaviour
{
	public string textureName = "_MainTex";
	public Vector2 scrollSpeed;
	private Renderer myRenderer;

	void Awake()
	{
		myRenderer = GetComponent<Renderer>();
	}

	void Update()
	{
		if (myRenderer == null) return;
		Material m = myRenderer.material;
		m.SetTextureOffset(textureName, m.GetTextureOffset(textureName) + scrollSpeed * Time.deltaTime);
	}
}
