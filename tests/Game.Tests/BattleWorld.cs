using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using static GameWorld;

// What the battle's code looks up, built for a test: the login scene's managers, the master tables
// from the patch server stand-in, the player's data, the battle manager with its camera and GUIs,
// and the assets the battle loads (the stage, the enemies, the avatar presets). Scenes and prefabs
// are not written, so the assets are made here as objects held under an inactive holder.
public class BattleWorld : IDisposable
{
	public GameServer Server;
	public UserRecord User;
	/// <summary>What each scene holds when GoeSceneManager loads it.</summary>
	public Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
	public NorvaLixResultScene ResultScene;
	/// <summary>The scenes loaded, in order.</summary>
	public List<string> SceneLoads = new List<string>();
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
		new GameObject("BodyMotion").AddComponent<BodyMotion>();
	}

	/// <summary>
	/// The app is killed and started again on the same device: every object is gone, the saved
	/// data stays, the server keeps the account.
	/// </summary>
	public void Restart()
	{
		EngineHost.Reset();
		Holder = new GameObject("AssetHolder");
		Holder.SetActive(false);
		new GameObject("BodyMotion").AddComponent<BodyMotion>();
		assets.Clear();
		Scene = null;
		ResultScene = null;
		SceneLoads.Clear();
	}

	public void Dispose()
	{
		if (log != null) EngineHost.LogWritten -= log;
		Server.Stop();
	}

	Action<string> log;
	/// <summary>Where the engine's log goes while this world lives.</summary>
	public void LogTo(Action<string> write)
	{
		log = write;
		EngineHost.LogWritten += log;
	}

	public static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	// Adds a component to an object that stays inactive until its fields are set (Awake reads them).
	public static T AddInactive<T>(string name, Action<T> setup) where T : Component
	{
		return Build<T>(c => { c.name = name; setup(c); }, null);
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
		Add<GoeMaskManager>("GoeMaskManager");
		Add<GoeIconManager2>("GoeIconManager2");
		Add<GoeLayerCollisionMatrixManager>("GoeLayerCollisionMatrixManager");
		Add<GoeOptionSettings>("GoeOptionSettings");
		Add<BriterenObjectPoolManager>("BriterenObjectPoolManager");
		Add<GoeSkillPoolManager>("GoeSkillPoolManager");
		Add<BriterenInputManager>("BriterenInputManager");
		Add<GoeAvatarManager>("GoeAvatarManager");
		Field(Add<GoeCharaIconList>("CharacterIconList"), "iconList", new Texture[] {
			new Texture2D(1, 1) { name = "chr_icon_00p" }, new Texture2D(1, 1) { name = "chr_icon_00q" },
			new Texture2D(1, 1) { name = "chr_icon_001h" } });
		Add<NorvaLixResume>("NorvaLixResume");
		Add<GalreBexManager>("GalreBexManager").ServerURL = Server.ApiUrl;
		// The account the login made: the server knows it by its session.
		if (User == null) {
			User = Server.Users.Add("battle-test", "Player");
			User.Session = "battle-session";
		}
		GoeUserStatusManager.Instance.SelectSlot = 0;
		GoeUserStatusManager.Instance.setLoginID(User.LoginId, 0);
		Field(GalreBexManager.Instance, "SessionKey", User.Session);
		EngineHost.SceneLoader = (name, additive) => {
			SceneLoads.Add(name);
			Action build;
			if (Scenes.TryGetValue(name, out build)) build();
		};
		Scenes["BATTLE"] = () => Scene = Add<NorvaLixScene>("NorvaLixScene");
		Scenes["BATTLE_RESULT"] = () => {
			Add<NorvaLixResultManager>("NorvaLixResultManager");
			ResultScene = Add<NorvaLixResultScene>("NorvaLixResultScene");
		};
		bool done = false;
		patch.StartCoroutine(LoadTables(() => done = true));
		if (!EngineHost.RunUntil(() => done, 3000)) throw new Exception("tables not loaded");
		GoeBuff2.InitializeStatic();
	}

	/// <summary>The debug battle scene's component: its player data and its planning callback.</summary>
	public NorvaLixTest3 Test3;

	/// <summary>
	/// The player as the debug battle scene sets it (a job 1 weapon, no party), through
	/// NorvaLixTest3's own setup; SendBattlePlanning(Test3.gameObject, "DebugBattlePlanning") then
	/// fills the battle data from the stage tables.
	/// </summary>
	public void Player(int atk = 100, int hp = 100, bool tutorialDone = true)
	{
		if (tutorialDone) GoeUserStatusManager.Instance.SetTutorialsList((int)NorvaLix.TutorialsType2.FinishTutorial);
		Test3 = Add<NorvaLixTest3>("NorvaLixTest3");
		Test3.enabled = false;	// its Start would run the whole debug battle
		Test3.playerWeaponItemId = 10101;
		Test3.playerWeaponItemLevel = 1;
		Test3.playerLevel = 1;
		Test3.playerAtk = atk;
		Test3.playerDef = 10;
		Test3.playerHp = hp;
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
		Manager = ManagerWithCameras();
	}

	/// <summary>The battle manager with its cameras and character builder, in place of one there (the login
	/// scene's in GameWorld, which has none).</summary>
	public static NorvaLixManager ManagerWithCameras()
	{
		if (NorvaLixManager.Instance) UnityEngine.Object.Destroy(NorvaLixManager.Instance.gameObject);
		// The battle is seen from the side: the camera looks down -x at the Y-Z plane, the
		// players on the left (-z) and the enemies on the right (+z).
		GameObject camObj = new GameObject("BattleCamera");
		camObj.transform.position = new Vector3(50f, 0f, 0f);
		camObj.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
		Camera cam = camObj.AddComponent<Camera>();
		Goe2DCameraController camScr = camObj.AddComponent<Goe2DCameraController>();
		camScr.nowCamera = cam;
		Camera cam2d = Add<Camera>("Battle2DCamera");
		return AddInactive<NorvaLixManager>("NorvaLixManager", m => {
			m.battleCameraScr = camScr;
			m.battle2DCamera = cam2d;
			m.poisonTable = new NorvaLixPoisonTable();
			// the scene's pull limit: the tutorial's hinted pull (11, of which 90% must be drawn)
			// does not fit under the script's default of 7
			m.maxPullDistance = 12f;
			m.preloadAssetBundles = new string[0];
			m.dropItemPrefabs = new GameObject[14];	// one a drop kind: the drops are not shown
			m.arrowObject = new GameObject("Arrow");
			m.arrowObject.transform.SetParent(m.transform, false);
			NorvaLixCharacter chara = m.gameObject.AddComponent<NorvaLixCharacter>();
			chara.manager = m;
			chara.petAssetManageObject = new GameObject("PetAssets");
			Field(chara, "presetJobAvatarNames", new string[] { "PresetJob0", "PresetJob1" });
			Field(chara, "presetEvolvedJobAvatarNames", new NorvaLixCharacter.AvatarInfo[0]);
			Field(chara, "presetGirlsMemberAvatarNames", new NorvaLixCharacter.AvatarInfo[0]);
			m.bchara = chara;
		});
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
	/// The stage select's part: the stage chosen, the battle planned (by the debug scene's callback,
	/// or by the server stand-in), the player and princess avatars made.
	/// </summary>
	public void Plan(int stageId, int rank, bool byServer = false)
	{
		GoeDynamicStatusManager.Instance.SelectStageID = stageId;
		GoeDynamicStatusManager.Instance.SelectStageLV = rank;
		GoeDynamicStatusManager.Instance.SelectBattleType = GoeDynamicStatusManager.BattleType.NormalBattle;
		GoeDynamicStatusManager.Instance.SelectFriendCode = 0;
		if (byServer) Run(Manager.SendBattlePlanning(null, null));
		else Run(Manager.SendBattlePlanning(Test3.gameObject, "DebugBattlePlanning"));
		if (!Manager.IsBattleDataDownload()) throw new Exception("no battle data");
		Manager.LoadAllPlayerAndPrincess(true);
		Manager.InitializeRankType(rank);
	}

	/// <summary>The battle scene joins the manager: SceneInit starts the battle.</summary>
	public NorvaLixScene Scene;
	public void EnterScene()
	{
		GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.BATTLE);
		if (!EngineHost.RunUntil(() => Scene != null && GoeSceneManager.Instance.NowSceneBase == Scene, 100)) throw new Exception("no battle scene");
	}

	/// <summary>
	/// An avatar preset as GoeAvatarManager keeps them: the model with its skill manager and its
	/// battle controller on its side's layer (players 31, enemies 30), a body the physics moves
	/// and a collision sphere.
	/// </summary>
	public GameObject Preset(string name, Type controller, int layer)
	{
		GameObject go = Prefab(name);
		go.layer = layer;
		go.AddComponent<Rigidbody>().useGravity = false;
		GameObject body = new GameObject("Collision");
		body.transform.SetParent(go.transform, false);
		body.layer = layer;
		body.AddComponent<SphereCollider>().radius = 0.5f;
		go.AddComponent<BriterenSkillManager2>();
		go.AddComponent(controller);
		go.AddComponent<BriterenAvatar>();
		EditorSetup(go);
		return go;
	}

	/// <summary>The presets the battle makes its player, princess and pets from.</summary>
	public void Presets()
	{
		GameObject player = Preset("PresetJob1", typeof(BriterenPlayerBattleController2), 31);
		player.GetComponent<BriterenPlayerBattleController2>().hitSkillName = "P_Job1:Hit";
		HitSkill("P_Job1:Hit", 3f);
		// the job's skill as its previews play it: it hits what stands in front
		GameObject preview = Preset("PresetJob1_PreView", typeof(BriterenPlayerBattleController2), 31);
		// one skill per skill level (1 to 5)
		preview.GetComponent<BriterenPlayerBattleController2>().normalSkillNames = new string[] {
			"P_Job1:Skill", "P_Job1:Skill", "P_Job1:Skill", "P_Job1:Skill", "P_Job1:Skill" };
		HitSkill("P_Job1:Skill", 30f);
		GoeAvatarManager.Instance.presetAvatars = new GameObject[] {
			player, preview,
			Preset("PresetPrincess", typeof(GoePrincessBattleController2), 29),
		};
	}

	/// <summary>
	/// The stage asset stages 101 and 102 name (stagedatas stage_prefab1 "Stage01-01" is loaded as
	/// "P_Area01:WaveStage01-01"): one GoeStage2 per wave, each with the princess, player and
	/// enemy areas and one enemy put at pop 1; and the enemy model "Slime" (enemys.enemy_name).
	/// </summary>
	public GameObject Stage(int waves)
	{
		GameObject root = Prefab("WaveStage01-01");
		GoeStage2[] stages = new GoeStage2[waves];
		for (int i = 0; i < waves; i++) {
			GameObject st = new GameObject("Wave" + (i + 1));
			st.transform.SetParent(root.transform, false);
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
		GameObject slime = Preset("Slime", typeof(GoeEnemyBattleController2), 30);
		slime.GetComponent<GoeEnemyBattleController2>().normalSkillNames = new string[] { "Slime:Attack" };
		PutAsset("Slime", slime);
		HitSkill("Slime:Attack", 30f);	// the enemy's turn: hits every player on the field
		return root;
	}

	static GameObject child(GameObject parent, string name, Vector3 pos)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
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
		Placeholders("P_Job1:Body", "P_Job1:Skin", "P_Job1:SkinNpc", "P_Item:10101", "P_20000000", "P_20010000",
			"P_Player_Common:SweetsShield", "P_Player_Common:SweetsShieldBreak");
		Skill("P_Common:PrincessBuff_1");	// the princess's buff at the first turn
		Skill("P_Common:DeckBuffSkill");
		Skill("P_Common:Player_Heal_Hit");	// the heal of a continue
	}

	/// <summary>
	/// The battle scene's GUIs the battle uses without a check: the damage numbers and the system
	/// GUI (wave telop, enemy pop error label), anchored under a UI root.
	/// </summary>
	public void BattleGUI()
	{
		UIRoot root = Add<UIRoot>("UI Root");
		root.transform.localScale = Vector3.one * (2f / 640f);	// NGUI's pixel-sized widgets in a 2-unit-high screen
		GoeSceneManager.Instance.uiRoot = root;
		NorvaLixDamageManagerGUI damage = AddInactive<NorvaLixDamageManagerGUI>("DamageManagerGUI", g => {
			g.transform.SetParent(root.transform, false);
			g.gameObject.AddComponent<UIAnchor>();
			g.panelTransform = g.transform;
		});
		Manager.battleDamageManagerGUI = damage;
		// The roulette that picks who shoots next: one icon per player on a wheel.
		GameObject icon = rouletteIcon(Prefab("RouletteIcon"));
		Manager.battleRouletteGUI = Gui<NorvaLixRouletteGUI>("RouletteGUI", g => {
			g.iconPrefab = icon;
			g.CharacteristicInfoPrafab = Prefab("CharacteristicInfo");
			g.CharacteristicIcon = rouletteIcon(child(g.gameObject, "CharacteristicIcon", Vector3.zero)).GetComponent<NorvaLixRouletteIcon>();
		});
		Manager.battleHpManagerGUI = Gui<NorvaLixHpManagerGUI>("HpManagerGUI");
		Manager.battleShotLineManagerGUI = Gui<NorvaLixShotLineManagerGUI>("ShotLineManagerGUI", g => {
			g.battleManager = Manager;
			g.groups = new Transform[] { new GameObject("Group0").transform, new GameObject("Group1").transform };
			g.shotLinePrefabs = new GameObject[] { Prefab("ShotPoint"), Prefab("ShotPoint"), Prefab("ShotPoint"), Prefab("ShotPoint"), Prefab("TapPoint") };
			g.navigatePrefab = Prefab("NavigatePoint");
			label(g.navigatePrefab, "Sprite").gameObject.AddComponent<UISprite>();
		});
		Manager.battleMenuMissionGUI = Gui<NorvaLixMenuMissionGUI>("MenuMissionGUI");
		Manager.battleStageGUI = Gui<NorvaLixStageGUI>("StageGUI");
		Add<NorvaLixBuffInfoMenuPoolManager>("BuffInfoMenuPool").BuffInfoMenuPrefab = WiredPrefab<NorvaLixBuffInfoMenu>("BuffInfoMenu");
		Manager.battleClearGUI = Gui<NorvaLixClearGUI>("ClearGUI");
		Manager.battleOverGUI = Gui<NorvaLixOverGUI>("OverGUI");
		// the ticket shop inside the continue window is awake before the window opens it
		NorvaLixContinueTicketShopGUI shop = AddInactive<NorvaLixContinueTicketShopGUI>("TicketShop", t => Wire(t));
		Manager.battleContinueGUI = Gui<NorvaLixContinueGUI>("ContinueGUI", g => {
			shop.transform.SetParent(g.transform, false);
			g.ticketShop = shop;
		});
		Manager.battlePauseGUI = Gui<NorvaLixPauseGUI>("PauseGUI", g => child(g.gameObject, "Panel", Vector3.zero).AddComponent<UIPanel>());
		Manager.battleMenuGUI_H = Gui<NorvaLixMenuGUI>("MenuGUI_H");
		Manager.battleMenuGUI_V = Gui<NorvaLixMenuGUI>("MenuGUI_V");
		Manager.battleMenuMaskGUI = Gui<NorvaLixGUIBase>("MenuMaskGUI");
		Manager.battlePrincessSkillGUI = Gui<NorvaLixPrincessSkillGUI>("PrincessSkillGUI");
		Manager.battleSystemGUI = AddInactive<NorvaLixSystemGUI>("SystemGUI", g => {
			g.transform.SetParent(root.transform, false);
			g.EnemyPopErrorLabel = label(g.gameObject, "EnemyPopError");
			g.waveGUI.waveLabel = label(g.gameObject, "Wave");
		});
	}

	static GameObject rouletteIcon(GameObject icon)
	{
		NorvaLixRouletteIcon iconScr = icon.AddComponent<NorvaLixRouletteIcon>();
		iconScr.myTransform = icon.transform;
		iconScr.iconRenderer = icon.AddComponent<MeshRenderer>();
		Wire(iconScr);
		return icon;
	}

	static UILabel label(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<UILabel>();
	}

	/// <summary>
	/// Everything up to the first turn: the login scene's managers, the player, the battle
	/// manager with its GUIs, the assets, the planning and the battle scene; runs until the
	/// battle waits for the first shot.
	/// </summary>
	public void StartBattle(int waves = 2, int atk = 100, int hp = 100, bool plannedByServer = false, int stage = 102)
	{
		Build(waves, atk, hp);
		Plan(stage, 1, plannedByServer);
		EnterScene();
		WaitTurn();
	}

	/// <summary>The device with the player and the battle's objects and assets, before any planning.</summary>
	public void Build(int waves = 2, int atk = 100, int hp = 100, bool tutorialDone = true)
	{
		Managers();
		Player(atk, hp, tutorialDone);
		BattleManager();
		Presets();
		BattleGUI();
		Stage(waves);
		AvatarAssets();
		EngineHost.Step();	// the scene's objects start
	}

	/// <summary>Runs until the battle waits for a shot.</summary>
	public void WaitTurn()
	{
		if (!EngineHost.RunUntil(() => Manager.battleState == NorvaLixManager.BattleState.Battle && Manager.NowShotPlayer != null, 3000))
			throw new Exception("no turn: " + Manager.battleState);
	}

	/// <summary>
	/// A battle of two waves won (a kick a wave, with the atk to kill), up to the clear screen's
	/// Next, which gives way to the result scene.
	/// </summary>
	public void Win()
	{
		Shoot(4f);
		if (!EngineHost.RunUntil(() => Manager.nowWaveIndex == 1, 3000)) throw new Exception("no second wave");
		WaitTurn();
		Shoot(4f);
		if (!EngineHost.RunUntil(() => Manager.battleState == NorvaLixManager.BattleState.WinGUI, 3000)) throw new Exception("not won");
		EngineHost.Run(30);
		Manager.battleClearGUI.TapNextButton();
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

	/// <summary>
	/// A skill asset that hits what is within radius of its owner once (a sphere hit element
	/// traced to the owner), as a job's hit skill does when its kick touches an enemy.
	/// </summary>
	public GameObject HitSkill(string path, float radius)
	{
		GameObject go = Skill(path);
		BriterenSkillSphereHitElement2 hit = element<BriterenSkillSphereHitElement2>(go, "Hit");
		hit.gameObject.AddComponent<GoeObjectTracer2>();
		hit.hitRadius = radius;
		hit.normalHitSkillAssetName = "P_Common:Damage";
		hit.weakHitSkillAssetName = "P_Common:Damage";
		Skill("P_Common:Damage");
		element<BriterenSkillDamageElement2>(Asset("P_Common:Damage"), "Damage");
		EditorSetup(go);
		EditorSetup(Asset("P_Common:Damage"));
		return go;
	}

	/// <summary>A skill asset: a GoeSkill2 that ends after a second, its elements added after.</summary>
	public GameObject Skill(string path)
	{
		GameObject go = Prefab(path.Replace(':', '_'));
		go.AddComponent<GoeSkill2>().endTime = 1f;
		assets[path] = go;
		PutAsset(path, go);
		return go;
	}

	readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
	public GameObject Asset(string path) { return assets[path]; }

	static T element<T>(GameObject skill, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(skill.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A finger on the battle camera's screen (the game runs as on a phone): down on the
	/// shooter, pulled back (away from the enemies) by pull world units, lifted; held runs while
	/// the finger is still down.
	/// </summary>
	public void Shoot(float pull, Action held = null)
	{
		EngineHost.Run(30);	// the shooter steps up to the shot position
		BriterenPlayerBattleController2 pc = Manager.NowShotPlayer;
		Camera cam = Manager.battleCameraScr.GetCamera();
		Vector3 at = pc.myTransform.position;
		Vector2 down = screen(cam, at);
		Vector2 back = screen(cam, at - new Vector3(0f, 0f, pull));
		touch(down, TouchPhase.Began);
		for (int i = 1; i <= 5; i++) {
			touch(down + (back - down) * (i / 5f), TouchPhase.Moved);
		}
		if (held != null) held();
		touch(back, TouchPhase.Ended);
		EngineHost.Touches.Clear();
	}

	static void touch(Vector2 pos, TouchPhase phase)
	{
		EngineHost.Touches.Clear();
		EngineHost.Touches.Add(new Touch { fingerId = 0, position = pos, phase = phase });
		EngineHost.Step();
	}

	static Vector3 screen(Camera cam, Vector3 world)
	{
		Vector3 vp = cam.WorldToViewportPoint(world);
		Rect r = cam.rect;
		return new Vector3((r.x + vp.x * r.width) * Screen.width, (r.y + vp.y * r.height) * Screen.height, 0f);
	}

	/// <summary>
	/// What a scene's inspector wires: every unset reference of c to an engine or NGUI component
	/// (labels, sprites, tweens, colliders, transforms) gets a child object holding one, and so do
	/// fields of the extra (game widget) types, and parts (GameObject fields) get an object.
	/// Prefabs and game scripts are left to the caller.
	/// </summary>
	public static void Wire(Component c, params Type[] extra)
	{
		wire(c, extra.Concat(widgets).ToArray(), new List<Type>());
	}

	// path: the widget types being wired above this one (a widget holding its holder's type
	// is left to the caller)
	static void wire(Component c, Type[] extra, List<Type> path)
	{
		Assembly engine = typeof(UILabel).Assembly;
		path.Add(c.GetType());
		for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(GameObject)) {
					// a part of the GUI; prefabs ("...Prefab", "...Prafab") are the caller's
					if (f.Name.ToLower().Contains("pr") && f.Name.ToLower().Contains("fab")) continue;
					if (f.GetValue(c) as GameObject) continue;
					GameObject part = new GameObject(f.Name);
					part.transform.SetParent(c.transform, false);
					f.SetValue(c, part);
					continue;
				}
				if (ft.IsArray && typeof(Component).IsAssignableFrom(ft.GetElementType())) {
					// a list the inspector left empty
					if (f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					continue;
				}
				if (!typeof(Component).IsAssignableFrom(ft)) continue;
				if (ft.Assembly != engine && Array.IndexOf(extra, ft) < 0) continue;
				if (path.Contains(ft)) continue;
				if (f.GetValue(c) as Component) continue;
				if (ft == typeof(Transform) && f.Name == "myTransform") {
					f.SetValue(c, c.transform);	// a script's own transform, as its editor setup keeps it
					continue;
				}
				if (ft == typeof(UITweener)) ft = typeof(TweenScale);
				if (ft.IsAbstract) continue;
				GameObject go = new GameObject(f.Name);
				go.transform.SetParent(c.transform, false);
				if (ft == typeof(GoeMaskAnimation)) go.AddComponent<UISprite>();	// it draws with its sprite
				Component made = ft == typeof(Transform) ? go.transform : go.AddComponent(ft);
				f.SetValue(c, made);
				if (ft.Assembly != engine) wire(made, extra, path);	// a widget's own parts
			}
		}
		path.RemoveAt(path.Count - 1);
	}

	// The game's own small widgets the GUIs hold.
	static readonly Type[] widgets = { typeof(GoeTweenValuToOnUpdate), typeof(BriterenScreenRotationStretch), typeof(GoeNumberAnimationGUI),
		typeof(NorvaLixContinueTicketShopGUI), typeof(GoeTicketShop), typeof(NorvaLixPauseBanner),
		typeof(GoeBackButton), typeof(GoeMaskAnimation), typeof(NorvaLixRouletteIcon), typeof(GoeHelpButton),
		typeof(GoeRangeSpecification), typeof(GoeTextController), typeof(BriterenRssGUI),
		typeof(GoeResultPlayerExpController), typeof(GoeResultIconController), typeof(NorvaLixResultCutInController),
		typeof(GoeItemIconGUI), typeof(GoeResultExpRoute), typeof(NorvaLixResultTweenController),
		typeof(NorvaLixResultLevelUpController), typeof(NorvaLixResultMasterController),
		typeof(BriterenResultTreasureListController) };

	/// <summary>A prefab of a wired widget.</summary>
	public GameObject WiredPrefab<T>(string name) where T : Component
	{
		GameObject go = Prefab(name);
		Wire(go.AddComponent<T>());
		return go;
	}

	/// <summary>A battle GUI under the UI root, set up, wired, then woken.</summary>
	public T Gui<T>(string name, Action<T> setup = null, Action<T> wired = null) where T : Component
	{
		return AddInactive<T>(name, g => {
			g.transform.SetParent(GoeSceneManager.Instance.uiRoot.transform, false);	// laid out in the root's space
			if (g.GetComponent<UIAnchor>() == null) g.gameObject.AddComponent<UIAnchor>();
			if (setup != null) setup(g);
			Wire(g);
			if (wired != null) wired(g);	// settings on the wired parts
			EditorSetup(g.gameObject);
		});
	}

	/// <summary>
	/// The skill preview stage of job 1 at skill level lv ("P_PreViewStage:PreView1-lv"): the
	/// preview player's put and one slime facing it.
	/// </summary>
	public GameObject PreviewStage(int lv)
	{
		GameObject root = Prefab("PreView1-" + lv);
		GoeStage2 stage = root.AddComponent<GoeStage2>();
		stage.PrincessAreaObject = child(root, "PrincessArea", new Vector3(0f, 0f, -6f));
		stage.playerComaAreaObject = child(root, "PlayerComaArea", new Vector3(0f, 0f, -4f));
		stage.playerAreaObject = child(root, "PlayerArea", new Vector3(0f, 0f, -4f));
		stage.enemyAreaObject = child(root, "EnemyArea", new Vector3(0f, 0f, 4f));
		child(root, "PreViewPlayer", new Vector3(0f, 0f, -2f)).AddComponent<BriterenSkillPreViewPlayerPut>();
		child(root, "PutEnemy1", new Vector3(0f, 0.5f, 2f)).AddComponent<BriterenPutEnemy2>().directEnemyId = 1;
		EditorSetup(root);
		PutAsset("P_PreViewStage:PreView1-" + lv, root);
		return root;
	}

	public NorvaLixResultController ResultController;
	public NorvaLixResultTreasureController TreasureController;

	/// <summary>
	/// The result scene as it loads: the result manager, the scene root, the experience screen
	/// (player, four equipment gauges) and the treasure screen (one chest row for every kind).
	/// </summary>
	public void ResultScreen()
	{
		GameObject effect = WiredPrefab<BriterenHomingSkill>("GetEffect");
		effect.GetComponent<BriterenHomingSkill>().rotSpeed = 20f;	// turns onto its target quickly
		effect.GetComponent<BriterenHomingSkill>().rotSpeedAdd = 20f;
		GameObject icon = WiredPrefab<GoeResultIcon>("ResultIcon");
		label(icon, "Count");
		icon.GetComponent<GoeResultIcon>().movePrefab = effect;
		icon.GetComponent<GoeResultIcon>().moveEffectPrefab = effect;
		GameObject chest = WiredPrefab<BriterenResultTreasureIcon>("TreasureIcon");
		chest.GetComponent<BriterenResultTreasureIcon>().movePrefab = effect;
		chest.GetComponent<BriterenResultTreasureIcon>().moveEffectPrefab = effect;
		Scenes["BATTLE_RESULT"] = () => {
			Add<NorvaLixResultManager>("NorvaLixResultManager");
			ResultScene = AddInactive<NorvaLixResultScene>("NorvaLixResultScene", scene => {
				ResultController = Gui<NorvaLixResultController>("ResultController", c => {
					c.resultScene = scene;
					c.ButtonImage = new UISprite[0];
					c.ButtonCollider = new BoxCollider[0];
				}, c => {
					QuataTec.ResultType[] types = { QuataTec.ResultType.weapon, QuataTec.ResultType.acce, QuataTec.ResultType.prince, QuataTec.ResultType.princeAcce };
					GoeResultIconController[] gauges = { c.weaponController, c.acceController, c.princeController, c.princeAcceController };
					for (int i = 0; i < gauges.Length; i++) {
						GoeResultIconController g = gauges[i];
						g.type = types[i];
						g.resultController = g.ResultController = c;
						g.playerExpController = c.expController;
						g.iconPrefab = icon;
						g.movePrefab = effect;
						g.panelObject.AddComponent<UIPanel>();
						g.remainCountObject.AddComponent<UILabel>();
						// the line the experience flies along, faded by its tween
						Component route = (Component)Field(g, "myRoute");
						Field(route, "parentController", g);
						GameObject line = (GameObject)Field(route, "objectRoute");
						line.AddComponent<UISprite>();
						line.AddComponent<TweenColor>();
					}
					c.expController.resultController = c;
				});
				scene.resultController = ResultController;
				TreasureController = Gui<NorvaLixResultTreasureController>("TreasureController", t => {
					t.resultScene = scene;
					BriterenResultTreasureIconController row = child(t.gameObject, "Chests", Vector3.zero).AddComponent<BriterenResultTreasureIconController>();
					Wire(row);
					row.iconPrefab = row.iconPrefab2 = row.iconPrefab3 = chest;
					row.iconPrefabsOfType = new GameObject[] { chest, chest, chest, chest, chest, chest, chest, chest };
					row.useTypes = new QuataTec.TreasureType[] { QuataTec.TreasureType.cheap, QuataTec.TreasureType.normal,
						QuataTec.TreasureType.rich, QuataTec.TreasureType.rainbow, QuataTec.TreasureType.thief,
						QuataTec.TreasureType.jewel, QuataTec.TreasureType.platinum, QuataTec.TreasureType.ragBag };
					row.panelObject.AddComponent<UIPanel>();
					row.remainCountObject.AddComponent<UILabel>();
					// the list of what the chests gave; the new item's own show is left out
					// (a prefab without its script: the chest goes on without it)
					row.listController.treasurePanelPrefab = WiredPrefab<GoeItemIconGUI>("TreasurePanelIcon");
					row.newItemGetPrefab = Prefab("NewItemGet");
					t.iconControllers = new BriterenResultTreasureIconController[] { row };
				});
			});
		};
	}

	/// <summary>A prefab: an object under the inactive holder, so its scripts wait for a copy.</summary>
	public GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(Holder.transform, false);
		return go;
	}
}

/// <summary>
/// The physics step the engine stand-in leaves out: each fixed step, every moving body falls
/// with gravity and moves by its velocity, and the stage floor (y = 0) stops it (the stand-in
/// reports the contacts this makes).
/// </summary>
public class BodyMotion : MonoBehaviour
{
	void FixedUpdate()
	{
		foreach (Rigidbody rb in FindObjectsOfType(typeof(Rigidbody))) {
			if (rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
			if (rb.useGravity) rb.velocity += Physics.gravity * Time.fixedDeltaTime;
			Vector3 p = rb.transform.position + rb.velocity * Time.fixedDeltaTime;
			if (p.y < 0f) {
				p.y = 0f;
				Vector3 v = rb.velocity;
				v.y = 0f;
				v.z *= 0.9f;	// friction
				rb.velocity = v;
			}
			rb.transform.position = p;
		}
	}
}
