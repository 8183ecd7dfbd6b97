/*
 * Drives one critter. Beyond 50 units from the camera it does nothing. As a museum exhibit it hops
 * to a random spot near its start while its tapped time lies in the future. Otherwise it wanders,
 * with optional jump arcs on subObject, and pauses between goals. When the player comes within
 * playerProximity without a net, or sneaks up too fast on a rare one, it flees along a path from
 * pbs.pfc through the CharacterController found in Start and is despawned once off screen.
 * doSearchPath fills the path buffers that CalculateVelocity reads, and CalculateVelocity sets the
 * targetDirection used for escape steering.
 */
using UnityEngine;

public class GrassHopperControl : MonoBehaviour
{
    public PlayerBehaviourScript pbs;

    float xangle = -20;
    float rotYGoto = 180;
    float timeToNextRot = 0;
    float timeToNextRoam = 0;
    float timeToHoldInHole = 0;
    float timeToHideInHole = 0;
    float rotYDir = 1;
    float distanceFromHole;
    private bool inHole = true;
    Vector3 gotoPosition = Vector3.zero;

    public Vector3 swarmPosCentral = Vector3.zero;

    public bool isExhibit = false;
    public bool isSwarm = false;
    public bool jumps = false;


    bool escape = false;

    float moveSpeed = 1.0f;
    public float runSpeed = 2;
    public float walkSpeed = 1;

    public float range = 10f;
    public float playerProximity = 10f;

    float holdPosition = 0;


    float waitForUnCollide = 0;


    float pocketxdis = 0;
    float pocketzdis = 0;

    public bool spiderCaptured = false;

    float jumpHeight = 4f;

    public bool spiderIntoPocket = false;
    float spiderIntoPocketY = 0f;
    float pEmission;
    float jumpSpeed = 5;
    float spiderJumpY = 0;
    float timeToNextJump = 0;
    float spiderYStart;

    Vector3 exhibitMoveTo = Vector3.zero;

    public GameObject jumpShadow;

    public string critterName;
    public bool isRare;

    /// <summary>
    /// Passed to both pbs.pfc.FindPath and getNextPathPoint; since arrays are references, what one
    /// call stores in them is seen by the next.
    /// </summary>
    int[] pathBank = new int[4000];
    int[] pathLocation = new int[1];
    int[] pathLength = new int[1];

    public int uiIconNumber;

    public int id;

    public AllInsectControl aic;

    GameObject thisTarget;
    GameObject originalTarget;

    public GameObject subObject;

    float thisRepathRate;

    bool wCollide;



    void Start()
    {

        timeToNextRot = Time.time + 2;
        timeToNextRoam = Time.time + 5;
        rotYGoto = 180;

        gotoPosition = transform.position;

        startPos = transform.position;

        spiderYStart = transform.position.y;

        xangle = 0;

        moveSpeed = walkSpeed;
        spiderCaptured = false;
        // Update's escape branch calls SimpleMove on this and reads its collisionFlags, so Start
        // must run before escaping begins.
        controller = (CharacterController)GetComponent("CharacterController");

    }

    private Vector3 startPos;
    private float exhibitMoveTime;

    void Update()
    {

        float dist = pbs.getCameraDistance(transform.position);
        if (dist > 50)
            return;

        if (isExhibit)
        {
            float exhibScale = 0.3f;
            transform.localScale = new Vector3(exhibScale, exhibScale, exhibScale);
            // tapped[id] holds a time; while it lies in the future the exhibit hops, and landing
            // sets it back to 0.
            if (pbs.museumCollections.tapped[id] > Time.time)
            {
                // A new target is picked when there is none yet or 10 s have passed.
                if(exhibitMoveTo == Vector3.zero || exhibitMoveTime<Time.time){
                    exhibitMoveTo = startPos + new Vector3(-0.5f + Random.value*1.0f,0,-0.5f + Random.value*1.0f);
                    exhibitMoveTime = Time.time+10;
                    // In exhibit mode timeToNextJump is reused as the hop height, from 0.5 to 1.0.
                    timeToNextJump = 0.5f + Random.value*0.5f;
                    subObject.GetComponent<Animation>().Play("Jump");
                }
                transform.position = Vector3.Slerp(transform.position,exhibitMoveTo,0.1f);
                RotateTowards(exhibitMoveTo-transform.position,50);
                // At 480 degrees per second, the half sine arc from 0 to 180 takes 0.375 s.
                spiderJumpY += 480*Time.smoothDeltaTime;
                if(spiderJumpY>=180){
                    spiderJumpY = 0;
                    Vector3 tmpPo =  subObject.transform.position;
                    tmpPo.y = startPos.y;
                    subObject.transform.position = tmpPo;
                    pbs.museumCollections.tapped[id] = 0;
                    exhibitMoveTime = 0;
                }else{
                    Vector3 tmpPo =  subObject.transform.position;
                    tmpPo.y = startPos.y+Mathf.Sin(spiderJumpY*Mathf.Deg2Rad)*timeToNextJump;
                    subObject.transform.position = tmpPo;
                }
            }
            else
            {
                subObject.GetComponent<Animation>().Play("Idle");
            }
            return;
        }
        

        Quaternion tmp = transform.rotation;
        Vector3 angles = tmp.eulerAngles;
        float moveStep = 60 * Time.smoothDeltaTime * moveSpeed;
        // A caught insect is pinned at y 0.5 and does nothing else.
        if (aic.getInsectCaught(id)){
            Vector3 tmpPos = subObject.transform.position;
            tmpPos.y = 0.5f;
            subObject.transform.position = tmpPos;
            return;
        }

        if (aic.getInsectOutOfPocket(id))
        {
                return;
        }
        else {

            if (jumps && Time.time > timeToNextJump)
            {
                holdPosition = 0;
                if(spiderJumpY==0)subObject.GetComponent<Animation>().Play("Jump");
                // At 360 degrees per second a jump takes 0.5 s and peaks at y 0.5 + jumpHeight
                // when the angle reaches 90.
                spiderJumpY += 360 * Time.smoothDeltaTime;
                if (spiderJumpY >= 180)
                {
                    spiderJumpY = 0;
                    // Fleeing jumpers jump again after 0.2 to 0.45 s; calm ones wait 2 to 4 s.
                    if (escape)
                    {
                        timeToNextJump = Time.time + 0.2f + Random.value * 0.25f;
                    }
                    else
                        timeToNextJump = Time.time + 2 + Random.value * 2;

                        subObject.GetComponent<Animation>().Play("Idle");
                        getGotoPosition(transform.position);
                        RotateTowards(gotoPosition-transform.position,5);
                    if (isSwarm)
                    {
                        RotateTowards(gotoPosition-transform.position,50);
                        timeToNextJump = Time.time+0.5f + Random.value*1.0f;
                    }
                        // The next jump's height is random, from 3 to 6.
                        jumpHeight =3f+ Random.value*3f;
                    Vector3 tmpPo = subObject.transform.position;
                    tmpPo.y = 0.5f ;
                    subObject.transform.position = tmpPo;
                }
                else
                {
                    
                    Vector3 tmpPo = subObject.transform.position;
                    tmpPo.y = 0.5f+Mathf.Sin(spiderJumpY * Mathf.Deg2Rad) * jumpHeight;
                    subObject.transform.position = tmpPo;
                    
                    // The shadow follows the body's x and z but stays near the ground at y 0.2.
                    tmpPo.y = 0.2f;
                    jumpShadow.transform.position = tmpPo;

                }
                Vector3 nextPos = transform.position;

                float angleY = angles.y;
                // During a jump the body advances moveSpeed/10 per frame along its yaw; yaw 0
                // moves along +z and yaw 90 along +x.
                nextPos.x += Mathf.Sin(angleY * Mathf.Deg2Rad) * (moveSpeed / 10);
                nextPos.z += Mathf.Cos(angleY * Mathf.Deg2Rad) * (moveSpeed / 10);
  
                Vector3 forwardb = nextPos - transform.position;
                if(nextPos.y<0)nextPos.y = 0;

                transform.position = nextPos;

            }

            if (escape)
            {

                moveSpeed = runSpeed;

                holdPosition = 0;


                // CalculateVelocity is called here for its side effect: it refreshes
                // targetDirection toward the next path point, and the move then uses that
                // direction.
                Vector3 velocity = CalculateVelocity(transform.position);
                velocity.y = 0.2f;
                velocity = targetDirection;
                RotateTowards(targetDirection, 100);

                Vector3 screenPos = pbs.maincamera.WorldToScreenPoint(transform.position);

                // Despawns once more than 40 pixels past the left, right or bottom screen edge;
                // the top edge is not checked.
                if ((screenPos.x < -40 || screenPos.x > Screen.width + 40	
                || screenPos.y < -40))
                {
                    aic.despawnInsect(id);
                }

                if (jumps)
                {
                    // Jumpers stand still between jumps and run only while a jump is in progress.
                    if(Time.time<timeToNextJump)
                        moveSpeed=0;
                    else
                        moveSpeed = runSpeed;
					
                    controller.SimpleMove(velocity * moveSpeed);
                }
                else
                {
                    controller.SimpleMove(velocity * moveSpeed);
                }

                // Repaths at most every 2 s, and for jumpers only between jumps.
                if (!jumps || Time.time <= timeToNextJump)
                {
                    if (Time.time > thisRepathRate)
                    {
                        doSearchPath();
                        thisRepathRate = Time.time + 2.0f;
                    }
                }

            }


			
            if (escape)
            {
                return;
            }


            // Swarm members never start fleeing; other insects flee if the player has no net, or,
            // when rare, if the sneak animation plays faster than 1.0.
            if (Vector3.Distance(transform.position, pbs.player.transform.position) < playerProximity && escape == false && isSwarm==false)
            {
                if (pbs.playerHasNet == false)
                {
                    escape = true;
                }
                else
                {
                    if (isRare)
                    {
                        float snu= pbs.player.GetComponent<ObjectPathController>().GetComponent<Animation>()["sneakupwithnet"].speed;
                        if(snu>1.0f)
                        escape = true;
                    }
                }

                if (escape)
                {
                    // The horizontal offset toward the player, scaled to length 20 and negated,
                    // points away from the player for the open-area search.
                    Vector3 point = pbs.player.transform.position;
                    float xd = point.x - transform.position.x;
                    float zd = point.z - transform.position.z;
                    Vector3 newPos = new Vector3(xd, point.y, zd);

                    newPos.Normalize();
                    newPos = newPos * 20f;

                    pathTarget = pbs.findRandomOpenAreaPosition(-newPos,80);
                    doSearchPath();
                    // Zeroing the timer makes a jumper start its escape jump on the next frame.
                    timeToNextJump = 0;
                }


            }


            // holdPosition is the time to resume moving, and 0 means the insect is moving.
            if (holdPosition > 0)
            {


                if (Time.time > holdPosition)
                {
                    holdPosition = 0;

                    if (escape)
                    {
                        getEscapeGotoPosition(transform.position);
                    }
                    else
                    {
                        getGotoPosition(transform.position);
                    }

                    // Gives 2 s before a side collision can force another hold.
                    waitForUnCollide = Time.time + 2;
                }

            }
            else
            {
                // is moving...
                xangle = 0;


                Vector3 nextPos = transform.position;

                float angleY = angles.y;
                nextPos.x += Mathf.Sin(angleY * Mathf.Deg2Rad) * 5;
                nextPos.z += Mathf.Cos(angleY * Mathf.Deg2Rad) * 5;

                // Within 2 units of the goal it pauses, for 0.25 s when fleeing or 10 to 20 s
                // otherwise.
                if (Vector3.Distance(transform.position, gotoPosition) < 2.0f)
                {
                    if (escape)
                    {
                        holdPosition = Time.time + 0.25f;
                    }
                    else
                    {
                        holdPosition = Time.time + 10 + Random.value * 10;
                    }
                }



                // A side hit from the last CharacterController move pauses the insect for 2 s.
                if ((controller.collisionFlags & CollisionFlags.Sides) != 0 && Time.time > waitForUnCollide)
                {
                    holdPosition = Time.time + 2;
                }

            }
        }


    }

    private Vector3 pushDir;
    CharacterController controller;

    public Vector3 pathTarget;

    /// <summary>
    /// Picks the next wander goal. A swarm member takes a random point within plus or minus 30 of
    /// swarmPosCentral and falls back to the centre if that point is not walkable with 4f or lies
    /// over 30 away, as square corners can. Other insects pick within plus or minus range of the
    /// given position and are despawned when their own position and the four points 2 units around
    /// it are all unwalkable.
    /// </summary>
    void getGotoPosition(Vector3 startPos)
    {
        if(isSwarm){
            range = 30f;
            gotoPosition = swarmPosCentral;
            gotoPosition.x += -range + Random.value * range * 2;
            gotoPosition.z += -range + Random.value * range * 2;
            if(pbs.pfc.getWalkableLarge(gotoPosition,4f)==false || Vector3.Distance(swarmPosCentral,gotoPosition)>30f){
                gotoPosition = swarmPosCentral;
            }
        }else{
        moveSpeed = 1;
        gotoPosition = startPos;
        gotoPosition.x += -range + Random.value * range * 2;
        gotoPosition.z += -range + Random.value * range * 2;

        if (!isSwarm)
        {

            Vector3 w1 = transform.position;
            w1.x += 2;
            Vector3 w2 = transform.position;
            w2.x -= 2;
            Vector3 w3 = transform.position;
            w3.z += 2;
            Vector3 w4 = transform.position;
            w4.z -= 2;

            if (!pbs.pfc.getWalkable(transform.position) &&
                    !pbs.pfc.getWalkable(w1) &&
                    !pbs.pfc.getWalkable(w2) &&
                    !pbs.pfc.getWalkable(w3) &&
                    !pbs.pfc.getWalkable(w4)
                )
            {
                aic.despawnInsect(id);
            }
      }

        }
    }

    /// <summary>
    /// Copies the last direction computed by CalculateVelocity into gotoPosition.
    /// </summary>
    void getEscapeGotoPosition(Vector3 startPos)
    {
        Vector3 point = pbs.player.transform.position;
		gotoPosition = targetDirection;
    }
    /// <summary>
    /// Slerps by rotspeed * deltaTime, so at 60 fps a speed of 5 turns about 8% of the way each
    /// frame, and 100 or more turns fully at once. Roll is always zeroed and pitch forced to
    /// xangle.
    /// </summary>
    protected virtual void RotateTowards(Vector3 dir, float rotspeed)
    {
        if (dir == Vector3.zero)
        {
            return;
        }

        Quaternion currentRotation = transform.rotation;
        Quaternion toTarget = Quaternion.LookRotation(dir);
        currentRotation = Quaternion.Slerp(currentRotation, toTarget, rotspeed * Time.deltaTime);
        Vector3 euler = currentRotation.eulerAngles;
        euler.z = 0;
        euler.x = xangle;
        currentRotation = Quaternion.Euler(euler);
        transform.rotation = currentRotation;
    }

    bool noPathFound = false;
    /// <summary>
    /// Returns true only when FindPath returns 1; any other result sets noPathFound, so
    /// CalculateVelocity yields zero until a later search succeeds.
    /// </summary>
    bool doSearchPath()
    {
        noPathFound = false;
        int retVal = pbs.pfc.FindPath(pathBank, pathLocation, pathLength, transform.position.x, transform.position.z, pathTarget.x, pathTarget.z);
        if (retVal == 1)
        {
            return true;
        }
        else
        {
            noPathFound = true;
            Debug.Log("No path found from " + transform.position + " to " + pathTarget);
        }


        return false;
    }
    Vector3 targetDirection;

    /// <summary>
    /// Returns the offset to the next path point times 7.5, or zero when the last search failed,
    /// and stores the unscaled offset in targetDirection.
    /// </summary>
    Vector3 CalculateVelocity(Vector3 currentPos)
    {
        float speed = 5;

        if (noPathFound)
        {
            return Vector3.zero;
        }
        else
        {
            Vector3 nextPathPoint = pbs.pfc.getNextPathPoint(pathBank, pathLocation, pathLength, transform.position);
            
            targetDirection = nextPathPoint - currentPos;


            return (nextPathPoint - currentPos) * speed *1.5f;
        }

    }
}
