/*
 * Drives one ground beetle through four modes each frame: a tap-triggered shuffle when it is a
 * museum exhibit, idle wandering with pauses, swarming around a shared centre, and fleeing once
 * the player comes near without a net. Update picks the mode from the `escape` and `holdPosition`
 * fields, and setEscape switches into fleeing once and never back. Fleeing uses a grid pathfinder
 * on `pbs.pfc`: getEscapeTargetVector chooses `pathTarget`, doSearchPath fills the path buffers,
 * and CalculateVelocity reads the next waypoint from them to steer. The insect is despawned when
 * stranded off walkable ground or when it runs off screen.
 */
using System;
using UnityEngine;

public class CoackRoachControl : MonoBehaviour
{
	
	public PlayerBehaviourScript pbs;
	
	public GameObject treeBeetleObject;
	public GameObject treeBeetleShadow;
	
	public AllInsectControl aic;
	
	private bool escape;
	private bool backOffTree;
	
	public float proximity = 6f;
	
	public float escapeMaxSpeed = 6f;
	
	private float moveSpeed;
	
	private float thisRepathRate;
	private Vector3 backOffPos = Vector3.zero;
	private GameObject thisTarget;
	private GameObject originalTarget;
	
	public int id;
	
	private Vector3 gotoPosition = Vector3.zero;
	
	public float range = 10f;
	
	public Vector3 swarmPosCentral = Vector3.zero;
	
	private float holdPosition;
	
	private float waitForUnCollide;
	
	private bool ready;
	
	public bool isExhibit;
	public bool isSwarm;
	
	private Vector3 exhibitMoveTo = Vector3.zero;

	private float exhibitMoveTime;

	private Vector3 treeBeetleStart = Vector3.zero;

	public Vector3 pathTarget;
	
	private Vector3 targetDirection;
	
	/// <summary>
	/// Path storage shared by doSearchPath and CalculateVelocity; the cursor and length are
	/// one-element arrays so both pathfinder calls can hand the same values back and forth between
	/// frames.
	/// </summary>
	private int[] pathBank = new int[4000];
	
	private int[] pathLocation = new int[1];
	
	private int[] pathLength = new int[1];
	
	private bool noPathFound;
	
	private CharacterController controller;

	// Use this for initialization
	private void Start()
	{
		this.treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1f;
		this.treeBeetleObject.GetComponent<Animation>()["Flying"].speed = 4f;
		this.treeBeetleObject.GetComponent<Animation>().Play("Idle");
		// Start and the first ready frame both reset the wander goal to the current spot, so
		// nothing moves until the player script reports ready.
		this.gotoPosition = this.transform.position;
		this.treeBeetleStart = this.transform.position;
		Quaternion rotation = this.treeBeetleObject.transform.rotation;
		Vector3 eulerAngles = rotation.eulerAngles;
		eulerAngles.x = 0f;
		rotation.eulerAngles = eulerAngles;
		this.treeBeetleObject.transform.rotation = rotation;
		this.moveSpeed = 1f;
		this.controller = base.GetComponent<CharacterController>();
	}

	// Update is called once per frame
	private void Update()
	{
		if (!this.ready)
		{
			if (this.pbs.ready)
			{
				this.gotoPosition = this.transform.position;
				this.ready = true;
			}
			return;
		}
		float cameraDistance = this.pbs.getCameraDistance(this.transform.position);
		if ((double)cameraDistance > 50.0)
		{
			return;
		}
		if (this.isExhibit)
		{
			float num = 0.4f;
			this.transform.localScale = new Vector3(num, num, num);
			// `tapped[id]` holds an expiry time; while it lies in the future the exhibit shuffles,
			// and reaching the target clears it to zero so the shuffle ends early.
			if (this.pbs.museumCollections.tapped[this.id] > Time.time)
			{
				if (this.exhibitMoveTo == Vector3.zero || this.exhibitMoveTime < Time.time)
				{
					// Picks a spot within ±0.5 units of the start on x and z, kept for up to 10
					// seconds.
					this.exhibitMoveTo = this.treeBeetleStart + new Vector3(-0.5f + UnityEngine.Random.value * 1f, 0f, -0.5f + UnityEngine.Random.value * 1f);
					this.exhibitMoveTime = Time.time + 10f;
				}
				this.transform.position = Vector3.Slerp(this.transform.position, this.exhibitMoveTo, 0.1f);
				this.treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");
				this.treeBeetleObject.GetComponent<Animation>()["Walk"].speed = 3f;
				this.RotateTowards(this.exhibitMoveTo - this.transform.position, 10f);
				if (Vector3.Distance(this.transform.position, this.exhibitMoveTo) < 0.1f)
				{
					this.pbs.museumCollections.tapped[this.id] = 0f;
					this.exhibitMoveTime = 0f;
				}
			}
			else
			{
				this.treeBeetleObject.GetComponent<Animation>().Play("Idle");
			}
			return;
		}
		Vector3 position = this.treeBeetleObject.transform.position;
		position.y = 0.2f;
		this.treeBeetleShadow.transform.position = position;
		// Frame-rate scale factor, about 1 at 60 fps, used for the escape speed ramp.
		float num2 = Time.smoothDeltaTime * 60f;
		if (this.aic.getInsectOutOfPocket(this.id))
		{
			this.aic.setInsectTrueYPos(this.id, this.treeBeetleObject.transform.position.y);
			this.moveSpeed = 2f;
			this.setEscape(false);
		}
		else if (this.aic.getInsectCaught(this.id))
		{
			this.treeBeetleObject.transform.localPosition = Vector3.zero;
			this.treeBeetleShadow.SetActive(false);
			return;
		}
		if (!this.pbs.playerHasNet && !this.escape && Vector3.Distance(this.pbs.player.transform.position, this.transform.position) < this.proximity && !this.isSwarm)
		{
			// Being within `proximity` (6 units by default) of a player without a net starts the
			// escape; the return skips this frame's movement.
			this.setEscape(false);
			return;
		}
		if (!this.isSwarm)
		{
			Vector3 position2 = this.transform.position;
			Vector3 position3 = new Vector3(position2.x + 2f, position2.y, position2.z);
			Vector3 position4 = new Vector3(position2.x - 2f, position2.y, position2.z);
			Vector3 position5 = new Vector3(position2.x, position2.y, position2.z + 2f);
			Vector3 position6 = new Vector3(position2.x, position2.y, position2.z - 2f);
			// Despawns only if the centre and all four points 2 units away on x and z are
			// unwalkable.
			if (!this.pbs.pfc.getWalkable(position2) && !this.pbs.pfc.getWalkable(position3) && !this.pbs.pfc.getWalkable(position4) && !this.pbs.pfc.getWalkable(position5) && !this.pbs.pfc.getWalkable(position6))
			{
				this.aic.despawnInsect(this.id);
				return;
			}
		}
		if (this.escape)
		{
			Vector3 a = this.CalculateVelocity(this.transform.position);
			// Steering follows the path waypoint, but motion below goes along the current facing,
			// so the beetle curves onto the path rather than snapping to it.
			this.RotateTowards(this.targetDirection, 2f);
			Vector3 vector = this.pbs.maincamera.WorldToScreenPoint(this.transform.position);
			// Leaving the screen by more than 40 pixels past the left, right or bottom edge
			// despawns the insect; the top edge is not checked.
			if ((double)vector.x < -40.0 || (double)vector.x > (double)Screen.width + 40.0 || (double)vector.y < -40.0)
			{
				this.aic.despawnInsect(this.id);
			}
			Vector3 position7 = this.transform.position;
			float y = this.transform.rotation.eulerAngles.y;
			position7.x += Mathf.Sin(y * Mathf.Deg2Rad) * 5f;
			position7.z += Mathf.Cos(y * Mathf.Deg2Rad) * 5f;
			Vector3 vector2 = position7 - this.transform.position;
			vector2.Normalize();
			this.controller.SimpleMove(vector2 * this.moveSpeed * 1.4f);
			this.treeBeetleObject.GetComponent<Animation>()["Walk"].speed = this.moveSpeed * 3f;
			// Repaths every 2 seconds, so the flight target keeps moving away as the player
			// follows.
			if (this.thisRepathRate < Time.time)
			{
				this.getEscapeTargetVector();
				this.doSearchPath();
				this.thisRepathRate = Time.time + 2f;
			}
			if (this.moveSpeed < this.escapeMaxSpeed)
			{
				// Adds about 1/30 per frame at 60 fps, so speed climbs from 2 to the default 6 in
				// roughly two seconds.
				this.moveSpeed += num2 / 30f;
				return;
			}
		}
		else if (this.holdPosition > 0f)
		{
			this.treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1f;
			if (Time.time > this.holdPosition)
			{
				this.holdPosition = 0f;
				// After a pause ends, a new goal is chosen and side collisions are ignored for 2
				// seconds so the beetle can turn away from the wall first.
				this.getGotoPosition(this.transform.position);
				this.waitForUnCollide = Time.time + 2f;
				this.treeBeetleObject.GetComponent<Animation>().Play("Walk");
			}
		}
		else
		{
			this.moveSpeed = 3f;
			Vector3 position8 = this.transform.position;
			float y2 = this.transform.rotation.eulerAngles.y;
			// Steps a fixed 0.1 units along the facing each frame, not scaled by frame time, and
			// pins height to 0.3.
			position8.x += Mathf.Sin(y2 * Mathf.Deg2Rad) * 0.1f;
			position8.z += Mathf.Cos(y2 * Mathf.Deg2Rad) * 0.1f;
			this.treeBeetleObject.GetComponent<Animation>()["Walk"].speed = this.moveSpeed * 3f;
			this.RotateTowards(this.gotoPosition - this.transform.position, this.moveSpeed);
			Vector3 normalized = position8 - this.transform.position;
			normalized.Normalize();
			position8.y = 0.3f;
			this.transform.position = position8;
			if (Vector3.Distance(this.transform.position, this.gotoPosition) < 2f)
			{
				if (this.escape)
				{
					this.holdPosition = Time.time + 0.25f;
				}
				else
				{
					this.holdPosition = Time.time + 2f;
					this.treeBeetleObject.GetComponent<Animation>().Play("Idle");
				}
			}
			// A side hit after the grace period makes it pause 2 seconds, then pick a new goal.
			if ((this.controller.collisionFlags & CollisionFlags.CollidedSides) != (CollisionFlags)0 && Time.time > this.waitForUnCollide)
			{
				this.holdPosition = Time.time + 2f;
			}
		}
	}

	/// <summary>
	/// Runs only on the first call; later calls return at once because `escape` stays true. The
	/// argument only sets `backOffTree`.
	/// </summary>
	private void setEscape(bool onTree)
	{
		if (this.escape)
		{
			return;
		}
		this.escape = true;
		Quaternion rotation = this.treeBeetleObject.transform.rotation;
		Vector3 eulerAngles = rotation.eulerAngles;
		eulerAngles.x = 0f;
		rotation.eulerAngles = eulerAngles;
		this.treeBeetleObject.transform.rotation = rotation;
		this.getEscapeTargetVector();
		this.doSearchPath();
		Vector3 position = this.transform.position;
		position.z -= 3f;
		this.backOffPos = position;
		this.treeBeetleObject.GetComponent<Animation>().Play("Walk");
		this.thisRepathRate = Time.time + 2f;
		if (onTree)
		{
			this.backOffTree = true;
		}
	}

	/// <summary>
	/// Turns toward `dir` by a fraction of `rotspeed` times frame time, then drops pitch and roll
	/// so the body stays level and only yaw changes.
	/// </summary>
	private void RotateTowards(Vector3 dir, float rotspeed)
	{
		Quaternion quaternion = this.transform.rotation;
		Quaternion b = Quaternion.LookRotation(dir);
		quaternion = Quaternion.Slerp(quaternion, b, rotspeed * Time.deltaTime);
		Vector3 eulerAngles = quaternion.eulerAngles;
		eulerAngles.z = 0f;
		eulerAngles.x = 0f;
		quaternion = Quaternion.Euler(eulerAngles);
		this.transform.rotation = quaternion;
	}

	/// <summary>
	/// Builds a direction from the beetle to a point 10 units past the player on +z, scales it to
	/// 20 and flips it to point away, then asks the player script for an open position from it with
	/// 80 as the second argument.
	/// </summary>
	private void getEscapeTargetVector()
	{
		Vector3 position = this.pbs.player.transform.position;
		float num = position.x - this.transform.position.x;
		// The vector's y takes the player's height as is, not a difference, before normalising.
		float num2 = position.z + 10f - this.transform.position.z;
		Vector3 vector = new Vector3(num, position.y, num2);
		vector.Normalize();
		vector *= 20f;
		vector = -vector;
		this.pathTarget = this.pbs.findRandomOpenAreaPosition(vector, 80f);
	}

	private bool doSearchPath()
	{
		this.noPathFound = false;
		// A return value of 1 counts as success; any other value sets `noPathFound`, so
		// CalculateVelocity returns zero and `targetDirection` keeps its last value.
		int init = this.pbs.pfc.FindPath(this.pathBank, this.pathLocation, this.pathLength, this.transform.position.x, this.transform.position.z, this.pathTarget.x, this.pathTarget.z);
		if (init == 1)
		{
			return true;
		}
		this.noPathFound = true;
		UnityEngine.Debug.Log(string.Concat(new object[]
		{
			"No path found from ",
			this.transform.position,
			" to ",
			this.pathTarget
		}));
		return false;
	}

	private Vector3 CalculateVelocity(Vector3 currentPos)
	{
		float d = 5f;
		if (this.noPathFound)
		{
			return Vector3.zero;
		}
		Vector3 nextPathPoint = this.pbs.pfc.getNextPathPoint(this.pathBank, this.pathLocation, this.pathLength, this.transform.position);
		this.targetDirection = nextPathPoint - currentPos;
		// The returned velocity is the waypoint offset times 7.5; Update steers only by
		// `targetDirection`.
		return (nextPathPoint - currentPos) * d * 1.5f;
	}

	private void getGotoPosition(Vector3 startPos)
	{
		if (this.isSwarm)
		{
			this.range = 30f;
			this.gotoPosition = this.swarmPosCentral;
			// Samples a square of ±30 around the swarm centre; corners can lie up to about 42
			// units away, so spots beyond 30 or not walkable within a radius of 4 fall back to the
			// centre.
			this.gotoPosition.x = this.gotoPosition.x - this.range + UnityEngine.Random.value * this.range * 2f;
			this.gotoPosition.z = this.gotoPosition.z - this.range + UnityEngine.Random.value * this.range * 2f;
			if (!this.pbs.pfc.getWalkableLarge(this.gotoPosition, 4f) || Vector3.Distance(this.swarmPosCentral, this.gotoPosition) > 30f)
			{
				this.gotoPosition = this.swarmPosCentral;
			}
			// A beetle standing where the 2-unit walkable check fails is moved straight to the
			// swarm centre.
			if (!this.pbs.pfc.getWalkableLarge(this.transform.position, 2f))
			{
				this.transform.position = this.swarmPosCentral;
			}
			return;
		}
		this.gotoPosition = this.transform.position;
		// With the default range of 10, a goal lands within ±10 on x and z of the current spot; if
		// unwalkable, `startPos` is used, which Update passes as the current position.
		this.gotoPosition.x = this.gotoPosition.x - this.range + UnityEngine.Random.value * this.range * 2f;
		this.gotoPosition.z = this.gotoPosition.z - this.range + UnityEngine.Random.value * this.range * 2f;
		if (!this.pbs.pfc.getWalkable(this.gotoPosition))
		{
			this.gotoPosition = startPos;
		}
	}
}
