using UnityEngine;

/// <summary>
/// 設置装備: equipment that stands beside its holder instead of in the hand, at one place in
/// battle and another on the world map.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Avatar/GoeAvatarNormalInstallationEquip")]
public class GoeAvatarNormalInstallationEquip : BriterenAvatarNormalEquip
{
	public Vector3 battlePosition;
	public Vector3 battleScale = Vector3.one;
	public Vector3 worldMapPosition;
	public Vector3 worldMapScale = Vector3.one;

	public void InitParam()
	{
		transform.localPosition = battlePosition;
		transform.localScale = battleScale;
	}

	public void WorldMapInitParam()
	{
		transform.localPosition = worldMapPosition;
		transform.localScale = worldMapScale;
	}
}
