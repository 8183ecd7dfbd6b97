using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The tools and the land (J11-J16) in one town, through the start's own input lines: taps on the ground and on the
/// tool tray, a double tap to swing a tool. What a new player finds only after long play (a tool, a seed, a rock or a
/// tree beside them) comes from the game's own methods that give it in play.
/// </summary>
public class ToolTests : IClassFixture<PlayingTown>
{
    const HUDControl.UIObjectID TOOL = HUDControl.UIObjectID.TOOL;
    const int SHOVEL = 3, MACHETE = 6, PICKAXE = 9, WATERINGCAN = 12, AXE = 15;

    readonly PlayingTown town;
    PlayerBehaviourScript pbs { get { return town.Pbs; } }

    public ToolTests(PlayingTown town) { this.town = town; }

    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
    }

    static void RunUntil(Func<bool> done)
    {
        TownTests.RunUntil(done, 60 * 30);
    }

    static bool Showing(string text)
    {
        return GUI.labelsThisFrame.Any(label => label.Contains(text));
    }

    /// <summary>A free spot of the town's grid, a few steps from the player.</summary>
    Vector3 Spot(float dx, float dz)
    {
        return pbs.findNearestEmptyGridSpaceForTarget(pbs.player.transform.position + new Vector3(dx, 0, dz));
    }

    bool Flag(string name)
    {
        return Field<bool>(pbs, name);
    }

    /// <summary>
    /// Plays a step until it takes: a tutorial panel that opens meanwhile (they open as the player gets a tool, comes
    /// near a weed...) takes the taps, so it is closed and the step played again.
    /// </summary>
    void Until(Func<bool> taken, Action step)
    {
        // At most four tries (attempts 0 to 3), each given up to 180 frames. A tutorial panel is
        // closed before every try.
        for (int attempt = 0; ; attempt++)
        {
            TownTests.CloseTutorial(pbs);
            step();
            for (int frame = 0; frame < 60 * 3 && !taken(); frame++)
                EngineLoop.Step();
            // Checked again because the frame loop may have ended on its limit.
            if (taken())
                return;
            Assert.True(attempt < 3, "the step did not take");
        }
    }

    /// <summary>A tap (twice: a double tap) on the screen point of a place in town.</summary>
    static void Tap(Vector3 place, bool twice = false)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(place);
        // The taps of a double tap go in with no frame between them.
        for (int i = twice ? 2 : 1; i > 0; i--)
            Program.Step("tap " + (int)p.x + " " + (int)p.y);
    }

    /// <summary>A tap on a button the game shows over the town ("dig", "pick").</summary>
    static void Tap(GUITexture button)
    {
        // A zero-width inset means the button is not laid out yet, and a tap at its middle would
        // land on its corner.
        RunUntil(() => button.gameObject.activeSelf && button.pixelInset.width > 0);
        Program.Step("seconds 1");
        Rect r = button.pixelInset;
        Program.Step("tap " + (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2));
    }

    /// <summary>An item into the inventory, as a pick-up or a purchase gives it, unless the player has one.</summary>
    void Give(HUDControl.UIObjectID id, int type)
    {
        // The guard keeps a second copy out of the inventory when the player already has the item.
        if (!pbs.hudcontrol.doesPlayerHaveThis(id, type))
            pbs.hudcontrol.addObjectToInventory(id, type);
    }

    int Carried()
    {
        return Field<GUITexture[]>(pbs.hudcontrol, "uiIcons").Count(icon => icon != null);
    }

    int Icon(HUDControl.UIObjectID id, int type)
    {
        int[] ids = Field<int[]>(pbs.hudcontrol, "uiIconID");
        GUITexture[] icons = Field<GUITexture[]>(pbs.hudcontrol, "uiIcons");
        // First throws when the item is not in the inventory, so callers give it beforehand.
        return Enumerable.Range(0, HUDControl.MAXICONS).First(i => icons[i] != null && ids[i] == (int)id && pbs.hudcontrol.uiIconTypeID[i] == type);
    }

    /// <summary>The screen point of an icon's slot in the tool tray (the slots from 30 on, 77 apart).</summary>
    Vector2 Tray(int icon)
    {
        int[] grid = Field<int[]>(pbs.hudcontrol, "uiIconsGridPos");
        // Tray slots are numbered from 30. grid is the same array the swap writes into, so the
        // position below is the new one. Worked example: slot 32 gives x = 195 + 77 * 2 = 349.
        if (grid[icon] < 30)
            pbs.hudcontrol.swapToToolTray(icon);	// the player drags it from the pockets into the tray
        return new Vector2(195 + 77 * (grid[icon] - 30), 48);
    }

    /// <summary>A tool into the inventory and in hand.</summary>
    void Hold(int tool)
    {
        Give(TOOL, tool);
        Select(TOOL, tool);
    }

    /// <summary>Selects an item by a tap on its icon in the tool tray (a seed or fertiliser is used at once).</summary>
    void Select(HUDControl.UIObjectID id, int type)
    {
        int icon = Icon(id, type);
        GUITexture[] icons = Field<GUITexture[]>(pbs.hudcontrol, "uiIcons");
        GUITexture selected = icons[icon];
        // A seed or fertiliser is used at once, so its icon being replaced also counts as taken.
        Until(() => pbs.hudcontrol.uiIconEnabled[icon] > 0 || icons[icon] != selected, () => {
            Vector2 slot = Tray(icon);
            Program.Step("tap " + slot.x + " " + slot.y);
        });
    }

    /// <summary>With the shovel: a double tap targets the spot and "dig" digs there, or fills the hole there.</summary>
    void Dig(Vector3 spot)
    {
        // Digging and filling both change totalholes, so the count taken before tells when the
        // "dig" has played out.
        int holes = pbs.totalholes;
        Until(() => pbs.targetWithShovel, () => Tap(spot, true));
        Until(() => !pbs.targetWithShovel, () => Tap(pbs.shovelLabel));
        RunUntil(() => pbs.totalholes != holes);
        Program.Step("seconds 2");
    }

    /// <summary>A double tap on a rock or a tree, then the swing plays out.</summary>
    void Swing(Vector3 target, string animation)
    {
        Animation anim = pbs.playerOPC.cg.GetComponent<Animation>();
        // The pending flags count as taken, because the player may first walk to the target before
        // the swing starts.
        Until(() => anim.IsPlaying(animation) || pbs.pickaxePending || pbs.axePending, () => Tap(target, true));
        for (int frame = 0; !anim.IsPlaying(animation); frame++)
        {
            Assert.True(frame < 60 * 30, "the swing did not start");
            if (pbs.menuControl.isMenuOpen())	// a tutorial panel that opens on the way holds the walk
                TownTests.CloseTutorial(pbs);
            EngineLoop.Step();
        }
        RunUntil(() => !anim.IsPlaying(animation));
    }

    /// <summary>A tap on something lying in town: the player walks there and picks it up.</summary>
    void PickUp(GameObject thing, string gathering)
    {
        // A null thing was picked up and destroyed before the flag was seen.
        Until(() => thing == null || Flag(gathering), () => Tap(thing.transform.position));
        RunUntil(() => !Flag(gathering));
    }

    /// <summary>A tap on a grown plant or vegetable: the player walks there, and "pick" pulls it.</summary>
    void Harvest(Vector3 place, string what)
    {
        Until(() => Flag("playerGathering" + what), () => Tap(place));
        Until(() => Field<int>(pbs, "playerGathering" + what + "Phase") >= 4, () => Tap(pbs.pickLabel));
        RunUntil(() => !Flag("playerGathering" + what));
    }

    bool HoleAt(Vector3 spot)
    {
        // Only the first totalholes entries are live. Only x and z are compared, since a hole's
        // height can differ from the spot's.
        return pbs.holes.Take(pbs.totalholes).Any(h => h != null && h.transform.position.x == spot.x && h.transform.position.z == spot.z);
    }

    int PlantAt(Vector3 spot)
    {
        PlantControl plants = pbs.plantControl;
        return Enumerable.Range(0, plants.totalPlants).FirstOrDefault(i => plants.plantObject[i] != null
            && plants.plantX[i] * 2 == spot.x && plants.plantZ[i] * 2 == spot.z, -1);
    }

    [Fact]
    public void J11_TheShovelDigsUpWhatIsBuriedFillsTheHoleAndWearsOut()
    {
        Hold(SHOVEL);
        Assert.True(pbs.playerHasShovel);

        // a pickup buried beside the player, as the town hides its pickups
        Vector3 spot = Spot(6, 10);
        int buried = pbs.totalDroppedObjects;
        // The grid cell is half the world spot. The buried pickup takes index totalDroppedObjects
        // as it was before this call.
        pbs.restoreDroppedObject(9, 10, (int)spot.x / 2, (int)spot.z / 2, true, 0, 0, 99, 0);
        Dig(spot);
        Assert.True(HoleAt(spot));
        Assert.StartsWith("You found a", pbs.hudcontrol.actiontext.text);
        Assert.False(pbs.droppedObjectHidden[buried]);
        int[] used = Field<int[]>(pbs.hudcontrol, "uiIconUsed");
        int shovel = Icon(TOOL, SHOVEL);
        Assert.Equal(1, used[shovel]);

        Dig(spot);
        Assert.False(HoleAt(spot));

        // the first shovel breaks at its twentieth hole
        while (used[shovel] < 19)
            pbs.hudcontrol.useTool(-1);
        Dig(Spot(-6, 10));
        Assert.False(pbs.playerHasShovel);
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(TOOL, SHOVEL));
    }

    [Fact]
    public void J12_TheMacheteCutsTallGrassThatGrowsBackAndWhatItDropsIsPickedUp()
    {
        Hold(MACHETE);
        Assert.True(pbs.playerHasMachete);

        // a tuft of tall grass beside the player, as the town's grass grows
        Vector3 spot = Spot(0, 4);
        int g = Field<int>(pbs, "totalGrass");
        // Planted a full growth time ago, the grass is fully grown.
        pbs.createGrass(0, (int)spot.x / 2, (int)spot.z / 2, pbs.systemTime - PlayerBehaviourScript.grassGrowTime, false);
        float height = pbs.grassObject[g].transform.localScale.z;

        // grown grass is cut down to half its growth and grows back from there; a second cut clears it
        Swing(spot, "usemachete");
        // The ten units of slack allow for systemTime moving between the cut and this check.
        long halfGrown = pbs.systemTime - PlayerBehaviourScript.grassGrowTime / 2;
        Assert.InRange(pbs.grassPlantedTime[g], halfGrown - 10, halfGrown);
        Assert.True(pbs.grassObject[g].transform.localScale.z < height);
        Swing(spot, "usemachete");
        Assert.True(pbs.grassObject[g] == null);
        Assert.Equal(2, Field<int[]>(pbs.hudcontrol, "uiIconUsed")[Icon(TOOL, MACHETE)]);

        // what a lucky cut drops (a pack of carrot seeds) is picked up with a tap
        Assert.True(pbs.dropObjectFromGrass(21, 1, false, spot));
        GameObject seeds = pbs.droppedObjects[pbs.totalDroppedObjects - 1];
        Program.Step("seconds 2");
        PickUp(seeds, "playerGatheringObject");
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.VEGSEEDPACKS, 1));
    }

    [Fact]
    public void J13_ThePickaxeBreaksARockAndItsMineralIsPickedUp()
    {
        Hold(PICKAXE);
        Assert.True(pbs.playerHasPickaxe);

        // a rock with a common mineral in it (three hits), as the town hides them
        Vector3 spot = Spot(0, 8);
        pbs.mineralControl.spawnMineralInRock(6, spot);
        // The mineral just spawned is the last one.
        int rock = pbs.mineralControl.totalMinerals - 1;
        for (int hit = 0; hit < 3; hit++)
        {
            Assert.False(pbs.mineralControl.isMineralCollectable(rock));
            Swing(spot, "usepickaxe");
        }
        Assert.True(pbs.mineralControl.isMineralCollectable(rock));

        PickUp(pbs.mineralControl.mineralObjects[rock], "playerGatheringMineral");
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.MINERAL, 6));
    }

    [Fact]
    public void J14_TheAxeFellsAGrownTreeForLumberTowardsTheFirstHome()
    {
        Hold(AXE);
        Assert.True(pbs.playerHasAxe);
        int lumber = pbs.hudcontrol.getTotalLumber();

        // a grown tree beside the player, as the town plants them
        Vector3 spot = Spot(0, 10);
        pbs.treeControl.initNewTree(TreeControl.TREE2TOWN, spot, true);
        int trees = pbs.treeControl.totalTrees;
        GameObject tree = pbs.treeControl.trees[trees - 1];
        for (int hit = 0; hit < 3; hit++)
            Swing(tree.transform.position, "useaxe");
        // The tree is removed over some frames after the last hit, one fewer in all.
        RunUntil(() => pbs.treeControl.totalTrees == trees - 1);
        Assert.Equal(lumber + 1, pbs.hudcontrol.getTotalLumber());
    }

    [Fact]
    public void AYoungTreeIsNotChopped()
    {
        Hold(AXE);

        // a sapling, as planting a tree seed leaves one
        Vector3 spot = Spot(-6, 8);
        pbs.treeControl.initNewTree(TreeControl.TREE1TOWN, spot, false);
        int trees = pbs.treeControl.totalTrees;
        Until(() => Showing("This tree hasn't fully grown"), () => Tap(spot, true));
        Program.Step("seconds 3");
        Assert.Equal(trees, pbs.treeControl.totalTrees);
        // The sapling is not marked as felled.
        Assert.Equal(0, pbs.treeControl.fellTree[trees - 1]);
    }

    [Fact]
    public void J15_WhatIsPlantedIsWateredFertilisedHarvestedAndStaysAfterASecondStart()
    {
        HUDControl.UIObjectID plant = HUDControl.UIObjectID.PLANT, seeds = HUDControl.UIObjectID.VEGSEEDPACKS;
        Give(TOOL, SHOVEL);
        Give(plant, 5);
        Give(seeds, 0);
        Give(TOOL, WATERINGCAN);
        Give(HUDControl.UIObjectID.GARDENING, 0);
        Vector3 flowerBed = Spot(4, 8), vegBed = Spot(-4, 8), open = Spot(0, 14);

        // a flower and a pack of potato seeds, each selected beside a hole just dug
        Select(TOOL, SHOVEL);
        Dig(flowerBed);
        Select(plant, 5);
        // Selecting the plant beside a fresh hole plants it at once.
        RunUntil(() => PlantAt(flowerBed) >= 0 && !pbs.playerPlanting);
        Select(TOOL, SHOVEL);
        Dig(vegBed);
        Select(seeds, 0);
        RunUntil(() => pbs.farmingControl.vegExistsAt(vegBed) && !pbs.playerPlanting);
        Select(TOOL, SHOVEL);
        Dig(open);

        // the watering can and the fertiliser
        int flower = PlantAt(flowerBed);
        Select(TOOL, WATERINGCAN);
        Until(() => Flag("playerWateringPlant"), () => Tap(flowerBed));
        RunUntil(() => pbs.plantControl.plantWateredTime[flower] > 0);
        Select(HUDControl.UIObjectID.GARDENING, 0);
        RunUntil(() => pbs.plantControl.plantFertilized[flower] == 1 && !pbs.playerFertilizing);
        long watered = pbs.plantControl.plantWateredTime[flower];

        // a second start on the same save brings the beds and the hole back
        town.World.Log.Clear();
        pbs.bigSaveAll();
        RunUntil(() => town.World.Logged("Veltalia API Save Succeeded!"));
        // The scene goes; StartLoaded starts again from the saved game, and the new player object
        // replaces the old one.
        EngineLoop.Reset();
        town.Pbs = TownTests.StartLoaded();
        TownTests.CloseTutorial(pbs);
        // Indices can change across a load, so the flower is looked up again.
        flower = PlantAt(flowerBed);
        Assert.True(flower >= 0);
        Assert.Equal(watered, pbs.plantControl.plantWateredTime[flower]);
        Assert.Equal(1, pbs.plantControl.plantFertilized[flower]);
        Assert.True(pbs.farmingControl.vegExistsAt(vegBed));
        Assert.True(HoleAt(open));

        // the grown flower and a grown vegetable are harvested into the inventory
        Harvest(flowerBed, "Plant");
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(plant, 5));
        Vector3 carrots = Spot(-6, 4);
        // Planted 90 * 60 = 5400 units of systemTime ago, the carrots count as grown.
        pbs.farmingControl.createVeg(1, (int)carrots.x / 2, (int)carrots.z / 2, pbs.systemTime - 90 * 60, false);
        Program.Step("seconds 1");
        Harvest(carrots, "Veg");
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.FRUITANDVEG, 1));
    }

    [Fact]
    public void J16_ObjectsArePickedUpAndDroppedAndGarbageIsCleared()
    {
        // the tutorial's first tools (shovel, axe, machete, pickaxe, net), dropped beside the player
        int[] tools = { SHOVEL, AXE, MACHETE, PICKAXE, 0 };
        GameObject[] dropped = new GameObject[tools.Length];
        for (int k = 0; k < tools.Length; k++)
        {
            // World x runs -8, -4, 0, 4, 8 for the five tools.
            pbs.dropObjectAtPos(0, tools[k], 0, Spot(4 * k - 8, 6));
            dropped[k] = pbs.droppedObjects[pbs.totalDroppedObjects - 1];
        }
        int carried = Carried();
        foreach (GameObject tool in dropped)
            PickUp(tool, "playerGatheringObject");
        Assert.Equal(carried + tools.Length, Carried());

        // the net's icon dragged out of the tray drops it beside the player; a tap picks it up again
        Program.Step("seconds 2");
        Vector2 slot = Tray(Icon(TOOL, 0));
        Until(() => Carried() < carried + tools.Length,
            () => Program.Step("drag " + slot.x + " " + slot.y + " 512 450 20"));
        Assert.Equal(carried + tools.Length - 1, Carried());
        // The net just dropped is the last dropped object.
        GameObject net = pbs.droppedObjects[pbs.totalDroppedObjects - 1];
        Program.Step("seconds 2");
        PickUp(net, "playerGatheringObject");
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(TOOL, 0));

        // a tap on garbage clears it
        pbs.garbageControl.createRandomGarbage(GarbageControl.garbageType.GARBAGE, Spot(0, 8), 1, 4);
        int garbage = pbs.garbageControl.totalGarbage;
        PickUp(pbs.garbageControl.garbageObjects[garbage - 1], "playerGatheringGarbage");
        Assert.Equal(garbage - 1, pbs.garbageControl.totalGarbage);
    }
}
