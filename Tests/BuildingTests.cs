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

        // the ghost dragged beside the player, rotated by a tap, confirmed
        SelectFirstItem(pbs);
        GameObject ghost = GameObject.Find("features 3(Clone)");
        DragGhostTo(pbs, pbs.player.transform.position + new Vector3(6, 0, 0));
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

        // a second start brings it back; a demolition order takes it down
        pbs.bigSaveAll();
        EngineLoop.Reset();
        pbs = TownTests.StartLoaded();
        TownTests.CloseTutorial(pbs);
        Assert.Equal(1, pbs.tfc.getTotTownFeatures());
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEMOLITION, 0);	// as the general store sells it
        SelectFirstItem(pbs);
        Assert.True(pbs.tfc.demolishingFeature);
        Program.Step("tap 154 573");
        Program.Step("seconds 1");
        Assert.Equal(0, pbs.tfc.getTotTownFeatures());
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
}
