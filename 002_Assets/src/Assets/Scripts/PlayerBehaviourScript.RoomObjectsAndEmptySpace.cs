/*
 * Rebuilds a room's saved objects, stores and restores a four-slot interior layout, switches
 * interior lighting by time of day, and searches for free spots near the player or a given point.
 * restoreRoomObjects reads a comma-separated string from PreviewLabs.PlayerPrefs, builds each
 * object through townFeatureUI or hudcontrol, and fills the roomObjects, roomObjectsId,
 * roomObjectsType and roomObjectsColor tables counted by totalRoomObjects. Some of its position
 * adjustments read townFeatureUI.interiorRoomLayout, which restoreRoomLayout sets, so they follow
 * whichever layout is current at the time. The search methods walk the gridFind offset pairs
 * outward from a rounded start point and accept the first candidate that passes pfc walkability
 * and their other checks.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {

	/// <summary>
	/// Parses the string saved under roomName into seven-field records (id, type, color, x, y, z,
	/// facing) and instantiates one object per recognised id. found is never changed from 0, so
	/// every object goes into row 0 of the tables, and all of them are left inactive at the end.
	/// </summary>
	void restoreRoomObjects(string roomName){
		int i,j,k;
		int start, order=0;
		int temp=0;
		int found=0;
		int length;
		int order1,order2;
		float tempPosX=0,tempPosY=0,tempPosZ=0;
		int tempFacing=0;
		int tempColor=0;
		// A missing key gives null, which clears slot [0,0] and returns; the counters and
		// wallpaper/flooring defaults below are reset first either way.
		roomObjectsSave = PreviewLabs.PlayerPrefs.GetString(roomName);
		totalRoomObjects[0]=0;
		totalRoomObjects[1]=0;
		totalRoomObjects[2]=0;
		totalRoomObjects[3]=0;
		// Resets five wallpaper and flooring slots to 21 and 10 with color 0 each time, before any
		// parsing.
		for(i=0;i<5;i++){
			roomWallPaper[i] = 21;
			roomFlooring[i] = 10;
			roomWallPaperColor[i] = 0;
			roomFlooringColor[i] = 0;
		}
		if(roomObjectsSave==null){
			roomObjects[0,0]=null;
			return;
		}
		Debug.Log("VT: restored RoomObjects = "+roomObjectsSave);
		found=0;
		order=0;
		start=0;
		length=0;
		order1=0;
		order2=0;
		Debug.Log("VT: Restoring = "+found+" "+roomObjectsSave.Length);
		// Each comma closes one field, and order selects which variable receives it. For example,
		// "3,144,0,180.5,0,205,270," gives id 3, type 144, color 0, position (180.5, 0, 205) and
		// facing 270. Text after the last comma is never parsed.
		for(i=0;i<roomObjectsSave.Length;i++){
			if(roomObjectsSave.Substring(i,1)==","){
				if(order==0){
					// On a parse failure TryParse writes 0, so an empty or bad field reads as 0
					// rather than keeping the previous record's value.
					int.TryParse(roomObjectsSave.Substring(start,length),out temp);
					order1=temp;
				}
				if(order==1){
					int.TryParse(roomObjectsSave.Substring(start,length),out temp);
					order2=temp;
				}
				if(order==2){
					int.TryParse(roomObjectsSave.Substring(start,length),out temp);
					tempColor=temp;
				}
				if(order==3){
					// The coordinates are read with the invariant culture so that '.' is always
					// the decimal separator; the integer fields use the current culture.
					float.TryParse(roomObjectsSave.Substring(start,length),System.Globalization.NumberStyles.Float,System.Globalization.CultureInfo.InvariantCulture,out tempPosX);
				}
				if(order==4){
					float.TryParse(roomObjectsSave.Substring(start,length),System.Globalization.NumberStyles.Float,System.Globalization.CultureInfo.InvariantCulture,out tempPosY);
				}
				if(order==5){
					float.TryParse(roomObjectsSave.Substring(start,length),System.Globalization.NumberStyles.Float,System.Globalization.CultureInfo.InvariantCulture,out tempPosZ);
				}
				if(order==6){
					int.TryParse(roomObjectsSave.Substring(start,length),out temp);
					tempFacing=temp;
				}
				// Set to -1 because the length++ at the bottom of this same iteration brings it
				// back to 0 for the character after the comma.
				length=-1;
				start=i+1;
				order++;
				// The seventh comma completes a record. The color is written into the next free
				// slot before the id is checked, so an unrecognised id leaves only a color there,
				// which the next record overwrites.
				if(order==7){
					Debug.Log("VT: id = "+order1);
					roomObjectsColor[found,totalRoomObjects[found]]= tempColor;
					// Id 3 records are furniture from getNewFurnitureObject, turned about Y by the
					// saved facing.
					if(order1==3){
						roomObjectsId[found,totalRoomObjects[found]]=order1;
						roomObjectsType[found,totalRoomObjects[found]]=order2;
						roomObjects[found,totalRoomObjects[found]] = townFeatureUI.getNewFurnitureObject(order2,roomObjectsColor[found,totalRoomObjects[found]]);
						Debug.Log("VT: RoomObject z = "+tempPosZ);
						Vector3 tempPos= new Vector3(tempPosX,tempPosY,tempPosZ);
						roomObjects[found,totalRoomObjects[found]].transform.position = tempPos;
						Quaternion tempRot = roomObjects[found,totalRoomObjects[found]].transform.rotation;
						Vector3 tempEuler = new Vector3(0,tempFacing,0);
						tempRot.eulerAngles = tempEuler;
						roomObjects[found,totalRoomObjects[found]].transform.rotation = tempRot;
						
						// For types 144 and 150 in PlayerRoom, the saved position is pushed past
						// fixed coordinates that depend on the layout and facing. Example: with
						// layout [2,0,0,0], facing 270 and a position of (180, y, 205), z < 211
						// and x > 177, so x becomes 175.8.
						if(order2==144||order2==150){
							if(roomName=="PlayerRoom"){
								if(townFeatureUI.interiorRoomLayout[1]==0 && 
								   townFeatureUI.interiorRoomLayout[2]==0 &&
								   townFeatureUI.interiorRoomLayout[3]==0){
									if(townFeatureUI.interiorRoomLayout[0]==2 && tempPos.z<211){
										if(tempFacing==270 && tempPos.x>177.0f){
											tempPos.x = 175.8f;
										}
										if(tempFacing==0 && tempPos.z<211){
											tempPos.z = 213.75f;
										}
										if(tempFacing==90 && tempPos.x<188){
											tempPos.x = 189.1f;
										}
									}
									if(townFeatureUI.interiorRoomLayout[0]==3 && tempPos.z<218){
										if(tempFacing==270 && tempPos.x>173){
											tempPos.x = 172.5f;
										}
										if(tempFacing==0 && tempPos.z<215.0f){
											tempPos.z = 220.6f;
										}
										if(tempFacing==90 && tempPos.x<191){
											tempPos.x = 192.5f;
										}
									}
								}
								// The checks for layout slots 1 to 3 run whatever slot 0 holds,
								// and each check sees the position as already changed by the
								// checks before it.
								if(townFeatureUI.interiorRoomLayout[1]==2 &&tempPos.x>195){
									if(tempFacing==0 && tempPos.z<217){
										tempPos.z=217.7f;
									}
									if(tempFacing==90 && tempPos.x<205){
										tempPos.x = 207;
									}
								}
								if(townFeatureUI.interiorRoomLayout[1]==3 &&tempPos.x>194){
									if(tempFacing==0 && tempPos.z<219){
										tempPos.z=221.2f;
									}
									if(tempFacing==90 && tempPos.x<210){
										tempPos.x = 213.7f;
									}
								}
								if(townFeatureUI.interiorRoomLayout[2]==2 &&tempPos.x<171.5f){
									if(tempFacing==0 && tempPos.z<217){
										tempPos.z=217.7f;
									}
									if(tempFacing==270 && tempPos.x>160){
										tempPos.x = 158;
									}
								}
								if(townFeatureUI.interiorRoomLayout[2]==3 &&tempPos.x<171.5f){
									if(tempFacing==0 && tempPos.z<219){
										tempPos.z=221.2f;
									}
									if(tempFacing==270 && tempPos.x>155){
										tempPos.x = 151.2f;
                                    }
								}
								if(townFeatureUI.interiorRoomLayout[3]==2 &&tempPos.z>222){
									if(tempFacing==0 && tempPos.z<234){
										tempPos.z=235.9f;
									}
									if(tempFacing==270 && tempPos.x>176.5f){
										tempPos.x = 175.8f;
									}
									if(tempFacing==90 && tempPos.x<188){
										tempPos.x = 189.0f;
									}
								}
								if(townFeatureUI.interiorRoomLayout[3]==3 &&tempPos.z>222){
									if(tempFacing==0 && tempPos.z<240){
										tempPos.z=242.5f;
									}
									if(tempFacing==270 && tempPos.x>174.5f){
										tempPos.x = 172.4f;
									}
									if(tempFacing==90 && tempPos.x<190){
										tempPos.x = 192.5f;
									}
                                }
								roomObjects[found,totalRoomObjects[found]].transform.position = tempPos;
							}
						}
						// Type 21 uses the same thresholds as types 144/150, but each facing is 90
						// degrees higher: 0 here matches 270 there, 90 matches 0, and 180 matches
						// 90.
						if(order2==21&&roomName=="PlayerRoom"){
							if(townFeatureUI.interiorRoomLayout[1]==0 && 
							   townFeatureUI.interiorRoomLayout[2]==0 &&
							   townFeatureUI.interiorRoomLayout[3]==0){
								if(townFeatureUI.interiorRoomLayout[0]==2 && tempPos.z<211){
									if(tempFacing==0 && tempPos.x>177){
										tempPos.x = 175.8f;
									}
									if(tempFacing==90 && tempPos.z<211){
										tempPos.z = 213.75f;
									}
									if(tempFacing==180 && tempPos.x<188){
										tempPos.x = 189.1f;
									}
								}
								if(townFeatureUI.interiorRoomLayout[0]==3 && tempPos.z<218){
									if(tempFacing==0 && tempPos.x>173){
										tempPos.x = 172.5f;
									}
									if(tempFacing==90 && tempPos.z<215.0f){
										tempPos.z = 220.6f;
									}
									if(tempFacing==180 && tempPos.x<191){
										tempPos.x = 192.5f;
									}
								}
							}
							
							if(townFeatureUI.interiorRoomLayout[1]==2 &&tempPos.x>195){
								if(tempFacing==90 && tempPos.z<217){
									tempPos.z=217.7f;
								}
								if(tempFacing==180 && tempPos.x<205){
									tempPos.x = 207;
								}
							}
							if(townFeatureUI.interiorRoomLayout[1]==3 &&tempPos.x>194){
								if(tempFacing==90 && tempPos.z<219){
									tempPos.z=221.2f;
								}
								if(tempFacing==180 && tempPos.x<210){
									tempPos.x = 213.7f;
								}
							}
							if(townFeatureUI.interiorRoomLayout[2]==2 &&tempPos.x<171.5f){
								if(tempFacing==90 && tempPos.z<217){
									tempPos.z=217.7f;
								}
								if(tempFacing==0 && tempPos.x>160){
									tempPos.x = 158;
								}
							}
							if(townFeatureUI.interiorRoomLayout[2]==3 &&tempPos.x<171.5f){
								if(tempFacing==90 && tempPos.z<219){
									tempPos.z=221.2f;
								}
								if(tempFacing==0 && tempPos.x>155){
									tempPos.x = 151.2f;
								}
							}
							if(townFeatureUI.interiorRoomLayout[3]==2 &&tempPos.z>222){
								if(tempFacing==90 && tempPos.z<234){
									tempPos.z=235.9f;
								}
								if(tempFacing==0 && tempPos.x>176.5f){
									tempPos.x = 175.8f;
								}
								if(tempFacing==180 && tempPos.x<188){
									tempPos.x = 189.0f;
								}
							}
							if(townFeatureUI.interiorRoomLayout[3]==3 &&tempPos.z>222){
								if(tempFacing==90 && tempPos.z<240){
									tempPos.z=242.5f;
								}
								if(tempFacing==0 && tempPos.x>174.5f){
									tempPos.x = 172.4f;
								}
								if(tempFacing==180 && tempPos.x<190){
									tempPos.x = 192.5f;
								}
							}
							roomObjects[found,totalRoomObjects[found]].transform.position = tempPos;
						}
						// The count rises only inside a recognised id branch, which is what makes
						// the slot hold the new object.
						totalRoomObjects[found]++;
					}
					// Id 16 objects come from getNewMiscObject and ignore the saved facing. Their
					// yaw is 180, or 0 when the type is 31 or more.
					if(order1==16){
						roomObjectsId[found,totalRoomObjects[found]]=order1;
						roomObjectsType[found,totalRoomObjects[found]]=order2;
						roomObjects[found,totalRoomObjects[found]] = townFeatureUI.getNewMiscObject(order2,roomObjectsColor[found,totalRoomObjects[found]]) as GameObject;
						Vector3 tempPos= new Vector3(tempPosX,tempPosY,tempPosZ);
						roomObjects[found,totalRoomObjects[found]].transform.position = tempPos;
						Quaternion tempRot = roomObjects[found,totalRoomObjects[found]].transform.rotation;
						Vector3 tempEuler = new Vector3(0,180,0);
						if(order2>=31){
							tempEuler.y=0;
						}
						tempRot.eulerAngles = tempEuler;
						roomObjects[found,totalRoomObjects[found]].transform.rotation = tempRot;
						totalRoomObjects[found]++;
					}
					// Ids 8 and 1 share one template, textured by getToolTexture(id, type), and
					// get no rotation.
					if(order1==8){
						roomObjectsId[found,totalRoomObjects[found]]=order1;
                        roomObjectsType[found,totalRoomObjects[found]]=order2;
						roomObjects[found,totalRoomObjects[found]] = Object.Instantiate(droppedObjectNoBillboard) as GameObject; 
						roomObjects[found,totalRoomObjects[found]].GetComponent<Renderer>().material.SetTexture("_MainTex", hudcontrol.getToolTexture(order1,order2));
						// This needs at least two MeshRenderers in the clone's hierarchy. The
						// second one found is hidden.
						roomObjects[found,totalRoomObjects[found]].GetComponentsInChildren<MeshRenderer>()[1].enabled = false;
						Vector3 tempPos= new Vector3(tempPosX,tempPosY,tempPosZ);
						roomObjects[found,totalRoomObjects[found]].transform.position=tempPos;
						totalRoomObjects[found]++;
					}
					if(order1==1){
						roomObjectsId[found,totalRoomObjects[found]]=order1;
						roomObjectsType[found,totalRoomObjects[found]]=order2;
						roomObjects[found,totalRoomObjects[found]] = Object.Instantiate(droppedObjectNoBillboard) as GameObject; 
						roomObjects[found,totalRoomObjects[found]].GetComponent<Renderer>().material.SetTexture("_MainTex", hudcontrol.getToolTexture(order1,order2));
						roomObjects[found,totalRoomObjects[found]].GetComponentsInChildren<MeshRenderer>()[1].enabled = false;
						Vector3 tempPos= new Vector3(tempPosX,tempPosY,tempPosZ);
						roomObjects[found,totalRoomObjects[found]].transform.position=tempPos;
						totalRoomObjects[found]++;
					}
					// Id 2 uses the plant template and leaves all of its renderers enabled.
					if(order1==2){
						roomObjectsId[found,totalRoomObjects[found]]=order1;
						roomObjectsType[found,totalRoomObjects[found]]=order2;
						roomObjects[found,totalRoomObjects[found]] = Object.Instantiate(droppedPlantObject) as GameObject; 
						roomObjects[found,totalRoomObjects[found]].GetComponent<Renderer>().material.SetTexture("_MainTex", hudcontrol.getToolTexture(order1,order2));
						Vector3 tempPos= new Vector3(tempPosX,tempPosY,tempPosZ);
						roomObjects[found,totalRoomObjects[found]].transform.position=tempPos;
						totalRoomObjects[found]++;
					}
					// Id 12 objects come from getNewPaintingObject and take the saved facing as
					// their yaw.
					if(order1==12){
						roomObjectsId[found,totalRoomObjects[found]]=order1;
						roomObjectsType[found,totalRoomObjects[found]]=order2;
						roomObjects[found,totalRoomObjects[found]] = townFeatureUI.getNewPaintingObject(order2,roomObjectsColor[found,totalRoomObjects[found]]) as GameObject;
						Vector3 tempPos= new Vector3(tempPosX,tempPosY,tempPosZ);
						roomObjects[found,totalRoomObjects[found]].transform.position = tempPos;
						Quaternion tempRot = roomObjects[found,totalRoomObjects[found]].transform.rotation;
						Vector3 tempEuler = new Vector3(0,tempFacing,0);						
						// A painting saved below y = 3 is tilted 30 degrees about X, and the
						// layout adjustments below are skipped for it.
						if(tempPosY<3){
							tempEuler.x = -30;
						}
						else if(roomName=="PlayerRoom"){
							if(townFeatureUI.interiorRoomLayout[1]==0 && 
							   townFeatureUI.interiorRoomLayout[2]==0 &&
							   townFeatureUI.interiorRoomLayout[3]==0){
								if(townFeatureUI.interiorRoomLayout[0]==2 && tempPos.z<211){
									if(tempFacing==90 && tempPos.x>177){
										tempPos.x = 175.8f;
									}
									if(tempFacing==180 && tempPos.z<211){
										tempPos.z = 213.75f;
									}
									if(tempFacing==270 && tempPos.x<188){
										tempPos.x = 189.1f;
									}
								}
								if(townFeatureUI.interiorRoomLayout[0]==3 && tempPos.z<218){
									if(tempFacing==90 && tempPos.x>173){
										tempPos.x = 172.5f;
									}
									if(tempFacing==180 && tempPos.z<215.0f){
										tempPos.z = 220.6f;
									}
									if(tempFacing==270 && tempPos.x<191){
										tempPos.x = 192.5f;
									}
								}
							}
							
							if(townFeatureUI.interiorRoomLayout[1]==2 && tempPos.x>195){
								if(tempFacing==180 && tempPos.z<217){
									tempPos.z=217.7f;
								}
								if(tempFacing==270 && tempPos.x<205){
									tempPos.x = 207;
								}
							}
							if(townFeatureUI.interiorRoomLayout[1]==3 && tempPos.x>194){
								if(tempFacing==180 && tempPos.z<219){
									tempPos.z=221.2f;
								}
								if(tempFacing==270 && tempPos.x<210){
									tempPos.x = 213.7f;
								}
							}
							if(townFeatureUI.interiorRoomLayout[2]==2 &&tempPos.x<171.5f){
								if(tempFacing==180 && tempPos.z<217){
									tempPos.z=217.7f;
								}
								if(tempFacing==90 && tempPos.x>160){
									tempPos.x = 158;
								}
							}
							if(townFeatureUI.interiorRoomLayout[2]==3 &&tempPos.x<171.5f){
								if(tempFacing==180 && tempPos.z<219){
									tempPos.z=221.2f;
								}
								if(tempFacing==90 && tempPos.x>155){
									tempPos.x = 151.2f;
								}
							}
							if(townFeatureUI.interiorRoomLayout[3]==2 &&tempPos.z>222){
								if(tempFacing==180 && tempPos.z<234){
									tempPos.z=235.9f;
								}
								if(tempFacing==90 && tempPos.x>176.5f){
									tempPos.x = 175.8f;
								}
								if(tempFacing==270 && tempPos.x<188){
									tempPos.x = 189.0f;
								}
							}
							if(townFeatureUI.interiorRoomLayout[3]==3 &&tempPos.z>222){
								if(tempFacing==180 && tempPos.z<240){
									tempPos.z=242.5f;
								}
								if(tempFacing==90 && tempPos.x>174.5f){
									tempPos.x = 172.4f;
								}
								if(tempFacing==270 && tempPos.x<190){
									tempPos.x = 192.5f;
								}
                            }
							roomObjects[found,totalRoomObjects[found]].transform.position = tempPos;
						}
						// The rotation is applied in both branches, after any change to the
						// position.
						tempRot.eulerAngles = tempEuler;
						roomObjects[found,totalRoomObjects[found]].transform.rotation = tempRot;
						totalRoomObjects[found]++;
					}
					// Starts the field count again for the next record, which begins after this
					// comma.
					order=0;
				}
			}
			// Counts the characters of the current field since the last comma.
			length++;
		}
		// Hides every object restored into row 0, skipping empty slots.
		for(i=0;i<totalRoomObjects[found];i++){
            if(roomObjects[found,i]==null)continue;
			roomObjects[found,i].SetActive(false);
		}
		Debug.Log("VT: Room Objects restored!!");
	}

	/// <summary>
	/// Stores each of the four layout values plus one as a single character, followed by zero
	/// characters, as an 8-char string. Example: [2,0,0,0] is stored as chars 3,1,1,1,0,0,0,0.
	/// </summary>
	public void saveRoomLayout() {
		int i;
		string layout;
		char[] chararr = new char[8];
		for(i = 0;i < 4;i++){
			chararr[i] = (char)(townFeatureUI.interiorRoomLayout[i]+1);
		}
		// i is 4 here, so indexes 4 and 5 get the zero chars; 6 and 7 already hold '\0'.
		chararr[i] = (char)0;
		chararr[i+1] = (char)0;
		layout = new string(chararr);
		PreviewLabs.PlayerPrefs.SetString("RoomLayout1",layout);	
	}

	/// <summary>
	/// Reverses saveRoomLayout by taking one off each of the first four characters. With no saved
	/// value it applies the layout (1,0,0,0) and saves it at once.
	/// </summary>
	public void restoreRoomLayout() {
		char[] layoutArray = new char[8];
		Debug.Log("VT: Restore room layout");
		string layout = PreviewLabs.PlayerPrefs.GetString("RoomLayout1");
		if(layout!=null){
			layoutArray = layout.ToCharArray();
			townFeatureUI.setInteriorRoomLayout(layoutArray[0]-1,layoutArray[1]-1,layoutArray[2]-1, layoutArray[3]-1);
		}
		else{
			townFeatureUI.setInteriorRoomLayout(1,0,0, 0);
			saveRoomLayout();
		}
	}
	
	/// <summary>
	/// Sets two on/off flags from hudcontrol.timeofdayhours, tints the active window panes, and
	/// toggles the light objects only when a flag differs from its previous value in
	/// pinteriorDaylightOn or pinteriorLightsOn.
	/// </summary>
	void setInteriorLighting() {
		int i , j ,k;
		float lightVal = outsideLight;
		// Daylight is on strictly between hours 7 and 17, and lamps are on above 17 or below 8. At
		// exactly 17 both flags are 0.
		if(hudcontrol.timeofdayhours>7 && hudcontrol.timeofdayhours<17){
			interiorDaylightOn=1;
		}
		else{
			interiorDaylightOn=0;
		}
		if(hudcontrol.timeofdayhours>17 || hudcontrol.timeofdayhours<8){
			interiorLightsOn=1;
		}
		else{
			interiorLightsOn=0;
		}
		// The panes get outsideLight as a grey color, halved while the lamps are on. Example: 0.8
		// becomes 0.4.
		if(interiorLightsOn>0)lightVal*=0.5f;
		for(i=0;i<windowPanes.Length;i++){
			if(windowPanes[i].activeSelf){
				MeshRenderer[] renders= windowPanes[i].GetComponentsInChildren<MeshRenderer>();
				for(k = 0;k<renders.Length;k++){
					for(j=0;j<renders[k].materials.Length;j++){
						renders[k].materials[j].color= new Color(lightVal,lightVal,lightVal,1);
					}
				}
			}
		}
		// Comparing with the previous flag means repeated calls in the same period do not switch
		// the objects again.
		if(interiorDaylightOn!=pinteriorDaylightOn){
			for(i=0;i<interiorDayLights.Length;i++){
				if(interiorDaylightOn==1){
					interiorDayLights[i].SetActive(true);
				}
				else{
					interiorDayLights[i].SetActive(false);
				}
			}
			pinteriorDaylightOn= interiorDaylightOn;
			Debug.Log("VT: Set interior daylight");
		}
		// interiorLight1 and interiorLight2 are switched opposite to the lamps inside the loop, so
		// they change only when interiorLampLights has at least one entry; the previous flag is
		// updated either way.
		if(interiorLightsOn!=pinteriorLightsOn){
			for(i=0;i<interiorLampLights.Length;i++){
				if(interiorLightsOn==1){
					interiorLampLights[i].SetActive(true);
					interiorLight1.SetActive(false);
					interiorLight2.SetActive(false);
				}
				else{
					interiorLampLights[i].SetActive(false);
					interiorLight1.SetActive(true);
					interiorLight2.SetActive(true);
				}
			}
			pinteriorLightsOn = interiorLightsOn;
			Debug.Log("VT: Set interior Lamp Light");
		}
	}
			


	/// <summary>
	/// Only empties holeSave.
	/// </summary>
	private void saveHoles() {
		holeSave = string.Empty;
	}
	
	private void restoreHoles() {
		
	}

	/// <summary>
	/// Picks a free 2-unit grid cell near the player for dropped object obj, writes it into
	/// droppedObjectX/Z[obj], and returns true. It returns false and leaves them unchanged if no
	/// offset in gridFind passes.
	/// </summary>
	bool findNearestEmptyGridPos(int obj){
		int i,j;
		int gridX = (int)player.transform.position.x;
		int gridZ = (int)player.transform.position.z;
		bool stop;
		//reduce grid to bypass upto 64 units sq..and thus 32 collisions
		if((gridX&1)==1	){
			if(gridX<0){
				gridX-=1;
			}
			else{
				gridX+=1;
			}
		}
		if((gridZ&1)==1){
			if(gridZ<0){
				gridZ-=1;
			}
			else{
				gridZ+=1;
			}
		}
		gridX/=2;
		gridZ/=2;

		// gridFind holds (dx, dz) pairs, so i steps by 2, and the first pair that passes wins.
		for (i=0;i<(gridFind.Length);i+=2){
			stop = false;
			for(j=0;j<totalDroppedObjects;j++){
				// A cell already held by any of the totalDroppedObjects entries is rejected.
				if(droppedObjectX[j]==gridX+gridFind[i] && droppedObjectZ[j]==gridZ+gridFind[i+1]){
					stop=true;
				}
			}
			// Turns the cell back into world units at height 0.5. Example: cell (4, -2) plus
			// offset (1, 0) gives (10, 0.5, -4).
			Vector3 tempLocPos = new Vector3((float)((gridX+gridFind[i])*2),0.5f,(float)((gridZ+gridFind[i+1])*2));
			if(isInside){
				Vector3 center = new Vector3(1f,1f,1f);
				Bounds chk = new Bounds(tempLocPos,center);
				j=0;
				int kk;
				// Indoors, a 1-unit box around the point must not touch any collider of the room
				// objects in row 0.
				for(kk=0;kk<totalRoomObjects[j];kk++){
					if(roomObjects[j,kk]==null){
						continue;
					}
					if(roomObjects[j,kk].GetComponent<Collider>()==null){
						continue;
					}
					if(roomObjects[j,kk].GetComponent<Collider>().bounds.Intersects(chk)){
						stop=true;
					}
				}
				if(tempLocPos.z<1.0f){
					stop=true;
				}
				// Indoors, the point must also lie within the XZ extent of at least one collider
				// whose tag contains "Floor"; otherwise it is rejected.
				bool roomFlooringDraw=false;
				for(kk=0;kk<collisionObjects.Length;kk++){
					if(collisionObjects[kk]!=null){
						if(collisionObjects[kk].bounds.Contains(tempLocPos)){
							stop=true;
							break;
						}
						if(collisionObjects[kk].gameObject.tag.Contains("Floor")){
							Bounds tempBound = collisionObjects[kk].bounds;
							if(tempLocPos.x>=tempBound.center.x-tempBound.size.x/2.0f){
								if(tempLocPos.x<=tempBound.center.x+tempBound.size.x/2.0f){
									if(tempLocPos.z>=tempBound.center.z-tempBound.size.z/2.0f){
										if(tempLocPos.z<=tempBound.center.z+tempBound.size.z/2.0f){
											roomFlooringDraw = true;
										}
									}
								}
							}
						}
					}
				}
				if(roomFlooringDraw==false){
					stop = true;
				}
				if(pfc.getWalkable(tempLocPos)==false){
					stop = true;
				}
				
			}
			else{
				int kk;
				for(kk=0;kk<collisionObjects.Length;kk++){
					if(collisionObjects[kk]!=null){
						if(collisionObjects[kk].bounds.Contains(tempLocPos)){
							stop=true;
							break;
						}
					}
				}
			}
			// Walkability is tested in both branches; indoors it is tested twice.
			if(pfc.getWalkable(tempLocPos)==false){
				stop = true;
			}
			if(stop==false){
				break;
			}
		}
		// Reached only when no pair broke the loop.
		if(i>=gridFind.Length){
			i=0;
			return false;//the objects are quite crowded!! else no space for 32 object worth
		}
		droppedObjectX[obj]=gridX+gridFind[i];
		droppedObjectZ[obj]=gridZ+gridFind[i+1];
		return true;
	}


	/// <summary>
	/// Same rounding and 2-unit grid as findNearestEmptyGridPos, but the only check is walkability.
	/// It returns the world position, or Vector3.zero when nothing passes.
	/// </summary>
	public Vector3 findNearestEmptySpace(){
		int i;
		bool stop;
		int gridX = (int)player.transform.position.x;
		int gridZ = (int)player.transform.position.z;
		//reduce grid to bypass upto 64 units sq..and thus 32 collisions
		if((gridX&1)==1	){
			if(gridX<0){
				gridX-=1;
			}
			else{
				gridX+=1;
			}
		}
		if((gridZ&1)==1){
			if(gridZ<0){
				gridZ-=1;
			}
			else{
				gridZ+=1;
			}
		}
		gridX/=2;
		gridZ/=2;		
		for (i=0;i<gridFind.Length;i+=2){
			stop = false;
			Vector3 tempLocPos3 = new Vector3((float)((gridX+gridFind[i])*2),0.5f,(float)((gridZ+gridFind[i+1])*2));
			if(pfc.getWalkable(tempLocPos3)==false){
				stop = true;
			}
			if(stop==false){
				break;
			}
		}
		if(i>=gridFind.Length){
			i=0;
			return Vector3.zero;//the objects are quite crowded!! else no space for 32 object worth
		}
		Vector3 retPos = new Vector3((float)((gridX+gridFind[i])*2),0.5f,(float)((gridZ+gridFind[i+1])*2));
		return retPos;
	}

	/// <summary>
	/// Searches for a free point for the player at offsets scaled by k = 1 to 31, returning the
	/// first pass. When none passes it returns the fallback (0, 0.12, -80).
	/// </summary>
	public Vector3 findNearestEmptySpaceForPlayer(){
		int i=0,j,k;
		int index=0;
		bool stop = false;
		int gridX = (int)player.transform.position.x;
		int gridZ = (int)player.transform.position.z;
		Debug.Log("VT: Find nearest empty space for player");
		//reduce grid to bypass upto 64 units sq..and thus 32 collisions
		if((gridX&1)==1	){
			if(gridX<0){
				gridX-=1;
			}
			else{
				gridX+=1;
			}
		}
		if((gridZ&1)==1){
			if(gridZ<0){
				gridZ-=1;
			}
			else{
				gridZ+=1;
			}
		}
		// Unlike the 2-unit grid searches, the evened coordinates are not halved, so candidates
		// are in world units. Example: player x 5.4 gives 6, and offset (1, 0) with k = 3 gives x
		// 9.
		stop=false;
		for(k=1;k<32;k++){
			for (i=0;i<gridFind.Length;i+=2){
				stop = false;
				Vector3 tempLocPos = new Vector3((float)((gridX+(gridFind[i]*k))*1),0.12f,(float)((gridZ+(gridFind[i+1]*k))*1));
				if(isInside){
					Vector3 center = new Vector3(1f,1f,1f);
					Bounds chk = new Bounds(tempLocPos,center);
					j=0;
					// Inside ROOM, each candidate re-reads the wall colliders tagged with the room
					// number plus one, updates the playerRoom*Limit fields, and rejects points at
					// or beyond the left, right or facing wall.
					if(insideRoomID==ROOMIDS.ROOM){
						int pRoomNumber = getPlayerRoomNumber();
						playerRoomLeftLimitX = GameObject.FindGameObjectWithTag("Left Wall"+(pRoomNumber+1)).GetComponent<Collider>().bounds.center.x;
						playerRoomRightLimitX = GameObject.FindGameObjectWithTag("Right Wall"+(pRoomNumber+1)).GetComponent<Collider>().bounds.center.x;
						playerRoomTopLimitZ = GameObject.FindGameObjectWithTag("Facing Wall"+(pRoomNumber+1)).GetComponent<Collider>().bounds.center.z;

						if(tempLocPos.x<=playerRoomLeftLimitX || tempLocPos.x>=playerRoomRightLimitX || tempLocPos.z>=playerRoomTopLimitZ){
							stop=true;
						}
						if(pfc.getWalkable(tempLocPos)==false){
							stop = true;
						}
					}
					else{
						if(pfc.getWalkable(tempLocPos)==false){
							stop = true;
						}
					}
					if(tempLocPos.z<1.0f){
						stop=true;
					}
				}
				else{
					for(j=0;j<collisionObjects.Length;j++){
						if(collisionObjects[j]!=null){
							// Outdoors, colliders on layer 16 do not block a candidate.
							if(collisionObjects[j].bounds.Contains(tempLocPos) && collisionObjects[j].gameObject.layer!=16){
								stop=true;
								Debug.Log("VT: gid = "+collisionObjects[j].gameObject.name);
								break;
							}
						}
					}
					if(pfc.getWalkable(tempLocPos)==false){
						stop = true;
					}
				}
				
				// Setting k to 32 and breaking ends both loops while i and index still point at
				// the winning offset.
				if(stop==false){
					index = k;
					k=32;//ends k loop
					break;
				}
			}
		}

		// stop still holds the result of the last candidate tested, so it is true only when every
		// candidate failed.
		if(stop==true){
			i=0;
			Vector3 retPos2 = new Vector3(0,0.12f,-80);
			return retPos2;//the objects are quite crowded!! else no space for 32 (15 feet) object worth
		}
		Debug.Log("VT: RESET PLAYER POS "+index);
		Vector3 retPos = new Vector3((float)((gridX+(gridFind[i]*index))*1),0.12f,(float)((gridZ+(gridFind[i+1]*index))*1));
		return retPos;
	}

	/// <summary>
	/// Same ring search as findNearestEmptySpaceForPlayer, but centred on target. The z &lt; 1 rule
	/// applies only when both testInside and isInside are true; otherwise walkability alone
	/// decides.
	/// </summary>
	public Vector3 findNearestEmptySpaceForTarget(Vector3 target, bool testInside){
		int i=0,k;
		int index=0;
		bool stop = false;
		int gridX = (int)target.x;
		int gridZ = (int)target.z;
		//reduce grid to bypass upto 64 units sq..and thus 32 collisions
		if((gridX&1)==1	){
			if(gridX<0){
				gridX-=1;
			}
			else{
				gridX+=1;
			}
		}
		if((gridZ&1)==1){
			if(gridZ<0){
				gridZ-=1;
			}
			else{
				gridZ+=1;
			}
		}
		stop=false;
		for(k=1;k<32;k++){
			for (i=0;i<gridFind.Length;i+=2){
				stop = false;
				Vector3 tempLocPos = new Vector3((float)(gridX+(gridFind[i]*k)),0.12f,(float)(gridZ+(gridFind[i+1]*k)));
				if(testInside && isInside){
					if(pfc.getWalkable(tempLocPos)==false){
						stop = true;
					}
					if(tempLocPos.z<1.0f){
						stop=true;
					}
				}
				else{
					if(pfc.getWalkable(tempLocPos) == false){
						stop = true;
					}
				}
				if(stop==false){
					index = k;
					k=32;//ends k loop
					break;
				}
			}
		}
		if(stop==true){
			i=0;
			Vector3 retPos2 = new Vector3(0,0.12f,-80);
			return retPos2;//the objects are quite crowded!! else no space for 32 (15 feet) object worth
		}
		if(i>=gridFind.Length){
			i=0;
			index=0;
		}
		Vector3 retPos = new Vector3((float)((gridX+(gridFind[i]*index))*1),0.12f,(float)((gridZ+(gridFind[i+1]*index))*1));
		return retPos;
	}

	/// <summary>
	/// Same as findNearestEmptySpaceForTarget, except that outside that indoor case each candidate
	/// must pass pfc.getWalkableLarge with 8 instead of getWalkable.
	/// </summary>
	public Vector3 findNearestEmptySpaceForDrop(Vector3 target, bool testInside){
		int i=0,k;
		int index=0;
		bool stop = false;
		int gridX = (int)target.x;
		int gridZ = (int)target.z;
		//reduce grid to bypass upto 64 units sq..and thus 32 collisions
		if((gridX&1)==1	){
			if(gridX<0){
				gridX-=1;
			}
			else{
				gridX+=1;
			}
		}
		if((gridZ&1)==1){
			if(gridZ<0){
				gridZ-=1;
			}
			else{
				gridZ+=1;
			}
		}
		stop=false;
		for(k=1;k<32;k++){
			for (i=0;i<gridFind.Length;i+=2){
				stop = false;
				Vector3 tempLocPos = new Vector3((float)(gridX+(gridFind[i]*k)),0.12f,(float)(gridZ+(gridFind[i+1]*k)));
				if(testInside && isInside){
					if(pfc.getWalkable(tempLocPos)==false){
						stop = true;
					}
					if(tempLocPos.z<1.0f){
						stop=true;
					}
				}
				else{
					if(pfc.getWalkableLarge(tempLocPos,8) == false){
						stop = true;
					}
				}
				if(stop==false){
					index = k;
					k=32;//ends k loop
					break;
				}
			}
		}
		if(stop==true){
			i=0;
			Vector3 retPos2 = new Vector3(0,0.12f,-80);
			return retPos2;//the objects are quite crowded!! else no space for 32 (15 feet) object worth
		}
		if(i>=gridFind.Length){
			i=0;
			index=0;
		}
		Vector3 retPos = new Vector3((float)((gridX+(gridFind[i]*index))*1),0.12f,(float)((gridZ+(gridFind[i+1]*index))*1));
		return retPos;
	}
}
