/*
 * Runs a guide character who leads the player through a scripted town tour, an indoor house
 * tutorial and a town event. The tour is a flat integer table read four ints at a time: an opcode,
 * a parameter, a required action or time limit, and a skip offset. setCurrentAction starts the
 * step at tutorialActionPoint, and Update's switch on currentAction polls that step each frame
 * until it ends, then adds 4 to the pointer and starts the next step. Every step start is saved
 * through saveTutorial, and loadTutorial resumes from it. Other components report player progress
 * through setActionComplete, and OnGUI draws an off-screen pointer toward the guide.
 */
using UnityEngine;

public class MrsMottersheadControl : MonoBehaviour {

	public NPCControl npc;
	public PlayerBehaviourScript pbs;
	public GameObject locatorRing;
	
	public bool tutorialOn;
	public bool holdPlayer;

	private int currentTutorialID = -1;
	private int tutorialID;
	/// <summary>
	/// Index into playerActionsCompleted for the current WAITFORACTION step; it stays -1 until the
	/// first such step starts.
	/// </summary>
	private int waitForPlayerAction = -1;
	/// <summary>
	/// 0 means not started, 1 to 13 are run by doHouseTutorial, and 14 marks it done; the value is
	/// part of the save string.
	/// </summary>
	public int houseTutorialPhase;
	/// <summary>
	/// Values 1 to 6 step through doTownEvent, which sets it back to 0 at the end.
	/// </summary>
	public int townEventPhase; // 0 -> none
	
	private float timeToNextTutorial;
	/// <summary>
	/// Absolute Time.time deadline for a WAITFORACTION step; 0 means no deadline.
	/// </summary>
	private float timeLimit;
	/// <summary>
	/// Table ints to jump forward when the deadline passes; 0 means go back one step instead.
	/// </summary>
	private int timeLimitSkip;
	private float timeToRemindPlayer;
	private float timeout;
	
	Vector3 townHallInteriorPos = new Vector3(188.16f,0f,206.12f);
	
	/// <summary>
	/// Static fields are initialised before instance fields, so townStartPos already holds its
	/// value here. This tracks the guide's last outdoor position, saved as TUTORIALX and TUTORIALZ;
	/// an x of 10000 parks her off the map.
	/// </summary>
	Vector3 outsidePos = townStartPos;
	Vector3 nextStopPoint;
	
	/// <summary>
	/// Scale factors relative to a 1024 by 600 layout, used for the size of the pointer icons.
	/// </summary>
	private float xoff;
	private float yoff;
	
	private Vector3 playerPos;
	
	public int currentAction = -1;
	public int tutorialActionPoint;
	
	private bool wasTalking;
	private bool erasePlayerPosition;
	
	private bool justRestored;
	private int lastMessage;
	
	private bool init = true;
	
	/// <summary>
	/// Indexed by the parameter of a WALKTO step, with the index shown beside each entry; for
	/// example WALKTO 14 sends the guide to townHallEnterPos.
	/// </summary>
	private Vector3[] locations = {startPos, // Verga
		townHallExteriorPos, // 1
		storeExteriorPos, // 2
		museumExteriorPos, // 3
		bankExteriorPos, // 4
		clothesStoreExteriorPos, // 5
		plazaExteriorPos, // 6
		botanicalGardenExteriorPos, // 7
		grassyPatchPos, // 8
		lakePos, // 9
		buriedPos, // 10
		bridgePos, // 11
		treePos, // 12
		boulderPos, // 13
		townHallEnterPos // 14
	};
	
	static Vector3 townStartPos = new Vector3(4f,0f,-64f);
	
	static Vector3 townHallEnterPos = new Vector3(-2f,0f,-50f);
	
	static Vector3 townHallExteriorPos = new Vector3(6f,0f,-54f);
	
	static Vector3 storeExteriorPos = new Vector3(35f,0f,-54f);
	
	static Vector3 museumExteriorPos = new Vector3(65f,0f,-54f);
	
	static Vector3 bankExteriorPos = new Vector3(-30f,0f,-54f);
	
	static Vector3 clothesStoreExteriorPos = new Vector3(-70f,0f,-54f);
	
	static Vector3 plazaExteriorPos = new Vector3(0f,0f,-94f);
	
	static Vector3 botanicalGardenExteriorPos = new Vector3(-8f,0f,-154f);
	
	static Vector3 grassyPatchPos = new Vector3(-28,0f,-166f);
	
	static Vector3 lakePos = new Vector3(-182f,0f, -156f);
	
	static Vector3 buriedPos = new Vector3(-162f, 0f, -142f);

	static Vector3 bridgePos = new Vector3(-144f, 0f, 8f);
	
	static Vector3 treePos = new Vector3(-156f, 0f, 0f);

	static Vector3 boulderPos = new Vector3(-168f, 0f, -6f);
	
	
	static Vector3 startPos = new Vector3(2f,0,-83);
	
	
	public Texture headdir;
	public Texture arrowew;
	public Texture arrowns;
	private float rot;
	
	/// <summary>
	/// One entry per TutorialMessageID; these five values come first in the save string.
	/// </summary>
	private int[] tutorialShown = new int[5];

	/// <summary>
	/// Flags indexed by playerRequiredActions, where nonzero means done; the 16 entries follow
	/// tutorialShown in the save string.
	/// </summary>
	private int[] playerActionsCompleted= new int[16];
	public enum playerRequiredActions {CLICKANYWHERE, RUN, PULLWEED, PLACEHOUSE, CUTGRASS, DIGBURIED, CHOPTREE, USEPICKAXE }; 
	public enum TutorialMessageID {NETTOOL, SHOVELTOOL, MACHETETOOL, PICKAXETOOL, AXETOOL}; // one per tutorialShown entry
	
	/// <summary>
	/// These opcode values must match the case labels in Update and setCurrentAction.
	/// </summary>
	private static int WAIT = 0;
	private static int WALKTO = 1;
	private static int SAY = 2;
	private static int WAITFORACTION = 3;
	private static int WALKTOPLAYERPOS = 4;
	private static int CAMERAPANSTOWEED = 5;
	private static int SAYANDGIVE = 6;
	private static int WAITFORPLAYER = 7;
	private static int FINISH = 8;
	private static int HOLD = 9;
	public static class mmActions { public const int RETURN_DROPPING_AT_BUG_REPAIR_SPOT = 10; } // not an action of this tutorial script
	
	/// <summary>
	/// Each step is four ints. The parameter is seconds for WAIT, a locations index for WALKTO, a
	/// message id for SAY, or an action index for WAITFORACTION. For SAY 2,1,8, if action 1 is
	/// already done, the pointer jumps 8 ints and skips both the SAY and its WAITFORACTION. For
	/// WAITFORACTION 2,120,16, after 120 seconds the pointer jumps 16 ints past the praise steps.
	/// Each FINISH is doubled, so looking one step ahead from the first one still reads FINISH.
	/// </summary>
	private int[] tutorialActions = {
		WAIT, 16, 0, 0, 
		HOLD, 0, 0, 0, 
		WALKTOPLAYERPOS, 0,0,0, 
		SAY, 0,-1,0, // 0 give verga
		WAITFORACTION, 0, 0, 0, 
		
		WALKTOPLAYERPOS, 0,0,0, 
		SAY, 2,1,8, // 1 Pull weeds
		WAITFORACTION, 1, 0, 0, 

		WALKTOPLAYERPOS, 0,0,0,
		SAY, 3,-1,0, // 2 Let me explain
		WALKTO, 14, 0, 0, // town hall
		FINISH, 1,0,0, // wait until player is in house
		FINISH, 1,0,0, // wait until player is in house
		
		CAMERAPANSTOWEED, 0, 0, 0,
		WAITFORACTION, 2, 120, 16, // 10-11 Pull weed
		
		WALKTOPLAYERPOS, 0, 0, 0, 
		SAY, 5, -1, 0, // 12 Well Done!
		WAIT, 1, 0, 0,
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 6, -1, 0, // 15 Give Bark 
		SAYANDGIVE, 6, 13, 0, 
		SAY, 7, -1, 0, // 17 Use it to mulch the weed you picked!

		WAITFORACTION, 3, 60, 16, // 19-20 mulch 
		WAIT, 2, 0, 0,
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 8, -1, 0, // 21 Well done
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 9, -1, 0, // 22 you found some money
		WALKTO, 1, 0, 0, // Town Hall
		WAITFORPLAYER, 0, 0, 0,
		SAY, 10, -1, 0, // 24 visit places in town
		
		WALKTO, 2, 0, 0, // Store
		WAITFORPLAYER, 0, 0, 0,
		SAY, 11, -1, 0, // 26 sell objects to shops
		
		WALKTO, 3, 0, 0, // Museum
		WAITFORPLAYER, 0, 0, 0,
		SAY, 12, -1, 0, // 28 earn money

		WALKTO, 4, 0, 0, // Bank
		WAITFORPLAYER, 0, 0, 0,
		SAY, 13, -1, 0, // 30 earn dosh
		
		WALKTO, 5, 0, 0, // Clothes
		WAITFORPLAYER, 0, 0, 0,
		SAY, 14, -1, 0, // 32 clothes store
		
		WALKTO, 6, 0, 0, // Plaza
		WAITFORPLAYER, 0, 0, 0,
		SAY, 15, -1, 0, // 34 plaza
		
		WALKTO, 7, 0, 0, // B. Garden
		WAITFORPLAYER, 0, 0, 0,
		SAY, 16, -1, 0, // 36 B. Garden
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 17, -1, 0, // 38 What is your name
		SAYANDGIVE, 6, 0, 0, // 
		WAIT, 10 , 0, 0,
		SAY, 18, -1, 0, // 40 Give farm name
		
		WALKTO, 8, 0, 0, // B. Grassy
		WAITFORPLAYER, 0, 0, 0,
		SAY, 19, -1, 0, // 42 Grassy Patch
		
		WALKTOPLAYERPOS, 0, 0, 0, 
		SAYANDGIVE, 6, 0, 6, 

		WAITFORACTION, 4, 60, 16, // 46 cut the grass up
		WAIT, 4, 0, 0,
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 20, -1, 0, // 48 That tall green stuff
		SAY, 21, -1, 0, // 49 Grass counts
		WALKTO, 9, 0, 0, // lake
		WAITFORPLAYER, 0, 0, 0,
		SAY, 22, -1, 0, // 51 Lake
		
		WALKTO, 10, 0, 0, // Buried grave
		WAITFORPLAYER, 0, 0, 0,
		SAY, 23, -1, 0, // 53 old grave
		
		WALKTOPLAYERPOS, 0, 0, 0, 
		SAYANDGIVE, 6, 0, 3, 
		WALKTO, 10, 0, 0, // Buried grave
		
		WAITFORACTION, 5, 60, 4, // 57 dig buried
		WAIT, 4, 0, 0,
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 24, -1, 0, // 59 Wasabi
		WALKTO, 11, 0, 0, // bridge
		WAITFORPLAYER, 0, 0, 0,
		SAY, 25, -1, 0, // 61 Bridge
		
		WALKTO, 12, 0, 0, // tree
		WAITFORPLAYER, 0, 0, 0,
		SAY, 26, -1, 0, // 63 You should chop the tree
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAYANDGIVE, 6, 0, 15,

		WAITFORACTION, 6, 60, 4, // 67 chop the tree up
		WAIT, 4, 0, 0,
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 27, -1, 0, // 69 par: pick axe
		SAYANDGIVE, 6, 0, 9, 
		WAIT, 4, 0, 0,
		WALKTO, 13, 0, 0, // boulder
		WAITFORPLAYER, 0, 0, 0,
		SAY, 28, -1, 0, // 72 hit boulder with the pickaxe
		
		WAITFORACTION, 7, 60, 4, // 74 smash the boulder
		WAIT, 4, 0, 0,
		
		WALKTOPLAYERPOS, 0, 0, 0,
		SAY, 29, -1, 0, // 76 diamonds
		
		WALKTO, 14, 0, 0, // town hall
		FINISH, 1,0,0,
		FINISH, 1,0,0
		};
	
	
	// Use this for initialization
	void Start () {
		nextStopPoint = townStartPos;
		
		// With a 2048 by 1200 screen both factors are 2.
		xoff = Screen.width/1024f;
		yoff = Screen.height/600f;
		npc.characterName = "Mrs. Mottershead";
				
		
	}
	
	private Vector3 houseInitPos = new Vector3(182.5f,0f,200f);
	private Vector3 houseGotoPos = new Vector3(185.5f,0f,203f);
	private Vector3 houseExitPos = new Vector3(183.5f,0f,200f);
	
	
	
		
	// Update is called once per frame
	void Update () {

		// Nothing runs until the player script reports ready.
		if (!pbs.ready) {
			return;
		}
		
		npc.cg.enableRandomLook = false;
		npc.cg.enableLookAtPlayer = true;
		
		// Modes are tried in priority order: town event, running house tutorial, first entry into
		// room 0, then visibility rules for the tour.
		if (townEventPhase > 0) {
			doTownEvent();
		} else {
			
			if (houseTutorialPhase > 0 && houseTutorialPhase < 14) {
				doHouseTutorial();
			} else {
				// This only sets phase 1; doHouseTutorial starts on the next frame.
				if (pbs.isInside && pbs.insideRoomID == 0 && houseTutorialPhase == 0) {
					initHouseTutorial();
				} else {
					// Inside any room other than the town hall, the guide and her ring are hidden.
					if (pbs.isInside && pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.TOWN_HALL) {
						npc.cg.gameObject.SetActive(false);
						locatorRing.SetActive(false);
						return;
					} else {
						// Outdoors after the tour has ended, she is hidden as well.
						if (!pbs.isInside && !tutorialOn) {
							npc.cg.gameObject.SetActive(false);
							locatorRing.SetActive(false);
							return;
						} else {
							// In the town hall she is placed at the interior spot, whatever tour
							// step is current.
							if (pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TOWN_HALL) {
								npc.cg.gameObject.SetActive(true);
								npc.transform.position = townHallInteriorPos;
								npc.isInternal = true;
								return;
							} else {
								// && binds tighter than ||, so this reads as inside, or entering a
								// house while the next step is not FINISH. This lets the WALKTO
								// check below move on to FINISH.
								if (pbs.isInside || pbs.playerEntersHousePhase > 0 && tutorialActions[tutorialActionPoint +4] != FINISH ) {
									npc.setCurrentAnimation(NPCControl.npcAnimations.IDLE);
									return;
								} else {
									// She idles while the player targets another character or
									// positions an object.
									if (pbs.otherCharacterTargeted >= 0 && pbs.npcTarget != gameObject) {
										npc.setCurrentAnimation(NPCControl.npcAnimations.IDLE);
										return;
									}
									if (pbs.tfc.isPositioningObject()) {
										npc.setCurrentAnimation(NPCControl.npcAnimations.IDLE);
										return;
									}
								}
							}
						}
					}
				}
			}
		}
		npc.cg.gameObject.SetActive(true);
		if (pbs.hudcontrol.playerBodyHUD == null) {
			return;
		}
		// The house tutorial path falls through to here to make the guide active, but it must not
		// also run the tour switch.
		if (houseTutorialPhase > 0 && houseTutorialPhase < 14) {
			return;
		}
		

		switch (currentAction) {
		// For a new game the pointer is 0, so setCurrentAction starts WAIT 16, which replaces the
		// 5-second timer.
		case -1: // Initialise
			npc.transform.position = townStartPos;
			timeToNextTutorial = Time.time + 5f;
			nextStopPoint = pbs.player.transform.position;
			nextStopPoint.x += 2f;
			setCurrentAction();
			
			holdPlayer = false;
			break;
		case 0: // Wait
			if (Time.time > timeToNextTutorial) {
				tutorialActionPoint+=4;
				setCurrentAction();
			}
			break;
		case 1: // WALKTO
			// A false return from updateMMWalk ends the walk. While she is still walking, if the
			// next step is FINISH and the player's house-entry phase is past 3, the tour finishes
			// without waiting for her to arrive.
			if (!npc.updateMMWalk(this)) {
				tutorialActionPoint+=4;
				setCurrentAction();
			} else {
				if (tutorialActions[tutorialActionPoint +4] == FINISH) {
					if (pbs.playerEntersHousePhase > 3) {
						tutorialActionPoint +=4;
						setCurrentAction();
					}
				}
			}
			break;
		case 2: // SAY
			npc.facePlayer();
			// The step waits until both the speech dialog and any HUD message have closed.
			if (!pbs.speechDialogOn &&  !pbs.hudcontrol.isMessageOn()) {
				tutorialActionPoint+=4;
				setCurrentAction();
			}
			break;
		case 3: // WAIT FOR ACTION
			npc.facePlayer();
			if (playerActionsCompleted[waitForPlayerAction] > 0) {
				tutorialActionPoint+=4;
				setCurrentAction();
			} else {
				// With skip 0 the pointer goes back one step, which repeats the preceding step.
				// Otherwise it jumps forward and clears the deadline.
				if (timeLimit > 0 && timeLimit < Time.time) {
					if (timeLimitSkip == 0) {
						tutorialActionPoint-=4;
						setCurrentAction();
					} else {
						tutorialActionPoint+=timeLimitSkip;
						setCurrentAction();
						timeLimit = 0;
					}
				}
			}
		
			
			break;
		case 4: // WALKTOPLAYERPOS
			npc.updateMMWalk(this);
			// Within 3 units she stops and the step ends. Otherwise she is sent a new walk target
			// only when the player has moved, not on every frame.
			if (Vector3.Distance(npc.transform.position, pbs.player.transform.position) < 3f) {
				tutorialActionPoint+=4;
				setCurrentAction();
				
				npc.tutorialMakeIdle();
			} else {
				if (pbs.player.transform.position != playerPos) {
					npc.makeNPCWalkTo(pbs.player.transform.position);

					playerPos = pbs.player.transform.position;
				}
			}
			break;
		case 5: // CAMERAPANSTOWEED
			// The zoom lasts the 2 seconds set in setCurrentAction.
			if (Time.time > timeToNextTutorial) {
				pbs.turnOffZoomCamera();
				tutorialActionPoint+=4;
				setCurrentAction();
			}
			break;
		case 6: // SAYANDGIVE
			if (!npc.handOverObject2) {
				tutorialActionPoint+=4;
				setCurrentAction();
				Debug.Log("Handover complete!");
			}
			break;
		case 7: // WAITFORPLAYER
			npc.facePlayer();
			// Within 10 units the guide becomes the dialog target and the step ends. Beyond 20
			// units a follow reminder appears, at most once every 20 seconds.
			if (Vector3.Distance(npc.transform.position, pbs.player.transform.position) < 10f) {
				pbs.npcTarget = npc.gameObject;
				pbs.testDialogNeeded(10f);
				tutorialActionPoint+=4;
				setCurrentAction();
			}
			
			if (Time.time > timeToRemindPlayer && Vector3.Distance(npc.transform.position, pbs.player.transform.position) > 20) {
				pbs.hudcontrol.showMessage("Please follow me to continue the tour.", 3, false);
				timeToRemindPlayer = Time.time + 20f;
			}
			break;
		}
		// Recorded every frame so that saveTutorial and resetOutside use her latest outdoor spot.
		outsidePos = npc.transform.position; // Just in case they are restored later on
	}
	
	private void setCurrentAction() {
		
		
		// move and currentAction hold the same opcode; the other three ints are read at offsets 1
		// to 3.
		int move = tutorialActions[tutorialActionPoint];
		currentAction = tutorialActions[tutorialActionPoint];
		int pos = tutorialActions[tutorialActionPoint+1];
		int requires = tutorialActions[tutorialActionPoint+2];
		int skip = tutorialActions[tutorialActionPoint+3];
		
		Debug.Log("Set current action = " + currentAction);

		switch (move) {
		case 0: // WAIT
			timeToNextTutorial = Time.time + pos;
			holdPlayer = false;
			break;
		case 1: // WALKTO
			npc.makeNPCWalkTo(locations[pos]);
			Debug.Log("Make mot walk to " + locations[pos]);
			// holdPlayer is cleared by WALKTO only from table index 12 onward.
			if (tutorialActionPoint >= 12) {
				holdPlayer = false;
			}
			break;
		case 2: // SAY
			holdPlayer = false;
			// The skip calls this method again for the target step, so one call can start and save
			// two steps.
			if (requires >= 0 && playerActionsCompleted[requires] > 0) {
				tutorialActionPoint +=skip;
				setCurrentAction();
			} else {
				// Within 11 units she speaks; further away, the text is shown as a 5-second HUD
				// message.
				if (Vector3.Distance(pbs.player.transform.position, transform.position) < 11) {
					npc.tutorialTalkToPlayer(pos);
					pbs.npcTarget = npc.gameObject;
				} else {
					pbs.hudcontrol.showMessage(pbs.dialogControl.dt.getNextTutorial(pos), 5f, false);

				}
				lastMessage = pos;
				// Reaching message 29 sets the persistent PAID flag once.
				if (pos == 29 && !PreviewLabs.PlayerPrefs.GetBool("PAID")) {
					PreviewLabs.PlayerPrefs.SetBool("PAID", true);
				}
			}
			break;
		case 3: // WAITFORACTION
			waitForPlayerAction = pos;
			holdPlayer = false;
			// A deadline is set only when the third int is positive; WAITFORACTION 3,60,16 gives
			// 60 seconds.
			if (requires > 0) {
				timeLimit = Time.time + requires;
				timeLimitSkip = skip;
			}
			break;
		case 4: // WALKTOPLAYERPOS
			holdPlayer = false;
			npc.makeNPCWalkTo(pbs.player.transform.position);
			playerPos = pbs.player.transform.position;
			break;
		case 5: // CAMERAPANSTOWEED
			Vector3 weedPos = pbs.plantControl.getClosestWeedToPlayer();
			pbs.initZoomCameraOnPoint(weedPos, 4, 2, 4);
			timeToNextTutorial = Time.time + 2;
			break;
		case 6: // SAYANDGIVE
			pbs.npcTarget = npc.gameObject;
			pbs.tutorialHandOverObject(npc, requires, skip);
			break;
		case 7: // WAITFORPLAYER
			holdPlayer = false;
			timeToRemindPlayer = Time.time + 20f;
			break;
		case 8: // FINISH
			// The tour ends: she is parked off the map, her ring is hidden, and control passes to
			// tutorialControl.
			tutorialOn = false;
			outsidePos.x = 10000f;
			transform.position = outsidePos;
			locatorRing.SetActive(false);
			
			pbs.tutorialControl.initTutorial();
			break;
		case 9: // HOLD
			// HOLD does nothing but clear holdPlayer and move straight on to the next step.
			holdPlayer = false; // = true;
			tutorialActionPoint+=4;
			setCurrentAction();
			break;
		}
		
		
		// Saving at every step start means a restore resumes at the step now in progress.
		saveTutorial();
	}
	
	public int getCurrentTutorial() {
		return tutorialID;
	}
	
	/// <summary>
	/// The flag is read by WAITFORACTION and by the SAY skip test, and it is written to storage on
	/// the next saveTutorial.
	/// </summary>
	public void setActionComplete(playerRequiredActions action) {
		playerActionsCompleted[(int)action] = 1;
	}
	
	/// <summary>
	/// Draws a head icon and an arrow at the screen edge pointing toward the guide, only while her
	/// body is not rendered and no HUD, zoom or house-entry state is active.
	/// </summary>
	void OnGUI() {
		
		if (!tutorialOn)
			return;
		if (npc.cg.npcBody.GetComponent<Renderer>().isVisible)
			return;
		// The pointer moves in steps of 4, so this hides the indicator only at step 0.
		if (tutorialActionPoint < 2)
			return;
		
		if (pbs.isInside)
			return;
		if (pbs.hudcontrol != null) {
			if (pbs.hudcontrol.isMessageOn() || pbs.hudcontrol.uiIsActive2())
				return;
		}
		
		if (pbs.playerEntersHousePhase > 1)
			return;
		if (pbs.zoomCamera)
			return;
		
		float x = 0f, y = 0f, w = 64 * xoff, w2 = w, y2 = (UnityEngine.Screen.height / 2) - 50 * yoff, h = 112 * yoff, h2 = 64 * yoff;
		float x2 = y2;
		// The origin is the camera focus while the map is dragged, otherwise the player.
		Vector3 origin = pbs.cameraFocus;
		if (!pbs.dragMap) {
			origin = pbs.player.transform.position;
		}
		
		Vector3 view = transform.position - origin;
		Vector3 forward = transform.forward;
		float angagain = Vector3.Angle(view, forward);
		
		float mess; 
		// A pulse factor between 0.98 and 1.02; rot grows by 5 degrees on each OnGUI call.
		mess = 1+Mathf.Sin(rot*Mathf.Deg2Rad)*0.02f;
		if (transform.position.x < origin.x) angagain = 360- angagain;
		// atan2 of the x and z offsets gives a bearing. For a guide straight along +z, it is 0 and
		// then -90, so cos is 0 and sin is -1: x is mid-screen and y is 0.425H - 0.25H = 0.175H,
		// near the top edge.
		angagain = Mathf.Atan2(transform.position.x-origin.x,transform.position.z-origin.z)*Mathf.Rad2Deg;
		angagain -= 90;
		
		x = Mathf.Cos(angagain*Mathf.Deg2Rad)*(Screen.width*0.35f)+Screen.width*0.5f;
		y = Mathf.Sin(angagain*Mathf.Deg2Rad)*(Screen.height*0.25f)+Screen.height*0.425f;
		// The arrow sits on a wider ellipse (0.45 by 0.37) outside the head icon's ellipse (0.35
		// by 0.25) and pulses with mess.
		x2 = Mathf.Cos(angagain*Mathf.Deg2Rad)*(Screen.width*0.45f*mess)+Screen.width*0.5f;
		y2 = Mathf.Sin(angagain*Mathf.Deg2Rad)*(Screen.height*0.37f*mess)+Screen.height*0.425f;
		
		Rect r = new Rect(x-w/2,y-h/2, w, h);
		GUI.DrawTexture(r, headdir);
		r = new Rect(x2-w2/2,y2-h2/2, w2, h2);
		// Rotates the GUI about the arrow's centre by the bearing plus 90, which is 0 for a guide
		// along +z.
		GUIUtility.RotateAroundPivot(angagain+90,new Vector2(r.x+w2/2, r.y+h2/2));
		
		GUI.DrawTexture(r, arrowns);
		rot+=5;
		
	}
	
	public void resetOutside() {
		npc.transform.position = outsidePos;
	}
	
	public void showTutorialMessage(TutorialMessageID t) {
	}
	
	

	public void loadTutorial() {

		
		char[] chars = new char[64];
		
		int loadPos = 0;
		
		// Layout: 5 tutorialShown values, 16 action flags, the pointer, then the house phase, each
		// stored as its char code plus one.
		string s = PreviewLabs.PlayerPrefs.GetString("TUTORIAL");
		// With no save, everything starts at zero and is saved; no step is started and the
		// position is not restored.
		if (s == null) {
			for (int i=0;i<tutorialShown.Length;i++) {
				tutorialShown[i] = 0;
			}
			for (int i=0;i<playerActionsCompleted.Length;i++) {
				playerActionsCompleted[i] = 0;
			}
			tutorialActionPoint = 0;
			saveTutorial();
			return;
		} else {
			chars = s.ToCharArray();
			loadPos = 0;
			for (int i=0;i<tutorialShown.Length;i++) {
				// Subtracting 1 undoes the offset added by saveTutorial, so char 1 becomes 0.
				tutorialShown[i] = (chars[loadPos] - 1);
				loadPos++;
			}
			for (int i=0;i<playerActionsCompleted.Length;i++) {
				playerActionsCompleted[i] = (chars[loadPos] - 1);
				loadPos++;
			}
			tutorialActionPoint = (chars[loadPos] - 1);
			loadPos++;
			houseTutorialPhase = (chars[loadPos] - 1);
		}
		
		
		outsidePos.x = PreviewLabs.PlayerPrefs.GetFloat("TUTORIALX");
		outsidePos.z = PreviewLabs.PlayerPrefs.GetFloat("TUTORIALZ");
		transform.position = outsidePos;
		
		Debug.Log("Tut Pos = " + outsidePos);

		// If the previous step was WALKTOPLAYERPOS, the pointer steps back so she walks to the
		// player again before resuming. A restore at the SAY after such a step repeats that walk.
		if (tutorialActionPoint >= 4 && tutorialActions[tutorialActionPoint - 4] == WALKTOPLAYERPOS) {
			tutorialActionPoint-=4;
		}
		
		if (tutorialActionPoint < 0) {
			tutorialActionPoint = 0;
		}
		
		// get last message
		for (int i=tutorialActionPoint; i>0;i-=4) {
			if (tutorialActions[i] == SAY || tutorialActions[i] == SAYANDGIVE) {
				lastMessage = tutorialActions[i+1];
				break;
			}
		}
		
		// A restored FINISH keeps her parked off the map; any other step is flagged as just
		// restored.
		setCurrentAction();
		if (tutorialActions[tutorialActionPoint] == FINISH) {
			tutorialOn = false;
			outsidePos.x = 10000f;
			transform.position = outsidePos;
			locatorRing.SetActive(false);
		} else {
			justRestored = true;
		}
	}
	
	private void saveTutorial() {
		
		char[] chars = new char[64];
		
		int savePos = 0;
		
		for (int i=0;i<tutorialShown.Length;i++) {
			// Each value is stored plus one and read back minus one by loadTutorial; the pointer
			// must therefore fit in one char.
			chars[savePos] = (char)(tutorialShown[i] + 1);
			savePos++;
		}
		for (int i=0;i<playerActionsCompleted.Length;i++) {
			chars[savePos] = (char)(playerActionsCompleted[i] + 1);
			savePos++;
		}
		chars[savePos] = (char)(tutorialActionPoint + 1);
		savePos++;
		chars[savePos] = (char)(houseTutorialPhase + 1);
		savePos++;
		
		// new string(chars) keeps all 64 chars, so the unused tail is stored as nul characters.
		chars[savePos] = '\0';
		chars[savePos+1] = '\0';
		
		string s = new string(chars);
		
		PreviewLabs.PlayerPrefs.SetString("TUTORIAL", s);
		
		// Only x and z are stored; loadTutorial leaves y unchanged.
		PreviewLabs.PlayerPrefs.SetFloat("TUTORIALX", outsidePos.x);
		PreviewLabs.PlayerPrefs.SetFloat("TUTORIALZ", outsidePos.z);
		
	}
	
	
	public bool tapToRepeat() {
		// True only on the frame the left button is released over the guide, within 2 units, with
		// no speech dialog and the player outdoors.
		if (pbs.testTapOnObject(transform.position, 2) != -1) {
			if (Input.GetMouseButtonUp(0)) {
				if (!pbs.speechDialogOn && !pbs.isInside) {
					return true;
				}
			}
		}
		return false;
	}

	public void initInsideTownHall() {
		transform.position = townHallInteriorPos;
	}
	
	private void initHouseTutorial() {
		// Starts only from phase 0, so a finished house tutorial (phase 14) is not run again.
		if (houseTutorialPhase == 0) {
			houseTutorialPhase = 1;
		}
	}
	/// <summary>
	/// Advances houseTutorialPhase: a 2-second delay, appearing and walking to houseGotoPos,
	/// talking, waiting for a room object to be placed, talking again, then walking out. Phase 14
	/// sends her back to outsidePos and saves.
	/// </summary>
	private void doHouseTutorial() {
		
		npc.isInternal = true;
		switch (houseTutorialPhase) {
		case 1:
			timeToNextTutorial = Time.time + 2f;
			houseTutorialPhase++;
			break;
			
		case 2:
			if (Time.time > timeToNextTutorial) {
				houseTutorialPhase++;
				transform.position = houseInitPos;
				npc.RotateTowards(new Vector3(0f,0f,1000f),100);
				npc.makeNPCWalkTo(houseGotoPos);
			}
			break;
		case 3:
			npc.updateMMWalk(this);
			if (Vector3.Distance(npc.transform.position, houseGotoPos) < 1) {
				houseTutorialPhase++;
				npc.setCurrentAnimation(NPCControl.npcAnimations.IDLE);
			}
			break;
		// Repeats every frame until the speech dialog opens.
		case 4:  // Work History

			npc.facePlayer();
			pbs.playerDialog[0] = string.Empty;
			pbs.dialogSpeechControl.testDialogNeeded(24);
			npc.initTalkToPlayer(4);
			pbs.npcTarget = npc.gameObject;
			timeToNextTutorial = Time.time + 2f;
			if (pbs.speechDialogOn) {
				houseTutorialPhase++;
			}
			break;
		case 5:
			// wait for dialog to finish
			npc.facePlayer();
			if (Time.time > timeToNextTutorial) {
				houseTutorialPhase++;
			}
			break;
		case 6:
			houseTutorialPhase++;
			break;
		case 7:
			npc.facePlayer();
			houseTutorialPhase++;
			break;
		case 8:
			npc.facePlayer();
			houseTutorialPhase++;
			break;
		case 9:
			// Waits until roomObjects[0,0] is filled and speech has ended. If the player starts
			// entering the house, phase 11 skips the second talk.
			if (pbs.roomObjects[0,0] != null && ! pbs.speechDialogOn) {
				houseTutorialPhase++;
			}
			if (pbs.playerEntersHousePhase > 0) {
				houseTutorialPhase = 11;
			}
			break;
		case 10:
			npc.facePlayer();
			pbs.dialogSpeechControl.testDialogNeeded(28);
			if (pbs.hudcontrol.arePocketsFull()) {
				// Dialog 14 is used when the pockets are full, otherwise dialog 6.
				npc.initTalkToPlayer(14);
			} else {
				npc.initTalkToPlayer(6);
			}
			pbs.npcTarget = npc.gameObject;
			if (pbs.speechDialogOn) {
				houseTutorialPhase++;
			}
			timeout = Time.time + 1f;
			break;
		case 11:
			houseTutorialPhase++;
			break;
		case 12:
			// Wait for move
			if (!pbs.speechDialogOn) {
				houseTutorialPhase++;
				npc.makeNPCWalkTo(houseExitPos);
				timeout = Time.time + 1f;
			}
			break;
		case 13:
			npc.updateMMWalk(this);
			// Ends on arrival within 2 units or after 1 second, whichever comes first.
			if (Vector3.Distance(npc.transform.position, houseExitPos) < 2 || Time.time > timeout) {
				houseTutorialPhase++;
				npc.setCurrentAnimation(NPCControl.npcAnimations.IDLE);
				npc.transform.position = outsidePos;
				
				holdPlayer = false;
				saveTutorial();
			}

			break;
		}
		
	}
	
	/// <summary>
	/// Any phase above 0 makes Update run doTownEvent ahead of every other mode.
	/// </summary>
	public void setTownEventStart() {
		townEventPhase = 1;
	}
	
	/// <summary>
	/// Pauses while the player is inside. She appears at the town hall entrance, walks to the
	/// plaza, faces -z until the lottery is no longer pending, waits 10 seconds, walks back, and is
	/// parked off the map.
	/// </summary>
	private void doTownEvent() {
		if (pbs.isInside) {
			return;
		}
		
		npc.cg.gameObject.SetActive(true);
		switch (townEventPhase) {
		case 1:

			transform.position = townHallEnterPos;
			townEventPhase ++;
			break;
		case 2:
			npc.makeNPCWalkTo(new Vector3(0f,0f,-90f));
			townEventPhase++;
			break;
		case 3:
			npc.updateMMWalk(this);
			if (npc.targetReached()) {
				townEventPhase++;
			}
			break;
		case 4:
			npc.RotateTowards(new Vector3(0f,0f,-1000f),5f);
			if (!pbs.townEventsControl.lotteryPending) {
				timeToNextTutorial = Time.time + 10f;
				townEventPhase++;
			}
			break;
		case 5:
			if (Time.time > timeToNextTutorial) {
				npc.makeNPCWalkTo(townHallEnterPos);
				townEventPhase++;
			}
			break;
		case 6:
			npc.updateMMWalk(this);
			if (npc.targetReached()) {
				outsidePos.x = 10000f;
				transform.position = outsidePos;
				locatorRing.SetActive(false);
				townEventPhase = 0;
			}
			break;
		}
	}
	
	public void terminateTownEvent() {
		// Parks her off the map in the same way as the end of phase 6.
		outsidePos.x = 10000f;
		transform.position = outsidePos;
		locatorRing.SetActive(false);
		townEventPhase = 0;
	}
}
