using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as the start runs it: the town scene built in code, frames run, the player's input fed through the
/// start's own input lines, against the Social API server stand-in and an empty save folder.
/// </summary>
public class TownTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own TestWorld, which
    /// Dispose releases after it.
    /// </summary>
    readonly TestWorld world = new TestWorld();

    public void Dispose() { world.Dispose(); }

    /// <summary>Runs frames until done() holds; fails after maxFrames, and not before ten seconds (the frames run
    /// faster than real time, and an answer of the server stand-in on a loaded machine can take longer).</summary>
    internal static void RunUntil(Func<bool> done, int maxFrames)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // done() is checked before the first frame, so a condition that already holds costs no
        // frame at all.
        for (int frame = 0; !done(); frame++)
        {
            // Fails only when both limits are passed: more than maxFrames frames and at least ten
            // seconds of wall time. A small maxFrames therefore still allows ten seconds.
            Assert.True(frame < maxFrames || clock.Elapsed < TimeSpan.FromSeconds(10), "not done after " + maxFrames + " frames");
            EngineLoop.Step();
        }
    }

    internal static PlayerBehaviourScript StartLoaded()
    {
        PlayerBehaviourScript pbs = TownScene.Build();
        // 7200 frames at most for the whole load, including the server login and time.
        RunUntil(() => pbs.loaded, 60 * 120);
        return pbs;
    }

    /// <summary>A new player: the intro story plays out, then the town picks its mayor ("Choose").</summary>
    internal static void ChooseMayor(PlayerBehaviourScript pbs)
    {
        // Both must hold: the adoption screen up and the intro over. A tap while the intro still
        // plays would not reach the screen.
        RunUntil(() => pbs.mayorAdoptionControl.mayorAdoptionScreenOn && !pbs.playIntro, 60 * 90);
        Program.Step("frames 60");
        Program.Step("tap 665 115");
        // The tap must close the screen within the same step; the assertion does not wait.
        Assert.False(pbs.mayorAdoptionControl.mayorAdoptionScreenOn);
    }

    /// <summary>A new player in town, free to walk: the mayor chosen, the fly-in over, a tutorial panel closed.</summary>
    internal static PlayerBehaviourScript StartPlaying()
    {
        PlayerBehaviourScript pbs = StartLoaded();
        ChooseMayor(pbs);
        // gameStartDelay is a point in Time.time. The walk is free only once that moment has
        // passed as well as gameStartActive being off.
        RunUntil(() => !pbs.gameStartActive && pbs.mayorAdoptionControl.gameStartDelay < Time.time, 60 * 30);
        CloseTutorial(pbs);
        FinishTour(pbs);
        return pbs;
    }

    /// <summary>Mrs. Mottershead's tour, as a new mayor plays it: her talks tapped through, a walk and a run (a double
    /// tap) when she waits for them, until she leaves; then the first tutorial (the tools) opens and is closed.</summary>
    internal static void FinishTour(PlayerBehaviourScript pbs)
    {
        // Runs while the tour is on, or the tutorial has not reached phase 1. frame advances by 30
        // to match the "frames 30" at the end of each pass, so the limit is 9000 frames of play.
        for (int frame = 0; pbs.mrsMottershead.tutorialOn || pbs.tutorialControl.tutorialPhase == 0; frame += 30)
        {
            Assert.True(frame < 60 * 150, "the tour is not over");
            // An open panel is handled first, since it holds the taps meant for the talk or the
            // walk.
            if (pbs.menuControl.isMenuOpen())
                CloseTutorial(pbs);
            else if (pbs.speechDialogOn)
                Program.Step("tap 512 300");
            else if (pbs.mrsMottershead.currentAction == 3)
            {
                Program.Step("tap 430 330");
                // Past action point 16 a second tap at the same spot makes a double tap, the run;
                // before that a single tap walks.
                if (pbs.mrsMottershead.tutorialActionPoint > 16)
                    Program.Step("tap 430 330");
                // The next pass starts only once the walk or run has ended.
                RunUntil(() => pbs.playerOPC.playerTargetReached, 60 * 10);
            }
            Program.Step("frames 30");
        }
        // Leaving the loop opens the first tutorial (the tools), closed here.
        CloseTutorial(pbs);
    }

    /// <summary>Taps through a talk that a step of play started (the curator's, Mrs. Mottershead's in the town hall
    /// and in the new house), and closes a tutorial panel.</summary>
    internal static void TalkThrough(PlayerBehaviourScript pbs)
    {
        // The wait lets the talk open before speechDialogOn is read; if it is still off, no tap is
        // made.
        Program.Step("seconds 4");
        for (int taps = 0; pbs.speechDialogOn; taps++)
        {
            Assert.True(taps < 20, "the talk does not end");
            Program.Step("tap 512 400");
            Program.Step("seconds 1.5");
        }
        CloseTutorial(pbs);
    }

    /// <summary>Closes the tutorial panel that a step of play opened (its button at 512 133), if one is open.</summary>
    internal static void CloseTutorial(PlayerBehaviourScript pbs)
    {
        // The wait lets a panel opened by the last step come up before isMenuOpen is read.
        Program.Step("seconds 1");
        if (!pbs.menuControl.isMenuOpen())
            return;
        // A tap before delayBeforeInput has passed is not taken, so the tap waits for it.
        RunUntil(() => pbs.menuControl.delayBeforeInput < Time.time, 60 * 10);
        Program.Step("tap 512 133");
        RunUntil(() => !pbs.menuControl.isMenuOpen(), 60 * 5);
    }

    /// <summary>Closes the curator's donate panel, which his talk ends on, by its corner (open, it holds the taps).</summary>
    internal static void CloseDonatePanel(PlayerBehaviourScript pbs)
    {
        if (!pbs.hudcontrol.isDonateOn())
            return;
        Program.Step("seconds 1");
        // The panel's rectangle is private; the names are read in the order x, y, width, height.
        float[] panel = new[] { "donatePanelX", "donatePanelY", "donatePanelWidth", "donatePanelHeight" }
            .Select(f => (float)typeof(HUDControl).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pbs.hudcontrol)).ToArray();
        // 64 pixels in from the panel's right edge and 24 from its far y edge. For example, a
        // panel at 100, 50 of 400 by 300 is tapped at 436 326. Invariant formatting keeps a
        // culture's decimal comma out of the input line.
        Program.Step(FormattableString.Invariant($"tap {panel[0] + panel[2] - 64:0} {panel[1] + panel[3] - 24:0}"));
        Program.Step("seconds 1");
        Assert.False(pbs.hudcontrol.isDonateOn());
    }

    /// <summary>Taps an object as a player does: dragging the map toward it first until it is on screen (above the
    /// HUD bar, clear of the HUD's buttons at the sides).</summary>
    internal static void TapOn(PlayerBehaviourScript pbs, GameObject target)
    {
        for (int drag = 0; ; drag++)
        {
            if (pbs.menuControl.isMenuOpen())
                CloseTutorial(pbs);	// a panel (the lottery's hourly reminder) holds the map
            Vector3 point = pbs.maincamera.WorldToScreenPoint(target.transform.position);
            // z > 0 keeps points behind the camera out. The margins are 150 at the sides, 130 at
            // the bottom and 100 at the top.
            if (point.z > 0 && point.x > 150 && point.x < Screen.width - 150 && point.y > 130 && point.y < Screen.height - 100)
            {
                Program.Step(FormattableString.Invariant($"tap {point.x:0} {point.y:0}"));
                return;
            }
            Assert.True(drag < 20, target.name + " is not brought on screen");
            // The point 30 units along z from the camera is taken as what the screen centre shows;
            // toward runs from it to the target.
            Vector3 seen = pbs.maincamera.transform.position + new Vector3(0, 0, 30), toward = target.transform.position - seen;
            // The finger moves against the wanted camera move, 300 pixels, world x to screen x and
            // world z to screen y. For example, a target further along +z gives finger (0, -300)
            // and a drag from 512 700 to 512 100.
            Vector3 finger = new Vector3(-toward.x, -toward.z, 0).normalized * 300;
            Program.Step(FormattableString.Invariant($"drag {512 - finger.x:0} {400 - finger.y:0} {512 + finger.x:0} {400 + finger.y:0} 20"));
            Program.Step("seconds 1");
        }
    }

    internal static IEnumerable<NPCControl> Townsfolk(PlayerBehaviourScript pbs)
    {
        // Only the first totalNPCs entries of otherCharacters count as townsfolk.
        return pbs.otherCharacters.Take(pbs.totalNPCs).Select(npc => npc.GetComponent<NPCControl>());
    }

    static string[] TownsfolkNames(PlayerBehaviourScript pbs)
    {
        return Townsfolk(pbs).Select(npc => npc.characterName).ToArray();
    }

    [Fact]
    public void J1_TheTownLoadsForANewPlayer()
    {
        PlayerBehaviourScript pbs = StartLoaded();
        Assert.True(world.Logged("VT: Game Initialised End of Load"));
        Assert.True(pbs.socialAPIControl.loggedIntoSocialAPI);
        Assert.True(pbs.socialAPIControl.serverTimeReceived);
        Assert.Equal(16, pbs.generatedTown.buildingPlots.Length);
        Assert.Equal(3, pbs.totalNPCs);
        Assert.All(TownsfolkNames(pbs), name => Assert.False(string.IsNullOrEmpty(name)));
        Assert.True(pbs.plantControl.totalPlants > 0);
        Assert.True(pbs.playIntro);
        Assert.DoesNotContain(world.Log, line => line.StartsWith("ERROR"));
    }

    [Fact]
    public void J2_AutosaveOnTheDeviceAndTheServerThenTheReload()
    {
        PlayerBehaviourScript pbs = StartLoaded();
        ChooseMayor(pbs);
        string mayor = pbs.playerOPC.characterName;
        string[] townsfolk = TownsfolkNames(pbs);

        // every save writes the prefs file; every second one also goes to the server
        RunUntil(() => world.Logged("Veltalia API Save Succeeded!"), 60 * 300);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
        Assert.False(string.IsNullOrEmpty(PreviewLabs.PlayerPrefs.GetString("ServerSaveHash")));

        // a second start on the same folder brings the town back as it was
        world.Log.Clear();
        // The world is not disposed, so the second start reads the same save folder and prefs.
        EngineLoop.Reset();
        pbs = StartLoaded();
        Assert.True(world.Logged("Veltalia API Save Data Loaded OK!"));
        Assert.Equal(townsfolk, TownsfolkNames(pbs));
        // The mayor's cg comes some frames after loaded, so characterName is read only once it is
        // set.
        RunUntil(() => pbs.playerOPC.cg != null, 60 * 10);
        Assert.Equal(mayor, pbs.playerOPC.characterName);
        Assert.False(pbs.playIntro);
        Assert.False(pbs.mayorAdoptionControl.mayorAdoptionScreenOn);
    }

    [Fact]
    public void J39_TheWorldMovesOn()
    {
        PlayerBehaviourScript pbs = StartLoaded();
        ChooseMayor(pbs);
        Transform[] townsfolk = pbs.otherCharacters.Take(pbs.totalNPCs).Select(npc => npc.transform).ToArray();
        Vector3[] before = townsfolk.Select(t => t.position).ToArray();
        Program.Step("seconds 60");

        // the time of day is the real one, and the town hall clock shows it
        Assert.Equal(DateTime.Now.Hour, pbs.hudcontrol.timeofdayhours);
        Clock clock = (Clock)UnityEngine.Object.FindObjectOfType(typeof(Clock));
        int hour = DateTime.Now.Hour % 12, minute = DateTime.Now.Minute;
        // The minute hand turns 6 degrees a minute toward lower z angles; 15 minutes gives 270.
        // The hour hand turns 30 a hour plus half a degree a minute (integer division); 3:30 gives
        // (720 - 90 - 15) % 360 = 255. Both are allowed one degree either way.
        Assert.Equal((360 - minute * 6) % 360, Mathf.RoundToInt(clock.minuteHand.transform.rotation.eulerAngles.z) % 360, 1f);
        Assert.Equal((720 - hour * 30 - minute / 2) % 360, Mathf.RoundToInt(clock.hourHand.transform.rotation.eulerAngles.z) % 360, 1f);

        // the townsfolk go about their day
        Assert.Contains(Enumerable.Range(0, townsfolk.Length), i => Vector3.Distance(before[i], townsfolk[i].position) > 1f);
        Assert.Contains(townsfolk, t => t.GetComponent<NPCControl>().currentBehaviour != NPCControl.behaviours.IDLE);
    }

    [Fact]
    public void PurchasesGrantNothingUnlessTheStorePaid()
    {
        PlayerBehaviourScript pbs = StartLoaded();
        ChooseMayor(pbs);
        int coins = pbs.hudcontrol.coins;
        // Unpaid, the purchase must change no coins and leave nothing pending.
        pbs.iapControl.purchaseIAP(0);
        Assert.Equal(coins, pbs.hudcontrol.coins);
        Assert.False(pbs.iapControl.purchaseInProgress);

        // Only the next purchase is paid, so a later test's purchase is unpaid again.
        Store.StoreStandIn.PayNextPurchase();
        pbs.iapControl.purchaseIAP(0);
        Assert.Equal(coins + pbs.iapControl.coinAmounts[0], pbs.hudcontrol.coins);
        Assert.True(world.Logged("Swrve: receipt not valid"));
    }
}

/// <summary>One town for a class of jobs: a new player free to walk, with its own server stand-in and save folder.</summary>
public class PlayingTown : IDisposable
{
    /// <summary>
    /// Field initialisers run in order: World exists before StartPlaying builds the town in it.
    /// </summary>
    public readonly TestWorld World = new TestWorld();
    public PlayerBehaviourScript Pbs = TownTests.StartPlaying();

    public void Dispose() { World.Dispose(); }
}
