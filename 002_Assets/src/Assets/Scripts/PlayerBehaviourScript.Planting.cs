/*
 * Runs the player's farming and collecting actions (gathering vegetables, watering, planting,
 * fertilizing, picking up minerals and garbage) as phase-numbered state machines, and handles
 * museum exhibit taps with a zoom camera. Each test method checks whether a tap hits an object of
 * its kind, stores the selection, sets the phase to 1 and starts the walk there. The matching
 * action method moves one phase forward per call: arrive, face the target, start an animation, act
 * at a set animation frame, then finish when the animation stops. Phase 0 means idle, and
 * finishing restores the path controller and idle behaviour the action turned off.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {

	/// <summary>
	/// Gathers the selected vegetable in phases: 1 walk, 2 face it, 3 confirm with the on-screen
	/// labels, 4 start the animation, 5 pull and collect, 6 cancel. If the selection goes null at
	/// any point, it drops back to phase 0 without cleanup.
	/// </summary>
	void doVegGatheringAction() {
		// Frame-rate scale: 1 at 60 fps, about 2 at 30 fps, so per-frame steps keep the same speed
		// over time.
		float adjFPS = Time.smoothDeltaTime * 60.0f;

		if (playerPlantSelected==null) {
			playerGatheringVegPhase = 0;
			return;
		}

		switch (playerGatheringVegPhase) {
		case 1:
			// The pick range is 1.5 units. This is tighter than watering (2.5) and minerals or
			// garbage (2).
			if (Vector3.Distance(player.transform.position, playerPlantSelected.transform.position) < 1.5f) {
				playerOPC.setTargetReached();
				playerOPC.playershouldrun = false;				
				playerGatheringVegPhase = 2;
				disableGreenMarker();
				plantSelectedPos = playerPlantSelected.transform.position;
			}
			break;
		case 2:
			Vector3 direction = playerPlantSelected.transform.position - player.transform.position;
			playerOPC.RotateTowards2(direction,100);
			playerGatheringVegPhase = 3;
			break;
		case 3:
			// The prompt cancels if the player has moved more than 3 units away, or if the
			// player's body is off screen.
			if (Vector3.Distance(player.transform.position, playerPlantSelected.transform.position) > 3f) {
				playerGatheringVegPhase = 6;
			} else {
				if (playerOPC.cg.npcBody.GetComponent<Renderer>().isVisible == false) {
					playerGatheringVegPhase = 6;
				} else {
					Vector3 pos2d = maincamera.WorldToScreenPoint(playerPlantSelected.transform.position);

					pickLabel.gameObject.SetActive(true);
					// Both labels sit 50 scaled pixels below the plant's screen point and are
					// 128×44. Pick starts 150 to its left, cancel 32 to its right.
					pickLabel.pixelInset = new Rect(pos2d.x-150*touchxadj, pos2d.y-50*touchyadj, 128*touchxadj, 44*touchyadj);

					pickCancelLabel.gameObject.SetActive(true);
					pickCancelLabel.pixelInset = new Rect(pos2d.x+32*touchxadj,pos2d.y-50*touchyadj, 128*touchxadj, 44*touchyadj);
					if (hudcontrol.testIconTapped(pickLabel,2 * touchyadj)) {
						playerGatheringVegPhase = 4;
					} else if (hudcontrol.testIconTapped(pickCancelLabel,2 * touchyadj)) {
						playerGatheringVegPhase = 6;
					}

				}
			}
			break;
		case 4:
			pickLabel.gameObject.SetActive(false);
			pickCancelLabel.gameObject.SetActive(false);
			// ignoreIdle stays set until the animation finishes or the action is cancelled.
			playerOPC.ignoreIdle = true;
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.PULLWEED;
			playerGatheringVegPhase = 5;
			plantPickScale = 1.0f;
			break;
		case 5:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["pullweed"];
			float animframe = state.time * state.clip.frameRate;

			state.speed = 1.0f;

			// The earth bump is removed only once, on the first call past frame 20. The
			// plantHoleCreated flag blocks repeats.
			if (animframe > 20) {
				if (plantHoleCreated == false) {
					farmingControl.removeEarthBump(playerPlantNumberSelected);
					plantHoleCreated = true;
					sfx.playSoundFXDelayed(SoundFXController.fx.SFX_WEED_PULL, 0.2f);
				}

				// At 60 fps the plant covers a quarter of the remaining distance to the hold point
				// each frame. A Slerp factor of 1 or more, as on the rotation below, snaps
				// straight to the target.
				playerPlantSelected.transform.position = Vector3.Slerp(playerPlantSelected.transform.position, playerOPC.cg.npcHoldPoint.transform.position, 0.25f * adjFPS);

				// Only the y Euler angle of the hold point is zeroed before the plant copies its
				// rotation.
				Quaternion q = playerOPC.cg.npcHoldPoint.transform.rotation;
				Vector3 r = q.eulerAngles;
				r.y = 0f;
				q.eulerAngles = r;

				playerPlantSelected.transform.rotation = Quaternion.Slerp(playerPlantSelected.transform.rotation, q, 1 * adjFPS);

				// The scale applied is the value from before this frame's decrease. The stored
				// value is then held between 0.25 and 0.5. Starting from 1.0, the first frame
				// applies 1.0 and stores 0.5; later frames shrink it by 0.01 per 60 fps frame down
				// to 0.25.
				Vector3 newscale = new Vector3(plantPickScale, plantPickScale, plantPickScale);
				plantPickScale -= 0.01f * adjFPS;
				if (plantPickScale < 0.25f) {
					plantPickScale = 0.25f;
				}
				if (plantPickScale > 0.5f) {
					plantPickScale = 0.5f;
				}
				playerPlantSelected.transform.localScale = newscale;
			}

			// The pullweed animation's disabled flag marks the end. The position and vegID must be
			// read before removeVeg.
			if (playerOPC.cg.GetComponent<Animation>()["pullweed"].enabled == false) {
				playerGatheringVeg = false;
				playerGatheringVegPhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;

				if (childAdopted) {
					adoptedChild.GetComponent<NPCControl>().mayorHarvestPoint = farmingControl.vegObjects[playerPlantNumberSelected].transform.position;
					adoptedChild.GetComponent<NPCControl>().advanceChildLearning(0);
				}
				hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FRUITANDVEG, farmingControl.vegID[playerPlantNumberSelected], false, 0);

				farmingControl.removeVeg(playerPlantNumberSelected);
			}
			break;
		// Cancel path. ignoremouseup is set so the tap that cancelled is not also handled as a
		// normal tap.
		case 6:
			playerGatheringVeg = false;
			playerGatheringVegPhase = 0;
			playerOPC.ignoreIdle = false;
			playerOPC.pathControllerActive = true;
			pickLabel.gameObject.SetActive(false);
			pickCancelLabel.gameObject.SetActive(false);
			ignoremouseup = true;
			break;
		}
	}

	/// <summary>
	/// Returns true and starts a watering walk when the tap lands within 2 units of a plant with an
	/// ID below 23. It returns false when the player has no watering can, during a distance move,
	/// or when no plant matches. The lowest matching index wins.
	/// </summary>
	bool testPlantWatering(Vector3 hitPoint) {

		if (playerHasWateringCan == false) {
			return false;
		}

		if (distanceMove) {
			return false;
		}

		for (int i = 0; i < plantControl.totalPlants ; i++) {
			if (plantControl.plantObject[i] != null) {
				// Plant grid cells are 2 world units wide. Cell (3,5) maps to (6, 0.2, 10).
				Vector3 vv = new Vector3(plantControl.plantX[i] * 2, 0.2f, plantControl.plantZ[i] * 2);
				if (testTapOnObject(vv, 2.0f) != -1) {
					if (plantControl.plantID[i] < 23) {
						playerPlantSelected = plantControl.plantObject[i];
						playerWateringPlant = true;
						playerWateringPlantPhase = 1;
						playerPlantNumberSelected = i;
						enableGreenMarker(vv, 0,true, 1f);

						initMarkers(player.transform.position,vv);
						Debug.Log("VT: mpw 11");
						makePlayerWalkTo(vv, true);
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Watering phases: 1 walk until within 2.5 units, 2 face the plant, 3 start the watering-can
	/// animation, 4 pour and apply water.
	/// </summary>
	void doPlantWateringAction() {

		float adjFPS = Time.smoothDeltaTime * 60.0f;

		if (playerPlantSelected == null) {
			Debug.Log("VT: No plant");
			playerWateringPlantPhase = 0;
			return;
		}
		switch (playerWateringPlantPhase) {
		case 1:
			if (Vector3.Distance(player.transform.position, playerPlantSelected.transform.position) < 2.5f) {
				playerOPC.setTargetReached();
				Debug.Log("VT: mpw 12");
				playerOPC.playershouldrun = false;					
				playerWateringPlantPhase = 2;
				disableGreenMarker();
				plantSelectedPos = playerPlantSelected.transform.position;
				// Resets the hole flag that vegetable gathering uses.
				plantHoleCreated = false;
			}
			break;
		case 2:
			Vector3 direction = playerPlantSelected.transform.position - player.transform.position;
			playerOPC.RotateTowards2(direction,100);
			playerWateringPlantPhase = 3;
			break;
		case 3:
			playerOPC.ignoreIdle = true;
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.USEWATERINGCAN;
			playerWateringPlantPhase = 4;
			plantPickScale = 1.0f;
			break;
		case 4:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["usewateringcan"];
			float animframe = state.time * state.clip.frameRate;
			
			state.speed = 1.0f;
			if (animframe > 10) {
				// Stream speed grows with the can level. Level 1 gives 8 + 4 = 12.
				wateringCanParticles.startSpeed = 8 + wateringcanLevel * 4;
				wateringCanParticles.transform.position = playerOPC.cg.wateringCanSpout.transform.position;
				wateringCanParticles.transform.rotation = playerOPC.cg.wateringCanSpout.transform.rotation;
				wateringCanParticles.Emit(2);
				Vector3 v = playerOPC.cg.wateringCanSpout.transform.position;
				// spoutPos is only updated before frame 30, so the watering centre stays where the
				// spout was during the early part of the pour.
				if (animframe < 30) {
					spoutPos = v;
				}
				v.y = 3;
				wateringCanAreaParticles.transform.position = v;
				// The splash area is scaled to 5 + 2 × level on x and y. Level 2 gives 9.
				Vector3 newscale = new Vector3(5 + 2 * wateringcanLevel, 5 + 2 * wateringcanLevel, 1);
				wateringCanAreaParticles.transform.localScale = newscale;
				wateringCanAreaParticles.Emit(2);
			}
			// Watering ends at frame 60 without waiting for the animation to stop, and cross-fades
			// to idlemove itself.
			if (animframe > 60) {
				playerWateringPlant = false;
				playerWateringPlantPhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;
				playerOPC.cg.GetComponent<Animation>().CrossFade("idlemove");

				Vector3 v =  plantControl.plantObject[playerPlantNumberSelected].transform.position;
				Vector3 gp = getGridPos(playerOPC.cg.wateringCanSpout.transform.position);
				for (int i = 0; i < plantControl.totalPlants; i++) {

					if (plantControl.plantObject[i] == null) {
						continue;
					}

					if (plantControl.plantID[i] >= 23) {
						continue;
					}

					// Every wateringable plant (ID below 23) within (level × 2) + 6 units of
					// spoutPos is marked watered now. Level 2 gives a radius of 10, and this
					// includes the selected plant if it is in range.
					float wateringdist = (wateringcanLevel*2)+6;
					if (Vector3.Distance(plantControl.plantObject[i].transform.position, spoutPos) < wateringdist) {
						plantControl.plantWateredTime[i] = systemTime;
					}
				}
			}
			break;
			
		}
	}

	/// <summary>
	/// Planting phases: 1 walk to holeToWalkTo, 2 stop within 1.3 units of the hole, 3 face it, 4
	/// start the pull animation, 5 plant and clean up. Nothing happens during a distance move or
	/// when playerPlanting is off.
	/// </summary>
	void testPlayerPlanting() {
		
		if (distanceMove) {
			return;
		}
		
		int i;
		float adjFPS = Time.smoothDeltaTime * 60.0f;
		
		if (!playerPlanting) {
			return;
		}
		switch (playerPlantingPhase) {
		case 1:
			playerOPC.noTurn = false;
			Debug.Log("VT: mpw 13");
			makePlayerWalkTo(holeToWalkTo, true);
			playerPlantingPhase = 2;
			break;
		case 2:
			if (Vector3.Distance(player.transform.position, playerPlantingHoleSelected.transform.position) < 1.3f) {
				playerOPC.forceStop = true;				
				Debug.Log("VT: mpw 14");
				playerOPC.setTargetReached();
				playerOPC.playershouldrun = false;					
				playerPlantingPhase = 3;
				disableGreenMarker();
			}
			break;
		case 3:
			Vector3 direction = playerPlantingHoleSelected.transform.position - player.transform.position;
			playerOPC.RotateTowards2(direction,100);
			playerPlantingPhase = 4;
			break;
		case 4:
			playerOPC.ignoreIdle = true;
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.PULLWEED;
			playerPlantingPhase = 5;
			break;
		case 5:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["pullweed"];
			float animframe = state.time * state.clip.frameRate;
			
			state.speed = 1.0f;
			// playerHasPlanted is not cleared in this method. It must be false when phase 5
			// starts, or nothing is created.
			if (playerHasPlanted == false && animframe >= 20 ) {
				playerHasPlanted = true;
				if (childAdopted) {
					adoptedChild.GetComponent<NPCControl>().mayorPlantPoint = playerPlantingHoleSelected.transform.position;
				}
				// plantIDToPlant picks the kind: 21 is a vegetable seed, 2 is a tree or special
				// plant chosen by seedID, and anything else is a regular plant.
				if (plantIDToPlant == 21) {
					swrve.sendCustomEvent("VT.FOOD.PLANT_ITEM","itemId","Veg Seed");
					int index = hudcontrol.getIconSelected(HUDControl.UIObjectID.PLANT, seedID);
					// World position is halved and truncated to a grid cell. A hole at x = 13.9
					// gives cell 6.
					farmingControl.createVeg(seedID,(int) (playerPlantingHoleSelected.transform.position.x / 2), (int) (playerPlantingHoleSelected.transform.position.z / 2), systemTime,false);
					tutorialControl.setTutorialPoint(41);
					if (childAdopted) {
						adoptedChild.GetComponent<NPCControl>().advanceChildLearning(0);
					}
				} else if (plantIDToPlant == 2) {
					int index = hudcontrol.getIconSelected(HUDControl.UIObjectID.PLANT, seedID);
					// seedIDs 30–32 become tree types 3–5, and 25–28 become types 0–3. Other IDs
					// go to createPlant with the selected icon's two data values.
					if (seedID >= 30 && seedID < 33) {
						treeControl.initNewTree(seedID-27,playerPlantingHoleSelected.transform.position,false);
						tutorialControl.setTutorialPoint(41);
						if (childAdopted) {
							adoptedChild.GetComponent<NPCControl>().advanceChildLearning(0);
						}
						swrve.sendCustomEvent("VT.FOOD.PLANT_ITEM","itemId","Fruit Tree");
					} else if (seedID >= 25 && seedID < 29) {
						treeControl.initNewTree(seedID-25,playerPlantingHoleSelected.transform.position,false);
					} else {
						plantControl.createPlant(2,seedID, (int)(playerPlantingHoleSelected.transform.position.x/2), (int)(playerPlantingHoleSelected.transform.position.z/2), systemTime - 86400,false,(long)hudcontrol.getIconData1(index), (long)hudcontrol.getIconData2(index));
					}
				} else {
					plantControl.createPlant(1,seedID, (int)(playerPlantingHoleSelected.transform.position.x/2), (int)(playerPlantingHoleSelected.transform.position.z/2), systemTime,false,systemTime,0);
					// Adds to the seed counter of the last portrait entry.
					portraitGrabber.pmStats[portraitGrabber.totalPortraits-1,PortraitGrabber.TOTALSEEDS]++;
				}
				playerPlantingHoleSelected.SetActive(false);
				sfx.playSoundFXDelayed(SoundFXController.fx.SFX_PICK_FLOWER,0.2f);
			}			
			
			// Cleanup waits for the pull animation to stop, then removes the hole and takes the
			// used item out of the inventory.
			if (playerOPC.cg.GetComponent<Animation>()["pullweed"].enabled == false) {
				playerPlanting = false;
				playerPlantingPhase = 0;
				playerOPC.ignoreIdle = false;
				removeHole(playerPlantingHoleID);
				playerOPC.pathControllerActive = true;
				playerHasSeed = false;
				shovelInUse = false;
				// seedID 29 is removed as quest object 3 instead of the selected plant item.
				if (seedID == 29) {
					hudcontrol.removeObjectID(HUDControl.UIObjectID.QUEST_OBJECTS,3);
				} else {
					hudcontrol.removeObjectSelected((HUDControl.UIObjectID) plantIDToPlant, seedID);
					if (plantIDToPlant == 21) {
						hudcontrol.disableSelectedIcon(HUDControl.UIObjectID.VEGSEEDPACKS,seedID,0);
					}
				}
			}
			break;
		}
	}	

	/// <summary>
	/// Fertilizes the selected plant. Phase 1 clears playerHasPlanted but starts no walk, so phase
	/// 2 waits until the player is within 1.3 units of that plant.
	/// </summary>
	void testPlayerFertilizing() {
		if (distanceMove) {
			return;
		}

		int i;
		float adjFPS = Time.smoothDeltaTime * 60.0f;

		if (!playerFertilizing) {
			return;
		}
		switch (playerFertilizingPhase) {
		case 1:
			playerOPC.noTurn = false;
			playerFertilizingPhase = 2;
			playerHasPlanted = false;
			break;
		case 2:
			if (Vector3.Distance(player.transform.position, plantControl.plantObject[playerPlantNumberSelected].transform.position) < 1.3f) {
				playerOPC.forceStop = true;				
				Debug.Log("VT: mpw 15");
				playerOPC.setTargetReached();
				playerOPC.playershouldrun = false;					
				playerFertilizingPhase = 3;
				disableGreenMarker();
			}
			break;
		case 3:
			Vector3 direction = plantControl.plantObject[playerPlantNumberSelected].transform.position - player.transform.position;
			playerOPC.RotateTowards2(direction,100);
			playerFertilizingPhase = 4;
			break;
		case 4:
			playerOPC.ignoreIdle = true;
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.PULLWEED;
			playerFertilizingPhase = 5;
			// The dirt particle system is placed at the plant, raised to y = 2, and emptied so
			// that only the burst at frame 20 shows.
			shovelFillDirt.gameObject.SetActive(true);
			Vector3 v = plantControl.plantObject[playerPlantNumberSelected].transform.position;
			v.y = 2f;
			shovelFillDirt.transform.position = v;
			shovelFillDirt.Stop();
			shovelFillDirt.Clear();
			break;
		case 5:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["pullweed"];
			float animframe = state.time * state.clip.frameRate;
			
			state.speed = 1.0f;
			v = playerOPC.transform.position;
			v.y = 2;
			particleFertilizer.transform.position = v;
			// Eight fertilizer particles are emitted at the player on every call in this phase.
			// The dirt burst happens once.
			particleFertilizer.Emit(8);
			if (playerHasPlanted == false && animframe >= 20 ) {
				playerHasPlanted = true;
				shovelFillDirt.Emit(4);
			}			
			
			if (playerOPC.cg.GetComponent<Animation>()["pullweed"].enabled == false) {
				playerFertilizing = false;
				playerFertilizingPhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;

				// Removes the selected gardening items in slots 0 to 3.
				for (i = 0; i < 4; i++) {
					hudcontrol.removeObjectSelected(HUDControl.UIObjectID.GARDENING, i);
				}

				Vector3 gridpos = getGridPos(playerOPC.transform.position);
				for (i = 0; i < plantControl.totalPlants; i++) {
					if (plantControl.plantObject[i] == null) {
						continue;
					}
					
					if (plantControl.plantID[i] < 23) {
						Vector3 pos = getGridPos(plantControl.plantObject[i].transform.position);
						// gridFind holds (x, z) offset pairs, and each offset is doubled by the
						// shift. With offset (1, -1), a plant matches when it sits at gridpos plus
						// (2, -2).
						for (int j = 0; j < gridFind.Length; j+=2) {
							if (pos.x == gridpos.x + (gridFind[j]<<1) && pos.z == gridpos.z + (gridFind[j+1]<<1)) {
								// A neighbour is fertilized only if the fertilizer level is at
								// least its rarity. Each such match also fertilizes and waters the
								// selected plant.
								if (plantFertilizerSelected >= plantControl.getPlantRarity(plantControl.plantID[i])) {
									plantControl.plantFertilized[i] = 1;
									plantControl.plantFertilized[playerPlantNumberSelected] = 1;
									plantControl.plantWateredTime[playerPlantNumberSelected] = systemTime;
									plantControl.plantWateredTime[i] = systemTime;
								}
							}
						}
					}
				}

				// The selected plant is fertilized under the same rarity rule. It is watered even
				// when the rule fails.
				if (plantFertilizerSelected >= plantControl.getPlantRarity(plantControl.plantID[playerPlantNumberSelected])) {
					plantControl.plantFertilized[playerPlantNumberSelected] = 1;
				}
				plantControl.plantWateredTime[playerPlantNumberSelected] = systemTime;
			}
			
			
			break;
			
		}
	}	

	/// <summary>
	/// Returns true and starts a walk when the tap lands within 2 units of a mineral that is
	/// collectable while the inventory has room. Otherwise it returns false, including during a
	/// distance move.
	/// </summary>
	bool testMineralGathering(Vector3 hitPoint) {
		
		int i;
		
		if (distanceMove) {
			return false;
		}

		for (i = 0; i < mineralControl.totalMinerals; i++) {
			if (mineralControl.mineralObjects[i] != null) {
				Vector3 vv = mineralControl.mineralObjects[i].transform.position;
				if (testTapOnObject(vv, 2.0f) != -1) {
					Debug.Log("VT: Hit Mineral = " + i);
					if (mineralControl.isMineralCollectable(i) && hudcontrol.isInventoryFull(true) == false) {
						playerMineralSelected = mineralControl.mineralObjects[i];
						playerGatheringMineral = true;
						playerGatheringMineralPhase = 1;
						playerMineralNumberSelected = i;
						enableGreenMarker(vv, 0,true, 1f);
						
						initMarkers(player.transform.position,vv);
						Debug.Log("VT: mpw 16");
						makePlayerWalkTo(vv, true);
						mineralGathered = false;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Mineral phases: 1 walk until within 2 units, 2 face it, 3 start the pull animation, 4
	/// collect. This method does not check whether the selection is null.
	/// </summary>
	void doMineralGatheringAction() {
		float adjFPS = Time.smoothDeltaTime * 60.0f;
		
		switch (playerGatheringMineralPhase) {
		case 1:
			if (Vector3.Distance(player.transform.position, playerMineralSelected.transform.position) < 2f) {
				playerOPC.forceStop = true;				
				Debug.Log("VT: mpw 17");
				playerOPC.setTargetReached();
				playerOPC.playershouldrun = false;					
				playerGatheringMineralPhase = 2;
				objectGathered = false;
				disableGreenMarker();
				
			}
			break;
		case 2:
			Vector3 direction = playerMineralSelected.transform.position - player.transform.position;
			playerOPC.RotateTowards2(direction,100);				
			playerGatheringMineralPhase = 3;
			break;
		case 3:
			playerOPC.ignoreIdle = true;				
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.PULLWEED;
			playerGatheringMineralPhase = 4;
			break;
		case 4:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["pullweed"];
			float animframe = state.time * state.clip.frameRate;
			
			state.speed = 1.0f;
			// The mineral ID is read before removeMineral. The mineralGathered flag keeps this to
			// a single pickup.
			if (mineralGathered == false && animframe > 20) {
				
				mineralGathered = true;
				hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MINERAL, mineralControl.getMineralID(playerMineralNumberSelected), false, 0);
				mineralControl.removeMineral(playerMineralNumberSelected);
			}
			
			if (playerOPC.cg.GetComponent<Animation>()["pullweed"].enabled == false) {
				playerGatheringMineral = false;
				playerGatheringMineralPhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;
			}
			break;
		}
	}

	/// <summary>
	/// Like mineral selection, but any garbage within 2 units of the tap is accepted, with no
	/// inventory check.
	/// </summary>
	bool testGarbageGathering(Vector3 hitPoint) {
		
		int i;
		
		if (distanceMove) {
			return false;
		}
		
		for (i = 0; i < garbageControl.totalGarbage; i++) {
			if (garbageControl.garbageObjects[i] != null) {
				Vector3 vv = garbageControl.garbageObjects[i].transform.position;
				if (testTapOnObject(vv, 2.0f) != -1) {
					Debug.Log("VT: Hit Garbage = " + i);
					playerGarbageSelected = garbageControl.garbageObjects[i];
					playerGatheringGarbage = true;
					playerGatheringGarbagePhase = 1;
					playerGarbageNumberSelected = i;
					enableGreenMarker(vv, 0,true, 1f);
					initMarkers(player.transform.position,vv);
					Debug.Log("VT: mpw 16");
					makePlayerWalkTo(vv, true);
					garbageGathered = false;
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Garbage phases mirror mineral gathering. A null selection resets the action and re-enables
	/// idle.
	/// </summary>
	void doGarbageGatheringAction() {
		float adjFPS = Time.smoothDeltaTime * 60.0f;
		
		if (playerGarbageSelected == null) {
			playerGatheringGarbage = false;
			playerGatheringGarbagePhase = 0;
			playerOPC.ignoreIdle = false;
			return;
		}
		
		switch (playerGatheringGarbagePhase) {
		case 1:
			if (Vector3.Distance(player.transform.position, playerGarbageSelected.transform.position) < 2f) {
				playerOPC.forceStop = true;				
				Debug.Log("VT: mpw 17");
				playerOPC.setTargetReached();
				playerOPC.playershouldrun = false;					
				playerGatheringGarbagePhase = 2;
				objectGathered = false;
				disableGreenMarker();
				
			}
			break;
		case 2:
			Vector3 direction = playerGarbageSelected.transform.position - player.transform.position;
			playerOPC.RotateTowards2(direction,100);				
			playerGatheringGarbagePhase = 3;
			break;
		case 3:
			playerOPC.ignoreIdle = true;				
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.PULLWEED;
			playerGatheringGarbagePhase = 4;
			break;
		case 4:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["pullweed"];
			float animframe = state.time * state.clip.frameRate;
			
			state.speed = 1.0f;
			if (garbageGathered == false && animframe > 20) {
				garbageGathered = true;
				sfx.playSoundFX(SoundFXController.fx.SFX_GARBAGE);
				// Objects flagged by isNotGarbage also reduce the swarm total before removal.
				if (garbageControl.isNotGarbage(playerGarbageNumberSelected)) {
					reduceSwarmTotal();
				}
				garbageControl.removeGarbage(playerGarbageNumberSelected);
				if (childAdopted) {
					adoptedChild.GetComponent<NPCControl>().mayorGarbagePoint = player.transform.position;
					adoptedChild.GetComponent<NPCControl>().advanceChildLearning(2);	
					// The adopted child pauses with setActionIdle(2f) only when it is within 10
					// units of the player.
					if (Vector3.Distance(adoptedChild.transform.position, player.transform.position) < 10f) {
						adoptedChild.GetComponent<NPCControl>().setActionIdle(2f);
					}
				}
			}
			
			if (playerOPC.cg.GetComponent<Animation>()["pullweed"].enabled == false) {
				playerGatheringGarbage = false;
				playerGatheringGarbagePhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;
			}
			break;
		}
	}

	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, this runs on a press while lastTap is null, or on
	/// any release. The first hit on an exhibit only stores it and returns false. A later event
	/// hitting the same exhibit clears it and zooms. Releasing over something else clears lastTap
	/// and, if zoom is on, turns it off and returns true.
	/// </summary>
	bool testTapOnMuseumExhibit() {
		if (Input.GetMouseButtonDown(0) && lastTap == null || Input.GetMouseButtonUp(0)) {
			RaycastHit hit;
			Ray ray = maincamera.ScreenPointToRay (Input.mousePosition);
			if (Physics.Raycast (ray, out hit)) {
				Debug.Log("VT: Hit " + hit.collider.gameObject.name);
				if (hit.collider.gameObject.tag == "Museum Exhibit" && lastTap == null) {
					lastTap = hit.collider.gameObject;
					return false;
				}
				if (lastTap != null) {
					Debug.Log("VT: lastTap " + lastTap.gameObject.name);
				}
				if (hit.collider.gameObject.tag == "Museum Exhibit" && lastTap == hit.collider.gameObject) {
					Debug.Log("VT: last tap = " + lastTap);
					lastTap = null;
					Bounds b = hit.collider.bounds;
					Vector3 center = b.center;
					// The zoom target is raised 1 unit above the bounds centre in the plants
					// museum and 2 units elsewhere.
					if (insideRoomID == ROOMIDS.MUSEUM_BUGS) {
						center.y += 2.0f;
					} else if (insideRoomID == ROOMIDS.MUSEUM_PLANTS) {
						center.y += 1.0f;
					} else {
						center.y += 2.0f;
					}
					// Returns true after a confirmed exhibit tap even when tapOnExhibit refuses
					// and no zoom starts.
					if (museumCollections.tapOnExhibit(center)) {
						initZoomCameraOnPoint(center, 1.0f, 1.0f, 999f);
					}
					return true;
				} else if (Input.GetMouseButtonUp(0)) {
					lastTap = null;
					if (zoomCamera) {
						zoomCamera = false;
						museumCollections.turnOffObjectIDText();
						Debug.Log("VT: zoomCamera off");
						return true;
					} else {
						return false;
					}
				}
				
			}
		}
		return false;
	}
	
	/// <summary>
	/// The camera point is placed 4 × zoomDistancey above and 8 × zoomDistancez behind the target.
	/// The museum call (1, 1) gives +4 on y and −8 on z. zoomCameraTime is set the given number of
	/// seconds from now.
	/// </summary>
	public void initZoomCameraOnPoint(Vector3 zoomPoint, float zoomDistancey, float zoomDistancez, float time) {
		Debug.Log("VT: init zoomCamera");
		zoomCamera = true;
		zoomCameraPoint = zoomPoint;
		zoomCameraPoint.y += (4.0f * zoomDistancey);
		zoomCameraPoint.z -= (8.0f * zoomDistancez);
		zoomCameraTime = Time.time + time;
	}

	/// <summary>
	/// Starts a smooth return from the zoom. Focus is reset to the player, the current camera pitch
	/// is kept as the starting angle, and map dragging is cancelled.
	/// </summary>
	public void turnOffZoomCamera() {
		zoomCamera = false;
		smoothCameraToNormalPosition = true;
		cameraFocus = player.transform.position;
		cameraFocusStart = cameraFocus;
		Quaternion q = maincamera.transform.rotation;
		Vector3 r = q.eulerAngles;
		smoothCameraAngle = r.x;
		dragMap = false;
	}
}
