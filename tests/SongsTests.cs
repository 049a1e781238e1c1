/*
 * Runs the songs tab, the hottest pages, the favourites and the tunes panel against a local HTTP
 * server that serves a folder, with the game's http_proxy pointed at it, so a request for
 * host/path is answered from root/host/path as written by Serve. The published song list reaches
 * the game through a remote-config JSON file named by FIREBASE_REMOTE_CONFIG, with songs_list_en
 * holding the list as a JSON string, which is why Song writes escaped quotes. Enter waits for
 * "Remote data loaded" before entering the garage, and OpenSongs then opens the tab; WaitFor and
 * Frames give server replies and newly built items the frames they need. Dispose stops the server
 * before the base cleanup and deletes root last.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The songs tab (jobs 10-12, issues 5 and 6): the song list, the hottest pages, the
/// favourites, and what they and the tunes panel download from the server stand-in.</summary>
public class SongsTests : DeviceTest
{
    const string Page = "Canvas/LoopsPanel/SongsPage/";
    const string Tunes = "Canvas/TunesPanel/";

    // A drum note (snare, 38) and the track's end: what a served song sounds.
    static readonly byte[] Midi =
    {
        0x4D, 0x54, 0x68, 0x64, 0, 0, 0, 6, 0, 0, 0, 1, 0, 96,
        0x4D, 0x54, 0x72, 0x6B, 0, 0, 0, 12, 0, 0x99, 38, 100, 0x30, 0x89, 38, 0, 0, 0xFF, 0x2F, 0
    };

    readonly string root;
    readonly GameServer.Server server = new GameServer.Server();

    public SongsTests()
    {
        // A folder beside the test's data path, so served files stay apart from what the game
        // writes.
        root = DataPath + "-server";
        Directory.CreateDirectory(root);
        // Start is given port 0 and returns the port it listens on, which becomes the proxy
        // address.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Start(root, 0));
    }

    public override void Dispose()
    {
        // The server is stopped before its folder is deleted.
        server.Stop();
        base.Dispose();
        Directory.Delete(root, true);
    }

    void Serve(string hostPath, byte[] body)
    {
        string path = Path.Combine(root, hostPath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, body);
    }

    void Serve(string hostPath, string body) { Serve(hostPath, Encoding.UTF8.GetBytes(body)); }

    static string Song(string name, int local, int vip, int isNew = 0)
    {
        // Example: Song("A", 1, 0) gives {\"name\":\"A\",\"local\":1,\"vip\":0,\"isNew\":0}; the
        // escapes survive because the list sits inside a JSON string.
        return "{\\\"name\\\":\\\"" + name + "\\\",\\\"local\\\":" + local + ",\\\"vip\\\":" + vip + ",\\\"isNew\\\":" + isNew + "}";
    }

    /// <summary>The console publishes the songs (if given), the game starts at the menu, enters
    /// the garage and opens the songs tab of the loops panel.</summary>
    void OpenSongs(params string[] songs)
    {
        Enter(songs);
        OpenLoops();
        Do("click Canvas/LoopsPanel/Tabs/SongsTab");
        Frames();
    }

    void Enter(params string[] songs)
    {
        // With no songs, no config file is written and the game falls back to its built-in list.
        if (songs.Length > 0)
        {
            string config = Path.Combine(root, "remote-config.json");
            File.WriteAllText(config, "{\"songs_list_en\": \"[" + string.Join(",", songs) + "]\"}");
            Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG", config);
        }
        Game.Start();
        WaitFor(() => Log.Any(l => l.StartsWith("Remote data loaded")));
        Do("click Canvas/ModePicker/Content/Garage3D");
        // Waits until the garage's menu panel exists before giving it frames.
        WaitFor(() => Host.FindPath("Canvas/Panel_Menu") != null);
        Frames();
    }

    void OpenLoops()
    {
        Do("click Canvas/Panel_Menu/GameUI/Button_Loops");
        Frames();
    }

    /// <summary>Frames run until the condition holds (a reply from the server; at most 5 s),
    /// then one more, in which the items it brought start.</summary>
    static void WaitFor(Func<bool> condition)
    {
        // At most 100 steps of 0.05 s, i.e. 5 s of game time; the assert re-checks so a timeout
        // fails here.
        for (int i = 0; i < 100 && !condition(); i++) Host.Run(0.05f);
        Assert.True(condition());
        Host.Frame();
    }

    /// <summary>Two frames: a page shown builds its items, which start in the next.</summary>
    static void Frames()
    {
        Host.Frame();
        Host.Frame();
    }

    static void Do(string command)
    {
        Assert.Equal("", Commands.Run(command));
    }

    static string Content(string page) { return Page + page + "/Scroll View/Viewport/Content"; }

    static GameObject Item(string page, string name) { return Commands.Find(Content(page) + "/@" + name); }

    static void Tap(string page, string name, string part = null)
    {
        // The path is quoted because song names contain spaces.
        Do("click \"" + Content(page) + "/@" + name + (part == null ? "" : "/" + part) + "\"");
    }

    static string[] Listed(string page)
    {
        return Commands.Find(Content(page)).GetComponentsInChildren<Item>().Select(i => i.songName).ToArray();
    }

    /// <summary>The lock or video-ad mark an item shows, or null.</summary>
    static string Mark(GameObject item)
    {
        Image mark = item.transform.Find("VipLock").GetComponent<Image>();
        // Null when the mark is hidden, otherwise the sprite's name, such as vip_lock or video_ad.
        return mark.gameObject.activeSelf ? mark.sprite.name : null;
    }

    /// <summary>
    /// True once any playback has started since the last ClearLog.
    /// </summary>
    bool Played { get { return Log.Contains("Play Back Start"); } }

    static string UrlSafeBase64(string name)
    {
        // Hot pages send names in the URL-safe alphabet without '=' padding.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(name)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
    }

    static string HotPage(params string[] nameAuthorPath)
    {
        // Arguments come in name, author, path triples; a trailing incomplete triple is dropped by
        // the integer division.
        var songs = new string[nameAuthorPath.Length / 3];
        for (int i = 0; i < songs.Length; i++)
        {
            songs[i] = "{\"name\":\"" + UrlSafeBase64(nameAuthorPath[3 * i]) + "\",\"user_name\":\"" + nameAuthorPath[3 * i + 1]
                + "\",\"p_path\":\"" + nameAuthorPath[3 * i + 2] + "\"}";
        }
        // A code 200 envelope with the songs under data.data.
        return "{\"code\":200,\"data\":{\"data\":[" + string.Join(",", songs) + "]}}";
    }

    static string HotList(int type, int page)
    {
        // Pages of 15; type 1 feeds the Hot page and type 2 the HotMonth page in the tests below.
        return "hotlist.example/walkband/get_hot?type=" + type + "&language=en&pn=" + page + "&ps=15";
    }

    [Fact]
    public void SongsTabListsThePublishedSongsWithTagsLocksAndAdMarksAndPlaysABuiltInSong()
    {
        // Arguments after the name are local, vip and the new flag.
        OpenSongs(Song("Fresh Song", 1, 0, 1), Song("Gold Song", 1, 1), Song("Ad Song", 0, 2), Song("Faded - Alan Walker", 0, 0));

        Assert.Equal(new[] { "Fresh Song", "Gold Song", "Ad Song", "Faded - Alan Walker" }, Listed("FeaturePage"));
        Assert.True(Item("FeaturePage", "Fresh Song").transform.Find("NewTag").gameObject.activeSelf);
        Assert.False(Item("FeaturePage", "Gold Song").transform.Find("NewTag").gameObject.activeSelf);
        // Local songs with vip 0 or 2 show the ad mark and vip 1 shows the lock; a song that is
        // neither local nor vip shows no mark.
        Assert.Equal("video_ad", Mark(Item("FeaturePage", "Fresh Song")));
        Assert.Equal("vip_lock", Mark(Item("FeaturePage", "Gold Song")));
        Assert.Equal("video_ad", Mark(Item("FeaturePage", "Ad Song")));
        Assert.Null(Mark(Item("FeaturePage", "Faded - Alan Walker")));

        // A locked song opens the subscribe panel instead of playing.
        Tap("FeaturePage", "Gold Song");
        Assert.True(Commands.Find("Canvas/SubscribePanel").activeInHierarchy);
        Assert.False(Played);

        Tap("FeaturePage", "Faded - Alan Walker");
        Assert.True(Played);
        Do("wait 0.5");
        Assert.False(Commands.Find("Canvas/LoopsPanel").activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void WithoutAPublishedListAChineseDeviceShowsItsBuiltInSongs()
    {
        Environment.SetEnvironmentVariable("DEVICE_LANGUAGE", "ChineseSimplified");
        OpenSongs();
        string[] listed = Listed("FeaturePage");
        // 23 built-in songs are listed when no list is published.
        Assert.Equal(23, listed.Length);
        Assert.Equal("死了都要爱", listed[0]);
        Assert.Null(Mark(Item("FeaturePage", "死了都要爱")));
        Tap("FeaturePage", "死了都要爱");
        Assert.True(Played);
        AssertNoErrors();
    }

    [Fact]
    public void ASongNotOnTheDeviceDownloadsAndPlaysUnlessOfflineOrMissing()
    {
        Environment.SetEnvironmentVariable("DEVICE_SDK_INT", "25");
        Serve("media.example/midi/Remote Song.mid", Midi);
        Serve("media.example/midi/Ad Song.mid", Midi);
        OpenSongs(Song("Remote Song", 1, 0), Song("Missing Song", 1, 0), Song("Ad Song", 1, 2));
        string saved = Path.Combine(DataPath, "Songs", "Remote Song.mid");
        Assert.Null(Mark(Item("FeaturePage", "Remote Song")));

        Environment.SetEnvironmentVariable("DEVICE_NETWORK", "none");
        // With the network off, tapping shows the alert and nothing is fetched.
        Tap("FeaturePage", "Remote Song");
        Assert.Equal("Sorry! Network is unavailable!", Commands.Find("Canvas/AlertDialog/background/Message").GetComponent<Text>().text);
        Do("click Canvas/AlertDialog/background/ConfirmBtn");
        Environment.SetEnvironmentVariable("DEVICE_NETWORK", "wifi");

        Tap("FeaturePage", "Missing Song");
        WaitFor(() => Log.Any(l => l.StartsWith("DownloadSongs: Error")));
        // A 404 is logged and leaves no file behind.
        Assert.Contains("DownloadSongs: Error: HTTP/1.1 404 Not Found", Log);
        Assert.False(File.Exists(Path.Combine(DataPath, "Songs", "Missing Song.mid")));
        Assert.False(Played);

        Tap("FeaturePage", "Remote Song");
        WaitFor(() => Sounds.Any(l => l.StartsWith("SoundEngine: NoteOn channel 9 note 38")));
        // The downloaded song is saved under Songs by its name, byte for byte as served.
        Assert.Equal(Midi, File.ReadAllBytes(saved));
        Assert.Contains("SoundEngine: NoteOn channel 9 note 38 velocity 100 (bank 128 program 4)", Sounds);
        AssertNoErrors();

        OpenLoops();
        GameObject adSong = Item("FeaturePage", "Ad Song");
        Assert.Equal("video_ad", Mark(adSong));
        ClearLog();
        Tap("FeaturePage", "Ad Song");
        WaitFor(() => Sounds.Any(l => l.StartsWith("SoundEngine: NoteOn channel 9 note 38")));
        // The reward is logged before playback starts, and the ad mark is gone afterwards.
        Assert.True(Array.IndexOf(Log, "HandleRewardBasedVideoRewarded") < Array.IndexOf(Log, "Play Back Start"));
        Assert.True(File.Exists(Path.Combine(DataPath, "Songs", "Ad Song.mid")));
        Assert.Null(Mark(adSong));
        AssertNoErrors();
    }

    [Fact]
    public void HottestTabsListPagesFromTheServerAndPlayADownloadedSong()
    {
        Serve(HotList(1, 1), HotPage("Sky >> Sea?", "Ann", "mid/2020/sky.mid", "Go? Go!", "Bo", "mid/go.mid"));
        Serve(HotList(1, 2), HotPage("Rain? Soon", "Cy", "mid/rain.mid"));
        // The HotMonth list answers code 500, which must leave its page empty.
        Serve(HotList(2, 1), "{\"code\":500,\"data\":null}");
        Serve("songfiles.example/mid/2020/sky.mid", Midi);
        OpenSongs();

        Do("click " + Page + "Actionbar/Hot");
        WaitFor(() => Listed("HotPage").Length > 0);
        Assert.Equal(new[] { "Sky >> Sea?", "Go? Go!" }, Listed("HotPage"));
        Assert.Equal("Ann", Item("HotPage", "Sky >> Sea?").transform.Find("AuthorName").GetComponent<Text>().text);
        Assert.Equal("video_ad", Mark(Item("HotPage", "Go? Go!")));

        // Sliding the scrollbar to 0 loads page 2 and appends its song.
        Do("slide " + Page + "HotPage/Scrollbar 0");
        WaitFor(() => Listed("HotPage").Length > 2);
        Assert.Equal(new[] { "Sky >> Sea?", "Go? Go!", "Rain? Soon" }, Listed("HotPage"));
        Assert.Equal("Cy", Item("HotPage", "Rain? Soon").transform.Find("AuthorName").GetComponent<Text>().text);

        Tap("HotPage", "Sky >> Sea?");
        WaitFor(() => Sounds.Any(l => l.StartsWith("SoundEngine: NoteOn channel 9 note 38")));
        Assert.Contains("HandleRewardBasedVideoRewarded", Log);
        // The file is saved under the last part of its p_path.
        Assert.Equal(Midi, File.ReadAllBytes(Path.Combine(DataPath, "Songs", "sky.mid")));

        OpenLoops();
        Do("click " + Page + "Actionbar/HotMonth");
        WaitFor(() => Log.Contains("DownloadSongs: Error code: 500"));
        Assert.Contains("DownloadSongs: Error code: 500", Log);
        Assert.Empty(Listed("HotMonthPage"));
        AssertNoErrors();
    }

    [Fact]
    public void FavouritesListCollectedSongsFromBothTabsAndDropAnUncollectedOne()
    {
        Serve(HotList(1, 1), HotPage("Sky >> Sea?", "Ann", "mid/sky.mid"));
        OpenSongs(Song("Gold Song", 1, 1), Song("Faded - Alan Walker", 0, 0), Song("Clocks - Coldplay", 0, 0));
        // Tapping an item's Play part collects the song rather than playing it, even a locked one.
        Tap("FeaturePage", "Gold Song", "Play");
        Tap("FeaturePage", "Faded - Alan Walker", "Play");
        Assert.Equal("collected", Item("FeaturePage", "Faded - Alan Walker").transform.Find("Play").GetComponent<Image>().sprite.name);
        Assert.False(Played);
        Do("click " + Page + "Actionbar/Hot");
        WaitFor(() => Listed("HotPage").Length > 0);
        Tap("HotPage", "Sky >> Sea?", "Play");

        Do("click " + Page + "Actionbar/Collection");
        Frames();
        Assert.Equal(new[] { "Faded - Alan Walker", "Gold Song", "Sky >> Sea?" }, Listed("CollectionPage").OrderBy(n => n));
        Assert.Equal("vip_lock", Mark(Item("CollectionPage", "Gold Song")));
        Assert.Equal("video_ad", Mark(Item("CollectionPage", "Sky >> Sea?")));
        Assert.Null(Mark(Item("CollectionPage", "Faded - Alan Walker")));

        // Uncollecting from the favourites page removes the song there and resets its icon on the
        // feature page.
        Tap("CollectionPage", "Gold Song", "Play");
        Frames();
        Assert.Equal(new[] { "Faded - Alan Walker", "Sky >> Sea?" }, Listed("CollectionPage").OrderBy(n => n));
        Do("click " + Page + "Actionbar/Feature");
        Frames();
        Assert.Equal("collect", Item("FeaturePage", "Gold Song").transform.Find("Play").GetComponent<Image>().sprite.name);

        Do("click " + Page + "Actionbar/Collection");
        Frames();
        Tap("CollectionPage", "Faded - Alan Walker");
        Assert.True(Played);
        AssertNoErrors();
    }

    [Fact]
    public void AKeyboardSoundbankDownloadsWithProgressOnceAndOnlyForVip()
    {
        // 300000 zero bytes, large enough for the progress text to show a percentage.
        byte[] bank = new byte[300000];
        Serve("mediaen.soundcdn.example/xdrum/soundbank/instrument-0-48.sf2", bank);
        // Served as instrument-0-48 but expected on the device as instrument-1-48.
        string saved = Path.Combine(DataPath, "Soundbank", "instrument-1-48.sf2");
        Enter();
        Do("click Canvas/Panel_Menu/GameUI/Button_Tune");
        Do("click " + Tunes + "Toggles/TopKey");
        Frames();
        // Without a subscription the tune is locked and tapping it only opens the subscribe panel.
        Assert.True(Commands.Find(Tunes + "Picker/Content/Tune3/Lock").activeSelf);
        Do("click " + Tunes + "Picker/Content/Tune3");
        Assert.True(Commands.Find("Canvas/SubscribePanel").activeInHierarchy);
        Assert.False(File.Exists(saved));

        // Started but never accepting, so a download routed through it gets no reply.
        var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        try
        {
            SetPaid(true);
            // A download cut off by hiding the panel leaves no loading view and does not block the next.
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            silent.Start();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port);
            Do("click " + Tunes + "Picker/Content/Tune3");
            Assert.NotNull(Host.FindPath("Canvas/Loading(Clone)"));
            Do("key escape");
            Do("wait 0.6");
            // Two escapes close the loading view and then the tunes panel, cutting the download
            // off.
            Do("key escape");
            Do("wait 0.6");
            Assert.False(Commands.Find("Canvas/TunesPanel").activeSelf);
            Assert.Null(Host.FindPath("Canvas/Loading(Clone)"));
            // The real proxy is restored, so the next download reaches the server.
            Environment.SetEnvironmentVariable("http_proxy", proxy);
            Do("click Canvas/Panel_Menu/GameUI/Button_Tune");
            Do("click " + Tunes + "Toggles/TopKey");
            Frames();

            ClearLog();
            Do("click " + Tunes + "Picker/Content/Tune3");
            Text progress = Commands.Find("Canvas/Loading(Clone)/Text").GetComponent<Text>();
            Assert.Equal("Download...", progress.text);
            WaitFor(() => Sounds.Contains("SoundEngine: LoadMidiPlayer channel 0 bank 1 program 48"));
            Assert.Matches(@"^Download\.\.\.\d+%$", progress.text);
            Assert.Equal(bank, File.ReadAllBytes(saved));
            // The finished download leaves nothing in the Temporary folder.
            Assert.Empty(Directory.GetFiles(Path.Combine(DataPath, "Temporary")));
            // 39 is only the default for an unset key; 48 shows the choice was saved.
            Assert.Equal(48, PlayerPrefs.GetInt("TopKeyboardProgram", 39));
            Do("wait 0.5");
            Assert.False(Commands.Find("Canvas/TunesPanel").activeSelf);

            // The bank is removed from the server, so choosing it for the bottom keyboard must
            // reuse the saved file without a download.
            File.Delete(Path.Combine(root, "mediaen.soundcdn.example/xdrum/soundbank/instrument-0-48.sf2"));
            ClearLog();
            Do("click Canvas/Panel_Menu/GameUI/Button_Tune");
            Do("click " + Tunes + "Toggles/BottomKey");
            Frames();
            Do("click " + Tunes + "Picker/Content/Tune3");
            Assert.Contains("SoundEngine: LoadMidiPlayer channel 1 bank 1 program 48", Sounds);
            Assert.DoesNotContain(Log, l => l.StartsWith("DownloadSongs: url"));
        }
        finally
        {
            SetPaid(false);
            silent.Stop();
        }
        AssertNoErrors();
    }
}
