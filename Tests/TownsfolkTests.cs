using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>
/// The townsfolk: talking, favours and deliveries, feeding, the town hall, adoption and succession, story
/// quests, played in one town through the start's input lines.
/// </summary>
[TestCaseOrderer("TownsfolkTests+ByName", "Tests")]
public class TownsfolkTests : IClassFixture<PlayingTown>
{
    /// <summary>The tests play on in job order (a townsperson's death, in J9, is mourned in the talks after it; J33
    /// ends far out of town).</summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            // The number between the first character and the first underscore: J7 gives 7, J30
            // gives 30. Numeric order runs J9 before J23 and J30 before J33. A name without that
            // shape makes int.Parse or Substring throw.
            return testCases.OrderBy(t => int.Parse(t.TestMethod.Method.Name.Substring(1, t.TestMethod.Method.Name.IndexOf('_') - 1)));
        }
    }

    readonly TestWorld world;
    readonly PlayerBehaviourScript pbs;

    public TownsfolkTests(PlayingTown town)
    {
        world = town.World;
        pbs = town.Pbs;
        // The town is shared by the class, so state left by one test carries into the next; only
        // the log starts empty.
        world.Log.Clear();
    }

    static string Tap(Vector3 screenPoint)
    {
        // The casts drop the fraction toward zero.
        return "tap " + (int)screenPoint.x + " " + (int)screenPoint.y;
    }

    static Vector3 ScreenPoint(GameObject go)
    {
        return Camera.main.WorldToScreenPoint(go.transform.position);
    }

    static bool OnScreen(GameObject go)
    {
        return OnScreen(go.transform.position);
    }

    static bool OnScreen(Vector3 position)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(position);
        // These margins are narrower than TownTests.TapOn's: 50 at the sides, 100 at the bottom,
        // 70 at the top.
        return p.z > 0 && p.x > 50 && p.x < Screen.width - 50 && p.y > 100 && p.y < Screen.height - 70;
    }

    /// <summary>
    /// A townsperson that suits, the nearest out of doors (one at home comes out, as when its time at home is up: at
    /// night they stay in for minutes), on screen (one far off is called over, as the town's gatherings call them, which
    /// give them five minutes).
    /// </summary>
    NPCControl Townsperson(Func<NPCControl, bool> suits)
    {
        // Anyone at home sorts after everyone out of doors. First throws if nobody suits.
        NPCControl npc = TownTests.Townsfolk(pbs).Where(suits)
            .OrderBy(n => n.atHome ? 1e6f : Vector3.Distance(n.transform.position, pbs.player.transform.position)).First();
        if (npc.atHome)
        {
            // With the private timer at zero, the next frame picks a new behaviour and the
            // townsperson leaves home.
            typeof(NPCControl).GetField("timeToNextBehaviour", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(npc, 0f);
            Program.Step("frames 1");
        }
        // Called over when off screen or more than 30 units from the player.
        if (!OnScreen(npc.gameObject) || Vector3.Distance(npc.transform.position, pbs.player.transform.position) > 30f)
            npc.gotoTownSquare(new[] { 0, 45, -45, 90, -90, 135, -135 }.Select(a => pbs.player.transform.position + Quaternion.Euler(0, a, 0) * new Vector3(0, 0, 8))
                .First(p => pbs.pfc.getWalkableLarge(p, 6f) && OnScreen(p)));
        TownTests.RunUntil(() => OnScreen(npc.gameObject) && npc.currentBehaviour != NPCControl.behaviours.TOWN_SQUARE_EVENT, 60 * 300);	// a cranky one walks at half pace: from across the town, over two minutes
        return npc;
    }

    /// <summary>Drags the map until a place is on screen (the finger moves the town, the camera the other way).</summary>
    void DragMapTo(Vector3 place)
    {
        for (int drags = 0; !OnScreen(place); drags++)
        {
            Assert.True(drags < 40, "not on screen: " + place);
            // The same sign rule as TownTests.TapOn, with 150-pixel drags; at most 40 are made.
            Vector3 away = place - (Camera.main.transform.position + new Vector3(0, 0, 30));
            Vector3 finger = new Vector3(away.x, away.z, 0).normalized * 150;
            Program.Step("drag " + (int)(512 + finger.x) + " " + (int)(400 + finger.y) + " " + (int)(512 - finger.x) + " " + (int)(400 - finger.y) + " 10");
        }
    }

    /// <summary>Runs (double taps on walkable spots on screen) towards a place far off, until the map can be dragged to it.</summary>
    void RunTowards(Vector3 place)
    {
        // Runs until within 40 units, where DragMapTo takes over.
        for (int runs = 0; Vector3.Distance(pbs.player.transform.position, place) > 40f; runs++)
        {
            Assert.True(runs < 40, "not reached: " + place);
            Vector3 player = pbs.player.transform.position, towards = (place - player).normalized;
            // Each angle is tried at 20, 12, 6 and 3 units before the next angle, so the longest
            // straight run comes first. None walkable and on screen throws.
            Vector3 spot = (from a in new[] { 0, 30, -30, 60, -60, 90, -90 } from d in new[] { 20f, 12f, 6f, 3f }
                            select player + Quaternion.Euler(0, a, 0) * towards * d).First(p => pbs.pfc.getWalkable(p) && OnScreen(p));
            Program.Step(Tap(Camera.main.WorldToScreenPoint(spot)));
            // The second tap at the same point makes the double tap, a run rather than a walk.
            Program.Step(Tap(Camera.main.WorldToScreenPoint(spot)));
            Program.Step("seconds 2");
            // A panel opened on the way would hold the next taps.
            TownTests.CloseTutorial(pbs);
        }
    }

    static string TapOn(GUITexture button)
    {
        Rect r = button.pixelInset;
        return Tap(new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0));
    }

    /// <summary>Taps someone and walks up to them until the talk starts (closing a tutorial panel that opens on the way).</summary>
    void TalkTo(GameObject who)
    {
        for (int tries = 0; !pbs.speechDialogOn; tries++)
        {
            Assert.True(tries < 5, "the talk did not start");
            TownTests.CloseTutorial(pbs);
            Program.Step(Tap(ScreenPoint(who)));
            // Waits at most 2400 frames for the talk. An opened panel ends the wait early so the
            // next pass can close it.
            for (int frame = 0; frame < 60 * 40 && !pbs.speechDialogOn && !pbs.menuControl.isMenuOpen(); frame++)
                EngineLoop.Step();
        }
    }

    T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    }

    /// <summary>Taps the talk on until done() holds: a tap advances a bubble, an option "> ..." is answered by tapping it.</summary>
    void TalkUntil(Func<bool> done, int option = 0)
    {
        DialogSpeechControl speech = pbs.dialogSpeechControl;
        for (int taps = 0; !done(); taps++)
        {
            Assert.True(taps < 30, "the talk did not get there");
            // Two seconds per bubble; done() is checked again after the wait so no tap goes past
            // the goal.
            Program.Step("seconds 2");
            if (done())
                return;
            // A player line starting with ">" is an option, answered by tapping it rather than the
            // screen centre.
            if (Field<bool>(speech, "playerSpeechBubbleOn") && pbs.playerDialog[Field<int>(speech, "playerSpeechPnt")].StartsWith(">"))
            {
                Rect bubble = Field<Rect>(speech, "speechBubbleRect");
                // Option rows are 64 apart, the first 30 down, scaled by yoff and counted from the
                // top. For example, height 768, offset 100, yoff 1 gives 638 for option 0 and 574
                // for option 1.
                float y = Screen.height - Field<float>(speech, "optionYOffset") - (64 * option + 30) * Field<float>(speech, "yoff");
                Program.Step(Tap(new Vector3(bubble.x + bubble.width / 2, y, 0)));
            }
            else
                Program.Step("tap 512 400");
        }
    }

    /// <summary>Talks on until the hand-over opens the inventory, then taps the item in it (after the first delivery's
    /// hint, shown once, is tapped away), and waits until it is handed over.</summary>
    void HandOver(int slot)
    {
        TalkUntil(() => pbs.objectHandOver && pbs.hudcontrol.UIOpen);
        Program.Step("seconds 1");
        // The one-time hint is tapped away first so the item tap reaches the inventory.
        if (pbs.hudcontrol.isMessageOn())
            Program.Step("tap 512 400");
        Program.Step(Tap(InventoryIcon(slot)));
        TownTests.RunUntil(() => !pbs.objectHandOver, 60 * 5);
    }

    /// <summary>The screen point of an item in the inventory.</summary>
    Vector3 InventoryIcon(int slot)
    {
        Rect icon = Field<GUITexture[]>(pbs.hudcontrol, "uiIcons")[slot].pixelInset;
        return new Vector3(icon.x + icon.width / 2, icon.y + icon.height / 2, 0);
    }

    /// <summary>An item shown: on the tool tray, or else in the inventory, opened by its pull tab.</summary>
    Vector3 ShowInventoryIcon(int slot)
    {
        Program.Step("frames 1");	// a new icon is laid out
        TownTests.RunUntil(() => Field<float>(pbs.hudcontrol, "uiSlideOff") == 0, 60 * 10);	// the tool tray back on screen (sliding in, its icons take no touch)
        if ((Field<int[]>(pbs.hudcontrol, "uiIconsGridPos")[slot] < 30) != pbs.hudcontrol.UIOpen)	// not on the tool tray: the inventory opens (open, it covers the lower screen: closed for one on the tray)
        {
            Rect tab = pbs.hudcontrol.uiPullTab.pixelInset;
            Program.Step(Tap(new Vector3(tab.x + tab.width / 2, tab.y + tab.height / 2, 0)));
            Program.Step("seconds 1");
        }
        return InventoryIcon(slot);
    }

    /// <summary>A tap on the town hall walks the mayor in (tapped again if a panel or a talk on the way stopped the walk).</summary>
    void EnterTheTownHall()
    {
        // playerEntersHousePhase 0 means the walk in has finished, not only that the room is set.
        Func<bool> inside = () => pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TOWN_HALL && pbs.playerEntersHousePhase == 0;
        for (int tries = 0; !inside(); tries++)
        {
            Assert.True(tries < 3, "the town hall is not entered");
            TownTests.CloseTutorial(pbs);
            if (pbs.speechDialogOn)
                TownTests.TalkThrough(pbs);
            TownTests.TapOn(pbs, GameObject.Find("TownHall"));
            for (int frame = 0; frame < 60 * 40 && !inside(); frame++)
                EngineLoop.Step();
        }
    }

    /// <summary>A tap behind the town hall desk: the mayor walks round and sits down, and the town hall menu opens.</summary>
    void SitAtTheDesk()
    {
        // A point 4 units along z from the curator is where the tap lands.
        Program.Step(Tap(Camera.main.WorldToScreenPoint(pbs.townhallCurator.transform.position + new Vector3(0, 0, 4))));
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.TOWNHALL_MENU, 60 * 10);
        Program.Step("seconds 1");
    }

    /// <summary>A tap on the floor beside the desk stands the mayor up, another walks back towards the exit, and out.</summary>
    void LeaveTheTownHallDesk()
    {
        GameObject exit = GameObject.Find("Exit");
        // 6 units left and 3 back of the mayor stands him up. Each later tap goes 3 units back, at
        // most 8, until the exit shows.
        Program.Step(Tap(Camera.main.WorldToScreenPoint(pbs.player.transform.position + new Vector3(-6, 0, -3))));
        Program.Step("seconds 2");
        for (int steps = 0; !OnScreen(exit); steps++)
        {
            Assert.True(steps < 8, "the exit is not reached");
            Program.Step(Tap(Camera.main.WorldToScreenPoint(pbs.player.transform.position + new Vector3(0, 0, -3))));
            Program.Step("seconds 2");
        }
        Program.Step(Tap(ScreenPoint(exit)));
        TownTests.RunUntil(() => !pbs.isInside && pbs.playerEntersHousePhase == 0, 60 * 30);
    }

    [Fact]
    public void J7_TalkToATownspersonAndTakeAFavour()
    {
        PortraitGrabber portraits = pbs.portraitGrabber;

        // a hungry townsperson asks for food, with no question to answer
        NPCControl hungry = Townsperson(n => !n.favourAskedToday);
        hungry.hitPoints = 1;	// as days without food leave them, and nothing eaten today
        hungry.eatenToday = 0;
        hungry.getNextBehaviour(true, NPCControl.behaviours.ASKAFAVOUR);
        TalkTo(hungry.gameObject);
        TalkUntil(() => !pbs.speechDialogOn);
        Assert.True(hungry.favourAskedTodayComplete);

        // the next one asks a favour, and asks whether the mayor will do it
        NPCControl npc = Townsperson(n => !n.favourAskedToday);
        // Read before the talk, so the assertion after it sees exactly one more.
        int conversations = portraits.pmStats[portraits.totalPortraits - 1, PortraitGrabber.TOTALCONVERSATIONS];
        npc.getNextBehaviour(true, NPCControl.behaviours.ASKAFAVOUR);

        TalkTo(npc.gameObject);
        Assert.True(world.Logged("VT: mpw 25"));
        Assert.True(world.Logged("VT: Init Talk With " + npc.characterName));
        Assert.Equal(conversations + 1, portraits.pmStats[portraits.totalPortraits - 1, PortraitGrabber.TOTALCONVERSATIONS]);

        // the bubbles go on by taps to the favour, which is taken: "> yes"
        TalkUntil(() => GUI.labelsThisFrame.Contains(npc.characterName));
        TalkUntil(() => world.Logged("OPTION SELECTED = 0"));
        Assert.True(world.Logged("Favour set for " + npc.characterName));
        TalkUntil(() => !pbs.speechDialogOn);
        Assert.True(npc.favourAskedToday);
        Assert.NotEqual(NPCControl.behaviours.TALKTOPLAYER, npc.currentBehaviour);
    }

    [Fact]
    public void J8_DeliverAFavour()
    {
        NPCControl npc = Townsperson(n => !n.favourAskedToday);
        npc.getNextBehaviour(true, NPCControl.behaviours.ASKAFAVOUR);
        TalkTo(npc.gameObject);
        TalkUntil(() => !pbs.speechDialogOn);

        // a parcel to take to someone else (who is called over) comes from the townsperson; a thing they asked for is found (into the inventory)
        NPCControl to = npc.taskNPC == null ? npc : Townsperson(n => n == npc.taskNPC);
        HUDControl.UIObjectID item = (HUDControl.UIObjectID)(to == npc ? npc.favourType : to.taskType);
        int type = to == npc ? npc.favourObject : to.taskObject;
        int slot = to == npc ? pbs.hudcontrol.addObjectToInventory(item, type) : pbs.hudcontrol.getIsFedexObject(to, (int)item, type);
        Assert.True(slot >= 0);
        Assert.True(to == npc ? !npc.favourAskedTodayComplete : to.taskObject >= 0);	// the review list's "Find X for Y" or "Deliver X to Y"

        // the townsperson sees it: the inventory opens and a tap on the item hands it over
        int hearts = to.heartScale;
        TalkTo(to.gameObject);
        HandOver(slot);
        Assert.True(world.Logged("VT: Hand over object complete"));
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(item, type));
        Assert.Equal(hearts + 20, to.heartScale);

        // and gives something back
        int rewards = world.Log.Count(l => l == "VT: Hand over object complete");
        TalkUntil(() => world.Log.Count(l => l == "VT: Hand over object complete") > rewards);
        TalkUntil(() => !pbs.speechDialogOn);
        Assert.True(to == npc ? npc.favourAskedTodayComplete : to.taskObject < 0);
    }

    [Fact]
    public void J9_FeedATownspersonAndStarvation()
    {
        NPCControl npc = Townsperson(n => true);
        int slot = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FRUITANDVEG, 0);
        Vector3 from = ShowInventoryIcon(slot), to = ScreenPoint(npc.gameObject);
        Program.Step("drag " + (int)from.x + " " + (int)from.y + " " + (int)to.x + " " + (int)to.y + " 5");
        Assert.True(world.Logged("VT: Drop food on NPC"));
        Assert.True(world.Logged("Swrve: event VT.FOOD.GIVEN"));
        npc = TownTests.Townsfolk(pbs).Single(n => n.forceFedToday == 1);	// the first within reach of the drop eats (one called over by J8 may stand by)
        Assert.Equal(NPCControl.behaviours.EATING, npc.currentBehaviour);
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.FRUITANDVEG, 0));

        // with a fourth in town (fewer never starve), one left day after day with nothing to eat starves and is gone
        pbs.initNewNPC(true);
        for (int day = 0; pbs.totalNPCs == 4; day++)
        {
            Assert.True(day < 30, "not starved");
            // Each call stands for one day's reset; 30 days at most.
            npc.fiveOClockReset();
        }
        Assert.True(world.Logged(npc.characterName + " DIED!!"));
        Assert.True(world.Logged("Swrve: event VT.POPULATION.DECREASE"));
        Assert.DoesNotContain(npc.gameObject, pbs.otherCharacters.Take(pbs.totalNPCs));
    }

    [Fact]
    public void J30_AdoptAChildWhoFollowsTakesCommandsAndSucceeds()
    {
        // the adoption woman in town with her children (on the third day, or when called from the town hall)
        pbs.initAdoptionWoman(false);
        DragMapTo(pbs.adoptionWoman.transform.position);
        TalkTo(pbs.adoptionWoman);
        TalkUntil(() => GUI.labelsThisFrame.Any(l => l.StartsWith("Welcome! I represent")));
        TalkUntil(() => !pbs.speechDialogOn);

        // her adoption papers, picked in the inventory, show her children; one is adopted
        int papers = Array.IndexOf(Field<int[]>(pbs.hudcontrol, "uiIconID"), (int)HUDControl.UIObjectID.ADOPT);
        Assert.True(papers >= 0);
        Program.Step(Tap(ShowInventoryIcon(papers)));
        TownTests.RunUntil(() => pbs.mayorAdoptionControl.childAdoptionScreenOn, 60 * 2);
        GameObject child = pbs.adoptionChildren.First(c => c != null && c.activeSelf);
        Program.Step("seconds 1");
        Program.Step("tap 512 540");
        Assert.True(pbs.childAdopted);
        Assert.Same(child, pbs.adoptedChild);
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.ADOPT, 0));
        Assert.False(pbs.adoptionWoman.activeSelf);

        // the child follows the mayor about
        for (int run = 0; run < 2; run++)
        {
            // 20 units ahead along +z, double-tapped to run, twice.
            Vector3 ahead = Camera.main.WorldToScreenPoint(pbs.player.transform.position + new Vector3(0, 0, 20));
            Program.Step(Tap(ahead));
            Program.Step(Tap(ahead));
            Program.Step("seconds 3");
        }
        TownTests.RunUntil(() => child.GetComponent<NPCControl>().currentBehaviour == NPCControl.behaviours.FOLLOWPLAYER
            && Vector3.Distance(child.transform.position, pbs.player.transform.position) < 10f, 60 * 120);

        // and takes a command: "Go and play"
        TalkTo(child);
        TalkUntil(() => !pbs.speechDialogOn);
        Assert.Equal(NPCControl.childCommands.GO_PLAY, child.GetComponent<NPCControl>().currentChildCommand);

        // 42 years on (a year every 8 hours) the mayor is 60 and retires: the successor menu, and the child is mayor
        string childName = child.GetComponent<NPCControl>().characterName;
        // 28800 seconds per year, so 1,209,600 seconds. The assertion needs the mayor to have been
        // 18.
        pbs.playerOPC.cg.bornTime -= 42 * 28800;
        Program.Step("frames 1");
        Assert.Equal(60f, pbs.playerOPC.cg.age);
        pbs.pTimeOfDayMinutes = -1;	// the clock's next minute, when the mayor's age is looked at
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.SUCCESSOR_MENU, 60 * 10);
        Assert.True(world.Logged("Swrve: event VT.GENERATIONS.RETIRE"));
        Program.Step("seconds 1");
        Program.Step(TapOn(pbs.menuControl.adoptionConfirmButton));
        TownTests.RunUntil(() => pbs.mayorAdoptionControl.successionAdoptionScreenOn, 60 * 5);
        Program.Step("seconds 1");
        Program.Step("tap 512 115");
        Assert.False(pbs.mayorAdoptionControl.successionAdoptionScreenOn);
        Assert.Equal(childName, pbs.hudcontrol.playerName.text);
        Assert.False(pbs.childAdopted);

        // once: too few coins. At the town hall desk the new mayor asks for the adoption woman, and the 200 coins are refused
        pbs.hudcontrol.spendCoins(Math.Max(0, pbs.hudcontrol.coins - 150));
        int coins = pbs.hudcontrol.coins;
        EnterTheTownHall();
        TownTests.TalkThrough(pbs);
        SitAtTheDesk();
        Program.Step(TapOn(pbs.menuControl.townHallAdoptionButton));
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.ADOPTION_WOMAN_MENU, 60 * 5);
        Program.Step("seconds 1");
        Program.Step(TapOn(pbs.menuControl.adoptionConfirmButton));
        Assert.Equal(pbs.dialogControl.dt.cantAffordItem, pbs.hudcontrol.actiontext.text);
        Assert.Equal(coins, pbs.hudcontrol.coins);
        Assert.False(pbs.adoptionWomanCalled);
        Program.Step(TapOn(pbs.menuControl.adoptionCancelButton));
        // Keeps closing until no menu, HUD menu or message is up, at most 8 passes.
        for (int taps = 0; pbs.menuControl.isMenuOpen() || pbs.hudcontrol.menuActivated >= 0 || pbs.hudcontrol.isMessageOn(); taps++)
        {
            Assert.True(taps < 8, "a menu stays open");	// the town hall menu again, and the coins menu once the message is over
            Program.Step("seconds 1");
            if (pbs.menuControl.isMenuOpen())
                Program.Step("tap 850 600");
            Program.Step("seconds 1");
        }
        LeaveTheTownHallDesk();
    }

    [Fact]
    public void J23_TheTownHall_MrsMottersheadTheDeskAndThePreviousMayors()
    {
        // the lumber of four felled trees, taken to the town hall
        for (int log = 0; log < pbs.tutorialControl.getTotalLumberNeeded(); log++)
            pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.QUEST_OBJECTS, 5);
        EnterTheTownHall();
        TownTests.TalkThrough(pbs);	// Mrs. Mottershead's welcome

        // Mrs. Mottershead welcomes the mayor, then takes the lumber for a house deed
        Assert.True(world.Logged("Mrs M dialog setup"));
        TownTests.TalkThrough(pbs);
        Assert.Equal(0, pbs.hudcontrol.getTotalLumber());
        Assert.True(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.DEED, 0));

        // tapped, she talks of the salary and the day's task
        TalkTo(pbs.mrsMottershead.gameObject);
        TalkUntil(() => !pbs.speechDialogOn);
        Assert.True(world.Logged("Get daily salary dialog"));

        // a tap behind the desk: the mayor walks round and sits down, and the town hall menu opens
        SitAtTheDesk();
        // The tap closes the town hall menu.
        Program.Step("tap 850 600");
        TownTests.RunUntil(() => !pbs.menuControl.isMenuOpen(), 60 * 5);

        // the previous mayors' portraits
        Program.Step("seconds 1");
        Program.Step(Tap(ScreenPoint(pbs.townHallInteractionControl.pictureCanvas)));
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.PREVIOUS_MAYORS_MENU, 60 * 5);
        Program.Step("seconds 1");
        // The current mayor's name must be among the labels drawn.
        Assert.Contains(GUI.labelsThisFrame, l => l.Contains(pbs.hudcontrol.playerName.text));
        Program.Step("tap 850 600");
        TownTests.RunUntil(() => !pbs.menuControl.isMenuOpen(), 60 * 5);
        LeaveTheTownHallDesk();
    }

    [Fact]
    public void J33_TheStoryQuestBoxesHitAndTheCuratorTalkedTo()
    {
        // off to the first quest's boxes, the axe in hand (a tap on its icon in the tool tray)
        QuestControl quest = pbs.qc;
        Assert.Equal(0, quest.questNumber);
        Assert.Equal(0, quest.questPhase);
        Vector3 boxes = quest.boxes.transform.position;
        RunTowards(boxes);
        int axe = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.TOOL, 15);
        for (int taps = 0; !pbs.playerHasAxe; taps++)
        {
            Assert.True(taps < 5, "the axe is not taken in hand");
            TownTests.CloseTutorial(pbs);
            Program.Step(Tap(ShowInventoryIcon(axe)));
        }

        // the boxes hit (a double tap on them): "You found the ...!", and the quest goes on
        DragMapTo(boxes);
        // The two taps make a double tap. axePending or usingAxe shows the swing began; at most 5
        // tries.
        for (int taps = 0; !pbs.axePending && !pbs.usingAxe; taps++)
        {
            Assert.True(taps < 5, "the axe is not swung");
            TownTests.CloseTutorial(pbs);
            Program.Step(Tap(Camera.main.WorldToScreenPoint(boxes)));
            Program.Step(Tap(Camera.main.WorldToScreenPoint(boxes)));
            Program.Step("frames 30");
        }
        TownTests.RunUntil(() => quest.questPhase > 0, 60 * 30);
        Assert.False(quest.boxes.activeSelf);
        Program.Step("frames 2");
        Assert.Contains(GUI.labelsThisFrame, l => l.StartsWith("You found the"));

        // on to phase 8 (the frame, the bottle, the envelope and the seed handed on in play), the Legendary Black Orchid
        // picked: handed to the curator in the museum, and when his talk ends he leads the mayor out to where it grew
        for (int phase = 1; phase < 8; phase++)
            quest.advanceAndSaveQuest();
        int orchid = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.PLANT, 29);
        Program.Step("frames 1");
        while (!pbs.isStoreOpen())
            pbs.timeAdvance();	// the museum keeps the shops' hours (at night the game's own clock advance)
        TownTests.TapOn(pbs, GameObject.Find("Museum Door"));
        TownTests.RunUntil(() => pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY && pbs.playerEntersHousePhase == 0, 60 * 60);
        TownTests.TalkThrough(pbs);	// his welcome, the first time
        TownTests.CloseDonatePanel(pbs);
        MuseumCurator curator = pbs.museumCurator;
        TalkTo(curator.museumCurator.gameObject);
        HandOver(orchid);
        Assert.False(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.PLANT, 29));
        TalkUntil(() => !pbs.speechDialogOn);
        Assert.True(quest.questPhase >= 9);
        // Waits until the curator is outside and walking.
        TownTests.RunUntil(() => !pbs.isInside && curator.museumCurator.currentAnimation == NPCControl.npcAnimations.WALK, 60 * 30);
        Assert.Equal(2, curator.mcQuestPhase);
        Assert.Equal(10, quest.questPhase);	// the next find dropped by the place the curator walks to
        Assert.Contains(Enumerable.Range(0, pbs.totalDroppedObjects), i => pbs.droppedObjectID[i] == 19 && pbs.droppedObjectTypeID[i] == 4);
    }
}

