using UnityEngine;

/// <summary>
/// The battle background of a wave stage: a stage (time stop, background color) whose material
/// changes with the battle's rank (normal, technical, ultimate).
/// </summary>
public class BriterenBGManager : GoeStage2
{
	/// <summary>
	/// What a rank changes on the background materials.
	/// </summary>
	public enum BGMaterialType
	{
		FogColor,
	}

	/// <summary>
	/// Fog color of each BattleRankType.
	/// </summary>
	public Color[] RankFogColor = { Color.white, Color.white, Color.white };

	public void ChangeBGMaterial(BGMaterialType type, NorvaLix.BattleRankType rank)
	{
		if (myRenderers == null) return;

		switch (type)
		{
		case BGMaterialType.FogColor:
			Color color = RankFogColor[(int)rank];
			for (int i = 0; i < myRenderers.Length; i++)
			{
				if (myRenderers[i] == null) continue;
				Material[] materials = myRenderers[i].materials;
				for (int j = 0; j < materials.Length; j++)
				{
					if (materials[j].HasProperty("_FogColor")) materials[j].SetColor("_FogColor", color);
				}
			}
			break;
		}
	}
}
