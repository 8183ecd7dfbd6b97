/*
 * Handles the player's grass tufts, dropped pickup objects and saved room decoration. Grass and
 * dropped objects are each kept in sets of parallel arrays that share one slot index. A new entry
 * is written at the current count (totalGrass or totalDroppedObjects), and the count is raised
 * last. Removal shifts later entries down one slot so the arrays stay packed. Most drop paths set
 * droppingObject so that updateDroppedObjects, run each frame, animates the fall and applies the
 * landed pose. Room wallpaper, flooring and room objects are stored in PreviewLabs.PlayerPrefs as
 * strings in which every field ends with a comma.
 */
using System;
using Random = UnityEngine.Random;

public partial class PlayerBehaviourScript : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Plants a tuft for world cell (x, z) only if no non-terrain collider's bounds overlap a 3x1x3
	/// box centred there. createGrass multiplies grid coordinates by 2, so x and z are halved first
	/// with integer division. Example: x=7, z=4 gives grid (3, 2), which is world position (6,
	/// -0.05, 4).
	/// </summary>
	private void initGrassAt(int x, int z)
	{
		int n;
		UnityEngine.Vector3 currAreaBounds = new UnityEngine.Vector3(3f, 1f, 3f);
		UnityEngine.Vector3[] initPos = new UnityEngine.Vector3[5];
		
		initPos[0].y = 0.1f;
		initPos[1].y = initPos[0].y;
		initPos[2].y = initPos[0].y;
		initPos[3].y = initPos[0].y;
		initPos[4].y = initPos[0].y;
		
		initPos[0].x = (float)x;
		initPos[0].z = (float)z;
		initPos[1].x = (float)(x - 1);
		initPos[1].z = (float)z;
		initPos[2].x = (float)(x + 1);
		initPos[2].z = (float)z;
		initPos[3].x = (float)x;
		initPos[3].z = (float)(z + 1);
		initPos[4].x = (float)x;
		initPos[4].z = (float)(z - 1);
		
		// Size 3 gives extents of 1.5, so the box spans x-1.5 to x+1.5 and z-1.5 to z+1.5 and
		// reaches into the neighbouring cells.
		UnityEngine.Bounds bounds = new UnityEngine.Bounds(initPos[0], currAreaBounds);
		// CHECK AREA BOUNDS
		bool foundCollider = false;
		for (n = 0; n < this.collisionObjects.Length; n++)
		{
			// Null entries and entries whose gameObject is gone are skipped, so the array may hold
			// stale slots.
			if (this.collisionObjects[n] == null)
			{
				continue;
			}
			if (this.collisionObjects[n].gameObject == null)
			{
				continue;
			}
			// Terrain-layer colliders are ignored so that the ground under the tuft does not count
			// as an obstruction.
			if (this.collisionObjects[n].gameObject.layer == (int)Layers.TERRAIN)
			{
				continue;
			}
			if (this.collisionObjects[n].bounds.Intersects(bounds))
			{
				foundCollider = true;
				break;
			}
		}
		
		if (!foundCollider)
		{
			// The planted time is the current systemTime, so the new tuft starts at the minimum
			// growth scale of 0.1.
			createGrass(0, x / 2, z / 2, this.systemTime, false);
		}
	}
	
	/// <summary>
	/// Appends one grass entry at index totalGrass. It returns silently when maxGrass is reached or
	/// when the world z would pass 170, that is when gridz is above 85.
	/// </summary>
	public void createGrass(int id, int gridx, int gridz, long time, bool restoring)
	{
		if (this.totalGrass >= maxGrass)
		{
			return;
		}
		
		UnityEngine.Vector3 pos = new UnityEngine.Vector3((float)gridx * 2f, -0.05f, (float)gridz * 2f); 
		if (pos.z > 170f)
		{
			return;
		}
		// The prefab changes every 8 tufts and cycles through three. Counts 0-7 use prefab 0, 8-15
		// use prefab 1, 16-23 use prefab 2, and 24-31 use prefab 0 again.
		UnityEngine.GameObject grassObj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(grassInitObject[(totalGrass >> 3) % 3]);
		grassObj.SetActive(true);
		grassObj.transform.position = pos;
		grassPlantedTime[totalGrass] = time;
		grassID[totalGrass] = id;
		grassX[totalGrass] = gridx;
		grassZ[totalGrass] = gridz;
		grassObject[totalGrass] = grassObj;
		// Full height is random in the range 50 to 80.
		grassHeight[totalGrass] = 50f + Random.value * 30f;
		
		// Growth rises linearly from 0.1 at planting to 1.0 after grassGrowTime. Example: half of
		// grassGrowTime elapsed gives 0.1 + 0.5 * 0.9 = 0.55. Tufts restored with old planted
		// times clamp to 1.
		float grassGrowthScale = 0.1f + (float)(systemTime - grassPlantedTime[totalGrass]) / (float)grassGrowTime * 0.9f; 
		if (grassGrowthScale > 1f)
		{
			grassGrowthScale = 1f;
		}
		// X and Y are fixed at 60 and only local Z carries the grown height.
		this.grassScale.x = 60f;
		this.grassScale.y = 60f;
		this.grassScale.z = this.grassHeight[this.totalGrass] * grassGrowthScale;
		this.grassObject[this.totalGrass].transform.localScale = this.grassScale;
		// The count is raised only after every array has been written at the old index.
		this.totalGrass++;
	}
	
	/// <summary>
	/// Moves each entry after pos down one slot across the parallel arrays, keeping their order.
	/// The old last slot keeps a copy but lies beyond the reduced totalGrass. Only the bookkeeping
	/// arrays change here; no GameObject is destroyed.
	/// </summary>
	private void removeGrassAt(int pos)
	{
		for (int n = pos; n < this.totalGrass - 1; n++)
		{
			this.grassPlantedTime[n] = this.grassPlantedTime[n + 1];
			this.grassHeight[n] = this.grassHeight[n + 1];
			this.grassID[n] = this.grassID[n + 1];
			this.grassX[n] = this.grassX[n + 1];
			this.grassZ[n] = this.grassZ[n + 1];
			this.grassObject[n] = this.grassObject[n + 1];
		}
		this.totalGrass--;
	}
	
	/// <summary>
	/// Handles an item released from the HUD. Per the messages, ids 6 and 17 are clothing; id 24
	/// goes through removeGlasses. These are tried first on a target character. Next, ids 1-5, 8,
	/// 12 and 16 in room 0 open decoration mode. Then food (id 20, item below 6) is tried on a
	/// character. Anything else becomes a falling pickup at the player's position. Returns false on
	/// a gender rejection or when no grid space is free.
	/// </summary>
	public bool dropObject(int id, int item, int col, int used, int count, bool restoring)
	{
		UnityEngine.Debug.Log("VT: Drop object count = " + count);
		int n;
		if (id == 6 || id == 17 || id == 24)
		{
			// A drop inside the left screen strip (x under 200 * touchxadj) targets the player.
			// The result of swapNewClothes or removeGlasses is returned directly here, while the
			// on-character paths below always return true.
			if (this.mousePos.x < 200f * this.touchxadj)
			{
				// Gender 0 is refused id 17 and FEMALE is refused id 6. The same pair of checks
				// repeats for every target.
				if (this.playerOPC.cg.npcGender == 0 && id == 17)
				{
					this.hudcontrol.showMessage("These clothes are for girls!", 2f, false);
					return false;
				}
				if (this.playerOPC.cg.npcGender == CharacterGeneration.gender.FEMALE && id == 6)
				{
					this.hudcontrol.showMessage("These clothes are for boys!", 2f, false);
					return false;
				}
				if (id == 24)
				{
					return this.townFeatureUI.removeGlasses(this.playerOPC.cg, true);
				}
				return this.townFeatureUI.swapNewClothes(item, this.playerOPC.cg, false);
			}
			else
			{
				// Hit test in screen space: the mouse must be within 150 * touchxadj pixels of the
				// projected character position. With touchxadj 2, that is 300 px.
				UnityEngine.Vector3 screenPos = this.maincamera.WorldToScreenPoint(this.player.transform.position);
				if (UnityEngine.Vector3.Distance(screenPos, UnityEngine.Input.mousePosition) < 150f * this.touchxadj)
				{
					if (this.playerOPC.cg.npcGender == 0 && id == 17)
					{
						this.hudcontrol.showMessage("These clothes are for girls!", 2f, false);
						return false;
					}
					if (this.playerOPC.cg.npcGender == CharacterGeneration.gender.FEMALE && id == 6)
					{
						this.hudcontrol.showMessage("These clothes are for boys!", 2f, false);
						return false;
					}
					UnityEngine.Debug.Log("VT: Drop clothing on Player");
					if (id == 24)
					{
						this.townFeatureUI.removeGlasses(this.playerOPC.cg, true);
					}
					else
					{
						this.townFeatureUI.swapNewClothes(item, this.playerOPC.cg, false);
					}
					return true;
				}
				else
				{
					// Targets are tried in order: player, then adopted child, then NPCs.
					if (this.childAdopted)
					{
						screenPos = this.maincamera.WorldToScreenPoint(this.adoptedChild.transform.position);
						if (UnityEngine.Vector3.Distance(screenPos, UnityEngine.Input.mousePosition) < 150f * this.touchxadj)
						{
							NPCControl childObj = this.adoptedChild.GetComponent<NPCControl>();
							if (childObj.cg.npcGender == 0 && id == 17)
							{
								this.hudcontrol.showMessage("These clothes are for girls!", 2f, false);
								return false;
							}
							if (childObj.cg.npcGender == CharacterGeneration.gender.FEMALE && id == 6)
							{
								this.hudcontrol.showMessage("These clothes are for boys!", 2f, false);
								return false;
							}
							UnityEngine.Debug.Log("VT: Drop clothing on Child");
							if (id == 24)
							{
								this.townFeatureUI.removeGlasses(childObj.cg, false);
							}
							else
							{
								this.townFeatureUI.swapNewClothes(item, childObj.cg, true);
							}
							return true;
						}
					}
					// NPCs are scanned in index order, and the first one in range wins, which is
					// not necessarily the closest.
					n = 0;
					while (n < this.totalNPCs)
					{
						screenPos = this.maincamera.WorldToScreenPoint(this.otherCharacters[n].transform.position);
						if (UnityEngine.Vector3.Distance(screenPos, UnityEngine.Input.mousePosition) < 150f * this.touchxadj)
						{
							NPCControl npcObj = this.otherCharacters[n].GetComponent<NPCControl>();
							if (npcObj.cg.npcGender == 0 && id == 17)
							{
								this.hudcontrol.showMessage("These clothes are for girls!", 2f, false);
								return false;
							}
							if (npcObj.cg.npcGender == CharacterGeneration.gender.FEMALE && id == 6)
							{
								this.hudcontrol.showMessage("These clothes are for boys!", 2f, false);
								return false;
							}
							
							UnityEngine.Debug.Log("VT: Drop clothing on NPC");
							if (id == 24)
							{
								this.townFeatureUI.removeGlasses(npcObj.cg, false);
							}
							else
							{
								this.townFeatureUI.swapNewClothes(item, npcObj.cg, true);
							}
							return true;
						}
						else
						{
							n++;
						}
					}
				}
			}
		}
		
		// Reached by non-clothing ids, and by clothing that hit no character, which then continues
		// down the same path as other items.
		resetMouse();
		
		// can we drop furniture items?
		if (this.isInside && (int)this.insideRoomID == 0 && (id == 12 || id == 16 || id == 8 || id == 2 || id == 1 || id >= 3 && id <= 5))
		{
			if (this.isInside)
			{
				this.itemIDToDrop = id;
				this.itemIDTypeToDrop = item;
				this.itemColorToDrop = col;
				this.itemUsedToDrop = used;
				this.hudcontrol.enableDecorate(true);
				this.dropFurniture();
				// Analytics events are sent through swrve only for ids 3, 4 and 5, tagged with the
				// HUD's string id for the item.
				if (id == 3)
				{
					this.swrve.sendCustomEvent("VT.ECONOMY.USE_FURNITURE", "itemId", this.hudcontrol.getObjectStringID(id, item));
				}
				if (id == 4)
				{
					this.swrve.sendCustomEvent("VT.ECONOMY.USE_WALLPAPER", "itemId", this.hudcontrol.getObjectStringID(id, item));
				}
				if (id == 5)
				{
					this.swrve.sendCustomEvent("VT.ECONOMY.USE_FLOORING", "itemId", this.hudcontrol.getObjectStringID(id, item));
				}
				
				return true;
			}
		}
		
		// Food checks NPCs before the adopted child, the reverse of the clothing order. A hit
		// forces EATING behaviour, adds 1 hit point and sets forceFedToday to 1. Only the NPC
		// branch sends the VT.FOOD.GIVEN event.
		if (id == 20 && item < 6)
		{
			n = 0;
			while (n < this.totalNPCs)
			{
				UnityEngine.Vector3 screenPos2 = this.maincamera.WorldToScreenPoint(this.otherCharacters[n].transform.position);
				
				UnityEngine.Debug.Log("VT: Drop fruit distance = " + UnityEngine.Vector3.Distance(screenPos2, UnityEngine.Input.mousePosition));
				if (UnityEngine.Vector3.Distance(screenPos2, UnityEngine.Input.mousePosition) < 150f * this.touchxadj)
				{
					UnityEngine.Debug.Log("VT: Drop food on NPC");
					NPCControl npcObj2 = this.otherCharacters[n].GetComponent<NPCControl>();
					npcObj2.getNextBehaviour(true, NPCControl.behaviours.EATING);
					npcObj2.changeHitPoints(1);
					npcObj2.forceFedToday = 1;
					this.swrve.sendCustomEvent("VT.FOOD.GIVEN", "itemId", "Veg");
					return true;
				}
				else
				{
					n++;
				}
			}
			if (this.childAdopted)
			{
				UnityEngine.Vector3 screenPos2 = this.maincamera.WorldToScreenPoint(this.adoptedChild.transform.position);
				if (UnityEngine.Vector3.Distance(screenPos2, UnityEngine.Input.mousePosition) < 150f * this.touchxadj)
				{
					UnityEngine.Debug.Log("VT: Drop food on Child");
					NPCControl childObj2 = this.adoptedChild.GetComponent<NPCControl>();
					childObj2.getNextBehaviour(true, NPCControl.behaviours.EATING);
					childObj2.changeHitPoints(1);
					childObj2.forceFedToday = 1;
					
					return true;
				}
			}
		}
		
		// findNearestEmptyGridPos is called with the new slot's index before anything is
		// allocated. On failure, the noRoomToDrop text shows for 3 s and no slot is used.
		if (!this.findNearestEmptyGridPos(this.totalDroppedObjects))
		{
			this.hudcontrol.showMessage(this.dialogControl.dt.noRoomToDrop, 3f, true);
			return false;
		}
		
		// Plants (id 2) use their own prefab; every other id uses droppedObject.
		if (id == 2)
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedPlantObject);
			UnityEngine.Debug.Log("VT: Dropped plant");
		}
		else
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedObject);
		}
		// The second child MeshRenderer stays hidden while falling. updateDroppedObjects turns it
		// back on at landing, except for hidden objects and ids 8 and 18. The prefabs need at
		// least two MeshRenderers.
		this.droppedObjects[this.totalDroppedObjects].GetComponentsInChildren<UnityEngine.MeshRenderer>()[1].enabled = false;
		this.droppedObjectID[this.totalDroppedObjects] = id;
		this.droppedObjectUsed[this.totalDroppedObjects] = used;
		this.droppedObjectCount[this.totalDroppedObjects] = count;
		this.droppedObjectTypeID[this.totalDroppedObjects] = item;
		this.droppedObjectHidden[this.totalDroppedObjects] = false;
		// The object spawns at the player's x/z, raised to height 2.5, with upward speed 0.5 set
		// below, so it pops up before falling.
		this.droppedObjects[this.totalDroppedObjects].transform.position = this.player.transform.position;
		this.droppedObjectColor[this.totalDroppedObjects] = col;
		UnityEngine.Vector3 pos = this.droppedObjects[this.totalDroppedObjects].transform.position;
		pos.y = 2.5f;
		this.droppedObjects[this.totalDroppedObjects].transform.position = pos;
		this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.SetTexture("_MainTex", this.hudcontrol.getIconTexture((HUDControl.UIObjectID)id, item));
		this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.color = this.townFeatureUI.getIconColor(col);
		this.droppedObjects[this.totalDroppedObjects].SetActive(true);
		this.droppingObject[this.totalDroppedObjects] = 1;
		this.droppingObjectY[this.totalDroppedObjects] = 2.5f;
		this.droppingObjectYAdj[this.totalDroppedObjects] = 0.5f;

		if (this.isInside)
		{
			// Room tag: inside rooms store insideRoomID; outdoors stores 99. While inside,
			// updateDroppedObjects deactivates every object whose tag differs from the current
			// room.
			this.droppedObjectRoom[this.totalDroppedObjects] = (int)this.insideRoomID;
		}
		else
		{
			this.droppedObjectRoom[this.totalDroppedObjects] = 99;
		}
		if (id == 24)
		{
			this.hudcontrol.removeDragAndDropObjectSelected();
			UnityEngine.Debug.Log("VT: Drop glasses case on floor ");
		}

		// Raising the count last makes the slot visible to updateDroppedObjects only once it is
		// fully filled.
		this.totalDroppedObjects++;
		
		return true;
	}
	
	/// <summary>
	/// Places an object directly at atpos, with no free-space search and no fall, because
	/// droppingObject is 0. The object sits at height 0.9 with its second renderer already on. Its
	/// grid cell is the position halved and truncated: x 7.9 gives cell 3.
	/// </summary>
	public bool dropObjectAtPos(int id, int item, int col, UnityEngine.Vector3 atpos)
	{
		this.resetMouse();
		
		UnityEngine.Debug.Log("VT: Dropped object at " + atpos);
		
		if (id == 2)
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedPlantObject);
			UnityEngine.Debug.Log("VT: Dropped plant");
		}
		else
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedObject);
		}
		this.droppedObjects[this.totalDroppedObjects].GetComponentsInChildren<UnityEngine.MeshRenderer>()[1].enabled = true;
		this.droppedObjectID[this.totalDroppedObjects] = id;
		this.droppedObjectUsed[this.totalDroppedObjects] = 0;
		this.droppedObjectTypeID[this.totalDroppedObjects] = item;
		this.droppedObjects[this.totalDroppedObjects].transform.position = atpos;
		this.droppedObjectColor[this.totalDroppedObjects] = col;
		UnityEngine.Vector3 pos = this.droppedObjects[this.totalDroppedObjects].transform.position;
		pos.y = 0.9f;
		this.droppedObjects[this.totalDroppedObjects].transform.position = pos;
		// Cells are world coordinates divided by 2, matching the x*2 and z*2 used by
		// updateDroppedObjects and restoreDroppedObject.
		this.droppedObjectX[this.totalDroppedObjects] = (int)(pos.x / 2f);
		this.droppedObjectZ[this.totalDroppedObjects] = (int)(pos.z / 2f);
		this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.SetTexture("_MainTex", this.hudcontrol.getToolTexture(id, item));
		this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.color = this.townFeatureUI.getIconColor(col);
		this.droppedObjects[this.totalDroppedObjects].SetActive(true);
		this.droppingObject[this.totalDroppedObjects] = 0;
		this.droppingObjectY[this.totalDroppedObjects] = 2.5f;
		this.droppingObjectYAdj[this.totalDroppedObjects] = 0.5f;
		this.droppedObjectHidden[this.totalDroppedObjects] = false;
		this.totalDroppedObjects++;
		
		return true;
	}
	
	/// <summary>
	/// Spawns an item popping out of grass at sourcePos. Ids 3-5 in room 0 open decoration mode
	/// instead. Id 8 uses the no-billboard prefab. Colour and used are reset to 0. The item then
	/// falls toward the grid cell chosen by findNearestEmptyGridPos, with particles and the pickup
	/// sound.
	/// </summary>
	public bool dropObjectFromGrass(int id, int item, bool restoring, UnityEngine.Vector3 sourcePos)
	{
		if (this.isInside && (int)this.insideRoomID == 0 && id >= 3 && id <= 5 && this.isInside)
		{
			this.itemIDToDrop = id;
			this.itemIDTypeToDrop = item;
			this.hudcontrol.enableDecorate(true);
			this.dropFurniture();
			return true;
		}
		
		if (!this.findNearestEmptyGridPos(this.totalDroppedObjects))
		{
			UnityEngine.Debug.Log("VT: Can't drop object!!");
			return false;
		}
		
		if (id == 2)
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedPlantObject);
		}
		else if (id == 8)
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedObjectNoBillboard);
		}
		else
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedObject);
		}
		this.droppedObjects[this.totalDroppedObjects].GetComponentsInChildren<UnityEngine.MeshRenderer>()[1].enabled = false;
		this.droppedObjectID[this.totalDroppedObjects] = id;
		this.droppedObjectTypeID[this.totalDroppedObjects] = item;
		this.droppedObjects[this.totalDroppedObjects].transform.position = sourcePos;
		this.droppedObjectColor[this.totalDroppedObjects] = 0;
		this.droppedObjectUsed[this.totalDroppedObjects] = 0;
		this.droppedObjectHidden[this.totalDroppedObjects] = false;
		UnityEngine.Vector3 pos = this.droppedObjects[this.totalDroppedObjects].transform.position;
		pos.y = 2.5f;
		this.droppedObjects[this.totalDroppedObjects].transform.position = pos;
		this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.SetTexture("_MainTex", this.hudcontrol.getToolTexture(id, item));
		this.droppedObjects[this.totalDroppedObjects].SetActive(true);
		this.droppingObject[this.totalDroppedObjects] = 1;
		this.droppingObjectY[this.totalDroppedObjects] = 2.5f;
		this.droppingObjectYAdj[this.totalDroppedObjects] = 0.5f;
		// dugHiddenObject makes updateDroppedObjects emit net particles at this object while it
		// falls. It is reset to -1 when an object lands.
		this.dugHiddenObject = this.totalDroppedObjects;
		this.sfx.playSoundFX(SoundFXController.fx.SFX_PICKUP);
		this.totalDroppedObjects++;
		
		return true;
	}

	/// <summary>
	/// Same as dropObjectFromGrass, but it skips the free-space search and takes the cell from
	/// sourcePos halved. Example: sourcePos (10.4, y, 6) gives cell (5, 3), so the item settles at
	/// world (10, 0.9, 6) beneath its source.
	/// </summary>
	public bool dropObjectFromPosition(int id, int item, bool restoring, UnityEngine.Vector3 sourcePos)
	{
		if (this.isInside && (int)this.insideRoomID == 0 && id >= 3 && id <= 5 && this.isInside)
		{
			this.itemIDToDrop = id;
			this.itemIDTypeToDrop = item;
			this.hudcontrol.enableDecorate(true);
			this.dropFurniture();
			return true;
		}

		if (id == 2)
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedPlantObject);
		}
		else if (id == 8)
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedObjectNoBillboard);
		}
		else
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedObject);
		}
		this.droppedObjects[this.totalDroppedObjects].GetComponentsInChildren<UnityEngine.MeshRenderer>()[1].enabled = false;
		this.droppedObjectID[this.totalDroppedObjects] = id;
		this.droppedObjectTypeID[this.totalDroppedObjects] = item;
		this.droppedObjects[this.totalDroppedObjects].transform.position = sourcePos;
		this.droppedObjectColor[this.totalDroppedObjects] = 0;
		this.droppedObjectUsed[this.totalDroppedObjects] = 0;
		this.droppedObjectHidden[this.totalDroppedObjects] = false;
		UnityEngine.Vector3 pos = this.droppedObjects[this.totalDroppedObjects].transform.position;
		pos.y = 2.5f;
		this.droppedObjects[this.totalDroppedObjects].transform.position = pos;
		this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.SetTexture("_MainTex", this.hudcontrol.getToolTexture(id, item));
		this.droppedObjects[this.totalDroppedObjects].SetActive(true);
		this.droppingObject[this.totalDroppedObjects] = 1;

		this.droppedObjectX[this.totalDroppedObjects] = (int)(sourcePos.x / 2f);
		this.droppedObjectZ[this.totalDroppedObjects] = (int)(sourcePos.z / 2f);


		this.droppingObjectY[this.totalDroppedObjects] = 2.5f;
		this.droppingObjectYAdj[this.totalDroppedObjects] = 0.5f;
		this.dugHiddenObject = this.totalDroppedObjects;
		this.sfx.playSoundFX(SoundFXController.fx.SFX_PICKUP);
		this.totalDroppedObjects++;

		return true;
	}
	
	/// <summary>
	/// Rebuilds one saved entry at grid cell (x, z) and refuses more than 512 entries. Hidden
	/// entries show the texture for item -1 and hide the second renderer. Id 8 always hides it.
	/// </summary>
	public void restoreDroppedObject(int id, int item, int x, int z, bool hidden, int col, int used, int room, int count)
	{
		if (this.totalDroppedObjects >= 512)
		{
			UnityEngine.Debug.Log("VT: Too many dropped objects!!");
			return;
		}
		this.droppedObjectID[this.totalDroppedObjects] = id;
		if (this.droppedObjectID[this.totalDroppedObjects] == 2)
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedPlantObject);
		}
		else
		{
			this.droppedObjects[this.totalDroppedObjects] = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.droppedObject);
		}
		this.droppedObjectTypeID[this.totalDroppedObjects] = item;
		this.droppedObjectHidden[this.totalDroppedObjects] = hidden;
		this.droppedObjectColor[this.totalDroppedObjects] = col;
		this.droppedObjectUsed[this.totalDroppedObjects] = used;
		this.droppedObjectRoom[this.totalDroppedObjects] = room;
		this.droppedObjectCount[this.totalDroppedObjects] = count;
		if (hidden)
		{
			this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.SetTexture("_MainTex", this.hudcontrol.getToolTexture(id, -1));
			this.droppedObjects[this.totalDroppedObjects].GetComponentsInChildren<UnityEngine.MeshRenderer>()[1].enabled = false;
		}
		else
		{
			this.droppedObjects[this.totalDroppedObjects].GetComponent<UnityEngine.Renderer>().material.SetTexture("_MainTex", this.hudcontrol.getToolTexture(id, item));
		}
		if (this.droppedObjectID[this.totalDroppedObjects] == 8)
		{
			this.droppedObjects[this.totalDroppedObjects].GetComponentsInChildren<UnityEngine.MeshRenderer>()[1].enabled = false;
		}
		this.droppedObjects[this.totalDroppedObjects].SetActive(true);
		// Marking the entry as dropping lets updateDroppedObjects apply the landed scale and
		// rotation once its height is at or below 0.9.
		this.droppingObject[this.totalDroppedObjects] = 1;
		this.droppingObjectY[this.totalDroppedObjects] = 0.9f;
		this.droppedObjectX[this.totalDroppedObjects] = x;
		this.droppedObjectZ[this.totalDroppedObjects] = z;
		// Grid cells are 2 world units apart, so cell (4, 7) sits at (8, 0.9, 14).
		UnityEngine.Vector3 pos = new UnityEngine.Vector3((float)(x * 2), 0.9f, (float)(z * 2));
		this.droppedObjects[this.totalDroppedObjects].transform.position = pos;
		this.totalDroppedObjects++;
	}
	
	/// <summary>
	/// Reads the "Objects" string into droppedObjectSave. Only a null result acts here, by calling
	/// initRandomPickups to seed pickups.
	/// </summary>
	public void restoreDroppedObjects()
	{
		this.droppedObjectSave = PreviewLabs.PlayerPrefs.GetString("Objects");
		if (this.droppedObjectSave == null)
		{
			this.initRandomPickups();
		}
	}
	
	/// <summary>
	/// Destroys the instance and then closes the gap by shifting every later entry down one slot
	/// across the parallel arrays. Removing the last slot just lowers the count. Indices of later
	/// objects drop by one after a removal.
	/// </summary>
	private void removeDroppedObject(int item)
	{
		int n;
		
		UnityEngine.Object.Destroy(this.droppedObjects[item]);
		this.droppedObjects[item] = null;
		
		if (item == this.totalDroppedObjects - 1)
		{
			this.totalDroppedObjects--;
			return;
		}
		
		for (n = item; n < this.totalDroppedObjects - 1; n++)
		{
			this.droppedObjectX[n] = this.droppedObjectX[n + 1];
			this.droppedObjectZ[n] = this.droppedObjectZ[n + 1];
			this.droppedObjects[n] = this.droppedObjects[n + 1];
			this.droppedObjectID[n] = this.droppedObjectID[n + 1];
			this.droppedObjectUsed[n] = this.droppedObjectUsed[n + 1];
			this.droppedObjectCount[n] = this.droppedObjectCount[n + 1];
			this.droppedObjectTypeID[n] = this.droppedObjectTypeID[n + 1];
			this.droppedObjectHidden[n] = this.droppedObjectHidden[n + 1];
			this.droppedObjectRoom[n] = this.droppedObjectRoom[n + 1];
			this.droppedObjectColor[n] = this.droppedObjectColor[n + 1];
			
			this.droppingObjectY[n] = this.droppingObjectY[n + 1];
			this.droppingObjectYAdj[n] = this.droppingObjectYAdj[n + 1];
			this.droppingObject[n] = this.droppingObject[n + 1];
		}
		this.totalDroppedObjects--;
	}
	
	public void setDroppedObjectFlash(int i)
	{
		
		// The object blinks until 5 seconds from now; updateDroppedObjects does the toggling.
		this.droppedObjectFlash[i] = UnityEngine.Time.time + 5f;
	}
	
	/// <summary>
	/// Per-frame update for all dropped objects: room visibility, blinking, removal of landed id-18
	/// objects, and the fall animation. dt scales per-frame constants to 60 fps, so at 30 fps dt is
	/// about 2 and each step doubles.
	/// </summary>
	private void updateDroppedObjects()
	{
		int n;
		float dt = UnityEngine.Time.smoothDeltaTime * 60f;
		
		for (n = 0; n < this.totalDroppedObjects; n++)
		{
			// Outdoors, every entry is processed whatever its room tag.
			if (this.isInside && this.droppedObjectRoom[n] != (int)this.insideRoomID)
			{
				this.droppedObjects[n].SetActive(false);
			}
			else
			{
				// While flashing, active state toggles every 0.25 s. Once the flash time passes,
				// the object is forced active again.
				if (this.droppedObjectFlash[n] > UnityEngine.Time.time)
				{
					if (this.droppedObjectFlash2[n] < UnityEngine.Time.time)
					{
						this.droppedObjects[n].SetActive(!this.droppedObjects[n].activeSelf);
						this.droppedObjectFlash2[n] = UnityEngine.Time.time + 0.25f;
					}
				}
				else if (!this.droppedObjects[n].activeSelf)
				{
					this.droppedObjects[n].SetActive(true);
				}
				
				// A landed, visible id-18 object is removed at once. The method returns because
				// removal shifts the indices under the loop.
				if (this.droppedObjectID[n] == 18 && this.droppingObject[n] == 0 && !this.droppedObjectHidden[n])
				{
					this.removeDroppedObject(n);
					return;
				}
				
				if (this.droppingObject[n] <= 0)
				{
					continue;
				}
				// Target is the cell centre at the current height, taken before the height is
				// advanced.
				UnityEngine.Vector3 pos = new UnityEngine.Vector3((float)(this.droppedObjectX[n] * 2), this.droppingObjectY[n], (float)(this.droppedObjectZ[n] * 2));
				// Simple ballistic arc: height gains YAdj*dt and YAdj drops by 0.02*dt. From Y 2.5
				// and YAdj 0.5 at dt 1, it peaks near 9 after about 25 frames and reaches 0.9
				// after about 54 frames.
				this.droppingObjectY[n] += this.droppingObjectYAdj[n] * dt;
				this.droppingObjectYAdj[n] -= 0.02f * dt;
				if (this.dugHiddenObject == n)
				{
					((UnityEngine.Component)this.netParticles).gameObject.SetActive(true);
					((UnityEngine.Component)this.netParticles).transform.position = this.droppedObjects[n].transform.position;
					// Particle bursts are limited to 8 particles every 0.1 s using eTime.
					if (UnityEngine.Time.time > this.eTime)
					{
						this.netParticles.Emit(8);
						this.eTime = UnityEngine.Time.time + 0.1f;
					}
				}
				// Landing pose. Hidden objects lie flat at height 0.3, scale 3 (5x3x5 for id 18)
				// and 90 degrees on X. Visible objects use scale 1.5 with a 30-degree tilt, at
				// height 1.3 for plants (id 2) or 0.9 otherwise.
				if (this.droppingObjectY[n] <= 0.9f)
				{
					if (this.droppedObjectHidden[n])
					{
						this.droppingObjectY[n] = 0.3f;
						UnityEngine.Vector3 scale = new UnityEngine.Vector3(3f, 3f, 3f);
						if (this.droppedObjectID[n] == 18)
						{
							scale = new UnityEngine.Vector3(5f, 3f, 5f);
						}
						this.droppedObjects[n].transform.localScale = scale;
						UnityEngine.Quaternion r = this.droppedObjects[n].transform.rotation;
						UnityEngine.Vector3 v = new UnityEngine.Vector3(90f, 0f, 0f);
						r.eulerAngles = v;
						this.droppedObjects[n].transform.rotation = r;
					}
					else
					{
						if (this.droppedObjectID[n] == 2)
						{
							this.droppingObjectY[n] = 1.3f;
						}
						else
						{
							this.droppingObjectY[n] = 0.9f;
						}
						UnityEngine.Vector3 scale2 = new UnityEngine.Vector3(1.5f, 1.5f, 1.5f);
						this.droppedObjects[n].transform.localScale = scale2;
						UnityEngine.Quaternion r2 = this.droppedObjects[n].transform.rotation;
						UnityEngine.Vector3 v2 = new UnityEngine.Vector3(30f, 0f, 0f);
						r2.eulerAngles = v2;
						this.droppedObjects[n].transform.rotation = r2;
					}
					this.droppingObject[n] = 0;
					// When an id-18 object lands while a dug object is tracked, that dug object is
					// deactivated and removed, and the loop stops because indices have shifted.
					if (this.droppedObjectID[n] == 18 && this.dugHiddenObject >= 0)
					{
						UnityEngine.Debug.Log("VT: Remove bank notes");
						this.droppedObjects[this.dugHiddenObject].SetActive(false);
						this.removeDroppedObject(this.dugHiddenObject);
						break;
					}
					this.dugHiddenObject = -1;
					
					pos = new UnityEngine.Vector3((float)(this.droppedObjectX[n] * 2), this.droppingObjectY[n], (float)(this.droppedObjectZ[n] * 2));
					this.droppedObjects[n].transform.position = pos;
					
					if (this.droppedObjectHidden[n])
					{
						continue;
					}
					
					if (this.droppedObjectID[n] == 8 || this.droppedObjectID[n] == 18)
					{
						continue;
					}
					// The second renderer comes back only for visible objects other than ids 8 and
					// 18.
					this.droppedObjects[n].GetComponentsInChildren<UnityEngine.MeshRenderer>()[1].enabled = true;
					continue;
				}
				else
				{
					// In flight, the height is set directly and the object then lerps 0.05*dt of
					// the way toward the cell target, so it slides horizontally onto the cell
					// centre.
					UnityEngine.Vector3 currentPos = this.droppedObjects[n].transform.position;
					currentPos.y = this.droppingObjectY[n];
					this.droppedObjects[n].transform.position = currentPos;
					this.droppedObjects[n].transform.position = UnityEngine.Vector3.Lerp(this.droppedObjects[n].transform.position, pos, 0.05f * dt);
				}
			}
		}
	}

	/// <summary>
	/// Has no body; calling it changes nothing.
	/// </summary>
	private void initDroppedObjects()
	{
	}
	
	/// <summary>
	/// Writes the four rooms as "wallpaper,flooring,x,z," groups, with x and z always 0. Example:
	/// wallpaper 3 and flooring 5 give "3,5,0,0,". restoreRoomDecoration reads back this layout
	/// under the same key.
	/// </summary>
	public void saveRoomDecoration(string roomName)
	{
		int n;
		string s = String.Empty;
		this.roomObjectsSave = String.Empty;
		
		for (n = 0; n < 4; n++)
		{
			int x = 0;
			int z = 0;
			
			s = string.Concat(new object[]
			{
				String.Empty,
				this.roomWallPaper[n],
				",",
				this.roomFlooring[n],
				",",
				x,
				",",
				z,
				","
			});
			this.roomObjectsSave += s;
		}
		PreviewLabs.PlayerPrefs.SetString(roomName, this.roomObjectsSave);
		UnityEngine.Debug.Log("VT: Room Dec save = " + this.roomObjectsSave);
	}
	
	/// <summary>
	/// Scans the saved string one character at a time; each comma closes a field of length
	/// characters starting at m. Every fourth field commits wallpaper and flooring for roomIndex
	/// and resets that room's colours to 0. TryParse sets saveItem to 0 on bad text.
	/// </summary>
	private void restoreRoomDecoration(string roomName)
	{
		int saveItem = 0;
		int n;
		int m;
		int roomIndex;
		int fieldIndex;
		int length;
		int wallPaper = 0;
		int flooring = 0;
		int posX = 0;
		int posZ = 0;

		this.roomObjectsSave = PreviewLabs.PlayerPrefs.GetString(roomName);
		UnityEngine.Debug.Log("VT: Room Dec load = " + this.roomObjectsSave);
		
		if (this.roomObjectsSave == null)
		{
			return;
		}
		
		roomIndex = 0;
		fieldIndex = 0;
		m = 0;
		length = 0;
		
		for (n = 0; n < this.roomObjectsSave.Length; n++)
		{
			string s = this.roomObjectsSave.Substring(n, 1);
			if (s == ",")
			{
				if (fieldIndex == 0)
				{
					int.TryParse(this.roomObjectsSave.Substring(m, length), out saveItem);
					wallPaper = saveItem;
				}
				if (fieldIndex == 1)
				{
					int.TryParse(this.roomObjectsSave.Substring(m, length), out saveItem);
					flooring = saveItem;
				}
				if (fieldIndex == 2)
				{
					int.TryParse(this.roomObjectsSave.Substring(m, length), out saveItem);
					posX = saveItem;
				}
				if (fieldIndex == 3)
				{
					int.TryParse(this.roomObjectsSave.Substring(m, length), out saveItem);
					posZ = saveItem;
				}
				// Setting length to -1 cancels the increment below, so the next field starts with
				// length 0. Example: "3,5,0,0," takes "3" from m 0, length 1.
				length = -1;
				m = n + 1;
				fieldIndex++;
				if (fieldIndex == 4)
				{
					UnityEngine.Debug.Log("VT: dec id = " + wallPaper);
					this.roomWallPaperColor[roomIndex] = 0;
					this.roomFlooringColor[roomIndex] = 0;
					this.roomWallPaper[roomIndex] = wallPaper;
					this.roomFlooring[roomIndex] = flooring;
					fieldIndex = 0;
					roomIndex++;
				}
			}
			length++;
		}
		
		// All four rooms are redrawn from the arrays, including any that the string did not cover.
		for (n = 0; n < 4; n++)
		{
			this.decorateWall(this.roomWallPaper[n], this.roomWallPaperColor[n], n, true);
			this.decorateFloor(this.roomFlooring[n], this.roomFlooringColor[n], n, true);
		}
	}
	
	/// <summary>
	/// Serializes only room slot 0, since z stays 0. Each object is written as
	/// "id,type,colour,x,y,z,yaw," with yaw truncated to whole degrees.
	/// </summary>
	public void saveRoomObjects(string roomName)
	{
		int z;
		int y;
		int n;
		string s = String.Empty;
		this.roomObjectsSave = String.Empty;
		
		for (z = 0, n = 0; n < this.totalRoomObjects[z]; n++)
		{
			int col = this.roomObjectsColor[z, n];
			y = (int)this.roomObjects[z, n].transform.rotation.eulerAngles.y;
			// Invariant culture keeps the decimal separator as '.', so the commas used between
			// fields are not confused with decimal commas in any locale.
			s = string.Concat(new object[]
			{
				"",
				this.roomObjectsId[z, n],
				",",
				this.roomObjectsType[z, n],
				",",
				col,
				",",
				this.roomObjects[z, n].transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture),
				",",
				this.roomObjects[z, n].transform.position.y.ToString(System.Globalization.CultureInfo.InvariantCulture),
				",",
				this.roomObjects[z, n].transform.position.z.ToString(System.Globalization.CultureInfo.InvariantCulture),
				",",
				y,
				","
			});
			this.roomObjectsSave += s;
		}
		UnityEngine.Debug.Log("VT: Save RoomObjects = " + this.roomObjectsSave);
		PreviewLabs.PlayerPrefs.SetString(roomName, this.roomObjectsSave);
	}
}
