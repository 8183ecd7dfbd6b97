using UnityEngine;

/// <summary>
/// Applies the chosen house style's textures and colours, swaps window textures for day or night,
/// and makes parts see-through for building.
/// </summary>
public class HouseControl : MonoBehaviour
{
	public PlayerBehaviourScript pbs;
	public GameObject house;
	public GameObject door;
	public GameObject[] windows;
	public GameObject[] extras;
	public Texture[] houseTextures;
	public Texture[] windowTextures;
	public GameObject logCabinDoorWindow;
	public GameObject christmasLights;
	public GameObject halloween;
	public GameObject forSaleSign;

	public houseStyles thisHouseStyle = houseStyles.TOON;
	public houseStyles wallStyle = houseStyles.TOON;
	public houseStyles roofStyle = houseStyles.TOON;
	public houseStyles windowStyle = houseStyles.TOON;
	public houseStyles extrasStyle = houseStyles.TOON; // Extra not in use, extras[] has been modified. This is a place holder.
	public int windowColor;
	/// <summary>
	/// Indexed [window style, windowColor]. Five rows for the five styles before End, and
	/// windowColor must be 0-4.
	/// </summary>
	private Color[,] windowFrameColors = {
		{new Color(0.68235296f,1f,0.8862745f),	new Color(0.88235295f,0.3882353f,0.8862745f ), new Color(0.16470589f,0.59607846f,0.8235294f), new Color(0.5882353f,0.1764706f,0.95686275f), new Color(0.80784315f,0.9372549f,1f)},
		{new Color(0.30980393f,0.57254905f,0.5058824f),new Color(0.8f,0.44313726f,0.24313726f),new Color(0.78039217f,0.28627452f,0.80784315f),new Color(0.30588236f,0.69803923f,0.8901961f),new Color(0.47058824f,0.46666667f,0.5568628f)},
		{new Color(0.21176471f,0.40784314f,0.20392157f),new Color(0.6627451f,0.3882353f,0.1764706f),new Color(1f,0.25882354f,0.91764706f),new Color(0.21568628f,0.53333336f,0.84705883f),new Color(0.19215687f,0.4117647f,0.35686275f)},
		{new Color(0.3019608f,0.654902f,1f),new Color(0.9764706f,0.30980393f,0.81960785f),new Color(0.31764707f,0.64705884f,0.5921569f),new Color(0.91764706f,0.24313726f,0.24313726f),new Color(0.4f,0.42745098f,0.5058824f)},
		{new Color(0.26666668f,0.22352941f,0.15294118f),new Color(0.9098039f,0.15294118f,0.8901961f),new Color(0.90588236f,0.8666667f,0.7647059f),new Color(0.6745098f,0.14509805f,0.14509805f),new Color(0.11764706f,0.36862746f,0.19215687f)}
		};
	private MeshRenderer[] houseMeshes;
	private Color[] nightDayColors= {new Color(0.2f,0.7f,0.8f),
		new Color(0.9f,0.8f,0.0f),
		new Color(0f,0.2f,0.4f)
		};
	private int lightsStatus; // 0 = day, 1 = night, 2 = late night.

	/// <summary>
	/// The order matters: the values index windows[], extras[], colour rows and 5-texture blocks.
	/// CASTLE=0, TOON=3, TUDOR=4.
	/// </summary>
	public enum houseStyles {CASTLE, ITALIAN, LOGCABIN, TOON, TUDOR, End};

	// Initialization
	void Start ()
	{
		// Starts in the day state, so Update only changes the texture at night.
		setLights(0);
	}

	// Update is called once per frame
	void Update ()
	{
	// This Update updates the house windows lights.
		if(!pbs.ready)
			return;

		// Late night is checked first so it wins over night.
		int doLights=0;
		if(pbs.isLateNight())
			doLights=2;
		else if(pbs.isNight())
			doLights=1;

		if(lightsStatus!=doLights)
			setLights(doLights);
	}

// Functions

	public void initHouseStyle(houseStyles wall, houseStyles roof, houseStyles window,int col, int extra)
	{
		windowColor=col;
		wallStyle=wall;
		roofStyle=roof;
		windowStyle=window;
		extrasStyle=(houseStyles)extra;
		int i;

		// Hides all five of each, then shows the chosen ones. Both arrays need at least five
		// entries.
		for(i=0;i<5;i++)
		{
			windows[i].SetActive(false);
			extras[i].SetActive(false);
		}
		if(wall==houseStyles.LOGCABIN)
			logCabinDoorWindow.SetActive(true);
		else
			logCabinDoorWindow.SetActive(false);

		int win=(int)window;
		// houseTextures holds five textures per style. For roof LOGCABIN (2), roofInd is 10, so
		// slots 11 and 13 are used.
		int wind=(int)window*5; // Windows textures start index
		int roofInd=(int)roof*5; // Roof texture start index
		int wallInd=(int)wall*5; // Wall texture start index
		int ext=extra;

		windows[win].SetActive(true);
		// A negative extra means none is shown.
		if(ext>=0)
			extras[ext].SetActive(true);

  // Load window, roof, and wall and the door textures
		if(window == houseStyles.TUDOR || window == houseStyles.CASTLE || window == houseStyles.TOON) // Window Frame is on second material
		{
			windows[win].GetComponentInChildren<MeshRenderer>().materials[1].SetTexture("_MainTex",houseTextures[wind]); // Window Texture
			windows[win].GetComponentInChildren<MeshRenderer>().materials[1].color = windowFrameColors[(int)window,windowColor]; // Window colors
			door.GetComponentInChildren<MeshRenderer>().materials[0].color = windowFrameColors[(int)window,windowColor]; // Door colors
		}
		else
		{
			windows[win].GetComponentInChildren<MeshRenderer>().materials[0].SetTexture("_MainTex",houseTextures[wind]); // Window Texture
			windows[win].GetComponentInChildren<MeshRenderer>().materials[0].color = windowFrameColors[(int)window,windowColor]; // Window colors
			door.GetComponentInChildren<MeshRenderer>().materials[0].color = windowFrameColors[(int)window,windowColor]; // Door colors
		}
		door.GetComponentInChildren<MeshRenderer>().materials[0].SetTexture("_MainTex",houseTextures[wind]); // Door Texture

		houseMeshes = house.GetComponentsInChildren<MeshRenderer>();
		houseMeshes[0].materials[0].SetTexture("_MainTex",houseTextures[roofInd+1]); // Roof ... Texture on roof.  Transparent on Window
		houseMeshes[0].materials[1].SetTexture("_MainTex",houseTextures[roofInd+3]); // Roof Line ... Transparent of roof, Texture on line

		houseMeshes[0].materials[2].SetTexture("_MainTex",houseTextures[wallInd+4]); // Wall Ends
	}

  // Functions to be called from PBS when building in RU mode

	public void setWindowsTransparent()
	{
	// First find active window
		int a=0;
		for(a=0;a<5;a++)
			if(windows[a].activeSelf)
				break;
		// 4, 0 and 3 are TUDOR, CASTLE and TOON, the frame-on-material-1 group.
		if(a==4 || a==0 || a==3) // Windows using DiffTransparent shader with Frame on 2nd material
		{			
			windows[a].GetComponentInChildren<MeshRenderer>().materials[1].shader=Shader.Find("DT Shaders/DiffTransparent");
			windows[a].GetComponentInChildren<MeshRenderer>().materials[0].shader=Shader.Find("DT Shaders/DiffTransparent");
			door.GetComponentInChildren<MeshRenderer>().materials[0].shader=Shader.Find("DT Shaders/DiffTransparent");
			windows[a].GetComponentInChildren<MeshRenderer>().materials[1].color=new Color(1f,1f,1f,0.25f);
			windows[a].GetComponentInChildren<MeshRenderer>().materials[0].color=new Color(1f,1f,1f,0.25f);
			door.GetComponentInChildren<MeshRenderer>().materials[0].color=new Color(1f,1f,1f,0.25f);
		}
		else // Windows using DiffTransparent shader with Frame on 1st material
		{			
			windows[a].GetComponentInChildren<MeshRenderer>().materials[0].shader=Shader.Find("DT Shaders/DiffTransparent");
			windows[a].GetComponentInChildren<MeshRenderer>().materials[1].shader=Shader.Find("DT Shaders/DiffTransparent");
			door.GetComponentInChildren<MeshRenderer>().materials[0].shader=Shader.Find("DT Shaders/DiffTransparent");
			windows[a].GetComponentInChildren<MeshRenderer>().materials[0].color=new Color(1f,1f,1f,0.25f);
			windows[a].GetComponentInChildren<MeshRenderer>().materials[1].color=new Color(1f,1f,1f,0.25f);
			door.GetComponentInChildren<MeshRenderer>().materials[0].color=new Color(1f,1f,1f,0.25f);
		}
  // Make Chimney transparent
		houseMeshes = house.GetComponentsInChildren<MeshRenderer>();
		houseMeshes[0].materials[3].shader=Shader.Find("DT Shaders/DiffTransparent");
		houseMeshes[0].materials[3].color=new Color(1f,1f,1f,0.25f);
	}

	public void setExtrasTransparent()
	{
	// First find active extra
		int a=0;
		for(a=0;a<5;a++)
			if(extras[a].activeSelf)
				break;
		// No active extra was found.
		if(a==5) // None found.
			return;
		for(int i=0;i<extras[a].GetComponentInChildren<MeshRenderer>().materials.Length;i++)
		{
			extras[a].GetComponentInChildren<MeshRenderer>().materials[i].shader=Shader.Find("DT Shaders/DiffTransparent");
			extras[a].GetComponentInChildren<MeshRenderer>().materials[i].color=new Color(1f,1f,1f,0.25f);
		}
	}

	public void setWallTransparent()
	{
	// Make Wall Ends and Port-hole frames transparent
		houseMeshes = house.GetComponentsInChildren<MeshRenderer>();
		houseMeshes[0].materials[2].shader=Shader.Find("DT Shaders/DiffTransparent");
		houseMeshes[0].materials[2].color=new Color(1f,1f,1f,0.25f);
		houseMeshes[0].materials[3].shader=Shader.Find("DT Shaders/DiffTransparent");
		houseMeshes[0].materials[3].color=new Color(1f,1f,1f,0.25f);
	}

	public void setRoofTransparent()
	{
	// Make roof and roof line transparent
		houseMeshes = house.GetComponentsInChildren<MeshRenderer>();
		houseMeshes[0].materials[0].shader=Shader.Find("DT Shaders/DiffTransparent");
		houseMeshes[0].materials[0].color=new Color(1f,1f,1f,0.25f);
		houseMeshes[0].materials[1].shader=Shader.Find("DT Shaders/DiffTransparent");
		houseMeshes[0].materials[1].color=new Color(1f,1f,1f,0.25f);
	}

	private void setLights(int s)
	{
		lightsStatus=s;
		int win=(int)windowStyle;
		// The glass is the material opposite the frame. windowTextures is indexed by light state
		// 0-2.
		if(windowStyle == houseStyles.TUDOR || windowStyle == houseStyles.CASTLE || windowStyle == houseStyles.TOON)
			windows[win].GetComponentInChildren<MeshRenderer>().materials[0].SetTexture("_MainTex",windowTextures[s]); // Window Texture if Window first material is Window. Used if Window Frame is 2nd material
		else
			windows[win].GetComponentInChildren<MeshRenderer>().materials[1].SetTexture("_MainTex",windowTextures[s]); // Window Texture if Window 2nd material is Window. Used if Window Frame is 1st material
	}
}
