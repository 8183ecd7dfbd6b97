/*
 * Holds the shared tuning values and working state of the player controller. These cover game rule
 * and timing settings, per-area movement and camera limits, and standing offsets for the tools.
 * They also cover parallel slot arrays for holes, grass and dropped objects, room furniture
 * tables, dialog buffers, and weather and sky data. The only logic here is hourColors, a static
 * builder that field initializers call to fill the per-hour light tables. The rest of the partial
 * class reads and writes these fields directly, so arrays that share an index (the dropped-object
 * columns, the four-theme furniture tables) must stay the same length and change together.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {

	#region Game rules and timing
	public int version = 47; // save format of "Version:0.4.7"
	public float saveInterval = 120f;
	public float selfDestructDayOfYear;
	public long serverDayOfYear;
	public int catchupDaysMax = 7;
	public int currentPlayedDay;
	public int currentPlayedHour;
	public int lastPlayedDay;
	public int lastPlayedHour = -1; // -1: not read from the save yet
	/// <summary>
	/// setWeather and changeWeather set this back to -1 to force the town to be relit on the next
	/// lighting pass.
	/// </summary>
	public float pTimeOfDayMinutes = -1f;
	public int storeOpenTime = 8;
	public int storeCloseTime = 22;
	public float interestValue;
	public int swarmReward;
	public int swarmRewardSmall = 5;
	public int nextTBA;
	float nextNPCArrivalTest;
	public int[] nextNPCBeautyLevel = {30, 40, 50, 60, 70, 80, 90, 100}; // town beauty (%) that brings the 4th..10th NPC
	/// <summary>
	/// Ten fixed spots at ground level (y = 0), all inside the town player limits below; for
	/// example the cave at (215, 70) is within right 245 and forward 195.
	/// </summary>
	public Vector3[] dailyEventLocations = {
		new Vector3(-4f, 0f, -165f),	// Botanical Garden
		new Vector3(170f, 0f, -150f),	// Southeast
		new Vector3(-130f, 0f, -120f),	// Southwest
		new Vector3(-60f, 0f, 22f),	// River (south bank)
		new Vector3(30f, 0f, -190f),	// South
		new Vector3(-205f, 0f, 110f),	// Beach
		new Vector3(110f, 0f, 110f),	// Old Theatre
		new Vector3(0f, 0f, 175f),	// Far North
		new Vector3(185f, 0f, 165f),	// Far Northeast
		new Vector3(215f, 0f, 70f)	// Cave
	};
	/// <summary>
	/// Cutscene type codes passed to initCutscene; startCutsceneCelebration gives CUTSCENE_OLD_NPC
	/// cutscenes no celebration.
	/// </summary>
	public const int CUTSCENE_NEW_NPC = 5;
	public const int CUTSCENE_OLD_NPC = 6;
	#endregion

	#region Player
	public int playerAge;
	public int playerStartAge = 18;
	public float characterSpeed = 1f;
	public float animationSpeed;
	public int playerInHouse = -1;
	public Vector3 playerExitVector;
	public Vector3 newplayerpos;
	public bool initWalkTo;
	public Vector3 initWalkToPos;
	public Vector3 sitDownPoint;
	public Vector3 goingToBedPos;
	public Vector3 goingToOpenObjectPos;
	public Vector3 goingToOpenSomethingPos;
	public int pWalkFrame;
	public int pRunFrame;
	public float[] footPrintAlpha = new float[16];
	/// <summary>
	/// A point 10000 units below the ground, far outside every limit set below.
	/// </summary>
	public Vector3 offscreen = new Vector3(0f, -10000f, 0f);
	#endregion

	#region Camera, touch and limits
	// limits are {left, right, forward, back}; rooms and museum halls are offsets from roomStartPosX/Z
	public float[] townPlayerLimits = {-240f, 245f, 195f, -210f};	// back: the first quest buries its item at z -206
	/// <summary>
	/// The camera's forward limit is 25 units shorter (170 against 195) and its back limit 15
	/// further (-225 against -210), since the follow camera sits behind the player in -z.
	/// </summary>
	public float[] townCameraLimits = {-240f, 245f, 170f, -225f};
	/// <summary>
	/// Room limits are offsets from roomStartPosX/Z. Rooms 2 and 3 widen one side from 18 to 33,
	/// room 4 widens both sides, and room 5 also reaches forward to 44 instead of 20.
	/// </summary>
	public float[] room1PlayerLimits = {-18f, 18f, 20f, 1f};
	public float[] room1CameraLimits = {-10f, 10f, -6f, -24f};
	public float[] room2PlayerLimits = {-18f, 33f, 20f, 1f};
	public float[] room2CameraLimits = {-10f, 25f, -6f, -24f};
	public float[] room3PlayerLimits = {-33f, 18f, 20f, 1f};
	public float[] room3CameraLimits = {-25f, 10f, -6f, -24f};
	public float[] room4PlayerLimits = {-33f, 33f, 20f, 1f};
	public float[] room4CameraLimits = {-25f, 25f, -6f, -24f};
	public float[] room5PlayerLimits = {-33f, 33f, 44f, 1f};
	public float[] room5CameraLimits = {-25f, 25f, 18f, -24f};
	/// <summary>
	/// The three museum halls share identical limits: 98 units each way for the player and 90 for
	/// the camera, against 23 and 15 in the lobby.
	/// </summary>
	public float[] museumLobbyPlayerLimits = {-23f, 23f, 19f, 1f};
	public float[] museumLobbyCameraLimits = {-15f, 15f, -6f, -24f};
	public float[] museumBugsPlayerLimits = {-98f, 98f, 19f, 1f};
	public float[] museumBugsCameraLimits = {-90f, 90f, -6f, -24f};
	public float[] museumPlantsPlayerLimits = {-98f, 98f, 19f, 1f};
	public float[] museumPlantsCameraLimits = {-90f, 90f, -6f, -24f};
	public float[] museumMineralsPlayerLimits = {-98f, 98f, 19f, 1f};
	public float[] museumMineralsCameraLimits = {-90f, 90f, -6f, -24f};
	public float playerleftlimit;
	public float playerrightlimit;
	public float playerforwardlimit;
	public float playerbacklimit;
	public float cameraleftlimit;
	public float camerarightlimit;
	public float cameraforwardlimit;
	public float camerabacklimit;
	public float maxAltitude = 250f;
	public float pinchZoomLimitIn = 5f;
	public float pinchZoomLimitOut = 25f;
	public float zoomin;
	public Vector3 zoomdirection;
	public Vector3 zoomCameraPoint;
	public Vector3 cameraFocus;
	public Vector3 cameraFocusStart;
	public Vector3 initialCameraPos;
	public bool followPlayer = true; // the camera follows the player (nothing in the game turns it off)
	public bool overviewOn;
	/// <summary>
	/// Pitch in degrees that makeCameraFollowPlayer eases toward the normal view angle and writes
	/// back to the camera each frame.
	/// </summary>
	public float smoothCameraAngle = 66f;
	/// <summary>
	/// makeCameraFollowPlayer doubles this when it is positive to scale its height and pitch
	/// easing, so the default 0.5 leaves the rate unchanged; zero or less also leaves it unchanged.
	/// </summary>
	public float smoothCameraSpeed = 0.5f;
	public bool smoothCameraStart = true;
	public float currentVel;
	public Vector3 planeorient = Vector3.up;
	public Vector3 planePoint;
	public Vector3 planeorient2 = Vector3.up;
	public Vector3 planePoint2;
	public Vector3 pinchPoint;
	public Vector2 curDist;
	public Vector2 prevDist;
	public Vector3 mousePos;
	public Vector3 mouseDownPos;
	public Vector3 mouseUpPos;
	public Vector2 touchStart;
	public Vector3 touchContinue;
	public Vector3 touchDiff;
	public Vector3 touchHold;
	public Vector3 touchPlayerPos;
	public Vector3 touch3DStart;
	/// <summary>
	/// Screen scale for pixel thresholds: testButterflySwipe multiplies its 20 px flick and 48 px
	/// hit distances by it.
	/// </summary>
	public float touchxadj = 1f;
	public float touchyadj = 1f;
	public Vector3 hitPoint;
	public Vector3 hitPointOriginal;
	public Vector3 mHit;
	#endregion

	#region Path markers
	public Color pathColor;
	public Vector3 pathMarkerStart;
	public Vector3 pathMarkerEnd;
	public float markerLitEnd;
	public float[] markerAlpha = new float[64]; // one per "Path Marker" object
	public float[] markerScale = new float[64];
	public Vector3 largePathMarker = new Vector3(0.75f, 0.75f, 0.75f);
	public Vector3 smallPathMarker = new Vector3(0.5f, 0.5f, 0.5f);
	#endregion

	#region Tools: net, shovel, pickaxe, axe
	// standing spots around the target, tried in order
	public Vector3[] netGrid = {new Vector3(0f, 0f, -2f), new Vector3(-2f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(0f, 0f, 2f)};
	/// <summary>
	/// Same four directions as netGrid (in front in -z, left, right, behind), at 1.5 units for
	/// digging and 3 for the axe, against 2 for the net.
	/// </summary>
	public Vector3[] digGrid = {new Vector3(0f, 0f, -1.5f), new Vector3(-1.5f, 0f, 0f), new Vector3(1.5f, 0f, 0f), new Vector3(0f, 0f, 1.5f)};
	public Vector3[] axeGrid = {new Vector3(0f, 0f, -3f), new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(0f, 0f, 3f)};
	public Vector3 netPoint;
	public Vector3 netDirection;
	public Vector3 netRotation;
	public Vector3 netBone1Start;
	public Vector3 netBone2Start;
	public float netCaptureArea = 3f; // shrinks by 0.3 per catch down to 1.5
	/// <summary>
	/// Time.time at which a swipe-caught swing may end; a negative value means no swing is being
	/// held (see testButterflySwipe).
	/// </summary>
	public float holdButterflyCaught = -1f;
	/// <summary>
	/// Index into the insect objects of the bug the last swipe hit, or -1.
	/// </summary>
	public int butterflySwiped = -1;
	public Vector3[] swipeLine = new Vector3[16];
	public Vector3 holdShovelNormal;
	public Vector3 holdShovelDigging;
	public float closestTree = 1000f;
	#endregion

	#region Holes, grass, plants, garbage, minerals
	public GameObject[] holes = new GameObject[256];
	public float[] holeScale = new float[256];
	public int[] foundHolesPnt = new int[256];
	public int holeExistsNumber;
	public Vector3 holeToWalkTo;
	public string holeSave;
	public GameObject[] grassObject = new GameObject[maxGrass];
	public long[] grassPlantedTime = new long[maxGrass];
	public float[] grassHeight = new float[maxGrass];
	public int[] grassX = new int[maxGrass];
	public int[] grassZ = new int[maxGrass];
	public int[] grassID = new int[maxGrass];
	public float[] grassBlow = new float[360];
	public Vector3 grassScale;
	public bool grassOn = true;
	public bool grassInBotanicalGarden;
	public string plantSave;
	public float plantFertilizerSelected;
	public int playerMineralNumberSelected;
	public int playerGarbageNumberSelected;
	#endregion

	#region Dropped objects
	/// <summary>
	/// Every array in this region is MAXDROPPEDOBJECTS long and indexed by the same slot, used from
	/// 0 up to totalDroppedObjects; doObjectGatheringAction looks a slot up again by object
	/// reference because slots can move.
	/// </summary>
	public GameObject[] droppedObjects = new GameObject[MAXDROPPEDOBJECTS];
	public int[] droppedObjectID = new int[MAXDROPPEDOBJECTS];
	public int[] droppedObjectTypeID = new int[MAXDROPPEDOBJECTS];
	public int[] droppedObjectColor = new int[MAXDROPPEDOBJECTS];
	public int[] droppedObjectCount = new int[MAXDROPPEDOBJECTS];
	public int[] droppedObjectUsed = new int[MAXDROPPEDOBJECTS];
	public int[] droppedObjectRoom = new int[MAXDROPPEDOBJECTS];
	public bool[] droppedObjectHidden = new bool[MAXDROPPEDOBJECTS];
	/// <summary>
	/// These hold grid cells, not world positions: isGridSpaceEmpty compares them with the world
	/// coordinate halved and truncated, so x 10.0 is cell 5.
	/// </summary>
	public int[] droppedObjectX = new int[MAXDROPPEDOBJECTS];
	public int[] droppedObjectZ = new int[MAXDROPPEDOBJECTS];
	public float[] droppedObjectFlash = new float[MAXDROPPEDOBJECTS];
	public float[] droppedObjectFlash2 = new float[MAXDROPPEDOBJECTS];
	/// <summary>
	/// Greater than zero while the object is still falling; testObjectGathering ignores such slots.
	/// </summary>
	public int[] droppingObject = new int[MAXDROPPEDOBJECTS];
	public float[] droppingObjectY = new float[MAXDROPPEDOBJECTS];
	public float[] droppingObjectYAdj = new float[MAXDROPPEDOBJECTS];
	public string droppedObjectSave;
	public int dugHiddenObject = -1;
	public bool initTutorialPickups = true;
	public Vector3 dosize = new Vector3(2f, 2f, 2f);
	// grid offsets {dx, dz, ...} searched nearest first
	public int[] gridFind = {0,0, 1,0, 0,1, -1,0, 0,-1, 1,1, -1,1, -1,-1, 1,-1, 2,0, 0,2, -2,0, 0,-2,
		2,1, 1,2, -1,2, -2,1, -2,-1, -1,-2, 1,-2, 2,-1, 2,2, -2,2, -2,-2, 2,-2};
	#endregion

	#region Doors and houses
	public int openingDoor = -1;
	public int openingDoorPending = -1;
	public Vector3 openingDoorPos;
	public Vector3 doorPos;
	public int npcDoor = -1;
	public int[] housesObscure = new int[64];
	public Shader[,] housesShaders = new Shader[64, 256];
	public Vector3 bridgeCenter = new Vector3(-142f, 0.12f, 28f);
	public bool boutiqueBoardedUp = true;
	#endregion

	#region Interiors: rooms and furniture
	/// <summary>
	/// Origin that the room and museum limit offsets above are added to.
	/// </summary>
	public float roomStartPosX;
	public float roomStartPosZ;
	public float roomLeftLimitX;
	public float roomRightLimitX;
	public float roomTopLimitZ;
	public float roomBottomLimitZ;
	/// <summary>
	/// Furniture tables with one row per room (4 rows) and MAXROOMOBJECTS columns.
	/// </summary>
	public GameObject[,] roomObjects = new GameObject[4, MAXROOMOBJECTS];
	public int[,] roomObjectsId = new int[4, MAXROOMOBJECTS];
	public int[,] roomObjectsType = new int[4, MAXROOMOBJECTS];
	public int[,] roomObjectsColor = new int[4, MAXROOMOBJECTS];
	public int[] totalRoomObjects = new int[4];
	public string roomObjectsSave;
	public int[] roomWallPaper = new int[5];
	public int[] roomWallPaperColor = new int[5];
	public int[] roomFlooring = new int[5];
	public int[] roomFlooringColor = new int[5];
	// NPC homes: one entry per theme (Gothic, Modern, Country, Chic)
	public int[] randomBeds = {6, 18, 30, 41};
	/// <summary>
	/// Each *Rot array gives the rotation in degrees for the theme entry at the same index above:
	/// couches are turned 90, credenzas 270, and beds and tables not at all.
	/// </summary>
	public float[] randomBedRot = {0f, 0f, 0f, 0f};
	public int[] randomTable = {9, 22, 32, 44};
	public float[] randomTableRot = {0f, 0f, 0f, 0f};
	public int[] randomCouch = {3, 15, 106, 38};
	public float[] randomCouchRot = {90f, 90f, 90f, 90f};
	public int[] randomCredenza = {4, 16, 28, 39};
	public float[] randomCredenzaRot = {270f, 270f, 270f, 270f};
	public Vector3 furniturePositionGoto;
	public Vector3 rotatingFurnitureRotationGoto;
	public Quaternion newFurnitureRot;
	public Quaternion oldFurnitureRot;
	public Vector3 oldFurniturePos;
	public int furnitureSelectedID;
	public int furnitureSelectedType;
	public int furnitureSelectedGlowID = -1;
	public int furnitureSelectedGlowType = -1;
	public float wallTrans = 1f;
	public float[] iconsPositionX = {9999f, 9999f, 9999f}; // 9999: not placed yet
	public Vector3 dtouchStart;
	public Vector3 dtouchContinue;
	public float hpVPos = -500f;
	public int interiorLightsOn;
	public int interiorDaylightOn;
	public int pinteriorLightsOn = -1;
	public int pinteriorDaylightOn = -1;
	public Vector3 interiorSpeechTarget;
	#endregion

	#region Speech and dialog
	public string[] playerDialog = new string[15];
	public string[] playerDialogFollowup = new string[8];
	public string playerSpeechText;
	public string playerSpeechTextFull;
	public string otherSpeechText;
	public string otherSpeechTextFull;
	public int otherCharacterTargeted = -1;
	public int dialogChoiceOptionMade = -1;
	public int adoptedChildOptionMade = -1;
	public float speechBubbleTimeDelay = 2f;
	public int tutorialHandOverItem;
	public int tutorialHandOverType;
	#endregion

	#region Adoption woman and celebrations
	public GameObject[] adoptionChildren = new GameObject[3];
	public int totalAdoptionChildren;
	public Vector3 celebrationPos;
	#endregion

	#region Weather, sky and lighting
	public weatherType weather;
	/// <summary>
	/// setWeather indexes this with (int)weatherType, so these ten names must stay in the same
	/// order as the enum values.
	/// </summary>
	public string[] weatherTexts = {"Sunny", "Raining", "Snowing", "Cloudy", "Foggy", "Start Raining", "Stop Raining", "Start Snowing", "Stop Snowing", "Rainbow"};
	public int timeofday;
	public float outsideLight = 1f;
	/// <summary>
	/// Outdoor light factor from rain: 1.0 is dry and RAIN_LIGHT (0.6) is full rain. doWeather
	/// fades it 0.002 per 60 fps frame between the two.
	/// </summary>
	public float rainFade = 0.7f;
	/// <summary>
	/// Swings between 0.7 and 1.0 on cloudy days in doWeather and eases back to 1.0 otherwise.
	/// </summary>
	public float cloudRollEffect = 1f;
	public float sunmoonxrot;
	public float sunmoonyrot;
	// sunlight per hour for each season, sky per hour, sky gradient (3 bands) per hour
	public Color[] timeColors = hourColors(4, 1, new Color(0.3f, 0.3f, 0.45f), new Color(0.95f, 0.7f, 0.55f), new Color(1f, 1f, 0.95f));
	public Color[] skyColors = hourColors(1, 1, new Color(0.1f, 0.1f, 0.25f), new Color(0.9f, 0.6f, 0.5f), new Color(0.55f, 0.75f, 1f));
	public Color[] skyGradingColors = hourColors(1, 3, new Color(0.05f, 0.05f, 0.2f), new Color(0.95f, 0.55f, 0.4f), new Color(0.5f, 0.7f, 1f));
	// moon age (1..30 days) -> moon texture: 0 new, 1 waxing crescent, 2 waxing half, 3 full, 4 waning half, 5 waning crescent
	public int[] phases = {0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 3, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4, 5, 5, 5, 5, 5, 0, 0};
	/// <summary>
	/// Six stars: starsx, starsy and starstwinkle share an index, with twinkle phases spaced 60
	/// apart.
	/// </summary>
	public float[] starsx = {-60f, -35f, -10f, 15f, 40f, 65f};
	public float[] starsy = {45f, 55f, 48f, 60f, 52f, 44f};
	public float[] starstwinkle = {0f, 60f, 120f, 180f, 240f, 300f};
	public bool soundInit = true;

	/// <summary>
	/// Builds seasons × 24 × bands colours laid out season, then hour, then band, so index =
	/// (season × 24 + hour) × bands + band. It is static because field initializers cannot call
	/// instance methods. Hours 0–4 and 21–23 get night, 5–6 and 18–20 twilight, and 7–17 day.
	/// Example: timeColors has 96 entries and entry 30 is season 1, hour 6, twilight;
	/// skyGradingColors has 72 and entries 21–23 are hour 7, day.
	/// </summary>
	static Color[] hourColors(int seasons, int bands, Color night, Color twilight, Color day) {
		Color[] c = new Color[seasons * 24 * bands];
		for (int i = 0; i < c.Length; i++) {
			// Dividing by bands first gives all bands of one hour the same hour, and the modulo
			// brings each season back to hour 0.
			int h = (i / bands) % 24;
			c[i] = (h < 5 || h > 20) ? night : ((h < 7 || h > 17) ? twilight : day);
		}
		return c;
	}
	#endregion

	#region NPC walk targets
	public int[] walkToX = new int[512]; // 256 random points + the town feature positions
	public int[] walkToZ = new int[512];
	#endregion
}
