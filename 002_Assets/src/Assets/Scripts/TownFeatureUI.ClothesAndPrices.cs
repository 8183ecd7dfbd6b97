/*
 * Moves clothing between a character's worn outfit and the inventory, and supplies icon layout
 * values, prices, textures, furniture prefabs and house room upgrades. Each gender's clothes share
 * one flat index: tops first, then bottoms, suits, footwear and glasses, each block offset by the
 * lengths of the blocks before it. The character stores tops, bottoms and footwear scaled by 3 and
 * suits by 5, while glasses stay unscaled. swapNewClothes and removeGlasses snapshot the worn
 * values into the shared oldrandom fields, change the model, and for the player mirror the change
 * onto the HUD body. They then convert the displaced item back to a flat index and add it to
 * inventory. upgradeHouseRooms grows the interior room layout one step and saves it.
 */
using UnityEngine;
using System;

public partial class TownFeatureUI : MonoBehaviour
{
    /// <summary>
    /// Member order fixes each item's integer value. getNewFurniture uses that value both as the
    /// furnitureItems index and as the suffix of the resource path, so inserting or reordering
    /// members changes which prefab loads. total, as the last member, equals the count of items
    /// before it (151).
    /// </summary>
    private enum furniture_items
    {
        Gothic_Bookshelf,
        Gothic_Chair,
        Gothic_Coffee_Table,
        Gothic_Couch,
        Gothic_Credenza,
        Gothic_Dinner_Table,
        Gothic_Double_Bed,
        Gothic_Dresser,
        Gothic_Mirror,
        Gothic_Nightstand,
        Gothic_Single_Bed,
        Gothic_Stool,
        Modern_Bookshelf,
        Modern_Chair,
        Modern_Coffee_Table,
        Modern_Couch,
        Modern_Credenza,
        Modern_Dinner_Table,
        Modern_Double_Bed,
        Modern_Dresser,
        Modern_File_Cabinet,
        Modern_Mirror,
        Modern_Nightstand,
        Modern_Single_Bed,
        Modern_Stool,
        Country_Bookshelf,
        Country_Chair,
        Country_Coffee_Table,
        Country_Credenza,
        Country_Dinner_Table,
        Country_Double_Bed,
        Country_Dresser,
        Country_Nightstand,
        Country_Single_Bed,
        Country_Stool,
        Chic_Bookshelf,
        Chic_Chair,
        Chic_Coffee_Table,
        Chic_Couch,
        Chic_Credenza,
        Chic_Dinner_Table,
        Chic_Double_Bed,
        Chic_Dresser,
        Chic_Sofa,
        Chic_Nightstand,
        Chic_Single_Bed,
        Chic_Stool,
        Mixed_ArmChair1,
        Mixed_ArmChair2,
        Mixed_ArmChair3,
        Mixed_ArmChair4,
        Mixed_ArmChair5,
        Mixed_ArmChair6,
        Mixed_ArmChair7,
        Mixed_ArmChair8,
        Mixed_ArmChair9,
        Mixed_ArmChair10,
        Mixed_ArmChair11,
        Mixed_ArmChair12,
        Mixed_ArmChair13,
        Mixed_Double_Bed1,
        Mixed_Double_Bed2,
        Mixed_Double_Bed3,
        Mixed_Double_Bed4,
        Mixed_Double_Bed5,
        Mixed_Double_Bed6,
        Mixed_Double_Bed7,
        Mixed_Double_Bed8,
        Mixed_Double_Bed9,
        Mixed_Double_Bed10,
        Mixed_Double_Bed11,
        Mixed_Double_Bed12,
        Mixed_Double_Bed13,
        Mixed_Single_Bed1,
        Mixed_Single_Bed2,
        Mixed_Single_Bed3,
        Mixed_Single_Bed4,
        Mixed_Single_Bed5,
        Mixed_Single_Bed6,
        Mixed_Single_Bed7,
        Mixed_Single_Bed8,
        Mixed_Single_Bed9,
        Mixed_Single_Bed10,
        Mixed_Single_Bed11,
        Mixed_Single_Bed12,
        Mixed_Single_Bed13,
        Mixed_Chair1,
        Mixed_Chair2,
        Mixed_Chair3,
        Mixed_Chair4,
        Mixed_Chair5,
        Mixed_Chair6,
        Mixed_Chair7,
        Mixed_Chair8,
        Mixed_Chair9,
        Mixed_Chair10,
        Mixed_Chair11,
        Mixed_Chair12,
        Mixed_Chair13,
        Mixed_Couch1,
        Mixed_Couch2,
        Mixed_Couch3,
        Mixed_Couch4,
        Mixed_Couch5,
        Mixed_Couch6,
        Mixed_Couch7,
        Mixed_Couch8,
        Mixed_Couch9,
        Mixed_Couch10,
        Mixed_Couch11,
        Mixed_Couch12,
        Mixed_Couch13,
        Mixed_Sofa1,
        Mixed_Sofa2,
        Mixed_Sofa3,
        Mixed_Sofa4,
        Mixed_Sofa5,
        Mixed_Sofa6,
        Mixed_Sofa7,
        Mixed_Sofa8,
        Mixed_Sofa9,
        Mixed_Sofa10,
        Mixed_Sofa11,
        Mixed_Sofa12,
        Mixed_Sofa13,
        Mixed_Dresser,
        Misc_Aircon,
        Misc_Basketballhoop,
        Misc_Bath,
        Misc_BBQ,
        Misc_BBQ_SMALL,
        Misc_Dishwasher,
        Misc_Drumset,
        Misc_Fusball,
        Misc_Grandfather_clock,
        Misc_Guitar,
        Misc_JukeBox,
        Misc_PianoBasic,
        Misc_PianoTail,
        Misc_Pinball,
        Misc_Popcorn,
        Misc_Safe,
        Misc_Shower,
        Misc_Violin,
        Misc_Wallclock,
        Misc_WasherDryer,
        Misc_WasteBasket,
        Misc_WaterCooler,
        Misc_VendingMachine,
        Misc_YogaBall,
        Misc_Pachinko,
        total
    }

    /// <summary>
    /// Takes the glasses off the given character and returns them to inventory as a flat clothes
    /// index. A negative randomGlasses means none are worn, so it returns false without changing
    /// anything; otherwise it returns true. For the player the HUD body copy is cleared too.
    /// Example: a male with 10 tops, 8 bottoms, 4 suits and 6 footwear wearing glasses 2 adds
    /// inventory item 2+10+8+4+6 = 30.
    /// </summary>
    public bool removeGlasses(CharacterGeneration cg, bool isPlayer)
    {
        CharacterGeneration cg2 = pbs.hudcontrol.playerBodyHUD;

        Debug.Log("Remove glasses 1");

        if (cg.randomGlasses < 0)
            return false;

        // Saved before the clear because randomGlasses is overwritten next and the inventory index
        // is built from this copy.
        oldrandomGlasses = cg.randomGlasses;

        Debug.Log("Remove glasses 2");

        cg.randomGlasses = -1;
        cg.setModel();

        if (isPlayer)
        {
            cg2.randomGlasses = -1;
            cg2.setModel();
            Debug.Log("Remove glasses 3");
        }


        if (cg.npcGender == CharacterGeneration.gender.MALE)
        {
            if (oldrandomGlasses != -1)
            {
                // Glasses come after every top, bottom, suit and footwear block in the flat index,
                // so all four lengths are added.
                oldrandomGlasses += cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength() + cg.getMaleSuitCombosLength() + cg.getMaleFootwearCombosLength();
                int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomGlasses);
                return true;
            }
        } else
        {
            if (oldrandomGlasses != -1)
            {
                oldrandomGlasses += cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength() + cg.getFemaleSuitCombosLength() + cg.getFemaleFootwearCombosLength();
                int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomGlasses);
                return true;
            }
        }

        return true;
    }
	
	/// <summary>
	/// Works on the player's own character and also puts the removed glasses on the drag-and-drop
	/// icon. The item is added to inventory before the models are cleared, and both the player and
	/// the HUD body are reset to -1. Returns false only when randomGlasses is exactly -1.
	/// </summary>
	public bool removeGlasses()
	{
		CharacterGeneration cg =		   pbs.playerOPC.cg;
		CharacterGeneration cg2 =		   pbs.hudcontrol.playerBodyHUD;

		oldrandomGlasses = cg.randomGlasses;
						
		if (cg.npcGender == CharacterGeneration.gender.MALE)
		{
			if (oldrandomGlasses != -1)
			{
				oldrandomGlasses += cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength() + cg.getMaleSuitCombosLength() + cg.getMaleFootwearCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomGlasses);
				// Uses the slot returned by the inventory add, so it must come after
				// addObjectToInventory.
				pbs.hudcontrol.setDragAndDropIcon(slotID);
				cg.randomGlasses = -1;
				cg2.randomGlasses = -1;
				cg.setModel();
				cg2.setModel();
				return true;
			}
		}
		else
		{
			if (oldrandomGlasses != -1)
			{
				oldrandomGlasses += cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength() + cg.getFemaleSuitCombosLength() + cg.getFemaleFootwearCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomGlasses);
				pbs.hudcontrol.setDragAndDropIcon(slotID);
				cg.randomGlasses = -1;
				cg2.randomGlasses = -1;
				cg.setModel();
				cg2.setModel();
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Puts the item with flat index type on cg and gives back whatever it displaced. It decodes
	/// type into top, bottom, suit, footwear or glasses by subtracting each block length in turn.
	/// It then updates the model, and the HUD body unless isNPC, and adds the replaced item or
	/// items to inventory. Every path returns true.
	/// </summary>
	public bool swapNewClothes(int type, CharacterGeneration cg, bool isNPC)
	{
		// These flags record which non-suit slot the new item went into. The return chain below
		// uses them to tell a re-pick of the same item apart from no change.
		bool swapT = false, swapB = false, swapG = false, swapF = false;
		
		pbs.sfx.playSoundFX(SoundFXController.fx.SFX_SWAP_CLOTHES);

		CharacterGeneration cg2 = pbs.hudcontrol.playerBodyHUD;

		// Snapshot kept in shared fields. The return chain at the end divides and offsets these in
		// place, so after the call they hold inventory indices rather than model values.
		oldrandomTop = cg.randomTop;
		oldrandomBottom = cg.randomBottom;
		oldrandomSuit = cg.randomSuit;
		oldrandomFootwear = cg.randomFootwear;
		oldrandomGlasses = cg.randomGlasses;
		// doChange stays true only for tops, bottoms and suits, so footwear and glasses never
		// touch the suit rule below. For a gender that is neither MALE nor FEMALE it stays true.
		bool doChange = true;
		if (cg.npcGender == CharacterGeneration.gender.MALE)
		{
			if (type >= cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength() + cg.getMaleSuitCombosLength())
				doChange = false;
		}
		else
		{
			if(cg.npcGender == CharacterGeneration.gender.FEMALE)
				if (type >= cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength() + cg.getFemaleSuitCombosLength())
					doChange = false;
		}
			
		// A suit excludes a separate top and bottom. If a suit is worn, both are cleared, and
		// choosing a top or bottom also removes the suit. Choosing another suit leaves randomSuit
		// until it is overwritten below, which lets the suit-changed branch return the old suit.
		if (doChange && cg.randomSuit >= 0)
		{
			cg.randomTop = -1;
			cg.randomBottom = -1;
			if (cg.npcGender == CharacterGeneration.gender.MALE)
			{
				if (type < cg.getMaleTopCombosLength())
					cg.randomSuit = -1;
				if (type >= cg.getMaleTopCombosLength() && type < cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength())
					cg.randomSuit = -1;
			}
			else
			{
				if (type < cg.getFemaleTopCombosLength())
					cg.randomSuit = -1;
				if (type >= cg.getFemaleTopCombosLength() && type < cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength())
					cg.randomSuit = -1;
			}
		}

		Debug.Log("Add type = " + type);

		// Worked example for a male with 10 tops, 8 bottoms, 4 suits and 6 footwear. Type 20 is
		// not a top, 20-10=10 is not a bottom, and 10-8=2 is a suit, so randomSuit becomes 2*5=10.
		// Type 29 gives 29-10-8-4=7, which is not below 6, so it becomes glasses 7-6=1.
		if (cg.npcGender == CharacterGeneration.gender.MALE)
		{
			if (type < cg.getMaleTopCombosLength())
			{
				cg.randomTop = type * 3;
				swapT = true;
			}
			else
			{
				type -= cg.getMaleTopCombosLength();
				if (type < cg.getMaleBottomCombosLength())
				{
					cg.randomBottom = type * 3;
					swapB = true;
				}
				else
				{
					type -= cg.getMaleBottomCombosLength();
					if (type < cg.getMaleSuitCombosLength())
					{
						// No flag is set for suits; the suit branch below is found by comparing
						// randomSuit with its snapshot.
						cg.randomSuit = type * 5;
					}
					else
					{
						type -= cg.getMaleSuitCombosLength();
						if (type < cg.getMaleFootwearCombosLength())
						{
							swapF = true;
							cg.randomFootwear = type * 3;
						}
						else
						{
							swapG = true;
							type -= cg.getMaleFootwearCombosLength();
							Debug.Log("Add glasses = " + type);
							cg.randomGlasses = type;
						}
					}
				}
			}
		}
		else
		{
			if (type < cg.getFemaleTopCombosLength())
			{
				cg.randomTop = type * 3;
				swapT = true;
			}
			else
			{
				type -= cg.getFemaleTopCombosLength();
				if (type < cg.getFemaleBottomCombosLength())
				{
					cg.randomBottom = type * 3;
					swapB = true;
				}
				else
				{
					type -= cg.getFemaleBottomCombosLength();
					if (type < cg.getFemaleSuitCombosLength())
					{
						cg.randomSuit = type * 5;
					}
					else
					{
						type -= cg.getFemaleSuitCombosLength();
						if (type < cg.getFemaleFootwearCombosLength())
						{
							swapF = true;
							cg.randomFootwear = type * 3;
						}
						else
						{
							type -= cg.getFemaleFootwearCombosLength();
							cg.randomGlasses = type;
							swapG = true;
						}
					}
				}
			}
				
		}

		cg.setModel();
		if (!isNPC)
		{
			// All five values are copied rather than only the changed slot, so the HUD body
			// matches cg exactly after the swap.
			cg2.randomSuit = cg.randomSuit;
			cg2.randomTop = cg.randomTop;
			cg2.randomBottom = cg.randomBottom;
			cg2.randomGlasses = cg.randomGlasses;
			cg2.randomFootwear = cg.randomFootwear;
			
			cg2.setModel();
		}

		// Returns the displaced item by undoing the scaling and adding the block offsets. The
		// checks run in the order suit, top, bottom, footwear, glasses, and only the first match
		// adds items. Example: putting suit type 20 on a male wearing top 12 and bottom 6 leaves
		// oldrandomSuit at -1, so top 12/3=4 and bottom 6/3+10=12 go back to inventory.
		if (cg.npcGender == CharacterGeneration.gender.MALE)
		{
			if(oldrandomSuit != cg.randomSuit)
			{
				if (oldrandomSuit != -1)
				{
					oldrandomSuit /= 5;
					oldrandomSuit += cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength();
					int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomSuit);
					return true;
				}
				else
				{
					Debug.Log ("Replace top/bottom");
					if (oldrandomTop != -1)
					{
						oldrandomTop /= 3;
						int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomTop);
					}
					if (oldrandomBottom != -1)
					{
						oldrandomBottom /= 3;
						oldrandomBottom += cg.getMaleTopCombosLength();
						int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomBottom);
					}
					return true;
				}
			}
			else
				if((oldrandomTop != cg.randomTop && oldrandomTop != -1)
				   || (swapT && oldrandomTop == cg.randomTop))
			{
				// Reached when a worn top changed, or when the same top was picked again (swapT
				// with no change); in that case the same top is added back.
				oldrandomTop /= 3;
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomTop);
				return true;
			}
			else
				if((oldrandomBottom != cg.randomBottom && oldrandomBottom != -1)
				   || (swapB && oldrandomBottom == cg.randomBottom))
			{
				oldrandomBottom /= 3;
				oldrandomBottom += cg.getMaleTopCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomBottom);
				return true;
			}
			else if (swapF)
			{
				// Footwear sits after the suits in the flat index, so after dividing by 3 the top,
				// bottom and suit lengths are added.
				oldrandomFootwear /= 3;
				oldrandomFootwear += cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength() + cg.getMaleSuitCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomFootwear);
				return true;
			} 
			else if (oldrandomGlasses != -1 && swapG)
			{
				Debug.Log("Swap out glasses");
				oldrandomGlasses += cg.getMaleTopCombosLength() + cg.getMaleBottomCombosLength() + cg.getMaleSuitCombosLength() + cg.getMaleFootwearCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.MALECLOTHES, oldrandomGlasses);
				return true;
			}
		}
		else
		{
			// Same return chain as the male branch, using the female block lengths and the
			// FEMALECLOTHES inventory id.
			if(oldrandomSuit != cg.randomSuit)
			{
				if(oldrandomSuit != -1)
				{
					oldrandomSuit /= 5;
					oldrandomSuit += cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength();
					int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomSuit);
					return true;
				}
				else
				{
					if(oldrandomTop != -1)
					{
						oldrandomTop /= 3;
						int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomTop);
					}
					if(oldrandomBottom != -1)
					{
						oldrandomBottom /= 3;
						oldrandomBottom += cg.getFemaleTopCombosLength();
						int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomBottom);
					}
					return true;
				}
			}
			else
				if((oldrandomTop != cg.randomTop && oldrandomTop != -1) 
				   || (swapT && oldrandomTop == cg.randomTop))
			{
				oldrandomTop /=3;
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomTop);
				return true;
			}
			else
				if((oldrandomBottom != cg.randomBottom  && oldrandomBottom != -1)
				   || (swapB && oldrandomBottom == cg.randomBottom))
			{
				oldrandomBottom /=3;
				oldrandomBottom += cg.getFemaleTopCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomBottom);
				return true;
			}
			else if (swapF)
			{
				oldrandomFootwear /= 3;
				oldrandomFootwear += cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength() + cg.getFemaleSuitCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomFootwear);
				return true;
			}
			else if (oldrandomGlasses != -1 && swapG)
			{
				oldrandomGlasses += cg.getFemaleTopCombosLength() + cg.getFemaleBottomCombosLength() + cg.getFemaleSuitCombosLength() + cg.getFemaleFootwearCombosLength();
				int slotID = pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FEMALECLOTHES, oldrandomGlasses);
				return true;
			}
		}
								
		// Reached when nothing was displaced, such as glasses put on when none were worn before.
		return true;
	}
	
	/// <summary>
	/// Picks a vertical icon offset from fixed type ranges and multiplies it by yoff, using one
	/// table when id is 6 and another otherwise. The branches test from the highest range down, so
	/// their order defines the bands. With id 6: 83–101 gives 20, 102–138 gives 10, 139–146 gives
	/// -30, and 147 and up gives 160.
	/// </summary>
	public float getClothesIconYOffset(int id, int type)
	{
		if (id == 6)
		{
					if (type < 83)
					{
						return 60f * yoff;
					}
					else if (type >= 147)
					{
						return 160f * yoff;
					}
					else if (type >= 139)
					{
						return -30f * yoff;
					}
					else if (type >= 102)
					{
						return 10f * yoff;
					}
					else
					{
						return 20f * yoff;
					}
		} else
		{
					// For other ids: 110–126 gives 8, 127–141 and 167–188 give 30, 142–166 gives
					// 10, 189–198 gives -30, and 199 and up gives 230. Below 110 it gives 60, as
					// in the id 6 table.
					if (type < 110)
					{
						return 60f * yoff;
					}
					else if (type >= 199)
					{
						return 230f * yoff;
					}
					else if (type >= 189)
					{
						return -30f * yoff;
					}
					else if (type >= 167)
					{
						return 30f * yoff;
					}
					else if (type >= 142)		// dresses, last cap coat
					{
						return 10f * yoff;
					}
					else if (type >= 127)	// sneakers, sport shoes, low heels
					{
						return 30f * yoff;
					}
					else					// high heels, boots	
					{
						return 8f * yoff;
					}
		}
	}
	
	/// <summary>
	/// Returns a fixed icon scale by type range, with the same split on id 6 as the offset table.
	/// With id 6: below 124 gives 0.1, 124–138 gives 0.065, and 139 and up gives 0.15. These bounds
	/// differ from the offset table's, so the two tables must be edited separately.
	/// </summary>
	public float getClothesIconScale(int id, int type)
	{
		if (id == 6)
		{
					if (type >= 139)		// dress shoes
					{
						return 0.15f;
					}
					else if (type < 124)
					{
						return 0.1f;
					}
					else
					{
						return 0.065f;
					}
			
		} else
		{
					// For other ids: below 110 and 110–141 both give 0.1, 142–166 gives 0.065,
					// 167–188 gives 0.08, and 189 and up gives 0.2.
					if (type < 110)
					{
						return 0.1f;
					}
					else if (type >= 189)
					{
						return 0.2f;
					}
					else if (type >= 167)
					{
						return 0.08f;
					}
					else if (type >= 142)		// dresses, last cap coat
					{
						return 0.065f;
					}
					else					// high heels, boots	
					{
						return 0.1f;
					}
		}
	}

    /// <summary>
    /// Reports whether the player's own character already wears item type in the current category.
    /// Glasses compare the raw index. Footwear, tops and bottoms compare type times
    /// colorvariants.total, and suits type times colorvariants.suit_total, so only that exact
    /// stored multiple counts as worn. For clothes, tops are tested first, then bottoms after
    /// subtracting the top length, and anything beyond is treated as a suit.
    /// </summary>
    private bool hasNewClothes(int type)
    {
        CharacterGeneration cg = pbs.playerOPC.cg;

        if (currentCat == (int)PlayerBehaviourScript.cat.GLASSES)
        {
            if (cg.randomGlasses == type)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        else if (currentCat == (int)PlayerBehaviourScript.cat.FOOTWEAR)
        {
            if (cg.randomFootwear == type * (int)CharacterGeneration.colorvariants.total)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else				// must be clothes!
        {
            if (cg.npcGender == CharacterGeneration.gender.MALE)
            {
                if (type < cg.getMaleTopCombosLength())
                {
                    if (cg.randomTop == type * (int)CharacterGeneration.colorvariants.total)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    type -= cg.getMaleTopCombosLength();
                    if (type < cg.getMaleBottomCombosLength())
                    {
                        if (cg.randomBottom == type * (int)CharacterGeneration.colorvariants.total)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        type -= cg.getMaleBottomCombosLength();
                        if (cg.randomSuit == type * (int)CharacterGeneration.colorvariants.suit_total)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                if (type < cg.getFemaleTopCombosLength())
                {
                    if (cg.randomTop == type * (int)CharacterGeneration.colorvariants.total)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    type -= cg.getFemaleTopCombosLength();
                    if (type < cg.getFemaleBottomCombosLength())
                    {
                        if (cg.randomBottom == type * (int)CharacterGeneration.colorvariants.total)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        type -= cg.getFemaleBottomCombosLength();
                        if (cg.randomSuit == type * (int)CharacterGeneration.colorvariants.suit_total)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                }
            }
        }
    }

	/// <summary>
	/// Direct lookup with no range check, so col must be a valid index into fcolor;
	/// getIconColorName does the same with colorStrings.
	/// </summary>
	public Color getIconColor(int col)
	{
		return fcolor[col];
	}
	
	public string getIconColorName(int col)
	{
		return colorStrings[col];
	}
	
	/// <summary>
	/// Draws a random feature id in up to 200 tries. It rejects id 30 and any id already in the
	/// first getTotTownFeatures() entries of newTownFeatures. If every try is rejected, the last
	/// draw is returned anyway. With no existing features the inner loop never runs, so the first
	/// draw is accepted, even 30.
	/// </summary>
	public int getRandomFeature()
	{
		int r = 0;
		int count;
		bool found = false;
		for (int tries = 200; !found && tries > 0; tries--)
		{
			// Random.value is scaled by totalFeatures and truncated, so 0.37 with 50 features
			// gives 18.
			r = (int)(UnityEngine.Random.value * (float)(totalFeatures));
			for (count = 0; count < pbs.tfc.getTotTownFeatures(); count++)
			{
				if (pbs.tfc.newTownFeatures[count] == r
				   || r == 30)
					break;
			}
			
			
			// The inner loop breaks early on a rejection, so count only reaches the total when the
			// draw passed every entry.
			if (count == pbs.tfc.getTotTownFeatures())
			{
				found = true;
			}
		}
		return r;
	}

    /// <summary>
    /// This and the cost, rarity and name getters below are direct array lookups by type with no
    /// bounds check.
    /// </summary>
    public int getWallpaperItemCost(int type)
    {
        return wallpaperCost[type];
    }

	public int getWallpaperItemRarity(int type)
	{
		return wallpaperRarity[type];
	}

	public int getFlooringItemCost(int type)
	{
		return flooringCost[type];
	}

	public int getFlooringItemRarity(int type)
	{
		return flooringRarity[type];
	}
	
	public string getFlooringItemName(int type)
	{
		return flooringName[type];
	}

    public string getWallpaperItemName(int type)
    {
        return wallpaperName[type];
    }

    public int getToolItemCost(int type)
    {
        return toolCost[type];
    }

	/// <summary>
	/// Main room sizes 1 to 3, size-3 variants for each combination of right, left and back doors,
	/// then three sizes for each side room.
	/// </summary>
	private enum interior_rooms
	{
		MAIN_SIZE_1,
		MAIN_SIZE_2,
		MAIN_SIZE_3,
		MAIN_SIZE_3_RIGHT_DOOR,
		MAIN_SIZE_3_LEFT_DOOR,
		MAIN_SIZE_3_BACK_DOOR,
		MAIN_SIZE_3_RIGHT_BACK_DOOR,
		MAIN_SIZE_3_LEFT_BACK_DOOR,
		MAIN_SIZE_3_LEFT_RIGHT_DOOR,
		MAIN_SIZE_3_LEFT_RIGHT_BACK_DOOR,
		RIGHT_ROOM_SIZE_1,
		RIGHT_ROOM_SIZE_2,
		RIGHT_ROOM_SIZE_3,
		LEFT_ROOM_SIZE_1,
		LEFT_ROOM_SIZE_2,
		LEFT_ROOM_SIZE_3,
		BACK_ROOM_SIZE_1,
		BACK_ROOM_SIZE_2,
		BACK_ROOM_SIZE_3
	}

	/// <summary>
	/// Loads Male/Male{i} from Resources on the first request and caches it in maleTextures. A
	/// failed load leaves the entry null, so later calls try again. getFemaleTexture does the same
	/// with the Female folder.
	/// </summary>
	public Texture getMaleTexture(int i)
	{
		if (maleTextures[i] == null)
		{
			maleTextures[i] = Resources.Load ("Male/Male" + i) as Texture;
		}
		return maleTextures[i];
	}
	
	public Texture getFemaleTexture(int i)
	{
		if (femaleTextures[i] == null)
		{
			femaleTextures[i] = Resources.Load ("Female/Female" + i) as Texture;
		}
		return femaleTextures[i];
	}
	
	/// <summary>
	/// Makes sure furnitureItems[type] holds the prefab at Furniture/Furniture{type}. Misc items
	/// (Misc_Aircon, value 126, and later) are cached after their first successful load. Because of
	/// the second condition, every type below 126 is reloaded on each call. A failed load only logs
	/// and leaves the slot null.
	/// </summary>
	private void getNewFurniture(int type)
	{	
		if (furnitureItems[type] == null || type < (int)furniture_items.Misc_Aircon)
		{			
			furnitureItems[type] = Resources.Load ("Furniture/Furniture" + type) as GameObject;
			
			if (furnitureItems[type] == null)
			{
				Debug.Log ("Item is null " + type);
			}
		}
	}
	
	public int getFeatureCost(int id)
	{
		return featureCost[id];
	}

	/// <summary>
	/// Advances the interior layout one step after a room upgrade. interiorRoomLayout[0] is the
	/// main room's size and entries 1 to 3 are the extra rooms' sizes, where 0 means not built and
	/// these increments stop at 3. The main room grows to 3 first. After that, the RoomUpgrade
	/// choice decides which extra room opens, and rooms that are partly built grow.
	/// </summary>
	public void upgradeHouseRooms()
	{
		// roomType is the stored value minus one, so a stored 1 selects the first extra room
		// below.
		int roomType = PreviewLabs.PlayerPrefs.GetInt("RoomUpgrade") - 1;
        Debug.Log("House Room Upgraded to " + roomType);

        // Sent before the layout below is modified.
        pbs.swrve.sendCustomEvent("VT.BUILDING.COMPLETE_UPGRADE", "upgradeid", ""+pbs.getInteriorRooms(), "days", pbs.getTotalDaysPlayed());

		int i;

		if (pbs.townFeatureUI.interiorRoomLayout[0] < 3)
		{
			pbs.townFeatureUI.interiorRoomLayout[0]++;
		}
		else if (pbs.townFeatureUI.interiorRoomLayout[0] == 3
		         && pbs.townFeatureUI.interiorRoomLayout[1] == 0	
		         && pbs.townFeatureUI.interiorRoomLayout[2] == 0
		         && pbs.townFeatureUI.interiorRoomLayout[3] == 0)
		{
			// This is the first extra room, so roomType indexes it directly: roomType 0 opens
			// layout[1].
			pbs.townFeatureUI.interiorRoomLayout[roomType + 1]++;
		}
		else
		{
            bool done = false;

            // The loop has no break, so every extra room sized 1 or 2 grows; done records that at
            // least one did.
            for (i = 1; i < 4; i++)
            {
                if (pbs.townFeatureUI.interiorRoomLayout[i] > 0
                    && pbs.townFeatureUI.interiorRoomLayout[i] < 3)
                {
                    pbs.townFeatureUI.interiorRoomLayout[i]++;
                    done = true;
                }
            }

            // With no room partly built, this opens the roomType-th still-empty extra room,
            // counting only empty slots. Example: layout [3,3,0,0] with roomType 1 skips slot 1
            // because it is built, counts slot 2 as empty number 0, and opens slot 3, giving
            // [3,3,0,1].
            if (!done)
            {
                // Count how many rooms there are so we get to the nth one
                int found = 0;

                for (i = 1; i < 4; i++)
                {
                    if (pbs.townFeatureUI.interiorRoomLayout[i] == 0
                    && roomType == found)
                    {
                        pbs.townFeatureUI.interiorRoomLayout[i]++;
                        break;
                    }
                    else if (pbs.townFeatureUI.interiorRoomLayout[i] == 0)
                    {
                        found++;
                    }
                }
            }
        }
		// Reset it to 0
		PreviewLabs.PlayerPrefs.SetInt("RoomUpgrade", 0);
		
		// save the room layout
		pbs.saveRoomLayout();
	}

}
