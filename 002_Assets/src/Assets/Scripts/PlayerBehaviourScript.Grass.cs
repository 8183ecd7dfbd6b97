/*
 * Runs the player's tap-driven debug panel and HUD camera toggle, scatters random pickups and
 * grass on open ground, builds walk-to targets for NPCs, and sways and grows grass each frame. The
 * placement searches draw random points and reject any that overlap non-terrain colliders, lie
 * near lakes or fixed spots, fail a pathfinding walkability test, or crowd plants, veg, dropped
 * objects or minerals. They return Vector3.zero when every try fails, and callers test for that.
 * Grass state is held in parallel arrays indexed by grass slot (object, grid x/z, height, planted
 * time). initialiseGrass fills them, and doRandomGrassGrowing reads them, rescaling one slot per
 * call in turn.
 */
using UnityEngine;
using System;
using System.Text;
using JsonFx.Json;
using PreviewLabs;

public partial class PlayerBehaviourScript : MonoBehaviour {
	/// <summary>
	/// Returns true when this frame's tap was handled by the debug toggle, a HUD control or a debug
	/// button. Returns false otherwise, and also after starting a level reload.
	/// </summary>
	public bool updateDebugInterface()
	{
		Vector3 mp=Input.mousePosition;
	
		if(DEBUGENABLED)
		{
			// Toggle zone is top-centre: x from width/2-40 to width/2+80, and y within 60 px of
			// the top, since mouse y counts up from the bottom. On a 1024x768 screen that is x
			// 472..592 and y above 708.
			if(mp.x>Screen.width/2-40  && mp.x<Screen.width/2+80 && mp.y>Screen.height-60)
			{
	            if(Input.GetMouseButtonDown(0))
				{
					// Press and release must both land in the zone. A release whose press started
					// elsewhere leaves debugSet false and does not toggle.
					debugSet=true;
				}
				if(Input.GetMouseButtonUp(0) && debugSet)
				{
					debugOn=!debugOn;
					if(debugOn)
					{
						Vector3 farTarget=new Vector3(0,0,-10000);
						playerOPC.RotateTowards2(farTarget,10000);
					}
		            pcPinchMode=!pcPinchMode;
					// Clearing the press state marks this release as used by the toggle.
					ignoremouseup=true;
					mouseDown=false;
	                debugSet=false;
					return true;
	            }
			}
		}
	
		// Normal play path: HUD drag-and-drop is checked first, then the 150x100 tap area in the
		// corner, both scaled by the touch adjust factors.
		if(!debugOn)
		{
			debugInterface.SetActive(false);

			if(hudcontrol.hudDragAndDrop())
			{
				return true;
			}

			if(hudcontrol.testAreaTappedOnce(1,1,150*touchxadj,100*touchyadj))
			{
				// A high UI position opens the mayor summary; otherwise the tap recentres the
				// camera on the player.
				if(hudcontrol.getUIYpos()>400*touchyadj)
				{
					resetMouse();
					mayorAdoptionControl.initMayorSummary();
				}
				else
				{
					gameStartZoom=false;
					smoothCameraToNormalPosition=true;
					cameraFocus=player.transform.position;
					cameraFocusStart=cameraFocus;
					smoothCameraAngle=maincamera.transform.rotation.eulerAngles.x;
					// With altitude culling on, the recentre still starts but the camera position
					// cycle does not advance.
					if(altitudeCull)
					{
		            	ignoremouseup=true;
						mouseDown=false;
						return true;
					}
					// Cycles through positions 0, 1, 2 (2 becomes 3, which wraps to 0). After a
					// map drag it always goes back to 0.
					newCameraPosition++;
					if(newCameraPosition==3){newCameraPosition=0;}
					if(dragMap){newCameraPosition=0;}
					smoothCameraSpeed=0.5f;
					dragMap=false;
				}

	            return true;
			}
		
				return false;
		}

		// The panel is drawn only when the debug build flag is set, even if debugOn is true.
		if(!DEBUGENABLED)
		{return false;}
		
		debugInterface.SetActive(true);

        // The panel column sits 300 scaled px from the right edge. Each button is a horizontal
        // band just below its label's pixelOffset y, and taps are tested against those bands.
        float xpos=Screen.width-300*touchxadj;
		hudcontrol.debugBackground.pixelInset=new Rect(xpos-32,120*touchyadj,400*touchxadj,400*touchyadj);
        hudcontrol.timeofday.pixelOffset=new Vector2(xpos,500*touchyadj);
        hudcontrol.weatherText.pixelOffset=new Vector2(xpos,420*touchyadj);
        hudcontrol.fpstext.pixelOffset=new Vector2(xpos,340*touchyadj);
        hudcontrol.resetText.pixelOffset=new Vector2(xpos,250*touchyadj);
        hudcontrol.restartText.pixelOffset=new Vector2(xpos,180*touchyadj);
        hudcontrol.memory.pixelOffset=new Vector2(xpos,300*touchyadj);
        hudcontrol.exceptiontext.pixelOffset=new Vector2(50,450*touchyadj);
        hudcontrol.memory.text=versionText;

        if(Input.GetMouseButtonDown(0))
        {
			// Restart band is 60*touchyadj tall. It clears the load flags, stores version+1 under
			// "version" and reloads scene 0.
			if(mp.x>xpos && mp.y<hudcontrol.restartText.pixelOffset.y && mp.y>(hudcontrol.restartText.pixelOffset.y-60*touchyadj))
			{
				loaded=false;
                loadPhase=0;
                done=false;
				PreviewLabs.PlayerPrefs.SetInt("version",version+1);
				Application.LoadLevel(0);
				return false;
			}
			// Reset puts the player back outside at (0, 0.15, -90), idle, with the path controller
			// on, speech closed and the hold released. There is no return here, so the checks
			// below still run this frame.
			if(mp.x>xpos && mp.y<hudcontrol.resetText.pixelOffset.y && mp.y>(hudcontrol.resetText.pixelOffset.y-60*touchyadj))
			{
				print("VT: RESET");

				enableExterior();
				isInside=false;
				playerOPC.playerAnimationTypeToPlay=ObjectPathController.animationType.IDLE;
				playerEntersHousePhase=0;
				playerOPC.ignoreIdle=false;
				playerOPC.pathControllerActive=true;
				turnOffSpeechDialog(false);
				Vector3 pos=player.transform.position;
				pos.x=0;
				pos.y=0.15f;
				pos.z=-90;
				player.transform.position=pos;
				print("VT: mpw 30");
				playerOPC.setTargetReached();
				mrsMottershead.holdPlayer=false;
			}
        }

        // Time band is 50*touchyadj tall. Each release adds 28800 seconds, which is 8 hours.
        if(Input.GetMouseButtonUp(0) && mp.x>xpos && mp.y<hudcontrol.timeofday.pixelOffset.y && mp.y>(hudcontrol.timeofday.pixelOffset.y-50*touchyadj))
        {
			hudcontrol.timeofdayAdvance+=28800;
			systemTime=getSystemTime();

			// Stepping one hour at a time keeps the day rollover and the five o'clock flag from
			// being skipped, and plants one grass patch per hour. From hour 22 it passes 23 and 0
			// (day+1), then 1..6, and hour 5 sets fiveOClockReset.
			for(int i=0;i<8;i++)
			{
				hudcontrol.timeofdayhours++;
				hudcontrol.timeofdayhours%=24;
				if(hudcontrol.timeofdayhours==0){hudcontrol.timeofdaydays++;}
				setRandomGrass();

				if(hudcontrol.timeofdayhours==5)
				{
					fiveOClockReset=true;
				}
			}

			hudcontrol.settingTimeManually=true;
			pTimeOfDayMinutes=-1;
		    setLightingForTimeOfDay();
		    ignoremouseup=true;
			mouseDown=false;
            return true;
        }

        if(Input.GetMouseButtonUp(0) && mp.x>xpos && mp.y<hudcontrol.weatherText.pixelOffset.y && mp.y>(hudcontrol.weatherText.pixelOffset.y-50*touchyadj))
        {
            // Cycles weather through 0..4 and casts it to weatherType, so weatherTexts needs at
            // least 5 entries.
            weatherinc++;
            weatherinc%=5;
            weather=(weatherType)weatherinc;
            setWeather(weather);
            hudcontrol.weatherText.text="Weather = "+weatherTexts[weatherinc];
            hourText.text="Hour = "+hudcontrol.timeofdayhours;
		    ignoremouseup=true;
			mouseDown=false;
			pTimeOfDayMinutes=-1;
            return true;
        }

        // The label is refreshed every frame from the current weather, so changes made elsewhere
        // also show.
        hudcontrol.weatherText.text="Weather = "+weatherTexts[(int)weather];

		return false;
	}



	/// <summary>
	/// Starts the same smooth return to the player as the HUD tap, but leaves the camera position
	/// cycle unchanged.
	/// </summary>
	public void makeCameraMoveToPlayer()
	{
        	smoothCameraToNormalPosition=true;
		cameraFocus=player.transform.position;
	
		cameraFocusStart=cameraFocus;
		smoothCameraAngle=maincamera.transform.rotation.eulerAngles.x;
		dragMap=false;
	}



	/// <summary>
	/// First clears hidden dropped objects except ID 19, then spawns a few random pickups on open
	/// ground.
	/// </summary>
	private void initRandomPickups()
	{
		Vector3 pos=Vector3.zero;
 		int i=0; 
 		Debug.Log("VT: INIT RANDOM PICKUPS "+totalDroppedObjects);
 		// Random.value spans 0..1 inclusive, so num is 3 to 5, or 6 only when the value is exactly
 		// 1.
 		int num=3+(int)(UnityEngine.Random.value*3);
 		int startDroppedObjects=totalDroppedObjects;
 		// The removal scan repeats once per object present at the start. Each pass reads
 		// totalDroppedObjects afresh, since removeDroppedObject can change it.
 		for(int j=0;j<startDroppedObjects;j++)
        {
            for(i=0;i<totalDroppedObjects;i++)
            {
                if(droppedObjects[i]==null){continue;}
                if(droppedObjectHidden[i] && droppedObjectID[i]!=19)
                {
					Debug.Log("VT: REMOVE DROPPED OBJECT "+i);
                    removeDroppedObject(i);
                }
            }
        }
		Debug.Log("VT: REMOVED =  "+totalDroppedObjects);
		for(i=0;i<num;i++)
		{
			pos=findRandomOpenAreaPosition(false);
			// Zero means no open spot was found, so the remaining pickups are not placed.
			if(pos==Vector3.zero){return;}
			
			Debug.Log("VT: INIT RANDOM PICKUP");
			// With no saved dropped objects, a tutorial moondrop worth 10..100 in steps of 10 is
			// placed once at grid (119,-14).
			if(droppedObjectSave==null && initTutorialPickups)
			{
				restoreDroppedObject(9,((int)(UnityEngine.Random.value*10)+1)*10,119,-14,true,0,0,99,0);//moondrop
                initTutorialPickups=false;
			}
			// Each else-if draws a new random value, so the bands are uneven: about 20%, 32%,
			// 28.8%, 15.4% and 3.8% down the chain.
			if(UnityEngine.Random.value<0.2f)
			{
                // World coordinates are halved into grid units of 2, matching grassX and grassZ.
                restoreDroppedObject(0,6,(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);
			}
			else if(UnityEngine.Random.value<0.4f)
			{
                restoreDroppedObject(1,plantControl.getRandomPlant(),(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);
			}
			else if(UnityEngine.Random.value<0.6f)
			{
                restoreDroppedObject(9,((int)(UnityEngine.Random.value*10)+1)*10,(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);//moondrop
			}
			else if(UnityEngine.Random.value<0.8f)
			{
                restoreDroppedObject(21,((int)(UnityEngine.Random.value*3)),(int)pos.x/2,(int)pos.z/2,true,0,0,99,5);
			}
			else
			{
                restoreDroppedObject(8,mineralControl.getRandomMineral(),(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);
			}

		}


	}

    /// <summary>
    /// Same pickup mix as initRandomPickups, with a fixed 12 tries and no cleanup of hidden objects
    /// first.
    /// </summary>
    public void initRandomChristmasPickups()
    {
        Vector3 pos=Vector3.zero;
        int i=0;
        Debug.Log("VT: INIT RANDOM CHRISTMAS PICKUPS "+totalDroppedObjects);
        int num=12;
        for(i=0;i<num;i++)
        {
            pos=findRandomOpenAreaPosition(false);
            if(pos==Vector3.zero){return;}
            
            Debug.Log("VT: INIT RANDOM CHRISTMAS PICKUP");
            if(droppedObjectSave==null && initTutorialPickups)
            {
                restoreDroppedObject(9,((int)(UnityEngine.Random.value*10)+1)*10,119,-14,true,0,0,99,0);//moondrop
                initTutorialPickups=false;
            }
            if(UnityEngine.Random.value<0.2f)
            {
                restoreDroppedObject(0,6,(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);
            }
            else if(UnityEngine.Random.value<0.4f)
            {
                restoreDroppedObject(1,plantControl.getRandomPlant(),(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);
            }
            else if(UnityEngine.Random.value<0.6f)
            {
                restoreDroppedObject(9,((int)(UnityEngine.Random.value*10)+1)*10,(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);//moondrop
            }
            else if(UnityEngine.Random.value<0.8f)
            {
                restoreDroppedObject(21,((int)(UnityEngine.Random.value*3)),(int)pos.x/2,(int)pos.z/2,true,0,0,99,5);
            }
            else
            {
                restoreDroppedObject(8,mineralControl.getRandomMineral(),(int)pos.x/2,(int)pos.z/2,true,0,0,99,0);
            }

        }


    }

	/// <summary>
	/// Up to 1000 tries on even coordinates: x in -160..158 and z in -140..138. When testBridge is
	/// set and the bridge is not fixed, z is limited to -140..-42.
	/// </summary>
	public Vector3 findRandomOpenAreaPosition(bool testBridge)
	{
		Vector3 pos=Vector3.zero;
		Vector3 boundsSize=new Vector3(5.0f,5,5.0f);
		for(int i=0;i<1000;i++)
		{
			pos.x=(-80+(int)(UnityEngine.Random.value*160))*2;
			pos.z=(-70+(int)(UnityEngine.Random.value*140))*2;
			pos.y=0.1f;
			if(!bridgeIsFixed && testBridge)
			{
				pos.z=(-70+(int)(UnityEngine.Random.value*50))*2;
			}
			// A 5x5x5 box around the candidate is tested against every non-terrain collider.
			Bounds boundsCharacter=new Bounds(pos,boundsSize);
			bool bad=false;
			for(int j=0;j<collisionObjects.Length;j++)
			{
				if(collisionObjects[j]==null){continue;}
				if(collisionObjects[j].gameObject==null){continue;}
				// Terrain colliders are skipped because every candidate lies on the ground.
				if(collisionObjects[j].gameObject.layer==(int)Layers.TERRAIN){continue;}
				if(collisionObjects[j].bounds.Intersects(boundsCharacter))
				{
					bad=true;
					break;
				}
			}

			// Keeps 50 units from each lake and 30 from the fixed point (0,0,-83).
			if(Vector3.Distance(pos,generatedTown.lake1Pos)<50)
			{
				bad=true;
			}
			if(Vector3.Distance(pos,generatedTown.lake2Pos)<50)
			{
				bad=true;
			}
			if(Vector3.Distance(pos,new Vector3(0,0,-83))<30)
			{
				bad=true;
			}
			
			// The pathfinder must report the spot walkable at size 6.
			if(!pfc.getWalkableLarge(pos,6))
			{
				bad=true;
			}

			for(int plants=0;plants<plantControl.totalPlants;plants++)
			{
				if(plantControl.plantObject[plants]==null){continue;}
				if(Vector3.Distance(plantControl.plantObject[plants].transform.position,pos)<4)
				{
					bad=true;
					break;
				}
			}

			for(int veg=0;veg<farmingControl.totalVeg;veg++)
			{
				if(farmingControl.vegObjects[veg]==null){continue;}
				if(Vector3.Distance(farmingControl.vegObjects[veg].transform.position,pos)<4)
				{
					bad=true;
					break;
				}
			}

			for(int pickups=0;pickups<totalDroppedObjects;pickups++)
			{
				if(droppedObjects[pickups]==null){continue;}
				if(Vector3.Distance(pos,droppedObjects[pickups].transform.position)<4)
				{
					bad=true;
					break;
				}
			}


            for(int minerals=0;minerals<mineralControl.mineralObjects.Length;minerals++)
            {
                if(mineralControl.mineralObjects[minerals]==null){continue;}
                if(Vector3.Distance(pos,mineralControl.mineralObjects[minerals].transform.position)<5)
                {
                    bad=true;
                    break;
                }
            }

			if(!bad)
			{return pos;}
		}
		
		// Zero signals failure, so callers must test for it before using the result.
		return Vector3.zero;		
	}

	/// <summary>
	/// Dig variant: 100 tries in a square around centerPoint. It also rejects grid cells that
	/// already hold a hole or veg.
	/// </summary>
	public Vector3 findRandomOpenAreaPositionForDig(Vector3 centerPoint,float distance)
	{
		Vector3 pos=Vector3.zero;
		Vector3 boundsSize=new Vector3(5.0f,5,5.0f);
		for(int i=0;i<100;i++)
		{
			// x and z are uniform in centre±distance and are not snapped to the grid.
			pos.x=(centerPoint.x-distance)+(UnityEngine.Random.value*distance*2);
			pos.z=(centerPoint.z-distance)+(UnityEngine.Random.value*distance*2);
			pos.y=0.1f;
			Bounds boundsCharacter=new Bounds(pos,boundsSize);
			bool bad=false;
			for(int j=0;j<collisionObjects.Length;j++)
			{
				if(collisionObjects[j]==null){continue;}
				if(collisionObjects[j].gameObject==null){continue;}
				if(collisionObjects[j].gameObject.layer==(int)Layers.TERRAIN){continue;}
				if(collisionObjects[j].bounds.Intersects(boundsCharacter))
				{
					bad=true;
					Debug.Log("VT: Collide with "+collisionObjects[j].gameObject.name);
					break;
				}
			}
			
			if(Vector3.Distance(pos,generatedTown.lake1Pos)<50)
			{
				bad=true;
			}
			if(Vector3.Distance(pos,generatedTown.lake2Pos)<50)
			{
				bad=true;
			}
			if(Vector3.Distance(pos,new Vector3(0,0,-83))<30)
			{
				bad=true;
			}
			
			if(!pfc.getWalkableLarge(pos,6))
			{
				bad=true;
				Debug.Log("VT: Dig hit 2");
			}

			for(int plants=0;plants<plantControl.totalPlants;plants++)
			{
				if(plantControl.plantObject[plants]==null){continue;}
				if(Vector3.Distance(plantControl.plantObject[plants].transform.position,pos)<4)
				{
					bad=true;
					break;
				}
			}

			for(int pickups=0;pickups<totalDroppedObjects;pickups++)
			{
				if(droppedObjects[pickups]==null){continue;}
				if(Vector3.Distance(droppedObjects[pickups].transform.position,pos)<4)
				{
					bad=true;
					break;
				}
			}


            for(int minerals=0;minerals<mineralControl.mineralObjects.Length;minerals++)
            {
                if(mineralControl.mineralObjects[minerals]==null){continue;}
                if(Vector3.Distance(pos,mineralControl.mineralObjects[minerals].transform.position)<5)
                {
                    bad=true;
                    break;
                }
            }


			if(testHoleExistsAt(getGridPos(pos)))
			{bad=true;}

			if(farmingControl.vegExistsAt(getGridPos(pos)))
			{bad=true;}



			if(!bad)
			{return pos;}
		}
		
		return Vector3.zero;		
	}
	
	
	/// <summary>
	/// Looser search: it also ignores layers 16 and 29, and skips the fixed-point, plant, veg and
	/// pickup checks.
	/// </summary>
	public Vector3 findRandomOpenAreaPosition(Vector3 centerPoint,float distance)
	{
		Vector3 pos=Vector3.zero;
		Vector3 boundsSize=new Vector3(5.0f,5,5.0f);
		for(int i=0;i<100;i++)
		{
			pos.x=(centerPoint.x-distance)+(UnityEngine.Random.value*distance*2);
			pos.z=(centerPoint.z-distance)+(UnityEngine.Random.value*distance*2);
			pos.y=0.1f;
			Bounds boundsCharacter=new Bounds(pos,boundsSize);
			bool bad=false;
			for(int j=0;j<collisionObjects.Length;j++)
			{
				if(collisionObjects[j]==null){continue;}
				if(collisionObjects[j].gameObject==null){continue;}
				if(collisionObjects[j].gameObject.layer==(int)Layers.TERRAIN){continue;}
				if(collisionObjects[j].gameObject.layer==16){continue;}
				if(collisionObjects[j].gameObject.layer==29){continue;}
				if(collisionObjects[j].bounds.Intersects(boundsCharacter))
				{
					bad=true;
					break;
				}
			}
			
			if(Vector3.Distance(pos,generatedTown.lake1Pos)<50)
			{
				bad=true;
			}
			if(Vector3.Distance(pos,generatedTown.lake2Pos)<50)
			{
				bad=true;
			}
			
			if(!pfc.getWalkableLarge(pos,6))
			{
				bad=true;
			}
			
			for(int minerals=0;minerals<mineralControl.mineralObjects.Length;minerals++)
			{
				if(mineralControl.mineralObjects[minerals]==null){continue;}
				if(Vector3.Distance(pos,mineralControl.mineralObjects[minerals].transform.position)<5)
				{
					bad=true;
					break;
				}
			}
			
			if(!bad)
			{return pos;}
		}
		
		return Vector3.zero;		
	}
	
	/// <summary>
	/// Like the centred search above, but only layer 29 is ignored besides terrain.
	/// </summary>
	public Vector3 findRandomOpenAreaPositionNoHardGround(Vector3 centerPoint,float distance)
	{
		Vector3 pos=Vector3.zero;
		Vector3 boundsSize=new Vector3(5.0f,5,5.0f);
		for(int i=0;i<100;i++)
		{
			pos.x=(centerPoint.x-distance)+(UnityEngine.Random.value*distance*2);
			pos.z=(centerPoint.z-distance)+(UnityEngine.Random.value*distance*2);
			pos.y=0.1f;
			Bounds boundsCharacter=new Bounds(pos,boundsSize);
			bool bad=false;
			for(int j=0;j<collisionObjects.Length;j++)
			{
				if(collisionObjects[j]==null){continue;}
				if(collisionObjects[j].gameObject==null){continue;}
				if(collisionObjects[j].gameObject.layer==(int)Layers.TERRAIN){continue;}
				if(collisionObjects[j].gameObject.layer==29){continue;}
				if(collisionObjects[j].bounds.Intersects(boundsCharacter))
				{
					bad=true;
					break;
				}
			}
			
			if(Vector3.Distance(pos,generatedTown.lake1Pos)<50)
			{
				bad=true;
			}
			if(Vector3.Distance(pos,generatedTown.lake2Pos)<50)
			{
				bad=true;
			}
			
			if(!pfc.getWalkableLarge(pos,6))
			{
				bad=true;
			}
			
			for(int minerals=0;minerals<mineralControl.mineralObjects.Length;minerals++)
			{
				if(mineralControl.mineralObjects[minerals]==null){continue;}
				if(Vector3.Distance(pos,mineralControl.mineralObjects[minerals].transform.position)<5)
				{
					bad=true;
					break;
				}
			}
			
			if(!bad)
			{return pos;}
		}
		
		return Vector3.zero;		
	}
	

	/// <summary>
	/// Tag lookups must follow CreateTown so they pick up the newly generated objects.
	/// </summary>
	private void initNewTown()
	{
		TownGeneration town=thetown.GetComponent<TownGeneration>();
		town.CreateTown();
		doors = GameObject.FindGameObjectsWithTag ("Door");
		houses = GameObject.FindGameObjectsWithTag ("House");
		allhouses = GameObject.FindGameObjectsWithTag ("HouseAll");
		grass = GameObject.FindGameObjectsWithTag ("Grass");
	}

	/// <summary>
	/// Flattens the shaders of every material on each house's mesh renderers into row c3 of
	/// housesShaders. Each row must be as wide as that house's total material count.
	/// </summary>
	public void saveHouseShaders()
	{
	MeshRenderer[] mr;
	        for(int c3=0;c3<houses.Length;c3++)
	     {
			int ct3=0;
            mr=houses[c3].GetComponentsInChildren<MeshRenderer>();
            for(int b=0;b<mr.Length;b++)
            {
                for(int r=0;r<mr[b].materials.Length;r++)
                {
					housesShaders[c3,ct3]=mr[b].materials[r].shader;
					ct3++;
                }
            }
		}
	}

	/// <summary>
	/// Fills 256 distinct walk-to grid cells, then appends every town feature position. Before
	/// snapping, x is -220..235 and z is -190..-31, or -190..189 once the bridge is fixed.
	/// </summary>
	private void createRandomWalkToPositions()
	{
		int i=0;
		int x=0;
		int z=0;
		int minx=-220;
		int minz=-190;
		int rangex=456;
		int rangez=160;
		int itt=0;
		if(bridgeIsFixed){rangez=380;}
		for(i=0;i<256;i++)
		{
			bool bad=true;
			// Up to 100 tries per entry. If all fail, the last candidate is stored anyway.
			for(itt=0;bad && itt<100;itt++)
			{
				bad=false;
				x=minx+(int)(UnityEngine.Random.value*rangex);
				z=minz+(int)(UnityEngine.Random.value*(rangez));
			

				Vector3 pos=new Vector3(x,0.1f,z);
				pos=getGridPos(pos);
				x=(int)pos.x;
				z=(int)pos.z;
				if(!pfc.getWalkableLarge(pos,4))
				{
					bad=true;
				}
				// Rejects a cell already chosen by an earlier entry.
				for(int ii=0;ii<i;ii++)
				{
					if(x==walkToX[ii] && z==walkToZ[ii])
					{
						bad=true;
						break;
					}
				}
			}
			walkToX[i]=x;
			walkToZ[i]=z;
		}
		// Appending after the 256 random entries means walkToX and walkToZ need room for 256 plus
		// the feature count.
		for(int f=0;f<generatedTown.townFeaturePositionsLen;f++)
		{
			Vector3 c=generatedTown.townFeaturePositions[f];
			c=getGridPos(c);
			walkToX[i]=(int)c.x;
			walkToZ[i]=(int)c.z;
			i++;
		}
		totalWalkToPositions=i;
	}

	/// <summary>
	/// Picks stored targets at random, rejecting any within 5 of an NPC or its path target, within
	/// 25 of the tent, or unwalkable. After 1000 rejections it returns the last pick.
	/// </summary>
	public int[] getRandomWalkToPosition(bool init = false)
	{
		int[] walkTo=new int[2];
		int pos=(int)(UnityEngine.Random.value*256);
		bool found=false;
		Vector3 walktoPos=Vector3.zero;
		for(int f=0;!found && f<1000;f++)
		{
		found=true;
		pos=(int)(UnityEngine.Random.value*totalWalkToPositions);
		walkTo[0]=walkToX[pos];
		walkTo[1]=walkToZ[pos];
		walktoPos.x=walkTo[0];
		walktoPos.z=walkTo[1];
		for(int npcs=0;npcs<totalNPCs;npcs++)
		{
			if(otherCharacters[npcs]==null){continue;}
			if(Vector3.Distance(walktoPos,otherCharacters[npcs].transform.position)<5){found=false;}
			if(Vector3.Distance(walktoPos,otherCharacters[npcs].GetComponent<NPCControl>().pathTarget)<5){found=false;}
		}
		if(Vector3.Distance(walktoPos,generatedTown.tent.transform.position)<25){found=false;}
		if(!pfc.getWalkable(walktoPos))
		{
			found=false;
		}
		}
		return walkTo;
	}
	
	/// <summary>
	/// Up to 100 random slots are tried. Until the bridge is fixed, only grass at z &lt;= -30
	/// qualifies; zero is returned on failure.
	/// </summary>
	public Vector3 findRandomGrassPosition()
	{
		bool found=false;
		int index=0;
		for(int f=0;!found && f<100;f++)
		{
			found=true;
			index=(int)(UnityEngine.Random.value*totalGrass);
			if(grassObject[index]==null){found=false;}
			else if(!bridgeIsFixed)
			{
				if(grassObject[index].transform.position.z>-30){found=false;}
			}
		}
		if(found)
		{return grassObject[index].transform.position;}
		else{return Vector3.zero;}
	}
	
	/// <summary>
	/// Proceeds only when no "Grass" string is stored.
	/// </summary>
	private void initialiseGrass()
	{
		string str=PreviewLabs.PlayerPrefs.GetString("Grass");
		if(str!=null)
		{
			return;
		}
		Renderer[] r;
		grass = GameObject.FindGameObjectsWithTag ("Grass");
		totalGrass=grass.Length;
		for(int i=0;i<totalGrass;i++)
		{
			grassObject[i]=grass[i];
			r=grassObject[i].GetComponentsInChildren<Renderer>();
			for(int rr=0;rr<r.Length;rr++)
			{
			// (i>>3)%3 gives eight slots per texture: slots 0-7 use texture 0, 8-15 texture 1,
			// 16-23 texture 2, and 24 starts over.
			r[rr].material.SetTexture ("_MainTex", grasses[(i>>3)%3]);
			}
			// Planting a day ago gives a growth scale of 0.1+86400/grassGrowTime*0.9, so grass
			// starts full height if grassGrowTime is 86400 or less.
			grassPlantedTime[i]=systemTime-86400;
			grassHeight[i]=50+UnityEngine.Random.value*30;

			grassX[i]=(int)(grassObject[i].transform.position.x/2);
			grassZ[i]=(int)(grassObject[i].transform.position.z/2);
			
			Vector3 pos=grassObject[i].transform.position;
			// Each patch is sunk slightly below ground level.
			pos.y=-0.05f;
			grassObject[i].transform.position=pos;
		}

		
	}
	
	
	
	
	/// <summary>
	/// Each call sways all grass, toggles it by camera height, rescales one slot and, once per hour
	/// of systemTime, tops grass up.
	/// </summary>
	private void doRandomGrassGrowing()
	{
		int g=0;
		int gg=0;
		if(!grassTableMade)
		{
		 blow=0;
		 grassTableMade=true;
    	    for(int a=0;a<360;a++)
    	    {
    	        // Builds a 360-entry table of sin(degree)*0.35 once.
    	        grassBlow[a]=Mathf.Sin(blow * Mathf.Deg2Rad) * 0.35f;
    	        blow++;
    	    }
    	    blow=0;
		}
		Vector3 angles=new Vector3(270.0f, 0.0f, 0.0f);
		if(grassOn)
		{
		for(g=0;g<totalGrass;g++)
		{

            if(grassObject[g]!=null)
            {
			gg++;
        		Quaternion q=grassObject[g].transform.rotation;
        		q.eulerAngles=angles;
				grassObject[g].transform.rotation=q;
				// This angle is set after the assignment above, so each object gets the angle
				// computed on the previous pass and the first keeps 270. Phase is offset 10
				// degrees per slot; blow=8 and g=3 read index 38, scaled by windspeed.
				angles.x=270.0f+grassBlow[(blow+g*10)%360]*windspeed;
		    }
		}
		}
		// Phase advances 4 degrees per call, so a full sway cycle takes 90 calls.
		blow+=4;
		blow%=360;
		// grassOn makes SetActive run only when the camera crosses height 150, not every frame.
		if(maincamera.transform.position.y>150.0f && grassOn)
		{
			for(g=0;g<totalGrass;g++)
			{
				if(grassObject[g]==null){continue;}
				grassObject[g].SetActive(false);
			}
			grassOn=false;
		}

		if(maincamera.transform.position.y<=150.0f && !grassOn)
		{
			for(g=0;g<totalGrass;g++)
			{
				if(grassObject[g]==null){continue;}
				grassObject[g].SetActive(true);
			}
			grassOn=true;
		}
		if(grassObject[grassUpdate]!=null)
		{
		
		// Scale rises linearly from 0.1 at planting to 1 after grassGrowTime and is clamped there.
		// With grassGrowTime 3600 and age 1800 it is 0.55, and height z is grassHeight*scale.
		float scale=0.1f+(float)(systemTime-grassPlantedTime[grassUpdate])/(float)grassGrowTime*0.9f;
		if(scale>1)
		{scale=1;}
		
		grassScale.x=60;grassScale.y=60;grassScale.z=grassHeight[grassUpdate]*scale;
		grassObject[grassUpdate].transform.localScale=grassScale;
	    	// gIBG collects the botanical garden result over a full sweep. It is published when
	    	// grassUpdate wraps, then cleared.
	    	if(plantControl.isObjectInBotanicalGarden(grassObject[grassUpdate]))
	    	{
	    	    gIBG=true;
	    	}
		}
		grassUpdate++;
		if(grassUpdate>=totalGrass)
		{
			grassUpdate=0;
			grassInBotanicalGarden=gIBG;
			gIBG=false;
		}
		
		// With fewer than 20 slots or 20 live patches, 20 are added, and one more is always
		// planted via setRandomGrass. The next check is set 3600 later.
		if(systemTime>=rggTime)
		{
			gg=0;
			for(g=0;g<totalGrass;g++)
			{
				if(grassObject[g]!=null){gg++;}
			}
			Debug.Log("VT: Total Grass Exists = "+gg);
			if(totalGrass<20 || gg<20)
			{
				for(int a=0;a<20;a++)
				{
							Vector3 pos=findRandomOpenAreaPosition(true);
				     	  	initGrassAt((int)pos.x,(int)pos.z);
				}
			}
			rggTime=systemTime+3600;
			setRandomGrass();
		}
	}

	/// <summary>
	/// Plants one patch at a random open spot, with the bridge limit applied.
	/// </summary>
	private void setRandomGrass()
	{
		Debug.Log("VT: Set random grass");
		for(int a=0;a<1;a++)
		{
			Vector3 pos=findRandomOpenAreaPosition(true);
			initGrassAt((int)pos.x,(int)pos.z);
		}
	}

	/// <summary>
	/// Matches when both grid differences are within ±3. For x=10, grassX 13 matches and 14 does
	/// not.
	/// </summary>
	public bool grassExistsAtPos(int x,int z)
	{
		for(int i=0;i<totalGrass;i++)
		{
			if((x-grassX[i])<4 && (x-grassX[i])>-4 && (z-grassZ[i])<4 && (z-grassZ[i])>-4)
			{
				return true;
			}
		}
		return false;
	}



}
