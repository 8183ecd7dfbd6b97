using UnityEngine;
using System;
using Prime31;

public partial class PlayerBehaviourScript : MonoBehaviour
{
    public enum ROOMIDS { ROOM, MUSEUM_LOBBY, MUSEUM_BUGS, GENERAL_STORE, CAVE, TOWN_HALL, BANK, TENT, MUSEUM_PLANTS, MUSEUM_MINERALS, CLOTHES_STORE, NPC_ROOM, TotalIDs };

    private enum animationType { IDLE, WALK, RUN };

    public enum playerActionType {NONE, PLAYERHASNET, PLAYERHASSHOVEL, PLAYERISWEEDING, PLAYERISPLANTING};

    public enum cat {MALECLOTHES, FEMALECLOTHES, FOOTWEAR, GLASSES}; // clothes store categories

    public bool testDropOnNPCTarget()
    {
        Vector3 npcpos = npcTarget.transform.position;
        npcpos.y = 2.0f;
        Vector3 newpos = maincamera.WorldToScreenPoint(npcpos);
        Debug.Log("VT: Dis from npc for drop = " + Vector3.Distance(newpos,Input.mousePosition));
        // Passing Vector3 values to Vector2.Distance drops z, so this compares screen pixels only.
        // The logged Vector3 distance also includes depth and can be larger.
        if (Vector2.Distance(newpos, Input.mousePosition) < 200.0f * touchxadj)
            return true;
        return false;
    }

    private void updateHandOverObject()
    {
        if (!objectHandOver)
            return;
        NPCControl npccontrol = npcTarget.GetComponent<NPCControl>();
        // Phases: 0 prompts, 1 waits for the player's tap or drop, or starts at once from an NPC.
        // 2 starts the flight after a 1 s give animation, 3 moves the item for 0.25 s and then
        // finishes.
        switch (handOverPhase)
        {
            case 0:
                if (handOverFrom == player)
                {
                    hudcontrol.openTheUI();
                    if(!tutorialControl.getTutorialPointCompleted(TutorialControl.FIRST_DELIVERY_TUTORIAL))
                    {
                        tutorialControl.setTutorialPoint(TutorialControl.FIRST_DELIVERY_TUTORIAL);
                        hudcontrol.showMessage("There's the item! To complete the delivery, just tap the object, or drag this object out of your inventory (it will close), and onto the person receiving it!", 10, false);
                        int isfedexitem = hudcontrol.getIsFedexObject(npccontrol,handOverObject,handOverType);
                        if (isfedexitem >= 0)
                            hudcontrol.pointAt(isfedexitem);
                        else
                            hudcontrol.pointAt((HUDControl.UIObjectID)handOverObject,handOverType);
                    }
                }
                handOverPhase++;
                break;
            case 1:
                if (handOverFrom == player)
                {
                    bool tappedItem = false;
                    int isfedexitem = hudcontrol.getIsFedexObject(npccontrol,handOverObject,handOverType);
                    if (isfedexitem >= 0)
                    {
                        if (hudcontrol.wasThisObjectTapped(isfedexitem))
                            tappedItem = true;

                        if (hudcontrol.isThisObjectInDragAndDrop(isfedexitem) || tappedItem)
                        {
                            // The UI closes as soon as the item is dragged. Completing needs
                            // either a tap or a drag that has been dropped on the target.
                            hudcontrol.closeTheUI();
                            hudcontrol.removePointAt();
                        }
                        if ((hudcontrol.isThisObjectInDragAndDrop(isfedexitem) && objectHandOverDropped) || tappedItem)
                        {
                            speechBubbleTransferObject.SetActive(true);
                            speechBubbleTransferObject.transform.position = offscreen;
                            handOverPhase++;
                            handOverDelay = Time.time + 1.0f;
                            playerOPC.cg.GetComponent<Animation>().CrossFade("give");
                            playerOPC.cg.GetComponent<Animation>()["give"].speed = 1.5f;
                            if(tappedItem)
                                hudcontrol.removeObjectTapped();
                            else
                                hudcontrol.removeDragAndDropObjectSelected();
                            Debug.Log("VT: Hand over object = " + handOverObject + "  " + handOverType);
                        }
                        else 
                        {
                            // The handover is dropped if the drop missed or if the item is no
                            // longer dragged with the inventory closed.
                            if (objectHandOverMissed)
                            {
                                turnOffSpeechDialog(false);
                                objectHandOver = false;
                                hudcontrol.removePointAt();
                                return;
                            }
                            if (!hudcontrol.isThisObjectInDragAndDrop(isfedexitem) && !hudcontrol.UIOpen) 
                            {
                                turnOffSpeechDialog(false);
                                objectHandOver = false;
                                hudcontrol.removePointAt();
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (hudcontrol.wasThisObjectTapped((HUDControl.UIObjectID)handOverObject,handOverType))
                            tappedItem = true;

                       if (hudcontrol.isThisObjectInDragAndDrop((HUDControl.UIObjectID)handOverObject,handOverType) || tappedItem)
                        {
                            hudcontrol.closeTheUI();
                            hudcontrol.removePointAt();
                        }
                        
                        if ((hudcontrol.isThisObjectInDragAndDrop((HUDControl.UIObjectID)handOverObject,handOverType) && objectHandOverDropped) || tappedItem)
                        {
                            speechBubbleTransferObject.SetActive(true);
                            speechBubbleTransferObject.transform.position = offscreen;
                            handOverPhase++;
                            handOverDelay = Time.time + 1.0f;
                            playerOPC.cg.GetComponent<Animation>().CrossFade("give");
                            playerOPC.cg.GetComponent<Animation>()["give"].speed = 1.5f;
                            if(tappedItem)
                                hudcontrol.removeObjectTapped();
                            else
                                hudcontrol.removeDragAndDropObjectSelected();
                            Debug.Log("VT: Hand over object = " + handOverObject + "  " + handOverType);
                        }
                        else 
                        {
                            if (objectHandOverMissed)
                            {
                                turnOffSpeechDialog(false);
                                objectHandOver = false;
                                hudcontrol.removePointAt();
                                return;
                            }
                            if (!hudcontrol.isThisObjectInDragAndDrop((HUDControl.UIObjectID)handOverObject,handOverType) && !hudcontrol.UIOpen) 
                            {
                                turnOffSpeechDialog(false);
                                objectHandOver = false;
                                hudcontrol.removePointAt();
                                return;
                            }
                        }
                    }
                }
                else
                {
                    //hand over phase 1 for handOverFrom NPC
                    if (isFavor)
                    {
						// An NPC-initiated favour is counted when the handover starts, before the
						// item arrives.
						portraitGrabber.pmStats[portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALFAVORSCOMPLETED]++;
                    }
                    handOverPhase++;
                    handOverDelay = Time.time + 1.0f;
                    speechBubbleTransferObject.SetActive(true);
                    speechBubbleTransferObject.transform.position = offscreen;
                    npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>().CrossFade("give");
                    npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>()["give"].speed = 1.5f;
                }
                break;
            case 2:
                if (Time.time < handOverDelay)
                {
                    return;
                }
                speechBubbleTransferObject.GetComponent<Renderer>().material.mainTexture = hudcontrol.getToolTexture(handOverObject,handOverType);
                Vector3 handOverFromPos;
                if (handOverFrom == player)
                {
                    handOverFromPos = playerOPC.cg.npcRightShoulder.transform.position;
                    // The item starts one unit toward -z from the giver's right shoulder and flies
                    // level at that height.
                    handOverFromPos.z--;
                    speechBubbleTransferObject.transform.position = handOverFromPos;
                    handOverToPos = npcTarget.transform.position;
                }
                else
                {
                    handOverFromPos = npcTarget.GetComponent<NPCControl>().cg.npcRightShoulder.transform.position;
                    handOverFromPos.z--;
                    speechBubbleTransferObject.transform.position = handOverFromPos;
                    handOverToPos = player.transform.position;
                }
                handOverToPos.z--;
                handOverToPos.y = handOverFromPos.y;
                handOverYPos = handOverFromPos.y;
                hudcontrol.closeTheUI();
                handOverToPosYAdj = 0.4f;
                handOverPhase++;
                handOverDelay = Time.time + 0.25f;

                sfx.playSoundFX(SoundFXController.fx.SFX_HANDOVER);
                break;
            case 3:
                // Lerping by a fraction of the remaining distance each frame slows near the
                // target. The 0.25 s timer, not arrival, ends the phase.
                speechBubbleTransferObject.transform.position = Vector3.Lerp(speechBubbleTransferObject.transform.position, handOverToPos, Time.smoothDeltaTime * 6);

                if (Time.time > handOverDelay)
                {
                    if (handOverTo == player)
                    {
                        int newinventorypos = -1;
                        if (handOverFrom.GetComponent<NPCControl>().characterID == NPCControl.characterType.MRSMOTTERSHEAD && isInside && insideRoomID == ROOMIDS.ROOM)
                        {
                            PreviewLabs.PlayerPrefs.SetBool("MMHO", true);
                            if (hudcontrol.arePocketsFull())
                                dropObject(handOverObject, handOverType, 0, 0, 1, false);
                            else
                            {
                                newinventorypos = hudcontrol.addObjectToInventory((HUDControl.UIObjectID)handOverObject, handOverType, false, 0);
                                hudcontrol.swapToToolTray(newinventorypos);
                            }
                        }
                        else
                            newinventorypos = hudcontrol.addObjectToInventory((HUDControl.UIObjectID)handOverObject, handOverType, false, 0);
                        if (handOverObject == 1)
                            swrve.sendCustomEvent("VT.FOOD.GET_SEED", "itemID", hudcontrol.getObjectStringID(handOverObject, handOverType));
                        if (npccontrol.favourIsFedEx)
                        {
                            hudcontrol.uiIconIsFedex[newinventorypos] = npccontrol.taskNPCNo + 1;
                            npccontrol.favourIsFedEx = false;
                        }
                    }
                    if (npccontrol.isBestie)
                        npccontrol.dailyGiftPending = false;
                    handOverPhase = 0;
                    speechBubbleTransferObject.SetActive(false);
                    objectHandOver = false;
                    Debug.Log("VT: Hand over object complete");
                    if (playerTaskPending)
                    {
                        playerTaskPending = false;
                        npccontrol.taskObject = -1;
                    }
                    else
                    {
                        npccontrol.favourAskedTodayComplete = true;
                    }
                    thoughtBubblePending = false;
                    npcFinishedTalking = false;
                    dialogSpeechControl.transferObjectComplete(handOverFrom);
                    // A gift adds 20 hearts, but once the player has a bestie only while this NPC
                    // is below 70.
                    if (handOverFrom == player) //player has given gift
                    {
                        if (!playerHasBestie())
                            npccontrol.adjustHeartScale(20);
                        else if (npccontrol.heartScale < 70)
                            npccontrol.adjustHeartScale(20);
                    }
                }
                break;
        }
    }

	public bool isStoreOpen()
	{
        // A close hour below 5 means the store closes after midnight. With open 9 and close 2 it
        // is open from 9 to 23 and at 0 and 1.
        if (storeCloseTime < 5) //store closes after midnight
        {
            if (hudcontrol.timeofdayhours >= storeOpenTime || hudcontrol.timeofdayhours < storeCloseTime)
                return true;

        }
        else if (hudcontrol.timeofdayhours >= storeOpenTime && hudcontrol.timeofdayhours < storeCloseTime)
        {
            return true;
        }
        return false;
	}

    public bool getSelfDestruct()
    {
        if (SELFDESTRUCT)
            return true;
        return false;
    }

    public bool getDebugEnabled()
    {
        return DEBUGENABLED;
    }

    public int findClosestDoor()
    {
        int t;
        float closest = 999999;
        int closestdoor = 0;
        // Returns 0 when there are no doors as well as when door 0 is closest.
        for (t = 0; t < doors.Length; t++)
        {
            if (Vector3.Distance(player.transform.position, doors[t].transform.position) < closest)
            {
                closestdoor = t;
                closest = Vector3.Distance(player.transform.position, doors[t].transform.position);
            }
        }
        return closestdoor;
    }

    public enum weatherType {SUNNY,RAINING,SNOWING,CLOUDY,FOGGY,STARTRAINING,STOPRAINING,STARTSNOWING,STOPSNOWING,RAINBOW};

    public void timeAdvance()
    {
        // Same 8-hour jump as the debug button, but the result is also saved under TODA, TODAD and
        // TODAH.
        hudcontrol.timeofdayAdvance += 8 * (60 * 60);

        systemTime = getSystemTime();

        for (int t = 0; t < 8; t++)
        {
            hudcontrol.timeofdayhours++;
            hudcontrol.timeofdayhours %= 24;
            if (hudcontrol.timeofdayhours == 0)
                hudcontrol.timeofdaydays++;
            setRandomGrass();

            if (hudcontrol.timeofdayhours == 5)
            {
                fiveOClockReset = true;
            }
        }

        PreviewLabs.PlayerPrefs.SetLong("TODA", hudcontrol.timeofdayAdvance);
        PreviewLabs.PlayerPrefs.SetInt("TODAD", hudcontrol.timeofdaydays);
        PreviewLabs.PlayerPrefs.SetInt("TODAH", hudcontrol.timeofdayhours);
        hudcontrol.settingTimeManually = true;
        pTimeOfDayMinutes = -1.0f;
        setLightingForTimeOfDay();
        ignoremouseup = true;
        mouseDown = false;
    }

    public int findNearestHole(Vector3 pos, float maxDistance)
    {
        int t;
        int closestholeno = -1;
        float closestdistance = 9999;
        // Returns -1 when no hole is strictly closer than maxDistance.
        for (t = 0; t < totalholes; t++)
        {
            float distance = Vector3.Distance(pos, holes[t].transform.position);
            if (distance < closestdistance && distance < maxDistance)
            {
                closestdistance = distance;
                closestholeno = t;
            }
        }
        return closestholeno;
    }

    void constructChildDialog()
    {
        NPCControl cc = adoptedChild.GetComponent<NPCControl>();
        int t = 0;
        if (cc.childIsLearning >= 0)
        {
            if (!isInside)
            {
            playerDialog[0] = "> " + dialogControl.dt.childLearningCommandsOutside[0];
            playerDialog[1] = "> " + dialogControl.dt.childLearningCommandsOutside[1];
            playerDialog[2] = "> " + dialogControl.dt.childLearningCommandsOutside[2];
            playerDialog[3] = "> " + dialogControl.dt.childLearningCommandsOutside[3];
            }
            else
            {
                playerDialog[0] = "> " + dialogControl.getAdoptedChildCommands(0);
                playerDialog[1] = "> " + dialogControl.getAdoptedChildCommands(1);
                playerDialog[2] = "> " + dialogControl.getAdoptedChildCommands(2);
            }

        }
        else if (cc.childNeedsToLearn == 1)
        {
            // Slot 0 is the salutation, so one directive per unlearned skill follows from slot 1.
            playerDialog[0] = dialogControl.getPlayerChildSalutation() + dialogControl.SWITCH_DIALOG_TO_THE_NPC;
            dialogControl.getChildDialog(cc, 0);
            t = 1;
            if (cc.childHasLearned[0] == 0)
            {
                playerDialog[t] = "> " + dialogControl.getAdoptedChildHelpDirectives(1);
                t++;
            }
            if (cc.childHasLearned[1] == 0)
            {
                playerDialog[t] = "> " + dialogControl.getAdoptedChildHelpDirectives(2);
                t++;
            }
            if (cc.childHasLearned[2] == 0)
            {
                playerDialog[t] = "> " + dialogControl.getAdoptedChildHelpDirectives(3);
                t++;
            }
            dialogControl.getChildDialogFollowUp(cc, 4);

        }
        else if (cc.childNeedsToLearn == 2)
        {
            playerDialog[0] = dialogControl.getPlayerChildSalutation() + dialogControl.SWITCH_DIALOG_TO_THE_NPC;

            dialogControl.getChildDialog(cc, 9);
            // Shown once; the flag is cleared straight away.
            cc.childNeedsToLearn = 0;
        }
        else
        {
            for (t = 0; t < 8; t++)
                playerDialogFollowup[t] = string.Empty; //clear this

            dialogControl.getChildDialog(cc, 0);
            dialogControl.getChildDialogFollowUp(cc, 4);

            t = 0;

            if (cc.childHasLearned[0] > 0)
            {
                playerDialog[t] = "> " + dialogControl.getAdoptedChildHelpDirectives(10);
                t++;
            } 
            if (cc.childHasLearned[1] > 0)
            {
                playerDialog[t] = "> " + dialogControl.getAdoptedChildHelpDirectives(11); 
                t++;
            } 
            if (cc.childHasLearned[2] > 0)
            {
                playerDialog[t] = "> " + dialogControl.getAdoptedChildHelpDirectives(12);
                t++;
            }

            playerDialog[t] = "> " + dialogControl.getAdoptedChildCommands(0);
            t++;
            playerDialog[t] = "> " + dialogControl.getAdoptedChildCommands(1);
            t++;
            playerDialog[t] = "> " + dialogControl.getAdoptedChildCommands(2);
            t++;

            playerDialog[t] = "> " + dialogControl.dt.childLearningCommandsOutside[3];
            t++;

            // At least 4 entries are always present. Anything past 3 moves to the follow-up list:
            // with all three skills learned t is 7, dialog 3..6 become follow-up 0..3, slot 3
            // becomes the "Something else" prompt and 4..6 are cleared.
            if (t > 4) //move the overflow to the follow-up and set the common one to "Something else"
            {
                for (int i = 0; i < (t - 3); i++)
                {
                    playerDialogFollowup[i] = playerDialog[i + 3];
                    if (i == 0)
                        playerDialog[i + 3] = "> Something else...";
                    else
                        playerDialog[i + 3] = string.Empty;
                }
            }

        }
    }

    public bool getTapToDebug()
    {
        return TAPTODEBUG;
    }

    public bool getTapToDebugEnabled()
    {
        return TAPTODEBUGENABLED;
    }

    public void enableTapToDebug()
    {
        TAPTODEBUGENABLED = true;
        PreviewLabs.PlayerPrefs.SetBool("TAPTODEBUG", true);
    }

	public long getSystemTime()
	{
		// Seconds since 1 January 0001 UTC, not the Unix epoch. timeofdayAdvance pushes the game
		// clock ahead of real time.
		long systemtime1 = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond;
        if (hudcontrol != null)
            systemtime1 += hudcontrol.timeofdayAdvance;

        return systemtime1;
	}

	public string getTotalDaysPlayed()
	{
		long totaldaysplayed = 0;
		// Whole days by integer division, so 1.9 days reads as "1".
		totaldaysplayed = (systemTime - firstPlayedTimeStamp) / 86400;
		return "" + totaldaysplayed;
	}

    void doPlayerStuckDetection()
    {
        bool isPlayerStuck = false;
        if (playerEntersHousePhase == 0)
            stuckTime = 0;
        // A 15-second watchdog starts in phases 3-9 or 15 and up. Once started it keeps running
        // through any non-zero phase and is cleared only at phase 0.
        if (playerEntersHousePhase >= 3 && playerEntersHousePhase < 10 && stuckTime == 0)
            stuckTime = Time.time + 15;
        if (playerEntersHousePhase >= 15 && stuckTime == 0)
            stuckTime = Time.time + 15;
        if (playerEntersHousePhase > 0 && stuckTime > 0 && Time.time > stuckTime)
            isPlayerStuck = true;
        if (isPlayerStuck)
        {
            unStickPlayer();
        }
    }

    /// <summary>
    /// Same resets as resetAllActions, plus it closes the speech dialog and restarts the player.
    /// </summary>
    void unStickPlayer()
    {
        stuckTime = 0;
        playerEntersHousePhase = 0;

        playerGatheringPlantPhase = 0;
        playerGatheringVegPhase = 0;
        playerGatheringMineralPhase = 0;
        playerGatheringObjectPhase = 0;
        playerGatheringGarbagePhase = 0;
        playerWateringPlantPhase = 0;
        playerHoleFillingPhase = 0;
        playerPlantingPhase = 0;

        playerGatheringPlant = false;
        playerGatheringVeg = false;
        playerGatheringMineral = false;
        playerGatheringObject = false;
        playerGatheringGarbage = false;
        playerWateringPlant = false;
        playerFillingHole = false;
        playerPlanting = false;
        cutsceneOn = false;

        macheteInUse = false;
        axeInUse = false;
        shovelInUse = false;
        usingAxe = false;
        objectHandOver = false;

        turnOffSpeechDialog(false);

        restartPlayer();
    }

    void resetAllActions()
    {
        stuckTime = 0;
        playerEntersHousePhase = 0;

        playerGatheringPlantPhase = 0;
        playerGatheringVegPhase = 0;
        playerGatheringMineralPhase = 0;
        playerGatheringObjectPhase = 0;
        playerGatheringGarbagePhase = 0;
        playerWateringPlantPhase = 0;
        playerHoleFillingPhase = 0;
        playerPlantingPhase = 0;

        playerGatheringPlant = false;
        playerGatheringVeg = false;
        playerGatheringMineral = false;
        playerGatheringObject = false;
        playerGatheringGarbage = false;
        playerWateringPlant = false;
        playerFillingHole = false;
        playerPlanting = false;
        cutsceneOn = false;

        macheteInUse = false;
        axeInUse = false;
        shovelInUse = false;
        usingAxe = false;
        objectHandOver = false;
    }

    public void setupLocalNotification(int secondsFromNow, string message)
    {
        Debug.Log("VT: Set Notification " + message);
        setLocalNotification(secondsFromNow, message);
    }

    public void cancelLastNotification()
    {
        int notificationid = PreviewLabs.PlayerPrefs.GetInt("NOTID") - 1;
        EtceteraAndroid.cancelNotification(notificationid);
    }
    public int getInteriorRooms()
    {
        int total = 0;
        for (int t = 0; t < townFeatureUI.interiorRoomLayout.Length; t++)
            total += townFeatureUI.interiorRoomLayout[t];
        return total;
    }

    public bool isAmazonBuild()
    {
		return isAmazon;
    }

	public void setLocalNotification( int secondsFromNow, string message)
	{
		Debug.Log("VT: Android notification fires in " + secondsFromNow + " seconds!");

        var config = new AndroidNotificationConfiguration( secondsFromNow, "Virtual Town", message, "" );
                int notificationid = Prime31.EtceteraAndroid.scheduleNotification( config );
		// Stored one above the scheduled ID; cancelLastNotification subtracts the 1 again.
		PreviewLabs.PlayerPrefs.SetInt("NOTID",notificationid + 1);
	}
	
	void fixTime()
	{
        Debug.Log("FIX TIME");
        int t;
        // Raw clock without timeofdayAdvance. The day number below uses local time while the stamp
        // is UTC.
        long currentTimeStamp = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond;
        PreviewLabs.PlayerPrefs.SetLong("LastPlayedTimeStamp", currentTimeStamp);
        currentPlayedDay = System.DateTime.Now.DayOfYear;
        PreviewLabs.PlayerPrefs.SetInt("LastPlayedDay", currentPlayedDay);

		for (t=0;t<farmingControl.totalVeg;t++)
		{
            // A planting time more than 1.5 hours (5400 s) in the future is moved to 5400 s in the
            // past.
            if (farmingControl.vegPlantedTime[t] - currentTimeStamp > 1.5f * 3600)
            {
				farmingControl.vegPlantedTime[t] = currentTimeStamp - (int)(1.5f * 3600);
			}
		}

        if (childAdopted)
        {
            // A birth time in the future is clamped to now.
            if (adoptedChild.GetComponent<NPCControl>().cg.bornTime > currentTimeStamp)
            {
                adoptedChild.GetComponent<NPCControl>().cg.bornTime = currentTimeStamp;
            }
        }
	}

	public bool testTimeCheat()//only test at start from saved time to live time and live time to saved time (if saving when you leave the game
	{
		if (checkForTimeCheat==true)
			return true;
		// No server time or no network means no cheat is reported. A pending checkForTimeCheat
		// flag always reports one.
		if (serverTime == 0)
      	{
        	return false;
       	}
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return false;
		long systemtime = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerSecond / 3600;
        long servertime = serverTime / 3600;
		
		// Compares in whole hours and flags a gap of more than 13 hours either way.
		if (servertime - systemtime < -13 || servertime - systemtime > 13)
		{
			return true;
		}
		return false;
	}
}
