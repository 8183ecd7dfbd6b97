using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Building the town (issue 13) through the start's own scene and input lines: town upgrades, a house from a deed,
/// ordinances, capital projects. What play hands over (a scroll as bought, a deed, coins) is given by the game's own
/// methods that give it in play; later device clocks run the start as a child process under faketime.
/// </summary>
public class BuildingTests : IDisposable
{
    readonly TestWorld world = new TestWorld();

    public void Dispose() { world.Dispose(); }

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
        Program.Step(FormattableString.Invariant($"drag 512 400 {to.x:0} {to.y:0} 10"));
        Program.Step("seconds 1");
    }

    /// <summary>The start run as a child process on this save folder and server, its device clock at the given time.</summary>
    static string RunStartUnderFaketime(string time, string serverUrl, string input)
    {
        var start = new ProcessStartInfo("faketime") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        foreach (string argument in new[] { time, "dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll") })
            start.ArgumentList.Add(argument);
        start.Environment["VT_SAVE_DIR"] = Application.persistentDataPath;
        start.Environment["VT_SOCIALAPI_SERVER"] = serverUrl;
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void J24_AnUpgradePlacedRotatedKeptAndDemolished()
    {
        PlayerBehaviourScript pbs = TownTests.StartPlaying();
        TownFeatureControl tfc = pbs.tfc;
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.SCROLL, 3);	// as buying the upgrade gives it

        // Cancel leaves nothing
        SelectFirstItem(pbs);
        Assert.True(tfc.placingFeature);
        Program.Step("tap 154 363");
        Program.Step("seconds 1");
        Assert.False(tfc.placingFeature);
        Assert.Equal(0, tfc.getTotTownFeatures());

        // the ghost dragged beside the player, away from the buildings, rotated by a tap, confirmed
        SelectFirstItem(pbs);
        GameObject ghost = GameObject.Find("features 3(Clone)");
        DragGhostTo(pbs, pbs.player.transform.position + new Vector3(0, 0, -8));
        Program.Step("tap 700 300");
        Program.Step("seconds 1");
        Assert.Equal(90f, ghost.transform.rotation.eulerAngles.y, 1f);
        Program.Step("tap 154 573");
        Program.Step("seconds 1");
        Assert.False(tfc.placingFeature);
        Assert.Equal(1, tfc.getTotTownFeatures());
        Assert.True(tfc.getFeatureBeautyLevel() > 0f);
        Assert.True(pbs.cutsceneOn);
        Assert.True(world.Logged("VT.ECONOMY.USE_UPGRADE"));
        TownTests.RunUntil(() => !pbs.cutsceneOn, 60 * 30);

        // kept on the device and the server; a demolition order takes it down
        pbs.bigSaveAll();
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEMOLITION, 0);	// as the general store sells it
        SelectFirstItem(pbs);
        Assert.True(tfc.demolishingFeature);
        Program.Step("tap 154 573");
        Program.Step("seconds 1");
        Assert.Equal(0, tfc.getTotTownFeatures());

        // a second start on the save brings back the upgrade it holds
        EngineLoop.Reset();
        pbs = TownTests.StartLoaded();
        Assert.Equal(1, pbs.tfc.getTotTownFeatures());
    }

    [Fact]
    public void J25_AHouseBuiltFromADeed()
    {
        PlayerBehaviourScript pbs = TownTests.StartPlaying();
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEED, 0);	// as Mrs Mottershead hands it over
        SelectFirstItem(pbs);
        Assert.True(pbs.tfc.placingFeature);

        // dragged onto a free plot, where the house snaps, then confirmed
        int plot = Enumerable.Range(4, 4).First(i => pbs.generatedTown.buildingPlots[i].GetComponent<BuildingPlotControl>().houseRef == -1);
        DragGhostTo(pbs, pbs.generatedTown.buildingPlots[plot].transform.position + new Vector3(4, 0, 16));
        Program.Step("tap 154 573");
        Program.Step("seconds 3");
        plot = PreviewLabs.PlayerPrefs.GetInt("Player House") - 1;
        Assert.True(plot >= 0);
        Assert.True(PreviewLabs.PlayerPrefs.GetLong("PHR") > 0);
        Assert.True(world.Logged("VT.BUILDING.START_BUILD"));
        Assert.True(world.Logged("VT: Set Notification Your new house is complete!"));
        Assert.True(pbs.generatedTown.buildingPlots[plot].GetComponent<BuildingPlotControl>().constructionStartedTime > 0);

        // eleven minutes later, a second start: the house is complete and its notification cancelled
        Program.Step("seconds 5");
        string output = RunStartUnderFaketime("+11 minutes", world.Server.Url, "seconds 30\nquit\n");
        Assert.Contains("Construction Complete", output);
        Assert.Contains("EtceteraAndroid: cancel notification", output);
        Assert.Contains("VT.BUILDING.COMPLETE_BUILD", output);
    }

    [Fact]
    public void J26_AnOrdinanceEnactedAtTheTownHallAndAnUpgradeBoughtAtItsDiscount()
    {
        PlayerBehaviourScript pbs = TownTests.StartPlaying();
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
        Assert.Equal(0, pbs.hudcontrol.coins);

        // with coins it is enacted: paid, kept, and the upgrades cost 85 %
        pbs.hudcontrol.addToCoins(5000);
        Program.Step("tap 418 296");
        Program.Step("seconds 1");
        Program.Step("tap 352 242");
        Program.Step("seconds 1");
        Assert.True(menu.isOrdinanceEnabled(2));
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
        Assert.Equal(2210, pbs.hudcontrol.coins);
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.SCROLL, 0));
        Assert.True(world.Logged("VT.ECONOMY.BUY_UPGRADE"));
    }

    [Fact]
    public void J27_TheLakeRepairedByTheTownsfolk()
    {
        PlayerBehaviourScript pbs = TownTests.StartPlaying();
        CapitalProjectsControl projects = pbs.cpc;
        pbs.hudcontrol.addToCoins(1000);	// as the mayor's salary pays
        Vector3 sign = GameObject.Find("Lake Sign").transform.position;

        // the player walks towards the lake until its sign is in view, and taps it (its first tap tells about it)
        for (int i = 0; i < 20 && OnScreen(pbs, sign) is Vector3 s && !(s.z > 0 && s.x > 100 && s.x < 900 && s.y > 200 && s.y < 600); i++)
        {
            TownTests.CloseTutorial(pbs);
            Vector3 step = OnScreen(pbs, pbs.player.transform.position + (sign - pbs.player.transform.position).normalized * 12f);
            Program.Step(FormattableString.Invariant($"tap {step.x:0} {Mathf.Max(step.y, 150):0}"));
            Program.Step("seconds 3");
        }
        for (int i = 0; i < 3 && pbs.menuControl.getOpenMenu() != MenuControl.Menus.CAPITAL_PROJECTS_MENU; i++)
        {
            TownTests.CloseTutorial(pbs);
            Vector3 base3 = OnScreen(pbs, sign + new Vector3(0, 3, 0)), left = OnScreen(pbs, sign + new Vector3(-1, 3, 0));
            Program.Step(FormattableString.Invariant($"tap {base3.x:0} {base3.y + (base3.x - left.x) * 4 / 2.5f:0}"));
            Program.Step("seconds 2");
        }
        Assert.Equal(CapitalProjectsControl.capitalProjects.REPAIR_LAKE, projects.potentialProject);
        Assert.True(projects.projectAvailable);

        // Start: the day's coins are paid, and the townsfolk go to work on it
        Program.Step("tap 362 169");
        Program.Step("seconds 3");
        Assert.Equal(CapitalProjectsControl.capitalProjects.REPAIR_LAKE, projects.currentProject);
        Assert.Equal(600, pbs.hudcontrol.coins);
        Assert.Contains(pbs.otherCharacters.Take(pbs.totalNPCs), npc => npc.GetComponent<NPCControl>().currentBehaviour == NPCControl.behaviours.WORKONCAPITALPROJECT);
        pbs.bigSaveAll();
        Assert.NotNull(PreviewLabs.PlayerPrefs.GetString("PROJECTS"));

        // its last day done, the lake opens with its cutscene
        projects.completeCapitalProject(CapitalProjectsControl.capitalProjects.REPAIR_LAKE);
        Assert.True(pbs.cutsceneOn);
        TownTests.RunUntil(() => !pbs.cutsceneOn, 60 * 30);
        Assert.True(projects.capitalProjectIsComplete(CapitalProjectsControl.capitalProjects.REPAIR_LAKE));
    }
}
