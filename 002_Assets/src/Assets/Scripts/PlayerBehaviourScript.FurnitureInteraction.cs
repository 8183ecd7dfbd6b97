/*
 * Places a selected furniture piece in the current room and runs the player's walk-and-use
 * sequences for beds and storage. positionFurnitureObject either clamps the piece inside the room
 * limits at the pointer position, or scans a grid for the free spot nearest that point.
 * testInteractWithFurniture handles a tap: it raycasts, reads a furniture id from the hit object's
 * name, and starts a walk to a bed or storage piece by setting the goingToBed or
 * goingToOpenSomething flags and their phases. testGoInteractWithFurniture is stepped with
 * Time.smoothDeltaTime and advances those phases. Phase 0 approaches and turns the player, phase 1
 * climbs into the bed or opens the storage panel, phase 2 waits, and phase 3 or above exits. A
 * later tap in testInteractWithFurniture moves the bed from phase 2 to 3, and closeStorage sets
 * the storage phase to 3.
 */
using UnityEngine;
using System;

public partial class PlayerBehaviourScript : MonoBehaviour
{
	/// <summary>
	/// Returns false only when nothing is selected or the piece has no collider. With testAll
	/// false, it moves the piece to roomHit and nudges it back inside the room limits. Otherwise it
	/// searches a 0.25-unit grid for the nearest free cell. If no cell is free and init is set, the
	/// piece goes back to the inventory and the method returns false. If no cell is free and init
	/// is not set, the piece returns to oldFurniturePos and the method still returns true.
	/// </summary>
	private bool positionFurnitureObject (Vector3 roomHit, bool testAll, bool init)
	{
		if (furnitureSelected == null)
		{
			return false;
		}
		float testCenterX = 0;
		float testCenterZ = 0;

		float x, z, closestDist;
		bool hitSomething;

		// 1000 acts as a "nothing found yet" sentinel. It is compared against at the end to detect
		// that no free cell was accepted.
		closestDist = 1000f;

		float mdiff = 0;
		float fheight = 0;

		// Row index into roomObjects and totalRoomObjects; only row 0 is ever read here.
		int ni = 0;

		// Misc objects get a fixed resting height for ids 2, 1 and 8, and a per-type height from
		// townFeatureUI otherwise. That height is applied before the collider bounds are read
		// below.
		if (furnitureSelected.gameObject.name.Contains ("Misc"))
		{
			if (furnitureSelectedID == 2)
			{
				fheight = 1.3f;
			}
			else if (furnitureSelectedID == 1)
			{
				fheight = 0.3f;
			}
			else if (furnitureSelectedID == 8)
			{
				fheight = 0.5f;
			}
			else
			{
				fheight = townFeatureUI.getMiscObjectYPos (furnitureSelectedType);
			}
			Vector3 dp = furnitureSelected.transform.position;
			dp.y = fheight;
			furnitureSelected.transform.position = dp;
		}
		hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
		Bounds playerb = player.GetComponent<Collider>().bounds;
		// Wall-mounted pieces get a fixed height and a fixed tilt instead of sitting on the floor.
		// Id 12, Furniture8 and any other name without Wall or Furniture21 use (-30, 180, 0). Wall
		// names use (30, 0, 0). Furniture21 uses height 0.2 and yaw 90 with no tilt.
		if (furnitureSelectedID == 12 || furnitureSelected.name.Contains ("Wall") ||
		    furnitureSelected.name == "Furniture8" || furnitureSelected.name.Contains ("Furniture21"))
		{
			roomHit.y = 1f;
			Quaternion wallRotation = furnitureSelected.transform.rotation;
			Vector3 wallEuler = new Vector3(-30f, 180f, 0f);
			if (furnitureSelected.name.Contains ("Wall"))
			{
				wallEuler.y = 0f;
				wallEuler.x = 30f;
			}
			if (furnitureSelected.name.Contains ("Furniture21"))
			{
				roomHit.y = 0.2f;
				wallEuler.y = 90f;
				wallEuler.z = 0f;
				wallEuler.x = 0f;
			}
			wallRotation.eulerAngles = wallEuler;
			furnitureSelected.transform.rotation = wallRotation;
		}
		
		else
			roomHit.y = 0f; 
		// Misc objects override the wall or floor height with their own resting height.
		if (furnitureSelected.gameObject.name.Contains ("Misc"))
		{
			roomHit.y = fheight;
		}
		
		for (int i = 0; i < totalRoomObjects[ni]; i ++)
		{
			if (roomObjects[ni, i] == null) continue;
			if (roomObjects[ni, i] == furnitureSelected)
			{
				continue;
			}

			// A misc object that overlaps a table, dresser, nightstand or file piece is lifted to
			// stand on top of it. The surface's top is center.y + size.y/2. For example, a
			// collider centered at 0.4 with height 0.8 has its top at 0.8, and with fheight 0.3
			// the object sits at 1.1.
			if (furnitureSelected.gameObject.name.Contains ("Misc"))
			{
				if (roomObjects[ni, i].GetComponent<Collider>().bounds.Intersects (hitbounds))
				{
					int fId = -1;
					// Ids come from names such as "Furniture12(Clone)". Stripping "Furniture" and
					// "(Clone)" leaves "12", which parses to 12. Names that don't parse give -1
					// and are skipped.
					if (roomObjects[ni, i].gameObject.name.Contains ("Furniture"))
					{
						string fname = roomObjects[ni, i].gameObject.name;
						fname = fname.Replace ("Furniture", string.Empty);
						fname = fname.Replace ("(Clone)", string.Empty);
						Debug.Log ("VT: fname = " + fname);
						if (!int.TryParse (fname, out fId))
						{
							fId = -1;
						}
					}
					if (fId == -1)
					{
						continue; 
					}

					if ( townFeatureUI.getFurnitureItemName (fId).Contains ("Table") || 
					    townFeatureUI.getFurnitureItemName (fId).Contains ("Dresser") || 
					    townFeatureUI.getFurnitureItemName (fId).Contains ("Nightstand") ||
					   townFeatureUI.getFurnitureItemName (fId).Contains ("File"))
					{
						mdiff = roomObjects[ni, i].GetComponent<Collider>().bounds.center.y + roomObjects[ni, i].GetComponent<Collider>().bounds.size.y / 2f;
						roomHit.y = mdiff + fheight;
						furnitureSelected.transform.position = roomHit;
					}
				}
			}



			
		}
		furnitureObjectIsOnGround = true;
		// Quick path: follow the pointer and push the piece back inside the room. Each loop step
		// moves 0.01 units and re-reads the bounds until the edge is within the limit. The top
		// limit keeps an extra 0.5 margin.
		if (!testAll)
		{
			furnitureSelected.transform.position = roomHit;
			hitbounds = furnitureSelected.GetComponent<Collider>().bounds;

			
			// If the object overlaps the room boundary, move it back
			while (hitbounds.center.x - hitbounds.size.x * 0.5f < roomLeftLimitX)
			{
				roomHit.x += 0.01f;
				furnitureSelected.transform.position = roomHit;
				hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
			}
			while (hitbounds.center.x + hitbounds.size.x * 0.5f > roomRightLimitX)
			{
				roomHit.x -= 0.01f;
				furnitureSelected.transform.position = roomHit;
				hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
			}
			
			while (hitbounds.center.z + hitbounds.size.z * 0.5f > roomTopLimitZ - 0.5f)
			{
				roomHit.z -= 0.01f;
				furnitureSelected.transform.position = roomHit;
				hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
			}
			while (hitbounds.center.z - hitbounds.size.z * 0.5f < roomBottomLimitZ)
			{
				roomHit.z += 0.01f;
				furnitureSelected.transform.position = roomHit;
				hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
			}
			return true;
		}
		
		
		// Try and find an appropriate empty furniture position
		Debug.Log ("VT: Long Furn Test!!!");
		bool isMisc = false;
		if (furnitureSelected.gameObject.name.Contains ("Misc"))
		{
			isMisc = true;
		}

		int n = 0;
		// The grid search needs a collider for the piece's footprint; without one, placement
		// fails.
		if (furnitureSelected.GetComponent<Collider>() == null)
		{
			return false;
		}
		// The half sizes are taken once and reused for every cell, because hitbounds is only
		// re-centered in the loop and its size does not change.
		hitbounds = furnitureSelected.GetComponent<Collider>().bounds;
		float halfSizeX = hitbounds.size.x * 0.5f;
		float halfSizeZ = hitbounds.size.z * 0.5f;
		// The x range runs 1 unit past the right limit, but any cell whose footprint crosses a
		// limit is rejected by the boundary checks below. n counts the cells tested.
		for (x = roomLeftLimitX; x < roomRightLimitX + 1f; x += 0.25f)
		{
			for (z = roomBottomLimitZ; z < roomTopLimitZ; z += 0.25f)
			{
				n ++;
				Vector3 v3test;
				v3test.x = x;
				v3test.z = z;
				v3test.y = roomHit.y;
				// Only the cached bounds move to the candidate cell; the piece itself stays put
				// until a result is chosen.
				hitbounds.center = v3test;						
				
				hitSomething = false;
				
				// If the test object overlaps the room boundary, dont bother
				if (hitbounds.center.x - hitbounds.size.x * 0.5f < roomLeftLimitX) {
					
					hitSomething = true;
				}
				if (hitbounds.center.x + hitbounds.size.x * 0.5f > roomRightLimitX) {
					
					hitSomething = true;
				}

				if (hitbounds.center.z + hitbounds.size.z * 0.5f > roomTopLimitZ)
				{

					hitSomething = true;
				}
				if (hitbounds.center.z - hitbounds.size.z * 0.5f < roomBottomLimitZ) {

					hitSomething = true;
				}
				
				// Each nested comparison tests one side of an axis-aligned overlap on x and z
				// only, so obstacles block a cell whatever their height.
				if (roomObstructions != null)
				{
					for (int i = 0; i < roomObstructions.Length; i ++)
					{
						if (roomObstructions[i] == null) continue;
						if (roomObstructions[i].GetComponent<Collider>() == null) continue;
						if (roomObstructions[i].GetComponent<Collider>().bounds.center.x +
						    roomObstructions[i].GetComponent<Collider>().bounds.size.x * 0.5f >
						    	hitbounds.center.x - halfSizeX)
						{
							if (roomObstructions[i].GetComponent<Collider>().bounds.center.x -
						    roomObstructions[i].GetComponent<Collider>().bounds.size.x * 0.5f <
						    	hitbounds.center.x + halfSizeX)
							{
								if (roomObstructions[i].GetComponent<Collider>().bounds.center.z +
						    roomObstructions[i].GetComponent<Collider>().bounds.size.z * 0.5f >
						    	hitbounds.center.z - halfSizeZ)
								{
									if (roomObstructions[i].GetComponent<Collider>().bounds.center.z -
						    roomObstructions[i].GetComponent<Collider>().bounds.size.z * 0.5f <
						    	hitbounds.center.z + halfSizeZ)
									{
										hitSomething = true;
									}
								}
							}
						}
					}
				}
				//					...and the player	
				if (hitbounds.Contains (player.transform.position))
				{
					hitSomething = true;
				}
				//					...and the child

				if (childAdopted)
				{
					if (hitbounds.Contains (adoptedChild.transform.position))
					{
						hitSomething = true;
					}
				}
				//	 				...and other objects			
				for (int i = 0; i < totalRoomObjects[ni]; i ++)
				{
					if (roomObjects[ni, i] == null) continue;
					if (roomObjects[ni, i] == furnitureSelected)
					{
						continue;
					}
					if (roomObjects[ni, i].GetComponent<Collider>() == null)
					{
						continue;
					}
					Vector3 xbocenter = roomObjects[ni, i].GetComponent<Collider>().bounds.center;
					
					Vector3 xbosize = roomObjects[ni, i].GetComponent<Collider>().bounds.size;
					// A cell is also rejected when the player's collider bounds, read once before
					// the search, overlap it.
					if (playerb.Intersects (hitbounds))
					{
						hitSomething = true;
					}
					// Misc objects may share space with furniture that can hold them: an
					// overlapping table, dresser, nightstand or file piece does not block the
					// cell. Any other overlapping furniture with a parseable id does block it, and
					// objects without a parseable furniture id are ignored.
					if (isMisc)
					{
						if  (xbocenter.x +
						    xbosize.x * 0.5f >
						    	hitbounds.center.x - halfSizeX)
						{
							if  (xbocenter.x -
						    xbosize.x * 0.5f <
						    	hitbounds.center.x + halfSizeX)
							{
								if  (xbocenter.z +
						    xbosize.z * 0.5f >
						    	hitbounds.center.z - halfSizeZ)
								{
									if  (xbocenter.z -
						    xbosize.z * 0.5f <
						    	hitbounds.center.z + halfSizeZ)
									{


										int fId = -1;
										if (roomObjects[ni, i].gameObject.name.Contains ("Furniture"))
										{
											string fname = roomObjects[ni, i].gameObject.name;
											fname = fname.Replace ("Furniture", string.Empty);
											fname = fname.Replace ("(Clone)", string.Empty);
											if (!int.TryParse (fname, out fId))
											{
												fId = -1;
											}
										}
										if (fId == -1)
										{
											continue; 
										}
										if (
											townFeatureUI.getFurnitureItemName (fId).Contains ("Table") || 
										    townFeatureUI.getFurnitureItemName (fId).Contains ("Dresser") || 
									    	townFeatureUI.getFurnitureItemName (fId).Contains ("Nightstand") ||
									   	 	townFeatureUI.getFurnitureItemName (fId).Contains ("File"))
										{
											continue;
										}

										hitSomething = true;
									}
								}
							}
						}
					}
					else // we are placeing something other than a minor object
					{
						// For non-misc pieces, room objects with ids 16, 8, 2 and 1 never block a
						// cell. All other room objects block it on any x/z overlap.
						if (roomObjectsId[ni, i] == 16 || roomObjectsId[ni, i] == 8 || roomObjectsId[ni, i] == 2 || roomObjectsId[ni, i] == 1) // exception
						{																	// we can always put these in
							continue;
						}
						if  (xbocenter.x +
						    xbosize.x * 0.5f >
						    	hitbounds.center.x - halfSizeX)
						{
							if  (xbocenter.x -
						    xbosize.x * 0.5f <
						    	hitbounds.center.x + halfSizeX)
							{
								if  (xbocenter.z +
						    xbosize.z * 0.5f >
						    	hitbounds.center.z - halfSizeZ)
								{
									if  (xbocenter.z -
						    xbosize.z * 0.5f <
						    	hitbounds.center.z + halfSizeZ)
									{
										hitSomething = true;
									}
								}
							}
						}
					}
				}
				// Dropped objects are tested by their transform position with the shared dosize
				// extents rather than their own colliders.
				for (int i = 0; i < totalDroppedObjects; i ++)
				{
					if (droppedObjects[i] == null) continue;
					if  (droppedObjects[i].transform.position.x +
						    dosize.x * 0.5f >
						    	hitbounds.center.x - halfSizeX)
						{
							if  (droppedObjects[i].transform.position.x -
						    dosize.x * 0.5f <
						    	hitbounds.center.x + halfSizeX)
							{
								if  (droppedObjects[i].transform.position.z +
						    dosize.z * 0.5f >
						    	hitbounds.center.z - halfSizeZ)
								{
									if  (droppedObjects[i].transform.position.z -
						    dosize.z * 0.5f <
						    	hitbounds.center.z + halfSizeZ)
									{
										hitSomething = true;
									}
								}
							}
						}
				}
				
				// The free cell closest to the requested point wins. For example, a cell at (2, 3)
				// against a target at (2.5, 3) has distance 0.5 and replaces any earlier cell that
				// was farther away. furniturePositionGoto records the winning cell at the piece's
				// current height.
				if (!hitSomething)
				{
					float dist = Mathf.Sqrt ((v3test.x - roomHit.x) * (v3test.x - roomHit.x) + (v3test.z - roomHit.z) * (v3test.z - roomHit.z));

					if (dist < closestDist)
					{

						closestDist = dist; 
						testCenterX = x;
						testCenterZ = z;
						furniturePositionGoto.x = testCenterX;
						furniturePositionGoto.y = furnitureSelected.transform.position.y;
						furniturePositionGoto.z = testCenterZ;
					}
				}
				
			}
		}
		roomHit.x = testCenterX;
		roomHit.z = testCenterZ;
		
		// Failure is either no free cell found, or a winning cell that put roomHit exactly at the
		// world origin.
		if (closestDist == 1000f || roomHit == Vector3.zero)
		{
			hudcontrol.showMessage ("No Room To Place That Here!", 2f);

			furnitureSelected.transform.position = oldFurniturePos;
			
			if (init)
			{
				putFurnitureSelectedBackIntoInventory (false);
				return false;
			}
		}
		
		else
		{
			furnitureSelected.transform.position = roomHit;
		}
		
		hudcontrol.closeTheUI ();

		return true;
	}
	
	/// <summary>
	/// Advances the bed and storage sequences one step per call. worktime scales the lerps to frame
	/// time: at 60 fps smoothDeltaTime is about 1/60, so worktime is about 0.1 and each lerp covers
	/// roughly 10% of the remaining gap.
	/// </summary>
	private void testGoInteractWithFurniture ()
	{
		float worktime = (0.1f * Time.smoothDeltaTime * 60f);


		if (goingToBed)
		{
			AnimationState bedAnim;
			// Side 0 uses the "bed" clip and side 1 the "bed2" clip, matching which side of the
			// bed the walk target was placed on.
			if (goingToBedSide == 0)
			{
				bedAnim = playerOPC.cg.GetComponent<Animation> ()["bed"];
			}
			else
			{
				bedAnim = playerOPC.cg.GetComponent<Animation> ()["bed2"];
			}
			int af = (int) (bedAnim.length * bedAnim.clip.frameRate);
			// sf is the current animation frame, time times frame rate. For example, 1.5 s at 30
			// fps gives frame 45.
			int sf = (int) (bedAnim.time * bedAnim.clip.frameRate);


			if (goingToBedPhase == 0)
			{
				// Within 1.5 units of the bed target, the player stops pathing and turns toward
				// bedDir. It moves to phase 1 once the yaw is within 1 degree of bedDir.
				if (Vector3.Distance (player.transform.position, goingToBedPos) < 1.5f)
				{
					bedAnim.speed = 1f;
					Quaternion r = player.transform.rotation;
					Vector3 e = r.eulerAngles;
					
					playerOPC.noTurn = true;

					playerOPC.setTargetReached ();
					playerOPC.height = player.transform.position.y;
					
					e.y = Mathf.Lerp (e.y, e.y + Mathf.DeltaAngle (e.y, bedDir), worktime);
					r.eulerAngles = e;
					player.transform.rotation = r;
					if (e.y - bedDir > -1f && e.y - bedDir < 1f)
					{
						goingToBedPhase = 1;
					}
				}
			}	
			
			if (goingToBedPhase == 1)
			{
				playerOPC.height = Mathf.Lerp (playerOPC.height, 0.5f, worktime);
				player.transform.position = Vector3.Lerp (player.transform.position, goingToBedPos, worktime);
				if (goingToBedSide == 0)
				{
					playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.CLIMBINTOBED;
				}
				else
				{
					playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.CLIMBINTOBED2;
				}
				// At frame 45 the climb clip is frozen and phase 2 holds the player in bed until
				// testInteractWithFurniture moves it to phase 3.
				if (sf >= 45)
				{
					bedAnim.speed = 0f;
					goingToBedPhase = 2;
				}
			}
			
			// Getting out resumes the clip and lowers height toward 0.15 from frame 65. At frame
			// 75 everything resets: the flags, height 0, idle animation, and turning allowed
			// again.
			if (goingToBedPhase >= 3)
			{
				bedAnim.speed = 1f;
				if (sf >= 65)
				{
					playerOPC.height = Mathf.Lerp (playerOPC.height, 0.15f, worktime);
				}
				if (sf >= 75)
				{
					bedAnim.speed = 0f;
					goingToBedPhase = 0;
					goingToBed = false;
					playerOPC.height = 0f;
					playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
					playerOPC.noTurn = false;
				}
			}
			
		}
		if (goingToOpenSomething)
		{
			AnimationState cupboardAnim = playerOPC.cg.GetComponent<Animation> ()["opencupboard"];
			int af = (int) (cupboardAnim.length * cupboardAnim.clip.frameRate);
			int sf = (int) (cupboardAnim.time * cupboardAnim.clip.frameRate);
			if (goingToOpenSomethingPhase == 0)
			{

				// Within 2 units of the storage target, the player is turned toward the object and
				// phase 1 is entered on the same call.
				if (Vector3.Distance (player.transform.position, goingToOpenSomethingPos) < 2f)
				{
				cupboardAnim.speed = 1f;
					Quaternion r = player.transform.rotation;
					Vector3 e = r.eulerAngles;
					
					playerOPC.noTurn = true;
					
					float th = bedDir + 180f;
					if (th >= 360f)
					{
						th -= 360f;
					}
					
					playerOPC.RotateTowards2 (goingToOpenObjectPos- player.transform.position, 500f);
					
					{
						cupboardDoorAngle = 0f;
						goingToOpenSomethingPhase = 1;
					}
				}
			}	
			
			// Phase 1 opens the storage panel and ends the sequence at once, clearing
			// goingToOpenSomething.
			if (goingToOpenSomethingPhase == 1)
			{
				hudcontrol.activateStoragePanel ();
				goingToOpenSomethingPhase = 0;
				goingToOpenSomething = false;
			}
			
			// This door-closing block runs only while goingToOpenSomething is still set with a
			// phase of 3 or above, as set by closeStorage or by testInteractWithFurniture from
			// phase 2.
			if (goingToOpenSomethingPhase >= 3)
			{
				cupboardAnim.speed = 1f;
				
				Quaternion r = cupboardDoor.rotation;
				Vector3 e = r.eulerAngles;
				
				// Door frames 20 to 28 of the clip map to a door angle. For example, sf 24 gives
				// 4, then 8 - 4 = 4, so the yaw is bedDir + 10.625 * 4 = 42.5. Frame 20 or earlier
				// gives bedDir + 85 (fully open), and frame 28 or later gives bedDir (closed).
				float cupboardDoorFrame = sf - 20;
				
				if (cupboardDoorFrame  < 0)
				{
						cupboardDoorFrame  = 0;
				}
				if (cupboardDoorFrame > 8)
				{
				cupboardDoorFrame  = 8;
				}
				cupboardDoorFrame = 8 - cupboardDoorFrame;
			
				e.y = bedDir + (85f / 8f) * cupboardDoorFrame ;
				r.eulerAngles = e;
				
				cupboardDoor.rotation = r;
				
				Debug.Log ("VT: openSomethingFrame = " + sf);
				// At frame 38 the clip stops and the player returns to idle with turning
				// re-enabled.
				if (sf >= 38)
				{
					cupboardAnim.speed = 0f;
					goingToOpenSomethingPhase = 0;

					goingToOpenSomething = false;

	
					playerOPC.height = -0f;
					playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.IDLE;
					playerOPC.noTurn = false;
				}
			}
			
		}
	}

	/// <summary>
	/// Sets the exit phase for the storage sequence. It only takes effect while
	/// goingToOpenSomething is still set, because the phase is read only then.
	/// </summary>
	public void closeStorage ()
	{
		goingToOpenSomethingPhase = 3;
	}

	/// <summary>
	/// Returns true when the tap advanced a running sequence or started a bed or storage action. It
	/// returns false when furnitureSelectedGlow is set, when a sequence is still approaching (phase
	/// 0), or when the tap hit no recognised furniture.
	/// </summary>
	private bool testInteractWithFurniture ()
	{
		Debug.Log ("VT: movingFurntiure = " + movingFurniture);
		if (furnitureSelectedGlow != null)
		{
			return false;
		}
		// A tap in phase 2 (lying in bed) starts getting out. Taps in other non-zero phases are
		// consumed without effect.
		if (goingToBed && goingToBedPhase == 2)
		{
			goingToBedPhase = 3;
			return true;
		}
		if (goingToBed && goingToBedPhase == 0)
		{
			return false;
		}
		if (goingToBed)
		{
			return true;
		}
		if (goingToOpenSomething && goingToOpenSomethingPhase == 2)
		{
			goingToOpenSomethingPhase = 3;
			return true;
		}
		if (goingToOpenSomething && goingToOpenSomethingPhase == 0)
		{
			return false;
		}
		if (goingToOpenSomething)
		{
			return true;
		}
		
		
		
		Ray ray1 = maincamera.ScreenPointToRay (Input.mousePosition);
		
		RaycastHit hit1;
		
		// roomPlane and distance are declared but not used in this method.
		Plane roomPlane = new Plane (planeorient, planePoint);
		
		float distance;
		
		
		string vs = string.Empty;
		int fId = -1;
		if (Physics.Raycast (ray1, out hit1))
		{
			Debug.Log ("VT: Object hit = " + hit1.collider.gameObject.name);
			if (hit1.collider.gameObject.name.Contains ("Furniture"))
			{
				vs = hit1.collider.gameObject.name;
				vs = vs.Replace ("Furniture", string.Empty);
				vs = vs.Replace ("(Clone)", string.Empty);
				Debug.Log ("VT: fname = " + vs);
				if (!int.TryParse (vs, out fId))
				{
					fId = -1;
				}
			}
			// Any object named with "Safe" is treated as furniture id 0, whatever the name-based
			// parse gave.
			if (hit1.collider.gameObject.name.Contains ("Safe"))
			{
				fId = 0;
			}
			if (fId == -1)
			{
				return false; 
			}
			if (isInside)
			{
				if (insideRoomID == ROOMIDS.ROOM || insideRoomID == ROOMIDS.NPC_ROOM) // living room
				{ 
					
					
					if (townFeatureUI.getFurnitureItemName (fId).Contains ("Bed"))
					{
						Debug.Log ("VT: Tap bed");
						// If the player is sitting, the tap only ends the sitting state; the bed
						// walk does not start.
						if (playerSitDown > 0)
						{
							endPlayerSitDownGeneral (false);
							return true;
						}
						
						Quaternion r = hit1.collider.gameObject.transform.rotation;
						Vector3 e = r.eulerAngles;
						
						
						// The bed's yaw is normalised by design into [0, 360). GOTHIC adds 180, so
						// 270 becomes 90. MIXED subtracts 90, so 30 becomes 300.
						if (townFeatureUI.getFurnitureDesign (fId) == TownFeatureUI.GOTHIC)
						{
							e.y += 180f;
							if (e.y >= 360f)
							{
								e.y -= 360f;
							}
						}
						if (townFeatureUI.getFurnitureDesign (fId) == TownFeatureUI.MIXED)
						{
							e.y -= 90f;
							if (e.y < 0)
							{
								e.y += 360f;
							}
						}

						Vector3 bp = hit1.collider.gameObject.transform.position;
						// The walk-to offset distance is 3, 2.5 for single beds, and 0.5 more for
						// GOTHIC. A single gothic bed therefore uses 3.
						float fit = 3f;
						if (townFeatureUI.getFurnitureItemName (fId).Contains ("Single"))
						{
							fit = 2.5f;
						}
						if (townFeatureUI.getFurnitureDesign (fId) == TownFeatureUI.GOTHIC)
						{
							fit += 0.5f;
						}
						// The default offset applies unless the yaw falls near 270, 0 or 90, each
						// with a ±10 degree window. Each window swaps the offset to the matching
						// side of the bed.
						Vector3 goBy = new Vector3 (-fit, 0f, -0.5f);

						
						if (e.y >= 260f && e.y < 280f)
						{
							goBy = new Vector3 (-0.5f, 0f, fit);
						}
						if (e.y > 350f || e.y < 10f)
						{
							goBy = new Vector3 (fit, 0f, 0.5f);
						}
						if (e.y >= 80f && e.y < 100f)
						{
							goBy = new Vector3 (0.5f, 0f, -fit);
						}
						Debug.Log ("VT: bedrot.y = " + e.y);
						Debug.Log ("VT: bedpos = " + bp);
						Debug.Log ("VT: bedpos walk to  = " + (bp + goBy));
						goingToBedPos = bp + goBy;
						goingToBedSide = 0;
						// If the first side can't be walked to, the mirrored side is used and side
						// 1 selects the "bed2" animation.
						if (!makePlayerWalkTo (bp + goBy, false))
						{
							goBy = new Vector3 (fit, 0f, -0.5f); // opposite way
							
							if (e.y >= 260f && e.y < 280f)
							{
								goBy = new Vector3 (-0.5f, 0f, -fit);
							}
							if (e.y > 350f || e.y < 10f)
							{
								goBy = new Vector3 (-fit, 0f, 0.5f);
							}
							if (e.y >= 80f && e.y < 100f)
							{
								goBy = new Vector3 (0.5f, 0f, fit);
							}
							makePlayerWalkTo (bp + goBy, true);
							goingToBedPos = bp + goBy;
							goingToBedSide = 1;
						}
						
						goingToBed = true;
						goingToBedPhase = 0;
						// bedDir stores the normalised bed yaw that phase 0 turns the player to
						// face.
						bedDir = e.y;
						return true;


					}
				}
				
				
			}
			Debug.Log ("VT: testInteractWithFurniture () " + townFeatureUI.getFurnitureItemName (fId));
			// Storage taps are handled only in ROOM, not NPC_ROOM, unlike beds.
			if (insideRoomID == ROOMIDS.ROOM) // living room
			{
				if (townFeatureUI.getFurnitureItemName (fId).Contains ("Safe") || 
				    townFeatureUI.getFurnitureItemName (fId).Contains ("Dresser") || 
				    townFeatureUI.getFurnitureItemName (fId).Contains ("Bookshelf") ||
				    townFeatureUI.getFurnitureItemName (fId).Contains ("File Cabinet") ||
				    townFeatureUI.getFurnitureItemName (fId).Contains ("Credenza") ||  
				    townFeatureUI.getFurnitureItemName (fId).Contains ("Nightstand"))
					{
						Debug.Log ("VT: Tap on Storage");
						Quaternion r = hit1.collider.gameObject.transform.rotation;
						Vector3 e = r.eulerAngles;
						
						
						Vector3 bp = hit1.collider.gameObject.transform.position;
						goingToOpenObjectPos = bp;
						// Four stand points around the object are tried in order: front, left,
						// back, right. The first walkable one is used.
						float fit = 3f;
						Vector3 goBy = new Vector3 (1f, 0f, -fit);
						if (!playerOPC.getWalkable (bp + goBy))
						{
							goBy = new Vector3 (-(fit + 0.25f), 0f, -1f);
						}
						if (!playerOPC.getWalkable (bp + goBy))
						{
							goBy = new Vector3 (-1f, 0f, fit);
						}
						if (!playerOPC.getWalkable (bp + goBy))
						{
							goBy = new Vector3 (fit + 0.25f, 0f, 1f);
						}
						
						// If no stand point is walkable, or the walk can't start, the storage
						// panel opens at once without animation.
						if (!playerOPC.getWalkable (bp + goBy))
						{
							hudcontrol.activateStoragePanel ();
							return true;
						}
						if (!makePlayerWalkTo (bp + goBy, false))
						{
							hudcontrol.activateStoragePanel (); // the storage is not reachable, just activate it
						}
						else
						{
							goingToOpenSomethingPos = bp + goBy;
							goingToOpenSomething = true;
							goingToOpenSomethingPhase = 0;
							
							// For storage, bedDir holds the object's yaw and serves as the
							// closed-door angle in the door animation.
							bedDir = e.y;
							if (bedDir >= 360f)
							{
								bedDir -= 360f;
							}
							
						}
						return true;
						
						
					}
			}
			
			
			
			return false;

		}
		
		return false;
	}
}
