/*
 * Drives one building plot from a timed construction start to a finished house. startConstruction
 * records the house prefab index, the reference and the start time, and shows the signs and the
 * scaffold. Each frame Update grows the scaffold and decides whether the build is over. Once it
 * is, Update spawns the house prefab at the plot, carves its footprint into the player's path
 * graphs and refreshes the scene lists held by pbs. Player plots also read and clear PlayerPrefs
 * flags that choose between a new house, a room upgrade or a restyle, each with its own cutscene;
 * a player rebuild finishes only after setFiveOclockReset.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class BuildingPlotControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;

	public TextMesh plotNumberMesh;

	public GameObject construction;
	public GameObject constructionSite;
	public GameObject forSaleSign;
	public GameObject constructionSign;
	public GameObject constructionSignNew;

	/// <summary>
	/// Timestamp in pbs.systemTime units; zero means no build is running and makes Update return
	/// early.
	/// </summary>
	public long constructionStartedTime;
	/// <summary>
	/// Span a build must exceed, e.g. a start of 1000 finishes once systemTime passes 87400.
	/// </summary>
	private long constructionTime = 86400;

	/// <summary>
	/// Current vertical scale of the scaffold; starts at 0 and is eased toward 1 each frame.
	/// </summary>
	private float constructionScale;

	/// <summary>
	/// Index into townFeatureUI.housesWithPlots; -1 until set, clamped to 0 before use and reset to
	/// 0 after each completion.
	/// </summary>
	public int houseID = -1;
	public int houseRef = -1;

	public bool constructionComplete;
	public bool isPlayerPlot;

	public int plotNumber = -1;

	/// <summary>
	/// Set by setFiveOclockReset; a player rebuild flagged by HouseRebuild completes only when this
	/// is true.
	/// </summary>
	public bool fiveoclockreset = false;
	private float fiveoclockresettime = 0.0f;

	/// <summary>
	/// Spawned house instance, created once and reused; startConstruction (non-rebuild) and
	/// removeHouse hide it again.
	/// </summary>
	private GameObject houseWithPlot;

	/// <summary>
	/// Time before which Update does nothing; kept 5 seconds past the last moment the player was
	/// inside or entering a house.
	/// </summary>
	private float constructionDelayTime = 0.0f;

	

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		if(!pbs.ready){
			return;
		}

		// Entering phases 1 to 7 count as entering; construction progress is held meanwhile and
		// for 5 seconds afterwards.
		if(pbs.isInside || (pbs.playerEntersHousePhase>0 && pbs.playerEntersHousePhase<8)){
			constructionDelayTime = Time.time + 5.0f;
			return;
		}

		if(constructionDelayTime > Time.time){
			return;
		}

		// A finished plot disables its own GameObject, which stops Update until removeHouse
		// reactivates it.
		if(constructionComplete) {
			gameObject.SetActive(false);
			return;
		}

		if(constructionStartedTime == 0) return;

		// The scale is applied before easing, so it trails by a frame; from 0 it runs 0.1, 0.19,
		// 0.271 and on toward 1.
		Vector3 sc = construction.transform.localScale;
		sc.y = constructionScale;
		construction.transform.localScale = sc;
		constructionScale = Mathf.Lerp(constructionScale, 1.0f, 0.1f);

		bool constructionFinished = false;

		// During a player rebuild the house is recreated once (while houseWithPlot is still null)
		// so it stands under the new sign.
		if(isPlayerPlot && PlayerPrefs.GetBool("HouseRebuild") == true) {
			constructionSignNew.SetActive (true);

			if(houseWithPlot == null){
				reconstructPlayerHouseInRebuildPhase();
			}


		}
		if(fiveoclockreset && isPlayerPlot && PlayerPrefs.GetBool("HouseRebuild") == true) {
			constructionFinished = true;
			PlayerPrefs.SetBool("HouseRebuild", false);
		}

		// Non-player plots had their start shifted back by 1000000 in startConstruction, so this
		// passes the first time it is reached; player plots wait out the time only when no rebuild
		// is pending.
		if(!isPlayerPlot && pbs.systemTime - constructionStartedTime > constructionTime) constructionFinished = true;
		if(isPlayerPlot && pbs.systemTime - constructionStartedTime > constructionTime && PlayerPrefs.GetBool("HouseRebuild") == false) constructionFinished = true;

		if(constructionFinished) {

			Debug.Log("Construction Complete");
			pbs.cancelLastNotification();

			fiveoclockreset = false;

			if(houseWithPlot == null) {

				if(houseID < 0) {
					houseID = 0;
				}

				GameObject hwp = (GameObject) Instantiate(pbs.townFeatureUI.housesWithPlots[houseID]);
				hwp.SetActive(true);
				hwp.transform.position = transform.position;
				houseWithPlot = hwp;

				// The player's house is found by proximity: the first House-tagged object within
				// 20 units of the plot becomes the player house index.
				if(isPlayerPlot) {
				
					pbs.houses = GameObject.FindGameObjectsWithTag("House");
					for(int i=0; i<pbs.houses.Length; i++) {
						if(Vector3.Distance(pbs.houses[i].transform.position, transform.position) < 20) {
							pbs.tfc.setPlayerHouse(i);
							break;
						}
					}
				}
			}

			houseWithPlot.SetActive(true);

			// The plot bounds, widened by 4 units in x and z, are sent with true; then each house
			// collider widened by 1 unit is sent with false, skipping colliders on layer 16.
			Bounds b = GetComponent<Collider>().bounds;
			Vector3 size = b.size;
			size.x += 4;
			size.z += 4;
			b.size = size;
			pbs.player.GetComponent<ObjectPathController> ().updateAllGraphs (b.center, b.size, true, 1);

			Collider[] cs = houseWithPlot.GetComponentsInChildren<Collider>();
			for(int i=0; i<cs.Length; i++){
				if(cs[i].gameObject.layer == 16) continue;
					b =  cs[i].bounds;
					size = b.size;
					size.x ++;
					size.z ++;
					b.size = size;
					pbs.player.GetComponent<ObjectPathController> ().updateAllGraphs (b.center, b.size, false, 1);
			}


			houseID=0;

			bool playerUpgrade = false;
			bool playerRoomUpgrade = false;
			bool playerHouseStyle = false;
			if(isPlayerPlot) {
				// Each flag is cleared as it is consumed so the same change is not applied twice;
				// RoomUpgrade is not cleared here.
				if(PlayerPrefs.GetInt("FirstConstruction") > 0) {
					playerUpgrade = true;
					PlayerPrefs.SetInt("FirstConstruction", 0);
					pbs.swrve.sendCustomEvent("VT.BUILDING.COMPLETE_BUILD", "days", pbs.getTotalDaysPlayed());
				}

				if(PlayerPrefs.GetInt("RoomUpgrade") > 0) {
					pbs.townFeatureUI.upgradeHouseRooms();
					playerUpgrade = true;
					playerRoomUpgrade = true;
				}

				if(PlayerPrefs.GetInt("HouseStyle") > 0) {
					// HouseStyle stores the packed style plus 1, so 0 means none; e.g. 0x21342+1
					// unpacks to colour 2, siding 1, details 3, brick 4 and scheme 2-1=1.
					int upgradeIndex = PlayerPrefs.GetInt("HouseStyle")-1;
					pbs.swrve.sendCustomEvent("VT.BUILDING.HOUSE_RESTYLE", "upgradeid", "" + upgradeIndex, "days", pbs.getTotalDaysPlayed());
					int colour = (upgradeIndex >> 16) & 0xF;
					int siding = (upgradeIndex >> 12) & 0xF;
					int details = (upgradeIndex >> 8) & 0xF;
					int brick = (upgradeIndex >> 4) & 0xF;
					int scheme = (upgradeIndex & 0xF) - 1;
					HouseControl hc = pbs.tfc.getPlayerHouseObject().GetComponent<HouseControl>();
					hc.initHouseStyle((HouseControl.houseStyles)colour, (HouseControl.houseStyles)siding, (HouseControl.houseStyles)details, brick, scheme);
					pbs.tfc.replaceHouseStyle(pbs.tfc.getPlayerHouse(), colour, siding, details, brick, scheme);

					PlayerPrefs.SetInt("HouseStyle", 0);
					playerUpgrade = true;
					playerHouseStyle = true;
				}

				pbs.restoreRoomLayout();
				houseID = 0; //Player house always house 1
			}
			

			// Runs for every plot; for the player plot houseID has just been forced to 0.
			pbs.tfc.rebuildHouseOnPlot(houseRef, houseID, transform.position);

			constructionSignNew.SetActive (false);


            constructionComplete = true;

			// The lists on pbs are rebuilt because the new house adds doors, colliders and House
			// objects to the scene.
			pbs.doors = GameObject.FindGameObjectsWithTag("Door");
			pbs.collisionObjects = (Collider[]) FindObjectsOfType(typeof(Collider));
			pbs.houses = GameObject.FindGameObjectsWithTag("House");
			pbs.findClosestDoor();
			pbs.saveHouseShaders();

			Debug.Log ("houses length = " + pbs.houses.Length);

			if(isPlayerPlot) {
				int rooms = 0;
				for(int i=0; i<4; i++) {
					rooms += pbs.townFeatureUI.interiorRoomLayout[i];
				}

				int prev_rooms = PlayerPrefs.GetInt("PHI");

				// Cutscene text follows the priority restyle, then room upgrade, then new house;
				// PHI is then set to the sum of the four interior room layout entries.
				if(playerUpgrade == true) {

					if(playerHouseStyle) {

						pbs.initCutscene(0, pbs.tfc.getPlayerHousePos(), "Your new house restyle is complete!", 5.0f);

					} else if(playerRoomUpgrade) {

						pbs.initCutscene(0, pbs.tfc.getPlayerHousePos(), "Your new house upgrade is complete!", 5.0f);

					} else { //It's a new house
						pbs.initCutscene(0, pbs.tfc.getPlayerHousePos(), "Construction of your new house is complete!", 5.0f);
					}

					PlayerPrefs.SetInt("PHI", rooms);
                    
                }

				pbs.sfx.stopSoundFX(SoundFXController.fx.SFX_CONSTRUCTION);
			}

			// Called for every completed plot, not only the player's.
			pbs.tfc.setPlayerHouseBuiltSave();
		}



	}

	public void setPlotNumber(int num) {
		plotNumber = num;
	}

	/// <summary>
	/// c becomes houseRef and i becomes houseID; a rebuild keeps the existing house shown and hides
	/// the scaffold and the site.
	/// </summary>
	public void startConstruction(int c, int i, long startTime, bool rebuild) {
		constructionComplete = false;

		forSaleSign.SetActive(false);
		constructionSign.SetActive(true);
		construction.SetActive(!rebuild);
		constructionSite.SetActive(!rebuild);
		houseID = i;
		houseRef = c;

		fiveoclockreset = false;

		// Applies the current scaffold scale at once; Update keeps easing it from there.
		Vector3 sc = construction.transform.localScale;
		sc.y = constructionScale;
		construction.transform.localScale = sc;
		constructionStartedTime = startTime;

		if(houseWithPlot != null && rebuild == false) {
			houseWithPlot.SetActive(false);
		}


		// Sound, tutorial credit and rebuild sign placement depend on the plot number matching the
		// player's house plot, not on isPlayerPlot.
		if(plotNumber == pbs.tfc.getPlayerHousePlot()) {

			Debug.Log("Play construction sound at " + construction.transform.position);
			pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_CONSTRUCTION, construction.transform.position, 1.0f);
			pbs.setTutorialActionCompleted(MrsMottersheadControl.playerRequiredActions.PLACEHOUSE);


			if(rebuild) {
				

				constructionSignNew.SetActive (true);
				Vector3 pos = transform.position;
				pos.x += 8.0f;
				pos.z -= 3.5f;
				pos.y =  2.0f;
				constructionSignNew.transform.position = pos;

			}

		}
	
		if(!isPlayerPlot) {
			
			// Pushes the start far into the past so non-player plots complete as soon as Update
			// reaches the time check.
			constructionStartedTime -= 1000000;

		} else {

			if(!rebuild){
				// A fresh player build ignores startTime and uses the start stored under PHR.
				constructionStartedTime = (long)PlayerPrefs.GetLong("PHR");
				Debug.Log("Player house construction started at " + constructionStartedTime + "     System Time = " + pbs.systemTime);

			} else {
				Debug.Log("Player house rebuild started at " + startTime + "     System Time = " + pbs.systemTime);

			}

		}	
		
	}

	/// <summary>
	/// Leaves the plot active but idle: a zero start time makes Update return before any progress
	/// check. houseWithPlot must already exist.
	/// </summary>
	public void removeHouse() {
		gameObject.SetActive(true);
		constructionComplete = false;
		constructionStartedTime = 0;
		houseWithPlot.SetActive(false);
		construction.SetActive(false);
	}

	public void setFiveOclockReset() {
		fiveoclockreset = true;
		fiveoclockresettime = Time.time + 5.0f;
	}

	/// <summary>
	/// Goes negative once the build is overdue; e.g. start 1000 and systemTime 50000 give
	/// 86400-49000 = 37400.
	/// </summary>
	public long getConstructionTimeLeft() {
		return constructionTime - (pbs.systemTime - constructionStartedTime);
	}

	/// <summary>
	/// Builds the player's house during a pending rebuild without marking construction complete. It
	/// repeats the spawn, the lookup, the scene refresh and the graph updates from completion, and
	/// adds two entrance boxes and the rebuild sign.
	/// </summary>
	private void reconstructPlayerHouseInRebuildPhase(){

		Bounds b = GetComponent<Collider>().bounds;
		Vector3 size = b.size;

		GameObject hwp = (GameObject) Instantiate(pbs.townFeatureUI.housesWithPlots[houseID]);
		hwp.SetActive(true);
		hwp.transform.position = transform.position;
		houseWithPlot = hwp;
		
		if(isPlayerPlot) {
			
			pbs.houses = GameObject.FindGameObjectsWithTag("House");
			for(int i=0; i<pbs.houses.Length; i++) {
				if(Vector3.Distance(pbs.houses[i].transform.position, transform.position) < 20) {
					pbs.tfc.setPlayerHouse(i);
					break;
				}
			}
		}

		pbs.tfc.rebuildHouseOnPlot(houseRef, houseID, transform.position);
		pbs.doors = GameObject.FindGameObjectsWithTag("Door");
		pbs.collisionObjects = (Collider[]) FindObjectsOfType(typeof(Collider));
		pbs.houses = GameObject.FindGameObjectsWithTag("House");
		pbs.findClosestDoor();
		pbs.saveHouseShaders();

		b = GetComponent<Collider>().bounds;
		size = b.size;
		size.x += 4;
		size.z += 4;
		b.size = size;
		pbs.player.GetComponent<ObjectPathController> ().updateAllGraphs (b.center, b.size, true, 1);

		
		Collider[] cs = houseWithPlot.GetComponentsInChildren<Collider>();
		for(int i=0; i<cs.Length; i++){
			if(cs[i].gameObject.layer == 16) continue;
				b =  cs[i].bounds;
				size = b.size;
				size.x ++;
				size.z ++;
				b.size = size;
			Debug.Log ("HOUSE RECONSTRUCT WITH COLLISION " + i);
			pbs.player.GetComponent<ObjectPathController> ().updateAllGraphs (b.center, b.size, false, 1);
		}

		//entrance
		Vector3 pos = transform.position;
		// First box is 20 by 18, centred 22 units ahead in z and 1 back in x; the second is 8 by
		// 6, centred 12 ahead. The y size carries over from the last bounds computed above.
		pos.z += 22.0f;
		pos.x -= 1.0f;
		b.center = pos;
		size.x = 20.0f;
		size.z = 18.0f;
		b.size = size;
		pbs.player.GetComponent<ObjectPathController> ().updateAllGraphs (b.center, b.size, false, 1);
		pos.z -= 10.0f;
		size.z = 6.0f;
		size.x = 8.0f;
		b.center = pos;
		b.size = size;
		pbs.player.GetComponent<ObjectPathController> ().updateAllGraphs (b.center, b.size, false, 1);

		constructionSignNew.SetActive (true);
		Vector3 pos2 = transform.position;
		pos2.x += 8.0f;
		pos2.z -= 3.5f;
		pos2.y =  2.0f;
		constructionSignNew.transform.position = pos2;

	}

	/// <summary>
	/// Sends the plot's unwidened bounds with false, unlike the widened call with true made at
	/// completion.
	/// </summary>
	public void setBuildingPlotCollision(){
		Bounds b = GetComponent<Collider>().bounds;
		Vector3 size = b.size;
		b.size = size;
		pbs.player.GetComponent<ObjectPathController> ().updateAllGraphs (b.center, b.size, false, 1);
	}
}
