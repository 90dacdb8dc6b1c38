using UnityEngine;

/// <summary>
/// 名前表示位置: the point of the avatar body where its name is shown.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/GoeAvatarNamePoint")]
public class GoeAvatarNamePoint : MonoBehaviour
{
	public Vector3 GetPosition()
	{
		return transform.position;
	}
}
