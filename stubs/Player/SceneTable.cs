// Stand-in for the engine's scenes: each scene name maps to the game scripts at that scene's root.
// Scenes are not written; only their root scripts are created, each on its own GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SceneTable
{
    /// <summary>Scene name -> root script types, created in this order.</summary>
    public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
    {
        { "GoeLogo", new[] { typeof(GoeLogo) } },
        { "Caution", new[] { typeof(Caution) } },
        // The managers' scene, loaded additively by Caution and kept for the whole game.
        { "login", new[] { typeof(GoeSceneManager), typeof(GoeDynamicStatusManager), typeof(GoeUserStatusManager),
            typeof(GoePopUpManager), typeof(GoeSoundManager2), typeof(GoeFadeSingleton), typeof(GoeMaskManager),
            typeof(GoeLogManager), typeof(BriterenObjectPoolManager), typeof(GoeCryptPlayerPrefs),
            typeof(GoeSpecialItemBGMManager), typeof(GoePrincessVoiceManager), typeof(GoeQualityManager),
            typeof(GoeLayerCollisionMatrixManager), typeof(GalreBexManager), typeof(GoeDataTableManager),
            typeof(GoeGenericFunction), typeof(BriterenPatchManager) } },
        // GoeSceneManager loads each screen under its SCENE value's name.
        { "TITLE", new[] { typeof(GoeTitleScene) } },
        { "LOGIN", new[] { typeof(BriterenLoginScene) } },
    };

    /// <summary>Called after a scene's root scripts were created (the Player points the server address here).</summary>
    public static Action<string, List<Component>> Loaded;

    /// <summary>Installs the table as the engine's scene loader.</summary>
    public static void Install()
    {
        EngineHost.SceneLoader = (name, additive) => Load(name, additive);
    }

    /// <summary>Creates the root scripts of a scene; unknown names are logged.</summary>
    public static List<Component> Load(string name, bool additive)
    {
        var made = new List<Component>();
        Type[] roots;
        if (!Scenes.TryGetValue(name, out roots))
        {
            Debug.LogWarning("Scene '" + name + "' is not in the Player's scene table");
            return made;
        }
        foreach (var t in roots)
        {
            var go = new GameObject(t.Name);
            made.Add(go.AddComponent(t));
        }
        Debug.Log("Scene loaded: " + name + (additive ? " (additive)" : ""));
        if (Loaded != null) Loaded(name, made);
        return made;
    }
}
