using UnityEngine;

// The town's walkable grid: 1 unit nodes over x,z -256..256 (town, Northern Lands and the interior rooms at x 142..242, z 180..248).
// A node value of 0 is walkable, anything else is blocked (ObjectPathController.updateAllGraphs: set -> 0, else height).
// A path is written to the caller's pathBank as x,z pairs in hundredths; pathLength[0] is the number of points and
// pathLocation[0] the point being walked to; pathLocation[0] > pathLength[0] once the end is reached.
public class PathfindingControl : MonoBehaviour {
	public const int GRIDSIZE = 512;
	public const float GRIDORIGIN = -256f;
	const int SNAPRANGE = 3;

	private int[] nodes;
	private int[] gScore;
	private int[] parent;
	private int[] openStamp;
	private int[] closedStamp;
	private int[] heapNode;
	private int[] heapF;
	private int heapCount;
	private int searchStamp;
	private int[] area;			// connected walkable areas, so a search for an unreachable node fails at once
	private bool areasDirty;

	private static readonly int[] dirX = {1, -1, 0, 0, 1, 1, -1, -1};
	private static readonly int[] dirZ = {0, 0, 1, -1, 1, -1, 1, -1};

	public void InitializePathfinder() {
		int n = GRIDSIZE * GRIDSIZE;
		nodes = new int[n];
		gScore = new int[n];
		parent = new int[n];
		openStamp = new int[n];
		closedStamp = new int[n];
		heapNode = new int[n];
		heapF = new int[n];
		area = new int[n];
		searchStamp = 0;
		blockColliders((Collider[])FindObjectsOfType(typeof(Collider)));
	}

	// colliders that stand on the ground: not the ground and path layers, the entrance layer 16, layer 29, grass or characters
	public static bool isObstacle(Collider c) {
		if (c == null || !c.enabled || c.GetComponentsInParent<CharacterController>().Length > 0) {
			return false;
		}
		int layer = c.gameObject.layer;
		if (layer == (int)Layers.TERRAIN || layer == (int)Layers.PATH || layer == 16 || layer == 29) {
			return false;
		}
		return c.gameObject.tag != "Grass";
	}

	public void blockColliders(Collider[] cols) {
		for (int i = 0; i < cols.Length; i++) {
			if (!isObstacle(cols[i])) {
				continue;
			}
			Bounds b = cols[i].bounds;
			Vector3 s = b.size;
			s.x += 1f;
			s.z += 1f;
			b.size = s;
			updateNodes(b, 1);
		}
	}

	int gridX(float x) {
		return (int)Mathf.Floor(x - GRIDORIGIN);
	}

	bool inGrid(int x, int z) {
		return x >= 0 && z >= 0 && x < GRIDSIZE && z < GRIDSIZE;
	}

	bool open(int x, int z) {
		return inGrid(x, z) && nodes[z * GRIDSIZE + x] == 0;
	}

	// node range whose centres lie inside the bounds (x,z only); at least the node under the centre
	void nodeRange(Bounds b, out int x0, out int z0, out int x1, out int z1) {
		x0 = -(int)Mathf.Floor(GRIDORIGIN + 0.5f - b.min.x);
		x1 = (int)Mathf.Floor(b.max.x - GRIDORIGIN - 0.5f);
		z0 = -(int)Mathf.Floor(GRIDORIGIN + 0.5f - b.min.z);
		z1 = (int)Mathf.Floor(b.max.z - GRIDORIGIN - 0.5f);
		if (x0 > x1) {
			x0 = x1 = gridX(b.center.x);
		}
		if (z0 > z1) {
			z0 = z1 = gridX(b.center.z);
		}
	}

	bool areaOpen(Bounds b) {
		int x0, z0, x1, z1;
		nodeRange(b, out x0, out z0, out x1, out z1);
		for (int z = z0; z <= z1; z++) {
			for (int x = x0; x <= x1; x++) {
				if (!open(x, z)) {
					return false;
				}
			}
		}
		return true;
	}

	public bool getWalkable(Vector3 pos) {
		return open(gridX(pos.x), gridX(pos.z));
	}

	public bool getWalkableLarge(Vector3 pos, float size) {
		return areaOpen(new Bounds(pos, new Vector3(size, 1f, size)));
	}

	public bool getFreeArea(Bounds b) {
		return areaOpen(b);
	}

	public void updateNodes(Bounds b, int nodeValue) {
		updateNodesSave(b, nodeValue);
	}

	// returns the previous values of the changed nodes, row by row over the bounds (outside the grid reads as 1)
	public int[] updateNodesSave(Bounds b, int nodeValue) {
		int x0, z0, x1, z1;
		nodeRange(b, out x0, out z0, out x1, out z1);
		int[] old = new int[(x1 - x0 + 1) * (z1 - z0 + 1)];
		int i = 0;
		areasDirty = true;
		for (int z = z0; z <= z1; z++) {
			for (int x = x0; x <= x1; x++) {
				if (inGrid(x, z)) {
					old[i] = nodes[z * GRIDSIZE + x];
					nodes[z * GRIDSIZE + x] = nodeValue;
				}
				else {
					old[i] = 1;
				}
				i++;
			}
		}
		return old;
	}

	// nearest walkable node within SNAPRANGE rings, -1 if none
	int snapToWalkable(int x, int z) {
		if (open(x, z)) {
			return z * GRIDSIZE + x;
		}
		for (int r = 1; r <= SNAPRANGE; r++) {
			for (int dz = -r; dz <= r; dz++) {
				for (int dx = -r; dx <= r; dx++) {
					if ((dx == -r || dx == r || dz == -r || dz == r) && open(x + dx, z + dz)) {
						return (z + dz) * GRIDSIZE + x + dx;
					}
				}
			}
		}
		return -1;
	}

	void labelAreas() {
		System.Array.Clear(area, 0, area.Length);
		int label = 0;
		for (int seed = 0; seed < nodes.Length; seed++) {
			if (nodes[seed] != 0 || area[seed] != 0) {
				continue;
			}
			label++;
			area[seed] = label;
			heapNode[0] = seed;
			int count = 1;
			while (count > 0) {
				int cur = heapNode[--count];
				int cx = cur % GRIDSIZE;
				int cz = cur / GRIDSIZE;
				for (int d = 0; d < 4; d++) {
					int nx = cx + dirX[d];
					int nz = cz + dirZ[d];
					if (open(nx, nz) && area[nz * GRIDSIZE + nx] == 0) {
						area[nz * GRIDSIZE + nx] = label;
						heapNode[count++] = nz * GRIDSIZE + nx;
					}
				}
			}
		}
		areasDirty = false;
	}

	void heapPush(int node, int f) {
		if (heapCount == heapNode.Length) {
			System.Array.Resize(ref heapNode, heapCount * 2);
			System.Array.Resize(ref heapF, heapCount * 2);
		}
		int i = heapCount++;
		while (i > 0) {
			int p = (i - 1) >> 1;
			if (heapF[p] <= f) {
				break;
			}
			heapNode[i] = heapNode[p];
			heapF[i] = heapF[p];
			i = p;
		}
		heapNode[i] = node;
		heapF[i] = f;
	}

	int heapPop() {
		int top = heapNode[0];
		heapCount--;
		int node = heapNode[heapCount];
		int f = heapF[heapCount];
		int i = 0;
		while (true) {
			int c = i * 2 + 1;
			if (c >= heapCount) {
				break;
			}
			if (c + 1 < heapCount && heapF[c + 1] < heapF[c]) {
				c++;
			}
			if (f <= heapF[c]) {
				break;
			}
			heapNode[i] = heapNode[c];
			heapF[i] = heapF[c];
			i = c;
		}
		heapNode[i] = node;
		heapF[i] = f;
		return top;
	}

	static int heuristic(int x, int z, int tx, int tz) {
		int dx = System.Math.Abs(x - tx);
		int dz = System.Math.Abs(z - tz);
		return dx > dz ? 14 * dz + 10 * (dx - dz) : 14 * dx + 10 * (dz - dx);
	}

	// A* (8 directions, no corner cutting) from (startX,startZ) to (targetX,targetZ); returns 1 and fills the path, 0 if none
	public int FindPath(int[] pathBank, int[] pathLocation, int[] pathLength, float startX, float startZ, float targetX, float targetZ) {
		int start = snapToWalkable(gridX(startX), gridX(startZ));
		int target = snapToWalkable(gridX(targetX), gridX(targetZ));
		if (start < 0 || target < 0) {
			return 0;
		}
		if (areasDirty) {
			labelAreas();
		}
		if (area[start] != area[target]) {
			return 0;
		}
		int tx = target % GRIDSIZE;
		int tz = target / GRIDSIZE;
		bool found = start == target;

		searchStamp++;
		heapCount = 0;
		gScore[start] = 0;
		parent[start] = -1;
		openStamp[start] = searchStamp;
		heapPush(start, heuristic(start % GRIDSIZE, start / GRIDSIZE, tx, tz));
		while (!found && heapCount > 0) {
			int cur = heapPop();
			if (closedStamp[cur] == searchStamp) {
				continue;
			}
			closedStamp[cur] = searchStamp;
			if (cur == target) {
				found = true;
				break;
			}
			int cx = cur % GRIDSIZE;
			int cz = cur / GRIDSIZE;
			for (int d = 0; d < 8; d++) {
				int nx = cx + dirX[d];
				int nz = cz + dirZ[d];
				if (!open(nx, nz)) {
					continue;
				}
				if (d >= 4 && (!open(nx, cz) || !open(cx, nz))) {
					continue;
				}
				int next = nz * GRIDSIZE + nx;
				if (closedStamp[next] == searchStamp) {
					continue;
				}
				int g = gScore[cur] + (d >= 4 ? 14 : 10);
				if (openStamp[next] == searchStamp && gScore[next] <= g) {
					continue;
				}
				openStamp[next] = searchStamp;
				gScore[next] = g;
				parent[next] = cur;
				heapPush(next, g + heuristic(nx, nz, tx, tz));
			}
		}
		if (!found) {
			return 0;
		}

		int count = 0;
		for (int n = target; n != start; n = parent[n]) {
			count++;
		}
		if (count == 0) {
			count = 1;
		}
		if (count * 2 > pathBank.Length) {
			return 0;
		}
		int node = target;
		for (int i = count - 1; i >= 0; i--) {
			pathBank[i * 2] = Mathf.RoundToInt((GRIDORIGIN + node % GRIDSIZE + 0.5f) * 100f);
			pathBank[i * 2 + 1] = Mathf.RoundToInt((GRIDORIGIN + node / GRIDSIZE + 0.5f) * 100f);
			node = parent[node] < 0 ? node : parent[node];
		}
		// end exactly on the tapped point when it is walkable itself
		if (open(gridX(targetX), gridX(targetZ))) {
			pathBank[count * 2 - 2] = Mathf.RoundToInt(targetX * 100f);
			pathBank[count * 2 - 1] = Mathf.RoundToInt(targetZ * 100f);
		}
		pathLength[0] = count;
		pathLocation[0] = 0;
		return 1;
	}

	Vector3 pathPoint(int[] pathBank, int i, float y) {
		return new Vector3(pathBank[i * 2] / 100f, y, pathBank[i * 2 + 1] / 100f);
	}

	// the point to head for; moves on to the next point once within reach of the current one
	public Vector3 getNextPathPoint(int[] pathBank, int[] pathLocation, int[] pathLength, Vector3 pos) {
		int n = pathLength[0];
		if (pathLocation[0] >= n) {
			pathLocation[0] = n + 1;
			return pos;
		}
		Vector3 p = pathPoint(pathBank, pathLocation[0], pos.y);
		float reach = pathLocation[0] == n - 1 ? 0.5f : 1f;
		if (new Vector2(p.x - pos.x, p.z - pos.z).magnitude < reach) {
			pathLocation[0]++;
			if (pathLocation[0] >= n) {
				pathLocation[0] = n + 1;
				return p;
			}
			p = pathPoint(pathBank, pathLocation[0], pos.y);
		}
		return p;
	}

	public Vector3[] getPathPoints(int[] pathBank, int[] pathLength) {
		int n = pathLength[0];
		if (n <= 0) {
			return null;
		}
		Vector3[] points = new Vector3[n];
		for (int i = 0; i < n; i++) {
			points[i] = pathPoint(pathBank, i, 0f);
		}
		return points;
	}
}
