/*
 * Drives in-room furniture editing from the pointer, one call to testGrabFurniture at a time, with
 * hold timing and glow pulsing spread over repeated calls. A press on an object whose name
 * contains "Furniture" selects it. Holding for over 0.25 seconds lets it be dragged across a
 * plane, or snapped to the nearest free slot along the wall under the pointer for wall-mounted
 * pieces. A quick tap rotates item id 3. Releasing places the item, and the selection and room
 * list are saved. The shared fields for selection, flags, target position and glow carry state
 * between calls, and getRoomNumber must set roomNumber before the tag-based wall lookups run.
 * putFurnitureSelectedBackIntoInventory hands the selected object to the HUD and can remove it
 * from row 0 of the room arrays.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {
	/// <summary>
	/// Returns true when this call's input counted as a furniture interaction, and false when it
	/// did not. It also returns false straight away while a UI is open, the map was dragged, or the
	/// player is going to bed.
	/// </summary>
	bool testGrabFurniture() {
		Plane playerPlane = new Plane(planeorient, planePoint);
		float hitdist = 0.0f;
		Vector3 fp = Vector3.zero;
		Vector3 newfp = Vector3.zero;
		// movingtoblockerDist is set to 1000 while holding and acts as a marker: if it is still
		// 1000 after the wall scan, no free slot was found.
		float movingtoblockerDist=0;
		float movingtoblockerX=0;
		float movingtoblockerZ=0;
		float closestX=0;
		float closestZ=0;
		// Bounds is a struct, so this holds a separate probe box; moving its center tests
		// candidate spots without moving the furniture itself.
		Bounds furnitureCollisionCheckObject;

		Vector3 pos = Input.mousePosition;
		bool interactedWithFurniture = false;
		if (hudcontrol.UIOpen) return interactedWithFurniture;
		if (mapWasDragged) return interactedWithFurniture;
		if (goingToBed) return interactedWithFurniture;
		
		// Must run before the wall lookups below, because their tags are built from roomNumber+1.
		getRoomNumber ();

		Ray ray = maincamera.ScreenPointToRay(Input.mousePosition);
		// Only when wallTrans is 0: every obstruction within 3 units of the facing wall or beyond
		// it is deactivated, except the one named pCube66, which takes it out of later raycasts.
		if (roomObstructions!=null){
			for (int i = 0;i<roomObstructions.Length;i++){
				if (wallTrans==0){
					if (roomObstructions[i].transform.position.z>=facingWall.transform.position.z-3f){
						if (roomObstructions[i].gameObject.name!="pCube66"){
							roomObstructions[i].SetActive (false);
						}
					}
				}
			}
		}
		RaycastHit hit;

		// A drag-and-drop handled by the HUD ends the call before any room limits are read.
		if (hudcontrol.hudDragAndDrop()){
			return true;
		}
		// Room limits come from the collider centers of the current room's tagged left, right and
		// facing walls.
		roomLeftLimitX = GameObject.FindGameObjectWithTag("Left Wall" + (roomNumber+1)).GetComponent<Collider>().bounds.center.x;
		roomRightLimitX = GameObject.FindGameObjectWithTag("Right Wall" + (roomNumber+1)).GetComponent<Collider>().bounds.center.x;
		roomTopLimitZ = GameObject.FindGameObjectWithTag("Facing Wall" + (roomNumber+1)).GetComponent<Collider>().bounds.center.z;
		// Bottom limit: layout 3 or room 0 gives roomStartPosZ+2, layout 2 gives +4, anything else
		// +6. For example roomStartPosZ 10 with layout 2 gives 14. Room index 3 then overrides
		// this with the facing wall's z plus 1.
		if (townFeatureUI.interiorRoomLayout[roomNumber]==3 || roomNumber==0) roomBottomLimitZ=roomStartPosZ+2; else
		if (townFeatureUI.interiorRoomLayout[roomNumber]==2) roomBottomLimitZ=roomStartPosZ+4; else
		roomBottomLimitZ=roomStartPosZ+6;
		if (roomNumber==3) roomBottomLimitZ = facingWall.transform.position.z+1;
		// Dragging held furniture below the HUD's y position sends it back to the inventory,
		// unless the inventory reports full, and drops its glow.
		if (holdingFurniture && furnitureSelected!=null && pos.y<hudcontrol.getUIYpos()){
			if (!hudcontrol.isInventoryFull(true)){
				putFurnitureSelectedBackIntoInventory(true);

				if (furnitureSelectedGlow!=null){
					Destroy(furnitureSelectedGlow);
				}
				return true;
			}
		}

		// eulerRot ends up equal to rotatingFurnitureRotationGoto, so the check below passes in
		// the same call: the pending rotation is applied and the placement is finalised at once.
		if (rotatingFurniture && furnitureSelected!=null){
			Quaternion rot = furnitureSelected.transform.rotation;
			Vector3 eulerRot = furnitureSelected.transform.rotation.eulerAngles;
			eulerRot = rotatingFurnitureRotationGoto;
			rot.eulerAngles = eulerRot;
			furnitureSelected.transform.rotation = rot;
			if (eulerRot.y == rotatingFurnitureRotationGoto.y){
				Debug.Log ("VT: Position furn by rot");
				rotatingFurniture = false;
				positionFurnitureObject(furnitureSelected.transform.position,true, false);
				updateRoomPaths();
				endDecorate();
				interactedWithFurniture = true;

			}
		}

		// An x above 0 in furniturePositionGoto marks a pending move. The object slerps toward it
		// at a rate of smoothDeltaTime*20, and once it is within 0.1 on both x and z it snaps
		// exactly and x is cleared to 0.
		if (furnitureSelected!=null && furniturePositionGoto.x>0){
			fp.y = furnitureSelected.transform.position.y;
			furnitureSelected.transform.position = Vector3.Slerp(furnitureSelected.transform.position,furniturePositionGoto,Time.smoothDeltaTime*20);
			if (furnitureSelected.transform.position.x-furniturePositionGoto.x>-0.1f){
				if (furnitureSelected.transform.position.x-furniturePositionGoto.x<0.1f){
					if (furnitureSelected.transform.position.z-furniturePositionGoto.z>-0.1f){
						if (furnitureSelected.transform.position.z-furniturePositionGoto.z<0.1f){
							furnitureSelected.transform.position = furniturePositionGoto;
							furniturePositionGoto.x = 0;
						}
					}
				}
			}
		}

		// Selection, dragging and wall snapping happen only while the button is down and the
		// pointer ray hits a collider.
		if (!mapWasDragged && Physics.Raycast (ray, out hit) && Input.GetMouseButton(0)) {
			// Tapping the bench the player is sitting on is not treated as furniture input.
			if (hit.collider.gameObject==benchToSitOnObject && playerSitDown>0) return false;
			// Selection happens only when nothing is already moving. Id and type are found by
			// reference in row 0; if the object is not listed, they keep their previous values.
			if (hit.collider.gameObject.name.Contains("Furniture")  && !movingFurniture) {
				furnitureSelected = hit.collider.gameObject;
				interactedWithFurniture = true;
				Debug.Log ("VT: Furniture selected = " + furnitureSelected.name);
				furniturePositionGoto = furnitureSelected.transform.position;
				oldFurniturePos = furnitureSelected.transform.position;
				int room = 0;
				for  (int j = 0; j < totalRoomObjects[room]; j++){
					if (roomObjects[room,j] == furnitureSelected)
					{
						furnitureSelectedID = roomObjectsId[room,j];
						furnitureSelectedType = roomObjectsType[room,j];
						break;
					}
				}
					// A two-finger touch or navigation selects without starting a move.
					if (Input.touchCount == 2 || navigating == true){
						temp = 0;
					}
					else {
						movingFurniture = true;
					}
					// A glow left over from a different furniture type is discarded, and its timer
					// is reset.
					if (furnitureSelectedGlow!=null){
						if (furnitureSelectedType!=furnitureSelectedGlowType){
							Destroy (furnitureSelectedGlow);
							furnitureGlowTime = 0;
						}
					}
			}
			// Movement needs the pointer ray to meet playerPlane. holdFurnitureTime records when
			// the hold began, and holding switches on 0.25 seconds later.
			if (movingFurniture) {
				bool b = false;
				if (furnitureSelected==null) return false;
				if (playerPlane.Raycast (ray, out hitdist) && Input.GetMouseButton(0)) {
				if (holdFurnitureTime == 0) holdFurnitureTime = Time.time;
					fp = ray.GetPoint(hitdist);
					fp.y = furnitureSelected.transform.position.y;

					if (Time.time > holdFurnitureTime + 0.25f){
						holdingFurniture = true;
						initDecorate(true);
						interactedWithFurniture = true;
						if (furnitureSelectedGlow!=null){
							// An existing glow is replaced only when both its id and its type
							// differ from the new selection.
							if (furnitureSelectedGlowID!=furnitureSelectedID && furnitureSelectedGlowType!=furnitureSelectedType){
								Destroy (furnitureSelectedGlow);

								// Only ids 3, 12 and 16 get a glow. It is a clone with an empty
								// name and a disabled collider, so pointer raycasts do not pick
								// it.
								if (furnitureSelectedID==3 || furnitureSelectedID==12 || furnitureSelectedID==16){
										furnitureSelectedGlow = (GameObject)Instantiate(furnitureSelected);
										Debug.Log ("VT: Glow init on " + furnitureSelectedGlow.name);
										furnitureSelectedGlow.name = string.Empty;
									furnitureSelectedGlow.GetComponent<Collider>().enabled = false;
									furnitureSelectedGlowID = furnitureSelectedID;
									furnitureSelectedGlowType = furnitureSelectedType;
								}
							}								
						} else{
							if (furnitureSelectedID==3 || furnitureSelectedID==12 || furnitureSelectedID==16){
									furnitureSelectedGlow = (GameObject)Instantiate(furnitureSelected);
									furnitureSelectedGlow.name = string.Empty;
								furnitureSelectedGlow.GetComponent<Collider>().enabled = false;
								furnitureSelectedGlowID = furnitureSelectedID;
								furnitureSelectedGlowType = furnitureSelectedType;
								Debug.Log ("VT: Glow init 2 on " + furnitureSelectedGlow.name);
							}
						}
						
						// Each child material becomes Transparent/VertexLit, green at alpha 0.75
						// with the whiteLine texture, and the glow is kept alive for 5 seconds.
						if (furnitureSelectedGlow!=null){
							furnitureGlowTime = Time.time + 5;
							MeshRenderer[] boxes = furnitureSelectedGlow.GetComponentsInChildren<MeshRenderer>();
							for (int i = 0; i < boxes.Length; ++i) {
								for (int j = 0; j < boxes[i].materials.Length; ++j) {
									boxes[i].materials[j].shader = Shader.Find("Transparent/VertexLit");
									boxes[i].materials[j].color = new Color(0.0f,1.0f,0.0f,0.75f);
									boxes[i].materials[j].SetColor("_SpecColor",new Color(0.0f,1.0f,0.0f));
									boxes[i].materials[j].SetColor("_Emission",new Color(0.0f,1.0f,0.0f));
									boxes[i].materials[j].SetTexture("_MainTex",hudcontrol.whiteLine);
								}
							}
						}
						
						
						
					}
					// While held, the glow timer is refreshed on every call and the slot search
					// distance is reset to its 1000 marker.
					if (holdingFurniture) {
						movingtoblockerDist = 1000;
						furnitureObjectIsOnGround = false;
						furnitureGlowTime = Time.time + 5;
						interactedWithFurniture = true;
						
						// Wall-mounted pieces are id 12, names containing "Wall" or "Furniture21",
						// or exactly "Furniture8". Their height is the hit point's y clamped to
						// 3..8, so a hit at 9.2 mounts at 8.
						if (furnitureSelectedID==12 || furnitureSelected.name.Contains("Wall") || furnitureSelected.name=="Furniture8" || furnitureSelected.name.Contains("Furniture21")){
							Quaternion rot = furnitureSelected.transform.rotation;
							Vector3 eulerRot = furnitureSelected.transform.rotation.eulerAngles;

							eulerRot.x = 0;
							// hit still holds the press raycast from above, so the target is the
							// point first touched.
							fp = hit.point;

							float getFurnHeight = hit.point.y;
							if (getFurnHeight>8) getFurnHeight = 8;
							if (getFurnHeight<3) getFurnHeight = 3;
							
							// The bounds are copied first, then the object is moved far away so
							// the next raycast passes through it to the wall behind.
							furnitureCollisionCheckObject = furnitureSelected.GetComponent<Collider>().bounds;
							furnitureSelected.transform.position = new Vector3(1000,0,0);
							Physics.Raycast (ray, out hit);
							if (hit.collider!=null) Debug.Log ("VT: Hit = " + hit.collider.gameObject.name);
							// Only this second raycast's result is used; the one above only feeds
							// the log.
							if (Physics.Raycast (ray, out hit)){
								// Left wall: x sits one wall width to the right of the wall's
								// center, and z is stepped by 0.25 from the bottom start to the
								// top limit minus half the item's depth. Example: start 12, top
								// 20, half depth 1 tests z 12, 12.25 and so on up to 18.75. Each
								// probe is rejected if it meets any obstruction or any other room
								// object not tagged as this wall, and the free probe nearest the
								// target becomes furniturePositionGoto.
								if (hit.collider.gameObject.tag=="Left Wall" + (roomNumber+1)){
									movingtoblockerX = hit.collider.bounds.center.x+hit.collider.bounds.size.x;
									float halfFurnSize = furnitureSelected.GetComponent<Collider>().bounds.size.z/2;
									float start = roomBottomLimitZ+halfFurnSize;
									if (roomNumber==1) start = roomStartPosZ+1+halfFurnSize;
									for (movingtoblockerZ=start;movingtoblockerZ<roomTopLimitZ-halfFurnSize;movingtoblockerZ+=0.25f){

									newfp.x = movingtoblockerX;
									newfp.z = movingtoblockerZ;
									newfp.y = getFurnHeight;
									furnitureCollisionCheckObject.center = newfp;
									b = false;
									if (roomObstructions!=null){
										for (int i=0;i<roomObstructions.Length;i++){
											if (roomObstructions[i].GetComponent<Collider>().bounds.Intersects(furnitureCollisionCheckObject)){
												b = true;
											}
										}
									}
									
									int room = 0;
									for (int i = 0; i < totalRoomObjects[room]; i++){
										if (roomObjects[room,i]==null) continue;
										if (roomObjects[room,i]==furnitureSelected) continue;
										if (roomObjects[room,i].GetComponent<Collider>().gameObject.tag=="Left Wall" + (roomNumber+1)) continue;
										if (roomObjects[room,i].GetComponent<Collider>().bounds.Intersects(furnitureCollisionCheckObject)){
											b = true;
										}
									}
									
									if (!b){
										if (Vector3.Distance(newfp,fp)<movingtoblockerDist){
											movingtoblockerDist = Vector3.Distance(newfp,fp);
											closestX = movingtoblockerX;
											closestZ = movingtoblockerZ;
											// Here the 90-degree facing is set only when a free
											// slot is found; the other two walls set their angle
											// before scanning.
											eulerRot.y = 90;
											furniturePositionGoto.x = closestX;
											furniturePositionGoto.y = newfp.y;
											furniturePositionGoto.z = closestZ;
										}
									}
								}
								} else
								if (hit.collider.gameObject.tag=="Right Wall" + (roomNumber+1)){
									// Right wall mirrors the left: x is one wall width left of its
									// center, facing 270, with a different start for room index 2.
									eulerRot.y = 270;
									movingtoblockerX = hit.collider.bounds.center.x-hit.collider.bounds.size.x;
									float halfFurnSize = furnitureSelected.GetComponent<Collider>().bounds.size.z/2;
									float start = roomBottomLimitZ+halfFurnSize;
									if (roomNumber==2) start = roomStartPosZ+1+halfFurnSize;
									for (movingtoblockerZ=start;movingtoblockerZ<roomTopLimitZ-halfFurnSize;movingtoblockerZ+=0.25f){
										newfp.x = movingtoblockerX;
										newfp.z = movingtoblockerZ;
										newfp.y = getFurnHeight;
										furnitureCollisionCheckObject.center = newfp;
										b = false;
										if (roomObstructions!=null){
											for (int i=0;i<roomObstructions.Length;i++){
												if (roomObstructions[i].GetComponent<Collider>().bounds.Intersects(furnitureCollisionCheckObject)){
													b = true;
												}
											}
										}
										
										int room = 0;
										for (int i = 0; i < totalRoomObjects[room]; i++){
											if (roomObjects[room,i]==null) continue;
											if (roomObjects[room,i]==furnitureSelected) continue;
											if (roomObjects[room,i].GetComponent<Collider>().gameObject.tag=="Right Wall" + (roomNumber+1)) continue;
											if (roomObjects[room,i].GetComponent<Collider>().bounds.Intersects(furnitureCollisionCheckObject)){
												b = true;
											}
										}
										if (!b){
											if (Vector3.Distance(newfp,fp)<movingtoblockerDist){
												movingtoblockerDist = Vector3.Distance(newfp,fp);
												closestX = movingtoblockerX;
												closestZ = movingtoblockerZ;
												furniturePositionGoto.x = closestX;
												furniturePositionGoto.y = furnitureCollisionCheckObject.center.y;
												furniturePositionGoto.z = closestZ;
											}
										}
									}

								} else
								if (hit.collider.gameObject.tag=="Facing Wall" + (roomNumber+1)){
									// Facing wall scans x instead, from the left to the right
									// limit with half the item's width as margin, and z sits one
									// wall depth in front; facing 180.
									eulerRot.y = 180;
									movingtoblockerZ = hit.collider.bounds.center.z-hit.collider.bounds.size.z;
									float halfFurnSize = furnitureSelected.GetComponent<Collider>().bounds.size.x/2;
									float start = roomLeftLimitX+halfFurnSize;
									for (movingtoblockerX=start;movingtoblockerX<roomRightLimitX-halfFurnSize;movingtoblockerX+=0.25f){
										newfp.x = movingtoblockerX;
										newfp.z = movingtoblockerZ;
										newfp.y = getFurnHeight;
										b = false;
										furnitureCollisionCheckObject.center = newfp;
										if (roomObstructions!=null){
										for (int i=0;i<roomObstructions.Length;i++){
											if (roomObstructions[i].GetComponent<Collider>().bounds.Intersects(furnitureCollisionCheckObject)){
												b = true;
											}
										}
										}
										
										int room = 0;
										for (int i = 0; i < totalRoomObjects[room]; i++){
											if (roomObjects[room,i]==null) continue;
											if (roomObjects[room,i]==furnitureSelected) continue;
											if (roomObjects[room,i].GetComponent<Collider>().gameObject.tag=="Facing Wall" + (roomNumber+1)) continue;
											if (roomObjects[room,i].GetComponent<Collider>().bounds.Intersects(furnitureCollisionCheckObject)){
												b = true;
											}
										}
										if (!b){
											if (Vector3.Distance(newfp,fp)<movingtoblockerDist){
												movingtoblockerDist = Vector3.Distance(newfp,fp);
												closestX = movingtoblockerX;
												closestZ = movingtoblockerZ;
												furniturePositionGoto.x = closestX;
												furniturePositionGoto.y = furnitureCollisionCheckObject.center.y;
												furniturePositionGoto.z = closestZ;
											}
										}
									}
								}
								
							}	

							// Wall-named items turn a further 180 degrees, so a facing-wall piece
							// ends at 360, and Furniture21 items turn back 90.
							if (furnitureSelected.name.Contains("Wall")){
								eulerRot.y+=180;
							}
							if (furnitureSelected.name.Contains("Furniture21")){
								eulerRot.y-=90;
							}
							rot.eulerAngles = eulerRot;
							furnitureSelected.transform.rotation = rot;


							// Still 1000 means no wall slot was accepted, so the item follows the
							// plane point instead of the chosen slot.
							if (movingtoblockerDist==1000){
								positionFurnitureObject(ray.GetPoint(hitdist),false, false);
							} else{
								furnitureSelected.transform.position = furniturePositionGoto;
							}



						} else {
							// Other furniture follows the plane point at its own current height.
							positionFurnitureObject(fp,false, false);
						}
					}
				}
			}
		}

		// A quick tap on id 3 asks for a 90-degree turn: the button was released while moving but
		// before holding started, and the glow is still live. The turn is tried on the real
		// transform and checked against row-0 objects at other positions, which skips the item
		// itself. A collision cancels the turn; otherwise the old rotation is restored and
		// rotatingFurniture stays true, so the rotation block above applies the turn on a later
		// call.
		if (!mapWasDragged && furnitureSelectedID==3 && Input.GetMouseButtonUp(0) && rotatingFurniture==false && holdingFurniture==false && movingFurniture==true && furnitureGlowTime>Time.time){
			oldFurnitureRot = furnitureSelected.transform.rotation;
			newFurnitureRot = furnitureSelected.transform.rotation;
			rotatingFurnitureRotationGoto = furnitureSelected.transform.rotation.eulerAngles;
			rotatingFurnitureRotationGoto.y+=90;
			newFurnitureRot.eulerAngles = rotatingFurnitureRotationGoto;
			rotatingFurniture = true;
			Debug.Log ("VT: fgt set 1");
			furnitureGlowTime = Time.time + 5;
			interactedWithFurniture = true;
			furnitureSelected.transform.rotation = newFurnitureRot;
			int room = 0;
			for (int k = 0;k<totalRoomObjects[room];k++){

				if (roomObjects[room,k]!=null){
					if (roomObjects[room,k].transform.position!=furnitureSelected.transform.position){
						furnitureCollisionCheckObject = furnitureSelected.GetComponent<Collider>().bounds;
						if (roomObjects[room,k].GetComponent<Collider>().bounds.Intersects(furnitureCollisionCheckObject)){
							furnitureSelected.transform.rotation = oldFurnitureRot;
							rotatingFurniture = false;
							break;
						}
					}
				}
			}
			if (rotatingFurniture){
				furnitureSelected.transform.rotation = oldFurnitureRot;
			}
		}

		// On release, the placement sound plays and a grounded, non-rotating item is finalised. A
		// held item also refreshes room paths and ends decorating. All drag flags are then
		// cleared, and the room is saved only on the call where the button actually went up.
		if (Input.GetMouseButton(0)==false){
			if (movingFurniture==true && mapWasDragged==false){
				sfx.playSoundFX(SoundFXController.fx.SFX_PLACE_FURNITURE);
				if (furnitureObjectIsOnGround && rotatingFurniture==false){
				positionFurnitureObject(furnitureSelected.transform.position, true, false);
				}

			}
			if (holdingFurniture){
				updateRoomPaths();
				interactedWithFurniture = true;
				endDecorate();
			}


			movingFurniture = false;
			holdingFurniture = false;
			holdFurnitureTime = 0;
			if (Input.GetMouseButtonUp(0)) saveRoomObjects("PlayerRoom");
		}
		if (furnitureSelected!=null && furnitureSelectedGlow!=null){
			// Precedence makes this (id 3 with a live glow) or id 12 or id 16. Those glows follow
			// the selection; any other glow is removed.
			if ((furnitureGlowTime>Time.time && furnitureSelectedID==3) || furnitureSelectedID==12 || furnitureSelectedID==16) {
				furnitureSelectedGlow.transform.position = furnitureSelected.transform.position;
				furnitureSelectedGlow.transform.rotation = furnitureSelected.transform.rotation;
			} else {
				Destroy (furnitureSelectedGlow);
			}
		}
		
		// The glow is removed once its 5-second window has passed.
		if (furnitureSelectedGlow!=null && furnitureGlowTime<Time.time){
			Destroy(furnitureSelectedGlow);
		}
		
		// Alpha pulses as 0.75 + sin(glowVal degrees) * 0.25, within 0.5 to 1.0; glowVal 90 gives
		// 1.0. Stepping 5 per call completes a cycle every 72 calls.
		if (furnitureSelectedGlow!=null && furnitureGlowTime > Time.time){
			MeshRenderer[] boxes = furnitureSelectedGlow.GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < boxes.Length; ++i) {
				for (int j = 0; j < boxes[i].materials.Length; ++j) {
					boxes[i].materials[j].color = new Color( 0.0f, 1.0f, 0.0f, 0.75f + Mathf.Sin(glowVal*Mathf.PI/180)*0.25f);
				}
			}
			glowVal+=5;
		}
		return interactedWithFurniture;
	}
	/// <summary>
	/// Clears every drag and rotate flag, the selection and the glow timer, destroying any glow.
	/// </summary>
	void endDecorateMode(){
		if (furnitureSelectedGlow!=null){
			Destroy(furnitureSelectedGlow);
		}
		movingFurniture = false;
		holdingFurniture = false;
		rotatingFurniture = false;
		furnitureSelected = null;
		furnitureGlowTime = 0;
	}
	/// <summary>
	/// Finds the selected object in row 0 by exact position equality, then adds its id, type and
	/// color to the inventory. With remove false it stops there, having only cleared the drag
	/// flags.
	/// </summary>
	void putFurnitureSelectedBackIntoInventory(bool remove){
		int room = 0;
		dragAndDropFurniture=false;
		navigating=false;
		holdingFurniture=false;
		movingFurniture=false;

		int i = 0;
		for (; i < totalRoomObjects[room]; i++){
			if (roomObjects[room,i]==null) continue;
			Vector3 np1 = roomObjects[room,i].transform.position;
			Vector3 np2 = furnitureSelected.transform.position;
			if (np1==np2){
				break;
			}
		}

		hudcontrol.addObjectToInventory((HUDControl.UIObjectID)furnitureSelectedID,roomObjectsType[room,i],false,
		                               roomObjectsColor[room,i]);

		if (!remove) return;
		Destroy (roomObjects[room,i]);
		// Entries after the removed one shift down by one, reading slot j+1 up to the old count.
		// Example: count 4 and i=1 moves slots 2, 3 and 4 into 1, 2 and 3, and the count becomes
		// 3.
		for (int j = i; j < totalRoomObjects[room]; j++){
			roomObjects[room,j] = roomObjects[room,j+1];
			roomObjectsId[room,j] = roomObjectsId[room,j+1];
			roomObjectsType[room,j] = roomObjectsType[room,j+1];
			roomObjectsColor[room,j] = roomObjectsColor[room,j+1];
		}
		totalRoomObjects[room]-=1;
		saveRoomObjects("PlayerRoom");
		resetMouse();
	}
	/// <summary>
	/// Sets roomNumber from the digit in the hit collider's tag, and leaves it unchanged when
	/// nothing is hit. Later checks win, so a tag containing both "1" and "4" gives 3.
	/// </summary>
	void getRoomNumber(){
		Ray ray = maincamera.ScreenPointToRay(Input.mousePosition);
		
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit)) {
			if (hit.collider.gameObject.tag.Contains("1")){
				roomNumber = 0;
			}
			if (hit.collider.gameObject.tag.Contains("2")){
				
				roomNumber = 1;
			}
			if (hit.collider.gameObject.tag.Contains("3")){
				roomNumber = 2;
			}
			if (hit.collider.gameObject.tag.Contains("4")){
				roomNumber = 3;
			}
		}
		
	}
	/// <summary>
	/// x is tested before z, so a player at x 200, z 230 gets 1 rather than 3; positions matching
	/// no threshold give 0.
	/// </summary>
	int getPlayerRoomNumber(){
		if (player.transform.position.x>193) return 1;
		if (player.transform.position.x<172) return 2;
		if (player.transform.position.z>221) return 3;
		return 0;
	}
}
