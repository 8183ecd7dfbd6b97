using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Building the town through the start's own scene and input lines: town upgrades, a house from a deed,
/// ordinances, capital projects, the lottery. Every test starts from the town a new mayor left (the class fixture);
/// what play hands over (a scroll as bought, a deed, coins, a lottery ticket) is given by the game's own code that
/// gives it in play; later device clocks run the start and its server as child processes under faketime.
/// </summary>
public class BuildingTests : IClassFixture<BuildingTests.NewMayorsTown>, IDisposable
{
    /// <summary>A new mayor after Mrs. Mottershead's tour, the town saved on the device when the game quit.</summary>
    public class NewMayorsTown
    {
        public readonly string Folder;

        public NewMayorsTown()
        {
            // persistentDataPath belongs to the world, so Folder is read before the world is
            // disposed.
            using (new TestWorld())
            {
                TownTests.StartPlaying();
                Program.Step("quit");
                Folder = Application.persistentDataPath;
            }
        }
    }

    readonly NewMayorsTown town;
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own world and data folder.
    /// </summary>
    readonly TestWorld world = new TestWorld();

    public BuildingTests(NewMayorsTown town)
    {
        this.town = town;
    }

    public void Dispose() { world.Dispose(); }

    /// <summary>The new mayor's town started again on this device.</summary>
    PlayerBehaviourScript StartAgain()
    {
        // File.Copy without overwrite throws if a file already exists, so this world's folder must
        // start without these files.
        foreach (string file in Directory.GetFiles(town.Folder))
            File.Copy(file, Path.Combine(Application.persistentDataPath, Path.GetFileName(file)));
        return StartLoaded();
    }

    /// <summary>The town saved on this device loaded, its panels closed.</summary>
    static PlayerBehaviourScript StartLoaded()
    {
        PlayerBehaviourScript pbs = TownTests.StartLoaded();
        // Taps are only sent once the fade-in has finished, with the wait capped at 1200 steps.
        TownTests.RunUntil(() => pbs.hudcontrol.fading == 0, 60 * 20);
        TownTests.CloseTutorial(pbs);
        return pbs;
    }

    static Vector3 OnScreen(PlayerBehaviourScript pbs, Vector3 position)
    {
        return pbs.maincamera.WorldToScreenPoint(position);
    }

    /// <summary>Selects the item in the first slot of the HUD's bar (its icon at 200 48).</summary>
    static void SelectFirstItem(PlayerBehaviourScript pbs)
    {
        Program.Step("seconds 1");
        Program.Step("tap 200 48");
        Program.Step("seconds 1");
    }

    /// <summary>Drags the ghost being placed (it follows the finger) to the screen point of a place in town.</summary>
    static void DragGhostTo(PlayerBehaviourScript pbs, Vector3 place)
    {
        Vector3 to = OnScreen(pbs, place);
        // The format :0 rounds to whole pixels and keeps the input line free of culture-specific
        // separators.
        Program.Step(FormattableString.Invariant($"drag 512 400 {to.x:0} {to.y:0} 10"));
        Program.Step("seconds 1");
    }

    [Fact]
    public void J24_J25_J27_AnUpgradeAHouseAndTheLakeBuiltInOneTownAndKeptAfterASecondStart()
    {
        PlayerBehaviourScript pbs = StartAgain();
        TownFeatureControl tfc = pbs.tfc;
        CapitalProjectsControl projects = pbs.cpc;

        // J24, a town upgrade: Cancel leaves nothing
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.SCROLL, 3);	// as buying the upgrade gives it
        SelectFirstItem(pbs);
        Assert.True(tfc.placingFeature);
        Program.Step("tap 154 363");
        Program.Step("seconds 1");
        Assert.False(tfc.placingFeature);
        Assert.Equal(0, tfc.getTotTownFeatures());

        // J24: the ghost dragged beside the player, away from the buildings, rotated by a tap, confirmed
        SelectFirstItem(pbs);
        // The ghost is looked up by the name given to the scroll index added above, scroll 3.
        GameObject ghost = GameObject.Find("features 3(Clone)");
        DragGhostTo(pbs, pbs.player.transform.position + new Vector3(0, 0, -8));
        Program.Step("tap 700 300");
        Program.Step("seconds 1");
        // The tap should turn the ghost a quarter turn, to 90 degrees, within one degree either
        // way.
        Assert.Equal(90f, ghost.transform.rotation.eulerAngles.y, 1f);
        Program.Step("tap 154 573");
        Program.Step("seconds 1");
        Assert.False(tfc.placingFeature);
        Assert.Equal(1, tfc.getTotTownFeatures());
        Assert.True(tfc.getFeatureBeautyLevel() > 0f);
        Assert.True(pbs.cutsceneOn);
        Assert.True(world.Logged("VT.ECONOMY.USE_UPGRADE"));
        TownTests.RunUntil(() => !pbs.cutsceneOn, 60 * 30);

        // J25, a house from a deed: dragged onto a free plot, where the house snaps, then confirmed
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEED, 0);	// as Mrs Mottershead hands it over
        SelectFirstItem(pbs);
        Assert.True(tfc.placingFeature);
        // First throws if plots 4 to 7 all hold a house (houseRef -1 means none).
        int plot = Enumerable.Range(4, 4).First(i => pbs.generatedTown.buildingPlots[i].GetComponent<BuildingPlotControl>().houseRef == -1);
        DragGhostTo(pbs, pbs.generatedTown.buildingPlots[plot].transform.position + new Vector3(4, 0, 16));
        Program.Step("tap 154 573");
        Program.Step("seconds 3");
        // The saved value is the plot index plus one, so 0 means no house and fails the check
        // below; a stored 5 is plot 4.
        plot = PreviewLabs.PlayerPrefs.GetInt("Player House") - 1;
        Assert.True(plot >= 0);
        Assert.True(PreviewLabs.PlayerPrefs.GetLong("PHR") > 0);
        Assert.True(world.Logged("VT.BUILDING.START_BUILD"));
        Assert.True(world.Logged("VT: Set Notification Your new house is complete!"));
        Assert.True(pbs.generatedTown.buildingPlots[plot].GetComponent<BuildingPlotControl>().constructionStartedTime > 0);

        // J27, a capital project: the player walks towards the lake until its sign is in view (or the shore stops him),
        // and taps it (its first tap tells about it)
        pbs.hudcontrol.addToCoins(1000);	// as the mayor's salary pays
        int coins = pbs.hudcontrol.coins;
        Vector3 sign = GameObject.Find("Lake Sign").transform.position;
        Vector3 from = Vector3.zero;
        // The loop takes at most 20 steps. It stops when the player moved less than a unit in the
        // last step, or when the sign is in front of the camera (z > 0) and inside the box. Since
        // from starts at zero, the first step is skipped only if the player stands within a unit
        // of the origin.
        for (int i = 0; i < 20 && Vector3.Distance(from, pbs.player.transform.position) > 1 && OnScreen(pbs, sign) is Vector3 s && !(s.z > 0 && s.x > 100 && s.x < 900 && s.y > 200 && s.y < 600); i++)
        {
            TownTests.CloseTutorial(pbs);
            from = pbs.player.transform.position;
            // Each step aims 12 units towards the sign. The y value is kept at 150 or above on the
            // line below.
            Vector3 step = OnScreen(pbs, from + (sign - from).normalized * 12f);
            Program.Step(FormattableString.Invariant($"tap {step.x:0} {Mathf.Max(step.y, 150):0}"));
            Program.Step("seconds 3");
        }
        for (int i = 0; i < 5 && pbs.menuControl.getOpenMenu() != MenuControl.Menus.CAPITAL_PROJECTS_MENU; i++)
        {
            TownTests.CloseTutorial(pbs);
            Vector3 base3 = OnScreen(pbs, sign + new Vector3(0, 3, 0)), left = OnScreen(pbs, sign + new Vector3(-1, 3, 0));
            // The tap goes above the point three units over the sign by 1.6 times the on-screen
            // width of one unit; at 10 pixels per unit that is 16 pixels higher.
            Program.Step(FormattableString.Invariant($"tap {base3.x:0} {base3.y + (base3.x - left.x) * 4 / 2.5f:0}"));
            Program.Step("seconds 2");
        }
        Assert.Equal(CapitalProjectsControl.capitalProjects.REPAIR_LAKE, projects.potentialProject);
        Assert.True(projects.projectAvailable);

        // J27: Start: the day's coins are paid, and the townsfolk go to work on it; its last day done, the lake opens
        // with its cutscene
        Program.Step("tap 362 169");
        Program.Step("seconds 3");
        Assert.Equal(CapitalProjectsControl.capitalProjects.REPAIR_LAKE, projects.currentProject);
        Assert.Equal(coins - 400, pbs.hudcontrol.coins);
        Assert.Contains(TownTests.Townsfolk(pbs), npc => npc.currentBehaviour == NPCControl.behaviours.WORKONCAPITALPROJECT);
        // The project is completed directly instead of waiting through its days.
        projects.completeCapitalProject(CapitalProjectsControl.capitalProjects.REPAIR_LAKE);
        Assert.True(pbs.cutsceneOn);
        TownTests.RunUntil(() => !pbs.cutsceneOn, 60 * 30);
        Assert.True(projects.capitalProjectIsComplete(CapitalProjectsControl.capitalProjects.REPAIR_LAKE));

        // saved; eleven minutes later, a start (a child process) finds the house complete and cancels its notification
        pbs.bigSaveAll();
        // The later start runs as a child process with its clock eleven minutes ahead, alongside
        // the second start made here.
        using (var later = new ClockAndMenuTests.StartAt(Application.persistentDataPath, DateTime.Now.AddMinutes(11)))
        {
            // meanwhile a second start here brings back the upgrade (J24) and the open lake (J27), and the upgrade is
            // demolished (J24)
            EngineLoop.Reset();
            // The second start loads the folder saved by bigSaveAll above.
            pbs = StartLoaded();
            Assert.Equal(1, pbs.tfc.getTotTownFeatures());
            Assert.True(pbs.cpc.capitalProjectIsComplete(CapitalProjectsControl.capitalProjects.REPAIR_LAKE));
            pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEMOLITION, 0);	// as the general store sells it
            SelectFirstItem(pbs);
            Assert.True(pbs.tfc.demolishingFeature);
            Program.Step("tap 154 573");
            Program.Step("seconds 1");
            Assert.Equal(0, pbs.tfc.getTotTownFeatures());

            ClockAndMenuTests.PlayUntil(later, "Construction Complete");
            Assert.True(later.Logged("EtceteraAndroid: cancel notification"));
            Assert.True(later.Logged("VT.BUILDING.COMPLETE_BUILD"));
        }
    }

    [Fact]
    public void J26_AnOrdinanceEnactedAtTheTownHallAndAnUpgradeBoughtAtItsDiscount()
    {
        PlayerBehaviourScript pbs = StartAgain();
        MenuControl menu = pbs.menuControl;
        Program.Step("tapon TownHall");
        TownTests.RunUntil(() => pbs.isInside && pbs.playerEntersHousePhase == 0, 60 * 40);
        TownTests.CloseTutorial(pbs);
        pbs.hudcontrol.activateTownHallMenu();	// as sitting at the desk opens it
        Program.Step("seconds 2");
        Program.Step("tap 512 234");
        Program.Step("seconds 2");
        Assert.Equal(MenuControl.Menus.ORDINANCE_MENU, menu.getOpenMenu());

        // too few coins: "Town Development" is refused
        Program.Step("tap 418 296");
        Program.Step("seconds 1");
        Program.Step("tap 352 242");
        Program.Step("seconds 1");
        Assert.False(menu.isOrdinanceEnabled(2));
        // The new mayor has no coins, so the ordinance is refused and nothing is paid.
        Assert.Equal(0, pbs.hudcontrol.coins);

        // with coins it is enacted: paid, kept, and the upgrades cost 85 %
        pbs.hudcontrol.addToCoins(5000);
        Program.Step("tap 418 296");
        Program.Step("seconds 1");
        Program.Step("tap 352 242");
        Program.Step("seconds 1");
        Assert.True(menu.isOrdinanceEnabled(2));
        // 5000 - 4250 = 750 is paid for the ordinance.
        Assert.Equal(4250, pbs.hudcontrol.coins);
        Assert.NotNull(PreviewLabs.PlayerPrefs.GetString("Ordinances"));
        Assert.Equal(85, pbs.townFeatureUI.featureDiscount);

        // back in the town hall menu, Town upgrades: the first, the 3 Tier Fountain (2400), bought at 2040
        Program.Step("tap 850 600");
        Program.Step("seconds 2");
        Assert.Equal(MenuControl.Menus.TOWNHALL_MENU, menu.getOpenMenu());
        Program.Step("tap 632 465");
        Program.Step("seconds 2");
        Program.Step("tap 512 250");
        Program.Step("seconds 1");
        Program.Step("tap 352 242");
        Program.Step("seconds 1");
        // The upgrade costs 2400 × 85 % = 2040, and 4250 - 2040 = 2210.
        Assert.Equal(2210, pbs.hudcontrol.coins);
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.SCROLL, 0));
        Assert.True(world.Logged("VT.ECONOMY.BUY_UPGRADE"));
    }

    /// <summary>Plays on until the text is on screen, closing the panels that open meanwhile (a text of several
    /// lines; their button at 512 133); fails after a minute and a half of play.</summary>
    static string PlayUntilOnScreen(ClockAndMenuTests.StartAt game, string text)
    {
        // Each round plays five seconds, so rounds 0 to 85 give 90 seconds before the assert
        // fails.
        for (int seconds = 0; ; seconds += 5)
        {
            string screen = game.Screen();
            if (screen.Contains(text))
                return screen;
            Assert.True(seconds < 90, "not seen: " + text + ":\n" + game.Tail());
            // A screen with a line break is taken as an open panel and closed at its button;
            // otherwise one frame is stepped, then five seconds.
            game.Step(screen.Contains('\n') ? "tap 512 133" : "frames 1", "seconds 5");
        }
    }

    [Fact]
    public void J29_TheLotteryDrawnAtSevenWithTheMayorsTicket()
    {
        // the ticket bought in the general store (as its purchase sets it) once a lottery missed overnight is drawn,
        // kept when the game quits
        PlayerBehaviourScript pbs = StartAgain();
        TownTests.CloseTutorial(pbs);
        PreviewLabs.PlayerPrefs.SetBool("HASLOTTERYTICKET", true);
        string mayor = pbs.hudcontrol.playerName.text;
        int coins = pbs.hudcontrol.coins;
        Program.Step("quit");

        // tonight's lottery, if the town's first day still holds it, else the next lottery day's (Tuesday, Thursday,
        // Saturday, Sunday), its day begun at five
        DateTime day = DateTime.Now.AddHours(-5).Date;
        // The do-while moves at least one day forward, then on to the next lottery weekday.
        if (!PreviewLabs.PlayerPrefs.GetBool("Lottery"))
            do day = day.AddDays(1); while (day.DayOfWeek is not (DayOfWeek.Tuesday or DayOfWeek.Thursday or DayOfWeek.Saturday or DayOfWeek.Sunday));
        DateTime evening = day.AddHours(18).AddMinutes(55);
        // If 18:55 has already passed today, the game starts at the present time instead.
        using (var game = new ClockAndMenuTests.StartAt(Application.persistentDataPath, evening > DateTime.Now ? evening : DateTime.Now))
        {
            // from 18:55 the lottery is called and the townsfolk sent to gather in the town square
            PlayUntilOnScreen(game, "Lottery is about to take place");

            // at seven a winner is drawn: 500 coins if it is the mayor
            game.SetClock(day.AddHours(19).AddSeconds(15));
            // The clock is set to 15 seconds past seven before the winner is drawn.
            string screen = PlayUntilOnScreen(game, "The winner of the latest lottery is");
            // The non-greedy match takes the name between "latest lottery is" and "who wins",
            // ignoring the whitespace around it.
            bool won = Regex.Match(screen, "latest lottery is\\s+(.+?)\\s+who wins").Groups[1].Value == mayor;
            // Single requires exactly one play. For example, 120 coins and a win give
            // coinsBalance=620, win=500.
            Assert.Single(game.Lines("^Swrve: event VT.ECONOMY.LOTTO_PLAY \\{totalPlays=1, days=\\d+, coinsBalance=" + (coins + (won ? 500 : 0)) + ", win=" + (won ? 500 : 0) + "\\}$"));
        }
    }
}
