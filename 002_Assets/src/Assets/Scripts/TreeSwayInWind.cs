using UnityEngine;

//Script is to simulate Tree Swaying in the wind
public class TreeSwayInWind : MonoBehaviour
{
    float swaytree;
    float swayamount;
    float windspeed;
    float treespringback;
    Vector3 swayDirection = Vector3.zero;
    Vector3 winddirection = Vector3.zero;
    Quaternion branchRotationInit = Quaternion.identity;
    Quaternion branchRotationMove = Quaternion.identity;
    GameObject theWindObject, theLeaves;
    theWind theWindForLeaf;
    public PlayerBehaviourScript pbs;

    // Use this for initialization
    void Start()
    {
        // Start fails unless an object tagged "The Wind" exists with a theWind component.
        theWindObject = GameObject.FindGameObjectWithTag("The Wind");
        theWindForLeaf = theWindObject.GetComponent<theWind>();
        // pbs must be assigned before Start runs.
        theLeaves = pbs.blowingLeaves;
        // Each tree starts at its own random angle, 0 to 360.
        swaytree = Random.value * 360;
        winddirection = theWindObject.transform.position;


        branchRotationInit = transform.localRotation;
        treespringback = 1;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
