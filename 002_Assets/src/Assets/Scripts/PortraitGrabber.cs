/*
 * Keeps up to 64 mayors, each a name, a row of 40 statistics and a 64×64 portrait. addMayor opens
 * a new row and sets takePortrait to 3; LateUpdate counts that down and, on the frame it reaches
 * zero, captures the portrait into the newest slot and saves it as a pixel string.
 * savePortraitData and loadPortraitData keep the count, names and statistics in PlayerPrefs under
 * keys numbered by entry; portraits are saved only at capture and read back on load.
 * initPictureCanvases must fill previousMayors to 64 before any slot is written, which addMayor
 * and loadPortraitData both do first.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

// The town's mayors, one entry each, the current mayor last: portrait, name and the statistics of the administration.
public class PortraitGrabber : MonoBehaviour {
	public PlayerBehaviourScript pbs;

	public const int MAXPORTRAITS = 64;
	private const int PORTRAITSIZE = 64;

	// Columns of pmStats, in the order of DialogText.mayorStatsList (10-13, bugs and minerals caught, are not counted).
	public const int TOTALSTEPS = 0;
	public const int TOTALWEEDS = 1;
	public const int TOTALSEEDS = 2;
	public const int TOTALMONEY = 3;
	public const int TOTALBUGSDONATED = 4;
	public const int TOTALPLANTSDONATED = 5;
	public const int TOTALMINERALSDONATED = 6;
	public const int TOTALCONVERSATIONS = 7;
	public const int TOTALFAVORSCOMPLETED = 8;
	public const int TOTALGRASSCUT = 9;
	public const int TOTALTREASURESEXCAVATED = 14;
	public const int TOTALTREASURESFOUNDINGRASS = 15;
	public const int TOTALTREESFELLED = 16;
	public const int TOTALHOLESDUG = 17;
	public const int TOTALSHOVELSUSED = 18;
	public const int TOTALAXESUSED = 19;
	public const int TOTALPICKAXESUSED = 20;
	public const int TOTALMACHETESUSED = 21;
	public const int TOTALSPENTONCLOTHES = 22;
	public const int TOTALSPENTONHOUSE = 23;
	public const int TOTALSPENTONFURNITURE = 24;
	public const int TOTALSPENTONACCESSORIES = 25;
	public const int TOTALSPENTONART = 26;
	public const int TOTALSPENTONTOOLS = 27;
	public const int TOTALSPENTONSEEDS = 28;
	public const int TOTALSPENTONFERTILIZER = 29;
	public const int TOTALSPENTONCAPITALPROJECTS = 30;
	public const int TOTALSPENTONTOWNUPGRADES = 31;
	public const int TOTALSPENTONVENDORS = 32;
	public const int TOTALEARNEDFROMSALES = 33;
	public const int TOTALEARNEDFROMSALARY = 34;
	public const int TOTALEARNED = 35;
	public const int TOTALPEOPLEMOVEDIN = 36;
	public const int TOTALPEOPLEMOVEDOUT = 37;
	public const int TOTALDAYSOFCURRENTADMIN = 38;
	public const int TOTALHOURSPLAYED = 39;
	private const int TOTALSTATS = 40;

	public Texture[] previousMayors = new Texture[0];
	public string[] pNames = new string[MAXPORTRAITS];
	public int[,] pmStats = new int[MAXPORTRAITS, TOTALSTATS];
	public int totalPortraits;
	public int takePortrait;	// frames until the current mayor's portrait is taken (the mayor's eyes stay open meanwhile)

	public void initPictureCanvases() {
		// Grows the list to 64 entries, keeping existing non-null portraits and giving the rest
		// blank 64×64 textures.
		if (previousMayors.Length == MAXPORTRAITS) {
			return;
		}
		Texture[] canvases = new Texture[MAXPORTRAITS];
		for (int i = 0; i < MAXPORTRAITS; i++) {
			canvases[i] = (i < previousMayors.Length && previousMayors[i] != null) ? previousMayors[i] : new Texture2D(PORTRAITSIZE, PORTRAITSIZE);
		}
		previousMayors = canvases;
	}

	// A new mayor takes office: a new entry (the last one is reused when the list is full) and a portrait.
	public void addMayor(string mayorName) {
		initPictureCanvases();
		// When the list is full, totalPortraits stays 64 and row 63 is overwritten with the new
		// mayor.
		if (totalPortraits < MAXPORTRAITS) {
			totalPortraits++;
		}
		int n = totalPortraits - 1;
		pNames[n] = mayorName;
		for (int i = 0; i < TOTALSTATS; i++) {
			pmStats[n, i] = 0;
		}
		takePortrait = 3;
	}

	public void savePortraitData() {
		PlayerPrefs.SetInt("Portraits", totalPortraits);
		for (int n = 0; n < totalPortraits; n++) {
			string[] stats = new string[TOTALSTATS];
			for (int i = 0; i < TOTALSTATS; i++) {
				// Each row is saved as comma-separated decimals.
				stats[i] = "" + pmStats[n, i];
			}
			PlayerPrefs.SetString("PortraitName" + n, pNames[n]);
			PlayerPrefs.SetString("PortraitStats" + n, string.Join(",", stats));
		}
	}

	public void loadPortraitData() {
		initPictureCanvases();
		totalPortraits = PlayerPrefs.GetInt("Portraits");
		for (int n = 0; n < totalPortraits; n++) {
			pNames[n] = PlayerPrefs.GetString("PortraitName" + n);
			string stats = PlayerPrefs.GetString("PortraitStats" + n);
			if (stats != null) {
				string[] values = stats.Split(',');
				// Surplus values past 40 are ignored; a shorter string leaves the remaining
				// columns unchanged.
				for (int i = 0; i < values.Length && i < TOTALSTATS; i++) {
					pmStats[n, i] = int.Parse(values[i]);
				}
			}
			string pixels = PlayerPrefs.GetString("Portrait" + n);
			if (pixels != null) {
				previousMayors[n] = stringToPortrait(pixels);
			}
		}
	}

	void LateUpdate() {
		if (takePortrait <= 0) {
			return;
		}
		takePortrait--;
		// A missing cg on the countdown's last frame leaves the counter at zero, so no portrait is
		// taken for that mayor.
		if (takePortrait > 0 || pbs.playerOPC.cg == null) {
			return;
		}
		Texture2D portrait = capturePortrait();
		previousMayors[totalPortraits - 1] = portrait;
		PlayerPrefs.SetString("Portrait" + (totalPortraits - 1), portraitToString(portrait));
	}

	// The player's portrait camera, in front of the mayor's face, when there is one; else the middle of the screen.
	Texture2D capturePortrait() {
		ObjectPathController opc = pbs.playerOPC;
		Rect area = new Rect((Screen.width - PORTRAITSIZE) / 2, (Screen.height - PORTRAITSIZE) / 2, PORTRAITSIZE, PORTRAITSIZE);
		// ReadPixels reads from the active render target, so that target is switched to ptex for
		// the camera capture and restored afterwards.
		RenderTexture current = RenderTexture.active;
		if (opc.portraitCamera != null && opc.ptex != null) {
			Vector3 face = opc.cg.npcHead.transform.position;
			// The camera stands 1.5 units ahead of the head along the character's facing and looks
			// back at the face.
			opc.portraitCamera.transform.position = face + opc.cg.transform.forward * 1.5f;
			opc.portraitCamera.transform.LookAt(face);
			opc.portraitCamera.targetTexture = opc.ptex;
			RenderTexture.active = opc.ptex;
			opc.portraitCamera.Render();
			area = new Rect((opc.ptex.width - PORTRAITSIZE) / 2, (opc.ptex.height - PORTRAITSIZE) / 2, PORTRAITSIZE, PORTRAITSIZE);
		}
		Texture2D portrait = new Texture2D(PORTRAITSIZE, PORTRAITSIZE, TextureFormat.RGB24, false);
		portrait.ReadPixels(area, 0, 0);
		portrait.Apply();
		RenderTexture.active = current;
		return portrait;
	}

	// Three characters (value + 1) per pixel, as the game's other save strings.
	static string portraitToString(Texture2D portrait) {
		Color[] pixels = portrait.GetPixels();
		char[] c = new char[pixels.Length * 3];
		for (int i = 0; i < pixels.Length; i++) {
			// Each channel maps 0..1 to 1..256, so a 64×64 portrait is a 12288-character string.
			c[i * 3] = (char)(Mathf.RoundToInt(Mathf.Clamp01(pixels[i].r) * 255f) + 1);
			c[i * 3 + 1] = (char)(Mathf.RoundToInt(Mathf.Clamp01(pixels[i].g) * 255f) + 1);
			c[i * 3 + 2] = (char)(Mathf.RoundToInt(Mathf.Clamp01(pixels[i].b) * 255f) + 1);
		}
		return new string(c);
	}

	static Texture2D stringToPortrait(string s) {
		Texture2D portrait = new Texture2D(PORTRAITSIZE, PORTRAITSIZE, TextureFormat.RGB24, false);
		Color[] pixels = new Color[PORTRAITSIZE * PORTRAITSIZE];
		// A string too short for all pixels leaves the rest at the default colour, black.
		for (int i = 0; i < pixels.Length && i * 3 + 2 < s.Length; i++) {
			pixels[i] = new Color((s[i * 3] - 1) / 255f, (s[i * 3 + 1] - 1) / 255f, (s[i * 3 + 2] - 1) / 255f, 1f);
		}
		portrait.SetPixels(pixels);
		portrait.Apply();
		return portrait;
	}
}
