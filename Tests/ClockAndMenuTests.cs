using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The clock, the menus and the services: the 5 o'clock reset, the time and online checks, holidays,
/// tutorials and help, screenshot and share, Facebook and support, settings and pause, analytics and notifications.
/// Every test starts from the town a new mayor left (the class fixture); a test that needs another date runs the start
/// and its server as child processes under faketime.
/// </summary>
public class ClockAndMenuTests : IClassFixture<ClockAndMenuTests.NewMayorsTown>, IDisposable
{
    /// <summary>A new mayor who played Mrs. Mottershead's tour and bought the Broker and coins (the store paid by the
    /// test), with 29 minutes played, the town saved on the device when the game quit; the log lines of that play.</summary>
    public class NewMayorsTown
    {
        public readonly string Folder;
        public readonly List<string> Log;
        public readonly int Coins;

        public NewMayorsTown()
        {
            using (var world = new TestWorld())
            {
                PlayerBehaviourScript pbs = TownTests.StartPlaying();
                Store.StoreStandIn.PayNextPurchase();
                pbs.iapControl.purchaseIAP(7);
                Store.StoreStandIn.PayNextPurchase();
                pbs.iapControl.purchaseIAP(0);
                Coins = pbs.hudcontrol.coins;
                // Set one minute short of 30, so J37 reaches the thirtieth minute, and its review
                // prompt, within about a minute of play.
                PreviewLabs.PlayerPrefs.SetInt("MinutesPlayed", 29); // as 29 minutes of earlier play leave it
                // Quitting saves the town on the device, so the folder read next holds this play's
                // save.
                Program.Step("quit");
                Folder = Environment.GetEnvironmentVariable("VT_SAVE_DIR");
                // A copy, because the world and its log are disposed when this block ends.
                Log = new List<string>(world.Log);
            }
        }
    }

    readonly NewMayorsTown town;
    /// <summary>
    /// xUnit builds the class for each test, so every test has its own world, disposed after the
    /// test.
    /// </summary>
    readonly TestWorld world = new TestWorld();

    public ClockAndMenuTests(NewMayorsTown town)
    {
        this.town = town;
    }

    public void Dispose() { world.Dispose(); }

    /// <summary>The new mayor's town started again on this device (a new process: online, nobody signed in to Facebook).</summary>
    PlayerBehaviourScript StartAgain()
    {
        // Overwrites whatever an earlier test left in the data folder, so each test starts from
        // the same save.
        foreach (string file in Directory.GetFiles(town.Folder))
            File.Copy(file, Path.Combine(Application.persistentDataPath, Path.GetFileName(file)), true);
        // Cleared through reflection so each start begins with nobody signed in, whatever an
        // earlier test left.
        typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        PlayerBehaviourScript pbs = TownTests.StartLoaded();
        // Limits here count frames: 60 * 20 is about 20 seconds of play at 60 frames a second.
        TownTests.RunUntil(() => pbs.hudcontrol.fading == 0 && !pbs.menuControl.isMenuOpen(), 60 * 20);
        return pbs;
    }

    /// <summary>The screen point at the middle of a HUD or menu button: "X Y".</summary>
    static string At(GUITexture button)
    {
        Rect r = button.pixelInset;
        // The centre, truncated: an inset at x 100, y 40, 51 wide and 30 high gives "125 55".
        return (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2);
    }

    static void Tap(GUITexture button)
    {
        Program.Step("tap " + At(button));
    }

    /// <summary>Taps a button and waits for the menu it opens to slide in.</summary>
    static void Open(PlayerBehaviourScript pbs, GUITexture button, MenuControl.Menus menu)
    {
        Tap(button);
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == menu, 60 * 5);
        // A second more lets the menu finish sliding, so the next tap lands on its buttons.
        Program.Step("seconds 1");
    }

    static string Labels()
    {
        // Only the labels drawn in the last frame, so a menu must be on screen when this is read.
        return string.Join(" | ", GUI.labelsThisFrame);
    }


    /// <summary>
    /// The start and its server stand-in as child processes under faketime, playing a copy of the new mayor's town.
    /// Each reads its clock from a file holding the offset from now, which the test moves as the play goes on.
    /// </summary>
    internal sealed class StartAt : IDisposable
    {
        /// <summary>
        /// Two clock files, so the device and the server can disagree (the clock check in J3).
        /// </summary>
        readonly string deviceClock = Path.GetTempFileName(), serverClock = Path.GetTempFileName();
        readonly Process server, start;
        readonly List<string> output = new List<string>();
        int marks;

        public StartAt(string townFolder, DateTime time)
        {
            // A fresh folder for each instance, so two games at once (J38) never share a save and
            // the fixture's folder is left as it is.
            string folder = Directory.CreateTempSubdirectory("vt-save-").FullName;
            foreach (string file in Directory.GetFiles(townFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            SetClock(time);
            // The server starts first, and the game only once the server has logged that it is
            // listening, so the game's first request finds it.
            int port = SocialApiServer.Server.FreePort();
            server = Run(typeof(SocialApiServer.Server), serverClock, port.ToString());
            // 200 tries with 50 ms sleeps each: at least 10 seconds.
            TownTests.RunUntil(() => { Thread.Sleep(50); return Logged("listening on"); }, 200);
            start = Run(typeof(Program), deviceClock, "", folder, port);
        }

        Process Run(Type program, string clock, string arguments, string folder = null, int port = 0)
        {
            // The wrapper's FAKETIME value is removed before dotnet runs, leaving the clock to the
            // file named in FAKETIME_TIMESTAMP_FILE.
            var process = new Process { StartInfo = new ProcessStartInfo("faketime", "-f +0 env -u FAKETIME dotnet " +
                program.Assembly.Location + " " + arguments) { RedirectStandardInput = true, RedirectStandardOutput = true } };
            process.StartInfo.Environment["FAKETIME_TIMESTAMP_FILE"] = clock;
            // faketime reads the clock file again once the whole seconds since its last read pass the duration: 0 keeps
            // it within a second, inside SetClock's wait (with 1 it took up to 2 s, and the clock moved at a random frame)
            process.StartInfo.Environment["FAKETIME_CACHE_DURATION"] = "0";
            process.StartInfo.Environment["VT_SOCIALAPI_SERVER"] = "http://127.0.0.1:" + port;
            process.StartInfo.Environment["VT_SAVE_DIR"] = folder;
            // Output arrives on another thread while the test reads the list, hence the lock; a
            // null line only marks the end of the stream.
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            return process;
        }

        /// <summary>Sets the device's clock (and the server's, unless it is given apart) and waits for them to read it.</summary>
        public void SetClock(DateTime device, DateTime? serverTime = null)
        {
            File.WriteAllText(deviceClock, Offset(device));
            File.WriteAllText(serverClock, Offset(serverTime ?? device));
            // 1.2 s covers the one second it takes faketime to read the file again.
            Thread.Sleep(1200);
        }

        static string Offset(DateTime time)
        {
            // The offset is taken from now as it is written, so the child's clock shows the given
            // time then and runs on from there. 90 s ahead gives "+90"; 90 s behind gives "-90",
            // its sign coming from the number. Fractions are truncated.
            long seconds = (long)(time - DateTime.Now).TotalSeconds;
            return (seconds < 0 ? "" : "+") + seconds;
        }

        /// <summary>Feeds input lines and waits until the start has played them.</summary>
        public void Step(params string[] lines)
        {
            Played(Send(lines));
        }

        /// <summary>Feeds input lines, then a line the start does not know, whose answer marks them played.</summary>
        public string Send(params string[] lines)
        {
            // The game plays input in order, so its answer to the mark follows the lines before
            // it. Numbering the marks lets each call wait for its own.
            string mark = "mark " + ++marks;
            foreach (string line in lines.Append(mark))
                start.StandardInput.WriteLine(line);
            return mark;
        }

        public void Played(string mark)
        {
            var clock = Stopwatch.StartNew();
            while (!Logged("start: unknown input " + mark))
            {
                // 120 s of real time; the message ends with the last output lines to show where
                // play stopped.
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(120), "the start did not play up to " + mark + ":\n" + Tail());
                Thread.Sleep(20);
            }
        }

        /// <summary>The texts on screen now.</summary>
        public string Screen()
        {
            Step("screen");
            lock (output)
            {
                // From the last "screen: " line up to the answer to this Step's mark.
                int from = output.FindLastIndex(l => l.StartsWith("screen: "));
                return string.Join("\n", output.Skip(from).TakeWhile(l => !l.StartsWith("start: unknown input")));
            }
        }

        public string Tail()
        {
            // The last 60 lines; with fewer, Skip's non-positive count keeps them all.
            lock (output) return string.Join("\n", output.Skip(output.Count - 60));
        }

        public bool Logged(string text)
        {
            lock (output) return output.Exists(l => l.Contains(text));
        }

        public string[] Lines(string pattern)
        {
            lock (output) return output.Where(l => Regex.IsMatch(l, pattern)).ToArray();
        }

        public void Dispose()
        {
            // Quit first, so the game saves and exits itself; it is killed after 20 s. Kill(true)
            // also takes the process tree under the faketime wrapper.
            start.StandardInput.WriteLine("quit");
            if (!start.WaitForExit(20000))
                start.Kill(true);
            server.Kill(true);
            server.WaitForExit();
        }
    }

    /// <summary>Plays until the text is logged or on screen; fails after a minute of play.</summary>
    internal static void PlayUntil(StartAt game, string text)
    {
        // Checks every 5 seconds of game time; the limit is game time, not wall time.
        for (int seconds = 0; ; seconds += 5)
        {
            // The screen is read before the step, so a panel seen now is tapped away after the
            // step.
            string screen = game.Screen();
            if (game.Logged(text) || screen.Contains(text))
                return;
            Assert.True(seconds < 60, "not seen: " + text + ":\n" + game.Tail());
            game.Step("seconds 5");
            if (screen.Contains("Good Luck!") || screen.Contains("Found A Tool!"))	// a lottery's or the tools' panel may come first
                game.Step("tap 512 133");
        }
    }

    [Fact]
    public void J3_J4_TheResetForTheDaysPastTheClockCheckAndTheDailyOnlineCheck()
    {
        // Two days on at 10:00, past the 05:00 reset.
        DateTime later = DateTime.Today.AddDays(2).AddHours(10);
        using (var game = new StartAt(town.Folder, later))
        {
            // two days later, past 05:00: the reset for the days past; the coins earn their interest, twice with the Broker
            PlayUntil(game, "VT: Total Days Past Since Last Play");
            int days = int.Parse(game.Lines("FIVE OCLOCK RESET!!!  Days Past = ")[0].Split('=')[1]);
            Assert.InRange(days, 2, 3);
            int interest = int.Parse(Regex.Match(game.Lines("^Swrve: currency given \\d+ coins")[0], "\\d+").Value);
            // Interest on double the coins because of the Broker, at between 3.9% and 6.1% a week,
            // a seventh a day. For 1000 coins over 2 days: 1000*2*0.039/7*2 = 22.3, so 22, up to
            // 1000*2*0.061/7*2 = 34.9, so 34 + 1 = 35.
            Assert.InRange(interest, (int)(town.Coins * 2 * 0.039 / 7 * days), (int)(town.Coins * 2 * 0.061 / 7 * days) + 1);
            Assert.True(game.Logged("NPC Five o clock reset"));
            Assert.True(game.Logged("VT: INIT RANDOM PICKUPS"));
            Assert.True(game.Logged("Swrve: user update {population="));

            // the device clock 20 hours on: play stops until it is right again and a tap checks it (first the town fades in
            // and the panel that brings opens: one still on its way when the clock moves replaces the clock's panel later)
            PlayUntil(game, "VT: Sound init");
            // Lets the fade-in's panel open first, so it cannot replace the clock's panel later.
            game.Step("seconds 2");
            // Only the device moves 20 hours on; the server stays, and the mismatch stops play.
            game.SetClock(later.AddHours(20), later);
            game.Step("tap 512 384", "seconds 1");
            Assert.Contains("Please correct your device clock.", game.Screen());
            // Both clocks one minute on, agreeing again; only a tap makes the game check once
            // more.
            game.SetClock(later.AddMinutes(1));
            for (int taps = 0; !game.Logged("Time cheat set to false"); taps++)
            {
                Assert.True(taps < 6, "the clock is right again, and still no play:\n" + game.Tail());
                game.Step("tap 512 384", "seconds 1");
                // Real time for the child to read its clock file again between taps.
                Thread.Sleep(500);	// the device clock read again
            }
            Assert.DoesNotContain("Please correct your device clock.", game.Screen());

            // a night in the background, offline: the morning's reset waits until the device is online again
            game.Step("pause");
            game.SetClock(later.AddDays(1));
            // Offline before resume, so the check on resume finds no network.
            game.Step("offline", "resume", "seconds 3");
            Assert.Contains("You need to be online at least once a day", game.Screen());
            // 11 seconds offline and a tap do not dismiss the panel.
            game.Step("tap 512 384", "seconds 11");
            Assert.Contains("You need to be online at least once a day", game.Screen());
            game.Step("online", "tap 512 384");
            // Online again, the waiting reset counts only the one day.
            PlayUntil(game, "FIVE OCLOCK RESET!!!  Days Past = 1");
            Assert.DoesNotContain("You need to be online", game.Screen());
        }
    }

    /// <summary>The last time that date and hour came round, before now.</summary>
    static DateTime Last(int month, int day, int hour, int minute)
    {
        var time = new DateTime(DateTime.Today.Year, month, day, hour, minute, 0);
        // If this year's date is still ahead, last year's. Today 3 March: 31 October of last year.
        // On 31 October before 18:55: also last year.
        return time < DateTime.Now ? time : time.AddYears(-1);
    }

    [Fact]
    public void J38_HalloweenAfterSevenAndChristmasDay()
    {
        // the game goes back to the last Halloween before seven and the last Christmas Day: the town is no older there
        DateTime halloween = Last(10, 31, 18, 55);
        using (var evening = new StartAt(town.Folder, halloween))
        using (var christmas = new StartAt(town.Folder, Last(12, 25, 10, 0)))
        {
            // Sent without waiting, so Christmas Day plays its 30 seconds while the evening is
            // driven; Played collects it later.
            string played = christmas.Send("seconds 30");
            PlayUntil(evening, "Hey it's Halloween tonight!");
            evening.Step("tapon halloweenPumpkins", "tapon faceMask");
            // Before seven the decorations are not in the scene.
            Assert.True(evening.Logged("start: no object named halloweenPumpkins"));
            Assert.True(evening.Logged("start: no object named faceMask"));
            // 19:05: after seven.
            evening.SetClock(halloween.AddMinutes(10));
            for (int taps = 0; evening.Screen().Contains("Hey it's Halloween tonight!"); taps++)	// its panel closed
            {
                Assert.True(taps < 5, "the Halloween panel stays open");
                evening.Step("tap 512 133", "seconds 2");
            }
            evening.Step("seconds 2", "tapon halloweenPumpkins", "tapon faceMask");
            // Still one such line each, so after seven both objects are found.
            Assert.Single(evening.Lines("no object named halloweenPumpkins"));
            Assert.Single(evening.Lines("no object named faceMask"));

            christmas.Played(played);
            PlayUntil(christmas, "It's Christmas Day!");
            christmas.Step("tapon christmasLights");
            Assert.False(christmas.Logged("start: no object named christmasLights"));
            Assert.NotEmpty(christmas.Lines("VT: INIT RANDOM CHRISTMAS PICKUP$"));
        }
    }

    [Fact]
    public void J32_TheGuidedStepsTheToolTutorialsTheReviewListAndHelp()
    {
        // the tour advanced as the new mayor walked and ran, and its end started the tutorials: the tools lie about
        Assert.Contains("Set current action = 3", town.Log);
        Assert.Contains("Init Tutorial", town.Log);
        Assert.Contains(town.Log, l => l.StartsWith("VT: Dropped object at"));
        PlayerBehaviourScript pbs = StartAgain();
        Assert.False(pbs.mrsMottershead.tutorialOn);
        Assert.Equal(1, pbs.tutorialControl.tutorialPhase);

        // the bug net picked up: its tutorial pays 500 coins and opens the next panel
        int coins = pbs.hudcontrol.coins;
        pbs.hudcontrol.addObjectToInventory(HUDControl.UIObjectID.TOOL, 0);
        for (int frames = 0; pbs.hudcontrol.coins == coins; frames++)
        {
            Assert.True(frames < 60 * 20, "the bug net's tutorial did not pay");
            if (pbs.menuControl.isMenuOpen())
                TownTests.CloseTutorial(pbs);	// the lottery's reminder may come first (the net's tutorial waits behind it)
            else
                EngineLoop.Step();
        }
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.TUTORIAL_MENU, 60 * 20);
        Assert.Equal(coins + 500, pbs.hudcontrol.coins);
        Assert.True(pbs.tutorialControl.getTutorialPointCompleted(TutorialControl.BUG_NET_TUTORIAL));
        TownTests.CloseTutorial(pbs);

        // the review list, from its HUD button once there is something to do
        pbs.menuControl.createReviewList();
        // The review button is taken as shown once its inset x is past -1, that is on screen.
        TownTests.RunUntil(() => pbs.hudcontrol.reviewButton.pixelInset.x > -1f, 60 * 5);
        Open(pbs, pbs.hudcontrol.reviewButton, MenuControl.Menus.REVIEW_MENU);
        Assert.Contains("Find remaining tools.", Labels());
        Program.Step("tap 853 629");

        // the help pages, from the pause menu
        Program.Step("seconds 1");
        Open(pbs, pbs.hudcontrol.menuButton, MenuControl.Menus.PAUSE_MENU);
        Open(pbs, pbs.menuControl.pauseMenuHelpButton, MenuControl.Menus.HELP_MENU);
        Assert.Contains("Virtual Town runs in real time", Labels());
    }

    [Fact]
    public void J34_TheScreenshotIsSharedOnTwitterAndPostedOnFacebook()
    {
        Environment.SetEnvironmentVariable("VT_FB_USER_ID", "1001");
        PlayerBehaviourScript pbs = StartAgain();
        Open(pbs, pbs.hudcontrol.cameraButton, MenuControl.Menus.SCREENSHOT_MENU);
        Assert.True(pbs.captureScreenShot.screenShotReady);

        Tap(pbs.menuControl.twitterButton);
        Assert.True(world.Logged("Twitter: share"));
        Assert.Equal(2, pbs.twitter.getTwitterResult());
        Program.Step("seconds 1");

        Tap(pbs.menuControl.facebookButton);
        TownTests.RunUntil(() => pbs.fb.getFBResult() == 2, 60 * 10);
        Program.Step("seconds 1");
        Assert.True(world.Logged("Facebook post: photo to me/photos"));
        Assert.Contains(SwrveComponent.Instance.SDK.Events, e => e.Name == "VT.SOCIAL.SHARE_FACEBOOK");
        Assert.Equal(pbs.dialogControl.dt.screenShotPosted, pbs.menuControl.postingToFacebook.text);
    }

    [Fact]
    public void J35_FacebookLinksTheAccountOncePaidAndSupportOpensMailAndPage()
    {
        Environment.SetEnvironmentVariable("VT_FB_USER_ID", "1002");
        Environment.SetEnvironmentVariable("VT_FB_TOKEN", "token-1002");
        PlayerBehaviourScript pbs = StartAgain();
        Open(pbs, pbs.hudcontrol.menuButton, MenuControl.Menus.PAUSE_MENU);
        Open(pbs, pbs.menuControl.pauseMenuSocialButton, MenuControl.Menus.SUPPORT_MENU);
        Assert.Contains(pbs.socialAPIControl.getServerUUID(), Labels());

        // offline, the log-in line refuses; online, it signs in and links the account: 500 coins, once
        Program.Step("offline");
        Program.Step("tap 512 242");
        Assert.StartsWith("You have no internet", pbs.hudcontrol.actiontext.text);
        Program.Step("online");
        Program.Step("tap 512 560");
        Program.Step("tap 512 406");
        Assert.True(world.Logged("OpenURL: mailto:support@helpdesk.example?subject=Virtual%20Town&body="));
        Assert.True(world.Logged("OpenURL: https://www.facebook.com/examplepage"));
        int coins = pbs.hudcontrol.coins;
        Program.Step("tap 512 242");
        TownTests.RunUntil(() => pbs.socialAPIControl.gameLinkedToFB, 60 * 10);
        Assert.Equal("1002", PreviewLabs.PlayerPrefs.GetString("FBUserID"));
        Assert.Equal("token-1002", PreviewLabs.PlayerPrefs.GetString("FBToken"));
        Assert.Equal(coins + 500, pbs.hudcontrol.coins);
        Assert.Contains(SwrveComponent.Instance.SDK.Events, e => e.Name == "VT.SOCIAL.LOGIN_FACEBOOK");

        // linked, the game saves to the server; the client takes one operation at a time, so the next link waits for it
        TownTests.RunUntil(() => !SocialApiManager.Instance.IsOperationInProgress, 60 * 10);
        pbs.fb.linkFBTest();
        TownTests.RunUntil(() => pbs.socialAPIControl.gameLinkedToFB, 60 * 10);
        // A second link pays no more coins.
        Assert.Equal(coins + 500, pbs.hudcontrol.coins);
    }

    [Fact]
    public void J36_SettingsHoldTheVolumesAndPauseSavesAndRechecksTheTime()
    {
        PlayerBehaviourScript pbs = StartAgain();
        Open(pbs, pbs.hudcontrol.menuButton, MenuControl.Menus.PAUSE_MENU);
        Open(pbs, pbs.menuControl.pauseMenuSettingsButton, MenuControl.Menus.SETTINGS_MENU);
        string music = At(pbs.menuControl.settingsBarsKnobs[0]), sound = At(pbs.menuControl.settingsBarsKnobs[1]);
        // Each knob is dragged along its own row in 20 steps: music to x 700, sound to x 400,
        // giving the ranges below.
        Program.Step("drag " + music + " 700 " + music.Split(' ')[1] + " 20");
        Program.Step("drag " + sound + " 400 " + sound.Split(' ')[1] + " 20");
        float musicVolume = pbs.sfx.maxMusicVolume, soundVolume = pbs.sfx.maxSoundVolume;
        Assert.InRange(musicVolume, 0.8f, 0.95f);
        Assert.InRange(soundVolume, 0.2f, 0.35f);
        Program.Step("tap 853 629");

        // the app to the background and back: saved on the device, the server's time fetched again
        File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
        Program.Step("pause");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
        Program.Step("resume");
        // Resume starts the time check; it ends once the server's time arrives.
        Assert.True(pbs.checkForTimeCheat);
        TownTests.RunUntil(() => !pbs.checkForTimeCheat, 60 * 10);
        Assert.True(world.Logged("server time received"));

        // a second start hears the town at the volumes set
        Program.Step("quit");
        // The next start reads the saved prefs, so the volumes must match to 0.01.
        EngineLoop.Reset();
        pbs = TownTests.StartLoaded();
        Assert.Equal(musicVolume, pbs.sfx.maxMusicVolume, 0.01f);
        Assert.Equal(soundVolume, pbs.sfx.maxSoundVolume, 0.01f);
    }

    [Fact]
    public void J37_AnalyticsNotificationsAndTheReviewPrompt()
    {
        // the new mayor's play reached the analytics stand-in: the sessions, the reset's user attributes
        Assert.Contains("Swrve: event VT.SESSION.FIRST_SESSION {=}", town.Log);
        Assert.Contains(town.Log, l => l.StartsWith("Swrve: user update {population=3"));
        PlayerBehaviourScript pbs = StartAgain();
        Assert.Contains(SwrveComponent.Instance.SDK.Events, e => e.Name == "VT.SESSION.2_SESSION");

        // the thirtieth minute played: the review prompt
        TownTests.RunUntil(() => world.Logged("EtceteraAndroid: ask for review \"Rate Virtual Town!\""), 60 * 61);
        Assert.Equal(30, PreviewLabs.PlayerPrefs.GetInt("MinutesPlayed"));

        // a notification for the house being built, cancelled when it is complete
        pbs.setupLocalNotification(600, "Your new house is complete!");
        // NOTID has already moved past the notification just set, so the one set is the value less
        // one.
        int id = PreviewLabs.PlayerPrefs.GetInt("NOTID") - 1;
        Assert.Equal("Your new house is complete!", Prime31.EtceteraAndroid.ScheduledNotifications[id].subtitle);
        pbs.cancelLastNotification();
        Assert.False(Prime31.EtceteraAndroid.ScheduledNotifications.ContainsKey(id));
    }
}
