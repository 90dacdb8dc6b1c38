using UnityEngine;

/// <summary>
/// UVスクロール: scrolls the renderer's main texture by scrollSpeed per second, unless paused.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Particle/BriterenUVScroll")]
public class BriterenUVScroll : MonoBehaviour
{
	public Vector2 scrollSpeed;
	private bool pause = false;
	private Renderer myRenderer;

	void Awake()
	{
		myRenderer = GetComponent<Renderer>();
	}

	public void SetPause(bool sw)
	{
		pause = sw;
	}

	void Update()
	{
		if (pause || myRenderer == null) return;
		myRenderer.material.mainTextureOffset += scrollSpeed * Time.deltaTime;
	}
}
