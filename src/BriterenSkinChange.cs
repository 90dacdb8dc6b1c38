/*
 * Applies a stored mesh, bone set and materials to an avatar's first renderer. Bones are kept as
 * names, captured by editorSetup, and resolved by name on the target avatar.
 */
using UnityEngine;
using AssetBundles;

[ExecuteInEditMode]
public class BriterenSkinChange : MonoBehaviour
{
	// Use this for initialization
	void Awake () {}
	
	// Update is called once per frame
	void Update () {}

	// 髪などオートセットまたは暫定設定値
	public Mesh skinMesh = null;
	public Material[] skinMaterials = null;

	// オートセットのみ
	public SkinnedMeshRenderer skinRenderer = null;
	public string[] boneNames = null;
	public float modelScale = 1f; // このスキンスケール


	#region editorSetup

	void editorSetup ()
	{
		// Reads the bone names once, then clears skinRenderer so later calls keep the captured
		// names.
		if (skinRenderer)
		{
			// bone取得
			if (skinRenderer.bones != null)
			{
				boneNames = new string[skinRenderer.bones.Length];
				for (int i=0; i<skinRenderer.bones.Length; i++)
				{
					boneNames[i] = skinRenderer.bones[i].name;
				}
			}

			// 終わったらskinRendererをnullに。
			skinRenderer = null;
		}
	}

	#endregion

	#region method

	/// <summary>
	/// 任意のアバターにセットする
	/// </summary>
	/// <param name="avatar">Avatar.</param>
	public void ChangeSkin(BriterenAvatar avatar)
	{
		GoeAvatarBody avatarBody = avatar.GetAvatarBody ();
		// The first renderer is cast; if it is not a SkinnedMeshRenderer, render is null.
		SkinnedMeshRenderer render = avatarBody.myRenderers [0] as SkinnedMeshRenderer;

		// スキンメッシュを書き換え
		render.sharedMesh = skinMesh;

		// bone書き換え
		Transform[] bones = new Transform[boneNames.Length];
		for (int i=0; i<bones.Length; i++)
		{
			// Bone order follows the captured order, which the mesh's bone indices rely on.
			bones[i] = avatarBody.GetNode (boneNames [i]);
		}
		render.bones = bones;

		// マテリアル書き換え
		render.materials = skinMaterials;
	}

	
	#endregion
}
