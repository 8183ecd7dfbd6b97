/*
 * Runs the game's heads-up display as one Unity component: a pocket inventory of up to 36 icons on
 * a six-column grid (cells 0–29 in a pull-out panel, 30–35 in an always-visible tray), a 250-slot
 * scrolling storage panel, a museum donate panel, the message banner, coin counter, clock, beauty
 * meter and screen fades. loadHUD must run first to compute screen scale factors and grid
 * coordinates and to restore saved pockets and storage. Update then animates panels and icons
 * every frame, while testUITaps, called from outside, turns presses, drags and releases into
 * selection, drag-and-drop, storage, sell, donate and drop actions. Pocket state lives in parallel
 * arrays indexed by icon slot and storage state in parallel 250-entry arrays, and nearly every
 * method reads or writes them directly. OnGUI does the immediate-mode drawing, and
 * saveUI/restoreUI persist both inventories as strings through the PreviewLabs PlayerPrefs store.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using PreviewLabs;

public class HUDControl : MonoBehaviour {

    /// <summary>
    /// Category of an inventory item. Its integer value is what uiIconID and uiStorageIconID hold
    /// and what the save strings write, so reordering members changes the meaning of saved data.
    /// TOTAL is the member count (32) and is the upper bound restoreUI accepts for a saved ID.
    /// </summary>
    public enum UIObjectID {
        TOOL = 0,
        SEED,
        PLANT,
        FURNITURE,
        WALLPAPER,
        FLOORING,
        MALECLOTHES,
        BUG,
        MINERAL,
        COIN,
        SCROLL,
        GARDENING,
        PAINTING,
        DEED,
        ADOPT,
        DEMOLITION,
        MISCROOM,
        FEMALECLOTHES,
        STOLEN_OBJECTS,
        QUEST_OBJECTS,
        FRUITANDVEG,
        VEGSEEDPACKS,
        LOTTERY_TICKET,
        LUCKY_CHARM,
        GLASSES_CASE,
        SHOES,
        ACCESSORY,
        SOIL,
        POTION,
        FURNITURE_BILLBOARD,
        FERTILIZER,
        FISHING_POND,
        TOTAL
    }


    /// <summary>
    /// Type IDs inside the TOOL category: six families of three grades each (0–17) plus TORCH at
    /// 18. The drop logic in testUITaps tests families by these numeric ranges (for example 6–8 for
    /// machetes), and toolStringID and the toolTextures arrays are indexed in this same order.
    /// </summary>
    public enum UIToolID {
        NET1 = 0,
        NET2,
        NET3,
        SHOVEL1,
        SHOVEL2,
        SHOVEL3,
        MACHETE1,
        MACHETE2,
        MACHETE3,
        PICKAXE1,
        PICKAXE2,
        PICKAXE3,
        WATERINGCAN1,
        WATERINGCAN2,
        WATERINGCAN3,
        AXE1,
        AXE2,
        AXE3,
        TORCH
    }

    
    public enum UISeedID {
        SEED1 = 0,
        SEED2,
        SEED3,
        SEED4,
        SEED5,
        SEED6,
        SEED7,
        SEED8,
        SEED9,
        SEED10,
        SEED11,
        SEED12,
        SEED13,
        SEED14,
        SEED15,
        SEED16,
        SEED17,
        SEED18,
        SEED19,
        SEED20,
        SEED21
    }
    
    public enum UIPlantID {
        PLANT1 = 0,
        PLANT2,
        PLANT3,
        PLANT4,
        PLANT5,
        PLANT6,
        PLANT7,
        PLANT8,
        PLANT9,
        PLANT10,
        PLANT11,
        PLANT12,
        PLANT13,
        PLANT14,
        PLANT15,
        PLANT16,
        PLANT17,
        PLANT18,
        PLANT19,
        PLANT20,
        PLANT21,
        PLANT22,
        PLANT23,
        PLANT24,
        PLANT25,
        PLANT26,
        PLANT27,
        PLANT28,
        PLANT29,
        PLANT30,
        PLANT31,
        PLANT32,
        PLANT33
    }

    public enum UIQuestObjectID {
        PICTURE_FRAME = 0,
    }




    /// <summary>
    /// APPLE (3) is the boundary used by getObjectSaleValue: types from 3 up sell for 25 and lower
    /// types for 10, except type 6, which is tested first and sells for 100.
    /// </summary>
    public enum UIFruitAndVegID {
        POTATO = 0,
        CARROT,
		TOMATO,
		APPLE,
		ORANGE,
		PEAR
    }
    
    
    public enum UITownFeatureID {
        FOUNTAIN1 = 0,
        FOUNTAIN2,
        FOUNTAIN3
    }

    
    /// <summary>
    /// Eleven values, one per UIObjectID from TOOL through SCROLL in enum order, as the trailing
    /// notes label them; the later categories have no entry here.
    /// </summary>
    public int[] UIObjectIDValue = new int[] {
        125,    //Tool
        25,     //Seed
        0,      //Plant
        100,    //Furniture
        50,     //Wallpaper
        50,     //Flooring
        100,     //MaleClothes
        25,     //Butterflies
        50,     //Minerals
        0,      //Coins
        0       //Scrolls
    };
    
    
    
    GameObject[] hudElements;
    GameObject[] hudElements2;
    GameObject hudElement_House;
    GameObject hudElement_Tree;
    GameObject hudElement_Player;
    GameObject hudElement_Status;
    GameObject hudElement_Mapframe;
    GameObject hudElement_Ground;
    GameObject hudElement_MapTab;
    GameObject hudElement_MapTab2;
    GameObject hudContainer;
    GameObject player;
    GameObject playermapmarker;
    GameObject maporigin;
    GameObject mmcamera;
    GameObject mmcameracopy;
    GameObject minimaprender;
    GameObject minimaprenderbackground;
    GameObject maincameraobject;
    GameObject fadeobject;
    GameObject collectionCamera;
    Camera maincamera;
    

    
    public Texture houseImage;
    public Texture treeImage;
    public Texture playerImage;
    public Texture coinTexture;
    public Texture[] bootyTextures;
    public Texture scrollTexture;
    public Texture deedTexture;
    public Texture adoptTexture;
    public Texture demolitionTexture;
    public Texture lotteryTicketTexture;
    public Texture glassesCaseTexture;
    public Texture pointerTexture;
    public Texture soilPileTexture;
    public Texture soilPileTexture2;
    public GUITexture statusImage;
    public GUITexture status2Image;
    public GUITexture donateImage;
    public GUITexture playerUIAvatar;
    public GUITexture statusBottomImage;
    public GUITexture magnify;
    public GUITexture menuButton;
    public GUITexture coinsButton;

	public GUITexture reviewButton;
	public GUITexture timeCheatButton;
    public GUITexture cameraButton;
    public GUIText coinsAmount;
    public GUITexture beautyIcon;
    public GUITexture beautyIcon2;
    public GUITexture foodIcon;
    
    public Texture beautyNeg;
    public Texture beautyPos;
    public Texture beautyLevel;
    public Texture beautyLevelArrow;
    public Texture beautyNextNPC;
    public Texture[] foodIcons;
    
    
    public GUIText beautyValue;


    public GUITexture uiIconMove;
    
    public GUIText donateText;
    public GUIText donateOnlyText;
    public GUITexture donatedItem;
    /// <summary>
    /// donatedItemID and donatedItemType describe the item currently placed on the donate panel,
    /// with -1 meaning none; lastDonatedItemID keeps the category of the last completed donation
    /// after donatedItemID is reset to -1.
    /// </summary>
    public int donatedItemID = -1;
    public int lastDonatedItemID = -1;
    public int donatedItemType = -1;
    /// <summary>
    /// Pocket slot of the item placed on the donate panel; drawDonatePanel consumes one count from
    /// it when the donation is confirmed.
    /// </summary>
    int donatedItemPos;
    /// <summary>
    /// donateOpen turns true only once the panel has slid nearly fully open after donateActivated
    /// was set; updateMenuControl handles that step.
    /// </summary>
    bool donateOpen = false;
    bool donateActivated = false;
    public GUITexture iconFlash;
    public int coins = 0;
    public GameObject CollectionCamera;

	public GUITexture uiPullTab;
	public GUIText iconAmount;

	public GameObject playerBody;
	public CharacterGeneration playerBodyHUD;
	public GameObject playerHeadHUD;
	public GameObject playerBody2HUD;
	public Texture[] tops;
	public Texture[] bottoms;
	public GUITexture[] boxHighLights;
	public Texture boxRed;
	public Texture boxGreen;
	public Texture boxGrey;

    public GUITexture cameraDot;
    public GUITexture clipDot;
    public GUITexture lightDot;
	public Texture mapframeImage;
	public Texture groundImage;
	public Texture maptabImage;
	public Texture maptabImage2;
	public Texture fadeImage;
    float hudX = 0;
	float hudY = 0;
	float hudW = 0;
	float hudH = 0;
    public Texture whiteLine;
	public float minimapwidth;
	public float minimapheight;
	public float minimaptabxpos;
	public float minimaptabwidth = 64;
	public float minimaptabheight = 64;
	public Texture storagePageDot;
	public ParticleSystem explode;
	public Texture coinGlow;
	float coinGlowExpand = 0;
	int renderminimap;

	public Vector3 playerinsidepos = Vector3.zero;
	public float playermapiconpulse = 0;
    
    public int butterfliesCaught = 0;
    public float fadeSpeed = 5;
    /// <summary>
    /// Fade state read by OnGUI: 0 none, 1 fading to black, 2 fading back from black (returns to 0
    /// when clear), 3 holding black. setFadeDown, setFadeUp and setFadeBlack set it together with
    /// the matching starting fadeamount.
    /// </summary>
    public int fading = 0;
    public float fadeamount = 0f;
    
    public GUITexture groundImage2;
    public GUIText debugtext;
    Rect hudRect;

    public Texture messageBanner;
    public Texture messageBanner2;
    public GUITexture messageHead;
    int movex = -50;
    float messageBannerHeight = 0;
    float messageBannerWidth = 0;
    float messageBannerY = 100.0f;
    
    public GUIText actiontext;
    public GUIText actiontext2;
    public GUIText iconIDText;
    public GUIText iconIDText2;
    public GUIText numbutterfliestext;
    public GUIText cashtext;


	public GUIText timeofday;
    public GUIText weatherText;
	/// <summary>
	/// Clock values shown by updateTimeOfDay. While settingTimeManually is false they follow the
	/// device clock; otherwise only the hour is shifted by timeofdayAdvance seconds.
	/// </summary>
	public int timeofdayminutes = 0;
	public int timeofdaydays = -1;
	public int timeofdayhours = -1;
	public int timeofdayAdvance = 0;
	public bool settingTimeManually = false;
    public GUIText debugStoreText;
    public GUIText resetText;
    public GUIText restartText;

    
    public GUIText fpstext;
    float fpstime;
    float fps;


    
    public GUIText exceptiontext;
    public GUIText exceptiontext2;
    public GUITexture debugBackground;
    
	public GUIText playerName;
	public GUIText playerSurname;
	public GUIText playerAge;
    
    public GUITexture netTutorial;

    
    
    public RenderTexture rendertexture;
    float xadj = 1.0f;
    float yadj = 1.0f;
    
    public Camera minimapcamera;
    public Camera minimapcameracopy;


	public GUIText memory;
    
    /// <summary>
    /// Cleared by turnOffHUD and turnOffHUDKeepCoins; testUITaps ignores all input while it is
    /// false.
    /// </summary>
    public bool hudOn = true;
    /// <summary>
    /// Number of pocket slots. Grid cells 0–29 form the pull-out panel (five rows of six) and 30–35
    /// the tray row. Several slot arrays are sized 40, but loops run to this count.
    /// </summary>
    public static int MAXICONS = 36;
    
    /// <summary>
    /// Scale factors against a reference screen 1024 wide and 700 or 600 high (chosen by
    /// pbs.getIsIpad()); set in loadHUD and multiplied into almost every size and position here.
    /// </summary>
    float xoff;
    float yoff;
    float xSlideOff;
    /// <summary>
    /// Left edge of the inventory panel, just right of the avatar portrait; updateUIIcons
    /// recomputes it every frame as xStart plus xSlideOff scaled by xoff.
    /// </summary>
    float xs;
    float xStart;
    float avatarxpos;
    bool storageOpen;
    bool storageActivated;
    bool menuOpen;

    public Texture[] wallTextures;
    public Texture[] floorTextures;
    public Texture[] toolTextures;
    public Texture[] toolTextures2;
    public Texture[] toolTextures3;
    public Texture[] clothesTextures;


	float UIHeight;
    static float UIIconGapX = 79f;
    
    public bool UIOpen = false;
    
    /// <summary>
    /// Animation requests handled by updateUIIcons: openUI lerps uiYPos up to the open stop and
    /// clears itself on arrival, closeUI lerps it down to zero. UIOpen is the logical open state
    /// set alongside them.
    /// </summary>
    bool openUI = false;
    bool closeUI = false;
    /// <summary>
    /// How far the pull-out panel has risen, from 0 (closed) up to about uiOpenStopPos - 10. Many
    /// checks treat 1 or more as open and below 10 as closed.
    /// </summary>
    float uiYPos = 0;
    float uiYPos3 = 0;
    float puiYPos = 0;
    /// <summary>
    /// Per-frame lerp factor set in Update to 0.1 * smoothDeltaTime * 60: about 0.1 at 60 frames
    /// per second and larger on slower frames, so the slide takes roughly the same time at any
    /// frame rate.
    /// </summary>
    float updateSpeed;
    float UI2YPos;
    
    public PlayerBehaviourScript pbs;
    public AllInsectControl aic;
    public MenuControl mc;
    public PlantControl pc;
    public MuseumCollections bugCollection;
    
    /// <summary>
    /// Pocket slot arrays, indexed by slot rather than grid cell. A null uiIcons entry marks a free
    /// slot, and uiIconsGridPos maps each slot to the cell it is drawn in.
    /// </summary>
    GUITexture[] uiIcons = new GUITexture[40];
    int[] uiIconColor = new int[40];
    int[] uiIconID = new int[40];
    public int[] uiIconTypeID = new int[40];
    /// <summary>
    /// Nonzero marks a delivery item; the value is one more than the index into pbs.otherCharacters
    /// of the NPC it must reach, so 0 means an ordinary item.
    /// </summary>
    public int[] uiIconIsFedex = new int[40];
    
    /// <summary>
    /// Extra per-item data, set only through addObjectToInventoryWithData and written out by
    /// saveUI.
    /// </summary>
    long[] uiIconData1 = new long[40];
    int[] uiIconData2 = new int[40];
    
    int totalIcons;
    /// <summary>
    /// Pocket slot being dragged, -1 when none; dragAndDropStorageIcon is the storage slot being
    /// dragged.
    /// </summary>
    int dragAndDropIcon = -1;
    int dragAndDropStorageIcon = -1;
    /// <summary>
    /// 1 when the slot is the selected item. Tap handling in testUITaps clears all other slots
    /// before it selects one.
    /// </summary>
    public int[] uiIconEnabled = new int[40];
    /// <summary>
    /// Stack size of each slot; consumeTool removes the icon once it reaches zero.
    /// </summary>
    int[] uiIconCount = new int[MAXICONS];
    /// <summary>
    /// Wear count for tools, which drives the worn textures in useTool and getToolUsedTexture.
    /// </summary>
    int[] uiIconUsed = new int[MAXICONS];
	GUIText[] iconAmounts = new GUIText[MAXICONS];
    /// <summary>
    /// Copies of a storage item taken when its drag starts, because the source slot's texture and
    /// count are cleared during the drag; they are written back if the drop lands outside the
    /// storage grid.
    /// </summary>
    int dragAndDropStorageIconUsed;
    GameObject dragAndDropStorageIcon3D;
    int dragAndDropStorageIconColor;
    bool icons3DInit;
    int dragAndDropStorageIconID = -1;
    int dragAndDropStorageIconType = -1;
    int dragAndDropStorageIconCount = -1;
    /// <summary>
    /// Item pressed but not yet dragged: a pocket slot below 128, or a storage slot plus 128. It
    /// becomes a real drag once the finger moves 20 pixels, and is cleared on release.
    /// </summary>
    int dragAndDropIconPending = -1;
    float iconxsize = 64f; 
    float iconysize = 64f; 
    float gridxsize = 71f;
    float gridysize = 74f;
    /// <summary>
    /// Grid cell of each pocket slot, -1 for an empty slot. It is restored from the save string and
    /// swapped when icons are rearranged.
    /// </summary>
    int[] uiIconsGridPos = new int[] {
        -1, -1, -1, -1, -1, -1,
        -1, -1, -1, -1, -1, -1,
        -1, -1, -1, -1, -1, -1,
        -1, -1, -1, -1, -1, -1,
        -1, -1, -1, -1, -1, -1,
        -1, -1, -1, -1, -1, -1,
        -1, -1, -1, -1
    };
    /// <summary>
    /// Static so that the field initialisers below can use them; loadHUD resets them to these base
    /// values before scaling, so repeated loads do not compound the scale.
    /// </summary>
    static float uiXGap = 77f;
    static float uiXOffset = 12f;
    static float uiYGap = 75f;
    static float uiYOffset = 0f;
    
    /// <summary>
    /// Unscaled cell coordinates for eight rows of six. loadHUD overwrites every entry with scaled
    /// values, and the grid code reads cells 0–35.
    /// </summary>
    float[] uiGridXPos = new float[] {
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5,
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5,
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5,
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5,
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5,
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5,
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5,
        uiXOffset + uiXGap * 0, uiXOffset + uiXGap * 1, uiXOffset + uiXGap * 2, uiXOffset + uiXGap * 3, uiXOffset + uiXGap * 4, uiXOffset + uiXGap * 5
    };
    float[] uiGridYPos = new float[] {
        uiYOffset, uiYOffset, uiYOffset, uiYOffset, uiYOffset, uiYOffset,
        uiYOffset + uiYGap * 1, uiYOffset + uiYGap * 1, uiYOffset + uiYGap * 1, uiYOffset + uiYGap * 1, uiYOffset + uiYGap * 1, uiYOffset + uiYGap * 1,
        uiYOffset + uiYGap * 2, uiYOffset + uiYGap * 2, uiYOffset + uiYGap * 2, uiYOffset + uiYGap * 2, uiYOffset + uiYGap * 2, uiYOffset + uiYGap * 2,
        uiYOffset + uiYGap * 3, uiYOffset + uiYGap * 3, uiYOffset + uiYGap * 3, uiYOffset + uiYGap * 3, uiYOffset + uiYGap * 3, uiYOffset + uiYGap * 3,
        uiYOffset + uiYGap * 4, uiYOffset + uiYGap * 4, uiYOffset + uiYGap * 4, uiYOffset + uiYGap * 4, uiYOffset + uiYGap * 4, uiYOffset + uiYGap * 4,
        uiYOffset + uiYGap * 5, uiYOffset + uiYGap * 5, uiYOffset + uiYGap * 5, uiYOffset + uiYGap * 5, uiYOffset + uiYGap * 5, uiYOffset + uiYGap * 5,
        uiYOffset + uiYGap * 6, uiYOffset + uiYGap * 6, uiYOffset + uiYGap * 6, uiYOffset + uiYGap * 6, uiYOffset + uiYGap * 6, uiYOffset + uiYGap * 6,
        uiYOffset + uiYGap * 7, uiYOffset + uiYGap * 7, uiYOffset + uiYGap * 7, uiYOffset + uiYGap * 7, uiYOffset + uiYGap * 7, uiYOffset + uiYGap * 7
    };
    /// <summary>
    /// Screen position of each pocket icon, set by updateUIIcons from its cell or by testUITaps to
    /// follow the finger while dragged.
    /// </summary>
    float[] iconsPosX = new float[MAXICONS];
    float[] iconsPosY = new float[MAXICONS];
    
    float UIHighlightPosX = 211f;
    float[] UIPositions = new float[] {
        UIIconGapX * 0.0f, 
        UIIconGapX * 1.0f, 
        UIIconGapX * 2.0f, 
        UIIconGapX * 3.0f, 
        UIIconGapX * 4.0f, 
        UIIconGapX * 5.0f, 
        UIIconGapX * 6.0f, 
        UIIconGapX * 7.0f, 
        UIIconGapX * 8.0f
    };
    
    int iconSelected = -1;
    /// <summary>
    /// Storage slot recorded when a press lands on a storage item; every other press resets it to
    /// -1.
    /// </summary>
    int iconSource = -1;
    float uiWidth = 480f;
    float uiHeight = 428f;
    float uiBottomHeight = 90f;
    /// <summary>
    /// Height the panel slides to when open, scaled by yoff in loadHUD; also the divisor for the
    /// fade-in alpha of panel icons.
    /// </summary>
    float uiOpenStopPos = 430f;
    float uiPullTabSize = 48f;
    public Texture[] macheteUsed;
    int macheteUseTimes = 0;
    
    /// <summary>
    /// Vertical offset added to the whole bottom HUD; it eases to -200*yoff to hide the HUD and
    /// back to 0 to show it.
    /// </summary>
    float uiSlideOff = 0;
    bool uiSlideOnOff;

    
    public GUITexture uiIconBase;
    public GUITexture uiIconStorageBase;
    
    float paintBrushSelected;
    float iconIDTime = 0;
    bool iconIDOn = false;
    
    float currentUIHeight;
    float actualUIHeight;
    float uiGridStartX;
    float uiGridStartY;
    
    int messagePos = 0;
    float messageTickerTime = 0;
    bool messageFlash = false;
    float messageFlashTime;
    float mbv = 0;
    float pointAtIconRoll;
    
    float reviewListButtonX = 0;
    float beautyButtonX = 0;
	float foodButtonX = 0;
    
    
    
    float storagePanelXScroll = 50;
    float donatePanelXScroll = 50;
    
    /// <summary>
    /// Fly-in animation of a newly collected item: phase 1 while flying, 0 when idle.
    /// </summary>
    int uiIconMovePhase = 0;
    float uiIconMoveX = 0;
    float uiIconMoveY = 0;
    float uiIconMoveToX;
    float uiIconMoveToY;
    int uiIconMoveID;
    int uiIconMoveType;
    int uiIconMoveUsed;
    int uiIconMoveCount;
    float uiIconMoveSize;
    int uiIconId = -1;
    
    /// <summary>
    /// Pulse state for the beauty meter icons. boostBeautyCount is an angle in degrees shared by
    /// the up and down pulses.
    /// </summary>
    float boostBeauty;
    float boostBeautyCount;
    bool boostActive;
    bool reduceActive;
    float reduceBeauty;
    
    /// <summary>
    /// Storage slot arrays with 250 entries, laid out as five rows of fifty columns (index = column
    /// + row * 50). A null texture marks an empty slot; saveStorage also treats an ID of -1 as
    /// empty.
    /// </summary>
    Texture[] uiStorageIcons = new Texture[250];
    int[] uiStorageIconID = new int[250];
    int[] uiStorageIconTypeID = new int[250];
    int[] uiStorageIconCount = new int[250];
    int[] uiStorageIconUsed = new int[250];
    int[] uiStorageIconColor = new int[250];
    /// <summary>
    /// Position of each storage cell before scrolling, computed in loadHUD; row 0 gets the largest
    /// Y and is drawn at the top.
    /// </summary>
    float[] uiStorageGridXPos = new float[250];
    float[] uiStorageGridYPos = new float[250];
    
    float storagePanelX;
    float storagePanelY;
    float storagePanelWidth;
    float storagePanelHeight;
    float donatePanelX;
    float donatePanelY;
    float donatePanelWidth;
    float donatePanelHeight;
    /// <summary>
    /// Time until which the donate panel shows its only-bugs-plants-minerals notice;
    /// alreadyDonatedTextTime does the same for the already-donated notice.
    /// </summary>
    float donateOnlyTime = 0;
    float alreadyDonatedTextTime = 0;
    int alreadyDonatedItemID = -1;
    bool iconPickupSoundPlayed;
    
    float tapSizeAdjustY = 2;
    
    /// <summary>
    /// Mid grey at half alpha, the neutral tint for a legacy GUITexture; getToolColor returns it
    /// for categories without a store colour.
    /// </summary>
    Color normalColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    
    /// <summary>
    /// Message expiry time; updateMessages keeps the banner up while Time.time is below it.
    /// </summary>
    float messageTime = 1f;
    string messageText = string.Empty;
    string messageText2 = string.Empty;
    string messageTextTicker = string.Empty;
    float messageTickerTimeChange = 0.025f;
    bool messageOn = true;
    
    /// <summary>
    /// Vertical offset of the construction countdown banner, lerped off screen while other UI or a
    /// message is showing.
    /// </summary>
    float countdownY = -200f;
    int ptodmin = -1;
    
    /// <summary>
    /// Display names indexed by UIToolID.
    /// </summary>
    string[] toolStringID = new string[] {
        "Brass Bug Net",    
        "Silver Bug Net",   
        "Gold Bug Net",        
        "Brass Shovel",        
        "Silver Shovel",       
        "Gold Shovel",         
        "Brass Machete",        
        "Silver Machete",       
        "Gold Machete",    
        "Brass Pickaxe",       
        "Silver Pickaxe",      
        "Gold Pickaxe",        
        "Brass Watering Can",  
        "Silver Watering Can", 
        "Gold Watering Can",   
        "Brass Axe",           
        "Silver Axe",          
        "Gold Axe",
        "Torch"
    };
    
    string[] wallpaperStringID = new string[] {
        "Wallpaper",    
        "Wallpaper",   
        "Wallpaper"
    };
    
    string[] flooringStringID = new string[] {
        "Carpet",    
        "Carpet",   
        "Carpet"
    };


    /// <summary>
    /// Horizontal scroll of the storage grid in pixels, clamped to 0..75*xoff*45 so the last five
    /// of the fifty columns can be reached but not passed.
    /// </summary>
    float storageIconsXPos = 0;
    float storageIconsXPosStart = 0;
    /// <summary>
    /// Deadline 0.25 s after a press. Holding still past it, or moving mainly vertically, sets
    /// tapAndHold, which blocks storage scrolling and shows the held icon under the finger.
    /// </summary>
    float tapAndHoldTime = 0;
    bool tapAndHold = false;
    /// <summary>
    /// Smoothed per-frame finger movement during a storage scroll; after release it is applied and
    /// decayed to give the scroll momentum.
    /// </summary>
    float storageXPosMomentum = 0;
    
    Vector3 startDragPoint = Vector3.zero;
    bool startDrag = false;
    bool dragUI = false;
    Vector3 ppos;
    int dragUpOrDown = 0;
    bool mouseDown = false;
    
    
    /// <summary>
    /// Menu requested by a HUD button, -1 for none. updateMenuControl slides the HUD off before
    /// passing it to mc.openMenu.
    /// </summary>
    public int menuActivated = -1;
    
    string defaultMessage = "Exploring.";
    
    /// <summary>
    /// Holds 1 as a marker right after setHudActive; the first frame without a press turns it into
    /// a deadline 0.5 s ahead, after which hudIsActive clears.
    /// </summary>
    float hudActiveTime = 0;
    
    
    float uiPullTabXPos;
    float uiPullTabYPos;
    
    bool slideOffHUD = false;
    
    public bool hudIsActive = false;
    
    
    
	float sfps = 0;
    
	GUIStyle messageBoxStyle;
	public Font sFont;
    
    bool cutsceneon = false;
    /// <summary>
    /// Pocket slot tapped while pbs.objectHandOver is set, read once by wasThisObjectTapped;
    /// handOverObjectForRemoval keeps a match for removeObjectTapped.
    /// </summary>
    int handOverObjectTapped = -1;
    int handOverObjectForRemoval = -1;
    
    /// <summary>
    /// End time and border growth of the 0.25 s flash that OnGUI draws over a tapped button.
    /// </summary>
    float iconFlashedTime = 0;
    float iconFlashedSize = 1f;
    GUITexture iconCopy;

    /// <summary>
    /// Scale for each step of the coin glow, read at index (int)coinGlowExpand. addToCoins starts
    /// at 1 and OnGUI advances 20 steps per second, so the 33 entries play out in about 1.6 s: a
    /// rise to 1.5, a settle near 1, then a shrink to nothing.
    /// </summary>
    float[] coinGlowExpandValues = new float[] {    
        1f, 1f,     
        1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.5f, 1.5f, 
        1.4f, 1.3f, 1.2f, 1.1f,
        1.1f, 1.15f, 1.2f, 1.25f, 1.3f, 1.35f,
        1.3f, 1.25f, 1.2f, 1.15f, 1.1f, 1.05f,
        1.04f, 1.03f, 1.02f, 1.01f,
        1.0f,
        0.9f,
        0.8f,
        0f
    };
    
    public static string screenshotFilename = "somescreenshot.png";
    
    /// <summary>
    /// Pocket slot that OnGUI points a bobbing arrow at, -1 for none.
    /// </summary>
    int pointAtIcon = -1;
    
    /// <summary>
    /// Set-up that must come before Update does any work. It finds the cameras and fade object,
    /// derives xoff/yoff from the screen size, sizes fonts, panels and the portrait, and clears
    /// every pocket slot while creating a count label for each. It then scales the grid spacing,
    /// fills the pocket and storage cell tables, restores saved pockets and storage, and builds the
    /// banner text style. restoreUI runs after the slots are cleared because it refills them from
    /// the saved string.
    /// </summary>
    public void loadHUD() {

		maincameraobject = GameObject.Find("MainCamera");
		maincamera = maincameraobject.GetComponent<Camera>();
		mmcamera = GameObject.Find("Mini Map Camera");
		minimaprender = GameObject.Find("Mini Map Render");
		minimaprenderbackground= GameObject.Find("Mini Map Render Background");
        fadeobject = GameObject.Find("Fade");
        QualitySettings.antiAliasing = 0;

		fadeImage = fadeobject.GetComponent<GUITexture>().texture;
		minimapwidth = Screen.width / 4;
		minimapheight = Screen.height / 3;

		minimaptabwidth = Screen.width / 12;
		minimaptabheight = Screen.width / 12;

        collectionCamera = GameObject.Find("CollectionCamera");

        // Example: a 2048×1536 screen with pbs.getIsIpad() true gives xoff = 2.0 and yoff ≈ 2.19;
        // the same screen otherwise gives yoff = 2.56.
        if(pbs.getIsIpad()) {
            xoff = Screen.width / 1024.0f;
            yoff = Screen.height / 700.0f;
        } else {
            xoff = Screen.width / 1024.0f;
            yoff = Screen.height / 600.0f;
        }
        actiontext.pixelOffset = new Vector2(0, Screen.height - 2);
        actiontext.text = string.Empty;
    	actiontext.fontSize = (int)(32.0f * xoff);
    	actiontext2.fontSize = (int)(32.0f * xoff);
    	coinsAmount.fontSize = (int)(28.0f * xoff);
    	playerName.fontSize = (int)(24.0f * xoff);
    	playerAge.fontSize = (int)(24.0f * xoff);

        messageBannerHeight = 32.0f * yoff;
        messageBannerWidth = Screen.width / 2.0f;
        
        // Starting insets only; updateUIIcons replaces them every frame once the HUD runs.
        statusImage.pixelInset = new Rect((Screen.width - 637) / 2f, -uiOpenStopPos, 650, 450);
        statusBottomImage.pixelInset = new Rect((Screen.width - 637) / 2f, 0, 650, 90);
        status2Image.pixelInset = new Rect(0, -1, Screen.width, UIHeight );
        donateImage.pixelInset = new Rect(0, -1, Screen.width, UIHeight );
        
        
        playerUIAvatar.pixelInset = new Rect(0 * xoff, -5 * yoff, 150 * xoff, 422 * yoff);
        
        // xs starts at the portrait's right edge; xStart keeps that base so updateUIIcons can add
        // xSlideOff to it.
        xs = playerUIAvatar.pixelInset.x + playerUIAvatar.pixelInset.width;
        xStart = xs;
        

        UIHeight = 105 * yoff;
        initUI();   
        
        
        netTutorial.pixelInset = new Rect((Screen.width / 2) - 256, (Screen.height - 112), 512, 128);
        netTutorial.enabled = false;
        

        uiPullTabSize = 48 * yoff;
        avatarxpos = -((float)Screen.width / (float)Screen.height) * 0.845f + 200f;
        Vector3 playerPedestalPos =  new Vector3(avatarxpos, -0.75f, 1.0f);
        // Panels stay hidden until Update calls enableDefaultStatus once intro and adoption
        // screens are gone.
        disableDefaultStatus();
        uiWidth = uiWidth * xoff;
        uiHeight = uiHeight * yoff;
        uiBottomHeight = uiBottomHeight * yoff;
        uiOpenStopPos = uiOpenStopPos * yoff;
        
        
        // Every pocket slot starts empty with a hidden count label and green highlight box;
        // restoreUI below fills the slots back in.
        for(int i = 0; i < MAXICONS; i++) {
            uiIconEnabled[i] = 0;
            iconAmounts[i] = Instantiate(iconAmount) as GUIText;
            iconAmounts[i].enabled = false;
            iconAmounts[i].fontSize = (int)(16.0f * xoff);
            boxHighLights[i].texture = boxGreen;
            boxHighLights[i].enabled = false;
            uiIconID[i] = -1;
            uiIconTypeID[i] = -1;
            uiIcons[i] = null;
        }
        totalIcons = MAXICONS;
        
        gridxsize = gridxsize * xoff;
        gridysize = gridysize * yoff;
        iconxsize = 64f * xoff;
        iconysize = 64f * yoff;
        // Resets the static spacing before scaling it, so calling loadHUD again does not multiply
        // an already scaled value.
        uiXGap = 77f;
        uiXOffset = 12f;
        uiYOffset = 0f;
        uiYGap = 75f;
        
        uiXGap = uiXGap * xoff;
        uiXOffset = uiXOffset * xoff;
        uiYGap = uiYGap * yoff;
        
        
        
        // Cell n is column n % 6 in row n / 6. Example with xoff = yoff = 1: cell 7 is at x = 12 +
        // 77 = 89, y = 75. Cells 30–35 get row-5 values here, but updateUIIcons puts the tray row
        // at a fixed height instead.
        for(int j = 0; j < 8; j++) {
            for(int i = 0; i < 6; i++) {
                uiGridXPos[i+(j*6)] = uiXOffset + uiXGap * i;
                uiGridYPos[i+(j*6)] = uiYOffset + uiYGap * j;
            }
        }
        
        storagePanelXScroll = 500 * xoff;
        donatePanelXScroll = 500 * xoff;
        
        // The result is ignored; a missing save leaves the pockets empty.
        if(!restoreUI()) {
        }
        
        // Storage cell index is column + row * 50. X steps 75*xoff per column and Y counts down
        // from row 4 at the bottom, so row 0 is highest. Example with xoff = yoff = 1: slot 152
        // (column 2, row 3) sits at x 150, y 73.5.
        for(int j = 0; j < 5; j++) {
            for(int i = 0; i < 50; i++) {
                uiStorageGridXPos[i+(j*50)] = (75f * xoff)* i;
                uiStorageGridYPos[i+(j*50)] = (uiYGap * 0.98f) * (4-j);
            }
        }
        
        messageBoxStyle = new GUIStyle();
        messageBoxStyle.font = sFont;
        messageBoxStyle.fontSize = (int)(36.0f * xoff);
        messageBoxStyle.fontStyle = FontStyle.Normal;
        messageBoxStyle.alignment = TextAnchor.UpperCenter;
        messageBoxStyle.normal.textColor = Color.white;
    }

    void Start () {
	}

    /// <summary>
    /// Per-frame driver. Nothing runs while the overview is on or the game is not loaded. During
    /// the later cutscene phases the HUD is turned off but messages and icon positions still
    /// update, and the cutsceneon flag turns the HUD back on exactly once when the cutscene ends.
    /// </summary>
    void Update () {
        
        if(pbs.overviewOn) {
            collectionCamera.SetActive(false);
            uiPullTab.enabled = false;
            return;
        }
        if(!pbs.loaded) {
            return;
        }

		if(pbs.cutsceneOn && pbs.cutscenePhase >= 2) {
			turnOffHUD();
			updateMessages();
			updateUIIcons();
            cutsceneon = true;
			return;
		}
        if(cutsceneon) {
            cutsceneon = false;
            turnOnHUD();
        }
        // Shows the panels that loadHUD hid once the intro and the mayor adoption screen are gone.
        if(!playerUIAvatar.enabled && !pbs.playIntro && !pbs.mayorAdoptionControl.mayorAdoptionScreenOn) {
            enableDefaultStatus();
        }
        
        Rect mapTabRect = new Rect(Screen.width + 1 - minimaptabxpos , Screen.height-minimapheight + 1, minimapwidth, minimapheight);

        Rect mapSizeRect = new Rect(Screen.width + 1 - minimaptabxpos - 1, Screen.height - minimapheight + 1 - 1, minimapwidth+1, minimapheight+1);
        updateSpeed = 0.1f * Time.smoothDeltaTime * 60;
		// Clock, icon layout, messages, the icon name label and the fly-in animation update in
		// that order each frame.
		updateTimeOfDay();
        updateUIIcons();
        updateMessages();
        updateIconIDText();
        updateUIIconMove();

        // Counts frames in one-second windows; sfps shows the count from the last finished window.
        if(fpstime < Time.time) {
            fpstime = Time.time + 1.0f;
            sfps = fps;
            fps = 0;
        } else {
            fps++;
        }
        if(pbs.debugOn) {
            fpstext.text = "FPS = " + sfps;
        }
        
        // The 3D avatar is hidden while child, succession or summary adoption screens show, and
        // restarted with its idle animation when it returns.
        if(playerBodyHUD != null && !pbs.altitudeCull) {
            if(pbs.mayorAdoptionControl.childAdoptionScreenOn ||
                    pbs.mayorAdoptionControl.successionAdoptionScreenOn ||
                        pbs.mayorAdoptionControl.mayorSummaryScreenOn) {
                playerBodyHUD.gameObject.SetActive(false);
            } else {
                if(!playerBodyHUD.gameObject.activeSelf) {
                    playerBodyHUD.GetComponent<Animation>().Play("idlemove");
                    playerBodyHUD.gameObject.SetActive(true);
                }
            }
        }

    }

	void LateUpdate () {
        
    }
    void OnPreRender() {
        
    }
    void OnPostRender() {
    }
    

    /// <summary>
    /// Writes the HH:MM clock and a day counter to timeofday every frame. The label is parked far
    /// off screen unless debug setting 2 is on.
    /// </summary>
    public void updateTimeOfDay() {
        timeofday.enabled = true;
        timeofday.fontSize = (int)(30.0f * xoff);
        Vector2 timepos = new Vector2(Screen.width / 2 + 10 * xoff, Screen.height - 10 * yoff - foodButtonX);
        if (pbs.menuControl.debugSet[2] == 1) {
            timeofday.pixelOffset = timepos;
        } else {
            timeofday.pixelOffset = new Vector2(10000, -100);
        }
		// When no Days value is stored yet, today's day of year is recorded as day one of play.
		if(!settingTimeManually) {
            timeofdaydays = System.DateTime.Now.DayOfYear;
    		timeofdayhours = System.DateTime.Now.Hour;
            timeofdayminutes = System.DateTime.Now.Minute;
            
            if(PreviewLabs.PlayerPrefs.GetInt("Days") == 0) {
                PreviewLabs.PlayerPrefs.SetInt("Days", timeofdaydays);
            }
		} else {
            // Manual mode shifts only the hour: timeofdayAdvance is in seconds, so 7200 at 23:xx
            // shows 01:xx, and minutes still follow the device clock.
            int h = (timeofdayAdvance / 3600);
			timeofdayhours = (System.DateTime.Now.Hour + h) % 24;
			timeofdayminutes = System.DateTime.Now.Minute;
		}
		// Zero-pads hours and minutes, so 9 h 5 min becomes 09:05.
		if(timeofdayhours < 10) {
			if(timeofdayminutes < 10) {
				timeofday.text = "0" + timeofdayhours + ":0" + timeofdayminutes;
			} else {
				timeofday.text = "0" + timeofdayhours + ":" + timeofdayminutes;
			}
		} else {
			if(timeofdayminutes < 10) {
				timeofday.text = "" + timeofdayhours + ":0" + timeofdayminutes;
			} else {
				timeofday.text = "" + timeofdayhours + ":" + timeofdayminutes;
			}
		}
        // Day counter is today's day of year minus the stored one, plus one: stored 40 and today
        // 45 gives Day 6.
        long dc = (timeofdaydays - PreviewLabs.PlayerPrefs.GetInt("Days")) + 1;
        timeofday.text += "  Day " + dc;
    }
    /// <summary>
    /// Runs the OnGUI drawing directly from other code.
    /// </summary>
    public void callOnGUI() {
        OnGUI();
        Debug.Log("OnGUI called");
    }
    /// <summary>
    /// Immediate-mode layer drawn over the GUITexture HUD: tutorial pointer, cutscene bars, beauty
    /// meter, storage, donate and sell panels, message banner, the name of the pressed or dragged
    /// icon, button flash, coin glow and finally the full-screen fade. GUI y grows downward, so
    /// bottom-up GUITexture positions are converted with Screen.height - y.
    /// </summary>
    void OnGUI() {
        // POINT AT BOX
        if(pointAtIcon >= 0) {
            // The pointer sits right of the icon and bobs sideways by up to 16*xoff as
            // pointAtIconRoll grows 120 degrees per second, one full swing every 3 s.
            Rect ia = new Rect(iconsPosX[pointAtIcon] + 64 * xoff + Mathf.Sin(pointAtIconRoll * Mathf.Deg2Rad) * (16 * xoff), Screen.height - iconsPosY[pointAtIcon] - 64 * yoff, 64 * xoff, 64 * yoff);
            GUI.DrawTexture(ia, pointerTexture);
            pointAtIconRoll += Time.deltaTime * 120f;
        }

        // Letterbox bars 64*yoff high at the top and bottom during the later cutscene phases.
        if(pbs.cutsceneOn && pbs.cutscenePhase >= 2) { 
            Rect ja = new Rect(-1, -1, Screen.width + 2, 64 * yoff);
            GUI.color = new Color(0, 0, 0, 1f);
            GUI.DrawTexture(ja, fadeImage); 
            ja = new Rect(-1, Screen.height - 64 * yoff, Screen.width + 2 , 64 * yoff);
            GUI.DrawTexture(ja, fadeImage); 
            GUI.color = new Color(1, 1, 1, 1);
        }

        if(pbs.loaded && !pbs.mayorAdoptionControl.mayorAdoptionScreenOn) {
		    drawBeautyLevel();
        }
        
        
        // Panels and the banner are drawn only while no fade is active.
        if(pbs.loaded && fading == 0) {
			drawStorageIcons();
			drawDonatePanel();
            pbs.storeInteractionControl.drawSellPanel();
			drawMessageBanner();
        }
        // Shows the name of the item under the finger. A pending press is checked first, then an
        // active pocket drag, then a storage drag. Values of 128 and up address storage slot value
        // - 128, and delivery items add their recipient's name.
        if(dragAndDropIconPending >= 0) {
			if(dragAndDropIconPending >= 128) {
				showIconID(dragAndDropIconPending, 
					getObjectStringID(uiStorageIconID[dragAndDropIconPending-128],	uiStorageIconTypeID[dragAndDropIconPending-128]),2);
			} else {
                if(uiIconIsFedex[dragAndDropIconPending] > 0) {
				    showIconID(dragAndDropIconPending, 
					    getObjectStringID(uiIconID[dragAndDropIconPending],uiIconTypeID[dragAndDropIconPending]) + "\nDeliver to: " + pbs.otherCharacters[uiIconIsFedex[dragAndDropIconPending]-1].GetComponent<NPCControl>().characterName,2);

                } else {
				    showIconID(dragAndDropIconPending, 
					    getObjectStringID(uiIconID[dragAndDropIconPending], uiIconTypeID[dragAndDropIconPending]),2);
                }
			}
        } else if(dragAndDropIcon >= 0) {
			if(dragAndDropIcon >= 128) {
				showIconID(dragAndDropIcon, 
					getObjectStringID(uiStorageIconID[dragAndDropIcon-128], uiStorageIconTypeID[dragAndDropIcon-128]),2);
			} else {
				showIconID(dragAndDropIcon, 
					getObjectStringID(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon]),2);
			}
        } else if(dragAndDropStorageIcon >= 0) {
			showIconID(dragAndDropStorageIcon + 128, 
				getObjectStringID(uiStorageIconID[dragAndDropStorageIcon], uiStorageIconTypeID[dragAndDropStorageIcon]),2);
		}
        
        // Draws the name twice, first a black copy 2 px up and left as a shadow, then the text in
        // the colour showIconID chose.
        if(iconIDOn) {
            GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));

            GUIStyle iStyle = new GUIStyle();
            iStyle.fontSize = (int)(24.0f * xoff);
            iStyle.fontStyle = FontStyle.BoldAndItalic;
            iStyle.alignment = TextAnchor.UpperCenter;
            
            Rect iRect = new Rect(iconIDText.pixelOffset.x, Screen.height - iconIDText.pixelOffset.y, -1, 30);
            Rect iRect2 = new Rect(iconIDText.pixelOffset.x - 2, Screen.height - iconIDText.pixelOffset.y - 2, -1, 30);
            iStyle.normal.textColor = new Color(0, 0, 0, 1f);
            GUI.Label(iRect2, iconIDText.text, iStyle);
            iStyle.normal.textColor = iconIDText.color;
            GUI.Label(iRect, iconIDText.text, iStyle);
            GUI.EndGroup();
        }
        
        // Flash overlay: iconCopy's bottom-up inset is flipped into GUI space and grown by
        // iconFlashedSize on every side, then drawn at 75% alpha until iconFlashedTime.
        if(iconFlashedTime > Time.time) {
            float a = 0.75f;
            GUI.color = new Color(1, 1, 1, a);
            
            Rect iconRect = iconCopy.pixelInset;
            iconRect.y = Screen.height - iconRect.y - iconRect.height;
            iconRect.x -= iconFlashedSize;
            iconRect.y -= iconFlashedSize;
            iconRect.width += iconFlashedSize * 2;
            iconRect.height += iconFlashedSize * 2;
            GUI.DrawTexture(iconRect, iconFlash.texture);
            GUI.color = new Color(1, 1, 1, 1);
        }
        
        // Coin glow centred near the right end of the coins button; its size is 120 times the
        // table entry, so entry 1.5 gives 180 px at xoff 1. Once the step passes the end of the
        // table it stops at 0.
        if(coinGlowExpand > 0f) {
            float width = coinGlowExpandValues[(int)coinGlowExpand] * 120f * xoff;
            float height = coinGlowExpandValues[(int)coinGlowExpand] * 120f * yoff;
            float alpha = 0.75f;
            Rect cr = new Rect(coinsButton.pixelInset.x + coinsButton.pixelInset.width - 32 * xoff - width / 2f, Screen.height - coinsButton.pixelInset.y - height / 2f - 32 * yoff, width, height);
            GUI.color = new Color(1, 1, 1, alpha);
            GUI.DrawTexture(cr, coinGlow);
            GUI.color = new Color(1, 1, 1, 1);
            coinGlowExpand += Time.deltaTime * 20f;
            if((int)coinGlowExpand >= coinGlowExpandValues.Length) {
                coinGlowExpand = 0;
            }
        }
        
        
        // FADE UP / DOWN
        if(fading == 0) return;
        // Black overlay at fadeamount alpha over the whole screen, reaching one pixel past each
        // edge.
        Rect r2 = new Rect(-1, -1, Screen.width + 2 , Screen.height + 2);
        GUI.color = new Color(0, 0, 0, fadeamount);
        GUI.DrawTexture(r2, fadeImage);
        GUI.color = new Color(1, 1, 1, 1);
        
        if(fading > 0) {
            Rect r = new Rect(-1, -1, Screen.width + 2 , Screen.height + 2);
            GUI.color = new Color(0, 0, 0, fadeamount);
            GUI.DrawTexture(r, fadeImage);
            GUI.color = new Color(1, 1, 1, 1);
        
            // fadeamount moves by fadeSpeed per second, so the default speed of 5 completes a fade
            // in 0.2 s. Fading up returns the state to 0 when clear; fading down and state 3 leave
            // the screen black until another setter is called.
            if(fading == 1 && fadeamount < 1.0f) {
                fadeamount += fadeSpeed * Time.deltaTime;
                if(fadeamount >= 1.0f) {
                    fadeamount = 1.0f;
                }
            } 
            if(fading == 2 && fadeamount > 0.0f) {
                fadeamount -= fadeSpeed * Time.deltaTime;
                if(fadeamount <= 0.0f) {
                    fadeamount = 0.0f;
                    fading = 0;
                }
            } 
            if(fading == 3) {
                //keep black
            } 
            
        }
    }
    /// <summary>
    /// Copies a GUITexture's rect and texture into the flash overlay and keeps a reference, so
    /// OnGUI draws it for 0.25 s with a 4*xoff border.
    /// </summary>
    public void initIconFlash(GUITexture t) {
        iconFlash.pixelInset = t.pixelInset;
        iconFlash.texture = t.texture;
        iconFlashedTime = Time.time + 0.25f;
        iconFlashedSize = 4f * xoff;
        iconCopy = t;
    }

    
    /// <summary>
    /// Starts a fade to black from fully clear.
    /// </summary>
    public void setFadeDown() {
        fading = 1;
        fadeamount = 0.0f;
    }
    /// <summary>
    /// Starts a fade back from fully black.
    /// </summary>
    public void setFadeUp() {
        fading = 2;
        fadeamount = 1.0f;
    }
    
    /// <summary>
    /// Holds the screen black until another fade setter is called.
    /// </summary>
    public void setFadeBlack() {
        fading = 3;
        fadeamount = 1.0f;
    }

    
	void drawGUIRect(float x, float y, float w, float h) {
		
		float xoffx = Screen.width - minimaptabxpos - 1;
		
		GUI.color = new Color(1.0f,1.0f,0.0f, 0.75f);
		
		x = x - w/2;
		y = y - h/2;
		
		if(y < 0) {
			h -= 0 - y;
			y = 0;
		}
		
		if(x < xoffx + 1) {
			w -= xoffx + 1 - x;
			x = xoffx + 1;
		}
		if(y+h > minimapheight) {
			h = minimapheight - y;
		}
		if(x+w-xoffx > minimapwidth) {
			w = minimapwidth - (x - xoffx);
		}
	}
	/// <summary>
	/// Draws the minimap background texture in the given GUI rect, tinted yellow at 25% alpha.
	/// </summary>
	void drawGUIRect2(float x, float y, float w, float h) {
		GUI.color = new Color(1.0f,1.0f,0.0f, 0.25f);
		Rect r3 = new Rect(x, y, w, h);
		GUI.DrawTexture(r3, minimaprenderbackground.GetComponent<GUITexture>().texture);
	}
    
    /// <summary>
    /// Reads the given region of the active render target into one shared static RGB texture. The
    /// texture is created on the first call, sized from that call's region plus the destination
    /// offset, and reused afterwards, so every caller gets the same object back.
    /// </summary>
    static public Texture Capture( Rect captureZone, int destX, int destY ) {
        if( result == null ) {
            result = new Texture2D( Mathf.RoundToInt( captureZone.width ) + destX, Mathf.RoundToInt( captureZone.height ) + destY, TextureFormat.RGB24, false );
        }
        result.ReadPixels( captureZone, destX, destY,false );
        result.Apply();
        return result;
    }
    static private Texture2D result;

    
	/// <summary>
	/// Renders cam into its target texture and copies the pixels into a new Texture2D, then
	/// restores whichever render texture was active before.
	/// </summary>
	Texture2D RTImage(Camera cam) {
		RenderTexture currentRT = RenderTexture.active;
		RenderTexture.active = cam.targetTexture;
 
		cam.Render();
 
		Texture2D image = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
		image.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
		RenderTexture.active = currentRT;
		return image;
	}
    
    /// <summary>
    /// Shows the panel backgrounds and the portrait together; disableDefaultStatus hides the same
    /// four.
    /// </summary>
    public void enableDefaultStatus() {
		statusImage.enabled = true;
		status2Image.enabled = true;
		donateImage.enabled = true;
        playerUIAvatar.enabled = true;
    }
    public void disableDefaultStatus() {
		statusImage.enabled = false;
		status2Image.enabled = false;
		donateImage.enabled = false;
        playerUIAvatar.enabled = false;
    }
    /// <summary>
    /// Hides the status panel, portrait and texts, then hides each pocket icon and drops the slot's
    /// reference, so later searches treat those slots as empty.
    /// </summary>
    public void enableDecorateStatus() {
		statusImage.enabled = false;
        playerUIAvatar.enabled = false;
        actiontext.enabled = false;
        numbutterfliestext.enabled = false;
        timeofday.enabled = false;
		for(int i = 0; i < totalIcons; i++) {
			if(uiIcons[i] == null) {
				continue;
			}
			uiIcons[i].enabled = false;
			uiIcons[i] = null;
		}
    }
    
    
    
    /// <summary>
    /// Marks every storage slot's ID as empty.
    /// </summary>
    void initUI() {
        UI2YPos = -1;
		for(int i = 0; i < 250; i++) {
			uiStorageIconID[i] = -1;
		}
    }
    
    /// <summary>
    /// Top of the HUD for other code: UIHeight plus how far the panel is open, or 0 while the
    /// altitude cull hides the HUD.
    /// </summary>
    public float getUIYpos() {
		if(pbs.altitudeCull) {
			return 0;
		}
        return UIHeight + uiYPos;
    }
    /// <summary>
    /// Right edge of the HUD: panel left edge plus panel width plus one and a half pull-tab widths.
    /// </summary>
    public float getUIWidth() {
        return xs + uiWidth + uiPullTabSize * 1.5f;
    }
    public float getUIHeight() {
        return UIHeight;
    }
    
    /// <summary>
    /// Writes all 250 storage slots as one string of seven characters per slot: ID, type, count,
    /// colour, two fixed filler characters and wear, each stored as value + 1 in a char. Empty
    /// slots (ID -1 or no texture) put a marker character in the ID position. Two '\0' characters
    /// follow the 1750 used, and the rest of the 2000-char buffer is written as '\0' too.
    /// </summary>
    public void saveStorage() {
		int i;
        int p = 0;
        string s;
        char[] dc = new char[2000];
        for(i = 0; i < 250; i++) {
            if(uiStorageIconID[i] == -1 || uiStorageIcons[i] == null) {
                dc[p] = 'Ç';
            } else {
                dc[p] = (char)(uiStorageIconID[i] + 1);
            }
            dc[p+1] = (char)(uiStorageIconTypeID[i] + 1);
            dc[p+2] = (char)(uiStorageIconCount[i] + 1);
            dc[p+3] = (char)(uiStorageIconColor[i] + 1);
            dc[p+4] = (char)(2);
            dc[p+5] = (char)(2);
            dc[p+6] = (char)(uiStorageIconUsed[i] + 1);
            
            p += 7;
        }
        dc[p] = '\0';
        dc[p+1] = '\0';
        s = new string(dc);
        PreviewLabs.PlayerPrefs.SetString("Storage", s);
    }
    /// <summary>
    /// Reads the saveStorage string back seven characters per slot, subtracting one from each value
    /// and rebuilding the icon texture; the filler characters at offsets 4 and 5 are skipped. A
    /// marker slot only has its ID set to -1. An empty string leaves storage unchanged.
    /// </summary>
    public void restoreStorage() {
        int p = 0;
        int i = 0;
        char[] dc = new char[2000];
        string s = PreviewLabs.PlayerPrefs.GetString("Storage");
        if(s.Length != 0) {
            dc = s.ToCharArray();
            while(i < s.Length && p < 250) {
                if(dc[i] == 'Ç') {
                    uiStorageIconID[p] = -1;
                } else {
                    uiStorageIconID[p] = (int)(dc[i] - 1);
                    uiStorageIconTypeID[p] = (int)(dc[i+1] - 1);
                    uiStorageIconCount[p] = (int)(dc[i+2] - 1);
                    uiStorageIconColor[p] = (int)(dc[i+3] - 1);
                    uiStorageIconUsed[p] = (int)(dc[i+6] - 1);
                    uiStorageIcons[p] = getToolTexture(uiStorageIconID[p], uiStorageIconTypeID[p]);
                }
                
                i += 7;
                p++;
            }
        }
    }
    
    /// <summary>
    /// Saves each occupied pocket slot as nine dot-terminated numbers: ID, type, colour, grid cell,
    /// count, data1, data2, wear and delivery marker. For example, an unused brass shovel alone in
    /// the first tray cell is "0.3.0.30.1.0.0.0.0.". Storage is saved right after.
    /// </summary>
    public void saveUI() {
		int i;
        string s = string.Empty;
        
        for(i = 0; i < totalIcons; i++) {
            if(uiIcons[i] == null) {
                continue;
            }
            int c = uiIconColor[i];
            
            s = s + string.Empty + uiIconID[i] + "." + uiIconTypeID[i] + "." + c + "." +
        		uiIconsGridPos[i] + "." + uiIconCount[i] + "." + uiIconData1[i] + "." + uiIconData2[i] + "." + uiIconUsed[i] + "." + uiIconIsFedex[i] + ".";
        }
        PreviewLabs.PlayerPrefs.SetString("UI", s);
        saveStorage();
    }
    /// <summary>
    /// Parses the saveUI string record by record. The first eight numbers go straight into index k
    /// of the slot arrays, and the ninth is parsed after the item is re-created. Records whose ID
    /// lies outside the UIObjectID range are skipped but still use up their nine fields. Returns
    /// false only for a null string; otherwise storage is restored too.
    /// </summary>
    public bool restoreUI() {
        string s = PreviewLabs.PlayerPrefs.GetString("UI");
        Debug.Log("restore UI = " + s);
        if(s == null) {
            return false;
        }
		int i;
		int k = 0;
		int v = 0;
		int n;
        int p = 0;
        int l = s.Length;
        
        // Each IndexOf finds the dot that ends the next field. When no dot remains, IndexOf gives
        // -1, j turns negative and the loop stops.
        while(p < l) {
            p = s.IndexOf(".", v);
            int j = p - v;
            if(j < 0) {
                break;
            }
            int.TryParse(s.Substring(v, j), out n);
            uiIconID[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;
            int.TryParse(s.Substring(v, j), out n);
            uiIconTypeID[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;
            int.TryParse(s.Substring(v, j), out n);
            uiIconColor[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;
            int.TryParse(s.Substring(v, j), out n);
            uiIconsGridPos[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;
            int.TryParse(s.Substring(v, j), out n);
            uiIconCount[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;

		    int.TryParse(s.Substring(v, j), out n);
            uiIconData1[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;
			
		    int.TryParse(s.Substring(v, j), out n);
            uiIconData2[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;
			
		    int.TryParse(s.Substring(v, j), out n);
            uiIconUsed[k] = n;
            v = p+1;
            p = s.IndexOf(".", v);
            j = p - v;
			
			if(uiIconID[k] < 0 || uiIconID[k] >= (int)UIObjectID.TOTAL) {
				//don't load
			} else {
		        // Restoring mode leaves the grid cell and count already written at index k and
		        // takes the first free slot, which is k while every earlier record produced an
		        // icon. The wear value, which addObjectToInventory resets, is put back, and
		        // useTool re-applies the matching worn texture.
		        i = addObjectToInventoryWithData((UIObjectID)uiIconID[k], uiIconTypeID[k], true, uiIconColor[k], uiIconData1[k], uiIconData2[k]);
                uiIconUsed[i] = n;
                useTool(i);
		        int.TryParse(s.Substring(v, j), out n);
                uiIconIsFedex[i] = n;
			}

            v = p+1;
            k++;
        }
        restoreStorage();
        return true;
    }
    
    
    
    public void init3DIcons() {
    }
    
    public void init3DIcon(int i) {
    }
    public void init3DStorageIcon(int i) {
    }
    
    
    /// <summary>
    /// Turns the current press, drag or release into HUD actions; called from outside once per
    /// frame. After the cutscene check it runs updateMenuControl before the altitude, HUD-off,
    /// fertilising and planting checks. On press it toggles the panel through the pull tab or
    /// records a pending pocket or storage item. While held it decides between tap-and-hold,
    /// storage scrolling and starting a drag. On release it resolves a drop or, for a plain tap,
    /// selects or deselects an item.
    /// </summary>
    public void testUITaps() {
		Vector3 m = Vector3.zero;
		int x = 0, i = 0;
        
        
        bool isdnd = false;
        if(pbs.cutsceneOn && pbs.cutscenePhase >= 2) {
			return;
		}
        updateMenuControl();
        
		if(pbs.altitudeCull || !hudOn || pbs.playerFertilizing || pbs.playerPlanting) {
			return;
		}
		// Only the lower 72% of the HUD height counts as panel when deciding whether a dragged
		// icon has left it.
		currentUIHeight = UIHeight;
		actualUIHeight = UIHeight * 0.72f;
        
        m = pbs.mousePos;
        
        if(Input.GetMouseButtonDown(0)) {
            mouseDown = true;
            
			
			startDragPoint = m;
            
            
            // While a town feature is being placed, a press only records its start point.
            if(pbs.tfc.placingFeature) {
                return;
            }
            
            storageIconsXPosStart = storageIconsXPos;


            tapAndHoldTime = Time.time + 0.25f;
            tapAndHold = false;
            storageXPosMomentum = 0;
            ppos = m;
            // Pull-tab hit area, 1.5 tabs wide, reaching one tab height above and below
            // uiPullTabYPos (getTouchArea takes the top edge and measures down). A hit toggles the
            // panel, and closing also closes the sell panel.
            if(!storageOpen && getTouchArea(uiPullTabXPos, uiPullTabYPos + uiPullTabSize * 1.0f, uiPullTabSize * 1.5f, uiPullTabSize * 2.0f)) {
                Debug.Log("Touch TAB ");
                
                if(UIOpen || uiYPos >= 1f) {
					closeTheUI();
                    setHudActive();
					if(pbs.storeInteractionControl.sellOpen) {
						pbs.storeInteractionControl.closeSellUI();
					}
					return;
				} else {
					openTheUI();
				}
            } else {
                // Icon presses are ignored while the HUD is slid off.
                if(uiSlideOff > -10) {
                    for(i = 0; i < totalIcons; i++) {
                        if(uiIcons[i] == null) {
                            continue;
                        }
                        // With the panel closed, only tray icons in cells 30–35 can be pressed.
                        if(uiYPos < 10 && uiIconsGridPos[i] < 30) {
                            continue;
                        }
                        
                        if(getTouchArea(iconsPosX[i], iconsPosY[i]+gridysize, gridxsize, gridysize) && uiIcons[i].enabled) {
							// While decorating, only furniture, wallpaper, flooring, paintings and
							// misc-room items (IDs 3, 4, 5, 12, 16) can be picked up; other items
							// just show their name.
							if(pbs.isDecorating && uiIconID[i] != 3 && uiIconID[i] != 4 && uiIconID[i] != 5
									&& uiIconID[i] != 12 && uiIconID[i] != 16) {
								showIconID(i, getObjectStringID(uiIconID[i], uiIconTypeID[i]),2);
							} else {
								dragAndDropIconPending = i;
							}

                            setHudActive();
                            break;
                        }
                    }
                }
		
			    // A press on an occupied storage cell replaces any pocket press. The slot is coded
			    // as value + 128, and the drag image is prepared.
			    iconSource = -1;
			    if(storageOpen) {
				    int r = getStoragePos();
				    if(r >= 0 && r < 250 && uiStorageIcons[r] != null) {
					    dragAndDropIconPending = r + 128;
                        uiIconStorageBase.texture = getToolTexture(uiStorageIconID[dragAndDropIconPending-128], uiStorageIconTypeID[dragAndDropIconPending-128]);
					    iconSource = r;
                        setHudActive();
				    }
			    }
            }
        }
        
        
		if(mouseDown) {
			
			float dx = Mathf.Abs(startDragPoint.x - m.x);
			float dy = Mathf.Abs(startDragPoint.y - m.y);
			
            // Tap-and-hold is set after 0.25 s with less than 20 px of sideways movement, or at
            // once when the finger moves 20 px or more vertically but less than 20 sideways.
            if((tapAndHoldTime > 0 && tapAndHoldTime < Time.time && dx < 20f) || (dx < 20 && dy >= 20f)) {
                tapAndHold = true;
                tapAndHoldTime = 0;
            }
            
            // A sideways drag that starts over the storage area scrolls storage instead of
            // starting a drag. Example with xoff 1: starting at scroll 300 and moving 120 px left
            // gives 420, clamped to 0..3375.
            if(!tapAndHold && storageOpen && dx >= 20f && startDragPoint.x > (xs + (490 * xoff))) {
                storageIconsXPos = storageIconsXPosStart + (startDragPoint.x - m.x);
                
                if(storageIconsXPos < 0) {
                    storageIconsXPos = 0;
                }
                if(storageIconsXPos > (75f * xoff * 45)) {
                    storageIconsXPos = (75f * xoff * 45);
                }
                
                storageXPosMomentum = Mathf.Lerp(storageXPosMomentum, m.x - ppos.x, 0.1f);
                ppos = m;
                
            } else if(dx >= 20f || dy >= 20) {
                
                // Any move of 20 px or more turns the pending press into a drag. A storage drag
                // copies the slot's data into the dragAndDropStorageIcon fields and clears the
                // slot's texture and count but not its ID, so the cell looks empty during the
                // drag.
                if(dragAndDropIconPending >= 0) {
					if(dragAndDropIconPending >= 128) {
						Debug.Log("dragAndDropIconPending = " + dragAndDropIconPending);
						dragAndDropStorageIcon = dragAndDropIconPending - 128;
						dragAndDropStorageIconID = uiStorageIconID[dragAndDropIconPending-128];
						dragAndDropStorageIconType = uiStorageIconTypeID[dragAndDropIconPending-128];
						dragAndDropStorageIconCount = uiStorageIconCount[dragAndDropIconPending-128];
						dragAndDropStorageIconColor = uiStorageIconColor[dragAndDropIconPending-128];
						dragAndDropStorageIconUsed = uiStorageIconUsed[dragAndDropIconPending-128];
						
						uiIconStorageBase.texture = getToolTexture(uiStorageIconID[dragAndDropIconPending-128], uiStorageIconTypeID[dragAndDropIconPending-128]);
						uiStorageIcons[dragAndDropIconPending-128] = null;
						uiStorageIconCount[dragAndDropIconPending-128] = 0;
						
				
					} else {
						dragAndDropIcon = dragAndDropIconPending;
					}
                    dragAndDropIconPending = -1;
					UIOpen = true;
                }
            }
		}
		// The dragged pocket icon follows the finger, offset 38 px to sit centred under it.
		if(dragAndDropIcon >= 0) {
			iconsPosX[dragAndDropIcon] = m.x - 38f * xoff;
			iconsPosY[dragAndDropIcon] = m.y - 38f * yoff;
		}
        
		
		// The panel background's alpha follows how far the panel is open, and tray icons get their
		// item colour halved (0.5 is neutral for a GUITexture).
		Color statusColor = new Color(0.5f, 0.5f, 0.5f, (uiYPos / uiOpenStopPos) * 0.5f);
		statusImage.color = statusColor;
		for(i = 0; i < totalIcons; i++) {
			if(uiIcons[i] == null) {
				continue;
			}
			if(uiIconsGridPos[i] >= 30) {
				Color uiColor = pbs.townFeatureUI.getIconColor(uiIconColor[i]);
				uiIcons[i].color = uiColor * 0.5f;
			}
		}
		puiYPos = uiYPos;
		// Dragging a pocket item out of the panel closes the panel, unless selling, donating or
		// dragging clothes.
		if(dragAndDropIcon >= 0) {
			if(!storageOpen) {
                if(iconsPosY[dragAndDropIcon] > (uiYPos + actualUIHeight) || iconsPosX[dragAndDropIcon] < (xs - 38f * xoff) || iconsPosX[dragAndDropIcon] > (xs + uiWidth)) {
                    if(!isSellOn() && !donateOpen && uiIconID[dragAndDropIcon] != (int)UIObjectID.FEMALECLOTHES && uiIconID[dragAndDropIcon] != (int)UIObjectID.MALECLOTHES) {
                        closeTheUI();
                    }
                }
            }
		}        
        // Release: clears the pending press and drag flags, plays the deselect sound if a pickup
        // sound was played, and keeps UIOpen only while an open animation is running.
        if( (Input.GetMouseButtonUp(0))) {
            mouseDown = false;
            m = pbs.mousePos;
			
			dragAndDropIconPending = -1;
            if(iconPickupSoundPlayed) {
                iconPickupSoundPlayed = false;
                pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_DESELECT);
            }
			startDrag = false;
			dragUI = false;
			if(!openUI) {
				UIOpen = false;
			}
            
			// Drop resolution. With storage closed, a pocket item released outside the panel area
			// is handed over, sold, donated, released, dropped or refused. With storage open, the
			// storage grid is tested. If the item was not dropped outside, the pocket grid is
			// tested afterwards.
			if(dragAndDropIcon >= 0 || dragAndDropStorageIcon >= 0) {
				int z = 0;
                bool droppedOutside = false;
				Debug.Log("Dragging and dropping outside of UI");
				if(!storageOpen) { 
					if(iconsPosY[dragAndDropIcon] > (uiYPos + actualUIHeight) || iconsPosX[dragAndDropIcon] < (xs - 38f * xoff) || 
							iconsPosX[dragAndDropIcon] > (xs + uiWidth)) {
						
						if(pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.ROOM) {
							closeTheUI();
						}
                        // A successful hand-over to an NPC returns here, before the drag fields
                        // are reset.
                        if(pbs.objectHandOver) {
                            if(pbs.testDropOnNPCTarget()) {
                                pbs.objectHandOverDropped = true;
                                return;
                            } else {
                                pbs.objectHandOverMissed = true;
                            }
                        }
                        
                        // The sell panel takes any item. With donating open, only plants (2), bugs
                        // (7) and minerals (8) pass; anything else shows the donate-only notice
                        // for 3 s.
                        if(pbs.storeInteractionControl.sellOpen) {
                            
                            pbs.storeInteractionControl.attemptToSellItem(
								dragAndDropIcon, uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon], uiIconColor[dragAndDropIcon], uiIconUsed[dragAndDropIcon]);
                        
						} else if(donateOpen && uiIconID[dragAndDropIcon] != 7 && uiIconID[dragAndDropIcon] != 2 && uiIconID[dragAndDropIcon] != 8) {
                            donateOnlyTime = Time.time + 3f;
						} else if(uiIconID[dragAndDropIcon] == (int)UIObjectID.BUG) {
                            // Bugs go onto the donate panel when it is open, or show the
                            // already-donated notice for 2 s. They cannot be released indoors, and
                            // are otherwise released into the world, consuming one only if the
                            // release succeeds.
                            if(donateOpen) {
                                alreadyDonatedItemID = uiIconID[dragAndDropIcon];
                                if(!bugCollection.bugAlreadyDonated(uiIconTypeID[dragAndDropIcon])) {

                                    donatedItemID = uiIconID[dragAndDropIcon];
                                    donatedItemType = uiIconTypeID[dragAndDropIcon];
                                    donatedItemPos = dragAndDropIcon;
                                    donatedItem.texture = getIconTexture((UIObjectID)donatedItemID, donatedItemType);
                                } else {
                                    alreadyDonatedTextTime = Time.time + 2f;
                                }
                            } else if(pbs.isInside) {
                                showMessage("You can't release this bug here!", 4.0f, false);
							} else {
                                if(aic.releaseInsectFromPlayerPocket((AllInsectControl.InsectType)uiIconTypeID[dragAndDropIcon])) {
                                    consumeTool(dragAndDropIcon);
                                }
                            }
						} else if(uiIconID[dragAndDropIcon] == 2) {
                            
                            // Plant types 23 and up only show the donate-only notice.
                            if(uiIconTypeID[dragAndDropIcon] >= 23) {
                                donateOnlyTime = Time.time + 3f;
                            } else if(uiIconTypeID[dragAndDropIcon] == 29) {
                                showMessage("You can't drop this!", 4.0f, false);
                            } else if(donateOpen) {
                                alreadyDonatedItemID = uiIconID[dragAndDropIcon];
                                if(!bugCollection.plantAlreadyDonated(uiIconTypeID[dragAndDropIcon])) {
                                    donatedItemID = uiIconID[dragAndDropIcon];
                                    donatedItemType = uiIconTypeID[dragAndDropIcon];
                                    donatedItemPos = dragAndDropIcon;
                                    donatedItem.texture = getIconTexture((UIObjectID)donatedItemID, donatedItemType);
                                } else {
                                    alreadyDonatedTextTime = Time.time + 2f;
                                }
                            } else if(pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY) {
                                showMessage("You can't drop this here!", 4.0f, false);
                            } else {
							    if(pbs.dropObject(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon],uiIconColor[dragAndDropIcon],
									    			uiIconUsed[dragAndDropIcon],uiIconCount[dragAndDropIcon], false)) {
                                    consumeTool(dragAndDropIcon);
							    }
                            }
                            
						} else if(uiIconID[dragAndDropIcon] == (int)UIObjectID.VEGSEEDPACKS) {
                            // Seed packs are dropped as a whole stack, so the slot is cleared
                            // without counting down.
                            if(pbs.dropObject(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon],uiIconColor[dragAndDropIcon],
                                                uiIconUsed[dragAndDropIcon],uiIconCount[dragAndDropIcon], false)) {
                                consumeToolNoCountTest(dragAndDropIcon);
                            }
						} else if(uiIconID[dragAndDropIcon] == (int)UIObjectID.MINERAL) {
                            // Minerals follow the same donate, museum-lobby and drop rules as
                            // plants.
                            if(donateOpen) {
                                alreadyDonatedItemID = uiIconID[dragAndDropIcon];
                                if(!bugCollection.mineralAlreadyDonated(uiIconTypeID[dragAndDropIcon])) {
                                    donatedItemID = uiIconID[dragAndDropIcon];
                                    donatedItemType = uiIconTypeID[dragAndDropIcon];
                                    donatedItemPos = dragAndDropIcon;
                                    donatedItem.texture = getIconTexture((UIObjectID)donatedItemID, donatedItemType);
                                } else {
                                    alreadyDonatedTextTime = Time.time + 2f;
                                }
                            } else if(pbs.isInside && pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY) {
                                showMessage("You can't drop this here!", 4.0f, false);
                            } else {
							    if(pbs.dropObject(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon],uiIconColor[dragAndDropIcon],
									    			uiIconUsed[dragAndDropIcon],uiIconCount[dragAndDropIcon], false)) {
                                    consumeTool(dragAndDropIcon);
							    }
                            }
						} else if(uiIconID[dragAndDropIcon] == 0 && uiIconTypeID[dragAndDropIcon] >= 6 && uiIconTypeID[dragAndDropIcon] <= 8 && pbs.playerHasMachete) {
						} else if(uiIconID[dragAndDropIcon] == 0 && uiIconTypeID[dragAndDropIcon] >= 0 && uiIconTypeID[dragAndDropIcon] <= 2 && pbs.playerHasNet) {
						} else if(uiIconID[dragAndDropIcon] == 0 && uiIconTypeID[dragAndDropIcon] >= 9 && uiIconTypeID[dragAndDropIcon] <= 11 && pbs.playerHasPickaxe) {
						} else if(uiIconID[dragAndDropIcon] == 0 && uiIconTypeID[dragAndDropIcon] >= 3 && uiIconTypeID[dragAndDropIcon] <= 5 && pbs.playerHasShovel) {
						} else if(uiIconID[dragAndDropIcon] == 0 && uiIconTypeID[dragAndDropIcon] >= 15 && uiIconTypeID[dragAndDropIcon] <= 17 && pbs.playerHasAxe) {
						} else if(uiIconID[dragAndDropIcon] == 0 && uiIconTypeID[dragAndDropIcon] >= 12 && uiIconTypeID[dragAndDropIcon] <= 14 && pbs.playerHasWateringCan) {
                        } else if(uiIconID[dragAndDropIcon] == (int)UIObjectID.DEED || 
                                    uiIconID[dragAndDropIcon] == (int)UIObjectID.QUEST_OBJECTS || 
                                    uiIconIsFedex[dragAndDropIcon] > 0) {
                            // Deeds, quest objects and delivery items cannot be dropped. Tools of
                            // a family that pbs already reports as held fall into the empty
                            // branches above and stay in the pockets.
                            showMessage("You can't drop this!", 4.0f, false);
						} else if(dragAndDropIcon >= 0) {
                            // A glasses case is dropped without being removed from the pockets;
                            // any other item is removed only if pbs.dropObject succeeds.
                            if(uiIconID[dragAndDropIcon] == (int)UIObjectID.GLASSES_CASE) {
                                pbs.dropObject(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon],uiIconColor[dragAndDropIcon],
                                                uiIconUsed[dragAndDropIcon],uiIconCount[dragAndDropIcon], false);
                            } else {
							    if(pbs.dropObject(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon],uiIconColor[dragAndDropIcon],
									    			uiIconUsed[dragAndDropIcon],uiIconCount[dragAndDropIcon], false)) {
                                    consumeTool(dragAndDropIcon);
                                }
                            }
                        }
                        // Marks the release as handled outside, so the pocket grid is not tested.
                        droppedOutside = true;
					}
				}
				if(storageOpen) {
                    // Storage drop. A position left of the grid (-1) flags a dragged storage item
                    // to go back to its own slot further below.
                    int st = getStoragePos();
					if(st == -1) {
						isdnd = true;
					} else if(st >= 0 && st < 250) {
                        if(dragAndDropStorageIcon >= 0) {
                            
                            // A storage item dropped on an occupied storage cell swaps with it.
                            // The count comes from the drag copy because the source slot's count
                            // was zeroed when the drag started.
                            if(uiStorageIcons[st] != null) {
                                
                                int idid = uiStorageIconID[st];
                                int itid = uiStorageIconTypeID[st];
                                int ict = uiStorageIconCount[st];
                                int icol = uiStorageIconColor[st];
                                int iused = uiStorageIconUsed[st];

                                uiStorageIcons[st] = getToolTexture(uiStorageIconID[dragAndDropStorageIcon], uiStorageIconTypeID[dragAndDropStorageIcon]);
                                uiStorageIconID[st] = uiStorageIconID[dragAndDropStorageIcon];
                                uiStorageIconTypeID[st] = uiStorageIconTypeID[dragAndDropStorageIcon];
                                uiStorageIconCount[st] = dragAndDropStorageIconCount;
                                uiStorageIconColor[st] = uiStorageIconColor[dragAndDropStorageIcon];
                                uiStorageIconUsed[st] = uiStorageIconUsed[dragAndDropStorageIcon];
                                
                                uiStorageIcons[dragAndDropStorageIcon] = getToolTexture(idid, itid);
                                uiStorageIconID[dragAndDropStorageIcon] = idid;
                                uiStorageIconTypeID[dragAndDropStorageIcon] = itid;
                                uiStorageIconCount[dragAndDropStorageIcon] = ict;
                                uiStorageIconColor[dragAndDropStorageIcon] = icol;
                                uiStorageIconUsed[dragAndDropStorageIcon] = iused;

							} else {
                                
								
								// A storage item dropped on an empty cell moves there; the source
								// keeps only its ID with no texture, so it reads as empty.
								Debug.Log("TEST DROP "+ dragAndDropStorageIconCount);
								
								uiStorageIcons[st] = getToolTexture(uiStorageIconID[dragAndDropStorageIcon], uiStorageIconTypeID[dragAndDropStorageIcon]);
                                uiStorageIconID[st] = uiStorageIconID[dragAndDropStorageIcon];
                                uiStorageIconTypeID[st] = uiStorageIconTypeID[dragAndDropStorageIcon];
                                uiStorageIconCount[st] = dragAndDropStorageIconCount;
                                uiStorageIconColor[st] = uiStorageIconColor[dragAndDropStorageIcon];
                                uiStorageIconUsed[st] = uiStorageIconUsed[dragAndDropStorageIcon];
                            
                            }
                            
                        } else if(uiIconID[dragAndDropIcon] == (int)UIObjectID.QUEST_OBJECTS) {
                            // Quest and delivery items never go into storage.
                            showMessage("You cannot store this!", 2.0f, false);
                        } else if(uiIconIsFedex[dragAndDropIcon] > 0) {
                            showMessage("You cannot store this!", 2.0f, false);
						} else if(uiStorageIcons[st] != null) {
                            // A pocket item dropped on occupied storage swaps data with the cell,
                            // and the pocket slot keeps its grid position.
                            Debug.Log("Dropped into storage from main inventory..space occupied");
				    			int idid = uiStorageIconID[st];
				    			int itid = uiStorageIconTypeID[st];
				    			int ict = uiStorageIconCount[st];
					    		int icol = uiStorageIconColor[st];
				    			int iused = uiStorageIconUsed[st];
							
							uiStorageIcons[st] = getToolTexture(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon]);
							uiStorageIconID[st] = uiIconID[dragAndDropIcon];
							uiStorageIconTypeID[st] = uiIconTypeID[dragAndDropIcon];
							uiStorageIconCount[st] = uiIconCount[dragAndDropIcon];
							uiStorageIconColor[st] = uiIconColor[dragAndDropIcon];
							uiStorageIconUsed[st] = uiIconUsed[dragAndDropIcon];
							
							uiIcons[dragAndDropIcon].texture = getToolTexture(idid, itid);
							uiIconID[dragAndDropIcon] = idid;
							uiIconTypeID[dragAndDropIcon] = itid;
							uiIconCount[dragAndDropIcon] = ict;
							uiIconColor[dragAndDropIcon] = icol;
							uiIconUsed[dragAndDropIcon] = iused;
						} else {
						    // A pocket item dropped on empty storage is copied and removed from
						    // the pockets: the whole stack for seed packs, one count otherwise.
						    Debug.Log("Dropped into storage from main inventory..");
							uiStorageIcons[st] = getToolTexture(uiIconID[dragAndDropIcon], uiIconTypeID[dragAndDropIcon]);
							uiStorageIconID[st] = uiIconID[dragAndDropIcon];
							uiStorageIconTypeID[st] = uiIconTypeID[dragAndDropIcon];
							uiStorageIconColor[st] = uiIconColor[dragAndDropIcon];
							uiStorageIconUsed[st] = uiIconUsed[dragAndDropIcon];
							uiStorageIconCount[st] = uiIconCount[dragAndDropIcon];
							
							if(uiIconID[dragAndDropIcon] == (int)UIObjectID.VEGSEEDPACKS) {
								consumeToolNoCountTest(dragAndDropIcon);
							} else {
								consumeTool(dragAndDropIcon);
							}
						}
					}
				}
                // Pocket grid drop. With the panel closed only the six tray cells are tested (z =
                // 30); tray cells are hit at a fixed height and panel cells relative to
                // uiGridStartY.
                if(!droppedOutside) {
				    if(uiYPos < 10) {
					    z = MAXICONS - 6;
				    }
				    for(x = z; x < MAXICONS; x++) {
                        float gy;
                        if(x >= 30) {
                            gy = gridysize;
                        } else {
                            gy = uiGridStartY - uiGridYPos[x] + gridysize;
                        }
					    if(getTouchArea(uiGridStartX + uiGridXPos[x], gy, gridxsize, gridysize)) {
						    // A storage item dropped on the pocket grid swaps with the icon in
						    // that cell (quest objects refused), or fills the first free slot with
						    // a new icon at that cell.
						    if(dragAndDropStorageIcon >= 0) {
                                for(i = 0; i < totalIcons; i++) {
                                    if(uiIconsGridPos[i] == x) {
                                        break;
                                    }
                                }
                                if(i < totalIcons) {
								
								    if(uiIconID[i] == (int)UIObjectID.QUEST_OBJECTS) {
									    showMessage("You cannot swap this!", 2.0f, false);
									    break;
								    }
								
                                    pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SWAP);
                                    Debug.Log("space is occupied d & d storage" + i);
			    				    int idid = uiIconID[i];
			    				    int itid = uiIconTypeID[i];
			    				    int ict = uiIconCount[i];
				    			    int icol = uiIconColor[i];
			    				    int iused = uiIconUsed[i];
                                    uiIconID[i] = uiStorageIconID[dragAndDropStorageIcon];
                                    uiIconTypeID[i] = uiStorageIconTypeID[dragAndDropStorageIcon];
                                    uiIconCount[i] = dragAndDropStorageIconCount;
                                    uiIcons[i].texture = getToolTexture(uiIconID[i], uiIconTypeID[i]);
								    // Tools show the texture for their wear count.
								    if(uiIconID[i] == 0) {
									    uiIcons[i].texture = getToolUsedTexture(uiIconTypeID[i], uiStorageIconUsed[dragAndDropStorageIcon]);
								    }
				    			    uiIconColor[i] = uiStorageIconColor[dragAndDropStorageIcon];
			    				    uiIconUsed[i] = uiStorageIconUsed[dragAndDropStorageIcon];
                                
                                    uiStorageIconID[dragAndDropStorageIcon] = idid;
                                    uiStorageIconTypeID[dragAndDropStorageIcon] = itid;
                                    uiStorageIconCount[dragAndDropStorageIcon] = ict;
                                    uiStorageIcons[dragAndDropStorageIcon] = getToolTexture(idid, itid);
                                    uiStorageIconColor[dragAndDropStorageIcon] = icol;
                                    uiStorageIconUsed[dragAndDropStorageIcon] = iused;
                                
                                    dragAndDropStorageIconID = idid;
                                    dragAndDropStorageIconType = itid;
                                    dragAndDropStorageIconCount = ict;
                                    dragAndDropStorageIconUsed = iused;
                                } else {
                                    for(i = 0; i < totalIcons; i++) {
                                        if(uiIcons[i] == null) {
                                            break;
                                        }
                                    }
                                    uiIconID[i] = uiStorageIconID[dragAndDropStorageIcon];
                                    uiIconTypeID[i] = uiStorageIconTypeID[dragAndDropStorageIcon];
                                    uiIconCount[i] = dragAndDropStorageIconCount;
                                    uiIconUsed[i] = dragAndDropStorageIconUsed;
                                    uiIcons[i] = Instantiate(uiIconBase) as GUITexture;
                                    uiIcons[i].texture = getToolTexture(uiIconID[i], uiIconTypeID[i]);
								    if(uiIconID[i] == 0) {
									    uiIcons[i].texture = getToolUsedTexture(uiIconTypeID[i], uiIconUsed[i]);
								    }
                                    uiIconColor[i] = uiStorageIconColor[dragAndDropStorageIcon];
                                    uiIcons[i].enabled = true;
                                    uiIconsGridPos[i] = x;
                                    isdnd = false;
                                }
						    } else {
                                // Pocket to pocket: the icon already in the target cell takes the
                                // dragged icon's old cell. If a storage slot was recorded on
                                // press, the icon found there is copied into that storage slot and
                                // one count is consumed; otherwise the dragged icon takes the
                                // target cell.
                                int gpc = uiIconsGridPos[dragAndDropIcon];
                                for(i = 0; i < MAXICONS; i++) {
                                    if(uiIconsGridPos[i] == x) {
                                        uiIconsGridPos[i] = gpc;
                                        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SWAP);
                                        break;
                                    }
                                }
                                if(iconSource >= 0) {
                                    uiStorageIcons[iconSource] = getToolTexture(uiIconID[i], uiIconTypeID[i]);
                                    uiStorageIconID[iconSource] = uiIconID[i];
                                    uiStorageIconTypeID[iconSource] = uiIconTypeID[i];
                                    uiStorageIconCount[iconSource] = uiIconCount[i];
                                    uiStorageIconColor[iconSource] = uiIconColor[i];
                                    uiStorageIconUsed[iconSource] = uiIconUsed[i];
                                    consumeTool(i);
                                    Debug.Log("consume Tool Pre " + i);
                                } else {
							        uiIconsGridPos[dragAndDropIcon] = x;
                                }
						    }
						    break;
					    }
				    }
                }
                // A storage item released off the grid goes back to its own slot from the drag
                // copy.
                if(isdnd && dragAndDropStorageIcon >= 0) {
                    Debug.Log("Move storage to storage");
                    uiStorageIconID[dragAndDropStorageIcon] = dragAndDropStorageIconID;
                    uiStorageIconTypeID[dragAndDropStorageIcon] = dragAndDropStorageIconType;
                    uiStorageIconColor[dragAndDropStorageIcon] = dragAndDropStorageIconColor;
                    uiStorageIconUsed[dragAndDropStorageIcon] = dragAndDropStorageIconUsed;
                    uiStorageIconCount[dragAndDropStorageIcon] = dragAndDropStorageIconCount;
                    uiStorageIcons[dragAndDropStorageIcon] = getToolTexture(uiStorageIconID[dragAndDropStorageIcon], uiStorageIconTypeID[dragAndDropStorageIcon]);
                    isdnd = false;
                }
				dragAndDropIcon = -1;
				dragAndDropStorageIcon = -1;
				
			} else if(uiSlideOff > -10) {
                // Plain tap on a grid cell. The press must have started inside the HUD, and with
                // the panel closed only tray cells are checked.
                int k = 0;
                if(uiYPos < 10f) {
                    k = 30;
                }
                
                if(startDragPoint.y < UIHeight + uiYPos && startDragPoint.x < getUIWidth() && dragAndDropIcon < 0) {
                    for(i = k; i < MAXICONS; i++) {
                        float gy;
                        if(i >= 30) {
                            gy = gridysize + 8f;
                        } else {
                            gy = uiGridStartY - uiGridYPos[i] + gridysize;
                        }
					    if(getTouchArea(uiGridStartX + uiGridXPos[i], gy, gridxsize, gridysize)) {
                            for(x = 0; x < MAXICONS; x++) {
                                if(i == uiIconsGridPos[x] && uiIcons[x].enabled) {
                                    
                                    // Deselects every other slot, switching off any tool it held.
                                    int id;
                                    for(id = 0; id < MAXICONS; id++) {
                                        if(uiIconEnabled[id] > 0 && id != x) {
                                            if(uiIconID[id] == (int)UIObjectID.TOOL) {
                                                pbs.enableTool((UIObjectID)uiIconID[id], uiIconTypeID[id], false);
                                            }
                                            uiIconEnabled[id] = 0;
                                        }
                                    }
                                    iconSelected = x;
                                    
                                    // Room items, clothes and fruit and veg are recorded in
                                    // iconSelected but never enabled by a tap. Bugs and minerals
                                    // are the same unless a hand-over is in progress, and from
                                    // hand-over phase 2 on nothing is enabled.
                                    if((uiIconID[x] == (int)UIObjectID.FURNITURE && pbs.handOverPhase == 0)||
                                        uiIconID[x] == (int)UIObjectID.WALLPAPER ||
                                            uiIconID[x] == (int)UIObjectID.FLOORING ||
                                                uiIconID[x] == (int)UIObjectID.PAINTING ||
                                                    uiIconID[x] == (int)UIObjectID.MISCROOM ||
                                                        uiIconID[x] == (int)UIObjectID.FEMALECLOTHES ||
                                                            uiIconID[x] == (int)UIObjectID.MALECLOTHES) 
                                    {
                                        break;
                                    } else if(uiIconID[x] == (int)UIObjectID.BUG || uiIconID[x] == (int)UIObjectID.MINERAL) {
                                        if(pbs.handOverPhase == 0) {
                                            break;
                                        }
                                    } else if(uiIconID[x] == (int)UIObjectID.FRUITANDVEG) {
                                        break;
                                    }
                                    
                                    
                                    if(pbs.handOverPhase >= 2) {
                                        break;
                                        
                                    }
                                    if(pbs.objectHandOver) {
                                        handOverObjectTapped = x;
                                        Debug.Log("icon tapped = " + x);
                                    }
                                    // Toggle: a selected slot is deselected and its tool switched
                                    // off. Otherwise pbs.enableTool decides, and quest objects are
                                    // marked selected only for type 3.
                                    if(uiIconEnabled[x] > 0) {
                                        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_DESELECT);
                                        uiIconEnabled[x] = 0;
                                        pbs.enableTool((UIObjectID)uiIconID[x], uiIconTypeID[x], false);
                                    } else {
                                        uiIconEnabled[x] = 0;
                                        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);

                                        if(pbs.enableTool((UIObjectID)uiIconID[x], uiIconTypeID[x], true)) {
                                            Debug.Log("icon enabled = " + x);

                                            if(uiIconID[x] != (int)UIObjectID.QUEST_OBJECTS || uiIconTypeID[x] == 3) {
                                                uiIconEnabled[x] = 1;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                            break;
					    }
				    }
                }
            }
		}
        
        // Momentum scroll after release: each call moves by the momentum and keeps 95% of it, so a
        // momentum of 20 px travels about 400 px in total before stopping.
        if(!mouseDown) {
            storageIconsXPos = storageIconsXPos - storageXPosMomentum;
            if(storageIconsXPos < 0) {
                storageIconsXPos = 0;
            }
            if(storageIconsXPos > (75f * xoff * 45)) {
                storageIconsXPos = (75f * xoff * 45);
            }
            
            storageXPosMomentum *= 0.95f;
		}

        
        // hudIsActive stays true for 0.5 s after the last release that follows setHudActive.
        if(!mouseDown && hudIsActive) {
            if(hudActiveTime == 1f) {
                hudActiveTime = Time.time + 0.5f;
            } else if(Time.time > hudActiveTime) {
                hudIsActive = false;
            }
        }
    }
	/// <summary>
	/// Marks the HUD as handling input; hudActiveTime sets how long that lasts.
	/// </summary>
	public void setHudActive() {
        hudIsActive = true;
        hudActiveTime = 1f;
	}
    /// <summary>
    /// Maps the pointer to a storage slot, or -1 when it is left of the storage area (xs +
    /// 490*xoff). The column is the scrolled X over 75*xoff, and the row counts up from 90*yoff in
    /// steps of uiYGap*0.965; the slot is column + (4 - row) * 50. Example with xoff = yoff = 1 and
    /// scroll 0: 160 px right of the edge and 80 px above the base gives slot 152. Results can
    /// exceed 249, so callers range-check.
    /// </summary>
    int getStoragePos() {
        float sx = xs + (490 * xoff);
        float sy = 90f * yoff;
        Vector3 storePos = pbs.mousePos;
        
        if(storePos.x < sx) {
            return -1;
        }
        
		
		int xo = 0;
        int currentGridX = -1;
        int currentGridY = -1;
		
        storePos.x += storageIconsXPos;
        if(storePos.x > sx && storePos.y > sy) {
            currentGridX = xo + (int)(((storePos.x - sx) / (75f * xoff)));
            if(storePos.y > sy) {
                currentGridY = (int)((storePos.y - sy) / (uiYGap * 0.965f));
            }
            return currentGridX + (4-currentGridY) * 50;
        }
        Debug.Log("storage returns -1");
        return -1;
    }

    /// <summary>
    /// Places and updates the donate panel's texts and item image, and handles the donate tap. The
    /// panel's X follows donatePanelXScroll, so it slides in from the right.
    /// </summary>
    void drawDonatePanel() {
		float isx = 128 * xoff;
		float isy = 128 * yoff;
            
		donatePanelX = xs + (544 * xoff) + donatePanelXScroll;
		donatePanelY = 24f * yoff;
		donatePanelWidth = 512 * xoff * 0.65f;
		donatePanelHeight = 745 * yoff * 0.65f;
        if(donateOpen) {
            if(donatedItemID == -1) {
                donateText.text = "Drag Item\nTo Donate\nHERE";
                donateText.pixelOffset = new Vector2(donatePanelX + donatePanelWidth/2, donatePanelY + 380 * yoff);
                donateText.gameObject.SetActive(true);
			} else {
                donateText.gameObject.SetActive(false);
			}
            
            // Notices: donate-only while donateOnlyTime runs, already-donated while
            // alreadyDonatedTextTime runs; the label is hidden once both have passed.
            if(donateOnlyTime > Time.time) {
                donateOnlyText.text = "You can only\ndonate Bugs, Rare\nPlants or Minerals";
                donateOnlyText.pixelOffset = new Vector2(donatePanelX + donatePanelWidth/2, donatePanelY + 170 * yoff);
                donateOnlyText.gameObject.SetActive(true);
			}
            if(alreadyDonatedTextTime > Time.time) {
                if(alreadyDonatedItemID == (int)UIObjectID.BUG) {
                    donateOnlyText.text = "The museum\nalready has\nthis bug!";
                } else if(alreadyDonatedItemID == (int)UIObjectID.PLANT) {
                    donateOnlyText.text = "The museum\nalready has\nthis plant!";
                } else {
                    donateOnlyText.text = "The museum\nalready has\nthis mineral!";
                }
                donateOnlyText.pixelOffset = new Vector2(donatePanelX + donatePanelWidth/2, donatePanelY + 170 * yoff);
                donateOnlyText.gameObject.SetActive(true);
            }
            if(alreadyDonatedTextTime < Time.time && donateOnlyTime < Time.time) {
                donateOnlyText.gameObject.SetActive(false);
            }
            
			// Confirming: a tap on the area over the item image donates it by category, counts it
			// in the current portrait's stats, consumes it from its pocket slot, closes the panel
			// and makes the curator celebrate.
			if(donatedItemID >= 0 && alreadyDonatedTextTime < Time.time) {
                donatedItem.pixelInset = new Rect(donatePanelX + donatePanelWidth/2 - isx/2, donatePanelY + 240 * yoff, isx, isy);
                donatedItem.gameObject.SetActive(true);
            
				if(testCentralAreaTapped2(donatePanelX + donatePanelWidth/2, donatePanelY + 200 * yoff, isx, 64)) {
                    Debug.Log("DONATE!");
					if(donatedItemID == (int)UIObjectID.BUG) {
						bugCollection.donateBug(donatedItemType);
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALBUGSDONATED] ++;
					} else if(donatedItemID == (int)UIObjectID.PLANT) {
						bugCollection.donatePlant(donatedItemType);
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALPLANTSDONATED] ++;
					} else {
						bugCollection.donateMineral(donatedItemType);
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALMINERALSDONATED] ++;
					}
                    donateActivated = false;
                    donateOpen = false;
                    consumeTool(donatedItemPos);
                    donatedItem.gameObject.SetActive(false);
                    lastDonatedItemID = donatedItemID;
					donatedItemID = -1;
                    setHudActive();
                    pbs.museumCurator.GetComponent<MuseumCurator>().celebrate();
				}
			} else {
                donatedItem.gameObject.SetActive(false);
			}
        }
    }
    /// <summary>
    /// Draws the storage grid and the image of any dragged item. While the panel is off to the
    /// right (scroll past 490*xoff), only a dragged pocket item is drawn, tinted with its colour.
    /// The pickup sound plays once per drag.
    /// </summary>
    void drawStorageIcons() {
        if(storagePanelXScroll > (490 * xoff)) {
            if(dragAndDropIcon >= 0 || (tapAndHold && dragAndDropIconPending >= 0 && dragAndDropIconPending < 128)) {
                Vector3 m = Input.mousePosition;
				Rect itr = new Rect(m.x - 48 * xoff, Screen.height - m.y - 48 * yoff, 96 * xoff, 96 * yoff);
				if(m.x < 1) {
					
				} else {
					if(dragAndDropIcon < 0) {
						if(uiIcons[dragAndDropIconPending] != null) {
							GUI.color = pbs.townFeatureUI.getIconColor(uiIconColor[dragAndDropIconPending]);
							GUI.DrawTexture(itr, uiIcons[dragAndDropIconPending].texture); 
						}
					} else {
						if(uiIcons[dragAndDropIcon] != null) {
							GUI.color = pbs.townFeatureUI.getIconColor(uiIconColor[dragAndDropIcon]);
							GUI.DrawTexture(itr, uiIcons[dragAndDropIcon].texture); 
						}
					}
					GUI.color = new Color(1, 1, 1, 1);
                    if(!iconPickupSoundPlayed) {
                        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
                        iconPickupSoundPlayed = true;
                    }
				}
            }
            return;
        }
        storagePanelX = xs + (496 * xoff) + storagePanelXScroll;
        storagePanelY = 90f * yoff;
        storagePanelWidth = 890 * xoff * 0.46f;
        storagePanelHeight = 1001 * yoff * 0.46f;
        int i;


		float ixs = storagePanelX;
        float iys = storagePanelY;
        // The group clips drawing to the visible 372*xoff-wide window.
        GUI.BeginGroup(new Rect(ixs-8 * xoff, 0, 372 * xoff, 2000));
		
        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
        Rect r2;
        GUIStyle ps = new GUIStyle();
        ps.fontSize = 14;
        ps.fontStyle = FontStyle.Bold;
        ps.normal.textColor = new Color(1, 1, 1, 1);		
        ps.alignment = TextAnchor.LowerRight;
        float xgap = 75f * xoff;
        float ygap = 74f * yoff;
        // Grid lines: the vertical lines shift by the scroll modulo the column width so they
        // appear to scroll, and the horizontal lines sit one row apart.
        for(i = 0; i < 5; i++) {
            r2 = new Rect(uiStorageGridXPos[0] - storageIconsXPos % (xgap) + xgap * i + 74 * xoff, Screen.height - uiStorageGridYPos[0] - 160 * yoff, 2, 366 * yoff);
            GUI.DrawTexture(r2, whiteLine);
            if(i > 0) {
                r2 = new Rect(uiStorageGridXPos[0] - 4 * xoff, Screen.height - uiStorageGridYPos[0] - 160 * yoff + (ygap) * i, 380 * xoff, 2);
                GUI.DrawTexture(r2, whiteLine);
            }
        }
 
        // Items are drawn at their cell minus the scroll, tools with their wear texture, with a
        // count for stacks above one.
        for(i = 0; i < 250; i++) {
			if(uiStorageIcons[i] != null) {
                Rect itr = new Rect(uiStorageGridXPos[i] - storageIconsXPos + 8 * xoff, Screen.height - uiStorageGridYPos[i] - 154 * yoff, iconxsize, iconysize);
				if(uiStorageIconID[i] == 0) {
					GUI.DrawTexture(itr, getToolUsedTexture(uiStorageIconTypeID[i], uiStorageIconUsed[i])); 
				} else {
					GUI.DrawTexture(itr, uiStorageIcons[i]); 
				}
				if(uiStorageIconCount[i] > 1) {
					GUI.Label (itr, "" + uiStorageIconCount[i], ps);
				}
            }
        }
        GUI.EndGroup();
        
        
        // Page dot: pos counts how many 372*xoff windows have been scrolled, capped at 9. Example
        // with xoff 1: scroll 0 gives 0, and scroll 3375 gives 10, shown as 9.
        int pos = (int)((storageIconsXPos + 370f) / (372f * xoff));
        if(pos > 9) {
            pos = 9;
        }
		
		if(pbs.getIsIpad()) {
			r2 = new Rect(ixs - 2 * xoff + (pos * 21.2f * xoff), iys + 534f * yoff, 14f * xoff, 14f * yoff);
		} else {
			r2 = new Rect(ixs - 2 * xoff + (pos * 21.2f * xoff), iys + 435f * yoff, 14f * xoff, 14f * yoff);
		}
        GUI.DrawTexture(r2, storagePageDot);
		// The storage drag image follows the pointer at 96 px.
		if(dragAndDropStorageIcon >= 0 || (tapAndHold && dragAndDropIconPending >= 128)) {
            Vector3 m = pbs.mousePos;
			Rect itr = new Rect(m.x - 48 * xoff, Screen.height - m.y - 48 * yoff, 96 * xoff, 96 * yoff); 
			GUI.DrawTexture(itr, uiIconStorageBase.texture); 
            if(!iconPickupSoundPlayed) {
                pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
                iconPickupSoundPlayed = true;
            }
        }
        if(dragAndDropIcon >= 0 || (tapAndHold && dragAndDropIconPending >= 0 && dragAndDropIconPending < 128)) {
            Vector3 m = Input.mousePosition;
			Rect itr = new Rect(m.x - 48 * xoff, Screen.height - m.y - 48 * yoff, 96 * xoff, 96 * yoff);
			if(dragAndDropIcon < 0) {
				GUI.DrawTexture(itr, uiIcons[dragAndDropIconPending].texture); 
			} else {
				GUI.DrawTexture(itr, uiIcons[dragAndDropIcon].texture); 
			}
            if(!iconPickupSoundPlayed) {
                pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
                iconPickupSoundPlayed = true;
            }
        }
    }
    /// <summary>
    /// True when pbs.mousePos is inside the box with left edge x and top edge y, reaching down by h
    /// (y grows upward). A hit calls pbs.resetMouse, so later tests see the press as used;
    /// getTouchAreaNoReset skips that step.
    /// </summary>
    public bool getTouchArea(float x, float y, float w, float h) {
        Vector3 m = pbs.mousePos;
		if(m.x >= x && m.x <= x+w && m.y < y && m.y > y-h) {
			pbs.resetMouse();
			return true;
		}
		return false;
    }
    public bool getTouchAreaNoReset(float x, float y, float w, float h) {
        Vector3 m = pbs.mousePos;
		if(m.x >= x && m.x <= x+w && m.y < y && m.y > y-h) {
			return true;
		}
		return false;
    }
    
	/// <summary>
	/// Removes one item, or the whole stack when all is true, from the first slot matching the
	/// category and type; while selling, only unworn tools (wear 0) match. A slot that reaches zero
	/// is cleared and its icon destroyed.
	/// </summary>
	public void consumeTool(UIObjectID id, int type, bool all) {
		int i;
        if(isSellOn()) {
            for(i = 0; i < totalIcons; i++) {
                if(uiIconID[i] == (int)id && uiIconTypeID[i] == type && uiIconUsed[i] == 0) {
                    break;
                }
            }
        } else {
            for(i = 0; i < totalIcons; i++) {
                if(uiIconID[i] == (int)id && uiIconTypeID[i] == type) {
                    break;
                }
            }
        }
        
		if(all) {
			uiIconCount[i] = 0;
		} else {
			uiIconCount[i]--;
		}
		if(uiIconCount[i] <= 0) {
            uiIconID[i] = -1;
            uiIconEnabled[i] = 0;
            uiIconsGridPos[i] = -1;
            uiIconIsFedex[i] = 0;
            Destroy(uiIcons[i]);
            uiIcons[i] = null;
		}
		
	}
    /// <summary>
    /// Removes one count from slot i, clearing the slot and destroying its icon at zero.
    /// </summary>
    public void consumeTool(int i) {
        
		uiIconCount[i]--;
		if(uiIconCount[i] <= 0) {
            uiIconID[i] = -1;
            uiIconEnabled[i] = 0;
            uiIconsGridPos[i] = -1;
            uiIconIsFedex[i] = 0;
            Destroy(uiIcons[i]);
            uiIcons[i] = null;
		}
	}
    /// <summary>
    /// Clears slot i whatever its count; used for whole-stack moves.
    /// </summary>
    public void consumeToolNoCountTest(int i) {
        
        uiIconID[i] = -1;
        uiIconEnabled[i] = 0;
        uiIconsGridPos[i] = -1;
        uiIconIsFedex[i] = 0;
        Destroy(uiIcons[i]);
        uiIcons[i] = null;
    }

    
    /// <summary>
    /// Picks one of three textures by wear: toolTextures when unused, toolTextures2 from the first
    /// use, and toolTextures3 from a per-type threshold (PICKAXE1 and AXE1 5, MACHETE1 and SHOVEL1
    /// 10, AXE2 15, PICKAXE2 20, SHOVEL2 25, MACHETE2 40). Other types always use the unworn
    /// texture. The thresholds match useTool.
    /// </summary>
    public Texture getToolUsedTexture(int type, int used) {
        switch(type) {
            case (int)UIToolID.PICKAXE1:
            case (int)UIToolID.AXE1:
                if(used >= 5) {
                    return toolTextures3[type];
                } else if(used >= 1) {
                    return toolTextures2[type];
                } else {
                    return toolTextures[type];
                }
            case (int)UIToolID.MACHETE1:
                if(used >= 10) {
                    return toolTextures3[type];
                } else if(used >= 1) {
                    return toolTextures2[type];
                } else {
                    return toolTextures[type];
                }
            case (int)UIToolID.MACHETE2:
                if(used >= 40) {
                    return toolTextures3[type];
                } else if(used >= 1) {
                    return toolTextures2[type];
                } else {
                    return toolTextures[type];
                }

            case (int)UIToolID.PICKAXE2:
                if(used >= 20) {
                    return toolTextures3[type];
                } else if(used >= 1) {
                    return toolTextures2[type];
                } else {
                    return toolTextures[type];
                }


			
            case (int)UIToolID.AXE2:
                if(used >= 15) {
                    return toolTextures3[type];
                } else if(used >= 1) {
                    return toolTextures2[type];
                } else {
                    return toolTextures[type];
                }


            case (int)UIToolID.SHOVEL1:
                if(used >= 10) {
                    return toolTextures3[type];
                } else if(used >= 1) {
                    return toolTextures2[type];
                } else {
                    return toolTextures[type];
                }
            case (int)UIToolID.SHOVEL2:
                if(used >= 25) {
                    return toolTextures3[type];
                } else if(used >= 1) {
                    return toolTextures2[type];
                } else {
                    return toolTextures[type];
                }

            
            default:
		        return toolTextures[type];
        }
		
	}
    /// <summary>
    /// Records wear and updates the icon. With i = -1 it finds the selected tool and adds one use;
    /// with a slot index it only refreshes, as after restoring or collecting. Passing a threshold
    /// swaps in the worn textures, and reaching the break count calls pbs.breakTool, adds to the
    /// portrait stats and, for most types, tells the tutorial. Example for SHOVEL1: worn at 1 use,
    /// very worn at 10, broken at 20.
    /// </summary>
    public void useTool(int i) {
		if(i == -1) {
			for(i = 0; i < totalIcons; i++) {
				if(uiIconID[i] == (int)UIObjectID.TOOL && uiIconEnabled[i] > 0) {
					break;
				}
			}
            if(i >= totalIcons) {
                return;
            } else {
                uiIconUsed[i]++;
            }
		}
        
        if(uiIconID[i] != (int)UIObjectID.TOOL) {
            return;
        }
        
        switch(uiIconTypeID[i]) {
            case (int)UIToolID.PICKAXE1:
            case (int)UIToolID.AXE1:
                
                if(uiIconUsed[i] >= 1) {
                    uiIcons[i].texture = toolTextures2[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 5) {
                    uiIcons[i].texture = toolTextures3[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 10) {
                    pbs.breakTool();
				    if(uiIconTypeID[i] == (int)UIToolID.AXE1) {
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALAXESUSED] ++;
				    }
				    if(uiIconTypeID[i] == (int)UIToolID.PICKAXE1) {
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALPICKAXESUSED] += 1;
				    }
                    pbs.tutorialControl.brokenTool(uiIconTypeID[i]);
                }
                break;

			
			
            case (int)UIToolID.MACHETE1:
                if(uiIconUsed[i] >= 1) {
                    uiIcons[i].texture = toolTextures2[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 10) {
                    uiIcons[i].texture = toolTextures3[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 20) {
                    pbs.breakTool();
				    if(uiIconTypeID[i] == (int)UIToolID.MACHETE1) {
                        pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALMACHETESUSED] ++;
				    }
                    pbs.tutorialControl.brokenTool(uiIconTypeID[i]);
                }
                break;
            case (int)UIToolID.MACHETE2:
                if(uiIconUsed[i] >= 1) {
                    uiIcons[i].texture = toolTextures2[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 40) {
                    uiIcons[i].texture = toolTextures3[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 80) {
                    pbs.breakTool();
                    pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALMACHETESUSED] ++;
                    pbs.tutorialControl.brokenTool(uiIconTypeID[i]);
                }
                break;

			
			
            case (int)UIToolID.PICKAXE2:
                if(uiIconUsed[i] >= 1) {
                    uiIcons[i].texture = toolTextures2[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 20) {
                    uiIcons[i].texture = toolTextures3[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 30) {
                    pbs.breakTool();
                    pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALPICKAXESUSED] += 1;
                }
                break;

			
			
            case (int)UIToolID.AXE2:
                if(uiIconUsed[i] >= 1) {
                    uiIcons[i].texture = toolTextures2[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 15) {
                    uiIcons[i].texture = toolTextures3[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 30) {
                    pbs.breakTool();
                    pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALAXESUSED]++;
                    pbs.tutorialControl.brokenTool(uiIconTypeID[i]);
                }
                break;

            
            
            case (int)UIToolID.SHOVEL1:
                if(uiIconUsed[i] >= 1) {
                    uiIcons[i].texture = toolTextures2[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 10) {
                    uiIcons[i].texture = toolTextures3[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 20) {
                    pbs.breakTool();
                    pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALSHOVELSUSED] += 1;
                    pbs.tutorialControl.brokenTool(uiIconTypeID[i]);
                }
                break;
            case (int)UIToolID.SHOVEL2:
                if(uiIconUsed[i] >= 1) {
                    uiIcons[i].texture = toolTextures2[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 25) {
                    uiIcons[i].texture = toolTextures3[uiIconTypeID[i]];
                }
                if(uiIconUsed[i] >= 50) {
                    pbs.breakTool();
                    pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALSHOVELSUSED] += 1;
                    pbs.tutorialControl.brokenTool(uiIconTypeID[i]);
                }
                break;
        }
	}
    /// <summary>
    /// Sets the selection flag of the first slot holding that category and type.
    /// </summary>
    public void setIconEnabled(UIObjectID tool, int type, int val) {
        int i;
        for(i = 0; i < MAXICONS; i++) {
            if(uiIconID[i] == (int)tool && uiIconTypeID[i] == type) {
                break;
            }
        }
		uiIconEnabled[i] = val;
	}
    /// <summary>
    /// Like setIconEnabled, but only matches a slot that is already selected.
    /// </summary>
    public void disableSelectedIcon(UIObjectID tool, int type, int val) {
        int i;
        for(i = 0; i < MAXICONS; i++) {
            if(uiIconID[i] == (int)tool && uiIconTypeID[i] == type && uiIconEnabled[i] > 0) {
                break;
            }
        }
		uiIconEnabled[i] = val;
	}
    /// <summary>
    /// Texture of the first slot holding that category and type.
    /// </summary>
    public Texture getIconTexture(UIObjectID tool, int type) {
        int i;
        for(i = 0; i < MAXICONS; i++) {
            if(uiIconID[i] == (int)tool && uiIconTypeID[i] == type) {
                break;
            }
        }
        
        return uiIcons[i].texture;
	}
    /// <summary>
    /// Slot of the selected item of that category and type, or MAXICONS (36) when none is selected.
    /// </summary>
    public int getIconSelected(UIObjectID tool, int type) {
        int i;
        for(i = 0; i < MAXICONS; i++) {
            if(uiIconID[i] == (int)tool && uiIconTypeID[i] == type && uiIconEnabled[i] > 0) {
                break;
            }
        }
        return i;
	}
    public bool hudDragAndDrop() {
        if(dragAndDropIcon >= 0) {
            return true;
        }
        return false;
    }
    public void setDragAndDropIcon(int i) {
        dragAndDropIcon = i;
    }
    
    /// <summary>
    /// Full when findSpareGridPos finds no cell. The first time, tutorial point 49 is triggered
    /// instead of the message; after that the pockets-full text shows if message is true.
    /// </summary>
    public bool isInventoryFull(bool message) {
        int i = findSpareGridPos(UIObjectID.TOOL, 0);
        if(i == -1) {
            if(!pbs.tutorialControl.getTutorialPointCompleted(49)) {
                pbs.tutorialControl.setTutorialPointOverRide(49);
            } else if(message) {
                showMessage(pbs.dialogControl.dt.getPocketsFullText(), 6.0f, false); 
            }
            return true;
        }
        return false;
    }
    
    
	/// <summary>
	/// Adds the item and stores its two data values in the slot it received, if any.
	/// </summary>
	public int addObjectToInventoryWithData(UIObjectID tool, int type, bool restoring, int col, long data1, int data2) {
        int n = addObjectToInventory(tool, type, restoring, col);
        if(n >= 0) {
            uiIconData1[n] = data1;
            uiIconData2[n] = data2;
        }
        return n;
    }
	
	
	/// <summary>
	/// Total seed packs across all stacks.
	/// </summary>
	public int findTotalSeedsInInventory() {
		int i;
        int m = 0;
        for(i = 0; i < MAXICONS; i++) {
		    if(uiIconID[i] == (int)UIObjectID.VEGSEEDPACKS) {
		    	m += uiIconCount[i];
			}
        }
	    
	    return m;
	}
	
	
	/// <summary>
	/// Consumes one of the first item of that category and returns its type, or -1 if there is
	/// none.
	/// </summary>
	public int useObjectInInventory(UIObjectID ob) {
		int i;
        int t = 0;
        for(i = 0; i < MAXICONS; i++) {
		    if(uiIconID[i] == (int)ob) {
		    	t = uiIconTypeID[i];
		    	consumeTool(i);
		    	return t;
			}
        }
	    return -1;
	}
	

    /// <summary>
    /// True when all 36 slots hold an icon.
    /// </summary>
    public bool arePocketsFull() {

        for(int i = 0; i < MAXICONS; i++) {
            if(uiIcons[i] == null) {
                return false;
            }
        }
        return true;
    }

    
    /// <summary>
    /// Creates a pocket icon and returns its slot, or -1. Type -1 and stolen objects are refused.
    /// Outside restoring, it sends custom events for deeds, bugs, minerals and plants, refuses when
    /// no cell is free, plays the obtain sound and places the item alone (count 1) in the first
    /// free slot at the spare cell. When restoring, the cell and count already set are left alone.
    /// </summary>
    public int addObjectToInventory(UIObjectID tool, int type, bool restoring = false, int col = 0) {
        int i = findSpareGridPos(tool, type);
        int n = 0;
        int rp = -1;
        if(type == -1) {
            return -1;
        }
		if(tool == UIObjectID.STOLEN_OBJECTS) {
            return -1;
        }
        if(!restoring) {
            if(tool == UIObjectID.DEED) {
                pbs.swrve.sendCustomEvent("VT.BUILDING.DEED_COLLECTED", "days", pbs.getTotalDaysPlayed());
			}
            if(tool == UIObjectID.BUG) {
                pbs.swrve.sendCustomEvent("VT.COLLECTIONS.COLLECT_INSECT", "itemId", "" + type);
			}
            if(tool == UIObjectID.MINERAL) {
                pbs.swrve.sendCustomEvent("VT.COLLECTIONS.COLLECT_MINERAL", "itemId", "" + type);
			}
            if(tool == UIObjectID.PLANT) {
                pbs.swrve.sendCustomEvent("VT.COLLECTIONS.COLLECT_PLANT", "itemId", "" + type);
			}
        }
        
        if(!restoring) {
            if(i == -1) {
                if(!pbs.tutorialControl.getTutorialPointCompleted(49)) {
                    pbs.tutorialControl.setTutorialPointOverRide(49);
                } else {
                    showMessage(pbs.dialogControl.dt.getPocketsFullText(), 6.0f, false);
                }
                return -1;
            }
            pbs.sfx.playSoundFXDelayed(SoundFXController.fx.SFX_UI_OBTAIN_ITEM, 0.2f);
            
            for(n = 0; n < totalIcons; n++) {
                if(uiIcons[n] == null) {
                    break;
                }
            }
            if(!restoring) {
                uiIconsGridPos[n] = i;
                uiIconCount[n] = 1;
            }
        } else {
            for(n = 0; n < totalIcons; n++) {
                if(uiIcons[n] == null) {
                    break;
                }
            }
        }
        
                
        uiIconID[n] = (int)tool;
        uiIconTypeID[n] = type;
		uiIconUsed[n] = 0;
        
        uiIconIsFedex[n] = 0;
		
		uiIconColor[n] = col;
        uiIcons[n] = Instantiate(uiIconBase) as GUITexture;
        uiIcons[n].texture = getToolTexture(uiIconID[n], type);
        uiIcons[n].enabled = true;
		// Tray icons are visible at once, while panel icons start at zero alpha and fade in as the
		// panel opens.
		if(uiIconsGridPos[n] >= 30 && uiIconsGridPos[n] < 36) {
			uiIcons[n].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		} else {
			uiIcons[n].color = new Color(0.5f, 0.5f, 0.5f, 0.0f);
		}
		// If the panel is already open, rerunning the open animation recolours the new icon to the
		// panel's alpha.
		if(uiYPos > 1f) {
			openUI = true;
            Debug.Log("openUI = true");
		}
        rp = n;
        return rp;
    }
    /// <summary>
    /// Moves slot i into the first tray cell (30) and gives its old panel cell to whichever slot
    /// held cell 30; a slot already in the tray is left where it is. Returns i.
    /// </summary>
    public int swapToToolTray(int i) {
        int j = 0;
        for(j = 0; j < MAXICONS; j++) {
            if(uiIconsGridPos[j] == 30) {
                break;
            }
        }
        int n = uiIconsGridPos[i];
        if(n < 30) {
            uiIconsGridPos[i] = 30;
            uiIconsGridPos[j] = n;
        }
        return i;
    }

    /// <summary>
    /// First free cell, tray cells 30–35 first, then panel cells 0–29. A panel cell counts as taken
    /// only if the icon there is enabled. Returns -1 when no cell is free.
    /// </summary>
    int findSpareGridPos(UIObjectID tool, int type) {
        int i;
        int x;
        for(x = 30; x < MAXICONS; x++) {
            for(i = 0; i < totalIcons; i++) {
                if(uiIcons[i] == null) {
                    continue;
                }
                if(uiIconsGridPos[i] == x) {
                    break;
                }
            }
            if(i == totalIcons) {
                return x;
            }
        }
        for(x = 0; x < 30; x++) {
            for(i = 0; i < totalIcons; i++) {
                if(uiIcons[i] == null) {
                    continue;
                }
                if(uiIconsGridPos[i] == x && uiIcons[i].enabled) {
                    break;
                }
            }
            if(i == totalIcons) {
                return x;
            }
        }
        return -1;
    }

    
    
    /// <summary>
    /// Per-frame layout of the whole bottom HUD. It runs the open and close animations, slides the
    /// storage and donate panels, and positions the buttons, coin count and each icon. It also
    /// draws selection boxes and stack counts, and places the status panels, avatar and pull tab.
    /// </summary>
    void updateUIIcons() {
        int i;
        // Opening: uiYPos closes about 10% of the gap each frame at 60 fps. Panel icons take their
        // item colour halved, with alpha (uiYPos / uiOpenStopPos) * 0.5, so they fade in with the
        // slide. The slide-out sound plays on the frame uiYPos crosses 40.
        if(openUI) {
            uiYPos = Mathf.Lerp(uiYPos, uiOpenStopPos - 10.0f, updateSpeed);
            if(uiYPos > (40f) && puiYPos <= 40f) {
                pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);
            }
            
            Color statusColor = new Color(0.5f, 0.5f, 0.5f, (uiYPos / uiOpenStopPos) * 0.5f);
            statusImage.color = statusColor;
            for(i = 0; i < totalIcons; i++) {
                if(uiIcons[i] == null) {
                    continue;
                }
                
                Color uiColor = pbs.townFeatureUI.getIconColor(uiIconColor[i]);
                Color c2 = new Color(uiColor.r * 0.5f, uiColor.g * 0.5f, uiColor.b * 0.5f, (uiYPos / uiOpenStopPos) * 0.5f);
                
                if(uiIconsGridPos[i] < 30) {
                    uiIcons[i].color = c2;
                }
            }
            if(uiYPos > (uiOpenStopPos - 10f - 0.5f)) {
                openUI = false;
            }
        }
        
        // Closing mirrors opening but skips the dragged icon, so it keeps its look under the
        // finger.
        if(closeUI) {
            uiYPos = Mathf.Lerp(uiYPos, 0.0f, updateSpeed);
            
            Color statusColor = new Color(0.5f, 0.5f, 0.5f, (uiYPos / uiOpenStopPos) * 0.5f);
            statusImage.color = statusColor;
            for(i = 0; i < totalIcons; i++) {
                if(uiIcons[i] == null) {
                    continue;
                }
                if(dragAndDropIcon == i) {
                    continue;
                }
                Color uiColor = pbs.townFeatureUI.getIconColor(uiIconColor[i]);
                Color c2 = new Color(uiColor.r * 0.5f, uiColor.g * 0.5f, uiColor.b * 0.5f, (uiYPos / uiOpenStopPos) * 0.5f);
                
                if(uiIconsGridPos[i] < 30) {
                    uiIcons[i].color = c2;
                }
            }
            
            if(uiYPos < 0.5f) {
                closeUI = false;
            }
        }

		// Storage and donate panels ease 20% per frame toward 0 (open) or 500*xoff (off to the
		// right).
		if(storageOpen) {
			storagePanelXScroll = Mathf.Lerp(storagePanelXScroll, 0, 0.2f);
		} else {
			storagePanelXScroll = Mathf.Lerp(storagePanelXScroll, 500 * xoff, 0.2f);
		}

		if(donateOpen) {
			donatePanelXScroll = Mathf.Lerp(donatePanelXScroll, 0, 0.2f);
		} else {
			donatePanelXScroll = Mathf.Lerp(donatePanelXScroll, 500 * xoff, 0.2f);
		}

        xs = xStart + xSlideOff * xoff;
        
		menuButton.pixelInset = new Rect(Screen.width - 80 * xoff, Screen.height - 60 * yoff, 80 * xoff, 60 * yoff); 
		cameraButton.pixelInset = new Rect(Screen.width - 80 * xoff, 0, 80 * xoff, 60 * yoff); 
        coinsButton.pixelInset = new Rect(-20 * xoff, Screen.height - 60 * yoff, 240 * xoff, 60 * yoff); 
        coinsAmount.pixelOffset = new Vector2(20 * xoff, Screen.height - 46 * yoff);
        coinsAmount.text = ""+coins;
        
        // Fixed smaller fonts on screens narrower than 900 px.
        if(Screen.width < 900) {
    		coinsAmount.fontSize = 24;
    		beautyValue.fontSize = 24;
    		playerName.fontSize = 20;
    		playerAge.fontSize = 20;
        }
        

		if(pbs.altitudeCull) {
			closeTheUI();
		}
		
        bool slidingOff = false;
        // The HUD slides down by 200*yoff when culled by altitude or asked to slide off, except on
        // the mayor adoption screens; the magnifier shows only in the altitude case.
        if(pbs.altitudeCull || slideOffHUD) {
			if(!pbs.mayorAdoptionControl.mayorAdoptionScreenOn &&
				!pbs.mayorAdoptionControl.childAdoptionScreenOn &&
					!pbs.mayorAdoptionControl.successionAdoptionScreenOn &&
						!pbs.mayorAdoptionControl.mayorSummaryScreenOn) {
	            uiSlideOff = Mathf.Lerp(uiSlideOff, -200f * yoff, 0.2f);
                magnify.pixelInset = new Rect(20 * xoff, (20) * yoff, 64 * xoff, 64 * yoff);
                if(!slideOffHUD) {
					magnify.enabled = true;
				}
                
				slidingOff = true;
			}
        }

        // Otherwise the HUD slides back, snapping to 0 once within a pixel.
        if(!slidingOff) {
            magnify.enabled = false;
				
		    if(uiSlideOff > -1f) {
			    uiSlideOff = 0;
		    } else {
			    uiSlideOff = Mathf.Lerp(uiSlideOff, 0, 0.2f);
		    }
        }
            
		// The grid origin follows the panel, with Y at uiYPos - 32*yoff. Example with yoff 1 and
		// uiYPos 420: cell 7 sits at y 388 - 75 = 313, and tray cells at y 8.
		uiGridStartX = xs + 3 * xoff;
		uiGridStartY = uiYPos - 32 * yoff;


        for(i = 0; i < totalIcons; i++) {
            if(uiIcons[i] == null) {
                continue;
            }
            if(i != dragAndDropIcon) {
                iconsPosX[i] = uiGridStartX + uiGridXPos[uiIconsGridPos[i]];
				if(uiIconsGridPos[i] >= 30) {
                	iconsPosY[i] = 8 * yoff;
				} else {
					iconsPosY[i] = uiGridStartY - uiGridYPos[uiIconsGridPos[i]];
				}
            }
			
			if(uiIcons[i] != null) {
                float ix = uiIcons[i].pixelInset.x;
		        float iy = uiIcons[i].pixelInset.y;
				Vector3 icPos = uiIcons[i].transform.position;
				// Keeps each icon's z at 200, which sets its draw order among GUITextures.
				if(icPos.z != 200f) {
					icPos.z = 200f;
					uiIcons[i].transform.position = icPos;
				}
                
				ix = iconsPosX[i];
				iy = iconsPosY[i] + uiSlideOff;
                // The dragged or held icon gets a zero-size inset, so only the OnGUI copy under
                // the finger shows.
                if(i == dragAndDropIcon || (i == dragAndDropIconPending && tapAndHold)) {
                    uiIcons[i].pixelInset = new Rect(
                        ix,
                        iy,
                        0,
                        0);
                } else {
                    uiIcons[i].pixelInset = new Rect(
                        ix,
                        iy,
                        iconxsize,
                        iconysize);
                }
					
				uiIcons[i].gameObject.SetActive(true);
			}
        }
        
		
		// No selection boxes while decorating. Otherwise delivery items get a grey box placed far
		// back (z 2000) and the selected slot a green box at z 10; panel boxes fade with the
		// panel, and tray boxes stay at half alpha.
		if(pbs.isDecorating) {
			
			for(i = 0; i < MAXICONS; i++) {
				boxHighLights[i].enabled = false;
			}
			
		} else {
			
			for(i = 0; i < MAXICONS; i++) {
				if(uiIconEnabled[i] > 0 || uiIconIsFedex[i] > 0) {
					float gx = uiGridStartX + uiGridXPos[uiIconsGridPos[i]] * 0.985f;
					float gy = uiGridStartY - uiGridYPos[uiIconsGridPos[i]];
					if(uiIconsGridPos[i] >= 30) {
						gy = (4f) * yoff;
					}
					
					Vector3 boxPos = boxHighLights[i].transform.position;
                    if(uiIconIsFedex[i] > 0) {
                        boxHighLights[i].texture = boxGrey;
						boxPos.z = 2000f;
                        
                    } else if(uiIconEnabled[i] == 1) {
						boxHighLights[i].texture = boxGreen;
						boxPos.z = 10f;
                    }
					boxHighLights[i].transform.position = boxPos;
                    boxHighLights[i].enabled = true;
					boxHighLights[i].pixelInset = new Rect(gx, gy - (3 * yoff) + uiSlideOff, gridxsize, gridysize);
					

					Vector2 ga = new Vector2(gx + gridxsize * 0.8f, gy + gridysize * 0.3f);
					iconAmounts[i].enabled = true;
					iconAmounts[i].pixelOffset = ga;

					Color statusColor = new Color(0.5f, 0.5f, 0.5f, (uiYPos / uiOpenStopPos) * 0.5f);
					statusImage.color = statusColor;
					if(uiIconsGridPos[i] < 30) {
						boxHighLights[i].color = statusColor;
					} else {
						boxHighLights[i].color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
					}
				} else {
					boxHighLights[i].enabled = false;
				}
			}
		}
		
		// Stack counts appear for stacks above one, positioned inside the cell; panel counts fade
		// with the panel.
		for(i = 0; i < MAXICONS; i++) {
			if(uiIcons[i] != null && uiIcons[i].enabled && uiIconCount[i] > 1) {
				float gx = uiGridStartX + uiGridXPos[uiIconsGridPos[i]];
				float gy = uiGridStartY - uiGridYPos[uiIconsGridPos[i]];
				if(uiIconsGridPos[i] >= 30) {
					gy = 8 * yoff;
				}
				Vector2 ci = new Vector2(gx + gridxsize * 0.6f, gy + gridysize * 0.2f + uiSlideOff);
				iconAmounts[i].enabled = true;
				iconAmounts[i].pixelOffset = ci;
				iconAmounts[i].text = "" + uiIconCount[i];

				Color statusColor = new Color(1f, 1f, 1f, (uiYPos / uiOpenStopPos) * 1f);
				if(uiIconsGridPos[i] < 30) {
					iconAmounts[i].color = statusColor;
				}
			} else {
				iconAmounts[i].enabled = false;
			}
		}
		
		float usoff = uiSlideOff;
		float uyoff = uiYPos;
        
		// While the clothes store panel is showing, the avatar uses its own rise uiYPos3 and
		// ignores the slide-off, so it stays up beside the store.
		if(pbs.townFeatureUI.clothesStoreOn && pbs.townFeatureUI.getFeaturePanelYPos() > -50f) {
			usoff = 0;
			uiYPos3 = Mathf.Lerp(uiYPos3, uiOpenStopPos - 10f, updateSpeed);
			uyoff = uiYPos3;
		}
		statusImage.pixelInset = new Rect(
			xs,
			-uiOpenStopPos + uiYPos + uiBottomHeight + usoff,
			uiWidth, 
			uiHeight);
		// The portrait rises at 70% of the panel's rate.
		playerUIAvatar.pixelInset = new Rect(
            xs - playerUIAvatar.pixelInset.width,
			-5f * yoff -uiOpenStopPos + uyoff * 0.7f + 128*yoff+usoff,
			150 * xoff, 422 * yoff);
		
		playerName.pixelOffset = new Vector2(74f * xoff, 92f * yoff -uiOpenStopPos + uyoff*0.7f + 128*yoff);
		playerAge.pixelOffset = new Vector2(74f * xoff, 40f * yoff -uiOpenStopPos + uyoff*0.7f + 128*yoff);
        status2Image.pixelInset = new Rect(xs + (476 * xoff)+storagePanelXScroll, 50 * yoff,
                storagePanelWidth, 
                storagePanelHeight);
        if(donateOpen) {
            donateImage.enabled = true;
            donateImage.gameObject.SetActive(true);
        }
        donateImage.pixelInset = new Rect(donatePanelX, donatePanelY,
                donatePanelWidth, 
                donatePanelHeight);

        // The 3D avatar's world Y tracks the panel: -1.62 plus the fraction open plus the
        // slide-off over 300. It is not moved while any mayor adoption screen shows.
        if(playerBodyHUD != null) {
        	Vector3 temppos = playerBodyHUD.transform.position;
            temppos.x = avatarxpos + xSlideOff * 0.0035f;
            temppos.y = -1.62f + uyoff / uiOpenStopPos + usoff/300f;
            temppos.z = 1.0f;
			if(!pbs.mayorAdoptionControl.mayorAdoptionScreenOn &&
				!pbs.mayorAdoptionControl.childAdoptionScreenOn &&
					!pbs.mayorAdoptionControl.successionAdoptionScreenOn &&
						!pbs.mayorAdoptionControl.mayorSummaryScreenOn) {
	            playerBodyHUD.transform.position = temppos;
			}
            playerBodyHUD.isPlayer = true;
		}
		statusBottomImage.pixelInset = new Rect(
			xs,
			0 + uiSlideOff,
			uiWidth, 
			uiBottomHeight);
        // The pull tab sits at the panel's right edge, just above its top.
        uiPullTabXPos = xs + uiWidth - uiPullTabSize / 8f;
        uiPullTabYPos = uiYPos + 16 * yoff;
        
        
        // Past 100 px open, the tab gets a negative height anchored one tab higher, which draws it
        // flipped vertically.
        if(uiYPos > 100) {
            uiPullTab.pixelInset = new Rect(uiPullTabXPos, uiPullTabYPos + uiPullTabSize + uiSlideOff, uiPullTabSize, -uiPullTabSize);
        } else {
            uiPullTab.pixelInset = new Rect(uiPullTabXPos, uiPullTabYPos + uiSlideOff, uiPullTabSize, uiPullTabSize);
        }
        
        // paintBrushSelected counts down 4 per frame.
        if(paintBrushSelected > 0) {
            paintBrushSelected -= 4;
        }
        playerAge.text = "Age " + pbs.playerAge;
    }
    
    /// <summary>
    /// Shorthand with no extra margin.
    /// </summary>
    public bool testIconTapped(GUITexture obj) {
        return testIconTapped(obj, 0);
    }
    /// <summary>
    /// True when both the press and release positions fall inside the GUITexture's rect widened by
    /// extent on each side, so a drag that ends elsewhere does not count. A hit consumes the mouse,
    /// plays the select sound and flashes the icon. Inactive objects never match.
    /// </summary>
    public bool testIconTapped(GUITexture obj, float extent) {
		if(!obj.gameObject.activeSelf) {
			return false;
		}
        Vector3 m = pbs.mousePos;
        Vector3 mu = pbs.mouseUpPos;
        Vector3 md = pbs.mouseDownPos;
        if(mu.x >= obj.pixelInset.x - extent && mu.x <= 
                obj.pixelInset.x + obj.pixelInset.width + extent && mu.y >= obj.pixelInset.y - extent && mu.y <= 
                    obj.pixelInset.y + obj.pixelInset.height + extent && md.x >= obj.pixelInset.x - extent && md.x <= 
                        obj.pixelInset.x + obj.pixelInset.width + extent && md.y >= obj.pixelInset.y - extent && md.y <= 
                            obj.pixelInset.y + obj.pixelInset.height + extent) {
            pbs.resetMouse();
            pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
            initIconFlash(obj);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same press-and-release test for a plain rectangle, without the flash.
    /// </summary>
    public bool testAreaTappedOnce(float x, float y, float w, float h) {
        Vector3 m = pbs.mousePos;
        Vector3 mu = pbs.mouseUpPos;
        Vector3 md = pbs.mouseDownPos;
        if(mu.x >= x && mu.x <= 
                x + w && mu.y >= y && mu.y <= 
                    y + h && md.x >= x && md.x <= 
                        x + w && md.y >= y && md.y <= 
                            y + h) {
            pbs.resetMouse();
            pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
            return true;
        }
        return false;
    }
	/// <summary>
	/// Pointer over a rectangle centred on (x, y); no tap needed.
	/// </summary>
	public bool testMouseOverArea(float x, float y, float w, float h) {
        Vector3 m = pbs.mousePos;
        if(m.x >= x - w/2.0f && m.x <= x - w/2.0f + w && m.y >= y - h/2.0f && m.y <= y - h/2.0f + h) {
			return true;
        }
        return false;
    }
	/// <summary>
	/// Same as testMouseOverArea, but reads the raw Input.mousePosition instead of pbs.mousePos.
	/// </summary>
	public bool testMouseOverArea2(float x, float y, float w, float h) {
        Vector3 m = Input.mousePosition;
        if(m.x >= x - w/2.0f && m.x <= x - w/2.0f + w && m.y >= y - h/2.0f && m.y <= y - h/2.0f + h) {
			return true;
        }
        return false;
    }
    /// <summary>
    /// Pointer over the GUITexture's rect; the overload below widens it by w and h in total.
    /// </summary>
    public bool testMouseOverIcon(GUITexture obj) {
        Vector3 m = pbs.mousePos;
        if(m.x >= obj.pixelInset.x && m.x <= obj.pixelInset.x + obj.pixelInset.width && m.y >= obj.pixelInset.y && m.y <= obj.pixelInset.y + obj.pixelInset.height) {
            return true;
        }
        return false;
    }
    public bool testMouseOverIcon(GUITexture obj, float w, float h) {
        Vector3 m = pbs.mousePos;
        if(m.x >= obj.pixelInset.x - w/2.0f && m.x <= obj.pixelInset.x + obj.pixelInset.width + w/2.0f && 
                    m.y >= obj.pixelInset.y - h/2.0f && m.y <= obj.pixelInset.y + obj.pixelInset.height + h/2.0f) {
            return true;
        }
        return false;
    }
	
	
    /// <summary>
    /// Release this frame inside the rectangle whose lower-left corner is (x, y); plays the select
    /// sound. testAreaTapped2 reads Input.mousePosition and plays nothing.
    /// </summary>
    public bool testAreaTapped(float x, float y, float w, float h) {
        Vector3 m = pbs.mousePos;
		
        if(Input.GetMouseButtonUp(0) && m.x >= x && m.x <= x + w && m.y >= y && m.y <= y + h) {
            pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
            return true;
        }
        return false;
    }
    public bool testAreaTapped2(float x, float y, float w, float h) {
        Vector3 m = Input.mousePosition;
		
        if(Input.GetMouseButtonUp(0) && m.x >= x && m.x <= x + w && m.y >= y && m.y <= y + h) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same release test for a rectangle centred on (x, y); the 2 variant reads Input.mousePosition
    /// and plays no sound.
    /// </summary>
    public bool testCentralAreaTapped(float x, float y, float w, float h) {
        Vector3 m = pbs.mousePos;
		
        if(Input.GetMouseButtonUp(0) && m.x >= x - w/2.0f && m.x <= x + w/2.0f && m.y >= y - h/2.0f && m.y <= y + h/2.0f) {
            pbs.sfx.playSoundFX(SoundFXController.fx.SFX_UI_SELECT);
            return true;
        }
        return false;
    }
    public bool testCentralAreaTapped2(float x, float y, float w, float h) {
        Vector3 m = Input.mousePosition;
		
        if(Input.GetMouseButtonUp(0) && m.x >= x - w/2.0f && m.x <= x + w/2.0f && m.y >= y - h/2.0f && m.y <= y + h/2.0f) {
            return true;
        }
        return false;
    }
    
	public bool testDecorate() {
		return false;
	}
    public void enableDecorate(bool enable) {
        pbs.initDecorate(enable);
    }
	/// <summary>
	/// Icon texture for a category and type, taken from this component or the owning controllers.
	/// Type -1 means a soil pile, with a second texture for stolen objects. Clothes icons are
	/// loaded from Resources on first use and cached in townFeatureUI. Any category without its own
	/// branch, BUG among them, uses the insect icon table.
	/// </summary>
	public Texture getToolTexture(int toolID, int type) {
		if(type == -1) {
			if(toolID == (int)UIObjectID.STOLEN_OBJECTS) {
				return soilPileTexture2;
			} else {
				return soilPileTexture;
			}
		}
		
		if((int)toolID == (int)UIObjectID.TOOL) {
			return toolTextures[type];
		} else if(toolID == (int)UIObjectID.SEED) {
			return pc.seedTextures[type];
		} else if(toolID == (int)UIObjectID.PLANT) {
			return pc.plantTextures[type];
		} else if(toolID == (int)UIObjectID.FURNITURE) {
			return pbs.townFeatureUI.getFurnitureIcon(type);
		} else if(toolID == (int)UIObjectID.MISCROOM) {
			return pbs.townFeatureUI.getMiscIcon(type);
		} else if(toolID == (int)UIObjectID.WALLPAPER) {
			return pbs.townFeatureUI.getWallpaperTexture(type);
		} else if(toolID == (int)UIObjectID.FLOORING) {
			return pbs.townFeatureUI.getFlooringTexture(type);
        } else if(toolID == (int)UIObjectID.QUEST_OBJECTS) {
            return pbs.qc.getQuestItemTexture(type);
		} else if(toolID == (int)UIObjectID.MALECLOTHES) {
			Debug.Log("Type = " + type);
			if(pbs.townFeatureUI.maleClothesIcons[type] != null) {
				return pbs.townFeatureUI.maleClothesIcons[type];
			} else {
				pbs.townFeatureUI.maleClothesIcons[type] = (Texture)Resources.Load("Icons/UI-Icon-Male-Clothes-" + type);
				return pbs.townFeatureUI.maleClothesIcons[type];
			}
        } else if(toolID == (int)UIObjectID.FEMALECLOTHES) {
			if(pbs.townFeatureUI.femaleClothesIcons[type] != null) {
				return pbs.townFeatureUI.femaleClothesIcons[type];
			} else {
				pbs.townFeatureUI.femaleClothesIcons[type] = (Texture)Resources.Load("Icons/UI-Icon-Female-Clothes-" + type);
				return pbs.townFeatureUI.femaleClothesIcons[type];
			}
		} else if(toolID == (int)UIObjectID.MINERAL) {
			return pbs.mineralControl.mineralUIIcons[type];
		} else if(toolID == (int)UIObjectID.COIN) {
			return coinTexture;
		} else if(toolID == (int)UIObjectID.SCROLL) {
			return scrollTexture;
		} else if(toolID == (int)UIObjectID.DEMOLITION) {
			return demolitionTexture;
        } else if(toolID == (int)UIObjectID.LOTTERY_TICKET) {
            return lotteryTicketTexture;
        } else if(toolID == (int)UIObjectID.LUCKY_CHARM) {
            return pbs.menuControl.coinsIcons[6];
        } else if(toolID == (int)UIObjectID.GLASSES_CASE) {
            return glassesCaseTexture;
		} else if((int)toolID == (int)UIObjectID.ADOPT) {
			return adoptTexture;
		} else if((int)toolID == (int)UIObjectID.DEED) {
			return deedTexture;
		} else if((int)toolID == (int)UIObjectID.GARDENING) {
			return pbs.townFeatureUI.getGardeningTexture(type);
		} else if((int)toolID == (int)UIObjectID.PAINTING) {
			return pbs.townFeatureUI.artworkTextures[type];
        } else if((int)toolID == (int)UIObjectID.STOLEN_OBJECTS) {
            return bootyTextures[type];
        } else if (toolID == (int)UIObjectID.FRUITANDVEG) {
            return pbs.farmingControl.uiVegTextures[type];
        } else if (toolID == (int)UIObjectID.VEGSEEDPACKS) {
            return pbs.farmingControl.uiVegSeedPackTextures[type];
        } else {
			return aic.insectUIIcons[type];
		}

	}
	/// <summary>
	/// Store colour for furniture, wallpaper (store index 176 + type) and flooring (182 + type);
	/// neutral grey for everything else.
	/// </summary>
	public Color getToolColor(int toolID, int type) {
		if(toolID == (int)UIObjectID.FURNITURE) {
			return pbs.townFeatureUI.getStoreItemColor(type);
		} else if(toolID == (int)UIObjectID.WALLPAPER) {
			return pbs.townFeatureUI.getStoreItemColor(176+type);
		} else if(toolID == (int)UIObjectID.FLOORING) {
			return pbs.townFeatureUI.getStoreItemColor(182+type);
		}
		
		return normalColor;
	}
	/// <summary>
	/// Shows an item name above the pointer for time seconds. Index 128 and up means storage slot
	/// index - 128. Names containing Modern or Chic get their colour name in front. Text colour
	/// follows rarity: 1 blue, 2 pink, 3 green, anything else white. A null name does nothing.
	/// </summary>
	public void showIconID(int i, string mes, float time) {
        string tag = string.Empty;

        if(mes == null) {
            return;
        }
        if(mes.Contains("Modern") || mes.Contains("Chic"))  {
			if(i >= 128) {
				tag = pbs.townFeatureUI.getIconColorName(uiStorageIconColor[i-128]);
			} else {
				tag = pbs.townFeatureUI.getIconColorName(uiIconColor[i]);
			}
			mes = tag + " " + mes;
        } 
		if(i >= 128) {
            int j = i - 128;
            int rar = getObjectRarity(0, uiStorageIconID[j], uiStorageIconTypeID[j], uiStorageIconColor[j]);
            if(rar == 1) {
                iconIDText.color = new Color(0f, 0.75f, 1f);
            } else if(rar == 2) {
                iconIDText.color = new Color(1f, 0.5f, 1f);
            } else if(rar == 3) {
                iconIDText.color = new Color(0.5f, 1f, 0.5f);
            } else {
                iconIDText.color = Color.white;
            }
        } else {
            if(i >= 0 && i < uiIconID.Length) {
            	int rar = getObjectRarity(0, uiIconID[i], uiIconTypeID[i], uiIconColor[i]);
	            if(rar == 1) {
	                iconIDText.color = new Color(0f, 0.75f, 1f);
	            } else if(rar == 2) {
	                iconIDText.color = new Color(1f, 0.5f, 1f);
	            } else if(rar == 3) {
	                iconIDText.color = new Color(0.5f, 1f, 0.5f);
	            } else {
	                iconIDText.color = Color.white;
	            }
            }
        }
        
        iconIDOn = true;
        iconIDText.text = mes;
		Vector3 tp = Input.mousePosition;
        // Placed 120*yoff above the pointer; OnGUI draws it while iconIDOn is set.
        iconIDText.pixelOffset = new Vector2(tp.x, tp.y + 120 * yoff);
        iconIDTime = Time.time + time;
    }
    
    /// <summary>
    /// Hides the name once its time is over or whenever UIOpen is false.
    /// </summary>
    void updateIconIDText() {
        if(Time.time > iconIDTime || !UIOpen) {
            iconIDOn = false;
        }
    }

	public bool isMessageOn() {
		return messageOn;
	}
	/// <summary>
	/// Ends the current message at once.
	/// </summary>
	public void endMessage() {
        messageTime = Time.time;
        messageOn = false;
		Debug.Log("End message");
	}
	/// <summary>
	/// A message counts as long when its banner is over 200*yoff, that is six or more 40*yoff
	/// lines, and the banner is still on screen.
	/// </summary>
	public bool isLongMessageOn() {
		if(messageOn && messageBannerHeight > 200 * yoff && messageBannerY > -10f) {
			return true;
		}
		return false;
	}
    /// <summary>
    /// Word-wraps the text at 32 characters through dialogControl and sizes the banner from the
    /// line count (40*yoff per line). Everything after the first line break becomes line two. A
    /// time of 0 stores 0, which updateMessages treats as already expired; otherwise the message
    /// lasts time seconds.
    /// </summary>
    public void showMessage(string mes, float time, bool flash = false) {
        string ln2 = string.Empty;
        actiontext2.text = string.Empty;
        mes = pbs.dialogControl.getSplitString(mes, 32);
        messageBannerHeight = pbs.dialogControl.numLines * 40 * yoff;
        
        if(mes.Contains("\n")) {
            int x = mes.IndexOf("\n") + 1;
            ln2 = mes.Substring(x, mes.Length - x);
            mes = mes.Substring(0, x-1);
        }
        
        if(time == 0) {
            messageTime = 0;
        } else {
        	messageTime = Time.time + time;
        }
        messageText = mes;
        messageText2 = ln2;
        messageTextTicker = string.Empty;
        messageFlash = flash;
    	messageTickerTime = Time.time + messageTickerTimeChange;
        messagePos = 0;
        messageOn = true;
		actiontext.text = messageText;
		actiontext2.text = messageText2;
    }
    /// <summary>
    /// Moves the current message's expiry to time seconds from now.
    /// </summary>
    public void setLastMessageOffTime(float time) {
        messageTime = Time.time + time;
    }
    /// <summary>
    /// Stores the text for defaultMessage.
    /// </summary>
    public void setDefaultMessage(string mes) {
        defaultMessage = mes;
    }
    void setMagnifyGlass() {
    }
	
	/// <summary>
	/// Sum of uiIconCount over all slots.
	/// </summary>
	public int getTotalInventoryObjects() {
		int i;
        int m = 0;
        for(i = 0; i < totalIcons; i++) {
            m += uiIconCount[i];
        }
        Debug.Log("inv tot = " + m);
		return m;
	}
	/// <summary>
	/// Counts bugs of types 4–8 only.
	/// </summary>
	public int getTotalButterflies() {
		int i;
        int m = 0;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == ((int)UIObjectID.BUG) && uiIconTypeID[i] >= 4 && uiIconTypeID[i] <= 8) {
                m += uiIconCount[i];
            }
        }
        Debug.Log("butterfly tot = " + m);
		return m;
	}
	public int getTotalBugs() {
		int i;
        int m = 0;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == ((int)UIObjectID.BUG)) {
                m += uiIconCount[i];
            }
        }
        Debug.Log("bug tot = " + m);
		return m;
	}
	/// <summary>
	/// Counts plants of types 0–20; getTotalSeeds does the same for seeds.
	/// </summary>
	public int getTotalPlants() {
		int i;
        int m = 0;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == ((int)UIObjectID.PLANT) && uiIconTypeID[i] >= 0 && uiIconTypeID[i] <= 20) {
                m += uiIconCount[i];
            }
        }
		return m;
	}
	public int getTotalSeeds() {
		int i;
        int m = 0;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == ((int)UIObjectID.SEED) && uiIconTypeID[i] >= 0 && uiIconTypeID[i] <= 20) {
                m += uiIconCount[i];
            }
        }
		return m;
	}
	/// <summary>
	/// Counts slots holding quest object type 5, one per slot whatever the stack size.
	/// </summary>
	public int getTotalLumber() {
		int i;
        int m = 0;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == ((int)UIObjectID.QUEST_OBJECTS) && uiIconTypeID[i] == 5) {
                m += 1;
            }
        }
		return m;
	}
	/// <summary>
	/// Slot of a delivery item of that category and type addressed to npc, or -1.
	/// </summary>
	public int getIsFedexObject(NPCControl npc, int id, int type) {
        for(int i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == id && uiIconTypeID[i] == type && 
                    uiIconIsFedex[i] > 0 && pbs.otherCharacters[uiIconIsFedex[i]-1].GetComponent<NPCControl>() == npc) {
                return i;
            }
        }
        return -1;
    }
	public bool doesPlayerHaveThis(UIObjectID objectID, int objectType) {
        for(int i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == (int)objectID && uiIconTypeID[i] == objectType) {
                return true;
            }
        }
        return false;
    }
	/// <summary>
	/// True when that category and type is the pocket item being dragged.
	/// </summary>
	public bool isThisObjectInDragAndDrop(UIObjectID objectID, int objectType) {
		if(dragAndDropIcon >= 0 && dragAndDropIcon < uiIconID.Length && 
            			uiIconTypeID[dragAndDropIcon] == objectType && uiIconID[dragAndDropIcon] == (int)objectID) {
            return true;
        }
		return false;
    }
    public bool isThisObjectInDragAndDrop(int i) {
		if(dragAndDropIcon >= 0 && dragAndDropIcon < uiIconID.Length && dragAndDropIcon == i) {
            return true;
        }
		return false;
    }
    /// <summary>
    /// One-shot check of the last tapped slot during a hand-over: the tap is cleared either way,
    /// and a match is kept for removeObjectTapped.
    /// </summary>
    public bool wasThisObjectTapped(UIObjectID objectID, int objectType) {
		if(handOverObjectTapped >= 0 && handOverObjectTapped < uiIconID.Length && 
            			uiIconTypeID[handOverObjectTapped] == objectType && uiIconID[handOverObjectTapped] == (int)objectID) {
            handOverObjectForRemoval = handOverObjectTapped;
            handOverObjectTapped = -1;
            return true;
        }
        handOverObjectTapped = -1;
		return false;
    }
    public bool wasThisObjectTapped(int i) {
		if(handOverObjectTapped >= 0 && handOverObjectTapped < uiIconID.Length && 
            			handOverObjectTapped == i) {
            handOverObjectForRemoval = handOverObjectTapped;
            handOverObjectTapped = -1;
            return true;
        }
        handOverObjectTapped = -1;
		return false;
    }
    
    /// <summary>
    /// Points the OnGUI arrow at the first slot holding that item; does nothing if there is none.
    /// </summary>
    public void pointAt(UIObjectID objectID, int objectType) {
        for(int i = 0; i < totalIcons; i++) {
            if(uiIconTypeID[i] == objectType && uiIconID[i] == (int)objectID) {
                pointAtIcon = i;
                break;
            }
        }
    }
    public void pointAt(int o) {
        pointAtIcon = o;
    }
    public void removePointAt() {
        pointAtIcon = -1;
    }
    
    /// <summary>
    /// True when a slot holding that item is selected.
    /// </summary>
    public bool isThisObjectSelected(UIObjectID objectID, int objectType) {
        for(int i = 0; i < totalIcons; i++) {
            if(uiIconTypeID[i] == objectType && uiIconID[i] == (int)objectID && uiIconEnabled[i] > 0) {
                return true;
            }
        }
        return false;
    }
	
	
	/// <summary>
	/// Consumes one of the first slot of that category.
	/// </summary>
	public bool removeObject(UIObjectID objectID) {
		int i;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == (int)objectID) {
                consumeTool(i);
				return true;
            }
        }
		return false;
	}
	public bool removeObjectSelected(UIObjectID objectID, int objectType) {
		int i;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == (int)objectID && uiIconTypeID[i] == objectType && uiIconEnabled[i] > 0) {
                consumeTool(i);
				return true;
            }
        }
		return false;
	}
	/// <summary>
	/// Prefers a selected slot, then falls back to any slot holding the item.
	/// </summary>
	public bool removeObjectID(UIObjectID objectID, int objectType) {
		int i;
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == (int)objectID && uiIconTypeID[i] == objectType && uiIconEnabled[i] > 0) {
                consumeTool(i);
				return true;
            }
        }
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == (int)objectID && uiIconTypeID[i] == objectType) {
                consumeTool(i);
				return true;
            }
        }
		return false;
	}
    /// <summary>
    /// Consumes one of the selected tool.
    /// </summary>
    public bool consumeToolSelected() {
        int i;
        
        for(i = 0; i < totalIcons; i++) {
            if(uiIconID[i] == (int)UIObjectID.TOOL && uiIconEnabled[i] > 0) {
                consumeTool(i);
				return true;
            }
        }
		return false;
    }
    
    /// <summary>
    /// Requests the opening slide and marks the panel logically open.
    /// </summary>
    public void openTheUI() {
        openUI = true;
        UIOpen = true;
        closeUI = false;
    }
    /// <summary>
    /// Requests the closing slide; the slide-in sound plays only if the panel was logically open.
    /// </summary>
    public void closeTheUI() {

        if(UIOpen) {
            pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_IN);
        }
        
		closeUI = true;
        openUI = false;
        UIOpen = false;
    }
    
    /// <summary>
    /// Display name for a category and type, mostly taken from the owning controllers; "Object"
    /// when the category has no case.
    /// </summary>
    public string getObjectStringID(int id, int type) {
        switch(id) {
            case (int)UIObjectID.TOOL:
                return toolStringID[type];
            case (int)UIObjectID.VEGSEEDPACKS:
                return pbs.farmingControl.seedPackNames[type];
            case (int)UIObjectID.FRUITANDVEG:
                return pbs.farmingControl.getFruitAndVegName(type);
            case (int)UIObjectID.SEED:
                return pbs.dialogControl.dt.plantNames[type] + " seed";
            case (int)UIObjectID.PLANT:
                return pbs.dialogControl.dt.plantNames[type];
            case (int)UIObjectID.BUG:
                return pbs.aic.getCritterTypeName(type);
            case (int)UIObjectID.FURNITURE:
                return pbs.townFeatureUI.getFurnitureItemName(type);
            case (int)UIObjectID.WALLPAPER:
                return pbs.townFeatureUI.getWallpaperItemName(type) + " Wallpaper";
            case (int)UIObjectID.FLOORING:
                return pbs.townFeatureUI.getFlooringItemName(type) + " Flooring";
            case (int)UIObjectID.GARDENING:
                return pbs.townFeatureUI.getGardeningItemName(type);
            case (int)UIObjectID.MISCROOM:
                return pbs.townFeatureUI.getMiscItemName(type);
            case (int)UIObjectID.MINERAL:
                return pbs.mineralControl.getMineralName(type);
            case (int)UIObjectID.COIN:
                return "Coin";
            case (int)UIObjectID.SCROLL:
                return pbs.tfc.getFeatureName(type);
            case (int)UIObjectID.PAINTING:
                return pbs.townFeatureUI.getArtworksName(type);
            case (int)UIObjectID.MALECLOTHES:
            case (int)UIObjectID.FEMALECLOTHES:
                string s = pbs.townFeatureUI.getClothingName(id, type);
                return s;
			case (int)UIObjectID.DEED:
				return pbs.townFeatureUI.getHouseItemName(type);
			case (int)UIObjectID.ADOPT:
				return "Adoption Papers";
			case (int)UIObjectID.DEMOLITION:
				return "Demolition Order";
            case (int)UIObjectID.LOTTERY_TICKET:
                return "Lottery Ticket";
            case (int)UIObjectID.LUCKY_CHARM:
                return "Lucky Rabbit's Foot";
            case (int)UIObjectID.GLASSES_CASE:
                return "Glasses Case";
            case (int)UIObjectID.STOLEN_OBJECTS:
                if(type == 0) {
                    return "Stolen banknotes";
                }
                return "Stolen things";
            case (int)UIObjectID.QUEST_OBJECTS:
                return pbs.dialogControl.dt.getQuestID(type);
        }

        return "Object";
    }
    /// <summary>
    /// Storage, donate and sell activation only open the panel; updateMenuControl switches the
    /// panels on once it is nearly fully open.
    /// </summary>
    public void activateStoragePanel() {
        storageActivated = true;
        openTheUI();
    }
    public void activateDonatePanel() {
        donateActivated = true;
        openTheUI();
        setHudActive();
    }
    public void activateSellPanel() {
        pbs.storeInteractionControl.sellActivated = true;
        openTheUI();
        setHudActive();
    }
    public bool isStorageOn() {
        return storageActivated;
    }
    public bool isDonateOn() {
        return donateActivated;
    }
    public bool isSellOn() {
        return pbs.storeInteractionControl.sellActivated;
    }
    /// <summary>
    /// Queues the tutorial menu with the title, subtitle and text for step t, replacing each * in
    /// the text by rep. It is skipped while a post is being prepared, and input is held off for 1
    /// s.
    /// </summary>
    public void activateTutorialPanel(int t, string rep) {
        if(pbs.menuControl.postToTwitter || pbs.menuControl.postToFacebook) {
            return;
        }
        menuActivated = (int)MenuControl.Menus.TUTORIAL_MENU;
		pbs.menuControl.delayBeforeInput = Time.time + 1f;
        pbs.tutorialControl.tutorialTitle = pbs.dialogControl.dt.getNextTutorialTitle(t);
		pbs.tutorialControl.tutorialSubTitle = pbs.dialogControl.dt.getNextTutorialSubTitle(t);
        pbs.tutorialControl.tutorialText = pbs.dialogControl.dt.getNextTutorialDialog(t);
        
        if(rep != null) {
            pbs.tutorialControl.tutorialText = pbs.tutorialControl.tutorialText.Replace("*", rep);
        }
        pbs.tutorialControl.setNonUrgentMessageDelay();
    }
    /// <summary>
    /// Menu IDs 5, 6, 8 and 9 set here are passed as they are to mc.openMenu by updateMenuControl.
    /// </summary>
    public void activateScreenshotPanel() {
        menuActivated = 5;
    }
    public void activateTownHallMenu() {
        closeTheUI();
        pbs.resetMouse();
        menuActivated = 6;
    }
    public void activateCapitalProjectsMenu() {
        closeTheUI();
        pbs.resetMouse();
        menuActivated = 8;
    }
    public void activateBankBalanceMenu() {
        closeTheUI();
        pbs.resetMouse();
        menuActivated = 9;
    }
    /// <summary>
    /// Closes the panel, resets the menu buttons and holds off input for 2 s before queueing its
    /// menu.
    /// </summary>
    public void activateFBMenu() {
        closeTheUI();
        pbs.resetMouse();
        pbs.menuControl.delayBeforeInput = Time.time + 2f;
        pbs.menuControl.resetButtons();
        menuActivated = (int)MenuControl.Menus.FACEBOOK_MENU;
    }

	/// <summary>
	/// Per-frame handling of the HUD buttons and panel states, run from testUITaps; does nothing
	/// while a popup is on.
	/// </summary>
	void updateMenuControl() {
		if(mc.isPopupOn()) {
			return;
		}
		
        // Review and food buttons slide away when there is nothing to review, the panel is open or
        // a feature is being placed; the beauty meter slides away when the panel is open, a
        // feature is being placed or the town store is up.
        if(pbs.menuControl.reviewListTot == 0 || uiYPos >= 1f || pbs.tfc.placingFeature) {
			reviewListButtonX = Mathf.Lerp(reviewListButtonX, -200 * xoff, 0.1f);
			foodButtonX = Mathf.Lerp(foodButtonX, -100 * yoff, 0.1f);
        } else {
            reviewListButtonX = Mathf.Lerp(reviewListButtonX, 0 * xoff, 0.1f);
            foodButtonX = Mathf.Lerp(foodButtonX, 0 * xoff, 0.1f);
        }
        
        if(uiYPos >= 1f || pbs.tfc.placingFeature || pbs.townFeatureUI.townStoreUIOn) {
            beautyButtonX = Mathf.Lerp(beautyButtonX, -200 * xoff, 0.1f);
        } else {
            beautyButtonX = Mathf.Lerp(beautyButtonX, 8 * xoff, 0.1f);
        }
		reviewButton.pixelInset = new Rect(reviewListButtonX * xoff, Screen.height - 150 * yoff, 80 * xoff, 60 * yoff); 
        foodIcon.pixelInset = new Rect(8 * xoff + beautyButtonX * xoff, Screen.height - 226 * yoff, 64 * xoff, 64 * yoff); 
        
        // The time-cheat button exists only with debug setting 2; otherwise it is parked off
        // screen.
        if(pbs.menuControl.debugSet[2] == 1) {
		    timeCheatButton.pixelInset = new Rect(Screen.width - 80 * xoff, Screen.height - 200 * yoff, 80 * xoff, 60 * yoff); 
        } else {
		    timeCheatButton.pixelInset = new Rect(10000, 0, 0, 0); 
        }
		
		// Buttons respond only when no competing screen, panel, post or speech dialog is active.
		// Each one closes the town feature UI where needed and sets menuActivated instead of
		// opening its menu directly.
		if(pbs.menuControl.getOpenMenu() != MenuControl.Menus.SUCCESSOR_MENU && 
				!pbs.mayorAdoptionControl.mayorAdoptionScreenOn &&
					!pbs.mayorAdoptionControl.successionAdoptionScreenOn && 
						!storageOpen && !pbs.debugOn && 
							!donateOpen && !pbs.storeInteractionControl.sellOpen && 
								!pbs.menuControl.postToFacebook && !pbs.menuControl.postToTwitter && 
									!pbs.speechDialogOn) {
            // The beauty meter's tap area sits higher when pbs.getIsIpad() is true, at 250*yoff
            // instead of 150*yoff.
            if(pbs.getIsIpad()) {
                if(beautyButtonX > 0 && testAreaTappedOnce(0, 250 * yoff, 100 * xoff, 200 * yoff)) {
                    pbs.townFeatureUI.closeUI();
                    menuActivated = (int)MenuControl.Menus.TOWN_BEAUTY_MENU;
                    setHudActive();
                }
            } else if(beautyButtonX > 0 && testAreaTappedOnce(0, 150 * yoff, 100 * xoff, 200 * yoff)) {
                pbs.townFeatureUI.closeUI();
                menuActivated = (int)MenuControl.Menus.TOWN_BEAUTY_MENU;
                setHudActive();
            }
            if(testIconTapped(foodIcon, 32f)) {
                pbs.townFeatureUI.closeUI();
                menuActivated = (int)MenuControl.Menus.FOOD_MENU;
                setHudActive();
            }
			if(testIconTapped(reviewButton, 32f)) {
                pbs.townFeatureUI.closeUI();
                pbs.menuControl.createReviewList();
				menuActivated = (int)MenuControl.Menus.REVIEW_MENU;
                setHudActive();
				
			}
            
            if(testIconTapped(timeCheatButton, 32f)) {
                pbs.timeAdvance();
                setHudActive();
            }

            if(testIconTapped(coinsButton, 32f)) {

                pbs.townFeatureUI.closeUI();
                pbs.iapControl.getIAPList();
				menuActivated = (int)MenuControl.Menus.COINS_MENU;
                setHudActive();
            }
            
            // The camera button takes a full screenshot and clears any pending post state.
            if(!pbs.menuControl.isMenuOpen() && testIconTapped(cameraButton, 32f)) {
				pbs.menuControl.postToFacebook = false;
				pbs.menuControl.postToTwitter = false;
				pbs.fb.postTimeout = 0f;
				pbs.menuControl.message = string.Empty;
				pbs.captureScreenShot.initFullScreenShot();
                pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CAMERA_SHUTTER);
                setHudActive();
            }
            

            if(testIconTapped(menuButton, 32f)) {
                pbs.townFeatureUI.closeUI();
                menuActivated = (int)MenuControl.Menus.PAUSE_MENU;
                pbs.swrve.sendAllEvents();
                setHudActive();
            }
        }
        
        // Menu hand-off: the panel closes, the HUD slides off once the panel is below 64, and the
        // menu opens only after the slide passes -180*yoff, near its -200*yoff end.
        if(menuActivated >= 0 || pbs.mayorAdoptionControl.mayorSummaryScreenOn) {
            closeTheUI();
            
            if(uiYPos < 64) {
                slideOffHUD = true;
                if(uiSlideOff < (-180 * yoff)) {
                    mc.openMenu((MenuControl.Menus)menuActivated);
                }
            }
        } else if(!mc.isMenuOpen()) {
            // Clears the slide-off once no menu is open.
            slideOffHUD = false;
        }
        
	    // Storage switches on only when the panel is within 64 of its stop. Once deactivated, the
	    // panel closes while storage is sliding out between 400 and 480*xoff.
	    if(storageActivated) {
	        if(uiYPos > uiOpenStopPos - 64f) {
	            storageOpen = true;
	        }
	    } else if(storagePanelXScroll > (400 * xoff) && storagePanelXScroll < (480 * xoff)) {
	        closeTheUI();
	        
	    }

		// Close button near the storage panel's lower right.
		if(storageOpen && testAreaTapped(storagePanelX + storagePanelWidth - (150 * xoff), storagePanelY + storagePanelHeight - (100 * yoff), 64 * xoff, 64 * yoff)) {
		    storageActivated = false;
		    storageOpen = false;
		    pbs.closeStorage();
            setHudActive();
		}
	    
        
        // Donate follows the same open and close timing as storage.
        if(donateActivated) {
            if(uiYPos > uiOpenStopPos - 64f) {
                donateOpen = true;
                setHudActive();
            }
        } else if(donatePanelXScroll > (400 * xoff) && donatePanelXScroll < (480 * xoff)) {
            closeTheUI();
            
        }
		// Closing the donate panel also clears the placed item and its labels.
		if(donateOpen && testAreaTapped(donatePanelX + donatePanelWidth - (128 * xoff), donatePanelY + donatePanelHeight - (64 * yoff), 128 * xoff, 80 * yoff)) {
			donateActivated = false;
			donateOpen = false;
            donatedItemID = -1;
            donateText.gameObject.SetActive(false);
            donateOnlyText.gameObject.SetActive(false);
            donatedItem.gameObject.SetActive(false);
            setHudActive();
		}
		// The sell panel follows the same timing, using its own scroll value.
		if(pbs.storeInteractionControl.sellActivated) {
			if(uiYPos > uiOpenStopPos - 64f) {
				pbs.storeInteractionControl.sellOpen = true;
			}
		} else if(pbs.storeInteractionControl.sellPanelXScroll > (400 * xoff) && pbs.storeInteractionControl.sellPanelXScroll < (480 * xoff)) {
			closeTheUI();
			
		}
	}
    
    /// <summary>
    /// Hides the HUD but leaves the menu, coins and camera buttons in place; the panel closes and
    /// slides 400*yoff down.
    /// </summary>
    public void turnOffHUDKeepCoins() {
        hudOn = false;
        uiSlideOff = -400f * yoff;
        beautyIcon.enabled = false;
        foodIcon.enabled = false;
        magnify.enabled = false;
        beautyValue.enabled = false;
        closeTheUI();
    }
    
	/// <summary>
	/// Hides the HUD and its buttons and moves it 400*yoff down; input is ignored while hudOn is
	/// false.
	/// </summary>
	public void turnOffHUD() {
		hudOn = false;
		uiSlideOff = -400f * yoff;
        menuButton.enabled = false;
        coinsButton.enabled = false;
        cameraButton.enabled = false;
        reviewButton.enabled = false;
        coinsAmount.enabled = false;
        magnify.enabled = false;
        beautyIcon.enabled = false;
        foodIcon.enabled = false;
        beautyValue.enabled = false;
	}
	/// <summary>
	/// Brings the buttons back, starts the slide from -200*yoff and resets the clothes-store avatar
	/// rise.
	/// </summary>
	public void turnOnHUD() {
		hudOn = true;
		uiSlideOff = -200f * yoff;
        uiYPos3 = 0f;
        menuButton.enabled = true;
        coinsButton.enabled = true;
        cameraButton.enabled = true;
        reviewButton.enabled = true;
        coinsAmount.enabled = true;
        beautyIcon.enabled = true;
        beautyValue.enabled = true;
        foodIcon.enabled = true;
	}
	
    /// <summary>
    /// Buy value of an item. Tools are worth nothing once worn (when a slot c is given); other
    /// prices come from the owning controllers or fixed amounts, coins are worth their type, and
    /// unlisted categories are worth 0.
    /// </summary>
    public int getObjectValue(int c, int id, int type) {
        switch(id) {
            case (int)UIObjectID.TOOL:
                if(c >= 0 && uiIconUsed[c] > 0) {
                    return 0;
                }
                return pbs.townFeatureUI.getToolItemCost(type);
            case (int)UIObjectID.VEGSEEDPACKS:
                return 15;
            case (int)UIObjectID.SEED:
                return pbs.plantControl.getSeedValue(type);
            case (int)UIObjectID.PLANT:
                return pbs.plantControl.getPlantValue(type);
            case (int)UIObjectID.BUG:
                return pbs.aic.getBugValue(type);
            case (int)UIObjectID.FURNITURE:
                return pbs.townFeatureUI.getFurnitureItemCost(type);
            case (int)UIObjectID.MISCROOM:
                return pbs.townFeatureUI.getMiscItemCost(type);
            case (int)UIObjectID.WALLPAPER:
                return pbs.townFeatureUI.getWallpaperItemCost(type);
            case (int)UIObjectID.FLOORING:
                return pbs.townFeatureUI.getFlooringItemCost(type);
            case (int)UIObjectID.MINERAL:
                return pbs.mineralControl.getMineralValue(type);
            case (int)UIObjectID.COIN:
                return type;
            case (int)UIObjectID.SCROLL:
                return 0;
            case (int)UIObjectID.GARDENING:
                return 50 * (type+1);
            case (int)UIObjectID.PAINTING:
                return pbs.townFeatureUI.getArtworksCost(type);
			case (int)UIObjectID.DEED:
				return pbs.townFeatureUI.getHouseUpgradeCost();
			case (int)UIObjectID.ADOPT:
				return 0;
			case (int)UIObjectID.DEMOLITION:
				return 100;
            case (int)UIObjectID.LOTTERY_TICKET:
                return 10;
            case (int)UIObjectID.LUCKY_CHARM:
            case (int)UIObjectID.GLASSES_CASE:
                return 0;
            case (int)UIObjectID.MALECLOTHES:
            case (int)UIObjectID.FEMALECLOTHES:
                return pbs.townFeatureUI.getClothingCost(id, type);
        }
        return 0;
    }
    /// <summary>
    /// Sale value: half the buy price for tools, seeds, furniture, misc items, wallpaper, flooring,
    /// paintings and clothes (integer division, so 75 gives 37); full value for plants, bugs and
    /// minerals. Fruit and veg: type 6 sells for 100, APPLE and up for 25, lower types for 10.
    /// </summary>
    public int getObjectSaleValue(int c, int id, int type) {
        switch(id) {
			case (int)UIObjectID.TOOL:
				if(c >= 0 && uiIconUsed[c] > 0) {
					return 0;
				}
                return pbs.townFeatureUI.getToolItemCost(type) / 2;
            case (int)UIObjectID.FRUITANDVEG:
                if(type == 6) {
                    return 100;
                } else if(type >= (int)UIFruitAndVegID.APPLE) {
                    return 25;
                } else {
                    return 10;
                }
            case (int)UIObjectID.SEED:
                return pbs.plantControl.getSeedValue(type) / 2;
            case (int)UIObjectID.PLANT:
                return pbs.plantControl.getPlantValue(type);
            case (int)UIObjectID.BUG:
                return pbs.aic.getBugValue(type);
            case (int)UIObjectID.FURNITURE:
                return pbs.townFeatureUI.getFurnitureItemCost(type) / 2;
            case (int)UIObjectID.MISCROOM:
                return pbs.townFeatureUI.getMiscItemCost(type) / 2;
            case (int)UIObjectID.WALLPAPER:
                return pbs.townFeatureUI.getWallpaperItemCost(type) / 2;
            case (int)UIObjectID.FLOORING:
                return pbs.townFeatureUI.getFlooringItemCost(type) / 2;
            case (int)UIObjectID.MINERAL:
                return pbs.mineralControl.getMineralValue(type);
            case (int)UIObjectID.COIN:
                return type;
            case (int)UIObjectID.SCROLL:
                return 0;
            case (int)UIObjectID.GARDENING:
                return 25;
            case (int)UIObjectID.PAINTING:
                return pbs.townFeatureUI.getArtworksCost(type) / 2;
			case (int)UIObjectID.DEED:
				return pbs.townFeatureUI.getHouseUpgradeCost();
			case (int)UIObjectID.ADOPT:
				return 0;
            case (int)UIObjectID.GLASSES_CASE:
                return 10;
			case (int)UIObjectID.DEMOLITION:
				return 50;
            case (int)UIObjectID.MALECLOTHES:
            case (int)UIObjectID.FEMALECLOTHES:
                return pbs.townFeatureUI.getClothingCost(id, type) / 2;
        }
        return 0;
    }
    /// <summary>
    /// Rarity 0–3, used by showIconID for text colour. MODERN furniture is 1 in colour 1 and 2 in
    /// colours 0 and 2; CHIC furniture is 1 in colours 5 and 6; other furniture uses the table
    /// value. Gardening items are type + 1.
    /// </summary>
    public int getObjectRarity(int c, int id, int type, int col) {
        switch(id) {
            case (int)UIObjectID.TOOL:
                return 0;
            case (int)UIObjectID.SEED:
                return pbs.plantControl.getPlantRarity(type);
            case (int)UIObjectID.PLANT:
                return pbs.plantControl.getPlantRarity(type);
            case (int)UIObjectID.BUG:
                return pbs.aic.getInsectRarity(type);
            case (int)UIObjectID.FURNITURE:
		        int rar = pbs.townFeatureUI.getFurnitureItemRarity(type);
		        if(pbs.townFeatureUI.getFurnitureDesign(type) == TownFeatureUI.MODERN) {
		            if(col == 1) {
		                return 1;
                    } else if(col == 2 || col == 0) {
                        return 2;
                    }
		        }
		        if(pbs.townFeatureUI.getFurnitureDesign(type) == TownFeatureUI.CHIC) {
		            if(col == 5 || col == 6) {
		                return 1;
		            }
		        }
                return rar;
            case (int)UIObjectID.MISCROOM:
                return pbs.townFeatureUI.getMiscItemRarity(type);
            case (int)UIObjectID.WALLPAPER:
                return pbs.townFeatureUI.getWallpaperItemRarity(type);
            case (int)UIObjectID.FLOORING:
                return pbs.townFeatureUI.getFlooringItemRarity(type);
            case (int)UIObjectID.MINERAL:
                return pbs.mineralControl.getMineralRarity(type);
            case (int)UIObjectID.COIN:
                return 0;
            case (int)UIObjectID.SCROLL:
                return 0;
            case (int)UIObjectID.GARDENING:
                return type+1;
            case (int)UIObjectID.PAINTING:
                return pbs.townFeatureUI.getArtworksRarity(type);
			case (int)UIObjectID.DEED:
				return 0;
			case (int)UIObjectID.ADOPT:
				return 0;
			case (int)UIObjectID.DEMOLITION:
				return 0;
            case (int)UIObjectID.MALECLOTHES:
            case (int)UIObjectID.FEMALECLOTHES:
                return pbs.townFeatureUI.getClothingRarity(id, type);
        }
        return 0;
    }
	
    /// <summary>
    /// Checks only this panel and a queued menu. uiIsActive2 also counts open menus, town feature
    /// or store UI, adoption screens and speech dialog; uiIsActive3 is the same without speech
    /// dialog.
    /// </summary>
    public bool uiIsActive() {
        if(UIOpen) {
            return true;
        }
        if(menuActivated >= 0) {
            return true;
        }
        if(uiYPos >= 1f) {
            return true;
        }
        return false;
    }
    public bool uiIsActive2() {
        if(UIOpen) {
            return true;
        }
        if(menuActivated >= 0) {
            return true;
        }
        if(uiYPos >= 1f) {
            return true;
        }
        if(pbs.menuControl.isMenuOpen()) {
            return true;
        }
        if(pbs.townFeatureUI.townFeatureUIOn || pbs.townFeatureUI.townStoreUIOn) {
            return true;
        }
        
		if(pbs.mayorAdoptionControl.childAdoptionScreenOn ||
				pbs.mayorAdoptionControl.successionAdoptionScreenOn ||
				pbs.mayorAdoptionControl.mayorSummaryScreenOn) {
			return true;
		}
        if(pbs.speechDialogOn) {
            return true;
        }
        return false;
    }
    public bool uiIsActive3() {
        if(UIOpen) {
            return true;
        }
        if(menuActivated >= 0) {
            return true;
        }
        if(uiYPos >= 1f) {
            return true;
        }
        if(pbs.menuControl.isMenuOpen()) {
            return true;
        }
        if(pbs.townFeatureUI.townFeatureUIOn || pbs.townFeatureUI.townStoreUIOn) {
            return true;
        }
        
		if(pbs.mayorAdoptionControl.childAdoptionScreenOn ||
				pbs.mayorAdoptionControl.successionAdoptionScreenOn ||
				pbs.mayorAdoptionControl.mayorSummaryScreenOn) {
			return true;
		}
        return false;
    }
    /// <summary>
    /// Counts only menus and screens outside this panel.
    /// </summary>
    public bool isMenuActive() {
        if(pbs.menuControl.isMenuOpen()) {
            return true;
        }
        if(pbs.townFeatureUI.townFeatureUIOn || pbs.townFeatureUI.townStoreUIOn) {
            return true;
        }
        
		if(pbs.mayorAdoptionControl.childAdoptionScreenOn ||
				pbs.mayorAdoptionControl.successionAdoptionScreenOn ||
				pbs.mayorAdoptionControl.mayorSummaryScreenOn) {
			return true;
		}
        return false;
    }
    /// <summary>
    /// Adds a collected item and starts it flying from its world position to its slot, with the
    /// real icon hidden until arrival. If the pockets are full, nothing is added or animated.
    /// Counts above one are kept only for seed packs; wear is set, and useTool refreshes a tool's
    /// texture.
    /// </summary>
    public void initUIIconMove(Vector3 pos, int id, int type, int col, int used, int count) {
        
        Debug.Log("initUIIconMove = " + count);
        uiIconMoveID = id;
        uiIconMoveType = type;
        uiIconMove.color = pbs.townFeatureUI.getIconColor(col);
        uiIconMoveSize = 32f * xoff;
        uiIconMoveUsed = used;
        uiIconMoveCount = count;

        Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
        uiIconMoveX = screenPos.x;
        uiIconMoveY = screenPos.y;
        int i = addObjectToInventory((UIObjectID)id, type, false, col);
        if(i == -1) {
            return;
        }
        
        if(id != (int)UIObjectID.VEGSEEDPACKS && count > 1) {
            count = 1;
        }
        uiIconId = i;
        uiIconMovePhase = 1;
        uiIcons[i].enabled = false;
        uiIconUsed[i] = used;
        uiIconCount[i] = count;
        useTool(i);
    }
    /// <summary>
    /// Each frame the flying copy moves halfway to its target and grows toward 64*xoff, stopping
    /// when within 0.2 px in X: 400 px away takes 11 frames (400 / 2^11 ≈ 0.2). A target below the
    /// screen, as for panel cells while the panel is closed, is replaced by the pull tab.
    /// </summary>
    void updateUIIconMove() {
        if(uiIconMovePhase == 0) {
            uiIconMove.gameObject.SetActive(false);
            return;
        }
        uiIconMoveToX = uiIcons[uiIconId].pixelInset.x;
        uiIconMoveToY = uiIcons[uiIconId].pixelInset.y;
        if(uiIconMoveToY < 0) {
            uiIconMoveToX = uiPullTabXPos;
            uiIconMoveToY = uiPullTabYPos;
        }
        
        uiIconMove.gameObject.SetActive(true);
        uiIconMove.texture = getToolTexture(uiIconMoveID, uiIconMoveType);
        Rect r = new Rect(uiIconMoveX, uiIconMoveY, uiIconMoveSize, uiIconMoveSize); 
        uiIconMove.pixelInset = r;
        
        uiIconMoveX = Mathf.Lerp(uiIconMoveX, uiIconMoveToX, 0.5f);
        uiIconMoveY = Mathf.Lerp(uiIconMoveY, uiIconMoveToY, 0.5f);
        uiIconMoveSize = Mathf.Lerp(uiIconMoveSize, 64 * xoff, 0.5f);
        if(Mathf.Abs(uiIconMoveX - uiIconMoveToX) < 0.2f) {
            uiIcons[uiIconId].enabled = true;
            uiIconMovePhase = 0;
        }
    }

    /// <summary>
    /// Raw data values of slot i, as stored by addObjectToInventoryWithData or restoreUI.
    /// </summary>
    public long getIconData1(int i) {
        return uiIconData1[i];
    }
	public int getIconData2(int i) {
        return uiIconData2[i];
    }
    
    /// <summary>
    /// Finds, consumes and returns a clothing bottom. Clothing types list tops first (0 up to the
    /// top count) and bottoms after, so the result is the type minus the top count; with 10 tops,
    /// type 13 returns bottom 3. Returns -1 if none is found.
    /// </summary>
    public int findClothingBottomInInventory(bool male) {
        int i;
        int m;
        if(male) {
            for(i = 0; i < uiIconID.Length; i++) {
                if(uiIconID[i] == (int)UIObjectID.MALECLOTHES && 
                        uiIconTypeID[i] >= pbs.playerOPC.cg.getMaleTopCombosLength() && 
                            uiIconTypeID[i] < pbs.playerOPC.cg.getMaleTopCombosLength() + pbs.playerOPC.cg.getMaleBottomCombosLength()) {
                    m = uiIconTypeID[i] - pbs.playerOPC.cg.getMaleTopCombosLength();
                    consumeTool(i);
                    return m;
                }
            }
        } else {
            for(i = 0; i < uiIconID.Length; i++) {
                if(uiIconID[i] == (int)UIObjectID.FEMALECLOTHES && 
                        uiIconTypeID[i] >= pbs.playerOPC.cg.getFemaleTopCombosLength() && 
                            uiIconTypeID[i] < pbs.playerOPC.cg.getFemaleTopCombosLength() + pbs.playerOPC.cg.getFemaleBottomCombosLength()) {
                    m = uiIconTypeID[i]  - pbs.playerOPC.cg.getFemaleTopCombosLength();
                    consumeTool(i);
                    return m;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Same search for tops, whose type is returned unchanged.
    /// </summary>
    public int findClothingTopInInventory(bool male) {
        int i;
        int m;
        if(male) {
            for(i = 0; i < uiIconID.Length; i++) {
                if(uiIconID[i] == (int)UIObjectID.MALECLOTHES && 
                        uiIconTypeID[i] < pbs.playerOPC.cg.getMaleTopCombosLength()) {
                    m = uiIconTypeID[i];
                    consumeTool(i);
                    return m;
                }
            }
        } else {
            for(i = 0; i < uiIconID.Length; i++) {
                if(uiIconID[i] == (int)UIObjectID.FEMALECLOTHES && 
                        uiIconTypeID[i] < pbs.playerOPC.cg.getFemaleTopCombosLength()) {
                    m = uiIconTypeID[i];
                    consumeTool(i);
                    return m;
                }
            }
        }
        return -1;
    }
    
    
    
    
    /// <summary>
    /// Adds coins, starts the glow, plays two sounds, saves everything and adds the amount to the
    /// current portrait's money stat. Zero amounts, and any amount while the mayor adoption screen
    /// shows, are ignored.
    /// </summary>
    public void addToCoins(int amount) {
        if(amount == 0) {
            return;
        }
		if(pbs.mayorAdoptionControl.mayorAdoptionScreenOn) {
			return;
		}
        coinGlowExpand = 1.0f;
        
        coins += amount;
        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_COIN_COLLECT);
        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_CASH);
        pbs.bigSaveAll();
        if(pbs.portraitGrabber.totalPortraits > 0) {
            pbs.portraitGrabber.pmStats[pbs.portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALMONEY] += amount;
        }
    }
    
    /// <summary>
    /// Deducts and saves if affordable. Otherwise it shows the can't-afford message, which
    /// updateMessages turns into the coins menu when the message expires.
    /// </summary>
    public bool spendCoins(int amount) {
        if(coins >= amount) {
            coins -= amount;
            pbs.bigSaveAll();
            return true;
        }
        showMessage(pbs.dialogControl.dt.cantAffordItem, 2.0f, false);
        return false;
    }
    
    /// <summary>
    /// Affordability check only; shows the same message when short.
    /// </summary>
    public bool hasCoins(int amount) {
        
        if(coins >= amount) {
            return true;
        }
        showMessage(pbs.dialogControl.dt.cantAffordItem, 2.0f, false);
        return false;
    }
    public bool hasCoinsNoPopup(int amount) {
        
        if(coins >= amount) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Queues the coins menu and clears the action text.
    /// </summary>
    public void activateCoinsMenu() {
		menuActivated = (int)MenuControl.Menus.COINS_MENU;
		setHudActive();
		actiontext.text = string.Empty;
    }
    
    /// <summary>
    /// Keeps messageOn in step with messageTime and eases the banner to 0 or 550*yoff below with
    /// SmoothDamp over about 0.1 s. When a message containing "can't afford" expires, the coins
    /// menu is queued.
    /// </summary>
    void updateMessages() {
        
        if(messageTime > Time.time) {
            messageOn = true;
        } else {
            messageOn = false;
            if(actiontext.text.Contains("can't afford")) {
                pbs.townFeatureUI.closeUI();
                pbs.iapControl.getIAPList();
				menuActivated = (int)MenuControl.Menus.COINS_MENU;
				setHudActive();
				actiontext.text = string.Empty;
            }
        }
        if(messageOn) {
            actiontext.text = messageText;
            actiontext2.text = messageText2;
			messageBannerY = Mathf.SmoothDamp(messageBannerY, 0, ref mbv, 0.1f);
        } else {
            messageBannerY = Mathf.SmoothDamp(messageBannerY, -550 * yoff, ref mbv, 0.1f);
        }
    }
    
    /// <summary>
    /// Starts a 1.8 s pulse: the plus icon grows by up to 20 px following sin over 0–180 degrees at
    /// 100 degrees per second.
    /// </summary>
    public void boostBeautyLevel() {
        boostActive = true;
        boostBeauty = 0;
        boostBeautyCount = 0;
        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_BEAUTY_UP);
    }
    
    /// <summary>
    /// The same pulse shrinking the minus icon.
    /// </summary>
    public void reduceBeautyLevel() {
        reduceActive = true;
        reduceBeauty = 0;
        boostBeautyCount = 0;
        pbs.sfx.playSoundFX(SoundFXController.fx.SFX_BEAUTY_DOWN);
    }
    
    /// <summary>
    /// Draws the vertical beauty meter: a 120*yoff bar split into red (up to the previous NPC
    /// mark), yellow (up to the next NPC mark) and green, plus an arrow at the current beauty, an
    /// icon at the next NPC mark and the pulsing plus and minus icons. Values are percentages.
    /// Example with yoff 1 and beauty 50: the arrow centre is 50 + 224 + 120 - 60 = 334 px from the
    /// top.
    /// </summary>
    void drawBeautyLevel() {
        if(boostActive) {
            boostBeauty = Mathf.Sin(boostBeautyCount * Mathf.Deg2Rad) * 20;
            boostBeautyCount += Time.deltaTime * 100;
            if(boostBeautyCount >= 180) {
                boostActive = false;
                boostBeautyCount = 0;
                boostBeauty = 0;
            }
            
        }
        if(reduceActive) {
            reduceBeauty = -Mathf.Sin(boostBeautyCount * Mathf.Deg2Rad) * 20;
            boostBeautyCount += Time.deltaTime * 100;
            if(boostBeautyCount >= 180) {
                reduceActive = false;
                boostBeautyCount = 0;
                reduceBeauty = 0;
            }
            
        }
        Rect r;
        
		float xg = beautyButtonX * xoff + 50 * xoff;
		float xb = beautyButtonX * xoff + 20 * xoff;
		
		float gy = 50f * yoff;
        float bv = pbs.currentTownBeautyValue / 100f;
        float bbr = pbs.getNextNPCTime() / 100f;
        float bpr = pbs.getPrevNPCTime() / 100f;
        
        float bs = 224 * yoff + (120f * yoff) - (120f * yoff * bv);
        float br  = (120f * yoff * bpr);
        float be = (120f * yoff * bbr);
        float be2 = 120f * yoff - be;
		float iy = gy + bs;
        
        float by = gy + 224 * yoff + (120f * yoff) - (120f * yoff * bbr);
        float bx = gy + 224 * yoff + (120f * yoff) - (120f * yoff * bpr);
        GUI.color = new Color(1, 0, 0, 0.75f);
        r = new Rect(xb, bx, 24 * xoff, br);
        GUI.DrawTexture(r, beautyLevel);
        GUI.color = new Color(1, 1, 0, 0.75f);
        r = new Rect(xb, by, 24 * xoff, be - br);
        GUI.DrawTexture(r, beautyLevel);
        GUI.color = new Color(0, 1, 0, 0.75f);
        r = new Rect(xb, gy + 224 * yoff, 24 * xoff, be2);
        GUI.DrawTexture(r, beautyLevel);
        GUI.color = new Color(0, 0, 0, 1);
        r = new Rect((float)(xb - 2 * xoff), (float)((iy - 16 * yoff)), 36 * xoff, 32 * yoff);
        GUI.DrawTexture(r, beautyLevelArrow);
        GUI.color = new Color(1, 1, 1, 1);

        r = new Rect(xg, by - 12 * yoff, 24 * xoff, 24 * yoff);
        GUI.DrawTexture(r, beautyNextNPC);
        
        GUI.color = new Color(1, 1, 1, 1);
        r = new Rect(beautyButtonX * xoff-boostBeauty/2.0f, gy + (175f * yoff) - boostBeauty/2.0f, (64 + boostBeauty) * xoff, (64 + boostBeauty) * yoff);
        GUI.DrawTexture(r, beautyPos);
        GUI.color = new Color(1, 1, 1, boostBeauty/20.0f);
        GUI.DrawTexture(r, coinGlow);
        GUI.color = new Color(1, 1, 1, 1);
        r = new Rect(beautyButtonX * xoff+reduceBeauty/2.0f, gy + (325f * yoff)+reduceBeauty/2.0f, (64 - reduceBeauty) * xoff, (64 - reduceBeauty) * yoff);
        GUI.DrawTexture(r, beautyNeg);
    }
    
    /// <summary>
    /// Draws the lottery ticket beside the beauty meter when the HASLOTTERYTICKET preference is
    /// set.
    /// </summary>
    void drawLottery() {
        if(!PreviewLabs.PlayerPrefs.GetBool("HASLOTTERYTICKET")) {
            return;
        }
        GUI.color = new Color(1, 1, 1, 1);
        float xg = beautyButtonX * xoff + 110 * xoff;
        float gy = 90f * yoff;
        Rect r = new Rect(xg, gy, 64 * xoff, 64 * yoff);
        GUI.DrawTexture(r, lotteryTicketTexture);
    }
    
    /// <summary>
    /// Draws the banner at messageBannerY with one end strip, then one fill strip per 32*yoff of
    /// height plus one: two lines at yoff 1 give 80 / 32 = 2, so three fill strips. Then it draws
    /// the speaker head and both text lines.
    /// </summary>
    void drawMessageBanner() {
		int i;
        int gy = (int)(32f * yoff);
        float barPos = messageBannerY + messageBannerHeight - gy;
        Rect r = new Rect((Screen.width - messageBannerWidth)/2.0f, barPos, messageBannerWidth, gy);

        GUI.DrawTexture(r, messageBanner);
        for(i = (int)(messageBannerHeight / (float)gy); i >= 0; i--) {
            r.y -= gy;
            GUI.DrawTexture(r, messageBanner2);
        }
        messageBoxStyle.fontSize = (int)(36f * xoff);
        messageBoxStyle.alignment = TextAnchor.UpperCenter;
        
        Rect r2 = new Rect((Screen.width - messageBannerWidth)/2.0f + (messageBannerWidth * 0.95f), 
        		messageBannerY * 1.5f, 
        		106 * xoff, 185*yoff);
        GUI.DrawTexture(r2, messageHead.texture);

        	
        Rect labelRect = new Rect((Screen.width / 2 - 500), 
        		messageBannerY + 4f, 
        		1000, 
        		100);
        GUI.Label(labelRect, actiontext.text, messageBoxStyle);
        labelRect = new Rect((Screen.width / 2 - 500), 
        		messageBannerY + 4f + (36 * yoff), 
        		1000, 
        		100);
        GUI.Label(labelRect, actiontext2.text, messageBoxStyle);
        
        
        
        
        // Construction countdown, shown only for the player's plot when under ten minutes remain
        // and no rebuild is flagged; it eases off screen while other UI or a message is up.
        // Example: 125 s left reads 0:02:05.
        if(pbs.tfc.getPlayerBuildingPlot() != null) {
            BuildingPlotControl bpc = pbs.tfc.getPlayerBuildingPlot().GetComponent<BuildingPlotControl>();
            if(bpc.constructionComplete) {
                return;
            }
            if(PreviewLabs.PlayerPrefs.GetBool("HouseRebuild")) {
                return;
            }
            long s = bpc.getConstructionTimeLeft();
            if(s >= 10 * 60) {
                return;
            }
            if(s < 0) {
                s = 0;
            }
            float bx = Screen.width / 2;
            float by = 40f * yoff;
            if(uiIsActive2() || messageOn) {
                
                countdownY = Mathf.Lerp(countdownY, -200 * yoff, 0.1f);
            } else {
                countdownY = Mathf.Lerp(countdownY, 0 * yoff, 0.1f);
            }
            string tx = "0:0"+ s/60 + ":" + (s%60);
            if((s%60)<10) {
                tx = "0:0" + s/60 + ":0" +(s%60);
            }
            messageBoxStyle.fontSize = (int)(30f * xoff);
            messageBoxStyle.alignment = TextAnchor.UpperLeft;
            
            Rect r3 = new Rect((Screen.width - bx)/2.0f, 8 * yoff + countdownY, 
                        bx, 
                        by
                    );
            GUI.DrawTexture(r3, messageBanner2);
            GUI.Label(new Rect(Screen.width/2 - 246 * xoff, 16 * yoff + countdownY, 0, 0), "House construction complete in " + tx, messageBoxStyle);
        }
        
    }
    
    
    /// <summary>
    /// Deselects every slot, switching off any tool among them.
    /// </summary>
    public void disableAllTools() {
        int i;
        for(i = 0; i < MAXICONS; i++) {
            if(uiIconEnabled[i] > 0) {
				if(uiIconID[i] == (int)UIObjectID.TOOL) {
					pbs.enableTool((UIObjectID)uiIconID[i], uiIconTypeID[i], false);
				}
                uiIconEnabled[i] = 0;
            }
        }
    }
    
    /// <summary>
    /// Clears the whole stack of the dragged pocket item and ends the drag.
    /// </summary>
    public void removeDragAndDropObjectSelected() {
        consumeToolNoCountTest(dragAndDropIcon);
        dragAndDropIcon = -1;
    }
    /// <summary>
    /// Clears the slot matched by wasThisObjectTapped.
    /// </summary>
    public void removeObjectTapped() {
        consumeToolNoCountTest(handOverObjectForRemoval);
        handOverObjectForRemoval = -1;
    }
    
    public void setUIIconCount(int i, int count) {
        uiIconCount[i] = count;
    }
	
    /// <summary>
    /// Consumes one count from every delivery item.
    /// </summary>
    public void fiveOClockReset() {
        int i;
        
        for(i = 0; i < uiIconIsFedex.Length; i++) {
            if(uiIconIsFedex[i] > 0) {
                consumeTool(i);
            }
        }
    }
    
    /// <summary>
    /// foodIcons is indexed by value.
    /// </summary>
    public void setFoodIcon(int value) {
        foodIcon.texture = foodIcons[value];
    }
}
