/*
 * Starts an NPC's social behaviours (talking to the player, chatting or arguing with another
 * character, following, celebrating, fleeing), moves it along paths from the shared pathfinder,
 * and writes and reads its state in a save buffer. A behaviour starter sets currentBehaviour, an
 * animation and pathTarget, then calls doSearchPath, which has pbs.pfc.FindPath fill this
 * character's pathBank, pathLocation and pathLength. Each frame, CalculateVelocity reads the next
 * point from those arrays and moveNPC applies it, dropping back to idle when the character stays
 * within 1 unit for over 5 seconds. saveNPC and loadNPC must keep exactly the same field order.
 */
using UnityEngine;

public partial class NPCControl : MonoBehaviour {

	/// <summary>
	/// Set by every doSearchPath call from its allowSlowdown argument. While true,
	/// CalculateVelocity scales speed down inside 3 units of pathTarget.
	/// </summary>
	bool slowDownNearTarget;

	// ---- talking to the player ----

	public void initTalkToPlayer(int talkPhase) {
		OnTargetReached();
		currentBehaviour = behaviours.TALKTOPLAYER;
		setCurrentAnimation(npcAnimations.IDLE);
		// townsfolk get their dialog from pbs.initialiseDialog, the special characters say their talk phase
		if (characterID != characterType.NPC) {
			// Only special characters load dialog here, keyed by talkPhase. For characterType.NPC
			// the talkPhase argument is not used.
			pbs.dialogControl.getNPCCharacterDialog(this, characterID, talkPhase);
		}
	}

	public void stopTalkToPlayer() {
		// Does nothing unless the character is still talking, so a late call cannot reset a
		// character that has moved on to another behaviour.
		if (currentBehaviour != behaviours.TALKTOPLAYER) {
			return;
		}
		if (characterID == characterType.NPC) {
			setActionIdle(followStandAndWaitTime);
		} else {
			// shopkeepers, clerks, travellers... stay where they are (and seated if they sit)
			currentBehaviour = behaviours.IDLE;
			setCurrentAnimation(npcAnimations.IDLE);
		}
	}

	public void tutorialTalkToPlayer(int tutorialPoint) {
		// npcTarget is set before the talk starts, and the tutorial point is passed on as the talk
		// phase.
		pbs.npcTarget = gameObject;
		initTalkToPlayer(tutorialPoint);
		facePlayer();
		pbs.dialogSpeechControl.testDialogNeeded(11f);
	}

	public void tutorialMakeIdle() {
		setActionIdle(followStandAndWaitTime);
		facePlayer();
	}

	public void initDialog() {
		// The character is handed to the dialog controller before initDialog starts the
		// conversation.
		pbs.dialogControl.setNPCDialog(this);
		pbs.dialogControl.initDialog();
	}

	public void setAsBestie() {
		isBestie = true;
		bestieQuestionPending = false;
		heartScale = 100;
	}

	public void adjustHeartScale(int amount) {
		// The scale is clamped to 0..100. For example, 95 + 10 gives 100, which raises
		// bestieQuestionPending only if this character is not already the bestie and the player
		// has none. Nothing here clears the flag if the scale later falls.
		heartScale = Mathf.Clamp(heartScale + amount, 0, 100);
		if (heartScale >= 100 && !isBestie && !pbs.playerHasBestie()) {
			bestieQuestionPending = true;
		}
	}

	// ---- chatting, arguing, following ----

	public void initChatWith(NPCControl other, int textIndex, Vector3 meetPos, int about) {
		startMeeting(other, meetPos, about);
		currentBehaviour = behaviours.CHAT;
		// Every '*' in the meet-up line is replaced by the other character's name.
		activityText2 = pbs.dialogControl.dt.meetUpText[textIndex].Replace("*", other.characterName);
		doSearchPath();
	}

	public void initArgumentWith(NPCControl other, int textIndex, Vector3 meetPos, int about) {
		startMeeting(other, meetPos, about);
		currentBehaviour = behaviours.ARGUMENT;
		activityText2 = pbs.dialogControl.dt.madAtText[textIndex].Replace("*", other.characterName);
		// Unlike a chat, the path to an argument eases in near the meeting point.
		doSearchPath(true);
	}

	void startMeeting(NPCControl other, Vector3 meetPos, int about) {
		cg.actionMod = CharacterGeneration.actionMods.NONE;
		chatNPC = other;
		chatAbout = about;
		// The subject is copied from the other character, so both sides talk about the same thing,
		// while chatAbout comes from the caller.
		chatAboutSubject = other.chatAboutSubject;
		behaviourTime = 0f;
		timeToNextAnimationChange = 0f;
		positionToFollow = meetPos;
		pathTarget = meetPos;
		setCurrentAnimation(npcAnimations.WALK);
	}

	public void findNPCToFollow() {
		NPCToFollow = -1;
		// Starts at a random index and wraps round, so each character is tried once. For example,
		// with 5 NPCs and start 3 the order is 3, 4, 0, 1, 2. If none qualifies, NPCToFollow stays
		// -1.
		int start = (int)(Random.value * pbs.totalNPCs);
		for (int n = 0; n < pbs.totalNPCs; n++) {
			int i = (start + n) % pbs.totalNPCs;
			if (pbs.otherCharacters[i] == null) {
				continue;
			}
			NPCControl other = pbs.otherCharacters[i].GetComponent<NPCControl>();
			// Skips itself, characters at home and characters already following someone.
			if (other == this || other.atHome || other.currentBehaviour == behaviours.FOLLOWNPC) {
				continue;
			}
			NPCToFollow = i;
			cg.actionMod = CharacterGeneration.actionMods.NONE;
			positionToFollow = other.transform.position;
			pathTarget = positionToFollow;
			followClosestDistance = 5f;
			timeToNextMove = 0f;
			setCurrentAnimation(npcAnimations.WALK);
			return;
		}
	}

	public void initCelebration(float untilTime) {
		int c = (int)(Random.value * 4f);
		OnTargetReached();
		initCelebrate = true;
		cg.actionMod = CharacterGeneration.actionMods.NONE;
		// The same offset from CELEBRATE1 is used for the behaviour and the animation, so both
		// enums must list their celebrations in matching order.
		currentBehaviour = behaviours.CELEBRATE1 + c;
		setCurrentAnimation(npcAnimations.CELEBRATE1 + c);
		// Here behaviourTime holds an absolute end time, unlike startMeeting, which zeroes it.
		behaviourTime = untilTime;
	}

	public void runAwayFromPlayer(string withTool) {
		Vector3 away = transform.position - pbs.player.transform.position;
		away.y = 0f;
		// Flat direction away from the player. An open spot is looked for 15 units along it within
		// radius 5; if that gives Vector3.zero, the character runs straight 10 units instead.
		Vector3 pos = pbs.findRandomOpenAreaPosition(transform.position + away.normalized * 15f, 5f);
		if (pos == Vector3.zero) {
			pos = transform.position + away.normalized * 10f;
		}
		pos.y = transform.position.y;
		cg.actionMod = CharacterGeneration.actionMods.NONE;
		cg.sitDown = 0;
		currentBehaviour = behaviours.RUNTOPOINT;
		setCurrentAnimation(npcAnimations.RUN);
		positionToFollow = pos;
		pathTarget = pos;
		doSearchPath();
		// The flight gets an absolute end five seconds from now.
		behaviourTime = Time.time + 5f;
		activityText2 = pbs.dialogControl.getNPCAngryFeedback(this, withTool);
	}

	// newAdoption: the child has just been adopted, so its learning and hunger start afresh
	public void initAdoptedChild(bool newAdoption) {
		isAdopted = true;
		isAdoptionWomanChild = false;
		atHome = false;
		cc = GetComponent<CharacterController>();
		cg.gameObject.SetActive(true);
		cg.dontAge = false;
		// Only a fresh adoption resets identity, learning and hunger. When restoreNPCs passes
		// false, the values filled in by loadAdoptedChild are kept.
		if (newAdoption) {
			// As plain NPC, the child gets its dialog and post-talk idling the way townsfolk do.
			characterID = characterType.NPC;
			currentChildCommand = childCommands.STAY_CLOSE;
			childIsLearning = -1;
			childLearningTimes = 0;
			childNeedsToLearn = 0;
			for (int i = 0; i < childHasLearned.Length; i++) {
				childHasLearned[i] = 0;
			}
			hitPoints = 10;
			eatenToday = 0;
			forceFedToday = 0;
		}
	}

	// ---- moving ----

	public Vector3 GetFeetPosition() {
		return transform.position;
	}

	// unit-speed direction along the path (straight at the target when there is no path or it is done)
	public Vector3 CalculateVelocity(Vector3 currentPos) {
		// Steers at the next path point while a path exists and is unfinished; otherwise it heads
		// straight for pathTarget. Height is flattened, so slopes do not tilt the direction.
		Vector3 nextPoint = pathTarget;
		if (!noPathFound && !targetReached()) {
			nextPoint = pbs.pfc.getNextPathPoint(pathBank, pathLocation, pathLength, currentPos);
		}
		nextPoint.y = currentPos.y;
		targetDirection = nextPoint - currentPos;
		// Within 0.1 units of the point (squared 0.01) the result is a zero vector.
		if (targetDirection.sqrMagnitude < 0.01f) {
			return Vector3.zero;
		}
		// Speed is 1.5 units per second, because moveNPC multiplies by deltaTime.
		Vector3 velocity = targetDirection.normalized * 1.5f;
		if (slowDownNearTarget) {
			float d = Vector3.Distance(new Vector3(pathTarget.x, currentPos.y, pathTarget.z), currentPos);
			if (d < 3f) {
				// Inside 3 units, speed scales by distance/3 but never below half. At d 2.4 the
				// factor is 0.8, giving 1.2; at d 0.6 the floor gives 0.75.
				velocity *= Mathf.Max(d / 3f, 0.5f);
			}
		}
		return velocity;
	}

	public void moveNPC(Vector3 dir) {
		float deltaTime = Time.deltaTime;
		// A long frame is treated as 0.1 s, so a hitch cannot carry the character far in one step.
		if (deltaTime > 0.1f) {
			deltaTime = 0.1f;
		}
		dir.y = 0f;
		Vector3 pos = transform.position + dir * deltaTime;
		// Inside x -147..-137, z 15..41 the height is set directly: bridgeStart.y +
		// 2·sin((z-15)·7°). That peaks at +2 near z 27.9 and returns to about -0.07 at z 41
		// (182°). The CharacterController is bypassed there.
		if (pos.x >= -147f && pos.x <= -137f && pos.z >= 15f && pos.z <= 41f) {
			// over the bridge arch, as the player's ObjectPathController.move does
			pos.y = bridgeStart.y + Mathf.Sin((pos.z - 15f) * 7f * Mathf.Deg2Rad) * 2f;
			transform.position = pos;
		} else if (cc != null && cc.enabled) {
			cc.Move(dir * deltaTime);
		} else {
			transform.position = pos;
		}

		// give up a walk that has not got anywhere for a while
		if (Vector3.Distance(transform.position, trappedPos) > 1f) {
			trappedPos = transform.position;
			trappedTime = Time.time;
		} else if (Time.time - trappedTime > 5f) {
			trappedTime = Time.time;
			setActionIdle(1f);
		}
	}

	/// <summary>
	/// Turns yaw only, slerping by turnSpeed·deltaTime each frame. It returns the remaining yaw
	/// difference in degrees, or 0 for a zero or vertical direction.
	/// </summary>
	public float RotateTowards(Vector3 dir, float turnSpeed) {
		dir.y = 0f;
		if (dir == Vector3.zero) {
			return 0f;
		}
		Quaternion to = Quaternion.LookRotation(dir);
		Quaternion from = Quaternion.Slerp(transform.rotation, to, turnSpeed * Time.deltaTime);
		Vector3 euler = from.eulerAngles;
		euler.x = 0f;
		euler.z = 0f;
		transform.rotation = Quaternion.Euler(euler);
		return Mathf.Abs(Mathf.DeltaAngle(euler.y, to.eulerAngles.y));
	}

	/// <summary>
	/// Keeps dir's height for the look rotation and doubles the slerp factor; pitch and roll are
	/// zeroed afterwards.
	/// </summary>
	public void RotateTowards2(Vector3 dir, int turnSpeed) {
		Quaternion from = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), turnSpeed * Time.deltaTime * 2f);
		Vector3 euler = from.eulerAngles;
		euler.x = 0f;
		euler.z = 0f;
		transform.rotation = Quaternion.Euler(euler);
	}

	// allowSlowdown: ease in near the end of the path; isInsideSearch: aim at the nearest walkable spot
	// when the target itself is not walkable (a character, a plant, a bench...)
	public bool doSearchPath(bool allowSlowdown = false, bool isInsideSearch = true) {
		slowDownNearTarget = allowSlowdown;
		Vector3 target = pathTarget;
		// The target moves to nearestWalkable only when its own cell is blocked; FindPath also
		// snaps both ends within 3 cells.
		if (isInsideSearch && !pbs.pfc.getWalkable(target)) {
			target = nearestWalkable(target);
		}
		// FindPath returns 1 on success. Any other result sets noPathFound, and CalculateVelocity
		// then aims straight at pathTarget.
		noPathFound = pbs.pfc.FindPath(pathBank, pathLocation, pathLength, transform.position.x, transform.position.z, target.x, target.z) != 1;
		// Each new path restarts the trapped check in moveNPC.
		trappedPos = transform.position;
		trappedTime = Time.time;
		return !noPathFound;
	}

	Vector3 nearestWalkable(Vector3 target) {
		// Tries rings of radius 2, 4, 6 and 8 at eight angles 45° apart, starting at +x and
		// turning toward +z. It returns the first walkable point, or the unchanged target if none
		// of the 32 is walkable.
		for (float r = 2f; r <= 8f; r += 2f) {
			for (int a = 0; a < 8; a++) {
				Vector3 p = target + new Vector3(Mathf.Cos(a * 45f * Mathf.Deg2Rad), 0f, Mathf.Sin(a * 45f * Mathf.Deg2Rad)) * r;
				if (pbs.pfc.getWalkable(p)) {
					return p;
				}
			}
		}
		return target;
	}

	// ---- saving ----

	// writes this NPC at buffer[pos..] (no zero chars, like the other save code) and returns the next position
	public int saveNPC(char[] buffer, int pos) {
		// Values are offset so no char is 0: +1 for fields starting at 0, +2 for those that can be
		// -1, and 2/1 for booleans. For example, taskNPCNo -1 is stored as char 1.
		buffer[pos] = (char)((int)npcGender + 1); pos++;
		buffer[pos] = (char)((int)characterID + 1); pos++;
		buffer[pos] = (char)((int)personality + 1); pos++;
		buffer[pos] = (char)(favourPref + 1); pos++;
		buffer[pos] = (char)(payoutPref + 1); pos++;
		buffer[pos] = (char)(hitPoints + 1); pos++;
		buffer[pos] = (char)(eatenToday + 1); pos++;
		buffer[pos] = (char)(forceFedToday + 1); pos++;
		buffer[pos] = (char)(heartScale + 1); pos++;
		buffer[pos] = (char)(isBestie ? 2 : 1); pos++;
		buffer[pos] = (char)(isAdopted ? 2 : 1); pos++;
		buffer[pos] = (char)(dailyGiftPending ? 2 : 1); pos++;
		buffer[pos] = (char)(favourAskedToday ? 2 : 1); pos++;
		buffer[pos] = (char)(favourAskedTodayComplete ? 2 : 1); pos++;
		buffer[pos] = (char)(favourIsFedEx ? 2 : 1); pos++;
		buffer[pos] = (char)((int)favourType + 1); pos++;
		buffer[pos] = (char)(favourObject + 2); pos++;
		buffer[pos] = (char)((int)taskType + 1); pos++;
		buffer[pos] = (char)(taskObject + 2); pos++;
		buffer[pos] = (char)(taskCol + 2); pos++;
		buffer[pos] = (char)(taskNPCNo + 2); pos++;
		buffer[pos] = (char)(featureRequest + 2); pos++;
		buffer[pos] = (char)(featureRequestMade + 1); pos++;
		buffer[pos] = (char)(spokenToTodayTimes + 1); pos++;
		buffer[pos] = (char)((int)currentChildCommand + 1); pos++;
		// The home plot is stored by number, or -1 when there is no house.
		buffer[pos] = (char)((bp != null ? bp.plotNumber : -1) + 2); pos++;
		// The name is stored as its length + 1, then its characters unchanged.
		buffer[pos] = (char)(characterName.Length + 1); pos++;
		for (int i = 0; i < characterName.Length; i++) {
			buffer[pos] = characterName[i]; pos++;
		}
		pos = cg.saveCG(buffer, pos);
		pos = pbs.saveTime(buffer, lastInteractionTime, pos);
		return pos;
	}

	// reads what saveNPC wrote; an NPC without a body yet gets one first (initNPC, restoring)
	public int loadNPC(char[] buffer, int pos) {
		// Gender is read first because initNPC needs it to build a body before the other fields
		// are loaded into this character.
		npcGender = (gender)(buffer[pos] - 1); pos++;
		if (cg == null) {
			initNPC(npcGender == gender.MALE, false, null, true);
		}
		characterID = (characterType)(buffer[pos] - 1); pos++;
		personality = (personalityType)(buffer[pos] - 1); pos++;
		favourPref = buffer[pos] - 1; pos++;
		payoutPref = buffer[pos] - 1; pos++;
		hitPoints = buffer[pos] - 1; pos++;
		eatenToday = buffer[pos] - 1; pos++;
		forceFedToday = buffer[pos] - 1; pos++;
		heartScale = buffer[pos] - 1; pos++;
		isBestie = buffer[pos] == 2; pos++;
		isAdopted = buffer[pos] == 2; pos++;
		dailyGiftPending = buffer[pos] == 2; pos++;
		favourAskedToday = buffer[pos] == 2; pos++;
		favourAskedTodayComplete = buffer[pos] == 2; pos++;
		favourIsFedEx = buffer[pos] == 2; pos++;
		favourType = (favourTypes)(buffer[pos] - 1); pos++;
		favourObject = buffer[pos] - 2; pos++;
		taskType = (favourTypes)(buffer[pos] - 1); pos++;
		taskObject = buffer[pos] - 2; pos++;
		taskCol = buffer[pos] - 2; pos++;
		taskNPCNo = buffer[pos] - 2; pos++;
		featureRequest = buffer[pos] - 2; pos++;
		featureRequestMade = buffer[pos] - 1; pos++;
		spokenToTodayTimes = buffer[pos] - 1; pos++;
		currentChildCommand = (childCommands)(buffer[pos] - 1); pos++;
		// A stored -1 leaves bp as it was.
		int plot = buffer[pos] - 2; pos++;
		if (plot >= 0) {
			bp = pbs.generatedTown.buildingPlots[plot].GetComponent<BuildingPlotControl>();
		}
		int nameLength = buffer[pos] - 1; pos++;
		characterName = new string(buffer, pos, nameLength);
		pos += nameLength;
		pos = cg.loadCG(buffer, pos);
		// The gender loaded with the body overrides the one read from the first char.
		npcGender = (gender)(int)cg.npcGender;
		// loadTime leaves its result in pbs.retTime, so it must be read straight after the call.
		pos = pbs.loadTime(buffer, pos);
		lastInteractionTime = pbs.retTime;
		return pos;
	}
}
