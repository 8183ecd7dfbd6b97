using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: the game's prefs store (J2) and the town's paths (J5).</summary>
public class RuleTests : IDisposable
{
    readonly TestWorld world = new TestWorld();

    public void Dispose() { world.Dispose(); }

    [Fact]
    public void PrefsRoundTripOnTheDeviceAndFromTheServer()
    {
        // Separators, a backslash and a control character, which the saved text must keep.
        string awkward = "a:b;c\\d\u0001e";
        PreviewLabs.PlayerPrefs.SetString("Name", awkward);
        PreviewLabs.PlayerPrefs.SetString("Plants", "ab\0\0\0");   // a char buffer saved whole ends at its first '\0'
        PreviewLabs.PlayerPrefs.SetInt("Coins", 1500);
        PreviewLabs.PlayerPrefs.SetLong("Time", 63932525945L);
        PreviewLabs.PlayerPrefs.SetBool("Intro", true);
        PreviewLabs.PlayerPrefs.saveGameOnDevice();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));

        // The store is emptied, so whatever the load puts back comes from the file; a missing
        // string is null.
        PreviewLabs.PlayerPrefs.DeleteAll();
        Assert.Null(PreviewLabs.PlayerPrefs.GetString("Name"));
        PreviewLabs.PlayerPrefs.loadGameFromDevice();
        Assert.Equal(awkward, PreviewLabs.PlayerPrefs.GetString("Name"));
        Assert.Equal("ab", PreviewLabs.PlayerPrefs.GetString("Plants"));
        Assert.Equal(1500, PreviewLabs.PlayerPrefs.GetInt("Coins"));
        Assert.Equal(63932525945L, PreviewLabs.PlayerPrefs.GetLong("Time"));
        Assert.True(PreviewLabs.PlayerPrefs.GetBool("Intro"));
        // A missing key returns the default given.
        Assert.Equal(7, PreviewLabs.PlayerPrefs.GetInt("Missing", 7));

        // a cloud save (the same text the device keeps) is read into a second store to look at, or replaces the game
        PreviewLabs.PlayerPrefs.SetString("DeviceUUID", "other-device");
        PreviewLabs.PlayerPrefs.saveGameOnDevice();
        string cloud = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
        PreviewLabs.PlayerPrefs.DeleteAll();
        // handleServerLoad2 fills only the second store: GetString2 sees the cloud's value, and
        // the game's store stays empty.
        PreviewLabs.PlayerPrefs.handleServerLoad2(cloud);
        Assert.Equal("other-device", PreviewLabs.PlayerPrefs.GetString2("DeviceUUID"));
        Assert.Null(PreviewLabs.PlayerPrefs.GetString("DeviceUUID"));
        // handleServerLoad replaces the game's own values with the cloud's.
        PreviewLabs.PlayerPrefs.handleServerLoad(cloud);
        Assert.Equal(awkward, PreviewLabs.PlayerPrefs.GetString("Name"));
        Assert.Equal("other-device", PreviewLabs.PlayerPrefs.GetString("DeviceUUID"));
    }

    [Fact]
    public void PathsGoAroundWallsAndNotThroughThem()
    {
        // a wall across x = 0 from z = -20 to 20: a way round it at either end, none when it is closed
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 1, 0);
        // Centred at x 0 and z 0: 2 wide (x -1 to 1) and 40 long (z -20 to 20).
        wall.AddComponent<BoxCollider>().size = new Vector3(2, 2, 40);
        var pfc = new GameObject("Paths").AddComponent<PathfindingControl>();
        pfc.InitializePathfinder();
        Assert.False(pfc.getWalkable(new Vector3(0, 0, 5)));
        Assert.True(pfc.getWalkable(new Vector3(-10, 0, 5)));

        // A 4000-int buffer for the path; location and length are one-element out parameters.
        int[] bank = new int[4000], location = new int[1], length = new int[1];
        // 1: a path was found.
        Assert.Equal(1, pfc.FindPath(bank, location, length, -10, 0, 10, 0));
        Vector3[] points = pfc.getPathPoints(bank, length);
        Assert.All(points, p => Assert.True(pfc.getWalkable(p)));
        // The way round passes an end of the wall, where |z| reaches 20.
        Assert.Contains(points, p => Mathf.Abs(p.z) >= 20);
        Assert.Equal(10f, points[points.Length - 1].x, 1f);

        // walls all round the target: no path
        pfc.updateNodes(new Bounds(new Vector3(10, 0, 0), new Vector3(8, 2, 8)), 1);
        pfc.updateNodes(new Bounds(new Vector3(10, 0, 0), new Vector3(4, 2, 4)), 0);
        Assert.Equal(0, pfc.FindPath(bank, location, length, -10, 0, 10, 0));
    }
}
