/*
 * Runs decorate mode for the player's room. dropFurniture tracks each touch to tell a sideways
 * slider scroll from a vertical drag, and applies a dropped item as floor tiling, wallpaper or a
 * new room object. scrollDecorateIcons then uses the dScrollAmountX it leaves behind to lay out
 * the active icon row. A successful furniture drop is placed through positionFurnitureObject,
 * saved, and pushed into playerOPC's pathfinding graphs by updateRoomPaths. The remaining methods
 * run the house-purchase dialog and its PlayerPrefs state, keep a 16-point swipe trail in
 * swipeLine, and draw rotated GUI lines.
 */
using System;
using UnityEngine;
using PreviewLabs;

public partial class PlayerBehaviourScript : MonoBehaviour
{
	// Decorate Mode - This is called during every swipe gesture and checks for when 
	// the user is trying to drag furniture off the slider.
	public void dropFurniture()
	{
		float bsizex = (int) (90 * (Screen.width / 1024.0f));
		float sizex = 80 * (Screen.width / 1024.0f);
		
		// While an existing object is being moved, this method does nothing, so gesture state and
		// drops wait until that move ends.
		if (movingFurniture)
		{
			return;
		}
		
		int i;
		float scalex = Screen.width / 1024.0f;
		float scaley = Screen.height / 600.0f;
		
		// Fires on the first frame of each press, because decorateButtonDown is still false then.
		// Both mode flags are reset so each gesture picks its mode anew.
		if (Input.GetMouseButton(0) && (decorateButtonDown == false))
		{
			dtouchStart = Input.mousePosition;
			dtouchContinue = Input.mousePosition;
			dTouchHoldPosX = dtouchStart.x;
			dTouchHoldPosY = dtouchStart.y;
			decorateButtonDown = true;
			
			scrollingDecorateIcons = false;
			dragIconMode = false;
			
			dScrollAmountX = 0;
			dScrollAmountY = 0;
			dTouchMomentumX = 0;
		}
		
		if (decorateButtonDown == true)
		{
			dtouchContinue = Input.mousePosition;
			
			dScrollAmountX = dtouchContinue.x - dTouchHoldPosX;
			// dScrollAmountX is this frame's x delta. The momentum adds the negated delta times
			// 0.1 and then decays by 0.9. For a steady 10 px/frame drag it settles where m = 0.9(m
			// - 1), which gives -9.
			dTouchMomentumX -= ((dtouchContinue.x - dTouchHoldPosX) * 0.1f);
			dTouchMomentumX *= 0.9f;
			dTouchHoldPosX = dtouchContinue.x;
			
			dScrollAmountY = dtouchContinue.y - dTouchHoldPosY;
			dTouchHoldPosY = dtouchContinue.y;
			
			// The first axis whose drift from the press point reaches 16 px decides the gesture.
			// Sideways drift makes it a slider scroll and vertical drift makes it an icon drag,
			// and each locks out the other for the rest of the gesture.
			if ((dtouchContinue.x - dtouchStart.x >= 16) || (dtouchContinue.x - dtouchStart.x <= -16))
			{
				if (dragIconMode == false)
				{
					scrollingDecorateIcons = true;
				}
			}
			
			if ((dtouchContinue.y - dtouchStart.y >= 16) || (dtouchContinue.y - dtouchStart.y <= -16))
			{
				if (scrollingDecorateIcons == false)
				{		
					dragIconMode = true;
				}
			}
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			if (scrollingDecorateIcons == true)
			{
				// On release of a scroll, the negated momentum replaces the last delta, so the
				// slider coasts. With the -9 from the example above, it coasts at 9 px, and
				// scrollDecorateIcons then eases that to zero.
				dScrollAmountX = -dTouchMomentumX;
			}
			
			decorateButtonDown = false;
		}
		
		Rect iconRect = new Rect(0,0,0,0);
		float roomHitX, roomHitY;
		float snapx = 0;
		float snapy = 0;
		bool overlap = false;
		int j = -1;
		
		// The pointer ray is cast onto the floor plane. If it misses, roomHit stays at zero.
		Ray cameraToRoomRay = maincamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit roomRaycastHit;
		int roomNum = 0;
		Plane floor = new Plane(planeorient, planePoint);
		float distf;
		Vector3 roomHit = Vector3.zero;
		Vector3 origforward = Vector3.zero;
		float angleY = 0;
		
		// Find room clicked on!		
		if (floor.Raycast(cameraToRoomRay, out distf))
		{
			roomHit = cameraToRoomRay.GetPoint(distf);
			Debug.Log("VT: roomHit Object = " + roomHit);
		}

		getRoomNumber();
		
		// The room limits are the centres of the wall colliders: the left and right walls give x
		// and the facing wall gives z. Wall tags count from 1, so room 0 uses "Left Wall1". Each
		// tag must exist, because FindGameObjectWithTag returns null otherwise and the chained
		// call throws.
		roomLeftLimitX = GameObject.FindGameObjectWithTag("Left Wall" + (roomNumber + 1)).GetComponent<Collider>().bounds.center.x;
		roomRightLimitX = GameObject.FindGameObjectWithTag("Right Wall" + (roomNumber + 1)).GetComponent<Collider>().bounds.center.x;
		roomTopLimitZ = GameObject.FindGameObjectWithTag("Facing Wall" + (roomNumber + 1)).GetComponent<Collider>().bounds.center.z;
		
		
		// A pending drop is applied once, from itemIDToDrop, itemIDTypeToDrop and itemColorToDrop,
		// and the flag is always cleared before returning.
		if (dragAndDropFurniture == true)
		{
			Debug.Log("VT: dragAndDropFurniture)");
			
			iconRect.x = 10000;
			
			// IDs 5 and 4 restyle the whole floor or walls instead of adding an object, so they
			// skip the MAXROOMOBJECTS check. Passing restore=false makes them return the replaced
			// style to inventory and save.
			if (itemIDToDrop == 5)
			{
				decorateFloor(itemIDTypeToDrop, itemColorToDrop, roomNumber, false);
				sfx.playSoundFX(SoundFXController.fx.SFX_PLACE_FURNITURE);
			}
			else if (itemIDToDrop == 4)
			{
				decorateWall(itemIDTypeToDrop, itemColorToDrop, roomNumber, false);
				sfx.playSoundFX(SoundFXController.fx.SFX_PLACE_FURNITURE);
			}
			else if (totalRoomObjects[roomNum] < MAXROOMOBJECTS)
			{
				if (decorateMode == 0)
				{
					// num is the next free slot. The object is written there before placement is
					// known to work, and the count only grows on success, so a failed drop's slot
					// is reused by the next drop.
					int num = totalRoomObjects[roomNum];
					sfx.playSoundFX(SoundFXController.fx.SFX_PLACE_FURNITURE);
					
					Debug.Log("VT: Instantiate = " + itemIDTypeToDrop);
					
					if (itemIDToDrop == 12)
					{
						roomObjects[roomNum, num] = townFeatureUI.getNewPaintingObject(itemIDTypeToDrop, itemColorToDrop);
					}
					else if (itemIDToDrop == 16)
					{
						roomObjects[roomNum, num] = townFeatureUI.getNewMiscObject(itemIDTypeToDrop, itemColorToDrop);
					}
					else if (itemIDToDrop == 8) // BUG
					{
						roomObjects[roomNum, num] = (GameObject)Instantiate(droppedObjectNoBillboard);
						// GetComponentsInChildren includes the root, so index 1 is the second
						// MeshRenderer found in the hierarchy. That one is hidden, and the root
						// material shows the tool texture for this ID and type.
						roomObjects[roomNum, num].GetComponentsInChildren<MeshRenderer>()[1].enabled = false;
						roomObjects[roomNum, num].GetComponent<Renderer>().material.SetTexture("_MainTex", hudcontrol.getToolTexture(itemIDToDrop, itemIDTypeToDrop));						
					}	
					else if (itemIDToDrop == 1) // NET
					{
						roomObjects[roomNum, num] = (GameObject)Instantiate(droppedObjectNoBillboard);
						roomObjects[roomNum, num].GetComponentsInChildren<MeshRenderer>()[1].enabled = false;
						roomObjects[roomNum, num].GetComponent<Renderer>().material.SetTexture("_MainTex", hudcontrol.getToolTexture(itemIDToDrop, itemIDTypeToDrop));	
					}
					else if (itemIDToDrop == 2) // PLANT 
					{
						roomObjects[roomNum, num] = (GameObject)Instantiate(droppedPlantObject);
						roomObjects[roomNum, num].GetComponent<Renderer>().material.SetTexture("_MainTex", hudcontrol.getToolTexture(itemIDToDrop, itemIDTypeToDrop));
					}
					else
					{
						roomObjects[roomNum, num] = townFeatureUI.getNewFurnitureObject(itemIDTypeToDrop, itemColorToDrop);			
					}
					
					// A factory that returns null abandons the drop with nothing recorded or
					// saved.
					if (roomObjects[roomNum, num] == null)
					{
						dragAndDropFurniture = false;
						return;
					}
					
					roomObjectsId[roomNum, num] = itemIDToDrop;
					roomObjectsType[roomNum, num] = itemIDTypeToDrop;
					roomObjectsColor[roomNum, num] = itemColorToDrop;
					
					// Only x and z come from the floor hit; the prefab keeps its own height.
					roomHit.y = roomObjects[roomNum, num].transform.position.y;
					roomObjects[roomNum, num].transform.position = roomHit;
					
					Debug.Log("VT: roomHit = " + roomHit);
						
							
					furnitureSelected = roomObjects[roomNum, num];
					furnitureSelectedID = roomObjectsId[roomNum, num];
					furnitureSelectedType = roomObjectsType[roomNum, num];
					
					bool flipOnLand = true;
					bool roomPlacementSuccess = true;
					
					// Placement takes two passes. The wall pass runs first. The floor pass then
					// starts from wherever the wall pass left furnitureSelected, which is why the
					// selection fields are set beforehand. If either pass fails, the object is
					// destroyed.
					if (positionFurnitureObject(roomHit, true, true) == false) // place on a wall first!
					{
						roomPlacementSuccess = false;
					}
					
					if (positionFurnitureObject(furnitureSelected.transform.position, false, flipOnLand) == false)  // now place on floor
					{
						roomPlacementSuccess = false;
					}
					
					if (roomPlacementSuccess == false)
					{
						Destroy(roomObjects[roomNum, num]);
					}
					
					// The increment commits the slot only when it is still the next free one and
					// both passes succeeded.
					if ((num == totalRoomObjects[roomNum]) && roomPlacementSuccess)
					{
						totalRoomObjects[roomNum]++;
					}
							
					furnitureSelected = null;
					
					// The save and the path refresh run after every drop in this branch, including
					// failed ones.
					saveRoomObjects("PlayerRoom");
					
					updateRoomPaths();
				}	
			}			
			
			dragAndDropFurniture = false;
			
			return;
		}		
	}	
	
	/// <summary>
	/// Scans the left, right and back walls in 0.25-unit steps for the free spot nearest the
	/// object's current position. At each candidate the object is actually moved there, so its
	/// collider bounds can be tested against the other slot-0 objects. Nulls, the object itself and
	/// objects tagged as the wall being scanned are skipped. snapdist is shared by all three scans,
	/// so the nearest spot overall wins, and its wall sets the y rotation: 90 for left, 270 for
	/// right, 180 for back. If no spot is free, the object goes to the old furniturePositionGoto
	/// with its rotation unchanged.
	/// </summary>
	private void initWallObject(GameObject furnitureSelected)
	{
		float snapx, posy, snapy;
		float snappedx = 0;
		float snappedy = 0;
		Vector3 pos;
		int k;
		float snapdist = 1000;
		bool overlap = false;
		int roomNum = 0;
		
		GameObject leftwall = GameObject.FindGameObjectWithTag("Left Wall" + (roomNumber + 1));
		GameObject rightwall = GameObject.FindGameObjectWithTag("Right Wall" + (roomNumber + 1));
		GameObject facingwall = GameObject.FindGameObjectWithTag("Facing Wall" + (roomNumber + 1));

		roomLeftLimitX = leftwall.GetComponent<Collider>().bounds.center.x;
		roomRightLimitX = rightwall.GetComponent<Collider>().bounds.center.x;
		roomTopLimitZ = facingwall.GetComponent<Collider>().bounds.center.z;

		posy = furnitureSelected.transform.position.y;
		Vector3 origpos = furnitureSelected.transform.position;
		Quaternion origrot = furnitureSelected.transform.rotation;
		Vector3 origrotv = origrot.eulerAngles;

		// check left wall
		
		
		snapx = roomLeftLimitX;
		
		// The z range excludes the top limit. With bottom 0 and top 2, the candidates are 0, 0.25,
		// and so on up to 1.75, which is eight spots.
		for (snapy = roomBottomLimitZ; snapy < roomTopLimitZ; snapy += 0.25f)
		{
			pos.x = snapx;
			pos.z = snapy;
			pos.y = posy;
			
			furnitureSelected.transform.position = pos;
			
			overlap = false;
			hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
			
			for (k = 0; k < totalRoomObjects[roomNum]; k++)
			{
				if (roomObjects[roomNum, k] == null)
				{
					continue;
				}
				
				if (roomObjects[roomNum, k] == furnitureSelected)
				{
					continue;
				}
				
				if (roomObjects[roomNum, k].GetComponent<Collider>().gameObject.tag == "Left Wall" + (roomNumber + 1))
				{
					continue;
				}
		
				if (roomObjects[roomNum, k].GetComponent<Collider>().bounds.Intersects(hitbounds))
				{
					overlap = true;
					continue;
				}
				
			} // for k
				
			if (overlap == false)
			{
				//snap
				if (Vector3.Distance (pos, origpos) < snapdist)
				{
					snapdist = Vector3.Distance (pos, origpos);
					snappedx = snapx;
					snappedy = snapy;
					// The rotation is updated together with the best position, so the final angle
					// belongs to the wall of the nearest spot.
					origrotv.y = 90;
					furniturePositionGoto.x = snappedx;
					furniturePositionGoto.y = furnitureSelected.transform.position.y;
					furniturePositionGoto.z = snappedy;
				}
			}
		}
		
		
		
		// check right wall 
		
		snapx = roomRightLimitX;
		
		for (snapy = roomBottomLimitZ; snapy < roomTopLimitZ; snapy += 0.25f)
		{
			pos.x = snapx;
			pos.z = snapy;
			pos.y = posy;
			
			furnitureSelected.transform.position = pos;
			
			overlap = false;
			hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
			
			for (k = 0; k < totalRoomObjects[roomNum]; k++)
			{
				if (roomObjects[roomNum, k] == null)
				{
					continue;
				}
				
				if (roomObjects[roomNum, k] == furnitureSelected)
				{
					continue;
				}
				
				if (roomObjects[roomNum, k].GetComponent<Collider>().gameObject.tag == "Right Wall" + (roomNumber + 1))
				{
					continue;
				}
		
				if (roomObjects[roomNum, k].GetComponent<Collider>().bounds.Intersects(hitbounds))
				{
					overlap = true;
					continue;
				}
				
			} // for k
				
			if (overlap == false)
			{
				//snap
				if (Vector3.Distance (pos, origpos) < snapdist)
				{
					snapdist = Vector3.Distance (pos, origpos);
					
					snappedx = snapx;
					snappedy = snapy;
					
					furniturePositionGoto.x = snappedx;
					furniturePositionGoto.y = furnitureSelected.transform.position.y;
					furniturePositionGoto.z = snappedy;
					
					origrotv.y = 270;
				}
			}
		}

		
		
		 // check back  wall
		 
		snapy = roomTopLimitZ;
		
		// The back wall runs along x at the facing-wall z. The range extends one unit past the
		// right limit, which is excluded.
		for (snapx = roomLeftLimitX; snapx < (roomRightLimitX + 1.0f); snapx += 0.25f)
		{
			pos.x = snapx;
			pos.z = snapy;
			pos.y = posy;
			
			furnitureSelected.transform.position = pos;
			
			overlap = false;
			hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
			
			for (k = 0; k < totalRoomObjects[roomNum]; k++)
			{
				if (roomObjects[roomNum, k] == null)
				{
					continue;
				}
				
				if (roomObjects[roomNum, k] == furnitureSelected)
				{
					continue;
				}
				
				if (roomObjects[roomNum, k].GetComponent<Collider>().gameObject.tag == "Facing Wall" + (roomNumber + 1))
				{
					continue;
				}
		
				if (roomObjects[roomNum, k].GetComponent<Collider>().bounds.Intersects(hitbounds))
				{
					overlap = true;
					continue;
				}
				
			} // for k
				
			if (overlap == false)
			{
				//snap
				if (Vector3.Distance (pos, origpos) < snapdist)
				{
					snapdist = Vector3.Distance(pos, origpos);
					
					snappedx = snapx;
					snappedy = snapy;

					furniturePositionGoto.x = snappedx;
					furniturePositionGoto.y = furnitureSelected.transform.position.y;
					furniturePositionGoto.z = snappedy;

					origrotv.y = 180;
				}
			}
		}
		
		// Only the y euler angle changes; the original x and z rotations are kept.
		origrot.eulerAngles = origrotv;
		furnitureSelected.transform.rotation = origrot;
		furnitureSelected.transform.position = furniturePositionGoto;	
		return;
	} // initWallObject
	
	
	
	// Updates all  pathfinding graphs whenever we place a new piece of furniture
	public void updateRoomPaths()
	{
		Vector3 gpos;
		Vector3 gsize;
		int roomNum;
		
		int i;

		// The broad floor regions are sent first with true. Every object, wall collider and
		// exhibit after them is sent with false.
		gpos = new Vector3(roomStartPosX, 0.0f, (roomStartPosZ + 15.0f));
		gsize = new Vector3(70, 0, 35);
		playerOPC.updateAllGraphs(gpos, gsize, true, 1); // Room floor quarter of room
		
		gpos = new Vector3(roomStartPosX, 0.0f, (roomStartPosZ - 1.0f));
		gsize = new Vector3(70, 0, 5);
		playerOPC.updateAllGraphs(gpos, gsize, false, 1); // Room floor front wall
		
		
		// A 5 by 4 area centred on the room start, at the door.
		gpos = new Vector3(roomStartPosX, 0.0f, roomStartPosZ);
		gsize = new Vector3(5, 0, 4);
		playerOPC.updateAllGraphs(gpos, gsize, true, 1); // Zero the door floor to make player path smoother
		
		
		
		// Go through room objects and create obsticles in grid graphs for each
		roomNum = 0;
		
		// Only slot-0 objects are added. A painting (ID 12) higher than y 2 is skipped, so only
		// low paintings count. Every other object's world collider bounds are sent unchanged.
		for (i = 0; i < totalRoomObjects[roomNum]; i++)
		{
			if (roomObjects[roomNum, i] == null)
			{
				continue;
			}
			
			if (roomObjectsId[roomNum, i] == 12) //painting
			{
				if (roomObjects[roomNum, i].transform.position.y > 2.0f)
				{
					continue;
				}
			}
		
			hitbounds = roomObjects[roomNum, i].GetComponent<Collider>().bounds;
		
			gpos = hitbounds.center;
			gsize = hitbounds.size;
			playerOPC.updateAllGraphs(gpos, gsize, false, 1); 
		}
		

		// Go through all walls to find more obstacles
		for (i = 1; i < 5; i++)
		{
			GameObject wall;
			
			// Tags Wall1 through Wall4 are tried for each side; a missing one returns null and is
			// skipped. roomNum is reused here as the collider index.
			wall = GameObject.FindGameObjectWithTag("Left Wall" + i);
			
			if (wall != null)	
			{
				Collider[] cols = wall.GetComponentsInChildren<Collider>();
				
				for (roomNum = 0; roomNum < cols.Length; roomNum++)
				{
					// Colliders centred above y 7 are ignored. Side-wall boxes are padded by 1 in
					// x and 2 in z, so a 0.5 by 20 footprint is sent as 1.5 by 22.
					if (cols[roomNum].bounds.center.y > 7.0f)
					{
						continue;
					}
					
					hitbounds = cols[roomNum].bounds;
					
					gpos = hitbounds.center;
					gsize = hitbounds.size;
					gsize.x += 1;
					gsize.z += 2;
					playerOPC.updateAllGraphs(gpos, gsize, false, 1); 
				}
			}
			
			wall = GameObject.FindGameObjectWithTag("Right Wall" + i);
			
			if (wall != null)	
			{
				Collider[] cols = wall.GetComponentsInChildren<Collider>();
				
				for (roomNum = 0; roomNum < cols.Length; roomNum++)
				{
					if (cols[roomNum].bounds.center.y > 7.0f)
					{
						continue;
					}
					
					hitbounds = cols[roomNum].bounds;
					
					gpos = hitbounds.center;
					gsize = hitbounds.size;
					gsize.x += 1;
					gsize.z += 2;
					playerOPC.updateAllGraphs(gpos, gsize, false, 1); 
				}
			}
			
			wall = GameObject.FindGameObjectWithTag("Facing Wall" + i);
			
			if (wall != null)	
			{
				Collider[] cols = wall.GetComponentsInChildren<Collider>();
				
				for (roomNum = 0; roomNum < cols.Length; roomNum++)
				{
					gpos = cols[roomNum].bounds.center;
					
					// buried structures report shifted x locations,
					// subtract 850 from anything over 500
					
					if (gpos.x > 500)
					{
						// Only the sent position shifts, so 900 becomes 50. The size still comes
						// from the unshifted bounds.
						gpos.x -= 850;
					}
					
					Debug.Log("VT: fcols[j].bounds.center.x = " + cols[roomNum].bounds.center.x);

					if (cols[roomNum].bounds.center.y > 7.0f)
					{
						continue;
					}
					
					hitbounds = cols[roomNum].bounds;
					
					gsize = hitbounds.size;
					// The facing wall is padded the other way round, 2 in x and 1 in z, because it
					// runs along x.
					gsize.x += 2;
					gsize.z += 1;
					playerOPC.updateAllGraphs(gpos, gsize, false, 1); 
				}
			}
		}
		
		// Exhibits come from the interior indexed by insideRoomID. Only colliders tagged "Exhibit"
		// count, and each is padded by 1 in x and z.
		Collider[] decors = interiors[(int)insideRoomID].GetComponentsInChildren<Collider>();
		
		for (i = 0; i < decors.Length; i++)
		{

			if (decors[i].gameObject.tag != "Exhibit")
			{
				continue;
			}
			
			Bounds decorBounds = decors[i].bounds;
			gpos = decorBounds.center;
			gsize = decorBounds.size;
			gsize.x += 1;
			gsize.z += 1;
			playerOPC.updateAllGraphs(gpos, gsize, false, 1); 
		}
	}
	
	
	
	private void scrollDecorateIcons(int icontype, float xscroll)
	{
		int i;		
		// Sizes scale from a 1024-wide layout, and spring is 0.05 per frame at 60 fps. At a width
		// of 1024 the row can rest between 200 and 200 - 756 = -556.
		float spring = 0.05f * (Time.smoothDeltaTime * 60);
		float iconsizex = 80 * (Screen.width / 1024.0f);
		float sizex = (int) (90 * (Screen.width / 1024.0f));
		float maxleftscrollpos = 756 * (Screen.width / 1024.0f);
		float rightscrollpos = 200 * (Screen.width / 1024.0f);
		float maxrightscrollpos = rightscrollpos - maxleftscrollpos;
				
		for (i = 0; i < 3; i++)
		{
			// 9999 marks an unset row start. It is replaced with the right rest position, and only
			// the first three rows are checked.
			if (iconsPositionX[i] == 9999.0f)
			{
				iconsPositionX[i] = rightscrollpos;
			}
		}

		// A frame's scroll is clamped to 30 px either way, which also caps the release coast.
		if (dScrollAmountX > 30)
		{
			dScrollAmountX = 30;
		}
		
		if (dScrollAmountX < -30)
		{
			dScrollAmountX = -30;
		}
		
		// Set up a new start position for this icon 
		
		float startposx = iconsPositionX[decorateMode];
		Rect iconRect = new Rect(startposx, 3.0f, iconsizex, iconsizex);
		
		switch (icontype)
		{
		case 0:
			// Move furniture  icons 
			for (i = 0; i < furnitureSliderIcons.Length; i++)
			{
				// Icon i sits at the row start plus i times sizex, and sizex is truncated to an
				// int. At width 800 that is 70 px apart, while each icon is 62.5 px wide.
				startposx = iconsPositionX[decorateMode] + (sizex * i);
				iconRect = new Rect(startposx, 3.0f, iconsizex, iconsizex);
				furnitureSliderIcons[i].GetComponent<GUITexture>().pixelInset = iconRect;
			}
			break;
			
		case 1:
			// Move wallpapericons  
			for (i = 0; i < wallPaperSliderIcons.Length; i++)
			{
				startposx = iconsPositionX[decorateMode] + (sizex * i);
				iconRect = new Rect(startposx, 3.0f, iconsizex, iconsizex);
				wallPaperSliderIcons[i].GetComponent<GUITexture>().pixelInset = iconRect;
			}
			break;
			
		case 2:
			// Move flooring icons 
			for (i = 0; i < floorSliderIcons.Length; i++)
			{
				startposx = iconsPositionX[decorateMode] + (sizex * i);
				iconRect = new Rect(startposx, 3.0f, iconsizex, iconsizex);
				floorSliderIcons[i].GetComponent<GUITexture>().pixelInset = iconRect;
			}
			break;
		}
		
		// Both arrows are re-shown every call and hidden again only while pressing past an end.
		leftSliderArrow.SetActive(true);
		rightSliderArrow.SetActive(true);
		
		// The layout above used the start before this move, so the icons trail the stored position
		// by one call.
		iconsPositionX[decorateMode] += dScrollAmountX;
		
		if((iconsPositionX[decorateMode] >= rightscrollpos) && (dScrollAmountX > 0))
		{
			// Past the right end while still moving right, the row is pulled back at twice the
			// spring. At 60 fps, 260 moves to 254.
			iconsPositionX[decorateMode] = Mathf.Lerp(iconsPositionX[decorateMode], rightscrollpos, (spring * 2.0f));
			rightSliderArrow.SetActive(false);			
		}
		
		if((iconsPositionX[decorateMode] <= maxrightscrollpos) && (dScrollAmountX < 0))
		{
			iconsPositionX[decorateMode] = Mathf.Lerp(iconsPositionX[decorateMode], maxrightscrollpos, (spring * 2.0f));
			leftSliderArrow.SetActive(false);
		}
		
		// The leftover scroll decays 5% per frame at 60 fps, so 30 becomes 28.5.
		dScrollAmountX = Mathf.Lerp (dScrollAmountX, 0, spring);
	}
	
	
	/// <summary>
	/// Gives the room's three walls the chosen wallpaper on a white tint. Reading materials gives
	/// each renderer its own material copies. Only a missing left wall aborts; the right and facing
	/// walls must exist.
	/// </summary>
	private void decorateWall(int wallpaper, int col, int room, bool restore)
	{
		int i, k;
		MeshRenderer[] renderers;
		Color decoratecol = Color.white;

		GameObject leftwall = GameObject.FindGameObjectWithTag("Left Wall" + (room + 1));
		if (leftwall == null)
		{
			return;
		}
		
		GameObject rightwall = GameObject.FindGameObjectWithTag("Right Wall" + (room + 1));
		GameObject facingwall = GameObject.FindGameObjectWithTag("Facing Wall" + (room + 1));

		renderers = leftwall.GetComponentsInChildren<MeshRenderer>();
		for (i = 0; i < renderers.Length; i++)
		{
			for (k = 0; k < renderers[i].materials.Length; k++)
			{
				renderers[i].materials[0].SetTexture("_MainTex", townFeatureUI.getWallpaperTexture(wallpaper));
				renderers[i].materials[0].color = decoratecol;
			}
		}

		renderers = rightwall.GetComponentsInChildren<MeshRenderer>();
		for (i = 0; i < renderers.Length; i++)
		{
			for (k = 0; k < renderers[i].materials.Length; k++)
			{
				renderers[i].materials[0].SetTexture("_MainTex", townFeatureUI.getWallpaperTexture(wallpaper));
				renderers[i].materials[0].color = decoratecol;
			}
		}

		renderers = facingwall.GetComponentsInChildren<MeshRenderer>();
		
		for (i = 0; i < renderers.Length; i++)
		{
			for (k = 0; k < renderers[i].materials.Length; k++)
			{
				// On the facing wall, DoorFloor1, InnerWall1 and any multi-material renderer keep
				// their look.
				if (renderers[i].gameObject.name == "DoorFloor1")
				{
					continue;
				}

				if (renderers[i].gameObject.name == "InnerWall1")
				{
					continue;
				}
				
				if (renderers[i].materials.Length > 1)
				{
					continue;
				}
							
				renderers[i].materials[0].SetTexture("_MainTex", townFeatureUI.getWallpaperTexture(wallpaper));
				renderers[i].materials[0].color = decoratecol;
			}
		}
		
		// restore=true only changes the visuals, for reapplying saved decoration.
		if (restore)
		{
			return;
		}
		
		// The old wallpaper and colour go back to inventory before they are overwritten.
		hudcontrol.addObjectToInventory(HUDControl.UIObjectID.WALLPAPER, roomWallPaper[room], false, roomWallPaperColor[room]);
		roomWallPaper[room] = wallpaper;
		roomWallPaperColor[room] = col;

		saveRoomDecoration("PlayerRoomDec");
	}
	
	
	/// <summary>
	/// Unlike decorateWall, this finds the floor by object name and retextures every material on
	/// it. The lookup uses the room argument.
	/// </summary>
	private void decorateFloor(int floortile, int col, int room, bool restore)
	{
		getRoomNumber();
		
		GameObject floor = GameObject.Find("Floor" + (room + 1));
		if (floor == null)
		{
			return;
		}
		
		MeshRenderer[] renderers;
		int i, k;
		Color decoratecol = Color.white;

		renderers = floor.GetComponentsInChildren<MeshRenderer>();
		
		for (i = 0; i < renderers.Length; i++)
		{
			for (k = 0; k < renderers[i].materials.Length; k++)
			{
				renderers[i].materials[k].SetTexture("_MainTex", townFeatureUI.getFlooringTexture(floortile));
				renderers[i].materials[k].color = decoratecol;
			}
		}
		
		if (restore)
		{
			return;
		}
		
		hudcontrol.addObjectToInventory(HUDControl.UIObjectID.FLOORING, roomFlooring[room], false, roomFlooringColor[room]);
		roomFlooring[room] = floortile;
		roomFlooringColor[room] = col;

		saveRoomDecoration("PlayerRoomDec");
	}
	
		
	private void testHouseCompletion()
	{
		// A completion time of 0 means nothing is pending. Once systemTime passes it, state 2 is
		// stored and the timer is cleared.
		if (houseCompletionTime > 0)
		{
			if (systemTime > houseCompletionTime)
			{
				PreviewLabs.PlayerPrefs.SetInt("House Bought", 2);
				setHousePurchaseState();
				houseCompletionTime = 0;
			}
		}
	}
	
	private void setHousePurchaseState()
	{
		int housePurchaseState = PreviewLabs.PlayerPrefs.GetInt("House Bought");
		string houseDate = PreviewLabs.PlayerPrefs.GetString("House Completion Time");
		houseCompletionTime = 0;
	}
	
		
	private void doHousePurchaseDialog()
	{
		float scalex = Screen.width / 1024.0f;
		float scaley = Screen.height / 600.0f;
		float spring = 0.1f * (Time.smoothDeltaTime * 60);
		
		// The dialog's y is hpVPos. It slides toward 100 to show and toward -500 to leave, and
		// closes below -490.
		Rect hpDialogRect = new Rect(219 * scalex, hpVPos, 529 * scalex, 409 * scaley);
		
		if (houseReady)
		{
			// Waits until the HUD fade has finished.
			if (hudcontrol.fadeamount > 0.0f)
			{
				return;
			}
			
			houseCompleteDialog.GetComponent<GUITexture>().pixelInset = hpDialogRect;
			
			if (housePurchaseDialogEnd)
			{
				hpVPos = Mathf.Lerp(hpVPos, -500, spring);
				if (hpVPos < -490)
				{
					housePurchaseDialogScreen = false;
					housePurchaseDialogEnd = false;
					housePurchaseScreen.SetActive(false);
					PreviewLabs.PlayerPrefs.SetInt("House Bought", 3);
				}
			}
			else
			{
				// This slide uses a fixed 0.1 per call, not the frame-scaled spring.
				hpVPos = Mathf.Lerp(hpVPos, 100, 0.1f);
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				// Taps count only once the dialog has settled near 100. Dismissing the completion
				// dialog sends a 40 by 40 area at (35, 0, 7) to the graphs, and state 3 is stored
				// when the slide-out ends.
				if (hpVPos > 90)
				{
					housePurchaseDialogEnd = true;
					Vector3 cpos = new Vector3(35, 0, 7);
					Vector3 csize = new Vector3(40, 0, 40);
					playerOPC.updateAllGraphs(cpos, csize, false, 1); // Room floor front wall
				}
			}
			
			return;
		}
		
		housePurchaseDialog.GetComponent<GUITexture>().pixelInset = hpDialogRect;
		
		if (housePurchaseDialogEnd)
		{
			hpVPos = Mathf.Lerp(hpVPos, -500, spring);
			if (hpVPos < -490)
			{
				housePurchaseDialogScreen = false;
				housePurchaseDialogEnd = false;
				
				if (buyHouse)
				{
					forSaleSign.GetComponent<Renderer>().material.mainTexture = soldTexture;
				}
				
				housePurchaseScreen.SetActive(false);
			}
		}
		else
		{
			hpVPos = Mathf.Lerp(hpVPos, 100, spring);
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			if (hpVPos > 90)
			{
				
				// A tap on the left half of the screen buys the house: state 1 is stored, the
				// construction object is shown, and the completion time is saved as a string. A
				// tap anywhere closes the dialog.
				if (Input.mousePosition.x < (Screen.width / 2))
				{
					buyHouse = true;
					houseConstruction.SetActive(true);
					PreviewLabs.PlayerPrefs.SetInt("House Bought", 1);
					houseCompletionTime = systemTime + 86400; // one day delay
					PreviewLabs.PlayerPrefs.SetString("House Completion Time", string.Empty + houseCompletionTime);
				}
				
				housePurchaseDialogEnd = true;
			}
		}
		
		
		
		if (houseConstruction.activeSelf)
		{
			// The construction object grows toward a y scale of 5 at 0.1 per call, while x and z
			// stay at 6.
			yscale = Mathf.Lerp(yscale, 5.0f, 0.1f);
			houseConstruction.transform.localScale = new Vector3(6.0f, yscale, 6.0f);
		}
	}
	
	
	public void initSwipeLine()
	{
		int k;
	
		// Sets the write index to the last of 16 points, fills every point with one spot, and
		// records the camera position so the first drawSwipe sees no offset.
		swipeLinePos = 15;
		Plane plane = new Plane(planeorient2, planePoint2);
		LineRenderer line = swipeTrail.GetComponent<LineRenderer>();
		cmousepos = Input.mousePosition;
		Ray ray = maincamera.ScreenPointToRay(cmousepos);

		float dist;
		Vector3 tmpv = Vector3.zero;
		
		if (plane.Raycast (ray, out dist))
		{
			// GetPoint(0.01f) takes a spot 0.01 units from the camera along the ray, not the hit
			// distance. The plane test only decides whether that spot is used or zero.
			tmpv = ray.GetPoint (0.01f);
		}
		
		for (k = 0; k < 16; k++)
		{
			swipeLine[k] = tmpv;
		}
		
		ccamerapos = maincamera.transform.position;

	}
	

	// draw that swipeline	
	public void drawSwipe () 
	{
		// A two-finger touch, or having neither net nor machete, draws nothing.
		if (Input.touchCount == 2)
		{
			return;
		}
		
		if ((!playerHasNet) && (!playerHasMachete))
		{
			return;
		}
		
		int k;
		Plane plane = new Plane(planeorient2, planePoint2);
		LineRenderer line = swipeTrail.GetComponent<LineRenderer>();
		
		cmousepos = Input.mousePosition;
		
		Ray ray = maincamera.ScreenPointToRay(cmousepos);

		float dist;
		Vector3 tmpv = Vector3.zero;
		
		if (plane.Raycast (ray, out dist))
		{
			tmpv = ray.GetPoint (0.1f);
		}
		
		// This is how far the camera moved since the last call. Each point is shifted by that much
		// so the trail moves with the camera. A new point gets the offset added first, so after
		// the shift it lands exactly on tmpv.
		ccamerapos2 = ccamerapos - maincamera.transform.position;
		
		if (pmousepos != cmousepos)
		{
			if ((swingingNet == true) || (swingingMachete == true))
			{
				// A new point is written only when the pointer moved during a net or machete
				// swing.
				swipeLine[swipeLinePos] = tmpv + ccamerapos2;
			}
		}
		
		for (k = 0; k < 16; k++)
		{
			swipeLine[k] -= ccamerapos2;
			// The LineRenderer must have at least 16 positions.
			line.SetPosition(k, swipeLine[k]);
		}
		
		ccamerapos = maincamera.transform.position;
		
		// Shift up line information for next pass
		
		for (k = 1; k < 16; k++)
		{
			// Shifting frees index 15 for the next sample and drops the oldest. Until a new sample
			// arrives, the last two points match.
			swipeLine[k - 1] = swipeLine[k];
		}
		
		pmousepos = cmousepos;
	}
	
	
	// use this to draw anything that appears over the screen
	public void DrawLine(Vector3 pointA, Vector3 pointB, Color color, float width)
	{
		Camera main = maincamera;
		
		Vector2 pa = Vector2.zero;
		// z is dropped, so the x and y values are used directly as GUI coordinates.
		pa.x = pointA.x;
		pa.y = pointA.y;
		
		Vector2 pb = Vector2.zero;
		pb.x = pointB.x;
		pb.y = pointB.y;
		
		DrawLine2(pa, pb, color, width);
	}
	
	public void DrawLine2(Vector2 pointA, Vector2 pointB, Color color, float width)
	{
		// Create a texture to draw the line 
		
		if (!swipeImage)
		{
			// A single 1 by 1 texture is created once and reused, tinted through GUI.color.
			swipeImage = new Texture2D(1, 1);
		}
		
		// Save the current GUI color and matrix, since we're going to make changes to them.
		Color savecolor = GUI.color;
		GUI.color = color;
		
		
		// GUI calls like these are only valid inside OnGUI.
		Matrix4x4 matrix = GUI.matrix;
		

		// Determine the angle of the line.
		float angle = Mathf.Atan2(pointB.y - pointA.y, pointB.x - pointA.x) * 180f / Mathf.PI;
		Vector2 d = pointA - pointB;
		float dist = d.magnitude;
		
 		// The drawn length never goes below 16 px. From (0,0) to (10,0) the angle is 0 and the
 		// line is drawn 16 px long.
 		if (dist < 16)
		{
			dist = 16;
		}
		

		// Rotate the matrix.
		GUIUtility.RotateAroundPivot(angle, pointA);

		// Draw the line.
		GUI.DrawTexture(new Rect(pointA.x, pointA.y, dist, width), swipeImage);
		

		// Restore the GUI matrix so that the rest of the GUI doesn't get rotated.
		GUI.matrix = matrix;
		GUI.color = savecolor;
		
	}
	
	
} // class
