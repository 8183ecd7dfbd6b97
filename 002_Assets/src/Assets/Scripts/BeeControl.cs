/*
 * Drives one bee in one of three modes. An exhibit hovers near its start point while tapped, a
 * swarm bee wanders around swarmPosCentral, and a garden bee flies between plant landing points,
 * sometimes lands, and flees from a player without a net. The root transform moves on the ground
 * plane and turns only in yaw, while the beeObject child carries flying height and bobbing. After
 * pbs is ready, CalculateVelocity steers each frame toward the next pathfinder point, while
 * getGotoPosition and doSearchPath choose a new goal and path on a random timer. Catch state comes
 * from aic by id.
 */
using UnityEngine;

public class BeeControl : MonoBehaviour
{
	public bool isSwarm = false;
	public Vector3 swarmPos = new Vector3();
	public Vector3 swarmPosCentral = new Vector3();

	public PlayerBehaviourScript pbs;
	public GameObject beeObject;
	public GameObject beeShadow;
	public AllInsectControl aic;

	bool escape = false;

	Vector3 backOffPos = Vector3.zero;
	bool backOffTree = false;
	float moveSpeed = 0f;
	float thisRepathRate = 0f;

	public int id = 0;

	public float proximity = 6f;
	public float escapeMaxSpeed = 6f;
	public float normalMaxSpeed = 3f;
	float beeCurrentSpeed = 1.0f;

	public float range = 10f;

	public bool onFlower = false;

	Vector3 gotoPosition = Vector3.zero;
	float holdPosition = 0.0f;
	float waitForUnCollide = 0.0f;

	bool ready = false;

	bool landOnFlower = false;
	float onFlowerTime;

	float vMove = 0f;
	float oscillateAmount = 1f;

	float timeToNextHover = 0f;
	bool hover = false;

	public bool isExhibit = false;
	Vector3 exhibitMoveTo = Vector3.zero;
	Vector3 beeStart = Vector3.zero;
	float exhibitMoveTime = 0f;
	float exhibitYMoveTo = 0f;

	public Vector3 pathTarget;
	Vector3 targetDirection;
	bool noPathFound = false;

	/// <summary>
	/// FindPath in doSearchPath and getNextPathPoint in CalculateVelocity both take these same
	/// three arrays, so they hold the current path between repaths.
	/// </summary>
	private int[] pathBank = new int[4000];
	private int[] pathLocation = new int[1];
	private int[] pathLength = new int[1];

	Vector3 eMove = Vector3.zero;
	Vector3 eMove2 = Vector3.zero;

	void Start()
	{
		beeObject.GetComponent<Animation>()["Idle"].speed = 1.0f;
		beeObject.GetComponent<Animation>()["Flying"].speed = 4.0f;
		beeObject.GetComponent<Animation>().Play("Flying");

		beeStart = transform.position;
		transform.position = beeStart;

		// Sets an initial goal and pathTarget; for garden bees, Update moves the bee and resets
		// gotoPosition once pbs is ready.
		getGotoPosition(transform.position);

		if(!onFlower)
		{
			Quaternion q = beeObject.transform.rotation;
			Vector3 ang = q.eulerAngles;
			ang.x = 0.0f;
			q.eulerAngles = ang;
			beeObject.transform.rotation = q;

			moveSpeed = 1.0f;
		}
	}

	void Update()
	{
		if(!ready)
		{
			if(pbs.ready)
			{
				// Garden bees are placed once the scene is ready: the root goes at a random plant
				// landing point found from the origin with 150, just above ground, and the body
				// starts 5 units above it.
				if(isExhibit == false  && isSwarm == false)
				{
					Vector3 tv3 = pbs.plantControl.pickRandomPlantLandingPoint(Vector3.zero, 150f);
					tv3.y = 0.3f;
					transform.position = tv3;

					tv3.y = 5f;
					tv3.x = 0f;
					tv3.z = 0f;
					beeObject.transform.localPosition = tv3;

					gotoPosition = transform.position;
				}

				ready = true;

				// The first repath comes up to 2 seconds later, which spreads out the first
				// searches of bees that become ready on the same frame.
				thisRepathRate = Time.time + Random.value * 2.0f;

				if(isSwarm)
				{
					transform.position = swarmPos;
					beeStart = swarmPos;
				}
			}

			// The frame on which the bee becomes ready does no movement.
			return;
		}

		// Frame-rate scale: 1.0 at 60 fps and 0.5 at 120 fps, so the per-frame steps below keep
		// the same rate per second.
		float mult = Time.smoothDeltaTime * 60.0f;

		if(isExhibit)
		{
			// tapped[id] holds a time; until then the bee hops to random points within 1 unit of
			// beeStart in x and z, retargeting every 0.25 to 0.75 s at a height of 1 to 3.
			if(pbs.museumCollections.tapped[id] > Time.time)
			{
				if(exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time)
				{
					exhibitMoveTo = beeStart + new Vector3(-1.0f + Random.value * 2.0f, 0.0f, -1.0f + Random.value * 2.0f);
					exhibitMoveTime = Time.time + 0.25f + Random.value * 0.5f;
					exhibitYMoveTo = 1.0f + Random.value * 2.0f;
				}

				beeObject.GetComponent<Animation>().CrossFade("Flying");
				transform.position = Vector3.SmoothDamp(transform.position, exhibitMoveTo, ref eMove, 1.0f);
				
				beeObject.transform.localPosition = Vector3.SmoothDamp(beeObject.transform.localPosition, new Vector3(0.0f, exhibitYMoveTo, 0.0f), ref eMove2, 1.0f);

				RotateTowards(exhibitMoveTo - beeObject.transform.position, 5.0f);
			}
			else
			{
				// An untapped exhibit sinks its body back onto the root and switches to Idle once
				// the body is below 0.4.
				beeObject.transform.localPosition = Vector3.SmoothDamp(beeObject.transform.localPosition, new Vector3(0.0f, 0.0f, 0.0f), ref eMove, 1.0f);

				if(beeObject.transform.localPosition.y < 0.4f)
				{
					beeObject.GetComponent<Animation>().CrossFade("Idle");
				}
			}

			float scale = 0.4f;
			transform.localScale = new Vector3(scale, scale, scale);

			Quaternion q = beeObject.transform.rotation;
			Vector3 ang = q.eulerAngles;
			ang.x = 0.0f;
			q.eulerAngles = ang;
			beeObject.transform.rotation = q;

			return;
		}
		else
		{
			// While out of the pocket, the bee reports its body height to aic each frame and flies
			// at speed 2; a caught bee instead sits at the root with its shadow hidden and skips
			// the rest.
			if(aic.getInsectOutOfPocket(id))
			{
				aic.setInsectTrueYPos(id, beeObject.transform.position.y);
				
				moveSpeed = 2f;
				backOffTree = false;
			}
			else if(aic.getInsectCaught(id))
			{
				beeObject.transform.localPosition = Vector3.zero;
				
				beeShadow.SetActive(false);
				return;
			}

			if(!pbs.playerHasNet)
			{
				// Only a netless player startles the bee, and swarm bees never flee; nothing in
				// this class clears escape once it is set.
				if(escape == false && Vector3.Distance(pbs.player.transform.position, transform.position) < proximity && !isSwarm)
				{
					escape = true;
					onFlowerTime = 0f;
				}
			}

			// Resting pins the root to the ground under the goal, tilts the body to pitch 300 and
			// zeroes the root yaw until onFlowerTime passes.
			if(onFlower)
			{
				beeObject.GetComponent<Animation>().Play("Idle");

				Vector3 tv3 = gotoPosition;
				tv3.y = 0.0f;
				transform.position = tv3;

				Quaternion q = beeObject.transform.localRotation;
				Vector3 ang = q.eulerAngles;
				ang.x = 300.0f;
				ang.y = 0.0f;
				q.eulerAngles = ang;
				beeObject.transform.localRotation = q;

				q = transform.rotation;
				ang = q.eulerAngles;
				ang.y = 0.0f;
				q.eulerAngles = ang;
				transform.rotation = q;

				if(Time.time > onFlowerTime)
				{
					onFlower = false;
					landOnFlower = false;

					q = beeObject.transform.localRotation;
					ang = q.eulerAngles;
					ang.x = 0.0f;
					ang.y = 0.0f;
					q.eulerAngles = ang;
					beeObject.transform.localRotation = q;

					beeObject.GetComponent<Animation>().Play("Flying");
				}
			}
			else
			{
				beeObject.GetComponent<Animation>().CrossFade("Flying");

				Vector3 v = new Vector3();
				// Called for its effect on targetDirection and, when no path was found, on the
				// goal.
				v = CalculateVelocity(transform.position);

				if(landOnFlower)
				{
					Vector3 tv3 = gotoPosition;
					tv3.y = 0.0f;
				
					// Within 2 units the root closes 10% of the remaining gap each frame; within
					// 0.5 it lands once the body is less than one unit above the goal height.
					if(Vector3.Distance(transform.position, tv3) < 2.0f)
					{
						transform.position = Vector3.Lerp(transform.position, tv3, 0.1f);
					}

					if(Vector3.Distance(transform.position, tv3) < 0.5f)
					{
						if(beeObject.transform.localPosition.y < gotoPosition.y + 1.0f)
						{
							onFlower = true;

							pbs.sfx.stopSoundFX(SoundFXController.fx.SFX_BEE);

							// A rest lasts 1 to 4 seconds; when checkNoBugsNearby returns true it
							// is zeroed, so the bee takes off on the next frame.
							onFlowerTime = Time.time + 1.0f + Random.value * 3.0f;
							beeObject.transform.position = gotoPosition;

							if(aic.checkNoBugsNearby(id, 3.0f))
							{
								onFlowerTime = 0f;
							}

							return;
						}
					}

					// Turn rate by state: 6 while landing, 4 while fleeing, 2 while wandering.
					RotateTowards(targetDirection, 6.0f);
				}
				else if(escape)
				{
					RotateTowards(targetDirection, 4.0f);
				}
				else
				{
					RotateTowards(targetDirection, 2.0f);
				}

				if(escape)
				{
					Vector3 screenpos = pbs.maincamera.WorldToScreenPoint(transform.position);

					// A fleeing bee goes to aic.despawnInsect once it is over 40 pixels past the
					// left or right edge or below the bottom of the screen.
					if(screenpos.x < -40 || screenpos.x > Screen.width + 40 || screenpos.y < -40)
					{
						aic.despawnInsect(id);
					}
				}

				Vector3 offset = transform.position;
				// Unit forward vector from yaw alone: yaw 0 gives +z, yaw 90 gives +x.
				float ang = transform.rotation.eulerAngles.y;
				offset.x += Mathf.Sin(ang * Mathf.Deg2Rad) * 5.0f;
				offset.z += Mathf.Cos(ang * Mathf.Deg2Rad) * 5.0f;
				Vector3 dirMove = offset - transform.position;
				dirMove.Normalize();

				Vector3 gotopos = gotoPosition;
				gotopos.y = 0f;

				Vector3 beepos = beeObject.transform.localPosition;
				// Within 3 units of a landing goal the body descends toward the goal height;
				// otherwise it drifts toward a height of 4 with a sine bob and a small circular
				// sway in x and z.
				if(landOnFlower && Vector3.Distance(gotopos, transform.position) < 3.0f)
				{
					beepos.y = Mathf.Lerp(beepos.y, gotoPosition.y, mult / 20.0f);
				}
				else
				{
					float yMove = Mathf.Sin(vMove * Mathf.Deg2Rad) * Time.smoothDeltaTime * 2.0f;
					beepos.y = Mathf.Lerp(beepos.y, 4.0f, mult / 60.0f);

					beepos.y += yMove;

					float xMove = Mathf.Sin(vMove * Mathf.Deg2Rad) * Time.smoothDeltaTime * 1.0f;
					float zMove = Mathf.Cos(vMove * Mathf.Deg2Rad) * Time.smoothDeltaTime * 1.0f;

					beepos.x += xMove;
					beepos.z += zMove;
				}

				beeObject.transform.localPosition = beepos;

				offset = transform.position;
				// Each frame moves 0.02 * mult * moveSpeed, which is 1.2 * moveSpeed units per
				// second, for example 2.4 at speed 2.
				offset += (dirMove * mult) * 0.02f * moveSpeed;

				vMove += oscillateAmount * Time.smoothDeltaTime * 200.0f;
				// vMove advances 200 to 300 degrees per second; each wrap picks a new rate
				// multiplier between 1 and 1.5.
				if(vMove >= 360f)
				{
					vMove -= 360f;
					oscillateAmount = 1f + Random.value * 0.5f;
				}

				transform.position = offset;

				if(thisRepathRate < Time.time)
				{
					// A bee committed to landing keeps its goal; otherwise it gets a new goal and
					// path, and one time in four, never while fleeing or in a swarm, it commits to
					// landing there.
					if(!landOnFlower)
					{
						getGotoPosition(transform.position);
						
						doSearchPath();

						if(Random.value < 0.25f && !escape && !isSwarm)
						{
							landOnFlower = true;
						}
					}

					// Cruise speed is drawn from 1 to 1 + normalMaxSpeed, which is 1 to 4 by
					// default. Swarm bees repath every 2 to 4 s and others every 5 to 10 s, with
					// fleeing bees set to escapeMaxSpeed.
					beeCurrentSpeed = 1.0f + Random.value * normalMaxSpeed;

					if(isSwarm)
					{
						thisRepathRate = Time.time + 2f + Random.value * 2f;
					}
					else
					{
						if(escape)
						{
							beeCurrentSpeed = escapeMaxSpeed;

							thisRepathRate = Time.time + 5f + Random.value * 5f;
						}
						else
						{
							thisRepathRate = Time.time + 5f + Random.value * 5f;
						}
					}
				}

				if(escape)
				{
					// A fleeing bee gains mult/30 per frame, about 2 per second, until it reaches
					// escapeMaxSpeed; other bees ease toward beeCurrentSpeed.
					if(moveSpeed < escapeMaxSpeed)
					{
						moveSpeed += mult / 30f;
					}
				}
				else
				{
					moveSpeed = Mathf.Lerp(moveSpeed, beeCurrentSpeed, mult / 30f);
				}
			}
		}
	}

	void RotateTowards(Vector3 dir, float rotspeed)
	{
		if(dir == Vector3.zero)
		{
			return;
		}

		// Each frame turns a fraction rotspeed * deltaTime of the way toward dir, then keeps only
		// yaw so the root never pitches or rolls.
		Quaternion q = transform.rotation;
		Quaternion b = Quaternion.LookRotation(dir);

		q = Quaternion.Slerp(q, b, rotspeed * Time.deltaTime);
		Vector3 ang = q.eulerAngles;
		ang.z = 0.0f;
		ang.x = 0.0f;
		q = Quaternion.Euler(ang);
		transform.rotation = q;
	}

	void getEscapeTargetVector()
	{
		Vector3 playerpos = pbs.player.transform.position;
		float xang = playerpos.x - transform.position.x;
		float zang = playerpos.z - transform.position.z;
		Vector3 dir = new Vector3(xang, playerpos.y, zang);

		dir.Normalize();
		dir *= 20.0f;

		pathTarget = pbs.findRandomOpenAreaPosition(-dir, 80.0f);
	}

	void getGotoPosition(Vector3 startPos)
	{
		if(isSwarm)
		{
			range = 20f;

			gotoPosition = swarmPosCentral;
			gotoPosition.x = gotoPosition.x - range + Random.value * (range * 2f);
			gotoPosition.z = gotoPosition.z - range + Random.value * (range * 2f);

			// A candidate falls back to swarmPosCentral when its area isn't walkable or it lies
			// beyond 20 units, since the square's corners reach about 28.3. A bee standing on
			// unwalkable ground is moved to the centre.
			if(!pbs.pfc.getWalkableLarge(gotoPosition, 4f) || Vector3.Distance(swarmPosCentral, gotoPosition) > 20f)
			{
				gotoPosition = swarmPosCentral;
			}

			if(!pbs.pfc.getWalkableLarge(transform.position, 2f))
			{
				transform.position = swarmPosCentral;
			}
		}
		else
		{
			gotoPosition = pbs.plantControl.pickRandomPlantLandingPoint(transform.position, 50f);
		}

		// The goal is shifted 0.5 units toward -z before it becomes pathTarget.
		gotoPosition.z -= 0.5f;

		pathTarget = gotoPosition;
	}

	bool doSearchPath()
	{
		noPathFound = false;

		// Targets over 50 units away in a straight line are not searched and count as no path.
		if(Vector3.Distance(transform.position, pathTarget) > 50.0f)
		{
			noPathFound = true;
			Debug.Log("No bee path found from " + transform.position + " to " + pathTarget);
			return false;
		}

		int match = pbs.pfc.FindPath(pathBank, pathLocation, pathLength, transform.position.x, transform.position.z, pathTarget.x, pathTarget.z);

		// FindPath reports success with 1; any other result sets noPathFound.
		if(match == 1)
		{
			return true;
		}
		else
		{
			noPathFound = true;
			Debug.Log("No bee path found from " + transform.position + " to " + pathTarget);
		}

		return false;
	}

	Vector3 CalculateVelocity(Vector3 currentPos)
	{
		float force = 5.0f;

		// While noPathFound is set, and only doSearchPath clears it, a new goal is picked every
		// frame and the bee steers straight at it; swarm bees use swarmPos here.
		if(noPathFound)
		{
			if(isSwarm)
			{
				gotoPosition = swarmPos;
			}
			else
			{
				gotoPosition = pbs.plantControl.pickRandomPlantLandingPoint(transform.position, 50f);
			}

			gotoPosition.z -= 0.5f;

			pathTarget = gotoPosition;

			targetDirection = pathTarget - currentPos;

			return currentPos;
		}

		Vector3 nextPosition = pbs.pfc.getNextPathPoint(pathBank, pathLocation, pathLength, transform.position);

		targetDirection = nextPosition - currentPos;

		float frametime = Time.deltaTime;

		// With the 0.1 s cap, the result is at most 0.75 of the gap to the next path point.
		if(frametime > 0.1f)
		{
			frametime = 0.1f;
		}

		return (nextPosition - currentPos) * force * 1.5f * frametime;
	}
}
