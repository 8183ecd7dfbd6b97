/*
 * Flies an insect around the level on its own: in museum exhibit mode it flutters near its spawn
 * point while tapped, and otherwise it waits for the player script to be ready and then wanders
 * between random weed landing points, sometimes perching on one for a few seconds. The root
 * transform moves on the ground plane and turns by yaw only, while the child flyObject carries the
 * height and pitch. Every frame the fly checks AllInsectControl by id for pocket and caught status
 * and can despawn itself through it. Path buffers are filled by pbs.pfc and read back through
 * CalculateVelocity.
 */
using UnityEngine;

public class FlyControl : MonoBehaviour
{
    public PlayerBehaviourScript pbs;
    public GameObject flyObject;
    public AllInsectControl aic;
    public float proximity = 6.0f;
    public float escapeMaxSpeed = 6.0f;
    public float normalMaxSpeed = 3.0f;
    /// <summary>
    /// Cruise value that moveSpeed eases toward; it is rerolled to 1 plus up to normalMaxSpeed on
    /// each repath, or set to escapeMaxSpeed while escaping.
    /// </summary>
    float flyCurrentSpeed = 1.0f;
    public float range = 10.0f;
    Vector3 backOffPos = Vector3.zero;
    Vector3 gotoPosition = Vector3.zero;
    /// <summary>
    /// Rate factor for the bobbing phase vMove. It starts at 200, and after each full 360-degree
    /// cycle it is rerolled to 1–11, so the first cycle is a fast burst.
    /// </summary>
    float osc = 200.0f;
    Vector3 exhibitMoveTo = Vector3.zero;
	/// <summary>
	/// Spawn position, used as the centre of the exhibit flutter area.
	/// </summary>
	Vector3 flyStart = Vector3.zero;
    bool escape = false;
    bool backOffTree = false;
    float moveSpeed = 0.0f;

    float thisRepathRate = 0.0f;
    GameObject thisTarget = null;
    GameObject originalTarget = null;
    public int id = 0;
    public bool onWeed = false;
    private float holdPosition = 0.0f;
    float waitForUnCollide = 0.0f;
    bool ready = false;
    bool landOnWeed = false;
    float onWeedTime = 0.0f;
    /// <summary>
    /// Bobbing phase in degrees, kept within 0–360 by subtracting 360 when it wraps.
    /// </summary>
    float vMove = 0.0f;

    public bool isExhibit = false;
    float exhibitMoveTime = 0.0f;
    float exhibitYMoveTo = 0.0f;

    Vector3 eMove = Vector3.zero;
    Vector3 eMove2 = Vector3.zero;

    public Vector3 pathTarget;
    Vector3 targetDirection;
    bool noPathFound = false;
    /// <summary>
    /// Buffers handed to the path finder: FindPath fills them and getNextPathPoint walks them, so
    /// they keep their contents between calls.
    /// </summary>
    int[] pathBank = new int[4000];
    int[] pathLocation = new int[1];
    int[] pathLength = new int[1];

    // Use this for initialization
    void Start()
    {
        // Sets the animation speeds, starts flying and records the spawn point; a fly that does
        // not start on a weed has its model pitch cleared so it flies level.
        flyObject.GetComponent<Animation>()["Idle"].speed = 1f;
        flyObject.GetComponent<Animation>()["Flying"].speed = 4f;
        flyObject.GetComponent<Animation>().Play("Flying");
        originalTarget = GameObject.Find("Male1 Target");

		flyStart = transform.position;

        gotoPosition = transform.position;
        if (!onWeed)
        {
            Quaternion spineRot = flyObject.transform.rotation;
            Vector3 spineEuler = spineRot.eulerAngles;
            spineEuler.x = 0;
            spineRot.eulerAngles = spineEuler;
            flyObject.transform.rotation = spineRot;
            moveSpeed = 1.0f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Exhibit mode replaces all normal behaviour. While the museum tap timer for this id is in
        // the future, the fly flutters around its start point; otherwise it sinks back onto its
        // perch.
        if (isExhibit)
        {
            if (pbs.museumCollections.tapped[id] > Time.time)
            {
                // A new flutter target is chosen on first use or when the previous one expires:
                // within ±0.5 of the start in x and z, held for 0.25–0.75 s, with a hover height
                // of 0.5–1.5.
                if (exhibitMoveTo == Vector3.zero || exhibitMoveTime < Time.time)
                {
					exhibitMoveTo = flyStart + new Vector3(-0.5f + Random.value * 1f, 0.0f, -0.5f + Random.value * 1.0f);
                    exhibitMoveTime = Time.time + 0.25f + Random.value * 0.5f;
                    exhibitYMoveTo = 0.5f + Random.value * 1.0f;
                }
                flyObject.GetComponent<Animation>().Play("Flying");

                // The root glides in x and z while the child model carries the height, each
                // smoothed over about 0.5 s.
                transform.position = Vector3.SmoothDamp(transform.position, exhibitMoveTo, ref eMove, 0.5f);
                flyObject.transform.localPosition = Vector3.SmoothDamp(flyObject.transform.localPosition, new Vector3(0, exhibitYMoveTo, 0), ref eMove2, 0.5f);
                RotateTowards(exhibitMoveTo - flyObject.transform.position, 10.0f);
            }
            else
            {
                flyObject.transform.localPosition = Vector3.SmoothDamp(flyObject.transform.localPosition, new Vector3(0, 0, 0), ref eMove, 0.5f);
                // Idle only starts once the model is nearly down, so the flying animation keeps
                // playing during the descent.
                if (flyObject.transform.localPosition.y < 0.1f)
                {
                    flyObject.GetComponent<Animation>().CrossFade("Idle");
                }
            }

			// Scale and level pitch are reapplied on every exhibit frame.
			float flyScale = 0.7f;
			transform.localScale = new Vector3(flyScale,flyScale,flyScale);
            Quaternion spineRot = flyObject.transform.rotation;
            Vector3 spineEuler = spineRot.eulerAngles;
            spineEuler.x = 0;
            spineRot.eulerAngles = spineEuler;
            flyObject.transform.rotation = spineRot;

            return;
        }

        // Nothing moves until the player script is ready. On that frame the fly is placed at a
        // random weed landing point at height 0.3, but only if the point lies within 50 units, and
        // the model is lifted to local height 5 so it drops toward cruising height.
        if (!ready)
        {
            if (pbs.ready)
            {
                Vector3 lp = pbs.plantControl.pickRandomWeedLandingPoint();
                float y = lp.y;
                lp.y = 0.3f;
                if (Vector3.Distance(transform.position, lp) < 50.0f)
                {
                    transform.position = lp;
                }
                lp.y = 5.0f;
                lp.x = 0.0f;
                lp.z = 0.0f;
                flyObject.transform.localPosition = lp;
                pathTarget = transform.position;
                gotoPosition = transform.position;
                // The first repath happens 5–10 s later.
                thisRepathRate = Time.time + 5.0f + Random.value * 5.0f;
                ready = true;
            }
            return;
        }

        // About 1 at 60 fps, so per-frame steps scaled by it stay roughly independent of frame
        // rate.
        float frameRateMultiplier = (Time.smoothDeltaTime * 60.0f);

        // An insect out of the pocket keeps flying; a caught one has its model pinned at the root
        // and skips all movement.
        if (aic.getInsectOutOfPocket(id))
        {
            moveSpeed = 2.0f;
            backOffTree = false;
        }
        else if (aic.getInsectCaught(id))
        {
            flyObject.transform.localPosition = new Vector3(0, 0, 0);
            return;
        }

        // Perched: the root is held at the landing point on the ground, the model is pitched to
        // 270 degrees locally, and the root's yaw is zeroed.
        if (onWeed)
        {
           flyObject.GetComponent<Animation>().Play("Idle");
           Vector3 newPos = gotoPosition;
           newPos.y = 0.0f;
           transform.position = newPos;
           Quaternion spineRot = flyObject.transform.localRotation;
           Vector3 spineEuler = spineRot.eulerAngles;
           spineEuler.x = 270.0f; spineEuler.y = 0.0f;
           spineRot.eulerAngles = spineEuler;
           flyObject.transform.localRotation = spineRot;
           spineRot = transform.rotation;
           spineEuler = spineRot.eulerAngles;
           spineEuler.y = 0;
           spineRot.eulerAngles = spineEuler;
           transform.rotation = spineRot;

           // When the perch time ends, the fly clears both landing flags and resumes level flight;
           // the next repath then picks a new target.
           if (Time.time > onWeedTime)
           {
               onWeed = false;
               landOnWeed = false;
               spineRot = flyObject.transform.localRotation;
               spineEuler = spineRot.eulerAngles;
               spineEuler.x = 0.0f; spineEuler.y = 0.0f;
               spineRot.eulerAngles = spineEuler;
               flyObject.transform.localRotation = spineRot;
               flyObject.GetComponent<Animation>().Play("Flying");
           }
        }
        else
        {
			// Refreshes pathTarget and targetDirection, and picks a new weed target when the last
			// search failed.
			Vector3 velocity = CalculateVelocity(transform.position);
            Vector3 gotoPos = gotoPosition; Vector3 currentPos = transform.position;
            // Distances and turning are measured on the ground plane only.
            gotoPos.y = 0.0f; currentPos.y = 0.0f;
            if (landOnWeed)
            {
                // Within 0.5 units of the landing point the fly perches for 1–4 s; on the final
                // approach it turns faster, at 6 instead of 4.
                if (Vector3.Distance(currentPos, gotoPos) < 0.5f)
                {
                    onWeed = true;
                    onWeedTime = Time.time + 1.0f + Random.value * 3.0f;
                    return;
                }
                RotateTowards(gotoPos - currentPos, 6.0f);
            }
            else
            {
                RotateTowards(gotoPos - currentPos, 4.0f);
            }
            if (escape)
            {
                // While escaping, moving more than 40 pixels off the left, right or bottom edge of
                // the screen despawns the insect through the shared controller.
                Vector2 screenPos = pbs.maincamera.WorldToScreenPoint(transform.position);
                if (screenPos.x < -40 || screenPos.x > Screen.width + 40 || screenPos.y < -40)
                {
                    aic.despawnInsect(id);
                }
            }

			Vector3 wMove = transform.position;
			float wRot = transform.rotation.eulerAngles.y;
			// Forward step along the current yaw: 0.1 per frame at 60 fps, about 6 units per
			// second.
			wMove.x += Mathf.Sin(wRot * Mathf.Deg2Rad) * (frameRateMultiplier) * 0.1f;
			wMove.z += Mathf.Cos(wRot * Mathf.Deg2Rad) * (frameRateMultiplier) * 0.1f;
			// The phase advances by smoothDeltaTime × osc × 100 degrees; with osc at 5 and 60 fps
			// that is about 8.3 degrees per frame.
			vMove += Time.smoothDeltaTime * osc * 100.0f;
			if (vMove >= 360)
			{
				vMove -= 360.0f;
				osc = 1.0f + Random.value * 10.0f;
			}
			
			// Within 2 units of the landing point the sideways wobble is dropped, so the approach
			// is direct.
			if (landOnWeed && Vector3.Distance(currentPos, gotoPos) < 2.0f)
			{
			}
			else
			{
				// The wobble traces a small circle of at most smoothDeltaTime units per axis.
				wMove.x += Mathf.Sin(vMove * Mathf.Deg2Rad) * (Time.smoothDeltaTime);
				wMove.z += Mathf.Cos(vMove * Mathf.Deg2Rad) * (Time.smoothDeltaTime);
			}
			transform.position = wMove;
			
			Vector3 vMove2 = flyObject.transform.localPosition;
			// The model's height eases about 10% per frame at 60 fps. On the final approach it
			// eases toward the landing point's y; otherwise it eases toward 3 ±0.5, following the
			// bobbing phase.
			if (landOnWeed && Vector3.Distance(currentPos, gotoPos) < 2.0f)
			{
				vMove2.y = Mathf.Lerp(vMove2.y, gotoPosition.y, frameRateMultiplier/10.0f);
			}
			else
			{
				vMove2.y = Mathf.Lerp(vMove2.y, 3.0f + Mathf.Sin(vMove * Mathf.Deg2Rad) * 0.5f, frameRateMultiplier/10.0f);
			}
			flyObject.transform.localPosition = vMove2;

            // Every 5–10 s, a fly that is not landing picks a new weed target and has a 25%
            // chance, never while escaping, of committing to land there. The cruise value is also
            // rerolled.
            if (thisRepathRate < Time.time)
            {
                if (!landOnWeed)
                {
                    getGotoPosition(transform.position);

                    if ((Random.value < 0.25f) && !escape)
                    {
                        landOnWeed = true;
                    }
                }
                
                flyCurrentSpeed = 1f + Random.value * normalMaxSpeed;

                if (escape)
                {
                    flyCurrentSpeed = escapeMaxSpeed;
                    thisRepathRate = Time.time + 5.0f + Random.value * 5.0f;
                }
                else
                {
                    thisRepathRate = Time.time + 5.0f + Random.value * 5.0f;
                }
            }

            // Escape raises moveSpeed by about 2 per second at 60 fps until it reaches
            // escapeMaxSpeed; otherwise moveSpeed eases toward the cruise value.
            if (escape)
            {
                if (moveSpeed < escapeMaxSpeed)
                {
                    moveSpeed += frameRateMultiplier / 30.0f;
                }
            }
            else
			{
				moveSpeed = Mathf.Lerp(moveSpeed, flyCurrentSpeed, frameRateMultiplier/30.0f);
            }
        }
    }

    /// <summary>
    /// Each call turns the root toward dir by rotspeed × deltaTime of the remaining angle, then
    /// keeps only the yaw so the body never pitches or rolls. At 60 fps with rotspeed 4 that is
    /// about 6.7% per frame.
    /// </summary>
    void RotateTowards(Vector3 dir, float rotspeed)
    {
        Quaternion dirquat = transform.rotation;
        Quaternion tempq = Quaternion.LookRotation(dir);
        dirquat = Quaternion.Slerp(dirquat, tempq, rotspeed * Time.deltaTime);
        Vector3 eu = dirquat.eulerAngles;
        eu.z = 0;
        eu.x = 0;
        dirquat = Quaternion.Euler(eu);
        transform.rotation = dirquat;
    }

    /// <summary>
    /// Builds a vector toward the player in x and z, with the player's y as its middle component.
    /// It is normalized to length 200 and its negation is stored directly as pathTarget, a world
    /// point about 200 units from the origin.
    /// </summary>
    private void getEscapeTargetVector()
    {
        Vector3 plPos = (pbs.player.transform).position;
        float xx = (plPos.x - transform.position.x);
        float zz = (plPos.z - transform.position.z);
        Vector3 v = new Vector3(xx, plPos.y, zz);
        v.Normalize();
        v *= 200.0f;
        pathTarget = -v;
    }

    /// <summary>
    /// The new target is a random weed landing point shifted 0.5 back in z. pathTarget follows it
    /// only when it is within 50 units; otherwise the previous pathTarget stays.
    /// </summary>
    private void getGotoPosition(Vector3 startPos)
    {
        gotoPosition = pbs.plantControl.pickRandomWeedLandingPoint();
        gotoPosition.z -= 0.5f;
        if (Vector3.Distance(transform.position, gotoPosition) < 50.0f)
        {
            pathTarget = gotoPosition;
        }
    }

    /// <summary>
    /// Targets beyond 50 units are rejected without searching. Otherwise the path finder fills the
    /// path buffers, and a result of 1 means success; noPathFound records the outcome for
    /// CalculateVelocity.
    /// </summary>
    bool doSearchPath()
    {
        noPathFound = false;

        if (Vector3.Distance(transform.position, pathTarget) > 50.0f)
        {
            noPathFound = true;
            return false;
        }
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
    /// After a failed search, this picks a fresh weed target, points targetDirection at it and
    /// returns the current position. Otherwise it follows the found path: a next node 2 units away
    /// gives an offset of 2 × 5 × 1.5 = 15.
    /// </summary>
    Vector3 CalculateVelocity(Vector3 currentPos)
    {
        float speedFactor = 5.0f;

        if (noPathFound)
        {
            gotoPosition = pbs.plantControl.pickRandomWeedLandingPoint();
            gotoPosition.z -= 0.5f;
            pathTarget = gotoPosition;
            targetDirection = pathTarget - currentPos;
            return currentPos;
        }


        // Calculate velocity from node to node
        Vector3 gotoPoint = pbs.pfc.getNextPathPoint(pathBank, pathLocation, pathLength, transform.position);
        targetDirection = gotoPoint - currentPos;


        return (gotoPoint - currentPos) * speedFactor * 1.5f;
    }
}
