/*
 * Declares the state of the player controller MonoBehaviour: public references to control
 * components, scene objects, textures and legacy GUI elements, plus private flags, phase counters,
 * timers and cached positions. Unity serializes public fields, so a value saved in a scene or
 * prefab replaces the initialiser written here. Unity does not serialize private fields, so they
 * start from these initialisers. The phase fields here start at 0 or -1, and the activity flags
 * start false. RequireComponent makes Unity add a HUDControl to the same GameObject when this
 * script is added.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JsonFx.Json;


[RequireComponent(typeof(HUDControl))]
public partial class PlayerBehaviourScript : MonoBehaviour
{

    /// <summary>
    /// Being const, the string is copied into each place that reads it at compile time, so changing
    /// it only takes effect where that code is rebuilt.
    /// </summary>
    public const string versionText = "Version:0.4.7:21/12/15";

	/* Cheats */
	bool isAmazon = false;
	/// <summary>
	/// These flags are private and not serialized, so nothing in the Inspector can turn them on;
	/// they stay false unless code assigns them.
	/// </summary>
	bool FIXTIME = false;
	bool TESTVERSION=false;
	bool SELFDESTRUCT=false;
	bool DEBUGENABLED=false;
	bool TAPTODEBUG=false;
	bool TAPTODEBUGENABLED=false;
	bool FORCELOADFROMDEVICE = false;
	bool FORCELOADFROMSERVER = false;
	/// <summary>
	/// Unlike the flags above, this one is public, so a value set in the Inspector overrides the
	/// false initialiser.
	/// </summary>
	public bool debugUUID=false;


	/* Attached Classes */
	public HUDControl hudcontrol;
	/// <summary>
	/// Public component references are filled in through the Inspector or by code; any left
	/// unassigned hold no object until something sets them.
	/// </summary>
	public MenuControl menuControl;
	public DialogControl dialogControl;
	public MineralControl mineralControl;
	public PlantControl plantControl;
	public MayorAdoptionControl mayorAdoptionControl;
	public CaptureScreenShotControl captureScreenShot;
	public TownFeatureUI townFeatureUI;

	public StoreInteractionControl storeInteractionControl;
	public ClothesStoreInteractionControl clothesStoreInteractionControl;
	public BankInteractionControl bankInteractionControl;
	public TownHallInteractionControl townHallInteractionControl;
	public MuseumCollections museumCollections;
	public PathfindingControl pfc;
	public FacebookControl fb;
	public TwitterControl twitter;
	public InAppPurchaseControl iapControl;
	public GameObject NPC; //Concierge
	public MuseumCurator museumCurator;
	public TentControl tentControl;
	public GameObject townhallCurator;
    public MrsMottersheadControl mrsMottershead;
	public CapitalProjectsControl cpc;
	public PortraitGrabber portraitGrabber;
	public SwrveControl swrve;
    public IntroStoryControl introControl;
    public GarbageControl garbageControl;
    public QuestControl qc;
    public TutorialControl tutorialControl;
    public TownEventsControl townEventsControl;
	public DialogSpeechControl dialogSpeechControl;
	public HolidayControl holidayControl;
	public SocialAPIControl socialAPIControl;
	public ClockChime clockChimes;
	public FarmingControl farmingControl;
	public TreeControl treeControl;

	/// <summary>
	/// Public bools such as these can be changed from the Inspector, so their runtime starting
	/// values may differ from the initialisers shown.
	/// </summary>
	public bool isIpad = false;
	public bool ready = false;
	public bool altitudeCull=false;
	public bool bridgeIsFixed=true;
	public bool gameStartActive = false;
	
	/// <summary>
	/// Two separate public flags: one can be set without the other, and both start false.
	/// </summary>
	public bool		succession=false;
	public bool		forceSuccession=false;
    public GameObject[] otherNPCs;
    public int newCameraPosition = 0;
    public float doubleclicktime = 0;
    /// <summary>
    /// Private and not serialized, so it always begins at 0 and has to be captured by code before
    /// it can serve as a reference height.
    /// </summary>
    private float camerayposinit=0;
	public bool playerrotatingtodirection=false;
	public bool playershouldrun = false;
	public bool playershouldskid = false;
	public bool isInside = false;
    public float luckValue=0;
    public bool testGlitch = false;
    public bool autoBotanicalGarden = false;
	public bool dailyTaskAvailable = false;
	/// <summary>
	/// Starts at the ROOMIDS.TotalIDs member, not at a named room, while isInside starts false.
	/// </summary>
	public ROOMIDS insideRoomID = ROOMIDS.TotalIDs;
    bool setGameRestore=false;
	Vector3 playerDirVector;
	public Camera maincamera;
	public SoundFXController sfx;

	public AudioSource sfx_music;
	public AudioSource sfx_music2;
	
	public GameObject endOfPathEffect;

	Vector3 camerapos ; // Camera Position
	public Vector3 cameramainpos; // New Camera Position
	/// <summary>
	/// The 1.7 initialiser applies only until the component is saved with an Inspector value, which
	/// then takes priority.
	/// </summary>
	public float  cameraZdistance = 1.7f;	
	Vector3 cameramainposcopy;    //Camera smooth to position
	public bool smoothCameraToNormalPosition = false;
	public GameObject player;
	public ObjectPathController playerOPC;
	public GameObject minimapcamera;
	public GameObject player2;  //Camera Finder Focus Object
	public GameObject playershadow;
	public GameObject thetown; // Terrain
	public GameObject theBorder; // Gameobject around town
	/// <summary>
	/// Array lengths come from the Inspector; an array left unset in a scene is empty or
	/// unassigned, so indexing it needs a length check.
	/// </summary>
	public GameObject[] interiors; // List of Gameobject Interiors

	public GameObject interiorExitPoint; 
	public GameObject interiorExitArrow;
	public GameObject interiorLight1;
	public GameObject interiorLight2;
	public GameObject interiorLight3;
	public GameObject[] interiorDayLights;
	public GameObject[] interiorLampLights;
	public GameObject[] windowPanes; // An array of all Windows
	public GameObject doorObject;
	public GameObject interiordoor; // Specific door for interior
	public GameObject[] doors; // List of Game Object with doors
	public GameObject[] houses; // List of All House Game Objects
	/// <summary>
	/// Declared separately from houses, so the two arrays can hold different objects and lengths
	/// even though both have the same comment.
	/// </summary>
	public GameObject[] allhouses; // List of All House Game Objects
	public GameObject[] grass; // Controls the pine tree bush lower levels
	public GameObject[] nightlights; // Hazard lights/ Lamp posts lights
	/// <summary>
	/// These three arrays are private and unserialized, so they are null until code allocates or
	/// finds their contents.
	/// </summary>
	GameObject[] windows; // Windows for all houses
	GameObject[] lampposts; // Array of lampposts with lights on at night via DayNightColour
	GameObject[] pathMarkers; // markers that oscillate when player running

	public GameObject partyTown;
	public GameObject leaves;

	public AllInsectControl aic;
	public TownFeatureControl tfc;

	/// <summary>
	/// GUITexture and GUIText are Unity's legacy screen-space GUI components, used here for the
	/// loading screen and, further down, the speech and dialog panels.
	/// </summary>
	public GUITexture	splash;
	public GUITexture	loadingbar;
	public GUITexture	loadingCover;
	public GUITexture	loadingUnderlay;
	public GUIText		loadingText;
	public GUIText		loadingText2;

	public GameObject	Hole;
	/// <summary>
	/// Public, so the count of 6 can be replaced per scene from the Inspector.
	/// </summary>
	public int 			totalholes = 6;

	public GameObject[]	flowers;
	public AnimationClip player2walk;
	public GameObject[] footprints;
	public GameObject	allfireflies;

	public GameObject	glasspane;
	public Material 	glasspanemat;

	public GameObject	pavingMat;

	/* Player Props */
	public GameObject[]	playerLeftHand;
	/// <summary>
	/// Player props are arrays of GameObjects, so each prop slot can hold several objects chosen by
	/// index.
	/// </summary>
	public GameObject[]	playerHand;
	public GameObject[]	playerShovelPos;
	public GameObject[]	playerHat;
	public GameObject[]	playerStatusHat;
	public GameObject playerLocator;
	public GameObject[] playerToolPos;

	public GameObject[] playerLeftFoot;
	public GameObject[] playerRightFoot;

	public GameObject doorArrow;
	public GameObject shovelTarget;
	public GUITexture shovelLabel;
	public Texture[] shovelTargetTextures;
	public GUITexture pickLabel;
	public GUITexture pickCancelLabel;
	/// <summary>
	/// A private float left at 0, so any flash timing built on it starts from zero on each load.
	/// </summary>
	float playerLocatorFlash = 0;
	public GameObject finderRing;
	float finderRingFlashTime =0;
	/* End Player Props */
	
	/* Start Speech */
	public bool	speechDialogOn = false;
	/// <summary>
	/// The speech bubble state keeps inflate amounts and tickers as floats that start at 0, so both
	/// bubbles begin fully collapsed.
	/// </summary>
	float timeToSpeechDialogAppear = 0;
	float speechAdjustCameraX=0;
	int playerSpeechPosition = 0;
	float inflateSpeechBubbleRight = 0;
	float inflateSpeechBubbleLeft = 0;
	
	float playerSpeechTicker =0;
	float otherSpeechTicker =0;
	
	public GUITexture speechBubbleRight;
	public GUITexture speechBubbleLeft;

	public GUITexture speechBubbleHeart;
	public GUITexture speechBubbleHeartFill;

	public GUITexture speechBubbleThought;
	public GUIText speechBubbleThoughtText;
	public GUITexture speechBubbleThoughtIcon;
	public GameObject speechBubbleTransferObject;
	public GameObject greenMarker;
	public Texture[] greenMarkerTextures;
	public GameObject greenMarkerArrow;
	float greenMarkerBob =0;
	/// <summary>
	/// Private, so this 1.5 value can only change in code and not from the Inspector.
	/// </summary>
	float greenMarkerEnableDelay = 1.5f;
	float greenMarkerArrowYPos;
	public GUIText playerSpeech;
	public GUIText playerSpeech2;
	public GUIText playerSpeech3;
	public GUIText otherSpeech;
	public GUIText playerSpeechName;
	public GUIText otherSpeechName;
	/// <summary>
	/// Starts false on every load because private fields are not serialized.
	/// </summary>
	bool capturedSomething=false;
	/* End Speech */

	Vector3 shovelDir;

    /* End Player Stuff*/

    /* World Props */
    
	public GameObject torch;
	public	GameObject			sunlights; // Time of day colour caller script;
	public	Light			sunlight;
	public Texture		cloudCookie; // The Texture of clouds cast upon town
	
	/// <summary>
	/// A public int with initialiser 2; an Inspector value replaces it.
	/// </summary>
	public int 			ptimeofday = 2;

	public GameObject 	thesun; // The Sun Object
	public GameObject 	themoon; // Moon
	public Texture[] 	moons; // Array of Moon faces
	
	public GameObject	thehills; // The Hills behind town
	public GameObject	theclouds;	// newly added cloud masses flocking through in the background

	GameObject wall; // The outerWall of props

	/* Textures List */
	public Texture	doorHighlightTexture;
	public Texture	doorNormalTexture;
	public Texture  houseSnowTexture;
	public Texture	houseHighlightTexture;
	public Texture  houseNormalTexture;
	public Texture	hillNormalTexture;
	public Texture	hillSnowTexture;

	public Texture	faceNormalTexture;
	public Texture	faceOldTexture;
	public Texture	greenRingTexture;
	public Texture	blueRingTexture;
	public Texture	greenRingArrowTexture;
	public Texture	blueRingArrowTexture;

	public Texture	pathBlob;
	public Texture	pathBlob2;

	public GameObject	 face;  // the Face Object
	public GameObject statusface;
	bool			old=false; // Is the Player Old
 
	/// <summary>
	/// No initialiser, so it starts at the int default of 0.
	/// </summary>
	int			roomNumber; // The Room Number the player is In

	/* Player State */
	public GameObject[] floorSliderIcons;
	/// <summary>
	/// The decorate UI keeps separate icon arrays for floors, wallpaper and furniture, each with
	/// its own slider object.
	/// </summary>
	public GameObject[] wallPaperSliderIcons;
	public GameObject[] furnitureSliderIcons;
	public GameObject furnitureSlider;
	public GameObject wallPaperSlider;
	public GameObject floorSlider;
	public GameObject leftSliderArrow;
	public GameObject rightSliderArrow;
	public GameObject decorateTab;
	
    /// <summary>
    /// An array of Collider components, not GameObjects, so entries can be queried for bounds or
    /// hits directly.
    /// </summary>
    public Collider[] collisionObjects;


	/* Grasses list */
	public Texture[] grasses;
    /// <summary>
    /// Private and unserialized, so it is null until code assigns it.
    /// </summary>
    GameObject maincameraobject;
    // Player Action related
    public Component body;
	public Transform playertarget; // where is the player targeted to start running towards?
	
	/// <summary>
	/// A field of the playerActionType enum, so only that type's members are valid values.
	/// </summary>
	public playerActionType playerAction;

	public GameObject snowEffect;
	public GameObject rainEffect;

	public GameObject clouds1;
	public GameObject cloudsMaterial1;
	public GameObject cloudsMaterial2;
	public GameObject fogEffect;
	public GameObject snowGroundCover;
	public GameObject snowGroundCover2;

	public GameObject allGodBeams;
	public GameObject[] godBeams;
	/// <summary>
	/// Vector3 is a struct, so positions stored here are copies that do not move when the god beam
	/// transforms later move.
	/// </summary>
	Vector3[] godBeamsInitPos;
	float cloudRollTime=0;
	
	public GameObject fogLayer1;
	public GameObject fogLayer2;
	public GameObject fogLayer3;
	public GameObject fogLayer4;
	
	/// <summary>
	/// The three room sizes are ints with no initialiser, so they read 0 until set.
	/// </summary>
	int leftPlayerRoomSize;
	int rightPlayerRoomSize;
	int topPlayerRoomSize;
	/// <summary>
	/// Starts at the IDLE member of animationType.
	/// </summary>
	animationType playerAnimationType = animationType.IDLE;
	
	/* for double taps */
	bool playertappedonce; 
	/// <summary>
	/// Starts false; its companion playertappedonce has no initialiser and also defaults to false.
	/// </summary>
	bool ignoremouseup = false;	
	
	/// <summary>
	/// Each tool has a have flag and an int level, all starting false and 0, so a fresh component
	/// owns no tools at level 0.
	/// </summary>
	public bool playerHasNet = false;
	public int	netLevel = 0;
	public bool playerHasShovel = false;
	public int	shovelLevel = 0;
	public bool playerHasMachete = false;
	public int	macheteLevel = 0;
	public bool playerHasPickaxe = false;
	public int	pickaxeLevel = 0;
	public bool playerHasWateringCan = false;
	public int	wateringcanLevel = 0;
	public bool playerHasAxe = false;
	public int	axeLevel = 0;
	/// <summary>
	/// Each pending flag is paired with a Vector3 point declared alongside it; the point defaults
	/// to Vector3.zero until set.
	/// </summary>
	public bool	pickaxePending = false;
	public bool axePending = false;
	public bool machetePending = false;
	public Vector3 machetePoint;
	public Vector3 pickaxePoint;
	
	/// <summary>
	/// Point has no initialiser, so it starts as Vector3.zero like digPoint.
	/// </summary>
	public bool digPending = false;
	public Vector3 digPoint;
	public Vector3 Point;
	
	public bool playerHasSeed = false;

	/// <summary>
	/// Three private fields left at their defaults: false, false and 0.
	/// </summary>
	bool playerReleasedNet4;
	bool ambientLightOnly;
	int netType;
	
	float openingDoorAngle;
	/// <summary>
	/// Public int phase that starts at 0; an Inspector value replaces that initialiser.
	/// </summary>
	public int playerEntersHousePhase = 0;
	
	/// <summary>
	/// An AnimationState reference is null until code fetches one from an Animation component.
	/// </summary>
	AnimationState opendooranimation;

    public GameObject[] otherCharacters;
    bool zoomInOnPlayer = false;
	public bool isDecorating=false; // Are we to zoom the camera top-down when the player is decorating?
	bool pcPinchMode=false; // pc pinch zooming in 3d
	public bool testProcess = false;

	bool zoomBack=false;
	
	public GameObject sea1;
	public GameObject scum1;
	public GameObject scum2;
	public GameObject scum3;
	public GameObject scum4;
	public GameObject scum5;
	public GameObject scum6;
	int temp;
	
	public SkinnedMeshRenderer smr; /* Player Body 1*/
	public SkinnedMeshRenderer smr2; /* Player Body 2 */
	SkinnedMeshRenderer smr3; /* temp player body */
	SkinnedMeshRenderer mr; /* main body */
	
	public Mesh bodyType1; /* Player Body Type 1 */
	public Mesh bodyType2; /* Player Body Type 2 */
	Mesh bodyMerge; /* for merge vertexes */
	
	public GameObject mbody; /* Main Player Prefab (GameObject) */
	public GameObject upperArm; /* upper arm of the main player */
	
	public bool userTappedUI;


	/// <summary>
	/// Private, so it is always false when the component starts.
	/// </summary>
	bool playerShouldInitInside = false;			

	public bool debugOn = false;

	public GameObject	belly; /* player belly */
	
	public TownGeneration generatedTown;


	public GameObject blowingLeaves;


	public ParticleSystem fallingLeaves;

	public ParticleSystem smokeDust;

	/// <summary>
	/// Both time values are longs that start at 0.
	/// </summary>
	public long lastPlayedTime = 0;

	public long timeSinceLastPlayed = 0;


	public bool playerPickedUp;
	public bool playerDropped;
	/// <summary>
	/// Starts at 2, unlike the nearby timers that start at 0.
	/// </summary>
	float playerDroppedTime = 2;

	/// <summary>
	/// Public and starting at 0, so the Inspector or code sets the year position.
	/// </summary>
	public int yearMinutes = 0;


	public bool childAdopted = false;

	public GameObject adoptedChild;



	/// <summary>
	/// One of the few private bools initialised to true rather than false.
	/// </summary>
	bool testNoPath=true;

	public bool dailySalaryDue;


	private bool introPlayed = false;
	public bool playIntro=false;

	public int totalMinutesPlayed=0;
	/// <summary>
	/// Starts at 60 while totalMinutesPlayed starts at 0.
	/// </summary>
	float nextMinutePlayed=60f;

	public bool playerTaskPending = false;
	bool newNPCAvailable = false;

	public int swarmTotal = 0;
	public int swarmType = 0;
	public int swarmLocation = 0;


	/// <summary>
	/// A long starting at 0, which is also the default for the other long time fields in this
	/// class.
	/// </summary>
	public long serverTime = 0;
	

	public bool restart = false;

	bool cloudLoad = false;
	
	GameObject testObject;

	public GameObject exceptionUI;


	public bool FBSynched = false;
	public int FBSyncPhase = 0;

	public bool testForExternalPlay=false;

	public bool dontCheckForExternalPlayUntilSave=false;

	bool treeTargetedWithAxe=false;

	private bool mmRestorePending = false;
	private bool mmRestoreFailed = false;

	/// <summary>
	/// Loading keeps its own phase counters and the loading bar's position and size as private
	/// floats, all starting at 0.
	/// </summary>
	int loadPhase = 0;
	private int loadGameFromServerPhase=0;
	public bool loaded = false;
	private float loadingbarX=0;
	private float loadingbarY=0;
	private float loadingbarWidth=0;
	private float loadingbarHeight=0;

	public bool cutsceneOn = false;
	/*Saving */
	bool noLocalSaveHashFound=false;
	
	float linkFBTimeOut=0;

	public float windspeed = 2.25f;


	protected Vector3 lastTarget;

	/// <summary>
	/// Private float starting at 120, so only code changes it.
	/// </summary>
	float nextSave  = 120;

	int serverSaveCount=0;
	int serverTimeCount=0;

	/// <summary>
	/// Starts at 50.0, set apart from the other timers that start at 0.
	/// </summary>
	float testPlayerStill=50.0f;

	public GUIText gameSaved;

	public bool loadCloudGame = false;
	public bool restoreLogin=false;
	public float restoreLoginTimeout=0;
	private float restoreDelay = 0;

	bool test = false;

	bool loggingIn = false;

	float tryLogin = 0;

	private float linkToFBTimeLimit=0;
	
	int serverTimeRequested=0;
	
	long timePaused=0;
	
	bool done=false;
	
	float runtime=0;
	
	public long systemTime=0;
	bool checkDoubleTapHold = false;
	float checkDoubleTapHoldTime = 0;

	bool exceptionThrown = false;
	Vector3 touchBegin;
	/// <summary>
	/// No initialiser, so it starts at 0.
	/// </summary>
	float timeToNextException;

	int whichMusic =   0;

	/// <summary>
	/// Starts at 140.
	/// </summary>
	float nextNewTown = 140f;
	
	public GameObject statusHead;
	int markerLitStart = 0;
	Vector3[] pathPoints;
	int currentPathPoint;
	int runMarkers;
	float runMarkerTimer;
	int whichFoot;

	public ParticleSystem leftFootDust;
	public ParticleSystem rightFootDust;
	public ParticleSystem skidDust;

	int nextfootstep;
	/// <summary>
	/// The walk and run cycles both start at 2.
	/// </summary>
	int pWalkCycle =2;
	int pRunCycle= 2;
	


	GameObject playerHoleSelected;
	bool playerFillingHole = false;
	int playerHoleFillingPhase = 0;
	/// <summary>
	/// Starts at -1, which cannot be a valid zero-based index, so it differs from a selection of
	/// element 0.
	/// </summary>
	int playerHoleNumberSelected = -1;
	bool holeRemoved = false;
	bool holeFilled = false;
	/// <summary>
	/// Starts at 3, not 0.
	/// </summary>
	float dirtFillTime = 3;
	int holeFillSoundPhase = 0;

	public bool playerPlanting=false;
	float plantPickScale = 0;

	int playerPlantingPhase = 0;
	bool playerHasPlanted = false;
	bool playerGatheringPlant = false;
	/// <summary>
	/// Starts at -1 while most other phase counters here start at 0.
	/// </summary>
	int playerGatheringPlantPhase=-1;
	// Plant Hole
	GameObject playerPlantingHoleSelected;
	int playerPlantingHoleID;
	// Plant
	GameObject playerPlantSelected;
	/// <summary>
	/// Both selections start at -1, outside the range of any zero-based index.
	/// </summary>
	int playerPlantNumberSelected = -1;
	int playerIconSelected=-1;

	public GUITexture digHoleBubble;

	float showDigHoleBubble=0;

	public GameObject plants;
	
	int plantIDToPlant;
	int seedID;
	Vector3 plantSelectedPos;

	bool plantHoleCreated=false;
	float pickDelay = 0;

	bool playerGatheringVeg;
	int playerGatheringVegPhase;

	bool playerWateringPlant;
	int playerWateringPlantPhase;
	public ParticleSystem wateringCanParticles;
	public ParticleSystem wateringCanAreaParticles;
	Vector3 spoutPos;


	public bool playerFertilizing=false;
	int playerFertilizingPhase=0;
	public ParticleSystem particleFertilizer;
	GameObject playerMineralSelected;
	bool playerGatheringMineral = false;
	/// <summary>
	/// The mineral phase starts at -1, like the plant and garbage gathering phases.
	/// </summary>
	int playerGatheringMineralPhase=-1;
	bool mineralGathered=false;

	GameObject playerGarbageSelected;
	bool playerGatheringGarbage = false;
	/// <summary>
	/// Starts at -1, the same as playerGatheringMineralPhase.
	/// </summary>
	int playerGatheringGarbagePhase=-1;
	bool garbageGathered=false;

	GameObject lastTap;

	public bool zoomCamera = false;
	float zoomCameraTime = 0;
	float rotateDoorAmount ;
	float enterHouseZoomdx;
	float enterHouseZoomdy;
	float enterHouseZoomdz;
	// lose time tick
	int passdelay;

	/// <summary>
	/// Private, starting false.
	/// </summary>
	bool animationComplete = false;

	bool reachpoint = false;
	Vector3 playerExternalExitVector;
	int openingExternalDoor = 0;

	bool enteringCave=false;
	bool enteringTent=false;
	
	float exitArrowFlash=0;

	bool withChild=false;
	public bool doorIsOpen=false;
	public int playerSitDown= 0; // 0 =  nothing, 1=entering animation, 2=sitting, 3= leaving animation
	float rTimeSD;
	Vector3 playerSitDownPos;
	Vector3 playerPreSitDownPos ;
	Vector3 playerBenchPos;
	bool quickSit = false;
	GameObject benchToSitOnObject;
	/// <summary>
	/// Eight area ground objects and one paving object, each assigned separately in the Inspector.
	/// </summary>
	public GameObject area1Ground;
	public GameObject area2Ground;
	public GameObject area3Ground;
	public GameObject area4Ground;
	public GameObject area5Ground;
	public GameObject area6Ground;
	public GameObject area7Ground;
	public GameObject area8Ground;
	public GameObject area1Paving;
	float speechAdjust = 0;
	bool cameraFollowingRun = false;

	bool pzoomBack;
	float speechDialogCameraAdjust;
	public Camera selectedCamera;
	float touchDelta = 0;
	// Speed of touches
	float speedTouch0 = 0;
	/// <summary>
	/// speedTouch0 and speedTouch1 both start at 0.
	/// </summary>
	float speedTouch1 = 0;
	bool zooming = false;
	// Zoom data
	float diffx=0;
	float diffy=0;
	float diffz=0;
	/// <summary>
	/// zoompos and zoomdir are ints starting at 0, separate from the float diffs declared above
	/// them.
	/// </summary>
	int zoompos=0;
	int zoomdir=0;
	public bool pinchzoom=false;
	bool navigating = false;
	float initialPinchDistance = 0;
	float mousedowncount = 0;

	/// <summary>
	/// Public floats starting at 0, so an Inspector value can give the camera momentum a non-zero
	/// starting value.
	/// </summary>
	public float cameraxmomentum = 0;
	public float camerazmomentum = 0;
	public float cameraxmomentumcount = 0;
	public float camerazmomentumcount = 0;
	/* for swing net animation */
	bool swingingNet = false;
	bool swingingMachete = false;
	bool swingingPickaxe = false;
	bool startsneak = false;
	Vector2 startPinch;
	Vector3 worldPoint;
	Vector3 worldPointLookAt;
	public bool distanceMove = false;
	public bool dragMap = false;
	public bool mapWasDragged = false;
	public GameObject	playerCollision;
	float dragDistance;
	float tapOnPlayerTime = 0;
	float playerZDiff=0;
	float dragCameraStartX;
	float dragCameraStartZ;
	Vector3 m_MouseDownPos;
	Vector3 lastMousePos;
	bool m_Drag = false;
	bool bswipedown;
	float swipeLength;
	bool butterflyWasSwiped;
	bool fireflyWasSwiped;
	

	float netdangley=0;

	int netStarts=0;

	/// <summary>
	/// Public, while its companion pswingNetFrame is private; both start at 0.
	/// </summary>
	public float swingNetFrame=0;
	float pswingNetFrame=0;
	int swingNetDir=0;
	public bool netPending=false;
	public bool distanceMoveWithNet=false;
	public bool targetWithShovel = false;


	float checkDoubleTap = 0;



	AnimationState swingnetanimation;

	
	int countNetTutorial=0;
	float netTutorialTime=0;
	/// <summary>
	/// Starts at -15 rather than 0.
	/// </summary>
	float holdNetCaught =-15f;
	bool netCaughtInAir = false;



	public ParticleSystem netParticles;
	
	public ParticleSystem sparks;
	public ParticleSystem woodChips;
	
	float pf=0;

	/// <summary>
	/// Public float starting at 0, separate from the private holdNetCaught.
	/// </summary>
	public float childholdNetCaught=0;
	public GameObject[] shovelBlade;

	public GameObject[] shovelEarth;
	Vector3 shovelGridPos; //dirt blob

	public ParticleSystem shovelDust;
	public ParticleSystem shovelFillDirt;
	public ParticleSystem plantDestruction;

	bool holeSet = false;
	float dirtEmitTime = 0;
	public bool shovelInUse = false;

	Vector3 shovelTargetPos;

	bool shovelTargetMoveActive = false;

	float targetWithShovelStart = 0;
	/// <summary>
	/// Starts at 1 while targetWithShovelStart starts at 0.
	/// </summary>
	float targetWithShovelButtonsAvailableTime = 1;

	//Grass Particles
	public ParticleSystem grassParticles;

	public GameObject[] machete;
	public GameObject[] macheteBlade;
	bool macheteHasCut = false;
	public ParticleSystem macheteBreak;
	public bool macheteInUse = false;

	bool pickaxeHasCut = false;

	public bool usingAxe = false;
	public bool axeInUse = false;

	/// <summary>
	/// Starts at 1.
	/// </summary>
	float horizonScrollXPos = 1;
	public GameObject horizonSky;
	public GameObject horizonStars;
	public GameObject shootingStar;
	public GameObject horizonCloudBank1;
	public GameObject horizonCloudBank2;
	
	public GameObject starsAndShoot;
	
	public GameObject[] stars;
	
	float shootingStarLifeTime;
	float timeToNextShootingStar;
	float shootingStarXPos;
	float shootingStarYPos;
	float shootingStarAlpha;
	float shootingStarStartRot;
	
	
	/// <summary>
	/// Starts at 0.
	/// </summary>
	int moonPhase =0 ;

	public GameObject npcTarget;

	float inflateThoughtBubble = 0; 
	int thoughtBubblePhase=0;
	public string thoughtBubbleObjectName;
	public Texture thoughBubbleIconTexture;
	bool thoughtBubbleOn=false;
	public bool thoughtBubblePending=false;
	int thoughtBubbleType;

	float showThoughtBubbleTime = 0;

	public bool npcFinishedTalking=false; // has the npc finished talking - can start next phase?
	bool dialogChoice3Pending = false;

	bool setSpeechBubblePos=false;
	int playerDialogPnt=1;
	int otherDialogPnt = 1;

	public int  handOverPhase = 0;// 0 = idle, 1=giving item, 2=received item, 3=npc given item back if it was a favour


	bool handOverObjectIsRare = false;

	/// <summary>
	/// C# is case-sensitive, so this is a different field from handOverdelay and handOverDelay
	/// further down; each holds its own value.
	/// </summary>
	float handOverPause = 0;

	float handOverYPos = 0;

	Vector3 handOverToPos;
	float handOverToPosYAdj;
	bool askingFavour = false;

	public float nextSpeechTime=0;
	bool endSpeechTicker = false;
	int speechTurn = 0;
	bool closeSpeechDialog = false;
	public bool dialogChoice = false;
	public bool dialogChoice3 = false;
	bool bestieChoice = false;
	public int dialogChoiceOption =0;
	public int adoptedChildOption = 0;

	float pEmission = 0;

	public GUITexture dialogPanel;
	public GUIText dialogPanelText;
	public GUIText dialogPanelYes;
	public GUIText dialogPanelNo;


	public bool favourObjectRequiresSpawn=false;


	float handOverdelay = 0;

	
	bool playerAnswers = false;

	//Furniture Items
	int[] rfc;


	/// <summary>
	/// The room limits have no initialisers, so they read 0 until set.
	/// </summary>
	float playerRoomLeftLimitX;
	float playerRoomRightLimitX;
	float playerRoomTopLimitZ;
	
	bool rotatingFurniture = false;
	GameObject	furnitureSelected;
	GameObject furnitureSelectedGlow;
	float furnitureGlowTime=0;
	bool movingFurniture=false;
	bool holdingFurniture = false;
	float holdFurnitureTime = 0;
	public GUITexture[] furnitureIcons;
	public GUITexture[] wallPaperIcons;
	public GUITexture[] floorIcons;

	bool furnitureObjectIsOnGround=false;

	/// <summary>
	/// Written with an explicit 0.0f, the same value a float gets by default.
	/// </summary>
	float glowVal = 0.0f;

	bool goingToBed = false;
	int goingToBedPhase =0;
	int goingToBedSide = 0;

	bool goingToOpenSomething=false;
	int goingToOpenSomethingPhase = 0;
	float bedDir=0;
	Transform cupboardDoor;
	float cupboardDoorAngle = 0;

	public bool 	dragAndDropFurniture=false; //Deco UI
	bool decorateButtonDown = false;
	bool scrollingDecorateIcons = false;
	bool dragIconMode =false;
	int dragAndDropIcon = 0;
	/// <summary>
	/// Starts at -1 while the other decorate fields start false or 0.
	/// </summary>
	int decorateMode=-1;
	float dScrollAmountX;
	float dScrollAmountY;
	
	float dTouchHoldPosX;
	float dTouchHoldPosY;
	float dTouchMomentumX = 0;
	
	
	//TestRay - Coridor collision detection
	Bounds hitbounds;
	/// <summary>
	/// Private and null until assigned.
	/// </summary>
	GameObject testo;



	public GameObject housePurchaseDialog;
	public GameObject houseCompleteDialog;
	public GameObject housePurchaseScreen;
	
	public GameObject houseConstruction;
	
	public GameObject forSaleSign;
	public Texture soldTexture;
	bool housePurchaseDialogScreen=false;

	public GameObject newHouse;
	public GameObject newHouseConstruction;

	bool buyHouse = false;
	bool houseReady = false;

	bool housePurchaseDialogEnd = false;

	float yscale=0;

	/// <summary>
	/// A long starting at 0.
	/// </summary>
	long houseCompletionTime = 0;

	public GameObject swipeTrail;
	
	public Texture swipeImage;
	
	/// <summary>
	/// Starts at -1.
	/// </summary>
	int swipeLinePos = -1;
	
	Vector3 pmousepos;
	
	Vector3 cmousepos;
	
	Vector3 ccamerapos;
	
	Vector3 ccamerapos2;
	
	Vector3 phit;
	
	bool testdone=false;

	int totalFoundHoles = 0;

	GameObject[] roomObstructions;
	/// <summary>
	/// Explicitly null, the same as the default for a reference field.
	/// </summary>
	GameObject facingWall=null;
	Color facingWallColor;
	MeshRenderer[] facingWallMeshes;
	Vector3 facingWallPos;
	int totalTempStore=0;

	public GameObject highClouds;

	public GUIText hourText;

	int weatherinc=0;

	public GameObject debugInterface ;
	bool rotateHUDLady = false;
	bool debugSet = false;

	public bool gameStartZoom = false;
	int totalWalkToPositions;
	int totalGrass;
	/// <summary>
	/// A long starting at 0.
	/// </summary>
	long rggTime=0;
	int grassUpdate =0;
	int blow = 0;
	bool grassTableMade=false;
	bool gIBG=false;


	public GameObject[] grassInitObject;

	public GameObject droppedObject;
	public GameObject droppedPlantObject;
	public GameObject droppedObjectNoBillboard;
	public GameObject droppedObjectShadow;

	public int totalDroppedObjects=0;
	/// <summary>
	/// All four drop values start at -1, so none of them matches an id of 0 until set.
	/// </summary>
	int itemIDToDrop=-1;
	int itemIDTypeToDrop =-1;
	int itemColorToDrop =-1;
	int itemUsedToDrop=-1;

	float eTime;
	GameObject playerObjectSelected;
	bool playerGatheringObject = false;
	bool objectGathered = false;
	/// <summary>
	/// Starts at -1, while objectSelected starts at 0.
	/// </summary>
	int playerGatheringObjectPhase = -1;
	int objectSelected = 0;
	float lightningOn = 0;
	bool sporadicRain = false;

	bool sporadicSnow = false;


	bool thunderStorm = false;
	/// <summary>
	/// A long with no initialiser, so 0.
	/// </summary>
	long timeToNextWeatherChange;

	float snowTransparencyLevel=0;


	float timeToNextThunder=0;
	/// <summary>
	/// Public long starting at 0.
	/// </summary>
	public long playerBornTime =0;

	/// <summary>
	/// Static, so one value is shared by every instance of the class, and Unity does not serialize
	/// it from the Inspector.
	/// </summary>
	public static int SPRING = 0;//0 - false // 1 - true

	public bool fiveOClockReset = false;

	int previousPlayedYearMinutes =0;

	public bool isFirstTimePlay = false;

	public bool  lotteryPending = false;

	public bool isFirstDayOfPlay = false;

	long lastPlayedTimeStamp = 0;

    /// <summary>
    /// No initialiser, so it starts at 0 like the other long time stamps.
    /// </summary>
    public long firstPlayedTimeStamp;

	bool quitGame=false;
	/// <summary>
	/// quitGame and quitGameTime start false and 0.
	/// </summary>
	float quitGameTime=0;

	/* test if 5pm offline/online */

	public bool fiveOClockResetOnlineTest =false;
	/// <summary>
	/// totalDaysPast and totalHoursPast start at 0.
	/// </summary>
	public bool fiveOClockResetOnlineTestDone = false;
	int totalDaysPast=0;
	int totalHoursPast=0;

	bool firstTimePlay=false;



	float testTimer = 0;

	/// <summary>
	/// Public, so its false start can be replaced from the Inspector.
	/// </summary>
	public bool timeCheatEvidence = false;

	/// <summary>
	/// A public long with no initialiser, so 0.
	/// </summary>
	public long retTime;

	public bool celebrationsOn = false;
	public bool celebrationFade = false;
	int celebrationsPhase = 0;
	float celebrationsTime = 0;
	GameObject celebrationObject;
	bool celebrationPosDone = false;
	int fireworkSequence = 0;
	/// <summary>
	/// Starts at 0.
	/// </summary>
	float nextFirework = 0;


	/*Handling stuff*/
	Vector3 cutsceneLookAt;
	Vector3 cutsceneCameraStartPos;
	Vector3 cutsceneCameraEndPos;
	public int cutscenePhase = 0;
	float cutsceneVel=0;
	float cutsceneVel2=0;
	float cutsceneYPos=0;
	int cutscene = 0;
	/// <summary>
	/// An instance int, not a const; cutscene also starts at 0, so the two compare equal at start.
	/// </summary>
	int CUTSCENE_HOUSE = 0;

	public bool pendingDragonFlies = false;
	int stackCutsceneTot = 0;

	GameObject cutsceneObject;
	float cutSceneStartTime=0;

	/// <summary>
	/// Public, starting at 0.
	/// </summary>
	public int totalNPCs=0;

	int tba=0;

	float previousTownBeautyLevel = 0;

	int checkHoles=0;

	float lastHolesAverage = 0;

	float testtt =0;

	int randomWeedTot=0;

	public bool mouseReset = false;

	bool mouseDown=false;

	public ParticleSystem[] fireworks;

	/// <summary>
	/// Starts at -1, not 0.
	/// </summary>
	int gameStartPhase = -1;

	public GameObject riverCollision;

	public GameObject adoptionWoman;

	public bool adoptionWomanCalled = false;

	/// <summary>
	/// nextNPC starts at 0 and prevNPC at -1, so the two differ at start.
	/// </summary>
	int nextNPC = 0;
	int prevNPC = -1;

	int availableVeg=0;

	int totalFoodNeeded;

	/// <summary>
	/// Starts at 1, not 0; an Inspector value replaces it.
	/// </summary>
	public float currentTownBeautyValue=1;

	public bool dailyEventPending=false;
	bool newDailyEventPending = false;

	public bool objectHandOver = false;
	public bool objectHandOverDropped = false;

	public bool objectHandOverMissed = false;

	GameObject handOverFrom;
	GameObject handOverTo;
	/// <summary>
	/// Starts at -1, like the other selection ids here.
	/// </summary>
	int handOverObject =-1;
	int handOverType = 0;
	bool isFavor = false;
	float handOverDelay = 0;

	/// <summary>
	/// Starts at 0.
	/// </summary>
	float stuckTime = 0;

	/// <summary>
	/// Public, starting false unless set in the Inspector.
	/// </summary>
	public bool checkForTimeCheat = false;



}
