/*
 * Runs the bank's two NPCs, a real estate agent and a bank teller. Their talk progress is loaded
 * from PlayerPrefs at start, and they turn to face the player while no dialog or UI is up.
 * testTapOnStoreHolders starts a conversation with whichever NPC is tapped, then advances and
 * saves that NPC's phase.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class BankInteractionControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;

	public NPCControl realEstateAgent;
	public NPCControl bankTeller;

	public int realEstateAgentTalkPhase = 0;
	public int bankTellerTalkPhase = 0;

	void Start()
	{
		// Each phase persists under its own key and is written back in testTapOnStoreHolders after
		// every conversation starts.
		realEstateAgentTalkPhase = PlayerPrefs.GetInt("realEstateTalk");
		bankTellerTalkPhase = PlayerPrefs.GetInt("bankTellerTalk");
	}	

	void Update()
	{
		// Turning pauses while a speech dialog or UI is active.
		if(pbs.speechDialogOn || pbs.hudcontrol.uiIsActive2())
		{
			return;
		}

		realEstateAgent.RotateTowards(pbs.player.transform.position - realEstateAgent.transform.position, 5.0f);
		bankTeller.RotateTowards(pbs.player.transform.position - bankTeller.transform.position, 5.0f);
	}

    //Init the clerks, seat the real estate agent and start idle
    public void initBankClerks()
    {
	    realEstateAgent.cg.GetComponent<Animation>().CrossFade("idlemove");
	    realEstateAgent.cg.initSitDown();
	    bankTeller.cg.GetComponent<Animation>().CrossFade("idlemove");
	}

	//Main test point for NPCs in Bank
	public bool testTapOnStoreHolders()
	{
		// Taps are ignored during dialogs, active UI, or while the player is entering a house.
		if(pbs.speechDialogOn || pbs.hudcontrol.uiIsActive2() || pbs.playerEntersHousePhase > 0)
		{
			return false;
		}

		// The agent reacts only when testTapOnObject does not return -1 on the frame the left
		// mouse button is released.
		if(pbs.testTapOnObject(realEstateAgent.transform.position, 7.0f) != -1 && Input.GetMouseButtonUp(0))
		{
			pbs.playMaleOrFemaleHmmm(realEstateAgent.cg, 0);

			realEstateAgent.initTalkToPlayer(realEstateAgentTalkPhase);

			// The speech target sits 10 units toward -x and 4 toward -z from the agent; the
			// teller's is 4 toward +x instead.
			Vector3 pos = realEstateAgent.gameObject.transform.position;
			pos.x -= 10.0f;
			pos.z -= 4.0f;
			pbs.interiorSpeechTarget = pos;
			
			pbs.npcTarget = realEstateAgent.gameObject;
			realEstateAgent.characterName = "Arthur Biggs";
			
			Debug.Log("Init Talk To Real Estate Agent");
			// initTalkToPlayer gets the phase before it is advanced, so the first talk runs phase
			// 0 and saves 1.
			realEstateAgentTalkPhase++;
			PlayerPrefs.SetInt("realEstateTalk", realEstateAgentTalkPhase);

			pbs.dialogSpeechControl.testDialogNeeded(20);
			pbs.tutorialControl.setTutorialPoint(40);//Talk to real estate agent in Bank

			return true;
		}
		else if(pbs.testTapOnObject(bankTeller.transform.position, 7.0f) != -1 && Input.GetMouseButtonUp(0) &&  bankTeller.currentBehaviour != NPCControl.behaviours.TALKTOPLAYER || bankTellerTalkPhase == 0)
		{
			// Because && binds before ||, this branch also runs with no tap whenever
			// bankTellerTalkPhase is 0; the increment below lets that happen only once per saved
			// progress.
			pbs.playMaleOrFemaleHmmm(bankTeller.cg, 0);
			bankTeller.initTalkToPlayer(bankTellerTalkPhase);

			Vector3 pos = bankTeller.gameObject.transform.position;
			pos.x += 4.0f;
			pos.z -= 4.0f;
			pbs.interiorSpeechTarget = pos;

			pbs.npcTarget = bankTeller.gameObject;
			bankTeller.characterName = "Flora Krupps";

			Debug.Log("Init Talk To Bank Teller");
			bankTellerTalkPhase++;
			PlayerPrefs.SetInt("bankTellerTalk", bankTellerTalkPhase);

			pbs.dialogSpeechControl.testDialogNeeded(20);

			return true;
		}

		return false;
	}
}
