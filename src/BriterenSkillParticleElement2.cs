/*
 * Spawns one pooled particle effect at this element's transform when the skill runs, and keeps the
 * instance ID of each spawned effect so later calls can reach it. RunElement checks the recovery,
 * play-once and once flags, then calls playParticle. playParticle asks the virtual getparticleName
 * for the asset, spawns the effect, and can attach it to the avatar or skill manager through the
 * effect's tracer. OnDestroy and UnlinkTracer later use the stored IDs to find each effect's
 * particle manager, either to fade it out or to detach it.
 */
using UnityEngine;
using System.Collections;
using BriterenCommonData;
using BriterenParticle;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Particle/BriterenSkillParticleElement2")]
public class BriterenSkillParticleElement2 : BriterenSkillBaseElement2
{
	//---------------------------public.

	//project setting.
	public string particleName;
	
	//runtime setting. 
	public NorvaLix.LinkMode linkMode = NorvaLix.LinkMode.None;

	public string linkNodeName;
	public float offsetX = 0.0f;

	public bool rotationFix = false;
	public bool particleFadeoutAtTheDestroy = false;

	//---------------------------protected.
	protected System.Collections.ArrayList effIds = new ArrayList();

	//---------------------------private.
	[SerializeField]
	private bool playOnlyOnce = false;
	/// <summary>
	/// This flag is not serialized, so it starts false on every loaded instance. Once it is set,
	/// RunElement skips playing when playOnlyOnce is on.
	/// </summary>
	[System.NonSerialized]
	private bool donePlaying = false;

	private void OnDestroy()
	{
		// Fading happens only when the flag is set and a pool manager exists. Any ID whose manager
		// can no longer be found is skipped.
		if(GoeSkillPoolManager.Instance != null && particleFadeoutAtTheDestroy)
		{
			foreach(int id in effIds)
			{
				BriterenParticleManager manager = GoeSkillPoolManager.Instance.GetParticleManager(id);
				if(manager != null)
				{
					manager.RunFadeOut();
				}
			}
		}
	}

	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		//ベースパーティクルの登録.
		abnames.Add( particleName );
	}

	/// <summary>
	/// A recovery run never plays. When onceFlag is set, nothing plays either. donePlaying is set
	/// even when playParticle spawned nothing, so an empty name or a missing asset still counts as
	/// the one play.
	/// </summary>
	public override void RunElement()
	{
		if( recoveryFlag )
			return;

		if( playOnlyOnce && donePlaying )
			return;

		if( onceFlag == false )
		{
			playParticle();
			donePlaying = true;
		}
	}

	public override void EndElement()
	{

	}

	//親要素によって挙動が変わってくる.
	protected virtual void playParticle()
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
			Vector3 pos = myTransform.position + new Vector3( offsetX, 0f, 0f );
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
				// Linking needs both a non-None mode and a skill manager; otherwise the
				// effect stays where it spawned.
				if( linkMode != NorvaLix.LinkMode.None && parentSkillManagerScr != null )
				{
					GoeObjectTracer2 tracer = effect.GetComponent<GoeObjectTracer2>();
					if( tracer != null )
					{
						//リンクをかける.
						BriterenAvatar ava = parentSkillManagerScr.GetAvatar();
						// The avatar is the preferred trace target, and the skill manager's own
						// transform is the fallback. offsetX and rotationFix are passed on so the
						// tracer keeps the same offset and rotation rule.
						if( ava != null )
						{
							tracer.SetTraceTarget( parentSkillManagerScr.GetAvatar(), myTransform,
								linkMode,  linkNodeName, true, offsetX, rotationFix );
						}
						else
						{
							tracer.SetTraceTarget( parentSkillManagerScr.myTransform, myTransform,
								linkMode, linkNodeName, true, offsetX, rotationFix );
						}
					}
				}

				//リストへ追加.
				effIds.Add( effect.GetInstanceID() );
			}
		}
	}

	/// <summary>
	/// Puts obj and every transform under it on layer 21. GetComponentsInChildren also returns
	/// obj's own transform, so the last assignment repeats one already made.
	/// </summary>
	void setInvisibleLayer( GameObject obj )
	{
		int layerNo = 21;

		Transform[] children = obj.GetComponentsInChildren<Transform>();
		foreach( Transform trans in children )
		{
			trans.gameObject.layer = layerNo;
		}

		//いらん可能性大だが一応.
		obj.layer = layerNo;
	}

//!!LinkTracerのUnlink
	public void UnlinkTracer()
	{
		// Each effect this element spawned is looked up by its stored instance ID, and every
		// manager that is still found has its tracer link removed.
		foreach( int id in effIds )
		{
			BriterenParticleManager manager = GoeSkillPoolManager.Instance.GetParticleManager(id);
			if( manager != null )
			{
				manager.UnlinkTracer();
			}
		}
	}

	//ここをoverrideで拡張して処理をかく.
	virtual protected string getparticleName()
	{
		// Subclasses override this to choose among several names. A null or empty result makes
		// playParticle return without spawning anything.
		return particleName;
	}
}
