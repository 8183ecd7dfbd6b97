/*
 * Runs one conversation between the player and the character in npcTarget. initialiseDialog fills
 * the player's lines and picks the NPC's dialog from quest state, room and the NPC's pending
 * flags. fixSpeechBubblePositions and setLRSpeechBubbles place the bubbles from screen positions.
 * playerAnswersYes and playerAnswersNo settle pending questions, bestie offers and favours, and
 * turnOffSpeechDialog tears the conversation down. npcTarget must be set before any of these run,
 * and turnOffSpeechDialog nulls it; a thought bubble queued during initialisation is only shown at
 * teardown.
 */
using UnityEngine;


public partial class PlayerBehaviourScript : MonoBehaviour
{
	/// <summary>
	/// Reads npcTarget's NPCControl without a null check, so a target must be set first.
	/// </summary>
	public void initialiseDialog()
	{
        this.dialogChoice3Pending = false;
		NPCControl component = this.npcTarget.GetComponent<NPCControl>();
		this.dialogSpeechControl.resetSpeechBubbles();
		UnityEngine.Debug.Log("VT: Init Talk With " + component.characterName);
		if (this.npcTarget != this.mrsMottershead.gameObject)
		{
			// Counts a conversation in the stats row at totalPortraits - 1 for every character
			// except mrsMottershead.
			this.portraitGrabber.pmStats[this.portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALCONVERSATIONS]++;
		}
		// Clears all 15 player lines so choices from a previous conversation never show.
		for (int i = 0; i < 15; i++)
		{
			this.playerDialog[i] = string.Empty;
		}


        // Only an adopted child with cg.age under 100 gets child dialog; older or other characters
        // take the quest and room rules below.
        if (this.npcTarget == this.adoptedChild && component.cg.age < 100f)
        {
            this.constructChildDialog();
        }
        else
        {
            // Quest 1 phase 6 offers a salutation and the first quest question. playerQuestion = 1
            // makes playerAnswersYes just clear it, while playerAnswersNo passes 1 to
            // buildQuestDialog.
            if (this.qc.questNumber == 1 && this.qc.questPhase == 6)
            {
                this.playerDialog[0] = "> " + this.dialogControl.getPlayerSalutation();
                this.playerDialog[1] = "> " + this.dialogControl.dt.questQuestions[0];
                this.dialogSpeechControl.playerQuestion = 1;
            }
            else
            {
                if (this.qc.questNumber == 1 && (this.qc.questPhase == 9 || this.qc.questPhase == 10) && this.npcTarget == this.mrsMottershead.gameObject)
                {
                    this.playerDialog[0] = "> " + this.dialogControl.dt.questQuestions[1];
                    this.playerDialog[1] = "> " + this.dialogControl.dt.questQuestions[2];
                    // Marks question 3, which playerAnswersNo hands to buildQuestDialog when
                    // talking to mrsMottershead.
                    this.dialogSpeechControl.playerQuestion = 3;
                }
                else
                {
                    if (this.qc.questNumber == 1 && this.qc.questPhase == 8 && this.npcTarget == this.mrsMottershead.gameObject)
                    {
                        this.qc.buildQuestDialog(2);
                    }
                    else if (this.isInside && this.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
                    {
                        // An empty opening line means the player says nothing first;
                        // setLRSpeechBubbles then skips the player's bubble unless dialogChoice3
                        // is set.
                        this.playerDialog[0] = string.Empty;
                    }
                    else if (this.npcTarget == this.mrsMottershead.gameObject && !this.isInside)
                    {
                        this.playerDialog[0] = string.Empty;
                    }
                    else if (this.npcTarget == this.mrsMottershead.gameObject && this.isInside && this.insideRoomID == PlayerBehaviourScript.ROOMIDS.TOWN_HALL)
                    {
                        this.playerDialog[0] = string.Empty;
                    }
                    else if (this.npcTarget.GetComponent<NPCControl>().characterID != NPCControl.characterType.NPC)
                    {
                        this.playerDialog[0] = string.Empty;
                    }
                    else
                    {
                        this.playerDialog[0] = this.dialogControl.getPlayerSalutation() + this.dialogControl.SWITCH_DIALOG_TO_THE_NPC;
                    }
                }
            }
        }
		// Set only when npcTarget is one of otherCharacters. Only those NPCs get request, task,
		// favour or gift dialog picked here; others go to setNPCDialog with the dialog they
		// already hold.
		bool flag = false;
		this.otherSpeechTextFull = string.Empty;
		this.speechBubbleTimeDelay = 2f;
		this.setSpeechBubblePos = false;
		for (int j = 0; j < this.totalNPCs; j++)
		{
			if (this.otherCharacters[j] != null && this.otherCharacters[j] == this.npcTarget)
			{
				flag = true;
				UnityEngine.Debug.Log("VT: Conversation is with wandering NPC");
				break;
			}
		}
		if (flag)
		{
			component.handOverObject = false;
			// featureRequestMade steps from 0 to 1 when the request is asked and from 2 to 3 when
			// it is completed (with 20 heart points). Both return early, skipping the favour,
			// thought-bubble and lastInteractionTime updates below.
			if (component.featureRequest >= 0 && component.featureRequestMade == 0)
			{
				this.dialogControl.getNPCRequestDialog(component);
				this.dialogControl.setNPCDialog(component);
				component.spokenToTodayTimes++;
				component.featureRequestMade = 1;
				return;
			}
			if (component.featureRequest >= 0 && component.featureRequestMade == 2)
			{
				this.dialogControl.getNPCRequestCompleteDialog(component);
				this.dialogControl.setNPCDialog(component);
				component.spokenToTodayTimes++;
				component.featureRequestMade = 3;
				component.adjustHeartScale(20);
				return;
			}
			// While a bestie question is pending none of these picks run, so the NPC keeps its
			// current dialog.
			if (!component.bestieQuestionPending)
			{
				// Priority order: a task the player can hand in, then a favour, then a daily gift,
				// then ordinary dialog. playerTaskPending keeps favourPending and dialogPending
				// set further down.
				if (component.taskObject >= 0 && this.hudcontrol.doesPlayerHaveThis((HUDControl.UIObjectID)component.taskType, component.taskObject))
				{
					this.dialogControl.getNPCDialog(component);
					this.playerTaskPending = true;
				}
				else if (component.favourPending)
				{
					this.dialogControl.getNPCFavourDialog(component);
				}
				else if (component.dailyGiftPending)
				{
					this.dialogControl.getNPCGiftDialog(component);
					// Starts a non-rare gift hand-over from the NPC; handOverPhase is reset to 0
					// again below.
					this.npcHandOverGift(component, false);
				}
				else
				{
					this.dialogControl.getNPCDialog(component);
				}
			}
		}
		// Cleared for every conversation and set again only for a favour that is not a FedEx
		// favour.
		this.thoughtBubblePending = false;
		this.dialogControl.setNPCDialog(component);
		component.spokenToTodayTimes++;
		if (component.favourPending && !this.playerTaskPending)
		{
			component.urgentStateFeedbackPending = false;
			component.favourAskedToday = true;
			// FedEx favours count as complete for today as soon as they are asked. Others queue a
			// thought bubble of the favour's type, which turnOffSpeechDialog shows through
			// initThoughtBubble.
			if (component.favourIsFedEx)
			{
				component.favourAskedTodayComplete = true;
			}
			else
			{
				this.thoughtBubblePending = true;
				this.thoughtBubbleType = (int)component.favourType;
				UnityEngine.Debug.Log("VT: Thought Bubble set pending for npc " + component.characterName);
			}
			this.askingFavour = true;
		}
		// Icon and object name are refreshed even when no favour is asked.
		this.thoughtBubbleObjectName = this.npcTarget.GetComponent<NPCControl>().favourObjectName;
		this.speechBubbleThoughtIcon.texture = this.getNPCFavourObject(this.npcTarget.GetComponent<NPCControl>());
		this.handOverPhase = 0;
		// The NPC's pending flags are cleared only when no task hand-in is waiting.
		if (!this.playerTaskPending)
		{
			this.npcTarget.GetComponent<NPCControl>().favourPending = false;
			this.npcTarget.GetComponent<NPCControl>().dialogPending = false;
		}
		component.lastInteractionTime = this.systemTime;
	}

	/// <summary>
	/// Works in screen pixels. If player and NPC are within 16 px horizontally they are pushed 32
	/// px apart, e.g. player 500 and NPC 510 become 484 and 526. Both heights are raised by 100 *
	/// touchyadj.
	/// </summary>
	private void fixSpeechBubblePositions()
	{
		Vector3 vector = this.maincamera.WorldToScreenPoint(this.playerOPC.transform.position);
		Vector3 vector2 = this.maincamera.WorldToScreenPoint(this.npcTarget.transform.position);
		float num = vector.x;
		float num2 = vector2.x;
		if (num - num2 > -16f && num - num2 < 16f)
		{
			num -= 16f;
			num2 += 16f;
		}
		vector.y += 100f * this.touchyadj;
		vector2.y += 100f * this.touchyadj;
		// The adopted child always uses the side-by-side layout from setLRSpeechBubbles.
		if (this.npcTarget == this.adoptedChild)
		{
			this.setLRSpeechBubbles();
            return;
		}
		// In these fixed rooms only the NPC bubble (index 1) is placed, on a side set by room and
		// speaker rather than by position.
		if (this.isInside && this.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY)
		{
			this.dialogSpeechControl.setRightSpeechBubble(1, num2, vector2.y, 1f);
			return;
		}
		if (this.isInside && this.insideRoomID == PlayerBehaviourScript.ROOMIDS.TOWN_HALL)
		{
			this.dialogSpeechControl.setLeftSpeechBubble(1, num2, vector2.y, 1f);
			return;
		}
		if (this.isInside && this.insideRoomID == PlayerBehaviourScript.ROOMIDS.BANK)
		{
			if (this.npcTarget == this.bankInteractionControl.realEstateAgent.gameObject)
			{
				this.dialogSpeechControl.setLeftSpeechBubble(1, num2, vector2.y, 1f);
				return;
			}
			this.dialogSpeechControl.setRightSpeechBubble(1, num2, vector2.y, 1f);
			return;
		}
		else if (this.isInside && this.insideRoomID == PlayerBehaviourScript.ROOMIDS.GENERAL_STORE)
		{
			if (this.npcTarget == this.storeInteractionControl.storeSeller.gameObject)
			{
				this.dialogSpeechControl.setRightSpeechBubble(1, num2, vector2.y, 1f);
				return;
			}
			this.dialogSpeechControl.setLeftSpeechBubble(1, num2, vector2.y, 1f);
			return;
		}
		else
		{
			if (this.isInside && this.insideRoomID == PlayerBehaviourScript.ROOMIDS.CLOTHES_STORE)
			{
				this.dialogSpeechControl.setLeftSpeechBubble(1, num2, vector2.y, 1f);
				return;
			}
			// During the tutorial the side of mrsMottershead's bubble follows which character is
			// further left on screen.
			if (this.mrsMottershead.tutorialOn && this.npcTarget == this.mrsMottershead.gameObject)
			{
				if (num < num2)
				{
					this.dialogSpeechControl.setRightSpeechBubble(1, num2, vector2.y, 1f);
					return;
				}
				this.dialogSpeechControl.setLeftSpeechBubble(1, num2, vector2.y, 1f);
				return;
			}
			else
			{
				this.setLRSpeechBubbles();
				return;
			}
		}
	}

	/// <summary>
	/// Bubble 0 belongs to the player and bubble 1 to the NPC. The player on the left takes the
	/// left bubble and the NPC the right one, and the reverse otherwise.
	/// </summary>
	private void setLRSpeechBubbles()
	{
		Vector3 vector = this.maincamera.WorldToScreenPoint(this.playerOPC.transform.position);
		Vector3 vector2 = this.maincamera.WorldToScreenPoint(this.npcTarget.transform.position);
		float num = vector.x;
		float num2 = vector2.x;
		// After this nudge, near-equal positions always leave the player on the left. In the
		// 500/510 example the gap of -10 becomes -42, so the first branch runs.
		if (num - num2 > -16f && num - num2 < 16f)
		{
			num -= 16f;
			num2 += 16f;
		}
		vector.y += 100f * this.touchyadj;
		vector2.y += 100f * this.touchyadj;
		if (num < num2)
		{
			// The player bubble is drawn only when the current player line has text or a three-way
			// choice is shown.
			if (this.playerDialog[this.playerDialogPnt] != string.Empty || this.dialogChoice3)
			{
				this.dialogSpeechControl.setLeftSpeechBubble(0, num, vector.y, 1f);
			}
			this.dialogSpeechControl.setRightSpeechBubble(1, num2, vector2.y, 1f);
			return;
		}
		// Always true here, since the num < num2 case has already returned; equal positions land
		// in this branch.
		if (num >= num2)
		{
			if (this.playerDialog[this.playerDialogPnt] != string.Empty || this.dialogChoice3)
			{
				this.dialogSpeechControl.setRightSpeechBubble(0, num, vector.y, 1f);
			}
			this.dialogSpeechControl.setLeftSpeechBubble(1, num2, vector2.y, 1f);
		}
	}


    /// <summary>
    /// Checks run in order: pending quest question, bestie offer, FedEx favour, favour item that
    /// must be spawned, favour item the player already holds.
    /// </summary>
    public void playerAnswersYes()
	{
		NPCControl component = this.npcTarget.GetComponent<NPCControl>();
		if (this.dialogSpeechControl.playerQuestion > 0)
		{
			this.dialogSpeechControl.playerQuestion = 0;
			return;
		}
		if (component.bestieQuestionPending)
		{
			this.dialogSpeechControl.resetNPCDialog();
			this.dialogControl.addPartingBestie(component, 0);
			// Accepting the bestie offer makes the NPC celebrate and turns it into a bestie.
			component.getNextBehaviour(true, NPCControl.behaviours.CELEBRATE1);
			component.setAsBestie();
			component.bestieQuestionPending = false;
			return;
		}
		// For a FedEx favour the NPC hands the player the task object of the NPC named in taskNPC.
		// taskNPC is looked up by taskNPCNo when unset. The method then goes on to the affirmative
		// parting line below.
		if (component.favourIsFedEx)
		{
			this.dialogChoiceOptionMade = -1;
			UnityEngine.Debug.Log("VT: NPC hand over object!!");
			this.playerSpeechText = string.Empty;
			this.playerSpeech.text = string.Empty;
			this.askingFavour = false;
			this.playerDialog[this.playerDialogPnt] = string.Empty;
			component.favourAskedTodayComplete = true;
			if (component.taskNPC == null)
			{
				component.taskNPC = this.otherCharacters[component.taskNPCNo].GetComponent<NPCControl>();
			}
			this.initHandOverObject(this.npcTarget, this.player, (int)component.taskNPC.taskType, component.taskNPC.taskObject, false);
		}
		else if (this.favourObjectRequiresSpawn)
		{
			// Minerals are spawned with a zero position, and seeds are dropped at a random open
			// area. The spawn flag is then cleared so this happens once.
			if (component.favourType == NPCControl.favourTypes.MINERAL)
			{
				this.mineralControl.spawnRandomMineral(component.favourObject, Vector3.zero, false, true);
			}
			if (component.favourType == NPCControl.favourTypes.SEED)
			{
				this.dropObjectAtPos(1, component.favourObject, 0, this.findRandomOpenAreaPosition(true));
			}
			this.favourObjectRequiresSpawn = false;
		}
		else if (this.hudcontrol.doesPlayerHaveThis((HUDControl.UIObjectID)component.favourType, component.favourObject))
		{
			this.dialogChoiceOptionMade = -1;
			component.initDialog();
			this.dialogControl.setNPCFavourGiftResponse(component);
			this.initHandOverObject(this.player, this.npcTarget, (int)component.favourType, component.favourObject, false);
			this.askingFavour = false;
			return;
		}
		component.initDialog();
		this.dialogControl.addPartingFavourAffirmative(component, 0);
		this.otherDialogPnt = 0;
		this.askingFavour = false;
	}

    /// <summary>
    /// Bestie refusal is checked before any pending question, the reverse of playerAnswersYes.
    /// </summary>
    public void playerAnswersNo()
	{
		NPCControl component = this.npcTarget.GetComponent<NPCControl>();
		if (component.bestieQuestionPending)
		{
			this.dialogControl.addPartingFavourNegative(component, 0);
			component.bestieQuestionPending = false;
			return;
		}
		if (this.dialogSpeechControl.playerQuestion > 0)
		{
			if (this.npcTarget == this.mrsMottershead.gameObject)
			{
				// Uses the question number set in initialiseDialog (1 or 3) to build the next
				// quest dialog.
				this.qc.buildQuestDialog(this.dialogSpeechControl.playerQuestion);
				this.dialogSpeechControl.playerQuestion = 0;
				return;
			}
			// Any other character answers a declined question with a negative company-help line in
			// otherDialog[0].
			component.otherDialog[0] = this.dialogControl.getNPCNegativeCompanyHelpResponse(component);
			this.dialogSpeechControl.playerQuestion = 0;
			return;
		}
		else
		{
			component.initDialog();
			this.dialogControl.addPartingFavourNegative(component, 0);
			// Refusing a favour ends it for today and cancels the queued thought bubble, so
			// turnOffSpeechDialog won't show it.
			this.otherDialogPnt = -1;
			component.favourAskedTodayComplete = true;
			this.thoughtBubblePending = false;
			if (component.favourIsFedEx)
			{
				if (component.taskNPC == null)
				{
					component.taskNPC = this.otherCharacters[component.taskNPCNo].GetComponent<NPCControl>();
				}
				// A refused FedEx favour also resets the task on the NPC that asked for the item.
				component.taskNPC.resetTask();
			}
			this.askingFavour = false;
			return;
		}
	}

	/// <summary>
	/// Stores adoptedChildOptionMade as the child's current command and shows the chosen command at
	/// once as the player's line.
	/// </summary>
	public void adoptedChildCommandChoice()
	{
		NPCControl component = this.npcTarget.GetComponent<NPCControl>();
		this.dialogChoice3 = false;
		this.dialogChoice = false;
		component.initDialog();
		this.dialogControl.addCommandResponse(component, NPCControl.childCommands.STAY_CLOSE);
		this.otherDialogPnt = 0;
		// Only the first 8 player lines are cleared here.
		for (int i = 0; i < 8; i++)
		{
			this.playerDialog[i] = string.Empty;
		}
		this.playerSpeech.text = string.Empty;
		// Zeroing the ticker and timer with the full text already set shows the whole line at once
		// instead of typing it out.
		this.nextSpeechTime = 0f;
		this.playerSpeechTicker = 0f;
		this.playerSpeechText = this.dialogControl.getAdoptedChildCommands(this.adoptedChildOptionMade);
		this.playerSpeechTextFull = this.playerSpeechText;
		this.playerSpeech.text = this.playerSpeechText;
		this.playerDialog[0] = this.playerSpeechText;
		component.currentChildCommand = (NPCControl.childCommands)this.adoptedChildOptionMade;
	}

	/// <summary>
	/// Fills two lines from playerDialogPnt: yes, then no. The yes line reads "Take mine" only when
	/// the player holds the item and no spawn or FedEx applies, the same case in which
	/// playerAnswersYes hands the player's item over.
	/// </summary>
	private void getPlayerFavourResponses(NPCControl npc)
	{
		if (this.hudcontrol.doesPlayerHaveThis((HUDControl.UIObjectID)npc.favourType, npc.favourObject) && !this.favourObjectRequiresSpawn && !npc.favourIsFedEx)
		{
			this.playerDialog[this.playerDialogPnt] = "> Sure! Take mine.";
		}
		else
		{
			this.playerDialog[this.playerDialogPnt] = "> " + this.dialogControl.getAffirmativePlayerResponse();
		}
		this.playerDialog[this.playerDialogPnt + 1] = "> " + this.dialogControl.getNegativePlayerResponse();
	}

	public void turnOffSpeechDialog(bool resetPlayer)
	{
		UnityEngine.Debug.Log("VT: turn off speech");
		if (this.npcTarget != null)
		{
			this.npcTarget.GetComponent<NPCControl>().stopTalkToPlayer();
			// If the target carried the global urgent state, every other NPC with that flag except
			// the targeted one is cleared and given new dialog, and then the global state is
			// reset.
			if (this.npcTarget.GetComponent<NPCControl>().globalUrgentStateFeedbackPending)
			{
				for (int i = 0; i < this.totalNPCs; i++)
				{
					if (this.otherCharacters[i].GetComponent<NPCControl>().globalUrgentStateFeedbackPending && i != this.otherCharacterTargeted)
					{
						this.otherCharacters[i].GetComponent<NPCControl>().globalUrgentStateFeedbackPending = false;
						this.otherCharacters[i].GetComponent<NPCControl>().urgentStateFeedbackPending = false;
						this.dialogControl.getNPCDialog(this.otherCharacters[i].GetComponent<NPCControl>());
					}
				}
				this.resetGlobalUrgentState();
			}
		}
		// The camera goes back to the player only when the caller asks for it.
		if (resetPlayer)
		{
			this.cameraFocus = this.player.transform.position;
		}
		this.speechBubbleRight.enabled = false;
		this.speechBubbleLeft.enabled = false;
		this.speechBubbleHeart.enabled = false;
		this.speechBubbleHeartFill.enabled = false;
		this.playerSpeech.enabled = false;
		this.otherSpeech.enabled = false;
		this.playerSpeechName.enabled = false;
		this.otherSpeechName.enabled = false;
		this.speechDialogOn = false;
		this.otherCharacterTargeted = -1;
		this.dialogChoiceOptionMade = -1;
		this.dialogChoiceOption = 0;
		this.dialogChoice = false;
		this.dialogChoice3 = false;
		this.askingFavour = false;
		this.inflateSpeechBubbleRight = 0f;
		this.inflateSpeechBubbleLeft = 0f;
		this.playerSpeechTicker = 0f;
		this.otherSpeechTicker = 0f;
		this.playerSpeechText = string.Empty;
		this.otherSpeechText = string.Empty;
		this.playerDialogPnt = 0;
		this.otherDialogPnt = 0;
		this.nextSpeechTime = 0f;
		this.closeSpeechDialog = false;
		this.disableGreenMarker();
		this.speechTurn = 0;
		// npcTarget is nulled here, so calls that read it must come before this point.
		this.npcTarget = null;
		if (this.playerOPC.cg != null)
		{
			this.playerOPC.cg.actionMod = CharacterGeneration.actionMods.NONE;
		}
		// Shows the thought bubble queued for a non-FedEx favour. It happens after teardown so it
		// does not compete with the speech bubbles.
		if (this.thoughtBubblePending)
		{
			this.initThoughtBubble();
		}
		this.thoughtBubblePending = false;
		this.npcFinishedTalking = false;
		this.dialogSpeechControl.resetVoices();
		this.mrsMottershead.holdPlayer = false;
		this.menuControl.createReviewList();
		// questTalk is cleared before questTalkEnded is called, so the end is signalled once per
		// quest talk.
		if (this.qc.questTalk)
		{
			this.qc.questTalk = false;
			this.qc.questTalkEnded();
		}
	}

	/// <summary>
	/// Arms a tutorial hand-over by storing the item and type and restarting handOverPhase at 0.
	/// This version marks the NPC as done talking, while tutorialHandOverObject2 leaves that flag
	/// false.
	/// </summary>
	public void tutorialHandOverObject(NPCControl npc, int item, int type)
	{
		npc.handOverObject2 = true;
		this.handOverPhase = 0;
		this.npcFinishedTalking = true;
		this.tutorialHandOverItem = item;
		this.tutorialHandOverType = type;
	}

	public void tutorialHandOverObject2(NPCControl npc, int item, int type)
	{
		npc.handOverObject2 = true;
		this.handOverPhase = 0;
		this.npcFinishedTalking = false;
		this.tutorialHandOverItem = item;
		this.tutorialHandOverType = type;
	}

	/// <summary>
	/// Arms a gift hand-over from the NPC, and rare is kept for the hand-over to read.
	/// </summary>
	public void npcHandOverGift(NPCControl npc, bool rare)
	{
		npc.handOverObject2 = true;
		this.handOverPhase = 0;
		this.handOverObjectIsRare = rare;
	}
}
