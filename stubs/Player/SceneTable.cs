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
            typeof(GoeGenericFunction), typeof(BriterenPatchManager), typeof(GoeSecurityManager),
            typeof(GoePurchaseManager), typeof(GoeGooglePlayGameServiceManager), typeof(BriterenCollaborationManager),
            typeof(BriterenInputManager), typeof(GoeIconManager2), typeof(GoeEventStageIconManager),
            typeof(GoeIconPoolManager), typeof(NorvaLixResume), typeof(GoeOptionSettings),
            typeof(GoeQuestAchievementManager), typeof(NorvaLixManager), typeof(GoeSkillPoolManager), typeof(GoeAvatarManager),
            typeof(GoeCharaIconList) } },
        // GoeSceneManager loads each screen under its SCENE value's name (JUMP_EQUIP opens EQUIP).
        { "TITLE", new[] { typeof(GoeTitleScene) } },
        { "LOGIN", new[] { typeof(BriterenLoginScene) } },
        { "STAGE_SELECT", new[] { typeof(GoeStageSelectManager) } },
        { "STORY", new[] { typeof(GoeStoryController) } },
        { "BATTLE", new[] { typeof(NorvaLixScene) } },
        { "BATTLE_RESULT", new[] { typeof(NorvaLixResultScene) } },
        { "EQUIP", new[] { typeof(GoeItemEquipUpgrade) } },
        { "MEMBER_CHANGE", new[] { typeof(GoePartyScene) } },
        { "MEMBER_UPGRADE", new[] { typeof(BriterenNPCUpgradeEquipScene) } },
        { "MEMBER_PLUS_ONE", new[] { typeof(GoeMemberPlusOneScene) } },
        { "MIXED", new[] { typeof(GoeMixedScene) } },
        { "ITEMSELL", new[] { typeof(GoeShopSell) } },
        { "TICKET", new[] { typeof(BriterenShopMainScene) } },
        { "SLOT", new[] { typeof(GoeSlotScene2) } },
        { "CASINO_ENTRANCE", new[] { typeof(GoeCasinoEntrance) } },
        { "CASINO_SLOT", new[] { typeof(GoeCasinoSlotScene) } },
        { "CASINO_POKER", new[] { typeof(GoeCasinoPokerScene) } },
        { "CASINO_PRIZE", new[] { typeof(GoeCasinoPrizeExChange) } },
        { "RANKING", new[] { typeof(GoeRankingScene2) } },
        { "FRIEND_LIST", new[] { typeof(GoeFriendList) } },
        { "ADD_FRIEND", new[] { typeof(BriterenAddFriend) } },
        { "PROFILE", new[] { typeof(BriterenProfileScene) } },
        { "QUEST", new[] { typeof(GoeQuestScene) } },
        { "ACHIEVEMENT_LIST", new[] { typeof(GoeAchievementListBase) } },
        { "INFOLIST", new[] { typeof(GoeInfoList) } },
        { "OTHER", new[] { typeof(BriterenOtherMainScene) } },
        { "CHARACTER_HELP", new[] { typeof(GoeCharacterHelp) } },
        { "EMPLOYEESEARCH", new[] { typeof(GoeEmployeeSearch) } },
    };

    /// <summary>Called after a scene's root scripts were created.</summary>
    public static Action<string, List<Component>> Loaded;

    /// <summary>The game server's base address (the server stand-in's BaseUrl): the "login" scene's network and
    /// patch managers are pointed at it in place of the fixed addresses the game names.</summary>
    public static string ServerUrl;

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
        if (ServerUrl != null)
        {
            foreach (var c in made)
            {
                var network = c as GalreBexManager;
                var patch = c as BriterenPatchManager;
                if (network != null) network.ServerURL = ServerUrl + "api/";
                if (patch != null)
                {
                    // The scene's patch settings: the hash list is checked, no files are preinstalled.
                    patch.SaleUrl = ServerUrl;
                    patch.enableMD5HashCheck = true;
                    patch.loadingResourcePatchList = false;
                }
            }
        }
        Debug.Log("Scene loaded: " + name + (additive ? " (additive)" : ""));
        if (Loaded != null) Loaded(name, made);
        return made;
    }
}
