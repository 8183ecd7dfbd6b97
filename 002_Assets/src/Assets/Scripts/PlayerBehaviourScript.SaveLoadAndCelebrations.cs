/*
 * Runs a once-per-server-day world reset, saves and restores world state, snaps positions to the
 * build grid, and stages celebrations with fireworks. testFiveOClockReset runs only when the
 * fiveOClockReset flag is set and the stored server day differs from serverDayOfYear; it catches
 * plants up on missed days, rolls weather, interest, lottery and quests, and queues resets on
 * other controllers. saveAll packs plants, grass, holes and dropped objects into character strings
 * in PlayerPrefs, where every field is offset so no character is '\0', and '\0' ends the list;
 * loadAll walks the same layouts back in the same order. The celebration init methods set shared
 * celebration fields that updateFireworks and other per-frame code read.
 */
using UnityEngine;
using System;
using PreviewLabs;
using JsonFx.Json;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public partial class PlayerBehaviourScript : MonoBehaviour
{
	/*
	 * Script part: PlayerBehaviourScript
	 * Script part Description: 3D player object and a holder for most general purpose master variables
	 */
	/*
	 * ======= testFiveOClockReset =======
	 * General purpose global variable updates that need to occur
	 * once per day at 5 OClock.  Also a blank slate for brand new
	 * players.
	 */
	void testFiveOClockReset()
	{
		if(fiveOClockReset)
		{
			// Comparing the stored day with serverDayOfYear stops the reset from running twice on
			// one server day, even if fiveOClockReset is set again.
			long lastServerDay = PlayerPrefs.GetLong("ServerDayReset");
			if(lastServerDay == serverDayOfYear)
			{
				fiveOClockReset=false;
				return;
			}
			PlayerPrefs.SetLong("ServerDayReset", serverDayOfYear);
			Debug.Log("VT: FIVE OCLOCK RESET!!!  Server Day = "+serverDayOfYear);
			Debug.Log("VT: FIVE OCLOCK RESET!!!  Days Past = "+totalDaysPast);
			Debug.Log("VT: first play timestamp = "+firstPlayedTimeStamp); 
			
			PlayerPrefs.SetInt ("NPCDiedGender", 0);
			// The "HP" key counts consecutive days with no NPC below 9 hit points; a single hurt
			// NPC sets it to 0 before the increment, so that day stores 1.
			int healthyDays = PlayerPrefs.GetInt("HP");
			
			for(int i=0;i<totalNPCs;i++)
			{
				if(otherCharacters[i] != null)
				{
					otherCharacters[i].GetComponent<NPCControl>().fiveOClockReset();
					if(otherCharacters[i].GetComponent<NPCControl>().hitPoints<9)
					{
						healthyDays=0;
					}
				}
			}
			healthyDays++;
			PlayerPrefs.SetInt("HP",healthyDays);	//happy days
			Debug.Log("VT: No HP Loss Days = "+healthyDays);
			// The gift flag is set only on the exact days 5, 10, 15 and 30 of the streak.
			if(healthyDays==5||healthyDays==10||healthyDays==15||healthyDays==30)
			{
				PlayerPrefs.SetInt("HPGift",1);
			}
			initRandomPickups();
			long tempTime = systemTime;
			if(totalDaysPast>0)
			{
				// Catch-up starts (totalDaysPast-1) days back and steps one day per pass, clamped
				// to systemTime. With totalDaysPast=3, updatePlants sees now-2 days, now-1 day,
				// then now.
				tempTime = systemTime - (long)((totalDaysPast-1)*24*60*60);
				farmingControl.fiveOClockReset();
				treeControl.fiveOClockReset(totalDaysPast);
				for(int i=0;i<totalDaysPast;i++)
				{
					plantControl.fiveOClockReset=true;
					plantControl.updatePlants(tempTime);
					tempTime+=24*60*60;
					if(tempTime>systemTime)
					{
						tempTime=systemTime;
					}
				}
				// One batch of random plants is added per missed day, and one batch when no day
				// was missed.
				for(int i=0;i<totalDaysPast;i++)
				{
					plantControl.initRandomPlants(80,0,0,4,true);
				}
			}
			else
			{
				plantControl.initRandomPlants(80,0,0,4,true);
			}
			Debug.Log("VT: TOTAL PLANTS = "+plantControl.totalPlants);
			//Mineral and cave control
			mineralControl.spawnRandomMinerals(6+(int)(UnityEngine.Random.value*3));
			mineralControl.spawnRandomCaveMinerals(false);
			aic.spawnCaveInsects();
			
			swrve.sendUserAttributes();
			PlayerPrefs.SetBool("ResetStore",true);
			PlayerPrefs.SetBool("ResetClothes",true);
			aic.fiveOClockReset();
			qc.fiveOClockReset();
			PlayerPrefs.SetBool("ChildReadyToLearn", true);
			// A lottery flag left over from the previous reset forces today's winner display, and
			// the flag is then cleared before today's draw is decided.
			if(PlayerPrefs.GetBool("Lottery"))
			{
				townEventsControl.forceShowLotteryWinner=true;
				Debug.Log("VT: FORCE SHOW LOTTERY");
			}
			PlayerPrefs.SetBool("Lottery",false);
			// Uses the device's local clock rather than the server day: the lottery starts on the
			// first play or on Tuesday, Thursday, Saturday and Sunday, and only before 19:00 local
			// time.
			if(firstTimePlay||DateTime.Now.DayOfWeek == DayOfWeek.Tuesday || DateTime.Now.DayOfWeek == DayOfWeek.Thursday || DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday )
			{
				//start lottery for next morning
				if(System.DateTime.Now.Hour<19)
				{
					PlayerPrefs.SetBool("Lottery",true);
				}
				
			}
			// First play sets the starting keys and resets the quest line. Returning players
			// advance the "Day" counter, hide the party town and drop the old daily event.
			if(firstTimePlay)
			{
				//We're done getting first play time by this point
				isFirstDayOfPlay = true;
				dailyTaskAvailable = false;
				garbageControl.fiveOClockReset();
				PlayerPrefs.SetInt("PHI",-1);
				PlayerPrefs.SetLong("GAMESTARTTIME",systemTime);
				PlayerPrefs.SetInt("Party",1);
				PlayerPrefs.SetInt("AWTP",1);
				PlayerPrefs.SetInt("Day",1);
				qc.resetQuest();
				qc.setUpNextQuest();
				
				
			}
			else
			{
				dailyTaskAvailable = true;
				int day=PlayerPrefs.GetInt("Day");
				day++;
				PlayerPrefs.SetInt("Day",day);
				isFirstDayOfPlay = false;
				partyTown.SetActive(false);
				PlayerPrefs.SetInt("Party",0);
				generatedTown.rebuildTownSquareCollision();
			
				removeOldDailyEvent();
				qc.setUpNextQuest();
			}
			if(!firstTimePlay)
			{
				//none of this for new player
				testForNewTraveller(false);
				garbageControl.fiveOClockReset();
			}
			testAdoptionWomanDue(firstTimePlay,totalDaysPast);
			storeInteractionControl.deleteSoldItems();
			if(firstTimePlay)
			{
				setNewWeather(false);
			}
			else
			{
				setNewWeather(false);
			}
			fiveOClockReset = false;
			// Interest is paid for every missed day before the rate drifts. Example: 1000 coins,
			// stored rate 0.05 doubled by Broker to 0.1, 3 days gives 1000*0.1/7*3 = 42.86,
			// truncated to 42. A stored rate of 0 or less skips payment and restarts at 0.05.
			int coi = hudcontrol.coins;
			interestValue = PlayerPrefs.GetFloat("Interest");
			if(interestValue>0)
			{
				if(PlayerPrefs.GetBool("Broker"))
				{
					interestValue*=2;
				}
				int interest = (int)((coi*interestValue/7)*totalDaysPast);
				hudcontrol.addToCoins(interest);
				SwrveComponent.Instance.SDK.CurrencyGiven("coins", interest);
			}
			else
				interestValue = 0.05f;
			hudcontrol.fiveOClockReset();
			newNPCAvailable = true;
			interestValue= interestValue-0.002f+UnityEngine.Random.value*0.0041f;	//interest rates will vary slightly each day in a range between 3.9 and 6.1%
			if(interestValue<0.039f)
			{
				interestValue=0.039f;
			}
			if(interestValue>0.061f)
			{
				interestValue=0.061f;
			}
			// The base rate is saved before the Broker doubling, so the stored value stays within
			// the clamp and only the in-memory interestValue is doubled; loadAll reapplies the
			// doubling.
			PlayerPrefs.SetFloat("Interest",interestValue);
			if(PlayerPrefs.GetBool("Broker"))
			{
				interestValue*=2;
			}
			if(cpc.capitalProjectIsComplete(CapitalProjectsControl.capitalProjects.REPAIR_STONE_CIRCLE))
			{
				calculateMoonPhase();
				// The MoonStone flag lets the moon mineral spawn once per run of phase 3; any
				// other phase clears the flag for the next one.
				if(moonPhase==3&& PlayerPrefs.GetInt("MoonStone")!=1)
				{
					Debug.Log("VT: Spawn Moon Mineral");
					mineralControl.spawnRandomMineral(mineralControl.getRandomMineral(), new Vector3(34,0.5f,180),false,true);
					PlayerPrefs.SetInt("MoonStone",1);
					
				}
				else if(moonPhase!=3)
				{
					PlayerPrefs.SetInt("MoonStone",0);
				}
			}
			if(cpc.capitalProjectIsComplete(CapitalProjectsControl.capitalProjects.REPAIR_BEACH))
			{
				//chance to drop mineral or tree
				if(UnityEngine.Random.value<0.2f)
				{
					if(UnityEngine.Random.value<0.5f)
					{
						mineralControl.spawnRandomMineral(mineralControl.getRandomMineral(), cpc.beachDropLocations[(int)(UnityEngine.Random.value*3)],false,true);
					}
					else
					{
						dropObjectAtPos(1, plantControl.getRandomCommonSeed(),0,cpc.beachDropLocations[(int)(UnityEngine.Random.value*3)]);
					}
					
				}
			}
			PlayerPrefs.SetInt("NPCReady",1);
			dailySalaryDue = true;
			PlayerPrefs.SetBool("SalaryDue", true);
			#region Rent
			PlayerPrefs.SetBool("SalaryFollowup", true);
			PlayerPrefs.SetLong("SalaryFollowupTime",0);
			#endregion
			tfc.checkVacantHouses();
			for(int i=0;i<generatedTown.buildingPlots.Length;i++)
			{
				if(generatedTown.buildingPlots[i] != null)
				{
					generatedTown.buildingPlots[i].GetComponent<BuildingPlotControl>().setFiveOclockReset();
				}
			}
			cpc.fiveoclockreset = true;
			// Adds a day to the newest portrait's day-count stat; with no portraits nothing is
			// counted.
			if(portraitGrabber.totalPortraits>=1)
			{
				portraitGrabber.pmStats[portraitGrabber.totalPortraits-1, PortraitGrabber.TOTALDAYSOFCURRENTADMIN]++;
			}
			if(PlayerPrefs.GetInt("NewNPC")==1)
			{
				initNewNPC(true);
				PlayerPrefs.SetInt("NewNPC",0);
			}
			Debug.Log("VT: Total Days Past Since Last Play = "+totalDaysPast);
			// Clearing totalDaysPast and firstTimePlay here keeps a later reset from repeating the
			// catch-up or the first-play setup.
			totalDaysPast = 0;
			firstTimePlay=false;
		}
	}
	/*
	 * ======= setNewWeather =======
	 * Random weather changes and weather frequency
	 */
	void setNewWeather(bool forceCloudy)
	{
		// raindaycount persists between resets. Its first value is 1, with no rain; at 2 and 3
		// there is a 50% cloudy roll; from 4 on the rain/snow roll is made and the count goes back
		// to 1 whatever the outcome.
		int raindaycount = PlayerPrefs.GetInt("raindaycount");
		if(forceCloudy)
		{
			setWeather(weatherType.CLOUDY);
		}
		else
		{
			// Sunny is the default each day. The cloudy roll below can override it, so forceCloudy
			// only guarantees cloud on the count values that skip that roll.
			setWeather(weatherType.SUNNY);
		}
		sporadicRain = false;
		sporadicSnow = false;
		lightningOn=0;
		raindaycount++;

		if(raindaycount==1)
		{
			//no rain or snow on day 1
		}
		else if(raindaycount>=4)	//anything over 3 triggers rain or snow
		{
			if(UnityEngine.Random.value<0.5f)	//50% chance of rain or snow
			{
				// In winter, 66% of precipitation days snow; every other precipitation day rains,
				// half of them with thunder.
				if(getSeason()==WINTER && UnityEngine.Random.value<0.66f)
				{
					sporadicSnow = true;
				}
				else
				{
					sporadicRain = true;
					if(UnityEngine.Random.value<0.5f)	//50% chance of thunder rain
					{
						thunderStorm = true;
					}
				}
				raindaycount = 1;
			}
			else 
			{
				raindaycount = 1;
			}
		}
		else if(UnityEngine.Random.value<0.5f)	//50% chance of cloudy.   50% chance of Sunny
		{
			setWeather(weatherType.CLOUDY);
		}
		PlayerPrefs.SetInt("raindaycount",raindaycount);
		Debug.Log("VT: Weather set to "+weather);
	}

	/// <summary>
	/// Truncates x and z toward zero, then pushes any odd value one unit away from zero so both
	/// land on even grid lines. Example: 3.7 becomes 4, -3.2 becomes -4, 2.9 becomes 2. y is always
	/// left at 0.
	/// </summary>
	public Vector3 getGridPos(Vector3 hitPoint)
	{
		Vector3 gp = Vector3.zero;

		int hpx = (int)hitPoint.x;
		int hpz = (int)hitPoint.z;

		if((hpx&1)==1)	//needs to snap to grid first
		{
			if(hpx<0)
			{
				hpx-=1;
			}
			else
			{
				hpx+=1;
			}
		}
		if((hpz&1)==1)	//needs to snap to grid first
		{
			if(hpz<0)
			{
				hpz-=1;
			}
			else
			{
				hpz+=1;
			}
		}

		gp.x = hpx;
		gp.z = hpz;
		return gp;
	}
	public void restorePlants()
	{
		plantSave = PlayerPrefs.GetString("Plants");
		// A null "Plants" string seeds the world with four batches: a few near the butterflies,
		// two spread out from the origin, and some around the botanical garden position.
		if(plantSave == null)
		{
			Vector3 botPos = generatedTown.allButterflies.transform.position;
			plantControl.initRandomPlants(6,botPos.x,botPos.z,2,false);
			plantControl.initRandomPlants(80,0,0,5,false);
			plantControl.initRandomPlants(80,0,0,(int)(32+(UnityEngine.Random.value*32)),true);
			plantControl.initRandomPlants(10,generatedTown.botGardenPos.x,generatedTown.botGardenPos.z,16,true);
		}
	}	
	void saveAll()
	{
		// Nothing is saved while the mayor adoption screen is up.
		if(mayorAdoptionControl.mayorAdoptionScreenOn)
		{
			return;
		}
		int j=0;
		// One 8000-char buffer is reused for every section without clearing. Characters past the
		// two '\0' terminators can hold leftovers from an earlier section; the loaders stop at the
		// first '\0'.
		char[] testBytes = new char[8000];
		Debug.Log("VT: SAVE PLANTS TOTAL = "+plantControl.totalPlants);
		for(int i=0;i<plantControl.totalPlants;i++)
		{
			if(plantControl.plantObject[i]==null)
			{
				continue;
			}
			// Plant record, 26 chars: id+1, x, z, planted time (11), watered time (11),
			// fertilized+1.
			testBytes[j]=(char)(plantControl.plantID[i]+1);
			if(plantControl.plantObject[i].transform.position.x<0)
			{
				// Coordinates are encoded as magnitude*2, plus 1 when negative, plus 1 so the char
				// is never 0. Example: plantX=-3 gives 6+1=7, then 8; plantX=3 gives 6, then 7.
				// loadAll subtracts 1, reads the low bit as the sign and halves the result.
				testBytes[j+1]=(char)(0-plantControl.plantX[i]*2+1);
			}
			else
			{
				testBytes[j+1]=(char)(plantControl.plantX[i]*2);
			}
			testBytes[j+1]++;
			if(plantControl.plantObject[i].transform.position.z<0)
			{
				testBytes[j+2]=(char)(0-plantControl.plantZ[i]*2+1);
			}
			else
			{
				testBytes[j+2]=(char)(plantControl.plantZ[i]*2);
			}
			testBytes[j+2]++;
			j+=3; //3 bytes
			j = saveTime(testBytes,plantControl.plantedTime[i],j);
			j = saveTime(testBytes,plantControl.plantWateredTime[i],j);
			testBytes[j]=(char)(plantControl.plantFertilized[i]+1);
			j++;
		}
		testBytes[j]='\0';
		testBytes[j+1]='\0';
		String newStr = new String(testBytes);
		PlayerPrefs.SetString("Plants",newStr);
		j=0;
		for(int i=0;i<totalGrass;i++)
		{
			if(grassObject[i]==null)
			{
				continue;
			}
			// Grass and holes store the raw position, not doubled, with the same sign bit.
			// Decoding reads the low bit as the sign, so a positive odd position would come back
			// negative; the even positions from getGridPos avoid this. Example: x=-4 is stored as
			// 6 and restored as -4.
			if(grassObject[i].transform.position.x<0)
			{
				testBytes[j]=(char)(ushort)(0-grassObject[i].transform.position.x+1);
			}
			else
			{
				testBytes[j]=(char)(ushort)(grassObject[i].transform.position.x);
			}
			testBytes[j]++;
			if(grassObject[i].transform.position.z<0)
			{
				testBytes[j+1]=(char)(ushort)(0-grassObject[i].transform.position.z+1);
			}
			else
			{
				testBytes[j+1]=(char)(ushort)(grassObject[i].transform.position.z);
			}
			testBytes[j+1]++;
			j+=2;
			j=saveTime(testBytes,grassPlantedTime[i],j);  //11 bytes
		}
		testBytes[j]='\0';
		testBytes[j+1]='\0';
		newStr = new String(testBytes);
		PlayerPrefs.SetString("Grass",newStr);

		j=0;
		for(int i=0;i<totalholes;i++)
		{
			if(holes[i]==null)
			{
				continue;
			}
			if(holes[i].transform.position.x<0)
			{
				testBytes[j]=(char)(ushort)(0-holes[i].transform.position.x+1);
			}
			else
			{
				testBytes[j]=(char)(ushort)(holes[i].transform.position.x);
			}
			testBytes[j]++;
			if(holes[i].transform.position.z<0)
			{
				testBytes[j+1]=(char)(ushort)(0-holes[i].transform.position.z+1);
			}
			else
			{
				testBytes[j+1]=(char)(ushort)(holes[i].transform.position.z);
			}
			testBytes[j+1]++;
			j+=2;
		}
		testBytes[j]='\0';
		testBytes[j+1]='\0';
		newStr = new String(testBytes);
		PlayerPrefs.SetString("Holes",newStr);

		j=0;
		for(int i=0;i<totalDroppedObjects;i++)
		{
			if(droppedObjects[i]==null)
			{
				continue;
			}
			// Dropped object record, 11 chars: id+1, type+1, x, z, hidden (2) or shown (1), color,
			// two filler slots fixed at 1, used+1, room+1, count+1. Slots that could be 0 are
			// raised to 1 so they never read as the terminator.
			testBytes[j]=(char)(droppedObjectID[i]+1);
			testBytes[j+1]=(char)(droppedObjectTypeID[i]+1);
			if(droppedObjects[i].transform.position.x<0)
			{
				testBytes[j+2]=(char)(ushort)(0-droppedObjects[i].transform.position.x+1);
			}
			else
			{
				testBytes[j+2]=(char)(ushort)(droppedObjects[i].transform.position.x);
			}
			testBytes[j+2]++;
			if(droppedObjects[i].transform.position.z<0)
			{
				testBytes[j+3]=(char)(ushort)(0-droppedObjects[i].transform.position.z+1);
			}
			else
			{
				testBytes[j+3]=(char)(ushort)(droppedObjects[i].transform.position.z);
			}
			testBytes[j+3]++;
			if(droppedObjectHidden[i])
			{
				testBytes[j+4]=(char)2;
			}
			else
			{
				testBytes[j+4]=(char)1;
			}
			testBytes[j+5]=(char)(droppedObjectColor[i]);
			if(testBytes[j+5]==0)
			{
				testBytes[j+5]=(char)1;
			}
			testBytes[j+6]=(char)(0);
			if(testBytes[j+6]==0)
			{
				testBytes[j+6]=(char)1;
			}
			testBytes[j+7]=(char)(0);
			if(testBytes[j+7]==0)
			{
				testBytes[j+7]=(char)1;
			}
			testBytes[j+8]=(char)(droppedObjectUsed[i]+1);
			testBytes[j+9]=(char)(droppedObjectRoom[i]+1);
			testBytes[j+10]=(char)(droppedObjectCount[i]+1);
			j+=11;
		}
		testBytes[j]='\0';
		testBytes[j+1]='\0';
		newStr = new String(testBytes);
		PlayerPrefs.SetString("Objects",newStr);

		hudcontrol.saveUI();
		mineralControl.saveMinerals();
		museumCollections.saveCollections();
		farmingControl.saveFarming();

		j=0;
		for(int i=0;i<totalNPCs;i++)
		{
			// Each NPC appends its own record at j and returns the next free index, so NPC records
			// sit back to back in save order.
			j = otherCharacters[i].GetComponent<NPCControl>().saveNPC(testBytes,j);
		}
		testBytes[j]='\0';
		testBytes[j+1]='\0';
		newStr = new String(testBytes);
		PlayerPrefs.SetString("NPCS",newStr);
		if(childAdopted)
		{
			adoptedChild.GetComponent<NPCControl>().saveAdoptedChild();
		}
		playerOPC.saveCharacter();
		saveRoomLayout();
		savePlayerPos();
		treeControl.saveTrees();
		cpc.saveProjects();
		saveAdoptionWoman();
		menuControl.saveSettings();
		portraitGrabber.savePortraitData();
		saveDailyEvent();
		garbageControl.saveGarbage();
		if(childAdopted)
		{
			adoptedChild.GetComponent<NPCControl>().saveChildLearning();
		}
		
		if(!debugUUID)
		{
			// With debugUUID set, the stored device id is left unchanged.
			PlayerPrefs.SetString("DeviceUUID",SystemInfo.deviceUniqueIdentifier);
		}
		Debug.Log("VT: Saved Game On "+SystemInfo.deviceUniqueIdentifier);
	}
	public int saveTime(char[] testBytes, long stime, int bpos)
	{
		int i;
		// Writes the decimal digits of stime at bpos and returns the index after them. A value
		// with fewer than 11 digits becomes eleven '1' characters, which keeps the record width
		// fixed at 11 for loadTime.
		string str = String.Empty+stime;
		char[] d = str.ToCharArray();
		if(d.Length<11)
		{
			for(i=0;i<11;i++)
			{
				testBytes[bpos+i]='1';
			}
		}
		else
		{
			for(i=0;i<d.Length;i++)
			{
				testBytes[bpos+i]=d[i];
			}
		}
		return(bpos+i);
	}
	public int loadTime(char[] testBytes, int bpos)
	{
		int i;
		string str = String.Empty;
		// Always reads exactly 11 characters. The parsed value goes into the shared retTime field,
		// which callers read straight after the call; a failed parse leaves retTime at 0.
		for(i=0;i<11;i++)
		{
			str+=testBytes[bpos+i];
		}
		Int64.TryParse(str,out retTime);	
		return (bpos+i);
	}

	
	/***************
	 * load all (with object classes)
	 ***************/
	void loadAll()
	{
		int i=0;
		int j=0;
		int location;
		long stime;
		char[] testBytes = new char[16000];
		// Sections are read in the same order and with the same record widths that saveAll writes;
		// each loop stops at the first '\0' or at the end of the string.
		string str = PlayerPrefs.GetString("Plants");
		if(str!=null)
		{
			testBytes = str.ToCharArray();
			for(;j<testBytes.Length&&testBytes[j]!='\0';j++)
			{
				i = testBytes[j]-1;
				// Undoing the coordinate encoding: subtract 1, and if the low bit is set, drop it
				// and negate. Example: char 8 becomes 7, then -6, and halving gives the plant cell
				// -3.
				location = testBytes[j+1]-1;
				if((location&1)==1)
				{
					location--;
					location = 0-location;
				}
				int locationz = testBytes[j+2]-1;
				if((locationz&1)==1)
				{
					locationz--;
					locationz = 0-locationz;
				}
				j+=3;
				j=loadTime(testBytes,j);
				stime = retTime;
				j=loadTime(testBytes,j);
				long stimew = retTime;
				int water = testBytes[j+0]-1;
				plantControl.createPlant(2,i,(int)((float)location/2),(int)((float)locationz/2),stime,false,stimew,water);
			}
		}
		Debug.Log("VT: LOAD PLANTS TOTAL =  "+plantControl.totalPlants);
		str = PlayerPrefs.GetString("Grass");
		j=0;
		if(str!=null)
		{
			testBytes = str.ToCharArray();
			while(j<testBytes.Length-3&&testBytes[j]!='\0')
			{
				int loc = testBytes[j]-1;
				if((loc&1)==1)
				{
					loc--;
					loc = 0-loc;
				}
				int locz = testBytes[j+1]-1;
				if((locz&1)==1)
				{
					locz--;
					locz = 0-locz;
				}
				j+=2;
				j=loadTime(testBytes,j);
				stime = retTime;
				// The grass age passed on is systemTime minus the saved planted time. Coordinates
				// are halved, as for plants.
				createGrass(0,(int)(loc/2),(int)(locz/2),(systemTime-stime),false);
			}
		}

		str = PlayerPrefs.GetString("Holes");
		j=0;
		if(str!=null)
		{
			testBytes = str.ToCharArray();
			for(;j<testBytes.Length&&testBytes[j]!='\0';j+=2)
			{
				int loc = testBytes[j]-1;
				if((loc&1)==1)
				{
					loc--;
					loc = 0-loc;
				}
				int locz = testBytes[j+1]-1;
				if((locz&1)==1)
				{
					locz--;
					locz = 0-locz;
				}
				// Hole positions are passed without halving, matching the raw positions saveAll
				// writes.
				initHole(new Vector3(loc,0.5f,locz),true);
			}
		}
		int objectColor=0;
		str = PlayerPrefs.GetString("Objects");
		j=0;
		int peach=0;
		if(str!=null)
		{
			testBytes = str.ToCharArray();
			Debug.Log("VT: Loading objects Length = "+testBytes.Length);

			for(;j<testBytes.Length&&testBytes[j]!='\0';j+=11)
			{
				i = testBytes[j]-1;
				// The second slot is the object type, held in stime and passed as
				// restoreDroppedObject's second argument.
				stime = testBytes[j+1]-1;
				location = testBytes[j+2]-1;
				if((location&1)==1)
				{
					location--;
					location = 0-location;
				}
				int locationz = testBytes[j+3]-1;
				if((locationz&1)==1)
				{
					locationz--;
					locationz = 0-locationz;
				}
				bool hidden = false;
				if(testBytes[j+4]==2)
				{
					hidden = true;
				}
				objectColor = testBytes[j+5]-1;
				peach = testBytes[j+8]-1;
				restoreDroppedObject(i,(int)stime,(int)(location/2),(int)(locationz/2),hidden,objectColor,peach,testBytes[j+9]-1,testBytes[j+10]-1);

			}
		}
		// The rest of the restore runs after the world objects are placed, ending with the adopted
		// child's learning state.
		restoreRoomLayout();
		hudcontrol.loadHUD();
		hudcontrol.updateTimeOfDay();
		testForExistingTraveller();
		restoreNPCs();
		mineralControl.restoreMinerals();
		museumCollections.loadCollections();
		menuControl.loadOrdinances();
		mrsMottershead.loadTutorial();
		cpc.loadProjects();
		loadAdoptionWoman();
		menuControl.loadSettings();
		portraitGrabber.initPictureCanvases();
		portraitGrabber.loadPortraitData();
		otherNPCs  = GameObject.FindGameObjectsWithTag("NPC");
		restoreDailyEvent();
		garbageControl.restoreGarbage();
		qc.setUpNextQuest();
		tutorialControl.loadTutorial();
		holidayControl.getCurrentHoliday();
		farmingControl.loadFarming();
		if(childAdopted)
		{
			adoptedChild.GetComponent<NPCControl>().loadChildLearning();
		}
		if(PlayerPrefs.GetInt("Boutique")==1||TESTVERSION)
		{
			boutiqueBoardedUp = false;
			generatedTown.boutiqueOld.SetActive(false);
			generatedTown.boutiqueNew.SetActive(true);
		}
		if(PlayerPrefs.GetInt("Party")==0)
		{
			partyTown.SetActive(false);
			generatedTown.rebuildTownSquareCollision();
		}
		dailySalaryDue = PlayerPrefs.GetBool("SalaryDue");
		fb.fbFirstName = PlayerPrefs.GetString("FBFirstName");
		fb.fbLastName = PlayerPrefs.GetString("FBLastName");
		TAPTODEBUGENABLED = PlayerPrefs.GetBool("TAPTODEBUG");
		if(PlayerPrefs.GetBool("LuckyCharm"))
		{
			// Owning the lucky charm sets luckValue to 0.1. Without it luckValue is not set here.
			luckValue = 0.1f;
		}
		interestValue = PlayerPrefs.GetFloat("Interest");
		if(PlayerPrefs.GetBool("Broker"))
		{
			interestValue*=2;
		}
		// Missing Facebook names become empty strings, so later string use never sees null.
		if(fb.fbFirstName == null)
		{
			fb.fbFirstName = string.Empty;
		}
		if(fb.fbLastName == null)
		{
			fb.fbLastName = string.Empty;
		}
	}

	public void initCelebrationsAroundObject(GameObject o,bool fade)
	{
		celebrationFade = fade;
		if(fade)
		{
			hudcontrol.setFadeDown();
		}
		celebrationsOn = true;
		// A celebration runs for 20 seconds unless maintainInitialCelebration pushes the deadline
		// forward.
		celebrationsTime = Time.time+20;
		celebrationsPhase = 1;
		celebrationObject = o;
		celebrationPosDone = false;
		Debug.Log("VT: initCelebrationsAroundObject");
	}
	public void initCelebrationsAroundPosition2(Vector3 o, bool fade)
	{
		celebrationFade = fade;
		if(fade)
		{
			hudcontrol.setFadeDown();
		}
		celebrationsOn = true;
		celebrationsTime = Time.time+20;
		celebrationsPhase = 1;
		// An empty GameObject is created only to act as the celebration target at the given point.
		celebrationObject = new GameObject();
		celebrationObject.transform.position = o;
		celebrationPosDone = false;
		Debug.Log("VT: initCelebrationsAroundObject");
	}
	public void initCelebrationsAroundPosition(Vector3 o, bool fade)
	{
		int[] randNPCs = cpc.getNPCWorkers();
		celebrationFade = fade;
		if(fade)
		{
			hudcontrol.setFadeDown();
		}
		celebrationsOn = true;
		celebrationsTime = Time.time+20;
		celebrationsPhase = 1;
		celebrationObject = new GameObject();
		celebrationObject.transform.position = o;
		celebrationPos = o;
		// celebrationFade ends up true whatever fade is passed, though the HUD fade-down still
		// follows the argument.
		celebrationFade = true;
		celebrationPosDone = true;
		Debug.Log("VT: initCelebrationsAroundObject");
		int j=0;
		// The three workers from cpc.getNPCWorkers take the first three celebrate locations. Each
		// is placed only if it is non-null and its spot is walkable, then turned to face the
		// target and set to celebrate for 8 seconds.
		for(int i=0;i<3;i++)
		{
			j=randNPCs[i];
			if(otherCharacters[j] != null && j<totalNPCs)
			{
				if(pfc.getWalkable(cpc.celebrateLocations[i]))
				{
					otherCharacters[j].transform.position = cpc.celebrateLocations[i];
					otherCharacters[j].GetComponent<NPCControl>().RotateTowards2(celebrationObject.transform.position-otherCharacters[j].transform.position,100);
					otherCharacters[j].GetComponent<NPCControl>().initCelebration(Time.time+8);
				}
			}
		}
		j=0;
		// The remaining locations are filled by NPC index in ascending order, skipping the three
		// workers. j advances only when an NPC is placed, so a skipped location retries the same
		// NPC at the next spot.
		for(int i=3;i<cpc.celebrateLocations.Length;i++)
		{
			while(j==randNPCs[0]||j==randNPCs[1]||j==randNPCs[2])
			{
				j++;
			}
			
			if(otherCharacters[j] != null && j<totalNPCs)
			{
				if(pfc.getWalkable(cpc.celebrateLocations[i]))
				{
					otherCharacters[j].transform.position = cpc.celebrateLocations[i];
					otherCharacters[j].GetComponent<NPCControl>().RotateTowards2(celebrationObject.transform.position-otherCharacters[j].transform.position,100);
					otherCharacters[j].GetComponent<NPCControl>().initCelebration(Time.time+8);
					j++;
				}
			}
		}
		
	}
	public void maintainInitialCelebration()
	{
		// Resets the deadline to 20 seconds from now each time it is called, so calling it every
		// frame keeps the celebration running.
		celebrationsTime = Time.time+20;
	}	
	void updateFireworks()
	{
		// A four-step sequence with one step per second, gated by nextFirework. Step 1 bursts at
		// height 20, step 2 at height 15 shifted 10 left, step 3 pops at height 12, and step 4
		// pops at 10 shifted 4 left, then sets the sequence to 0, which stops it.
		if(fireworkSequence>0)
		{
			// Without a celebration object the sequence pauses at its current step instead of
			// ending.
			if(celebrationObject == null)
			{
				return;
			}
			Vector3 fireWhere = celebrationObject.transform.position;
			fireWhere.y = 12;
			if(nextFirework>Time.time)
			{
				return;
			}
			switch(fireworkSequence)
			{
				case 1:
					fireWhere.y = 20;
					fireworks[3].transform.position = fireWhere;
					fireworks[3].Stop();
					fireworks[3].Clear();
					fireworks[3].Emit(128);
					sfx.playSoundFX(SoundFXController.fx.SFX_FIREWORK);
					nextFirework=Time.time+1;
					fireworkSequence++;
				break;
				case 2:
					fireWhere.y=15;
					fireWhere.x-=10;
					fireworks[4].transform.position = fireWhere;
					fireworks[4].Stop();
					fireworks[4].Clear();
					fireworks[4].Emit(128);
					sfx.playSoundFX(SoundFXController.fx.SFX_FIREWORK);
					nextFirework=Time.time+1;
					fireworkSequence++;
				break;
				case 3:
					fireworks[5].transform.position = fireWhere;
					fireworks[5].Play();
					sfx.playSoundFX(SoundFXController.fx.SFX_POPPER);
					nextFirework=Time.time+1;
					fireworkSequence++;
				break;
				case 4:
					fireWhere.y-=2;
					fireWhere.x-=4;
					fireworks[5].transform.position = fireWhere;
					fireworks[5].Play();
					sfx.playSoundFX(SoundFXController.fx.SFX_POPPER);
					nextFirework=Time.time+1;
					fireworkSequence = 0;
				break;
			}
		}
	}
}
