/*
 * Builds the 3D previews for a town store or bank screen and answers a few related house and loot
 * queries. addItemToStoreCategory is the hub: loadClothesStore and initBank call it once per
 * offered item, and it fills the next slot of a category, spawns the preview and sometimes a world
 * copy via the createStoreItemCopy helpers. Those copies are tracked in storeCopies until
 * destroyStore removes them. The wall, roof, window and extras fields are shared state: initBank
 * sets them before each call so that the house preview built in case 13 shows the style being
 * offered. The rest of the file sets the interior room layout, prices upgrades, picks random
 * rewards into the shared rcf array and swaps clothes on the HUD figure.
 */
using UnityEngine;

public partial class TownFeatureUI : MonoBehaviour{

	/// <summary>
	/// Rebuilds the clothes store from the saved "ClothesStore" string, where each char's code is a
	/// number. The first four chars are raw item counts for categories 0 to 3. Each item then takes
	/// three chars (id, type, colour), each stored one higher than its value. For example, codes
	/// 1,0,0,0 followed by 4,7,2 give one item in category 0 with id 3, type 6 and colour 1.
	/// Returns false only when no string comes back.
	/// </summary>
	public bool loadClothesStore(){

		int i = 0, j=0, k=0;

		char[] data = new char[1024];
		// This local array holds the saved counts. addItemToStoreCategory picks its slot from the
		// categorytots field, not from this array.
		int[] categorytots = new int[5];

		string loadClothesData = PreviewLabs.PlayerPrefs.GetString("ClothesStore");
		if (loadClothesData != null)
		{
			data = loadClothesData.ToCharArray();
			Debug.Log("Loading Clothes Store "+data.Length);
			k = 0;
			for (j = 0; j < 4; j++)
			{
				categorytots[j] = (int)data[k];
				Debug.Log("categorytots[j] "+categorytots[j]);
				k++;
			}
			// Category 4 and above keep a count of zero here, because only four counts are read
			// above.
			for (j = 0; j < totalCategories; j++)
			{
				for (i = 0; i < categorytots[j]; i++)
				{
					Debug.Log("j = "+j);
					Debug.Log("i = "+i);
					Debug.Log("k = "+k);
					// The char codes are used directly as numbers, and the one-offset is removed
					// here.
					categoryItemID[j, i] = (int)data[k] - 1;
					categoryItemType[j, i] = (int)data[k + 1] - 1;
					categoryItemCol[j, i] = (int)data[k + 2] - 1;
					k += 3;
					addItemToStoreCategory(j, categoryItemID[j, i], categoryItemType[j, i], categoryItemCol[j, i]);

				}
			}
			return true;
		}

		return false;
	}

   /// <summary>
   /// Fills bank category 0 with one or more room-expansion offers and category 1 with every house
   /// style change, then keeps both description texts. The counts are cleared first, so calling
   /// this again refills from slot 0. Each call to addItemToStoreCategory uses id 13; the type is
   /// the layout texture index in category 0 and the running option number in category 1.
   /// </summary>
   public void initBank(){

		int i = 0;
        int roomsAdded = 0;

        categorytots[0]=0;
        categorytots[1]=0;

		//feature description
		featureDescription.text = pbs.dialogControl.dt.houseExpansionText[0];

		// A main layout value below 3 is offered as an upgrade of the main room itself, with type
		// equal to that value.
		if (pbs.townFeatureUI.interiorRoomLayout[0] < 3)
		{
			addItemToStoreCategory(0, 13, pbs.townFeatureUI.interiorRoomLayout[0], 0);
		}
		else
		{
			// Indices 1 to 3 are the right, left and back rooms, in the order
			// setInteriorRoomLayout stores them. The first side room with a value of 1 or 2 gets
			// an upgrade offer, at type 3, 6 or 9 plus its value (right value 2 gives type 5). The
			// break stops the scan at that one offer.
			for (i = 1; i < 4; i++)
			{
				if (pbs.townFeatureUI.interiorRoomLayout[i] >= 1)
				{
					if (pbs.townFeatureUI.interiorRoomLayout[i] < 3)
					{
						roomsAdded = 1;

						if (i == 1)
						{
							addItemToStoreCategory(0, 13, 3 + pbs.townFeatureUI.interiorRoomLayout[i], 0);
							featureDescription.text = pbs.dialogControl.dt.houseExpansionText[1];
						}
						else if (i == 2)
						{
							addItemToStoreCategory(0, 13, 6 + pbs.townFeatureUI.interiorRoomLayout[i], 0);
							featureDescription.text = pbs.dialogControl.dt.houseExpansionText[2];
						}
						else
						{
							addItemToStoreCategory(0, 13, 9 + pbs.townFeatureUI.interiorRoomLayout[i], 0);
							featureDescription.text = pbs.dialogControl.dt.houseExpansionText[3];
						}

						break;
					}
				}
			}

			// No side room could be upgraded, so every empty side room is offered as a new room at
			// base type 3, 6 or 9. More than one offer can be added here.
			if (roomsAdded == 0)
			{   
				for (i = 1; i < 4; i++)
				{
					if (pbs.townFeatureUI.interiorRoomLayout[i] == (int)PlayerHouseList.ROOMTYPES.NONE)
					{
						if (i == 1)
						{
							addItemToStoreCategory(0, 13, 3, 0);

						}
						else if (i == 2)
						{
							addItemToStoreCategory(0, 13, 6, 0);

						}
						else
						{
							addItemToStoreCategory(0, 13, 9, 0);

						}

						roomsAdded++;
					}
				}

				//feature description
				featureDescription.text = pbs.dialogControl.dt.houseExpansionText[4];

			}

		}

		//house upgrades
		Debug.Log("pbs.tfc.getPlayerHouse () = "+pbs.tfc.getPlayerHouse ());
		int h_wall = pbs.tfc.housesWall [pbs.tfc.getPlayerHouse ()];
		int h_roof = pbs.tfc.housesRoof [pbs.tfc.getPlayerHouse ()];
		int h_window = pbs.tfc.housesWindows [pbs.tfc.getPlayerHouse ()];
		int h_extras = pbs.tfc.housesExtra [pbs.tfc.getPlayerHouse ()];
		// addItemToStoreCategory builds each house preview from these four fields. They start as
		// the current house, and each loop below changes only one part.
		wall = h_wall;
		roof = h_roof;
		window = h_window;
		extras = h_extras;

        int housecat = 0;

        Debug.Log("Houses extra = "+h_extras);

        // One wall option for every style except the current one. housecat grows across all four
        // loops and becomes the item type. If each of the first three loops adds four items, the
        // types fall into the groups 0–3, 4–7, 8–11 and 12 and up, which are the ranges case 13
        // uses to decide which parts to make transparent.
        for (i=0; i < (int)HouseControl.houseStyles.End; i++){

			wall = i;

			if (wall == h_wall){
				continue;
			}

			addItemToStoreCategory (1, 13, housecat, 0);
			houseDesignName[housecat] = pbs.dialogControl.dt.houseItemsName [i]+ " Wall";
			housecat++;

		}

		// The wall is restored before the roof loop, so roof previews show the current wall.
		wall = h_wall;

		for (i=0; i < (int)HouseControl.houseStyles.End; i++){

			roof = i;

			if (roof == h_roof){
				continue;
			}

			addItemToStoreCategory (1, 13, housecat, 0);
			houseDesignName[housecat] = pbs.dialogControl.dt.houseItemsName [i]+ " Roof";
			housecat++;

		}

		roof = h_roof;

		for (i=0; i < (int)HouseControl.houseStyles.End; i++){

			window = i;

			if (window == h_window){
				continue;
			}

			addItemToStoreCategory (1, 13, housecat, 0);
			houseDesignName[housecat] = pbs.dialogControl.dt.houseItemsName [i]+ " Door/Windows";
			housecat++;
		}

		window = h_window;

		// Extras are not skipped. The current extras style is set to -1 and labelled "Remove". The
		// name is written before addItemToStoreCategory because case 13 checks
		// houseDesignName[type] for "Remove" when type is 12 or more.
		for (i=0; i < (int)HouseControl.houseStyles.End; i++){
			extras = i;

			if(extras == h_extras){
				extras = -1;
			}

			if(extras == -1){
				houseDesignName[housecat] = "Remove " + pbs.dialogControl.dt.houseItemsName [i];
			}else{
				houseDesignName[housecat] = pbs.dialogControl.dt.houseItemsName [i]+ " Features";
			}



			addItemToStoreCategory (1, 13, housecat, 0);
			housecat++;
		}

        bankCat0Text = featureDescription.text;
        bankCat1Text = pbs.dialogControl.dt.rebuildHouseInNewStyle;
        
    }

    /// <summary>
    /// Writes the item into slot i = categorytots[catnum] and records its id, type and colour. It
    /// destroys any old preview in that slot and instantiates a new one chosen by id. Some ids also
    /// make a world copy. Every preview is then put on layer 23, lined up along x at i*xgap,
    /// scaled, and the count is incremented. The caller must keep categorytots[catnum] within the
    /// bounds of the category arrays.
    /// </summary>
    public void addItemToStoreCategory(int catnum, int id, int type, int col){

        int i = categorytots[catnum];
		categoryItemID [catnum,i] = id;
		categoryItemType [catnum,i] = type;
		categoryItemCol [catnum,i] = col;

		// A scale of 1 means the prefab's own scale is kept. Other values are multiplied by
		// globalScale at the end.
		float scale = 1f;
		float heightAdjust = 0.4f;

		int houseExtra = 0;
		if(pbs.tfc.getPlayerHouse() >=0 ){
			houseExtra = pbs.tfc.housesExtra[pbs.tfc.getPlayerHouse()];
		}


		if (categoryItems[catnum,i]!=null){
			Destroy(categoryItems[catnum,i]);
		}

		switch (id){

		// The copy helpers are called inside the switch, before the final scale and position are
		// applied. The copy therefore clones the freshly instantiated prefab, and its reScale
		// multiplies the prefab's scale, not the preview scale.
		case 0:

			categoryItems[catnum,i] = Instantiate(toolItems[type]);
            createStoreItemCopyOnBackWall(categoryItems[catnum,i], 2.5f, 15f, 180f);
			break;

		case 1:

			categoryItems[catnum,i] = Instantiate(gardeningItem);
			categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",pbs.plantControl.seedTextures[type]);
            createStoreItemCopyOnShelfBack(categoryItems[catnum, i], -2f, 2f);

            scale = 0.3f;
			break;

		case 2:

				categoryItems[catnum,i] = Instantiate(plantItem);
				categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",pbs.plantControl.plantTextures[type]);
				createStoreItemCopyOnFloor(categoryItems[catnum,i], 2.5f, 3f);
				scale = 0.3f;
			break;

		case 21:

			categoryItems[catnum,i] = Instantiate(gardeningItem);
			categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",pbs.farmingControl.uiVegSeedPackTextures[type]);

            scale = 0.3f;
			break;
			
		case 12:
			// type&5 is a bitwise AND, so the frame index is always 0, 1, 4 or 5. For example,
			// type 6 gives 4 and type 3 gives 1.
			categoryItems[catnum,i] = Instantiate(pictureFrames[type&5]);
			categoryItems[catnum,i].SetActive(true);

			MeshRenderer[] boxmeshrends = categoryItems[catnum,i].GetComponentsInChildren<MeshRenderer> ();

			// The renderer at index 0 keeps its material; the artwork texture goes on every other
			// renderer.
			for (int k=1; k<(boxmeshrends.Length); k++){
                for (int l = 0; l < boxmeshrends[k].materials.Length; l++)
                {
                    boxmeshrends[k].materials[l].SetTexture("_MainTex", artworkTextures[type]);
                }
			}

			scale = 0.1f;

            if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
                createStoreItemCopyOnFloor(categoryItems[catnum, i], 1.5f, 0.5f);
            else
                createStoreItemCopyOnShelf(categoryItems[catnum, i], -1.5f, 0.5f);

            break;

		case 3:
		
			// getNewFurniture(type) runs before furnitureItems[type] is instantiated.
			getNewFurniture(type);

			categoryItems[catnum,i] = Instantiate(furnitureItems[type]);
			// Only furniture named Modern or Chic is tinted, and only on materials that use the
			// "DT Shaders/Diffuse Fast" shader. Their colour is fcolor[col].
			if(furnitureItemsName[type].Contains("Modern") || furnitureItemsName[type].Contains("Chic")){
				MeshRenderer[] fmeshrends = categoryItems[catnum,i].GetComponentsInChildren<MeshRenderer> ();
				for (int k=0; k<(fmeshrends.Length); k++){
					for (int l = 0; l < fmeshrends[k].materials.Length; l++) {
						if(fmeshrends[k].materials[l].shader.name == "DT Shaders/Diffuse Fast"){
							fmeshrends[k].materials[l].color = fcolor[col];
						}
					}
				}
			}

			createStoreItemCopyOnFloor(categoryItems[catnum,i],0f,0.8f);

			Debug.Log("Init furniture type "+type+" with color "+col);


			// Scale rules: MIXED designs use 0.07 for sofas and 0.05 otherwise, a Modern Mirror
			// uses 0.95, type 126 and up reads variousItemsScale[type-126], and everything else
			// uses 0.14.
			if(getFurnitureDesign(type) == MIXED){
				if(furnitureItemsName[type].Contains("Sofa")) scale = 0.07f;
				else scale = 0.05f;
			}
			else if(furnitureItemsName[type].Contains("Modern Mirror"))  scale = 0.95f;
			else if(type >= 126)  scale = variousItemsScale[type-126];
			else scale = 0.14f;


			break;


		case 6:
        case 17:
			// Category 0 always uses the male dummy and category 1 the female dummy, whatever the
			// id. From category 2 up, id 6 picks male and id 17 female.
			if(catnum == 0){

				categoryItems[catnum,i] = Instantiate(maleClothingDummy);
				categoryItems[catnum,i].SetActive(true);


				MaleDummyControl temp = categoryItems[catnum,i].GetComponent<MaleDummyControl>();
				temp.initClothes(type);
				if(catnum == 0){
					if(type < 124){
						scale = 0.18f;
					}else{
						scale = 0.12f;
					}
				}else {
					scale = 0.25f;
				}

			}else if(catnum == 1){

				categoryItems[catnum,i] = Instantiate(femaleClothingDummy);
				categoryItems[catnum,i].SetActive(true);

				StoreDummyControl temp = categoryItems[catnum,i].GetComponent<StoreDummyControl>();
				temp.initClothes(type);

				if(catnum == 1){

						// The first two branches both give 0.18, so female types below 142 (67+75)
						// get 0.18 and the rest get 0.12.
						if(type < 127){
						scale = 0.18f;
					}else if(type < 67+75){
						scale = 0.18f;
					}else{
						scale = 0.12f;
					}




				}else {
					scale = 0.25f;
				}

			}else if(catnum >= 2){
				if(id == 6){
					categoryItems[catnum,i] = Instantiate(maleClothingDummy);
					categoryItems[catnum,i].SetActive(true);


					MaleDummyControl temp = categoryItems[catnum,i].GetComponent<MaleDummyControl>();
					temp.initClothes(type);
				}else {
					categoryItems[catnum,i] = Instantiate(femaleClothingDummy);
					categoryItems[catnum,i].SetActive(true);


					StoreDummyControl temp = categoryItems[catnum,i].GetComponent<StoreDummyControl>();
					temp.initClothes(type);


				}

				scale = 0.25f;



			}

			// Every clothing dummy is turned to a yaw of 180 degrees, keeping its other angles.
			var q = categoryItems [catnum, i].transform.rotation;
			var angles = q.eulerAngles;
			angles.y = 180;
			q.eulerAngles = angles;
			categoryItems [catnum, i].transform.rotation = q;

			break;

		

		case 16:
			categoryItems[catnum,i] = Instantiate(miscBillboardItems[type]);
			scale = miscItemsScale[type];
			// Billboard types 31 and up are turned around to a yaw of 180 degrees.
			if(type>=31){
				var r = categoryItems [catnum, i].transform.rotation;
				var rangles = r.eulerAngles;
				rangles.y = 180;
				r.eulerAngles = rangles;
				categoryItems [catnum, i].transform.rotation = r;
			}


            createStoreItemCopyOnShelf(categoryItems[catnum,i], -1.5f, 1f);
			break;

		case 4:
			categoryItems[catnum,i] = Instantiate(wallpaperItem);
			// Wallpaper textures load from Resources on first use and stay cached in
			// wallpaperTextures; flooring does the same below.
			if (wallpaperTextures[type] == null) wallpaperTextures[type] = (Texture)Resources.Load ("Wallpaper/Wall" + type);
			categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",wallpaperTextures[type]);
			categoryItems[catnum,i].GetComponent<Renderer>().material.color = Color.white;
			scale = 0.3f;
			break;


		case 5:
			if (flooringTextures[type] == null) flooringTextures[type] = (Texture)Resources.Load ("Flooring/Floor" + type);
			categoryItems[catnum,i] = Instantiate(flooringItem);
			categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",flooringTextures[type]);
			categoryItems[catnum,i].GetComponent<Renderer>().material.color = Color.white;
			scale = 0.3f;
			break;

		case 11:

			categoryItems[catnum,i] = Instantiate(gardeningItem);
			categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",gardeningTextures[type]);

            scale = 0.3f;
            createStoreItemCopyOnBackWall(categoryItems[catnum, i], 1f, 2f, 0f);
            break;

		case 15:

			categoryItems[catnum,i] = Instantiate(gardeningItem);
			categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",pbs.hudcontrol.demolitionTexture);

            scale = 0.3f;
			break;

			case 22:

			categoryItems[catnum,i] = Instantiate(gardeningItem);
			categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",pbs.hudcontrol.lotteryTicketTexture);
			scale = 0.3f;
			break;


		case 13: //houses
		
			

			// Category 0 shows a flat layout picture. Other categories build a full house of the
			// player's size from the shared wall, roof, window and extras fields.
			if(catnum == 0){
				categoryItems[catnum,i] = Instantiate(gardeningItem);
				categoryItems[catnum,i].SetActive(true);
				categoryItems[catnum,i].GetComponent<Renderer>().material.SetTexture("_MainTex",houseLayoutTextures[type]);
				scale = 0.4f;
			}else{

				categoryItems[catnum,i] = Instantiate(houses[pbs.tfc.getPlayerHouseSize()]);
				categoryItems[catnum,i].SetActive(true);
				
				colorTypeBought = col;
				categoryItems[catnum,i].GetComponent<HouseControl>().initHouseStyle((HouseControl.houseStyles)wall,(HouseControl.houseStyles)roof,(HouseControl.houseStyles)window,col,extras);

				// The part on offer stays solid and the others are made transparent: types below 4
				// keep the wall, 4–7 the roof, 8–11 the windows, and 12 up the extras. A "Remove"
				// extras option gets no transparency.
				if(type < 4){
					categoryItems[catnum,i].GetComponent<HouseControl>().setWindowsTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setRoofTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setExtrasTransparent();
				}else if(type >= 4 && type < 8){
					categoryItems[catnum,i].GetComponent<HouseControl>().setWindowsTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setWallTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setExtrasTransparent();
				}else if(type >= 8 && type < 12){
					categoryItems[catnum,i].GetComponent<HouseControl>().setWallTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setRoofTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setExtrasTransparent();
				}else if(type >= 12 && !houseDesignName[type].Contains("Remove")){
					categoryItems[catnum,i].GetComponent<HouseControl>().setWallTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setRoofTransparent();
					categoryItems[catnum,i].GetComponent<HouseControl>().setWindowsTransparent();
				}

				scale = 0.01f;
				heightAdjust = 1.5f;
				// col is cleared here, so a house preview's slot records colour 0 below, while
				// colorTypeBought keeps the value passed in.
				col = 0;
			}

			break;

		default: break;
		}

		categoryItems[catnum,i].SetActive(true);
		Transform[] trans;
		trans = categoryItems[catnum,i].GetComponentsInChildren<Transform>();
		for (int j=0; j<(trans.Length); j++){
			// Every child is set to layer 23, not only the root, so the whole preview is on that
			// layer.
			trans[j].gameObject.layer = 23;
		}

		categoryItems[catnum,i].layer = 23;

		Vector3 pos = new Vector3((i*xgap),heightAdjust,0.6f);
		Vector3 scaleAdjust = new Vector3(scale,scale,scale);
		if(scale!=1){
			categoryItems[catnum,i].transform.localScale = scaleAdjust * globalScale;
		}
		categoryItems[catnum,i].transform.position = pos;

		categoryItemCol [catnum,i] = col;

		categorytots[catnum]++;

	}

	/// <summary>
	/// Clones o onto the next free floor spot, lifted by yadjust. Inside the tent the spot comes
	/// from tentFloorDisplayPositions, but the same floorDisplayPos index and the store array's
	/// length limit are used. When the spots run out it returns without a copy. The copy goes on
	/// layer 0 (root only) and into storeCopies so destroyStore can remove it.
	/// </summary>
	private void createStoreItemCopyOnFloor(GameObject o, float yadjust, float reScale){

		if (floorDisplayPos >= storeFloorDisplayPositions.Length) return;

		Vector3 pos;
		GameObject aol = Instantiate(o) as GameObject;

		if(pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.TENT)
			pos = new Vector3 (tentFloorDisplayPositions [floorDisplayPos].x, tentFloorDisplayPositions [floorDisplayPos].y, tentFloorDisplayPositions [floorDisplayPos].z);
		else
			pos = new Vector3 (storeFloorDisplayPositions [floorDisplayPos].x, storeFloorDisplayPositions [floorDisplayPos].y, storeFloorDisplayPositions [floorDisplayPos].z);

		pos.y += yadjust;
		aol.transform.position = pos;

		aol.transform.localScale *= reScale;
		aol.layer = 0;
		aol.SetActive (true);
		floorDisplayPos++;
		storeCopies[storeCopiesPos] = aol;
		storeCopiesPos++;

	}

	private void createStoreItemCopyOnFloorEdge(GameObject o, float yadjust, float reScale){

		if (floorEdgeDisplayPos >= storeFloorEdgeDisplayPositions.Length) return;

		GameObject aol = Instantiate(o) as GameObject;
		Vector3 pos = new Vector3 (storeFloorEdgeDisplayPositions [floorEdgeDisplayPos].x, storeFloorEdgeDisplayPositions [floorEdgeDisplayPos].y, storeFloorEdgeDisplayPositions [floorEdgeDisplayPos].z);
		pos.y += yadjust;
		aol.transform.position = pos;

		aol.transform.localScale *= reScale;

		aol.layer = 0;
		aol.SetActive (true);

		floorEdgeDisplayPos++;
		storeCopies[storeCopiesPos] = aol;
		storeCopiesPos++;

	}

    /// <summary>
    /// Same pattern as the floor copy, but it uses the back wall spots and adds an x-axis tilt of
    /// rotx degrees.
    /// </summary>
    private void createStoreItemCopyOnBackWall(GameObject o, float yadjust, float reScale, float rotx)
    {

        if (floorBackWallDisplayPos >= storeBackWallDisplayPositions.Length) return;

        GameObject aol = Instantiate(o) as GameObject;
        aol.layer = 0;

        Vector3 pos = new Vector3(storeBackWallDisplayPositions[floorBackWallDisplayPos].x, storeBackWallDisplayPositions[floorBackWallDisplayPos].y, storeBackWallDisplayPositions[floorBackWallDisplayPos].z);
        pos.y += yadjust;
        aol.transform.position = pos;

        aol.transform.localScale *= reScale;
        aol.transform.Rotate(rotx, 0, 0);
        aol.SetActive(true);

        floorBackWallDisplayPos++;
        storeCopies[storeCopiesPos] = aol;
        storeCopiesPos++;

    }

    /// <summary>
    /// It also returns when storeCopies is full. Copies with x below 180 are turned -30 degrees
    /// about y, and the others +30.
    /// </summary>
    private void createStoreItemCopyOnShelf(GameObject o, float yadjust, float reScale){

		if (shelfDisplayPos >= storeShelfDisplayPositions.Length) return;
        if (storeCopiesPos >= storeCopies.Length) return;

        GameObject aol = Instantiate(o) as GameObject;
		Vector3 pos = new Vector3 (storeShelfDisplayPositions [shelfDisplayPos].x, storeShelfDisplayPositions [shelfDisplayPos].y, storeShelfDisplayPositions [shelfDisplayPos].z);
		pos.y += yadjust;
		aol.transform.position = pos;
		aol.transform.localScale *= reScale;

		if(pos.x < 180){
			aol.transform.Rotate (0, -30, 0);
		}else{
			aol.transform.Rotate (0, 30, 0);
		}

		aol.layer = 0;
		aol.SetActive (true);
		shelfDisplayPos++;
		storeCopies[storeCopiesPos] = aol;
		storeCopiesPos++;

	}

    /// <summary>
    /// Shelf-back version of the shelf copy, with the same ±30 degree turn based on x, drawing from
    /// its own position array and counter.
    /// </summary>
    private void createStoreItemCopyOnShelfBack(GameObject o, float yadjust, float reScale)
    {
        if (shelfDisplayBackPos >= storeShelfDisplayBackPositions.Length) return;

        GameObject aol = Instantiate(o) as GameObject;
        Vector3 pos = new Vector3(storeShelfDisplayBackPositions[shelfDisplayBackPos].x, storeShelfDisplayBackPositions[shelfDisplayBackPos].y, storeShelfDisplayBackPositions[shelfDisplayBackPos].z);
        pos.y += yadjust;
        aol.transform.position = pos;
        aol.transform.localScale *= reScale;

        if (pos.x < 180)
        {
            aol.transform.Rotate(0, -30, 0);
        }
        else
        {
            aol.transform.Rotate(0, 30, 0);
        }

        aol.layer = 0;
        aol.SetActive(true);
        shelfDisplayBackPos++;
        storeCopies[storeCopiesPos] = aol;
        storeCopiesPos++;

    }

    /// <summary>
    /// Only the copies are destroyed and only storeCopiesPos is reset. The per-surface counters and
    /// the category previews are left as they are.
    /// </summary>
    public void destroyStore(){
		for (int i = 0; i<storeCopiesPos; i++){
			Destroy (storeCopies [i]);
		}
		storeCopiesPos = 0;
	}


	/// <summary>
	/// Stores the four room values (main, right, left, back at indices 0–3). It hides every layout
	/// object, then shows one shell for the combination of side rooms present plus one object per
	/// side room. Right rooms use index 10+right-1, left 13+left-1 and back 16+back-1; for example,
	/// right 2 shows index 11. Left and right together use shell index 8 directly. With no side
	/// rooms, only main-1 is shown.
	/// </summary>
	public void setInteriorRoomLayout(int main, int right, int left, int back){
		Debug.Log("main = "+main);
		interiorRoomLayout [0] = main;
		interiorRoomLayout [1] = right;
		interiorRoomLayout [2] = left;
		interiorRoomLayout [3] = back;

		for (int i = 0; i < interiorRoomLayouts.Length; i++) {
			interiorRoomLayouts [i].SetActive (false);

		}

		if (right == (int)PlayerHouseList.ROOMTYPES.NONE && left == (int)PlayerHouseList.ROOMTYPES.NONE && back == (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [main - 1].SetActive (true);
		} else if (right > (int)PlayerHouseList.ROOMTYPES.NONE && left == (int)PlayerHouseList.ROOMTYPES.NONE && back == (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [(int)PlayerHouseList.ROOMTYPES.ROOM_RIGHT-1].SetActive (true);
			interiorRoomLayouts [10 + right - 1].SetActive (true);
		} else if (left > (int)PlayerHouseList.ROOMTYPES.NONE && right == (int)PlayerHouseList.ROOMTYPES.NONE && back == (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [(int)PlayerHouseList.ROOMTYPES.ROOM_LEFT-1].SetActive (true);
			interiorRoomLayouts [13 + left - 1].SetActive (true);
		} else if (left > (int)PlayerHouseList.ROOMTYPES.NONE && right > (int)PlayerHouseList.ROOMTYPES.NONE && back == (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [8].SetActive (true);
			interiorRoomLayouts [13 + left - 1].SetActive (true);
			interiorRoomLayouts [10 + right - 1].SetActive (true);
		} else if (back > (int)PlayerHouseList.ROOMTYPES.NONE && right == (int)PlayerHouseList.ROOMTYPES.NONE && left == (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [(int)PlayerHouseList.ROOMTYPES.ROOM_BACK-1].SetActive (true);
			interiorRoomLayouts [16 + back - 1].SetActive (true);
		} else if (back > (int)PlayerHouseList.ROOMTYPES.NONE && right > (int)PlayerHouseList.ROOMTYPES.NONE && left == (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [(int)PlayerHouseList.ROOMTYPES.ROOM_BACKRIGHT-1].SetActive (true);
			interiorRoomLayouts [16 + back - 1].SetActive (true);
			interiorRoomLayouts [10 + right - 1].SetActive (true);
		} else if (back > (int)PlayerHouseList.ROOMTYPES.NONE && left > (int)PlayerHouseList.ROOMTYPES.NONE && right == (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [(int)PlayerHouseList.ROOMTYPES.ROOM_BACKLEFT-1].SetActive (true);
			interiorRoomLayouts [16 + back - 1].SetActive (true);
			interiorRoomLayouts [13 + left - 1].SetActive (true);
		} else if (back > (int)PlayerHouseList.ROOMTYPES.NONE && left > (int)PlayerHouseList.ROOMTYPES.NONE && right > (int)PlayerHouseList.ROOMTYPES.NONE) {
			interiorRoomLayouts [(int)PlayerHouseList.ROOMTYPES.ROOM_BACKLEFTRIGHT-1].SetActive (true);
			interiorRoomLayouts [16 + back - 1].SetActive (true);
			interiorRoomLayouts [13 + left - 1].SetActive (true);
			interiorRoomLayouts [10 + right - 1].SetActive (true);
		}

	}

	/// <summary>
	/// Blockers 0, 1 and 2 belong to the right, left and back rooms. A blocker whose room is absent
	/// keeps its current active state.
	/// </summary>
	public void blockInteriorDoors(bool block){
		if (interiorRoomLayout [1] > (int)PlayerHouseList.ROOMTYPES.NONE) {
			doorBlockers [0].SetActive (block);
		}

		if (interiorRoomLayout [2] > (int)PlayerHouseList.ROOMTYPES.NONE) {
			doorBlockers [1].SetActive (block);
		}

		if (interiorRoomLayout [3] > (int)PlayerHouseList.ROOMTYPES.NONE) {
			doorBlockers [2].SetActive (block);
		}
	}

	/// <summary>
	/// The four layout values are summed and used as the cost index. For example, main 2, right 1
	/// and the others 0 give houseUpgradeCost[3].
	/// </summary>
	public int getHouseUpgradeCost(){
		int i, c = 0;
		
		for (i = 0; i < 4; i++) {
			c+=interiorRoomLayout[i];
		}
			
		return houseUpgradeCost [c];
	}


	/// <summary>
	/// Picks a random reward into the shared rcf array as [kind, index, colour], using kind 16 for
	/// misc, 1 for seeds, 8 for minerals and 0 for tools. Every call overwrites and returns the
	/// same array, so callers should copy it before calling again. A choice of -1 is drawn at
	/// random; a choice outside 0–3 returns rcf unchanged.
	/// </summary>
	public int[] getRandomCommonItem(bool rare, int choice){
		
		int i=0;
		bool flag = false;

		if(choice==-1){
			choice = (int)(Random.value*4);
		}
		int r = COMMON;
		if(rare) r = RARE;

		//misc item
		if(choice == 0) {

			// Half of rare misc rolls hand off to getRandomFurniture with rarity 0.
			if(rare && Random.value < 0.5f) return getRandomFurniture(false, 0);

			i=(int)(Random.value*miscItemsName.Length);

			// Draws again until the rarity matches, so at least one misc item must have rarity r
			// or this never ends. The seed loop below has the same requirement over its 23
			// indices.
			while (!flag){
				i=(int)(Random.value*miscItemsName.Length);
				if(miscItemsRarity[i] == r){ 
					
					rcf[0]=16; rcf[1]=i; rcf[2]=0;
					flag = true;
				}
			}
		}

		//seed
		if(choice == 1) {
			i=(int)(Random.value*23);
			while (!flag){
				
				i=(int)(Random.value*23);
				if(pbs.plantControl.getPlantRarity(i) == r){ 
					
					rcf[0]=1; rcf[1]=i; rcf[2]=0;
					flag = true;
					
				}
			}
		}

		//minerals
		if(choice == 2) {

			i = pbs.mineralControl.getRandomMineral();
				rcf[0]=8; rcf[1]=i; rcf[2]=0;
					
		}

		//tools
		if(choice == 3) {
			// Only these six tool indices can be rewarded.
			int[] toolSelect = {0,3,6,9,12,15};
						i = toolSelect[(int)(Random.value*toolSelect.Length)];
			
			rcf[0]=0; rcf[1]=i; rcf[2]=0;
			
		}





		return rcf;

	}


	/// <summary>
	/// Draws indices from 0 to 150 until one passes its checks and writes [kind, index, colour]
	/// into rcf. With misc included, indices 125 and up map to misc item i-125 (i 130 gives misc
	/// 5). maxcost is 1000, or 3000 for rarity above 0. At least one item must pass, or the loop
	/// never ends.
	/// </summary>
	public int[] getRandomFurniture(bool includeMisc, int rarity){

		int i, j;
		int maxcost = 1000;
		int misclen = 26;
		if(!includeMisc) misclen=0;

		if(rarity>0) maxcost = 3000;


		int fc = 151 - misclen;
		bool flag = false;

		flag = false;
		while (!flag){
			
			i=(int)(Random.value*(fc + misclen));
			
			// Any index whose furnitureItemsName entry contains "Mirror" is redrawn. This check
			// uses the unshifted index, even in the misc range.
			if(furnitureItemsName[i].Contains("Mirror")){
				//nothing
			}else if(i >= fc){
				i-=(fc);
				if(getMiscItemRarity(i) == rarity && getMiscItemCost(i)<maxcost){
					flag = true;
					rcf[0]=16; rcf[1]=i; rcf[2]=0;				
				}
				
			}else if(getFurnitureItemRarity(i) == rarity && getFurnitureDesign(i) == MODERN ){
				// A Modern pick is kept only when the colour roll gives 3 or 4, and a Chic pick
				// only when it gives 7. Any other roll draws a fresh index.
				j=(int)(Random.value*5);
				if(j==3 || j==4){
					if(getFurnitureItemCost(i)<maxcost){
						rcf[0]=3; rcf[1]=i; rcf[2]=j; flag = true;
					}
				}
			}else if(getFurnitureItemRarity(i) == rarity && getFurnitureDesign(i) == CHIC ){
				j=(int)(Random.value*3)+5;
				if(j==7 && getFurnitureItemCost(i)<maxcost){
					flag = true;
					rcf[0]=3; rcf[1]=i; rcf[2]=j;
				}
				
			}else if(getFurnitureItemRarity(i) == rarity && getFurnitureItemCost(i)<maxcost){
				j=0;
				flag = true;
				rcf[0]=3; rcf[1]=i; rcf[2]=j;
			}
		}
		
		return rcf;
		
	}

	public float getFeaturePanelYPos(){
		return uiPanelY+uiYPos;
	}




	/// <summary>
	/// Toggles a try-on preview on the HUD body. Picking the same category and type again puts the
	/// player's real outfit back. Otherwise the store type is a combined index over tops, bottoms,
	/// suits, footwear and glasses in that order. The lengths of earlier groups are subtracted to
	/// get the index within its group, and it is scaled into the character's outfit fields.
	/// </summary>
	private void tryClothesOn(int type){

		CharacterGeneration cg = pbs.hudcontrol.playerBodyHUD;
		CharacterGeneration pcg = pbs.playerOPC.cg;

		cg.setLayer(13);

		if(tryingClothesOnCat == currentCat && tryingClothesOnType == type){
			tryingClothesOnCat = -1;
			tryingClothesOnType = -1;	
			
			cg.randomSuit = pcg.randomSuit;
			cg.randomTop = pcg.randomTop;
			cg.randomBottom = pcg.randomBottom;
			cg.randomGlasses = pcg.randomGlasses;
			cg.randomFootwear = pcg.randomFootwear;

			cg.setModel ();

		}else{
			tryingClothesOnCat = currentCat;
			tryingClothesOnType = type;

			pbs.sfx.playSoundFX (SoundFXController.fx.SFX_SWAP_CLOTHES);
			


			if(currentCat == 3){
			//glasses


				if((int)cg.npcGender == (int)PLAYERGENDER.MALE){
					// For example, with male top, bottom, suit and footwear lengths 10, 8, 4 and
					// 6, glasses type 30 becomes 2.
					type -= (cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength() + cg.getMaleSuitCombosLength() + cg.getMaleFootwearCombosLength());
				}else{
					type -= (cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength() + cg.getFemaleSuitCombosLength() + cg.getFemaleFootwearCombosLength());
				}

				cg.randomGlasses = type;
				cg.setModel();
				cg.setLayer(13);

			}else if(currentCat == 2){
				//footwear

				if((int)cg.npcGender == (int)PLAYERGENDER.MALE){
					type -= (cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength() + cg.getMaleSuitCombosLength());
				}else{
					type -= (cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength() + cg.getFemaleSuitCombosLength());
				}

				cg.randomFootwear = type*Constants.maxClothingItems;
				cg.setModel();
				cg.setLayer(13);


			}else {
			//top,bottom,suit

				if(cg.randomSuit >=0 ){
					cg.randomTop = 0;
					cg.randomBottom = 0;
				}
				cg.randomSuit = -1;

				if((int)cg.npcGender == (int)PLAYERGENDER.MALE){
					//male

					if(type < cg.getMaleTopCombosLength()){
						cg.randomTop = type*Constants.maxClothingItems;
					}else{
						//bottoms
						type-=cg.getMaleTopCombosLength();
						if(type < cg.getMaleBottomCombosLength()){
							cg.randomTop = pcg.randomTop;
							cg.randomBottom = type*Constants.maxClothingItems;
						}else{
							type-=cg.getMaleBottomCombosLength();
							// Suits are spaced by maxClothingItems+2, unlike tops, bottoms and
							// footwear.
							cg.randomSuit = type*(Constants.maxClothingItems+2);//suit
							cg.randomTop = pcg.randomTop;
							cg.randomBottom = pcg.randomBottom;
						}
					}
				}else{
					//female

					if(type < cg.getFemaleTopCombosLength()){
						cg.randomTop = type*Constants.maxClothingItems;
					}else{
						//bottoms
						type-=cg.getFemaleTopCombosLength();
						if(type < cg.getFemaleBottomCombosLength()){
							cg.randomBottom = type*Constants.maxClothingItems;
						}else{
							type-=cg.getFemaleBottomCombosLength();
							cg.randomSuit = type*(Constants.maxClothingItems+2);//suit
							cg.randomTop = pcg.randomTop;
							cg.randomBottom = pcg.randomBottom;
						}
					}

				}
				cg.setModel();

			}
			
		}

	}

}
