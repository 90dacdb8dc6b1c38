/*
 * Casts a ray forward with its X component removed and spawns the named skill at the nearest hit
 * through the parent skill manager. The spawn passes on the battle controller's attack power,
 * attribute, critical power and hit rate, and the spawned object takes the caller's skill scale.
 * With spawnAtOnce the element stops after its first successful spawn until SetupElement runs
 * again. Otherwise it spawns again each time the interval, with its 0.02-second floor, has passed.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillRaycastSpawnElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
public class BriterenSkillRaycastSpawnElement2 : BriterenSkillBaseElement2
{
	public float		range = 30.0f;						//!< レイの長さ
	public LayerMask	hitMask = (LayerMask)(-1);			//!< 対象レイヤー
	public bool			spawnAtOnce = true;					//!<真ならば一度のみ生成
	public string		spawnSkillName;						//!< 発生スキル名
	public	NorvaLix.LinkMode linkMode;					//!< リンクモード
	public	string	linkNodeName;							//!< リンク先ノード名
	public	float	offsetX;
	float			nextTime;
	bool			isDone;
	GoeObjectTracer2	tracerScr;

	protected override void editorSetup()
	{
		base.editorSetup();
		// SetupElement also fetches the tracer when it is missing, so setup still attaches it if
		// this hook has not run.
		tracerScr = GetComponent<GoeObjectTracer2>();
	}

	//! @cond
	public override void GetAssetBundles( ArrayList abnames )
	{
		abnames.Add( spawnSkillName );
	}
	//! @endcond

	// チェック用の線
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Vector3 direction = transform.TransformDirection( Vector3.forward ) * range;
		Gizmos.DrawRay( transform.position, direction );
	}

	public override void SetupElement()
	{
		if( tracerScr == null )
		{
			tracerScr = GetComponent<GoeObjectTracer2>();
		}

		// 追跡対象キャラクターを探す
		if( tracerScr && parentSkill && parentSkillManagerScr )
		{
			BriterenAvatar ava = parentSkillManagerScr.GetAvatar();
			if( ava )
			{
				tracerScr.SetTraceTarget( ava, myTransform, linkMode, linkNodeName, false, 0.0f, false );
			}
		}
		// The interval and isDone are both reset, so a one-shot element can fire again
		// after setup.
		nextTime = 0.0f;
		isDone = false;
	}

	/// <summary>
	/// スキル発生
	/// </summary>
	public override void RunElement()
	{
		if( recoveryFlag == true )	return;		// リカバリー中

		if( string.IsNullOrEmpty( spawnSkillName ) )	return;		// スキル名がない

		// 一度きりのスキル発生でスキルを発生済み
		if( isDone )	return;

		// インターバル中
		if( nextTime > Time.time )	return;

		// レイを飛ばす
		RaycastHit[]	hit;

		// X軸を無視
		Vector3 dir = myTransform.forward;
		// Zeroing X keeps the ray in the YZ plane: a forward of (0.6, 0, 0.8) becomes (0, 0, 0.8).
		dir.x = 0.0f;
		hit = Physics.RaycastAll( myTransform.position, dir, range, hitMask );

		if( hit.Length == 0 )	return;		// 何もヒットしなかった
		int		dist_i = 0;
		// The nearest hit is chosen by a linear scan, because RaycastAll returns hits in no sorted
		// order.
		int		min_i = 0;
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
		PlaySkill( hit[min_i].point );

		// 次にパーティクルが出現できる時間
		nextTime = Time.time + Mathf.Max( runIntervalTime, 0.02f );
	}

	/// <summary>
	/// 座標に発生スキルを発生させる
	/// </summary>
	/// <param name="pos"></param>
	private void PlaySkill( Vector3 pos )
	{
		// 呼出元のバトルコントローラを取得する
		NorvaLixController2	bc = GetBattleController();

		// スキルを発生させる
		GameObject obj = parentSkillManagerScr.ExecParallelAssetPoolSkill(
				pos, myTransform.rotation,
				GetTopOwnerID(), parentSkillManagerScr.GetID(),
				spawnSkillName,
				bc.GetAtkPower(),
				bc.GetAtkAttribute(),
				bc.GetAtkCriticalPower(),
				bc.GetAtkHitRitu(),
				0
				);

		// オブジェクト生成失敗
		if( obj == null )		return;
		
		// スキル管理を取得する( 実行中のスキル発生スキルの場合 )
		BriterenSkillManager2	sm = null;
		// Reached only after the spawn returned an object, so a failed spawn leaves isDone false
		// and a later run retries once the interval has passed.
		sm = GoeSkillPoolManager.Instance.GetSkillManager( GetTopOwnerID() );

		// 発生スキルを移動させる
		obj.transform.localPosition = pos + new Vector3( offsetX, 0.0f, 0.0f );

		// 生成したスキルのスケールを呼出元のスケールに合わせる
		float	objScale = 1.0f;					// オブジェクトのスケール
		if( parentSkillManagerScr )
		{
			objScale = parentSkillManagerScr.GetSkillScale();
		}
		else if( sm )
		{
			objScale = sm.GetSkillScale();
		}
		// Example: a skill scale of 1.5 sets the spawned object's scale to 1.5 on every axis,
		// replacing its own scale.
		obj.transform.localScale = new Vector3( objScale, objScale, objScale );

		// 良ければ、このオブジェクトは以後無効とする
		if( spawnAtOnce )
		{
			// Setting isDone only after a successful spawn means the one-shot mode counts actual
			// spawns, not attempts.
			isDone = true;
		}
	}
}
