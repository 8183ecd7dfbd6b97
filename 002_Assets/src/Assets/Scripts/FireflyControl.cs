/*
 * Moves an insect that wanders in short hops near its spot and flees from the player, using a
 * CharacterController plus the path finder on pbs. As a museum exhibit it hovers around its start
 * point while the collection marks it as tapped, then settles back and idles. Otherwise it waits
 * for pbs.ready to place itself once. Each frame after that it checks its caught and pocket state
 * through aic, switches to escape when a player without a net comes close, and steers toward
 * gotoPosition while the child mesh bobs. It picks a new target every one to two seconds, and once
 * escaping and off screen it is despawned through aic.
 */
using UnityEngine;

public class FireflyControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	public GameObject flyObject;
	public AllInsectControl aic;
	
	private bool escape = false;

	/// <summary>
	/// Distance at which a player without a net makes the insect flee.
	/// </summary>
	public float proximity = 6.0f;
	public float escapeMaxSpeed = 6.0f;
	public float normalMaxSpeed = 3.0f;
	private float flyCurrentSpeed = 1.0f;
	public float range = 10.0f;
	private bool backOffTree = false;
	private float moveSpeed = 0;
	private Vector3 backOffPos = Vector3.zero;
	private float thisRepathRate;
	

	private GameObject thisTarget;
	private GameObject originalTarget;
	private Vector3 gotoPosition = Vector3.zero;
	
	/// <summary>
	/// Rate for the vMove bob angle; it is reset to a random value from 1 to 11 after each full
	/// cycle.
	/// </summary>
	private float osc = 200.0f;
	
	public int id;
	public bool onWeed = false;
	
	private float holdPosition;
	private float waitForUnCollide;
	private bool ready = false;

	
	private bool landOnWeed;
	private float onWeedTime;

	private float vMove;

	public bool isExhibit = false;
	private float exhibitMoveTime;
	private Vector3 exhibitMoveTo = Vector3.zero;
	private Vector3 flyStart = Vector3.zero;
	private float exhibitYMoveTo;
	private Vector3 eMove = Vector3.zero;
	private Vector3 eMove2 = Vector3.zero;

	// Use this for initialization
	void Start () {
		flyObject.GetComponent<Animation>()["Idle"].speed = 1f;
		flyObject.GetComponent<Animation>()["Flying"].speed = 4f;
		flyObject.GetComponent<Animation>().Play("Flying"); 
		flyStart = transform.position;
		gotoPosition = transform.position;
		controller = GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
		if (isExhibit) {
			// tapped[id] holds a time; until Time.time passes it, the insect moves to a new point
			// within ±0.5 of flyStart at a height of 0.5-1.5, choosing a new one every 0.25-0.75
			// s.
			if (pbs.museumCollections.tapped[id] > Time.time) {
				if (exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time) {
					exhibitMoveTo = flyStart + new Vector3(-0.5f +Random.value*1.0f, 0, -0.5f + Random.value*1.0f);
					exhibitMoveTime = Time.time + 0.25f + Random.value*0.5f;
					exhibitYMoveTo = 0.5f + Random.value*1.0f;
				}
				flyObject.GetComponent<Animation>().Play("Flying");
				
				transform.position = Vector3.SmoothDamp(transform.position, exhibitMoveTo, ref eMove, 0.5f);
				flyObject.transform.localPosition = Vector3.SmoothDamp(flyObject.transform.localPosition, new Vector3(0, exhibitYMoveTo, 0), ref eMove2, 0.5f);
				RotateTowards(exhibitMoveTo - flyObject.transform.position, 10.0f);
			} else {
				// After the tap expires the mesh sinks back to the root and switches to Idle once
				// it is within 0.1 of the ground.
				flyObject.transform.localPosition = Vector3.SmoothDamp(flyObject.transform.localPosition, new Vector3(0, 0, 0), ref eMove, 0.5f);
				if (flyObject.transform.localPosition.y < 0.1f) {
					flyObject.GetComponent<Animation>().CrossFade("Idle");
				}
			}				
			
			float globalScale = 0.5f;
			transform.localScale = new Vector3(globalScale, globalScale, globalScale);
			
			// Clears the mesh pitch so the exhibit stays level.
			Quaternion tmpQuat = flyObject.transform.rotation;
			Vector3 tmpEu = tmpQuat.eulerAngles;
			tmpEu.x = 0;
			tmpQuat.eulerAngles = tmpEu;
			flyObject.transform.rotation = tmpQuat;
			return;
		}
		// One-time placement once pbs is ready: the root drops to height 0.3, but only if that
		// move is under 50, and the mesh is raised 5 above it and centred.
		if (!ready) {
			if (pbs.ready) {
				if (!isExhibit) {
					Vector3 fp = transform.position;
					float currentY = fp.y;
					fp.y = 0.3f; // on the ground
					if (Vector3.Distance(transform.position, fp) < 50) {
						transform.position = fp;
					}
					fp.y = 5.0f; //otherwise it is under the ground!
					fp.x = 0.0f; // center it
					fp.z = 0.0f;
					flyObject.transform.localPosition = fp;
					gotoPosition = transform.position;
				}
				ready = true;
			}
			return;
		}
		
		// Frame-time factor relative to 40 fps; it equals 1 when smoothDeltaTime is 0.025 and
		// scales the lerp and acceleration rates below.
		float testFramerate = Time.smoothDeltaTime * 40;
		
		// if caught or in pocket
		if (aic.getInsectOutOfPocket(id)) {
			// A caught insect that is out of the pocket starts at speed 2, while one still caught
			// keeps its mesh at the root and skips the rest of the update.
			moveSpeed = 2.0f; // get some acceleration going also, otherwise it feels jerky
			backOffTree = false;
		} else if (aic.getInsectCaught(id)) {
			flyObject.transform.localPosition = new Vector3(0,0,0);
			return;
		}
		
		
		if (!pbs.playerHasNet) {
			// Once set, escape stays true within this class.
			if (!escape && Vector3.Distance(pbs.player.transform.position, transform.position) < proximity) {
				escape = true;
				onWeedTime = 0;
			}
		}
		
		Vector3 movement = CalculateVelocity(transform.position);
		
		Vector3 targetPos = gotoPosition;
		Vector3 currentPos = transform.position;
		
		// Zeroing y keeps the heading change to yaw only.
		targetPos.y = 0;
		currentPos.y = 0;
		RotateTowards(targetPos - currentPos, 1.0f);
		
		if (escape) {
			Vector3 scrPos = pbs.maincamera.WorldToScreenPoint(transform.position);
			// Unity screen y starts at the bottom, so this tests 40 pixels past the left, right
			// and bottom edges.
			if (scrPos.x < (int)(0-40) || scrPos.x > (int)(Screen.width+40) || scrPos.y < (int)(0-40)) { // bottom is OK
				aic.despawnInsect(id);
			}
		}
		
		Vector3 moveDir = Vector3.zero;
		
		// Forward direction from yaw: sine gives x and cosine gives z.
		float rotOffset = transform.rotation.eulerAngles.y;
		
		moveDir.x += Mathf.Sin(rotOffset * Mathf.Deg2Rad);
		moveDir.z += Mathf.Cos(rotOffset * Mathf.Deg2Rad);
		
		// vMove advances by 50·osc degrees per second; wrapping past 360 also picks a new osc.
		vMove += Time.smoothDeltaTime * osc * 50;
		if (vMove >= 360.0f) {
			vMove -= 360.0f;
			osc = 1.0f + Random.value * 10.0f;
		}
		
		// Within 2 of the target with landOnWeed set, the wobble stops and the mesh eases to
		// gotoPosition.y instead of hovering around 3 ±0.5.
		if (landOnWeed && Vector3.Distance(currentPos, targetPos) < 2.0f) {
			// if over weed, do not bounce
		} else {
			moveDir.x += Mathf.Sin(vMove * Mathf.Deg2Rad);
			moveDir.z += Mathf.Cos(vMove * Mathf.Deg2Rad);
		}
		
		Vector3 mypos = flyObject.transform.localPosition;
		
		if (landOnWeed && Vector3.Distance(currentPos, targetPos) < 2.0f) {
			mypos.y = Mathf.Lerp(mypos.y, gotoPosition.y, testFramerate/10);
		} else {
			mypos.y = Mathf.Lerp(mypos.y, 3.0f + Mathf.Sin(vMove * Mathf.Deg2Rad)*0.5f, testFramerate/10);
		}
		flyObject.transform.localPosition = mypos;
		
		// SimpleMove uses only the horizontal part of the speed and applies gravity.
		controller.SimpleMove(moveDir * moveSpeed * 1.0f);
		
		// Fleeing always uses escapeMaxSpeed; normal flight uses a random speed from 1 to
		// 1+normalMaxSpeed.
		if (thisRepathRate < Time.time) {
			if (escape) {
				getEscapeTargetVector();
			} else {
				getGotoPosition(transform.position);
			}
			
			flyCurrentSpeed = 1.0f + Random.value * normalMaxSpeed;
			if (escape) {
				flyCurrentSpeed = escapeMaxSpeed;
				thisRepathRate = Time.time + 1.0f + Random.value*1.0f;
			} else {
				thisRepathRate = Time.time + 1.0f + Random.value*1.0f;
			}
		}
		
		// Escape speeds up linearly until it reaches escapeMaxSpeed, while normal flight eases
		// toward flyCurrentSpeed.
		if (escape) {
			if (moveSpeed < escapeMaxSpeed) {
				moveSpeed += testFramerate/30;
			}
		} else {
			moveSpeed = Mathf.Lerp(moveSpeed, flyCurrentSpeed, testFramerate/30);
		}
	}
	
	/// <summary>
	/// Slerps toward dir, then keeps only the yaw.
	/// </summary>
	void RotateTowards(Vector3 dir, float rotspeed) {
		Quaternion rot = transform.rotation;
		Quaternion tdir = Quaternion.LookRotation(dir);
		rot = Quaternion.Slerp(rot, tdir, rotspeed*Time.deltaTime);
		Vector3 fixRot = rot.eulerAngles;
		fixRot.z = 0;
		fixRot.x = 0;
		rot = Quaternion.Euler(fixRot);
		transform.rotation = rot;
		
	}
	
	/// <summary>
	/// Builds the vector from the insect to the player (using the player's y) at length 20, and
	/// passes its negation with 80 to findRandomOpenAreaPosition; the result becomes both
	/// pathTarget and gotoPosition.
	/// </summary>
	private void getEscapeTargetVector() {
		Vector3 targetPos = pbs.player.transform.position;
		
		float vecX =  targetPos.x - transform.position.x;
		float vecZ =  targetPos.z - transform.position.z;
		
		Vector3 escapeVec = new Vector3 (vecX, targetPos.y, vecZ);
		escapeVec.Normalize();
		
		escapeVec *= 20;
		
		pathTarget = pbs.findRandomOpenAreaPosition(-escapeVec, 80);
		
		gotoPosition = pathTarget;
	}
	
	/// <summary>
	/// Picks a point within ±2 on x and z at height 0.3; pathTarget follows only when that point is
	/// under 50 away.
	/// </summary>
	private void getGotoPosition(Vector3 startPos) {
		gotoPosition.x = transform.position.x - 2.0f + Random.value * 4.0f;
		gotoPosition.z = transform.position.z - 2.0f + Random.value * 4.0f;
		gotoPosition.y = 0.3f;
		if (Vector3.Distance(transform.position, gotoPosition) < 50) {
			pathTarget = gotoPosition;
		}
	}
	
	bool noPathFound = false;
	
	public Vector3 pathTarget;
	
	/// <summary>
	/// Buffers shared by FindPath and getNextPathPoint; the one-element arrays act as by-reference
	/// ints for the path cursor and length.
	/// </summary>
	int[] pathBank = new int[4000];
	int[] pathLocation = {0};
	int[] pathLength = {0};
	
	/// <summary>
	/// FindPath reporting 1 counts as success; any other result sets noPathFound, which makes
	/// CalculateVelocity return zero.
	/// </summary>
	bool doSearchPath() {
		int i;
		
		noPathFound = false;
		
		int success = pbs.pfc.FindPath(pathBank, pathLocation, pathLength, 
		                               transform.position.x, transform.position.z, 
		                               pathTarget.x, pathTarget.z);
		
		
		if (success == 1) {
			return true;
		}
		
		noPathFound = true;
		Debug.Log ("No path found from "+transform.position+" to "+pathTarget);
		return false;
	}
	
	private Vector3 targetDirection = Vector3.zero;
	private CharacterController controller;
	
	/// <summary>
	/// Velocity toward the next path node, scaled by 7.5.
	/// </summary>
	private Vector3 CalculateVelocity(Vector3 currentPos) {
		float velocity = 5.0f;
		if (noPathFound)
			return Vector3.zero;
		Vector3 nextNode = pbs.pfc.getNextPathPoint(pathBank, pathLocation, pathLength, transform.position);
		
		targetDirection = nextNode-currentPos;
		
		return (nextNode - currentPos) * velocity * 1.5f;
	}

}
