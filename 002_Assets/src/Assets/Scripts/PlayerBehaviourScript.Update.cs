using UnityEngine;
using System;

public partial class PlayerBehaviourScript : MonoBehaviour
{
	//
	// Of course, the whole update thing is the centerpiece of Virtual Town, the whole app really.
	//
	protected void Update()
	{	
		if(!loaded)
		{
			//
			// Load the game!
			//
			loadGame();
		}
		else
		if(playIntro == true)
		{
			// While the intro plays, the HUD is forced off every frame and nothing else updates.
			hudcontrol.turnOffHUD();
			return;
		}
		else
		if(restart == true)
		{
			// Reloads scene 0. The flag is cleared afterwards and the frame ends.
			Application.LoadLevel(0);		
			restart = false;
			return;
		}	
		else
		{
		// save mouse coordinates
		getMouseUpdates();
		Vector2 mousey = new Vector2(mousePos.x, mousePos.y);
	
		// Age advances one year per 28800 s (8 hours) since playerBornTime. For example, 20 hours
		// elapsed with start age 20 gives (int)2.5 = 2, so the age is 22, capped at 60.
		systemTime = getSystemTime();
		
		//
		// Player gets a little older every 8 hours.
		//	
		playerAge = (int)((systemTime-playerBornTime) / 28800f) + playerStartAge;

		// the mayor lives to be at most 60
		if(playerAge > 60)
			playerAge = 60;
			
		// figure out what time the game day is
		updateGameTime();	
		
		// check to ensure this instance of the game is valid
		updateLogin();
		
		// && binds tighter than ||, so timeCheatEvidence blocks play even in TESTVERSION, while
		// the five o'clock reset only blocks it outside TESTVERSION. Only the menu keeps updating,
		// and everything else this frame is skipped.
		if(fiveOClockResetOnlineTest && !TESTVERSION || timeCheatEvidence) // trick town into viewing players as in the past and they can't play
		{
			menuControl.updateMenuUI();			
			return;
		}
		
		// show in-game notification on restore
		if(mmRestorePending && !menuControl.isMenuOpen())
		{
			if(mmRestoreFailed)
				hudcontrol.showMessage("We were unable to restore your game. Please check your network connection.", 4f, false);
			else
			{
				hudcontrol.showMessage("We just restored your Virtual Town!", 4f, false);
				// The server save hash is stored only after a successful restore.
				PreviewLabs.PlayerPrefs.SetString("ServerSaveHash", SocialApiManager.Instance.getSaveHash());			
			}
			
			mmRestorePending = false;
			mmRestoreFailed = false;
			
			// Pushes menuDelay 5 s ahead, just past the 4 s message.
			menuControl.menuDelay = Time.time + 5f;
		}

		//
		// Player can spawn indoors if they came back in after a while away.
		//
		if(playerShouldInitInside == true)
		{
			initPlayerInside();
			playerShouldInitInside = false;
		}
		
		//
		// Overview, when DEBUG console turns it on.
		//
		if(overviewOn == true)
		{
			// Overview view: straight down (pitch 90) from 300 units above the origin.
			cameramainpos.y = 300f;
			cameramainpos.x = 0.0f;
			cameramainpos.z = 0.0f;
			maincamera.farClipPlane = 900.0f;
			maincamera.nearClipPlane = 50.0f;
			maincamera.transform.position = cameramainpos;					
		
			Quaternion q9 = maincamera.transform.rotation;
			q9.eulerAngles = new Vector3(90.0f,0.0f,0.0f);
			maincamera.transform.rotation = q9;
			debugInterface.SetActive(false);
		}
		
		//
		// For the mayor screen, TAB screen, or when the mayor adoption screen pops open,
		// the camera flys out, or is locked in position.
		//
		if(mayorAdoptionControl.mayorAdoptionScreenOn == true)
		{
			mayorAdoptionControl.setCamera();
			smoothCameraAngle = 66.0f;
			dragMap = false;
		}
	
		//
		// Here the camera flys down into the town during the game start sequence. The user doesn't have control.
		//
		if(gameStartActive == true)
		{
			doGameStart();	
		}
					
		//
		// Checks if the player is having a path issue and is stuck.
		//
		doPlayerStuckDetection();
		
		//
		// testing if the user tapped on various UI elements, and running button actions if so.
		//
		if(hudcontrol.isLongMessageOn())
		{
			ignoremouseup = true;
			
			// Any tap anywhere on screen closes the long message. The return keeps that tap from
			// reaching anything else this frame.
			if(hudcontrol.testAreaTapped2(0, 0, Screen.width, Screen.height))
			{
				hudcontrol.endMessage();
				resetMouse();
				return;
			}
		}
		else
		{
			hudcontrol.testUITaps();
			menuControl.updateMenuUI();
		}
		
		// update town building construction objects (typically unseen)
		tfc.updateTownFeatures();
		
		// updates in-game town events (yankees fan, train passenger,  is not a daily event)
		townEventsControl.updateTownEvents();
		
		// updates objects that might be between the player and the players' eyes
		findObscuringObjects();
		
		//
		// Updates to game actions are coming from places in town a number of different ways - initiated
		// by swiping onto a plant (touch drag), tapping on ground (tap), running into something (tap on ground),
		// or making the player follow someone (any of the above). The game has to know which action should be moving the player at any particular time,
		// as well as set important settings for each.
		//
		if(playerPickedUp == false && playerDropped == false)
		{
			drawFootPrints();		
			
			dialogSpeechControl.testDialogNeeded(5f);
		
			updateHandOverObject();
		
			//
			// MAJOR PLAYER UPDATES FROM OTHER SCRIPTS, from testing of behaviours earlier on.
			//		
			if(playerGatheringPlant)
				doPlantGatheringAction();
			
			if(playerGatheringVeg)
				doVegGatheringAction();
				
			if(playerWateringPlant)
				doPlantWateringAction();
				
			if(playerFillingHole)
				doHoleFillingAction();
			
			if(playerGatheringObject)
				doObjectGatheringAction();
		
			if(playerGatheringMineral)
				doMineralGatheringAction();
		
			if(playerGatheringGarbage)
				doGarbageGatheringAction();
		}

		//
		// Handles the thought bubble task above the men with top hats in town, the thought bubbles asking for daily events.
		//		
		if(thoughtBubbleOn == true)
		{
			showThoughtBubble();
		}
		
		//
		// Ticks down time till some holes in town are filled.
		//
		updateHoles();
		
		//
		// Updates clouds perpetually drifting in the sky.
		//
		updateHighClouds();
		


		//
		// Becase we're using touch this frame, we set some marker positions here.
		//		
		if(Input.GetMouseButtonDown(0))
		{
			// Recorded on press so the release test against the UI strip below can check where the
			// touch began.
			touchBegin = Input.mousePosition;
		}
		
		// Cleared only after the long-message and UI tap tests above. Every later check that
		// consumes the tap sets it back to true, and ground taps are handled further down only
		// while it is still false.
		ignoremouseup = false; // Any UI buttons being pushed will set this to true. 
		
		//
		// If the cutscene is on, player does nothing and the game displays screens.
		//
		if(cutsceneOn == true)
		{
			// update the cutscene sequence
			if (doCutscene())
			{
				updateCelebrations();
				return;
			}
		}
		
		//
		// Mayor can buy clothes from the Museum curator, who shows in various outfits after the mayor purcaahes items.
		//
		if(museumCurator.updateMuseumCurator())
			ignoremouseup = true;
		
		//
		// Checks the player prefs on if the player manually took off their clothes.
		//	
		if(testClothesRemoval() == true)
		{
			ignoremouseup = true;        	// ...so that when we tap on the screen, the player doesn't move.
		}


		//
		// Player is about to enter a house, door opening animations play. During phase 2, we move the player to the door.
		//		
		if(playerEntersHousePhase > 0)
		{
			if(initWalkTo)
				initExitBuilding();
			
			doPlayerEnteringHouse();
			
			// Phases 3 to 7 and above 11 end the frame here. Phases 1, 2 and 8 to 11 fall through
			// to the rest of the update. The same ranges also block ground taps in the tap chain
			// below.
			if(((playerEntersHousePhase > 2) && playerEntersHousePhase <= 7) || (playerEntersHousePhase > 11))
				return;
		}
		
		//
		// Indoors town hall, when player sits...
		//
		if(playerSitDown > 0)
		{
			if(isInside && insideRoomID == ROOMIDS.TOWN_HALL)
			{
				doPlayerSitDown();				
			}
			else
			{
				doPlayerSitDownGeneral();
			}
		}
		
		//
		// Mrs. Mottershead is a character in the shed in town who helps users make sure
		// they can plant things in town reliably.
		//
		if(mrsMottershead.tutorialOn == true)
		{			
			if(mrsMottershead.tapToRepeat())
				ignoremouseup = true;
		}
		
		//
		// Test if the user is tapping manually on plants to gather them in, and
		// start the process of traversing to the planting location.
		//
		testPlayerPlanting();

		//
		// Test to see if the user is fertilizing other plants.
		//
		testPlayerFertilizing();
		
		//
		// This updates the little UI stores that the user can buy goods from
		// extending from the main UI in diverse holders on town
		// (these are subordinate to the main UI as the plugin created them).
		//
		if(isInside == true)
		{
			townFeatureUI.updateFeatureMenu();
		}
		
		//
		// Interior game locations. Test button presses to change furniture, interact with town hall UI items like sit down and the computer,
		// and testing if the user is going to an interior UI location, moving them appropriately.
		//
		if (isInside && !hudcontrol.uiIsActive2()) // not checking window because inside whether UI is open or they are just somehow insidered
		{
			if(insideRoomID == ROOMIDS.TOWN_HALL)
			{
				Vector3 target;
				
				target = townhallCurator.transform.position;
				
				target.z += 4.0f;
				
				// The tap target sits 4 units in z from the curator, with a 5-unit tap radius. It
				// is ignored while the feature UI or speech dialog is open.
				if(Input.GetMouseButtonUp(0) && testTapOnObject(target, 5.0f) != -1.0f && townFeatureUI.townFeatureUIOn == false && speechDialogOn == false)
				{
					initPlayerSitDown(new Vector3(182.5f, 0.0f, 214.0f));	
					ignoremouseup = true;	
				}
				
				if(townHallInteractionControl.doTownHallInteraction())
					ignoremouseup = true;
			}
			
			//
			// Checks if the right taps are coming from general store shoppers and doors open up.
			//
			if(insideRoomID == ROOMIDS.GENERAL_STORE && storeInteractionControl.testTapOnStoreHolders())
			{						
				ignoremouseup = true;
			}
			
			//
			// Checks if the right taps are coming from clothes store shoppers and doors open up.
			//
			if(insideRoomID == ROOMIDS.CLOTHES_STORE && clothesStoreInteractionControl.doClothesStoreInteraction())
			{						
				ignoremouseup = true;
			}
			
			//
			// Checks if the right taps are coming from bank shoppers and doors open up.
			//
			if(insideRoomID == ROOMIDS.BANK && bankInteractionControl.testTapOnStoreHolders())
			{						
				ignoremouseup = true;
			}
			
			//
			// Checks if the right taps are coming from goers to furniture (chairs, tables, etc) and the player goes their ways.
			//
			testGoInteractWithFurniture();
	
			//
			// Testing of UI buttons for the town hall controls.
			//
			if(hudcontrol.hudDragAndDrop())
			{
				ignoremouseup = true;
				userTappedUI = true;
			}
			
			//
			// Testing for drag and drop onto furniture (props on the top of table are one example). Decorations too.
			//
			
			if(insideRoomID == ROOMIDS.ROOM && testGrabFurniture())
			{
				ignoremouseup = true;
			}

			// display BUG, PLANT, or FOSSIL info in museums
			if(insideRoomID == ROOMIDS.MUSEUM_BUGS || insideRoomID == ROOMIDS.MUSEUM_PLANTS || insideRoomID == ROOMIDS.MUSEUM_MINERALS)
			{
				if(testTapOnMuseumExhibit() == true)
				{
					ignoremouseup = true;
				}
			}
			
			
			//
			// Not really necessary, but makes the door for leaving the building arrow blink, so it's noticeable.
			// Doors in general, there are tons of them in Virtual Town, try opening them!
			//
			if(playerEntersHousePhase >= 10)
			{
				// Toggling every 0.25 s makes the exit arrow blink with a 0.5 s cycle.
				if(Time.time > exitArrowFlash)
				{
					interiorExitArrow.SetActive(!interiorExitArrow.activeSelf);
					exitArrowFlash = Time.time + 0.25f;
				}
			}
			else
			{
				interiorExitArrow.SetActive(true);
			}
		}
		
		if((mayorAdoptionControl.gameStartDelay > Time.time)||
		   (mayorAdoptionControl.mayorAdoptionScreenOn == true)||
		   (mayorAdoptionControl.childAdoptionScreenOn == true)||
		   (mayorAdoptionControl.successionAdoptionScreenOn == true)||
		   (mayorAdoptionControl.mayorSummaryScreenOn == true))
		{
			ignoremouseup = true;
			dragMap = false;
		}
		
		if((townFeatureUI.townFeatureUIOn == true)||(townFeatureUI.townStoreUIOn == true))
		{
			ignoremouseup = true;
			dragMap = false;
		}
		
		if(menuControl.isMenuOpen())
		{
			ignoremouseup = true;
			mouseDown = false;
		}
		
		if(hudcontrol.hudIsActive == true)
		{
			ignoremouseup = true;
		}
		else
		if(housePurchaseDialogScreen == true)
		{
			ignoremouseup = true;
		}
		else
		if(speechDialogOn == true)
		{
			if(dialogSpeechControl.updateSpeechBubbles())
				ignoremouseup = true;
		}
		else
		if(menuControl.isMenuOpen() || hudcontrol.isStorageOn() || hudcontrol.isDonateOn() || hudcontrol.isSellOn())
		{
			ignoremouseup = true;
		}
		else
		if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0))
		{		
			// A press/release only counts as a UI tap when both the release point and the press
			// point (touchBegin) fall inside the UI strip. This doesn't apply while navigating or
			// swinging the net.
			if((mousey.y < hudcontrol.getUIYpos()) && (mousey.x < hudcontrol.getUIWidth()) && (navigating == false) && (swingingNet == false) && (touchBegin.y < hudcontrol.getUIYpos()))
			{
				ignoremouseup = true;
			}
		}

		//
		// Pinching to zoom in and out the camera view.
		//
		if(pcPinchMode && TESTVERSION)
			pinchToZoomPC();
		else
			pinchToZoom2();
		
		//
		// Handle butterfly nets!
		//
		if(playerHasNet == true)
		{
			doNetLogic();
        }
        
        
        // Handle shovel!
        if(playerHasShovel == true && ignoremouseup == false)
		{
			// The shovel only sees taps that nothing earlier has consumed.
			if(doShovelLogic() == true)
				ignoremouseup = true;
        }
		
		//
		// Handle machetes!
		//
		if(playerHasMachete == true)
		{
			doMacheteLogic();
		}
		
		//
		// Handle axes!
		//
		if(playerHasAxe == true)
		{
			doAxeLogic();
		}
		
		if(playerHasPickaxe == true)
		{
			doPickaxeLogic();
		}
		
		// A one-shot flag that swallows exactly one frame's tap.
		if(playerReleasedNet4 == true)
		{
			ignoremouseup = true;
			
			playerReleasedNet4 = false;
		}		
		
		if(playerPickedUp == true || playerDropped == true || shovelInUse == true || axeInUse == true)
			ignoremouseup = true;
		
		// The debug interface only gets the tap when nothing else has claimed it.
		if(ignoremouseup == false)
		{
			if(updateDebugInterface())
				ignoremouseup = true;
		}
		
		if(debugOn == true)
		{
			ignoremouseup = true;
		}
		//
		// This is the crazy thing that makes the player player skid when you give up on the touchhold of the mouse when
		// the player is running.
		//
		if(playershouldskid)
		{
			ignoremouseup = true;
			
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.SKID;
			playerOPC.move(playerDirVector);
			
			// The lerp factor is scaled by smoothDeltaTime * 60 to act per frame at 60 fps. At
			// 0.05, about 5% of the speed is left after 60 frames (0.95^60 ≈ 0.046). On snow,
			// 0.999^60 ≈ 0.94, so the skid lasts far longer.
			if(weather == weatherType.SNOWING)
				playerDirVector = Vector3.Lerp(playerDirVector, Vector3.zero, 0.001f * Time.smoothDeltaTime * 60.0f);
			else			
				playerDirVector = Vector3.Lerp(playerDirVector, Vector3.zero, 0.05f * Time.smoothDeltaTime * 60.0f);
			
			Vector3 loc = player.transform.position;
			// The dust sits on the ground (y = 0) under the player.
			loc.y = 0;
			
			skidDust.transform.position = loc;
		}
		

		//
		// All sorts of camera rules, setups, picking what the player taps on.
		//		
		Ray ray = maincamera.ScreenPointToRay(Input.mousePosition);

		Plane screenCastPlane = new Plane(planeorient,planePoint);
		
		float enter;

		Vector3 cameraforward = maincamera.transform.TransformDirection(Vector3.forward);
		// y is zeroed before normalizing, so the result is a unit horizontal direction.
		cameraforward.y = 0.0f;
		cameraforward = cameraforward.normalized;
		
		//
		// ==============================================================
		// The update function that makes the butterfly nets work
		// ==============================================================
		//
		// user is using net - two tap mode
		//
		if(playerHasNet)
		{
	        // check for double taps
	        if(Input.GetMouseButton(0) && Time.time - doubleclicktime < 0.25f && checkDoubleTapHold == false)
	        {
		        // A second press within 0.25 s of the last release starts the hold timer and
		        // cancels any pending net swing.
		        checkDoubleTapHold = true;
		        checkDoubleTapHoldTime = Time.time;
	        	netPending = false;
	        }
	        
	        // holding mousebutton down moves us to distance mode - then swinging net moves player there
	        if(Input.GetMouseButton(0) && checkDoubleTapHold && Time.time - checkDoubleTapHoldTime > 0.5f)
	        {        	
				distanceMove = true;
				dragMap = false;
				checkDoubleTapHold = false;
				disableGreenMarker();
				
				if(smoothCameraToNormalPosition != true)
				{
					smoothCameraToNormalPosition = true;		// Smoothly repositions camera in player mode (when coming back from special camera modes like driving and butterfly distance).
				}
				
				distanceMoveWithNet = true;
	        }
	        
	        if(!Input.GetMouseButton(0) && distanceMoveWithNet)
	        {
				distanceMove = false;
				distanceMoveWithNet = false;
		        
		        // now swing big butterfly net!!
		        
		        netPoint = player.transform.position + playerDirVector;
				initiateNet();
		        
		        ignoremouseup = true;
	        }
		}
		
		//
		//
		// Pitch and yaw the player to a stop if the user made them navigate someplace.
		//
		if(Input.GetMouseButtonUp(0) && navigating == true && ignoremouseup == false)
		{
			navigating = false;
		}
		else
		//
		// Check if the user tapped on some ground anywhere in town.
		//
		if(Input.GetMouseButtonUp(0) && navigating == false && ignoremouseup == false)
		{
			// Indoors, a release inside the UI strip ends the whole frame instead of becoming a
			// walk target.
			if(mousey.y < hudcontrol.getUIYpos() && mousey.x < hudcontrol.getUIWidth() && isInside)
				return;

			if(playerHasNet)
				playerOPC.speed = 2.5f;
			else
				playerOPC.speed = 5.0f;
			
			animationSpeed = 10.0f;
			
			playerOPC.playershouldrun = false;
			
			bool cancelDoubleTap = false;
			
			treeTargetedWithAxe = false;

			UnityEngine.Debug.Log ("VT: Navigating = " + navigating);
			
			//
			// If the user is double tapping. That's how the user starts using some tools like gardening tools.
			//	
			if(Time.time - doubleclicktime < 0.25f)
			{
				// Pickaxe is also here...
				cancelDoubleTap = true;
				
				if(playerHasWateringCan)
				{				
					enableGreenMarker(hitPoint,0.0f, true, 1.0f);
				
					// Set up the walking of the player towards this point to ensure we choose the correct path.
					initMarkers(player.transform.position, hitPoint);
				
					makePlayerWalkTo(hitPoint,true);
				}
				else
				if(playerHasPickaxe)
				{
					int i;
					
					// Snaps to the nearest mineral when the tap is within 5 units of it. Otherwise
					// the raw tap point is used.
					Vector3 orig = mineralControl.getNearestMineral();
					
					if(Vector3.Distance(orig, hitPoint) < 5.0f)
					{
						pickaxePoint = orig;
					}
					else
					{
						pickaxePoint = hitPoint;
					}
					
					// Picks whichever of the first four digGrid offsets around the target is
					// closest to the player. digGrid needs at least 4 entries.
					Vector3 temp2 = pickaxePoint + digGrid[0];
					
					for(i=0;i<4;i++)
					{
						if((Vector3.Distance((pickaxePoint + digGrid[i]), player.transform.position))
						   < (Vector3.Distance((temp2), player.transform.position)))
						{	
							temp2 = (pickaxePoint + digGrid[i]);
						}
					}						
					
					
					// Within 2 units of the chosen side, the swing starts immediately. Otherwise
					// the player walks there first and pickaxePending is set.
					if(Vector3.Distance(player.transform.position, temp2) < 2.0f)
					{
						Vector3 tempz = pickaxePoint - player.transform.position;
						playerOPC.RotateTowards2(tempz, 1000.0f);
					
						initiatePickaxe();
					}
					else			
					{
						enableGreenMarker(pickaxePoint,0.0f, true, 1.0f);
				
						// Set up the walking of the player towards this point to ensure we choose the correct path.
						initMarkers(player.transform.position, pickaxePoint);
						
						UnityEngine.Debug.Log("VT: mpw 1");
						
						makePlayerWalkTo(temp2,true);
						
						pickaxePending = true;
					}
					
					// Zeroing checkDoubleTap cancels the delayed walk-to-tap below.
					checkDoubleTap = 0.0f;
				}
				else
				if(playerHasAxe)
				{
					Vector3 orig;
					
					float treeScale = 1.0f;
					Ray ray2 = maincamera.ScreenPointToRay(Input.mousePosition);
					
					treeTargetedWithAxe = false;
					
					RaycastHit info;
					if(Physics.Raycast(ray2,out info))
					{
						// The match is on the object name, checked in both cases. treeScale from
						// localScale.x sizes the marker (4 * scale).
						if(info.collider.gameObject.name.Contains("Tree") || info.collider.gameObject.name.Contains("tree") )
						{
							pickaxePoint = info.collider.bounds.center;
							
							treeScale = info.collider.gameObject.transform.localScale.x;
							
							treeTargetedWithAxe = true;
						}
						else
						{
							pickaxePoint = hitPoint;
						}
					}
					else
					{
						pickaxePoint = hitPoint;
					}
					
					
					// Uses the first walkable spot among axeGrid[0..2]. axeGrid[3] is taken
					// without a walkability check.
					orig = pickaxePoint + axeGrid[0];
				
					if(pfc.getWalkable(orig) == false)
					{
						orig = pickaxePoint + axeGrid[1];
						
						if(pfc.getWalkable(orig) == false)
						{
							orig = pickaxePoint + axeGrid[2];
							if(pfc.getWalkable(orig) == false)
							{
								orig = pickaxePoint + axeGrid[3];
							}
						}
					}
					
					
					if(Vector3.Distance(player.transform.position, orig) < 2.0f)
					{
						Vector3 tempz = pickaxePoint - player.transform.position;
						playerOPC.RotateTowards2(tempz, 1000.0f);
					
						initiateAxe();
						UnityEngine.Debug.Log("VT: Init axe imm");
					}
					else			
					{
						enableGreenMarkerWithIcon(pickaxePoint,0.0f, true, 4.0f * treeScale, 0);
				
						// Set up the walking of the player towards this point to ensure we choose the correct path.
						initMarkers(player.transform.position, pickaxePoint);
						
						UnityEngine.Debug.Log("VT: mpw 2");
						
						makePlayerWalkTo(orig,true);
						
						axePending = true;
					}
					
					checkDoubleTap = 0.0f;
				}
				else
				if(playerHasMachete)
				{
					// Within 5 units the machete swings in place. Farther away the player walks
					// there with machetePending set.
					if(Vector3.Distance(player.transform.position, hitPoint) < 5.0f)
					{
						playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.USEMACHETE;
						AnimationState state = playerOPC.cg.GetComponent<Animation>()["usemachete"];
						
						// Stop before Play restarts the clip from the beginning even if it is
						// already playing.
						playerOPC.cg.GetComponent<Animation>().Stop("usemachete");
						playerOPC.cg.GetComponent<Animation>().Play("usemachete");
						
						UnityEngine.Debug.Log("VT: Use Machete");
						
						state.speed = 1.0f;
						
						playerOPC.setTargetReached();
						
						playerOPC.speed = 0.0f;
						playerOPC.playershouldrun = false;
						playerOPC.noTurn = true;
						
						sfx.playSoundFXDelayed(SoundFXController.fx.SFX_MACHETE_MISS, 0.4f);
						
						Vector3 xtemp = hitPoint - player.transform.position;
						
						playerOPC.RotateTowards2(xtemp, 1000.0f);
						
						disableGreenMarker();
					}
					else
					{
						playerOPC.cg.GetComponent<Animation>().Stop("usemachete");
						// Lay down the green marker
						
						enableGreenMarker(hitPoint,0.0f, true, 1.0f);
				
						// Set up the walking of the player towards this point to ensure we choose the correct path.
						initMarkers(player.transform.position, hitPoint);
						
						UnityEngine.Debug.Log("VT: mpw machete");
						
						machetePoint = hitPoint;
					
						makePlayerWalkTo(hitPoint,true);
					
						machetePending = true;
					}
					
					checkDoubleTap = 0.0f;
				}
				else
				{
					//
					// Single finger drag to turn the player's aim on the shovel over to center of the screen.
					//
				
					if(playerHasShovel && playerFillingHole == false && shovelInUse == false && isInside == false)
					{
						targetWithShovel = true;
					
						targetWithShovelStart = Time.time + 0.2f;			// Give a grace period to keep the player from doing a dig animation too quickly and alerting menu/power buttons sooner
						targetWithShovelButtonsAvailableTime = Time.time + 0.5f;
					
						// hitPoint still holds the point from the first tap of the pair. It is
						// only recomputed further down when playertappedonce is set, and a double
						// tap never sets it.
						Vector3 temp27 = maincamera.WorldToScreenPoint(hitPoint);
					
						shovelTargetPos = temp27;
						
						if(tutorialControl.getTutorialPointCompleted(47) == false)
						{
							tutorialControl.setTutorialPoint(47);	
							
							hudcontrol.showMessage("Just drag the target, and click dig!", 5.0f, false);																					
						}
					
						// If you aren't going to release close to the player within a given time, you'll need to remove 
						// this dig update altogether.
						dragMap = true;
							
						// This returns before doubleclicktime and runtime are updated below, so
						// this tap leaves the double-tap timing unchanged.
						return;
					}
				
				
					//
					// Normal single tap on ground - create walk target for player.
					//
				
					if(playerHasNet)
					{
						netPoint = hitPoint;
						
						// A bug hit swings at once at the bug's current position, and no walk is
						// queued.
						Vector3 bugtest = aic.testBugTapped(hitPoint);
						
						if(bugtest != Vector3.zero)
						{
							netPoint = bugtest;					// Allows us to swing the net to the bug position, not where the bug was when the user first tapped.
						}
						
						Vector3 temp2 = netPoint + netGrid[0];
					
						for(int i=0;i<4;i++)
						{
							if((Vector3.Distance((netPoint + netGrid[i]), player.transform.position))
							   < (Vector3.Distance((temp2), player.transform.position)))
							{	
								temp2 = (netPoint + netGrid[i]);
							}
						}
					
						if(bugtest != Vector3.zero)
						{
							initiateNet();
							playerOPC.setTargetReached();
						}
						else
						{
							// Lay down the green marker
							enableGreenMarker(hitPoint,0.0f, true, 1.0f);
				
							// Set up the walking of the player towards this point to ensure we choose the correct path.
							initMarkers(player.transform.position, hitPoint);
							
							UnityEngine.Debug.Log("VT: mpw 4");
							
							makePlayerWalkTo(temp2,true);
						
							netPending = true;
						}
					
						// Need this else we'll swing the net...
						distanceMoveWithNet = false;
						checkDoubleTapHold = false;
					
						checkDoubleTap = 0.0f;
					}
					else
					{
						// user is making player run
						playerOPC.speed = 12.0f;
						playerOPC.playershouldrun = true;
						playerOPC.playerWasRunning = true;
					}
				}
			}
			else
			{
				//
				// If the user just taps once, all we do is set up the next tap (or no tap) to be a second tap, 
				// which will decide whether the player should run or just walk.
				//
				playertappedonce = true;
			}
			
			// Moving doubleclicktime 2 s into the past means the next tap can never land inside
			// the 0.25 s window, so a third tap can't chain onto this double tap.
			if(cancelDoubleTap)
				doubleclicktime = Time.time - 2.0f;		// Ensure this doesn't work like a double click again.
			else
				doubleclicktime = Time.time;
			
			// Opens a 0.3 s window that the run control below checks.
			runtime = Time.time + 0.3f;
		}
		
		//
		// While the net is being swung, keep the player turned towards the net direction.
		//
		if(playerOPC.cg != null && playerOPC.cg.GetComponent<Animation>()["swingnet"].enabled)
		{
			if(netType == 4)
			{
				if(holdButterflyCaught >= 0.0f || butterflySwiped >= 0 || capturedSomething)
				{
					temp = 0;
				}
				else
				{
					playerOPC.RotateTowards2(netDirection, 10.0f);
				}
			}
		}
		else
		//
		// This final step in this process picks out the spot where the user tapped on the screen
		// from the camera into town coordinates.
		//
		if(playertappedonce == true)
		{
			// The tap is projected onto screenCastPlane, whose normal is planeorient and which
			// passes through planePoint. If the ray misses the plane, the tap is dropped, but it
			// is still cleared below.
			if(screenCastPlane.Raycast(ray,out enter))
			{
				hitPoint = ray.GetPoint(enter);
				hitPointOriginal = hitPoint;

				temp = 1;
				
				netPending = false;
							
				// hitPointOriginal keeps the unflattened plane hit. hitPoint is lifted to the
				// player's height for walking.
				hitPoint.y = player.transform.position.y;	// Height of the user hip.
				
				// This is a priority chain. The first test that claims the tap sets temp to 0, and
				// the tests after it are not called. Reordering changes which interaction wins.
				if(tfc.placingFeature == true || tfc.demolishingFeature == true || targetWithShovel == true)
				{
					temp = 0;
				}
				else
				if(playerPlanting == true)
				{
					temp = 0;
				}
				else
				if(playerFertilizing==true)
				{
					temp = 0;
				}
				else
				if(playerGatheringPlant == true && playerGatheringPlantPhase >= 2)
				{
					temp = 0;
				}
				else
				if(playerGatheringVeg == true && playerGatheringVegPhase >= 2)
				{
					temp = 0;
				}
				else
				if(playerGatheringObject == true && playerGatheringObjectPhase >= 2)
				{
					temp = 0;
				}
				else
				if(playerFillingHole == true && playerHoleFillingPhase >= 2)
				{
					temp = 0;
				}
				else
				if(testTapOnSeat())						// If the user tapped on a seat,then we don't need to do anything more.
				{
					temp = 0;
				}
				else
				if(cpc.testTapOnCapitalProjects())
				{
					temp = 0;
				}
				else
				if(testTapOnOtherPlayer())				// If the user targeted another player.
				{
					// otherCharacterTargeted can be negative. In that case hitPoint stays on the
					// tapped ground.
					if(otherCharacterTargeted >= 0)
					{
						hitPoint = otherCharacters[otherCharacterTargeted].transform.position;
					}
					temp = 0;
				}
				else
				if(testTapOnAdoptionWoman())
				{
					hitPoint = adoptionWoman.transform.position;	
					temp = 0;
				}
				else
				if(testPlantGathering(hitPoint) == true)	// Test if the user is gathering any plants after tap.
				{
					temp = 0;
				}
				else
				if(testVegGathering(hitPoint) == true)	// Test if the user is gathering any veggies after tap.
				{
					temp = 0;
				}
				else
				if(testPlantWatering(hitPoint) == true)
				{
					temp = 0;
				}
				else
				if(testMineralGathering(hitPoint) == true)
				{
					temp = 0;
				}
				else
				if(testGarbageGathering(hitPoint) == true)
				{
					temp = 0;
				}
				else
				if(testObjectGathering(hitPoint) == true)
				{
					temp = 0;
				}
				else
				//
				// Interior furniture interactions. 
				//
				if(isInside == true && (insideRoomID == ROOMIDS.ROOM || insideRoomID == ROOMIDS.NPC_ROOM) && testInteractWithFurniture() == true)
				{
					temp = 0;
				}
				else
				//
				// Check if the user is opening a door, which overrides normal movement.
				//				
				if(testDoors(hitPoint)  || ((playerEntersHousePhase > 2) && playerEntersHousePhase <= 7) || (playerEntersHousePhase > 11))
				{
					temp = 0;
				}
				else
				if(isInside == true && insideRoomID == ROOMIDS.GENERAL_STORE && hitPoint.z > 205.0f)
				{
					//
					// If the user is tapping on the store counter inside the store, don't walk at all.
					//
					temp = 0;
				}
				else
				if(testTapOnAdoptedChild())
				{
					temp = 0;
				}

				if(temp != 0)
				{
					// Stop the player from tapping outside screen range.
				
					if(hitPoint.x < playerleftlimit)
						hitPoint.x = playerleftlimit;					
					if(hitPoint.x > playerrightlimit)
						hitPoint.x = playerrightlimit;					
					if(hitPoint.z < playerbacklimit)
						hitPoint.z = playerbacklimit;										
					if(hitPoint.z > playerforwardlimit)
						hitPoint.z = playerforwardlimit;					
				
					Vector3 temp3 = getGridPos(hitPoint);
				
					hitPoint.x = temp3.x;
					hitPoint.z = temp3.z;

					// Returns before playertappedonce is cleared, so the same tap is evaluated
					// again on the next frame.
					if(playerSitDown >= 3)
					{
						if(isInside == true && insideRoomID == ROOMIDS.TOWN_HALL)
							endPlayerSitDown(false);
						else
							endPlayerSitDownGeneral(false);
							
						return;
					}
						
					// A ground tap during phase 1 of a hand-over from the player abandons the
					// hand-over.
					if(npcTarget != null && objectHandOver == true && handOverPhase == 1 && handOverFrom == player)
					{	
						objectHandOver = false;
						turnOffSpeechDialog(false);
						hudcontrol.closeTheUI();
					}
				
				
					playerSitDown = 0;
				
					// Turn off all that going to the computer garbage.
					smoothCameraSpeed = 0.5f;
					// A ground tap cancels any house entry, bed or open-something sequence in
					// progress.
					playerEntersHousePhase = 0;
					playerOPC.pathControllerActive = true;
					UnityEngine.Debug.Log("VT: Player enters house reset!");
					playerOPC.ignoreIdle = false;
				
					goingToBed = false;
					goingToOpenSomething = false;
				
					doorArrow.transform.position = offscreen;
									
					playerPlanting = false;
					playerFertilizing = false;
					playerGatheringPlant = false;
					playerGatheringVeg = false;
					playerGatheringObject = false;
					playerFillingHole = false;
					playerOPC.noTurn = false;
					
					distanceMoveWithNet = false;
					
					// Tool holders don't walk right away. noTurn plus checkDoubleTap = now + 0.25
					// arms the delayed walk further down. A double tap inside that window zeroes
					// checkDoubleTap and cancels the walk.
					if(playerHasMachete)
					{
						playerOPC.noTurn = true;
						
						checkDoubleTap = Time.time + 0.25f;
						
						machetePending = false;
					}
					else
					if(playerHasShovel)
					{
						playerOPC.noTurn = true;
					
						shovelDir = hitPoint - player.transform.position;
					
						checkDoubleTap = Time.time + 0.25f;
					
						digPending = false;
					}
					else		
					if(playerHasPickaxe || playerHasAxe)
					{
						playerOPC.noTurn = true;
											
						checkDoubleTap = Time.time + 0.25f;
					
						pickaxePending = false;
						axePending = false;
					}
					else
					{
						// Send the player to where they should go.
						playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
					
						makePlayerWalkTo(hitPoint, true);
						
						UnityEngine.Debug.Log("VT: mpw 5");
					}
				
					if(playerOPC.noPathFound == false)
					{					
						//
						// Draw the green marker.
						//
						if(playerHasNet || playerHasShovel || playerHasMachete || playerHasPickaxe || playerHasAxe)
						{
							removeMarkers();
						
							// For tools the marker appears with a 0.25 s delay, and no path
							// markers are laid.
							enableGreenMarker(hitPoint,0.25f, false, 1.0f);
						}
						else
						{
							enableGreenMarker(hitPoint,0.0f, false, 1.0f);
							
							// Set up the walking of the player towards this point to ensure we choose the correct path.
							initMarkers(player.transform.position, hitPoint);
						}
					}
				
				}
			}
			
			// Cleared whether or not the raycast hit, so each tap is resolved once.
			playertappedonce = false;
		}

		// double tap window passed, walk to the tapped point...
		if(playerHasShovel == true && checkDoubleTap > 0.0f && Time.time >= checkDoubleTap && (int)playerOPC.playerAnimationType <= (int)ObjectPathController.animationType.RUN && playerOPC.noTurn)
		{
			// Fires once the double-tap window has passed. It only fires while the current
			// animation's enum value is at or below RUN, so a tool animation still playing holds
			// the walk back.
			playerOPC.noTurn = false;
			
			UnityEngine.Debug.Log("VT: mpw 6");
		
			makePlayerWalkTo(hitPoint,true);
			
			checkDoubleTap = 0.0f;
		}
		
		// double tap window passed, walk to the tapped point...
		if(playerHasMachete == true && checkDoubleTap > 0.0f && Time.time >= checkDoubleTap && (int)playerOPC.playerAnimationType <= (int)ObjectPathController.animationType.RUN && playerOPC.noTurn)
		{
			playerOPC.noTurn = false;
			
			UnityEngine.Debug.Log("VT: mpw 66");
		
			makePlayerWalkTo(hitPoint,true);
			
			checkDoubleTap = 0.0f;
		}
		
		if(playerHasPickaxe == true && checkDoubleTap > 0.0f && Time.time >= checkDoubleTap && (int)playerOPC.playerAnimationType <= (int)ObjectPathController.animationType.RUN && playerOPC.noTurn)
		{
			playerOPC.noTurn = false;
			
			UnityEngine.Debug.Log("VT: mpw 7");
		
			makePlayerWalkTo(hitPoint,true);
			
			checkDoubleTap = 0.0f;
		}

		// double tap window passed, walk to the tapped point...
		if(playerHasAxe == true && checkDoubleTap > 0.0f && Time.time >= checkDoubleTap && (int)playerOPC.playerAnimationType <= (int)ObjectPathController.animationType.RUN && playerOPC.noTurn)
		{
			playerOPC.noTurn = false;
			
			UnityEngine.Debug.Log("VT: mpw 8");
		
			makePlayerWalkTo(hitPoint,true);
			
			checkDoubleTap = 0.0f;
		}
		
		//
		// Control the player run.
		//
		if(runtime > 0.0f)
		{
			// Once runtime expires, the run camera is dropped if the player is not running. If the
			// player is running, runtime is reset to 0 instead.
			if(runtime < Time.time && playerOPC.playershouldrun == false)
			{
				cameraFollowingRun = false;
			}
			else
			if(runtime < Time.time)
			{
				runtime = 0.0f;
			}
		}

		//
		// Actually controls where the camera moves.
		//
		if(followPlayer)
		{
		    //
			// Centers the camera on the player.
		    //
			makeCameraFollowPlayer(1.0f);
		}

		//
		// This runs the animation on the pulsing navigation arrow on
		// the ground where the player taps.
		// (the acting arrow is a child of the marker)
		//
		if(greenMarker.activeSelf == true)
		{
			// The marker hides once the player is within 2 units of it.
			if(Vector3.Distance(greenMarker.transform.position, player.transform.position) < 2.0f)
			{
				disableGreenMarker();
			}
			
			if(playerHasAxe && treeTargetedWithAxe)
			{
				// Texture 2 is used for an axe aimed at a tree, 1 while running and 0 otherwise.
				// greenMarkerTextures needs at least 3 entries.
				greenMarkerArrow.GetComponent<MeshRenderer>().material.mainTexture = greenMarkerTextures[2];
			}
			else
			if(playerOPC.playerAnimationType == ObjectPathController.animationType.RUN)
			{
				greenMarkerArrow.GetComponent<MeshRenderer>().material.mainTexture = greenMarkerTextures[1];
			}
			else
			{
				greenMarkerArrow.GetComponent<MeshRenderer>().material.mainTexture = greenMarkerTextures[0];
			}
			
			// The rotation is per frame, not per second: at 60 fps this is 300 degrees per second.
			greenMarker.transform.Rotate(0.0f,0.0f,-5.0f);
			
			Vector3 temp7 = greenMarkerArrow.transform.position;
			// Bob amplitude is 0.5. Adding 10 degrees per frame gives one full bob every 36
			// frames.
			temp7.y = greenMarkerArrowYPos + Mathf.Sin(greenMarkerBob * Mathf.Deg2Rad) * 0.5f;
			greenMarkerArrow.transform.position = temp7;
			greenMarkerBob += 10.0f;
		}
		else
		if(greenMarkerEnableDelay > 0.0f && Time.time > greenMarkerEnableDelay)
		{
			enableGreenMarker(Vector3.zero, -1.0f, false, 1.0f);
		}
		
		if(dragMap == true)
		{				
			// Calculate new position of target camera focus.
			cameraFocus[0] = cameraFocus[0] - cameraxmomentum;
			cameraFocus[2] = cameraFocus[2] - camerazmomentum;

			// Pause so that the map doesn't smash bump into noisy rails at the edge of town.
			testCameraLimits();
	
			float momentumspeed = 0.9f;
	
			cameraxmomentum = cameraxmomentum * momentumspeed;
			camerazmomentum = camerazmomentum * momentumspeed;
		}
		
		// move camera to different position
		Vector3 target5 = cameramainpos;		
		
		maincamera.transform.position = target5;

		
		//
		// Cull plant objects in town if the camera gets too high. 
		//
		if(target5.y > 100.0f)
		{
			// altitudeCull latches, so the plant loop runs only when crossing 100, not every
			// frame.
			if(altitudeCull == false)
			{
				for(int z=0; z<plantControl.totalPlants; z++)
				{
					if(plantControl.plantObject[z] != null)
					{
						plantControl.plantObject[z].SetActive(false);
					}
				}
				
				altitudeCull = true;
			}
		}
		else
		{
			if(altitudeCull == true)
			{
				for(int z=0; z<plantControl.totalPlants; z++)
				{
					if(plantControl.plantObject[z] != null)
					{
						plantControl.plantObject[z].SetActive(true);
					}
				}	
			}
			
			altitudeCull = false;
		}

		//
		// If the camera is close to the ground, then you can see through buildings to meet up with the player character.
		//
		if(target5.y > 50) 
		{
			// Above 50 this overrides the clip planes, including the ones the overview camera set
			// earlier. The locator toggles every 0.5 s.
			maincamera.farClipPlane = maxAltitude + 40.0f;
			maincamera.nearClipPlane = 50.0f;
			
			// camera is in space - show player locator
			
			if(Time.time > playerLocatorFlash)
			{
				playerLocator.SetActive(!playerLocator.activeSelf);
				playerLocatorFlash = Time.time + 0.5f;
			}
		}
		else
		{
			// Near the ground the near plane drops to 5, so nearby geometry is no longer cut away.
			maincamera.farClipPlane = 200.0f;
			maincamera.nearClipPlane = 5.0f;
		
			// camera is on the ground - hide player locator
			playerLocator.SetActive(false);
		}
		
		doWeather();

		testHouseCompletion();			// Test to see if now is the time to make the houses look all colorful and bright. 
		
		doRandomGrassGrowing();
		
		treeControl.updateTrees();
		
		updateDroppedObjects();
		
		updateCelebrations();
		
		holidayControl.updateHolidayEvents();
		
		setLightingForTimeOfDay();
		
		drawMarkers();

		userTappedUI = false;
		
		if(nextNewTown == 0.0f)
			nextNewTown = Time.time + 5.0f;
		if(Time.time > nextNewTown)
		{
			nextNewTown = Time.time + 5.0f;
		}
		
		// Sound is unmuted only once, after the HUD fade has finished.
		if(soundInit == true && hudcontrol.fading == 0)
		{
			sfx.muteAllSoundFX(false);
			
			soundInit = false;
			
			sfx.setSoundVolume(sfx.maxSoundVolume);
			
			UnityEngine.Debug.Log("VT: Sound init");
		}
		
		if(smoothCameraStart)
		{
			smoothCameraToNormalPosition = true;
			smoothCameraStart = false;
		}
		
		
		getTownBeauty();
		
		// A pending daily event is held until the player is outdoors and not entering a house.
		if(!isInside && newDailyEventPending && playerEntersHousePhase == 0)
		{
			newDailyEventPending = false;
			createDailyEventSub(swarmType, false);			
			
			swrve.sendCustomEvent("VT.TASK.START_TASK", 
				"taskId",	dialogControl.dt.getDailyEventName(swarmType),
				"days",		getTotalDaysPlayed());
		}
		
		if(loaded)
		{
			handleSaveGame();
			
			checkForExternalGame();
		}
		
		// Quits only after quitGameTime has passed.
		if(quitGame && quitGameTime < Time.time)
		{
			UnityEngine.Debug.Log("VT: APPLICATION QUIT");
			
			Application.Quit();
		}
		
		}
	}


}
