/*
 * Dissolves one material of the skill user's avatar body over time. Unless recovering, RunElement
 * checks the shader, texture, controller, avatar, body, renderer and material in turn, and stops
 * silently at the first one missing. The chosen material then gets the dissolve shader and its
 * parameters. A coroutine drives the dissolve value from 1 down to 0 over dissolveTime seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// スキル実行：ディゾルブ実行エレメント
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillFadeDissolveElement2")]
public class GoeSkillFadeDissolveElement2 : BriterenSkillBaseElement2
{
	[NonSerialized]
	private const string		KEY_DISSOLVE_TEXTURE		= "_DissolveTex";
	[NonSerialized]
	private const string		KEY_DISSOLVE_VALUE			= "_DissolveValue";
	[NonSerialized]
	private const string		KEY_DISSOLVE_COLOR			= "_EdgeColor";
	[NonSerialized]
	private const string		KEY_DISSOLVE_SIZE			= "_DissolveSize";
	[NonSerialized]
	private const string		KEY_DISSOLVE_TILE_MUL		= "_DissolveTileMul";

	[SerializeField]
	private Shader				dissolveShader;
	[SerializeField]
	private Texture				dissolveTexture;
	[SerializeField]
	private int					targetRendererIndex;
	[SerializeField]
	private int					targetMaterialIndex;
	[SerializeField]
	private float				dissolveTime				= 1.0f;
	[SerializeField]
	private Color				dissolveColor				= Color.white;
	[SerializeField]
	private float				dissolveSize				= 0.05f;
	[SerializeField]
	private float				dissolveTileMul				= 1;

	/// <summary>
	/// abnamesリストに追加する
	/// </summary>
	/// <param name="abnames">Abnames.</param>
	public override void GetAssetBundles( ArrayList abnames )
	{
	}


	/// <summary>
	/// 実行
	/// </summary>
	public override void RunElement()
	{
		if(recoveryFlag)
		{
			return;
		}
		PlayDissolve();
	}


	private void PlayDissolve()
	{
		if (dissolveShader == null)
		{
			return;
		}

		if (dissolveTexture == null)
		{
			return;
		}

		if (parentBattleController == null)
		{
			return;
		}

		if (parentBattleController.myAvatar == null)
		{
			return;
		}

		GoeAvatarBody avatarBody	= parentBattleController.myAvatar.GetAvatarBody();
		if (avatarBody == null)
		{
			return;
		}

		Renderer	renderer		= avatarBody.myRenderers[ targetRendererIndex ];
		if (renderer == null)
		{
			return;
		}

		// In Unity, reading renderer.materials gives this renderer its own material instances. The
		// shader swap below therefore touches only this renderer, not the shared asset.
		if (renderer.materials == null || renderer.materials.Length <= targetMaterialIndex)
		{
			return;
		}

		Material	mat				= renderer.materials[ targetMaterialIndex ];
		if (mat == null)
		{
			return;
		}

		StartCoroutine( PlayFadeDissolve(mat) );
	}


	private IEnumerator PlayFadeDissolve( Material mat )
	{
		mat.shader					= this.dissolveShader;
		mat.SetTexture( KEY_DISSOLVE_TEXTURE,	dissolveTexture );
		mat.SetFloat(   KEY_DISSOLVE_SIZE,		dissolveSize );
		mat.SetFloat(   KEY_DISSOLVE_TILE_MUL,	dissolveTileMul );
		mat.SetColor(   KEY_DISSOLVE_COLOR,		dissolveColor );


		float	dissVal				= 1.0f;
		// The dissolve starts from 1 and counts down to 0.
		mat.SetFloat(   KEY_DISSOLVE_VALUE,		dissVal );

		float	endTime				= Time.time + dissolveTime;

		float	rate				= 1.0f;
		// For example, a dissolveTime of 2 gives a rate of 0.5, so the value is 0.75 after half a
		// second. Times of 0.01 or less keep a rate of 1, so a time of 0 reaches 0 on the first
		// pass.
		if (dissolveTime > 0.01f)
		{
			rate					= (1.0f / dissolveTime);
		}

		// The loop writes the clamped value every frame and ends after the pass that writes 0.
		while (0.0f < dissVal)
		{
			dissVal					= Mathf.Clamp01( (endTime - Time.time) * rate );

			mat.SetFloat(   KEY_DISSOLVE_VALUE,	dissVal );

			yield return new WaitForEndOfFrame();
		}
	}
}
