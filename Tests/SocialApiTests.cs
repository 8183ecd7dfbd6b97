/*
 * Exercises SocialApiManager end to end against a local server: each test builds a manager,
 * subscribes to its events, starts a request, then pumps frames with TestWorld.RunUntil until a
 * callback fires or ten seconds pass. Login, Save, Load and LinkFacebook wrap that pattern around
 * one request each. Calling world.UseSaveFolder before creating a manager gives it an empty
 * persistentDataPath, so that manager behaves as a second device on the same server. xUnit makes a
 * new class instance per test, so each test gets its own TestWorld and disposes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Veltalia.SocialApi;
using Xunit;

/// <summary>
/// The Social API client as its caller (SocialAPIControl) uses it: SocialApiManager against the server stand-in,
/// with results arriving through the frame loop.
/// </summary>
public class SocialApiTests : IDisposable
{
    /// <summary>
    /// Its constructor resets the engine, clears the static manager instance and starts a fresh
    /// server, so no test sees another's accounts or sessions.
    /// </summary>
    readonly TestWorld world = new TestWorld();

    public void Dispose() { world.Dispose(); }

    static SocialApiManager NewManager()
    {
        var manager = new SocialApiManager();
        manager.Settings.GameKey = "YOUR_GAME_KEY";
        manager.Settings.GameVersion = "0.0.3.7";
        manager.Settings.Server = "https://api.saveserver.example";
        return manager;
    }

    /// <summary>
    /// Returns the id given to OnLoginSuccessful, and fails the test on any login error. Init()
    /// with no uuid relies on what the device already stores, while Init(uuid) names an account.
    /// These handlers are never removed, so a second Login on the same manager adds another pair.
    /// </summary>
    static string Login(SocialApiManager manager, string uuid = null)
    {
        string loggedIn = null;
        ClientError error = null;
        manager.OnLoginSuccessful += (id) => loggedIn = id;
        manager.OnLoginFailed += (e) => error = e;
        if (uuid == null) manager.Init(); else manager.Init(uuid);
        TestWorld.RunUntil(() => loggedIn != null || error != null);
        Assert.Null(error);
        return loggedIn;
    }

    static SocialApiManager LoggedIn()
    {
        SocialApiManager manager = NewManager();
        Login(manager);
        return manager;
    }

    /// <summary>
    /// The text goes under the single key "data". Handlers are detached afterwards because one
    /// manager saves several times, and stale handlers would set flags belonging to an earlier
    /// call. Passing succeeds: false asserts that OnSaveFailed ended the wait.
    /// </summary>
    static void Save(SocialApiManager manager, string data, bool succeeds = true)
    {
        bool saved = false;
        ClientError error = null;
        Action onSaved = () => saved = true;
        Action<ClientError> onFailed = (e) => error = e;
        manager.OnSaveSuccess += onSaved;
        manager.OnSaveFailed += onFailed;
        manager.SaveGameData(new Dictionary<string, string> { { "data", data } });
        TestWorld.RunUntil(() => saved || error != null);
        manager.OnSaveSuccess -= onSaved;
        manager.OnSaveFailed -= onFailed;
        Assert.Equal(succeeds, saved);
    }

    /// <summary>
    /// Returns the error instead of asserting, so callers can expect one, such as ResourceNotFound
    /// before any save exists. If OnGameDataLoaded delivered null data with no error, the wait
    /// would run on until the timeout.
    /// </summary>
    static (string json, bool modified, ClientError error) Load(SocialApiManager manager)
    {
        string json = null;
        bool modified = false;
        ClientError error = null;
        Action<string, bool> onLoaded = (d, m) => { json = d; modified = m; };
        Action<ClientError> onFailed = (e) => error = e;
        manager.OnGameDataLoaded += onLoaded;
        manager.OnGameDataLoadFail += onFailed;
        manager.LoadGameData();
        TestWorld.RunUntil(() => json != null || error != null);
        manager.OnGameDataLoaded -= onLoaded;
        manager.OnGameDataLoadFail -= onFailed;
        return (json, modified, error);
    }

    /// <summary>
    /// Returns the flag from OnFacebookAccountLinked. In the tests below, false means the link was
    /// added to the current account, and true means the manager switched to the account that
    /// already had this Facebook id.
    /// </summary>
    static (bool? merged, ClientError error) LinkFacebook(SocialApiManager manager, string fbId, string token, string friends = "")
    {
        // the player signs in to Facebook on this device first, as FacebookControl does
        Environment.SetEnvironmentVariable("VT_FB_USER_ID", fbId);
        Environment.SetEnvironmentVariable("VT_FB_TOKEN", token);
        Environment.SetEnvironmentVariable("VT_FB_FRIENDS", friends);
        Facebook.Unity.FB.Init();
        Facebook.Unity.FB.LogInWithPublishPermissions(null, null);
        bool? merged = null;
        ClientError error = null;
        Action<bool> onLinked = (n) => merged = n;
        Action<ClientError> onFailed = (e) => error = e;
        manager.OnFacebookAccountLinked += onLinked;
        manager.OnFacebookAccountLinkFailed += onFailed;
        manager.UpdateFacebookAccountInformation(fbId, token, "Ann", "Lee");
        TestWorld.RunUntil(() => merged != null || error != null);
        manager.OnFacebookAccountLinked -= onLinked;
        manager.OnFacebookAccountLinkFailed -= onFailed;
        return (merged, error);
    }

    /// <summary>
    /// Turns a callback-taking method into a return value. The class constraint lets null mean "not
    /// yet", so a callback that delivers null never ends the wait, and the test fails on the
    /// timeout.
    /// </summary>
    static T Wait<T>(Action<Action<T>> call) where T : class
    {
        T result = null;
        call((r) => result = r);
        TestWorld.RunUntil(() => result != null);
        return result;
    }

    [Fact]
    public void S1_LogsInAsANewAccountThenFastThenNormally()
    {
        SocialApiManager first = NewManager();
        string uuid = Login(first);
        Assert.True(first.getLoggedIn());
        Assert.True(world.Logged("Creating Account"));
        // The stored uuid and fastLoginToken are what let the next manager on this folder log in
        // fast.
        string storage = File.ReadAllText(Path.Combine(Application.persistentDataPath, "localstorage.txt"));
        Assert.Contains(uuid, storage);
        Assert.Contains("fastLoginToken", storage);

        // the same device starts again: a fast login from localstorage.txt, same account
        world.Log.Clear();
        Assert.Equal(uuid, Login(NewManager()));
        Assert.True(world.Logged("FastLogin Login"));
        Assert.False(world.Logged("Normal Login"));

        // another device given the account's uuid: a normal login
        world.Log.Clear();
        // The new folder has no localstorage.txt, so the only way back into the account is the
        // uuid passed to Init.
        world.UseSaveFolder();
        Assert.Equal(uuid, Login(NewManager(), uuid));
        Assert.True(world.Logged("Normal Login"));
        Assert.False(world.Logged("Creating Account"));
    }

    [Fact]
    public void S1_LoginFailsWhenTheServerCannotBeReached()
    {
        // With the server gone before Init, the client reports ServiceUnavailable rather than an
        // exception.
        world.Server.Dispose();
        SocialApiManager manager = NewManager();
        ClientError error = null;
        manager.OnLoginFailed += (e) => error = e;
        manager.Init();
        TestWorld.RunUntil(() => error != null);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, error.StatusCode);
        Assert.False(manager.getLoggedIn());
    }

    [Fact]
    public void S2_S3_SavesAndLoadsWithTheHashChecked()
    {
        SocialApiManager device1 = LoggedIn();
        // A freshly created account has no saved game yet.
        Assert.Equal(RestErrorCode.ResourceNotFound, Load(device1).error.ErrorCode);

        Save(device1, "town 1");
        // Kept so it can be compared once another device has changed the game.
        string hash = device1.getSaveHash();
        Assert.NotNull(hash);

        var unchanged = Load(device1);
        Assert.Contains("town 1", unchanged.json);
        Assert.False(unchanged.modified);

        // a second device on the same account loads, saves, and so changes the game under the first
        world.UseSaveFolder();
        SocialApiManager device2 = NewManager();
        Login(device2, device1.getServerUUID());
        // modified is true because the game was last saved from a different device.
        Assert.True(Load(device2).modified);
        Save(device2, "town 2");

        // the first device's hash is stale: its save is refused until it loads the changed game
        Save(device1, "town 1 again", succeeds: false);
        var changed = Load(device1);
        Assert.Contains("town 2", changed.json);
        Assert.True(changed.modified);
        Assert.NotEqual(hash, device1.getSaveHash());
        Save(device1, "town 1 again");
    }

    [Fact]
    public void S4_LinksFacebookAndMergesIntoTheAccountThatHasIt()
    {
        SocialApiManager phone = LoggedIn();
        Save(phone, "phone town");
        // The phone's account has no Facebook id yet, so the link is added and no merge happens.
        Assert.Equal((false, (ClientError)null), LinkFacebook(phone, "100", "token-100"));

        // a tablet with its own account links the same Facebook user: it switches to the phone's account and game
        world.UseSaveFolder();
        SocialApiManager tablet = LoggedIn();
        Assert.NotEqual(phone.getServerUUID(), tablet.getServerUUID());
        Assert.Equal((true, (ClientError)null), LinkFacebook(tablet, "100", "token-100"));
        Assert.Equal(phone.getServerUUID(), tablet.getServerUUID());
        var loaded = Load(tablet);
        Assert.Contains("phone town", loaded.json);
        Assert.True(loaded.modified);
    }

    [Fact]
    public void S4_LinkWithoutAFacebookIdFails()
    {
        var result = LinkFacebook(LoggedIn(), null, null);
        Assert.Equal(RestErrorCode.InvalidCredentials, result.error.ErrorCode);
    }

    [Fact]
    public void S5_TellsTheServerTimeAndTheSpanToIt()
    {
        SocialApiManager manager = LoggedIn();
        DateTime? time = null;
        manager.OnServerTimeRecieved += (t) => time = t;
        manager.GetServerTime();
        TestWorld.RunUntil(() => time != null);
        // Compared in UTC within ±5 seconds, since the server runs on this machine's clock.
        Assert.InRange((DateTime.UtcNow - time.Value.ToUniversalTime()).TotalSeconds, -5, 5);

        // the span between this device's clock and the server's: none here, both are this machine's
        TimeSpan? span = null;
        // The error callback is ignored, so a failure here shows up as a timeout.
        manager.GetTimeSpan((s) => span = s, (e) => { });
        TestWorld.RunUntil(() => span != null);
        Assert.InRange(span.Value.TotalSeconds, -5, 5);
    }

    [Fact]
    public void S6_FriendsSendListAndRemoveGifts()
    {
        SocialApiManager ann = LoggedIn();
        // The last argument names Facebook id 200, which is Bob's, so Ann's friend list should
        // hold exactly Bob.
        LinkFacebook(ann, "100", "token-100", "200");
        world.UseSaveFolder();
        SocialApiManager bob = LoggedIn();
        LinkFacebook(bob, "200", "token-200", "100");

        List<Friend> friends = Wait<List<Friend>>(ann.GetFriends);
        Friend friend = Assert.Single(friends);
        Assert.Equal("200", friend.fbId);

        Assert.Empty(Wait<List<Gift>>(bob.GetGifts));
        bool sent = false;
        ann.SendGift(friend.friendId, TimeSpan.FromHours(1), "apple", () => sent = true);
        TestWorld.RunUntil(() => sent);

        Gift gift = Assert.Single(Wait<List<Gift>>(bob.GetGifts));
        Assert.Equal("apple", gift.data.ToString());
        bool removed = false;
        bob.RemoveGift(gift.giftId, () => removed = true);
        TestWorld.RunUntil(() => removed);
        Assert.Empty(Wait<List<Gift>>(bob.GetGifts));
    }

    [Fact]
    public void S7_PromoCodeIsTheAccountsOwnAndReceiptsAreRefused()
    {
        SocialApiManager manager = LoggedIn();
        string code = Wait<string>((done) => manager.GetPromoCode("xmas", done));
        Assert.StartsWith("XMAS-", code);
        // Asking again for the same campaign returns the code already issued to this account.
        Assert.Equal(code, Wait<string>((done) => manager.GetPromoCode("xmas", done)));

        string[] receipt = Wait<string[]>((done) => manager.VerifyAppleReceipt("a-receipt", (bundle, sku, quantity) =>
            done(new[] { bundle, sku, quantity.ToString() })));
        // A refused receipt still calls back, with null bundle and sku and a quantity of 0.
        Assert.Equal(new string[] { null, null, "0" }, receipt);
    }

    [Fact]
    public void S8_TemporaryErrorsAreRetried()
    {
        SocialApiManager manager = LoggedIn();
        // While Maintenance is on, the request is retried rather than failed. The test waits for
        // the retry's log line, then clears the flag and expects the gifts to arrive.
        world.Server.Maintenance = true;
        List<Gift> gifts = null;
        manager.GetGifts((g) => gifts = g);
        TestWorld.RunUntil(() => world.Logged("temporarily unavailable"));
        world.Server.Maintenance = false;
        TestWorld.RunUntil(() => gifts != null);
    }

    [Fact]
    public void S8_ALostOrExpiredSessionLogsInAgainAndRetries()
    {
        SocialApiManager manager = LoggedIn();
        // After the restart the old session is unknown, so GetGifts must log in again before it
        // can succeed.
        world.RestartServer();   // its sessions, tokens and accounts are gone
        Assert.NotNull(Wait<List<Gift>>(manager.GetGifts));
        Assert.True(world.Logged("session lost"));

        // The second Login opens a session with the 300 ms lifetime, and the 400 ms sleep lets it
        // expire before the next request.
        world.Server.SessionLifetime = TimeSpan.FromMilliseconds(300);
        Login(manager);
        Thread.Sleep(400);
        Assert.NotNull(Wait<List<Gift>>(manager.GetGifts));
        Assert.True(world.Logged("session expired"));
    }

    [Fact]
    public void S8_BadFacebookCredentialsOnAnotherAccountAreACriticalError()
    {
        LinkFacebook(LoggedIn(), "100", "token-100");
        world.UseSaveFolder();
        SocialApiManager other = LoggedIn();
        bool critical = false;
        other.OnCriticalErrorEvent += () => critical = true;
        // Facebook id 100 already belongs to the first account, and this token does not match it.
        // That ends in a critical error that logs the manager out and leaves no operation in
        // progress.
        other.UpdateFacebookAccountInformation("100", "stolen-token", "Eve", "Lee");
        TestWorld.RunUntil(() => critical);
        Assert.False(other.getLoggedIn());
        Assert.False(other.IsOperationInProgress);
    }
}
