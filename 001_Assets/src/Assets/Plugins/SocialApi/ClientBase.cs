/*
 * Abstract REST client for a game backend. It keeps a small JSON file of identity data (uuid,
 * fast-login token, Facebook id) and logs in to get a session key. It then wraps authenticated
 * calls for save data, friends, gifts, promo codes, server time and receipt checks. Subclasses
 * supply the game key, version, storage path, device info and the hooks for errors, account merges
 * and Facebook friend lists. Each operation builds a request object, calls its GetResponse and
 * updates the shared fields (_sessionKey, the two save hashes, _saveData, _lastSessionRest) before
 * calling success or failed. Login has to come first, because the later requests send _sessionKey.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;

namespace Veltalia.SocialApi 
{
    public abstract class _ClientBase 
    {
        /// <summary>
        /// Identity record persisted as JSON. _path is private and is attached after deserializing,
        /// so Load alone decides which file Save writes to.
        /// </summary>
        public class LocalStorage
        {
            /// <summary>
            /// Account id. Null means none has been obtained yet, which makes _EnsureHaveUuid ask
            /// the server for one.
            /// </summary>
            public string uuid;
            /// <summary>
            /// When non-null, Login picks fast login. Every successful session creation replaces it
            /// with the flTkn from the server.
            /// </summary>
            public string fastLoginToken;
            /// <summary>
            /// Set when linking Facebook updates the account or switches to another account.
            /// SetUUID clears it.
            /// </summary>
            public string facebookId;

            /// <summary>
            /// Target file for Save. Only Load sets it, so an instance built with the public
            /// constructor has a null path.
            /// </summary>
            private string _path;
            
            public LocalStorage()
            {
            }

            /// <summary>
            /// Any exception while reading or parsing, such as a missing file on first run or
            /// malformed JSON, is swallowed. The result is then an empty record with every field
            /// null.
            /// </summary>
            public static LocalStorage Load(string path)
            {
                LocalStorage storage = null;
                try
                {
                    using (var sr = new StreamReader(path))
                    {
                        JsonReader jr = new JsonReader(sr);
                        storage = jr.Deserialize<LocalStorage>();
                    }
                }
                catch (Exception) { }

                // Covers both the swallowed exception and a null result from Deserialize, so
                // callers always get an instance with _path set.
                if (storage == null)
                {
                    storage = new LocalStorage();
                }
                storage._path = path;

                return storage;
            }

            /// <summary>
            /// Overwrites the whole file with the current fields. Exceptions are not caught here,
            /// so a write failure propagates into whichever login or link step called Save.
            /// </summary>
            public void Save()
            {
                using (var sw = new StreamWriter(_path))
                {
                    JsonWriter jw = new JsonWriter(sw);
                    jw.Write(this);
                }
            }
        }



        /// <summary>
        /// Filled by a successful session creation and sent with every authenticated request. It is
        /// null before Login and after Reset.
        /// </summary>
        protected String _sessionKey;
        /// <summary>
        /// Hash of the save state the client has acknowledged. When it equals _serverSaveDataHash,
        /// the local copy is current. Setting it to null forces GetGameData to report a change.
        /// </summary>
        protected String _clientSaveDataHash;
        /// <summary>
        /// Last hash the server returned for the save data. It is sent back with saves and loads.
        /// </summary>
        protected String _serverSaveDataHash;
        /// <summary>
        /// Last save object uploaded or downloaded and decoded.
        /// </summary>
        protected Object _saveData;
        protected LocalStorage _localStorage;

        /// <summary>
        /// Friend list from the last fetch. Null means GetFriends must fetch again.
        /// </summary>
        private List<Friend> _cachedFriends;


        public abstract String GetGameKey();
        public abstract String GetGameVersion();

        /// <summary>
        /// Called from the base constructor, which runs before the derived constructor body. The
        /// override therefore cannot rely on fields that the derived constructor sets.
        /// </summary>
        public abstract String GetStoragePath();
        public abstract DeviceInfo GetDeviceInfo();

        /// <summary>
        /// The subclass presents gameList and calls merge with the chosen options. An empty option
        /// list keeps the current account and reports success.
        /// </summary>
        protected abstract void _OnAccountMerge(
                List<MergeGame> gameList,
                System.Action<List<MergeGameOption>> merge);
        protected abstract void _AuthFacebook(System.Action<string, string, string, string> callback);
        /// <summary>
        /// Receives the Facebook friend ids that LinkFacebook then uploads to the server.
        /// </summary>
        protected abstract void _RequestFacebookFriends(System.Action<List<String>> callback);

        protected abstract void _CriticalError();
        /// <summary>
        /// Each of these hooks receives a closure that re-runs the failed operation if invoked.
        /// </summary>
        protected abstract void _TemporaryError(System.Action retry);
        protected abstract void _SessionLost(System.Action retry);
        protected abstract void _SessionExpired(System.Action retry);

        //to auto renew session when only few mins left
        protected System.DateTime _lastSessionRest = DateTime.MaxValue;
        //to periodically request a new list for caching
        private System.DateTime _cachedFriendsUpdate = DateTime.MinValue;


        protected _ClientBase()
        {
            // Loads the identity file right away, so every later method can assume _localStorage
            // is non-null.
            _localStorage = LocalStorage.Load(
                Path.Combine(this.GetStoragePath(), "localstorage.txt"));
        }

        //helper functions that can/should be overwritten in specific clients
        public virtual object DecodeGameData(object data)
        {
            // Identity by default. GetGameData and the merge path pass raw server save data
            // through here before storing it in _saveData.
            return data;
        }
        public virtual object DecodeGiftData(object data)
        {
            // Identity by default. GetGifts calls this once per gift payload.
            return data;
        }

        ~_ClientBase() 
        {
        }


        /// <summary>
        /// Clears session and save-sync state but leaves _localStorage untouched. The next Login
        /// can therefore still use the stored uuid or fast-login token.
        /// </summary>
        protected void Reset() 
        {
            _sessionKey = null;
            _clientSaveDataHash = null;
            _serverSaveDataHash = null;
            _saveData = null;
            _lastSessionRest = DateTime.MaxValue;
        }

        /// <summary>
        /// 503 goes to the temporary-error hook. 401 goes to the expired or lost hook depending on
        /// the error code. Any other status is logged and rethrown, so it escapes the caller's
        /// catch block and reaches whoever started the operation.
        /// </summary>
        protected void _DefaultErrorHandler(RestException e, System.Action retry) 
        {
            if (e.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable) 
            {
                _TemporaryError(retry);
            }
            else if (e.StatusCode == System.Net.HttpStatusCode.Unauthorized) 
            {
                if (e.ErrorCode == RestErrorCode.SessionExpired) _SessionExpired(retry); else _SessionLost(retry);
            }
            else 
            {
                UnityEngine.Debug.Log("Status code: " + e.StatusCode + ", " + e);
                throw e;
            }
        }

        /// <summary>
        /// Copies DeviceInfo into the session request's device block. pushToken is left unset.
        /// </summary>
        private CreateSessionRequest.RequestObj.Device _GetSessionDevice()
        {
            DeviceInfo deviceInfo = this.GetDeviceInfo();
            UnityEngine.Debug.Log("DeviceInfo used to generate REST device: " + deviceInfo);

            return new CreateSessionRequest.RequestObj.Device() {
                manufacturer    = deviceInfo.Manufacturer,
                hwType          = deviceInfo.HwType,
                osType          = deviceInfo.OsType,
                osVersion       = deviceInfo.OsVersion,
                mac             = deviceInfo.MacAddress,
                openudid        = deviceInfo.OpenUdid,
                odin            = deviceInfo.OdinUdid
            };
        }

        /// <summary>
        /// Asks the server for a uuid from the device identifiers. The uuid is stored and written
        /// to disk before success runs, so it survives a restart. Only RestException is turned into
        /// failed.
        /// </summary>
        private void _CacheUuid(System.Action success, System.Action<ClientError> failed) 
        {
            DeviceInfo deviceInfo = this.GetDeviceInfo();
            GetUuidRequest req = new GetUuidRequest();
            req.mac = deviceInfo.MacAddress;
            req.odin = deviceInfo.OdinUdid;
            req.openudid = deviceInfo.OpenUdid;

            try 
            {
                GetUuidResponse restRes = req.GetResponse();
                _localStorage.uuid = restRes.uuid;
                _localStorage.Save();
                success();
            } 
            catch (RestException e) 
            {
                failed(new ClientError(e, "Could not get UUID"));
            }
        }

        /// <summary>
        /// Contacts the server only when no uuid is stored. Otherwise success runs synchronously
        /// with no request.
        /// </summary>
        protected void _EnsureHaveUuid(
                System.Action success, 
                System.Action<ClientError> failed) 
        {
            if (_localStorage.uuid == null) 
            {
                UnityEngine.Debug.Log("Retrieving UUID");
                _CacheUuid(() => {
                    success();
                }, (ClientError error) => {
                    failed(error);
                });
            } 
            else 
            {
                UnityEngine.Debug.Log("UUID already stored");
                success();
            }
        }


        /// <summary>
        /// Creates an account for the stored uuid and then calls _Login_Normal again, which is
        /// where the session is actually opened. On DuplicateUuid, neither success nor failed is
        /// called, and control goes to the critical-error hook.
        /// </summary>
        protected void _Login_NewAccount(
                System.Action<string> success, 
                System.Action<ClientError> failed) 
        {
            UnityEngine.Debug.Log("Creating Account");
            var req = new CreateAccountRequest();
            // Language is always sent as "en".
            req.info.lang = "en";
            req.info.uuid = _localStorage.uuid;
            try 
            {
                req.GetResponse();
                _Login_Normal(success, failed);
            } 
            catch (RestException e) 
            {
                if (e.ErrorCode == RestErrorCode.DuplicateUuid) 
                {
                    // occurs if the previous response from the server, containing the new uuid, did not reach the device :(
                    _CriticalError();
                } 
                else 
                {
                    failed(new ClientError(e, "NewAccount failed"));
                }
            }
        }

        /// <summary>
        /// Opens a session from the stored uuid plus device details. On success, the returned flTkn
        /// and account uuid are persisted before _sessionKey is set and success receives the uuid.
        /// InvalidCredentials means the uuid is unknown, so an account is created instead.
        /// </summary>
        protected void _Login_Normal(
                System.Action<string> success, 
                System.Action<ClientError> failed) 
        {
            //User is creating a new session, generate a new flTkn as well!

            UnityEngine.Debug.Log("Normal Login");
            var req = new CreateSessionRequest();
            req.GameKey = this.GetGameKey();
            req.info.uuid = _localStorage.uuid;
            req.info.device = _GetSessionDevice();

            try 
            {
                CreateSessionResponse restRes = req.GetResponse();
                UnityEngine.Debug.Log("restRes = " + restRes.ToString());
                // Marks the time of the last successful session call. Most authenticated methods
                // refresh this after a good response.
                _lastSessionRest = DateTime.Now;
                _localStorage.fastLoginToken = restRes.flTkn;
                _localStorage.uuid = restRes.account.uuid;
                _localStorage.Save();
                _sessionKey = restRes.sessKey;
                success(_localStorage.uuid);
            } 
            catch (RestException e) 
            {
                if (e.ErrorCode == RestErrorCode.InvalidCredentials) 
                {
                    _Login_NewAccount(success, failed);
                } 
                else 
                {
                    failed(new ClientError(e, "LoginNormal failed"));
                }
            }
        }

        /// <summary>
        /// Opens a session from the stored fast-login token alone. If the server rejects the token
        /// with InvalidCredentials, it falls back to uuid login. That can fall further to account
        /// creation: fast, then normal, then new account, then normal.
        /// </summary>
        protected void _Login_FastLogin(
                System.Action<string> success, 
                System.Action<ClientError> failed) 
        {
            UnityEngine.Debug.Log("FastLogin Login");
            var req = new CreateSessionRequest();
            // Set before the request as well, so the timestamp moves even when this attempt fails.
            _lastSessionRest = DateTime.Now;
            req.GameKey = this.GetGameKey();
            req.info.flTkn = _localStorage.fastLoginToken;

            try 
            {
                CreateSessionResponse restRes = req.GetResponse();
                _lastSessionRest = DateTime.Now;
                // The token is replaced on every successful session, so the next fast login must
                // use the newly saved value.
                _localStorage.fastLoginToken = restRes.flTkn;
                _localStorage.uuid = restRes.account.uuid;
                _localStorage.Save();
                _sessionKey = restRes.sessKey;
                success(_localStorage.uuid);
            } 
            catch (RestException e) 
            {
                if (e.ErrorCode == RestErrorCode.InvalidCredentials) 
                {
                    _Login_Normal(success, failed);
                } 
                else 
                {
                    failed(new ClientError(e, "FastLogin failed"));
                }
            }
        }

        /// <summary>
        /// Entry point for signing in: it first makes sure a uuid exists, then picks the login
        /// path. Example: on a fresh install, uuid and token are both null, so it fetches a uuid,
        /// then logs in normally. On a later start with a saved token, it takes the fast path.
        /// </summary>
        protected void Login(
                System.Action<string> success, 
                System.Action<ClientError> failed) 
        {
            this._EnsureHaveUuid(
                () => {
                    if (_localStorage.fastLoginToken != null) 
                    {
                        _Login_FastLogin(success, failed);
                    } 
                    else 
                    {
                        _Login_Normal(success, failed);
                    }
                }, 
                (ClientError error) => {
                    failed(error);
                });
        }

    	/// <summary>
    	/// Adopts the target account's identity. The session key, uuid, token and Facebook id are
    	/// all replaced and persisted, so later requests and the next Login go to that account.
    	/// </summary>
    	private void _LinkFacebook_SwitchAccount(
    			string sessionKey,
				string flTkn,
    			string uuid,
    			string fbId,
                string fbTkn,
                System.Action success)
    	{
    		_sessionKey = sessionKey;
			_localStorage.uuid = uuid;
			_localStorage.fastLoginToken = flTkn;
			_localStorage.facebookId = fbId;
			_localStorage.Save();
            success();
    	}
    	/// <summary>
    	/// Keeps the current player's progress: it uploads _saveData to the target account using
    	/// the target's session key and oldHash, then switches to that account.
    	/// </summary>
    	private void _LinkFacebook_SaveGameData(
                string oldHash,
    			string sessionKey,
				string flTkn,
    			string uuid,
    			string fbId,
                string fbTkn,
                System.Action success,
                System.Action<ClientError> failed)
    	{
    		// save what I have on the target account
	        var req = new SaveGameDataRequest();
	        req.SessionKey = sessionKey;
	        req.GameKey = this.GetGameKey();
	        req.info.lang = "en";
	        req.info.gameVersion = this.GetGameVersion();
	        req.info.hash = oldHash;
	        req.info.data = _saveData;

	        try
	        {
	        	SaveGameDataResponse restRes = req.GetResponse();

	            if (_serverSaveDataHash == _clientSaveDataHash) // client wasn't aware of an upcoming/pending save, keep hashes equal
	            {
	                _serverSaveDataHash = restRes.hash;
	                _clientSaveDataHash = _serverSaveDataHash;
	            }
	            else // client knows it has pending save (probably from persisting account), keep hashes inequal so it will re-save on next gameDataSaveRequest
	            {
	                // Example: before the upload the server hash is "a" and the client hash is
	                // null. Afterwards the server hash holds the returned value and the client
	                // hash stays null, so the next GetGameData reports changed.
	                _serverSaveDataHash = restRes.hash;
	                _clientSaveDataHash = null;
	            }

	            _LinkFacebook_SwitchAccount(
	            		sessionKey, flTkn, uuid, fbId, fbTkn,
	            		success);
	        }
	        catch (RestException e)
	        {
                failed(new ClientError(e, "Facebook save data failed"));
	        }
    	}
    	/// <summary>
    	/// Fetches the target account's save data with its session key. It builds a single
    	/// MergeGame entry comparing this account with the target and hands it to the subclass.
    	/// Times are MinValue and levels are fixed numbers, not read from either save.
    	/// </summary>
    	private void _LinkFacebook_GetGameDataOther(
    			string sessionKey,
				string flTkn,
    			string uuid,
    			string fbId,
                string fbTkn,
                string fname,
                string lname,
                System.Action success,
                System.Action<ClientError> failed)
    	{
    		// get the game data for the target account
	        var req = new GetGameDataRequest();
	        req.SessionKey = sessionKey;
	        req.GameKey = this.GetGameKey();

	        try
	        {
	            GetGameDataResponse restRes = req.GetResponse();

				var gameList = new List<MergeGame>();
				var game = new MergeGame();
				game.gameKey = this.GetGameKey();
				game.gameName = string.Empty;
				game.gameIconUrl = string.Empty;
				game.thisUuid = _localStorage.uuid;
				game.thisTime = DateTime.MinValue;
				game.thisLevel = 1;

				// otherUuid is set only when the target account has save data. A null otherUuid
				// marks that it has none for this game.
				if (restRes.data != null)
				{
					game.otherUuid = uuid;
					game.otherTime = DateTime.MinValue;
					game.otherLevel = 0;
				}
				else
				{
					game.otherUuid = null;
					game.otherTime = DateTime.MinValue;
					game.otherLevel = 0;
				}

				gameList.Add(game);

				// Three outcomes: an empty list keeps the current account; useOther adopts the
				// target's data and switches; otherwise the current data is uploaded onto the
				// target, then the accounts switch.
				_OnAccountMerge(gameList, (List<MergeGameOption> mergeList) =>
				{
					if (mergeList.Count == 0)
					{
						success();
					}
					else
					{
						// technically, should be iterated here, but the user can only merge one game at a time so just access [0]
						if (mergeList.Count != 1 || (mergeList[0].gameKey != game.gameKey))
						{
				            failed(new ClientError(System.Net.HttpStatusCode.OK, RestErrorCode.DuplicateFacebook, "MergeList must have only 1 entry for game."));
						}

						if (mergeList[0].useOther)
						{
							// Adopts the downloaded data. The client hash is set to null so that
							// the first GetGameData after the switch reports changed = true.
							_saveData = DecodeGameData(restRes.data);
							_serverSaveDataHash = restRes.hash;
							_clientSaveDataHash = null;

							_LinkFacebook_SwitchAccount(
									sessionKey, flTkn, uuid, fbId, fbTkn,
									success);
						}
						else
						{
							// Passes the target's current hash, so the upload is made against the
							// version the target account holds.
							_LinkFacebook_SaveGameData(
									restRes.hash,
									sessionKey, flTkn, uuid, fbId, fbTkn,
									success, failed);
						}
					}
				});
	        }
	        catch (RestException e)
	        {
	            if (e.StatusCode == System.Net.HttpStatusCode.Unauthorized) // new account, no save data has been saved yet for this game (if it had, merge would have been notified)
	            {
	            	_LinkFacebook_SaveGameData(
	            			null,
	            			sessionKey, flTkn, uuid, fbId, fbTkn,
	            			success, failed);
	            }
                else
                {
                    failed(new ClientError(e, "Data merge failed"));
                }
	        }
    	}
    	/// <summary>
    	/// Opens a session with the Facebook credentials, on whichever account they belong to. The
    	/// new key, token and uuid are only passed along, and the current session stays in place
    	/// until a switch happens. On InvalidCredentials, neither callback runs and the
    	/// critical-error hook takes over.
    	/// </summary>
    	private void _LinkFacebook_LoginOther(
                string fbId,
                string fbTkn,
                string fname,
                string lname,
                System.Action success,
                System.Action<ClientError> failed)
    	{
        	UnityEngine.Debug.Log("Facebook Login");
        	var req = new CreateSessionRequest();
	        req.GameKey = this.GetGameKey();
	        req.info.fbId = fbId;
	        req.info.fbTkn = fbTkn;
	        req.info.device = _GetSessionDevice();

	        try
	        {
	            CreateSessionResponse restRes = req.GetResponse();

				_LinkFacebook_GetGameDataOther(
						restRes.sessKey,
						restRes.flTkn,
						restRes.account.uuid,
						fbId, fbTkn, fname, lname,
						success, failed);
			}
			catch (RestException e)
			{
                if (e.ErrorCode == RestErrorCode.InvalidCredentials)
                {
                    this._CriticalError();
                }
                else
                {
                    failed(new ClientError(e, "Could not login to Facebook"));
                }
	        }
    	}


        /// <summary>
        /// Uploads the Facebook friend ids under source "facebook" using the current _sessionKey.
        /// The retry closure re-sends the same list.
        /// </summary>
        private void _LinkFacebook_UpdateFriends(List<string> friends, System.Action success) 
        {
            var req = new UpdateExternalFriendsRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            req.info.source = "facebook";
            req.info.list = friends;
            
            try 
            {
                req.GetResponse();
                _lastSessionRest = DateTime.Now;
                success(); 
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    _LinkFacebook_UpdateFriends(friends, success);
                });
            }
        }

        /// <summary>
        /// Attaches the Facebook id and names to the current account and persists the id.
        /// DuplicateFacebook leads into the merge flow through _LinkFacebook_LoginOther, with the
        /// same success and failed callbacks.
        /// </summary>
        private void _LinkFacebook_UpdateAccount(string fbId, string fbTkn, string fname, string lname, System.Action success, System.Action<ClientError> failed) 
        {
            var req = new UpdateAccountRequest();
            req.SessionKey = _sessionKey;
            req.info.fbId = fbId;
            req.info.fbTkn = fbTkn;
            req.info.fname = fname;
            req.info.lname = lname;

            try 
            {
                req.GetResponse();
                _lastSessionRest = DateTime.Now;
                _localStorage.facebookId = fbId;
                _localStorage.Save();
                success();
            } 
            catch (RestException e) 
            {
                if (e.ErrorCode == RestErrorCode.DuplicateFacebook) 
                {
                    UnityEngine.Debug.LogError(e.ToString());
                    _LinkFacebook_LoginOther(fbId, fbTkn, fname, lname, success, failed);
                } 
                else if (e.ErrorCode == RestErrorCode.InvalidCredentials)
                {
                    UnityEngine.Debug.LogError(e.ToString());
                    failed(new ClientError(e, "Invalid Facebook credentials"));
                }
                else
                {
                    failed(new ClientError(e, "UpdateAccount failed"));
                }
            }
        }

        /// <summary>
        /// A null FBID fails at once with an InvalidCredentials error. Otherwise success runs only
        /// after the friend list has been uploaded. On the merge path, SwitchAccount sets
        /// _sessionKey before calling success, so the friend upload then goes to the adopted
        /// account.
        /// </summary>
        protected void LinkFacebook(
                string FBID,
                string FBToken,
                string FirstName,
                string LastName,
                System.Action success, 
                System.Action<ClientError> failed) 
        {
            if (FBID != null) 
            {
                UnityEngine.Debug.Log("Authenticated Facebook login id: " + FBID);
                _LinkFacebook_UpdateAccount(FBID, FBToken, FirstName, LastName, () => {
                    UnityEngine.Debug.Log("Facebook login id linked to account successfully: " + FBID);
                    _RequestFacebookFriends((friends) => _LinkFacebook_UpdateFriends(friends, success));
                }, (ClientError error) => {
                    failed(error);
                });
            } 
            else 
            {
                failed(new ClientError(System.Net.HttpStatusCode.OK, RestErrorCode.InvalidCredentials, "Authenticated facebook returned null ID"));
            }
        }


        /// <summary>
        /// Makes no request and calls success immediately.
        /// </summary>
        public void PersistAccount(
                System.Action success) 
        {
            success();
        }

        /// <summary>
        /// Verifies an Apple receipt. Success receives the bundle id, SKU and quantity. A quantity
        /// that Convert.ToInt32 rejects, or a BadInput error from the server, is reported as
        /// success(null, null, 0). Callers tell an invalid receipt by the null bundle id. Other
        /// errors go through the default handler, whose retry verifies again.
        /// </summary>
        protected void VerifyAppleReceipt(
                string receipt, 
                System.Action<string, string, int> success) 
        {
            var req = new VerifyAppleReceiptRequest();
            req.info.receipt = receipt;

            try 
            {
                VerifyAppleReceiptResponse restRes = req.GetResponse();
                int quantityValue = 0;
                bool quantityParseFailed = false;
                try {
                    quantityValue = Convert.ToInt32(restRes.quantity);
                }
                catch (Exception) {
                    quantityParseFailed = true;
                }
                if (!quantityParseFailed) {
                    success(restRes.bundleId, restRes.productSku, quantityValue);
                }
                else {
                    success(null, null, 0);
                }
            } 
            catch (RestException e) 
            {
                if (e.ErrorCode == RestErrorCode.BadInput) 
                {
                    success(null, null, 0);
                }
                else
                {
                    _DefaultErrorHandler(e, () => {
                        VerifyAppleReceipt(receipt, success);
                        return;
                    });
                }
            }
        }

        /// <summary>
        /// Fetches a uuid if none is stored, then passes along the stored value.
        /// </summary>
        protected void GetUuid(
                System.Action<string> success, 
                System.Action<ClientError> failed) 
        {
            _EnsureHaveUuid(
                () => {
                    success(_localStorage.uuid);
                }, 
                (ClientError error) => {
                    failed(error);
                });
        }

        /// <summary>
        /// Null before any save or load has returned a hash, and after Reset.
        /// </summary>
        public string getServerSaveHash()
        {
        	return _serverSaveDataHash;
        }

        /// <summary>
        /// Result is DateTime.UtcNow minus server time. Example: local 12:00:05 and server 12:00:00
        /// give +5 seconds. DateTime subtraction ignores Kind, so the result is a true offset only
        /// when serverTime is expressed in UTC.
        /// </summary>
        protected void GetTimeSpan(
                System.Action<System.TimeSpan> success, 
                System.Action<ClientError> failed) 
        {
            var req = new GetTimeRequest();
            try 
            {
                GetTimeResponse restRes = req.GetResponse();
                TimeSpan ts = DateTime.UtcNow - restRes.serverTime;
                success(ts);
                
            } 
            catch (RestException e) 
            {
                // This retry closure reports failure instead of requesting again. A hook that
                // invokes retry therefore ends the call through failed.
                this._DefaultErrorHandler(e, () => {
                    failed(new ClientError(e, "Get Timespan failed!"));
                });
            }
        }

		/// <summary>
		/// Returns the server time as received, with no offset applied.
		/// </summary>
		protected void GetTime(
                System.Action<DateTime> success, 
                System.Action<ClientError> failed) 
        {
            var req = new GetTimeRequest();
            try 
            {
                GetTimeResponse restRes = req.GetResponse();
                success(restRes.serverTime);
                
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    failed(new ClientError(e, "Get Timespan failed!"));
                });
            }
        }

        /// <summary>
        /// Needs an active session. The retry closure requests the same promo key again.
        /// </summary>
        protected void GetPromoCode(string promoKey, System.Action<string> success) 
        {
            var req = new GetPromoCodeRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            req.PromoKey = promoKey;
            
            try 
            {
                GetPromoCodeResponse restRes = req.GetResponse();
                _lastSessionRest = DateTime.Now;
                success(restRes.code);
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    GetPromoCode(promoKey, success);
                });
            }
        }

        /// <summary>
        /// Uploads data along with the last server hash, which is null before the first load or
        /// save. On a non-null reply, both hashes are set to the new hash, so the next GetGameData
        /// reports unchanged. Errors skip the default handler and go straight to failed.
        /// </summary>
        protected void SaveGameData(object data, System.Action success, System.Action<ClientError> failed) 
        {
            var req = new SaveGameDataRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            req.info.lang = "en";
            req.info.gameVersion = this.GetGameVersion();
            req.info.hash = _serverSaveDataHash;
            req.info.data = data;

            try 
            {
                var restRes = req.GetResponse();
                _lastSessionRest = DateTime.Now;
                // A null reply leaves _saveData and both hashes as they were, but success is still
                // called.
                if (restRes != null)
                {
                    _saveData = data;
                    _serverSaveDataHash = restRes.hash;
                    _clientSaveDataHash = restRes.hash;
                }
				success();
            } 
            catch (RestException e) 
            {
                failed(new ClientError(e, "SaveGameData failed"));
            }
        }

		/// <summary>
		/// Loads the save data, sending the known hash as a query parameter. Success receives the
		/// data and whether it differs from what the client last acknowledged.
		/// </summary>
		protected void GetGameData(System.Action<object, bool> success, System.Action<ClientError> failed) 
        {
            var req = new GetGameDataRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            req.Hash = _serverSaveDataHash;
            
            try 
            {
                GetGameDataResponse restRes = req.GetResponse();
                _lastSessionRest = DateTime.Now;
                if (restRes != null)
                {
                    _saveData = this.DecodeGameData(restRes.data);
                    _serverSaveDataHash = restRes.hash;
				}
                // Example: after SaveGameData both hashes are "h1". A reply with hash "h2" gives
                // changed = true, and then both become "h2". An immediate second call gives false.
                // A null reply returns the previous _saveData.
                bool changed = _serverSaveDataHash == _clientSaveDataHash ? false : true;

				_clientSaveDataHash = _serverSaveDataHash;
                success(_saveData, changed);
            }
            catch (RestException e) 
            {
                failed(new ClientError(e, "GetGameData failed"));
            }
        }

        private void _UpdateFacebookFriends(List<string> friends, System.Action success) 
        {
            var req = new UpdateExternalFriendsRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            req.info.source = "facebook";
            
            try 
            {
                req.GetResponse();
                _lastSessionRest = DateTime.Now;
                success(); 
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    _LinkFacebook_UpdateFriends(friends, success);
                });
            }
        }

        /// <summary>
        /// Rebuilds the whole friend list. Source "fb" fills fbId and source "gc" fills gcId. Other
        /// sources are ignored, and a later source of the same kind overwrites an earlier one. The
        /// list and timestamp are replaced only on success.
        /// </summary>
        private void _CacheFriends(System.Action success) 
        {
            var req = new GetFriendsRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            try 
            {
                GetFriendsResponse restRes = req.GetResponse();
                _lastSessionRest = DateTime.Now;

                List<Friend> cachedList = new List<Friend>();
                foreach (var item in restRes.friends) 
                {
                    var friend = new Friend();
                    friend.friendId = item.id;
                    foreach (var source in item.sources) 
                    {
                        if (source.source == "fb") 
                        {
                            friend.fbId = source.data;
                        } 
                        else if (source.source == "gc") 
                        {
                            friend.gcId = source.data;
                        }
                    }
                    cachedList.Add(friend);
                }
                
                _cachedFriends = cachedList;
                _cachedFriendsUpdate = DateTime.Now;
                success();
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    _CacheFriends(success);
                });
            }
        }

        protected void GetFriends(System.Action<List<Friend>> success) 
        {
            // update if cached data is older than 15 minutes
            if (DateTime.Now - _cachedFriendsUpdate > TimeSpan.FromMinutes(15))
            {
                _cachedFriends = null;
            }

            if (_cachedFriends != null) 
            {
                success(_cachedFriends);
            } 
            else 
            {
                _CacheFriends(() => {
                    success(_cachedFriends);
                });
            }
        }

        /// <summary>
        /// Fetches every pending gift and converts each one, decoding its payload with
        /// DecodeGiftData. The retry closure fetches again.
        /// </summary>
        protected void GetGifts(System.Action<List<Gift>> success) 
        {
            var req = new GetGiftsRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            try 
            {
                GetGiftsResponse restRes = req.GetResponse();
                _lastSessionRest = DateTime.Now;
                List<Gift> gifts = new List<Gift>();
                foreach (var item in restRes.gifts) 
                {
                    Gift gift = new Gift();
                    gift.giftId = item.id;
                    gift.senderId = item.senderId;
                    gift.expireAt = item.expireAt;
                    gift.data = DecodeGiftData(item.data);
                    gifts.Add(gift);
                }
                success(gifts);
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    GetGifts(success);
                });
            }
        }

        /// <summary>
        /// Sends one gift to one friend. The server reply is ignored.
        /// </summary>
        protected void SendGift(int friendId, TimeSpan expireAfter, object giftData, System.Action success) 
        {
            var req = new CreateGiftRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            req.info.targets.Add(friendId);
            // The cast truncates to whole milliseconds: one day becomes 86,400,000. Spans over
            // about 24.8 days exceed the int range and do not convert to a meaningful value.
            req.info.expireAfter = (int) expireAfter.TotalMilliseconds;
            req.info.data = giftData;
            try 
            {
                req.GetResponse();
                _lastSessionRest = DateTime.Now;
                success();
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    SendGift(friendId, expireAfter, giftData, success);
                });
            }
        }

        /// <summary>
        /// Deletes a gift by id. The retry closure sends the same delete again.
        /// </summary>
        protected void RemoveGift(int giftId, System.Action success) 
        {
            var req = new DeleteGiftRequest();
            req.SessionKey = _sessionKey;
            req.GameKey = this.GetGameKey();
            req.GiftId = giftId;
            try 
            {
                req.GetResponse();
                _lastSessionRest = DateTime.Now;
                success();
            } 
            catch (RestException e) 
            {
                this._DefaultErrorHandler(e, () => {
                    RemoveGift(giftId, success);
                });
            }
        }

		/// <summary>
		/// Replaces the stored uuid and clears the token and Facebook id, so the next Login takes
		/// the normal path with this uuid. It does not call Save, so the file changes only when a
		/// later step saves.
		/// </summary>
		protected void SetUUID(string UUID)
		{
			_localStorage.uuid = UUID;
			_localStorage.fastLoginToken = null;
			_localStorage.facebookId = null;
		}
    }
}
