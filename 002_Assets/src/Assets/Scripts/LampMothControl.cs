/*
 * Makes a flying insect circle a night light. Once the player script is ready it picks a random
 * entry of pbs.nightlights and starts 5 units off it on -x and -z. Each frame it then steers
 * toward a point circling that light and moves forward through the CharacterController while its
 * model bobs near height 10. Pocket and caught states from the shared insect registry freeze it,
 * and nothing runs beyond 50 units from the camera.
 */
using UnityEngine;

public class LampMothControl : MonoBehaviour 
{
	public PlayerBehaviourScript pbs;
	public GameObject craneFlyObject;
	public AllInsectControl aic;
	
	public int id;
	
	float flyRotate;
	
	CharacterController controller;
	
	float timeToDirectionChange;
	bool ready;
	Vector3 targetPos = Vector3.zero;
	Vector3 sTargetPos = Vector3.zero;
	
	bool swoopOnPlayer;
	
	Vector3 startPos = Vector3.zero;
	
	float flySpeed = 0.1f;
	float flySpeedGoto = 0.1f;
	float flyHeight = 1;
	float dir = 2;
	
	float range = 8;
	
	Vector3 gotoPosition = Vector3.zero;
	float moveTowardsStart;
	
	public bool agitated = true;
	
	float circlemove;

	float maxSpeed = 1;

	void Start () 
	{
		timeToDirectionChange = Time.time;
		
		gotoPosition = pbs.player.transform.position;
		gotoPosition.z -= 2;
		
		moveTowardsStart = 0;
		
		craneFlyObject.GetComponent<Animation>()["Flapping"].speed = 2;
		craneFlyObject.GetComponent<Animation>().Play("Flapping");
		
		controller = GetComponent<CharacterController>();
		
		vMove = Random.value*360;
		
		flySpeedGoto = 1;
	}
	
	float vMove;
	float vMove2;
	
	void Update () 
	{
		float camDistance = pbs.getCameraDistance(transform.position);
		
		if(camDistance > 50)
		{
			return;
		}
		
		if(!ready)
		{
			if(pbs.ready)
			{
				ready = true;
				
				int randomLight = (int)(Random.value*pbs.nightlights.Length);
				startPos = pbs.nightlights[randomLight].transform.position;
				startPos.x -= 5;
				startPos.z -= 5;
				transform.position = startPos;
				
				// startPos is then reset to the light itself, which becomes the centre of the
				// circling.
				startPos = pbs.nightlights[randomLight].transform.position;
			}
			
			return;
		}
		
		if(!craneFlyObject.GetComponent<Animation>().IsPlaying("Flapping"))
		{
			craneFlyObject.GetComponent<Animation>().Play("Flapping");
		}
		
		if(aic.getInsectOutOfPocket(id))
		{
			aic.setInsectTrueYPos(id,craneFlyObject.transform.position.y);
			return;
		}
		else if(aic.getInsectCaught(id))
		{
			craneFlyObject.transform.localPosition = Vector3.zero;
			return;
		}
		
		aic.setInsectTrueYPos(id,craneFlyObject.transform.position.y);
		
		Vector3 moveCircle = Vector3.zero;
		// The circle radius is flySpeed*3, so about 3 units once flySpeed reaches 1; circlemove
		// advances 50 degrees per second.
		moveCircle.x = Mathf.Sin(circlemove*Mathf.Deg2Rad) * flySpeed*3;
		moveCircle.z = Mathf.Cos(circlemove*Mathf.Deg2Rad) * flySpeed*3;
		
		circlemove += 5*Time.smoothDeltaTime*10;
		
		gotoPosition = startPos + moveCircle;
		
		// Eases flySpeed toward flySpeedGoto with a time constant of roughly 10 seconds, so the
		// climb from 0.1 toward 1 is gradual.
		flySpeed = Mathf.Lerp(flySpeed,flySpeedGoto,0.1f*Time.smoothDeltaTime);
		
		// Every 1–2 s the target snaps to the light's centre for that frame, and the circling
		// point returns on the next frame.
		if(Time.time > timeToDirectionChange)
		{
			timeToDirectionChange = Time.time+1+Random.value*1;
			getGotoPosition(startPos);
			
			RotateTowards(gotoPosition - transform.position, 1);
			
			flySpeedGoto = 1;
		}
		
		RotateTowards(gotoPosition - transform.position, 2);
		
		Vector3 fPos = transform.position;
		float myRotation = transform.rotation.eulerAngles.y;
		fPos.x = Mathf.Sin(myRotation*Mathf.Deg2Rad) * flySpeed;
		fPos.y = 0;
		fPos.z = Mathf.Cos(myRotation*Mathf.Deg2Rad) * flySpeed;;
		// sideFlap lies along the heading, so it scales the forward step between 0.5 and 1.5 times
		// as vMove cycles.
		Vector3 sideFlap = fPos * Mathf.Sin(vMove*Mathf.Deg2Rad) * 0.5f;
		
		fPos += sideFlap;
		
		// SimpleMove takes a speed, so flySpeed 1 gives about 10 units per second, with gravity
		// applied.
		controller.SimpleMove(fPos*10);
		
		if((controller.collisionFlags & CollisionFlags.Sides) != 0)
		{
			// Hitting something sideways resets the flap phase.
			vMove = 0;
		}
		
		fPos = craneFlyObject.transform.localPosition;
		// Model height eases toward 10 ± 1.5 on a sine.
		fPos.y = Mathf.Lerp(fPos.y,10+Mathf.Sin(vMove2*Mathf.Deg2Rad) * 1.5f,0.1f);
		craneFlyObject.transform.localPosition = fPos;
		
		vMove += Time.smoothDeltaTime * flySpeed *200;
		vMove2 += Time.smoothDeltaTime * flySpeed *200;
	}
	
	protected virtual void RotateTowards (Vector3 dir, float rotspeed)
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
	
	void getGotoPosition(Vector3 startPos)
	{
		swoopOnPlayer = true;
		
		gotoPosition = startPos;
	}
}
