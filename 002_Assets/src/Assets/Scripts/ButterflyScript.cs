/*
 * Animates one collectible flying critter that wanders between plant landing points. Update first
 * handles special cases: far from the camera nothing runs, tapped exhibits hover near their start,
 * caught critters freeze, and out of the pocket only the height is kept. Otherwise a three-state
 * machine (flying, landing, on flower) steers the root object on the ground plane. The child
 * model's local y carries the flight height, and a shadow follows below. New targets come from
 * pbs.plantControl, requested when a forward raycast hits, when landing is called off, on takeoff,
 * or when the player comes close.
 */
using UnityEngine;
using System;

public class ButterflyScript : MonoBehaviour 
{	
	
	/// <summary>
	/// Local y of the model above the root; eased toward 3 plus butterflyheightadjust in flight and
	/// lowered while landing.
	/// </summary>
	private float butterflyheight = 5.0f;
	private Vector3 butterflydir;
	private float butterflyheightflapadjust;
	private float butterflyframe = 0.0f;
	       
	private float butterflyflutter = 0.0f;
	
	private float butterflyheightadjust = 0.0f;
	    
    private Vector3 butterflytarget = Vector3.zero;

    private Vector3 butterflytargetground = Vector3.zero;
	
	public int butterflytargetIndex = 0;
    private float butterflytargetheight = 1.0f;
	    
    private int targetindex = 0;   		
	private float onFlowerTime = 0.0f;
	
	private float butterflyrotationspeed = 2.0f;


    private GameObject player;

	public GameObject butterflyObject;
	
	/// <summary>
	/// Travel speed per second along the heading; eased toward sbutterflyspeed while flying and
	/// zeroed while landing.
	/// </summary>
	private float butterflyspeed = 0.01f;
	
	private float butterflyrotatespeed = 0.01f;
	
	public PlayerBehaviourScript pbs;
	
	private float delta = 0.0f;

   
	private Vector3[] targetlist = new Vector3[128];
	
	private int targetlistsize = 0;
	
	public bool butterflyCaught = false;
	
	
	/// <summary>
	/// Cruise speed re-rolled at each flight change.
	/// </summary>
	private float sbutterflyspeed = 0.01f;
	
	
	private float butterflyrange = 20.0f;
		
	private bool butterflyIntoPocket = false;
		
	private float pocketxdis = 0;
	private float pocketzdis = 0;


	public GameObject butterflyShadow;
	
	
	private float pEmission;
	
	private float butterflyIntoPocketY;
	
	public bool butterflyLeavesScene;
	
	
	private float butterflyScale;
	
	/// <summary>
	/// Time before which another raycast hit cannot retarget, so hits retarget at most once per
	/// 0.25 s.
	/// </summary>
	private float waitForUncollide = 0;

	/// <summary>
	/// Next time the flutter, flap speed, height offset and cruise speed are re-rolled.
	/// </summary>
	private float timeToNextFlightChange = 0;
	
	public string critterName;


    [HideInInspector]
    public int uiIconNumber;
	
	public float regenTime;

    [HideInInspector]
    public int id = 0;

	public AllInsectControl aic;

    private CharacterController controller;
	
	private float flutteramount = 1.0f;
	
	private int flowercollision = -1;

    public enum BUTTERFLYACTION { FLYING, LANDING, ONFLOWER };
    public BUTTERFLYACTION butterflyaction;

    public enum BUTTERFLYTARGET { NOTARGET, FLOWER };
    public BUTTERFLYTARGET butterflytargettype;
	
	private AnimationState butterflyflapanimation;
	private AnimationState butterflylandedanimation;

	private float flapspeedtimechange = 0.0f;

    private float[] heightFlapAdjust =  new float[33] {0, 0, 0, 1, 1, 1, -1, -1, -1, 
														0, 1, 1, 1, -1, -1, -1, 
                                                        0, 0, 0, 1, 1, 1, -1, -1, -1,
													   0, 1, 1, 1, -1, -1, -1, 0};
	
	private Vector3 shadowrot = new Vector3(90, 180, 0);

	public bool isExhibit = false;

	private float exhibitMoveTime = 0.0f;

	private Vector3 exhibitMoveTo = Vector3.zero;


	// Use this for initialization
	void Start ()  
	{
		controller = GetComponent<CharacterController>();
		
		butterflyflapanimation = butterflyObject.GetComponent<Animation>()["Flapping"];
		butterflylandedanimation = butterflyObject.GetComponent<Animation>()["Landed"];
		butterflyflapanimation.speed = 1.0f;
		
		flapspeedtimechange = Time.time + 2;		
		
		butterflyObject.GetComponent<Animation>().Play("Flapping");
		butterflyObject.transform.localPosition = Vector3.zero;
		
		butterflystart = transform.position;
		butterflytarget = transform.position;
		
		butterflyheight = 6.0f;
		butterflyheightadjust = 0.0f;
		flowercollision = -1;
		
		butterflyScale = 1.3f;
		transform.localScale = new Vector3(butterflyScale, butterflyScale, butterflyScale);
		
		
		butterflyspeed = 1.0f;
		sbutterflyspeed = 1.0f;
		
		
		butterflyrotatespeed = 5.0f;
		
		
		butterflyLeavesScene = false;
	}
	/// <summary>
	/// On a flower the critter turns toward position minus this point, which points mostly along
	/// +z.
	/// </summary>
	Vector3 vNorth = new Vector3(0, 0, -1000);
	
	// Update is called once per frame
	void Update () 
	{
		
		// Beyond 50 units from the camera nothing is simulated; the flag replays Flapping once the
		// critter is back in range.
		float camDist = pbs.getCameraDistance(transform.position);

		if(camDist > 50.0f) {
			restartAnimation = true;
			return;
		}

		if(restartAnimation) {
			butterflyObject.GetComponent<Animation>().Play("Flapping");
			restartAnimation = false;
		}

		if(isExhibit) {
			
			// tapped[id] holds a time; while it lies in the future the exhibit flutters around
			// butterflystart, otherwise it settles back and lands.
			if(pbs.museumCollections.tapped[id] > Time.time) {

				if(exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time) {
					// A new hover point every 0.5 to 1 s, offset in x by -0.25..0.25 and in z by
					// -0.25..0.75 from the start.
					exhibitMoveTo = butterflystart + new Vector3(-0.25f + UnityEngine.Random.value*0.5f, 0, -0.25f + UnityEngine.Random.value*1.0f);
					exhibitMoveTime = Time.time + 0.5f + UnityEngine.Random.value*0.5f;
				}
			
				butterflyflapanimation.speed = 1.5f;
				butterflyObject.GetComponent<Animation>().Play("Flapping");
				transform.position = Vector3.Slerp(transform.position, exhibitMoveTo, 0.1f);
				butterflyObject.transform.localPosition = Vector3.Slerp(butterflyObject.transform.localPosition, new Vector3(0,0.75f,0), 0.1f);
				RotateTowards(exhibitMoveTo - butterflyObject.transform.position, 5.0f);
			} else {

				butterflyObject.transform.position = Vector3.Slerp(butterflyObject.transform.position, butterflystart, 0.1f);
				butterflyObject.transform.localPosition = Vector3.Slerp(butterflyObject.transform.localPosition, new Vector3(0,0,0), 0.1f);
				if(butterflyObject.transform.localPosition.y < 0.1f) {
					butterflyObject.GetComponent<Animation>().CrossFade("Landed");
				}
				

			}

			butterflyScale = 0.75f;
			butterflyShadow.transform.localPosition = new Vector3(0, 0.1f, 0);
			transform.localScale = new Vector3(butterflyScale, butterflyScale, butterflyScale);
			return;
		}


		// A caught critter stops here every frame, with the model at the root and the shadow
		// hidden.
		if(aic.getInsectCaught(id)) {
			
			butterflylandedanimation.speed = 8.0f;
			butterflyflapanimation.speed = 8.0f;
			butterflyObject.transform.localPosition = Vector3.zero;
			butterflyShadow.SetActive(false);
            return;
            

        }
		
		// Only the root's current y is kept as the flight height; nothing else updates.
		if(aic.getInsectOutOfPocket(id)) {
			butterflyheight = transform.position.y;
			return;
		}
		
		// delta scales per-frame steps to 100 per second, so the landing descent of 0.02*delta is
		// 2 units per second.
		delta = Time.deltaTime * 100;
		
		butterflydir = -transform.forward;
		
		butterflydir.y = butterflyheight;
		
        Vector3 v1 = transform.position;
        Vector3 v2 = butterflytarget;


        v1.y = 0;
        v2.y = 0;
				
		butterflytargetground = butterflytarget;
		butterflytargetground.y = 0;
		
		switch(butterflyaction) 
		{
	        case BUTTERFLYACTION.FLYING:
				float tstr = UnityEngine.Mathf.Sin(butterflyflutter*Mathf.Deg2Rad)*0.1f * flutteramount;
                butterflyheight = Mathf.Lerp(butterflyheight, 3 + butterflyheightadjust, 0.1f);
				
				

				butterflyspeed = Mathf.Lerp(butterflyspeed, sbutterflyspeed, 0.1f);
				
				// Distance compares the root's full position with the target flattened to y 0.
				if(Vector3.Distance(transform.position, butterflytargetground) < 5) {
					butterflyaction = BUTTERFLYACTION.LANDING;
				}
				
                
				butterflyflutter += 10;

                // Every 0.5 s: flap speed 1..2 gives a height offset of 0..3, so the cruise height
                // is 3 to 6; cruise speed is 2..8.
                if(Time.time > timeToNextFlightChange) {
					timeToNextFlightChange = Time.time + 0.5f;
					
					flutteramount = UnityEngine.Random.value*2;
					
					butterflyflapanimation.speed = 1.0f + UnityEngine.Random.value*1.0f;
					
					butterflyheightadjust = butterflyflapanimation.speed * 3 - 3;
					sbutterflyspeed = 2.0f + UnityEngine.Random.value*6.0f;

				}
				
				
				// Turns the flap clip time into a frame number, wrapped below 32.
				butterflyframe = butterflyflapanimation.time * butterflyflapanimation.clip.frameRate;
				
				butterflyframe = butterflyframe%32;
				
	            break;

	        case BUTTERFLYACTION.LANDING:
				
				// If checkNoBugsNearby(id, 3) returns true, landing is called off in favour of a
				// new flight and target.
				if(aic.checkNoBugsNearby(id, 3.0f)) {
					butterflyaction = BUTTERFLYACTION.FLYING;
					butterflyObject.GetComponent<Animation>().CrossFade("Flapping");
					butterflyflapanimation.speed = 1.25f;
					getNewButterflyTarget();
					break;
				}
				
				

					
				
                butterflyspeed = 0.0f;

		        Vector3 targetground = butterflytargetground;
		        targetground.y = 0.1f;

                // The root slides 5% per frame toward the target at y 0.1 while the model
                // descends. It lands only once the height is at or below the target's y and the
                // root is within 0.5 units.
                transform.position = Vector3.Lerp(transform.position, targetground,  0.05f);

                float hdist = Vector3.Distance(transform.position, targetground);

                if (butterflyheight > butterflytarget.y)
                {
                    butterflyheight -= 0.02f * delta;
                }
                else
                {
                    if (hdist <= 0.5f)
                    {
						butterflyaction = BUTTERFLYACTION.ONFLOWER;
						butterflyObject.GetComponent<Animation>().CrossFade("Landed");
						butterflylandedanimation.speed = 1.0f;
                        // Stays 5 s on the flower; the next target is picked now so takeoff
                        // already has one.
                        onFlowerTime = Time.time + 5;
						getNewButterflyTarget();
					
						butterflytargettype = BUTTERFLYTARGET.NOTARGET;
						
						butterflyflapanimation.speed = 1.0f;
			

                    }
					
                }

				
                
	            break;
				
	        case BUTTERFLYACTION.ONFLOWER:
	                butterflyObject.GetComponent<Animation>().CrossFade("Landed");
	                if (Time.time > onFlowerTime)
	                {
						butterflyaction = BUTTERFLYACTION.FLYING;
						butterflytargettype = BUTTERFLYTARGET.NOTARGET;
						butterflyObject.GetComponent<Animation>().CrossFade("Flapping");
						getNewButterflyTarget();
						butterflyspeed = 0.0f;
						
						// Takeoff holds off the random re-roll for 2 s and starts from zero speed
						// with a height offset of 1.5, giving a target height of 4.5.
						timeToNextFlightChange = Time.time + 2.0f;
					
						flutteramount = UnityEngine.Random.value*2;
					
						butterflyflapanimation.speed = 1.0f;
						
						butterflyheightadjust = butterflyflapanimation.speed * 3 - 1.5f;
						sbutterflyspeed = 3.0f+UnityEngine.Random.value*2.0f;

	                }
	                else
	                {
	                    Vector3 targetdird = transform.position - vNorth;
	                    RotateTowards(targetdird, 0.5f);


	                }

	                // The player within 5 units scares it off, unless pbs reports that the player
	                // has a net.
	                testPlayerDisturbance();

                break;
				
        }

		// While flying or landing, the root turns toward the target and advances along its yaw
		// heading as a unit vector with y 0.
		if(butterflyaction != BUTTERFLYACTION.ONFLOWER) {
			RotateTowards(butterflytarget - transform.position, butterflyrotatespeed);
			
			Vector3 rayDir = transform.position;
			float ang = transform.rotation.eulerAngles.y;
			
			rayDir.x = UnityEngine.Mathf.Sin(ang * Mathf.Deg2Rad) * 1;
			rayDir.y = 0;
			rayDir.z = UnityEngine.Mathf.Cos(ang * Mathf.Deg2Rad) * 1;
			
			Vector3 rayStart = transform.position;
			rayStart.y = butterflyheight;
			
			// The ray starts at flight height; a hit closer than 5 units retargets and skips
			// movement this frame.
			Ray ray = new Ray(rayStart, rayDir);
			
			RaycastHit hit;
			
			bool isHit = false;
			if(Physics.Raycast(ray, out hit))
			{
				isHit = true;
			}
			
			if(hit.distance < 5 && isHit && waitForUncollide < Time.time)
			{
				getNewButterflyTarget();
				waitForUncollide = Time.time + 0.25f;
			} else {
				isHit = false;
			}
			
			if(!isHit) {
				transform.position += rayDir * butterflyspeed * UnityEngine.Time.deltaTime;
			}
		}
		// Shadow sits at y 0.3 under the root, while the model's local y carries the flight
		// height.
		Vector3 sp = transform.position;
		sp.y = 0.3f;
		butterflyShadow.transform.position = sp;
		
		
		Vector3 pst = Vector3.zero;
		pst.y = butterflyheight;
		
		butterflyObject.transform.localPosition = pst;

	}
	
	/// <summary>
	/// Slerps rotspeed*deltaTime of the way toward dir, then keeps only yaw; e.g. rotspeed 5 at 60
	/// fps turns about 8% per frame. A zero direction is ignored.
	/// </summary>
	protected virtual void RotateTowards(Vector3 dir, float rotspeed)
    {
        if (dir == UnityEngine.Vector3.zero)
            return;

        Quaternion irrot = transform.rotation;
        Quaternion targRot = Quaternion.LookRotation(dir);

        irrot = Quaternion.Slerp(irrot, targRot, rotspeed * UnityEngine.Time.deltaTime);

        // fix orientation (all axes rotation are hardcoded here, change it for different directions)

        Vector3 vr = irrot.eulerAngles;
        vr.x = 0.0f;
        vr.z = 0.0f;
        irrot = Quaternion.Euler(vr);


        // update rotation
        transform.rotation = irrot;


    }


    void OnCollisionEnter(Collision collision) 
	{
	
		if(collision.gameObject.tag == "Flower") 
		{
			flowercollision = 1;
			
			UnityEngine.Debug.LogWarning("Collision");
		}
    }
	
	void getNewButterflyTarget() 
	{
		// Picks a landing point near the current position, with 250 passed as the search argument,
		// then resets the flap and travel speeds.
		butterflytarget = pbs.plantControl.pickRandomPlantLandingPoint(transform.position, 250);
		
		butterflyflapanimation.speed = 1.5f;
		
		butterflyrotationspeed = 1.0f;
		
		setButterflySpeed();
		
	}

	/// <summary>
	/// Whatever the random draw, butterflyspeed ends at 0.07.
	/// </summary>
	void setButterflySpeed() 
	{
		butterflyspeed = ((UnityEngine.Random.value * 50.0f) + 20.0f) * Time.deltaTime;
		
		if(butterflyspeed > 0.07f) butterflyspeed = 0.07f;
		butterflyspeed = 0.07f;
		
	}


    void testPlayerDisturbance()
    {
        float pdist = Vector3.Distance(pbs.player.transform.position, transform.position);

		if(pbs.player.GetComponent<ObjectPathController> ().pbs.playerHasNet == true) return;

        if (pdist < 5)
		{
            makeButterflyFlyAway();
        }
		
    }	

    /// <summary>
    /// Forces takeoff from any state toward a new target at speed 0.07.
    /// </summary>
    public void makeButterflyFlyAway()
    {
        butterflyaction = BUTTERFLYACTION.FLYING;
        butterflytargettype = BUTTERFLYTARGET.NOTARGET;
        getNewButterflyTarget();
        butterflyspeed = 0.07f;
        butterflyObject.GetComponent<Animation>().CrossFade("Flapping");
        butterflyflapanimation.speed = 1.0f;

        flapspeedtimechange = Time.time + 3;

     
    }

	/// <summary>
	/// Set in Start to the spawn position; exhibits hover around it and return to it.
	/// </summary>
	private Vector3 butterflystart = UnityEngine.Vector3.zero;
	
	private bool ready = false;
	
	
	private bool restartAnimation = false;
	

}
