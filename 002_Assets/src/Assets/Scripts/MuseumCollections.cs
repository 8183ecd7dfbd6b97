/*
 * Keeps the museum's bug, plant and mineral exhibits, each stored as a fixed array of slots with a
 * matching array of donated type IDs (-1 for empty) and a running count. Each donate method picks
 * a slot band from the item's rarity and fills the first empty slot in it with a new object placed
 * at that slot's jar. Update switches the room lights and beam tint for day or night only when the
 * state changes, and hides or restores the ID card around other UI. saveCollections writes the ID
 * arrays to one PlayerPrefs string, and loadCollections replays them through the donate methods
 * with the restoring flag set so no analytics events are sent.
 */
using System;
using UnityEngine;
using System.Text;

public class MuseumCollections : MonoBehaviour
{
	public enum displays
	{
		BUGS,
		PLANTS,
		MINERALS
	}

	/// <summary>
	/// Jar objects indexed by bug slot; a donated bug is placed 0.6 below the jar at the same
	/// index.
	/// </summary>
	public GameObject[] bugjars;

	public GameObject[] plantjars;

	public GameObject[] mineraljars;

	public AllInsectControl aic;

	public PlayerBehaviourScript pbs;

	public GameObject[] lights;

	public GameObject[] lightBeams;

	public GUIText objectIDText;

	public GUIText objectIDTriviaText;

	public GUITexture objectIDCard;

	public GUITexture objectIDCardTrivia;

	public GameObject[] bugs = new GameObject[60];

	public GameObject[] plants = new GameObject[30];

	public GameObject[] minerals = new GameObject[50];

	public GameObject[] mineralSparkles = new GameObject[50];

	/// <summary>
	/// Set to Time.time + 5 for the tapped slot, indexed by slot number of whichever display was
	/// tapped.
	/// </summary>
	public float[] tapped = new float[60];

	/// <summary>
	/// Donated type per bug slot, parallel to bugs; -1 marks an empty slot after Start.
	/// </summary>
	public int[] donatedBugID = new int[60];

	/// <summary>
	/// Only the first 30 entries are read or saved, matching the 30 plant slots.
	/// </summary>
	private int[] donatedPlantID = new int[60];

	private int[] donatedMineralID = new int[60];

	private int totalBugDonations;

	private int totalPlantDonations;

	private int totalMineralDonations;

	/// <summary>
	/// Scale factors against a 1024x600 layout; a 2048-wide screen gives xoff 2, doubling card
	/// widths and font size.
	/// </summary>
	private float xoff;

	private float yoff;

	public displays currentDisplay;

	private bool idTextOn;

	/// <summary>
	/// -1 means not yet applied, 0 lights off, 1 lights on; Update reapplies lighting only when the
	/// wanted state differs.
	/// </summary>
	private int lightsOn = -1;

	/// <summary>
	/// True only while loadCollections replays saved donations, so the donate methods skip their
	/// analytics events.
	/// </summary>
	private bool restoring;

	private void Start()
	{
		totalBugDonations = 0;
		totalPlantDonations = 0;
		totalMineralDonations = 0;
		for (int i = 0; i < 60; i++)
		{
			donatedBugID[i] = -1;
			donatedPlantID[i] = -1;
			donatedMineralID[i] = -1;
			tapped[i] = 0f;
		}
		xoff = (float)Screen.width / 1024f;
		yoff = (float)Screen.height / 600f;
	}

	private void Update()
	{
		// Resetting to -1 outside the museum makes the lighting apply again on the next entry.
		if (!pbs.isInside)
		{
			lightsOn = -1;
			return;
		}
		if (pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.MUSEUM_MINERALS && pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.MUSEUM_PLANTS && pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.MUSEUM_BUGS && pbs.insideRoomID != PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY)
		{
			lightsOn = -1;
			return;
		}
		if (pbs.isNight())
		{
			// Lights are turned off once at nightfall; after that lightsOn stays 0 and this block
			// is skipped.
			if (lightsOn != 0)
			{
				for (int num = 0; num < lights.Length; num++)
				{
					lights[num].SetActive(value: false);
				}
				// The lobby beam lives on material 4 of lightBeams[2]; a zero-alpha tint hides it,
				// while the plant display has no beam to change.
				if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY)
				{
					MeshRenderer[] componentsInChildren = lightBeams[2].GetComponentsInChildren<MeshRenderer>();
					componentsInChildren[0].materials[4].SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
				}
				else if (currentDisplay == displays.MINERALS)
				{
					MeshRenderer[] componentsInChildren = lightBeams[0].GetComponentsInChildren<MeshRenderer>();
					componentsInChildren[0].materials[2].SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
				}
				else if (currentDisplay == displays.BUGS)
				{
					MeshRenderer[] componentsInChildren = lightBeams[1].GetComponentsInChildren<MeshRenderer>();
					componentsInChildren[0].materials[3].SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
				}
				lightsOn = 0;
			}
		}
		else if (lightsOn != 1)
		{
			for (int num2 = 0; num2 < lights.Length; num2++)
			{
				lights[num2].SetActive(value: true);
			}
			if (pbs.insideRoomID == PlayerBehaviourScript.ROOMIDS.MUSEUM_LOBBY)
			{
				MeshRenderer[] componentsInChildren = lightBeams[2].GetComponentsInChildren<MeshRenderer>();
				componentsInChildren[0].materials[4].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
			}
			else if (currentDisplay == displays.MINERALS)
			{
				MeshRenderer[] componentsInChildren = lightBeams[0].GetComponentsInChildren<MeshRenderer>();
				componentsInChildren[0].materials[2].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
			}
			else if (currentDisplay == displays.BUGS)
			{
				MeshRenderer[] componentsInChildren = lightBeams[1].GetComponentsInChildren<MeshRenderer>();
				componentsInChildren[0].materials[3].SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
			}
			lightsOn = 1;
		}
		// While HUD UI is up, the card is hidden without clearing idTextOn, so it comes back once
		// the UI closes.
		if (pbs.hudcontrol.uiIsActive2())
		{
			setObjectIDText(on: false);
		}
		else if (idTextOn)
		{
			setObjectIDText(idTextOn);
		}
	}

	public void resetLights()
	{
		lightsOn = -1;
	}

	/// <summary>
	/// currentDisplay is set to BUGS even when on is false; tapOnExhibit searches whichever display
	/// was set last.
	/// </summary>
	public void activateBugDisplay(bool on)
	{
		for (int i = 0; i < 60; i++)
		{
			if (bugs[i] != null)
			{
				bugs[i].SetActive(on);
			}
		}
		currentDisplay = displays.BUGS;
	}

	public void activatePlantDisplay(bool on)
	{
		for (int i = 0; i < 30; i++)
		{
			if (plants[i] != null)
			{
				plants[i].SetActive(on);
			}
		}
		currentDisplay = displays.PLANTS;
	}

	/// <summary>
	/// Each mineral slot's sparkle is toggled with it, so any filled mineral slot needs a sparkle
	/// in the same slot.
	/// </summary>
	public void activateMineralDisplay(bool on)
	{
		Debug.Log("Total mineral don = " + totalMineralDonations);
		for (int i = 0; i < 50; i++)
		{
			if (minerals[i] != null)
			{
				minerals[i].SetActive(on);
				mineralSparkles[i].SetActive(on);
			}
		}
		currentDisplay = displays.MINERALS;
	}

	/// <summary>
	/// Type 55 is stored and spawned as type 10. Rarity 1 uses slots 22–40, rarity 2 uses 41–54,
	/// and any other value uses 0–21. If the band is full, nothing is placed and the count does not
	/// change.
	/// </summary>
	public void donateBug(int type)
	{
		int i = 0;
		int num = 22;
		if (type == 55)
		{
			type = 10;
		}
		if (!restoring)
		{
			pbs.swrve.sendCustomEvent("VT.COLLECTIONS.USE_INSECT", "itemId", pbs.hudcontrol.getObjectStringID(7, type));
		}
		int insectRarity = aic.getInsectRarity(type);
		if (insectRarity == 1)
		{
			i = 22;
			num = 41;
		}
		else if (insectRarity == 2)
		{
			i = 41;
			num = 55;
		}
		// Stops at the first empty slot in the band, so each call fills at most one slot.
		for (; i < num; i++)
		{
			if (bugs[i] != null)
			{
				continue;
			}
			Vector3 position = bugjars[i].transform.position;
			position.y -= 0.6f;
			donatedBugID[i] = type;
			// Receives the bugs array and slot index together with the type and the lowered jar
			// position.
			aic.spawnInsectAsExhibit(bugs, i, (AllInsectControl.InsectType)type, position);
			Debug.Log("Bug placed in Jar " + i);
			totalBugDonations++;
			// The completion event fires on every donation once the count reaches 49.
			if (!restoring && totalBugDonations >= 49)
			{
				pbs.swrve.sendCustomEvent("VT.COLLECTIONS.COMPLETE_INSECT", "days", pbs.getTotalDaysPlayed());
			}
			break;
		}
	}

	/// <summary>
	/// Rarity 1 uses slots 5–8, 2 uses 9–16, 3 uses 17–22, and any other value uses 0–4. The filled
	/// slot gets a new instance of the shared plant prefab, retextured by type.
	/// </summary>
	public void donatePlant(int type)
	{
		int i = 0;
		int num = 5;
		if (!restoring)
		{
			pbs.swrve.sendCustomEvent("VT.COLLECTIONS.USE_PLANT", "itemId", pbs.hudcontrol.getObjectStringID(2, type));
		}
		int plantRarity = pbs.plantControl.getPlantRarity(type);
		if (plantRarity == 1)
		{
			i = 5;
			num = 9;
		}
		else if (plantRarity == 2)
		{
			i = 9;
			num = 17;
		}
		else if (plantRarity == 3)
		{
			i = 17;
			num = 23;
		}
		for (; i < num; i++)
		{
			if (!(plants[i] == null))
			{
				continue;
			}
			donatedPlantID[i] = type;
			plants[i] = UnityEngine.Object.Instantiate(pbs.plantControl.plants);
			plants[i].SetActive(value: true);
			// Only the second MeshRenderer in the prefab takes the type's texture, scale and 1.2
			// lift above the jar.
			plants[i].GetComponentsInChildren<MeshRenderer>()[1].material.SetTexture("_MainTex", pbs.plantControl.plantTextures[type]);
			Vector3 position = plantjars[i].transform.position;
			plants[i].transform.position = position;
			plants[i].GetComponentsInChildren<MeshRenderer>()[1].transform.localScale = new Vector3(2f, 2f, 2f);
			position.y += 1.2f;
			plants[i].GetComponentsInChildren<MeshRenderer>()[1].transform.position = position;
			Debug.Log("Plant placed in Jar " + i);
			totalPlantDonations++;
			if (!restoring && totalPlantDonations >= 23)
			{
				pbs.swrve.sendCustomEvent("VT.COLLECTIONS.COMPLETE_PLANT", "days", pbs.getTotalDaysPlayed());
			}
			break;
		}
	}

	/// <summary>
	/// Rarity 1 uses slots 14–30, 2 uses 31–48, and any other value uses 0–13. The mineral height
	/// is fixed at y = 3 whatever the jar height, and a sparkle is spawned 0.75 higher and 0.5
	/// nearer on z.
	/// </summary>
	public void donateMineral(int type)
	{
		int i = 0;
		int num = 14;
		int mineralRarity = pbs.mineralControl.getMineralRarity(type);
		if (!restoring)
		{
			pbs.swrve.sendCustomEvent("VT.COLLECTIONS.USE_MINERAL", "itemId", pbs.hudcontrol.getObjectStringID(8, type));
		}
		if (mineralRarity == 1)
		{
			i = 14;
			num = 31;
		}
		else if (mineralRarity == 2)
		{
			i = 31;
			num = 49;
		}
		for (; i < num; i++)
		{
			if (!(minerals[i] == null))
			{
				continue;
			}
			donatedMineralID[i] = type;
			minerals[i] = UnityEngine.Object.Instantiate(pbs.mineralControl.minerals[type]);
			Vector3 position = mineraljars[i].transform.position;
			position.y = 3f;
			minerals[i].transform.position = position;
			float num2 = 0.5f;
			minerals[i].transform.localScale = new Vector3(num2, num2, num2);
			minerals[i].transform.Rotate(0f, 90f, 0f);
			GameObject gameObject = UnityEngine.Object.Instantiate(pbs.mineralControl.sparkle);
			Vector3 position2 = position;
			position2.z -= 0.5f;
			position2.y += 0.75f;
			gameObject.transform.position = position2;
			gameObject.SetActive(value: true);
			mineralSparkles[i] = gameObject;
			Debug.Log("Mineral placed in Jar " + i);
			totalMineralDonations++;
			if (!restoring && totalMineralDonations >= 49)
			{
				pbs.swrve.sendCustomEvent("VT.COLLECTIONS.COMPLETE_MINERAL", "days", pbs.getTotalDaysPlayed());
			}
			break;
		}
	}

	/// <summary>
	/// Returns true for the first filled slot, in index order, within 2 units of p in the current
	/// display, and shows its card. Example: exhibits 1.5 and 1.0 away in slots 3 and 7 give slot
	/// 3. The default branch covers MINERALS.
	/// </summary>
	public bool tapOnExhibit(Vector3 p)
	{
		switch (currentDisplay)
		{
		case displays.BUGS:
		{
			int num2 = 0;
			while (true)
			{
				if (num2 >= 60)
				{
					return false;
				}
				if (!(bugs[num2] == null) && !(Vector3.Distance(p, bugs[num2].transform.position) >= 2f))
				{
					break;
				}
				num2++;
			}
			Debug.Log("Tapped on bug " + num2);
			tapped[num2] = Time.time + 5f;
			setObjectIDText(pbs.aic.getCritterName(donatedBugID[num2]), pbs.aic.getCritterTrivia(donatedBugID[num2]));
			break;
		}
		case displays.PLANTS:
		{
			int num3 = 0;
			while (true)
			{
				if (num3 >= 30)
				{
					return false;
				}
				if (!(plants[num3] == null) && !(Vector3.Distance(p, plants[num3].transform.position) >= 2f))
				{
					break;
				}
				num3++;
			}
			Debug.Log("Tapped on plant " + num3);
			tapped[num3] = Time.time + 5f;
			setObjectIDText(pbs.dialogControl.dt.plantNames[donatedPlantID[num3]], pbs.plantControl.getPlantTrivia(donatedPlantID[num3]));
			break;
		}
		default:
		{
			int num = 0;
			while (true)
			{
				if (num >= 50)
				{
					return false;
				}
				if (!(minerals[num] == null) && !(Vector3.Distance(p, minerals[num].transform.position) >= 2f))
				{
					break;
				}
				num++;
			}
			Debug.Log("Tapped on mineral " + num);
			tapped[num] = Time.time + 5f;
			setObjectIDText(pbs.mineralControl.getMineralName(donatedMineralID[num]), pbs.mineralControl.getMineralTrivia(donatedMineralID[num]));
			break;
		}
		}
		return true;
	}

	/// <summary>
	/// Linear scan of all 60 slots; asking for -1 returns true whenever any slot is empty.
	/// </summary>
	public bool bugAlreadyDonated(int type)
	{
		for (int i = 0; i < 60; i++)
		{
			if (donatedBugID[i] == type)
			{
				return true;
			}
		}
		return false;
	}

	public bool plantAlreadyDonated(int type)
	{
		for (int i = 0; i < 30; i++)
		{
			if (donatedPlantID[i] == type)
			{
				return true;
			}
		}
		return false;
	}

	public bool mineralAlreadyDonated(int type)
	{
		for (int i = 0; i < 50; i++)
		{
			if (donatedMineralID[i] == type)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The name card is 418*xoff wide, centred at 550*yoff. The trivia panel grows downward from
	/// 480*yoff by 38*yoff per wrapped line; for example, 3 lines at yoff 1 make it 114 + 16 pixels
	/// tall.
	/// </summary>
	public void setObjectIDText(string id, string trivia)
	{
		idTextOn = true;
		float num = 418f * xoff;
		float num2 = 360f * xoff;
		float num3 = 550f * yoff;
		float num4 = 480f * yoff;
		objectIDText.text = id;
		objectIDText.fontSize = (int)(30f * xoff);
		objectIDText.gameObject.SetActive(value: true);
		objectIDText.pixelOffset = new Vector2(Screen.width / 2, num3);
		objectIDCard.gameObject.SetActive(value: true);
		objectIDCard.pixelInset = new Rect((float)(Screen.width / 2) - num * 0.5f, num3 - 24f * yoff, num, 60f * yoff);
		// numLines is read right after returnSplitString because that call sets the line count
		// this layout uses.
		objectIDTriviaText.text = pbs.dialogControl.returnSplitString(trivia, 28);
		int numLines = pbs.dialogControl.numLines;
		objectIDTriviaText.fontSize = (int)(30f * xoff);
		float num5 = 38f;
		float num6 = num5 * (float)numLines * yoff;
		objectIDTriviaText.gameObject.SetActive(value: true);
		objectIDTriviaText.pixelOffset = new Vector2((float)(Screen.width / 2) + num * 0.25f + 6f * xoff, num4);
		objectIDCardTrivia.gameObject.SetActive(value: true);
		objectIDCardTrivia.pixelInset = new Rect((float)(Screen.width / 2) + num * 0.25f - 10f * xoff, num4 - num6, num2 + 32f * xoff, num6 + 16f * yoff);
	}

	public void turnOffObjectIDText()
	{
		idTextOn = false;
		objectIDText.gameObject.SetActive(value: false);
		objectIDTriviaText.gameObject.SetActive(value: false);
		objectIDCard.gameObject.SetActive(value: false);
		objectIDCardTrivia.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Changes visibility only; idTextOn stays as it was, unlike turnOffObjectIDText.
	/// </summary>
	public void setObjectIDText(bool on)
	{
		objectIDText.gameObject.SetActive(on);
		objectIDTriviaText.gameObject.SetActive(on);
		objectIDCard.gameObject.SetActive(on);
		objectIDCardTrivia.gameObject.SetActive(on);
	}

	/// <summary>
	/// Expects the saveCollections layout: each section opens with a count character that is
	/// skipped, then one character per slot holding type+1. 'd' decodes to 99 and means empty. The
	/// counts start at zero and are rebuilt by the donate calls, and each slot is placed again from
	/// its rarity. A null string returns before restoring is set.
	/// </summary>
	public void loadCollections()
	{
		char[] array = new char[200];
		int ptr = 0;
		int num = 0;
		totalBugDonations = 0;
		totalPlantDonations = 0;
		totalMineralDonations = 0;
		string @string = PreviewLabs.PlayerPrefs.GetString("COLLECTIONS");
		if (@string == null)
		{
			Debug.Log("COLLECTIONS IS NULL");
			return;
		}
		restoring = true;
		Debug.Log("COLLECTIONS IS NOT NULL");
		array = @string.ToCharArray();
		Debug.Log("testBytes length = " + array.Length);
		num = 0;
		// Skips the stored bug count; the plant and mineral counts are skipped the same way below.
		ptr++;
		while (num < 60)
		{
			donatedBugID[num] = array[ptr] - 1;
			if (donatedBugID[num] == 99)
			{
				donatedBugID[num] = -1;
			}
			else
			{
				donateBug(donatedBugID[num]);
			}
			ptr++;
			num++;
		}
		num = 0;
		ptr++;
		while (num < 30)
		{
			donatedPlantID[num] = array[ptr] - 1;
			if (donatedPlantID[num] == 99)
			{
				donatedPlantID[num] = -1;
			}
			else
			{
				donatePlant(donatedPlantID[num]);
			}
			ptr++;
			num++;
		}
		num = 0;
		ptr++;
		while (num < 50)
		{
			donatedMineralID[num] = array[ptr] - 1;
			if (donatedMineralID[num] == 99)
			{
				donatedMineralID[num] = -1;
			}
			else
			{
				donateMineral(donatedMineralID[num]);
			}
			ptr++;
			num++;
		}
		restoring = false;
	}

	/// <summary>
	/// Writes bugCount+1, 60 bug slots, plantCount+1, 30 plant slots, mineralCount+1 and 50 mineral
	/// slots, for 143 characters, then two '\0's inside a 200-char buffer. Types are stored +1 so
	/// type 0 is never '\0'; bug type 4 becomes char 5.
	/// </summary>
	public void saveCollections()
	{
		Debug.Log("COLLECTIONS IS SAVED");
		char[] array = new char[200];
		int num = 0;
		array[num] = (char)(totalBugDonations + 1);
		num++;
		for (int i = 0; i < 60; i++)
		{
			if (donatedBugID[i] == -1)
			{
				array[num] = 'd';
			}
			else
			{
				array[num] = (char)(donatedBugID[i] + 1);
			}
			num++;
		}
		array[num] = (char)(totalPlantDonations + 1);
		num++;
		for (int j = 0; j < 30; j++)
		{
			if (donatedPlantID[j] == -1)
			{
				array[num] = 'd';
			}
			else
			{
				array[num] = (char)(donatedPlantID[j] + 1);
			}
			num++;
		}
		array[num] = (char)(totalMineralDonations + 1);
		num++;
		for (int k = 0; k < 50; k++)
		{
			if (donatedMineralID[k] == -1)
			{
				array[num] = 'd';
			}
			else
			{
				array[num] = (char)(donatedMineralID[k] + 1);
			}
			num++;
		}
		array[num] = '\0';
		array[num + 1] = '\0';
		string value = new string(array);
		PreviewLabs.PlayerPrefs.SetString("COLLECTIONS", value);
	}

	/// <summary>
	/// Averages the three fill fractions: 30 bugs, 15 plants and 25 minerals give (0.5+0.5+0.5)/3 =
	/// 0.5.
	/// </summary>
	public float getTotalDonatedMuseumObjects()
	{
		float num = (float)totalBugDonations / 60f + (float)totalPlantDonations / 30f + (float)totalMineralDonations / 50f;
		return num / 3f;
	}

	/// <summary>
	/// Thresholds are 49 for minerals, 23 for plants and 55 for bugs.
	/// </summary>
	public bool getMineralCollectionComplete()
	{
		if (totalMineralDonations >= 49)
		{
			return true;
		}
		return false;
	}

	public bool getPlantCollectionComplete()
	{
		if (totalPlantDonations >= 23)
		{
			return true;
		}
		return false;
	}

	public bool getBugCollectionComplete()
	{
		if (totalBugDonations >= 55)
		{
			return true;
		}
		return false;
	}

	public int getTotalMineralDonations()
	{
		return totalMineralDonations;
	}

	public int getTotalPlantDonations()
	{
		return totalPlantDonations;
	}

	public int getTotalBugDonations()
	{
		return totalBugDonations;
	}
}
