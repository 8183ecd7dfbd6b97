/*
 * Animates a spider that lives in a hole. While inHole it sits half a unit from holePosition along
 * its heading and turns toward a random nearby point. It leaves when its roam timer expires, or
 * when a player without a net comes within playerProximity. Out of the hole it walks through the
 * CharacterController to random points, pausing on arrival or after side collisions. It runs home
 * when the player comes near, then hides off-screen for five seconds. Exhibit copies stay scaled
 * down in the museum and wander near their start while tapped. Update does nothing beyond 50 units
 * from the camera.
 */
using UnityEngine;

public class TrapdoorSpider : MonoBehaviour {

	public PlayerBehaviourScript pbs;
	private float timeToNextRot;
	private float timeToNextRoam;
	private float xangle = -20;
	private float rotYGoto = 180;
	private float rotYDir;
	private float distanceFromHole;
	private bool backToHole;
	private Vector3 gotoPosition = Vector3.zero;
	public bool inHole = true;
	public bool isExhibit;
	private float moveSpeed = 1;
	public float runSpeed = 4;
	public float walkSpeed = 1;
	public float range = 5;
	private float holdPosition;
	public float playerProximity = 5;
	private float waitForUnCollide;
	private float timeToHoldInHole;
	private float timeToHideInHole;
	private Vector3 exhibitMoveTo = Vector3.zero;
	private float exhibitMoveTime;
	private Vector3 spiderStart = Vector3.zero;
	public bool spiderCaptured;
	public bool spiderIntoPocket;
	private float spiderIntoPocketY;
	private float pocketxdis;
	private float pocketzdis;
	private float pEmission;

	public string critterName;
	public int uiIconNumber;
	public int id;

	private CharacterController controller;
	public Vector3 holePosition;
	public AllInsectControl aic;

	// Use this for initialization
	void Start () {
		// Only wild spiders are snapped to holePosition at height 0.2. Exhibits keep their placed
		// position, which spiderStart records.
		if(!isExhibit){
			holePosition.y = 0.2f;
			transform.position = holePosition;
		}

		spiderStart = transform.position;
		transform.position = spiderStart;
		// The clip stays frozen until movement sets a speed.
		GetComponent<Animation>()["Take 001"].speed = 0;
		timeToNextRot = Time.time+2;
		timeToNextRoam = Time.time+5;
		rotYGoto = 180;
		inHole = true;
		distanceFromHole = 0;
		gotoPosition = holePosition;
		controller = GetComponent<CharacterController>();
		getGotoPosition(holePosition);
		xangle = -20;
		moveSpeed = walkSpeed;

		spiderCaptured = false;

	}

	// Update is called once per frame
	void Update () {

		float d = pbs.getCameraDistance(transform.position);
		if(d > 50){
			return;
		}

		Quaternion rotation = transform.rotation;
		Vector3 r = rotation.eulerAngles;
		
		if(isExhibit){
			r.x = 0;
			rotation.eulerAngles = r;
			transform.rotation = rotation;
			float scale = 0.4f;
			transform.localScale = new Vector3(scale,scale,scale);

			// tapped[id] holds the time until which the exhibit is active. It drifts 10% per frame
			// toward a point within ±0.5 of its start, choosing a new point every 10 s.
			if(pbs.museumCollections.tapped[id] > Time.time){
				if(exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time){
					exhibitMoveTo = spiderStart+new Vector3(-0.5f+Random.value*1f,0,-0.5f+Random.value*1f);
					exhibitMoveTime = Time.time+10;
				}
				GetComponent<Animation>()["Take 001"].speed = 3;
				transform.position = Vector3.Slerp(transform.position, exhibitMoveTo, 0.1f);
				RotateTowards((exhibitMoveTo-transform.position), 5);

				// On arrival, clearing tapped stops the exhibit until it is tapped again.
				if(Vector3.Distance(transform.position,exhibitMoveTo) < 0.1f){
					pbs.museumCollections.tapped[id] = 0;
					exhibitMoveTime = 0;
				}
			}else{
				GetComponent<Animation>()["Take 001"].speed = 0;
			}
			return;
		}


		float spd = 60*Time.smoothDeltaTime*moveSpeed;



		if(inHole){
			moveSpeed = walkSpeed;
			// A non-zero timeToHideInHole means hiding: the spider is parked at z -1000 until that
			// time, then returns to the hole. It then waits 10 s before roaming.
			if(timeToHideInHole > 0){
				if(Time.time < timeToHideInHole){

					Vector3 hidePos = transform.position;
					hidePos.z = -1000;
					transform.position = hidePos;
					return;

				}else{

					transform.position = holePosition;
					timeToHideInHole = 0;
					timeToNextRoam = Time.time+10;
					timeToNextRot = Time.time+2;
					Debug.Log("Back from hide");
				}

			}


			// Turns and animates during the rotation window, then stands still for
			// timeToHoldInHole seconds.
			if(Time.time < timeToNextRot){
				GetComponent<Animation>()["Take 001"].speed = 2;
				RotateTowards((gotoPosition-transform.position), moveSpeed/1);
			}else{
				GetComponent<Animation>()["Take 001"].speed = 0;
			}


			// Example: rotation ends at t=10 with hold 2, so a new target is picked after t=12.
			if(Time.time > timeToNextRot+timeToHoldInHole){
				timeToNextRot = Time.time+1+Random.value*2;
				timeToHoldInHole = 1+Random.value*2;
				getGotoPosition(holePosition);
			}

			// Sits 0.5 units from the hole along its yaw. At a=90°, sin=1 and cos=0, so x gets
			// +0.5 and z stays the same.
			Vector3 p = holePosition;

			float a = r.y;


			p.x += Mathf.Sin(a*Mathf.Deg2Rad)*0.5f;

			p.z += Mathf.Cos(a*Mathf.Deg2Rad)*0.5f;

			transform.position = p;
			xangle = -20;

			// Leaving here makes the next frame's out-of-hole test, with the player still close,
			// set backToHole, so the spider darts out and runs back.
			if(Vector3.Distance(transform.position,pbs.player.transform.position) < playerProximity && !pbs.playerHasNet){

				inHole = false;
			}

		}else{


			if(Vector3.Distance(transform.position,pbs.player.transform.position) < playerProximity && !pbs.playerHasNet){

				backToHole = true;
				holdPosition = 0;
			}

			// holdPosition is a resume time. When it passes, a new target is picked and side
			// collisions are ignored for 2 s.
			if(holdPosition > 0){
				GetComponent<Animation>()["Take 001"].speed = 0;
				if(Time.time > holdPosition){
					holdPosition = 0;
					getGotoPosition(holePosition);
					waitForUnCollide = Time.time+2;
				}
			}else{

				// Runs at runSpeed to the hole. Within 0.5 units it re-enters, hides for 5 s and
				// may roam again after 2 s.
				if(backToHole){
					RotateTowards((gotoPosition-transform.position), moveSpeed*4);
					gotoPosition = holePosition;
					moveSpeed = runSpeed;
					if(Vector3.Distance(transform.position,holePosition) < 0.5f){
						inHole = true;
						timeToNextRoam = Time.time+2;
						timeToHideInHole = Time.time+5;
						backToHole = false;
					}
				}
				xangle = 0;

				// Targets a point 5 units ahead along the yaw. After normalizing, SimpleMove gets
				// a velocity of moveSpeed units per second, with gravity applied.
				Vector3 p = transform.position;

				float a = r.y;
				p.x += Mathf.Sin(a*Mathf.Deg2Rad)*5;

				p.z += Mathf.Cos(a*Mathf.Deg2Rad)*5;

				GetComponent<Animation>()["Take 001"].speed = moveSpeed*1.5f;

				RotateTowards((gotoPosition-transform.position), moveSpeed);

				Vector3 forward = p-transform.position;
				forward.Normalize();


				controller.SimpleMove(forward * moveSpeed);


				// While roaming, it pauses 2 s when within 2 units of its target, or on a side hit
				// once waitForUnCollide has passed.
				if(!backToHole){
					if(Vector3.Distance(transform.position,gotoPosition) < 2){
						holdPosition = Time.time+2;
					}

					if((controller.collisionFlags & CollisionFlags.Sides) != 0){
		
						if(Time.time > waitForUnCollide){
							holdPosition = Time.time+2;
						}
					}
				}
			}

		}




		if(Time.time > timeToNextRoam && inHole){
			inHole = false;
			getGotoPosition(holePosition);
		}

	}

	/// <summary>
	/// Each axis shifts by a value in [-range, range]. With range 5 and Random.value 0.25: x -=
	/// 5-2.5, so x moves by -2.5.
	/// </summary>
	private void getGotoPosition(Vector3 startPos){
	
		
		gotoPosition = startPos;
		gotoPosition.x -= range-Random.value*range*2;
		gotoPosition.z -= range-Random.value*range*2;
	}

	/// <summary>
	/// Slerp fraction is rotspeed*deltaTime. Roll is zeroed and pitch is forced to xangle: -20 in
	/// the hole, 0 outside.
	/// </summary>
	protected virtual void RotateTowards(Vector3 dir, float rotspeed) {
		Quaternion rotation = transform.rotation;
		Quaternion toRotation = Quaternion.LookRotation(dir);

		rotation = Quaternion.Slerp(rotation, toRotation, rotspeed * Time.deltaTime);
		Vector3 r = rotation.eulerAngles;
		r.z = 0;
		r.x = xangle;
		rotation = Quaternion.Euler(r);

		// Apply rotation to the transform.

		transform.rotation = rotation;
	}
}
