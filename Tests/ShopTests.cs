using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 12, shops and money, as the start plays them: buying (J18), selling (J19), the bank and the estate agent (J20),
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
        public PlayerBehaviourScript Pbs = TownTests.StartPlaying();

        public Town()
        {
            while (!Pbs.isStoreOpen())
                Pbs.timeAdvance();
        }

        public void Dispose() { World.Dispose(); }
    }

    // the taps: the store's carousel item and its close button, a popup's Confirm, a menu's exit; the side panel (selling,
    // donating): where an icon is dropped, its Sell and Donate, a buy-back box and its Buy, its close button
    const string TapItem = "tap 512 312", CloseStore = "tap 805 633", Confirm = "tap 352 242", ExitMenu = "tap 850 620";
    const string Sell = "tap 860 300", Donate = "tap 860 246", BuyBackBox = "tap 860 160", BuyBack = "tap 860 355", ClosePanel = "tap 960 530";

    readonly TestWorld world;
    readonly PlayerBehaviourScript pbs;

    public ShopTests(Town town)
    {
        world = town.World;
        pbs = town.Pbs;
        world.Log.Clear();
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
        TownTests.RunUntil(() => pbs.playerEntersHousePhase == 0, 60 * 30);
        TownTests.CloseTutorial(pbs);
    }

    /// <summary>Waits for the character to start talking, then taps the talk through (and what it opens slides in).</summary>
    void Talk()
    {
        TownTests.RunUntil(() => pbs.speechDialogOn, 60 * 10);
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

    /// <summary>Drags an item of the HUD's bar to the side panel (selling or donating).</summary>
    void DragToPanel(HUDControl.UIObjectID id, int type)
    {
        var ids = (int[])typeof(HUDControl).GetField("uiIconID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(pbs.hudcontrol);
        var icons = (GUITexture[])typeof(HUDControl).GetField("uiIcons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(pbs.hudcontrol);
        int i = Enumerable.Range(0, ids.Length).First(n => ids[n] == (int)id && pbs.hudcontrol.uiIconTypeID[n] == type);
        Rect icon = icons[i].pixelInset;
        Program.Step(FormattableString.Invariant($"drag {icon.x + icon.width / 2:0} {icon.y + icon.height / 2:0} 860 400 20"));
        Program.Step("seconds 0.5");
    }

    string Screen()
    {
        return string.Join(" | ", GUI.labelsThisFrame);
    }

    [Fact]
    public void J18_J19_AtTheGeneralStoreOscarBuysAndFelixSells()
    {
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
}
