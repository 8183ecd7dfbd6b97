using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Shops and money, as the start plays them: buying (J18), selling (J19), the bank and the estate agent (J20),
/// museum donations (J21), coin purchases (J22). The jobs share one town: a new mayor, the tour over, each test leaving
/// the mayor outside and free to walk. The shops keep their hours: at night the game's own clock advance (its debug
/// menu's) moves the day on to their opening. What play hands over (a deed, a bug, coins) is given by the game's own
/// methods that give it in play.
/// </summary>
public class ShopTests : IClassFixture<ShopTests.Town>
{
    /// <summary>A new mayor in town, the tour over, the shops open.</summary>
    public class Town : IDisposable
    {
        public readonly TestWorld World = new TestWorld();
        /// <summary>
        /// Field initialisers run before the constructor, so the town is playing when its clock is
        /// advanced.
        /// </summary>
        public PlayerBehaviourScript Pbs = TownTests.StartPlaying();

        public Town()
        {
            // Each advance moves the day on through the debug menu's step until the shops are
            // open.
            while (!Pbs.isStoreOpen())
                Pbs.timeAdvance();
        }

        public void Dispose() { World.Dispose(); }
    }

    // the taps: the store's carousel item and its close button (the tent's store stands lower), a popup's Confirm, a menu's
    // exit; the side panel (selling, donating): where an icon is dropped, its Sell and Donate, a buy-back box and its Buy,
    // its close button
    const string TapItem = "tap 512 312", CloseStore = "tap 805 633", CloseTentStore = "tap 805 554", Confirm = "tap 352 242", ExitMenu = "tap 850 620";
    const string Sell = "tap 860 300", Donate = "tap 860 246", BuyBackBox = "tap 860 160", BuyBack = "tap 860 355", ClosePanel = "tap 960 530";

    readonly Town town;
    readonly TestWorld world;
    PlayerBehaviourScript pbs;

    public ShopTests(Town town)
    {
        this.town = town;
        world = town.World;
        pbs = town.Pbs;
        // The fixture keeps one log for all the tests; cleared here, Logged sees only this test's
        // lines.
        world.Log.Clear();
        // A tutorial left open by the last test would catch this test's first taps.
        TownTests.CloseTutorial(pbs);
    }

    /// <summary>Taps a door and waits until the player is inside.</summary>
    void Enter(string door)
    {
        TownTests.TapOn(pbs, GameObject.Find(door));
        TownTests.RunUntil(() => pbs.isInside && pbs.playerEntersHousePhase == 0, 60 * 60);
    }

    /// <summary>Taps "Exit" and waits until the player has left the room.</summary>
    void Leave()
    {
        Program.Step("tapon Exit");
        TownTests.RunUntil(() => !pbs.isInside && pbs.playerEntersHousePhase == 0, 60 * 30);
        TownTests.CloseTutorial(pbs);
    }

    /// <summary>Waits for the character to start talking, then taps the talk through (and what it opens slides in).</summary>
    void Talk()
    {
        TownTests.RunUntil(() => pbs.speechDialogOn, 60 * 10);
        // Up to 30 taps, 1.5 s apart; the talk ends when its dialog closes.
        for (int taps = 0; pbs.speechDialogOn; taps++)
        {
            Assert.True(taps < 30, "the talk does not end");
            Program.Step("tap 512 400");
            Program.Step("seconds 1.5");
        }
        Program.Step("seconds 2");
    }

    void TalkTo(NPCControl character)
    {
        TownTests.TapOn(pbs, character.gameObject);
        Talk();
    }

    /// <summary>The screen point of an item's icon in the HUD's bar: "X Y".</summary>
    string IconOf(HUDControl.UIObjectID id, int type)
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        // The icons' ids and textures are private fields of HUDControl, read through reflection.
        // First throws if no icon in the bar has that id and type.
        var ids = (int[])typeof(HUDControl).GetField("uiIconID", flags).GetValue(pbs.hudcontrol);
        var icons = (GUITexture[])typeof(HUDControl).GetField("uiIcons", flags).GetValue(pbs.hudcontrol);
        return CentreOf(icons[Enumerable.Range(0, ids.Length).First(i => ids[i] == (int)id && pbs.hudcontrol.uiIconTypeID[i] == type)]);
    }

    /// <summary>The screen point of a GUI texture's centre: "X Y".</summary>
    static string CentreOf(GUITexture texture)
    {
        Rect rect = texture.pixelInset;
        // Invariant so the numbers never get a comma. The centre is rounded, not truncated: x 100
        // and width 51 gives 125.5, written as "126".
        return FormattableString.Invariant($"{rect.x + rect.width / 2:0} {rect.y + rect.height / 2:0}");
    }

    /// <summary>Drags an item of the HUD's bar to the side panel (selling or donating).</summary>
    void DragToPanel(HUDControl.UIObjectID id, int type)
    {
        // 860 400 is where the side panel takes a dropped icon.
        Program.Step("drag " + IconOf(id, type) + " 860 400 20");
        Program.Step("seconds 0.5");
    }

    /// <summary>Taps the carousel's item and confirms the popup; returns the coins it cost.</summary>
    int Buy()
    {
        int coins = pbs.hudcontrol.coins;
        Program.Step(TapItem);
        Program.Step("seconds 0.5");
        Assert.Contains("Buy the ", Screen());
        Program.Step(Confirm);
        Program.Step("seconds 0.5");
        // The coins before less the coins after; 0 if nothing was bought.
        return coins - pbs.hudcontrol.coins;
    }

    string Screen()
    {
        return string.Join(" | ", GUI.labelsThisFrame);
    }

    [Fact]
    public void J18_J19_AtTheGeneralStoreOscarBuysAndFelixSells()
    {
        // Spends every coin, so the first item is refused.
        pbs.hudcontrol.spendCoins(pbs.hudcontrol.coins);	// a mayor without coins
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEED, 0);	// as Mrs Mottershead hands it over
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.BUG, 0);	// as the net catches it
        StoreInteractionControl store = pbs.storeInteractionControl;

        // Felix welcomes the mayor, and his store opens; without coins, an item is refused, and the coins menu offered
        Enter("Store");
        Talk();
        Assert.True(pbs.townFeatureUI.townStoreUIOn);
        Assert.StartsWith("Welcome to the store!", pbs.townFeatureUI.featureDescription.text);
        Program.Step(TapItem);
        // The refusal shows at once; the coins menu opens only after it.
        Program.Step("frames 2");
        Assert.Contains("You can't afford this item!", Screen());
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.COINS_MENU, 60 * 5);
        Program.Step("seconds 1");
        Program.Step(ExitMenu);
        Program.Step("seconds 2");

        // Oscar buys: a deed he refuses, the bug for 25 coins; and he sells it back
        TalkTo(store.storeBuyer);
        Assert.True(store.sellOpen);
        Assert.Equal("Drag Item\nTo Sell\nHERE", store.sellText.text);
        DragToPanel(HUDControl.UIObjectID.DEED, 0);
        Assert.Equal("You can't sell\nthis item!", store.sellOnlyText.text);
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.DEED, 0));
        Program.Step("seconds 2");
        DragToPanel(HUDControl.UIObjectID.BUG, 0);
        Assert.Equal("Sell this item\nfor 25 coins?", store.sellOnlyText.text);
        Program.Step(Sell);
        // 0 coins before the sale, so 25 after.
        Assert.Equal(25, pbs.hudcontrol.coins);
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.BUG, 0));
        Assert.NotNull(PreviewLabs.PlayerPrefs.GetString("SoldItems"));
        Program.Step(BuyBackBox);
        Program.Step("frames 2");
        Assert.Equal("Buy back this item\nfor 25 coins?", store.sellOnlyText.text);
        Program.Step(BuyBack);
        Assert.Equal(0, pbs.hudcontrol.coins);
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.BUG, 0));
        Program.Step(ClosePanel);
        Program.Step("seconds 2");

        // with coins, Felix sells: the tools box, a lottery ticket; the carousel swiped on to the Silver Axe
        pbs.hudcontrol.addToCoins(310);	// as the mayor's salary pays
        TalkTo(store.storeSeller);
        Program.Step("tap 403 525");
        Program.Step("seconds 1");
        Program.Step(TapItem);
        Program.Step("seconds 1");
        Assert.Contains("Buy the Lottery Ticket?", Screen());
        Program.Step(Confirm);
        Program.Step("seconds 1");
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("HASLOTTERYTICKET"));
        Assert.Equal(300, pbs.hudcontrol.coins);
        // A swipe of 200 px to the left in 10 steps turns the carousel on to the next item.
        Program.Step("drag 700 312 500 312 10");
        Program.Step("seconds 2");
        Program.Step(TapItem);
        Program.Step("seconds 1");
        Assert.Contains("Buy the Silver Axe?", Screen());
        Program.Step(Confirm);
        Program.Step("seconds 1");
        Assert.Equal(0, pbs.hudcontrol.coins);
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 16));
        Assert.True(world.Logged("Swrve: event VT.ECONOMY.BUY_TOOL {itemId=Silver Axe}"));
        Program.Step(CloseStore);
        Program.Step("seconds 2");
        Leave();
    }

    [Fact]
    public void J18_AtTheClothesStoreVictorSellsAndTheMayorTriesClothesOnAndATravellerSellsInHisTent()
    {
        pbs.hudcontrol.addToCoins(5000);	// as the mayor's salary pays
        TownFeatureUI store = pbs.townFeatureUI;
        CharacterGeneration hudBody = pbs.hudcontrol.playerBodyHUD;

        // Victor welcomes the mayor, and his clothes store opens
        Enter("Clothes Store");
        Talk();
        Assert.True(store.clothesStoreOn && store.townStoreUIOn);

        // an item is tried on (Try): the mayor's figure in the HUD wears it
        if (!store.tryButton.gameObject.activeSelf)	// a mayoress tries on from the second box
        {
            Program.Step("tap " + CentreOf(store.categoryBox[1]));
            Program.Step("seconds 0.5");
        }
        int[] worn = { hudBody.randomTop, hudBody.randomBottom, hudBody.randomSuit };
        Program.Step("tap " + CentreOf(store.tryButton));
        Program.Step("frames 2");
        Assert.True(world.Logged("TRY THIS!!"));
        // The HUD figure's top, bottom or suit changes when the item is tried on.
        Assert.NotEqual(worn, new[] { hudBody.randomTop, hudBody.randomBottom, hudBody.randomSuit });

        // and bought
        Assert.True(Buy() > 0);
        Assert.True(world.Logged("Swrve: event VT.ECONOMY.BUY_CLOTHING"));
        Program.Step(CloseStore);
        Program.Step("seconds 1");
        Leave();

        // a traveller pitches his tent (the debug menu's knob, until the flea market's comes); he talks, his store opens,
        // and a piece of furniture is bought: the tap on it is not one on him, so he does not talk again
        do
            pbs.testForNewTraveller(true);
        while (pbs.tentControl.currentTrader != 3);
        Enter("Tent Door");
        Talk();
        Assert.True(store.townStoreUIOn);
        Assert.True(Buy() > 0);
        Assert.False(pbs.speechDialogOn);
        string bought = world.Log.Last(line => line.StartsWith("Swrve: event VT.ECONOMY.BUY_FURNITURE"));
        // The event ends like "{itemId=12}": split on '=' and '}', element 1 is "12".
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.FURNITURE, int.Parse(bought.Split('=', '}')[1])));
        Program.Step(CloseTentStore);
        Program.Step("seconds 1");
        Leave();
    }

    [Fact]
    public void J20_TheBankTellerShowsTheBalanceAndTheEstateAgentUpgradesTheHouse()
    {
        pbs.hudcontrol.addToCoins(1000);	// as the mayor's salary pays
        BankInteractionControl bank = pbs.bankInteractionControl;
        MenuControl menu = pbs.menuControl;

        // Flora welcomes the mayor, and shows the balance and its interest
        Enter("Bank");
        Talk();
        Assert.Equal(MenuControl.Menus.BANK_BALANCE_MENU, menu.getOpenMenu());
        // Truncated, as the menu shows it: 1000 coins at an interestValue of 0.05 gives 7.14, so
        // 7.
        int coins = pbs.hudcontrol.coins, interest = (int)(coins * pbs.interestValue / 7f);
        Assert.True(interest > 0);
        Assert.Equal("" + coins, menu.bankBalance1a.text);
        Assert.Equal("" + interest, menu.bankBalance3a.text);
        Assert.Equal("" + (coins + interest), menu.bankBalance4a.text);
        Program.Step(ExitMenu);
        Program.Step("seconds 2");

        // Arthur has nothing for a mayor without a house
        TalkTo(bank.realEstateAgent);
        Assert.Equal(pbs.dialogControl.dt.needToBuildHouse2, pbs.townFeatureUI.featureDescription.text);
        Program.Step(CloseStore);
        Program.Step("seconds 2");
        Leave();

        // a house built from a deed (as J25) where the ghost first stands, complete by the next opening hours
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEED, 0);	// as Mrs Mottershead hands it over
        Program.Step("seconds 1");
        Program.Step("tap " + IconOf(HUDControl.UIObjectID.DEED, 0));
        Program.Step("seconds 1");
        // Places the house where its ghost first stands.
        Program.Step("tap 154 573");
        Program.Step("seconds 3");
        Assert.True(pbs.tfc.getPlayerHousePlot() >= 0);
        // Advances at least once, even with the store open, so the next opening hours come and the
        // house is complete.
        do
            pbs.timeAdvance();
        while (!pbs.isStoreOpen());
        TownTests.RunUntil(() => world.Logged("Construction Complete"), 60 * 20);
        TownTests.RunUntil(() => !pbs.cutsceneOn, 60 * 30);
        TownTests.CloseTutorial(pbs);

        // Arthur upgrades it: a larger living room, bought; the house is rebuilt, its end notified
        Enter("Bank");
        TalkTo(bank.realEstateAgent);
        Assert.Contains("a larger living room!", pbs.townFeatureUI.featureDescription.text);
        coins = pbs.hudcontrol.coins;
        Program.Step(TapItem);
        Program.Step("seconds 1");
        Program.Step(Confirm);
        Program.Step("seconds 1");
        Assert.Equal(1, PreviewLabs.PlayerPrefs.GetInt("RoomUpgrade"));
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("HouseRebuild"));
        Assert.False(pbs.tfc.getPlayerHouseComplete());
        // The upgrade costs 500 coins.
        Assert.Equal(coins - 500, pbs.hudcontrol.coins);
        Assert.True(world.Logged("VT: Set Notification Your upgraded house is complete!"));
        Assert.True(world.Logged("VT.BUILDING.START_UPGRADE"));
        Program.Step(CloseStore);
        Program.Step("seconds 2");
        Leave();
    }

    [Fact]
    public void J21_TheCuratorTakesABugForTheMuseumAndItsGalleryShowsIt()
    {
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.BUG, 1);	// as the net catches it
        MuseumCollections museum = pbs.museumCollections;
        string bug = pbs.aic.getCritterName(1);

        // the curator welcomes the mayor and asks for exhibits; the bug donated, he thanks with its trivia
        Enter("Museum Door");
        Talk();
        Assert.Equal("Drag Item\nTo Donate\nHERE", pbs.hudcontrol.donateText.text);
        DragToPanel(HUDControl.UIObjectID.BUG, 1);
        Program.Step(Donate);
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.BUG, 1));
        Assert.True(museum.bugAlreadyDonated(1));
        Assert.True(world.Logged("VT.COLLECTIONS.USE_INSECT"));
        Talk();
        Assert.Contains(bug, string.Concat(pbs.dialogControl.otherDialog).Replace("\n", ""));

        // a second of the same bug is refused
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.BUG, 1);
        Program.Step("seconds 1");
        DragToPanel(HUDControl.UIObjectID.BUG, 1);
        Assert.Equal("The museum\nalready has\nthis bug!", pbs.hudcontrol.donateOnlyText.text);
        Program.Step(ClosePanel);
        Program.Step("seconds 2");

        // in the bug gallery the bug is in its jar; a tap on its stand zooms to it and names it, a second tap zooms back
        TownTests.TapOn(pbs, GameObject.Find("Bug Collection"));
        TownTests.RunUntil(() => pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_BUGS && pbs.playerEntersHousePhase == 0, 60 * 30);
        // The only jar holding a bug is the first with a bug in it.
        int jar = Array.FindIndex(museum.bugs, b => b != null);
        Assert.True(Vector3.Distance(museum.bugjars[jar].transform.position, museum.bugs[jar].transform.position) < 1f);
        // The stand is 2 units below its jar; tapping the stand zooms to the bug.
        Vector3 stand = pbs.maincamera.WorldToScreenPoint(museum.bugjars[jar].transform.position + new Vector3(0, -2, 0));
        Program.Step(FormattableString.Invariant($"tap {stand.x:0} {stand.y:0}"));
        Assert.True(pbs.zoomCamera);
        Assert.Equal(bug, museum.objectIDText.text);
        Program.Step("tapon Exit");
        Assert.False(pbs.zoomCamera);
        Program.Step("seconds 1");
        Program.Step("tapon Exit");
        TownTests.RunUntil(() => pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY && pbs.playerEntersHousePhase == 0, 60 * 30);
        Leave();

        // the collections come back with the next start
        pbs.bigSaveAll();
        EngineLoop.Reset();
        // The fixture's reference is replaced, so later tests play the new start.
        town.Pbs = pbs = TownTests.StartLoaded();
        TownTests.CloseTutorial(pbs);
        Assert.True(pbs.museumCollections.bugAlreadyDonated(1));
    }

    [Fact]
    public void J22_CoinsAreBoughtOnlyWhenTheStorePaysAndThereIsNothingToRestore()
    {
        int coins = pbs.hudcontrol.coins;

        // the coins menu lists the store's products with their prices
        Program.Step("tap 100 735");
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.COINS_MENU, 60 * 5);
        Program.Step("seconds 1");
        Assert.Contains("Handful of Coins", Screen());
        Assert.Contains("$0.99", Screen());

        // a row and Confirm: the store stand-in answers unpaid, and nothing is granted
        Program.Step("tap 282 520");
        Program.Step("seconds 1");
        Assert.Contains("Buy 1000 coins?", Screen());
        Program.Step(Confirm);
        Program.Step("seconds 1");
        Assert.True(world.Logged("VT: IAP vt.coins.1000 not bought: Cancelled"));
        Assert.Equal(coins, pbs.hudcontrol.coins);

        // Restore asks the store, which has no paid purchase to give back
        Program.Step("tap 940 395");
        Program.Step("frames 2");
        Assert.Contains("We're checking your previous purchases.", Screen());
        // 11 seconds for the store to answer the restore.
        Program.Step("seconds 11");
        Assert.Contains("No previous purchases found!", Screen());
        Assert.False(PreviewLabs.PlayerPrefs.GetBool("LuckyCharm") || PreviewLabs.PlayerPrefs.GetBool("Broker"));
        Program.Step("seconds 3");
        Program.Step(ExitMenu);
        Program.Step("seconds 2");
    }
}
