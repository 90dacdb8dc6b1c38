/*
 * These xunit tests drive the equipment screen end to end. EquipScreen builds one
 * GoeItemEquipUpgrade with every sub-screen and dialog wired to it, and OpenEquip seeds an account
 * on the server, loads its decks into the client and starts the screen. Each test then calls the
 * screen's own tap handlers, advancing frames with EngineHost.Run, and checks both the server's
 * UserRecord and the client's GoeUserStatusManager. Several tests show that equipment and skill
 * changes stay on the client until the screen is left, so the order tap, leave, wait is part of
 * what they check.
 */
using System;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;
using static ItemTests;

// The equipment screen (SCENE.EQUIP): change equipment, item upgrade, supporter upgrade and
// evolution and skill level-up, through the screen's own code, GalreBexManager and the server stand-in.
public class EquipmentTests
{
    // The equipment screen with the parts its code looks up.
    static GoeItemEquipUpgrade EquipScreen()
    {
        // These run before Build, so whatever they set up is in place when the parts below are
        // created. BattleWorld's manager is included because the skill preview is a battle (see
        // PreviewShown).
        ItemIcons();
        Avatars();
        Widgets(GoeSceneManager.Instance);
        BattleWorld.ManagerWithCameras();
        // The lambda's order matters. ItemUpGrade, PetChange and PetUpGrade copy e.EquipChange, so
        // EquipChange must be assigned first. PetUpGrade reuses the confirmation and equip dialogs
        // made inside ItemUpGrade, so ItemUpGrade must come before it.
        return Build<GoeItemEquipUpgrade>(e =>
        {
            // Makes one GameObject for each OBJECT_INDEX name after the first, in GetNames order.
            // For names {A, B, C}, the array holds objects B and C at indexes 0 and 1, and A gets
            // no object.
            e.ActhiveController = Part<GoeItemEquipUpGradeActhiveController>(e, a =>
                a.AllObject = Enum.GetNames(typeof(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX)).Skip(1).Select(n => new GameObject(n)).ToArray());
            e.Status = Part<GoeItemEquipStatus>(e, s =>
            {
                s.EquipScene = e;
                s.PlayerStatus = Part<GoeItemEquipPlayerStatus>(s, p =>
                {
                    p.Parent = s;
                    p.Icon = Part<NorvaLixRouletteIcon>(p);
                    p.EXPBar = Part<NorvaLixHpAnimation>(p);
                    p.ItemStatus = new[] { Part<GoeItemEquipItemStatus>(p), Part<GoeItemEquipItemStatus>(p) };
                });
                s.PrincessStatus = Part<GoeItemEquipPrincessStatus>(s, p => p.Parent = s);
                s.PrincessAccse_1 = Part<GoeItemEquipPrincessStatus>(s, p => p.Parent = s);
                s.PrincessAccse_2 = Part<GoeItemEquipPrincessStatus>(s, p => p.Parent = s);
                s.PetStatus = Part<GoePetStatus>(s);
                s.poolEXPGUI = Enumerable.Range(0, 4).Select(i => Part<GoeNumberAnimationGUI>(s)).ToArray();
                s.StatusPopupScr = Part<GoeStatusPopup>(s);
                s.SupporterEicker = Part<GoeItemEquipUpgradeSupporterTicker>(s);
                s.CharacteristicInfoStateButton.target = Part<UISprite>(s);
            });
            e.SkillUpGrade = Part<GoeItemEquipSkillUpGrade>(e, s =>
            {
                s.EquipScene = e;
                s.SkillFrame = Part<GoeItemEquipSkillUpGradeFrame>(s, f => f.SkillUpGrade = s);
                s.CostOffPopUp = Part<GoeCostOffPopUp>(s);
            });
            e.EquipChange = Part<GoeItemEquipChange>(e, c =>
            {
                c.EquipScene = e;
                c.SortFilter = null;
                c.Range = Part<GoeRangeSpecification>(c);
                c.RangeCheckController = Part<GoeObjectRangeCheckController>(c);
                c.cIcon = Part<NorvaLixRouletteIcon>(c);
                c.BackButtonScr = Part<GoeBackButton>(c);
                c.ma = Mask(c);
                c.poolEXPGUI = Enumerable.Range(0, 4).Select(i => Part<GoeNumberAnimationGUI>(c)).ToArray();
                // One dialog, parented to the screen e rather than to the change list, is stored
                // on both. Tests reach it through e.ItemConfirmationDialog, and its own code
                // reaches the list through d.EquipChange.
                c.ItemConfirmationDialog = e.ItemConfirmationDialog = Part<GoeItemConfirmationDialog>(e, d =>
                {
                    d.EquipChange = c;
                    d.PrincessParamDress = Part<GoePrincessParam>(d);
                    d.CostOffPopUp = Part<GoeCostOffPopUp>(d);
                    d.Icon = Part<NorvaLixRouletteIcon>(d);
                    d.ItemEXPBar = Part<NorvaLixHpAnimation>(d);
                    d.CharaEXPBar = Part<NorvaLixHpAnimation>(d);
                    d.poolEXPGUI = Enumerable.Range(0, 4).Select(i => Part<GoeNumberAnimationGUI>(d)).ToArray();
                    // The grant-upgrade check dialog links back to both the change list and the
                    // confirmation dialog that owns it.
                    d.ItemGrantUpgradeCheckDialog = Part<GoeItemGrantUpgradeCheckDialog>(d, g => { g.EquipChange = c; g.ConfimationDialog = d; });
                });
            });
            e.ItemUpGrade = Part<GoeItemUpGrade>(e, u =>
            {
                u.EquipScene = e;
                u.EquipChange = e.EquipChange;
                u.RangeCheckController = Part<GoeObjectRangeCheckController>(u);
                u.ListRange = Part<GoeRangeSpecification>(u);
                u.MaterialRange = Part<GoeRangeSpecification>(u);
                u.ListScrollBarController = Part<GoeScrollBarController>(u);
                u.MaterialScrollBarController = Part<GoeScrollBarController>(u);
                u.CostOffPopUp = Part<GoeCostOffPopUp>(u);
                u.PrincessParamDress = Part<GoePrincessParam>(u);
                u.ma = Mask(u);
                // Parented to the screen rather than to u, like the other dialogs below;
                // d.ItemUpGrade is its only route back to the upgrade screen.
                u.MaterialSetDialog = Part<GoeMaterialSetDialog>(e, d =>
                {
                    d.ItemUpGrade = u;
                    d.ma2 = Mask(d);
                    d.ma3 = Mask(d);
                    d.CostOffPopUp = Part<GoeCostOffPopUp>(d);
                });
                u.UpGradeConfirmationDialog = Part<GoeUpGradeConfirmationDialog>(e, d => { d.ItemUpgrade = u; d.CostOffPopUp = Part<GoeCostOffPopUp>(d); });
                u.EquipDialog = Part<GoeItemEquipCheckDialog>(e, d =>
                {
                    d.ItemUpGrade = u;
                    d.EquipChange = e.EquipChange;
                    d.TopScene = e;
                    d.PrincessParamDress = Part<GoePrincessParam>(d);
                });
            });
            e.PetChange = Part<GoePetChange>(e, p =>
            {
                p.EquipScene = e;
                p.EquipChange = e.EquipChange;
                p.Range = Part<GoeRangeSpecification>(p);
                p.RangeCheckController = Part<GoeObjectRangeCheckController>(p);
                // Given as a prefab rather than a placed part, unlike the other fields of the
                // supporter list.
                p.RemoveIconPrefab = Prefab<BriterenNPCRemoveIcon>();
                p.ConfirmationDialog = Part<GoePetConfirmationDialog>(e, d => d.PetChange = p);
            });
            e.PetUpGrade = Part<GoePetUpGrade>(e, p =>
            {
                p.EquipScene = e;
                p.EquipChange = e.EquipChange;
                p.PetChange = e.PetChange;
                p.RangeCheckController = Part<GoeObjectRangeCheckController>(p);
                p.ListRange = Part<GoeRangeSpecification>(p);
                p.MaterialRange = Part<GoeRangeSpecification>(p);
                p.ListScrollBarController = Part<GoeScrollBarController>(p);
                p.MaterialScrollBarController = Part<GoeScrollBarController>(p);
                p.ma = Mask(p);
                // Item and supporter upgrades share one confirmation dialog and one equip dialog
                // rather than having their own.
                p.UpGradeConfirmationDialog = e.ItemUpGrade.UpGradeConfirmationDialog;
                p.UpGradeConfirmationDialog.PetUpgrade = p;
                p.EquipDialog = e.ItemUpGrade.EquipDialog;
                p.MaterialSetDialog = Part<GoePetMaterialSetDialog>(e, d =>
                {
                    d.PetUpGrade = p;
                    d.ma2 = Mask(d);
                    d.ma3 = Mask(d);
                    d.CostOffPopUp = Part<GoeCostOffPopUp>(d);
                });
            });
            e.PetEvelution = Part<GoePetEvelution>(e, p =>
            {
                p.EquipScene = e;
                // The evolution tests later find an instance of this menu under ListRoot, which
                // the builder itself never fills.
                p.PetEvolutionMenuPrefab = Prefab<GoePetEvolutionMenu>();
                p.PetEvolutionCheckDialog = Part<GoePetEvolutionCheckDialog>(p, d =>
                {
                    d.PetEvelution = p;
                    // When the end tween finishes, it calls FinishEndTween by name on the dialog's
                    // own GameObject. The string must match a method there, because the compiler
                    // does not check it.
                    d.DialogTweenEnd.eventReceiver = d.gameObject;
                    d.DialogTweenEnd.callWhenFinished = "FinishEndTween";
                });
            });
            e.TutorialController = Part<GoeItemEquipUpGradeTutorialController>(e, t => { t.EquipScene = e; t.TutorialsArrow = Part<GoeTutorialsArrow>(t); });
            e.BackButtonScr = Part<GoeBackButton>(e);
            e.SecondBackButtonScr = Part<GoeBackButton>(e);
            e.HelpButton = Part<GoeHelpButton>(e);
            e.ma = Mask(e);
            e.WindowBase = Part<BriterenWindowBase>(e);
        });
    }

    // An account with its equipment and first character, its decks on the client, and the equipment screen after its
    // start; before changes the account on the server first.
    static GoeItemEquipUpgrade OpenEquip(out UserRecord u, int level = 1, long gold = 3000, int[] items = null, int mastered = 0,
        int supporter = 0, int supporterLevel = 1, Action<UserRecord> before = null)
    {
        // Setup runs before Account, so every test starts from the account made here.
        Setup("A");
        u = Account("Alice");
        u.Level = level; u.Gold = gold;
        // The upgrade tests pass the id of the item they upgrade (10101). With the default of 0,
        // the flag lands on key 0, which none of the items given here use.
        u.ItemMasters[mastered] = 1;
        u.Supporter = supporter;
        // The default supporter 0 gets level 1. The evolution tests pass 2500003 at level 10.
        u.ItemLevels[supporter] = supporterLevel;
        // The account holds one deck, whose supporter is the one given. For supporter 2500003 this
        // yields [{"deck_id":1,"suppo":2500003}], which the evolution test later checks has become
        // 2500004.
        u.Decks = "[{\"deck_id\":1,\"suppo\":" + supporter + "}]";
        // Runs after level, gold and the supporter are set but before the worn gear and tutorial
        // are assigned. It can override the former, while the four fields on the next line always
        // win.
        if (before != null) before(u);
        u.Weapon = 10101; u.Accessory = 970001; u.Princess = 980001; u.Tutorial = "7FFFFFFF";
        // A flat list of id, count pairs: the four base items at one each, followed by the test's
        // own pairs. For example, items {10102, 1} adds one 10102.
        Give(u, new[] { 1, 1, 10101, 1, 970001, 1, 980001, 1 }.Concat(items ?? new int[0]).ToArray());
        // The client must hold the decks before the screen starts, because the equip test reads
        // e.SelectDeckInfo and the deck on GoeUserStatusManager.
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetUserDeck(cb)));
        GoeItemEquipUpgrade e = EquipScreen();
        // SceneInit starts the screen, and 30 frames let it settle before any tap.
        e.SceneInit();
        EngineHost.Run(30);
        return e;
    }

    // --- change equipment

    // The change list's icons on show.
    static GoeItemIcon[] Icons(Component list)
    {
        // Only icons active in the hierarchy count, so hidden list entries are skipped. The
        // callers' First throws if the wanted id is not on show.
        return list.GetComponentsInChildren<GoeItemIcon>().Where(i => i.gameObject.activeInHierarchy).ToArray();
    }

    // The player taps an equipment slot's button, then an item on the list, then the dialog's equip button.
    static void Equip(GoeItemEquipUpgrade e, string button, int item)
    {
        // A new GameObject named after the button is passed as the tapped object; the tests only
        // use "WeaponButton".
        e.TapChangeEquipButton(new GameObject(button));
        EngineHost.Run(30);
        Tap(Icons(e.EquipChange.Range).First(i => i.iconId == item));
        e.ItemConfirmationDialog.TapEquipButton();
        EngineHost.Run(30);
    }

    [Fact]
    public void AWeaponPickedOnTheChangeListIsEquippedAndSentOnLeaving()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, items: new[] { 10102, 1 });
        Equip(e, "WeaponButton", 10102);
        // The client's deck changes at once and the screen returns to the status view. The server
        // still has the old weapon until the screen is left.
        Assert.Equal(10102, e.SelectDeckInfo.WeaponID);
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.STATUS, e.SceneType);
        Assert.Equal(10101, u.Weapon);

        // Leaving the screen sends the deck. RunUntil gives the server up to 600 frames to store
        // it, and the other two slots must stay unchanged.
        e.TapTopBackButton();
        Assert.True(EngineHost.RunUntil(() => u.Weapon == 10102, 600));
        Assert.Equal(970001, u.Accessory);
        Assert.Equal(980001, u.Princess);
        // Extra frames let the reply reach GoeUserStatusManager before the client side is checked.
        EngineHost.Run(30);
        Assert.Equal(10102, GoeUserStatusManager.Instance.GetWeaponItemId());
        Assert.Equal(10102, GoeUserStatusManager.Instance.GetDeckInfo(0).WeaponID);
    }

    [Fact]
    public void TheWeaponAlreadyWornIsNotEquippedAgain()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, items: new[] { 10102, 1 });
        Equip(e, "WeaponButton", 10101);
        // Picking the worn item raises a message and leaves the confirmation dialog up. The screen
        // stays on the change list and the weapon is unchanged.
        Assert.True(DialogUp);
        Assert.True(e.ItemConfirmationDialog.DrawItemConfirmationDialog);
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.CHANGE, e.SceneType);
        Assert.Equal(10101, GoeUserStatusManager.Instance.GetWeaponItemId());
    }

    // --- item upgrade

    // The weapon's confirmation dialog from the change list, then its upgrade screen.
    static GoeItemUpGrade OpenUpgrade(GoeItemEquipUpgrade e, int item)
    {
        e.TapChangeEquipButton(new GameObject("WeaponButton"));
        EngineHost.Run(30);
        Tap(Icons(e.EquipChange.Range).First(i => i.iconId == item));
        // Tapping upgrade on the confirmation dialog, instead of equip, opens the upgrade screen
        // for that item.
        e.ItemConfirmationDialog.TapUpGradeButton();
        EngineHost.Run(30);
        return e.ItemUpGrade;
    }

    // A material's count set on its dialog by the arrow buttons (from 1), then OK.
    static void UseMaterial(GoeItemUpGrade up, int item, int count)
    {
        Tap(Icons(up.ListRange).First(i => i.iconId == item));
        // The dialog starts at a count of 1, and each right-arrow tap adds one: count 4 gives
        // three taps, and count 1 gives none.
        for (int i = 1; i < count; i++) up.MaterialSetDialog.TapArrowButton(new GameObject("ArrowButtonR"));
        EngineHost.Run(20);
        up.MaterialSetDialog.TapOKButton();
        EngineHost.Run(20);
    }

    [Fact]
    public void AnUpgradeSpendsThePickedMaterialsOnTheItemsGauge()
    {
        UserRecord u;
        // Level 3 and 3000 gold, with three spare 10102s; 10101 is flagged on ItemMasters.
        GoeItemEquipUpgrade e = OpenEquip(out u, 3, items: new[] { 10102, 3 }, mastered: 10101);
        GoeItemUpGrade up = OpenUpgrade(e, 10101);
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.UPGRADE, e.SceneType);

        // One 10102 (refining value 10) of the 20 the level needs, for the level's price 200.
        UseMaterial(up, 10102, 1);
        up.TapUpGradeButton();
        EngineHost.Run(20);
        up.UpGradeConfirmationDialog.TapOkButton();
        // The OK on the confirmation dialog is followed by a second Yes prompt before anything is
        // sent.
        Press(Yes);
        // 3000 - 200 = 2800 once the server has applied the upgrade.
        Assert.True(EngineHost.RunUntil(() => u.Gold == 2800, 600));
        EngineHost.Run(20);
        // One of the three 10102s is spent. The gauge holds 10 of the 20 needed, so the item level
        // stays 1 on the client.
        Assert.Equal(2, u.Items[10102]);
        Assert.Equal(10, u.ItemGages[10101]);
        GoeInventoryInfo weapon = GoeUserStatusManager.Instance.GetItemInfo(10101);
        Assert.Equal(new[] { 1, 10 }, new[] { weapon.itemLevel, weapon.itemGage });
        Assert.Equal(2, GoeUserStatusManager.Instance.GetItemInfo(10102).itemNum);
        Assert.Equal(2800, GoeUserStatusManager.Instance.GetGold());
    }

    [Fact]
    public void ACopyOfTheItemFillsItsGaugeTwiceForNoGoldAndAMaterialStopsAtAFullGauge()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, 3, items: new[] { 10101, 3, 10102, 5 }, mastered: 10101);
        GoeItemUpGrade up = OpenUpgrade(e, 10101);

        // Four of the four spare 10102s asked: two fill the 20 points; a full gauge asks to upgrade at once.
        UseMaterial(up, 10102, 4);
        // Asking for four stops at two: 2 × 10 fills the 20-point gauge, and the price is 2 × 200
        // = 400.
        Assert.Equal(2, up.GetMaterialItemData(10102).UseNum);
        Assert.Equal(20, up.GetPlusGageValue(0));
        Assert.Equal(400, up.GetUseCoin(0));
        Assert.True(up.UpGradeConfirmationDialog.DrawUpGradeConfirmationDialog);

        // The automatic pick takes a copy of the item first: one fills the gauge, for no gold.
        up.UpGradeConfirmationDialog.TapCancelButton();
        // Cancelling first keeps the earlier pick from being sent. The automatic pick then
        // replaces it with one copy of 10101 and drops the 10102s.
        up.TapRandomSelectionButton();
        EngineHost.Run(5);
        Assert.Equal(1, up.GetMaterialItemData(10101).UseNum);
        Assert.Equal(0, up.GetMaterialItemData(10102).UseNum);
        Assert.Equal(20, up.GetPlusGageValue(0));
        Assert.Equal(0, up.GetUseCoin(0));
    }

    [Fact]
    public void AnUpgradeBeyondTheGoldHeldIsNotAsked()
    {
        UserRecord u;
        // Positional arguments: level 3, gold 150, items, and mastered item 10101. 150 is below
        // the 200 price of one 10102.
        GoeItemEquipUpgrade e = OpenEquip(out u, 3, 150, new[] { 10102, 3 }, 10101);
        GoeItemUpGrade up = OpenUpgrade(e, 10101);
        UseMaterial(up, 10102, 1);
        up.TapUpGradeButton();
        EngineHost.Run(5);
        // A message appears instead of the confirmation dialog, and the server keeps all three
        // 10102s.
        Assert.True(DialogUp);
        Assert.False(up.UpGradeConfirmationDialog.DrawUpGradeConfirmationDialog);
        Assert.Equal(3, u.Items[10102]);
    }

    // --- supporter upgrade and evolution

    // The supporter list, then the supporter's confirmation dialog.
    static GoePetConfirmationDialog PickPet(GoeItemEquipUpgrade e, int pet)
    {
        // Tapping a supporter icon on the list opens its confirmation dialog, which the caller
        // then uses for upgrade or evolution.
        e.TapChangePetButton();
        EngineHost.Run(30);
        Tap(Icons(e.PetChange.Range).First(i => i.iconId == pet));
        return e.PetChange.ConfirmationDialog;
    }

    [Fact]
    public void ASupporterUpgradeSpendsTheMaterialsOnItsLevels()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, items: new[] { 2500001, 1, 2510001, 2 });
        PickPet(e, 2500001).TapUpGradeButton();
        EngineHost.Run(30);
        GoePetUpGrade up = e.PetUpGrade;
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.PET_UPGRADE, e.SceneType);

        // One 2510001 (100 points) fills level 1's 100 exp, for level 1's 50 gold.
        Tap(Icons(up.ListRange).First(i => i.iconId == 2510001));
        // Without arrow taps the count stays at its starting 1.
        up.MaterialSetDialog.TapOKButton();
        EngineHost.Run(20);
        Assert.Equal(100, up.GetPlusGageValue(0));
        Assert.Equal(50, up.GetUseCoin(0));
        up.TapUpGradeButton();
        EngineHost.Run(20);
        up.UpGradeConfirmationDialog.TapOkButton();
        // 3000 - 50 = 2950. Level 1's 100 exp is filled exactly, so the supporter reaches level 2
        // with an empty gauge and one 2510001 left.
        Assert.True(EngineHost.RunUntil(() => u.Gold == 2950, 600));
        EngineHost.Run(30);
        Assert.Equal(new[] { 2, 0, 1 }, new[] { u.ItemLevels[2500001], u.ItemGages[2500001], u.Items[2510001] });
        Assert.Equal(2, GoeUserStatusManager.Instance.GetItemInfo(2500001).itemLevel);
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(2510001).itemNum);
        Assert.Equal(2950, GoeUserStatusManager.Instance.GetGold());
    }

    [Fact]
    public void ASupportersGaugeCarriesItsSurplusIntoTheNextLevels()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, items: new[] { 2500001, 1, 2510001, 4 });
        PickPet(e, 2500001).TapUpGradeButton();
        EngineHost.Run(30);
        GoePetUpGrade up = e.PetUpGrade;

        // Four 2510001s (all may go: 400 points, 50 gold each): level 1 takes 100 and level 2 200; the 100 left
        // is short of level 3's 300, and the gauge shown stops at level 1's 100.
        Tap(Icons(up.ListRange).First(i => i.iconId == 2510001));
        // Starting from 1, four taps ask for five. With four held, the count ends at four, as the
        // 400 below shows.
        for (int i = 0; i < 4; i++) up.MaterialSetDialog.TapArrowButton(new GameObject("ArrowButtonR"));
        up.MaterialSetDialog.TapOKButton();
        EngineHost.Run(20);
        Assert.Equal(400, up.GetPlusGageValue(0));
        Assert.Equal(200, up.GetUseCoin(0));
        // 400 points clear levels 1 and 2 (100 + 200), so the level shown is 3. The gauge text
        // shows the 100 points that went to level 1.
        Assert.Equal("3", up.UpLevel.text);
        Assert.Equal("100", up.NowPoint.text);
    }

    [Fact]
    public void AnEvolvedSupporterTakesTheOldOnesPlaceInTheDeck()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, items: new[] { 2500003, 1, 3000001, 1 }, supporter: 2500003, supporterLevel: 10);
        PickPet(e, 2500003).TapEvolutionButton();
        EngineHost.Run(30);
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.PET_EVOLITION, e.SceneType);

        // 2500003 at its rank's top level and one 3000001 become 2500004 for 500 gold.
        GoePetEvelution evolution = e.PetEvelution;
        // The menu is an instance under ListRoot, and SendMessage finds its TapEvolutionButton by
        // name.
        evolution.ListRoot.GetComponentInChildren<GoePetEvolutionMenu>().SendMessage("TapEvolutionButton");
        EngineHost.Run(60);
        evolution.PetEvolutionCheckDialog.SendMessage("TapOKButton");
        Assert.True(EngineHost.RunUntil(() => u.Items.ContainsKey(2500004), 600));
        // 3000 - 500 = 2500. The old supporter and the material are used up, and one 2500004
        // exists.
        Assert.Equal(new long[] { 2500, 0, 0, 1 }, new long[] { u.Gold, u.Items[2500003], u.Items[3000001], u.Items[2500004] });
        EngineHost.Run(30);
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(2500004).itemNum);
        Assert.Equal(0, GoeUserStatusManager.Instance.GetItemInfo(3000001).itemNum);
        Assert.Equal(2500, GoeUserStatusManager.Instance.GetGold());

        // The server's deck already points at the evolved supporter before the player equips it on
        // the client.
        Assert.Contains("\"suppo\":2500004", u.Decks);

        // The new-item display (art) ends by name; the player equips the new supporter: the decks are sent, and
        // once they are stored the screen goes back to the status.
        evolution.SendMessage("FinEvolutionEffect");
        EngineHost.Run(60);
        evolution.PetEvolutionCheckDialog.SendMessage("TapOKButton");
        // Second OK equips the new supporter and sends the decks; the screen returns to the status
        // view once they are stored.
        Assert.True(EngineHost.RunUntil(() => e.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.STATUS, 600));
        Assert.Equal(2500004, e.SelectDeckInfo.SupporterID);
        Assert.Equal(2500004, GoeUserStatusManager.Instance.GetDeckInfo(0).SupporterID);
    }

    [Fact]
    public void AnEvolutionWithoutItsMaterialIsRefusedOnTheMenu()
    {
        UserRecord u;
        // Same supporter at level 10 but no 3000001, the material the previous test spent.
        GoeItemEquipUpgrade e = OpenEquip(out u, items: new[] { 2500003, 1 }, supporter: 2500003, supporterLevel: 10);
        PickPet(e, 2500003).TapEvolutionButton();
        EngineHost.Run(30);
        e.PetEvelution.ListRoot.GetComponentInChildren<GoePetEvolutionMenu>().SendMessage("TapEvolutionButton");
        // A message appears and the evolution check dialog is never drawn.
        Assert.True(DialogUp);
        Assert.False(e.PetEvelution.DrawEvolutionSupporterCheckDialog);
    }

    // --- the level caps of the item, supporter and skill upgrades

    [Fact]
    public void TheUpgradesStopAtTheirTopLevels()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, 5, items: new[] { 10102, 3 }, mastered: 10101, supporter: 2500003, supporterLevel: 10,
            before: r => { r.ItemLevels[10101] = GoeUpGradeScene.MaxUpgradeLevel; r.SkillLevels.Add(4); r.Items[2500003] = 1; });

        // An item at the top upgrade level: the upgrade screen does not open.
        OpenUpgrade(e, 10101);
        Assert.True(DialogUp);
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.CHANGE, e.SceneType);
        // Closing the message, cancelling the dialog and going back returns to the status view for
        // the next check.
        Press("OK");
        e.ItemConfirmationDialog.TapCancelButton();
        e.TapSecondBackButton();
        EngineHost.Run(30);

        // A supporter at its rank's top level (10 for rank 0): no upgrade either.
        PickPet(e, 2500003).TapUpGradeButton();
        Assert.True(DialogUp);
        // The message appears while the screen stays on the supporter list.
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.PET, e.SceneType);
        Press("OK");
        e.PetChange.ConfirmationDialog.TapCancelButton();
        e.TapSecondBackButton();
        EngineHost.Run(30);

        // The skill at level 4 of 5: one more, then the button stops.
        e.TapSkillUpGradeButton();
        // One tap takes the skill to 5. The buy button is then disabled and the price shows "-".
        e.SkillUpGrade.ButtonTap();
        Assert.False(e.SkillUpGrade.BuyButton.enabled);
        Assert.Equal("-", e.SkillUpGrade.ButtonPrice.text);
    }

    // --- skill level-up

    // The skill preview is a battle on a stage whose asset bundle (art) the patch server does not hold:
    // the battle manager is told its preview is set up, as it is once the stage has loaded.
    static void PreviewShown() { NorvaLixManager.Instance.InitSkillPreView = true; }

    [Fact]
    public void TheSkillScreenLevelsUpTheSkillAndSendsItOnLeaving()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, 5);
        e.TapSkillUpGradeButton();
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.SKILL, e.SceneType);
        // 100 is the price of the first level-up, from 1 to 2.
        Assert.Equal("100", e.SkillUpGrade.ButtonPrice.text);

        // Levels 1 -> 3 for 100 + 200 gold; nothing is sent until the screen is left.
        e.SkillUpGrade.ButtonTap();
        e.SkillUpGrade.ButtonTap();
        Assert.Equal("2700", e.SkillUpGrade.Gold.text);
        // The gold shown drops by 100 + 200 = 300, but the server still holds 3000 until the
        // screen is left.
        Assert.Equal(3000, u.Gold);
        // Set just before leaving, so the preview counts as loaded when the skill screen is left.
        PreviewShown();
        e.TapSecondBackButton();
        Assert.True(EngineHost.RunUntil(() => u.Gold == 2700, 600));
        EngineHost.Run(5);
        // The server stores level 3 and 2700 gold only after the leave. The screen then returns to
        // the status view.
        Assert.Equal(new[] { 3 }, u.SkillLevels);
        Assert.Equal(3, GoeUserStatusManager.Instance.GetSkillLevel(0));
        Assert.Equal(2700, GoeUserStatusManager.Instance.GetGold());
        Assert.Equal(GoeItemEquipUpgrade.SCENE_TYPE.STATUS, e.SceneType);
    }

    [Fact]
    public void ALevelUpBeyondTheGoldHeldIsRefusedAndOnlyThePaidOnesAreSent()
    {
        UserRecord u;
        GoeItemEquipUpgrade e = OpenEquip(out u, 5, 250);
        e.TapSkillUpGradeButton();
        // With 250 gold, the first tap costs 100 and leaves 150. The second needs 200, so it is
        // refused with a message.
        e.SkillUpGrade.ButtonTap();
        e.SkillUpGrade.ButtonTap();
        Assert.True(DialogUp);
        Assert.Equal("150", e.SkillUpGrade.Gold.text);

        Press("OK");
        PreviewShown();
        e.TapSecondBackButton();
        // Only the paid level-up is sent: 250 - 100 = 150 and level 2.
        Assert.True(EngineHost.RunUntil(() => u.Gold == 150, 600));
        Assert.Equal(new[] { 2 }, u.SkillLevels);
    }
}
