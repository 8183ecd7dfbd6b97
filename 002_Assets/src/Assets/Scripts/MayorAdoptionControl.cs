/*
 * Update decides once, when pbs.ready is first seen, whether to restore the saved mayor or start
 * an adoption. After that, once pbs.loaded is set, it turns taps into choices for whichever screen
 * is on. OnGUI draws the same screens with the same rectangles, so each drawn button and its tap
 * area match. Choosing a candidate or a successor builds a new player model and gives it traits or
 * the child's attributes; installMayor then sets its age, born time, name, HUD copy and portrait
 * and saves everything. Traits index DialogText's lists and are shown through pick, which keeps
 * any index in range.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

// The mayor screens: the town adopting a new mayor (a new game, or a retirement without a successor), an adopted
// child succeeding, adopting one of the Adoption Lady's children, and the mayor summary. Also the mayor's character:
// made on the adoption, restored from the "Player" save once the game has loaded.
public class MayorAdoptionControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;

	/// <summary>
	/// Update and OnGUI test these flags in the same order (adoption, succession, child, summary),
	/// so only the first flag that is set is shown and handled.
	/// </summary>
	public bool mayorAdoptionScreenOn;
	public bool childAdoptionScreenOn;
	public bool successionAdoptionScreenOn;
	public bool mayorSummaryScreenOn;
	/// <summary>
	/// Set to Time.time plus gameStartTime when a mayor is chosen.
	/// </summary>
	public float gameStartDelay;

	public Vector3 adoptionCameraOffset = new Vector3(0f, 300f, -130f);	// from the camera focus, while the town picks a mayor
	public float gameStartTime = 12f;

	/// <summary>
	/// Age given to a chosen candidate, and the lowest age a successor starts at.
	/// </summary>
	private const int MAYORSTARTAGE = 18;

	/// <summary>
	/// Makes the restore-or-adopt decision happen only once.
	/// </summary>
	private bool mayorChecked;
	/// <summary>
	/// Taps are ignored until Time.time passes this value; opening any screen sets it half a second
	/// ahead.
	/// </summary>
	private float screenInputDelay;
	private bool candidateMale;
	private string candidateName;
	private int[] candidateTraits;
	private GUIStyle style;

	void Update() {
		if (!mayorChecked && pbs.ready) {
			mayorChecked = true;
			// A saved "Player" string means a mayor already exists.
			if (PlayerPrefs.GetString("Player") != null) {
				restoreMayor();
			} else {
				initMayorAdoption();
			}
		}
		if (pbs.playIntro) {
			screenInputDelay = Time.time + 0.5f;	// the tap that ends the intro is not a choice
		}
		if (!pbs.loaded || Time.time < screenInputDelay) {
			return;
		}
		if (mayorAdoptionScreenOn) {
			if (tapped(buttonRect(0, 2))) {
				newCandidate();
			} else if (tapped(buttonRect(1, 2))) {
				chooseMayor();
			}
		} else if (successionAdoptionScreenOn) {
			if (tapped(buttonRect(0, 1))) {
				completeSuccession();
			}
		} else if (childAdoptionScreenOn) {
			// The list is rebuilt every frame in the same order OnGUI uses, so row i here is the
			// child drawn in row i.
			List<GameObject> children = adoptionCandidates();
			for (int i = 0; i < children.Count; i++) {
				if (tapped(rowRect(i))) {
					adoptChild(children[i]);
					return;
				}
			}
			if (tapped(buttonRect(0, 1))) {
				childAdoptionScreenOn = false;
			}
		} else if (mayorSummaryScreenOn && Input.GetMouseButtonUp(0)) {
			mayorSummaryScreenOn = false;
		}
	}

	public void initChildAdoption() {
		childAdoptionScreenOn = true;
		screenInputDelay = Time.time + 0.5f;
	}

	public void initSuccession() {
		// Succession needs both the flag and the child object; otherwise the town adopts a new
		// mayor.
		if (pbs.childAdopted && pbs.adoptedChild != null) {
			successionAdoptionScreenOn = true;
			screenInputDelay = Time.time + 0.5f;
		} else {
			initMayorAdoption();
		}
	}

	public void initMayorSummary() {
		mayorSummaryScreenOn = true;
		screenInputDelay = Time.time + 0.5f;
	}

	void initMayorAdoption() {
		// A model is made here only when none exists yet.
		if (pbs.playerOPC.cg == null) {
			newPlayerModel(Random.value < 0.5f);	// the town has someone standing in until the mayor is chosen
			pbs.playerOPC.cg.updateFeatures();
		}
		mayorAdoptionScreenOn = true;
		screenInputDelay = Time.time + 0.5f;
		newCandidate();
	}

	// The camera rises above the town while the town picks its mayor.
	public void setCamera() {
		pbs.cameramainpos = Vector3.Lerp(pbs.cameramainpos, pbs.cameraFocus + adoptionCameraOffset, 0.05f);
	}

	public void setRandomCharacter(CharacterGeneration cg) {
		applyTraits(cg, randomTraits());
	}

	public string getRandomMaleName() {
		DialogText dt = pbs.dialogControl.dt;
		return randomName(dt.maleNames, dt.maleNamePrefix, dt.maleNameSuffix);
	}

	public string getRandomFemaleName() {
		DialogText dt = pbs.dialogControl.dt;
		return randomName(dt.femaleNames, dt.femaleNamePrefix, dt.femaleNameSuffix);
	}

	string randomName(string[] names, string[] prefixes, string[] suffixes) {
		if (Random.value < 0.5f) {
			return names[randomIndex(names.Length)];
		}
		return prefixes[randomIndex(prefixes.Length)] + suffixes[randomIndex(suffixes.Length)];
	}

	// luck, phobia, likes, dislikes: indices into DialogText's lucks, phobias and likesAndDislikes (likes and dislikes
	// 1-based, 0 meaning not set yet).
	int[] randomTraits() {
		DialogText dt = pbs.dialogControl.dt;
		// Likes are 1-based, and dislikes are redrawn until they differ. For example, with five
		// entries and likes 3, dislikes comes from 1, 2, 4 or 5. This needs at least two entries.
		int likes = 1 + randomIndex(dt.likesAndDislikes.Length);
		int dislikes = likes;
		while (dislikes == likes) {
			dislikes = 1 + randomIndex(dt.likesAndDislikes.Length);
		}
		return new int[] {randomIndex(dt.lucks.Length), randomIndex(dt.phobias.Length), likes, dislikes};
	}

	void applyTraits(CharacterGeneration cg, int[] traits) {
		cg.luck = traits[0];
		cg.phobia = traits[1];
		cg.likes = traits[2];
		cg.dislikes = traits[3];
	}

	static int randomIndex(int length) {
		// Random.value can return 1, so the index is clamped; for length 4 a value of 1 gives 4,
		// which becomes 3.
		return Mathf.Min((int)(Random.value * length), length - 1);
	}

	void newCandidate() {
		candidateMale = Random.value < 0.5f;
		candidateName = candidateMale ? getRandomMaleName() : getRandomFemaleName();
		candidateTraits = randomTraits();
	}

	void chooseMayor() {
		newPlayerModel(candidateMale);
		pbs.playerOPC.cg.updateFeatures();	// while this screen is on it keeps the traits set below
		applyTraits(pbs.playerOPC.cg, candidateTraits);
		mayorAdoptionScreenOn = false;
		installMayor(candidateName, MAYORSTARTAGE);
		pbs.gameStartActive = true;
		gameStartDelay = Time.time + gameStartTime;
	}

	void completeSuccession() {
		GameObject child = pbs.adoptedChild;
		NPCControl npc = child.GetComponent<NPCControl>();
		string childName = npc.characterName;
		// A successor starts at 18 or more: a child aged 12 starts at 18, and one aged 25 stays
		// 25.
		int age = Mathf.Max(MAYORSTARTAGE, (int)npc.cg.age);
		newPlayerModel(npc.cg.npcGender == CharacterGeneration.gender.MALE);
		// Attributes are copied before the child's objects are deactivated and destroyed.
		npc.cg.copyAttributesTo(pbs.playerOPC.cg);
		npc.cg.gameObject.SetActive(false);
		child.SetActive(false);
		Destroy(npc.cg.gameObject);
		Destroy(child);
		pbs.adoptedChild = null;
		pbs.childAdopted = false;
		// Deleting these keys keeps the next save from bringing the adopted child back.
		PlayerPrefs.DeleteKey("Adopted");
		PlayerPrefs.DeleteKey("ChildLearning");
		pbs.setOtherNPCs();
		successionAdoptionScreenOn = false;
		installMayor(childName, age);
	}

	void adoptChild(GameObject child) {
		NPCControl npc = child.GetComponent<NPCControl>();
		npc.isAdoptionWomanChild = false;
		npc.isAdopted = true;
		npc.cg.isAdopted = true;
		pbs.adoptedChild = child;
		pbs.childAdopted = true;
		pbs.hudcontrol.removeObject(HUDControl.UIObjectID.ADOPT);
		npc.initAdoptedChild(true);
		pbs.deleteAdoptionWoman();
		childAdoptionScreenOn = false;
		// Saves at once so the adoption survives a restart.
		pbs.bigSaveAll();
	}

	void newPlayerModel(bool male) {
		ObjectPathController opc = pbs.playerOPC;
		// The previous model's GameObject is destroyed before a new one is made from the male or
		// female template.
		if (opc.cg != null) {
			Destroy(opc.cg.gameObject);
		}
		opc.initPlayer(male ? opc.cgMale : opc.cgFemale);
		opc.cg.npcGender = male ? CharacterGeneration.gender.MALE : CharacterGeneration.gender.FEMALE;
	}

	void installMayor(string mayorName, int startAge) {
		ObjectPathController opc = pbs.playerOPC;
		opc.cg.startAge = startAge;
		// Born time is now, so the age counts up from startAge.
		opc.cg.bornTime = pbs.systemTime;
		pbs.playerStartAge = startAge;
		pbs.playerBornTime = pbs.systemTime;
		// Stored as decimal text through string concatenation.
		PlayerPrefs.SetString("PlayerBornTime", "" + pbs.systemTime);
		pbs.succession = false;
		setMayorName(mayorName);
		copyToHUD();
		pbs.portraitGrabber.addMayor(mayorName);
		pbs.bigSaveAll();
	}

	void restoreMayor() {
		ObjectPathController opc = pbs.playerOPC;
		newPlayerModel(PlayerPrefs.GetString("Player")[16] == 1);	// saveCG's gender: 1 male, 2 female
		opc.restoreCharacter(opc.cg);
		// With no portraits saved, one is added under the HUD name so that index totalPortraits -
		// 1 below is valid.
		if (pbs.portraitGrabber.totalPortraits == 0) {
			pbs.portraitGrabber.addMayor(pbs.hudcontrol.playerName.text);
		}
		// The mayor's name is taken from the newest portrait entry.
		setMayorName(pbs.portraitGrabber.pNames[pbs.portraitGrabber.totalPortraits - 1]);
		copyToHUD();
	}

	void setMayorName(string mayorName) {
		pbs.playerOPC.characterName = mayorName;
		pbs.hudcontrol.playerName.text = mayorName;
	}

	void copyToHUD() {
		CharacterGeneration hud = pbs.hudcontrol.playerBodyHUD;
		if (hud != null) {
			pbs.playerOPC.cg.copyAttributesTo(hud);
			hud.setLayer(13);
		}
	}

	List<GameObject> adoptionCandidates() {
		List<GameObject> children = new List<GameObject>();
		// Only slots that hold an object that is active count as candidates.
		for (int i = 0; i < pbs.totalAdoptionChildren; i++) {
			if (pbs.adoptionChildren[i] != null && pbs.adoptionChildren[i].activeSelf) {
				children.Add(pbs.adoptionChildren[i]);
			}
		}
		return children;
	}

	// Layout, in GUI coordinates (y down).
	Rect buttonRect(int i, int count) {
		// Buttons are a quarter of the screen wide with 5% gaps, centred in a row at 80% of the
		// height. With a width of 1000 and two buttons, x is 225 and 525.
		float w = Screen.width * 0.25f;
		float gap = Screen.width * 0.05f;
		float x = (Screen.width - count * w - (count - 1) * gap) / 2f + i * (w + gap);
		return new Rect(x, Screen.height * 0.8f, w, Screen.height * 0.1f);
	}

	Rect rowRect(int i) {
		// Rows start at 25% of the screen height, are 11% apart and 9% tall.
		return new Rect(Screen.width * 0.15f, Screen.height * (0.25f + i * 0.11f), Screen.width * 0.7f, Screen.height * 0.09f);
	}

	bool tapped(Rect r) {
		// Flips y for a bottom-left origin: with a height of 800, a rect at y 640 that is 80 tall
		// is tested from y 80.
		return pbs.hudcontrol.testAreaTapped2(r.x, Screen.height - r.y - r.height, r.width, r.height);
	}

	void OnGUI() {
		// Nothing is drawn before loading, during the intro, or when no screen is on.
		if (!pbs.loaded || pbs.playIntro || !(mayorAdoptionScreenOn || successionAdoptionScreenOn || childAdoptionScreenOn || mayorSummaryScreenOn)) {
			return;
		}
		if (style == null) {
			style = new GUIStyle();
			style.font = pbs.hudcontrol.sFont;
			style.alignment = TextAnchor.UpperCenter;
			style.normal.textColor = Color.white;
		}
		// The font size follows the screen height, so text keeps its proportion on any device.
		style.fontSize = (int)(Screen.height / 20f);
		GUI.color = new Color(0f, 0f, 0f, 0.8f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), pbs.hudcontrol.fadeImage);
		GUI.color = Color.white;
		DialogText dt = pbs.dialogControl.dt;

		if (mayorAdoptionScreenOn) {
			label(Screen.height * 0.08f, "Virtual Town needs a new mayor!");
			label(Screen.height * 0.25f, candidateName + "\n" + traitsText(candidateMale, candidateTraits[0], candidateTraits[1], candidateTraits[2], candidateTraits[3]));
			button(buttonRect(0, 2), "Someone else");
			button(buttonRect(1, 2), "Choose " + candidateName);
		} else if (successionAdoptionScreenOn) {
			CharacterGeneration cg = pbs.adoptedChild.GetComponent<NPCControl>().cg;
			string childName = pbs.adoptedChild.GetComponent<NPCControl>().characterName;
			label(Screen.height * 0.08f, "Mayor " + pbs.hudcontrol.playerName.text + " retires to 'The Island'.\n" + childName + " is the new mayor!");
			label(Screen.height * 0.35f, traitsText(cg.npcGender == CharacterGeneration.gender.MALE, cg.luck, cg.phobia, cg.likes, cg.dislikes));
			button(buttonRect(0, 1), "Continue");
		} else if (childAdoptionScreenOn) {
			label(Screen.height * 0.08f, "Choose a child to adopt");
			List<GameObject> children = adoptionCandidates();
			for (int i = 0; i < children.Count; i++) {
				NPCControl npc = children[i].GetComponent<NPCControl>();
				// Likes are stored 1-based, hence the - 1; pick clamps an unset 0 (index -1) to
				// the first entry.
				button(rowRect(i), npc.characterName + ", " + (npc.cg.npcGender == CharacterGeneration.gender.MALE ? "boy" : "girl") + ", age " + (int)npc.cg.age +
					" - likes " + pick(dt.likesAndDislikes, npc.cg.likes - 1) + ", lucky in " + pick(dt.lucks, npc.cg.luck));
			}
			button(buttonRect(0, 1), "Cancel");
		} else {
			CharacterGeneration cg = pbs.playerOPC.cg;
			PortraitGrabber pg = pbs.portraitGrabber;
			// n is the current mayor's portrait index, or -1 when none is saved; the texture is
			// drawn only when n is within previousMayors.
			int n = pg.totalPortraits - 1;
			float size = Screen.height * 0.2f;
			if (n >= 0 && n < pg.previousMayors.Length) {
				GUI.DrawTexture(new Rect((Screen.width - size) / 2f, Screen.height * 0.05f, size, size), pg.previousMayors[n]);
			}
			string summary = "Mayor " + pbs.hudcontrol.playerName.text + ", age " + (int)cg.age;
			if (n >= 0) {
				// Shown 1-based, so index 0 reads as mayor number 1.
				summary += "\nMayor number " + (n + 1) + ", " + pg.pmStats[n, PortraitGrabber.TOTALDAYSOFCURRENTADMIN] + " days in office";
			}
			label(Screen.height * 0.28f, summary + "\n" + traitsText(cg.npcGender == CharacterGeneration.gender.MALE, cg.luck, cg.phobia, cg.likes, cg.dislikes));
		}
	}

	string traitsText(bool male, int luck, int phobia, int likes, int dislikes) {
		DialogText dt = pbs.dialogControl.dt;
		// maleOrFemale holds the male text at index 0 and the female text at index 1.
		return dt.maleOrFemale[male ? 0 : 1] + "\nLucky in " + pick(dt.lucks, luck) + "\nPhobia: " + pick(dt.phobias, phobia) +
			"\nLikes " + pick(dt.likesAndDislikes, likes - 1) + "\nDislikes " + pick(dt.likesAndDislikes, dislikes - 1);
	}

	static string pick(string[] list, int i) {
		// An out-of-range index shows the nearest end of the list instead of throwing.
		return list[Mathf.Clamp(i, 0, list.Length - 1)];
	}

	void label(float y, string text) {
		// A zero-size rect at x, with the style's upper-centre alignment, centres the text on that
		// point.
		GUI.Label(new Rect(Screen.width / 2f, y, 0f, 0f), text, style);
	}

	void button(Rect r, string text) {
		// Draws a translucent backing with fadeImage, then the label a quarter of the way down the
		// rect.
		GUI.color = new Color(1f, 1f, 1f, 0.25f);
		GUI.DrawTexture(r, pbs.hudcontrol.fadeImage);
		GUI.color = Color.white;
		GUI.Label(new Rect(r.x + r.width / 2f, r.y + r.height * 0.25f, 0f, 0f), text, style);
	}
}
