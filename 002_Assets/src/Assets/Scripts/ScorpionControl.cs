/*
 * Moves one ground insect with a CharacterController. It waits for pbs.ready, and in exhibit mode
 * it shuffles near its start when tapped. While caught it stays pinned in the pocket. Within
 * proximity of a player without a net it flees, and otherwise it wanders between random points
 * within range. Update skips all work when the player is more than 50 units away.
 */
using UnityEngine;

// for treebeetles :-)
public class ScorpionControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	public GameObject treeBeetleObject;
	public AllInsectControl aic;

	/// <summary>
	/// Set when the player comes within proximity without a net, cleared beyond twice proximity.
	/// </summary>
	bool escape                    = false;
	public float proximity         = 6;
	public float escapeMaxSpeed    = 6;
	public float range             = 10;
	bool backOffTree               = false;
	float moveSpeed                = 0.0f;

	float thisRepathRate           = 0;
	GameObject thisTarget;
	GameObject originalTarget;

	Vector3 backOffPos             = Vector3.zero;
	Vector3 gotoPosition           = Vector3.zero;
	public float walkAnimSpeed     = 1.0f;
	public float walkSpeed         = 1.0f;
	public int id;
	/// <summary>
	/// Time.time until which the insect idles; 0 means it is walking.
	/// </summary>
	float   holdPosition           = 0;
	/// <summary>
	/// Grace time after a new goal is picked, during which side collisions are ignored so the
	/// insect can turn away.
	/// </summary>
	float   waitForUnCollide       = 0;

	bool ready = false;

	public bool isExhibit = false;
	Vector3 exhibitMoveTo = Vector3.zero;
	float exhibitMoveTime = 0.0f;

	Vector3 treeBeetleStart = Vector3.zero;

	public Vector3 pathTarget; 
	int [] pathLocation = new int[1];
	int [] pathLength = new int[1];
	Vector3 targetDirection;
	bool noPathFound;

	CharacterController controller;

	// Use this for initialization
	void Start () 
	{
		// The start position anchors exhibit movement, and the model's x tilt is zeroed so it
		// stands level.
		treeBeetleStart = this.transform.position;
		gotoPosition = this.transform.position;
		Quaternion q = treeBeetleObject.transform.rotation;
		Vector3 v = q.eulerAngles;
		v.x = 0;
		q.eulerAngles = v;
		treeBeetleObject.transform.rotation = q;
		moveSpeed = 1;
		controller = this.GetComponent<CharacterController>();
	}

	// Update is called once per frame
	void Update () 
	{
		if (!ready) {
			if (pbs.ready) {
				// The wander goal starts at the insect's current position once the player script
				// is ready; the frame returns either way.
				gotoPosition = this.transform.position;
				ready = true;
			}
			return;				
		}

		if (isExhibit) {
			float s = 0.4f;
			this.transform.localScale = new Vector3(s, s, s);
			if (pbs.museumCollections.tapped[id] > Time.time) {
				// A new target within ±0.25 of the start is picked every 10 seconds or when none
				// is set; reaching it within 0.1 ends the tap, so the insect falls back to Idle.
				if (exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time) {
					exhibitMoveTo = treeBeetleStart + new Vector3(-0.25f+Random.value*0.5f,0,-0.25f+Random.value*0.5f);
					exhibitMoveTime = Time.time + 10;
				}
				this.transform.position = Vector3.Slerp(this.transform.position, exhibitMoveTo, 0.1f);
				treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");
				treeBeetleObject.GetComponent<Animation>()["Walk"].speed = 3;
				RotateTowards(exhibitMoveTo-this.transform.position , 10);
				if (Vector3.Distance(this.transform.position, exhibitMoveTo) < 0.1f) {
					pbs.museumCollections.tapped[id] = 0;
					exhibitMoveTime = 0;
				}
			} else {
				treeBeetleObject.GetComponent<Animation>().Play("Idle");
			}
			return;
		}

		float distanceToPlayer = Vector3.Distance(pbs.player.transform.position, this.transform.position);
		if (distanceToPlayer > 50) return;

		// Frame-rate factor, about 1 at 60 frames per second.
		float thisFPS = Time.smoothDeltaTime*60.0f;

		// Start exploring if we're released
		// otherwise stop all work if we're in the pocket
		if (aic.getInsectOutOfPocket(id)) {
			// On release its height is recorded and it resumes walking; while caught its model is
			// pinned to the holder and the update stops.
			aic.setInsectTrueYPos(id, treeBeetleObject.transform.position.y);
			moveSpeed = 1.0f;
			backOffTree = false;
			treeBeetleObject.GetComponent<Animation>().Play("Walk");
		} else if (aic.getInsectCaught(id)) {
			treeBeetleObject.transform.localPosition = Vector3.zero;
			return;
		}

		// Start escaping if we're too close
		if (!pbs.playerHasNet && !escape && Vector3.Distance(pbs.player.transform.position, this.transform.position) < proximity) {
			escape = true;
			Quaternion q = treeBeetleObject.transform.rotation;
			Vector3 v = q.eulerAngles;
			v.x = 0;
			q.eulerAngles = v;
			treeBeetleObject.transform.rotation = q;
			treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");
			// Escape starts on this frame and returns early, so movement begins on the next frame.
			thisRepathRate=Time.time + 2;

			backOffTree = true;
			return;

		}

		if (escape) {
			if (Vector3.Distance(pbs.player.transform.position, this.transform.position) < proximity) {
				RotateTowards(pbs.player.transform.position - this.transform.position, 2);
				float facingDirection = this.transform.rotation.eulerAngles.y;
				Vector3 toMove = Vector3.zero;
				// It turns towards the player and then steps opposite its facing, for example a
				// yaw of 0 faces +z and moves (0, 0, -1), away from the player.
				toMove.x -= Mathf.Sin(facingDirection*Mathf.Deg2Rad) * 1;
				toMove.z -= Mathf.Cos(facingDirection*Mathf.Deg2Rad) * 1;
				controller.SimpleMove(toMove);
				treeBeetleObject.GetComponent<Animation>()["Walk"].speed = 1;	
				treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");
			} else {
				treeBeetleObject.GetComponent<Animation>().CrossFade("Idle");
			}

			if (Vector3.Distance(pbs.player.transform.position, this.transform.position) > proximity*2) {
				escape = false;
			}
			if (thisRepathRate<Time.time) {
				thisRepathRate = Time.time + 1;
			}
			if (moveSpeed < escapeMaxSpeed) {
				// Each frame adds thisFPS/30, about 2 per second at 60 frames per second, until
				// escapeMaxSpeed is reached.
				moveSpeed += thisFPS/30;
			}
		} else {
			if (holdPosition > 0) { 
				treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 0.1f;
				treeBeetleObject.GetComponent<Animation>().CrossFade("Idle");
				// When the pause ends, a new random goal is picked and side collisions are ignored
				// for 2 seconds.
				if (Time.time > holdPosition) {
					holdPosition = 0;
					getGotoPosition(this.transform.position);
					waitForUnCollide = Time.time + 2;
				}
			} else {
				treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");
				moveSpeed = 1.0f * walkSpeed;
				Vector3 pos = this.transform.position;
				float facingDir = this.transform.rotation.eulerAngles.y;
				// It always walks forward along its facing, using a point 5 units ahead for the
				// direction, while RotateTowards steers that facing towards gotoPosition.
				pos.x += Mathf.Sin(facingDir*Mathf.Deg2Rad) * 5;
				pos.z += Mathf.Cos(facingDir*Mathf.Deg2Rad) * 5;
				treeBeetleObject.GetComponent<Animation>()["Walk"].speed = moveSpeed*3*walkAnimSpeed;
				RotateTowards(gotoPosition-this.transform.position , moveSpeed);
				Vector3 thisDir = pos-this.transform.position;
				thisDir.Normalize();
				controller.SimpleMove(thisDir*moveSpeed*2);
				// Within 2 units of the goal it pauses before picking the next one.
				if (Vector3.Distance(this.transform.position, gotoPosition) < 2) {
					if (escape) {
						holdPosition = Time.time+0.25f;
					} else {
						holdPosition = Time.time+2;
					}
				}
				// A side collision after the grace period also pauses it for 2 seconds, after
				// which a fresh goal is chosen.
				if ((controller.collisionFlags & CollisionFlags.Sides) !=0 && Time.time > waitForUnCollide) {
					
					holdPosition = Time.time+2;
				}
			}
		}
	}

	/// <summary>
	/// Slerps towards dir by rotspeed × deltaTime and then keeps only the yaw, so the body never
	/// pitches or rolls.
	/// </summary>
	void RotateTowards(Vector3 dir, float rotspeed) {
		Quaternion q = this.transform.rotation;
		Quaternion q2 = Quaternion.LookRotation(dir);
		q = Quaternion.Slerp(q, q2, rotspeed * Time.deltaTime);
		Vector3 toV2 = q.eulerAngles;
		toV2.z = 0;
		toV2.x = 0;
		q = Quaternion.Euler(toV2);
		this.transform.rotation = q;
	}

	/// <summary>
	/// Stores in pathTarget the negated direction towards a point 10 units along +z from the
	/// player, scaled to length 200.
	/// </summary>
	void getEscapeTargetVector() {
		Vector3 p = pbs.player.transform.position;
		float rev_x = p.x - this.transform.position.x;
		float rev_z = p.z + 10 - this.transform.position.z;

		Vector3 rev = new Vector3(rev_x, p.y, rev_z);
		rev.Normalize();
		rev = rev * 200;

		pathTarget = -rev;
	}

	/// <summary>
	/// Picks a goal uniformly in a square of ±range around the current position, for example range
	/// 10 from x = 5 gives x in [-5, 15).
	/// </summary>
	void getGotoPosition(Vector3 startPos) {
		gotoPosition = this.transform.position;
		gotoPosition.x = gotoPosition.x - range + Random.value*range*2;
		gotoPosition.z = gotoPosition.z - range + Random.value*range*2;
	}
}
