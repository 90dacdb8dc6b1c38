using UnityEngine;
using Xunit;

// The list widgets every scrolling list screen (sell, +1, friends, prizes, mix) rests on: which icons a
// scroll creates and returns to the pool, and the counting labels of coins, medals and tickets.
public class ListWidgetsTests
{
    // A 4-column list, 3 rows drawn, rows 100 high, starting at y 0, 40 icons.
    static void Draw(GoeCalcIconRowArea area, int pos, out int start, out int end)
    {
        start = 0; end = 0;
        area.GetDrawIconIndex(ref start, ref end, pos, 0, 100, 4, 3, 40);
    }

    [Fact]
    public void ScrollingDownDropsTheRowsAboveAndMakesTheRowsBelow()
    {
        var area = new GoeCalcIconRowArea();
        int s0, e0, s1, e1;
        Draw(area, 0, out s0, out e0);
        Draw(area, 150, out s1, out e1);
        Assert.Equal(new[] { 0, 12, 4, 16 }, new[] { s0, e0, s1, e1 });

        int ds = 0, de = 0, cs = 0, ce = 0;
        area.GetDeleteIconIndex(ref ds, ref de, s1, e1, s0, e0);
        area.GetCreateIconIndex(ref cs, ref ce, s1, e1, s0, e0);
        Assert.Equal(new[] { 0, 4, 12, 16 }, new[] { ds, de, cs, ce });

        // The first pass has nothing to delete and creates every drawn icon.
        area.GetDeleteIconIndex(ref ds, ref de, s0, e0, 0, 0);
        area.GetCreateIconIndex(ref cs, ref ce, s0, e0, 0, 0);
        Assert.Equal(new[] { -1, -1, 0, 12 }, new[] { ds, de, cs, ce });
    }

    [Fact]
    public void TheLastRowsStopAtTheEndOfTheListAndAJumpReplacesEveryIcon()
    {
        var area = new GoeCalcIconRowArea();
        int s, e;
        Draw(area, 950, out s, out e);
        Assert.Equal(36, s);
        Assert.Equal(40, e);

        // Back to the top in one jump: the two ranges share nothing.
        int ds = 0, de = 0, cs = 0, ce = 0;
        area.GetDeleteIconIndex(ref ds, ref de, 0, 12, s, e);
        area.GetCreateIconIndex(ref cs, ref ce, 0, 12, s, e);
        Assert.Equal(new[] { 36, 40, 0, 12 }, new[] { ds, de, cs, ce });
    }

    [Fact]
    public void ACoinLabelCountsToItsValueAndStopsAtItsLimit()
    {
        EngineHost.Reset();
        var label = new GameObject("coin").AddComponent<UILabel>();
        var gui = label.gameObject.AddComponent<GoeNumberAnimationGUI>();
        gui.SetNumber(1000, true);
        Assert.Equal("1,000", label.text);

        gui.AddNumberAnime1(500, false);
        EngineHost.Step();
        Assert.InRange(gui.GetDispNumber(), 1001, 1499);
        EngineHost.Run(30);
        Assert.Equal(1500, gui.GetDispNumber());
        Assert.Equal("1500", label.text);

        gui.SetLimitNumber(999);
        Assert.Equal("999", label.text);
    }
}
