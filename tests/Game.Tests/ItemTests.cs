using System;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;

// The item screens: mix (job 27) and sell (job 28), through the screens' own code, GalreBexManager and the
// game server stand-in.
public class ItemTests
{
    /// <summary>A T on an inactive object; its Awake runs once wire has set what it looks up.</summary>
    internal static T Build<T>(Action<T> wire) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T t = go.AddComponent<T>();
        wire(t);
        go.SetActive(true);
        return t;
    }

    /// <summary>The icon pool's item icon prefab: an icon with each of its widgets (art only).</summary>
    internal static void ItemIcons()
    {
        var go = new GameObject("ItemIcon");
        go.SetActive(false);
        var icon = go.AddComponent<GoeItemIcon>();
        foreach (FieldInfo f in typeof(GoeItemIcon).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
        {
            var part = new GameObject(f.Name);
            part.transform.parent = go.transform;
            f.SetValue(icon, part.AddComponent(f.FieldType == typeof(UITweener) ? typeof(TweenScale) : f.FieldType));
        }
        icon.boxIcons = new UISprite[0];
        GoeIconPoolManager.Instance.ItemIconPrefab = go;
    }

    /// <summary>GameWorld.Account on a device whose slot 0 has its login id, as the slot screen makes it.</summary>
    internal static UserRecord Player(string name)
    {
        GoeUserStatusManager.Instance.setLoginID(Guid.NewGuid() + "-1", 0);
        return Account(name);
    }

    /// <summary>The account's items on the server, then the start data that brings them to the client.</summary>
    internal static void Give(UserRecord u, params int[] idAndNum)
    {
        for (int i = 0; i + 1 < idAndNum.Length; i += 2) u.Items[idAndNum[i]] = idAndNum[i + 1];
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
    }

    internal static void Press(string button) { EngineHost.Step(); EtceteraAndroidManager.alertButtonClicked(button); }
    internal static string Yes { get { return GoeDataTableManager.Instance.GetText(4000158); } }

    // --- job 28: sell

    static GoeShopSell SellScreen(int category)
    {
        ItemIcons();
        return Build<GoeShopSell>(s =>
        {
            s.Category = category;
            s.SellGoldLabel = Make<UILabel>();
            s.HaveGoldLabel = Make<UILabel>();
            s.SellFrame = Build<BriterenSellFrame>(f =>
            {
                f.ShopSell = s;
                f.Range = Make<GoeRangeSpecification>();
                f.ListBase = f.Range.gameObject;
                f.ScrollBar = Make<UIScrollBar>();
                f.ScrollBarController = Make<GoeScrollBarController>();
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
        UserRecord u = Player("Alice");
        Give(u, 10102, 3, 10101, 1);
        GoeShopSell sell = SellScreen(1);
        sell.SceneInit();
        EngineHost.Run(5);

        // One copy of each is kept: 10101 (one owned) is not on the list; a tap picks both spare 10102s.
        GoeItemIcon icon = Assert.Single(Icons(sell.SellFrame));
        Assert.Equal(10102, icon.iconId);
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
    public void ASaleTheServerRefusesKeepsThePicksAndShowsTheError()
    {
        Setup("A");
        UserRecord u = Player("Alice");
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
