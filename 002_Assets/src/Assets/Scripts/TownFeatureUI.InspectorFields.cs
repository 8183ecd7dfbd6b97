/*
 * Holds the state of the TownFeatureUI component. Its public fields are textures, GUITexture and
 * GUIText elements, prefab references and flags, and Unity shows them in the Inspector and
 * serializes them. Its private fields track panel position, touch dragging, horizontal scroll
 * momentum, the selected category and box, and purchase progress, and only the class's own code
 * can change them. No logic is declared here.
 */
using UnityEngine;

public partial class TownFeatureUI : MonoBehaviour{
	
	/// <summary>
	/// Other scripts can set these public flags, and so can the Inspector. They have no
	/// initializer, so they start false until one of those sets them.
	/// </summary>
	public bool townFeatureUIOn;
	public bool townStoreUIOn;
	public bool clothesStoreOn;
	public bool fiveoclockresetstore;
	public bool fiveoclockresetclothes;
	
	/// <summary>
	/// Scene objects and assets like this one have to be assigned in the Inspector or by another
	/// script, or they stay unset.
	/// </summary>
	public PlayerBehaviourScript pbs;
	
	public GUITexture uiPanel;
	public GUITexture uiTitle;
	public Texture storeTitle;
	public Texture featureTitle;
	public Texture bankTitle;
	
	public GameObject[] features;
	
	public Texture[] wallpaperTextures;
	public Texture[] flooringTextures;
	public Texture[] gardeningTextures;
	public Texture[] houseTextures;
	public Texture[] artworkTextures;
	
	public GameObject femaleClothingDummy;
	public GameObject maleClothingDummy;
	
	public Texture[] maleClothingTextures;
	public Texture[] femaleClothingTextures;
	public Texture[] maleBottomClothingTextures;
	public Texture[] femaleBottomClothingTextures;
	public Texture[] maleTextures;
	public Texture[] femaleTextures;
	
	public GameObject[] maleHairStyles;
	public GameObject[] femaleHairStyles;
	
	public Texture[] storeCategoryTextures;
	public Texture[] femaleClothesCategoryTextures;
	public Texture[] maleClothesCategoryTextures;
	
	public Texture[] featureCategoryTextures;
	public Texture[] bankCategoryTextures;
	public Texture[] houseLayoutTextures;
	
	public GameObject[] furnitureItems;
	public GameObject[] toolItems;
	public Texture[] toolTextures;
	public GameObject wallpaperItem;
	public GameObject flooringItem;
	public GameObject gardeningItem;
	public GameObject plantItem;
	public GameObject houseItem;
	public GameObject[] pictureFrames;
	public GameObject[] houses;
	public GameObject[] housesWithPlots;
	public GameObject[] miscBillboardItems;
	public GameObject[] interiorRoomLayouts;
	public GameObject[] doorBlockers;
	
	public Texture[] furnitureIcons;
	public Texture[] miscIcons;
	public Texture[] maleClothesIcons;
	public Texture[] femaleClothesIcons;
	
	public GUITexture[] categoryBox;
	public GUITexture[] categoryBoxStore;
	public GUITexture[] categoryBoxBank;
	public GUITexture buyButton;
	public GUITexture tryButton;
	public GUITexture confirmButton;
	public GUITexture cancelButton;
	
	public GameObject[] uiBox;
	
	public GUIText[] textTitle;
	public GUIText[] textCost;
	public GUIText featureDescription;
	
	/// <summary>
	/// The explicit 0 and false initializers here match the defaults C# already gives fields of
	/// these types.
	/// </summary>
	private float featureDescriptionTimer = 0;
	
	private bool bigInform = false;
	
	public Camera featuresCamera;
	
	private float uiPanelX;
	private float uiPanelY;
	
	private float buyButtonX;
	private float buyButtonY;
	private float buyButtonWidth;
	private float buyButtonHeight;
	
	private float xoff;
	private float yoff;
	
	private bool mousedown;
	/// <summary>
	/// Vector3 is a struct, so these touch positions start at (0,0,0) instead of null, before any
	/// input is recorded.
	/// </summary>
	private Vector3 touchStart;
	private Vector3 touchContinue;
	private Vector3 ptouchContinue;
	private Vector3 touchDiff;
	
	private bool dragging;
	private float dragAmountX;
	private float momentumX;
	private float totalXScroll;
	private float ptotalXScroll;
	
	/// <summary>
	/// Without SerializeField, Unity does not serialize private arrays, so ps here and category
	/// further down stay null until the class's code assigns them.
	/// </summary>
	private ParticleSystem[] ps;
	
	private int closestBox;
	private int currentCat;
	private int buyingProcess;
	private int chosenItem;
	
	public float uiYPos;
	
	/// <summary>
	/// HideInInspector hides this field in the Inspector, but it stays public for other scripts and
	/// is still serialized.
	/// </summary>
	[HideInInspector]
	public int playerHouseStyle;
	
	private bool uiClose;
	private int[] category;
	
	private bool hasStarted;
	private bool itemsMade;

	private bool bankOn = false;
	private bool houseInteriorComplete;
	
	/// <summary>
	/// These private int fields start at 0 because C# zero-initializes fields.
	/// </summary>
	private int wallpaperListPnt;
	private int flooringListPnt;
	private int miscItemsListPnt;
	private int furnItemsListPnt;
	private int artworkItemsListPnt;
	private int travellerItemsListPnt;
	private int clothingItemsListPnt;
	
	private int wall;
	private int roof;
	private int window;
	private int extras;
	
	private int wallTypeBought;
	private int roofTypeBought;
	private int windowsTypeBought;
	private int extrasBought;
	private int colorTypeBought;
	private int floorDisplayPos;
	private int floorEdgeDisplayPos;
	private int floorBackWallDisplayPos;
	private int shelfDisplayPos;
	private int shelfDisplayBackPos;
	private int storeCopiesPos;
	
	private int oldrandomTop;
	private int oldrandomBottom;
	private int oldrandomSuit;
	private int oldrandomFootwear;
	private int oldrandomGlasses;
	
	/// <summary>
	/// It is public, so it is assigned in the Inspector like the other component references.
	/// </summary>
	public BoxCollider sc;
}
