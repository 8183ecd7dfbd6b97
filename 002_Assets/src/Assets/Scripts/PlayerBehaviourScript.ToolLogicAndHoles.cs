/*
 * Runs the player's tool actions frame by frame: aiming and confirming a shovel dig spot, then
 * timing the dig, machete, pickaxe and axe effects against the current frame of each tool's
 * animation. The shovel path has two phases. While targetWithShovel is set, a grid-snapped ground
 * target follows taps or drags until its label is tapped, which walks the player to the spot and
 * sets digPending. Otherwise the dig animation drives buried-object discovery, hole creation and
 * dirt effects. Each swing-style tool keeps a "has cut" flag so its hit fires once per swing.
 * Holes live in compact parallel arrays (holes, holeScale, totalholes) that initHole, removeHole,
 * updateHoles and testHoleExistsAt share.
 */
using UnityEngine;
using System;


public partial class PlayerBehaviourScript : MonoBehaviour
{
    ///////////////////////////////////////////////////////////////////////////HOLE LOGIC//////////
    bool doShovelLogic()
    {
        // shovelInUse is cleared on every call and set again only while a hole is being filled or
        // the dig animation is past frame 0. Returns true only when a target is confirmed or while
        // the targeting start delay runs.
        shovelInUse = false;
        if (playerFillingHole)
        {
            shovelInUse = true;
            return false;
        }
        // Targeting phase: the player is choosing where to dig, so no dig animation logic runs in
        // this branch.
        if (targetWithShovel)
        {
            /////////////////////////////CONFIRM SHOVEL TARGET
            if (!mouseDown && hudcontrol.testIconTapped(shovelLabel, 2 * touchyadj) && shovelLabel.gameObject.activeSelf && targetWithShovelButtonsAvailableTime < Time.time)
            {
                // Confirming needs a released mouse, a tap on the visible label and the
                // half-second lockout set on release below. This keeps the same release that
                // placed the target from also confirming it.
                Debug.Log("VT: Icon tapped");
                int i;
                Vector3 closestPos;
                digPoint = mHit;

                // Of the four digGrid offsets around the dig point, the one nearest the player
                // becomes the walk destination, so the player stops beside the spot rather than on
                // it.
                closestPos = digPoint + digGrid[0];
                for (i = 0; i < 4; i++)
                {
                    if (Vector3.Distance(digPoint + digGrid[i], player.transform.position) < Vector3.Distance(closestPos, player.transform.position))
                        closestPos = digPoint + digGrid[i];
                }
                enableGreenMarker(digPoint, 0, true, 1.0f);
                initMarkers(player.transform.position, digPoint);
                makePlayerWalkTo(closestPos, true);
                digPending = true;
                targetWithShovel = false;
                shovelTarget.SetActive(true);
                return true;
            }

            /////////////////////////SHOVEL TARGET CONTINUES
            if (mouseDown)
            {
                // A zero touchStart means no drag is running. Once the pointer moves more than 16
                // pixels from where it went down, the gesture counts as dragging the target, not
                // as a tap.
                if (touchStart == Vector2.zero)
                    touchStart = Input.mousePosition;
                touchContinue = Input.mousePosition;
                if (Vector3.Distance(touchStart, touchContinue) > 16 * 1.0f)
                {
                    shovelTargetMoveActive = true;
                }
            }
            else
            {
                touchStart = Vector3.zero;
                shovelTargetMoveActive = false;
            }
            playerOPC.setTargetReached();
            disableGreenMarker();

            // Until targetWithShovelStart passes, the target is not updated or shown.
            if (targetWithShovelStart > Time.time)
                return true;
            // Makes the target blink. DateTime ticks are 100 ns, so the low 22 bits wrap about
            // every 0.42 s, and the target shows for roughly the first half of each cycle.
            if ((System.DateTime.UtcNow.Ticks & ((1 << 22) - 1)) < ((1 << 21) - 1))
            {
                shovelTarget.SetActive(true);
            }
            else
            {
                shovelTarget.SetActive(false);
            }
            shovelLabel.gameObject.SetActive(true);
            Ray shovelRay;
            Plane groundPlane = new Plane(planeorient, planePoint);

            // Without a drag the target moves only when the button is released, and that release
            // arms the 0.5 s lockout on confirming. During a drag it tracks the pointer every
            // frame.
            if (!shovelTargetMoveActive)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    shovelTargetPos = Input.mousePosition;
                    targetWithShovelButtonsAvailableTime = Time.time + 0.5f;
                }
            }
            else
            {
                shovelTargetPos = Input.mousePosition;
            }

            shovelRay = maincamera.ScreenPointToRay(shovelTargetPos); //test touch pos
            float enter;
            // Projects the screen point onto the ground plane and snaps it to the dig grid. mHit
            // keeps its last value if the ray misses the plane.
            if (groundPlane.Raycast(shovelRay, out enter))
            {
                mHit = shovelRay.GetPoint(enter);
                mHit = getGridPos(mHit);
                mHit.y = 0.35f;
            }

            if (shovelTargetMoveActive)
            {
                // Pans the camera 2% of the remaining distance per frame toward the target while
                // dragging.
                cameraFocus.x = Mathf.Lerp(cameraFocus.x, mHit.x, 0.02f);
                cameraFocus.z = Mathf.Lerp(cameraFocus.z, mHit.z, 0.02f);
            }

            shovelTarget.transform.position = mHit;
            Vector3 pos = maincamera.WorldToScreenPoint(mHit);
            // Centres the 128-pixel label horizontally on the target's screen point and places it
            // so its bottom edge is 150 scaled pixels below that point.
            shovelLabel.pixelInset = new Rect(pos.x - (64 * touchxadj), pos.y - (150 * touchyadj), 128 * touchxadj, 128 * touchyadj);

            // A straight-down ray from height 10 finds what lies under the target. Colour and
            // label texture are reset to the valid state each frame before the checks below
            // override them.
            shovelRay = new Ray();
            shovelRay.direction = new Vector3(0, -1, 0);
            shovelRay.origin = new Vector3(mHit.x, 10.0f, mHit.z);

            shovelTarget.GetComponent<MeshRenderer>().material.color = Color.green;
            shovelLabel.texture = shovelTargetTextures[0];
            RaycastHit hit;
            if (Physics.Raycast(shovelRay, out hit))
            {

                if (testHoleExistsAt(mHit))
                {
                    // An existing hole at the spot keeps the target green but switches the label
                    // to the second texture.
                    shovelLabel.texture = shovelTargetTextures[1];
                }
                else
                    if (!pfc.getWalkable(mHit) || farmingControl.vegExistsAt(mHit) || testAnyPlantAt(mHit))
                    {
                        // Hiding the label also blocks confirmation, because the confirm test
                        // needs the label to be active.
                        shovelTarget.GetComponent<MeshRenderer>().material.color = Color.red;
                        shovelLabel.gameObject.SetActive(false);
                        Debug.Log("VT: Shovel target is non-walkable at " + mHit);
                    }
                    else
                    {
                        // Only terrain or path colliders are valid ground. Any other hit turns the
                        // target red and hides the label.
                        if (hit.collider.gameObject.layer == (int)Layers.TERRAIN || hit.collider.gameObject.layer == (int)Layers.PATH) ///////////////exclude raycast hiting road
                        {
                        }
                        else
                        {
                            shovelTarget.GetComponent<MeshRenderer>().material.color = Color.red;
                            shovelLabel.gameObject.SetActive(false);
                        }
                        // Northern lands can't be targeted until the bridge is fixed.
                        if (testTapOnNorthernLands(mHit) && !bridgeIsFixed)
                        {
                            shovelTarget.GetComponent<MeshRenderer>().material.color = Color.red;
                            shovelLabel.gameObject.SetActive(false);
                        }
                    }
            }

            ////////////////LOOK AT SHOVEL TARGET
            playerOPC.RotateTowards2(mHit - player.transform.position, 8);
            return false;

        }
        else
        {
            // Digging phase: the target is hidden and the shovel's behaviour is read from the
            // "dig" animation's current frame.
            shovelTarget.SetActive(false);
            shovelLabel.gameObject.SetActive(false);
            // About 0.5 at 60 fps, so the shovel moves half the remaining distance to its hold
            // pose each frame.
            float t = (0.5f * 1.0f * Time.smoothDeltaTime * 60);

            if (checkDoubleTap > 0)
            {
                playerOPC.RotateTowards2(shovelDir, 8);
            }


            Animation anim = playerOPC.cg.GetComponent<Animation>();
            AnimationState state = anim["dig"];
            // Converts animation time to a frame index. For example, 0.5 s into a 30 fps clip
            // gives frame 15. All the thresholds below use this index.
            float frame = state.time * state.clip.frameRate;
            if (frame != 0)
            {
                shovelInUse = true;
            }
            if (frame == 0)
            {
                playerOPC.cg.shovel.transform.localPosition = Vector3.Lerp(playerOPC.cg.shovel.transform.localPosition, holdShovelNormal, t);
            }
            else
            {
                playerOPC.cg.shovel.transform.localPosition = Vector3.Lerp(playerOPC.cg.shovel.transform.localPosition, holdShovelDigging, t);
            }

            // Frames before 8 arm the swing. dugHiddenObject is reset only on the first armed
            // frame, so a find made later in the same swing is not forgotten.
            if (frame < 8) //////////////////////hole hasn't been made yet
            {
                if (!holeSet)
                {
                    dugHiddenObject = -1;
                }
                holeSet = true;
            }

            // From frame 17 until the hole is made, nearby NPCs are scared and hidden objects
            // under the target are searched every frame.
            if (frame >= 17 && holeSet) ///////////create hole
            {
                Plane groundPlane;
                groundPlane = new Plane(planeorient, planePoint);
                float enter = 0.0f;
                Vector3 hitpoint = Vector3.zero;
                RaycastHit rhit;

                float bladeSize = 0.5f;
                testHitNPC("shovel");
                qc.testHits(digPoint); ////////test quicklist

                Vector3 cursorPos = digPoint;
                cursorPos.y = 0.2f;

                // Rounds odd coordinates away from zero to the even grid, using the same rule as
                // initHole. For example, 3.7 becomes 3 and then 4, and -3.2 becomes -3 and then
                // -4.
                int xx = (int)cursorPos.x;
                int zz = (int)cursorPos.z;

                if ((xx & 1) == 1)
                {
                    if (xx < 0)
                        xx--;
                    else
                        xx++;
                }
                if ((zz & 1) == 1)
                {
                    if (zz < 0)
                        zz--;
                    else
                        zz++;
                }

                cursorPos.x = xx;
                cursorPos.z = zz;

                shovelGridPos = mHit;
                // The hidden-object search compares the truncated target position for exact
                // equality, so a buried object only matches when it sits on integer coordinates.
                xx = (int)mHit.x;
                zz = (int)mHit.z;

                bool found = false;
                int layermask = 512; /////////cobblestone layer
                layermask = ~layermask;

                for (int i = 0; i < totalDroppedObjects; i++)
                {
                    if (droppedObjectHidden[i])
                    {
                        if (xx == droppedObjects[i].transform.position.x && zz == droppedObjects[i].transform.position.z)
                        {
                            string foundObjectName = hudcontrol.getObjectStringID(droppedObjectID[i], droppedObjectTypeID[i]);
                            tutorialControl.setTutorialPoint(8);
                            // The reward, message, stats and sound fire only on the first match of
                            // a swing. After that dugHiddenObject is non-negative, while the
                            // search keeps repeating until frame 25.
                            if (dugHiddenObject < 0)
                            {
                                ////check if it's a wind-up toy
                                if (droppedObjectID[i] == 18)
                                {
                                    reduceSwarmTotal();
                                }
                                else
                                {
                                    string foundObject = dialogControl.dt.youFoundA;
                                    foundObject = foundObject.Replace("*", foundObjectName);
                                    hudcontrol.showMessage(foundObject, 2.0f, true);
                                }
                                playerOPC.setMiscData(ObjectPathController.TOTALTREASURESFOUND, -1);
                                portraitGrabber.pmStats[portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALTREASURESEXCAVATED]++;
                                sfx.playSoundFX(SoundFXController.fx.SFX_PICKUP);
                            }
                            found = true;
                            dugHiddenObject = i;
                            break;
                        }
                    }
                }
            }

            // At frame 25 the hole is created once: holeSet is cleared below, so later frames of
            // the same swing skip this block.
            if (frame >= 25 && holeSet)
            {

                // Returning here leaves holeSet set, so the check and its message repeat on each
                // later frame of this swing and no hole is made.
                if (testPlantAt(shovelGridPos, 29))  //stone barrier, one time only
                {
                    return false;
                }

                // Sends an analytics event, then creates the hole at the snapped target, starting
                // small so updateHoles can grow it. The hole list is persisted straight away.
                swrve.sendCustomEvent("VT.ECONOMY.USE_TOOL", "itemId", "Shovel");
                initHole(mHit, false);
                checkHoles = 0;
                portraitGrabber.pmStats[portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALHOLESDUG]++;
                saveHoles();
                holeSet = false;
                hudcontrol.useTool(-1);
                if (childAdopted)
                    adoptedChild.GetComponent<NPCControl>().mayorDigPoint = mHit;

                // testPlantExistsAt also destroys a vine or bush at the spot as a side effect.
                // Here it only decides whether to play the plant-destruction particles.
                if (testPlantExistsAt(shovelGridPos))
                {
                    plantDestruction.transform.position = playerOPC.cg.shovelDirt.transform.position;
                    plantDestruction.Play();
                }

                // Reveals the buried object. Its real texture is applied, its drop animation is
                // started from height 1, it is scaled to 1.5 and tilted 30 degrees about x, and it
                // is no longer hidden, so it can't be dug up again.
                if (dugHiddenObject >= 0)
                {
                    droppedObjects[dugHiddenObject].GetComponent<Renderer>().material.SetTexture("_MainTex", hudcontrol.getToolTexture(droppedObjectID[dugHiddenObject], droppedObjectTypeID[dugHiddenObject]));

                    droppingObject[dugHiddenObject] = 1;
                    droppingObjectY[dugHiddenObject] = 1.0f;
                    droppingObjectYAdj[dugHiddenObject] = 0.5f;
                    Vector3 v;
                    v.x = 1.5f * 1.0f;
                    v.y = 1.5f * 1.0f;
                    v.z = 1.5f * 1.0f;
                    droppedObjects[dugHiddenObject].transform.localScale = v;
                    Quaternion orient = droppedObjects[dugHiddenObject].transform.rotation;
                    Vector3 dir = Vector3.zero;


                    dir.x = 30.0f;

                    orient.eulerAngles = dir;
                    droppedObjects[dugHiddenObject].transform.rotation = orient;

                    droppedObjectHidden[dugHiddenObject] = false;

                    setTutorialActionCompleted(MrsMottersheadControl.playerRequiredActions.DIGBURIED);
                }
            }

            // Dirt is shown on the shovel from frame 25 until frame 37.
            if (frame >= 25 && frame < 37)
            {
                playerOPC.cg.shovelDirt.SetActive(true);
                playerOPC.cg.shovelDirt.transform.position = playerOPC.cg.shovelDirt.transform.position;
            }
            else
            {
                playerOPC.cg.shovelDirt.SetActive(false);
            }

            // Dust drifts backward from the player by a tenth of a unit per frame.
            Vector3 shovelDirMove = player.transform.forward;
            shovelDirMove = -shovelDirMove / 10;

            // Around frame 36 the dust emitter is reset and emits a burst of 16. From frame 37 it
            // emits one particle every 0.025 s while drifting.
            if (frame > 35 && frame < 37)
            {
                shovelDust.transform.position = playerOPC.cg.shovelDirt.transform.position;
                shovelDust.transform.position += shovelDirMove;
                shovelDust.Stop();
                shovelDust.Clear();
                shovelDust.Emit(16);
            }
            else
                if (frame >= 37)
                {
                    shovelDust.transform.position += shovelDirMove;
                    if (Time.time > dirtEmitTime)
                    {
                        shovelDust.Emit(1);
                        dirtEmitTime = Time.time + 0.025f;
                    }
                }


            return false;
        }
    }

    /////////////////////////////////////////////////////////////////////////MACHETE & PICKAXE
    public void breakTool()
    {
        // Shows the break effect at the hand and consumes the selected tool. All in-use flags are
        // then cleared, including usingAxe, which is what lets initiateAxe start again.
        if (!ready)
            return;
        Vector3 bladePos = playerOPC.cg.npcHoldPoint.transform.position;
        macheteBreak.transform.position = bladePos;
        macheteBreak.Stop();
        macheteBreak.Clear();
        macheteBreak.Emit(3);
        hudcontrol.consumeToolSelected();
        removePlayerTool();
        sfx.playSoundFX(SoundFXController.fx.SFX_TOOL_BREAK);
        macheteInUse = false;
        axeInUse = false;
        shovelInUse = false;
        usingAxe = false;
        return;
    }

    void doMacheteLogic()
    {
        // Each frame the machete is placed at the character's hold point with the same
        // orientation.
        Vector3 bladePos = playerOPC.cg.npcHoldPoint.transform.position;
        Quaternion bladeOrient = playerOPC.cg.npcHoldPoint.transform.rotation;
        Vector3 dvec = bladeOrient.eulerAngles;

        bladeOrient.eulerAngles = dvec;
        playerOPC.cg.machete.transform.position = bladePos;
        playerOPC.cg.machete.transform.rotation = bladeOrient;
        bladePos = playerOPC.cg.machete.transform.position;
        dvec.y += 90.0f;

        macheteInUse = false;
        Animation anim = playerOPC.cg.GetComponent<Animation>();
        AnimationState astate = anim["usemachete"];
        float frame = astate.time * astate.clip.frameRate;
        if (frame != 0)
        {
            macheteInUse = true;
        }

        // Frames before 8 re-arm the cut for the next swing.
        if (frame < 8) //////////////////////cutting hasn't been made yet
        {
            macheteHasCut = false;
        }

        // The cut is checked only in frames 13 to 17, and at most once per swing.
        if (frame >= 13 && frame < 18 && !macheteHasCut) ///////////create hole
        {
            /////////////turn up grass level////
            float testDist = 8;
            int testGrass = -1;
            testHitNPC("machete");
            qc.testHits(bladePos); ////////test quicklist
            // Finds the nearest grass within 8 units. The blade's height is set to each grass
            // object's height, so only horizontal distance counts. Destroyed entries are skipped.
            for (int i = 0; i < totalGrass; i++)
            {
                if (grassObject[i] == null)
                    continue;

                bladePos.y = grassObject[i].transform.position.y;
                if (Vector3.Distance(bladePos, grassObject[i].transform.position) < testDist)
                {
                    testDist = Vector3.Distance(bladePos, grassObject[i].transform.position);
                    testGrass = i;
                }
            }
            if (testGrass >= 0)	//////////////chopped grass
            {
                if (!macheteHasCut)
                {
                    grassParticles.Stop();
                    grassParticles.Clear();
                    grassParticles.loop = true;
                    macheteHasCut = true;
                    hudcontrol.useTool(-1);
                    sfx.playSoundFX(SoundFXController.fx.SFX_MACHETE_CUT);
                    playerOPC.setMiscData(ObjectPathController.TOTALGRASSCHOPPED, -1);
                    // The grass-cut statistic goes up by 4 for each cut.
                    portraitGrabber.pmStats[portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALGRASSCUT]+=4;

                    swrve.sendCustomEvent("VT.ECONOMY.USE_TOOL", "itemId", "Machete");
                    Debug.Log("VT: grass chopped = " + portraitGrabber.pmStats[portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALGRASSCUT]);
                }

                Vector3 grassPosChange = grassObject[testGrass].transform.position;
                grassPosChange.y = 2;
                grassParticles.transform.position = grassPosChange;
                grassParticles.Emit(30);
                setTutorialActionCompleted(MrsMottersheadControl.playerRequiredActions.CUTGRASS);


                // Growth fraction from 0.1 to 1, clamped. For example, grass planted half a grow
                // time ago gives 0.1 + 0.5 × 0.9 = 0.55.
                float p = 0.1f + (float)(systemTime - grassPlantedTime[testGrass]) / (float)grassGrowTime * 0.9f;
                if (p > 1.0f)
                    p = 1.0f;

                // Fully grown grass is not removed. Its planted time is moved back to half a grow
                // time ago, which sets the fraction to 0.55 and shrinks its height to match.
                if (p == 1)
                {
                    grassPlantedTime[testGrass] = systemTime - (grassGrowTime / 2);
                    p = 0.1f + (float)(systemTime - grassPlantedTime[testGrass]) / (float)grassGrowTime * 0.9f;
                    grassScale.z = grassHeight[testGrass] * p;
                    grassObject[testGrass].transform.localScale = grassScale;
                }
                else
                {
                    ///////////////////////////////////XXXXXXXXXX     TREASURES FROM GRASS
                    string treasureFound = string.Empty;
                    int seed;
                    float hiddenBoost = 0.0f;
                    // Partly grown grass is destroyed, with a treasure chance of 10% plus
                    // luckValue.
                    if (UnityEngine.Random.value <= 0.10f + luckValue)
                    {
                        {
                            // Picks an integer from 0 to 99. Below 25 gives sardines, 25 to 49
                            // gives seeds, and 50 to 74 gives a common plant. The last quarter is
                            // split evenly between egg and gold coins, about 12.5% each.
                            int treasure = (int)(UnityEngine.Random.value * 100);
                            if (treasure < 25)   //Sardines
                            {
                                if (dropObjectFromGrass(9, 0, false, grassObject[testGrass].transform.position))
                                    treasureFound = hudcontrol.getObjectStringID(9, 10);
                            }
                            else if (treasure < 50) //Pack of seeds
                            {
                                if (dropObjectFromGrass(21, (int)(UnityEngine.Random.value * 3), false, grassObject[testGrass].transform.position))
                                    treasureFound = "pack of seeds";
                            }
                            else if (treasure < 75) //Common Plant
                            {
                                seed = plantControl.getRandomCommonSeed();
                                if (dropObjectFromGrass(1, seed, false, grassObject[testGrass].transform.position))
                                    treasureFound = hudcontrol.getObjectStringID(1, seed);
                            }
                            else if (UnityEngine.Random.value < 0.5)  //Egg
                            {
                                if (dropObjectFromGrass(0, 6, false, grassObject[testGrass].transform.position))
                                    treasureFound = hudcontrol.getObjectStringID(0, 6);
                            }
                            else
                            {
                                if (dropObjectFromGrass(0, 9, false, grassObject[testGrass].transform.position))     // GOLD COINS
                                    treasureFound = hudcontrol.getObjectStringID(0, 9);
                            }

                            // The message and stats fire only if dropObjectFromGrass succeeded,
                            // because only then is treasureFound set.
                            if (treasureFound != string.Empty)
                            {
                                sfx.playSoundFX(SoundFXController.fx.SFX_PICKUP);
                                hudcontrol.showMessage("You found a " + treasureFound + "!", 2.0f, true);
                                portraitGrabber.pmStats[portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALTREASURESFOUNDINGRASS]++;
                            }
                        }

                    }
                    Debug.Log("VT: removeGrass " + testGrass);
                    Destroy(grassObject[testGrass]);
                }
            }


            if (macheteHasCut)
            {
                Vector3 gpos = bladePos;
                gpos.y = 3;
                grassParticles.loop = true;
            }
        }
        else
        {
            // Outside the cutting window the grass particles stop looping and stop emitting.
            grassParticles.loop = false;
            grassParticles.Stop();
        }
    }

    public void initiateMachete()
    {
        // Starts the machete animation at normal speed and freezes the player's movement, running
        // and turning for the swing.
        playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.USEMACHETE;
        Animation anim = playerOPC.cg.GetComponent<Animation>();
        AnimationState astate = anim["usemachete"];
        astate.speed = 1.0f;
        playerOPC.forceStop = true;
        playerOPC.speed = 0;
        playerOPC.playershouldrun = false;
        playerOPC.noTurn = true;
        machetePending = false;
        disableGreenMarker();
    }

    public void initiatePickaxe()
    {
        Animation anim = playerOPC.cg.GetComponent<Animation>();
        AnimationState astate = anim["usepickaxe"];
        float frame = astate.time * astate.clip.frameRate;
        // Does nothing while a pickaxe swing is already past its first frame, so repeated requests
        // can't restart it mid-swing.
        if (frame >= 1) return;
        playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.USEPICKAXE;
        Animation anim2 = playerOPC.cg.GetComponent<Animation>();
        AnimationState astate2 = anim2["usepickaxe"];
        astate2.speed = 1.0f;
        playerOPC.forceStop = true;
        // Re-arms the single hit for the new swing. doPickaxeLogic has no re-arm of its own.
        pickaxeHasCut = false;
        playerOPC.speed = 0;
        playerOPC.playershouldrun = false;
        playerOPC.noTurn = true;
        pickaxePending = false;
        disableGreenMarker();
    }

    void doPickaxeLogic()
    {
        Vector3 bladePos = playerOPC.cg.npcHoldPoint.transform.position;
        Quaternion bladeOrient = playerOPC.cg.npcHoldPoint.transform.rotation;
        Vector3 pos = playerOPC.cg.pickaxeBlade.transform.position;
        Vector3 dvec = bladeOrient.eulerAngles;

        // The pickaxe follows the hold point each frame, tilted 30 degrees about z.
        dvec.z += 30.0f;
        bladeOrient.eulerAngles = dvec;

        playerOPC.cg.pickaxe.transform.rotation = bladeOrient;
        playerOPC.cg.pickaxe.transform.position = playerOPC.cg.npcHoldPoint.transform.position;

        Animation anim = playerOPC.cg.GetComponent<Animation>();
        AnimationState astate = anim["usepickaxe"];
        float frame = astate.time * astate.clip.frameRate;
        // From frame 15 the mineral test runs every frame until it hits once.
        if (frame >= 15 && !pickaxeHasCut) ///////////create hole
        {
            /////////////turn up grass level////
            float testDist = 3;
            int testPlant = -1;
            testHitNPC("pickaxe");
            qc.testHits(playerOPC.cg.pickaxeBlade.transform.position); ////////test quicklist

            Vector3 testHit = mineralControl.testAxeHitMineral(playerOPC.cg.pickaxeBlade.transform.position);
            // A zero vector from the mineral test means no hit. A hit uses up the tool and shows
            // sparks at height 1, one unit toward negative z from the hit point.
            if (testHit != Vector3.zero && !pickaxeHasCut)
            {

                sparks.Stop();
                sparks.Clear();
                sparks.loop = true;
                pickaxeHasCut = true;
                swrve.sendCustomEvent("VT.ECONOMY.USE_TOOL", "itemId", "Pickaxe");
                tutorialControl.setTutorialPoint(7);
                hudcontrol.useTool(-1);

                Debug.Log("VT: Pickaxe frame on hit = " + frame);
                sfx.playSoundFX(SoundFXController.fx.SFX_PICKAXE_IMPACT);
                Vector3 hitPos = testHit;
                hitPos.y = 1;
                hitPos.z -= 1;
                sparks.transform.position = hitPos;
                sparks.Emit(30);
            }
        }
    }

    public void initiateAxe()
    {
        // usingAxe blocks re-entry until it is cleared, here only by breakTool.
        if (usingAxe)
            return;
        usingAxe = true;
        Debug.Log("VT: Initiate axe");
        playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.USEAXE;

        Animation anim2 = playerOPC.cg.GetComponent<Animation>();


        AnimationState astate2 = anim2["useaxe"];

        // Stopping first makes the crossfade restart the swing from the beginning. The swing sound
        // is delayed by 0.5 s.
        anim2.Stop("useaxe");
        anim2.CrossFade("useaxe");

        sfx.playSoundFXDelayed(SoundFXController.fx.SFX_MACHETE_MISS, 0.5f);

        astate2.speed = 1.0f;
        playerOPC.forceStop = true;
        // The axe shares pickaxeHasCut with the pickaxe as its once-per-swing flag.
        pickaxeHasCut = false;
        playerOPC.speed = 0;
        playerOPC.playershouldrun = false;
        playerOPC.noTurn = true;
        pickaxePending = false;
        disableGreenMarker();
    }

    void doAxeLogic()
    {
        Vector3 bladePos = playerOPC.cg.npcHoldPoint.transform.position;
        Quaternion bladeOrient = playerOPC.cg.npcHoldPoint.transform.rotation;
        Vector3 pos = playerOPC.cg.axeBlade.transform.position;
        Vector3 dvec = bladeOrient.eulerAngles;
        dvec.z += 30.0f;
        bladeOrient.eulerAngles = dvec;

        axeInUse = false;
        Animation anim = playerOPC.cg.GetComponent<Animation>();
        AnimationState astate = anim["useaxe"];
        float frame = astate.time * astate.clip.frameRate;
        if (frame != 0)
        {
            axeInUse = true;
        }
        // Frames before 8 re-arm the hit, so a looping swing can hit again.
        if (frame < 8) //////////////////////cutting hasn't been made yet
        {
            pickaxeHasCut = false;
        }

        // From frame 17 a tree hit is tested every frame until the first hit. A zero vector means
        // a miss.
        if (frame >= 17 && !pickaxeHasCut) ///////////create hole
        {
            /////////////turn up grass level////
            float testDist = 3;
            int testPlant = -1;
            testHitNPC("axe");
            Vector3 testHit = treeControl.testAxeHitTree(playerOPC.cg.axeBlade.transform.position);
            qc.testHits(playerOPC.cg.axeBlade.transform.position); ////////test quicklist
            if (testHit != Vector3.zero && !pickaxeHasCut)
            {

                woodChips.Stop();
                woodChips.Clear();
                woodChips.loop = true;
                pickaxeHasCut = true;
                hudcontrol.useTool(-1);

                Debug.Log("VT: Axe frame on hit = " + frame);
                sfx.playSoundFX(SoundFXController.fx.SFX_AXE_HIT);
                swrve.sendCustomEvent("VT.ECONOMY.USE_TOOL", "itemId", "Axe");
                Vector3 hitPos = testHit;
                // Wood chips appear at height 2, one unit toward negative z from the hit point.
                hitPos.y = 2;
                hitPos.z -= 1;
                woodChips.transform.position = hitPos;
                woodChips.Emit(30);
            }
        }
    }

    /// <summary>
    /// Exact float match on x and z, so callers must pass grid-snapped positions. As a side effect
    /// it records the matching index in holeExistsNumber.
    /// </summary>
    bool testHoleExistsAt(Vector3 bladeHitPos)
    {
        for (int i = 0; i < totalholes; i++)
        {
            if (holes[i] != null)
            {
                if (holes[i].transform.position.x == bladeHitPos.x)
                {
                    if (holes[i].transform.position.z == bladeHitPos.z)
                    {
                        holeExistsNumber = i;
                        return true;
                    }
                }
            }
        }

        return false;
    }

    void testHitNPC(string withTool)
    {
        for (int i = 0; i < totalNPCs; i++)
        {
            if (otherCharacters[i] == null)
                continue;
            if (Vector3.Distance(player.transform.position, otherCharacters[i].transform.position) < 6)
            {
                otherCharacters[i].GetComponent<NPCControl>().runAwayFromPlayer(withTool);
            }
        }
    }

    public Vector3 findRandomHole()
    {
        // Picks a random slot. It returns Vector3.zero when there are no holes or the picked slot
        // is empty.
        int lucky = (int)(UnityEngine.Random.value * totalholes);
        if (totalholes == 0)
            return Vector3.zero;

        if (holes[lucky] != null)
        {
            return holes[lucky].transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Plant grid cells are half the world scale, so a plant at cell (2,3) matches world (4,6).
    /// Only the first plant at the spot is checked. A plant with ID 29 shows a message and returns
    /// false, and a vine or bush is destroyed and still counts as present.
    /// </summary>
    bool testPlantExistsAt(Vector3 bladeHitPos)
    {
        for (int i = 0; i < plantControl.totalPlants; i++)
        {
            if (plantControl.plantObject[i] != null)
                if (plantControl.plantX[i] * 2 == bladeHitPos.x)
                {
                    if (plantControl.plantZ[i] * 2 == bladeHitPos.z)
                    {
                        if (plantControl.plantID[i] == 29)
                        {
                            hudcontrol.showMessage("You can't dig this!", 2.0f, false);
                            return false;
                        }

                        if (plantControl.plantID[i] == 23 || plantControl.plantID[i] == 24) ////vines and bushes
                        {
                            Destroy(plantControl.plantObject[i]);
                        }
                        Debug.Log("VT: HIT PLANT");
                        return true;
                    }
                }
        }

        return false;
    }

    /// <summary>
    /// Returns true only when the first live plant found at the spot has the given type. A
    /// different plant there ends the search with false.
    /// </summary>
    bool testPlantAt(Vector3 bladeHitPos, int type)
    {
        for (int i = 0; i < plantControl.totalPlants; i++)
        {
            if (plantControl.plantObject[i] != null)
                if (plantControl.plantX[i] * 2 == bladeHitPos.x)
                {
                    if (plantControl.plantZ[i] * 2 == bladeHitPos.z)
                    {
                        if (plantControl.plantID[i] == type)
                        {
                            hudcontrol.showMessage("You can't dig this!", 2.0f, false);
                            return true;
                        }
                        return false;
                    }
                }
        }
        return false;
    }
    /// <summary>
    /// True when a live plant stands at the spot, except vines and bushes, which a dig may clear.
    /// </summary>
    public bool testAnyPlantAt(Vector3 bladeHitPos)
    {
        for (int i = 0; i < plantControl.totalPlants; i++)
        {
            if (plantControl.plantObject[i] != null)
                if (plantControl.plantX[i] * 2 == bladeHitPos.x)
                {
                    if (plantControl.plantZ[i] * 2 == bladeHitPos.z)
                    {
                        if (plantControl.plantID[i] == 23 || plantControl.plantID[i] == 24) ////vines and bushes
                        {
                            return false;
                        }
                        return true;
                    }
                }
        }
        return false;
    }
    /// <summary>
    /// Destroys the hole and shifts later entries down, so the arrays stay compact and indices
    /// after id drop by one. The updated list is saved.
    /// </summary>
    public void removeHole(int id)
    {
        Debug.Log("VT: Remove hole");
        Destroy(holes[id]);
        for (int i = id; i < totalholes - 1; i++)
        {
            holes[i] = holes[i + 1];
            holeScale[i] = holeScale[i + 1];
        }
        totalholes--;
        if (totalholes < 0)
        {
            Debug.Log("VT: total holes is < 0");
            totalholes = 0;
        }
        saveHoles();
    }

    /// <summary>
    /// Returns the new hole's index, or -1 when the list is full or a hole already exists at the
    /// snapped spot. With made true the hole starts at full scale 3. Otherwise it starts at 0.5 and
    /// updateHoles grows it.
    /// </summary>
    public int initHole(Vector3 bladeHitPos, bool made)
    {
        int theHole = -1;
        if (totalholes > 255)
            return -1;
        if (totalholes < 0)
            totalholes = 0;
        Debug.Log("VT: Init Hole at " + totalholes);
        int xx = (int)bladeHitPos.x;
        int zz = (int)bladeHitPos.z;

        // Snaps to even grid coordinates by rounding odd values away from zero, for example 5
        // becomes 6 and -5 becomes -6. The duplicate check and the stored position therefore match
        // the hole grid.
        if ((xx & 1) == 1)
        {
            if (xx < 0)
                xx--;
            else
                xx++;
        }
        if ((zz & 1) == 1)
        {
            if (zz < 0)
                zz--;
            else
                zz++;
        }

        bladeHitPos.x = xx;
        bladeHitPos.z = zz;

        if (testHoleExistsAt(bladeHitPos))
            return -1;

        theHole = totalholes;
        holes[totalholes] = (GameObject)Instantiate(Hole);
        holes[totalholes].SetActive(true);
        bladeHitPos.y = 0.2f;
        if (made)
            holeScale[totalholes] = 3.0f;
        else
            holeScale[totalholes] = 0.5f;
        holes[totalholes].transform.localScale = new Vector3(holeScale[totalholes], holeScale[totalholes], holeScale[totalholes]);
        holes[totalholes].transform.position = bladeHitPos;
        totalholes++;
        return theHole;
    }

    /// <summary>
    /// Grows each hole below scale 3 by 12 units per second scaled by frame time. At 60 fps that is
    /// 0.2 per frame, so a new 0.5 hole reaches 3 in about 13 frames. It may end slightly above 3.
    /// </summary>
    void updateHoles()
    {
        for (int i = 0; i < totalholes; i++)
        {
            if (holeScale[i] < 3)
            {
                holeScale[i] += (0.1f * 1.0f) * Time.smoothDeltaTime * 120;
                holes[i].transform.localScale = new Vector3(holeScale[i], holeScale[i], holeScale[i]);
            }
        }
    }

    /// <summary>
    /// For each house, decides whether it hides the player from the camera and switches it to
    /// transparent or opaque.
    /// </summary>
    void findObscuringObjects()
    {
        RaycastHit hit;
        int i;
        int layermask = -1;
        Vector3 camPos = maincamera.transform.position;
        Vector3 pos = player.transform.position;
        // Both directions are taken before the origin is raised, so the rays run between the
        // camera and a point 5 units above the player.
        Vector3 fwd = camPos - pos;
        Vector3 rev = pos - camPos;

        float distToPlayer = Vector3.Distance(pos, camPos);
        pos.y += 5;
        Vector3 playerXZ = player.transform.position;
        float distToBuilding = 0.0f;
        for (i = 0; i < houses.Length; i++)
        {
            if (houses[i] == null)
                continue;
            distToBuilding = Vector3.Distance(houses[i].transform.position, pos);
            Bounds b = houses[i].GetComponent<Collider>().bounds;
            // A camera inside the house's bounds always makes the house transparent.
            if (houses[i].GetComponent<Collider>().bounds.Contains(camPos))
            {
                setBuildingTransparent(i);
                continue;
            }

            // A house counts as blocking if either ray, from the player side or from the camera
            // side, first hits that house and the house is within 30 units. Otherwise it is made
            // opaque.
            if (Physics.Raycast(pos, fwd, out hit, distToPlayer))
            {
                if (hit.collider.gameObject == houses[i] && distToBuilding < 30)
                {

                    setBuildingTransparent(i);
                    continue;
                }
            }
            ///alternate test
            if (Physics.Raycast(camPos, rev, out hit, distToPlayer))
            {
                if (hit.collider.gameObject == houses[i] && distToBuilding < 30)
                {
                    setBuildingTransparent(i);
                    continue;
                }
            }
            setBuildingOpaque(i);
        }
    }

    void setBuildingTransparent(int i)
    {
        // A value of 24 marks a house already made transparent, so the material swap runs only
        // once. Houses farther along z than the player are left alone, as are all houses while the
        // player is entering one.
        if (housesObscure[i] >= 24)
            return;
        if (houses[i].transform.position.z > player.transform.position.z)
            return;
        if (playerEntersHousePhase > 0)
            return;
        MeshRenderer[] children;
        int j, k;

        housesObscure[i] = 24;
        children = houses[i].GetComponentsInChildren<MeshRenderer>();
        for (j = 0; j < children.Length; j++)
        {
            // Children named with "Shadow" keep their materials. Every other material gets a
            // transparent shader and alpha 1 − 24 × 0.025 = 0.4.
            if (children[j].gameObject.name.Contains("Shadow"))
                continue;
            for (k = 0; k < children[j].materials.Length; k++)
            {
                children[j].materials[k].shader = Shader.Find("Transparent/VertexLit");
                children[j].materials[k].color = new Color(0.8f, 0.8f, 0.8f, 1.0f - ((float)housesObscure[i] * 0.025f));
            }
        }
        GameObject[] colliders;

    }
}
