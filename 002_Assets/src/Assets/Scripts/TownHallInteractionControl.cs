/*
 * Runs the town hall interior. Once the player is ready, each frame turns the NPC to face the
 * player. doTownHallInteraction then tests several triggers in a fixed order and starts the first
 * that applies: a tap on the NPC, lumber delivery, a daily task, the seed handover, or a tap on
 * the picture canvas. The talk phase is read from PreviewLabs.PlayerPrefs at Start and passed to
 * the NPC's initTalkToPlayer. initMrsMottershead must run before the canvas shows a portrait.
 */
using UnityEngine;
public class TownHallInteractionControl : MonoBehaviour {

	public PlayerBehaviourScript pbs;
	public NPCControl mrsMottershead;
	public int mrsMottersheadTalkPhase;
	public GameObject pictureCanvas;

	private float timeBeforeFirstInteraction;

	// Use this for initialization
	void Start () {
		// When this phase is 0, doTownHallInteraction starts the conversation without waiting for
		// a tap.
		mrsMottersheadTalkPhase = PreviewLabs.PlayerPrefs.GetInt("mrsMottersheadTalkPhase");
	}
	
	// Update is called once per frame
	void Update () {

		if(!pbs.ready){
			return;
		}

		// The NPC turns before the dialog and UI check below, so it keeps facing the player while
		// a dialog is open.
		mrsMottershead.RotateTowards((pbs.player.transform.position-mrsMottershead.transform.position), 5);

		if(pbs.speechDialogOn || pbs.hudcontrol.uiIsActive2()){
			return;
		}


	}

	/// <summary>
	/// Returns true when it started an interaction, false otherwise. Branches are tested in order,
	/// so a tap on the NPC wins over lumber delivery, daily tasks and the seed handover.
	/// </summary>
	public bool doTownHallInteraction(){
		pbs.dialogSpeechControl.testDialogNeeded(8.0f);

		// && binds tighter than ||, so this reads as (a tap within 3 units of the NPC on mouse-up)
		// or (talk phase 0).
		if(pbs.testTapOnObject(mrsMottershead.transform.position, 3) != -1 && Input.GetMouseButtonUp(0) || mrsMottersheadTalkPhase == 0){
			mrsMottershead.dialogPending = false;
			mrsMottershead.initTalkToPlayer(mrsMottersheadTalkPhase);
			Vector3 spTarget = mrsMottershead.gameObject.transform.position;
			// Places the speech target 4 units toward -x and -z from the NPC.
			spTarget.x -= 4;
			spTarget.z -= 4;
			pbs.interiorSpeechTarget = spTarget;
			pbs.npcTarget = mrsMottershead.gameObject;
			mrsMottershead.characterName = "Mrs. Mottershead";
			pbs.playMaleOrFemaleHmmm(mrsMottershead.cg,1);
			return true;

		}else if(pbs.hudcontrol.getTotalLumber() >= pbs.tutorialControl.getTotalLumberNeeded()){
			PreviewLabs.PlayerPrefs.SetBool("LumberDelivered", true);
			mrsMottershead.initTalkToPlayer(mrsMottersheadTalkPhase);
			pbs.npcTarget = mrsMottershead.gameObject;
			for(int i = 0;i < pbs.tutorialControl.getTotalLumberNeeded(); i++){
				pbs.hudcontrol.consumeTool(HUDControl.UIObjectID.QUEST_OBJECTS,5,true);
			}
			return true;
		}

		if((pbs.dailySalaryDue || pbs.dailyEventPending) && pbs.dailyTaskAvailable){
			Debug.Log("pbs.dailySalaryDue = "+pbs.dailySalaryDue);
			mrsMottershead.dialogPending = false;
			mrsMottershead.initTalkToPlayer(mrsMottersheadTalkPhase);
			Vector3 spTarget = mrsMottershead.gameObject.transform.position;
			spTarget.x -= 4;
			spTarget.z -= 4;
			pbs.interiorSpeechTarget = spTarget;
			pbs.npcTarget = mrsMottershead.gameObject;
			mrsMottershead.characterName = "Mrs. Mottershead";
			pbs.playMaleOrFemaleHmmm(mrsMottershead.cg,1);
			return true;
		}

		// Clears existing bubbles first, and always uses talk phase 1 here instead of the stored
		// phase.
		if(pbs.qc.questNumber == 0 && pbs.qc.questPhase == 6 && !pbs.speechDialogOn){
			Debug.Log("Init seed handover");
			pbs.dialogSpeechControl.destroySpeechBubbles();
			mrsMottershead.initTalkToPlayer(1);
			pbs.npcTarget = mrsMottershead.gameObject;
			return true;
		}


		else if(pbs.testTapOnObject(pictureCanvas.transform.position, 3) != -1 && Input.GetMouseButtonUp(0)){
			pbs.hudcontrol.menuActivated = 12;
			return true;
		}

		return false;
	}

	/// <summary>
	/// initPictureCanvases runs before previousMayors is read. The last portrait, at
	/// totalPortraits-1, goes on the canvas, so at least one portrait must exist. sharedMaterial
	/// changes every renderer that uses this material.
	/// </summary>
	public void initMrsMottershead(){
		mrsMottershead.cg.GetComponent<Animation>().CrossFade("idlemove");
		timeBeforeFirstInteraction = Time.time+2;
		pbs.portraitGrabber.initPictureCanvases();
		pictureCanvas.GetComponent<Renderer>().sharedMaterial.mainTexture = pbs.portraitGrabber.previousMayors[pbs.portraitGrabber.totalPortraits-1];
	}
}
