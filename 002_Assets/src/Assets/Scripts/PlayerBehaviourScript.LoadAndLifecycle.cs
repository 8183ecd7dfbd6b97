/*
 * Runs the game's start-up and its save and sync housekeeping. loadGame is a step machine: each
 * call runs the case for loadPhase, redraws the splash and loading bar, and moves loadPhase up by
 * one until it reaches 20. Phase 6 decides whether the save comes from the device or the server,
 * and phase 20 hides the splash once the fade finishes and sets loaded. handleSaveGame,
 * updateLogin and checkForExternalGame use shared flags (testForExternalPlay, restoreLogin,
 * checkForTimeCheat, loadCloudGame) and the FBSyncPhase counter. The pause and focus handlers
 * reset those flags, so a server check starts again after the app returns.
 */
using UnityEngine;
using System.Text;
using System.IO;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public partial class PlayerBehaviourScript : MonoBehaviour {

	#region FIELDS
	
		private static int MAXROOMOBJECTS = 256;	
	
		private static int maxGrass = 512;
	
		public static long grassGrowTime = 57600;

		private static int MAXDROPPEDOBJECTS = 512;
	
		/// <summary>
		/// Season codes, numbered 1 to 3.
		/// </summary>
		public static int SUMMER = 1;
		public static int AUTUMN = 2;
		public static int WINTER = 3;
	
		/// <summary>
		/// Caps rendering at 60 frames per second before any loading starts.
		/// </summary>
		public void Start() {
		Application.targetFrameRate = 60;
		
		Supersonic.Agent.start();
	}
	#endregion

	#region LOAD SAVE
	

	/// <summary>
	/// Each call runs one phase, so loading is spread over many calls. A phase that returns early
	/// skips the bar update and the increment at the end, so the same phase runs again on the next
	/// call.
	/// </summary>
	void loadGame() {


		int i,j,k;

		float sy = (float)Screen.height;
		// Splash width keeps a 1024:577 ratio to the screen height. For example, a 1280x577 screen
		// gives ix = 1024, and the splash is centred at x = (1280-1024)/2 = 128.
		float ix = (float)Screen.height/577*1024;
		float rx = (float)Screen.width/1024;

		float ms, mt;
		ms = (float)Screen.height/600;

		
		Rect r = new Rect((Screen.width-ix)/2, 0, ix, sy);
		 // On a 4:3 screen the splash fills the whole screen instead of the letterboxed rect.
		 if (getIsIpad() == true) {
			r = new Rect(0, 0, Screen.width,Screen.height);
		 }
		splash.pixelInset = r;
		// The bar is 288 units wide, scaled by rx, and centred. On a 1024-wide screen rx = 1, so
		// it starts at x = 512-144 = 368.
		loadingbarX = Screen.width/2;
		loadingbarX -= 144*rx;
		loadingbarY = 54*ms;
		loadingCover.pixelInset = new Rect(loadingbarX, loadingbarY, 288*rx, 32*ms);
		loadingUnderlay.pixelInset = new Rect(loadingbarX, loadingbarY, 288*rx, 32*ms);
		
	switch (loadPhase) {
		case 0:
				sfx.muteAllSoundFX(true);
				if (getIsIpad() == true) {
						Debug.Log("VT: 4/3 Screen Res Detected");
				splash.texture = (Texture)Resources.Load("SplashScreenIOS");
				}
				else {
				splash.texture = (Texture)Resources.Load("SplashScreen");
				}

				r = new Rect((Screen.width-ix)/2, 0, ix, sy);
				if (getIsIpad() == true) {
			r = new Rect(0, 0, Screen.width,Screen.height);
				}
				splash.pixelInset = r;
				splash.enabled = true;
				loadingbar.enabled = true;
				loadingText2.enabled = true;
				loadingText2.fontSize = (int)(26*rx);
				loadingText2.pixelOffset = new Vector2(Screen.width/2-2, 42*ms);
			
				
				loadingCover.enabled = true;
				loadingUnderlay.enabled = true;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			linkFBTimeOut = Time.time + 5;

			// sUID is built but not used in this phase. On PC with debugUUID set, only the local
			// token file is deleted.
			string sLocalFile = Application.persistentDataPath + "/localstorage.txt";
			string sUID = Application.persistentDataPath + "/c.txt";
			if (debugUUID==true && Application.isMobilePlatform==false) {
				Debug.Log("VT: Deleting Login Token on PC!!");
				File.Delete(sLocalFile);
			}

				break;
		case 1:
				Shader.WarmupAllShaders();
				Debug.Log("VT: Warm Up Shaders");
				sfx.setMusicToPlay(10);
				socialAPIControl.login();
				
				break;
		case 2:
				systemTime = getSystemTime();
				
				playertarget = GameObject.Find("Male1 Target").transform;
				
				
				minimapcamera = GameObject.Find("HUD Mini Map Container");
				
				maincameraobject = GameObject.Find("MainCamera");
				
				thetown = GameObject.Find("New Town");
				
				generatedTown = thetown.GetComponent<TownGeneration>();

				
				for (i=0; i<interiors.Length; i++) {
					interiors[i].SetActive(false);
				}
				break;
		case 3:
				windows = GameObject.FindGameObjectsWithTag("Window");
				lampposts = GameObject.FindGameObjectsWithTag("LampPost");
				pathMarkers = GameObject.FindGameObjectsWithTag("Path Marker");
				
				for (i=0; i<pathMarkers.Length; i++) {
					pathMarkers[i].SetActive(false);
				}

				break;
		case 4:
	
				maincamera = maincameraobject.GetComponent<Camera>();
		
				playertarget.position = player.transform.position;
	
				cameramainpos = maincamera.transform.position;
				camerayposinit = 20;
				zoomin = 15;
				cameramainpos.x += player.transform.position.x - cameramainpos.x;
				cameramainpos.y = camerayposinit;// MANUAL SETTING Y NOT ADJUSTED BY Z
				cameramainpos.z += player.transform.position.z - zoomin - cameramainpos.z;
				cameraZdistance = cameramainpos.y*1.5f;
				cameramainposcopy = cameramainpos;
	
				playerOPC = player.GetComponent<ObjectPathController>();
				playerOPC.initFaces();
				playerOPC.thisobjectselected = true;	
				playerOPC.playerTargetReached = false;
	
				hudcontrol = minimapcamera.GetComponent<HUDControl>();
				hudcontrol.fadeSpeed = 0.5f;
	
				pfc.InitializePathfinder();
	
				// Clears the first 64 entries of housesObscure.
				for (i=0; i<64; i++) {
					housesObscure[i] = 0;
				}
				break;
		case 5:
				doorArrow.transform.position = offscreen;

				Vector3 po;
				po = Vector3.zero;
				
				netParticles.gameObject.SetActive(true);
				netParticles.transform.position = po;
				netParticles.Clear();
				netParticles.Emit(64);
			
				turnOffSpeechDialog(false);
		
				// Touch input is scaled against a 1024x600 reference, the same one used for ms and
				// rx.
				touchxadj = (float)Screen.width/1024;
				touchyadj = (float)Screen.height/600;


				setAmbientLightOnly ( false );

				snowEffect.SetActive(false);
				rainEffect.SetActive(false);
				clouds1.SetActive(false);
                 

					allGodBeams.SetActive(false);

				setPlayerLimits(townPlayerLimits,0,0);
				setCameraLimits(townCameraLimits,0,0);

					zoomBack = false;

				loadGameFromServerPhase = 0;
				break;
			case 6:
				// Offline, loading does not wait for login. Online, it stays in phase 6 until
				// login succeeds or socialAPILoginTimeout passes.
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					Debug.Log("VT: Internet not reachable!!");
				}	
				else {
					if (socialAPIControl.loggedIntoSocialAPI == false && socialAPIControl.socialAPILoginTimeout > Time.time) {
						return;	
					}
				}

			if (FORCELOADFROMSERVER==true || debugUUID == true) {
				cloudLoad = true;
			}

			// Forcing a device load wins over FORCELOADFROMSERVER, but only when debugUUID is off.
			if (FORCELOADFROMDEVICE==true && debugUUID == false) {
				cloudLoad = false;	
			}
			else {



				// Runs once, because loadGameFromServerPhase moves from 0 to 1. It loads the
				// device save only to read ServerSaveHash and the CloudLoad flag, then clears
				// everything again. The server load is then requested with or without cloud mode.
				if (socialAPIControl.loggedIntoSocialAPI == true && loadGameFromServerPhase == 0) {
					testForExternalPlay = true;
					FBSyncPhase = 0;
					loadGameFromServerPhase = 1;

					PlayerPrefs.DeleteAll();
					PlayerPrefs.loadGameFromDevice();

					if (PlayerPrefs.GetString("ServerSaveHash") == null) {
						noLocalSaveHashFound = true;
					}

					// CloudLoad is written as true in checkForExternalGame just before a restart.
					// Finding it here means the server copy is used and the external-play check is
					// skipped.
					if (PlayerPrefs.GetBool("CloudLoad") == true) {
						cloudLoad = true;
						testForExternalPlay = false;
						Debug.Log("VT: testForExternalPlay set to false");
					}
					
					PlayerPrefs.DeleteAll();
					
					if (cloudLoad == true) {
						Debug.Log("VT: LOAD GAME FROM CLOUD ON INIT!!");
						socialAPIControl.loadGame(true);		
						FBSynched = true;
					}
					else {
						socialAPIControl.loadGame(false);			
					}
				}
				if (loadGameFromServerPhase == 1) {
					
						// Stays in phase 6 until the server load succeeds or
						// socialAPILoadGameTimeout passes.
						if (socialAPIControl.gameLoadSucceeded == false && socialAPIControl.socialAPILoadGameTimeout > Time.time) {
							return;
						}


					
					if (socialAPIControl.gameLoadFailed == true) {
						Debug.Log("VT: Veltalia game load failed!!");
						//follow post menu load
						cloudLoad = false;
						FBSynched = false;

						PlayerPrefs.DeleteAll();
					}
					else if (noLocalSaveHashFound == true && socialAPIControl.gameSaveSize > 1024) {
						Debug.Log("VT: Veltalia no local save hash found but game on server saved");
						if (!cloudLoad) {
							testForExternalPlay = true;							
						}
					}
				}
			}

			
				// Without a cloud load, the device save is loaded in full here. That is the data
				// the later phases restore from.
				if (cloudLoad == false) {
					//LOAD GAME FROM DEVICE
					
					PlayerPrefs.DeleteAll();
					PlayerPrefs.loadGameFromDevice();
				}
				else
					if (cloudLoad == true)
					{
						
							mmRestorePending = true;
							if (socialAPIControl.gameLoadSucceeded == true)
							{
								
									mmRestoreFailed = false;
									PlayerPrefs.SetBool("Support", false);
							}
							
							if (socialAPIControl.gameLoadFailed == true)
							{
					mmRestoreFailed = true;
				}
			}
				
				// CloudLoad is cleared so the next start does not force a cloud load again.
				PlayerPrefs.SetBool("CloudLoad", false);
				
				PlayerPrefs.SetInt("House Bought", 0);	// reset if game exited whilst restoring from cloud;

			
				int prevVersion = PlayerPrefs.GetInt("version");

				// A saved time-of-day offset above zero also restores the saved days and hours and
				// marks the time as set by hand.
				hudcontrol.timeofdayAdvance = (int)PlayerPrefs.GetLong("TODA");
				systemTime = getSystemTime();
			

				if (hudcontrol.timeofdayAdvance > 0) {
					hudcontrol.timeofdaydays = PlayerPrefs.GetInt("TODAD");
					hudcontrol.timeofdayhours = PlayerPrefs.GetInt("TODAH");
					hudcontrol.settingTimeManually = true;
				}
					
				tfc.restoreTownFeatures();

				break;
			case 7:
				initNewTown();

				break;
			case 8:
				socialAPIControl.getServerTime();
				break;
			case 9:
				nightlights = GameObject.FindGameObjectsWithTag("Light");
				for (i=0; i<nightlights.Length; i++) {
					nightlights[i].SetActive(false);
				}
		
				setWeather( (weatherType) PlayerPrefs.GetInt("weather") );
			
				
				break;
			case 10:
				initialiseGrass();
				break;
			case 11:
				break;
			case 12:
				
				if (getIsIpad()) {
					isIpad = true;
				}
				loadAll();	// No need to save when app paused cos of this
		
		
				break;
			case 13:
				restorePlants();
				break;
			case 14:
				restoreHoles();
				break;
			case 15:
				restoreDroppedObjects();
				break;
			case 16:
				restorePlayerPos();
				break;
			case 17:
				createRandomWalkToPositions ();
				break;
			case 18:
				ready = true;
				Debug.Log("VT: Game Initialised End of Load");
				break;
			case 19:
			// first off turn on holidays
			holidayControl.updateHolidayEvents();
			hudcontrol.setFadeDown();
		
				break;
			case 20:

				// Waits until the fade started in phase 19 is complete. Until then loadPhase stays
				// at 20 and this check repeats on each call.
				if (hudcontrol.fadeamount == 1) {
					splash.enabled = false;
					loadingbar.enabled = false;
					loadingText.enabled = false;
					loadingText2.enabled = false;
					loadingCover.enabled = false;
					loadingUnderlay.enabled = false;
					loaded = true;

					if (PlayerPrefs.GetBool("OnlineTest") && TESTVERSION == false) {
						fiveOClockResetOnlineTest = true;
						fiveOClockResetOnlineTestDone = false;
					}

					
					int session;

					// The session counter goes up by one each time loading finishes. A custom
					// event is sent only for sessions 1 to 35.
					session = PlayerPrefs.GetInt("Session");
					session+=1;
					PlayerPrefs.SetInt("Session", session);
					
					if (session <=35) {
						swrve.sendCustomEvent("VT.SESSION."+session+"_SESSION","days",getTotalDaysPlayed());
					}
					
					// The splash texture is released, since it is not shown again after this
					// point.
					Resources.UnloadAsset(splash.texture);
					splash.texture = null;

					hudcontrol.setFadeUp();

					iapControl.initIAP();

					// The intro plays only while the "Intro" flag is false, and the flag is set at
					// once so it plays a single time.
					introPlayed = PlayerPrefs.GetBool("Intro");
					if (introPlayed == false) {
						playIntro = true;
						introControl.initIntro();
						PlayerPrefs.SetBool("Intro", true);
					}

				}
				break;
		}
	

				// The bar grows in steps of one twentieth per phase. With rx = 1, phase 10 gives
				// 144 and phase 20 gives the full 288.
				loadingbarWidth = 288*rx/20*(float)loadPhase;
				loadingText2.text = dialogControl.dt.getLoadingTip();


				Rect r2;
			
				r2 = new Rect(loadingbarX, loadingbarY, loadingbarWidth, 32*ms);
				loadingbar.pixelInset = r2;
				
				if (loadPhase < 20) {
					loadPhase += 1;
				}
		
		
	}

	/// <summary>
	/// LastPlayTime and YearMinutes are always set. The full save and the write to the device
	/// happen only when loaded is true, so a quit during loading skips them.
	/// </summary>
	void OnApplicationQuit() {
		Debug.Log("VT: OnApplicationQuit()");

		PlayerPrefs.SetString("LastPlayTime", systemTime+"");
		PlayerPrefs.SetString("YearMinutes", yearMinutes+"");

		if (loaded) {
			savePlayerPos();
			saveAll();
			PlayerPrefs.saveGameOnDevice();
		}
	
	}
	
	/// <summary>
	/// Does nothing while the mayor adoption screen is open or before load phase 18 has set ready.
	/// </summary>
	void handleSaveGame() {


		if (mayorAdoptionControl.mayorAdoptionScreenOn == true) {
			return;	
		}

		if (ready == false)
		return;

		
		socialAPIControl.loggedIntoSocialAPI = SocialApiManager.Instance.getLoggedIn();
		

		// True only in the first 2 seconds after nextSave was scheduled, which is how long the
		// "saved" label stays visible.
		if (nextSave-Time.time>saveInterval-2) {
			if (socialAPIControl.gameSaveFailed == true) {
				gameSaved.color = Color.green;
			}
			else {
				dontCheckForExternalPlayUntilSave = false;
			}
			gameSaved.pixelOffset = new Vector2(Screen.width-300*touchxadj,40);
			gameSaved.gameObject.SetActive(true);
		}
		
		else {
			gameSaved.gameObject.SetActive(false);
		}

		// A nextSave of 0 means no save has been scheduled yet. The first call only schedules one.
		if (nextSave == 0) {
			nextSave = Time.time+saveInterval;
			gameSaved.pixelOffset = new Vector2(Screen.width-200*touchxadj,40);
		}
		else if (nextSave < Time.time) {
			saveAll();

			gameSaved.color = Color.green;

			PlayerPrefs.saveGameOnDevice();


			nextSave = Time.time+saveInterval;
			// Every second local save also saves to the server, unless a restore, an external-play
			// check or a restore login is in progress. The counter resets either way.
			serverSaveCount++;
			
			if (serverSaveCount>=2) {
				if (menuControl.restoreGame == false && testForExternalPlay == false && restoreLogin == false) {

					gameSaved.color = Color.yellow;

					PlayerPrefs.handleServerSave(this);
				}
				else {
					Debug.Log("VT: Veltalia menuControl.restoreGame= "+menuControl.restoreGame);
					Debug.Log("VT: Veltalia testForExternalPlay= "+testForExternalPlay);
					Debug.Log("VT: Veltalia restoreLogin= "+restoreLogin);
				}
				
				serverSaveCount = 0;
			}
			
			serverTimeCount++;	
			
			// The server time is requested once every 11 local saves.
			if (serverTimeCount == 11) {
				socialAPIControl.getServerTime();
				serverTimeCount = 0;
			}
			
				menuControl.createReviewList();
		}
	}
	
	/// <summary>
	/// Retries login at most once every 60 seconds. It skips the retry while offline, already
	/// logged in, or while the external-play check is running.
	/// </summary>
	void updateLogin() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
	
		if (socialAPIControl.loggedIntoSocialAPI == true) {
			return;	
		}

		if (testForExternalPlay) {
			return;
		}
	
	
		if (tryLogin == 0 || Time.time > tryLogin) {
			Debug.Log("VT: Attempting Veltalia Login...");
			tryLogin = Time.time+60;
			loggingIn = false;
		
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				Debug.Log("VT: Internet not reachable!!");
				return;
			}

			if (socialAPIControl.loggedIntoSocialAPI == false) {
				if (loggingIn == false) {
					socialAPIControl.login();
					loggingIn = true;
				}
				return;
			}
		}		
	
	
	
	}
	
	/// <summary>
	/// Only one of three exclusive tasks runs per call, in this order: restore login, time-cheat
	/// check, external-play check. The loadCloudGame stage at the end runs whatever branch was
	/// taken.
	/// </summary>
	void checkForExternalGame() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
	
		if (menuControl.postToFacebook == true || menuControl.postToTwitter == true) {
			return;	
		}
	
		if (restoreLogin) {
			// Restore steps: 0 logs in; 1 waits for login, then pauses 1 second; 2 requests the
			// server save; 3 ends the restore on success, or goes back to step 0 on failure.
			if (FBSyncPhase == 0 && restoreDelay < Time.time) 
				{
					socialAPIControl.login();
					Debug.Log("VT: Veltalia Restore Login phase 0");
					FBSyncPhase = 1;
				}
		
			if (FBSyncPhase == 1 && socialAPIControl.loggedIntoSocialAPI == true) {
				restoreDelay = Time.time+1;
				FBSyncPhase = 2;
			}
		
			if (FBSyncPhase == 2 && restoreDelay < Time.time) {
				socialAPIControl.loadGame(false);
				FBSyncPhase = 3;
			}
		
			if (FBSyncPhase == 3) {
				if (socialAPIControl.gameLoadSucceeded == true) {
					restoreLogin = false;	
				}
				if (socialAPIControl.gameLoadFailed == true) {
					FBSyncPhase = 0;
				}
			}
		}
		else if (checkForTimeCheat) {
			// Asks for the server time once, then waits for serverTimeReceived before clearing the
			// check and the request marker.
			if (socialAPIControl.gettingServerTime == false && serverTimeRequested == 0) {
					socialAPIControl.getServerTime();
					serverTimeRequested = 1;
			}	
			else {
				if (socialAPIControl.serverTimeReceived == true) {
					checkForTimeCheat = false;
					Debug.Log("server time received");
					serverTimeRequested = 0;
				}
			}
		}
		else if (testForExternalPlay) {
			//check for FB game
			if (FBSyncPhase == 0) {

				// If the FB login flag is stored but not yet linked, the FB link is tried once on
				// mobile. After 10 seconds login is called and the check moves to step 1.
				if (fb.linkedToFB == false && PlayerPrefs.GetBool("FBLOGIN") == true) {
					restoreDelay = Time.time+1;
					if (linkToFBTimeLimit == 0) {
						if (Application.isMobilePlatform == true) {
							Debug.Log("VT: Veltalia Linking To FB...");
							fb.linkFBTest();
						}
						linkToFBTimeLimit = Time.time + 10;
					}
					if (Time.time > linkToFBTimeLimit) {
						socialAPIControl.login();	// calling login automatically retries continue link if there is a facebook linking issue
						linkToFBTimeLimit = 0;
						FBSyncPhase = 1;
					}
					
					return;
				}
				

				if (restoreDelay < Time.time) {

					if (socialAPIControl.gameFailedLinkToFB == true) {
						Debug.Log("VT: Veltalia FAILED Link to FB...");
					}

					if (socialAPIControl.gameLinkedToFB == false) {
						Debug.Log("VT: Veltalia Not Linked to FB...");
						socialAPIControl.login();
					}

					Debug.Log("VT: Veltalia TEST FOR EXTERNAL PLAY");
					FBSyncPhase = 1;
					linkToFBTimeLimit = 0;
				}
			}
		
			
			// While an FB link is still in progress, this waits up to 5 seconds and then drops
			// back to step 0. Otherwise it waits 3 seconds before the server load.
			if (FBSyncPhase == 1 && socialAPIControl.loggedIntoSocialAPI == true) {

				if ((socialAPIControl.gameLinkingFB == true && socialAPIControl.gameLinkedToFB == false)) {
					if (linkToFBTimeLimit == 0) {
						linkToFBTimeLimit = Time.time+5;
						Debug.Log("VT: Veltalia Waiting for Link To FB...");	
					}
					if (Time.time > linkToFBTimeLimit) {
						FBSyncPhase = 0;
						linkToFBTimeLimit = 0;
					}
					restoreDelay = Time.time+1;
					return;
				}


				restoreDelay = Time.time+3;
				FBSyncPhase = 2;
			}
			
			if (FBSyncPhase == 2 && restoreDelay < Time.time) {
				linkToFBTimeLimit = 0;
				socialAPIControl.loadGame(false);
				FBSyncPhase = 3;
				
				Debug.Log("VT: Veltalia Load Game Phase...");
				
				// Gives the load 5 seconds. If it neither succeeds nor fails in that time, step 3
				// goes back to step 2 and asks again.
				restoreDelay = Time.time+5;
			}

			
			if (FBSyncPhase == 3) {
				
				if (socialAPIControl.gameLoadSucceeded == true) {
					testForExternalPlay = false;
					FBSyncPhase = 0;

					Debug.Log("VT: Veltalia Server Load Hash = "+SocialApiManager.Instance.getSaveHash());
					Debug.Log("VT: Veltalia Local Save Hash = "+PlayerPrefs.GetString("ServerSaveHash"));
					
					
					// A server hash that differs from the local one switches to the cloud game
					// only in two cases. Either the last save came from another device (an id that
					// is not null, not "x" and not this device), or supportRestore is set.
					if (SocialApiManager.Instance.getSaveHash() != PlayerPrefs.GetString("ServerSaveHash")) 
					{							
									if (socialAPIControl.lastServerSaveDeviceID != null && socialAPIControl.lastServerSaveDeviceID != "x" && socialAPIControl.lastServerSaveDeviceID != SystemInfo.deviceUniqueIdentifier) {
										loadCloudGame = true;
										Debug.Log("VT: Veltalia Game Modified On A Different Device");
									}

									if (socialAPIControl.supportRestore) {
										loadCloudGame = true;
										Debug.Log("VT: Veltalia Game Modified By Support");
									}
							}
							else {
									Debug.Log("VT: Veltalia Game NOT Modified Externally");
							}
				}
				else if (socialAPIControl.gameLoadFailed == true) {
					Debug.Log("VT: Veltalia Game Re-Load failed");
					FBSyncPhase = 0;
					// If the server has no save at all, the check stops. Any other failure keeps
					// testForExternalPlay on and calls login again.
					if (socialAPIControl.noGameSave == true) {
						testForExternalPlay = false;
					} else {
						//timeout 6013 device offline ---- retry, use local save
						socialAPIControl.login();
					}
				}
				else if (Time.time > restoreDelay) {
					//retry
					FBSyncPhase = 2;
				}

			}
		
		}
		
		if ((loadCloudGame == true) && Application.internetReachability != NetworkReachability.NotReachable) {
			
			// At step 0 the FB menu is opened as a restore, unless it is already open.
			if (FBSyncPhase == 0) {

				if (menuControl.getOpenMenu() != MenuControl.Menus.FACEBOOK_MENU) {
					menuControl.restoreGame = true;
					menuControl.restoreGameAfterFB = true;
					hudcontrol.activateFBMenu();
					PlayerPrefs.SetBool("FBDONE", true);
				}
			}
			else if (FBSyncPhase == 1) {
				Debug.Log("VT: Veltalia FB Sync Phase 1");
				FBSyncPhase = 2;
				restoreDelay = Time.time + 2;	// wait for message to be seen!!
			}
			else if (FBSyncPhase == 2 && restoreDelay < Time.time) {
				
				// The server data is written to the device with CloudLoad set and then cleared
				// from memory. On the restart that follows, loadGame's phase 6 sees CloudLoad and
				// loads the cloud copy.
				Debug.Log("VT: Veltalia FB Sync Phase 2");

				//Save the Cloud data retrieved from Online Test into the local device
				PlayerPrefs.DeleteAll();
				socialAPIControl.getServerSaveData();

				PlayerPrefs.SetBool("CloudLoad", true);

				PlayerPrefs.saveGameOnDevice();

				PlayerPrefs.DeleteAll();

				restart = true;



			}

		}
	}

	/// <summary>
	/// Saves at once, outside the handleSaveGame timer. The server part is skipped during a
	/// restore, an external-play check or a restore login, and also in debugUUID mode.
	/// </summary>
	public void bigSaveAll() {
		saveAll();
		
		PlayerPrefs.saveGameOnDevice();
		
		if (menuControl.restoreGame == false && testForExternalPlay == false && restoreLogin == false) {
			
			if (debugUUID == false) {
				PlayerPrefs.handleServerSave(this);	
			}
		}
	}

	void OnApplicationPause (bool pause) {

		if(pause) {
				//store the time
			Supersonic.Agent.onPause();
			// The pause time is recorded so the gap can be measured on resume.
			timePaused = systemTime;
			Debug.Log("VT: App paused "+timePaused);
			blackoutScreen();

				FBSynched = false;

				if (dontCheckForExternalPlayUntilSave == false) {
					testForExternalPlay = true;
				}
				checkForTimeCheat = true;
				Debug.Log("VT: testForExternalPlay set to true");
				FBSyncPhase = 0;
			
		} 
		else {
			Supersonic.Agent.onResume();
			Debug.Log("VT: App unpaused");
			systemTime = getSystemTime();

			if (dontCheckForExternalPlayUntilSave == false) {
				testForExternalPlay = true;
			}
			checkForTimeCheat = true;
			FBSyncPhase = 0;


			
			// Gaps are in getSystemTime units. A gap above 7200 restarts the player, and a gap
			// above 60 refreshes NPCs. A gap of 10000 does both.
			if ((systemTime-timePaused) > 7200) {
				Debug.Log("VT: time diff = "+(systemTime-timePaused));
				restartPlayer();
			}
			
			if ((systemTime-timePaused) > 60) {
				checkNPCUpdate();
			}

			unblackoutScreen();
		
		}
				// Saves to the device on both pause and resume.
				PlayerPrefs.saveGameOnDevice();
	
	}

	void checkNPCUpdate() {
		//work out which NPCs are doing what
		for (int i=0;i<totalNPCs;i++) {
			if (otherCharacters[i] != null) {
				NPCControl npc = otherCharacters[i].GetComponent<NPCControl>();
				if (npc.currentBehaviour == NPCControl.behaviours.WORKONCAPITALPROJECT) {
					npc.justInitialised = true;
				}
			}	
		}
	}

	void restartPlayer() {
		// Does nothing if a house enter or exit sequence is already running. Setting
		// playerEntersHousePhase to 17 also keeps a second call from starting another restart.
		if (playerEntersHousePhase > 0) {
			return;
		}
		Debug.Log("VT: RESTART PLAYER");
		if (hudcontrol != null) {
			hudcontrol.setFadeUp();
		}

		playerEntersHousePhase = 17;
		finishPlayerSitDown();

		// main menu closed and automatically resubmits itself, otherwise main menu may close anytime elsewhere
		// helps to prevent the repeat of issues caused because of a game restart
		menuControl.closeAllMenus();
		

		
		initWalkTo = true;
		
		
		// If the restart happens indoors, the store and feature menus are closed and the exterior
		// is brought back.
		if (isInside) {
			Debug.Log("VT: RESTART PLAYER FROM INSIDE");
			townFeatureUI.turnOffFeatureMenu();
			storeInteractionControl.closeStore();
			unloadInterior();
			enableExterior();
			isInside = false;
		}
		dragMap = false;
	}
	
	void restartPlayer2() {
		if (playerEntersHousePhase > 0) {
			return;
		}	
		// Like restartPlayer, but it starts the house sequence at phase 15 and only closes the
		// popup, the store and the feature menu.
		playerEntersHousePhase = 15;
		menuControl.forceClosePopup();
		storeInteractionControl.closeStore();
		townFeatureUI.turnOffFeatureMenu();
	}


	void OnApplicationFocus(bool focus) {
				if(focus) {
				Debug.Log("VT: App resumed");
					if(hudcontrol != null) {
						systemTime = getSystemTime();
					}
					else {
						systemTime = getSystemTime();
					}
					
						if (dontCheckForExternalPlayUntilSave == false) {
							testForExternalPlay = true;
						}
					FBSyncPhase = 0;
					// A resume after a gap above 7200 getSystemTime units restarts the player, the
					// same rule as in OnApplicationPause.
					if ((systemTime-timePaused) > 7200) {
						Debug.Log("VT: time diff = "+(systemTime-timePaused));
						restartPlayer();
					}
				
					unblackoutScreen();
				} else {
					// Losing focus records the time and resets the sync flags, as pausing does.
					// The screen is blacked out only when TESTVERSION is off.
					timePaused = systemTime;
					FBSynched = false;

						if (dontCheckForExternalPlayUntilSave == false) {
							testForExternalPlay = true;
							Debug.Log("VT: testForExternalPlay set to true");
						}

					FBSyncPhase = 0;

			Debug.Log("VT: App lost focus");
	
			if (TESTVERSION == false) {
				blackoutScreen();
			}

				}
	}
	
	void blackoutScreen() {
	}
	
	void unblackoutScreen() {
	}

	#endregion
}
