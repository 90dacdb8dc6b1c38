/*
 * Controls a line drawn by a skinned mesh: child transforms are looked up by their order in the
 * hierarchy, the material is swapped by a COLOR value, and a shader float places the line effect.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class GoeStageIconLine.
/// </summary>
public class GoeStageIconLine : MonoBehaviour {

	public enum COLOR
	{
		GREEN,
		GRAY,
		AREA,
	}
	[SerializeField] Transform[] myTransforms;
	public Material[] ColorMaterial;

	public SkinnedMeshRenderer smRenderer;

	public Dictionary<string, Transform> name2trans = new Dictionary<string, Transform>();

	// ツリーをプレハブとして作成したとき,子供の参照をnameで行う.
	private void Reset()
	{
		myTransforms = GetComponentsInChildren<Transform>();
	}

	private void Awake()
	{
		int i = 0;
		foreach (Transform trans in myTransforms)
		{
			// Keys are order numbers as strings, "0" for the first entry (the root itself), so
			// getNode("2") returns the third.
			name2trans[i.ToString()] = trans;
			i++;
		}
	}

	public Transform getNode(string nodename)
	{
		if (name2trans.ContainsKey(nodename))
		   return name2trans[nodename];
		return null;
	}

	/// <summary>
	/// 色変更.
	/// </summary>
	public void UpdateColorMaterial(COLOR _color) {
		// COLOR values index ColorMaterial directly, so its order must match GREEN, GRAY, AREA.
		smRenderer.material = ColorMaterial[ (int)_color ];
	}

	/// <summary>
	/// ライン位置変更.
	/// </summary>
	public void UpdateLineeffect(float _time) {
		smRenderer.material.SetFloat("_FadePosition", _time);
	}
}
