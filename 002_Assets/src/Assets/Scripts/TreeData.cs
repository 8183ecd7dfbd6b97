using UnityEngine;

public class TreeData : MonoBehaviour
{
    public PlayerBehaviourScript pbs;
    public bool initialised = false;
    public long bornTime;
	public int hasFallen = 0; // tree or branches have fallen, reduce bonus for both
	public int treeType; // 3- willow, 4- stripy, 5- standard, 6- conifer
	public int treeGrowthCycle;
	public float treeSize = 1f;
	public float scale = 1f;
	public GameObject subObject;
	public GameObject[] fruit;
	public Texture[] fruitTextures;
	/// <summary>
	/// Three offsets, at x -2, 0 and 2, so dropped fruit land apart rather than on one spot.
	/// </summary>
	public Vector3[] droppedFruitOffsets = new Vector3[] { new Vector3(-2, 0, 2), new Vector3(0, 0, -2), new Vector3(2, 0, 2) }; 
	void Start()
	{
	}
	void Update()
	{
	}
}
