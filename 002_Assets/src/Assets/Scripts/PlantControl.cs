/*
 * Keeps up to 256 plants in parallel slot arrays indexed by the same number: id, grid cell, game
 * object, model, planting, watering and fertiliser times, and a grown flag. Update ticks once a
 * second and passes pbs.systemTime to updatePlants, which copies rain into watering, rescales
 * every growing flower, tracks weeds in the botanical garden and, when fiveOClockReset has been
 * set, sets back dry flowers and runs cross-breeding. Cross-breeding, random placement and loading
 * all go through createPlant, which reuses a slot whose object is null. Cells are two world units
 * wide, so cell (3, 5) stands at world (6, 0, 10).
 */
using UnityEngine;

public class PlantControl : MonoBehaviour {

	// Plant ids follow DialogText.plantNames: 0-22 the collectable flowers (museum jars by rarity: 5, 4, 8, 6),
	// 23/24 weeds, 25-27 trees, 28 knotweed, 29 the Legendary Black Orchid, 30-32 fruit trees.
	const int MAXPLANTS = 256;
	const int TOTALFLOWERS = 23;
	/// <summary>
	/// Both times are 86400 time units: a flower planted that long ago is fully grown, and a
	/// watering older than one DAY counts as dry.
	/// </summary>
	const long GROWTIME = 24 * 60 * 60;
	const long DAY = 24 * 60 * 60;
	const float BOTANICALGARDENSIZE = 12f;

	/// <summary>
	/// Indexed by plant id: 0-4 common, 5-8 rarity 1, 9-16 rarity 2, 17-22 rarity 3, then the
	/// non-flowers (id 29 is rarity 3).
	/// </summary>
	int[] plantRarity = {0,0,0,0,0, 1,1,1,1, 2,2,2,2,2,2,2,2, 3,3,3,3,3,3, 0,0,0,0,0,0,3,0,0,0};
	int[] plantValueByRarity = {30, 75, 150, 300};
	int[] seedValueByRarity = {25, 50, 100, 200};
	/// <summary>
	/// Indexed by id minus TOTALFLOWERS, so ids 23..32 map to entries 0..9; id 29 reads entry 6,
	/// worth 500.
	/// </summary>
	int[] otherPlantValue = {0, 0, 40, 40, 40, 0, 500, 50, 50, 50};
	/// <summary>
	/// The eight neighbouring cells, read in pairs by spawnCrossBreed from a random starting entry.
	/// </summary>
	int[] neighbourX = {-1, 0, 1, -1, 1, -1, 0, 1};
	int[] neighbourZ = {-1, -1, -1, 0, 0, 1, 1, 1};

	public PlayerBehaviourScript pbs;
	public GameObject plants;
	public Texture[] plantTextures;
	public Texture[] seedTextures;
	public bool fiveOClockReset;
	public bool weedsInBotanicalGarden;

	public int totalPlants;
	public int[] plantID = new int[MAXPLANTS];
	public int[] plantX = new int[MAXPLANTS];
	public int[] plantZ = new int[MAXPLANTS];
	public GameObject[] plantObject = new GameObject[MAXPLANTS];
	public long[] plantedTime = new long[MAXPLANTS];
	public long[] plantWateredTime = new long[MAXPLANTS];
	public int[] plantFertilized = new int[MAXPLANTS];
	public bool[] plantGrowthComplete = new bool[MAXPLANTS];
	Transform[] plantModel = new Transform[MAXPLANTS];

	float nextUpdateTime;

	void Update() {
		if(pbs == null || !pbs.ready || Time.time < nextUpdateTime) {
			return;
		}
		nextUpdateTime = Time.time + 1f;
		updatePlants(pbs.systemTime);
	}

	/// <summary>
	/// Random.value can be exactly 1, which would give n; the clamp keeps the result in 0..n-1.
	/// </summary>
	int rnd(int n) {
		int r = (int)(Random.value * n);
		return r >= n ? n - 1 : r;
	}

	bool isWeed(int id) {
		return id == 23 || id == 24 || id == (int)HUDControl.UIPlantID.PLANT29;
	}

	bool isFlower(int id) {
		return id < TOTALFLOWERS || id == 29;
	}

	bool plantAt(int x, int z) {
		for(int i = 0; i < totalPlants; i++) {
			if(plantObject[i] != null && plantX[i] == x && plantZ[i] == z) {
				return true;
			}
		}
		return false;
	}

	// objectType is the inventory kind it came from (1 seed, 2 plant); growth follows plantedTime either way
	public void createPlant(int objectType, int id, int x, int z, long planted, bool hidden, long watered, long fertilized) {
		if(id < 0 || id >= plantRarity.Length) {
			return;
		}
		int n;
		for(n = 0; n < totalPlants; n++) {
			if(plantObject[n] == null) {
				break;
			}
		}
		if(n >= MAXPLANTS) {
			return;
		}
		if(n == totalPlants) {
			totalPlants++;
		}
		plantID[n] = id;
		plantX[n] = x;
		plantZ[n] = z;
		plantedTime[n] = planted;
		plantWateredTime[n] = watered;
		plantFertilized[n] = (int)fertilized;
		plantGrowthComplete[n] = false;

		plantObject[n] = Instantiate(plants) as GameObject;
		plantObject[n].transform.position = new Vector3(x * 2, 0f, z * 2);
		MeshRenderer[] mr = plantObject[n].GetComponentsInChildren<MeshRenderer>(true);
		plantModel[n] = mr[1].transform;
		mr[1].material.SetTexture("_MainTex", plantTextures[id]);
		plantObject[n].SetActive(!hidden);
		updatePlant(n, pbs.systemTime);
		weedsInBotanicalGarden |= isWeed(id) && isObjectInBotanicalGarden(plantObject[n]);
	}

	/// <summary>
	/// Only ids below TOTALFLOWERS grow: 12 hours of a 24-hour GROWTIME give growth 0.5 and scale
	/// 0.25 + 0.75 * 0.5 = 0.625, clamped to 1 from a full day on. Every other id, Black Orchid
	/// included, is grown at once.
	/// </summary>
	void updatePlant(int i, long time) {
		if(plantID[i] < TOTALFLOWERS) {
			float growth = (float)(time - plantedTime[i]) / (float)GROWTIME;
			plantGrowthComplete[i] = growth >= 1f;
			float s = 0.25f + 0.75f * Mathf.Clamp01(growth);
			plantModel[i].localScale = new Vector3(s, s, s);
		} else {
			plantGrowthComplete[i] = true;
		}
	}

	public void updatePlants(long time) {
		// The daily flag is cleared here, so the daily steps run once for each time it is set.
		bool daily = fiveOClockReset;
		fiveOClockReset = false;
		bool raining = pbs.weather == PlayerBehaviourScript.weatherType.RAINING;
		bool weedsInGarden = false;
		for(int i = 0; i < totalPlants; i++) {
			if(plantObject[i] == null) {
				continue;
			}
			if(raining && plantID[i] < TOTALFLOWERS) {
				plantWateredTime[i] = time;
			}
			// rare plants need water every day: a growing plant left dry loses the day
			if(daily && plantID[i] < TOTALFLOWERS && !plantGrowthComplete[i] && plantWateredTime[i] < time - DAY) {
				// Moving plantedTime a DAY later takes a day of growth back; a flower planted at 0
				// and found dry at 100000 drops from full growth to 13600 / 86400.
				plantedTime[i] += DAY;
			}
			updatePlant(i, time);
			if(isWeed(plantID[i]) && isObjectInBotanicalGarden(plantObject[i])) {
				weedsInGarden = true;
			}
		}
		// Recomputed from all plants each tick, so removing the last weed from the garden clears
		// it.
		weedsInBotanicalGarden = weedsInGarden;
		if(daily) {
			crossBreedPlants(time);
		}
	}

	// Watered neighbouring flowers sometimes seed a cross-breed overnight; fertilised pairs can breed a rarer one.
	void crossBreedPlants(long time) {
		bool[] bred = new bool[MAXPLANTS];
		// The count is taken before the pass, so plants appended while breeding are not visited in
		// it.
		int count = totalPlants;
		for(int i = 0; i < count; i++) {
			if(!canBreed(i, time) || bred[i]) {
				continue;
			}
			for(int j = 0; j < count; j++) {
				if(j == i || bred[j] || !canBreed(j, time) || Mathf.Abs(plantX[i] - plantX[j]) > 1 || Mathf.Abs(plantZ[i] - plantZ[j]) > 1) {
					continue;
				}
				// Each plant i rolls once, with its first eligible neighbour; the break after the
				// roll means a miss does not move on to another neighbour.
				if(Random.value < 0.3f) {
					// The child takes the higher parent rarity, raised by one when both parents
					// are fertilised, up to 3: parents of rarity 1 and 2, both fertilised, give
					// rarity 3.
					int rarity = Mathf.Max(plantRarity[plantID[i]], plantRarity[plantID[j]]);
					if(plantFertilized[i] > 0 && plantFertilized[j] > 0 && rarity < 3) {
						rarity++;
					}
					// Fertiliser is used up, and both parents are marked, only when a free cell
					// was found; otherwise they may try again with later plants.
					if(spawnCrossBreed(plantX[i], plantZ[i], rarity, time)) {
						plantFertilized[i] = 0;
						plantFertilized[j] = 0;
						bred[i] = true;
						bred[j] = true;
					}
				}
				break;
			}
		}
	}

	bool canBreed(int i, long time) {
		// A fully grown flower watered within the last DAY.
		return plantObject[i] != null && plantID[i] < TOTALFLOWERS && plantGrowthComplete[i] && plantWateredTime[i] >= time - DAY;
	}

	bool spawnCrossBreed(int x, int z, int rarity, long time) {
		// The eight neighbours are tried once each from a random start, so a crowded plant does
		// not always seed in the same direction.
		int start = rnd(8);
		for(int k = 0; k < 8; k++) {
			int cx = x + neighbourX[(start + k) % 8];
			int cz = z + neighbourZ[(start + k) % 8];
			Vector3 cell = new Vector3(cx * 2, 0f, cz * 2);
			if(plantAt(cx, cz) || pbs.farmingControl.vegExistsAt(cell) || !pbs.pfc.getWalkable(cell)) {
				continue;
			}
			// The seedling starts as planted and watered now, and is hidden while the player is
			// inside.
			createPlant(1, getRandomPlantOfRarity(rarity), cx, cz, time, pbs.isInside, time, 0);
			return true;
		}
		return false;
	}

	int getRandomPlantOfRarity(int rarity) {
		// Draws flower ids until one has the asked-for rarity.
		int id = rnd(TOTALFLOWERS);
		while(plantRarity[id] != rarity) {
			id = rnd(TOTALFLOWERS);
		}
		return id;
	}

	public void enablePlants(bool on) {
		for(int i = 0; i < totalPlants; i++) {
			if(plantObject[i] != null) {
				plantObject[i].SetActive(on);
			}
		}
	}

	public Vector3 getClosestWeedToPlayer() {
		// With no weed, or none nearer than 9999, Vector3.zero is returned.
		float best = 9999f;
		Vector3 found = Vector3.zero;
		for(int i = 0; i < totalPlants; i++) {
			if(plantObject[i] == null || !isWeed(plantID[i])) {
				continue;
			}
			float d = Vector3.Distance(plantObject[i].transform.position, pbs.player.transform.position);
			if(d < best) {
				best = d;
				found = plantObject[i].transform.position;
			}
		}
		return found;
	}

	public string getPlantName(int id) {
		string[] names = pbs.dialogControl.dt.plantNames;
		return id >= 0 && id < names.Length ? names[id] : string.Empty;
	}

	public int getPlantRarity(int id) {
		return id >= 0 && id < plantRarity.Length ? plantRarity[id] : 0;
	}

	public string getPlantTrivia(int id) {
		string[] trivia = pbs.dialogControl.dt.plantTrivia;
		return id >= 0 && id < trivia.Length ? trivia[id] : string.Empty;
	}

	public int getPlantValue(int id) {
		if(id < 0 || id >= plantRarity.Length) {
			return 0;
		}
		if(id < TOTALFLOWERS) {
			return plantValueByRarity[plantRarity[id]];
		}
		return otherPlantValue[id - TOTALFLOWERS];
	}

	public int getSeedValue(int id) {
		return seedValueByRarity[getPlantRarity(id)];
	}

	public int getRandomCommonSeed() {
		return getRandomPlantOfRarity(0);
	}

	public int getRandomPlant() {
		float r = Random.value;
		// 60% common, 25% rarity 1, 10% rarity 2, 5% rarity 3.
		return getRandomPlantOfRarity(r < 0.6f ? 0 : (r < 0.85f ? 1 : (r < 0.95f ? 2 : 3)));
	}

	public int getTotalPlants() {
		int n = 0;
		for(int i = 0; i < totalPlants; i++) {
			if(plantObject[i] != null && isFlower(plantID[i])) {
				n++;
			}
		}
		return n;
	}

	public void initRandomEventPlant(float range, float x, float z, int count, HUDControl.UIPlantID id) {
		for(int n = 0; n < count; n++) {
			placeRandomPlant((int)id, range, x, z, false);
		}
	}

	// range around (x, z), how many, weeds or common flowers
	public void initRandomPlants(int range, float x, float z, int count, bool weeds) {
		for(int n = 0; n < count; n++) {
			// Weeds pick id 23 or 24 at random; flowers a common one.
			placeRandomPlant(weeds ? 23 + rnd(2) : getRandomCommonSeed(), range, x, z, weeds);
		}
	}

	void placeRandomPlant(int id, float range, float x, float z, bool weed) {
		// Up to five tries; a zero vector from findRandomOpenAreaPositionNoHardGround counts as no
		// position found.
		for(int tries = 0; tries < 5; tries++) {
			Vector3 pos = pbs.findRandomOpenAreaPositionNoHardGround(new Vector3(x, 0f, z), range);
			if(pos == Vector3.zero) {
				continue;
			}
			pos = pbs.getGridPos(pos);
			// The snapped world position is halved to a cell index.
			int gx = (int)(pos.x / 2);
			int gz = (int)(pos.z / 2);
			if(plantAt(gx, gz) || pbs.farmingControl.vegExistsAt(pos)) {
				continue;
			}
			// Planted a full GROWTIME ago, so the plant appears fully grown; weeds get watering
			// time 0, flowers are watered now.
			long t = pbs.systemTime - GROWTIME;
			createPlant(2, id, gx, gz, t, pbs.isInside, weed ? 0 : pbs.systemTime, 0);
			return;
		}
	}

	public bool isObjectInBotanicalGarden(GameObject go) {
		Vector3 bg = pbs.generatedTown.botGardenPos;
		Vector3 p = go.transform.position;
		// A square 24 units wide centred on botGardenPos, tested on x and z only.
		return Mathf.Abs(p.x - bg.x) < BOTANICALGARDENSIZE && Mathf.Abs(p.z - bg.z) < BOTANICALGARDENSIZE;
	}

	public Vector3 pickRandomPlantLandingPoint(Vector3 pos, float range) {
		int[] found = new int[MAXPLANTS];
		int total = 0;
		for(int i = 0; i < totalPlants; i++) {
			if(plantObject[i] != null && isFlower(plantID[i]) && plantGrowthComplete[i] &&
				Vector3.Distance(plantObject[i].transform.position, pos) < range) {
				found[total++] = i;
			}
		}
		Vector3 p;
		if(total == 0) {
			// Without a grown flower in range, a random point within a quarter of range of pos on
			// each axis: ±37.5 for range 150.
			p = pos + new Vector3(-range / 4f + Random.value * range / 2f, 0f, -range / 4f + Random.value * range / 2f);
		} else {
			p = plantObject[found[rnd(total)]].transform.position;
		}
		p.y = 1f;
		return p;
	}

	public Vector3 pickRandomWeedLandingPoint() {
		int[] found = new int[MAXPLANTS];
		int total = 0;
		for(int i = 0; i < totalPlants; i++) {
			if(plantObject[i] != null && isWeed(plantID[i])) {
				found[total++] = i;
			}
		}
		if(total == 0) {
			// With no weed, falls back to grown flowers within 150 of the player.
			return pickRandomPlantLandingPoint(pbs.player.transform.position, 150f);
		}
		Vector3 p = plantObject[found[rnd(total)]].transform.position;
		p.y = 0.5f;
		return p;
	}

	// the first renderer of a plant is its mound of earth; it stays in the ground when the plant is pulled
	public void removeEarthBump(int i) {
		if(plantObject[i] == null) {
			return;
		}
		MeshRenderer[] mr = plantObject[i].GetComponentsInChildren<MeshRenderer>(true);
		if(mr.Length > 1) {
			mr[0].enabled = false;
		}
	}
}
