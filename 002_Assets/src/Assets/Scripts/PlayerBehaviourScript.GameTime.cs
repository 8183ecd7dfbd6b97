/*
 * Handles the player's saved state and the passage of game time. It saves and restores the player
 * position, coins and interior state through the PreviewLabs PlayerPrefs alias. When the player
 * enters a room, it sets the player, camera and pathfinding limits. It answers day, night and
 * season queries from either the HUD's manual hour or the device clock. updateGameTime checks the
 * device clock against serverTime, loads the last played day and hour once, counts minutes played,
 * and then steps the game forward one hour at a time until the stored time reaches the current
 * time. A five o'clock crossing during that catch-up can require an online check before
 * testFiveOClockReset runs at the end.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using Prime31;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public partial class PlayerBehaviourScript : MonoBehaviour {
	
	public void savePlayerPos() {

		// Nothing is written while the mayor adoption screen is showing, so the last saved
		// position stays as it was.
		if (mayorAdoptionControl.mayorAdoptionScreenOn) return;
		
        if (isInside) {
			// Indoors, X is stored with 1000 added, so an indoor save can be told apart from an
			// outdoor one. The cast truncates toward zero, so x 12.7 is saved as 1012 and x -3.7
			// as 997.
			PlayerPrefs.SetInt("PlayerX", ((int) player.transform.position.x) + 1000);
			Debug.Log("VT: save player pos inside");
			// These door, house, room and exit values are written only for an indoor save; an
			// outdoor save leaves the earlier values in place.
			PlayerPrefs.SetInt("DoorUsed", openingDoor);
			PlayerPrefs.SetInt("ExternalDoorUsed", openingExternalDoor);
			PlayerPrefs.SetInt("playerInHouse", playerInHouse);
			PlayerPrefs.SetInt("insideRoomID", (int)insideRoomID);
			PlayerPrefs.SetFloat("ExitX", playerExternalExitVector.x);
			PlayerPrefs.SetFloat("ExitY", playerExternalExitVector.y);
			PlayerPrefs.SetFloat("ExitZ", playerExternalExitVector.z);
		} else {
			PlayerPrefs.SetInt("PlayerX", (int) player.transform.position.x);
		}

		PlayerPrefs.SetInt("PlayerZ", (int) player.transform.position.z);
		PlayerPrefs.SetInt("Coins", hudcontrol.coins);
		Debug.Log("VT: save player pos " + ((int) player.transform.position.x));
	}
	
	private void restorePlayerPos() {

		if (mayorAdoptionControl.mayorAdoptionScreenOn) return;

		// The birth-time key decides between a fresh start and a returning player.
		String bt = PlayerPrefs.GetString("PlayerBornTime");
		Vector3 targPos = Vector3.zero;
		targPos.y = player.transform.position.y;
		targPos.x = PlayerPrefs.GetInt("PlayerX");
		targPos.z = PlayerPrefs.GetInt("PlayerZ");
		hudcontrol.coins = PlayerPrefs.GetInt("Coins");
		
		//start from zero again ?
		if (bt == null) {
			// On a fresh start, the current systemTime is stored as text and becomes the birth
			// time, and the initial walk is switched off.
			PlayerPrefs.SetString ("PlayerBornTime", ""+ systemTime);
			playerBornTime = systemTime;
			initWalkTo = false;
		} else {
			// For a returning player, the stored text is parsed into playerBornTime, the
			// house-entry phase is set to 17, and the method returns before the camera lines
			// below.
			long.TryParse(bt, out playerBornTime);
			Debug.Log("VT: playerBornTime " + playerBornTime);
			playerEntersHousePhase = 17;
			return;
		}
		
		// The camera focus and main position are placed on the player only on the fresh-start
		// path.
		cameraFocus = player.transform.position;
		cameramainpos = cameraFocus;
	}
	private void initPlayerInside() {
		isInside = true;
		pinteriorLightsOn = -1;
		
		// Area Limits
		if (insideRoomID == ROOMIDS.MUSEUM_BUGS) {
			// Every room ID maps to a pair of player and camera limit sets, each offset by the
			// room's start X and Z.
			setPlayerLimits(museumBugsPlayerLimits, roomStartPosX, roomStartPosZ);
			setCameraLimits(museumBugsCameraLimits, roomStartPosX, roomStartPosZ);
		}
		else if (insideRoomID == ROOMIDS.MUSEUM_PLANTS) {
			setPlayerLimits(museumPlantsPlayerLimits, roomStartPosX, roomStartPosZ);
			setCameraLimits(museumPlantsCameraLimits, roomStartPosX, roomStartPosZ);
		}
		else if (insideRoomID == ROOMIDS.MUSEUM_MINERALS) {
			setPlayerLimits(museumMineralsPlayerLimits, roomStartPosX, roomStartPosZ);
			setCameraLimits(museumMineralsCameraLimits, roomStartPosX, roomStartPosZ);
		}
		else if (insideRoomID == ROOMIDS.MUSEUM_LOBBY){
			setPlayerLimits(museumLobbyPlayerLimits, roomStartPosX, roomStartPosZ);
			setCameraLimits(museumLobbyCameraLimits, roomStartPosX, roomStartPosZ);
		}
		else if (insideRoomID == ROOMIDS.NPC_ROOM){
			setCameraLimits(room2CameraLimits, roomStartPosX, roomStartPosZ);
			setPlayerLimits(room2PlayerLimits, roomStartPosX, roomStartPosZ);
		}
		else if(insideRoomID == ROOMIDS.ROOM){
			// For the home room, the player limits start at the room1 set. Entries 1 to 3 of
			// interiorRoomLayout then choose the camera and player limits. If all three are 0 the
			// room1 set is used; only entry 1 set gives room2; only entry 2 gives room3; entries 1
			// and 2 give room4; any layout with entry 3 above 0 gives room5.
			setPlayerLimits(room1PlayerLimits, roomStartPosX, roomStartPosZ);
			if(townFeatureUI.interiorRoomLayout[1] == 0 && townFeatureUI.interiorRoomLayout[2] == 0 && townFeatureUI.interiorRoomLayout[3] == 0){
				setCameraLimits(room1CameraLimits, roomStartPosX, roomStartPosZ);
			}
			else if(townFeatureUI.interiorRoomLayout[1] > 0 && townFeatureUI.interiorRoomLayout[2] == 0 && townFeatureUI.interiorRoomLayout[3] == 0){
				setCameraLimits(room2CameraLimits, roomStartPosX, roomStartPosZ);
				setPlayerLimits(room2PlayerLimits, roomStartPosX, roomStartPosZ);
			}
			else if(townFeatureUI.interiorRoomLayout[1] == 0 && townFeatureUI.interiorRoomLayout[2] > 0 && townFeatureUI.interiorRoomLayout[3] == 0){
				setCameraLimits(room3CameraLimits, roomStartPosX, roomStartPosZ);
				setPlayerLimits(room3PlayerLimits, roomStartPosX, roomStartPosZ);
			}
			else if(townFeatureUI.interiorRoomLayout[1] > 0 && townFeatureUI.interiorRoomLayout[2] > 0 && townFeatureUI.interiorRoomLayout[3] == 0){
				setCameraLimits(room4CameraLimits, roomStartPosX, roomStartPosZ);
				setPlayerLimits(room4PlayerLimits, roomStartPosX, roomStartPosZ);
			}
			else{
				setCameraLimits(room5CameraLimits, roomStartPosX, roomStartPosZ);
				setPlayerLimits(room5PlayerLimits, roomStartPosX, roomStartPosZ);
			}
		}
		else{
			// Room IDs not matched above fall back to the room1 limits.
			setPlayerLimits(room1PlayerLimits, roomStartPosX, roomStartPosZ);
			setCameraLimits(room1CameraLimits, roomStartPosX, roomStartPosZ);
		}
		
		//this is the wall area for the camera focus
		roomLeftLimitX = roomStartPosX - 20;
		// The camera focus area runs from -20 to +20 on X and from +3 to +21 on Z around the room
		// start. For a start of (100, 50) that is X 80 to 120 and Z 53 to 71.
		roomRightLimitX = roomStartPosX + 20;
		roomTopLimitZ = roomStartPosZ + 21;
		roomBottomLimitZ = roomStartPosZ + 3;
		//these are to limit the zoom you can do in or out
		pinchZoomLimitOut = 9f;
		pinchZoomLimitIn = 5f;
		
		// Outdoor scenery is switched off and only the interior at index insideRoomID is switched
		// on, so the interiors array must be ordered by the ROOMIDS values.
		sunlights.SetActive(false);
		thetown.SetActive(false);
		
		interiors[(int)insideRoomID].SetActive(true);

		theBorder.SetActive(false);
		leaves.SetActive(false);
		thetown.GetComponent<TownGeneration>().turnOffAllTown();
		horizonSky.SetActive(false);
		blowingLeaves.SetActive(false);
		sfx.setInteriorSound();
		
		if (insideRoomID == ROOMIDS.ROOM) {
			int rooms = 0;
			
			// Only group 0 of roomObjects is switched on. Null slots up to that group's count are
			// skipped.
			for (int t = 0; t < totalRoomObjects[rooms]; t++) {
				if(roomObjects[rooms, t] == null)
					continue;
				roomObjects[rooms,t].SetActive(true);
			}
			// The home room and the museum lobby turn on map dragging, which makes
			// getCameraDistance measure from the camera focus instead of from the player.
			dragMap = true;
		}
		
		if (insideRoomID == ROOMIDS.MUSEUM_LOBBY) {
			dragMap = true;
		}
		
		// The pathfinding graphs are refreshed over a box centred on the room start, 50 by 40 by
		// default and 200 by 40 for the three museum wings.
		float colliderSizeX = 50;
		float colliderSizeZ = 40;
		
		if (insideRoomID == ROOMIDS.MUSEUM_BUGS || insideRoomID == ROOMIDS.MUSEUM_MINERALS || insideRoomID == ROOMIDS.MUSEUM_PLANTS) {
			colliderSizeX = 200;
			colliderSizeZ = 40;
		}
		Vector3 center = new Vector3(roomStartPosX, 0, roomStartPosZ);
		Vector3 size = new Vector3(colliderSizeX, 2, colliderSizeZ);		
		playerOPC.updateAllGraphs(center, size, true, 1);
		
		//update all building colliders to make these obstacles
		if ((int) insideRoomID >= 0) {
			
			Collider[] buildingColliders = interiors[(int)insideRoomID].GetComponentsInChildren<Collider>();
			
			for (int t = 0; t < buildingColliders.Length; t++) {
				// A collider counts as an obstacle if it is tagged "Museum Exhibit" in the
				// minerals wing or tagged "Exhibit" in any room. All other colliders are skipped.
				if (buildingColliders[t].gameObject.tag == "Museum Exhibit" && insideRoomID == ROOMIDS.MUSEUM_MINERALS) {
				} else if  (buildingColliders[t].gameObject.tag != "Exhibit") {
					continue;
				}
				Bounds buildingBounds = buildingColliders[t].bounds;
				center = buildingBounds.center;
				size = buildingBounds.size;
				// Each obstacle box is widened by one unit on X and Z before the graph update. For
				// example, a 2 by 3 exhibit blocks a 3 by 4 area.
				size.x = size.x+1;
				size.z = size.z+1;
				playerOPC.updateAllGraphs(center, size, false, 1);
			}
		}
		// The collider, door and facing-wall caches are rebuilt after the interior is switched on,
		// so they reflect the room just entered.
		collisionObjects = (Collider[]) GameObject.FindObjectsOfType(typeof(Collider));
		doors = GameObject.FindGameObjectsWithTag("Door");

		facingWall = GameObject.FindGameObjectWithTag("Facing Wall1");
		
		if (facingWall != null) {
			facingWallMeshes = facingWall.GetComponentsInChildren<MeshRenderer>();
			facingWallColor = new Color (0.8f, 0.8f, 0.8f, 1.0f);
			facingWallPos = facingWall.transform.position;
		}
	}
	public float testTapOnObject(Vector3 objPos, float range) {
		// The point one world unit to the left is projected as well. The screen X difference gives
		// the object's screen width per world unit, and range scales that into the tap radius.
		Vector3 objScreenPos = maincamera.WorldToScreenPoint(objPos);
		
		//now find the width of the object in camera terms
		objPos.x = objPos.x-1;
		Vector3 widthPos = maincamera.WorldToScreenPoint(objPos);
		//reset position
		objPos.x = objPos.x+1;
		//make this as big as it needs to be
		float objSize = (objScreenPos.x - widthPos.x) * range;
	
		
		// Z is zeroed so the object's depth from the camera does not add to the distance from
		// mousePos.
		objScreenPos.z = 0;
		//adjust the object so it centres on the base 
		objScreenPos.y = objScreenPos.y + (objSize / 2.5f); //adjust height for object because of objects extending upwards.
		
		float distance = Vector3.Distance(mousePos, objScreenPos);
		
		// Example: screen X values of 400 and 380 with a range of 3 give a radius of 60 pixels,
		// and the centre is raised by 24 pixels. A tap 50 pixels away returns 50; a tap 70 pixels
		// away returns -1.
		if (distance < objSize) {
			return distance;
		}
		return -1;
	}
	
	//this function will check if the player is doing something and return false or true, so that the
	//nonvillager system will know if the player is doing something and will not respond as a result
	private bool isPlayerDoingSomething() {
		// A returnValue of 0 means the player is busy. A phase above 1 in any action, a pending
		// house entry, or one of the tool animations listed below all count as busy.
		int returnValue = 1;
		if (goingToBed || goingToOpenSomething || capturedSomething) {
			returnValue = 0;
		} else if (playerEntersHousePhase > 0) {
			returnValue = 0;
		} else if (playerPlanting && playerPlantingPhase > 1) {
			returnValue = 0;
		} else if (playerGatheringPlant && playerGatheringPlantPhase > 1) {
			returnValue = 0;
		} else if (playerGatheringVeg && playerGatheringVegPhase > 1) {
			returnValue = 0;
		} else if (playerFillingHole && playerHoleFillingPhase > 1) {
			returnValue = 0;
		} else if (playerGatheringObject && playerGatheringObjectPhase > 1) {
			returnValue = 0;
		}
		if(playerOPC.playerAnimationType == ObjectPathController.animationType.DIG ||
		   playerOPC.playerAnimationType == ObjectPathController.animationType.FILLHOLE ||
		   playerOPC.playerAnimationType == ObjectPathController.animationType.PULLWEED ||
		   playerOPC.playerAnimationType == ObjectPathController.animationType.USEAXE ||
		   playerOPC.playerAnimationType == ObjectPathController.animationType.USEMACHETE ||
		   playerOPC.playerAnimationType == ObjectPathController.animationType.USEPICKAXE ||
		   playerOPC.playerAnimationType == ObjectPathController.animationType.USEWATERINGCAN){
			returnValue = 0;
		}
		
		if (returnValue == 0) {
			return true;
		}
		//will return false scenario
		return false;
	}
	
	public float getCameraDistance(Vector3 pos) {
		// While map dragging is on, distances are measured from the camera focus instead of the
		// player.
		if(dragMap == true){ 
			return Vector3.Distance(cameraFocus, pos);

		
		}
		else{
		return Vector3.Distance(player.transform.position, pos);
		}

	}
	
	/// <summary>
	/// Day-of-year ranges map to seasons: 60 to 149 is spring, 150 to 239 summer, 240 to 329
	/// autumn, and everything else is winter. For example, day 200 gives SUMMER and day 20 gives
	/// WINTER.
	/// </summary>
	public int getSeason() {
		//calculate the season based on today's date
		if (DateTime.Now.DayOfYear >= 60 && DateTime.Now.DayOfYear < 150) {
			return SPRING;
		} else if (DateTime.Now.DayOfYear >= 150 && DateTime.Now.DayOfYear < 240) {
			return SUMMER;
		} else if (DateTime.Now.DayOfYear >= 240 && DateTime.Now.DayOfYear < 330) {
			return AUTUMN;
		}
		return WINTER;
	}
	
	public bool isNight() {
		int hours = 0;
		
		// An HUD hour of -1 means the device clock hour is used instead of a manually set hour.
		if (hudcontrol.timeofdayhours == -1) {
			hours = DateTime.Now.Hour;
		} else {
			hours = hudcontrol.timeofdayhours;
		}
		
		// Day covers hours 7 through 18, and night is every other hour.
		if (hours > 6 && hours < 19) {
			return false;
		} else {
			return true;
		}
	}

	public bool isLateNight() {
		int hours = 0;
		
		if (hudcontrol.timeofdayhours == -1) {
			hours = DateTime.Now.Hour;
		} else {
			hours = hudcontrol.timeofdayhours;
		}
		
		// Late night covers hours 23 through 6. Hours 19 to 22 count as night but not as late
		// night.
		if (hours >= 23 || hours < 7) {
			return true;
		} else {
			return false;
		}
	}
	
	public bool isDay() {
		int hours = 0;
		
		if (hudcontrol.timeofdayhours == -1) {
			hours = DateTime.Now.Hour;
		} else {
			hours = hudcontrol.timeofdayhours;
		}
		
		if (hours > 6 && hours < 19) {
			return true;
		} else {
			return false;
		}
	}
	
	private void updateGameTime() {

    if (Application.internetReachability != NetworkReachability.NotReachable && serverTime > 0) {
			// While checkForTimeCheat is set, the clock comparison below is skipped for this call.
			if (checkForTimeCheat) return;
            //compensate for time zone differences, serverTime has already been calculated for day light savings adjustment
			long currentTimeUtc = DateTime.UtcNow.Ticks / 10000000L / 3600;
			long onlineTimeAdjusted = serverTime / 3600;

			// A gap of more than 13 hours either way counts as time-cheat evidence. The cheat menu
			// opens once, and the flag stays set until a later check falls within range.
			if (onlineTimeAdjusted - currentTimeUtc < -13 || onlineTimeAdjusted - currentTimeUtc > 13) {
				
				if (!timeCheatEvidence) {
					menuControl.closeAllMenus();
					timeCheatEvidence = true;
					menuControl.openMenu(MenuControl.Menus.TIME_CHEAT_MENU);
					Debug.Log("Time cheat set to true");
				}
				
			} else {
				timeCheatEvidence = false;
				
			}
		}
		
		// While the evidence flag is set, every later step is skipped, including the catch-up, the
		// salary check and the five o'clock test.
		if (timeCheatEvidence) return;
		
		// A lastPlayedHour of -1 marks the stored times as not yet loaded, so the load happens
		// only once.
		if (lastPlayedHour == -1) {
			lastPlayedHour = PlayerPrefs.GetInt("LastPlayedHour");
			lastPlayedDay = PlayerPrefs.GetInt("LastPlayedDay");
			lastPlayedTimeStamp = PlayerPrefs.GetLong("LastPlayedTimeStamp");
			firstPlayedTimeStamp = PlayerPrefs.GetLong("FirstPlayedTimeStamp");
			
			//Check for first time play
			Debug.Log("VT: LAST PLAYED DAY = " + lastPlayedDay);
			Debug.Log("VT: FIRST PLAYED TIME = " + firstPlayedTimeStamp);

			// Stored day and hour both at 0 mean a first play. Both timestamps are then set to
			// systemTime, and the online test is marked as done.
			if (lastPlayedHour == 0 && lastPlayedDay == 0) {
				firstTimePlay = true;
				isFirstTimePlay = true;
				fiveOClockReset = true;
				//calculate the time of first play
				lastPlayedTimeStamp = systemTime;
				firstPlayedTimeStamp = systemTime;
				PlayerPrefs.SetLong("LastPlayedTimeStamp", lastPlayedTimeStamp);
				PlayerPrefs.SetLong("FirstPlayedTimeStamp", systemTime);
				//set destruct timer
				if (SELFDESTRUCT) {
					    // The destruct time is set 14 days of seconds after the first play.
					    PlayerPrefs.SetLong("DestructTime", systemTime + 14 * 86400); //86400 seconds in a day, 14 days is a fortnight
				}
				fiveOClockResetOnlineTestDone = true;
				Debug.Log("VT: First Time Play!!");
				swrve.sendCustomEvent("VT.SESSION.FIRST_SESSION");
			} 
		}
		

		
		// Once per 60 seconds of Time.time, the stored minute count is incremented and saved.
		if (Time.time > nextMinutePlayed) {
			totalMinutesPlayed = PlayerPrefs.GetInt("MinutesPlayed");
			nextMinutePlayed = Time.time + 60.0f;
			totalMinutesPlayed++;
			PlayerPrefs.SetInt("MinutesPlayed", totalMinutesPlayed);
			// A review prompt is shown at exactly 30 and 1440 minutes played, and only when a
			// network is reachable.
			if (totalMinutesPlayed == 30 || totalMinutesPlayed == 1440) {
				if (Application.internetReachability != NetworkReachability.NotReachable) {
					EtceteraAndroid.askForReviewNow("Rate Virtual Town!",
                                                    "Hey if you like the game, it helps small developers like us if you give it a good rating!", isAmazon);
				}
			}
			Debug.Log("VT: Total minutes played = " + totalMinutesPlayed);

			//self destruct check swarm factor
			if (SELFDESTRUCT) {

				// The server day-of-year limit is checked first. The stored DestructTime is
				// compared with UTC seconds only when the server day is unknown or below the
				// limit.
				long destructTime = PlayerPrefs.GetLong("DestructTime");

					//server day of year check
					if (serverDayOfYear > 0 && serverDayOfYear >= selfDestructDayOfYear) {
						//self destruct has happened, this is the last time, setup for exit
						quitGame = true;
						// quitGame and quitGameTime are set for five seconds ahead, and the method
						// returns so nothing else runs this call.
						quitGameTime = Time.time + 5.0f;
						menuControl.showPopup(
							"TIME LIMIT REACHED\nServer " + serverDayOfYear,
                            string.Empty,
							"Version:0.4.7:21/12/15\n" + "This game will self destruct\n" + "in 5 seconds",
							MenuControl.ButtonTypes.OK,
							MenuControl.ButtonTypes.NONE,
							false);
						Debug.Log("VT: Self destruct !!!");
						return;
					} else {

						if (destructTime > 0) {

							if (destructTime < DateTime.UtcNow.Ticks / 10000000L) {
								quitGame = true;
								quitGameTime = Time.time + 5.0f;
								menuControl.showPopup(
									"TIME LIMIT REACHED\nGame " + destructTime,
                                    string.Empty,
									"Version:0.4.7:21/12/15\n" + "This game will self destruct\n" + "in 5 seconds",
									MenuControl.ButtonTypes.OK,
									MenuControl.ButtonTypes.NONE,
									false);
								Debug.Log("VT: Self destruct !!!");
								return;
							}
						}

					}

			}
		}
		
		// A manually set HUD time overrides the device date and hour.
		if (hudcontrol.settingTimeManually) {
			currentPlayedDay = hudcontrol.timeofdaydays;
			currentPlayedHour = hudcontrol.timeofdayhours;
		} else {
			currentPlayedDay = DateTime.Now.DayOfYear;
			currentPlayedHour = DateTime.Now.Hour;
			
			// On a first play, the last played day and hour are set equal to the current ones, so
			// the catch-up loop below does not run.
			if(firstTimePlay == true){
				lastPlayedDay = currentPlayedDay;
				lastPlayedHour = currentPlayedHour;
				PlayerPrefs.SetInt("LastPlayedHour", lastPlayedHour);
				PlayerPrefs.SetInt("LastPlayedDay", lastPlayedDay);
			}
			
		}
		
		//Calculate the number of game hours that need to be added from this time point to the current time point

		if (lastPlayedTimeStamp < systemTime) {
			
			// Each pass advances the saved time by one hour until it matches the current day and
			// hour. Example: from day 100 hour 22 to day 101 hour 6 takes 8 passes, with one five
			// o'clock crossing on day 101.
			while (lastPlayedDay != currentPlayedDay || lastPlayedHour != currentPlayedHour) {
				if(fiveOClockReset != true){
					Debug.Log("VT: Start of Time Catchup lastPlayedDay = " + lastPlayedDay);
					Debug.Log("VT: Start of Time Catchup currentPlayedDay = " + currentPlayedDay);
					Debug.Log("VT: Start of Time Catchup lastPlayedHour = " + lastPlayedHour);
					Debug.Log("VT: Start of Time Catchup currentPlayedHour = " + currentPlayedHour);
				}
				
				// Every hour stepped adds to totalHoursPast and gets a chance of grass growth.
				totalHoursPast++;
				//Check for grass growing
				doRandomGrassGrowing ();
				
				//run through and add for any missing days and hours to get to the correct day and time of day
				lastPlayedHour++;
				// The hour is checked for 5 before the 24-hour wrap. A five o'clock crossing fades
				// the HUD up and, except on a first play, restarts the player from home and resets
				// the online-test flags.
				if (lastPlayedHour == 5) {
					fiveOClockReset = true;
					
					if (firstTimePlay != true) {
						//restart the player from home
						restartPlayer();
						//Set Online test back to start
						fiveOClockResetOnlineTestDone = false;
						fiveOClockResetOnlineTest = false;
					}
					
					if (hudcontrol != null) {
						hudcontrol.setFadeUp();
					}
					
					if (firstTimePlay == false) {
						totalDaysPast++;
						
						// When totalDaysPast reaches catchupDaysMax, the saved time jumps straight
						// to the current time, which caps how many days are stepped.
						if (totalDaysPast == catchupDaysMax) {
							lastPlayedDay = currentPlayedDay;
							lastPlayedHour = currentPlayedHour;
						}
					}
				}
				
				if (lastPlayedHour >= 24) {
					lastPlayedHour = 0;
					lastPlayedDay++;
					// After day 365 the day wraps to 0. If the current day is 365 or later, the
					// saved time jumps to the current time instead.
					if (lastPlayedDay > 365) {
						lastPlayedDay = 0;
						if(currentPlayedDay >=365)
						{
							lastPlayedDay = currentPlayedDay;
							lastPlayedHour = currentPlayedHour;
						}
					}
				}

				// The saved hour, day and timestamp are written only when the saved time matches
				// the current time.
				if (lastPlayedDay == currentPlayedDay && lastPlayedHour == currentPlayedHour) {
					PlayerPrefs.SetInt("LastPlayedHour", lastPlayedHour);
					PlayerPrefs.SetInt("LastPlayedDay", lastPlayedDay);
					PlayerPrefs.SetLong("LastPlayedTimeStamp", systemTime);
					Debug.Log("VT: LAST PLAYED HOUR SAVED!!!");
				}
			}
		}
		if (TESTVERSION) {
			fiveOClockResetOnlineTestDone = true;
		} else if ((!fiveOClockResetOnlineTestDone && fiveOClockReset) || ( PlayerPrefs.GetBool("OnlineTest") == true))	{
			if ((!fiveOClockResetOnlineTest && fiveOClockReset) || PlayerPrefs.GetBool("OnlineTest") == true) {
				// When offline, the test menu opens and the flag and days passed are stored. The
				// method then returns, so testFiveOClockReset is blocked until a later call finds
				// a network.
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					fiveOClockResetOnlineTest = true;
					menuControl.openMenu(MenuControl.Menus.FIVE_OCLOCK_TEST_MENU);
					PlayerPrefs.SetBool("OnlineTest", true);
					PlayerPrefs.SetInt("DaysPassed", totalDaysPast);
					return;
				} else {
					fiveOClockResetOnlineTest = false;
					fiveOClockResetOnlineTestDone = true;
					socialAPIControl.getServerTime();
					
					if (PlayerPrefs.GetBool("OnlineTest") == true) {
						// The days-passed value saved by an interrupted offline check is restored
						// before the flag is cleared.
						totalDaysPast = PlayerPrefs.GetInt("DaysPassed");
					}
					PlayerPrefs.SetBool("OnlineTest", false);
				}
			}
		}
		
		// These debug values are logged every 30 seconds.
		if (testTimer < Time.time) {
			Debug.Log("VT: SalaryFollowup = " + PlayerPrefs.GetBool("SalaryFollowup"));
			Debug.Log("VT: SalaryFollowupTime = " + PlayerPrefs.GetLong("SalaryFollowupTime"));
			Debug.Log("VT: systemTime = " + systemTime);
			Debug.Log("VT: dailySalaryDue = " + dailySalaryDue);
			testTimer = Time.time + 30;
		}
		
		// The follow-up fires only once its stored time has passed and no salary is already due.
		// The follow-up flag is cleared whether or not a salary is then made due.
		if (PlayerPrefs.GetBool("SalaryFollowup") && PlayerPrefs.GetLong("SalaryFollowupTime") > 0 && PlayerPrefs.GetLong(
                        "SalaryFollowupTime")
 < systemTime && !dailySalaryDue) {
			Debug.Log("VT: TEST FOR 2ND DAILY EVENT FIRED");
			PlayerPrefs.SetBool("SalaryFollowup", false);
			
			// A salary is made due only when swarmTotal is 0. The stored SalaryDue flag and a
			// tutorial message shown for 8 seconds come with it.
			if (dailySalaryDue == false && swarmTotal == 0) {
				dailySalaryDue = true;
				PlayerPrefs.SetBool("SalaryDue", true); //used to check the Word Swarm check during SalaryVerification
				Debug.Log("VT: 2ND DAILY EVENT FIRED");
				hudcontrol.showMessage(dialogControl.dt.getNextTutorialDialog(32), 8.0f, false);
			}
		}
		
		if (isStoreOpen()) {
			
		} else {
			//is it one of the shops, if so restart OPC
			if (isInside) {
				// When stores are closed and the player is inside the bank, the clothes store or
				// the general store, the player is restarted with restartPlayer2.
				if (insideRoomID == ROOMIDS.BANK || insideRoomID == ROOMIDS.CLOTHES_STORE || insideRoomID == ROOMIDS.GENERAL_STORE) {
					restartPlayer2();
				}
			}
		}
		
		// testFiveOClockReset runs only after the online test has been marked as done.
		if (!fiveOClockResetOnlineTestDone) {
			return;
		}
		
		testFiveOClockReset();
	}
}
