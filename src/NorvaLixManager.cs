/*
 * Holds the state and timing settings for one battle or skill-preview session, and drives its
 * start, per-frame update, teardown and retry. A static Instance is set in Awake and cleared in
 * OnDestroy, so other code can reach the live manager. StartBattle and StartSkillPreview set
 * battleMode and the stage fields, turn the cameras on and pick the first state through
 * changeBattleState. Update then calls updateBattle on every frame until battleState goes back to
 * None. DestroyBattle destroys or pools every unit and stage object and clears the lists.
 * RetryBattle chains a fade, an abort request, DestroyBattle and a planning request, then calls
 * StartBattle again from wave 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//バトル内の基本を制御する
public partial class NorvaLixManager : MonoBehaviour
{
	private bool isAllowPlayCameraParticle = true;
	
	//タップの有効半径2乗
	public float tapRadius2 = 0.15f;
	
	//パワー最低距離
	public float minPullDistance = 0.1f;
	public float maxPullDistance = 7.0f;
	public float shotPower = 6.0f;
	public float shotHoseiAngle = 5.0f;
	
	//攻撃キャンセル距離
	public float shotCancelDistance = 2.0f;
	
	//プレイヤーのコマの開始Z位置
	public float playerComaStartZ = 3.0f;
	
	//プレイヤーのコマの配置距離
	public float playerComaIntervalZ = 1.7f;
	
	//バトル中
	public ArrayList playerUnits = new ArrayList();
	
	/// <summary>
	/// Like the other ArrayList unit lists here, DestroyBattle casts each entry to
	/// NorvaLixController2, destroys its GameObject and then clears the list, so every entry must
	/// be of that type or the foreach throws InvalidCastException.
	/// </summary>
	public ArrayList enemyUnits = new ArrayList();
	
	public ArrayList gimmickUnits = new ArrayList();
	
	/// <summary>
	/// Unlike the other lists, DestroyBattle casts these entries to
	/// BriterenSummonBattleController2, so only that type may be stored here.
	/// </summary>
	public ArrayList summonUnits = new ArrayList();
	
	public ArrayList coinUnits = new ArrayList();
	
	public ArrayList itemUnits = new ArrayList();
	
	public ArrayList supporterUnits = new ArrayList();
	
	/// <summary>
	/// NonSerialized keeps Unity from saving or showing this list; DestroyBattle empties it through
	/// clearVictoryGuestUnits.
	/// </summary>
	[System.NonSerialized]
	public List<NorvaLixController2> victoryGuestUnits = new List<NorvaLixController2>();
	
	/// <summary>
	/// DestroyBattle destroys each pet's GameObject and clears this list, and it also calls
	/// bchara.DestroyPetAvatar separately.
	/// </summary>
	[System.NonSerialized]
	public List<NorvaLixController2> petUnits = new List<NorvaLixController2>();
	
	//最初のWAVE遅延時間
	public float battleStartIntervalTime = 1.0f;
	
	//味方側配置遅延時間
	public float petTosupporterIntervalTime = 0.4f;
	public float supporterToPlayerIntervalTime = 0.8f;
	
	//味方側から敵側の間の待ち時間
	public float playerToEnemyIntervalTime = 0.8f;
	
	//敵側から味方側の間の待ち時間
	public float enemyToPlayerIntervalTime = 0.8f;
	public float gimmickToPlayerIntervalTime = 0.8f;
	
	//ターン代わり時にアイコンが寄ってからいなくなるまでの時間
	public float nextTurnCameraIntervalTime = 1.0f;
	
	//WAVE勝利時の勝利表示までの待ち時間
	public float playerWinIntervalTime = 2.0f;
	public float playerLoseIntervalTime = 2.0f;
	
	//ターン代わり時のカメラ移動時間
	public float turnChangeCameraMoveTime = 0.1f;
	public float gimmickTurnCameraIntervalTime = 0.3f;
	
	//ドロップ開始までの待ち時間
	public float deadDropIntervalTime = 3.0f;
	
	//WAVE開始メッセージ遅延時間
	public float firstWaveTelopDelayTime = 0.8f;	//テロップ開始#1
	public float firstWaveBossTelopWaitTime = 3.0f;	//ボスコールテロップ#2
	public float firstWaveMissionDispWaitTime = 1.5f;	//ミッション表示開始#3
	public float firstWaveMissionDispTime = 2.5f;	//ミッション表示終了
	//プレイヤー勝利演出時間
	public float playerWinCameraStartTime = 1.3f;
	public float playerWinCameraWaitTime = 1.0f;
	//クリアミッション開始＆終了遅延時間
	public float clearMissionStartStartTime = 1.0f;
	public float clearMissionStartDelayTime = 0.5f;
	
	//ＥＸボステロップ待ち時間
	public float exBossTelopWaitTime = 1.7f;
	
	//次のStateに行く時の待ち時間
	public float enterStateBossWarningWaitTime = 0.6f;	//相手勝利後
	public float enterStateLastWaitTime = 0.5f;	//次WAVE開始時
	public float enterStateLastBossDelayTime = 0.5f;	//次WAVE開始時ボス
	
	//インターバル時間
	public float turnEndIntervalTime = 0.5f;
	
	//WAVE終了までの待ち時間
	public float nextWaveWinWaitTime = 0.5f;
	
	//バフ表示時間
	public float turnEndBuffStartTime = 1.0f;
	public float turnEndBuffEndWaitTime = 0.5f;
	
	public float winSoundVolume = 1.0f;
	public float loseSoundVolume = 1.0f;
	
	//使用されるスキルプレビューのサフィックス
	private string preViewSuffix = string.Empty;
	
	//スキルプレビューの再生回数
	private int preViewLoopCount = 1;
	
	public bool InitSkillPreView = true;
	
	public int AttributeNormalPoint = 5;
	public int AttributeGoodPoint = -10;
	public int AttributeBadPoint = 20;
	
	//事前ロードに追加するアイテムのアセットパス
	[SerializeField]
	private List<string> stageItemAssetPaths = new List<string>();
	
	[Header("パティシエ専用勝利メッセージ")]
	public int patissierWinMessageID = 2080000;
	
	[Header("２回目行動グローバルアタックパワーレート")]
	public float oneMoreAttackPowerRate = 1.0f;
	
	//inactive中のチュートリアルのデータ
	private List<TutorialData> tutorialDatas = new List<TutorialData>();
	
	//オート有効NPCと通知メッセージの情報
	private Dictionary<NorvaLixController2, string> m_NoticesAutoNPC = new Dictionary<NorvaLixController2, string>();
	
	//特殊スキルリスト
	private List<GoeSpecialSkillData> m_SpecialSkillDatas = new List<GoeSpecialSkillData>();
	
	//陣形リスト
	private List<BriterenDeckEffectData> m_DeckEffectDatas = new List<BriterenDeckEffectData>();
	
	//バトル中の属性有利不利状態の継続パラメタ
	private GoeForcedAttributeBattleData m_ForcedAttributeBattleData = new GoeForcedAttributeBattleData();
	
	//バトル中の攻撃禁止状態の継続パラメタ
	private GoeForbidShotBattleData m_ForbidShotBattleData = new GoeForbidShotBattleData();
		
	/// <summary>
	/// Starts with a no-op handler, so the event is not null even before anything subscribes and it
	/// can be raised without a null check.
	/// </summary>
	public event UpdateSkillPreviewLabelEventHandler UpdateSkillPreviewLabelCallback =
		(job, lv, equip, panel) => {};

	#region 外部スクリプトからよく参照するキャッシュ変数
	//物理演算用のComponntキャッシュ
	private Collider[] generalHitColliders = new Collider[256];
	/// <summary>
	/// The fixed 256-entry buffers are allocated once with the manager and reused, so any query
	/// that writes into them can report at most 256 results.
	/// </summary>
	private RaycastHit[] generalHitRaycast = new RaycastHit[256];
	private RaycastHit generalHitDummy = new RaycastHit();
	#endregion
	
	/// <summary>
	/// StartBattle sets Game and StartSkillPreview sets Preview; DestroyBattle uses this value to
	/// decide whether player units are only deactivated or are destroyed.
	/// </summary>
	public NorvaLixManager.BattleMode	battleMode	= NorvaLixManager.BattleMode.Game;
		
	//2DCamera
	public Goe2DCameraController battleCameraScr;
	
	//メインのBattleCamera
	public Camera mainBattleCamera = null;
	
	public Component flareLayer	= null;
	
	//画面上のUI用Camera
	public Camera battle2DCamera = null;
	
	//BattleObjectsNode
	public Transform battleObjectsNode = null;
	
	//バトルの情報
	public int nowStageID = 0;
	public int nowStageLv = 0;
	public int nowAreaNo = 0;
	public int nowStageNo = 0;
	
	/// <summary>
	/// Serialized but private; StartSkillPreview forces it to Normal, while StartBattle compares
	/// GetBattleRankType against Ultimate to decide whether to load the score ratio.
	/// </summary>
	[SerializeField]
	private NorvaLix.BattleRankType nowRankType;
	
	public string nowStageAssetName = null;
	public int nowWaveIndex = 0;
	/// <summary>
	/// Cleared, along with the stage object and stage script, at the end of DestroyBattle.
	/// </summary>
	private BriterenWaveStage nowWaveScr = null;
	
	//ステージ
	public GameObject nowStageObject = null;
	public GoeStage2 nowStageScr = null;
	
	//ゲーム状態
	public NorvaLixManager.BattleState battleState = BattleState.None;
	
	//土台のうえだけのゲーム状態
	public NorvaLixManager.BattlePhase battlePhase = BattlePhase.None;
	
	//EventStateを抜けずに次のStateに行くかどうか
	private bool enterCancel = false;
	
	//ターン数
	private int battleTurn = 0;
	
	private int shotCount = 0;
	
	//初回Wave終了フラグ
	private bool firstWaveEndFlag = false;
	
	//継続回数
	private int totalContinueCount = 0;
	
	//アイテムベット用のカウント
	private int battleShotCount = 0;
	
	//総リトライ回数
	private int battleRetryCount = 0;
	
	//総コンティニュー回数
	private int battleContinueCount = 0;
	
	//Continue中かどうか
	private bool continueFlag	= false;
	
	//クリアしたWave数
	private int clearWaveCount = 0;
	
	//消費した有料チケットの総数
	private int totalPayWaveTicketCount = 0;
	
	//消費した有料継続チケットの総数
	private int totalPayWaveContinueTicketCount = 0;
	
	//コイントスで使用したアメジストチケットの枚数
	private int usePremiumTicketNum = 0;
	
	//ユーザーが所持していた継続チケットの枚数
	private int userContinueTicketNum = 0;
	
	//コイントスで使用したアイテムベットチケットの枚数
	private int usePayWaveTicket = 0;
	
	//ティアラベットに使用したチケット
	private int useTiaraTicketBetNum = 0;
	
	//コイントスで使用した、ミッション継続チケット
	private int useNavigatingTicket = 0;
	
	//勝利フラグ
	public bool resultWin = false;
	
	//プレイヤー側キャラ
	public NorvaLixCharacter bchara = null;
	
	//プレイヤー側プリンセス
	public GoePrincessBattleController2 princessUnit = null;
	/// <summary>
	/// When these are non-null, DestroyPrincessOrderDatas destroys the avatars named
	/// "PSPlayerPrincess" and "PSFriendPrincess" and sets the fields back to null.
	/// </summary>
	public GoePrincessBattleController2 princessSkillUnit = null;
	public GoePrincessBattleController2 princessSkillFriendUnit = null;
	
	//バックアップユニット
	private ArrayList backupEnemyUnits = null;
	/// <summary>
	/// The backups are null until something assigns them. DestroyBattle destroys the contents of
	/// the enemy, gimmick, coin and item backups and then sets each of them back to null.
	/// </summary>
	private ArrayList backupGimmickUnits = null;
	private ArrayList backupCoinUnits = null;
	private ArrayList backupItemUnits = null;
	private ArrayList backupSupporterUnits = null;
	private ArrayList backupSummonUnits = null;
	
	private Bounds allEnemyBounds = new Bounds();
	private Bounds allPlayerBounds = new Bounds();
	private Bounds allSupporterBounds = new Bounds();
	private Bounds allCharacterBounds = new Bounds();
	
	/// <summary>
	/// Reset to null by DestroyBattle together with the unit lists.
	/// </summary>
	private BriterenPlayerBattleController2 nowShotPlayer = null;
	
	/// <summary>
	/// Null-checked wherever it is used, so it may be left unassigned; Awake and DestroyBattle both
	/// hide it.
	/// </summary>
	public GameObject arrowObject = null;
	
	public GameObject princessYoroPrefab = null;
	public GameObject princessPunPrefab = null;
	
	public NorvaLixScene battleScene = null;
	
	public NorvaLixGUIBase battleMenuMaskGUI = null;
	
	public NorvaLixRouletteGUI battleRouletteGUI = null;
	
	public NorvaLixPauseGUI battlePauseGUI = null;
	public NorvaLixOverGUI battleOverGUI = null;
	public NorvaLixContinueGUI battleContinueGUI = null;
	
	public NorvaLixMenuGUI battleMenuGUI_H = null;
	public NorvaLixMenuGUI battleMenuGUI_V = null;
	public NorvaLixMenuMissionGUI battleMenuMissionGUI = null;
	public NorvaLixClearGUI battleClearGUI = null;
	
	public NorvaLixHpManagerGUI battleHpManagerGUI	= null;
	public NorvaLixStageGUI battleStageGUI = null;
	public NorvaLixDamageManagerGUI battleDamageManagerGUI = null;
	public NorvaLixShotLineManagerGUI battleShotLineManagerGUI = null;
	public NorvaLixMvpBounusGUI battleMvpBounusGUI_H = null;
	public NorvaLixMvpBounusGUI battleMvpBounusGUI_V = null;
	public NorvaLixSystemGUI battleSystemGUI = null;
	public NorvaLixExBossGUI battleExBossGUI = null;
	public NorvaLixExShipBonusGUI battleExShipBonusGUI = null;
	public NorvaLixScoreGUI battleScoreGUI = null;
	public NorvaLixPrincessSkillGUI battlePrincessSkillGUI = null;
	public NorvaLixPrincessSkillGUIWindow battlePrincessSkillGUIWindow = null;
	
	//コイントス対策
	private bool rouletteFlag = false;
	private bool rouletteUpdate = false;
	
	private bool princessSkillUpdate = false;
	private bool princessSkillFlag = false;
	public bool princessSkillWindowFlag = false;
	
	//ポーズメニュー系
	private bool pauseMenuFlag = false;
	private bool pauseMenuWaitFlag = false;
	private bool pauseMenuOpenFlag = false;
	private int	pauseButtonInvisibleCount = 0;
	
	//ドロップ生成を開始する時間
	private float nextDropTime = 0.0f;
	
	//ドロップの生成位置
	private float drop_z_random = 0.0f;
	
	//アセットバンドルに同梱している、ドロップアイテム用のPrefabオブジェクト
	public GameObject[] dropItemPrefabs = null;
	
	//ギミックの追撃攻撃開始遅延時間
	private float gimmick2ndAttackIntervalTime = 0.0f;
	
	//ターン終了待ち時間
	private float turnEndMinimumTime = 0.0f;
	
	/// <summary>
	/// Hidden in the inspector even though it is public; StartSkillPreview calls CreateTable on it
	/// with no null check, so a preview needs it assigned.
	/// </summary>
	[HideInInspector]
	public NorvaLixPoisonTable poisonTable = null;
	
	[Header("ペット復活システムスキル")]
	public string petResurrectionSkill;
	
	private string nowBattleBgmName = null;
	
	/// <summary>
	/// Awake appends every stageItemAssetPaths entry that is not already present, so this array can
	/// grow longer than its inspector value.
	/// </summary>
	[Header("事前ロードアセットバンドル")]
	public string[] preloadAssetBundles;
	
	private bool cancelClearGUI = false;
	
	//勝利時の強制進行スキップ可能フラグ
	private bool winLoseEventSkipPermission = false;
	private bool winLoseEventEndFlag = false;
	
	//ＮＰＣのスキルプレビュームービーかどうか
	private bool npcPreView = false;
	
	//スキルプレビューエリア
	private BoxCollider screenBoxCollider = null;
	
	//スキルプレビュー画面にローディングを表示する
	private bool preViewLoadingCircle = false;
	
	//スキルプレビューの開始スキルNo
	private int preViewStartSkillNo = 0;
	
	//スキルプレビューの停止フラグ
	private bool sceneStopFlag = false;
	
	//スキルプレビューの停止終了時間
	private float sceneStopEndTime = 0.0f;
	
	//スキルプレビューの再生補正フラグ
	private bool sceneTimeStopFlag = false;
	
	//注目中は、注目ギミックの攻撃対象にしない
	private bool disableTimeStopTheSearchGimmick = false;
	
	private int friendTicketCount = 0;
	private int redTicketCount = 0;
	
	//2回目行動を行うかどうか
	public bool EventStageisSecond = false;
	
	//リジューム復旧フラグ
	private bool resumeRecoveryFlag = false;
	
	//リジューム復旧代行フラグ
	private bool resumeRecoveryTurn = false;
	
	//キングオルのダブルアップを行っているかどうか
	public bool checkKingolDoubleUp = false;
	
	//プレビュー時、常に特定の上級職で再生するためのテーブル
	public int[] skillPreViewJobChangeTable = null;
	
	/// <summary>
	/// ゲームを再開不可能にするダイアログの応答
	/// </summary>
	private bool initErrorDialogClose = false;	//バトル初期化時のエラー
	
	//BattleManagerインスタンス
	private static NorvaLixManager instance = null;
	
	//後片づけ用
	private GameObject myGameObject = null;
	
	//デバック
	[Header("デバッグ")]
	public int debugPlayerCount = 0;
	public int debugEnemyCount = 0;
	public int debugGimmickCount = 0;
	public int debugCoinCount = 0;
	public int debugItemCount = 0;
	public int debugSupporterCount = 0;
	public int debugSummonCount = 0;
	public int debugPetCount = 0;
	public bool debugContinue = false;
	public bool debugScoreGUI = false;
	
	//debug
	public bool debugNoTutorialCheck = false;
	public bool debugForceTechnicalBattle = false;
	public bool debugForceUltimateBattle = false;
	private GameObject debugMessageObject = null;
	private string debugMessageFunction = null;
	
	//アセットバンドルの初期化でエラーになった時の応答コールバック
	private bool loadingWarningDialogClose	= false;
	
	// スキルプレビューのエラー回避用フラグ
	private bool runingStageGimmick = false;
	
	// シェーダー差し替えを行ったかどうかのフラグ
	private bool isReplacementShader = false;
	
	// チュートリアル用メンバ変数
	private int tutorialType = 0;
	private int tutorialPhase = 0;
	private bool tutorialPopup = false;
	private bool tutorialServer = false;
	private bool tutorialFreeContinue = false;
	private int tutorialLockPhase = 0;
	private TutorialData nowTutorialData;
	private Dictionary<string,TutorialPhaseType> tutorialPhaseDict = null;
	
	// WwwTutorialデータをBinaryToclassに変換したメンバ
	private int[] tutorialClientSaveData = null;
	
	//オート有効NPC用のコルーチン
	private IEnumerator m_CoroutineForAutoNPC = null;
	private GameObject m_GameObjectAutoNPC = null;
	
	//トアル・エンディミオン用
	private bool m_IsBattleFinishedByForcedToaruEndymion = false;
	private int m_BattleTurnToaruEndymion = 0;
	private GoeStage3 m_AnimatingStage = null;
	
	private bool m_SkipAddKickCount = false;
	
	//バトルがドロの場合のステータスへの加算率
	public const int TECHNICAL_BATTLE_LEVEL = 6;
	
	//バトルがガチの場合のステータスへの加算率
	public const int ULTIMATE_BATTLE_LEVEL = 11;
	
	//アイテムドロップの時間間隔
	const float DROP_INTERVAL_TIME = 0.05f;
	
	//ドロップする位置の最大量
	const float DROP_YZ_RANDOM_LENGTH = 1.5f;
	
	//ドロップ時のランダムの角度
	const float DROP_RANDOM_ANG = 20.0f;
	
	//ドロップする際の、ForceをpowするときのForceの総量
	const float DROP_FORCE_POW = 5.0f;
	
	const float DROP_ICON_INTERVAL_TIME = 1.0f;		// ドロップアイコン表示のインターバル
	
	//Coinのパス
	public const string stageACoinAssetPath = "P_Common:StageCoinA";
	public const string stageBCoinAssetPath = "P_Common:StageCoinB";
	public const string stageTiaraAssetPath = "P_Common:StageTiara";
	
	//ビヘイビアーデータの項目
	public const int MAX_PHASE_DATA = 10;
	public const int MAX_PHASE_PARAM = 5;
	
	//クライアントセーブ領域の項目
	private const int MIN_CLIENT_SAVE_ID = 1000;
	private const int MAX_CLIENT_SAVE_ID = 1160;
	private const int CLIENT_SAVE_INT_COUNT = 5;
	
	/// <summary>
	/// The static readonly modifier only fixes the array reference; the seven elements themselves
	/// could still be overwritten.
	/// </summary>
	private static readonly NorvaLix.BuffType[] deleteBuffs = new NorvaLix.BuffType[]
	{
		NorvaLix.BuffType.Stun,
		NorvaLix.BuffType.Curse,
		NorvaLix.BuffType.Darkness,
		NorvaLix.BuffType.Poison,
		NorvaLix.BuffType.DeadlyPoison,
		NorvaLix.BuffType.OneMoreAttack,
		NorvaLix.BuffType.Resurrection
	};
	
	/// <summary>
	/// インスタンス取得
	/// </summary>
	public static NorvaLixManager Instance
	{
		// Returns null outside play mode. In play mode it finds the manager on first use, or again
		// after OnDestroy has cleared the cache. FindObjectOfType searches the scene only while no
		// instance is cached.
		get
		{			
			//再生中でないときはnullを返す
			if (!Application.isPlaying)
			{
				return null;
			}
			
			if(instance == null) {
				instance = FindObjectOfType( typeof( NorvaLixManager ) ) as NorvaLixManager;
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// NorvaLixManagerのAwakeイベントハンドラ
	/// </summary>
	private void Awake() {
		// Assigned directly rather than only when empty, so if two managers awaken, the one that
		// awakens last becomes Instance.
		instance = this;
		
		// Kept so DestroyBattle can pass this object to ReleaseAssetBundleObject.
		myGameObject = gameObject;
		// Overrides any inspector value, so this flag always starts each scene off.
		debugNoTutorialCheck = false;
		
		if (arrowObject) {
			arrowObject.SetActive(false);
		}
		
		// Both camera references are used without null checks, so they must be assigned in the
		// scene. The cameras stay inactive until StartBattle or StartSkillPreview turns them on.
		battleCameraScr.gameObject.SetActive(false);
		battle2DCamera.gameObject.SetActive(false);
		
		EnabledSearchGimmick = false;
		
		//デフォルトのLayerCollisionMatrixを設定する
		GoeLayerCollisionMatrixManager.Instance.SetDefaultLayerCollisionMatrixDatas();
		
		//トアル・エンディミオンの初期化処理
		InitializeToaruEndymionStage();
		
		//トアル・エンディミオンの演出開始フラグをリセット
		m_AnimatingStage = null;
		
		// Merges the stage item asset paths into preloadAssetBundles; see AddPreLoadAssetBundle.
		AddPreLoadAssetBundle(stageItemAssetPaths);
	}
	
	/// <summary>
	/// Appends each non-empty entry of assetBundles that is not already in preloadAssetBundles,
	/// keeping the existing order, and then replaces the array. It does nothing when either side is
	/// null or the input is empty. Example: preload {"A","B"} with input {"B","","C"} gives
	/// {"A","B","C"}. Because the working list grows as entries are added, an input repeated twice
	/// is added only once.
	/// </summary>
	private void AddPreLoadAssetBundle(List<string> assetBundles)
	{
		if (this.preloadAssetBundles != null && assetBundles != null && assetBundles.Count > 0)
		{
			List<string> list = new List<string>(this.preloadAssetBundles);

			if (list != null)
			{
				for (int i = 0; i < assetBundles.Count; ++i)
				{
					if (string.IsNullOrEmpty(assetBundles[i]))
					{
						continue;
					}
					
					// List.Find returns null when no element matches, so the IsNullOrEmpty test
					// below means "not present yet".
					string foundAsset = list.Find(delegate(string mainAsset)
					{
						return mainAsset.Equals(assetBundles[i]);
					});
					
					if (string.IsNullOrEmpty(foundAsset))
					{
						list.Add(assetBundles[i]);
					}
				}

				// Writes a new array instead of editing the old one, so any earlier reference to
				// preloadAssetBundles keeps the old contents.
				this.preloadAssetBundles = list.ToArray();
			}
		}
	}
	
	/// <summary>
	/// Clearing the static cache lets Instance search the scene again instead of returning this
	/// destroyed manager.
	/// </summary>
	private void OnDestroy() {
		myGameObject	= null;
		instance		= null;
	}
	
	private void Update()
	{
		// Time.time follows the time scale, so a pause or slowdown also delays the end of a
		// skill-preview stop.
		if(sceneStopFlag && Time.time >= sceneStopEndTime )
		{
			EndSceneStop();
		}
		
		// updateBattle runs on every frame only while a state is set; DestroyBattle, RetryBattle
		// and ContinueBattle set None to halt it.
		if(battleState != BattleState.None) updateBattle();
	}
	
	void OnEnable() {
		// The handler is added on enable and removed on disable, so the static input event never
		// calls a disabled manager and does not keep a destroyed one referenced.
		BriterenInputManager.inputTouchDownEvent	+= this.inputTouchDownEvent;
	}
	
	void OnDisable() {
		BriterenInputManager.inputTouchDownEvent	-= this.inputTouchDownEvent;
	}
	
	#region バトル開始関数
    
	//バトルを最初から開始する
	public void StartBattle(int stageid, int rank, int startWaveIndex, bool resumeRecovery) {
		battleMode = BattleMode.Game;
		nowStageID = stageid;
		nowStageLv = rank;
		nowWaveIndex = startWaveIndex;
		firstWaveEndFlag = false;
		continueFlag = false;
		nowBattleBgmName = null;
		
		// Cleared first so updateBattle stays idle during the setup below, until changeBattleState
		// picks Init or ResumeRecovery at the end.
		battleState = BattleState.None;

		GoeDynamicStatusManager.Instance.BattleData.skillPreviewType = NorvaLix.SkillPreviewType.NONE;

		screenBoxCollider = null;
		ClearPauseButtonInvisibleCount();

		// Sets bit 0, which turns on layer 0 (Default) in the battle camera's culling mask and
		// leaves every other layer as it was.
		battleCameraScr.nowCamera.cullingMask |= 1;
		
		battleCameraScr.gameObject.SetActive(true);
		battle2DCamera.gameObject.SetActive(true);
		
		battleCameraScr.SetAllLimmit(true);
		battleCameraScr.NotifyStartBattle();
		
		ResetReplacementShader();

		//数キャンペーンで使用された金貨の額だけ、放出
		switch( GoeDynamicStatusManager.Instance.SelectBattleType )
		{
			// For these event-style battle types, a positive eventStagePrice is passed to SetGold
			// negated and then zeroed, so it is charged once. Example: a price of 300 sends -300,
			// and a later StartBattle, such as after a retry, sends nothing. Other battle types
			// skip this, since the switch has no default case.
			case GoeDynamicStatusManager.BattleType.EventStage:
			case GoeDynamicStatusManager.BattleType.Guerrilla:
			case GoeDynamicStatusManager.BattleType.Week:
			case GoeDynamicStatusManager.BattleType.Collabo:
			case GoeDynamicStatusManager.BattleType.Seasonal:
			case GoeDynamicStatusManager.BattleType.OneTime:
			case GoeDynamicStatusManager.BattleType.BanKakusei:
			case GoeDynamicStatusManager.BattleType.LevelChange_Collabo:
			case GoeDynamicStatusManager.BattleType.PlayTimeLimit:
			if( GoeDynamicStatusManager.Instance.eventStagePrice > 0 )
			{
				GoeUserStatusManager.Instance.SetGold( GoeDynamicStatusManager.Instance.eventStagePrice * (-1) );
				GoeDynamicStatusManager.Instance.eventStagePrice = 0;
			}
		    break;
		}

		
		// The score ratio is loaded only for the Ultimate rank, but the score below is cleared for
		// every rank.
		if(GetBattleRankType() == NorvaLix.BattleRankType.Ultimate)
		{
		    // ウルティメットのスコアレート取得
		    GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.LoadScoreRatio();
		}
		
		// スコアをクリアする
		GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.ClearScore();
		// When the stage has no clear record this returns null and HishScore keeps its earlier
		// value.
		StageStatusClass.StageStatusStr stageClearData = GoeUserStatusManager.Instance.GetStageClearData(nowStageID);
        
		if (stageClearData != null)
		{
			// ハイスコアを取得して格納しておく
			GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.HishScore = stageClearData.HighScore;
		}
		
		GoeOptionSettings.Instance.ReflectionOptionFrameRate();
		
		// Any running tutorial is ended before the saved tutorial data is read.
		endTutorial();
		LoadClientTutorialData();
		
		// A resume goes to ResumeRecovery instead of Init; both paths enter through
		// changeBattleState.
		if( resumeRecovery )
		{
			changeBattleState(BattleState.ResumeRecovery);
		}
		else
		{
			changeBattleState(BattleState.Init);
		}
	}
	
	// スキルプレビューを開始する
	public void StartSkillPreview(int job, int lv, bool npc, int equipItemID, BoxCollider screenBox, NorvaLix.SkillPreviewType skillPreviewType, int skillNo = 0)
	{
		battleMode = BattleMode.Preview;
		poisonTable.CreateTable();
		
		// A positive table entry replaces job before it is used for the suffix, the loop check and
		// nowStageID. Example: table[3] = 7 previews job 3 as job 7. A zero entry, or a job past
		// the end of the table, keeps the job as given.
		if(job < skillPreViewJobChangeTable.Length && skillPreViewJobChangeTable[job] > 0)
			job = skillPreViewJobChangeTable[job];
		
		preViewStartSkillNo = skillNo;
		preViewSuffix = GoeUserStatusManager.Instance.GetPreviewSuffix(job, equipItemID);
		
		// スキルプレビュームービー設定
		preViewLoopCount = 1;
		// The preview plays once, or twice when IsSkillPreviewLoop reports a loop for this job and
		// equipment.
		bool existChConfAsset = GoeGenericFunction.Instance.IsSkillPreviewLoop(job, equipItemID);
		if(existChConfAsset) {
			// ループする場合は再生回数を増やす
			preViewLoopCount++;
		}
		
		// In preview mode, nowStageID and nowStageLv hold the job and its level instead of a
		// stage.
		nowStageID = job;
		nowStageLv = lv;
		nowRankType = NorvaLix.BattleRankType.Normal;
		npcPreView = npc;
		
		screenBoxCollider = screenBox;
		ClearPauseButtonInvisibleCount();

		preViewEquipItemID = equipItemID;
		
		GoeDynamicStatusManager.Instance.BattleData.skillPreviewType = skillPreviewType;
		
		battleCameraScr.gameObject.SetActive(true);
		battle2DCamera.gameObject.SetActive(true);
		
		battleCameraScr.SetAllLimmit(true);

		battleCameraScr.NotifyStartBattle();
		
		ResetReplacementShader();
		
		GoeOptionSettings.Instance.ReflectionOptionFrameRate();
		
		endTutorial();
		
		// Unlike StartBattle, this loads no tutorial data and goes straight to the PreView state.
		changeBattleState(BattleState.PreView);
	}
	
	//バトル終了関数
	public void DestroyBattle(bool stopCoroutine = true) {
		// Setting None first stops updateBattle right away. With stopCoroutine false, coroutines
		// on this component keep running and the frame-rate reset at the end is skipped.
		battleState = BattleState.None;
		endTutorial();
		
		StopCoroutineForAutoNPC();
		if (stopCoroutine)
		{
			StopAllCoroutines();
		}
		
		GoeLayerCollisionMatrixManager.Instance.SetDefaultLayerCollisionMatrixDatas();
		
		//トアル・エンディミオンの初期化処理
		InitializeToaruEndymionStage();
		
		//家具ポップを全部しまう
		snedBattleDestroyToAllPlayer();
		
		//スキルプレビューに表示されるローディングをしまう
		if(preViewLoadingCircle) {
			preViewLoadingCircle = false;
			GoePopUpManager.Instance.DrawWaitCircle(false);
		}
		
		ResetReplacementShader();
		battleCameraScr.SetAllLimmit(true);
		
		battleCameraScr.NotifyDestroyBattle();
		
		battleCameraScr.gameObject.active = false;
		
		mainBattleCamera = null;
		
		battle2DCamera.gameObject.active = false;
		
		//キャラ非アクティブ処理
		if(battleMode == BattleMode.Game){
			// In Game mode, the player, princess and friend units are only deactivated; in preview
			// mode the player units are destroyed.
			inactiveAllPlayer();
			inactivePrincess();
			inactiveFriend();
		}
		else{
			foreach (NorvaLixController2 bctrl in this.playerUnits) {
                if(bctrl) {
	                Destroy(bctrl.gameObject);
                }
            }
		}
		
		DestroyPrincessOrderDatas();
		
		foreach (NorvaLixController2 bctrl in this.enemyUnits) {
            if(bctrl) {
                Destroy(bctrl.gameObject);
            }
        }
		
		foreach (NorvaLixController2 bctrl in this.supporterUnits) {
            if(bctrl) {
                Destroy(bctrl.gameObject);
            }
        }
		
		foreach (NorvaLixController2 bctrl in this.gimmickUnits) {
            if(bctrl) {
                Destroy(bctrl.gameObject);
            }
        }
		
		foreach (NorvaLixController2 bctrl in this.coinUnits) {
            if(bctrl) {
                Destroy(bctrl.gameObject);
            }
        }
		
		foreach (NorvaLixController2 bctrl in this.itemUnits) {
            if(bctrl) {
                Destroy(bctrl.gameObject);
            }
        }
		
		foreach (BriterenSummonBattleController2 bctrl in this.summonUnits) {
            if(bctrl) {
                Destroy(bctrl.gameObject);
            }
        }
		
		foreach (NorvaLixController2 bctrl in this.petUnits) {
            if(bctrl) {
                Destroy(bctrl.gameObject);
            }
        }
		
		// Used without a null check, so bchara must be set whenever a battle is torn down.
		this.bchara.DestroyPetAvatar();
		
		if(backupEnemyUnits != null) {
			foreach (NorvaLixController2 bctrl in this.backupEnemyUnits) {
	            if(bctrl) {
	            	// Backup enemies get DestroyPartsObject before their GameObject is destroyed;
	            	// the other backup lists only destroy the GameObject.
	            	bctrl.DestroyPartsObject();
	                Destroy(bctrl.gameObject);
	            }
	        }
			
			backupEnemyUnits.Clear();
			backupEnemyUnits = null;
		}
		
		if(backupGimmickUnits != null) {
			foreach (NorvaLixController2 bctrl in this.backupGimmickUnits) {
	            if(bctrl) {
	                Destroy(bctrl.gameObject);
	            }
	        }
			
			backupGimmickUnits.Clear();
			backupGimmickUnits = null;
		}
		
		if(backupCoinUnits != null) {
			foreach (NorvaLixController2 bctrl in this.backupCoinUnits) {
	            if(bctrl) {
	                Destroy(bctrl.gameObject);
	            }
	        }
			
			backupCoinUnits.Clear();
			backupCoinUnits = null;
		}
		
		if(backupItemUnits != null) {
			foreach (NorvaLixController2 bctrl in this.backupItemUnits) {
	            if(bctrl) {
	                Destroy(bctrl.gameObject);
	            }
	        }
			
			backupItemUnits.Clear();
			backupItemUnits = null;
		}
		
		clearVictoryGuestUnits();

		// GoeObjectPoolManagerにしまってある状態のオブジェクトを消す
		if (battleObjectsNode)
		{
			// The children are first copied into a list, because detaching them while looping over
			// the Transform would change the set being enumerated. Each child is then returned to
			// the pool through Despawn.
			List<Transform> rltrans = new List<Transform>();
			foreach (Transform trans in battleObjectsNode)
			{
				rltrans.Add(trans);
			}
			battleObjectsNode.DetachChildren();
			
			for (int i = 0; i < rltrans.Count; ++i)
			{
				BriterenObjectPoolManager.Instance.Despawn(rltrans[i].gameObject);
			}
			rltrans.Clear();
		}
		
		GoeSkillPoolManager.Instance.DeleteAllSkillAndParticle();

		if(battleRouletteGUI) {
			battleRouletteGUI.AllDelIcon();
		}
		
		if(battleHpManagerGUI) {
			battleHpManagerGUI.DelAllCharacterHp();
		}
		
		if(battleDamageManagerGUI) {
			battleDamageManagerGUI.DelAllDamage();
		}
		
		if(battleShotLineManagerGUI) {
			battleShotLineManagerGUI.DelAllShotLine();
			battleShotLineManagerGUI.DelAllWeakPoint();
			battleShotLineManagerGUI.ShowWindow(false);
		}
		
		SetPauseMenuOpenFlag(false);
		
		// Destroy is deferred until the end of the frame, so the objects removed from these lists
		// still exist for the rest of this frame.
		princessUnit = null;
		playerUnits.Clear();
		enemyUnits.Clear();
		supporterUnits.Clear();
		gimmickUnits.Clear();
		coinUnits.Clear();
		itemUnits.Clear();
		summonUnits.Clear();
		petUnits.Clear();
		nowShotPlayer = null;
		
		if(arrowObject) {
			arrowObject.SetActive(false);
		}
		
		if(nowStageObject) {
			GameObject.Destroy(nowStageObject);
		}
		nowStageObject = null;
		nowStageID = 0;
		nowStageScr = null;
		nowWaveScr = null;
		
		//2回目行動を行うかどうか
		this.EventStageisSecond = false;
		
		//プレビューを開いた時の明示的なアンロードの抑止解除
		BriterenPatchManager.Instance.ReleaseAssetBundleObject( this.myGameObject );
		
		GoeSceneManager.Instance.SetSkillPreViewUICamera(false);
		
		// The frame rate is reset only on a full teardown; retryBattle2 uses the default, so a
		// retry resets it.
		if (stopCoroutine)
		{
			GoeOptionSettings.Instance.ReflectionOptionFrameRate(false);
		}
		
		ClearPauseButtonInvisibleCount();
	}

	// プリンセスオーダー用のデータを削除する
	private void DestroyPrincessOrderDatas()
	{
		// スキル連携アバターを削除
		if (this.princessSkillUnit != null)
		{
			GoeAvatarManager.Instance.DestroyAvatar("PSPlayerPrincess");
			this.princessSkillUnit = null;
		}
		
		if (this.princessSkillFriendUnit != null)
		{
			GoeAvatarManager.Instance.DestroyAvatar("PSFriendPrincess");
			this.princessSkillFriendUnit = null;
		}
		
		GoeAvatarManager.Instance.DestroyAvatar(GoePrincessBattleController2.PlayerPrincessOrderUnitAvatarName);
		GoeAvatarManager.Instance.DestroyAvatar(GoePrincessBattleController2.PlayerPrincessOrderUnitBallAvatarName);
		
		GoeAvatarManager.Instance.DestroyAvatar(GoePrincessBattleController2.FriendPrincessOrderUnitAvatarName);
		GoeAvatarManager.Instance.DestroyAvatar(GoePrincessBattleController2.FriendPrincessOrderUnitBallAvatarName);
	}
	
	#endregion

	//リトライ
	public void RetryBattle() {
		// Stops any earlier coroutine and halts updateBattle before the retry chain starts.
		StopAllCoroutines();
		
		battleState = BattleState.None;
		
		StartCoroutine(startRetryBattle1());
	}
	
	private IEnumerator startRetryBattle1() {
		if(battleStageGUI) {
			battleStageGUI.ShowWindow(false);
		}
		
		if(battleHpManagerGUI) {
			battleHpManagerGUI.ShowWindow(false);
		}
		
		// Raised before SendBattleAbort runs, and set back to zero by retryBattle2 once the abort
		// succeeds.
		battleRetryCount ++;
		
		yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime));
		
		yield return StartCoroutine(SendBattleAbort());
		
		// If the abort request fails, the battle is abandoned for map select, when a scene is set,
		// and the retry never reaches DestroyBattle.
		if( GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success )
		{
			if(battleScene) {
				battleScene.GoMapSelect();
			}
			yield break;
		}

		retryBattle2();
	}
	
	// リトライ２
	private void retryBattle2() {
		//家具ポップが次の状態でリトライしてしまうので、
		//ここで家具ポップを全部しまう
		snedBattleRetryToAllPlayer();
		
		// DestroyBattle stops all coroutines on this component, so startRetryBattle2 has to be
		// started after it, or it would be stopped at once.
		DestroyBattle();
		
		// Both counters start again from zero for the fresh battle that follows.
		battleRetryCount = 0;
		battleContinueCount = 0;
		
		StartCoroutine(startRetryBattle2());
	}
	
	private IEnumerator startRetryBattle2() {
		// Waiting one frame lets the deferred Destroy calls from DestroyBattle finish before the
		// planning request and the new battle.
		yield return new WaitForEndOfFrame();

		yield return StartCoroutine(SendBattlePlanning(debugMessageObject, debugMessageFunction));

		// As with the abort, a failed planning request sends the player to map select instead of
		// starting the battle.
		if( GoeDynamicStatusManager.Instance.BattleData.state != NorvaLixData2.DataState.Success )
		{
			if(battleScene) {
				battleScene.GoMapSelect();
			}
			yield break;
		}

		//バトルを最初から開始する
		StartBattle( GoeDynamicStatusManager.Instance.SelectStageID, GoeDynamicStatusManager.Instance.SelectStageLV, 0, false);
	}
	
	//コンティニュー
	public void ContinueBattle(bool powerUpFlag) {
		// Same halt as RetryBattle: coroutines stop and updateBattle goes idle. The stage and HP
		// windows are hidden before continueProcess takes over with powerUpFlag.
		StopAllCoroutines();
		battleState = BattleState.None;
		
		if(battleStageGUI) {
			battleStageGUI.ShowWindow(false);
		}
		
		if(battleHpManagerGUI) {
			battleHpManagerGUI.ShowWindow(false);
		}
		
		StartCoroutine(continueProcess(powerUpFlag));
	}
}
