/*
 * Wraps the Social API client in one lazily created instance and turns the client's callbacks into
 * C# events. A hidden GameObject carries a Poller whose Update calls Poll every frame. Poll first
 * runs queued retries whose time has come, then the base client's polling. Temporary errors and
 * lost connections queue their retry two seconds ahead, while a lost or expired session logs in
 * again before retrying. Init must run first: it picks the server and logs in, and only its
 * success marks the manager as logged in.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using JsonFx.Json;
using Veltalia.SocialApi;

/// <summary>
/// The Social API client the game uses (SocialApiManager.Instance): it logs in, saves and loads the game and
/// links Facebook, and raises an event for each result. Results arrive through Poll(), which a poller behaviour
/// calls once a frame on the main thread.
/// The environment setting VT_SOCIALAPI_SERVER, when set, is the server used in place of Settings.Server.
/// </summary>
public class SocialApiManager : Client {

    /// <summary>
    /// Init reads this environment variable, and any value it returns replaces Settings.Server for
    /// RestRequest.
    /// </summary>
    public const string ServerSetting = "VT_SOCIALAPI_SERVER";

    /// <summary>
    /// Lives on a GameObject of its own and forwards Unity's per-frame Update to Poll, so retries
    /// and results are handled only while a Poller exists in the scene.
    /// </summary>
    class Poller : MonoBehaviour {
        public SocialApiManager manager;

        void Update() {
            manager.Poll();
        }
    }

    static SocialApiManager _instance;

    /// <summary>
    /// The constructor already makes a poller, but each access calls _EnsurePoller again, so
    /// callers that go through this property get polling back after the old object is gone.
    /// </summary>
    public static SocialApiManager Instance {
        get {
            if (_instance == null) {
                _instance = new SocialApiManager();
            }
            _instance._EnsurePoller();   // a new scene (Application.LoadLevel) destroyed the last one
            return _instance;
        }
    }

    public ClientSettings Settings = new ClientSettings();

    public event Action OnCriticalErrorEvent;
    public event Action<string> OnLoginSuccessful;
    public event Action<ClientError> OnLoginFailed;
    public event Action OnSaveSuccess;
    public event Action<ClientError> OnSaveFailed;
    public event Action<string, bool> OnGameDataLoaded;
    public event Action<ClientError> OnGameDataLoadFail;
    public event Action<DateTime> OnServerTimeRecieved;
    public event Action<ClientError> OnGetTimeFailed;
    public event Action<bool> OnFacebookAccountLinked;
    public event Action<ClientError> OnFacebookAccountLinkFailed;

    /// <summary>
    /// Seconds, on Time.time, between a temporary failure or lost connection and its retry.
    /// </summary>
    const float RetryDelay = 2f;

    Poller _poller;
    /// <summary>
    /// Pending retries as (Time.time to run at, action); for example an error at Time.time 10
    /// queues an entry that the first Poll at 12 or later runs.
    /// </summary>
    List<KeyValuePair<float, Action>> _retries = new List<KeyValuePair<float, Action>>();
    /// <summary>
    /// Set true only by Init's login success; a re-login after a lost session leaves it unchanged,
    /// and critical errors or failed logins clear it.
    /// </summary>
    bool _loggedIn = false;
    /// <summary>
    /// Cleared before each Facebook link and set by OnAccountMerge when a game takes the other
    /// account's copy; the link event reports it.
    /// </summary>
    bool _mergedOtherGame = false;

    public SocialApiManager() {
        _EnsurePoller();
    }

    void _EnsurePoller() {
        // Unity's == treats a destroyed object as null, so a poller destroyed with its scene is
        // replaced here by a new GameObject.
        if (_poller == null) {
            _poller = new GameObject("SocialApiManager").AddComponent<Poller>();
            _poller.manager = this;
        }
    }

    #region Client

    public override string GetGameKey() { return Settings.GameKey; }

    public override string GetGameVersion() { return Settings.GameVersion; }

    public override string GetStoragePath() { return Application.persistentDataPath; }

    public override DeviceInfo GetDeviceInfo() {
        // deviceModel fills both Manufacturer and HwType, the MAC address is left empty, and the
        // device unique identifier fills both UDID fields.
        return new DeviceInfo() {
            Manufacturer = SystemInfo.deviceModel,
            HwType       = SystemInfo.deviceModel,
            OsType       = Environment.OSVersion.Platform.ToString(),
            OsVersion    = Environment.OSVersion.VersionString,
            MacAddress   = string.Empty,
            OpenUdid     = SystemInfo.deviceUniqueIdentifier,
            OdinUdid     = SystemInfo.deviceUniqueIdentifier
        };
    }

    public override void OnCriticalError() {
        Debug.LogError("Social API critical error");
        // No retry is queued here; the game learns of the failure only through
        // OnCriticalErrorEvent.
        _loggedIn = false;
        if (OnCriticalErrorEvent != null) OnCriticalErrorEvent();
    }

    public override void OnTemporaryError(Action retryAct) {
        Debug.Log("Social API temporarily unavailable, retrying in " + RetryDelay + " s");
        // Poll runs the action once Time.time reaches the stored time.
        _retries.Add(new KeyValuePair<float, Action>(Time.time + RetryDelay, retryAct));
    }

    public override void OnConnectionLost(Action retryAct) {
        Debug.Log("Social API connection lost, retrying in " + RetryDelay + " s");
        _retries.Add(new KeyValuePair<float, Action>(Time.time + RetryDelay, retryAct));
    }

    public override void Poll() {
        // FindAll returns a new list, so removing entries from _retries inside the loop is
        // allowed; a retry that fails again queues a new entry for a later frame instead of
        // joining this loop.
        foreach (var retry in _retries.FindAll((r) => r.Key <= Time.time)) {
            _retries.Remove(retry);
            retry.Value();
        }
        base.Poll();
    }

    public override void OnSessionLost(Action retryAct) {
        Debug.Log("Social API session lost, logging in again");
        _Relogin(retryAct);
    }

    public override void OnSessionExpired(Action retryAct) {
        Debug.Log("Social API session expired, logging in again");
        _Relogin(retryAct);
    }

    public override void OnOperationWasInProgress() {
        Debug.LogWarning("Social API operation dropped: another one is in progress");
    }

    /// <summary>
    /// Adds one option per game whose otherUuid is set, each choosing the other account's copy;
    /// games without one get no option, and merge is called even when the list is empty.
    /// </summary>
    public override void OnAccountMerge(List<MergeGame> gameList, Action<List<MergeGameOption>> merge) {
        // the Facebook account already has a game: play that one
        var options = new List<MergeGameOption>();
        foreach (MergeGame game in gameList) {
            if (game.otherUuid != null) {
                options.Add(new MergeGameOption() { gameKey = game.gameKey, useOther = true });
                _mergedOtherGame = true;
            }
        }
        merge(options);
    }

    public override void RequestFacebookFriends(Action<List<string>> callback) {
        // Asks the Graph API for /me/friends and collects the "id" of each entry under "data"; an
        // error or a missing "data" gives the callback an empty list.
        Facebook.Unity.FB.API("/me/friends", Facebook.Unity.HttpMethod.GET, (result) => {
            var friends = new List<string>();
            object data;
            if (result.Error == null && result.ResultDictionary != null && result.ResultDictionary.TryGetValue("data", out data)) {
                foreach (object friend in (System.Collections.IEnumerable)data) {
                    friends.Add(((IDictionary<string, object>)friend)["id"].ToString());
                }
            }
            callback(friends);
        });
    }

    #endregion

    /// <summary>
    /// Logs in again and, on success, runs the interrupted call; on failure OnLoginFailed is raised
    /// and the interrupted call is not retried.
    /// </summary>
    void _Relogin(Action retryAct) {
        Login((uuid) => retryAct(), (error) => {
            _loggedIn = false;
            if (OnLoginFailed != null) OnLoginFailed(error);
        });
    }

    public void Init() {
        // The ?? falls back to Settings.Server only when the variable is not set.
        RestRequest.Server = Environment.GetEnvironmentVariable(ServerSetting) ?? Settings.Server;
        Login((uuid) => {
            _loggedIn = true;
            if (OnLoginSuccessful != null) OnLoginSuccessful(uuid);
        }, (error) => {
            _loggedIn = false;
            if (OnLoginFailed != null) OnLoginFailed(error);
        });
    }

    public void Init(string uuid) {
        // The given UUID is set before logging in, so the login uses it.
        SetUUID(uuid);
        Init();
    }

    public bool getLoggedIn() {
        return _loggedIn;
    }

    public string getSaveHash() {
        return getServerSaveHash();
    }

    public string getServerUUID() {
        // Reads the UUID held in the base client's local storage.
        return _localStorage.uuid;
    }

    public void SaveGameData(object data) {
        SaveGameData(data, () => {
            if (OnSaveSuccess != null) OnSaveSuccess();
        }, (error) => {
            if (OnSaveFailed != null) OnSaveFailed(error);
        });
    }

    public void LoadGameData() {
        GetGameData((data, changed) => {
            // JsonWriter turns the loaded data back into JSON text, and the event gets that text
            // together with GetGameData's changed flag.
            if (OnGameDataLoaded != null) OnGameDataLoaded(JsonWriter.Serialize(data), changed);
        }, (error) => {
            if (OnGameDataLoadFail != null) OnGameDataLoadFail(error);
        });
    }

    public void GetServerTime() {
        GetTime((time) => {
            if (OnServerTimeRecieved != null) OnServerTimeRecieved(time);
        }, (error) => {
            if (OnGetTimeFailed != null) OnGetTimeFailed(error);
        });
    }

    public void UpdateFacebookAccountInformation(string id, string tkn, string fname, string lname) {
        // Reset first so the value that OnFacebookAccountLinked reports reflects only merges made
        // during this link.
        _mergedOtherGame = false;
        LinkFacebook(id, tkn, fname, lname, () => {
            if (OnFacebookAccountLinked != null) OnFacebookAccountLinked(_mergedOtherGame);
        }, (error) => {
            if (OnFacebookAccountLinkFailed != null) OnFacebookAccountLinkFailed(error);
        });
    }
}
