/*
 * Builds the stock of the town's stores and keeps it between sessions in PlayerPrefs strings.
 * initStore either restores a saved clothes or general store or rolls a new one. Each new pick
 * repeats a random draw until it finds an item of the wanted rarity that the matching pick list
 * does not already hold. initStore then adds the fixed bakery and tool lines and saves the result.
 * The NPC store methods fill category 0 with six distinct items drawn from tiers 1 and 2. Every
 * save method packs category counts and (ID, type, col) triples into one char string, and each
 * load method reads them back in the same order.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public partial class TownFeatureUI : MonoBehaviour {
	
	//! Initialisation method for creating store.
	/*!
	   \param clothes Trigger to reset clothes store. Just uses a boolean which can
	   		then be checked in other methods in order to use the correct lists
	 */
	public void initStore(bool clothes) {
		
		// i holds the rarity being drawn, or serves as a plain loop index in the fixed lists. j
		// counts picks within a tier, and k is left equal to the list pointer when a duplicate
		// scan finds no match, which is how each draw tells a fresh pick from a repeat.
		int i;
		int j;
		int k;
		int design;
		
		// With ordinance 3 enabled, each general-store furniture and misc tier gets one more pick,
		// so 3/2/1 become 4/3/2.
		int bonus = 0;
		if(pbs.menuControl.isOrdinanceEnabled(3)) {
			bonus = 1;
		}

		bool itemset = false;
		
		// All five category totals start at zero, so a freshly rolled or loaded store never keeps
		// counts from the previous stock.
		categorytots[0] = 0;
		categorytots[1] = 0;
		categorytots[2] = 0;
		categorytots[3] = 0;
		categorytots[4] = 0;
		
		totalCategories = 5;
		
		floorDisplayPos 		= 0;
		floorEdgeDisplayPos 	= 0;
		floorBackWallDisplayPos = 0;
		shelfDisplayPos = 0;
		
		miscItemsListPnt = 0;
		furnItemsListPnt = 0;
		travellerItemsListPnt = 0;
		flooringListPnt = 0;
		wallpaperListPnt = 0;
		artworkItemsListPnt = 0;
		// The duplicate scans only read entries below each pointer, so zeroing the pointers above
		// is what actually empties the pick lists.
		resetLists();
		
		clothesStoreOn = clothes;
		
		if(clothesStoreOn == true) {
			//Load the clothes store, or if clothes are reset do that
			if(PlayerPrefs.GetBool("ResetClothes") == false && loadClothesStore() == true) {
				// A successful load keeps the saved clothes, and the random roll, the save and the
				// ResetClothes clear below are all skipped.
				return;
			}
			int rand;
			// Trousers are drawn as four common, then two uncommon, then two rare, all into
			// category 0 with type 6.
			i = COMMON;
			// The pointer is reset for every rarity tier. Each index has a single rarity, so picks
			// from an earlier tier can never match the current tier's draws, and only same-tier
			// repeats need catching.
			clothingItemsListPnt = 0;
			
			//Trousers
			for(j = 0; j < 4; j++) {
				itemset = false;
				
				// The loop only ends when an unpicked index of the wanted rarity turns up, so the
				// catalogue must hold at least as many such trousers as the tier asks for.
				while(itemset == false) {
					// Scaling Random.value by 139 gives a trouser index in the shared range. The
					// gender-specific ones start at 139 and are added separately below.
					rand = (int) (Random.value * 139);
					//Check rarity
					if(getClothingRarity(6, rand) == (byte) i) {
						//See if this rand has been picked before
						for(k = 0; k < clothingItemsListPnt; k++) {
							if(clothingItemsList[k] == rand) {
								break;
							}
						}
						//If it wasn't picked
						if(k == clothingItemsListPnt) {
							//Exit loop
							itemset = true;
							//Add item the store
							addItemToStoreCategory(0, 6, rand, 0);
							//Add it to the list of selected clothes
							clothingItemsList[clothingItemsListPnt] = rand;
							clothingItemsListPnt++;
						}
					}
				}
			}
			//Same again for uncommon and rare
			i = UNCOMMON;
			// The pointer is cleared again so the uncommon picks are checked only against each
			// other.
			clothingItemsListPnt = 0;
			for(j = 0; j < 2; j++) {
				itemset = false;
				
				while(itemset == false) {
					rand = (int) (Random.value * 139);
					if(getClothingRarity(6, rand) == (byte) i) {
						for(k = 0; k < clothingItemsListPnt; k++) {
							if(clothingItemsList[k] == rand) {
								break;
							}
						}
						if(k == clothingItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(0, 6, rand, 0);
							clothingItemsList[clothingItemsListPnt] = rand;
							clothingItemsListPnt++;
						}
					}
				}
			}
			i = RARE;
			clothingItemsListPnt = 0;
			for(j = 0; j < 2; j++) {
				itemset = false;
				
				while(itemset == false) {
					rand = (int) (Random.value * 139);
					if(getClothingRarity(6, rand) == (byte) i) {
						for(k = 0; k < clothingItemsListPnt; k++) {
							if(clothingItemsList[k] == rand) {
								break;
							}
						}
						if(k == clothingItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(0, 6, rand, 0);
							clothingItemsList[clothingItemsListPnt] = rand;
							clothingItemsListPnt++;
						}
					}
				}
			}
			
			//Tops
			i = COMMON;
			// Tops use type 17, category 1 and a range of 189 indices, with the same 4/2/2 split
			// across the three rarities.
			clothingItemsListPnt = 0;
			for(j = 0; j < 4; j++) {
				itemset = false;
				
				while(itemset == false) {
					rand = (int) (Random.value * 189);
					if(getClothingRarity(17, rand) == (byte) i) {
						for(k = 0; k < clothingItemsListPnt; k++) {
							if(clothingItemsList[k] == rand) {
								break;
							}
						}
						if(k == clothingItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(1, 17, rand, 0);
							clothingItemsList[clothingItemsListPnt] = rand;
							clothingItemsListPnt++;
						}
					}
				}
			}
			i = UNCOMMON;
			clothingItemsListPnt = 0;
			for(j = 0; j < 2; j++) {
				itemset = false;
				
				while(itemset == false) {
					rand = (int) (Random.value * 189);
					if(getClothingRarity(17, rand) == (byte) i) {
						for(k = 0; k < clothingItemsListPnt; k++) {
							if(clothingItemsList[k] == rand) {
								break;
							}
						}
						if(k == clothingItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(1, 17, rand, 0);
							clothingItemsList[clothingItemsListPnt] = rand;
							clothingItemsListPnt++;
						}
					}
				}
			}
			i = RARE;
			clothingItemsListPnt = 0;
			for(j = 0; j < 2; j++) {
				itemset = false;

				while(itemset == false) {
					rand = (int) (Random.value * 189);
					if(getClothingRarity(17, rand) == (byte) i) {
						for(k = 0; k < clothingItemsListPnt; k++) {
							if(clothingItemsList[k] == rand) {
								break;
							}
						}
						if(k == clothingItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(1, 17, rand, 0);
							clothingItemsList[clothingItemsListPnt] = rand;
							clothingItemsListPnt++;
						}
					}
				}
			}
			
			//Same for the character's gender
			if(pbs.playerOPC.cg.npcGender == (byte) 0) {
				// Both branches add the same four items: trousers from 139 to 146 and 147 to 156,
				// and tops from 189 to 198 and 199 to 208, into categories 2 and 3. Only the order
				// differs: gender 0 gets trousers first, any other value gets tops first.
				rand = 139 + (int)(Random.value * 8);
				addItemToStoreCategory(2, 6, rand, 0);
				rand = 147 + (int)(Random.value * 10);
				addItemToStoreCategory(3, 6, rand, 0);
				
				rand = 189 + (int)(Random.value * 10);
				addItemToStoreCategory(2, 17, rand, 0);
				rand = 199 + (int)(Random.value * 10);
				addItemToStoreCategory(3, 17, rand, 0);
			} else {
				rand = 189 + (int)(Random.value * 10);
				addItemToStoreCategory(2, 17, rand, 0);
				rand = 199 + (int)(Random.value * 10);
				addItemToStoreCategory(3, 17, rand, 0);
				
				rand = 139 + (int)(Random.value * 8);
				addItemToStoreCategory(2, 6, rand, 0);
				rand = 147 + (int)(Random.value * 10);
				addItemToStoreCategory(3, 6, rand, 0);
			}
			
			//Finally save the store
			saveClothesStore();
			//Finally reset clothes to false
			PlayerPrefs.SetBool("ResetClothes",false);
			
		} else {
			//If debug mode is 0 then try to load the store
			if(pbs.menuControl.debugSet[0] == 0 && PlayerPrefs.GetBool("ResetStore") == false) {
				// A saved general store is tried only when debug value 0 is set and no reset was
				// requested. Debug builds always rebuild.
				Debug.Log("Trying to load store");
				if(loadStore() == true) {
					return;
				}
				// A failed load falls through to roll a fresh store, which is then saved.
				Debug.Log("Did not load store");
			}
			int rand;
			
			// Debug value 1 stocks every misc item, artwork, wallpaper index below 27 and flooring
			// index below 25, plus the listed furniture ranges. Any other nonzero value rolls
			// random stock but skips the save further down.
			if(pbs.menuControl.debugSet[0] == 1) {
				for(i = 0; i < miscItemsName.Length; i++) {
					addItemToStoreCategory(0, 16, i, 0);
				}
				
				for(i = 47; i < 151; i++) {
					addItemToStoreCategory(0, 3, i, 0);
				}
				
				// Furniture 12 to 24 is listed once for each design 0 to 4, and 35 to 46 once for
				// each design 5 to 7. All other listed furniture uses design 0.
				for(i = 12; i < 25; i++) {
					addItemToStoreCategory(0, 3, i, 1);
					addItemToStoreCategory(0, 3, i, 2);
					addItemToStoreCategory(0, 3, i, 3);
					addItemToStoreCategory(0, 3, i, 4);
					addItemToStoreCategory(0, 3, i, 0);
				}
				for(i = 35; i < 47; i++) {
					addItemToStoreCategory(0, 3, i, 5);
					addItemToStoreCategory(0, 3, i, 6);
					addItemToStoreCategory(0, 3, i, 7);
				}
				for(i = 0; i < 12; i++) {
					addItemToStoreCategory(0, 3, i, 0);
				}
				for(i = 25; i < 35; i++) {
					addItemToStoreCategory(0, 3, i, 0);
				}
				for(i = 0; i < artworkTextures.Length; i++) {
					addItemToStoreCategory(0, 12, i, 0);
				}
				for(i = 0; i < 27; i++) {
					addItemToStoreCategory(2, 4, i, 0);
				}
				for(i = 0; i < 25; i++) {
					addItemToStoreCategory(3, 5, i, 0);
				}
			} else {
				Debug.Log("flooringListPnt = " + flooringListPnt);
				
				//Get The playing time
				int playingtime = 99999;
				// The price cap grows with time since first play. For example, 30 hours is under
				// the two-day limit, so items costing up to 1000 pass. Under 24 hours the cap is
				// 500, and from two days on it is 99999.
				if(pbs.systemTime - pbs.firstPlayedTimeStamp < 3600 * 24) {
					playingtime = 500;
				} else if(pbs.systemTime - pbs.firstPlayedTimeStamp < 3600 * 24 * 2) {
					playingtime = 1000;
				}
				
				i = COMMON;
				// Each pass adds exactly one item, either misc into type 16 or furniture into type
				// 3, all in category 0.
				for(j = 0; j < 3 + bonus; j++) {
					itemset = false;
					while(itemset == false) {
						//Pick an item
						rand = (int) (Random.value * 151);
						//Check rarity
						if(rand >= 125) {
							// Draws from 125 to 150 map to misc indices 0 to 25. Lower draws are
							// furniture indices.
							rand -= 125;
							//Look for misc items i.e. >= 125
							if(getMiscItemRarity(rand) == (byte) i && (getMiscItemCost(rand) <= playingtime)) {
								//Check it is not already set (rand)
								for(k = 0; k < miscItemsListPnt; k++) {
									if(miscItemsList[k] == rand) {
										break;
									}
								}
								if(k == miscItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 16, rand, 0);
									miscItemsList[miscItemsListPnt] = rand;
									miscItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == (byte) i && getFurnitureDesign(rand) == MODERN && (getFurnitureItemCost(rand) <= playingtime)) {
							// A common MODERN item is accepted only with design 3 or 4, two
							// chances in five. With any other roll the draw is rejected outright,
							// because the else-if chain does not fall through to the plain branch.
							design = (int)(Random.value * 5);
							if(design == 3 || design == 4) {
								//Check it's not already set
								for(k = 0; k < furnItemsListPnt; k++) {
									if(furnItemsList[k] == rand) {
										break;
									}
								}
								if(k == furnItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 3, rand, design);
									furnItemsList[furnItemsListPnt] = rand;
									furnItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == (byte) i && getFurnitureDesign(rand) == CHIC && (getFurnitureItemCost(rand) <= playingtime)) {
							// The design roll is 5, 6 or 7, and only 7 is kept for a common CHIC
							// item in this tier.
							design = (int)(Random.value * 3) + 5;
							if(design == 7) {
								//Check it's not already set
								for(k = 0; k < furnItemsListPnt; k++) {
									if(furnItemsList[k] == rand) {
										break;
									}
								}
								if(k == furnItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 3, rand, design);
									furnItemsList[furnItemsListPnt] = rand;
									furnItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == (byte) i && (getFurnitureItemCost(rand) <= playingtime)) {
							// Furniture that is neither MODERN nor CHIC is stocked with design 0.
							// furnItemsList is shared across all three tiers, so one furniture
							// index appears at most once in the store whatever its design.
							design = 0;
							//Check it's not already set
							for(k = 0; k < furnItemsListPnt; k++) {
								if(furnItemsList[k] == rand) {
									break;
								}
							}
							if(k == furnItemsListPnt) {
								itemset = true;
								addItemToStoreCategory(0, 3, rand, design);
								furnItemsList[furnItemsListPnt] = rand;
								furnItemsListPnt++;
							}
						}
					}
				}
				
				i = UNCOMMON;
				// The uncommon tier checks misc items against UNCOMMON. For furniture, it also
				// takes COMMON-rarity MODERN and CHIC items, but only in other designs, and takes
				// furniture of true UNCOMMON rarity only through the last branch.
				for(j = 0; j < 2 + bonus; j++) {
					itemset = false;
					while(itemset == false) {
						//Pick an item
						rand = (int) (Random.value * 151);
						//Check rarity
						if(rand >= 125) {
							rand -= 125;
							//Look for misc items i.e. >= 125
							if(getMiscItemRarity(rand) == (byte) i && (getMiscItemCost(rand) <= playingtime)) {
								//Check it is not already set (rand)
								for(k = 0; k < miscItemsListPnt; k++) {
									if(miscItemsList[k] == rand) {
										break;
									}
								}
								if(k == miscItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 16, rand, 0);
									miscItemsList[miscItemsListPnt] = rand;
									miscItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == COMMON && getFurnitureDesign(rand) == MODERN && (getFurnitureItemCost(rand) <= playingtime)) {
							// A common MODERN item enters this tier only with design 1, one roll
							// in five.
							design = (int)(Random.value * 5);
							if(design == 1) {
								//Check it's not already set
								for(k = 0; k < furnItemsListPnt; k++) {
									if(furnItemsList[k] == rand) {
										break;
									}
								}
								if(k == furnItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 3, rand, design);
									furnItemsList[furnItemsListPnt] = rand;
									furnItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == COMMON && getFurnitureDesign(rand) == CHIC && (getFurnitureItemCost(rand) <= playingtime)) {
							// Designs 5 and 6 are the CHIC variants kept here, complementing
							// design 7 in the common tier.
							design = (int)(Random.value * 3) + 5;
							if(design < 7) {
								//Check it's not already set
								for(k = 0; k < furnItemsListPnt; k++) {
									if(furnItemsList[k] == rand) {
										break;
									}
								}
								if(k == furnItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 3, rand, design);
									furnItemsList[furnItemsListPnt] = rand;
									furnItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == (byte) i && (getFurnitureItemCost(rand) <= playingtime)) {
							// The pointer was not reset between tiers, so this check also rejects
							// any furniture already picked in the common tier.
							design = 0;
							//Check it's not already set
							for(k = 0; k < furnItemsListPnt; k++) {
								if(furnItemsList[k] == rand) {
									break;
								}
							}
							if(k == furnItemsListPnt) {
								itemset = true;
								addItemToStoreCategory(0, 3, rand, design);
								furnItemsList[furnItemsListPnt] = rand;
								furnItemsListPnt++;
							}
						}
					}
				}
				
				i = RARE;
				// In the rare tier a misc item's cost must be strictly below the cap, while
				// furniture may equal it.
				for(j = 0; j < 1 + bonus; j++) {
					itemset = false;
					while(itemset == false) {
						//Pick an item
						rand = (int) (Random.value * 151);
						//Check rarity
						if(rand >= 125) {
							rand -= 125;
							//Look for misc items i.e. >= 125
							if(getMiscItemRarity(rand) == (byte) i && (getMiscItemCost(rand) < playingtime)) {
								//Check it is not already set (rand)
								for(k = 0; k < miscItemsListPnt; k++) {
									if(miscItemsList[k] == rand) {
										break;
									}
								}
								if(k == miscItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 16, rand, 0);
									miscItemsList[miscItemsListPnt] = rand;
									miscItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == COMMON &&  getFurnitureDesign(rand) == MODERN && (getFurnitureItemCost(rand) <= playingtime)) {
							// Common MODERN furniture reaches the rare tier with design 0 or 2,
							// the rolls that the common and uncommon tiers reject. Common CHIC
							// items can never be picked here.
							design = (int)(Random.value * 5);
							if(design == 0 || design == 2) {
								//Check it's not already set
								for(k = 0; k < furnItemsListPnt; k++) {
									if(furnItemsList[k] == rand) {
										break;
									}
								}
								if(k == furnItemsListPnt) {
									itemset = true;
									addItemToStoreCategory(0, 3, rand, design);
									furnItemsList[furnItemsListPnt] = rand;
									furnItemsListPnt++;
								}
							}
						} else if(getFurnitureItemRarity(rand) == (byte) i && (getFurnitureItemCost(rand) <= playingtime)) {
							design = 0;
							//Check it's not already set
							for(k = 0; k < furnItemsListPnt; k++) {
								if(furnItemsList[k] == rand) {
									break;
								}
							}
							if(k == furnItemsListPnt) {
								itemset = true;
								addItemToStoreCategory(0, 3, rand, design);
								furnItemsList[furnItemsListPnt] = rand;
								furnItemsListPnt++;
							}
						}
					}
				}
				
				//The artworks
				//Some pics can be common or uncommon
				for(j = 0; j < 2; j++) {
					// Two artworks are picked whose rarity equals the loop counter, 0 and then 1.
					itemset = false;
					while(itemset == false) {
						//Pick an item
						rand = (int) (Random.value * (artworkTextures.Length));
						//Check rarity
						if(getArtworksRarity(rand) == j) {
							//Check it has not been set already
							for(k = 0; k < artworkItemsListPnt; k++) {
								if(artworkItemsList[k] == rand) {
									break;
								}
							}
							if(k == artworkItemsListPnt) {
								itemset = true;
								addItemToStoreCategory(0, 12, rand, 0);
								artworkItemsList[artworkItemsListPnt] = rand;
								artworkItemsListPnt++;
							}
						}
					}
				}
				// A roll of 0 to 99 sets the extra artwork's rarity. Below 8 is rare (8%), 8 to 19
				// is uncommon (12%), and the rest is common. For example, a roll of 15 gives
				// UNCOMMON.
				i = (int)(Random.value * 100);
				if(i < 8) {
					i = RARE;
				} else if(i < 20) {
					i = UNCOMMON;
				} else {
					i = COMMON;
				}
				//Extra item of a random rarity to stock
				itemset = false;
				while(itemset == false) {
					//Pick an item
					rand = (int) (Random.value * (artworkTextures.Length));
					//Check rarity
					if(getArtworksRarity(rand) == (byte) i) {
						//Check it has not been set already
						for(k = 0; k < artworkItemsListPnt; k++) {
							if(artworkItemsList[k] == rand) {
								break;
							}
						}
						if(k == artworkItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(0, 12, rand, 0);
							artworkItemsList[artworkItemsListPnt] = rand;
							artworkItemsListPnt++;
						}
					}
				}
				
				//Do the flooring
				for(j = 0; j < 2; j++) {
					// Flooring gets two common picks, then one uncommon and one rare, all in
					// category 3 with type 5. flooringRarity must have an entry for every
					// flooringName index that can be drawn.
					itemset = false;
					while(itemset == false) {
						//Pick an item
						rand = (int) (Random.value * (flooringName.Length));
						//Check rarity
						if(flooringRarity[rand] == COMMON) {
							//Check it has not been set already
							for(k = 0; k < flooringListPnt; k++) {
								if(flooringItemsList[k] == rand) {
									break;
								}
							}
							if(k == flooringListPnt) {
								itemset = true;
								addItemToStoreCategory(3, 5, rand, 0);
								flooringItemsList[flooringListPnt] = rand;
								flooringListPnt++;
							}
						}
					}
				}
				
				// flooringItemsList is not reset here, but an uncommon index can never equal an
				// earlier common pick. The scan still keeps the list pointer in step.
				itemset = false;
				while(itemset == false) {
					//Pick an item
					rand = (int) (Random.value * (flooringName.Length));
					//Check rarity
					if(flooringRarity[rand] == UNCOMMON) {
						//Check it has not been set already
						for(k = 0; k < flooringListPnt; k++) {
							if(flooringItemsList[k] == rand) {
								break;
							}
						}
						if(k == flooringListPnt) {
							itemset = true;
							addItemToStoreCategory(3, 5, rand, 0);
							flooringItemsList[flooringListPnt] = rand;
							flooringListPnt++;
						}
					}
				}
				
				itemset = false;
				while(itemset == false) {
					//Pick an item
					rand = (int) (Random.value * (flooringName.Length));
					//Check rarity
					if(flooringRarity[rand] == RARE) {
						//Check it has not been set already
						for(k = 0; k < flooringListPnt; k++) {
							if(flooringItemsList[k] == rand) {
								break;
							}
						}
						if(k == flooringListPnt) {
							itemset = true;
							addItemToStoreCategory(3, 5, rand, 0);
							flooringItemsList[flooringListPnt] = rand;
							flooringListPnt++;
						}
					}
				}
				
				//Do the wallpaper
				for(j = 0; j < 2; j++) {
					// Wallpaper mirrors flooring with the same 2/1/1 split, in category 2 with
					// type 4, checked against wallpaperRarity.
					itemset = false;
					while(itemset == false) {
						//Pick an item
						rand = (int) (Random.value * (wallpaperName.Length));
						//Check rarity
						if(wallpaperRarity[rand] == COMMON) {
							//Check it is not already set (rand)
							for(k = 0; k < wallpaperListPnt; k++) {
								if(wallpaperItemsList[k] == rand) {
									break;
								}
							}
							if(k == wallpaperListPnt) {
								itemset = true;
								addItemToStoreCategory(2, 4, rand, 0);
								wallpaperItemsList[wallpaperListPnt] = rand;
								wallpaperListPnt++;
							}
						}
					}
				}
				
				itemset = false;
				while(itemset == false) {
					//Pick an item
					rand = (int) (Random.value * (wallpaperName.Length));
					//Check rarity
					if(wallpaperRarity[rand] == UNCOMMON) {
						//Check it is not already set (rand)
						for(k = 0; k < wallpaperListPnt; k++) {
							if(wallpaperItemsList[k] == rand) {
								break;
							}
						}
						if(k == wallpaperListPnt) {
							itemset = true;
							addItemToStoreCategory(2, 4, rand, 0);
							wallpaperItemsList[wallpaperListPnt] = rand;
							wallpaperListPnt++;
						}
					}
				}
				
				itemset = false;
				while(itemset == false) {
					//Pick an item
					rand = (int) (Random.value * (wallpaperName.Length));
					//Check rarity
					if(wallpaperRarity[rand] == RARE) {
						//Check it is not already set (rand)
						for(k = 0; k < wallpaperListPnt; k++) {
							if(wallpaperItemsList[k] == rand) {
								break;
							}
						}
						if(k == wallpaperListPnt) {
							itemset = true;
							addItemToStoreCategory(2, 4, rand, 0);
							wallpaperItemsList[wallpaperListPnt] = rand;
							wallpaperListPnt++;
						}
					}
				}
			}
			
			//Bakery stuff
			if(PlayerPrefs.GetBool("HASLOTTERYTICKET") == false) {
				// The lottery ticket is offered only while the HASLOTTERYTICKET preference is
				// false.
				addItemToStoreCategory(1, 22, 0, 0);
			}
			
			// Category 1 type 0 items come in groups of three. The first two of each group are
			// always stocked, and the third appears only once its play statistic reaches the
			// threshold shown, or in debug value 1.
			addItemToStoreCategory(1, 0, 15, 0);
			addItemToStoreCategory(1, 0, 16, 0);
			//Check for mini-games
			if(pbs.playerOPC.miscData[ObjectPathController.TOTALTREESCHOPPED] >= 50 || pbs.menuControl.debugSet[0] == 1) {
				addItemToStoreCategory(1, 0, 17, 0);
			}
			addItemToStoreCategory(1, 0, 6, 0);
			addItemToStoreCategory(1, 0, 7, 0);
			// Unlike the other unlocks, this one reads a grass-cut counter from portraitGrabber's
			// pmStats instead of playerOPC.miscData.
			if(pbs.portraitGrabber.pmStats[0, PortraitGrabber.TOTALGRASSCUT] >= 300 || pbs.menuControl.debugSet[0] == 1) {
				addItemToStoreCategory(1, 0, 8, 0);
			}
			addItemToStoreCategory(1, 0, 0, 0);
			addItemToStoreCategory(1, 0, 1, 0);
			// This unlock needs all three insect counts at once: at least 11 common, 10 uncommon
			// and 7 rare.
			if(pbs.menuControl.debugSet[0] == 1 || (pbs.playerOPC.miscData[ObjectPathController.TOTALCOMMONINSECTSCAUGHT] >= 11
				&& pbs.playerOPC.miscData[ObjectPathController.TOTALUNCOMMONINSECTSCAUGHT] >= 10
				&& pbs.playerOPC.miscData[ObjectPathController.TOTALRAREINSECTSCAUGHT] >= 7)) {
					addItemToStoreCategory(1, 0, 2, 0);
			}
			addItemToStoreCategory(1, 0, 9, 0);
			addItemToStoreCategory(1, 0, 10, 0);
			if(pbs.playerOPC.miscData[ObjectPathController.TOTALMINERALSFOUND] >= 50 || pbs.menuControl.debugSet[0] == 1) {
				addItemToStoreCategory(1, 0, 11, 0);
			}
			addItemToStoreCategory(1, 0, 3, 0);
			addItemToStoreCategory(1, 0, 4, 0);
			if(pbs.playerOPC.miscData[ObjectPathController.TOTALTREASURESFOUND] >= 50 || pbs.menuControl.debugSet[0] == 1) {
				addItemToStoreCategory(1, 0, 5, 0);
			}
			addItemToStoreCategory(1, 0, 12, 0);
			addItemToStoreCategory(1, 0, 13, 0);
			if(pbs.playerOPC.miscData[ObjectPathController.TOTALPLANTSPECIESBRED] >= 15 || pbs.menuControl.debugSet[0] == 1) {
				addItemToStoreCategory(1, 0, 14, 0);
			}
			
			// Each of the five tiers entries is stored minus one as a type 1 index, so tiers must
			// hold values of at least 1.
			for(i = 0; i < 5; i++) {
				addItemToStoreCategory(4, 1, tiers[i] - 1, 0);
			}
			addItemToStoreCategory(4, 21, 0, 0);
			addItemToStoreCategory(4, 21, 1, 0);
			addItemToStoreCategory(4, 21, 2, 0);
			addItemToStoreCategory(4, 2, 30, 0);
			addItemToStoreCategory(4, 2, 31, 0);
			addItemToStoreCategory(4, 2, 32, 0);
			addItemToStoreCategory(4, 2, 25, 0);
			addItemToStoreCategory(4, 2, 26, 0);
			addItemToStoreCategory(4, 2, 27, 0);
			for(i = 0; i < 3; i++) {
				addItemToStoreCategory(4, 11, i, 0);
			}
			
			//Egg
			addItemToStoreCategory(4, 15, 0, 0);
			
			//Save the store unless it's the testing store
			if(pbs.menuControl.debugSet[0] == 0) {
				// Only debug value 0 saves the store, so a debug stock never overwrites the saved
				// one.
				saveStore();
			}
			// ResetStore is cleared even when the save is skipped, so one reset request is used up
			// by the next store build.
			PlayerPrefs.SetBool("ResetStore",false);
		}
	}
	
	//! Resets the (artwork, misc, furniture, wallpaper, flooring) lists
	void resetLists() {
		// travellerItemsList itself is not refilled here, but zeroing its pointer is enough
		// because the scans stop at the pointer.
		travellerItemsListPnt = 0;
		for(int i = 0; i < artworkItemsList.Length; i++) {
			artworkItemsList[i] = -1;
		}
		for(int i = 0; i < miscItemsList.Length; i++) {
			miscItemsList[i] = -1;
		}
		for(int i = 0; i < furnItemsList.Length; i++) {
			furnItemsList[i] = -1;
		}
		for(int i = 0; i < wallpaperItemsList.Length; i++) {
			wallpaperItemsList[i] = -1;
		}
		for(int i = 0; i < flooringItemsList.Length; i++) {
			flooringItemsList[i] = -1;
		}
	}
	
	/************ NPC shops *************/
	//! Resets/initialises the Artist store. 2 tiers of artworks
	public void initArtistStore() {
		// Three rounds of tiers 1 and 2 give six distinct artworks in category 0. At least three
		// artworks of each tier must exist, or a draw never ends.
		resetLists();
		floorDisplayPos = 0;
		
		int i;
		int j;
		int k;
		
		//For each set
		for (int artindex = 0; artindex < 3; artindex++) {
			//Pick a tier
			for (j = 1; j < 3; j++) {
				bool itemset = false;
				while (itemset == false) {
					//Pick an item
					i = (int)(Random.value * artworkTextures.Length);
					//Check rarity
					if (getArtworksRarity(i) == j) {
						//Check it has not been set already
						for (k = 0; k < travellerItemsListPnt; k++) {
							if (travellerItemsList[k] == i) {
								break;
							}
						}
						if (k == travellerItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(0, 12, i, 0);
							travellerItemsList[travellerItemsListPnt] = i;
							travellerItemsListPnt++;
						}
					}
				}
			}
		}
	}
	
	//! Resets/initialises the Market store. 2 tiers of furniture
	public void initMarketStore() {
		// Draws scale by 151 and are passed straight to getFurnitureItemRarity, with no split of
		// the top draws into misc items as in the general store. Items are stocked with design 0.
		resetLists();
		floorDisplayPos = 0;
		
		int i;
		int j;
		int k;
		
		//For each set
		for (int furnindex = 0; furnindex < 3; furnindex++) {
			//Pick a tier
			for (j = 1; j < 3; j++) {
				bool itemset = false;
				while (itemset == false) {
					//Pick an item
					i = (int)(Random.value * 151);
					//Check rarity
					if (getFurnitureItemRarity(i) == j) {
						//Check it has not been set already
						for (k = 0; k < travellerItemsListPnt; k++) {
							if (travellerItemsList[k] == i) {
								break;
							}
						}
						if (k == travellerItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(0, 3, i, 0);
							travellerItemsList[travellerItemsListPnt] = i;
							travellerItemsListPnt++;
						}
					}
				}
			}
		}
	}
	
	//! Resets/initialises the Botanist store. 2 tiers of plants
	public void initBotanistStore() {
		// Plant indices are scaled by the plantNames length, rarity comes from plantControl, and
		// picks are stored as type 2.
		resetLists();
		floorDisplayPos = 0;
		
		int i;
		int j;
		int k;
		
		//For each set
		for (int plantindex = 0; plantindex < 3; plantindex++) {
			//Pick a tier
			for (j = 1; j < 3; j++) {
				bool itemset = false;
				while (itemset == false) {
					//Pick a plant
					i = (int)(Random.value * pbs.dialogControl.dt.plantNames.Length);
					//Check rarity
					if (pbs.plantControl.getPlantRarity(i) == j) {
						//Check it has not been set already
						for (k = 0; k < travellerItemsListPnt; k++) {
							if (travellerItemsList[k] == i) {
								break;
							}
						}
						if (k == travellerItemsListPnt) {
							itemset = true;
							addItemToStoreCategory(0, 2, i, 0);
							travellerItemsList[travellerItemsListPnt] = i;
							travellerItemsListPnt++;
						}
					}
				}
			}
		}
	}
	
	//! Saves the travelling trader's store
	public void saveTraveller() {
		// The layout is the current trader, the category 0 count and the fortune-teller object,
		// each plus one. After those come one (ID, type, col) triple per item, each value plus
		// one, and then two NULs. The offset keeps a stored zero from becoming a NUL char.
		int i;
		int j;
		int pos;
		string storeString;
		char[] storeChars = new char[1024];
		
		pos = 0;
		j = 0;
		// For example, trader 0 is stored as char 1 and read back as 0 by loadTraveller.
		storeChars[pos] = (char)(pbs.tentControl.currentTrader + 1);
		pos++;
		storeChars[pos] = (char)(categorytots[j] + 1);
		pos++;
		storeChars[pos] = (char)(pbs.tentControl.fortuneTellerObject + 1);
		pos++;
		// Only category 0 is written. With three header chars and two terminators, the 1024-char
		// buffer fits at most 339 triples.
		for(i = 0; i < categorytots[0]; i++) {
			storeChars[pos] = (char)(categoryItemID[j, i] + 1);
			storeChars[pos + 1] = (char)(categoryItemType[j, i] + 1);
			storeChars[pos + 2] = (char)(categoryItemCol[j, i] + 1);
			pos += 3;
		}
		storeChars[pos] = '\0';
		storeChars[pos + 1] = '\0';
		// The whole 1024-char array becomes the string, trailing NULs included. Loading reads by
		// position, so the padding is never parsed.
		storeString = new string(storeChars);
		PlayerPrefs.SetString("Traveller", storeString);
		Debug.Log("Traveller Saved");
	}
	
	//! Loads the travelling trader's store
	public bool loadTraveller() {
		int i;
		int j;
		int pos;
		int total;
		char[] storeChars;
		
		// Only category 0 and the display position are cleared before the saved items are
		// re-added.
		categorytots[0] = 0;
		floorDisplayPos = 0;
		string storeString = PlayerPrefs.GetString("Traveller");
		// The method returns false only when the fetched string is null. Any other string is
		// parsed as a traveller record.
		if(storeString != null) {
			storeChars = storeString.ToCharArray();
			Debug.Log("Loading Traveller " + storeChars.Length);
			pos = 0;
			j = 0;
			// Each header value has the save's plus-one offset removed, in the order it was
			// written.
			pbs.tentControl.currentTrader = storeChars[pos] - 1;
			pos++;
			total = storeChars[pos] - 1;
			pos++;
			pbs.tentControl.fortuneTellerObject = storeChars[pos] - 1;
			pos++;
			// Each triple is written back into the category 0 arrays and then passed to
			// addItemToStoreCategory before pos moves on by three.
			for(i = 0; i < total; i++) {
				categoryItemID[j, i] = storeChars[pos] - 1;
				categoryItemType[j, i] = storeChars[pos + 1] - 1;
				categoryItemCol[j, i] = storeChars[pos + 2] - 1;
				addItemToStoreCategory(j, categoryItemID[j, i], categoryItemType[j, i], categoryItemCol[j, i]);
				pos += 3;
			}
			return true;
		}
		return false;
	}
	
	//! Saves the general store
	void saveStore() {
		int i;
		int j;
		int pos;
		string storeString;
		char[] storeChars = new char[1024];
		
		pos = 0;
		// Category counts are written as raw chars with no plus-one offset, so an empty category
		// is stored as a NUL. The loader reads them by position, which makes that harmless.
		for(j = 0; j < totalCategories; j++) {
			Debug.Log("Save store cat tot = " + categorytots[j]);
			storeChars[pos] = (char)categorytots[j];
			pos++;
		}
		// Items follow category by category in the same order as the counts. With five counts and
		// two terminators, at most 339 triples fit in the buffer.
		for(j = 0; j < totalCategories; j++) {
			for(i = 0; i < categorytots[j]; i++) {
				storeChars[pos] = (char)(categoryItemID[j, i] + 1);
				storeChars[pos + 1] = (char)(categoryItemType[j, i] + 1);
				storeChars[pos + 2] = (char)(categoryItemCol[j, i] + 1);
				pos += 3;
			}
		}
		storeChars[pos] = '\0';
		storeChars[pos + 1] = '\0';
		storeString = new string(storeChars);
		PlayerPrefs.SetString("Store", storeString);
		Debug.Log("Store Saved");
	}
	
	//! Loads the general store
	public bool loadStore() {
		int i;
		int j;
		int pos;
		char[] storeChars;
		// The counts are read into a local array so that items re-added during loading do not
		// disturb the totals being read. Its size of five matches the totalCategories value that
		// initStore sets before calling this.
		int[] tots = new int[5];
		
		string storeString = PlayerPrefs.GetString("Store");
		if(storeString != null) {
			storeChars = storeString.ToCharArray();
			Debug.Log("Loading Store " + storeChars.Length);
			pos = 0;
			// The first totalCategories chars are the raw counts written by saveStore.
			for(j = 0; j < totalCategories; j++) {
				tots[j] = storeChars[pos];
				Debug.Log("categorytots[j] " + tots[j]);
				pos++;
			}
			for(j = 0; j < totalCategories; j++) {
				for(i = 0; i < tots[j]; i++) {
					// The plus-one offset is removed from each triple before it is re-added to
					// category j.
					categoryItemID[j, i] = storeChars[pos] - 1;
					categoryItemType[j, i] = storeChars[pos + 1] - 1;
					categoryItemCol[j, i] = storeChars[pos + 2] - 1;
					addItemToStoreCategory(j, categoryItemID[j, i], categoryItemType[j, i], categoryItemCol[j, i]);
					pos += 3;
				}
			}
			return true;
		}
		return false;
	}
	
	//! Saves the clothes store
	void saveClothesStore() {
		int i;
		int j;
		int pos;
		string storeString;
		char[] storeChars = new char[1024];
		
		pos = 0;
		// Only four counts are written, one for each category from 0 to 3 that the clothes roll
		// fills. The loader for this string must read four.
		for(j = 0; j < 4; j++) {
			storeChars[pos] = (char)categorytots[j];
			Debug.Log("Clothes store cat tot = " + categorytots[j]);
			pos++;
		}
		// Items from every category up to totalCategories are written after the four counts.
		// Category 4's total is zeroed at the start of initStore, and no clothes pick goes to
		// category 4.
		for(j = 0; j < totalCategories; j++) {
			for(i = 0; i < categorytots[j]; i++) {
				storeChars[pos] = (char)(categoryItemID[j, i] + 1);
				storeChars[pos + 1] = (char)(categoryItemType[j, i] + 1);
				storeChars[pos + 2] = (char)(categoryItemCol[j, i] + 1);
				pos += 3;
			}
		}
		storeChars[pos] = '\0';
		storeChars[pos + 1] = '\0';
		storeString = new string(storeChars);
		PlayerPrefs.SetString("ClothesStore", storeString);
		Debug.Log("Clothes Store Saved");
	}
}
