/*
 * Holds the per-NPC state for this partial NPCControl component and prepares it for play. That
 * state covers the appearance model, behaviour and animation timers, favour and task bookkeeping,
 * path buffers and fixed world waypoints. Start caches the CharacterController and builds a label
 * style scaled from a 1024x600 reference screen. initNPC reads the adoption controller and dialog
 * text through pbs, so pbs must be assigned before it is called. It clones a character model,
 * starts the idle animation, schedules the first wait and behaviour times, and turns toward a
 * random direction; for a new NPC it also sets age, body features and, except for plain children,
 * a random name.
 */
using UnityEngine;


public partial class NPCControl : MonoBehaviour
{
    public string characterName;
    public PlayerBehaviourScript pbs;
    /// <summary>
    /// Fetched in both Start and initNPC, so initNPC has it even if it runs before Start.
    /// </summary>
    CharacterController cc;
    /// <summary>
    /// The live model clone made by initNPC; cgMale and cgFemale are only templates that get cloned
    /// when no model is passed in.
    /// </summary>
    public CharacterGeneration cg;
    public CharacterGeneration cgMale;
    public CharacterGeneration cgFemale;
    public gender npcGender;

    public childCommands currentChildCommand;

    public characterType characterID;

    public BuildingPlotControl bp;
    public personalityType personality;
    public Texture[] chatIcons;
    public Texture thoughtBubble;
    int chatAboutSubject;
    public bool atHome;
    int nextAction;
    public int favourPref;
    public int payoutPref;
    public int childNeedsToLearn;
    public int childLearningTimes;
    bool caughtBug;
    float delayBeforeNextBugHunt;
    float holdBug;

    public behaviours currentBehaviour;

    int diggingPhase;
    bool onlyPlant;
    int holePos;
    string activityText2;

    public npcAnimations currentAnimation;
    int currentLayer;

    public bool isAdopted;
    public bool isInternal;
    public bool resetAnimations;
    public bool ready;
    public bool startConversation;
    public NPCControl chatNPC;
    public int chatAbout;
    public float standAndWaitTime;

    float currentSpeed;
    float footSpeed;
    public Vector3 pathTarget;
    Vector3 targetDirection;
    bool noPathFound;
    int jogPoint;
    GUIStyle myStyle;
    /// <summary>
    /// A point far below the ground, at y -1000.
    /// </summary>
    Vector3 offScreen = new Vector3(0, -1000, 0);

    float timeToNextIdleAnim;
    float sitDownDelayTime;
    int bugToExamine = -1;

    /// <summary>
    /// Ratios of the real screen size to a 1024x600 reference, set in Start; they stay 1 until
    /// then.
    /// </summary>
    float xoff = 1f;
    float yoff = 1f;

    bool npcHasCollided;
    float waitForUncollide;
    bool run;

    public Font sFont;

    bool followContinue;
    public Vector3 positionToFollow;
    public bool bestieQuestionPending;
    public bool isAdoptionWomanChild;

    float timeToNextBehaviour;
    float timeToNextSearch;
    float timeToNextMove;
    float behaviourTime;
    bool startBehaviourTime;
    public bool justInitialised;
    public long lastInteractionTime;
    int mhcolor;
    public bool urgentStateFeedbackPending;
    public int spokenToTodayTimes;
    public bool favourAskedToday;
    public bool favourAskedTodayComplete;
    public bool favourPending;
    public bool specialAskedToday;
    public bool storyArcAskedToday;
    public int heartScale;
    public int favourObject;
    public favourTypes favourType = favourTypes.BUG;
    public int favourQuestionPos = -1;
    public int taskCol;
    public int taskObject = -1;
    public favourTypes taskType = favourTypes.BUG;
    public int taskNPCNo = -1;
    public NPCControl taskNPC;
    public int favourLocation;
    public int favourQuantity;
    public float favourLocationRange;
    public string favourObjectName;
    public int favourFollowupCount;
    public bool dialogPending;
    public bool handOverObject;
    public bool handOverObject2;
    public bool isBestie;
    public int openInventoryPnt;
    public int openInventoryPnt2;
    public bool globalUrgentStateFeedbackPending;
    public bool favourIsFedEx;
    public int featureRequestMade;
    public int featureRequest = -1;

    bool initCelebrate;
    float trappedTime;

    public float currentChildCommandTimer;
    public bool playerIsInThisHome;
    public Vector3 townSquareGatheringPos = new Vector3(0, 0, -93);
    public bool targetOfAnger;
    public int eatenToday;
    public int forceFedToday;
    /// <summary>
    /// Lists of behaviour numbers; repeats put the same value in several slots, e.g. 3 fills most
    /// of childBehavioursStayClose, so a random pick from that list lands on it far more often than
    /// on 5.
    /// </summary>
    int[] childBehavioursGoAndPlay = new int[] { 51, 52, 50, 5, 44, 47, 45, 46, 4, 52, 50, 5, 44, 47, 45, 46, 4, 55 ,58};
    int[] childBehavioursStayClose = new int[] { 3, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3 };
    int[] adolescentBehavioursGoAndPlay = new int[] {51, 52, 5, 4, 52, 5, 4, 55 };
    int[] adolescentBehavioursStayClose = new int[] { 3, 50, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 50, 44, 47, 45, 46,
        3, 50, 5, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 50, 44, 47, 45, 46, 58 };
    int[] childBehavioursGoInside = new int[] { 33 };
    int[] childBehavioursHungry = new int[] { 72, 73 };
    int[] adoptionWomanChildBehaviours = new int[] { 3, 3,
        51, 52, 50, 5, 44, 47, 45, 46, 58
    };
    public Vector3 mayorDigPoint = Vector3.zero;
    public Vector3 mayorFillPoint = Vector3.zero;
    public Vector3 mayorPlantPoint = Vector3.zero;
    public Vector3 mayorHarvestPoint = Vector3.zero;
    public Vector3 mayorWeedingPoint = Vector3.zero;
    public Vector3 mayorGarbagePoint = Vector3.zero;
    Vector3 digPos = Vector3.zero;
    /// <summary>
    /// Bridge position at z 27, close to the z 28 of bridgeCenter below.
    /// </summary>
    Vector3 bridgePos = new Vector3(-142, 0, 27);
    float npcHeight = 1;

    Vector3 bankEntryPoint = Vector3.zero;
    Vector3 storeEntryPoint = Vector3.zero;
    Vector3 wanderCenterPoint = Vector3.zero;
    public string[] otherDialog = new string[16];
    /// <summary>
    /// Fixed world positions on the ground plane (y 0) used as route points.
    /// </summary>
    Vector3[] beechWayPoints = new Vector3[] { new Vector3(-186, 0, 176), new Vector3(-200, 0, 152), new Vector3(-210, 0, 138), new Vector3(-210, 0, 98),
        new Vector3(-212, 0, 68),new Vector3(-238, 0, 26)};
    Vector3[] outerTownWayPoints1 = new Vector3[] { new Vector3(-119, 0, 8), new Vector3(-8, 0, 1), new Vector3(230, 0, -28), new Vector3(238, 0, -106),
    new Vector3(-174, 0, -104)};
    Vector3[] outerTownWayPoints2 = new Vector3[] { new Vector3(-123, 0, 173), new Vector3(163, 0, 152), new Vector3(192, 0, -176), new Vector3(-202, 0, -178)
    };

    Vector3[] outerTownExplorePoints1 = new Vector3[] { new Vector3(-113, 0, -30), new Vector3(14, 0, -14), new Vector3(156, 0, -26),
    new Vector3(114, 0, -186), new Vector3(-192, 0, -168)};
    Vector3[] outerTownExplorePoints2 = new Vector3[] { new Vector3(-113, 0, 163), new Vector3(8, 0, 188), new Vector3(153, 0, 142), new Vector3(182, 0, -166),
    new Vector3(-192, 0, -168)};
    Vector3[] lonelyWayPoints1 = new Vector3[] { new Vector3(-220, 0, -190), new Vector3(242, 0, -196), new Vector3(218, 0, -26), new Vector3(-10, 0, 0),
    new Vector3(-234, 0, -32)};
    Vector3[] lonelyWayPoints2 = new Vector3[] { new Vector3(-150, 0, 188), new Vector3(180, 0, 170), new Vector3(216, 0, 138), new Vector3(234, 0, 100),
    new Vector3(238, 0, -2)};
    Vector3[] plazaWayPoints = new Vector3[] { new Vector3(14, 0, -74), new Vector3(12, 0, -92), new Vector3(-36, 0, -68), new Vector3(40, 0, -70),
        new Vector3(18, 0, -50), new Vector3(-12, 0, -92)};
    /// <summary>
    /// pathBank is a flat buffer of up to 4000 ints; pathLocation and pathLength are one-element
    /// arrays, so a method given them can write a result back into element 0.
    /// </summary>
    int[] pathBank = new int[4000];
    int[] pathLocation = new int[1];
    int[] pathLength = new int[1];
    /// <summary>
    /// Two parallel bridge lanes at x -145 and x -142, both running from z 10 to z 46; bridgeCenter
    /// sits on the -142 lane at z 28, midway between 10 and 46.
    /// </summary>
    Vector3 bridgeStart = new Vector3(-145, 0.12f, 10);
    Vector3 bridgeEnd = new Vector3(-145, 0.12f, 46);
    Vector3 bridgeStart2 = new Vector3(-142, 0.12f, 10);
    Vector3 bridgeEnd2 = new Vector3(-142, 0.12f, 46);
    Vector3 bridgeCenter = new Vector3(-142, 0.12f, 28);


    Vector3 previousPos = Vector3.zero;
    Vector3 trappedPos = Vector3.zero;

    float randomSizeAdjust = 1;
    public bool dailyGiftPending;
    public float urgentFeedbackTimeout;

    Vector3 currentDir = Vector3.zero;
    Vector3 idleDirection = Vector3.zero;
    Vector3 sitDownDirection = Vector3.zero;
    Vector3 sitDownPos = Vector3.zero;
    Vector3 standUpPos = Vector3.zero;
    public Vector3 capitalProjectLocation = Vector3.zero;
    
    public int NPCToFollow = -1;
    float followClosestDistance = 5;
    float followStandAndWaitTime = 5;
    float projectSpeed = 1f;
    public int hitPoints = 10;

    int objectToInteractWith = -1;
    /// <summary>
    /// Eight offsets around a point on the ground: four at distance 5 along the axes and four on
    /// the (±3, ±3) diagonals.
    /// </summary>
    Vector3[] childInitPos = new Vector3[] { new Vector3(5, 0, 0), new Vector3(-5, 0, 0), new Vector3(3, 0, -3), new Vector3(-3, 0, -3), new Vector3(0, 0, -5),
    new Vector3(3, 0, 3), new Vector3(-3, 0, 3), new Vector3(0, 0, 5)
    };
    int randomHair;
    int randomHairColor;
    int randomClothes;
    Vector3 exitTarget;
    float normalWalkAnimAdjust = 0.335f;
    float normalRunAnimAdjust = 0.15f;
    float urgentScalePnt;
    /// <summary>
    /// 44 scale steps: two pulses rising from 1 to 1.5 and back down, then 22 entries held at 1;
    /// urgentScalePnt is a float position into it.
    /// </summary>
    float[] urgentScale = new float[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.4f, 1.3f, 1.2f, 1.1f, 1.0f, 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.4f, 1.3f, 1.2f, 1.1f, 1f,
    1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f,
        1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f};
    bool needClearGraphs;

    bool actionComplete;

    float runCircleAngle;
    float runCircleDir;
    float runCircleTime;
    float timeToNextAnimationChange;
    float heightSpeedAdjust = 1f;
    float personalitySpeedAdjust = 1f;
    public ParticleSystem childParticles;
    bool oneSound;
    float npcLabelYAdj;
    float npcLabelXAdj;
    public int[] childHasLearned = new int[4];
    public int childIsLearning = -1;
    /// <summary>
    /// Behaviour pools: one shared set plus one set for each of the groups named silly, cranky,
    /// braggy and hyper.
    /// </summary>
    NPCControl.behaviours[] sharedBehaviours = new NPCControl.behaviours[] { behaviours.WALKTOPOINT, behaviours.RUNTOPOINT, behaviours.LOOKINGFORSOMETHING,
        behaviours.WALKTOPLAZA, behaviours.ASKAFAVOUR, behaviours.EXAMINEFLOWER, behaviours.EXAMINEWEED, behaviours.EXAMINEMINERAL, behaviours.EXAMINEHOLE,
        behaviours.EXAMINEBUG, behaviours.GOTOBANK, behaviours.GOTOSTORE, behaviours.ADMIRINGTREES, behaviours.ENJOYINGTHEBEECH, behaviours.EXAMINEOBJECT,
        behaviours.PICKWEEDS, behaviours.REQUESTFEATURE, behaviours.GOHOME};
    NPCControl.behaviours[] sillyBehaviours = new NPCControl.behaviours[] { behaviours.STARINGATTHECLOUDS, behaviours.LOOKINGATTHEMOONORSUNSET,
        behaviours.CHASINGBUG, behaviours.RUNINCIRCLE, behaviours.ADMIRINGGRASS, behaviours.WHISTLING };
    NPCControl.behaviours[] crankyBehaviours = new NPCControl.behaviours[] { behaviours.GOTOSITDOWN, behaviours.DEPRESSED, behaviours.FEELINGLONELY,
        behaviours.GOTOSITDOWNBYLAKE, behaviours.HIPS, behaviours.KICK };
    NPCControl.behaviours[] braggyBehaviours = new NPCControl.behaviours[] { behaviours.FOLLOWPLAYER, behaviours.FOLLOWNPC, behaviours.ALLERGIES, behaviours.ARGUMENT,
        behaviours.JOG, behaviours.TAICHI, behaviours.RUNONSPOT };
    NPCControl.behaviours[] hyperBehaviours = new NPCControl.behaviours[] { behaviours.HAPPY, behaviours.CHAT, behaviours.EXPLORING,
        behaviours.JUMP, behaviours.WAVE };

    void Start()
    {
        // Scales the font from the reference width, e.g. a 1920-wide screen gives xoff 1.875 and
        // fontSize (int)(24 * 1.875) = 45; yoff is computed here but the style does not use it.
        xoff = Screen.width / 1024f;
        yoff = Screen.height / 600f;
        cc = GetComponent<CharacterController>();
        myStyle = new GUIStyle();
        myStyle.fontSize = (int)(24 * xoff);
        myStyle.font = sFont;
        myStyle.fontStyle = FontStyle.Normal;
    }


    /// <summary>
    /// Sets up the model and starting state. A non-null ngc is cloned as is and npcGender is left
    /// unchanged; otherwise male picks both the template and the gender. child affects the wait
    /// times, the thinking text and the height of the urgent marker, and restore keeps the age and
    /// name already set.
    /// </summary>
    public void initNPC(bool male, bool child, CharacterGeneration ngc, bool restore)
    {
        cc = GetComponent<CharacterController>();
        if (ngc != null)
        {
            cg = Instantiate(ngc) as CharacterGeneration;

        }
        else
        {
            if (male == true)
            {
                cg = Instantiate(cgMale) as CharacterGeneration;
                npcGender = gender.MALE;
            }
            else
            {
                cg = Instantiate(cgFemale) as CharacterGeneration;
                npcGender = gender.FEMALE;
            }
        }
        // The clone is activated and put into its idle loop before any timers are set.
        cg.gameObject.SetActive(true);
        cg.gameObject.GetComponent<Animation>().Play("idlemove");
        currentAnimation = npcAnimations.IDLE;

        // During the adoption controller's start delay, adults wait 12–14 s and get their first
        // behaviour after 12–16 s; children and later spawns use 2–4 s and 2–6 s instead.
        if (pbs.mayorAdoptionControl.gameStartDelay > Time.time && child == false)
        {
            standAndWaitTime = Time.time + 12 + Random.value * 2;
            timeToNextBehaviour = Time.time + 12 + Random.value * 4;
            Debug.Log("Time wait set long");
        }
        else
        {
            standAndWaitTime = Time.time + 2 + Random.value * 2;
            timeToNextBehaviour = Time.time + 2 + Random.value * 4;
        }
        // Follow state is reset so a reused NPC does not keep a stale target.
        followClosestDistance = 5;
        NPCToFollow = -1;

        // Idle playback speed varies per NPC between 0.5 and 1.0.
        cg.gameObject.GetComponent<Animation>()["idlemove"].speed = 0.5f + Random.value * 0.5f;
        // The urgent marker is moved to world height 7; css is reused below to raise it to 9 for
        // plain children.
        Vector3 css = cg.urgentContainer.transform.position;
        css.y = 7;
        cg.urgentContainer.transform.position = css;

        // A random point within ±200 on x and z, which the NPC turns toward at once.
        idleDirection = new Vector3(-200 + Random.value * 400, 0, -200 + Random.value * 400);
        RotateTowards2(idleDirection, 500);

        if (child)
        {
            // Children get a random line from the child thinking texts; adults start with a fixed
            // status line.
            activityText2 = pbs.dialogControl.dt.childThinkingText2[(int)(Random.value * pbs.dialogControl.dt.childThinkingText2.Length)];
        }
        else
        {
            activityText2 = "Deciding what to do.";

        }
        if (restore == true)
        {
            // When restoring, an adoption-woman child is re-randomised only if both its likes and
            // dislikes are zero; all other restored NPCs keep their saved traits.
            if (isAdoptionWomanChild && cg.likes == 0 && cg.dislikes == 0)
            {
                pbs.mayorAdoptionControl.setRandomCharacter(cg);
            }
        }
        else
        {
            // isAdoptionWomanChild is checked before child, so such an NPC always gets age 4, new
            // body features and a random name, whatever the child flag says.
            if (isAdoptionWomanChild)
            {
                cg.setNPCBodyFeatures(false);
                pbs.mayorAdoptionControl.setRandomCharacter(cg);
                cg.startAge = 4;
                cg.age = 4;
                if (male == true)
                {
                    characterName = pbs.mayorAdoptionControl.getRandomMaleName();

                }
                else
                {
                    characterName = pbs.mayorAdoptionControl.getRandomFemaleName();
                }

            }
            else
            if (child == true)
            {
                // Other children keep the traits of the model they were cloned from, get no name
                // here, and have their marker raised to y 9.
                Debug.Log("is adopted start");
                css.y = 9;
                cg.urgentContainer.transform.position = css;
            }
            else
            {
                // Adults get fresh body features, a start age of 18 with ageing turned off, and a
                // random name that matches their gender.
                cg.setNPCBodyFeatures(false);
                cg.startAge = 18;
                cg.dontAge = true;
                if (male == true)
                {
                    characterName = pbs.mayorAdoptionControl.getRandomMaleName();

                }
                else
                {
                    characterName = pbs.mayorAdoptionControl.getRandomFemaleName();
                }


            }
        }
    }

    /// <summary>
    /// Applies one uniform scale factor to the whole NPC transform; a value of 1 leaves it at
    /// normal size.
    /// </summary>
    public void setChildAdoptionScreenScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }
}
