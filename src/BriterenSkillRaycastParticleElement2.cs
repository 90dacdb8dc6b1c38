/*
 * Casts a ray forward from this element on each run and spawns a pooled copy of the named particle
 * asset at the nearest hit point. Spawns are spaced by runIntervalTime with a floor of 0.02
 * seconds, so an interval of 0.5 set at time 10 allows the next spawn at 10.5. Setup attaches the
 * required tracer component to the owning avatar, so the ray origin follows that avatar.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillRaycastParticleElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
public class BriterenSkillRaycastParticleElement2 : BriterenSkillBaseElement2
{
	public float		range = 30.0f;						//!< レイの長さ
	public LayerMask	hitMask = (LayerMask)(-1);			//!< 対象レイヤー
	public string	particleName;							//!< 出現させるパーティクル名
	public	NorvaLix.LinkMode linkMode;					//!< リンクモード
	public	string	linkNodeName;							//!< リンク先ノード名
	public	float	offsetX;
	float			nextTime;
	GoeObjectTracer2	tracerScr;

	/// <summary>
	/// ゲームオブジェクトの追跡スクリプトを取得
	/// </summary>
	protected override void editorSetup()
	{
		base.editorSetup();
		// tracerScr is only filled here, and SetupElement skips attaching the tracer while it is
		// null.
		tracerScr = GetComponent<GoeObjectTracer2>();
	}

	//! @cond
	public override void GetAssetBundles( ArrayList abnames )
	{
		abnames.Add( particleName );
	}
	//! @endcond

	// チェック用の線
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Vector3 direction = transform.TransformDirection( Vector3.forward ) * range;
		Gizmos.DrawRay( transform.position, direction );
	}

	/// <summary>
	/// 追跡対象キャラクターを探す
	/// </summary>
	public override void SetupElement()
	{
		// 追跡対象キャラクターを探す
		if( tracerScr && parentSkill && parentSkillManagerScr )
		{
			BriterenAvatar ava = parentSkillManagerScr.GetAvatar();
			if( ava )
			{
				tracerScr.SetTraceTarget( ava, myTransform, linkMode, linkNodeName, false, 0.0f, false );
			}
		}
		// Zeroing nextTime lets the first run after setup fire at once.
		nextTime = 0.0f;
	}

	/// <summary>
	/// パーティクル表示
	/// </summary>
	public override void RunElement()
	{
		if( recoveryFlag == true )	return;		// リカバリー中は何もしない

		// パーティクルがセットされていない
		if( string.IsNullOrEmpty( particleName ) )	return;

		// インターバル中
		if( nextTime > Time.time )	return;

		// RaycastAll does not return hits sorted by distance, so the loop below finds the nearest
		// one itself.
		RaycastHit[] hit = Physics.RaycastAll( myTransform.position, myTransform.forward, range, hitMask );
		if( hit.Length == 0 )	return;		// 何もヒットしなかった
		int		dist_i = 0;
		int		min_i = 0;
		// This sentinel is larger than any hit distance within a normal range; hits at 12 and 4
		// leave min_i on the hit at 4.
		float	min_f = 100000.0f;
		for( dist_i = 0 ; dist_i < hit.Length ; ++dist_i )
		{
			if( hit[dist_i].distance < min_f )
			{
				min_i = dist_i;
				min_f = hit[dist_i].distance;
			}
		}
		
		// 近い順に表示する
		playParticle( hit[min_i].point );

		// 次にパーティクルが出現できる時間
		nextTime = Time.time + Mathf.Max( runIntervalTime, 0.02f );
	}

	/// <summary>
	/// 座標にパーティクルを出現させる
	/// </summary>
	/// <param name="pos"></param>
	private void playParticle( Vector3 pos )
	{
		// パーティクルの取得
		GameObject obj = BriterenPatchManager.Instance.GetAssetBundleObject( parentSkill.myGameObject, particleName ) as GameObject;
		// If the asset lookup or the pool returns nothing, no particle appears, but the interval
		// still advances in RunElement.
		if( obj )
		{
			// 座標にプールから取得する
			GameObject	attnObj = BriterenObjectPoolManager.Instance.CreatePooled( parentSkill.myGameObject, obj );
			if( attnObj )
			{
				// The hit point is assigned as a local position and shifted along X by offsetX.
				attnObj.transform.localPosition = pos + new Vector3( offsetX, 0.0f, 0.0f );
			}
		}
	}
}
