/*
 * Drives one critter each frame: it wanders and pauses, flees the player along a planned path,
 * hops if it jumps, or plays a short tapped animation when shown as a museum exhibit. Update does
 * all of this and returns early when the camera is more than 100 units away, for exhibits, and
 * when the shared insect controller reports the critter caught or out of a pocket. Escape plans a
 * route with doSearchPath, which fills pathBank, pathLocation and pathLength. CalculateVelocity
 * then reads the next point from those same arrays each frame. Roaming alternates between
 * holdPosition pauses and walks toward a random gotoPosition, and Start must run first to set the
 * controller and start heights.
 */
#define UNITY
using UnityEngine; 
using System;

public class SpiderControl : MonoBehaviour {
    public PlayerBehaviourScript pbs;
    /// <summary>
    /// Pitch forced into every rotation by RotateTowards; Start and the walking branch keep it at 0
    /// so critters stay level.
    /// </summary>
    private float xangle = -20f;
    private float timeToNextRot;
    private float timeToNextRoam;
    private float timeToHoldInHole;
    private float timeToHideInHole;
    private float rotYGoto = 180f;
    private bool inHole = true;
    private float rotYDir;
    private float distanceFromHole;
    /// <summary>
    /// Only ever set to true in this class; once on, it switches the critter to run speed, path
    /// following and short gaps between hops.
    /// </summary>
    private bool escape = false;
    /// <summary>
    /// Time.time at which the current pause ends; 0 means the critter is not pausing, and while it
    /// is positive the walk animation is frozen.
    /// </summary>
    private float holdPosition = 0f;
    /// <summary>
    /// Until this time, side collisions cannot start a new pause; it is set 2 s after each pause
    /// ends so the critter can walk clear of the wall it hit.
    /// </summary>
    private float waitForUnCollide = 0f;
    private float pocketxdis;
    private float pocketzdis;
    public bool isExhibit = false;
    public bool isSwarm = false;
    public bool jumps = false;
    public bool spiderCaptured = false;
    public bool spiderIntoPocket = false;
    float spiderIntoPocketY = 0f;
    float pEmission = 0f;
    /// <summary>
    /// Hop phase in degrees, from 0 to 180; the sine of it gives the height, so a hop peaks at 90.
    /// </summary>
    float spiderJumpY = 0f;
    /// <summary>
    /// While roaming or escaping this is a Time.time deadline for the next hop; in exhibit mode it
    /// is reused as the hop height multiplier (0.5 to 1.25).
    /// </summary>
    float timeToNextJump = 0f;
    float spiderYStart = 0f;
    public GameObject jumpShadow;
    
    //internal variables
    public string critterName;
    public bool isRare;
    public int uiIconNumber;
    public int id;
    
    public AllInsectControl aic;
    
    //spider control start
    public GameObject subObject;
    Vector3 gotoPosition = Vector3.zero;
    public Vector3 swarmPos = Vector3.zero;
    public Vector3 swarmPosCentral = Vector3.zero;
    private float moveSpeed = 1f;
    public float runSpeed = 2f;
    public float walkSpeed = 1f;
    public float range = 10f;
    /// <summary>
    /// Time of the next path recompute while escaping, pushed 2 s ahead each time.
    /// </summary>
    float thisRepathRate;
    public float playerProximity = 10f;
    float exhibitMoveTime = 0f;
    Vector3 spiderStart = Vector3.zero;
    Vector3 exhibitMoveTo = Vector3.zero;
    
    public Vector3 pathTarget;
    private Vector3 targetDirection;
    private bool noPathFound;
    /// <summary>
    /// Buffers filled by FindPath and read by getNextPathPoint; the single-element arrays act as
    /// mutable slots shared between those two calls.
    /// </summary>
    private int[] pathBank = new int[4000];
    private int[] pathLocation = new int[1];
    private int[] pathLength = new int[1];
    private CharacterController controller;
    private bool wCollide = false;
    
    // Use this for initialization
    void Start () {
    // Non-jumpers start with the clip frozen; Update later sets its speed from moveSpeed.
    if (!jumps)
    GetComponent<Animation>()["Take 001"].speed = 0;
    timeToNextRot = Time.time + 2f;
    timeToNextRoam = Time.time + 5f;
    rotYGoto = 180f;
    gotoPosition = transform.position;
    spiderYStart = transform.position.y;
    if (isExhibit) {
      spiderStart = transform.position;
      transform.position = spiderStart;
    }
    controller =  GetComponent<CharacterController>();
    xangle = 0f;
    moveSpeed = walkSpeed;
    spiderCaptured = false;
  }
    
    // Update is called once per frame
    void Update () {
        
        // Far critters do nothing at all, which also skips despawn checks.
        float distance = pbs.getCameraDistance(this.transform.position);
        if (distance > 100f) 
        return;
      
          if (isExhibit) {
                // Exhibits are scaled down, jumpers to 0.5 and the others to 0.75.
                float exhibitClampXZ=0.75f;
                if (jumps) 
                exhibitClampXZ=0.5f;
                this.transform.localScale = new Vector3(exhibitClampXZ,exhibitClampXZ,exhibitClampXZ);
                // tapped[id] holds a time until which the exhibit animates; each move ends by
                // resetting it to 0, so one tap gives one move.
                if (pbs.museumCollections.tapped[id]>Time.time) 
            {
                if (exhibitMoveTo==Vector3.zero || exhibitMoveTime<Time.time)  
                {
                    // New target within ±0.5 on x and z of the start spot, redrawn when none is
                    // set or after 10 s.
                    exhibitMoveTo = spiderStart+new Vector3(-0.5f+UnityEngine.Random.value*1f,0,-.5f+UnityEngine.Random.value*1f);
                    exhibitMoveTime = Time.time+10;
                    timeToNextJump=0.5f+UnityEngine.Random.value*0.75f;
                }
                   if (!jumps)
                GetComponent<Animation>()["Take 001"].speed = 3f;
                transform.position = Vector3.Slerp(transform.position,exhibitMoveTo,0.1f);
                   if (jumps) 
                   {
                    RotateTowards(exhibitMoveTo-transform.position,50);
                    // At 480 degrees per second a hop lasts 0.375 s; the height is sin(phase)
                    // times the multiplier, e.g. phase 90 with 1.0 lifts the body 1 unit above
                    // spiderStart.y.
                    spiderJumpY+= 480*Time.smoothDeltaTime;
                    if (spiderJumpY>=180) 
                    {
                            spiderJumpY = 0;
                          Vector3 pz = subObject.transform.position;     
                          pz.y=spiderStart.y;
                          subObject.transform.position = pz;
                             pbs.museumCollections.tapped[id]=0;
                          exhibitMoveTime=0;
                    }
                    else 
                    {      
                        Vector3 pz = subObject.transform.position;     
                        pz.y=spiderStart.y+Mathf.Sin(spiderJumpY*Mathf.Deg2Rad)*timeToNextJump;
                        subObject.transform.position = pz;
                    }
                   }
                   else 
                   {
                RotateTowards(exhibitMoveTo-transform.position,5);
                // Walkers finish once within 0.1 units of the target.
                if (Vector3.Distance(transform.position,exhibitMoveTo)<0.1f) 
                {
                pbs.museumCollections.tapped[id]=0;
                exhibitMoveTime=0;
                }
                   }
            }
            else
            {
                // frozen until touched
                if (!jumps)
                GetComponent<Animation>()["Take 001"].speed=0; 
            }
            return;
          }
          Quaternion lastRotation = transform.rotation;
          // rot.y is the heading used below to build the point ahead of the critter.
          Vector3 rot = lastRotation.eulerAngles;
          float translation = 60 * Time.smoothDeltaTime*moveSpeed;
          
          
          // if insect was caught 
          if (aic.getInsectCaught(id)) 
          { 
              if (!jumps)
              GetComponent<Animation>()["Take 001"].speed=4;  
              return;
          }
          // insect was released from pocket already update 
          if (aic.getInsectOutOfPocket(id)) 
          {
              return;  
          }
          
          //  remove spawns inside non-walkable areas, desolve spawned action can also be harsh to look at
          if (!pbs.pfc.getWalkable(transform.position) && !isSwarm)    
          {
              aic.despawnInsect(id);
          }
          
          // jump moves the critters around in a more alive and less predictable way instead of animation speed up
          if (jumps && Time.time>timeToNextJump) 
          {
                holdPosition = 0f;
              spiderJumpY+=360*Time.smoothDeltaTime;
                    if (spiderJumpY>=180) 
                    {
                        spiderJumpY = 0;
                        if (escape) {
                            timeToNextJump = Time.time+.2f+UnityEngine.Random.value*0.25f;
                        } else {
                            timeToNextJump = Time.time+2f+UnityEngine.Random.value*2;
                        }
                          Vector3 pz = subObject.transform.position;     
                          pz.y=0;
                          subObject.transform.position = pz;
                          
                    }
                    else 
                    {      
                        Vector3 pz = subObject.transform.position;     
                        pz.y=0+Mathf.Sin(spiderJumpY*Mathf.Deg2Rad)*4;
                        subObject.transform.position = pz;
                    }
              
              if (!escape) {
              // The point 5 units ahead uses x += sin(yaw)*5 and z += cos(yaw)*5; a yaw of 90
              // gives +5 on x, so the move follows the current heading while RotateTowards steers
              // toward the goal.
              Vector3 frontDir = transform.position;
              float rotAngle = rot.y;
              frontDir.x+=Mathf.Sin(rotAngle*Mathf.Deg2Rad)*5;
              frontDir.z+=Mathf.Cos(rotAngle*Mathf.Deg2Rad)*5;
              RotateTowards(gotoPosition-transform.position,moveSpeed);
              Vector3 forward = frontDir-transform.position; 
              forward.Normalize();
              controller.SimpleMove(forward*moveSpeed*2);
              }
          }
          
    if (escape) 
    {
        moveSpeed = runSpeed;
          if (!jumps)
        GetComponent<Animation>()["Take 001"].speed=moveSpeed*1.5f; 
        holdPosition = 0f;
        // CalculateVelocity returns zero when no path was found, and the critter is despawned
        // then.
        Vector3 velocity = CalculateVelocity(transform.position);
        if (velocity.x == 0 && velocity.z == 0)
                    {
                        aic.despawnInsect(id); 
                    }
        velocity.y = 0.2f;
        // Movement uses the stored offset to the next path point, so the speed grows with that
        // distance times moveSpeed.
        velocity = targetDirection;
        RotateTowards(targetDirection, 100);
        // Leaving the screen by more than 40 pixels on any side despawns the critter.
        Vector3 critter2rlpos = pbs.maincamera.WorldToScreenPoint(transform.position);
               if(critter2rlpos.x < -40f || critter2rlpos.x > Screen.width + 40 || critter2rlpos.y < -40f || critter2rlpos.y > Screen.height+40)
               {        
						aic.despawnInsect(id); 
               }
        if (jumps) 
        {
            // Jumping escapees stand still between hops and move only while a hop is due.
            if (Time.time<timeToNextJump)                 
            {
            moveSpeed = 0;
            }
            else 
            {
            moveSpeed = runSpeed;
            }
            controller.SimpleMove(velocity* moveSpeed);
        }
           else
        controller.SimpleMove(velocity* moveSpeed); 
        // While a hop is due, the repath step waits for a later frame.
        if (jumps && Time.time>timeToNextJump) 
        return;
        if  (thisRepathRate < Time.time){
            doSearchPath();
            thisRepathRate = Time.time+ 2.0f;
        }
        
    }
  
  // Escaping critters skip all roaming logic below.
  if (escape) return;
  if (!isSwarm) {
  Vector3 a = transform.position;
  Vector3 b = a;
  b.x+=2;
  Vector3 c = a;
  c.x-=2;
  Vector3 d = a;
  d.z+=2;
  Vector3 e = a;
  e.z-=2;
  // Despawns only when the spot and all four points 2 units away on x and z are unwalkable.
  if (!pbs.pfc.getWalkable(a) && !pbs.pfc.getWalkable(b) && !pbs.pfc.getWalkable(c) && !pbs.pfc.getWalkable(d) && !pbs.pfc.getWalkable(e))
    { 
        aic.despawnInsect(id);       
    return;
    }
    }
    // Without a net, any nearby critter flees; with a net, only rare ones flee, and only when the
    // player's sneak animation runs faster than 1.
    if ((Vector3.Distance(transform.position,pbs.player.transform.position) < playerProximity&&!escape&&!isSwarm)) {
      if (!pbs.playerHasNet) {
        // escape
        escape = true;
        }
        else if (isRare) {
      float hasNetAnimLevel = pbs.player.GetComponent<ObjectPathController>().GetComponent<Animation>()["sneakupwithnet"].speed;
      if (hasNetAnimLevel>1) 
      {
              // escape
              escape = true;
            }
        }
        if (escape)
        {
        Vector3 playerpos = pbs.player.transform.position;
        Vector3 dplayer = transform.position;
        // if player is going right, then insect should escape to left
        if (playerpos.x > transform.position.x)
                {
            dplayer = transform.position;
            dplayer.x-=80f;
            pathTarget = pbs.findRandomOpenAreaPosition(dplayer,70f);
            }
            
        if (playerpos.x < transform.position.x || pathTarget == Vector3.zero)
                {
            dplayer = transform.position;
            dplayer.x+=80f;
            pathTarget = pbs.findRandomOpenAreaPosition(dplayer,70f);
            }
            
             
            
        if (playerpos.z > transform.position.z || pathTarget == Vector3.zero)
                {
            dplayer = transform.position;
            dplayer.z-=80f;
            pathTarget = pbs.findRandomOpenAreaPosition(dplayer,70f);
            }
        if (playerpos.z < transform.position.z || pathTarget == Vector3.zero)
                {
            dplayer = transform.position;
            dplayer.z+=80f;
            pathTarget = pbs.findRandomOpenAreaPosition(dplayer,70f);
            }
            
            
            // Clearing the hop timer lets a jumper leap away on the next frame.
            doSearchPath();
            timeToNextJump=0f;
        }
      }
      if (holdPosition > 0f) {
       if (!jumps)
    GetComponent<Animation>()["Take 001"].speed=0; 
      
        // When the pause expires a new goal is picked and side collisions are ignored for 2 s.
        if (Time.time>holdPosition)
        {
        holdPosition = 0f;
        if (escape) {
      getEscapeGotoPosition(transform.position);
        } else {
                  getGotoPosition(transform.position); 
                  }
        waitForUnCollide = Time.time+2.0f;
        }
      }else{
      xangle = 0f;
      Vector3 frontDir = transform.position;
      float rotAngle = rot.y;
      frontDir.x+=Mathf.Sin(rotAngle*Mathf.Deg2Rad)*5;
      frontDir.z+=Mathf.Cos(rotAngle*Mathf.Deg2Rad)*5;
             if (!jumps) 
             {
          GetComponent<Animation>()["Take 001"].speed=moveSpeed*1.5f; 
          RotateTowards(gotoPosition-transform.position,moveSpeed);
          Vector3 forward = frontDir-transform.position; 
          forward.Normalize();
    controller.SimpleMove(forward*moveSpeed*2);
    }
          Vector3 tpos = transform.position;
                 
                 // Keeps the critter from sinking below height 0.
                 if (tpos.y<0) tpos.y = 0;
          transform.position = tpos;
          
          // Near the goal the critter pauses 0.25 s if escape was set this frame, otherwise 10 to
          // 20 s.
          if (Vector3.Distance(transform.position,gotoPosition) < 2f)
          {
              if (escape) {
            holdPosition = Time.time+0.25f;
              } else {
            holdPosition = Time.time+10f+UnityEngine.Random.value*10f;
              }  
            
            }
            // Bumping a wall sideways starts a 2 s pause, after which a fresh goal is chosen.
            if (((controller.collisionFlags & CollisionFlags.Sides) != 0)&& Time.time>waitForUnCollide) 
            {
            
                holdPosition = Time.time+2f; 
                
            }
        } 
        }
        
        /// <summary>
        /// Picks a random point within ±range on x and z of the current position. Swarm members set
        /// range to 30 for good, aim near swarmPosCentral, and fall back to that centre when the
        /// spot is unwalkable or over 30 away (square corners reach about 42). A swarm member
        /// standing off the playfield is teleported back to the centre.
        /// </summary>
        void getGotoPosition(Vector3 startPos) 
    {
        gotoPosition = transform.position;
        gotoPosition.x = gotoPosition.x-range+UnityEngine.Random.value*range*2;
        gotoPosition.z = gotoPosition.z-range+UnityEngine.Random.value*range*2;
        if (isSwarm) {
        // remove non-walkables 
        
            range = 30f;
            gotoPosition = swarmPosCentral;
            gotoPosition.x = gotoPosition.x-range+UnityEngine.Random.value*range*2;
            gotoPosition.z = gotoPosition.z-range+UnityEngine.Random.value*range*2;
            if (!pbs.pfc.getWalkableLarge(gotoPosition,4f) || Vector3.Distance(swarmPosCentral,gotoPosition)>30) {
        gotoPosition = swarmPosCentral;
              }
          // get swarm back on playfield
              if(!pbs.pfc.getWalkableLarge(transform.position,2)) {
        transform.position = swarmPosCentral;
        }
        }
    }
    /// <summary>
    /// gotoPosition takes the last offset that CalculateVelocity stored in targetDirection.
    /// </summary>
    void getEscapeGotoPosition(Vector3 startPos) 
    {
              Vector3 playerpos = pbs.player.transform.position;
              // escape - run  it around from player to a direction 
              gotoPosition = targetDirection;
    }
    
    
    
      /// <summary>
      /// The slerp factor is rotspeed times deltaTime, e.g. 5 at 60 fps turns about 8% per frame,
      /// while 100 gives 1.67, which snaps. Roll is zeroed and pitch is forced to xangle, so only
      /// yaw follows dir.
      /// </summary>
      protected virtual void RotateTowards (Vector3 dir, float rotspeed) {
        if (dir == Vector3.zero) return;
        Quaternion rot = transform.rotation;
        Quaternion tdir = Quaternion.LookRotation(dir);
        rot = Quaternion.Slerp(rot,tdir,rotspeed*Time.deltaTime);
        Vector3 euler = rot.eulerAngles;
        euler.z = 0;
        euler.x= xangle;
        rot = Quaternion.Euler(euler);
        transform.rotation = rot;
    }
    
    /// <summary>
    /// FindPath returning 1 means success; any other value sets noPathFound, which makes
    /// CalculateVelocity return zero and Update despawn the critter.
    /// </summary>
    private bool doSearchPath() {
    noPathFound = false;
  int index = pbs.pfc.FindPath(pathBank,pathLocation,pathLength,transform.position.x,transform.position.z,pathTarget.x,pathTarget.z);
  if (index==1) 
  return true;
  else 
  { 
    noPathFound = true;
    Debug.Log("No path found from "+transform.position+" to "+pathTarget);
    return false;
  }
  }
    
    /// <summary>
    /// Takes the next path point from the shared buffers, stores the offset to it in
    /// targetDirection, and returns that offset times 7.5 (5 × 1.5).
    /// </summary>
    private Vector3 CalculateVelocity(Vector3 currentPos)
        {
            float speed = 5f; //My speed to reach the next node.
            if (noPathFound )
            {
                return Vector3.zero;
            }
            Vector3 position = (Vector3)pbs.pfc.getNextPathPoint(pathBank,pathLocation,pathLength,transform.position);

            targetDirection = position - currentPos;
            return ((Vector3)position - currentPos) * speed * 1.5f;
        }
    }
