/*
 * Sets up the town feature purchase menu once the object held in pbs reports ready. Start disables
 * the category, confirm, cancel, buy and description controls and records each feature's original
 * x scale. Update then runs MainStart a single time, guarded by hasStarted. MainStart scales the
 * layout fields to the screen, hides the furniture items, lays the features out in a row on layer
 * 23, and sizes the 16 title, cost and box slots.
 */
using UnityEngine;

public partial class TownFeatureUI : MonoBehaviour {
	
	/// <summary>
	/// Eight colors, indexed in the order named on the comment line below.
	/// </summary>
	private static Color [] fcolor = new Color [] { new Color(1f, 1f, 1f),new Color(0.85f,0.13f,0.14f), new Color(1.0f,0.5f,0),new Color(0.19f,0.4f,0.65f),new Color(0.42f,0.57f,0.22f),new Color(0.85f,0.67f,0.68f),new Color(0.6f,0.8f,0.82f),new Color(0.92f,0.86f,0.6f) };
	//										  White							RED										ORANGE								BLUE								GREEN								PINK									  CYAN							     TAN
	
 	private static byte COMMON=0;
	private static byte UNCOMMON=1;
	private static byte RARE=2;
	
	/// <summary>
	/// Horizontal spacing between features: feature fI sits at x = fI * 0.4, so fI = 2 lands at x =
	/// 0.8.
	/// </summary>
	private static float xgap=0.4f;
	
	public static int GOTHIC = 0;
	public static int MODERN = 1;
	public static int COUNTRY = 2;
	public static int CHIC = 3;
	public static int MIXED = 4;
	
	private static int MAXITEMS = 30*12;
	
	// Use this for initialization
	void Start () {
		turnOffButtons();
		setFeaturesOriginalScale();
	}
	
	void MainStart()
	{
		
		Vector3 texturepos;
		
		// Width is measured against 1024 on both paths, but height is measured against 700 on iPad
		// and 600 elsewhere; a 2048x1536 iPad gives xoff 2 and yoff about 2.19.
		if(pbs.getIsIpad())
		{
			xoff = ((float)Screen.width)/1024.0f;
			yoff = ((float)Screen.height)/700.0f;
			
			uiCategoryYStart = ((float)Screen.height)*0.625f;
		}
		else
		{
			xoff = ((float)Screen.width)/1024.0f;
			yoff = ((float)Screen.height)/600.0f;
			
			// The layout fields are multiplied in place, so running MainStart twice would scale
			// them twice; hasStarted prevents that.
			uiCategoryYStart *= yoff;
		}
		
		fontSizeAdjust = xoff;
		
		
		uiWidth *= xoff;
		uiHeight *= yoff;
		// Centers the panel; with a 1024-wide screen and an 800-wide panel, uiPanelX is 112.
		uiPanelX = (Screen.width-uiWidth)/2.0f;
		uiPanelY = (Screen.height-uiHeight)/2.0f;
		
		uiCategoryXStart *= xoff;
		uiCategoryWidth *= xoff;
		uiCategoryHeight *= yoff;
		uiCategoryXSpace *= xoff;
		
		uiTitleWidth *= xoff;
		uiTitleHeight *= yoff;
		
		for (int i=0;i<furnitureItems.Length;i++)
		{
			if(furnitureItems[i]!=null)
			{
				furnitureItems[i].SetActive(false);
			}
		}
		
		setFeatures();
		
		for(int i =0; i<16;i++)
		{
			
			// Font sizes follow the horizontal factor, so at xoff 2 titles are 48 and costs are
			// 44.
			textTitle[i].fontSize = (int)(24 *fontSizeAdjust);
			textCost[i].fontSize = (int)(22 * fontSizeAdjust);
			
			texturepos = textTitle[i].transform.position;
			if(pbs.getIsIpad())
			{
				texturepos.y = 0.59f;
			
			}
			else
			{
				texturepos.y = 0.62f;		
			}
			textTitle[i].transform.position = texturepos;
			
			
			texturepos = textCost[i].transform.position;
			texturepos.y = 0.3f;
			textCost[i].transform.position = texturepos;
			
			
			if(pbs.getIsIpad())
			{
				uiBox[i].transform.localScale = new Vector3(0.325f,0.325f,0.325f);
			}
			else
			{
				uiBox[i].transform.localScale = new Vector3(0.375f,0.375f,0.375f);
			}
			
			texturepos = uiBox[i].transform.position;
			texturepos.y=-0.8f;
			uiBox[i].transform.position = texturepos;
		}

		featureDescription.fontSize = (int)(22 * fontSizeAdjust);
		
		uiYPos = -Screen.height;
	}
	
	
	void setFeaturesOriginalScale()
	{
		
		
		for(int fI = 0; fI < totalFeatures; fI++)
		{
			// Only the x component is kept, which assumes uniform scale. Start runs this before
			// setFeatures changes the scales.
			featureOriginalScales[fI] = features[fI].transform.localScale.x;
		}
	}
	
	
	
	void setFeatures()
	{
		int fI;
		Transform[] flist;
		for(fI = 0; fI < totalFeatures; fI++)
		{
			flist = features[fI].GetComponentsInChildren<Transform>();
			for (int i = 0; i < flist.Length; i++)
			{
             	// Every descendant, not just the root, is moved to layer 23.
             	flist[i].gameObject.layer = 23;     
			}
			
			features[fI].layer = 23;
			
			Vector3 fpos = new Vector3(((float)fI)*xgap, featureYPos[fI] , 0.6f);
			
			Vector3 fscale = new Vector3(featureScales[fI],featureScales[fI],featureScales[fI]);
			
			// The final uniform scale is the feature's own factor times globalScale.
			features[fI].transform.localScale = fscale*globalScale;
			features[fI].transform.position = fpos;
			

			// ps is a field, so after the loop it holds only the last feature's particle systems.
			ps = features[fI].GetComponentsInChildren<ParticleSystem>();
		
				
			for (int i = 0; i < ps.Length; i++)
			{
				ps[i].Stop();
			}
			
		}

	}
	
	
	
	
	// Update is called once per frame
	void Update () {
		// The readiness of pbs is polled every frame until it first becomes true.
		if(pbs.ready && !hasStarted)
		{
		
			hasStarted = true;
			MainStart();
			
		}
		
	}
	
	
	void turnOffButtons()
	{
		
		for (int i=0;i<5;i++)
		{
			categoryBox[i].enabled=(false);
		}
		
		confirmButton.enabled=(false);
		cancelButton.enabled=(false);
		buyButton.enabled=(false);
		featureDescription.enabled=(false);
		

	}
	
	
	
	public void turnOffFeatureMenu()
	{
		int i;
		
		closeUI();
		
		
		// Runs 50 steps of updateFeatureMenu within this one call, after closeUI.
		for (i=0;i<50;i++) {
			updateFeatureMenu();
		}
		
		
	}
	
	 



}
