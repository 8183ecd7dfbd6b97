/*
 * Holds the NPC's enumerations and its save/load, daily reset and walking routines. Child learning
 * and adopted-child data are packed one value per char into a buffer and stored through
 * PreviewLabs.PlayerPrefs. Each load reads the values back in the order its save wrote them.
 * makeNPCWalkTo sets pathTarget and starts a path search. The walk updates are then called
 * repeatedly and return false once the NPC is within one unit, so the caller can stop.
 * fiveOClockReset clears the per-day flags and feeds or starves the NPC through changeHitPoints,
 * which can hand the NPC to pbs.killNPC.
 */
using UnityEngine;
using System.Text;

public partial class NPCControl : MonoBehaviour {

	/// <summary>
	/// Members after IDLE take sequential values, so inserting one shifts every later value and
	/// makes the trailing numbered notes out of step.
	/// </summary>
	public enum behaviours {
		IDLE = 0,
		WALKTOPOINT,
		RUNTOPOINT,
		FOLLOWPLAYER,
		FOLLOWNPC,
		LOOKINGFORSOMETHING,
		WALKTOPLAZA,
		ASKAFAVOUR,
		GOTOSITDOWN,
		DEPRESSED,
		STARINGATTHECLOUDS,
		LOOKINGATTHEMOONORSUNSET,
		HAPPY,
		EXAMINEFLOWER,
		EXAMINEWEED,
		EXAMINEMINERAL,
		EXAMINEHOLE,
		EXAMINEBUG,
		GOTOBANK,
		GOTOSTORE,
		ALLERGIES,
		CHAT,
		ARGUMENT,
		ADMIRINGTREES,
		ADMIRINGGRASS,
		JOG,
		EXPLORING,
		FEELINGLONELY,
		GOTOSITDOWNBYLAKE,
		ENJOYINGTHEBEECH,
		EXAMINEOBJECT,
		PICKWEEDS,
		REQUESTFEATURE,
		GOHOME,
		TAICHI,
		WHISTLING,
		HIPS,
		JUMP,
		KICK,
		RUNONSPOT,
		WAVE,
		TOTRANDOM,
		STANDANDWAIT,
		TALKTOPLAYER,
		CELEBRATE1,
		CELEBRATE2,
		CELEBRATE3,
		CELEBRATE4,
		CELEBRATE5,
		RUNTOSHELTER,
		RUNINCIRCLE,
		TOUCHBUGTHENRUN,
		CHASINGBUG,
		RUNAWAYFROMBUG,
		SPINAROUND,
		CHILDFEELINGLONELY,
		RUNANDJUMP,
		TELLSTORY,
		RUNANDFALL,
		WAITAFTERINITIALCELEBRATION,
		WORKONCAPITALPROJECT,
		ATHOME,
		FOLLOWPLAYERHOME,
		CHILDATHOME,
		FOLLOWPLAYERINSIDE,
		EXITHOUSE,
		GOOUTSIDE,
		TOWN_SQUARE_EVENT,
		BIG_CELEBRATION,
		FIND_PLAYER_GIVE_GIFT,
		GATHERFOOD, // 70
		LOOKINGFORFOOD,
		FEELINGHUNGRY,
		FEELINGHUNGRY2,
		EATING,
		MOURNING,
		FINDSOMESPACE,
		CHILDNEEDSTOLEARN,
		LEARNEDSOMETHING,
		BUGCATCHING,
		DIGGINGANDPLANTING,
		FILLINGHOLES, // 81
		HARVESTING, // 82
		CHILDHASLEARNT, // 83
		COLLECTGARBAGE, // 84
		INTRO // 85
	};
	public enum gender {MALE, FEMALE};
	public enum favourTypes {TOOL, SEED, PLANT, FURNITURE, WALLPAPER, FLOORING, CLOTHES, BUG, MINERAL, COIN, SCROLL, GARDENING, PAINTING, DEED, ADOPT, DEMOLITION, MISCROOM, FEMALECLOTHES, STOLEN_BANKNOTES, QUEST_OBJECTS, TOTAL};
	public enum personalityType {SILLY, CRANKY, BRAGGY, HYPER, TALKATIVE};

	public enum childCommands {STAY_CLOSE, GO_PLAY, GO_INSIDE, HELP_GROW_FOOD, HELP_FIND_BUGS, HELP_MAINTAIN_TOWN, LEARN_FARMING, LEARN_BUG_CATCHING, LEARN_TOWN_MAINTENANCE, WHATS_UP};
	public enum characterType {NPC, FORTUNE_TELLER, BANK_TELLER, MUSEUM_CURATOR, REAL_ESTATE_AGENT, SHOPKEEPER, SELLKEEPER, MRSMOTTERSHEAD, CLOTHESSTOREKEEPER, ARTIST_TRAVELLER, BOTANIST_TRAVELLER, FLEA_MARKET_TRAVELLER, ADOPTION_WOMAN};
	public enum npcAnimations {IDLE = 0, WALK, RUN, CELEBRATE1, CELEBRATE2, CELEBRATE3, CELEBRATE4, IDLE2, IDLE3, PULLWEED, USEPICKAXE, SWINGNET, WORKONBEACH, TALK, GIVE, TAICHI, ARGUMENT, HIPS, JUMP, KICK, RUNONSPOT, WAVE, WHISTLE, SNEAKUPWITHNET, IDLEWITHNET, DIG, FILL, WORKONBRIDGE};

	/// <summary>
	/// Reads five chars in the same order saveChildLearning writes them and subtracts the same
	/// offsets. Leaves all fields untouched when no string is stored.
	/// </summary>
	public void loadChildLearning() {
		char[] buffer = new char[1024];
		string savedGameString = PreviewLabs.PlayerPrefs.GetString("ChildLearning");	
		int bufferPtr =  0;
		if(savedGameString != null) {
			buffer = savedGameString.ToCharArray();
		} else {
			Debug.Log("Child learning is NULL!!");
			return;
		}
		// Offset of 2 undoes the save, so a stored char with code 1 yields -1 and code 3 yields 1.
		childIsLearning = buffer[bufferPtr]-2; bufferPtr++;
		Debug.Log("Load Child is learning = " + childIsLearning);
		childLearningTimes = buffer[bufferPtr]-1; bufferPtr++;
		childHasLearned[0] = buffer[bufferPtr]-1; bufferPtr++;
		childHasLearned[1] = buffer[bufferPtr]-1; bufferPtr++;
		childHasLearned[2] = buffer[bufferPtr]-1; bufferPtr++;
	}
	
	/// <summary>
	/// The offsets keep every value off '\0'. For example, childIsLearning -1 is stored as char 1
	/// and a zero counter as char 1, so no data char can be mistaken for the terminators written
	/// after it.
	/// </summary>
	public void saveChildLearning() {
		int bufferPtr = 0;
		char[] buffer = new char[1024];
		buffer[bufferPtr] = (char)(childIsLearning+2); 
		Debug.Log("Save child learning = " + childIsLearning);
		bufferPtr++;
		buffer[bufferPtr] = (char)(childLearningTimes+1); bufferPtr++;
		buffer[bufferPtr] = (char)(childHasLearned[0]+1); bufferPtr++;
		buffer[bufferPtr] = (char)(childHasLearned[1]+1); bufferPtr++;
		buffer[bufferPtr] = (char)(childHasLearned[2]+1); bufferPtr++;
		buffer[bufferPtr] = '\0';
		buffer[bufferPtr+1] = '\0';
		// new string(char[]) copies the whole 1024-char array, so the tail after the data is '\0'
		// padding.
		string saveGameString = new string(buffer);
		PreviewLabs.PlayerPrefs.SetString("ChildLearning", saveGameString); 
	}
		
	/// <summary>
	/// saveNPC writes from bufferPtr and returns the next free index, which is where the
	/// terminators go.
	/// </summary>
	public void saveAdoptedChild () {
		char[] buffer = new char[1024];
		int bufferPtr = 0;
		bufferPtr = saveNPC(buffer, bufferPtr);
		buffer[bufferPtr] = '\0';
		buffer[bufferPtr+1] = '\0';
		string saveGameString = new string(buffer);
		PreviewLabs.PlayerPrefs.SetString("Adopted", saveGameString);
		Debug.Log("Save adopted child = " + saveGameString);
		Debug.Log(" Length = " + saveGameString.IndexOf("\0"));
	}

	/// <summary>
	/// isAdopted is set before loading. The child command is reset to STAY_CLOSE whatever was
	/// stored.
	/// </summary>
	public void loadAdoptedChild() {
		isAdopted = true;
		char[] buffer = new char[1024];
		string savedGameString = PreviewLabs.PlayerPrefs.GetString("Adopted");
		Debug.Log("LOAD ADOPTED = " + savedGameString + " Length = " + savedGameString.Length);
		int bufferPtr =  0;
		if(savedGameString != null) {
			buffer = savedGameString.ToCharArray();
			bufferPtr = loadNPC(buffer, bufferPtr);
		}
		currentChildCommand = childCommands.STAY_CLOSE;
	}

	public void setNPCLayer(int layer) {
		// GetComponentsInChildren includes cg's own Transform, so the root and every descendant
		// get the layer.
		Transform[] t = cg.GetComponentsInChildren<Transform>();
		for(int i = 0; i < t.Length; i ++) {
			t[i].gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Clears per-day favour, dialog, task and feature-request state and hides both urgent markers.
	/// </summary>
	public void fiveOClockReset()	{
		favourAskedToday = false;
		favourAskedTodayComplete = false;
		favourPending = false;
		urgentStateFeedbackPending = false;
		dialogPending = false;
		handOverObject = false;
		handOverObject2 = false;
		taskObject = -1; taskNPCNo = -1;
		taskNPC = null;
		cg.urgentid.SetActive(false);
		cg.urgentid2.SetActive(false);	
		featureRequest = -1;
		featureRequestMade = 0;
		spokenToTodayTimes = 0;
		if(isBestie) dailyGiftPending = true;
		// Adopted children, other than the adoption woman's child, do not eat. Their hit points
		// are recomputed from the town average instead.
		if(isAdopted && !isAdoptionWomanChild) {
			eatenToday = 0;
			getChildHunger();
			Debug.Log("Set child learn");
		} else {
			Debug.Log("NPC eaten today = " + eatenToday);
			// An NPC that has not eaten takes a random vegetable from farming. If none exists
			// (-1), it tries food sold through the store. Eating gives +1, finding nothing gives
			// -1.
			if(eatenToday == 0) {
				int veg = pbs.farmingControl.getRandomVeg();
				Debug.Log("NPC reset veg = " + veg);
				if(veg == -1) {
					if(pbs.storeInteractionControl.consumeSoldFood()) {
						changeHitPoints(1);
					} else {
						changeHitPoints(-1);
					}
				} else {
					pbs.farmingControl.removeVeg(veg);
					changeHitPoints(1);
				}
			}
			// Reset after feeding, because changeHitPoints(+1) sets eatenToday to 1.
			eatenToday = 0;
			Debug.Log("NPC Five o clock reset");
		}
	}

	public void makeNPCWalkTo(Vector3 pos)	{
		// A target below ground is lifted to 0.15 before it is used as the path target.
		if(pos.y < 0f) {
			pos.y = 0.15f;
		}
		cc = GetComponent<CharacterController>();
		cg.actionMod = CharacterGeneration.actionMods.NONE;
		positionToFollow = pos;
		setCurrentAnimation(NPCControl.npcAnimations.WALK);
		currentSpeed = 1.5f;
		pathTarget = positionToFollow;
		timeToNextAnimationChange = Time.time + 2.0f;
		doSearchPath(true, true);
	}
	
	/// <summary>
	/// Returns true while still walking, or when there is no CharacterController, and false on
	/// arrival.
	/// </summary>
	public bool updateMMWalk(MrsMottersheadControl mmc) {
		if(cc == null) return true;
		cc.enabled = true;
		
		// The catch-up branch runs only when the target is over 20 units away, the body is
		// off-screen and Mrs Mottershead is returning to the bug repair spot. The NPC and ring are
		// then hidden.
		if(Vector3.Distance(transform.position, pathTarget) > 20f
		   && !cg.npcBody.GetComponent<Renderer>().isVisible
		   && pbs.mrsMottershead.currentAction == MrsMottersheadControl.mmActions.RETURN_DROPPING_AT_BUG_REPAIR_SPOT) {
			currentSpeed = 20f;
			cg.gameObject.SetActive(false);
			mmc.locatorRing.SetActive(false);
		} else {
			cg.gameObject.SetActive(true);
			currentAnimation = npcAnimations.IDLE;
			setCurrentAnimation(npcAnimations.WALK);
			mmc.locatorRing.SetActive(true);
			currentSpeed = 2.5f;
		}
		// The 20 set above only selects this branch. It makes eight extra moves at speed 2.5
		// before the normal move below, so the hidden NPC covers about nine steps per call.
		if(currentSpeed > 2.5f) {
			for(int i = 0; i < 8; i ++) {
				// The age factor scales speed: ageDiff 0.4 gives 1 - 0.2 = 0.8.
				currentDir = CalculateVelocity(GetFeetPosition()) * 2.5f * heightSpeedAdjust*personalitySpeedAdjust*(1f-(0.5f*cg.ageDiff));
				moveNPC(currentDir * npcHeight);
			}
		} else {
			currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust*personalitySpeedAdjust*(1f-(0.5f*cg.ageDiff));
		}
		// Arrival within 1 unit makes the NPC idle for followStandAndWaitTime and face the player.
		if(Vector3.Distance(transform.position, pathTarget) < 1f) {
			setActionIdle(followStandAndWaitTime);
			RotateTowards(pbs.player.transform.position-transform.position, 5f);
			return false;
		} else {
			if(targetDirection != Vector3.zero) {
				RotateTowards(targetDirection, 5f);
			}
			// Horizontal speed only, with y ignored: x 3 and z 4 give 5. It scales the walk
			// animation so the steps match ground speed.
			footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) +
			                       				   Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
			cg.GetComponent<Animation>()["walk"].speed = footSpeed*normalWalkAnimAdjust;
			moveNPC(currentDir * npcHeight);
		}
		return true;
	}
		
	/// <summary>
	/// The same steering as updateMMWalk at a fixed 2.5, with no hidden catch-up and the NPC always
	/// shown.
	/// </summary>
	public bool updateNPCWalk()	{
		if(cc == null) return true;
		cc.enabled = true;
		cg.gameObject.SetActive(true);
		currentAnimation = npcAnimations.IDLE;
		setCurrentAnimation(npcAnimations.WALK);
		
		currentSpeed = 2.5f;
		currentDir = CalculateVelocity(GetFeetPosition()) * currentSpeed * heightSpeedAdjust*personalitySpeedAdjust*(1f-(0.5f*cg.ageDiff));
		if(Vector3.Distance(transform.position, pathTarget) < 1f) {
			setActionIdle(followStandAndWaitTime);
			RotateTowards(pbs.player.transform.position-transform.position, 5f);
			return false;
		} else {
			if(targetDirection != Vector3.zero) {
				RotateTowards(targetDirection, 5f);
			}
			footSpeed = Mathf.Sqrt(Mathf.Abs(currentDir.x) * Mathf.Abs(currentDir.x) +
			                       Mathf.Abs(currentDir.z) * Mathf.Abs(currentDir.z));
			cg.GetComponent<Animation>()["walk"].speed = footSpeed*normalWalkAnimAdjust;
			moveNPC(currentDir * npcHeight);
		}
		return true;	
	}

	public void facePlayer() {
		RotateTowards(pbs.player.transform.position-transform.position, 5f);
	}
	
	/// <summary>
	/// Stores the gathering point for the TOWN_SQUARE_EVENT behaviour, then forces that behaviour
	/// after a one-second idle.
	/// </summary>
	public void gotoTownSquare(Vector3 pos) {
		townSquareGatheringPos = pos;
		setActionIdle(1f);
		getNextBehaviour(true, behaviours.TOWN_SQUARE_EVENT);
	}
	private void testBestie() {
		// Does nothing while a speech dialog is open. Otherwise it starts talking and points
		// pbs.npcTarget at this NPC before the bestie question is set up.
		if(pbs.speechDialogOn) return;
		if(bestieQuestionPending) {
			Debug.Log("Test bestie");
			initTalkToPlayer(1);
			pbs.npcTarget = this.gameObject;
			pbs.dialogSpeechControl.testDialogNeeded(8f);
			pbs.dialogControl.setUpBestieQuestion(this);
		}
	}
	
	public void changeHitPoints(int amount) {
		// Gains are added only below 10. Any gain marks the NPC as having eaten and reports one
		// "food" to Swrve.
		if(amount > 0) {
			if(hitPoints < 10) {
				hitPoints += amount;
			}
			eatenToday = 1;
			SwrveComponent.Instance.SDK.CurrencyGiven("food", 1);
			Debug.Log("change hit points");
		} else {
			// Losses apply only above zero. Reaching zero or less removes the NPC via pbs.killNPC.
			if(hitPoints > 0) {
				hitPoints+=amount;
				if(hitPoints <= 0) {
					pbs.killNPC(this);
				}
			}
		}
	}
	
	public void getChildHunger() {
		// The child's current hitPoints are included in the sum. With own 4, others 6 and 8 and
		// totalNPCs 3, the result is 18 / 3 = 6, floored at 1.
		for(int i = 0; i < pbs.totalNPCs; i ++) {
			if(pbs.otherCharacters[i] != null) {
				hitPoints+=pbs.otherCharacters[i].GetComponent<NPCControl>().hitPoints;
			}
		}
		hitPoints /= pbs.totalNPCs;
		if(hitPoints < 1) {
			hitPoints = 1;
		}
	}

	public void repositionNPC() {
		int[] randomPos = pbs.getRandomWalkToPosition(true);
		// Only free-roaming NPCs are moved, keeping their height. Adopted, internal,
		// adoption-woman and adoption-woman-child NPCs stay put but still end their target and
		// idle for 2 seconds.
		if(!isAdopted && 
		   !isInternal && 
		   characterID != characterType.ADOPTION_WOMAN && 
		   !isAdoptionWomanChild)
		transform.position = new Vector3(randomPos[0], transform.position.y, randomPos[1]);
		OnTargetReached();
		setActionIdle(2f);
	}

	/// <summary>
	/// True if any other NPC is within 10 units. Empty slots and this NPC are skipped.
	/// </summary>
	bool testNPCProximity() {
		for(int i = 0; i < pbs.otherNPCs.Length; i ++) {
			//Ignore own position
			if(pbs.otherNPCs[i] == null) continue;
			NPCControl ncs = pbs.otherNPCs[i].GetComponent<NPCControl>();
			if(ncs != null && ncs == this) continue;
			if(Vector3.Distance(pbs.otherNPCs[i].transform.position, transform.position) < 10f) {
				Debug.Log(characterName + " is too close to " + pbs.otherNPCs[i].name);
				return true;
			}
		}	
		return false;
	}

	public void advanceChildLearning(int lessonType)
	{
		// Ignored unless the lesson matches the current one. Progress counts only with the player
		// within 20 units.
		if(lessonType != childIsLearning) return;
		Debug.Log("Advance Child Learning");
		if(Vector3.Distance(transform.position, pbs.player.transform.position) < 20f) {
			childLearningTimes++;
			Vector3 particlePos = transform.position;
			// Particles appear at height 2, one unit toward -z. Clear before Play restarts the
			// effect from empty.
			particlePos.y = 2f;
			particlePos.z = particlePos.z-1f;
			childParticles.transform.position = particlePos;
			childParticles.Clear();
			childParticles.Play();
			getNextBehaviour(true, behaviours.LEARNEDSOMETHING);
		}
	}
}
