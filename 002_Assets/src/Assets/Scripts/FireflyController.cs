/*
 * Floats a firefly by chasing a target that sweeps around a wide circle and reverses direction at
 * random intervals. A lerped copy of the target and a capped MoveTowards step keep the motion
 * gentle, and the height is clamped to 1.5-6. Straying more than maxRange from the start pulls the
 * firefly back toward startPos for half a second. A ground shadow fades and grows with height, and
 * the glow is turned to face away from the camera. While fireflyCaught is set the firefly freezes
 * until regenTime, then reappears at its start.
 */
using UnityEngine;

public class FireflyController : MonoBehaviour {
	private float fireflyRotate = 0;
	
	private Vector3 targetPos = Vector3.zero;
	private Vector3 sTargetPos = Vector3.zero;
	private Vector3 startPos = Vector3.zero;
	private float fireflySpeed = 0.1f;
	private float fireflyHeight = 1;
	
	private float timeToDirectionChange;
	private float dir = 5;
	
	private float maxRange = 20;
	private float moveTowardsStart;
	
	private BoxCollider[] collisionObjects;
	
	public GameObject fireflyShadow;
	public GameObject fireflyGlow;
	public GameObject maincameraobject;
	
	public bool fireflyLeavesScene = false;
	public bool fireflyCaught = false;
	public float regenTime = 0;


	public bool isExhibit = false;

	// Use this for initialization
	void Start () {
		timeToDirectionChange = Time.time;
		startPos = transform.position;
		collisionObjects = (BoxCollider[])FindObjectsOfType(typeof(BoxCollider));
		moveTowardsStart = 0;
		
		fireflyLeavesScene = false;
		
		// Found by name; Update reads its Camera component every frame.
		maincameraobject = GameObject.Find("MainCamera");
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 shadpos = fireflyShadow.transform.position;
		shadpos.y = 0.0f;
		fireflyShadow.transform.position = shadpos;
		
		// Step per frame, which is 0.05 at 60 fps.
		fireflySpeed = 0.05f * Time.smoothDeltaTime * 60;
		
		// Shadow alpha fades with height: at y 1.5 it is 0.225, and at y 6 it is 0.
		float ssa = (6.0f - transform.position.y)/10.0f;
		fireflyShadow.GetComponent<Renderer>().material.color = new Color(0.27f, 1.0f, 0.27f, ssa * 0.5f);
		
		// The shadow widens with height: 30 at y 1.5 and 120 at y 6.
		float effScale = transform.position.y * 20.0f;
		fireflyShadow.transform.localScale = new Vector3(effScale, effScale, 0.05f);
		
		fireflyGlow.transform.LookAt(fireflyGlow.transform.position - 
		                              maincameraobject.GetComponent<Camera>().transform.position);
		
		if (fireflyCaught) {
			if (Time.time > regenTime) {
				transform.position = startPos;
				fireflyCaught = false;
			}
			return;
		}
		
		if (Vector3.Distance(startPos, transform.position) > maxRange) {
			moveTowardsStart = Time.time + 0.5f;
		}
		
		// The target lies 200 units from the world origin with y = 2 + 50·sin, so the maxRange
		// pull and the y clamp limit where the firefly actually goes.
		targetPos.x = Mathf.Sin(fireflyRotate * Mathf.Deg2Rad) * 200.0f;
		targetPos.y = 1 + fireflyHeight + Mathf.Sin(fireflyRotate * Mathf.Deg2Rad) * 50.0f;
		targetPos.z = Mathf.Cos(fireflyRotate * Mathf.Deg2Rad) * 200.0f;
		
		fireflyRotate += dir * Time.smoothDeltaTime * 60;
		
		if (moveTowardsStart > Time.time) {
			targetPos = startPos;
		}
		
		sTargetPos = Vector3.Lerp(sTargetPos, targetPos, fireflySpeed * 0.25f);
		
		transform.position = Vector3.MoveTowards(transform.position, sTargetPos, fireflySpeed);
		
		Vector3 currentPos = transform.position;
		if (currentPos.y < 1.5)
			currentPos.y = 1.5f;
		if (currentPos.y > 6.0f)
			currentPos.y = 6.0f;
		
		transform.position = currentPos;
		
		// Flipping dir at random intervals of up to 1 s makes the sweep angle wander back and
		// forth.
		if (Time.time >= timeToDirectionChange) {
			dir = -dir;
			timeToDirectionChange = Time.time + Random.value*1.0f;
		}
	}
	
	/// <summary>
	/// Returns the sign of (forward × target)·up, giving 1 or -1 for the two sides and 0 when the
	/// vectors are collinear.
	/// </summary>
	float AngleDir(Vector3 forward, Vector3 target, Vector3 up) {
		Vector3 perp = Vector3.Cross(forward, target);
		float dir = Vector3.Dot(perp, up);
		
		if (dir > 0.0) {
			return 1.0f;
		} else if (dir < 0.0) {
			return -1.0f;
		} else {
			return 0.0f;
		}
	}
	
	protected virtual void RotateTowards(Vector3 dir, float rotspeed) {
		Quaternion rot = transform.rotation;
		Quaternion tdir = Quaternion.LookRotation(dir);
		rot = Quaternion.Slerp(rot, tdir, rotspeed*Time.deltaTime);
		Vector3 fixRot = rot.eulerAngles;
		fixRot.z = 0;
		fixRot.x = 0;
		rot = Quaternion.Euler(fixRot);
		transform.rotation = rot;
		
	}
}
