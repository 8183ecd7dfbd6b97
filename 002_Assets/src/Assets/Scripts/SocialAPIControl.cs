/*
 * Connects the game to a remote social API for login, cloud save and load, server time and
 * Facebook account linking. Each request method subscribes a success and a failure handler on the
 * shared manager instance and then sends the request. Whichever handler fires unsubscribes both,
 * so each subscription pair serves one response. Results are published as public flags and strings
 * that other game code reads; this class writes the timeout deadlines but never checks them. The
 * critical-error handler stays subscribed from Start until OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Veltalia.SocialApi;
using JsonFx.Json;

public class SocialAPIControl : MonoBehaviour {


	//Social API Variables
	public PlayerBehaviourScript pbs;
	public bool loggedIntoSocialAPI = false;
	public bool loginToSocialAPIFailed = false;
	public bool gameLoadFailed = false;
	public bool noGameSave = false;
	public bool gameSaveFailed = false;
	public bool gameModifiedExternally = false;
	public bool gameLoadSucceeded = false;
	public bool gameSaveSucceeded = false;
	public bool gameLinkingFB = false;
	public bool gameLinkedToFB = false;
	public bool gameFailedLinkToFB = false;
	public int gameSaveSize = 0;
	public string lastServerSaveTime = "x";
	public string lastServerSaveDevice = "x";
	public string lastServerSaveDeviceID = "x";
	public bool attemptGameLoad = false;
	public bool serverTimeReceived = false;
	public bool gettingServerTime = false;


	/// <summary>
	/// Absolute deadlines in Time.time seconds: a login started at t=12.0 stores 17.0, and a load
	/// started then stores 22.0.
	/// </summary>
	public float socialAPILoginTimeout = 0.0f;
	public float socialAPILoadGameTimeout = 0.0f;

	public bool supportRestore = false;


	/// <summary>
	/// Last payload sent or received; saveGame and HandleOnGameDataLoaded both replace it, and
	/// getServerSaveData reads it.
	/// </summary>
	private ExampleSaveGameData m_SaveData;
	private string saveGameData = string.Empty;
	/// <summary>
	/// Chooses which PlayerPrefs load path HandleOnGameDataLoaded takes; set by loadGame.
	/// </summary>
	bool firstTimeInit = false;

	void Start()
	{
		SocialApiManager.Instance.OnCriticalErrorEvent += HandleOnCriticalErrorEvent;
	}

	void OnDestroy()
	{
		SocialApiManager.Instance.OnCriticalErrorEvent -= HandleOnCriticalErrorEvent;
	}

	private void Log(string s)
	{
		Debug.Log(s);
	}
		

	/// <summary>
	/// Refuses to start while a Facebook link or a game load is pending, because both keep their
	/// flag set until their handler clears it.
	/// </summary>
	public void login(){
		if (gameLinkingFB || attemptGameLoad) {
			return;
		}
		Debug.Log ("Veltalia LOGIN TO SOCIAL API START");
		// Clears the success flag before the request so readers don't see a result from an earlier
		// login.
		loggedIntoSocialAPI = false;
		socialAPILoginTimeout = Time.time + 5f;
		SocialApiManager.Instance.OnLoginSuccessful += HandleOnLoginSuccessful;
		SocialApiManager.Instance.OnLoginFailed += HandleOnLoginFailed;


		if (pbs.isAmazonBuild ()) {
			SocialApiManager.Instance.Settings.GameKey = "YOUR_AMAZON_GAME_KEY";
		} else {
			SocialApiManager.Instance.Settings.GameKey = "YOUR_GAME_KEY";
		}
		SocialApiManager.Instance.Settings.GameVersion = "0.0.3.7";
		SocialApiManager.Instance.Settings.Server = "https://api.saveserver.example";
		SocialApiManager.Instance.Init();
	}


	/// <summary>
	/// Same setup as login but passes a caller-supplied id to Init and skips the pending-link and
	/// pending-load guard.
	/// </summary>
	public void loginWithUUID(string uuid){
		loggedIntoSocialAPI = false;
		socialAPILoginTimeout = Time.time + 5f;
		SocialApiManager.Instance.OnLoginSuccessful += HandleOnLoginSuccessful;
		SocialApiManager.Instance.OnLoginFailed += HandleOnLoginFailed;
		if (pbs.isAmazonBuild ()) {
			SocialApiManager.Instance.Settings.GameKey = "YOUR_AMAZON_GAME_KEY";
		} else {
			SocialApiManager.Instance.Settings.GameKey = "YOUR_GAME_KEY";
		}
		SocialApiManager.Instance.Settings.GameVersion = "0.0.3.7";
		SocialApiManager.Instance.Settings.Server = "https://api.saveserver.example";
		SocialApiManager.Instance.Init(uuid);
	}



	/// <summary>
	/// Only the data field carries game content; the other fields of the payload keep their
	/// constructor defaults.
	/// </summary>
	public void saveGame(string saveData){

		m_SaveData = new ExampleSaveGameData();
		m_SaveData.data = saveData;

		if (m_SaveData != null)
		{
			SocialApiManager.Instance.OnSaveSuccess += HandleOnSaveSuccess;
			SocialApiManager.Instance.OnSaveFailed += HandleOnSaveFailed;
			SocialApiManager.Instance.SaveGameData(m_SaveData);
		}
		else
		{
			Log("Save failed; Nothing to save!");
		}
	}


	/// <summary>
	/// Resets every result flag before the request, so a reader can't confuse an earlier load's
	/// outcome with this one. Setting attemptGameLoad also makes login return early until a handler
	/// clears it.
	/// </summary>
	public void loadGame(bool init){
		Debug.Log (" Veltalia Social API Load Game Data..." + init);
		firstTimeInit = init;
		socialAPILoadGameTimeout = Time.time + 10f;
		gameLoadFailed = false;
		gameLoadSucceeded = false;
		gameModifiedExternally = false;
		attemptGameLoad = true;
		noGameSave = false;
		gameSaveSize = 0;

		SocialApiManager.Instance.OnGameDataLoaded += HandleOnGameDataLoaded;
		SocialApiManager.Instance.OnGameDataLoadFail += HandleOnGameDataLoadFail;
		SocialApiManager.Instance.LoadGameData();
	}

	public void getServerTime(){

		Debug.Log ("Veltalia get server time...");
		serverTimeReceived = false;
		gettingServerTime = true;

		SocialApiManager.Instance.OnGetTimeFailed += HandleOnGetTimeFailed;
		SocialApiManager.Instance.OnServerTimeRecieved += HandleOnServerTimeReceived;
		SocialApiManager.Instance.GetServerTime();
	}


	public void LinkFacebookAccount(string id, string tkn, string fname, string lname){
		// This flag stays true until one of the link handlers runs, and login is refused
		// meanwhile.
		gameLinkingFB = true;
		gameLinkedToFB = false;
		gameFailedLinkToFB = false;
		Log ("Veltalia Link Facebook Account..." + id +" " + fname + " " + lname);
		SocialApiManager.Instance.OnFacebookAccountLinked += HandleOnFacebookAccountLinked;
		SocialApiManager.Instance.OnFacebookAccountLinkFailed += HandleOnFacebookAccountLinkFailed;
		SocialApiManager.Instance.UpdateFacebookAccountInformation(id, tkn, fname, lname);
	}


	public string getServerUUID(){
		return SocialApiManager.Instance.getServerUUID ();
	}

	//HANDLERS


	void HandleOnFacebookAccountLinkFailed(ClientError error)
	{
		SocialApiManager.Instance.OnFacebookAccountLinked -= HandleOnFacebookAccountLinked;
		SocialApiManager.Instance.OnFacebookAccountLinkFailed -= HandleOnFacebookAccountLinkFailed;

		Log("Link Facebook failed with error: " + error.ErrorCode + ": " + error.ErrorMessage);
		gameLinkingFB = false;
		gameLinkedToFB = false;
		gameFailedLinkToFB = true;
	}


	/// <summary>
	/// bNewData marks that the server already held save data for the linked account, which prompts
	/// the sync checks set below.
	/// </summary>
	void HandleOnFacebookAccountLinked(bool bNewData)
	{
		SocialApiManager.Instance.OnFacebookAccountLinked -= HandleOnFacebookAccountLinked;
		SocialApiManager.Instance.OnFacebookAccountLinkFailed -= HandleOnFacebookAccountLinkFailed;
		gameLinkingFB = false;
		gameLinkedToFB = true;
		Log ("Veltalia Facebook Account linked successfully! New Data: " + bNewData.ToString());
		pbs.menuControl.restoreGame = false;
		pbs.FBSynched = true;
		pbs.fb.linkedToFB = true;

		if (bNewData) {
			pbs.testForExternalPlay = true;
			pbs.FBSyncPhase = 0;
			Debug.Log ("Veltalia New FB Game Data Save Found!!");
		}

		// The FBPAID pref makes the 500-coin reward one-time: it is checked before granting and
		// set right after. The menu switch is skipped while a Facebook post is in progress, but
		// the coins are still granted.
		if (!PreviewLabs.PlayerPrefs.GetBool ("FBPAID")) {
			if (!pbs.fb.posting) {
				pbs.townFeatureUI.closeUI ();
				pbs.hudcontrol.menuActivated = 22;
			}
			pbs.hudcontrol.addToCoins (500);
			pbs.hudcontrol.showMessage ("500 Coins granted for Facebook Login!", 2f, false);
			PreviewLabs.PlayerPrefs.SetBool ("FBPAID", true);
			pbs.tutorialControl.setTutorialPoint (42);
		}


	}


	/// <summary>
	/// Marks the login as failed without touching the load, save or link flags.
	/// </summary>
	void HandleOnCriticalErrorEvent()
	{
		Log("Veltalia API CRITICAL ERROR! Restart game ASAP.");
		loggedIntoSocialAPI = false;
		loginToSocialAPIFailed = true;
	}

	void HandleOnGetTimeFailed(ClientError error)
	{
		SocialApiManager.Instance.OnGetTimeFailed -= HandleOnGetTimeFailed;
		SocialApiManager.Instance.OnServerTimeRecieved -= HandleOnServerTimeReceived;

		Log("Veltalia Get Server Time Failed!");
	}

	void HandleOnServerTimeReceived(DateTime dt)
	{
		SocialApiManager.Instance.OnGetTimeFailed -= HandleOnGetTimeFailed;
		SocialApiManager.Instance.OnServerTimeRecieved -= HandleOnServerTimeReceived;

		Log("Veltalia Get Server Time Succeeded!" + dt);
		// Ticks divided by TicksPerSecond gives whole seconds since 0001-01-01. Dividing by 86400
		// then gives whole days since that date: 129600 seconds becomes day 1.
		pbs.serverTime = dt.Ticks / TimeSpan.TicksPerSecond;
		pbs.serverDayOfYear = pbs.serverTime / 86400;
		Debug.Log ("Veltalia Local Time = " + pbs.systemTime);
		Debug.Log ("Veltalia Server Time = " + ((dt.Ticks / TimeSpan.TicksPerSecond)));
		Debug.Log ("Veltalia Server Day Of Year = " + pbs.serverDayOfYear);
		serverTimeReceived = true;
		gettingServerTime = false;
	}


	void HandleOnLoginSuccessful(string uuid) 
	{
		SocialApiManager.Instance.OnLoginSuccessful -= HandleOnLoginSuccessful;
		SocialApiManager.Instance.OnLoginFailed -= HandleOnLoginFailed;
		Debug.Log ("Veltalia Login To Veltalia Social API successful!");
		loggedIntoSocialAPI = true;
		loginToSocialAPIFailed = false;
	}


	void HandleOnLoginFailed(ClientError error)
	{
		SocialApiManager.Instance.OnLoginSuccessful -= HandleOnLoginSuccessful;
		SocialApiManager.Instance.OnLoginFailed -= HandleOnLoginFailed;
		Debug.Log ("Login To Veltalia Social API  failed with error: " + error.ErrorCode + ": " + error.ErrorMessage);
		// Reachability is only logged here; the failure is recorded the same way either way.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log ("Veltalia No Connectivity!");
		} else {
			Debug.Log ("Veltalia Connectivity is OK");
		}
		loggedIntoSocialAPI = false;
		loginToSocialAPIFailed = true;
	}


	void HandleOnGameDataLoaded(string data, bool mod)
	{
		Debug.Log("Veltalia API Save Data Loaded OK! mod = " + mod);
		SocialApiManager.Instance.OnGameDataLoaded -= HandleOnGameDataLoaded;
		SocialApiManager.Instance.OnGameDataLoadFail -= HandleOnGameDataLoadFail;

		// The server returns the payload as JSON; its data string is the game content, and its
		// length in characters becomes gameSaveSize.
		m_SaveData = JsonReader.Deserialize<ExampleSaveGameData>(data);
		saveGameData = m_SaveData.data;
		gameLoadFailed = false;
		attemptGameLoad = false;
		noGameSave = false;
		gameLoadSucceeded = true;
		gameModifiedExternally = mod;
		gameSaveSize = saveGameData.Length;

		// Non-initial loads go through the "2" variants and expose the save's time, device, device
		// id and support flag. These are the keys HandleOnSaveSuccess and the game write. Initial
		// loads go straight through handleServerLoad.
		if (!firstTimeInit) {
			PreviewLabs.PlayerPrefs.handleServerLoad2 (saveGameData);
			lastServerSaveTime = PreviewLabs.PlayerPrefs.GetString2 ("ServerSaveTime");
			lastServerSaveDevice = PreviewLabs.PlayerPrefs.GetString2 ("ServerSaveDevice");
			lastServerSaveDeviceID = PreviewLabs.PlayerPrefs.GetString2 ("DeviceUUID");
			supportRestore = PreviewLabs.PlayerPrefs.GetBool2 ("Support");
			Debug.Log ("VT: Veltalia Load = " + lastServerSaveTime + " " + lastServerSaveDevice + " " + lastServerSaveDeviceID + " " + supportRestore);

		} else {
			PreviewLabs.PlayerPrefs.handleServerLoad (saveGameData);
			Debug.Log ("Game loaded from server!");
		}
	}

	/// <summary>
	/// Applies whatever m_SaveData holds last. After a later saveGame that is the locally sent
	/// data, not the loaded copy. Before any save or load it is null, and the call throws.
	/// </summary>
	public void getServerSaveData(){
		PreviewLabs.PlayerPrefs.handleServerLoad (m_SaveData.data);
	}


	void HandleOnGameDataLoadFail(ClientError error)
	{
		SocialApiManager.Instance.OnGameDataLoaded -= HandleOnGameDataLoaded;
		SocialApiManager.Instance.OnGameDataLoadFail -= HandleOnGameDataLoadFail;
		gameLoadFailed = true;
		gameLoadSucceeded = false;
		attemptGameLoad = false;
		Debug.Log("Veltalia API Game Data Load Fail: " + error.ErrorCode + ": " + error.ErrorMessage);
		// A missing save is recognised by matching text in the error code's string form. When it
		// matches, noGameSave tells readers that the failure means no save exists rather than an
		// error.
		if (error.ErrorCode.ToString().Contains("ResourceNotFound")) {
			noGameSave = true;
		}
	}


	void HandleOnSaveSuccess()
	{
		SocialApiManager.Instance.OnSaveSuccess -= HandleOnSaveSuccess;
		SocialApiManager.Instance.OnSaveFailed -= HandleOnSaveFailed;
		gameSaveFailed = false;
		gameSaveSucceeded = true;

		// Records the save's hash and a marker flag in local prefs after each confirmed upload.
		PreviewLabs.PlayerPrefs.SetString ("ServerSaveHash", SocialApiManager.Instance.getSaveHash ());
		PreviewLabs.PlayerPrefs.SetBool ("ServerSave", true);

		string date = System.DateTime.Now.ToLongDateString();
		string dtime = System.DateTime.Now.TimeOfDay.ToString();
		// Cuts the fractional seconds: "14:03:27.1234567" becomes "14:03:27". The date part comes
		// from ToLongDateString, so its wording follows the current culture.
		dtime = dtime.Remove (dtime.IndexOf ("."));

		// Writes under the same keys that a later non-initial load reads back with GetString2.
		PreviewLabs.PlayerPrefs.SetString ("ServerSaveTime", date + " at " + dtime);
		PreviewLabs.PlayerPrefs.SetString ("ServerSaveDevice", SystemInfo.deviceModel);

		Debug.Log("Veltalia API Save Succeeded!");
	}


	void HandleOnSaveFailed(ClientError error)
	{
		SocialApiManager.Instance.OnSaveSuccess -= HandleOnSaveSuccess;
		SocialApiManager.Instance.OnSaveFailed -= HandleOnSaveFailed;
		gameSaveFailed = true;
		gameSaveSucceeded = false;
		Debug.Log("Veltalia API Save Failed with error: " + error.ErrorCode + ": " + error.ErrorMessage);
	}


	public class ExampleSaveGameData
	{
		public int[] inf;
		public int currency = 0;
		public bool isABool = true;
		public string data = "Test data";

		public ExampleSaveGameData()
		{
			// Four slots, all zero except the last, which starts at 1.
			inf = new int[4];
			inf[3] = 1;
		}
	}

}
