/*
 * Lets the player drag, rotate and confirm new town features or a player house on the map, and
 * demolish the nearest placed feature. It stores both kinds of item in parallel arrays that are
 * packed into character strings in PlayerPrefs. updateTownFeatures runs the interaction each time
 * it is called: createTownFeature or createTownHouse first spawns a preview and sets
 * placingFeature, while initDemolish sets demolishingFeature once getClosestTownFeature has chosen
 * closestFeatureID. Placed features go through addTownFeature and saveTownFeatures, and
 * restoreTownFeatures rebuilds them through restoreFeature. Houses live in 16-slot arrays indexed
 * by building plot, written by saveHouses and read by restoreHouses, which passes each used slot
 * to restoreHouse to start construction.
 */
using UnityEngine;
using System.Linq;
using System;
//
//  TownFeatureControl class.
//  Controls placing and storage of new town items on the main map.
//

public class TownFeatureControl : MonoBehaviour {

		public PlayerBehaviourScript pbs;
		public TownFeatureUI tfui;
		public GUITexture confirmButton;
		public GUITexture cancelButton;
		public GUITexture rotateButton;
		public Texture confirmPlacement;
		public Texture confirmDemolition;
		/// <summary>
		/// The preview object being placed; restoreFeature also reuses it as a working reference
		/// while rebuilding saved features.
		/// </summary>
		private GameObject featureToPlace;
		public bool placingFeature;
		public bool demolishingFeature;
		public float mapxpos;
		public float mapzpos;
		/// <summary>
		/// Screen scale factors set in Start against a 1024x600 layout; touchyadj sizes the top
		/// band of the screen where presses never move the feature.
		/// </summary>
		private float touchyadj;
		private float xoff;
		private float yoff;
		private bool mousedown;
		/// <summary>
		/// Where the current press began; a press that moves no more than 16 pixels from here
		/// counts as a tap, not a drag.
		/// </summary>
		private Vector3 touchStart;
		private Vector3 touchContinue;
		private Vector3 touchDiff;
		private bool positioningFeature;
		/// <summary>
		/// Quarter turns from 0 to 3 applied to the preview; saved with each feature and multiplied
		/// by 90 degrees on restore.
		/// </summary>
		private int featureRotation;
		/// <summary>
		/// Time.time after which a confirmed house hands the camera back to the player; 0 means no
		/// pause is running.
		/// </summary>
		private float pauseOnPlayerHouse;
		/// <summary>
		/// Whether the preview sits on a valid spot; it gates the confirm tap, rotation and the
		/// return of the buttons on release.
		/// </summary>
		private bool placeable;
		private bool isHouse;
		private ParticleSystem ps;
		/// <summary>
		/// Cache of each material's original shader and colour, in renderer-then-material order, so
		/// restoreFeatureColor can put them back; it has room for 32 materials.
		/// </summary>
		private MeshRenderer[] objectmeshes;
		private Shader[] shaders = new Shader[32];
		private Color[] colors = new Color[32];
		private int totShaders;

		private Vector3 currentTownFeaturePos = Vector3.zero;
		/// <summary>
		/// Parallel arrays for placed features; only the first totNewTownFeatures entries are live,
		/// and removeTownFeature keeps them packed.
		/// </summary>
		private GameObject[] townFeatures = new GameObject[MAXTOWNFEATURES];
		public int[] newTownFeatures = new int[MAXTOWNFEATURES];
		private Vector3[] newTownFeaturePos = new Vector3[MAXTOWNFEATURES];
		private int[] newTownFeatureRot = new int[MAXTOWNFEATURES];
		/// <summary>
		/// Set by getClosestTownFeature and used by initDemolish and by the demolition confirm, so
		/// it must be found first.
		/// </summary>
		private int closestFeatureID = -1;

		public int featureID = -1;
		public GameObject[] houses = new GameObject[16];
		private int buildingPlotSelected = -1;
		/// <summary>
		/// 99 marks an empty house slot: restoreHouses does not rebuild such a slot and removeHouse
		/// writes 99 back.
		/// </summary>
		private int[] housesID = new int[] {99,99,99,99,99,99,99,99,99,99,99,99,99,99,99,99};
		/// <summary>
		/// House arrays are indexed by building plot number, since addNewHouse writes slot
		/// plotNumber; housesT holds the time stamp saved with each house.
		/// </summary>
		private int[] housesPlot = new int[16];
		private int[] housesX = new int[16];
		private int[] housesZ = new int[16];
		private long[] housesT = new long[16];
		public int[] housesWall = new int[16];
		public int[] housesRoof = new int[16];
		public int[] housesWindows = new int[16];
		public int[] housesExtra = new int[16];
		public int[] housesColor = new int[16];
		public int[] housesOwner = new int[16];
		public int[] housesForSale = new int[16];
		private static int MAXTOWNFEATURES = 2048;
		
		/// <summary>
		/// playerHouse and playerHousePlot use -1 for no house.
		/// </summary>
		private int playerHouse = -1;
		private int playerHousePlot = -1;
		private int playerHouseInform = -1;

		/// <summary>
		/// Random style chosen by createTownHouse and handed to addNewHouse when the house is
		/// confirmed.
		/// </summary>
		private int newHouseWall;
		private int newHouseRoof;
		private int newHouseWindows;
		private int newHouseExtra;
		private int newHouseColor;

		private float flash;
		private bool normColor;
		private int currentTownFeature;
		private int totNewTownFeatures;
		private int totalNewHouses;

		// Use this for initialization
		void Start () {

			// Example: at 1920x1080, xoff is 1.875 and both yoff and touchyadj are 1.8.
			touchyadj = Screen.height / 600f;
			xoff = Screen.width / 1024f;
		    yoff = Screen.height / 600f;
		}
	
		// Update is called once per frame
		void Update () {

		// Nothing runs until the player script reports ready, since its town and house references
		// are used below.
		if(!pbs.ready) {
			return;
		}

		// Every frame mirrors housesForSale onto the for-sale sign of each built house, so the
		// flag alone decides whether the sign shows.
		for(int f = 0; f < houses.Length; f++) {
			if(houses[f] == null) {
				continue;
			}

		    HouseControl hc = houses[f].GetComponent<HouseControl>();
			if(hc != null) {
				if(housesForSale[f] > 0) {
					hc.forSaleSign.SetActive(true);
				}
				else {
					hc.forSaleSign.SetActive(false);
				}
			}

		}
	}


	public void checkVacantHouses() {
	}

	/// <summary>
	/// Its owner must call it every frame while placing or demolishing; outside those two modes it
	/// returns at once.
	/// </summary>
	public void updateTownFeatures() {

		if(!placingFeature && !demolishingFeature)
			return;

		// Buttons stack from two thirds down the screen: at height 600 with yoff 1, by is 400,
		// rotate sits at 326 and cancel at 252.
		float by = Screen.height - Screen.height/3;

		confirmButton.pixelInset = new Rect(64f,by,180f * xoff, 96f * yoff);
		rotateButton.pixelInset = new Rect(64f + 58f * xoff,by - 74f * yoff, 64f * xoff, 64f * yoff);
		cancelButton.pixelInset = new Rect(64f + 26f * xoff,by - 148f * yoff,128f * xoff, 64f * yoff);
		cancelButton.enabled = true;
		cancelButton.gameObject.SetActive(true);

		// During a pinch zoom no taps or drags are handled, so the zoom gesture is not read as
		// placement.
		if(pbs.pinchzoom) {
			return;
		}

		// Demolition path: tint the chosen feature, then confirm removes the entry at
		// closestFeatureID and cancel puts its materials back.
		if(demolishingFeature) {
			setFeatureColor(false);
			if(pbs.hudcontrol.testIconTapped(confirmButton, 32f)) {
				removeTownFeature(closestFeatureID);
				endDemolish();
			}
			else if(pbs.hudcontrol.testIconTapped(cancelButton, 32f)) {
				cancelDemolish();
			}
			return;
		}
		
		// After a house is confirmed, input is frozen for 2 seconds, then placing ends and the
		// camera moves back to the player.
		if(pauseOnPlayerHouse > 0f) {
			if(pauseOnPlayerHouse < Time.time) {
				placingFeature = false;
				pbs.makeCameraMoveToPlayer();
				pauseOnPlayerHouse = 0f;
			}
			
			return;
		}
		
		// Confirm needs a valid spot, a mouse release, no open UI and a tap within 8 pixels of the
		// confirm icon.
		if(placeable && Input.GetMouseButtonUp(0) && !pbs.hudcontrol.uiIsActive() && pbs.hudcontrol.testIconTapped(confirmButton, 8f)) {
			
			Debug.Log ("icon tapped");
			setFeatureColorNormal();
			
			// take away the menu buttons
			confirmButton.enabled = false;
			rotateButton.enabled = false;
			cancelButton.enabled = false;
			pbs.hudcontrol.hudIsActive = true;
			pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
			pbs.hudcontrol.setLastMessageOffTime(1f);
			
			// is it a house?
			if(isHouse) {
				// The house preview is removed; startConstruction on the plot builds the real
				// house, using the same start time that is stored under "PHR".
				Destroy(featureToPlace);
				// The slot written is buildingPlotSelected, chosen earlier by
				// setHouseInNearestPlot; -1 is passed as the owner value.
				addNewHouse(buildingPlotSelected, featureID, newHouseWall, newHouseRoof, newHouseWindows, newHouseExtra, -1);
				saveHouses();
				pauseOnPlayerHouse = Time.time + 2f;
				playerHouse = buildingPlotSelected;
				pbs.generatedTown.buildingPlots[buildingPlotSelected].GetComponent<BuildingPlotControl>().isPlayerPlot = true;
				PreviewLabs.PlayerPrefs.SetLong("PHR", pbs.systemTime - 86400l + 600);
				
				pbs.tutorialControl.setTutorialPoint(35);
				
				pbs.swrve.sendCustomEvent("VT.BUILDING.START_BUILD", "days", pbs.getTotalDaysPlayed());

				// start the building of the house
				pbs.generatedTown.buildingPlots[buildingPlotSelected].GetComponent<BuildingPlotControl>().startConstruction(playerHouse, featureID, pbs.systemTime - 86400l + 600l, false);
				pbs.hudcontrol.removeObject(HUDControl.UIObjectID.DEED);
				// Stored as plot plus 1 so that restoreHouses can subtract 1, turning a stored 0
				// into -1, no house.
				PreviewLabs.PlayerPrefs.SetInt("Player House", buildingPlotSelected + 1);
				playerHousePlot = buildingPlotSelected;
				pbs.mrsMottershead.setActionComplete(MrsMottersheadControl.playerRequiredActions.PLACEHOUSE);
				pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_CONSTRUCTION, pbs.generatedTown.buildingPlots[buildingPlotSelected].transform.position, 1f);
				PreviewLabs.PlayerPrefs.SetInt("FirstConstruction",1);
				pbs.setupLocalNotification(600, "Your new house is complete!");
				
				if(!pbs.mrsMottershead.tutorialOn) {
					// if the tutorial is not on....
					pbs.hudcontrol.showMessage(pbs.dialogControl.dt.newHouseReady,8f, false);
				}

				pbs.bigSaveAll();
			}
			else {
				// add the new town feature
				addTownFeature();
				// save town features
				saveTownFeatures();
				// update the benches array
				pbs.generatedTown.benches = GameObject.FindGameObjectsWithTag("Bench");
				// start camera cutscene
				pbs.initCutscene(4, featureToPlace, pbs.dialogControl.dt.newFeature, 10f);
	        	// The preview is not destroyed here: addTownFeature kept it as the placed feature
	        	// and initCutscene receives it.
	        	placingFeature = false;
				
				// update the collision array
				pbs.collisionObjects = (Collider[])FindObjectsOfType(typeof(Collider));
				pbs.swrve.sendCustomEvent("VT.ECONOMY.USE_UPGRADE", "itemId", tfui.getFeatureName(currentTownFeature));

			}


		}
		else if( Input.GetMouseButtonUp(0) && !pbs.hudcontrol.uiIsActive() && placingFeature && pbs.hudcontrol.testMouseOverIcon(cancelButton)) {
			
				Debug.Log ("icon2 tapped");
				// Cancelling drops the preview and frees its HUD icon through destroyFeature.
				destroyFeature();
				pbs.hudcontrol.hudIsActive = true;

		}
		else if(!pbs.hudcontrol.testMouseOverIcon(confirmButton)) {
			// is the player just holding the mouse down?
		    if(Input.GetMouseButtonDown(0) && !mousedown) {
		        // Records where the press started; the mousedown flag stops later frames from
		        // moving this start point.
		        touchStart = Input.mousePosition;
		        touchDiff = Input.mousePosition;
				mousedown = true;
		    }
			
			// Move the feature
		    if(Input.GetMouseButton(0)) {
				touchContinue = Input.mousePosition;
				// A drag begins once the pointer moves more than 16 pixels and lasts until
				// release; presses that start in the top band or in the HUD area at the lower left
				// never move the feature.
				if(Vector2.Distance(touchStart,touchContinue) > 16f || positioningFeature) {
					if(touchStart.y > Screen.height - 60f * touchyadj) {
						
					} else if(touchStart.y < pbs.hudcontrol.getUIYpos() && touchStart.x < pbs.hudcontrol.getUIWidth()) {
						
					}
					else {
						positioningFeature = true;
						// deactivate menu buttons
						confirmButton.enabled = false;
						rotateButton.enabled = false;
					}
				}
		    }
			
			// Release functions
		    if(Input.GetMouseButtonUp(0)) {
				if(touchStart.y > Screen.height - 60f * touchyadj) {

				}
				else if(touchStart.y < pbs.hudcontrol.getUIYpos() && touchStart.x < pbs.hudcontrol.getUIWidth()) {
					
				}
				else {
					// A release that never became a drag is a tap that turns a non-house feature
					// 90 degrees; the &= 3 wraps the count, so a tap at 3 gives 0.
					if(!positioningFeature && !isHouse && placeable) {
						Debug.Log("Rotate feature");
						// rotate 90d each time the player releases
						Quaternion newRot = featureToPlace.transform.rotation;
						Vector3 euler = newRot.eulerAngles;
						euler.y += 90f;
						featureRotation++;
						featureRotation &= 3;
						newRot.eulerAngles = euler;
						featureToPlace.transform.rotation = newRot;
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SWAP);
					}
				}
				
				positioningFeature = false;
				mousedown = false;
				
				// On release the buttons return only over a valid spot, and a house is snapped to
				// the nearest free plot at this point.
				if(placeable) {
					confirmButton.enabled = true;
					if(!isHouse) {
						rotateButton.enabled = true;
					}
					else {
						setHouseInNearestPlot();
					}
			        cancelButton.enabled = true;
				}
		    }
			
			// positionFeature runs on every call while dragging, so the preview follows the
			// pointer.
			if(positioningFeature) {
		        positionFeature();
		    }
			
			// make the camera follow the house
			if(isHouse && placeable && featureToPlace != null) {
				
				pbs.cameraFocus.x = Mathf.Lerp(pbs.cameraFocus.x, featureToPlace.transform.position.x, 0.1f);
				pbs.cameraFocus.z = Mathf.Lerp(pbs.cameraFocus.z, featureToPlace.transform.position.z, 0.1f);
				
			}
			
			// While idle over a valid spot the hint is shown again on each call; 600 seconds keeps
			// it up until another message replaces it.
			if(placeable && !positioningFeature) {
				if(isHouse) {
					pbs.hudcontrol.showMessage(pbs.dialogControl.dt.dragHouse, 600f, false);
				}
				else {
					pbs.hudcontrol.showMessage("Placing New Feature.",600f, false);
				}
			}
			
		}
	}

	private void positionFeature() {

		// The plane's normal points up and passes through a point with y of 0, so it is the ground
		// plane y = 0 that the pointer ray hits.
		Vector3 pn = new Vector3(0f,1f,0f);
		Vector3 pv = new Vector3(0f,0f,1000f);
		Vector3 tp = Input.mousePosition;
		Ray ray = pbs.maincamera.ScreenPointToRay(tp);

		// Create a plane to test for ray collision with
		Plane plane = new Plane(pn,pv);
		float enter;

		Vector3 l = pbs.maincamera.transform.TransformDirection(Vector3.forward);
		l.y = 0;
		l = l.normalized;


		plane.Raycast(ray, out enter);
		Vector3 raycast = ray.GetPoint(enter);
		// With the button not held, as on the first call from the create methods, the preview's
		// own position is snapped instead of the ray hit.
		if(!Input.GetMouseButton(0)) {
			raycast = featureToPlace.transform.position;
		}
		
		raycast.y = featureToPlace.transform.position.y;

		// Height is kept from the preview before snapping, so the feature never sinks to the
		// plane.
		raycast = pbs.getGridPos(raycast);

		// Clamps to the map rectangle, x from -250 to 250 and z from -214 to 196; a hit at x 260
		// becomes 250.
		if(raycast.x < -250f) {
			raycast.x = -250f;
		}
		if(raycast.x > 250f) {
			raycast.x = 250f;
		}
		if(raycast.z > 196f) {
			raycast.z = 196f;
		}
		if(raycast.z < -214f) {
			raycast.z = -214f;
		}

		// check to see if the new feature will block off any areas of the town
		// if so, don't move it
		if(!isHouse) {

			// Near the map edges a non-house feature moves only if getFreeArea accepts its
			// collider bounds recentred on the new spot; otherwise the early return leaves
			// position, placeable and the buttons unchanged.
			if(raycast.x < -244f || raycast.x > 230f || raycast.z < -200f || raycast.z > 180f) {

				Bounds b = featureToPlace.GetComponent<Collider>().bounds;
				Vector3 p = b.center;
				p.x = raycast.x;
				p.z = raycast.z;
				b.center = p;
				if(!pbs.playerOPC.getFreeArea(b)) {
					return;
				}
			}
		}



		
		featureToPlace.transform.position = raycast;
		currentTownFeaturePos = raycast;
		// cameraFocus moves 10 percent of the remaining distance per call, easing toward the
		// feature.
		pbs.cameraFocus.x = Mathf.Lerp(pbs.cameraFocus.x, raycast.x, 0.1f);
		pbs.cameraFocus.z = Mathf.Lerp(pbs.cameraFocus.z, raycast.z, 0.1f);

		// A house is valid only while testCollisionOutsidePlot is false; other features fail on a
		// landmark collision, or on the northern lands while bridgeIsFixed is false.
		if(isHouse) {
			if(pbs.testCollisionOutsidePlot(featureToPlace)) {
				setFeatureColor(false);
				placeable = false;
				confirmButton.enabled = false;
				rotateButton.enabled = false; // houses have a fixed rotation
			}
			else {
				setFeatureColor(true);
				placeable = true;
				confirmButton.enabled = true;
				rotateButton.enabled = false; // houses have a fixed rotation
				cancelButton.enabled = true;
			}			
		} else if(pbs.testLandmarkCollision(featureToPlace) || (!pbs.bridgeIsFixed && pbs.testTapOnNorthernLands(featureToPlace.transform.position))) {
			placeable = false;
			confirmButton.enabled = false;
			rotateButton.enabled = false;
			setFeatureColor(false);
		}
		else {
			placeable = true;
			confirmButton.enabled = true;
			rotateButton.enabled = true;
			cancelButton.enabled = true;
			setFeatureColor(true);
		}
		
		// lock the map camera to this position.
		pbs.dragMap = true;

	}

	/// <summary>
	/// Spawns a copy of tfui.features[fnum] on layer 0 with its children, at the original scale and
	/// zero rotation, and stops its particles until it is placed.
	/// </summary>
	public void createTownFeature(int fnum) {

		confirmButton.texture = confirmPlacement;
		currentTownFeature = fnum;
		isHouse = false;
		GameObject go = (GameObject)Instantiate(tfui.features[fnum]);
		go.SetActive(true);
		go.layer = 0;
		Transform[] objects = go.GetComponentsInChildren<Transform>();
		for(int i = 0; i < objects.Length; i++) {
			objects[i].gameObject.layer = 0;
		}
		go.transform.localScale = tfui.getFeatureOriginalScale(fnum);
		
		featureToPlace = go;
		Quaternion newRot = featureToPlace.transform.rotation;
		Vector3 euler = newRot.eulerAngles;
		euler.y = 0;
		newRot.eulerAngles = euler;
		featureToPlace.transform.rotation = newRot;
		featureRotation = 0;

		ps = null;
		
		ps = featureToPlace.GetComponentInChildren<ParticleSystem>();
		       if (ps != null) {
	            ps.Stop();
	        }   
		// Must run before setFeatureColor, which swaps every shader, so the original shaders and
		// colours are saved first.
		getObjectMeshes(featureToPlace);

		placingFeature = true;
		featureID = fnum;
		
		// move to front of camera view
		Vector3 newPos = pbs.cameraFocus;
		// Starts 10 units toward -z from the camera focus; positionFeature then snaps and
		// validates that spot.
		newPos.z -= 10;
		newPos.y = go.transform.position.y;
		go.transform.position = newPos;
		setFeatureColor(true);
		positioningFeature = true;
		positionFeature();
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
	}

	/// <summary>
	/// Writes one cache entry per material and counts them in totShaders; materials without _Color
	/// leave that colour slot as it was.
	/// </summary>
	private void getObjectMeshes(GameObject g) {
		objectmeshes = g.GetComponentsInChildren<MeshRenderer>();
		totShaders = 0;
		for(int i = 0; i < objectmeshes.Length; i++) {
			for(int j = 0; j < objectmeshes[i].materials.Length; j++) {
				shaders[totShaders] = objectmeshes[i].materials[j].shader;
				if(objectmeshes[i].materials[j].HasProperty("_Color")) {
					colors[totShaders] = objectmeshes[i].materials[j].color;
				}
				else {
				}
				totShaders++;
			}
		}
	}
	/// <summary>
	/// Ends placement and frees the selected icon: DEED for a house, SCROLL otherwise, keyed by
	/// featureID.
	/// </summary>
	public void destroyFeature() {
		Destroy(featureToPlace);
		placingFeature = false;
		confirmButton.enabled = false;
		rotateButton.enabled = false;
		cancelButton.enabled = false;
		pbs.hudcontrol.hudIsActive = true;
		pbs.hudcontrol.setLastMessageOffTime(1f);
		pbs.makeCameraMoveToPlayer();
		
		if(isHouse) {
			pbs.hudcontrol.disableSelectedIcon(HUDControl.UIObjectID.DEED, featureID, 0);
		}
		else {
			pbs.hudcontrol.disableSelectedIcon(HUDControl.UIObjectID.SCROLL, featureID, 0);
		}
	}

	public void createTownHouse(int fnum) {

		Debug.Log("Create Town House " + fnum);
		
		isHouse = true;
		GameObject go = (GameObject)Instantiate(tfui.houses[fnum]);
		go.SetActive(true);
		// (int)(Random.value * 5) gives a style from 0 to 4, and 5 only when value is exactly 1.
		newHouseWall = (int)(UnityEngine.Random.value * 5);
		newHouseRoof = (int)(UnityEngine.Random.value * 5);
		newHouseWindows = (int)(UnityEngine.Random.value * 5);
		newHouseExtra = -1;
		newHouseColor = 0;
		go.GetComponent<HouseControl>().initHouseStyle((HouseControl.houseStyles)newHouseWall, (HouseControl.houseStyles)newHouseRoof,(HouseControl.houseStyles)newHouseWindows, newHouseColor, newHouseExtra);
		go.layer = 0;
		Transform[] objects = go.GetComponentsInChildren<Transform>();
		for(int i = 0; i < objects.Length; i++) {
			objects[i].gameObject.layer = 0;
		}
		currentTownFeature = fnum;
		featureToPlace = go;

		// Caches materials the same way getObjectMeshes does, for the later colour restore.
		objectmeshes = featureToPlace.GetComponentsInChildren<MeshRenderer>();
		totShaders = 0;
		for(int i = 0; i < objectmeshes.Length; i++) {
			for(int j = 0; j < objectmeshes[i].materials.Length; j++) {
				shaders[totShaders] = objectmeshes[i].materials[j].shader;
				if(objectmeshes[i].materials[j].HasProperty("_Color")) {
					colors[totShaders] = objectmeshes[i].materials[j].color;
				}
				totShaders++;
			}
		}
		
		Quaternion newRot = featureToPlace.transform.rotation;
		Vector3 euler = newRot.eulerAngles;
		// Houses always face 180 degrees; the rotate button stays off for them.
		euler.y = 180f;
		newRot.eulerAngles = euler;
		featureToPlace.transform.rotation = newRot;

		objectmeshes = featureToPlace.GetComponentsInChildren<MeshRenderer>();
		totShaders = 0;
		
		placingFeature = true;
		featureID = fnum;

		// move to front of camera view
		Vector3 newPos = pbs.cameraFocus;
		newPos.y = go.transform.position.y;
		go.transform.position = newPos;
		
		Vector3 newscale = go.transform.localScale;
		
		setFeatureColor(true);
		// Snaps the new house into the nearest free plot so that its first validity check is
		// already made on a plot.
		setHouseInNearestPlot();
		positionFeature();
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
	}


	/// <summary>
	/// Moves every material to the transparent shader; only houses are tinted, white when normColor
	/// is set, green when ok and red otherwise. The message depends on the mode and is sent once
	/// per material, with the same text each time.
	/// </summary>
	private void setFeatureColor(bool ok) {

		for(int i = 0; i < objectmeshes.Length; i++) {
			for(int j = 0; j < objectmeshes[i].materials.Length; j++) {
				objectmeshes[i].materials[j].shader = Shader.Find("DT Shaders/DiffTransparent");
				if(Time.time > flash) {
					flash = Time.time + 0.5f;
				}
				if(normColor) {
					if(isHouse) {
						objectmeshes[i].materials[j].color = new Color(1,1,1,1);
					}
				}
				else if(ok) {
					if(isHouse) {
						objectmeshes[i].materials[j].color = new Color(0,1,0,1);
					}
					// alert the player the it's a good place
					pbs.hudcontrol.showMessage(pbs.dialogControl.dt.goodPlace, 600f, false);
				}
				else {
					if(isHouse) {
						objectmeshes[i].materials[j].color = new Color(1,0,0,1);
					}
					if(demolishingFeature) {
						pbs.hudcontrol.showMessage(pbs.dialogControl.dt.demolishIt, 600f, false);
					}
					else if(isHouse) {
						pbs.hudcontrol.showMessage(pbs.dialogControl.dt.needPlot, 600f, false);
					}
					else {
						pbs.hudcontrol.showMessage(pbs.dialogControl.dt.cannotPlace, 600f, false);
					}
				}
			}
		}
	}
	/// <summary>
	/// Walks the materials in the cached order with its own counter, putting back shader and
	/// colour; slots with no cached shader are skipped. The preview must have the same material
	/// count as when it was cached.
	/// </summary>
	private void restoreFeatureColor() {

		int t = 0;
		if(objectmeshes == null) {
			return;
		}
		for(int i = 0; i < objectmeshes.Length; i++) {
			for(int j = 0; j < objectmeshes[i].materials.Length; j++) {
				if(shaders[t] != null) {
					objectmeshes[i].materials[j].shader = shaders[t];
					objectmeshes[i].materials[j].color = colors[t];
				}
				t++;
			}
		}
		
	}
	
	/// <summary>
	/// Finishes a placed non-house feature: restores its materials, passes its collider bounds to
	/// updateAllGraphs with false, starts its particles and removes its SCROLL icon. Houses return
	/// early and keep their tint.
	/// </summary>
	private void setFeatureColorNormal()
	{
		
		int t = 0;
		
		if(isHouse) return; // houses do not stay with a normal shader
	
		restoreFeatureColor();
		
		Bounds fb = featureToPlace.GetComponent<Collider>().bounds;
		pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(
			fb.center, fb.size, false, 1
			);
		
		ParticleSystem fps = featureToPlace.GetComponentInChildren<ParticleSystem>();
		       if (fps != null) {
	            fps.Play();
	        }   
		
		pbs.hudcontrol.removeObjectID(HUDControl.UIObjectID.SCROLL, featureID);
		
	}

	public string getFeatureName(int type) {
		return (tfui.getFeatureName(type));
	}

	public int getTotTownFeatures() {
	    return totNewTownFeatures;
	}

	/// <summary>
	/// Returns the distance, not the index, cut to an int, and sets closestFeatureID as a side
	/// effect. Only features nearer than 1000 count: with distances 12.7 and 40 it returns 12 and
	/// picks the first; with none it returns 1000 and leaves closestFeatureID as it was.
	/// </summary>
	public int getClosestTownFeature() {
		int i;
		float dist = 1000;
		int res = -1;
	    for(i = 0; i < totNewTownFeatures; i++) {
	        if(Vector3.Distance(newTownFeaturePos[i], pbs.player.transform.position) < dist) {
	            dist = Vector3.Distance(newTownFeaturePos[i], pbs.player.transform.position);
	            res = i;
	            closestFeatureID = i;
	        }
	    }

	    return (int)dist;
	}

	/// <summary>
	/// Caches the materials of townFeatures[closestFeatureID], so getClosestTownFeature must have
	/// found a feature before this call.
	/// </summary>
	public void initDemolish() {
	    demolishingFeature = true;
	    confirmButton.enabled = true;
	    rotateButton.enabled = false;
	    cancelButton.enabled = true;
		confirmButton.texture = confirmDemolition;

		getObjectMeshes(townFeatures[closestFeatureID]);
	}

	/// <summary>
	/// Puts back the cached feature's materials; unlike endDemolish it only deselects the
	/// DEMOLITION icon instead of removing it.
	/// </summary>
	public void cancelDemolish() {
		restoreFeatureColor();
	    demolishingFeature = false;
	    confirmButton.enabled = false;
	    rotateButton.enabled = false;
	    cancelButton.enabled = false;
		pbs.hudcontrol.showMessage(" ", -1, false);
		pbs.hudcontrol.disableSelectedIcon(HUDControl.UIObjectID.DEMOLITION, 0, 0);
	    pbs.hudcontrol.hudIsActive = true;
	}

	private void endDemolish() {
	    demolishingFeature = false;
	    confirmButton.enabled = false;
	    rotateButton.enabled = false;
	    cancelButton.enabled = false;
		pbs.hudcontrol.showMessage(" ", -1, false);
		pbs.hudcontrol.removeObjectSelected(HUDControl.UIObjectID.DEMOLITION, 0);
	    pbs.hudcontrol.hudIsActive = true;
	}


    /// <summary>
    /// Passes the feature's collider bounds, 1 unit wider in x and z, to updateAllGraphs with true
    /// before destroying it. Later entries then shift down one: removing index 1 of 4 moves entries
    /// 2 and 3 into 1 and 2, leaving 3. The new list is saved at once.
    /// </summary>
    private void removeTownFeature(int f) {

        int i;

		Bounds b = townFeatures[f].GetComponent<Collider>().bounds;
		Vector3 c = b.size;
		c.x += 1.0f;
		c.z += 1.0f;
		pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(
			b.center, c, true, 1
			);
        // destroy!
        Destroy(townFeatures[f]);
        for(i = f; i < totNewTownFeatures - 1; i++) {
            townFeatures[i] = townFeatures[i + 1];
            newTownFeatures[i] = newTownFeatures[i + 1];
            newTownFeatureRot[i] = newTownFeatureRot[i + 1];
            newTownFeaturePos[i] = newTownFeaturePos[i + 1];
        }
        totNewTownFeatures--;
		
		saveTownFeatures();
    }

    /// <summary>
    /// Appends at index totNewTownFeatures, so the preview object itself becomes the stored
    /// feature. Then the first NPC whose featureRequest matches and whose featureRequestMade is 1
    /// is moved to 2; the loop stops at one NPC.
    /// </summary>
    private void addTownFeature() {
        // add the newTownFeatures to the scene
        townFeatures[totNewTownFeatures] = featureToPlace;
        newTownFeatures[totNewTownFeatures] = currentTownFeature;
        newTownFeatureRot[totNewTownFeatures] = featureRotation;
        newTownFeaturePos[totNewTownFeatures] = currentTownFeaturePos;
        totNewTownFeatures++;
		// maybe this townFeatures is for one of my requests!
		for(int i = 0; i < pbs.totalNPCs; i++) {
			NPCControl npc = pbs.otherCharacters[i].GetComponent<NPCControl>();
			if(npc.featureRequest == currentTownFeature && npc.featureRequestMade == 1) {
				npc.featureRequestMade = 2;	// feature built, so close out the request
				break;
			}
		}
    }

	
	// save the newTownFeatures positions to a character string
	public void saveTownFeatures() {
		// Four chars per feature: type + 1, encoded x, encoded z and rotation + 1; the offsets
		// keep values above '\0', which marks the end. The whole 4096-char array becomes the
		// string, trailing zeros included, so it has room for 1023 entries.
		int t = 0;
		int c = -1;
		
		int i;
		string s;
		char[] saver = new char[4096];
		for(i = 0; i < totNewTownFeatures;i++) {
			saver[t] = (char)(newTownFeatures[i] + 1);
			// The sign goes in the low bit: x of -6 becomes 6 + 1, then 8 after the increment, and
			// x of 6 becomes 7. Restore subtracts 1 and treats an odd value as negative, giving -6
			// and 6. The round trip holds for even whole coordinates; the ushort cast drops
			// fractions.
			if(newTownFeaturePos[i].x < 0) {
				saver[t+1] = (char)(ushort)((-newTownFeaturePos[i].x) + 1);
			} else {
				saver[t+1] = (char)(ushort)(newTownFeaturePos[i].x);
			}
			saver[t+1]++;
			if(newTownFeaturePos[i].z < 0) {
				saver[t+2] = (char)(ushort)((-newTownFeaturePos[i].z) + 1);
			} else {
				saver[t+2] = (char)(ushort)(newTownFeaturePos[i].z);
			}
			saver[t+2]++;
			saver[t+3] = (char)(newTownFeatureRot[i] + 1);
			t+=4;
		}
		saver[t] = '\0';
		saver[t+1] = '\0';
		s = new string(saver);
		
		PreviewLabs.PlayerPrefs.SetString("TownFeatures", s);
	}
	
	// restore town newTownFeatures from a previous save.
	public void restoreTownFeatures() {
		
		// Resets the count, then decodes four chars per entry until '\0' or the end of the string,
		// filling the arrays at the current count.
		int t = 0;
		int c = -1;
		int x;
		int z;
		int rot;
		int ftype;
		
		char[] restorer = new char[4096];

		totNewTownFeatures = 0;
		string restorestr = PreviewLabs.PlayerPrefs.GetString("TownFeatures");
		if(restorestr != null) {
			restorer = restorestr.ToCharArray();
			for(;t<restorer.Length && restorer[t] != '\0';t+=4) {
                ftype = restorer[t] - 1;
                x = restorer[t + 1] - 1;
                // Odd decoded values are negative: a stored 8 decodes to 7, odd, so it becomes -6.
                if((x & 1) == 1) { x--; x = -x; }
                z = restorer[t + 2] - 1;
                if((z & 1) == 1) { z--; z = -z; }
                rot = restorer[t + 3] - 1;
                
                newTownFeatures[totNewTownFeatures] = ftype;
                newTownFeatureRot[totNewTownFeatures] = rot;
                newTownFeaturePos[totNewTownFeatures] = new Vector3(x, 0f, z);
                // restoreFeature stores the object at totNewTownFeatures, so it is called before
                // the count goes up, keeping it in line with index i.
                restoreFeature(totNewTownFeatures);
                totNewTownFeatures++;
			}
		}
	}
	
		public int getTotalFeatures() {
			return (totNewTownFeatures);
		}
		
	    /// <summary>
	    /// Sums getFeatureCost over the placed features, divides by 10000 and caps at 2: costs of
	    /// 3000 and 9000 give 1.2, a total of 25000 gives 2, and a total of zero or less gives 0.
	    /// </summary>
	    public float getFeatureBeautyLevel() {
	        int i;
	        float totalCost = 0;
	        float overallBeauty = 0;
	        for(i = 0; i < totNewTownFeatures; i++) {
	            totalCost += pbs.townFeatureUI.getFeatureCost(newTownFeatures[i]);
	        }
	        if(totalCost <= 0) {
	            return 0;
	        }
	
	        overallBeauty = totalCost / 10000f;
	        if(overallBeauty > 2f) {
	            overallBeauty = 2f;
	        }
	
	        return overallBeauty;
	    }


		/// <summary>
		/// Rebuilds feature i from its saved type, position and rotation, with rot times 90 so that
		/// 3 gives 270 degrees. Its bounds go to updateAllGraphs with false, as on placement, and
		/// its particles play.
		/// </summary>
		private void restoreFeature(int i) {

			int t;
	        // Instantiate the feature from the town feature resources holder
	        GameObject go = (GameObject)Instantiate(tfui.features[newTownFeatures[i]]);
			go.SetActive(true);
			go.layer = 0;
			Transform[] objects = go.GetComponentsInChildren<Transform>();
			for(t = 0; t < objects.Length; t++) {
				objects[t].gameObject.layer = 0;
			}
			go.transform.localScale = tfui.getFeatureOriginalScale(newTownFeatures[i]);
			go.transform.position = newTownFeaturePos[i];
	        featureToPlace = go;
			Quaternion newRot = featureToPlace.transform.rotation;
			Vector3 euler = newRot.eulerAngles;
			euler.y = (newTownFeatureRot[i]) * 90;
			newRot.eulerAngles = euler;
			featureToPlace.transform.rotation = newRot;
			

			Bounds b = featureToPlace.GetComponent<Collider>().bounds;
		
			pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(
				b.center, b.size, false, 1
				);
				
			ps = null;
			
			ps = featureToPlace.GetComponentInChildren<ParticleSystem>();
		       if (ps != null) {
	            ps.Play();
	        }   
	        townFeatures[totNewTownFeatures] = go;

		}
	
		// find the building plot that is closest to the feature
	    private void setHouseInNearestPlot() {
	        int i;
	
	        float closestDist = 9999f;
	        int closestPlot = 0;
	        for(i = 0; i < pbs.generatedTown.buildingPlots.Length; i++) {
				if(pbs.generatedTown.buildingPlots[i].GetComponent<BuildingPlotControl>().constructionStartedTime > 0) {
					continue;   // don't consider if construction already started.
				}
	            if(Vector3.Distance(featureToPlace.transform.position, pbs.generatedTown.buildingPlots[i].transform.position) < closestDist) {
	                closestDist = Vector3.Distance(featureToPlace.transform.position, pbs.generatedTown.buildingPlots[i].transform.position);
	                closestPlot = i;
	            }
	        }
			
			Vector3 pos = pbs.generatedTown.buildingPlots[closestPlot].transform.position;
			pos.y = featureToPlace.transform.position.y;
			pos.x += 4f;
			pos.z += 16f;
			featureToPlace.transform.position = pos;
	        buildingPlotSelected = closestPlot;
			playerHouse = buildingPlotSelected;
	
		}

	    /// <summary>
	    /// A plotNumber of -1 draws random plots until one has houseRef -1 and is not the player's,
	    /// then claims it with houseID 0 and houseRef set to its index; a draw past the array end
	    /// returns null. The slot is filled without saving.
	    /// </summary>
	    public BuildingPlotControl addNewHouse(int plotNumber, int id, int wall, int roof, int windows, int extra, int isNPCHouse) {

            while(plotNumber == -1) {
                int ply = (int)(UnityEngine.Random.value * pbs.generatedTown.totalBuildingPlots);
                if(ply >= pbs.generatedTown.buildingPlots.Length) {
                    return null;
                }
                if(pbs.generatedTown.buildingPlots[ply].GetComponent<BuildingPlotControl>().houseRef == -1 && !pbs.generatedTown.buildingPlots[ply].GetComponent<BuildingPlotControl>().isPlayerPlot) {
                    plotNumber = ply;
					pbs.generatedTown.buildingPlots[ply].GetComponent<BuildingPlotControl>().houseID = 0;
                    pbs.generatedTown.buildingPlots[ply].GetComponent<BuildingPlotControl>().houseRef = ply;
                }
            }
            Debug.Log("Add new house " + plotNumber);
			housesID[plotNumber] = id;
			housesT[plotNumber] = pbs.systemTime;
			housesWall[plotNumber] = wall;
			housesRoof[plotNumber] = roof;
			housesWindows[plotNumber] = windows;
			housesExtra[plotNumber] = extra;
			housesPlot[plotNumber] = plotNumber;
			housesOwner[plotNumber] = isNPCHouse;
			housesForSale[plotNumber] = 0;
			
			return pbs.generatedTown.buildingPlots[plotNumber].GetComponent<BuildingPlotControl>();
	    }

		/// <summary>
		/// Giving a house an owner clears its for-sale flag, and the change is saved at once.
		/// </summary>
		public BuildingPlotControl setHouseOwner(int i, int npc) {
			housesOwner[i] = npc;
			housesForSale[i] = 0;
			saveHouses();

			return pbs.generatedTown.buildingPlots[i].GetComponent<BuildingPlotControl>();
		}

		/// <summary>
		/// Changes a slot's style and colour and saves; the house already in the scene is not
		/// restyled here.
		/// </summary>
		public void replaceHouseStyle(int i, int wall, int roof, int windows, int col, int extra) {

				housesWall[i] = wall;
				housesRoof[i] = roof;
				housesWindows[i] = windows;
				housesExtra[i] = extra;
				housesColor[i] = col;
				saveHouses();
		}

		// save the house style and the building plot it sits on.
	    public void saveHouses() {
        
	        // Each of the 16 slots writes 9 offset chars and then the decimal digits of housesT.
	        // Owner and extra get +10 so that -1 is stored as 9; the rest get +1. A zero time
	        // stamp is replaced by systemTime before writing.
	        int t = 0;
	        int c = -1;
			
	        int i;
	        string s;
	        char[] saver = new char[4096];
	        for (i = 0; i < 16; i++) {
	            saver[t] = (char)(housesID[i] + 1);
	            saver[t + 1] = (char)(housesPlot[i] + 1);
	            saver[t + 2] = (char)(housesOwner[i] + 10);
	            saver[t + 3] = (char)(housesWall[i] + 1); // must never be 0
	            saver[t + 4] = (char)(housesRoof[i] + 1);
	            saver[t + 5] = (char)(housesWindows[i] + 1);
	            saver[t + 6] = (char)(housesExtra[i] + 10);
	            saver[t + 7] = (char)(housesColor[i] + 1);
	            saver[t + 8] = (char)(housesForSale[i] + 1);
				if(housesT[i] == 0) {
					housesT[i] = pbs.systemTime;
				}
	            // restoreHouses reads exactly 11 time chars per entry, so entries line up only
	            // when each time string has 11 digits.
	            string numstring = "" + housesT[i];
	            char[] timer = numstring.ToCharArray();
	            int tm;
	            for (tm = 0; tm < timer.Length; tm++) {
	                saver[t + 9 + tm] = timer[tm];
	            }
	            t += 9 + tm;
				
	        }
	        saver[t] = '\0';
	        saver[t + 1] = '\0';
	        s = new string(saver);
	        PreviewLabs.PlayerPrefs.SetString("TownHouses", s);
	    }
	
		/// <summary>
		/// Sets the flag, shows the sign at once and saves; houses[i] must already hold a built
		/// house.
		/// </summary>
		public void setHouseForSale(int i) {
			housesForSale[i] = 1;
			HouseControl hc = houses[i].GetComponent<HouseControl>();
			if(hc != null) {
				hc.forSaleSign.SetActive(true);
			}
			saveHouses();
		}

	
		/// <summary>
		/// Loads the player plot, stored plus 1, and the "PHI" value, then decodes entries at fixed
		/// offsets, with the slot taken from the entry's order. It stops after 16 slots or at the
		/// string's end; slots with ID 99 are not rebuilt.
		/// </summary>
		public void restoreHouses() {
			int t = 0;
			int c = 0;
			int i;
			long tm = 0;
			
		    char[] restorer = new char[4096];
		
			totalNewHouses = 0;
			playerHousePlot = PreviewLabs.PlayerPrefs.GetInt("Player House");
			Debug.Log("playerhouseplot = " + playerHousePlot);
			playerHouseInform = PreviewLabs.PlayerPrefs.GetInt("PHI");
			playerHousePlot--;
			playerHouse = playerHousePlot;
			
			Debug.Log("Building Plots Length = " + pbs.generatedTown.buildingPlots.Length);
			string restorestr = PreviewLabs.PlayerPrefs.GetString("TownHouses");
			if(restorestr != null) {
				restorer = restorestr.ToCharArray();
				while(c < restorer.Length && totalNewHouses < housesID.Length) {
					tm = 0;
					int hid = restorer[c] - 1;
					housesID[totalNewHouses] = hid;
					housesPlot[totalNewHouses] = restorer[c+1] - 1;
					housesOwner[totalNewHouses] = restorer[c+2] - 10;
					housesWall[totalNewHouses] = restorer[c+3] - 1;
					housesRoof[totalNewHouses] = restorer[c+4] - 1;
					housesWindows[totalNewHouses] = restorer[c+5] - 1;
					housesExtra[totalNewHouses] = restorer[c+6] - 10;
					housesColor[totalNewHouses] = restorer[c+7] - 1;
					housesForSale[totalNewHouses] = restorer[c+8] - 1;
					string timer = "";
					for(i = 0; i < 11; i++) {
						timer += restorer[c + 9 + i];
					}
					long.TryParse(timer, out tm);
					housesT[totalNewHouses] = tm;
					if(housesID[totalNewHouses] != 99) {
						restoreHouse(totalNewHouses);
					}
					totalNewHouses++;
					// i is 11 after the time loop, so each entry moves c forward by 20 chars.
					c+= 9 + i;          // advance to next entry
				}
			}			
		}
		
		// start the construction of a saved house on its building plot
		public void restoreHouse(int i) {
			int t = 0;
			
	        Debug.Log("Restore Houses = " + housesID[i] + " " + housesX[i] + " " + housesZ[i]);

			Vector3 pos;

			// find the actual position of the building plot	
			pos = pbs.generatedTown.buildingPlots[housesPlot[i]].transform.position;
			t = 0;
			for(;t < pbs.generatedTown.buildingPlots.Length; t++) {
				if(Vector3.Distance(pbs.generatedTown.buildingPlots[t].transform.position, pos) < 20) {
					break;
				}
			
			}
			if(t >= pbs.generatedTown.buildingPlots.Length) {
				Debug.Log("No building plot found!!");
				return;
			}
			// set a flag on that building plot if it is the player's house or not
			if(t == playerHousePlot) {
				pbs.generatedTown.buildingPlots[t].GetComponent<BuildingPlotControl>().isPlayerPlot = true;
		        // For the player's plot, the last startConstruction argument is true once
		        // "RoomUpgrade" or "HouseStyle" is above 0.
		        if (PreviewLabs.PlayerPrefs.GetInt("RoomUpgrade") > 0 || PreviewLabs.PlayerPrefs.GetInt("HouseStyle") > 0) {
					// if the player has already upgraded the present house instead of waiting for the new house
					pbs.generatedTown.buildingPlots[t].GetComponent<BuildingPlotControl>().startConstruction(i, housesID[i], housesT[i], true);
				}  
				else {
					pbs.generatedTown.buildingPlots[t].GetComponent<BuildingPlotControl>().startConstruction(i, housesID[i], housesT[i], false);
				}
			}
			else {
				pbs.generatedTown.buildingPlots[t].GetComponent<BuildingPlotControl>().startConstruction(i, housesID[i], housesT[i], false);
			}			
		}

	/// <summary>
	/// Finds the saved slot whose plot matches playerHousePlot through the same 20-unit test, sets
	/// its time to systemTime minus 1000000 and saves; it stops at the first match.
	/// </summary>
	public void setPlayerHouseBuiltSave() {
		// search for the player building plot in the saved house file
		for(int t = 0; t < totalNewHouses; t++) {
			int i;
			Vector3 pos = pbs.generatedTown.buildingPlots[housesPlot[t]].transform.position;
			
			for(i = 0; i < pbs.generatedTown.buildingPlots.Length; i++) {
				if(Vector3.Distance(pbs.generatedTown.buildingPlots[i].transform.position, pos) < 20) {
					if(i == playerHousePlot) {
						housesT[t] = pbs.systemTime - 1000000;
						saveHouses();
						return;
					}
				}
			
			}
			
		}
		
	}
		
	    /// <summary>
	    /// Only the player's slot has its old object destroyed first; other slots just have
	    /// houses[i] overwritten. The new house sits at plotPos plus 3 in x and 20 in z.
	    /// </summary>
	    public void rebuildHouseOnPlot(int i, int houseID, Vector3 plotPos) {
			
			if(i == playerHouse) {
				Destroy(houses[i]);
			}

            Debug.Log("rebuildHouseOnPlot = " + i);
        
			int t;
	        GameObject go = (GameObject)Instantiate(pbs.townFeatureUI.houses[houseID]);
			go.SetActive(true);
	        Vector3 pos = plotPos;
			pos.x += 3;
			pos.z += 20;
	
	        go.transform.position = pos;
			Collider[] c = go.GetComponentsInChildren<Collider>();
            Debug.Log("cols length = " + c.Length);
			for(t = 0; t < c.Length; t++) {
		        Bounds b = c[t].bounds;
		        Vector3 s = b.size;
		        // Each collider's bounds are widened by 2 in x and z before going to
		        // updateAllGraphs with false.
		        s.x += 2f;
		        s.z += 2f;
		        b.size = s;
		
		        pbs.player.GetComponent<ObjectPathController>().updateAllGraphs(
			        b.center, b.size, false, 1
			        );
			}
			
	        go.GetComponent<HouseControl>().initHouseStyle((HouseControl.houseStyles)housesWall[i], (HouseControl.houseStyles)housesRoof[i],(HouseControl.houseStyles)housesWindows[i], housesColor[i], housesExtra[i]);
	        houses[i] = go;
	    }
	
	
		// get player variables
		public Vector3 getPlayerHousePos() {
			// Returns the zero vector when there is no player house plot.
			if(playerHousePlot == -1) {
				return Vector3.zero;
			}
			return pbs.generatedTown.buildingPlots[playerHousePlot].transform.position;
		}
		
		public bool getPlayerHouseComplete() {
			// Needs a valid playerHousePlot, since the index is used without a -1 check.
			return pbs.generatedTown.buildingPlots[playerHousePlot].GetComponent<BuildingPlotControl>().constructionComplete;
		}
		
		public GameObject getPlayerBuildingPlot() {
			if(playerHousePlot < 0) {
				return null;	
			}
			return pbs.generatedTown.buildingPlots[playerHousePlot];
		}

		public int getPlayerHousePlot() {
			return playerHousePlot;
		}

		public int getPlayerHouseSize() {
			// Returns the houseID recorded on the player's building plot.
			return pbs.generatedTown.buildingPlots[playerHousePlot].GetComponent<BuildingPlotControl>().houseID;
		}

		public GameObject getPlayerHouseObject() {
			if(playerHouse == -1) {
				return null;
			}
			return houses[playerHouse];
		}
		
		public int getPlayerHouse() {
			return playerHouse;
		}
		
		public void setPlayerHouse(int plot) {
			playerHouse = plot;
		}

	    // start construction on the house that isn't built yet
	    public void restartPlayerHouseConstruction() {
	        // Turns the player's plot back on and restarts construction with house ID 0 and the
	        // current system time.
	        pbs.generatedTown.buildingPlots[playerHousePlot].SetActive(true);
			pbs.generatedTown.buildingPlots[playerHousePlot].GetComponent<BuildingPlotControl>().startConstruction(playerHouse, 0, pbs.systemTime, true);
	    }

		public bool isPositioningObject() {
			// Stays true through the two-second pause after a house is confirmed, since
			// placingFeature is cleared only when that pause ends.
			return placingFeature;
		}
		
		public void removeHouse(int i) {
			// Marks the slot empty with 99 so that restoreHouses does not rebuild it, removes the
			// object and saves.
			housesID[i] = 99;
			houses[i].SetActive(false);
			Destroy(houses[i]);
			saveHouses();
		}

}
