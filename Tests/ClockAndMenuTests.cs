using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The clock, the menus and the services (issue 14): the 5 o'clock reset, the time and online checks, holidays,
/// tutorials and help, screenshot and share, Facebook and support, settings and pause, analytics and notifications.
/// Every test starts from the town a new mayor left (the class fixture); a test that needs another date runs the start
/// and its server as child processes under faketime.
/// </summary>
public class ClockAndMenuTests : IClassFixture<ClockAndMenuTests.NewMayorsTown>, IDisposable
{
    /// <summary>A new mayor who played Mrs. Mottershead's tour and bought the Broker and coins (the store paid by the
    /// test), the town saved on the device when the game quit; the log lines of that play.</summary>
    public class NewMayorsTown
    {
        public readonly string Folder;
        public readonly List<string> Log;

        public NewMayorsTown()
        {
            using (var world = new TestWorld())
            {
                PlayerBehaviourScript pbs = TownTests.StartPlaying();
                Store.StoreStandIn.PayNextPurchase();
                pbs.iapControl.purchaseIAP(7);
                Store.StoreStandIn.PayNextPurchase();
                pbs.iapControl.purchaseIAP(0);
                Program.Step("quit");
                Folder = Environment.GetEnvironmentVariable("VT_SAVE_DIR");
                Log = new List<string>(world.Log);
            }
        }
    }

    readonly NewMayorsTown town;
    readonly TestWorld world = new TestWorld();

    public ClockAndMenuTests(NewMayorsTown town)
    {
        this.town = town;
    }

    public void Dispose() { world.Dispose(); }

    /// <summary>The new mayor's town started again on this device (a new process: online, nobody signed in to Facebook).</summary>
    PlayerBehaviourScript StartAgain()
    {
        foreach (string file in Directory.GetFiles(town.Folder))
            File.Copy(file, Path.Combine(Application.persistentDataPath, Path.GetFileName(file)), true);
        typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
        Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        PlayerBehaviourScript pbs = TownTests.StartLoaded();
        TownTests.RunUntil(() => pbs.hudcontrol.fading == 0 && !pbs.menuControl.isMenuOpen(), 60 * 20);
        return pbs;
    }

    /// <summary>The screen point at the middle of a HUD or menu button: "X Y".</summary>
    static string At(GUITexture button)
    {
        Rect r = button.pixelInset;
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
        Program.Step("seconds 1");
    }

    static string Labels()
    {
        return string.Join(" | ", GUI.labelsThisFrame);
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
        TownTests.RunUntil(() => pbs.menuControl.getOpenMenu() == MenuControl.Menus.TUTORIAL_MENU, 60 * 20);
        Assert.Equal(coins + 500, pbs.hudcontrol.coins);
        Assert.True(pbs.tutorialControl.getTutorialPointCompleted(TutorialControl.BUG_NET_TUTORIAL));
        TownTests.CloseTutorial(pbs);

        // the review list, from its HUD button once there is something to do
        pbs.menuControl.createReviewList();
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

        pbs.fb.linkFBTest();
        TownTests.RunUntil(() => pbs.socialAPIControl.gameLinkedToFB, 60 * 10);
        Assert.Equal(coins + 500, pbs.hudcontrol.coins);
    }

    [Fact]
    public void J36_SettingsHoldTheVolumesAndPauseSavesAndRechecksTheTime()
    {
        PlayerBehaviourScript pbs = StartAgain();
        Open(pbs, pbs.hudcontrol.menuButton, MenuControl.Menus.PAUSE_MENU);
        Open(pbs, pbs.menuControl.pauseMenuSettingsButton, MenuControl.Menus.SETTINGS_MENU);
        string music = At(pbs.menuControl.settingsBarsKnobs[0]), sound = At(pbs.menuControl.settingsBarsKnobs[1]);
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
        Assert.True(pbs.checkForTimeCheat);
        TownTests.RunUntil(() => !pbs.checkForTimeCheat, 60 * 10);
        Assert.True(world.Logged("server time received"));

        // a second start hears the town at the volumes set
        Program.Step("quit");
        EngineLoop.Reset();
        pbs = TownTests.StartLoaded();
        Assert.Equal(musicVolume, pbs.sfx.maxMusicVolume, 0.01f);
        Assert.Equal(soundVolume, pbs.sfx.maxSoundVolume, 0.01f);
    }

    [Fact]
    public void J37_AnalyticsNotificationsAndTheReviewPrompt()
    {
        // the new mayor's play reached the analytics stand-in: the sessions, the reset's user attributes, the purchases
        Assert.Contains("Swrve: event VT.SESSION.FIRST_SESSION {=}", town.Log);
        Assert.Contains(town.Log, l => l.StartsWith("Swrve: user update {population=3"));
        PlayerBehaviourScript pbs = StartAgain();
        Assert.Contains(SwrveComponent.Instance.SDK.Events, e => e.Name == "VT.SESSION.2_SESSION");

        // a notification for the house being built, cancelled when it is complete
        pbs.setupLocalNotification(600, "Your new house is complete!");
        int id = PreviewLabs.PlayerPrefs.GetInt("NOTID") - 1;
        Assert.Equal("Your new house is complete!", Prime31.EtceteraAndroid.ScheduledNotifications[id].subtitle);
        pbs.cancelLastNotification();
        Assert.False(Prime31.EtceteraAndroid.ScheduledNotifications.ContainsKey(id));

        // thirty minutes played: the review prompt
        PreviewLabs.PlayerPrefs.SetInt("MinutesPlayed", 29);
        TownTests.RunUntil(() => world.Logged("EtceteraAndroid: ask for review \"Rate Virtual Town!\""), 60 * 61);
        Assert.Equal(30, PreviewLabs.PlayerPrefs.GetInt("MinutesPlayed"));
    }
}
