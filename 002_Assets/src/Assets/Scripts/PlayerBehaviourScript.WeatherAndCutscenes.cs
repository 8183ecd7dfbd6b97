/*
 * Runs the player's per-frame systems: mouse and tap tracking, walking by path finding, the follow
 * camera, and the weather state machine with its light, cloud, fog and snow effects. It also
 * covers a queue of camera-flight cutscenes, picking up dropped objects, sitting on seats, swiping
 * bugs with the net, and placement tests for houses and town features. Most actions are phase
 * counters kept in fields (cutscenePhase, playerGatheringObjectPhase, playerSitDown) and advance
 * one step per call, so they only progress when called repeatedly. A tap starts an action by
 * setting phase 1 and calling makePlayerWalkTo; the per-frame step then watches the distance to
 * the target, or noPathFound, to move on or give up. doCutscene returns true while it owns the
 * screen, and cutscenes requested meanwhile wait in a fixed queue that endCutscene works through
 * in order.
 */
using UnityEngine;

public partial class PlayerBehaviourScript : MonoBehaviour {

	// tap positions are only valid on the frame of the release
	static readonly Vector3 noTapPos = new Vector3(-10000f, -10000f, 0f);

	/// <summary>
	/// Light level during full rain. Rain volume and cloud cover divide by (1 - RAIN_LIGHT) to map
	/// rainFade 1.0..0.6 onto 0..1; for example, rainFade 0.8 gives 0.5.
	/// </summary>
	const float RAIN_LIGHT = 0.6f;
	/// <summary>
	/// The texture set houses and hills carry now; setSnowTextures compares against it so the
	/// renderer walk happens only on a change.
	/// </summary>
	bool snowTexturesOn = false;

	string cutsceneText;
	float cutsceneDuration;
	Quaternion cutsceneCameraStartRot;
	/// <summary>
	/// Pending cutscenes are held in these five parallel arrays as a first-in-first-out queue of at
	/// most eight, counted by stackCutsceneTot; entry 0 runs next.
	/// </summary>
	const int MAXSTACKEDCUTSCENES = 8;
	int[] stackCutsceneType = new int[MAXSTACKEDCUTSCENES];
	Vector3[] stackCutscenePos = new Vector3[MAXSTACKEDCUTSCENES];
	string[] stackCutsceneText = new string[MAXSTACKEDCUTSCENES];
	float[] stackCutsceneTime = new float[MAXSTACKEDCUTSCENES];
	GameObject[] stackCutsceneObject = new GameObject[MAXSTACKEDCUTSCENES];

	/// <summary>
	/// Facing set by testTapOnSeat and turned toward during sit-down phase 2.
	/// </summary>
	Vector3 seatDirection;

	/* ======= input ======= */

	public void getMouseUpdates() {
		// A press records mouseDownPos and clears mouseUpPos, while holding the button changes
		// neither. The release frame sets mouseUpPos to the pointer unless resetMouse was called
		// during the press. The next frame with the button up returns both to noTapPos, so a tap
		// shows in mouseUpPos for exactly one frame.
		mousePos = Input.mousePosition;

		if(Input.GetMouseButtonDown(0)) {
			mouseDownPos = mousePos;
			mouseUpPos = noTapPos;
			mouseDown = true;
			mouseReset = false;
			touchContinue = mousePos;
			initDragMap();
		}
		else
		if(Input.GetMouseButtonUp(0)) {
			mouseDown = false;
			// mouseReset is set by resetMouse; it stops a press cancelled midway from producing a
			// tap on release.
			if(!mouseReset)
				mouseUpPos = mousePos;
		}
		else
		if(!Input.GetMouseButton(0)) {
			mouseDown = false;
			mouseDownPos = noTapPos;
			mouseUpPos = noTapPos;
		}
	}

	/// <summary>
	/// Cancels the current press: mouseReset blocks the coming release from setting mouseUpPos, and
	/// all touch positions move to the pointer so no drag distance carries over.
	/// </summary>
	public void resetMouse() {
		mouseDownPos = noTapPos;
		mouseUpPos = noTapPos;
		mouseDown = false;
		mouseReset = true;
		touchStart = mousePos;
		touchContinue = mousePos;
		touchDiff = mousePos;
	}

	/* ======= player movement and camera ======= */

	// allowNearest: when the target itself is blocked, walk to the nearest walkable spot beside it
	// instead of refusing (the path finder ends a path on the nearest walkable node)
	public bool makePlayerWalkTo(Vector3 target, bool allowNearest) {
		// The search runs on x and z from the player's position, so the target takes the player's
		// height.
		target.y = player.transform.position.y;

		int found = 0;
		// Without allowNearest, an unwalkable target is refused before any search and found stays
		// 0; only a result of 1 counts as a path.
		if(allowNearest || pfc.getWalkable(target))
			found = pfc.FindPath(playerOPC.pathBank, playerOPC.pathLocation, playerOPC.pathLength,
				player.transform.position.x, player.transform.position.z, target.x, target.z);

		if(found != 1) {
			Debug.Log("VT: No path found from " + player.transform.position + " to " + target);
			// On failure the controller is marked as arrived so the player stands still; callers
			// such as testTapOnSeat undo their own state when false comes back.
			playerOPC.noPathFound = true;
			playerOPC.playerTargetReached = true;
			return false;
		}

		playerOPC.pathTarget = target;
		playerOPC.noPathFound = false;
		playerOPC.playerTargetReached = false;
		// forceStop is cleared because arrival steps (object gathering, sitting) set it to halt
		// the player.
		playerOPC.canMove = true;
		playerOPC.forceStop = false;
		return true;
	}

	// speed 1 is the normal smooth follow; 20 or more snaps the camera into place
	public void makeCameraFollowPlayer(float speed) {
		// The camera is left alone in overview mode, during the game start and on the adoption
		// screen.
		if(overviewOn || gameStartActive || mayorAdoptionControl.mayorAdoptionScreenOn)
			return;

		// Frame-rate-scaled easing factor. At 60 fps smoothDeltaTime × 60 is about 1, so speed 1
		// closes 5% of the gap per frame and speed 20 gives 1.0, a snap. The clamp stops overshoot
		// at low frame rates.
		float rate = Mathf.Clamp01(0.05f * speed * Time.smoothDeltaTime * 60.0f);

		// A zoom toward zoomCameraPoint overrides following until zoomCameraTime and returns
		// before the limit test.
		if(zoomCamera) {
			cameramainpos = Vector3.Lerp(cameramainpos, zoomCameraPoint, rate);
			if(Time.time > zoomCameraTime)
				turnOffZoomCamera();
			return;
		}

		if(!dragMap) {
			// While the map is being dragged, the focus is not reset to the player.
			cameraFocus = player.transform.position;
		}

		if(smoothCameraToNormalPosition) {
			// Target height is camerayposinit normally, 18.8 indoors, and doubled or halved for
			// newCameraPosition 1 or 2.
			float normalHeight = camerayposinit;
			if(isInside)
				normalHeight = 18.8f;
			else
			if(newCameraPosition == 1)
				normalHeight = camerayposinit * 2.0f;
			else
			if(newCameraPosition == 2)
				normalHeight = camerayposinit * 0.5f;

			// Pitch uses the same back distance as the follow step below. At height 20 the camera
			// sits 30 back and looks down atan2(10, 30) ≈ 18.4°; indoors, 18.8 gives 28.2 back and
			// about 17.3°.
			float adjNormal = Mathf.Clamp(normalHeight * 1.5f, 25.0f, 60.0f);
			float normalAngle = Mathf.Atan2(normalHeight - 10.0f, adjNormal) * Mathf.Rad2Deg;
			float smoothRate = Mathf.Clamp01(rate * (smoothCameraSpeed > 0.0f ? smoothCameraSpeed * 2.0f : 1.0f));

			cameramainpos.y = Mathf.Lerp(cameramainpos.y, normalHeight, smoothRate);
			float curAngle = maincamera.transform.rotation.eulerAngles.x;
			smoothCameraAngle = curAngle + Mathf.DeltaAngle(curAngle, normalAngle) * smoothRate;
			maincamera.transform.rotation = Quaternion.Euler(smoothCameraAngle, 0.0f, 0.0f);

			// Snaps onto the target once within 0.05 units and 0.1°, because the easing only
			// approaches it and would otherwise never clear the flag.
			if(Mathf.Abs(cameramainpos.y - normalHeight) < 0.05f && Mathf.Abs(Mathf.DeltaAngle(smoothCameraAngle, normalAngle)) < 0.1f) {
				cameramainpos.y = normalHeight;
				smoothCameraAngle = normalAngle;
				maincamera.transform.rotation = Quaternion.Euler(smoothCameraAngle, 0.0f, 0.0f);
				smoothCameraToNormalPosition = false;
			}
		}

		// The camera trails the focus in -z by 1.5 × its height, held to 25..60: at height 20 it
		// stays 30 behind, and at 50 it is 60 rather than 75.
		float adj = Mathf.Clamp(cameramainpos.y * 1.5f, 25.0f, 60.0f);
		cameraZdistance = adj;

		cameramainpos.x = Mathf.Lerp(cameramainpos.x, cameraFocus.x, rate);
		cameramainpos.z = Mathf.Lerp(cameramainpos.z, cameraFocus.z - adj, rate);

		testCameraLimits();
	}

	/// <summary>
	/// True only when the object's pivot projects in front of the camera (positive depth) and
	/// inside the screen; a large object partly in view whose pivot is outside counts as off
	/// screen.
	/// </summary>
	public bool isObjectOnScreen(GameObject o) {
		Vector3 sp = maincamera.WorldToScreenPoint(o.transform.position);
		return sp.z > 0.0f && sp.x >= 0.0f && sp.x <= Screen.width && sp.y >= 0.0f && sp.y <= Screen.height;
	}

	/// <summary>
	/// Swaps the main texture on every renderer under the door; an out-of-range index or a missing
	/// door does nothing. Reading Renderer.material gives each renderer its own material instance.
	/// </summary>
	public void highlightDoor(int door, bool highlight) {
		if(door < 0 || door >= doors.Length || doors[door] == null)
			return;

		Renderer[] r = doors[door].GetComponentsInChildren<Renderer>();
		for(int i = 0; i < r.Length; i++) {
			r[i].material.mainTexture = highlight ? doorHighlightTexture : doorNormalTexture;
		}
	}

	/* ======= weather and light ======= */

	public void setWeather(weatherType w) {
		// Jumps straight to the given weather. It stores the weather in PlayerPrefs under
		// "weather", sets rain light and snow cover to that state's values, clears thunderStorm on
		// sunny or cloudy, and switches the ambient sounds.
		weather = w;
		PreviewLabs.PlayerPrefs.SetInt("weather", (int)w);

		lightningOn = 0.0f;
		// STARTRAINING starts from full light (1.0) and STARTSNOWING from no snow, so doWeather
		// fades them in from there.
		rainFade = (w == weatherType.RAINING || w == weatherType.STOPRAINING) ? RAIN_LIGHT : 1.0f;
		snowTransparencyLevel = (w == weatherType.SNOWING || w == weatherType.STOPSNOWING) ? 1.0f : 0.0f;

		if(w == weatherType.SUNNY || w == weatherType.CLOUDY)
			thunderStorm = false;

		if(w == weatherType.RAINING || w == weatherType.STARTRAINING || w == weatherType.STOPRAINING) {
			sfx.playRainSounds();
			// Volume follows the light: RAINING gives 1.0, and STARTRAINING gives 0 until its fade
			// begins.
			sfx.setRainfallVolume((1.0f - rainFade) / (1.0f - RAIN_LIGHT));
		}
		else {
			sfx.playSunnySounds();
		}

		// Zero makes doWeather draw a new random delay; a rainbow instead gets a fixed 600 units
		// of systemTime before it turns sunny.
		timeToNextWeatherChange = 0;
		if(w == weatherType.RAINBOW)
			timeToNextWeatherChange = systemTime + 600;

		pTimeOfDayMinutes = -1;		// relight the town now
		Debug.Log("VT: Weather set to " + weatherTexts[(int)w]);
	}

	/// <summary>
	/// Used for doWeather's own transitions. Unlike setWeather, it leaves rainFade, the snow level,
	/// sounds and the change timer alone, so fades carry on from their current values.
	/// </summary>
	private void changeWeather(weatherType w) {
		weather = w;
		PreviewLabs.PlayerPrefs.SetInt("weather", (int)w);
		pTimeOfDayMinutes = -1;
	}

	/// <summary>
	/// Indoors this only hides the effects; the weather state is kept for when the player goes back
	/// outside.
	/// </summary>
	public void doWeather() {
		if(isInside) {
			turnOffWeatherEffects();
			return;
		}

		// Per-frame steps are multiplied by this so fades take the same time at any frame rate, as
		// if running at 60 fps.
		float adjFPS = Time.smoothDeltaTime * 60.0f;

		// sporadic rain and snow come and go through the day
		if(timeToNextWeatherChange == 0) {
			// The first delay after a reset is 300 to 3600 units of systemTime; later delays are
			// 1200 to 3600.
			timeToNextWeatherChange = systemTime + 300 + (long)(UnityEngine.Random.value * 3300);
		}
		if(systemTime > timeToNextWeatherChange) {
			timeToNextWeatherChange = systemTime + 1200 + (long)(UnityEngine.Random.value * 2400);

			// Only settled states change on the timer; the start and stop states finish through
			// their fades below.
			if(weather == weatherType.RAINBOW) {
				changeWeather(weatherType.SUNNY);
			}
			else
			if(weather == weatherType.RAINING) {
				changeWeather(weatherType.STOPRAINING);
			}
			else
			if(weather == weatherType.SNOWING) {
				changeWeather(weatherType.STOPSNOWING);
			}
			else
			if(weather == weatherType.SUNNY || weather == weatherType.CLOUDY || weather == weatherType.FOGGY) {
				// Rain wins when both sporadicRain and sporadicSnow are set.
				if(sporadicRain) {
					changeWeather(weatherType.STARTRAINING);
					sfx.playRainSounds();
				}
				else
				if(sporadicSnow) {
					changeWeather(weatherType.STARTSNOWING);
				}
			}
		}

		switch(weather) {
		case weatherType.STARTRAINING:
			// At 0.002 per 60 fps frame, going from 1.0 down to 0.6 takes 200 frames, about 3.3 s.
			rainFade -= 0.002f * adjFPS;
			if(rainFade <= RAIN_LIGHT) {
				rainFade = RAIN_LIGHT;
				changeWeather(weatherType.RAINING);
			}
			break;
		case weatherType.STOPRAINING:
			rainFade += 0.002f * adjFPS;
			if(rainFade >= 1.0f) {
				rainFade = 1.0f;
				sfx.playSunnySounds();
				// Rain that ends by day leaves a rainbow for 600 units of systemTime; by night it
				// turns cloudy.
				if(isDay()) {
					changeWeather(weatherType.RAINBOW);
					timeToNextWeatherChange = systemTime + 600;
				}
				else {
					changeWeather(weatherType.CLOUDY);
				}
			}
			break;
		case weatherType.RAINING:
			rainFade = RAIN_LIGHT;
			// timeToNextThunder of 0 means not yet scheduled, so the first pass only sets a time.
			// Each later pass flashes lightning, plays thunder 0.5 to 2 s later, and schedules the
			// next pass 8 to 28 s on.
			if(thunderStorm && Time.time > timeToNextThunder) {
				if(timeToNextThunder > 0.0f) {
					lightningOn = 1.0f;
					sfx.playSoundFXDelayed(SoundFXController.fx.SFX_THUNDER, 0.5f + UnityEngine.Random.value * 1.5f);
				}
				timeToNextThunder = Time.time + 8.0f + UnityEngine.Random.value * 20.0f;
			}
			break;
		case weatherType.STARTSNOWING:
			// Going from 0 to 1 at 0.002 per 60 fps frame takes 500 frames, about 8.3 s.
			snowTransparencyLevel += 0.002f * adjFPS;
			if(snowTransparencyLevel >= 1.0f) {
				snowTransparencyLevel = 1.0f;
				changeWeather(weatherType.SNOWING);
			}
			break;
		case weatherType.STOPSNOWING:
			snowTransparencyLevel -= 0.002f * adjFPS;
			if(snowTransparencyLevel <= 0.0f) {
				snowTransparencyLevel = 0.0f;
				changeWeather(weatherType.CLOUDY);
			}
			break;
		case weatherType.SNOWING:
			snowTransparencyLevel = 1.0f;
			break;
		// Covers SUNNY, CLOUDY, FOGGY and RAINBOW: no rain dimming and no snow.
		default:
			rainFade = 1.0f;
			snowTransparencyLevel = 0.0f;
			break;
		}

		if(weather == weatherType.RAINING || weather == weatherType.STARTRAINING || weather == weatherType.STOPRAINING)
			sfx.setRainfallVolume((1.0f - rainFade) / (1.0f - RAIN_LIGHT));

		// Particles show only while rain or snow is falling or starting, not during the stop
		// fades.
		bool raining = weather == weatherType.RAINING || weather == weatherType.STARTRAINING;
		bool snowing = weather == weatherType.SNOWING || weather == weatherType.STARTSNOWING;
		// Overcast covers CLOUDY and every rain and snow state.
		bool overcast = weather != weatherType.SUNNY && weather != weatherType.FOGGY && weather != weatherType.RAINBOW;

		rainEffect.SetActive(raining);
		snowEffect.SetActive(snowing);

		clouds1.SetActive(overcast);
		if(overcast) {
			// Cloud opacity never drops below 0.5 and rises with rain or snow intensity: RAINING
			// gives 1.0, and a half-done rain fade (rainFade 0.8) gives 0.5.
			float cover = Mathf.Max(0.5f, Mathf.Max((1.0f - rainFade) / (1.0f - RAIN_LIGHT), snowTransparencyLevel));
			cloudsMaterial1.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, cover);
			cloudsMaterial2.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, cover);
		}

		bool foggy = weather == weatherType.FOGGY;
		fogEffect.SetActive(foggy);
		fogLayer1.SetActive(foggy);
		fogLayer2.SetActive(foggy);
		fogLayer3.SetActive(foggy);
		fogLayer4.SetActive(foggy);

		// Ground snow shows at any level above 0, with alpha equal to the level.
		snowGroundCover.SetActive(snowTransparencyLevel > 0.0f);
		snowGroundCover2.SetActive(snowTransparencyLevel > 0.0f);
		if(snowTransparencyLevel > 0.0f) {
			snowGroundCover.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, snowTransparencyLevel);
			snowGroundCover2.GetComponent<Renderer>().material.color = new Color(1.0f, 1.0f, 1.0f, snowTransparencyLevel);
		}
		// Houses and hills switch texture sets at half snow cover, in either direction.
		setSnowTextures(snowTransparencyLevel >= 0.5f);

		// God beams appear only in sunny or rainbow weather during the day.
		allGodBeams.SetActive((weather == weatherType.SUNNY || weather == weatherType.RAINBOW) && isDay());

		// cloud shadows roll over the town on cloudy days
		if(weather == weatherType.CLOUDY) {
			cloudRollTime += Time.smoothDeltaTime;
			// Cloud shadows dim the light between 0.7 and 1.0, one cycle about every 12.6 s.
			cloudRollEffect = 0.85f + 0.15f * Mathf.Sin(cloudRollTime * 0.5f);
		}
		else {
			cloudRollEffect = Mathf.Lerp(cloudRollEffect, 1.0f, 0.05f * adjFPS);
		}
		// At night the cookie is left as it was.
		if(!isNight()) {
			sunlight.cookie = (weather == weatherType.CLOUDY) ? cloudCookie : null;
		}
	}

	/// <summary>
	/// On houses, only textures equal to the current set's texture are replaced, so other materials
	/// keep theirs; hill renderers are set outright.
	/// </summary>
	private void setSnowTextures(bool snow) {
		if(snow == snowTexturesOn)
			return;
		snowTexturesOn = snow;

		Texture from = snow ? houseNormalTexture : houseSnowTexture;
		Texture to = snow ? houseSnowTexture : houseNormalTexture;
		for(int i = 0; i < houses.Length; i++) {
			if(houses[i] == null)
				continue;
			Renderer[] r = houses[i].GetComponentsInChildren<Renderer>();
			for(int n = 0; n < r.Length; n++) {
				if(r[n].material.mainTexture == from)
					r[n].material.mainTexture = to;
			}
		}

		Renderer[] hr = thehills.GetComponentsInChildren<Renderer>();
		for(int n = 0; n < hr.Length; n++) {
			hr[n].material.mainTexture = snow ? hillSnowTexture : hillNormalTexture;
		}
	}

	/// <summary>
	/// Hides every weather object and the lightning but keeps the weather state, so doWeather
	/// brings the effects back outdoors.
	/// </summary>
	public void turnOffWeatherEffects() {
		rainEffect.SetActive(false);
		snowEffect.SetActive(false);
		clouds1.SetActive(false);
		fogEffect.SetActive(false);
		fogLayer1.SetActive(false);
		fogLayer2.SetActive(false);
		fogLayer3.SetActive(false);
		fogLayer4.SetActive(false);
		snowGroundCover.SetActive(false);
		snowGroundCover2.SetActive(false);
		allGodBeams.SetActive(false);
		lightningOn = 0.0f;
	}

	// ambient only: the sun light is switched off and only the ambient light lights the scene
	public void setAmbientLightOnly(bool ambientOnly) {
		// Switching off both the sunlight light and the Light on sunlights leaves only ambient
		// light.
		ambientLightOnly = ambientOnly;
		sunlight.enabled = !ambientOnly;
		sunlights.GetComponent<Light>().enabled = !ambientOnly;
	}

	/* ======= cutscenes ======= */

	public void initCutscene(int type, GameObject target, string text, float time) {
		// The target's position is taken now; the object itself is kept for the celebration.
		queueCutscene(type, target.transform.position, text, time, target);
	}

	public void initCutscene(int type, Vector3 pos, string text, float time) {
		queueCutscene(type, pos, text, time, null);
	}

	/// <summary>
	/// While one cutscene plays, later requests join the queue in arrival order; once eight are
	/// waiting, further requests are discarded.
	/// </summary>
	private void queueCutscene(int type, Vector3 pos, string text, float time, GameObject target) {
		if(cutsceneOn) {
			// another cutscene is playing: this one follows it
			if(stackCutsceneTot < MAXSTACKEDCUTSCENES) {
				stackCutsceneType[stackCutsceneTot] = type;
				stackCutscenePos[stackCutsceneTot] = pos;
				stackCutsceneText[stackCutsceneTot] = text;
				stackCutsceneTime[stackCutsceneTot] = time;
				stackCutsceneObject[stackCutsceneTot] = target;
				stackCutsceneTot++;
			}
			return;
		}

		// Nothing is playing, so the queue count is cleared and this cutscene starts at once.
		stackCutsceneTot = 0;
		startCutscene(type, pos, text, time, target);
	}

	/// <summary>
	/// Only sets state; phase 0 of doCutscene does the camera setup once the player is free.
	/// </summary>
	private void startCutscene(int type, Vector3 pos, string text, float time, GameObject target) {
		Debug.Log("VT: Cutscene " + type + " at " + pos);
		cutscene = type;
		cutsceneLookAt = pos;
		cutsceneText = text;
		cutsceneDuration = time;
		cutsceneObject = target;
		cutscenePhase = 0;
		cutsceneOn = true;
	}

	/// <summary>
	/// True while a cutscene plays or any cutscene waits in the queue.
	/// </summary>
	public bool isCutsceneOnOrPending() {
		return cutsceneOn || stackCutsceneTot > 0;
	}

	// returns true while the cutscene holds the screen (the rest of the update is skipped)
	public bool doCutscene() {
		// Advances one phase per call: 0 waits, 1 starts the clock, 2 flies out over 2 s, 3 holds
		// while the message shows, and 4 flies back over 2 s and ends.
		float s;

		switch(cutscenePhase) {
		case 0:
			// wait until the player is outside and free
			if(isInside || playerEntersHousePhase > 0 || speechDialogOn || gameStartActive || menuControl.isMenuOpen()
				|| mayorAdoptionControl.mayorAdoptionScreenOn || hudcontrol.fading != 0 || hudcontrol.isLongMessageOn()) {
				// Returning false keeps the game running normally while the cutscene waits in
				// phase 0.
				return false;
			}
			// The starting camera is saved so phase 4 and endCutscene can return to it exactly.
			cutsceneCameraStartPos = cameramainpos;
			cutsceneCameraStartRot = maincamera.transform.rotation;
			cutsceneYPos = 25.0f;
			// Views the place from 25 high and 37.5 back in -z, the same 1.5 ratio the follow
			// camera uses.
			cutsceneCameraEndPos = new Vector3(cutsceneLookAt.x, cutsceneYPos, cutsceneLookAt.z - cutsceneYPos * 1.5f);
			// The player is stopped and the UI closed so nothing moves under the flight.
			playerOPC.setTargetReached();
			disableGreenMarker();
			hudcontrol.closeTheUI();
			dragMap = false;
			cutscenePhase = 1;
			return true;

		case 1:
			// The start time is taken one frame after setup, so the flight is timed from this
			// frame.
			cutSceneStartTime = Time.time;
			cutscenePhase = 2;
			return true;

		case 2:
			// fly out to the place
			s = cutsceneProgress(2.0f);
			cameramainpos = Vector3.Lerp(cutsceneCameraStartPos, cutsceneCameraEndPos, s);
			maincamera.transform.position = cameramainpos;
			// Position and rotation share the eased fraction, ending with the camera looking
			// straight at the place.
			maincamera.transform.rotation = Quaternion.Slerp(cutsceneCameraStartRot, Quaternion.LookRotation(cutsceneLookAt - cutsceneCameraEndPos), s);
			if(s >= 1.0f) {
				// The message and celebrations start on arrival, and the clock restarts for the
				// hold.
				hudcontrol.showMessage(cutsceneText, cutsceneDuration, false);
				startCutsceneCelebration();
				cutSceneStartTime = Time.time;
				cutscenePhase = 3;
			}
			return true;

		case 3:
			// hold on the place while the news is shown
			maincamera.transform.position = cameramainpos;
			if(celebrationsOn)
				maintainInitialCelebration();
			// The hold ends after cutsceneDuration, or earlier once the message is gone, but never
			// before 1 s.
			if(Time.time > cutSceneStartTime + cutsceneDuration || (Time.time > cutSceneStartTime + 1.0f && !hudcontrol.isMessageOn())) {
				cutSceneStartTime = Time.time;
				cutscenePhase = 4;
			}
			return true;

		case 4:
			// fly back to the player
			s = cutsceneProgress(2.0f);
			// Reverse of phase 2, from the place back to the saved start.
			cameramainpos = Vector3.Lerp(cutsceneCameraEndPos, cutsceneCameraStartPos, s);
			maincamera.transform.position = cameramainpos;
			maincamera.transform.rotation = Quaternion.Slerp(Quaternion.LookRotation(cutsceneLookAt - cutsceneCameraEndPos), cutsceneCameraStartRot, s);
			if(s >= 1.0f) {
				endCutscene();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Smoothstep of the elapsed fraction, clamped so late frames end at exactly 1. At a quarter of
	/// the flight the camera has covered 0.156 of the way, and at half it has covered half.
	/// </summary>
	private float cutsceneProgress(float flightTime) {
		float t = Mathf.Clamp01((Time.time - cutSceneStartTime) / flightTime);
		return t * t * (3.0f - 2.0f * t);
	}

	/// <summary>
	/// Celebrates around the cutscene's subject: type 2 uses the position, others use the target
	/// object when one was given, and otherwise the position through the second helper.
	/// </summary>
	private void startCutsceneCelebration() {
		// no fireworks for a townsperson leaving, nor for the botanical garden news (7)
		if(cutscene == CUTSCENE_OLD_NPC || cutscene == 7)
			return;

		if(cutscene == 2) {
			initCelebrationsAroundPosition(cutsceneLookAt, false);		// the project workers celebrate
		}
		else
		if(cutsceneObject != null) {
			initCelebrationsAroundObject(cutsceneObject, false);
		}
		else {
			initCelebrationsAroundPosition2(cutsceneLookAt, false);
		}
	}

	/// <summary>
	/// Restores the saved camera, then takes queue entry 0, shifts the rest down one slot and
	/// starts it, so queued cutscenes play in the order they were requested.
	/// </summary>
	private void endCutscene() {
		maincamera.transform.rotation = cutsceneCameraStartRot;
		cameramainpos = cutsceneCameraStartPos;
		cutscenePhase = 0;
		cutsceneOn = false;
		cutsceneObject = null;

		if(stackCutsceneTot > 0) {
			int type = stackCutsceneType[0];
			Vector3 pos = stackCutscenePos[0];
			string text = stackCutsceneText[0];
			float time = stackCutsceneTime[0];
			GameObject target = stackCutsceneObject[0];

			for(int i = 0; i < stackCutsceneTot - 1; i++) {
				stackCutsceneType[i] = stackCutsceneType[i + 1];
				stackCutscenePos[i] = stackCutscenePos[i + 1];
				stackCutsceneText[i] = stackCutsceneText[i + 1];
				stackCutsceneTime[i] = stackCutsceneTime[i + 1];
				stackCutsceneObject[i] = stackCutsceneObject[i + 1];
			}
			stackCutsceneTot--;

			startCutscene(type, pos, text, time, target);
		}
	}

	/* ======= dropped objects ======= */

	public bool testObjectGathering(Vector3 hitPoint) {
		// Taps are ignored while distanceMove is set.
		if(distanceMove) {
			return false;
		}

		for(int i = 0; i < totalDroppedObjects; i++) {
			// Hidden slots, objects still falling and, indoors, objects in other rooms can't be
			// picked up; stolen objects are skipped too.
			if(droppedObjects[i] == null || droppedObjectHidden[i] || droppingObject[i] > 0) {
				continue;
			}
			if(isInside && droppedObjectRoom[i] != (int)insideRoomID) {
				continue;
			}
			if(droppedObjectID[i] == (int)HUDControl.UIObjectID.STOLEN_OBJECTS) {
				continue;
			}

			Vector3 vv = droppedObjects[i].transform.position;
			// Hit test with a radius of 2 around the object; -1 means a miss.
			if(testTapOnObject(vv, 2.0f) != -1) {
				Debug.Log("VT: Hit Object = " + i);
				// With a full inventory the method still returns true but starts no walk.
				if(hudcontrol.isInventoryFull(true)) {
					return true;
				}
				playerObjectSelected = droppedObjects[i];
				objectSelected = i;
				playerGatheringObject = true;
				playerGatheringObjectPhase = 1;
				enableGreenMarker(vv, 0, true, 1f);
				initMarkers(player.transform.position, vv);
				Debug.Log("VT: mpw object");
				// allowNearest lets the player walk beside an object lying on an unwalkable spot.
				makePlayerWalkTo(vv, true);
				objectGathered = false;
				return true;
			}
		}
		return false;
	}

	public void doObjectGatheringAction() {
		// the object goes away once picked up, during phase 4
		if(playerObjectSelected == null && playerGatheringObjectPhase < 4) {
			// If the object vanishes before phase 4, the pickup is cancelled.
			playerGatheringObject = false;
			playerGatheringObjectPhase = 0;
			playerOPC.ignoreIdle = false;
			return;
		}

		switch(playerGatheringObjectPhase) {
		case 1:
			// Phase 1 waits until the player is within 2 units, then stops the walk.
			if(Vector3.Distance(player.transform.position, playerObjectSelected.transform.position) < 2f) {
				playerOPC.forceStop = true;
				playerOPC.setTargetReached();
				playerOPC.playershouldrun = false;
				playerGatheringObjectPhase = 2;
				objectGathered = false;
				disableGreenMarker();
			}
			break;
		case 2:
			Vector3 direction = playerObjectSelected.transform.position - player.transform.position;
			playerOPC.RotateTowards2(direction, 100);
			playerGatheringObjectPhase = 3;
			break;
		case 3:
			playerOPC.ignoreIdle = true;
			playerOPC.playerAnimationTypeToPlay = ObjectPathController.animationType.PULLWEED;
			playerGatheringObjectPhase = 4;
			break;
		case 4:
			AnimationState state = playerOPC.cg.GetComponent<Animation>()["pullweed"];
			// Animation time in frames: with a 30 fps clip, frame 20 comes at about 0.67 s, which
			// is when the item is taken.
			float animframe = state.time * state.clip.frameRate;

			state.speed = 1.0f;
			// objectGathered limits the pickup to once per pull.
			if(objectGathered == false && animframe > 20) {
				objectGathered = true;

				// the arrays may have shifted since the tap
				for(objectSelected = 0; objectSelected < totalDroppedObjects; objectSelected++) {
					// If the object is no longer in the table, the search ends at
					// totalDroppedObjects and no pickup happens.
					if(droppedObjects[objectSelected] == playerObjectSelected)
						break;
				}

				// The inventory is checked again because it may have filled during the walk.
				if(objectSelected < totalDroppedObjects && !hudcontrol.isInventoryFull(true)) {
					int n = objectSelected;
					hudcontrol.initUIIconMove(droppedObjects[n].transform.position, droppedObjectID[n], droppedObjectTypeID[n],
						droppedObjectColor[n], droppedObjectUsed[n], droppedObjectCount[n]);
					sfx.playSoundFX(SoundFXController.fx.SFX_PICKUP);
					removeDroppedObject(n);
				}
			}

			// The action ends once the pullweed animation has stopped, which also hands control
			// back to the path controller.
			if(playerOPC.cg.GetComponent<Animation>()["pullweed"].enabled == false) {
				playerGatheringObject = false;
				playerGatheringObjectPhase = 0;
				playerOPC.ignoreIdle = false;
				playerOPC.pathControllerActive = true;
				playerObjectSelected = null;
			}
			break;
		}
	}

	/// <summary>
	/// Searches square rings of 2-unit grid cells around the target's cell, nearest ring first:
	/// ring 0 is the cell itself, ring 1 its 8 neighbours, up to ring 15. If all 961 cells are
	/// taken, it returns the target's own cell anyway.
	/// </summary>
	public Vector3 findNearestEmptyGridSpaceForTarget(Vector3 target) {
		Vector3 g = getGridPos(target);

		for(int r = 0; r < 16; r++) {
			for(int dx = -r; dx <= r; dx++) {
				for(int dz = -r; dz <= r; dz++) {
					// Only cells on the ring's border are tested; the inner cells were covered by
					// smaller rings.
					if(Mathf.Abs(dx) != r && Mathf.Abs(dz) != r)
						continue;

					// Candidates step by 2 units in x and z, one grid cell at a time, with y set
					// to 0.
					Vector3 p = new Vector3(g.x + dx * 2, 0.0f, g.z + dz * 2);
					if(isGridSpaceEmpty(p))
						return p;
				}
			}
		}
		return g;
	}

	/// <summary>
	/// A cell is free when it is walkable and holds no vegetable, plant, hole or dropped object.
	/// </summary>
	private bool isGridSpaceEmpty(Vector3 p) {
		if(!pfc.getWalkable(p) || farmingControl.vegExistsAt(p) || testAnyPlantAt(p) || testHoleExistsAt(p))
			return false;

		// World to grid: halve and truncate toward zero, so x 10.4 is cell 5 and x -3 is cell -1.
		int gx = (int)(p.x / 2);
		int gz = (int)(p.z / 2);
		for(int i = 0; i < totalDroppedObjects; i++) {
			if(droppedObjectX[i] == gx && droppedObjectZ[i] == gz)
				return false;
		}
		return true;
	}

	/* ======= weeds (indices into plantControl's plants) ======= */

	private bool isWeed(int i) {
		// Weeds are plant slots with an object and an ID of 23 or more, except 29.
		return plantControl.plantObject[i] != null && plantControl.plantID[i] >= 23 && plantControl.plantID[i] != 29;
	}

	/// <summary>
	/// Returns the nearest weed within 30 units of the player, or -1 when none is that close.
	/// </summary>
	public int getClosestWeed() {
		int closest = -1;
		float dist = 30.0f;
		for(int i = 0; i < plantControl.totalPlants; i++) {
			if(!isWeed(i))
				continue;
			float d = Vector3.Distance(plantControl.plantObject[i].transform.position, player.transform.position);
			if(d < dist) {
				dist = d;
				closest = i;
			}
		}
		return closest;
	}

	public int getRandomWeed() {
		if(plantControl.totalPlants == 0)
			return -1;

		// Makes totalPlants + 100 random tries, so with few weeds among many plants it can return
		// -1 even though weeds exist.
		for(randomWeedTot = 0; randomWeedTot < plantControl.totalPlants + 100; randomWeedTot++) {
			int index = (int)(UnityEngine.Random.value * plantControl.totalPlants);
			// Random.value can be exactly 1.0, which would give index totalPlants; the bound check
			// rejects it.
			if(index < plantControl.totalPlants && isWeed(index))
				return index;
		}
		return -1;
	}

	/* ======= seats ======= */

	public bool testTapOnSeat() {
		// No new seat is taken while already sitting or walking to one, or with any tool in hand.
		if(playerSitDown > 0)
			return false;
		if(playerHasNet || playerHasShovel || playerHasMachete || playerHasPickaxe || playerHasAxe || playerHasWateringCan)
			return false;

		RaycastHit hit;
		Ray ray = maincamera.ScreenPointToRay(Input.mousePosition);
		if(!Physics.Raycast(ray, out hit))
			return false;

		GameObject seat = null;
		bool lakeBench = false;

		// Indoors, only the player's room and NPC rooms have seats.
		if(isInside) {
			if(insideRoomID != ROOMIDS.ROOM && insideRoomID != ROOMIDS.NPC_ROOM)
				return false;

			// Furniture colliders are named "Furniture" plus the ID, with "(Clone)" on
			// instantiated copies; after both are stripped, the rest must parse as an integer ID.
			string vs = hit.collider.gameObject.name;
			if(!vs.Contains("Furniture"))
				return false;
			vs = vs.Replace("Furniture", string.Empty).Replace("(Clone)", string.Empty);
			int fId;
			if(!int.TryParse(vs, out fId))
				return false;
			string fname = townFeatureUI.getFurnitureItemName(fId);
			// The item name decides whether it is a seat: it must contain Chair, Couch, Sofa or
			// Stool.
			if(!fname.Contains("Chair") && !fname.Contains("Couch") && !fname.Contains("Sofa") && !fname.Contains("Stool"))
				return false;
			seat = hit.collider.gameObject;
		}
		else {
			// Outdoors, the tapped collider or one of its parents must be a park bench or a lake
			// bench.
			seat = findSeat(hit.collider.gameObject, generatedTown.benches);
			if(seat == null) {
				seat = findSeat(hit.collider.gameObject, generatedTown.lakeBenches1);
				lakeBench = seat != null;
			}
			if(seat == null)
				return false;
		}

		// the same placing the townsfolk use for sitting on benches
		Vector3 benchPos = seat.transform.position;
		// From the seat's Y rotation the code derives benchPos (1.5 off the pivot),
		// playerSitDownPos (where the player sits), playerBenchPos (the approach point 1.2 further
		// on) and seatDirection (the facing).
		float angle = seat.transform.rotation.eulerAngles.y;
		float dirX, dirZ;
		if(lakeBench) {
			// The (int) cast truncates, so lake benches turned less than 1° get no x shift. At
			// angle 0 the player sits on the pivot, faces +z and approaches from 1.2 in +z.
			if((int)angle != 0)
				benchPos.x += Mathf.Cos(angle * Mathf.Deg2Rad) * 1.5f;
			benchPos.z += Mathf.Sin(angle * Mathf.Deg2Rad) * 1.5f;
			dirX = Mathf.Cos((angle - 90.0f) * Mathf.Deg2Rad);
			dirZ = Mathf.Sin((angle - 90.0f) * Mathf.Deg2Rad);
			playerSitDownPos = benchPos;
		}
		else {
			// Park bench at angle 0: dir is (1, 0) and benchPos moves 1.5 in +z. The player sits 1
			// unit in -x from there, faces +x, and approaches from 1.2 in +x.
			dirX = Mathf.Cos(angle * Mathf.Deg2Rad);
			dirZ = Mathf.Sin(angle * Mathf.Deg2Rad);
			benchPos.x += Mathf.Cos((angle + 90.0f) * Mathf.Deg2Rad) * 1.5f;
			benchPos.z += Mathf.Sin((angle + 90.0f) * Mathf.Deg2Rad) * 1.5f;
			playerSitDownPos = benchPos;
			playerSitDownPos.x -= dirX;
			playerSitDownPos.z += dirZ;
		}
		seatDirection = new Vector3(dirX, 0.0f, -dirZ);

		playerBenchPos = benchPos;
		playerBenchPos.x += dirX * 1.2f;
		playerBenchPos.z -= dirZ * 1.2f;
		// Both points are set to the player's height so the walk and the settling lerp stay on the
		// ground.
		playerBenchPos.y = player.transform.position.y;
		playerSitDownPos.y = player.transform.position.y;
		playerPreSitDownPos = playerBenchPos;

		benchToSitOnObject = seat;

		Debug.Log("VT: Tap on seat " + seat.name);
		// With no path, the seat is released and the tap is not treated as a seat tap.
		if(!makePlayerWalkTo(playerBenchPos, true)) {
			benchToSitOnObject = null;
			return false;
		}
		// Phase 1 of doPlayerSitDownGeneral now watches the walk.
		playerSitDown = 1;
		enableGreenMarker(playerBenchPos, 0f, true, 1f);
		initMarkers(player.transform.position, playerBenchPos);
		return true;
	}

	/// <summary>
	/// Climbs from the hit object through its parents, so tapping any child part of a bench finds
	/// it; a null list or no match gives null.
	/// </summary>
	private GameObject findSeat(GameObject hitObject, GameObject[] seats) {
		if(seats == null)
			return null;
		for(Transform t = hitObject.transform; t != null; t = t.parent) {
			for(int i = 0; i < seats.Length; i++) {
				if(seats[i] != null && seats[i] == t.gameObject)
					return seats[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Phases: 1 walking, 2 settling for 0.5 s, 3 seated, 6 standing up; any other value does
	/// nothing.
	/// </summary>
	public void doPlayerSitDownGeneral() {
		switch(playerSitDown) {
		case 1: // walking to the seat
			// Arrival means within 1.5 units of the approach point; a failed path cancels the sit
			// instead.
			if(Vector3.Distance(player.transform.position, playerBenchPos) < 1.5f) {
				playerOPC.setTargetReached();
				playerOPC.forceStop = true;
				playerOPC.playershouldrun = false;
				disableGreenMarker();
				playerOPC.cg.GetComponent<Animation>().CrossFade("idlemove");
				rTimeSD = Time.time + 0.5f;
				playerSitDown = 2;
			}
			else
			if(playerOPC.noPathFound) {
				playerSitDown = 0;
				benchToSitOnObject = null;
			}
			break;

		case 2: // turn round and settle onto the seat
			playerOPC.RotateTowards2(seatDirection, 5f);
			// Eases 10% of the remaining gap per frame, then snaps onto the seat when the 0.5 s is
			// up.
			player.transform.position = Vector3.Lerp(player.transform.position, playerSitDownPos, 0.1f);
			if(Time.time > rTimeSD) {
				player.transform.position = playerSitDownPos;
				playerOPC.cg.initSitDown();
				playerSitDown = 3;
			}
			break;

		case 3: // sitting
			player.transform.position = playerSitDownPos;
			break;

		case 6: // standing up
			// Stands up when the character's sit state reaches 3, or after the 2 s timeout set by
			// endPlayerSitDownGeneral.
			if(playerOPC.cg.sitDown == 3 || Time.time > rTimeSD) {
				player.transform.position = playerPreSitDownPos;
				benchToSitOnObject = null;
				finishPlayerSitDown();
			}
			break;
		}
	}

	/// <summary>
	/// A seated player without quick plays the stand-up and moves to phase 6. Otherwise the sit
	/// ends at once, putting the player back at the approach point if they had reached the seat.
	/// During phase 6 a call only stops the walk.
	/// </summary>
	public void endPlayerSitDownGeneral(bool quick) {
		quickSit = quick;
		playerOPC.setTargetReached();
		if(playerSitDown >= 6)
			return;

		if(playerSitDown >= 3 && !quick) {
			playerOPC.cg.actionMod = CharacterGeneration.actionMods.SITDOWN;
			playerOPC.cg.sitDown = 2;
			rTimeSD = Time.time + 2.0f;
			playerSitDown = 6;
		}
		else {
			if(playerSitDown >= 2)
				player.transform.position = playerPreSitDownPos;
			benchToSitOnObject = null;
			finishPlayerSitDown();
		}
	}

	/* ======= placing and tapping in town ======= */

	public void testButterflySwipe() {
		// a swipe swing is under way: keep facing the swiped bug until the swing ends
		if(holdButterflyCaught >= 0.0f) {
			// Keeps turning toward the swiped bug while the catch swing runs.
			if(butterflySwiped >= 0 && aic.insectObjects[butterflySwiped] != null) {
				playerOPC.RotateTowards2(aic.insectObjects[butterflySwiped].transform.position - player.transform.position, 10.0f);
			}
			// The swing ends once at least 1 s has passed and the swingnet animation has stopped.
			if(Time.time > holdButterflyCaught && !playerOPC.cg.GetComponent<Animation>()["swingnet"].enabled) {
				holdButterflyCaught = -1.0f;
				butterflySwiped = -1;
				swingingNet = false;
			}
			return;
		}

		// Two-finger touches, being indoors, distance moves and HUD drags all cancel any swipe.
		if(Input.touchCount == 2 || isInside || distanceMove || hudcontrol.hudDragAndDrop()) {
			bswipedown = false;
			swingingNet = false;
			return;
		}

		// A new press arms the swipe and resets its length, unless it lands in the bottom-left HUD
		// rectangle (y below getUIYpos and x below getUIWidth).
		if(Input.GetMouseButtonDown(0)) {
			// not from the HUD panel
			bswipedown = !(mousePos.y < hudcontrol.getUIYpos() && mousePos.x < hudcontrol.getUIWidth());
			swipeLength = 0.0f;
			butterflyWasSwiped = false;
			pmousepos = Input.mousePosition;
			if(bswipedown)
				initSwipeLine();
			return;
		}

		if(!bswipedown)
			return;

		if(!Input.GetMouseButton(0)) {
			bswipedown = false;
			swingingNet = false;
			return;
		}

		Vector3 m = Input.mousePosition;
		// Until the swing starts, pmousepos follows the pointer each frame, so move is the
		// movement in the last frame.
		float move = Vector3.Distance(m, pmousepos);
		swipeLength += move;

		// a quick flick across the screen swings the net; a slow drag moves the map
		if(!swingingNet && move > 20.0f * touchxadj) {
			// The swing starts on a frame that moves more than 20 × touchxadj pixels, for example
			// 20 px at scale 1.
			swingingNet = true;
		}
		if(!swingingNet) {
			pmousepos = m;
			return;
		}

		drawSwipe();

		for(int i = 0; i < aic.insectObjects.Length; i++) {
			if(aic.insectObjects[i] == null || !aic.insectObjects[i].activeSelf)
				continue;

			Vector3 bugPos = aic.insectObjects[i].transform.position;
			// Only active bugs within 12 world units of the player can be swiped.
			if(Vector3.Distance(bugPos, player.transform.position) > 12.0f)
				continue;

			Vector3 sp = maincamera.WorldToScreenPoint(bugPos);
			sp.z = 0.0f;
			// A hit is the pointer within 48 × touchxadj pixels of the bug's screen position; the
			// first bug in array order wins.
			if(Vector3.Distance(sp, m) < 48.0f * touchxadj) {
				butterflySwiped = i;
				butterflyWasSwiped = true;
				netPoint = bugPos;
				initiateNet();
				playerOPC.setTargetReached();
				// Holds the swing for 1 s and uses up the press: no drag, no down state, and the
				// release is not taken as a tap.
				holdButterflyCaught = Time.time + 1.0f;
				bswipedown = false;
				mouseDown = false;
				dragMap = false;
				ignoremouseup = true;
				break;
			}
		}
	}

	// the northern lands lie across the river, cut off until the bridge is fixed
	public bool testTapOnNorthernLands(Vector3 pos) {
		// A point is north when its z is above -30; z -29 is north, z -31 is not.
		return pos.z > -30.0f;
	}

	// true when the house is not on a free building plot
	public bool testCollisionOutsidePlot(GameObject house) {
		// Only free plots count: no construction started, no house, and not the player's own.
		for(int i = 0; i < generatedTown.buildingPlots.Length; i++) {
			BuildingPlotControl bpc = generatedTown.buildingPlots[i].GetComponent<BuildingPlotControl>();
			if(bpc.constructionStartedTime > 0 || bpc.houseRef != -1 || bpc.isPlayerPlot)
				continue;

			// A plot's house spot lies 4 in x and 16 in z from its pivot, and a house within 20 of
			// it stands on the plot. For example, a plot at (100, 50) puts the spot at (104, 66),
			// and a house at (110, 66) is 6 away, so it is on the plot.
			Vector3 plotHousePos = generatedTown.buildingPlots[i].transform.position;
			plotHousePos.x += 4f;
			plotHousePos.z += 16f;
			plotHousePos.y = house.transform.position.y;
			if(Vector3.Distance(house.transform.position, plotHousePos) < 20f)
				return false;
		}
		return true;
	}

	// true when the feature overlaps a building, house, plot, tree or another feature (ground and roads aside)
	public bool testLandmarkCollision(GameObject feature) {
		// A feature without colliders is never reported as colliding.
		Collider[] own = feature.GetComponentsInChildren<Collider>();
		if(own.Length == 0)
			return false;

		// One axis-aligned box encloses all of the feature's colliders, so any box overlap counts,
		// even where the actual shapes don't touch.
		Bounds b = own[0].bounds;
		for(int i = 1; i < own.Length; i++) {
			b.Encapsulate(own[i].bounds.min);
			b.Encapsulate(own[i].bounds.max);
		}

		// Missing or inactive colliders and the feature's own colliders are skipped.
		for(int j = 0; j < collisionObjects.Length; j++) {
			Collider c = collisionObjects[j];
			if(c == null || c.gameObject == null || !c.gameObject.activeInHierarchy)
				continue;
			if(c.gameObject.layer == (int)Layers.TERRAIN || c.gameObject.layer == (int)Layers.PATH)		// ground and roads
				continue;

			bool isOwn = false;
			for(int k = 0; k < own.Length; k++) {
				if(own[k] == c) {
					isOwn = true;
					break;
				}
			}
			if(isOwn)
				continue;

			if(c.bounds.Intersects(b))
				return true;
		}
		return false;
	}
}
