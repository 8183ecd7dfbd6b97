/*
 * Flies a crane fly around the player in bursts: every one to two seconds it picks a new goal,
 * either a swoop close to a point 2 units behind the player on z or a random spot up to 20 units
 * away. Each frame it turns toward the goal, moves along its facing, and bobs its body up and down
 * using two phase angles that advance with speed. A raycast along the step decides whether to move
 * freely or through the CharacterController, and a nearby hit forces a new goal. Exhibits only
 * hover near their start while tapped, and caught insects are hidden.
 */
using System;
using UnityEngine;

public class CraneFlyControl : MonoBehaviour
{
	
	private float flyRotate;
	
	private float timeToDirectionChange;
	
	private Vector3 targetPos = Vector3.zero;

	private Vector3 sTargetPos = Vector3.zero;
	
	private Vector3 startPos = Vector3.zero;
	
	private float flySpeed = 0.1f;
	
	private float flySpeedGoto = 0.1f;
	
	private float flyHeight = 1f;
	
	private float dir = 2f;
	
	private float range = 8f;
	
	private Vector3 gotoPosition = Vector3.zero;
	
	private float moveTowardsStart;

	private float vMove;

	private float vMove2;

	public PlayerBehaviourScript pbs;
	
	public GameObject flyShadow;
	
	public GameObject craneFlyObject;
	
	public AllInsectControl aic;
	
	public int id;

	private CharacterController controller;

	public bool agitated = true;

	private float maxSpeed = 1f;
	
	private bool swoopOnPlayer;
	
	public bool isExhibit;
	
	private float exhibitMoveTime;

	private Vector3 exhibitMoveTo = Vector3.zero;

	private float exhibitYMoveTo;

	private Vector3 craneFlyStart = Vector3.zero;

	private float waitForUncollide;

	private Vector3 eMove = Vector3.zero;

	private Vector3 eMove2 = Vector3.zero;

	private void Start()
	{
		this.timeToDirectionChange = Time.time;
		this.gotoPosition = this.pbs.player.transform.position;
		this.gotoPosition.z -= 2f;
		this.moveTowardsStart = 0f;
		this.craneFlyObject.GetComponent<Animation>()["Flapping"].speed = 1f;
		this.craneFlyObject.GetComponent<Animation>().Play("Flapping");
		this.controller = base.GetComponent<CharacterController>();
		this.craneFlyStart = base.transform.position;
		// A random starting phase keeps several flies from bobbing in step.
		this.vMove = UnityEngine.Random.value * 360f;
		this.flySpeedGoto = 1f;
	}

	private void Update()
	{
		float cameraDistance = this.pbs.getCameraDistance(base.transform.position);
		if ((double)cameraDistance > 50.0)
		{
			return;
		}
		if (this.isExhibit)
		{
			if (this.pbs.museumCollections.tapped[this.id] > Time.time)
			{
				if (this.exhibitMoveTo == Vector3.zero || this.exhibitMoveTime < Time.time)
				{
					// While tapped, the exhibit picks a new spot within ±1 of its start every 0.25
					// to 0.75 seconds, at a height of 1 to 3.
					this.exhibitMoveTo = this.craneFlyStart + new Vector3(-1f + UnityEngine.Random.value * 2f, 0f, -1f + UnityEngine.Random.value * 2f);
					this.exhibitMoveTime = Time.time + 0.25f + UnityEngine.Random.value * 0.5f;
					this.exhibitYMoveTo = 1f + UnityEngine.Random.value * 2f;
				}
				this.craneFlyObject.GetComponent<Animation>().Play("Flapping");
				base.transform.position = Vector3.SmoothDamp(base.transform.position, this.exhibitMoveTo, ref this.eMove, 1f);
				this.craneFlyObject.transform.localPosition = Vector3.SmoothDamp(this.craneFlyObject.transform.localPosition, new Vector3(0f, this.exhibitYMoveTo, 0f), ref this.eMove2, 1f);
				this.RotateTowards(this.exhibitMoveTo - this.craneFlyObject.transform.position, 5f);
			}
			else
			{
				// Once untapped, the body sinks back to its base and switches to idle when below
				// 0.1.
				this.craneFlyObject.transform.localPosition = Vector3.SmoothDamp(this.craneFlyObject.transform.localPosition, new Vector3(0f, 0f, 0f), ref this.eMove, 1f);
				if ((double)this.craneFlyObject.transform.localPosition.y < 0.1)
				{
					this.craneFlyObject.GetComponent<Animation>().CrossFade("Idle");
				}
			}
			float num = 0.5f;
			base.transform.localScale = new Vector3(num, num, num);
			Vector3 localPosition = Vector3.zero;
			this.flyShadow.transform.localPosition = localPosition;
			return;
		}
		if (!this.craneFlyObject.GetComponent<Animation>().IsPlaying("Flapping"))
		{
			this.craneFlyObject.GetComponent<Animation>().Play("Flapping");
		}
		// Out of the pocket it only reports its height and stays put; when caught it is snapped to
		// the base and its shadow hidden.
		if (this.aic.getInsectOutOfPocket(this.id))
		{
			this.aic.setInsectTrueYPos(this.id, this.craneFlyObject.transform.position.y);
			return;
		}
		else if (this.aic.getInsectCaught(this.id))
		{
			this.craneFlyObject.transform.localPosition = Vector3.zero;
			this.flyShadow.SetActive(false);
			return;
		}
		this.aic.setInsectTrueYPos(this.id, this.craneFlyObject.transform.position.y);
		this.startPos = this.pbs.player.transform.position;
		// Goals are chosen around a point 2 units behind the player on z.
		this.startPos.z -= 2f;
		// Rate is 0.1 times frame time, so speed drifts slowly toward the chosen target speed over
		// many seconds.
		this.flySpeed = Mathf.Lerp(this.flySpeed, this.flySpeedGoto, 0.1f * Time.smoothDeltaTime);
		if (Time.time > this.timeToDirectionChange)
		{
			this.timeToDirectionChange = Time.time + 1f + UnityEngine.Random.value * 1f;
			this.getGotoPosition(this.startPos);
			// A rate of 100 nearly snaps the heading onto the new goal in one frame; later frames
			// turn at 5 when swooping or 2 otherwise.
			this.RotateTowards(this.gotoPosition - base.transform.position, 100f);
			if (this.swoopOnPlayer)
			{
				this.flySpeedGoto = 1f;
			}
			else
			{
				this.flySpeedGoto = 0.2f + UnityEngine.Random.value * 0.8f;
			}
		}
		if (this.swoopOnPlayer)
		{
			this.RotateTowards(this.gotoPosition - base.transform.position, 5f);
		}
		else
		{
			this.RotateTowards(this.gotoPosition - base.transform.position, 2f);
		}
		Vector3 position = base.transform.position;
		position.y = this.craneFlyObject.transform.position.y;
		Vector3 position2 = base.transform.position;
		float y = base.transform.rotation.eulerAngles.y;
		// The step is a direction vector from yaw alone, with length `flySpeed`; at speed 1 and no
		// obstacle it moves 10 units per second.
		position2.x = Mathf.Sin(y * Mathf.Deg2Rad) * this.flySpeed;
		position2.y = 0f;
		position2.z = Mathf.Cos(y * Mathf.Deg2Rad) * this.flySpeed;
		// Swooping adds a share of the step that swings with `vMove`, so the step ranges from 0.5
		// to 1.5 times its base length.
		Vector3 a = position2 * Mathf.Sin(this.vMove * Mathf.Deg2Rad) * 0.5f;
		if (this.swoopOnPlayer)
		{
			position2 += a;
		}
		Ray ray = new Ray(position, position2);
		RaycastHit raycastHit;
		bool flag = false;
		// The ray starts at the body's flying height; a hit closer than 5 units forces a new goal
		// next frame, resets the phase, and routes movement through the controller so it collides
		// instead of passing through.
		if (Physics.Raycast(ray, out raycastHit))
		{
			flag = true;
		}
		if (flag && raycastHit.distance < 5f)
		{
			this.timeToDirectionChange = 0f;
			this.vMove = 0f;
		}
		else
		{
			flag = false;
		}
		if (!flag)
		{
			base.transform.position += position2 * 10f * Time.deltaTime;
		}
		else
		{
			this.controller.SimpleMove(position2 * 10f);
		}
		position2 = this.craneFlyObject.transform.localPosition;
		// Height eases toward 4 ± 1.5, driven by the second phase angle.
		position2.y = Mathf.Lerp(position2.y, 4f + Mathf.Sin(this.vMove2 * Mathf.Deg2Rad) * 1.5f, 0.1f);
		this.craneFlyObject.transform.localPosition = position2;
		position2 = this.craneFlyObject.transform.position;
		position2.y = 0.35f;
		this.flyShadow.transform.position = position2;
		// Both phases advance 200 × `flySpeed` degrees per second, so faster flight bobs faster.
		this.vMove += Time.smoothDeltaTime * this.flySpeed * 200f;
		this.vMove2 += Time.smoothDeltaTime * this.flySpeed * 200f;
	}

	protected virtual void RotateTowards(Vector3 dir, float rotspeed)
	{
		Quaternion quaternion = base.transform.rotation;
		Quaternion b = Quaternion.LookRotation(dir);
		quaternion = Quaternion.Slerp(quaternion, b, rotspeed * Time.deltaTime);
		Vector3 eulerAngles = quaternion.eulerAngles;
		eulerAngles.z = 0f;
		eulerAngles.x = 0f;
		quaternion = Quaternion.Euler(eulerAngles);
		base.transform.rotation = quaternion;
	}

	private void getGotoPosition(Vector3 startPos)
	{
		// Half the time it swoops to within ±2 of the start point; otherwise `range` is random
		// from 0 to 20 and the goal falls inside that square.
		if (UnityEngine.Random.value < 0.5f)
		{
			this.swoopOnPlayer = true;
			this.gotoPosition = startPos;
			this.gotoPosition.x = this.gotoPosition.x - 2f + UnityEngine.Random.value * 4f;
			this.gotoPosition.z = this.gotoPosition.z - 2f + UnityEngine.Random.value * 4f;
			return;
		}
		this.swoopOnPlayer = false;
		this.range = UnityEngine.Random.value * 20f;
		this.gotoPosition = startPos;
		this.gotoPosition.x = this.gotoPosition.x - this.range + UnityEngine.Random.value * this.range * 2f;
		this.gotoPosition.z = this.gotoPosition.z - this.range + UnityEngine.Random.value * this.range * 2f;
	}
}
