// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity, 7.x API: FB, AccessToken, results, delegates).
// A plain stand-in, no sign-in service: login answers with the one user of this machine named by the environment settings
// VT_FB_USER_ID, VT_FB_TOKEN, VT_FB_FIRST_NAME, VT_FB_LAST_NAME (no VT_FB_USER_ID: login is cancelled with an error), and the
// user's friends who play, VT_FB_FRIENDS (comma-separated ids, answered to /me/friends).
// Callbacks run synchronously; a photo post is only logged; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public string UserId { get; }
        internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
    }

    public static class FB
    {
        static readonly List<string> granted = new();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            Debug.Log("Facebook: init (stand-in), logged in: " + IsLoggedIn);
            onInitComplete?.Invoke();
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = Setting("VT_FB_USER_ID");
            Result result;
            if (!IsInitialized) result = Result.Fail("FB.Init has not been called");
            else if (string.IsNullOrEmpty(userId)) result = Result.Fail("no Facebook user on this machine");
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(Setting("VT_FB_TOKEN") ?? "", userId);
                // Permissions collect in granted across logins and are never removed, so
                // /me/permissions lists every one ever asked for as granted, while the Graph API
                // reports what the user actually granted or declined.
                foreach (var p in permissions ?? Enumerable.Empty<string>()) if (!granted.Contains(p)) granted.Add(p);
                result = Result.Ok(new Dictionary<string, object> {
                    ["user_id"] = userId, ["access_token"] = AccessToken.CurrentAccessToken.TokenString,
                    ["granted_permissions"] = string.Join(",", granted) });
            }
            Debug.Log("Facebook: login " + (result.Error == null ? "as " + userId : "failed: " + result.Error));
            callback?.Invoke(result);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) =>
            callback?.Invoke(Answer(query, method, null));

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData) =>
            callback?.Invoke(Answer(query, method, formData));

        static Result Answer(string query, HttpMethod method, WWWForm form)
        {
            string path = query.TrimStart('/').Split('?')[0];
            if (!IsLoggedIn) return Result.Fail("not logged in to Facebook");
            string userId = AccessToken.CurrentAccessToken.UserId;
            if (method == HttpMethod.POST && path == "me/photos")
            {
                Debug.Log("Facebook post: photo to " + query + " as user " + userId + ", " + (form?.data.Length ?? 0) + " bytes of form data (stand-in, nothing sent)");
                // Every post gets the same ids, "1" and userId_1, while the Graph API returns a
                // new id for each post.
                return Result.Ok(new Dictionary<string, object> { ["id"] = "1", ["post_id"] = userId + "_1" });
            }
            // Query parameters such as fields are dropped, so /me always answers with id and both
            // names, unlike the Graph API, which returns the fields asked for.
            if (method == HttpMethod.GET && path == "me")
                return Result.Ok(new Dictionary<string, object> {
                    ["id"] = userId, ["first_name"] = Setting("VT_FB_FIRST_NAME") ?? "", ["last_name"] = Setting("VT_FB_LAST_NAME") ?? "" });
            if (method == HttpMethod.GET && path == "me/permissions")
                return Result.Ok(new Dictionary<string, object> {
                    ["data"] = granted.Select(p => (object)new Dictionary<string, object> { ["permission"] = p, ["status"] = "granted" }).ToList() });
            if (method == HttpMethod.GET && path == "me/friends")
                return Result.Ok(new Dictionary<string, object> {
                    ["data"] = (Setting("VT_FB_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                        .Select(id => (object)new Dictionary<string, object> { ["id"] = id.Trim() }).ToList() });
            if (method == HttpMethod.GET && path.EndsWith("/picture"))
                return Result.Ok(new Dictionary<string, object>(), new Texture2D(50, 50));
            return Result.Fail("unsupported Graph API call " + method + " " + query + " (stand-in)");
        }

        static string Setting(string name) => Environment.GetEnvironmentVariable(name);
    }

    sealed class Result : IGraphResult, ILoginResult
    {
        public string Error { get; private init; }
        public IDictionary<string, object> ResultDictionary { get; private init; }
        public Texture2D Texture { get; private init; }
        public string RawResult => ResultDictionary == null ? "" : JsonConvert.SerializeObject(ResultDictionary);

        public static Result Ok(IDictionary<string, object> dictionary, Texture2D texture = null) =>
            new Result { ResultDictionary = dictionary, Texture = texture };
        public static Result Fail(string error) =>
            new Result { Error = error, ResultDictionary = new Dictionary<string, object> { ["error"] = error } };

        public override string ToString() => "[Result: Error=" + Error + ", RawResult=" + RawResult + "]";
    }
}
