/*
 * Drives the outdoor scene and the player's NPC interactions for the player partial class: the
 * lighting routine places hills, clouds, sky, stars, sun and moon around the camera, blends light,
 * ambient and sky-mesh colours between hourly table rows, and starts a one-time retirement when
 * the character turns 60. The tap tests choose an NPC, set npcTarget and walk the player towards
 * it, and testDialogNeeded then opens the dialog once the player is close enough. The thought
 * bubble needs initThoughtBubble before repeated showThoughtBubble calls. ptimeofday is shared
 * with setBuildingOpaque, which resets it to force the day/night light switch to run again.
 */
using UnityEngine;
using System;


public partial class PlayerBehaviourScript : MonoBehaviour
{
	void setBuildingOpaque(int i)
	{
			
		// A value of 0 marks the building as already opaque, so a repeat call does nothing.
		if (housesObscure[i]==0) return;
		housesObscure[i] = 0;

		int x,y;
		// matNum counts only the materials actually restored, so housesShaders[i,...] is read in
		// renderer-then-material order with shadow renderers left out.
		int matNum=0;
		MeshRenderer[] mc=houses[i].GetComponentsInChildren<MeshRenderer>();
		for (x=0;x<mc.Length;x++)
		{
			// Renderers whose GameObject name contains "Shadow" keep their current shader and do
			// not advance matNum.
			if (mc[x].gameObject.name.Contains("Shadow")) continue;
			for (y=0;y<mc[x].materials.Length;y++)
			{
		
				if (housesObscure[i]==0) // check each update in case this building started re-calculating aplha mid-loop!
				{
				mc[x].materials[y].shader= housesShaders[i,matNum];
				mc[x].materials[y].color = new Color(0.8f,0.8f,0.8f,1.0f);
				// Setting -1 makes the next lighting pass rerun its night-light switch, because
				// that block is skipped while timeofday equals ptimeofday.
				ptimeofday=-1;
				matNum++;
				
				}
			}
		}
	}
	

	void setLightingForTimeOfDay()
	{
	
		// Backdrop pieces sit just inside the far clip plane, so they are drawn behind the scene
		// but not clipped.
		float camOffset = maincamera.farClipPlane - 6.0f;
		// With worldScale 0.5 the hills scale to 200, the moon to 20 and the sun to 30.
		float worldScale=0.5f;
		Vector3 hillsPos = thehills.transform.position;
		hillsPos.x=cameramainpos.x;
		hillsPos.z=cameramainpos.z+camOffset;
		thehills.transform.position=hillsPos;
		thehills.transform.localScale = new Vector3(400f*worldScale,400f*worldScale,400f*worldScale);
		themoon.transform.localScale = new Vector3(40f*worldScale,40f*worldScale,40f*worldScale);
		thesun.transform.localScale = new Vector3(60f*worldScale,60f*worldScale,60f*worldScale);
		
		Vector3 deeperHills = thehills.transform.position;
		deeperHills.y=24*worldScale;
		thehills.transform.position=deeperHills;

		deeperHills.y-=12; //clouds lower...
		// Clouds sit 12 below the hills and are offset by the scrolling horizon value, so they
		// drift past the camera.
		deeperHills.x = maincamera.transform.position.x + horizonScrollXPos;
		deeperHills.z++;
		theclouds.transform.position=deeperHills;
		
		// The sky ends up 6 units behind the hills at height 22; the stars plane is one unit in
		// front of the sky.
		deeperHills.z+=5; //sky back....
		deeperHills.y+=22;
		deeperHills.x=maincamera.transform.position.x;
		horizonSky.transform.position=deeperHills;
		deeperHills.z--;
		horizonStars.transform.position=deeperHills;

		sunmoonxrot=130*worldScale;
		sunmoonyrot=80*worldScale;
		
		// Scrolls 2 units per second of smoothed frame time; adding 200 at -200 wraps the cloud
		// offset back into the range -200 to 0.
		horizonScrollXPos-=Time.smoothDeltaTime*2;
		if (horizonScrollXPos<-200) horizonScrollXPos+=200;

		Vector3 windEffect = sunlights.transform.position;
		// Moves the sun-light object 0.05 units on each call and snaps it back to 0 at -200.
		windEffect.x-=0.05f;
		if (windEffect.x<=-200) windEffect.x=0;
		sunlights.transform.position=windEffect;
		
		if (isInside && insideRoomID==ROOMIDS.ROOM) setInteriorLighting();
		
		
		if (weather==weatherType.RAINING || weather>=weatherType.RAINBOW)
		{

		} else
		{
			// When the minute has not changed since the last full pass, no fade is running and the
			// camera pitches down more than 18 degrees, the sky bodies are hidden and the rest of
			// the pass is skipped.
			if (hudcontrol.timeofdayminutes==pTimeOfDayMinutes && hudcontrol.fading==0)
			{
				if (maincamera.transform.rotation.eulerAngles.x>18 && !forceSuccession) 
				{
					themoon.SetActive(false);
					thesun.SetActive(false);
					shootingStar.SetActive(false);
					for (int n=0;n<6;n++) stars[n].SetActive(false);
					return;
				}
			}
		}
		
		// The succession flag makes this run only once: the stats menu opens, a retire event is
		// sent with days played, portrait count and whether a child was adopted, and every NPC
		// loses best-friend and pending-gift state.
		if (!checkForTimeCheat)
		{
			// if players character is 60 days old or more then they should get a retirement event! NB which will impact various things!
			if ((playerOPC.cg!=null &&  playerOPC.cg.age>=60) || forceSuccession)
			{
				forceSuccession = false;
				
				if (!succession)
				{
					succession=true;
										
					hudcontrol.closeTheUI();
					hudcontrol.menuActivated=11; //stats screen
					
                    // diagnostics...
                    if (childAdopted)
                    {
                        swrve.sendCustomEvent("VT.GENERATIONS.RETIRE", "days", getTotalDaysPlayed(), "generation", "" + portraitGrabber.totalPortraits, "successor", "TRUE");
                    }
                    else
                    {
                        swrve.sendCustomEvent("VT.GENERATIONS.RETIRE", "days", getTotalDaysPlayed(), "generation", "" + portraitGrabber.totalPortraits, "successor", "FALSE");
                    }

					Debug.Log ("VT: Succession!!");
					for (int i=0;i<totalNPCs;i++)
					{
						if (otherCharacters[i]!=null)
						{
							otherCharacters[i].GetComponent<NPCControl>().isBestie=false;
							otherCharacters[i].GetComponent<NPCControl>().dailyGiftPending=false;
						}
					}
				}
				
			}
		}
		
		// Stored after the early-return test, so the next call compares against the minute of this
		// full pass.
		pTimeOfDayMinutes=hudcontrol.timeofdayminutes;
		
		float fromR;
		float fromG;
		float fromB;
		
		float toR;
		float toG;
		float toB;
		
		// MOON AND SUN FIRST....
		
		Vector3 sunpos=thesun.transform.position;
		Vector3 moonpos=themoon.transform.position;

		
		
		// A negative hour leaves sun, moon and colours untouched for this call.
		if (hudcontrol.timeofdayhours<0) return;
		
		// Minutes since midnight, e.g. 06:30 gives 390.
		float newPos = hudcontrol.timeofdayhours*60 + hudcontrol.timeofdayminutes;

		// stars!
		if (hudcontrol.timeofdayhours<5 || hudcontrol.timeofdayhours>20)
		{
			// Stars show from 21:00 to 04:59 at fixed offsets from the camera x; twinkle phase
			// gains 120 degrees per second, so each scale swings through sin times 5 over a
			// 3-second cycle.
			for (int i=0;i<6;i++)
			{
				stars[i].SetActive(true);
				Vector3 starpos = new Vector3(maincamera.transform.position.x + starsx[i], starsy[i], horizonStars.transform.position.z - 1);
				stars[i].transform.position=starpos;
				starstwinkle[i]+=Time.smoothDeltaTime*120;
				float vo = Mathf.Sin (starstwinkle[i]*Mathf.Deg2Rad)*5;
				Vector3 starsscale = new Vector3 (vo,vo,vo);
				stars[i].transform.localScale=starsscale;
			}
			
			// SHOOTING STAR!!
			shootingStar.SetActive(true);
			// A new shooting star starts when the timer is unset or has passed, and the next one
			// is due 2 to 6 seconds later.
			if (timeToNextShootingStar==0 || timeToNextShootingStar<Time.time)
			{
				timeToNextShootingStar = Time.time+2+UnityEngine.Random.value*4;
				shootingStarLifeTime=150;
				shootingStarXPos=0;
				shootingStarYPos=0;
				// Start tilt is between -70 and 70 degrees, start x between -70 and 70, start y
				// 40.
				shootingStarStartRot=70-UnityEngine.Random.value*140;
				Quaternion qq = shootingStar.transform.rotation;
				Vector3 az = qq.eulerAngles;
				az.z=shootingStarStartRot;
				qq.eulerAngles=az;
				shootingStar.transform.rotation=qq;
				shootingStarAlpha=1;
				shootingStarYPos=40;
				shootingStarXPos=-70+UnityEngine.Random.value*140;
			}
			
			if (shootingStarLifeTime>0) 
			{
				// Moves 45 units per second along the tilt direction; life falls 100 per second
				// from 150, so alpha fades from 1 to 0 over about 1.5 seconds.
				shootingStar.transform.position = new Vector3(shootingStarXPos,shootingStarYPos,horizonStars.transform.position.z-1);
				shootingStarXPos+= Mathf.Sin (shootingStarStartRot*Mathf.Deg2Rad)*45*Time.smoothDeltaTime;
				shootingStarYPos-= Mathf.Cos (shootingStarStartRot*Mathf.Deg2Rad)*45*Time.smoothDeltaTime;
				shootingStar.GetComponent<Renderer>().material.color=new Color(20,2,2,shootingStarAlpha);
				shootingStarLifeTime-=100*Time.smoothDeltaTime;
				shootingStarAlpha = shootingStarLifeTime/150;
			}
		}
		else
		{
			for (int i=0;i<6;i++)
			{
				stars[i].SetActive(false);
			}
			shootingStar.SetActive(false);
		}
		
		if (hudcontrol.timeofdayhours>=19 && hudcontrol.timeofdayhours<20)
		{		
			horizonStars.SetActive(true);
			// From 19:00 to 19:59 stars fade in and sky and cloud banks fade out: minutes*4/240
			// equals minutes/60, so 19:30 gives alpha 0.5.
			horizonStars.GetComponent<Renderer>().material.color=new Color(1,1,1,(hudcontrol.timeofdayminutes*4)/240f);
			horizonSky.GetComponent<Renderer>().material.color=new Color(1,1,1,((60-hudcontrol.timeofdayminutes)*4)/240f);
			horizonCloudBank1.GetComponent<Renderer>().material.color=new Color(0.8f,0.8f,0.8f,((60-hudcontrol.timeofdayminutes)*4)/240f);
			horizonCloudBank2.GetComponent<Renderer>().material.color=new Color(0.8f,0.8f,0.8f,((60-hudcontrol.timeofdayminutes)*4)/240f);

		}

		// The sky plane and clouds are off from 20:00 to 03:59.
		if (hudcontrol.timeofdayhours>=20 || hudcontrol.timeofdayhours<4)
		{
			horizonSky.SetActive(false);
						theclouds.SetActive(false);
		}
		else
		{
			horizonSky.SetActive(true);
						theclouds.SetActive(true);
		}
		
		if (hudcontrol.timeofdayhours>=5 && hudcontrol.timeofdayhours<6)
		{		
			horizonSky.SetActive(true);
						theclouds.SetActive(true);
			// From 05:00 to 05:59 the sky and cloud banks fade in as the stars fade out, mirroring
			// the evening crossfade.
			horizonSky.GetComponent<Renderer>().material.color=new Color(1,1,1,(hudcontrol.timeofdayminutes*4)/240f);
			horizonCloudBank1.GetComponent<Renderer>().material.color=new Color(0.8f,0.8f,0.8f,(hudcontrol.timeofdayminutes*4)/240f);
			horizonCloudBank2.GetComponent<Renderer>().material.color=new Color(0.8f,0.8f,0.8f,(hudcontrol.timeofdayminutes*4)/240f);
					
			horizonStars.GetComponent<Renderer>().material.color=new Color(1,1,1,((60-hudcontrol.timeofdayminutes)*4)/240f);

		}
		
		// The stars plane stays active outside 06:00 to 18:59 so the dawn and dusk fades can use
		// it.
		if (hudcontrol.timeofdayhours>=6 && hudcontrol.timeofdayhours<19)
		{
			horizonStars.SetActive(false);
		}
		else
		{
			horizonStars.SetActive(true);
		}
		
		// Rain, snow and fog hide sun, moon, clouds and the stars group.
		if (weather==weatherType.RAINING || weather==weatherType.SNOWING || weather==weatherType.FOGGY)
		{
			thesun.SetActive(false);
			themoon.SetActive(false);
						theclouds.SetActive(false);
			
			starsAndShoot.SetActive(false);
		}
		else
		{
		
			// The moon's active state decides both bodies: they hide when the camera pitches past
			// 20 degrees and return at 20 or less.
			if (themoon.activeSelf==true)
			{
				if (maincamera.transform.rotation.eulerAngles.x>20) 
				{
					
					themoon.SetActive(false);
					thesun.SetActive(false);
				}
			}

			if (themoon.activeSelf==false)
			{
				if (maincamera.transform.rotation.eulerAngles.x<=20) 
				{
					themoon.SetActive(true);
					thesun.SetActive(true);
				}
			}
	
			starsAndShoot.SetActive(true);
		}
		
		// Maps the day onto a quarter degree per minute: 06:00 gives angle 0, so the sun is at
		// camera x minus 65 and height 0; 12:00 gives 90, putting it above the camera at height
		// 40; 18:00 gives 180, at camera x plus 65.
		newPos-=360; // roughly correct start position (goes right to left!)
		newPos*=0.25f;
		float dtX = Mathf.Cos (newPos*Mathf.Deg2Rad)*sunmoonxrot;
		float dtY = Mathf.Sin (newPos*Mathf.Deg2Rad)*sunmoonyrot;
		
		// The moon runs 180 degrees behind the sun, so at noon it sits at height -40.
		float moonPos = newPos+180;
		
		sunpos.z=cameramainpos.z+camOffset+1;
		
		sunpos.x = cameramainpos.x-dtX;
		sunpos.y = dtY;
		
		thesun.transform.position=sunpos;

		dtX = Mathf.Cos (moonPos*Mathf.Deg2Rad)*sunmoonxrot;
		dtY = Mathf.Sin (moonPos*Mathf.Deg2Rad)*sunmoonyrot;
		moonpos.z=cameramainpos.z+camOffset+1;
		moonpos.x = cameramainpos.x-dtX;
		moonpos.y = dtY;
	
		themoon.transform.position=moonpos;

calculateMoonPhase();
		
		timeofday = hudcontrol.timeofdayhours;
		
		int currentSeason = getSeason ();
		
		// timeColors holds 24 rows per season; the light colour blends linearly from this hour's
		// row to the next by minutes/60, e.g. red 0.2 to 0.8 at 30 minutes gives 0.5.
		fromR = timeColors[timeofday+(currentSeason*24)].r;
		fromG = timeColors[timeofday+(currentSeason*24)].g;
		fromB = timeColors[timeofday+(currentSeason*24)].b;
		
		// The next row is (hour+1)%23, so hour 10 pairs with 11 and hour 22 pairs with row 0.
		toR = timeColors[(timeofday+1)%23+(currentSeason*24)].r;
		toG = timeColors[(timeofday+1)%23+(currentSeason*24)].g;
		toB = timeColors[(timeofday+1)%23+(currentSeason*24)].b;
			
		Color newCol = new Color(fromR + ((toR-fromR)/60)*hudcontrol.timeofdayminutes,
											fromG + ((toG-fromG)/60)*hudcontrol.timeofdayminutes,
											fromB + ((toB-fromB)/60)*hudcontrol.timeofdayminutes);
		// Rain and rainbow-or-later weather darken the light by rainFade; snow dims it to 85%.
		if (weather==weatherType.RAINING || weather>=weatherType.RAINBOW)
		{
			newCol.r*=rainFade;
			newCol.g*=rainFade;
			newCol.b*=rainFade;
		} else if (weather==weatherType.SNOWING)
		      {
                  newCol.r *= 0.85f;
                  newCol.g *= 0.85f;
                  newCol.b *= 0.85f;
		      }
		
		if (lightningOn > 0){
			newCol.r += 0.2f;
			newCol.g += 0.2f;
			newCol.b += 0.2f;
		}
		
		// lightningOn both brightens each channel by 0.2 and multiplies the result by 1 plus its
		// value.
		sunlights.GetComponent<Light>().color = newCol*cloudRollEffect*(lightningOn + 1);
		sea1.GetComponent<Renderer>().sharedMaterial.SetColor("_horizonColor", sunlights.GetComponent<Light>().color * 0.9f);
		
		// The scum objects take a grey equal to the light's red channel, floored at 0.2 so they
		// never go fully dark.
		float scumLight = newCol.r;
		if (scumLight<0.2f) scumLight=0.2f;
		Color scumColor = new Color(scumLight,scumLight,scumLight);
		scum4.GetComponent<Renderer>().material.color = scumColor;
		scum5.GetComponent<Renderer>().material.color = scumColor;
		scum6.GetComponent<Renderer>().material.color = scumColor;
		
		fromR=skyColors[timeofday].r;
		fromG=skyColors[timeofday].g;
		fromB=skyColors[timeofday].b;
		
		toR=skyColors[(timeofday+1)%23].r;
		toG=skyColors[(timeofday+1)%23].g;
		toB=skyColors[(timeofday+1)%23].b;
		
		newCol = new Color(fromR + ((toR-fromR)/60)*hudcontrol.timeofdayminutes,
											fromG + ((toG-fromG)/60)*hudcontrol.timeofdayminutes,
											fromB + ((toB-fromB)/60)*hudcontrol.timeofdayminutes);
		// In bad weather green and blue are rebuilt from the scaled red, giving a grey sky tint.
		if (weather==weatherType.RAINING || weather>=weatherType.RAINBOW)
		{
			newCol.r*=rainFade;
			newCol.g=newCol.r*rainFade;
			newCol.b=newCol.r*rainFade;
		} else if (weather==weatherType.SNOWING)
		      {
                  newCol.r *= 0.85f;
                  newCol.g = newCol.r * 0.85f;
                  newCol.b = newCol.r * 0.85f;
		      }
		
		// Ambient follows the sky's red channel with floors of 0.45 for red/green and 0.65 for
		// blue; debug slot 5 forces bright values.
		float vnb = newCol.r*1;
		float vnx = newCol.r*1;
		if (vnb<0.45f) vnb=0.45f;
		if (vnx<0.65f) vnx=0.65f;
		if (menuControl.debugSet[5]>0)
		{
			vnb=0.85f;
			vnx=1.00f;
		}
		// outsideLight keeps the outdoor value before the indoor override to a flat 0.6.
		outsideLight=vnb;
		if (isInside) {vnb=0.6f; vnx=0.6f;}
		RenderSettings.ambientLight = new Color(vnb,vnb,vnx);

		// old time-of-day based colors...
		newCol.r*=0.8f;
		newCol.g*=0.8f;
		if (weather==weatherType.RAINING || weather==weatherType.SNOWING || weather>=weatherType.RAINBOW) newCol.b*=rainFade;
		else newCol.b*=1.2f;
		
		if (isInside) {newCol.r = 0; newCol.g = 0; newCol.b = 0;}
		
		Mesh theMesh;
		Vector3[] vertices;
		Color[] meshColors;
		// The horizon sky mesh must have at least 6 vertices; colours are written to indices 0 to
		// 5.
		theMesh = horizonSky.GetComponent<MeshFilter>().mesh;
		vertices = theMesh.vertices;
		meshColors = new Color[vertices.Length];
		
		
		// skyGradingColors holds three bands per hour: band 2 colours vertices 4 and 5, band 1
		// vertices 0 and 1, band 0 vertices 2 and 3.
		fromR=skyGradingColors[timeofday*3+2].r;
		fromG=skyGradingColors[timeofday*3+2].g;
		fromB=skyGradingColors[timeofday*3+2].b;
		
		toR=skyGradingColors[(((timeofday+1)%23))*3+2].r;
		toG=skyGradingColors[(((timeofday+1)%23))*3+2].g;
		toB=skyGradingColors[(((timeofday+1)%23))*3+2].b;
		
		newCol = new Color(fromR + ((toR-fromR)/60)*hudcontrol.timeofdayminutes,
											fromG + ((toG-fromG)/60)*hudcontrol.timeofdayminutes,
											fromB + ((toB-fromB)/60)*hudcontrol.timeofdayminutes);
		meshColors[5]=newCol;
		meshColors[4]=newCol;
		
		fromR=skyGradingColors[timeofday*3+1].r;
		fromG=skyGradingColors[timeofday*3+1].g;
		fromB=skyGradingColors[timeofday*3+1].b;
		
		toR=skyGradingColors[(((timeofday+1)%23))*3+1].r;
		toG=skyGradingColors[(((timeofday+1)%23))*3+1].g;
		toB=skyGradingColors[(((timeofday+1)%23))*3+1].b;
		
		newCol = new Color(fromR + ((toR-fromR)/60)*hudcontrol.timeofdayminutes,
											fromG + ((toG-fromG)/60)*hudcontrol.timeofdayminutes,
											fromB + ((toB-fromB)/60)*hudcontrol.timeofdayminutes);
		meshColors[0]=newCol;
		meshColors[1]=newCol;

		fromR=skyGradingColors[timeofday*3].r;
		fromG=skyGradingColors[timeofday*3].g;
		fromB=skyGradingColors[timeofday*3].b;
		
		toR=skyGradingColors[(((timeofday+1)%23))*3].r;
		toG=skyGradingColors[(((timeofday+1)%23))*3].g;
		toB=skyGradingColors[(((timeofday+1)%23))*3].b;
		
		newCol = new Color(fromR + ((toR-fromR)/60)*hudcontrol.timeofdayminutes,
											fromG + ((toG-fromG)/60)*hudcontrol.timeofdayminutes,
											fromB + ((toB-fromB)/60)*hudcontrol.timeofdayminutes);
		meshColors[2]=newCol;
		meshColors[3]=newCol;

		
		// In rain, snow or rainbow-or-later weather, entries 0 to 4 blend toward grey 0.4 by
		// (1-rainFade)*200/60: rainFade 0.85 gives 30/60, halfway.
		if (weather >= weatherType.RAINBOW || weather==weatherType.RAINING || weather==weatherType.SNOWING)
		{
			for (int n=0;n<5;n++)
			{
				newCol=meshColors[n];
				
				if (lightningOn > 0) {
					newCol.r += 0.2f;
					newCol.g += 0.2f;
					newCol.b += 0.2f;
				}
				
				fromR=newCol.r;
				fromG=newCol.g;
				fromB=newCol.b;
		
				toR=0.4f;
				toG=0.4f;
				toB=0.4f;
		
				float vdc = (1-rainFade)*200;
				
				newCol = new Color(fromR + ((toR-fromR)/60)*vdc,
											fromG + ((toG-fromG)/60)*vdc,
											fromB + ((toB-fromB)/60)*vdc);
				meshColors[n]=newCol*(lightningOn+1);
			}
		}
		
		// Lightning brightness decays by 0.05 on each call until it reaches zero or below.
		if (lightningOn>0) lightningOn-=0.05f;
		
		theMesh.colors=meshColors;

		// set day/night lights....
		if (timeofday==ptimeofday) return; // don't waste time...
		// From 19:00 to 06:59 the sun light's cookie is cleared and every non-null night light is
		// turned on; daytime only turns them off.
		if (timeofday>=19 || timeofday<=6)
		{
			sunlight.cookie=null;
			for (int n=0;n<nightlights.Length;n++) if (nightlights[n]!=null) nightlights[n].SetActive(true);
		}
		else
		{
			for (int n=0;n<nightlights.Length;n++) if (nightlights[n]!=null) nightlights[n].SetActive(false);
		}
		
		
		ptimeofday=timeofday;
		
	}
	
	/// <summary>
	/// Returns true when the tap hits the adopted child, which becomes the talk target and the
	/// player walks over; targeting and the green marker are cleared before the hit test, even on a
	/// miss.
	/// </summary>
	bool testTapOnAdoptedChild()
	{
		if (adoptedChild==null) return false;
		if (npcTarget!=null && speechDialogOn==true) return false;
		
		
		if (playerOccupied()) return false;
		otherCharacterTargeted = -1;
		disableGreenMarker();
		adoptedChildOptionMade=-1;
		// testTapOnObject returning -1 is treated as a miss; 2 is passed as the tap radius.
		if (testTapOnObject(adoptedChild.transform.position,2)!=-1)
		{
					npcTarget=adoptedChild;
					
					adoptedChild.GetComponent<NPCControl>().initTalkToPlayer(0);
					
					enableGreenMarker(adoptedChild.transform.position,0,true,1);
					initMarkers(player.transform.position,adoptedChild.transform.position);
					playMaleOrFemaleHmmm(adoptedChild.GetComponent<NPCControl>().cg,2);
					
					Debug.Log("VT: mpw 24");
					makePlayerWalkTo(adoptedChild.transform.position, true);
					
					npcTarget=adoptedChild;
					digPending=false;
					
					return true;
		}
		else
		{
			return false;
		}	
	}
	
	/// <summary>
	/// Always returns false, so the occupied checks in the tap tests never stop them.
	/// </summary>
	public Boolean playerOccupied()
	{
		return false;
	}
		
	/// <summary>
	/// Returns true while a dialog is open so the tap counts as handled; otherwise any silent
	/// target stops talking, and the first NPC hit in index order becomes the target.
	/// </summary>
	bool testTapOnOtherPlayer()
	{

		// need to end a conversation before you can click again...!!
		if (npcTarget!=null && speechDialogOn==true) return true;
		else
		if (npcTarget!=null && speechDialogOn==false) 
		{
			npcTarget.GetComponent<NPCControl>().stopTalkToPlayer();
		}

		
		if (playerOccupied()) return false;
		otherCharacterTargeted = -1;
		disableGreenMarker();
		for (int i=0;i<totalNPCs;i++)
		{
			if (otherCharacters[i]==null) continue;
			if (testTapOnObject(otherCharacters[i].transform.position,2)!=-1)
			{
				// find route to this npc...
				if (!isInside && !makePlayerWalkTo(otherCharacters[i].transform.position,true) )
					{
						Vector3 emptySpace = findNearestEmptySpaceForTarget(otherCharacters[i].transform.position,false);
						makePlayerWalkTo(emptySpace,true);
					}
					else
					{
						makePlayerWalkTo(otherCharacters[i].transform.position,true);
					}


					otherCharacterTargeted=i;

					npcTarget=otherCharacters[i];
					
					playMaleOrFemaleHmmm(otherCharacters[i].GetComponent<NPCControl>().cg,-1);
					otherCharacters[i].GetComponent<NPCControl>().initTalkToPlayer(0);

					enableGreenMarker(otherCharacters[i].GetComponent<NPCControl>().transform.position,0,true,1);
					initMarkers(player.transform.position,otherCharacters[i].GetComponent<NPCControl>().transform.position);
					
					Debug.Log("VT: mpw 25");
					npcTarget=otherCharacters[i];
					digPending=false;
					
					// Starting a conversation cancels pending dig, axe, net and machete actions
					// and disables all tools.
					axePending=false;
					netPending=false;
					machetePending=false;
					hudcontrol.disableAllTools();
			
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Works only while the adoption woman is active and no dialog is open; a different previous
	/// target is told to stop talking.
	/// </summary>
	bool testTapOnAdoptionWoman()
	{
		if (!adoptionWoman.activeSelf) return false;
		if (npcTarget!=null && speechDialogOn==true) return false;
		if (playerOccupied()) return false;
		

			if (testTapOnObject(adoptionWoman.transform.position,2)!=-1)
			{
				if (npcTarget!=null && npcTarget!=adoptionWoman)
				{
					npcTarget.GetComponent<NPCControl>().stopTalkToPlayer();
				}
				
				npcTarget=adoptionWoman;
				
				// what should she say?
				
				int whatToSay = PreviewLabs.PlayerPrefs.GetInt("AWTP")-1;
				
				// The stored "AWTP" preference minus one selects her opening line.
				adoptionWoman.GetComponent<NPCControl>().initTalkToPlayer(whatToSay);
				enableGreenMarker(adoptionWoman.GetComponent<NPCControl>().transform.position,0,true,1);
				initMarkers(player.transform.position,adoptionWoman.transform.position);
				playMaleOrFemaleHmmm(adoptionWoman.GetComponent<NPCControl>().cg,4);
				
				makePlayerWalkTo(adoptionWoman.transform.position,true);
				
				npcTarget=adoptionWoman;
				digPending=false;
				return true;
			}
			else
			{
				return false;
			}
		
	}
	
	/// <summary>
	/// Starts the bubble deflated with text and icon hidden; the 4-second expiry counts from here,
	/// including the inflation time.
	/// </summary>
	void initThoughtBubble()
	{
		thoughtBubbleOn=true;
		speechBubbleThought.enabled=true;
		speechBubbleThoughtText.enabled=false;
		speechBubbleThoughtIcon.enabled=false;

		thoughtBubblePhase=0;
		inflateThoughtBubble=0;
		
		showThoughtBubbleTime=Time.time+4;
	}
	
	public void turnThoughtBubbleOff()
	{
		thoughtBubbleOn=false;
		speechBubbleThought.enabled=false;
		speechBubbleThoughtText.enabled=false;
		speechBubbleThoughtIcon.enabled=false;
	}
	
	/// <summary>
	/// Repositions the bubble from the player's head screen position every call, scaling offsets
	/// and size by the touch adjustments, and refetches the thought text.
	/// </summary>
	void showThoughtBubble()
	{
		Vector3 thoughtBubblePosition = maincamera.WorldToScreenPoint(playerOPC.playerhead.transform.position);

		Rect thoughtBubbleRect;
		
		float bubbleSpeed = Time.smoothDeltaTime*20;
		thoughtBubbleRect = new Rect(thoughtBubblePosition.x+ (8*touchxadj),thoughtBubblePosition.y- (110*touchyadj),320*inflateThoughtBubble*touchxadj,320*inflateThoughtBubble*touchyadj);
		this.speechBubbleThought.pixelInset = thoughtBubbleRect;
		
		thoughtBubbleRect = new Rect(thoughtBubblePosition.x+(232*touchxadj),thoughtBubblePosition.y,64*touchxadj,64*touchyadj);
		speechBubbleThoughtIcon.pixelInset = thoughtBubbleRect;
		
		speechBubbleThoughtText.pixelOffset= new Vector2(thoughtBubblePosition.x + 40*touchxadj,thoughtBubblePosition.y+(152*touchyadj));
		speechBubbleThoughtText.fontSize=(int)(30*touchxadj);
		speechBubbleThoughtText.text=dialogControl.getThought(thoughtBubbleObjectName, thoughtBubbleType);
		
		if (thoughtBubblePhase==0)
		{
			if (inflateThoughtBubble<1.0f)
			{
				// Inflation grows 20 per second, so the bubble reaches full size in about 0.05
				// seconds, then text and icon appear and phase 1 waits for the expiry.
				inflateThoughtBubble+=bubbleSpeed;
				if (inflateThoughtBubble>=1)
				{
					inflateThoughtBubble=1;
					speechBubbleThoughtText.enabled=true;
					speechBubbleThoughtIcon.enabled=true;
					thoughtBubblePhase=1;
				}
			}
			else
			{
				thoughtBubblePhase++;
			}
		}
		else if (thoughtBubblePhase==1)
		{
			if (showThoughtBubbleTime<Time.time)
			{
				turnThoughtBubbleOff();
			}
		}
	}
	
	/// <summary>
	/// Does nothing without a target or with a dialog already open.
	/// </summary>
	public void testDialogNeeded(float talkDistance)
	{
		if (npcTarget==null) return;
		Vector3 talkVec = player.transform.position;
		
		if (speechDialogOn) return;
		
		float bubbleSpeed = Time.smoothDeltaTime*60;
		
		Vector3 npcVec = npcTarget.transform.position;
		
		// Dialog starts when within talkDistance, or at once inside any room but the NPC room
		// unless the target is the adopted child or the museum curator.
		if (Vector3.Distance( talkVec, npcVec) < talkDistance || (isInside && insideRoomID!=ROOMIDS.NPC_ROOM && npcTarget!=adoptedChild && npcTarget!=museumCurator.museumCurator.gameObject))
		{
			dialogSpeechControl.destroySpeechBubbles();
			
			speechDialogOn=true;
			
			smoothCameraToNormalPosition=true;
			
			// The player is stopped and marked as arrived so it does not keep walking during the
			// dialog.
			playerOPC.forceStop=true;
			playerOPC.speed=0;
			timeToSpeechDialogAppear = Time.time+0;
			
			disableGreenMarker();
			
			playerOPC.setTargetReached(); // not going anywhere we might be automating again!
			// The curator also receives its current talk phase after dialog setup.
			if (npcTarget==museumCurator.museumCurator.gameObject)
			{
				initialiseDialog();
				museumCurator.museumCurator.initTalkToPlayer(museumCurator.talkPhase);
			}
			else
			{
				initialiseDialog();
			}
			
			dragMap=false;
			
			// Camera nudge is -1 when the NPC is more than 1 unit left, 1 when more than 1 right,
			// else 0; e.g. NPC x 3 and player x 3.5 gives 0 with playerSpeechPosition 1.
			speechAdjustCameraX=0;
			if (npcTarget.GetComponent<NPCControl>().transform.position.x<player.transform.position.x-1)
			{
				speechAdjustCameraX=-1;
			}
			if (npcTarget.GetComponent<NPCControl>().transform.position.x>player.transform.position.x+1)
			{
				speechAdjustCameraX=1;
			}
			
			if (npcTarget.GetComponent<NPCControl>().transform.position.x<player.transform.position.x)
			{
				playerSpeechPosition=1;
			}
			else
			{
				playerSpeechPosition=-1;
			}
		}
	}

    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool getGlobalUrgentState()
    {
        return false;
    }

    /// <summary>
    /// Clears timeSinceLastPlayed and logs the reset.
    /// </summary>
    public void resetGlobalUrgentState()
    {
        timeSinceLastPlayed = 0;
        Debug.Log("VT: GLOBAL URGENT UNSET");
    }
	
	/// <summary>
	/// Maps the NPC's favour type to its icon table and indexes it with favourObject; tools use
	/// texture set 0, furniture set 3, and unlisted types fall back to insect icons.
	/// </summary>
	public UnityEngine.Texture getNPCFavourObject(NPCControl npc)
	{
		switch (npc.favourType)
		{
			case NPCControl.favourTypes.BUG: return aic.insectUIIcons[npc.favourObject]; 
			case NPCControl.favourTypes.MINERAL: return mineralControl.mineralUIIcons[npc.favourObject];
			case NPCControl.favourTypes.PLANT: return plantControl.plantTextures[npc.favourObject];
			case NPCControl.favourTypes.SEED: return plantControl.seedTextures[npc.favourObject];
			case NPCControl.favourTypes.TOOL: return hudcontrol.getToolTexture(0, npc.favourObject);
			case NPCControl.favourTypes.FURNITURE: return hudcontrol.getToolTexture(3,npc.favourObject);
			default: return aic.insectUIIcons[npc.favourObject];
		}
	}
	
	/// <summary>
	/// Same mapping as the favour lookup, driven by taskType and taskObject.
	/// </summary>
	public UnityEngine.Texture getNPCTaskObject(NPCControl npc)
	{
		switch (npc.taskType)
		{
			case NPCControl.favourTypes.BUG: return aic.insectUIIcons[npc.taskObject]; 
			case NPCControl.favourTypes.MINERAL: return mineralControl.mineralUIIcons[npc.taskObject];
			case NPCControl.favourTypes.PLANT: return plantControl.plantTextures[npc.taskObject];
			case NPCControl.favourTypes.SEED: return plantControl.seedTextures[npc.taskObject];
			case NPCControl.favourTypes.TOOL: return hudcontrol.getToolTexture(0, npc.taskObject);
			case NPCControl.favourTypes.FURNITURE: return hudcontrol.getToolTexture(3,npc.taskObject);
			default: return aic.insectUIIcons[npc.taskObject];
		}
	}
	
	/// <summary>
	/// Fills only slot 0 of playerDialog with the player's salutation.
	/// </summary>
	public void getPlayerDialog()
	{
		playerDialog[0]=dialogControl.getPlayerSalutation();
	}
	
}
