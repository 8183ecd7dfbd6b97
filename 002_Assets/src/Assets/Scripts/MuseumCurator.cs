/*
 * Runs a museum curator NPC whose progress is kept in PlayerPrefs under "MuseumTalk" (the lobby
 * conversation step) and "MCQP" (the outdoor quest phase). Each call to updateMuseumCurator
 * decides, from the player's location, whether the NPC is hidden, walking an outdoor escort quest,
 * or standing in the museum lobby waiting to be tapped. Quest progress moves only forward through
 * advanceAndSaveQuest, except that phases 6 and 7 reset it to 0. celebrate plays an animation and
 * sets a timer, and the lobby branch of updateMuseumCurator reads that timer to start a follow-up
 * talk. The load and unload pairs swap textures in and out of the first MeshRenderer under each
 * room object.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MuseumCurator : MonoBehaviour
{
	public PlayerBehaviourScript pbs;
	public NPCControl museumCurator;
	public GameObject museumInterior;
	public GameObject bugInterior;
	public GameObject mineralInterior;
	public GameObject plantInterior;
	public GameObject bugDisplayRoom;
	public GameObject mineralDisplayRoom;
	public GameObject plantDisplayRoom;
	/// <summary>
	/// Time.time after which the celebration ends and talk 2 starts; 0 means no celebration is
	/// pending.
	/// </summary>
	float celebrateTime = 0;
	public int talkPhase = 0;
	public int mcQuestPhase = 0;
	/// <summary>
	/// Set in quest phase 2 when the player falls more than 30 units behind; the NPC stays put
	/// until the player is within 10 units.
	/// </summary>
	bool waitForCatchup = false;
	Vector3 insidePos = new Vector3(167.77f, 0f, 209f);
	Vector3 outsidePos = new Vector3(56f, 0f, -52f);
	/// <summary>
	/// Target of the outdoor walk; replaced by a spot near a matching dropped object when one
	/// exists.
	/// </summary>
	Vector3 destPos = new Vector3(4f, 0f, -205f);
	Vector3 sit = new Vector3(-90f, 110f, 0f);
	// Use this for initialization
	void Start()
	{
		museumCurator.cg.GetComponent<Animation>().CrossFade("idlemove");
		// Both progress values are reloaded from storage, so the saved quest and talk state
		// survive a restart.
		talkPhase = PlayerPrefs.GetInt("MuseumTalk");
		mcQuestPhase = PlayerPrefs.GetInt("MCQP");
		museumCurator.gameObject.SetActive(false);
		museumCurator.cg.gameObject.SetActive(false);

	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	/// <summary>
	/// Returns true only when a lobby conversation starts this call; every other path returns
	/// false.
	/// </summary>
	public bool updateMuseumCurator()
	{
		if(pbs.ready == false)
			return false;
		// Re-read each call because the talk phase can change in storage outside this method.
		talkPhase = PlayerPrefs.GetInt("MuseumTalk");
		if(pbs.isInside)
		{
			if(pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY)
			{
				museumCurator.gameObject.SetActive(false);
				museumCurator.cg.gameObject.SetActive(false);
				return false;
			}
		}
		// mcQuestPhase here is the cached field, refreshed only in the outdoor branch, so during
		// an active quest the curator is outdoors and hidden from the lobby.
		if(mcQuestPhase > 0)
		{
			if(pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY)
			{
				museumCurator.gameObject.SetActive(false);
				museumCurator.cg.gameObject.SetActive(false);
				return false;
			}
		}
		if(pbs.isInside == false)
		{
			mcQuestPhase = PlayerPrefs.GetInt("MCQP");
			if(mcQuestPhase == 0)
			{
				museumCurator.gameObject.SetActive(false);
				museumCurator.cg.gameObject.SetActive(false);
				return false;
			}
			if(mcQuestPhase > 0)
			{
				// Activation happens before the fade check, so the NPC appears even while the
				// screen is fading.
				if(museumCurator.cg.gameObject.activeSelf == false && pbs.isInside == false)
				{
					museumCurator.gameObject.SetActive(true);
					museumCurator.cg.gameObject.SetActive(true);
				}
			}
			if(pbs.hudcontrol.fading != 0)
				return false;
			// If several dropped objects have ID 19 and type 4, the last one wins; with none,
			// destPos keeps its previous value.
			for(int i = 0; i < pbs.totalDroppedObjects; i++)
			{
				if(pbs.droppedObjectID[i] == 19 && pbs.droppedObjectTypeID[i] == 4)
				{
					Vector3 t = pbs.droppedObjects[i].transform.position;
					// The target is taken 6 units along -x from the object, then moved to the
					// nearest empty space so the NPC doesn't stand on it.
					t.x -= 6f;
					destPos = pbs.findNearestEmptySpaceForTarget(t, false);
				}
			}
			switch(mcQuestPhase)
			{
			// Phase 1 places the NPC at the entrance, starts the walk, and moves straight to phase
			// 2 on the same call.
			case 1:
				museumCurator.transform.position = outsidePos;
				if(pbs.hudcontrol.fading == 0)
				{
					museumCurator.RotateTowards(new Vector3(0f, 0f, -1f), 50f);
					
					museumCurator.makeNPCWalkTo(destPos);
					advanceAndSaveQuest();
				}
				break;
			// Phase 2 escorts the player: moving more than 30 units away pauses the NPC, coming
			// within 10 resumes the walk, and arriving within 3 units of destPos moves on to phase
			// 3.
			case 2:
				if(waitForCatchup == true)
				{
					museumCurator.RotateTowards(pbs.player.transform.position - museumCurator.transform.position, 5f);
					if(Vector3.Distance(museumCurator.transform.position, pbs.player.transform.position) < 10f)
					{
						museumCurator.makeNPCWalkTo(destPos);
						waitForCatchup = false;
					}
				}else {
					// Example: at distance 35 the NPC goes idle and waits; at 25 it keeps walking.
					if(Vector3.Distance(museumCurator.transform.position, pbs.player.transform.position) > 30f)
					{
						museumCurator.setCurrentAnimation(NPCControl.npcAnimations.IDLE);
						waitForCatchup = true;
						return false;
					}
					museumCurator.updateNPCWalk();
					if(Vector3.
					   	Distance(museumCurator.transform.position, destPos) < 3f)
					{
						advanceAndSaveQuest();
					}
				}
				break;
			// Phase 3 waits for the player to come within 10 units, then makes the curator the
			// player's NPC target and moves on to phase 4.
			case 3:
				museumCurator.updateNPCWalk();
				if(Vector3.Distance(pbs.player.transform.position, museumCurator.transform.position) < 10f)
				{
					museumCurator.setCurrentAnimation(NPCControl.npcAnimations.IDLE);
					pbs.npcTarget = museumCurator.gameObject;
					advanceAndSaveQuest();
				}
				museumCurator.transform.position = destPos;
				break;
			// Phase 4 pins the NPC at destPos facing the player and starts talk 1, unless the
			// quest controller is at phase 11, a speech dialog is open, or another NPC is
			// targeted.
			case 4:
				museumCurator.transform.position = destPos;
				museumCurator.RotateTowards(pbs.player.transform.position - museumCurator.transform.position, 5f);
				// pbs.qc is a separate quest controller; its phase gates this dialog, while this
				// method itself only advances mcQuestPhase.
				if(pbs.qc.questPhase == 11)
					return false;
				if(pbs.speechDialogOn || (pbs.npcTarget != null && pbs.npcTarget != museumCurator.gameObject))
					return false;
				pbs.npcTarget = museumCurator.gameObject;
				pbs.dialogSpeechControl.testDialogNeeded(8f);
				museumCurator.initTalkToPlayer(1);
				break;
			// Phase 5 uses the same talk as phase 4 but runs only when the quest controller is
			// exactly at phase 12.
			case 5:
				museumCurator.transform.position = destPos;
				museumCurator.RotateTowards(pbs.player.transform.position - museumCurator.transform.position, 5f);
				if(pbs.qc.questPhase != 12)
					return false;
				if(pbs.speechDialogOn || (pbs.npcTarget != null && pbs.npcTarget != museumCurator.gameObject))
					return false;
				pbs.npcTarget = museumCurator.gameObject;
				pbs.dialogSpeechControl.testDialogNeeded(8f);
				museumCurator.initTalkToPlayer(1);
				break;
			case 6:
			case 7:
				// The return walk starts only once the NPC is idle, so a walk already in progress
				// isn't restarted on every call.
				if(museumCurator.currentAnimation == NPCControl.npcAnimations.IDLE)
				{
					museumCurator.makeNPCWalkTo(outsidePos);
				}
				museumCurator.updateNPCWalk();
				// Within 3 units of the entrance the quest is reset to 0 and saved, and the next
				// call hides the NPC.
				if(Vector3.Distance(museumCurator.gameObject.transform.position, outsidePos) < 3f)
				{
					Debug.Log("Set mcquest to zero!!");
					mcQuestPhase = 0;
					PlayerPrefs.SetInt("MCQP", mcQuestPhase);
				}
				break;
			}

			return false;
		}else if(pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY)
		{
			museumCurator.gameObject.SetActive(true);
			museumCurator.cg.gameObject.SetActive(true);
			museumCurator.transform.position = insidePos;
			museumCurator.RotateTowards(pbs.player.transform.position - museumCurator.transform.position, 5f);
			// Fires one call after the 1-second celebration expires; resetting celebrateTime to 0
			// makes this happen only once per celebrate call.
			if(celebrateTime > 0 && Time.time > celebrateTime)
			{
				museumCurator.cg.GetComponent<Animation>().CrossFade("idlemove");
				celebrateTime = 0;
				museumCurator.initTalkToPlayer(2);
				Vector3 t = museumCurator.gameObject.transform.position;
				t.x += 8f;
				t.z -= 4f;
				// Point 8 units along +x and 4 units along -z from the curator, used as the
				// player's interior speech position.
				pbs.interiorSpeechTarget = t;
				pbs.npcTarget = museumCurator.gameObject;
				museumCurator.characterName = "Ronald Crutchley";
			}
			// Tapping is ignored while a dialog or UI is open or the player is still entering the
			// building.
			if(pbs.speechDialogOn || pbs.hudcontrol.uiIsActive2() || pbs.playerEntersHousePhase > 0)
				return false;
			pbs.dialogSpeechControl.testDialogNeeded(5f);
			// A tap within 4 units needs the mouse-up event; a talkPhase of 0 starts the first
			// conversation automatically.
			if(((pbs.testTapOnObject(museumCurator.gameObject.transform.position, 4f) != -1f) && (Input.GetMouseButtonUp(0) == true)) || (talkPhase == 0))
			{
				museumCurator.initTalkToPlayer(talkPhase);
				Vector3 t = museumCurator.gameObject.transform.position;
				// The player is sent to stand 4 units along +x of the curator.
				t.x += 4f;
				pbs.makePlayerWalkTo(t, false);
				t = museumCurator.gameObject.transform.position;
				t.x += 8f;
				t.z -= 4f;
				pbs.interiorSpeechTarget = t;
				pbs.npcTarget = museumCurator.gameObject;
				museumCurator.characterName = "Ronald Crutchley";
				Debug.Log("Init Talk To Museum Person");
				// Writes the talk phase back to storage.
				PlayerPrefs.SetInt("MuseumTalk", talkPhase);
				pbs.playMaleOrFemaleHmmm(museumCurator.cg, 3);
				return true;
			}

		}
		return false;
	   }

	/// <summary>
	/// Increments the quest phase and saves it at once, so a restart resumes from the new phase.
	/// </summary>
	public void advanceAndSaveQuest()
	{
		mcQuestPhase++;
		PlayerPrefs.SetInt("MCQP", mcQuestPhase);
	}
	public void initMuseumCurator()
	{
		museumCurator.cg.GetComponent<Animation>().CrossFade("idlemove");
	}
	void LateUpdate()
	{

	}

	public void celebrate()
	{
		// The celebration timer starts here and is read by the lobby branch of
		// updateMuseumCurator, which restores the idle animation and starts talk 2.
		museumCurator.cg.GetComponent<Animation>().CrossFade("Celebrate1");
		celebrateTime = Time.time + 1f;
	}

	public void loadMuseumTextures()
	{
		MeshRenderer[] meshes;
		// Every load and unload method edits only meshes[0], the first MeshRenderer found under
		// the room, and uses fixed material slots.
		meshes = museumInterior.GetComponentsInChildren<MeshRenderer>();
		Debug.Log("Loading meshes length for museum = " + meshes[0].materials.Length);
		
		meshes[0].materials[0].SetTexture("_MainTex", (Texture)Resources.Load("Museum/MuseumInterior1"));
		meshes[0].materials[2].SetTexture("_MainTex", (Texture)Resources.Load("Museum/Signs"));
		meshes[0].materials[3].SetTexture("_MainTex", (Texture)Resources.Load("Museum/MuseumWall"));
		
		meshes = bugInterior.GetComponentsInChildren<MeshRenderer>();

		meshes[0].materials[0].SetTexture("_MainTex",(Texture)Resources.Load("Museum/MuseumInterior1"));

		meshes = plantInterior.GetComponentsInChildren<MeshRenderer>();

		meshes[0].materials[0].SetTexture("_MainTex",(Texture)Resources.Load("Museum/MuseumInterior1"));

		meshes = mineralInterior.GetComponentsInChildren<MeshRenderer>();

		meshes[0].materials[0].SetTexture("_MainTex",(Texture)Resources.Load("Museum/MuseumInterior1"));
		Debug.Log("meshes[0].materials[0] name = " + meshes[0].materials[0].mainTexture.name);

	}

	public void unloadMuseumTextures()
	{
		MeshRenderer[] meshes;
		meshes = museumInterior.GetComponentsInChildren<MeshRenderer>();
		
		// Each texture is read from the material before it is unloaded, so these unloads act on
		// whatever the matching load method assigned.
		Resources.UnloadAsset(meshes[0].materials[0].GetTexture("_MainTex"));
		meshes[0].materials[0].mainTexture = null;
		Resources.UnloadAsset(meshes[0].materials[2].GetTexture("_MainTex"));
		meshes[0].materials[2].mainTexture = null;
		Resources.UnloadAsset(meshes[0].materials[3].GetTexture("_MainTex"));
		meshes[0].materials[3].mainTexture = null;
	}

	public void loadMuseumBugsTextures()
	{
		MeshRenderer[] meshes;
		meshes = bugDisplayRoom.GetComponentsInChildren<MeshRenderer>();
		
		// In the bug room, slots 1 and 2 are used, not 0 and 2 as in the main interior.
		meshes[0].materials[1].SetTexture("_MainTex", (Texture)Resources.Load("Museum/MuseumInterior1"));
		
		meshes[0].materials[2].SetTexture("_MainTex", (Texture)Resources.Load("Museum/MuseumWall"));

	}

	public void unloadMuseumBugsTextures()
	{
		MeshRenderer[] meshes;
		meshes = bugDisplayRoom.GetComponentsInChildren<MeshRenderer>();
		
		Resources.UnloadAsset(meshes[0].materials[1].GetTexture("_MainTex"));
		meshes[0].materials[1].mainTexture = null;
		Resources.UnloadAsset(meshes[0].materials[2].GetTexture("_MainTex"));
		meshes[0].materials[2].mainTexture = null;
	}

	public void loadMuseumPlantsTextures()
	{
		MeshRenderer[] meshes;
		meshes = plantDisplayRoom.GetComponentsInChildren<MeshRenderer>();
		
		// The plant room sets only material slot 3.
		meshes[0].materials[3].SetTexture("_MainTex", (Texture)Resources.Load("Museum/MuseumInterior1"));

	}
	
	public void unloadMuseumPlantsTextures()
	{
		MeshRenderer[] meshes;
		meshes = plantDisplayRoom.GetComponentsInChildren<MeshRenderer>();
		
		Resources.UnloadAsset(meshes[0].materials[3].GetTexture("_MainTex"));
	}

	public void loadMuseumMineralsTextures()
	{
		MeshRenderer[] meshes;
		meshes = mineralDisplayRoom.GetComponentsInChildren<MeshRenderer>();
		
		// In the mineral room the wall texture goes in slot 3, while in the bug room it goes in
		// slot 2.
		meshes[0].materials[1].SetTexture("_MainTex", (Texture)Resources.Load("Museum/MuseumInterior1"));
		
		meshes[0].materials[3].SetTexture("_MainTex", (Texture)Resources.Load("Museum/MuseumWall"));
		
	}
	
	public void unloadMuseumMineralsTextures()
	{
		MeshRenderer[] meshes;
		meshes = mineralDisplayRoom.GetComponentsInChildren<MeshRenderer>();
		
		// The same slots, 1 and 3, are released here as were filled by loadMuseumMineralsTextures.
		Resources.UnloadAsset(meshes[0].materials[1].GetTexture("_MainTex"));
		Resources.UnloadAsset(meshes[0].materials[3].GetTexture("_MainTex"));
	}
}
