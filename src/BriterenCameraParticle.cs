using UnityEngine;

/// <summary>
/// カメラに付くステージのパーティクル: the wave plays the one whose particleID it is given.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Stage/BriterenCameraParticle")]
public class BriterenCameraParticle : MonoBehaviour
{
	public int particleID;

	public void Play()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) {
			ps.Play();
		}
	}

	public void Stop()
	{
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) {
			ps.Stop();
		}
	}
}
