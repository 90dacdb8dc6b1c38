/*
 * Extends the single-particle element in three ways: a choice of particle name, a full 3D offset,
 * and optional scaling. The particle name can come from exParticleNames, chosen by the model size
 * type or at random. The offset is a 3D vector applied in world space or along the transform's up
 * and forward axes, and the spawned effect can take the skill scale or the model scale.
 * GetAssetBundles registers the base name together with every non-empty extra name, so any name
 * the selection can return has been requested.
 */
using UnityEngine;
using System.Collections;
using BriterenCommonData;
using BriterenParticle;

using nsBriterenUtilityEx;

/*!
* パーティクル要素3.
* パーティクル要素2のものに機能追加した拡張版.
*/
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Particle/BriterenSkillParticleElement3")]
public class BriterenSkillParticleElement3 : BriterenSkillParticleElement2
{
	//---------------------------public.
	public enum ParticleSelectMode
	{
		None,		//なにもしない
		ModelSizeSML,	//モデルサイズから呼び出し
		Random,			//ランダムから呼び出し
	}

	public enum ScaleMode
	{
		None,		//スケールをいじらない.
		SkillScale,	//スキルスケールをそのまま適用.
		ModelScale,	//モデルスケールをそのまま適用.
	}

	public enum OffsetYZSpace
	{
		World,	//ワールド空間.
		Local,	//ローカル空間.
	}

	//---------------------------public.
	//project setting.
	public ParticleSelectMode particleSelectMode = ParticleSelectMode.None;

	public string[] exParticleNames = null;

	//runtime setting.**
	public Vector3 offsetPosition = Vector3.zero;
	public OffsetYZSpace offsetYZSpace = OffsetYZSpace.Local;

	public ScaleMode scaleMode = ScaleMode.None;

	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		//ベースパーティクルの登録.
		base.GetAssetBundles( abnames );

		//拡張パーティクルの登録.
		if( exParticleNames != null )
		{
			// Null and empty entries are skipped, so only real names reach abnames.
			for( int i=0; i<exParticleNames.Length; i++ )
			{
				if( string.IsNullOrEmpty(exParticleNames[i]) == false )
				{
					abnames.Add( exParticleNames[i] );
				}
			}
		}
	}

	//使用パーティクル名の取得(内部用).
	override protected string getparticleName()
	{
		if( particleSelectMode == ParticleSelectMode.ModelSizeSML )
		{
			//モデルサイズからのSML.
			NorvaLix.ModelSizeType modelSizeType = parentBattleController.GetModelSizeType();

			// The enum's integer value is used directly as the array index. If that index is past
			// the end of the array, or the array is null, the result is an empty string and
			// nothing plays.
			int sizeIndex = (int)modelSizeType;
			if( exParticleNames != null && sizeIndex < exParticleNames.Length )
			{
				return exParticleNames[sizeIndex];
			}
			return string.Empty;
		}
		else if( particleSelectMode == ParticleSelectMode.Random )
		{
			//ランダムからのエフェクト名取得.
			if( exParticleNames != null && 0 < exParticleNames.Length )
			{
				// The integer overload of Random.Range excludes the upper bound, so a 3-entry
				// array gives index 0, 1 or 2. An empty entry that gets chosen makes playParticle
				// skip that run.
				int randomEffIndex = Random.Range( 0, exParticleNames.Length );
				return exParticleNames[randomEffIndex];
			}
			return string.Empty;
		}

		//何も変更しなかった場合は元の名前を返す.
		return particleName;
	}

	//親要素によって挙動が変わってくる.
	protected override void playParticle()
	{
		string pName = getparticleName();
		if( string.IsNullOrEmpty(pName) )
		{
			return;
		}

		//エッセンス再生.
		GameObject objParticle = BriterenPatchManager.Instance.GetAssetBundleObject( parentSkill.myGameObject, pName ) as GameObject;
		if( objParticle != null )
		{
			//座標と回転を作成.
			Vector3 pos = myTransform.position;
			// World mode adds offsetPosition as it stands. Local mode rotates only y and z.
			if( offsetYZSpace == OffsetYZSpace.World )
			{
				pos += offsetPosition;
			}
			else
			{
				// Here y follows the transform's up axis and z its forward axis, but x is added
				// along world X. Example: with forward (1,0,0), up (0,1,0) and offset (2,1,3),
				// vecRot is (3,1,0), then x += 2 gives (5,1,0).
				Vector3 vecRot = myTransform.forward * offsetPosition.z + myTransform.up * offsetPosition.y;
				vecRot.x += offsetPosition.x;
				pos += vecRot;
			}

			Quaternion rot;
			if( rotationFix )
			{
				rot = Quaternion.identity;
			}
			else
			{
				rot = myTransform.rotation;
			}

			GameObject effect = BriterenObjectPoolManager.Instance.CreatePooled( parentSkill.myGameObject, objParticle, pos, rot );
			if( effect != null )
			{
				//スケール変更.
				if( scaleMode == ScaleMode.SkillScale )
				{
					// Scaling replaces the pooled effect's localScale. ScaleMode.None leaves
					// whatever scale the pooled object already has.
					effect.transform.localScale = parentSkillManagerScr.GetSkillScaleVector();
				}
				else if( scaleMode == ScaleMode.ModelScale )
				{
					effect.transform.localScale = parentSkillManagerScr.GetModelScaleVector();
				}

				if( linkMode != NorvaLix.LinkMode.None && parentSkillManagerScr != null )
				{
					GoeObjectTracer2 tracer = effect.GetComponent<GoeObjectTracer2>();
					if( tracer != null )
					{
						//リンクをかける.
						BriterenAvatar ava = parentSkillManagerScr.GetAvatar();
						if( ava != null )
						{
							// Unlike the base class, the whole offsetPosition vector is passed to
							// the tracer instead of offsetX.
							tracer.SetTraceTarget( parentSkillManagerScr.GetAvatar(), myTransform,
								linkMode, linkNodeName, true, offsetPosition, rotationFix );
						}
						else
						{
							tracer.SetTraceTarget( parentSkillManagerScr.myTransform, myTransform,
								linkMode, linkNodeName, true, offsetPosition, rotationFix );
						}
					}
				}

				//リストへ追加.
				effIds.Add( effect.GetInstanceID() );
			}
		}
	}
}
