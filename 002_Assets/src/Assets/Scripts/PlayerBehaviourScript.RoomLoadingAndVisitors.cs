/*
 * Sets up and tears down the interiors (house, store, museum halls), restores the townsfolk from
 * PlayerPrefs, scores town beauty, and runs the visitors: the adoption woman with her children,
 * and the travelling trader's tent. It also drives the camera fly-in at game start and the
 * celebration sequence. Saved state lives in PlayerPrefs keys such as "NPCS", "ADOPTIONWOMAN",
 * "AdoptionWomanDue" and "TentTrader"; the NPC records inside them use NPCControl.saveNPC's offset
 * encoding, with no zero chars. Each load* has a matching unload*. The tent's colliders are
 * blocked in the path grid when it appears and freed when it goes.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public partial class PlayerBehaviourScript : MonoBehaviour {

	#region Interiors: player's house, store, museum
	// the player's house: furniture, wallpaper and flooring are already restored (restoreRoomObjects/Decoration)
	public void loadRoom() {
		wallTrans = 1f;
		pinteriorDaylightOn = -1;
		pinteriorLightsOn = -1;
		setInteriorLighting();
		// Obstructions are looked up by tag on every load and cleared on unload.
		roomObstructions = GameObject.FindGameObjectsWithTag("Room Obstruction");
	}

	// the room is rebuilt from the "PlayerRoom" save on the next visit
	public void unloadRoom() {
		// Any decorating in progress is ended before the furniture it may hold is destroyed.
		if (dragAndDropFurniture || furnitureSelected != null) {
			dragAndDropFurniture = false;
			furnitureSelected = null;
			endDecorate();
		}
		// Only row 0 of roomObjects is emptied: each object is destroyed, its slot nulled, then
		// the count zeroed.
		for (int i = 0; i < totalRoomObjects[0]; i++) {
			if (roomObjects[0, i] != null) Destroy(roomObjects[0, i]);
			roomObjects[0, i] = null;
		}
		totalRoomObjects[0] = 0;
		roomObstructions = null;
	}

	public void loadStore() {
		// The controller is enabled first, then the sell screen is shut, so the store always opens
		// with it closed.
		storeInteractionControl.enabled = true;
		storeInteractionControl.closeSellUI();
		setStoreHoldersActive(true);
	}

	public void unloadStore() {
		storeInteractionControl.closeStore();
		// Sold items are saved on every exit from the store.
		storeInteractionControl.saveSoldItems();
		setStoreHoldersActive(false);
		storeInteractionControl.enabled = false;
	}

	void setStoreHoldersActive(bool on) {
		// Both the seller and the buyer are toggled, each on its NPC object and its body (cg).
		// When shown, the body cross-fades to "idlemove".
		NPCControl[] holders = {storeInteractionControl.storeSeller, storeInteractionControl.storeBuyer};
		for (int i = 0; i < holders.Length; i++) {
			holders[i].gameObject.SetActive(on);
			holders[i].cg.gameObject.SetActive(on);
			if (on) holders[i].cg.GetComponent<Animation>().CrossFade("idlemove");
		}
	}

	public void loadMuseum() {
		// The main hall only loads textures and resets lights. Each wing also toggles its display,
		// and every unload goes through leaveMuseumHall.
		museumCurator.loadMuseumTextures();
		museumCollections.resetLights();
	}

	public void unloadMuseum() {
		museumCurator.unloadMuseumTextures();
		leaveMuseumHall();
	}

	public void loadMuseumBugs() {
		museumCurator.loadMuseumBugsTextures();
		museumCollections.activateBugDisplay(true);
		museumCollections.resetLights();
	}

	public void unloadMuseumBugs() {
		museumCurator.unloadMuseumBugsTextures();
		museumCollections.activateBugDisplay(false);
		leaveMuseumHall();
	}

	public void loadMuseumPlants() {
		museumCurator.loadMuseumPlantsTextures();
		museumCollections.activatePlantDisplay(true);
		museumCollections.resetLights();
	}

	public void unloadMuseumPlants() {
		museumCurator.unloadMuseumPlantsTextures();
		museumCollections.activatePlantDisplay(false);
		leaveMuseumHall();
	}

	public void loadMuseumMinerals() {
		museumCurator.loadMuseumMineralsTextures();
		museumCollections.activateMineralDisplay(true);
		museumCollections.resetLights();
	}

	public void unloadMuseumMinerals() {
		museumCurator.unloadMuseumMineralsTextures();
		museumCollections.activateMineralDisplay(false);
		leaveMuseumHall();
	}

	/// <summary>
	/// Clears the object label and the last tap, and leaves zoom mode if it is on.
	/// </summary>
	void leaveMuseumHall() {
		museumCollections.turnOffObjectIDText();
		lastTap = null;
		if (zoomCamera) turnOffZoomCamera();
	}
	#endregion

	#region NPCs
	// load phase 12: the townsfolk saved by saveAll ("NPCS"), their houses and the adopted child ("Adopted")
	public void restoreNPCs() {
		// Room for at most 10 townsfolk; saved records past the tenth are not loaded.
		otherCharacters = new GameObject[10];
		totalNPCs = 0;
		string npcs = PlayerPrefs.GetString("NPCS");
		// A null from GetString means there is no saved town yet.
		if (npcs == null) {
			// a new town starts with three townsfolk
			for (int i = 0; i < 3; i++) initNewNPC(false);
		} else {
			char[] buffer = npcs.ToCharArray();
			int j = 0;
			// Records are read back to back, each loadNPC returning the next position. Reading
			// stops at the end of the string, at a 0 char (saveNPC never writes one), or after 10
			// characters.
			while (j < buffer.Length && buffer[j] != '\0' && totalNPCs < otherCharacters.Length) {
				GameObject npc = (GameObject)Instantiate(NPC);
				npc.SetActive(true);
				otherCharacters[totalNPCs] = npc;
				NPCControl nc = npc.GetComponent<NPCControl>();
				j = nc.loadNPC(buffer, j);
				totalNPCs++;
			}
		}
		// build the saved houses: the restored townsfolk's, and the ones just given to new townsfolk
		tfc.restoreHouses();
		// The child uses the same prefab and is placed at the player. loadAdoptedChild fills it,
		// then initAdoptedChild(false) keeps its saved learning and hunger.
		if (PlayerPrefs.GetString("Adopted") != null) {
			adoptedChild = (GameObject)Instantiate(NPC);
			adoptedChild.SetActive(true);
			adoptedChild.transform.position = player.transform.position;	// the child comes out with the mayor
			NPCControl child = adoptedChild.GetComponent<NPCControl>();
			child.loadAdoptedChild();
			child.initAdoptedChild(false);
			childAdopted = true;
		}
		Debug.Log("VT: Restored NPCs = " + totalNPCs);
	}

	// town beauty in %: tidiness (holes, garbage, weeds, dropped items, grass) against flowers, features and museum
	public int getTownBeauty() {
		// Recomputed only on every 31st call. In between, the cached tba is returned while
		// checkHoles counts down from 30.
		if (checkHoles > 0) {
			checkHoles--;
			return tba;
		}
		checkHoles = 30;
		int i;
		int flowers = 0, weeds = 0, holeCount = 0, dropped = 0, grassCount = 0;
		for (i = 0; i < plantControl.totalPlants; i++) {
			if (plantControl.plantObject[i] == null) continue;
			// IDs below 23 count as flowers, 29 counts as neither, and any other ID as a weed.
			if (plantControl.plantID[i] < 23) flowers++;
			else if (plantControl.plantID[i] != 29) weeds++;
		}
		for (i = 0; i < totalholes; i++) {
			if (holes[i] != null) holeCount++;
		}
		for (i = 0; i < totalDroppedObjects; i++) {
			// Only dropped items that are not hidden and have droppedObjectRoom 99 count.
			if (droppedObjects[i] != null && !droppedObjectHidden[i] && droppedObjectRoom[i] == 99) dropped++;
		}
		for (i = 0; i < totalGrass; i++) {
			if (grassObject[i] != null) grassCount++;
		}
		// Flowers add half their count, capped at 40 flowers (+20). Worked example: 30 flowers,
		// feature level 1.5, museum 0.5, 3 holes, 2 garbage, 4 weeds, 0 dropped, 8 grass gives
		// 40+15+15+10-6-4-4-0-2 = 64, which is then clamped to 0..100.
		int beauty = 40 + Mathf.Min(flowers, 40) / 2
			+ (int)(tfc.getFeatureBeautyLevel() * 10f)
			+ (int)(museumCollections.getTotalDonatedMuseumObjects() * 20f)
			- holeCount * 2 - garbageControl.getTotalGarbage() * 2 - weeds - dropped - grassCount / 4;
		tba = Mathf.Clamp(beauty, 0, 100);
		currentTownBeautyValue = tba;

		if (ready) {
			// While previousTownBeautyLevel is 0, neither a boost nor a drop is shown.
			if (previousTownBeautyLevel > 0 && tba > previousTownBeautyLevel) hudcontrol.boostBeautyLevel();
			if (previousTownBeautyLevel > 0 && tba < previousTownBeautyLevel) hudcontrol.reduceBeautyLevel();
			previousTownBeautyLevel = tba;
			// At most one arrival check every 60 s, and only while outside with no house entry or
			// cutscene. Available veg and the food need (townsfolk + 1) are set just before
			// testNewNPCArrival.
			if (newNPCAvailable && Time.time > nextNPCArrivalTest && !isInside && playerEntersHousePhase == 0 && !cutsceneOn) {
				nextNPCArrivalTest = Time.time + 60f;
				availableVeg = farmingControl.getTotalAvailableVeg() + storeInteractionControl.getTotalSoldFood();
				totalFoodNeeded = 1 + totalNPCs;
				testNewNPCArrival(tba);
			}
		}
		return tba;
	}
	#endregion

	#region Adoption woman
	static readonly Vector3 adoptionWomanPos = new Vector3(10f, 0.15f, -88f); // the town square
	/// <summary>
	/// Three child spots around her, used in turn.
	/// </summary>
	static readonly Vector3[] adoptionChildOffsets = {new Vector3(-3f, 0f, -3f), new Vector3(0f, 0f, -4f), new Vector3(3f, 0f, -3f)};

	// called = paid for at the town hall: she comes at the next 5 o'clock; otherwise she arrives now
	public void initAdoptionWoman(bool called) {
		// A call only sets the flag, in memory and in PlayerPrefs; testAdoptionWomanDue brings her
		// at its next check.
		if (called) {
			adoptionWomanCalled = true;
			PlayerPrefs.SetBool("AdoptionWomanCalled", true);
			return;
		}
		adoptionWomanCalled = false;
		// AWTP - 1 is her talk phase: 0 first visit, 1 later visits
		PlayerPrefs.SetInt("AWTP", PlayerPrefs.GetBool("AdoptionWomanBeen") ? 2 : 1);
		PlayerPrefs.SetBool("AdoptionWomanBeen", true);
		showAdoptionWoman();
		// The count restarts at 0, and every slot of adoptionChildren gets a new child of random
		// gender.
		totalAdoptionChildren = 0;
		for (int i = 0; i < adoptionChildren.Length; i++) {
			NPCControl nc = newAdoptionChild();
			nc.initNPC(Random.value < 0.5f, true, null, false);
		}
		otherNPCs = GameObject.FindGameObjectsWithTag("NPC");
		// Saved at once, so a reload finds her and the children.
		saveAdoptionWoman();
	}

	void showAdoptionWoman() {
		NPCControl woman = adoptionWoman.GetComponent<NPCControl>();
		adoptionWoman.SetActive(true);
		woman.cg.gameObject.SetActive(true);
		adoptionWoman.transform.position = adoptionWomanPos;
		woman.cg.GetComponent<Animation>().CrossFade("idlemove");
	}

	NPCControl newAdoptionChild() {
		GameObject child = (GameObject)Instantiate(NPC);
		child.SetActive(true);
		// Positions cycle by index modulo 3: child 0 at (-3,0,-3) from her, child 1 at (0,0,-4),
		// child 2 at (3,0,-3), child 3 back at the first spot.
		child.transform.position = adoptionWomanPos + adoptionChildOffsets[totalAdoptionChildren % adoptionChildOffsets.Length];
		adoptionChildren[totalAdoptionChildren] = child;
		totalAdoptionChildren++;
		NPCControl nc = child.GetComponent<NPCControl>();
		nc.isAdoptionWomanChild = true;
		return nc;
	}

	// "ADOPTIONWOMAN" exists while she is in town: the number of children, then each child's NPC data
	public void saveAdoptionWoman() {
		PlayerPrefs.SetBool("AdoptionWomanCalled", adoptionWomanCalled);
		// When she is inactive the key is deleted, which is how loadAdoptionWoman knows she is
		// gone. The called flag is saved either way.
		if (!adoptionWoman.activeSelf) {
			PlayerPrefs.DeleteKey("ADOPTIONWOMAN");
			return;
		}
		char[] buffer = new char[4096];
		// Char 0 is reserved for the count, written after the loop as total + 1 so it is never 0.
		// A destroyed child, or the one just adopted, is skipped and not counted.
		int j = 1;
		int total = 0;
		for (int i = 0; i < totalAdoptionChildren; i++) {
			if (adoptionChildren[i] == null || adoptionChildren[i] == adoptedChild) continue;
			j = adoptionChildren[i].GetComponent<NPCControl>().saveNPC(buffer, j);
			total++;
		}
		buffer[0] = (char)(total + 1);
		PlayerPrefs.SetString("ADOPTIONWOMAN", new string(buffer, 0, j));
	}

	public void loadAdoptionWoman() {
		adoptionWomanCalled = PlayerPrefs.GetBool("AdoptionWomanCalled");
		totalAdoptionChildren = 0;
		string saved = PlayerPrefs.GetString("ADOPTIONWOMAN");
		if (saved == null) {
			adoptionWoman.SetActive(false);
			adoptionWoman.GetComponent<NPCControl>().cg.gameObject.SetActive(false);
			return;
		}
		showAdoptionWoman();
		char[] buffer = saved.ToCharArray();
		// At most adoptionChildren.Length children are rebuilt, each made by newAdoptionChild and
		// filled by loadNPC.
		int total = buffer[0] - 1;
		int j = 1;
		for (int i = 0; i < total && i < adoptionChildren.Length; i++) {
			j = newAdoptionChild().loadNPC(buffer, j);
		}
	}

	// 5 o'clock: she stays one day; she first comes on day 3, then every 2 days until a child is adopted, or when called
	public void testAdoptionWomanDue(bool firstPlay, int daysPast) {
		// Any current visit ends before anything else is decided.
		if (adoptionWoman.activeSelf) deleteAdoptionWoman();
		if (childAdopted) {
			adoptionWomanCalled = false;
			saveAdoptionWoman();
			return;
		}
		int due = 2;
		if (!firstPlay) {
			// Days since the last check (at least 1) come off the stored count. For example, a
			// stored 2 falls to 1 after one day and 0 after the next; she then arrives if the
			// player's age is under 40, and the count resets to 2. A call brings her whatever the
			// count or age.
			due = PlayerPrefs.GetInt("AdoptionWomanDue") - Mathf.Max(daysPast, 1);
			if (adoptionWomanCalled || (due <= 0 && playerOPC.cg.age < 40f)) {
				initAdoptionWoman(false);
				due = 2;
			}
		}
		PlayerPrefs.SetInt("AdoptionWomanDue", due);
		saveAdoptionWoman();
	}
	#endregion

	#region Travellers
	// "TentTrader" = trader + 1 while a traveller's tent stands in town (0 or missing: no tent)
	public void testForExistingTraveller() {
		int trader = PlayerPrefs.GetInt("TentTrader") - 1;
		if (trader >= 0) {
			// The trader is set before showTent, which colours the sail by the same index.
			tentControl.setCurrentTrader(trader);
			showTent(trader);
		} else {
			hideTent();
		}
	}

	// 5 o'clock: the traveller moves on, and sometimes a new one arrives (always when forced from the debug menu)
	public void testForNewTraveller(bool force) {
		// A standing tent is always taken down first, even when no new traveller comes, and its
		// trader and stock keys are cleared.
		if (generatedTown.tent.activeSelf) {
			hideTent();
			PlayerPrefs.SetInt("TentTrader", 0);
			PlayerPrefs.DeleteKey("Traveller");
		}
		// Without force, 75% of checks end here.
		if (!force && Random.value >= 0.25f) return;
		// % 4 keeps the index in 0..3 even when Random.value is exactly 1.
		int trader = (int)(Random.value * 4) % 4;
		tentControl.setCurrentTrader(trader);
		PlayerPrefs.DeleteKey("Traveller"); // TentControl.initTentTrader stocks the new trader on the first visit
		PlayerPrefs.SetInt("TentTrader", trader + 1);
		showTent(trader);
		hudcontrol.showMessage(dialogControl.dt.mysteriousTraveller, 3f, false);
	}

	void showTent(int trader) {
		GameObject tent = generatedTown.tent;
		tent.SetActive(true);
		Renderer sail = tentControl.sail.GetComponent<Renderer>();
		if (sail != null) {
			// The texture is swapped only when sails has an entry for this trader; the colour
			// always comes from tentColors.
			if (trader < tentControl.sails.Length) sail.material.mainTexture = tentControl.sails[trader];
			sail.material.color = tentControl.tentColors[trader];
		}
		// The tent's colliders are blocked in the path grid. Doors are looked up again because
		// FindGameObjectsWithTag only finds active objects.
		setTentObstacle(tent, false);
		doors = GameObject.FindGameObjectsWithTag("Door");
	}

	void hideTent() {
		GameObject tent = generatedTown.tent;
		// Only an active tent is freed, so its cells are not opened when it is already hidden.
		if (tent.activeSelf) setTentObstacle(tent, true);
		tent.SetActive(false);
		doors = GameObject.FindGameObjectsWithTag("Door");
	}

	void setTentObstacle(GameObject tent, bool walkable) {
		Collider[] cols = tent.GetComponentsInChildren<Collider>();
		for (int i = 0; i < cols.Length; i++) {
			// Door colliders are left as they are in the grid.
			if (cols[i].gameObject.tag == "Door") continue;
			playerOPC.updateAllGraphs(cols[i].bounds.center, cols[i].bounds.size, walkable, 1);
		}
	}
	#endregion

	#region Game start, celebrations, tutorial
	// the camera flies down from high over the town to the player; the player has no control meanwhile
	public void doGameStart() {
		// The normal camera spot: at height camerayposinit, 10 + zoomin behind the player in z.
		Vector3 target = new Vector3(player.transform.position.x, camerayposinit, player.transform.position.z - 10f - zoomin);
		switch (gameStartPhase) {
			case -1:
				gameStartZoom = true;
				dragMap = false;
				// Phase -1 starts the camera at maxAltitude, pulled back in z by 0.45 of the rise.
				// For example, a rise of 100 starts 100 up and 45 back.
				float rise = maxAltitude - target.y;
				cameramainpos = target + new Vector3(0f, rise, -rise * 0.45f);
				gameStartPhase = 0;
				break;
			case 0:
				// Each frame closes about 2% of the gap at 60 fps (0.02·dt·60). Within 0.5 units
				// phase 1 begins, and the default case hands back to the normal camera and resets
				// the phase to -1.
				cameramainpos = Vector3.Lerp(cameramainpos, target, 0.02f * Time.smoothDeltaTime * 60f);
				if (Vector3.Distance(cameramainpos, target) < 0.5f) gameStartPhase = 1;
				break;
			default:
				resetCameraToStandardPosition();
				cameraFocus = player.transform.position;
				cameraFocusStart = cameraFocus;
				gameStartZoom = false;
				gameStartActive = false;
				gameStartPhase = -1;
				break;
		}
	}

	// initCelebrations*: 1 = wait for the fade, gather the townsfolk, start; 2 = fireworks until celebrationsTime
	public void updateCelebrations() {
		if (!celebrationsOn) return;
		switch (celebrationsPhase) {
			case 1:
				// Phase 1 waits while a celebration fade is still under way and has not reached 1.
				if (celebrationFade && hudcontrol.fading == 1 && hudcontrol.fadeamount < 1f) return;
				// Townsfolk are gathered once per celebration, then a completed fade is lifted.
				if (!celebrationPosDone && celebrationObject != null) gatherCelebrationNPCs();
				celebrationPosDone = true;
				if (celebrationFade && hudcontrol.fadeamount >= 1f) hudcontrol.setFadeUp();
				sfx.playSoundFX(SoundFXController.fx.SFX_CROWD_CELEBRATION);
				fireworkSequence = 1;
				nextFirework = Time.time + 1f;
				celebrationsPhase = 2;
				break;
			case 2:
				updateFireworks();
				// Ends at celebrationsTime or when the celebrated object is gone. Otherwise, once
				// fireworkSequence is back at 0, a new sequence starts 2 s later.
				if (Time.time > celebrationsTime || celebrationObject == null) {
					sfx.stopSoundFX(SoundFXController.fx.SFX_CROWD_CELEBRATION);
					fireworkSequence = 0;
					celebrationsPhase = 0;
					celebrationsOn = false;
				} else if (fireworkSequence == 0) {
					fireworkSequence = 1;
					nextFirework = Time.time + 2f;
				}
				break;
		}
	}

	void gatherCelebrationNPCs() {
		Vector3 centre = celebrationObject.transform.position;
		for (int i = 0; i < totalNPCs; i++) {
			if (otherCharacters[i] == null) continue;
			// Townsfolk are spaced by index on a circle of radius 8; with 4 NPCs they stand at 0°,
			// 90°, 180° and 270°. A spot that is not walkable leaves that NPC where it is.
			float a = i * Mathf.PI * 2f / totalNPCs;
			Vector3 pos = centre + new Vector3(Mathf.Cos(a) * 8f, 0f, Mathf.Sin(a) * 8f);
			pos.y = 0.15f;
			if (!pfc.getWalkable(pos)) continue;
			NPCControl nc = otherCharacters[i].GetComponent<NPCControl>();
			otherCharacters[i].transform.position = pos;
			// With speed 100 the slerp factor is 200·dt, which is above 1 at normal frame rates,
			// so each NPC faces the centre at once.
			nc.RotateTowards2(centre - pos, 100);
			// Each gathered NPC celebrates for 8 seconds.
			nc.initCelebration(Time.time + 8f);
		}
	}

	public void setTutorialActionCompleted(MrsMottersheadControl.playerRequiredActions action) {
		mrsMottershead.setActionComplete(action);
	}
	#endregion
}
