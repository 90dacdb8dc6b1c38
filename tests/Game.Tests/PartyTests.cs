using System;
using System.Collections;
using System.Linq;
using GameServerStandIn;
using GalreBex;
using UnityEngine;
using Xunit;
using static GameWorld;
using static ItemTests;

// The party screens: party and deck edit, companion level-up, weapon and +1, through the
// screens' own code, GalreBexManager and the game server stand-in.
public class PartyTests
{
    // --- party and deck edit

    // An account with its equipment and the four characters, its decks on the client.
    static UserRecord Party(int tickets = 0)
    {
        Setup("A");
        UserRecord u = Account("Alice");
        // The ticket count defaults to 0, so only a test that asks for tickets can open a deck
        // slot.
        u.Weapon = 10101; u.Accessory = 970001; u.Princess = 980001; u.Tutorial = "7FFFFFFF"; u.ChargedTicket = tickets;
        // Give takes id and count pairs: one each of characters 1 to 4, and one of each equipped
        // item so the equipment is owned.
        Give(u, 1, 1, 2, 1, 3, 1, 4, 1, 10101, 1, 970001, 1, 980001, 1);
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetUserDeck(cb)));
        return u;
    }

    // The party screen with the parts its code looks up, after its start.
    static GoePartyScene PartyScreen()
    {
        Widgets(GoeSceneManager.Instance);
        CharaIcons();
        BattleWorld.ManagerWithCameras();
        // The pooled character icon needs its hold-press button part set before any icon is made
        // from the prefab.
        Build<GoeCharaIconPoolManager>(p => p.CharaIconPrefab = Prefab<BriterenCharaIcon>(i => i.ButtonHoldPress = Part<BriterenCasinoButtonHoldPress>(i)));
        Build<GoePartySupporterListMenuPoolManger>(p => p.PartyListMenuPrefab = Prefab<GoePetMenuButton>());
        GoePartyScene party = Build<GoePartyScene>(p =>
        {
            p.WindowBase = Part<BriterenWindowBase>(p);
            p.BackButton = Part<GoeBackButton>(p);
            p.HelpButton = Part<GoeHelpButton>(p);
            p.DeckRange = Part<GoeRangeSpecification>(p);
            p.NPCRange = Part<GoeRangeSpecification>(p);
            p.PetRange = Part<GoeRangeSpecification>(p);
            p.NPCRangeCheckController = Part<GoeObjectRangeCheckController>(p);
            p.PetRangeCheckController = Part<GoeObjectRangeCheckController>(p);
            p.HaveTicketNum = Part<GoeNumberAnimationGUI>(p);
            // Five member icons are built for the party screen.
            p.CharaIcon = Enumerable.Range(0, 5).Select(i => Part<NorvaLixRouletteIcon>(p)).ToArray();
            p.ma = Mask(p);
            p.DeckPrefab = Prefab<GoePartyDeck>();
            p.PetRemovePrefab = Prefab<GoePetRemoveButton>();
        });
        // SceneInit and 30 frames let the screen's start finish before any tap.
        party.SceneInit();
        EngineHost.Run(30);
        return party;
    }

    // The player puts the characters in the deck's member slots, one by one, from the member list.
    static void Fill(GoePartyScene party, int deck, params int[] members)
    {
        // Opens the given deck for editing.
        party.TapDeckChange(deck);
        EngineHost.Run(30);
        for (int i = 0; i < members.Length; i++)
        {
            // The slot is picked by the GameObject's name, so member index 0 goes to "NPCIcon1",
            // index 1 to "NPCIcon2" and so on. TapMenu then places that character id there.
            party.TapChangeButton(new GameObject("NPCIcon" + (i + 1)));
            EngineHost.Run(30);
            party.TapMenu(members[i]);
            EngineHost.Run(30);
        }
        party.TapBackButton();
        // The first back tap only closes the edit. The wait ends once the back button's tween
        // stops, or fails after 300 frames.
        Assert.True(EngineHost.RunUntil(() => !party.BackButton.Tween.enabled, 300));
    }

    [Fact]
    public void ADeckFilledOnThePartyScreenIsSentOnLeaving()
    {
        UserRecord u = Party();
        GoePartyScene party = PartyScreen();
        Fill(party, 0, 2, 3, 4, 1);
        // The client deck keeps the order the members were placed in.
        Assert.Equal(new[] { 2, 3, 4, 1 }, party.DeckInfo[0].NpcIDs);

        // This second back tap leaves the screen, which sends the decks. The record holds them as
        // JSON, so "npc_4":1 means character 1 sits in the fourth slot.
        party.TapBackButton();
        Assert.True(EngineHost.RunUntil(() => u.Decks.Contains("\"npc_4\":1"), 600));
        // The extra frames let the client apply the server's answer before its deck is read.
        EngineHost.Run(30);
        Assert.Contains("\"npc_1\":2", u.Decks);
        Assert.Contains("\"weapon\":10101", u.Decks);
        Assert.Equal(new[] { 2, 3, 4, 1 }, GoeUserStatusManager.Instance.GetDeckInfo(0).NpcIDs);
    }

    [Fact]
    public void ADeckSlotIsOpenedForATicket()
    {
        UserRecord u = Party(tickets: 1);
        GoePartyScene party = PartyScreen();
        // The second deck starts locked because only one deck is open.
        GoePartyDeck second = party.DeckOffset.GetComponentsInChildren<GoePartyDeck>()[1];
        Assert.True(second.LockRoot.activeSelf);

        // The update button raises a confirmation, and OK spends the ticket. The wait ends when
        // the record shows two decks.
        party.TapDeckUpdateButton();
        EngineHost.Run(20);
        party.TapOKButton();
        Assert.True(EngineHost.RunUntil(() => u.DeckNum == 2, 600));
        EngineHost.Run(10);
        Assert.Equal(0, u.ChargedTicket);
        Assert.Equal(2, GoeDynamicStatusManager.Instance.OpenDeckNum);
        // The ticket count drops from 1 to 0 on both the record and the client.
        Assert.Equal(0, GoeUserStatusManager.Instance.getTicket(true));
        Assert.False(second.LockRoot.activeSelf);
    }

    [Fact]
    public void ADeckNotFullCannotBeTheOneInUse()
    {
        Party();
        GoePartyScene party = PartyScreen();
        // Deck 1 gets only two members, so two of its slots stay empty.
        Fill(party, 1, 2, 3);
        party.TapSelectDeck(1);
        Assert.True(DialogUp);
        // Choosing the deck is refused: a dialog shows, and the deck's select mark stays off.
        Assert.False(party.DeckOffset.GetComponentsInChildren<GoePartyDeck>()[1].SelectMark.enabled);
    }

    // --- companion level-up, weapon and +1

    // The companion screen with the parts its code looks up, after its start.
    static BriterenNPCUpgradeEquipScene CompanionScreen()
    {
        ItemIcons();
        Widgets(GoeSceneManager.Instance);
        Avatars();
        BattleWorld.ManagerWithCameras();
        Build<GoeCharaIconPoolManager>(p => p.CharaIconPrefab = Prefab<BriterenCharaIcon>(i => i.ButtonHoldPress = Part<BriterenCasinoButtonHoldPress>(i)));
        BriterenNPCUpgradeEquipScene scene = Build<BriterenNPCUpgradeEquipScene>(s =>
        {
            s.WindowBase = Part<BriterenWindowBase>(s);
            s.Range = Part<GoeRangeSpecification>(s);
            s.ScrollBarController = Part<GoeScrollBarController>(s);
            s.BackButtonScr = Part<GoeBackButton>(s);
            s.HelpButton = Part<GoeHelpButton>(s);
            s.SupporterTicker = Part<GoeItemEquipUpgradeSupporterTicker>(s);
            s.ma = Mask(s);
            s.Transma = Mask(s);
            s.UpgradeFrame = Part<BriterenNPCUpgradeFrame>(s, f =>
            {
                // The frame and the equip-change part point back to the scene they belong to.
                f.Parent = s;
                f.StatusPopupScr = Part<GoeStatusPopup>(f);
                f.MaxLevelUpConfirmationDialog = Part<GoeMaxLevelUpConfirmationDialog>(f);
            });
            s.NPCEquipChange = Part<GoeNPCEquipChange>(s, c =>
            {
                c.Parent = s;
                c.Mine = c;
                c.Range = Part<GoeRangeSpecification>(c);
                c.cIcon = Part<NorvaLixRouletteIcon>(c);
                c.RemoveIconScr = Part<BriterenNPCRemoveIcon>(c);
                // A tap: released within 0.23 s and 20 points of its press (the screen's settings).
                c.tapApprovalTime = 0.23f;
                c.tapApprovalDistance = 20f;
                c.ItemConfirmationDialog = Part<BriterenNPCItemConfirmationDialog>(c, d => d.NPCEquipChange = c);
            });
        });
        scene.SceneInit();
        EngineHost.Run(30);
        return scene;
    }

    /// <summary>
    /// Gold starts at 3000. Two level-ups cost 50 + 100 = 150, giving 2850, or 40 + 80 = 120 with
    /// the 20% cost-off, giving 2880.
    /// </summary>
    [Theory]
    [InlineData(0, 2850)]
    [InlineData(20, 2880)]
    public void ACompanionLevelledUpOnItsScreenIsSentOnLeaving(int costOffGM, int goldAfter)
    {
        UserRecord u = Party();
        u.Level = 5;
        // Loads the start data onto the client before the screen opens.
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
        // Sets the GM cost-off for member level-ups to the case's value.
        GoeDynamicStatusManager.Instance.SetUpGradeOffStatus(new Hashtable { { "member_gm", costOffGM } });
        BriterenNPCUpgradeEquipScene scene = CompanionScreen();

        // Character 2 from level 1 to 3, for levelups' npc_gold at 1 and 2: 50 + 100, less the GM cost-off (20%: 40 + 80).
        scene.TapListButton(2);
        EngineHost.Run(30);
        // LVUPButtonTap takes the list position, not the character id.
        int index = scene.GetListIndex(2);
        scene.LVUPButtonTap(index, false);
        scene.LVUPButtonTap(index, false);
        // Gold is still 3000 after both taps, so the level-ups have not yet been sent.
        Assert.Equal(3000, u.Gold);
        scene.TapTopBackButton();
        EngineHost.Run(30);
        // Two back taps, with frames between them, are needed to leave the screen. Leaving sends
        // the level-ups.
        scene.TapTopBackButton();
        Assert.True(EngineHost.RunUntil(() => u.Gold == goldAfter, 600));
        EngineHost.Run(10);
        // The server and the client both show level 3 and the same gold.
        Assert.Equal(3, u.ItemLevels[2]);
        Assert.Equal(3, GoeUserStatusManager.Instance.GetItemInfo(2).itemLevel);
        Assert.Equal(goldAfter, GoeUserStatusManager.Instance.GetGold());
    }

    [Fact]
    public void ACompanionCannotPassThePlayersLevelByMoreThanTheLimit()
    {
        // Player level 1, limit 10: a companion at level 10 may still go up one, at 11 no more.
        UserRecord u = Party();
        u.ItemLevels[2] = 10;
        u.ItemLevels[3] = 11;
        Assert.Equal(ErrorCode.s_OK, Call(cb => GalreBexVariable.Instance.GetStartGameData(cb)));
        BriterenNPCUpgradeEquipScene scene = CompanionScreen();
        // Character 3 at 11 is refused with a dialog, which OK closes.
        scene.LVUPButtonTap(scene.GetListIndex(3), false);
        Assert.True(DialogUp);
        Press("OK");
        // Character 2 at 10 may go up once without a dialog. The second tap, now at 11, is
        // refused.
        scene.LVUPButtonTap(scene.GetListIndex(2), false);
        Assert.False(DialogUp);
        scene.LVUPButtonTap(scene.GetListIndex(2), false);
        Assert.True(DialogUp);
        Press("OK");

        scene.TapSceneBackButton();
        Assert.True(EngineHost.RunUntil(() => u.ItemLevels[2] == 11, 600));
        Assert.Equal(11, u.ItemLevels[3]);
        // Only the one level-up from 10 to 11 was sent: 3000 − 500 = 2500.
        Assert.Equal(2500, u.Gold);
    }

    // Another screen opens a companion's weapon change; below the level it needs the error shows
    // and the screen stays on the companion's level-up, taking input after the fade.
    [Fact]
    public void AWeaponChangeOpenedFromElsewhereBelowItsLevelStaysOnTheLevelUp()
    {
        Party();
        // These settings make the screen open as if another screen had asked for character
        // category 2's weapon change. The characters from Party are still at level 1.
        GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.MEMBER_UPGRADE;
        GoeDynamicStatusManager.Instance.MixedItemCategory = 2;
        BriterenNPCUpgradeEquipScene scene = CompanionScreen();
        // The level error shows at start. OK closes it, and 60 frames let the fade end.
        Assert.True(DialogUp);
        Press("OK");
        EngineHost.Run(60);
        Assert.Equal(BriterenNPCUpgradeEquipScene.SCENE_TYPE.LVUP, scene.SceneType);
        Assert.False(scene.EquipPanel.enabled);
        // The screen is not waiting on its back effect, so it takes input.
        Assert.False(scene.GetWaitBackEffect());
    }

    // The +1 screen with the parts its code looks up, after its start.
    static GoeMemberPlusOneScene PlusOneScreen()
    {
        ItemIcons();
        CharaIcons();
        Build<GoeNPCUpgradeEquipMenuPoolManager>(p =>
            p.NPCUpgradeEquipMenuPrefab = Prefab<BriterenNPCUpgradeEquipMenu>(m => m.Icon = Part<NorvaLixRouletteIcon>(m)));
        Build<GoeCharacterHelpItemPoolManager>(p => p.HelpItemPrefab = Prefab<GoeCharacterHelpItem>());
        GoeMemberPlusOneScene scene = Build<GoeMemberPlusOneScene>(s =>
        {
            s.ItemRange = Part<GoeRangeSpecification>(s);
            s.ItemScrollBarController = Part<GoeScrollBarController>(s);
            s.NPCRange = Part<GoeRangeSpecification>(s);
            s.NPCScrollBarController = Part<GoeScrollBarController>(s);
            s.Mask = Mask(s);
            // Each list part points back to the +1 scene.
            s.ItemIconListMove = Part<GoeItemIconListMove>(s, l => l.MemberPlusOne = s);
            s.MemberListMove = Part<GoeMemberListMove>(s, l => l.MemberPlusOne = s);
            s.MemberListPopUp = Part<GoeMemberListPopUp>(s, l => l.MemberPlusOne = s);
        });
        scene.SceneInit();
        EngineHost.Run(30);
        return scene;
    }

    [Fact]
    public void APlusOneItemGivesItsCompanionACopyMore()
    {
        UserRecord u = Party();
        // Two copies of the +1 item, so one should remain after use.
        Give(u, 2570002, 2);
        GoeMemberPlusOneScene scene = PlusOneScreen();

        // Single also checks that exactly one item icon is listed.
        GoeItemIcon item = scene.ItemIconListRoot.GetComponentsInChildren<GoeItemIcon>().Single();
        Assert.Equal(2570002, item.iconId);
        // The item shows its line's companions; the player closes that and taps his companion on the list.
        Tap(item);
        scene.MemberListPopUp.TapCloseButton();
        EngineHost.Run(30);
        // SendMessage calls the menu's TapNpcIcon by name, as a tap would.
        scene.MemberListMove.ListRoot.GetComponentInChildren<BriterenNPCUpgradeEquipMenu>().SendMessage("TapNpcIcon");
        // The plus button sends at once; no leaving is needed. The wait ends when character 2's
        // count goes from 1 to 2.
        scene.TapPlusButton();
        Assert.True(EngineHost.RunUntil(() => u.Items[2] == 2, 600));
        EngineHost.Run(10);
        // Using the item drops its count from 2 to 1, on both the record and the client.
        Assert.Equal(1, u.Items[2570002]);
        Assert.Equal(2, GoeUserStatusManager.Instance.GetItemInfo(2).itemNum);
        Assert.Equal(1, GoeUserStatusManager.Instance.GetItemInfo(2570002).itemNum);
    }

    [Fact]
    public void ACompanionsNewWeaponIsSentOnLeaving()
    {
        // Character 2 at level 60 may hold its category 2's 10201 (rank 1).
        UserRecord u = Party();
        // Character 2 at level 60, owning weapon 10201.
        u.ItemLevels[2] = 60;
        Give(u, 10201, 1);
        BriterenNPCUpgradeEquipScene scene = CompanionScreen();
        scene.TapListButton(2);
        EngineHost.Run(30);
        // Opening the equip change puts the scene in EQUIP mode.
        scene.TapEquipChangeButton();
        EngineHost.Run(30);
        Assert.Equal(BriterenNPCUpgradeEquipScene.SCENE_TYPE.EQUIP, scene.SceneType);

        GoeItemIcon weapon = scene.NPCEquipChange.Range.GetComponentsInChildren<GoeItemIcon>().Single(i => i.iconId == 10201);
        Tap(weapon);
        // Equipping from the confirmation returns the scene to LVUP. The weapon is still not on
        // the record.
        scene.NPCEquipChange.ItemConfirmationDialog.TapEquipButton();
        EngineHost.Run(30);
        Assert.Equal(BriterenNPCUpgradeEquipScene.SCENE_TYPE.LVUP, scene.SceneType);
        Assert.Empty(u.NpcWeapons);
        scene.TapTopBackButton();
        EngineHost.Run(30);
        // Leaving the screen with two back taps sends the weapon. The wait ends once the record
        // holds a weapon for character 2.
        scene.TapTopBackButton();
        Assert.True(EngineHost.RunUntil(() => u.NpcWeapons.ContainsKey(2), 600));
        EngineHost.Run(10);
        Assert.Equal(10201, u.NpcWeapons[2]);
        // The client's weapon info for character 2 matches the record.
        Assert.Equal(10201, GoeUserStatusManager.Instance.GetNPCWeaponInfo(2).Weapon);
    }
}
