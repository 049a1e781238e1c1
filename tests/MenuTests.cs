/*
 * Drives the main menu and the way into and out of the game scenes, checking dialogs, scene names,
 * PlayerPrefs and log lines. Launch seeds the launch counter before Game.Start, so the count-based
 * prompts can be placed exactly. RemoteConfig writes a JSON file and points the environment at it
 * before a launch. Do here runs no extra frame, so scene changes and animations get their time
 * from explicit wait commands. One test runs the player as a separate process to check how it
 * exits.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu: launch, leaving, entering the modes, the interstitial, the subscribe
/// and rate prompts and the game scenes' help.</summary>
public class MenuTests : DeviceTest
{
    const string Picker = "Canvas/ModePicker/Content/";
    const string Alert = "Canvas/AlertDialog/background/";
    const string Interstitial = "MobileAds: showing interstitial";

    static void Do(params string[] commands)
    {
        foreach (string c in commands) Assert.DoesNotContain("error:", Commands.Run(c));
    }

    /// <summary>
    /// Returns false for a missing object as well as for one that is inactive itself or under an
    /// inactive parent.
    /// </summary>
    static bool Shown(string path)
    {
        GameObject go = Host.FindPath(path);
        return go != null && go.activeInHierarchy;
    }

    static string Text(string path) { return Commands.Find(path).GetComponent<Text>().text; }

    static string Scene() { return SceneManager.GetActiveScene().name; }

    /// <summary>The app started after the given number of earlier launches; the remote config
    /// fetch is given a moment.</summary>
    static void Launch(int launchesBefore)
    {
        // The stored count is the one before this launch, and starting increments it, e.g. 4
        // becomes 5.
        PlayerPrefs.SetInt("LaunchTimes", launchesBefore);
        Game.Start();
        Do("wait 0.2");
    }

    void RemoteConfig(string json)
    {
        string file = Path.Combine(DataPath, "remote-config.json");
        File.WriteAllText(file, json);
        Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG", file);
    }

    int Count(string line) { return Log.Count(l => l.StartsWith(line)); }

    [Fact]
    public void LaunchCountsResetsTheSoundFetchesTheConfigAndRestoresThePicker()
    {
        // Launch 5 shows the subscribe panel. It also switches off the three effects and sets the
        // volumes to 127, 120 and 115, overwriting the values stored above.
        RemoteConfig("{\"ad_delta\": 3}");
        PlayerPrefabs_Utils.SetEchoOPEN(true);
        PlayerPrefabs_Utils.SetReverbOPEN(true);
        PlayerPrefabs_Utils.SetDistortionOPEN(true);
        PlayerPrefs.SetInt("volume_drum", 40);
        PlayerPrefs.SetInt("volume_top_key", 40);
        PlayerPrefs.SetInt("volume_bottom_key", 40);
        PlayerPrefs.SetInt("defaultMenuItem", 3);
        Launch(4);

        Assert.Equal(5, PlayerPrefs.GetInt("LaunchTimes"));
        Assert.True(Shown("Canvas/SubscribePanel"));
        Assert.Null(Host.FindPath("Canvas/CommentDialog(Clone)"));
        Assert.False(PlayerPrefabs_Utils.GetEchoOPEN() || PlayerPrefabs_Utils.GetReverbOPEN() || PlayerPrefabs_Utils.GetDistortionOPEN());
        Assert.Equal(new[] { 127, 120, 115 }, new[] { "volume_drum", "volume_top_key", "volume_bottom_key" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Contains("Permission android.permission.READ_EXTERNAL_STORAGE granted", Log);
        Assert.Contains("ad_delta: 3", Log);
        Assert.Contains("showSongs: True", Log);
        Assert.Single(Host.Roots(), g => g.name == "AdmobController");
        Assert.Equal("ar_android", Commands.Find(Picker + "AR").GetComponent<Image>().sprite.name);

        // The tips dot follows the mode in view. The saved item 3 shows dot3, and scrolling to
        // Stage shows dot2 and saves 2.
        Assert.Equal("dot3", Commands.Find("Canvas/TipsDot").GetComponent<Image>().sprite.name);
        Do("scrollto " + Picker + "Stage");
        Assert.Equal("dot2", Commands.Find("Canvas/TipsDot").GetComponent<Image>().sprite.name);
        Assert.Equal(2, PlayerPrefs.GetInt("defaultMenuItem"));
        AssertNoErrors();
    }

    [Fact]
    public void RatePromptComesEveryEleventhLaunchAndTheSubscribePanelEveryFifthForNonVipOnly()
    {
        try
        {
            // With 54 before, this is launch 55, a multiple of both 5 and 11. The paid user gets
            // the rate prompt but no subscribe panel, while launch 56 below is neither and shows
            // nothing.
            SetPaid(true);
            Launch(54);
            Assert.True(Shown("Canvas/CommentDialog(Clone)"));
            Assert.Null(Host.FindPath("Canvas/SubscribePanel"));
        }
        finally
        {
            SetPaid(false);
        }
        Launch(55);
        Assert.Null(Host.FindPath("Canvas/CommentDialog(Clone)"));
        Assert.Null(Host.FindPath("Canvas/SubscribePanel"));
        Assert.Equal(56, PlayerPrefs.GetInt("LaunchTimes"));
    }

    [Fact]
    public void EscapeOnTheMenuClosesTheSubscribePanelThenTheAlertThenAsksToExit()
    {
        PlayerPrefs.SetInt("defaultMenuItem", 3);
        Launch(4);
        // Escape first clears Show on the subscribe panel. The panel is destroyed once 0.5 s more
        // has passed.
        Do("key escape", "wait 0.1");
        Assert.False(Commands.Find("Canvas/SubscribePanel").GetComponent<Animator>().GetBool("Show"));
        Assert.Null(Host.FindPath("Canvas/AlertDialog"));
        Do("wait 0.5");
        Assert.Null(Host.FindPath("Canvas/SubscribePanel"));

        // With nothing open, escape asks to exit with a single Exit button and no plain Confirm.
        // Escape again closes the alert, and Cancel does too.
        Do("key escape", "wait 0.1");
        Assert.Equal("Exit X Drum now?", Text(Alert + "Message"));
        Assert.Equal("Exit", Text(Alert + "Confirm2Btn/Text"));
        Assert.False(Shown(Alert + "ConfirmBtn"));
        Do("key escape", "wait 0.1");
        Assert.Null(Host.FindPath("Canvas/AlertDialog"));
        Do("key escape", "wait 0.1", "click " + Alert + "CancelBtn", "wait 0.1");
        Assert.Null(Host.FindPath("Canvas/AlertDialog"));
        Assert.False(Host.QuitRequested);

        // Confirming requests quit and removes the ad controller, and the default menu item is
        // reset to 1.
        Do("key escape", "wait 0.1", "click " + Alert + "Confirm2Btn", "wait 0.1");
        Assert.True(Host.QuitRequested);
        Assert.Contains("Application.Quit", Log);
        Assert.Null(Host.FindPath("AdmobController"));
        Assert.Equal(1, PlayerPrefs.GetInt("defaultMenuItem"));
    }

    [Fact]
    public void ExitKillsTheProcessOnceArWasStarted()
    {
        // Starts the player as its own process and feeds commands on standard input. After AR was
        // tried, confirming exit ends it with code 137 and without the Application.Quit log line.
        Environment.SetEnvironmentVariable("DEVICE_AR", "unsupported");
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe") + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        using (Process player = Process.Start(start))
        {
            player.StandardInput.Write("wait 0.2\nclick " + Picker + "AR\nwait 0.2\nshow Canvas/AlertDialog\nkey escape\nwait 0.1\nkey escape\nwait 0.1\nclick "
                + Alert + "Confirm2Btn\nwait 3\n");
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd();
            // Fails if the process has not exited within 20 seconds.
            Assert.True(player.WaitForExit(20000));
            Assert.Contains("Sorry! Your device does not support AR.", output);
            Assert.Contains("> click " + Alert + "Confirm2Btn", output);
            Assert.DoesNotContain("Application.Quit", output);
            Assert.Equal(137, player.ExitCode);
        }
    }

    [Fact]
    public void EscapeInAGameSceneClosesTheLoopsOrTunesPanelElseReturnsToTheMenu()
    {
        Game.Start("Garage3D");
        // Escape in a game scene first closes an open panel, with 0.6 s allowed for it to hide.
        // Only when no panel is open does escape return to the menu.
        Do("click Canvas/Panel_Menu/GameUI/Button_Loops", "wait 0.1");
        Assert.True(Shown("Canvas/LoopsPanel"));
        Do("key escape", "wait 0.6");
        Assert.False(Shown("Canvas/LoopsPanel"));
        Do("click Canvas/Panel_Menu/GameUI/Button_Tune", "wait 0.1");
        Assert.True(Shown("Canvas/TunesPanel"));
        Do("key escape", "wait 0.6");
        Assert.False(Shown("Canvas/TunesPanel"));
        Assert.Equal("Garage3D", Scene());
        Do("key escape", "wait 0.1");
        Assert.Equal("MainMenu", Scene());
        AssertNoErrors();
    }

    [Fact]
    public void EachModeShowsTheLoadingPromptLogsItsEventResetsTheAdTimerAndComesBack()
    {
        Launch(0);
        GameObject ad = Host.FindPath("AdmobController");
        // Each entry holds the picker item, the scene it loads and the group id logged for
        // analytics. Stage and Score load scenes with different names.
        foreach (var mode in new[] { new[] { "Garage3D", "Garage3D", "Garage3D" }, new[] { "BeatPad", "BeatPad", "BeatPad" },
            new[] { "Stage", "StageScene", "Stage" }, new[] { "Score", "ScoreScene", "Score" } })
        {
            ClearLog();
            Do("click " + Picker + mode[0]);
            Assert.True(Shown("Canvas/LoadingPrompt"));
            Assert.Contains("Analytics: view_item group_id=" + mode[2], Log);
            Do("wait 0.1");
            Assert.Equal(mode[1], Scene());
            // The ad controller survives the scene changes: the same object comes back and exactly
            // one exists.
            Assert.Same(ad, Host.FindPath("AdmobController"));
            Do("click Canvas/Panel_Menu/GameUI/Button_Return", "wait 0.1");
            Assert.Equal("MainMenu", Scene());
            Assert.False(Shown("Canvas/LoadingPrompt"));
            Assert.Single(Host.Roots(), g => g.name == "AdmobController");
            Assert.Same(ad, Host.FindPath("AdmobController"));
            // The timer restarted on entering the mode, so the ad is not due yet.
            string delta = Log.Single(l => l.StartsWith("delta time is: ")).Substring(15);
            // Fifteen is the length of "delta time is: ". Parsing with the invariant culture keeps
            // a decimal point working under any locale.
            Assert.InRange(float.Parse(delta, CultureInfo.InvariantCulture), 0f, 1f);
        }
        // No interstitial was shown across the four round trips.
        Assert.Equal(0, Count(Interstitial));
    }

    [Fact]
    public void ArModeFollowsTheDevicesAvailability()
    {
        // AR availability is read from DEVICE_AR. The subsystem is reset before each new case, so
        // each launch checks it again.
        Environment.SetEnvironmentVariable("DEVICE_AR", "unsupported");
        Launch(0);
        Do("click " + Picker + "AR");
        Assert.True(Shown("Canvas/LoadingPrompt"));
        Do("wait 0.1");
        Assert.Equal("Sorry! Your device does not support AR.", Text(Alert + "Message"));
        Assert.False(Shown("Canvas/LoadingPrompt"));
        Do("click " + Alert + "ConfirmBtn", "wait 0.1", "click " + Picker + "AR", "wait 0.1");
        Assert.Equal("Sorry! Your device does not support AR.", Text(Alert + "Message"));

        UnityEngine.XR.ARFoundation.ARSubsystemManager.Reset();
        // With needs-install, the first try asks for an update. Confirming starts the install, and
        // the next try reports it installing while staying on the menu.
        Environment.SetEnvironmentVariable("DEVICE_AR", "needs-install");
        Launch(0);
        Do("click " + Picker + "AR", "wait 0.1");
        Assert.Equal("Please update AR libaray...", Text(Alert + "Message"));
        Do("click " + Alert + "ConfirmBtn", "wait 0.1", "click " + Picker + "AR", "wait 0.1");
        Assert.Equal("AR libaray is installing...", Text(Alert + "Message"));
        Assert.Equal("MainMenu", Scene());

        UnityEngine.XR.ARFoundation.ARSubsystemManager.Reset();
        Environment.SetEnvironmentVariable("DEVICE_AR", "installing");
        Launch(0);
        Do("click " + Picker + "AR", "wait 0.1");
        Assert.Equal("AR libaray is installing...", Text(Alert + "Message"));
        Assert.False(Shown("Canvas/LoadingPrompt"));

        UnityEngine.XR.ARFoundation.ARSubsystemManager.Reset();
        // With ready, the AR scene opens and logs its analytics event.
        Environment.SetEnvironmentVariable("DEVICE_AR", "ready");
        Launch(0);
        Do("click " + Picker + "AR", "wait 0.2");
        Assert.Equal("ARMode", Scene());
        Assert.Contains("Analytics: view_item group_id=ARMode", Log);
        AssertNoErrors();
    }

    [Fact]
    public void InterstitialShowsOnTheMenuOnceItsDelayHasPassedForNonVipOnly()
    {
        // With ad_delta 1, a 0.1 s visit shows no interstitial on return, but a 1.1 s visit shows
        // one. For a paid user the same long visit adds none.
        RemoteConfig("{\"ad_delta\": 1}");
        Launch(0);
        Do("click " + Picker + "BeatPad", "wait 0.1", "click Canvas/Panel_Menu/GameUI/Button_Return", "wait 0.1");
        Assert.Equal(0, Count(Interstitial));
        Do("click " + Picker + "BeatPad", "wait 1.1", "click Canvas/Panel_Menu/GameUI/Button_Return", "wait 0.1");
        Assert.Equal("MainMenu", Scene());
        Assert.Equal(1, Count(Interstitial));
        try
        {
            SetPaid(true);
            Do("click " + Picker + "BeatPad", "wait 1.1", "click Canvas/Panel_Menu/GameUI/Button_Return", "wait 0.1");
            Assert.Equal(1, Count(Interstitial));
        }
        finally
        {
            SetPaid(false);
        }
    }

    [Fact]
    public void EveryModeLoadsFromTheMenuAndRunsWithoutErrors()
    {
        Launch(0);
        foreach (var mode in new[] { new[] { "Garage3D", "Garage3D" }, new[] { "BeatPad", "BeatPad" },
            new[] { "Stage", "StageScene" }, new[] { "Score", "ScoreScene" }, new[] { "AR", "ARMode" } })
        {
            // Each scene gets a second to run before its game UI is checked and escape takes it
            // back.
            Do("click " + Picker + mode[0], "wait 1");
            Assert.Equal(mode[1], Scene());
            Assert.True(Shown("Canvas/Panel_Menu/GameUI"));
            Do("key escape", "wait 0.1");
            Assert.Equal("MainMenu", Scene());
        }
        AssertNoErrors();
    }

    [Fact]
    public void SubscribePanelShowsTheMonthlyPriceOpensItsLinksAndCloses()
    {
        // Launch 5 brings up the subscribe panel.
        Launch(4);
        const string panel = "Canvas/SubscribePanel";
        Assert.Equal("$4.99 PER MONTH", Text(panel + "/Price"));
        Assert.False(Shown(panel + "/Try7DaysText") || Shown(panel + "/RestoreBtn") || Shown(panel + "/PolicyText"));
        Assert.True(Commands.Find(panel).GetComponent<Animator>().GetBool("Show"));
        // OpenTermsLink with arguments 0 and 1 opens the two pages, each logged as an OpenURL
        // line.
        Do("event " + panel + " OpenTermsLink id text 0", "event " + panel + " OpenTermsLink id text 1");
        Assert.Contains("OpenURL: http://www.vendor.example/privacy_xdrum.html", Log);
        Assert.Contains("OpenURL: http://www.vendor.example/terms_xdrum.html", Log);

        // Closing clears Show first and keeps the panel while it animates out. Half a second later
        // it is destroyed.
        Do("click " + panel + "/CloseBtn", "wait 0.1");
        Assert.False(Commands.Find(panel).GetComponent<Animator>().GetBool("Show"));
        Assert.True(Shown(panel));
        Do("wait 0.5");
        Assert.Null(Host.FindPath(panel));
        AssertNoErrors();
    }

    [Fact]
    public void RatePromptRateSavesTheFlagAndOpensTheStoreNoThanksOnlyCloses()
    {
        const string prompt = "Canvas/CommentDialog(Clone)";
        // Launches 11, 22 and 33 are each a multiple of 11. "No, thanks" closes the prompt without
        // saving rated, Rate saves rated as 1 and opens the store page, and once rated, launch 33
        // shows no prompt.
        Launch(10);
        Assert.Equal("If you like X Drum, would you mind taking a moment to rate it?", Text(prompt + "/background/Message"));
        Assert.Equal("No, thanks", Text(prompt + "/background/CancelBtn/Text"));
        Do("click " + prompt + "/background/CancelBtn", "wait 0.1");
        Assert.Null(Host.FindPath(prompt));
        Assert.Equal(0, PlayerPrefs.GetInt("rated"));
        Assert.DoesNotContain(Log, l => l.StartsWith("OpenURL: "));

        Launch(21);
        Assert.Equal("Rate", Text(prompt + "/background/RateBtn/Text"));
        Do("click " + prompt + "/background/RateBtn", "wait 0.1");
        Assert.Null(Host.FindPath(prompt));
        Assert.Equal(1, PlayerPrefs.GetInt("rated"));
        Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=com.callavik.xdrum", Log);

        Launch(32);
        Assert.Null(Host.FindPath(prompt));
    }

    [Fact]
    public void HelpShowsOnTheFirstVisitOfAGameSceneAndTheButtonTogglesIt()
    {
        // Help0 to Help4 show on the first visit to Garage3D, and the help button hides them and
        // shows them again. After that, BeatPad shows no help.
        const string help = "Canvas/Panel_Menu/GameUI/HelpTexts/Help";
        Launch(0);
        Do("click " + Picker + "Garage3D", "wait 0.1");
        Assert.All(Enumerable.Range(0, 5), i => Assert.True(Shown(help + i)));
        Assert.Equal("Back to the menu", Text(help + "0"));
        Do("click Canvas/Panel_Menu/GameUI/Button_Help");
        Assert.All(Enumerable.Range(0, 5), i => Assert.False(Shown(help + i)));
        Do("click Canvas/Panel_Menu/GameUI/Button_Help");
        Assert.True(Shown(help + "4"));

        Do("click Canvas/Panel_Menu/GameUI/Button_Return", "wait 0.1", "click " + Picker + "BeatPad", "wait 0.1");
        Assert.Equal("BeatPad", Scene());
        Assert.False(Shown(help + "0"));
    }
}
