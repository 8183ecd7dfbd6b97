/*
 * Manages the town's residents and the daily event. initNewNPC spawns a townsperson (up to ten),
 * gives them a house, generates and saves their room furniture and can play an arrival cutscene.
 * killNPC and npcLeavesTown remove one resident, put their house up for sale and close the gap in
 * otherCharacters. testNewNPCArrival compares town beauty with thresholds from nextNPCBeautyLevel
 * to trigger an arrival or a departure, allowing only one while the "NPCReady" preference is 2.
 * createDailyEvent picks an event type, count, location and reward, createDailyEventSub spawns it,
 * saveDailyEvent/restoreDailyEvent persist it, and reduceSwarmTotal counts each cleared item down
 * to the payout.
 */
using UnityEngine;
using System;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public partial class PlayerBehaviourScript : MonoBehaviour {

	/// <summary>
	/// Hides the adoption woman and removes every adoption child except the adopted one, then
	/// deletes the saved key and refreshes otherNPCs.
	/// </summary>
	public void deleteAdoptionWoman(){
		adoptionWoman.GetComponent<NPCControl>().cg.gameObject.SetActive(false);
		adoptionWoman.SetActive(false);
		
		for (int i=0; i<totalAdoptionChildren; i++){
			if (adoptedChild == adoptionChildren[i]){
				continue;
			}
			// Deactivating before Destroy matters because Destroy only takes effect at the end of
			// the frame, while FindGameObjectsWithTag skips inactive objects, so the otherNPCs
			// refresh below already leaves these children out.
			adoptionChildren[i].SetActive(false);
			adoptionChildren[i].GetComponent<NPCControl>().cg.gameObject.SetActive(false);
			Destroy(adoptionChildren[i]);
		}
		
		PlayerPrefs.DeleteKey("ADOPTIONWOMAN");
		otherNPCs = GameObject.FindGameObjectsWithTag("NPC");
	}

	public void setOtherNPCs(){
		otherNPCs = GameObject.FindGameObjectsWithTag("NPC");
	}

	/// <summary>
	/// Plays one of five voice clips, chosen at random unless p is 0 or more. Callers must keep p
	/// within 0–4 so the index stays inside the gender's block.
	/// </summary>
	public void playMaleOrFemaleHmmm(CharacterGeneration cg, int p){
		int rn = (int)(UnityEngine.Random.value * 5);
		if (p >= 0){
			rn = p;
		}
		
		// Pitch rises for characters under 16: age 8 gives 1 + 8/16 = 1.5, age 0 gives 2, and 16
		// or older stays at 1.
		float y = 1f;
		if (cg.age < 16){
			y = 1f + ((16f - cg.age) / 16f);
		}
		
		if (cg.npcGender == CharacterGeneration.gender.MALE){
			// The pitch is set on the clip's source before it plays, so it applies to this
			// playback. Male clips start at slot 64 and female clips at 69, five slots each.
			sfx.soundfx[64 + rn].pitch = y;
			sfx.playSoundFX((SoundFXController.fx)(64 + rn));
		}
		else{
			sfx.soundfx[69 + rn].pitch = y;
			sfx.playSoundFX((SoundFXController.fx)(69 + rn));
		}
	}
	
	/// <summary>
	/// Uses totalNPCs as the slot index for the new character throughout and increments it only at
	/// the end, so every step below writes to the same slot.
	/// </summary>
	public void initNewNPC(bool intro){
		if (totalNPCs >= 10){
			return;
		}
		
		// restoreBuilding stays true only for an intro arrival that needed a brand-new house.
		// Reusing a for-sale house clears it.
		bool restoreBuilding = intro;
		
		Debug.Log("VT: Init new NPC!");
		otherCharacters[totalNPCs] = Instantiate(NPC) as GameObject;
		otherCharacters[totalNPCs].SetActive(true);
		if (UnityEngine.Random.value < 0.5f){
			otherCharacters[totalNPCs].GetComponent<NPCControl>().initNPC(true, false, null, false);
		}
		else{
			otherCharacters[totalNPCs].GetComponent<NPCControl>().initNPC(false, false, null, false);
		}
		// Personality cycles with the slot: slot 0 gets 1, slot 2 gets 3, slot 3 wraps to 0
		// because (3+1) & 3 = 0.
		otherCharacters[totalNPCs].GetComponent<NPCControl>().personality = (NPCControl.personalityType)(((totalNPCs+1) & 3));
		// Both preferences are random integers from 0 to 3.
		otherCharacters[totalNPCs].GetComponent<NPCControl>().favourPref = (int)(UnityEngine.Random.value * 4);
		otherCharacters[totalNPCs].GetComponent<NPCControl>().payoutPref = (int)(UnityEngine.Random.value * 4);
		
		int[] startPos = getRandomWalkToPosition(false);
		otherCharacters[totalNPCs].GetComponent<NPCControl>().transform.position = new Vector3(startPos[0], 0.15f, startPos[1]);
		
		mayorAdoptionControl.setRandomCharacter(otherCharacters[totalNPCs].GetComponent<NPCControl>().cg);
		
		// Finds the first house marked for sale. If there is none, i ends at houses.Length and a
		// new house is added instead.
		int i;
		for (i=0; i<tfc.houses.Length; i++){
			if (tfc.housesForSale[i] > 0){
				break;
			}
		}
		if (i < tfc.houses.Length){
			otherCharacters[totalNPCs].GetComponent<NPCControl>().bp = tfc.setHouseOwner(i, totalNPCs);
			restoreBuilding = false;
		}
		else{
			otherCharacters[totalNPCs].GetComponent<NPCControl>().bp = tfc.addNewHouse(-1, 0, ((int)(UnityEngine.Random.value * 5)), ((int)(UnityEngine.Random.value * 5)), ((int)(UnityEngine.Random.value * 5)), -1, totalNPCs);
		}
		
		// Houses are saved right after the assignment so the new owner is persisted before the
		// room is generated.
		tfc.saveHouses();
		// The room layout is saved under the character's name, so room data is tied to that name.
		createRandomRoomContents(otherCharacters[totalNPCs].GetComponent<NPCControl>().characterName);
		
		if (intro){
			if (restoreBuilding){
				tfc.restoreHouse(otherCharacters[totalNPCs].GetComponent<NPCControl>().bp.plotNumber);
			}
			// The arrival cutscene places the newcomer 10 units in front of their house on the z
			// axis and replaces *npcName in the arrival text.
			Vector3 t = otherCharacters[totalNPCs].GetComponent<NPCControl>().bp.transform.position;
			t.z -= 10;
			otherCharacters[totalNPCs].GetComponent<NPCControl>().transform.position = t;
			string n = dialogControl.dt.newArrival;
			n = n.Replace("*npcName", otherCharacters[totalNPCs].GetComponent<NPCControl>().characterName);
			initCutscene(CUTSCENE_NEW_NPC, otherCharacters[totalNPCs].GetComponent<NPCControl>().bp.transform.position, n, 5f);
		}
		
		totalNPCs++;
	}
	
	/// <summary>
	/// Does nothing when three or fewer residents remain, or when a death is already recorded in
	/// "NPCDiedGender".
	/// </summary>
	public void killNPC(NPCControl npc){
		if (totalNPCs <= 3){
			return;
		}
		if (PlayerPrefs.GetInt("NPCDiedGender") > 0){
			return;
		}
		
		// The gender is stored plus one, so a stored 0 means no death has been recorded.
		PlayerPrefs.SetInt("NPCDiedGender", ((int)npc.cg.npcGender + 1));
		PlayerPrefs.SetString("NPCDiedName", npc.characterName);
		
		int i;
		// Finds the slot that holds this NPC.
		for (i=0; i<totalNPCs; i++){
			if (otherCharacters[i].GetComponent<NPCControl>() == npc){
				break;
			}
		}
		
		Debug.Log(npc.characterName + " DIED!!");
		
		tfc.setHouseForSale(otherCharacters[i].GetComponent<NPCControl>().bp.plotNumber);
		
		Destroy(otherCharacters[i].GetComponent<NPCControl>().cg.gameObject);
		Destroy(otherCharacters[i]);
		
		// Shifts later slots down one place. For example, with 5 residents and i = 2, slots 2 and
		// 3 take 3 and 4. Slot 4 keeps a duplicate reference but falls outside the count after the
		// decrement.
		for (int j=0; j<totalNPCs-1; j++){
			if (j >= i){
				otherCharacters[j] = (GameObject)otherCharacters[j+1];
			}
		}
		
		totalNPCs--;
		
		swrve.sendCustomEvent("VT.POPULATION.DECREASE", "population", "" + totalNPCs,"days",getTotalDaysPlayed(),"generation", "" + portraitGrabber.totalPortraits, "cause", "Death");
	}
	
	/// <summary>
	/// Picks the resident with the lowest heartScale who is not a bestie. Because the comparison is
	/// strict, a tie keeps the earlier slot. If every resident is a bestie, next stays -1 and
	/// nobody leaves.
	/// </summary>
	public void npcLeavesTown(){
		if (totalNPCs <= 3){
			return;
		}
		
		float lowestHeart = 999;
		int next = -1;
		for (int i=0; i<totalNPCs; i++){
			NPCControl npcControl = otherCharacters[i].GetComponent<NPCControl>();
			if (npcControl.isBestie){
				continue;
			}
			if (npcControl.heartScale < lowestHeart){
				lowestHeart = npcControl.heartScale;
				next = i;
			}
		}
		if (next == -1){
			return;
		}
		
		int i2 = next;
		string n = dialogControl.dt.npcLeaves;
		n = n.Replace("*npcName", otherCharacters[i2].GetComponent<NPCControl>().characterName);
		// The cutscene is started before the objects are destroyed, while the house position can
		// still be read through the resident.
		initCutscene(CUTSCENE_OLD_NPC, otherCharacters[i2].GetComponent<NPCControl>().bp.transform.position, n, 5f);
		tfc.setHouseForSale(otherCharacters[i2].GetComponent<NPCControl>().bp.plotNumber);
		
		Destroy(otherCharacters[i2].GetComponent<NPCControl>().cg.gameObject);
		Destroy(otherCharacters[i2]);
		
		// Reuses next as the loop variable for the same left shift as in killNPC, starting from
		// the departed slot i2.
		for (next=0; next<totalNPCs-1; next++){
			if (next >= i2){
				otherCharacters[next] = (GameObject)otherCharacters[next+1];
			}
		}
		
		totalNPCs--;
		
		swrve.sendCustomEvent("VT.POPULATION.DECREASE", "population", "" + totalNPCs,"days",getTotalDaysPlayed(),"generation", "" + portraitGrabber.totalPortraits, "cause","Town Beauty Too Low");
	}
	
	public int getNextNPCTime(){
		return nextNPC;
	}
	
	public int getPrevNPCTime(){
		return prevNPC;
	}
	
	/// <summary>
	/// The threshold comes from nextNPCBeautyLevel indexed by residents beyond three, clamped at 0.
	/// With 5 residents it reads entry 2. If that entry were 100, a newcomer arrives at beauty 100
	/// or more and someone leaves at 80 or less.
	/// </summary>
	public void testNewNPCArrival(int tb){
		int index = totalNPCs - 3;
		if (index < 0){
			index = 0;
		}
		index = nextNPCBeautyLevel[index];
		nextNPC = index;
		prevNPC = index - 20;
		if (prevNPC < 0){
			prevNPC = 0;
		}
		
		Debug.Log("VT: Current beauty =  " + tb);
		Debug.Log("VT: Next NPC due at " + nextNPC);
		Debug.Log("VT: NPC leaves at " + prevNPC);
		
		// An "NPCReady" value of 2 blocks both arrival and departure until something else changes
		// that preference.
		if (PlayerPrefs.GetInt("NPCReady") == 2){
			return;
		}
		
		// Departure is checked before the food requirement, so a town short of food can still lose
		// a resident.
		if (tb <= prevNPC && totalNPCs > 3){
			PlayerPrefs.SetInt("NPCReady", 2);
			npcLeavesTown();
			portraitGrabber.pmStats[(portraitGrabber.totalPortraits - 1), PortraitGrabber.TOTALPEOPLEMOVEDOUT]++;
			return;
		}
		
		// Arrivals need at least as much available vegetables as the food total needed.
		if (availableVeg < totalFoodNeeded){
			return;
		}
		
		if (tb >= nextNPC && totalNPCs < 10){
			Debug.Log("VT: INIT NEW NPC!!");
			SwrveComponent.Instance.SDK.CurrencyGiven("population", 1);
			PlayerPrefs.SetInt("NPCReady", 2);
			initNewNPC(true);
			newNPCAvailable = false;
			portraitGrabber.pmStats[(portraitGrabber.totalPortraits - 1), PortraitGrabber.TOTALPEOPLEMOVEDIN]++;
			swrve.sendCustomEvent("VT.POPULATION.INCREASE", "population", "" + totalNPCs,"days",getTotalDaysPlayed(),"generation", "" + portraitGrabber.totalPortraits);
			// totalNPCs has already been incremented by initNewNPC, so the boutique opens when the
			// seventh resident arrives while it is still boarded up.
			if (totalNPCs == 7 && boutiqueBoardedUp){
				PlayerPrefs.SetInt("Boutique", 1);
				boutiqueBoardedUp = false;
				generatedTown.boutiqueOld.SetActive(false);
				generatedTown.boutiqueNew.SetActive(true);
				Vector3 b = generatedTown.boutiqueNew.transform.position;
				b.z -= 18f;
				initCutscene(0, b, dialogControl.dt.newBoutique, 20f);
			}
			PlayerPrefs.SetInt("NewNPCTime", 0);
		}
	}
	
	public bool playerHasBestie(){
		for (int i=0; i<totalNPCs; i++){
			if (otherCharacters[i].GetComponent<NPCControl>().isBestie){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Uses the device's local date. MoonAge gives a day of the cycle from 1 to 30, phases maps it
	/// to a texture index, and that index picks the moon texture.
	/// </summary>
	private void calculateMoonPhase(){
		double m = MoonAge(System.DateTime.Now.Day, System.DateTime.Now.Month, System.DateTime.Now.Year);
		int p = phases[(int)m];
		moonPhase = p;
		
		themoon.GetComponent<MeshRenderer>().material.mainTexture = moons[p];
	}
	
	/// <summary>
	/// Integer Julian day number. Months are shifted so March becomes 0: January and February
	/// become months 10 and 11 of the previous year because (12 - m) / 10 is 1 only for m of 1 or
	/// 2.
	/// </summary>
	private int JulianDate(int d, int m, int y){
		int mm, yy;
		int k1, k2, k3;
		int j;

		yy = y - (int)((12 - m)/10);
		mm = m + 9;
		if (mm >= 12){
			mm = mm - 12;
		}
		// k1 counts whole days of years from year -4712, k2 counts days for the months since
		// March, and k3 is the century leap-year correction.
		k1 = (int)(365.25 * (yy + 4712));
		k2 = (int)(30.6001 * mm + 0.5);
		k3 = (int)((int)((yy/100) + 49) * 0.75) - 38;
		
		j = k1 + k2 + d + 59;
		// The century correction applies only to day numbers past 2299160, where the Gregorian
		// calendar applies.
		if (j > 2299160){
			j = j - k3;
		}
		return j;
	}
	
	/// <summary>
	/// Divides the day number by the mean synodic month of 29.53059 days and keeps the fraction as
	/// the position in the cycle.
	/// </summary>
	private double MoonAge(int d, int m, int y){
		int j = JulianDate(d, m, y);
		double ip = 0;
		double age = 0.0;

		ip = (j + 4.867) / 29.53059;
		ip = ip - Mathf.Floor((float)ip);
		
		// Shifts the position by half a cycle (14.765295 days). For example, a fraction of 0.25
		// gives 7.38 + 14.77 = 22.15 and a final age of 23, while 0.75 gives 22.15 - 14.77 = 7.38
		// and an age of 8.
		if (ip < 0.5){
			age = ip * 29.53059 + 14.765295;
		}
		else{
			age = ip * 29.53059 - 14.765295;
		}
		
		age = Mathf.Floor((float)age) + 1;
		return (age);
	}
	
	/// <summary>
	/// Uses row 0 of the roomObjects arrays as a scratch buffer, fills it with seven pieces plus
	/// wallpaper and flooring, then saves it under the NPC's name.
	/// </summary>
	private void createRandomRoomContents(string npcName){
		Vector3 v = Vector3.zero, rotation = Vector3.zero;
		int ctr = 0;
		Quaternion q;
		
		// bedPos picks one furniture set and indexes the parallel bed, table, couch and credenza
		// arrays and their rotations. Only sets 1 and 3 get a colour theme: 0–4 for set 1, 5–7 for
		// set 3, and 0 otherwise.
		int bedPos = (int)(UnityEngine.Random.value * randomBeds.Length);
		int theme = 0;
		// rnd is 0 one time in three, which selects the normal layout. Otherwise the mirrored
		// layout below is used.
		int rnd = (int)(UnityEngine.Random.value * 3);
		if (bedPos == 1){
			theme = (int)(UnityEngine.Random.value * 5);
		}
		else if (bedPos == 3){
			theme = (int)(UnityEngine.Random.value * 3) + 5;
		}

		if (rnd == 0){
			//normal bed, couch etc
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomBeds[bedPos];
			rotation.y = randomBedRot[bedPos];
			v.x = 178f;
			v.y = 0f;
			v.z = 211.5f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomTable[bedPos];
			rotation.y = randomTableRot[bedPos];
			v.x = 180.75f;
			v.z = 213.5f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomCouch[bedPos];
			rotation.y = randomCouchRot[bedPos];
			v.x = 188f;
			v.z = 207.5f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomCredenza[bedPos];
			rotation.y = randomCredenzaRot[bedPos];
			v.x = 176.6f;
			v.z = 204.5f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			// Id 12 entries get a random type from 0 to 69 and colour 0, unlike the themed id 3
			// furniture.
			roomObjectsId[0, ctr] = 12;
			roomObjectsType[0, ctr] = (int)(UnityEngine.Random.value * 70);
			rotation.y = 270;
			v.x = 189.1f;
			v.y = 5f;
			v.z = 207.15f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = 0;
			ctr++;
		}
		else{
			//opposite bed, couch etc
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomBeds[bedPos];
			rotation.y = randomBedRot[bedPos];
			v.x = 185f;
			v.y = 0f;
			v.z = 211.5f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomTable[bedPos];
			rotation.y = randomTableRot[bedPos];
			v.x = 187.75f;
			v.z = 213.5f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomCouch[bedPos];
			rotation.y = randomCouchRot[bedPos] + -90;
			// Only x is set here, so the couch keeps the table's z of 213.5 and y of 0 in this
			// layout.
			v.x = 179f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 3;
			roomObjectsType[0, ctr] = randomCredenza[bedPos];
			rotation.y = randomCredenzaRot[bedPos] + 180;
			v.x = 188.2f;
			v.z = 204.5f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = theme;
			ctr++;
			
			roomObjects[0, ctr] = new GameObject();
			roomObjectsId[0, ctr] = 12;
			roomObjectsType[0, ctr] = (int)(UnityEngine.Random.value * 70);
			rotation.y = 90;
			v.x = 176.1f;
			v.y = 5f;
			v.z = 205.15f;
			roomObjects[0, ctr].transform.position = v;
			q = roomObjects[0, ctr].transform.rotation;
			q.eulerAngles = rotation;
			roomObjects[0, ctr].transform.rotation = q;
			roomObjectsColor[0, ctr] = 0;
			ctr++;
		}
		
		//decoration
		roomObjects[0, ctr] = new GameObject();
		roomObjectsId[0, ctr] = 12;
		roomObjectsType[0, ctr] = (int)(UnityEngine.Random.value * 70);
		rotation.y = 180;
		v.x = 187.24f;
		v.y = 5f;
		v.z = 214.5f;
		roomObjects[0, ctr].transform.position = v;
		q = roomObjects[0, ctr].transform.rotation;
		q.eulerAngles = rotation;
		roomObjects[0, ctr].transform.rotation = q;
		roomObjectsColor[0, ctr] = 0;
		ctr++;
		
		//decoration
		roomObjects[0, ctr] = new GameObject();
		roomObjectsId[0, ctr] = 12;
		roomObjectsType[0, ctr] = (int)(UnityEngine.Random.value * 70);
		rotation.y = 180;
		v.x = 178f;
		v.y = 5f;
		v.z = 214.5f;
		roomObjects[0, ctr].transform.position = v;
		q = roomObjects[0, ctr].transform.rotation;
		q.eulerAngles = rotation;
		roomObjects[0, ctr].transform.rotation = q;
		roomObjectsColor[0, ctr] = 0;
		ctr++;
		
		// Rerolls until the wallpaper is any of 0–26 except 16 and 19, and the flooring is any of
		// 0–24 except 22.
		roomWallPaper[0] = (int)(UnityEngine.Random.value * 27);
		while(roomWallPaper[0] == 16 || roomWallPaper[0] == 19){
			roomWallPaper[0] = (int)(UnityEngine.Random.value * 27);
		}
		roomFlooring[0] = (int)(UnityEngine.Random.value * 25);
		while(roomFlooring[0] == 22){
			roomFlooring[0] = (int)(UnityEngine.Random.value * 25);
		}
		
		// ctr is always 7 here: five pieces from either layout plus the two decorations.
		totalRoomObjects[0] = ctr;
		saveRoomObjects(npcName + "Room");
		saveRoomDecoration(npcName + "RoomDec");
	}
	
	public bool getIsIpad(){
		// The aspect ratio times ten, truncated, must be 13. A 4:3 screen gives 13.33, so 13,
		// while 16:9 gives 17.
		int rat = (int)(((float)Screen.width / (float)Screen.height) * 10);
		if (rat == 13){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Packs the event fields as characters, each plus one, into a fixed 16-character string.
	/// restoreDailyEvent subtracts the one again. The two explicit zeros and the unwritten tail are
	/// all '\0', so the saved string is always 16 characters long.
	/// </summary>
	public void saveDailyEvent(){
		int c = 0;
	
		char[] dailyEvent = new char[16];
		dailyEvent[c++] = (char)(swarmType + 1);
		dailyEvent[c++] = (char)(swarmTotal + 1);
		dailyEvent[c++] = (char)(swarmReward + 1);
		dailyEvent[c++] = (char)(swarmRewardSmall + 1);
		dailyEvent[c++] = (char)(swarmLocation + 1);
		
		dailyEvent[c++] = (char)0;
		dailyEvent[c++] = (char)0;
		
		string s = new string(dailyEvent);
		PlayerPrefs.SetString("DailyEvent", s);
	}
	
	public void restoreDailyEvent(){
		int c = 0;
		char[] dailyEvent = new char[16];
		
		string r = PlayerPrefs.GetString("DailyEvent");
		if (r != null){
			// Reads the first five characters in the same order saveDailyEvent wrote them.
			dailyEvent = r.ToCharArray();
			
			swarmType = dailyEvent[c++] - 1;
			swarmTotal = dailyEvent[c++] - 1;
			swarmReward = dailyEvent[c++] - 1;
			swarmRewardSmall = dailyEvent[c++] - 1;
			swarmLocation = dailyEvent[c++] - 1;
			
			// Respawns with restore set to true, so only the event types that createDailyEventSub
			// rebuilds on restore reappear.
			createDailyEventSub(swarmType, true);
		}
	}
	
	/// <summary>
	/// Clears everything an old event may have left: garbage, event plants of id PLANT29, the
	/// insect swarm, fallen-tree flags and watermelon drops.
	/// </summary>
	private void removeOldDailyEvent(){
		garbageControl.fiveOClockReset();
			
		for (int i=0; i<plantControl.totalPlants; i++){
			if (plantControl.plantObject[i] == null){
				continue;
			}
			if (plantControl.plantID[i] == (int)HUDControl.UIPlantID.PLANT29){
				Destroy(plantControl.plantObject[i]);
			}
		}
		
		aic.removeSwarm();
		
		for (int i=0; i<treeControl.totalTrees; i++){
			if (treeControl.trees[i] == null){
				continue;
			}
			treeControl.treeFallen[i] = 0;
		}
		
		for (int i=0; i<totalDroppedObjects; i++){
			if (droppedObjects[i] == null){
				continue;
			}
			if (droppedObjectID[i] == (int)(SmartTool.toolID.WATERMELON)){
				removeDroppedObject(i);
				// After each removal the scan restarts from the beginning, so the dropped-object
				// arrays are read again from the start.
				i = 0;
			}
		}
		
		swarmTotal = 0;
	}
	
	/// <summary>
	/// Removes every dropped object matching both the id and the type, restarting the scan after
	/// each removal.
	/// </summary>
	public void removeDroppedObject(int id, int type){
		for (int i=0; i<totalDroppedObjects; i++){
			if (droppedObjects[i] == null){
				continue;
			}
			if (droppedObjectID[i] == id && droppedObjectTypeID[i] == type){
				removeDroppedObject(i);
				i = 0;
			}
		}
	}
	
	public int getDailySalaryCalc(){
		// The bonus is 3 per item for the watermelon events (types 7 and 11–14 in
		// createDailyEventSub) and 2 otherwise.
		int bonus = 2;
		if (swarmType == 7 || swarmType == 11 || swarmType == 12 || swarmType == 13 || swarmType == 14){
			bonus = 3;
		}
		
		// Example: beauty 30 with 6 residents gives 60, plus 20 is 80, plus a random 5 is 85, plus
		// 10 items × 2 is 105, and times 3 gives 315. This depends on swarmTotal, so
		// createDailyEvent calls it only after setting the count.
		int tb = (getTownBeauty() * totalNPCs) / 3;
		tb = tb + 20;
		tb = tb + (int)(UnityEngine.Random.value*15);
		tb = tb + (swarmTotal * bonus);
		tb *= 3;		//challenge
		nextTBA = 0;
		return tb;
	}
	
	public void createDailyEvent(){
		int l = 0;
		int n=0;
		
		// Any location is possible once the bridge is fixed; otherwise only the first five.
		if (bridgeIsFixed){
			l = (int)(UnityEngine.Random.value * dailyEventLocations.Length);
		}
		else{
			l = (int)(UnityEngine.Random.value * 5);
		}
		n = (int)(UnityEngine.Random.value * 17);
		
		int currentSwarm = PlayerPrefs.GetInt("LastSwarmType");
		
		// When it rains, a 60% branch forces a type: 9 with a 0.33 roll, otherwise 15 if a second
		// roll is under 0.66, else 8.
		if (weather == weatherType.RAINING){
			if (UnityEngine.Random.value < 0.6f){
				n = 8;
				if (UnityEngine.Random.value < 0.33f){
					n = 9;
				}
				else if (UnityEngine.Random.value < 0.66f){
					n = 15;
				}
			}
		}
		
		// Rerolls if the type repeats yesterday's or is 5 or 6. This can also replace a rain
		// choice that equals the last type.
		while (n == currentSwarm || n == 6 || n == 5){
			n = (int)(UnityEngine.Random.value * 17);
		}
		
		swarmType = n;
		
		Vector3 v = dailyEventLocations[l];
		
		// Item counts are 16–23 for types 5 and 8–10, 8–11 for types 7 and 11–14, and 8–15 for all
		// other types.
		if (n == 5 || n == 8 || n == 9 || n == 10){
			swarmTotal = 16 + ((int)(UnityEngine.Random.value * 8));
		}
		else if (n == 7 || n == 11 || n == 12 || n == 13 || n == 14){
			swarmTotal = 8 + ((int)(UnityEngine.Random.value * 4));
		}
		else{
			swarmTotal = 8 + ((int)(UnityEngine.Random.value * 8));
		}

		swarmReward = getDailySalaryCalc();
		
		swarmLocation = l;
		
		PlayerPrefs.SetInt("LastSwarmType", swarmType);
		
		// Only marks the event as pending. Spawning happens later through createDailyEventSub.
		newDailyEventPending = true;
		Debug.Log("VT: newDailyEventPending = " + newDailyEventPending);
	}
	
	private void createDailyEventSub(int n, bool restore){
		int i;
		int ctr = swarmTotal;
		Vector3 v = dailyEventLocations[swarmLocation];
		Debug.Log("VT: Create Daily event restored " + n + " Swarm total = " + swarmTotal + " Swarm location = " + swarmLocation);
		
		// Nothing is spawned once every item has been cleared.
		if (swarmTotal == 0){
			return;
		}
	
		// On restore, types 4 to 14 are not respawned. Only insect swarms (0–3, 15 and 16) are
		// rebuilt from the saved count.
		if (restore == true){
			if (n > 3 && n < 15){
				return;
			}
		}
		
		// New events spawn two items more than swarmTotal. Once the count hits zero,
		// reduceSwarmTotal pays a small bonus for each spare item.
		if (restore == false){
			ctr += 2;
		}
		
		switch (n){
			case 0: aic.createSwarm(AllInsectControl.InsectType.KILLER_BEE, v, ctr);	break;
			case 1: aic.createSwarm(AllInsectControl.InsectType.LOCUST, v, ctr);	break;
			case 2: aic.createSwarm(AllInsectControl.InsectType.AFRICAN_COCKROACH, v, ctr);	break;
			case 3: aic.createSwarm(AllInsectControl.InsectType.HORNET, v, ctr);	break;
			case 4: plantControl.initRandomEventPlant(10f, v.x, v.z, ctr, HUDControl.UIPlantID.PLANT29);	break;
			case 7:
				for (i=0; i<ctr; i++){
					// Each watermelon drop goes to a random open position, halved and snapped to
					// the grid. The second argument of restoreDroppedObject (0–4) separates types
					// 7 and 11–14.
					Vector3 pos = findRandomOpenAreaPosition(true)/2;
					pos = getGridPos(pos);
					restoreDroppedObject((int)SmartTool.toolID.WATERMELON, 
						0, (int)pos.x, (int)pos.z, 
						true, 0, 0, 99, 0);
				}
				break;
			case 8:	garbageControl.createRandomGarbage(GarbageControl.garbageType.MUSHROOMS, v, ctr, 30);	break;
			case 9:	garbageControl.createRandomGarbage(GarbageControl.garbageType.TOADSTOOLS, v, ctr, 30);	break;
			case 10:	garbageControl.createRandomGarbage(GarbageControl.garbageType.THISTLES, v, ctr, 30);	break;
			case 11:
				for (i=0; i<ctr; i++){
					Vector3 pos = findRandomOpenAreaPosition(true)/2;
					pos = getGridPos(pos);
					restoreDroppedObject((int)SmartTool.toolID.WATERMELON, 
						1, (int)pos.x, (int)pos.z, 
						true, 0, 0, 99, 0);
				}
				break;
			case 12:
				for (i=0; i<ctr; i++){
					Vector3 pos = findRandomOpenAreaPosition(true)/2;
					pos = getGridPos(pos);
					restoreDroppedObject((int)SmartTool.toolID.WATERMELON, 
						2, (int)pos.x, (int)pos.z, 
						true, 0, 0, 99, 0);
				}
				break;
			case 13:
				for (i=0; i<ctr; i++){
					Vector3 pos = findRandomOpenAreaPosition(true)/2;
					pos = getGridPos(pos);
					restoreDroppedObject((int)SmartTool.toolID.WATERMELON,
						3, (int)pos.x, (int)pos.z, 
						true, 0, 0, 99, 0);
				}
				break;
			case 14:
				for (i=0; i<ctr; i++){
					Vector3 pos = findRandomOpenAreaPosition(true)/2;
					pos = getGridPos(pos);
					restoreDroppedObject((int)SmartTool.toolID.WATERMELON, 
						4, (int)pos.x, (int)pos.z, 
						true, 0, 0, 99, 0);
				}
				break;
			case 15: aic.createSwarm(AllInsectControl.InsectType.SLUG, v, ctr);break;
			case 16: aic.createSwarm(AllInsectControl.InsectType.BIRD_EATING_SPIDER, v, ctr);	break;
		}
	}
	
	public void reduceSwarmTotal(){
		string s = string.Empty;
		// When the count is already zero, a spare item gives a flat 5 coins instead of
		// decrementing.
		if (swarmTotal == 0){
			s = dialogControl.dt.getDailyEventNameShort(swarmType);
			if (swarmType == 7){
				hudcontrol.showMessage("You found some more " + s + " for a 5 coin bonus!", 2f, false);
			}
			else{
				hudcontrol.showMessage("You found another " + s + " for a 5 coin bonus!", 2f, false);
			}
			hudcontrol.addToCoins(5);
			SwrveComponent.Instance.SDK.CurrencyGiven("coins", 5);
			return;
		}
		
		s = dialogControl.dt.getDailyEventNameShort(swarmType);
		Debug.Log("VT: Reduce swarm total " + swarmTotal);
		swarmTotal--;
		
		// Clearing the last item fills in *name and *reward in the conclusion text, pays
		// swarmReward and stops the swarm sound.
		if (swarmTotal == 0){
			string l = dialogControl.dt.getDailyEventConclusion(swarmType);
			l = l.Replace("*name", s);
			l = l.Replace("*reward", "" + swarmReward);
			hudcontrol.showMessage(l, 3f, true);
			hudcontrol.addToCoins(swarmReward);
			SwrveComponent.Instance.SDK.CurrencyGiven("coins", swarmReward);
			sfx.stopSoundFX(SoundFXController.fx.SFX_INSECT_SWARM);
			
			swrve.sendCustomEvent("VT.TASK.COMPLETE_TASK", "taskId", dialogControl.dt.getDailyEventName(swarmType), "days", getTotalDaysPlayed(), "reward", "" + swarmReward);
			if (PlayerPrefs.GetBool("SalaryFollowup")){
				// If a salary follow-up is enabled, it is scheduled 3 × 3600 plus a random 0–3600
				// after systemTime.
				PlayerPrefs.SetLong("SalaryFollowupTime", systemTime + 3 * 3600 + (long)(UnityEngine.Random.value * 60*60));
			}
		}
		else{
			// Messages follow the type: 7 first, then 6 or 8 and above (including the 15 and 16
			// swarms), then 5, then 4. Types 0–3 credit the adopted child when the child made the
			// catch.
			if (swarmType == 7){
				hudcontrol.showMessage("You found some " + s + "! " + swarmTotal + " more to find!", 3f, true);
			}
			else if (swarmType == 6 || swarmType >= 8){
				hudcontrol.showMessage("You removed a " + s + "! " + swarmTotal + " more to go!", 3f, true);
			}
			else if (swarmType == 5){
				hudcontrol.showMessage("You collected some " + s + "! " + swarmTotal + " more to go!", 3f, true);
			}
			else if (swarmType == 4){
				hudcontrol.showMessage("You pulled up some " + s + "! " + swarmTotal + " more to go!", 3f, true);
			}
			else if (aic.insectCaughtByChild){
				hudcontrol.showMessage(adoptedChild.GetComponent<NPCControl>().characterName +" caught a " + s + "! " + swarmTotal + " more to go!", 3f, true);
			}
			else{
				hudcontrol.showMessage("You caught a " + s + "! " + swarmTotal + " more to go!", 3f, true);
			}
		}
		
		sfx.playSoundFX(SoundFXController.fx.SFX_PICKUP);
	}
	
	/// <summary>
	/// Returns the lowest index of a visible scissors drop within the distance, not necessarily the
	/// closest one, or -1 when there is none.
	/// </summary>
	public int getNearestDroppedTool(int distance){
		for (int i=0; i<totalDroppedObjects; i++){
			if (droppedObjectHidden[i]){
				continue;
			}
			if (Vector3.Distance(droppedObjects[i].transform.position, player.transform.position) < distance && droppedObjectID[i] == (int)SmartTool.toolID.SCISSORS){
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Checks only hidden dropped objects and returns the first one in range, with Vector3.zero
	/// meaning none was found.
	/// </summary>
	public Vector3 getNearestTellTale(int distance){
		for (int i=0; i<totalDroppedObjects; i++){
			if (droppedObjectHidden[i] == false){
				continue;
			}
			if (Vector3.Distance(droppedObjects[i].transform.position, player.transform.position) < distance){
				return droppedObjects[i].transform.position;
			}
		}
		return Vector3.zero;
	}
	
	public bool getNearestGrass(int distance){
		for (int i=0; i<totalGrass; i++){
			if (grassObject[i] == null){
				continue;
			}
			if (Vector3.Distance(grassObject[i].transform.position, player.transform.position) < distance){
				return true;
			}
		}
		return false;
	}

	public bool getTreeFalling(int i){
		// A tree counts as falling once its fellTree value reaches 3.
		if (treeControl.fellTree[i] >= 3f){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Stores the giver, receiver, object and type for a hand-over sequence starting at phase 0. It
	/// clears the dropped and missed flags so the previous hand-over's outcome does not carry over.
	/// </summary>
	public void initHandOverObject(GameObject from, GameObject to, int ob, int type, bool favorCompleted){
		objectHandOver = true;
		
		handOverPhase = 0;
		handOverFrom = from;
		handOverTo = to;
		handOverObject = ob;
		handOverType = type;
		isFavor = favorCompleted;
		objectHandOverDropped = false;
		objectHandOverMissed = false;
	}
}
