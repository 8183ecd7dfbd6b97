/*
 * Drives one NPC each frame as a state machine keyed on currentBehaviour. It waits until pbs
 * reports the level loaded, hides or skips the NPC depending on where the player is, recomputes
 * speed and clip factors from height, age and personality, then runs the branch for the current
 * behaviour. Most moving branches share one pattern: a direction from CalculateVelocity is scaled
 * by the speed factors, the walk or run clip speed is matched to the horizontal speed,
 * doSearchPath is re-run on a timer and moveNPC applies the step. Timers are absolute Time.time
 * deadlines kept in fields, and several of them treat 0 as "not started". After the switch the
 * overhead thought or exclamation markers are chosen and the generated model cg is snapped to this
 * transform.
 */
using System;
using UnityEngine;

public partial class NPCControl : MonoBehaviour
{
    /// <summary>
    /// Unity calls this once per frame. Any path that falls through to the end copies this
    /// transform onto cg. An early return leaves cg where it was unless that branch moves cg
    /// itself, as the off-screen room check below does.
    /// </summary>
    private void Update()
    {
        // Nothing below runs until ready is set. ready flips on the first frame where pbs.loaded
        // is true, and this method never clears it again.
        if (!ready)
        {
            if( pbs.loaded )
            {
                // Setting ready before the spawn placement means the placement below happens
                // exactly once per NPC.
                ready = true;

                // pick a random walking position
                int[] data = pbs.getRandomWalkToPosition(true);
                // The two ints are used as x and z of the spawn point, and the current height is
                // kept. Adopted children, internal NPCs, the adoption woman's child and the
                // adoption woman herself keep their placed position. Everyone else starts at the
                // random point; for example, data {40, -12} puts the NPC at (40, y, -12).
                if (!isAdopted && !isInternal && !isAdoptionWomanChild && characterID != characterType.ADOPTION_WOMAN )
                    transform.position = new Vector3(data[0], transform.position.y, data[1]);
            }

            // we don't update till loaded
            return;
        }

        // Adopted children that are not the adoption woman's child take the empty branch, so they
        // skip both room checks below and keep running their behaviour while the player is inside.
        if (isAdopted && isAdoptionWomanChild == false)
        {
        }
        else
        {
            // inside we are updated through collective
            if (pbs.isInside && !isInternal && !atHome)
                return;

            // inside but only visible in npc room
            if ( pbs.isInside && !isInternal && pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.NPC_ROOM
                && characterID != characterType.ADOPTION_WOMAN && characterID != characterType.MUSEUM_CURATOR)
            {
                // This is reached only when the player is inside and this non-internal NPC is
                // atHome. Unless the player is in the NPC room, the NPC is parked at offScreen.
                // The adoption woman and the museum curator are exempt, so they stay visible. cg
                // is moved here as well, because the return skips the cg sync at the end of the
                // method.
                transform.position = offScreen;
                cg.transform.position = transform.position;
                return;
            }
        }

        // Random head looking is switched off only during TALKTOPLAYER. It is switched back on
        // every frame for every other behaviour.
        if (currentBehaviour == behaviours.TALKTOPLAYER)
            cg.enableRandomLook = false;
        else
            cg.enableRandomLook = true;

        // While the mayor adoption screen is up, behaviourTime is pushed 5 s ahead every frame, so
        // no branch that waits for Time.time > behaviourTime can time out until the screen closes.
        // It also makes behaviourTime non-zero, so branches that treat 0 as "not started" see it
        // as already started.
        if (pbs.mayorAdoptionControl.mayorAdoptionScreenOn)
            behaviourTime = Time.time + 5.0f;

        // testBestie runs on every ready frame before any behaviour logic, including for internal
        // NPCs.
        testBestie();

        // resetAnimations is a one-shot request. It calls setActionIdle with 5 s, plays the
        // "idlemove" clip directly on cg's Animation component, and clears the flag so this block
        // runs on one frame only.
        if (resetAnimations)
        {
            setActionIdle(5.0f);
            cg.GetComponent<Animation>().Play("idlemove");
            resetAnimations = false;
        }

        // This is the default path target for the frame. Many branches below overwrite
        // positionToFollow and then copy it into pathTarget again before moving.
        pathTarget = positionToFollow;

        // set behaviour by speeds and age
        normalWalkAnimAdjust = 0.335f * (1.0f + (1.0f - cg.heightAdjust) * 2.0f);
        // Both clip factors grow as the character gets shorter, using (1 + (1 - heightAdjust) *
        // 2). With heightAdjust 1.0, walk is 0.335 and run is 0.15. With heightAdjust 0.5 both
        // double, to 0.67 and 0.3, so small characters step faster for the same ground speed.
        normalRunAnimAdjust = 0.15f * (1.0f + (1.0f - cg.heightAdjust) * 2.0f);
        // heightSpeedAdjust scales ground speed linearly. A character with heightAdjust 0.5 covers
        // half the distance per step of a full-height one, while its clips play twice as fast per
        // unit of speed.
        heightSpeedAdjust = cg.heightAdjust;
        // Personality changes speed only for NPCs that are not adopted. CRANKY moves at 0.5 and
        // HYPER at 1.5. Every other personality, and every adopted child, moves at 1.0.
        if (isAdopted)
            personalitySpeedAdjust = 1.0f;
        else if (personality == personalityType.CRANKY)
            personalitySpeedAdjust = 0.5f;
        else if (personality == personalityType.HYPER)
            personalitySpeedAdjust = 1.5f;
        else
            personalitySpeedAdjust = 1.0f;

        // normal NPC behaviours
        if (!isInternal)
        {
            // Internal NPCs skip this whole switch but still get the marker logic and the cg sync
            // below.
            switch (currentBehaviour)
            {
                // IDLE rotates through three idle clips every 5–10 s. Unless the adoption screen
                // or game start is active, it then asks getNextBehaviour for something new about
                // once a second.
                case behaviours.IDLE:

                    // control idle animation
                    if (Time.time >= timeToNextIdleAnim)
                    {
                        // The next idle clip change is 5 to 10 s away; for example, Random.value
                        // 0.4 gives Time.time + 7.
                        timeToNextIdleAnim = Time.time + 5.0f + UnityEngine.Random.value * 5.0f;
                        // Random.value is inclusive of 1, so n can be 0, 1, 2 or, rarely, 3. Both
                        // 2 and 3 fall into the last branch and pick IDLE3. For example, 0.5 gives
                        // n = 1 and selects IDLE2.
                        int n = (int)(UnityEngine.Random.value * 3.0f);
                        if (n == 0) setCurrentAnimation(npcAnimations.IDLE);
                        else if (n == 1) setCurrentAnimation(npcAnimations.IDLE2);
                        else setCurrentAnimation(npcAnimations.IDLE3);
                        // idleDirection gets x and z each uniformly in [-200, 200] with y 0. For
                        // example, draws of 0.25 and 0.75 give (-100, 0, 100).
                        idleDirection = new Vector3(-200.0f + UnityEngine.Random.value * 400.0f, 0, -200.0f + UnityEngine.Random.value * 400.0f);
                    }

                    // current idle, legacy code
                    if (pbs.mayorAdoptionControl.mayorAdoptionScreenOn || pbs.gameStartActive)
                        break;

                    // next behaviour
                    if (Time.time >= timeToNextBehaviour)
                    {
                        // Both deadlines move 1 s ahead before getNextBehaviour runs. If the NPC
                        // stays IDLE, the next attempt comes a second later, and the collision
                        // block below is skipped on this frame because standAndWaitTime is now in
                        // the future.
                        timeToNextBehaviour = Time.time + 1.0f;
                        standAndWaitTime = Time.time + 1.0f;
                        getNextBehaviour(false, behaviours.IDLE);
                    }

                    // collision test
                    if (Time.time > standAndWaitTime)
                    {
                        // Once the 1 s stand window has passed, followStandAndWaitTime is reset to
                        // 5 s. A pending npcHasCollided becomes a 2 s waitForUncollide deadline.
                        // The flag is cleared whether or not it was set.
                        followStandAndWaitTime = 5.0f;
                        if (npcHasCollided)
                            waitForUncollide = Time.time + 2.0f;
                        npcHasCollided = false;
                    }
                    break;

                // STANDANDWAIT only waits for behaviourTime and then hands over to setActionIdle,
                // using whatever followStandAndWaitTime the previous behaviour left behind.
                case behaviours.STANDANDWAIT:
                    if (Time.time > behaviourTime)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // The three mood behaviours have no movement of their own. They time out exactly
                // like STANDANDWAIT.
                case behaviours.DEPRESSED:
                case behaviours.FEELINGHUNGRY:
                case behaviours.MOURNING:
                    if (Time.time > behaviourTime)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // Cloud staring is also a pure timed wait. It does not turn the NPC, unlike the
                // moon or sunset case further down.
                case behaviours.STARINGATTHECLOUDS:
                    if (Time.time > behaviourTime)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // HAPPY is a walk towards pathTarget that alternates with a CELEBRATE1 pose. The
                // NPC only covers ground while the WALK clip is active.
                case behaviours.HAPPY:

                    // go ill
                    if (hitPoints < 5 && eatenToday == 0 && forceFedToday == 0)
                    {
                        // An NPC below 5 hit points that has eaten nothing and been force-fed
                        // nothing today drops out of the happy walk at once, with a 1 s idle.
                        setActionIdle(1.0f);
                        break;
                    }

                    // walk - needs to add jumping and other motions
                    cc.enabled = true;
                    // This is the velocity formula shared by nearly every moving branch:
                    // CalculateVelocity from the feet position, times currentSpeed, the height and
                    // personality factors, and (1 - 0.5 * ageDiff). With currentSpeed 1, both
                    // factors at 1 and ageDiff 1, the result is half of CalculateVelocity's
                    // vector; with ageDiff 0 it is the whole vector.
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);;
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    // footSpeed is the horizontal length of currentDir, and y is ignored. For
                    // example, currentDir (3, 9, 4) gives footSpeed 5.
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    // The walk clip speed follows footSpeed, so steps match the distance covered.
                    // With footSpeed 5 at full height, the clip plays at 5 * 0.335 = 1.675.
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // switch position
                    if (timeToNextAnimationChange < Time.time)
                    {
                        // Each time the timer expires, the pose flips between WALK and CELEBRATE1.
                        // Any other current animation counts as "not WALK" and becomes WALK.
                        if (currentAnimation == npcAnimations.WALK)
                            setCurrentAnimation(npcAnimations.CELEBRATE1);
                        else
                            setCurrentAnimation(npcAnimations.WALK);
                        // The next flip is 2 to 6 s away; for example, Random.value 0.5 gives 4 s.
                        timeToNextAnimationChange = Time.time + 2.0f + UnityEngine.Random.value * 4.0f;
                    }

                    // move
                    if (currentAnimation == npcAnimations.WALK)
                        moveNPC(currentDir * npcHeight);

                    // stop?
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // CHAT and ARGUMENT walk to chatNPC and then talk or argue while facing it. They
                // end when the partner leaves both behaviours or when the 15 s chat window runs
                // out.
                case behaviours.CHAT:
                case behaviours.ARGUMENT:

                    // follow
                    if (chatNPC == null)
                    {
                        // A missing partner ends the conversation with a 1 s idle before anything
                        // below reads chatNPC.
                        setActionIdle(1.0f);
                        break;
                    }

                    // things are ok
                    cc.enabled = true;
                    // Turning is not done here. Further down, the NPC turns along the path while
                    // walking and towards the partner otherwise.
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);

                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // arrived near enough to character
                    if (Vector3.Distance(chatNPC.transform.position, transform.position) < 5f)
                    {
                        // Within 5 units, the NPC plays the ARGUMENT clip only when this is an
                        // argument and it is not the target of anger. The target of an argument,
                        // and both sides of a chat, play TALK. OnTargetReached then runs on every
                        // frame the NPC stays in range.
                        if (!targetOfAnger && currentBehaviour == behaviours.ARGUMENT)
                            setCurrentAnimation(npcAnimations.ARGUMENT);
                        else
                            setCurrentAnimation(npcAnimations.TALK);

                        OnTargetReached();
                    }
                    else if (Vector3.Distance(chatNPC.transform.position, transform.position) < 5f ||
                             Vector3.Distance(transform.position, positionToFollow) < 1f || targetReached())
                    {
                        // When the partner is further away, arriving within 1 unit of
                        // positionToFollow, or targetReached() returning true, gives a WAVE
                        // instead of a talk pose.
                        setCurrentAnimation(npcAnimations.WAVE);
                        OnTargetReached();
                    }

                    // still chatting ?
                    if (Vector3.Distance(chatNPC.transform.position, transform.position) < 5f && Time.time > timeToNextAnimationChange)
                    {
                        // behaviourTime 0 marks a conversation that has not started. The first
                        // in-range frame after timeToNextAnimationChange opens a 15 s window and
                        // sets an IDLE pose; later frames leave the window alone.
                        if (behaviourTime == 0)
                        {
                            behaviourTime = Time.time + 15.0f;
                            setCurrentAnimation(npcAnimations.IDLE);
                        }
                        // The activity text is chosen by chatAbout. For arguments, every '*' in
                        // the madAtText entry is replaced with the partner's characterName.
                        if (currentBehaviour == behaviours.ARGUMENT)
                            activityText2 = pbs.dialogControl.dt.madAtText[chatAbout].Replace("*", chatNPC.characterName);
                        else
                            activityText2 = pbs.dialogControl.dt.chattingText[chatAbout];
                    }

                    // movement
                    if (currentAnimation == npcAnimations.WALK)
                    {
                        // The NPC turns along the path only while in WALK. In any other animation
                        // it keeps turning to face the partner, so talking NPCs face each other.
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                        RotateTowards(chatNPC.transform.position - transform.position, 5.0f);

                    // stop chatting
                    if (chatNPC.currentBehaviour != behaviours.CHAT && chatNPC.currentBehaviour != behaviours.ARGUMENT)
                        setActionIdle(1.0f);
                    // The 15 s timeout applies only once the window has started (behaviourTime >
                    // 0), so a partner that is still walking over is not cut off.
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                        setActionIdle(1.0f);
                    break;

                // ALLERGIES is a walk broken by sneezes. Each switch away from WALK goes to IDLE
                // and triggers cg.initSneezeJump().
                case behaviours.ALLERGIES:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // switch position
                    if (timeToNextAnimationChange < Time.time)
                    {
                        // The sneeze pause is shorter than the walking stretch that follows it:
                        // 1–2 s idle, then 1–5 s of WALK.
                        if (currentAnimation == npcAnimations.WALK)
                        {
                            setCurrentAnimation(npcAnimations.IDLE);
                            cg.initSneezeJump();
                            // For example, Random.value 0.5 gives a 1.5 s sneeze pause.
                            timeToNextAnimationChange = Time.time + 1.0f + UnityEngine.Random.value * 1.0f;
                        }
                        else
                        {
                            setCurrentAnimation(npcAnimations.WALK);
                            timeToNextAnimationChange = Time.time + 1.0f + UnityEngine.Random.value * 4.0f;
                        }
                    }

                    // move
                    if (currentAnimation == npcAnimations.WALK)
                        moveNPC(currentDir * npcHeight);

                    // stop?
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // GOTOBANK and GOTOSTORE share one flow. timeToNextAnimationChange doubles as the
                // in-store timer, and 0 means the NPC has not gone in yet.
                case behaviours.GOTOBANK:
                case behaviours.GOTOSTORE:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // walk behind counter
                    if (Vector3.Distance(transform.position, pathTarget) < 2.0f && timeToNextAnimationChange == 0)
                    {
                        // Within 2 units of pathTarget the NPC vanishes to offScreen for 5–15 s;
                        // for example, a draw of 0.3 gives 8 s. Setting the timer to a non-zero
                        // value also stops this entry check from firing again.
                        timeToNextAnimationChange = Time.time + 5.0f + UnityEngine.Random.value * 10.0f;
                        transform.position = offScreen;
                    }

                    // wait in store
                    if (timeToNextAnimationChange != 0)
                    {
                        if (Time.time > timeToNextAnimationChange)
                        {
                            // The NPC reappears 2 units below bankEntryPoint on z for both the
                            // bank and the store. It is turned towards -z with a far larger turn
                            // argument (500) than the walking turns, and moves on to WALKTOPOINT.
                            Vector3 pos = bankEntryPoint;
                            pos.z = pos.z - 2.0f;
                            transform.position = pos;
                            RotateTowards(new Vector3(0, 0, -100), 500.0f);
                            getNextBehaviour(true, behaviours.WALKTOPOINT);
                        }
                    }
                    else
                    {
                        // Walking in is allowed only from storeOpenTime up to, but not including,
                        // storeCloseTime. With values 9 and 17, for example, hour 17 already sends
                        // the NPC idle.
                        if (pbs.hudcontrol.timeofdayhours >= pbs.storeOpenTime && pbs.hudcontrol.timeofdayhours < pbs.storeCloseTime)
                        {
                            moveNPC(currentDir * npcHeight);
                        }
                        else
                            setActionIdle(1.0f);
                    }
                    break;

                // These are timed one-shot actions with no movement here. Each waits for
                // timeToNextBehaviour and then idles for 1 s.
                case behaviours.TAICHI:
                case behaviours.WHISTLING:
                case behaviours.HIPS:
                case behaviours.KICK:
                case behaviours.RUNONSPOT:
                case behaviours.WAVE:
                case behaviours.EATING:
                case behaviours.INTRO:

                    if (Time.time > timeToNextBehaviour)
                        setActionIdle(1.0f);
                    break;

                // stay at home
                case behaviours.ATHOME:

                    // test full inside
                    Vector3 getOut = new Vector3(178.0f, 0.1f, 206.0f);
                    // The NPC stays hidden unless the player is inside an NPC room. After either
                    // of the first two hiding cases the branch carries on, so the leave-home timer
                    // below still runs while the NPC is off screen.
                    if (pbs.isInside && pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.NPC_ROOM)
                        transform.position = offScreen;
                    else if (!pbs.isInside)
                        transform.position = offScreen;
                    // can be here
                    else
                    {
                        if ( pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.NPC_ROOM && playerIsInThisHome)
                        {
                            // In this NPC's own home it stands at the fixed getOut spot facing the
                            // player. The break skips the leave-home timer, so the NPC cannot walk
                            // out while the player is visiting. In someone else's home it is
                            // hidden and likewise stays put.
                            transform.position = getOut;
                            facePlayer();
                            break;
                        }
                        else if (pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.NPC_ROOM && !playerIsInThisHome)
                        {
                            transform.position = offScreen;
                            break;
                        }
                    }

                    // entering?
                    if (pbs.playerEntersHousePhase > 0)
                        break;

                    // next behaviour
                    if (Time.time > timeToNextBehaviour)
                    {
                        // While the player is entering a house (phase > 0) nothing changes. Once
                        // timeToNextBehaviour passes, the NPC appears 6 units north of its plot
                        // bp, or of the player's plot if adopted, faces -z and starts WALKTOPOINT.
                        // The immediate return skips the activity text and the cg sync for this
                        // frame.
                        atHome = false;
                        Vector3 pos = bp.transform.position;
                        if (isAdopted)
                            pos = pbs.tfc.getPlayerBuildingPlot().transform.position;
                        pos.z = pos.z + 6.0f;
                        transform.position = pos;
                        RotateTowards(new Vector3(0, 0, -100), 500.0f);
                        getNextBehaviour(true, behaviours.WALKTOPOINT);
                        return;
                    }

                    // normal update
                    activityText2 = pbs.dialogControl.dt.npcInHome[0];
                    // While staying home, the activity text is always the first npcInHome entry.
                    break;

                // goto home
                case behaviours.CHILDATHOME:

                    // not player
                    if (!pbs.isInside || pbs.isInside && pbs.insideRoomID != 0)
                    {
                        // Whenever the player is outside, or inside a room whose ID is not 0, the
                        // child is hidden. Once currentChildCommandTimer has passed, the child is
                        // given GO_PLAY, set idle for 1 s and placed 8 units north of the player's
                        // plot at its own height.
                        transform.position = offScreen;
                        if (currentChildCommandTimer < Time.time)
                        {
                            currentChildCommand = childCommands.GO_PLAY;
                            this.setActionIdle(1);
                            GameObject plot = pbs.tfc.getPlayerBuildingPlot();
                            Vector3 newPos = plot.transform.position;
                            newPos.y = transform.position.y;
                            newPos.z += 8;
                            transform.position = newPos;
                        }
                    }

                    // player at home
                    else
                    {
                        // With the player at home, the child waits at a fixed spot facing the
                        // player. getOut can be reused as a variable here because all sections of
                        // a C# switch share one scope.
                        getOut = new Vector3(183.5f, 0.1f, 201.0f);
                        transform.position = getOut;
                        facePlayer();
                        // once the player is in the living room the child follows the player inside
                        if (pbs.playerEntersHousePhase == 0 && pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.ROOM)
                        {
                            // Once the house entry sequence has finished (phase 0) and the player
                            // is in ROOM, the child switches straight to FOLLOWPLAYERINSIDE with
                            // nextAction reset to 0.
                            currentBehaviour = behaviours.FOLLOWPLAYERINSIDE;
                            nextAction = 0;
                        }
                    }
                    break;

                // GOHOME walks to pathTarget. The arrival test comes before the move, so on the
                // arrival frame the NPC does not step.
                case behaviours.GOHOME:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // arrived at home
                    if (Vector3.Distance(transform.position, pathTarget) < 2.0f)
                    {
                        // Within 2 units the NPC is hidden and marked atHome. It goes to
                        // CHILDATHOME if adopted and to ATHOME otherwise.
                        transform.position = offScreen;
                        atHome = true;
                        if (isAdopted)
                            getNextBehaviour(true, behaviours.CHILDATHOME);
                        else
                            getNextBehaviour(true, behaviours.ATHOME);
                    }
                    else
                        moveNPC(currentDir * npcHeight);
                    break;

                // SPINAROUND turns by a quarter of cg.spinArmsAngle each frame while that angle
                // drains at 30 per second. Starting at 120, for example, the first frame turns 30
                // degrees, and the spin ends after about 4 s, when the angle drops below 0 and is
                // clamped back to 0.
                case behaviours.SPINAROUND:
                    transform.Rotate(0.0f, cg.spinArmsAngle / 4.0f, 0.0f);
                    cg.spinArmsAngle -= Time.smoothDeltaTime * 30.0f;
                    if (cg.spinArmsAngle < 0)
                    {
                        cg.spinArmsAngle = 0;
                        setActionIdle(followStandAndWaitTime);
                    }
                    break;

                // The timeout check comes before the turn, so the NPC still turns towards +z on
                // its last frame.
                case behaviours.LOOKINGATTHEMOONORSUNSET:
                    if (Time.time > behaviourTime)
                        setActionIdle(followStandAndWaitTime);
                    RotateTowards(new Vector3(0, 0, 100), 5.0f);
                    break;

                // FOLLOWNPC trails pbs.otherCharacters[NPCToFollow] and switches to a 2 s idle as
                // soon as that NPC is at home.
                case behaviours.FOLLOWNPC:

                    // quick exit if other NPC is at home
                    if (pbs.otherCharacters[NPCToFollow].GetComponent<NPCControl>().atHome)
                    {
                        setActionIdle(2.0f);
                        break;
                    }

                    // update destination
                    cc.enabled = true;
                    // The target is refreshed from the followed NPC on every frame, even though
                    // the path itself is only re-searched every few seconds below.
                    positionToFollow = pbs.otherCharacters[NPCToFollow].transform.position;
                    pathTarget = positionToFollow;
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                        setActionIdle(followStandAndWaitTime);

                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    // The run clip uses the smaller run factor, so the same footSpeed plays it
                    // slower than walk. At full height, footSpeed 4 gives walk 1.34 and run 0.6.
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                    // update path finding
                    if (Time.time > timeToNextMove)
                    {
                        // Path replanning is throttled to once every 2 s, or once every 10 s while
                        // within 30 units of bridgePos.
                        timeToNextMove = Time.time + 2.0f;
                        if (Vector3.Distance(bridgePos, transform.position) < 30.0f)
                            timeToNextMove = Time.time + 10.0f;
                        followClosestDistance = 5.0f;
                        followStandAndWaitTime = 2.0f;
                        // Beyond 30 units the NPC runs along a fresh path. Between 5 and 30 it
                        // walks, and the speed is set from distance. When doSearchPath returns
                        // false, the animation and speed stay as they were.
                        if (Vector3.Distance(transform.position, positionToFollow) > 30.0f)
                        {
                            if (doSearchPath(true, true))
                                setCurrentAnimation(npcAnimations.RUN);
                        }
                        else if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, true))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                // The speed grows with distance and is capped at 2. For example, 7
                                // units gives 1 + 1.4 = 2.4, which is clamped to 2.
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }
                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > 5.0f && currentAnimation != npcAnimations.IDLE)
                    {
                        // The NPC moves only while more than 5 units away and not in IDLE. Once it
                        // goes IDLE it stays IDLE until a replan switches it back to WALK or RUN.
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        setCurrentAnimation(npcAnimations.IDLE);
                        // startBehaviourTime latches, so the 10–20 s follow timeout is drawn only
                        // once. The timeout check near the top of this branch then ends the
                        // follow.
                        if (startBehaviourTime == false)
                        {
                            startBehaviourTime = true;
                            behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                        }
                    }
                    break;

                // handle movement
                case behaviours.FOLLOWPLAYER:
                    // FOLLOWPLAYER follows the player, or the adoption woman when this NPC is her
                    // child.
                    cc.enabled = true;

                    // different target
                    if (isAdoptionWomanChild)
                    {                        
                        // The adoption woman is read from pbs on every frame, so the child tracks
                        // her live position.
                        positionToFollow = pbs.adoptionWoman.transform.position;
                    }
                    else
                    {
                        positionToFollow = pbs.player.transform.position;
                    }
                    pathTarget = positionToFollow;

                    // apply
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                    {
                        // Once a started behaviourTime has passed, the follow ends and none of the
                        // movement below runs.
                        setActionIdle(followStandAndWaitTime);
                    }
                    else
                    {
                        currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);

                        // stop it flickering when small
                        footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                        cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                        cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                        // handle in complex cases in tunnels etc.
						
						float runDistance = 30.0f;
                        // Adopted children switch to running at 15 units instead of 30, so they
                        // keep closer to the player.
                        if (isAdopted)
                            runDistance = 15.0f;

                        // Inside buildings this branch stops after updating clip speeds. There is
                        // no path search, no movement and no arrival handling.
                        if (pbs.isInside)
                            break;

                        // update path finding
                        if (Time.time > timeToNextMove)
                        {
                            timeToNextMove = Time.time + 2.0f;
                            if (Vector3.Distance(bridgePos, transform.position) < 30.0f)
                                timeToNextMove = Time.time + 10.0f;
                            // Adopted children stop 6 units from the target and other NPCs 8. The
                            // stop distance is refreshed only on replan frames.
                            if (isAdopted)
                                followClosestDistance = 6.0f;
                            else
                                followClosestDistance = 8.0f;
                            followStandAndWaitTime = 2.0f;
                            if (Vector3.Distance(transform.position, positionToFollow) > runDistance)
                            {
                                if (doSearchPath(true, true))
                                    setCurrentAnimation(npcAnimations.RUN);
                            }
                            else if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                            {
                                // while walking if at a tunnel turn off the motion, at the end turn back on
                                if (doSearchPath(true, true))
                                {
                                    setCurrentAnimation(npcAnimations.WALK);
                                    currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                    if (currentSpeed > 2.0f)
                                        currentSpeed = 2.0f;
                                }
                            }
                        }

                        // move NPC
                        if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLE)
                        {
                            moveNPC(currentDir * npcHeight);
                        }
                        else
                        {
                            // optional extra like dialog at a location
                            OnTargetReached();

                            // OnTargetReached runs on every frame the NPC is in range, before the
                            // IDLE pose is set.
                            setCurrentAnimation(npcAnimations.IDLE);
                            if (startBehaviourTime == false)
                            {
                                startBehaviourTime = true;
                                behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                            }
                        }
                    }
                    break;

                // when digging and planting
                case behaviours.DIGGINGANDPLANTING:
                    // DIGGINGANDPLANTING is a phase machine driven by diggingPhase: 0 follow the
                    // player or pick a spot, 1 walk to it, 2 dig, 3 wait for the dig clip to end,
                    // 4 check seeds, 5 plant. followToDistance is declared here and reused by the
                    // next two cases, which share this switch scope.
                    float followToDistance = 8.0f;
                    activityText2 = "Helping with Farming.";
                    cg.shovel.SetActive(true);

                    // In phase 0 the helper tags along behind the player unless a mayor dig or
                    // plant point is pending.
                    if (diggingPhase == 0)
                    {
                        positionToFollow = pbs.player.transform.position;
                        // An existing hole found near the NPC that is more than 4 units from the
                        // player is preferred. It is marked onlyPlant, so the dig is skipped.
                        // Otherwise an open spot near mayorDigPoint is chosen, but only when a dig
                        // point was given.
                        if (mayorDigPoint != Vector3.zero || mayorPlantPoint != Vector3.zero)
                        {
                            onlyPlant = false;
                            //search for hole 
                            int hole = pbs.findNearestHole(transform.position, 20);
                            if (hole >= 0 && Vector3.Distance(pbs.holes[hole].transform.position, pbs.player.transform.position) > 4)
                            {
                                digPos = pbs.holes[hole].transform.position;
                                positionToFollow = digPos;
                                timeToNextMove = 0;
                                diggingPhase = 1;
                                mayorPlantPoint = Vector3.zero;
                                onlyPlant = true;
                                holePos = hole;
                            }
                            else if (mayorDigPoint != Vector3.zero)
                            {
                                digPos = pbs.findRandomOpenAreaPositionForDig(mayorDigPoint, 10.0f);
                                // Vector3.zero from findRandomOpenAreaPositionForDig means no spot
                                // was found. The branch breaks with mayorDigPoint still set, so
                                // the search repeats next frame.
                                if (digPos == Vector3.zero)
                                    break;
                                // getGridPos snaps the chosen spot onto the grid before it becomes
                                // the dig target.
                                digPos = pbs.getGridPos(digPos);
                                mayorDigPoint = Vector3.zero;
                                diggingPhase = 1;
                                positionToFollow = digPos;
                                timeToNextMove = 0;
                            }
                        }
                    }
                    // Phase 1 keeps the target on digPos and tightens the arrival distance to 1.5
                    // units.
                    if (diggingPhase == 1)
                    {
                        positionToFollow = digPos;
                        followToDistance = 1.5f;
                    }

                    // Phase 2 watches the dig clip. Its frame number is clip time times frame
                    // rate; for example, 0.5 s at 50 fps is frame 25.
                    if (diggingPhase == 2)
                    {
                        RotateTowards(digPos - transform.position, 10.0f);
                        AnimationState anim1 = cg.GetComponent<Animation>()["dig"];
                        float sfxTime = anim1.time * anim1.clip.frameRate;
                        // At frame 25 the hole is created, unless a veg or plant already occupies
                        // the spot or initHole returns -1. Either of those sends the helper back
                        // to phase 0.
                        if (sfxTime >= 25)
                        {
                            if (pbs.farmingControl.vegExistsAt(digPos) || pbs.testAnyPlantAt(digPos))
                            {
                                diggingPhase = 0;
                                break;
                            }
                                
                            holePos = pbs.initHole(digPos, false);
                            if (holePos == -1)
                            {
                                diggingPhase = 0;
                                break;
                            }
                            diggingPhase = 3;
                        }
                        anim1.speed = 1.0f;
                        // A clip that stopped before frame 25 abandons the dig and returns to
                        // phase 0.
                        if (anim1.enabled == false)
                        {
                            diggingPhase = 0;
                            break;
                        }
                    }
                    if (diggingPhase == 3)
                    {
                        // Phase 3 emits one dust particle at the shovel each frame until the dig
                        // clip finishes, then moves to planting.
                        pbs.shovelDust.transform.position = cg.shovelDirt.transform.position;
                        pbs.shovelDust.Emit(1);
                        AnimationState anim1 = cg.GetComponent<Animation>()["dig"];
                        if (anim1.enabled == false)
                        {
                            diggingPhase = 4;
                        }
                    }
                    if (diggingPhase == 4)
                    {
                        // Planting needs at least 3 seeds in the inventory. With fewer, the helper
                        // gives up with a 2 s idle.
                        if (pbs.hudcontrol.findTotalSeedsInInventory() < 3)
                        {
                            diggingPhase = 0;
                            setActionIdle(2.0f);
                            break;
                        }
                        // The PULLWEED clip doubles as the planting motion.
                        setCurrentAnimation(npcAnimations.PULLWEED);
                        diggingPhase = 5;
                    }
                    if (diggingPhase == 5)
                    {
                        AnimationState anim1 = cg.GetComponent<Animation>()["pullweed"];
                        float sfxTime = anim1.time * anim1.clip.frameRate;
                        // Past frame 20, one seed pack is used. A non-negative result is passed to
                        // createVeg at grid cell (digPos.x / 2, digPos.z / 2), truncated; digPos
                        // (37, 0, 20), for example, gives cell (18, 10). The hole is then removed
                        // and both mayor points cleared, which ends the job until a new point is
                        // set.
                        if (sfxTime > 20)
                        {
                            int inventoryObjectNumber = pbs.hudcontrol.useObjectInInventory(HUDControl.UIObjectID.VEGSEEDPACKS);
                            if (inventoryObjectNumber >= 0)
                                pbs.farmingControl.createVeg(inventoryObjectNumber, (int)(digPos.x / 2), (int)(digPos.z / 2), pbs.systemTime, false);
                        
                            pbs.removeHole(holePos);
                            diggingPhase = 0;
                            mayorPlantPoint = Vector3.zero;
                            mayorDigPoint = Vector3.zero;
                            break;
                        }
                    }

                    cc.enabled = true;
                    // From phase 2 on the NPC stands still. Only phases 0 and 1 reach the movement
                    // code below.
                    if (diggingPhase >= 2)
                        break;

                    pathTarget = positionToFollow;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    // Beyond minDist (15) the helper runs. Between followToDistance and 15 it
                    // walks at 1 + distance / 5, capped at 2; for example, 3 units in phase 1
                    // gives 1.6.
                    float minDist = 15.0f;

                    if (Time.time > timeToNextMove)
                    {
                        timeToNextMove = Time.time + 2.0f;
                        if (Vector3.Distance(bridgePos, transform.position) < 30.0f)
                            timeToNextMove = Time.time + 10.0f;

                        // followClosestDistance and followStandAndWaitTime are set for the
                        // behaviours that follow. Arrival in this branch is judged against
                        // followToDistance.
                        if (isAdopted)
                            followClosestDistance = 3.0f;
                        else
                            followClosestDistance = 5.0f;
                        followStandAndWaitTime = 2.0f;
                        if (Vector3.Distance(transform.position, positionToFollow) > minDist)
                        {
                            if (doSearchPath(true, false))
                                setCurrentAnimation(npcAnimations.RUN);
                        }
                        else if (Vector3.Distance(transform.position, positionToFollow) > followToDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, false))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }
                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > followToDistance && currentAnimation != npcAnimations.IDLE)
                    {
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        // optional extra like dialog at a location
                        OnTargetReached();
                        // Arriving in phase 1 with fewer than 2 seeds stops the job. Otherwise the
                        // NPC faces the spot and goes to phase 4 for an existing hole, or to phase
                        // 2 to dig one first.
                        if (diggingPhase == 1)
                        {
                            if (pbs.hudcontrol.findTotalSeedsInInventory() < 2)
                            {
                                diggingPhase = 0;
                                setActionIdle(2.0f);
                                break;
                            }
                            RotateTowards(positionToFollow - transform.position, 10.0f);
                            // onlyPlant was set only when an existing hole was chosen, so the DIG
                            // animation is skipped for those holes.
                            if (onlyPlant)
                                diggingPhase = 4;
                            else
                            {
                                setCurrentAnimation(npcAnimations.DIG);
                                diggingPhase = 2;
                            }
                        }
                        else
                        {
                            // Arriving while merely following the player in phase 0 gives an idle
                            // pose and starts the 10–20 s timeout once.
                            setCurrentAnimation(npcAnimations.IDLE);
                            if (startBehaviourTime == false)
                            {
                                startBehaviourTime = true;
                                behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                            }
                        }
                    }
                    break;

                // filling holes 
                case behaviours.FILLINGHOLES:
                    // FILLINGHOLES uses the same phase pattern. A pending mayorFillPoint sends the
                    // NPC to the nearest hole, which it then fills.
                    followToDistance = 8.0f;
                    cg.shovel.SetActive(true);
                    activityText2 = "Tidying up.";

                    if (diggingPhase == 0)
                    {
                        positionToFollow = pbs.player.transform.position;
                        if (mayorFillPoint != Vector3.zero)
                        {
                            //search for hole 
                            int hole = pbs.findNearestHole(transform.position, 20);
                            // Any hole found is used, with no distance-from-player check. It sets
                            // onlyPlant and clears mayorPlantPoint, as the planting flow does.
                            if (hole >= 0)
                            {
                                digPos = pbs.holes[hole].transform.position;
                                positionToFollow = digPos;
                                timeToNextMove = 0;
                                diggingPhase = 1;
                                mayorPlantPoint = Vector3.zero;
                                onlyPlant = true;
                                holePos = hole;
                            }
                        }
                    }
                    if (diggingPhase == 1)
                    {
                        positionToFollow = digPos;
                        followToDistance = 1.5f;
                    }

                    // Phase 2 plays the fillhole clip with dust. At frame 25 the hole is removed
                    // and phase 3 begins. A clip that ended before then resets the job to phase 0.
                    if (diggingPhase == 2)
                    {
                        RotateTowards(digPos - transform.position, 10.0f);
                        AnimationState anim1 = cg.GetComponent<Animation>()["fillhole"];
                        float sfxTime = anim1.time * anim1.clip.frameRate;
                        pbs.shovelDust.transform.position = cg.shovelDirt.transform.position;
                        pbs.shovelDust.Emit(1);
                        if (sfxTime >= 25)
                        {
                            pbs.removeHole(holePos);
                            diggingPhase = 3;
                        }
                        anim1.speed = 1.0f;
                        if (anim1.enabled == false)
                        {
                            diggingPhase = 0;
                            break;
                        }
                    }
                    // The hole is already gone by now, so phase 3 only keeps the dust going while
                    // it waits.
                    if (diggingPhase == 3)
                    {
                        pbs.shovelDust.transform.position = cg.shovelDirt.transform.position;
                        pbs.shovelDust.Emit(1);
                        // Phase 3 returns to phase 0 and clears mayorFillPoint once the "dig"
                        // animation state reports disabled.
                        AnimationState anim1 = cg.GetComponent<Animation>()["dig"];
                        if (anim1.enabled == false)
                        {
                            diggingPhase = 0;
                            mayorFillPoint = Vector3.zero;
                        }
                    }

                    cc.enabled = true;
                    if (diggingPhase >= 2)
                        break;
                    pathTarget = positionToFollow;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    minDist = 15;

                    if (Time.time > timeToNextMove)
                    {
                        timeToNextMove = Time.time + 2.0f;
                        if (Vector3.Distance(bridgePos, transform.position) < 30.0f)
                            timeToNextMove = Time.time + 10.0f;

                        if (isAdopted)
                            followClosestDistance = 3.0f;
                        else
                            followClosestDistance = 5.0f;
                        followStandAndWaitTime = 2.0f;
                        if (Vector3.Distance(transform.position, positionToFollow) > minDist)
                        {
                            if (doSearchPath(true, false))
                                setCurrentAnimation(npcAnimations.RUN);
                        }
                        else if (Vector3.Distance(transform.position, positionToFollow) > followToDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, false))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }
                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > followToDistance && currentAnimation != npcAnimations.IDLE)
                    {
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        // optional extra like dialog at a location
                        OnTargetReached();
                        // Arriving in phase 1 starts the FILL animation directly. No seed check
                        // applies to filling.
                        if (diggingPhase == 1)
                        {
                            RotateTowards(positionToFollow - transform.position, 10.0f);
                            setCurrentAnimation(npcAnimations.FILL);
                            diggingPhase = 2;
                        }
                        else
                        {
                            setCurrentAnimation(npcAnimations.IDLE);
                            if (startBehaviourTime == false)
                            {
                                startBehaviourTime = true;
                                behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                            }
                        }
                    }
                    break;

                // harvesting 
                case behaviours.HARVESTING:
                    // HARVESTING picks the nearest harvestable veg within 30 of the player when
                    // mayorHarvestPoint is set. holePos then holds that veg's index.
                    followToDistance = 8.0f;
                    activityText2 = "Harvesting.";
                    cg.shovel.SetActive(true);

                    if (diggingPhase == 0)
                    {
                        positionToFollow = pbs.player.transform.position;
                        if (mayorHarvestPoint != Vector3.zero)
                        {
                            //search for harvestable veg
                            int hole = pbs.farmingControl.getNearestHarvestableVeg(positionToFollow, 30);
                            // A negative index means nothing can be harvested. The helper keeps
                            // following the player and searches again next frame.
                            if (hole >= 0)
                            {
                                digPos = pbs.farmingControl.vegObjects[hole].transform.position;
                                positionToFollow = digPos;
                                timeToNextMove = 0;
                                diggingPhase = 1;
                                holePos = hole;
                                Debug.Log("Harvest Obj = " + hole);
                            }
                        }
                    }
                    if (diggingPhase == 1)
                    {
                        positionToFollow = digPos;
                        followToDistance = 1.5f;
                    }

                    // Full pockets cancel the harvest and clear the request. Every exit from
                    // phases 2 and 3 clears mayorHarvestPoint, so one request harvests at most one
                    // veg.
                    if (diggingPhase == 2)
                    {
                        if (pbs.hudcontrol.arePocketsFull())
                        {
                            diggingPhase = 0;
                            mayorHarvestPoint = Vector3.zero;
                            break;
                        }
                        RotateTowards(digPos - transform.position, 10.0f);
                        AnimationState anim1 = cg.GetComponent<Animation>()["pullweed"];
                        float sfxTime = anim1.time * anim1.clip.frameRate;
                        if (sfxTime > 20)
                        {
                            // Past frame 20 of pullweed, the veg's vegID goes into the inventory
                            // as FRUITANDVEG and the veg is removed. The null check means a veg
                            // removed by someone else is not added twice.
                            if (pbs.farmingControl.vegObjects[holePos] != null)
                            {
                                pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FRUITANDVEG, pbs.farmingControl.vegID[holePos], false, 0);
                                pbs.farmingControl.removeVeg(holePos);
                                diggingPhase = 3;
                            }
                        }
                        anim1.speed = 1.0f;
                        if (anim1.enabled == false)
                        {
                            diggingPhase = 0;
                            mayorHarvestPoint = Vector3.zero;
                            break;
                        }
                    }
                    // Phase 3 just waits for the pullweed clip to finish before the job ends.
                    if (diggingPhase == 3)
                    {
                        AnimationState anim1 = cg.GetComponent<Animation>()["pullweed"];
                        if (anim1.enabled == false)
                        {
                            diggingPhase = 0;
                            mayorHarvestPoint = Vector3.zero;
                            break;
                        }
                    }

                    cc.enabled = true;
                    if (diggingPhase >= 2)
                        break;
                    pathTarget = positionToFollow;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    minDist = 15;

                    if (Time.time > timeToNextMove)
                    {
                        timeToNextMove = Time.time + 2.0f;
                        if (Vector3.Distance(bridgePos, transform.position) < 30.0f)
                            timeToNextMove = Time.time + 10.0f;

                        followStandAndWaitTime = 2.0f;
                        if (Vector3.Distance(transform.position, positionToFollow) > minDist)
                        {
                            if (doSearchPath(true, false))
                                setCurrentAnimation(npcAnimations.RUN);
                        }
                        else if (Vector3.Distance(transform.position, positionToFollow) > followToDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, false))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }
                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > followToDistance && currentAnimation != npcAnimations.IDLE)
                    {
                        // The NPC moves when beyond followToDistance and not in IDLE. The arrival
                        // block that follows needs the target within followToDistance, so a
                        // distant NPC in IDLE does nothing until a replan changes its animation.
                        moveNPC(currentDir * npcHeight);
                    }
                    else if (Vector3.Distance(transform.position, positionToFollow) <= followToDistance)
                    {
                        // optional extra like dialog at a location
                        OnTargetReached();
                        if (diggingPhase == 1)
                        {
                            RotateTowards(positionToFollow - transform.position, 10.0f);
                            setCurrentAnimation(npcAnimations.PULLWEED);
                            diggingPhase = 2;
                        }
                        else
                        {
                            setCurrentAnimation(npcAnimations.IDLE);
                            if (startBehaviourTime == false)
                            {
                                startBehaviourTime = true;
                                behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                            }
                        }
                    }
                    break;

                // bug catching
                case behaviours.BUGCATCHING:
                    // BUGCATCHING keeps the net in the child's hand on every frame. It copies the
                    // hold point's position and adds the fixed Euler offset (-10.4, 0, 180) to its
                    // rotation.
                    Vector3 netAngle = new Vector3(-10.4f, 0, 180.0f);
                    cc.enabled = true;
                    cg.childbutterflyNet.transform.position = cg.npcHoldPoint.transform.position;
                    cg.childbutterflyNet.SetActive(true);
                    Quaternion rot = cg.npcHoldPoint.transform.rotation;
                    Vector3 angEuler = rot.eulerAngles;
                    angEuler += netAngle;
                    rot.eulerAngles = angEuler;
                    cg.childbutterflyNet.transform.rotation = rot;

                    // wait a minute
                    if (delayBeforeNextBugHunt > Time.time)
                        break;
                    // Everything below waits until delayBeforeNextBugHunt passes. That deadline is
                    // set 5 s after each swing, whether or not a bug was caught.
                    activityText2 = "Bug hunting.";
                    pathTarget = positionToFollow;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    // Both the sneak and walk clips are scaled with the walk factor.
                    cg.GetComponent<Animation>()["sneakupwithnet"].speed = footSpeed * normalWalkAnimAdjust;
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    minDist = 15;

                    if (Time.time > timeToNextMove)
                    {
                        // If the player has no net, the child returns to FOLLOWPLAYER and hides
                        // its own net.
                        if (pbs.playerHasNet == false)
                        {
                            getNextBehaviour(true, behaviours.FOLLOWPLAYER);
                            cg.childbutterflyNet.SetActive(false);
                            break;
                        }
                        // The target is the nearest bug, jittered by up to ±3 on x and z. It falls
                        // back to the player when the target is zero, more than 50 units from the
                        // NPC, or within 10 units of the player.
                        positionToFollow = pbs.aic.findNearestBug(transform.position);
                        positionToFollow += new Vector3(-3f + UnityEngine.Random.value * 6f, 0, -3f + UnityEngine.Random.value * 6f);
                        if (positionToFollow == Vector3.zero ||
                            Vector3.Distance(positionToFollow, transform.position) > 50.0f ||
                            Vector3.Distance(positionToFollow, pbs.player.transform.position) < 10.0f)
                        {
                            positionToFollow = pbs.player.transform.position;
                        }
                        pathTarget = positionToFollow;
                        timeToNextMove = Time.time + 2.0f;
                        if (Vector3.Distance(bridgePos, transform.position) < 30.0f)
                            timeToNextMove = Time.time + 10.0f;

                        followClosestDistance = 5.0f;
                        followStandAndWaitTime = 2.0f;
                        // Beyond 5 units a new path is sought. Success clears caughtBug and
                        // holdBug, so each approach starts a fresh catch attempt.
                        if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, false))
                            {
                                caughtBug = false;
                                // The child walks only when heading back to the player from more
                                // than 20 away. Everywhere else it sneaks with the net raised.
                                if( positionToFollow == pbs.player.transform.position && Vector3.Distance(transform.position, positionToFollow) > 20.0f)
                                    setCurrentAnimation(npcAnimations.WALK);
                                else
                                    setCurrentAnimation(npcAnimations.SNEAKUPWITHNET);
                               
                                holdBug = 0;
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }

                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLEWITHNET)
                    {
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        // At a bug target the child swings on every frame it is in range. Near the
                        // player it only idles with the net.
                        if (positionToFollow != pbs.player.transform.position)
                        {
                            // optional extra like dialog at a location
                            OnTargetReached();

                            RotateTowards(positionToFollow - transform.position, 10.0f);
                            setCurrentAnimation(npcAnimations.SWINGNET);

                            // read clip to get sound blips and find end.
                            AnimationState anim = cg.GetComponent<Animation>()["swingnet"];
                            // The clip speed is reset to 1 each frame, so the 0.01 freeze below
                            // lasts only while holdBug is still ahead.
                            anim.speed = 1;
                            // A finished swing ends the attempt. The child goes to IDLEWITHNET,
                            // heads back to the player and waits 5 s before the next hunt.
                            if (anim.enabled == false)
                            {
                                setCurrentAnimation(npcAnimations.IDLEWITHNET);
                                positionToFollow = pbs.player.transform.position;
                                delayBeforeNextBugHunt = Time.time + 5.0f;
                                break;
                            }
                            // After a catch, holdBug is 1 s ahead and the swing is frozen at speed
                            // 0.01. Once that second passes, holdBug is still positive, so the
                            // next frame resets it, returns the child to the player and starts the
                            // 5 s delay.
                            float sfxTime = anim.time * anim.clip.frameRate;

                            // ready to trap, do the other bug checks here
                            if (holdBug > Time.time)
                                anim.speed = 0.01f;
                            else if (holdBug > 0.0f)
                            {
                                timeToNextMove = 0;
                                positionToFollow = pbs.player.transform.position;
                                delayBeforeNextBugHunt = Time.time + 5.0f;
                                holdBug = 0;
                            }
                            else if (sfxTime >= 16 && sfxTime < 24 && caughtBug == false && pbs.aic.insectObjects[pbs.aic.nearestBug]!= null && Vector3.Distance(cg.childnetHitPoint.transform.position, pbs.aic.insectObjects[pbs.aic.nearestBug].transform.position) < 1.0f && pbs.hudcontrol.arePocketsFull() == false)
                            {
                                // A catch needs a frame from 16 up to but not including 24 of
                                // swingnet, the net hit point within 1 unit of the nearest bug,
                                // that bug still existing and pockets not full.
                                // pbs.childholdNetCaught gets the same 1 s deadline as holdBug.
                                pbs.childholdNetCaught = Time.time + 1.0f;
                                holdBug = Time.time + 1.0f;
                                caughtBug = true;
                                pbs.aic.catchBug(pbs.aic.nearestBug);
                            }
                        }
                        else
                        {
                            // optional extra like dialog at a location
                            OnTargetReached();

                            // Near the player the child idles with the net, and the 10–20 s
                            // timeout is started once.
                            setCurrentAnimation(npcAnimations.IDLEWITHNET);
                            if (startBehaviourTime == false)
                            {
                                startBehaviourTime = true;
                                behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                            }
                        }
                    }
                    break;

                // find player and hand over gift.
                case behaviours.FIND_PLAYER_GIVE_GIFT:
                    // FIND_PLAYER_GIVE_GIFT walks to the player and opens the gift dialog on
                    // arrival.
                    cc.enabled = true;
                    positionToFollow = pbs.player.transform.position;
                    // The NPC stands idle while speech dialog is on, a cutscene is on or pending,
                    // or the player is entering a house. It resumes once all of these clear.
                    if( pbs.speechDialogOn || pbs.isCutsceneOnOrPending() || pbs.playerEntersHousePhase > 0 )
                    {
                        setCurrentAnimation(npcAnimations.IDLE);
                        break;
                    }

                    // update destination
                    pathTarget = positionToFollow;
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                        setActionIdle(followStandAndWaitTime);

                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    // Beyond minDist2 the NPC runs, 30 units or 15 for adopted children. Closer
                    // than 3 units it counts as arrived.
                    float minDist2 = 30.0f;
                    if (isAdopted)
                        minDist2 = 15.0f;

                    // update path finding
                    if (Time.time > timeToNextMove)
                    {
                        timeToNextMove = Time.time + 2.0f;
                        if (Vector3.Distance(bridgePos, transform.position) < 30.0f)
                            timeToNextMove = Time.time + 10.0f;
                        followClosestDistance = 3.0f;
                        followStandAndWaitTime = 2.0f;
                        if (Vector3.Distance(transform.position, positionToFollow) > minDist2)
                        {
                            if (doSearchPath(true, true))
                                setCurrentAnimation(npcAnimations.RUN);
                        }
                        else if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, true))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }
                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLE)
                    {
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        // optional extra like dialog at a location
                        OnTargetReached();

                        // Arrival switches straight to TALKTOPLAYER, asks dialogControl for the
                        // gift dialog, marks this NPC as npcTarget and starts a 10–20 s
                        // behaviourTime, so the gift dialog is opened only once.
                        setCurrentAnimation(npcAnimations.IDLE);
                        currentBehaviour = behaviours.TALKTOPLAYER;
                        pbs.dialogControl.getNPCGiftDialog(this); 
                        pbs.npcTarget = this.gameObject;
                        startBehaviourTime = true;
                        behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                    }
                    break;

                // FOLLOWPLAYERHOME follows the player to the door and then steps through a
                // scripted entry driven by pbs.playerEntersHousePhase and nextAction.
                case behaviours.FOLLOWPLAYERHOME:
                    cc.enabled = true;
                    positionToFollow = pbs.player.transform.position;
                    pathTarget = positionToFollow;

                    // walked into the room
                    if (pbs.isInside && pbs.playerEntersHousePhase == 0)
                    {
                        // Once the player is inside and the entry has finished, the NPC is placed
                        // 2 units east and 1 unit north of the player, marked at home and switched
                        // to FOLLOWPLAYERINSIDE.
                        setCurrentAnimation(npcAnimations.IDLE);
                        facePlayer();
                        currentBehaviour = behaviours.FOLLOWPLAYERINSIDE;
                        getOut = pbs.player.transform.position;
                        getOut.x = getOut.x + 2.0f;
                        getOut.z = getOut.z + 1.0f;
                        transform.position = getOut;
                        atHome = true;
                        break;
                    }

                    // entered house                    
                    if (pbs.playerEntersHousePhase > 0 && pbs.playerEntersHousePhase < 10)
                    {
                        // During entry phases 1–9 the target is 5 units south of the player.
                        // nextAction 0 means approaching, 1 means waiting at that spot, and 2
                        // means it has run in.
                        Vector3 pos = pbs.player.transform.position;
                        pos.z = pos.z - 5f;
                        positionToFollow = pos;
                        pathTarget = positionToFollow;
                        // From phase 4 on, a companion that has reached the door (nextAction > 0)
                        // is kept hidden.
                        if (pbs.playerEntersHousePhase >= 4 && nextAction > 0)
                        {
                            transform.position = offScreen;
                            break;
                        }
                        if (nextAction == 0)
                        {
                            if (Vector3.Distance(transform.position, pos) < 2.0f)
                                nextAction = 1;
                        }
                        else
                        {
                            // At phase 3 with the door open, the NPC runs towards a point 4 units
                            // north of the player, with the run clip tied to a fixed footSpeed of
                            // 6. The step uses the unnormalised offset, so its size depends on the
                            // distance.
                            if (pbs.playerEntersHousePhase >= 3 && pbs.doorIsOpen)
                            {
                                pos = pbs.player.transform.position;
                                pos.z = pos.z + 4f;
                                targetDirection = pos - transform.position;
                                setCurrentAnimation(npcAnimations.RUN);
                                RotateTowards(targetDirection, 5.0f);

                                // stop it flickering when small
                                footSpeed = 6.0f;
                                cg.GetComponent<Animation>()["run"].speed = footSpeed * normalWalkAnimAdjust;

                                // onwards
                                moveNPC(targetDirection * 1.0f);
                                nextAction = 2;
                                break;
                            }
                            else if (nextAction == 2)
                            {
                                // After running in, the NPC stays hidden while the door is closed
                                // or the phase is below 3.
                                transform.position = offScreen;
                                break;
                            }
                        }
                    }

                    // apply
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                    // handle in complex cases in tunnels etc.
                    float dist6 = 30.0f;
                    // Adopted children switch to running at 15 units instead of 30.
                    if (isAdopted)
                        dist6 = 15.0f;

                    // update path finding
                    if (Time.time > timeToNextMove)
                    {
                        // Replanning here happens every second, with no slowdown near the bridge.
                        // A failed path search sets IDLE instead of keeping the old animation.
                        timeToNextMove = Time.time + 1.0f;
                        // Adopted children, and NPCs with a daily gift pending, close to 2 units.
                        // Others stop at 5.
                        if (isAdopted || dailyGiftPending )
                            followClosestDistance = 2.0f;
                        else
                            followClosestDistance = 5.0f;
                        followStandAndWaitTime = 2.0f;

                        // inside through the door
                        if (Vector3.Distance(transform.position, positionToFollow) > dist6)
                        {
                            if (doSearchPath(true, false))
                                setCurrentAnimation(npcAnimations.RUN);
                            else
                                setCurrentAnimation(npcAnimations.IDLE);
                        }
                        else if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, false))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                            else
                                setCurrentAnimation(npcAnimations.IDLE);
                        }
                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLE)
                    {
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        // optional extra like dialog at a location
                        OnTargetReached();

                        setCurrentAnimation(npcAnimations.IDLE);
                        if (startBehaviourTime == false)
                        {
                            startBehaviourTime = true;
                            behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                        }
                    }
                    break;

                // FOLLOWPLAYERINSIDE keeps the NPC with the player inside, releases adopted
                // children outdoors, and handles the scripted sofa and exit sequences at high
                // entry phases.
                case behaviours.FOLLOWPLAYERINSIDE:
                    cc.enabled = true;
                    positionToFollow = pbs.player.transform.position;
                    pathTarget = positionToFollow;

                    // when outside
                    if (!pbs.isInside && pbs.playerEntersHousePhase == 0 && currentChildCommandTimer < Time.time)
                    {
                        // The release mirrors CHILDATHOME. With the player outside, no entry in
                        // progress and the command timer expired, the child is sent to play 8
                        // units north of the player's plot.
                        currentChildCommand = childCommands.GO_PLAY;
                        this.setActionIdle(1);
                        GameObject plot = pbs.tfc.getPlayerBuildingPlot();
                        Vector3 newPos = plot.transform.position;
                        newPos.y = transform.position.y;
                        newPos.z += 8;
                        transform.position = newPos;
                    }
                    else
                    {
                        // when adopted and sent inside
                        if (isAdopted && currentChildCommand == childCommands.GO_INSIDE)
                        {
                            // An adopted child sent inside returns to CHILDATHOME as soon as the
                            // player is in a room other than ROOM. In ROOM it falls through to the
                            // wall clamp and follow code below.
                            if (pbs.isInside && pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.ROOM)
                            {
                                currentBehaviour = behaviours.CHILDATHOME;
                                break;
                            }
                        }
                        else
                        {
                            // arrive outside
                            if (!pbs.isInside && pbs.playerEntersHousePhase >= 17)
                            {
                                // At phase 17 or later with the player outside, the NPC is placed
                                // 2 units east and 3 south of the player, marked as no longer home
                                // and idled for 2 s.
                                Vector3 pos1 = positionToFollow;
                                pos1.z = pos1.z - 3;
                                pos1.x = pos1.x + 2;
                                transform.position = pos1;
                                atHome = false;
                                setActionIdle(2);
                                break;
                            }

                            // arrive inside
                            if (pbs.isInside && pbs.playerEntersHousePhase >= 17)
                            {
                                // At phase 17 or later inside, the NPC is snapped 2 units east of
                                // the player in an idle pose. It then falls through to the clamp
                                // and follow code.
                                Vector3 pos1 = positionToFollow;
                                pos1.x = pos1.x + 2;
                                transform.position = pos1;
                                setCurrentAnimation(npcAnimations.IDLE);
                            }
                            else if (pbs.isInside && pbs.playerEntersHousePhase >= 12)
                            {
                                // if moving ont the sofa
                                Vector3 pos1 = pbs.player.transform.position;
                                // In phases 12–16 inside, the NPC first heads for the sofa start
                                // point (roomStartPosX, 0, roomStartPosZ + 2). Within 1 unit of
                                // it, nextAction becomes 1 and the goal becomes a point 4 units
                                // south of the player.
                                if (nextAction == 0)
                                {
                                    pos1 = new Vector3(pbs.roomStartPosX, 0.0f, pbs.roomStartPosZ + 2f);
                                    if (Vector3.Distance(transform.position, pos1) < 1f)
                                        nextAction = 1;
                                }
                                else
                                    pos1.z = pos1.z - 4f;
                                // This path ignores CalculateVelocity and path finding. It steers
                                // straight at the goal.
                                targetDirection = pos1 - transform.position;

                                // move to the location
                                setCurrentAnimation(npcAnimations.WALK);

                                RotateTowards(targetDirection, 5.0f);

                                // stop it flickering when small
                                footSpeed = 3.0f;
                                cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                                // The direction is normalised, so each frame's step has a fixed
                                // length of 3 whatever the distance.
                                targetDirection = targetDirection.normalized;
                                moveNPC(targetDirection * 3.0f);
                                break;
                            }
                        }

                        // stop going through walls.
                        Vector3 pos2 = transform.position;
                        // Room bounds: z is never below 202. In the three museum rooms, any z
                        // under 230 becomes 231 with x placed 2 units east of the player. Each
                        // clamp counts as reaching the target.
                        if (pos2.z < 202f)
                        {
                            pos2.z = 202f;
                            OnTargetReached();
                        }
                        // Museum rooms push the NPC further in than the plain wall limit does.
                        if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_BUGS || 
                            pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_PLANTS ||
                            pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_MINERALS)
                        {
                            if (pos2.z < 230f)
                            {
                                pos2.z = 231f;
                                pos2.x = pbs.player.transform.position.x + 2f;
                                OnTargetReached();
                            }
                        }
                        transform.position = pos2;

                        // apply
                        currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);

                        // stop it flickering when small
                        footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                        cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                        cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                        // handle in complex cases in tunnels etc.
                        dist6 = 15.0f;
                        // nextAction is cleared on every normal follow frame, so the sofa walk
                        // always starts from its first waypoint.
                        nextAction = 0;

                        // update path finding
                        if (Time.time > timeToNextMove)
                        {
                            // Replanning runs every second, and running starts beyond 15 units.
                            // The stop distance is 2 for adopted or gift-pending NPCs and 5
                            // otherwise.
                            timeToNextMove = Time.time + 1.0f;
                            if (isAdopted || dailyGiftPending)
                                followClosestDistance = 2.0f;
                            else
                                followClosestDistance = 5.0f;
                            followStandAndWaitTime = 2.0f;

                            // inside through the door
                            if (Vector3.Distance(transform.position, positionToFollow) > dist6)
                            {
                                if (doSearchPath(true, false))
                                    setCurrentAnimation(npcAnimations.RUN);
                                else
                                    setCurrentAnimation(npcAnimations.IDLE);
                            }
                            else if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                            {
                                // while walking if at a tunnel turn off the motion, at the end turn back on
                                if (doSearchPath(true, false))
                                {
                                    setCurrentAnimation(npcAnimations.WALK);
                                    currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                    if (currentSpeed > 2.0f)
                                        currentSpeed = 2.0f;
                                }
                                else
                                    setCurrentAnimation(npcAnimations.IDLE);
                            }
                        }

                        // move NPC
                        if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLE)
                        {
                            moveNPC(currentDir * npcHeight);
                        }
                        else
                        {
                            // optional extra like dialog at a location
                            OnTargetReached();

                            setCurrentAnimation(npcAnimations.IDLE);
                            if (startBehaviourTime == false)
                            {
                                startBehaviourTime = true;
                                behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                            }
                            // The idle NPC keeps facing the player each frame once in range.
                            facePlayer();
                        }
                    }
                    break;

                // exit house
                case behaviours.EXITHOUSE:
                    // EXITHOUSE moves half of targetDirection each frame until within 1 unit of
                    // exitTarget, then idles for 2 s. targetDirection is not recomputed in this
                    // branch.
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = 3.0f;
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // The 1 unit tolerance is the only stop condition. There is no timeout here.
                    if (Vector3.Distance(transform.position, exitTarget) > 1.0f)
                    {
                        moveNPC(targetDirection / 2.0f);
                    }
                    else
                        setActionIdle(2.0f);
                    break;

                // GOOUTSIDE has two stages chosen by nextAction. First it walks a path until
                // within 2 units of pathTarget or targetReached() is true. Then it moves straight
                // at exitTarget.
                case behaviours.GOOUTSIDE:

                    // walk to the exit
                    if (nextAction == 0)
                    {
                        currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);
                        footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                        cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                        moveNPC(currentDir * npcHeight);

                        if (Vector3.Distance(transform.position, pathTarget) < 2.0f || targetReached())
                        {
                            // targetDirection is set once, to the full offset to exitTarget, and
                            // moveNPC uses that fixed vector on every later frame.
                            nextAction = 1;
                            targetDirection = exitTarget - transform.position;
                            Debug.Log("nextaction = 1");
                        }
                    }
                    else
                    {
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);

                        // stop it flickering when small
                        footSpeed = 3.0f;
                        cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                        if (Vector3.Distance(transform.position, exitTarget) > 1.0f)
                        {
                            moveNPC(targetDirection);
                        }
                        else
                        {
                            atHome = false;
                            Vector3 pos1;

                            // Past the exit, the NPC is placed 2 units south of the player's plot,
                            // or of a fixed fallback point when there is no plot, and idled for 1
                            // s.
                            if (pbs.tfc.getPlayerBuildingPlot() == null)
                                pos1 = new Vector3(0.0f, 0.2f, -56f);
                            else
                                pos1 = pbs.tfc.getPlayerBuildingPlot().transform.position;
                            pos1.z = pos1.z - 2.0f;
                            transform.position = pos1;
                            setActionIdle(1.0f);

                            // return to close
                            if (isAdopted)
                            {
                                // Adopted children leave the house with the STAY_CLOSE command.
                                currentChildCommand = childCommands.STAY_CLOSE;
                            }
                        }
                    }
                    break;

                // REQUESTFEATURE walks to the player and stands still during speech or cutscenes.
                // On arrival it switches to TALKTOPLAYER and makes itself pbs.npcTarget.
                case behaviours.REQUESTFEATURE:

                    // handle movement
                    cc.enabled = true;
                    positionToFollow = pbs.player.transform.position;
                    pathTarget = positionToFollow;

                    // apply
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                    // handle in complex cases in tunnels etc.
                    float dist7 = 30.0f;

                    // stop walking
                    if (pbs.speechDialogOn || pbs.cutsceneOn)
                    {
                        setCurrentAnimation(npcAnimations.IDLE);
                        break;
                    }

                    // update path finding
                    if (Time.time > timeToNextMove)
                    {
                        timeToNextMove = Time.time + 1.0f;
                        followClosestDistance = 3.0f;
                        followStandAndWaitTime = 2.0f;

                        // inside through the door
                        if (Vector3.Distance(transform.position, positionToFollow) > dist7)
                        {
                            if (doSearchPath(true, true))
                                setCurrentAnimation(npcAnimations.RUN);
                        }
                        else if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                        {
                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            if (doSearchPath(true, true))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }
                    }

                    // move NPC
                    if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLE)
                    {
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        // optional extra like dialog at a location
                        OnTargetReached();

                        setCurrentAnimation(npcAnimations.IDLE);
                        currentBehaviour = behaviours.TALKTOPLAYER;
                        // Only a featureRequest of -1 is turned into 1. Any existing request value
                        // is kept.
                        if (featureRequest == -1)
                            featureRequest = 1;
                        pbs.npcTarget = this.gameObject;
                    }
                    break;

                // Both learning states walk to the player. While uiIsActive3 is true there is no
                // movement and no arrival. Arrival sets childNeedsToLearn to 1 for
                // CHILDNEEDSTOLEARN and 2 for CHILDHASLEARNT, then starts talking.
                case behaviours.CHILDNEEDSTOLEARN:
                case behaviours.CHILDHASLEARNT:

                    // handle movement
                    cc.enabled = true;
                    positionToFollow = pbs.player.transform.position;
                    pathTarget = positionToFollow;

                    // apply
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // stop walking
                    if (pbs.speechDialogOn || pbs.cutsceneOn)
                    {
                        setCurrentAnimation(npcAnimations.IDLE);
                        break;
                    }

                    // update path finding
                    if (Time.time > timeToNextMove)
                    {
                        timeToNextMove = Time.time + 1.0f;
                        followClosestDistance = 3.0f;
                        followStandAndWaitTime = 2.0f;

                        // inside through the door
                        if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                        {
                            if (doSearchPath(true, true))
                            {
                                setCurrentAnimation(npcAnimations.WALK);
                                currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                if (currentSpeed > 2.0f)
                                    currentSpeed = 2.0f;
                            }
                        }
                    }

                    // move NPC
                    if (pbs.hudcontrol.uiIsActive3())
                        break;
                    // With no RUN option here, the NPC only walks and switches to talking within 3
                    // units.
                    if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLE)
                    {
                        moveNPC(currentDir * npcHeight);
                    }
                    else
                    {
                        // quiz time
                        if (currentBehaviour == behaviours.CHILDNEEDSTOLEARN)
                            childNeedsToLearn = 1;
                        else
                            childNeedsToLearn = 2;

                        // optional extra like dialog at a location
                        OnTargetReached();
                        setCurrentAnimation(npcAnimations.IDLE);
                        currentBehaviour = behaviours.TALKTOPLAYER;
                        pbs.npcTarget = this.gameObject;
                    }
                    break;

                case behaviours.EXAMINEBUG:
                case behaviours.CHASINGBUG:
                    cc.enabled = true;
                    // EXAMINEBUG and CHASINGBUG follow insect bugToExamine at the NPC's own
                    // height. If that insect is gone, the NPC idles.
                    if (pbs.aic.insectObjects[bugToExamine] == null)
                    {
                        setActionIdle(followStandAndWaitTime);
                    }
                    else
                    {
                        positionToFollow = pbs.aic.insectObjects[bugToExamine].transform.position;
                        positionToFollow.y = transform.position.y;
                        pathTarget = positionToFollow;

                        // stopchasing
                        if (behaviourTime > 0 && Time.time > behaviourTime)
                        {
                            setActionIdle(followStandAndWaitTime);
                        }
                        else
                        {
                            // handle movement
                            currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                            if (targetDirection != Vector3.zero)
                                RotateTowards(targetDirection, 5.0f);

                            // stop it flickering when small
                            footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                            cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                            cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                            // handle in complex cases in tunnels etc.
                            dist7 = 30.0f;
                            if (isAdopted)
                                dist7 = 15.0f;

                            // update path finding
                            if (Time.time > timeToNextMove)
                            {
                                timeToNextMove = Time.time + 1.0f;
                                if (isAdopted)
                                    followClosestDistance = 3.0f;
                                else
                                    followClosestDistance = 5.0f;
                                followStandAndWaitTime = 2.0f;

                                // inside through the door
                                if (Vector3.Distance(transform.position, positionToFollow) > dist7)
                                {
                                    // Running after a distant bug straightens the body (actionMod
                                    // NONE, bendAngle 0) and shows the chasing text.
                                    if (doSearchPath(false, true))
                                    {
                                        setCurrentAnimation(npcAnimations.RUN);
                                        cg.actionMod = CharacterGeneration.actionMods.NONE;
                                        cg.bendAngle = 0;
                                        activityText2 = pbs.dialogControl.dt.chasingBugText[0];
                                    }
                                }
                                else if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                                {
                                    // while walking if at a tunnel turn off the motion, at the end turn back on
                                    if (doSearchPath(false, true))
                                    {
                                        setCurrentAnimation(npcAnimations.WALK);
                                        // A walking NPC more than 6 units beyond its stop distance
                                        // also straightens up and shows the chasing text.
                                        if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance + 6.0f)
                                        {
                                            cg.actionMod = CharacterGeneration.actionMods.NONE;
                                            cg.bendAngle = 0;
                                            activityText2 = pbs.dialogControl.dt.chasingBugText[0];
                                        }
                                        currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                        if (currentSpeed > 2.0f)
                                            currentSpeed = 2.0f;
                                    }
                                }
                            }

                            // move NPC
                            if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance && currentAnimation != npcAnimations.IDLE)
                            {
                                moveNPC(currentDir * npcHeight);
                            }
                            else
                            {
                                setCurrentAnimation(npcAnimations.IDLE);
                                if (startBehaviourTime == false)
                                {
                                    startBehaviourTime = true;
                                    behaviourTime = Time.time + 10.0f + UnityEngine.Random.value * 10.0f;
                                }
                                // In range, the NPC bends over 30 degrees and starts the 10–20 s
                                // timeout once. The text is updated only when doSearchPath
                                // succeeds.
                                cg.actionMod = CharacterGeneration.actionMods.BENDOVER;
                                cg.bendAngle = 30;

                                if (!doSearchPath(false, true))
                                    break;
                                // The text is picked by the critter name: beetles get their own
                                // text, butterflies get one only within 25 units of the botanical
                                // garden position, and everything else gets the general bug text.
                                if (pbs.aic.getCritterNameFromIndex(bugToExamine).Contains("Beetle"))
                                    activityText2 = pbs.dialogControl.dt.followingBeetleText[0];
                                else if (pbs.aic.getCritterNameFromIndex(bugToExamine).Contains("Butterfly") &&
                                    Vector3.Distance(pbs.generatedTown.botGardenPos, transform.position) < 25f)
                                    activityText2 = pbs.dialogControl.dt.watchingButterfliesText[0];
                                else
                                    activityText2 = pbs.dialogControl.dt.lookingAtBugText[0];
                            }
                        }
                    }
                    break;

                case behaviours.TOUCHBUGTHENRUN:
                    // TOUCHBUGTHENRUN approaches faster (currentSpeed 2.5) and gets closer (2
                    // units) than the examine behaviours.
                    currentSpeed = 2.5f;
                    cc.enabled = true;
                    followClosestDistance = 2.0f;

                    if (pbs.aic.insectObjects[bugToExamine] == null)
                    {
                        setActionIdle(followStandAndWaitTime);
                    }
                    else
                    {
                        positionToFollow = pbs.aic.insectObjects[bugToExamine].transform.position;
                        positionToFollow.y = transform.position.y;
                        pathTarget = positionToFollow;

                        // stopchasing
                        if (behaviourTime > 0 && Time.time > behaviourTime)
                        {
                            cg.actionMod = CharacterGeneration.actionMods.NONE;
                            // After the 2 s touch, the pose is cleared and the NPC switches to
                            // RUNAWAYFROMBUG.
                            getNextBehaviour(true, behaviours.RUNAWAYFROMBUG);
                        }
                        else
                        {
                            // handle movement
                            if (!startBehaviourTime)
                            {
                                // Velocity, clip speed and replanning update only until the touch
                                // starts. After that startBehaviourTime holds currentDir where it
                                // was.
                                currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                                if (targetDirection != Vector3.zero)
                                    RotateTowards(targetDirection, 5.0f);

                                // stop it flickering when small
                                footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                                cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                                cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                            }

                            // handle in complex cases in tunnels etc.
                            dist7 = 15.0f;

                            // update path finding
                            if (Time.time > timeToNextMove && !startBehaviourTime)
                            {
                                timeToNextMove = Time.time + 1.0f;
                                if (isAdopted)
                                    followClosestDistance = 3.0f;
                                else
                                    followClosestDistance = 5.0f;
                                followStandAndWaitTime = 2.0f;

                                // inside through the door
                                if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance)
                                {
                                    // while walking if at a tunnel turn off the motion, at the end turn back on
                                    if (doSearchPath(false, true))
                                    {
                                        setCurrentAnimation(npcAnimations.RUN);
                                        if (Vector3.Distance(transform.position, positionToFollow) > followClosestDistance + 6.0f)
                                        {
                                            cg.actionMod = CharacterGeneration.actionMods.NONE;
                                            cg.bendAngle = 0;
                                            activityText2 = pbs.dialogControl.dt.chasingBugText[0];
                                        }
                                        currentSpeed = 1.0f + Vector3.Distance(transform.position, positionToFollow) / 5.0f;
                                        if (currentSpeed > 2.0f)
                                            currentSpeed = 2.0f;
                                    }
                                }
                            }

                            // move NPC
                            if (Vector3.Distance(transform.position, positionToFollow) > 2.0f && currentAnimation != npcAnimations.IDLE)
                            {
                                // The NPC moves only while beyond 2 units and not in IDLE, and
                                // stays upright while moving.
                                cg.actionMod = CharacterGeneration.actionMods.NONE;
                                moveNPC(currentDir * npcHeight);
                            }
                            else
                            {
                                // The first in-range frame starts the 2 s touch timer and the idle
                                // pose.
                                if (!startBehaviourTime)
                                {
                                    startBehaviourTime = true;
                                    behaviourTime = Time.time + 2.0f;
                                    setCurrentAnimation(npcAnimations.IDLE);
                                }
                                cg.actionMod = CharacterGeneration.actionMods.BENDOVERANDTOUCH;
                                if (currentBehaviour == behaviours.TOUCHBUGTHENRUN)
                                {
                                    // Bend angle by critter height: above 2 it leaves bendAngle
                                    // unchanged, below 0.5 it bends 90 degrees, and in between 70.
                                    if (pbs.aic.getCritterHeight(bugToExamine) > 2f)
                                    {
                                        // cover head, get beetle handler
                                    }
                                    else if (pbs.aic.getCritterHeight(bugToExamine) < 0.5f)
                                        cg.bendAngle = 90;
                                    else
                                        cg.bendAngle = 70;
                                }
                                else
                                    cg.bendAngle = 30;
                                RotateTowards(positionToFollow - transform.position, 5.0f);

                                if (pbs.aic.getCritterNameFromIndex(bugToExamine).Contains("Beetle"))
                                    activityText2 = pbs.dialogControl.dt.followingBeetleText[0];
                                else if (pbs.aic.getCritterNameFromIndex(bugToExamine).Contains("Butterfly") &&
                                         Vector3.Distance(pbs.generatedTown.botGardenPos, transform.position) < 25f)
                                    activityText2 = pbs.dialogControl.dt.watchingButterfliesText[0];
                                else
                                    activityText2 = pbs.dialogControl.dt.lookingAtBugText[0];
                            }
                        }
                    }
                    break;

                // assign a random position and walk there
                case behaviours.FINDSOMESPACE:
                    // FINDSOMESPACE walks to pathTarget and idles once within 3 units. It never
                    // replans inside this branch.
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    if (Vector3.Distance(transform.position, pathTarget) < 3.0f)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // assign a random position and walk there
                case behaviours.WALKTOPOINT:
                    // WALKTOPOINT moves every frame and idles once within followClosestDistance,
                    // logging the arrival.
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                    {
                        setActionIdle(followStandAndWaitTime);
                        Debug.Log("Reached target point for walk to point");
                    }
                    break;

                case behaviours.PICKWEEDS:
                    cc.enabled = true;
                    // Only adopted children show the weeding text.
                    if (isAdopted)
                    {
                        activityText2 = "Weeding.";
                    }
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // object deleted
                    if (pbs.plantControl.plantObject[objectToInteractWith] == null)
                    {
                        setActionIdle(1);
                        break;
                    }

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // actionComplete means pulling has started. Past frame 20 the plant object is
                    // destroyed, and on the next frame the null check at the top of this branch
                    // ends the behaviour with setActionIdle(1).
                    if(actionComplete)
                    {
                        AnimationState anim1 = cg.GetComponent<Animation>()["pullweed"];
                        float sfxTime = anim1.time * anim1.clip.frameRate;
                        if (sfxTime > 20)
                        {
                            // Adopted children clear mayorWeedingPoint, so each mayor request
                            // removes one weed.
                            if (pbs.plantControl.plantObject[objectToInteractWith] != null)
                            {
                                if (isAdopted)
                                {
                                    mayorWeedingPoint = Vector3.zero;
                                }
                                Destroy(pbs.plantControl.plantObject[objectToInteractWith]);
                            }
                        }

                        // stop
                        if (timeToNextAnimationChange < Time.time)
                            setActionIdle(1);
                    }
                    else
                    {
                        // ready for action?
                        if (Vector3.Distance(transform.position, pathTarget) < 2.0f)
                        {
                            setCurrentAnimation(npcAnimations.PULLWEED);
                            actionComplete = true;
                            // The 2 s cap ends the pull even if the plant is never destroyed.
                            timeToNextAnimationChange = Time.time + 2.0f;
                        }
                        else
                            moveNPC(currentDir * npcHeight);
                    }                        
                    break;

                // collecting garbage
                case behaviours.COLLECTGARBAGE:
                    // COLLECTGARBAGE walks to the garbage item objectToInteractWith, then plays
                    // the pull clip to remove it.
                    cc.enabled = true;
                    activityText2 = "Tidying up." ;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // object deleted
                    if (pbs.playerGarbageNumberSelected == objectToInteractWith ||
                        (objectToInteractWith >= 0 && objectToInteractWith < pbs.garbageControl.totalGarbage && pbs.garbageControl.garbageObjects[objectToInteractWith] == null))
                    {
                        // The task is dropped if the player has selected the same item, or if the
                        // index is in range and the slot is already empty.
                        setActionIdle(1);
                        break;
                    }

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    if (actionComplete)
                    {
                        AnimationState anim1 = cg.GetComponent<Animation>()["pullweed"];
                        float sfxTime = anim1.time * anim1.clip.frameRate;
                        // Removal needs frame 20 or later and a mayorGarbagePoint that is still
                        // set. Adopted children clear that point, so they remove one item per
                        // request.
                        if (sfxTime > 20 && mayorGarbagePoint != Vector3.zero )
                        {
                            if (isAdopted)
                            {
                                mayorGarbagePoint = Vector3.zero;
                            }
                            // isNotGarbage being true is what triggers reduceSwarmTotal.
                            if (pbs.garbageControl.isNotGarbage(objectToInteractWith))
                                pbs.reduceSwarmTotal();

                            pbs.garbageControl.removeGarbage(objectToInteractWith);
                            timeToNextAnimationChange = Time.time + 1.0f;
                        }
                        // The behaviour ends when the pull clip stops, not on a timer.
                        if (anim1.enabled == false)
                            setActionIdle(1);
                    }
                    else
                    {
                        // ready for action?
                        if (Vector3.Distance(transform.position, pathTarget) < 2.0f)
                        {
                            setCurrentAnimation(npcAnimations.PULLWEED);
                            actionComplete = true;
                            timeToNextAnimationChange = Time.time + 2.0f;
                        }
                        else
                            moveNPC(currentDir * npcHeight);
                    }
                    break;

                // gathering food
                case behaviours.GATHERFOOD:

                    // handle movement
                    cc.enabled = true;
                    // GATHERFOOD walks to veg objectToInteractWith and eats it.
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // object deleted
                    if (objectToInteractWith >= 0 && objectToInteractWith < pbs.farmingControl.vegObjects.Length && pbs.farmingControl.vegObjects[objectToInteractWith] == null)
                    {
                        setActionIdle(1);
                        break;
                    }
                    // An index outside vegObjects, or an empty slot, drops the task with a 1 s
                    // idle before anything indexes the array.
                    if (objectToInteractWith < 0 || objectToInteractWith >= pbs.farmingControl.vegObjects.Length)
                    {
                        setActionIdle(1);
                        break;
                    }
                    if (pbs.farmingControl.vegObjects[objectToInteractWith] == null)
                    {
                        setActionIdle(1);
                        break;
                    }

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    if (actionComplete)
                    {
                        AnimationState anim1 = cg.GetComponent<Animation>()["pullweed"];
                        float sfxTime = anim1.time * anim1.clip.frameRate;
                        // Past frame 20 with the veg still present, the veg is removed, hit points
                        // go up by 1 and the NPC moves to EATING.
                        if (sfxTime > 20 && pbs.farmingControl.vegObjects[objectToInteractWith] != null)
                        {
                            pbs.farmingControl.removeVeg(objectToInteractWith);
                            changeHitPoints(1);
                            getNextBehaviour(true, behaviours.EATING);
                        }

                        // stop
                        if (timeToNextAnimationChange < Time.time)
                            setActionIdle(1);
                    }
                    else
                    {
                        // ready for action?
                        if (Vector3.Distance(transform.position, pathTarget) < 2.0f)
                        {
                            setCurrentAnimation(npcAnimations.PULLWEED);
                            actionComplete = true;
                            timeToNextAnimationChange = Time.time + 2.0f;
                        }
                        else
                            moveNPC(currentDir * npcHeight);
                    }
                    break;

                // used by sick or hungry
                case behaviours.FEELINGLONELY:
                // FEELINGLONELY and FEELINGHUNGRY2 move at half the normal speed and alternate
                // between wandering and standing.
                case behaviours.FEELINGHUNGRY2:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff) * 0.5f;
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // wander / idle
                    if (Time.time > timeToNextAnimationChange)
                    {
                        // The next switch is 2 s plus a whole number of seconds from 0 to 5; for
                        // example, Random.value 0.7 gives 2 + 3 = 5 s.
                        timeToNextAnimationChange = Time.time + 2.0f + (int)(UnityEngine.Random.value * 5.0f);
                        if (currentAnimation == npcAnimations.WALK)
                        {
                            setCurrentAnimation(npcAnimations.IDLE);
                        }
                        else
                        {
                            setCurrentAnimation(npcAnimations.WALK);
                            // Each new wandering stretch gets a fresh random walk point, with
                            // false as the argument, and a new path.
                            int[] data = pbs.getRandomWalkToPosition(false);
                            positionToFollow = new Vector3(data[0], transform.position.y, data[1]);
                            pathTarget = positionToFollow;
                            doSearchPath(false, true);
                        }
                    }

                    // move
                    if (currentAnimation == npcAnimations.WALK)
                    {
                        moveNPC(currentDir * npcHeight);
                        // The NPC looks down while walking and up while standing.
                        cg.actionMod = CharacterGeneration.actionMods.LOOKDOWN;
                    }
                    else
                        cg.actionMod = CharacterGeneration.actionMods.LOOKUP;

                    // stop
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance || Time.time > behaviourTime)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // ADMIRINGTREES first walks to pathTarget and then wanders around
                // wanderCenterPoint.
                case behaviours.ADMIRINGTREES:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // look at trees once moved to forest
                    if (Vector3.Distance(transform.position, wanderCenterPoint) < 30f)
                    {
                        // Within 30 units of the centre the NPC slows to half speed, looks up and
                        // shows the tree text.
                        currentDir *= 0.5f;
                        cg.actionMod = CharacterGeneration.actionMods.LOOKUP;
                        activityText2 = pbs.dialogControl.dt.admiringTreesText[0];

                        // set behaviour
                        if (behaviourTime == 0)
                        {
                            // The 5–15 s stay is drawn once, on the first frame near the centre.
                            behaviourTime = Time.time + 5.0f + UnityEngine.Random.value * 10.0f;
                        }
                    }
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                    {
                        // set new target point
                        positionToFollow = wanderCenterPoint;
                        // The next target lies in a 60 by 60 square around the centre. For
                        // example, draws of 0.25 and 0.9 give (cx - 15, cz + 24).
                        positionToFollow.x = positionToFollow.x - 30f + UnityEngine.Random.value * 60.0f;
                        positionToFollow.z = positionToFollow.z - 30f + UnityEngine.Random.value * 60.0f;
                        pathTarget = positionToFollow;
                        doSearchPath(false, true);
                        // The stay is checked only when a target is reached, so the NPC always
                        // finishes its current leg before idling.
                        if (behaviourTime > 0 && Time.time > behaviourTime)
                        {
                            setActionIdle(1.0f);
                        }
                    }
                    break;

                // ADMIRINGGRASS works like ADMIRINGTREES, but the NPC looks down and shows the
                // grass text.
                case behaviours.ADMIRINGGRASS:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // look at grass once moved to the area
                    if (Vector3.Distance(transform.position, wanderCenterPoint) < 30f)
                    {
                        // Half speed applies only near the centre, so the walk there runs at full
                        // pace.
                        currentDir *= 0.5f;
                        cg.actionMod = CharacterGeneration.actionMods.LOOKDOWN;
                        activityText2 = pbs.dialogControl.dt.admiringGrassText[0];

                        // set behaviour
                        if (behaviourTime == 0)
                        {
                            behaviourTime = Time.time + 5.0f + UnityEngine.Random.value * 10.0f;
                        }
                    }
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                    {
                        // set new target point
                        positionToFollow = wanderCenterPoint;
                        positionToFollow.x = positionToFollow.x - 30f + UnityEngine.Random.value * 60.0f;
                        positionToFollow.z = positionToFollow.z - 30f + UnityEngine.Random.value * 60.0f;
                        pathTarget = positionToFollow;
                        doSearchPath(false, true);
                        if (behaviourTime > 0 && Time.time > behaviourTime)
                        {
                            setActionIdle(1.0f);
                        }
                    }
                    break;

                // EXPLORING follows a waypoint list, with jogPoint as the index. The list depends
                // on whether the bridge is fixed.
                case behaviours.EXPLORING:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // look around once past the first waypoint
                    if (jogPoint > 0)
                    {
                        currentDir *= 0.5f;
                        if( timeToNextAnimationChange < Time.time )
                        {
                            // The two checks draw separate random numbers. That gives LOOKUP 30%,
                            // LOOKDOWN 0.7 * 0.6 = 42% and NONE 28%, re-rolled every 2 s.
                            if (UnityEngine.Random.value < 0.3f)
                                cg.actionMod = CharacterGeneration.actionMods.LOOKUP;
                            else if (UnityEngine.Random.value < 0.6f)
                                cg.actionMod = CharacterGeneration.actionMods.LOOKDOWN;
                            else
                                cg.actionMod = CharacterGeneration.actionMods.NONE;
                            timeToNextAnimationChange = Time.time + 2.0f;
                        }
                        activityText2 = pbs.dialogControl.dt.exploringText[0];
                    }
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    // The list is picked on every frame, so fixing the bridge mid-walk switches
                    // the NPC to the second list at the same index.
                    Vector3[] points = outerTownExplorePoints1;
                    if (pbs.bridgeIsFixed)
                        points = outerTownExplorePoints2;
                    // Reaching the current waypoint advances jogPoint. The final index check keeps
                    // jogPoint from reading past the end of the array.
                    if (Vector3.Distance(transform.position, points[jogPoint]) < followClosestDistance)
                    {
                        jogPoint++;

                        // stop if reached last waypoint
                        if (jogPoint >= points.Length)
                        {
                            // Past the last waypoint the exploration ends with a 1 s idle.
                            setActionIdle(1.0f);
                            break;
                        }

                        // set next waypoint
                        positionToFollow = points[jogPoint];
                        pathTarget = positionToFollow;
                        doSearchPath(false, true);
                    }
                    break;

                // ENJOYINGTHEBEECH walks beechWayPoints like EXPLORING and uses the same random
                // look pattern.
                case behaviours.ENJOYINGTHEBEECH:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // exit
                    if (pbs.weather != PlayerBehaviourScript.weatherType.SUNNY )
                    {
                        // Any weather other than SUNNY ends the outing at once.
                        setActionIdle(1);
                        break;
                    }

                    // look around once past the first waypoint
                    if (jogPoint > 0)
                    {
                        currentDir *= 0.5f;
                        if (timeToNextAnimationChange < Time.time)
                        {
                            if (UnityEngine.Random.value < 0.3f)
                                cg.actionMod = CharacterGeneration.actionMods.LOOKUP;
                            else if (UnityEngine.Random.value < 0.6f)
                                cg.actionMod = CharacterGeneration.actionMods.LOOKDOWN;
                            else
                                cg.actionMod = CharacterGeneration.actionMods.NONE;
                            timeToNextAnimationChange = Time.time + 2.0f;
                        }
                        activityText2 = pbs.dialogControl.dt.enjoyingBeachText[0];
                    }
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    moveNPC(currentDir * npcHeight);

                    // Waypoints are checked against followClosestDistance, which this branch does
                    // not set itself.
                    if (Vector3.Distance(transform.position, beechWayPoints[jogPoint]) < followClosestDistance)
                    {
                        jogPoint++;

                        // stop if reached last waypoint
                        if (jogPoint >= beechWayPoints.Length)
                        {
                            setActionIdle(1.0f);
                            break;
                        }

                        // set next waypoint
                        positionToFollow = beechWayPoints[jogPoint];
                        pathTarget = positionToFollow;
                        doSearchPath(false, true);
                    }
                    break;

                case behaviours.EXAMINEFLOWER:
                case behaviours.EXAMINEWEED:
                case behaviours.EXAMINEHOLE:
                case behaviours.EXAMINEOBJECT:

                    // handle movement
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // Within 4 units the NPC stops, bends 30 degrees and shows the text for the
                    // object type.
                    if (Vector3.Distance(transform.position, pathTarget) < 4.0f )
                    {
                        cg.bendAngle = 30;
                        // The 10 s look timer starts only on the frame bending begins, so it is
                        // not pushed back on every frame.
                        if (cg.actionMod != CharacterGeneration.actionMods.BENDOVER)
                            timeToNextAnimationChange = Time.time + 10.0f;
                        cg.actionMod = CharacterGeneration.actionMods.BENDOVER;
                        setCurrentAnimation(npcAnimations.IDLE);
                        // Each examine behaviour has its own text, taken from the first entry of
                        // its list.
                        if (currentBehaviour == behaviours.EXAMINEWEED)
                            activityText2 = pbs.dialogControl.dt.lookingAtWeedText[0];
                        else if (currentBehaviour == behaviours.EXAMINEFLOWER)
                            activityText2 = pbs.dialogControl.dt.lookingAtFlowerText[0];
                        else if (currentBehaviour == behaviours.EXAMINEHOLE)
                            activityText2 = pbs.dialogControl.dt.lookingAtHoleText[0];
                        else if (currentBehaviour == behaviours.EXAMINEOBJECT)
                            activityText2 = pbs.dialogControl.dt.lookingAtObjectText[0];

                        // when looking at an object
                        if (timeToNextAnimationChange < Time.time)
                            setActionIdle(followStandAndWaitTime);
                    }
                    else
                        moveNPC(currentDir * npcHeight);
                    break;

                case behaviours.GOTOSITDOWN:
                case behaviours.GOTOSITDOWNBYLAKE:
                    // cg.sitDown tracks sitting: 0 walking, 1 sitting, 2 stand-up requested, and 3
                    // stand-up finished. This method writes only 0, 1 and 2, so 3 comes from
                    // outside it.
                    if (targetReached() || cg.sitDown > 0)
                    {
                        OnTargetReached();
                        // The NPC turns towards sitDownDirection on every seated frame, whether
                        // sitting or standing up.
                        float angle = RotateTowards(sitDownDirection, 5.0f);
                        if( Time.time > behaviourTime)
                        {
                            if (pbs.speechDialogOn == false)
                            {
                                Vector3 posOff = standUpPos;
                                posOff.y = transform.position.y;
                                // Each frame moves 20% of the remaining way to standUpPos at the
                                // current height. A 10 unit gap becomes 8 after one frame and
                                // about 1.07 after ten.
                                transform.position = Vector3.Lerp(transform.position, posOff, 0.2f);
                                if (cg.sitDown == 1)
                                    cg.sitDown = 2;
                                if (cg.sitDown == 3)
                                {
                                    cc.enabled = true;
                                    setActionIdle(1);
                                    cg.sitDown = 0;
                                }
                            }
                        }
                        else if (Time.time > sitDownDelayTime)
                        {
                            // After the 0.5 s delay the NPC eases onto sitDownPos the same way and
                            // is flagged as sitting.
                            Vector3 posOff = sitDownPos;
                            posOff.y = transform.position.y;
                            transform.position = Vector3.Lerp(transform.position, posOff, 0.2f);
                            cg.sitDown = 1;
                            if (currentBehaviour == behaviours.GOTOSITDOWNBYLAKE)
                                activityText2 = pbs.dialogControl.dt.sitDownByLakeText[0];
                            else
                                activityText2 = pbs.dialogControl.dt.relaxingText[0];
                        }
                    }
                    else
                    {
                        // handle movement
                        currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);

                        // stop it flickering when small
                        footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                        cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                        moveNPC(currentDir * npcHeight);

                        // stop
                        for (int n = 0; n < pbs.totalNPCs; n++)
                        {
                            // Any other NPC within 5 units of the seat target cancels the walk
                            // with a 1 s idle. The check skips this NPC's own entry.
                            if (pbs.otherCharacters[n].GetComponent<NPCControl>() == this)
                                continue;
                            if (Vector3.Distance(pbs.otherCharacters[n].transform.position, positionToFollow) < 5.0f)
                                setActionIdle(1);
                        }

                        if (targetReached())
                        {
                            setCurrentAnimation(npcAnimations.IDLE);
                            // On arrival the NPC idles, waits 0.5 s before sitting, sits for 10 s,
                            // and remembers where it stood so it can get up there.
                            sitDownDelayTime = Time.time + 0.5f;
                            behaviourTime = Time.time + 10.0f;
                            standUpPos = transform.position;
                        }
                    }
                    break;

                case behaviours.RUNTOPOINT:
                case behaviours.RUNAWAYFROMBUG:
                    // Running away from a bug stops at 2 units. RUNTOPOINT keeps its previous stop
                    // distance.
                    if (currentBehaviour == behaviours.RUNAWAYFROMBUG)
                        followClosestDistance = 2.0f;
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance || behaviourTime < Time.time)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // TOWN_SQUARE_EVENT runs to the callout spot and waits there, facing the callout
                // character held by pbs.
                case behaviours.TOWN_SQUARE_EVENT:

                    // run to callout
                    activityText2 = pbs.dialogControl.dt.lotteryWaitText;
                    if (Vector3.Distance(transform.position, pathTarget) < 2.0f || targetReached())
                    {
                        setCurrentAnimation(npcAnimations.IDLE);
                        RotateTowards(pbs.mrsMottershead.transform.position - transform.position, 5.0f);
                        // The NPC leaves, with a 4 s idle, only once no lottery is pending.
                        if (pbs.townEventsControl.lotteryPending == false)
                            setActionIdle(4);
                    }
                    else
                    {
                        // handle movement
                        cc.enabled = true;
                        currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);
                        footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                        cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                        moveNPC(currentDir * npcHeight);
                    }
                    break;

                // RUNANDJUMP runs to a point, celebrates, then picks a new open spot within 20
                // units and repeats until behaviourTime passes.
                case behaviours.RUNANDJUMP:
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    // While close to the target, CELEBRATE4 is requested on every frame until the
                    // 2 s pause ends.
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                    {
                        setCurrentAnimation(npcAnimations.CELEBRATE4);
                        if (Time.time > timeToNextAnimationChange)
                        {
                            setCurrentAnimation(npcAnimations.RUN);
                            positionToFollow = pbs.findRandomOpenAreaPosition(transform.position, 20f);
                            pathTarget = positionToFollow;
                            doSearchPath(false, true);
                        }
                    }
                    else
                    {
                        moveNPC(currentDir * npcHeight);
                        // The pause timer is reset on every moving frame, so the 2 s celebration
                        // counts from arrival.
                        timeToNextAnimationChange = Time.time + 2.0f;
                    }
                    // The behaviour timeout is checked on every frame, whatever the animation.
                    if (behaviourTime < Time.time)
                        setActionIdle(1);
                    break;

                // JOG alternates running and running on the spot every 5 s along a waypoint route.
                // It shares the illness check with HAPPY.
                case behaviours.JOG:

                    // go ill
                    if (hitPoints < 5 && eatenToday == 0 && forceFedToday == 0)
                    {
                        setActionIdle(1.0f);
                        break;
                    }

                    // walk - needs to add jumping and other motions
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff); ;
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // walk speed
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                    // switch position
                    if (Time.time > timeToNextAnimationChange)
                    {
                        // jog on the spot and then go again.
                        if (currentAnimation == npcAnimations.RUNONSPOT)
                        {
                            // Either transition sets the next switch exactly 5 s ahead.
                            setCurrentAnimation(npcAnimations.RUN);
                            timeToNextAnimationChange = Time.time + 5.0f;
                        }
                        else
                        {
                            setCurrentAnimation(npcAnimations.RUNONSPOT);
                            timeToNextAnimationChange = Time.time + 5.0f;
                        }
                        
                    }

                    // move
                    if (currentAnimation == npcAnimations.RUN)
                        moveNPC(currentDir * npcHeight);

                    // stop?
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                    {
                        // Each arrival advances jogPoint, and the jog ends when it reaches 4.
                        // Starting from 0, waypoints 1 to 3 are visited after the first.
                        jogPoint++;
                        if (jogPoint == 4)
                        {
                            setActionIdle(followStandAndWaitTime);
                            break;
                        }
                        // The route list depends on whether the bridge is fixed.
                        if (pbs.bridgeIsFixed)
                            positionToFollow = outerTownWayPoints2[jogPoint];
                        else
                            positionToFollow = outerTownWayPoints1[jogPoint];
                        pathTarget = positionToFollow;
                        doSearchPath(false, true);
                    }
                    break;

                // not really running, just low strees jog towards the bridge
                case behaviours.RUNTOSHELTER:
                    // RUNTOSHELTER follows the current path at the normal speed formula and ends
                    // at followClosestDistance.
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);

                    // stop it flickering when small
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;

                    // move
                    moveNPC(currentDir * npcHeight);

                    // stop?
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                        setActionIdle(followStandAndWaitTime);
                    break;

                // TALKTOPLAYER only turns towards the player. Ending the conversation is left to
                // other code.
                case behaviours.TALKTOPLAYER:

                    // stop walking
                    cc.enabled = true;
                    // dirN points from the player to this NPC, so its negation faces the player.
                    Vector3 dirN = transform.position - pbs.player.transform.position;
                    RotateTowards(-dirN, 5.0f);

                    // drop any gear that the kids carry
                    if (isAdopted)
                    {
                        // Adopted children put away the net and the shovel while talking.
                        cg.childbutterflyNet.SetActive(false);
                        cg.shovel.SetActive(false);
                    }

                    // eyes open
                    if (pbs.npcTarget == this.gameObject && pbs.speechDialogOn && isAdopted && cg.age < 10)
                    {
                        // During a speech dialog with a child under 10, the child looks up and the
                        // player's model looks down.
                        cg.actionMod = CharacterGeneration.actionMods.LOOKUP;
                        pbs.playerOPC.cg.actionMod = CharacterGeneration.actionMods.LOOKDOWN;
                    }
                    break;

                // WALKTOPLAZA walks to pathTarget, then switches itself to STANDANDWAIT for 2–4 s;
                // STANDANDWAIT does the idling after that.
                case behaviours.WALKTOPLAZA:

                    // send to a position
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                    moveNPC(currentDir * npcHeight);

                    // stop
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                    {
                        // The behaviour is assigned directly here rather than through
                        // getNextBehaviour.
                        currentBehaviour = behaviours.STANDANDWAIT;
                        behaviourTime = Time.time + 2.0f + UnityEngine.Random.value * 2.0f;
                        setCurrentAnimation(npcAnimations.IDLE);
                    }
                    break;

                // TELLSTORY only waits for behaviourTime. The marker for this state is handled
                // after the switch.
                case behaviours.TELLSTORY:

                    // stand around
                    if (Time.time > behaviourTime)
                        setActionIdle(1);
                    break;

                // stop if at a certain point for a while
                case behaviours.CHILDFEELINGLONELY:
                    // CHILDFEELINGLONELY walks to pathTarget, then stands facing +z and looking up
                    // for 10 s.
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;

                    // wander / idle
                    if (Vector3.Distance(transform.position, pathTarget) < followClosestDistance)
                    {
                        // The 10 s wait starts on the first arrival frame, using 0 as "not
                        // started".
                        if (behaviourTime == 0)
                            behaviourTime = Time.time + 10.0f;
                        RotateTowards(new Vector3(0f, 0f, 100f), 5.0f);
                        cg.actionMod = CharacterGeneration.actionMods.LOOKUP;
                        setCurrentAnimation(npcAnimations.IDLE);
                        if (Time.time > behaviourTime)
                            setActionIdle(1);
                    }
                    else
                        moveNPC(currentDir * npcHeight);
                    break;

                case behaviours.LOOKINGFORSOMETHING:
                case behaviours.LOOKINGFORFOOD:

                    cc.enabled = true;
                    // A started behaviourTime that has passed ends the search. Before that, the
                    // NPC keeps wandering in short random hops.
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                    {
                        setActionIdle(followStandAndWaitTime);
                    }
                    else
                    {
                        // handle movement
                        currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);

                        // stop it flickering when small
                        footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                        cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                        moveNPC(currentDir * npcHeight);
                        // A side hit on the character controller stops the walk and forces an
                        // immediate new target. waitForUncollide keeps this from firing more than
                        // once per second.
                        if ((cc.collisionFlags & CollisionFlags.Sides) != 0 && waitForUncollide < Time.time)
                        {
                            // stop walking
                            setCurrentAnimation(npcAnimations.IDLE);
                            waitForUncollide = Time.time + 1;
                            timeToNextMove = 0;
                        }

                        // handle in complex cases in tunnels etc.
                        if (Time.time > timeToNextMove)
                        {
                            // update destination
                            timeToNextMove = Time.time + 4.0f;
                            // Every 4 s, or at once after a collision, the NPC picks a random
                            // point within ±10 units on x and z of where it stands; for example,
                            // draws of 0.5 and 0.5 give its own position.
                            positionToFollow = new Vector3(transform.position.x - 10.0f + UnityEngine.Random.value * 20.0f, transform.position.y, transform.position.z - 10.0f + UnityEngine.Random.value * 20.0f);

                            // while walking if at a tunnel turn off the motion, at the end turn back on
                            setCurrentAnimation(npcAnimations.WALK);

                            pathTarget = positionToFollow;
                            doSearchPath(false, true);
                        }
                    }

                    break;

                case behaviours.CELEBRATE1:
                case behaviours.CELEBRATE2:
                case behaviours.CELEBRATE3:
                case behaviours.CELEBRATE4:

                    // The four celebrations share one timeout.
                    cc.enabled = true;
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                    {
                        // A first-time celebration continues to WAITAFTERINITIALCELEBRATION, and
                        // initCelebrate is cleared so it happens once.
                        if (initCelebrate)
                        {
                            getNextBehaviour(true, behaviours.WAITAFTERINITIALCELEBRATION);
                            initCelebrate = false;
                        }
                        else
                            setActionIdle(1);
                    }
                    break;

                case behaviours.LEARNEDSOMETHING:

                    cc.enabled = true;
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                    {
                        // After 9 or more learning rounds, the subject childIsLearning is marked
                        // learned, the "ChildReadyToLearn" flag is cleared, and the learning
                        // counters are reset.
                        if (childLearningTimes >= 9)
                        {
                            childHasLearned[childIsLearning] = 1;
                            // The flag is stored through PreviewLabs.PlayerPrefs.
                            PreviewLabs.PlayerPrefs.SetBool("ChildReadyToLearn", false);
                            getNextBehaviour(true, behaviours.CHILDHASLEARNT);
                            childLearningTimes = 0;
                            childIsLearning = -1;
                            break;
                        }
                        else
                            setActionIdle(1);
                    }
                    break;

                case behaviours.BIG_CELEBRATION:
                    cc.enabled = true;
                    // BIG_CELEBRATION hands over to HAPPY when its time is up.
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                    {
                        getNextBehaviour(true, behaviours.HAPPY);
                    }
                    break;

                case behaviours.CELEBRATE5:
                    cc.enabled = true;
                    // CELEBRATE5 hands over to FOLLOWPLAYER when its time is up.
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                    {
                        getNextBehaviour(true, behaviours.FOLLOWPLAYER);
                    }
                    break;

                case behaviours.RUNINCIRCLE:

                    // RUNINCIRCLE ignores paths and CalculateVelocity. It steers by a rotating
                    // vector.
                    cc.enabled = true;
                    currentSpeed = 2.5f;

                    // run in circle
                    float runCircleRadius = 5.0f;
                    // The vector has length 5 at runCircleAngle degrees; for example, 90 gives (0,
                    // 5).
                    float x = Mathf.Cos((runCircleAngle) * Mathf.Deg2Rad) * runCircleRadius;
                    float z = Mathf.Sin((runCircleAngle) * Mathf.Deg2Rad) * runCircleRadius;
                    // The angle moves 5 degrees per frame in the direction of runCircleDir, so one
                    // lap takes 72 frames.
                    runCircleAngle += 5.0f * runCircleDir;
                    // This velocity has no age factor, unlike the shared formula.
                    currentDir = new Vector3(x, 0, z) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust;

                    // The large turn argument keeps the body lined up with the circling direction.
                    RotateTowards(currentDir, 50.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    if (Time.time > behaviourTime)
                        setActionIdle(2);
                    break;

                case behaviours.RUNANDFALL:

                    cc.enabled = true;
                    // RUNANDFALL runs to pathTarget and falls over there for 3 s.
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    if (targetDirection != Vector3.zero)
                        RotateTowards(targetDirection, 5.0f);
                    footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                    cg.GetComponent<Animation>()["run"].speed = footSpeed * normalRunAnimAdjust;
                    moveNPC(currentDir * npcHeight);
                    // Within 3 units the NPC idles with the FALLOVER pose.
                    if (Vector3.Distance(transform.position, pathTarget) < 3.0f)
                    {
                        setCurrentAnimation(npcAnimations.IDLE);
                        cg.actionMod = CharacterGeneration.actionMods.FALLOVER;
                        // The 3 s fall timer starts once, using 0 as "not started".
                        if( behaviourTime == 0 )
                            behaviourTime = Time.time + 3.0f;
                    }
                    if (behaviourTime > 0 && Time.time > behaviourTime)
                        setActionIdle(2);
                    break;

                // wait after success with player
                case behaviours.WAITAFTERINITIALCELEBRATION:
                    
                    // follow on if there are other things to do
                    if (Time.time > timeToNextBehaviour)
                    {
                        // When timeToNextBehaviour passes, a featureRequestMade of 2 leads to
                        // REQUESTFEATURE. Any other value leads to WALKTOPOINT.
                        if (featureRequestMade == 2 )
                            getNextBehaviour(true, behaviours.REQUESTFEATURE);
                        else
                            getNextBehaviour(true, behaviours.WALKTOPOINT);
                    }
                    break;

                case behaviours.WORKONCAPITALPROJECT:
                    // WORKONCAPITALPROJECT walks to a work spot and loops a work clip facing the
                    // project centre.
                    cc.enabled = true;
                    currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust * personalitySpeedAdjust * (1.0f - 0.5f * cg.ageDiff);
                    // On the first frame the worker is teleported straight onto its work spot.
                    if (justInitialised)
                    {
                        transform.position = pathTarget;
                        justInitialised = false;
                    }
                    

                    // Height is dropped from this position before it is compared with pathTarget,
                    // so a difference in y does not stop the worker from counting as arrived.
                    Vector3 pos3 = transform.position;
                    pos3.y = 0;
                    if (Vector3.Distance(pos3, pathTarget) < 1f)
                    {
                        // The beach, stone circle and lake repairs use the fillhole clip through
                        // WORKONBEACH. Every other project uses the swingnet clip through
                        // WORKONBRIDGE. Either clip plays at projectSpeed.
                        if (pbs.cpc.currentProject == CapitalProjectsControl.capitalProjects.REPAIR_BEACH || 
                            pbs.cpc.currentProject == CapitalProjectsControl.capitalProjects.REPAIR_STONE_CIRCLE ||
                            pbs.cpc.currentProject == CapitalProjectsControl.capitalProjects.REPAIR_LAKE )
                        {
                            setCurrentAnimation(npcAnimations.WORKONBEACH);
                            cg.GetComponent<Animation>()["fillhole"].speed = projectSpeed;

                            float sfxTime = cg.GetComponent<Animation>()["fillhole"].time * cg.GetComponent<Animation>()["fillhole"].clip.frameRate;
                            // oneSound is reset below frame 20 and set when the sound plays past
                            // frame 20, so each loop of the clip makes one sound.
                            if (sfxTime < 20)
                                oneSound = false;
                            if (sfxTime > 20 && oneSound == false)
                            {
                                pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_CAPITAL_PROJECT_WORK, transform.position, 1.0f);
                                oneSound = true;
                            }
                        }
                        else
                        {
                            setCurrentAnimation(npcAnimations.WORKONBRIDGE);
                            cg.GetComponent<Animation>()["swingnet"].speed = projectSpeed;

                            float sfxTime = cg.GetComponent<Animation>()["swingnet"].time * cg.GetComponent<Animation>()["swingnet"].clip.frameRate;
                            if (sfxTime < 20)
                                oneSound = false;
                            if (sfxTime > 20 && oneSound == false)
                            {
                                pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_BREAK_ROCK, transform.position, 1.0f);
                                oneSound = true;
                            }
                        }
                        // Workers keep turning to face pbs.cpc.projectCenter while working.
                        RotateTowards(pbs.cpc.projectCenter - transform.position, 5.0f);
                    }
                    else
                    {
                        if (targetDirection != Vector3.zero)
                            RotateTowards(targetDirection, 5.0f);
                        footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) + Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
                        cg.GetComponent<Animation>()["walk"].speed = footSpeed * normalWalkAnimAdjust;
                        moveNPC(currentDir * npcHeight);
                    }
                    break;
            }
        }

        // if they have something to say
        if (isAdopted && currentBehaviour == behaviours.TELLSTORY)
            showExclaimation(true);
        else
        if (currentBehaviour == behaviours.TALKTOPLAYER)
        {
            // While talking to the player, all overhead markers are hidden. urgentid2 is optional
            // and checked for null first.
            cg.urgentContainer.SetActive(false);
            cg.urgentid.SetActive(false);
            if (cg.urgentid2 != null )
                cg.urgentid2.SetActive(false);
        }
        else if ( (favourAskedToday && favourAskedTodayComplete == false) || taskObject >= 0 )
            showThought();
        else if (urgentStateFeedbackPending)
        {
            // A pending urgent state shows the exclamation. When a timeout is set and has passed,
            // the state is cleared for later frames.
            showExclaimation(true);
            if (urgentFeedbackTimeout > 0.0f && Time.time > urgentFeedbackTimeout)
            {
                urgentFeedbackTimeout = 0;
                urgentStateFeedbackPending = false;
            }
        }
        else
            cg.urgentContainer.SetActive(false);

        // cg follows this transform exactly, so every move or turn made above shows on the visible
        // model.
        cg.transform.position = transform.position;
        cg.transform.rotation = transform.rotation;

        // Non-adopted NPCs are forced not to age on every frame, and isHUD is cleared on every
        // frame for all NPCs.
        if (!isAdopted)
            cg.dontAge = true;
        cg.isHUD = false;
    }
}
