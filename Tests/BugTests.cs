using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One town for the class's tests, as they don't disturb each other: a new player free to walk, with the net
/// (as the player gets it in play) in the first slot of the HUD's tool tray; the bugs each test pockets go to the next
/// slot, and it empties it again.</summary>
public class BugTown : IDisposable
{
    public readonly TestWorld World = new TestWorld();
    /// <summary>
    /// Fields initialise in declaration order, so play starts inside the World made just above.
    /// </summary>
    public readonly PlayerBehaviourScript Pbs = TownTests.StartPlaying();

    public BugTown()
    {
        // Tool 0 goes to the tray's first slot, which HoldNet taps.
        Pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.TOOL, 0);
    }

    public void Dispose() { World.Dispose(); }
}

/// <summary>
/// Bugs and wildlife: the net catches and releases bugs (J10), the wildlife and effects of the town run
/// (J40), the daily swarm task (J28); through the start's scene and input lines.
/// </summary>
public class BugTests : IClassFixture<BugTown>
{
    readonly TestWorld world;
    readonly PlayerBehaviourScript pbs;

    public BugTests(BugTown town)
    {
        world = town.World;
        pbs = town.Pbs;
        // The log is cleared so that Logged sees only this test's events; J10 and
        // FullPocketsRefuseTheBug assert that USE_TOOL is absent.
        world.Log.Clear();
        // the pockets as the tests find them: the bugs the earlier tests caught (also by chance) and the stones they left go
        var left = Enumerable.Range(0, (int)AllInsectControl.InsectType.TOTAL).Select(type => (HUDControl.UIObjectID.BUG, type)).Append((HUDControl.UIObjectID.MINERAL, 0));
        // Each item is consumed in a loop because several of one kind may be held, and a single
        // consume would leave the rest in the slot that Release drags from.
        foreach (var item in left)
            while (pbs.hudcontrol.doesPlayerHaveThis(item.Item1, item.Item2))
                pbs.hudcontrol.consumeTool(item.Item1, item.Item2, true);
    }

    const int Spider = (int)AllInsectControl.InsectType.GRASS_SPIDER, Butterfly = (int)AllInsectControl.InsectType.MONARCH_BUTTERFLY,
        TrapdoorSpider = (int)AllInsectControl.InsectType.TRAPDOOR_SPIDER;	// it keeps to its hole

    static bool Pocketed(PlayerBehaviourScript pbs, int bug)
    {
        return pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.BUG, bug);
    }

    /// <summary>Takes the net in hand, or puts it away: a tap on its slot in the HUD.</summary>
    static void HoldNet(PlayerBehaviourScript pbs, bool hold)
    {
        // There are at most three tries, and the loop stops as soon as the net's state matches.
        // The assert below fails if it still differs.
        for (int i = 0; i < 3 && pbs.playerHasNet != hold; i++)	// a tutorial panel may pop up meanwhile
        {
            TownTests.CloseTutorial(pbs);
            Program.Step("seconds 1");	// the HUD slides back in after a panel
            Program.Step("tap 200 45");
        }
        TownTests.CloseTutorial(pbs);
        Assert.Equal(hold, pbs.playerHasNet);
    }

    /// <summary>Drags a pocketed bug's icon out of the HUD: the bug flies free beside the player.</summary>
    static GameObject Release(PlayerBehaviourScript pbs, int bug)
    {
        // The drag starts from a fixed point, so the bug must be in the second slot. This holds
        // because the constructor empties every other bug and stone first.
        if (!Pocketed(pbs, bug))
            pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.BUG, bug);
        TownTests.CloseTutorial(pbs);
        Program.Step("drag 275 45 512 650 20");
        Assert.False(Pocketed(pbs, bug));
        // Single throws unless exactly one insect is out of the pocket, so a second release still
        // in flight fails the test here.
        int id = Enumerable.Range(0, pbs.aic.insectObjects.Length).Single(i => pbs.aic.getInsectOutOfPocket(i));
        // The bug counts as free once it has left the pocket state, within 120 steps.
        TownTests.RunUntil(() => !pbs.aic.getInsectOutOfPocket(id), 60 * 2);
        return pbs.aic.insectObjects[id];
    }

    /// <summary>A double tap on a point of the ground: with the net, a swing at it (at once at a bug in reach, else
    /// after a few steps towards the point), unless a panel that popped up takes the taps.</summary>
    static bool SwingAt(PlayerBehaviourScript pbs, Vector3 point)
    {
        if (pbs.menuControl.isMenuOpen())
            TownTests.CloseTutorial(pbs);
        Vector3 screen = pbs.maincamera.WorldToScreenPoint(point);
        // Invariant formatting keeps a decimal point, not a culture's comma, in the coordinates
        // the input line parses.
        string tap = FormattableString.Invariant($"tap {screen.x} {screen.y}");
        // Two taps in a row make the double tap.
        Program.Step(tap);
        Program.Step(tap);
        AnimationState swing = pbs.playerOPC.cg.GetComponent<Animation>()["swingnet"];
        // The loop waits at most 300 frames for the swing to begin. If it never begins, a panel
        // took the taps.
        for (int frame = 0; frame < 60 * 5 && !swing.enabled; frame++)
            EngineLoop.Step();
        // Whether the swing started is read before waiting for it to end, because the animation
        // turns off again afterwards.
        bool swung = swing.enabled;
        TownTests.RunUntil(() => !swing.enabled, 60 * 5);
        return swung;
    }

    /// <summary>Swings the net at a free bug until it is in the pocket (a bug on the move may be missed).</summary>
    static void Catch(PlayerBehaviourScript pbs, GameObject bug, int type)
    {
        // A caught bug is destroyed, and Unity's == then makes it equal null. This ends the loop
        // after at most three swings.
        for (int i = 0; i < 3 && bug != null; i++)
            SwingAt(pbs, bug.transform.position);
        Assert.True(Pocketed(pbs, type));
    }

    [Fact]
    public void J10_CatchABugWithTheNetAndReleaseIt()
    {
        HoldNet(pbs, true);

        // a swing at the empty ground catches nothing (the critters about gone, as at five o'clock)
        pbs.aic.fiveOClockReset();
        TownTests.CloseTutorial(pbs);
        Assert.True(SwingAt(pbs, pbs.player.transform.position + new Vector3(0, 0, -3)));
        // The constructor cleared the log, so any USE_TOOL here would come from this swing.
        Assert.False(world.Logged("USE_TOOL"));

        // a butterfly from the pocket is let go outdoors, then caught again in the air
        GameObject freed = Release(pbs, Butterfly);
        Assert.NotNull(freed.GetComponent<ButterflyScript>());
        Catch(pbs, freed, Butterfly);
        Assert.True(world.Logged("Swrve: event VT.ECONOMY.USE_TOOL {itemId=Net}"));
        // Unity's == treats a destroyed object as null. Assert.Null checks the bare reference and
        // would fail here.
        Assert.True(freed == null);
    }

    [Fact]
    public void J40_WildlifeAndEffectsRunInTheTown()
    {
        // Only the critters active now are taken; the five scene objects come first in movers, so
        // the critters start at index 5.
        GameObject[] critters = pbs.aic.insectObjects.Where(bug => bug != null && bug.activeSelf).ToArray();
        Assert.NotEmpty(critters);
        // GameObject.Find returns null for a missing name, and .transform then throws, so each of
        // these names must exist in the scene.
        Transform[] movers = new[] { "Fish", "Bird", "Horizon Bird", "Lily", "Beach Wave" }.Select(name => GameObject.Find(name).transform)
            .Concat(critters.Select(bug => bug.transform)).ToArray();
        Vector3[] before = movers.Select(t => t.position).ToArray();
        Quaternion leaf = GameObject.Find("Leaf").transform.rotation;
        // Mesh.vertices hands back a copy, so this snapshot does not follow the flag's later
        // changes, and xUnit compares the arrays element by element.
        Vector3[] flag = GameObject.Find("Flag").GetComponent<MeshFilter>().mesh.vertices;
        Program.Step("seconds 5");

        // the critters and the scene's wildlife move about, the effects sway, flicker, ripple and rock
        Assert.Contains(Enumerable.Range(5, critters.Length), i => movers[i] != null && movers[i].position != before[i]);
        // Each of the first five, the scene's wildlife, must have moved.
        Assert.All(Enumerable.Range(0, 5), i => Assert.NotEqual(before[i], movers[i].position));
        Assert.NotEqual(leaf, GameObject.Find("Leaf").transform.rotation);
        Assert.NotEqual(flag, GameObject.Find("Flag").GetComponent<MeshFilter>().mesh.vertices);
        Assert.NotEqual(new Vector3(30, 1, 30), GameObject.Find("Lake Ripple").transform.localScale);
        Assert.NotEqual(1f, GameObject.Find("God Beam").transform.localScale.x);
        Assert.NotEqual(Quaternion.identity, GameObject.Find("Galley").transform.rotation);
        Assert.Contains(((RainControlForLake)UnityEngine.Object.FindObjectOfType(typeof(RainControlForLake))).p.maxParticles, new[] { 10, 40 });
        Assert.All((GrassGrowing[])UnityEngine.Object.FindObjectsOfType(typeof(GrassGrowing)), grass => Assert.True(grass.done));

        // a spider flees a player without a net; with the net in hand, one is caught on the ground
        HoldNet(pbs, false);
        // The net was put away just before, so the spider is released near a player who has no
        // net.
        GameObject fleeing = Release(pbs, Spider);
        float near = Vector3.Distance(fleeing.transform.position, pbs.player.transform.position);
        Program.Step("seconds 2");
        // A spider gone from the scene passes. Otherwise it must end more than one unit farther
        // away than it started.
        Assert.True(fleeing == null || Vector3.Distance(fleeing.transform.position, pbs.player.transform.position) > near + 1);
        HoldNet(pbs, true);
        // The trapdoor spider keeps to its hole, so it stays where it was released and is within
        // reach of the swing.
        Catch(pbs, Release(pbs, TrapdoorSpider), TrapdoorSpider);
        Assert.True(world.Logged("VT: net capture area"));	// caught on the ground
    }

    [Fact]
    public void FullPocketsRefuseTheBug()
    {
        HoldNet(pbs, true);
        // The bug goes in before the stones so that it holds the slot Release drags from.
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.BUG, TrapdoorSpider);
        // Stones are added until the pockets are full. At least one is added only if the bug alone
        // does not fill them.
        while (!pbs.hudcontrol.arePocketsFull())
            pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MINERAL, 0);
        // Releasing the bug empties one slot, and the stone added next fills it again, so the
        // swing meets full pockets.
        GameObject free = Release(pbs, TrapdoorSpider);
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MINERAL, 0);
        Assert.True(pbs.hudcontrol.arePocketsFull());

        SwingAt(pbs, free.transform.position);
        // The bug still exists, so the net did not take it.
        Assert.True(free != null);
        Assert.False(world.Logged("USE_TOOL"));
        Assert.True(pbs.tutorialControl.getTutorialPointCompleted(49));	// the panel on full pockets: "Your pockets are full! ..."
        TownTests.CloseTutorial(pbs);
    }

    static string Message(PlayerBehaviourScript pbs)
    {
        string shown = pbs.hudcontrol.actiontext.text + " " + pbs.hudcontrol.actiontext2.text;	// its two lines
        // Splitting with null separators breaks on any whitespace. For example, "Well done!\n  4
        // more to " becomes "Well done! 4 more to", with no trailing space.
        return string.Join(" ", shown.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void J28_TheDailySwarmTask()
    {
        // in the town hall, Mrs. Mottershead (tapped after her welcome) offers the day's task
        HoldNet(pbs, false);
        TownTests.TapOn(pbs, GameObject.Find("TownHall"));
        // The wait covers at most 3600 steps and needs the entry animation finished (phase 0), not
        // only being inside.
        TownTests.RunUntil(() => pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TOWN_HALL && pbs.playerEntersHousePhase == 0, 60 * 60);
        TownTests.TalkThrough(pbs);
        Program.Step("tapon Mrs Mottershead");
        TownTests.TalkThrough(pbs);
        Assert.True(world.Logged("VT: newDailyEventPending = True"));
        string task = pbs.dialogControl.dt.getDailyEventName(pbs.swarmType);
        // These values are read before the countdown changes swarmTotal.
        int reward = pbs.swarmReward, left = pbs.swarmTotal;

        // outside, the task starts where she said: its critters, weeds or things are put out there
        Program.Step("tapon Exit");
        TownTests.RunUntil(() => !pbs.isInside && pbs.playerEntersHousePhase == 0, 60 * 30);
        Program.Step("frames 2");
        Assert.True(world.Logged("Swrve: event VT.TASK.START_TASK {taskId=" + task));
        Assert.True(world.Logged("VT: Create Daily event restored " + pbs.swarmType));

        // the review list, from its HUD button, shows the task
        TownTests.CloseTutorial(pbs);
        // The wait lasts until the button's inset x reaches -1 or more, so the fixed tap below
        // lands on it.
        TownTests.RunUntil(() => pbs.hudcontrol.reviewButton.pixelInset.x > -1f, 60 * 5);
        Program.Step("tap 40 648");
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.REVIEW_MENU, 60 * 5);
        Program.Step("frames 30");
        // labelsThisFrame holds only the labels of the last frame drawn, which is why the menu is
        // given 30 frames to open first.
        Assert.Contains(GUI.labelsThisFrame, label => label.Contains(task + " for " + reward + " coin bonus."));
        Program.Step("tap 853 629");

        // each one caught, pulled or picked up counts down (as the catch, the pull or the pick-up reports it);
        // the last pays the reward, and each after it five coins
        int coins = pbs.hudcontrol.coins;
        pbs.reduceSwarmTotal();
        // The message names the count after this catch; for example, a total of 10 shows "! 9 more
        // to ".
        Assert.Contains("! " + (left - 1) + " more to ", Message(pbs));
        // The loop stops at one left, so the next call is the one that completes the task.
        while (pbs.swarmTotal > 1)
            pbs.reduceSwarmTotal();
        pbs.reduceSwarmTotal();
        // For example, 300 coins and a 150 reward give 450.
        Assert.Equal(coins + reward, pbs.hudcontrol.coins);
        Assert.True(world.Logged("Swrve: event VT.TASK.COMPLETE_TASK {taskId=" + task));
        pbs.reduceSwarmTotal();
        // A catch after completion pays five coins, on top of the reward already paid.
        Assert.Equal(coins + reward + 5, pbs.hudcontrol.coins);
    }
}
