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
// fresh game server stand-in.
public static class GameWorld
{
    /// <summary>The server of the last Setup.</summary>
    public static GameServer Server { get; private set; }

    /// <summary>A fresh device named <paramref name="device"/>; <paramref name="newServer"/>: a fresh server too.</summary>
    public static void Setup(string device, bool newServer = true)
    {
        if (newServer || Server == null)
        {
            if (Server != null) Server.Stop();
            Server = new GameServer(GameServer.FreePort());
            Server.Start();
        }
        EngineHost.Reset();
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "GameTests-" + device + "-" + Guid.NewGuid());
        SceneTable.Install();
        SceneTable.ServerUrl = Server.BaseUrl;
        SceneTable.Load("login", true);
        GoePopUpManager.Instance.DialogManager = Make<BriterenDialogManager>();
        GalreBexVariable.Instance.networkErrorDummyWaitTime = 0f;
        bool loaded = false;
        GoeDataTableManager.Instance.StartCoroutine(LoadTables(() => loaded = true));
        Assert.True(EngineHost.RunUntil(() => loaded, 3000));
        AIDManager.Start();
        GalreBexVariable.Instance.Init();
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
}
