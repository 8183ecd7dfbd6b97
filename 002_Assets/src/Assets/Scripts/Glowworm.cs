/*
 * Drives a ground-walking insect, moving its root with a CharacterController and animating a child
 * model. Nothing happens until pbs reports ready; after that, exhibit mode takes over entirely,
 * walking briefly around the start point when the insect is tapped in the museum. Otherwise a
 * caught insect stays put, and a free one is in one of three states in this order of priority:
 * escaping on a found path from a player without a net who comes within proximity (never as a
 * swarm member), pausing, or wandering toward gotoPosition. Escape state and pause timers live in
 * fields, and AllInsectControl is consulted by id for pocket and caught status and for despawning.
 */
using UnityEngine;

public class Glowworm : MonoBehaviour
{
    public PlayerBehaviourScript pbs;
    public GameObject treeBeetleObject;
    public AllInsectControl aic;
    /// <summary>
    /// Player distance that starts an escape.
    /// </summary>
    public float proximity = 6.0f;
    public float escapeMaxSpeed = 6.0f;
    public float range = 10.0f;
    Vector3 backOffPos = Vector3.zero;
    Vector3 gotoPosition = Vector3.zero;
    bool escape = false;
    bool backOffTree = false;
    float moveSpeed = 0.0f;
    public float walkAnimSpeed = 1.0f;
    /// <summary>
    /// Scales the wander speed; wandering moves at 2 × walkSpeed units per second.
    /// </summary>
    public float walkSpeed = 1.0f;

    float thisRepathRate = 0.0f;
    GameObject thisTarget = null;
    GameObject originalTarget = null;
    public int id = 0;
    /// <summary>
    /// Time at which the current pause ends; 0 means the insect is not pausing.
    /// </summary>
    private float holdPosition = 0.0f;
    /// <summary>
    /// Until this time, side collisions do not start a new pause, which gives the insect time to
    /// move clear.
    /// </summary>
    float waitForUnCollide = 0.0f;
    bool ready = false;
    public bool isSwarm = false;
    /// <summary>
    /// swarmPos centres wandering for non-swarm insects, and swarmPosCentral centres it for swarm
    /// members.
    /// </summary>
    public Vector3 swarmPos = Vector3.zero;
    public Vector3 swarmPosCentral = Vector3.zero;

    public bool isExhibit = false;
    float exhibitMoveTime = 0.0f;
    Vector3 exhibitMoveTo = Vector3.zero;

    Vector3 treeBeetleStart = Vector3.zero;

    public Vector3 pathTarget;
    Vector3 targetDirection;
    bool noPathFound = false;
    int[] pathBank = new int[4000];
    int[] pathLocation = new int[1];
    int[] pathLength = new int[1];

    /// <summary>
    /// Cached in Start; all movement outside exhibit mode goes through it.
    /// </summary>
    CharacterController controller;

    // Use this for initialization
    void Start()
    {
        treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1f;
        treeBeetleObject.GetComponent<Animation>()["Walk"].speed = walkAnimSpeed;
        treeBeetleObject.GetComponent<Animation>().Play("Idle");


        treeBeetleStart = transform.position;
        treeBeetleStart.y = treeBeetleStart.y;
        transform.position = treeBeetleStart;
        gotoPosition = transform.position;
        Quaternion spineRot = treeBeetleObject.transform.rotation;
        Vector3 spineEuler = spineRot.eulerAngles;
        spineEuler.x = 0;
        spineRot.eulerAngles = spineEuler;
        treeBeetleObject.transform.rotation = spineRot;
        moveSpeed = 1.0f;

        controller = GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        // The path target and goal are set to the current position on the first frame the player
        // script is ready.
        if (!ready)
        {
            if (pbs.ready)
            {
                pathTarget = transform.position;
                gotoPosition = transform.position;
                ready = true;
            }
            return;
        }

        // Exhibit mode: for up to 3 s after a tap, the insect turns toward a point within ±0.4 of
        // its start and creeps forward at 0.5 units per second, then clears the tap itself so it
        // goes idle.
        if (isExhibit)
        {
			float glowwormScale = 0.4f;
			transform.localScale = new Vector3(glowwormScale, glowwormScale, glowwormScale);
            if (pbs.museumCollections.tapped[id] > Time.time)
            {
                if (exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time)
                {
                    exhibitMoveTo = treeBeetleStart + new Vector3(-0.4f + Random.value * 0.8f, 0.0f, -0.4f + Random.value * 0.8f);
                    exhibitMoveTime = Time.time + 3.0f;
                }
                treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");

                RotateTowards(exhibitMoveTo - transform.position, 1.0f);
                Vector3 calcDir = transform.position;
                float dirBug = transform.rotation.eulerAngles.y;
                calcDir.x += Mathf.Sin(dirBug * Mathf.Deg2Rad) * 5.0f;
                calcDir.z += Mathf.Cos(dirBug * Mathf.Deg2Rad) * 5.0f;
                Vector3 v = calcDir - transform.position;
                v.Normalize();
                transform.position += v * (Time.smoothDeltaTime * 0.5f);


                if (Time.time > exhibitMoveTime)
                {
                    pbs.museumCollections.tapped[id] = 0;
                    exhibitMoveTime = 0.0f;
                }                
            }
            else
            {
                treeBeetleObject.GetComponent<Animation>().CrossFade("Idle");
            }
            return;
        }

        float frameRateMultiplier = (Time.smoothDeltaTime * 60.0f);

        // Out of the pocket, the model's world height is reported back to the shared controller
        // and walking resumes at speed 1.
        if (aic.getInsectOutOfPocket(id))
        {
            aic.setInsectTrueYPos(id, treeBeetleObject.transform.position.y);
            moveSpeed = 1.0f;
            backOffTree = false;
            treeBeetleObject.GetComponent<Animation>().Play("Walk");
        }
        else if (aic.getInsectCaught(id))
        {
            treeBeetleObject.transform.localPosition = new Vector3(0, 0, 0);
            return;
        }

        // The escape starts once: it levels the model, sets the flee target, searches for a path
        // and schedules a repath in 2 s.
        if (!pbs.playerHasNet && !escape && (Vector3.Distance(pbs.player.transform.position, transform.position) < proximity) && !isSwarm)
        {
            escape = true;
            Quaternion spineRot = treeBeetleObject.transform.rotation;
            Vector3 spineEuler = spineRot.eulerAngles;
            spineEuler.x = 0;
            spineRot.eulerAngles = spineEuler;
            treeBeetleObject.transform.rotation = spineRot;
            treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");
            getEscapeTargetVector();
            doSearchPath();
            thisRepathRate = Time.time + 2.0f;
            backOffTree = true;
        }
        else if (escape)
        {
            // Steers toward the next path node; after a failed search, targetDirection keeps its
            // previous value.
            Vector3 velocity = CalculateVelocity(transform.position);
            RotateTowards(targetDirection, 2.0f);
            treeBeetleObject.GetComponent<Animation>()["Walk"].speed = moveSpeed * 4f * walkAnimSpeed;



            // Despawns once the insect is more than 40 pixels off the left, right or bottom edge
            // of the screen.
            Vector2 screenPos = pbs.maincamera.WorldToScreenPoint(transform.position);
            if (screenPos.x < -40 || screenPos.x > Screen.width + 40 || screenPos.y < -40)
            {
                aic.despawnInsect(id);
            }


            
            // Motion always follows the current facing rather than heading straight at the node.
            // SimpleMove treats the vector as a speed per second and applies gravity.
            Vector3 calcDir = transform.position;
            float dirBug = transform.rotation.eulerAngles.y;
            calcDir.x += Mathf.Sin(dirBug * Mathf.Deg2Rad) * 10.0f;
            calcDir.z += Mathf.Cos(dirBug * Mathf.Deg2Rad) * 10.0f;
            Vector3 v = calcDir - transform.position;
            v.Normalize();

            controller.SimpleMove(v * moveSpeed * 2.4f);

            if (thisRepathRate < Time.time)
            {
                getEscapeTargetVector();
                doSearchPath();
                thisRepathRate = Time.time + 2.0f;
            }
            // Speed rises by about 2 per second at 60 fps, going from 1 to an escapeMaxSpeed of 6
            // in about 2.5 s.
            if (moveSpeed < escapeMaxSpeed)
            {
                moveSpeed += frameRateMultiplier / 30.0f;
            }
        }
        else if (holdPosition > 0.0f)
        {
            // Pausing: the insect idles until the pause time passes, then picks a new goal and
            // ignores side contacts for 2 s.
            treeBeetleObject.GetComponent<Animation>()["Idle"].speed = 1f;
            treeBeetleObject.GetComponent<Animation>().CrossFade("Idle");
            if (Time.time > holdPosition)
            {
                holdPosition = 0.0f;
                getGotoPosition(transform.position);
                waitForUnCollide = Time.time + 2.0f;
            }
        }

        else
        {
            // Wandering: walks forward at 2 × walkSpeed while turning toward gotoPosition at a
            // rate equal to moveSpeed, then pins the root at y 0.
            treeBeetleObject.GetComponent<Animation>().CrossFade("Walk");
            moveSpeed = 1f* walkSpeed;
            Vector3 calcDir = transform.position;
            float dirBug = transform.rotation.eulerAngles.y;
            calcDir.x += Mathf.Sin(dirBug * Mathf.Deg2Rad) * 5.0f;
            calcDir.z += Mathf.Cos(dirBug * Mathf.Deg2Rad) * 5.0f;
            treeBeetleObject.GetComponent<Animation>()["Walk"].speed = moveSpeed * 3f * walkAnimSpeed;
            RotateTowards(gotoPosition - transform.position, moveSpeed);
            Vector3 v = calcDir - transform.position;
            v.Normalize();

            controller.SimpleMove(v * moveSpeed * 2.0f);

            Vector3 tp = transform.position;
            tp.y = 0;
            transform.position = tp;


            // Arriving within 2 units of the goal starts a pause.
            if (Vector3.Distance(transform.position, gotoPosition) < 2.0f)
            {
                if (escape)
                {
                    holdPosition = Time.time + 0.25f;
                }
                else
                {
                    holdPosition = Time.time + 2.0f;
                }
            }
            // Bit 1 of collisionFlags is CollisionFlags.Sides, so bumping into something sideways
            // also starts a 2 s pause unless the grace period is still running.
            if (((int)(controller.collisionFlags)&1)!=0)
            {
                if (Time.time > waitForUnCollide)
                {
                    holdPosition = Time.time + 2.0f;
                }
            }
        }
    }

    /// <summary>
    /// Each call covers rotspeed × deltaTime of the remaining angle and keeps only the yaw; at 60
    /// fps a rate of 1 closes about 1.7% of the angle per frame.
    /// </summary>
    void RotateTowards(Vector3 dir, float rotspeed)
    {
        Quaternion dirquat = transform.rotation;
        Quaternion tempq = Quaternion.LookRotation(dir);
        dirquat = Quaternion.Slerp(dirquat, tempq, rotspeed*Time.deltaTime);
		Vector3 eu = dirquat.eulerAngles;
		eu.z = 0; eu.x = 0;
		dirquat = Quaternion.Euler(eu);
		transform.rotation = dirquat;
    }

    /// <summary>
    /// Takes the x and z offset to a point 10 units beyond the player in z, normalizes it to length
    /// 20, and asks pbs for a random open-area position around its negation, with 80 as the second
    /// argument. That negation is a point measured from the world origin, not from the insect.
    /// </summary>
    private void getEscapeTargetVector()
    {
        Vector3 plPos = (pbs.player.transform).position;
        float xx = (plPos.x - transform.position.x);
        float zz = (plPos.z +10.0f - transform.position.z);
        Vector3 v = new Vector3(xx, plPos.y, zz);
        v.Normalize();
        v *= 20.0f;
        pathTarget = pbs.findRandomOpenAreaPosition(-v, 80.0f);
    }

    /// <summary>
    /// Swarm members pick a point in a ±20 square around swarmPosCentral and fall back to the
    /// centre if the path grid reports the point as not walkable or it lies more than 20 away, as
    /// the corners do: (15, 15) is 21.2 away. Other insects pick a point within ±range of swarmPos
    /// with no checks, so a range of 10 keeps x and z each within 10.
    /// </summary>
    private void getGotoPosition(Vector3 startPos)
    {
        if (isSwarm)
        {
            range = 20.0f;
            gotoPosition = swarmPosCentral;
            gotoPosition.x = gotoPosition.x - range + Random.value * range * 2.0f;
            gotoPosition.z = gotoPosition.z - range + Random.value * range * 2.0f;
            if ((pbs.pfc.getWalkableLarge(gotoPosition, 4.0f) == false) || (Vector3.Distance(swarmPosCentral, gotoPosition) > 20.0f))
            {
                gotoPosition = swarmPosCentral;
            }
            return;
        }
        else
        {
            gotoPosition = swarmPos;
            gotoPosition.x = gotoPosition.x - range + Random.value * range * 2.0f;
            gotoPosition.z = gotoPosition.z - range + Random.value * range * 2.0f;
        }
    }

    /// <summary>
    /// No distance limit is applied. The path finder fills the path buffers, a result of 1 means
    /// success, and noPathFound records a failure.
    /// </summary>
    bool doSearchPath()
    {
        noPathFound = false;
        int result = pbs.pfc.FindPath(pathBank, pathLocation, pathLength, transform.position.x, transform.position.z, pathTarget.x, pathTarget.z);
        if (result == 1)
        {
            return true;
        }
        noPathFound = true;
        Debug.Log("No path found from " + transform.position + " to " + pathTarget);
        return false;
    }

    /// <summary>
    /// Returns zero after a failed search without touching targetDirection. Otherwise it aims
    /// targetDirection at the next path node and returns that offset times 7.5.
    /// </summary>
    Vector3 CalculateVelocity(Vector3 currentPos)
    {
        float speedFactor = 5.0f;

        if (noPathFound)
        {
            return Vector3.zero;
        }


        // Calculate velocity from node to node
        Vector3 gotoPoint = pbs.pfc.getNextPathPoint(pathBank, pathLocation, pathLength, transform.position);
        targetDirection = gotoPoint - currentPos;


        return (gotoPoint - currentPos) * speedFactor * 1.5f;
    }
}
