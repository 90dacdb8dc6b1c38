using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;

// What the battle's code looks up, built for a test: the login scene's managers, the master tables
// from the patch server stand-in, the player's data, the battle manager with its camera and GUIs,
// and the assets the battle loads (the stage, the enemies, the avatar presets). Scenes and prefabs
// are not written, so the assets are made here as objects held under an inactive holder.
public class BattleWorld : IDisposable
{
	public GameServer Server;
	public NorvaLixManager Manager;
	public GameObject Holder;
	public GameObject StagePrefab;

	public BattleWorld()
	{
		EngineHost.Reset();
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "BattleTests-" + Guid.NewGuid());
		Server = new GameServer(GameServer.FreePort());
		Server.Start();
		Holder = new GameObject("AssetHolder");
		Holder.SetActive(false);
	}

	public void Dispose()
	{
		Server.Stop();
	}

	public static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	// Adds a component to an object that stays inactive until its fields are set (Awake reads them).
	public static T AddInactive<T>(string name, Action<T> setup) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		setup(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>The managers of the login scene and the master tables from the patch server.</summary>
	public void Managers()
	{
		BriterenPatchManager patch = Add<BriterenPatchManager>("BriterenPatchManager");
		patch.SaleUrl = Server.BaseUrl;
		patch.loadingResourcePatchList = false;
		Add<GoeDataTableManager>("GoeDataTableManager");
		Add<GoeCryptPlayerPrefs>("GoeCryptPlayerPrefs");
		Add<GoeDynamicStatusManager>("GoeDynamicStatusManager");
		Add<GoeGenericFunction>("GoeGenericFunction");
		Add<GoeUserStatusManager>("GoeUserStatusManager");
		Add<GoePopUpManager>("GoePopUpManager");
		Add<GoeSoundManager2>("GoeSoundManager2");
		Add<GoeFadeSingleton>("GoeFadeSingleton");
		Add<GoeLayerCollisionMatrixManager>("GoeLayerCollisionMatrixManager");
		Add<GoeOptionSettings>("GoeOptionSettings");
		Add<BriterenObjectPoolManager>("BriterenObjectPoolManager");
		Add<GoeSkillPoolManager>("GoeSkillPoolManager");
		Add<GoeAvatarManager>("GoeAvatarManager");
		SetField(Add<GoeCharaIconList>("CharacterIconList"), "iconList", new Texture[] {
			new Texture2D(1, 1) { name = "chr_icon_00p" }, new Texture2D(1, 1) { name = "chr_icon_00q" },
			new Texture2D(1, 1) { name = "chr_icon_1h" } });
		Add<NorvaLixResume>("NorvaLixResume");
		Add<GalreBexManager>("GalreBexManager").ServerURL = Server.ApiUrl;
		bool done = false;
		patch.StartCoroutine(loadTables(() => done = true));
		if (!EngineHost.RunUntil(() => done, 3000)) throw new Exception("tables not loaded");
		GoeBuff2.InitializeStatic();
	}

	IEnumerator loadTables(Action done)
	{
		yield return BriterenPatchManager.Instance.StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
		BriterenPatchManager.Instance.SetupQueryStringMode();
		GoeDataTableManager.Instance.LoadAllTable();
		yield return BriterenPatchManager.Instance.StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());
		done();
	}

	/// <summary>
	/// Puts an object into the patch manager as the loaded asset at path ("Bundle:Name"), as a
	/// downloaded asset bundle would.
	/// </summary>
	public static void PutAsset(string path, UnityEngine.Object obj)
	{
		BriterenPatchManager patch = BriterenPatchManager.Instance;
		string bundle = path.Contains(":") ? path.Substring(0, path.IndexOf(':')) : path;
		string file = path.Contains(":") ? path.Substring(path.IndexOf(':') + 1) : path;
		var req2abc = (Dictionary<string, BriterenAssetContents>)typeof(BriterenPatchManager)
			.GetField("req2abc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(patch);
		BriterenAssetContents contents;
		if (!req2abc.TryGetValue(bundle, out contents)) {
			contents = new GameObject(bundle).AddComponent<BriterenAssetContents>();
			contents.transform.parent = patch.transform;
			contents.SetInfo(bundle, true);
			contents.resultCode = BriterenPatchManager.ResultCode.Success;
			req2abc[bundle] = contents;
		}
		var fname2aoc = (Dictionary<string, GoeAssetObjectContents>)typeof(BriterenAssetContents)
			.GetField("fname2aoc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(contents);
		GoeAssetObjectContents aoc = new GameObject(file).AddComponent<GoeAssetObjectContents>();
		aoc.transform.parent = contents.transform;
		aoc.SetInfo(contents, file, false);
		aoc.loadObject = obj;
		aoc.isGameObject = obj is GameObject;
		aoc.resultCode = BriterenPatchManager.ResultCode.Success;
		fname2aoc[file] = aoc;
	}

	/// <summary>The debug battle scene's component: its player data and its planning callback.</summary>
	public NorvaLixTest3 Test3;

	/// <summary>
	/// The player as the debug battle scene sets it (a job 1 weapon, no party), through
	/// NorvaLixTest3's own setup; SendBattlePlanning(Test3.gameObject, "DebugBattlePlanning") then
	/// fills the battle data from the stage tables.
	/// </summary>
	public void Player(bool tutorialDone = true)
	{
		if (tutorialDone) GoeUserStatusManager.Instance.SetTutorialsList((int)NorvaLix.TutorialsType2.FinishTutorial);
		Test3 = Add<NorvaLixTest3>("NorvaLixTest3");
		Test3.enabled = false;	// its Start would run the whole debug battle
		Test3.playerWeaponItemId = 10101;
		Test3.playerWeaponItemLevel = 1;
		Test3.playerLevel = 1;
		Test3.playerAtk = 100;
		Test3.playerDef = 10;
		Test3.playerHp = 100;
		Test3.playerAtkHpAutoCalc = false;
		Test3.playerSupporterID = 0;
		Test3.npcJob1 = Test3.npcJob2 = Test3.npcJob3 = Test3.npcJob4 = 0;
		Test3.friendLevel = 0;
		Test3.friendFlag = false;
		Test3.friendAtkHpAutoCalc = false;
		typeof(NorvaLixTest3).GetMethod("setPlayerDebugData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Test3, null);
	}

	/// <summary>
	/// The battle manager as the login scene holds it: its camera, background camera, character
	/// builder and poison table (the fields it reads without a check), inactive until they are set.
	/// </summary>
	public void BattleManager()
	{
		Add<GoeSceneManager>("GoeSceneManager");
		Add<Camera>("MainCamera");
		GameObject camObj = new GameObject("BattleCamera");
		Camera cam = camObj.AddComponent<Camera>();
		Goe2DCameraController camScr = camObj.AddComponent<Goe2DCameraController>();
		camScr.nowCamera = cam;
		Camera cam2d = Add<Camera>("Battle2DCamera");
		Manager = AddInactive<NorvaLixManager>("NorvaLixManager", m => {
			m.battleCameraScr = camScr;
			m.battle2DCamera = cam2d;
			m.poisonTable = new NorvaLixPoisonTable();
			m.preloadAssetBundles = new string[0];
			m.dropItemPrefabs = new GameObject[0];
			m.arrowObject = new GameObject("Arrow");
			m.arrowObject.transform.parent = m.transform;
			NorvaLixCharacter chara = m.gameObject.AddComponent<NorvaLixCharacter>();
			chara.manager = m;
			SetField(chara, "presetJobAvatarNames", new string[] { "PresetJob0", "PresetJob1" });
			SetField(chara, "presetEvolvedJobAvatarNames", new NorvaLixCharacter.AvatarInfo[0]);
			SetField(chara, "presetGirlsMemberAvatarNames", new NorvaLixCharacter.AvatarInfo[0]);
			m.bchara = chara;
		});
	}

	public static void SetField(object target, string name, object value)
	{
		FieldInfo f = target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		f.SetValue(target, value);
	}

	public static object GetField(object target, string name)
	{
		FieldInfo f = target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		return f.GetValue(target);
	}

	/// <summary>Runs a coroutine on the manager to its end.</summary>
	public void Run(IEnumerator routine, int maxFrames = 3000)
	{
		bool done = false;
		Manager.StartCoroutine(wrap(routine, () => done = true));
		if (!EngineHost.RunUntil(() => done, maxFrames)) throw new Exception("coroutine did not end");
	}

	IEnumerator wrap(IEnumerator routine, Action done)
	{
		yield return Manager.StartCoroutine(routine);
		done();
	}

	/// <summary>
	/// The stage select's part: the stage chosen, the battle planned by the debug callback, the
	/// player and princess avatars made.
	/// </summary>
	public void Plan(int stageId, int rank)
	{
		GoeDynamicStatusManager.Instance.SelectStageID = stageId;
		GoeDynamicStatusManager.Instance.SelectStageLV = rank;
		GoeDynamicStatusManager.Instance.SelectBattleType = GoeDynamicStatusManager.BattleType.NormalBattle;
		GoeDynamicStatusManager.Instance.SelectFriendCode = 0;
		Run(Manager.SendBattlePlanning(Test3.gameObject, "DebugBattlePlanning"));
		if (!Manager.IsBattleDataDownload()) throw new Exception("no battle data");
		Manager.LoadAllPlayerAndPrincess(true);
		Manager.InitializeRankType(rank);
	}

	/// <summary>The battle scene joins the manager: SceneInit starts the battle.</summary>
	public NorvaLixScene Scene;
	public void EnterScene()
	{
		Scene = Add<NorvaLixScene>("NorvaLixScene");
		EngineHost.Step();
		Scene.SceneInit();
	}

	/// <summary>
	/// An avatar preset as GoeAvatarManager keeps them: the model with its skill manager and its
	/// battle controller, a collider and a body the physics moves.
	/// </summary>
	public GameObject Preset(string name, Type controller)
	{
		GameObject go = Prefab(name);
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<SphereCollider>().radius = 0.5f;
		go.AddComponent<BriterenSkillManager2>();
		go.AddComponent(controller);
		go.AddComponent<BriterenAvatar>();
		EditorSetup(go);
		return go;
	}

	/// <summary>The presets the battle makes its player, princess and pets from.</summary>
	public void Presets()
	{
		GoeAvatarManager.Instance.presetAvatars = new GameObject[] {
			Preset("PresetJob1", typeof(BriterenPlayerBattleController2)),
			Preset("PresetPrincess", typeof(GoePrincessBattleController2)),
		};
	}

	/// <summary>
	/// What the editor bakes into a prefab: each script's editorSetup (the references it collects
	/// from its object), as the asset's inspector would have saved them.
	/// </summary>
	public void EditorSetup(GameObject go)
	{
		// The editor sees a prefab as active in its own asset: the holder counts as active while
		// the scripts collect their children, without waking anything.
		FieldInfo active = typeof(GameObject).GetField("m_ActiveSelf", BindingFlags.NonPublic | BindingFlags.Instance);
		active.SetValue(Holder, true);
		try {
			editorSetup(go);
		} finally {
			active.SetValue(Holder, false);
		}
	}

	static void editorSetup(GameObject go)
	{
		foreach (Component c in go.GetComponentsInChildren<Component>(true)) {
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod("editorSetup", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) { m.Invoke(c, null); break; }
			}
		}
	}

	/// <summary>
	/// The stage asset stage 101 names (stagedatas stage_prefab1 "Stage01-01" is loaded as
	/// "P_Area01:WaveStage01-01"): one GoeStage2 per wave, each with the princess, player and
	/// enemy areas and one enemy put at pop 1; and the enemy model "Slime" (enemys.enemy_name).
	/// </summary>
	public GameObject Stage(int waves)
	{
		GameObject root = Prefab("WaveStage01-01");
		GoeStage2[] stages = new GoeStage2[waves];
		for (int i = 0; i < waves; i++) {
			GameObject st = new GameObject("Wave" + (i + 1));
			st.transform.parent = root.transform;
			st.transform.localPosition = new Vector3(0f, 0f, i * 40f);
			GoeStage2 stage = st.AddComponent<GoeStage2>();
			// Play is in the Y-Z plane: the princess and the players behind, the enemy ahead.
			stage.PrincessAreaObject = child(st, "PrincessArea", new Vector3(0f, 0f, -6f));
			stage.playerComaAreaObject = child(st, "PlayerComaArea", new Vector3(0f, 0f, -4f));
			stage.playerAreaObject = child(st, "PlayerArea", new Vector3(0f, 0f, -4f));
			stage.enemyAreaObject = child(st, "EnemyArea", new Vector3(0f, 0f, 4f));
			child(st, "PutEnemy1", new Vector3(0f, 0.5f, 4f)).AddComponent<BriterenPutEnemy2>().popID = 1;
			stages[i] = stage;
		}
		BriterenWaveStage wave = root.AddComponent<BriterenWaveStage>();
		wave.waveStages = stages;
		EditorSetup(root);
		PutAsset("P_Area01:WaveStage01-01", root);
		PutAsset("Slime", Preset("Slime", typeof(GoeEnemyBattleController2)));
		return root;
	}

	static GameObject child(GameObject parent, string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = pos;
		return go;
	}

	/// <summary>
	/// Assets the battle only needs to find: a model body ("...Body", the princess's P_2000000),
	/// an equipment or an effect, each an empty object (a body holds GoeAvatarBody).
	/// </summary>
	public void Placeholders(params string[] paths)
	{
		foreach (string path in paths) {
			GameObject go = Prefab(path.Replace(':', '_'));
			if (path.EndsWith("Body") || path == "P_20000000") go.AddComponent<GoeAvatarBody>();
			PutAsset(path, go);
		}
	}

	/// <summary>The player's (job 1, weapon 10101) and the princess's models and effects.</summary>
	public void AvatarAssets()
	{
		Placeholders("P_Job1:Body", "P_Job1:Skin", "P_Item:10101", "P_20000000", "P_20010000",
			"P_Player_Common:SweetsShield", "P_Player_Common:SweetsShieldBreak");
	}

	/// <summary>
	/// The battle scene's GUIs the battle uses without a check: the damage numbers and the system
	/// GUI (wave telop, enemy pop error label), anchored under a UI root.
	/// </summary>
	public void BattleGUI()
	{
		UIRoot root = Add<UIRoot>("UI Root");
		GoeSceneManager.Instance.uiRoot = root;
		NorvaLixDamageManagerGUI damage = AddInactive<NorvaLixDamageManagerGUI>("DamageManagerGUI", g => {
			g.transform.parent = root.transform;
			g.gameObject.AddComponent<UIAnchor>();
			g.panelTransform = g.transform;
		});
		Manager.battleDamageManagerGUI = damage;
		// The roulette that picks who shoots next: one icon per player on a wheel.
		GameObject icon = Prefab("RouletteIcon");
		NorvaLixRouletteIcon iconScr = icon.AddComponent<NorvaLixRouletteIcon>();
		iconScr.myTransform = icon.transform;
		iconScr.iconRenderer = icon.AddComponent<MeshRenderer>();
		iconScr.iconLabel = label(icon, "Level");
		GameObject wait = new GameObject("ShotWaiting");
		wait.transform.parent = icon.transform;
		SetField(iconScr, "shotWaitingObject", wait);
		SetField(iconScr, "labelShotWaitCount", label(wait, "Count"));
		Manager.battleRouletteGUI = AddInactive<NorvaLixRouletteGUI>("RouletteGUI", g => {
			g.transform.parent = root.transform;
			g.iconPrefab = icon;
			g.roulette = new GameObject("Roulette").transform;
			g.roulette.parent = g.transform;
			g.nameLabel = label(g.gameObject, "Name");
			g.lvLabel = label(g.gameObject, "Lv");
			SetField(g, "attributeGraph", new GameObject("AttributeGraph").AddComponent<TweenScale>());
		});
		Manager.battleSystemGUI = AddInactive<NorvaLixSystemGUI>("SystemGUI", g => {
			g.transform.parent = root.transform;
			g.EnemyPopErrorLabel = label(g.gameObject, "EnemyPopError");
			g.waveGUI.waveLabel = label(g.gameObject, "Wave");
		});
	}

	static UILabel label(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<UILabel>();
	}

	/// <summary>
	/// Everything up to the first turn: the login scene's managers, the player, the battle
	/// manager with its GUIs, the assets, the planning and the battle scene; runs until the
	/// battle waits for the first shot.
	/// </summary>
	public void StartBattle(int waves = 2)
	{
		Managers();
		Player();
		BattleManager();
		Presets();
		BattleGUI();
		Stage(waves);
		AvatarAssets();
		Plan(101, 1);
		EnterScene();
		if (!EngineHost.RunUntil(() => Manager.battleState == NorvaLixManager.BattleState.Battle && Manager.NowShotPlayer != null, 3000))
			throw new Exception("no first turn: " + Manager.battleState);
	}

	public BriterenPlayerBattleController2 PlayerUnit
	{
		get { return (BriterenPlayerBattleController2)GoeAvatarManager.Instance.GetAvatar("player").GetBattleController(); }
	}

	public NorvaLixController2 Enemy(int wave, int pop)
	{
		BriterenAvatar ava = GoeAvatarManager.Instance.GetAvatar("enemy_" + wave + "_" + pop);
		return ava ? ava.GetBattleController() : null;
	}

	/// <summary>A prefab: an object under the inactive holder, so its scripts wait for a copy.</summary>
	public GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = Holder.transform;
		return go;
	}
}
