/*
 * Handles taps on doors to enter buildings, and puts the player back outside when leaving one.
 * testDoors casts a ray from the main camera through the tap. It either ignores the tap, consumes
 * it with a HUD message, starts an exit from inside, or records the tapped door and sets
 * playerEntersHousePhase to 1 to begin entering. initExitBuilding sets the phase to 17 and picks
 * the door to leave by: the player's house door if one lies within 20 units of the house,
 * otherwise a door named with "Hall". It then places the player outside, starts a walk away, and
 * reapplies lighting and weather. Both methods share the doors array and the openingDoor and
 * rotateDoorAmount state with the rest of the class.
 */
using System;
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {

	private bool testDoors(Vector3 hitpoint) {
		
		Vector3 pos = Input.mousePosition;
		Ray ray = maincamera.ScreenPointToRay(pos);

		// Any positive entering phase means a door sequence is already running, so the tap is
		// ignored.
		if(playerEntersHousePhase > 0) {
			return false;
		}

		if (mrsMottershead.houseTutorialPhase > 0 && mrsMottershead.houseTutorialPhase < 14) {

			// In tutorial phase 9, while the player is in room 0, the tap is consumed without any
			// door handling.
			if (insideRoomID == 0 && mrsMottershead.houseTutorialPhase == 9) {
				Debug.Log ("VT: testDoors returns true (mm test)");
				return true;
			}

		}

		RaycastHit hit;

		if(isInside) {	
			if(Physics.Raycast(ray, out hit)) {
				Debug.Log("VT: Player knocked on exit " + hit.collider.gameObject.name);
				// Only a hit tagged "Exit" starts leaving (phase 10). Any other hit falls through
				// to the door test below.
				if(hit.collider.gameObject.tag == "Exit") {
					
					playerEntersHousePhase = 10;
					removePlayerTool();
					return true;
				}
			}
		}


		// i ends as the first door within 3 units of the hit, or doors.Length if there is none. l
		// becomes 1 only when an at-home NPC's plot matched.
		int i = 0, k = 0, l = 0;
		bool playerhouse = false;

		if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.tag == "Door") {
			Debug.Log("VT: Tap on a door");
			doors = GameObject.FindGameObjectsWithTag("Door");
			for(i = 0; i < doors.Length; i++) {
				if(Vector3.Distance(hit.collider.gameObject.transform.position, doors[i].transform.position) < 3) {
					Debug.Log("VT: Player knocked on door");
					break;
				}
			}


			//if the player has a house, are they tapping on it
			if(tfc.getPlayerHousePos() != Vector3.zero) {
				if(Vector3.Distance(hit.collider.gameObject.transform.position, tfc.getPlayerHousePos()) < 20f) {
					playerhouse = true;
				}
			} else {
				Debug.Log ("VT: No player house door");
			}


			//exclude empty houses here
			if(i != doors.Length) {
				// The first house within 20 units of the matched door decides the result. If it is
				// for sale, the tap ends with a vacant message; otherwise the search stops.
				for(k=0;k<tfc.houses.Length; k++) {

					if(tfc.houses[k] != null) {
						if(Vector3.Distance(doors[i].transform.position, tfc.houses[k].transform.position) < 20f) {
							if(tfc.housesForSale[k]>0) {
								hudcontrol.showMessage("This house is vacant!",2);
								return true;
							}
							break;
						}
					}

				}
			}

			npcDoor = -1;

			// Within 20 units of its plot, an absent NPC ends the tap with npcAtHome[0], with "*"
			// replaced by the NPC's name. An NPC in the ATHOME behaviour shows npcAtHome[1] and
			// records npcDoor. An NPC that is home but in any other behaviour lets the loop
			// continue.
			for(k=0; k < totalNPCs; k++) {
				BuildingPlotControl bpc = otherCharacters[k].GetComponent<NPCControl>().bp; 
				if(Vector3.Distance(hit.collider.gameObject.transform.position, bpc.transform.position) < 20f) { 
					Debug.Log("VT: Tap on building plot door");
					if(!bpc.isPlayerPlot) {
						
						if(!otherCharacters[k].GetComponent<NPCControl>().atHome) {
							string notathomestring = dialogControl.dt.npcAtHome[0];
							notathomestring = notathomestring.Replace("*", otherCharacters[k].GetComponent<NPCControl>().characterName);					
							hudcontrol.showMessage(notathomestring,2);
							return true;
						}
						

						if(otherCharacters[k].GetComponent<NPCControl>().atHome) {
							if(otherCharacters[k].GetComponent<NPCControl>().currentBehaviour == NPCControl.behaviours.ATHOME) {
								string athomestring = dialogControl.dt.npcAtHome[1];
								athomestring = athomestring.Replace("*", otherCharacters[k].GetComponent<NPCControl>().characterName);

								hudcontrol.showMessage(athomestring,2);
								npcDoor = k;
								l = 1;
								break;
							}
						}
					}
				}
			}



			if(hit.collider.gameObject.name.Contains("BoardedUp")) {
				tutorialControl.setTutorialPointOverRide(48);
				return true;
			}


			// "*open" takes storeOpenTime. A closing hour below 5 is shown as is, with "p.m."
			// changed to "a.m."; otherwise 12 is subtracted, so 18 shows as 6.
			if(hit.collider.gameObject.name.Contains("Store") && !isStoreOpen()) {
				string shoporclosedtext = dialogControl.dt.storeClosed;
				shoporclosedtext = shoporclosedtext.Replace("*open", "" + storeOpenTime);
				if(storeCloseTime < 5) {
					shoporclosedtext = shoporclosedtext.Replace("*closed", "" + storeCloseTime);
					shoporclosedtext = shoporclosedtext.Replace("p.m.","a.m.");
				} else {
					shoporclosedtext = shoporclosedtext.Replace("*closed", "" + (storeCloseTime - 12));
				}
				hudcontrol.showMessage(shoporclosedtext,4);
				return true;
			}
			
			if(hit.collider.gameObject.name.Contains("Bank") && !isStoreOpen()) {

				string shoporclosedtext = dialogControl.dt.bankClosed;
				shoporclosedtext = shoporclosedtext.Replace("*open", "" + storeOpenTime);
				if(storeCloseTime < 5) {
					shoporclosedtext = shoporclosedtext.Replace("*closed", "" + storeCloseTime);
					shoporclosedtext = shoporclosedtext.Replace("p.m.","a.m.");
				} else {
					shoporclosedtext = shoporclosedtext.Replace("*closed", "" + (storeCloseTime - 12));
				}
				hudcontrol.showMessage(shoporclosedtext,4);
				return true;
			}

			
			if(i != doors.Length) {
				// This uses the class's own houses with a 10-unit radius. If k reaches
				// houses.Length, no building matched and playerInHouse becomes -1.
				for(k=0; k<houses.Length; k++) {
					if(houses[k] == null) {
						continue;
					}
					if(Vector3.Distance(doors[i].transform.position, houses[k].transform.position) < 10f) {
						break;
					}
				}
				if(k != houses.Length) {
					playerInHouse = k;
					//opening a building
				} else {
					playerInHouse = -1;
				}

				enteringCave = false;
				if(hit.collider.gameObject.name.Contains("Cave")) {
					enteringCave = true;
				}

				enteringTent = false;
				if(hit.collider.gameObject.name.Contains("Tent")) {
					enteringTent = true;
				}

				openingDoor = i;
				// A door named "Door3" opens only for an at-home NPC match or for the player's own
				// house.
				if(doors[openingDoor].name == "Door3") {
					if(l != 1) {
						if(!playerhouse) {
							hudcontrol.showMessage("No one's home!",3);
							return true;
						}
					}
				}
				Debug.Log ("VT: doors [openingDoor].name = " + doors [openingDoor].name);
				openingDoorPos =  doors[i].transform.position;

				Debug.Log("VT: openingDoor = " + i);


				if(enteringTent) {
					Debug.Log ("VT: Entering tent");
				}

				openingDoorAngle = 0f;
				
				removePlayerTool();
				playerEntersHousePhase = 1;

				// For a non-tent door at (10,0,5), the target becomes (11.5,0.4,3), and the arrow
				// goes to (12.1,0.6,3).
				Vector3 doorpos = doors [i].transform.position;

				if(enteringTent) {
					doorpos.y = 0.4f;
					doorpos.z -= 2;
				} else {
					doorpos.y = 0.4f;
					doorpos.x += 1.5f;
					doorpos.z -= 2f;
				}

				Vector3 mydoorpos = doorpos;
				mydoorpos.y = 0.6f;
				mydoorpos.x += 0.6f;
				doorArrow.transform.position = mydoorpos;
				rotateDoorAmount = 0f;
				doorObject = hit.collider.gameObject;
				
				return true;
			}
			
			
		}
		
		
		
		// A tap that does not start an entry clears any pending door highlight and moves the arrow
		// offscreen.
		if(openingDoorPending != -1) {
			highlightDoor(openingDoorPending, false);
			openingDoorPending = -1;
			doorArrow.transform.position = offscreen;
			
		}
		
		return false;
	}


	public void initExitBuilding() {
		// Nothing happens while the adoption screen is open.
		if(mayorAdoptionControl.mayorAdoptionScreenOn) {
			return;
		}
		turnOffSpeechDialog(false);
		playerEntersHousePhase = 17;
		doors = GameObject.FindGameObjectsWithTag("Door");
		int i;
		Vector3 pehpos = tfc.getPlayerHousePos();
		Debug.Log("VT: Player exits building = " + pehpos);
		if(pehpos == Vector3.zero) {
			for(i = 0; i < doors.Length; i++) {
				if(doors[i].name.Contains("Hall"))
					break;
			}
		} else {
			for(i = 0; i < doors.Length; i++) {
				if(Vector3.Distance(doors[i].transform.position, pehpos) < 20f) {
					break;
				}
			}
			Debug.Log ("VT: Player house pos door = " + i);
			if(i == doors.Length) {
				Debug.Log ("VT: Player house pos door not found ");
				for(i = 0; i < doors.Length; i++) {
					if(doors[i].name.Contains("Hall"))
						break;
				}
			}
		}
		
		
		rotateDoorAmount = 90f;
		openingDoor = i;
		
		
		// The rotation is overwritten and then turned 90 degrees about the vertical axis through
		// the door's position.
		doors[openingDoor].transform.rotation = new Quaternion(0f,0f,0f,0f);
		doors[openingDoor].transform.RotateAround(doors[openingDoor].transform.position, Vector3.up, rotateDoorAmount);
		
		
		// For a door at (0,0,0), the player stands at (1.5,0,-3.5) and walks toward (1.5,0,-9.5).
		Vector3 pos = doors[openingDoor].transform.position;
		pos.x+=1.5f;
		pos.z-=3.5f;
		
		player.transform.position = pos;
		playertarget.position = pos;
		
		
		pos.z -= 6f;		
		
		initWalkToPos = pos;
		

		Debug.Log ("VT: Init Child pos " + childAdopted);

		if(childAdopted) {
			adoptedChild.GetComponent<NPCControl>().initAdoptedChild(false);
			adoptedChild.GetComponent<NPCControl>().getNextBehaviour(true, NPCControl.behaviours.EXITHOUSE);			
		}

		// The camera follow step runs twenty times before the walk is issued.
		for(i=0;i<20;i++) {
			makeCameraFollowPlayer(100f);
		}

		makePlayerWalkTo(initWalkToPos, true);
		playerOPC.cg.GetComponent<Animation>().Play("idlemove");
		
		// The initial walk fields are reset once the walk has been started.
		initWalkToPos = Vector3.zero;
		
		initWalkTo = false;

		setLightingForTimeOfDay();
		
		doWeather();
		
	}
}
