/*
 * Drives the game's scenes through text commands (click, down, up, slide, type, wait, pause) and
 * checks recording, loop, storage and score-mode playback by what they leave behind: UI state,
 * sprite names, saved MIDI files and the "SoundEngine: NoteOn" lines in the log. The constructor
 * points the device's streaming-assets path at a folder under the test's data path and hooks Stamp
 * into Unity's log, so every note-on is time-stamped on one stopwatch; Dispose undoes both before
 * the base cleanup. Tap reads that stopwatch just before a click, and Since turns later stamps
 * into offsets from it, so a recording and its playback can be compared note by note in time.
 * WriteMid builds the test songs, with ticks equal to milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NAudio.Midi;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Recording, the MIDI player (loops, recordings, storage) and score mode, through the
/// scenes; test songs are written into a streaming-assets folder of the test's own.</summary>
public class MidiTests : DeviceTest
{
    /// <summary>
    /// Object paths in the scenes; List is appended to a page path to reach its scroll view's item
    /// container, and in the tests an "@" and an item's name follow it.
    /// </summary>
    const string Ui = "Canvas/Panel_Menu/GameUI/", Rec = Ui + "Button_Record", Bpm = Ui + "Metronome/bpm";
    const string BpmPanel = "Canvas/Panel_Menu/BPMPanel", Save = "Canvas/Panel_Menu/SavePanel/SaveBG/";
    const string Loops = "Canvas/LoopsPanel/", List = "/Scroll View/Viewport/Content/", Menu = "Canvas/Panel_Menu/";
    /// <summary>
    /// The test's own streaming-assets folder; WriteScoreSong and the loop tests write their songs
    /// under it.
    /// </summary>
    readonly string assets;
    /// <summary>
    /// Started with the test object and never reset, so every stamp in timed and every value Tap
    /// returns share one time base.
    /// </summary>
    readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Note-on lines from the log paired with the stopwatch milliseconds at which they arrived;
    /// every access, in Stamp and in Since, takes a lock on this list.
    /// </summary>
    readonly List<KeyValuePair<long, string>> timed = new List<KeyValuePair<long, string>>();

    public MidiTests()
    {
        assets = Path.Combine(DataPath, "StreamingAssets");
        // Set before any scene starts, so the songs the tests write under assets are the ones the
        // game finds; Dispose clears it again.
        Environment.SetEnvironmentVariable("DEVICE_STREAMING_ASSETS_PATH", assets);
        // Hooked before a scene starts so no note sounded during the test is missed; Dispose
        // removes this handler.
        Application.logMessageReceived += Stamp;
    }

    public override void Dispose()
    {
        // Unhooked first so Stamp no longer runs while the rest of the test object is torn down.
        Application.logMessageReceived -= Stamp;
        Environment.SetEnvironmentVariable("DEVICE_STREAMING_ASSETS_PATH", null);
        base.Dispose();
    }

    void Stamp(string line, string stack, LogType type)
    {
        // Keeps only the channel and note of a note-on line: "SoundEngine: NoteOn channel 9 note
        // 38 velocity 100 ..." is stored as "channel 9 note 38", so velocity and bank never affect
        // a comparison.
        Match m = Regex.Match(line, @"^SoundEngine: NoteOn (channel \d+ note \d+)");
        if (m.Success) lock (timed) timed.Add(new KeyValuePair<long, string>(clock.ElapsedMilliseconds, m.Groups[1].Value));
    }

    /// <summary>The notes sounded from ms on, with their times from then.</summary>
    KeyValuePair<long, string>[] Since(long ms)
    {
        // Example: with stamps at 1200 and 1450 and ms 1000, this returns offsets 200 and 450;
        // earlier stamps are dropped, and the array is a copy taken under the lock.
        lock (timed) return timed.Where(n => n.Key >= ms).Select(n => new KeyValuePair<long, string>(n.Key - ms, n.Value)).ToArray();
    }

    long Tap(string path)
    {
        // Read before the click runs, so a note the click sounds at once still counts as after it.
        long now = clock.ElapsedMilliseconds;
        Do("click " + path);
        return now;
    }

    string[] NotesOn()
    {
        // Same extraction as Stamp, but over the base class's Sounds lines and without times; the
        // tests call ClearLog before a step whose notes they count.
        return Sounds.Select(l => Regex.Match(l, @"^SoundEngine: NoteOn (channel \d+ note \d+)"))
            .Where(m => m.Success).Select(m => m.Groups[1].Value).ToArray();
    }

    static void Do(params string[] commands)
    {
        // Each command must answer with an empty string; any other answer fails the test and shows
        // up as the actual value.
        foreach (string c in commands) Assert.Equal("", Commands.Run(c));
    }

    static GameObject Go(string path) { return Commands.Find(path); }

    static Text Txt(string path) { return Go(path).GetComponent<Text>(); }

    static string SpriteOf(string path) { return Go(path).GetComponent<Image>().sprite.name; }

    static string[] Items(string page)
    {
        // The item texts in child order, each read from the item's "Text" child.
        return Go(page + List).GetComponentsInChildren<Item>().Select(i => i.transform.Find("Text").GetComponent<Text>().text).ToArray();
    }

    /// <summary>Frames run until done holds.</summary>
    static void Until(Func<bool> done, double seconds = 5)
    {
        // Wall-clock time bounds the wait, not game time; done is checked before each 10 ms step,
        // so a condition that already holds costs no frame.
        var watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
            Host.Run(0.01f);
        }
    }

    /// <summary>Waits into the next second, so the next time-stamp name differs.</summary>
    static void NextSecond()
    {
        // Example: 300 ms into a second it waits 0.72 s, landing 20 ms into the next one; the
        // invariant culture keeps a dot as the decimal mark whatever the machine's culture.
        Do("wait " + ((1020 - DateTime.Now.Millisecond) / 1000f).ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Where the game's saved takes are read back: DataPath/Record/name.mid.
    /// </summary>
    string Record(string name) { return Path.Combine(DataPath, "Record", name + ".mid"); }

    string Asset(string path) { return Path.Combine(assets, path); }

    /// <summary>A one-track file whose ticks are milliseconds at its tempo.</summary>
    static void WriteMid(string path, int bpm, params MidiEvent[] events)
    {
        // Microseconds per quarter note, e.g. 120 bpm gives 500000.
        var track = new List<MidiEvent> { new TempoEvent(60000000 / bpm, 0) };
        track.AddRange(events.OrderBy(e => e.AbsoluteTime));
        // End of track sits at the last event's time, which after the sort is the latest one.
        track.Add(new MetaEvent(MetaEventType.EndTrack, 0, track.Last().AbsoluteTime));
        // A quarter lasts 60000/bpm milliseconds and has 60000/bpm ticks, so one tick is one
        // millisecond; at 120 bpm both are 500.
        var file = new MidiEventCollection(1, 60000 / bpm);
        file.AddTrack(track);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        MidiFile.Export(path, file);
    }

    /// <summary>
    /// NAudio takes 1-based channels here, so channel 10 is what the log reports as channel 9.
    /// </summary>
    static MidiEvent On(long ms, int channel, int note) { return new NoteEvent(ms, channel, MidiCommandCode.NoteOn, note, 100); }

    static MidiEvent Off(long ms, int channel, int note) { return new NoteEvent(ms, channel, MidiCommandCode.NoteOff, note, 0); }

    /// <summary>A snare to hit and a bass to miss, with closed hi-hats (no score lane, so they
    /// sound in score mode) at the snare's time and at the end.</summary>
    void WriteScoreSong()
    {
        // Note 38 is the snare, 35 the bass and 42 the closed hi-hat; the bass at 350 ms is a
        // separate note from the snare at 300 ms.
        WriteMid(Asset("Loops/rock/Rock1.mid"), 120, On(300, 10, 38), On(300, 10, 42), Off(400, 10, 38), Off(400, 10, 42),
            On(350, 10, 35), Off(450, 10, 35), On(950, 10, 42), Off(1000, 10, 42));
    }

    [Fact]
    public void RecordedTakePlaysBackItsNotesOnTheirChannelsAtTheirTimesAndTempo()
    {
        Game.Start("Garage3D");
        // The slider at 0.2 is expected to read 90 bpm, which the saved take must carry as its
        // tempo.
        Do("wait 0.1", "click " + Bpm, "slide " + BpmPanel + "/BPMBG/Slider 0.2", "click " + BpmPanel);
        Assert.Equal("90 bpm", Txt(Bpm).text);
        long start = Tap(Rec);
        // Four parts, each pressed 0.1 s after the last and held 0.1 s, so their notes are spread
        // over about 0.8 s.
        foreach (string part in new[] { "DrumKit/Snare", "Keyboard/TopKeyboard/Key0", "Keyboard/BottomKeyboard/Key7", "DrumKit/BassTom" })
        {
            Do("wait 0.1", "down " + part, "wait 0.1", "up " + part);
        }
        // Stopping the take opens the save panel, where it is given the name "take".
        Do("click " + Rec, "type " + Save + "InputField take", "click " + Save + "SaveBtn");
        KeyValuePair<long, string>[] recorded = Since(start);
        // Drums on channel 9 and the two keyboards on channels 0 and 1, in the order they were
        // pressed.
        Assert.Equal(new[] { "channel 9 note 38", "channel 0 note 36", "channel 1 note 43", "channel 9 note 35" }, recorded.Select(n => n.Value));
        var file = new MidiFile(Record("take"), true);
        // Four tracks, each closed by an end-of-track event, with the 90 bpm tempo in the first
        // one.
        Assert.Equal(4, file.Tracks);
        Assert.All(file.Events, track => Assert.True(MidiEvent.IsEndTrack(track.Last())));
        Assert.Contains(file.Events[0], e => e is TempoEvent t && Math.Round(t.Tempo) == 90);

        // The tempo is moved away from 90 first, so the later check shows that playing the take
        // sets it back to its recorded 90.
        Do("click " + Bpm, "slide " + BpmPanel + "/BPMBG/Slider 0.5", "click " + BpmPanel);
        Do("click " + Ui + "Button_Loops", "click " + Loops + "Tabs/RecordTab", "wait 0.1");
        Assert.Equal(new[] { "take" }, Items(Loops + "RecordPage"));
        start = Tap(Loops + "RecordPage" + List + "@take");
        // 0.9 s is enough for all four notes, which were recorded over roughly 0.8 s.
        Do("wait 0.9");
        KeyValuePair<long, string>[] played = Since(start);
        Assert.Equal(recorded.Select(n => n.Value), played.Select(n => n.Value));
        // Each played note must land within 100 ms of the offset at which it was recorded.
        Assert.All(recorded.Zip(played, (r, p) => Math.Abs(r.Key - p.Key)), d => Assert.InRange(d, 0, 100));
        Assert.Equal("90 bpm", Txt(Bpm).text);
        Assert.False(Go("Canvas/LoopsPanel").activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void RecordButtonTimesATakeAndSavesItUnderATypedOrTimeStampName()
    {
        Game.Start("BeatPad");
        Do("wait 0.1", "click " + Rec);
        // While recording, the button shows record_suspend and the timer starts at 00:00.
        Assert.Equal("record_suspend", SpriteOf(Rec));
        Assert.Equal("00:00", Txt(Rec + "/Time").text);
        Do("wait 1.1");
        Assert.Equal("00:01", Txt(Rec + "/Time").text);
        // A take cancelled and a new one started at once: one timer counts.
        Do("wait 0.4", "click " + Rec, "click " + Save + "CancelBtn", "click " + Rec, "wait 1.7");
        // If the cancelled take's timer kept counting it would show over 3 s (1.1 + 0.4 + 1.7);
        // the new take alone is at 1.7 s, so it shows 00:01.
        Assert.Equal("00:01", Txt(Rec + "/Time").text);
        // Closing the tempo panel while recording records the tempo.
        Do("click " + Bpm, "slide " + BpmPanel + "/BPMBG/Slider 0.5", "click " + BpmPanel, "click " + Rec);
        Assert.Equal("record_over", SpriteOf(Rec));
        Assert.False(Go(Rec + "/Time").activeSelf);
        Assert.True(Go(Menu + "SavePanel").activeSelf);
        string stamp = Txt(Save + "InputField/Placeholder").text;
        // The placeholder offers a time-stamp name, year.month.day-hour.minute.second, which is
        // used when nothing is typed.
        Assert.Matches(@"^\d{4}\.\d\d\.\d\d-\d\d\.\d\d\.\d\d$", stamp);
        Do("click " + Save + "SaveBtn");
        Assert.False(Go(Menu + "SavePanel").activeSelf);
        var tempos = new MidiFile(Record(stamp), false).Events[0].OfType<TempoEvent>();
        // The first track holds the starting 120 bpm and the 150 bpm chosen during the take, and
        // the change comes after tick 0.
        Assert.Equal(new[] { 120.0, 150.0 }, tempos.Select(t => Math.Round(t.Tempo)));
        Assert.True(tempos.Last().AbsoluteTime > 0);

        // A typed name; the same name again is refused and the first take kept.
        Do("click " + Rec, "down BottomBeatPad/Snare", "up BottomBeatPad/Snare", "click " + Rec,
            "type " + Save + "InputField take", "click " + Save + "SaveBtn");
        // Kept so the refused second save can be shown to leave the first take's bytes unchanged.
        byte[] take = File.ReadAllBytes(Record("take"));
        Do("click " + Rec, "down BottomBeatPad/Bass", "up BottomBeatPad/Bass", "click " + Rec,
            "type " + Save + "InputField take", "click " + Save + "SaveBtn");
        Assert.Equal(take, File.ReadAllBytes(Record("take")));

        // Opening the loops panel, and leaving the scene, while recording save under the time stamp.
        NextSecond();
        Do("click " + Rec, "click " + Ui + "Button_Loops");
        Assert.Equal("record_over", SpriteOf(Rec));
        // Three files: the time-stamped take, "take", and the one saved on opening the loops
        // panel.
        Assert.Equal(3, Directory.GetFiles(Path.Combine(DataPath, "Record")).Length);
        NextSecond();
        // Back closes the loops panel, a new take starts, and leaving for the main menu saves it
        // as the fourth file.
        Do("click " + Loops + "BackBtn", "click " + Rec, "click " + Ui + "Button_Return", "wait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        string[] names = Directory.GetFiles(Path.Combine(DataPath, "Record")).Select(Path.GetFileNameWithoutExtension).ToArray();
        Assert.Equal(4, names.Length);
        Assert.All(names.Where(n => n != "take"), n => Assert.Matches(@"^\d{4}\.\d\d\.\d\d-\d\d\.\d\d\.\d\d$", n));
        AssertNoErrors();
    }

    [Fact]
    public void GenreTabListsItsLoopsAndATappedLoopPlaysUntilTheRecordButton()
    {
        // At 100 bpm the ticks are milliseconds: drum volume 64, three notes in the first 300 ms,
        // then a hi-hat at 1200 ms.
        WriteMid(Asset("Loops/jazz/Jazz1.mid"), 100, new ControlChangeEvent(0, 10, MidiController.MainVolume, 64),
            On(0, 10, 38), Off(100, 10, 38), On(100, 1, 60), Off(200, 1, 60), On(200, 2, 48), Off(300, 2, 48),
            On(1200, 10, 42), Off(1300, 10, 42));
        Game.Start("Garage3D");
        Do("wait 0.1", "click " + Ui + "Button_Loops", "wait 0.1");
        // 24 loops are listed before any genre is picked.
        Assert.Equal(24, Items(Loops + "LoopsPage").Length);
        Do("click " + Loops + "LoopsPage/Genres/Jazz", "wait 0.1");
        Assert.Equal(Enumerable.Range(1, 15).Select(i => "Jazz" + i), Items(Loops + "LoopsPage"));
        ClearLog();
        // 0.6 s covers the first three notes but not the hi-hat at 1200 ms.
        Do("click " + Loops + "LoopsPage" + List + "@Jazz1", "wait 0.6");
        Assert.Equal(new[] { "channel 9 note 38", "channel 0 note 60", "channel 1 note 48" }, NotesOn());
        Assert.Contains("SoundEngine: ControlChange channel 9 controller 7 value 64", Sounds);
        // The drum volume slider follows the loop's value, 64/127, about 0.50, to two decimals.
        Assert.Equal(64 / 127f, Go(Menu + "SettingsPanel/Volume/Drum").GetComponent<Slider>().value, 2);
        Assert.Equal("100 bpm", Txt(Bpm).text);
        Assert.Equal(100, PlayerPrefs.GetInt("BPMValue"));
        Assert.False(Go("Canvas/LoopsPanel").activeSelf);
        Assert.Equal("record_suspend", SpriteOf(Rec));

        // Tapping record stops the loop: 1.3 s in (0.6 + 0.7), the 1200 ms hi-hat has still not
        // sounded, and no take is saved.
        Do("click " + Rec, "wait 0.7");
        Assert.Equal(3, NotesOn().Length);
        Assert.Equal("record_over", SpriteOf(Rec));
        Assert.False(Go(Rec + "/Time").activeSelf);
        Assert.False(Directory.Exists(Path.Combine(DataPath, "Record")));
        AssertNoErrors();
    }

    [Fact]
    public void StorageTabAsksPermissionThenBrowsesFoldersAndPlaysAMidFile()
    {
        // A unique folder on the device's external storage path; the finally block deletes it.
        string dir = Path.Combine("/storage/emulated/0", "xdrum-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, ".hidden"));
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "");
        // Besides the MIDI file in a subfolder there are a dot-named folder and a text file,
        // neither of which may appear in the listing.
        WriteMid(Path.Combine(dir, "Beats", "groove.mid"), 120, On(0, 10, 36), Off(100, 10, 36), On(100, 2, 50), Off(200, 2, 50));
        const string storage = Loops + "StoragePage", at = storage + List + "@";
        try
        {
            // The first permission request is denied: the storage page stays shut and the loops
            // page stays shown.
            Environment.SetEnvironmentVariable("DEVICE_PERMISSION", "denied");
            Game.Start("BeatPad");
            Do("wait 0.1", "click " + Ui + "Button_Loops", "click " + Loops + "Tabs/StorageTab", "wait 0.1");
            Assert.Contains("Permission android.permission.READ_EXTERNAL_STORAGE denied", Log);
            Assert.False(Go(storage).activeSelf);
            Assert.True(Go(Loops + "LoopsPage").activeSelf);

            // Granted when asked again; the next tap opens the device's storage.
            Environment.SetEnvironmentVariable("DEVICE_PERMISSION", "granted");
            Do("click " + Loops + "Tabs/StorageTab", "click " + Loops + "Tabs/StorageTab", "wait 0.1");
            Assert.True(Go(storage).activeSelf);
            Assert.Contains(Path.GetFileName(dir), Items(storage));
            Do("click " + at + Path.GetFileName(dir), "wait 0.1");
            // Inside a folder, ".." comes first and leads back up.
            Assert.Equal(new[] { "..", "Beats" }, Items(storage));
            Do("click " + at + "Beats", "wait 0.1");
            Assert.Equal(new[] { "..", "groove.mid" }, Items(storage));
            Assert.Equal("item_mid", SpriteOf(at + "groove.mid/StorageImage"));
            Do("click " + at + "..", "wait 0.1");
            Assert.Equal(new[] { "..", "Beats" }, Items(storage));
            Assert.Equal("item_dir", SpriteOf(at + "Beats/StorageImage"));
            Do("click " + at + "Beats", "wait 0.1");
            ClearLog();
            Do("click " + at + "groove.mid", "wait 0.5");
            // Note 36 is the kit's bass (35); the bottom keyboard is not loaded, so its part plays on the top one.
            Assert.Equal(new[] { "channel 9 note 35", "channel 0 note 50" }, NotesOn());
            Assert.False(Go("Canvas/LoopsPanel").activeSelf);
            AssertNoErrors();
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ScoreModeCountsInScrollsNotesScoresAHitFlashesAMissAndCompletes()
    {
        // Rock1 is the score song: a snare to hit, a bass to miss and two hi-hats.
        WriteScoreSong();
        Game.Start();
        // Score mode is picked from the menu, then the songbook opens the loops panel.
        Do("wait 0.2", "click Canvas/ModePicker/Content/Score", "wait 0.1", "click " + Menu + "IdelPanel/SongbookBtn", "wait 0.1");
        ClearLog();
        Do("click " + Loops + "LoopsPage" + List + "@Rock1", "wait 0.05");
        Text time = Txt(Rec + "/Time");
        // The timer turns red during the count-in and white once the song starts.
        Assert.Equal(Color.red, time.color);
        Assert.False(Go(Menu + "IdelPanel").activeSelf);
        Assert.True(Go(Menu + "ScorePanel/PauseBtn").activeSelf);

        // Each ball appears at the right 3 s ahead of its note and reaches the target (x 300)
        // when its note is due: the hi-hat sounds with the snare; the count-in counts down.
        NoteScore[] balls = null;
        // Only the snare and the bass get balls; the hi-hats have no score lane.
        Until(() => (balls = Go("Canvas/ScoreLane").GetComponentsInChildren<NoteScore>()).Length == 2);
        Assert.Equal(new[] { "ball_snare", "ball_bass" }, balls.Select(b => b.noteIamge.sprite.name));
        Assert.All(balls, b => Assert.InRange(b.transform.localPosition.x, 1750f, 1920f));
        Slider progress = Go(Menu + "ScorePanel/Progress").GetComponent<Slider>();
        float progressBefore = progress.value;
        MeasureLine measure = Go("Canvas/ScoreLane/measures").GetComponentInChildren<MeasureLine>();
        float measureBefore = measure.transform.localPosition.x;
        // Starts with "3", where the count-in begins; each change of the timer text is appended
        // until the first note sounds.
        var seen = new List<string> { "3" };
        Until(() =>
        {
            if (seen.Last() != time.text) seen.Add(time.text);
            return NotesOn().Length > 0;
        });
        Assert.Equal(new[] { "3", "2", "1", "00:00" }, seen);
        Assert.Equal(Color.white, time.color);
        Assert.Equal(new[] { "channel 9 note 42" }, NotesOn());
        // When the hi-hat sounds, the snare ball must be within 60 of the target at x 300.
        Assert.InRange(balls[0].transform.localPosition.x, 240f, 360f);
        Assert.True(progress.value > progressBefore);
        Assert.True(measure.transform.localPosition.x < measureBefore);

        // Hitting the snare while its ball is at the target scores 1 and colours the burst.
        Do("down DrumKit2D/Snare", "up DrumKit2D/Snare");
        Assert.Equal("1", Txt(Menu + "ScorePanel/Score").text);
        Assert.Equal(new Color(0.87f, 0.62f, 0.58f), Go("Canvas/ScoreLane/BallExplotion").GetComponent<Image>().color);
        Until(() => Go("Canvas/ScoreLane/TargetRect").GetComponent<Image>().color.a > 0.4f, 0.5);
        // The bass ball, never hit, must light up the missed rect within a second.
        Until(() => Go("Canvas/ScoreLane/MissedRect").GetComponent<Image>().color.a > 0f, 1);

        // The natural end opens the complete panel: 1 of 4 drum notes is one star.
        Until(() => Go(Menu + "CompletePanel").activeSelf, 1);
        // The natural end logs exactly one stop.
        Assert.Single(Log, "Play Back Stop");
        Do("wait 1.1");
        Assert.Equal(new[] { "star_on", "star_off", "star_off" }, new[] { 1, 2, 3 }.Select(i => SpriteOf(Menu + "CompletePanel/Star" + i)));
        Assert.Equal("1", Txt(Menu + "CompletePanel/Score").text);
        Assert.Equal("Rock1", Txt(Menu + "CompletePanel/SongName").text);
        // The stored best is looked up by the song's path relative to the streaming assets.
        SongInfo best = SQLiteSingleton.getInstance().GetSongInfo("Loops/rock/Rock1.mid");
        Assert.Equal(1, best.bestPoints);
        Assert.Equal(2, best.bestStars);

        Do("click " + Menu + "CompletePanel/CloseBtn", "wait 0.1");
        Assert.True(Go(Menu + "IdelPanel").activeSelf);
        // Closing the complete panel returns to idle and logs an interstitial ad.
        Assert.Contains(Log, l => l.StartsWith("MobileAds: showing interstitial"));
        AssertNoErrors();
    }

    [Fact]
    public void ScoreModeSpeedPauseRestartAndStopAndASongWithoutDrums()
    {
        WriteScoreSong();
        // Rock2 has one keyboard note and no drum channel, so choosing it must bring up the alert.
        WriteMid(Asset("Loops/rock/Rock2.mid"), 120, On(0, 1, 60), Off(100, 1, 60));
        Game.Start("ScoreScene");
        // The speed slider at its end reads x1.5.
        Do("wait 0.1", "click " + Menu + "PopupBtnsList/SpeedBtn", "slide " + Menu + "SpeedPanel/Slider 1", "click " + Menu + "SpeedPanel");
        Assert.Equal("x1.5", Txt(Menu + "PopupBtnsList/SpeedBtn/Text").text);
        Do("click " + Menu + "IdelPanel/SongbookBtn", "wait 0.1", "click " + Loops + "LoopsPage" + List + "@Rock1", "wait 0.3");
        Transform ball = Go("Canvas/ScoreLane").GetComponentInChildren<NoteScore>().transform;

        // Paused, the balls stand still; restarted, the count-in begins again.
        Do("click " + Menu + "ScorePanel/PauseBtn", "wait 0.05");
        Assert.True(Go(Menu + "PausePanel").activeSelf);
        float x = ball.localPosition.x;
        Do("wait 0.2");
        // Exact equality: while paused, not even a fraction of movement is allowed.
        Assert.Equal(x, ball.localPosition.x);
        Do("click " + Menu + "PausePanel/RestartBtn", "wait 0.05");
        Assert.False(Go(Menu + "PausePanel").activeSelf);
        // Restart sets the count-in back to "3".
        Assert.Equal("3", Txt(Rec + "/Time").text);

        // At 1.5 times the speed, 1.6 s of the 3 s count-in leave about half a second.
        Do("wait 1.6");
        Assert.Equal("1", Txt(Rec + "/Time").text);
        // "pause on" pauses the app, which opens the pause panel as the button does.
        Do("pause on", "wait 0.05");
        Assert.True(Go(Menu + "PausePanel").activeSelf);
        Do("pause off", "click " + Menu + "PausePanel/ResumeBtn");
        // Both hi-hats, at 300 and 950 ms, must sound after resuming.
        Until(() => NotesOn().Count(n => n == "channel 9 note 42") == 2, 2);

        // Stopped by hand: idle, one stop and no complete panel once the song's end has passed.
        ClearLog();
        Do("click " + Menu + "ScorePanel/PauseBtn", "wait 0.05", "click " + Menu + "PausePanel/CloseBtn", "wait 0.2");
        Assert.True(Go(Menu + "IdelPanel").activeSelf);
        Assert.False(Go(Menu + "CompletePanel").activeSelf);
        // Closing by hand logs one stop, and no complete panel follows even after the song's end
        // has passed.
        Assert.Single(Log, "Play Back Stop");

        Do("click " + Menu + "IdelPanel/SongbookBtn", "wait 0.1", "click " + Loops + "LoopsPage" + List + "@Rock2", "wait 0.1");
        Assert.Equal("Sorry! This song does not have a drum channel.", Txt("Canvas/AlertDialog/background/Message").text);
        AssertNoErrors();
    }
}
