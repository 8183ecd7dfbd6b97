using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// As the start plays it: walking and the camera (J5), entering and leaving the buildings (J6), the
/// inventory and the storage chest (J17), decorating the house (J31). The jobs share one town (a second start goes on
/// in it): each begins with the mayor outside and free to walk.
/// </summary>
public class WalkAndHouseTests : IClassFixture<PlayingTown>
{
    readonly PlayingTown town;
    readonly TestWorld world;
    PlayerBehaviourScript pbs;

    public WalkAndHouseTests(PlayingTown town)
    {
        this.town = town;
        world = town.World;
        pbs = town.Pbs;
        world.Log.Clear();
        TownTests.CloseTutorial(pbs);
        if (pbs.isInside)
            Leave();
    }

    bool Idle()
    {
        return pbs.playerOPC.playerAnimationType == ObjectPathController.animationType.IDLE;
    }

    void Tap(Vector3 screenPoint)
    {
        Program.Step(FormattableString.Invariant($"tap {screenPoint.x:0} {screenPoint.y:0}"));
    }

    void TapOn(GameObject target)
    {
        TownTests.TapOn(pbs, target);
    }

    /// <summary>Taps a door and waits until the player is inside the room it leads to, then taps any talk through.</summary>
    void Enter(GameObject door, PlayerBehaviourScript.ROOMIDS room)
    {
        TapOn(door);
        TownTests.RunUntil(() => pbs.isInside && pbs.insideRoomID == room && pbs.playerEntersHousePhase == 0, 60 * 60);
        TownTests.TalkThrough(pbs);
        TownTests.CloseDonatePanel(pbs);
    }

    /// <summary>Taps "Exit" and waits until the player has left the room.</summary>
    void Leave()
    {
        Program.Step("tapon Exit");
        Assert.True(pbs.playerEntersHousePhase > 0);
        TownTests.RunUntil(() => pbs.playerEntersHousePhase == 0, 60 * 30);
    }

    /// <summary>The screen point of an item's icon in the HUD's inventory.</summary>
    Vector3 IconOf(HUDControl.UIObjectID item, int type)
    {
        GUITexture[] icons = (GUITexture[])typeof(HUDControl).GetField("uiIcons", NonPublic).GetValue(pbs.hudcontrol);
        int[] ids = (int[])typeof(HUDControl).GetField("uiIconID", NonPublic).GetValue(pbs.hudcontrol);
        int i = Array.FindIndex(ids, id => id == (int)item);
        while (icons[i] == null || pbs.hudcontrol.uiIconTypeID[i] != type)
            i = Array.FindIndex(ids, i + 1, id => id == (int)item);
        float[] x = (float[])typeof(HUDControl).GetField("iconsPosX", NonPublic).GetValue(pbs.hudcontrol);
        float[] y = (float[])typeof(HUDControl).GetField("iconsPosY", NonPublic).GetValue(pbs.hudcontrol);
        return new Vector3(x[i] + 38, y[i] + 38, 0);
    }

    const System.Reflection.BindingFlags NonPublic = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    void Drag(Vector3 from, Vector3 to)
    {
        Program.Step(FormattableString.Invariant($"drag {from.x:0} {from.y:0} {to.x:0} {to.y:0} 20"));
        Program.Step("seconds 1");
    }

    /// <summary>The mayor's house, as the deed gives it (J25): placed on a plot, then built eight hours later (the
    /// game's time advance); then the mayor goes in by its front door.</summary>
    void EnterHome()
    {
        if (pbs.tfc.getPlayerHousePos() == Vector3.zero)
        {
            pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEED, 0);	// as Mrs Mottershead hands it over
            Program.Step("seconds 1");
            Tap(IconOf(HUDControl.UIObjectID.DEED, 0));
            Program.Step("seconds 1");
            Program.Step("tap 154 573");
            Program.Step("seconds 3");
            pbs.timeAdvance();
            TownTests.RunUntil(() => world.Logged("Construction Complete"), 60 * 20);
            TownTests.RunUntil(() => !pbs.cutsceneOn, 60 * 30);
            TownTests.CloseTutorial(pbs);
        }
        Vector3 home = pbs.tfc.getPlayerHousePos();
        Enter(GameObject.FindGameObjectsWithTag("Door").Where(d => Vector3.Distance(d.transform.position, home) < 20f).OrderBy(d => d.transform.position.z).First(),
            PlayerBehaviourScript.ROOMIDS.ROOM);
    }

    /// <summary>An item bought in a store, dragged from the inventory into the room, where it stands.</summary>
    GameObject Furnish(int furniture, Vector3 screenPoint)
    {
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FURNITURE, furniture);	// as the store sells it
        Program.Step("seconds 1");
        Drag(IconOf(HUDControl.UIObjectID.FURNITURE, furniture), screenPoint);
        Assert.Contains("3," + furniture + ",", PreviewLabs.PlayerPrefs.GetString("PlayerRoom"));
        TownTests.TalkThrough(pbs);
        return GameObject.Find("Furniture" + furniture + "(Clone)");
    }

    /// <summary>The game saved, and started again on the same save folder and server.</summary>
    void StartAgain()
    {
        pbs.bigSaveAll();
        EngineLoop.Reset();
        town.Pbs = pbs = TownTests.StartLoaded();
        TownTests.CloseTutorial(pbs);
    }

    [Fact]
    public void J5_WalkRunDragAndPinch()
    {
        // a tap on the ground walks there: the green marker, the walk
        Vector3 start = pbs.player.transform.position;
        Tap(pbs.maincamera.WorldToScreenPoint(start + new Vector3(-12, 0, 0)));
        Assert.True(world.Logged("VT: mpw 5"));
        Program.Step("frames 20");
        Assert.True(pbs.greenMarker.activeSelf);
        Assert.True(pbs.playerOPC.cg.GetComponent<Animation>()["walk"].enabled);
        TownTests.RunUntil(Idle, 60 * 10);
        Assert.True(Vector3.Distance(pbs.player.transform.position, pbs.greenMarker.transform.position) < 2f);
        Assert.True(Vector3.Distance(pbs.player.transform.position, start) > 5f);
        TownTests.CloseTutorial(pbs);

        // a double tap runs
        Vector3 there = pbs.maincamera.WorldToScreenPoint(pbs.player.transform.position + new Vector3(12, 0, 0));
        Tap(there);
        Tap(there);
        Program.Step("frames 20");
        Assert.True(pbs.playerOPC.playershouldrun);
        Assert.True(pbs.playerOPC.cg.GetComponent<Animation>()["run"].enabled);
        TownTests.RunUntil(Idle, 60 * 10);
        TownTests.CloseTutorial(pbs);

        // a drag moves the map and the camera, and walks no one
        Vector3 camera = pbs.maincamera.transform.position, player = pbs.player.transform.position;
        Program.Step("drag 512 400 300 300 30");
        Program.Step("seconds 1");
        Assert.True(pbs.dragMap);
        Assert.True(pbs.maincamera.transform.position.x > camera.x + 2f);
        Assert.Equal(player, pbs.player.transform.position);

        // two fingers spread zoom in, and closed zoom out
        float height = pbs.maincamera.transform.position.y;
        Program.Step("pinch 512 400 100 500 10");
        Assert.True(pbs.maincamera.transform.position.y < height - 5f);
        Program.Step("pinch 512 400 500 100 10");
        Assert.Equal(height, pbs.maincamera.transform.position.y, 1f);
        Assert.Equal(player, pbs.player.transform.position);
    }

    [Fact]
    public void J6_EnterAndLeaveTheTownHallAndTheMuseumAndItsCollection()
    {
        // the town hall, where Mrs. Mottershead talks
        GameObject hallDoor = GameObject.Find("TownHall");
        Enter(hallDoor, PlayerBehaviourScript.ROOMIDS.TOWN_HALL);
        Assert.True(world.Logged("VT: insideRoom ID = TOWN_HALL"));
        Leave();
        Assert.False(pbs.isInside);
        Assert.True(Vector3.Distance(pbs.player.transform.position, hallDoor.transform.position) < 10f);
        TownTests.CloseTutorial(pbs);

        // the museum's lobby, where the curator talks; from there a collection, and back through the lobby
        GameObject museumDoor = GameObject.Find("Museum Door");
        Enter(museumDoor, PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY);
        Enter(GameObject.Find("Bug Collection"), PlayerBehaviourScript.ROOMIDS.MUSEUM_BUGS);
        Leave();
        Assert.Equal(PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY, pbs.insideRoomID);
        Leave();
        Assert.False(pbs.isInside);
        Assert.True(Vector3.Distance(pbs.player.transform.position, museumDoor.transform.position) < 10f);
        TownTests.CloseTutorial(pbs);
    }

    [Fact]
    public void AHomeWhoseOwnerIsOutIsNotEntered()
    {
        NPCControl owner = TownTests.Townsfolk(pbs).First(npc => !npc.atHome);
        GameObject door = GameObject.FindGameObjectsWithTag("Door").Where(d => Vector3.Distance(d.transform.position, owner.bp.transform.position) < 20f)
            .OrderBy(d => d.transform.position.z).First();	// the front door, the one the camera sees
        TapOn(door);
        Program.Step("frames 2");
        Assert.Contains(owner.characterName + " isn't at home", string.Join(" ", GUI.labelsThisFrame));
        Assert.Equal(0, pbs.playerEntersHousePhase);
        Program.Step("seconds 3");
        Assert.False(pbs.isInside);
    }

    [Fact]
    public void J17_TheInventoryAndTheStorageChestAtHome()
    {
        EnterHome();

        // the pull tab opens the inventory grid, and, at the grid's top, closes it
        float closed = pbs.hudcontrol.getUIYpos();
        Program.Step("tap 660 30");
        Program.Step("seconds 1");
        Assert.True(pbs.hudcontrol.getUIYpos() > closed + 100f);
        Program.Step("tap 660 490");
        Program.Step("seconds 1");
        Assert.Equal(closed, pbs.hudcontrol.getUIYpos(), 1f);

        // a dresser is storage: a tap on it opens the storage panel beside the inventory
        GameObject dresser = Furnish(7, new Vector3(700, 250, 0));
        Tap(pbs.maincamera.WorldToScreenPoint(dresser.transform.position));
        Assert.True(world.Logged("VT: Tap on Storage"));
        TownTests.RunUntil(() => pbs.hudcontrol.isStorageOn(), 60 * 10);

        // a plant goes in, comes out, and goes in again; a quest object cannot be stored
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.PLANT, 3);	// as gathering it gives it
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.QUEST_OBJECTS, 0);	// as a quest gives it
        Program.Step("seconds 1");
        Drag(IconOf(HUDControl.UIObjectID.PLANT, 3), new Vector3(700, 300, 0));
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.PLANT, 3));
        Drag(new Vector3(700, 300, 0), new Vector3(585, 40, 0));	// to the inventory bar's last place
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.PLANT, 3));
        Drag(IconOf(HUDControl.UIObjectID.PLANT, 3), new Vector3(700, 300, 0));
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.PLANT, 3));
        Drag(IconOf(HUDControl.UIObjectID.QUEST_OBJECTS, 0), new Vector3(780, 300, 0));
        Assert.Contains("You cannot store this!", string.Join(" ", GUI.labelsThisFrame));
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 0));

        // a second start: the inventory (UI) and the storage (Storage) are as they were
        StartAgain();
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 0));
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.PLANT, 3));
        pbs.hudcontrol.saveUI();
        Assert.Equal((char)(HUDControl.UIObjectID.PLANT + 1), PreviewLabs.PlayerPrefs.GetString("Storage")[100 * 7]);
    }

    [Fact]
    public void J31_FurnitureDraggedIntoTheHouseStaysAndIsUsed()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");	// a device that writes decimals with a comma
        EnterHome();
        GameObject bed = Furnish(10, new Vector3(420, 250, 0));	// a Gothic Single Bed
        Vector3 placed = bed.transform.position;
        Tap(pbs.maincamera.WorldToScreenPoint(bed.transform.position));
        Assert.True(world.Logged("VT: Tap bed"));
        Program.Step("seconds 5");

        // a wallpaper dragged into the room papers its walls
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.WALLPAPER, 3);	// as the store sells it
        Program.Step("seconds 1");
        Drag(IconOf(HUDControl.UIObjectID.WALLPAPER, 3), new Vector3(512, 300, 0));
        Assert.StartsWith("3,", PreviewLabs.PlayerPrefs.GetString("PlayerRoomDec"));

        // a second start: the room is as it was
        StartAgain();
        if (!pbs.isInside)
            EnterHome();
        Assert.Contains(world.Log, line => line.StartsWith("VT: restored RoomObjects = ") && line.Contains("3,10,0,"));
        Assert.True(world.Logged("VT: Room Dec load = 3,"));
        Assert.True(Vector3.Distance(placed, GameObject.Find("Furniture10(Clone)").transform.position) < 0.01f);
        CultureInfo.CurrentCulture = culture;
    }
}
