using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;

// The world most jobs start from: one device with the "login" scene's managers (from the Player's scene
// table), the master tables loaded from the patch server as the title loads them, and the API pointed at a
// fresh game server stand-in; and what the tests build screens from (widgets, parts, prefabs, presets, assets).
public static class GameWorld
{
    /// <summary>The server of the last Setup.</summary>
    public static GameServer Server { get; private set; }

    /// <summary>A fresh device named <paramref name="device"/> (null: the last device started again on its saved data);
    /// <paramref name="newServer"/>: a fresh server too.</summary>
    public static void Setup(string device, bool newServer = true)
    {
        UseServer(newServer);
        EngineHost.Reset();
        if (device != null) EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "GameTests-" + device + "-" + Guid.NewGuid());
        SceneTable.Install();
        SceneTable.Load("login", true);
        GoePopUpManager.Instance.DialogManager = Make<BriterenDialogManager>();
        GalreBexVariable.Instance.networkErrorDummyWaitTime = 0f;
        bool loaded = false;
        GoeDataTableManager.Instance.StartCoroutine(LoadTables(() => loaded = true));
        Assert.True(EngineHost.RunUntil(() => loaded, 3000));
        AIDManager.Start();
        GalreBexVariable.Instance.Init();
    }

    /// <summary>Points the Player's scene table at the server stand-in; <paramref name="newServer"/>: a fresh one.</summary>
    public static void UseServer(bool newServer)
    {
        if (newServer || Server == null)
        {
            if (Server != null) Server.Stop();
            Server = new GameServer(GameServer.FreePort());
            Server.Start();
        }
        SceneTable.ServerUrl = Server.BaseUrl;
    }

    /// <summary>The master tables, as the title's start loads them.</summary>
    public static IEnumerator LoadTables(Action done)
    {
        yield return BriterenPatchManager.Instance.StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
        BriterenPatchManager.Instance.SetupQueryStringMode();
        GoeDataTableManager.Instance.LoadAllTable();
        yield return GoeDataTableManager.Instance.StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());
        done();
    }

    /// <summary>An object holding T (and the components T looks up on its own object).</summary>
    public static T Make<T>(params Type[] with) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        foreach (Type t in with) go.AddComponent(t);
        return go.AddComponent<T>();
    }

    /// <summary>Sends one API call as the screens do and waits for its callback.</summary>
    public static ErrorCode Call(Action<CallBack.NetWorkCallBack> send)
    {
        ErrorCode? reply = null;
        send(code => reply = code);
        Assert.True(EngineHost.RunUntil(() => reply != null, 600));
        return reply.Value;
    }

    /// <summary>An account in slot 0 as the slot screen and its login leave it, through the API: the login id and
    /// the prefs key the slot screen makes from the device id; registered and named; the item categories and
    /// character lists the login sets; logged in, the slot's data on the device loaded, and its start data.</summary>
    public static UserRecord Account(string name)
    {
        GoeUserStatusManager user = GoeUserStatusManager.Instance;
        GoeDynamicStatusManager d = GoeDynamicStatusManager.Instance;
        string device = AndroidOpenUDID.GetOpenUDID();
        user.setLoginID(device + "-1", 0);
        GoeCryptPlayerPrefs.Instance.SetCryptKey(device);
        user.SelectSlot = 0;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.SlotCheck(cb)));
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.Regist(cb, 0, name)));
        user.setUserName(name, 0);
        d.SetWeaponNGCategory(); d.SetWeaponCategory(); d.SetUpgradeCategory(); d.SetRecipeCategory(); d.SetNonSaleCategory();
        d.SetMixedSucssesUpItemCategory(); d.SetUltimateMaterialCategory(); d.SetMemberTransmigrationCategory();
        d.SetPlayerTransmigrationCategory(); d.SetPlayerTransmigrationRecipeID(); d.SetSupporterSpecialEvolutionMaterialID();
        d.MaxExtensionDeckNum = int.Parse(GoeDataTableManager.Instance.GetText(800002029));
        d.SetCharacterIDList(); user.CreateNPCWeaponInfo(); d.SetEvolutionPossibleSupporterList();
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.Login(cb, 0)));
        user.LoadUserData();
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
        return Server.Users.ByLogin(user.getLoginID(0));
    }

    /// <summary>Whether a dialog is on show.</summary>
    public static bool DialogUp { get { return GoePopUpManager.Instance.DialogManager.isDialog; } }

    /// <summary>The device's answer to the native dialog on show.</summary>
    public static void Press(string button) { EngineHost.Step(); EtceteraAndroidManager.alertButtonClicked(button); }

    /// <summary>The yes button of the native YES_NO dialogs.</summary>
    public static string Yes { get { return GoeDataTableManager.Instance.GetText(4000158); } }

    /// <summary>Sets a field the scene's inspector would have set (NGUI screens keep some private).</summary>
    public static void Field(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
    }

    public static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>Puts an object into the patch manager as the loaded asset at path ("Bundle:Name" or the bundle's main
    /// object), as a downloaded asset bundle would: the art is not shipped, so a test puts what the code looks up.</summary>
    public static void PutAsset(string path, UnityEngine.Object obj)
    {
        BriterenPatchManager patch = BriterenPatchManager.Instance;
        int colon = path.IndexOf(':');
        string bundle = colon < 0 ? path : path.Substring(0, colon), file = path.Substring(colon + 1);
        var bundles = (Dictionary<string, BriterenAssetContents>)Field(patch, "req2abc");
        BriterenAssetContents contents;
        if (!bundles.TryGetValue(bundle, out contents))
        {
            contents = new GameObject(bundle).AddComponent<BriterenAssetContents>();
            contents.transform.SetParent(patch.transform, false);
            contents.SetInfo(bundle, true);
            contents.resultCode = BriterenPatchManager.ResultCode.Success;
            bundles[bundle] = contents;
        }
        var held = new GameObject(file).AddComponent<GoeAssetObjectContents>();
        held.transform.SetParent(contents.transform, false);
        held.SetInfo(contents, file, false);
        held.loadObject = obj;
        held.isGameObject = obj is GameObject;
        held.resultCode = BriterenPatchManager.ResultCode.Success;
        ((Dictionary<string, GoeAssetObjectContents>)Field(contents, "fname2aoc"))[file] = held;
    }

    /// <summary>A counting label (coins, medals, tickets).</summary>
    public static GoeNumberAnimationGUI Number() { return Make<GoeNumberAnimationGUI>(typeof(UILabel)); }

    /// <summary>A screen's dimming mask: the mask script on its sprite, collider and colour tween, under root if given.</summary>
    public static GoeMaskAnimation Mask(Component root = null)
    {
        var go = new GameObject("Mask");
        if (root != null) go.transform.parent = root.transform;
        go.AddComponent<UISprite>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<TweenColor>();
        return go.AddComponent<GoeMaskAnimation>();
    }

    /// <summary>The resident character icon list's icons: blank placeholders for the princess and question icons.</summary>
    public static void CharaIcons()
    {
        Field(GoeCharaIconList.Instance, "iconList",
            new Texture[] { new Texture2D(1, 1) { name = "chr_icon_00p" }, new Texture2D(1, 1) { name = "chr_icon_00q" } });
    }

    /// <summary>A script T on an object of its own, asleep until wire has set its parts: every Awake runs once all are
    /// set. Its widgets come first (Widgets, list to a list), unless list is null.</summary>
    public static T Build<T>(Action<T> wire = null, int? list = 4) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T t = go.AddComponent<T>();
        if (list != null) Widgets(t, list.Value);
        if (wire != null) wire(t);
        go.SetActive(true);
        return t;
    }

    /// <summary>A part T of a screen with its widgets, under the screen's root; its Awake waits for the root.</summary>
    public static T Part<T>(Component root, Action<T> wire = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.parent = root.transform;
        T t = Widgets(go.AddComponent<T>());
        if (wire != null) wire(t);
        return t;
    }

    /// <summary>A prefab: an object holding T and its widgets, kept asleep under an inactive holder.</summary>
    public static GameObject Prefab<T>(Action<T> wire = null) where T : Component
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return Part<T>(holder.transform, wire).gameObject;
    }

    /// <summary>A prefab of the object holding c: kept under an inactive root, so it doesn't play itself.</summary>
    public static GameObject Prefab(Component c)
    {
        var root = new GameObject("prefabs");
        root.SetActive(false);
        c.transform.parent = root.transform;
        return c.gameObject;
    }

    /// <summary>A screen added over the world map (Build), with its window and the scene manager's tweens that show
    /// it.</summary>
    public static T Scene<T>(Action<T> wire = null, int? list = 4) where T : BriterenSceneBase
    {
        Widgets(GoeSceneManager.Instance);
        return Build<T>(s =>
        {
            s.WindowBase = Part<BriterenWindowBase>(s);
            if (wire != null) wire(s);
        }, list);
    }

    /// <summary>The icon pool's item icon prefab, an icon with its widgets.</summary>
    public static void ItemIcons()
    {
        GameObject go = Prefab<GoeItemIcon>();
        go.GetComponent<GoeItemIcon>().boxIcons = new UISprite[0];
        GoeIconPoolManager.Instance.ItemIconPrefab = go;
    }

    /// <summary>What the editor bakes into a prefab: each script's editorSetup (the references it collects from its
    /// object), as the asset's inspector would have saved them.</summary>
    public static void EditorSetup(GameObject go)
    {
        // The editor sees a prefab as active in its own asset: the prefab and its holder count as active while the
        // scripts collect their children, without waking anything.
        FieldInfo active = typeof(GameObject).GetField("m_ActiveSelf", BindingFlags.NonPublic | BindingFlags.Instance);
        GameObject[] asleep = { go, go.transform.parent != null ? go.transform.parent.gameObject : go };
        bool[] was = { asleep[0].activeSelf, asleep[1].activeSelf };
        active.SetValue(asleep[0], true);
        active.SetValue(asleep[1], true);
        try
        {
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod("editorSetup", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance
                        | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null) { m.Invoke(c, null); break; }
                }
        }
        finally
        {
            active.SetValue(asleep[1], was[1]);
            active.SetValue(asleep[0], was[0]);
        }
    }

    /// <summary>An avatar preset as the avatar manager keeps them (a prefab): the avatar with its skill manager and the
    /// scripts given (its battle controller), set up as the editor sets up a preset.</summary>
    public static GameObject Preset(string name, params Type[] with)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var go = new GameObject(name);
        go.transform.parent = holder.transform;
        foreach (Type t in with) go.AddComponent(t);
        go.AddComponent<BriterenSkillManager2>();
        go.AddComponent<BriterenAvatar>();
        EditorSetup(go);
        return go;
    }

    /// <summary>What a scene's inspector wires on a script: each empty field (public or serialized, or an empty list) for an
    /// object, a transform or an engine or NGUI widget (labels, sprites, panels, colliders, tweens) gets blank ones of its
    /// own under the script's object, <paramref name="list"/> to a list.</summary>
    public static T Widgets<T>(T script, int list = 4) where T : Component
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            Type type = Blank(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType);
            object value = f.GetValue(script);
            if (value != null && (value as Array)?.Length != 0 || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null
                || type == null || type.Assembly != typeof(UILabel).Assembly) continue;
            f.SetValue(script, Widget(f.FieldType, script.transform, f.Name, list));
        }
        return script;
    }

    // The kind of blank widget made for a field's type: a collider, renderer or tween of no kind named is a box, a mesh
    // renderer or a position tween; none for a type that holds no object or component, or one that can't be made.
    static Type Blank(Type type)
    {
        type = type == typeof(Collider) ? typeof(BoxCollider) : type == typeof(Renderer) ? typeof(MeshRenderer)
            : type == typeof(UITweener) ? typeof(TweenPosition) : type;
        return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
    }

    /// <summary>A blank widget of a field's type (Blank) under parent, or an array of count of them: a mask draws with
    /// its sprite; a tween waits for its Play and takes the 0.3 s the screens wait for.</summary>
    public static object Widget(Type type, Transform parent, string name, int count)
    {
        if (type.IsArray)
        {
            Array a = Array.CreateInstance(type.GetElementType(), count);
            for (int i = 0; i < count; i++) a.SetValue(Widget(type.GetElementType(), parent, name + i, 0), i);
            return a;
        }
        type = Blank(type);
        if (type == null) return null;
        var go = new GameObject(name);
        go.transform.parent = parent;
        if (type == typeof(GameObject)) return go;
        if (type == typeof(Transform)) return go.transform;
        if (type == typeof(GoeMaskAnimation)) go.AddComponent<UISprite>();
        Component c = go.AddComponent(type);
        UITweener tween = c as UITweener;
        if (tween != null) { tween.enabled = false; tween.duration = 0.3f; }
        return c;
    }
}
