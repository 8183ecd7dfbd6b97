/*
 * Runs a daily lottery from updateTownEvents, which returns early while any UI, fade, zoom,
 * dialog, house entry or tutorial is active. While the saved "Lottery" flag is set, it combines
 * the HUD hour with the device clock's minutes and seconds. From 18:55 it announces the event and
 * sends NPCs to the square. At 19:00:14 or later within that minute it draws a winner. Later, or
 * before 5 in the morning, it cancels the event. At other times it repeats a reminder every 3600
 * systemTime units. showLotteryWinner draws from the NPCs, plus the player if a ticket is held.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class TownEventsControl : MonoBehaviour {
	public const int LOTTERY=0;
	public PlayerBehaviourScript pbs;
	public bool lotteryPending;
	public bool forceShowLotteryWinner;
	
	
	private long lotteryLastReminder;
	
	Vector3[] townSquareGatheringPositions={ new Vector3(-3,0,-94),
		new Vector3(6,0,-90),
		new Vector3(-7,0,-98),
		new Vector3(9,0,-93),
		new Vector3(-14,0,-95),
		new Vector3(-17,0,-87),
		new Vector3(2,0,-97),
		new Vector3(14,0,-86),
		new Vector3(12,0,-95),
		new Vector3(18,0,-86),
		new Vector3(6,0,-95),
	};
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void updateTownEvents(){
		
		if(pbs.hudcontrol.uiIsActive2())return;
		if(pbs.hudcontrol.fading!=0)return;
		if(pbs.zoomCamera)return;
		if(pbs.speechDialogOn)return;
		if(pbs.playerEntersHousePhase>0)return;
		if(pbs.mrsMottershead.tutorialOn)return;//don't activate event if the player is in tutorial
		
		
		bool lotteryActive=PlayerPrefs.GetBool("Lottery");
	
		if(forceShowLotteryWinner){
			showLotteryWinner(true);
			forceShowLotteryWinner=false;
		}else if(lotteryActive){
		//lottery is pending, handle all the checking here:
			if(pbs.hudcontrol.timeofdayhours==19 && System.DateTime.Now.Minute>=1 || pbs.hudcontrol.timeofdayhours>19 || System.DateTime.Now.Hour<5){
				Debug.Log("Missed Lottery!!");
				PlayerPrefs.SetBool("Lottery",false);
				lotteryPending=false;
				for(int i=0;i< pbs.totalNPCs;i++){
					if(pbs.otherCharacters[i]!=null){
						pbs.otherCharacters[i].GetComponent<NPCControl>().repositionNPC();
						// This runs once for each non-null NPC, not once per cancellation.
						pbs.mrsMottershead.terminateTownEvent();
					}
				}
				showLotteryWinner(false);
			}else if(pbs.hudcontrol.timeofdayhours==19 && System.DateTime.Now.Minute==0 && System.DateTime.Now.Second>=14){
				showLotteryWinner(false);
			}else if(pbs.hudcontrol.timeofdayhours==18 && System.DateTime.Now.Minute>=55 && System.DateTime.Now.Minute<=59 && !lotteryPending){
				//start lottery
				lotteryLastReminder=pbs.systemTime+3600;
				
				// Weekends use panel 38 instead of 29, as the reminders below use 37 instead of
				// 28.
				if(System.DateTime.Now.DayOfWeek==System.DayOfWeek.Saturday || System.DateTime.Now.DayOfWeek==System.DayOfWeek.Sunday){
					pbs.hudcontrol.activateTutorialPanel(38,null);
				}else{
					pbs.hudcontrol.activateTutorialPanel(29,null);
				}
				pbs.mrsMottershead.setTownEventStart();
				lotteryPending=true;
				for(int i=0;i< pbs.totalNPCs;i++){
					//notify all the characters to gather in the town square:
					pbs.otherCharacters[i].GetComponent<NPCControl>().gotoTownSquare(townSquareGatheringPositions[i+1]);
					
				}
				
			}else if(pbs.systemTime>lotteryLastReminder){
				lotteryLastReminder=pbs.systemTime+3600;
				if(System.DateTime.Now.DayOfWeek==System.DayOfWeek.Saturday || System.DateTime.Now.DayOfWeek==System.DayOfWeek.Sunday){
					pbs.hudcontrol.activateTutorialPanel(37,null);
				}else{
					pbs.hudcontrol.activateTutorialPanel(28,null);
				}
				
			}
		}
		
		
		
	}
		
	/// <summary>
	/// noReset true keeps "Lottery" and lotteryPending set; the forced display passes it.
	/// </summary>
	public void showLotteryWinner(bool noReset){
		int lotteryPlays=0;
		string lotteryWinner=string.Empty;
		if(!noReset){
			PlayerPrefs.SetBool("Lottery",false);
			lotteryPending=false;
		}
		
		lotteryPlays=PlayerPrefs.GetInt("LotteryPlayed");
		if(PlayerPrefs.GetBool("HASLOTTERYTICKET")){
			lotteryPlays++;
			PlayerPrefs.SetInt("LotteryPlayed",lotteryPlays);
		}
		
		
		// With a ticket the draw range has one extra slot for the player. For example, with 5
		// NPCs, rand is 6, and a truncated result of 5 makes the player the winner.
		int rand=pbs.totalNPCs+1;
		if(!PlayerPrefs.GetBool("HASLOTTERYTICKET"))rand=pbs.totalNPCs;
		
		int winner=(int)(UnityEngine.Random.value*rand);
		if(winner==pbs.totalNPCs){
			// The player's win pays 500 coins and reports the win to analytics. An NPC win is
			// reported only when a ticket was held.
			lotteryWinner=pbs.hudcontrol.playerName.text;
			pbs.hudcontrol.addToCoins(500);
			
			pbs.swrve.sendCustomEvent( "VT.ECONOMY.LOTTO_PLAY", 
							"totalPlays", string.Empty+lotteryPlays, 
							"days", pbs.getTotalDaysPlayed(), 
							"coinsBalance", string.Empty+pbs.hudcontrol.coins,
							"win", "500" );	
		}else{
			lotteryWinner=pbs.otherCharacters[winner].GetComponent<NPCControl>().characterName;
			pbs.otherCharacters[winner].GetComponent<NPCControl>().getNextBehaviour(true, NPCControl.behaviours.BIG_CELEBRATION);
			if(PlayerPrefs.GetBool("HASLOTTERYTICKET")){
				pbs.swrve.sendCustomEvent( "VT.ECONOMY.LOTTO_PLAY", 
							"totalPlays", string.Empty+lotteryPlays, 
							"days", pbs.getTotalDaysPlayed(), 
							"coinsBalance", string.Empty+pbs.hudcontrol.coins,
							"win", "0" );	
			}
		}
		pbs.hudcontrol.activateTutorialPanel(30,lotteryWinner);
		// The ticket is used up after every draw, whatever the outcome.
		PlayerPrefs.SetBool("HASLOTTERYTICKET",false);
	}
	
	
}
