using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The program's start: Caution loads the "login" scene (the managers) and changes to the title.
public class StartTests
{
    static void Setup()
    {
        EngineHost.Reset();
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid());
        SceneTable.Install();
        GameWorld.UseServer(false);
    }

    // The splash: GoeLogo holds the logo 1.5 s + 3 s, fades in 0.5 s, then asks for the "Caution" scene.
    [Fact]
    public void LogoWaitsFadesAndAsksForCaution()
    {
        Setup();
        var asked = new List<string>();
        EngineHost.SceneLoader = (name, additive) => asked.Add(name);
        var logo = (GoeLogo)SceneTable.Load("GoeLogo", false)[0];
        logo.ImageRenderer = new GameObject("image").AddComponent<MeshRenderer>();
        logo.MaskImage = new GameObject("mask");

        EngineHost.Run(120);
        Assert.Empty(asked);
        Assert.True(EngineHost.RunUntil(() => asked.Count > 0, 60));
        Assert.Equal(new[] { "Caution" }, asked);
        Assert.Equal(1f, logo.ImageRenderer.material.GetColor("_Color").a);
    }

    // Caution's ChangeScene(SCENE.TITLE): the caution screen goes and GoeTitleScene's SceneInit runs
    // (it starts the title BGM), through the engine's scene load and the Player's scene table.
    [Fact]
    public void CautionChangesToTheTitle()
    {
        Setup();
        Application.LoadLevel("Caution");
        Assert.True(EngineHost.RunUntil(() => GoeSceneManager.Instance != null
            && GoeSceneManager.Instance.NowSceneBase is GoeTitleScene, 600));

        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(Caution)));
        Assert.Equal(GoeSceneManager.SCENE.TITLE, GoeSceneManager.Instance.GetNowScene());
        Assert.Equal("P_BGM_Title", GoeSoundManager2.Instance.Bgm.Name);
    }

    // A full change releases the screen on show (its SceneRelease calls back FinSceneRelease) before
    // the next is loaded; an added screen, once removed, gives the world map SceneReStart.
    [Fact]
    public void ChangeSceneReleasesTheOldScreenFirst()
    {
        Setup();
        SceneTable.Load("login", true);
        EngineHost.Step();
        GoeSceneManager scenes = GoeSceneManager.Instance;
        scenes.ChangeScene(GoeSceneManager.SCENE.TITLE);
        Assert.True(EngineHost.RunUntil(() => scenes.NowSceneBase is GoeTitleScene, 30));
        BriterenSceneBase title = scenes.NowSceneBase;

        scenes.ChangeScene(GoeSceneManager.SCENE.LOGIN);
        Assert.Null(scenes.NowSceneBase);
        Assert.True(EngineHost.RunUntil(() => scenes.NowSceneBase is BriterenLoginScene, 30));
        Assert.True(title == null);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(BriterenSceneBase)));
    }
}
