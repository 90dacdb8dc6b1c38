/*
 * Picks a target from units found inside a fan-shaped search area and spawns a skill or bullet at
 * or towards it, falling back to the sukaSkillName skill when nothing usable is found. RunElement
 * drives each run: it either keeps the parent's current enemy target or calls searchTarget, which
 * fills the paired targetList and targetDistList sorted nearest first. choiceTarget then picks an
 * index, and generateSkill chooses the asset by distance band, then position, rotation and spawn
 * path. searchTarget must run before choiceTarget, since it resets targetIndex, runningCount and
 * the random pool and sets the upVector and downVector that searchTargetSub1 reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillTriangleTargetSpawnElement2")]
public class BriterenSkillTriangleTargetSpawnElement2 : BriterenSkillBaseElement2
{
	// 索敵方式
	public enum TargetSearchMode {
		FirstTime,	// 最初の一回のみ
		EveryTime,	// 毎回
		IfNoTarget,	// ターゲットが見つかるまでは毎回
	}
	
	// ターゲット選択方式
	public enum TargetSelectMode {
		NearToFar,			// 近い順
		Random,				// ランダム
		RandomIgnoreOldSelect,				// ランダム(前回選択は除く)
		FarToNear,			// 遠い順
		CenterOfAll,		// 全体の中心
	}
	
	// 生成物タイプ
	public enum SpawnType {
		ParallelSkill_Target_CenterTrace = 0,	// パラレル		ターゲット	センタートレース
		MainSkill_Target_CenterTrace = 1,		// メインスキル	ターゲット	センタートレース
		ParallelSkill_Target_NoTrace = 5,		// パラレル		ターゲット	無し
		MainSkill_Target_NoTrace = 6,			// メインスキル	ターゲット	無し
		Bullet_TargetCenter = 10,				// 弾丸			ターゲットセンター
		Bullet_MyPosition = 11,					// 弾丸			自分の場所
		Bullet_MyNode_NoTrace = 12,				// 弾丸			自分のノード	無し
		Bullet_MyNode_Trace = 13,				// 弾丸			自分のノード	あり
		ParallelSkill_MyPosition = 15,		// パラレル		自分	省略可能に仕様変更(サ終確定を受けて)
		MainSkill_MyPosition = 16,		// メインスキル		自分	省略可能に仕様変更(サ終確定を受けて)
	}
	
	// スポーン内容 回転
	public enum SpawnDirection {
		None,
		Target,		// ターゲット方向
	}
	
	// スポーン内容 大きさ
	public enum SpawnScaleType {
		SkillScale,		// スキルデータのものをそのまま使う
		None,			// 無し
	}

	// 目標にする最大範囲
	public float					targetRange = 20.0f;
	// 目標にする左右の角度
	public float					targetUpAngle = 45.0f;
	public float					targetDownAngle = 45.0f;
	/// <summary>
	/// Offset of the fan origin along forward; searching, gizmos and kept-target distances all
	/// measure from position + forward * targetFanRange. A negative value moves the origin
	/// backwards and adds the back-plane test in searchTargetSub1.
	/// </summary>
	public float					targetFanRange;
	// ターゲット選択方式
	public TargetSelectMode			targetSelectMode = 0;
	// ターゲット索敵方式
	public TargetSearchMode			targetSearchMode = 0;
	
	// スキル生成物の種類
	public SpawnType				spawnType = 0;
	// 生成位置にしたいノードの名前(一度に出る数は就職できない)
	public string[]					spawnNodeName = null;
	/// <summary>
	/// Index of the last node used; starting at -1 makes the first node spawn use spawnNodeName[0].
	/// </summary>
	private int						spawnNodeIndex = -1;
	// スキルの向き
	public SpawnDirection			spawnDirection = 0;
	// スキルの大きさ
	public SpawnScaleType			spawnScaleType = 0;
	// スキルをスキルをスポーンさせる範囲とスキル名
	public BriterenSkillTriangleTargetRange[] generateSkills;

	// ターゲットがいなかったときにスポーンするスカスキ
	public string					sukaSkillName = null;
	public bool						useSukaSkill = true;

	// コインをターゲットにするかどうか
	public bool						useCoinSearch = false;
	// 索敵して当たり数にスポーン個数を設定する
	public bool						MaximumSpawnOfTargetHitCounts = false;

	// ターゲットデータをセットするかどうか
	public bool						setTargetData = false;
	public bool						setSpawnTargetData = false;	// このスキルのスポーン先(弾丸など)に対象者のデータをセットする
	
	
	private bool					completeTargetSearch;	// ターゲットを索敵したかどうか
	private int						runningCount;			// 実行された回数
	/// <summary>
	/// Only set by searchTarget when MaximumSpawnOfTargetHitCounts is on; 0 or -1 leaves spawning
	/// unlimited, because RunElement only checks values above zero.
	/// </summary>
	private int						spawnLimitCount = -1;	// スポーンする最大数
	
	// ターゲット選択用
	private List<int>				targetList = new List<int>();
	/// <summary>
	/// Kept paired with targetList: entry i is the distance from the fan origin to the centre of
	/// unit targetList[i], which generateSkill uses to pick a distance band.
	/// </summary>
	private List<float>				targetDistList = new List<float>();
	/// <summary>
	/// Indices not yet picked in RandomIgnoreOldSelect mode; refilled once it runs empty.
	/// </summary>
	private List<int>				randomSelectList = new List<int>();
	/// <summary>
	/// Position in the sorted lists; searchTarget sets it to -1, so the first step of choiceTarget
	/// lands on one end of the list.
	/// </summary>
	private int						targetIndex;
	
	private Quaternion				upQuat;
	/// <summary>
	/// Upper and lower fan edges with length targetRange times skill scale, written by searchTarget
	/// and read by searchTargetSub1 for the edge ray tests.
	/// </summary>
	private Vector3					upVector;
	private Quaternion				downQuat;
	private Vector3					downVector;

	/// <summary>
	/// Adds every distance band's asset name plus sukaSkillName, so each asset this element may
	/// spawn is listed.
	/// </summary>
	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		if( generateSkills != null )
		{
			foreach( BriterenSkillTriangleTargetRange range in generateSkills )
			{
				abnames.Add( range.generateSkillAssetName );
			}
		}
		abnames.Add( sukaSkillName );
	}

	/// <summary>
	/// Draws the search fan from its offset origin: a red centre ray and cyan upper and lower
	/// edges, using targetRange without the skill scale.
	/// </summary>
	void OnDrawGizmos()
	{
		Vector3 up = transform.up;
		
	    Gizmos.color = Color.red;
		
		var forward = Vector3.forward * targetRange;
		var dir = transform.position + transform.forward * targetFanRange;
	    Gizmos.matrix = Matrix4x4.TRS( dir, transform.rotation, transform.localScale );
		Gizmos.DrawRay( Vector3.zero, forward );
		Gizmos.color = Color.cyan;
		
		Gizmos.matrix = Matrix4x4.TRS( dir, transform.rotation * Quaternion.AngleAxis( -targetUpAngle, Vector3.right ), transform.localScale );
		Gizmos.DrawRay( Vector3.zero, forward );
		Gizmos.matrix = Matrix4x4.TRS( dir, transform.rotation * Quaternion.AngleAxis( targetDownAngle, Vector3.right ), transform.localScale );
		Gizmos.DrawRay( Vector3.zero, forward );
				
	    Gizmos.matrix = Matrix4x4.identity;
		
		// 真後ろに、ターゲットを出すX=0平面の線を引く
		if( targetFanRange < 0.0f )
		{
		    Gizmos.color = Color.red;
			Gizmos.DrawLine( transform.position + up * 50.0f, transform.position - up * 50.0f );
		}
	}

	/// <summary>
	/// Runs one spawn; the recovery or once flag stops it before any search or count change.
	/// </summary>
	public override void RunElement()
	{
		if( recoveryFlag )
		{
			return;
		}
		if( onceFlag )
		{
			return;
		}

		// targetId 0 means no target; maxTargetDist is the distance generateSkill uses to pick a
		// band.
		int targetId = 0;
		float maxTargetDist = 0.0f;
		if( targetSearchMode == TargetSearchMode.IfNoTarget )
		{
			// In IfNoTarget mode the parent's current enemy target is kept while it is still in
			// battle, and no search runs; otherwise targetId goes back to 0 and a search follows
			// below.
			if( parentBattleController != null && GoeSkillPoolManager.Instance != null )
			{
				targetId = parentBattleController.GetEnemyTargetID();
				NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController( targetId );
				if( tbc != null && tbc.IsBattle() )
				{
					// 有効なターゲットであれば、距離を算出しておく
					Vector3 dummy1 = Vector3.zero;
					float dummy2 = 0.0f;
					tbc.GetTargetPointAndRadius( out dummy1, out dummy2 );
					// Measured to the target point without subtracting the radius, matching the
					// centre distances stored by searchTargetSub1.
					maxTargetDist = ( dummy1 - (myTransform.position + myTransform.forward * targetFanRange) ).magnitude;
				}
				else
				{
					targetId = 0;
				}
			}
		}
		if( targetId == 0 )
		{
			// FirstTime searches only once, because searchTarget sets completeTargetSearch; the
			// other modes search on every run that has no kept target.
			if( targetSearchMode == TargetSearchMode.EveryTime || targetSearchMode == TargetSearchMode.IfNoTarget || ! completeTargetSearch )
			{
				// ターゲット索敵
				searchTarget();
			}
		}
		
		// searchTarget resets runningCount to 0, so the run that searched counts as 1. Example:
		// three hits with MaximumSpawnOfTargetHitCounts in FirstTime mode spawn on runs 1 to 3 and
		// on none after.
		runningCount += 1;
		
		// スポーンの最大数　設定されているかつ、超えてしまっている場合は生成しない
		if( spawnLimitCount > 0 && runningCount > spawnLimitCount )
		{
			return;
		}
		
		// ターゲットは一個も無い場合は、スカ専用のスキルを発動する
		if( targetId == 0 && targetList.Count == 0 && useSukaSkill )
		{
			generateSuka();
			return;
		}
		
		// An empty list reaches choiceTarget only when useSukaSkill is off; it then returns 0 with
		// dist 0, so generateSkill uses the first band with a range of at least 0 at the object's
		// own transform.
		if( targetId == 0 )
		{
			// ターゲットを決める
			// ターゲットが有効になるか、ターゲットが途中で死ぬなどで無くなった場合は、ターゲットが取れなくなるまでスキルは発動する
			targetId = choiceTarget( out maxTargetDist );
		}
		
		// 攻撃対象を担保しておく
		if( setTargetData && parentBattleController != null )
		{
			parentBattleController.SetEnemyTargetData( targetId );
		}

		// スキルを生成	距離情報が取れていればそのまま扱い、取れていない場合は後方で計算する
		generateSkill( targetId, maxTargetDist );
	}
	
	/// <summary>
	/// Picks the asset by distance, works out where and how to spawn it, then spawns it either
	/// through the skill manager or as a pooled bullet.
	/// </summary>
	private void generateSkill( int targetId, float dist )
	{
		// スカスキ	は特別扱い
		if( targetId == 0 && useSukaSkill )
		{
			generateSuka();
			return;
		}
		
		// ターゲットは通常通り
		// まずはスキル名を決める
		string generateSkillName = null;
		if( generateSkills == null )
		{
			// スキルが定義されていない場合
			generateSuka();
			return;
		}
		// The first band whose range is at least dist wins, so bands must be listed in ascending
		// range. Example: ranges 5 and 10 with dist 7 pick the second; dist 12 matches none and
		// falls back.
		for( int i = 0; i < generateSkills.Length; ++i )
		{
			BriterenSkillTriangleTargetRange range = generateSkills[i];
			if( dist <= range.range )
			{
				generateSkillName = range.generateSkillAssetName;
				break;
			}
		}
		if( string.IsNullOrEmpty( generateSkillName ) )
		{
			generateSuka();	// ターゲットが取れたのに、指定する範囲外なのでスカになる
			return;
		}
		
		
		// ターゲットとの座標と角度を算出する
		NorvaLixController2 tbc = null;
		if( targetId != 0 )
		{
			// A target that has gone since the search gives null; with useSukaSkill off, spawning
			// continues at the object's own transform.
			tbc = GoeSkillPoolManager.Instance.GetBattleController( targetId );
			// ターゲットが取れなかったのに、対象範囲のスキルにしてしまった場合は、スカ扱いで終了する
			if( tbc == null && useSukaSkill )
			{
				generateSuka();
				return;
			}
		}


		float skillScale = 1.0f;
		// This scale is applied only to bullets below, as their localScale and skill scale.
		if( parentSkillManagerScr && spawnScaleType == SpawnScaleType.SkillScale )
		{
			skillScale = parentSkillManagerScr.GetSkillScale();
		}


		// ターゲットの位置によって補正を行うものは補正する
		Transform nullTransform = null;
		// なぜか拡大率を指定した生成物が出ないのでこっちで計算する
		Vector3 spawnPos = myTransform.position;
		Quaternion spawnRot = myTransform.rotation;


		// Target-based types move to the target point, or to the centre of all targets in
		// CenterOfAll mode, with identity rotation; the other types keep the object's transform.
		if( tbc )
		{
			switch( spawnType )
			{
			case SpawnType.ParallelSkill_Target_CenterTrace:
			case SpawnType.MainSkill_Target_CenterTrace:
			case SpawnType.ParallelSkill_Target_NoTrace:
			case SpawnType.MainSkill_Target_NoTrace:
			case SpawnType.Bullet_TargetCenter:
				// ターゲットに対しての位置を取得し直す
				CalcSpawnPositionAndRotation( tbc, out spawnPos, out spawnRot );
				break;
			}
		}


		switch( spawnType )
		{
		case SpawnType.Bullet_MyNode_NoTrace:
		case SpawnType.Bullet_MyNode_Trace:
			if( parentBattleController && spawnNodeName != null && spawnNodeName.Length > 0 )
			{
				// 前回のインデックスノードを記憶する
				spawnNodeIndex = ( spawnNodeIndex + 1 ) % spawnNodeName.Length;
				nullTransform = parentBattleController.GetAvatar().GetNode( spawnNodeName[spawnNodeIndex] );
				spawnPos = nullTransform.position;
				spawnRot = nullTransform.rotation;
			}
			break;
		}
		
		// ターゲットに回転させる場合は、回転させる
		// ここは画角向きの座標で判定するので注意
		if ( spawnDirection == SpawnDirection.Target && tbc != null )
		{
			// ターゲットに眼鏡させる
			Vector3 targetPos = tbc.GetTransform().position;
			// This rotation replaces any node or identity rotation set above; only the target's x
			// is dropped, while spawnPos keeps its own x.
			targetPos.x = 0;	// Z軸バグが修正されたら　要らない
			Vector3 targetVec = targetPos - spawnPos;
			spawnRot = Quaternion.LookRotation( targetVec );
		}

		// パサレルスキルの場合のみ座標	各種類で対応のする専用の関数を呼ぶ
		GameObject skillGameObject = null;
		// Skill types spawn through the skill manager with the owner's attack stats; Main and
		// Parallel types differ only in which manager call is used.
		switch( spawnType )
		{
		case SpawnType.ParallelSkill_Target_CenterTrace:
		case SpawnType.MainSkill_Target_CenterTrace:
		case SpawnType.ParallelSkill_Target_NoTrace:
		case SpawnType.MainSkill_Target_NoTrace:
		case SpawnType.ParallelSkill_MyPosition:
		case SpawnType.MainSkill_MyPosition:
			BriterenSkillManager2 skillManager = parentSkillManagerScr;
			NorvaLixController2 bc = GetBattleController();
			if( skillManager )
			{
				float power = bc.GetAtkPower();
				if( spawnType == SpawnType.MainSkill_Target_CenterTrace || spawnType == SpawnType.MainSkill_Target_NoTrace || spawnType == SpawnType.MainSkill_MyPosition )
				{
					skillGameObject = skillManager.ExecMainAssetPoolSkill( spawnPos, spawnRot, GetTopOwnerID(), skillManager.GetID(), generateSkillName, power, bc.GetAtkAttribute(), bc.GetAtkCriticalPower(), bc.GetAtkHitRitu(), 0 );
				}
				else if( spawnType == SpawnType.ParallelSkill_Target_CenterTrace || spawnType == SpawnType.ParallelSkill_Target_NoTrace || spawnType == SpawnType.ParallelSkill_MyPosition )
				{
					skillGameObject = skillManager.ExecParallelAssetPoolSkill( spawnPos, spawnRot, GetTopOwnerID(), skillManager.GetID(), generateSkillName, power, bc.GetAtkAttribute(), bc.GetAtkCriticalPower(), bc.GetAtkHitRitu(), 0 );
				}
				if( skillGameObject )
				{
					// ターゲットをセットする
					if( spawnType == SpawnType.MainSkill_Target_CenterTrace || spawnType == SpawnType.ParallelSkill_Target_CenterTrace )
					{
						// CenterTrace types follow the target's target transform; NoTrace and
						// MyPosition types stay where they were spawned.
						GoeObjectTracer2 tracer = skillGameObject.GetComponent<GoeObjectTracer2>();
						if( tracer && tbc != null )
						{
							// 中心位置に追跡する
							Transform center = tbc.GetTargetTransform();
							tracer.SetTraceTarget( center, null, NorvaLix.LinkMode.CenterTrace, null, false, 0.0f, true );
						}
					}


					// スポーン先へのターゲットデータを変更する
					if( setSpawnTargetData )
					{
						// Gives the spawned skill the chosen id and the spawn position, which for
						// target types is the target point.
						GoeSkill2 skillClass = skillGameObject.GetComponent<GoeSkill2>();
						if( skillClass )
						{
							skillClass.SetSkillTargetId(targetId);
							skillClass.SetSkillTargetPosition(spawnPos);

						}
					}
				}
			}
			break;
		case SpawnType.Bullet_TargetCenter:
		case SpawnType.Bullet_MyPosition:
		case SpawnType.Bullet_MyNode_NoTrace:
		case SpawnType.Bullet_MyNode_Trace:
			// 弾丸の場合
			GameObject skill = BriterenPatchManager.Instance.GetAssetBundleObject( myGameObject, generateSkillName ) as GameObject;
			skillGameObject = BriterenObjectPoolManager.Instance.CreatePooled( myGameObject, skill, spawnPos, spawnRot );
			if( skillGameObject )
			{
				NorvaLixController2 bc2 = skillGameObject.GetComponent<NorvaLixController2>();
				bc2.GetSkillManager().SetTopOwnerID( GetTopOwnerID() );
				bc2.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
				bc2.gameObject.layer = parentSkillManagerScr.myGameObject.layer;
				bc2.myTransform.localScale = new Vector3( skillScale, skillScale, skillScale );
				bc2.GetSkillManager().SetSkillScale( skillScale );
				bc2.atkPower = parentBattleController.GetAtkPower();
				bc2.hitRituPower = parentBattleController.GetAtkHitPower();
				bc2.SetParentBattleController( parentBattleController );
				bc2.attributeType = parentBattleController.GetAtkAttribute();
				
				// トレースを行う場合は、対象者へ追跡する設定をする
				if( spawnType == SpawnType.Bullet_MyNode_Trace && nullTransform != null )
				{
					// Only Bullet_MyNode_Trace follows the node it was spawned from, using
					// RootTrace.
					GoeObjectTracer2 tracer = skillGameObject.GetComponent<GoeObjectTracer2>();
					if( tracer )
					{
						tracer.SetTraceTarget( nullTransform, null, NorvaLix.LinkMode.RootTrace, null, false, 0.0f, false );
					}
				}
				if( setSpawnTargetData )
				{
					bc2.SetEnemyTargetData( targetId );
				}
			}
			break;
		}
	}

	
	/// <summary>
	/// Subclasses can override this to change placement. In CenterOfAll mode a Vector3.zero centre
	/// counts as none, and the target's own point is used instead; rotation is identity in every
	/// case.
	/// </summary>
	protected virtual void CalcSpawnPositionAndRotation( NorvaLixController2 tbc, out Vector3 objPosition, out Quaternion objRotation )
	{
		float radius = 1.0f;
		if( targetSelectMode == TargetSelectMode.CenterOfAll )
		{
			objPosition = CalcCenterOfAllTargetPosition( tbc );
			if( objPosition == Vector3.zero )
			{
				tbc.GetTargetPointAndRadius( out objPosition, out radius );
			}
		}
		else
		{
			tbc.GetTargetPointAndRadius( out objPosition, out radius );
		}
		objRotation = Quaternion.identity;
	}

	
	/// <summary>
	/// Averages Y and Z over all coin entries, including ones already hit, with X fixed at 0.
	/// Enemies and players use the centre of a freshly recomputed bounding box over that type. Any
	/// other type returns zero, which the caller treats as no centre.
	/// </summary>
	private Vector3 CalcCenterOfAllTargetPosition( NorvaLixController2 tbc )
	{
		if( tbc == null )
		{
			return Vector3.zero;
		}
		switch( tbc.myUnitType )
		{
		case NorvaLix.UnitType.Coin:
			float sumY = 0.0f;
			float sumZ = 0.0f;
			int cnt = 0;
			var units = NorvaLixManager.Instance.coinUnits;
			for( int i = 0; i < units.Count; ++i )
			{
				NorvaLixController2 tbc2 = units[i] as NorvaLixController2;
				if( tbc2 == null )
				{
					continue;
				}
				sumY += tbc2.myTransform.position.y;
				sumZ += tbc2.myTransform.position.z;
				++cnt;
			}
			sumY /= cnt;
			sumZ /= cnt;
			return new Vector3( 0.0f, sumY, sumZ );
		// ターゲット表示座標の仕様に合わせ敵	プレイヤーはBattleManagerの表示区間チェックの中心座標
		case NorvaLix.UnitType.Enemy:
			NorvaLixManager.Instance.calcAllEnemyBoundingBox();
			Bounds bounds1 = NorvaLixManager.Instance.GetAllEnemyBoundingBox();
			return bounds1.center;
		case NorvaLix.UnitType.Player:
			NorvaLixManager.Instance.calcAllPlayerBoundingBox();
			Bounds bounds2 = NorvaLixManager.Instance.GetAllPlayerBoundingBox();
			return bounds2.center;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Spawns sukaSkillName as a parallel skill at the object's own transform with the parent's
	/// attack stats; an empty name or a missing parent does nothing.
	/// </summary>
	private void generateSuka()
	{
		if( string.IsNullOrEmpty( sukaSkillName ) )
		{
			return;
		}
		
		if( parentSkillManagerScr && parentBattleController )
		{
			float power = parentBattleController.GetAtkPower();
			var go = parentSkillManagerScr.ExecParallelAssetPoolSkill( myTransform.position, myTransform.rotation, GetTopOwnerID(), parentSkillManagerScr.GetID(), sukaSkillName, power, parentBattleController.GetAtkAttribute(), parentBattleController.GetAtkCriticalPower(), parentBattleController.GetAtkHitRitu(), 0 );
		}
	}
	
	/// <summary>
	/// スキル生成物に対させるターゲットを一つ選ぶ
	/// 索敵で見つかったターゲットから、選んで受け渡す
	/// そのまま使われる
	/// </summary>
	/// <returns>The target.</returns>
	private int choiceTarget( out float dist )
	{
		dist = 0.0f;
		if( targetList.Count == 0 )
		{
			// ターゲットが居なければ抜ける
			return 0;
		}
		
		// Lists are sorted nearest first. Example with three targets after a search: NearToFar and
		// CenterOfAll give 0, 1, 2, 0; FarToNear steps from -1 to 2, then 1, 0, 2.
		switch( targetSelectMode )
		{
		case TargetSelectMode.NearToFar:
		case TargetSelectMode.CenterOfAll:
			// 用心して+1
			targetIndex += 1;
			if( targetIndex >= targetList.Count )
			{
				targetIndex = 0;
			}
			break;
		case TargetSelectMode.FarToNear:
			targetIndex -= 1;
			if( targetIndex < 0 )
			{
				targetIndex = targetList.Count - 1;
			}
			break;
		case TargetSelectMode.Random:
			// サーバーと同じ方式だ！
			targetIndex = UnityEngine.Random.Range( 0, targetList.Count );
			break;
		case TargetSelectMode.RandomIgnoreOldSelect:
			// サーバーと同じ方式だ！
			if( targetList.Count >= 2 )
			{
				// 最初の一回目はリストを作る
				if( randomSelectList.Count == 0 )
				{
					// Each target is drawn once per round without repeats, and the pool is rebuilt
					// when it empties. Example with three targets: one round might go 1, 2, 0.
					for( int i = 0; i < targetList.Count; ++i )
					{
						randomSelectList.Add( i );
					}
				}
				int rnd = UnityEngine.Random.Range( 0, randomSelectList.Count );
				targetIndex = randomSelectList[rnd];	// たまたま等で選択できない可能性があるので一つ退避させておく
				randomSelectList.RemoveAt( rnd );
			}
			else
			{
				// サーバーもrndすら呼んでない
				targetIndex = 0;
			}
			break;
		}
		dist = targetDistList[targetIndex];
		return targetList[targetIndex];
	}

	/// <summary>
	/// ターゲット索敵
	/// </summary>
	private void searchTarget()
	{
		// 索敵情報をクリアする
		runningCount = 0;
		// Set before the early return below, so FirstTime mode does not search again even if this
		// search found nothing.
		completeTargetSearch = true;
		targetList.Clear();
		targetDistList.Clear();
		targetIndex = -1;
		randomSelectList.Clear();
		
		if( parentSkillManagerScr == null )
		{
			return;
		}
		
		float skillScale = parentSkillManagerScr.GetSkillScale();
		
		// 索敵すべき条件を作る
		Quaternion lookQuat = myTransform.rotation;
		// A negative angle about local x tilts the upper edge upwards, and a positive angle tilts
		// the lower edge down.
		Quaternion offsetQuat = Quaternion.AngleAxis( -targetUpAngle, Vector3.right );
		upQuat = lookQuat * offsetQuat;
		upVector = upQuat * ( Vector3.forward * (targetRange * skillScale) );
		offsetQuat = Quaternion.AngleAxis( targetDownAngle, Vector3.right );
		downQuat = lookQuat * offsetQuat;
		downVector = downQuat * ( Vector3.forward * (targetRange * skillScale) );

		// スキルの索敵先を決める
		int hitLayer = parentSkill.GetHitLayer();
		// Bits 30, 31 and 28 of the hit layer select enemies, players and gimmicks; several can be
		// set, and each one adds to the same lists.
		if( (hitLayer & (0x1 <<30)) != 0 )
		{
			// 敵
			searchTargetSub1( NorvaLix.UnitType.Enemy );
		}
		if( (hitLayer & (0x1 <<31)) != 0 )
		{
			// プレイヤー
			searchTargetSub1( NorvaLix.UnitType.Player );
		}
		if( (hitLayer & (0x1 <<28)) != 0 )
		{
			// ギミック
			searchTargetSub1( NorvaLix.UnitType.Gimmick );
		}
		
		// Coins are searched only when no other unit was found, the enemy bit is set and the
		// manager allows it.
		if( targetList.Count == 0 && useCoinSearch && (hitLayer & (0x1 <<30)) != 0 && NorvaLixManager.Instance.CheckCoinSearch() )
		{
			// ターゲットが一体もいない場合はコインを対象にする
			searchTargetSub1( NorvaLix.UnitType.Coin );
		}
		
		if( MaximumSpawnOfTargetHitCounts )
		{
			// 当たり数の最大生成数をセットする
			spawnLimitCount = targetList.Count;
		}

		// ターゲット情報から、ターゲットの順に近いようにソートする
		for( int i = 0; i < targetList.Count - 1; ++i )
		{
			// Exchange sort ascending by centre distance; both lists are swapped together so ids
			// and distances stay paired.
			for( int ii = i + 1; ii < targetList.Count; ++ii )
			{
				if( targetDistList[i] > targetDistList[ii] )
				{
					float distWork = targetDistList[i];
					int workId = targetList[i];
					targetDistList[i] = targetDistList[ii];
					targetList[i] = targetList[ii];
					targetDistList[ii] = distWork;
					targetList[ii] = workId;
				}
			}
		}
	}
	
	/// <summary>
	/// Adds units of one type that are in battle, or coins not yet hit, if they pass the fan tests:
	/// origin distance, range, edge angles and, for a negative offset, the back plane.
	/// </summary>
	private void searchTargetSub1( NorvaLix.UnitType ttype )
	{
		ArrayList unitList = null;
		if( ttype == NorvaLix.UnitType.Player )
		{
			unitList = NorvaLixManager.Instance.playerUnits;
		}
		else if( ttype == NorvaLix.UnitType.Enemy )
		{
			unitList = NorvaLixManager.Instance.enemyUnits;
		}
		else if( ttype == NorvaLix.UnitType.Gimmick )
		{
			unitList = NorvaLixManager.Instance.gimmickUnits;
		}
		else if( ttype == NorvaLix.UnitType.Coin )
		{
			unitList = NorvaLixManager.Instance.coinUnits;
		}
		else
		{
			// Unit一覧に姫はいないよ
			return;
		}
		
		float skillScale = parentSkillManagerScr.GetSkillScale();
		
		Vector3 rootPos = myTransform.position;
		Vector3 lookVec = myTransform.right;
		Vector3 forwardVec = myTransform.forward;
		Vector3 fanPos = rootPos + myTransform.forward * targetFanRange;
		
		for( int i = 0; i < unitList.Count; ++i )
		{
			NorvaLixController2 tbc = unitList[i] as NorvaLixController2;
			if( tbc )
			{
				// 戦闘可能かチェック
				// コインの場合は当たっていない場合のみで戦闘可能とする
				if( ttype != NorvaLix.UnitType.Coin )
				{
					if( ! tbc.IsBattle() )
					{
						continue;	// 攻撃対象に出来ない
					}
				}
				else
				{
					// Entries in the coin list that are not BriterenCoinBattleController2 are
					// skipped.
					BriterenCoinBattleController2 coinTbc = tbc as BriterenCoinBattleController2;
					if( coinTbc != null )
					{
						if( coinTbc.IsHit() )
						{
							continue;	// すでに取得済みなので処理しない
						}
					}
					else
					{
						continue;		// 不正なコイン
					}
				}
				
				Vector3 targetPos;
				float targetRadius = 1.0f;
				tbc.GetTargetPointAndRadius( out targetPos, out targetRadius );

				Vector3 targetPosVec = targetPos - fanPos;	// トレース元とターゲットのベクトル
				float targetPosDist = targetPosVec.magnitude;	// 敵の基準点からの距離
				// トレース方向の判定距離の差を求める
				float dist = targetPosDist - targetRadius;	// 距離から敵の当たり判定がどのくらい近いか算出
				if( dist > targetRange * skillScale )
				{
					continue;
				}

				// The angle test is skipped when dist is 0 or less, since the sphere then reaches
				// the fan origin. Outside the angles, a unit still counts if the upper or lower
				// edge ray hits its sphere.
				if( dist > 0.0f && ! checkVectorArea( targetPos, targetRadius, fanPos, targetPosVec, forwardVec ) )
				{
					// ターゲットが視界野外にいるかチェック
					if( testRaySphere( fanPos, upVector, targetPos, targetRadius ) )
					{
						// 上側の領域
					}
					else if( testRaySphere( fanPos, downVector, targetPos, targetRadius ) )
					{
						// 下側の領域
					}
					else
					{
						// OBB検出進入エリア外
						continue;
					}
				}
				// 真逆の真後ろ索敵の場合は、特別に距離判定を明確に行わない
				// 壁貫通スキルを作りやすくする

				if( targetFanRange < 0.0f )
				{
					// 後方の場合は、扇の原点を法線とその座標の壁とターゲットの距離を出す
					Vector3 ccvec = targetPos - rootPos;
					// Signed distance of the centre along forward from the object's own position,
					// not the fan origin; adding the radius rejects only spheres wholly behind
					// that plane. Example: a centre 2 behind with radius 3 gives 1 and passes.
					dist = Vector3.Dot( forwardVec, ccvec );
					dist += targetRadius;	// XX m以内にいればOKだよ
					if( dist < 0.0f )
					{
						// 壁の手前の場合は対象外
						continue;
					}
				}
				
				// スキルのターゲットリストに追加
				targetList.Add( tbc.GetID() );
				// The stored distance is to the centre, not to the surface used by the range test.
				targetDistList.Add( targetPosDist );
			}
		}
	}
	
	/// <summary>
	/// 赤い奴と調整用線分領域に対象が入っているか判定する
	/// </summary>
	/// <returns><c>true</c>, if vector area was checked, <c>false</c> otherwise.</returns>
	/// <param name="tarPos">Tar position.</param>
	/// <param name="tarR">Tar r.</param>
	/// <param name="basePos">Base position.</param>
	/// <param name="tarVec">Tar vec.</param>
	/// <param name="forwardVec">Forward vec.</param>
	bool checkVectorArea( Vector3 tarPos, float tarR, Vector3 basePos, Vector3 tarVec, Vector3 forwardVec )
	{
		// Zeroing world x measures the angle in the YZ plane. A negative cross x puts the target
		// on the up side, so targetUpAngle applies; otherwise targetDownAngle does. Example:
		// forward (0,0,1) and target (0,1,0) give cross x -1, the up side.
		forwardVec.x = 0;
		tarVec.x = 0;
		float ang = Vector3.Angle( forwardVec, tarVec );
		if( Vector3.Cross( forwardVec, tarVec ).x < 0 )
		{
			if( ang <= targetUpAngle )
			{
				return true;
			}
		}
		else
		{
			if( ang <= targetDownAngle )
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// 線と球の当たり判定
	/// </summary>
	/// <returns><c>true</c>, if ray sphere was tested, <c>false</c> otherwise.</returns>
	/// <param name="linePos">Line position.</param>
	/// <param name="lineVector">Line vector.</param>
	/// <param name="spherePos">Sphere position.</param>
	/// <param name="sphereR">Sphere r.</param>
	bool testRaySphere( Vector3 linePos, Vector3 lineVector, Vector3 spherePos, float sphereR )
	{
		// Normalizing makes vd a projected length, so D is the quarter discriminant; the ray is
		// unbounded beyond its start. Example: start at the origin, direction (0,0,1), sphere at
		// (0,1,5) with radius 1.5 give dd 23.75, vd -5 and D 1.25, a hit.
		lineVector.Normalize();
		
		Vector3 v = linePos - spherePos;
		float dd = Vector3.Dot( v, v) - sphereR * sphereR;
		if( dd <= 0.0f )
		{
			return true; // when the ray has started inside the sphere
		}

		float vd = Vector3.Dot( v, lineVector );
		if(vd > 0.0f)
		{
			return false; // when the ray is heading away from the sphere
		}

		float D = vd*vd - dd;
		if(D < 0.0f)
		{
			return false; // when the ray is off to one side of the sphere
		}

		// 二本線板当たり判定がいいなら、交差点の位置を出してそれを始点とする奴を出せばよい
		return true;
	}
	
	
}
/// <summary>
/// One distance band: generateSkill spawns generateSkillAssetName when the chosen distance is at
/// most range.
/// </summary>
[System.Serializable]
public class BriterenSkillTriangleTargetRange
{
	public float	range;
	public string	generateSkillAssetName;
}
