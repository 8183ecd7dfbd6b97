/*
 * Handles the player choosing an item from the HUD. enableTool takes a HUD category, an index
 * within it and an enable flag. It then does one of three things: equips or puts away a hand tool
 * on the character, starts planting or fertilising by finding a nearby free hole or grown plant
 * and walking the player to it, or passes the request to the town-feature controller for scrolls,
 * deeds and demolition. initDecorate and endDecorate switch interior door blocking and refresh the
 * cached room obstructions. setFacingWallTransparency is meant to be called repeatedly, easing the
 * front wall and the furniture near it toward a target alpha. updateHighClouds scrolls the sky
 * layer.
 */
using UnityEngine;
using System;

public partial class PlayerBehaviourScript : MonoBehaviour {
	
	/// <summary>
	/// Returns false only from the three opening guards, for PLANT type 29, and when SEED/PLANT or
	/// VEGSEEDPACKS find no free hole; every other path, including those that break early and do
	/// nothing, returns true. Within TOOL, types 0–2 are net, 3–5 shovel, 6–8 machete, 9–11
	/// pickaxe, 12–14 watering can, 15–17 axe and 18 torch. Each tool's level is the type minus the
	/// first type of its group, so type 10 gives pickaxeLevel 1. The type itself indexes
	/// townFeatureUI.toolTextures, so that array needs an entry for every tool type from 0 to 17.
	/// </summary>
	public bool enableTool(HUDControl.UIObjectID tool,int type,bool enable)
	{
		// Shared loop counters, reused by every case below.
		int t, p;
		
		// Because of this guard, whenever a later case sees isInside as true, the player is in the
		// cave room.
		if(isInside && insideRoomID!=ROOMIDS.CAVE)
		{
			return false;
		}
		
		if(speechDialogOn && !objectHandOver)
		{
			return false;
		}
		
		if(playerEntersHousePhase>0)
		{
			return false;
		}
		
		// Placement is cancelled only after the guards pass, so a rejected call leaves a feature
		// that is being placed untouched.
		if(tfc.placingFeature)
		{
			tfc.destroyFeature();
		}
				
		switch(tool)
		{
			case HUDControl.UIObjectID.TOOL:
				switch(type)
				{
					//net
					case 0:
					case 1:
					case 2:
						
						// Set before the enable branch, so it holds for both equipping and putting
						// away the net.
						netType = 4;
						
						if(!enable)
						{
							// Putting the net away clears noTurn and forceStop and sets
							// followPlayer back to true, undoing the stop applied by the running
							// and idle branches below.
							removePlayerTool();
							playerOPC.noTurn=false;
							playerOPC.forceStop=false;
							followPlayer = true;
							netTutorialTime = 0;
							//player can walk again...
							playerOPC.setTargetReached();
						}
						else
						{
							// The opening guard only rejects positive phases; this check also
							// blocks equipping when the phase is negative.
							if(playerEntersHousePhase!=0)
							{
								break;
							}
							
							netLevel = type;
							
							removePlayerTool();
							mrsMottershead.showTutorialMessage(MrsMottersheadControl.TutorialMessageID.NETTOOL);
							
							// The swing state is looked up here and its speed is set in the
							// running and idle branches; the walking branch drives the
							// sneakupwithnet state instead.
							AnimationState animState = playerOPC.cg.GetComponent<Animation>()["swingnet"];
							
							playerHasNet = true;
							
							playerOPC.cg.butterflyNet.SetActive(true);
							// The net grows with its level: level 0 gives a uniform scale of 0.25,
							// and level 2 gives x and z of 0.45 with y of 0.35.
							float size = 0.25f+netLevel*0.1f;
							playerOPC.cg.butterflyNet.transform.localScale = new Vector3(size,0.25f+netLevel*0.05f,size);
							
							
							sfx.playSoundFX(SoundFXController.fx.SFX_NET_EQUIP);
	
							// Setting the texture on sharedMaterial changes the material asset
							// itself, so every renderer that shares that material shows the new
							// texture too.
							MeshRenderer[] meshes = playerOPC.cg.butterflyNet.GetComponentsInChildren<MeshRenderer>();	
							for(t=0;t<meshes.Length;t++)
							{
								meshes[t].sharedMaterial.SetTexture("_MainTex",townFeatureUI.toolTextures[type]);
							}
							
							// There are three motion cases. A running player is stopped dead and
							// swipes toward their facing direction. A walking player slows to 0.5
							// and sneaks with the animation at double speed. Otherwise the player
							// stands with the net and the swing is nearly frozen at speed 0.01.
							if(playerOPC.playershouldrun)
							{
								playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.RUNTHENSWIPE;
								
								animState.speed=1.0f;
								playerOPC.forceStop=true;
								playerOPC.speed=0;
								playerOPC.playershouldrun = false;
								
								playerOPC.setTargetReached();
								
								// netDirection is an offset of length 5 along the player's yaw,
								// not a world position. A heading of 90° gives sin 1 and cos 0, so
								// the offset is (5,0,0).
								Quaternion rot = player.transform.rotation;
								float currentHeadingAngle = rot.eulerAngles.y;
								Vector3 targetDir = Vector3.zero;
								targetDir.x+= Mathf.Sin(currentHeadingAngle * Mathf.Deg2Rad) * 5;
								targetDir.z += Mathf.Cos(currentHeadingAngle * Mathf.Deg2Rad) * 5;
								netDirection = targetDir;
							}
							else if(playerOPC.playerAnimationType==ObjectPathController.animationType.WALK)
							{
								//player is walking..
								playerOPC.playerAnimationTypeToPlay=ObjectPathController.animationType.SNEAKUPWITHNET;
								playerOPC.speed=0.5f;
								playerOPC.cg.GetComponent<Animation>()["sneakupwithnet"].speed = 2;
							}
							else
							{
								playerOPC.cg.GetComponent<Animation>().CrossFade("idlewithnet");
								animState.speed=0.01f;
								
								playerOPC.forceStop=true;
								playerOPC.speed=0;
							}
							
							// Assigned after all three motion branches, so it is set on every
							// successful net equip.
							netStarts = 32;
							
						}	
						break;
					//shovel
					case 3:
					case 4:
					case 5:
						
						// The shovel and machete are the only tools that ignore both equip and
						// put-away requests while a hand-over is in progress.
						if(handOverPhase>0)
						{
							break;
						}
						
						if(!enable)
						{
							removePlayerTool();
							playerOPC.noTurn=false;
							playerOPC.forceStop=false;
							followPlayer = true;
							netTutorialTime = 0;
							// Besides hiding the shovel, putting it away hides the dig target
							// marker and its label, and clears targetWithShovel, so no targeting
							// state is left behind.
							playerOPC.cg.shovel.SetActive(false);
							shovelTarget.SetActive(false);
							shovelLabel.gameObject.SetActive(false);
							targetWithShovel = false;
							
							playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
							playerHasShovel = false;
							shovelInUse=false;
						}
						else
						{
							if(playerEntersHousePhase!=0)
							{
								break;
							}
							
							removePlayerTool();
							// Both branches below end with the dig animation at speed 1; the
							// running branch also stops the player and cancels running.
							AnimationState  animState = playerOPC.cg.GetComponent<Animation>()["dig"];
							playerHasShovel = true;
							
							sfx.playSoundFX(SoundFXController.fx.SFX_SHOVEL_EQUIP);
							
							// Maps types 3–5 to levels 0–2.
							shovelLevel = type -3;
							mrsMottershead.showTutorialMessage(MrsMottersheadControl.TutorialMessageID.SHOVELTOOL);
							
							playerOPC.cg.shovel.SetActive(true);
							MeshRenderer[] meshes = playerOPC.cg.shovel.GetComponentsInChildren<MeshRenderer>();	
							for(t=0;t<meshes.Length;t++)
							{
								meshes[t].sharedMaterial.SetTexture("_MainTex",townFeatureUI.toolTextures[type]);
							}
							if(playerOPC.playershouldrun)
							{
								animState.speed=1.0f;
								playerOPC.forceStop=true;
								playerOPC.speed=0;
								playerOPC.playershouldrun = false;
							}
							else
							{
								animState = playerOPC.cg.GetComponent<Animation>()["dig"];
								animState.speed = 1;
							}
							
							// Only the shovel zooms in on the player and turns off navigation when
							// equipped.
							zoomInOnPlayer = true;
							navigating=false;
							followPlayer = true;
						}
						break;
					
					//Drill
					case 18:
						// Toggles only the torch object; no held-tool state is changed.
						torch.SetActive(enable);
						break;
					
					//machete
					case 6:
					case 7:
					case 8:
						
						if(handOverPhase>0)
						{
							break;
						}
						if(!enable)
						{
							removePlayerTool();
							
							playerOPC.noTurn=false;
							playerOPC.forceStop=false;
							followPlayer = true;
							netTutorialTime = 0;
							playerOPC.cg.shovel.SetActive(false);
							playerHasMachete = false;
							macheteInUse=false;
							machetePending=false;
							
							playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
						}
						else
						{
							if(playerEntersHousePhase!=0)
							{
								break;
							}
							
							removePlayerTool();
							// The machete reuses the dig animation state and resets its speed to
							// 1.
							AnimationState animState = playerOPC.cg.GetComponent<Animation>()["dig"];
							animState.speed=1.0f;
							playerHasMachete = true;
							
							// Maps types 6–8 to levels 0–2.
							macheteLevel = type -6;
							playerOPC.cg.machete.SetActive(true);
							MeshRenderer[] meshes = playerOPC.cg.machete.GetComponentsInChildren<MeshRenderer>();	
							for(t=0;t<meshes.Length;t++)
							{
								meshes[t].sharedMaterial.SetTexture("_MainTex",townFeatureUI.toolTextures[type]);
							}
							
							sfx.playSoundFX(SoundFXController.fx.SFX_MACHETE_EQUIP);
							
							mrsMottershead.showTutorialMessage(MrsMottersheadControl.TutorialMessageID.MACHETETOOL);
						}
						break;
					//Pickaxe						
					case 9:
					case 10:
					case 11:
						if(!enable)
						{
							removePlayerTool();
							
							playerOPC.noTurn=false;
							playerOPC.forceStop=false;
							followPlayer = true;
							
							netTutorialTime = 0;
							
							playerOPC.cg.pickaxe.SetActive(false);
							playerHasPickaxe = false;
							
							playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
						}
						else
						{
							if(playerEntersHousePhase!=0)
							{
								break;
							}
							
							removePlayerTool();
							AnimationState animState = playerOPC.cg.GetComponent<Animation>()["dig"];
							animState.speed = 1;
							playerHasPickaxe = true;
							
							// Maps types 9–11 to levels 0–2.
							pickaxeLevel = type-9;
							playerOPC.cg.pickaxe.SetActive(true);
							MeshRenderer[] meshes = playerOPC.cg.pickaxe.GetComponentsInChildren<MeshRenderer>();	
							for(t=0;t<meshes.Length;t++)
							{
								meshes[t].sharedMaterial.SetTexture("_MainTex",townFeatureUI.toolTextures[type]);
							}
							
							
							// The pickaxe and the axe both play the pickaxe impact sound when
							// equipped.
							sfx.playSoundFX(SoundFXController.fx.SFX_PICKAXE_IMPACT);
							mrsMottershead.showTutorialMessage(MrsMottersheadControl.TutorialMessageID.PICKAXETOOL);
							
						}
						break;
					//axe
					case 15:
					case 16:
					case 17:
						
						if(!enable)
						{
							removePlayerTool();
							
							playerOPC.noTurn=false;
							playerOPC.forceStop=false;
							followPlayer = true;
							
							netTutorialTime = 0;
							
							playerOPC.cg.axe.SetActive(false);
							
							// Putting the axe away clears both usingAxe and axeInUse.
							usingAxe = false;
							
							playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
							playerHasAxe = false;
							axeInUse=false;
							
						}
						else
						{
							if(playerEntersHousePhase!=0)
							{
								break;
							}
							
							removePlayerTool();
							
							// Maps types 15–17 to levels 0–2.
							axeLevel = type-15;
							
							playerHasAxe = true;
							
							playerOPC.cg.axe.SetActive(true);
							MeshRenderer[] meshes = playerOPC.cg.axe.GetComponentsInChildren<MeshRenderer>();	
							for(t=0;t<meshes.Length;t++)
							{
								meshes[t].sharedMaterial.SetTexture("_MainTex",townFeatureUI.toolTextures[type]);
							}
							sfx.playSoundFX(SoundFXController.fx.SFX_PICKAXE_IMPACT);
							
							mrsMottershead.showTutorialMessage(MrsMottersheadControl.TutorialMessageID.AXETOOL);
						}
						break;
					//watering can
					case 12:
					case 13:
					case 14:
						
						if(!enable)
						{
							removePlayerTool();
							playerOPC.noTurn=false;
							playerOPC.forceStop=false;
					
							followPlayer = true;
							netTutorialTime = 0;
							
							playerOPC.cg.wateringCan.SetActive(false);
							
							playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
							playerHasWateringCan = false;
							playerWateringPlant = false;
							// Unlike the other tools, putting the watering can away also ends the
							// current path, cross-fades to idlemove, clears ignoreIdle and stops
							// any watering in progress.
							playerOPC.setTargetReached();
							
							playerOPC.cg.GetComponent<Animation>().CrossFade("idlemove");
							playerOPC.ignoreIdle=false;
						}
						else
						{
							if(playerEntersHousePhase!=0)
							{
								break;
							}
							
							removePlayerTool();
							
							playerHasWateringCan = true;
							
							playerOPC.cg.wateringCan.SetActive(true);
							
							MeshRenderer[] meshes = playerOPC.cg.wateringCan.GetComponentsInChildren<MeshRenderer>();	
							for(t=0;t<meshes.Length;t++)
							{
								meshes[t].sharedMaterial.SetTexture("_MainTex",townFeatureUI.toolTextures[type]);
							}
							
							// Maps types 12–14 to levels 0–2; this branch plays no sound and shows
							// no tutorial message.
							wateringcanLevel = type-12;
						}
						break;
				}
				break;
			
			// The enable flag is not checked here, so deselecting these icons also starts
			// decoration. initDecorate itself does nothing unless the player is inside.
			case HUDControl.UIObjectID.FURNITURE:
			case HUDControl.UIObjectID.PAINTING:
			case HUDControl.UIObjectID.MISCROOM:
				if(handOverPhase>0)
				{
					break;
				}
				initDecorate(true);
				hudcontrol.setIconEnabled(tool,type,0);
				break;
			
			//quest objects
			case HUDControl.UIObjectID.QUEST_OBJECTS:
				if(handOverPhase>0)
				{
					break;
				}
				// Only quest object type 3 does anything; any other type falls through and the
				// method returns true.
				switch(type)
				{
					//seed...
					case 3:
						// The hole search runs only when the seed is being selected and no
						// planting is already under way.
						playerHasSeed = enable;
						if(playerHasSeed && !playerPlanting)
						{
							int holePos = -1;
							float closestHole = 9999;
							totalFoundHoles = 0;
							// The search keeps holes within 3 units. Each hole's grid cell is its
							// position divided by 2 and truncated toward zero, so x 7.9 gives cell
							// 3. A hole is skipped if a plant with a live object already sits in
							// that cell. The indices of the holes that remain are stored in
							// foundHolesPnt, which must have room for them all, and the nearest
							// one is tracked in holePos.
							for(t=0;t<totalholes;t++)
							{
								if(holes[t]!=null && Vector3.Distance(holes[t].transform.position,player.transform.position)<3)
								{
									int hposx = (int)(holes[t].transform.position.x/2);
									int hposz = (int)(holes[t].transform.position.z/2);
					
									bool holeTaken = false;
									for(p=0;p<plantControl.totalPlants;p++)
									{
										if(plantControl.plantX[p]==hposx && plantControl.plantZ[p]==hposz && plantControl.plantObject[p]!=null)
										{
											holeTaken = true;
											break;
										}
									}
									if(holeTaken)
									{
										continue;
									}
									
									foundHolesPnt[totalFoundHoles] = t;
									totalFoundHoles ++;
					
									if(Vector3.Distance(holes[t].transform.position,player.transform.position)<closestHole)
									{
										closestHole = Vector3.Distance(holes[t].transform.position,player.transform.position);
										holePos = t;
									}
								}
							}
						
							// On failure the mustBeNearHole text has "*plant" replaced by the
							// item's name, and the seed and its icon are deselected. This case
							// still returns true, unlike SEED/PLANT.
							if(totalFoundHoles == 0)
							{
								String itemname = hudcontrol.getObjectStringID((int)tool,type);
								string result = dialogControl.dt.mustBeNearHole;
								result = result.Replace("*plant",itemname);
								hudcontrol.showMessage(result,3,false);
							
								playerHasSeed = false;
								hudcontrol.disableSelectedIcon(tool,type,0);
								break;
							}
						
							//get mid first!!!!
							Vector3 midTiles = getGridPos(holes[holePos].transform.position);
							Vector3 playerTiles = getGridPos(player.transform.position);
						
							if(midTiles.x == playerTiles.x && midTiles.z == playerTiles.z)
							{
								//center found so plant the seed.
							}
							else
							{
								//get closest middle..
								for(t=0;t<totalFoundHoles;t++)
								{
									midTiles = getGridPos(holes[foundHolesPnt[t]].transform.position);
									if(playerTiles.x == midTiles.x && playerTiles.z == midTiles.z+1)
									{
										holePos = foundHolesPnt[t];
										break;
									}
								}
							}
						
							// Any held tool is removed before planting starts, and the sequence
							// begins at phase 1.
							removePlayerTool();
							playerPlanting = true;
							playerPlantingPhase=1;
							
							
							Vector3 tohole = holes[holePos].transform.position;
							
							//show target
							enableGreenMarker(tohole,0,true,1);
							
							initMarkers(player.transform.position,holes[holePos].transform.position);
							
							// The marker and route use the hole's real position, but the walk
							// target keeps the player's own height.
							tohole.y = player.transform.position.y;
							
							holeToWalkTo = tohole;
							
							Debug.Log("VT: mpw 29");
							makePlayerWalkTo(holeToWalkTo,true);
							
							playerHasPlanted = false;
							playerPlantingHoleSelected = holes[holePos];
							playerPlantingHoleID = holePos;
							// The quest seed stores fixed IDs, whereas SEED/PLANT store the HUD
							// category and type.
							plantIDToPlant = 1;
							seedID = 29;
						}
						break;
				}
				break;
			//this is only for the CITY_SCROLL
			case HUDControl.UIObjectID.SCROLL:
				// Selecting starts placing a town feature of this type and closes the HUD;
				// deselecting destroys the feature being placed.
				if(enable)
				{
					tfc.createTownFeature(type);
					hudcontrol.closeTheUI();
				}
				else
				{
					tfc.destroyFeature();
				}
				
				break;
				
			case HUDControl.UIObjectID.DEMOLITION:
				// Demolition starts only if at least one town feature exists and
				// getClosestTownFeature() returns 10 or less; otherwise a message is shown and the
				// icon is deselected.
				if(enable)
				{
					//initialize demolish...
					
					if(tfc.getTotTownFeatures()==0)
					{
						hudcontrol.showMessage(dialogControl.dt.demolishNothing,4,false);
						hudcontrol.disableSelectedIcon(tool,type,0);
					}
					else if(tfc.getClosestTownFeature()>10)
					{
						hudcontrol.showMessage(dialogControl.dt.demolish,4,false);
						hudcontrol.disableSelectedIcon(tool,type,0);
					}
					else
					{
						tfc.initDemolish();
					}
				}
				else
				{
					tfc.cancelDemolish();
				}
				break;
				
			case HUDControl.UIObjectID.DEED:
				
				// Deeds cannot be used inside; the icon is deselected and nothing is created.
				if(isInside)
				{
					hudcontrol.disableSelectedIcon(tool,type,0);
					break;
				}
				if(enable)
				{
					tfc.createTownHouse(type);
					hudcontrol.closeTheUI();
				}
				else
				{
					tfc.destroyFeature();
				}
				
				break;
								
			case HUDControl.UIObjectID.ADOPT:
				
				// The enable flag is not checked, so any selection made outside opens the adoption
				// screen.
				if(isInside)
				{
					hudcontrol.disableSelectedIcon(tool,type,0);
					break;
				}
				else
				{
					hudcontrol.closeTheUI();
					mayorAdoptionControl.initChildAdoption();
				}
				break;
			
			
			case HUDControl.UIObjectID.GARDENING:
				// Fertilising is refused while a fertilise is already under way, while the net is
				// held, or while distanceMove is set. Unlike the other item cases, it does not
				// check handOverPhase or the enable flag.
				if(playerFertilizing)break;
				if(playerHasNet)break;
				if(distanceMove)break;
				
				//similar to planting ..
				int closestPlantFound = -1;
				float closestPlant = 1000;
				Vector3 tempPlantPosition = Vector3.zero;
				// Fertilizer types are stored one-based, so type 0 is stored as 1.
				plantFertilizerSelected = type+1;
					
				// A candidate must have a live object, a plantID below 23 and finished growth. Its
				// distance is measured from its grid cell doubled at height 0.2, and it must be
				// under 5 units away; the nearest such plant wins.
				for(t=0;t<plantControl.totalPlants;t++)
				{
					if(plantControl.plantObject[t]==null)continue;
					
					if(plantControl.plantID[t]>=23)continue;
					
					tempPlantPosition = new Vector3(plantControl.plantX[t]*2,0.2f,plantControl.plantZ[t]*2);
					
					float tDist = Vector3.Distance(player.transform.position,tempPlantPosition);
					
					if(tDist<5 && tDist<closestPlant && plantControl.plantGrowthComplete[t])
					{
						closestPlantFound = t;
						closestPlant = tDist;
					}
				}
				if(closestPlantFound!=-1)
				{
					// Once a plant is found, the walk target and marker use the plant object's
					// actual position rather than the grid-based estimate used in the search.
					playerPlantSelected = plantControl.plantObject[closestPlantFound];
					tempPlantPosition = plantControl.plantObject[closestPlantFound].transform.position;
					
					playerFertilizing = true;
					playerFertilizingPhase = 1;
					playerPlantNumberSelected = closestPlantFound;
					
					//show target
					enableGreenMarker(tempPlantPosition,0,true,1);
					
					initMarkers(player.transform.position,tempPlantPosition);
					
					Debug.Log("VT: mpw 28");
					makePlayerWalkTo(tempPlantPosition,true);
				}
				else
				{
					//fail...
					hudcontrol.disableSelectedIcon(HUDControl.UIObjectID.GARDENING,type,0);					
					hudcontrol.showMessage(dialogControl.dt.fertilizeNearPlant,3,false);
				}
				break;
			case HUDControl.UIObjectID.SEED:
			case HUDControl.UIObjectID.PLANT:
				// SEED and PLANT share this path. It also refuses to start while the player is
				// gathering a plant or vegetables.
				if(handOverPhase>0)break;
				//plant plant
				if(tool==HUDControl.UIObjectID.PLANT && type==29)
				{
					hudcontrol.showMessage("You can't plant this!",2,false);
					return false;
				}
					
				playerHasSeed = enable;
				if(playerHasSeed && !playerPlanting && !playerGatheringPlant && !playerGatheringVeg)
				{
					int holePos = -1;
					float closestHole = 9999;
					totalFoundHoles = 0;
					for(t=0;t<totalholes;t++)
					{
						if(holes[t]!=null && Vector3.Distance(holes[t].transform.position,player.transform.position)<3)
						{
							int hposx = (int)(holes[t].transform.position.x/2);
							int hposz = (int)(holes[t].transform.position.z/2);
					
							
							Vector3 temp = new Vector3(hposx,0,hposz);
							
							// Holes are checked by grid cell (x,0,z), and a hole is skipped if
							// either a plant or a vegetable already occupies that cell.
							if(testAnyPlantAt(temp))
							{
								continue;
							}
						
							if(farmingControl.vegExistsAt(temp))
							{
								continue;
							}
						
							//hole is here so store.
							foundHolesPnt[totalFoundHoles] = t;
							totalFoundHoles ++;
					
							if(Vector3.Distance(holes[t].transform.position,player.transform.position)<closestHole)
							{
								closestHole = Vector3.Distance(holes[t].transform.position,player.transform.position);
								holePos = t;
							}
						}
					}
						
					if(totalFoundHoles == 0)
					{
						String itemname = hudcontrol.getObjectStringID((int)tool,type);
						string result = dialogControl.dt.mustBeNearHole;
						result = result.Replace("*plant",itemname);
						hudcontrol.showMessage(result,3,false);
						
						playerHasSeed = false;
						return false;
					}
						//get mid first!!!!
					Vector3 midTiles = getGridPos(holes[holePos].transform.position);
					Vector3 playerTiles = getGridPos(player.transform.position);
					
					if(midTiles.x == playerTiles.x && midTiles.z == playerTiles.z)
					{
						//center found so plant the seed.
					}
					else
					{
						//get closest middle..
						for(t=0;t<totalFoundHoles;t++)
						{
							midTiles = getGridPos(holes[foundHolesPnt[t]].transform.position);
							if(playerTiles.x == midTiles.x && playerTiles.z == midTiles.z+1)
							{
								holePos = foundHolesPnt[t];
								break;
							}
						}
					}
						
					removePlayerTool();
					playerPlanting = true;
					playerPlantingPhase=1;
							
					Vector3 tohole = holes[holePos].transform.position;
					
					//show target
					enableGreenMarker(tohole,0,true,1);
					
					initMarkers(player.transform.position,holes[holePos].transform.position);
					
					tohole.y = player.transform.position.y;
					
					holeToWalkTo = tohole;
					
					Debug.Log("VT: mpw 29");
					makePlayerWalkTo(holeToWalkTo,true);
					
					playerHasPlanted = false;
					playerPlantingHoleSelected = holes[holePos];
					playerPlantingHoleID = holePos;
					// The HUD category is stored as a number, so later code can tell a seed from a
					// plant; the type becomes seedID.
					plantIDToPlant = (int)tool;
					seedID = type;
				}	
				break;
			case HUDControl.UIObjectID.VEGSEEDPACKS:
				if(handOverPhase>0)
				{
					break;
				}
				
				// Unlike SEED/PLANT, this path ignores the enable flag and never sets
				// playerHasSeed to true; it only requires that no planting is under way.
				if(!playerPlanting)
				{
					int holePos = -1;
					float closestHole = 9999;
					totalFoundHoles = 0;
					for(t=0;t<totalholes;t++)
					{
						if(holes[t]!=null && Vector3.Distance(holes[t].transform.position,player.transform.position)<3)
						{
							int hposx = (int)(holes[t].transform.position.x/2);
							int hposz = (int)(holes[t].transform.position.z/2);
							
							//ignore plant
							Vector3 temp = new Vector3(hposx,0,hposz);
							if(testAnyPlantAt(temp))
							{
								continue;
							}
							
							//ignore veg
							if(farmingControl.vegExistsAt(temp))
							{
								continue;
							}
							
							
							foundHolesPnt[totalFoundHoles] = t;
							totalFoundHoles ++;
					
							if(Vector3.Distance(holes[t].transform.position,player.transform.position)<closestHole)
							{
								closestHole = Vector3.Distance(holes[t].transform.position,player.transform.position);
								holePos = t;
							}
						}
					}
						
					if(totalFoundHoles == 0)
					{
						String itemname = hudcontrol.getObjectStringID((int)tool,type);
						string result = dialogControl.dt.mustBeNearHole;
						result = result.Replace("*plant",itemname);
						hudcontrol.showMessage(result,3,false);
						
						playerHasSeed = false;
						return false;
					}
						//get mid first!!!!
					Vector3 midTiles = getGridPos(holes[holePos].transform.position);
					Vector3 playerTiles = getGridPos(player.transform.position);
					
					if(midTiles.x == playerTiles.x && midTiles.z == playerTiles.z)
					{
						//center found so plant the seed.
					}
					else
					{
						//get closest middle..
						for(t=0;t<totalFoundHoles;t++)
						{
							midTiles = getGridPos(holes[foundHolesPnt[t]].transform.position);
							if(playerTiles.x == midTiles.x && playerTiles.z == midTiles.z+1)
							{
								holePos = foundHolesPnt[t];
								break;
							}
						}
					}
						
					removePlayerTool();
					playerPlanting = true;
					playerPlantingPhase=1;
							
					Vector3 tohole = holes[holePos].transform.position;
					
					//show target
					enableGreenMarker(tohole,0,true,1);
					
					initMarkers(player.transform.position,holes[holePos].transform.position);
					
					tohole.y = player.transform.position.y;
					
					holeToWalkTo = tohole;
					
					Debug.Log("VT: mpw 29");
					makePlayerWalkTo(holeToWalkTo,true);
					
					playerHasPlanted = false;
					playerPlantingHoleSelected = holes[holePos];
					playerPlantingHoleID = holePos;
					plantIDToPlant = (int)tool;
					seedID = type;
				}
				break;
		}
		
		// Reached by every case that does not return early, including those that broke out without
		// doing anything.
		return true;
	}
	
	/// <summary>
	/// Works only while the player is inside. isDecorating is set to false before it is passed on,
	/// so interior doors end up unblocked. The enable flag only sets dragAndDropFurniture, and the
	/// obstruction list is re-read by tag on every call.
	/// </summary>
	public void initDecorate(bool enable)
	{
		if(!isInside)
		{
			return;
		}
		disableGreenMarker();

		isDecorating=false;
		Vector3 start = new Vector3(roomStartPosX,0,roomStartPosZ);

		if(player.transform.position.z>facingWall.transform.position.z)
		{
			start.z = facingWall.transform.position.z+0.5f;
		}
		start.y = player.transform.position.y;
		
		dragAndDropFurniture = enable;
		decorateMode = 0;	// the furniture strip: wallpaper and flooring are told apart by itemIDToDrop
		townFeatureUI.blockInteriorDoors(isDecorating);

		roomObstructions = GameObject.FindGameObjectsWithTag("Room Obstruction");
		
	}
	
	/// <summary>
	/// Unblocks interior doors and re-reads obstructions, so anything moved while decorating is
	/// picked up. It leaves dragAndDropFurniture unchanged.
	/// </summary>
	public void endDecorate()
	{
		townFeatureUI.blockInteriorDoors(false);
		roomObstructions = GameObject.FindGameObjectsWithTag("Room Obstruction");
	}

	/// <summary>
	/// Each call applies the current wallTrans, then moves it 10% of the way toward value, so
	/// repeated calls ease the wall in or out. Nothing happens when layout slot 3 is 0 or when
	/// wallTrans already equals value.
	/// </summary>
	public void setFacingWallTransparency(float value)
	{
		
		int t,p,q;

		if(townFeatureUI.interiorRoomLayout[3]==0)
		{
			return;
		}

		if(wallTrans==value)return;
		// Lerp with 0.1 only creeps toward 1, so anything above 0.9 is snapped to exactly 1. This
		// lets the equality check above stop later calls.
		if(wallTrans>0.9f && value==1)
		{
			wallTrans=1;
		}
		Color temp = facingWallColor;
		Shader shad;
		// A transparent shader is used while any fading remains, and the opaque diffuse shader
		// once wallTrans is 1.
		if(wallTrans<1)
		{
			shad = Shader.Find("DT Shaders/DiffTransparent");
		}
		else
		{
			shad = Shader.Find("Legacy Shaders/Diffuse");
		}
		temp.a = wallTrans;
		for(t=0;t<facingWallMeshes.Length;t++)
		{
			// Objects named DoorFloor1 are left untouched.
			if(facingWallMeshes[t].gameObject.name=="DoorFloor1")continue;
			

			for(p=0;p<facingWallMeshes[t].materials.Length;p++ )
			{
				// Meshes with one material have that material changed; meshes with several only
				// have material 1 changed, and the loop repeats that same assignment. Using
				// .materials gives per-renderer instances, unlike sharedMaterial.
				if(facingWallMeshes[t].materials.Length==1)
				{
					facingWallMeshes[t].materials[p].color = temp;
					facingWallMeshes[t].materials[p].shader = shad;
				}
				else
				{
					{
						facingWallMeshes[t].materials[1].color = temp;
						facingWallMeshes[t].materials[1].shader = shad;
					}
				}
			}

		}

		// The alpha applied above is the value from before this step. For example, from 0.5 toward
		// 0, this call shows 0.5 and stores 0.45.
		wallTrans = Mathf.Lerp(wallTrans,value,0.1f);
		// Below 0.1 the wall is parked at x −1000 and its alpha set to 0; otherwise it sits at x
		// 0. z stays −12.503 in both cases.
		if(wallTrans<0.1f)
		{
			facingWall.transform.localPosition = new Vector3(-1000,0,-12.503f);
			wallTrans=0f;
		}
		else
		{
			facingWall.transform.localPosition = new Vector3(0,0,-12.503f);
		}

		totalTempStore=0;
		// Only room row 0 is scanned. Empty slots, the furniture currently selected and objects
		// with id 16 are skipped. The rest are faded if they lie up to 4 units in front of the
		// wall in z and within 10 units of it in x.
		for(t=0;t<totalRoomObjects[0];t++)
		{
			if(roomObjects[0,t]==null)
			{
				continue;
			}
			if(roomObjects[0,t]==furnitureSelected)
			{
				continue;
			}
			if(roomObjectsId[0,t]==16)
			{
				continue;
			}
			
			if(roomObjects[0,t].transform.position.z < facingWall.transform.position.z && roomObjects[0,t].transform.position.z > facingWall.transform.position.z-4)
			{
				if(roomObjects[0,t].transform.position.x > facingWall.transform.position.x-10 && 
				roomObjects[0,t].transform.position.x < facingWall.transform.position.x+10)
				{
					MeshRenderer[] mrs = roomObjects[0,t].GetComponentsInChildren<MeshRenderer>();
					for(p=0;p<mrs.Length;p++)
					{
						for(q=0;q<mrs[p].materials.Length;q++)
						{
							mrs[p].materials[q].shader = shad;
							Color tempc = mrs[p].materials[q].color;
							tempc.a = wallTrans;
							mrs[p].materials[q].color = tempc;
						}
					}
					
					
					// Objects with id 3 get their original look back only in the call where
					// wallTrans has just snapped to 1; later calls with target 1 return early.
					if(value==1  && wallTrans==1 && roomObjectsId[0,t]==3)
					{
							townFeatureUI.restoreFurnitureObjectColorsAndShaders(roomObjects[0,t],roomObjectsType[0,t]);
					}
					
				}
			}					
		}
	}
	
	
	//Local player collided...
	void OnCollisionEnter(Collision collision)
	{
	}
	

	//high clouds update
	private void updateHighClouds()
	{
		// The clouds are pushed far back in z while the adoption screen is shown and brought back
		// to z 0 otherwise.
		Vector3 pos = highClouds.transform.position;
		if(mayorAdoptionControl.mayorAdoptionScreenOn)
		{
			pos.z = -10000;
		}
		else
		{
			pos.z = 0;
		}
		// Moves 0.1 per frame at 60 fps, which is about 6 units per second, regardless of frame
		// rate.
		float tempspeed = 0.1f*Time.smoothDeltaTime*60;
		pos.x -= tempspeed;

		// Wraps the layer over a span of 200: x −0.05 becomes 199.95.
		if(pos.x<0)
		{
			pos.x+=200;
		}

		highClouds.transform.position = pos;
	
	}
	
	
	/// <summary>
	/// Shows or hides the torch object.
	/// </summary>
	public void enableTorch(bool enable)
	{
		torch.SetActive(enable);
		for( int i=0; i<nightlights.Length; i++)
		{
		}
	}
}
