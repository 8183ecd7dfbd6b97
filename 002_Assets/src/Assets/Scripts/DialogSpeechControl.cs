/*
 * Runs a click-driven conversation between the player and the targeted NPC, shown as speech
 * bubbles drawn with immediate-mode GUI. testDialogNeeded opens the conversation when the player
 * is close enough, freezes the player and chooses who speaks first. updateSpeechBubbles handles
 * clicks, option rows and pointer advances, and returns false when no dialog should run. OnGUI
 * draws each visible bubble and reveals its text a few characters per frame. Lines carry marker
 * substrings from pbs.dialogControl: getSpeechAdvance turns them into actionPending and
 * setActionPending carries them out. A line is only advanced after a draw has copied its pointer
 * into pplayerSpeechPnt or pnpcSpeechPnt, so the draw and update paths must alternate.
 */
using UnityEngine;
using System;

public class DialogSpeechControl : MonoBehaviour 
{
	public const int SAY = 1;
	public const int GIVE = 2;
	public const int OPTION = 3;

	/// <summary>
	/// Every outside state this class uses is reached through this reference, including the dialog
	/// arrays, the NPC target, the HUD and sound. Start, Update and OnGUI read it, so it must be
	/// assigned before the component runs.
	/// </summary>
	public PlayerBehaviourScript pbs;
	
	/// <summary>
	/// These are the corner, edge and tail sizes in pixels. Both draw methods reset them to 48, 12
	/// and 80 on every call, so these starting values are replaced on the first draw.
	/// </summary>
	float speechLongSize = 96.0f;
	float speechShortSize = 24.0f;
	float speechTipHeight = 80.0f;
	float speechBubbleSize = 1.0f;

	/// <summary>
	/// These are the frame pieces of the bubble. Corners are drawn speechLongSize square and edges
	/// repeat in speechShortSize strips. speechMiddle fills the interior, and speechPoint and
	/// speechPointOpp are the tails for left and right bubbles.
	/// </summary>
	public Texture speechTopLeft;
	public Texture speechTopMiddle;
	public Texture speechTopRight;
	public Texture speechMidRight;
	public Texture speechMidLeft;
	public Texture speechBottomRight;
	public Texture speechBottomMiddle;
	public Texture speechBottomLeft;
	public Texture speechMiddle;
	public Texture speechPoint;
	public Texture speechPointOpp;

	public Texture bubblePop;

	/// <summary>
	/// This is the number of characters revealed per frame, set in Update from the smoothed frame
	/// time times 80. That is about 80 characters a second, so at 60 fps it is roughly 1.33 per
	/// frame.
	/// </summary>
	float dialogSpeed;
	
	/// <summary>
	/// setLeftSpeechBubble sets this group and the right-hand group below, and destroySpeechBubbles
	/// clears them.
	/// </summary>
	bool speechBubbleLeftOn;
	float speechBubbleLeftX;
	float speechBubbleLeftY;
	float speechBubbleLeftSize;
	int speechBubbleLeftSource;
	
	bool speechBubbleRightOn;
	float speechBubbleRightX;
	float speechBubbleRightY;
	float speechBubbleRightSize;
	int speechBubbleRightSource;

	GUIStyle speechBubbleStyle;
	GUIContent speechContent;
	
	/// <summary>
	/// These are screen scale factors against a 1024-wide reference layout, computed once in Start.
	/// </summary>
	float xoff = 1.0f;
	float yoff = 1.0f;

	//Scrolling Between NPC and Player
	bool playerSpeechBubbleOn = false;
	/// <summary>
	/// These flags say which speaker's bubble is visible. setActionPending flips them when a line
	/// hands the turn over.
	/// </summary>
	bool npcSpeechBubbleOn = false;

	/// <summary>
	/// These hold the previous frame's copies of the visibility flags. updateSpeechBubbles compares
	/// them to play the disappear sound once, when a bubble goes from on to off.
	/// </summary>
	bool pplayerSpeechBubbleOn = false;
	bool pnpcSpeechBubbleOn = false;
	
	/// <summary>
	/// A type of 0 draws with drawSpeechBubbleLeft (bubble extends left of the head) and 1 draws
	/// with drawSpeechBubbleRight (bubble extends right of it).
	/// </summary>
	int playerBubbleType = 0;
	int npcBubbleType = 1;

	int whosTalking = 0;
	/// <summary>
	/// This is a Time.time deadline. It is only read together with startSpeechImmediately, so it
	/// only auto-advances the first line of a conversation; later lines need a click.
	/// </summary>
	float timeToNextTalk = 0.0f;
	/// <summary>
	/// This is one of the pbs.dialogControl marker strings waiting to run, or "" when nothing is
	/// pending.
	/// </summary>
	string actionPending = "";

	/// <summary>
	/// A release while the NPC is still typing sets this. The next draw then shows the whole line
	/// at once, and drawSpeechBubbles clears it after each draw pass.
	/// </summary>
	bool stopTalking = false;

	public int[] playerSpeechType = new int[16];
	public int[] npcSpeechType = new int[16];
		
	/// <summary>
	/// These are indexes of the line currently shown for each speaker: the player's into
	/// pbs.playerDialog, the NPC's into pbs.dialogControl.otherDialog.
	/// </summary>
	int playerSpeechPnt = 0;
	int npcSpeechPnt = 0;
	/// <summary>
	/// These hold the indexes last drawn. They start at -1 so updateSpeechBubbles cannot advance a
	/// line that has not yet been on screen.
	/// </summary>
	int pplayerSpeechPnt = 0;
	int pnpcSpeechPnt = 0;

	/// <summary>
	/// At 0, answering an option rebuilds the NPC dialog through resetNPCDialog. Otherwise a
	/// pending task answer is appended instead.
	/// </summary>
	public int playerQuestion = 0;
	/// <summary>
	/// -1 means no answer, 0 means yes (first option row) and 1 means no (any other row). The
	/// answer is delivered to pbs on the next advance.
	/// </summary>
	int playerAnswerPending = -1;
	public bool playerTaskAnswerPending = false;
	public bool playerBestieAnswerPending = false;

	bool dialogFollowup = false;

	/// <summary>
	/// This is set by a full press and release while no NPC text is typing, and consumed by the
	/// next advance.
	/// </summary>
	bool clicked = false;

	bool startSpeechImmediately = false;
	bool yesOrNoRequired = false;

	/// <summary>
	/// This becomes 1 on press. A release only counts when a press was seen first, so a release
	/// left over from earlier input is ignored.
	/// </summary>
	int clickPhase = 0;

	/// <summary>
	/// These count the characters revealed so far in each speaker's current line. They are floats
	/// so fractional per-frame speeds add up.
	/// </summary>
	float playerBubbleTicker = 0.0f;
	float npcBubbleTicker = 0.0f;

	/// <summary>
	/// setBubblePop records where the last bubble closed, in screen coordinates, and resets the
	/// expansion to 1.
	/// </summary>
	float bubblePopTime = 0.0f;
	float bubblePopX = 0.0f;
	float bubblePopY = 0.0f;
	float bubblePopExpand = 1.0f;

	/// <summary>
	/// These are consumed when a conversation with mrsMottershead ends inside the town hall.
	/// </summary>
	public bool lumberDeliveredPending = false;
	public bool hpGiftDeliveredPending = false;

	bool leftVoiceOn = false;
	bool leftVoicePlayed = false;
	bool leftVoiceStart = false;
	float leftVoiceTime = 0.0f;
	bool rightVoiceOn = false;
	bool rightVoicePlayed = false;
	bool rightVoiceStart = false;
	float rightVoiceTime = 0.0f;

	string pVoiceText = "";

	/// <summary>
	/// The player bubble's draw sets these to the text origin. updateSpeechBubbles measures option
	/// rows down from optionYOffset.
	/// </summary>
	float optionYOffset = 0.0f;
	float optionXOffset = 0.0f;

	/// <summary>
	/// These mark where a bubble pop is placed when the player's or the NPC's bubble closes. They
	/// are refreshed on every draw.
	/// </summary>
	float playerBubbleX = 0.0f;
	float playerBubbleY = 0.0f;

	float npcBubbleX = 0.0f;
	float npcBubbleY = 0.0f;

	/// <summary>
	/// This holds the bounds of the last bubble drawn. When both bubbles are visible it ends up as
	/// the NPC's, because that one is drawn second.
	/// </summary>
	Rect speechBubbleRect;

	/// <summary>
	/// This is true only while NPC text is still typing in the current frame. The player branch
	/// never sets it, so a release during the player's typing counts as a click.
	/// </summary>
	bool someoneIsTalking = false;

	/// <summary>
	/// Scales against 1024 by 700 on iPad and 1024 by 600 elsewhere; for example a 2048 by 1400
	/// iPad screen gives xoff 2 and yoff 2.
	/// </summary>
	void Start() 
	{
		if (pbs.getIsIpad())
		{
			xoff = ((float)Screen.width)/1024.0f;
			yoff = ((float)Screen.height)/700.0f;
		}
		else
		{
			xoff = ((float)Screen.width)/1024.0f;
			yoff = ((float)Screen.height)/600.0f;
		}
	}

	/// <summary>
	/// Only refreshes the typing speed, and only once pbs has loaded; for example a smoothed frame
	/// of 0.02 s gives 1.6 characters per frame.
	/// </summary>
	void Update()
	{
		if (!pbs.loaded)
			return;

		dialogSpeed = Time.smoothDeltaTime * 80.0f;
	}

	public void startSpeechDialog()
	{

	}

	/// <summary>
	/// Rewinds the NPC to its first line and asks dialogControl to rebuild otherDialog.
	/// </summary>
	public void resetNPCDialog()
	{
		npcSpeechPnt = 0;

		pbs.dialogControl.initDialog();
	}

	/// <summary>
	/// Empties all 16 player lines and rewinds the pointer, so playerDialog must hold at least 16
	/// entries.
	/// </summary>
	public void resetPlayerDialog()
	{
		playerSpeechPnt = 0;

		for(int i=0; i<16; i++)
			pbs.playerDialog[i] = "";
	}

	public void advancePlayerSpeech()
	{
		playerSpeechPnt+=1;
	}

	/// <summary>
	/// Opens a conversation only when there is an NPC target, no dialog is running, the player is
	/// not occupied and the distance is at most meetDistance; it then stops the player, closes the
	/// HUD, rewinds all pointers and picks who speaks first.
	/// </summary>
	public void testDialogNeeded(float meetDistance)
	{
		if (!pbs.npcTarget)
			return;

		if (pbs.speechDialogOn)
			return;

		if (pbs.playerOccupied())
			return;
	
		float npcDist = Vector3.Distance(pbs.player.transform.position, pbs.npcTarget.transform.position);		

		// A distance exactly equal to meetDistance still starts the conversation.
		if (npcDist > meetDistance)
			return;

		pbs.turnThoughtBubbleOff();

		pbs.speechDialogOn = true;

		pbs.hudcontrol.closeTheUI();

		pbs.initialiseDialog();
		
		pbs.playerOPC.forceStop = true;
		pbs.playerOPC.speed = 0.0f;
		pbs.playerOPC.setTargetReached();
		pbs.disableGreenMarker();

		pbs.dragMap = false;

		pbs.smoothCameraToNormalPosition = true;

		pbs.removePlayerTool();

		// The previous-pointer copies are set to -1 here, so the first line cannot be skipped
		// before it has been drawn once.
		playerSpeechPnt = 0;
		npcSpeechPnt = 0;

		pplayerSpeechPnt = -1;
		pnpcSpeechPnt = -1;
		
		playerBubbleTicker = 0.0f;
		npcBubbleTicker = 0.0f;

		clicked = false;
		clickPhase = 0;

		dialogFollowup = false;

		// An empty first player line means the NPC opens the conversation, after 0.5 s. Otherwise
		// the player opens it, after 2 s.
		if (pbs.playerDialog[0] == "")
		{
			npcSpeechBubbleOn = true;
			playerSpeechBubbleOn = false;
			timeToNextTalk = Time.time + 0.5f;
		}
		else
		{
			npcSpeechBubbleOn = false;
			playerSpeechBubbleOn = true;
			timeToNextTalk = Time.time + 2.0f;
		}

		// This lets the opening line advance on the timer alone; the first advance clears it.
		startSpeechImmediately = true;

		// The previous flags are seeded to match, so no disappear sound plays on the first frame.
		pnpcSpeechBubbleOn = npcSpeechBubbleOn;
		pplayerSpeechBubbleOn = playerSpeechBubbleOn;

		//change speech bubble type depending on which side
		if (pbs.playerOPC.transform.position.x < pbs.npcTarget.transform.position.x)
		{
			playerBubbleType = 0;
			npcBubbleType = 1;
		}
		else
		{
			playerBubbleType = 1;
			npcBubbleType = 0;
		}

		// Indoors the NPC's side comes from its head's screen position instead. For example, a
		// head at x 300 on a 1024-wide screen is in the left half and gets a right-extending
		// bubble that grows toward the centre.
		if (pbs.isInside)
		{
			NPCControl npc = pbs.npcTarget.GetComponent<NPCControl>();

			Vector3 npcHead = pbs.maincamera.WorldToScreenPoint(npc.cg.npcHead.transform.position);
			
			if (npcHead.x < Screen.width/2)
			{
				npcBubbleType = 1;
			}
			else
			{
				npcBubbleType = 0;
			}
		}

		whosTalking = 0;
	}

	/// <summary>
	/// Returns false when no dialog is on, the HUD UI is active, there is no target, or the NPC
	/// pointer has run past otherDialog (which also ends the dialog); during an object hand-over it
	/// only turns the player and returns true.
	/// </summary>
	public bool updateSpeechBubbles()
	{
		int i;

		bool optionSpeech = false;

		if (!pbs.speechDialogOn)
			return false;

		if (pbs.hudcontrol.uiIsActive3())
			return false;

		// While no object is being handed over, a press followed by a release becomes either
		// stopTalking (when the NPC is mid-line) or clicked.
		if (!pbs.objectHandOver)
		{
			if (Input.GetMouseButtonDown(0))
			{
				clickPhase = 1;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				if (clickPhase == 1)
				{
					if (someoneIsTalking)
					{
						stopTalking = true;
					}
					else
					{
						clicked = true;
					}
					clickPhase = 0;
				}
			}
		}

		if (pbs.npcTarget == null)
			return false;

		NPCControl npc = pbs.npcTarget.GetComponent<NPCControl>();

		Vector3 targetDir = npc.transform.position - pbs.player.transform.position;
		
		// This keeps the player facing the NPC every frame, at a rate of 10.
		pbs.playerOPC.RotateTowards2(targetDir, 10.0f);

		if (pbs.objectHandOver)
			return true;

		// Lines containing ">" from the current pointer onward are option rows, and i is the row
		// number. The loop stops at the first line without ">", and that line must lie inside
		// playerDialog.
		for(i=0; pbs.playerDialog[playerSpeechPnt+i].Contains(">"); i++)
		{
			// clicked is cleared so a stray click cannot dismiss the options, except for an
			// adopted child under 18. For that child a click that hits no row ends the dialog
			// further down.
			if (!(pbs.npcTarget == pbs.adoptedChild && pbs.adoptedChild.GetComponent<NPCControl>().cg.age < 18))
				clicked = false;

			optionSpeech = true;
			// Option text is forced to show in full at once, because stopTalking snaps the typing
			// ticker to the end.
			stopTalking = true;

			// Row i is hit-tested at y = Screen.height - optionYOffset - 64*yoff*i with height
			// 60*yoff. For example, with yoff 1, optionYOffset 200 and a 600-high screen, row 0 is
			// at 400 and row 1 at 336.
			if (Input.GetMouseButtonUp(0) && pbs.hudcontrol.getTouchArea(speechBubbleRect.x, Screen.height - optionYOffset - 64.0f*yoff*i, speechBubbleRect.width, 60.0f*yoff))
			{
		   		Debug.Log("OPTION SELECTED = "+i);

				
				if (pbs.npcTarget == pbs.adoptedChild)
				{
					// The fourth row containing "Something" swaps follow-up lines into slots 0 to
					// 3 and keeps the conversation on the player's side.
					if (i==3 && pbs.playerDialog[3].Contains("Something"))
					{
						for(int j=0; j<4; j++)
						{
							pbs.playerDialog[j] = pbs.playerDialogFollowup[j];
						}

						clickPhase = 0;
						clicked = false;
						
						playerBubbleTicker = 0.0f;

						dialogFollowup = true;

						break;
					}
					
					pbs.npcTarget.GetComponent<NPCControl>().currentChildCommandTimer = Time.time + 480.0f; //8 minutes
					pbs.playerDialog[0] = pbs.playerDialog[playerSpeechPnt+i].Replace("> ", "")+pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC;

					getChildCommandResponses(i); //response only placed once Switch Dialog NPC command is triggered

					actionPending = pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC;
					timeToNextTalk = Time.time + 3.0f;

					clickPhase = 0;
					clicked = false;
					playerBubbleTicker = 0.0f;
					stopTalking = false;
					playerSpeechPnt = 0;
				}
				else
				{
					// For other NPCs the first row means yes and any other row means no. The
					// answer is applied at the next advance.
					if (i == 0)
					{
						playerAnswerPending = 0;
					}
					else
					{
						playerAnswerPending = 1;
					}

					pbs.playerDialog[0] = pbs.playerDialog[playerSpeechPnt+i].Replace("> ", "")+pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC;
					actionPending = pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC;

					playerSpeechPnt = 0;

					// playerQuestion 0 rebuilds the NPC's dialog from scratch. A task answer is
					// appended to it instead.
					if (playerQuestion == 0)
					{
						resetNPCDialog();
					}
					else if (playerTaskAnswerPending) //add to the story dialogue if player triggered this with some task action;
					{
						pbs.dialogControl.addPlayerAnswerDialog(pbs.npcTarget.GetComponent<NPCControl>());
						playerTaskAnswerPending = false;
					}

					timeToNextTalk = Time.time + 3.0f;

					clickPhase = 0;
					clicked = false;
					playerBubbleTicker = 0.0f;
					stopTalking = false;
				}
		   		break;
		    }
		}
		
		if (optionSpeech)
		{
		    // While options are shown this block returns true, so the normal advance below never
		    // runs. An adopted child under 18 closes the dialog on a click outside the rows.
		    if (clicked)
		    {
		    	if (pbs.npcTarget == pbs.adoptedChild)
		    	{
		    		pbs.turnOffSpeechDialog(false);
		    	}
		    	else
		    	{
				    playerAnswerPending = 1;

					pbs.playerDialog[0] = pbs.playerDialog[playerSpeechPnt+1].Replace("> ", "")+pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC;
					actionPending = pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC;

				    playerSpeechPnt = 0;

					if (playerQuestion == 0)
					{
						resetNPCDialog();
					}
					else if (playerTaskAnswerPending) //add to the story dialogue if player triggered this with some task action;
					{
						pbs.dialogControl.addPlayerAnswerDialog(pbs.npcTarget.GetComponent<NPCControl>());
						playerTaskAnswerPending = false;
					}
					timeToNextTalk = Time.time + 3.0f;

				    clickPhase = 0;
					clicked = false;
					playerBubbleTicker = 0.0f;
					stopTalking = false;
				}
			}

			return true;
		}
		
		// Running the NPC pointer off either end of otherDialog closes the dialog.
		if (npcSpeechPnt < 0 || npcSpeechPnt >= pbs.dialogControl.otherDialog.Length)
		{
			pbs.turnOffSpeechDialog(false);
			return false;
		}
		
		// An NPC line shorter than 2 characters counts as a click, so such lines are skipped
		// immediately; the draw methods show nothing for them.
		if (npcSpeechBubbleOn)
		if (!playerSpeechBubbleOn)
		{
			if (pbs.dialogControl.otherDialog[npcSpeechPnt].Length < 2)
				clicked = true;
		}

		// The first line may advance on the timer alone; every later advance needs clicked.
		if (clicked || ((timeToNextTalk < Time.time) && startSpeechImmediately))
		{
			// This sets the delay before the next timed advance: 1 s before the NPC's first line
			// shows, 4 s otherwise.
			if (npcSpeechPnt == 0 && !npcSpeechBubbleOn)
				timeToNextTalk = Time.time + 1.0f;
			else
				timeToNextTalk = Time.time + 4.0f;

			clicked = false;
			startSpeechImmediately = false;

			if (playerAnswerPending >= 0)
			{
				if (playerAnswerPending == 0)
				{
					pbs.playerAnswersYes();
				}
				else
				{
					pbs.playerAnswersNo();
				}

				playerAnswerPending = -1;
			}

			Debug.Log ("CLICKED");

			// The current line's marker is read and its action run before the pointer moves. The
			// branch below therefore sees the bubble flags as the action left them.
			getSpeechAdvance();

			if (actionPending != "")
				setActionPending(actionPending);

			if (npcSpeechBubbleOn)
			{
				// The pointers match only after the current line has been drawn at least once, so
				// an undrawn line is never advanced past.
				if (pnpcSpeechPnt == npcSpeechPnt)
				{
					// The first line of mrsMottershead's tutorial closes without the disappear
					// sound.
					if (npcSpeechPnt == 0 && pbs.npcTarget == pbs.mrsMottershead.gameObject && pbs.mrsMottershead.tutorialOn)
					{
						//NO POP? 
					}
					else
					{
						pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CHAT_BUBBLE_DISAPPEAR, 1.0f);
					}
					npcSpeechPnt++;
					setBubblePop(npcBubbleX, npcBubbleY);

					npcBubbleTicker = 0.0f;
				}
			}
			else if (playerSpeechBubbleOn)
			{
				if (pplayerSpeechPnt == playerSpeechPnt)
				{
					playerSpeechPnt++;
					
					setBubblePop(playerBubbleX, playerBubbleY);
					playerBubbleTicker = 0.0f;
				}
			}
		}

		// Each bubble that switched off since the last frame plays the disappear sound once.
		if (!playerSpeechBubbleOn && pplayerSpeechBubbleOn)
		{
			pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CHAT_BUBBLE_DISAPPEAR, 1.0f);
		}

		if (!npcSpeechBubbleOn && pnpcSpeechBubbleOn)
		{
			pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CHAT_BUBBLE_DISAPPEAR, 1.0f);
		}
		
		pplayerSpeechBubbleOn = playerSpeechBubbleOn;
		pnpcSpeechBubbleOn = npcSpeechBubbleOn;

		return true;
	}

	/// <summary>
	/// Sets actionPending from the first marker found in the current line, checked in the order
	/// shown; a line with no marker leaves actionPending as it was, and the player side only
	/// recognises the switch and end markers.
	/// </summary>
	void getSpeechAdvance()
	{
		if (playerSpeechBubbleOn)
		{
			if (pbs.playerDialog[playerSpeechPnt].Contains(pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC))
			{
				actionPending = pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC;
			}
			else if (pbs.playerDialog[playerSpeechPnt].Contains(pbs.dialogControl.END_SPEECH_DIALOG))
			{
				actionPending = pbs.dialogControl.END_SPEECH_DIALOG;
			}
		}
		else if (npcSpeechBubbleOn)
		{
			if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.SWITCH_DIALOG_TO_PLAYER))
			{
				actionPending = pbs.dialogControl.SWITCH_DIALOG_TO_PLAYER;

				Debug.Log ("SWITCH_DIALOG_TO_PLAYER");
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.ANSWER_YES_NO))
			{
				actionPending = pbs.dialogControl.ANSWER_YES_NO;

				Debug.Log ("SET ANSWER YES OR NO "+pbs.dialogControl.otherDialog[npcSpeechPnt]);
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.END_SPEECH_DIALOG))
			{
				actionPending = pbs.dialogControl.END_SPEECH_DIALOG;
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.HAND_OVER_TASK_OBJECT_TO_NPC))
			{
				actionPending = pbs.dialogControl.HAND_OVER_TASK_OBJECT_TO_NPC;
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.HAND_OVER_OBJECT_TO_NPC))
			{
				actionPending = pbs.dialogControl.HAND_OVER_OBJECT_TO_NPC;
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.HAND_OVER_RANDOM_OBJECT_TO_PLAYER))
			{
				actionPending = pbs.dialogControl.HAND_OVER_RANDOM_OBJECT_TO_PLAYER;
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.HAND_OVER_RANDOM_RARE_OBJECT_TO_PLAYER))
			{
				actionPending = pbs.dialogControl.HAND_OVER_RANDOM_RARE_OBJECT_TO_PLAYER;
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.HAND_OVER_RANDOM_FURNITURE_OBJECT_TO_PLAYER))
			{
				actionPending = pbs.dialogControl.HAND_OVER_RANDOM_FURNITURE_OBJECT_TO_PLAYER;
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.HAND_OVER_OBJECT_TO_PLAYER))
			{
				actionPending = pbs.dialogControl.HAND_OVER_OBJECT_TO_PLAYER;
			}
			else if (pbs.dialogControl.otherDialog[npcSpeechPnt].Contains(pbs.dialogControl.HAND_OVER_QUEST_OBJECT_TO_PLAYER))
			{
				actionPending = pbs.dialogControl.HAND_OVER_QUEST_OBJECT_TO_PLAYER;
			}
		}
	}

	/// <summary>
	/// Records where the closing bubble pops and restarts the pop at full size.
	/// </summary>
	void setBubblePop(float x, float y)
	{
		bubblePopX = x;
		bubblePopY = y;
		bubblePopExpand = 1.0f;
	}

	/// <summary>
	/// Draws only once pbs has loaded, while the HUD is not fading, with a target present and no
	/// object hand-over in progress.
	/// </summary>
	void OnGUI() 
	{
		if (pbs.loaded)
		if (pbs.hudcontrol.fading == 0)
		{
			if (pbs.objectHandOver)
				return;

			if (pbs.npcTarget == null)
				return;

			drawSpeechBubbles();
		}
	}

	/// <summary>
	/// Remembers a left bubble's position and owner. With mrsMottershead as target it also hides
	/// the right bubble, so only one shows.
	/// </summary>
	public void setLeftSpeechBubble(int player, float x, float y, float size)
	{
		speechBubbleLeftX = x;
		speechBubbleLeftY = y;
		speechBubbleLeftOn = true;
		speechBubbleLeftSource = player;
		
		if (pbs.npcTarget == pbs.mrsMottershead.gameObject)
			speechBubbleRightOn = false;
	}

	public void setRightSpeechBubble(int player, float x, float y, float size)
	{
		speechBubbleRightX = x;
		speechBubbleRightY = y;
		speechBubbleRightOn = true;
		speechBubbleRightSource = player;
		
		if (pbs.npcTarget == pbs.mrsMottershead.gameObject)
			speechBubbleLeftOn = false;
	}

	/// <summary>
	/// Rebuilds the text style each call with a font size of 30*xoff (for example 37 at xoff 1.25).
	/// It then draws the player's bubble before the NPC's, and clears stopTalking so a skip request
	/// lasts for one draw pass.
	/// </summary>
	void drawSpeechBubbles()
	{
		if (pbs.hudcontrol.uiIsActive())
			return;

		if (pbs.hudcontrol.isMenuActive())
			return;
		 
		speechBubbleStyle = new GUIStyle();
		speechBubbleStyle.font = pbs.hudcontrol.sFont;
		speechBubbleStyle.fontSize = (int)(30.0f*xoff);
		speechBubbleStyle.fontStyle = FontStyle.Normal;
		speechBubbleStyle.alignment = TextAnchor.UpperLeft;
		
		// This is reset before drawing so that only this frame's NPC typing marks someone as
		// talking.
		someoneIsTalking = false;
		
		if (pbs.speechDialogOn)
		{
			if (playerSpeechBubbleOn)
			{
				if (playerBubbleType == 0)
					drawSpeechBubbleLeft(pbs.playerDialog, playerSpeechType, pbs.player, null);
				else
					drawSpeechBubbleRight(pbs.playerDialog, playerSpeechType, pbs.player, null);
			}
			
			if (npcSpeechBubbleOn)
			{
				if (npcBubbleType == 0)
					drawSpeechBubbleLeft(pbs.dialogControl.otherDialog, npcSpeechType, null, pbs.npcTarget);
				else
					drawSpeechBubbleRight(pbs.dialogControl.otherDialog, npcSpeechType, null, pbs.npcTarget);
			}

			stopTalking = false;
		}
	}

	/// <summary>
	/// Carries out one marker action for the current NPC target, which must be non-null; whatever
	/// the action, actionPending is "" afterwards.
	/// </summary>
	public void setActionPending(string action)
	{
		NPCControl npc = pbs.npcTarget.GetComponent<NPCControl>();
		
		Debug.Log ("setActionPending "+action);

		if (action == pbs.dialogControl.END_SPEECH_DIALOG)
		{
			// Ending a talk with mrsMottershead inside the town hall saves talk phase 1. It also
			// settles the lumber delivery (tutorial point 18, plus a deed if the player has none)
			// and the HP gift.
			if (pbs.npcTarget == pbs.mrsMottershead.gameObject)
			if (pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TOWN_HALL)
			{
				pbs.townHallInteractionControl.mrsMottersheadTalkPhase = 1;
				PreviewLabs.PlayerPrefs.SetInt("mrsMottersheadTalkPhase", pbs.townHallInteractionControl.mrsMottersheadTalkPhase);

				if (lumberDeliveredPending)
				{
					pbs.tutorialControl.setTutorialPoint(18);
					PreviewLabs.PlayerPrefs.SetBool("LumberDelivered", false);
					lumberDeliveredPending = false;
				
					if (!pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.DEED, 0))
					{
						//give player a deed!
						pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.DEED, 0, false, 0);
					}
				}

				if (hpGiftDeliveredPending)
				{
					PreviewLabs.PlayerPrefs.SetInt("HPGift", 0);
					hpGiftDeliveredPending = false;
				}
			}

			// The NPC returns to idle and the dialog closes before any store or panel opens for
			// that character type.
			npc.GetComponent<NPCControl>().cg.GetComponent<Animation>().CrossFade("idlemove");
			
			pbs.turnOffSpeechDialog(false);

			// what the shopkeepers, clerks, travellers and the curator offer once they have talked
			switch (npc.characterID)
			{
			case NPCControl.characterType.SHOPKEEPER:
			case NPCControl.characterType.ARTIST_TRAVELLER:
			case NPCControl.characterType.BOTANIST_TRAVELLER:
			case NPCControl.characterType.FLEA_MARKET_TRAVELLER:
				pbs.townFeatureUI.initTownStoreUI();
				break;
			case NPCControl.characterType.CLOTHESSTOREKEEPER:
				pbs.townFeatureUI.initClothesStoreUI();
				break;
			case NPCControl.characterType.SELLKEEPER:
				pbs.hudcontrol.activateSellPanel();
				break;
			case NPCControl.characterType.REAL_ESTATE_AGENT:
				pbs.townFeatureUI.initTownBankUI();
				break;
			case NPCControl.characterType.BANK_TELLER:
				pbs.hudcontrol.activateBankBalanceMenu();
				break;
			case NPCControl.characterType.MUSEUM_CURATOR:
				// The curator opens the donate panel only indoors.
				if (pbs.isInside)
					pbs.hudcontrol.activateDonatePanel();
				break;
			}

			pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CHAT_BUBBLE_DISAPPEAR, 1.0f);
		}
		else if (action == pbs.dialogControl.SWITCH_DIALOG_TO_THE_NPC)
		{
			Debug.Log ("Switch Dialog To Npc");
			// The player's line is done, so the player's bubble pops where it was and the NPC's
			// next line starts typing from zero.
			playerSpeechBubbleOn = false;
			npcSpeechBubbleOn = true;
			
			npcBubbleTicker = 0.0f;
			
			setBubblePop(playerBubbleX, playerBubbleY);
			actionPending = "";
		}
		else if (action == pbs.dialogControl.SWITCH_DIALOG_TO_PLAYER)
		{
			Debug.Log ("Switch Dialog To Player");
			playerSpeechBubbleOn = true;
			npcSpeechBubbleOn = false;

			playerBubbleTicker = 0.0f;
			actionPending = "";
		}
		else if (action == pbs.dialogControl.ANSWER_YES_NO)
		{
			// The player pointer moves past the current line, and the turn goes to the player so
			// their answer lines show.
			playerSpeechPnt++;
			playerSpeechBubbleOn = true;
			npcSpeechBubbleOn = false;

			if (playerBestieAnswerPending)
			{
				pbs.dialogControl.addPlayerBestieAnswerDialog(pbs.npcTarget.GetComponent<NPCControl>());
				playerBestieAnswerPending = false;
			}
		}
		else if (action == pbs.dialogControl.HAND_OVER_OBJECT_TO_NPC)
		{
			pbs.initHandOverObject(pbs.player, pbs.npcTarget, (int)npc.favourType, npc.favourObject, false);
			
			// Handing an object to the NPC hides the player's bubble.
			playerSpeechBubbleOn = false;
		}
		else if (action == pbs.dialogControl.HAND_OVER_OBJECT_TO_PLAYER)
		{
			pbs.initHandOverObject(pbs.npcTarget, pbs.player, (int)npc.favourType, npc.favourObject, false);
		}
		else if (action == pbs.dialogControl.HAND_OVER_QUEST_OBJECT_TO_PLAYER)
		{
			pbs.initHandOverObject(pbs.npcTarget, pbs.player, (int)HUDControl.UIObjectID.QUEST_OBJECTS, pbs.qc.questObject, false);
		}
		else if (action == pbs.dialogControl.HAND_OVER_RANDOM_FURNITURE_OBJECT_TO_PLAYER)
		{
			int type = 0;

			// Furniture quality comes from the HP pref, and only inside the town hall: 15 or more
			// gives type 2, 10 to 14 gives type 1, anything else 0. For example, HP 12 gives type
			// 1.
			if (pbs.isInside)
			if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TOWN_HALL)
			{
				if (PreviewLabs.PlayerPrefs.GetInt("HP") >= 15)
				{
					type = 2;
				}
				else if (PreviewLabs.PlayerPrefs.GetInt("HP") >= 10)
				{
					type = 1;
				}
			}

			int[] furniture = pbs.townFeatureUI.getRandomFurniture(false, type); //false = not external
			
			// The first two entries returned are passed as the object type and the object itself.
			pbs.initHandOverObject(pbs.npcTarget, pbs.player, furniture[0], furniture[1], false);
		}
		else if (action == pbs.dialogControl.HAND_OVER_TASK_OBJECT_TO_NPC)
		{
			pbs.initHandOverObject(pbs.player, pbs.npcTarget, (int)npc.taskType, npc.taskObject, false);
			
			playerSpeechBubbleOn = false;
		}
		else if (action == pbs.dialogControl.HAND_OVER_RANDOM_OBJECT_TO_PLAYER)
		{
			int[] common = pbs.townFeatureUI.getRandomCommonItem(false, pbs.npcTarget.GetComponent<NPCControl>().payoutPref); //false = not rare, get favourite

			// This is the only hand-over in this method that passes true as the last argument.
			pbs.initHandOverObject(pbs.npcTarget, pbs.player, common[0], common[1], true);
		}
		else if (action == pbs.dialogControl.HAND_OVER_RANDOM_RARE_OBJECT_TO_PLAYER)
		{
			int[] common = pbs.townFeatureUI.getRandomCommonItem(true, -1); //true = rare, null object id
			
			pbs.initHandOverObject(pbs.npcTarget, pbs.player, common[0], common[1], false);
		}

		Debug.Log ("action pending reset");
		actionPending = "";
	}

	/// <summary>
	/// Pushes timeToNextTalk 4 s past the moment the transfer finishes.
	/// </summary>
	public void transferObjectComplete(GameObject handOverFrom) //a function call delegated from pbs when game controller calls back
	{
		timeToNextTalk = Time.time + 4.0f;
	}

	/// <summary>
	/// Hides both side bubbles and clears the right voice flag.
	/// </summary>
	public void destroySpeechBubbles()
	{
		speechBubbleLeftOn = false;
		speechBubbleRightOn = false;
	
		rightVoiceOn = false;
	}

	/// <summary>
	/// Zeroes the stored side-bubble sizes.
	/// </summary>
	public void resetSpeechBubbles()
	{
		speechBubbleLeftSize = 0.0f;
		speechBubbleRightSize = 0.0f;
	}

	/// <summary>
	/// Draws a bubble whose right edge sits at the speaker's head and whose tail is at the bottom
	/// right. Its text types in a few characters per frame, with voice and talking animation
	/// started on the first frame of a line. The name is drawn in red and the text in black, and a
	/// non-adopted camper also gets a heart gauge.
	/// </summary>
	private void drawSpeechBubbleLeft(string[] speech, int[] speechType, GameObject playerObject, GameObject npcObject)
	{
		NPCControl npc = null;

		int i;

		float screenX;
		float screenY;

		if (playerObject == null && npcObject == null)
			return;
		
		if (npcObject != null)
		{
			npc = npcObject.GetComponent<NPCControl>();
			
			Vector3 npcHead = pbs.maincamera.WorldToScreenPoint(npc.cg.npcHead.transform.position);
			
			// WorldToScreenPoint measures y upward from the bottom, so friendY flips it to the
			// GUI's top-down y.
			screenX = npcHead.x;
			screenY = npcHead.y;
		}
		else
		{
			Vector3 playerHead = pbs.maincamera.WorldToScreenPoint(pbs.playerOPC.cg.npcHead.transform.position);
			
			screenX = playerHead.x;
			screenY = playerHead.y;
		}


		if (playerObject != null)
		{
			// While the player has options, the bubble is moved down 60*yoff.
			i = playerSpeechPnt;
			if (speech[i].Contains(">"))
				screenY -= 60.0f*yoff;
		}

		int lineCharCount = 8;
		int maxLines = 0;

		float actualBubbleX = 0.0f;
		float actualBubbleY = 0.0f;
		
		float speechBubbleBorderAdj = 32.0f*xoff;
		float speechBubbleAdjX = 32.0f*yoff;
		float speechBubbleAdjY = 16.0f*yoff;
		
		float friendX = screenX;
		float friendY = Screen.height - screenY;

		float xyscale = 1.0f;

		// xyscale is 1, so the bubble tiles are not scaled by xoff or yoff; only the insets and
		// text are.
		speechLongSize = 48.0f*xyscale;
		speechShortSize = 12.0f*xyscale;
		speechTipHeight = 80.0f*xyscale;

		speechContent = new GUIContent();

		if (playerObject != null)
		{
			speechContent.text = speech[playerSpeechPnt];
			pplayerSpeechPnt = playerSpeechPnt;
		}
		else
		{
			// An NPC pointer outside the array draws nothing.
			if (npcSpeechPnt >= speech.Length || npcSpeechPnt < 0)
				return;

			speechContent.text = speech[npcSpeechPnt];
			pnpcSpeechPnt = npcSpeechPnt;
		}

		float currentLineLength = 0.0f;
		float currentHeight = 0.0f;

		//Dont do anything
		if (speechContent.text.Length < 2)
		{
			return;
		}
		
		// Consecutive option lines are joined with blank lines. For example, "> Yes" and "> No"
		// become "> Yes\n\n> No". The ">" stays because removeSpeechActions does not strip it.
		if (playerObject != null)
		{
			i = playerSpeechPnt;
			if (speech[i].Contains(">"))
			{
				while(speech[i+1].Contains(">"))
				{
					speechContent.text = speechContent.text+"\n\n"+speech[i+1];
					i++;
				}
			}
		}

		// Marker characters are removed before measuring, so the bubble fits the visible text.
		removeSpeechActions();

		Vector2 s = speechBubbleStyle.CalcSize(speechContent);

		if (playerObject != null)
		{
			if (speech[playerSpeechPnt].Contains(">"))
				s.y+=speechBubbleAdjX;
		}

		// The bubble is at least 200*xoff wide.
		if (s.x < 200.0f*xoff)
			s.x = 200.0f*xoff;

		//check for width, update the value while still less than maxsize (widescreen 1280 wide)
		
		while(currentLineLength < s.x && lineCharCount<120)
		{
			// Width is 96 + 12*n - 2*32*xoff for n columns. With xoff 1 and a 200-wide text, n =
			// 14 gives exactly 200, and the loop exits with n at 15.
			currentLineLength = speechLongSize+speechLongSize+speechShortSize*lineCharCount-speechBubbleBorderAdj*2.0f;
			lineCharCount+=1;
		}
		
		while(currentHeight < s.y && maxLines<60)
		{
			// Height is 96 + 12*m - 48*yoff. With yoff 1 and 40-high text, m = 0 already gives 48,
			// so the loop exits with m at 1.
			currentHeight = speechLongSize+speechLongSize+speechShortSize*maxLines-speechBubbleAdjX-speechBubbleAdjY;
			maxLines+=1;
		}
		
		// Continuing the width example, the extra column gives 16 top and bottom edge tiles. The
		// text inset also grows to 40*xoff.
		lineCharCount+=1;//round up
		speechBubbleBorderAdj+=8.0f*xoff;
		
		maxLines+=1;//round up
		
		// Screens taller than 1000 pixels get one more row.
		if (Screen.height > 1000)
			maxLines+=1;
		
		// The two corners plus n edge tiles end exactly at the head's x. The top leaves one extra
		// corner height between the bubble's bottom and the head for the tail.
		actualBubbleX = friendX-speechLongSize-speechLongSize-speechShortSize*lineCharCount;
		
		actualBubbleY = friendY-speechLongSize-speechLongSize-speechLongSize-speechShortSize*maxLines;

		Rect topLeft = new Rect(actualBubbleX,actualBubbleY,speechLongSize,speechLongSize);
		Rect middle = new Rect(actualBubbleX+(speechLongSize), actualBubbleY+speechLongSize, speechShortSize*lineCharCount, speechShortSize*maxLines);
		
		GUI.DrawTexture(middle, speechMiddle);

		// This starts as the top-left corner tile and is widened to the whole bubble further down.
		speechBubbleRect = topLeft;

		if (playerObject != null)
		{
			// The player's pop goes on the top-left corner and the NPC's on the centre of the
			// fill.
			playerBubbleX = actualBubbleX + speechLongSize/2.0f;
			playerBubbleY = actualBubbleY + speechLongSize/2.0f;
		}
		else
		{
			npcBubbleX = middle.x+middle.width/2.0f;
			npcBubbleY = middle.y+middle.height/2.0f;
		}

		// The top edge is drawn left to right, then the right side downward, ending with the
		// bottom-right corner.
		GUI.DrawTexture(topLeft, speechTopLeft);
		topLeft.x+=topLeft.width;
		topLeft.width = speechShortSize;	
		
		for(i=0; i<lineCharCount; i++)
		{	
			GUI.DrawTexture(topLeft, speechTopMiddle);
			topLeft.x+=topLeft.width;
		}
		
		topLeft.width = speechLongSize;
		
		GUI.DrawTexture(topLeft, speechTopRight);
		
		for(i=0; i<maxLines; i++)
		{
			topLeft.y+=topLeft.height;
			topLeft.height = speechShortSize;
			
			GUI.DrawTexture(topLeft, speechMidRight);
		}
		
		topLeft.y+=topLeft.height;
		topLeft.height = speechLongSize;
		
		GUI.DrawTexture(topLeft, speechBottomRight);

		// Option hits use these bounds: the bottom-right corner's position past the origin, plus
		// 70*xoff and 70*yoff.
		speechBubbleRect.width = topLeft.x-speechBubbleRect.x + 70.0f*xoff;
		speechBubbleRect.height = topLeft.y-speechBubbleRect.y + 70.0f*yoff;

		//pointer
		middle.x = topLeft.x-speechLongSize;
		// The tail reuses middle. It sits one corner width left of the bottom-right corner and is
		// 80 tall.
		middle.y = topLeft.y;
		middle.height = speechTipHeight;
		middle.width = speechLongSize;

		topLeft.width = speechShortSize;
		topLeft.height = speechLongSize;
		
		// The bottom edge is drawn right to left, then the bottom-left corner, then the left side
		// upward, which closes the frame.
		for(i=0; i<lineCharCount; i++)
		{
			topLeft.x-=topLeft.width;
			GUI.DrawTexture(topLeft, speechBottomMiddle);
		}
		
		topLeft.width = speechLongSize;
		topLeft.x-=topLeft.width;
		
		GUI.DrawTexture(topLeft, speechBottomLeft);
		
		topLeft.height = speechShortSize;
		for(i=0; i<maxLines; i++)
		{
			topLeft.y-=topLeft.height;		
			GUI.DrawTexture(topLeft, speechMidLeft);
		}

		GUI.DrawTexture(middle, speechPoint);

		string toText = "";
		
		if (npcObject == null)
		{

			// The ticker is clamped before Substring so the cut never exceeds the text. The cast
			// truncates, so 4.7 shows four characters.
			if (playerBubbleTicker > speechContent.text.Length)
				playerBubbleTicker = speechContent.text.Length;
			
			toText = speechContent.text.Substring(0, (int)(playerBubbleTicker));
			
			// A ticker at 0 marks the first frame of a line. The player's voice and talking
			// animation start then, and the NPC goes idle.
			if (playerBubbleTicker == 0)
			{
				//Play the Player speaks!
				pbs.sfx.playPlayerVoice();

				pbs.playerOPC.cg.GetComponent<Animation>().CrossFade("talking");
				pbs.playerOPC.cg.GetComponent<Animation>()["talking"].speed = 1.5f;

				pbs.npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>()["talking"].speed = 1.5f;
				pbs.npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>().CrossFade("idlemove");
			}
			
			if (playerBubbleTicker < speechContent.text.Length)
			{
				playerBubbleTicker+=dialogSpeed;
				
				// Reaching the end, or a skip request, stops the voice and shows the full line.
				if (playerBubbleTicker >= speechContent.text.Length || stopTalking)
				{
					//Stop the Player speaks!
					pbs.sfx.stopPlayerVoice();

					playerBubbleTicker = speechContent.text.Length;
				}
			}

			speechBubbleStyle.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			
			// The name and the text labels use fixed 300 by 300 boxes regardless of the bubble's
			// size.
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjY, 300,300), pbs.hudcontrol.playerName.text, speechBubbleStyle);

			speechBubbleStyle.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjX+speechBubbleAdjX, 300,300), toText, speechBubbleStyle);

			// updateSpeechBubbles measures option rows from here: the text top, raised by a
			// quarter of the 32*yoff row step.
			optionXOffset = actualBubbleX+speechBubbleBorderAdj;
			optionYOffset = actualBubbleY+speechBubbleAdjX+speechBubbleAdjX-speechBubbleAdjX/4.0f;
		}

		else
		{
			NPCControl npcCtrl = npcObject.GetComponent<NPCControl>();

			if (npcBubbleTicker > speechContent.text.Length)
				npcBubbleTicker = speechContent.text.Length;

			toText = speechContent.text.Substring(0, (int)(npcBubbleTicker));
			
			if (npcBubbleTicker == 0)
			{
				//Play the NPC speaks!
				pbs.sfx.playVoice(npcCtrl);

				pbs.npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>().CrossFade("talking");
				pbs.npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>()["talking"].speed = 1.5f;
				pbs.playerOPC.cg.GetComponent<Animation>().CrossFade("idlemove");
			}
			
			if (npcBubbleTicker < speechContent.text.Length)
			{
				// Only NPC typing makes a release count as a skip instead of a click.
				someoneIsTalking = true;

				npcBubbleTicker+=dialogSpeed;
				
				if (npcBubbleTicker >= speechContent.text.Length || stopTalking)
				{
					//Stop the NPC speaks!
					pbs.sfx.stopVoice(npcCtrl);

					npcBubbleTicker = speechContent.text.Length;
				}
			}
			
			speechBubbleStyle.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjY, 300,300), npcCtrl.characterName, speechBubbleStyle);

			speechBubbleStyle.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjX+speechBubbleAdjX, 300,300), toText, speechBubbleStyle);

			// An adopted NPC gets no heart gauge.
			if (npcCtrl.isAdopted)
				return; 

			if (npcCtrl.characterID == NPCControl.characterType.NPC) //camper, draw heart
			{
				// The fill grows upward from a fixed bottom at 122*yoff below the bubble top, and
				// the 124*yoff outline is drawn over it. For example, heartScale 40 at yoff 1
				// gives a fill 50 high, from 72 to 122 below the top.
				float heartScale = npcCtrl.heartScale*1.25f;

				float heartY = actualBubbleY+12.0f*yoff + (110.0f*yoff)-heartScale;

				Rect heartDraw = new Rect(actualBubbleX+8.0f*xoff, heartY, 32.0f*xoff, heartScale);
				
				GUI.DrawTexture(heartDraw, pbs.speechBubbleHeartFill.texture);


				heartDraw = new Rect(actualBubbleX+8.0f*xoff, actualBubbleY+12.0f*yoff,32.0f*xoff,124.0f*yoff);
				
				GUI.DrawTexture(heartDraw, pbs.speechBubbleHeart.texture);
			}

		}

	}

	/// <summary>
	/// Mirrors drawSpeechBubbleLeft, except that the bubble's left edge sits at the head, the tail
	/// speechPointOpp hangs near the bottom-left corner, and the player's talking animation plays
	/// at speed 2.0.
	/// </summary>
	private void drawSpeechBubbleRight(string[] speech, int[] speechType, GameObject playerObject, GameObject npcObject)
	{
		NPCControl npc = null;

		int i;

		float screenX;
		float screenY;

		if (playerObject == null && npcObject == null)
			return;
		
		if (npcObject != null)
		{
			npc = npcObject.GetComponent<NPCControl>();

			Vector3 npcHead = pbs.maincamera.WorldToScreenPoint(npc.cg.npcHead.transform.position);

			screenX = npcHead.x;
			screenY = npcHead.y;
		}
		else
		{
			Vector3 playerHead = pbs.maincamera.WorldToScreenPoint(pbs.playerOPC.cg.npcHead.transform.position);

			screenX = playerHead.x;
			screenY = playerHead.y;
		}

		if (playerObject != null)
		{
			i = playerSpeechPnt;
			if (speech[i].Contains(">"))
				screenY -= 60.0f*yoff;
		}
		
		int lineCharCount = 8;
		int maxLines = 0;
		
		float actualBubbleX = 0.0f;
		float actualBubbleY = 0.0f;

		float speechBubbleBorderAdj = 32.0f*xoff;
		float speechBubbleAdjX = 32.0f*yoff;
		float speechBubbleAdjY = 16.0f*yoff;

		
		float friendX = screenX;
		float friendY = Screen.height - screenY;

		float xyscale = 1.0f;

		speechLongSize = 48.0f*xyscale;
		speechShortSize = 12.0f*xyscale;
		speechTipHeight = 80.0f*xyscale;

		speechContent = new GUIContent();

		if (playerObject != null)
		{
			speechContent.text = speech[playerSpeechPnt];
			pplayerSpeechPnt = playerSpeechPnt;
		}
		else
		{

			if (npcSpeechPnt < 0 || npcSpeechPnt >= speech.Length)
				return;

			speechContent.text = speech[npcSpeechPnt];
			pnpcSpeechPnt = npcSpeechPnt;
		}

		float currentLineLength = 0.0f;
		float currentHeight = 0.0f;

		//Dont do anything
		if (speechContent.text.Length < 2)
		{
			return;
		}

		if (playerObject != null)
		{
			i = playerSpeechPnt;
			if (speech[i].Contains(">"))
			{
				while(speech[i+1].Contains(">"))
				{
					speechContent.text = speechContent.text+"\n\n"+speech[i+1];
					i++;
				}
			}
		}

		removeSpeechActions();

		Vector2 s = speechBubbleStyle.CalcSize(speechContent);

		if (playerObject != null)
		{
			if (speech[playerSpeechPnt].Contains(">"))
				s.y+=speechBubbleAdjX;
		}

		if (s.x < 200.0f*xoff)
			s.x = 200.0f*xoff;
		
		//check for width, update the value while still less than maxsize (widescreen 1280 wide)
		
		while(currentLineLength < s.x && lineCharCount<120)
		{
			currentLineLength = speechLongSize+speechLongSize+speechShortSize*lineCharCount-speechBubbleBorderAdj*2.0f;
			lineCharCount+=1;
		}
		
		while(currentHeight < s.y && maxLines<60)
		{
			currentHeight = speechLongSize+speechLongSize+speechShortSize*maxLines-speechBubbleAdjX-speechBubbleAdjY;
			maxLines+=1;
		}
		
		lineCharCount+=1;//round up
		speechBubbleBorderAdj+=8.0f*xoff;
		
		maxLines+=1;//round up
		
		if (Screen.height > 1000)
			maxLines+=1;

		// The bubble grows rightward from the head's x.
		actualBubbleX = friendX;
		actualBubbleY = friendY-speechLongSize-speechLongSize-speechLongSize-speechShortSize*maxLines;

		Rect topLeft = new Rect(actualBubbleX,actualBubbleY,speechLongSize,speechLongSize);
		Rect middle = new Rect(actualBubbleX+(speechLongSize), actualBubbleY+speechLongSize, speechShortSize*lineCharCount, speechShortSize*maxLines);
		
		GUI.DrawTexture(middle, speechMiddle);

		speechBubbleRect = topLeft;

		if (playerObject != null)
		{
			playerBubbleX = actualBubbleX + speechLongSize/2.0f;
			playerBubbleY = actualBubbleY + speechLongSize/2.0f;
		}
		else
		{
			npcBubbleX = middle.x+middle.width/2.0f;
			npcBubbleY = middle.y+middle.height/2.0f;
		}

		GUI.DrawTexture(topLeft, speechTopLeft);
		topLeft.x+=topLeft.width;
		topLeft.width = speechShortSize;	
		
		for(i=0; i<lineCharCount; i++)
		{	
			GUI.DrawTexture(topLeft, speechTopMiddle);
			topLeft.x+=topLeft.width;
		}
		
		topLeft.width = speechLongSize;
		
		GUI.DrawTexture(topLeft, speechTopRight);
		
		for(i=0; i<maxLines; i++)
		{
			topLeft.y+=topLeft.height;
			topLeft.height = speechShortSize;
			
			GUI.DrawTexture(topLeft, speechMidRight);
		}
		
		topLeft.y+=topLeft.height;
		topLeft.height = speechLongSize;
		
		GUI.DrawTexture(topLeft, speechBottomRight);

		speechBubbleRect.width = topLeft.x-speechBubbleRect.x + 70.0f*xoff;
		speechBubbleRect.height = topLeft.y-speechBubbleRect.y + 70.0f*yoff;

		topLeft.width = speechShortSize;
		topLeft.height = speechLongSize;
		
		for(i=0; i<lineCharCount; i++)
		{
			topLeft.x-=topLeft.width;
			GUI.DrawTexture(topLeft, speechBottomMiddle);
		}
		
		topLeft.width = speechLongSize;
		topLeft.x-=topLeft.width;
		
		GUI.DrawTexture(topLeft, speechBottomLeft);
		
		// The tail sits one corner width right of the bottom-left corner.
		middle.x = topLeft.x+speechLongSize;
		middle.y = topLeft.y;
		middle.height = speechTipHeight;
		middle.width = speechLongSize;

		topLeft.height = speechShortSize;
		for(i=0; i<maxLines; i++)
		{
			topLeft.y-=topLeft.height;		
			GUI.DrawTexture(topLeft, speechMidLeft);
		}
		
		GUI.DrawTexture(middle, speechPointOpp);

		string toText = "";

		if (npcObject == null)
		{
			if (playerBubbleTicker > speechContent.text.Length)
				playerBubbleTicker = speechContent.text.Length;
			
			toText = speechContent.text.Substring(0, (int)(playerBubbleTicker));
			
			if (playerBubbleTicker == 0)
			{
				//Play the Player speaks!
				pbs.sfx.playPlayerVoice();

				pbs.playerOPC.cg.GetComponent<Animation>().CrossFade("talking");
				pbs.playerOPC.cg.GetComponent<Animation>()["talking"].speed = 2.0f;
				pbs.npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>().CrossFade("idlemove");
			}

			if (playerBubbleTicker < speechContent.text.Length)
			{
				playerBubbleTicker+=dialogSpeed;
				
				if (playerBubbleTicker >= speechContent.text.Length || stopTalking)
				{
					//Stop the Player speaks!
					pbs.sfx.stopPlayerVoice();

					playerBubbleTicker = speechContent.text.Length;
				}
			}

			speechBubbleStyle.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjY, 300,300), pbs.hudcontrol.playerName.text, speechBubbleStyle);

			speechBubbleStyle.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjX+speechBubbleAdjX, 300,300), toText, speechBubbleStyle);

			optionXOffset = actualBubbleX+speechBubbleBorderAdj;
			optionYOffset = actualBubbleY+speechBubbleAdjX+speechBubbleAdjX-speechBubbleAdjX/4.0f;
		}
		else
		{
			NPCControl npcCtrl = npcObject.GetComponent<NPCControl>();
			
			if (npcBubbleTicker > speechContent.text.Length)
				npcBubbleTicker = speechContent.text.Length;
			
			toText = speechContent.text.Substring(0, (int)(npcBubbleTicker));
			
			if (npcBubbleTicker == 0)
			{
				//Play the NPC speaks!
				pbs.sfx.playVoice(npcCtrl);

				pbs.playerOPC.cg.GetComponent<Animation>().CrossFade("idlemove");
				pbs.npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>().CrossFade("talking");
				pbs.npcTarget.GetComponent<NPCControl>().cg.GetComponent<Animation>()["talking"].speed = 1.5f;
			}
			
			if (npcBubbleTicker < speechContent.text.Length)
			{
				someoneIsTalking = true;

				npcBubbleTicker+=dialogSpeed;
				if (npcBubbleTicker >= speechContent.text.Length || stopTalking)
				{
					//Stop the NPC speaks!
					pbs.sfx.stopVoice(npcCtrl);

					npcBubbleTicker = speechContent.text.Length;
				}
			}
			
			speechBubbleStyle.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjY, 300,300), npcCtrl.characterName, speechBubbleStyle);

			speechBubbleStyle.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
			GUI.Label(new Rect(actualBubbleX+speechBubbleBorderAdj, actualBubbleY+speechBubbleAdjX+speechBubbleAdjX, 300,300), toText, speechBubbleStyle);

			if (npcCtrl.isAdopted)
				return; 

			if (npcCtrl.characterID == NPCControl.characterType.NPC) //camper, draw heart
			{
				float heartScale = npcCtrl.heartScale*1.25f;

				float heartY = actualBubbleY+12.0f*yoff + (110.0f*yoff)-heartScale;

				Rect heartDraw = new Rect(actualBubbleX+8.0f*xoff, heartY, 32.0f*xoff, heartScale);
				
				GUI.DrawTexture(heartDraw, pbs.speechBubbleHeartFill.texture);
				
				heartDraw = new Rect(actualBubbleX+8.0f*xoff, actualBubbleY+12.0f*yoff,32.0f*xoff,124.0f*yoff);
		
				GUI.DrawTexture(heartDraw, pbs.speechBubbleHeart.texture);
			}
		}
	
	}

	/// <summary>
	/// Clears every left and right voice flag and resets the remembered voice text.
	/// </summary>
	public void resetVoices()
	{
		rightVoiceOn =  false;
		leftVoiceOn = false;
		
		rightVoicePlayed = false;
		leftVoicePlayed = false;
		
		leftVoiceStart = false;
		rightVoiceStart = false;
		
		pVoiceText = "xxx";
	}

	/// <summary>
	/// Strips these marker characters anywhere in the shown line, including ordinary text. "&gt;"
	/// is left in place, so option rows keep it.
	/// </summary>
	private void removeSpeechActions()
	{
		speechContent.text = speechContent.text.Replace("=", "");
		speechContent.text = speechContent.text.Replace("+", "");
		speechContent.text = speechContent.text.Replace("}", "");
		speechContent.text = speechContent.text.Replace("{", "");
		speechContent.text = speechContent.text.Replace("]", "");
		speechContent.text = speechContent.text.Replace("[", "");
		speechContent.text = speechContent.text.Replace("@", "");
		speechContent.text = speechContent.text.Replace("/", "");
		speechContent.text = speechContent.text.Replace("^", "");
		speechContent.text = speechContent.text.Replace("<", "");
		speechContent.text = speechContent.text.Replace("*", "");
	}
	
	/// <summary>
	/// Maps keywords in the chosen line to a child command, with the first match winning and
	/// STAY_CLOSE as the default. Contains is case-sensitive, so "Learn Farm" does not match "farm"
	/// and reaches its own test.
	/// </summary>
	void getChildCommandResponses(int i)
	{
		bool doNotSetCommand = false;

		NPCControl npc = pbs.npcTarget.GetComponent<NPCControl>();
		
		Debug.Log ("COMMAND RESPONSE = "+pbs.playerDialog[0]);

		string parse = pbs.playerDialog[0];

		NPCControl.childCommands comm = NPCControl.childCommands.STAY_CLOSE;
		
		if (parse.Contains("close") || parse.Contains("Watch"))
		{	
			comm = NPCControl.childCommands.STAY_CLOSE;
		}
		else if (parse.Contains("play") || parse.Contains("rest"))
		{
			comm = NPCControl.childCommands.GO_PLAY;
		}
		else if (parse.Contains("inside") || parse.Contains("home"))
		{
			comm = NPCControl.childCommands.GO_INSIDE;
		}
		
		else if (parse.Contains("farm"))
		{
			comm = NPCControl.childCommands.HELP_GROW_FOOD;
		}
		else if (parse.Contains("bugs"))
		{
			comm = NPCControl.childCommands.HELP_FIND_BUGS;
		}
		else if (parse.Contains("town"))
		{
			comm = NPCControl.childCommands.HELP_MAINTAIN_TOWN;
		}
		
		//ACTIVITIES
		
		else if (parse.Contains("Learn Farm"))
		{
			comm = NPCControl.childCommands.LEARN_FARMING;
		}
		else if (parse.Contains("Learn Bug"))
		{
			comm = NPCControl.childCommands.LEARN_BUG_CATCHING;
		}
		else if (parse.Contains("Learn Town"))
		{
			comm = NPCControl.childCommands.LEARN_TOWN_MAINTENANCE;
		}

		else if (parse.Contains("What"))
		{
			comm = NPCControl.childCommands.WHATS_UP;
		}
		
	    Debug.Log ("Command To Child = "+comm);
		
		// If dialogControl adds a response for this command, the command itself is not stored on
		// the child.
		if (pbs.dialogControl.addCommandResponse(pbs.npcTarget.GetComponent<NPCControl>(), comm))
			return;

		npc.currentChildCommand = comm;
				
		// The learning commands set childIsLearning to 0 for farming, 1 for bug catching and 2 for
		// town maintenance.
		if (comm == NPCControl.childCommands.LEARN_FARMING)
		{
			npc.childIsLearning = 0;
		}
		
		if (comm == NPCControl.childCommands.LEARN_BUG_CATCHING)
		{
			npc.childIsLearning = 1;
			
		}
		
		if (comm == NPCControl.childCommands.LEARN_TOWN_MAINTENANCE)
		{
			npc.childIsLearning = 2;
		}
	}
}
