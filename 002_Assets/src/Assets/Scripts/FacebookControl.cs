/*
 * Drives Facebook login, name lookup and screenshot posting through the Facebook Unity SDK, and
 * reports progress through a single integer status that Update polls each frame. initFB and
 * initFBWithScreenshot reset the status to 0 and call FB.Init. OnInitComplete then asks for login
 * with publish permission if needed and fetches the user's first and last name. A screenshot post
 * waits in Update until the SDK is initialized and logged in; if a post fails and publishing was
 * declined, the code asks again and reposts from LoginCallback. Successful name lookups are stored
 * in PlayerPrefs and passed on for account linking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class FacebookControl : MonoBehaviour {
	public PlayerBehaviourScript pbs;
	/// <summary>
	/// Status shared by all callbacks and polled by Update: -1 before any call, 0 while an action
	/// runs, 1 failed, 2 succeeded, 3 no network.
	/// </summary>
	private int fbresult = -1;
	public string fbFirstName = string.Empty;
	public string fbLastName = string.Empty;
	private string message = string.Empty;
	/// <summary>
	/// Set when the player started an action whose outcome must be shown; Update clears it once
	/// fbresult leaves 0.
	/// </summary>
	private bool fbActionPending;
	/// <summary>
	/// Set by initFBWithScreenshot; Update does the upload once the SDK reports logged in and
	/// initialized.
	/// </summary>
	private bool postScreenshotPending;
	private string lastResponse = string.Empty;
	private bool fbInitCalled;
	public string ApiQuery = string.Empty;
	private bool loginRequired;
	public string get_data;
	/// <summary>
	/// Time.time deadline for a screenshot upload; 0 means no deadline is running.
	/// </summary>
	public float postTimeout;
	/// <summary>
	/// True once an upload has been sent, so Callback2 does not report the name lookup as the
	/// upload's success.
	/// </summary>
	public bool posting;
	private Texture2D lastResponseTexture;
	/// <summary>
	/// Set by Callback3 when publishing was declined, so the next successful LoginCallback reposts
	/// instead of fetching names.
	/// </summary>
	private bool rePost;
	
	public bool linkedToFB;

	void Update() {
		if (fbActionPending) {
			if(fbresult == 3)
			{
				Debug.Log("Facebook ACTION FAILED NO INTERNET!");
				
				pbs.menuControl.showPopup(	pbs.dialogControl.dt.noConnection[0], 
										  	string.Empty,
											pbs.dialogControl.dt.noConnection[1], 
										  	MenuControl.ButtonTypes.OK, 
										   	MenuControl.ButtonTypes.NONE,
										   	false);
			}
			if (fbresult == 1) { // FAILED
				Debug.Log("Facebook ACTION FAILED!");
				
				pbs.menuControl.showPopup(	pbs.dialogControl.dt.postingFailed[0], 
										  	string.Empty,
											pbs.dialogControl.dt.postingFailed[1], 
										  	MenuControl.ButtonTypes.OK, 
										   	MenuControl.ButtonTypes.NONE,
										   	false);
			}
			
			if (fbresult == 2) { // OK
        		Debug.Log("Facebook ACTION SUCCESS!");
        	}
			// Each final status is reported once: clearing the flag here stops the popup from
			// reopening every frame.
			if (fbresult != 0)
            	fbActionPending = false;
		}

		// Checked every frame because login finishes asynchronously after initFBWithScreenshot
		// returns.
		if (postScreenshotPending 
		    && Facebook.Unity.FB.IsLoggedIn
		    && Facebook.Unity.FB.IsInitialized) {
			postScreenShotToFB();
			postScreenshotPending = false;
		}

		// If no response arrived 40 seconds after posting, the upload counts as failed; a status
		// already set by a callback is left alone.
		if(postTimeout > 0 && Time.time > postTimeout) {
			if(fbresult == 0) {
				fbresult = 1;
			}
		}
	}
	// Login to Facebook and If Login Successful then get FirstName and LastName
	// of the user

	public void initFB(bool login) {
		// With login false, the call only initializes the SDK and fetches names if a session
		// already exists; no outcome popup is shown.
		fbresult = 0;
		postTimeout = 0f;
		posting = false;
		if(login) {
			fbActionPending = true;
		}


		if (Application.internetReachability == NetworkReachability.NotReachable) {
		    // Without network the SDK is not initialized, and the failure is shown only when the
		    // player asked to log in.
		    if(login) {fbresult = 3;}
		    return;
		}

		// Read by OnInitComplete to decide whether to prompt for login.
		loginRequired = login;
		if(Facebook.Unity.FB.IsLoggedIn) {
			Debug.Log("Veltalia User is Logged Into FB Already!");
		}
		Facebook.Unity.FB.Init(OnInitComplete, OnHideUnity);

	}
	public void initFBWithScreenshot(string mes) {
		message = mes;
		postTimeout = 0f;
		fbresult = 0;
		fbActionPending = true;
	    loginRequired = true;
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
		    fbresult = 3;
		    return;
		}
		Facebook.Unity.FB.Init(OnInitComplete, OnHideUnity);
		// Set after Init, so Update uploads once the login started by OnInitComplete has finished,
		// or on the next frame if a session already exists.
		postScreenshotPending = true;
	}

	
	public void postScreenShotToFB() {
		if (pbs.captureScreenShot.screenShotReady) {
			var wwwForm = new WWWForm();
            wwwForm.AddBinaryData("image", pbs.captureScreenShot.screenShot, "VT.png");
            wwwForm.AddField("message", message);
            
            Facebook.Unity.FB.API("me/photos", Facebook.Unity.HttpMethod.POST, Callback, wwwForm);
			// Starts the 40 second deadline checked in Update.
			postTimeout = Time.time+40;
			posting = true;
			Debug.Log("Facebook Post screenshot attempt");
			int i = PlayerPrefs.GetInt("Session");
			pbs.swrve.sendCustomEvent("VT.SOCIAL.SHARE_FACEBOOK", "days", pbs.getTotalDaysPlayed() ,"sessions", ""+i);
		}
	}
	
	public int getFBResult()
	{
		return fbresult;	
	}

	/// <summary>
	/// Sets the shared status from an error string; on error it also shows the message on the debug
	/// overlay.
	/// </summary>
	private void completionHandler(string error, object result)
	{
		if (error != null)
		{
			fbresult = 1;
			
			Debug.LogError(error);
			pbs.hudcontrol.exceptiontext.text = error;
			pbs.hudcontrol.exceptiontext.pixelOffset = new Vector2(20, 200);
			pbs.debugInterface.SetActive(true);
			pbs.debugOn = true;
			}
		else
		{
			fbresult = 2;
		
			Debug.Log("Facebook completion handler result = 2");
		}
		
	}
	private void OnInitComplete() {
		Debug.Log("Veltalia FB.Init completed: Is user logged in? " + Facebook.Unity.FB.IsLoggedIn);
		List<string> perms = new List<string>() {"publish_actions"};
		// Asks for publish_actions so the later me/photos post is allowed; after this login, names
		// are fetched from LoginCallback.
		if (!Facebook.Unity.FB.IsLoggedIn && loginRequired) {
			Facebook.Unity.FB.LogInWithPublishPermissions(perms, LoginCallback);
		}	

		// Covers a session that already existed; a fresh login fetches names from LoginCallback
		// instead.
		if(Facebook.Unity.FB.IsLoggedIn) {
			Facebook.Unity.FB.API("/me?fields=first_name,last_name", Facebook.Unity.HttpMethod.GET, Callback2);
		}	
		// Cleared so a later Init without login does not prompt.
		loginRequired = false;
	}

	private void OnHideUnity(bool isGameShown) {
		Debug.Log("Is game showing? " + isGameShown);
	}

	private void LoginCallback(Facebook.Unity.ILoginResult result) {
		// An error and a login that ends without a session both count as failure (1).
		if (result.Error != null) {
			lastResponse = "Error Response:\n" + result.Error;
			fbresult = 1;
		}
		else if (!Facebook.Unity.FB.IsLoggedIn) {
			lastResponse = "Login cancelled by Player";
			fbresult = 1;
		}
		else {
			if(rePost) {
				rePost = false;
				postScreenShotToFB();
			} else {
				lastResponse = "Veltalia Facebook Login was successful!";
				Facebook.Unity.FB.API("/me?fields=first_name,last_name", Facebook.Unity.HttpMethod.GET, Callback2);
			}
		}
		Debug.Log("Last res =  "+lastResponse);

	}

	private void Callback3(Facebook.Unity.IGraphResult result) {
		// Searches the whole result text for "declined"; if found, it asks for publish_actions
		// again and flags rePost so LoginCallback uploads again. Any other outcome marks the post
		// failed.
		string s = result.ToString();
		if(s != null && s.Contains("declined")) {
		    Debug.Log("Facebook publish was declined");
			List<string> perms = new List<string>() {"publish_actions"};
			Facebook.Unity.FB.LogInWithPublishPermissions(perms, LoginCallback);
			rePost = true;
		} else {
			fbresult = 1;
		}
	}

	private void Callback(Facebook.Unity.IGraphResult result) {
		lastResponseTexture = null;
		// On error the status is not set here; Callback3 decides it after checking permissions.
		if (!string.IsNullOrEmpty(result.Error)){
			// Possible declined publish issue here.
			lastResponse = "Facebook Error Response:\n" + result.Error;

			// check whether publishing has been declined
			Facebook.Unity.FB.API("/me/permissions", Facebook.Unity.HttpMethod.GET, Callback3);
		}else if (!ApiQuery.Contains("/picture")){
			lastResponse = "Facebook Success Response 1:\n" + result.ToString();
			fbresult = 2;
		}else{
			lastResponseTexture = result.Texture;
			lastResponse = "Facebook Success Response 2:\n";
			fbresult = 2;
		}
		Debug.Log("Facebook last FB Response = "+lastResponse);
	}

	private void Callback2(Facebook.Unity.IGraphResult result) {
		lastResponseTexture = null;
		
		if (!string.IsNullOrEmpty(result.Error)) {
			lastResponse = "Error Response:\n" + result.Error;
			fbresult = 1;

		}
		else {
			lastResponse = "Success Response: " + result.ToString();
			
			// Reads both keys that the fields query asks for, first_name and last_name.
			IDictionary<string, object> resultdict = result.ResultDictionary;
			
			fbFirstName = resultdict["first_name"].ToString();
			fbLastName = resultdict["last_name"].ToString();

			print("Veltalia FB Login your name is: " + fbFirstName + " " + fbLastName );
			if(!posting) {
				fbresult = 2;
			}
			Debug.Log("Facebook fb result = 2");
			
			// Store first and last name locally
			PlayerPrefs.SetString("FBFirstName", fbFirstName);
			PlayerPrefs.SetString("FBLastName", fbLastName);
			
			// Saved so linkFBTest can link the account later without a live session.
			PlayerPrefs.SetString("FBUserID", Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
			PlayerPrefs.SetString("FBToken", Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
			
			Debug.Log("Veltalia Link FB Account from Facebook Control");
			
			pbs.socialAPIControl.LinkFacebookAccount(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, 
			                                         fbFirstName, fbLastName);
			
			// FB login Social Event...only send on first successful login
			if (PlayerPrefs.GetBool("FBLOGIN") == false)
			{
				int i = PlayerPrefs.GetInt ("Session");
				if(pbs.menuControl.postToFacebook) {
					pbs.swrve.sendCustomEvent("VT.SOCIAL.LOGIN_FACEBOOK", "days", pbs.getTotalDaysPlayed() ,"location", "screenshot_button", "sessions", ""+i);
				} else {
					pbs.swrve.sendCustomEvent("VT.SOCIAL.LOGIN_FACEBOOK", "days", pbs.getTotalDaysPlayed() ,"location", "settings_menu", "sessions", ""+i);
				}
				PlayerPrefs.SetBool("FBLOGIN", true);
			}
		}
		Debug.Log("last FB Response = "+lastResponse);
	}

	// Link User to Facebook
	public bool linkFBTest()
	{

		// Uses the live access token first and otherwise falls back to the values Callback2
		// stored; it returns false only when the stored user ID check fails.
		if(Facebook.Unity.FB.IsLoggedIn) {
			pbs.socialAPIControl.LinkFacebookAccount(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, 
			                                         fbFirstName, fbLastName);
			return true;
		
		}
		else if(PlayerPrefs.GetString ("FBUserID") != null) {
			pbs.socialAPIControl.LinkFacebookAccount(PlayerPrefs.GetString("FBUserID"), PlayerPrefs.GetString("FBToken"), 
			                                         PlayerPrefs.GetString("FBFirstName"), PlayerPrefs.GetString("FBLastName"));
			Debug.Log("Veltalia Link To FB Using Stored Credentials...");
			return true;
		}
		else
		{
			return false;
		}	
		
	}
}
