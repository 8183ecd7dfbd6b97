/*
 * Shows the player's ground feedback and runs a few tap-driven actions: a target marker with a
 * trail of path markers along the path finder's points, footprints and foot dust timed from walk
 * and run animation frames, time-of-day buttons, tool removal, camera resets, and staged hole
 * filling and plant or vegetable gathering. The test methods run on a tap and, on a hit, store the
 * selection, set a phase to 1, show the marker and usually start a walk. The matching do methods
 * are then stepped each frame through their phase switch until the animation ends and the flags
 * are cleared. Marker colour and path state are shared by enableGreenMarker, initMarkers and
 * drawMarkers, and the first 16 footprints are reused by initFootPrint and faded by
 * drawFootPrints.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {
	void	LateUpdate() {
		
	}
	/// <summary>
	/// Places the target marker and its arrow, with timedelay as a mode: 0 shows both at pos at
	/// once, -1 reactivates them and restarts the path trail from the player to pos without moving
	/// them, and any other value moves them but leaves them as they are and sets
	/// greenMarkerEnableDelay half a second ahead. The arrow sits at height 8 when an NPC is
	/// targeted, otherwise at 5 for an action and 2 for a plain move.
	/// </summary>
	void	enableGreenMarker(Vector3 pos, float timedelay, bool action, float scale) {
		
		Debug.Log ("VT: Marker enabled");
		// A caller's scale of 1 becomes a local scale of 3, and this is applied only in the
		// immediate mode.
		scale += 2.0f;
		// The colour picked here is also used for the arrow and every path marker, because
		// drawMarkers reapplies pathColor each frame.
		if (action) {
			pathColor = new Color (0f,0.8f,1f);
		}
		else {
			pathColor = new Color (1f,0.8f,0f);
		}
		// The checks use exact float comparison, so only the literal values 0 and -1 select the
		// immediate and restart modes.
		if (timedelay==0f) {
			greenMarker.SetActive (true);
			greenMarkerArrow.SetActive (true);
			pos.y = 0.2f;
			greenMarker.transform.position = pos;
			greenMarker.transform.localScale = new Vector3 (scale, scale, scale);
			if (npcTarget != null) {
				greenMarkerArrowYPos = 8f;
			}
			else {
				
				if (action) {
					greenMarkerArrowYPos = 5f;
				}
				else {
					greenMarkerArrowYPos = 2f;
				}
			}
			pos.y = greenMarkerArrowYPos;
			greenMarkerArrow.transform.position = pos;
			greenMarkerEnableDelay = 0f;

		}
		else {
			// In this mode the marker keeps its previous position and scale; only the trail
			// endpoints change.
			if (timedelay==-1f) {
				greenMarker.SetActive (true);
				greenMarkerArrow.SetActive (true);
				greenMarkerEnableDelay = 0f;
				initMarkers (player.transform.position, pos);
			}
			else {
				pos.y = 0.2f;
				greenMarker.transform.position = pos;
				if (npcTarget!=null) {
					greenMarkerArrowYPos = 8f;
				}
				else {
					if (action) {
						greenMarkerArrowYPos = 5f;
					}
					else {
						greenMarkerArrowYPos = 2f;
					}
				}
				pos.y = greenMarkerArrowYPos;
				greenMarkerArrow.transform.position = pos;
				// In the delayed branch, scale is not applied, so the marker keeps whatever scale
				// it last had.
				greenMarkerEnableDelay = Time.time +0.5f;
			}
		}
	}
	/// <summary>
	/// Behaves like enableGreenMarker except in immediate mode, where the arrow always sits at
	/// height 2 and 2.5 units towards negative z, whatever npcTarget or action is.
	/// </summary>
	void	enableGreenMarkerWithIcon(Vector3 pos, float timedelay, bool action, float scale, int icon) {
		
		Debug.Log ("VT: Marker enabled");
		scale += 2.0f;
		if (action) {
			pathColor = new Color (0f,0.8f,1f);
		}
		else {
			pathColor = new Color (1f,0.8f,0f);
		}
		if (timedelay==0f) {
			greenMarker.SetActive (true);
			greenMarkerArrow.SetActive (true);
			pos.y = 0.2f;
			greenMarker.transform.position = pos;
			greenMarker.transform.localScale = new Vector3 (scale, scale, scale);
			greenMarkerArrowYPos = 2f;
			pos.y = greenMarkerArrowYPos;
			pos.z -= 2.5f;
			greenMarkerArrow.transform.position = pos;
			greenMarkerEnableDelay = 0f;
			
		}
		else {
			if (timedelay==-1f) {
				greenMarker.SetActive (true);
				greenMarkerArrow.SetActive (true);
				greenMarkerEnableDelay = 0f;
				initMarkers (player.transform.position, pos);
			}
			else {
				pos.y = 0.2f;
				greenMarker.transform.position = pos;
				if (npcTarget!=null) {
					greenMarkerArrowYPos = 8f;
				}
				else {
					if (action) {
						greenMarkerArrowYPos = 5f;
					}
					else {
						greenMarkerArrowYPos = 2f;
					}
				}
				pos.y = greenMarkerArrowYPos;
				greenMarkerArrow.transform.position = pos;
				greenMarkerEnableDelay = Time.time +0.5f;
			}
		}
	}
	/// <summary>
	/// Hides the marker and arrow, clears any pending delayed enable, and hides the path trail.
	/// </summary>
	public void disableGreenMarker() {
		greenMarker.SetActive (false);
		greenMarkerArrow.SetActive (false);
		greenMarkerEnableDelay = 0f;
		removeMarkers();
	}
	/// <summary>
	/// Resets each trail marker to alpha 1 and scale 0.5 and hides it; markerAlpha and markerScale
	/// must be at least as long as pathMarkers.
	/// </summary>
	void	removeMarkers() {
		int	i;
		for (i=0;i<pathMarkers.Length;i++) {
			markerAlpha[i] = 1f;
			markerScale[i] = 0.5f;
			pathMarkers[i].SetActive(false);
		}
	}
	/// <summary>
	/// Does the same reset as removeMarkers, then stores the endpoints and clears pathPoints and
	/// currentPathPoint, so drawMarkers rebuilds the trail from the current path.
	/// </summary>
	void	initMarkers(Vector3 start,Vector3 end) {
		int	i;
		pathMarkerStart = start;
		pathMarkerEnd = end;
		for (i=0;i<pathMarkers.Length;i++) {
			markerAlpha[i] = 1f;
			markerScale[i] = 0.5f;
			pathMarkers[i].SetActive(false);
		}
		markerLitStart = 0;
		markerLitEnd = 1f;
		pathPoints = null;
		currentPathPoint = 0;
	}
	/// <summary>
	/// Runs each frame to lay the path markers along the path finder's points, hide the ones the
	/// player has passed, and pulse every fourth marker.
	/// </summary>
	void	drawMarkers() {
		int i;
		Vector3 point;
		
		// make the marker face towards the camera
		Quaternion cameraRotation = maincamera.transform.rotation;
		Vector3 cameraEuler = cameraRotation.eulerAngles;
		
		// When no path is found, the trail is hidden and the marker colours are not refreshed this
		// frame.
		if (playerOPC.noPathFound) {
			removeMarkers();
			return;
		}
		
		// Returns when neither the marker nor the door arrow is showing, unless a house-entry
		// phase is under way, in which case drawing continues.
		if (!greenMarker.activeSelf && doorArrow.transform.position==offscreen) {
			if (playerEntersHousePhase==0) {
				return;
			}
		}
		greenMarker.GetComponent<Renderer>().material.color = pathColor;
		greenMarkerArrow.GetComponent<Renderer>().material.color = pathColor;
		
		// While decorating, every trail marker is hidden, though the target marker's colour has
		// already been set.
		if (isDecorating) {
			for (i=0;i<pathMarkers.Length;i++) {
				pathMarkers[i].SetActive(false);
			}
			return;
		}
		pathPoints = pfc.getPathPoints(playerOPC.pathBank,playerOPC.pathLength);
		if (pathPoints != null) {
			
			// Spacing between marked points, at least 2. Example: 40 points and 10 markers give
			// 40/10+1 = 5, so points 0, 5, …, 35 get markers 0 to 7, and markers 8 and 9 are
			// hidden by the loop further down.
			int nearestMarker = pathPoints.Length/ pathMarkers.Length + 1;
			if (nearestMarker < 2) {
				nearestMarker = 2;
			}
			// Division binds before +1. With the player at path index 12 and spacing 5, 12/5+1 =
			// 3, so markers 0 to 2 are hidden as already passed.
			currentPathPoint = playerOPC.pathLocation[0] / nearestMarker+1;
			int markerCounter = 0;
			for (i=0;i<pathPoints.Length;i+=nearestMarker) {
				if (markerCounter>=pathMarkers.Length) {
					break;
				}
				
				if (markerCounter < currentPathPoint) {
					pathMarkers[markerCounter].SetActive (false);
				} 
				else {
					pathMarkers[markerCounter].SetActive(true);
				}
				
				// runMarkers cycles 0 to 3, so markers whose index has the same low two bits are
				// drawn large. The large ones move one step along the trail each tick.
				if (runMarkers==(markerCounter&3)) {
					pathMarkers[markerCounter].transform.localScale = largePathMarker;
				}
				else {
					pathMarkers[markerCounter].transform.localScale = smallPathMarker;
				}				
				pathMarkers[markerCounter].GetComponent<Renderer>().material.color = pathColor;
				point = pathPoints[i];
				// Markers float at height 0.45, except inside the fixed rectangle x −148 to −136,
				// z 14 to 36, where they rise to 1.4.
				point.y = 0.45f;
				if (point.x>=-148f && point.x<=-136f && point.z>14f && point.z<36f) {
					point.y = 1.4f;
				}
				// Rotation is copied from the camera so each marker faces it.
				pathMarkers[markerCounter].transform.position = point;
				pathMarkers[markerCounter].transform.rotation = cameraRotation;
				markerCounter++;
			}
			// Hides the markers left over when the path yields fewer marked points than there are
			// markers.
			for (;markerCounter<pathMarkers.Length;markerCounter++) {
				pathMarkers[markerCounter].SetActive(false);
			}
			// The pulse advances every 0.125 s while running and every 0.25 s while walking, so it
			// moves twice as fast for a running player.
			if (Time.time>runMarkerTimer) {
				runMarkers++;
				runMarkers &= 3;
				if (playerOPC.playershouldrun) {
					runMarkerTimer = Time.time + 0.125f;
				} 
				else {
					runMarkerTimer = Time.time + 0.25f;
				}
			}
		}
	}
	public void playSkidDust() {
		// The dust is dropped to ground level under the player before playing.
		Vector3 skidPos = player.transform.position;
		skidPos.y = 0f;
		skidDust.transform.position = skidPos;
		skidDust.Play ();
	}
	public void stopSkidDust() {
		skidDust.Stop();
		Debug.Log ("VT: skidDust.Stop ()");
	}
	
	void	initFootPrint(Vector3 pos) {
		// don't create footprints in house during decoration at the end of the demo
		if (playerEntersHousePhase>2 && playerEntersHousePhase <6) {
			return;
		}
		if (playerEntersHousePhase>12) {
			return;
		}
		// Counts the step in the last row of pmStats, which needs totalPortraits to be at least 1.
		portraitGrabber.pmStats[portraitGrabber.totalPortraits-1,PortraitGrabber.TOTALSTEPS]++;
		int i = 0;
		// A ray through a screen point 20 pixels below the foot decides which surface was stepped
		// on.
		Vector3 screenPosition = maincamera.WorldToScreenPoint (pos);
		screenPosition.y-=20f;
		
		Ray ray = maincamera.ScreenPointToRay (screenPosition);
		Plane plane = new Plane (planeorient, planePoint);
		
		float distance = 0f;
		Vector3 hitPoint = Vector3.zero;
		RaycastHit hit;
		
		// next lines if statement determine if a new foot dust emit is allowed
		
		Vector3 footDustPos = pos;
		
		// Foot dust is only emitted while the run animation is on and the player is outdoors;
		// whichFoot alternates 0 and 1 to switch emitters.
		footDustPos.y = 0.2f;
		if (playerOPC.cg.GetComponent<Animation>()["run"].enabled && !isInside) {
			if (whichFoot==0) {
				rightFootDust.transform.position = footDustPos;
				rightFootDust.Play ();
			}
			else {
				leftFootDust.transform.position = footDustPos;
				leftFootDust.Play ();
			}
			whichFoot = 1-whichFoot;
		}
		// Terrain without snow plays a soft step, and anything else plays a hard step.
		// nextfootstep%5 rotates through five consecutive sound entries. A hit on any layer other
		// than PATH leaves no footprint; a missed ray still leaves one.
		if (Physics.Raycast (ray, out hit)) {
			if (hit.collider.gameObject.layer==(int)Layers.TERRAIN && weather!=weatherType.SNOWING) {
				sfx.playSoundFX (SoundFXController.fx.SFX_FOOTSTEP_SOFT1+nextfootstep%5);
			}
			else {
				sfx.playSoundFX (SoundFXController.fx.SFX_FOOTSTEP_HARD1+nextfootstep%5);
			}
			nextfootstep++;
			if (hit.collider.gameObject.layer!=(int)Layers.PATH) {
				return;
			}
		}
		
		// Takes the first inactive footprint among the first 16; if all are active, no footprint
		// is placed.
		for (i=0;i<16;i++) {
			if (footprints[i].activeSelf==false) {
				footprints[i].SetActive(true);
				footprints[i].transform.position = pos;
				
				Quaternion playerRotation = player.transform.rotation;
				Vector3 playerEuler = playerRotation.eulerAngles;
				
				Quaternion footRotation = footprints[i].transform.rotation;
				Vector3 footEuler = footRotation.eulerAngles;
				
				Vector3 footScale = new Vector3(0.75f,0.75f,0.75f);
				footprints[i].transform.localScale = footScale;
				// Only the yaw is copied from the player, so the footprint keeps its own pitch and
				// roll.
				footEuler.y = playerEuler.y;
				footRotation.eulerAngles = footEuler;
				footprints[i].transform.rotation = footRotation;
				
				// Starting alpha, faded by drawFootPrints.
				footPrintAlpha[i] = 0.7f;
				break;
			}
		}
	}
	
	/// <summary>
	/// Reads the current walk or run animation frame to place one footprint per foot each cycle,
	/// then fades the active footprints.
	/// </summary>
	void	drawFootPrints() {

		if (playerOPC.cg == null) {
			return;
		}

		int i;
		if (playerOPC.cg.GetComponent<Animation>()["walk"].enabled) {
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["walk"];
			// frame is the clip's total frame count, so currentframe wraps back to 0 each loop.
			// The body runs once per new frame only.
			int frame = (int)(state.length*state.clip.frameRate);
			int currentframe = (int)(state.time*state.clip.frameRate)%frame;
			
			if (currentframe!=pWalkFrame) {
				// Walk frames 0 to 3 rearm the cycle. Frames 4 to 7 print the right foot and
				// frames 26 to 29 the left, and pWalkCycle makes each print fire once per loop.
				if (currentframe<4) {
					pWalkCycle=0;
				}
				Vector3 footPos = playerOPC.cg.npcLeftFoot.transform.position;
				Vector3 footPos2 = playerOPC.cg.npcRightFoot.transform.position;
				footPos.y = 0.4f;
				footPos2.y = 0.4f;
				// Walk prints are pulled back 0.3 in z; run prints are not.
				footPos.z-=0.3f;
				footPos2.z -=0.3f;
				if (currentframe>=4 && currentframe<8) {
					if (pWalkCycle==0) {
						initFootPrint(footPos2);
						pWalkCycle=1;
					}
				}
				if (currentframe>=26 && currentframe<30) {
					if (pWalkCycle==1) {
						initFootPrint(footPos);
						pWalkCycle=2;
					}
				}
				pWalkFrame = currentframe;
			}
		}
		if (playerOPC.cg.GetComponent<Animation>()["run"].enabled) {
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["run"];
			int frame = 27; // number of frames in the anim
			int currentframe = (int)(state.time*state.clip.frameRate)%frame;
			
			if (currentframe!=pRunFrame) {
				// The run loop is taken as 27 frames. Frames below 2 or above 22 rearm; frames 2
				// to 9 print the right foot, and frame 15 onward prints the left once.
				if (currentframe<2 || currentframe > 22) {
					pRunCycle=0;
				}
				Vector3 footPos = playerOPC.cg.npcLeftFoot.transform.position;
				Vector3 footPos2 = playerOPC.cg.npcRightFoot.transform.position;
				footPos.y = 0.4f;
				footPos2.y = 0.4f;
				if (currentframe>=2 && currentframe<10) {
					if (pRunCycle==0) {
						initFootPrint(footPos2);
						pRunCycle=1;
					}
				}
				if (currentframe>=15) {
					if (pRunCycle==1) {
						initFootPrint(footPos);
						pRunCycle=2;
					}
				}
				pRunFrame = currentframe;
			}
		}	
		for (i=0;i<16;i++) {
			if (footprints[i].activeSelf==true) {
				footprints[i].GetComponent<Renderer>().material.color = new Color(1f,1f,1f,footPrintAlpha[i]);
				// Alpha falls by 0.5 per second, so a print starting at 0.7 disappears after about
				// 1.4 s and its slot is freed.
				footPrintAlpha[i]-= Time.smoothDeltaTime*0.5f;
				if (footPrintAlpha[i]<=0f) {
					footprints[i].SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// While the left button is held in the bottom 40-pixel strip, three zones scaled by touchxadj
	/// act each frame: 380–430 steps one minute back, 430–472 returns to automatic time, and
	/// 472–522 steps one minute forward.
	/// </summary>
	void	doTimeOfDayControl() {
		Vector2 mousepos = Input.mousePosition;
		if (isDecorating) {
			return;
		}
		if (!Input.GetMouseButton(0)) {
			return;
		}
		
		if (mousepos.x>=380f*touchxadj && mousepos.x<430f*touchxadj && mousepos.y<40f) {
			hudcontrol.settingTimeManually = true;
			hudcontrol.timeofdayminutes --;
			// Stepping back from 0:00 wraps to 23:59; stepping forward from 23:59 wraps to 0:00.
			if (hudcontrol.timeofdayminutes<0) {
				hudcontrol.timeofdayminutes += 60;
				hudcontrol.timeofdayhours --;
				if (hudcontrol.timeofdayhours<0) {
					hudcontrol.timeofdayhours = 23;
				}
			}
		}
		if (mousepos.x>=430f*touchxadj && mousepos.x<472f*touchxadj && mousepos.y<40f) {
			hudcontrol.settingTimeManually = false;
		}		
		if (mousepos.x>=472f*touchxadj && mousepos.x<522f*touchxadj && mousepos.y<40f) {
			hudcontrol.settingTimeManually = true;
			hudcontrol.timeofdayminutes ++;
			if (hudcontrol.timeofdayminutes>=60) {
				hudcontrol.timeofdayminutes -= 60;
				hudcontrol.timeofdayhours++;
				if (hudcontrol.timeofdayhours>23) {
					hudcontrol.timeofdayhours = 0;
				}
			}
		}
	}
	/// <summary>
	/// Hides whichever tools are held and deselects their HUD icon, found at a base offset plus the
	/// tool level: net 0, shovel 3, machete 6, pickaxe 9, watering can 12 and axe 15.
	/// </summary>
	public void	removePlayerTool() {
		disableGreenMarker();
		
		if (playerHasShovel) {
			playerOPC.cg.shovel.SetActive(false);
			hudcontrol.disableSelectedIcon (HUDControl.UIObjectID.TOOL,3+shovelLevel,0);
			playerHasShovel = false;
			digPending = false;
		}
		if (playerHasNet) {
			playerOPC.cg.butterflyNet.SetActive(false);
			
			// During a planting, gathering or filling action the net is dropped into a walk,
			// otherwise the stopnet animation plays.
			if (playerPlanting || playerGatheringPlant || playerGatheringVeg || playerGatheringObject || playerFillingHole) {
				
				playerOPC.cg.GetComponent<Animation>().CrossFade ("walk");
			}
			else {
				playerOPC.cg.GetComponent<Animation>().CrossFade ("stopnet");
			}
			hudcontrol.disableSelectedIcon (HUDControl.UIObjectID.TOOL,0+netLevel,0);
			playerHasNet = false;
			distanceMoveWithNet = false;
			checkDoubleTapHold = false;
			netPending = false;
		}
		if (playerHasMachete) {
			playerOPC.cg.machete.SetActive(false);
			hudcontrol.disableSelectedIcon (HUDControl.UIObjectID.TOOL,6+macheteLevel,0);
			playerHasMachete = false;
		}
		if (playerHasPickaxe) {
			playerOPC.cg.pickaxe.SetActive(false);
			hudcontrol.disableSelectedIcon (HUDControl.UIObjectID.TOOL,9+pickaxeLevel,0);
			playerHasPickaxe = false;
			pickaxePending = false;
		}
		if (playerHasAxe) {
			playerOPC.cg.axe.SetActive(false);
			hudcontrol.disableSelectedIcon (HUDControl.UIObjectID.TOOL,15+axeLevel,0);
			playerHasAxe = false;
			axePending = false;
		}
		if (playerHasWateringCan) {
			playerOPC.cg.wateringCan.SetActive(false);
			hudcontrol.disableSelectedIcon (HUDControl.UIObjectID.TOOL,12+wateringcanLevel,0);
			playerHasWateringCan = false;
		}
		// If an action is in progress, the player's movement is left running; otherwise the player
		// is forced to stop.
		if (playerFertilizing || playerPlanting || playerGatheringPlant || playerGatheringVeg || playerGatheringObject || playerFillingHole) {
			return;
		}
		
		playerOPC.forceStop = true;
		playerOPC.speed = 0f;
		usingAxe = false;
	}
	
	void	resetCameraToStandardPosition() {
		// Dividing by 1 makes the step a full snap: x follows the player, z lands 10+zoomin
		// behind, and y returns to its starting height.
		cameramainpos.x += (player.transform.position.x-cameramainpos.x)/1f;
		cameramainpos.y = camerayposinit;
		cameramainpos.z += ((player.transform.position.z-10f-zoomin)-cameramainpos.z)/1f;
		cameraZdistance = cameramainpos.y*1.5f;
		
	}
	/// <summary>
	/// Same snap as the standard reset but at height 10, giving a cameraZdistance of 15.
	/// </summary>
	void	resetCameraToDecoratePosition() {
		cameramainpos.x += (player.transform.position.x-cameramainpos.x)/1f;
		cameramainpos.y = 10f;
		cameramainpos.z += ((player.transform.position.z-10f-zoomin)-cameramainpos.z)/1f;
		cameraZdistance = cameramainpos.y*1.5f;
		
	}
	/// <summary>
	/// Needs the shovel, no distance move and no fill already running. It selects the first
	/// non-null hole whose tap test does not return −1 within radius 1, then starts filling at
	/// phase 1 with the action marker.
	/// </summary>
	bool	testHoleFilling(Vector3 hitPoint) {
		if (!playerHasShovel) {
			return false;
		}
		if (distanceMove) {
			return false;
		}
		if (playerFillingHole) {
			return false;
		}
		int i;
		for (i=0;i<totalholes;i++) {
			if (holes[i]==null) {
				continue;
			}
			Vector3 tapped = holes[i].transform.position;
			if (testTapOnObject (tapped,1f)!=-1f) {
				Debug.Log ("VT: Tap on Hole");
				playerHoleSelected = holes [i];
				playerFillingHole = true;
				playerHoleFillingPhase = 1;
				playerHoleNumberSelected = i;
				holeFilled = false;
				holeRemoved = false;
				enableGreenMarker (tapped, 0f, true,1f);
				playerOPC.noTurn = false;
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Steps the fill through its phases: 1 stops the player and hides the marker, 2 turns towards
	/// the hole, 3 requests the FILLHOLE animation, and 4 follows its frames until it ends.
	/// </summary>
	void	doHoleFillingAction() {
		float timer_deltaTime = Time.smoothDeltaTime * 60;
		switch (playerHoleFillingPhase) {
		case 1:
			playerOPC.forceStop = true;
			Debug.Log ("VT: mpw 9");
			playerOPC.playershouldrun = false;
			
			playerHoleFillingPhase = 2;
			disableGreenMarker();
			holeRemoved = false;
			break;
		case 2:
			Vector3 holedir = playerHoleSelected.transform.position - player.transform.position;
			
			Debug.Log ("VT: weeddir = "+holedir);
			playerOPC.RotateTowards2 (holedir,100f);
			playerHoleFillingPhase = 3;
			
			break;
		case 3:
			playerOPC.ignoreIdle = true;
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.FILLHOLE;
			playerHoleFillingPhase = 4;
			holeFillSoundPhase = 0;
			break;	
		case 4:
			// A lerp factor of 1 places the shovel directly at the digging hold position.
			playerOPC.cg.shovel.transform.localPosition = Vector3.Lerp (playerOPC.cg.shovel.transform.localPosition,holdShovelDigging,1f);
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["fillhole"];
			float currentframe = state.time*state.clip.frameRate;
			state.speed = 1f;
			
			// On the first frame between 8 and 60, the dirt emitter moves to the hole at height 1
			// and is cleared. After that it emits 4 particles every 0.25 s.
			if (currentframe>8f && currentframe<60f) {
				if (holeFilled==false) {
					Vector3 shovelStop = playerHoleSelected.transform.position;
					if (childAdopted) {
						adoptedChild.GetComponent<NPCControl>().mayorFillPoint = shovelStop;
					}
					shovelStop.y = 1f;
					shovelFillDirt.transform.position = shovelStop;
					shovelFillDirt.Stop();
					shovelFillDirt.Clear();
					holeFilled = true;
					dirtFillTime = Time.time+0.25f;
					
				}
				else {
					if (Time.time>dirtFillTime) {
						shovelFillDirt.Emit(4);
						dirtFillTime = Time.time+0.25f;
					}
				}
			}
			// Past frame 20 the hole is removed once, guarded by holeRemoved.
			if (currentframe>20f && holeRemoved==false) {
				removeHole(playerHoleNumberSelected);
				holeRemoved = true;
				if (childAdopted) {
					adoptedChild.GetComponent<NPCControl>().advanceChildLearning(2);
				}
			}
			
			// The fill sound plays once after frame 8 and the pat sound once after frame 54,
			// tracked by holeFillSoundPhase.
			if (holeFillSoundPhase==0 && currentframe>8f) {
				holeFillSoundPhase = 1;
				sfx.playSoundFXDelayed (SoundFXController.fx.SFX_SHOVEL_FILL_EARTH,0.2f);
			}
			else {
				if (holeFillSoundPhase==1 && currentframe>54f) {
					holeFillSoundPhase = 2;
					sfx.playSoundFXDelayed (SoundFXController.fx.SFX_SHOVEL_PAT_EARTH,0.2f);
				}
			}
			
			// When the animation stops, the flags are cleared and path control resumes.
			if (playerOPC.cg.GetComponent<Animation>()["fillhole"].enabled==false) {
				playerFillingHole = false;
				playerHoleFillingPhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;
			}
			
			break;
		}
	}
	
	/// <summary>
	/// Ignores taps while holding the net, watering can or shovel, or during a distance move.
	/// </summary>
	bool	testPlantGathering(Vector3 hitPoint) {
		
		// ignore plantgather click if we're holding the net, watering can or shovel
		if (playerHasNet) {
			return false;
		}
		if (playerHasWateringCan) {
			return false;
		}
		if (playerHasShovel) {
			return false;
		}
		if (distanceMove) {
			return false;
		}
		// The inventory is checked silently once. The call with true is only made when the full
		// inventory blocks the tap.
		bool inventoryFull = hudcontrol.isInventoryFull (false);
		int i;
		
		for (i=0;i<plantControl.totalPlants;i++) {
			if (plantControl.plantObject[i]==null) {
				continue;
			}
			// Plant grid coordinates are doubled into world space, so plantX 5 gives x 10.
			Vector3 tapped = new Vector3(plantControl.plantX[i]*2,0.2f,plantControl.plantZ[i]*2);
			if (testTapOnObject (tapped,2f)!=-1f) {
				bool someSpace = false;
				
				// IDs 23, 24 and 28 skip the full-inventory check; for other IDs, a full inventory
				// consumes the tap without starting anything.
				if (plantControl.plantID[i]==23 || plantControl.plantID[i]==24 || plantControl.plantID[i]==28) {
				
				}
				else {
				if (inventoryFull) {

						hudcontrol.isInventoryFull (true);
					return true;
				}
				}

				// && binds before ||, so gathering starts when growth is complete, or when the ID
				// is 23 or above and not 29. An unready plant falls through and the search
				// continues.
				if (plantControl.plantGrowthComplete[i] || plantControl.plantID[i]>=23 && plantControl.plantID[i]!=29) {
					playerPlantSelected = plantControl.plantObject[i];
					playerGatheringPlant = true;
					playerGatheringPlantPhase = 1;
					playerPlantNumberSelected = i;
					enableGreenMarker (tapped, 0f, true,1f);
					initMarkers (player.transform.position,tapped);
					Debug.Log ("VT: mpw 10");
					makePlayerWalkTo (tapped,true);
					
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Advances the gather one phase per frame and resets to phase 0 if the selected plant is gone.
	/// </summary>
	void	doPlantGatheringAction() {
		float timer_deltaTime = Time.smoothDeltaTime * 60;
		if (playerPlantSelected==null) {
			Debug.Log ("VT: No plant");
			playerGatheringPlantPhase = 0;
			return;
		}
		switch (playerGatheringPlantPhase) {
		case 1:
			// Phase 1 waits until the player is within 1.5 units, then stops them, records the
			// plant position and sets a 0.5 s delay before the pick prompt.
			if (Vector3.Distance(player.transform.position,playerPlantSelected.transform.position)<1.5f) {
				playerOPC.setTargetReached();
				playerOPC.playershouldrun = false;

				playerGatheringPlantPhase = 2;
				disableGreenMarker();
				plantSelectedPos = playerPlantSelected.transform.position;
				plantHoleCreated = false;
				pickDelay = Time.time + 0.5f;
			}
			break;
		case 2:
			Vector3 weeddir = playerPlantSelected.transform.position - player.transform.position;
			
			playerOPC.RotateTowards2 (weeddir,100f);
			// IDs below 23 and ID 29 go to the confirmation prompt in phase 3; the others start
			// pulling directly.
			if (plantControl.plantID[playerPlantNumberSelected]<23 || plantControl.plantID[playerPlantNumberSelected]==29) {
			playerGatheringPlantPhase = 3;
			}
			else {
				playerGatheringPlantPhase = 4;
			}
			break;
		case 3:
			// The prompt cancels if the player is more than 3 units away or off screen. During the
			// delay, mouse input is reset so an earlier tap cannot answer the prompt.
			if (Vector3.Distance(player.transform.position,playerPlantSelected.transform.position)>3f) {
				playerGatheringPlantPhase = 6;//cancel
			}
			else if (!playerOPC.cg.npcBody.GetComponent<Renderer>().isVisible) {
					playerGatheringPlantPhase = 6;//cancel
				}
				else {
					if (Time.time < pickDelay) {
						resetMouse ();
						break;
					}
					Vector3 flowerScreenPos = maincamera.WorldToScreenPoint (playerPlantSelected.transform.position);
					
					pickLabel.gameObject.SetActive (true);
					// The pick label is placed 150 px left of the plant and the cancel label 32 px
					// right, both 50 px lower and 128×44, scaled by touchxadj and touchyadj.
					pickLabel.pixelInset = new Rect (flowerScreenPos.x - (150f * touchxadj), flowerScreenPos.y - (50f * touchyadj), (128f * touchxadj), (44f * touchyadj));
					pickCancelLabel.gameObject.SetActive (true);
					pickCancelLabel.pixelInset = new Rect (flowerScreenPos.x + (32f * touchxadj), flowerScreenPos.y - (50f * touchyadj), (128f * touchxadj), (44f * touchyadj));
					
					
					if (hudcontrol.testIconTapped (pickLabel, 2f * touchyadj)) {
						playerGatheringPlantPhase = 4;
					} else if (hudcontrol.testIconTapped (pickCancelLabel, 2f * touchyadj)) {
						playerGatheringPlantPhase = 6;//cancel
					}
				}

			break;
		case 4:
			pickLabel.gameObject.SetActive (false);
			pickCancelLabel.gameObject.SetActive (false);
			playerOPC.ignoreIdle = true;
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.PULLWEED;
			playerGatheringPlantPhase = 5;
			plantPickScale = 1f;
			
			break;
		case 5:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["pullweed"];
			float currentframe = state.time*state.clip.frameRate;
			state.speed = 1f;
			// Past frame 20, the earth bump is removed once. IDs below 23 and ID 29 leave a saved
			// hole and play the flower sound. Other IDs play the weed sound, report the pull
			// action, and ID 28 also reduces the swarm.
			if (currentframe>20f) {
				if (plantHoleCreated == false) {
					plantControl.removeEarthBump(playerPlantNumberSelected);
					if (plantControl.plantID[playerPlantNumberSelected]<23 || plantControl.plantID[playerPlantNumberSelected]==29) {
						
						initHole (plantSelectedPos,true);
						saveHoles ();
					}
					else {
						mrsMottershead.setActionComplete (MrsMottersheadControl.playerRequiredActions.PULLWEED);
					}
					plantHoleCreated = true;
					if (plantControl.plantID[playerPlantNumberSelected]<=22 || plantControl.plantID[playerPlantNumberSelected]==29) {
						sfx.playSoundFXDelayed (SoundFXController.fx.SFX_PICK_FLOWER,0.2f);
						tutorialControl.setTutorialPointOverRide(28);
					}
					else {
						sfx.playSoundFXDelayed (SoundFXController.fx.SFX_WEED_PULL,0.25f);
						if (plantControl.plantID[playerPlantNumberSelected]==28) {
							reduceSwarmTotal ();
						}
						if (childAdopted) {
							adoptedChild.GetComponent<NPCControl>().advanceChildLearning(2);
							adoptedChild.GetComponent<NPCControl>().mayorWeedingPoint = adoptedChild.transform.position;
						}
					}
				}
				
				// timer_deltaTime is about 1 per frame at 60 fps, so the plant moves roughly a
				// quarter of the way to the hold point each frame, with its yaw set to 0.
				playerPlantSelected.transform.position = Vector3.Slerp(playerPlantSelected.transform.position,playerOPC.cg.npcHoldPoint.transform.position,0.25f*timer_deltaTime);
				Quaternion plantRotation = playerOPC.cg.npcHoldPoint.transform.rotation;
				Vector3 plantEuler = plantRotation.eulerAngles;
				plantEuler.y = 0f;
				plantRotation.eulerAngles = plantEuler;
				playerPlantSelected.transform.rotation = Quaternion.Slerp(playerPlantSelected.transform.rotation,plantRotation,1f*timer_deltaTime);
				
				// The scale applied is the value from before this frame's decrement. It is 1 on
				// the first frame and 0.5 after the clamp, then falls 0.01 per frame to a floor of
				// 0.25.
				Vector3 pickScale = new Vector3(plantPickScale,plantPickScale,plantPickScale);
				plantPickScale -= 0.01f*timer_deltaTime;
				if (plantPickScale<0.25f) {
					plantPickScale = 0.25f;
				}
				if (plantPickScale>0.5f) {
					plantPickScale = 0.5f;
				}
				playerPlantSelected.transform.localScale = pickScale;
				
			}
			// When the animation ends, flowers go into the inventory with their watering and
			// fertiliser data, while other plants count as a weed. The plant is then destroyed.
			if (playerOPC.cg.GetComponent<Animation>()["pullweed"].enabled==false) {
				playerGatheringPlant = false;
				playerGatheringPlantPhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;
				if (plantControl.plantID[playerPlantNumberSelected]<=22 || plantControl.plantID[playerPlantNumberSelected]==29) {
					hudcontrol.addObjectToInventoryWithData(HUDControl.UIObjectID.PLANT, plantControl.plantID[playerPlantNumberSelected], false, 0, plantControl.plantWateredTime[playerPlantNumberSelected], plantControl.plantFertilized[playerPlantNumberSelected]);
				}
				else {
					portraitGrabber.pmStats[portraitGrabber.totalPortraits-1,PortraitGrabber.TOTALWEEDS]++;
				}
				Destroy (playerPlantSelected);
				playerPlantSelected = null;
			}
			break;
		case 6:
			//on the way or pulling, no longer want to pick flower, cancel
			playerGatheringPlant = false;
			playerGatheringPlantPhase = 0;
			playerOPC.ignoreIdle = false;
			playerOPC.pathControllerActive = true;
			pickLabel.gameObject.SetActive (false);
			pickCancelLabel.gameObject.SetActive (false);
			ignoremouseup = true;
			break;
		}
	}
	bool	testVegGathering(Vector3 hitPoint) {
		// ignore veg gather click if we're holding the net, watering can or shovel
		if (playerHasNet) {
			return false;
		}
		if (playerHasWateringCan) {
			return false;
		}
		if (playerHasShovel) {
			return false;
		}
		if (distanceMove) {
			return false;
		}
		int i;
		
		// Vegetables use their object's own position. A tap only starts gathering if the vegetable
		// is fully grown and the inventory is not full; otherwise the search continues.
		for (i=0;i<farmingControl.totalVeg;i++) {
			if (farmingControl.vegObjects[i]==null) {
				continue;
			}
			Vector3 tapped = farmingControl.vegObjects[i].transform.position;
			if (testTapOnObject (tapped,2f)!=-1f) {
				
				if (!hudcontrol.isInventoryFull (true) && farmingControl.vegGrowthComplete[i]) {
					if (hudcontrol.isInventoryFull(true)==false) {
						// Vegetable gathering reuses playerPlantSelected and
						// playerPlantNumberSelected, the same fields used by plant gathering.
						playerPlantSelected = farmingControl.vegObjects[i];
						playerGatheringVeg = true;
						playerGatheringVegPhase = 1;
						playerPlantNumberSelected = i;
						enableGreenMarker (tapped,0f,true,1f);
						initMarkers (player.transform.position,tapped);
						Debug.Log ("VT: mpw farming");
						makePlayerWalkTo (tapped,true);
						return true;
					}
				}
			}
		}
		return false;
		
	}
}
