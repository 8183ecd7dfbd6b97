using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 8, as the start plays it: walking and the camera (J5), entering and leaving the buildings (J6), the
/// inventory and the storage chest (J17), decorating the house (J31). The jobs share one town: each leaves the mayor
/// outside and free to walk.
/// </summary>
public class WalkAndHouseTests : IClassFixture<WalkAndHouseTests.Town>
{
    /// <summary>A new mayor in town, the tour over.</summary>
    public class Town : IDisposable
    {
        public readonly TestWorld World = new TestWorld();
        public PlayerBehaviourScript Pbs = TownTests.StartPlaying();

        public void Dispose() { World.Dispose(); }
    }

    readonly TestWorld world;
    readonly PlayerBehaviourScript pbs;

    public WalkAndHouseTests(Town town)
    {
        world = town.World;
        pbs = town.Pbs;
        world.Log.Clear();
        TownTests.CloseTutorial(pbs);
    }

    bool Idle()
    {
        return pbs.playerOPC.playerAnimationType == ObjectPathController.animationType.IDLE;
    }

    void Tap(Vector3 screenPoint)
    {
        Program.Step(FormattableString.Invariant($"tap {screenPoint.x:0} {screenPoint.y:0}"));
    }

    /// <summary>Taps an object as a player does: dragging the map toward it first until it is on screen (above the
    /// HUD bar).</summary>
    void TapOn(GameObject target)
    {
        for (int drag = 0; ; drag++)
        {
            Vector3 point = pbs.maincamera.WorldToScreenPoint(target.transform.position);
            if (point.z > 0 && point.x > 20 && point.x < Screen.width - 20 && point.y > 130 && point.y < Screen.height - 100)
            {
                Tap(point);
                return;
            }
            Assert.True(drag < 20, target.name + " is not brought on screen");
            Vector3 seen = pbs.maincamera.transform.position + new Vector3(0, 0, 30), toward = target.transform.position - seen;
            Vector3 finger = new Vector3(-toward.x, -toward.z, 0).normalized * 300;
            Program.Step(FormattableString.Invariant($"drag {512 - finger.x:0} {400 - finger.y:0} {512 + finger.x:0} {400 + finger.y:0} 20"));
            Program.Step("seconds 1");
        }
    }

    /// <summary>Taps a door and waits until the player is inside the room it leads to, then taps any talk through.</summary>
    void Enter(GameObject door, PlayerBehaviourScript.ROOMIDS room)
    {
        TapOn(door);
        TownTests.RunUntil(() => pbs.isInside && pbs.insideRoomID == room && pbs.playerEntersHousePhase == 0, 60 * 60);
        Program.Step("seconds 2");
        for (int taps = 0; pbs.speechDialogOn; taps++)
        {
            Assert.True(taps < 20, "the talk does not end");
            Program.Step("tap 512 400");
            Program.Step("seconds 1.5");
        }
        TownTests.CloseTutorial(pbs);
    }

    /// <summary>Taps "Exit" and waits until the player has left the room.</summary>
    void Leave()
    {
        Program.Step("tapon Exit");
        Assert.True(pbs.playerEntersHousePhase > 0);
        TownTests.RunUntil(() => pbs.playerEntersHousePhase == 0, 60 * 30);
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
        NPCControl owner = pbs.otherCharacters.Take(pbs.totalNPCs).Select(npc => npc.GetComponent<NPCControl>()).First(npc => !npc.atHome);
        GameObject door = GameObject.FindGameObjectsWithTag("Door").Where(d => Vector3.Distance(d.transform.position, owner.bp.transform.position) < 20f)
            .OrderBy(d => d.transform.position.z).Last();	// of the house that faces the town
        TapOn(door);
        Program.Step("frames 2");
        Assert.Contains(owner.characterName + " isn't at home", string.Join(" ", GUI.labelsThisFrame));
        Assert.Equal(0, pbs.playerEntersHousePhase);
        Program.Step("seconds 3");
        Assert.False(pbs.isInside);
    }
}
