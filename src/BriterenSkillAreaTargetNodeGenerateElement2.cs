/*
 * Finds battle units inside a sphere or box around this element and, on each run, picks one of
 * them and either spawns a pooled asset at a chosen avatar node or fires a main or parallel skill
 * through the owning skill manager. The first run that passes the recovery and once checks
 * performs the search, filling the paired id and distance lists, sorts them per the selection mode
 * and initialises the node and asset selectors. Each run then advances through the list with
 * choiceTarget, picks a node name and an asset name from the selectors, and hands them to
 * spawnAssetObject or generateSkillAsset depending on generateType. The lists, targetIndex,
 * runningCount and spawnLimitCount carry state from one run to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// エリア内の敵を判定して、指定の汎用ノードにアセットを追加する
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillAreaTargetNodeGenerateElement2")]
public class BriterenSkillAreaTargetNodeGenerateElement2 : BriterenSkillBaseElement2
{
	#region Serialize parameter.
	/// <summary>
	/// Spawn creates a pooled object at an avatar node; the other four fire a skill through the
	/// skill manager, the Myself variants from the owner's target point and the Target variants
	/// from the chosen target's point.
	/// </summary>
	public enum GenerateType	//生成
	{
		Spawn = 0,						// スポーン
		MainSkillToMyself,		// 発射：メイン攻撃
		MainSkillToTarget,		// 発射：メイン攻撃
		ParallelSkillToMyself,	// 発射：平行攻撃
		ParallelSkillToTarget,	// 発射：平行攻撃
	}

	public enum SearchAreaType	//自分を中心に検索エリアを作る
	{
		Sphere = 0,	// 球
		Box,		// 箱
	}

	public enum TargetSelectMode		//ターゲット選択方法
	{
		NearToFar = 0,	// 近い順に選ぶ
		FarToNear,			// 遠い順に選ぶ
		/// <summary>
		/// Random1 draws an index independently on every run and may repeat a target, while Random2
		/// shuffles the list once per pass and walks it in order, so each target comes up once per
		/// pass.
		/// </summary>
		Random1,			//毎回ランダムに選ぶ
		Random2,			//リストが一巡するまでランダム、一巡する毎に再計算、戻るときは最後の攻撃対象が先頭になる事がない
	}

	public SearchAreaType	searchAreaType;			//エリア形状
	/// <summary>
	/// Before testing, the size is multiplied by the transform's lossyScale; a sphere uses only the
	/// scaled x as its radius, e.g. x 2 at lossy scale 1.5 gives radius 3.
	/// </summary>
	public Vector3			searchAreaSize = Vector3.one;	//サイズ（レンジではない）
	public Vector3			searchAreaCenter;		//中心座標

	public TargetSelectMode	targetSelectMode;		//ターゲット選択方法
	public bool 			searchGimmick = true;	//ギミックも判定する

	/// <summary>
	/// When set, the number of runs that produce output is capped at the number of units the search
	/// found, e.g. three hits allow runs one to three and skip the fourth onward; zero hits leave
	/// the runs uncapped.
	/// </summary>
	public bool limmitOfTargetHitCounts = false;		//ターゲットヒット数を発生限界数にする

	/// <summary>
	/// Only the Spawn path reads this: when false the spawned object's atkPower is left as created,
	/// while hit ratio, parent controller and attribute are still copied.
	/// </summary>
	public bool copyAtkPower = true;
	/// <summary>
	/// When false, runs continue with target id 0 even if the search found nothing, which lets
	/// generateSkillAsset fall back to assetNameNoTarget.
	/// </summary>
	public bool stopIfTargetNotFound = true;	// ターゲットが見つからない場合は止める
	
	public string[]		spawnNodeNames;		// 指定のノード名
	public GoeIndexSelector	nodeSelector;	// ノード指定方法
	
	public string[]		generateAssetNames;	// 生成するアセット名
	public GoeIndexSelector	generateSelector;	// 生成するアセット指定方法
	public GenerateType	generateType;	// 生成タイプ

	/// <summary>
	/// When set, the fired skill receives the chosen target id as its only hit target; otherwise 0
	/// is passed.
	/// </summary>
	public bool targetOnlySkillHit;		//スキルのヒット判定をターゲットだけにする
	/// <summary>
	/// Only the Spawn path reads this: a spawned object that ends up on layer 31 is moved to layer
	/// 15.
	/// </summary>
	public bool throughWallWithoutBullet;	//弾丸じゃない場合は弾丸以外で判定

	#endregion // Serialize parameter.

	#region InternalParam.
	/// <summary>
	/// Paired lists: index i in targetIdList and targetDistList describe the same unit, so every
	/// reorder goes through swapTargetList.
	/// </summary>
	private List<int> 		targetIdList = new List<int>();
	private List<float> 	targetDistList = new List<float>();

	/// <summary>
	/// Cursor into the lists; -1 makes the next ordered or Random2 choiceTarget start at index 0.
	/// </summary>
	private int				targetIndex = -1;
	/// <summary>
	/// Set after the first search in RunElement; while it is true, later runs reuse the stored list
	/// instead of searching again.
	/// </summary>
	private bool 			completeTargetSearch = false;
	
	/// <summary>
	/// -1 means no cap; only searchTarget sets it, and only when limmitOfTargetHitCounts is true.
	/// </summary>
	private int				spawnLimitCount = -1;
	/// <summary>
	/// Id returned by the last choiceTarget, used by the Random2 shuffle to keep it from heading
	/// the next pass.
	/// </summary>
	private int 			oldTargetSelectId = 0;
	/// <summary>
	/// Reset to 0 by each search and incremented on every run that passes the recovery and once
	/// checks, including runs that are then skipped.
	/// </summary>
	private int				runningCount = 0;
	#endregion // InternalParam.
	
	// 使用するアセット名を取得する.
	public override void GetAssetBundles(ArrayList abnames)
	{
		// Adds each generate asset name, then the no-target fallback name.
		if (generateAssetNames != null)
		{
			foreach(string name in generateAssetNames)
			{
				abnames.Add(name);
			}
		}
		abnames.Add(assetNameNoTarget);
	}

	public string assetNameNoTarget = string.Empty;	//ターゲットがいない場合に生成するアセット名

	protected override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// Editor preview of the search area drawn in orange; it passes the raw searchAreaSize, while
	/// searchTarget multiplies the size by lossyScale.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color( 1.0f, 0.5f, 0.0f, 1.0f );
		if ( searchAreaType == SearchAreaType.Sphere )
		{	// スフィアは「x」にしか対応していません.
			BriterenGismo.DrawWireSphere( transform, searchAreaCenter, searchAreaSize.x );
		}
		else if ( searchAreaType == SearchAreaType.Box )
		{
			BriterenGismo.DrawWireBox( transform, searchAreaCenter, searchAreaSize );
		}
	}

	/// <summary>
	/// Runs the search without setting completeTargetSearch, so the next RunElement still performs
	/// its own search and selector Init.
	/// </summary>
	public void TestHit()
	{
		searchTarget();
	}

	// スケルトンスキル再生.
	public override void RunElement()
	{
		// skip when modified skill to recovery.
		if ( recoveryFlag )
		{
			return;
		}
		if ( onceFlag == true )
		{
			return;
		}
		
		//ターゲット選択決定
		if ( !completeTargetSearch )
		{
			// Searching first, then sizing each selector by its name array's length, so
			// ChoiceIndex works over indices of that array.
			searchTarget();
			completeTargetSearch = true;
			nodeSelector.Init( spawnNodeNames.Length );
			generateSelector.Init( generateAssetNames.Length );
		}
		//実行回数を数える
		++runningCount;
		
		// runningCount is already incremented here, so with spawnLimitCount 3, runs 1 to 3 proceed
		// and run 4 returns.
		if ( spawnLimitCount > 0 && runningCount > spawnLimitCount )
		{
			return;
		}
		// With no hits and stopIfTargetNotFound false, execution continues and choiceTarget
		// returns id 0.
		if ( targetIdList.Count == 0 && stopIfTargetNotFound == true )
		{
			return;
		}
		
		float tarDist = 0;
		int targetId = choiceTarget( out tarDist );
		
		//スポーンするノードを決定
		int nodeIndex = nodeSelector.ChoiceIndex();
		// An index past the end of the array yields a null name instead of throwing.
		string spawnNode = (nodeIndex < spawnNodeNames.Length) ? spawnNodeNames[nodeIndex] : null;
		
		//生成するアセットを決定
		int generateIndex = generateSelector.ChoiceIndex();
		// A null asset name makes spawnAssetObject return at once, and makes generateSkillAsset
		// return unless it is a dummy generate.
		string generateAssetName = (generateIndex < generateAssetNames.Length) ? generateAssetNames[generateIndex] : null;
		
		if ( generateType == GenerateType.Spawn )
		{
			spawnAssetObject( targetId, spawnNode, generateAssetName );
		}
		else
		{
			generateSkillAsset( targetId, generateAssetName );
		}
	}
	
	//ターゲットを選定する
	private void searchTarget()
	{
		// Each search restarts the run count, so a limit set below is counted from the next run.
		runningCount = 0;
		
		//初期化
		targetIndex = -1;
		targetIdList.Clear();
		targetDistList.Clear();

		// 戦闘終了直後は、バトルコントローラがいないので無効にします.
		if ( parentBattleController == null )
		{
			return;
		}

		// 全ユニットリストを作る
		ArrayList units = new ArrayList();
		
		// Each bit tested below adds one group of units, so a mask with several bits collects
		// several groups into one candidate list.
		int targetLayer = parentSkill.GetHitLayer();
		if ( ( targetLayer & ( 1 << 30 ) ) != 0 )	// 敵
		{
			units.AddRange( NorvaLixManager.Instance.enemyUnits );
		}
		if ( ( targetLayer & ( 1 << 31 ) ) != 0 )	// プレイヤー
		{
			units.AddRange( NorvaLixManager.Instance.playerUnits );
			if( NorvaLixManager.Instance.supporterUnits.Count > 0 )
				units.AddRange( NorvaLixManager.Instance.supporterUnits );
		}
		if ( ( targetLayer & ( 1 << 28 ) ) != 0	// ギミック
			&& this.searchGimmick == true )
		{
			units.AddRange( NorvaLixManager.Instance.gimmickUnits );
		}

		if ( units.Count == 0 )
		{
			return;
		}

		// 全ユニットに対して当たり判定を行います.
		Vector3 tarPosOld = parentBattleController.GetTargetPoint();
		Vector3 tarPos;
		float tarRad;
		Vector3 scale = myTransform.lossyScale;
		Vector3 hitSize = Vector3.Scale(searchAreaSize, scale);
		for ( int i = 0; i < units.Count; ++i )
		{
			// Entries that are not NorvaLixController2 come out null and are skipped.
			NorvaLixController2 unit = units[ i ] as NorvaLixController2;

			// 戦闘中でないユニットは対象としない.
			if ( unit == null )
			{
				continue;
			}
			if ( !unit.IsBattle() )
			{
				continue;
			}
			if ( unit.CheckFeature(NorvaLix.UnitFeature.HideFromSearch) == true )
			{
				continue;
			}

			// 当たり判定位置取得.
			unit.GetTargetPointAndRadius( out tarPos, out tarRad );
			bool bHit = false;
			if ( searchAreaType == SearchAreaType.Sphere )
			{	// 球体.
				// Only hitSize.x serves as the sphere radius; the unit is tested as a sphere of
				// radius tarRad at its target point.
				bHit = GoePhysics.TestSphereSphereYZ( myTransform, searchAreaCenter, hitSize.x, tarPos, tarRad );
			}
			else if ( searchAreaType == SearchAreaType.Box )
			{	// 箱.
				bHit = GoePhysics.TestBoxSphereYZ( myTransform, searchAreaCenter, hitSize, tarPos, tarRad );
			}

			// 当たったら、ターゲットし、対象物と自分との距離を測る.
			if ( bHit == true )
			{
				int		tarId   = unit.GetID();
				float	tarDist = Vector3.Distance( tarPos, tarPosOld );

				targetIdList.Add( tarId );
				targetDistList.Add( tarDist );
			}
		}

		// Only when this flag is true does the cap change; otherwise spawnLimitCount keeps its
		// previous value.
		if ( limmitOfTargetHitCounts == true )
		{
			spawnLimitCount = targetIdList.Count;
		}

		//ターゲットをソートする
		sortTargetList();
	}
	
	// ターゲットをソートする.
	private void sortTargetList()
	{
		if ( targetSelectMode == TargetSelectMode.NearToFar )
		{
			// Exchange sort: for each slot i, any later entry with a smaller distance is swapped
			// in, e.g. distances 5,2,8 become 2,5,8.
			for( int i = 0 ; i < targetIdList.Count-1 ; ++i )
			{
				for( int j = i+1 ; j < targetIdList.Count ; ++j )
				{
					if ( targetDistList[ i ] > targetDistList[ j ] )
					{
						swapTargetList( i, j );
					}
				}
			}
		}
		else if ( targetSelectMode == TargetSelectMode.FarToNear )
		{
			// The same exchange sort with the comparison reversed, e.g. 5,2,8 becomes 8,2,5 and
			// then 8,5,2.
			for( int i = 0 ; i < targetIdList.Count-1 ; ++i )
			{
				for( int j = i+1 ; j < targetIdList.Count ; ++j )
				{
					if ( targetDistList[ i ] < targetDistList[ j ] )
					{
						swapTargetList( i, j );
					}
				}
			}
		}
		else if ( targetSelectMode == TargetSelectMode.Random2 )
		{
			// Swaps each slot with an index drawn by Random.Range, whose int form excludes the
			// maximum, which shuffles the list; Random1 leaves the list in search order.
			for( int i = 0 ; i < targetIdList.Count ; ++i )
			{
				int o = Random.Range( 0, targetIdList.Count );
				if ( i != o )
				{
					swapTargetList( i, o );
				}
			}
			//直前に実行した攻撃対象が先頭になる場合は末尾と入れ替える
			if( targetIdList.Count > 1 && targetIdList[0] == oldTargetSelectId )
			{
				// Only the head is checked, so the previous target can still turn up later in the
				// pass.
				swapTargetList( 0, targetIdList.Count - 1 );
			}
		}
	}
	
	// ターゲットリストのスワップ.
	private void swapTargetList( int i, int j )
	{
		// Swaps both lists at the same indices, keeping each id with its distance.
		int		ti = targetIdList[ i ];
		float	df = targetDistList[ i ];
		targetIdList[ i ] = targetIdList[ j ];
		targetDistList[ i ]	= targetDistList[ j ];
		targetIdList[ j ] = ti;
		targetDistList[ j ]	= df;
	}
	
	// ターゲットの決定.
	//当たった敵のリストから、攻撃対象を選択する
	//何も見つからなかった場合は０
	private int choiceTarget( out float dist )
	{
		dist = 0;
		if ( targetIdList.Count == 0 )
		{
			return 0;
		}
		switch( targetSelectMode )
		{
		case TargetSelectMode.NearToFar:
		case TargetSelectMode.FarToNear:
			// The ordered modes cycle: with three targets, successive calls read indices 0, 1, 2,
			// 0 and so on.
			++targetIndex;
			if ( targetIndex >= targetIdList.Count )
			{
				targetIndex = 0;
			}
			break;
			
		case TargetSelectMode.Random1:
			// An independent draw on each call, so the same target can come up twice in a row.
			targetIndex = Random.Range( 0, targetIdList.Count );
			break;
			
		case TargetSelectMode.Random2:
			++targetIndex;
			// At the end of a pass the list is reshuffled before index 0 is read, and the
			// reshuffle moves the last pick off index 0 when there are two or more targets.
			if ( targetIndex >= targetIdList.Count )
			{
				targetIndex = 0;
				//タゲリストをシャッフル
				sortTargetList();
			}
			break;
		}
		int tid = targetIdList[targetIndex];
		
		//直前に実行の攻撃対象を保持する
		oldTargetSelectId = tid;

		dist = targetDistList[targetIndex];
		return tid;
	}
	
	//スポーンタイプのアセット生成
	private void spawnAssetObject( int targetId, string spawnNode, string assetPath )
	{
		if( string.IsNullOrEmpty( assetPath ) )
			return;
		
		// 生成する位置を取得
		Transform spawnTransform = null;
		if ( parentBattleController )
		{
			BriterenAvatar tavatar = parentBattleController.GetAvatar();
			if ( tavatar )
			{
				// The node name "root" maps to the avatar's target transform; any other name is
				// looked up as an avatar node, and a failed lookup falls back to this element's
				// transform below.
				if ( string.Compare(spawnNode, "root") == 0 )
				{
					spawnTransform = tavatar.GetTargetTransform();
				}
				else
				{
					spawnTransform = tavatar.GetNode( spawnNode );
				}
			}
		}
		if ( spawnTransform == null )
		{
			spawnTransform = myTransform;
		}
		Vector3 gpos = spawnTransform.position;
		// The spawn position's x is set to 0 whatever the node's x is, and the rotation comes from
		// this element's transform, not from the node.
		gpos.x = 0;
		Quaternion grot = myTransform.rotation;
		
		float skillScale = 1.0f;
		// The skill scale defaults to 1 and is applied both to the spawned object's localScale and
		// to its skill manager.
		if( parentSkillManagerScr )
			skillScale = parentSkillManagerScr.GetSkillScale();

		// BulletAssetを接続
		GameObject asset = BriterenPatchManager.Instance.GetAssetBundleObject( myGameObject, assetPath ) as GameObject;

		// Object Poolからオブジェクトを作る.
		GameObject obj = BriterenObjectPoolManager.Instance.CreatePooled( myGameObject, asset, gpos, grot );
		if ( obj )
		{
			NorvaLixController2 tbc = obj.GetComponent<NorvaLixController2>();
			tbc.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
			tbc.GetSkillManager().SetTopOwnerID( GetTopOwnerID() );
			
			// The layer is copied from the skill manager's object before the layer 31 check, so
			// that check tests the copied layer.
			if( parentSkillManagerScr )
				obj.layer = parentSkillManagerScr.myGameObject.layer;
			//弾丸レイヤーの場合は弾丸以外のレイヤーに変更する
			if( throughWallWithoutBullet && obj.layer == 31 )
			{
				obj.layer = 15;
			}
			
			tbc.myTransform.localScale = new Vector3(skillScale, skillScale, skillScale);
			tbc.GetSkillManager().SetSkillScale(skillScale);
			
			//攻撃力などを設定する
			if( parentBattleController )
			{
				if( copyAtkPower == true )
				{
					tbc.atkPower = parentBattleController.GetAtkPower();
				}
				tbc.hitRituPower = parentBattleController.GetAtkHitPower();
				tbc.SetParentBattleController( parentBattleController );
				tbc.attributeType = parentBattleController.GetAtkAttribute();
			}
			
			// With no target and stopIfTargetNotFound false, this passes 0.
			tbc.SetEnemyTargetID( targetId );
		}
	}

	//スキルのアセットを生成する
	//親バトルコントローラーに攻撃対象を設定してスキルを発射する
	private void generateSkillAsset( int tarId, string assetPath )
	{
		// A dummy generate happens only when the search found nothing, a fallback asset is set and
		// a battle controller exists; the checks below are skipped for it.
		bool isDummyGenerate = (targetIdList.Count == 0 && !string.IsNullOrEmpty(assetNameNoTarget) && parentBattleController != null);
		// A normal generate needs a nonzero id, a non-empty asset path and a controller for that
		// id; any one of them missing stops it here.
		if ( tarId == 0 && !isDummyGenerate)
		{
			return;
		}
		
		if( string.IsNullOrEmpty( assetPath ) && !isDummyGenerate )
			return;
			
		NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController( tarId );
		if( tbc == null && !isDummyGenerate )
			return;
			
		// 生成位置を設定.
		float skillScale = 1.0f;
		if( parentSkillManagerScr )
			skillScale = parentSkillManagerScr.GetSkillScale();
		Vector3 gpos;
		Quaternion	grot = Quaternion.identity;
		// The Myself types, and the dummy case in which no target controller exists, fire from the
		// owner's target point; the Target types fire from the target's point.
		if( generateType == GenerateType.MainSkillToMyself
		   || generateType == GenerateType.ParallelSkillToMyself
		   || tbc == null )
		{
			gpos = parentBattleController.GetTargetPoint();
		}
		else
		{
			gpos = tbc.GetTargetPoint();
		}
		
		BriterenSkillManager2 sm = parentSkillManagerScr;
		// Attack power, attribute, critical power and hit ratio come from GetBattleController(),
		// while the enemy target id is set on parentBattleController.
		NorvaLixController2 bctrl = GetBattleController();
		if ( sm )
		{
			// 攻撃力.
			float scl = bctrl.GetAtkPower();
			
			//使用スキルコントローラーから親のバトルコンに敵ターゲットを設定
			parentBattleController.SetEnemyTargetID( tarId );
			
			//スキル発射の分岐
			if(    generateType == GenerateType.MainSkillToMyself
				|| generateType == GenerateType.MainSkillToTarget )
			{
				//メイン
				sm.ExecMainAssetPoolSkill( gpos, grot, GetTopOwnerID(), sm.GetID(), (!isDummyGenerate ) ? assetPath : assetNameNoTarget,
					scl, bctrl.GetAtkAttribute(), bctrl.GetAtkCriticalPower(), bctrl.GetAtkHitRitu(),
					targetOnlySkillHit ? tarId : 0 );
			}
			else
			{
				//平行
				GameObject go = sm.ExecParallelAssetPoolSkill( gpos, grot, GetTopOwnerID(), sm.GetID(), (!isDummyGenerate ) ? assetPath : assetNameNoTarget,
					scl, bctrl.GetAtkAttribute(), bctrl.GetAtkCriticalPower(), bctrl.GetAtkHitRitu(),
					targetOnlySkillHit ? tarId : 0 );
				
				//追尾先を設定
				if(    generateType == GenerateType.ParallelSkillToTarget
					&& go )
				{
					GoeObjectTracer2 tracer = go.GetComponent<GoeObjectTracer2>();
					if( tracer )
					{
						// Without a target controller, as in the dummy case, the projectile traces
						// the owner's own target transform.
						Transform tarCenter = ( tbc != null ) ? tbc.GetTargetTransform() : parentBattleController.GetTargetTransform();
						tracer.SetTraceTarget( tarCenter, null, NorvaLix.LinkMode.CenterTrace, null, false, 0.0f, true );
					}
				}
			}
		}
	}
}
