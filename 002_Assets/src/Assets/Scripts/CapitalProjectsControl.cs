/*
 * Runs the town's five repair projects (bridge, lake, beach, stone circle, cave). Each is paid one
 * day at a time and worked on by three nearby NPCs until a deadline at the next local 5 o'clock.
 * Tapping a project sign sets potentialProject and builds its menu text through
 * getCapitalProjectsText. startCapitalProject spends the daily cost, picks the workers and sets
 * the start and end times. Update then checks the clock each frame; once the end time passes it
 * credits one finished day, idles the workers and calls updateProjectBuild, which swaps models by
 * percent complete and plays a one-time cutscene at completion. A nonzero projectStartTime is the
 * shared "project running" flag, and saveProjects and loadProjects store all progress as one
 * character string.
 */
using UnityEngine;
using System;
using System.Text;
using JsonFx.Json;

public class CapitalProjectsControl : MonoBehaviour {

    /// <summary>
    /// These four strings are filled by getCapitalProjectsText only when it returns "*". They carry
    /// the requirement lines and a shortfall line for a project that cannot start or continue yet.
    /// </summary>
    [HideInInspector]
    public string minPopMade = "";
    [HideInInspector]
    public string minDaysMade = "";
    [HideInInspector]
    public string minCostMade = "";
    [HideInInspector]
    public string minBottomLine = "";

    /// <summary>
    /// Coins spent each time a project is started or continued, indexed by capitalProjects value.
    /// Slot 0 belongs to NONE; for example the cave costs 750 per day.
    /// </summary>
    private int[] capitalProjectsDailyCost = {0, 500, 400, 600, 1000, 750 };
    private int[] capitalProjectsDaysToComplete = {0, 5, 4, 4, 5, 5};                //This stores the number of days to complete a project for each of the 5 projects. There is 1 bridge, 1 lake and 3 small projects

    /// <summary>
    /// Three worker standing points per project, in enum order, so project cp uses entries (cp-1)*3
    /// to (cp-1)*3+2. That gives bridge 0-2, lake 3-5, beach 6-8, stone circle 9-11 and cave 12-14.
    /// </summary>
    private Vector3[] capitalProjectsLocations = {
        new Vector3(-134, 0, 14),
        new Vector3(-148, 0, 12),
        new Vector3(-146, 0, 12),
        new Vector3(-184, 0, -156),
        new Vector3(-218, 0, -118),
        new Vector3(-162, 0, -130),
        new Vector3(-228, 0, 36),
        new Vector3(-210, 0, 70),
        new Vector3(-208, 0, 94),
        new Vector3(34, 0, 168),
        new Vector3(26, 0, 174),
        new Vector3(44, 0, 176),
        new Vector3(-108, 0, 196),
        new Vector3(-92, 0, 196),
        new Vector3(-90, 0, 198) };

    /// <summary>
    /// Each of these lists is copied into celebrateLocations when its project's completion cutscene
    /// starts.
    /// </summary>
    private Vector3[] bridgeLocations = { 
        new Vector3(-134, 0, 14), 
        new Vector3(-148, 0, 12), 
        new Vector3(-146, 0, 12) ,
        new Vector3(-152, 0, 40) 
    };

    private Vector3[] lakeLocations = { 
        new Vector3(-184, 0, -154), 
        new Vector3(-210, 0, -150), 
        new Vector3(-170, 0, -136),
        new Vector3(-174, 0, -120)
    };

    private Vector3[] beachLocations = { 
        new Vector3(-228, 0, 36),
        new Vector3(-210, 0, 70),
        new Vector3(-208, 0, 94),
        new Vector3(-208, 0, 66)
    };

    public Vector3[] beachDropLocations = {
        new Vector3(-220, 0, 54),
        new Vector3(-231, 0, 34),
        new Vector3(-214, 0, 97)
    };

    private Vector3[] stoneCircleLocations = { 
        new Vector3(34, 0, 168),
        new Vector3(26, 0, 174),
        new Vector3(44, 0, 176),
        new Vector3(48, 0, 186)
    };

    private Vector3[] caveLocations = {
        new Vector3(-108, 0, 196),
        new Vector3(-92, 0, 196),
        new Vector3(-90, 0, 198),
        new Vector3(-96, 0, 182)
    };

    /// <summary>
    /// Set by findProjectCenter and then shifted before each completion cutscene, so it holds the
    /// plain center only right after that call.
    /// </summary>
    public Vector3 projectCenter = Vector3.zero;

    public PlayerBehaviourScript pbs;

    private bool restore = true;

    public GameObject[] oldBridgeParts;                        //This stores each bridge model to impact on the OPC
    public GameObject[] newBridgeParts;                        //Each new bridge model is turned on to show the progress of building/fixing the bridge
    public GameObject[] oldLakeParts;
    public GameObject[] newLakeParts;
    public GameObject[] oldStoneCircleParts;
    public GameObject[] newStoneCircleParts;
    public GameObject[] caveParts;
    public GameObject[] beachParts;

    public bool bridgeFixed = false;

    /// <summary>
    /// Days finished per project, indexed by capitalProjects value. A project counts as complete
    /// once this reaches its entry in capitalProjectsDaysToComplete, and all 8 slots are saved and
    /// loaded.
    /// </summary>
    private int[] projectsFinished = new int[8];
    /// <summary>
    /// Set to 1 once a project's completion cutscene has started. updateProjectBuild runs every
    /// frame and again on load, so this flag is what keeps the cutscene to a single showing.
    /// </summary>
    private int[] projectsInformed = new int[8];
    /// <summary>
    /// Minimum pbs.totalNPCs needed to start each project, indexed by capitalProjects value; for
    /// example the cave needs 8.
    /// </summary>
    private int[] projectPop = { 6, 4, 3, 6, 8, 8, 3, 3};

    private int projectPhase = 0;
    /// <summary>
    /// A start time of zero means no project is running. Update, getProjectPercentComplete and
    /// getCapitalProjectsText all test it that way, and startCapitalProject adds hours times 3600
    /// to it.
    /// </summary>
    private long projectStartTime = 0;
    private long projectEndTime = 0;
    private int totalProjectParts = 0;
    /// <summary>
    /// When another component sets this, the next Update moves the end time to now, so the running
    /// day ends on that frame.
    /// </summary>
    public bool fiveoclockreset = false;

    /// <summary>
    /// These values index the cost, day, population, progress and sign arrays, so their order must
    /// match those arrays.
    /// </summary>
    public enum capitalProjects
    {
        NONE = 0,
        REPAIR_BRIDGE = 1,
        REPAIR_LAKE = 2,
        REPAIR_BEACH = 3,
        REPAIR_STONE_CIRCLE = 4,
        REPAIR_CAVE = 5
    };
    public capitalProjects currentProject = capitalProjects.NONE;

    public capitalProjects potentialProject = capitalProjects.NONE;
    public string capText = "";

    public GameObject[] projectSigns;

    /// <summary>
    /// A value of -1 marks an empty slot. saveProjects stores each index plus one as a single
    /// character.
    /// </summary>
    private int[] npcWorkers = new int[3];                  //This stores which npcs are assigned to each project

    /// <summary>
    /// Holds a whole-number percent despite its float type, because getProjectPercentComplete casts
    /// before storing.
    /// </summary>
    private float percentComplete = 0f;
	/// <summary>
	/// Share of the current day's run already elapsed. getCapitalProjectsText reads whatever the
	/// last getProjectPercentComplete call left here.
	/// </summary>
	private float dayPercentComplete = 0f;

    public Vector3[] celebrateLocations;
    public bool projectAvailable = false;
    public bool projectAffordable = false;

	// Use this for initialization
	void Start () 
    {
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Nothing advances until the player script is ready, a project is running, no fade is
        // active and the time-cheat test passes.
        if (pbs.ready == false)
        {
            return;
        }

        if (projectStartTime == 0)
        {
            return;
        }

        if (pbs.hudcontrol.fading != 0)
        {
            return;
        }

        if (pbs.testTimeCheat())
        {
            return;
        }

        int i;
        // This holds the count of days already finished; updateProjectBuild recomputes its own
        // phase from the percent.
        float daysToComplete = ((float)projectsFinished[(int)currentProject]);

        if (fiveoclockreset == true)
        {
            fiveoclockreset = false;
            projectEndTime = pbs.systemTime;
        }

        // Every case does the same work. Before the end time only the visuals refresh; once it
        // passes, one day is credited, the start time is cleared and the workers are idled before
        // the final redraw. NONE matches no case.
        switch (currentProject)
        {
            case capitalProjects.REPAIR_BRIDGE:

                if (pbs.systemTime < projectEndTime)
                {
                    updateProjectBuild(currentProject, (int)daysToComplete);
                }
                else
                {
                    projectsFinished[(int)currentProject]++;
                    // Clearing the start time stops this branch running again on the next frame
                    // and makes the worker loop below skip.
                    projectStartTime = 0;
                    npcsStopWork();
                    updateProjectBuild(currentProject, projectsFinished[(int)currentProject]);
                }

                break;

            case capitalProjects.REPAIR_LAKE:

                if (pbs.systemTime < projectEndTime)
                {
                    updateProjectBuild(currentProject, (int)daysToComplete);
                }
                else
                {
                    projectsFinished[(int)currentProject]++;
                    projectStartTime = 0;
                    npcsStopWork();
                    updateProjectBuild(currentProject, projectsFinished[(int)currentProject]);
                }

                break;

            case capitalProjects.REPAIR_BEACH:
            case capitalProjects.REPAIR_STONE_CIRCLE:
            case capitalProjects.REPAIR_CAVE:

                if (pbs.systemTime < projectEndTime)
                {
                    updateProjectBuild(currentProject, (int)daysToComplete);
                }
                else
                {
                    projectsFinished[(int)currentProject]++;
                    projectStartTime = 0;
                    npcsStopWork();
                    updateProjectBuild(currentProject, projectsFinished[(int)currentProject]);
                }

                break;
        }

        // While the project runs, any valid worker that has drifted to another behaviour is sent
        // back to work. Workers talking to the player or at a town square event are left alone.
        if (projectStartTime != 0)
        {
            for (i = 0; i < npcWorkers.Length; i++)
            {
                if (npcWorkers[i] < 0 || npcWorkers[i] >= pbs.totalNPCs || pbs.otherCharacters[npcWorkers[i]] == null)
                {
                    continue;
                }
                NPCControl npc = pbs.otherCharacters[npcWorkers[i]].GetComponent<NPCControl>();

                if ((npc.currentBehaviour != NPCControl.behaviours.WORKONCAPITALPROJECT) && (npc.currentBehaviour != NPCControl.behaviours.TALKTOPLAYER) && (npc.currentBehaviour != NPCControl.behaviours.TOWN_SQUARE_EVENT))     
                {
                    npc.getNextBehaviour(true, NPCControl.behaviours.WORKONCAPITALPROJECT);
                }
            }
        }
	}

    private void updateProjectBuild(capitalProjects cp, int phase)
    {
        // Called first because the part count shown below depends on it; this also refreshes
        // dayPercentComplete.
        percentComplete = getProjectPercentComplete(cp);

		switch (cp)
        {
            case capitalProjects.REPAIR_BRIDGE:
                totalProjectParts = oldBridgeParts.Length;

                // Parts switch in array order by whole fraction. For example, 10 parts at 45%
                // gives phase 4, so parts 0-3 swap from old to new models; at 100% phase equals
                // the part count.
                phase = (int)((float)totalProjectParts * (percentComplete / 100));

                if (phase <= totalProjectParts)
                {
                    for (int i = 0; i < phase; i++)
                    {
                        oldBridgeParts[i].SetActive(false);
                        newBridgeParts[i].SetActive(true);
                    }
                }

                // openBridge runs on every call once complete. The cutscene, its center moved 20
                // units back in z and the celebration spots are set up only the first time.
                if (phase >= totalProjectParts)
                {
                    openBridge();

					if (projectsInformed [(int)cp] == 0) {
						findProjectCenter (cp);

						projectCenter.z -= 20;
						pbs.initCutscene (2, projectCenter, pbs.dialogControl.dt.capitalProjectFixed [0], 5f);
						celebrateLocations = bridgeLocations;
						projectsInformed [(int)cp] = 1;
					}
                }

                break;

            case capitalProjects.REPAIR_LAKE:
                totalProjectParts = oldLakeParts.Length;

                phase = (int)((float)totalProjectParts * (percentComplete / 100));

                if (phase <= totalProjectParts)
                {
                    for (int i = 0; i < phase; i++)
                    {
                        oldLakeParts[i].SetActive(false);
                        newLakeParts[i].SetActive(true);
                    }
                }

                if (phase >= totalProjectParts)
                {
                    openLake();

					if (projectsInformed [(int)cp] == 0) {
						findProjectCenter (cp);
						projectCenter.z -= 20;

						Debug.Log ("Init cutscene for lake");
						pbs.initCutscene (2, projectCenter, pbs.dialogControl.dt.capitalProjectFixed [1], 5f);
						celebrateLocations = lakeLocations;
						// Completing the lake also raises the player script's pending dragonflies
						// flag.
						pbs.pendingDragonFlies = true;
						projectsInformed [(int)cp] = 1;
					}
                }
                break;

            case capitalProjects.REPAIR_STONE_CIRCLE:
                totalProjectParts = oldStoneCircleParts.Length;

                phase = (int)((float)totalProjectParts * (percentComplete / 100));

                if (phase <= totalProjectParts)
                {
                    for (int i = 0; i < phase; i++)
                    {
                        oldStoneCircleParts[i].SetActive(false);
                        newStoneCircleParts[i].SetActive(true);
                    }
                }

                // The stone circle has no graph-update step, so completion only triggers the
                // one-time cutscene.
                if ((phase >= totalProjectParts) && (projectsInformed[(int)cp] == 0))
                {
					findProjectCenter (cp);
					projectCenter.z -= 20;

					pbs.initCutscene (2, projectCenter, pbs.dialogControl.dt.capitalProjectFixed [3], 5f);
					celebrateLocations = stoneCircleLocations;
					projectsInformed [(int)cp] = 1;
                }

                break;

            case capitalProjects.REPAIR_CAVE:
                totalProjectParts = caveParts.Length;

                phase = (int)((float)totalProjectParts * (percentComplete / 100));

                if (phase <= totalProjectParts)
                {
                    for (int i = 0; i < phase; i++)
                    {
                        // Cave parts are only hidden, since there are no replacement models to
                        // switch on.
                        caveParts[i].SetActive(false);
                    }
                }

                if (phase >= totalProjectParts)
                {
                    openCave();

					if (projectsInformed [(int)cp] == 0) {
						findProjectCenter (cp);

						projectCenter.z -= 20;
						// The cave cutscene center is also moved 4 units in x; the beach one is
						// moved 20.
						projectCenter.x += 4;

						pbs.initCutscene (2, projectCenter, pbs.dialogControl.dt.capitalProjectFixed [4], 5f);
						celebrateLocations = caveLocations;
						projectsInformed [(int)cp] = 1;
					}
                }

                break;

            case capitalProjects.REPAIR_BEACH:
                totalProjectParts = beachParts.Length;

                phase = (int)((float)totalProjectParts * (percentComplete / 100));

                if (phase <= totalProjectParts)
                {
                    for (int i = 0; i < phase; i++)
                    {
                        // Beach parts, like cave parts, are only hidden.
                        beachParts[i].SetActive(false);
                    }
                }

                if (phase >= totalProjectParts)
                {
                    openBeach();

                    if (projectsInformed[(int)cp] == 0)
                    {
						findProjectCenter (cp);

						projectCenter.z -= 20;
						projectCenter.x += 20;

						pbs.initCutscene(2, projectCenter, pbs.dialogControl.dt.capitalProjectFixed[2], 5f);
						celebrateLocations = beachLocations;
						projectsInformed[(int)cp] = 1;
                    }
                }

                break;
        }
    }

	/// <summary>
	/// Returns whole days finished as a percent, plus the elapsed share of the running day when cp
	/// is the current project. For example, the bridge has 5 days with 2 finished, giving 40;
	/// halfway through the third day adds 10, for a result of 50. Capped at 100.
	/// </summary>
	public int getProjectPercentComplete(capitalProjects cp)
	{
		// The int cast truncates the result, so 1 of 3 days gives 33.
		percentComplete = (int) (((float)projectsFinished [(int)cp] / (float)capitalProjectsDaysToComplete [(int)cp]) * 100);

		dayPercentComplete = 0f;
		if ((projectStartTime > 0) && (currentProject == cp))
		{
			float totalTime = (float)(projectEndTime - projectStartTime);
			// Despite its name, this is the time still remaining, clamped to zero once the end
			// time has passed.
			float timeDone = (float)(projectEndTime - pbs.systemTime);

			if (timeDone < 0)
			{
				timeDone = 0;
			}

			dayPercentComplete = 100 - ((timeDone / totalTime) * 100);

            // A day that has just started reports at least 1% rather than 0.
            if ((int)dayPercentComplete == 0)
            {
                dayPercentComplete = 1;
            }

			// The expression (1 - remaining/total) / days * 100 is the day's share of the whole
			// project. With 5 days and half the time left, it gives (0.2 - 0.1) * 100 = 10.
			float extraPercent = (1f / (float)capitalProjectsDaysToComplete [(int)cp]);

            extraPercent -= ((timeDone / totalTime) / capitalProjectsDaysToComplete [(int)cp]);

			extraPercent *= 100;

			percentComplete += (int)extraPercent;

			if (percentComplete > 100)
			{
				percentComplete = 100;
			}

		}

		return (int)percentComplete;
	}

    public bool testTapOnCapitalProjects()
    {
        // Starts at 1 so the sign index equals the capitalProjects value it opens.
        for (int i = 1; i < projectSigns.Length; i++)
        {
			Vector3 signPos = projectSigns[i].transform.position;
			// The tap test uses a point 3 units above the sign's base.
			signPos.y += 3;

			if ((projectSigns[i].activeSelf == true) && (pbs.testTapOnObject(signPos, 4) != -1))
            {
                // Before any menu opens, the bridge sign leads to tutorial point 10 and the lake
                // sign to point 9 if those are incomplete. The other three signs lead to point 20
                // while the bridge is unfinished.
                if ((i == 1) && (pbs.tutorialControl.getTutorialPointCompleted(10) == false))
                {
                    pbs.tutorialControl.setTutorialPointOverRide(10);
                }
                else if ((i == 2) && (pbs.tutorialControl.getTutorialPointCompleted(9) == false))
                {
                    pbs.tutorialControl.setTutorialPointOverRide(9);
                }
                else if ((i == 3 || i == 5 || i == 4) && (projectsFinished[1] < capitalProjectsDaysToComplete[1]))
                {
                    pbs.tutorialControl.setTutorialPointOverRide(20);
                }
                else
                {
                    pbs.hudcontrol.activateCapitalProjectsMenu();
                    potentialProject = (capitalProjects)i;
                    capText = getCapitalProjectsText();
                }
                // Returns true for the first tapped sign even when only a tutorial point was
                // shown.
                return true;
            }

            
        }
        return false;
    }

    /// <summary>
    /// Updates the player's graphs over three fixed overlapping areas by the lake, passing true
    /// each time. Nothing happens without a player OPC.
    /// </summary>
    public void openLake()
    {
        if (pbs.playerOPC == null)
        {
            return;
        }

        Debug.Log("OPEN LAKE");

        Vector3 p = new Vector3(-182, 0, -120);
        Vector3 d = new Vector3(4, 0.5f, 4);
        pbs.playerOPC.updateAllGraphs(p, d, true);

		p = new Vector3(-184, 0, -124);
		d = new Vector3(4, 0.5f, 4);
		pbs.playerOPC.updateAllGraphs(p, d, true);

		p = new Vector3(-182, 0, -122);
		d = new Vector3(2, 0.5f, 2);
		pbs.playerOPC.updateAllGraphs(p, d, true);
    }

    public void openBridge()
    {
        if (pbs.playerOPC == null)
        {
            return;
        }

        // Hides every new bridge part except the last, so once open only the final model remains.
        for (int i = 0; i < (newBridgeParts.Length - 1); i++)
        {
            newBridgeParts[i].SetActive(false);
        }

        Vector3 p = new Vector3(-142, 0, 27.7f);
        Vector3 d = new Vector3(12, 0.5f, 40);
        // Only the first of these three updates passes true; the two side strips pass false.
        pbs.playerOPC.updateAllGraphs(p, d, true);


		p = new Vector3(-148, 0, 27.7f);
        d = new Vector3(4, 0.5f, 28);
        pbs.playerOPC.updateAllGraphs(p, d, false);

		p = new Vector3(-136, 0, 27.7f);
		d = new Vector3(4, 0.5f, 28);
		pbs.playerOPC.updateAllGraphs(p, d, false);

        // The town's lakeBenches1 list is rebuilt by tag lookup when the bridge opens.
        pbs.generatedTown.lakeBenches1 = GameObject.FindGameObjectsWithTag("Lake Bench1");

		pbs.bridgeIsFixed = true;
    }

    private void openCave()
    {
        if (pbs.playerOPC == null)
        {
            return;
        }

        // The cave and beach areas use a y of -1.5 and a 50.5 vertical vector, unlike the bridge
        // and lake.
        Vector3 p = new Vector3(-99, -1.5f, 195);
        Vector3 d = new Vector3(8, 50.5f, 24);
        pbs.playerOPC.updateAllGraphs(p, d, true);

		p = new Vector3(-99, -1.5f, 210);
		d = new Vector3(18, 50.5f, 8);
		pbs.playerOPC.updateAllGraphs(p, d, false);

		p = new Vector3(-106, -1.5f, 202);
		d = new Vector3(8, 50.5f, 8);
		pbs.playerOPC.updateAllGraphs(p, d, false);
    }

    private void openBeach()
    {
        if (pbs.playerOPC == null)
        {
            return;
        }

        Vector3 p = new Vector3(-230, -1.5f, 60);
        Vector3 d = new Vector3(34, 50.5f, 100);
        pbs.playerOPC.updateAllGraphs(p, d, true);
    }

    public void startCapitalProject(capitalProjects cp)
    {
        // If the coins cannot be spent, nothing else changes and no project starts.
        if (pbs.hudcontrol.spendCoins(capitalProjectsDailyCost[(int)cp]) == false)
        {
            return;
        }

        if (cp == capitalProjects.REPAIR_LAKE)
        {
            pbs.tutorialControl.setTutorialPoint(36);
        }
         
        // Adds the cost to the spending stat in the last portrait's row.
        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALSPENTONCAPITALPROJECTS] += capitalProjectsDailyCost[(int)cp];

        int i = 0;
        // Clears old workers so the exclusion check below starts from empty slots instead of
        // previous indices.
        for (i = 0; i < npcWorkers.Length; i++)
        {
            npcWorkers[i] = -1;
        }

        currentProject = cp;
        projectStartTime = pbs.systemTime;

        // The run lasts the whole hours until the next 5 o'clock on the device clock; minutes are
        // ignored. Starting at 14:40 gives 5+24-14 = 15 hours, ending at 05:40. Starting at 03:xx
        // gives 2 hours, and starting at 05:xx gives 24.
        int hour = DateTime.Now.Hour;

        if (hour >= 5)
        {
            hour = (5 + (24 - hour));
        }
        else
        {
            hour = (5 - hour);
        }

        projectEndTime = projectStartTime + (60 * 60 * hour);

        findProjectCenter(cp);

        fiveoclockreset = false;

        // First of this project's three slots in capitalProjectsLocations; for example the lake
        // (2) starts at 3.
        int projectIndex = (((int)cp - 1) * 3);
        Vector3 npcWantedPos = projectCenter;
        float closestToPos = 9999;
        int hasBeenMen = 0;

        // Fills the slots one at a time, each with the nearest active NPC not already chosen and
        // within 9999 units of its slot.
        for (i = 0; i < npcWorkers.Length; i++)
        {
            closestToPos = 9999;
            npcWantedPos = capitalProjectsLocations[projectIndex + i];

            for (hasBeenMen = 0; hasBeenMen < pbs.totalNPCs; hasBeenMen++)
            {
                if (pbs.otherCharacters[hasBeenMen].activeSelf == false)
                {
                    continue;
                }

                if (Vector3.Distance(pbs.otherCharacters[hasBeenMen].transform.position, npcWantedPos) < closestToPos)
                {
                    // This check stops one NPC from filling two slots.
                    if ((hasBeenMen != npcWorkers[0]) && (hasBeenMen != npcWorkers[1]) && (hasBeenMen != npcWorkers[2]))
                    {
                        closestToPos = Vector3.Distance(pbs.otherCharacters[hasBeenMen].transform.position, npcWantedPos);
                        npcWorkers[i] = hasBeenMen;
                    }
                }
            }
        }

        // Each worker gets its own slot location and is forced straight into the work behaviour.
        NPCControl npc = pbs.otherCharacters[npcWorkers[0]].GetComponent<NPCControl>();
        npc.capitalProjectLocation = capitalProjectsLocations[projectIndex];
        npc.getNextBehaviour(true, NPCControl.behaviours.WORKONCAPITALPROJECT);

        npc = pbs.otherCharacters[npcWorkers[1]].GetComponent<NPCControl>();
        npc.capitalProjectLocation = capitalProjectsLocations[projectIndex + 1];
        npc.getNextBehaviour(true, NPCControl.behaviours.WORKONCAPITALPROJECT);

        npc = pbs.otherCharacters[npcWorkers[2]].GetComponent<NPCControl>();
        npc.capitalProjectLocation = capitalProjectsLocations[projectIndex + 2];
        npc.getNextBehaviour(true, NPCControl.behaviours.WORKONCAPITALPROJECT);
    }

    /// <summary>
    /// Marks all days done, so the percent reaches 100 and updateProjectBuild shows the finished
    /// models and runs the completion steps.
    /// </summary>
    public void completeCapitalProject(capitalProjects cp)
    {
        projectsFinished[(int)cp] = capitalProjectsDaysToComplete[(int)cp];
        updateProjectBuild(cp, projectsFinished[(int)currentProject]);
    }

    public bool capitalProjectIsComplete(capitalProjects cp)
    {
        if (projectsFinished[(int)cp] >= capitalProjectsDaysToComplete[(int)cp])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets both projectCenter and totalProjectParts for cp. The lake takes its center from the
    /// generated town; NONE leaves both unchanged.
    /// </summary>
    private void findProjectCenter(capitalProjects cp)
    {
		switch (cp)
		{
			case capitalProjects.REPAIR_BRIDGE:
				totalProjectParts = oldBridgeParts.Length;

				projectCenter = new Vector3 (-142, 0, 27.7f);
				break;

			case capitalProjects.REPAIR_LAKE:
				totalProjectParts = oldLakeParts.Length;

				projectCenter = pbs.generatedTown.lake1Pos;
				break;

			case capitalProjects.REPAIR_STONE_CIRCLE:
				totalProjectParts = oldStoneCircleParts.Length;

				projectCenter = new Vector3 (36, 0, 184);
				break;

			case capitalProjects.REPAIR_CAVE:
				totalProjectParts = caveParts.Length;

				projectCenter = new Vector3 (-100, 0, 210);

				break;

			case capitalProjects.REPAIR_BEACH:
				totalProjectParts = beachParts.Length;

				projectCenter = new Vector3 (-250, 0, 68);

				break;
		}
    }

    /// <summary>
    /// Passes 2.0 to setActionIdle for each of the three assigned workers.
    /// </summary>
    private void npcsStopWork()
    {
        NPCControl npc = pbs.otherCharacters[npcWorkers[0]].GetComponent<NPCControl>();
        npc.setActionIdle(2.0f);

        npc = pbs.otherCharacters[npcWorkers[1]].GetComponent<NPCControl>();
        npc.setActionIdle(2.0f);

        npc = pbs.otherCharacters[npcWorkers[2]].GetComponent<NPCControl>();
        npc.setActionIdle(2.0f);
    }

	/// <summary>
	/// The order of checks sets which message wins. The sequence is: beach, cave and stone circle
	/// locked behind the bridge; another project running; this project running; continuing a
	/// started project; missing coins or population; and finally a fresh description. Each branch
	/// also sets projectAvailable and projectAffordable.
	/// </summary>
	public string getCapitalProjectsText()
	{
		string returnText = "";

		if ((potentialProject == capitalProjects.REPAIR_BEACH)
			|| (potentialProject == capitalProjects.REPAIR_CAVE)
			|| (potentialProject == capitalProjects.REPAIR_STONE_CIRCLE))
		{
			if (projectsFinished [(int)capitalProjects.REPAIR_BRIDGE] < capitalProjectsDaysToComplete [(int)capitalProjects.REPAIR_BRIDGE])
			{
				projectAvailable = false;
				projectAffordable = true;
				return pbs.dialogControl.dt.needToFixBridge;
			}
		}

		// Any running project other than the tapped one blocks it.
		if ((potentialProject != currentProject) && (projectStartTime > 0))
		{
			projectAvailable = false;
			projectAffordable = true;
			return pbs.dialogControl.dt.townsFolkAlreadyOccupied;
		}
			
		if (projectStartTime > 0)
		{
			projectAvailable = false;
			projectAffordable = true;

			returnText = pbs.dialogControl.dt.capitalProjectsUpdate2[(int)potentialProject];
			// Replaces "*" with the elapsed day percent from the last getProjectPercentComplete
			// call.
			returnText = returnText.Replace("*", "" + (int)dayPercentComplete);

			return returnText;
		}
		
		// A stopped project with at least one finished day can be continued for one more day's
		// cost.
		if ((projectStartTime == 0) && (projectsFinished[(int)potentialProject] > 0))					// Can Continue Project
		{
			projectAvailable = true;
			projectAffordable = true;

			if (capitalProjectsDailyCost[(int)potentialProject] > pbs.hudcontrol.coins)
			{
				// Returning "*" signals that the min... strings hold the requirement text instead.
				// The Replace calls below leave "*" unchanged.
				returnText = "*";
				projectAvailable = false;
				projectAffordable = false;

				minPopMade = pbs.dialogControl.dt.minPercentComplete.Replace ("*p", "" + getProjectPercentComplete (potentialProject));
				minDaysMade = pbs.dialogControl.dt.minCostContinue.Replace ("*c", "" + capitalProjectsDailyCost [(int)potentialProject]);

				string replace = pbs.dialogControl.dt.capitalProjectContinueFinancing;
				// The shortfall is cost minus coins; for example 750 - 500 gives 250.
				replace = replace.Replace ("*cost", "" + (capitalProjectsDailyCost [(int)potentialProject] - pbs.hudcontrol.coins));
				minBottomLine = replace;
			}
			else
			{
				returnText = pbs.dialogControl.dt.capitalProjectsRestart[(int)potentialProject];
			}

			percentComplete = getProjectPercentComplete(potentialProject);

            returnText = returnText.Replace("*p", "" + percentComplete);
			returnText = returnText.Replace("*c", "" + capitalProjectsDailyCost[(int)potentialProject]);


			return returnText;
		}

		// New projects need both the daily cost and projectPop NPCs. If either is short, the
		// requirement lines are filled and "*" is returned.
		if (capitalProjectsDailyCost[(int)potentialProject] > pbs.hudcontrol.coins ||
				pbs.totalNPCs < projectPop [(int)potentialProject])
		{
			projectAvailable = false;
			projectAffordable = true;

			if (capitalProjectsDailyCost[(int)potentialProject] > pbs.hudcontrol.coins)
			{
				projectAffordable = false;
			}

			minPopMade = pbs.dialogControl.dt.minPopulation3;
			minDaysMade = pbs.dialogControl.dt.minDaysToComplete.Replace ("*d", "" + capitalProjectsDaysToComplete [(int)potentialProject]);
			minCostMade = pbs.dialogControl.dt.minProjectCost.Replace ("*c", "" + capitalProjectsDailyCost [(int)potentialProject]);

			// A population shortfall takes priority in the bottom line. For example, the cave
			// needs 8, so 5 NPCs leaves an amount of 3.
			if (pbs.totalNPCs < projectPop [(int)potentialProject])
			{
				string replace = pbs.dialogControl.dt.needPopIncrease;
				replace = replace.Replace ("*amount", "" + (projectPop [(int)potentialProject] - pbs.totalNPCs));
				minBottomLine = replace;
			}
			else
			{
				minBottomLine = "\nYou need another " + (capitalProjectsDailyCost [(int)potentialProject] - pbs.hudcontrol.coins) + " coins\nto finance this project!";
				projectAffordable = false;
			}

			return "*";
		}

		// Only reached for a project never started, with enough coins and population.
		if ((projectStartTime == 0) && (projectsFinished[(int)potentialProject] == 0))
		{
			projectAvailable = true;

			return pbs.dialogControl.dt.capitalProjectsDescription[(int)potentialProject];
		}

		return returnText;

	}

    /// <summary>
    /// Each single-value field is stored as one character whose code is value plus one, so a worker
    /// index of -1 becomes code 0. The layout is informed flags at 0-7, finished days at 8-15,
    /// current project at 16, start time at 17-27, end time at 28-38 and workers at 39-41.
    /// </summary>
    public void loadProjects()
    {
		char[] projectChars = new char[64];
        int charIndex = 0;
        int i;

        //Format = 
        // 8 values for informed town of project or not
        // 8 values for number of days finished
        // 1 current capital Project
        // 11 chars project start time
        // 11 chars project end time
        // 1 NPC worker
        // 1 NPC worker
        // 1 NPC worker

        Debug.Log("Load Projects");

        string projectSaveString = PreviewLabs.PlayerPrefs.GetString("PROJECTS");
		// With no saved string, the current defaults are written instead of parsed.
		if (projectSaveString == null)
        {
            saveProjects();
            return;
        }

		projectChars = projectSaveString.ToCharArray ();

        for (i = 0; i < projectsFinished.Length; i++)
        {
			projectsInformed[i] = projectChars[charIndex] - 1;
            charIndex++;
        }

        for (i = 0; i < projectsFinished.Length; i++)
        {
			projectsFinished[i] = projectChars[charIndex] - 1;
            charIndex++;
        }

		currentProject = (capitalProjects)(projectChars[charIndex] - 1);
        charIndex++;

		string projectSaveLoadString = "";
        for (i = 0; i <= (11 - 1); i++)
        {
			projectSaveLoadString += projectChars [charIndex + i];
        }

		// TryParse leaves 0 on failure, which reads as no project running; the eleven '0'
		// characters written for a zero time also parse to 0.
		long.TryParse (projectSaveLoadString, out projectStartTime);

        // After the loop i is 11, so this skips the time field.
        charIndex += i;

		projectSaveLoadString = "";
        for (i = 0; i <= (11 - 1); i++)
        {
			projectSaveLoadString += projectChars [charIndex + i];
        }

		long.TryParse (projectSaveLoadString, out projectEndTime);

        charIndex += i;

        // Redraws every project with any finished day. That also rebuilds graphs and sets any
        // missing cutscene flags for completed projects.
        for (int i2 = 0; i2 < projectsFinished.Length; i2++)
        {
            if (projectsFinished[i2] > 0)
            {
                updateProjectBuild((capitalProjects)i2, 0);
            }
        }

        // Workers are read only for a running project. Out-of-range or missing characters are
        // skipped, so a bad slot leaves that worker idle.
        if (projectStartTime > 0)
        {
            findProjectCenter(currentProject);

			npcWorkers[0] = projectChars[charIndex] - 1;
            charIndex++;
			npcWorkers[1] = projectChars[charIndex] - 1;
            charIndex++;
			npcWorkers[2] = projectChars[charIndex] - 1;
            charIndex++;

            Debug.Log("Set NPC pos");

            int projectIndex = (((int)currentProject - 1) * 3);

            NPCControl npc;

            if ((npcWorkers[0] >= 0) && (npcWorkers[0] < pbs.totalNPCs) && (pbs.otherCharacters[npcWorkers[0]] != null))
            {
                npc = pbs.otherCharacters[npcWorkers[0]].GetComponent<NPCControl>();
                npc.capitalProjectLocation = capitalProjectsLocations[projectIndex];
                npc.getNextBehaviour(true, NPCControl.behaviours.WORKONCAPITALPROJECT);
                // This flag marks the NPC as restored from save rather than newly assigned.
                npc.justInitialised = true;
            }

            if ((npcWorkers[1] >= 0) && (npcWorkers[1] < pbs.totalNPCs) && (pbs.otherCharacters[npcWorkers[1]] != null))
            {
                npc = pbs.otherCharacters[npcWorkers[1]].GetComponent<NPCControl>();
                npc.capitalProjectLocation = capitalProjectsLocations[projectIndex + 1];
                npc.getNextBehaviour(true, NPCControl.behaviours.WORKONCAPITALPROJECT);
                npc.justInitialised = true;
            }

            if ((npcWorkers[2] < 0) || (npcWorkers[2] >= pbs.totalNPCs) || (pbs.otherCharacters[npcWorkers[2]] == null))
            {
                return;
            }
            npc = pbs.otherCharacters[npcWorkers[2]].GetComponent<NPCControl>();
            npc.capitalProjectLocation = capitalProjectsLocations[projectIndex + 2];
            npc.getNextBehaviour(true, NPCControl.behaviours.WORKONCAPITALPROJECT);
            npc.justInitialised = true;
        }

    }

    public void saveProjects()
    {
		string capitalProjectSaveString;
		char[] projectChars = new char[64];
		char[] projectSaveLoadString;

        int charIndex = 0;

        int i;

        for (i = 0; i < projectsFinished.Length; i++)
        {
			// Written in the same order and with the same plus-one offset that loadProjects reads.
			projectChars[charIndex] = (char)(projectsInformed[i] + 1);
            charIndex++;
        }

        for (i = 0; i < projectsFinished.Length; i++)
        {
			projectChars[charIndex] = (char)(projectsFinished[i] + 1);
            charIndex++;
        }

		projectChars[charIndex] = (char)((int)currentProject + 1);
        charIndex++;

		projectSaveLoadString = ("" + projectStartTime).ToCharArray ();

		// A zero time is written as eleven '0' characters; a nonzero time is written as its
		// decimal digits.
		if (projectStartTime == 0)
		{
			for (i = 0; i <= (11 - 1); i++)
			{
				projectChars [charIndex + i] = '0';
			}
		}
		else
		{
			for (i = 0; i < projectSaveLoadString.Length; i++)
			{
				projectChars [charIndex + i] = projectSaveLoadString [i];
			}
		}

        charIndex += i;

		projectSaveLoadString = ("" + projectEndTime).ToCharArray ();

		if (projectEndTime == 0)
		{
			for (i = 0; i <= (11 - 1); i++)
			{
				projectChars [charIndex + i] = '0';
			}
		}
		else
		{
			for (i = 0; i < projectSaveLoadString.Length; i++)
			{
				projectChars [charIndex + i] = projectSaveLoadString [i];
			}
		}

        charIndex += i;

		projectChars[charIndex] = (char)((int)npcWorkers[0] + 1);
        charIndex++;
		projectChars[charIndex] = (char)((int)npcWorkers[1] + 1);
        charIndex++;
		projectChars[charIndex] = (char)((int)npcWorkers[2] + 1);
        charIndex++;

		// Two terminators follow the workers. The rest of the 64-character buffer stays '\0' and
		// is kept in the stored string.
		projectChars[charIndex] = '\0';
        charIndex ++;
		projectChars[charIndex] = '\0';

		capitalProjectSaveString = new string (projectChars);

		PreviewLabs.PlayerPrefs.SetString ("PROJECTS", capitalProjectSaveString);
    }

    public int[] getNPCWorkers()
    {
        // Returns the live array rather than a copy, so callers see later reassignment.
        return npcWorkers;
    }

    public int getCapitalProjectsFinished()
    {
        int i;
        int cpFinished = 0;
        // Starts at 1 to skip NONE, so the count runs from 0 to 5.
        for (i = 1; i < capitalProjectsDaysToComplete.Length; i++)
        {
            if (projectsFinished[i] >= capitalProjectsDaysToComplete[i])
            {
                cpFinished++;
            }
        }
        return cpFinished;
    }

    public string getCapitalProjectsTitle()
    {
        // The title is indexed by the last tapped project, not by the running one.
        return pbs.dialogControl.dt.capitalProjectsTitle[(int)potentialProject];
    }
}
