using System;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;

// The item screens: mix and sell, through the screens' own code, GalreBexManager and the
// game server stand-in; and what the item, equipment and party screens share: the avatar presets, the tap on an
// item icon and the items given to the account.
public class ItemTests
{
    /// <summary>The avatar manager with its empty presets (prefabs: an avatar with its battle controller).</summary>
    internal static void Avatars()
    {
        var presets = new[] { "PresetPlayerEmpty", "PresetNpcEmpty", "PresetPrincessEmpty", "PresetPetEmpty" }.Select((n, i) => Preset(n, i < 2
            ? typeof(BriterenPlayerBattleController2) : i == 2 ? typeof(GoePrincessBattleController2) : typeof(BriterenSupporterBattleController2)));
        CharaIcons();
        GoeAvatarManager.Instance.presetAvatars = presets.ToArray();
    }

    /// <summary>The player's tap on an item icon (pressed, then let go), and the screen's answer.</summary>
    internal static void Tap(GoeItemIcon icon)
    {
        icon.SceneDown();
        icon.TapIcon();
        EngineHost.Run(30);
    }

    /// <summary>The account's items on the server, then the start data that brings them to the client.</summary>
    internal static void Give(UserRecord u, params int[] idAndNum)
    {
        for (int i = 0; i + 1 < idAndNum.Length; i += 2) u.Items[idAndNum[i]] = idAndNum[i + 1];
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
    }

    // --- mix

    // The mix screen with the parts its code looks up, after its start.
    static GoeMixedScene MixScreen()
    {
        ItemIcons();
        Widgets(GoeSceneManager.Instance);
        GoeMixedScene mix = Build<GoeMixedScene>(m =>
        {
            m.WindowBase = Part<BriterenWindowBase>(m);
            m.BackButtonScr = Part<GoeBackButton>(m);
            m.BackButtonScr2 = Part<GoeBackButton>(m);
            m.FramePrefab = new[] { Prefab<GoeMixedFrame>(f =>
            {
                f.Range = Part<GoeRangeSpecification>(f);
                f.ScrollBarController = Part<GoeScrollBarController>(f);
            }) };
            m.goeMixedCheck = Part<GoeMixedCheck>(m, c => { c.goeMixedScene = m; c.MixMoviePrefab = Prefab<GoeMixedMovie>(v =>
                {
                    v.frontRenderers = Enumerable.Range(0, 16).Select(i => Part<MeshRenderer>(v)).ToArray();
                    v.backRenderes = Enumerable.Range(0, 16).Select(i => Part<MeshRenderer>(v)).ToArray();
                }); });
        });
        mix.SceneInit();
        EngineHost.Run(30);
        return mix;
    }

    [Fact]
    public void ARecipeMixedOnTheMixScreenTurnsItsMaterialsIntoItsItem()
    {
        Setup("A");
        UserRecord u = Account("Alice");
        Give(u, 3000001, 2, 10102, 3);
        GoeMixedScene mix = MixScreen();

        // The recipe 3000001 with two 10102s and 100 gold makes 10101; one copy of each material is kept.
        GoeItemIcon recipe = mix.ListBase.GetComponentsInChildren<GoeItemIcon>().Single();
        Assert.Equal(3000001, recipe.iconId);
        Tap(recipe);
        mix.goeMixedCheck.TapCheck();
        Assert.True(EngineHost.RunUntil(() => u.Items.ContainsKey(10101), 600));
        EngineHost.Run(30);
        Assert.Equal(new long[] { 2900, 1, 1, 1 }, new long[] { u.Gold, u.Items[3000001], u.Items[10102], u.Items[10101] });
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(10101).itemNum);
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(10102).itemNum);
        Assert.Equal(2900, GoeUserStatusManager.Instance.GetGold());
        Assert.Equal(10101, mix.goeMixedCheck.getMixedResultItem());
    }

    [Fact]
    public void AMixShortOfAMaterialIsNotSent()
    {
        Setup("A");
        UserRecord u = Account("Alice");
        Give(u, 3000001, 2, 10102, 2);
        GoeMixedScene mix = MixScreen();
        GoeItemIcon recipe = mix.ListBase.GetComponentsInChildren<GoeItemIcon>().Single();
        Tap(recipe);
        mix.goeMixedCheck.TapCheck();
        Assert.True(DialogUp);
        EngineHost.Run(30);
        Assert.Equal(3000, u.Gold);
        Assert.Equal(2, u.Items[10102]);
    }

    // --- sell

    static GoeShopSell SellScreen(int category)
    {
        ItemIcons();
        return Build<GoeShopSell>(s =>
        {
            s.Category = category;
            s.SellFrame = Part<BriterenSellFrame>(s, f =>
            {
                f.ShopSell = s;
                f.Range = Part<GoeRangeSpecification>(f);
                f.ListBase = f.Range.gameObject;
                f.ScrollBarController = Part<GoeScrollBarController>(f);
            });
        });
    }

    static GoeItemIcon[] Icons(BriterenSellFrame frame)
    {
        return frame.ListBase.GetComponentsInChildren<GoeItemIcon>();
    }

    [Fact]
    public void TheSellScreenSellsThePickedItemsAndRebuildsItsList()
    {
        Setup("A");
        UserRecord u = Account("Alice");
        Give(u, 10102, 3, 10101, 1);
        GoeShopSell sell = SellScreen(1);
        sell.SceneInit();
        EngineHost.Run(5);

        // One copy of each is kept: 10101 (one owned) is not on the list; a new slot's filter lets every item be
        // tapped; a tap picks both spare 10102s.
        GoeItemIcon icon = Assert.Single(Icons(sell.SellFrame));
        Assert.Equal(10102, icon.iconId);
        Assert.True(icon.bCollider.enabled);
        icon.SceneDown();
        icon.TapIcon();
        Assert.Equal("60", sell.SellGoldLabel.text);

        sell.TapSellButton();
        Press(Yes);
        Assert.True(EngineHost.RunUntil(() => u.Items[10102] == 1, 600));
        EngineHost.Run(5);
        Assert.Equal(3060, u.Gold);
        Assert.Equal(3060, GoeUserStatusManager.Instance.GetGold());
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(10102).itemNum);
        Assert.Empty(Icons(sell.SellFrame));
        Assert.Equal("3060", sell.HaveGoldLabel.text);
    }

    [Fact]
    public void TheSellListPutsTheRarestFirstUnlessThePlayerSortsItTheOtherWay()
    {
        Setup("A");
        UserRecord u = Account("Alice");
        Give(u, 10102, 2, 10103, 2);
        GoeShopSell sell = SellScreen(1);
        sell.SceneInit();
        EngineHost.Run(5);
        Func<int[]> order = () => Icons(sell.SellFrame).OrderBy(i => i.transform.localPosition.x)
            .OrderByDescending(i => i.transform.localPosition.y).Select(i => i.iconId).ToArray();
        Assert.Equal(new[] { 10103, 10102 }, order());

        GoeUserStatusManager.Instance.SetItemSellSortType((int)BriterenSortMain.ITEM_SORT_TYPE.RareAscending);
        sell.CreateList();
        EngineHost.Run(5);
        Assert.Equal(new[] { 10102, 10103 }, order());
    }

    [Fact]
    public void ASaleTheServerRefusesKeepsThePicksAndShowsTheError()
    {
        Setup("A");
        UserRecord u = Account("Alice");
        Give(u, 10102, 3);
        GoeShopSell sell = SellScreen(1);
        sell.SceneInit();
        EngineHost.Run(5);

        // Nothing picked: the sell button asks nothing.
        sell.TapSellButton();
        Assert.False(DialogUp);

        Icons(sell.SellFrame)[0].TapIcon();
        u.Items[10102] = 1;
        sell.TapSellButton();
        Press(Yes);
        Assert.True(EngineHost.RunUntil(() => DialogUp, 600));
        EngineHost.Run(5);
        Assert.Equal(3000, u.Gold);
        Assert.Equal(3, GoeUserStatusManager.Instance.GetItemInfo(10102).itemNum);
        Assert.Equal(new[] { 10102 }, sell.IndexList);
        Assert.Single(Icons(sell.SellFrame));
    }
}
