/*
 * Runs a saved quest state machine keyed by questNumber and questPhase. Update polls
 * testQuestAdvance each frame once pbs.ready is set, and it advances phases when inventory, timer,
 * day/night, tree or capital-project conditions are met. testHits, questTalkEnded, fiveOClockReset
 * and buildQuestDialog are the entry points for world hits, finished talks, a timed reset and
 * quest dialogs. Most phase changes go through advanceAndSaveQuest, which increments questPhase
 * and writes all four quest fields to PlayerPrefs. setUpNextQuest reloads those fields before it
 * places the boxes or the kite, and several branches also push the museum curator's own quest
 * counter.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class QuestControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;
	public GameObject boxes;
	public GameObject kite;
	public Texture[] questItems;
	public ParticleSystem debris;

	/// <summary>
	/// questNumber picks the quest and questPhase the step within it; saveQuest persists both and
	/// loadQuest restores them.
	/// </summary>
	public int questNumber  = 0;
	public int questPhase   = 0;
	/// <summary>
	/// Deadline in pbs.systemTime units, set by buildQuestDialog; the timed phases of quest 1
	/// advance once systemTime passes it, and a value of 0 disables that check.
	/// </summary>
	public long questTime    = 0;
	public int questObject  = 0;
	public bool questTalk   = false;
	/// <summary>
	/// Rest position of the kite above its tree, recorded by findKiteTree; the per-frame kite
	/// offset is measured from here.
	/// </summary>
	Vector3 kiteStartPos;
	Vector3 boxesPos = new Vector3(220, 0, -160);

	/// <summary>
	/// Index into pbs.treeControl.trees of the tree holding the kite, or -1 until findKiteTree
	/// finds a match.
	/// </summary>
	int    kiteTree = -1;
	/// <summary>
	/// Candidate kite tree positions, tried in this order; only x and z are compared, and the first
	/// entry is also the drop point when no candidate tree exists.
	/// </summary>
	Vector3[] kiteTrees = {
	new Vector3(-86 , 0, 54),
	new Vector3(-48 , 0, 50),
	new Vector3( 64 , 0, 14),
	new Vector3( 204, 0, 20),
	new Vector3(-202, 0, 14) };

	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!pbs.ready) return;
		testQuestAdvance();
	}
	
	public Texture getQuestItemTexture(int item) {
		return questItems[item];
	}

	/// <summary>
	/// Reads the saved state over the in-memory fields first, so any unsaved changes to the quest
	/// fields are replaced before the scene objects are placed.
	/// </summary>
	public void setUpNextQuest() {

		// Load the next quest
		loadQuest();
		Debug.Log ("Set next Quest = "+questNumber+"  "+questPhase);

		switch (questNumber) {
			// First Quest
			case 0:
			switch (questPhase)
			{
			case 0:
				boxes.SetActive(true);
				// Only quest 0 phase 0 shows the boxes, at the fixed boxesPos.
				boxes.transform.position = boxesPos;
				break;
			}
			break;

			// Second Quest
			case 1:
			switch (questPhase)
			{
			case 0:
				findKiteTree();
				break;
			}
			break;

		}
	}
	
	/// <summary>
	/// Only quest 0 phase 0 reacts: a hit within 6 units of the boxes breaks them, drops item (19,
	/// 0) at their position, plays the debris and sound, and moves on to phase 1.
	/// </summary>
	public void testHits(Vector3 hitPoint) {
		switch (questNumber) {
		// First Quest
		case 0:
			switch (questPhase)
			{
				// Open Box
				case 0:
					if (Vector3.Distance(boxes.transform.position, hitPoint) < 6) {
					
						pbs.dropObjectFromGrass(19, 0, false, boxes.transform.position);
						debris.transform.position = boxes.transform.position;
						debris.Emit(30);
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_TOOL_BREAK);
						boxes.SetActive(false);
						pbs.hudcontrol.showMessage("You found the "+pbs.hudcontrol.getObjectStringID(19,0)+"!", 4.0f, true);
					
						// Phase 1 is then polled by testQuestAdvance, which waits for quest object
						// 0 to be in the player's inventory.
						advanceAndSaveQuest();
						
					}
				break;
			}
			break;
		}
	}
	
	public void loadQuest() {
		// The PreviewLabs PlayerPrefs alias is used here, not UnityEngine.PlayerPrefs.
		questNumber    = PlayerPrefs.GetInt("QuestNumber");
		questPhase     = PlayerPrefs.GetInt("QuestPhase");
		questObject    = PlayerPrefs.GetInt("QuestObject");
		questTime      = PlayerPrefs.GetLong("QuestTime");
	}

	public void advanceAndSaveQuest() {
		questPhase++;
		saveQuest();
		Debug.Log ("Advance quest..." + questPhase);
	}
	
	void saveQuest() {
		Debug.Log("Save Quest "+questNumber+"  "+questPhase);
		PlayerPrefs.SetInt("QuestNumber" , questNumber);
		PlayerPrefs.SetInt("QuestPhase" , questPhase);
		PlayerPrefs.SetInt("QuestObject" , questObject);
		PlayerPrefs.SetLong("QuestTime" , questTime);
	}
	
	/// <summary>
	/// Only the number and phase are zeroed; questObject and questTime are saved with whatever
	/// values they hold.
	/// </summary>
	public void resetQuest() {
		Debug.Log("Reset Quest");
		questNumber    = 0;
		questPhase     = 0;
		saveQuest();
	}
	
	/// <summary>
	/// Polled every frame, so each case must either keep its condition false after advancing or
	/// move to a phase whose condition differs.
	/// </summary>
	void testQuestAdvance() {
		switch (questNumber) {
			// First Quest
			case 0:
				switch (questPhase)
				{
					// Collect Quest Objects Ex Butterfly
					case 1:
						if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 0))
						{
							advanceAndSaveQuest();
						}
					break;

					case 2:
						if(pbs.museumCurator.museumCurator.favourAskedTodayComplete)
						{
							advanceAndSaveQuest();
											
							//getthehammer
							Vector3 v = pbs.findNearestEmptySpaceForDrop(new Vector3(-150, 0, -20), false);
							// The drop position is halved into grid coordinates, for example v =
							// (-150, 0, -20) gives (-75, -10).
							pbs.restoreDroppedObject(19, 1, (int)(v.x / 2), (int)(v.z / 2), true, 0, 0, 99, 0);
						}
					break;
					// Collect the Hammer
					case 3:
						if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 1))
						{
							questObject = 2;
							advanceAndSaveQuest();

							//re-enable the museum curator sending you off on another mission
							pbs.museumCurator.museumCurator.favourAskedTodayComplete = false;
						}
					break;

					case 4:
						if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 2))
						{
							questObject = 2;
							advanceAndSaveQuest();
						}
					break;

					case 5:
						if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.PLANT, 29))
						{
							questObject = 2;
							advanceAndSaveQuest();
							// Three advances take phase 5 straight to 8, skipping phases 6 and 7.
							advanceAndSaveQuest();
							advanceAndSaveQuest();
						}
					break;

					case 9:
						// Phase 9 has no condition, so on the first frame it is reached it drops
						// item (19, 4) and moves to phase 10.
						questObject = 2;

						Vector3 dropPos = pbs.findNearestEmptySpaceForDrop(new Vector3(10, 0, -206), false);
						pbs.restoreDroppedObject(19, 4, (int)(dropPos.x / 2), (int)(dropPos.z / 2), true, 0, 0, 99, 0);

						advanceAndSaveQuest();

					break;

					case 10:

					// Phase 10 falls into this check; forcing the phase to 11 before advancing
					// makes both 10 and 11 land on phase 12.
					case 11:
						if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 4) && !pbs.shovelInUse)
						{
							questObject = 2;
							questPhase = 11;
							advanceAndSaveQuest();
						}
						break;
				}
			break;

			case 1:
				switch (questPhase)
				{
				// Hit Tree
				case 0:
					// Find tree
					if (kiteTree < 0) {
						findKiteTree();
					}

					// No kite tree exists - must have fallen already
					if (kiteTree < 0) {
						// Fallback: the item is dropped at the first candidate position, and two
						// advances skip the falling-kite phase 1, landing on phase 2.
						Vector3 tv = kiteTrees[0];					
						pbs.dropObjectFromPosition(19, 6, false, tv);
						kite.SetActive(false);
						advanceAndSaveQuest();
						advanceAndSaveQuest();
					} else {
						// Goto next part when the tree starts falling
						if (pbs.getTreeFalling(kiteTree)) {
							advanceAndSaveQuest();
						}

						// Move kite
						Quaternion tol = pbs.treeControl.trees[kiteTree].transform.rotation;
						Vector3 toV = tol.eulerAngles;
						Vector3 nt = kiteStartPos;
						// As the tree tilts, the kite slides from its start, for example a 30
						// degree x rotation gives sin(30°) × 15 = 7.5 units towards -x.
						nt.x -= Mathf.Sin(toV.x * Mathf.Deg2Rad) * 15;
						nt.z -= Mathf.Sin(toV.z * Mathf.Deg2Rad) * 15;
						kite.transform.position = nt;
					}

					break;

				// Drop Kite
				case 1:
					Vector3 k = kite.transform.position;
					// The kite sinks 10 units per second until it is at or below 1.5, then it
					// becomes a dropped item 4 units along z from the player.
					if (k.y > 1.5f) {
						k.y = k.y - Time.deltaTime * 10;
					} else {
						Vector3 tv = pbs.player.transform.position;
						tv.z += 4.0f;
						pbs.dropObjectFromPosition(19, 6, false, tv);
						kite.SetActive(false);
						advanceAndSaveQuest();
						// This break leaves the switch before the position write below, so the
						// hidden kite is not moved again.
						break;
					}
					kite.transform.position = k;

				break;

				
				// Talk to handyman
				case 5:
					if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 8))
					{
						questObject = 2;
						advanceAndSaveQuest();
					}
					break;

				case 7:
					// Goto next object given time passed
					if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS,8))
					{
						pbs.hudcontrol.removeObjectID(HUDControl.UIObjectID.QUEST_OBJECTS, 8);
					}

					// The questTime > 0 guard stops a zero or unset deadline from counting as
					// passed.
					if( pbs.systemTime > questTime && questTime > 0)
					{
						pbs.qc.advanceAndSaveQuest();
					}
					break;

				case 9:
					// Goto next part
					if( pbs.systemTime > questTime && questTime > 0)
					{
						pbs.qc.advanceAndSaveQuest();
					}
					break;

				// Find some Temple keys
				case 11:
					if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 9))
					{
						advanceAndSaveQuest();
					}
				break;
				// We have the keys - add to player
				case 12:
					// Advances once the keys are no longer held, meaning they have left the
					// player's inventory.
					if(!pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 9))
					{
						advanceAndSaveQuest();
					}
				break;

				// Find the sacrifice item
				case 13:

					if( pbs.isNight() && pbs.cpc.capitalProjectIsComplete(CapitalProjectsControl.capitalProjects.REPAIR_STONE_CIRCLE) )
					{
						// night time and capital project is complete
						pbs.restoreDroppedObject(19, 10, 16, 90, true, 0, 0, 99, 0);
						advanceAndSaveQuest();
					}
					break;
				// Both checks can fire in the same frame. If it is day, the item is removed and
				// the phase is forced to 12 and advanced to 13, which waits for night again.
				case 14:
					if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 10))
					{
						advanceAndSaveQuest();
					}

					// if it is back to day after doing a quest then ship
					if( pbs.isDay())
					{
						pbs.removeDroppedObject(19, 10);
						questPhase = 12;
						advanceAndSaveQuest();
					}

					break;
				// Give the item to museum curator
				case 15:
					if(!pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 10))
					{
						// This switches to quest 2 without resetting questPhase, so the quest is
						// saved as quest 2 with phase 16.
						questNumber = 2;
						advanceAndSaveQuest();
					}

					break;
				}
				break;
		}
	}

	/// <summary>
	/// Called when a quest conversation ends. Branches whose item is still held do nothing, so the
	/// check repeats on the next talk.
	/// </summary>
	public void questTalkEnded() {
	switch (questNumber) {
			// First Quest
			case 0:
				switch (questPhase)
				{
				// Collect Quest Objects Ex Butterfly
				//Return to museum curator
					case 8:
						if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.PLANT, 29))
						{

						}
						else
						{
							// Sets the player's house phase and advances both the curator's
							// counter and pbs.qc's quest.
							pbs.playerEntersHousePhase = 15;
							pbs.museumCurator.advanceAndSaveQuest();
							pbs.qc.advanceAndSaveQuest();
						}
								break;

					case 10:
						advanceAndSaveQuest();
						pbs.museumCurator.advanceAndSaveQuest();
					break;

					case 12:

						if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 4))
						{															
						}
						else
						{
							//Start Handyman QUest...
							questNumber = 1;
							questPhase  = 0;
							
	
						// The curator's phase is set to 6 and then advanced, leaving its counter
						// one step on from 6.
						pbs.museumCurator.mcQuestPhase = 6;
						pbs.museumCurator.advanceAndSaveQuest();


							saveQuest();

						}
					break;
				}
				break;
				
				case 1:
					switch (questPhase)
					{
						case 2:
							if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 6))
							{															
							}
							else
							{
								pbs.qc.advanceAndSaveQuest();
							}						
						break;

						case 3:
							if(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 7))
							{															
							}
							else
							{
								pbs.qc.advanceAndSaveQuest();
							}						
						break;
					}


					break;

		}
	}

	/// <summary>
	/// Shows the kite, then tries each candidate position against every non-null tree. The first
	/// tree whose x and z exactly equal a candidate becomes kiteTree, and the kite is placed 12
	/// units up and 3 units back in z from it. With no match kiteTree keeps its old value.
	/// </summary>
	void findKiteTree() {
		kite.SetActive(true);
		for (int tn = 0; tn < kiteTrees.Length; tn++)
		{
			for (int n = 0; n < pbs.treeControl.totalTrees; n++) {
				// Check this is a real tree
				if (pbs.treeControl.trees[n] != null) {
					// Exact float equality, so a tree only matches if it sits precisely on the
					// candidate coordinates.
					if (pbs.treeControl.trees[n].transform.position.x == kiteTrees[tn].x) {
						if (pbs.treeControl.trees[n].transform.position.z == kiteTrees[tn].z) {
							kiteTree = n;
							Vector3 v = pbs.treeControl.trees[n].transform.position;
					        v.y = 12;
							v.z -= 3;
							kite.transform.position = v;
							kiteStartPos = v;
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only quest 1 phase 4 reacts, moving it to phase 5, which waits for quest object 8.
	/// </summary>
	public void fiveOClockReset() {
		if (questNumber == 1 && questPhase == 4) {
			advanceAndSaveQuest();
		}
	}
	
	/// <summary>
	/// Builds NPC dialog for quest dialog qd (1 to 3) and, where the dialog completes a step, sets
	/// a deadline and advances the phase.
	/// </summary>
	public void buildQuestDialog(int qd) {
		int cp = 0;
		switch (qd) {
			case 1:
				pbs.dialogControl.initDialog();
				pbs.dialogSpeechControl.resetPlayerDialog();
				pbs.dialogSpeechControl.setActionPending(pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC);
				string firstReply = "Yes of course. ";
				pbs.dialogControl.splitStringMaxLines(firstReply, 3);
				pbs.dialogControl.splitStringMaxLines(pbs.dialogControl.dt.getQuestString(12)+pbs.dialogControl.SWITCH_DIALOG_TO_PLAYER, 3);
				// cp is the player's dialog line position; each splitPlayerStringMaxLines call
				// returns the next position, which is passed back in on the following call.
				cp = 1;
				cp = pbs.dialogControl.splitPlayerStringMaxLines(pbs.dialogControl.dt.getQuestString(13)+pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC, 3, cp);
				string fiveAfterDisconnect = pbs.dialogControl.dt.getQuestString(14);
				// The "*" placeholder in the quest string becomes "Mr." when npcGender is 0 and
				// "Ms." otherwise.
				if ((int) pbs.playerOPC.cg.npcGender == 0) {
					fiveAfterDisconnect = fiveAfterDisconnect.Replace("*", "Mr.");
				} else {
					fiveAfterDisconnect = fiveAfterDisconnect.Replace("*", "Ms.");
				}
				pbs.dialogControl.splitStringMaxLines(fiveAfterDisconnect +pbs.dialogControl.END_SPEECH_DIALOG,3);
				// The deadline is 7200 systemTime units ahead, which the timed phases in
				// testQuestAdvance compare against; case 2 below uses 172800.
				questTime = pbs.systemTime + 7200;
				advanceAndSaveQuest();
			break;
			
			// Timed Out
			case 2:
				pbs.dialogControl.initDialog();
				pbs.dialogSpeechControl.resetPlayerDialog();
				cp = pbs.dialogControl.splitPlayerStringMaxLines(pbs.dialogControl.getPlayerSalutation()+pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC,3 , cp);
				pbs.dialogControl.splitStringMaxLines(pbs.dialogControl.dt.getQuestString(15)+pbs.dialogControl.SWITCH_DIALOG_TO_PLAYER, 3);
				cp = pbs.dialogControl.splitPlayerStringMaxLines(pbs.dialogControl.dt.getQuestString(16)+pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC, 3, cp);
				pbs.dialogControl.splitStringMaxLines(pbs.dialogControl.dt.getQuestString(17)+pbs.dialogControl.SWITCH_DIALOG_TO_PLAYER, 3);
				cp = pbs.dialogControl.splitPlayerStringMaxLines(pbs.dialogControl.dt.getQuestString(18)+pbs.dialogControl.END_SPEECH_DIALOG, 3, cp);
				questTime = pbs.systemTime + 172800;
				advanceAndSaveQuest();
			break;
			
			// New part has arrived 
			case 3:
				// Before phase 10 only the NPC's alternative line is set, with no phase change.
				if (questPhase < 10) {
					pbs.dialogControl.otherDialog[0] = pbs.dialogControl.dt.getQuestString(19);
				} else {
					// Returns without advancing, so the part is offered again in a later
					// conversation once the pockets have room.
					if (questPhase == 10 && pbs.hudcontrol.arePocketsFull()) {
						pbs.dialogControl.initDialog();
						pbs.dialogControl.splitStringMaxLines("Oh! The part has arrived but I see your pockets are full so I can't give it to you! Please remove something from your pockets first.", 3);
						pbs.dialogControl.splitStringMaxLines(pbs.dialogControl.getNPCParting(pbs.npcTarget.GetComponent<NPCControl>()), 3);
						return;
					}
					
					pbs.dialogControl.initDialog();
					pbs.dialogControl.splitStringMaxLines(pbs.dialogControl.dt.getQuestString(20)+pbs.dialogControl.HAND_OVER_QUEST_OBJECT_TO_PLAYER,3);
					// Sets questObject to 9 for the hand-over before the phase advance saves it.
					pbs.qc.questObject = 9;
					pbs.dialogControl.splitStringMaxLines(pbs.dialogControl.getNPCParting(pbs.npcTarget.GetComponent<NPCControl>()), 3);
					advanceAndSaveQuest();
				}
				break;
		}
		
	}
}
