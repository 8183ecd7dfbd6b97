/*
 * Moves the player into and out of buildings, the tent and the cave, frame by frame, as a state
 * machine stored in playerEntersHousePhase. Phases 1 to 7 walk the player to a door, swing it
 * open, fade to black, swap the town for the chosen interior, then place the player and camera
 * inside. Phases 10 to 19 walk back to the mat, fade, unload the interior, restore the town (or
 * the museum lobby), and ease the door shut. Fields such as openingDoor, insideRoomID,
 * roomStartPosX/Z, enteringCave/enteringTent and hudcontrol.fadeamount carry state from one frame
 * to the next. A smaller machine in playerSitDown handles sitting down: initPlayerSitDown starts
 * it, doPlayerSitDown advances it each frame, and endPlayerSitDown and finishPlayerSitDown unwind
 * it.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour
{
    #region player enters house updates
    /// <summary>
    /// Handles one phase per call, so it must be called every frame while a phase is set. Phase 0
    /// and the unused numbers 8, 9 and 14 match no case, and the call then only counts passdelay
    /// down.
    /// </summary>
    private void doPlayerEnteringHouse()
    {
        // Holds the current frame of the door-opening animation (clip time times frame rate); only
        // phase 3 reads it.
        float rdA = 0f;
        switch (playerEntersHousePhase)
        {
            // One-frame setup. It picks a walk target in front of the door, starts the walk and
            // camera follow, and moves straight to phase 2.
            case 1: //move to door
                exceptionUI.SetActive(false);

                doorPos = doors[openingDoor].transform.position;
                // The target is 3 units in front of the door (negative z) and, except for a tent,
                // 2.5 units to its right, at the player's current height.
                doorPos.z = doorPos.z - 3f;
                if (!enteringTent) doorPos.x = doorPos.x + 2.5f;
                doorPos.y = playerOPC.transform.position.y;
                pathColor = new Color(0F, 1F, 1F);
                initMarkers(player.transform.position, doorPos);
                enableGreenMarker(doorPos, 0f, true, 1f);
                Debug.Log("VT: mpw 19");
                makePlayerWalkTo(doorPos, true);
                makeCameraFollowPlayer(1f);

                // An adopted child already at home stays put when the player goes in from outside.
                // Otherwise a child in GO_PLAY within 30 units is told to follow the player home.
                if (childAdopted)
                {
                    NPCControl childNpc = adoptedChild.GetComponent<NPCControl>();
                    if (childNpc.atHome && !isInside)
                    {
                        //stay there if at home and going from outside to inside
                    } else
                    { 
                        if (childNpc.currentChildCommand == NPCControl.childCommands.GO_PLAY && Vector3.Distance(adoptedChild.transform.position, player.transform.position) < 30)
                        {
                            adoptedChild.GetComponent<NPCControl>().getNextBehaviour(true, NPCControl.behaviours.FOLLOWPLAYERHOME);
                        }
                    }
                    doorIsOpen = false;
                }

                playerEntersHousePhase = 2;
                // passdelay is decremented once at the end of every call, so this gives 50 calls
                // of delay.
                passdelay = 50;
                reachpoint = false;
                if (isInside) dragMap = false;

                // The opendoor animation state is cached so that phase 3 can read its playing time
                // each frame.
                opendooranimation = playerOPC.cg.GetComponent<Animation>()["opendoor"];
                opendooranimation.speed = 1f;

                // Clearing the NPC target keeps the walk from being redirected to another
                // character.
                otherCharacterTargeted = -1;
                npcTarget = null;

                break;
            case 2: //moving to door
                // Within 3 units, the player is steered by hand instead of by the path controller.
                // reachpoint latches, so this keeps running on later frames even if the distance
                // grows again.
                if (Vector3.Distance(playerOPC.transform.position, doorPos) <= 3f || reachpoint)
                {
                    reachpoint = true;
                    removeMarkers();
                    doorArrow.transform.position = offscreen;

                    playerOPC.pathControllerActive = false;
                    // The player turns toward a point far along positive z, so they face the door.
                    playerOPC.RotateTowards2(new Vector3(player.transform.position.x, player.transform.position.y, 1000f), 2f);
                    playerOPC.cg.GetComponent<Animation>().Play("walk");

                    newplayerpos = player.transform.position;

                    // Forward speed is 6 units per second into a cave or tent and 3 for a door. x
                    // closes a tenth of the remaining gap each frame: with the player at x 10 and
                    // the target at 12, x becomes 10.2.
                    if (enteringCave || enteringTent) newplayerpos.z = newplayerpos.z + Time.deltaTime * 6f;
                    else newplayerpos.z = newplayerpos.z + Time.deltaTime * 3f;
                    newplayerpos.x = newplayerpos.x - (newplayerpos.x - doorPos.x) / 10f;

                    //make sure player does not go past the door
                    if (newplayerpos.z > doorPos.z + 2f) newplayerpos.z = doorPos.z+2f;

                    player.transform.position = newplayerpos;


                    // rotation.y is the quaternion component, not an angle. A value under 0.1
                    // means the yaw is near zero or negative, so the player must be facing the
                    // door and at least 1.5 units past the walk target before the door starts to
                    // open.
                    if (player.transform.rotation.y < 0.1f && newplayerpos.z >= doorPos.z + 1.5f)
                    {
                        playerEntersHousePhase = 3;
                        // Only real doors get the opening sound, delayed half a second, and the
                        // opendoor animation blended in over 0.2 seconds. Caves and tents skip
                        // both.
                        if (!enteringCave && !enteringTent) sfx.playSoundFXDelayed(SoundFXController.fx.SFX_DOOR_OPENING, 0.5f);
                        if (!enteringCave && !enteringTent)
                        {
                            playerOPC.cg.GetComponent<Animation>().Blend("walk", 0f, 0.2f);
                            playerOPC.cg.GetComponent<Animation>().Blend("opendoor", 1f, 0.2f);
                        }
                        animationComplete = false;
                        // hudcontrol.playerinsidepos stays at the door position until phase 19
                        // resets it to zero.
                        hudcontrol.playerinsidepos = doors[openingDoor].transform.position;
                    }


                }

                //ensure player is on screen
                makeCameraFollowPlayer(1f);

                break;
            case 3: //opening door
                dragMap = false;

                for (int x = 0; x < 100; x++) makeCameraFollowPlayer(20f);

                if (!enteringCave && !enteringTent)
                {
                    // Converts clip time to a frame number; at 30 frames per second, 1.2 seconds
                    // is frame 36. From frame 20 to 50 the player eases back and left at 1 unit
                    // per second. After frame 50 they walk forward at 2.5.
                    rdA = opendooranimation.time * opendooranimation.clip.frameRate;
                    if (rdA > 20 && rdA < 50)
                    {
                        newplayerpos = player.transform.position; newplayerpos.z = newplayerpos.z - Time.deltaTime * 1f; newplayerpos.x = newplayerpos.x - Time.deltaTime * 1f; player.transform.position = newplayerpos;
                    }
                    if (rdA > 50) //door is open, time to move in
                    {
                        newplayerpos = player.transform.position; newplayerpos.z = newplayerpos.z + Time.deltaTime * 2.5f; player.transform.position = newplayerpos;
                    }
                    // doorIsOpen is true only strictly between frames 50 and 70.
                    if (rdA > 50 && rdA < 70) doorIsOpen = true; else doorIsOpen = false;
                    // From frame 20 to 80 the door angle eases toward 90 degrees (0.3 s
                    // smoothing). The rotation is cleared and rebuilt around the door's own
                    // position each frame, so the door follows rotateDoorAmount rather than adding
                    // to last frame's turn.
                    if (rdA > 20 && rdA <= 80) //on air, move up to top of the arc (so player can be seen)
                    {
                        rotateDoorAmount = Mathf.SmoothDampAngle(rotateDoorAmount, 90, ref currentVel, 0.3f);
                        doors[openingDoor].transform.rotation = new Quaternion(0, 0, 0, 0);
                        doors[openingDoor].transform.RotateAround(doors[openingDoor].transform.position, Vector3.up, rotateDoorAmount);
                    }
                    // animationComplete latches after frame 80. The closing sound plays only on
                    // the frame it flips, and from then on the door eases back to 0 with 0.5 s
                    // smoothing.
                    if (rdA > 80 || animationComplete)
                    {
                        if (!animationComplete) sfx.playSoundFX(SoundFXController.fx.SFX_DOOR_CLOSING);
                        animationComplete = true;
                        rotateDoorAmount = Mathf.SmoothDampAngle(rotateDoorAmount, 0f, ref currentVel, 0.5f);
                        doors[openingDoor].transform.rotation = new Quaternion(0, 0, 0, 0);
                        doors[openingDoor].transform.RotateAround(doors[openingDoor].transform.position, Vector3.up, rotateDoorAmount);
                    }
                }

                // A cave or tent moves on at once, with no door animation. A door moves on once it
                // is back under 2 degrees, or sooner if the player has left the screen.
                if (enteringCave || enteringTent || ((rotateDoorAmount < 2f && animationComplete) || !isObjectOnScreen(player)))
                {
                    // Saves the offset from the player to the camera (4 units lower in y) once.
                    // Phase 4 subtracts it at deltaTime rate, so the camera covers about that
                    // offset per second of fade.
                    enterHouseZoomdx = (maincamera.transform.position.x - player.transform.position.x) / 1f;
                    enterHouseZoomdy = (maincamera.transform.position.y - player.transform.position.y - 4f) / 1f;
                    enterHouseZoomdz = (maincamera.transform.position.z - player.transform.position.z) / 1f;
                    hudcontrol.setFadeDown();
                    playerEntersHousePhase = 4;
                    npcTarget = null;
                }
                break;
            case 4: //moving player inside and pull camera back
                Vector3 newPlayerCameraPos = player.transform.position;
                Vector3 newPlayerPos = maincamera.transform.position;
                // newPlayerPos is the next camera position, not the player's. With a z offset of
                // 20 at 60 frames per second, the camera moves about 0.33 units per frame.
                newPlayerPos.y = newPlayerPos.y - enterHouseZoomdy * Time.deltaTime;
                newPlayerPos.z = newPlayerPos.z - enterHouseZoomdz * Time.deltaTime;
                newPlayerPos.x = newPlayerPos.x - enterHouseZoomdx * Time.deltaTime;

                hudcontrol.fadeSpeed = 0.5f;

                if (enteringCave || enteringTent) //move player into cave as well
                {
                    newplayerpos = player.transform.position;
                    newplayerpos.z = newplayerpos.z + Time.deltaTime * 2.5f; player.transform.position = newplayerpos;
                }

                // The town is swapped for an interior only once the fade is fully black, so the
                // switch is hidden.
                if (hudcontrol.fadeamount>=1f)
                {
                    playerEntersHousePhase = 5;
                    thetown.SetActive(false);
                    theBorder.SetActive(false);
                    leaves.SetActive(false);
                    thetown.GetComponent<TownGeneration>().turnOffAllTown();
                    horizonSky.SetActive(false);
                    blowingLeaves.SetActive(false);
                    sfx.setInteriorSound();
                    turnOffWeatherEffects();

                    // The player's own room is the default, or an NPC's room when npcDoor is set.
                    // The later checks run in order and the last match wins, so the tent and cave
                    // override any door name.
                    insideRoomID = ROOMIDS.ROOM;
                    if (npcDoor >= 0)
                    {
                        insideRoomID = ROOMIDS.NPC_ROOM;
                    }

                    roomStartPosX = 182.5f;
                    roomStartPosZ = 200f;
                    otherCharacterTargeted = -1;

                    // Guards on playerInHouse because -1 would be an invalid index into houses.
                    if (playerInHouse >= 0 && houses[playerInHouse].name == "Museum")
                    {
                        insideRoomID = ROOMIDS.MUSEUM_LOBBY;
                        museumCurator.initMuseumCurator();
                    }
                    // All three collection displays are switched off first, so at most the
                    // matching one ends up on.
                    museumCollections.activateBugDisplay(false);
                    museumCollections.activatePlantDisplay(false);
                    museumCollections.activateMineralDisplay(false);
                    if (doors[openingDoor].name == "Bug Collection")
                    {
                        insideRoomID = ROOMIDS.MUSEUM_BUGS;
                        museumCollections.activateBugDisplay(true);
                        // Each collection room starts at (142.5, 228) instead of the default
                        // (182.5, 200).
                        roomStartPosX = 142.5f;
                        roomStartPosZ = 228f;
                    }
                    if (doors[openingDoor].name == "Plant Collection")
                    {
                        insideRoomID = ROOMIDS.MUSEUM_PLANTS;
                        museumCollections.activatePlantDisplay(true);
                        roomStartPosX = 142.5f;
                        roomStartPosZ = 228f;
                    }
                    if (doors[openingDoor].name == "Mineral Collection")
                    {
                        insideRoomID = ROOMIDS.MUSEUM_MINERALS;
                        museumCollections.activateMineralDisplay(true);
                        roomStartPosX = 142.5f;
                        roomStartPosZ = 228f;
                    }

                    // The interior exit point sits 4 units in front of the room start. It is
                    // placed here, after the museum rooms have set the start position.
                    Vector3 exitVector = new Vector3(roomStartPosX, 0f, roomStartPosZ - 4f); interiorExitPoint.transform.position = exitVector;

                    //load store
                    if (doors[openingDoor].name == "Store")
                    {
                        townFeatureUI.initStore(false);
                        insideRoomID = ROOMIDS.GENERAL_STORE;
                        storeInteractionControl.initStoreHolders();
                        storeInteractionControl.loadSoldItems();
                        loadStore();

                    }
                    if (doors[openingDoor].name == "Clothes Store")
                    {
                        townFeatureUI.initStore(true);
                        insideRoomID = ROOMIDS.CLOTHES_STORE;
                        clothesStoreInteractionControl.initStoreHolders();
                    }
                    if (doors[openingDoor].name == "TownHall")
                    {
                        insideRoomID = ROOMIDS.TOWN_HALL;
                        townHallInteractionControl.initMrsMottershead();
                        mrsMottershead.initInsideTownHall();
                    }
                    if (doors[openingDoor].name == "Bank")
                    {
                        insideRoomID = ROOMIDS.BANK;
                        bankInteractionControl.initBankClerks();
                    }
                    if (enteringTent)
                    {
                        insideRoomID = ROOMIDS.TENT;
                        tentControl.initTentTrader(); 
                    }
                    // Only the cave turns cave minerals on and spawns insects; every other
                    // interior turns the minerals off.
                    if (enteringCave)
                    {
                        insideRoomID = ROOMIDS.CAVE;
                        mineralControl.turnOnCaveMinerals();
                        aic.spawnCaveInsects();
                    }
                    else
                    {
                        mineralControl.turnOffCaveMinerals();
                    }

                    // interiors is indexed by the integer value of ROOMIDS. Every other interior
                    // is disabled and then the chosen one is enabled, so the array needs an entry
                    // for each room used.
                    for (int x = 0; x < interiors.Length; x++)
                    {
                        if (x != (int)insideRoomID) interiors[x].SetActive(false);
                    }
                    interiors[(int)insideRoomID].SetActive(true);

                    Debug.Log("VT: insideRoom ID = " + insideRoomID);

                    // Each museum room loads its own content after its interior object is active.
                    if (insideRoomID == ROOMIDS.MUSEUM_LOBBY)
                    {
                        loadMuseum();
                    }
                    if (insideRoomID == ROOMIDS.MUSEUM_BUGS)
                    {
                        loadMuseumBugs();
                    }
                    if (insideRoomID == ROOMIDS.MUSEUM_PLANTS)
                    {
                        loadMuseumPlants();
                    }
                    if (insideRoomID == ROOMIDS.MUSEUM_MINERALS)
                    {
                        loadMuseumMinerals();
                    }

                    if (insideRoomID == PlayerBehaviourScript.ROOMIDS.NPC_ROOM)
                    {
                        //tell npc that player is in their house
                        otherCharacters[npcDoor].GetComponent<NPCControl>().playerIsInThisHome = true;
                        // Only the visited NPC is flagged as hosting the player; every other NPC's
                        // flag is cleared.
                        for (int x = 0; x < totalNPCs; x++)
                        {
                            if (otherCharacters[x] != null && x != npcDoor) otherCharacters[x].GetComponent<NPCControl>().playerIsInThisHome = false;
                        }

                        // Objects and decoration are restored under keys built from the NPC's name
                        // plus "Room" and "RoomDec". Row 0 of roomObjects is then shown, the same
                        // row the player's own room uses.
                        restoreRoomObjects(otherCharacters[npcDoor].GetComponent<NPCControl>().characterName + "Room");
                        restoreRoomDecoration(otherCharacters[npcDoor].GetComponent<NPCControl>().characterName + "RoomDec");
                        int rm = 0;
                        for (int x = 0; x < totalRoomObjects[rm]; x++)
                        {
                            if (roomObjects[rm, x] != null) roomObjects[rm, x].SetActive(true);
                        }
                    }

                    if (insideRoomID == ROOMIDS.ROOM)
                    {
                        // The layout, objects and decoration are restored before loadRoom runs,
                        // and row 0 objects are shown afterward.
                        restoreRoomLayout();

                        restoreRoomObjects("PlayerRoom");
                        restoreRoomDecoration("PlayerRoomDec");

                        loadRoom();
                        pinteriorLightsOn = -1;
                        int rm = 0;
                        for (int x = 0; x < totalRoomObjects[rm]; x++)
                        {
                            if (roomObjects[rm, x] != null) roomObjects[rm, x].SetActive(true);
                        }
                    }
                    // Remembers where to put the player on exit: 4 units back from where they
                    // stood outside the door. Only an entry from outside also keeps it as the
                    // external exit, with the door index, so leaving a nested room later still
                    // returns to the town door.
                    playerExitVector = player.transform.position;
                    playerExitVector.z -= 4f;
                    if (!isInside)
                    {
                        playerExternalExitVector = playerExitVector;
                        openingExternalDoor = openingDoor;
                        Debug.Log("VT: Player exists here");
                    }

                    resetCameraToStandardPosition();
                    hudcontrol.setFadeUp();
                    maincamera.backgroundColor = Color.black;

                }
                // These lines run on every frame of phase 4, not only on the frame of the switch.
                // z 177 matches the camera focus that phase 5 derives from the default room start
                // of 200.
                cameraFocus.x = roomStartPosX; cameraFocus.z = 177f; camerapos.z = 177f;
                maincamera.transform.position = newPlayerPos;
                clockChimes.repositionClockChimes();
                plantControl.enablePlants(false);

                break;
            case 5:
                // One-frame placement. The player and their path target go 1 unit past the room
                // start. The camera focus goes to height 18.8 and 23 units in front: a start z of
                // 200 gives 177, and 228 gives 205.
                playerEntersHousePhase = 6;
                museumCollections.resetLights();

                playerOPC.cg.GetComponent<Animation>().CrossFade("walk");
                newplayerpos = new Vector3(roomStartPosX, player.transform.position.y, roomStartPosZ + 1f);
                player.transform.position = newplayerpos;
                playertarget.position = newplayerpos;
                cameramainpos.x = player.transform.position.x;
                cameraFocus = player.transform.position;
                cameraFocus.y = 18.8f;
                cameraFocus.z = roomStartPosZ - 23f;
                Vector3 newPosition;
                newPosition.x = cameraFocus.x;
                newPosition.y = 18.8f;
                newPosition.z = cameraFocus.z;
                cameramainpos = newPosition;

                initPlayerInside();

                updateDroppedObjects();
                // Camera limits are checked before the camera is moved, so the stored position is
                // clamped first.
                testCameraLimits();
                maincamera.transform.position = cameramainpos;
                break;
            case 6: //moving player inside and in the room
                // Waits until the fade-in is past halfway. Because the room start z is 200 or 228,
                // the player is already past z 5, so the first such frame moves one step and goes
                // to phase 7.
                if (hudcontrol.fadeamount < 0.5f)
                {
                    newplayerpos = player.transform.position;
                    newplayerpos.z = newplayerpos.z + Time.deltaTime * 4f;
                    player.transform.position = newplayerpos;
                    if (newplayerpos.z >= 5f)
                    {
                        playerEntersHousePhase = 7;
                        rotateDoorAmount = 0f;
                    }
                }
                break;
            case 7: //inside
                // Hands control back: the phase returns to idle and the path controller resumes.
                // The player walks 1 more unit in, or 3 in the town hall.
                playerEntersHousePhase = 0;
                speechDialogOn = false;
                playerOPC.pathControllerActive = true;
                newplayerpos = new Vector3(roomStartPosX, player.transform.position.y, player.transform.position.z + 1f);
                if (insideRoomID == ROOMIDS.TOWN_HALL)
                {
                    newplayerpos = new Vector3(roomStartPosX, player.transform.position.y, player.transform.position.z + 3f);
                }

                Debug.Log("VT: mpw 20");
                makePlayerWalkTo(newplayerpos, true);

                if (insideRoomID == ROOMIDS.ROOM || insideRoomID == ROOMIDS.NPC_ROOM)
                {
                    updateRoomPaths();
                }

                //clear out exterior graph
                Vector3 scPosExt = new Vector3(roomStartPosX, 0f, roomStartPosZ - 1f); Vector3 scSizeExt = new Vector3(70f, 0f, 5f);
                // Refreshes the navigation graphs in two areas: a 70 by 5 strip one unit in front
                // of the room start (flag false), then a 5 by 4 patch at the start (flag true).
                playerOPC.updateAllGraphs(scPosExt, scSizeExt, false, 1);

                scPosExt = new Vector3(roomStartPosX, 0f, roomStartPosZ); scSizeExt = new Vector3(5f, 0f, 4f);
                playerOPC.updateAllGraphs(scPosExt, scSizeExt, true, 1);

                resetAllActions();

                break;
            // Starts leaving. A player seated at sit phase 3 or higher is stood up at once, then
            // sent to walk to the room start at the door.
            case 10: //outside door, move to door

                if (playerSitDown >= 3)
                {
                    endPlayerSitDown(true);
                    finishPlayerSitDown();
                }
                playerEntersHousePhase = 11; initDragMap();
                if (insideRoomID == ROOMIDS.TOWN_HALL) townFeatureUI.turnOffFeatureMenu();
                newplayerpos = new Vector3(roomStartPosX, player.transform.position.y, roomStartPosZ); initMarkers(player.transform.position, newplayerpos);
                Debug.Log("VT: mpw 21");
                // If makePlayerWalkTo returns false, the player is placed on the mat directly and
                // the walk animation is played.
                if (!makePlayerWalkTo(newplayerpos, true))
                {
                    player.transform.position = newplayerpos;
                    playerOPC.cg.GetComponent<Animation>().CrossFade("walk");
                }
                animationComplete = false;
                // withChild records whether the adopted child was within 30 units, so the child
                // can leave too in phase 16.
                if (childAdopted && Vector3.Distance(adoptedChild.transform.position, player.transform.position) < 30) withChild = true;
                break;
            case 11: //outside door, walking to floor mat
                playerOPC.ignoreIdle = true;
                // Within 1.5 units of the mat, or once latched, path control stops and the player
                // is moved by hand.
                if (Vector3.Distance(player.transform.position, newplayerpos) <= 1.5f || animationComplete)
                {
                    animationComplete = true;
                    playerOPC.pathControllerActive = false;
                    playerEntersHousePhase = 12;
                }
                break;
            case 12: //outside door, turning around

                // The player faces a point far along negative z and slides out at 6 units per
                // second until 12 units in front of the room start.
                playerOPC.RotateTowards2(new Vector3(600f, player.transform.position.y, -10000f), 5f);
                newplayerpos = player.transform.position;
                newplayerpos.z = newplayerpos.z - Time.smoothDeltaTime * 6f;
                player.transform.position = newplayerpos;

                if (player.transform.position.z < roomStartPosZ - 12f)
                {
                    playerEntersHousePhase = 13;
                }
                break;
            case 13:
                playerOPC.ignoreIdle = false;
                // By now the player is already 12 units in front of the room start, so this passes
                // on the first frame. Phase 14 is skipped.
                if (player.transform.position.z < roomStartPosZ)
                {
                    playerEntersHousePhase = 15;
                }
                break;
            case 15:
                // Starts the fade out once and moves on, so it is not restarted every frame.
                hudcontrol.setFadeDown();
                playerEntersHousePhase = 16;
                break;
            case 16: //exiting, going through door, making big view
                // Waits for full black before tearing down the interior and rebuilding the
                // exterior.
                if (hudcontrol.fadeamount >= 1f)
                {
                    playerEntersHousePhase = 17;
                    dragMap = false;

                    unloadInterior();

                    //make sure the clothes store graphics are off
                    townFeatureUI.clothesStoreOn = false;

                    // Leaving a museum collection room returns the player to the museum lobby
                    // instead of the town. The lobby is loaded and its navigation graphs updated
                    // here, because phases 5 to 7 are not run.
                    if ((insideRoomID != ROOMIDS.MUSEUM_BUGS) && (insideRoomID != ROOMIDS.MUSEUM_PLANTS) && (insideRoomID != ROOMIDS.MUSEUM_MINERALS))
                    {
                        enableExterior();
                        doWeather();
                        plantControl.enablePlants(true);
                        if (furnitureSelectedGlow != null) Destroy(furnitureSelectedGlow);
                    }
                    else
                    {
                        //do museum scene load. 
                        roomStartPosX = 182.5f;
                        roomStartPosZ = 200f;
                        interiors[(int)insideRoomID].SetActive(false);
                        insideRoomID = ROOMIDS.MUSEUM_LOBBY;
                        interiors[(int)insideRoomID].SetActive(true);
                        initPlayerInside();
                        museumCurator.initMuseumCurator();
                        museumCurator.loadMuseumTextures();
                        Vector3 exitVectorMuseumLobby = new Vector3(roomStartPosX, 0f, roomStartPosZ - 4f); interiorExitPoint.transform.position = exitVectorMuseumLobby;
                        loadMuseum();
                        Vector3 scPos = new Vector3(roomStartPosX, 0f, roomStartPosZ - 1f); Vector3 scSize = new Vector3(70f, 0f, 5f);
                        playerOPC.updateAllGraphs(scPos, scSize, false, 1);

                        scPos = new Vector3(roomStartPosX, 0f, roomStartPosZ); scSize = new Vector3(5f, 0f, 4f);
                        playerOPC.updateAllGraphs(scPos, scSize, true, 1);
                    }

                    // The door list is rebuilt after the town is re-enabled, because a tag search
                    // finds only active objects. The stored openingDoor index is then found again
                    // by matching openingDoorPos.
                    doors = GameObject.FindGameObjectsWithTag("Door");
                    hudcontrol.setFadeUp();

                    if (!isInside)
                    {
                        playerExitVector = playerExternalExitVector;

                        for (int x = 0; x < doors.Length; x++) if (openingDoorPos == doors[x].transform.position) openingDoor = x;

                    }
                    // The player is placed at the saved exit point and walks 3 more units out. The
                    // door is set to 90 degrees so that phase 19 can swing it shut.
                    player.transform.position = playerExitVector;
                    playerExitVector.z -= 3f;
                    playertarget.position = playerExitVector;
                    playerOPC.cg.GetComponent<Animation>().Stop("opendoor");
                    playerOPC.pathControllerActive = true;

                    makePlayerWalkTo(playerExitVector, true);
                    cameramainpos.x = player.transform.position.x;
                    rotateDoorAmount = 90f;

                    Debug.Log("VT: openingDoor == " + openingDoor);

                    // openingDoor is bounds-checked, because the doors array was just rebuilt and
                    // may differ in length.
                    if (!enteringCave && (!enteringTent) && openingDoor < doors.Length && openingDoor >= 0)
                    {
                        doors[openingDoor].transform.rotation = new Quaternion(0, 0, 0, 0);
                        doors[openingDoor].transform.RotateAround(doors[openingDoor].transform.position, Vector3.up, rotateDoorAmount);
                    }
                    cameraFocus.x = player.transform.position.x;
                    cameraFocus.z = player.transform.position.z - 4f;


                    for (int x = 0; x < 100; x++) makeCameraFollowPlayer(20f);


                    // A child that came in with the player in GO_PLAY is sent out too, and loses
                    // its at-home flag when the player is back in the town.
                    if (childAdopted && withChild && adoptedChild.GetComponent<NPCControl>().currentChildCommand == NPCControl.childCommands.GO_PLAY)
                    {
                        adoptedChild.GetComponent<NPCControl>().getNextBehaviour(true, NPCControl.behaviours.EXITHOUSE);
                        if (!isInside) adoptedChild.GetComponent<NPCControl>().atHome = false;
                        withChild = false;
                    }

                    // The collider list is rebuilt to match the objects that are now active.
                    collisionObjects = (UnityEngine.Collider[])FindObjectsOfType(typeof(Collider));

                    if (mrsMottershead.tutorialOn)
                    {
                        mrsMottershead.resetOutside();
                    }
                }
                break;
            case 17: //exiting, going through door
                makeCameraFollowPlayer(20f);
                maincamera.transform.position = cameramainpos;
                // The door-closing sound waits until the fade is nearly clear. It is skipped for
                // caves, tents and while the mayor adoption screen is on.
                if (hudcontrol.fadeamount < 0.2f)
                {
                    if (!enteringCave && !enteringTent && !mayorAdoptionControl.mayorAdoptionScreenOn) sfx.playSoundFX(SoundFXController.fx.SFX_DOOR_CLOSING);
                    playerOPC.pathControllerActive = true;
                    playerEntersHousePhase = 18;
                }
                break;
            case 18: //exiting, moving through door
                maincamera.transform.position = cameramainpos;
                // One-frame step that sets the camera focus 1 unit in front of the player.
                cameraFocus.z = player.transform.position.z;
                cameraFocus.z = cameraFocus.z - 1f;
                playerEntersHousePhase = 19;
                break;
            case 19: //exiting, camera zooming
                if (!enteringCave && !enteringTent)
                {
                    // The door eases from 90 to 0 with 0.25 s smoothing. Each access checks the
                    // index and null, because the door may be gone.
                    rotateDoorAmount = Mathf.SmoothDampAngle(rotateDoorAmount, 0, ref currentVel, 0.25f);
                    if (openingDoor < doors.Length && openingDoor >= 0 && doors[openingDoor] != null)
                    {
                        doors[openingDoor].transform.rotation = new Quaternion(0, 0, 0, 0);
                        doors[openingDoor].transform.RotateAround(doors[openingDoor].transform.position, Vector3.up, rotateDoorAmount);
                    }
                }
                makeCameraFollowPlayer(20f);
                // Finishing resets the whole entry state: the door collider is re-enabled, the
                // door indices are set to -1, the cave minerals are turned off, the NPC host flag
                // is cleared and the cave and tent flags are reset.
                if (rotateDoorAmount < 1f || enteringCave || enteringTent)
                {
                    if (!enteringCave && !enteringTent && openingDoor < doors.Length && openingDoor >= 0 && doors[openingDoor] != null)
                        doors[openingDoor].transform.rotation = new Quaternion(0, 0, 0, 0);
                    playerEntersHousePhase = 0;

                    if (doorObject != null) doorObject.GetComponent<Collider>().enabled = true;
                    hudcontrol.playerinsidepos = Vector3.zero;
                    openingDoor = -1; openingDoorPending = -1;
                    if (enteringCave) mineralControl.turnOffCaveMinerals();
                    if (npcDoor >= 0) otherCharacters[npcDoor].GetComponent<NPCControl>().playerIsInThisHome = false;
                    enteringCave = false;
                    enteringTent = false;
                }
                {Vector3 scPos = new Vector3(160f, 0f, 180f); Vector3 scSize = new Vector3(10f, 0f, 5f);
                // Runs on every frame of phase 19, updating a fixed 10 by 5 area of the navigation
                // graph at (160, 180).
                playerOPC.updateAllGraphs(scPos, scSize, false, 1);}


                break;
        }

        // passdelay counts down once per call in any phase and stops at zero.
        if (passdelay > 0) passdelay--;
    }

    /// <summary>
    /// Releases what the current interior loaded, chosen by insideRoomID. The tent and general
    /// store both destroy the store UI, and the general store also unloads its stock. Interiors
    /// with no match here need no unload step.
    /// </summary>
    private void unloadInterior()
    {
        if (insideRoomID == ROOMIDS.MUSEUM_LOBBY)
        {
            unloadMuseum();
        }
        if (insideRoomID == ROOMIDS.MUSEUM_BUGS)
        {
            unloadMuseumBugs();
        }
        if (insideRoomID == ROOMIDS.MUSEUM_PLANTS)
        {
            unloadMuseumPlants();
        }
        if (insideRoomID == ROOMIDS.MUSEUM_MINERALS)
        {
            unloadMuseumMinerals();
        }
        if (insideRoomID == ROOMIDS.ROOM)
        {
            unloadRoom();
        }
        if (insideRoomID == ROOMIDS.TENT)
        {
            townFeatureUI.destroyStore();
        }

        if (insideRoomID == ROOMIDS.GENERAL_STORE)
        {
            townFeatureUI.destroyStore();
            unloadStore();
        }
    }

    /// <summary>
    /// Reverses the interior switch: the town, border, sky and leaves are turned back on and the
    /// current interior is hidden. The flags, limits and zoom range are reset to the town values.
    /// </summary>
    private void enableExterior()
    {
        thetown.SetActive(true);
        theBorder.SetActive(true);
        thetown.GetComponent<TownGeneration>().turnOnAllTown();
        interiors[(int)insideRoomID].SetActive(false);
        // Hides rows 0 to 3 of roomObjects, so this assumes totalRoomObjects has at least four
        // entries.
        for (int x = 0; x < 4; x++)
        {
            for (int y = 0; y < totalRoomObjects[x]; y++)
            {
                if (roomObjects[x, y] != null) roomObjects[x, y].SetActive(false);
            }
        }
        for (int x = 0; x < plantControl.totalPlants; x++)
        {
            if (plantControl.plantObject[x] != null) plantControl.plantObject[x].SetActive(true);
        }

        horizonSky.SetActive(true);
        blowingLeaves.SetActive(true);
        sfx.setExteriorSound();
        isInside = false;
        dragMap = false;
        setAmbientLightOnly(false);

        // NPCs away from home get their animations reset. All but those working on a capital
        // project are also marked not ready.
        for (int x = 0; x < totalNPCs; x++)
        {
            if (!otherCharacters[x].GetComponent<NPCControl>().atHome)
            {
                otherCharacters[x].GetComponent<NPCControl>().resetAnimations = true;
                if (otherCharacters[x].GetComponent<NPCControl>().currentBehaviour != NPCControl.behaviours.WORKONCAPITALPROJECT) otherCharacters[x].GetComponent<NPCControl>().ready = false;
            }
        }
        setPlayerLimits(townPlayerLimits, 0f, 0f); setCameraLimits(townCameraLimits, 0f, 0f);
        pinchZoomLimitOut = 25f; pinchZoomLimitIn = 5f;
        // The doors are searched for after the town is re-enabled, because inactive doors would
        // not be found by tag.
        doors = GameObject.FindGameObjectsWithTag("Door");
        doWeather();

    }

    /// <summary>
    /// A phase of 5 or more means the player is already seated, so the town hall menu just reopens.
    /// Phases 1 to 4 are in progress and ignored. Only phase 0 starts a new sit.
    /// </summary>
    private void initPlayerSitDown(Vector3 sdPoint)
    {
        if (playerSitDown >= 5)
        {
            hudcontrol.activateTownHallMenu();
            return;
        }
        if (playerSitDown > 0) return;
        playerSitDown = 1;
        makePlayerWalkTo(sdPoint, true);
        sitDownPoint = sdPoint;
        enableGreenMarker(sdPoint, 0f, true, 1f);
        initMarkers(player.transform.position, sdPoint);
    }

    /// <summary>
    /// Advances the sit one step per call; phase 5 has no case, so the player stays seated until
    /// endPlayerSitDown.
    /// </summary>
    private void doPlayerSitDown()
    {
        switch (playerSitDown)
        {
            case 1: //moving to position
                if (Vector3.Distance(player.transform.position, sitDownPoint) < 1.5f)
                {
                    playerSitDown = 2;
                    // The seat point is moved 2 units along z after arriving; endPlayerSitDown
                    // takes the 2 back off. For example, 10 becomes 12, then 10 again.
                    sitDownPoint.z += 2f;
                }
                break;

            case 2:
                playerOPC.forceStop = true;                                     // prevent character control from happening
                playerOPC.cg.GetComponent<Animation>().CrossFade("idlemove");
                playerSitDown = 3;
                rTimeSD = Time.time + 0.5f;
                break;

            // For half a second the player closes 10 percent of the gap to the seat each frame,
            // then snaps onto it and starts the sit animation.
            case 3: //turn right, adjust position so player is in right position for sit
                playerOPC.RotateTowards2(new Vector3(0f, 0f, -1f), 5f);
                playerOPC.cg.GetComponent<Animation>().CrossFade("idlemove");
                player.transform.position = Vector3.Lerp(player.transform.position, sitDownPoint, 0.1f);
                if (Time.time > rTimeSD)
                {
                    player.transform.position = sitDownPoint;
                    playerSitDown = 4;
                    playerOPC.cg.initSitDown();
                    rTimeSD = Time.time + 0.5f;
                }
                break;

            // After another half second the player is seated at phase 5 and the town hall menu
            // opens.
            case 4:
                if (Time.time > rTimeSD)
                {
                    player.transform.position = sitDownPoint;
                    playerSitDown = 5;
                    hudcontrol.activateTownHallMenu();
                }
                break;

            case 6: //reset

                // Waits for the character's sit state to reach 3 before clearing the sit.
                if (playerOPC.cg.sitDown == 3)
                {
                    finishPlayerSitDown();
                }
                break;
        }
    }

    /// <summary>
    /// Stores the quick flag and stops the current path target. A phase of 6 or more is already
    /// unwinding and is left alone.
    /// </summary>
    private void endPlayerSitDown(bool quick)
    {
        quickSit = quick;
        playerOPC.setTargetReached();
        if (playerSitDown >= 6) return;
        // A player at phase 3 or later is moved back to the seat point with the 2-unit shift
        // removed and y at 0.2, and is put into the SITDOWN action with sit state 2. In quick mode
        // one reset step runs now, which finishes only if the sit state is already 3.
        if (playerSitDown >= 3)
        {
            sitDownPoint.z = sitDownPoint.z - 2f;
            sitDownPoint.y = 0.2f;
            player.transform.position = sitDownPoint;
            playerOPC.cg.actionMod = CharacterGeneration.actionMods.SITDOWN; playerOPC.cg.sitDown = 2;
            playerSitDown = 6;
            Debug.Log("VT: sitdown reset at >= 3");
            if (quick) doPlayerSitDown();
        }
        else
        {
            finishPlayerSitDown();
        }
    }

    /// <summary>
    /// Sets the phase to 0 before the null checks, so the sit state machine ends idle even when the
    /// character controller is missing.
    /// </summary>
    private void finishPlayerSitDown()
    {
        playerSitDown = 0;
        if (playerOPC == null) return;
        if (playerOPC.cg == null) return;
        playerOPC.cg.sitDown = 0;
        playerOPC.cg.actionMod = CharacterGeneration.actionMods.NONE;
        playerOPC.pathControllerActive = true;
    }
    #endregion
}
