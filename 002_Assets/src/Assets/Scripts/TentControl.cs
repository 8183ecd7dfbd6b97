/*
 * Runs the trader's tent. initTentTrader shows one of allCharacters, seats it at a fixed spot and
 * toggles the props used only by trader 0. Unless townFeatureUI.loadTraveller returns true, it
 * also sets up that trader's store and saves it. Update starts a conversation with the shown
 * character when it is tapped, or at once while talkPhase is 0, and stores the phase under
 * "tentTalk". currentTrader indexes both allCharacters and traderNames, so it must be set through
 * setCurrentTrader before initTentTrader runs.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class TentControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	public NPCControl tentCharacter;
	public int talkPhase;
	string[] traderNames={"Madame Vaduva","Reginald Foster","Wilburt Moss","Cuthbert Gibbs"};
	public int currentTrader;
	public NPCControl[] allCharacters;
	
	public Color[] tentColors={new Color(220/255f,148/255f,225/255f), 
		new Color(255/255f, 95/255f, 95/255f), 
		new Color(255/255f,186/255f,12/255f),
		new Color(12/255f, 148/255f,255/255f)
	};
	
	public GameObject crystalBall;
	public GameObject pillows;
	public Texture[] sails;
	public GameObject sail;
	public int fortuneTellerObject;
		
	// Use this for initialization
	void Start () {
		talkPhase=PlayerPrefs.GetInt("tentTalk");
	}
	
	// Update is called once per frame
	void Update () {	
		if(pbs.speechDialogOn)return;
		if(pbs.hudcontrol.fading!=0)return;
		
		pbs.dialogSpeechControl.testDialogNeeded(20);
		
		// && binds tighter than ||, so talkPhase==0 alone starts the talk, skipping the tap,
		// mouse-release and HUD checks.
		if(pbs.testTapOnObject(tentCharacter.transform.position, 5)!=-1 && Input.GetMouseButtonUp(0) && !pbs.hudcontrol.hudIsActive && !pbs.hudcontrol.uiIsActive2()|| talkPhase==0){
			tentCharacter.initTalkToPlayer(talkPhase);
			pbs.interiorSpeechTarget=tentCharacter.gameObject.transform.position;
			pbs.npcTarget=tentCharacter.gameObject;
			tentCharacter.characterName=traderNames[currentTrader];
			Debug.Log("Init Talk To Tent Person ");
			
			// Phase 0 becomes 1 after its first use, so the automatic start fires only once.
			// initTentTrader resets the saved value to 0, and Start or setCurrentTrader reads it
			// back.
			if(talkPhase==0){
				talkPhase=1;
			}
			PlayerPrefs.SetInt("tentTalk",talkPhase);
			
			pbs.playMaleOrFemaleHmmm(tentCharacter.cg, 4);
		
		}
		
	}
	public void setCurrentTrader(int trader){
		currentTrader=trader;
		talkPhase=PlayerPrefs.GetInt("tentTalk");
	}
	public void initTentTrader(){
		
		switch(currentTrader){
		case 0:
			crystalBall.SetActive(true);
			pillows.SetActive(true);
			break;
		default:
			crystalBall.SetActive(false);
			pillows.SetActive(false);
			break;
		}
		for(int i=0;i<allCharacters.Length;i++){
			allCharacters[i].gameObject.SetActive(false);
			allCharacters[i].cg.gameObject.SetActive(false);
		}
		tentCharacter=allCharacters[currentTrader];
		tentCharacter.gameObject.SetActive(true);
		tentCharacter.cg.gameObject.SetActive(true);
		tentCharacter.cg.GetComponent<Animation>().CrossFade("idlemove");
		tentCharacter.cg.initSitDown();
		
		
		Vector3 tentPos=new Vector3(182.4f,0,213);
		tentCharacter.transform.position=tentPos;
		
		// A true result ends setup here, skipping the store setup, the "tentTalk" reset, the
		// mineral spawn and saveTraveller.
		if(pbs.townFeatureUI.loadTraveller())return;
		if(currentTrader==1)pbs.townFeatureUI.initArtistStore();
		if(currentTrader==2)pbs.townFeatureUI.initBotanistStore();
		if(currentTrader==3)pbs.townFeatureUI.initMarketStore();
		
		PlayerPrefs.SetInt("tentTalk",0);
		if(currentTrader==0){
			// Trader 0 places a random mineral at a fixed point and keeps its id in
			// fortuneTellerObject.
			fortuneTellerObject=pbs.mineralControl.getRandomMineral();
			pbs.mineralControl.spawnMineralInRock(fortuneTellerObject,new Vector3(42,0,-75));
		}
		
		
		pbs.townFeatureUI.saveTraveller();
		
	}
		
}
