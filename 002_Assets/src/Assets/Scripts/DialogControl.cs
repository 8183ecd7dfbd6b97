/*
 * Builds the pages of speech that NPCs, special characters and the adopted child say, and also the
 * player's reply lines. Most get...Dialog entry points point otherDialog at the NPC's own array
 * and clear it with initDialog. They then append pages through splitString or splitStringMaxLines,
 * which word-wrap the text and advance the write cursor otherDialogLen. Text comes from the arrays
 * and helpers on dt; placeholders such as "*", "*playername" or "*item" are swapped for names, and
 * single-character marker strings are appended to the end of a page. While building, the methods
 * also write favour, task and page-index state back onto the NPCControl, and the add... methods
 * later resume writing at one of those saved page indexes.
 */
using UnityEngine;
using System;

public class DialogControl : MonoBehaviour
{

	/// <summary>
	/// Source of nearly all game state read here: HUD inventory checks, player name, gender and
	/// time of day, quest and tutorial state, swarm data. It also holds the playerDialog array that
	/// receives the player's reply lines.
	/// </summary>
	public PlayerBehaviourScript pbs;
    public DialogText dt;
    /// <summary>
    /// Used only by getNPCFavor to pick and name a random critter for "*bug" favours; the museum
    /// curator branch reaches critter names through pbs.aic instead.
    /// </summary>
    public AllInsectControl aic;

    /// <summary>
    /// Page array being written. It is reassigned to npc.otherDialog before writing, and since C#
    /// arrays are references, pages land directly in the NPC's own array. initDialog needs at least
    /// 16 slots in it.
    /// </summary>
    public string[] otherDialog;
    /// <summary>
    /// Write cursor: the index of the next page to fill. splitString adds one per call and
    /// splitStringMaxLines adds one per page it produces; favourQuestionPos, openInventoryPnt and
    /// openInventoryPnt2 are snapshots of this value.
    /// </summary>
    private int otherDialogLen;
    /// <summary>
    /// Line count of the last text wrapped by returnSplitString, which getThought and
    /// getSplitString use; callers read it after the call.
    /// </summary>
    public int numLines;

    /// <summary>
    /// Single-character markers appended to the end of a page's text to tag that page. These are
    /// public serialized fields, so Inspector values replace these defaults. getNPCDialog tests for
    /// them with string.Contains, so the exact character matters.
    /// </summary>
    public string ANSWER_YES_NO = "=";
    public string HAND_OVER_OBJECT_TO_NPC = "+";
    public string HAND_OVER_TASK_OBJECT_TO_NPC = "{";
    public string HAND_OVER_RANDOM_OBJECT_TO_PLAYER = "}";
    public string HAND_OVER_RANDOM_RARE_OBJECT_TO_PLAYER = "/";
    public string HAND_OVER_RANDOM_FURNITURE_OBJECT_TO_PLAYER = "@";
    public string HAND_OVER_OBJECT_TO_PLAYER = "]";
    public string HAND_OVER_QUEST_OBJECT_TO_PLAYER = "[";
    public string SWITCH_DIALOG_TO_PLAYER = "^";
    public string SWITCH_DIALOG_TO_THE_NPC = "<";
    public string END_SPEECH_DIALOG = "*";

    /// <summary>
    /// Round-robin index into dt.salutations_firsttimemeet_followup. It lives on this component, so
    /// all NPCs share the cycle instead of each keeping its own.
    /// </summary>
    private int firsttimecycle = 0;
    /// <summary>
    /// Side channel from getNPCFavor back to getNPCFavourDialog. It is set true when getNPCFavor
    /// returned a hunger line or a mourning comment instead of a real request, which tells the
    /// caller not to add the yes/no question. getNPCFavourDialog clears it before each call.
    /// </summary>
    private bool hungerFavorSet = false;
    /// <summary>
    /// Scratch buffer for the lines of one text, reused by every wrapping method, so a single text
    /// can wrap into at most 128 lines.
    /// </summary>
    private string[] split = new string[128];
    /// <summary>
    /// Number of lines currently held in split by the last wrap.
    /// </summary>
    private int splitnum = 0;
    /// <summary>
    /// Child command labels chosen in getAdoptedChildCommands by where the player is; the three
    /// arrays differ only in their third option.
    /// </summary>
    private string[] accOutside = new string[]{"Go and play ", "Stay close ", "Go inside "};
	private string[] accInside = new string[]{"Go and play ", "Stay close ", "Stay here "};
	private string[] accInside2 = new string[]{"Go and play ", "Stay close ", "Go home "};
    

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {

    }




   public void restoreNPCFavourDialog(NPCControl npc,int favour)
   {
   }

    /// <summary>
    /// Fills the player's two reply choices to a favour question in slots 1 and 2 of
    /// pbs.playerDialog; slot 0 is left alone. It must run after getNPCFavor, because it reads the
    /// favourType, favourObject, favourIsFedEx and favourObjectRequiresSpawn values that call sets.
    /// </summary>
    public void addPlayerAnswerDialog(NPCControl npc)
    {
        // "Sure! Take mine." is offered only when three things hold: the player already holds the
        // exact requested object, the object need not be spawned, and the favour is not a
        // fetch-and-deliver one. Otherwise a random yes line is used, while slot 2 always gets a
        // random no line.
        if ((pbs.hudcontrol.doesPlayerHaveThis((HUDControl.UIObjectID)npc.favourType, npc.favourObject) == true) && (pbs.favourObjectRequiresSpawn == false) && (npc.favourIsFedEx == false))
        {
            pbs.playerDialog[1] = "> Sure! Take mine.";
        }
        else
        {
            pbs.playerDialog[1] = "> " + getAffirmativePlayerResponse();
        }
        pbs.playerDialog[2] = "> " + getNegativePlayerResponse();
    }


    /// <summary>
    /// Bestie replies: slot 0 is cleared, and slots 1 and 2 get a random yes and no line from the
    /// bestie arrays through pbs.dialogControl.
    /// </summary>
    public void addPlayerBestieAnswerDialog(NPCControl npc)
    {
        pbs.playerDialog[0] = string.Empty;
        pbs.playerDialog[1] = "> " + pbs.dialogControl.getAffirmativeBestieResponse();
        pbs.playerDialog[2] = "> " + pbs.dialogControl.getNegativeBestieResponse();
    }

    /// <summary>
    /// Builds a salutation, a favour request and a parting. If getNPCFavor flagged hungerFavorSet,
    /// the line is a statement, not a question, so the favour is closed out at once. Otherwise
    /// ANSWER_YES_NO is appended and the player's reply choices are prepared now or deferred.
    /// </summary>
    public void getNPCFavourDialog(NPCControl npc)
    {
        // Both flags are raised up front; the hunger branch below switches favourPending back off.
        npc.dialogPending = true;
        npc.favourPending = true;
        otherDialog = npc.otherDialog;
        initDialog();
        splitString(getNPCSalutation(npc));
        // Must be cleared before getNPCFavor runs, because that method only ever sets it to true.
        hungerFavorSet = false;
        string addstring = getNPCFavor(npc, -1, -1);
        if (hungerFavorSet == true)
        {
            // getNPCFavor returns the hunger line before its own "*playername" replacement runs,
            // so the name is filled in here instead.
            addstring = addstring.Replace("*playername", pbs.hudcontrol.playerName.text);
            splitStringMaxLines(addstring, 4);
            // A hunger or mourning line asks nothing. The day's favour is therefore marked as
            // asked and completed, and no urgent follow-up is queued.
            npc.favourPending = false;
            npc.favourAskedToday = true;
            npc.favourAskedTodayComplete = true;
            npc.urgentStateFeedbackPending = false;

        }
        else
        {
            // The yes/no marker lands on the last page of the request, which may be split over
            // several pages of up to four lines.
            splitStringMaxLines(addstring + ANSWER_YES_NO, 4);
            //MUST ASSIGN TO PLAYER AFTER THIS IS CALLED!
            if (pbs.dialogSpeechControl.playerQuestion == 0)
            {
                // playerQuestion 0 lets the reply lines be written immediately; any other value
                // sets playerTaskAnswerPending instead so the answers are added later.
                addPlayerAnswerDialog(npc);
            }
            else
            {
                pbs.dialogSpeechControl.playerTaskAnswerPending = true;
            }
        }
        // Saved page index just past the request, i.e. the first parting page.
        // addPartingFavourAffirmative and addPartingFavourNegative take such an index as pos to
        // continue writing from there.
        npc.favourQuestionPos = otherDialogLen;
        splitString(getNPCParting(npc));
    }

	/// <summary>
	/// Asks for a town feature picked at random from pbs.townFeatureUI, with its request name in
	/// place of "*". The feature id is stored in npc.featureRequest so getNPCRequestCompleteDialog
	/// can name the same feature later.
	/// </summary>
	public void getNPCRequestDialog(NPCControl npc)
	{
		npc.dialogPending = true;
		otherDialog = npc.otherDialog;
		initDialog();
		splitString(getNPCSalutation(npc));

		string text = "You know it would be really lovely if the town had * again...";
		int feature = pbs.townFeatureUI.getRandomFeature();
		text = text.Replace("*",pbs.townFeatureUI.getFeatureNameRequest(feature));
		npc.featureRequest = feature;

		//UPDATE TEXT
		splitStringMaxLines(text, 4);
		// One past the request page, like favourQuestionPos in getNPCFavourDialog; the parting is
		// written from here.
		npc.favourQuestionPos = otherDialogLen;
		splitString(getNPCParting(npc));
	}

	/// <summary>
	/// Thanks the player for the feature saved in npc.featureRequest, which getNPCRequestDialog
	/// must have stored earlier for this NPC.
	/// </summary>
	public void getNPCRequestCompleteDialog(NPCControl npc)
	{
		npc.dialogPending = true;
		otherDialog = npc.otherDialog;
		initDialog();
		splitString(getNPCSalutation(npc));

		string text = "Thank you so much for the *! It's a lovely addition to the town.";
		text = text.Replace("*",pbs.townFeatureUI.getFeatureName(npc.featureRequest));

		//UPDATE TEXT
		splitStringMaxLines(text, 4);
		npc.favourQuestionPos = otherDialogLen;
		splitString(getNPCParting(npc));
	}

    /// <summary>
    /// Story page only, with no salutation or parting. It is a random childStory line where every
    /// "*" becomes "Dad" or "Mommy" according to pbs.playerOPC.cg.npcGender; favourQuestionPos ends
    /// up one past that page.
    /// </summary>
    public void getNPCStoryDialog(NPCControl npc)
    {
        npc.dialogPending = true;
        otherDialog = npc.otherDialog;
        initDialog();
        string tex = getNPCStory(npc);
        if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
        {
            tex = tex.Replace("*","Dad");
        }
        else
        {
            tex = tex.Replace("*","Mommy");
        }

        splitString(tex);
        npc.favourQuestionPos = otherDialogLen;
    }

    /// <summary>
    /// Salutation, then a gift offer tagged HAND_OVER_RANDOM_OBJECT_TO_PLAYER, then a parting.
    /// openInventoryPnt2 records the parting page's index, one past the offer.
    /// </summary>
    public void getNPCGiftDialog(NPCControl npc)
    {
        Debug.Log("Get NPC Gift Dialog");
        npc.dialogPending = true;
        otherDialog = npc.otherDialog;
        initDialog();
        splitString(getNPCSalutation(npc));
        splitString("Please accept this gift from me as a token of our friendship." + HAND_OVER_RANDOM_OBJECT_TO_PLAYER);
        npc.openInventoryPnt2 = otherDialogLen;
        splitString(getNPCParting(npc));
        // Time.time counts seconds since the game started, so this moves the urgent-feedback
        // timeout 14400 s, four hours of play, ahead.
        npc.urgentFeedbackTimeout = Time.time + 14400f;
    }

    /// <summary>
    /// A single page: a random angry line with "*tool" replaced by withTool. No salutation or
    /// parting is added.
    /// </summary>
    public void getNPCAngryDialog(NPCControl npc, string withTool)
    {
        npc.dialogPending = true;
        otherDialog = npc.otherDialog;
        initDialog();
        splitString(getNPCAngryFeedback(npc, withTool));
    }

    /// <summary>
    /// A single page from getNPCUrgent, which chooses between first-talk and repeat urgent lines.
    /// </summary>
    public void getNPCUrgentDialog(NPCControl npc)
    {
        npc.dialogPending = true;
        otherDialog = npc.otherDialog;
        initDialog();
        splitString(getNPCUrgent(npc));
    }

    /// <summary>
    /// Returns entry i of dt.child_options_learning with no range check; getChildDialog and
    /// getChildDialogFollowUp index the same array.
    /// </summary>
    public string getAdoptedChildHelpDirectives(int i)
    {
        return dt.child_options_learning[i];
    }

    /// <summary>
    /// Child greeting page ("Hey Dad" or "Hey Mommy"), then the chosen option text on pages of up
    /// to four lines. Option 0 is tagged SWITCH_DIALOG_TO_PLAYER and every other option
    /// END_SPEECH_DIALOG. Unlike the NPC builders, this method does not set dialogPending.
    /// </summary>
    public void getChildDialog(NPCControl npc, int childSays)
    {
        otherDialog = npc.otherDialog;
        initDialog();
        string od = "Hey *";
        if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
        {
            od = od.Replace("*","Dad");
        }
        else
        {
            od = od.Replace("*","Mommy");
        }
        splitString(od);
        if (childSays == 0)
        {
            
            splitStringMaxLines(dt.child_options_learning[childSays] + SWITCH_DIALOG_TO_PLAYER, 4);
        }
        else
        {
            splitStringMaxLines(dt.child_options_learning[childSays] + END_SPEECH_DIALOG, 4);
        }
    }

    /// <summary>
    /// Appends one more option page at the current cursor without clearing or reassigning
    /// otherDialog, so it continues the array the previous builder left; npc is not used.
    /// </summary>
    public void getChildDialogFollowUp(NPCControl npc, int childSays)
    {
        
        splitStringMaxLines(dt.child_options_learning[childSays] + END_SPEECH_DIALOG, 4);
    }


    /// <summary>
    /// Chooses an ordinary NPC's conversation in priority order: an open task follow-up, then an
    /// unfinished favour from today, then a possible hunger line, then a possible mourning comment,
    /// and finally normal feedback or chit-chat. The earlier branches either return or exclude the
    /// later ones, so one kind of content is built per call.
    /// </summary>
    public void getNPCDialog(NPCControl npc)
    {
        npc.dialogPending = true;
        Debug.Log("Get NPC Dialog ");
        otherDialog = npc.otherDialog;
        initDialog();
        // Drawn once up front. If the hunger branch is not taken, this same value later picks
        // normal feedback (below 0.6, about 60%) or chit-chat (about 40%).
        float j = UnityEngine.Random.value;
        //WHICH DIALOG DO WE NEED NEXT?
        if (npc.taskObject >= 0)
        {
            // taskObject is -1 when unset, which is what getNPCFavor's partner search looks for.
            // So a value of 0 or more means this NPC was given a task by another NPC's two-NPC
            // favour.
            Debug.Log("Task follow up");
            // Reset to -1 so no inventory pointer from an earlier conversation survives;
            // getNPCTaskFollowup may set it to 0 when the player lacks the object.
            npc.openInventoryPnt = -1;
            //WE SAY THIS IS FOLLOW UP
            splitString(getNPCSalutation(npc));
            string tff = getNPCTaskFollowup(npc);
            
            // getNPCTaskFollowup appends this marker only when the player holds the task object.
            // In that case thanks and a random gift offer follow; otherwise only the follow-up and
            // a parting are built.
            if (tff.Contains(this.HAND_OVER_TASK_OBJECT_TO_NPC))
            {
                splitString(tff);
                splitString(dt.getPartingThanksNew(npc));
                splitString("Do you want this?" + HAND_OVER_RANDOM_OBJECT_TO_PLAYER);
                splitString(getNPCParting(npc));
            }
            else
            {
                splitString(tff);
                splitString(getNPCParting(npc));

            }
        }
        else if ((npc.favourAskedToday == true) && (npc.favourAskedTodayComplete == false))
        {
            // A favour asked today but not yet completed gets a follow-up instead of fresh
            // content.
            Debug.Log("Favour follow up");
            npc.openInventoryPnt = -1;
            //WE SAY THIS IS FOLLOW UP
            splitString(getNPCSalutation(npc));
            string ff = getNPCFavorFollowup(npc);
            // Up to five lines per page here, so a long follow-up can spread over several pages
            // before the cursor is read below.
            splitStringMaxLines(ff,5);
            //IF WE HAVE ASKED FOR AN OBJECT, IT IS A ONE TIME ACQUSITION, NOW WE INSERT REWARD OBJECT
            if (ff.Contains(this.HAND_OVER_OBJECT_TO_NPC))
            {
                
                // The marker is present only when the player holds the favour object.
                // openInventoryPnt then points at the thanks page, and openInventoryPnt2 at the
                // page after the gift offer, which is the parting.
                npc.openInventoryPnt = otherDialogLen;
                splitString(dt.getPartingThanksNew(npc));
                splitString("Do you want this?" + HAND_OVER_RANDOM_OBJECT_TO_PLAYER);
                npc.openInventoryPnt2 = otherDialogLen;
            }
            //ELSE FAVOUR CAN BE MULTIPLE TIMES, NEED SOME ENCOURAGEMENT, TEND TO CENTRAL CORE, THIS CAN BE REPEATED
            splitString(getNPCParting(npc));
        }
        else
        {
                // Hunger chance in percent is (6 - hitPoints) * 20: hitPoints 4 gives 40, 3 gives
                // 60 and 2 gives 80, while 5 or more never gets here. An NPC that ate or was
                // force-fed today is skipped.
                if (npc.hitPoints < 5)
                {
                    int max = (6 - npc.hitPoints) * 20;
                    if (((int)(UnityEngine.Random.value * 100f) < max) && (npc.eatenToday == 0) && (npc.forceFedToday == 0))
                    {
                        splitString(getNPCSalutation(npc));
                        // j is reused as an index: 7, 8 or 9, the same hunger entries of
                        // favors_acquisitioning4 that getNPCFavor uses.
                        j = 7 + (int)(UnityEngine.Random.value * 3f);
                        string xx = dt.favors_acquisitioning4[(int)j];
                        if (xx.Contains("*playername"))
                        {
                            xx = xx.Replace("*playername", pbs.hudcontrol.playerName.text);
                        }
                        splitString(xx);
                        // The return skips mourning and all normal content for this talk.
                        splitString(getNPCParting(npc) + END_SPEECH_DIALOG);
                        return;


                    }
                }
			// NPCDiedGender is read from saved prefs: 0 means no death is recorded, 1 fills
			// "*gender" with "he" and any other positive value with "she". With a death recorded,
			// half of the remaining conversations become a mourning comment with "*name" filled
			// from the NPCDiedName pref.
			int gender = PreviewLabs.PlayerPrefs.GetInt("NPCDiedGender");
			if(UnityEngine.Random.value<0.5){
				if(gender>0){
					string mourningText = dt.mourningComments[(int)(UnityEngine.Random.value*dt.mourningComments.Length)];
					if(gender==1){
						mourningText = mourningText.Replace("*gender","he");
					} else {
						mourningText = mourningText.Replace("*gender","she");
					}
					mourningText = mourningText.Replace("*name", PreviewLabs.PlayerPrefs.GetString("NPCDiedName"));
					splitString(mourningText);
					splitString(getNPCParting(npc) + END_SPEECH_DIALOG);
					return;
				}
			}


            //WEIGHT STANDARD DIALOG
            //NORMAL DIALOG HAS MORE TEXT IN DIALOG BOX
            if (j < 0.6f)
            {
            
                // Normal feedback uses pages of up to four lines; a HYPER NPC has a further 50%
                // chance of a second feedback page.
                splitString(getNPCSalutation(npc));

                splitStringMaxLines(getNPCNormalFeedback(npc),4);
                //HYPER PERSONALITIES TALK MORE OFTEN
                if ((npc.personality == NPCControl.personalityType.HYPER) && (UnityEngine.Random.value < 0.5f))
                {
                    splitStringMaxLines(getNPCNormalFeedback(npc),4);
                }

                splitString(getNPCParting(npc));
            }
            //CHIT CHAT HAS SHORTER LINES
            else
            {
                // Chit-chat branch, taken when j is 0.6 or more, with the same four-line paging
                // and the same extra page for HYPER NPCs.
                splitString(getNPCSalutation(npc));
            
                splitStringMaxLines(getNPCChitChat(npc),4);
                //HYPER PERSONALITIES TALK MORE OFTEN
                if ((npc.personality == NPCControl.personalityType.HYPER) && (UnityEngine.Random.value < 0.5f))
                {
                    splitStringMaxLines(getNPCChitChat(npc),4);
                }
                splitString(getNPCParting(npc));
            }
        }
    }

    /// <summary>
    /// Clears the first eight player reply slots (so playerDialog needs at least eight) and resets
    /// the speech control. It then appends thanks, a random gift offer and a parting at the current
    /// cursor. It neither reassigns otherDialog nor calls initDialog, so it continues the array and
    /// position the last builder left.
    /// </summary>
    public void setNPCFavourGiftResponse(NPCControl npc)
    {
        for (int i = 0; i < 8; i++)
        {
            pbs.playerDialog[i] = string.Empty;
        }
        pbs.dialogSpeechControl.resetNPCDialog();
        splitString(dt.getPartingThanksNew(npc));
        splitString("Do you want this?" + HAND_OVER_RANDOM_OBJECT_TO_PLAYER);
        splitString(getNPCParting(npc));
    }

    //THIS IS IF NPC IS SET TO SPECIAL CHARACTER TYPE! THESE HAVE CUSTOM DIALOG
    public void getNPCCharacterDialog(NPCControl npc, NPCControl.characterType type, int talkPhase)
    {
        Debug.Log("Get NPC Character Dialog ");
        string od = string.Empty;
        npc.dialogPending = true;
        otherDialog = npc.otherDialog;
        initDialog();
        switch (type)
        {
            case NPCControl.characterType.ADOPTION_WOMAN:
                {
                    splitString(string.Empty);
                    npc.favourType = NPCControl.favourTypes.ADOPT; //SHE HANDS OVER THE ADOPTION PAPERS, THE PLAYER PICKS A CHILD WITH THEM
                    npc.favourObject = 0;
                    // If the player already holds the adoption papers (ADOPT object 0), the page
                    // just ends the speech. Otherwise it carries HAND_OVER_OBJECT_TO_PLAYER, with
                    // favourType and favourObject above naming that object.
                    string papers = pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.ADOPT, 0) ? END_SPEECH_DIALOG : HAND_OVER_OBJECT_TO_PLAYER;
                    // Phase 0 uses the Init text and phase 1 the regular text. Any later phase
                    // thanks the player with the adopted child's name, which needs
                    // pbs.adoptedChild to be set.
                    if (talkPhase == 0)
                    {
                        splitStringMaxLines(dt.adoptionWomanTextInit + papers, 5);
                    }
                    else if (talkPhase == 1)
                    {
                        splitStringMaxLines(dt.adoptionWomanText + papers, 5);
                    }
                    else
                    {
                        string naming = dt.adoptionWomanThanksText;
                        naming = naming.Replace("*", pbs.adoptedChild.GetComponent<NPCControl>().characterName);
                        splitStringMaxLines(naming + END_SPEECH_DIALOG, 5);
                    }
                    splitString(getNPCParting(npc));
                    break;
                }
			// Each traveller type gives its Init text in phase 0 and its regular text in any other
			// phase. Each text ends in END_SPEECH_DIALOG, and no parting is added.
			case NPCControl.characterType.ARTIST_TRAVELLER:
				{
					splitString(string.Empty);
					if (talkPhase == 0)
					{
						splitStringMaxLines(dt.artistTravellerTextInit + END_SPEECH_DIALOG, 5);
					}
					else 
					{
						splitStringMaxLines(dt.artistTravellerText + END_SPEECH_DIALOG, 5);
					}
					break;
				}
			case NPCControl.characterType.BOTANIST_TRAVELLER:
				{
					splitString(string.Empty);
					if (talkPhase == 0)
					{
						splitStringMaxLines(dt.botanistTravellerTextInit + END_SPEECH_DIALOG, 5);
					}
					else 
					{
						splitStringMaxLines(dt.botanistTravellerText + END_SPEECH_DIALOG, 5);
					}
					break;
				}
			case NPCControl.characterType.FLEA_MARKET_TRAVELLER:
				{
					splitString(string.Empty);
					if (talkPhase == 0)
					{
						splitStringMaxLines(dt.marketTravellerTextInit + END_SPEECH_DIALOG, 5);
					}
					else 
					{
						splitStringMaxLines(dt.marketTravellerText + END_SPEECH_DIALOG, 5);
					}
					break;
				}
                
            // Every fortune-teller page names the mineral pbs.tentControl.fortuneTellerObject in
            // place of "*". Phases 0 and 4 have fixed texts; any other phase depends on whether
            // the player carries that mineral.
            case NPCControl.characterType.FORTUNE_TELLER:
                {
                    splitString(string.Empty);
                    if(talkPhase==0){
                        string t = dt.fortuneTeller0;
                        
                        t = t.Replace("*",pbs.mineralControl.getMineralName(pbs.tentControl.fortuneTellerObject));
                        splitStringMaxLines(t + END_SPEECH_DIALOG, 4);
                    } else if(talkPhase==4){
                         // Phase 4 repeats the final text and re-applies phase 4, the "tentTalk"
                         // pref and the 0.05 luck value.
                         string t = dt.fortuneTeller3;
                        
                        t = t.Replace("*",pbs.mineralControl.getMineralName(pbs.tentControl.fortuneTellerObject));
                        splitStringMaxLines(t + END_SPEECH_DIALOG, 4);
                        pbs.tentControl.talkPhase = talkPhase;
                        PreviewLabs.PlayerPrefs.SetInt("tentTalk", talkPhase);
                        pbs.luckValue = 0.05f;
                    }
                    else if (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.MINERAL, pbs.tentControl.fortuneTellerObject))
                    {
                        // The player has the mineral. The request page is tagged
                        // HAND_OVER_OBJECT_TO_NPC and followed by the final text, and the tent
                        // moves to phase 4 both in memory and in prefs. favourType and
                        // favourObject name the mineral being taken, and openInventoryPnt is set
                        // one past the last page written.
                        string t = dt.fortuneTeller2;
                        
                        t = t.Replace("*",pbs.mineralControl.getMineralName(pbs.tentControl.fortuneTellerObject));
                        splitStringMaxLines(t + HAND_OVER_OBJECT_TO_NPC, 4);
                            t = dt.fortuneTeller3;
                        
                        t = t.Replace("*",pbs.mineralControl.getMineralName(pbs.tentControl.fortuneTellerObject));
                        splitStringMaxLines(t, 4);
                        pbs.tentControl.talkPhase = 4;
                        PreviewLabs.PlayerPrefs.SetInt("tentTalk", 4);
                        pbs.luckValue = 0.05f;
                        //INSERT FAKE DIALOG OPTIONS
                        splitStringMaxLines(getNPCParting(npc) + END_SPEECH_DIALOG,3);
                        npc.favourType = NPCControl.favourTypes.MINERAL;
                        npc.favourObject = pbs.tentControl.fortuneTellerObject;
                        npc.openInventoryPnt = otherDialogLen;
                        Debug.Log("npc.openInventoryPnt " + npc.openInventoryPnt);
                    }
                    else
                    {
                        // Without the mineral, only the fortuneTeller1 text with the mineral name
                        // is given, and the speech ends.
                        string t = dt.fortuneTeller1;
                        
                        t = t.Replace("*",pbs.mineralControl.getMineralName(pbs.tentControl.fortuneTellerObject));
                        splitStringMaxLines(t + END_SPEECH_DIALOG, 4);
                    }
                    
                    
                    break;
                }
            // On every talk the curator copies talkPhase to pbs.museumCurator, clears
            // pbs.qc.questTalk and sets tutorial point 31. It then picks one branch: donation
            // thanks, the phase-0 introduction, a quest step matched by quest number and phase, or
            // a default line.
            case NPCControl.characterType.MUSEUM_CURATOR:
                {
                    Debug.Log("Get Museum Curator talk");
                    pbs.museumCurator.talkPhase = talkPhase;
                    pbs.qc.questTalk = false;
                    pbs.tutorialControl.setTutorialPoint(31);

                    splitString(string.Empty);
                    // Donation thanks run only in phase 2 with a recorded donation.
                    // lastDonatedItemID 7 takes the bug path, 8 the mineral path and any other
                    // value the plant path, with donatedItemType naming the exact object. Each
                    // path resets lastDonatedItemID to -1, so a later phase-2 talk without a new
                    // donation falls through to the other branches.
                    if ((talkPhase == 2) && (pbs.hudcontrol.lastDonatedItemID != -1))
                    {
                        od = dt.museumCuratorThanksText0;
                        string name = "Bug";
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        //IT IS BUG
                        if (pbs.hudcontrol.lastDonatedItemID == 7)
                        {
                            // The "?" in the thanks text becomes the critter's name, and its
                            // trivia follows on pages of up to three lines.
                            od = od.Replace("?", pbs.aic.getCritterName(pbs.hudcontrol.donatedItemType));
                            splitString(od);
                            od = pbs.aic.getCritterTrivia(pbs.hudcontrol.donatedItemType);
                            //gets trivia
                            splitStringMaxLines(od, 3);
                            //if complete use the complete one bug
                            if (pbs.museumCollections.getBugCollectionComplete() == true)
                            {
                                // The donation completed the collection, so a completion page is
                                // added. The break leaves the whole switch and skips the generic
                                // thanks page at the end of this branch.
                                od = od.Replace("*", name);
                                splitString(od);
                                //final text
                                splitStringMaxLines(dt.museumCuratorBugCollectionComplete + END_SPEECH_DIALOG, 3);
                                talkPhase = 1;
                                pbs.hudcontrol.lastDonatedItemID = -1;
                                break;
                            }

                        }
                        else if (pbs.hudcontrol.lastDonatedItemID == 8)
                        {
                            od = od.Replace("?", pbs.mineralControl.getMineralName(pbs.hudcontrol.donatedItemType));
                            splitString(od);
                            name = "Mineral";
                            od = pbs.mineralControl.getMineralTrivia(pbs.hudcontrol.donatedItemType);
                            //gets trivia
                            splitStringMaxLines(od, 3);
                            //if complete use the complete one bug
                            if (pbs.museumCollections.getMineralCollectionComplete() == true)
                            {
                                od = od.Replace("*", name);
                                splitString(od);
                                //final text
                                splitStringMaxLines(dt.museumCuratorMineralCollectionComplete + END_SPEECH_DIALOG, 3);
                                talkPhase = 1;
                                pbs.hudcontrol.lastDonatedItemID = -1;
                                break;
                            }

                        }
                        else
                        {
                            od = od.Replace("?", pbs.plantControl.getPlantName(pbs.hudcontrol.donatedItemType));
                            splitString(od);
                            od = pbs.plantControl.getPlantTrivia(pbs.hudcontrol.donatedItemType);
                            //gets trivia
                            splitStringMaxLines(od, 3);
                            name = "Plant";
							if (pbs.museumCollections.getPlantCollectionComplete() == true)
							{
								od = dt.museumCuratorThanksText1;
								od = od.Replace("*", name);
								splitString(od);
								//final text
								splitStringMaxLines(dt.museumCuratorPlantCollectionComplete + END_SPEECH_DIALOG, 3);
								talkPhase = 1;
								pbs.hudcontrol.lastDonatedItemID = -1;
								break;
							}
                        }
                        // Generic closing for a donation that did not complete a collection; "*"
                        // becomes "Bug", "Mineral" or "Plant" as set in the path above.
                        od = dt.museumCuratorThanksText1;
                        od = od.Replace("*", name);
                        splitString(od + END_SPEECH_DIALOG);
                        talkPhase = 1;
                        pbs.hudcontrol.lastDonatedItemID = -1;


                    }
                    else if (talkPhase == 0)
                    {

                        // First talk: five introduction pages, after which phase 1 is stored both
                        // on pbs.museumCurator and in the "MuseumTalk" pref.
                        od = dt.museumCuratorText0;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitStringMaxLines(od, 3);
                        splitStringMaxLines(dt.museumCuratorText1, 3);
                        splitStringMaxLines(dt.museumCuratorText2, 3);
                        splitStringMaxLines(dt.museumCuratorText3, 3);
                        splitStringMaxLines(dt.museumCuratorText4 + END_SPEECH_DIALOG, 3);
                        pbs.museumCurator.talkPhase = 1;
                        PreviewLabs.PlayerPrefs.SetInt("MuseumTalk", 1);
                    }
                    else if ((pbs.qc.questNumber == 0) && (pbs.qc.questPhase == 2))
                    {
                        // Quest steps follow one pattern. A page tagged HAND_OVER_OBJECT_TO_NPC
                        // goes with favourType and favourObject naming what the curator takes. A
                        // page tagged HAND_OVER_QUEST_OBJECT_TO_PLAYER goes with
                        // pbs.qc.questObject naming what the player receives.
                        od = dt.getQuestString(0) + HAND_OVER_OBJECT_TO_NPC;
                        splitStringMaxLines(od, 3);
                        splitStringMaxLines(dt.getQuestString(1), 3);
                        splitStringMaxLines(dt.getQuestString(2) + END_SPEECH_DIALOG, 3);
                        npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
                        npc.favourObject = 0;
                        npc.handOverObject = true;

                    }
					//PROJECTOR
					else if ((pbs.qc.questNumber == 0) && (pbs.qc.questPhase == 4))
					{
						od = dt.getQuestString(3) + HAND_OVER_OBJECT_TO_NPC;
						splitStringMaxLines(od, 3);
						splitStringMaxLines(dt.getQuestString(4), 3);
						splitStringMaxLines(dt.getQuestString(5) + HAND_OVER_QUEST_OBJECT_TO_PLAYER, 3);
						splitStringMaxLines(getNPCParting(npc) + END_SPEECH_DIALOG, 3);
						npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
						npc.favourObject = 1;
						pbs.qc.questObject=2;
						npc.handOverObject = true;
						
					}	
					//POT LID
					else if ((pbs.qc.questNumber == 0) && (pbs.qc.questPhase == 8))
					{
						od = dt.getQuestString(6) + HAND_OVER_OBJECT_TO_NPC;
						splitStringMaxLines(od, 3);
						splitStringMaxLines(dt.getQuestString(11), 3);
						splitStringMaxLines(dt.getQuestString(12), 3);
						splitStringMaxLines(dt.getQuestString(13) + END_SPEECH_DIALOG, 3);
						npc.favourType = NPCControl.favourTypes.PLANT;
						npc.favourObject = 29;
						npc.handOverObject = true;
					}
                    else if ((pbs.qc.questNumber == 0) && (pbs.qc.questPhase == 11) && (pbs.isInside==false))
                    {
                        // Phases 10 and 11 of quest 0 give the same two pages, but only outdoors;
                        // indoors they fall through to the default line.
                        splitStringMaxLines(dt.getQuestString(14), 5);
                        splitStringMaxLines(dt.getQuestString(15) + END_SPEECH_DIALOG, 5);


                    }
					else if ((pbs.qc.questNumber == 0) && (pbs.qc.questPhase == 10) && (pbs.isInside==false))
					{
						splitStringMaxLines(dt.getQuestString(14), 5);
						splitStringMaxLines(dt.getQuestString(15) + END_SPEECH_DIALOG, 5);
						
						
					}
					//BANDAGES
					else if ((pbs.qc.questNumber == 0) && (pbs.qc.questPhase == 12) && (pbs.isInside==false))
					{
						splitStringMaxLines(dt.getQuestString(16) + HAND_OVER_OBJECT_TO_NPC, 5);
						splitStringMaxLines(dt.getQuestString(17), 4);
						splitStringMaxLines(dt.getQuestString(18) + END_SPEECH_DIALOG, 4);
						npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
						npc.favourObject = 4;
						npc.handOverObject = true;
					}
					else if ((pbs.qc.questNumber == 1) && (pbs.qc.questPhase == 2)&&(pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS,6)==true))
					{
						// This step is taken only when the player holds quest object 6, which is
						// also the object taken here; quest object 7 is handed back.
						od = dt.getQuestString(0) + HAND_OVER_OBJECT_TO_NPC;
						splitStringMaxLines(od, 3);
						splitStringMaxLines(dt.getQuestString(1), 3);
						splitStringMaxLines(dt.getQuestString(2), 3);
						splitStringMaxLines(dt.getQuestString(3)+ HAND_OVER_QUEST_OBJECT_TO_PLAYER, 3);
						splitStringMaxLines(getNPCParting(npc) + END_SPEECH_DIALOG, 3);
						npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
						npc.favourObject = 6;
						npc.handOverObject = true;
						pbs.qc.questObject = 7;
						
					}
					//CAMERA
					else if ((pbs.qc.questNumber == 1) && (pbs.qc.questPhase == 15))
					{
						od = dt.getQuestString(26) + HAND_OVER_OBJECT_TO_NPC;
						splitStringMaxLines(od, 3);
						splitStringMaxLines(dt.getQuestString(27), 3);
						splitStringMaxLines(dt.getQuestString(28), 3);
						splitStringMaxLines(dt.getQuestString(29), 3);
						splitStringMaxLines(dt.getQuestString(30) + END_SPEECH_DIALOG, 3);
						npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
						npc.favourObject = 10;
						
					}
                    else
                    {

                        // Default curator line with the player's title filled in.
                        od = dt.museumCuratorText5;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitString(od + END_SPEECH_DIALOG);
                    }
                    break;
                }
            // Phase 0 is a five-page introduction. Any later phase gives realEstateText6 with the
            // title; nothing here stores a new phase.
            case NPCControl.characterType.REAL_ESTATE_AGENT:
                {
                    Debug.Log("Get Museum Curator talk");

                    splitString(string.Empty);
                    if (talkPhase == 0)
                    {
						splitStringMaxLines(dt.realEstateText1, 3);
						splitStringMaxLines(dt.realEstateText2, 3);
						splitStringMaxLines(dt.realEstateText3, 3);
						splitStringMaxLines(dt.realEstateText4, 3);
						splitStringMaxLines(dt.realEstateText5 + END_SPEECH_DIALOG, 3);
                    }
                    else
                    {
                        od = dt.realEstateText6;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitString(od + END_SPEECH_DIALOG);
                    }
                    break;
                }
            // Same shape as the real estate agent: a four-page introduction in phase 0, then a
            // single titled line.
            case NPCControl.characterType.BANK_TELLER:
                {
                    Debug.Log("Get Museum Curator talk");

                    splitString(string.Empty);
                    if (talkPhase == 0)
                    {
                        splitStringMaxLines(dt.bankTellerText1, 3);
						splitStringMaxLines(dt.bankTellerText2, 3);
						splitStringMaxLines(dt.bankTellerText3, 3);
						splitStringMaxLines(dt.bankTellerText4 + END_SPEECH_DIALOG, 3);
                    }
                    else
                    {
                        
                        od = dt.bankTellerText5;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitString(od + END_SPEECH_DIALOG);
                    }
                    break;
                }
            // Besides the introduction in phase 0 and the default line, the shopkeeper handles
            // quest 1 phases 3, 5 and 12 with the same hand-over pairing as the curator. questTalk
            // is cleared on every talk.
            case NPCControl.characterType.SHOPKEEPER:
                {
                    splitString(string.Empty);
					pbs.qc.questTalk = false;
                    if (talkPhase == 0)
                    {
                        od = dt.shopKeeperText1;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitStringMaxLines(od, 3);
                        splitStringMaxLines(dt.shopKeeperText2 , 3);
                        splitStringMaxLines(dt.shopKeeperText3 , 3);
                        splitStringMaxLines(dt.shopKeeperText4 , 3);
                        splitStringMaxLines(dt.shopKeeperText5 , 3);
                        splitStringMaxLines(dt.shopKeeperText6 + END_SPEECH_DIALOG, 3);
                    }
                    //CLAY
                    else if (pbs.qc.questNumber == 1 && pbs.qc.questPhase == 3)
                    {
                        splitStringMaxLines(dt.getQuestString(4), 4);
                        splitStringMaxLines(dt.getQuestString(5) + HAND_OVER_OBJECT_TO_NPC, 4);
                        splitStringMaxLines(dt.getQuestString(6) + END_SPEECH_DIALOG, 4);
                        npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
                        npc.favourObject = 7;
                        npc.handOverObject = true;
                    }
					//TOOTHBRUSH AND PASTE
					else if (pbs.qc.questNumber == 1 && pbs.qc.questPhase == 5)
					{
						splitStringMaxLines(dt.getQuestString(7), 4);
						splitStringMaxLines(dt.getQuestString(8), 4);
						splitStringMaxLines(dt.getQuestString(9), 4);
						splitStringMaxLines(dt.getQuestString(10), 4);
						splitStringMaxLines(dt.getQuestString(11) + HAND_OVER_QUEST_OBJECT_TO_PLAYER, 4);
						splitStringMaxLines(getNPCParting(npc) + END_SPEECH_DIALOG, 3);
						npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
						pbs.qc.questObject = 8;
						npc.handOverObject = true;						
					}
                    //PANS
                    else if (pbs.qc.questNumber == 1 && pbs.qc.questPhase == 12)
                    {
                        splitStringMaxLines(dt.getQuestString(21) + HAND_OVER_OBJECT_TO_NPC, 4);
                        splitStringMaxLines(dt.getQuestString(22), 4);
                        splitStringMaxLines(dt.getQuestString(23), 4);
                        splitStringMaxLines(dt.getQuestString(24), 4);
                        splitStringMaxLines(dt.getQuestString(25), 4);
                        splitStringMaxLines(getNPCParting(npc) + END_SPEECH_DIALOG, 3);
                        npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
                        npc.favourObject = 9;
                    }

                    else
                    {

                        od = dt.shopKeeperText7;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitString(od + END_SPEECH_DIALOG);
                    }
                    break;
                }
            // Same shape as the shopkeeper's introduction and default line, without quest steps.
            case NPCControl.characterType.SELLKEEPER:
                {
                    splitString(string.Empty);
                    if (talkPhase == 0)
                    {
                        od = dt.sellKeeperText1;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitStringMaxLines(od, 3);
                        splitStringMaxLines(dt.sellKeeperText2, 3);
                        splitStringMaxLines(dt.sellKeeperText3, 3);
                        splitStringMaxLines(dt.sellKeeperText4, 3);
                        splitStringMaxLines(dt.sellKeeperText5, 3);
                        splitStringMaxLines(dt.sellKeeperText6 + END_SPEECH_DIALOG, 3);
                    }
                    else
                    {
                        
                        od = dt.sellKeeperText7;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitString(od + END_SPEECH_DIALOG);
                    }

                    break;
                }
            // Same shape again for the clothes store keeper.
            case NPCControl.characterType.CLOTHESSTOREKEEPER:
                {
                    splitString(string.Empty);
                    if (talkPhase == 0)
                    {
                        od = dt.clothesKeeperText1;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitStringMaxLines(od, 3);
                        splitStringMaxLines(dt.clothesKeeperText2, 3);
                        splitStringMaxLines(dt.clothesKeeperText3, 3);
                        splitStringMaxLines(dt.clothesKeeperText4, 3);
                        splitStringMaxLines(dt.clothesKeeperText5, 3);
                        splitStringMaxLines(dt.clothesKeeperText6 + END_SPEECH_DIALOG, 3);
                    }
                    else
                    {                        
                        od = dt.clothesKeeperText7;
                        if (pbs.playerOPC.cg.npcGender == 0)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitString(od + END_SPEECH_DIALOG);
                    }

                    break;
                }
            // Two modes. Tutorial dialog is used when the outdoor tutorial is on and the player is
            // outside, or when the house tutorial is in phases 1 to 13 and the player is in room
            // 0. Otherwise general talk is used. Because && binds tighter than ||, the condition
            // reads as exactly those two alternatives.
            case NPCControl.characterType.MRSMOTTERSHEAD:
                {
                    Debug.Log("Init talk "+ talkPhase);
                    //NORMAL DIALOG BELOW
                    od = string.Empty;
                    
                    //INSIDE, OUTSIDE
                    //OUTSIDE TUTORIAL DIALOG
                    if ((pbs.mrsMottershead.tutorialOn == true) && (pbs.isInside == false) ||
                        ((pbs.mrsMottershead.houseTutorialPhase > 0) && (pbs.mrsMottershead.houseTutorialPhase < 14) && (pbs.insideRoomID == 0)))
                    {
                        splitString(string.Empty);
                        od = dt.getNextTutorial(talkPhase);

                        // Tutorial step 4 may hand over a furniture item, but only while the
                        // "MMHO" pref is false. It then gives step 5, or entry 13 instead when the
                        // player's pockets are full.
                        if (talkPhase == 4)
                        {
                            //ESSENTIALS
                            if (PreviewLabs.PlayerPrefs.GetBool("MMHO") == false)
                            {
                                od += HAND_OVER_RANDOM_FURNITURE_OBJECT_TO_PLAYER;
                            }
                            splitStringMaxLines(od, 3);
                            if (pbs.hudcontrol.arePocketsFull() == false)
                            {
                                splitStringMaxLines(dt.getNextTutorial(talkPhase + 1) + END_SPEECH_DIALOG, 3);
                            }
                            else
                            {
                                splitStringMaxLines(dt.getNextTutorial(13) + END_SPEECH_DIALOG, 3);
                            }
                        }
                        else
                        {
                            splitStringMaxLines(od + END_SPEECH_DIALOG, 4);
                        }
                        break;
                    }
                    //INSIDE GENERAL

                    splitString(string.Empty);
                    // General talk in phase 0: five introduction pages, after which the saved talk
                    // phase moves to 1 and a parting closes the speech.
                    if (talkPhase == 0)
                    {
                        od = dt.mrsMottersheadText1;
                        if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
                        {
                            od = od.Replace("*", "Mr.");
                        }
                        else
                        {
                            od = od.Replace("*", "Ms.");
                        }
                        splitString(od);
                        splitString(dt.mrsMottersheadText2);
                        splitString(dt.mrsMottersheadText3);
                        splitString(dt.mrsMottersheadText4);
                        splitString(dt.mrsMottersheadText5);
                        PreviewLabs.PlayerPrefs.SetInt("mrsMottersheadTalkPhase", 1);
                        Debug.Log("Mrs M dialog setup");
                        splitStringMaxLines(getNPCParting(npc) + END_SPEECH_DIALOG, 3);
                    }
                    //LUMBER DELIVERED, SNAFU
                    else
                    {

                        //#1 TOTAL LUMBER 400
                        if ((pbs.hudcontrol.getTotalLumber() >= pbs.tutorialControl.getTotalLumberNeeded()) ||
                        //#2 OR, FOR SOME REASON, IS IT NOT REGISTERING
                         (PreviewLabs.PlayerPrefs.GetBool("LumberDelivered") == true))
                        {
                            // Reached when total lumber meets the required amount or the
                            // "LumberDelivered" pref is set. With full pockets the player is asked
                            // to drop something and nothing is handed over. Otherwise the deed
                            // (DEED object 0) is tagged for hand-over and lumberDeliveredPending
                            // is raised.
                            od = string.Empty;
                            if (pbs.hudcontrol.arePocketsFull() == true)
                            {
                                od = dt.getNextTutorialDialog(18);
                                splitStringMaxLines(od, 3);
                                od = "Oh! Your pockets are full. Please drop something so I can give you the deed." + END_SPEECH_DIALOG;
                                splitStringMaxLines(od, 3);
                            }
                            else
                            {
                                od = dt.getNextTutorialDialog(18) + HAND_OVER_OBJECT_TO_PLAYER;
                                npc.favourType = NPCControl.favourTypes.DEED;
                                npc.favourObject = 0;
                                splitStringMaxLines(od, 3);
                                od = dt.getNextTutorialDialog(19) + END_SPEECH_DIALOG;
                                splitStringMaxLines(od, 3);
                                pbs.dialogSpeechControl.lumberDeliveredPending = true;
                            }
                        }
                        else if ((PreviewLabs.PlayerPrefs.GetInt("HPGift") == 2) && (pbs.hudcontrol.arePocketsFull() == false))
                        {

                            // Reached when the "HPGift" pref is 2 and the pockets have room.
                            // "*title" and "*num" (the "HP" pref value) are filled in, a furniture
                            // item is tagged for hand-over, and hpGiftDeliveredPending is raised.
                            od = string.Empty;
                            od = dt.presentHPGift;
                            if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
                            {
                                od = od.Replace("*title", "Mr.");
                            }
                            else
                            {
                                od = od.Replace("*title", "Ms.");
                            }
                            od = od.Replace("*num", string.Empty + PreviewLabs.PlayerPrefs.GetInt("HP"));
                            od = od + HAND_OVER_RANDOM_FURNITURE_OBJECT_TO_PLAYER;
                            splitStringMaxLines(od, 3);
                            od = dt.presentHPGift2 + END_SPEECH_DIALOG;
                            splitStringMaxLines(od, 3);
                            pbs.dialogSpeechControl.hpGiftDeliveredPending = true;

                        }
                        //NO DELIVERED LUMBER, NORMAL DIALOG!
                        else
                        {
							// Set for quest 1 phase 10 when the player's first reply line contains
							// "my part". It suppresses both the salary check and the default text,
							// so od stays empty and the final page carries only END_SPEECH_DIALOG.
							bool conversationSwitch = false;
							if(pbs.qc.questNumber==1 && pbs.qc.questPhase==10 && pbs.playerDialog[0].Contains("my part"))
							{
								conversationSwitch = true;
							}
                            //SALARY CHECK
                            if (((pbs.dailySalaryDue == true) || (pbs.dailyEventPending == true)) && (conversationSwitch==false))
                            {
                                // The salary text is built first, then createDailyEvent runs
                                // before getDailyEventDialog reads pbs.swarmType, swarmLocation
                                // and swarmReward. The event text becomes od and is written as the
                                // final page below.
                                od = string.Empty;
                                od = getDailySalaryDialog(true) + "...";
								pbs.dailyEventPending = true;
 
								
                                Debug.Log("Get daily salary dialog");
                              	pbs.createDailyEvent();
                                splitStringMaxLines(od, 3);
                                int day = PreviewLabs.PlayerPrefs.GetInt("Day");
                                // On day 2 (the "Day" pref) one extra tutorial page follows the
                                // salary text.
                                if (day == 2)
                                {
                                    splitStringMaxLines(dt.getNextTutorialDialog(33), 3);
                                }
                                //there is an event
                                od = dt.getDailyEventDialog(pbs.swarmType, pbs.swarmLocation, pbs.swarmReward);
                                pbs.dailyEventPending = false;
                            }
                        
                            else if (conversationSwitch == false)
                            {
                                // Quest 0 phase 5 with quest object 2 in hand: that object is
                                // taken, five pages follow, and quest object 3 is handed to the
                                // player. The break exits the switch, so the titled final page
                                // below is not added.
                                if ((pbs.qc.questNumber == 0) && (pbs.qc.questPhase == 5) && (pbs.hudcontrol.doesPlayerHaveThis(HUDControl.UIObjectID.QUEST_OBJECTS, 2) == true))
                                {
                                    od = string.Empty;
                                    //FARMER TALK DATA
                                    od = dt.getQuestString(6) + HAND_OVER_OBJECT_TO_NPC;
                                    splitStringMaxLines(od, 3);
                                    npc.favourType = NPCControl.favourTypes.QUEST_OBJECTS;
                                    npc.favourObject = 2;
                                    splitStringMaxLines(dt.getQuestString(7), 3);
                                    splitStringMaxLines(dt.getQuestString(8), 3);
                                    splitStringMaxLines(dt.getQuestString(9), 3);
                                    splitStringMaxLines(dt.getQuestString(10) + HAND_OVER_QUEST_OBJECT_TO_PLAYER, 3);
                                    splitStringMaxLines(getNPCParting(npc) + END_SPEECH_DIALOG, 3);
                                    pbs.qc.questObject = 3;
                                    break;
                                }
                                else
                                {
                                    //DEFAULT MESSAGE IS TO BUY LUMBER
                                    //AFTER THIS CHANGE IF CONTINGENCIES
                                    od = string.Empty;
                                
                                    //INIT TALK, NOT TUTORIAL
                                    od = dt.getNextTutorial(7);
                                //PEOPLE ARE COMING TO TOWN
                                if (pbs.swarmTotal > 0)
                                {
                                    //a bug swarm!
                                    if (pbs.swarmType <= 3)
                                    {
                                        // Swarm types 0 to 3 use tutorial entry 10 and fill
                                        // "*bugs"; higher types use entry 11 and fill "*items".
                                        // Both show the reward in "*bonus".
                                        od = dt.getNextTutorial(10);
                                        od = od.Replace("*bugs", pbs.dialogControl.dt.getDailyEventName(pbs.swarmType));
                                        od = od.Replace("*bonus", string.Empty + pbs.swarmReward);
                                    }
                                    else
                                    {//new items are coming, better then bugs
                                        od = dt.getNextTutorial(11);
                                        od = od.Replace("*items", pbs.dialogControl.dt.getDailyEventName(pbs.swarmType));
                                        od = od.Replace("*bonus", string.Empty + pbs.swarmReward);
                                    }
                                }
                                else if (pbs.adoptionWoman.activeSelf == true)
                                {
                                    // Without a swarm, the first true check wins: an active
                                    // adoption woman gives entry 8, an active tent entry 9, and
                                    // the "Lottery" pref entry 12. If none holds, entry 7 set
                                    // above remains.
                                    od = dt.getNextTutorial(8);
                                }
                                else if (pbs.generatedTown.tent.activeSelf == true)
                                {
                                    od = dt.getNextTutorial(9);
                                }
                                else if ((PreviewLabs.PlayerPrefs.GetBool("Lottery") == true))
                                {
                                    od = dt.getNextTutorial(12);
                                }
                                }   
                            }
                            // Title replacement and the final page apply to every general-talk
                            // outcome that did not break out earlier, including the daily event
                            // text.
                            if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
                            {
                                od = od.Replace("*", "Mr.");
                            }
                            else
                            {
                                od = od.Replace("*", "Ms.");
                            }
                            splitStringMaxLines(od + END_SPEECH_DIALOG, 3);
                        }
                    }
                    break;
                }

        }
    }

    public void setNPCDialog(NPCControl npc)
    {
        // Only points otherDialog at the NPC's array; the cursor and the contents are left as they
        // are.
        otherDialog = npc.otherDialog;
    }

    public string getAffirmativePlayerResponse()
    {
        // Random yes line for the player's favour reply; the no and bestie pickers below work the
        // same way on their own arrays.
        return (dt.affirmatives[(int)(UnityEngine.Random.value * dt.affirmatives.Length)]);
    }


    public string getNegativePlayerResponse()
    {
        return (dt.negatives[(int)(UnityEngine.Random.value * dt.negatives.Length)]);
    }

    public string getAffirmativeBestieResponse()
    {
        return (dt.affirmativesBestie[(int)(UnityEngine.Random.value * dt.affirmativesBestie.Length)]);
    }


    public string getNegativeBestieResponse()
    {
        return (dt.negativesBestie[(int)(UnityEngine.Random.value * dt.negativesBestie.Length)]);
    }

    public string getNegativeNPCFavourResponse(NPCControl npc)
    {
        // Uses the NPC's personality enum value as the index, so the array needs one entry per
        // personality; the line ends the speech.
        return (dt.favourDeclinedNPCResponse2[(int)npc.personality] + END_SPEECH_DIALOG);
    }



    /// <summary>
    /// Returns the next first-meeting follow-up in turn, with "*" replaced by the NPC's name. The
    /// shared counter wraps after the last entry: with three entries, successive calls return
    /// entries 0, 1, 2, 0.
    /// </summary>
    public string getNPCFirstTimeFollowup(NPCControl npc)
    {
        string retstring = dt.salutations_firsttimemeet_followup[firsttimecycle];
        retstring = retstring.Replace("*", npc.characterName);
        firsttimecycle++;
        if (firsttimecycle >= dt.salutations_firsttimemeet_followup.Length)
        {
            firsttimecycle = 0;
        }
        return (retstring);
    }

    /// <summary>
    /// Counts this talk in spokenToTodayTimes, then picks a greeting. lastInteractionTime 0 gives a
    /// first meeting. Under 43200 s (12 h) since the last talk, with this being the fifth or later
    /// talk, gives a repeat greeting. Over 86400 s (24 h) gives long-time-no-see. Otherwise there
    /// is a 10% chance of a time-of-day greeting, else a general one; a 50000 s gap, for example,
    /// reaches the random choice.
    /// </summary>
    public string getNPCSalutation(NPCControl npc)
    {
        int timeofday = pbs.hudcontrol.timeofdayhours;
        int randomnum = (int)(UnityEngine.Random.value * 100f);
        npc.spokenToTodayTimes++;
        Debug.Log("NPC SPOKEN TO " + npc.spokenToTodayTimes + " TIMES");
        if (npc.lastInteractionTime == 0)
        {
            return (dt.getSalutationFirstTimeMeetNew(npc));
        }
        else if (pbs.systemTime - npc.lastInteractionTime < 43200 && npc.spokenToTodayTimes >= 5)
        {
            return (dt.getSalutationsRepeatNew(npc));
        }
        else if (pbs.systemTime - npc.lastInteractionTime > 86400)
        {
            return (dt.getLongTimeNoSeeNew(npc));
        }
        else if (randomnum < 10)
        {
            // Hours below 12 count as morning, 12 to 17 as afternoon and 18 onward as evening.
            if (timeofday < 12)
            {
                return (dt.salutations_morning[(int)(UnityEngine.Random.value * dt.salutations_morning.Length)]);
            }
            else if (timeofday < 18)
            {
                return (dt.salutations_afternoon[(int)(UnityEngine.Random.value * dt.salutations_afternoon.Length)]);
            }
            else
            {
                return (dt.salutations_evening[(int)(UnityEngine.Random.value * dt.salutations_evening.Length)]);
            }
        }
        else
        {
            return (dt.getSalutationNew(npc));

        }
    }


    /// <summary>
    /// The first talk today (spokenToTodayTimes 0) gets an urgent1 line; later talks get an urgent2
    /// line and clear urgentStateFeedbackPending.
    /// </summary>
    public string getNPCUrgent(NPCControl npc)
    {
        long dif = System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond -
            npc.lastInteractionTime;
        if (npc.spokenToTodayTimes == 0)
        {

            return (dt.urgent1[(int)(UnityEngine.Random.value * dt.urgent1.Length)]);
        }
        else
        {
            npc.urgentStateFeedbackPending = false;
            return (dt.urgent2[(int)(UnityEngine.Random.value * dt.urgent2.Length)]);
        }

    }

    /// <summary>
    /// There is a 25% chance of a time-of-day greeting using the same hour buckets as
    /// getNPCSalutation; otherwise a general salutation is chosen.
    /// </summary>
    public string getPlayerSalutation()
    {
        int timeofday = pbs.hudcontrol.timeofdayhours;
        int randomnum = (int)(UnityEngine.Random.value * 100f);
        if (randomnum < 25)
        {
            if (timeofday < 12)
            {
                return (dt.salutations_morning[(int)(UnityEngine.Random.value * dt.salutations_morning.Length)]);
            }
            else if (timeofday < 18)
            {
                return (dt.salutations_afternoon[(int)(UnityEngine.Random.value * dt.salutations_afternoon.Length)]);
            }
            else
            {
                return (dt.salutations_evening[(int)(UnityEngine.Random.value * dt.salutations_evening.Length)]);
            }
        }
        else
        {
            return (dt.salutations[(int)(UnityEngine.Random.value * dt.salutations.Length)]);

        }
    }



    /// <summary>
    /// Always time based, with the same hour buckets; getDailySalaryDialog uses it for its welcome.
    /// </summary>
    public string getTimeOfDaySalutation()
    {
        int timeofday = pbs.hudcontrol.timeofdayhours;
        if (timeofday < 12)
        {
            return (dt.salutations_morning[(int)(UnityEngine.Random.value * dt.salutations_morning.Length)]);
        }
        else if (timeofday < 18)
        {
            return (dt.salutations_afternoon[(int)(UnityEngine.Random.value * dt.salutations_afternoon.Length)]);
        }
        else
        {
            return (dt.salutations_evening[(int)(UnityEngine.Random.value * dt.salutations_evening.Length)]);
        }
    }

    /// <summary>
    /// Greeting to the adopted child, with "*" replaced by its name; pbs.adoptedChild must be set.
    /// </summary>
    public string getPlayerChildSalutation()
    {
        string retr = dt.salutations_tochild[(int)(UnityEngine.Random.value * dt.salutations_tochild.Length)];
        return retr.Replace("*", pbs.adoptedChild.GetComponent<NPCControl>().characterName);

    }

    /// <summary>
    /// Builds a single child page with "*" as "Dad" or "Mommy" and also returns that text.
    /// </summary>
    public string getNPCChildDialog(NPCControl npc)
    {
        npc.dialogPending = true;
        otherDialog = npc.otherDialog;
        initDialog();
        string od = dt.child_talking[(int)(UnityEngine.Random.value * dt.child_talking.Length)];

        if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
        {
            od = od.Replace("*", "Dad");
        }
        else
        {
            od = od.Replace("*", "Mommy");
        }
        splitString(od);
        return od;
    }

    public string getNPCNegativeCompanyHelpResponse(NPCControl npc)
    {
        return (dt.npcQuestNegativeCompanyHelpResponse[(int)(UnityEngine.Random.value * dt.npcQuestNegativeCompanyHelpResponse.Length)]);
    }

    public string getNPCParting(NPCControl npc)
    {
        // Every parting from here ends with END_SPEECH_DIALOG, so a page built from it closes the
        // speech.
        return (dt.getPartingNew(npc) + END_SPEECH_DIALOG);
    }

    public string getNPCPartingThanks(NPCControl npc)
    {
        // Thanks line without an end marker, so callers can add further pages after it.
        return (dt.getPartingThanksNew(npc));
    }

    public string getNPCPartingBestie(NPCControl npc)
    {
        return (dt.partingBestie[(int)(UnityEngine.Random.value * dt.partingBestie.Length)]);
    }



    /// <summary>
    /// Random story; the "*" placeholder is left for getNPCStoryDialog to fill.
    /// </summary>
    public string getNPCStory(NPCControl npc)
    {

        return dt.childStory[(int)(UnityEngine.Random.value * dt.childStory.Length)];

    }

    /// <summary>
    /// An empty first page, then a random bestie question tagged ANSWER_YES_NO, then
    /// playerBestieAnswerPending is raised so the player's answers are added later.
    /// </summary>
    public void setUpBestieQuestion(NPCControl npc)
    {
        otherDialog = npc.otherDialog;
        initDialog();
        splitString(string.Empty);
        string addstring = dt.bestieQuestions[(int)(UnityEngine.Random.value * dt.bestieQuestions.Length)]+ANSWER_YES_NO;
        splitStringMaxLines(addstring, 4);
        pbs.dialogSpeechControl.playerBestieAnswerPending = true;

    }

   /// <summary>
   /// Chooses and fills in a favour request and records on the NPC what is being asked. It first
   /// looks for a partner NPC for a two-NPC favour, then picks a category index (favourTip) into
   /// favors_acquisitioning4, which hunger or mourning may override. Finally it resolves the
   /// placeholders into random concrete objects, writing favourType, favourObject, favourObjectName
   /// and favourQuantity.
   /// </summary>
   public string getNPCFavor(NPCControl npc, int favourtype, int favourobject)
   {
        int favourTip = 0;
        // Reset on every call; only the "*item" branch below sets it again.
        pbs.favourObjectRequiresSpawn = false;
        bool findTaskNPC = false;
        int pos = -1;
        // Up to 100 random draws over pbs.totalNPCs, stopping at the first NPC that is not the
        // asker, has no task (taskObject -1) and has no favour asked, completed or pending today.
        // If every draw fails, pos is set to -1 below.
        for (int i = 100; (findTaskNPC == false) & (i > 0); i--)
        {
            //FIND SOMEONE WITH NO TASK PLEASE
            pos = (int)(UnityEngine.Random.value * pbs.totalNPCs);
            if ((pbs.otherCharacters[pos].GetComponent<NPCControl>() != npc) && (pbs.otherCharacters[pos].GetComponent<NPCControl>().taskObject == -1) && (pbs.otherCharacters[pos].GetComponent<NPCControl>().favourAskedToday == false) &&
                (pbs.otherCharacters[pos].GetComponent<NPCControl>().favourAskedTodayComplete == false) && (pbs.otherCharacters[pos].GetComponent<NPCControl>().favourPending == false))
            {
                findTaskNPC = true;
            }
        }
        if (findTaskNPC == false)
        {
            pos = -1;
        }
        // A full inventory also drops the partner, so no two-NPC favour is offered.
        if (pbs.hudcontrol.isInventoryFull(false) == true)
        {
            pos = -1;
        }
        // An explicit favourtype maps 7 to tip 0, 8 to tip 1 and 2 to tip 2; any other
        // non-negative value leaves tip 0.
        if (favourtype >= 0)
        {
            //tool
            if (favourtype == 7)
            {
                favourTip = 0;
            }
            //food
            if (favourtype == 8)
            {
                favourTip = 1;
            }
            //plant
            if (favourtype == 2)
            {
                favourTip = 2;
            }
        }
        //ON A TWO WAY FAVOUR PAIRING OR M> F FAVOUR PREFERENCE (THIS IS ASKED FIRST)
        else if (pos == -1)
        {
            // Without a partner, the NPC's own favourPref is used unchanged.
            favourTip = npc.favourPref;
        }
        else
        {
            // With a partner, a preference of 3 or more is re-rolled to 3 to 6. For example,
            // Random.value 0.6 gives (int)2.4 + 3 = 5.
            favourTip = npc.favourPref;
            if (favourTip >= 3)
            {
                favourTip = (int)((UnityEngine.Random.value * 4f)) + 3;
            }
        }
        // The same hunger roll as getNPCDialog: (6 - hitPoints) * 20 percent, for an NPC that has
        // neither eaten nor been force-fed today. A hit returns entry 7, 8 or 9 at once, before
        // any favour state is set or placeholders filled, and raises hungerFavorSet.
        if ((npc.hitPoints < 5) && (npc.eatenToday == 0) && (npc.forceFedToday == 0))
        {
            int max = (6 - npc.hitPoints) * 20;
            if ((int)(UnityEngine.Random.value * 100f) < max)
            {
                favourTip = 7 + (int)(UnityEngine.Random.value * 3f);
                hungerFavorSet = true;
                return (dt.favors_acquisitioning4[favourTip]); //*playername

            }
        }

        string retstring = string.Empty;
        // favourTip indexes the array directly, so favors_acquisitioning4 must cover indexes 0 to
        // 9.
        retstring = dt.favors_acquisitioning4[(int)favourTip];

		//CHECK ABOUT DEAD NPCS
		int genderDied = PreviewLabs.PlayerPrefs.GetInt("NPCDiedGender");
		// Only non-hunger tips (below 7) can be replaced, and only when a death is recorded, with
		// a 50% chance. The mourning text also raises hungerFavorSet, so the caller treats it as a
		// statement, not a request.
		if((favourTip<7)&&(genderDied>0))
		{
			if(UnityEngine.Random.value < 0.5){
				retstring = dt.mourningComments[(int)(UnityEngine.Random.value*dt.mourningComments.Length)];
				if(genderDied==1){
					retstring = retstring.Replace("*gender","he");
				} else {
					retstring = retstring.Replace("*gender","she");
				}
				retstring = retstring.Replace("*name", PreviewLabs.PlayerPrefs.GetString("NPCDiedName"));
				
				hungerFavorSet = true;
				return (retstring);
			}
		}
        //ITEM
        if ((favourTip >= 4) && (favourTip < 7))
        {
            // Tips 4 to 6 are marked as fetch-and-deliver; the "*item" branch below clears this
            // flag again.
            npc.favourIsFedEx = true;
        }
        else
        {
            npc.favourIsFedEx = false;
        }

        // From here a real request exists: urgent feedback and the pending favour are switched on
        // and any earlier completion is cleared.
        npc.urgentStateFeedbackPending = true;
        npc.favourPending = true;
        npc.favourAskedTodayComplete = false;
        if (retstring.Contains("*playername"))
        {
            retstring = retstring.Replace("*playername", pbs.hudcontrol.playerName.text);
        }
        // Two-NPC favour: "*NPC" becomes the partner found above and a random seed or mineral
        // fills "*item". The partner gets that same object as its task, and the asker stores
        // taskNPC and taskNPCNo. Because "*item" is replaced here, the later "*item" branch does
        // not fire for this text.
        if (retstring.Contains("*NPC") && (retstring.Contains("*item")))
        {
            retstring = retstring.Replace("*NPC", pbs.otherCharacters[pos].GetComponent<NPCControl>().characterName);
            if (UnityEngine.Random.value < 0.5f)
            {
                favourobject = pbs.plantControl.getRandomPlant();
                npc.favourObjectName = pbs.hudcontrol.getObjectStringID(1, favourobject);
                retstring = retstring.Replace("*item", npc.favourObjectName);
                npc.favourType = NPCControl.favourTypes.SEED;
                npc.favourObject = favourobject;
            }
            else
            {
                favourobject = pbs.mineralControl.getRandomMineral();
                retstring = retstring.Replace("*item", pbs.mineralControl.getMineralName(favourobject));
                npc.favourType = NPCControl.favourTypes.MINERAL;
                npc.favourObject = favourobject;
                npc.favourObjectName = pbs.mineralControl.getMineralName(favourobject);
            }
            pbs.otherCharacters[pos].GetComponent<NPCControl>().taskType = npc.favourType;
            pbs.otherCharacters[pos].GetComponent<NPCControl>().taskObject = npc.favourObject;
            npc.taskNPC = pbs.otherCharacters[pos].GetComponent<NPCControl>();
            npc.taskNPCNo = pos;

        }
        else if (retstring.Contains("*NPC") && (retstring.Contains("*furniture")))
        {
            // getRandomFurniture's result is used as follows: [0] and [1] look up the piece's
            // name, [1] becomes the partner's taskObject and [2] its taskCol.
            int[] ff = pbs.townFeatureUI.getRandomFurniture(false, 0);
            string name = pbs.hudcontrol.getObjectStringID(ff[0], ff[1]);
            retstring = retstring.Replace("*furniture", name);
            retstring = retstring.Replace("*NPC", pbs.otherCharacters[pos].GetComponent<NPCControl>().characterName);
            pbs.otherCharacters[pos].GetComponent<NPCControl>().taskType = NPCControl.favourTypes.FURNITURE;
            pbs.otherCharacters[pos].GetComponent<NPCControl>().taskObject = ff[1];
            pbs.otherCharacters[pos].GetComponent<NPCControl>().taskCol = ff[2];
            npc.taskNPC = pbs.otherCharacters[pos].GetComponent<NPCControl>();
            npc.taskNPCNo = pos;

        }
        // Tool ids run from 3 to 8 (3 plus a draw of 0 to 5). favourType is set first because its
        // int value is passed as the object type for the name lookup.
        if (retstring.Contains("*tool"))
        {
            npc.favourType = NPCControl.favourTypes.TOOL;
            npc.favourQuantity = 1;
            int tooltype = 3 + (int)(UnityEngine.Random.value * 6f);
            retstring = retstring.Replace("*tool", pbs.hudcontrol.getObjectStringID(
                (int)npc.favourType, tooltype));
            npc.favourObject = tooltype;
            npc.favourObjectName = pbs.hudcontrol.getObjectStringID(
                (int)npc.favourType, tooltype);
        }
        else if (retstring.Contains("*item"))
        {
            // Single-NPC item: favourObjectRequiresSpawn is raised and fetch-and-deliver is
            // cleared. A coin flip picks a seed, phrased "a ...", or a mineral, phrased "some
            // ...".
            pbs.favourObjectRequiresSpawn = true;
            npc.favourQuantity = 1;
            npc.favourIsFedEx = false;
            if (UnityEngine.Random.value < 0.5f)
            {
                favourobject = pbs.plantControl.getRandomPlant();
                npc.favourObjectName = pbs.hudcontrol.getObjectStringID(1, favourobject);
                retstring = retstring.Replace("*item", "a " + npc.favourObjectName);
                npc.favourType = NPCControl.favourTypes.SEED;
                npc.favourObject = favourobject;
            }
            else
            {
                favourobject = pbs.mineralControl.getRandomMineral();
                retstring = retstring.Replace("*item", "some " + pbs.mineralControl.getMineralName(favourobject));
                npc.favourType = NPCControl.favourTypes.MINERAL;
                npc.favourObject = favourobject;
                npc.favourObjectName = pbs.mineralControl.getMineralName(favourobject);
            }
        }
        else if (retstring.Contains("*bug"))
        {
            // A favourobject passed in by the caller is kept, while -1 draws a random critter
            // through aic; the mineral and plant branches below follow the same rule.
            if (favourobject == -1)
            {
                favourobject = aic.getRandomCritter();
            }
            retstring = retstring.Replace("*bug", aic.getCritterName(favourobject));
            npc.favourType = NPCControl.favourTypes.BUG;
            npc.favourQuantity = 1;
            npc.favourObject = favourobject;
            npc.favourObjectName = aic.getCritterName(favourobject);
            Debug.Log("Restore favour object = " + npc.favourObjectName);
        }
        else if (retstring.Contains("*mineral"))
        {
            if (favourobject == -1)
            {
                favourobject = pbs.mineralControl.getRandomMineral();
            }
            retstring = retstring.Replace("*mineral", pbs.mineralControl.getMineralName(favourobject));
            npc.favourType = NPCControl.favourTypes.MINERAL;
            npc.favourQuantity = 1;
            npc.favourObject = favourobject;
            npc.favourObjectName = pbs.mineralControl.getMineralName(favourobject);
        }
        else if (retstring.Contains("*plant"))
        {
            if (favourobject == -1)
            {
                favourobject = pbs.plantControl.getRandomPlant();
            }
            retstring = retstring.Replace("*plant", pbs.plantControl.getPlantName(favourobject));
            npc.favourType = NPCControl.favourTypes.PLANT;
            npc.favourQuantity = 1;
            npc.favourObject = favourobject;
            npc.favourObjectName = pbs.plantControl.getPlantName(favourobject);
        }
        Debug.Log("Favour set for " + npc.characterName + "= " + retstring);
        return (retstring);
    }




    /// <summary>
    /// Checks whether the player holds the favour object. If so, a positive follow-up tagged
    /// HAND_OVER_OBJECT_TO_NPC is returned; if not, a negative one, and openInventoryPnt is set to
    /// 0. favourFollowupCount picks the line from both arrays but wraps at the positive array's
    /// length, so the negative array must be at least as long.
    /// </summary>
    public string getNPCFavorFollowup(NPCControl npc)
    {
        string retstring = string.Empty;
        bool done = pbs.hudcontrol.doesPlayerHaveThis(
            (HUDControl.UIObjectID)npc.favourType, npc.favourObject);
        if (done == true)
        {
            retstring = dt.favors_acquisition_followup_positive[npc.favourFollowupCount] + HAND_OVER_OBJECT_TO_NPC;
        }
        else
        {
            retstring = dt.favors_acquisition_followup_negative[npc.favourFollowupCount];
            npc.openInventoryPnt = 0;
        }
        npc.favourObjectName = pbs.hudcontrol.getObjectStringID(
             (int)npc.favourType, npc.favourObject);
        retstring = retstring.Replace("*item", npc.favourObjectName);
        npc.favourFollowupCount++;
        if (npc.favourFollowupCount >= dt.favors_acquisition_followup_positive.Length)
        {
            npc.favourFollowupCount = 0;
        }
        return (retstring);
    }

    /// <summary>
    /// Works like getNPCFavorFollowup, but checks the task this NPC received from another NPC's
    /// favour (taskType and taskObject). It tags with HAND_OVER_TASK_OBJECT_TO_NPC and advances the
    /// same favourFollowupCount.
    /// </summary>
    public string getNPCTaskFollowup(NPCControl npc)
    {
        string retstring = string.Empty;
        bool done = pbs.hudcontrol.doesPlayerHaveThis(
            (HUDControl.UIObjectID)npc.taskType, npc.taskObject);

        if (done == true)
        {
            retstring = dt.favors_acquisition_followup_positive[npc.favourFollowupCount] + HAND_OVER_TASK_OBJECT_TO_NPC;
        }
        else
        {
            retstring = dt.favors_acquisition_followup_negative[npc.favourFollowupCount];
            npc.openInventoryPnt = 0;
        }

        npc.favourObjectName = pbs.hudcontrol.getObjectStringID(
             (int)npc.taskType, npc.taskObject);
        // Any object name containing "Shovel" or "Machete" is shortened to just that word before
        // it fills "*item".
        if (npc.favourObjectName.Contains("Shovel") == true)
        {
            npc.favourObjectName = "Shovel";
        }
        if (npc.favourObjectName.Contains("Machete") == true)
        {
            npc.favourObjectName = "Machete";
        }
        retstring = retstring.Replace("*item", npc.favourObjectName);
        Debug.Log("Replace text with " + npc.favourObjectName);
        Debug.Log("ret =  " + retstring);
        npc.favourFollowupCount++;
        if (npc.favourFollowupCount >= dt.favors_acquisition_followup_positive.Length)
        {
            npc.favourFollowupCount = 0;
        }
        return (retstring);
    }

    public string getNPCStoryArc(NPCControl npc)
    {
        // Always returns the first entry; npc is not used, and the same holds for getNPCSpecial
        // below.
        return dt.story_arcs[0];
    }

    public string getNPCSpecial(NPCControl npc)
    {
        return dt.special[0];
    }

    public string getNPCAtHomeChitChat(NPCControl npc)
    {
        string retstring = string.Empty;

        // The index runs from 0 to 5, so atHomeChitChat needs at least six entries; atHomeParting
        // below has the same rule.
        int rand = (int)(UnityEngine.Random.value * 6f);
        retstring = dt.atHomeChitChat[rand];
        return retstring;
    }

    public string getNPCAtHomeParting(NPCControl npc)
    {
        string retstring = string.Empty;

        int rand = (int)(UnityEngine.Random.value * 6f);
        retstring = dt.atHomeParting[rand];
        return retstring;
    }

    /// <summary>
    /// Draws 0 to 5, or 0 to 7 for TALKATIVE NPCs. Values 0 to 4 pick a topic helper and anything
    /// higher a joke, so jokes come up 1 time in 6 normally and 3 times in 8 for talkative NPCs.
    /// </summary>
    public string getNPCChitChat(NPCControl npc)
    {
        string retstring = string.Empty;
        int rand = (int)(UnityEngine.Random.value * 6f);
        if (npc.personality == NPCControl.personalityType.TALKATIVE)
        {
            rand = (int)(UnityEngine.Random.value * 8f);
        }
        if (rand == 0)
        {
            retstring = dt.getChitChatNew(npc);
        }
        else if (rand == 1)
        {
            retstring = dt.getChitChatHealthNew(npc);
        }
        else if (rand == 2)
        {
            retstring = dt.getChitChatNewsNew(npc);
        }
        else if (rand == 3)
        {
            retstring = dt.getChitChatSchoolNew(npc);
        }
        else if (rand == 4)
        {
           
            retstring = dt.getChitChatMeetingNew(npc);
        }
        else
        {
            retstring = dt.jokes[(int)(UnityEngine.Random.value*dt.jokes.Length)];
        }
        return retstring;
    }

    public string getNPCAngryFeedback(NPCControl npc, string withTool)
    {
        string retstring = string.Empty;
        retstring = dt.angry[(int)(UnityEngine.Random.value * dt.angry.Length)];
        retstring = retstring.Replace("*tool", withTool);
        return retstring;
    }

    public string getNPCAtHomeFeedback(NPCControl npc)
    {
        // Always returns an empty string.
        string retstring = string.Empty;
        return retstring;
    }

    public string getNPCNormalFeedback(NPCControl npc)
    {
        // Weather values 5 and 6 are folded into 1, and 7 and 8 into 2, before weather is used as
        // an index; t (0 to 2) then picks weather, inventory or time-of-day feedback.
        int weather = (int)pbs.weather;
        //SET TO STANDARD SUNNY FOR NOW!
        if ((weather == 5) || (weather == 6))
        {
            weather = 1;
        }
        if ((weather == 7) || (weather == 8))
        {
            weather = 2;
        }
        int timeofday = pbs.hudcontrol.timeofdayhours;
        int t = (int)(UnityEngine.Random.value * 3f);
        int inventorytype = 0;

        string retstring = string.Empty;
        // With no adopted child and a player younger than 40, the weather slot (t 0) is replaced
        // by the adopt-a-child suggestion.
        if ((pbs.childAdopted == false) && (t == 0))
        {
            if (pbs.playerOPC.cg.age < 40f)
            {
                retstring = dt.adoptAChild;
                return retstring;
            }
        }
        //WEATHER
        if (t == 0)
        {
            if (timeofday < 18)
            {
                retstring = dt.getWeatherNew(npc);
            }
            else
            {
                // After 18:00 only a clear sky (pbs.weather 0) uses the night table; since that is
                // the only case reaching it, the night table is always read at row 0.
                if ((int)pbs.weather != 0)
                {
                    retstring = dt.getWeatherNew(npc);
                }
                else
                {
                    retstring = dt.non_urgent_weather_night[weather][(int)(UnityEngine.Random.value * dt.non_urgent_weather_night[weather].Length)];

                }
            }
            retstring = retstring.Replace("*weather", dt.weather[weather]);
        }
        //INVENTORY FEEDBACK
        else if (t == 1)
        {
            // inventorytype runs from 0 to 4, and each of 0 to 3 needs its own item count above
            // zero. Failing that, fewer than 5 objects gives entry 1 and 10 or more gives entry 0.
            // With 5 to 9 objects and no earlier match, the result stays empty.
            inventorytype = (int)(UnityEngine.Random.value * 5f);
            if ((inventorytype == 0) && (pbs.hudcontrol.getTotalButterflies() > 0))
            {
                retstring = dt.non_urgent_inventory[3];
            }
            else if ((inventorytype == 1) && (pbs.hudcontrol.getTotalBugs() > 0))
            {
                retstring = dt.non_urgent_inventory[2];
            }
            else if ((inventorytype == 2) && (pbs.hudcontrol.getTotalSeeds() > 0))
            {
                retstring = dt.non_urgent_inventory[5];
            }
            else if ((inventorytype == 3) && (pbs.hudcontrol.getTotalPlants() > 0))
            {
                retstring = dt.non_urgent_inventory[6];
            }
            else if (pbs.hudcontrol.getTotalInventoryObjects() < 5)
            {
                retstring = dt.non_urgent_inventory[1];
            }
            else if (pbs.hudcontrol.getTotalInventoryObjects() >= 10)
            {
                retstring = dt.non_urgent_inventory[0];
            }
        }
        else
        {
            retstring = dt.getTimeOfDayNew(npc);
            retstring = retstring.Replace("*timeofday", getTimeOfDayText());
        }
        return retstring;
    }




    /// <summary>
    /// Five buckets: before 12, 12 to 13, 14 to 17, 18 to 20, and 21 or later. For example, hour 13
    /// gives index 1.
    /// </summary>
    string getTimeOfDayText()
    {
        int timeofday = pbs.hudcontrol.timeofdayhours;
        int text = 0;
        if (timeofday < 12)
        {
            text = 0;
        }
        else if ((timeofday >= 12) && (timeofday < 14))
        {
            text = 1;
        }
        else if (timeofday < 18)
        {
            text = 2;
        }
        else if (timeofday < 21)
        {
            text = 3;
        }
        else
        {
            text = 4;
        }
        return dt.times_of_day[text];
    }




    /// <summary>
    /// Clears exactly 16 pages and rewinds the cursor. It must run before a fresh conversation,
    /// because the wrap methods append to pages with +=.
    /// </summary>
    public void initDialog()
    {
        for (int i = 0; i < 16; i++)
        {
            otherDialog[i] = string.Empty;
        }
        otherDialogLen = 0;
    }

    public int getOtherDialogLen()
    {
        return otherDialogLen;
    }

    /// <summary>
    /// Thought text with "*bugname" replaced, wrapped at 22 characters; numLines then holds its
    /// line count.
    /// </summary>
    public string getThought(string objectName, int type)
    {
        string idea = dt.thoughts[type];
        idea = idea.Replace("*bugname", objectName);
        int maxLength = 22;
        return returnSplitString(idea, maxLength);
    }

    /// <summary>
    /// Resumes writing at npc.openInventoryPnt without initDialog and appends one thanks page
    /// there, adding to whatever text that slot already holds.
    /// </summary>
    public void addPartingThanks(NPCControl npc)
    {
        otherDialogLen = npc.openInventoryPnt;
        otherDialog = npc.otherDialog;
        splitString(getNPCPartingThanks(npc));

    }

    /// <summary>
    /// Resumes at pos: bestie thanks, then a rare gift offer tagged
    /// HAND_OVER_RANDOM_RARE_OBJECT_TO_PLAYER, then a parting. openInventoryPnt2 records the
    /// parting page's index.
    /// </summary>
    public void addPartingBestie(NPCControl npc, int pos)
    {
        otherDialogLen = pos;
        otherDialog = npc.otherDialog;
        splitString(getNPCPartingBestie(npc));
        splitString("Please accept this rare gift from my collection." + HAND_OVER_RANDOM_RARE_OBJECT_TO_PLAYER);
        npc.openInventoryPnt2 = otherDialogLen;
        splitString(getNPCParting(npc));
    }


    /// <summary>
    /// Builds the child's reply to a command: an empty first page, then either a hunger line or the
    /// command's response, with "*" as "Dad" or "Mommy" and ending the speech. It returns whether
    /// the hunger line was used. getChildHunger runs before hitPoints is read. The roll is (6 -
    /// hitPoints) * 20 percent and, unlike for adult NPCs, it does not check eatenToday.
    /// </summary>
    public bool addCommandResponse(NPCControl npc, NPCControl.childCommands command)
    {
        Debug.Log("add child command response");
        bool childIsHungry = false;
        otherDialog = npc.otherDialog;
        initDialog();
        string xx = string.Empty;
        splitString(xx);
        pbs.dialogSpeechControl.resetNPCDialog();
		npc.getChildHunger();
        if ((npc.hitPoints < 5) && (npc.forceFedToday == 0))
        {
            int max = (6 - npc.hitPoints) * 20;
			if ((int)(UnityEngine.Random.value * 100f) < max)
            {
                childIsHungry = true;

            }
        }
        if (childIsHungry == true)
        {
            xx = dt.getChildHungerResponses();
        }
        else
        {
            xx = dt.getChildCommandResponse((int)command);
        }

        if (pbs.playerOPC.cg.npcGender == CharacterGeneration.gender.MALE)
        {
            xx = xx.Replace("*", "Dad");
        }
        else
        {
            xx = xx.Replace("*", "Mommy");
        }
        splitString(xx + END_SPEECH_DIALOG);
        return childIsHungry;
    }

    /// <summary>
    /// Rewinds the cursor to pos and writes one thanks page that ends the speech.
    /// </summary>
    public void addPartingFavourAffirmative(NPCControl npc, int pos)
    {
        otherDialogLen = pos;
        otherDialog = npc.otherDialog;
        splitString(dt.getPartingThanksNew(npc) + END_SPEECH_DIALOG);
    }

    /// <summary>
    /// Rewinds the cursor to pos, then writes the personality-based decline page followed by a
    /// parting page.
    /// </summary>
    public void addPartingFavourNegative(NPCControl npc, int pos)
    {
        otherDialogLen = pos;
        otherDialog = npc.otherDialog;
        splitString(getNegativeNPCFavourResponse(npc));
        splitString(getNPCParting(npc));
    }


   /// <summary>
   /// Word-wraps od into lines of at most 26 characters (28 indoors) and appends them, each
   /// followed by a newline, as one page at the cursor, then advances the cursor by one. All lines
   /// stay on that single page, however many there are.
   /// </summary>
   void splitString(string od)
   {
        int len = od.Length;
        int i = 0;
        int lastindex = 0;
        int j = 0;
        int maxLength = 26;
        if (pbs.isInside == true)
        {
            maxLength = 28;
        }
        splitnum = 0;
        // Each pass cuts one line. The inner loop hops from space to space and leaves lastindex at
        // the start of the last word whose preceding space lies below maxLength, with j capping
        // the hops at 100. For example, "Hello there my good friend how" with limit 26 has spaces
        // at 5, 11, 14, 19 and 26, giving lastindex 20, so the line is "Hello there my good " and
        // "friend how" carries on.
        while (od.Length > maxLength)
        {
            j = 0;
            for (i=0; i < maxLength && j < 100; i++, j++)
            {
                lastindex = i;
                i = od.IndexOf(" ", i);
                if (i == -1)
                    break;
            }

            split[splitnum] = od.Substring(0, lastindex);
            splitnum++;
            od = od.Substring(lastindex, od.Length - lastindex);
            i = 0;
            lastindex = 0;

        }
        // The remainder, now short enough, becomes the last line.
        split[splitnum] = od;
        splitnum++;
        for (i = 0; i < splitnum; i++)
        {
            otherDialog[otherDialogLen] += split[i];
            otherDialog[otherDialogLen] += "\n";
           
        }
        otherDialogLen++;
    }

    /// <summary>
    /// Wraps exactly like splitString. If the text needs more than maxLines lines, it is spread
    /// over several pages of maxLines lines each, advancing the cursor once per page. For example,
    /// 7 lines with maxLines 3 give pages of 3, 3 and 1 lines and move the cursor by 3. Exactly
    /// maxLines lines still make one page.
    /// </summary>
    public void splitStringMaxLines(string od, int maxLines)
    {
        int len = od.Length;
        int i = 0;
        int lastindex = 0;
        int j = 0;
        int maxLength = 26;
        if (pbs.isInside == true)
        {
            maxLength = 28;
        }
        splitnum = 0;
        while (od.Length > maxLength)
        {
            j = 0;
            for (i=0; i < maxLength && j < 100; i++, j++)
            {
                lastindex = i;
                i = od.IndexOf(" ", i);
                if (i == -1)
                    break;
            }

            split[splitnum] = od.Substring(0, lastindex);
            splitnum++;
            od = od.Substring(lastindex, od.Length - lastindex);
            i = 0;
            lastindex = 0;

        }
        split[splitnum] = od;
        splitnum++;
        if (splitnum > maxLines)
        {
            int tsplit = splitnum;
            int portion = 0;
            // tsplit counts lines not yet placed; the inner break stops partway through the final,
            // shorter page.
            while (tsplit > 0)
            {
                for (i = 0 + portion; i < maxLines + portion; i++)
                {
                    otherDialog[otherDialogLen] += split[i];
                    otherDialog[otherDialogLen] += "\n";
                    tsplit--;
                    if (tsplit <= 0)
                    {
                        break;
                    }
                }
                otherDialogLen++;
                portion += maxLines;
            }
        }
        else
        {
            for (i = 0; i < splitnum; i++)
            {
                otherDialog[otherDialogLen] += split[i];
                otherDialog[otherDialogLen] += "\n";
            }
            otherDialogLen++;
        }

    }



    /// <summary>
    /// Player-side variant: wraps at 24 characters outdoors (28 indoors) and writes into
    /// pbs.playerDialog from slot start with the same paging. It returns the next free slot instead
    /// of moving otherDialogLen; for example, 5 lines with maxLines 4 and start 1 fill slots 1 and
    /// 2 and return 3.
    /// </summary>
    public int splitPlayerStringMaxLines(string od, int maxLines, int start)
    {
        int len = od.Length;
        int i = 0;
        int lastindex = 0;
        int j = 0;
        int maxLength = 24;
        if (pbs.isInside == true)
        {
            maxLength = 28;
        }
        splitnum = 0;
        while (od.Length > maxLength)
        {
            j = 0;
            for (i=0; i < maxLength && j < 100; i++, j++)
            {
                lastindex = i;
                i = od.IndexOf(" ", i);
                if (i == -1)
                    break;
            }

            split[splitnum] = od.Substring(0, lastindex);
            splitnum++;
            od = od.Substring(lastindex, od.Length - lastindex);
            i = 0;
            lastindex = 0;

        }
        split[splitnum] = od;
        splitnum++;
        if (splitnum > maxLines)
        {
            int tsplit = splitnum;
            int portion = 0;
            while (tsplit > 0)
            {
                for (i = 0 + portion; i < maxLines + portion; i++)
                {
                    pbs.playerDialog[start] += split[i];
                    pbs.playerDialog[start] += "\n";
                    tsplit--;
                    if (tsplit <= 0)
                    {
                        break;
                    }
                }
                start++;
                portion += maxLines;
            }
            return start;
        }
        else
        {
            for (i = 0; i < splitnum; i++)
            {
                pbs.playerDialog[start] += split[i];
                pbs.playerDialog[start] += "\n";
            }
            start++;
            return start;
        }

    }

    /// <summary>
    /// Wraps with the caller's maxLength, with no indoor adjustment, and returns the lines joined
    /// with newlines without touching any page array; numLines is set to the line count.
    /// </summary>
    public string returnSplitString(string od, int maxLength)
    {
        int len = od.Length;
        int i = 0;
        int lastindex = 0;
        int j = 0;
        string retstring = string.Empty;
        splitnum = 0;
        while (od.Length > maxLength)
        {
            j = 0;
            for (i =0; i < maxLength && j < 100; i++, j++)
            {
                lastindex = i;
                i = od.IndexOf(" ", i);
                if (i == -1)
                    break;
            }

            split[splitnum] = od.Substring(0, lastindex);
            splitnum++;
            od = od.Substring(lastindex, od.Length - lastindex);
            i = 0;
            lastindex = 0;

        }
        split[splitnum] = od;
        splitnum++;
        for (i = 0; i < splitnum; i++)
        {
            retstring += split[i] + "\n";
        }
        numLines = splitnum;
        return retstring;
    }

    public string getSplitString(string od, int maxLength)
    {
        // Public wrapper with the same behaviour and the same numLines side effect.
        return returnSplitString(od, maxLength);
    }

    /// <summary>
    /// i picks option 0 to 2, and the child's name is appended to the label. The third option reads
    /// "Go inside " outdoors, "Stay here " in room 0 and "Go home " in any other room.
    /// </summary>
    public string getAdoptedChildCommands(int i)
    {
        if (pbs.isInside == false)
        {
            return (accOutside[i] + pbs.adoptedChild.GetComponent<NPCControl>().characterName);
        }
		else if (pbs.insideRoomID == 0)
        {
            return (accInside[i] + pbs.adoptedChild.GetComponent<NPCControl>().characterName);
        }
		else
		{
			return (accInside2[i] + pbs.adoptedChild.GetComponent<NPCControl>().characterName);
		}
    }

    /// <summary>
    /// Produces the salary greeting only when the salary is due or a daily event is pending;
    /// otherwise it returns an empty string and changes nothing. In the first case it clears the
    /// due flag in memory and in the "SalaryDue" pref, computes the amount, and credits it to the
    /// earnings stats.
    /// </summary>
    public string getDailySalaryDialog(bool welcome)
    {
        string od = string.Empty;
        if ((pbs.dailySalaryDue == true) || (pbs.dailyEventPending == true))
        {
            pbs.dailySalaryDue = false;
            PreviewLabs.PlayerPrefs.SetBool("SalaryDue", false);
            int amount = pbs.getDailySalaryCalc();

			// With welcome set, the text opens with a time-of-day greeting and "Mr. Mayor." or
			// "Ms. Mayor."; getNPCCharacterDialog passes true.
			if(welcome==true){
				od = pbs.dialogControl.getTimeOfDaySalutation() + " ";
				if(pbs.playerOPC.cg.npcGender==0){
					od+= "Mr. Mayor. ";
				} else {
					od+= "Ms. Mayor. ";
				}
			}
			od+= "I hope you're feeling well today!";
            // totalPortraits - 1 selects the last row of pmStats; the salary total and the overall
            // total both grow by the same amount.
            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALEARNEDFROMSALARY] += amount;
            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits - 1, PortraitGrabber.TOTALEARNED] += amount;
        }
        return od;
    }

}
