/*
 * Drives one catchable ground bug that either walks or, once scared, flies away. It waits for the
 * player script to be ready and then places itself at a random plant landing point. Each frame it
 * then either hovers as a museum exhibit, follows the pocket or caught state from the shared
 * insect registry, or wanders and pauses. When a player without a net comes within proximity,
 * setEscape switches it to a flying flee that can back off first and despawns once it leaves the
 * screen.
 */
using UnityEngine;

public class LadyBugControl : MonoBehaviour 
{
	int[] pathBank = new int[4000];
	int[] pathLocation = new int[1];
	int[] pathLength = new int[1];
	
	/// <summary>
	/// Point 3 units toward -z, set in setEscape, that the bug slides to while backOffTree is on.
	/// </summary>
	Vector3 backOffPos = Vector3.zero;
	
	public PlayerBehaviourScript pbs;
	public GameObject treeBeetleObject;
	public GameObject treeBeetleShadow;
	public AllInsectControl aic;
	
	bool escape;
	bool backOffTree;
	
	float moveSpeed;
	public float proximity = 6;
	
	float thisRepathRate;
	
	GameObject thisTarget;
	GameObject originalTarget;
	
	public int id;
	public bool onFlower;
	
	public float escapeMaxSpeed = 6;
	
	public Vector3 pathTarget;
	Vector3 targetDirection;
	bool noPathFound;
	
	CharacterController controller;
	
	public float range = 10;
	Vector3 gotoPosition = Vector3.zero;	
	/// <summary>
	/// Zero while walking; otherwise the Time.time at which the current pause ends.
	/// </summary>
	float holdPosition;
	
	float waitForUncollide;
	float waitForUnCollide;
	
	bool ready;
	
	public bool isExhibit;
	
	float exhibitMoveTime;
	Vector3 exhibitMoveTo = Vector3.zero;
	
	Vector3 treeBeetleStart = Vector3.zero;

	void Start () 
	{
		treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1;
		treeBeetleObject.GetComponent<Animation>()["Flying"].speed = 4;
		
		treeBeetleObject.GetComponent<Animation>().Play("Idle");
		
		if(isExhibit)
		{
			treeBeetleStart = transform.position;
			treeBeetleStart.y = treeBeetleStart.y;
			transform.position = treeBeetleStart;
		}
		
		gotoPosition = transform.position;
		
		if(Random.value < 0.5f)
		{
			onFlower = true;
		}
		
		onFlower = false;
		
		if(!onFlower)
		{
			Quaternion copyTransform = treeBeetleObject.transform.rotation;
			Vector3 tempAngles = copyTransform.eulerAngles;
			tempAngles.x = 0;
			copyTransform.eulerAngles = tempAngles;
			treeBeetleObject.transform.rotation = copyTransform;
			
			moveSpeed = 1;
		}
		
		controller = GetComponent<CharacterController>();
	}
	
	void Update () 
	{
		// Placement waits for pbs.ready, and the frame that places the bug still returns, so
		// behaviour starts on the next frame.
		if(!ready)
		{
			if(pbs.ready)
			{
				if(!isExhibit)
				{
					// The root is pinned at y 0.3 at the picked landing point; only an on-flower
					// bug lifts its model, as a local offset, to that point's original height.
					Vector3 npos = pbs.plantControl.pickRandomPlantLandingPoint(Vector3.zero,150);
					float flightPos = npos.y;
					npos.y = 0.3f;
					transform.position = npos;
					
					if(onFlower)
					{
						npos.y = flightPos;
						npos.x = 0;
						npos.z = 0;
						treeBeetleObject.transform.localPosition = npos;
					}
					
					gotoPosition = transform.position;
				}
			
				ready = true;
			}
			
			return;
		}
		
		float cameraDistance = pbs.getCameraDistance(transform.position);
		
		if(cameraDistance > 50)
		{
			return;
		}
		
		if(isExhibit)
		{
			// tapped[id] holds a time: while it lies in the future the exhibit flies, and
			// afterwards it drifts back to its anchor and lands.
			if(pbs.museumCollections.tapped[id] > Time.time)
			{
				// A new hover point within ±0.5 units of the anchor on x and z is picked every
				// 0.5–1 s; e.g. Random.value 0.8 gives an x offset of +0.3.
				if(exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time)
				{
					exhibitMoveTo = treeBeetleStart + new Vector3(-0.5f+Random.value*1.0f,0,-0.5f+Random.value*1.0f);
					exhibitMoveTime = Time.time + 0.5f + Random.value*0.5f;
				}
				
				treeBeetleObject.GetComponent<Animation>().Play("Flying");
				transform.position = Vector3.Slerp(transform.position,exhibitMoveTo,0.1f);
				treeBeetleObject.transform.localPosition = Vector3.Slerp(treeBeetleObject.transform.localPosition,new Vector3(0,2,0),0.1f);
				RotateTowards(exhibitMoveTo-treeBeetleObject.transform.position,5);
			}
			else
			{
				treeBeetleObject.transform.position = Vector3.Slerp(treeBeetleObject.transform.position,treeBeetleStart,0.1f);
				treeBeetleObject.transform.localPosition = Vector3.Slerp(treeBeetleObject.transform.localPosition,new Vector3(0,0,0),0.1f);
				
				if(treeBeetleObject.transform.localPosition.y < 0.1f)
				{
					treeBeetleObject.GetComponent<Animation>().CrossFade("Idle");
				}
			}
			
			float bugScale = 0.3f;
			transform.localScale = new Vector3(bugScale,bugScale,bugScale);
			
			Quaternion copyTransform = treeBeetleObject.transform.rotation;
			Vector3 tempAngles = copyTransform.eulerAngles;
			tempAngles.x = 0;
			copyTransform.eulerAngles = tempAngles;
			treeBeetleObject.transform.rotation = copyTransform;
			
			
			return;
		}
		
		// About 1.0 at 60 fps, so framerate/30 below is roughly a 1/30 share of the remaining gap
		// per frame.
		float framerate = Time.smoothDeltaTime*60;
		
		if(aic.getInsectOutOfPocket(id))
		{
			// After leaving the pocket, the bug reports its true height, its model is set to y 2
			// and the flee starts; setEscape(true) turns backOffTree back on, so the bug backs off
			// first.
			aic.setInsectTrueYPos(id,treeBeetleObject.transform.position.y);
			moveSpeed = 2;
			backOffTree = false;
			Vector3 copyPosition = treeBeetleObject.transform.position;
			copyPosition.y = 2;
			treeBeetleObject.transform.position = copyPosition;
			setEscape(true);
		}
		else if(aic.getInsectCaught(id))
		{
			treeBeetleObject.transform.localPosition = Vector3.zero;
			treeBeetleShadow.SetActive(false);
			return;
		}
		
		if(!pbs.playerHasNet && !escape)
		{
			// The early return means fleeing movement begins on the next frame.
			if(Vector3.Distance(pbs.player.transform.position,transform.position) < proximity)
			{
				setEscape(true);
				return;
			}
		}
		
		if(backOffTree)
		{
			// Each frame closes framerate/30 of the gap to backOffPos while the model climbs
			// toward world height 6; within 0.5 units the back-off ends.
			transform.position = Vector3.Lerp(transform.position,backOffPos,framerate/30);

			Vector3 copyPosition = treeBeetleObject.transform.position;
			copyPosition.y = 6;
			treeBeetleObject.transform.position = Vector3.Lerp(treeBeetleObject.transform.position,copyPosition,framerate/30);
			if(Vector3.Distance(transform.position,backOffPos) < 0.5f)
			{
				backOffTree = false;
				thisRepathRate = 0;
			}
		}
		else if(escape)
		{
			Vector3 ladybugPosition = pbs.maincamera.WorldToScreenPoint(transform.position);
			
			// Despawns once 40 pixels past the left, right or bottom screen edge; leaving past the
			// top does not trigger it.
			if(ladybugPosition.x < -40 || ladybugPosition.x > Screen.width+40 || ladybugPosition.y < -40)
			{
				aic.despawnInsect(id);
			}
			
			RotateTowards(targetDirection,2);
			Vector3 runPosition = transform.position;
			float myRotation = transform.rotation.eulerAngles.y;
			// runPosition is a unit heading built from the yaw, not a position: yaw 90° gives
			// (1,0,0).
			runPosition.x = Mathf.Sin(myRotation*Mathf.Deg2Rad)*1;
			runPosition.y = 0;
			runPosition.z = Mathf.Cos(myRotation*Mathf.Deg2Rad)*1;;
			
			Vector3 objFloor = transform.position;
			objFloor.y = treeBeetleObject.transform.position.y;
			
			Ray ray = new Ray(objFloor, runPosition);
			RaycastHit hit;
			
			bool hitObject = false;
			if(Physics.Raycast (ray, out hit))
			{
				hitObject = true;
			}
			
			// An obstacle within 5 units, outside the 0.25 s cooldown, picks a random wander point
			// to steer toward, and the bug does not advance that frame; hitObject covers a missed
			// ray, whose distance stays 0.
			if(hit.distance < 5 && hitObject && waitForUncollide < Time.time)
			{
				getGotoPosition(transform.position);
				targetDirection = gotoPosition-transform.position;
				waitForUncollide = Time.time + 0.25f;
			}
			else
			{
				hitObject = false;
			}
			
			if(!hitObject)
			{
				// Flies at moveSpeed*5 units per second, e.g. 10 after leaving the pocket, where
				// moveSpeed is 2.
				transform.position = transform.position + runPosition*moveSpeed*Time.deltaTime*5;
			}
		}
		else if(onFlower)
		{
			
		}
		else
		{
			if(holdPosition > 0)
			{
				treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1;
			
				// When the pause ends a new target is chosen, and side collisions are ignored for
				// 2 s so the bug can walk clear.
				if(Time.time > holdPosition)
				{
					holdPosition = 0;
					getGotoPosition(transform.position);
					waitForUnCollide = Time.time+2;
					
					treeBeetleObject.GetComponent<Animation>().Play("Walk");
				}
			}
			else
			{
				moveSpeed = 1;
				
				// tPos lies 5 units ahead along the current yaw, and only its normalized offset is
				// used, so the bug walks forward at 2 units per second while turning toward
				// gotoPosition.
				Vector3 tPos = transform.position;
			
				float myRotation = transform.rotation.eulerAngles.y;
			
				tPos.x += Mathf.Sin(myRotation*Mathf.Deg2Rad)*5;
				tPos.z += Mathf.Cos(myRotation*Mathf.Deg2Rad)*5;
			
				treeBeetleObject.GetComponent<Animation>()["Walk"].speed = moveSpeed*3;
			
				RotateTowards(gotoPosition-transform.position,moveSpeed);
			
				Vector3 pPos = tPos-transform.position;
				pPos.Normalize();
			
				controller.SimpleMove(pPos*moveSpeed*2);
			
				// Arriving within 2 units starts a pause: 0.25 s when escaping, otherwise a 2 s
				// idle.
				if(Vector3.Distance(transform.position,gotoPosition) < 2)
				{
					if(escape)
					{
						holdPosition = Time.time+0.25f;
					}
					else
					{
						holdPosition = Time.time+2;
						treeBeetleObject.GetComponent<Animation>().Play("Idle");
					}
				}
				
				if((controller.collisionFlags & CollisionFlags.Sides) != 0 && Time.time > waitForUnCollide)
				{
					holdPosition = Time.time + 2;
				}
			}
		}
		
		
	}
	
	/// <summary>
	/// Starts the flee: flying animation, level pitch, an escape target and path search, a back-off
	/// point and a repath time 2 s ahead; onTree also starts the back-off phase.
	/// </summary>
	void setEscape(bool onTree)
	{
		escape = true;
		treeBeetleObject.GetComponent<Animation>().Play("Flying");
		
		Quaternion copyTransform = treeBeetleObject.transform.rotation;
		Vector3 tempAngles = copyTransform.eulerAngles;
		tempAngles.x = 0;
		copyTransform.eulerAngles = tempAngles;
		treeBeetleObject.transform.rotation = copyTransform;
		
		getEscapeTargetVector();
		doSearchPath();
		Vector3 backpos = transform.position;
		backpos.z -= 3;
		backOffPos = backpos;
		thisRepathRate = Time.time + 2;
		
		if(onTree)
		{
			backOffTree = true;
		}
	}
	
	/// <summary>
	/// Turns a rotspeed*deltaTime fraction of the way toward dir, then keeps only the yaw so the
	/// bug never tilts.
	/// </summary>
	void RotateTowards (Vector3 dir, float rotspeed)
	{
		Quaternion targetRotation = transform.rotation;

		Quaternion destTransform = Quaternion.LookRotation (dir);
		targetRotation = Quaternion.Slerp (targetRotation, destTransform, rotspeed * Time.deltaTime);

		Vector3 tempAngles = targetRotation.eulerAngles;
		tempAngles.z = 0;
		tempAngles.x = 0;
		targetRotation = Quaternion.Euler(tempAngles);	
		transform.rotation = targetRotation;
	}
	
	/// <summary>
	/// The offset from the bug to a point 10 units past the player on +z is normalized, scaled to
	/// 20 and negated, then passed with 80 to findRandomOpenAreaPosition.
	/// </summary>
	void getEscapeTargetVector()
	{
		Vector3 pPos = pbs.player.transform.position;
		
		float xVel = pPos.x - transform.position.x;
		float zVel = (pPos.z+10) - transform.position.z;

		Vector3 targetPos = new Vector3(xVel,pPos.y,zVel);
		targetPos.Normalize();
		targetPos *= 20;
		
		pathTarget = pbs.findRandomOpenAreaPosition(-targetPos,80);
	}
	
	/// <summary>
	/// Random point within ±range on x and z around the current position; with range 10,
	/// Random.value 0.75 gives +5.
	/// </summary>
	void getGotoPosition(Vector3 startPos)
	{
		gotoPosition = transform.position;
		
		gotoPosition.x = gotoPosition.x - range + Random.value*range*2;
		gotoPosition.z = gotoPosition.z - range + Random.value*range*2;
	}
	
	/// <summary>
	/// Targets over 50 units away are marked unreachable without calling the pathfinder; otherwise
	/// only a FindPath result of 1 counts as success.
	/// </summary>
	bool doSearchPath()
	{
		noPathFound = false;
		
		if(Vector3.Distance(transform.position,pathTarget) > 50)
		{
			noPathFound = true;
			return false;
		}
		
		int foundPath = pbs.pfc.FindPath(pathBank,pathLocation,pathLength,transform.position.x,transform.position.z,pathTarget.x,pathTarget.z);
		
		if(foundPath == 1)
		{
			return true;
		}
		
		noPathFound = true;
		
		Debug.Log("No path found from "+transform.position+" to "+pathTarget);
		return false;
	}
	
	/// <summary>
	/// Returns zero without a path; otherwise stores the direction to the next path point in
	/// targetDirection and returns that offset scaled by 7.5.
	/// </summary>
	Vector3 CalculateVelocity (Vector3 currentPos)
	{
		float velocitySpeed = 5;
		
		if(noPathFound)
		{
			return Vector3.zero;
		}
		
		Vector3 nextPoint = pbs.pfc.getNextPathPoint(pathBank,pathLocation,pathLength,transform.position);
		
		targetDirection = nextPoint-currentPos;
		
		return (nextPoint-currentPos)*velocitySpeed*1.5f;
	}
}
