/*
 * Controls a beetle sitting on a tree. When a player without a net comes within proximity, it
 * flies off once. It picks an open-area target away from the player, requests a path into
 * noPathFound, eases 3 units toward -z, then flies along its heading. A forward raycast makes it
 * steer to a random point when something is ahead, and it despawns after leaving the screen.
 * Caught and out-of-pocket state comes from the shared AllInsectControl by id. treeBeetleObject is
 * the animated child, moved for height and sway; the root carries heading and travel. Exhibit
 * copies flutter near their start while tapped.
 */
using UnityEngine;

public class TreeBeetleControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	public GameObject treeBeetleObject;
	public GameObject treeBeetleShadow;

	public float proximity = 6;

	private bool escape;
	private bool backOffTree;
	public int onTree = -1;

	public  int id;

	private float moveSpeed;
	private Vector3 backOffPos = Vector3.zero;
	public AllInsectControl aic;
	public bool isExhibit;
	private Vector3 exhibitMoveTo = Vector3.zero;
	private float exhibitMoveTime;
	public Vector3 treeBeetleStart = Vector3.zero;
	public float escapeMaxSpeed = 6;
	private float waitForUncollide;

	/// <summary>
	/// Arrays are reference types, so pbs.pfc calls can write into the bank, the location slot and
	/// the length slot.
	/// </summary>
	private int[] pathBank = new int[4000];    
	private int[] pathLocation = new int[1];
	private int[] pathLength = new int[1];
	public Vector3 pathTarget;
	private float thisRepathRate;
	private Vector3 targetDirection;
	private bool noPathFound; 
	private Vector3 gotoPosition;

	private void Start() {
		treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1;
		treeBeetleObject.GetComponent<Animation>()["Flying"].speed = 4;
		treeBeetleObject.GetComponent<Animation>().Play("Idle");

		if(isExhibit){
			treeBeetleStart = transform.position;
			treeBeetleStart.y = treeBeetleStart.y;
			transform.position = treeBeetleStart;
		}

	}

	// Update is called once per frame
	private void Update () {

		float spd = Time.smoothDeltaTime*60;
		if(isExhibit){
			// While tapped, a new point within ±0.5 of the start is picked every 0.5–1 s, and the
			// child lifts toward local y 2. Otherwise the child eases home and returns to Idle
			// once its local y drops below 0.1.
			if(pbs.museumCollections.tapped[id] > Time.time){
				if(exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time){
					exhibitMoveTo = treeBeetleStart+new Vector3(-0.5f+Random.value*1f,0,-0.5f+Random.value*1f);
					exhibitMoveTime = Time.time+0.5f+Random.value*0.5f;
				}

				treeBeetleObject.GetComponent<Animation>().Play("Flying");
				transform.position = Vector3.Slerp(transform.position, exhibitMoveTo, 0.1f);
				treeBeetleObject.transform.localPosition = Vector3.Slerp(treeBeetleObject.transform.localPosition,new Vector3(0,2,0),0.1f);
				RotateTowards((exhibitMoveTo-treeBeetleObject.transform.position), 5);
			}else{
				treeBeetleObject.transform.position = Vector3.Slerp(treeBeetleObject.transform.position, treeBeetleStart, 0.1f);
				treeBeetleObject.transform.localPosition = Vector3.Slerp(treeBeetleObject.transform.localPosition,new Vector3(0,0,0),0.1f);
				if(treeBeetleObject.transform.localPosition.y < 0.1f){
					treeBeetleObject.GetComponent<Animation>().CrossFade("Idle");
				}
			}
			float scale = 0.4f;
			transform.localScale = new Vector3(scale,scale,scale);
	
			Quaternion rotation = treeBeetleObject.transform.rotation;
			Vector3 r = rotation.eulerAngles;
			r.x = 0;
			rotation.eulerAngles = r;
			treeBeetleObject.transform.rotation = rotation;
			
			return;
		}

		// Out of the pocket, the child's height is reported to aic and back-off is cancelled.
		// While caught, the child snaps to the root, the shadow is hidden and nothing else runs.
		if(aic.getInsectOutOfPocket(id)){
			aic.setInsectTrueYPos(id, treeBeetleObject.transform.position.y);
			moveSpeed = 2;
			backOffTree = false;
		}else if(aic.getInsectCaught(id)){

			treeBeetleObject.transform.localPosition = Vector3.zero;
			treeBeetleShadow.SetActive(false);
			return;
		}


		// The !escape test makes this trigger only once per beetle.
		if(!pbs.playerHasNet && !escape && Vector3.Distance(pbs.player.transform.position,base.transform.position) < proximity){
			escape = true;
			treeBeetleObject.GetComponent<Animation>().Play("Flying");
			Quaternion rotation = treeBeetleObject.transform.rotation;
			Vector3 r = rotation.eulerAngles;
			r.x = 0;
			rotation.eulerAngles = r;
			treeBeetleObject.transform.rotation = rotation;
			getEscapeTargetVector();
			doSearchPath();
			Vector3 p = base.transform.position;
			p.z -= 3;
			backOffPos = p;
			thisRepathRate = Time.time+2;
			backOffTree = true;
			return;
		}

		if(backOffTree){

			// The factor is smoothDeltaTime*2. At 60 fps, spd is 1, so each frame covers 1/30 of
			// the remaining gap.
			base.transform.position = Vector3.Lerp(base.transform.position, backOffPos, spd/30);

			if(Vector3.Distance(base.transform.position, backOffPos) < 0.5f){

				backOffTree = false;
				thisRepathRate = 0;
			}
		}else{

			if(escape){

				// Beetle escaping
				RotateTowards(targetDirection, 2);



				// Despawns 40 pixels past the left, right or bottom screen edge; the top edge is
				// not checked.
				Vector3 p = pbs.maincamera.WorldToScreenPoint(base.transform.position);
				if(p.x < -40 || p.x > Screen.width+40 || p.y < -40){
					aic.despawnInsect(id);
				}


				// The ray starts at the root's x/z and the child's height, and points horizontally
				// along the yaw.
				Vector3 facingCheckLow = base.transform.position;

				Vector3 facingCheckHigh = base.transform.position;
				float ry = base.transform.rotation.eulerAngles.y;


				facingCheckHigh.x += Mathf.Sin(ry*Mathf.Deg2Rad)*5;
				facingCheckHigh.z += Mathf.Cos(ry*Mathf.Deg2Rad)*5;

				facingCheckLow.y = treeBeetleObject.transform.position.y;

				Ray ray = new Ray(facingCheckLow, facingCheckHigh-base.transform.position);
				RaycastHit hit;

				bool facingCollide = false;
				if(Physics.Raycast(ray, out hit)){
					facingCollide = true;
				}else{
					facingCollide = false;
				}

				// Raycast has no length limit, so hit.distance bounds it to 5. On a near hit, it
				// heads toward a random point within 10 units at speed 1, with a 0.25 s cooldown.
				// Otherwise speed eases 10% per frame toward 5.
				if(hit.distance < 5 && facingCollide && waitForUncollide < Time.time){
					getGotoPosition(transform.position, 10);
					targetDirection = gotoPosition-transform.position;
					waitForUncollide = Time.time+0.25f;
					moveSpeed = 1;
				}else{
					facingCollide = false;
					moveSpeed = Mathf.Lerp(moveSpeed, 5, 0.1f);
				}


				// Step is spd*0.02*moveSpeed. At 60 fps and speed 5, that is 0.1 units per frame.
				if(!facingCollide){
					Vector3 fp = facingCheckHigh-transform.position;
					fp.Normalize();
					facingCheckHigh = transform.position;
					facingCheckHigh += fp*spd*0.02f*moveSpeed;
					transform.position = facingCheckHigh;
				}




			}else{
				if(onTree < 0 || pbs.treeControl.trees[onTree] == null){
					escape = true;
				}
				// Stops here whenever the tree index is negative, past the array, or its tree is
				// gone.
				if(onTree < 0 || onTree >= pbs.treeControl.trees.Length || pbs.treeControl.trees[onTree] == null){
					return;

				}
				// Sways the child along x with the tree's pitch. A 6° pitch gives -sin(6°)*5 ≈
				// -0.52.
				Quaternion rotation = pbs.treeControl.trees[onTree].transform.rotation;
				Vector3 r = rotation.eulerAngles;
				
				Vector3 p = treeBeetleStart;
				p.y = treeBeetleObject.transform.position.y;
				p.x -= Mathf.Sin(r.x*Mathf.Deg2Rad)*5;
				
				treeBeetleObject.transform.position = p;
			}


		}	
	}


	/// <summary>
	/// Yaw-only turn: pitch and roll are zeroed, and the Slerp fraction is rotspeed*deltaTime.
	/// </summary>
	protected virtual void RotateTowards(Vector3 dir, float rotspeed) {
		Quaternion rotation = transform.rotation;
		Quaternion toRotation = Quaternion.LookRotation(dir);

		rotation = Quaternion.Slerp(rotation, toRotation, rotspeed * Time.deltaTime);
		Vector3 r = rotation.eulerAngles;
		r.z = 0;
		r.x = 0;
		rotation = Quaternion.Euler(r);

		// Apply rotation to the transform.

		transform.rotation = rotation;
	}


	/// <summary>
	/// Takes the x/z direction to the player (y taken as the player's height), scales it to length
	/// 20, and passes the negated vector to findRandomOpenAreaPosition with 80.
	/// </summary>
	private void getEscapeTargetVector(){
		Vector3 target = pbs.player.transform.position;

		float x = target.x-base.transform.position.x;
		float z = target.z-base.transform.position.z;
		
		Vector3 plpos = new Vector3(x,target.y,z);
		plpos.Normalize();
		plpos *=20;

		pathTarget = pbs.findRandomOpenAreaPosition(-plpos, 80);
	}

	/// <summary>
	/// Offsets the beetle's current position on x and z by up to ±range each.
	/// </summary>
	private void getGotoPosition(Vector3 startPos, float range){


		gotoPosition = base.transform.position;
		gotoPosition.x -= range-Random.value*range*2;
		gotoPosition.z -= range-Random.value*range*2;
	}
	/// <summary>
	/// FindPath result 1 counts as success. Any other result sets noPathFound and logs both
	/// endpoints.
	/// </summary>
	private bool doSearchPath(){

		noPathFound = false;
		int result = pbs.pfc.FindPath(pathBank,pathLocation,pathLength,base.transform.position.x,base.transform.position.z,pathTarget.x,pathTarget.z);
		if(result == 1){

			return true;
		}else{
			noPathFound = true;
			Debug.Log("No path found from "+base.transform.position+" to "+pathTarget);
			return false;
		}
	}

	/// <summary>
	/// Returns zero when no path was found. Otherwise it aims at the next path point, sets
	/// targetDirection and scales the offset by 7.5 (5*1.5). The local moveSpeed hides the field,
	/// so the field is unchanged.
	/// </summary>
	private Vector3 CalculateVelocity(Vector3 currentPos){

		float moveSpeed = 5;
		if(noPathFound){
			return Vector3.zero;
		}

		Vector3 movePoint = pbs.pfc.getNextPathPoint(pathBank,pathLocation,pathLength,base.transform.position);
		
		targetDirection = movePoint-currentPos;

		return (movePoint - currentPos) * moveSpeed*1.5f;
	}
}
