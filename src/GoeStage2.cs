/*
 * Holds one battle wave's stage. At edit time it gathers its child placement points, gimmicks,
 * colliders, animations, renderers and particle systems into arrays, and at runtime it uses those
 * arrays to load and place the wave's content and to drive its look. The renderer arrays
 * myRenderers, myRendererEnables and myRenShaderNames are index-aligned: editorSetup fills the
 * serialized names, Awake rebuilds the non-serialized flags, AddBgRenderer extends all three
 * together, and UpdateBgColor reads them to fade or recolour. LoadingStageResource runs as a
 * coroutine that waits on each child creation in turn and initialises gimmicks under names that
 * SearchGimmick later matches. Wave data is looked up with myWaveNumber minus one, so the wave
 * number is treated as one-based.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoeStage2")]
[ExecuteInEditMode]
public class GoeStage2 : BriterenAssetBundleCollection
{
	//フェード制御する際の特徴
	private const int RendererFadeEnable = 1;	//フェード制御可能
	/// <summary>
	/// Bit flags kept per renderer in myRendererEnables; checkStageRenderer returns -1 to set every
	/// bit, so both tests in UpdateBgColor pass for ordinary renderers.
	/// </summary>
	private const int RendererColorEnalbe = 2;	//環境光色、フォグ色制御可能

	/// <summary>
	/// AllOn and AllOff toggle the whole hierarchy, while ArtOnly keeps the background but hides
	/// the placement points and gimmicks; AllOff also makes UpdateBgColor and PlayWaveParticle
	/// return without acting.
	/// </summary>
	public enum StageMode
	{
		AllOn,
		AllOff,
		ArtOnly,
	}

	public enum WavePopupType
	{
		Normal,
		Boss,
		ExBoss,
		ExShipBonus,
	}

	//WAVEごとのエフェクトの管理を特別な設定にするためのしくみ
	public NorvaLix.BattleWaveType battleWaveType = NorvaLix.BattleWaveType.Normal;

	/// <summary>
	/// One-based wave number: every wave-data lookup uses myWaveNumber - 1, so wave 1 reads index
	/// 0, while generated gimmick names embed this value unchanged.
	/// </summary>
	public int myWaveNumber = 0;
	public GameObject playerAreaObject;
	public GameObject enemyAreaObject;
	public Camera openingCamera;		//ステージインスペクタで指定されているオープニングカメラ
	public GameObject PrincessAreaObject;	//ステージインスペクタで指定されている姫の位置リファレンス
	public GameObject playerComaAreaObject;
	public GameObject cameraScreenObject;	//ステージ用の背景や汚しエフェクトなどを表示する仮想キャンバス
	public string bgmAssetName;
	public float cameraMinSize = 11.0f;//ズームカメラの最小size(縮小の最大値)
	public float cameraMaxSize = 40.0f;//ズームカメラの最大size(縮小の最大値)
	public float startCameraSize = 11.0f;

	public WavePopupType wavePopupType = WavePopupType.Normal;

	public StageMode stageMode = StageMode.AllOn;
	
	public BriterenBGManager.BGMaterialType bgMaterialType = BriterenBGManager.BGMaterialType.FogColor;
	public int playCameraParticleID;
	public int technicalCameraParticleID;
	public int ultimateCameraParticleID;
	public float bgmVolume = 1.0f;

	public bool waitAllPlayerActionForEnemyTurn = false;	//敵行動終了後はサポーター行動終了まで待つかどうか
	public float winWaitTime = 0f;

	public int customWaveTelopTextId = 0;	//インスペクタ入力可能な場合はそれを使ってよいと思う

	public GameObject[] customMiscObjects;	//デバッグメニューで指定されたカテゴリイベントによるオブジェクトの制御有無



	[Header("ウェーブ開始設定")]
	public Transform waveStartCustomCameraTarget;



	[Header("サポーター行動前処理")]
	public SupporterTimeControll supporterStartControll = null;
	public SupporterTimeControll supporterActionControll = null;

	public bool runSkillPreView2ndAttack;
	public bool runSkillPreViewResurrection;


	public enum SupporterCameraMode
	{
		None,
		Character,
		AllAndCharacter,
		AllSupporterAndCharacter,
		AllEnemyAndCharacter,
		AllSupporter,
		AllEnemy,
		TargetObject,
		
	}
	[System.Serializable]
	public class SupporterTimeControll
	{
		public float actionWaitTime;
		public SupporterCameraMode cameraMode;
		public Transform cameraTarget;
		public float cameraSize;
		public float cameraHokanTime = 0.3f;
	}





	//配置関係の一覧

	[Header("コンポーネント参照")]
	public BriterenPutEnemy2[] myPutEnemys;
	public GoePutCoin2[] myPutCoins;
	public BriterenPutTiara[] myPutTiaras;
	public BriterenPutItem2[] myPutItems;
	public BriterenPutShip[] myPutShips;
	public BriterenPutSupporter2[] myPutSupporters;
	public BriterenWavePrivateObject[] myWavePrivateObjects;
	public GoePutAssetObject[] myPutAssetObjects;

	public BriterenSkillPreViewPlayerPut myPutSkillPreViewPlayer;
	public BriterenSkillPreViewPrincessPut myPutSkillPreViewPrincess;

	// ギミック管理コンポーネント
	public GoeGimmickBattleController2[] myGimmicks;

	// ステージ用コンポーネント
	public Collider[] myColliders;
	public Animator[] myAnimators;
	public Animation[] myAnimations;
	// フェードエフェクトを特別設定したRendererもあり
	public Renderer[] myRenderers;
	// 上記 myRenderers の設定レベル値
	[System.NonSerialized]
	private int[] myRendererEnables = null;
	// 上記 myRenderers の shader名
	public string[] myRenShaderNames;
	public ParticleSystem[] myParticleSystems;

	[Header("スキルプレビュー設定")]
	public float skillPreViewIntervalTime = 2.0f;
	
	
	/// <summary>
	/// Rebuilds the flag array, which is not serialized with the scene, in step with myRenderers; a
	/// renderer whose check returns 0 is nulled so later loops skip it, and its flag slot stays 0.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		if ( openingCamera )
		{
			openingCamera.gameObject.active = false;
		}


		// Renderer参照のセットアップ
		if ( myRenderers != null )
		{
			// Sized to myRenderers even when entries are null, so index i of both arrays refers to
			// the same renderer.
			myRendererEnables = new int[ myRenderers.Length ];
			for ( int i = 0; i < myRenderers.Length; i++ )
			{
				myRendererEnables[i] = 0;
				if ( myRenderers[i] != null )
				{
					int rflag = checkStageRenderer( myRenderers[i] );
					if ( rflag != 0 )
					{
						myRendererEnables[i] = rflag;
					}
					else
					{
						// フェード適用対象Rendererではない. 参照から削除
						myRenderers[i] = null;
					}
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();

	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	// エディットタイム初期時の処理
	protected override void editorSetup()
	{
		//子のオブジェクトを集めて登録
		myPutEnemys = GetComponentsInChildren<BriterenPutEnemy2>();
		myPutCoins = GetComponentsInChildren<GoePutCoin2>();
		myPutTiaras = GetComponentsInChildren<BriterenPutTiara>();
		myPutItems = GetComponentsInChildren<BriterenPutItem2>();
		myPutShips = GetComponentsInChildren<BriterenPutShip>();
		myPutSupporters = GetComponentsInChildren<BriterenPutSupporter2>();
		myWavePrivateObjects = GetComponentsInChildren<BriterenWavePrivateObject>();
		myPutAssetObjects = GetComponentsInChildren<GoePutAssetObject>();
		
		myPutSkillPreViewPlayer = GetComponentInChildren<BriterenSkillPreViewPlayerPut>();
		myPutSkillPreViewPrincess = GetComponentInChildren<BriterenSkillPreViewPrincessPut>();

		myGimmicks = GetComponentsInChildren<GoeGimmickBattleController2>();
		
		
		//同じ名前のギミックが存在しないかチェック(アバターは未チェック)
		if ( myGimmicks != null && myGimmicks.Length > 1 )
		{
			// Counts non-avatar gimmicks per GameObject name and warns for any count above 1;
			// SearchGimmick returns only the first match by name, so a second gimmick with the
			// same name could never be found.
			System.Collections.Generic.Dictionary<string,int> counterDic = new System.Collections.Generic.Dictionary<string, int>();
			for ( int i = 0; i < myGimmicks.Length; i++ )
			{
				GoeGimmickBattleController2 gc = myGimmicks[i];
				if ( gc.myAvatar ) continue;	//アバタータイプのギミックは未チェック
				
				string gname = gc.gameObject.name;
				if ( counterDic.ContainsKey( gname ) )
				{
					counterDic[ gname ]++;
				}
				else
				{
					counterDic[ gname ] = 1;
				}
			}
			foreach ( string gname in counterDic.Keys )
			{
				int gnum = counterDic[ gname ];
				if ( gnum > 1 ) Debug.LogWarning("ステージ:" + gameObject.name + " のギミック["+gname+"]と同じ名前が "+gnum+"箇所あり重複しています！別々の名前を付けるようにして下さい。");
			}
		}
		
		myColliders = GetComponentsInChildren<Collider>();
		
		myAnimations = GetComponentsInChildren<Animation>();
		myAnimators = GetComponentsInChildren<Animator>();
		
		// Refilled from every child renderer, then filtered in place: excluded renderers become
		// null entries rather than being removed, so indices stay aligned with myRenShaderNames.
		myRenderers = GetComponentsInChildren<Renderer>();
		myRenShaderNames = null;
		if ( myRenderers != null && myRenderers.Length > 0 )
		{
			myRenShaderNames = new string[ myRenderers.Length ];
			for ( int i = 0; i < myRenderers.Length; i++ )
			{
				Renderer ren = myRenderers[i];
				int rflag = checkStageRenderer( ren );
				if ( rflag != 0 )
				{
					// Records the shared material's shader name at edit time; UpdateBgColor passes
					// this stored name to GetBgShader, and the string is unaffected when the
					// material's shader is swapped at runtime.
					myRenShaderNames[ i ] = ren.sharedMaterial.shader.name;
				}
				else
				{
					//フェード適用対象Rendererではない. 参照から削除
					myRenderers[i] = null;
				}
			}
		}
		
		myParticleSystems = GetComponentsInChildren<ParticleSystem>();

		//共通処理
		base.editorSetup();
	}


	/// <summary>
	/// Renderer参照を削除すべきかどうかをチェック。
	/// </summary>
	private int checkStageRenderer( Renderer ren )
	{
		// Order matters: a name with both _NOFADE and _BG returns 0 because _NOFADE is tested
		// first; a _BG name returns only the colour flag, so UpdateBgColor never fades it; any
		// other non-particle renderer returns -1, whose bits include both flags.
		if ( ren == null ) return 0;
		if ( ren as ParticleSystemRenderer != null ) return 0;			//パーティクルは用意に対象から外す
		if ( ren.gameObject.name.IndexOf( "_NOFADE" ) >= 0 ) return 0;	//特別にフェードさせない名前が付けられている場合
		if ( ren.gameObject.name.IndexOf( "_BG" ) >= 0 ) return RendererColorEnalbe; //特別に環境光・フォグ色制御されることを宣言がされている
		return -1;	//全フラグを立てた状態で対象とする
	}

	/// <summary>
	/// 取得するAssetBundle名一覧.
	/// </summary>
	public void GetAssetBundleList( System.Collections.ArrayList abnames )
	{
		// Appends to abnames without removing duplicates; the BGM name and custom object paths are
		// skipped when empty, but each gimmick's useAssetBundleNames entries are added as they
		// are.
		if ( !string.IsNullOrEmpty( bgmAssetName ) ) abnames.Add( bgmAssetName );
		
		if ( myPutEnemys != null )
		{
			//今は雑魚の一覧は取得しない. 将来のためにインタフェースはこのまま
		}
		
		if ( myPutSupporters != null )
		{
			//今はサポーターの一覧は取得しない. 将来のためにインタフェースはこのまま
		}
		
		//カスタムオブジェクトの一覧
		if ( myPutAssetObjects != null )
		{
			foreach ( GoePutAssetObject po in myPutAssetObjects )
			{
				if ( !string.IsNullOrEmpty( po.putAssetObjectPath ) ) abnames.Add( po.putAssetObjectPath );
			}
		}
		
		//ギミックで使う AssetBundleの一覧
		if ( myGimmicks != null )
		{
			foreach ( GoeGimmickBattleController2 gbc in myGimmicks )
			{
				if ( gbc.useAssetBundleNames != null )
				{
					foreach ( string abname in gbc.useAssetBundleNames )
					{
						abnames.Add( abname );
					}
				}
			}
		}
	}


	/// <summary>
	/// 登録されたAssetBundle名リスト
	/// </summary>
	protected override void getAssetBundleNames( System.Collections.ArrayList abnames )
	{
		// Base names come first, then every non-null enemy placement appends its own list.
		base.getAssetBundleNames( abnames );
		
		if ( myPutEnemys != null )
		{
			for ( int i = 0; i < myPutEnemys.Length; i++ )
			{
				if ( myPutEnemys[ i ] == null ) continue;
				
				abnames.AddRange( myPutEnemys[ i ].GetAssetBundleNames() );
			}
		}
	}


	/// <summary>
	/// エネミー・サポーターをディクショナリに追加.
	/// </summary>
	public void GetLoadingEnemyAssets( System.Collections.ArrayList elist )
	{
		// Collects enemy_name strings from the enemys table for this wave's enemies and
		// supporters; names are appended once per placement, so a repeated pop ID adds the same
		// name again.
		int waveIndex = myWaveNumber - 1;
		if ( myPutEnemys != null )
		{
			for ( int i = 0; i < myPutEnemys.Length; i++ )
			{
				BriterenPutEnemy2 pe = myPutEnemys[ i ];
				int popid = pe.popID;
				int enemyid = GoeDynamicStatusManager.Instance.BattleData.GetEnemyID( waveIndex, popid );
				
				// An enemy id of 0 from the wave data means nothing is placed at that pop ID.
				if ( enemyid == 0 ) continue;
				
				if ( !GoeDataTableManager.Instance.ContainsId( "enemys", enemyid ) )
				{
					Debug.LogWarning( "enemys テーブルにモンスター情報がありません！->"+ enemyid );
				}
				else
				{
					string enemyname = GoeDataTableManager.Instance.GetStringFromLabel( "enemys", enemyid, "enemy_name" );
					if ( !string.IsNullOrEmpty( enemyname ) ) elist.Add( enemyname );
				}
			}
		}
		
		if ( myPutSupporters != null )
		{
			for ( int i = 0; i < myPutSupporters.Length; i++ )
			{
				BriterenPutSupporter2 ps = myPutSupporters[ i ];
				// Supporters have no zero check here, so an id of 0 is looked up too and, if the
				// table lacks it, only logs a warning.
				int enemyid = ps.popEnemyID;
				
				if ( !GoeDataTableManager.Instance.ContainsId( "enemys", enemyid ) )
				{
					Debug.LogWarning( "enemys テーブルにサポーター情報がありません！->"+ enemyid );
				}
				else
				{
					string enemyname = GoeDataTableManager.Instance.GetStringFromLabel( "enemys", enemyid, "enemy_name" );
					if ( !string.IsNullOrEmpty( enemyname ) ) elist.Add( enemyname );
				}
			}
		}
	}


	/// <summary>
	/// ステージアバターを配置
	/// </summary>
	public System.Collections.IEnumerator LoadingStageResource( bool recoveryFlag, int stageRank )
	{
		// Each yield return StartCoroutine waits for that child's creation to finish, so enemies,
		// supporters, coins, tiaras, items and asset objects are built one at a time in this
		// order; gimmicks are initialised synchronously between items and asset objects.
		int waveIndex = myWaveNumber - 1;
		
		NorvaLixWaveData wdata = GoeDynamicStatusManager.Instance.BattleData.GetWaveData( waveIndex );
		
		if ( myPutEnemys != null )
		{
			// Tracks pop IDs already handled: if two placements share pop ID 3, only the first one
			// in the array creates the enemy.
			System.Collections.Generic.Dictionary<int,bool> popid2set = new System.Collections.Generic.Dictionary<int, bool>();
			for ( int i = 0; i < myPutEnemys.Length; i++ )
			{
				BriterenPutEnemy2 pe = myPutEnemys[ i ];
				int popid = pe.popID;
				
				if ( popid2set.ContainsKey( popid ) ) continue;	//重複分
				popid2set[ popid ] = true;
				
				int enemyid = GoeDynamicStatusManager.Instance.BattleData.GetEnemyID( waveIndex, popid );
				
				if ( enemyid == 0 ) continue;	//配置無し
				
				//配置開始
				yield return StartCoroutine( pe.CreateEnemyAvatar( waveIndex, popid, enemyid ) );
			}
		}
		
		if ( myPutSupporters != null )
		{
			for ( int i = 0; i < myPutSupporters.Length; i++ )
			{
				BriterenPutSupporter2 ps = myPutSupporters[ i ];
				int enemyid = ps.popEnemyID;
				
				if ( enemyid == 0 ) continue;	//配置無し
				
				//配置開始
				yield return StartCoroutine( ps.CreateSupporterAvatar( waveIndex ) );
			}
		}

		if ( myPutCoins != null )
		{
			// The coin count is recorded as the array length so a type can be read back per index;
			// on recovery the earlier record is kept and only read.
			if ( !recoveryFlag ) GoeDynamicStatusManager.Instance.BattleData.SetStageCoin( waveIndex, myPutCoins.Length );	//リカバー時以外は記録

			for ( int i = 0; i < myPutCoins.Length; i++ )
			{
				NorvaLix.StageCoin ctype = GoeDynamicStatusManager.Instance.BattleData.GetStageCoinType( waveIndex, i );
				// Only TypeA and TypeB coins are created; any other type at index i leaves that
				// placement empty.
				switch ( ctype )
				{
				case NorvaLix.StageCoin.TypeA:
				case NorvaLix.StageCoin.TypeB:
					break;
				default:
					continue;
				}

				GoePutCoin2 pc = myPutCoins[ i ];
				yield return StartCoroutine( pc.CreateCoin( ctype, waveIndex, i ) );
			}
		}

		if ( myPutTiaras != null )
		{
			if ( !recoveryFlag )
			{
				GoeDynamicStatusManager.Instance.BattleData.SetStageTiara( waveIndex, myPutTiaras.Length );	//リカバー時以外は記録
			}

			for ( int i = 0; i < myPutTiaras.Length; i++ )
			{
				NorvaLix.StageCoin ctype = GoeDynamicStatusManager.Instance.BattleData.GetStageTiaraType( waveIndex, i );
				// Only the Tiara type creates a tiara at index i; any other type leaves that
				// placement empty.
				switch ( ctype )
				{
				case NorvaLix.StageCoin.Tiara:
					break;
				default:
					continue;
				}
				
				BriterenPutTiara pt = myPutTiaras[ i ];
				yield return StartCoroutine( pt.CreateTiara( waveIndex, i ) );
			}
		}

		// 究極チャレンジでは何もドロップしない.
		if ( myPutItems != null && NorvaLixManager.Instance.GetBattleRankType() != NorvaLix.BattleRankType.Ultimate )
		{
			// リカバー時はドロップさせない
			if ( !recoveryFlag )
			{
				// Items are created by array index, and none are created on recovery or in the
				// Ultimate rank.
				for ( int i = 0; i < myPutItems.Length; i++ )
				{
					BriterenPutItem2 pc = myPutItems[ i ];
					yield return StartCoroutine( pc.CreateItem( i ) );
				}
			}
		}
		
		if ( myGimmicks != null )
		{
			for ( int i = 0; i < myGimmicks.Length; i++ )
			{
				GoeGimmickBattleController2 gbc = myGimmicks[ i ];
				
				// Uses the avatar's avatarName when set, otherwise a name from the wave number and
				// one-based array position: the third gimmick of wave 2 becomes gimmick_2_3.
				string gimmickName = null;
				if ( gbc.myAvatar != null && !string.IsNullOrEmpty( gbc.myAvatar.avatarName ) )
				{
					gimmickName = gbc.myAvatar.avatarName;
				}
				else
				{
					gimmickName = "gimmick_" + myWaveNumber + "_" + (i+1);
				}
				
				gbc.InitGimmick( gimmickName, this );
				
				gbc.SetRankStatus( stageRank );
			}
		}
		
		//カスタムで配置されたオブジェクトを配置する
		if ( myPutAssetObjects != null )
		{
			for ( int i = 0; i < myPutAssetObjects.Length; i++ )
			{
				GoePutAssetObject ao = myPutAssetObjects[ i ];
				// Only asset objects whose GameObject is active are created.
				if ( ao.gameObject.active )
				{
					yield return StartCoroutine( ao.CreateAssetObject() );
				}
			}
		}
	}

	/// <summary>
	/// 背景色のRendererを追加.
	/// </summary>
	public void AddBgRenderer( System.Collections.Generic.List<Renderer> renlist )
	{
		// Grows all three renderer arrays by renlist.Count, copies the existing entries first so
		// their indices are unchanged, then appends and checks the new renderers the way Awake
		// does; with 3 existing and 2 new, the new ones land at indices 3 and 4. A null or
		// excluded new entry keeps a null renderer, flag 0 and an empty shader name.
		if ( renlist == null ) return;
		int supnum = renlist.Count;
		if ( supnum == 0 ) return;
		
		int baseLength = ( myRenderers == null ) ? 0 : myRenderers.Length;
		Renderer[] newrens = new Renderer[ baseLength + supnum ];
		int[] newrenflags = new int[ baseLength + supnum ];
		string[] newrennames = new string[ baseLength + supnum ];
		
		if ( baseLength > 0 )
		{
			myRenderers.CopyTo( newrens, 0 );
			// All three arrays are copied at the same offset, so the flag and name arrays must
			// already match myRenderers in length.
			myRendererEnables.CopyTo( newrenflags, 0 );
			myRenShaderNames.CopyTo( newrennames, 0 );
		}

		
		for ( int i = 0; i < supnum; i++ )
		{
			int newIndex = baseLength + i;
			newrens[ newIndex ] = renlist[ i ];
			newrenflags[ newIndex ] = 0;
			if ( renlist[ i ] != null )
			{
				int rflag = checkStageRenderer( renlist[ i ] );
				if ( rflag != 0 )
				{
					newrennames[ newIndex ] = renlist[ i ].sharedMaterial.shader.name;
					newrenflags[ newIndex ] = rflag;
				}
				else
				{
					// フェード適用対象Rendererではない. 参照から削除
					newrens[ newIndex ] = null;
					newrennames[ newIndex ] = string.Empty;
				}
			}
			else
			{
				newrennames[ newIndex ] = string.Empty;
			}
		}
		
		myRenderers = newrens;
		myRendererEnables = newrenflags;
		myRenShaderNames = newrennames;
	}


	/// <summary>
	/// スキルプレビュー用のステージパーツを作成.
	/// </summary>
	public System.Collections.IEnumerator LoadingStageResourceSkillPreView( int job, int skilllv, bool npc,int equipItemId )
	{
		// Uses each placement's directEnemyId rather than wave data: positive values create an
		// enemy avatar, negative ones are negated into a job ID, so -4 builds an NPC avatar for
		// job 4.
		if ( myPutEnemys != null )
		{
			// スキルプレビューではモンスターを見せる必要はないが、デカ画面演出で参照しているので作成しておく
			for ( int i = 0; i < myPutEnemys.Length; i++ )
			{
				BriterenPutEnemy2 pe = myPutEnemys[ i ];
				int enemyid = pe.directEnemyId;
				
				if ( enemyid == 0 ) continue;	//配置無し
				

				if ( enemyid > 0 )
				{
					// 姫の場合
					yield return StartCoroutine( pe.CreateEnemyAvatarSkillPreView( enemyid ) );
				}
				else
				{
					// ジョブエネミーの場合
					int dummyJobId = -enemyid;	// エネミーIDからジョブIDに変換
					yield return StartCoroutine( pe.CreateNpcAvatarSkillPreView( dummyJobId, true, i ) );
				}
			}
		}
		
		// 表示対象化する場合
		if(myPutSkillPreViewPlayer != null)
		{
			// スキルプレビュー配置キャラを作成
			yield return StartCoroutine(myPutSkillPreViewPlayer.PutAvatar(job,skilllv,npc,equipItemId));
		}

		// 表示対象化する場合
		if(myPutSkillPreViewPrincess != null)
		{
			// プリンセスをスキルプレビュー設定で配置し直す.
			yield return StartCoroutine(myPutSkillPreViewPrincess.PutAvatar());
		}

		yield break;
	}

	public void ReleaseLoadingResources()
	{
		// Releases the asset bundle objects tied to each enemy placement's GameObject; no other
		// placement type is released here.
		if ( myPutEnemys != null )
		{
			for ( int i = 0; i < myPutEnemys.Length; i++ )
			{
				BriterenPatchManager.Instance.ReleaseAssetBundleObject( myPutEnemys[ i ].gameObject );
			}
		}
	}


	/// <summary>
	/// ステージ表示モード切替. ステージパーツの on/offや、コライダのon/offを行う
	/// </summary>
	/// <param name="smode"></param>
	public void SetStageMode( StageMode smode )
	{
		// Does nothing when the mode is unchanged; every actual change ends with DispShip(false),
		// so ships are hidden even after switching to AllOn.
		if ( stageMode != smode )
		{
			stageMode = smode;
			switch ( stageMode )
			{
			case StageMode.AllOn:
				gameObject.SetActiveRecursively( true );
				dispGimmickParts( true );
				break;
			case StageMode.AllOff:
				gameObject.SetActiveRecursively( false );
				dispGimmickParts( false );
				break;
			case StageMode.ArtOnly:
				//背景のアセットをすべて on。それ以外は off にして、実質アートワーク用の配置物専用に切り替え。
				//PrincessAreaObject や playerComaAreaObject はアセットそのものを on/off
				
				gameObject.SetActiveRecursively( true );
				
				if ( myPutEnemys != null )
				{
					for ( int i = 0; i < myPutEnemys.Length; i++ ) myPutEnemys[ i ].gameObject.SetActiveRecursively( false );
				}
				if ( myPutSupporters != null )
				{
					for ( int i = 0; i < myPutSupporters.Length; i++ ) myPutSupporters[ i ].gameObject.SetActiveRecursively( false );
				}
				if ( myPutCoins != null )
				{
					for ( int i = 0; i < myPutCoins.Length; i++ ) myPutCoins[ i ].gameObject.SetActiveRecursively( false );
				}
				if ( myPutTiaras != null )
				{
					for ( int i = 0; i < myPutTiaras.Length; i++ ) myPutTiaras[ i ].gameObject.SetActiveRecursively( false );
				}
				if ( myPutItems != null )
				{
					for ( int i = 0; i < myPutItems.Length; i++ ) myPutItems[ i ].gameObject.SetActiveRecursively( false );
				}
				if ( myGimmicks != null )
				{
					for ( int i = 0; i < myGimmicks.Length; i++ )
					{
						GoeGimmickBattleController2 gbc = myGimmicks[ i ];
						// Gimmicks are hidden through myGameObject, and a null or destroyed entry
						// is skipped by the Unity bool check.
						if (gbc) gbc.myGameObject.SetActiveRecursively( false );
					}
				}
				if ( myPutAssetObjects != null )
				{
					// Asset objects are deleted rather than deactivated, and no later mode switch
					// here calls CreateAssetObject again.
					for ( int i = 0; i < myPutAssetObjects.Length; i++ ) myPutAssetObjects[ i ].DeleteAssetObject();
				}
				
				dispGimmickParts( false );

				break;
			}
			DispShip( false );
		}
	}

	/// <summary>
	/// 船配置したやつを表示するかどうか.
	/// </summary>
	public void DispShip( bool sw )
	{
		if ( myPutShips != null )
		{
			for( int i = 0; i < myPutShips.Length; i++ )
			{
				myPutShips[i].Disp( sw );
			}
		}
	}
	
	/// <summary>
	/// 船配置の igm_shipexwave のチェックボックス評価.
	/// </summary>
	public bool CheckExWaveDispShip()
	{
		if ( myPutShips != null )
		{
			for( int i = 0; i < myPutShips.Length; i++ )
			{
				// True as soon as any ship placement has exWaveDispShip set; false when there are
				// no ship placements.
				if ( myPutShips[i].exWaveDispShip ) return true;
			}
		}
		
		return false;
	}




	/// <summary>
	/// ウェーブプライベートオブジェクトを表示する.
	/// </summary>
	public void DispWavePrivateObject( bool sw )
	{
		if ( myWavePrivateObjects != null )
		{
			for ( int i = 0; i < myWavePrivateObjects.Length; i++ )
			{
				myWavePrivateObjects[i].Disp( sw );
			}
		}
	}

	/// <summary>
	/// 究極エリア用の設定切り替え.
	/// </summary>
	/// <param name="rankType"></param>
	public void SetStageTechnicalObject(NorvaLix.BattleRankType rankType)
	{
		Debug.Log("SetStageTechnicalObject() mada");
	}

	/// <summary>
	/// 出現確率設定用のカスタムAssetPathを指定する.
	/// </summary>
	public void SetCustomProbAssetPath( string customStageACoinAssetPath, string customStageBCoinAssetPath, System.Collections.Generic.List<string> customStageItemAssetPaths )
	{
		//アイテムのパスを追加
		if ( myPutItems != null )
		{
			for ( int i = 0; i < myPutItems.Length; i++ )
			{
				// The integer value of putItemType indexes customStageItemAssetPaths; a value
				// outside the list, such as 5 with 3 paths, leaves that item's path unchanged.
				int itemId = (int)myPutItems[i].putItemType;
				if ( itemId >= 0 && itemId < customStageItemAssetPaths.Count )
				{
					myPutItems[i].SetItemAssetPath( myPutItems[i].putItemType, customStageItemAssetPaths[itemId] );
				}
			}
		}

		// コインのパスを追加
		if ( myPutCoins != null )
		{
			for ( int i = 0; i < myPutCoins.Length; i++ )
			{
				GoePutCoin2 pc = myPutCoins[i];
				// Every coin receives both the TypeA and the TypeB path, whichever type it is
				// later created as.
				pc.SetCoinAssetPath( NorvaLix.StageCoin.TypeA, customStageACoinAssetPath );
				pc.SetCoinAssetPath( NorvaLix.StageCoin.TypeB, customStageBCoinAssetPath );
			}
		}
	}


	/// <summary>
	/// ギミック関連制御
	/// </summary>
	private void dispGimmickParts( bool sw )
	{
		//ギミックをセットアップ
		if ( myGimmicks != null )
		{
			for ( int i = 0; i < myGimmicks.Length; i++ )
			{
				GoeGimmickBattleController2 gc = myGimmicks[ i ];
				if ( gc )
				{
					//音抑制タイプはスリープしないで待機不可にする
					bool psleepFlag = true;
					if ( gc.startSleepMode ) psleepFlag = false;
					
					gc.SetDisplay( sw, psleepFlag );
					gc.SetPartsActive( sw );
				}
			}
		}
	}

	/// <summary>
	/// Freezes stage animation: Animators are disabled, and legacy Animation states get a speed of
	/// 0.0001 rather than zero.
	/// </summary>
	public virtual void StartTimeStop()
	{
		// アニメーション停止
		if ( myAnimators != null )
		{
			for ( int i = 0; i < myAnimators.Length; i++ )
			{
				Animator animator = myAnimators[ i ];
				if ( animator != null )
				{
					animator.enabled = false;
				}
			}
		}
		if ( myAnimations != null )
		{
			for ( int i = 0; i < myAnimations.Length; i++ )
			{
				Animation animation = myAnimations[ i ];
				if ( animation != null )
				{
					foreach ( AnimationState state in animation )
					{
						state.speed = 0.0001f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Undoes StartTimeStop, but sets every legacy state to speed 1, so a different speed set
	/// before the stop is not restored.
	/// </summary>
	public virtual void EndTimeStop()
	{
		// アニメーション復帰
		if ( myAnimators != null )
		{
			for ( int i = 0; i < myAnimators.Length; i++ )
			{
				Animator animator = myAnimators[ i ];
				if ( animator != null )
				{
					animator.enabled = true;
				}
			}
		}
		if ( myAnimations != null )
		{
			for ( int i = 0; i < myAnimations.Length; i++ )
			{
				Animation animation = myAnimations[ i ];
				if ( animation != null )
				{
					foreach ( AnimationState state in animation )
					{
						state.speed = 1.0f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns early in AllOff, when no renderers are set, or for shaderType None on a
	/// NoBgAlphaFade wave. Ambient needs a renderer's colour bit and None its fade bit; a value
	/// above 0.99 with valueOneInvisible disables the renderer, otherwise it is re-enabled and each
	/// material's shader is swapped by GetBgShader.
	/// </summary>
	public void UpdateBgColor( GoeAvatarManager.BgShaderType shaderType, float value, Color bgColor, bool valueOneInvisible )
	{
		//アートワーク・デバッグ用モード時はBGカラー変更しない
		if ( stageMode == StageMode.AllOff ) return;
		
		if ( myRenderers == null ) return;
		
		if ( shaderType == GoeAvatarManager.BgShaderType.None && battleWaveType == NorvaLix.BattleWaveType.NoBgAlphaFade )
		{
			//barrierWaveタイプの場合は１WAVE目はなんもしない
			return;
		}
		
		for ( int i = 0; i < myRenderers.Length; i++ )
		{
			Renderer ren = myRenderers[ i ];
			// Read at the same index as the renderer, so myRendererEnables must already be built
			// by Awake or AddBgRenderer.
			int rflag = myRendererEnables[ i ];
			if ( ren != null )
			{
				if ( shaderType == GoeAvatarManager.BgShaderType.Ambient && ( rflag & RendererColorEnalbe ) == 0 ) continue;			//BGカラー変更は BGカラーフラグがないと出来ない
				if ( shaderType == GoeAvatarManager.BgShaderType.None && ( rflag & RendererFadeEnable ) == 0 ) continue;			//透過は透過フラグないと            出来ない
				
				if ( value > 0.99f && valueOneInvisible )
				{
					//消すタイプ.
					if ( ren.enabled ) ren.enabled = false;
				}
				else
				{
					if ( !ren.enabled ) ren.enabled = true;
					// Renderer.materials gives this renderer's own material instances, so these
					// changes do not alter the shared material assets.
					for ( int j = 0; j < ren.materials.Length; j++ )
					{
						Material mtrl = ren.materials[ j ];
						Shader newShader = GoeAvatarManager.Instance.GetBgShader( myRenShaderNames[ i ], shaderType, value, mtrl.shader );
						if ( newShader != null )
						{
							if ( mtrl.shader != newShader ) mtrl.shader = newShader;
						}

						if ( shaderType == GoeAvatarManager.BgShaderType.None )
						{
							if ( mtrl.HasProperty( "_Color" ) == true )
							{
								Color col = mtrl.color;
								// Value is the amount of fade: 0.3 gives alpha 0.7, and Clamp01
								// keeps values outside 0..1 in range.
								col.a = Mathf.Clamp01( 1.0f - value );
								mtrl.color = col;
							}
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Starts or stops every collected particle system, and does nothing in AllOff.
	/// </summary>
	public void PlayWaveParticle( bool sw )
	{
		if ( myParticleSystems == null ) return;
		
		//アートワーク・デバッグ用モード時はアクションしない
		if ( stageMode == StageMode.AllOff ) return;
		
		for ( int i = 0; i < myParticleSystems.Length; i++ )
		{
			ParticleSystem ps = myParticleSystems[ i ];
			if ( ps != null )
			{
				if ( sw )
				{
					ps.Play();
				}
				else
				{
					ps.Stop();
				}
			}
		}
	}



	/// <summary>
	/// Matches by the gimmick's myGameObject name and returns the first hit, or null when none
	/// matches.
	/// </summary>
	public GoeGimmickBattleController2 SearchGimmick( string gname )
	{
		if ( myGimmicks != null )
		{
			for ( int i = 0; i < myGimmicks.Length; i++ )
			{
				GoeGimmickBattleController2 gc = myGimmicks[ i ];
				if ( gc != null && gc.myGameObject.name == gname ) return gc;
			}
		}
		return null;
	}
	
	
	//エネミーの配置ミスがないかの検査
	public bool CheckNotEnemyError(ref System.Collections.Generic.List<int> ErrorWaveID, ref System.Collections.Generic.List<int> ErrorPopID, ref System.Collections.Generic.List<int> ErrorEnemyID)
	{
		//そのウェーブのエネミー情報を取得して
		int waveIndex = myWaveNumber - 1;
		// Checks pop IDs 1 through 10 only; each with a positive enemy id in this wave's data but
		// no placement with that popID adds the one-based wave number, pop ID and enemy id to the
		// three lists at the same position and logs an error. The lists are appended to, not
		// cleared, and the result is true if any were found.
		bool error = false;

		for (int i1 = 1; i1 <= 10; i1++)
		{
			int enemyid = GoeDynamicStatusManager.Instance.BattleData.GetEnemyID( waveIndex, i1 );
			
			if ( enemyid > 0 )
			{
				//リストに無い物は検索
				bool NotFound = true;
				foreach ( BriterenPutEnemy2 pe in myPutEnemys )
				{
					if (pe.popID == i1) {
						NotFound = false;
						break;
					}
				}
				
				//存在しない物はエラー表示
				if (NotFound) {
					error = true;
					ErrorWaveID.Add (waveIndex + 1);
					ErrorPopID.Add(i1);
					ErrorEnemyID.Add (enemyid);
					Debug.LogError("配置されないモンスターがいます. wave->"+(waveIndex+1) + " popid->" + i1 + " enemyid->" + enemyid);
				}
			}
		}
		return error;
	}
	
	
	/// <summary>
	/// 敵スキルが始まった事を通知する
	/// </summary>
	public virtual void NotifyStartEnemy2ndSkill()
	{
		return;
	}


	/// <summary>
	/// プレイヤーが居る平面と、敵が配置される平面の補正を行う.
	/// </summary>
	/// <returns>補正された座標</returns>
	public Vector3 AdjustPositionBetweenPlayerAndEnemyArea( Vector3 position, bool endless )
	{
		// When either area object is missing, the position is returned unchanged.
		if ( playerAreaObject != null && enemyAreaObject != null )
		{
			//プレイヤーが居る平面と、敵が配置される平面の補正を行う
			Transform playerAreaTr = playerAreaObject.transform;
			Transform enemyAreaTr = enemyAreaObject.transform;
			if ( !endless )
			{
				//通常は距離から配置先Yを割り出す
				float totalDistance = Vector3.Distance( playerAreaTr.position, enemyAreaTr.position );
				// In the normal case, the z offset from the player area as a fraction of the
				// distance between the two areas sets the interpolation point. For example, a
				// distance of 20 with z 5 past the player area gives rate 0.25, and the height
				// of the position is taken from that lerp.
				float nowDistance = position.z - playerAreaTr.position.z;
				float rate = 0.0f;
				if ( totalDistance > 0.0f )
				{
					rate = nowDistance / totalDistance;
				}
				// Lerp clamps rate to 0..1, so heights outside the span snap to the nearest
				// area.
				position.y = Vector3.Lerp( playerAreaTr.position, enemyAreaTr.position, rate ).y;
			}
			else
			{
				//無限回廊では他方カメラの傾きからY値を割り出して対応する
				float slope = ( enemyAreaTr.position.y - playerAreaTr.position.y ) / ( enemyAreaTr.position.z - playerAreaTr.position.z );
				float dist = Vector3.Distance( playerAreaTr.position, position );
				// Endless mode extrapolates along the line through both areas without clamping:
				// with the enemy area 4 higher and 20 further in z than the player area, slope is
				// 0.2, so a point 30 past the player in z gets y 6 above the player.
				position.y = playerAreaTr.position.y + ( ( position.z - playerAreaTr.position.z ) * slope );
			}
		}

		return position;
	}
}
