/*
 * Keeps track of planted vegetables and fruit in parallel arrays that share one slot index: the
 * spawned object, its type, its planted time in seconds, and a growth-done flag, with totalVeg
 * marking the highest slot in use. Once the player script reports ready, Update calls
 * updateFarming every frame, which scales each growing plant and shows its countdown until it
 * reaches full size. saveFarming packs each live plant into characters and stores them under
 * "Veg"; loadFarming reads them back and recreates each plant through createVeg in restoring mode,
 * or plants a few starter crops when there is no save. removeVeg shifts later slots down to close
 * its gap, while a slot destroyed by fiveOClockReset stays in place and later reads as null, so
 * createVeg can reuse it.
 */
using UnityEngine;

public class FarmingControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	
	public int totalVeg;
	public Texture[] plantedVegTextures;
	public Texture[] uiVegTextures;
	public Texture[] uiVegSeedPackTextures;
	public GameObject[] vegObjects;
	public GameObject vegInitObject;
	public Texture sapling;
	
	/// <summary>
	/// Capacity shared by the parallel arrays below; createVeg stops adding plants once every slot
	/// up to this count is filled.
	/// </summary>
	private  static int maxVeg = 1024;
	
	/// <summary>
	/// Indexed like vegObjects: type 0-2 are vegetables and 3 and up are fruit, with 6 the golden
	/// apple; planted time is in the same seconds as pbs.systemTime.
	/// </summary>
	public int[] vegID = new int[maxVeg];
	public long[] vegPlantedTime = new long[maxVeg];
	public bool[] vegGrowthComplete = new bool[maxVeg];
	
	/// <summary>
	/// Grow period in minutes; the code multiplies it by 60 to compare against times in seconds,
	/// giving 5400 s.
	/// </summary>
	private int vegGrowTime = 90;
	/// <summary>
	/// Scratch value reused by every plant in updateFarming; it is reassigned for each plant before
	/// use.
	/// </summary>
	private float growthScale = 1.0f;
	
	private string vegSave = "";
	
	private string[] fruitAndVegNames = {"Potato", "Carrot", "Tomato", "Apple", "Orange", "Pear", "Golden Apple"};
	private string[] fruitAndVegNamesUI = {"Potatoes", "Carrots", "Tomatoes", "Apples", "Oranges", "Pears", "Golden Apple"};
	public string[] seedPackNames = {"Potato Seeds", "Carrot Seeds", "Tomato Seeds"};

	private bool goldenAppleFallen;

	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		if (!pbs.ready)
			return;
		
		updateFarming();
	}

	/// <summary>
	/// Uses the first null slot below totalVeg, or else appends at totalVeg, and places the plant
	/// at twice the grid coordinates, so gridx 3 and gridz -4 spawn at (6, 0, -8). Returns false
	/// when every slot is full, or when the cell is not walkable and the plant is not being
	/// restored.
	/// </summary>
	public bool createVeg(int type, int gridx, int gridz, long time, bool restoring) {
		int i;
		for (i=0; i<totalVeg; i++) {
			if (vegObjects[i] == null)
				break;
		}
		// i can only equal maxVeg when totalVeg has already reached maxVeg and the loop found no
		// hole.
		if (i == maxVeg) {
			Debug.Log ("Veg Maxed Out!!");
			return false;
		}
		Vector3 spawnPosition = new Vector3 (gridx*2, 0, gridz*2);

		if (!pbs.pfc.getWalkable(spawnPosition) && !restoring)
			return false;

		// Each apple has a 1% chance to become the golden apple, at most once until
		// fiveOClockReset clears the flag.
		if (type == 3 && Random.value < 0.01f && !goldenAppleFallen) {
			type = 6; // Golden Apple!!
			goldenAppleFallen = true;
		}
		vegObjects[i] = Instantiate(vegInitObject);
		vegObjects[i].SetActive (true);
		// Fruit hides its earth bump, starts at half scale, and has its planted time moved back by
		// 5400 s, so with a current time its remaining grow time is already zero.
		if (type >= 3) {
			vegObjects[i].GetComponentsInChildren<MeshRenderer>()[0].enabled = false;
			vegPlantedTime[i] = time - vegGrowTime*60; // fruit and golden apple grows faster
			float tmpGS = 0.5f;
			vegObjects[i].transform.localScale = new Vector3(tmpGS, tmpGS, tmpGS);
		} else {
			vegObjects[i].GetComponentsInChildren<MeshRenderer>()[1].material.SetTexture ("_MainTex", plantedVegTextures[type]);
			vegPlantedTime[i] = time;			
		}
		vegObjects[i].transform.position = spawnPosition;
		vegGrowthComplete[i] = false;
		vegID[i] = type;
		
		// Only filling a fresh slot at the end raises totalVeg; reusing a hole leaves the count
		// unchanged.
		if (i == totalVeg)
			totalVeg++;
		return true;
	}
	
	private void updateFarming() {
		for (int i = 0; i < totalVeg; i++) {
			if (vegObjects[i] == null)
				continue;
			if (vegGrowthComplete[i])
				continue;
			TextMesh timeToGrow = vegObjects[i].GetComponentInChildren<TextMesh>();
			// DateTime ticks are 100 ns each, so dividing by 10,000,000 gives whole seconds.
			long currentTime =  (System.DateTime.UtcNow.Ticks/10000000);

			// A planted time more than 5400 s in the future is clamped to 5400 s in the past,
			// which is exactly one grow period, so that plant finishes on this pass.
			if (vegPlantedTime[i] - currentTime > 1.5f*60f*60f) // 1.5 hours
				vegPlantedTime[i] = currentTime - (long)(1.5f*60f*60f);

			long growRemain = vegGrowTime*60 - (pbs.systemTime - vegPlantedTime[i]);
			
			if (growRemain <= 0) {
				timeToGrow.text = "";
				growthScale = 3.0f;
				vegObjects[i].GetComponentsInChildren<MeshRenderer>()[1].material.SetTexture ("_MainTex", plantedVegTextures[vegID[i]]);
				vegGrowthComplete[i] = true;
			} else {
				// growRemain is in seconds, so 3725 splits into 62 and 5 and is shown as "62:05".
				int hours = (int)(growRemain / 60);
				int minutes = (int)(growRemain % 60);
				
				Vector3 textpos = timeToGrow.gameObject.transform.position;
				// Bit 2 of the x position alternates between neighbouring columns two units apart:
				// at x 4 the label sits at height 4, at x 6 at height 5.
				if (((int)(textpos.x) & 2) == 0) { //make sure neighbours dont clash
					textpos.y = 4.0f;
				} else {
					textpos.y = 5.0f;
				}
				timeToGrow.gameObject.transform.position = textpos;
				
				if (hours < 10) {
					timeToGrow.text = "0" + hours;
				} else {
					timeToGrow.text = "" + hours;
				}
				if (minutes < 10) {
					timeToGrow.text += ":0" + minutes;
				} else {
					timeToGrow.text += ":" + minutes;
				}
				
				// Scale rises linearly from 1 at planting to 3 after one grow period; 2700 s into
				// a 5400 s period gives 2.0.
				growthScale = 1.0f + ((float)(pbs.systemTime - vegPlantedTime[i]) / (vegGrowTime* 60)) * 2;
				if (growthScale >= 3.0) {
					growthScale = 3.0f;
					vegObjects[i].GetComponentsInChildren<MeshRenderer>()[1].material.SetTexture ("_MainTex", plantedVegTextures[vegID[i]]);
					vegGrowthComplete[i] = true;
				}
			}
			Vector3 growthSize = new Vector3(growthScale,growthScale,growthScale);
			Vector3 currentREALpos = vegObjects[i].transform.position;
			vegObjects[i].GetComponentsInChildren<MeshRenderer>()[1].transform.localScale = growthSize;
			// The mesh centre is lifted by scale/4 for fruit and scale/2 for vegetables, which at
			// full scale 3 is 0.75 and 1.5.
			if (vegID[i] >= 3) { // fruit
				currentREALpos.y = growthScale / 4;
			} else {
				currentREALpos.y = growthScale / 2;
			}
			vegObjects[i].GetComponentsInChildren<MeshRenderer>()[1].transform.position = currentREALpos;
		}
	}

	/// <summary>
	/// Hides the first renderer, the same earth bump that createVeg hides for fruit.
	/// </summary>
	public void removeEarthBump(int i) {
		vegObjects[i].GetComponentsInChildren<MeshRenderer>()[0].enabled = false;
	}

	/// <summary>
	/// Each live plant writes three characters (type, x, z) and then whatever pbs.saveTime writes,
	/// which returns the next free index; the buffer allows 16 characters per slot.
	/// </summary>
	public void saveFarming() {
		int i,j = 0;
		int lindex = -1;
		
		char[] saveData = new char[totalVeg*16];
		if (totalVeg == 0) {
			saveData = new char[16];
		}

		for (i=0; i<totalVeg; i++) {
			if (vegObjects[i] == null) {
				continue;
			}
			
			// Adding 1 keeps a potato (type 0) from being written as '\0', which marks the end of
			// the data.
			saveData[j] = (char)(vegID[i]+1);
			// Folds a coordinate to a non-negative odd or even value, then adds 1: x -6 stores 7
			// and then 8, and x 6 stores 6 and then 7; loadFarming subtracts 1 and reads an odd
			// value as negative.
			if (vegObjects[i].transform.position.x < 0) {
				saveData[j+1] = (char)(0-(int)vegObjects[i].transform.position.x + 1);
			} else {
				saveData[j+1] = (char)((int)vegObjects[i].transform.position.x);
			}
			saveData[j+1] += (char)(1);
			if (vegObjects[i].transform.position.z < 0) {
				saveData[j+2] = (char)(0-(int)vegObjects[i].transform.position.z + 1);
			} else {
				saveData[j+2] = (char)((int)vegObjects[i].transform.position.z );
			}
			saveData[j+2] += (char)(1);
			j += 3;
			
			j = pbs.saveTime(saveData, vegPlantedTime[i], j);
		}
		
		// loadFarming stops at the first '\0' it finds where a type character would start.
		saveData[j] = '\0';
		saveData[j+1] = '\0';
		string newsave = new string(saveData);
		PreviewLabs.PlayerPrefs.SetString ("Veg", newsave);
	}
	
	/// <summary>
	/// Reverses saveFarming record by record. Restored plants keep their saved planted time, so
	/// updateFarming works out how far they have grown.
	/// </summary>
	public void loadFarming() {
		int off = 0;
		int i = 0;
		
		int gridx;
		int gridz;
		int type;
		long planttimesave;
		
		char[] saveData = new char[16000];
		
		string data = PreviewLabs.PlayerPrefs.GetString ("Veg");
		
		// When GetString returns null there is no save, and starter crops are planted instead.
		if (data != null) {
			saveData = data.ToCharArray ();
			while (i < saveData.Length && saveData[i] != '\0') {
				type = (int)(saveData[i]-1);
				gridx = (int)(saveData[i+1]-1);
				if ((gridx & 1) == 1) {
					gridx--;
					gridx = 0-gridx;
				}
				gridz = (int)(saveData[i+2]-1);
				if ((gridz & 1) == 1) {
					gridz--;
					gridz = 0-gridz;
				}
				i+=3;
				
				// loadTime returns the index after the time field and leaves the value in
				// pbs.retTime.
				i = pbs.loadTime(saveData, i);
				planttimesave = pbs.retTime;
				
				// Saved coordinates are world positions, so halving them turns them back into the
				// grid units that createVeg doubles.
				createVeg(type, gridx/2, gridz/2, planttimesave, true);
			}
		} else {
			// initial creation of some vegetables
 			initSomeVeggies();
		}
	}

	/// <summary>
	/// Makes six attempts to plant a random vegetable (type 0-2) using the finder around (0, 0,
	/// -80) with 80. A zero result means no spot was found. Planting 90 minutes back makes the
	/// crops start fully grown.
	/// </summary>
	private void initSomeVeggies() {
		Vector3 pos;
		for (int a=6; a>0; a--) {
			pos = pbs.findRandomOpenAreaPositionNoHardGround(new Vector3(0, 0, -80), 80);
			if (pos != Vector3.zero)
				createVeg((int)(Random.value*3), (int)pos.x / 2, (int)pos.z / 2, pbs.systemTime - 90*60, false);
		}
	}

	
	public string getFruitAndVegName(int type) {
		return fruitAndVegNames[type];
	}
	
	public string getFruitAndVegNameUI(int type) {
		return fruitAndVegNamesUI[type];
	}

	public int getTotalAvailableVeg() { // only fully grown
		int total = 0;

		for (int i=0; i<totalVeg; i++) {
			if (vegObjects[i] != null && vegGrowthComplete[i])
				total++;
		}

		return total;
	}

	public int getTotalVeg() {
		
		int total = 0;
		
		for (int i=0; i<totalVeg; i++) {
			if (vegObjects[i] != null)
				total++;
		}
		
		return total;
	}

	/// <summary>
	/// Counts growing and grown plants of this type, then adds the store's sold count for the same
	/// type.
	/// </summary>
	public int getTotalAvailableVegType(int type) {
		int total = 0;
		
		for (int i=0; i<totalVeg; i++) {
			if (vegObjects[i] != null && vegID[i] == type) {
				total++;
			}
		}

		total += pbs.storeInteractionControl.getTotalSoldFoodType(type);
		return total;
	}

	public int getTotalHarvestableVegType(int type) {
		int total = 0;
		
		for (int i=0; i<totalVeg; i++) {
			if (vegObjects[i] != null && vegID[i] == type) {
				if (vegGrowthComplete[i])
					total++;
			}
		}
		return total;
	}

	/// <summary>
	/// Returns the slot of the closest grown plant that is strictly within maxDistance, or -1 if
	/// there is none.
	/// </summary>
	public int getNearestHarvestableVeg(Vector3 point, float maxDistance) {
		int nearest = -1;
		
		float shortestDist = 9999.0f;
		int nearIndex = -1;

		nearest = 0;
		for (int i=0; i<totalVeg; i++) {
			if (vegObjects[i] != null && vegGrowthComplete[i]) {
				float tdist = Vector3.Distance(vegObjects[i].transform.position, point);
				if (tdist < shortestDist) {
					if (tdist < maxDistance) { 
						shortestDist = tdist;
						nearIndex = i;
					}
				}
			}
		}
		return nearIndex;
	}

	/// <summary>
	/// Retries up to totalVeg+100 times to hit a slot that is live, grown and not the golden apple;
	/// returns -1 when there are no plants or the retries run out.
	/// </summary>
	public int getRandomVeg() {
		int tryformax = totalVeg+100;

		if (totalVeg == 0)
			return -1;

		int index = (int)(Random.value * totalVeg);
		while ((vegObjects[index] == null || !vegGrowthComplete[index] || vegID[index] == 6) && (tryformax > 0)) { // we don't take away the golden apple...
			index = (int)(Random.value * totalVeg);
			tryformax--;
		}
		if (tryformax == 0)
			return -1;
		return index;
	}

	/// <summary>
	/// Destroys every fruit object but leaves its slot data; once Unity has destroyed the object it
	/// compares equal to null, so the other loops skip that slot and createVeg can refill it.
	/// </summary>
	public void fiveOClockReset() {
		for (int i=0; i<totalVeg; i++) {
			if (vegObjects[i] != null) {
				if (vegID[i] >= 3)
					Destroy(vegObjects[i]); // kill off fruit bushes
			}
		}
		goldenAppleFallen = false; // create a new one (maybe)
	}
	
	/// <summary>
	/// Compares truncated world x and z, so pos is expected in world units, not grid units.
	/// </summary>
	public bool vegExistsAt(Vector3 pos) {
		for (int i=0; i<totalVeg; i++) {
			if (vegObjects[i] != null) {
				if ((int)pos.x == (int)vegObjects[i].transform.position.x) {
					if ((int)pos.z == (int)vegObjects[i].transform.position.z) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Every slot above id moves down one place, so any index held elsewhere for a later plant now
	/// points one place too far.
	/// </summary>
	public void removeVeg(int id) {
		Destroy(vegObjects[id]);
		for (int i=id; i<totalVeg-1; i++) {
			vegObjects[i] = vegObjects[i+1];
			vegID[i] = vegID[i+1];
			vegPlantedTime[i] = vegPlantedTime[i+1];
			vegGrowthComplete[i] = vegGrowthComplete[i+1];
		}
		totalVeg--;
	}
}
