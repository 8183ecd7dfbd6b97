/*
 * Animates one wind-blown leaf. resetLeaf drops it at a random tree near the player. Update then
 * drifts it toward the wind object's position plus a random offset, spins it and lets gravity pull
 * it down until its 5–10 s life ends and resetLeaf runs again. While the wind is below 1 or there
 * are no trees, the leaf is parked far below the world and rechecked every 5–10 s.
 */
using UnityEngine;

public class LeafControl : MonoBehaviour 
{
	public PlayerBehaviourScript pbs;
	
	Vector3 offscreen = new Vector3(0,-10000,0);

	Vector3 startpos;
	Vector3 targetpos = Vector3.zero;
	
	float gravity;
	
	float windspeed = 1;
	float rotateleaf;
	float rotateSpeed = 0.5f;
	float leafSpeed = 0.5f;
	float dirxspeed;
	float dirzspeed;
	
	float leafTargetX;
	float leafTargetZ;
	float leafrange = 60;
	float leafsize = 1;
	float leafLife = 1;
	
	Vector3 winddirection = new Vector3(100,5,-100);
	float delta = 0.01f;
	
	GameObject player;
	GameObject theWindObject;
	theWind theWindForLeaf;
	
	float nextWindPickupTime;
	float nextWindPickupTimeUntil;
	
	float collisionDelay;
	
	BoxCollider[] collisionObjects;

	bool firstLeaf;
	
	bool leafOn = false;

	void Start () 
	{
		startpos = transform.position;
		startpos.y = 5;
		
		collisionObjects = (BoxCollider[])FindObjectsOfType(typeof(BoxCollider));
		
		theWindObject = GameObject.FindGameObjectWithTag("The Wind");
		player = GameObject.Find("Male1 Controller");
		theWindForLeaf = theWindObject.GetComponent<theWind>();
		
		nextWindPickupTime = Time.time + 2;
		nextWindPickupTimeUntil = Time.time + 4;
		leafLife = 0;
		
		firstLeaf = true;
		
		// delta is 1 for the first resetLeaf, before Update rescales it to deltaTime*10.
		delta = 1;
		
		resetLeaf();
		
		collisionDelay = Time.time + 6;
		
		gravity = 0;
	}
	
	void Update () 
	{
		windspeed = theWindForLeaf.windSpeed/3;
		winddirection = theWindObject.transform.position;
		
		delta = Time.deltaTime*10;
		
		Vector3 curpos = transform.position;
		Vector3 oldpos = transform.position;

		// gravity is a per-frame y step that shrinks by 0.005*delta*leafsize each frame; on
		// reaching the ground the leaf is clamped and given a small upward step, so it hops.
		curpos.y += gravity;
		
		if(curpos.y < 0)
		{
			curpos.y = 0;
			gravity = delta * 0.1f;
		}
		
		targetpos = new Vector3(leafTargetX+winddirection.x,0,leafTargetZ+winddirection.z);
		
		// Speed grows with wind and size: a 0.5 leaf in wind speed 3 at 60 fps moves 0.025 units
		// per frame.
		leafSpeed = delta * 0.1f * windspeed * (leafsize*3);
		
		transform.position = curpos;
		transform.position = Vector3.MoveTowards(transform.position, targetpos, leafSpeed);
		
		transform.RotateAround(transform.position, new Vector3(1,1,1), rotateSpeed);

		gravity -= 0.005f * delta * leafsize;

		if(!leafOn)
		{
			transform.position = offscreen;
		}
		
		if(Time.time >= leafLife)
		{
			resetLeaf();
		}
	}
	
	void resetLeaf()
	{
		if(theWindForLeaf.windSpeed < 1 || pbs.treeControl.totalTrees == 0)
		{
			leafOn = false;
			leafLife = Time.time + 5 + Random.value*5;
			return;
		}
		
		rotateSpeed = delta * 5 * (Random.value*windspeed*2+2);
		leafSpeed = delta * 0.1f * windspeed;
		
		leafsize = 0.25f+Random.value*0.5f;
		transform.localScale = new Vector3(leafsize,leafsize,0.001f);
		
		leafLife = Time.time + 5 + Random.value*5;
		
		int treeNumber;
		
		Vector3 startPosition = pbs.treeControl.trees[0].transform.position;
		
		int failSafe = 64;
		// Up to 64 tries to find a tree within 50 units of the player; if none qualifies, the last
		// tree tried is used.
		for(float distance = 9999; distance > 50 && failSafe > 0; failSafe--)
		{
			treeNumber = (int)(Random.value*pbs.treeControl.totalTrees);
			
			startPosition = pbs.treeControl.trees[treeNumber].transform.position;
		
			distance = Vector3.Distance(startPosition,player.transform.position);
		}

		// Spawns 4 to about 8 units above the tree base, shifted by whole units on x and z.
		startPosition.y += 4;
		startPosition.y += (int)(Random.value*5);
		startPosition.x += -2+(int)(Random.value*4);
		startPosition.z += -2+(int)(Random.value*4);
		
		leafTargetX = -leafrange+Random.value*(leafrange*2);
		leafTargetZ = -leafrange+Random.value*(leafrange*2);

		targetpos = new Vector3(leafTargetX+winddirection.x,0,leafTargetZ+winddirection.z);

		transform.position = startPosition;

		collisionDelay = Time.time + 3;
		
		gravity = 0;
		
		leafOn = true;
	}
}
