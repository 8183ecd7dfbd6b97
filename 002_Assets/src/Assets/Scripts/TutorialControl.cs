/*
 * Runs the game's one-time tutorial and reminder panels, driven each frame by Update. Update
 * passes a chain of gates, keeps the highlight ring flashing, then calls updateTutorial, which
 * walks the pending entries of tutorialPoints in index order and opens a HUD panel for the first
 * whose condition holds, and updateReminders, which arms time-based reminders and overrides for
 * later scans. Completion flags live in tutorialPoints and are written to PlayerPrefs by
 * saveTutorial and read back by loadTutorial. Other code feeds in events through
 * setTutorialPointOverRide, brokenTool, addLumberForFirstHome and setNonUrgentMessageDelay. Phase
 * 0 runs once, after initTutorial arms a 30-second delay, and places the starter objects.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;


/// <summary>
/// Update and the helpers dereference pbs and highlightRing without null checks, so both must be
/// assigned before the first frame.
/// </summary>
public class TutorialControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;
	public GameObject highlightRing;
	/// <summary>
	/// These values are indices into the 64-slot state arrays; many calls below also pass them as
	/// plain numbers to getToolTexture or activateTutorialPanel, where only the number counts
	/// (HALLOWEEN_HOLIDAY passes TOWN_UPGRADES, that is panel 34).
	/// </summary>
	public const int WEED_TUTORIAL = 0;
	public const int NEAR_TOOL_TUTORIAL = 1;
	public const int BUG_NET_TUTORIAL = 2;
	public const int SHOVEL_TUTORIAL = 3;
	public const int MACHETE_TUTORIAL = 4;
	public const int PICKAXE_TUTORIAL = 5;
	public const int AXE_TUTORIAL = 6;
	public const int PICKAXE_TUTORIAL2 = 7;
	public const int SHOVEL_TUTORIAL2 = 8;
	public const int LAKE_TUTORIAL = 9;
	public const int BRIDGE_TUTORIAL = 10;
	public const int MACHETE2_TUTORIAL = 11;
	public const int BOTANICAL_GARDEN_TUTORIAL = 12;
	public const int FIRST_HOME_TUTORIAL = 13;
	public const int BROKEN_SHOVEL_TUTORIAL = 14;
	public const int BROKEN_MACHETE_TUTORIAL = 15;
	public const int BROKEN_PICKAXE_TUTORIAL = 16;
	public const int BROKEN_AXE_TUTORIAL = 17;
	public const int FIRST_HOME_TUTORIAL2 = 18;
	public const int FIRST_HOME_TUTORIAL3 = 19;
	public const int FIX_BRIDGE_TUTORIAL = 20;
	public const int MORE_TOOLS_TUTORIAL = 21;
	public const int MORE_LUMBER_TUTORIAL = 22;
	public const int DONT_FORGET_DEED_TUTORIAL = 23;
	public const int DONT_FORGET_DAILY_TASK_TUTORIAL = 24;
	public const int HALLOWEEN_HOLIDAY = 25;
	public const int CHRISTMAS_HOLIDAY = 26;
	public const int THANKSGIVING_HOLIDAY = 27;
	public const int PLANT_TUTORIAL = 28;
	public const int TOWN_BEAUTY = 29;
	public const int REAL_TIME = 30;
	public const int MUSEUM_DONATIONS = 31;
	public const int BANK_INTEREST = 32;
	public const int AGING = 33;
	public const int TOWN_UPGRADES = 34;
	public const int HOUSE_PLACEMENT = 35;
	public const int POND_RESTORATION = 36;
	public const int SELLING = 37;
	public const int ORDINANCES = 38;
	public const int ADOPTION = 39;
	public const int HOUSE_UPGRADES = 40;
	public const int FARMING = 41;
	public const int FACEBOOK = 42;
	public const int FERTILIZE = 43;
	public const int FARMING_TUTORIAL = 44;
	public const int HPGIFT_TUTORIAL = 45;
	public const int FIRST_DELIVERY_TUTORIAL = 46;
	public const int SHOVEL_DRAG_TUTORIAL = 47;
	public const int BOUTIQUE_TUTORIAL = 48;
	public const int STORAGE_TUTORIAL = 49;
	public const int BOTANICAL_GARDEN_CLEARED = 50;
	/// <summary>
	/// Upper bound of the scan in updateTutorial; slots 51 to 63 of the arrays are never scanned
	/// but are still saved.
	/// </summary>
	public const int TOTAL_TUTORIALS = 51;

	/// <summary>
	/// 0 means the starter setup in Update has not run yet; any positive value is stored under
	/// "TutorialPhase".
	/// </summary>
	public int tutorialPhase = 0;
	/// <summary>
	/// Stays 0 until initTutorial arms it, and Update treats 0 as still waiting, so phase 0 cannot
	/// start without that call.
	/// </summary>
	float delayBeforeFirstTutorial = 0;
	/// <summary>
	/// Time.time deadline; Update skips all tutorial work until it passes (5 seconds after Start,
	/// or as set by setDelayBeforeNextTutorial).
	/// </summary>
	float delayBeforeNextTutorial = 0;
	/// <summary>
	/// Holds the latest pending index the scan reached, which is the one that fired when a case
	/// returns early; setDelayBeforeNextTutorial reads it to choose a camera target.
	/// </summary>
	int lastTutorial = -1;
	/// <summary>
	/// End time of the current highlight flash; flashHighlight2 is the time of the next on/off
	/// toggle.
	/// </summary>
	float flashHighlight = 0;
	float flashHighlight2 = 0;
	public string tutorialText = string.Empty;
	public string tutorialTitle = string.Empty;
	public string tutorialSubTitle = string.Empty;
	/// <summary>
	/// Both icons are assigned right before each panel is opened; this class does not read them
	/// itself.
	/// </summary>
	public Texture tutorialHelpIcon;
	public Texture tutorialHelpIcon2;
	/// <summary>
	/// Five ground positions used in order by the phase 0 drops; index 4 receives the object with
	/// id 0.
	/// </summary>
	Vector3[] initialToolLocations = {
										 new Vector3(246f, 0.0f, -34f),
										 new Vector3(134f, 0.0f, -188f),
										 new Vector3(-76f, 0.0f, 8f),
										 new Vector3(-172, 0.0f, -10f),
										 new Vector3(-10f, 0.0f, -114f)

									 };
	/// <summary>
	/// Spacing between the overrides updateReminders raises for the TOWN_BEAUTY to FERTILIZE range.
	/// </summary>
	int floatingMessageDelay = 720; //12 minutes
	/// <summary>
	/// Set once to Time.time + 10 when the last tool is found; it is never reset, so the
	/// congratulation can appear only once per session.
	/// </summary>
	float allToolsFoundTimer = 0;
	float floatingMessageTimer = 0;

	/// <summary>
	/// Per-index state: 0 pending, 1 shown; FIRST_HOME_TUTORIAL also uses 2 once the lumber is
	/// complete. The scan skips any value of 1 or more.
	/// </summary>
	int[] tutorialPoints = new int[64];
	/// <summary>
	/// Set to 1 by setTutorialPointOverRide; the cases that read it fire on it regardless of
	/// distance, and some clear it so they can be raised again.
	/// </summary>
	int[] tutorialPointsOverRide = new int[64];
	/// <summary>
	/// Time.time deadlines written by brokenTool; 0 means no broken-tool panel is waiting.
	/// </summary>
	float[] tutorialPointsDelayedStart = new float[64];
	/// <summary>
	/// Deadlines in pbs.systemTime units; 0 means no reminder is armed. These are not saved, and
	/// updateReminders re-arms them each session.
	/// </summary>
	long[] tutorialPointsReminder = new long[64];
	int totalLumberNeeded = 4;
	/// <summary>
	/// Tool count from the previous frame; starting at -1 keeps a save that already has every tool
	/// from raising the congratulation.
	/// </summary>
	int ptotToolsRemaining = -1;

	/// <summary>
	/// While this is in the future, every case that checks messageDelay stays silent.
	/// </summary>
	float messageDelay = 0;

	/// <summary>
	/// Reloads the phase and postpones all tutorials 5 seconds; initTutorial may overwrite this
	/// later.
	/// </summary>
	void Start()
	{
		tutorialPhase = PlayerPrefs.GetInt("TutorialPhase");
		delayBeforeNextTutorial = Time.time + 5f;
		floatingMessageTimer = Time.time + floatingMessageDelay;
	}

	/// <summary>
	/// A save that has passed phase 0 sets startTutorial and skips the first-time delay; a fresh
	/// game waits 30 seconds before phase 0.
	/// </summary>
	public void initTutorial()
	{
		tutorialPhase = PlayerPrefs.GetInt("TutorialPhase");
		if (tutorialPhase > 0)
		{
			startTutorial = true;
			return;
		}
		delayBeforeFirstTutorial = Time.time + 30f;
		tutorialPhase = 0;
		tutorialHelpIcon = null;
		Debug.Log("Init Tutorial");
	}

	public bool startTutorial;
	/// <summary>
	/// The gates are ordered: the first three stop everything, highlight included, while the HUD is
	/// busy, and the later ones still let the ring flash during a camera zoom but hold back
	/// tutorials.
	/// </summary>
	void Update()
	{
		if (!pbs.ready)
			return;
		if (pbs.hudcontrol.uiIsActive2())
			return;
		if (pbs.hudcontrol.fading != 0)
			return;

		updateHighlight();

		if (pbs.zoomCamera)
			return;

		if (delayBeforeNextTutorial > Time.time)
			return;
		if (pbs.speechDialogOn || pbs.npcTarget != null)
			return;
		if (pbs.playerEntersHousePhase > 0)
			return;
		// Scanning and reminders run before the startTutorial check, so only the phase 0 setup
		// below waits for the first-time delay.
		updateTutorial();

		updateReminders();

		if (!startTutorial)
		{
			if ((delayBeforeFirstTutorial > Time.time) || (delayBeforeFirstTutorial == 0))
				return; //wait for time elapse before playing any tutorials
			else
				startTutorial = true;
		}

		switch (tutorialPhase)
		{
			// One-time starter setup: shows panel 0, drops five objects at initialToolLocations,
			// and creates a plant stamped 86400 (one day) before pbs.systemTime. It then sets the
			// phase to 1 and saves it so this never runs again.
			case 0:
				if (pbs.hudcontrol.uiIsActive2())
					return;
				tutorialHelpIcon = pbs.hudcontrol.getToolTexture(0, 3);
				tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(0, 0);
				pbs.hudcontrol.activateTutorialPanel(0, null);
				pbs.dropObjectAtPos(0, 3, 0, initialToolLocations[0]);
				pbs.dropObjectAtPos(0, 15, 0, initialToolLocations[1]);
				pbs.dropObjectAtPos(0, 6, 0, initialToolLocations[2]);
				pbs.dropObjectAtPos(0, 9, 0, initialToolLocations[3]);

				pbs.dropObjectAtPos(0, 0, 0, initialToolLocations[4]);

				pbs.plantControl.createPlant(2, 8, -2, -76, (pbs.systemTime - 86400), false, 0, 0);
				// Holds all tutorials for 2 seconds and zooms the camera on whatever lastTutorial
				// the scan has just left.
				setDelayBeforeNextTutorial(2);
				tutorialPhase = 1;
				PlayerPrefs.SetInt("TutorialPhase", tutorialPhase);
				break;
		}
	}

	/// <summary>
	/// Each case sets its icons, opens a panel, and usually marks its index done with
	/// setTutorialPoint. A case that returns ends this frame's scan, so later indices wait; cases
	/// that only break let the scan go on. A `return` taken while the player is inside also stops
	/// every later index from being checked that frame.
	/// </summary>
	void updateTutorial()
	{
		int i = 0;
		if (pbs.mayorAdoptionControl.mayorAdoptionScreenOn)
			return;
		for (i = 0; i < TOTAL_TUTORIALS; i++)
		{
			if (tutorialPoints[i] >= 1)
				continue;
			// Written before the case runs, so a full pass with no early return leaves it at the
			// highest pending index.
			lastTutorial = i;
			switch (i)
			{
				// The three holiday entries fire only after another caller arms their reminder
				// with setReminderTutorial and pbs.systemTime passes it.
				case 25: //HALLOWEEN_HOLIDAY:
					if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime)
					{
						tutorialHelpIcon = pbs.holidayControl.holidayIcons[0];
						tutorialHelpIcon2 = pbs.holidayControl.holidayIcons[1];
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(TOWN_UPGRADES, null);
						return;
					}
					break;
				case 26: // CHRISTMAS_HOLIDAY:
					if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime)
					{
						tutorialHelpIcon = pbs.holidayControl.holidayIcons[2];
						tutorialHelpIcon2 = pbs.holidayControl.holidayIcons[2];
						setTutorialPoint(i);
						pbs.initRandomChristmasPickups();
						pbs.hudcontrol.activateTutorialPanel(HOUSE_PLACEMENT, null);
						return;
					}
					break;
				case 27: //THANKSGIVING_HOLIDAY:
					if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime)
					{
						tutorialHelpIcon = pbs.holidayControl.holidayIcons[3];
						tutorialHelpIcon2 = pbs.holidayControl.holidayIcons[3];
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(POND_RESTORATION, null);
						return;
					}
					break;
				case WEED_TUTORIAL:
					// Fires within 16 units of the nearest weed, outdoors, outside any non-urgent
					// delay; it does not return, so later indices are still checked in the same
					// frame.
					if (Vector3.Distance(pbs.plantControl.getClosestWeedToPlayer(), pbs.player.transform.position) < 16f
						&& !pbs.isInside && messageDelay < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(2, 24);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(2, 23);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(NEAR_TOOL_TUTORIAL, null);
					}
					break;
				case NEAR_TOOL_TUTORIAL:
					int toolid;
					// Looks for a dropped tool within 30 units and makes it flash before opening
					// the panel.
					toolid = pbs.getNearestDroppedTool(30);
					if (toolid >= 0 && !pbs.isInside)
					{
						pbs.setDroppedObjectFlash(toolid);
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 3);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 0);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BUG_NET_TUTORIAL, null);
						return;
					}
					break;
				case BUG_NET_TUTORIAL:
					// Each "found a tool" case gives 500 coins, except SHOVEL_TUTORIAL2,
					// PICKAXE_TUTORIAL2 and MACHETE2_TUTORIAL, and most push the MORE_TOOLS
					// reminder 180 seconds ahead.
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 0) && !pbs.isInside)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 2);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 0);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(SHOVEL_TUTORIAL, null);
						pbs.hudcontrol.addToCoins(500);
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 180);
						return;
					}
					break;
				case SHOVEL_TUTORIAL:
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 3) && !pbs.isInside)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 5);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 3);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(MACHETE_TUTORIAL, null);
						pbs.hudcontrol.addToCoins(500);
						return;
					}
					break;
				case SHOVEL_TUTORIAL2:
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 3) && !pbs.isInside &&
						messageDelay < Time.time && pbs.getNearestTellTale(FIX_BRIDGE_TUTORIAL) != Vector3.zero)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 5);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 3);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(LAKE_TUTORIAL, null);
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 180);
						return;
					}
					break;
				case MACHETE_TUTORIAL:
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 6) && !pbs.isInside)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 8);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 6);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(PICKAXE_TUTORIAL, null);
						pbs.hudcontrol.addToCoins(500);
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 180);
						return;
					}
					break;
				case MACHETE2_TUTORIAL:
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 6) && pbs.getNearestGrass(BOTANICAL_GARDEN_TUTORIAL) && !pbs.isInside
						&& messageDelay < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 8);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 6);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BOTANICAL_GARDEN_TUTORIAL, null);
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 180);
						return;
					}
					break;
				case PICKAXE_TUTORIAL:
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 9) && !pbs.isInside)
					{
						// MACHETE2_TUTORIAL here supplies the number 11 as a texture index.
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, MACHETE2_TUTORIAL);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 9);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(AXE_TUTORIAL, null);
						pbs.hudcontrol.addToCoins(500);
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 180);
						return;
					}
					break;

				case AXE_TUTORIAL:
					// BROKEN_MACHETE_TUTORIAL and BROKEN_AXE_TUTORIAL supply the numbers 15 and 17
					// as tool ids here.
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, BROKEN_MACHETE_TUTORIAL) && !pbs.isInside)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_AXE_TUTORIAL);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_MACHETE_TUTORIAL);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(PICKAXE_TUTORIAL2, null);
						pbs.hudcontrol.addToCoins(500);
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 180);
						return;
					}
					break;

				case PICKAXE_TUTORIAL2: //mineral found
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, 9) && !pbs.isInside
						&&
						Vector3.Distance(pbs.mineralControl.getNearestMineral(), pbs.player.transform.position) < 16f)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, MACHETE2_TUTORIAL);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 9);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(SHOVEL_TUTORIAL2, null);
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 180);
						return;
					}
					break;

				case LAKE_TUTORIAL:
					// && binds tighter than ||, so a raised override opens this panel whatever the
					// distance or messageDelay; the BRIDGE case below reads the same way.
					if ((Vector3.Distance(pbs.generatedTown.lake1Pos, pbs.player.transform.position) < 40f)
						&& messageDelay < Time.time || tutorialPointsOverRide[i] > 0)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(7, 13);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(7, 14);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BRIDGE_TUTORIAL, null);
						return;
					}
					break;
				case BRIDGE_TUTORIAL:
					if (Vector3.Distance(pbs.bridgeCenter, pbs.player.transform.position) < 30f && messageDelay < Time.time
						|| tutorialPointsOverRide[i] > 0)
					{
						tutorialHelpIcon = null;
						tutorialHelpIcon2 = null;
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(MACHETE2_TUTORIAL, null);
						return;
					}
					break;
				case FARMING_TUTORIAL:
					if (pbs.isInside)
						return;
					// Armed by updateReminders 300 seconds after first seen pending; opens panel
					// 55 and clears the reminder so it is not re-armed.
					if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime && messageDelay < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(FIX_BRIDGE_TUTORIAL, 0);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(FIX_BRIDGE_TUTORIAL, 1);
						pbs.hudcontrol.activateTutorialPanel(55, null);
						setTutorialPoint(i);
						tutorialPointsReminder[i] = 0;
						return;
					}
					break;
				case BOUTIQUE_TUTORIAL:
					// Clears the override but never calls setTutorialPoint, so each new override
					// shows this panel again; FIX_BRIDGE_TUTORIAL works the same way.
					if (tutorialPointsOverRide[i] > 0)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(6, 0);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(17, 2);
						pbs.hudcontrol.activateTutorialPanel(57, null);
						tutorialPointsOverRide[i] = 0;
						return;
					}
					break;
				case STORAGE_TUTORIAL:
					if (tutorialPointsOverRide[i] > 0)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(3, HALLOWEEN_HOLIDAY);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(3, MUSEUM_DONATIONS);
						pbs.hudcontrol.activateTutorialPanel(58, null);
						tutorialPointsOverRide[i] = 0;
						setTutorialPoint(i);
						return;
					}
					break;
				case HPGIFT_TUTORIAL:
					if (pbs.isInside)
						return;
					// Unlike the other reminders, this checks only that the reminder is non-zero,
					// not whether its time has passed, so it opens as soon as pockets have room.
					// Storing 2 under "HPGift" stops updateReminders from re-arming it.
					if (tutorialPointsReminder[i] > 0 && !pbs.hudcontrol.arePocketsFull())
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(FIX_BRIDGE_TUTORIAL, 0);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(FIX_BRIDGE_TUTORIAL, 1);
						pbs.hudcontrol.activateTutorialPanel(56, "" + PlayerPrefs.GetInt("HP", 0));
						tutorialPointsReminder[i] = 0;
						PlayerPrefs.SetInt("HPGift", 2);
						return;
					}
					break;
				case BOTANICAL_GARDEN_TUTORIAL:
					if (Vector3.Distance(pbs.generatedTown.botGardenPos, pbs.player.transform.position) < 20f && messageDelay < Time.time)
					{
						tutorialHelpIcon = null;
						tutorialHelpIcon2 = null;
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(FIRST_HOME_TUTORIAL, null);
						return;
					}
					break;
				case FIX_BRIDGE_TUTORIAL:
					if (tutorialPointsOverRide[i] > 0)
					{
						tutorialHelpIcon = null;
						tutorialHelpIcon2 = null;
						pbs.hudcontrol.activateTutorialPanel(FIX_BRIDGE_TUTORIAL, null);
						tutorialPointsOverRide[i] = 0;
						return;
					}
					break;
				case PLANT_TUTORIAL://PLANT_TUTORIAL:
					if (tutorialPointsOverRide[i] > 0)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(2, 5);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(2, BOTANICAL_GARDEN_TUTORIAL);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(ADOPTION, null);
					}
					break;
				case BOTANICAL_GARDEN_CLEARED:
					// Uses the "BGC" preference rather than tutorialPoints as its once-only guard,
					// so it is tested on every scan but plays the cutscene once, placed 20 units
					// south and 2 east of the garden.
					if (!pbs.grassInBotanicalGarden && !pbs.plantControl.weedsInBotanicalGarden && !PlayerPrefs.GetBool("BGC") && !pbs.gameStartActive)
					{
						PlayerPrefs.SetBool("BGC", true);
						Vector3 jPos = pbs.generatedTown.botGardenPos;
						jPos.z -= 20f;
						jPos.x += 2f;
						pbs.initCutscene(7, jPos, "Wow you are already making a huge difference here in a short time. Now what we need here are lush, exotic plants. Get to planting (and breeding)!", 10f);
					}
					break;
				case TOWN_BEAUTY:
				case REAL_TIME:
				case MUSEUM_DONATIONS:
				case BANK_INTEREST:
				case AGING:
				case TOWN_UPGRADES:
				case HOUSE_PLACEMENT:
				case POND_RESTORATION:
				case SELLING:
				case ORDINANCES:
				case ADOPTION:
				case HOUSE_UPGRADES:
				case FARMING:
				case FACEBOOK:
				case FERTILIZE:
					// Fired by an override from updateReminders or elsewhere; the panel number is
					// the index plus 11, so TOWN_BEAUTY (29) opens panel 40 and FERTILIZE (43)
					// opens 54.
					if (tutorialPointsOverRide[i] > 0)
					{
						if (i == MUSEUM_DONATIONS)
						{
							tutorialHelpIcon = pbs.hudcontrol.getToolTexture(7, 13);
							tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(8, 2);
						}
						else if (i == SELLING)
						{
							tutorialHelpIcon = pbs.hudcontrol.getToolTexture(1, 2);
							tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(8, 3);
						}
						else if (i == HOUSE_UPGRADES)
						{
							tutorialHelpIcon = pbs.townFeatureUI.houseLayoutTextures[0];
							tutorialHelpIcon2 = pbs.townFeatureUI.houseLayoutTextures[1];
						}
						else if (i == POND_RESTORATION)
						{
							tutorialHelpIcon = pbs.hudcontrol.getToolTexture(7, 13);
							tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(7, 16);
						}
						else if (i == HOUSE_PLACEMENT)
						{
							tutorialHelpIcon = pbs.hudcontrol.deedTexture;
							tutorialHelpIcon2 = pbs.hudcontrol.deedTexture;
						}
						else if (i == TOWN_UPGRADES)
						{
							tutorialHelpIcon = pbs.hudcontrol.scrollTexture;
							tutorialHelpIcon2 = pbs.hudcontrol.scrollTexture;
						}
						else if (i == BANK_INTEREST)
						{
							tutorialHelpIcon = pbs.menuControl.coinsIcons[0];
							tutorialHelpIcon2 = pbs.menuControl.coinsIcons[0];
						}
						else if (i == FARMING)
						{
							tutorialHelpIcon = pbs.hudcontrol.getToolTexture(FIX_BRIDGE_TUTORIAL, 0);
							tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(FIX_BRIDGE_TUTORIAL, 2);
						}
						else if (i == FACEBOOK)
						{
							tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 3);
							tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 0);
						}
						else
						{
							tutorialHelpIcon = pbs.hudcontrol.getToolTexture(2, 5);
							tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(2, 12);
						}
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(i + 11, null);
					}
					break;
				case FIRST_HOME_TUTORIAL:
					bool ct1 = true;
					// Becomes available once AXE_TUTORIAL has been shown; marking it 1 is what
					// lets addLumberForFirstHome start counting lumber.
					if (tutorialPoints[AXE_TUTORIAL] == 0)
						ct1 = false;
					if (ct1)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(2, 25);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(2, 26);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BROKEN_SHOVEL_TUTORIAL, null);
					}
					break;
				case BROKEN_SHOVEL_TUTORIAL:
					// Each broken-tool panel waits for the 4-second deadline set by brokenTool,
					// and all four open panel 17 with the tool's name as its text.
					if (tutorialPointsDelayedStart[i] > 0 && tutorialPointsDelayedStart[i] < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 5);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 3);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BROKEN_AXE_TUTORIAL, "shovel");
						return;
					}
					break;
				case BROKEN_MACHETE_TUTORIAL:
					if (tutorialPointsDelayedStart[i] > 0 && tutorialPointsDelayedStart[i] < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 8);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 6);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BROKEN_AXE_TUTORIAL, "machete");
						return;
					}
					break;
				case BROKEN_PICKAXE_TUTORIAL:
					if (tutorialPointsDelayedStart[i] > 0 && tutorialPointsDelayedStart[i] < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, MACHETE2_TUTORIAL);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, 9);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BROKEN_AXE_TUTORIAL, "pickaxe");
						return;
					}
					break;
				case BROKEN_AXE_TUTORIAL:
					if (tutorialPointsDelayedStart[i] > 0 && tutorialPointsDelayedStart[i] < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_AXE_TUTORIAL);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_MACHETE_TUTORIAL);
						setTutorialPoint(i);
						pbs.hudcontrol.activateTutorialPanel(BROKEN_AXE_TUTORIAL, "axe");
						return;
					}
					break;
				case FIRST_HOME_TUTORIAL2:
					if (!pbs.isInside)
						break;
					if (pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.TOWN_HALL)
						break;
					if (pbs.npcTarget != null)
						break;
					// Fires only inside the town hall with no NPC engaged and the lumber exactly
					// at the target, then starts the NPC conversation.
					if (pbs.hudcontrol.getTotalLumber() == pbs.tutorialControl.getTotalLumberNeeded())
					{
						pbs.dialogSpeechControl.destroySpeechBubbles();
						pbs.mrsMottershead.GetComponent<NPCControl>().initTalkToPlayer(1);
						pbs.npcTarget = pbs.mrsMottershead.gameObject;
						setTutorialPoint(i);
						return;
					}
					break;
				case FIRST_HOME_TUTORIAL3:
					if (!pbs.isInside)
						break;
					if (pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.TOWN_HALL)
						break;
					if (pbs.npcTarget != null)
						break;
					if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.DEED, 0))
					{
						pbs.dialogSpeechControl.destroySpeechBubbles();
						pbs.mrsMottershead.GetComponent<NPCControl>().initTalkToPlayer(1);
						pbs.npcTarget = pbs.mrsMottershead.gameObject;
						setTutorialPoint(i);
						return;
					}
					break;
				// Never marked done; it re-arms itself every 240 seconds until BUG_NET to AXE are
				// all shown, then clears its reminder.
				case MORE_TOOLS_TUTORIAL:
					if (pbs.isInside)
						break;
					if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime && messageDelay < Time.time)
					{
						int tools = 0;

						for (int j = BUG_NET_TUTORIAL; j <= 6; j++)
						{
							if (tutorialPoints[j] == 0)
								tools++;
						}
						if (tools == 0)
						{
							tutorialPointsReminder[i] = 0;
							break;
						}

						tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_AXE_TUTORIAL);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_MACHETE_TUTORIAL);

						for (int j = BUG_NET_TUTORIAL; j <= 6; j++)
						{
							if (tutorialPoints[j] == 0)
							{
								// Maps the first pending tool index to a panel: BUG_NET (2) gives
								// 21, AXE (6) gives 25.
								pbs.hudcontrol.activateTutorialPanel(21 + j - 2, null);
								break;
							}
						}
						setReminderTutorial(MORE_TOOLS_TUTORIAL, 240);
						return;
					}
					break;

				case MORE_LUMBER_TUTORIAL:
					if (pbs.isInside)
						return;
					if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime && messageDelay < Time.time)
					{
						// The lumber reminder is dropped for good once the first home has
						// progressed, a deed is held, or a building plot exists.
						if (getTutorialPointCompleted(FIRST_HOME_TUTORIAL2) || pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.DEED, 0) || pbs.tfc.getPlayerBuildingPlot() != null)
						{
							tutorialPointsReminder[i] = 0;
							break;
						}
						// The empty branch lets store hours fall through to the lumber check;
						// outside those hours it continues only when one of tool ids 15, 16 or 17
						// is held.
						if (pbs.hudcontrol.timeofdayhours >= pbs.storeOpenTime && pbs.hudcontrol.timeofdayhours < pbs.storeCloseTime)
						{
						}
						else if (!pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, BROKEN_MACHETE_TUTORIAL)
							&& !pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, BROKEN_PICKAXE_TUTORIAL)
							&& !pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.TOOL, BROKEN_AXE_TUTORIAL))
						{
							break;
						}
						if (pbs.hudcontrol.getTotalLumber() < totalLumberNeeded)
						{
							tutorialHelpIcon = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_AXE_TUTORIAL);
							tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture((int)HUDControl.UIObjectID.TOOL, BROKEN_MACHETE_TUTORIAL);
							// The text is the lumber still missing: with 4 needed and 1 held it
							// shows "3". The reminder is then re-armed for 180 seconds.
							pbs.hudcontrol.activateTutorialPanel(26, "" + (totalLumberNeeded - pbs.hudcontrol.getTotalLumber()));
							tutorialPointsReminder[i] = 0;
							setReminderTutorial(MORE_LUMBER_TUTORIAL, 180);
							return;
						}
					}
					break;

				case DONT_FORGET_DEED_TUTORIAL:
					if (pbs.isInside)
						return;
					if (getTutorialPointCompleted(FIRST_HOME_TUTORIAL3))
					{
						tutorialPointsReminder[i] = 0;
						break;
					}
					if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime && messageDelay < Time.time)
					{
						tutorialHelpIcon = pbs.hudcontrol.getToolTexture(FIRST_HOME_TUTORIAL, 0);
						tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(FIRST_HOME_TUTORIAL, 0);
						pbs.hudcontrol.activateTutorialPanel(27, null);
						tutorialPointsReminder[i] = 0;
						return;
					}
					break;

				case DONT_FORGET_DAILY_TASK_TUTORIAL:
					if (pbs.isInside)
						return;
					// `continue` moves straight to the next index while no salary is due.
					if (!pbs.dailySalaryDue)
						continue;
					// Without a building plot the reminder is pushed 120 seconds ahead on every
					// scan, so it cannot expire until a plot exists.
					if (pbs.tfc.getPlayerBuildingPlot() == null)
						{
					 		setReminderTutorial(DONT_FORGET_DAILY_TASK_TUTORIAL, 120);
						}
					else
					{
						if (tutorialPointsReminder[i] > 0 && tutorialPointsReminder[i] < pbs.systemTime)
						{
							if (pbs.isFirstDayOfPlay)
								pbs.hudcontrol.showMessage(pbs.dialogControl.dt.getNextTutorialDialog(MUSEUM_DONATIONS), 8f, false);
							else
								pbs.hudcontrol.showMessage(pbs.dialogControl.dt.getNextTutorialDialog(BANK_INTEREST), 8f, false);
							pbs.dailyTaskAvailable = true;
							tutorialPointsReminder[i] = 0;
							return;
						}
					}
					break;
			}
		}

	}

	public int getTotalLumberNeeded()
	{
		return totalLumberNeeded;
	}
	/// <summary>
	/// Counts in one lumber piece (quest object 5) while the first-home step is at 1, or at 2 with
	/// a partial stock. Reaching the target opens panel 16, sets the step to 2 and saves; otherwise
	/// panel 15 shows how many remain. With 4 needed, a third piece shows "1".
	/// </summary>
	public void addLumberForFirstHome()
	{
		if (tutorialPoints[FIRST_HOME_TUTORIAL] == 1
			|| (tutorialPoints[FIRST_HOME_TUTORIAL] == 2 && pbs.hudcontrol.getTotalLumber() > 0 && pbs.hudcontrol.getTotalLumber() < totalLumberNeeded))
		{
			pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.QUEST_OBJECTS, 5, false, 0);
			if (pbs.hudcontrol.getTotalLumber() == totalLumberNeeded)
			{
				tutorialHelpIcon = pbs.hudcontrol.getToolTexture(FIRST_HOME_TUTORIAL, 0);
				tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(FIRST_HOME_TUTORIAL, 0);
				pbs.hudcontrol.activateTutorialPanel(16, null);
				tutorialPoints[FIRST_HOME_TUTORIAL] = 2;
				saveTutorial();
			}
			else
			{
				tutorialHelpIcon = pbs.hudcontrol.getToolTexture(2, 25);
				tutorialHelpIcon2 = pbs.hudcontrol.getToolTexture(2, 26);
				pbs.hudcontrol.activateTutorialPanel(15, "" + (totalLumberNeeded - pbs.hudcontrol.getTotalLumber()));
			}
		}
	}

	/// <summary>
	/// Maps each pair of tool ids to its broken-tool entry and starts it 4 seconds later; other ids
	/// do nothing, and the scan skips entries already shown.
	/// </summary>
	public void brokenTool(int tool)
	{
		if (tool == 15 || tool == 16)
		{
			tutorialPointsDelayedStart[BROKEN_AXE_TUTORIAL] = Time.time + 4;
		}
		if (tool == 3 || tool == 4)
		{
			tutorialPointsDelayedStart[BROKEN_SHOVEL_TUTORIAL] = Time.time + 4;
		}
		if (tool == 9 || tool == 10)
		{
			tutorialPointsDelayedStart[BROKEN_PICKAXE_TUTORIAL] = Time.time + 4;
		}
		if (tool == 6 || tool == 7)
		{
			tutorialPointsDelayedStart[BROKEN_MACHETE_TUTORIAL] = Time.time + 4;
		}
	}

	public bool getTutorialPointCompleted(int i)
	{
		if (tutorialPoints[i] > 0)
			return true;
		return false;
	}

	/// <summary>
	/// Holds back all tutorials for t seconds and points the camera at the subject of lastTutorial;
	/// indices without a case only get the delay.
	/// </summary>
	public void setDelayBeforeNextTutorial(int t)
	{
		delayBeforeNextTutorial = Time.time + t;
		Debug.Log("Last tutorial = " + lastTutorial);
		switch (lastTutorial)
		{
			case WEED_TUTORIAL:
				Vector3 wtPos = pbs.plantControl.getClosestWeedToPlayer();
				setHighlightFlash(wtPos);
				pbs.initZoomCameraOnPoint(wtPos, 4f, 3f, 3f);
				break;
			case NEAR_TOOL_TUTORIAL:
				int toolid = pbs.getNearestDroppedTool(20);
				if (toolid >= 0)
				{
					pbs.setDroppedObjectFlash(toolid);
					setHighlightFlash(pbs.droppedObjects[toolid].transform.position);
					Vector3 wPos2 = pbs.droppedObjects[toolid].transform.position;
					pbs.initZoomCameraOnPoint(wPos2, 4f, 3f, 3f);
				}
				break;
			case PICKAXE_TUTORIAL2:
				Vector3 wPos3 = pbs.mineralControl.getNearestMineral();
				setHighlightFlash(wPos3);
				pbs.initZoomCameraOnPoint(wPos3, 4f, 3f, 3f);
				break;
			case SHOVEL_TUTORIAL2:
				wPos3 = pbs.getNearestTellTale(FIX_BRIDGE_TUTORIAL);
				// A zero vector means no tell-tale spot was found, so the camera stays put.
				if (wPos3 != Vector3.zero)
				{
					setHighlightFlash(wPos3);
					pbs.initZoomCameraOnPoint(wPos3, 4f, 3f, 3f);
				}
				break;
			case BOTANICAL_GARDEN_TUTORIAL:
				Vector3 wPos = pbs.generatedTown.botGardenPos;
				// Lake and garden shots aim 8 units south of the site and use the wider 8 and 6
				// zoom values.
				wPos.z -= 8f;
				pbs.initZoomCameraOnPoint(wPos, 8f, 6f, 3f);
				break;
			case BRIDGE_TUTORIAL:
				pbs.initZoomCameraOnPoint(pbs.bridgeCenter, 8f, 6f, 3f);
				break;
			case LAKE_TUTORIAL:
				wPos = pbs.generatedTown.lake1Pos;
				wPos.z -= 8f;
				pbs.initZoomCameraOnPoint(wPos, 8f, 6f, 3f);
				break;
		}
	}
	public void setHighlightFlash(Vector3 pos)
	{
		// Sets the ring just above the ground and flashes it for 3 seconds.
		pos.y = 0.35f;
		highlightRing.transform.position = pos;
		highlightRing.SetActive(true);
		flashHighlight = Time.time + 3f;
	}

	/// <summary>
	/// Toggles the ring every 0.25 seconds while the flash lasts, about 12 toggles in 3 seconds,
	/// then hides it.
	/// </summary>
	void updateHighlight()
	{
		if (flashHighlight > Time.time)
		{
			if (flashHighlight2 < Time.time)
			{
				highlightRing.SetActive(!highlightRing.activeSelf);
				flashHighlight2 = Time.time + 0.25f;
			}
		}
		else
		{
			highlightRing.SetActive(false);
		}
	}

	public void setTutorialPointOverRide(int i)
	{
		tutorialPointsOverRide[i] = 1;
	}

	/// <summary>
	/// Marks index i shown and saves at once, so a panel already shown is not repeated after a
	/// reload.
	/// </summary>
	public void setTutorialPoint(int i)
	{
		tutorialPoints[i] = 1;
		saveTutorial();
		Debug.Log("Tutorial Point Set = " + i);
	}

	/// <summary>
	/// Stores each of the 64 entries as one character equal to its value plus 1, so a pending 0
	/// becomes char 1 and not a terminator. The array is 128 long, so the stored string is padded
	/// with zero characters after the 64 entries.
	/// </summary>
	public void saveTutorial()
	{
		int i;
		int k = 0;
		string st;
		char[] chars = new char[128];
		for (i = 0; i < 64; i++)
		{
			chars[k] = (char)(tutorialPoints[i] + 1);
			k++;
		}
		chars[k] = '\0';
		chars[k + 1] = '\0';
		st = new string(chars);
		PlayerPrefs.SetString("TutorialControl", st);
	}

	/// <summary>
	/// Reverses saveTutorial by subtracting 1 from each of the first 64 characters; a shorter
	/// stored string only fills its own length, and the rest keeps its current values.
	/// </summary>
	public void loadTutorial()
	{
		int k = 0;
		char[] chars = new char[128];
		string st = PlayerPrefs.GetString("TutorialControl");
		if (st != null)
		{
			chars = st.ToCharArray();
			for (k = 0; k < 64 && k < chars.Length; k++)
			{
				tutorialPoints[k] = chars[k] - 1;
			}
		}
	}

	/// <summary>
	/// Times are in pbs.systemTime units; a later call replaces an earlier deadline.
	/// </summary>
	public void setReminderTutorial(int t, long time)
	{
		tutorialPointsReminder[t] = pbs.systemTime + time;
	}

	/// <summary>
	/// Counts which of the five entries BUG_NET to AXE are still unshown, giving 0 to 5.
	/// </summary>
	public int getToolsRemaining()
	{
		int tools = 0;
		for (int j = BUG_NET_TUTORIAL; j <= 6; j++)
		{
			if (tutorialPoints[j] == 0)
				tools++;
		}
		return tools;
	}

	/// <summary>
	/// Skipped during phase 0 so no reminders start before the starter objects exist. Each re-arm
	/// below fires only when its slot is 0, so an active reminder is never pushed back.
	/// </summary>
	void updateReminders()
	{
		if (tutorialPhase == 0)
			return;
		int i;

		int toolsRemaining = getToolsRemaining();

		// Trace: the count falls from 1 to 0, the timer is set 10 seconds ahead, and once it
		// passes with no menu open the message shows and ptotToolsRemaining becomes 0 so it is not
		// repeated.
		if (ptotToolsRemaining > 0 && toolsRemaining == 0)
		{
			if (allToolsFoundTimer == 0)
				allToolsFoundTimer = Time.time + 10;
			else if (allToolsFoundTimer < Time.time && !pbs.menuControl.isMenuOpen())
			{
				pbs.hudcontrol.showMessage("Congratulations! You found all the old tools!", 4f, false);
				ptotToolsRemaining = toolsRemaining;
			}
		}
		else
		{
			ptotToolsRemaining = toolsRemaining;
		}
		if (PlayerPrefs.GetInt("HPGift") == 1
			&& tutorialPointsReminder[HPGIFT_TUTORIAL] == 0)
		{
			setReminderTutorial(HPGIFT_TUTORIAL, 30);
		}

		if (tutorialPointsReminder[FARMING_TUTORIAL] == 0
			&& tutorialPoints[FARMING_TUTORIAL] == 0)
		{
			setReminderTutorial(FARMING_TUTORIAL, 300);
			Debug.Log("Set reminder tutorial for farming");
		}

		if (tutorialPointsReminder[MORE_TOOLS_TUTORIAL] == 0
			&& toolsRemaining > 0)
		{
			setReminderTutorial(MORE_TOOLS_TUTORIAL, 240);
		}

		if (tutorialPoints[FIRST_HOME_TUTORIAL] == 1
			&& tutorialPoints[FIRST_HOME_TUTORIAL2] == 0
			&& tutorialPointsReminder[MORE_LUMBER_TUTORIAL] == 0
			&& pbs.hudcontrol.getTotalLumber() < totalLumberNeeded
			)
		{
			setReminderTutorial(MORE_LUMBER_TUTORIAL, 240);
		}
		if (tutorialPoints[FIRST_HOME_TUTORIAL] == 1
			&& tutorialPoints[FIRST_HOME_TUTORIAL2] == 0
			&& tutorialPointsReminder[DONT_FORGET_DEED_TUTORIAL] == 0
			&& pbs.hudcontrol.getTotalLumber() == totalLumberNeeded
			)
		{
			setReminderTutorial(DONT_FORGET_DEED_TUTORIAL, 240);
		}
		if (pbs.dailySalaryDue
			&& tutorialPointsReminder[DONT_FORGET_DAILY_TASK_TUTORIAL] == 0
			)
		{
			Debug.Log("SALARY REMINDER SET UP." + pbs.dailySalaryDue);
			// The first day of play gives twice the wait, 480 seconds against 240.
			if (pbs.isFirstDayOfPlay)
				setReminderTutorial(DONT_FORGET_DAILY_TASK_TUTORIAL, 480);
			else
				setReminderTutorial(DONT_FORGET_DAILY_TASK_TUTORIAL, 240);
		}
		// At most one override per 720-second window, for the lowest unshown index in TOWN_BEAUTY
		// to FERTILIZE. The timer is reset before the HOUSE_UPGRADES check, so skipping it for a
		// missing plot leaves nothing else eligible until the next window.
		for (i = TOWN_BEAUTY; i <= FERTILIZE; i++)
		{
			if (tutorialPoints[i] == 0 && Time.time > floatingMessageTimer)
			{
				floatingMessageTimer = Time.time + floatingMessageDelay;
				if (i == HOUSE_UPGRADES && pbs.tfc.getPlayerBuildingPlot() == null)
					continue;
				setTutorialPointOverRide(i);
				break;
			}
		}
	}

	/// <summary>
	/// Holds every messageDelay-gated case back for 60 seconds.
	/// </summary>
	public void setNonUrgentMessageDelay()
	{
		messageDelay = Time.time + 60f;
	}
}
