using UnityEngine;

// The story told on the first run: DialogText's intro lines one after another over a dark screen (the empty lines
// are pauses); a tap moves on. The game waits while pbs.playIntro is set.
public class IntroStoryControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	public float lineTime = 3f;

	private const int INTROLINES = 15;	// the entries of DialogText.introText
	private int line = -1;
	private float nextLineTime;
	private GUIStyle style;

	public void initIntro() {
		line = 0;
		nextLineTime = Time.time + lineTime;
	}

	void Update() {
		if (line < 0 || (!Input.GetMouseButtonUp(0) && Time.time < nextLineTime)) {
			return;
		}
		line++;
		if (line >= INTROLINES) {
			line = -1;
			pbs.playIntro = false;
			pbs.hudcontrol.turnOnHUD();
			return;
		}
		nextLineTime = Time.time + (pbs.dialogControl.dt.getIntroText(line).Length == 0 ? lineTime / 2f : lineTime);
	}

	void OnGUI() {
		if (line < 0) {
			return;
		}
		if (style == null) {
			style = new GUIStyle();
			style.font = pbs.hudcontrol.sFont;
			style.alignment = TextAnchor.UpperCenter;
			style.normal.textColor = Color.white;
		}
		style.fontSize = (int)(Screen.height / 16f);
		GUI.color = Color.black;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), pbs.hudcontrol.fadeImage);
		GUI.color = Color.white;
		GUI.Label(new Rect(Screen.width / 2f, Screen.height * 0.45f, 0f, 0f), pbs.dialogControl.dt.getIntroText(line), style);
	}
}
