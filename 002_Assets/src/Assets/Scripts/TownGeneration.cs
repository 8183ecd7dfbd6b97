using UnityEngine;
using System.Collections.Generic;

// On the "New Town" object. The town lies on x -250..250, z -214..196 (see PathfindingControl for the grid):
// town square around (0,-83), shop row along z -38 (fronts at z -54), botanical garden (-4,-172), lake (-200,-180),
// river along z 31..37 crossed by the bridge at x -142, Northern Lands beyond it (forest, second lake, stone circle, cave).
public class TownGeneration : MonoBehaviour {
	public const int TREE1 = 0;
	public const int TREE2 = 1;
	public const int TREE3 = 2;
	public const int APPLETREE = 3;

	public PlayerBehaviourScript pbs;

	public GameObject[] townObjects;	// prefabs indexed by TREE1, TREE2, TREE3, APPLETREE
	public GameObject shadow;
	public GameObject buildingPlotPrefab;
	public GameObject benchPrefab;
	public GameObject lakeBenchPrefab;

	public GameObject tent;
	public GameObject boutiqueOld;
	public GameObject boutiqueNew;
	public GameObject allButterflies;

	public GameObject[] buildingPlots;
	public float totalBuildingPlots;
	public GameObject[] benches;
	public GameObject[] lakeBenches1;

	public Vector3 botGardenPos = new Vector3(-4, 0, -172);
	public Vector3 lake1Pos = new Vector3(-200, 0, -180);
	public Vector3 lake2Pos = new Vector3(120, 0, 110);
	public Vector3 forest2Pos = new Vector3(-140, 0, 108);

	public Vector3[] townFeaturePositions;
	public int townFeaturePositionsLen;

	private Vector3 townSquarePos = new Vector3(0, 0, -83);
	private Vector3 townSquareSize = new Vector3(60, 1000, 56);
	private Vector3 tentPos = new Vector3(42, 0, -100);
	private Vector3 boutiquePos = new Vector3(-70, 0, -38);

	// house plots: the house is built north of the plot (up to z+31), its door facing south
	private Vector3[] plotPositions = {
		new Vector3(64, 0, -110), new Vector3(90, 0, -110), new Vector3(116, 0, -110), new Vector3(142, 0, -110),
		new Vector3(90, 0, -66), new Vector3(116, 0, -66), new Vector3(142, 0, -66), new Vector3(168, 0, -66),
		new Vector3(-64, 0, -110), new Vector3(-90, 0, -110), new Vector3(-116, 0, -110), new Vector3(-142, 0, -110),
		new Vector3(-96, 0, -66), new Vector3(-122, 0, -66), new Vector3(-148, 0, -66), new Vector3(-174, 0, -66)};

	private Vector3[] benchPositions = {
		new Vector3(-24, 0, -70), new Vector3(-24, 0, -96), new Vector3(24, 0, -70), new Vector3(24, 0, -96),
		new Vector3(-10, 0, -106), new Vector3(10, 0, -106), new Vector3(-18, 0, -158), new Vector3(10, 0, -158)};
	private float[] benchAngles = {90, 90, 270, 270, 0, 0, 0, 0};

	private Vector3[] lakeBenchPositions = {new Vector3(-180, 0, -180), new Vector3(-196, 0, -160), new Vector3(-210, 0, -160)};
	private float[] lakeBenchAngles = {270, 0, 0};

	// places the NPCs walk to: the square, the fronts of town hall, store, museum, bank and boutique, garden, lake
	private Vector3[] featureSpots = {
		new Vector3(0, 0, -83), new Vector3(6, 0, -54), new Vector3(35, 0, -54), new Vector3(65, 0, -54),
		new Vector3(-30, 0, -54), new Vector3(-70, 0, -54), new Vector3(-8, 0, -154), new Vector3(-182, 0, -156)};

	// under the eaves of the shop row
	private Vector3[] shelterPositions = {
		new Vector3(6, 0, -49), new Vector3(35, 0, -49), new Vector3(65, 0, -49), new Vector3(-30, 0, -49), new Vector3(-70, 0, -49)};

	private Vector3[] grassPatches = {new Vector3(-28, 0, -166), new Vector3(-44, 0, -134), new Vector3(204, 0, -70)};

	private List<GameObject> hiddenObjects = new List<GameObject>();

	public void CreateTown() {
		int i;

		buildingPlots = new GameObject[plotPositions.Length];
		for (i = 0; i < plotPositions.Length; i++) {
			buildingPlots[i] = placeObject(buildingPlotPrefab, plotPositions[i], 0f);
			BuildingPlotControl bpc = buildingPlots[i].GetComponent<BuildingPlotControl>();
			bpc.pbs = pbs;
			bpc.plotNumber = i;
		}
		totalBuildingPlots = buildingPlots.Length;

		for (i = 0; i < benchPositions.Length; i++) {
			GameObject bench = placeObject(benchPrefab, benchPositions[i], benchAngles[i]);
			bench.tag = "Bench";
			blockObject(bench);
		}
		for (i = 0; i < lakeBenchPositions.Length; i++) {
			GameObject bench = placeObject(lakeBenchPrefab, lakeBenchPositions[i], lakeBenchAngles[i]);
			bench.tag = "Lake Bench1";
			blockObject(bench);
		}
		benches = GameObject.FindGameObjectsWithTag("Bench");
		lakeBenches1 = GameObject.FindGameObjectsWithTag("Lake Bench1");

		moveIntoTown(tent, tentPos);
		if (tent.activeSelf) {
			blockObject(tent);
		}
		moveIntoTown(boutiqueOld, boutiquePos);
		moveIntoTown(boutiqueNew, boutiquePos);
		boutiqueOld.SetActive(true);
		boutiqueNew.SetActive(false);
		blockObject(boutiqueOld);
		moveIntoTown(allButterflies, botGardenPos);

		townFeaturePositions = (Vector3[])featureSpots.Clone();
		townFeaturePositionsLen = townFeaturePositions.Length;

		if (PreviewLabs.PlayerPrefs.GetString("Grass") == null) {
			createGrassPatches();
		}

		pbs.treeControl.initialiseTrees();
		if (PreviewLabs.PlayerPrefs.GetString("Trees") != null) {
			pbs.treeControl.loadTrees();
		}
	}

	GameObject placeObject(GameObject prefab, Vector3 pos, float angle) {
		GameObject go = Instantiate(prefab) as GameObject;
		go.SetActive(true);
		go.transform.position = pos;
		go.transform.rotation = Quaternion.Euler(0f, angle, 0f);
		go.transform.parent = transform;
		return go;
	}

	void moveIntoTown(GameObject go, Vector3 pos) {
		go.transform.position = pos;
		go.transform.parent = transform;
	}

	void blockObject(GameObject go) {
		pbs.pfc.blockColliders(go.GetComponentsInChildren<Collider>());
	}

	// the first game's tall grass, laid on the 2 unit grid like PBS.createGrass
	void createGrassPatches() {
		int n = 0;
		for (int p = 0; p < grassPatches.Length; p++) {
			for (int z = -4; z <= 4; z += 2) {
				for (int x = -4; x <= 4; x += 2) {
					GameObject g = Instantiate(pbs.grassInitObject[(n >> 3) % 3]) as GameObject;
					g.SetActive(true);
					g.tag = "Grass";
					g.transform.position = new Vector3(grassPatches[p].x + x, -0.05f, grassPatches[p].z + z);
					n++;
				}
			}
		}
	}

	public Vector3 getRandomShelterPosition(int npc) {
		Vector3 pos = shelterPositions[(int)(Random.value * shelterPositions.Length) % shelterPositions.Length];
		pos.x += (npc % 5) * 2f - 4f;
		return pos;
	}

	// after the party decorations are gone: clear the square and block what still stands on it
	public void rebuildTownSquareCollision() {
		Bounds square = new Bounds(townSquarePos, townSquareSize);
		pbs.pfc.updateNodes(square, 0);
		Collider[] cols = (Collider[])FindObjectsOfType(typeof(Collider));
		List<Collider> standing = new List<Collider>();
		for (int i = 0; i < cols.Length; i++) {
			if (cols[i].bounds.Intersects(square)) {
				standing.Add(cols[i]);
			}
		}
		pbs.pfc.blockColliders(standing.ToArray());
	}

	// the town root is switched off by the caller; this hides what lives outside it (trees, plants, veg, houses, grass)
	public void turnOffAllTown() {
		hideAll(pbs.treeControl.trees, pbs.treeControl.totalTrees);
		hideAll(pbs.plantControl.plantObject, pbs.plantControl.totalPlants);
		hideAll(pbs.farmingControl.vegObjects, pbs.farmingControl.totalVeg);
		GameObject[] found = GameObject.FindGameObjectsWithTag("House");
		hideAll(found, found.Length);
		found = GameObject.FindGameObjectsWithTag("HouseAll");
		hideAll(found, found.Length);
		found = GameObject.FindGameObjectsWithTag("Grass");
		hideAll(found, found.Length);
	}

	public void turnOnAllTown() {
		for (int i = 0; i < hiddenObjects.Count; i++) {
			if (hiddenObjects[i] != null) {
				hiddenObjects[i].SetActive(true);
			}
		}
		hiddenObjects.Clear();
	}

	void hideAll(GameObject[] objects, int total) {
		if (objects == null) {
			return;
		}
		for (int i = 0; i < total && i < objects.Length; i++) {
			if (objects[i] != null && objects[i].activeSelf) {
				objects[i].SetActive(false);
				hiddenObjects.Add(objects[i]);
			}
		}
	}
}
