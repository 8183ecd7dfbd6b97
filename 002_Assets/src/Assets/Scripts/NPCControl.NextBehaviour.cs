/*
 * Picks and starts an NPC's next activity. A candidate is drawn at random from the shared list
 * and, half the time, from the list for the NPC's personality. Later checks then override it in a
 * fixed order: favour, night, mourning, hunger, lottery and force. For an adopted or
 * adoption-woman child, a child branch replaces the choice using the current child command. Adults
 * instead get rain, bestie and gift overrides. One large switch then turns the final choice into
 * shared state (currentBehaviour, path target, animation, timers and the activity label text),
 * falling back to setActionIdle when no target can be found.
 */
using System;
using JsonFx.Json;
using PreviewLabs;
using UnityEngine;

public partial class NPCControl : MonoBehaviour
{
    /// <summary>
    /// When force is true, forceBehaviour is used instead of the random pick. An active lottery
    /// overrides both parameters for everyone except adopted children and the adoption woman's
    /// child. The method can return without changing anything. The first early return happens when
    /// another NPC already runs the same non-social behaviour. The second is for the adoption woman
    /// herself. Neither return resets the timers, so the current activity carries on.
    /// </summary>
    public void getNextBehaviour(bool force, behaviours forceBehaviour)
    {
        int i;
        int[] walkPos;
        // The default is overwritten on the next statements, so WALKTOPOINT only matters as an
        // initial value for the local.
        behaviours behaviours = behaviours.WALKTOPOINT;
        // These two resets run on every call, even when one of the early returns below leaves the
        // current behaviour in place. The label offset is raised again only when this NPC starts a
        // CHAT or ARGUMENT as the initiator.
        npcLabelYAdj = 0f;
        cg.enableLookAtPlayer = true;
        // Random.value scaled by the array length gives an index. For example, 0.62 with a length
        // of 8 gives (int)4.96 = 4.
        behaviours = sharedBehaviours[(int)(UnityEngine.Random.value * (float)sharedBehaviours.Length)];
        // A coin flip decides whether the personality list replaces the shared pick. A personality
        // type not listed in the switch keeps the shared pick.
        if (UnityEngine.Random.value < 0.5f)
        {
            switch (personality)
            {
                case personalityType.SILLY:
                    behaviours = sillyBehaviours[(int)(UnityEngine.Random.value * (float)sillyBehaviours.Length)];
                    break;
                case personalityType.CRANKY:
                    behaviours = crankyBehaviours[(int)(UnityEngine.Random.value * (float)crankyBehaviours.Length)];
                    break;
                case personalityType.BRAGGY:
                    behaviours = braggyBehaviours[(int)(UnityEngine.Random.value * (float)braggyBehaviours.Length)];
                    break;
                case personalityType.HYPER:
                    behaviours = hyperBehaviours[(int)(UnityEngine.Random.value * (float)hyperBehaviours.Length)];
                    break;
            }
        }
        // Each override below wins over everything before it, so the order of these checks sets
        // their priority. A favour is only considered when none has been asked today, and then
        // only with a 10% chance.
        if (!favourAskedToday && UnityEngine.Random.value < 0.1f)
        {
            behaviours = behaviours.ASKAFAVOUR;
        }
        // From 19:00 until before 05:00, there is a 30% chance of heading home.
        if (pbs.hudcontrol.timeofdayhours >= 19 || pbs.hudcontrol.timeofdayhours < 5)
        {
            if (UnityEngine.Random.value < 0.3f)
            {
                behaviours = behaviours.GOHOME;
            }
        }
        // The saved NPCDiedGender value acts as a flag: any value above zero means a death is
        // being mourned, and mourning then wins 75% of the time over the earlier picks.
        int diedGender = PreviewLabs.PlayerPrefs.GetInt("NPCDiedGender");
        if (diedGender > 0 && UnityEngine.Random.value < 0.75f)
        {
            behaviours = behaviours.MOURNING;
        }
        // Hunger is considered only if nothing has been eaten today and hitPoints is at most 10.
        // It also needs either hitPoints below 10 or a time of 16:00 or later. So a full-health
        // NPC (hitPoints 10) only gets hungry in the late afternoon.
        if ((hitPoints < 10 || pbs.hudcontrol.timeofdayhours >= 16) && eatenToday <= 0 && hitPoints <= 10)
        {
            // The chance grows as health drops. For example, hitPoints 7 gives (11-7)*10 = 40, a
            // 40% chance. The food trip also needs getRandomVeg to report a vegetable (index 0 or
            // above).
            int hungerRoll = (11 - hitPoints) * 10;
            if (UnityEngine.Random.value * 100f < (float)hungerRoll && pbs.farmingControl.getRandomVeg() >= 0)
            {
                behaviours = behaviours.GATHERFOOD;
            }
            else if (hitPoints < 5 && forceFedToday == 0)
            {
                // This is the starving fallback when no food trip was chosen and the NPC has not
                // been force-fed today. For example, hitPoints 3 gives (6-3)*20 = 60%. hungerRoll
                // is reused here as a 0–2 pick between the three hunger displays.
                int starvingChance = (6 - hitPoints) * 20;
                if ((int)(UnityEngine.Random.value * 100f) < starvingChance)
                {
                    hungerRoll = (int)(UnityEngine.Random.value * 3f);
                    if (hungerRoll == 0)
                    {
                        behaviours = behaviours.LOOKINGFORFOOD;
                    }
                    else if (hungerRoll == 1)
                    {
                        behaviours = behaviours.FEELINGHUNGRY;
                    }
                    else
                    {
                        behaviours = behaviours.FEELINGHUNGRY2;
                    }
                }
            }
        }
        // A pending lottery replaces the caller's force arguments, so the rest of the method
        // treats TOWN_SQUARE_EVENT exactly like a forced choice.
        if (pbs.townEventsControl.lotteryPending && !isAdoptionWomanChild && !isAdopted)
        {
            forceBehaviour = behaviours.TOWN_SQUARE_EVENT;
            force = true;
        }
        if (force)
        {
            behaviours = forceBehaviour;
        }
        else if (behaviours != behaviours.ASKAFAVOUR && behaviours != behaviours.CHAT && behaviours != behaviours.ARGUMENT && behaviours != behaviours.PICKWEEDS && !isAdopted)
        {
            for (i = 0; i < pbs.totalNPCs; i++)
            {
                // Null slots in otherCharacters are skipped, and the NPC's own entry is excluded
                // by comparing components.
                if (!(pbs.otherCharacters[i] == null) && !(pbs.otherCharacters[i].GetComponent<NPCControl>() == this) && pbs.otherCharacters[i].GetComponent<NPCControl>().currentBehaviour == behaviours)
                {
                    return;
                }
            }
        }
        // The adoption woman never gets a new behaviour from here. Only the two resets at the top
        // of the method apply to her.
        if (characterID == characterType.ADOPTION_WOMAN)
        {
            return;
        }
        // From here on a behaviour is committed. The timers and bend angle are cleared first, so
        // each case below only sets what it needs. Cases that bend over set bendAngle again after
        // this reset.
        behaviourTime = -1f;
        startBehaviourTime = false;
        cg.bendAngle = 0f;
        // Capping adopted children at age 16 means the next condition is true for every adopted
        // NPC, so they always take the child branch.
        if (isAdopted && cg.age > 16f)
        {
            cg.age = 16f;
        }
        if ((isAdopted && cg.age < 18f) || isAdoptionWomanChild)
        {
            // A forced behaviour skips the child choice entirely and goes straight to the switch
            // below.
            if (!force)
            {
                if (isAdoptionWomanChild)
                {
                    // The adoption woman's child follows once pbs.childAdopted is set. Before that
                    // it picks from its own list, whose entries are cast to behaviours.
                    if (pbs.childAdopted)
                    {
                        behaviours = behaviours.FOLLOWPLAYER;
                    }
                    else
                    {
                        behaviours = (behaviours)adoptionWomanChildBehaviours[(int)(UnityEngine.Random.value * (float)adoptionWomanChildBehaviours.Length)];
                    }
                }
                else
                {
                    // getChildHunger runs before the command switch. The hunger check after the
                    // switch then reads hitPoints, forceFedToday and eatenToday.
                    getChildHunger();
                    switch (currentChildCommand)
                    {
                        case childCommands.STAY_CLOSE:
                            // Staying close means catching up once the child is more than 20 units
                            // from the player. Otherwise it picks an idle activity from the list
                            // for its age, where over 12 counts as adolescent.
                            if (Vector3.Distance(base.transform.position, pbs.player.transform.position) > 20f)
                            {
                                behaviours = behaviours.FOLLOWPLAYER;
                            }
                            else if (cg.age > 12f)
                            {
                                behaviours = (behaviours)adolescentBehavioursStayClose[(int)(UnityEngine.Random.value * (float)adolescentBehavioursStayClose.Length)];
                            }
                            else
                            {
                                behaviours = (behaviours)childBehavioursStayClose[(int)(UnityEngine.Random.value * (float)childBehavioursStayClose.Length)];
                            }
                            break;
                        case childCommands.GO_PLAY:
                            if (cg.age > 12f)
                            {
                                behaviours = (behaviours)adolescentBehavioursGoAndPlay[(int)(UnityEngine.Random.value * (float)adolescentBehavioursGoAndPlay.Length)];
                            }
                            else
                            {
                                behaviours = (behaviours)childBehavioursGoAndPlay[(int)(UnityEngine.Random.value * (float)childBehavioursGoAndPlay.Length)];
                            }
                            break;
                        case childCommands.GO_INSIDE:
                            behaviours = (behaviours)childBehavioursGoInside[(int)(UnityEngine.Random.value * (float)childBehavioursGoInside.Length)];
                            break;
                        case childCommands.HELP_GROW_FOOD:
                            // The mayor's points use Vector3.zero to mean "not set". Digging or
                            // planting wins over harvesting. With neither set, the child just
                            // follows the player.
                            if (mayorPlantPoint != Vector3.zero || mayorDigPoint != Vector3.zero)
                            {
                                behaviours = behaviours.DIGGINGANDPLANTING;
                            }
                            else if (mayorHarvestPoint != Vector3.zero)
                            {
                                behaviours = behaviours.HARVESTING;
                            }
                            else
                            {
                                behaviours = behaviours.FOLLOWPLAYER;
                            }
                            break;
                        case childCommands.HELP_FIND_BUGS:
                            behaviours = behaviours.BUGCATCHING;
                            break;
                        case childCommands.HELP_MAINTAIN_TOWN:
                            // Town maintenance tasks are checked in priority order: weeding first,
                            // then filling holes, then garbage. If no point is set, the child
                            // falls back to following the player.
                            if (mayorWeedingPoint != Vector3.zero)
                            {
                                behaviours = behaviours.PICKWEEDS;
                            }
                            else if (mayorFillPoint != Vector3.zero)
                            {
                                behaviours = behaviours.FILLINGHOLES;
                            }
                            else if (mayorGarbagePoint != Vector3.zero)
                            {
                                behaviours = behaviours.COLLECTGARBAGE;
                            }
                            else
                            {
                                behaviours = behaviours.FOLLOWPLAYER;
                            }
                            break;
                        // The three learning commands share one rule: catch up beyond 20 units,
                        // otherwise pick an idle activity from the younger child's stay-close list
                        // regardless of age.
                        case childCommands.LEARN_FARMING:
                        case childCommands.LEARN_BUG_CATCHING:
                        case childCommands.LEARN_TOWN_MAINTENANCE:
                            if (Vector3.Distance(base.transform.position, pbs.player.transform.position) > 20f)
                            {
                                behaviours = behaviours.FOLLOWPLAYER;
                            }
                            else
                            {
                                behaviours = (behaviours)childBehavioursStayClose[(int)(UnityEngine.Random.value * (float)childBehavioursStayClose.Length)];
                            }
                            break;
                        // WHATS_UP leaves the behaviour as chosen by the adult-style rolls above.
                        case childCommands.WHATS_UP:
                            break;
                    }

                    // Child hunger overrides whatever the command produced. For example, hitPoints
                    // 2 gives (6-2)*20 = 80%. This needs the child to be neither force-fed nor fed
                    // today.
                    if (hitPoints < 5 && forceFedToday == 0 && eatenToday == 0)
                    {
                        int childHungerChance = (6 - hitPoints) * 20;
                        if ((int)(UnityEngine.Random.value * 100f) < childHungerChance)
                        {
                            behaviours = (behaviours)childBehavioursHungry[(int)(UnityEngine.Random.value * (float)childBehavioursHungry.Length)];
                        }
                    }
                    else if (PreviewLabs.PlayerPrefs.GetBool("ChildReadyToLearn") && childIsLearning < 0 && childLearningTimes == 0 && cg.age >= 10f && (childHasLearned[0] == 0 || childHasLearned[1] == 0 || childHasLearned[2] == 0))
                    {
                        behaviours = behaviours.CHILDNEEDSTOLEARN;
                    }
                }
            }
        }
        else
        {
            if (isAdoptionWomanChild)
            {
                Debug.Log("GETNEXTBEHAVIOUR FOR AWC FALL THROUGH!!");
            }
            // The 25% rain check only applies to unforced picks.
            if (pbs.weather == PlayerBehaviourScript.weatherType.RAINING && !force && UnityEngine.Random.value < 0.25f)
            {
                behaviours = behaviours.GOHOME;
            }
            // A pending daily gift from a bestie has no !force guard, so it replaces even a forced
            // behaviour. Without a gift, a bestie follows the player 10% of the time on unforced
            // picks.
            if (isBestie && dailyGiftPending)
            {
                behaviours = behaviours.FIND_PLAYER_GIVE_GIFT;
            }
            else if (isBestie && UnityEngine.Random.value < 0.1f && !force)
            {
                behaviours = behaviours.FOLLOWPLAYER;
            }
        }

        // Each case commits the chosen behaviour: it sets currentBehaviour, a target and path, an
        // animation, a timer and the label text in activityText2. Where no target can be found,
        // the case calls setActionIdle and leaves early. Behaviours with no case here keep only
        // the resets made above.
        switch (behaviours)
        {
            case behaviours.DEPRESSED:
            case behaviours.FEELINGHUNGRY:
            case behaviours.MOURNING:
                cg.actionMod = CharacterGeneration.actionMods.LOOKDOWN;
                currentBehaviour = behaviours;
                // behaviourTime is an absolute time: the current Time.time plus 10 to 20 seconds.
                // For example, Time.time 100 and a random value of 0.5 give 115.
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                if (currentBehaviour == behaviours.MOURNING)
                {
                    activityText2 = pbs.dialogControl.dt.thinkingMourning[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.thinkingMourning.Length)];
                    // The mourning line has its "*" replaced by the saved name of the NPC who
                    // died.
                    activityText2 = activityText2.Replace("*", PreviewLabs.PlayerPrefs.GetString("NPCDiedName"));
                }
                else if (currentBehaviour == behaviours.FEELINGHUNGRY)
                {
                    activityText2 = pbs.dialogControl.dt.thinkingHungerText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.thinkingHungerText.Length)];
                }
                else
                {
                    activityText2 = pbs.dialogControl.dt.sadText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.sadText.Length)];
                }
                break;
            case behaviours.CHAT:
                currentBehaviour = behaviours;
                // A zero behaviourTime is used by the social and target-driven cases instead of a
                // timed end.
                behaviourTime = 0f;
                // textIndex is declared inside the CHAT section, but C# scopes it to the whole
                // switch block. That is why ARGUMENT below can assign and reuse it.
                int textIndex;
                activityText2 = pbs.dialogControl.dt.meetUpText[textIndex = (int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.meetUpText.Length)];
                // chatAbout indexes the chattingText lines. chatAboutSubject is a separate roll
                // from 0 to 10.
                chatAbout = (int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.chattingText.Length);
                chatAboutSubject = (int)(UnityEngine.Random.value * 11f);
                npcLabelYAdj = 0f;
                // A partner is only searched for when this NPC does not already have one. The
                // first NPC that is walking to a point and has no partner of its own is taken.
                // Both NPCs are then bound to each other by initChatWith.
                if (chatNPC == null)
                {
                    for (i = 0; i < pbs.totalNPCs; i++)
                    {
                        if (!(pbs.otherCharacters[i].GetComponent<NPCControl>() == this) && pbs.otherCharacters[i].GetComponent<NPCControl>().chatNPC == null && pbs.otherCharacters[i].GetComponent<NPCControl>().currentBehaviour == behaviours.WALKTOPOINT)
                        {
                            npcLabelYAdj = 64f;
                            chatNPC = pbs.otherCharacters[i].GetComponent<NPCControl>();
                            // The meeting point is a random open spot within 30 units. The partner
                            // receives the same textIndex, meeting point and chatAbout, so both
                            // NPCs show matching conversation text.
                            positionToFollow = pbs.findRandomOpenAreaPosition(base.transform.position, 30f);
                            pbs.otherCharacters[i].GetComponent<NPCControl>().initChatWith(this, textIndex, positionToFollow, chatAbout);
                            setCurrentAnimation(npcAnimations.WALK);
                            pathTarget = positionToFollow;
                            doSearchPath();
                            break;
                        }
                    }
                }
                // With no willing partner, the NPC idles for one second instead. currentBehaviour
                // has already been set to CHAT by this point.
                if (chatNPC == null)
                {
                    setActionIdle(1f);
                    break;
                }
                // The "*" in the meet-up line becomes the partner's name. This needs chatNPC to be
                // set, which is why the check comes first.
                activityText2 = activityText2.Replace("*", chatNPC.characterName);
                timeToNextAnimationChange = 0f;
                break;
            // An argument pairs up the same way a chat does. The difference is that the partner
            // gets targetOfAnger set while the initiator's flag is cleared. Both the opening line
            // and the partner's line come from madAtText at the same textIndex.
            case behaviours.ARGUMENT:
                currentBehaviour = behaviours;
                behaviourTime = 0f;
                activityText2 = pbs.dialogControl.dt.madAtText[textIndex = (int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.madAtText.Length)];
                chatAboutSubject = (int)(UnityEngine.Random.value * 11f);
                activityText2 = pbs.dialogControl.dt.madAtText[textIndex];
                chatAbout = (int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.madAtText.Length);
                // positionToFollow starts at the NPC's own spot and is replaced by the meeting
                // point only when a partner is found.
                positionToFollow = base.transform.position;
                npcLabelYAdj = 0f;
                targetOfAnger = false;
                if (chatNPC == null)
                {
                    for (i = 0; i < pbs.totalNPCs; i++)
                    {
                        if (!(pbs.otherCharacters[i].GetComponent<NPCControl>() == this) && pbs.otherCharacters[i].GetComponent<NPCControl>().chatNPC == null && pbs.otherCharacters[i].GetComponent<NPCControl>().currentBehaviour == behaviours.WALKTOPOINT)
                        {
                            npcLabelYAdj = 64f;
                            chatNPC = pbs.otherCharacters[i].GetComponent<NPCControl>();
                            chatNPC.targetOfAnger = true;
                            positionToFollow = pbs.findRandomOpenAreaPosition(base.transform.position, 30f);
                            pbs.otherCharacters[i].GetComponent<NPCControl>().initArgumentWith(this, textIndex, positionToFollow, chatAbout);
                            break;
                        }
                    }
                }
                if (chatNPC == null)
                {
                    setActionIdle(1f);
                    break;
                }
                activityText2 = activityText2.Replace("*", chatNPC.characterName);
                // Unlike CHAT, the initiator of an argument starts walking only after a partner is
                // found. It uses the slowdown-enabled path search.
                setCurrentAnimation(npcAnimations.WALK);
                pathTarget = positionToFollow;
                doSearchPath(allowSlowdown: true);
                timeToNextAnimationChange = 0f;
                break;
            case behaviours.STARINGATTHECLOUDS:
                cg.actionMod = CharacterGeneration.actionMods.LOOKUP;
                currentBehaviour = behaviours;
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                activityText2 = pbs.dialogControl.dt.staringAtCloudsText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.staringAtCloudsText.Length)];
                break;
            // The moon and sunset lines only appear in sunny weather. Hours 17–18 show the sunset
            // line and 19 or later the moon line. All other hours, including before 05:00, and all
            // other weather fall back to a random cloud line.
            case behaviours.LOOKINGATTHEMOONORSUNSET:
                cg.actionMod = CharacterGeneration.actionMods.LOOKUP;
                currentBehaviour = behaviours;
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                if (pbs.weather == PlayerBehaviourScript.weatherType.SUNNY)
                {
                    if (pbs.hudcontrol.timeofdayhours >= 17 && pbs.hudcontrol.timeofdayhours < 19)
                    {
                        activityText2 = pbs.dialogControl.dt.lookingAtSunsetText[0];
                    }
                    else if (pbs.hudcontrol.timeofdayhours >= 19)
                    {
                        activityText2 = pbs.dialogControl.dt.lookingAtMoonText[0];
                    }
                    else
                    {
                        activityText2 = pbs.dialogControl.dt.staringAtCloudsText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.staringAtCloudsText.Length)];
                    }
                }
                else
                {
                    activityText2 = pbs.dialogControl.dt.staringAtCloudsText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.staringAtCloudsText.Length)];
                }
                break;
            case behaviours.FOLLOWPLAYER:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                // Only an NPC with urgent feedback pending, a bestie or an adopted child actually
                // follows. Anyone else idles for five seconds instead.
                if (!urgentStateFeedbackPending && !isBestie && !isAdopted)
                {
                    setActionIdle(5f);
                    break;
                }
                currentBehaviour = behaviours.FOLLOWPLAYER;
                // The adoption woman's child trails her rather than the player.
                if (isAdoptionWomanChild)
                {
                    positionToFollow = pbs.adoptionWoman.transform.position;
                }
                else
                {
                    positionToFollow = pbs.player.transform.position;
                }
                pathTarget = positionToFollow;
                // No path is searched while the player is indoors. The target is still stored in
                // pathTarget for later use.
                if (!pbs.isInside)
                {
                    doSearchPath(allowSlowdown: true);
                }
                startBehaviourTime = true;
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                if (isAdopted)
                {
                    activityText2 = pbs.dialogControl.dt.childFollowingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.childFollowingText.Length)];
                    // The "*" in the child's following line becomes a parent term based on the
                    // player character's gender. The adoption woman's child instead gets a fixed
                    // name.
                    if (isAdoptionWomanChild)
                    {
                        activityText2 = activityText2.Replace("*", "Miss Goode");
                    }
                    else if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
                    {
                        activityText2 = activityText2.Replace("*", "dad");
                    }
                    else
                    {
                        activityText2 = activityText2.Replace("*", "mom");
                    }
                    // While the player's house-entry phase is between 1 and 9, an adopted child
                    // switches to FOLLOWPLAYERHOME. The path and timer set above are kept.
                    if (!isAdoptionWomanChild && pbs.playerEntersHousePhase > 0 && pbs.playerEntersHousePhase < 10)
                    {
                        currentBehaviour = behaviours.FOLLOWPLAYERHOME;
                    }
                }
                else
                {
                    activityText2 = pbs.dialogControl.dt.followingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.followingText.Length)];
                    activityText2 = activityText2.Replace("*", "the mayor");
                }
                break;
            // The gift delivery reuses the follow-the-mayor path, timer and text, but without the
            // eligibility check of FOLLOWPLAYER.
            case behaviours.FIND_PLAYER_GIVE_GIFT:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours.FIND_PLAYER_GIVE_GIFT;
                positionToFollow = pbs.player.transform.position;
                pathTarget = positionToFollow;
                doSearchPath(allowSlowdown: true);
                startBehaviourTime = true;
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                activityText2 = pbs.dialogControl.dt.followingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.followingText.Length)];
                activityText2 = activityText2.Replace("*", "the mayor");
                break;
            case behaviours.FOLLOWPLAYERHOME:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours.FOLLOWPLAYERHOME;
                positionToFollow = pbs.player.transform.position;
                pathTarget = positionToFollow;
                doSearchPath(allowSlowdown: true);
                startBehaviourTime = true;
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                // nextAction is reset so the house-following sequence starts from its first step.
                nextAction = 0;
                if (isAdopted)
                {
                    activityText2 = pbs.dialogControl.dt.childFollowingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.childFollowingText.Length)];
                    if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
                    {
                        activityText2 = activityText2.Replace("*", "dad");
                    }
                    else
                    {
                        activityText2 = activityText2.Replace("*", "mom");
                    }
                }
                break;
            // Leaving a house places the NPC directly beside the player and then walks it straight
            // out. For example, a player at (10, 0, 5) puts the NPC at (12, 0, 5) with exitTarget
            // (12, 0, 1). targetDirection is taken after the move, so it is (0, 0, -4).
            case behaviours.EXITHOUSE:
            {
                Vector3 position = pbs.player.transform.position;
                position.x += 2f;
                base.transform.position = position;
                position.z -= 4f;
                exitTarget = position;
                targetDirection = position - base.transform.position;
                currentBehaviour = behaviours.EXITHOUSE;
                setCurrentAnimation(npcAnimations.WALK);
                break;
            }
            case behaviours.GOOUTSIDE:
            {
                // The path leads to a point 2 units past the room's start position on z.
                // exitTarget is then moved 6 units back. For example, roomStartPosZ 50 gives a
                // path target at z 52 and an exitTarget at z 46.
                Vector3 position = new Vector3(pbs.roomStartPosX, 0f, pbs.roomStartPosZ + 2f);
                pathTarget = position;
                nextAction = 0;
                targetDirection = position - base.transform.position;
                currentBehaviour = behaviours.GOOUTSIDE;
                setCurrentAnimation(npcAnimations.WALK);
                // isInsideSearch is false here, unlike the indoor follow cases that call
                // doSearchPath with defaults.
                doSearchPath(allowSlowdown: true, isInsideSearch: false);
                position.z -= 6f;
                exitTarget = position;
                break;
            }
            case behaviours.REQUESTFEATURE:
                Debug.Log("REQUESTFEATURE maybe");
                // While no feature request has been made (featureRequestMade 0), only a 2% roll
                // lets the request go ahead. The other 98% idle for five seconds.
                if (featureRequestMade == 0 && UnityEngine.Random.value > 0.02f)
                {
                    Debug.Log("REQUESTFEATURE failed");
                    setActionIdle(5f);
                }
                else if (isAdoptionWomanChild)
                {
                    Debug.Log("Adoption Woman Child REQUESTFEATURE");
                    setActionIdle(5f);
                }
                else
                {
                    cg.actionMod = CharacterGeneration.actionMods.NONE;
                    // Besties never request features, and neither does anyone while the tutorial
                    // is on. An NPC with a request index of 0 or more also idles unless
                    // featureRequestMade is 2.
                    if (isBestie || (featureRequest >= 0 && featureRequestMade != 2) || pbs.mrsMottershead.tutorialOn)
                    {
                        setActionIdle(5f);
                        break;
                    }
                    currentBehaviour = behaviours.REQUESTFEATURE;
                    positionToFollow = pbs.player.transform.position;
                    pathTarget = positionToFollow;
                    doSearchPath(allowSlowdown: true);
                    startBehaviourTime = true;
                    behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                    activityText2 = pbs.dialogControl.dt.followingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.followingText.Length)];
                    activityText2 = activityText2.Replace("*", "the mayor");
                }
                break;
            // The two learning cases only walk to the player with a 10–20 second timer. Neither
            // sets label text here.
            case behaviours.CHILDNEEDSTOLEARN:
                currentBehaviour = behaviours.CHILDNEEDSTOLEARN;
                positionToFollow = pbs.player.transform.position;
                pathTarget = positionToFollow;
                doSearchPath(allowSlowdown: true);
                startBehaviourTime = true;
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                break;
            case behaviours.CHILDHASLEARNT:
                currentBehaviour = behaviours.CHILDHASLEARNT;
                positionToFollow = pbs.player.transform.position;
                pathTarget = positionToFollow;
                doSearchPath(allowSlowdown: true);
                startBehaviourTime = true;
                behaviourTime = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 10f;
                break;
            case behaviours.FOLLOWNPC:
                // findNPCToFollow fills NPCToFollow. A negative value means no one suitable was
                // found, which leads to a one-second idle.
                findNPCToFollow();
                if (NPCToFollow >= 0)
                {
                    currentBehaviour = behaviours.FOLLOWNPC;
                    startBehaviourTime = true;
                    // Following another NPC lasts longer than other timed walks: 20 to 30 seconds.
                    behaviourTime = UnityEngine.Time.time + 20f + UnityEngine.Random.value * 10f;
                    if (isAdopted)
                    {
                        activityText2 = pbs.dialogControl.dt.childFollowingNPCText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.childFollowingNPCText.Length)];
                    }
                    else
                    {
                        activityText2 = pbs.dialogControl.dt.followingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.followingText.Length)];
                    }
                    // The "*" becomes the followed NPC's name, looked up through the same
                    // otherCharacters index.
                    activityText2 = activityText2.Replace("*", pbs.otherCharacters[NPCToFollow].GetComponent<NPCControl>().characterName);
                }
                else
                {
                    setActionIdle(1f);
                }
                break;
            case behaviours.FINDSOMESPACE:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 1.5f;
                positionToFollow = pbs.findRandomOpenAreaPosition(base.transform.position, 10f);
                // findRandomOpenAreaPosition signals failure with Vector3.zero, so a zero result
                // means no open spot was found within 10 units.
                if (positionToFollow == Vector3.zero)
                {
                    setActionIdle(1f);
                    break;
                }
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 0.2f;
                doSearchPath();
                behaviourTime = UnityEngine.Time.time + 5f;
                break;
            // These ten behaviours share one walking routine and differ only in how the target is
            // found and which label is shown. Each of them ends up with a 30-second behaviourTime
            // set after the path search below.
            case behaviours.WALKTOPOINT:
            case behaviours.HAPPY:
            case behaviours.ALLERGIES:
            case behaviours.FEELINGLONELY:
            case behaviours.PICKWEEDS:
            case behaviours.CHILDFEELINGLONELY:
            case behaviours.GATHERFOOD:
            case behaviours.FEELINGHUNGRY2:
            case behaviours.HARVESTING:
            case behaviours.COLLECTGARBAGE:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 1.5f;
                // Gathering food targets a random vegetable. An index of -1 or a destroyed
                // vegetable object leads to a one-second idle.
                if (behaviours == behaviours.GATHERFOOD)
                {
                    actionComplete = false;
                    objectToInteractWith = pbs.farmingControl.getRandomVeg();
                    if (objectToInteractWith == -1)
                    {
                        setActionIdle(1f);
                        break;
                    }
                    if (pbs.farmingControl.vegObjects[objectToInteractWith] == null)
                    {
                        setActionIdle(1f);
                        break;
                    }
                    positionToFollow = pbs.farmingControl.vegObjects[objectToInteractWith].transform.position;
                    behaviourTime = 0f;
                }
                else if (behaviours == behaviours.PICKWEEDS)
                {
                    actionComplete = false;
                    // Adopted children go for the closest weed, but only when the mayor has set a
                    // weeding point. Other NPCs pick a random weed.
                    if (isAdopted)
                    {
                        if (mayorWeedingPoint != Vector3.zero)
                        {
                            objectToInteractWith = pbs.getClosestWeed();
                        }
                    }
                    else
                    {
                        objectToInteractWith = pbs.getRandomWeed();
                    }
                    if (objectToInteractWith == -1)
                    {
                        setActionIdle(1f);
                        break;
                    }
                    // Non-adopted NPCs also need ordinance 5 to be enabled, per
                    // isOrdinanceEnabled. Without it they idle. Adopted children ignore the
                    // ordinance.
                    if (!pbs.menuControl.isOrdinanceEnabled(5) && !isAdopted)
                    {
                        setActionIdle(1f);
                        break;
                    }
                    if (pbs.plantControl.plantObject[objectToInteractWith] == null)
                    {
                        setActionIdle(1f);
                        break;
                    }
                    positionToFollow = pbs.plantControl.plantObject[objectToInteractWith].transform.position;
                    behaviourTime = 0f;
                }
                else if (behaviours == behaviours.COLLECTGARBAGE)
                {
                    actionComplete = false;
                    // An adopted child collects garbage only when the mayor has set a garbage
                    // point and some garbage lies within 30 units of it. Otherwise it idles for
                    // five seconds. Other NPCs just need garbage within 30 units and idle for one
                    // second if there is none.
                    if (isAdopted)
                    {
                        if (mayorGarbagePoint != Vector3.zero)
                        {
                            objectToInteractWith = pbs.garbageControl.getNearestGarbage(base.transform.position, 30f);
                            Debug.Log("Child collects garbage at " + objectToInteractWith);
                            if (objectToInteractWith >= 0)
                            {
                                positionToFollow = pbs.garbageControl.garbageObjects[objectToInteractWith].transform.position;
                            }
                            else
                            {
                                setActionIdle(5f);
                                break;
                            }
                        }
                        else
                        {
                            setActionIdle(5f);
                            break;
                        }
                    }
                    else
                    {
                        objectToInteractWith = pbs.garbageControl.getNearestGarbage(base.transform.position, 30f);
                        if (objectToInteractWith < 0)
                        {
                            setActionIdle(1f);
                            break;
                        }
                        positionToFollow = pbs.garbageControl.garbageObjects[objectToInteractWith].transform.position;
                    }
                    behaviourTime = 0f;
                }
                else if (behaviours == behaviours.CHILDFEELINGLONELY)
                {
                    // The lonely child picks a waypoint from one of two sets, chosen by whether
                    // the bridge is fixed.
                    if (!pbs.bridgeIsFixed)
                    {
                        positionToFollow = lonelyWayPoints1[(int)(UnityEngine.Random.value * (float)lonelyWayPoints1.Length)];
                    }
                    else
                    {
                        positionToFollow = lonelyWayPoints2[(int)(UnityEngine.Random.value * (float)lonelyWayPoints2.Length)];
                    }
                    behaviourTime = 0f;
                }
                else
                {
                    // The remaining behaviours (WALKTOPOINT, HAPPY, ALLERGIES, FEELINGLONELY,
                    // FEELINGHUNGRY2 and HARVESTING) walk to a random point given as x and z. The
                    // NPC keeps its current height.
                    walkPos = pbs.getRandomWalkToPosition();
                    positionToFollow = new Vector3(walkPos[0], base.transform.position.y, walkPos[1]);
                }
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 0.2f;
                doSearchPath();
                behaviourTime = UnityEngine.Time.time + 30f;
                // The walk label is picked here. HAPPY, PICKWEEDS, HARVESTING and COLLECTGARBAGE
                // all fall through to the final happy lines, with a rain variant in wet weather.
                if (behaviours == behaviours.WALKTOPOINT)
                {
                    if (pbs.weather == PlayerBehaviourScript.weatherType.RAINING)
                    {
                        activityText2 = pbs.dialogControl.dt.walkingInTheRainText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.walkingInTheRainText.Length)];
                    }
                    else
                    {
                        activityText2 = pbs.dialogControl.dt.headingSomewhereText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingSomewhereText.Length)];
                    }
                }
                else if (behaviours == behaviours.ALLERGIES)
                {
                    activityText2 = pbs.dialogControl.dt.allergiesText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.allergiesText.Length)];
                }
                else if (behaviours == behaviours.GATHERFOOD)
                {
                    activityText2 = "Finding something to eat.";
                }
                else if (behaviours == behaviours.FEELINGHUNGRY2)
                {
                    activityText2 = "Feeling hungry.";
                }
                else if (behaviours == behaviours.FEELINGLONELY || behaviours == behaviours.CHILDFEELINGLONELY)
                {
                    activityText2 = pbs.dialogControl.dt.feelingLonelyText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.feelingLonelyText.Length)];
                }
                else if (pbs.weather == PlayerBehaviourScript.weatherType.RAINING)
                {
                    activityText2 = pbs.dialogControl.dt.happyRainText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.happyRainText.Length)];
                }
                else
                {
                    activityText2 = pbs.dialogControl.dt.happyText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.happyText.Length)];
                }
                break;
            case behaviours.ADMIRINGTREES:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                behaviourTime = 0f;
                currentSpeed = 1.5f;
                // When the bridge is broken, the trees target is the fixed coordinate. Otherwise
                // it is a 50/50 pick between that coordinate and the generated forest position.
                // The target also becomes wanderCenterPoint.
                if (UnityEngine.Random.value < 0.5f || !pbs.bridgeIsFixed)
                {
                    positionToFollow = new Vector3(195f, 0f, -198f);
                }
                else
                {
                    positionToFollow = pbs.generatedTown.forest2Pos;
                }
                wanderCenterPoint = positionToFollow;
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 2f;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.headingToForestText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingToForestText.Length)];
                break;
            case behaviours.ADMIRINGGRASS:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                behaviourTime = 0f;
                currentSpeed = 1.5f;
                // A zero result from findRandomGrassPosition means no grass spot was found, and
                // the NPC idles.
                positionToFollow = pbs.findRandomGrassPosition();
                if (positionToFollow == Vector3.zero)
                {
                    setActionIdle(1f);
                    break;
                }
                wanderCenterPoint = positionToFollow;
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 2f;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.headingToGrassText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingToGrassText.Length)];
                break;
            case behaviours.GOTOBANK:
            case behaviours.GOTOSTORE:
                // The bank and store are only visited from storeOpenTime up to, but not including,
                // storeCloseTime. For example, with hours 9 and 17, a time of 17:00 idles.
                if (pbs.hudcontrol.timeofdayhours < pbs.storeOpenTime || pbs.hudcontrol.timeofdayhours >= pbs.storeCloseTime)
                {
                    setActionIdle(1f);
                    break;
                }
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 1.5f;
                GameObject gameObject;
                if (behaviours == behaviours.GOTOBANK)
                {
                    // The entry point is found by scene object name. bankEntryPoint serves as the
                    // target for both the bank and the store, flattened to the NPC's own height.
                    gameObject = GameObject.Find("Bank Entry Point");
                }
                else
                {
                    gameObject = GameObject.Find("Store Entry Point");
                }
                bankEntryPoint = gameObject.transform.position;
                bankEntryPoint.y = base.transform.position.y;
                positionToFollow = bankEntryPoint;
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = 0f;
                doSearchPath();
                if (behaviours == behaviours.GOTOBANK)
                {
                    activityText2 = pbs.dialogControl.dt.gotoBankText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.gotoBankText.Length)];
                }
                else
                {
                    activityText2 = pbs.dialogControl.dt.gotoStoreText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.gotoStoreText.Length)];
                }
                break;
            case behaviours.ATHOME:
                setCurrentAnimation(npcAnimations.IDLE);
                currentBehaviour = behaviours;
                atHome = true;
                // At night (19:00 to before 05:00), home time is 6 to 12 minutes. By day it is 1
                // to 2 minutes. This case uses timeToNextBehaviour rather than behaviourTime.
                // atHome is later checked by WORKONCAPITALPROJECT.
                if (pbs.hudcontrol.timeofdayhours >= 19 || pbs.hudcontrol.timeofdayhours < 5)
                {
                    timeToNextBehaviour = UnityEngine.Time.time + 360f + UnityEngine.Random.value * 360f;
                }
                else
                {
                    timeToNextBehaviour = UnityEngine.Time.time + 60f + UnityEngine.Random.value * 60f;
                }
                break;
            case behaviours.DIGGINGANDPLANTING:
                currentBehaviour = behaviours;
                // Starting the dig clears the mayor's dig and plant points. The next
                // HELP_GROW_FOOD choice therefore falls to harvesting or following unless new
                // points are set.
                mayorDigPoint = Vector3.zero;
                mayorPlantPoint = Vector3.zero;
                break;
            case behaviours.FILLINGHOLES:
                currentBehaviour = behaviours;
                // The fill point is cleared in the same way as the dig points above, so each mayor
                // request is used once.
                mayorFillPoint = Vector3.zero;
                break;
            case behaviours.BUGCATCHING:
                currentBehaviour = behaviours;
                break;
            case behaviours.TAICHI:
                // The on-the-spot animations set timeToNextBehaviour directly, with no path
                // search: 10 to 30 seconds here, and 5 to 10 for kicks and waves.
                setCurrentAnimation(npcAnimations.TAICHI);
                currentBehaviour = behaviours;
                timeToNextBehaviour = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 20f;
                activityText2 = pbs.dialogControl.dt.taichiTexts[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.taichiTexts.Length)];
                break;
            case behaviours.WHISTLING:
                setCurrentAnimation(npcAnimations.WHISTLE);
                currentBehaviour = behaviours;
                timeToNextBehaviour = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 20f;
                activityText2 = pbs.dialogControl.dt.whistleTexts[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.whistleTexts.Length)];
                break;
            case behaviours.EATING:
                // The whistle animation is only started when the NPC is not seated (sitDown 0). A
                // seated NPC eats without changing its animation.
                if (cg.sitDown == 0)
                {
                    setCurrentAnimation(npcAnimations.WHISTLE);
                }
                currentBehaviour = behaviours;
                pbs.sfx.play3DSoundFX(SoundFXController.fx.SFX_EATING, base.transform.position, 1f);
                timeToNextBehaviour = UnityEngine.Time.time + 3f + UnityEngine.Random.value * 4f;
                // The meal label is chosen by hour band: before 5, before 12, before 14, before
                // 19, before 21, and later.
                if (pbs.hudcontrol.timeofdayhours < 5)
                {
                    activityText2 = "Having an early snack";
                }
                else if (pbs.hudcontrol.timeofdayhours < 12)
                {
                    activityText2 = "Having some breakfast";
                }
                else if (pbs.hudcontrol.timeofdayhours < 14)
                {
                    activityText2 = "Eating lunch";
                }
                else if (pbs.hudcontrol.timeofdayhours < 19)
                {
                    activityText2 = "Having an afternoon snack";
                }
                else if (pbs.hudcontrol.timeofdayhours < 21)
                {
                    activityText2 = "Having dinner";
                }
                else
                {
                    activityText2 = "Having supper";
                }
                break;
            case behaviours.HIPS:
                setCurrentAnimation(npcAnimations.HIPS);
                currentBehaviour = behaviours;
                timeToNextBehaviour = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 20f;
                activityText2 = pbs.dialogControl.dt.hipsTexts[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.hipsTexts.Length)];
                break;
            case behaviours.RUNONSPOT:
                setCurrentAnimation(npcAnimations.RUNONSPOT);
                currentBehaviour = behaviours;
                timeToNextBehaviour = UnityEngine.Time.time + 10f + UnityEngine.Random.value * 20f;
                activityText2 = pbs.dialogControl.dt.runonspotTexts[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.runonspotTexts.Length)];
                break;
            case behaviours.KICK:
                setCurrentAnimation(npcAnimations.KICK);
                currentBehaviour = behaviours;
                timeToNextBehaviour = UnityEngine.Time.time + 5f + UnityEngine.Random.value * 5f;
                activityText2 = pbs.dialogControl.dt.kickTexts[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.kickTexts.Length)];
                break;
            case behaviours.WAVE:
                setCurrentAnimation(npcAnimations.WAVE);
                currentBehaviour = behaviours;
                timeToNextBehaviour = UnityEngine.Time.time + 5f + UnityEngine.Random.value * 5f;
                activityText2 = pbs.dialogControl.dt.waveText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.waveText.Length)];
                break;
            case behaviours.INTRO:
                setCurrentAnimation(npcAnimations.WAVE);
                currentBehaviour = behaviours;
                timeToNextBehaviour = UnityEngine.Time.time + 10f;
                activityText2 = "Hi!";
                break;
            case behaviours.FOLLOWPLAYERINSIDE:
                setCurrentAnimation(npcAnimations.IDLE);
                currentBehaviour = behaviours;
                break;
            case behaviours.CHILDATHOME:
                setCurrentAnimation(npcAnimations.IDLE);
                currentBehaviour = behaviours;
                break;
            case behaviours.GOHOME:
                {
                    cg.actionMod = CharacterGeneration.actionMods.NONE;
                    currentSpeed = 1.5f;
                    // An adopted child heads to the player's building plot, 6 units in +z from its
                    // origin. Everyone else heads to their own building bp, 8 units in +z. For
                    // example, a plot at z 40 gives a child target z of 46. bankEntryPoint is
                    // reused as scratch space for the target.
                    float zOffset = 0f;
                    if (isAdopted)
                    {
                        gameObject = pbs.tfc.getPlayerBuildingPlot();
                        zOffset = -2f;
                    }
                    else
                    {
                        gameObject = bp.gameObject;
                    }
                    // gameObject was declared in the GOTOBANK section and is shared through the
                    // switch block's scope. A missing plot or home leads to a two-second idle.
                    if (gameObject == null)
                    {
                        setActionIdle(2f);
                        break;
                    }
                    bankEntryPoint = gameObject.transform.position;
                    bankEntryPoint.y = base.transform.position.y;
                    bankEntryPoint.z += 8f;
                    bankEntryPoint.z += zOffset;
                    positionToFollow = bankEntryPoint;
                    setCurrentAnimation(npcAnimations.WALK);
                    currentBehaviour = behaviours;
                    pathTarget = positionToFollow;
                    timeToNextAnimationChange = 0f;
                    doSearchPath();
                    activityText2 = pbs.dialogControl.dt.npcHeadingHome[0];
                    break;
                }
            case behaviours.EXAMINEWEED:
                {
                    cg.actionMod = CharacterGeneration.actionMods.NONE;
                    currentSpeed = 1.5f;
                    // While the bridge is broken, only plants with z below -30 are considered.
                    // Otherwise the limit of 300 lets nearly everything through. Weeds here are
                    // plants whose plantID is 23 or above.
                    float maxZ = 300f;
                    if (!pbs.bridgeIsFixed)
                    {
                        maxZ = -30f;
                    }
                    int targetCount = 0;
                    int foundCount = 0;
                    for (i = 0; i < pbs.plantControl.totalPlants; i++)
                    {
                        if (pbs.plantControl.plantObject[i] != null && pbs.plantControl.plantID[i] >= 23 && pbs.plantControl.plantObject[i].transform.position.z < maxZ)
                        {
                            targetCount++;
                        }
                    }
                    // The count of matching plants is turned into a 1-based target rank, and the
                    // second loop stops at the plant with that rank. For example, 5 matches and a
                    // random value of 0.6 give (int)(0.6*4)+1 = 3, the third match.
                    targetCount = (int)(UnityEngine.Random.value * (float)(targetCount - 1)) + 1;
                    for (i = 0; i < pbs.plantControl.totalPlants; i++)
                    {
                        if (pbs.plantControl.plantObject[i] != null && pbs.plantControl.plantID[i] >= 23 && pbs.plantControl.plantObject[i].transform.position.z < maxZ)
                        {
                            foundCount++;
                            if (foundCount == targetCount)
                            {
                                positionToFollow = pbs.plantControl.plantObject[i].transform.position;
                                positionToFollow.y = base.transform.position.y;
                                break;
                            }
                        }
                    }
                    // When no plant matched, foundCount stays 0 and the NPC idles.
                    // positionToFollow has not been changed in that case.
                    if (foundCount == 0)
                    {
                        setActionIdle(1f);
                        break;
                    }
                    Debug.Log("Weed pos = " + positionToFollow);
                    setCurrentAnimation(npcAnimations.WALK);
                    currentBehaviour = behaviours;
                    pathTarget = positionToFollow;
                    timeToNextAnimationChange = UnityEngine.Time.time + 2f;
                    doSearchPath();
                    activityText2 = pbs.dialogControl.dt.headingSomewhereText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingSomewhereText.Length)];
                    break;
                }
            // This case mirrors EXAMINEWEED but selects plants with plantID below 23.
            case behaviours.EXAMINEFLOWER:
            {
                float maxZ = 300f;
                if (!pbs.bridgeIsFixed)
                {
                    maxZ = -30f;
                }
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 1.5f;
                int targetCount = 0;
                int foundCount = 0;
                for (i = 0; i < pbs.plantControl.totalPlants; i++)
                {
                    if (pbs.plantControl.plantObject[i] != null && pbs.plantControl.plantID[i] < 23 && pbs.plantControl.plantObject[i].transform.position.z < maxZ)
                    {
                        targetCount++;
                    }
                }
                targetCount = (int)(UnityEngine.Random.value * (float)(targetCount - 1)) + 1;
                for (i = 0; i < pbs.plantControl.totalPlants; i++)
                {
                    if (pbs.plantControl.plantObject[i] != null && pbs.plantControl.plantID[i] < 23 && pbs.plantControl.plantObject[i].transform.position.z < maxZ)
                    {
                        foundCount++;
                        if (foundCount == targetCount)
                        {
                            positionToFollow = pbs.plantControl.plantObject[i].transform.position;
                            positionToFollow.y = base.transform.position.y;
                            break;
                        }
                    }
                }
                if (foundCount == 0)
                {
                    setActionIdle(1f);
                    break;
                }
                Debug.Log("Flower pos = " + positionToFollow);
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 2f;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.headingSomewhereText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingSomewhereText.Length)];
                break;
            }
            // This case uses the same rank-then-scan selection over the holes array. No bridge
            // limit is applied here.
            case behaviours.EXAMINEHOLE:
            {
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 1.5f;
                int targetCount = 0;
                int foundCount = 0;
                for (i = 0; i < pbs.totalholes; i++)
                {
                    if (pbs.holes[i] != null)
                    {
                        targetCount++;
                    }
                }
                targetCount = (int)(UnityEngine.Random.value * (float)(targetCount - 1)) + 1;
                for (i = 0; i < pbs.totalholes; i++)
                {
                    if (pbs.holes[i] != null)
                    {
                        foundCount++;
                        if (foundCount == targetCount)
                        {
                            positionToFollow = pbs.holes[i].transform.position;
                            positionToFollow.y = base.transform.position.y;
                            break;
                        }
                    }
                }
                if (foundCount == 0)
                {
                    setActionIdle(1f);
                    break;
                }
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 2f;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.headingSomewhereText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingSomewhereText.Length)];
                break;
            }
            case behaviours.EXAMINEOBJECT:
            {
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 1.5f;
                int targetCount = 0;
                int foundCount = 0;
                for (i = 0; i < pbs.totalDroppedObjects; i++)
                {
                    if (pbs.droppedObjects[i] != null)
                    {
                        targetCount++;
                    }
                }
                targetCount = (int)(UnityEngine.Random.value * (float)(targetCount - 1)) + 1;
                for (i = 0; i < pbs.totalDroppedObjects; i++)
                {
                    if (pbs.droppedObjects[i] != null)
                    {
                        foundCount++;
                        if (foundCount == targetCount)
                        {
                            positionToFollow = pbs.droppedObjects[i].transform.position;
                            positionToFollow.y = base.transform.position.y;
                            break;
                        }
                    }
                }
                // For dropped objects, the bridge limit is checked after the pick. While the
                // bridge is broken, a chosen object with z above -30 makes the NPC idle rather
                // than pick again.
                if (foundCount == 0 || (positionToFollow.z > -30f && !pbs.bridgeIsFixed))
                {
                    setActionIdle(1f);
                    break;
                }
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 2f;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.headingSomewhereText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingSomewhereText.Length)];
                break;
            }
            case behaviours.EXAMINEBUG:
            case behaviours.TOUCHBUGTHENRUN:
            case behaviours.CHASINGBUG:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 1.5f;
                // The three bug behaviours share setup. They start from a random critter within 30
                // units, and -1 means none was found.
                bugToExamine = pbs.aic.findRandomCritter(base.transform.position, 30f);
                if (bugToExamine == -1)
                {
                    setActionIdle(1f);
                    break;
                }
                positionToFollow = pbs.aic.insectObjects[bugToExamine].transform.position;
                Debug.Log("Critter pos = " + positionToFollow);
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                timeToNextAnimationChange = UnityEngine.Time.time + 2f;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.headingSomewhereText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingSomewhereText.Length)];
                break;
            case behaviours.RUNTOPOINT:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 2.5f;
                walkPos = pbs.getRandomWalkToPosition();
                positionToFollow = new Vector3(walkPos[0], base.transform.position.y, walkPos[1]);
                setCurrentAnimation(npcAnimations.RUN);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                // doSearchPath returns whether a path was set up. The hurry label is only shown
                // when it succeeds, but the 10-second timer is set either way.
                if (doSearchPath())
                {
                    activityText2 = pbs.dialogControl.dt.hurryingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.hurryingText.Length)];
                }
                behaviourTime = UnityEngine.Time.time + 10f;
                break;
            case behaviours.TOWN_SQUARE_EVENT:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 2.5f;
                // The gathering spot's x and z are used with the NPC's own height. lotteryText is
                // a single line rather than an array.
                positionToFollow = new Vector3(townSquareGatheringPos.x, base.transform.position.y, townSquareGatheringPos.z);
                setCurrentAnimation(npcAnimations.RUN);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.lotteryText;
                break;
            case behaviours.RUNANDJUMP:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 2.5f;
                positionToFollow = pbs.findRandomOpenAreaPosition(base.transform.position, 20f);
                setCurrentAnimation(npcAnimations.RUN);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                doSearchPath();
                behaviourTime = UnityEngine.Time.time + 20f;
                activityText2 = pbs.dialogControl.dt.havingFunText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.havingFunText.Length)];
                break;
            case behaviours.RUNAWAYFROMBUG:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 2.5f;
                // Running from a bug targets the player's position. The run animation and label
                // only start if a path is found, and the five-second timer applies either way.
                positionToFollow = pbs.player.transform.position;
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                if (doSearchPath())
                {
                    activityText2 = pbs.dialogControl.dt.hurryingText[4];
                    setCurrentAnimation(npcAnimations.RUN);
                }
                behaviourTime = UnityEngine.Time.time + 5f;
                break;
            case behaviours.JOG:
                // jogPoint indexes the waypoint route and restarts at the first point. The route
                // comes from one of two sets, chosen by whether the bridge is fixed.
                jogPoint = 0;
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 2.5f;
                if (pbs.bridgeIsFixed)
                {
                    positionToFollow = outerTownWayPoints2[jogPoint];
                }
                else
                {
                    positionToFollow = outerTownWayPoints1[jogPoint];
                }
                setCurrentAnimation(npcAnimations.RUN);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.jogText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.jogText.Length)];
                timeToNextAnimationChange = UnityEngine.Time.time;
                break;
            case behaviours.EXPLORING:
                jogPoint = 0;
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 2.5f;
                if (pbs.bridgeIsFixed)
                {
                    positionToFollow = outerTownExplorePoints2[jogPoint];
                }
                else
                {
                    positionToFollow = outerTownExplorePoints1[jogPoint];
                }
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.goingToExploreText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.goingToExploreText.Length)];
                break;
            case behaviours.SPINAROUND:
                behaviourTime = UnityEngine.Time.time + 5f;
                currentBehaviour = behaviours;
                cg.actionMod = CharacterGeneration.actionMods.SPINNING;
                cg.spinArmsAngle = 90f;
                break;
            case behaviours.ENJOYINGTHEBEECH:
                // Beach visits need sunny weather, a fixed bridge and a completed REPAIR_BEACH
                // capital project. Failing any of these means a one-second idle.
                if (pbs.weather != PlayerBehaviourScript.weatherType.SUNNY || !pbs.bridgeIsFixed || !pbs.cpc.capitalProjectIsComplete(CapitalProjectsControl.capitalProjects.REPAIR_BEACH))
                {
                    setActionIdle(1f);
                    break;
                }
                jogPoint = 0;
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentSpeed = 2.5f;
                positionToFollow = beechWayPoints[jogPoint];
                setCurrentAnimation(npcAnimations.WALK);
                currentBehaviour = behaviours;
                pathTarget = positionToFollow;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.goingToExploreText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.goingToExploreText.Length)];
                break;
            case behaviours.RUNTOSHELTER:
                {
                    cg.actionMod = CharacterGeneration.actionMods.BENDOVER;
                    cg.bendAngle = 20f;
                    currentSpeed = 2.5f;
                    // The empty loop finds this NPC's index in otherCharacters, ending at
                    // totalNPCs if the NPC is not there. That index picks the shelter position.
                    for (i = 0; i < pbs.totalNPCs && !(pbs.otherCharacters[i] == base.gameObject); i++)
                    {
                    }

                    Vector3 randomShelterPosition = pbs.generatedTown.getRandomShelterPosition(i);
                    positionToFollow = new Vector3(randomShelterPosition.x, base.transform.position.y, randomShelterPosition.z);
                    setCurrentAnimation(npcAnimations.RUN);
                    currentBehaviour = behaviours.RUNTOSHELTER;
                    pathTarget = positionToFollow;
                    doSearchPath();
                    activityText2 = pbs.dialogControl.dt.shelterText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.shelterText.Length)];
                    break;
                }
            case behaviours.LOOKINGFORSOMETHING:
            case behaviours.LOOKINGFORFOOD:
                cg.bendAngle = 30f;
                cg.actionMod = CharacterGeneration.actionMods.BENDOVER;
                currentSpeed = 1.5f;
                // The search target is a random point in an 8 by 8 square centred on the NPC. For
                // example, from x 10 with a random value of 0.25, the target x is 10 - 4 + 2 = 8.
                positionToFollow = new Vector3(base.transform.position.x - 4f + UnityEngine.Random.value * 8f, base.transform.position.y, base.transform.position.z - 4f + UnityEngine.Random.value * 8f);
                setCurrentAnimation(npcAnimations.WALK);
                pathTarget = positionToFollow;
                currentBehaviour = behaviours;
                startBehaviourTime = true;
                behaviourTime = UnityEngine.Time.time + 30f;
                doSearchPath();
                if (behaviours == behaviours.LOOKINGFORFOOD)
                {
                    activityText2 = pbs.dialogControl.dt.lookingForFood[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.lookingForFood.Length)];
                    // Adopted children search for 5 seconds. Food searches and adult searches last
                    // 30 seconds, which replaces the value set just above.
                    behaviourTime = UnityEngine.Time.time + 30f;
                }
                else if (isAdopted)
                {
                    activityText2 = pbs.dialogControl.dt.childLookingForSomethingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.childLookingForSomethingText.Length)];
                    behaviourTime = UnityEngine.Time.time + 5f;
                }
                else
                {
                    activityText2 = pbs.dialogControl.dt.lookingForSomethingText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.lookingForSomethingText.Length)];
                    behaviourTime = UnityEngine.Time.time + 30f;
                }
                break;
            case behaviours.WALKTOPLAZA:
                currentSpeed = 1.5f;
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                setCurrentAnimation(npcAnimations.WALK);
                // i is reused here to pick a random plaza waypoint.
                i = (int)(UnityEngine.Random.value * (float)plazaWayPoints.Length);
                positionToFollow = plazaWayPoints[i];
                currentBehaviour = behaviours.WALKTOPLAZA;
                pathTarget = positionToFollow;
                doSearchPath();
                activityText2 = pbs.dialogControl.dt.headingSomewhereText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.headingSomewhereText.Length)];
                break;
            case behaviours.ASKAFAVOUR:
                if (isAdoptionWomanChild)
                {
                    Debug.Log("Adoption Woman Child ASK A FAVOUR");
                }
                // Asking a favour does not change currentBehaviour. It only raises favourPending
                // and urgentStateFeedbackPending, and only when none is pending, asked or finished
                // today. The NPC must also be neither a bestie nor holding a task object
                // (taskObject below 0).
                if (!isAdopted)
                {
                    cg.actionMod = CharacterGeneration.actionMods.NONE;
                    if (!isBestie && !urgentStateFeedbackPending && taskObject < 0 && !favourAskedToday && !favourPending && !favourAskedTodayComplete)
                    {
                        favourPending = true;
                        urgentStateFeedbackPending = true;
                    }
                }
                break;
            case behaviours.TELLSTORY:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours;
                behaviourTime = UnityEngine.Time.time + 20f;
                // startConversation is set before getNPCStoryDialog receives this NPC.
                startConversation = true;
                pbs.dialogControl.getNPCStoryDialog(this);
                break;
            case behaviours.RUNINCIRCLE:
                cg.actionMod = CharacterGeneration.actionMods.SPINNING;
                cg.spinArmsAngle = 40f;
                setCurrentAnimation(npcAnimations.RUN);
                currentBehaviour = behaviours.RUNINCIRCLE;
                runCircleAngle = 0f;
                // The circle starts at angle 0 and turns in a direction picked by a coin flip: +1
                // or -1.
                runCircleDir = 1f;
                if (UnityEngine.Random.value < 0.5f)
                {
                    runCircleDir = -1f;
                }
                behaviourTime = UnityEngine.Time.time + 5f;
                activityText2 = pbs.dialogControl.dt.havingFunText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.havingFunText.Length)];
                break;
            case behaviours.RUNANDFALL:
                setCurrentAnimation(npcAnimations.RUN);
                currentBehaviour = behaviours;
                behaviourTime = 0f;
                activityText2 = pbs.dialogControl.dt.havingFunText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.havingFunText.Length)];
                positionToFollow = pbs.findRandomOpenAreaPosition(base.transform.position, 20f);
                pathTarget = positionToFollow;
                doSearchPath();
                break;
            case behaviours.CELEBRATE1:
            case behaviours.BIG_CELEBRATION:
                // The first happy line is the default label. Adopted children replace it with a
                // random fun line. A big celebration lasts 10 seconds, the others 5.
                activityText2 = pbs.dialogControl.dt.happyText[0];
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours;
                setCurrentAnimation(npcAnimations.CELEBRATE1);
                if (currentBehaviour == behaviours.BIG_CELEBRATION)
                {
                    behaviourTime = UnityEngine.Time.time + 10f;
                }
                else
                {
                    behaviourTime = UnityEngine.Time.time + 5f;
                }
                if (isAdopted)
                {
                    activityText2 = pbs.dialogControl.dt.havingFunText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.havingFunText.Length)];
                }
                break;
            case behaviours.CELEBRATE2:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours.CELEBRATE2;
                setCurrentAnimation(npcAnimations.CELEBRATE2);
                behaviourTime = UnityEngine.Time.time + 5f;
                if (isAdopted)
                {
                    activityText2 = pbs.dialogControl.dt.havingFunText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.havingFunText.Length)];
                }
                break;
            case behaviours.CELEBRATE3:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours.CELEBRATE3;
                setCurrentAnimation(npcAnimations.CELEBRATE3);
                behaviourTime = UnityEngine.Time.time + 5f;
                if (isAdopted)
                {
                    activityText2 = pbs.dialogControl.dt.havingFunText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.havingFunText.Length)];
                }
                break;
            case behaviours.LEARNEDSOMETHING:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours;
                setCurrentAnimation(npcAnimations.CELEBRATE4);
                behaviourTime = UnityEngine.Time.time + 2f;
                activityText2 = "Learning";
                break;
            case behaviours.CELEBRATE4:
            case behaviours.CELEBRATE5:
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                currentBehaviour = behaviours;
                setCurrentAnimation(npcAnimations.CELEBRATE4);
                behaviourTime = UnityEngine.Time.time + 5f;
                if (isAdopted)
                {
                    activityText2 = pbs.dialogControl.dt.havingFunText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.havingFunText.Length)];
                }
                break;
            case behaviours.GOTOSITDOWN:
                {
                    cg.actionMod = CharacterGeneration.actionMods.SITDOWN;
                    currentBehaviour = behaviours;
                    currentSpeed = 1.5f;
                    // sitDown is reset to 0 so the seating sequence starts from standing.
                    cg.sitDown = 0;
                    int benchIndex;
                    // The bench index is re-rolled while the pick is within 10 units of the NPC,
                    // unless its name contains "Chair". Nearby chairs are therefore accepted.
                    for (benchIndex = (int)(UnityEngine.Random.value * (float)pbs.generatedTown.benches.Length); Vector3.Distance(pbs.generatedTown.benches[benchIndex].transform.position, base.transform.position) < 10f && !pbs.generatedTown.benches[benchIndex].name.Contains("Chair"); benchIndex = (int)(UnityEngine.Random.value * (float)pbs.generatedTown.benches.Length))
                    {
                    }
                    Vector3 benchPos = pbs.generatedTown.benches[benchIndex].transform.position;
                    float angle = pbs.generatedTown.benches[benchIndex].transform.rotation.eulerAngles.y;
                    // The seat's yaw gives a unit direction (dirX, dirZ). The bench position is
                    // first moved 1.5 units along yaw + 90 degrees. The sit spot then moves 1 unit
                    // by (-dirX, +dirZ), and the approach point 1.2 units by (+dirX, -dirZ). For
                    // example, yaw 0 gives dir (1, 0), a sit spot at bench + (-1, 0, 1.5), an
                    // approach at bench + (1.2, 0, 1.5), and sitDownDirection (1, 0, 0).
                    float dirX = Mathf.Cos(angle * ((float)Math.PI / 180f)) * 1f;
                    float dirZ = Mathf.Sin(angle * ((float)Math.PI / 180f)) * 1f;
                    angle = pbs.generatedTown.benches[benchIndex].transform.rotation.eulerAngles.y + 90f;
                    benchPos.x += Mathf.Cos(angle * ((float)Math.PI / 180f)) * 1.5f;
                    benchPos.z += Mathf.Sin(angle * ((float)Math.PI / 180f)) * 1.5f;
                    sitDownPos = benchPos;
                    sitDownPos.x -= dirX * 1f;
                    sitDownPos.z += dirZ * 1f;
                    benchPos.x += dirX * 1.2f;
                    benchPos.z -= dirZ * 1.2f;
                    positionToFollow = benchPos;
                    sitDownDirection = new Vector3(dirX, 0f, 0f - dirZ);
                    setCurrentAnimation(npcAnimations.WALK);
                    pathTarget = positionToFollow;
                    doSearchPath();
                    activityText2 = pbs.dialogControl.dt.sitDownText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.sitDownText.Length)];
                    break;
                }
            case behaviours.GOTOSITDOWNBYLAKE:
                {
                    cg.actionMod = CharacterGeneration.actionMods.SITDOWN;
                    currentBehaviour = behaviours;
                    currentSpeed = 1.5f;
                    cg.sitDown = 0;
                    // Lake seating only picks from lakeBenches1 and re-rolls any bench within 10
                    // units, with no chair exception.
                    GameObject[] lakeBenches = pbs.generatedTown.lakeBenches1;
                    int benchIndex;
                    for (benchIndex = (int)(UnityEngine.Random.value * (float)lakeBenches.Length); Vector3.Distance(lakeBenches[benchIndex].transform.position, base.transform.position) < 10f; benchIndex = (int)(UnityEngine.Random.value * (float)lakeBenches.Length))
                    {
                    }
                    Vector3 benchPos = lakeBenches[benchIndex].transform.position;
                    float angle = lakeBenches[benchIndex].transform.rotation.eulerAngles.y;
                    // The x offset is applied only when the whole-degree yaw is nonzero. The
                    // direction uses yaw - 90 degrees, and the sit spot is not shifted back. For
                    // example, yaw 0 leaves x and z unchanged, gives dir (0, -1), puts the
                    // approach 1.2 units in +z and sets sitDownDirection (0, 0, 1).
                    if ((int)angle != 0)
                    {
                        benchPos.x += Mathf.Cos(angle * ((float)Math.PI / 180f)) * 1.5f;
                    }

                    benchPos.z += Mathf.Sin(angle * ((float)Math.PI / 180f)) * 1.5f;
                    Debug.Log("Lake sit down rot = " + angle);
                    angle = lakeBenches[benchIndex].transform.rotation.eulerAngles.y - 90f;
                    float dirX = Mathf.Cos(angle * ((float)Math.PI / 180f)) * 1f;
                    float dirZ = Mathf.Sin(angle * ((float)Math.PI / 180f)) * 1f;
                    sitDownPos = benchPos;
                    benchPos.x += dirX * 1.2f;
                    benchPos.z -= dirZ * 1.2f;
                    positionToFollow = benchPos;
                    sitDownDirection = new Vector3(dirX, 0f, 0f - dirZ);
                    setCurrentAnimation(npcAnimations.WALK);
                    pathTarget = positionToFollow;
                    doSearchPath();
                    activityText2 = pbs.dialogControl.dt.sitDownText[(int)(UnityEngine.Random.value * (float)pbs.dialogControl.dt.sitDownText.Length)];
                    break;
                }
            case behaviours.WAITAFTERINITIALCELEBRATION:
                currentBehaviour = behaviours;
                currentSpeed = 1.5f;
                activityText2 = string.Empty;
                setCurrentAnimation(npcAnimations.IDLE);
                // The label is cleared, and the pause lasts 0 to 5 seconds before
                // timeToNextBehaviour is reached.
                timeToNextBehaviour = UnityEngine.Time.time + UnityEngine.Random.value * 5f;
                break;
            case behaviours.WORKONCAPITALPROJECT:
                currentBehaviour = behaviours;
                activityText2 = string.Empty;
                // Work speed varies per NPC between 0.8 and 1.3.
                projectSpeed = 0.8f + UnityEngine.Random.value * 0.5f;
                // An NPC at home first runs OnTargetReached. It then leaves home and is placed 6
                // units in +z from its building before walking to the project.
                if (atHome)
                {
                    OnTargetReached();
                    atHome = false;
                    Vector3 homePos = bp.transform.position;
                    homePos.z += 6f;
                    base.transform.position = homePos;
                }
                currentSpeed = 1.5f;
                cg.actionMod = CharacterGeneration.actionMods.NONE;
                setCurrentAnimation(npcAnimations.WALK);
                positionToFollow = capitalProjectLocation;
                // A shovel is shown for the beach, stone circle and lake repairs, and a hammer for
                // any other project.
                if (pbs.cpc.currentProject == CapitalProjectsControl.capitalProjects.REPAIR_BEACH || pbs.cpc.currentProject == CapitalProjectsControl.capitalProjects.REPAIR_STONE_CIRCLE || pbs.cpc.currentProject == CapitalProjectsControl.capitalProjects.REPAIR_LAKE)
                {
                    cg.shovel.SetActive(true);
                }
                else
                {
                    cg.hammer.SetActive(true);
                }
                pathTarget = positionToFollow;
                doSearchPath();
                // The label index is the project's enum value minus one. For example, a project
                // with value 3 uses capitalProjectsText[2].
                activityText2 = pbs.dialogControl.dt.capitalProjectsText[(int)pbs.cpc.currentProject - 1];
                break;
        }
    }
}
