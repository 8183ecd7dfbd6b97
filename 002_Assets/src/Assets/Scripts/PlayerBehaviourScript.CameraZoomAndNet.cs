/*
 * Turns mouse and touch input into camera zoom, map panning, player drag-movement and
 * butterfly-net swings, all through fields shared across the partial class. pinchToZoomPC and
 * pinchToZoom2 change the height of cameramainpos from the pinch or drag length, place the camera
 * behind cameraFocus or the player, clamp it with testCameraLimits and altitude bounds, and aim it
 * at worldPointLookAt, which makeCameraLookAtScreenCenter derives from cameraFocus. When not
 * pinching, pinchToZoom2 pans cameraFocus once a drag passes a pixel threshold, and with a net it
 * moves the player toward the ground point under the pointer. initiateNet starts a swing,
 * doNetLogic animates the net each frame and freezes the swing after a catch, and the two capture
 * tests accept hits only inside fixed animation-frame windows. The clamp methods read the bounds
 * stored by setCameraLimits and setPlayerLimits.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {

	/// <summary>
	/// Mouse version of the pinch zoom: a left press outside (isInside false) opens a zoom session,
	/// each following frame changes camera height from the drag length measured from the press
	/// point, and releasing the button ends it.
	/// </summary>
	void pinchToZoomPC()
	{
		Vector3	zoominpos 		= new Vector3(0.0f,570.0f,0.0f);
		
		if(Input.GetMouseButtonDown(0) && !pinchzoom && !isInside) {
			Vector2 pos = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
			startPinch = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
			selectedCamera = maincamera;
			Ray ray = maincamera.ScreenPointToRay(pos);
			Plane plane = new Plane(planeorient,planePoint);
			float rayDistance;
			Vector3 camForward = maincamera.transform.TransformDirection(Vector3.forward);
			camForward.y = 0;
			camForward = camForward.normalized;
			
			// Casts the pointer ray onto the ground plane given by planeorient and planePoint;
			// pinchPoint is where it lands.
			plane.Raycast(ray, out rayDistance);
			pinchPoint = ray.GetPoint(rayDistance);
			
			// Takes the pointer's world point at the far clip plane, pulls it 50 units back in z,
			// and keeps zoomdirection as the unit vector from the camera toward it.
			worldPoint = selectedCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, selectedCamera.farClipPlane));
			worldPoint.z -= 50.0f;
			zoomdirection = worldPoint - selectedCamera.transform.position;
			zoomdirection.Normalize();
			
			pinchzoom = true;
			zoomInOnPlayer = false;
			smoothCameraToNormalPosition = false;
			cameraxmomentum = 0.0f;
			camerazmomentum = 0.0f;
			// Zeroing curDist makes the first frame's touchDelta equal the whole drag length since
			// the press.
			curDist = Vector2.zero;
			prevDist = curDist;
			initialPinchDistance = curDist.magnitude;
			initialCameraPos = selectedCamera.transform.position;
			makeCameraLookAtScreenCenter();
			
		}
		
		if(pinchzoom)
		{
			Vector2 pos = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
			
			// Drag offset from the press point, scaled by 10: a 3 pixel move gives a magnitude of
			// 30.
			curDist = (startPinch-pos)*10.0f;
			
			// Growth in drag length since the last frame; dragging away from the press point
			// raises the camera. From 30 to 50 the delta is 20, so y rises 0.1 below height 40 and
			// 0.5 at or above it.
			touchDelta = curDist.magnitude - prevDist.magnitude;
			float scaleFactor = curDist.magnitude/initialPinchDistance;
			
			Quaternion camRot = maincamera.transform.rotation;
			
			Vector3 eulerAngles = camRot.eulerAngles;
			
			float anglediff = 0.0f;
			if(cameramainpos.y < 40.0f)
				cameramainpos.y += touchDelta*0.005f;
			else
				cameramainpos.y += touchDelta*0.025f;
			
			// The camera sits behind the focus by 1.5 times its height, kept within 15..60: height
			// 20 gives 30, height 50 gives 75 which is clamped to 60.
			float adj = cameramainpos.y * 1.5f;
			
			if(adj < 15.0f)
				adj = 15.0f;
			if(adj > 60.0f)
				adj = 60.0f;
			
			// While the map is being panned the distance is measured from cameraFocus, otherwise
			// from the player.
			if(dragMap)
			{
				cameramainpos.z = cameraFocus.z - (adj);
			}
			else
				cameramainpos.z = player.transform.position.z - adj;
			
			
			testCameraLimits();
			
			// Indoors the height stays within 7..20, outdoors within 4..maxAltitude; this runs
			// after testCameraLimits, which only touches x and z.
			if(isInside)
			{
				if(cameramainpos.y > 20f)
					cameramainpos.y = 20f;
				if(cameramainpos.y < 7f)
					cameramainpos.y = 7f;
			}
			else{
				if(cameramainpos.y > maxAltitude)
					cameramainpos.y = maxAltitude;
				if(cameramainpos.y < 4f)
					cameramainpos.y = 4f;
			}

			maincamera.transform.position = cameramainpos;
			maincamera.transform.LookAt(worldPointLookAt);
			maincamera.transform.position = cameramainpos;
			
			camRot=maincamera.transform.rotation;
			
			eulerAngles = camRot.eulerAngles;
			
			// Zeroing yaw after LookAt keeps only the pitch and roll it produced, so the camera
			// always faces along world forward.
			eulerAngles.y = 0.0f;
			
			camRot.eulerAngles = eulerAngles;
			maincamera.transform.rotation = camRot;
			
			prevDist = curDist;
			
			// Clears pan momentum, sets the touch positions to the current pointer and drops
			// mouseDown, so pan code sees no drag while zooming.
			navigating = true;
			cameraxmomentum = 0.0f;
			camerazmomentum = 0.0f;
			touchStart = Input.mousePosition;
			touchContinue = Input.mousePosition;
			touchDiff = Input.mousePosition;
			mouseDown = false;
		}
		
		if(Input.GetMouseButtonUp(0))
		{
			mouseDown = false;
			pinchzoom = false;
		}
	}

	/// <summary>
	/// The look-at target is cameraFocus raised by 10 units.
	/// </summary>
	void makeCameraLookAtScreenCenter()
	{
		Vector3 plookat = cameraFocus;
		
		worldPointLookAt=plookat;
		worldPointLookAt.y += 10.0f;
	}


	
	/// <summary>
	/// Per-frame touch handler: returns at once during speech or adoption screens, handles a
	/// two-finger pinch, then button release, then panning or moving the player when no pinch is
	/// active.
	/// </summary>
	void pinchToZoom2()
	{
		Vector3	zoominpos 		= new Vector3(0.0f,570.0f,0.0f);
		
		if(speechDialogOn)
			return;
		
		if(mayorAdoptionControl.mayorAdoptionScreenOn)
			return;
		
		// A second finger landing starts a session; the zoom anchor uses the midpoint of the two
		// touches.
		if(Input.touchCount == 2 )
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
			{
				if(!isInside)
				{
					Vector2 pos = (Input.GetTouch(0).position + Input.GetTouch(1).position)*0.5f;
					startPinch = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
					selectedCamera = maincamera;
					Ray ray = maincamera.ScreenPointToRay(pos);
					Plane plane = new Plane(planeorient,planePoint);
					float rayDistance;
					Vector3 camForward = maincamera.transform.TransformDirection(Vector3.forward);
					camForward.y = 0;
					camForward = camForward.normalized;
					
					plane.Raycast(ray, out rayDistance);
					pinchPoint = ray.GetPoint(rayDistance);
					
					worldPoint = selectedCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, selectedCamera.farClipPlane));
					worldPoint.z -= 50.0f;
					zoomdirection = worldPoint - selectedCamera.transform.position;
					zoomdirection.Normalize();
					
					pinchzoom = true;
					zoomInOnPlayer = false;
					cameraxmomentum = 0.0f;
					camerazmomentum = 0.0f;
					// Finger separation scaled by 5: fingers 100 pixels apart give 500.
					curDist = (Input.GetTouch(0).position - Input.GetTouch(1).position)*5.0f;
					prevDist = curDist;
					
					initialPinchDistance = curDist.magnitude;
					initialCameraPos = selectedCamera.transform.position;
					smoothCameraToNormalPosition = false;
					makeCameraLookAtScreenCenter();
				}
				
			}
		}
		
		if(Input.touchCount == 2 )
		{
			// Unlike the PC path, a growing separation lowers the camera. Going from 100 to 120
			// pixels changes curDist from 500 to 600, a delta of 100, so y drops 0.5 below height
			// 40 and 5 at or above it.
			if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
			{
				if(!isInside)
				{
					Vector2 pos = new Vector2(Input.mousePosition.x,Input.mousePosition.y);
					curDist = (Input.GetTouch(0).position - Input.GetTouch(1).position)*5.0f;
					
					touchDelta = curDist.magnitude - prevDist.magnitude;
					float scaleFactor = curDist.magnitude/initialPinchDistance;
					
					Quaternion camRot = maincamera.transform.rotation;
					
					Vector3 eulerAngles = camRot.eulerAngles;
					
					float anglediff = 0.0f;
					if(cameramainpos.y < 40.0f)
						cameramainpos.y -= touchDelta*0.005f;
					else
						cameramainpos.y -= touchDelta*0.050f;
					
					float adj = cameramainpos.y * 1.5f;
					
					// The minimum distance behind the focus is 25 here, against 15 in
					// pinchToZoomPC.
					if(adj < 25.0f)
						adj = 25.0f;
					if(adj > 60.0f)
						adj = 60.0f;
					
					if(dragMap)
					{
						cameramainpos.z = cameraFocus.z - (adj);
					}
					else
						cameramainpos.z = player.transform.position.z - adj;
					
					
					testCameraLimits();
					
					if(isInside)
					{
						if(cameramainpos.y > 20f)
							cameramainpos.y = 20f;
						if(cameramainpos.y < 7f)
							cameramainpos.y = 7f;
					}
					else{
						if(cameramainpos.y > maxAltitude)
							cameramainpos.y = maxAltitude;
						if(cameramainpos.y < 4f)
							cameramainpos.y = 4f;
					}
					
					maincamera.transform.position = cameramainpos;
					maincamera.transform.LookAt(worldPointLookAt);
					maincamera.transform.position = cameramainpos;
					
					camRot=maincamera.transform.rotation;
					
					eulerAngles = camRot.eulerAngles;
					
					eulerAngles.y = 0.0f;
					
					camRot.eulerAngles = eulerAngles;
					maincamera.transform.rotation = camRot;

					prevDist = curDist;
					navigating = true;
					cameraxmomentum = 0.0f;
					camerazmomentum = 0.0f;
					touchStart = Input.mousePosition;
					touchContinue = Input.mousePosition;
					touchDiff = Input.mousePosition;
					mouseDown = false;
				}
			}
		}
		// Release handling, panning and movement are all skipped during the game-start delay or
		// while any adoption screen is open.
		if(mayorAdoptionControl.gameStartDelay > Time.time || mayorAdoptionControl.mayorAdoptionScreenOn || mayorAdoptionControl.childAdoptionScreenOn || mayorAdoptionControl.successionAdoptionScreenOn)
			return;
		
		// On release after a pan, ignoremouseup is set; navigating is cleared only when no pinch
		// was active.
		if(Input.GetMouseButtonUp(0))
		{
			if(mapWasDragged)
			{
				mapWasDragged = false;
				ignoremouseup = true;
			}
			if(!pinchzoom)
				navigating = false;
			mouseDown = false;
			
			pinchzoom = false;
		}
		
		// No panning or movement while a feature is placed, a shovel target is chosen, the HUD is
		// dragging, or storage is open.
		if(tfc.placingFeature || targetWithShovel || hudcontrol.hudDragAndDrop() || hudcontrol.isStorageOn())
		{
			return;
		}	
		
		// Holding furniture pins the touch positions to touchStart and clears momentum, so
		// releasing it starts no pan.
		if(holdingFurniture)
		{
			touchContinue = touchStart;
			touchDiff = touchStart;
			cameraxmomentum = 0.0f;
			camerazmomentum = 0.0f;
			mouseDown = false;	
			return;	
		}
				
		// The pan and movement branch ends with a return, so the touch-count check after it is
		// reached only while pinching.
		if(!pinchzoom)
		{
		
			Vector3 motionDirection = new Vector3(1.0f,1.0f,1.0f);
			Vector3 playerPos = player.transform.position;
			
			if(mouseDown)
			{
			
				if(!playerPickedUp)
				{
					if(!distanceMove)
					{
						if(furnitureSelectedGlow == null)
						{
							touchContinue = Input.mousePosition;
							// A move over 16 pixels from touchStart counts as a drag; on the first
							// such frame the focus and its start are seeded from the player.
							if(Vector2.Distance(touchStart,touchContinue) > 16.0f)
							{
								if(!dragMap)
								{							
									cameraFocus = player.transform.position;
									cameraFocusStart = player.transform.position;
								}
								dragMap = true;
								mapWasDragged = true;
								movingFurniture = false;
								
								smoothCameraToNormalPosition = false;
								Vector3 camLookPos = cameraFocus;
								float cameraHeight = Vector3.Distance(maincamera.transform.position, camLookPos);
								
								// Pan speed grows with the camera's distance to the focus: at
								// distance 40 with touchxadj and touchyadj of 1 it is 0.03 units
								// per pixel in x and 0.04 in z, capped at 100.
								float xAdjust=(cameraHeight/40.0f) * 0.03f/touchxadj;
								float yAdjust=(cameraHeight/40.0f) * 0.04f/touchyadj;
		
								if(xAdjust > 100.0f)
									xAdjust = 100.0f;
	
								if(yAdjust > 100.0f)
									yAdjust = 100.0f;
			
								cameraxmomentumcount += (touchContinue.x-touchDiff.x) * xAdjust;
								camerazmomentumcount += (touchContinue.y-touchDiff.y) * yAdjust;
								
								// The focus comes from the total drag since touchStart, not from
								// frame steps, so it depends only on where the finger is now.
								cameraFocus.x = cameraFocusStart.x - ((touchContinue.x - touchStart.x)*xAdjust);
								cameraFocus.z = cameraFocusStart.z - ((touchContinue.y - touchStart.y)*yAdjust);
								
								testCameraLimits();		
								
								navigating = true; 
								// Momentum is the average per-frame motion; on the tenth frame it
								// becomes the summed motion times half the adjust factor, and the
								// counters restart.
								mousedowncount++;
								cameraxmomentum = cameraxmomentumcount / mousedowncount;
								camerazmomentum = camerazmomentumcount / mousedowncount;
								
								if(mousedowncount >= 10.0f)
								{
									cameraxmomentum = cameraxmomentumcount * (xAdjust/2.0f);
									camerazmomentum = camerazmomentumcount * (yAdjust/2.0f);
									cameraxmomentumcount=0.0f;
									camerazmomentumcount=0.0f;
									mousedowncount = 0.0f;
								}
								
							}
							
							// Updating touchDiff every frame makes the next momentum step use only
							// that frame's motion.
							touchDiff = touchContinue;
						}
					}
				
				}
			}
					
			// Everything below, ending or continuing a drag-move, runs only while the player
			// carries the net.
			if(!playerHasNet)
				return;

			// When a drag-move ends the player goes idle, walk and run speeds reset, and a run
			// with the full drag distance of 14 plays skid dust.
			if(!mouseDown && distanceMove)
			{
				playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
		  		playerOPC.cg.GetComponent<Animation>()["walk"].speed = 1.5f * characterSpeed;
				playerOPC.cg.GetComponent<Animation>()["run"].speed = 2.0f * characterSpeed;
				distanceMove = false;
				if(playershouldrun)
				{
					if(dragDistance >= 14.0f)
						playSkidDust();
				}
			}
			
			if(mouseDown)
			{
				touchContinue = (Vector2)Input.mousePosition;
				
				if(distanceMove)
				{
					distanceMove = true;
					followPlayer = true;
					playerOPC.canMove = false;
					navigating = false;
						
					Ray rayc = maincamera.ScreenPointToRay(Input.mousePosition);
					Plane float_plattform = new Plane(planeorient,planePoint);
					
					float rayDistance;
					
					if (float_plattform.Raycast(rayc, out rayDistance))
						hitPoint = rayc.GetPoint(rayDistance);

					// initMarkers receives the ground hit point before its height is set to the
					// player's.
					initMarkers(player.transform.position,hitPoint);

					hitPoint.y = player.transform.position.y;
					
					motionDirection = hitPoint - player.transform.position;
					
					motionDirection.y = 0.0f;
					
				
					// Drag distance is clamped to 3..14; with the net it is capped at 8 and
					// halved, giving 1.5..4, so a point 10 away yields 4.
					float distDrag = Vector3.Distance(hitPoint,player.transform.position);
				
					if(distDrag > 14.0f)
						distDrag = 14.0f;
					if(distDrag < 3.0f)
						distDrag = 3.0f;
					if(playerHasNet)
					{
						if(distDrag > 8.0f)
							distDrag = 8.0f;
						distDrag /= 2.0f;
					}
					
					
					dragDistance = distDrag;
					
					
					// Animation pace: half the drag distance times characterSpeed, so with the net
					// it is at most 2 times characterSpeed.
					float temps = (distDrag/2.0f) * characterSpeed;
					
					playerOPC.RotateTowards2(motionDirection,5.0f);
					playerOPC.cg.GetComponent<Animation>().Stop("skid");
					
					// If the move lands on ground pfc reports as not walkable, the player goes
					// back to where it was; it is then clamped to the player bounds.
					Vector3 lastgoodpos = player.transform.position;
					
					playerOPC.move(motionDirection.normalized*distDrag*1.0f);
					
					if(!pfc.getWalkable(player.transform.position))
					{
						player.transform.position = lastgoodpos;
					}
					
					
					testPlayerLimits();

					playerDirVector = motionDirection.normalized*distDrag*1.0f;
					
					playerOPC.cg.GetComponent<Animation>()["walk"].speed = temps*0.75f;
					
					// With the net the sneak animation plays; otherwise a pace above 2.5 runs and
					// sets playershouldrun, else it walks.
					if(playerHasNet)
					{
						playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.SNEAKUPWITHNET;
						playerOPC.cg.GetComponent<Animation>()["sneakupwithnet"].speed = temps * 1.25f;
					}
					else if(temps > 2.5f)
					{	
						playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.RUN;
						playerOPC.cg.GetComponent<Animation>()["run"].speed = temps * 0.35f;
						playershouldrun = true;
					}
					else
					{
						playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.WALK;
					}
				}
			}
		return;	
		}
		
		// With no touches left, the pinch session ends.
		if(Input.touchCount == 0)
		{
			pinchzoom = false;	
		}
	}
	
	/// <summary>
	/// Projects a screen point onto the ground plane; returns the zero vector if the ray misses.
	/// </summary>
	Vector3 get3DTouchPos(Vector3 pos)
	{
		Vector3 hitPoint = Vector3.zero;
		Ray rayc = maincamera.ScreenPointToRay(pos);
					
		Plane float_plattform = new Plane(planeorient,planePoint);
		
		float rayDistance;
					
		if (float_plattform.Raycast(rayc, out rayDistance))
			hitPoint = rayc.GetPoint(rayDistance);
		
		return hitPoint;
	}
	
	/// <summary>
	/// Returns the ray distance from the mouse to the ground plane as Raycast reports it, whether
	/// or not it hit.
	/// </summary>
	float get3DDistance()
	{
		Vector3 hitPoint = Vector3.zero;
		Ray rayc = maincamera.ScreenPointToRay(Input.mousePosition);
					
		Plane float_plattform = new Plane(planeorient,planePoint);
		
		float rayDistance = 0.0f;
					
		if (float_plattform.Raycast(rayc, out rayDistance))
		{
		}
		
		return rayDistance;	
	}
	
	/// <summary>
	/// Records where a drag begins: pointer position, the ground point for the screen coordinates
	/// used, camera position and the player's screen position.
	/// </summary>
	void initDragMap()
	{
		Debug.Log ("VT: Init drag map");
		touchStart = Input.mousePosition;
		Vector3 v320 = new Vector3(Screen.width/2,0.0f,Screen.height/2);
		touch3DStart = get3DTouchPos(v320);
		touchDiff = Input.mousePosition;
		touchHold = cameramainpos;
		touchPlayerPos = maincamera.WorldToScreenPoint(player.transform.position);
		
		// If a pan is already active, the new drag continues from the current focus rather than
		// the player.
		if(dragMap)
		{
			cameraFocusStart = cameraFocus;
		}
		mousedowncount = 0.0f;
		cameraxmomentum = 0.0f;
		camerazmomentum = 0.0f; 
		cameraxmomentumcount = 0.0f;
		camerazmomentumcount = 0.0f; 
	}

	/// <summary>
	/// Clamps cameramainpos x and z to the camera bounds and cameraFocus x and z to the player
	/// bounds; with zoomBack the back limit moves 40 further, so -100 becomes -140.
	/// </summary>
	void testCameraLimits()
	{
		float extra = 0.0f;
		
		if(zoomBack)
			extra = 40;
		
		
		
		if(cameramainpos.x < cameraleftlimit)
			cameramainpos.x = cameraleftlimit;
		if(cameramainpos.x > camerarightlimit)
			cameramainpos.x = camerarightlimit;
		if(cameramainpos.z < camerabacklimit-extra)
			cameramainpos.z = camerabacklimit-extra;
		if(cameramainpos.z > cameraforwardlimit)
			cameramainpos.z = cameraforwardlimit;
		
		if(cameraFocus.x < playerleftlimit)
			cameraFocus.x =playerleftlimit;
		if(cameraFocus.x > playerrightlimit)
			cameraFocus.x =playerrightlimit;
		if(cameraFocus.z < playerbacklimit)
			cameraFocus.z = playerbacklimit;
		if(cameraFocus.z > playerforwardlimit)
			cameraFocus.z = playerforwardlimit;
	}
	
	/// <summary>
	/// Clamps the player's x and z to the player bounds; y is left as is.
	/// </summary>
	void testPlayerLimits()
	{
		Vector3 adjustedPos = player.transform.position;
		
		if(adjustedPos.x < playerleftlimit)
			adjustedPos.x = playerleftlimit;
		if(adjustedPos.x > playerrightlimit)
			adjustedPos.x = playerrightlimit;
		if(adjustedPos.z < playerbacklimit)
			adjustedPos.z = playerbacklimit;
		if(adjustedPos.z > playerforwardlimit)
			adjustedPos.z = playerforwardlimit;
		
		player.transform.position = adjustedPos;
		
	}
	
	/// <summary>
	/// The array is read as left, right, forward, back, so it needs at least four entries; x
	/// offsets shift left and right, z offsets shift forward and back.
	/// </summary>
	void setCameraLimits(float[] limits, float xoffset, float zoffset)
	{
		cameraleftlimit=limits[0]+xoffset;
		camerarightlimit=limits[1]+xoffset;
		cameraforwardlimit=limits[2]+zoffset;
		camerabacklimit=limits[3]+zoffset;
	}


	
	void setPlayerLimits(float[] limits, float xoffset, float zoffset)
	{
		playerleftlimit=limits[0]+xoffset;
		playerrightlimit=limits[1]+xoffset;
		playerforwardlimit=limits[2]+zoffset;
		playerbacklimit=limits[3]+zoffset;
		
		Debug.Log ("VT: player right lim = "+playerrightlimit);
	}
	
	/// <summary>
	/// Starts a swing: stops and locks the player's turning, plays the swing animation, schedules
	/// the swing sound 0.2 seconds later, and aims netDirection from the player toward netPoint.
	/// </summary>
	public void initiateNet()
	{
				playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.RUNTHENSWIPE;
				
				AnimationState swingnet = playerOPC.cg.GetComponent<Animation>()["swingnet"];
				swingnet.speed = 1.0f;
	
				playerOPC.forceStop = true;
				playerOPC.speed = 0.0f;
				playerOPC.playershouldrun = false;
				
				playerOPC.noTurn = true;
				sfx.playSoundFXDelayed(SoundFXController.fx.SFX_NET_SWING,0.2f);
				disableGreenMarker();
				netDirection = netPoint - playerOPC.transform.position;
				netPending = false;
		
	}
	
	/// <summary>
	/// Per frame, attaches the net to the hand hold point with the netRotation offset, then moves
	/// its two bones with lag and sway.
	/// </summary>
	void doNetLogic()
	{
				Vector3 playerisoloc = player.transform.position;
				swingnetanimation = playerOPC.cg.GetComponent<Animation>()["swingnet"];
				
				playerOPC.cg.butterflyNet.transform.position = playerOPC.cg.npcHoldPoint.transform.position;
				Quaternion eTarg = playerOPC.cg.npcHoldPoint.transform.rotation;
				
				Vector3 targEuler = eTarg.eulerAngles;
				
				targEuler = targEuler + netRotation;
				
				eTarg.eulerAngles = targEuler;
				
				playerOPC.cg.butterflyNet.transform.rotation = eTarg;
				
				
				playerisoloc.y = 0.5f;
				
				float pfaim = 360.0f - player.transform.rotation.eulerAngles.y + 90.0f;
				
				float ox = Mathf.Cos((pfaim) * 0.0174532925f)* 1.5f;
				float oy = Mathf.Sin((pfaim) * 0.0174532925f)* 1.5f;
				
				Vector3 tarloc = new Vector3(0.0f,0.0f,0.0f);
			
				tarloc.y = 0.0f;
				// netdangley grows each frame, giving a sway of up to 0.1 units; only the x part
				// is applied to the first bone.
				tarloc.x = 0.0f+(Mathf.Cos(((float)(netdangley+45.0f)) * 0.0174532925f) * 0.1f);
				tarloc.z = 0.0f+(Mathf.Cos(((float)netdangley)* 0.0174532925f) * 0.1f);
				
				Vector3 botau = playerOPC.cg.netHitPoint.transform.position;
				botau.x = botau.x+tarloc.x;
				// While netStarts is positive the bones snap into place; after that they Slerp
				// with factor 0.2 × smoothDeltaTime × 100, about 0.33 at 60 frames per second.
				if(netStarts > 0)
				{
					netBone1Start = botau;
					
				}
				else
					netBone1Start = Vector3.Slerp(netBone1Start,botau,0.2f*Time.smoothDeltaTime*100);
				
				botau=netBone1Start;
				// The second bone hangs 0.45 below the first.
				botau.y -= 0.45f;
				
				if(netStarts > 0)
				{
					netBone2Start = botau;
					
				}
				else
					netBone2Start = Vector3.Slerp(netBone2Start,botau,0.2f*Time.smoothDeltaTime*100);
				
				// At rest the second bone uses its lagged position; during a swing it sits right
				// under the first bone and NPC hits are tested.
				if(playerOPC.cg.GetComponent<Animation>()["swingnet"].enabled==false)
				{
					playerOPC.cg.netBone2.transform.position = netBone2Start;
				}
				else
				{
					botau = netBone1Start;
			  		botau.y -= 0.45f;
			  		playerOPC.cg.netBone2.transform.position = botau;
					testHitNPC("net");
				}
				
				netdangley++;
				netStarts--;
		
			// After a catch the swing is frozen halfway until holdNetCaught passes; it then
			// resumes, emits 8 particles at the net's hit point, and clears the capture flags.
			if(holdNetCaught > 0.0f)		
			{				
					if(holdNetCaught > Time.time)
					{
						playerOPC.cg.GetComponent<Animation>()["swingnet"].normalizedTime=0.5f;
						playerOPC.cg.GetComponent<Animation>()["swingnet"].speed=0.01f;
					}
					else
					{
						holdNetCaught = 0.0f;
						playerOPC.cg.GetComponent<Animation>()["swingnet"].speed=1.0f;
						netParticles.transform.position = playerOPC.cg.netHitPoint.transform.position;
						netParticles.gameObject.SetActive(true);
						netParticles.Clear();
						netParticles.Emit(8);
						capturedSomething = false;
						netCaughtInAir = false;
					}
			}			
		
				testButterflySwipe();
	}
	
	/// <summary>
	/// The clip frame is time × frameRate; a catch needs frames strictly between 12 and 16, frames
	/// not going back since the last call, no catch yet, and distance under netCaptureArea +
	/// netLevel + 1 (area 2 with level 1 gives 4).
	/// </summary>
	public bool netCaptureInAir(Vector3 pos,AllInsectControl.InsectType it)
	{
		if(swingnetanimation == null)
			return false;
		
		float f = swingnetanimation.time * swingnetanimation.clip.frameRate;
	
		if(Vector3.Distance(playerOPC.cg.netHitPoint.transform.position,pos) < 

			netCaptureArea + (netLevel + 1)
			
			&& (f > 12 && f < 16) && f >= pf && !capturedSomething)
		{
				// Each in-range hit shrinks the area by 0.3 while it is above 1.5, even when the
				// inventory is full.
				if(netCaptureArea > 1.5f)
					netCaptureArea-=0.3f;
			pf = f;
			// Insect types numbered 56 or more skip the inventory-full check.
			if((int)it >= 56 || !hudcontrol.isInventoryFull(true))
			{
				// The one-second hold drives the halfway freeze in doNetLogic.
				holdNetCaught = Time.time + 1.0f;
				capturedSomething = true;
				netCaughtInAir = true;
				
				if(childAdopted)
				{
					adoptedChild.GetComponent<NPCControl>().advanceChildLearning(1);
				}
				swrve.sendCustomEvent("VT.ECONOMY.USE_TOOL", "itemId", "Net");
				return true;
			}
		}
		// pf is updated on every call, hit or not, so the frame check compares with the latest
		// call.
		pf = f;
		return false;
		
	}
	
	/// <summary>
	/// Ground version of the capture: frames strictly between 16 and 22, same radius, and
	/// netCaughtInAir is left unset.
	/// </summary>
	public bool netCaptureOnGround(Vector3 pos,AllInsectControl.InsectType it)
	{
		if(swingnetanimation == null)
			return false;
		
		float f = swingnetanimation.time * swingnetanimation.clip.frameRate;
	
		if(Vector3.Distance(playerOPC.cg.netHitPoint.transform.position,pos) < 

			netCaptureArea + netLevel+1

			&& (f > 16 && f < 22) && f >= pf && !capturedSomething)
		{
				Debug.Log ("VT: net capture area = "+netCaptureArea);
				if(netCaptureArea > 1.5f)
					netCaptureArea-=0.3f;
				
			pf = f;
			if((int)it >= 56 || !hudcontrol.isInventoryFull(true))
			{
				holdNetCaught = Time.time + 1.0f;
				capturedSomething = true;
				swrve.sendCustomEvent("VT.ECONOMY.USE_TOOL", "itemId", "Net");
				
				if(childAdopted)
				{
					adoptedChild.GetComponent<NPCControl>().advanceChildLearning(1);
				}
				return true;
			}
		}
		pf = f;	
		return false;
	}
	
	/// <summary>
	/// True while the catch hold timer is still in the future.
	/// </summary>
	public bool netHoldActive()
	{
		if(holdNetCaught > Time.time)
			return true;
		else
			return false;
	}
	
	public bool childnetHoldActive()
	{
		if(childholdNetCaught > Time.time)
			return true;
		else
			return false;
	}
	
	/// <summary>
	/// Always returns false.
	/// </summary>
	public bool testClothesRemoval()
	{
		return false;
	}
	
	
	/// <summary>
	/// If a hole exists at digPoint it is selected for filling from phase 1; otherwise the player
	/// stops and digs, with the shovel sound 0.5 seconds later. Both paths clear digPending.
	/// </summary>
	public void initiateDigOrFill()
	{
		if(testHoleExistsAt(digPoint))
		{
			Debug.Log ("VT: Hole Exists Here!!!");
			playerHoleSelected = holes[holeExistsNumber];
			playerFillingHole = true;
			playerHoleFillingPhase = 1;
			playerHoleNumberSelected = holeExistsNumber;
			holeFilled = false;
			holeRemoved = false;
		}
		else
		{
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.DIG;
				
			AnimationState dig = playerOPC.cg.GetComponent<Animation>()["dig"];
			dig.speed = 1.0f;
	
			playerOPC.forceStop = true;
			playerOPC.speed = 0.0f;
			playerOPC.playershouldrun = false;
			
			playerOPC.noTurn = true;
			
			sfx.playSoundFXDelayed(SoundFXController.fx.SFX_SHOVEL_DIG,0.5f);
			disableGreenMarker();
		}
		
		digPending = false;
	}
}
