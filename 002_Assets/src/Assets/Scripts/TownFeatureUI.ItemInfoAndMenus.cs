/*
 * Supplies the town store, bank, clothes store and town feature menus with item names, costs,
 * rarities and textures looked up by integer index, and builds scene objects for furniture, misc
 * billboards and paintings from prefab arrays. Some texture getters load from Resources on first
 * request and cache the result in their array slot. The init…UI methods reset scroll and category
 * state, choose category textures and a starting x, then call initStoreCategory or initCategory.
 * Those two hide every feature, reset the 16 UI boxes to x = i*xgap and reactivate them.
 * removeItemFromCategory compacts the parallel category arrays and reruns initStoreCategory so the
 * boxes rebuild from the new count.
 */
using UnityEngine;

public partial class TownFeatureUI : MonoBehaviour {

	public void closeUI()
	{
		// Only raises the uiClose flag; no UI object is hidden in this method.
		uiClose = true;
		pbs.resetMouse();
	}

	public string getFeatureName(int type)
	{
		return pbs.dialogControl.dt.featureName2[type];
	}

	public string getFeatureNameRequest(int type)
	{
		return featureNameRequest[type];
	}

	public int getTotalFeatures()
	{
		return pbs.dialogControl.dt.featureName2.Length;
	}

	public Vector3 getFeatureOriginalScale(int type)
	{
		// Builds a uniform scale from one stored scalar, e.g. 2 gives (2,2,2).
		return new Vector3(featureOriginalScales[type],featureOriginalScales[type],featureOriginalScales[type]);
	}

	public Texture getFurnitureIcon(int type)
	{
		// Lazy load and cache: type 7 loads "Icons-Furniture/F-Icon-7". If the asset is missing or
		// not a Texture, the slot stays null and the load is tried again on the next call.
		if (furnitureIcons[type] == null)
		{
			furnitureIcons[type] = Resources.Load("Icons-Furniture/F-Icon-"+type) as Texture;
		}

		return furnitureIcons[type];
	}

	public Texture getMiscIcon(int type)
	{
		// Out-of-range indexes fall back to entry 0 instead of throwing, so -1 and
		// miscIcons.Length both return miscIcons[0]. The other indexed getters here have no such
		// check.
		if (type < 0 || type >= miscIcons.Length)
		{
			type = 0;
		}

		return miscIcons[type];
	}

	public string getStoreItemName(int type)
	{
		return string.Empty;
	}

	public string getFurnitureItemName(int type)
	{
		return furnitureItemsName[type];
	}

	public int getFurnitureItemCost(int type)
	{
		return furniture_items_cost[type];
	}

	public int getMiscItemCost(int type)
	{
		return miscItemsCost[type];
	}

	public int getArtworksCost(int type)
	{
		return artworksCost[type];
	}

	public int getFurnitureItemRarity(int type)
	{
		return furniture_items_rarity[type];
	}

	public int getMiscItemRarity(int type)
	{
		return miscItemsRarity[type];
	}


	public int getArtworksRarity(int type)
	{
		return artworksRarity[type];
	}

	public string getArtworksName(int type)
	{
		// Appends a suffix, e.g. "Sunset" is returned as "Sunset Painting".
		return artworksName[type]+" Painting";
	}

	public string getClothingName(int id, int type)
	{
		// Only id 17 selects the female tables; every other id, including unexpected ones, reads
		// the male tables.
		if (id == 17)
		{
			return pbs.dialogControl.dt.femaleClothingItemsName2[type];
		}
		else
		{
			return pbs.dialogControl.dt.maleClothingItemsName2[type];
		}
	}

	public int getClothingRarity(int id, int type)
	{
		// Uses the same id 17 split as getClothingName, so name, rarity and cost come from
		// matching tables.
		if (id == 17)
		{
			return femaleClothingItemsRarity[type];
		}
		else
		{
			return maleClothingItemsRarity[type];
		}
	}

	public int getClothingCost(int id, int type)
	{
		if (id == 17)
		{
			return femaleClothingItemsCost[type];
		}
		else
		{
			return maleClothingItemsCost[type];
		}
	}

	public string getGardeningItemName(int type)
	{
		return pbs.dialogControl.dt.gardeningItemsName[type];
	}


	public int getFurnitureDesign(int type)
	{
		// Maps index bands to styles: 0–11 GOTHIC, 12–24 MODERN, 25–34 COUNTRY, 35–46 CHIC, 47–125
		// MIXED, 126 and up -1. For example, 30 gives COUNTRY. Negative values pass the first test
		// and give GOTHIC.
		if (type < 12)
		{
			return GOTHIC;
		}
		else if (type < 25)
		{
			return MODERN;
		}
		else if (type < 35)
		{
			return COUNTRY;
		}
		else if (type < 47)
		{
			return CHIC;
		}
		else if (type < 126)
		{
			return MIXED;
		}
		else
		{
			return -1;
		}
	}

	public string getHouseItemName(int type)
	{
		// The result depends on the current category as well as the index. Category 0 reads house
		// expansions, and any other category reads houseDesignName.
		if (currentCat == 0)
		{
			return pbs.dialogControl.dt.houseExpansionsName[type];
		}
		else
		{
			return houseDesignName[type];
		}
	}

	public string getMiscItemName(int type)
	{
		return miscItemsName[type];
	}


	public Color getStoreItemColor(int type)
	{
		return fcolor[0]*0.5f;
	}

	public Vector3 getFeatureGridOffset(int type)
	{
		return featureGridOffset[type];
	}

	public Texture getFlooringTexture(int type)
	{
		// Same lazy cache pattern as the furniture icons, e.g. type 3 loads "Flooring/Floor3".
		if (flooringTextures[type] == null)
		{
			flooringTextures[type] = Resources.Load("Flooring/Floor"+type) as Texture;
		}

		return flooringTextures[type];
	}
	
	public Texture getWallpaperTexture(int type)
	{
		if (wallpaperTextures[type] == null)
		{
			wallpaperTextures[type] = Resources.Load("Wallpaper/Wall"+type) as Texture;
		}

		return wallpaperTextures[type];
	}

	public Texture getGardeningTexture(int type)
	{
		return gardeningTextures[type];
	}

	public Texture getWallTexture(int type)
	{
		// Reads the main texture from the renderer material of the category 2 item at position
		// type.
		return categoryItems[2,type].GetComponent<Renderer>().material.mainTexture;
	}

	public GameObject getNewFurnitureObject(int type, int col)
	{
		getNewFurniture(type);
		GameObject ob = (GameObject)Instantiate(furnitureItems[type]);
		
		ob.SetActive(true);
		
		// The clone was activated first because GetComponentsInChildren skips inactive objects by
		// default. The array includes the root, so the whole active hierarchy goes to layer 0.
		Transform[] tr = ob.GetComponentsInChildren<Transform>();
		for (int i=0; i<tr.Length; i++)
		{
			tr[i].gameObject.layer = 0;
		}
		
		ob.layer = 0;
		// Only the yaw is cleared; x and z rotation are kept. Height is then set to 0.
		Quaternion rob = ob.transform.rotation;
		Vector3 eob = rob.eulerAngles;
		eob.y = 0;
		rob.eulerAngles = eob;
		ob.transform.rotation = rob;
		Vector3 pob = ob.transform.position;
		pob.y = 0;
		ob.transform.position = pob;

		MeshRenderer[] meshes = ob.GetComponentsInChildren<MeshRenderer>();
		for (int j=0; j<meshes.Length; j++)
		{
			for (int k=0; k<meshes[j].materials.Length; k++)
			{
				// Only materials whose shader name matches exactly are tinted with fcolor[col];
				// others keep the prefab colour. Reading .materials gives per-renderer instances,
				// so the prefab's shared materials are not recoloured.
				if (meshes[j].materials[k].shader.name == "DT Shaders/Diffuse Fast")
				{
					meshes[j].materials[k].color = fcolor[col];
				}
			}
		}

		return ob;
	}

	public void restoreFurnitureObjectColorsAndShaders(GameObject ob, int type)
	{
		Debug.Log("Restore mesh source = "+furnitureItems[type].name);

		// A temporary clone supplies the prefab's shaders and colours. Destroy is deferred until
		// the end of the frame, so its renderers stay readable in the loop below.
		GameObject ob2 = (GameObject)Instantiate(furnitureItems[type]);
		ob2.SetActive(true);
		MeshRenderer[] meshesSource = ob2.GetComponentsInChildren<MeshRenderer>();
		Destroy(ob2);

		MeshRenderer[] meshes = ob.GetComponentsInChildren<MeshRenderer>();
		

		Debug.Log("sourceMeshes Length "+meshesSource.Length);

		// Renderers and materials are paired by index, so ob must have the same renderer and
		// material layout as the prefab.
		for (int i=0; i<meshesSource.Length; i++)
		{
			for (int j=0; j<meshesSource[i].materials.Length; j++)
			{
				meshes[i].materials[j].shader = meshesSource[i].materials[j].shader;
				Color kk = meshesSource[i].materials[j].color;
				Color kks = meshes[i].materials[j].color;
				// Only alpha is taken from the source; the tint on ob is kept. Source alpha 0.5
				// and target (1,0,0,1) give (1,0,0,0.5).
				kks.a = kk.a;

				meshes[i].materials[j].color = kks;

				Debug.Log("Restore mesh shaders for "+ob.name);
			}

		}

	}


	public GameObject getNewMiscObject(int type, int col)
	{
		GameObject ob = (GameObject)Instantiate(miscBillboardItems[type]);

		ob.SetActive(true);
		
		Transform[] tr = ob.GetComponentsInChildren<Transform>();
		for (int i=0; i<tr.Length; i++)
		{
			tr[i].gameObject.layer = 0;
		}

		ob.layer = 0;
		Quaternion rob = ob.transform.rotation;
		Vector3 eob = rob.eulerAngles;
		// Types below 31 face y = 180; all others face y = 0.
		if (type < 31)
		{
			eob.y = 180;
		}
		else
		{
			eob.y = 0;
		}
		rob.eulerAngles = eob;
		ob.transform.rotation = rob;
		Vector3 pob = ob.transform.position;
		ob.transform.position = pob;

		return ob;

	}

	public float getMiscObjectYPos(int type)
	{
		return miscBillboardItems[type].transform.position.y;
	}

	public GameObject getNewPaintingObject(int type, int col)
	{
		GameObject ob = (GameObject)Instantiate(pictureFrames[type & 5]);

		ob.SetActive(true);

		MeshRenderer[] meshes = ob.GetComponentsInChildren<MeshRenderer>();
		// Starts at 1, so the first renderer found keeps its own texture. Every later renderer
		// gets the artwork on _MainTex.
		for (int i=1; i<meshes.Length; i++)
		{
			for (int j=0; j<meshes[i].materials.Length; j++)
			{
				meshes[i].materials[j].SetTexture("_MainTex",artworkTextures[type]);
			}
		}

		Transform[] tr = ob.GetComponentsInChildren<Transform>();
		for (int i=0; i<tr.Length; i++)
		{
			tr[i].gameObject.layer = 0;
		}
		
		ob.layer = 0;
		Quaternion rob = ob.transform.rotation;
		Vector3 eob = rob.eulerAngles;
		// Paintings face 180, sit at height 5 and use a uniform 0.75 scale that replaces the
		// prefab's scale.
		eob.y = 180;
		rob.eulerAngles = eob;
		ob.transform.rotation = rob;
		Vector3 pob = ob.transform.position;
		pob.y = 5;
		ob.transform.position = pob;
		Vector3 scl = new Vector3(0.75f,0.75f,0.75f);
		ob.transform.localScale = scl;


		return ob;
	}


	private void initCategory(int[] cat)
	{
		// Stores the array reference itself, not a copy.
		category = cat;
		for (int i=0; i<totalFeatures; i++)
		{
			features[i].SetActive(false);
		}
		
		for (int i=0; i<16; i++)
		{
			textTitle[i].enabled = false;
			textCost[i].enabled = false;
			uiBox[i].SetActive(false);
		}

		for (int i=0; i<16; i++)
		{
			// Restores the identity mapping: box i shows slot i.
			uiBoxID[i] = i;
		}
		
		totalXScroll = 0;
		closestBox = 0;
		
		for (int i=0; i<16; i++)
		{
			Vector3 pos = uiBox[i].transform.position;
			// Lays the boxes out left to right; with xgap 2 they sit at x = 0, 2, …, 30.
			pos.x = i*xgap;
			uiBox[i].transform.position = pos;
			uiBox[i].SetActive(true);
		}

	}


	private void initStoreCategory(int num)
	{
		for (int i=0; i<totalFeatures; i++)
		{
			features[i].SetActive(false);
		}

		// Only category num stays active, but items in all five categories are moved to x = 1000.
		for (int j=0; j<5; j++)
		{
			for (int i=0; i<categorytots[j]; i++)
			{
				if (j != num)
				{
					categoryItems[j,i].SetActive(false);
				}
				else
				{
					categoryItems[j,i].SetActive(true);
				}
				Vector3 pos = categoryItems[j,i].transform.position;
				pos.x = 1000;
				categoryItems[j,i].transform.position = pos;
			}
		}

		for (int i=0; i<16; i++)
		{
			textTitle[i].enabled = false;
			textCost[i].enabled = false;
			uiBox[i].SetActive(false);
		}

		for (int i=0; i<16; i++)
		{
			uiBoxID[i] = i;
		}

		totalXScroll = 0;
		closestBox = 0;

		for (int i=0; i<16; i++)
		{
			Vector3 pos = uiBox[i].transform.position;
			pos.x = i*xgap;
			uiBox[i].transform.position = pos;
			uiBox[i].SetActive(true);
		}
	}

	void OnGUI()
	{
	}

	
	public void initTownBankUI()
	{
		uiClose = false;
		uiTitle.texture = bankTitle as Texture;
		bankOn = true;
		bigInform = false;
		
		currentCat = 0;
		momentumX = 0;
		totalXScroll = 0;
		townStoreUIOn = true;
		
		featureDescription.text = pbs.dialogControl.dt.welcomeToBank;

		// Both bank counts are zeroed first. If the house is missing or unfinished, they stay 0
		// and totalCategories is 0.
		categorytots[0] = 0;
		categorytots[1] = 0;

		// A house position equal to Vector3.zero is treated as no house.
		if (pbs.tfc.getPlayerHousePos() == Vector3.zero)
		{
			featureDescription.text = pbs.dialogControl.dt.needToBuildHouse2;
			totalCategories = 0;
			bigInform = true;
		}
		else if (!pbs.tfc.getPlayerHouseComplete())
		{
			featureDescription.text = pbs.dialogControl.dt.houseUnderConstruction;
			totalCategories = 0;
			bigInform = true;

		}
		else
		{
			bool allRoomsComplete = true;
			// The interior counts as complete only when all four rooms have a layout of 3 or more.
			for (int i=0; i<4; i++)
			{
				if (interiorRoomLayout[i] < 3)
				{
					allRoomsComplete = false;
				}
			}

			// With a complete interior, the menu opens on category 1 and sets only that category's
			// texture. It starts at x 195*xoff and plays no slide sound.
			if (allRoomsComplete)
			{
				houseInteriorComplete = true;
				totalCategories = 2;
				initBank();
				currentCat = 1;
				initStoreCategory(1);
				categoryBox[1].texture = bankCategoryTextures[1];
				uiCategoryXStart = (15*13)*xoff;
				featureDescription.text = pbs.dialogControl.dt.rebuildHouseInNewStyle;
			}
			else
			{
				initBank();
				initStoreCategory(0);
				pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);

				totalCategories = 2;
				categoryBox[0].texture = bankCategoryTextures[0];
				categoryBox[1].texture = bankCategoryTextures[1];
				uiCategoryXStart = 246.99998f*xoff;
			}
		}
	}




	public void initTownStoreUI()
	{
		bigInform = false;
		bankOn = false;
		
		currentCat = 0;
		momentumX = 0;
		totalXScroll = 0;
		uiClose = false;
		townStoreUIOn = true;
		
		// In the tent the description is left empty.
		if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
		{
			featureDescription.text = string.Empty;
		}
		else
		{
			featureDescription.text = pbs.dialogControl.dt.welcomeToStore;
		}
		
		initStoreCategory(0);
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);

		totalCategories = 5;
		for (int i=0; i<5; i++)
		{
			categoryBox[i].texture = storeCategoryTextures[i];
		}
		// 6*13 gives a start of 78*xoff.
		uiCategoryXStart = 6*13*xoff;

		uiTitle.texture = storeTitle as Texture;
	}
	
	public void initClothesStoreUI()
	{
		bigInform = false;
		clothesStoreOn = true;
		bankOn = false;

		currentCat = 0;
		momentumX = 0;
		totalXScroll = 0;
		uiClose = false;
		// -1 marks that no clothing is being tried on.
		tryingClothesOnCat = -1;
		tryingClothesOnType = -1;
		townStoreUIOn = true;
		
		featureDescription.text = string.Empty;
		
		initStoreCategory(0);
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);

		totalCategories = 4;
		for (int i=0; i<4; i++)
		{
			categoryBox[i].texture = maleClothesCategoryTextures[i];
		}
		// 10*13 gives a start of 130*xoff.
		uiCategoryXStart = 10*13*xoff;
		uiTitle.texture = storeTitle as Texture;
	}

	public void initTownFeaturesUI()
	{
		uiClose = false;
		bigInform = false;
		bankOn = false;
		
		currentCat = 0;
		momentumX = 0;
		totalXScroll = 0;
		townFeatureUIOn = true;
		
		featureDescription.text = "Welcome to Town Upgrades!\nTake a look around. We have lots to buy.";
		
		initCategory(category_waterFeatures);
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_MENU_SLIDE_OUT);

		totalCategories = 5;
		for (int i=0; i<5; i++)
		{
			categoryBox[i].texture = featureCategoryTextures[i];
		}
		uiCategoryXStart = 6*13*xoff;

		uiTitle.texture = featureTitle as Texture;
	}


	private void removeItemFromCategory(int cat, int item)
	{
		categoryItems[cat,item].SetActive(false);
		// Shifts later entries down one slot across all four parallel arrays. For example, with a
		// count of 4 and item 1 removed, slots 1 and 2 take slots 2 and 3, and the count becomes
		// 3. The removed object is deactivated, not destroyed.
		if (categorytots[cat] > 1)
		{
			for (int i=item; i<categorytots[cat]-1; i++)
			{
				categoryItemID[cat,i] = categoryItemID[cat,i+1];
				categoryItemType[cat,i] = categoryItemType[cat,i+1];
				categoryItemCol[cat,i] = categoryItemCol[cat,i+1];
				categoryItems[cat,i] = categoryItems[cat,i+1];
			}
		}
		categorytots[cat]--;
		// Rebuilds the boxes for this category from the reduced count.
		initStoreCategory(cat);
	}

}
