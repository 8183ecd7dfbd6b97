/*
 * Keeps every mineral in parallel fixed arrays indexed 0 to totalMinerals - 1: its object, type,
 * hits left, cave flag and sparkle. A mineral starts either loose or hidden in a rock.
 * testAxeHitMineral counts a rock's hits down and, at zero, swaps the rock for the mineral and a
 * sparkle. Cave minerals are shown or hidden together, and isVisible gates finding, collecting and
 * hitting them. saveMinerals and restoreMinerals keep the whole set in the "Minerals" string of
 * the PreviewLabs prefs, five characters per mineral. removeMineral shifts later entries down, so
 * indices change across a removal.
 */
using UnityEngine;

public class MineralControl : MonoBehaviour {

	// Mineral ids follow DialogText.mineralNames (1-49, 0 unused); museum jars by rarity: 14, 17, 18.
	const int MAXMINERALS = 128;
	const int MAXTOWNMINERALS = 24;

	int[] mineralRarity = {0, 2,2,2,2,0, 0,0,1,1,1, 1,1,0,1,1, 0,2,1,0,1, 1,2,1,2,0, 2,1,2,2,0, 0,0,1,0,2, 0,2,0,2,1, 1,2,1,1,0, 2,2,2,2};
	/// <summary>
	/// Coin value by rarity index; for example a rarity-1 mineral is worth 125.
	/// </summary>
	int[] mineralValueByRarity = {50, 125, 300};

	public PlayerBehaviourScript pbs;
	public GameObject[] minerals;
	public Texture[] mineralUIIcons;
	public GameObject sparkle;
	public GameObject rock;
	public GameObject goldenRock;
	public Vector3[] caveMineralLocations;

	public int totalMinerals;
	public GameObject[] mineralObjects = new GameObject[MAXMINERALS];
	int[] mineralID = new int[MAXMINERALS];
	int[] rockHits = new int[MAXMINERALS];
	bool[] mineralInCave = new bool[MAXMINERALS];
	GameObject[] mineralSparkle = new GameObject[MAXMINERALS];
	bool caveMineralsOn;

	int rnd(int n) {
		int r = (int)(Random.value * n);
		// Random.value can return 1, so r is clamped; with n 49 a value of 1 gives 48.
		return r >= n ? n - 1 : r;
	}

	public int getMineralID(int i) {
		return mineralID[i];
	}

	public string getMineralName(int type) {
		string[] names = pbs.dialogControl.dt.mineralNames;
		return type >= 0 && type < names.Length ? names[type] : string.Empty;
	}

	public int getMineralRarity(int type) {
		return type >= 0 && type < mineralRarity.Length ? mineralRarity[type] : 0;
	}

	public string getMineralTrivia(int type) {
		string[] trivia = pbs.dialogControl.dt.mineralTrivia;
		return type >= 0 && type < trivia.Length ? trivia[type] : string.Empty;
	}

	public int getMineralValue(int type) {
		if(type <= 0 || type >= mineralRarity.Length) {
			return 0;
		}
		return mineralValueByRarity[mineralRarity[type]];
	}

	public int getRandomMineral() {
		float r = Random.value;
		// Picks rarity 0 with chance 0.6, 1 with 0.3 and 2 with 0.1.
		int rarity = r < 0.6f ? 0 : (r < 0.9f ? 1 : 2);
		int type = 1 + rnd(mineralRarity.Length - 1);
		// Draws types 1 to length - 1 until one of the chosen rarity comes up.
		while(mineralRarity[type] != rarity) {
			type = 1 + rnd(mineralRarity.Length - 1);
		}
		return type;
	}

	bool isVisible(int i) {
		return mineralObjects[i] != null && (!mineralInCave[i] || caveMineralsOn);
	}

	public Vector3 getNearestMineral() {
		// Minerals 9999 or more away are never found, and Vector3.zero comes back when no mineral
		// is visible.
		float best = 9999f;
		Vector3 found = Vector3.zero;
		for(int i = 0; i < totalMinerals; i++) {
			if(!isVisible(i)) {
				continue;
			}
			float d = Vector3.Distance(mineralObjects[i].transform.position, pbs.player.transform.position);
			if(d < best) {
				best = d;
				found = mineralObjects[i].transform.position;
			}
		}
		return found;
	}

	public bool isMineralCollectable(int i) {
		return isVisible(i) && rockHits[i] == 0;
	}

	public void removeMineral(int i) {
		if(i < 0 || i >= totalMinerals) {
			return;
		}
		if(mineralObjects[i] != null) {
			Destroy(mineralObjects[i]);
		}
		if(mineralSparkle[i] != null) {
			Destroy(mineralSparkle[i]);
		}
		for(int j = i; j < totalMinerals - 1; j++) {
			mineralObjects[j] = mineralObjects[j + 1];
			mineralID[j] = mineralID[j + 1];
			rockHits[j] = rockHits[j + 1];
			mineralInCave[j] = mineralInCave[j + 1];
			mineralSparkle[j] = mineralSparkle[j + 1];
		}
		totalMinerals--;
		mineralObjects[totalMinerals] = null;
		mineralSparkle[totalMinerals] = null;
	}

	// hitsLeft 0 is a loose mineral ready to pick up, otherwise it is still inside its rock
	int addMineral(int type, Vector3 pos, int hitsLeft, bool inCave) {
		// Returns -1, adding nothing, when the arrays are full or the type is outside 1 to length
		// - 1.
		if(totalMinerals >= MAXMINERALS || type <= 0 || type >= mineralRarity.Length) {
			return -1;
		}
		int i = totalMinerals;
		totalMinerals++;
		mineralID[i] = type;
		rockHits[i] = hitsLeft;
		mineralInCave[i] = inCave;
		mineralSparkle[i] = null;
		if(hitsLeft > 0) {
			// A rarity-2 mineral sits in the golden rock when one is set, otherwise in the plain
			// rock.
			GameObject prefab = mineralRarity[type] == 2 && goldenRock != null ? goldenRock : rock;
			mineralObjects[i] = Instantiate(prefab) as GameObject;
			mineralObjects[i].transform.position = pos;
		} else {
			exposeMineral(i, pos);
		}
		// Also covers loose minerals, whose object exposeMineral has just activated.
		mineralObjects[i].SetActive(!inCave || caveMineralsOn);
		return i;
	}

	void exposeMineral(int i, Vector3 pos) {
		// The prefab is chosen by type; the mineral sits at height 0.5 and its sparkle 0.75 above
		// it.
		pos.y = 0.5f;
		mineralObjects[i] = Instantiate(minerals[mineralID[i]]) as GameObject;
		mineralObjects[i].transform.position = pos;
		mineralObjects[i].SetActive(true);
		mineralSparkle[i] = Instantiate(sparkle) as GameObject;
		Vector3 sp = pos;
		sp.y += 0.75f;
		mineralSparkle[i].transform.position = sp;
		mineralSparkle[i].SetActive(!mineralInCave[i] || caveMineralsOn);
	}

	int hitsForRock(int type) {
		// For example rarity 2 with pickaxe level 1 needs 4 hits, and with pickaxe level 5 it
		// needs max(1, 0), which is 1.
		return Mathf.Max(1, 3 + mineralRarity[type] - pbs.pickaxeLevel);
	}

	public void restoreMinerals() {
		// Removing from the end means the shifting inside removeMineral never moves an entry past
		// the loop.
		for(int i = totalMinerals - 1; i >= 0; i--) {
			removeMineral(i);
		}
		string load = PreviewLabs.PlayerPrefs.GetString("Minerals");
		if(load == null) {
			return;
		}
		char[] buffer = load.ToCharArray();
		// Each group is type+1, x, z, hits+1, then 2 for cave or 1 for town. SetString cut off the
		// saved trailing zeros, so the loop usually ends when fewer than five characters remain.
		// For example type 7 at (3, -2) in a town rock with 2 hits reads 8, 7, 6, 3, 1.
		for(int g = 0; g + 4 < buffer.Length; g += 5) {
			if(buffer[g] == 0) {
				break;
			}
			Vector3 pos = new Vector3(decodeCoord(buffer[g + 1]), 0f, decodeCoord(buffer[g + 2]));
			addMineral(buffer[g] - 1, pos, buffer[g + 3] - 1, buffer[g + 4] == 2);
		}
	}

	public void saveMinerals() {
		char[] buffer = new char[MAXMINERALS * 5 + 2];
		int g = 0;
		for(int i = 0; i < totalMinerals; i++) {
			if(mineralObjects[i] == null) {
				continue;
			}
			Vector3 pos = mineralObjects[i].transform.position;
			// Each field is offset so that none is 0, since SetString would end the string there.
			buffer[g] = (char)(mineralID[i] + 1);
			buffer[g + 1] = encodeCoord(pos.x);
			buffer[g + 2] = encodeCoord(pos.z);
			buffer[g + 3] = (char)(rockHits[i] + 1);
			buffer[g + 4] = (char)(mineralInCave[i] ? 2 : 1);
			g += 5;
		}
		buffer[g] = (char)0;
		buffer[g + 1] = (char)0;
		PreviewLabs.PlayerPrefs.SetString("Minerals", new string(buffer, 0, g + 2));
	}

	// even for positive, odd for negative, never 0 (0 ends the saved string)
	char encodeCoord(float v) {
		int c = Mathf.RoundToInt(v);
		// For example 3 becomes 7, -3 becomes 8 and 0 becomes 1; positions are rounded to whole
		// units, so 2.6 is saved as 3.
		return (char)((c < 0 ? -c * 2 + 1 : c * 2) + 1);
	}

	float decodeCoord(char ch) {
		int c = ch - 1;
		// Inverts encodeCoord: 8 gives c 7, which is odd, so the result is -(6 / 2), which is -3.
		return (c & 1) == 1 ? -((c - 1) / 2) : c / 2;
	}

	public void spawnMineralInRock(int type, Vector3 pos) {
		for(int i = 0; i < totalMinerals; i++) {
			// Replaces only the first town mineral within 1 unit of pos.
			if(mineralObjects[i] != null && !mineralInCave[i] && Vector3.Distance(mineralObjects[i].transform.position, pos) < 1f) {
				removeMineral(i);
				break;
			}
		}
		addMineral(type, pos, hitsForRock(type), false);
	}

	public void spawnRandomCaveMinerals(bool visible) {
		// Walks backwards for the same reason as restoreMinerals.
		for(int i = totalMinerals - 1; i >= 0; i--) {
			if(mineralInCave[i]) {
				removeMineral(i);
			}
		}
		if(caveMineralLocations == null) {
			return;
		}
		// Set before adding, so addMineral gives each new cave mineral the matching active state.
		caveMineralsOn = visible;
		for(int n = 0; n < caveMineralLocations.Length; n++) {
			int type = getRandomMineral();
			addMineral(type, caveMineralLocations[n], hitsForRock(type), true);
		}
	}

	// pos zero picks a free spot in town; inRock hides it in a rock for the pickaxe, outdoors false puts it in the cave
	public void spawnRandomMineral(int type, Vector3 pos, bool inRock, bool outdoors) {
		// A zero position asks for a random open spot, and a zero answer from
		// findRandomOpenAreaPosition means no spot, so nothing spawns.
		if(pos == Vector3.zero) {
			pos = pbs.findRandomOpenAreaPosition(false);
			if(pos == Vector3.zero) {
				return;
			}
		}
		pos.y = 0f;
		addMineral(type, pos, inRock ? hitsForRock(type) : 0, !outdoors);
	}

	public void spawnRandomMinerals(int count) {
		int existing = 0;
		for(int i = 0; i < totalMinerals; i++) {
			if(!mineralInCave[i]) {
				existing++;
			}
		}
		// Stops at 24 town minerals; with 20 present and count 10, at most 4 are added, and a
		// spawn that finds no spot still counts.
		for(int n = 0; n < count && existing < MAXTOWNMINERALS; n++, existing++) {
			spawnRandomMineral(getRandomMineral(), Vector3.zero, true, true);
		}
	}

	public Vector3 testAxeHitMineral(Vector3 bladePos) {
		for(int i = 0; i < totalMinerals; i++) {
			if(!isVisible(i) || rockHits[i] == 0) {
				continue;
			}
			Vector3 pos = mineralObjects[i].transform.position;
			Vector3 ground = bladePos;
			// Distance is measured in the horizontal plane. The first rock within 2.5 takes one
			// hit and its position is returned; Vector3.zero means nothing was hit.
			ground.y = pos.y;
			if(Vector3.Distance(ground, pos) > 2.5f) {
				continue;
			}
			rockHits[i]--;
			if(rockHits[i] == 0) {
				Destroy(mineralObjects[i]);
				exposeMineral(i, pos);
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_BREAK_ROCK);
			}
			return pos;
		}
		return Vector3.zero;
	}

	public void turnOffCaveMinerals() {
		setCaveMinerals(false);
	}

	public void turnOnCaveMinerals() {
		setCaveMinerals(true);
	}

	void setCaveMinerals(bool on) {
		// The flag is kept so that minerals added later follow the same visibility.
		caveMineralsOn = on;
		for(int i = 0; i < totalMinerals; i++) {
			if(!mineralInCave[i]) {
				continue;
			}
			if(mineralObjects[i] != null) {
				mineralObjects[i].SetActive(on);
			}
			if(mineralSparkle[i] != null) {
				mineralSparkle[i].SetActive(on);
			}
		}
	}
}
