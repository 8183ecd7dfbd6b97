/*
 * Moves a beetle that walks between random nearby points and flies away when a player without a
 * net comes close or when it is released from the pocket. Update does nothing beyond 50 units from
 * the camera or before the player script reports ready. Museum exhibits take a separate branch
 * that hovers near the start point while tapped and settles back otherwise. Caught, out-of-pocket
 * and despawn states are read from and reported to the shared insect controller by id. While
 * flying, a ray cast 5 units ahead picks a new random heading when it hits something.
 */
using UnityEngine;

public class ClickBeetleControl : MonoBehaviour {
	public float proximity = 6.0f;
	public float escapeMaxSpeed = 6.0f;

	public PlayerBehaviourScript pbs;
	public GameObject treeBeetleObject;
	public GameObject treeBeetleShadow;

	public AllInsectControl aic;


	bool escape = false;
	bool backOffTree = false;
	Vector3 backOffPos = Vector3.zero;
	private float moveSpeed;
	private float thisRepathRate = 0.0f;
	

	public float range = 10f;
	public int id;

	/// <summary>
	/// Time until which the beetle stands idle; 0 means it is walking.
	/// </summary>
	float holdPosition = 0;
	private Vector3 gotoPosition = Vector3.zero;
	/// <summary>
	/// Grace time for side collisions in the walk branch; the flight branch uses the separate field
	/// waitForUncollide declared lower down.
	/// </summary>
	private float waitForUnCollide;
	
	bool ready = false;

	public bool isExhibit;
	float exhibitMoveTime;
	Vector3 exhibitMoveTo = Vector3.zero;

	Vector3 treeBeetleStart = Vector3.zero;

	void Start() {
		treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1f;
		treeBeetleObject.GetComponent<Animation>()["Flying"].speed = 4f;
		
		treeBeetleObject.GetComponent<Animation>().Play("Idle");

		treeBeetleStart = transform.position;
		treeBeetleStart.y = treeBeetleStart.y;
		transform.position = treeBeetleStart;
		
		gotoPosition = transform.position;
		// Zeroes the model's pitch so it stands level, keeping yaw and roll.
		Quaternion raisedRotation = treeBeetleObject.transform.rotation;
		Vector3 tmpX = raisedRotation.eulerAngles;
		tmpX.x = 0;
		raisedRotation.eulerAngles = tmpX;
		treeBeetleObject.transform.rotation = raisedRotation;
		
		moveSpeed = 1f;
		
		controller = GetComponent<CharacterController>();
	}

	void Update () {
		float distance = pbs.getCameraDistance(transform.position);

		if (distance > 50) {
			return;
		}

		// gotoPosition is re-snapped when the player script becomes ready, so the first wander
		// target is based on the position at that moment.
		if (!ready) {
			if (pbs.ready) {
				gotoPosition = transform.position;
				ready = true;
			}
			return;
		}

		// The shadow follows the model on the ground at a fixed height of 0.2.
		Vector3 tp = treeBeetleObject.transform.position;
		tp.y = 0.2f;
		treeBeetleShadow.transform.position = tp;

		// Scales per-frame steps to a 60 fps baseline; at 30 fps smoothDeltaTime is about 0.033,
		// which gives a factor of about 2.
		float frameFactor = Time.smoothDeltaTime * 60.0f;

		if (isExhibit) {
			// tapped[id] holds a time; while that time is still in the future the exhibit flies
			// around.
			if (pbs.museumCollections.tapped[id] > Time.time) { 
				//fly around
				if (exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time) {
					// Picks a new target within ±0.5 on x and z of the start point, renewed every
					// 0.5 to 1 s; Vector3.zero means no target has been picked yet.
					exhibitMoveTo = treeBeetleStart + new Vector3(-0.5f+Random.value*1f, 0, -0.5f+Random.value*1f);
					exhibitMoveTime = Time.time + 0.5f+Random.value*0.5f;
				}

				treeBeetleObject.GetComponent<Animation>().Play("Flying");
				transform.position = Vector3.Slerp(transform.position, exhibitMoveTo, 0.1f);
				// Lifts the model toward local height 1, covering 10% of the remaining distance
				// each frame.
				treeBeetleObject.transform.localPosition = Vector3.Slerp(treeBeetleObject.transform.localPosition
				                                                         , new Vector3(0, 1f, 0), 0.1f);
				
				RotateTowards(exhibitMoveTo - treeBeetleObject.transform.position, 5f);
				
				Vector3 target = transform.position;
				target.y = treeBeetleStart.y;
				treeBeetleShadow.transform.position = target;
			}
			else {
				//return
				treeBeetleObject.transform.position = Vector3.Slerp(treeBeetleObject.transform.position, treeBeetleStart, 0.1f);
				treeBeetleObject.transform.localPosition = Vector3.Slerp(treeBeetleObject.transform.localPosition
				                                                         , new Vector3(0, 0, 0), 0.1f);
				
				// Crossfades to Idle once the model is nearly down, below local height 0.1.
				if (treeBeetleObject.transform.localPosition.y < 0.1f) {
					treeBeetleObject.GetComponent<Animation>().CrossFade("Idle");
				}
			}

			float newScale = 0.4f;
			// Donated ids 29 and 28 are drawn at scale 0.3; all others use 0.4.
			if (pbs.museumCollections.donatedBugID[id] == 29 || pbs.museumCollections.donatedBugID[id] == 28)
				newScale = 0.3f;
			
			transform.localScale = new Vector3(newScale, newScale, newScale);

			Quaternion raisedRotation = treeBeetleObject.transform.rotation;
			Vector3 tmpX = raisedRotation.eulerAngles;
			tmpX.x = 0;
			raisedRotation.eulerAngles = tmpX;
			treeBeetleObject.transform.rotation = raisedRotation;

			return;
		}

		// Out of the pocket, the beetle records its model height, doubles its speed and flies off.
		// When caught, the model snaps to its parent and the shadow is hidden.
		if (aic.getInsectOutOfPocket(id)) {
			aic.setInsectTrueYPos(id, treeBeetleObject.transform.position.y);
			moveSpeed = 2f;
			setEscape(false);
		}
		else if (aic.getInsectCaught(id)) {
			treeBeetleObject.transform.localPosition = Vector3.zero;
			treeBeetleShadow.SetActive(false);
			return;
		}

		// Within proximity (6 by default) of a player without a net, the escape starts; the method
		// returns so that flight begins next frame.
		if (!pbs.playerHasNet && !escape && Vector3.Distance(pbs.player.transform.position, transform.position) < proximity) {
			setEscape(false);
			return;
		}

		// The beetle is despawned as soon as its current spot is not walkable.
		if (!pbs.pfc.getWalkable(transform.position)) {
			aic.despawnInsect(id);
			return;
		}
	
		// Eases toward backOffPos while raising the model to height 4, moving frameFactor/30 of
		// the gap each frame (about 1/30 at 60 fps). The back-off ends within 0.5 units.
		if (backOffTree) {
			transform.position = Vector3.Lerp(transform.position, backOffPos, frameFactor/30f);
			Vector3 btx = treeBeetleObject.transform.position;
			btx.y = 4;
			treeBeetleObject.transform.position = Vector3.Lerp(treeBeetleObject.transform.position, btx, frameFactor/30f);
			if (Vector3.Distance(transform.position, backOffPos) < 0.5f) {
				backOffTree = false;
				thisRepathRate = 0;
			}
			return;
		}

		if (escape) {
			RotateTowards(targetDirection, 2f);

			// Despawns once the beetle is more than 40 pixels past the left, right or bottom
			// screen edge; the top edge is not checked.
			Vector3 screenPos = pbs.maincamera.WorldToScreenPoint(transform.position);
			if (screenPos.x < -40 || screenPos.x > Screen.width+40 ||
			    screenPos.y < -40) {
				aic.despawnInsect(id);
			}

			Vector3 btx = treeBeetleObject.transform.position;
			btx.y = 6;
			treeBeetleObject.transform.position = Vector3.Lerp(treeBeetleObject.transform.position, btx, frameFactor/30f);
			
			RaycastHit info;
			Vector3 target = transform.position;
			Vector3 newtarget = transform.position;
			// Point 5 units ahead along the yaw: sin gives x and cos gives z. A yaw of 90 gives
			// sin 1 and cos 0, so the point lies 5 units along +x.
			float direction = transform.rotation.eulerAngles.y;
			float c = Mathf.Sin(direction * Mathf.Deg2Rad);
			float d = Mathf.Cos(direction * Mathf.Deg2Rad);
			newtarget.x = newtarget.x + c * 5.0f;
			newtarget.z = newtarget.z + d * 5.0f;
			
			target.y = treeBeetleObject.transform.position.y;
			// The ray starts at the model's flying height and points toward the point ahead.
			Ray ray = new Ray(target, newtarget - transform.position);
			bool didHit = false;
			if (Physics.Raycast(ray, out info)) {
				didHit = true;
			}
			
			// A hit within 5 units, outside the 0.25 s cooldown, picks a random wander point and
			// steers toward it instead of moving this frame.
			if (info.distance < 5.0f && didHit && waitForUncollide < Time.time) {
				getGotoPosition(transform.position);
				targetDirection = gotoPosition-transform.position;
				waitForUncollide = Time.time + 0.25f;
			}
			else {
				didHit = false;
			}
			
			if (!didHit){
				Vector3 fwd = newtarget-transform.position;
				fwd.Normalize();
				newtarget = transform.position;
				// The step is frameFactor*0.02*moveSpeed*5, which is 0.1*moveSpeed per 60 fps
				// frame; at moveSpeed 2 that is 0.2 units.
				newtarget += fwd*frameFactor*0.02f*moveSpeed*5.0f;
				transform.position = newtarget;
			}
		}
		else if (holdPosition > 0) {
			treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1f;
			// When the hold expires, the beetle picks a new wander point and allows 2 s before a
			// side collision can force another hold.
			if (Time.time > holdPosition) {
				holdPosition = 0;
				getGotoPosition(transform.position);
				waitForUnCollide = Time.time + 2f;

				treeBeetleObject.GetComponent<Animation>().Play("Walk");
			}
		}
		else {
			moveSpeed = 1f;

			// The beetle moves along its facing while turning toward gotoPosition at rate
			// moveSpeed, so its path curves. SimpleMove applies gravity, and the speed is 2 units
			// per second at moveSpeed 1.
			Vector3 newtarget = transform.position;
			float direction = transform.rotation.eulerAngles.y;
			float c = Mathf.Sin(direction * Mathf.Deg2Rad);
			float d = Mathf.Cos(direction * Mathf.Deg2Rad);
			newtarget.x = newtarget.x + c * 5.0f;
			newtarget.z = newtarget.z + d * 5.0f;

			treeBeetleObject.GetComponent<Animation>()["Walk"].speed = moveSpeed * 3f;
			
			RotateTowards(gotoPosition-transform.position, moveSpeed);
			Vector3 tmp = newtarget - transform.position;
			tmp.Normalize();
			controller.SimpleMove(tmp * moveSpeed * 2f);

			// Within 2 units of the target, the beetle holds for 2 s in Idle.
			if (Vector3.Distance(transform.position, gotoPosition) < 2f) {
				if (escape) {
					holdPosition = Time.time + 0.25f;
				}
				else {
					holdPosition = Time.time + 2f;

					treeBeetleObject.GetComponent<Animation>().Play("Idle");
				}
			}

			// A side collision after the grace time forces a 2 s hold, after which a new target is
			// picked.
			if ((controller.collisionFlags & CollisionFlags.CollidedSides) != 0) {
				if (Time.time > waitForUnCollide) {
					holdPosition = Time.time + 2f;
				}
			}
		}
	}

	/// <summary>
	/// Repeated calls do nothing while escape is set. The first call plays Flying, levels the
	/// pitch, picks the escape target and sets targetDirection from pathTarget.
	/// </summary>
	void setEscape(bool onTree) {
		if (escape)
			return;

		escape = true;

		treeBeetleObject.GetComponent<Animation>().Play("Flying");
		
		Quaternion raisedRotation = treeBeetleObject.transform.rotation;
		Vector3 tmpX = raisedRotation.eulerAngles;
		tmpX.x = 0;
		raisedRotation.eulerAngles = tmpX;
		treeBeetleObject.transform.rotation = raisedRotation;

		getEscapeTargetVector();
		targetDirection = pathTarget;
		
		//move back a bit before escape
		Vector3 newpos = transform.position;
		newpos.z -= 3;
		backOffPos = newpos;
		
		thisRepathRate = Time.time + 2f;

		if (onTree)
			backOffTree = true;
	}

	/// <summary>
	/// Slerps by rotspeed*deltaTime toward the given direction, then keeps only the yaw so the
	/// beetle never tilts.
	/// </summary>
	void RotateTowards(Vector3 dir, float rotspeed) {
		Quaternion rotation = transform.rotation;
		Quaternion lookdir = Quaternion.LookRotation(dir);
		rotation = Quaternion.Slerp(rotation, lookdir, rotspeed * Time.deltaTime);
		Vector3 tmp = rotation.eulerAngles;
		tmp.z = 0;
		tmp.x = 0;
		rotation = Quaternion.Euler(tmp);
		transform.rotation = rotation;
	}

	/// <summary>
	/// Buffers passed to pbs.pfc.FindPath and getNextPathPoint.
	/// </summary>
	private int[] pathBank = new int[4000];
	private int[] pathLocation = new int[1];
	private int[] pathLength = new int[1];
	void getEscapeTargetVector () {
		//Escape target in the opposing direction to the player, 
		//and 20 units away
		Vector3 playerpos = pbs.player.transform.position;
		// The x/z offset toward the player is normalized, scaled to 20 and negated, so the vector
		// passed to findRandomOpenAreaPosition points away from the player.
		float facingX = playerpos.x - transform.position.x;
		float facingZ = playerpos.z - transform.position.z;
		Vector3 target = new Vector3(facingX, playerpos.y, facingZ);
		target.Normalize();
		target *= 20f;

		pathTarget = pbs.findRandomOpenAreaPosition(-target, 80f);
	}

	void getGotoPosition (Vector3 startPos) {
		gotoPosition = transform.position;
		// Random point within ±range (10 by default) of the current position on x and z.
		gotoPosition.x = gotoPosition.x - range + Random.value * range * 2;
		gotoPosition.z = gotoPosition.z - range + Random.value * range * 2;
	}
	
	bool noPathFound = false;
	private Vector3 targetDirection;
	public Vector3 pathTarget;
	private CharacterController controller;
	private float waitForUncollide;
	/// <summary>
	/// Returns true only when FindPath returns 1; otherwise it sets noPathFound.
	/// </summary>
	bool doSearchPath () {
		noPathFound = false;
		int made = pbs.pfc.FindPath(pathBank, pathLocation, pathLength, transform.position.x, transform.position.z,
		                            pathTarget.x, pathTarget.z);

		if (made == 1) {
			return true;
		}
		else {
			//no path found, stay put
			noPathFound = true;
			Debug.Log("No path found from " + transform.position + " to " + pathTarget);
			return false;
		}
	}

	/// <summary>
	/// Velocity toward the next path point, scaled by 7.5 (5*1.5); it is zero when no path was
	/// found.
	/// </summary>
	Vector3 CalculateVelocity (Vector3 currentPos) {
		float speedModifier = 5f;

		if (noPathFound)
			return Vector3.zero;

		Vector3 target = pbs.pfc.getNextPathPoint(pathBank, pathLocation, pathLength, transform.position);
		
		targetDirection = target - currentPos;
		return (target - currentPos) * speedModifier *1.5f;
	}
}
