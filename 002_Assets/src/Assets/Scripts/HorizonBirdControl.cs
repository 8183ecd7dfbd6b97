/*
 * Flies a sprite back and forth along the horizon, placed each frame from the camera's x and just
 * in front of the horizon sky's z, bobbing on a sine whose phase speed swings on a slower sine.
 */
using UnityEngine;
using System;

public class HorizonBirdControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;

	private float birdxpos;
	private float birdypos;
	private float birdzpos;
	private float birdHeight;
	private float birdStartHeight;
	private float birdWave;
	private float birdWave2;
	private float birdWaveSpeed=50.0f;
	private int dir=-1;

	// Initialization
	void Start ()
	{
		birdxpos=90;
		birdStartHeight=25.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{

		birdzpos = pbs.horizonSky.transform.position.z-20.0f;
		birdypos = birdStartHeight + birdHeight;
		Vector3 pos = new Vector3(pbs.maincamera.transform.position.x+birdxpos, birdypos, birdzpos);
		transform.position=pos;
		transform.localScale=new Vector3(0.4f*-dir, 0.4f, 0.4f);


		birdxpos += 5f*Time.smoothDeltaTime*dir;
		birdHeight = Mathf.Sin (birdWave*Mathf.Deg2Rad)*5.0f;
		birdWaveSpeed = Mathf.Sin (birdWave2*Mathf.Deg2Rad)*50.0f;
		birdWave+=birdWaveSpeed*Time.smoothDeltaTime;
		birdWave2+=10f*Time.smoothDeltaTime;
		if(birdxpos< -90 || birdxpos >90)
		{
			if(UnityEngine.Random.value*10<5)
				dir=-1;
			else
				dir=1;
			// Restart at the far edge for the new direction: dir 1 starts at -90 moving right, dir
			// -1 starts at 90 moving left.
			birdxpos = -90*dir;
			birdStartHeight=10+UnityEngine.Random.value*20;
		}
	}
}
